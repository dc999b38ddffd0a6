// an interface that a type of a referenced assembly implements: its full name and type argument count
internal sealed class _g1092 : _g3067
{
	public _g1092(string fullName, int arity)
	{
		_g309 = fullName;
		_g232 = arity;
	}
}
