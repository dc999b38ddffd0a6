using System;

// Word and identifier scanning in code text. An identifier is letters, digits and underscores, not starting with a
// digit; the scanners also take a leading '@' (a C# verbatim identifier such as @event) as part of the name.
internal static class IdentifierHelper
{
	// whether c can start an identifier
	public static bool IsIdentifierStart(char c)
	{
		return char.IsLetter(c) || c == '_';
	}

	// whether c can stand inside an identifier
	public static bool IsIdentifierChar(char c)
	{
		return char.IsLetterOrDigit(c) || c == '_';
	}

	// whether c is a letter (callers test digits and underscores themselves)
	public static bool IsLetter(char c)
	{
		return char.IsLetter(c);
	}

	// whether text is one plain identifier (no dots, no spaces)
	public static bool IsIdentifier(string text)
	{
		if (text.Length == 0 || !IsIdentifierStart(text[0]))
		{
			return false;
		}

		for (int i = 1; i < text.Length; i++)
		{
			if (!IsIdentifierChar(text[i]))
			{
				return false;
			}
		}

		return true;
	}

	// whether text is one identifier or several joined by dots (System.Text.StringBuilder)
	public static bool IsQualifiedName(string text)
	{
		string[] parts = text.Split('.');
		for (int i = 0; i < parts.Length; i++)
		{
			if (!IsIdentifier(parts[i]))
			{
				return false;
			}
		}

		return true;
	}

	// the identifier ending at index (-1: the end of text), spaces before index skipped; "" when none ends there
	public static string GetWordBefore(string text, int index)
	{
		int end = SkipSpacesBack(text, index);
		if (end < 0)
		{
			return "";
		}

		int start = IdentifierStartBack(text, end);
		return text.Substring(start, end + 1 - start);
	}

	// the dotted name ending at index (-1: the end of text), e.g. "Me.items" or "System.Text.StringBuilder",
	// spaces before index skipped; a dot at index itself stays at the end of the result; the name always starts with
	// an identifier, never with the dot of a member access on something else (").Name" gives "Name")
	public static string GetQualifiedWordBefore(string text, int index = -1)
	{
		int end = SkipSpacesBack(text, index);
		if (end < 0)
		{
			return "";
		}

		int start = end + 1;
		int i = end;
		while (i >= 0)
		{
			if (text[i] == '.')
			{
				i--;
			}
			else
			{
				int wordStart = IdentifierStartBack(text, i);
				if (wordStart > i)
				{
					break;
				}
				start = wordStart;
				i = wordStart - 1;
			}
		}

		return text.Substring(start, end + 1 - start);
	}

	// whether the name starting at index is a member access (directly preceded by a dot)
	public static bool IsPartOfMemberAccess(string text, int index)
	{
		return index > 0 && index <= text.Length && text[index - 1] == '.';
	}

	// the identifier starting at index, spaces at index skipped; "" when none starts there
	public static string GetIdentifierAt(string text, int index)
	{
		int start = SkipSpaces(text, index);
		int end = IdentifierEnd(text, start);
		return text.Substring(start, end - start);
	}

	// the dotted name starting at index (a type name such as System.Collections.Generic.List, or Me.Handler),
	// spaces at index skipped; "" when no identifier starts there
	public static string GetWordAfter(string text, int index)
	{
		int start = SkipSpaces(text, index);
		int end = IdentifierEnd(text, start);
		if (end == start)
		{
			return "";
		}

		while (end + 1 < text.Length && text[end] == '.')
		{
			int next = IdentifierEnd(text, end + 1);
			if (next == end + 1)
			{
				break;
			}
			end = next;
		}

		return text.Substring(start, end - start);
	}

	// the last position at or before index that is not a space or tab (-1 counts as the end of text); -1 if none
	private static int SkipSpacesBack(string text, int index)
	{
		if (index == -1 || index >= text.Length)
		{
			index = text.Length - 1;
		}

		while (index >= 0 && (text[index] == ' ' || text[index] == '\t'))
		{
			index--;
		}

		return index;
	}

	// the first position at or after index that is not a space or tab
	private static int SkipSpaces(string text, int index)
	{
		if (index < 0)
		{
			index = 0;
		}

		while (index < text.Length && (text[index] == ' ' || text[index] == '\t'))
		{
			index++;
		}

		return Math.Min(index, text.Length);
	}

	// where the identifier ending at end starts (with its '@' if any); end + 1 when text[end] ends no identifier
	private static int IdentifierStartBack(string text, int end)
	{
		int start = end + 1;
		while (start > 0 && IsIdentifierChar(text[start - 1]))
		{
			start--;
		}

		// digits alone are no identifier
		while (start <= end && char.IsDigit(text[start]))
		{
			start++;
		}

		if (start <= end && start > 0 && text[start - 1] == '@')
		{
			start--;
		}

		return start;
	}

	// the position just after the identifier starting at start (with a leading '@'); start when none starts there
	private static int IdentifierEnd(string text, int start)
	{
		int i = start;
		if (i + 1 < text.Length && text[i] == '@' && IsIdentifierStart(text[i + 1]))
		{
			i++;
		}

		if (i >= text.Length || !IsIdentifierStart(text[i]))
		{
			return start;
		}

		while (i < text.Length && IsIdentifierChar(text[i]))
		{
			i++;
		}

		return i;
	}
}
