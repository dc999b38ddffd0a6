// an interface that a type of a referenced assembly implements: its full name and type argument count
internal sealed class ImplementedInterface : NamedEntry
{
	/// <summary>
	/// Both values are stored on NamedEntry and nothing else is kept.
	/// </summary>
	public ImplementedInterface(string fullName, int arity)
	{
		FullName = fullName;
		Arity = arity;
	}
}
