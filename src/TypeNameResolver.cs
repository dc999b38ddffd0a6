// type names as the referenced assemblies and the file's aliases resolve them
internal static class TypeNameResolver
{
	// the dotted full name of the referenced type of the simple name and arity ("Window", 0 gives "System.Windows.Window"); "" if unknown
	public static string GetFullName(string name, int arity)
	{
		// The first match wins. When several referenced types share the simple name and arity, the
		// one FindTypeInfosBySimpleName yields first is used.
		foreach (TypeInfo typeInfo in DotNetTypeFilter.Instance.FindTypeInfosBySimpleName(name, arity))
			return typeInfo.AbsName;
		return "";
	}

	// the type name with the alias it starts with replaced by the alias's target ("global::" dropped); qualifiedName keeps the
	// type arguments, the result has none
	public static string ResolveAliasedName(string typeName, out bool isAlias, out string qualifiedName)
	{
		qualifiedName = typeName.Trim();
		if (qualifiedName.StartsWith("global::", System.StringComparison.Ordinal))
			qualifiedName = qualifiedName.Substring("global::".Length);

		// firstEnd ends the leading identifier, which is the part looked up as an alias ("Col" in
		// "Col.Item<int>").
		int firstEnd = 0;
		while (firstEnd < qualifiedName.Length && IdentifierHelper.IsIdentifierChar(qualifiedName[firstEnd]))
			firstEnd++;

		string target = TypeScope.Instance.GetAliasTarget(qualifiedName.Substring(0, firstEnd));
		isAlias = target.Length > 0;
		// Only the leading identifier is replaced: with alias "Col" = "N.List", "Col.Item<int>"
		// gives "N.List.Item<int>" and returns "N.List.Item".
		if (isAlias)
			qualifiedName = target + qualifiedName.Substring(firstEnd);

		int typeArgumentsStart = qualifiedName.IndexOf('<');
		// A name with no '<' comes back whole.
		return (typeArgumentsStart > -1 ? qualifiedName.Substring(0, typeArgumentsStart).TrimEnd() : qualifiedName);
	}
}
