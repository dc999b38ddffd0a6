using System.Collections.Generic;

// the brace blocks of C# declarations: whether a declaration opens one, where it ends, what it holds;
// the declaration scan marks lines it must not read again as "ignore"
internal static class BlockScanner
{
	// whether the declaration on line has a body: '{' or "=>" ends the line, or the next code line starts with '{'
	public static bool IsBlockStart(string line, List<string> lines, int index)
	{
		string trimmed = line.Trim();

		if (StringHelper.EndsWith(trimmed, '{') || StringHelper.EndsWith(trimmed, "=>"))
		{
			return true;
		}

		if (StringHelper.IndexOfCode(trimmed, '{', 0) > -1)
		{
			return false;
		}

		int next = ExpressionHelper.FindNextCodeLine(lines, index + 1, true);
		return next > -1 && StringHelper.StartsWith(lines[next].Trim(), '{');
	}

	// the body of the method declared at index is marked "ignore"
	public static void MarkMethodBody(List<string> lines, int index)
	{
		int end = BlockEnd(lines, index);

		for (int i = index + 1; i <= end && i < lines.Count; i++)
		{
			lines[i] = "ignore";
		}
	}

	// line keeps the declaration without its body; the body's further lines are marked "ignore"
	public static void SkipBlock(ref string line, List<string> lines, int index)
	{
		MarkMethodBody(lines, index);
		line = StripBody(line);
	}

	// the declaration on line without a body that starts on it ("{ ... }" or "=> ...")
	public static string StripBody(string line)
	{
		int brace = StringHelper.IndexOfCode(line, '{', 0);
		int arrow = StringHelper.IndexOfCode(line, "=>", 0, true);
		int start = brace == -1 ? arrow : (arrow == -1 ? brace : System.Math.Min(brace, arrow));

		return start == -1 ? line : line.Substring(0, start).TrimEnd();
	}

	// whether text stands in the block that begins after start (nested blocks too where includeNested), before a line
	// starting with stopText; lineIndex is the line holding it
	public static bool FindInBlock(IReadOnlyList<string> lines, string text, int start, bool wholeLine, bool includeNested, out int lineIndex, string stopText, bool ignoreCase)
	{
		int depth = 0;
		string word = text.Trim();

		for (int i = start; i < lines.Count; i++)
		{
			string line = lines[i].Trim();

			if (stopText.Length > 0 && StringHelper.StartsWithAt(line, 0, stopText, false, !ignoreCase))
			{
				break;
			}

			bool found;

			if (wholeLine)
			{
				found = ignoreCase ? StringHelper.EqualsIgnoreCase(line.TrimEnd(';'), word) : line.TrimEnd(';') == word;
			}
			else if (IdentifierHelper.IsIdentifier(word))
			{
				found = StringHelper.IndexOfWord(line, word, 0, !ignoreCase) > -1;
			}
			else
			{
				found = StringHelper.IndexOfCode(line, text, 0, !ignoreCase) > -1;
			}

			if (found && (depth <= 1 || includeNested))
			{
				lineIndex = i;
				return true;
			}

			depth += CountCode(line, '{') - CountCode(line, '}');

			if (depth <= 0 && i > start)
			{
				break;
			}
		}

		lineIndex = -1;
		return false;
	}

	// the line of the '}' that closes the property declared at index, where a new accessor goes; -1 if there is none
	public static int FindAccessorInsertLine(IReadOnlyList<string> lines, int index)
	{
		int end = BlockEnd(lines, index);
		return end > index && StringHelper.StartsWith(lines[end].Trim(), '}') ? end : -1;
	}

	// the last line of the brace block that the declaration at index opens: index itself where it opens none
	private static int BlockEnd(IReadOnlyList<string> lines, int index)
	{
		int depth = 0;
		bool opened = false;

		for (int i = index; i < lines.Count; i++)
		{
			string line = lines[i];
			int opens = CountCode(line, '{');

			if (!opened && opens == 0 && i > index && !StringHelper.StartsWith(line.Trim(), '{'))
			{
				return index;
			}

			opened |= opens > 0;
			depth += opens - CountCode(line, '}');

			if (opened && depth <= 0)
			{
				return i;
			}
		}

		return lines.Count - 1;
	}

	// how many times c stands in the code of line (outside literals and comments)
	public static int CountCode(string line, char c)
	{
		int count = 0;
		int position = StringHelper.IndexOfCode(line, c, 0);

		while (position > -1)
		{
			count++;
			position = StringHelper.IndexOfCode(line, c, position + 1);
		}

		return count;
	}
}
