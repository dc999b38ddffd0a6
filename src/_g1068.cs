// an indexer of a type: the type of the value it gives, as code (type arguments and array suffix included)
internal sealed class _g1068
{
	public _g1068(string typeName)
	{
		Copyright_LorriVik_g1071 = typeName;
	}

	public string Copyright_LorriVik_g1071 { get; }
}
