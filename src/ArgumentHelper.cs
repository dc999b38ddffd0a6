using System.Collections.Generic;

// the arguments of a call to a member of the code being converted, and C# modifiers and wrappers taken out of a line
internal static class ArgumentHelper
{
	// "unchecked(...)" taken out of a line, its contents kept; removed: whether there was one (a hex literal in it
	// then keeps its Integer value)
	public static void RemoveUnchecked(ref string line, out bool removed)
	{
		removed = false;
		int position = StringHelper.IndexOfWord(line, "unchecked", 0, true);

		// Each pass unwraps one "unchecked(...)" and searches again from the same position, where
		// its contents now begin and may hold a nested one. The loop stops at the first
		// "unchecked" not directly followed by a balanced "(...)".
		while (position > -1)
		{
			int open = StringHelper.IndexOf(line, "(", position);
			// Only whitespace may lie between the keyword and its "(".
			int close = open > -1 && line.Substring(position + "unchecked".Length, open - position - "unchecked".Length).Trim().Length == 0 ? BracketHelper.FindClosingBracket(line, open) : -1;
			if (close == -1)
			{
				return;
			}

			line = line.Substring(0, position) + line.Substring(open + 1, close - open - 1) + line.Substring(close + 1);
			removed = true;
			position = StringHelper.IndexOfWord(line, "unchecked", position, true);
		}
	}

	// the C# "readonly" modifier taken out of a member header (VB has none for members of a structure): whether there was one
	public static bool RemoveReadOnlyModifier(ref string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.ReadOnly, 0, true) == -1)
		{
			return false;
		}

		line = StringHelper.ReplaceWord(line, CSharpKeywords.ReadOnly + " ", "", false, true);
		return true;
	}

	// a call with named arguments ("f(1, y: 2)"): the arguments go to the positions of their parameters (omitted ones
	// stay empty) so that each can be converted for its parameter; newArgumentIndexes holds, for each argument as
	// written, the index of the parameter it names (-1 for a positional one); nameMissing where a name fits no parameter
	public static bool ReorderNamedArguments(ref string argumentList, int parameterCount, IReadOnlyList<VariableInfo> parameters, out List<int> newArgumentIndexes, out bool nameMissing)
	{
		newArgumentIndexes = null;
		nameMissing = false;

		string[] arguments = StringHelper.Split(argumentList, ',', false);
		List<int> indexes = new List<int>(arguments.Length);
		bool hasNamedArgument = false;

		foreach (string argument in arguments)
		{
			string name = ArgumentName(argument, out string _);
			int parameterIndex = -1;

			if (name.Length > 0)
			{
				hasNamedArgument = true;

				for (int i = 0; parameters != null && i < parameters.Count; i++)
				{
					if (parameters[i].Name == name)
					{
						parameterIndex = i;
						break;
					}
				}

				// A single unknown name rejects the whole list and leaves argumentList unchanged.
				if (parameterIndex == -1)
				{
					nameMissing = true;
					return false;
				}
			}

			indexes.Add(parameterIndex);
		}

		if (!hasNamedArgument)
		{
			return false;
		}

		// The slot count is the largest of the parameter count, the highest named index plus one,
		// and the number of written arguments.
		int highest = parameterCount - 1;
		foreach (int index in indexes)
		{
			highest = System.Math.Max(highest, index);
		}

		string[] positional = new string[System.Math.Max(highest + 1, arguments.Length)];
		for (int i = 0; i < positional.Length; i++)
		{
			positional[i] = "";
		}

		for (int j = 0; j < arguments.Length; j++)
		{
			ArgumentName(arguments[j], out string value);
			// A positional argument keeps its own index. A later argument naming the same
			// parameter overwrites it.
			positional[indexes[j] == -1 ? j : indexes[j]] = value;
		}

		// Trailing empty slots beyond the written arguments are dropped. For "f(y: 2)" with
		// parameters x, y, z the slots are "", "2", "", and the list becomes ", 2".
		int used = positional.Length;
		while (used > arguments.Length && positional[used - 1].Length == 0)
		{
			used--;
		}

		argumentList = string.Join(", ", positional, 0, used);
		newArgumentIndexes = indexes;
		return true;
	}

	// the items of the collection initializer between openBrace and closeBrace, converted as values of elementType: the
	// items of an array or a list, the values of a dictionary's "{key, value}" pairs; an item that is itself a braced
	// list (a row of a multi-dimensional or jagged array) has its items converted; closeBrace follows the change
	public static void ConvertInitializerItems(ref string line, string elementType, ElementKind kind, int openBrace, ref int closeBrace)
	{
		ExpressionHelper.SplitTypeName(elementType, out string typeName, out string typeArguments, out string suffix);
		ValueConverter converter = new ValueConverter(typeName, typeArguments, suffix);

		string[] items = StringHelper.Split(BracketHelper.GetContents(line, openBrace, closeBrace), ',', false);
		for (int i = 0; i < items.Length; i++)
		{
			string item = items[i].Trim();
			if (StringHelper.StartsWith(item, '{'))
			{
				int itemClose = BracketHelper.FindClosingBracket(item, 0);
				// Only an item whose opening brace closes at its very end is treated as a nested
				// list; any other item is left as it is.
				if (itemClose == item.Length - 1)
				{
					if (kind == ElementKind.DictionaryType)
					{
						string[] pair = StringHelper.Split(BracketHelper.GetContents(item, 0, itemClose), ',', false);
						// A pair that does not split into exactly two parts is left unconverted,
						// and keys are never converted.
						if (pair.Length == 2)
						{
							string value = pair[1].Trim();
							converter.ConvertValue(ref value);
							item = "{" + pair[0].Trim() + ", " + value + "}";
						}
					}
					else
					{
						ConvertInitializerItems(ref item, elementType, kind, 0, ref itemClose);
					}
				}
			}
			else if (item.Length > 0 && kind != ElementKind.DictionaryType)
			{
				converter.ConvertValue(ref item);
			}

			items[i] = item;
		}

		string contents = string.Join(", ", items);
		line = line.Substring(0, openBrace + 1) + contents + line.Substring(closeBrace);
		// Recomputed because converting the items can change their length.
		closeBrace = openBrace + 1 + contents.Length;
	}

	// the name of a named argument ("name: value" in C#, "name:=value" in VB), "" for a positional one; value is the
	// argument without its name
	private static string ArgumentName(string argument, out string value)
	{
		value = argument.Trim();
		string name = IdentifierHelper.GetIdentifierAt(value, 0);
		string rest = value.Substring(name.Length).TrimStart();

		// "::" is excluded so a C++ scope name is not read as a named argument; ":=" is the VB
		// form.
		if (name.Length == 0 || rest.Length == 0 || rest[0] != ':' || rest.StartsWith("::"))
		{
			return "";
		}

		value = rest.Substring(rest.StartsWith(":=") ? 2 : 1).Trim();
		return name;
	}
}
