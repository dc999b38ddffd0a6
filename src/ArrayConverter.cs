// the final pass's array declarations: with Options.ConversionOptions.ArraySuffixAfterType the empty rank suffix of a
// declared name moves to its type ("Dim a() As Integer" becomes "Dim a As Integer()", "ByVal m(,) As Double" becomes
// "ByVal m As Double(,)"); a suffix with bounds stays on the name, where VB wants it
internal static class ArrayConverter
{
	private static readonly string[] MemberKeywords = { "Function", "Sub", "Property", "Operator", "Event", "Delegate", "New", "Declare", "Lib", "Alias" };

	public static void Convert(ref string line)
	{
		// Comment lines are skipped.
		if (!Options.ConversionOptions.ArraySuffixAfterType || line.IndexOf('(') == -1 || StringHelper.StartsWithAt(line, 0, CodeComments.LineCommentToken, true, true))
		{
			return;
		}

		int asIndex = -1;
		while ((asIndex = StringHelper.IndexOfWord(line, VBKeywords.As, asIndex + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int close = asIndex - 1;
			while (close > -1 && line[close] == ' ')
			{
				close--;
			}
			if (close < 1 || line[close] != ')')
			{
				continue;
			}

			int open = line.LastIndexOf('(', close);
			// Only an empty suffix, or one holding just commas such as "()" or "(,)", moves. A
			// suffix like "(5)" keeps its bound on the name.
			if (open < 1 || line.Substring(open + 1, close - open - 1).Replace(",", "").Trim().Length > 0)
			{
				continue;
			}

			string name = IdentifierHelper.GetWordBefore(line, open - 1);
			// Member headers are skipped, so "Function f() As Integer" keeps its parameter list.
			if (name.Length == 0 || IsMemberName(line, open - name.Length))
			{
				continue;
			}

			int typeStart = asIndex + VBKeywords.As.Length;
			while (typeStart < line.Length && line[typeStart] == ' ')
			{
				typeStart++;
			}
			int typeEnd = TypeEnd(line, typeStart);
			// "As New T" is skipped, since the suffix would land after the constructor call.
			if (typeEnd == typeStart || StringHelper.StartsWithAt(line, typeStart, VBKeywords.New + " ", false, true))
			{
				continue;
			}

			string suffix = line.Substring(open, close - open + 1).Replace(" ", "");
			// "Dim a() As Integer = x" becomes "Dim a As Integer() = x".
			line = line.Substring(0, open) + line.Substring(close + 1, typeEnd - close - 1) + suffix + line.Substring(typeEnd);
			// The search resumes just before the moved "As". It finds that "As" again, but it
			// fails the ')' check.
			asIndex = open;
		}
	}

	// the name is a member's (Function f() As T): the word before it is a member keyword
	private static bool IsMemberName(string line, int nameStart)
	{
		string before = IdentifierHelper.GetWordBefore(line, nameStart - 1);
		foreach (string keyword in MemberKeywords)
		{
			if (string.Equals(before, keyword, System.StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}

		return false;
	}

	// the end of a type name: a qualified name with its "(Of ...)" and the array suffixes after it
	private static int TypeEnd(string line, int start)
	{
		// The type includes any "(Of ...)" and existing suffixes, so "As List(Of Integer)" becomes
		// "List(Of Integer)()".
		int index = start;
		while (index < line.Length)
		{
			if (IdentifierHelper.IsIdentifierChar(line[index]) || line[index] == '.' || line[index] == '?' || line[index] == '[' || line[index] == ']')
			{
				index++;
			}
			else if (line[index] == '(')
			{
				int close = BracketHelper.FindClosingBracket(line, index);
				if (close == -1)
				{
					break;
				}
				index = close + 1;
			}
			else
			{
				break;
			}
		}

		return index;
	}
}
