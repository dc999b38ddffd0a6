// the folders of the console conversion under way
internal static class ConsoleFolders
{
	// the folder of the single file being converted
	public static string SourceFileFolder { get; set; } = "";

	/// <summary>
	/// the folder the conversion reads from, and the one it writes to
	/// </summary>
	public static string SourceFolder { get; set; } = "";
	public static string TargetFolder { get; set; } = "";
}
