// the main pass's state read by the first and final passes
internal sealed partial class MainPass
{
	// the code converted is a snippet, not a whole file: set by the first pass
	public static bool IsSnippet { get; set; }

	// the line the main and final passes are converting
	public static string CurrentLine { get; set; } = "";

	// whether the final pass checks its time limit (App.TimedOut): where a limit is set
	public static bool TimeoutCheckEnabled
	{
		get
		{
			return App.ConversionTimeLimit > 0;
		}
	}
}
