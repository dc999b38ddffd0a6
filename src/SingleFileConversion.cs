/*
 * Runs one conversion of source text through a delegate the caller supplies, returning either the
 * converted text or a message that stops the run; WriteResult then stores the text as UTF-8.
 */
using System;
using System.Text;

// the conversion of one code file (or snippet) given as text: the snippet runner does the passes
internal static class SingleFileConversion
{
	public static void Convert(string code, string fileName, string folder, Action<VBConvertIntermediateResult> runConversion, out string result, out string messages, out bool stopForError)
	{
		result = "";
		messages = "";
		stopForError = false;

		// Starts the symbol tracker afresh for this code.
		UserSymbolTracker.Instance.Reset();

		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult(code, false, folder);
		try
		{
			// Any exception here leaves the result empty and sets stopForError.
			runConversion(conversion);
		}
		catch (Exception exception)
		{
			messages = "The conversion of " + fileName + " stopped: " + exception.Message;
			stopForError = true;
			return;
		}

		// Checked after the run, so a cancelled conversion also returns an empty result.
		if (App.IsCancelled)
		{
			messages = "The conversion was cancelled.";
			stopForError = true;
			return;
		}

		result = conversion.Result;
	}

	public static void WriteResult(string filePath, string result)
	{
		General.PutCodeInFile(filePath, result, new UTF8Encoding(General.IncludeUtf8Bom));
	}
}
