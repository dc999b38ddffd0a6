using System;
using System.IO;
using System.Runtime.InteropServices;

// where the .NET runtime keeps its assemblies: assembly references of web.config files that the runtime
// provides are kept as references, the others are named to the user
internal static class RuntimeInfo
{
	// "System.Web.Extensions, Version=4.0.0.0, ..." or "bin\Foo.dll" -> "System.Web.Extensions" or "Foo"
	public static string GetAssemblyName(string assemblyText)
	{
		// the path test comes first, so "bin\Foo.dll" is not cut at a comma; a slash or a ".dll"
		// ending makes the text a path
		if (ContainsFilePath(assemblyText))
		{
			return Path.GetFileNameWithoutExtension(assemblyText.Trim());
		}

		int commaIndex = assemblyText.IndexOf(',');
		if (commaIndex > -1)
		{
			return assemblyText.Substring(0, commaIndex).Trim();
		}

		return assemblyText.Trim();
	}

	public static string GetPathFromAssembly(string assemblyText)
	{
		// only the running runtime's folder; the file need not exist there
		return Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), GetAssemblyName(assemblyText) + ".dll");
	}

	// looks for the assembly file in the runtime folder and in the other shared frameworks beside it
	public static bool FrameworkFolderContains(ref string filePath)
	{
		if (File.Exists(filePath))
		{
			return true;
		}

		string fileName = Path.GetFileName(filePath);
		// the runtime folder ends in a separator, trimmed so Name is the version folder; its
		// grandparent holds the framework folders, each tried with that same version folder name
		DirectoryInfo versionFolder = new DirectoryInfo(RuntimeEnvironment.GetRuntimeDirectory().TrimEnd(Path.DirectorySeparatorChar));
		DirectoryInfo sharedFolder = versionFolder.Parent == null ? null : versionFolder.Parent.Parent;
		if (sharedFolder == null || !sharedFolder.Exists)
		{
			return false;
		}

		foreach (DirectoryInfo framework in sharedFolder.GetDirectories())
		{
			string candidate = Path.Combine(framework.FullName, versionFolder.Name, fileName);
			if (File.Exists(candidate))
			{
				// filePath changes only when a file is found
				filePath = candidate;
				return true;
			}
		}

		return false;
	}

	public static bool IsRuntimeFolderPath(ref string filePath)
	{
		// filePath is made full even when the result is false; the prefix test ignores case
		filePath = Path.GetFullPath(filePath);
		return filePath.StartsWith(Path.GetFullPath(RuntimeEnvironment.GetRuntimeDirectory()), StringComparison.OrdinalIgnoreCase) && File.Exists(filePath);
	}

	public static bool ContainsFilePath(string assemblyText)
	{
		return assemblyText.IndexOf('\\') > -1 || assemblyText.IndexOf('/') > -1 || StringHelper.EndsWithIgnoreCase(assemblyText.Trim(), ".dll");
	}
}
