using System.Collections.Generic;
using System.IO;

// the references gathered while a project or folder is converted (web.config namespaces and assemblies,
// project files), and the names the converted files get
public static class TempRegHelper
{
	public static List<string> References { get; } = new List<string>();

	/// <summary>
	/// Duplicates are skipped, so a reference is held once; matching is by exact, case-sensitive
	/// text.
	/// </summary>
	public static void AddReference(string reference)
	{
		if (!References.Contains(reference))
		{
			References.Add(reference);
		}
	}

	// a referenced file that is converted is referred to under its converted name
	public static void ReplaceForRef(string path)
	{
		int index = References.IndexOf(path);
		if (index > -1)
		{
			// Only the first match is renamed; AddReference keeps entries unique, so there is at
			// most one.
			References[index] = ReplaceExtension(path);
		}
	}

	public static string ReplaceFileName(string fileName, string destinationFolder, string subfolder, bool replaceExtension)
	{
		if (replaceExtension)
		{
			fileName = ReplaceExtension(fileName);
		}

		// A null or empty subfolder places the file directly in the destination folder.
		if (string.IsNullOrEmpty(subfolder))
		{
			return destinationFolder + Path.DirectorySeparatorChar + fileName;
		}

		return destinationFolder + Path.DirectorySeparatorChar + subfolder + Path.DirectorySeparatorChar + fileName;
	}

	private static string ReplaceExtension(string path)
	{
		if (StringHelper.EndsWithIgnoreCase(path, App.SourceFileExtension))
		{
			return path.Substring(0, path.Length - App.SourceFileExtension.Length) + App.TargetFileExtension;
		}

		if (StringHelper.EndsWithIgnoreCase(path, App.SourceProjectExtension))
		{
			return path.Substring(0, path.Length - App.SourceProjectExtension.Length) + App.TargetProjectExtension;
		}

		return path;
	}
}
