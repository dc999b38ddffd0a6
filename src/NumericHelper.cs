using System;
using System.Globalization;

// Integer literals of C# and VB: decimal, hex (0x, &H), octal (&O) and binary (0b, &B), with digit separators and type
// suffixes (C# u, l, ul; VB S, US, I, UI, L, UL, %, &): their kind, their value.
internal static class NumericHelper
{
	// whether text is a plain decimal integer: digits only
	public static bool IsDigitsOnly(string text)
	{
		// an empty text is no number
		if (text.Length == 0)
		{
			return false;
		}

		foreach (char c in text)
		{
			if (!char.IsDigit(c))
			{
				return false;
			}
		}

		return true;
	}

	// whether text is a decimal integer literal (with a type suffix if any)
	public static bool IsDecimalIntegerLiteral(string text)
	{
		// 0x1F and 0b101 begin with a digit, so the prefix checks drop them; &H, &O and &B
		// literals fail the digit test; "10L" and "7%" pass
		return TryParse(text, out _, out _, out _) && char.IsDigit(text[0]) && !IsPrefixed(text, "0x") && !IsPrefixed(text, "0b");
	}

	// whether text is an integer literal and of what type it is by the C# rules: the smallest of int, uint, long, ulong
	// holding its value that its suffix allows (VB suffixes name the type)
	public static bool TryGetIntegerKind(string literal, out DataType kind)
	{
		return TryGetIntegerKind(literal, out kind, out _);
	}

	// as TryGetIntegerKind; hasUnsignedSuffix tells a 'u' in the suffix
	public static bool TryGetIntegerKind(string literal, out DataType kind, out bool hasUnsignedSuffix)
	{
		kind = DataType.None;
		if (!TryParse(literal, out ulong value, out string suffix, out hasUnsignedSuffix))
		{
			return false;
		}

		// a VB suffix names the type whatever the value: "5S" is Short, "5UL" ulong
		switch (suffix.ToUpperInvariant())
		{
			case "S":
				kind = DataType.Short;
				return true;
			case "US":
				kind = DataType.UnsignedShort;
				return true;
			case "I":
			case "%":
				kind = DataType.Int;
				return true;
			case "UI":
				kind = DataType.UnsignedInt;
				return true;
			case "&":
				kind = DataType.Long;
				return true;
			case "UL":
			case "LU":
				kind = DataType.UnsignedLong;
				return true;
			case "U":
				// e.g. 4294967295U is uint, 4294967296U ulong
				kind = value <= uint.MaxValue ? DataType.UnsignedInt : DataType.UnsignedLong;
				return true;
			case "L":
				// e.g. 9223372036854775807L is long, 9223372036854775808L ulong
				kind = value <= long.MaxValue ? DataType.Long : DataType.UnsignedLong;
				return true;
		}

		// unsuffixed: e.g. 2147483647 is int, 2147483648 uint
		kind = KindOf(value);
		return true;
	}

	// the value of an int literal; a text that is no integer literal throws
	public static int ParseInt(string text)
	{
		// text TryParse rejects, such as "-5", goes to int.Parse, which takes a sign and white
		// space and throws on anything else; a literal above int.MaxValue throws OverflowException
		// from the checked cast
		return TryParse(text.Trim(), out ulong value, out _, out _) ? checked((int)value) : int.Parse(text, CultureInfo.InvariantCulture);
	}

	// the value of a long literal; a text that is no integer literal throws
	public static long ParseLong(string text)
	{
		// as ParseInt; "9223372036854775808" throws OverflowException
		return TryParse(text.Trim(), out ulong value, out _, out _) ? checked((long)value) : long.Parse(text, CultureInfo.InvariantCulture);
	}

	// the value of an unsigned decimal integer (digits only)
	public static ulong ParseULong(string text)
	{
		// NumberStyles.None allows no sign, white space or separator, so "1_000" and " 5" throw
		return ulong.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
	}

	// whether text is a hex literal (0x1F, &H1F)
	public static bool IsHexLiteral(string text)
	{
		return (IsPrefixed(text, "0x") || IsPrefixed(text, "&H")) && TryParse(text, out _, out _, out _);
	}

	// whether text is a VB octal literal (&O17)
	public static bool IsOctalLiteral(string text)
	{
		return IsPrefixed(text, "&O") && TryParse(text, out _, out _, out _);
	}

	// whether text is a binary literal (0b101, &B101)
	public static bool IsBinaryLiteral(string text)
	{
		return (IsPrefixed(text, "0b") || IsPrefixed(text, "&B")) && TryParse(text, out _, out _, out _);
	}

	// the type of a hex literal by the C# rules (int, uint, long, ulong by its value); invalid where it has no digits
	// or more than 16
	public static DataType GetHexLiteralType(string literal, out bool invalid)
	{
		// 2 is the prefix; text without a hex prefix has length 0, so digits is -2 and the literal
		// is invalid
		int digits = GetHexLiteralLength(literal) - 2;
		string hex = digits > 0 ? literal.Substring(2, digits).Replace("_", "") : "";
		ulong value = 0;
		// digits are counted after underscores go and with leading zeros, so 17 of them are
		// invalid whatever the value; e.g. 0x7FFFFFFF is int, 0xFFFFFFFF uint
		invalid = hex.Length == 0 || hex.Length > 16 || !ulong.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);

		return invalid ? DataType.None : KindOf(value);
	}

	// the length of the hex literal at the start of text: its prefix (&H, 0x) and digits, without a suffix; 0 if none
	public static int GetHexLiteralLength(string text)
	{
		if (!IsPrefixed(text, "&H") && !IsPrefixed(text, "0x"))
		{
			return 0;
		}

		int length = 2;
		// underscores count toward the length and a suffix ends it: "&HFF&" gives 4
		while (length < text.Length && (Uri.IsHexDigit(text[length]) || text[length] == '_'))
		{
			length++;
		}

		return length;
	}

	// the expression one less than the given one: a number counts down, "n + 1" loses its "+ 1", others get " - 1"
	public static string GetDecrementedValue(string expression)
	{
		expression = expression.Trim();
		if (TryGetIntegerKind(expression, out DataType kind) && kind != DataType.UnsignedLong)
		{
			// e.g. "10" gives "9" and "0x10" gives "15": the result is decimal without a suffix;
			// ulong literals are left out, as ParseLong's checked cast throws for them
			return (ParseLong(expression) - 1).ToString(CultureInfo.InvariantCulture);
		}

		if (expression.EndsWith("+ 1", StringComparison.Ordinal) || expression.EndsWith("+1", StringComparison.Ordinal))
		{
			// "n + 1" and "n+1" give "n"; the last '+' is the one of the ending
			return expression.Substring(0, expression.LastIndexOf('+')).TrimEnd();
		}

		return expression + " - 1";
	}

	// the expression one more than the given one: a number counts up, "n - 1" loses its "- 1", others get " + 1"
	public static string GetIncrementedValue(string expression)
	{
		expression = expression.Trim();
		if (TryGetIntegerKind(expression, out DataType kind) && kind != DataType.UnsignedLong)
		{
			return (ParseLong(expression) + 1).ToString(CultureInfo.InvariantCulture);
		}

		// a negated literal counts toward zero: "-5" gives "-4", "-1" gives "0"
		if (StringHelper.StartsWith(expression, '-') && TryGetIntegerKind(expression.Substring(1).TrimStart(), out kind) && kind != DataType.UnsignedLong)
		{
			return (1 - ParseLong(expression.Substring(1).TrimStart())).ToString(CultureInfo.InvariantCulture);
		}

		if (expression.EndsWith("- 1", StringComparison.Ordinal) || expression.EndsWith("-1", StringComparison.Ordinal))
		{
			string rest = expression.Substring(0, expression.LastIndexOf('-')).TrimEnd();
			char last = rest.Length > 0 ? rest[rest.Length - 1] : '\0';
			// "- 1" is dropped only after an operand: "n - 1" gives "n", but in "a * -1" the '-'
			// is a sign, so the result is "a * -1 + 1"
			if (IdentifierHelper.IsIdentifierChar(last) || last == ')' || last == ']')
			{
				return rest;
			}
		}

		return expression + " + 1";
	}

	private static DataType KindOf(ulong value)
	{
		// the C# order for an unsuffixed literal: the first of int, uint, long, ulong that holds
		// the value
		if (value <= int.MaxValue)
		{
			return DataType.Int;
		}

		if (value <= uint.MaxValue)
		{
			return DataType.UnsignedInt;
		}

		return value <= long.MaxValue ? DataType.Long : DataType.UnsignedLong;
	}

	private static bool IsPrefixed(string text, string prefix)
	{
		// strictly longer, so a bare "0x" has no prefix; case does not matter, "0X" and "&h" count
		return text.Length > prefix.Length && string.Compare(text, 0, prefix, 0, prefix.Length, StringComparison.OrdinalIgnoreCase) == 0;
	}

	// reads an integer literal: its value, its type suffix and whether the suffix holds 'u'; false where text is no
	// integer literal or its value does not fit a ulong
	private static bool TryParse(string text, out ulong value, out string suffix, out bool hasUnsignedSuffix)
	{
		value = 0;
		suffix = "";
		hasUnsignedSuffix = false;
		int numberBase = 10;
		int start = 0;

		if (IsPrefixed(text, "0x") || IsPrefixed(text, "&H"))
		{
			numberBase = 16;
			start = 2;
		}
		else if (IsPrefixed(text, "0b") || IsPrefixed(text, "&B"))
		{
			numberBase = 2;
			start = 2;
		}
		else if (IsPrefixed(text, "&O"))
		{
			numberBase = 8;
			start = 2;
		}

		int end = start;
		// underscores may stand among and after the digits but not first: "1_000" reads 1000,
		// "&H_FF" and "_1" are rejected
		while (end < text.Length && (text[end] == '_' || DigitValue(text[end]) < numberBase))
		{
			end++;
		}

		if (end == start || text[start] == '_')
		{
			return false;
		}

		suffix = text.Substring(end);
		// anything else after the digits means no integer literal: "1.5", "1e3" and "2f" are
		// rejected
		switch (suffix.ToUpperInvariant())
		{
			case "":
			case "U":
			case "L":
			case "UL":
			case "LU":
			case "S":
			case "US":
			case "I":
			case "UI":
			case "%":
			case "&":
				break;
			default:
				return false;
		}

		hasUnsignedSuffix = suffix.IndexOf('u') > -1 || suffix.IndexOf('U') > -1;
		try
		{
			for (int i = start; i < end; i++)
			{
				if (text[i] != '_')
				{
					// checked, so a value past ulong.MaxValue such as 18446744073709551616 returns
					// false rather than wrapping
					value = checked(value * (ulong)numberBase + (ulong)DigitValue(text[i]));
				}
			}
		}
		catch (OverflowException)
		{
			return false;
		}

		return true;
	}

	private static int DigitValue(char c)
	{
		if (c >= '0' && c <= '9')
		{
			return c - '0';
		}

		if (c >= 'a' && c <= 'f')
		{
			return c - 'a' + 10;
		}

		if (c >= 'A' && c <= 'F')
		{
			return c - 'A' + 10;
		}

		// no base reaches int.MaxValue, so any other char ends the digits
		return int.MaxValue;
	}

	// the C# type suffixes of the number literals on a VB line take their VB form: m (decimal) D, d (double) R,
	// u UI, ul UL; hex and binary literals (&H, &B) and string literals are left as they are
	public static void ConvertLiterals(ref string line)
	{
		int i = 0;
		while (i < line.Length)
		{
			char c = line[i];
			if (c == '"')
			{
				int close = StringHelper.SkipStringLiteral(line, i);
				// an unclosed string literal ends the scan
				i = close == -1 ? line.Length : close + 1;
				continue;
			}

			// a digit right after a letter, digit, '_', '&' or '.' is inside a name, a hex or
			// binary literal or a fraction, not the start of a number
			if (!char.IsDigit(c) || (i > 0 && (char.IsLetterOrDigit(line[i - 1]) || line[i - 1] == '_' || line[i - 1] == '&' || line[i - 1] == '.')))
			{
				i++;
				continue;
			}

			int end = i;
			// an exponent belongs to the number ("1.5e-3" is one), and a sign only right after e
			// or E
			while (end < line.Length && (char.IsDigit(line[end]) || line[end] == '_' || line[end] == '.'
				|| ((line[end] == 'e' || line[end] == 'E') && end + 1 < line.Length && (char.IsDigit(line[end + 1]) || line[end + 1] == '-' || line[end + 1] == '+'))
				|| ((line[end] == '-' || line[end] == '+') && (line[end - 1] == 'e' || line[end - 1] == 'E'))))
			{
				end++;
			}

			int suffixEnd = end;
			while (suffixEnd < line.Length && char.IsLetter(line[suffixEnd]))
			{
				suffixEnd++;
			}

			string suffix = line.Substring(end, suffixEnd - end);
			string vbSuffix = VBSuffix(suffix);
			if (vbSuffix != suffix)
			{
				line = line.Substring(0, end) + vbSuffix + line.Substring(suffixEnd);
			}
			// resumes after the suffix as now written, since the line may have grown: "7u" becomes
			// "7UI"
			i = end + vbSuffix.Length;
		}
	}

	private static string VBSuffix(string suffix)
	{
		switch (suffix.ToUpperInvariant())
		{
			case "M":
				return "D";
			case "D":
				return "R";
			case "U":
				return "UI";
			case "UL":
			case "LU":
				return "UL";
			case "L":
			case "F":
				// L and F stay, only upper-cased
				return suffix.ToUpperInvariant();
			default:
				return suffix;
		}
	}
}
