// a type in a type header's base list, as the class header conversion splits it: the entry as written (with its type
// arguments), the type's name, and its type argument count
internal sealed class _g3612
{
	public _g3612(string entry, string name, int typeArgumentCount)
	{
		_g3613 = entry;
		_g3614 = name;
		Arity = typeArgumentCount;
	}

	public string _g3613 { get; }
	public string _g3614 { get; }
	public int Arity { get; }
}
