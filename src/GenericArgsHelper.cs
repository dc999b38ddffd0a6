internal static class GenericArgsHelper
{
	// the type name without its C# type argument list: "List<int>" gives "List"
	public static void RemoveGenericTypeArgs(ref string typeName)
	{
		// Cuts at the first '<', so anything after the list, such as "[]" or ".Inner", is dropped
		// too.
		int open = typeName.IndexOf('<');
		if (open > -1)
			typeName = typeName.Substring(0, open).TrimEnd();
	}
}
