// what an expression is, read from its text alone
internal static class CodeAnalysis
{
	// whether an expression is a literal: a number (decimal, hex, binary, with a suffix or a sign), a string or char
	// literal of C# or VB, true, false, null or Nothing
	public static bool IsLiteral(string expression)
	{
		expression = expression.Trim();
		switch (expression)
		{
			case "null":
			case "Nothing":
			case "true":
			case "false":
			case "True":
			case "False":
				return true;
		}

		if (StringHelper.IsStringLiteral(expression) || StringHelper.IsCharLiteral(expression))
			return true;

		// A leading minus is dropped, so "-1" and "- 1" both count.
		if (expression.StartsWith('-'))
			expression = expression.Substring(1).TrimStart();

		// A leading '&' admits VB forms such as &H, and '.' admits ".5"; GetDataType decides
		// whether the rest is a number.
		return expression.Length > 0 && (char.IsDigit(expression[0]) || expression[0] == '&' || expression[0] == '.') && TypeNameHelper.GetDataType(expression) != DataType.None;
	}
}
