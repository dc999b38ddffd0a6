// the final pass's replacement of calls to a .NET method by a VB function: "Convert.ToInt32(x)" becomes "CInt(x)"
internal static class MethodCallReplacer
{
	// replaces each unqualified call of methodName taking exactly argumentCount arguments by a call of replacement
	public static void Replace(ref string line, string methodName, string replacement, int argumentCount)
	{
		// Starts at -1 so the first search begins at 0; each later search resumes one past the
		// last match.
		int index = -1;
		while ((index = StringHelper.IndexOfWord(line, methodName + "(", index + 1, true)) > -1)
		{
			int openIndex = index + methodName.Length;
			int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
			// An unbalanced parenthesis ends the whole pass and leaves the rest of the line
			// untouched.
			if (closeIndex == -1)
			{
				return;
			}

			string arguments = BracketHelper.GetContents(line, openIndex, closeIndex);
			// Empty parentheses never match, and the argument count must be exact:
			// "Convert.ToInt32(s, 16)" is left alone when argumentCount is 1.
			if (arguments.Trim().Length > 0 && StringHelper.Split(arguments, ',', false).Length == argumentCount)
			{
				// Only the method name is swapped; the parentheses and arguments stay as they
				// were.
				line = StringHelper.ReplaceRange(line, index, methodName.Length, replacement);
			}
		}
	}
}
