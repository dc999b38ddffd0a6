using System.Collections.Generic;
using System.IO;
using System.Text;

// the conversion of one project: its file lists, its project file, and the state the passes read while it is converted
internal sealed class Conversion
{
	/// <summary>
	/// one session serves every conversion; Begin clears what the previous project left behind.
	/// </summary>
	public static Conversion Session { get; } = new Conversion();

	/// <summary>
	/// each tag ends with the opening quote, so an included path is the text up to the next quote.
	/// </summary>
	private static readonly string[] ItemTags = { "<Compile Include=\"", "<EmbeddedResource Include=\"", "<Content Include=\"", "<None Include=\"", "<Page Include=\"", "<ApplicationDefinition Include=\"", "<Resource Include=\"" };

	public bool IsSdkStyle { get; private set; }
	public bool IsWebConversion { get; private set; }
	public string RootNamespace { get; private set; } = "";

	// the code files of the project being converted
	public IReadOnlyList<string> CodeFiles { get; private set; } = new List<string>();

	// the line the main pass last finished
	public string CurrentLine { get; set; } = "";

	private Conversion()
	{
	}

	/// <summary>
	/// the shared using lists and the project-type filter are reset too, so no state carries over
	/// from the previous project.
	/// </summary>
	public void Begin()
	{
		IsSdkStyle = false;
		IsWebConversion = false;
		RootNamespace = "";
		CurrentLine = "";
		CodeFiles = new List<string>();
		LorriVik.GlobalUsings.Clear();
		SharedProjectFileConversion.Instance.ClearUsings();
		ProjectTypeFilter.Instance.Reset();
	}

	/// <summary>
	/// only the web flag is cleared; the rest stays readable until the next Begin.
	/// </summary>
	public void End()
	{
		IsWebConversion = false;
	}

	public void EnableWebConversion()
	{
		IsWebConversion = true;
	}

	// reads the project file and sorts its files: code files, resources and the other files, each with its folder relative to the project
	public void LoadProject(string sourceFolder, string projectFile, out string targetProject, out string projectContent, out Encoding encoding, List<string> codeFiles, List<string> codeFileFolders, List<string> otherFiles, List<string> otherFileFolders, List<string> resourceFiles, List<string> resourceFolders, out bool projectError)
	{
		General.GetCodeFromFile(projectFile, out projectContent, out encoding);
		targetProject = projectContent;

		// a Visual Studio 2002/2003 project is not an MSBuild project
		projectError = StringHelper.IndexOf(projectContent, "<VisualStudioProject") > -1;
		if (projectError)
			return;

		IsSdkStyle = StringHelper.IndexOf(projectContent, "<Project Sdk=") > -1;
		// CodeFiles is the caller's list itself, so it shows the files added below.
		CodeFiles = codeFiles;

		List<string> items = new List<string>();
		foreach (string tag in ItemTags)
		{
			// starting at -1 makes the first search begin at 0; each later search starts one past
			// the last match.
			int position = -1;
			while ((position = StringHelper.IndexOf(projectContent, tag, position + 1)) > -1)
			{
				int start = position + tag.Length;
				int end = projectContent.IndexOf('"', start);
				// an empty Include="" or a value without a closing quote (end is -1) adds nothing.
				if (end > start)
					items.Add(projectContent.Substring(start, end - start).Replace('\\', Path.DirectorySeparatorChar));
			}
		}

		if (IsSdkStyle)
		{
			// the files in the project folder belong to the project without being listed
			foreach (string pattern in new string[] { "*" + App.SourceFileExtension, "*.resx", "*.xaml" })
			{
				List<string> folderFiles = new List<string>();
				General.GetFiles(sourceFolder, pattern, folderFiles);
				foreach (string file in folderFiles)
				{
					string relativePath = Path.GetRelativePath(sourceFolder, file);
					// a file already listed in the project is not added twice.
					if (!ProjectFilteringHelper.IsExcludedProjectFile(file) && !items.Contains(relativePath))
						items.Add(relativePath);
				}
			}
		}

		foreach (string item in items)
		{
			// wildcard includes are not expanded here; in an SDK-style project the folder scan
			// above adds the files they would match.
			if (item.IndexOf('*') > -1)
				continue;

			string path = Path.GetFullPath(Path.Combine(sourceFolder, item));
			// listed files missing from disk are dropped.
			if (!File.Exists(path))
				continue;

			string folder = Path.GetDirectoryName(item);
			// in VB the project settings folder is "My Project": "Properties" becomes "My
			// Project", "Properties\Sub" becomes "My Project\Sub".
			if (App.TargetIsVB && (folder == "Properties" || StringHelper.StartsWith(folder, "Properties" + Path.DirectorySeparatorChar)))
				folder = "My Project" + folder.Substring("Properties".Length);

			if (StringHelper.EndsWithIgnoreCase(path, App.SourceFileExtension))
			{
				codeFiles.Add(path);
				codeFileFolders.Add(folder);
			}
			else if (StringHelper.EndsWithIgnoreCase(path, ".resx"))
			{
				resourceFiles.Add(path);
				resourceFolders.Add(folder);
				// resource files are not passed to AddDefinedConstant here; RegisterResourceFile
				// does that for each one.
				continue;
			}
			else
			{
				otherFiles.Add(path);
				otherFileFolders.Add(folder);
			}
			SharedProjectFileConversion.Instance.AddDefinedConstant(path);
		}
	}

	public void ReadProjectSettings(string projectContent)
	{
		SharedProjectFileConversion.Instance.DetectDii(projectContent);
	}

	// the project file in the target language; project references are renamed when the referenced projects are converted too
	// (all of them, or those of the solution)
	public void ConvertProjectFile(ref string projectText, bool convertProjectReferences, List<string> solutionProjects, string rootNamespace)
	{
		RootNamespace = rootNamespace;
		SharedProjectFileConversion.Instance.ConvertOptions(ref projectText, true, null, SharedProjectFileConversion.Instance.XamlProjectClass);

		if (!convertProjectReferences)
			return;

		// without a solution list every reference whose file ends in the source project extension
		// is renamed; the quote ties the match to the end of the attribute value.
		if (solutionProjects == null)
		{
			projectText = projectText.Replace(App.SourceProjectExtension + "\"", App.TargetProjectExtension + "\"");
			return;
		}

		// only the projects of the solution are renamed.
		foreach (string projectName in solutionProjects)
		{
			string convertedName = StringHelper.Replace(projectName, App.SourceProjectExtension, App.TargetProjectExtension, false, false);
			projectText = projectText.Replace(projectName + "\"", convertedName + "\"");
		}
	}

	// a XAML file's class (x:Class) is a project class; its namespace is given back
	public void ReadXamlNamespace(string xamlFile, out string xamlNamespace)
	{
		string xaml;
		General.GetCodeFromFile(xamlFile, out xaml);
		SharedProjectFileConversion.Instance.AddXamlProjectClass(xaml);

		xamlNamespace = "";
		int classIndex = StringHelper.IndexOf(xaml, ":Class=\"");
		if (classIndex > -1)
		{
			int start = classIndex + ":Class=\"".Length;
			int end = xaml.IndexOf('"', start);
			// the search runs back from the closing quote and never reaches the first character:
			// x:Class="App.Views.Main" gives "App.Views", a class without a dot gives "".
			int lastDot = (end > start ? xaml.LastIndexOf('.', end, end - start) : -1);
			if (lastDot > -1)
				xamlNamespace = xaml.Substring(start, lastDot - start);
		}
	}

	public void AddXamlNamespace(string xamlNamespace)
	{
		// the first non-empty namespace is kept; later ones do not replace it.
		if (xamlNamespace.Length > 0 && SharedProjectFileConversion.Instance.XamlProjectClass.Length == 0)
			SharedProjectFileConversion.Instance.XamlProjectClass = xamlNamespace;
	}

	// a converted resource file is not converted again by the folder conversion
	public void RegisterResourceFile(string resourceFile)
	{
		SharedProjectFileConversion.Instance.AddDefinedConstant(resourceFile);
	}
}
