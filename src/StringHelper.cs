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
}
