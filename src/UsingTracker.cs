using System.Collections.Generic;

// the namespaces the code being converted declares, with their types, and the namespaces the current file imports
// (its using directives)
internal static class UsingTracker
{
	private static readonly Dictionary<string, HashSet<string>> declaredNamespaces = new Dictionary<string, HashSet<string>>();
	private static readonly Dictionary<string, HashSet<string>> importsByFile = new Dictionary<string, HashSet<string>>();
	private static HashSet<string> imports = new HashSet<string>();

	// a new file is scanned (the type scope's file): no namespace imported yet; the imports the scan meets stay the
	// file's for its main pass
	public static void Clear()
	{
		imports = new HashSet<string>();
		// The set is stored by reference, so imports added or removed during the scan stay
		// recorded for this file.
		importsByFile[TypeScope.Instance.FileName] = imports;
	}

	// the main pass of the type scope's file starts: the file imports what the declaration scan of it met
	public static void SelectFile()
	{
		// A file the scan never met starts its main pass with an empty set that is not stored, so
		// its imports are not kept.
		if (!importsByFile.TryGetValue(TypeScope.Instance.FileName, out imports))
		{
			imports = new HashSet<string>();
		}
	}

	// a type the code declares in namespaceName (qualifier: the types it is nested in, "" for none); the namespace and
	// the namespaces enclosing it count as declared
	public static void AddToUsingEntry(string namespaceName, string typeName, string qualifier)
	{
		if (!declaredNamespaces.TryGetValue(namespaceName, out HashSet<string> types))
		{
			types = new HashSet<string>();
			declaredNamespaces.Add(namespaceName, types);
		}

		// Nested types are keyed with their qualifier, e.g. "Outer.Inner".
		types.Add(qualifier.Length > 0 ? qualifier + "." + typeName : typeName);

		// For "A.B.C" this adds "A.B" and then "A"; the loop stops at a dot at index 0 or when
		// none is left.
		for (int dot = namespaceName.LastIndexOf('.'); dot > 0; dot = namespaceName.LastIndexOf('.', dot - 1))
		{
			string outer = namespaceName.Substring(0, dot);

			if (!declaredNamespaces.ContainsKey(outer))
			{
				declaredNamespaces.Add(outer, new HashSet<string>());
			}
		}
	}

	// whether the code being converted declares the namespace
	public static bool IsDeclaredNamespace(string namespaceName)
	{
		return declaredNamespaces.ContainsKey(namespaceName);
	}

	// the file imports the namespace
	public static void AddImport(string namespaceName)
	{
		imports.Add(namespaceName);
	}

	// the file no longer imports the namespace (its import was qualified)
	public static void RemoveImport(string namespaceName)
	{
		imports.Remove(namespaceName);
	}

	// whether name in the current file means the type fullName: an alias of it, a name in an imported namespace, or a
	// type of the namespace the line stands in
	public static bool IsImported(string name, string fullName)
	{
		int dot = fullName.LastIndexOf('.');

		// A name with no dot has no namespace, so it is always taken as reachable.
		if (dot == -1 || TypeScope.Instance.GetAliasTarget(name) == fullName)
		{
			return true;
		}

		string namespaceName = fullName.Substring(0, dot);

		if (imports.Contains(namespaceName))
		{
			return true;
		}

		string current = TypeScope.Instance.NamespaceName;
		// The added "." keeps "A.Bx" from counting as inside "A.B". Only types recorded for that
		// namespace count.
		return (current == namespaceName || StringHelper.StartsWith(current, namespaceName + ".")) &&
			declaredNamespaces.TryGetValue(namespaceName, out HashSet<string> types) && types.Contains(fullName.Substring(dot + 1));
	}

	// a using directive of the file ("using X;", "using static X;", "using A = X;", with or without "global"): an
	// import, or an alias that aliasVariables and the type scope take
	public static void Process(ref string line, Dictionary<string, string> delegateSignatures, Dictionary<string, string> aliasVariables, out string namespaceName, out string alias, out bool isStatic)
	{
		// The trailing ';' and any spaces before it are dropped, so the last part can be read as a
		// name.
		string text = line.Trim().TrimEnd(';').TrimEnd();
		namespaceName = "";
		alias = "";
		isStatic = false;

		if (StringHelper.StartsWith(text, "global "))
		{
			text = text.Substring("global ".Length).TrimStart();
		}

		if (!StringHelper.StartsWith(text, "using "))
		{
			return;
		}

		text = text.Substring("using ".Length).Trim();

		if (StringHelper.StartsWith(text, "static "))
		{
			// A static import goes into imports like a namespace; only isStatic tells them apart.
			isStatic = true;
			text = text.Substring("static ".Length).Trim();
		}

		int equals = StringHelper.IndexOfCode(text, '=', 0);

		if (equals > -1)
		{
			alias = text.Substring(0, equals).Trim();
			namespaceName = ExpressionHelper.RemoveAliasQualifier(text.Substring(equals + 1).Trim());
			// An alias is not an import: namespaceName holds the alias target.
			aliasVariables[alias] = namespaceName;
			TypeScope.Instance.AddAlias(alias, namespaceName);
		}
		else
		{
			namespaceName = ExpressionHelper.RemoveAliasQualifier(text);
			imports.Add(namespaceName);
		}
	}
}
