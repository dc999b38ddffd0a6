/*
 * Reads the project file, sets two ReferenceManager flags from markers in its text, then walks
 * each <Reference Include="..."> item before loading the extra reference paths. A reference
 * without a HintPath is recorded by name only. One with a HintPath, and each extra path, is loaded
 * as an assembly. A successful load adds the name to ReferenceNames and queues the path on
 * DotNetTypeFilter's DefinitionQueue; a failed one is added to resolutionFailures instead.
 */
using System.Collections.Generic;
using System.IO;

// loads the assemblies a project file references (<Reference> items with a HintPath, and the extra reference paths given)
internal static class ProjectReferenceLoader
{
	public static void LoadReferences(string projectFilePath, string projectFolder, List<AssemblyResolutionFailure> resolutionFailures, List<string> references, out string errorMessage)
	{
		errorMessage = "";
		string projectText;
		General.GetCodeFromFile(projectFilePath, out projectText);

		ReferenceManager.Instance.ExcludesSystemCore = StringHelper.IndexOfIgnoreCase(projectText, "<DisableImplicitFrameworkReferences>true") > -1;
		ReferenceManager.Instance.UsesDefaultSharedAssemblies = StringHelper.IndexOf(projectText, "<Project Sdk=") > -1;

		int position = -1;
		while ((position = StringHelper.IndexOf(projectText, "<Reference Include=\"", position + 1)) > -1)
		{
			int start = position + "<Reference Include=\"".Length;
			int end = projectText.IndexOf('"', start);
			string name = projectText.Substring(start, end - start).Split(',')[0].Trim();

			int elementEnd = StringHelper.IndexOf(projectText, "</Reference>", end);
			int selfClosing = projectText.IndexOf("/>", end);
			string hintPath = "";
			// A HintPath is looked for only when a closing tag comes before any "/>"; a
			// self-closing reference has no children, so a later HintPath belongs to another
			// element.
			if (elementEnd > -1 && (selfClosing == -1 || selfClosing > elementEnd))
			{
				int hintStart = StringHelper.IndexOf(projectText, "<HintPath>", end);
				// The HintPath must start before this element's closing tag to count as its own.
				if (hintStart > -1 && hintStart < elementEnd)
				{
					hintStart += "<HintPath>".Length;
					hintPath = projectText.Substring(hintStart, StringHelper.IndexOf(projectText, "</HintPath>", hintStart) - hintStart).Trim();
				}
			}

			if (hintPath.Length == 0)
			{
				// a framework assembly, found among the shared assemblies
				ReferenceManager.Instance.ReferenceNames.Add(name);
				continue;
			}

			// Backslashes become the platform's separator, and the path is taken relative to the
			// project folder.
			string assemblyPath = Path.GetFullPath(Path.Combine(projectFolder, hintPath.Replace('\\', Path.DirectorySeparatorChar)));
			if (LoadAssembly(assemblyPath, ref errorMessage))
				ReferenceManager.Instance.ReferenceNames.Add(name);
			else
				resolutionFailures.Add(new AssemblyResolutionFailure(name, hintPath));
		}

		foreach (string reference in references)
		{
			if (LoadAssembly(reference, ref errorMessage))
				ReferenceManager.Instance.ReferenceNames.Add(Path.GetFileNameWithoutExtension(reference));
			else
				resolutionFailures.Add(new AssemblyResolutionFailure(Path.GetFileNameWithoutExtension(reference), reference));
		}
	}

	private static bool LoadAssembly(string path, ref string errorMessage)
	{
		// A missing file fails without calling AddAssembly, which can set errorMessage through the
		// ref parameter.
		if (!File.Exists(path) || !CSConvert.Converter.ProjectReferences.AddAssembly(path, false, ref errorMessage))
			return false;

		DotNetTypeFilter.Instance.DefinitionQueue.Add(path);
		return true;
	}
}
