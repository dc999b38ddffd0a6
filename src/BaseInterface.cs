// a base interface of an interface: its name, its type argument list and how many type arguments it has
internal sealed class BaseInterface
{
	public BaseInterface(string name, string typeArguments, int arity)
	{
		Name = name;
		TypeArguments = typeArguments;
		// The arity is passed apart from TypeArguments; nothing here checks that the two agree.
		Arity = arity;
	}

	public string Name { get; }
	public string TypeArguments { get; }
	public int Arity { get; }
}
