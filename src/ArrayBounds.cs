// the sizes in a declaration's array rank specifiers: the declaration scan records a variable's type, not its sizes
internal static class ArrayBounds
{
	// each rank specifier before the initializer that follows a name or another specifier and holds sizes ("buffer[30]",
	// "a(5, 5)") keeps its rank only ("buffer[]", "a(,)"); specifiers without sizes ("int[]", "int[,]") stay as they are
	public static void RemoveBounds(ref string line)
	{
		int end = StringHelper.IndexOfCode(line, '=', 0);

		if (end == -1)
		{
			end = line.Length;
		}

		int i = 1;

		while (i < end)
		{
			char c = line[i];
			char previous = line[i - 1];

			if ((c == '[' || c == '(') && (IdentifierHelper.IsIdentifierChar(previous) || previous == ']' || previous == ')'))
			{
				int close = BracketHelper.FindClosingBracket(line, i);

				if (close == -1 || close > end)
				{
					return;
				}

				string contents = line.Substring(i + 1, close - i - 1);

				if (contents.Trim().Trim(',').Trim().Length > 0)
				{
					string rank = new string(',', StringHelper.Split(contents, ',', false).Length - 1);

					line = line.Substring(0, i + 1) + rank + line.Substring(close);
					end -= contents.Length - rank.Length;
					close = i + 1 + rank.Length;
				}

				i = close + 1;
			}
			else
			{
				i++;
			}
		}
	}
}
