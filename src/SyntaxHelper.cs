// VB source lines read by the declaration scan, which reads declarations the C# way
internal static class SyntaxHelper
{
	// the VB type argument lists of a type name in C# form: "Dictionary(Of K, List(Of V))" gives "Dictionary<K, List<V>>"
	public static string ConvertVBTypeArguments(string typeName)
	{
		int position;
		while ((position = StringHelper.IndexOfCode(typeName, "(Of ", 0, false)) > -1)
		{
			int close = BracketHelper.FindClosingBracket(typeName, position);
			if (close == -1)
			{
				break;
			}

			typeName = typeName.Substring(0, position) + "<" + typeName.Substring(position + 4, close - position - 4).Trim() + ">" + typeName.Substring(close + 1);
		}

		return typeName;
	}

	// a VB declaration with its spacing normalized and its type argument lists in C# form
	public static void NormalizeVBSyntax(ref string line)
	{
		line = ConvertVBTypeArguments(StringHelper.NormalizeLine(line));
	}
}
