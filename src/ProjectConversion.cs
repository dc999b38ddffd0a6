/*
 * Converts one project inside a conversion session. The project file is loaded into lists of code,
 * other and resource files, each with a folder list that matches it by index. Web conversion is
 * switched on when imports or .aspx files are found. After the user file is written and the target
 * folder is prepared, it adds extra top-level files and reads the root namespace. It converts the
 * project file text, runs the code conversion with console progress, writes the converted project,
 * handles other and resource files, and records elapsed time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal static class ProjectConversion
{
	public static void ConvertProject(string sourceFolder, string sourceProjectFile, string targetFolder, string targetProjectFile, bool isPartOfSolution, bool copyOtherFiles, out int convertedFileCount, out string copySummary, bool overwriteFiles, out bool projectError, List<string> additionalFiles = null)
	{
		copySummary = "";
		convertedFileCount = 0;
		// Every later step reads or updates state through Conversion.Session.
		Conversion.Session.Begin();

		List<string> codeFiles = new List<string>();
		List<string> codeFileFolders = new List<string>();
		List<string> otherFiles = new List<string>();
		List<string> otherFileFolders = new List<string>();
		List<string> resourceFiles = new List<string>();
		List<string> resourceFolders = new List<string>();

		// The six lists are filled in place; each folder list stays aligned by index with its file
		// list.
		Conversion.Session.LoadProject(sourceFolder, sourceProjectFile, out string targetProject, out string projectContent, out Encoding encoding, codeFiles, codeFileFolders, otherFiles, otherFileFolders, resourceFiles, resourceFolders, out projectError);

		// On a project error the out values stay at zero files and an empty summary.
		if (projectError)
		{
			return;
		}

		bool containsAspx;
		List<string> diagnosticLog;

		containsAspx = Find.GetImports(sourceFolder, out diagnosticLog);

		// The diagnostic lines are printed only when imports indicate ASPX content.
		if (containsAspx)
		{
			foreach (string listEntry in diagnosticLog)
			{
				Console.WriteLine(listEntry);
			}
		}

		if (containsAspx || General.FileExistsInFolderSimple(sourceFolder, "*.aspx"))
		{
			Conversion.Session.EnableWebConversion();
		}

		string projectUserFile = sourceProjectFile + ".user";

		ProjectWriter.WriteUserFile(sourceFolder, projectContent, projectUserFile, overwriteFiles, sourceProjectFile, out bool errorWritingToFile);

		if (errorWritingToFile)
		{
			return;
		}

		if (!ProjectWriter.PrepareTargetFolder(targetFolder, codeFiles, sourceFolder, codeFileFolders))
		{
			return;
		}

		try
		{
			// Each extra file is paired with an empty folder entry to keep otherFiles and
			// otherFileFolders aligned.
			if (File.Exists(projectUserFile))
			{
				otherFiles.Add(projectUserFile);
				otherFileFolders.Add("");
			}

			string webInfoFile = sourceProjectFile + ".webinfo";
			if (File.Exists(webInfoFile))
			{
				otherFiles.Add(webInfoFile);
				otherFileFolders.Add("");
			}

			string[] configFiles = Directory.GetFiles(sourceFolder, "*.config", SearchOption.TopDirectoryOnly);

			if (configFiles != null)
			{
				for (int i = 0; i < configFiles.Length; i++)
				{
					// Skips configs already listed; the list match uses exact string comparison.
					if (!otherFiles.Contains(configFiles[i]))
					{
						otherFiles.Add(configFiles[i]);
						otherFileFolders.Add("");
					}
				}
			}

			string rootNamespace = "";
			// Takes the text between the first <RootNamespace> and the next closing tag, matching
			// either tag regardless of case, then trims it. For example, "<RootNamespace> Foo
			// </RootNamespace>" gives "Foo". If either tag is missing, the result stays empty.
			int rootNamespaceStart = StringHelper.IndexOfIgnoreCase(projectContent, "<RootNamespace>");
			if (rootNamespaceStart > -1)
			{
				int rootNamespaceEnd = StringHelper.IndexOfIgnoreCase(projectContent, "</RootNamespace>", rootNamespaceStart);
				if (rootNamespaceEnd > -1)
				{
					int beginIndex = rootNamespaceStart + ("<RootNamespace>").Length;
					rootNamespace = projectContent.Substring(beginIndex, rootNamespaceEnd - beginIndex).Trim();
				}
			}

			// Project settings are read only for non-SDK-style projects, and only when the option
			// is on.
			if (Options.ConversionOptions.UseProjectSettings && !Conversion.Session.IsSdkStyle)
			{
				Conversion.Session.ReadProjectSettings(projectContent);
			}

			TimeHelper.GetTimeParts(out int startHours, out int startMinutes, out int startSeconds);

			if (Conversion.Session.IsSdkStyle)
			{
				LorriVik.GlobalUsings.ReadProjectFile(targetProject);
			}

			// targetProject is converted in place, and the result is what gets written to
			// targetProjectFile below.
			Conversion.Session.ConvertProjectFile(ref targetProject, isPartOfSolution || copyOtherFiles, additionalFiles, rootNamespace);

			if (codeFiles.Count > 0)
			{
				// XAML root namespaces are registered before the code conversion runs.
				for (int i = 0; i < otherFiles.Count; i++)
				{
					if (StringHelper.EndsWithIgnoreCase(Path.GetFileName(otherFiles[i]), ".xaml"))
					{
						Conversion.Session.ReadXamlNamespace(otherFiles[i], out string xamlRootNamespace);

						Conversion.Session.AddXamlNamespace(xamlRootNamespace);
					}
				}

				MyNamespaceConversionRunner converter = new MyNamespaceConversionRunner(isPartOfSolution, codeFiles, targetFolder, codeFileFolders);

				converter.SetProgress(new Progress<string>(ConsoleCommon.ReportProgress), null, null, null);
				converter.Convert();

				convertedFileCount = converter.ClassCount;
				Notes.AddConvertedProject(convertedFileCount);

				// A cancel returns before the converted project file is written or any other files
				// are copied.
				if (App.IsCancelled)
				{
					return;
				}
			}
			else if (!isPartOfSolution)
			{
				// This message is printed only for a standalone project; within a solution an
				// empty project is silent.
				Console.WriteLine("No " + App.SourceFileExtension + " code files were found for the project (" + Path.GetFileName(sourceProjectFile) + ").");
			}

			General.PutCodeInFile(targetProjectFile, targetProject, encoding);

			Find.ConvertReferenceFiles(otherFiles, targetFolder, sourceFolder, otherFileFolders, out copySummary);

			if (resourceFiles.Count > 0)
			{
				ResourceConverter.ConvertResources(resourceFiles, targetFolder, resourceFolders);

				if (resourceFiles.Count > 0)
				{
					for (int i = 0; i < resourceFiles.Count; i++)
					{
						// Each resource file is registered with the session after ConvertResources
						// has run.
						Conversion.Session.RegisterResourceFile(resourceFiles[i]);
					}
				}
			}

			ConsoleConversion.CopyOtherFiles(sourceFolder, targetFolder, codeFiles, otherFiles, resourceFiles);

			TimeHelper.GetTimeParts(out int endHours, out int endMinutes, out int endSeconds);
			// Elapsed hours, minutes and seconds are passed as separate differences of the start
			// and end time parts.
			UserSettings.AddRecentConversion(sourceProjectFile, targetProjectFile, endHours - startHours, endMinutes - startMinutes, endSeconds - startSeconds);
		}
		finally
		{
			// Every return inside the try block still ends the session.
			Conversion.Session.End();
		}
	}
}
