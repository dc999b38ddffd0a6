using System.Collections.Generic;

// finding types and entries by a name that may be qualified by only part of its namespace
internal static class Copyright_LorriVik_g3076
{
	// the entry for a type name, taking a partly qualified name for the fully qualified one and the other way round
	public static T _g3175<T>(string fullName, IReadOnlyDictionary<string, T> entries) where T : class
	{
		T entry;
		if (entries.TryGetValue(fullName, out entry))
			return entry;
		foreach (KeyValuePair<string, T> pair in entries)
		{
			if (_g3179(fullName, pair.Key))
				return pair.Value;
		}
		return null;
	}

	// the entry of that name and type parameter count
	public static T _g3175<T>(string name, int arity, IReadOnlyList<T> entries) where T : _g3067
	{
		foreach (T entry in entries)
		{
			if (entry._g232 == arity && _g3179(name, entry._g309))
				return entry;
		}
		return null;
	}

	// whether two type or namespace names are the same, one of them being qualified by more of the namespace
	public static bool _g3179(string name, string otherName)
	{
		if (name == otherName)
			return true;
		if (name.Length > otherName.Length)
			return name.EndsWith("." + otherName, System.StringComparison.Ordinal);
		return otherName.EndsWith("." + name, System.StringComparison.Ordinal);
	}
}
