/*
 * Drives command-line conversion of a project, solution, folder, single file or project group,
 * writing results under a destination path and printing status to the console. Run picks the route
 * from the argument count and the form of the first argument. A folder conversion walks the source
 * tree in recursive passes in a fixed order: create destination folders, convert solutions and
 * project files, load references and wait for definition work, convert App_Code folders in
 * batches, then convert code-behind files and rewrite or copy the rest. Notes, the defined
 * constants and the symbol tracker are reset at the start of a solution or folder run, and
 * App.IsCancelled is checked after each pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class ConsoleConversion
{
	/// <summary>
	/// When hasTrailingOption is true the last argument is not counted, so three arguments with the
	/// flag set count as two. Two arguments mean source then destination, and one means a project
	/// group. Any other count does nothing, and so do two arguments whose first matches none of the
	/// four cases.
	/// </summary>
	public static void Run(string[] arguments, bool hasTrailingOption)
	{
		int count;
		if (hasTrailingOption)
		{
			count = arguments.Length - 1;
		}
		else
		{
			count = arguments.Length;
		}

		if (count == 2) // convert from source to destination, which can be projet, sln, folder or file
		{
			// The cases are tested in order: project extension, ".sln", existing directory, then
			// existing file. A path ending in the project extension therefore goes to project
			// conversion before any directory check is made.
			if (StringHelper.EndsWithAt(arguments[0], arguments[0].Length - 1, App.SourceProjectExtension, true, false))
			{
				// Each argument is trimmed and then made absolute against the current working
				// directory.
				string source = System.IO.Path.GetFullPath(arguments[0].Trim());
				string dest = System.IO.Path.GetFullPath(arguments[1].Trim());
				ProjectSkippingMsg.ConvertProject(source, dest, false);
				return;
			}
			else if (StringHelper.EndsWithAt(arguments[0], arguments[0].Length - 1, ".sln", true, false))
			{
				string source = System.IO.Path.GetFullPath(arguments[0].Trim());
				string dest = System.IO.Path.GetFullPath(arguments[1].Trim());
				ConvertSolution(source, dest, false);
				return;
			}
			else if (System.IO.Directory.Exists(arguments[0].Trim()))
			{
				string source = System.IO.Path.GetFullPath(arguments[0].Trim());
				string dest = System.IO.Path.GetFullPath(arguments[1].Trim());
				ConvertFolder(source, dest, false);
				return;
			}
			else if (System.IO.File.Exists(arguments[0].Trim()))
			{
				string source = System.IO.Path.GetFullPath(arguments[0].Trim());
				string dest = System.IO.Path.GetFullPath(arguments[1].Trim());
				// The file's own folder is stored in ConsoleFolders before conversion starts.
				ConsoleFolders.SourceFileFolder = System.IO.Path.GetDirectoryName(source);
				string text;
				General.GetCodeFromFile(source, out text);

				string csOrVBResult;
				string messages;
				bool stopForError;
				// RunConversion is passed as the callback that runs each intermediate conversion
				// object.
				SingleFileConversion.Convert(text, System.IO.Path.GetFileName(source), System.IO.Path.GetDirectoryName(source), RunConversion, out csOrVBResult, out messages, out stopForError);

				if (messages.Length > 0)
				{
					Console.WriteLine(messages);
				}

				// A result that is empty or only whitespace is not written, but any messages were
				// already printed above.
				if (csOrVBResult.Trim().Length == 0)
				{
					Console.WriteLine("There are no conversion results to save at this time.");
					return;
				}

				SingleFileConversion.WriteResult(dest, csOrVBResult);
				Console.WriteLine(Notes.StatusMessage);
				return;
			}
		}
		else if (count == 1) // a project group is passed in
		{
			string projectGroup = arguments[0].Trim();
			if (ProjectGroupHelper.Exists(projectGroup))
			{
				ProjectSkippingMsg.ConvertProjectGroup(projectGroup);
			}
			else
			{
				Console.WriteLine("The project group specified does not exist.");
			}
		}
	}

	/// <summary>
	/// Callback for SingleFileConversion.Convert that only runs the conversion object it receives.
	/// </summary>
	private static void RunConversion(VBConvertIntermediateResult conversion)
	{
		conversion.Run();
	}

	/// <summary>
	/// Writes the rewritten solution file into destinationFolder, then converts each project it
	/// lists into the matching subfolder. Returns early with a printed message on an empty path, a
	/// missing file or a rejected target folder.
	/// </summary>
	public static void ConvertSolution(string solutionPath, string destinationFolder, bool option)
	{
		if (solutionPath.Length == 0)
		{
			Console.WriteLine("Select a solution to convert.");
			return;
		}

		if (!System.IO.File.Exists(solutionPath))
		{
			Console.WriteLine("The solution specified does not exist.");
			return;
		}

		System.IO.FileInfo fileInfo = new System.IO.FileInfo(solutionPath);
		string sourceFolder = fileInfo.DirectoryName; // SourceFolder is the folder containing the solution file
		// Built by concatenation, so "D:\out" and "App.sln" give "D:\out\App.sln".
		string destFileFullName = destinationFolder + System.IO.Path.DirectorySeparatorChar + fileInfo.Name; // where converted solutions is written

		string convertFileErrorMessage;
		// ValidTargetFolder checks the destination against the solution's folder. When it fails,
		// its message is printed and nothing is written.
		if (!General.ValidTargetFolder(destinationFolder, sourceFolder, out convertFileErrorMessage))
		{
			Console.WriteLine(convertFileErrorMessage);
			return;
		}

		// convert the solution file and write it to the Destination folder
		string startingFileContents;
		System.Text.Encoding encoding;
		// The detected encoding is kept so the rewritten solution is saved with the same encoding.
		General.GetCodeFromFile(solutionPath, out startingFileContents, out encoding);

		List<string> projectPaths = new List<string>();
		List<string> projectSubFolders = new List<string>();
		// The contents are rewritten in place through ref. projectPaths and projectSubFolders are
		// filled as parallel lists, so index i of one pairs with index i of the other.
		Find.FindProjectReferences(ref startingFileContents, projectPaths, projectSubFolders);

		List<string> projectNames = new List<string>();
		// Each name is the text after the last backslash, or after the last forward slash when
		// there is no backslash. For example "Lib\Core\Core.proj" gives "Core.proj", and a path
		// with no separator is kept whole.
		foreach (string path in projectPaths)
		{
			string projectName;
			int slashIndex = path.LastIndexOf('\\');
			if (slashIndex == -1)
			{
				slashIndex = path.LastIndexOf('/');
			}
			if (slashIndex > -1)
			{
				projectName = path.Substring(slashIndex + 1);
			}
			else
			{
				projectName = path;
			}
			projectNames.Add(projectName);
		}

		// The solution is saved before any project is converted, so it exists in the destination
		// even if a later project stops the run.
		General.PutCodeInFile(destFileFullName, startingFileContents, encoding);

		// Reset once per solution, so the final status message covers every project in it.
		SharedProjectFileConversion.Instance.ClearDefinedConstants();
		Notes.Reset();

		for (int i = 0; i < projectPaths.Count; i++)
		{
			// Project paths are relative to the solution's folder. A missing project is reported
			// and skipped, and the loop goes on.
			string sourceProjectPath = sourceFolder + System.IO.Path.DirectorySeparatorChar + projectPaths[i];
			if (System.IO.File.Exists(sourceProjectPath))
			{
				// An empty subfolder puts the project directly in destinationFolder. Otherwise the
				// subfolder and a trailing separator are appended, as in "D:\out\" + "Lib\".
				string destinationProjectFolder = destinationFolder + System.IO.Path.DirectorySeparatorChar + (projectSubFolders[i].Length > 0 ? projectSubFolders[i] + System.IO.Path.DirectorySeparatorChar : "");

				System.IO.FileInfo fInfo = new System.IO.FileInfo(sourceProjectPath);
				// The project extension is swapped first. The ".csdproj"/".vbdproj" pair is then
				// swapped in the direction given by App.IsInstantVB.
				string destProjectPath = destinationProjectFolder + StringHelper.Replace(fInfo.Name, App.SourceProjectExtension, App.TargetProjectExtension, false, false);
				if (App.IsInstantVB)
				{
					destProjectPath = StringHelper.Replace(destProjectPath, ".csdproj", ".vbdproj", false, false);
				}
				else
				{
					destProjectPath = StringHelper.Replace(destProjectPath, ".vbdproj", ".csdproj", false, false);
				}

				// Reset for each project, so symbols gathered in one project do not carry into the
				// next.
				UserSymbolTracker.Instance.Reset();

				if (!System.IO.Directory.Exists(destinationProjectFolder))
				{
					System.IO.Directory.CreateDirectory(destinationProjectFolder);
				}
				int linesConverted;
				string msg;
				bool stopForError;
				// The full list of project names from the solution is passed with each project.
				ProjectConversion.ConvertProject(fInfo.DirectoryName, sourceProjectPath, destinationProjectFolder, destProjectPath, false, true, out linesConverted, out msg, true, out stopForError, projectNames);
				// A stop ends the whole solution run after the legacy message. Later projects are
				// not converted and no final status is printed.
				if (stopForError)
				{
					Console.WriteLine(ProjectSkippingMsg.LegacyProjectSkippingMessage);
					return;
				}

				if (App.IsCancelled)
				{
					Console.WriteLine("The project conversion was cancelled.");
					return;
				}

				string miFileFullname;
				// Web control declarations are written after each project only when
				// App.IsInstantVB is set. The written file's path is printed.
				if (App.IsInstantVB && WebControlDeclarations.WriteDeclarations(out miFileFullname))
				{
					Console.WriteLine(miFileFullname);
				}
			}
			else
			{
				Console.WriteLine("The project file " + sourceProjectPath + " was not found.");
			}
		}

		Console.WriteLine(Notes.StatusMessage);
	}

	/// <summary>
	/// Returns false on a missing source, a rejected target or cancellation after any pass, and
	/// true once every pass completes. The passes depend on one another's order.
	/// </summary>
	public static bool ConvertFolder(string sourceFolder, string destinationFolder, bool option)
	{
		if (!System.IO.Directory.Exists(sourceFolder))
		{
			Console.WriteLine("The source folder specified does not exist.");
			return false;
		}

		string convertedPath;
		if (!General.ValidTargetFolder(destinationFolder, sourceFolder, out convertedPath))
		{
			Console.WriteLine(convertedPath);
			return false;
		}

		// Root folders are recorded for the rest of the run.
		ConsoleFolders.SourceFolder = sourceFolder;
		ConsoleFolders.TargetFolder = destinationFolder;

		int totalLinesConverted = 0;
		UserSymbolTracker.Instance.Reset();
		SharedProjectFileConversion.Instance.ClearDefinedConstants();
		Notes.Reset();

		int totalItemsToConvert = 0;
		// First pass: creates every destination folder to mirror the source tree.
		// ConvertWebFilesInFolder later returns early where a destination folder does not exist,
		// so it relies on this pass.
		PrepareFolders(sourceFolder, destinationFolder, sourceFolder, destinationFolder, ref totalItemsToConvert);
		if (App.IsCancelled)
		{
			Console.WriteLine("The folder conversion was cancelled.");
			return false;
		}

		int projectCount = 0;
		// Second pass: converts solutions, .projitems, .shproj and project files across the tree
		// before references are loaded.
		ConvertSolutionsAndProjects(sourceFolder, destinationFolder, sourceFolder, destinationFolder, ref totalLinesConverted, option, ref projectCount);
		if (App.IsCancelled)
		{
			Console.WriteLine("The folder conversion was cancelled.");
			return false;
		}

		CSConvert.Converter.ProjectReferences.Clear();
		SharedProjectFileConversion.Instance.UsingsToRemove.Clear();

		List<string> settingsInfo;
		// GetImports reports whether a settings folder was found, and its info lines are printed.
		bool settingsFolderFound = Find.GetImports(sourceFolder, out settingsInfo);

		if (settingsFolderFound)
		{
			foreach (string info in settingsInfo)
			{
				Console.WriteLine(info);
			}
		}

		// Usings to remove are added when a settings folder was found or an .aspx file exists in
		// the source folder.
		if (settingsFolderFound || General.FileExistsInFolderSimple(sourceFolder, "*.aspx"))
		{
			SharedProjectFileConversion.Instance.AddUsingsToRemove();
		}

		string updateInfo;
		CSConvert.Converter.FrameworkReferences.LoadReferencedAssemblies(out updateInfo);
		if (updateInfo.Length > 0)
		{
			Console.WriteLine(updateInfo);
		}
		// Framework assemblies are loaded and the definition queue is waited on. Project
		// references are then started and the definition requests are waited on, all before the
		// App_Code and web passes begin.
		ProjectSkippingMsg.WaitForDefinitionQueue();

		CSConvert.Converter.ProjectReferences.StartLoading();
		ProjectSkippingMsg.WaitForDefinitionRequests();

		bool insideAppCode = false;
		// Third pass: starts outside App_Code with two empty lists that collect App_Code files
		// across the recursion.
		ConvertAppCodeFolders(sourceFolder, destinationFolder, sourceFolder, destinationFolder, ref totalLinesConverted, ref insideAppCode, new List<string>(), new List<string>());
		if (App.IsCancelled)
		{
			Console.WriteLine("The folder conversion was cancelled.");
			return false;
		}

		List<string> webFilePaths = new List<string>();
		General.GetFiles(sourceFolder, "*" + App.SourceFileExtension, webFilePaths);
		for (int index = 0; index < webFilePaths.Count; index++)
		{
			if (SharedProjectFileConversion.Instance.ContainsDefinedConstant(webFilePaths[index]))
			{
				webFilePaths.RemoveAt(index);
			}
		}

		// Fourth pass: converts code-behind files and rewrites or copies every other file, folder
		// by folder.
		ConvertWebFilesInFolder(sourceFolder, destinationFolder, sourceFolder, destinationFolder);
		if (App.IsCancelled)
		{
			Console.WriteLine("The folder conversion was cancelled.");
			return false;
		}

		string miFileFullname;
		if (App.IsInstantVB && WebControlDeclarations.WriteDeclarations(out miFileFullname))
		{
			Console.WriteLine(miFileFullname);
		}

		int linesConverted, projsConverted, filesConverted;
		// Totals come from Notes, which was reset at the start of this run.
		Notes.GetTotals(out linesConverted, out projsConverted, out filesConverted);
		FolderConversionLog.Record(sourceFolder, destinationFolder, linesConverted, projsConverted, filesConverted);

		Console.WriteLine(Notes.StatusMessage);

		return true;
	}

	/// <summary>
	/// Creates the destination folder at each level before recursing into children. When
	/// LicenseState.IsFileLimit is set, it also adds to lineCount the lines of source-extension
	/// files that are not blank and do not start with the line comment token. For example, a
	/// 10-line file with 2 blank and 3 comment lines adds 5.
	/// </summary>
	private static void PrepareFolders(string sourceFolder, string destinationFolder, string rootSourceFolder, string rootDestinationFolder, ref int lineCount)
	{
		if (!System.IO.Directory.Exists(destinationFolder))
		{
			System.IO.Directory.CreateDirectory(destinationFolder);
		}

		if (LicenseState.IsFileLimit)
		{
			string[] files = System.IO.Directory.GetFiles(sourceFolder, "*.*");
			if (files != null && files.Length > 0)
			{
				for (int index = 0; index < files.Length; index++)
				{
					bool isAspcx = StringHelper.EndsWithIgnoreCase(files[index], "." + App.SourceFileExtension);
					if (isAspcx)
					{
						string fileContent;
						General.GetCodeFromFile(files[index], out fileContent);
						string[] lineMatches = StringHelper.SplitLines(fileContent);
						int aspxTagCount = 0;
						for (int aspIndex = 0; aspIndex < lineMatches.Length; aspIndex++)
						{
							if (lineMatches[aspIndex].Trim().Length > 0)
							{
								if (!StringHelper.StartsWithAt(lineMatches[aspIndex], 0, CodeComments.SourceLineCommentToken, true, true))
								{
									aspxTagCount++;
								}
							}
						}
						if (isAspcx)
						{
							lineCount = lineCount + aspxTagCount;
						}
					}
				}
			}
		}

		string[] folders = System.IO.Directory.GetDirectories(sourceFolder);
		for (int f = 0; f < folders.Length; f++)
		{
			// The child's destination is its path with the root source text replaced by the root
			// destination. For example, with roots "C:\src" and "D:\out", "C:\src\web\img" becomes
			// "D:\out\web\img".
			string folderDest = folders[f].Replace(rootSourceFolder, rootDestinationFolder);
			PrepareFolders(folders[f], folderDest, rootSourceFolder, rootDestinationFolder, ref lineCount);
		}
	}

	/// <summary>
	/// Collects the source-code files under each App_Code folder into codeFileFullpaths, with a
	/// parallel extraPaths list holding each file's subfolder relative to App_Code. Non-code files
	/// are copied straight across. When the recursion returns to the App_Code folder itself, the
	/// whole batch is converted into that folder's destination and both lists are cleared.
	/// </summary>
	private static void ConvertAppCodeFolders(string sourceFolder, string destinationFolder, string rootSourceFolder, string rootDestinationFolder, ref int convertedCount, ref bool insideAppCode, List<string> codeFileFullpaths, List<string> extraPaths)
	{
		bool isAppCodeFolder = false;

		// insideAppCode is shared by ref across the recursion. It is set at an App_Code folder and
		// cleared only when "\App_Code" appears nowhere in the path, so nested subfolders keep the
		// value they inherit.
		if (StringHelper.EndsWithIgnoreCase(sourceFolder, System.IO.Path.DirectorySeparatorChar + "App_Code"))
		{
			insideAppCode = true;
			isAppCodeFolder = true;
		}
		else if (StringHelper.IndexOfCode(sourceFolder, System.IO.Path.DirectorySeparatorChar + "App_Code", 0, false) == -1) // not anywhere inside this path
		{
			insideAppCode = false;
		}

		if (insideAppCode)
		{
			string[] files = System.IO.Directory.GetFiles(sourceFolder, "*.*");
			for (int f = 0; f < files.Length; f++)
			{
				string filename = System.IO.Path.GetFileName(files[f]);
				// Non-code files are copied unchanged into the mirrored destination folder.
				if (!StringHelper.EndsWithIgnoreCase(filename, App.SourceFileExtension))
				{
					General.CopyFile(files[f], destinationFolder + System.IO.Path.DirectorySeparatorChar + filename);
				}
			}

			string[] sourceCodeFiles = System.IO.Directory.GetFiles(sourceFolder, "*" + App.SourceFileExtension);
			if (sourceCodeFiles.Length > 0)
			{
				codeFileFullpaths.AddRange(sourceCodeFiles);

				string subpath = "";
				if (isAppCodeFolder)
				{
					subpath = "";
				}
				else
				{
					// The match is case-insensitive through ToUpper. For "C:\s\App_Code\Data\Sql"
					// the subpath is "Data\Sql", and every code file in this folder gets that same
					// value.
					int appPathIndex = StringHelper.LastIndexOf(sourceFolder.ToUpper(), System.IO.Path.DirectorySeparatorChar + "APP_CODE" + System.IO.Path.DirectorySeparatorChar);
					if (appPathIndex > -1)
					{
						subpath = sourceFolder.Substring(appPathIndex + (System.IO.Path.DirectorySeparatorChar + "App_Code" + System.IO.Path.DirectorySeparatorChar).Length);
					}
				}

				// extraPaths grows by exactly as many entries as codeFileFullpaths, so index i
				// pairs each file with its subpath.
				string[] subpaths = new string[sourceCodeFiles.Length];
				for (int index = 0; index < subpaths.Length; index++)
				{
					subpaths[index] = subpath;
				}
				extraPaths.AddRange(subpaths);
			}
		}

		string[] folders = System.IO.Directory.GetDirectories(sourceFolder);
		for (int f = 0; f < folders.Length; f++)
		{
			string folderDest = folders[f].Replace(rootSourceFolder, rootDestinationFolder);
			ConvertAppCodeFolders(folders[f], folderDest, rootSourceFolder, rootDestinationFolder, ref convertedCount, ref insideAppCode, codeFileFullpaths, extraPaths);
			if (App.IsCancelled)
			{
				return;
			}
		}

		if (isAppCodeFolder)
		{
			if (codeFileFullpaths.Count > 0)
			{
				// Converts the batch gathered from this App_Code folder and all its subfolders,
				// reporting progress through ConsoleCommon.ReportProgress.
				MyNamespaceConversionRunner conv = new MyNamespaceConversionRunner(true, codeFileFullpaths, destinationFolder, extraPaths);
				conv.SetProgress(new Progress<string>(ConsoleCommon.ReportProgress), null, null, null);
				conv.Convert();

				int numConvSourceCodeFiles = conv.ClassCount;
				// On cancellation the lists are not cleared and the class count is not added.
				if (App.IsCancelled)
				{
					return;
				}

				codeFileFullpaths.Clear();
				extraPaths.Clear();

				convertedCount = convertedCount + numConvSourceCodeFiles;
			}
		}
	}

	/// <summary>
	/// Returns without recursing when the destination folder is missing or the folder ends in
	/// "bin", "obj" or "App_Code", so those whole subtrees are skipped. App_Code content was
	/// handled by the previous pass.
	/// </summary>
	private static void ConvertWebFilesInFolder(string sourceFolder, string destinationFolder, string rootSourceFolder, string rootDestinationFolder)
	{
		if (!System.IO.Directory.Exists(destinationFolder))
		{
			return;
		}

		if (StringHelper.EndsWith(sourceFolder, System.IO.Path.DirectorySeparatorChar + "bin") || StringHelper.EndsWith(sourceFolder, System.IO.Path.DirectorySeparatorChar + "obj"))
		{
			return;
		}

		if (StringHelper.EndsWith(sourceFolder, System.IO.Path.DirectorySeparatorChar + "App_Code"))
		{
			return;
		}

		string[] files = System.IO.Directory.GetFiles(sourceFolder, "*.*");
		if (files != null && files.Length > 0)
		{
			List<string> codebehindFilePaths = new List<string>();
			List<string> extraPaths = new List<string>();
			for (int index = 0; index < files.Length; index++)
			{
				// Files matching a defined constant are blanked out so the later loop skips them.
				if (SharedProjectFileConversion.Instance.ContainsDefinedConstant(files[index]))
				{
					files[index] = "";
				}
				else
				{
					bool isCodebehind = StringHelper.EndsWithIgnoreCase(files[index], App.SourceFileExtension);
					if (isCodebehind)
					{
						codebehindFilePaths.Add(files[index]);
						extraPaths.Add("");

						// The markup file's path is the code-behind path with
						// App.SourceFileExtension removed from its end.
						string designerCodeFilePath = files[index].Substring(0, files[index].Length - App.SourceFileExtension.Length);
						if (System.IO.File.Exists(designerCodeFilePath))
						{
							string codeContent;
							General.GetCodeFromFile(designerCodeFilePath, out codeContent);
							// The Inherits value is the page class. For each "<asp:" tag, the word
							// after the prefix is the control type, and an unqualified type gets
							// the System.Web.UI.WebControls prefix. For example, "<asp:Label
							// id=\"lblName\"" records lblName as System.Web.UI.WebControls.Label
							// on that class.
							int inheritsNameStart = StringHelper.IndexOf(codeContent, "Inherits=\"");
							if (inheritsNameStart > -1)
							{
								int startQuote = codeContent.IndexOf('"', inheritsNameStart);
								int endQuote = codeContent.IndexOf('"', startQuote + 1);
								if (endQuote > -1)
								{
									string className = codeContent.Substring(startQuote + 1, endQuote - startQuote - 1).Trim();

									int foundIndex = -1;
									// Each search resumes one past the previous match, so each tag
									// is visited once. The loop ends when no further match is
									// found.
									while ((foundIndex = StringHelper.IndexOf(codeContent, "<asp:", foundIndex + 1)) > -1)
									{
										int controlTypeStart = foundIndex + "<asp:".Length;
										string controlType = IdentifierHelper.GetWordAfter(codeContent, controlTypeStart);
										if (controlType.Length > 0)
										{
											string systemControlTypeName;
											if (controlType.IndexOf('.') > -1)
											{
												systemControlTypeName = controlType;
											}
											else
											{
												systemControlTypeName = "System.Web.UI.WebControls." + controlType;
											}

											// The id is looked for after the type name, and the
											// text between the next pair of quotes becomes the
											// control name.
											int idStart = StringHelper.IndexOfWord(codeContent, "id=\"", controlTypeStart + controlType.Length, false);
											if (idStart > -1)
											{
												int startQuote0 = codeContent.IndexOf('"', idStart);
												int endQuote0 = codeContent.IndexOf('"', startQuote0 + 1);
												if (endQuote0 > -1)
												{
													string controlName = codeContent.Substring(startQuote0 + 1, endQuote0 - startQuote0 - 1).Trim();
													WebControlDeclarations.Add(controlName, className, systemControlTypeName);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			} // end of for loop through files in this folder

			// All code-behind files in this folder are converted as one batch. Their extraPaths
			// are empty, so output goes to the folder root.
			if (codebehindFilePaths.Count > 0)
			{
				MyNamespaceConversionRunner conv = new MyNamespaceConversionRunner(true, codebehindFilePaths, destinationFolder, extraPaths);
				conv.SetProgress(new Progress<string>(ConsoleCommon.ReportProgress), null, null, null);
				conv.Convert();

				if (App.IsCancelled)
				{
					return;
				}
			}

			// Convert all other files in this folder
			for (int index = 0; index < files.Length; index++)
			{
				// Entries blanked in the first loop are skipped here.
				if (files[index].Length > 0)
				{
					// .config and .webinfo files are rewritten. A read failure is printed and that
					// file is skipped.
					if (StringHelper.EndsWith(files[index], ".config") || StringHelper.EndsWith(files[index], ".webinfo")) // whether .config or .webinfo
					{
						System.Text.Encoding encoding;
						string text0 = "";
						try
						{
							General.GetCodeFromFile(files[index], out text0, out encoding);
						}
						catch
						{
							Console.WriteLine("The file " + files[index] + " could not be accessed. You'll have to copy and modify this file manually.");
							continue;
						}

						if (StringHelper.EndsWith(files[index], "web.config"))
						{
							Find.ReplaceCSConfigToVBConfig(ref text0);
						}
						else if (StringHelper.EndsWith(files[index], ".config")) // .config
						{
							Find.ReplaceCSConfigToVBConfig(ref text0);
						}
						else if (StringHelper.EndsWith(files[index], ".webinfo"))
						{
							string rootedDestFolder;
							// files[index] is passed by ref and can be changed here. The
							// destination file name is taken from it afterwards.
							Find.ReplaceForConvertWebInfo(ref text0, out rootedDestFolder, ref files[index], sourceFolder, destinationFolder);
						}

						string destinationFile = destinationFolder + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(files[index]);
						try
						{
							// if the dest file exists and it's read-only, we'll get an exception, so just set the attributes to normal
							if (System.IO.File.Exists(destinationFile))
							{
								System.IO.File.SetAttributes(destinationFile, System.IO.FileAttributes.Normal);
							}
							General.PutCodeInFile(destinationFile, text0, encoding);
						}
						catch
						{
							Console.WriteLine("The file " + files[index] + " could not be converted. You'll have to copy and modify this file manually.");
						}
					}
					else if (!(StringHelper.EndsWith(files[index], ".sln") || StringHelper.EndsWith(files[index], App.SourceFileExtension) || StringHelper.EndsWith(files[index], ".user") || StringHelper.EndsWith(files[index], App.SourceProjectExtension) || StringHelper.EndsWith(files[index], ".vbdproj") || StringHelper.EndsWith(files[index], ".csdproj")))
					{
						// Every other file is copied as-is, except solution, code-behind, .user
						// and project files, which other passes produce.
						General.CopyFile(files[index], destinationFolder + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(files[index]));
					}
				}
			}
		} // end of if files not null

		string[] folders = System.IO.Directory.GetDirectories(sourceFolder);
		for (int f = 0; f < folders.Length; f++)
		{
			string folderDest = folders[f].Replace(rootSourceFolder, rootDestinationFolder);
			ConvertWebFilesInFolder(folders[f], folderDest, rootSourceFolder, rootDestinationFolder);
			if (App.IsCancelled)
			{
				return;
			}
		}
	}

	/// <summary>
	/// For each folder, rewrites solutions, then .projitems and .shproj files, then converts
	/// project files, then recurses into subfolders.
	/// </summary>
	private static void ConvertSolutionsAndProjects(string sourceFolder, string destinationFolder, string rootSourceFolder, string rootDestinationFolder, ref int totalLinesConverted, bool option, ref int projectCount)
	{
		string[] solutions = System.IO.Directory.GetFiles(sourceFolder, "*.sln");
		for (int index = 0; index < solutions.Length; index++)
		{
			string text;
			System.Text.Encoding encoding;
			try
			{
				General.GetCodeFromFile(solutions[index], out text, out encoding);
			}
			catch
			{
				Console.WriteLine("The file " + solutions[index] + " could not be accessed. You'll have to copy and modify this file manually.");
				continue;
			}

			string sourcePath, destPath;
			// When the extracted source path is longer than one character, localhost URLs that
			// point at it are moved to the destination path with forward slashes. This is done
			// both with the trailing slash and without it before a closing quote.
			General.ExtractFolders(rootSourceFolder, rootDestinationFolder, out sourcePath, out destPath);
			if (sourcePath.Length > 1)
			{
				text = text.Replace("localhost" + sourcePath.Replace("\\", "/"), "localhost" + destPath.Replace("\\", "/"));
				text = text.Replace("localhost" + sourcePath.Replace("\\", "/").TrimEnd(new char[] {'/'}) + "\"", "localhost" + destPath.Replace("\\", "/").TrimEnd(new char[] {'/'}) + "\"");
			}
			// Only extensions directly followed by a quote are swapped, which limits the change to
			// quoted project paths.
			text = text.Replace(App.SourceProjectExtension + "\"", App.TargetProjectExtension + "\"");

			Find.SwitchProjectGUIDs(ref text);

			if (App.IsInstantCSharp)
			{
				text = text.Replace("DefaultWebSiteLanguage = \"Visual Basic\"", "DefaultWebSiteLanguage = \"Visual C#\"");
			}
			else
			{
				text = text.Replace("DefaultWebSiteLanguage = \"Visual C#\"", "DefaultWebSiteLanguage = \"Visual Basic\"");
			}
			// Leading whitespace is removed before the solution is saved.
			text = text.TrimStart();

			try
			{
				string destFile = destinationFolder + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(solutions[index]);
				// if the dest file exists and it's read-only, we'll get an exception, so just set the attributes to normal
				if (System.IO.File.Exists(destFile))
				{
					System.IO.File.SetAttributes(destFile, System.IO.FileAttributes.Normal);
				}
				General.PutCodeInFile(destFile, text, encoding);
			}
			catch
			{
				Console.WriteLine("The file " + solutions[index] + " could not be converted. You'll have to copy and modify this file manually.");
			}
		}

		string[] projItemsFilesInFolder = System.IO.Directory.GetFiles(sourceFolder, "*.projitems");
		for (int index = 0; index < projItemsFilesInFolder.Length; index++)
		{
			string text;
			System.Text.Encoding encoding;
			General.GetCodeFromFile(projItemsFilesInFolder[index], out text, out encoding);

			Find.ReplaceProjItems(ref text);

			string destFile = destinationFolder + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(projItemsFilesInFolder[index]);
			// if the dest file exists and it's read-only, we'll get an exception, so just set the attributes to normal
			if (System.IO.File.Exists(destFile))
			{
				System.IO.File.SetAttributes(destFile, System.IO.FileAttributes.Normal);
			}
			General.PutCodeInFile(destFile, text, encoding);
		}

		string[] sharedProjFilesInFolder = System.IO.Directory.GetFiles(sourceFolder, "*.shproj");
		for (int index = 0; index < sharedProjFilesInFolder.Length; index++)
		{
			string text;
			System.Text.Encoding encoding;
			General.GetCodeFromFile(sharedProjFilesInFolder[index], out text, out encoding);

			Find.ReplaceSHProject(ref text);

			string destFile = destinationFolder + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(sharedProjFilesInFolder[index]);
			// if the dest file exists and it's read-only, we'll get an exception, so just set the attributes to normal
			if (System.IO.File.Exists(destFile))
			{
				System.IO.File.SetAttributes(destFile, System.IO.FileAttributes.Normal);
			}
			General.PutCodeInFile(destFile, text, encoding);
		}

		// With App.IsInstantVB the pattern "*.cs*proj" is used, otherwise the source project
		// extension. The count grows by the number of matches, before any of them are converted.
		string[] projFilesInFolder = System.IO.Directory.GetFiles(sourceFolder, App.IsInstantVB ? "*.cs*proj" : "*" + App.SourceProjectExtension);
		projectCount = projectCount + projFilesInFolder.Length;
		for (int index = 0; index < projFilesInFolder.Length; index++)
		{
			string destFile = System.IO.Path.GetFileName(projFilesInFolder[index]);
			destFile = StringHelper.Replace(destFile, App.SourceProjectExtension, App.TargetProjectExtension, false, false);
			// The ".csdproj" to ".vbdproj" swap is applied here whatever the conversion direction.
			destFile = StringHelper.Replace(destFile, ".csdproj", ".vbdproj", false, false);
			string newDestFile = destinationFolder + System.IO.Path.DirectorySeparatorChar + destFile;

			int linesConverted;
			string errorMessage;
			bool stopForError;
			ProjectConversion.ConvertProject(sourceFolder, projFilesInFolder[index], destinationFolder, newDestFile, true, false, out linesConverted, out errorMessage, true, out stopForError, null);
			// A stop returns from this folder's call after the message. The calling level checks
			// only App.IsCancelled before moving to the next folder.
			if (stopForError)
			{
				Console.WriteLine(ProjectSkippingMsg.LegacyProjectSkippingMessage);
				return;
			}
			if (App.IsCancelled)
			{
				return;
			}

			// Adds this project's converted line count to the run total shared through ref.
			totalLinesConverted = totalLinesConverted + linesConverted;
		}

		string[] folders = System.IO.Directory.GetDirectories(sourceFolder);
		for (int f = 0; f < folders.Length; f++)
		{
			string folderDest = folders[f].Replace(rootSourceFolder, rootDestinationFolder);
			ConvertSolutionsAndProjects(folders[f], folderDest, rootSourceFolder, rootDestinationFolder, ref totalLinesConverted, option, ref projectCount);
			if (App.IsCancelled)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Copies each file, using pathVals at the same index. A null or empty value puts the file at
	/// the destination root. Otherwise the file goes under that subfolder, which is created if
	/// needed; for example "Data\Sql" gives dest\Data\Sql\name.
	/// </summary>
	public static void CopyCodeFiles(List<string> cbFilepaths, string destinationFolder, List<string> pathVals)
	{
		if (cbFilepaths.Count > 0)
		{
			for (int index = 0; index < cbFilepaths.Count; index++)
			{
				string cbFilepath = cbFilepaths[index];
				System.IO.FileInfo fi = new System.IO.FileInfo(cbFilepath);
				string destFullPath;

				string pathVal = pathVals[index];
				if(pathVal == null || pathVal.Length == 0)
				{
					destFullPath = destinationFolder + System.IO.Path.DirectorySeparatorChar + fi.Name;
				}
				else
				{
					string parentFolderOfSourceFile = destinationFolder + System.IO.Path.DirectorySeparatorChar + pathVal;
					destFullPath = parentFolderOfSourceFile + System.IO.Path.DirectorySeparatorChar + fi.Name;
					if (!System.IO.Directory.Exists(parentFolderOfSourceFile))
					{
						System.IO.Directory.CreateDirectory(parentFolderOfSourceFile);
					}
				}
				General.CopyFile(cbFilepath, destFullPath);
			}
		}
	}

	/// <summary>
	/// Copies files from sourceFolder that are in none of the three exclusion lists and are not
	/// excluded project files. Each copy keeps its relative location under destinationFolder, and
	/// missing directories are created.
	/// </summary>
	public static void CopyOtherFiles(string sourceFolder, string destinationFolder, List<string> firstExcludedFiles, List<string> secondExcludedFiles, List<string> thirdExcludedFiles)
	{
		List<string> otherFiles = new List<string>();
		General.GetFiles(sourceFolder, "*.*", otherFiles);

		for (int index = 0; index < otherFiles.Count; index++)
		{
			string fileName = otherFiles[index];
			if (!General.StringInList(firstExcludedFiles, fileName) && !General.StringInList(secondExcludedFiles, fileName) && !General.StringInList(thirdExcludedFiles, fileName) && !ProjectFilteringHelper.IsExcludedProjectFile(fileName))
			{
				string destFileName;
				// The first occurrence of sourceFolder in the path is replaced by
				// destinationFolder, so "C:\s\a\b.txt" with "C:\s" and "D:\o" gives
				// "D:\o\a\b.txt". Paths without it are skipped, and so is a mapped path equal to
				// the source ignoring case, which would copy a file onto itself.
				int s = StringHelper.IndexOf(fileName, sourceFolder);
				if (s > -1)
				{
					destFileName = StringHelper.ReplaceRange(fileName, s, sourceFolder.Length, destinationFolder);
					if (!string.Equals(destFileName, otherFiles[index], StringComparison.OrdinalIgnoreCase))
					{
						System.IO.FileInfo fi = new System.IO.FileInfo(destFileName);
						fi.Directory.Create();
						General.CopyFile(fileName, destFileName);
					}
				}
			}
		}
	}
}
