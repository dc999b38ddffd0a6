// the comment a conversion issue (ControlFlags) is reported with in the target language: its text and whether it is a
// note, a warning or a task; the language tables (VBMethodsToOverride.AddErrorInfoFlags) give one for each issue
internal sealed class ErrorInfo
{
	public string Text { get; }
	public ErrorType Type { get; }

	// the note speaks of "the following" statement, which is shown as the source had it (Notes.EndNote)
	public bool ShowsOriginalLine { get; }

	public ErrorInfo(string text, ErrorType type, bool showsOriginalLine)
	{
		Text = text;
		Type = type;
		ShowsOriginalLine = showsOriginalLine;
	}
}
