using System.Collections.Generic;
using System.IO;

// the assembly references of the project being converted
internal sealed class ReferenceManager
{
	/// <summary>
	/// one shared instance; Reset clears it between projects
	/// </summary>
	public static ReferenceManager Instance { get; } = new ReferenceManager();

	public List<string> ReferenceNames { get; } = new List<string>();

	// the project turns off the implicit framework references
	public bool ExcludesSystemCore { get; set; }

	// an SDK-style project: the runtime's shared assemblies are its framework references
	public bool UsesDefaultSharedAssemblies { get; set; }

	private ReferenceManager()
	{
	}

	/// <summary>
	/// clears the project's own state, the converter's project references, the extension methods
	/// and the type filter. The framework references stay loaded, so LoadSharedAssemblies does not
	/// read them again
	/// </summary>
	public void Reset()
	{
		ReferenceNames.Clear();
		ExcludesSystemCore = false;
		UsesDefaultSharedAssemblies = false;
		CSConvert.Converter.ProjectReferences.Clear();
		ExtensionMethodRegistry.Clear();
		DotNetTypeFilter.Instance.Reset();
	}

	// a references file: one assembly path a line
	public void ReadReferenceList(string referencesFilePath, List<string> references)
	{
		string text;
		General.GetCodeFromFile(referencesFilePath, out text);
		foreach (string line in StringHelper.SplitLines(text))
		{
			// blank lines and repeats are skipped; lines are compared after trimming, with the
			// string's default equality
			if (line.Trim().Length > 0 && !references.Contains(line.Trim()))
				references.Add(line.Trim());
		}
	}

	// the assemblies of the running .NET runtime, as the framework set of the conversion: read once, kept for the
	// projects that follow
	public void LoadSharedAssemblies(string setName, out string errorMessage)
	{
		errorMessage = "";
		// this guard makes the load happen once: any loaded framework assembly means the set is
		// complete
		if (CSConvert.Converter.FrameworkReferences.Assemblies.Count > 0)
			return;

		string runtimeFolder = Path.GetDirectoryName(typeof(object).Assembly.Location);
		// only the System*.dll files beside the runtime's core library
		foreach (string path in Directory.GetFiles(runtimeFolder, "System*.dll"))
		{
			string error = "";
			if (CSConvert.Converter.FrameworkReferences.AddAssembly(path, true, ref error))
				DotNetTypeFilter.Instance.DefinitionQueue.Add(path);
			else if (error.Length > 0)
				errorMessage = setName + ": " + error;
		}
		// types are loaded once, after every assembly has been added
		CSConvert.Converter.FrameworkReferences.LoadTypes();
	}
}
