// the target of a C# using directive: a namespace or a type
internal static class QualifiedNameHelper
{
	// splits "A.B.C" (or the target of "X = A.B.C" with isAlias) into its last name; validated where the target is known
	// as a type of the code being converted or of the referenced assemblies (isType), or as a namespace (isNamespace)
	public static void SplitQualifiedName(string qualifiedName, bool isAlias, out bool validated, out bool isType, out bool isNamespace, out string symbolName)
	{
		string target = qualifiedName.Trim();
		if (isAlias && target.IndexOf('=') > -1)
		{
			// for "X = A.B.C" only "A.B.C" is examined
			target = target.Substring(target.IndexOf('=') + 1).Trim();
		}

		string typeName;
		string typeArguments;
		// type arguments are split off first: "A.B.List<int>" gives the symbol "List" and one type
		// argument for the lookup
		ExpressionHelper.SplitTypeArguments(target, out typeName, out typeArguments);
		int dot = typeName.LastIndexOf('.');
		symbolName = dot > -1 ? typeName.Substring(dot + 1) : typeName;

		isType = UserSymbolTracker.Instance.IsKnownType(typeName, GenericArguments.CountTypeArguments(typeArguments)) || CSConvert.Converter.HasClassOrInterface(typeName);
		// a known type is never also taken as a namespace
		isNamespace = !isType && IdentifierHelper.IsQualifiedName(typeName);
		validated = isType || isNamespace;
	}
}
