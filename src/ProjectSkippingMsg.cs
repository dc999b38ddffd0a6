/*
 * Runs console project conversions: it validates the project and target folder, derives the
 * destination project file name, resets shared state, loads references, then converts and prints
 * the result or the reason for stopping. Reference loading ends in a fixed order that reports
 * queue errors, waits for the definition queue, stops and drains the request queue, and then loads
 * types. ConvertProjectGroup repeats ConvertProject for each project in a group file and stops at
 * cancellation. ValidateLinkedFileTargets checks that a target path is deep enough for the
 * relative paths of linked files.
 */
using System;
using System.Collections.Generic;

internal static class ProjectSkippingMsg
{
	public static bool ConvertProject(string path, string targetPath, bool alwaysOverwriteExistingFiles)
	{
		if (!System.IO.File.Exists(path))
		{
			Console.WriteLine("The " + App.SourceLanguageName + " project specified does not exist.");
			return false;
		}

		var srcFile = new System.IO.FileInfo(path);
		var srcProjectFolder = srcFile.DirectoryName;
		string errMsg;
		if (General.ValidTargetFolder(targetPath, srcProjectFolder, out errMsg) == false)
		{
			Console.WriteLine(errMsg);
			return false;
		}

		// Swaps the source project extension for the target one, then switches between .csdproj
		// and .vbdproj to match the target language.
		var destFileName = StringHelper.Replace(srcFile.Name, App.SourceProjectExtension, App.TargetProjectExtension, false, false);
		if (App.TargetIsVB)
			destFileName = StringHelper.Replace(destFileName, ".csdproj", ".vbdproj", false, false);
		else
			destFileName = StringHelper.Replace(destFileName, ".vbdproj", ".csdproj", false, false);

		var destFilePath = targetPath + System.IO.Path.DirectorySeparatorChar + destFileName;

		// Tracker and reference state are reset before reference loading, and notes are reset
		// after it, so the status message printed below covers only this conversion.
		UserSymbolTracker.Instance.Reset();
		ReferenceManager.Instance.Reset();
		// An empty references file path makes File.Exists false, so no reference list is read from
		// file.
		LoadProjectReferences(path, srcProjectFolder, "", false, targetPath, out _);
		Notes.Reset();
		ProjectConversion.ConvertProject(srcProjectFolder, path, targetPath, destFilePath, false, false, out var extractedCount, out var extErrMsg, true, out var isLegacyProject, null);
		if (isLegacyProject == true)
		{
			Console.WriteLine(LegacyProjectSkippingMessage);
			return false;
		}

		if (App.IsCancelled)
		{
			Console.WriteLine("The project conversion was cancelled.");
			return false;
		}

		string cliMsg;
		if ((App.SourceIsCSharp) && (CLIDetector.HasCliIncompatibility(out cliMsg)))
			Console.WriteLine(cliMsg);

		Console.WriteLine(Notes.StatusMessage);
		return true;
	}

	public static void WaitForDefinitionQueue()
	{
		// Polls every 200 ms, and waits only while the consumer thread is running.
		if (DotNetTypeFilter.Instance.DefinitionQueue.IsConsumerThreadRunning)
		{
			while (!DotNetTypeFilter.Instance.DefinitionQueue.IsEmpty())
				System.Threading.Thread.Sleep(200);
		}
	}

	public static void WaitForDefinitionRequests()
	{
		while (!DotNetTypeFilter.Instance.DefinitionRequestQueue.IsEmpty())
			System.Threading.Thread.Sleep(200);
	}

	public static void ConvertProjectGroup(string groupFilePath)
	{
		var projects = ProjectGroupHelper.ReadProjects(groupFilePath);
		if (projects == null)
			return;

		var prjCount = projects.Count;
		if (prjCount == 0)
		{
			Console.WriteLine("The project group " + groupFilePath + " has no projects.");
			return;
		}

		for (int i = 0; i < prjCount; ++i)
		{
			var path = projects[i].Path;
			var tgtProjectFolder = projects[i].TargetFolder;
			// Each project is converted with overwriting on, and its result is not checked, so one
			// failed project does not stop the group.
			ConvertProject(path, tgtProjectFolder, true);

			if (App.IsCancelled)
			{
				Console.WriteLine("The group conversion was cancelled.");
				return;
			}

			string cliMsg;
			if ((App.SourceIsCSharp) && (CLIDetector.HasCliIncompatibility(out cliMsg)))
				Console.WriteLine(cliMsg);
		}
	}

	public static bool ValidateLinkedFileTargets(string targetPath, List<string> copiedSourcePaths, string srcProjectFolder, List<string> copiedRelTargetPaths)
	{
		int upLevelsOut;
		// The up-level budget is the number of separators, e.g. "C:\a\b" splits into 3 parts,
		// giving 2; forward slashes are used when any are present.
		if (targetPath.IndexOf('/') > -1)
			upLevelsOut = targetPath.Split('/').Length - 1;
		else
			upLevelsOut = targetPath.Split('\\').Length - 1;

		for (int i = 0; i < copiedSourcePaths.Count; ++i)
		{
			// The lists are matched by index, so copiedRelTargetPaths needs an entry for every
			// source path; "..\..\x.cs" needs 2 levels.
			var upLevelsNeeded = StringHelper.CountOccurrences(copiedRelTargetPaths[i], "..");
			if (upLevelsNeeded > 0)
			{
				if (upLevelsNeeded > upLevelsOut)
				{
					Console.WriteLine(@"The target path must be deep enough to contain the relative paths of the converted files (original file: " + copiedSourcePaths[i] + ").");
					return false;
				}
				else
				{
					// Checked only for files that go up levels and fit the budget; a true result
					// from DoesPathContainPath on the two folders rejects the target.
					if (PathValidation.DoesPathContainPath(srcProjectFolder, targetPath))
					{
						Console.WriteLine("The target folder cannot have any path in common with the source project folder when the source project has linked files.");
						return false;
					}
				}
			}
		}
		return true;
	}

	public static string LegacyProjectSkippingMessage
	{
		get
		{
			return "Legacy pre-MSBuild projects are not converted by " + App.ProductName + ". Upgrade this project before converting.";
		}
	}

	public static void LoadProjectReferences(string projectFilePath, string projectFolder, string referencesFilePath, bool isGroupConversion, string targetFolder, out bool cancelled)
	{
		cancelled = false;
		bool referencesFileExists = System.IO.File.Exists(referencesFilePath);
		var resolutionFailures = new List<AssemblyResolutionFailure>();
		var references = new List<string>();
		if (referencesFileExists)
			ReferenceManager.Instance.ReadReferenceList(referencesFilePath, references);

		try
		{
			// Names are cleared so that only this project's references are present before
			// System.Core is added below, unless it is excluded.
			ReferenceManager.Instance.ReferenceNames.Clear();
			string loadErrMsg;
			ProjectReferenceLoader.LoadReferences(projectFilePath, projectFolder, resolutionFailures, references, out loadErrMsg);
			if (loadErrMsg.Length > 0)
				Console.WriteLine(loadErrMsg);

			if (!ReferenceManager.Instance.ExcludesSystemCore && !ReferenceManager.Instance.ReferenceNames.Contains("System.Core"))
				ReferenceManager.Instance.ReferenceNames.Add("System.Core");

			if (resolutionFailures.Count > 0)
				WriteResolutionFailures(resolutionFailures);

			if (ReferenceManager.Instance.UsesDefaultSharedAssemblies)
			{
				string sharedErrMsg;
				ReferenceManager.Instance.LoadSharedAssemblies("Default Shared Assemblies", out sharedErrMsg);
				if (sharedErrMsg.Length > 0)
					Console.WriteLine(sharedErrMsg);
			}
		}
		finally
		{
			// cancelled is set false at entry, so these steps run here even when loading throws.
			if (!cancelled)
			{
				string queueErrMsg;
				DotNetTypeFilter.Instance.DefinitionQueue.GetErrors(out queueErrMsg);
				if (queueErrMsg.Length > 0)
					Console.WriteLine(queueErrMsg);

				WaitForDefinitionQueue();
				// StopAdding is called between the two waits, and LoadTypes runs only after both
				// queues report empty.
				DotNetTypeFilter.Instance.DefinitionRequestQueue.StopAdding();
				WaitForDefinitionRequests();
				CSConvert.Converter.ProjectReferences.LoadTypes();
			}
		}
	}

	private static void WriteResolutionFailures(List<AssemblyResolutionFailure> resolutionFailures)
	{
		try
		{
			// Any exception while printing is replaced by a single message, so reporting never
			// stops reference loading.
			foreach (var failure in resolutionFailures)
				failure.WriteToConsole();
		}
		catch
		{
			Console.WriteLine("Error displaying assembly resolution failure messages to console.");
		}
	}
}
