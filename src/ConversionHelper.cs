using System.Text.RegularExpressions;

// names of the built-in data types in the converted code, and line continuations in trivia
internal static class ConversionHelper
{
	// the VB name of a built-in data type ("Integer" for Int), "" for None
	public static string ConvertDataType(DataType type)
	{
		switch (type)
		{
			case DataType.Int:
				return "Integer";
			case DataType.UnsignedInt:
				return "UInteger";
			case DataType.Long:
				return "Long";
			case DataType.UnsignedLong:
				return "ULong";
			case DataType.Short:
				return "Short";
			case DataType.UnsignedShort:
				return "UShort";
			case DataType.Boolean:
				return "Boolean";
			case DataType.String:
				return "String";
			case DataType.Double:
				return "Double";
			case DataType.Float:
				return "Single";
			case DataType.Char:
				return "Char";
			case DataType.Date:
				return "Date";
			case DataType.Byte:
				return "Byte";
			case DataType.SByte:
				return "SByte";
			case DataType.Decimal:
				return "Decimal";
			case DataType.Object:
				return "Object";
			case DataType.IntPtr:
				return "IntPtr";
			case DataType.UIntPtr:
				return "UIntPtr";
			// types without a VB name here give "".
			default:
				return "";
		}
	}

	// a VB line continuation (" _" at the end of a line) in a directive or comment joined to the line it continues
	public static string ReplaceTriviaLineContinuations(string text)
	{
		// the underscore must follow whitespace, so a name ending in '_' is kept: "#If A _\r\n
		// Or B" becomes "#If A Or B".
		return Regex.Replace(text, @"\s+_[ \t]*\r?\n\s*", " ");
	}
}
