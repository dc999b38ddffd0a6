// the type a converted member header declares (its return or property type): name, type arguments, array suffix
internal sealed class ReturnTypeInfo
{
	/// <summary>
	/// the three parts are kept as given, nothing is checked or joined
	/// </summary>
	public ReturnTypeInfo(string typeName, string typeArguments, string arraySuffix)
	{
		TypeName = typeName;
		TypeArguments = typeArguments;
		ArraySuffix = arraySuffix;
	}

	public string TypeName { get; }
	public string TypeArguments { get; }
	public string ArraySuffix { get; }
}
