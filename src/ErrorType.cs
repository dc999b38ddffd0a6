// how a conversion note is reported: a note, a warning, or a task left for the user
internal enum ErrorType
{
	Note,
	Warning,
	Task
}
