using System;
using System.Collections.Generic;

// bracket matching in a line of code: ( ) [ ] { } and < >; string and char literals are skipped
internal static class BracketHelper
{
	// the position of the bracket closing the one at openIndex (its kind is the character there: ( [ { <),
	// or -1 where there is none on this text or openIndex is no opening bracket
	public static int FindClosingBracket(string text, int openIndex)
	{
		if (openIndex < 0 || openIndex >= text.Length)
		{
			return -1;
		}

		char open = text[openIndex];
		char close = ClosingChar(open);
		if (close == '\0')
		{
			return -1;
		}

		int depth = 0;
		// Depth counts only brackets of the opening kind, so in "(a[)]" the ')' still matches;
		// other kinds are ignored.
		for (int i = openIndex; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				// A literal is skipped as a whole; an unterminated one makes the match fail.
				i = StringHelper.SkipStringLiteral(text, i);
				if (i == -1)
				{
					return -1;
				}
			}
			else if (c == open)
			{
				depth++;
			}
			else if (c == close)
			{
				depth--;
				if (depth == 0)
				{
					return i;
				}
			}
		}

		return -1;
	}

	// the position of the bracket opening the one at closeIndex (its kind is the character there: ) ] } >),
	// or -1 where there is none before it or closeIndex is no closing bracket
	public static int FindOpeningBracket(string text, int closeIndex)
	{
		if (closeIndex < 0 || closeIndex >= text.Length)
		{
			return -1;
		}

		char close = text[closeIndex];
		char open = OpeningChar(close);
		if (open == '\0')
		{
			return -1;
		}

		// The scan runs forward from the start of the text, so literals before closeIndex are
		// skipped the same way as in the forward search.
		return InnermostOpen(text, closeIndex, open, close);
	}

	// the close bracket of the bracket at openIndex and of the bracket groups of the same kind that follow it directly
	// (a[1][2]), up to maxGroups groups in all; groupsFound is the number of groups matched; -1 where the first has no match
	public static int FindClosingBracketGroups(string text, int openIndex, int maxGroups, out int groupsFound)
	{
		groupsFound = 0;
		int close = FindClosingBracket(text, openIndex);
		if (close == -1)
		{
			return -1;
		}

		groupsFound = 1;
		// A following group must start right after the close and be of the same kind as the first:
		// "a[1][2]" is two groups, "a[1] [2]" is one.
		while (groupsFound < maxGroups && close + 1 < text.Length && text[close + 1] == text[openIndex])
		{
			int next = FindClosingBracket(text, close + 1);
			if (next == -1)
			{
				break;
			}

			close = next;
			groupsFound++;
		}

		return close;
	}

	// the position of the '>' closing the generic type argument list that opens with the '<' at openIndex
	// (List<Dictionary<string, int[]>>, Foo<(int a, T? b)>), or -1 where the text after it is no type argument list
	// (a less-than comparison or a shift)
	public static int FindClosingAngleBracket(string text, int openIndex)
	{
		if (openIndex < 0 || openIndex >= text.Length || text[openIndex] != '<')
		{
			return -1;
		}

		// a list follows its type's name ("List<int>"); after a space or an operator the '<' compares ("c <> d")
		if (openIndex > 0 && !IdentifierHelper.IsIdentifierChar(text[openIndex - 1]))
		{
			return -1;
		}

		return MatchAngle(text, openIndex, 1);
	}

	// the position of the '<' opening the generic type argument list that closes with the '>' at closeIndex,
	// or -1 where the text before it is no type argument list (a greater-than comparison or a shift)
	public static int FindOpeningAngle(string text, int closeIndex)
	{
		if (closeIndex < 0 || closeIndex >= text.Length || text[closeIndex] != '>')
		{
			return -1;
		}

		return MatchAngle(text, closeIndex, -1);
	}

	// the angle bracket matching the one at index, scanning forward (step 1) or backward (step -1) over type argument
	// text only: names, commas, dots, "::", brackets, parentheses; -1 at anything else
	private static int MatchAngle(string text, int index, int step)
	{
		char same = step > 0 ? '<' : '>';
		char other = step > 0 ? '>' : '<';
		char openParenthesis = step > 0 ? '(' : ')';
		char closeParenthesis = step > 0 ? ')' : '(';
		int depth = 0;
		int parentheses = 0;
		// One loop serves both directions; the roles of '<' and '>' and of the two parentheses
		// swap with the step, so a backward scan treats ')' as the opening one.
		for (int i = index; i >= 0 && i < text.Length; i += step)
		{
			char c = text[i];
			if (c == same)
			{
				depth++;
			}
			else if (c == other)
			{
				depth--;
				if (depth == 0)
				{
					// A list whose parentheses are still open at its close is rejected.
					return parentheses == 0 ? i : -1;
				}
			}
			else if (c == openParenthesis)
			{
				parentheses++;
			}
			else if (c == closeParenthesis)
			{
				// A parenthesis closing one opened before the list start means no type argument
				// list: in "(a<b)" the ')' gives -1.
				if (parentheses == 0)
				{
					return -1;
				}

				parentheses--;
			}
			else if (c == ':')
			{
				// A single ':' ends the match; "::" is passed over as one step.
				if (i + step >= 0 && i + step < text.Length && text[i + step] == ':')
				{
					i += step;
				}
				else
				{
					return -1;
				}
			}
			else if (!IsTypeArgumentChar(c))
			{
				// Any other character gives -1, as the '+' in "a<b+c" does.
				return -1;
			}
		}

		// The text ended before the matching bracket was found.
		return -1;
	}

	// the text between the bracket at openIndex and its closing bracket, or "" where it has none
	public static string GetContents(string text, int openIndex)
	{
		return GetContents(text, openIndex, FindClosingBracket(text, openIndex));
	}

	// the text between the brackets at openIndex and closeIndex, or "" where they enclose nothing
	public static string GetContents(string text, int openIndex, int closeIndex)
	{
		// A close right after the open, as in "()", gives "" just as a missing close (-1) does.
		if (openIndex < 0 || closeIndex <= openIndex + 1 || closeIndex > text.Length)
		{
			return "";
		}

		return text.Substring(openIndex + 1, closeIndex - openIndex - 1);
	}

	// the text between the bracket at openIndex and its closing bracket, trimmed
	public static string GetTrimmedContents(string text, int openIndex)
	{
		return GetContents(text, openIndex).Trim();
	}

	// the text between the brackets at openIndex and closeIndex, trimmed
	public static string GetTrimmedContents(string text, int openIndex, int closeIndex)
	{
		return GetContents(text, openIndex, closeIndex).Trim();
	}

	// the position of the innermost bracket of the given kind that is open at index, or -1
	public static int GetOpeningBracketIndex(string text, int index, BracketKind kind)
	{
		char open = OpeningChar(kind);
		return InnermostOpen(text, index, open, ClosingChar(open));
	}

	// whether index lies inside a pair of brackets of the given kind (one opened before it and not closed before it)
	public static bool IsInsideBrackets(string text, int index, BracketKind kind)
	{
		return GetOpeningBracketIndex(text, index, kind) > -1;
	}

	// the number of ( [ { opened before index less the number closed before it (negative where more close than open)
	public static int GetNestingDepth(string text, int index)
	{
		int depth = 0;
		// Characters from index onward are not counted.
		int end = Math.Min(index, text.Length);
		for (int i = 0; i < end; i++)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				// An unterminated literal stops the count and keeps the depth reached up to it.
				i = StringHelper.SkipStringLiteral(text, i);
				if (i == -1)
				{
					break;
				}
			}
			else if (c == '(' || c == '[' || c == '{')
			{
				depth++;
			}
			else if (c == ')' || c == ']' || c == '}')
			{
				depth--;
			}
		}

		return depth;
	}

	// whether the two positions lie in the same bracket group: at the same depth, with no bracket closed between them
	// that was open at the first
	public static bool IsSameLevel(string text, int first, int second)
	{
		// The order of the two positions does not matter; the scan runs up to the later one, which
		// it does not include.
		int start = Math.Min(first, second);
		int end = Math.Min(Math.Max(first, second), text.Length);
		int depth = 0;
		int startDepth = 0;
		bool started = false;
		for (int i = 0; i < end; i++)
		{
			// startDepth is the depth before the character at the earlier position, so a bracket
			// standing there opens a group the later position is inside, and the result is false.
			if (!started && i >= start)
			{
				started = true;
				startDepth = depth;
			}

			char c = text[i];
			if (c == '"' || c == '\'')
			{
				i = StringHelper.SkipStringLiteral(text, i);
				if (i == -1)
				{
					break;
				}
			}
			else if (c == '(' || c == '[' || c == '{')
			{
				depth++;
			}
			else if (c == ')' || c == ']' || c == '}')
			{
				depth--;
				// A close below the starting depth makes the result false even if a bracket
				// reopens later: in "(a)(b)" positions 1 and 4 are not on one level.
				if (started && depth < startDepth)
				{
					return false;
				}
			}
		}

		// Equal positions, or an earlier one at or past the text end, give true.
		if (!started)
		{
			startDepth = depth;
		}

		return depth == startDepth;
	}

	// the innermost open bracket before index among the pairs open/close, or -1 (also where index lies in a literal)
	private static int InnermostOpen(string text, int index, char open, char close)
	{
		if (index < 0 || index > text.Length)
		{
			return -1;
		}

		List<int> openPositions = new List<int>();
		for (int i = 0; i < index; i++)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				i = StringHelper.SkipStringLiteral(text, i);
				// An unterminated literal before index also gives -1.
				if (i == -1 || i >= index)
				{
					return -1;
				}
			}
			else if (c == open)
			{
				openPositions.Add(i);
			}
			else if (c == close && openPositions.Count > 0)
			{
				// A stray close with nothing open is ignored.
				openPositions.RemoveAt(openPositions.Count - 1);
			}
		}

		return openPositions.Count > 0 ? openPositions[openPositions.Count - 1] : -1;
	}

	// whether c can stand inside a generic type argument list, besides brackets and '::'
	private static bool IsTypeArgumentChar(char c)
	{
		// '?', '*', '[' and ']' admit nullable, pointer and array types; spaces and commas allow
		// lists such as "int, string".
		return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '.' || c == ',' || c == ' ' || c == '\t' || c == '?' || c == '*' || c == '[' || c == ']';
	}

	private static char ClosingChar(char open)
	{
		switch (open)
		{
			case '(':
				return ')';
			case '[':
				return ']';
			case '{':
				return '}';
			case '<':
				return '>';
			default:
				// '\0' means no bracket; the callers return -1 on it.
				return '\0';
		}
	}

	private static char OpeningChar(char close)
	{
		switch (close)
		{
			case ')':
				return '(';
			case ']':
				return '[';
			case '}':
				return '{';
			case '>':
				return '<';
			default:
				return '\0';
		}
	}

	/// <summary>
	/// Any kind other than Square and Curly means parentheses.
	/// </summary>
	private static char OpeningChar(BracketKind kind)
	{
		switch (kind)
		{
			case BracketKind.Square:
				return '[';
			case BracketKind.Curly:
				return '{';
			default:
				return '(';
		}
	}
}
