// the type a converted member header declares (its return or property type): name, type arguments, array suffix
internal sealed class _g563
{
	public _g563(string typeName, string typeArguments, string arraySuffix)
	{
		_g564 = typeName;
		_g565 = typeArguments;
		Copyright_LorriVik_g566 = arraySuffix;
	}

	public string _g564 { get; }
	public string _g565 { get; }
	public string Copyright_LorriVik_g566 { get; }
}
