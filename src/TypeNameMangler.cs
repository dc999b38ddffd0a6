// the metadata name of a generic type: its name and type parameter count ("List`1")
internal static class TypeNameMangler
{
	public static string GetMangledName(string name, int typeParameterCount)
	{
		return typeParameterCount > 0 ? name + "`" + typeParameterCount : name;
	}
}
