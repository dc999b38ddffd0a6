using System.Collections.Generic;
using System.Text;

// Generic type argument and type parameter lists, written the C# way ("<int, string>") or the VB way
// ("(Of Integer, String)"): their count, their items, their VB form.
internal static partial class GenericArguments
{
	// how many type arguments the list holds ("<K, List<V>>" holds 2); 0 for ""
	public static int CountTypeArguments(string typeArguments)
	{
		return SplitList(ListContents(typeArguments)).Count;
	}

	// the type argument lists in VB form: "<int, List<string>>" gives "(Of int, List(Of string))"; the type names in it
	// stay as they are written. In a statement line only the lists change: a '<' or '>' of a comparison, a shift or a
	// lambda ("=>"), string literals and indexers ("a[i]") stay as they are
	public static string ConvertToVB(string typeArguments)
	{
		// Empty text and text already in VB form come back as they are.
		if (typeArguments.Length == 0 || StringHelper.StartsWith(typeArguments, "(Of "))
		{
			return typeArguments;
		}

		StringBuilder builder = new StringBuilder(typeArguments.Length + 8);
		List<int> closes = new List<int>();
		for (int i = 0; i < typeArguments.Length; i++)
		{
			char c = typeArguments[i];
			int close;
			// A literal is copied whole, so a '<' inside it opens no list; an unclosed quote is
			// copied as a plain character.
			if (c == '"' || c == '\'')
			{
				int end = StringHelper.SkipStringLiteral(typeArguments, i);
				if (end > -1)
				{
					builder.Append(typeArguments, i, end + 1 - i);
					i = end;
					continue;
				}
			}

			// The position of the matching '>' is kept, so only that '>' closes this list.
			if (c == '<' && (close = BracketHelper.FindClosingAngleBracket(typeArguments, i)) > -1)
			{
				closes.Add(close);
				builder.Append("(Of ");
			}
			else if (c == '>' && closes.Remove(i))
			{
				builder.Append(')');
			}
			else if (c == '[' && closes.Count > 0)
			{
				builder.Append('(');
			}
			else if (c == ']' && closes.Count > 0)
			{
				builder.Append(')');
			}
			else if (c == ',')
			{
				// a rank specifier ("[,]") takes no space
				builder.Append(StringHelper.NextChar(typeArguments, i + 1) == ']' || StringHelper.NextChar(typeArguments, i + 1) == ',' ? "," : ", ");
			}
			else if (c != ' ' || builder.Length == 0 || builder[builder.Length - 1] != ' ' || (closes.Count == 0 && typeArguments[i - 1] != ','))
			{
				builder.Append(c);
			}
		}

		return builder.ToString();
	}

	// the type parameter list of the type or method declared on line, with its C# constraints ("<T> where T : class"),
	// or the VB list "(Of T As Class)"; "" where it declares none
	public static string GetTypeParameterClause(string line)
	{
		int position = 0;
		while ((position = StringHelper.IndexOfCode(line, "<", position, true)) > -1)
		{
			// A '<' counts only after an identifier character, as in "Box<T>".
			if (position > 0 && IdentifierHelper.IsIdentifierChar(StringHelper.PreviousChar(line, position - 1)))
			{
				int close = BracketHelper.FindClosingAngleBracket(line, position);
				if (close > -1)
				{
					string typeParameters = line.Substring(position, close + 1 - position);
					// A "where" anywhere after the list is taken to the end of the line, less any
					// trailing '{'.
					int where = StringHelper.IndexOfWord(line, "where", close, true);
					if (where > -1)
					{
						typeParameters += " " + line.Substring(where).TrimEnd().TrimEnd('{').TrimEnd();
					}

					return typeParameters;
				}
			}

			position++;
		}

		// With no C# list found, a VB "(Of ...)" clause is taken whole, with its As constraints
		// inside it.
		int of = StringHelper.IndexOfCode(line, "(Of ", 0, true);
		if (of > -1)
		{
			int close = BracketHelper.FindClosingBracket(line, of);
			if (close > -1)
			{
				return line.Substring(of, close + 1 - of);
			}
		}

		return "";
	}

	// the text inside the type argument list ("<int, string>" gives "int, string"), or "" where the text is no single list
	public static string GetListContents(string typeArguments)
	{
		return ListContents(typeArguments);
	}

	// the items of a type argument list, or of a bare list, as an "(Of ...)" list holds them: "<int, List<string>>" and
	// "int, List<string>" both give "int, List(Of string)"
	public static string FormatArguments(string typeArguments)
	{
		string list = ConvertToVB(typeArguments);
		string contents = ListContents(list);
		// A bare list has no enclosing brackets, so ListContents gives "" and the converted text
		// is used whole.
		return contents.Length > 0 ? contents : list;
	}

	// the first type argument of the list ("(Of Integer, String)" gives "Integer"), or ""
	public static string GetFirst(string typeArguments)
	{
		List<string> items = SplitList(ListContents(typeArguments));
		return items.Count > 0 ? items[0] : "";
	}

	// the arguments of an argument list, split at its top-level commas and trimmed; enclosing parentheses are dropped
	public static List<string> SplitArguments(string arguments)
	{
		string text = arguments.Trim();
		// Outer parentheses are dropped only where the first '(' closes at the last character:
		// "(a) + (b)" keeps them.
		if (StringHelper.StartsWith(text, '(') && BracketHelper.FindClosingBracket(text, 0) == text.Length - 1)
		{
			text = text.Substring(1, text.Length - 2);
		}

		List<string> items = new List<string>();
		// Blank text gives an empty list, not a list with one empty item.
		if (text.Trim().Length > 0)
		{
			foreach (string item in StringHelper.Split(text, ',', false))
			{
				items.Add(item.Trim());
			}
		}

		return items;
	}

	// the type arguments of a list ("(Of A, B)" or "<A, B>"), trimmed
	public static List<string> GetTypeArguments(string typeArguments)
	{
		return SplitList(ListContents(typeArguments));
	}

	// the type argument at a type parameter's position in a list ("<string, int>", 1 gives "int"), or "" where there is none
	public static string Convert_Type_Name(string typeArguments, int index)
	{
		List<string> items = GetTypeArguments(typeArguments);
		return index > -1 && index < items.Count ? items[index] : "";
	}

	// whether typeName (with no type arguments of its own) is one of the type parameters; typeIndex is its position
	// among them, methodIndex -1 (the list is the declaring type's)
	public static bool IsTypeParameter(IReadOnlyList<string> typeParameters, string typeName, string typeArguments, out int typeIndex, out int methodIndex)
	{
		methodIndex = -1;
		typeIndex = -1;

		// A name with type arguments of its own is never a type parameter; names compare exactly,
		// case included.
		if (typeParameters == null || typeArguments.Length > 0)
		{
			return false;
		}

		for (int i = 0; i < typeParameters.Count; i++)
		{
			if (typeParameters[i] == typeName)
			{
				typeIndex = i;
				return true;
			}
		}

		return false;
	}

	// a member's type that is a type parameter (reference) becomes the type argument given for it: the method's by the
	// call's type arguments, the declaring type's by the type arguments of a receiver naming the type ("Box(Of Integer)");
	// methodOnly leaves the declaring type's type parameters; the array suffix of the member's type stays
	public static bool SubstituteTypeParameter(string callTypeArguments, TypeReference reference, string receiver, ref string typeName, ref string typeArguments, ref string suffix, bool methodOnly)
	{
		if (reference == null)
		{
			return false;
		}

		string argument = "";
		List<string> methodArguments = GetTypeArguments(callTypeArguments);

		// The call's type arguments are tried first, and the receiver's only where those give none
		// for this reference.
		if (reference.MethodTypeParameterIndex > -1 && reference.MethodTypeParameterIndex < methodArguments.Count)
		{
			argument = methodArguments[reference.MethodTypeParameterIndex];
		}
		else if (!methodOnly && reference.PendingIndex > -1 && receiver.Length > 0)
		{
			// The receiver's type arguments ("Box(Of Integer)" gives "Integer") stand for the
			// declaring type's type parameters.
			ExpressionHelper.SplitTypeArguments(receiver, out string _, out string receiverTypeArguments);
			List<string> typeParameterArguments = GetTypeArguments(receiverTypeArguments);

			if (reference.PendingIndex < typeParameterArguments.Count)
			{
				argument = typeParameterArguments[reference.PendingIndex];
			}
		}

		if (argument.Length == 0)
		{
			return false;
		}

		ExpressionHelper.SplitTypeName(argument, out string argumentName, out string argumentTypeArguments, out string argumentSuffix);
		typeName = argumentName;
		typeArguments = argumentTypeArguments;
		// The argument's array part comes before the member's: "Integer()" for a member typed
		// "T()" gives "()()".
		suffix = argumentSuffix + suffix;
		return true;
	}

	// the text inside a list "<...>", "(Of ...)" or "(...)" that makes up all of typeArguments, trimmed; "" otherwise
	private static string ListContents(string typeArguments)
	{
		string text = typeArguments.Trim();
		// Fewer than two characters cannot hold a pair of brackets.
		if (text.Length < 2)
		{
			return "";
		}

		// The list must span the whole text: "<A>.B" and "(Of A)(1)" give "".
		int close = text[0] == '<' ? BracketHelper.FindClosingAngleBracket(text, 0) : BracketHelper.FindClosingBracket(text, 0);
		if (close != text.Length - 1)
		{
			return "";
		}

		string contents = text.Substring(1, close - 1).Trim();
		// "Of" is stripped only in a parenthesised list, so "(A, B)" gives "A, B" as well.
		if (text[0] == '(' && StringHelper.StartsWithAt(contents, 0, "Of", false, true))
		{
			contents = contents.Substring(2).Trim();
		}

		return contents;
	}

	// the items of a type argument list between its top-level commas (commas inside any brackets, '<' '>' too, stay), trimmed
	private static List<string> SplitList(string text)
	{
		List<string> items = new List<string>();
		if (text.Trim().Length == 0)
		{
			return items;
		}

		int depth = 0;
		int start = 0;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				int close = StringHelper.SkipStringLiteral(text, i);
				if (close == -1)
				{
					// An unclosed quote stops the scan; the text from the last comma becomes the
					// final item.
					break;
				}

				i = close;
			}
			else if (c == '(' || c == '[' || c == '{' || c == '<')
			{
				depth++;
			}
			else if (c == ')' || c == ']' || c == '}' || c == '>')
			{
				depth--;
			}
			else if (c == ',' && depth == 0)
			{
				items.Add(text.Substring(start, i - start).Trim());
				start = i + 1;
			}
		}

		// The text after the last comma is always an item, so "A," gives "A" and "".
		items.Add(text.Substring(start).Trim());
		return items;
	}
}
