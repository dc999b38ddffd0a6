using System;
using System.Collections.Generic;
using System.Text;

// Text helpers of the converter: ordinal string tests, edits at a position, and searches, replacements and splits
// over a line of code that skip string and char literals and comments.
internal static class StringHelper
{
	// how a code search checks the characters around a match
	private enum WordMatch
	{
		// any match outside literals and comments
		None,
		// a value edge that is an identifier character must not touch another identifier character
		WholeWord,
		// as WholeWord, and the match must not be qualified (no '.' just before it)
		UnqualifiedWord
	}

	public static bool Contains(string text, string value)
	{
		return text.IndexOf(value, StringComparison.Ordinal) >= 0;
	}

	public static bool Contains(string text, char value)
	{
		return text.IndexOf(value) >= 0;
	}

	public static bool StartsWith(string text, string value)
	{
		return text.StartsWith(value, StringComparison.Ordinal);
	}

	public static bool StartsWith(string text, char value)
	{
		return text.Length > 0 && text[0] == value;
	}

	public static bool EndsWith(string text, string value)
	{
		return text.EndsWith(value, StringComparison.Ordinal);
	}

	public static bool EndsWith(string text, char value)
	{
		return text.Length > 0 && text[text.Length - 1] == value;
	}

	public static bool EndsWithIgnoreCase(string text, string value)
	{
		return text.EndsWith(value, StringComparison.OrdinalIgnoreCase);
	}

	// whether two names are the same, ignoring case (VB names are case-insensitive)
	public static bool EqualsIgnoreCase(string first, string second)
	{
		return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
	}

	// whether two names clash in VB only: the same ignoring case, yet not the same name (a member never clashes with itself)
	public static bool DiffersOnlyInCase(string first, string second)
	{
		return EqualsIgnoreCase(first, second) && !string.Equals(first, second, StringComparison.Ordinal);
	}

	// ordinal position of value in text from start, or -1
	public static int IndexOf(string text, string value)
	{
		return IndexOf(text, value, 0);
	}

	public static int IndexOf(string text, string value, int start)
	{
		if (start < 0)
		{
			start = 0;
		}

		// A start equal to the length is allowed; one past it returns -1 where string.IndexOf
		// would throw.
		if (start > text.Length)
		{
			return -1;
		}

		return text.IndexOf(value, start, StringComparison.Ordinal);
	}

	public static int IndexOfIgnoreCase(string text, string value)
	{
		return IndexOfIgnoreCase(text, value, 0);
	}

	public static int IndexOfIgnoreCase(string text, string value, int start)
	{
		if (start < 0)
		{
			start = 0;
		}

		if (start > text.Length)
		{
			return -1;
		}

		return text.IndexOf(value, start, StringComparison.OrdinalIgnoreCase);
	}

	// ordinal position of the last value in text lying wholly at or before start, or -1
	public static int LastIndexOf(string text, string value)
	{
		return LastIndexOf(text, value, text.Length - 1);
	}

	public static int LastIndexOf(string text, string value, int start)
	{
		// An empty text or negative start finds nothing; a start past the end is clamped to the
		// last character.
		if (text.Length == 0 || start < 0)
		{
			return -1;
		}

		if (start >= text.Length)
		{
			start = text.Length - 1;
		}

		return text.LastIndexOf(value, start, StringComparison.Ordinal);
	}

	// the index of the next double quote at or after start, or -1
	public static int IndexOfQuote(string text, int start)
	{
		if (start < 0)
		{
			start = 0;
		}

		if (start >= text.Length)
		{
			return -1;
		}

		return text.IndexOf('"', start);
	}

	// how many times value occurs in text (ordinal, not overlapping)
	public static int CountOccurrences(string text, string value)
	{
		int count = 0;
		int index = 0;

		while ((index = text.IndexOf(value, index, StringComparison.Ordinal)) > -1)
		{
			count++;
			// Matches do not overlap: "aa" in "aaaa" counts 2.
			index += value.Length;
		}

		return count;
	}

	// text without any whitespace
	public static string RemoveWhitespace(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);

		foreach (char c in text)
		{
			if (!char.IsWhiteSpace(c))
			{
				builder.Append(c);
			}
		}

		return builder.ToString();
	}

	// text with its length characters from start replaced by replacement
	public static string ReplaceRange(string text, int start, int length, string replacement)
	{
		return text.Substring(0, start) + replacement + text.Substring(start + length);
	}

	// text with the character at index replaced by replacement
	public static string ReplaceCharAt(string text, int index, string replacement)
	{
		return text.Substring(0, index) + replacement + text.Substring(index + 1);
	}

	public static string ReplaceCharAt(string text, int index, char replacement)
	{
		return text.Substring(0, index) + replacement + text.Substring(index + 1);
	}

	// the leading whitespace (indentation) of line
	public static string GetIndent(string line)
	{
		int length = 0;

		while (length < line.Length && char.IsWhiteSpace(line[length]))
		{
			length++;
		}

		return line.Substring(0, length);
	}

	// the last whitespace-delimited word of text (for a member header, its name or the operator symbol)
	public static string GetLastWord(string text)
	{
		string trimmed = text.TrimEnd();
		int start = trimmed.Length;

		while (start > 0 && !char.IsWhiteSpace(trimmed[start - 1]))
		{
			start--;
		}

		return trimmed.Substring(start);
	}

	// the lines of text, split at "\r\n", "\n" and "\r"
	public static string[] SplitLines(string text)
	{
		return text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
	}

	// count copies of value repeated
	public static string Repeat(int count, string value)
	{
		StringBuilder builder = new StringBuilder();

		for (int i = 0; i < count; i++)
		{
			builder.Append(value);
		}

		return builder.ToString();
	}

	// the first non-whitespace character at or after index, or '\0' where there is none
	public static char NextChar(string text, int index)
	{
		if (index < 0)
		{
			index = 0;
		}

		while (index < text.Length && char.IsWhiteSpace(text[index]))
		{
			index++;
		}

		return index < text.Length ? text[index] : '\0';
	}

	// the last non-whitespace character at or before index, or '\0' where there is none
	public static char PreviousChar(string text, int index)
	{
		if (index >= text.Length)
		{
			index = text.Length - 1;
		}

		while (index >= 0 && char.IsWhiteSpace(text[index]))
		{
			index--;
		}

		return index >= 0 ? text[index] : '\0';
	}

	// whether value stands in text at index; with skipWhitespace the whitespace at index is passed first (unless value
	// itself starts with whitespace); a last identifier character of value must end a word there
	public static bool StartsWithAt(string text, int index, string value, bool skipWhitespace, bool matchCase)
	{
		if (index < 0 || value.Length == 0)
		{
			return false;
		}

		// Whitespace is passed only where value starts with another character, so a value such as
		// " As" is matched from index itself.
		if (skipWhitespace && !char.IsWhiteSpace(value[0]))
		{
			while (index < text.Length && char.IsWhiteSpace(text[index]))
			{
				index++;
			}
		}

		if (index + value.Length > text.Length)
		{
			return false;
		}

		if (string.Compare(text, index, value, 0, value.Length, matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
		{
			return false;
		}

		int after = index + value.Length;
		// Only the end of value is word-tested; the character before index is not checked.
		return !(IdentifierHelper.IsIdentifierChar(value[value.Length - 1]) && after < text.Length && IdentifierHelper.IsIdentifierChar(text[after]));
	}

	// whether the character at index is value, after passing whitespace with skipWhitespace
	public static bool StartsWithAt(string text, int index, char value, bool skipWhitespace)
	{
		if (index < 0)
		{
			return false;
		}

		if (skipWhitespace && !char.IsWhiteSpace(value))
		{
			while (index < text.Length && char.IsWhiteSpace(text[index]))
			{
				index++;
			}
		}

		return index < text.Length && text[index] == value;
	}

	// whether value stands in text ending at endIndex; with skipWhitespace the whitespace at endIndex going left is
	// passed first (unless value itself ends with whitespace); a first identifier character of value must start a word
	public static bool EndsWithAt(string text, int endIndex, string value, bool skipWhitespace = true, bool matchCase = true)
	{
		if (endIndex >= text.Length || value.Length == 0)
		{
			return false;
		}

		if (skipWhitespace && !char.IsWhiteSpace(value[value.Length - 1]))
		{
			// Passing whitespace can leave endIndex at -1, which then fails the start test below.
			while (endIndex >= 0 && char.IsWhiteSpace(text[endIndex]))
			{
				endIndex--;
			}
		}

		int start = endIndex - value.Length + 1;

		if (start < 0)
		{
			return false;
		}

		if (string.Compare(text, start, value, 0, value.Length, matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
		{
			return false;
		}

		// Only the start of value is word-tested; the character after endIndex is not checked.
		return !(IdentifierHelper.IsIdentifierChar(value[0]) && start > 0 && IdentifierHelper.IsIdentifierChar(text[start - 1]));
	}

	// whether the character at endIndex is value, after passing whitespace going left with skipWhitespace
	public static bool EndsWithAt(string text, int endIndex, char value, bool skipWhitespace)
	{
		if (endIndex >= text.Length)
		{
			return false;
		}

		if (skipWhitespace && !char.IsWhiteSpace(value))
		{
			while (endIndex >= 0 && char.IsWhiteSpace(text[endIndex]))
			{
				endIndex--;
			}
		}

		return endIndex >= 0 && text[endIndex] == value;
	}

	// the position of value in code text at or after start, outside literals and comments, where its identifier edges
	// stand as whole words (a qualified match, after '.', counts), or -1
	public static int IndexOfCode(string text, string value, int start = 0, bool matchCase = true)
	{
		return Find(text, value, start, matchCase, WordMatch.WholeWord);
	}

	public static int IndexOfCode(string text, char value, int start)
	{
		return Find(text, value.ToString(), start, true, WordMatch.WholeWord);
	}

	// as IndexOfCode, without the word test: value may be part of a longer word (e.g. "&H" before hex digits)
	public static int IndexOfOutsideStrings(string text, string value, int start, bool matchCase)
	{
		return Find(text, value, start, matchCase, WordMatch.None);
	}

	// as IndexOfCode, for an unqualified whole word only: a match just after '.' does not count
	public static int IndexOfWord(string text, string value, int start = 0, bool matchCase = true)
	{
		return Find(text, value, start, matchCase, WordMatch.UnqualifiedWord);
	}

	// the last position of value in code text lying wholly at or before start, searched as IndexOfCode, or -1
	public static int LastIndexOfWholeWord(string text, string value)
	{
		return FindLast(text, value, text.Length - 1, true, WordMatch.WholeWord);
	}

	public static int LastIndexOfWholeWord(string text, string value, int start, bool matchCase = true)
	{
		return FindLast(text, value, start, matchCase, WordMatch.WholeWord);
	}

	public static int LastIndexOfWholeWord(string text, char value, int start)
	{
		return FindLast(text, value.ToString(), start, true, WordMatch.WholeWord);
	}

	// the last position of value at or before start, searched as IndexOfWord; a negative start searches the whole text
	public static int LastIndexOfWord(string text, string value, int start, bool matchCase)
	{
		if (start < 0)
		{
			start = text.Length - 1;
		}

		return FindLast(text, value, start, matchCase, WordMatch.UnqualifiedWord);
	}

	// code text with find replaced by replacement outside literals and comments, all occurrences or the first only;
	// identifier edges of find must stand as whole words (a qualified match, after '.', counts)
	public static string Replace(string text, string find, string replacement, bool replaceAll, bool matchCase = true)
	{
		return ReplaceMatches(text, find, replacement, replaceAll, matchCase, WordMatch.WholeWord);
	}

	// as Replace, for unqualified whole words only: "Settings." is not replaced inside "My.Settings."
	public static string ReplaceWord(string text, string find, string replacement, bool replaceAll = true, bool matchCase = true)
	{
		return ReplaceMatches(text, find, replacement, replaceAll, matchCase, WordMatch.UnqualifiedWord);
	}

	// how many times value occurs in code text outside literals and comments
	public static int CountChar(string text, char value)
	{
		int count = 0;
		int i = 0;

		while (i > -1 && i < text.Length)
		{
			// A character is tested before its literal or comment is passed, so the quote opening
			// a literal counts: '"' in x = "a" gives 1.
			if (text[i] == value)
			{
				count++;
			}

			i = SkipNonCode(text, i);
		}

		return count;
	}

	// the parts of code text between separators standing outside brackets, literals and comments
	public static string[] Split(string text, char separator, bool removeEmptyEntries)
	{
		List<string> parts = new List<string>();
		int depth = 0;
		int partStart = 0;
		int i = 0;

		while (i > -1 && i < text.Length)
		{
			char c = text[i];

			if (c == '(' || c == '[' || c == '{')
			{
				depth++;
			}
			else if (c == ')' || c == ']' || c == '}')
			{
				// Unbalanced closing brackets leave depth below zero, and separators still split
				// there.
				depth--;
			}
			else if (c == separator && depth <= 0)
			{
				AddPart(parts, text.Substring(partStart, i - partStart), removeEmptyEntries);
				partStart = i + 1;
			}

			i = SkipNonCode(text, i);
		}

		// The part after the last separator is always offered, so text without a separator gives
		// itself as one part.
		AddPart(parts, text.Substring(partStart), removeEmptyEntries);
		return parts.ToArray();
	}

	// line with each run of whitespace after its indentation made one space, outside literals and comments
	public static string NormalizeLine(string line)
	{
		string indent = GetIndent(line);
		StringBuilder builder = new StringBuilder(indent);
		int i = indent.Length;

		while (i < line.Length)
		{
			// Only spaces and tabs are joined here; the indentation before i was copied unchanged.
			if (line[i] == ' ' || line[i] == '\t')
			{
				builder.Append(' ');

				while (i < line.Length && (line[i] == ' ' || line[i] == '\t'))
				{
					i++;
				}

				continue;
			}

			int next = SkipNonCode(line, i);

			if (next == -1)
			{
				// A comment or unclosed literal running to the end is copied unchanged, its spaces
				// included.
				builder.Append(line, i, line.Length - i);
				break;
			}

			// Literals and comments are copied whole, so the whitespace inside them is kept.
			builder.Append(line, i, next - i);
			i = next;
		}

		return builder.ToString();
	}

	// whether index lies between the quotes of a string or char literal of text (the quotes themselves are outside)
	public static bool IsInsideStringLiteral(string text, int index)
	{
		int i = 0;

		while (i < text.Length && i < index)
		{
			char c = text[i];

			if (c == '"' || c == '\'')
			{
				int close = SkipStringLiteral(text, i);

				if (close == -1)
				{
					// an unclosed string runs to the end; an apostrophe that opens no char literal is a comment
					return c == '"';
				}

				if (index < close)
				{
					return true;
				}

				i = close + 1;
			}
			else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
			{
				// Nothing after a // comment mark is inside a literal.
				return false;
			}
			else
			{
				i++;
			}
		}

		return false;
	}

	// whether text is one C# char literal ('x', '\n') or VB char literal ("x"c)
	public static bool IsCharLiteral(string text)
	{
		if (text.Length >= 3 && text[0] == '\'')
		{
			// 'x' closes at 2, the last index of its three characters.
			return SkipStringLiteral(text, 0) == text.Length - 1;
		}

		if (text.Length >= 4 && text[0] == '"' && (text[text.Length - 1] == 'c' || text[text.Length - 1] == 'C'))
		{
			// "x"c closes at 2, just before the suffix at index 3.
			return SkipStringLiteral(text, 0) == text.Length - 2;
		}

		return false;
	}

	// whether text is one string literal, C# prefixes $ and @ included
	public static bool IsStringLiteral(string text)
	{
		int quote = 0;

		// At most two prefix characters are passed, so both $@"..." and @$"..." are tested from
		// their quote.
		while (quote < text.Length && quote < 2 && (text[quote] == '$' || text[quote] == '@'))
		{
			quote++;
		}

		return quote < text.Length && text[quote] == '"' && SkipStringLiteral(text, quote) == text.Length - 1;
	}

	// whether text is a string literal holding just an escaped quote: C# "\"" or VB """"
	public static bool IsEscapedQuoteSequence(string text)
	{
		return text == "\"\\\"\"" || text == "\"\"\"\"";
	}

	// whether text is a numeric literal: decimal, hex (0x, &H) or binary (0b), with digit separators and type suffix
	public static bool IsNumber(string text)
	{
		int i = 0;

		if (text.Length > 0 && (text[0] == '-' || text[0] == '+'))
		{
			i++;
		}

		// A prefix needs at least one character after it, and every prefix takes hex digits and
		// '_'.
		if (i + 2 < text.Length && ((text[i] == '0' && "xXbB".IndexOf(text[i + 1]) > -1) || (text[i] == '&' && "hHbBoO".IndexOf(text[i + 1]) > -1)))
		{
			int digitStart = i + 2;
			i = digitStart;

			while (i < text.Length && (Uri.IsHexDigit(text[i]) || text[i] == '_'))
			{
				i++;
			}

			return i > digitStart && IsNumberSuffix(text, i);
		}

		bool digits = false;
		bool point = false;

		while (i < text.Length)
		{
			char c = text[i];

			if (char.IsDigit(c))
			{
				digits = true;
			}
			else if (c == '.' && !point && digits)
			{
				point = true;
			}
			else if (c != '_' || !digits)
			{
				break;
			}

			i++;
		}

		// The exponent is taken only with a digit after the e and its sign; otherwise the e is
		// left to the suffix test, which fails on it, so "1e+" is not a number.
		if (digits && i < text.Length && (text[i] == 'e' || text[i] == 'E'))
		{
			int exponent = i + 1;

			if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
			{
				exponent++;
			}

			if (exponent < text.Length && char.IsDigit(text[exponent]))
			{
				i = exponent;

				while (i < text.Length && char.IsDigit(text[i]))
				{
					i++;
				}
			}
		}

		return digits && IsNumberSuffix(text, i);
	}

	// the attribute lines standing just above the declaration at index ("[...]" in C#, "<...>" in VB), joined by
	// spaces in their order, or ""
	public static string GetLeadingAttributes(IReadOnlyList<string> lines, int index)
	{
		string attributes = "";

		for (int i = index - 1; i >= 0; i--)
		{
			string line = lines[i].Trim();

			// A VB line continuation is dropped, so "<Serializable> _" still counts as an
			// attribute line.
			if (line.EndsWith(" _", StringComparison.Ordinal))
			{
				line = line.Substring(0, line.Length - 2).TrimEnd();
			}

			bool isAttribute = line.Length > 1 && ((line[0] == '[' && line[line.Length - 1] == ']') || (line[0] == '<' && line[line.Length - 1] == '>'));

			if (!isAttribute)
			{
				break;
			}

			// Lines are read upward and each is put in front, so "[A]" above "[B]" gives "[A]
			// [B]".
			attributes = attributes.Length == 0 ? line : line + " " + attributes;
		}

		return attributes;
	}

	// the position of the quote that closes the string or char literal opening at position (a quote or an apostrophe),
	// or -1 where it is not closed on this text; an apostrophe that opens no char literal starts a VB comment,
	// which runs to the end of the text
	public static int SkipStringLiteral(string text, int position)
	{
		char quote = text[position];

		if (quote == '\'')
		{
			// A plain char literal closes two on, as in 'x'; a backslash after the apostrophe
			// leaves it to the escape case below.
			if (position + 2 < text.Length && text[position + 1] != '\\' && text[position + 2] == '\'')
			{
				return position + 2;
			}

			if (position + 3 < text.Length && text[position + 1] == '\\')
			{
				// The search starts three on, so the escaped apostrophe of '\'' is passed and its
				// close is found at 3; '\n' also closes at 3.
				int close = text.IndexOf('\'', position + 3);
				if (close > -1 && close - position <= 11)
				{
					return close;
				}
			}

			return -1;
		}

		bool verbatim = IsVerbatimStart(text, position);

		for (int i = position + 1; i < text.Length; i++)
		{
			// Outside verbatim strings a backslash passes the next character, so \" does not close
			// the literal.
			if (text[i] == '\\' && !verbatim)
			{
				i++;
			}
			else if (text[i] == '"')
			{
				// A doubled quote stands for one quote inside the literal, as in VB and verbatim
				// strings, and does not close it.
				if (i + 1 < text.Length && text[i + 1] == '"')
				{
					i++;
				}
				else
				{
					return i;
				}
			}
		}

		return -1;
	}

	// a C# verbatim string (@"..." or $@"..."): its backslashes are plain characters and "" stands for a quote
	private static bool IsVerbatimStart(string text, int position)
	{
		return (position > 0 && text[position - 1] == '@') || (position > 1 && text[position - 1] == '$' && text[position - 2] == '@');
	}

	// the position after the code character at i: past the string or char literal or comment that starts there;
	// a comment or unclosed literal ends at the line break; -1 where it runs to the end of the text
	private static int SkipNonCode(string text, int i)
	{
		char c = text[i];

		if (c == '"' || c == '\'')
		{
			int close = SkipStringLiteral(text, i);
			// An unclosed literal is passed to the end of its line so the scan goes on with the
			// next line; -1 ends every caller's scan loop.
			return close > -1 ? close + 1 : LineBreak(text, i);
		}

		if (c == '/' && i + 1 < text.Length)
		{
			if (text[i + 1] == '/')
			{
				return LineBreak(text, i);
			}

			if (text[i + 1] == '*')
			{
				int close = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
				// An unclosed block comment hides the rest of the text.
				return close > -1 ? close + 2 : -1;
			}
		}

		return i + 1;
	}

	// the position of the first line break after i, or -1
	private static int LineBreak(string text, int i)
	{
		return text.IndexOfAny(new char[] { '\r', '\n' }, i + 1);
	}

	private static int Find(string text, string value, int start, bool matchCase, WordMatch word)
	{
		// An empty value never matches, and a start at or past the end finds nothing.
		if (value.Length == 0 || start >= text.Length)
		{
			return -1;
		}

		StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		int i = 0;

		// the scan starts at 0 so that start is known to be in or out of a literal; a match is tested before a
		// literal or comment opening at the same position is skipped, so quotes and comment marks can be found
		while (i > -1 && i < text.Length)
		{
			if (i >= start && IsMatchAt(text, i, value, comparison, word))
			{
				return i;
			}

			i = SkipNonCode(text, i);
		}

		return -1;
	}

	private static int FindLast(string text, string value, int start, bool matchCase, WordMatch word)
	{
		if (value.Length == 0 || start < 0 || text.Length == 0)
		{
			return -1;
		}

		if (start >= text.Length)
		{
			start = text.Length - 1;
		}

		StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		// The latest start for a match lying wholly at or before start: start 9 and a
		// three-character value give 7.
		int lastStart = start - value.Length + 1;
		int found = -1;
		int i = 0;

		while (i > -1 && i <= lastStart)
		{
			if (IsMatchAt(text, i, value, comparison, word))
			{
				// Every match up to lastStart overwrites found, so the last one wins.
				found = i;
			}

			i = SkipNonCode(text, i);
		}

		return found;
	}

	private static string ReplaceMatches(string text, string find, string replacement, bool replaceAll, bool matchCase, WordMatch word)
	{
		if (find.Length == 0)
		{
			return text;
		}

		StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		// The builder is made at the first match only, so text without a match is returned as the
		// same string.
		StringBuilder builder = null;
		int copied = 0;
		int i = 0;

		while (i > -1 && i < text.Length)
		{
			if (IsMatchAt(text, i, find, comparison, word))
			{
				if (builder == null)
				{
					builder = new StringBuilder(text.Length);
				}

				builder.Append(text, copied, i - copied).Append(replacement);
				// The scan goes on after the matched span of text, so the replacement is never
				// searched and a find held in it is not replaced again.
				i += find.Length;
				copied = i;

				if (!replaceAll)
				{
					break;
				}

				continue;
			}

			i = SkipNonCode(text, i);
		}

		if (builder == null)
		{
			return text;
		}

		builder.Append(text, copied, text.Length - copied);
		return builder.ToString();
	}

	private static bool IsMatchAt(string text, int index, string value, StringComparison comparison, WordMatch word)
	{
		if (index + value.Length > text.Length || string.Compare(text, index, value, 0, value.Length, comparison) != 0)
		{
			return false;
		}

		if (word == WordMatch.None)
		{
			return true;
		}

		// Edges are tested only where value has an identifier character there, so "(" matches
		// anywhere; "Stop" fails inside "MyStop", and in "x.Stop" it passes as WholeWord and fails
		// as UnqualifiedWord.
		if (IdentifierHelper.IsIdentifierChar(value[0]) && index > 0)
		{
			char before = text[index - 1];

			// a name marked as verbatim ("@Stop") is not the word that it spells
			if (IdentifierHelper.IsIdentifierChar(before) || before == '@' || (word == WordMatch.UnqualifiedWord && before == '.'))
			{
				return false;
			}
		}

		int after = index + value.Length;
		return !(IdentifierHelper.IsIdentifierChar(value[value.Length - 1]) && after < text.Length && IdentifierHelper.IsIdentifierChar(text[after]));
	}

	// whether what follows the digits of a number literal at index is only a type suffix (C# or VB)
	private static bool IsNumberSuffix(string text, int index)
	{
		for (int i = index; i < text.Length; i++)
		{
			if ("fFdDmMuUlLrRiIsS@!#%&".IndexOf(text[i]) == -1)
			{
				return false;
			}
		}

		return true;
	}

	private static void AddPart(List<string> parts, string part, bool removeEmptyEntries)
	{
		// With removeEmptyEntries a part holding only whitespace is dropped too, not just an empty
		// one.
		if (!removeEmptyEntries || part.Trim().Length > 0)
		{
			parts.Add(part);
		}
	}
}
