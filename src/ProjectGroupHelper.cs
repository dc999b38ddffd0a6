/*
 * Reads a project group file into one entry for each project and its target folder. Exists is the
 * check to make before ReadProjects. ReadProjects returns null, not a partial list, when the file
 * cannot be read or any non-blank line lacks a '|', so one bad line discards the whole group.
 */
using System;
using System.Collections.Generic;
using System.IO;

// a project group file: one project a line, as "project path|target folder"; relative paths are taken from the group file's folder
internal static class ProjectGroupHelper
{
	internal sealed class Entry
	{
		public string Path { get; }
		public string TargetFolder { get; }

		public Entry(string path, string targetFolder)
		{
			Path = path;
			TargetFolder = targetFolder;
		}
	}

	public static bool Exists(string groupFilePath)
	{
		return groupFilePath.Length > 0 && File.Exists(groupFilePath);
	}

	public static List<Entry> ReadProjects(string groupFilePath)
	{
		string text;
		try
		{
			General.GetCodeFromFile(groupFilePath, out text);
		}
		catch (IOException)
		{
			Console.WriteLine("The project group " + groupFilePath + " could not be read.");
			return null;
		}

		// The group file path is made full first, so a relative one still gives a folder;
		// Path.Combine returns an entry's path unchanged when it is already rooted.
		string groupFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(groupFilePath));
		List<Entry> projects = new List<Entry>();
		foreach (string line in StringHelper.SplitLines(text))
		{
			// Blank lines are skipped rather than reported.
			if (line.Trim().Length == 0)
				continue;

			int separator = line.IndexOf('|');
			if (separator == -1)
			{
				Console.WriteLine("The project group line '" + line.Trim() + "' has no target folder.");
				return null;
			}

			string projectPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(groupFolder, line.Substring(0, separator).Trim()));
			string targetFolder = System.IO.Path.GetFullPath(System.IO.Path.Combine(groupFolder, line.Substring(separator + 1).Trim()));
			projects.Add(new Entry(projectPath, targetFolder));
		}
		return projects;
	}
}
