// an interface in a type's base list: its name with and without type arguments, and its mangled name
internal sealed class InterfaceWithType
{
	public InterfaceWithType(string baseName, string name, string mangledName, string typeArguments)
	{
		BaseName = baseName;
		Name = name;
		MangledName = mangledName;
		TypeArguments = typeArguments;
		TypeArgumentCount = typeArguments.Length > 0 ? StringHelper.Split(BracketHelper.GetContents(typeArguments, typeArguments.IndexOf('<')), ',', false).Length : 0;
	}

	public string BaseName { get; }
	public string Name { get; }
	public string MangledName { get; }
	public string TypeArguments { get; }
	public int TypeArgumentCount { get; }
}
