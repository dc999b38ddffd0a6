// the type a converted member header declares (its return or property type): name, type arguments, array suffix
internal sealed class _g563
{
	public _g563(string typeName, string typeArguments, string arraySuffix)
	{
		TypeName = typeName;
		_g565 = typeArguments;
		ArraySuffix = arraySuffix;
	}

	public string TypeName { get; }
	public string _g565 { get; }
	public string ArraySuffix { get; }
}
