using System;
using System.Collections.Generic;
using System.Text;

// the conversion notes (notes, warnings and tasks written as comments above the converted line they concern) and the
// statistics of a conversion run: lines, files and projects converted
internal static class Notes
{
	private static readonly List<string> pending = new List<string>();
	private static Dictionary<ControlFlags, ErrorInfo> messages;
	private static int lineCount;
	private static int sourceLineCount;
	private static int fileCount;
	private static int projectCount;

	// the indentation of the source line being converted: the notes written for it get the same
	public static string CurrentIndent { get; set; } = "";

	/// <summary>
	/// built on first use from VBMethodsToOverride.AddErrorInfoFlags; an issue with no entry there
	/// has no note, so Add and AddComment drop it and IsReported is false
	/// </summary>
	private static Dictionary<ControlFlags, ErrorInfo> Messages
	{
		get
		{
			if (messages == null)
			{
				messages = new Dictionary<ControlFlags, ErrorInfo>();
				VBMethodsToOverride.AddErrorInfoFlags(messages);
			}

			return messages;
		}
	}

	// adds the note for issue to the notes written above the line being converted; an issue the target language has
	// no note for is not reported
	public static void Add(ControlFlags issue)
	{
		ErrorInfo info;
		if (Messages.TryGetValue(issue, out info))
		{
			Add(info.Type, info.Text);
			// a note of this kind speaks of the source line itself, so the original line follows
			// it at once, after any notes already pending
			if (info.ShowsOriginalLine)
			{
				EndNote();
			}
		}
	}

	// adds a note of the kind given to the notes written above the line being converted (once, however often added)
	public static void Add(ErrorType type, string text)
	{
		string note = NoteComment(type, text);
		// the check is on the whole comment line with its prefix: the same text added as a note
		// and as a warning gives two lines, but added twice as a note it gives one
		if (!pending.Contains(note))
		{
			pending.Add(note);
		}
	}

	// ends the note just added ("There is no VB equivalent to 'volatile':") with the line it speaks of as the source
	// had it, commented out, since the converted line no longer shows what the note is about; written once, after the
	// notes of the line
	public static void EndNote()
	{
		string original = MainPass.CurrentLine.Trim();
		// with no note pending the original line would stand alone, and a blank source line has
		// nothing to show
		if (pending.Count == 0 || original.Length == 0)
		{
			return;
		}

		string originalLine = CodeComments.LineCommentToken + "ORIGINAL LINE: " + original;
		// removing first keeps the original line once and moves it after the notes added since;
		// e.g. note A, EndNote, note B, EndNote gives A, B, original line
		pending.Remove(originalLine);
		pending.Add(originalLine);
	}

	// whether the target language reports issue
	public static bool IsReported(ControlFlags issue)
	{
		return Messages.ContainsKey(issue);
	}

	// writes the pending notes into output, each on its own line, and clears them
	public static void AppendPending(StringBuilder output)
	{
		foreach (string note in pending)
		{
			AppendLine(output, CurrentIndent + note);
		}

		// cleared here, so the notes of one line are never written above the next
		pending.Clear();
	}

	// drops the pending notes
	public static void ClearPending()
	{
		pending.Clear();
	}

	// writes the note for issue into output now, on its own line
	public static void AddComment(StringBuilder output, ControlFlags issue)
	{
		ErrorInfo info;
		if (Messages.TryGetValue(issue, out info))
		{
			AppendLine(output, CurrentIndent + NoteComment(info.Type, info.Text));
		}
	}

	// adds the note for issue to a file header text, on its own line
	public static void AddComment(ref string text, ControlFlags issue)
	{
		ErrorInfo info;
		if (Messages.TryGetValue(issue, out info))
		{
			// a line break goes only between notes, so the text never ends with one
			if (text.Length > 0)
			{
				text += "\r\n";
			}

			text += NoteComment(info.Type, info.Text);
		}
	}

	// a line failed to convert: a nested conversion passes the error on to the line that holds it; otherwise the
	// error is logged and a task is written into output where the line would stand
	public static void ReportException(StringBuilder output, bool isNested, Exception exception)
	{
		if (isNested)
		{
			// rethrows with the original stack trace kept; the lines below never run, so a nested
			// line logs nothing and writes no task of its own
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
		}

		Log.Write("conversion error: " + exception);
		AppendLine(output, CurrentIndent + NoteComment(ErrorType.Task, App.ProductName + " could not convert a line here (" + exception.Message + ")."));
	}

	// a line failed to convert: a task is written into output where the line would stand
	public static void WriteException(StringBuilder output)
	{
		AppendLine(output, CurrentIndent + NoteComment(ErrorType.Task, App.ProductName + " could not convert a line here."));
	}

	public static void IncrementLineCount()
	{
		lineCount++;
	}

	// the main pass takes a new source line of a file: every thousandth line of the run is written to the log, so a
	// long conversion shows where it stands
	public static void UpdateProgress()
	{
		sourceLineCount++;
		if (sourceLineCount % 1000 == 0)
		{
			Log.Write("main pass: " + Count(sourceLineCount, "source line") + " taken");
		}
	}

	// a project was converted, with convertedFileCount code files
	public static void AddConvertedProject(int convertedFileCount)
	{
		projectCount++;
		fileCount += convertedFileCount;
	}

	// starts a new conversion run: no statistics, no pending notes
	public static void Reset()
	{
		lineCount = 0;
		sourceLineCount = 0;
		fileCount = 0;
		projectCount = 0;
		pending.Clear();
	}

	// the totals of the conversion run
	public static void GetTotals(out int linesConverted, out int projectsConverted, out int filesConverted)
	{
		linesConverted = lineCount;
		projectsConverted = projectCount;
		filesConverted = fileCount;
	}

	// the message that ends a conversion run, with its totals
	public static string StatusMessage
	{
		get
		{
			StringBuilder message = new StringBuilder("Conversion complete");
			// with no converted lines the message is just "Conversion complete.", whatever the
			// file and project counts
			if (lineCount > 0)
			{
				message.Append(": ").Append(Count(lineCount, "line")).Append(" converted");
				if (fileCount > 0)
				{
					message.Append(" in ").Append(Count(fileCount, "file"));
				}

				if (projectCount > 0)
				{
					// e.g. 1200 lines, 30 files, 2 projects: "Conversion complete: 1200 lines
					// converted in 30 files of 2 projects."; with no files it reads "converted in
					// 2 projects."
					message.Append(fileCount > 0 ? " of " : " in ").Append(Count(projectCount, "project"));
				}
			}

			return message.Append('.').ToString();
		}
	}

	private static string Count(int count, string noun)
	{
		// singular only for exactly 1: "1 file", "0 files", "2 files"
		return count.ToString() + " " + noun + (count == 1 ? "" : "s");
	}

	// the comment line of a note: comment token, the user's prefix for its kind ("INSTANT VB NOTE: ", ...), the text
	private static string NoteComment(ErrorType type, string text)
	{
		string prefix;
		switch (type)
		{
			case ErrorType.Warning:
				prefix = Options.ConversionOptions.WarningMessage;
				break;
			case ErrorType.Task:
				prefix = Options.ConversionOptions.TaskMessage;
				break;
			default:
				prefix = Options.ConversionOptions.NoteMessage;
				break;
		}

		return CodeComments.LineCommentToken + prefix + text;
	}

	private static void AppendLine(StringBuilder output, string line)
	{
		// the separator goes before every line but the first, so output never starts with an empty
		// line
		if (output.Length > 0)
		{
			output.Append("\r\n");
		}

		output.Append(line);
	}
}
