using System.Collections.Generic;

internal static class CodeLookupHelper
{
	// the value of the namespace key, or of the nearest namespace enclosing it ("A.B.C", then "A.B", then "A")
	public static T FindValue<T>(string namespaceName, Dictionary<string, T> values) where T : class
	{
		// e.g. "A.B.C" with keys "A" and "" tries "A.B.C", then "A.B", then "A", and returns the
		// value of "A"
		string key = namespaceName;
		while (true)
		{
			T value;
			if (values.TryGetValue(key, out value))
				return value;

			int dot = key.LastIndexOf('.');
			if (dot < 0)
				return (key.Length > 0 && values.TryGetValue("", out value) ? value : null);
			key = key.Substring(0, dot);
		}
	}

	// the member change group of the type named by code: of the namespace code qualifies it with, or else of the current
	// namespace or one enclosing it (the innermost first)
	public static T FindValue<T>(string code, int position, List<T> groups) where T : MemberChangeGroup
	{
		int dot = code.LastIndexOf('.');
		string qualifier = (dot > -1 ? code.Substring(0, dot) : "");
		T found = null;
		foreach (T group in groups)
		{
			if (qualifier.Length > 0)
			{
				// a qualified name takes the first group in list order whose namespace is the
				// qualifier or ends with "." and the qualifier; "B" matches "A.B" but not "AB"
				if (group.NamespaceName == qualifier || group.NamespaceName.EndsWith("." + qualifier, System.StringComparison.Ordinal))
					return group;
			}
			else if (IsEnclosingNamespace(group.NamespaceName, ProjectPositionHelper.Instance.CurrentNamespace) && (found == null || group.NamespaceName.Length > found.NamespaceName.Length))
			{
				found = group;
			}
		}
		return found;
	}

	// code names a namespace that one of the type filters knows
	public static bool IsNamespaceMember(string code)
	{
		return ProjectTypeFilter.Instance.IsNamespace(code) || DotNetTypeFilter.Instance.IsNamespace(code);
	}

	private static bool IsEnclosingNamespace(string namespaceName, string currentNamespace)
	{
		// "" encloses every namespace; the added "." keeps "A.Bc" from counting as inside "A.B"
		return namespaceName.Length == 0 || currentNamespace == namespaceName || currentNamespace.StartsWith(namespaceName + ".", System.StringComparison.Ordinal);
	}
}
