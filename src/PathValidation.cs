using System;
using System.IO;

internal static class PathValidation
{
	// whether the two folders share a path: one holds the other, or both are in the same parent folder
	public static bool DoesPathContainPath(string folder, string otherFolder)
	{
		// The trailing separator stops a prefix match on a partial name: "C:\ab\" does not start
		// with "C:\a\", so C:\a and C:\ab are not taken as nested.
		string first = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string second = Path.GetFullPath(otherFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		if (first.StartsWith(second, StringComparison.OrdinalIgnoreCase) || second.StartsWith(first, StringComparison.OrdinalIgnoreCase))
			return true;

		// A root folder has no parent, so null here means the same-parent test cannot match.
		string parent = Path.GetDirectoryName(first.TrimEnd(Path.DirectorySeparatorChar));
		return parent != null && string.Equals(parent, Path.GetDirectoryName(second.TrimEnd(Path.DirectorySeparatorChar)), StringComparison.OrdinalIgnoreCase);
	}
}
