// C# array creation forms in a declaration that VB writes otherwise
internal static class ArrayConversion
{
	// an implicitly typed array creation ("new[] { 1, 2 }") becomes an array literal ("{ 1, 2 }"), which VB infers
	public static void ConvertDeclaration(ref string line)
	{
		int position = -1;
		while ((position = StringHelper.IndexOfWord(line, CSharpKeywords.New, position + 1, true)) > -1)
		{
			int open = position + CSharpKeywords.New.Length;
			while (open < line.Length && line[open] == ' ')
			{
				open++;
			}

			// Only "new[]" directly followed by "{" matches; "new int[] {...}" keeps its type.
			// Everything from "new" up to the brace is removed.
			if (open + 1 < line.Length && line[open] == '[' && line[open + 1] == ']' && StringHelper.NextChar(line, open + 2) == '{')
			{
				line = line.Remove(position, line.IndexOf('{', open + 2) - position);
			}
		}
	}
}
