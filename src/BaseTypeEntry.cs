// a type in a type header's base list, as the class header conversion splits it: the entry as written (with its type
// arguments), the type's name, and its type argument count
internal sealed class BaseTypeEntry
{
	public BaseTypeEntry(string entry, string name, int typeArgumentCount)
	{
		Entry = entry;
		Name = name;
		// The constructor parameter typeArgumentCount is kept as Arity.
		Arity = typeArgumentCount;
	}

	public string Entry { get; }
	public string Name { get; }
	public int Arity { get; }
}
