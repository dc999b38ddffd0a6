// a trace of the conversion passes in the program's log (Log), when the user turns it on with the setting
// "log_conversion" (settings.json in App.DataFolder): each line a pass works on, and the time each pass takes on a file
internal static class ConversionLog
{
	public static bool Enabled
	{
		get
		{
			return UserSettings.GetBool("log_conversion", false);
		}
	}

	// the line the pass (e.g. "MainPass.Execute") is at in fileName
	public static void WriteLine(string line, string pass, string fileName, bool isNested)
	{
		Log.Write(pass + (isNested ? " (nested) " : " ") + fileName + ": " + line);
	}

	// the milliseconds the pass tagged passTag (e.g. "MP", "FP") took on fileName
	public static void Record(string fileName, int milliseconds, string passTag)
	{
		Log.Write(passTag + " " + fileName + ": " + milliseconds.ToString() + " ms");
		Log.Flush();
	}
}
