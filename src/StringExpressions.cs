using System.Collections.Generic;

// VB expressions known to be strings, beside which the final pass makes C#'s "+" the VB concatenation operator "&"
internal static class StringExpressions
{
	// methods taking no arguments and returning a string
	public static IReadOnlyList<string> StringFunctions { get; } = new List<string>() { "ToString", "Trim", "TrimStart", "TrimEnd", "ToUpper", "ToLower", "ToUpperInvariant", "ToLowerInvariant", "Normalize", "ToShortDateString", "ToLongDateString", "ToShortTimeString", "ToLongTimeString" };

	// string constants
	public static IReadOnlyList<string> StringConstants { get; } = new List<string>() { "String.Empty", "string.Empty", "vbCrLf", "vbCr", "vbLf", "vbNewLine", "vbTab", "vbBack", "vbFormFeed", "vbVerticalTab", "vbNullChar", "vbNullString" };
}
