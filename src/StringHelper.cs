using System;

internal static class StringHelper
{
	public static bool Contains(string text, string value)
	{
		return text.IndexOf(value, StringComparison.Ordinal) >= 0;
	}

	public static bool EndsWith(string text, string value)
	{
		return text.EndsWith(value, StringComparison.Ordinal);
	}

	// the position of the quote that closes the string or char literal opening at position (a quote or an apostrophe),
	// or -1 where it is not closed on this text; an apostrophe that opens no char literal starts a VB comment,
	// which runs to the end of the text
	public static int SkipStringLiteral(string text, int position)
	{
		char quote = text[position];

		if (quote == '\'')
		{
			if (position + 2 < text.Length && text[position + 1] != '\\' && text[position + 2] == '\'')
			{
				return position + 2;
			}

			if (position + 3 < text.Length && text[position + 1] == '\\')
			{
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
			if (text[i] == '\\' && !verbatim)
			{
				i++;
			}
			else if (text[i] == '"')
			{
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
}
