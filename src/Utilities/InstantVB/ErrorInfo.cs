// the comment a conversion issue (ControlFlags) is reported with in the target language: its text and whether it is a
// note, a warning or a task; the language tables (VBMethodsToOverride.AddErrorInfoFlags) give one for each issue
internal sealed class ErrorInfo
{
	public string Text { get; }
	public ErrorType Type { get; }

	// the third value of each table entry; no part of the program that stands reads it yet (its meaning is not known)
	private readonly bool tableFlag;

	public ErrorInfo(string text, ErrorType type, bool tableFlag)
	{
		Text = text;
		Type = type;
		this.tableFlag = tableFlag;
	}
}
