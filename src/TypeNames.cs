using System.Collections.Generic;

// type names in C# declarations
internal static class TypeNames
{
	private static readonly string[] TypeKeywords = { "class", "struct", "interface", "enum", "record" };

	// the type that a declaration's prefix ends with: "public static Dictionary<string, int[]>" gives
	// "Dictionary<string, int[]>", "protected (int a, string b)" gives "(int a, string b)"
	public static string GetTrailingType(string prefix)
	{
		string text = prefix.TrimEnd();
		int depth = 0;

		for (int i = text.Length - 1; i >= 0; i--)
		{
			char c = text[i];

			if (c == '>' || c == ')' || c == ']')
			{
				depth++;
			}
			else if (c == '<' || c == '(' || c == '[')
			{
				depth--;
			}
			else if (depth == 0 && char.IsWhiteSpace(c))
			{
				char next = text[i + 1];

				if (next != '<' && next != '[' && next != '?' && next != '*')
				{
					return text.Substring(i + 1);
				}
			}
		}

		return text;
	}

	// whether a type is declared in the lines from index up to the end of the conditional section they stand in
	// (#else, #elif or the #endif of the #if before index)
	public static bool IsTypeDeclarationAhead(IReadOnlyList<string> lines, int index)
	{
		int depth = 0;

		for (int i = index; i < lines.Count; i++)
		{
			string line = lines[i].Trim();

			if (StringHelper.StartsWith(line, "#if"))
			{
				depth++;
			}
			else if (StringHelper.StartsWith(line, "#endif") || (depth == 0 && (StringHelper.StartsWith(line, "#else") || StringHelper.StartsWith(line, "#elif"))))
			{
				if (depth == 0)
				{
					return false;
				}

				depth--;
			}
			else if (!StringHelper.StartsWith(line, CodeComments.LineCommentToken))
			{
				foreach (string keyword in TypeKeywords)
				{
					if (StringHelper.IndexOfWord(line, keyword, 0, true) > -1 && StringHelper.IndexOfCode(line, keyword, 0, true) > -1)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	// whether statement declares a variable: a type, then a name and nothing or an initializer after it
	// ("List<int> items;", "int x = 1;"); typeName is the type
	public static bool IsDeclaration(string statement, out string typeName)
	{
		typeName = "";
		string text = statement.Trim().TrimEnd(';').TrimEnd();
		int depth = 0;
		int space = -1;

		for (int i = 0; i < text.Length && space == -1; i++)
		{
			char c = text[i];

			if (c == '<' || c == '(' || c == '[')
			{
				depth++;
			}
			else if (c == '>' || c == ')' || c == ']')
			{
				depth--;
			}
			else if (depth == 0 && char.IsWhiteSpace(c))
			{
				space = i;
			}
		}

		if (space <= 0)
		{
			return false;
		}

		string type = text.Substring(0, space);
		string rest = text.Substring(space).TrimStart();
		string name = IdentifierHelper.GetIdentifierAt(rest, 0);
		string after = rest.Substring(name.Length).TrimStart();
		ExpressionHelper.SplitTypeName(type, out string baseName, out _, out _);

		if (name.Length == 0 || (after.Length > 0 && after[0] != '=' && after[0] != ',') ||
			!(IdentifierHelper.IsQualifiedName(baseName) || StringHelper.StartsWith(type, '(')))
		{
			return false;
		}

		typeName = type;
		return true;
	}
}
