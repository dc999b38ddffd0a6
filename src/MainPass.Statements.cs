using System.Collections.Generic;

// statement fixes of the final pass: statements left across two lines, compound assignments VB has no operator for
internal sealed partial class MainPass
{
	/// <summary>
	/// endings as they stand in converted VB code; word operators must follow a space (EndsOpen),
	/// so "Xor" or a name ending in "Or" does not count
	/// </summary>
	private static readonly string[] continuationEndings = { ",", "(", "=", "&", "+", "AndAlso", "OrElse", "And", "Or" };

	// a statement that line leaves open (it ends in a comma, an open parenthesis or a binary operator) goes in front of
	// the next code line, with its trailing comment after that line; the line itself is then not written
	public static bool TryJoinStatement(string line, List<string> lines, ref int index, string trailingComment)
	{
		string code = line.TrimEnd();
		// a blank line or a comment line is never joined
		if (code.Trim().Length == 0 || StringHelper.StartsWithAt(code, 0, CodeComments.LineCommentToken, true, true) || !EndsOpen(code))
		{
			return false;
		}

		int next = ExpressionHelper.FindNextCodeLine(lines, index + 1, true);
		if (next == -1)
		{
			return false;
		}

		// the next line loses its own indent; the joined statement keeps the indent of this line
		string joined = code + " " + lines[next].Trim();
		if (trailingComment.Length > 0)
		{
			joined += " " + CodeComments.LineCommentToken + trailingComment;
		}

		lines[next] = joined;
		// index moves to the joined line, so the caller goes on from there and this line is not
		// written on its own
		index = next;
		return true;
	}

	private static bool EndsOpen(string code)
	{
		foreach (string ending in continuationEndings)
		{
			if (char.IsLetter(ending[0]) ? StringHelper.EndsWith(code, " " + ending) : StringHelper.EndsWith(code, ending))
			{
				// "==", "<=" and ">=" end in '=' but do not count as open
				return !StringHelper.EndsWith(code, "==") && !StringHelper.EndsWith(code, "<=") && !StringHelper.EndsWith(code, ">=");
			}
		}

		return false;
	}

	// "x ??= y" becomes "x = If(x, y)" and "x |= y" becomes "x = x Or y": VB has neither assignment operator
	public static void ConvertAssignments(ref string line)
	{
		// "??=" is tried before "|=" and only its first match is converted; everything before it
		// is the target, so "x ??= y" gives "x = If(x, y)"
		int index = StringHelper.IndexOfCode(line, "??=", 0, true);
		if (index > -1)
		{
			string target = line.Substring(0, index).Trim();
			string value = line.Substring(index + 3).Trim();
			line = StringHelper.GetIndent(line) + target + " = " + VBKeywords.If + "(" + target + ", " + value + ")";
			return;
		}

		index = StringHelper.IndexOfCode(line, "|=", 0, true);
		if (index > -1)
		{
			string target = line.Substring(0, index).Trim();
			string value = line.Substring(index + 2).Trim();
			// "a |= b" gives "a = a Or b"; the target is written twice, so it is evaluated twice
			line = StringHelper.GetIndent(line) + target + " = " + target + " Or " + value;
		}
	}

	// "switch (expression)" becomes "Select Case expression"
	private static void ConvertSwitch(ref string line)
	{
		int open = line.IndexOf('(');
		int close = open == -1 ? -1 : BracketHelper.FindClosingBracket(line, open);
		// without a parenthesis, the text after "switch" is taken as the expression
		string expression = close == -1 ? line.Trim().Substring("switch".Length).Trim() : BracketHelper.GetTrimmedContents(line, open, close);
		line = StringHelper.GetIndent(line) + "Select Case " + expression;
	}

	// a statement that only increments or decrements a variable ("i++;", "--i;") becomes "i += 1" or "i -= 1"
	private static void ConvertIncrements(ref string line)
	{
		string code = line.Trim().TrimEnd(';').TrimEnd();
		foreach (string op in new[] { "++", "--" })
		{
			string operand = "";
			if (StringHelper.StartsWith(code, op))
			{
				operand = code.Substring(op.Length).Trim();
			}
			else if (StringHelper.EndsWith(code, op))
			{
				operand = code.Substring(0, code.Length - op.Length).Trim();
			}

			// an operand with a space or an '=' is not a lone variable, so "x = i++" is left as it
			// is
			if (operand.Length > 0 && operand.IndexOf(' ') == -1 && operand.IndexOf('=') == -1)
			{
				line = StringHelper.GetIndent(line) + operand + (op == "++" ? " += 1" : " -= 1");
				return;
			}
		}
	}

	// "default(T)" becomes the type's default value ("0", "False"), or Nothing
	private static void ConvertDefaultValues(ref string line)
	{
		int index = -1;
		while ((index = StringHelper.IndexOfWord(line, CSharpKeywords.Default + "(", index + 1, true)) > -1)
		{
			int open = index + CSharpKeywords.Default.Length;
			int close = BracketHelper.FindClosingBracket(line, open);
			if (close == -1)
			{
				return;
			}

			// the value starts as "default" and ValueConverter, given the type from the
			// parentheses, turns it into that type's default
			string value = CSharpKeywords.Default;
			new ValueConverter(BracketHelper.GetTrimmedContents(line, open, close), "", "").ConvertValue(ref value);
			line = StringHelper.ReplaceRange(line, index, close + 1 - index, value);
		}
	}
}
