// the parts of a C# for statement: "for (int i = 0; i < n; i++)"
internal static class ForStatementParser
{
	// the initializer, condition and iterator of the for header on line, each trimmed ("" where one is left out)
	public static void SplitForHeader(string line, out string initializer, out string condition, out string iterator)
	{
		initializer = "";
		condition = "";
		iterator = "";
		// Without a for keyword followed somewhere by '(', all three parts stay "".
		int forIndex = StringHelper.IndexOfCode(line, CSharpKeywords.For, 0, true);
		int openIndex = forIndex == -1 ? -1 : line.IndexOf('(', forIndex);
		if (openIndex == -1)
		{
			return;
		}

		string[] parts = StringHelper.Split(BracketHelper.GetContents(line, openIndex), ';', false);
		// Any count of parts other than three leaves all three as "".
		if (parts.Length == 3)
		{
			initializer = parts[0].Trim();
			condition = parts[1].Trim();
			iterator = parts[2].Trim();
		}
	}

	// one declaration of an initializer ("int i = 0", or "j = 5" after the first): its name, its type (read only in the
	// first declaration; "" where none is written) and its value
	public static void ParseDeclaration(string declaration, bool isFirst, out string name, out string type, out string value)
	{
		declaration = declaration.Trim();
		int assignIndex = StringHelper.IndexOfCode(declaration, "=", 0, true);
		// Without '=', the whole declaration is the target and value is "".
		string target = assignIndex == -1 ? declaration : declaration.Substring(0, assignIndex).TrimEnd();
		value = assignIndex == -1 ? "" : declaration.Substring(assignIndex + 1).Trim();
		// The name is the last word of the target and the type is what comes before it: "int i"
		// gives "i" and "int".
		name = IdentifierHelper.GetWordBefore(target, target.Length - 1);
		type = isFirst ? target.Substring(0, target.Length - name.Length).Trim() : "";
	}
}
