using System.Collections.Generic;

internal static class ExtensionMethods
{
	// a copy of the list, or whenNull where there is no list
	public static List<T> CopyList<T>(IReadOnlyList<T> list, List<T> whenNull)
	{
		// whenNull is returned as it is, not copied, so callers share that instance.
		return (list == null ? whenNull : new List<T>(list));
	}
}
