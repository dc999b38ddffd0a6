using System.Collections.Generic;

// source lines made ready for the declaration scan
internal static class LinePreprocessor
{
	// each tracked name on line (a whole word) is replaced by what it stands for
	public static void ReplaceTrackedVariables(ref string line, IReadOnlyDictionary<string, string> variables)
	{
		foreach (KeyValuePair<string, string> pair in variables)
		{
			if (StringHelper.IndexOfWord(line, pair.Key, 0, true) > -1)
			{
				line = StringHelper.ReplaceWord(line, pair.Key, pair.Value, true, true);
			}
		}
	}

	// a declaration whose parentheses stay open at the end of line takes in the following lines until they close;
	// those lines are marked "ignore" and their trailing comments go to postscript
	public static void AppendContinuation(ref string line, List<string> lines, int index, ref string postscript)
	{
		int open = BlockScanner.CountCode(line, '(') - BlockScanner.CountCode(line, ')');

		for (int i = index + 1; open > 0 && i < lines.Count; i++)
		{
			string next = lines[i].TrimEnd('\r');

			if (next == "ignore")
			{
				continue;
			}

			CodeComments.SplitTrailingComment(ref next, out string comment);

			if (comment.Length > 0)
			{
				postscript = postscript.Length > 0 ? postscript + " " + comment : comment;
			}

			line = line.TrimEnd() + " " + next.Trim();
			lines[i] = "ignore";
			open += BlockScanner.CountCode(next, '(') - BlockScanner.CountCode(next, ')');
		}
	}
}
