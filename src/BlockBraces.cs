using System.Collections.Generic;

// the braces of a C# block that the main pass meets line by line: where it ends, commenting out a whole block,
// and the locals that go out of scope with it
internal static class BlockBraces
{
	// the locals declared deeper than scopeDepth go out of scope
	public static void TrimLocals(int scopeDepth, List<VariableConversionInfo> locals)
	{
		// A local declared at scopeDepth itself stays; only those declared deeper are removed.
		locals.RemoveAll(local => local.ScopeDepth > scopeDepth);
	}

	// the line is commented out, and with it the block it opens (on its own line or the next one), to its closing brace
	public static void CommentOutBlock(ref string line, List<string> lines, int lineIndex)
	{
		// Where the line opens no block (-1), the loop below runs no times and only the line
		// itself is commented out.
		int blockEnd = FindBlockEnd(lines, lineIndex);
		line = CodeComments.CommentOut(line);

		for (int i = lineIndex + 1; i <= blockEnd; i++)
		{
			lines[i] = CodeComments.CommentOut(lines[i]);
		}
	}

	// the index of the line closing the block that the line at lineIndex opens, or -1 where it opens none
	public static int FindBlockEnd(List<string> lines, int lineIndex)
	{
		int depth = CountBraces(lines[lineIndex]);
		int i = lineIndex;

		if (depth == 0)
		{
			// With no net brace on the line, the block may open on the next code line, which must
			// start with '{'.
			i = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);

			if (i == -1 || !StringHelper.StartsWith(lines[i].TrimStart(), "{"))
			{
				return -1;
			}

			depth = CountBraces(lines[i]);
		}

		// Depth counts net braces per line, so "} else {" leaves it unchanged; -1 where the lines
		// run out before it comes back to 0.
		while (depth > 0 && ++i < lines.Count)
		{
			depth += CountBraces(lines[i]);
		}

		return depth > 0 ? -1 : i;
	}

	// the "while (condition);" that ends the do loop opened at lineIndex joins the closing brace's line, where the main
	// pass reads the loop's end ("} while (condition);")
	public static void JoinDoWhileEnd(List<string> lines, int lineIndex)
	{
		int blockEnd = FindBlockEnd(lines, lineIndex);

		if (blockEnd == -1)
		{
			return;
		}

		int next = ExpressionHelper.FindNextCodeLine(lines, blockEnd + 1, true);

		// Only a closing brace alone on its line is joined; the while line is emptied, not
		// removed, so the indexes of later lines stay valid.
		if (next > -1 && lines[blockEnd].Trim() == "}" && StringHelper.StartsWithAt(lines[next].TrimStart(), 0, CSharpKeywords.While, false, true))
		{
			lines[blockEnd] = lines[blockEnd].TrimEnd() + " " + lines[next].Trim();
			lines[next] = "";
		}
	}

	// '{' less '}' in the code of a line (literals and comments skipped)
	private static int CountBraces(string line)
	{
		int count = 0;

		for (int i = StringHelper.IndexOfOutsideStrings(line, "{", 0, true); i > -1; i = StringHelper.IndexOfOutsideStrings(line, "{", i + 1, true))
		{
			count++;
		}

		for (int i = StringHelper.IndexOfOutsideStrings(line, "}", 0, true); i > -1; i = StringHelper.IndexOfOutsideStrings(line, "}", i + 1, true))
		{
			count--;
		}

		return count;
	}
}
