// the record of a finished folder conversion in the program's log
internal static class FolderConversionLog
{
	/// <summary>
	/// Writes one summary line for a finished folder conversion.
	/// </summary>
	public static void Record(string sourceFolder, string targetFolder, int linesConverted, int projectsConverted, int filesConverted)
	{
		Log.Write("folder " + sourceFolder + " converted to " + targetFolder + ": " + linesConverted + " lines, " + projectsConverted + " projects, " + filesConverted + " files");
		// Flushed at once, so the record does not sit unwritten waiting for later log writes.
		Log.Flush();
	}
}
