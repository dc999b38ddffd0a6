using System;
using System.Collections.Generic;
using System.IO;

// checks made before a project's converted files are written
internal static class ProjectWriter
{
	// the project's user file goes with the converted project: it must be readable
	public static void WriteUserFile(string sourceFolder, string projectContent, string projectUserFile, bool overwriteFiles, string sourceProjectFile, out bool errorWritingToFile)
	{
		// without a user file there is nothing to check and no error
		errorWritingToFile = false;
		if (!File.Exists(projectUserFile))
			return;

		try
		{
			// the file is only opened and closed, to show it can be read; other exception types
			// than these two propagate
			using (File.OpenRead(projectUserFile))
			{
			}
		}
		catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
		{
			Console.WriteLine("The file " + projectUserFile + " could not be accessed. You'll have to copy and modify this file manually.");
			errorWritingToFile = true;
		}
	}

	// the target folder and the folders of the code files, once the linked files' relative paths fit in the target
	public static bool PrepareTargetFolder(string targetFolder, List<string> codeFiles, string sourceFolder, List<string> codeFileFolders)
	{
		// the linked files' relative paths are checked before any folder is created
		if (!ProjectSkippingMsg.ValidateLinkedFileTargets(targetFolder, codeFiles, sourceFolder, codeFileFolders))
			return false;

		try
		{
			Directory.CreateDirectory(targetFolder);
			foreach (string folder in codeFileFolders)
			{
				// an empty folder is the target folder itself, already created
				if (folder.Length > 0)
					Directory.CreateDirectory(Path.Combine(targetFolder, folder));
			}
		}
		catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
		{
			Console.WriteLine("The target folder " + targetFolder + " could not be created.");
			return false;
		}
		return true;
	}
}
