using System.Collections.Generic;

// the type parameter lists of type and method declarations: the C# list and its 'where' clauses
// ("<in T, U> where U : class, new()") become the VB list ("(Of In T, U As {Class, New})")
internal static class TypeParameters
{
	// the name without its type argument list ("IComparer<T>" or "IComparer(Of T)" gives "IComparer"); isGeneric
	// tells whether it has one, typeArguments holds it as written
	public static string SplitGenericName(string name, out bool isGeneric, out string typeArguments)
	{
		ExpressionHelper.SplitTypeArguments(name, out string baseName, out typeArguments);
		isGeneric = typeArguments.Length > 0;
		return baseName;
	}

	// the C# type argument lists in text ("<int, List<T>>") in VB form ("(Of int, List(Of T))")
	public static void ConvertArguments(ref string text)
	{
		int position = 0;

		// Every '<' in code is tried, starting after the last converted list.
		while ((position = StringHelper.IndexOfCode(text, "<", position, true)) > -1)
		{
			int close = BracketHelper.FindClosingAngleBracket(text, position);

			// A '<' that starts the text, has no matching '>' or does not follow an identifier
			// character is taken as a comparison, not a type argument list.
			if (position == 0 || close == -1 || !IdentifierHelper.IsIdentifierChar(StringHelper.PreviousChar(text, position - 1)))
			{
				position++;
				continue;
			}

			string vbList = GenericArguments.ConvertToVB(text.Substring(position, close + 1 - position));
			text = StringHelper.ReplaceRange(text, position, close + 1 - position, vbList);
			// The scan goes on past the inserted VB text. The lists nested in it were already
			// converted by ConvertToVB, so they are not scanned again.
			position += vbList.Length;
		}
	}

	// a type header: the type parameter list after the type name takes the constraints of the header's 'where'
	// clauses, which are removed; typeParameterMap (may be null) renames type parameters
	public static void ConvertTypeHeader(ref string header, Dictionary<string, string> typeParameterMap)
	{
		// The 'where' clauses are taken out before the list is searched, so they end up only
		// inside the converted list and never stay in the header.
		string whereClauses = RemoveWhereClauses(ref header, 0);
		int open = ListStart(header, 0);

		// A header without a type parameter list only loses its 'where' clauses.
		if (open == -1)
		{
			return;
		}

		int close = ListEnd(header, open);

		if (close > -1)
		{
			// "class Box<T> where T : new()" gives "class Box(Of T As New)".
			header = StringHelper.ReplaceRange(header, open, close + 1 - open, ToVB(header.Substring(open, close + 1 - open), whereClauses, typeParameterMap));
		}
	}

	// a method header: its type parameter list (between the method name and the parameter list at parenIndex) is
	// removed and returned in VB form with the constraints of the 'where' clauses after the parameter list, which are
	// removed too; then the other C# type argument lists of the declaration (return, parameter and property types) take
	// their VB form, which the declaration conversion reads; parenIndex follows the parameter list
	public static void Extract(ref string line, ref int parenIndex, Dictionary<string, string> typeParameterMap, out string typeParameters)
	{
		typeParameters = "";
		// With no parameter list, or one that starts the line, there is no name before it to carry
		// a list.
		int open = parenIndex < 1 ? -1 : ListStart(line, 0);
		// A list found at or after parenIndex belongs to the parameters, not to the method.
		int close = open == -1 || open >= parenIndex ? -1 : ListEnd(line, open);

		// the list is the one right before the parameter list ("List<T> First<T>(...)": the return type's comes first)
		while (close > -1 && close < parenIndex && line.Substring(close + 1, parenIndex - close - 1).Trim().Length > 0)
		{
			// The first list is followed by more text than blanks, so it belongs to the return
			// type; the search moves to the next list.
			open = ListStart(line, close + 1);
			close = open == -1 || open >= parenIndex ? -1 : ListEnd(line, open);
		}

		if (close > -1 && close < parenIndex)
		{
			string list = line.Substring(open, close + 1 - open);
			// This removes the list and the blanks up to '(' so the name meets its parameter list;
			// parenIndex moves back by that length.
			line = line.Remove(open, parenIndex - open);
			parenIndex = open;

			int parametersEnd = BracketHelper.FindClosingBracket(line, parenIndex);
			// A method's 'where' clauses follow its parameter list. When the closing ')' is not
			// found, the search starts at '('.
			string whereClauses = RemoveWhereClauses(ref line, parametersEnd > -1 ? parametersEnd : parenIndex);
			typeParameters = ToVB(list, whereClauses, typeParameterMap);
		}

		// Runs whether or not a method type parameter list was found.
		ConvertDeclarationArguments(ref line, ref parenIndex);
	}

	// the C# type argument lists of a declaration before its body ("List<int> Get(Dictionary<string, T> map)") in VB
	// form with VB type keywords ("List(Of Integer) Get(Dictionary(Of String, T) map)"); parenIndex follows the change
	private static void ConvertDeclarationArguments(ref string line, ref int parenIndex)
	{
		int end = line.Length;

		// Lists from the first '{' or "=>" onwards are in the body and left for the statement
		// conversion.
		foreach (int body in new[] { StringHelper.IndexOfCode(line, '{', 0), StringHelper.IndexOfCode(line, "=>", 0, true) })
		{
			if (body > -1 && body < end)
			{
				end = body;
			}
		}

		int position = 0;

		while ((position = StringHelper.IndexOfCode(line, "<", position, true)) > -1 && position < end)
		{
			int close = BracketHelper.FindClosingAngleBracket(line, position);

			// A list that runs past the start of the body is not the declaration's.
			if (position == 0 || close == -1 || close > end || !IdentifierHelper.IsIdentifierChar(StringHelper.PreviousChar(line, position - 1)))
			{
				position++;
				continue;
			}

			string vbList = TypeNameConversion.ReplaceTypeKeywords(GenericArguments.ConvertToVB(line.Substring(position, close + 1 - position)));
			// change is the growth of the text: "<int>" (5 chars) becoming "(Of Integer)" (12)
			// gives 7. end and parenIndex move by it, so they still point at the same characters.
			int change = vbList.Length - (close + 1 - position);
			line = StringHelper.ReplaceRange(line, position, close + 1 - position, vbList);
			end += change;

			// Only a list before the parameter list shifts it; lists inside the parameters lie
			// after parenIndex.
			if (parenIndex > position)
			{
				parenIndex += change;
			}

			position += vbList.Length;
		}
	}

	// where the first type parameter list of a declaration starts: '<' or "(Of " after a name
	private static int ListStart(string text, int start)
	{
		int angle = StringHelper.IndexOfCode(text, "<", start, true);

		// A '<' not following an identifier character is skipped as a comparison.
		while (angle > 0 && !IdentifierHelper.IsIdentifierChar(StringHelper.PreviousChar(text, angle - 1)))
		{
			angle = StringHelper.IndexOfCode(text, "<", angle + 1, true);
		}

		// "(Of " is found when the header was already converted; TrackMethod runs ConvertArguments
		// before Extract.
		int of = StringHelper.IndexOfCode(text, "(Of ", start, true);

		if (angle == -1)
		{
			return of;
		}

		// Whichever form comes first is the list.
		return of == -1 || angle < of ? angle : of;
	}

	private static int ListEnd(string text, int open)
	{
		// A '<' list ends at its matching '>', and a "(Of " list at its matching ')'.
		return text[open] == '<' ? BracketHelper.FindClosingAngleBracket(text, open) : BracketHelper.FindClosingBracket(text, open);
	}

	// the 'where' clauses after start, removed from line
	private static string RemoveWhereClauses(ref string line, int start)
	{
		int where = StringHelper.IndexOfWord(line, "where", start, true);

		// A "where" with no ':' anywhere after it is taken as a name, not a clause.
		while (where > -1 && line.IndexOf(':', where) == -1)
		{
			where = StringHelper.IndexOfWord(line, "where", where + 1, true);
		}

		if (where == -1)
		{
			return "";
		}

		// The clauses end at the first '{', ';' or "=>" after them, or at the end of the line.
		int end = line.Length;

		foreach (char terminator in new[] { '{', ';' })
		{
			int index = StringHelper.IndexOfCode(line, terminator, where);

			if (index > -1 && index < end)
			{
				end = index;
			}
		}

		int arrow = StringHelper.IndexOfCode(line, "=>", where, true);

		if (arrow > -1 && arrow < end)
		{
			end = arrow;
		}

		string clauses = line.Substring(where, end - where).Trim();
		// The text after the clauses is kept after one space; with nothing after them, the line
		// ends trimmed.
		line = line.Substring(0, where).TrimEnd() + (end < line.Length ? " " + line.Substring(end) : "");
		return clauses;
	}

	// the VB list of the type parameters of list with the constraints of whereClauses
	private static string ToVB(string list, string whereClauses, Dictionary<string, string> typeParameterMap)
	{
		// Constraints are keyed by the C# names, so they are looked up before typeParameterMap
		// renames a parameter.
		Dictionary<string, List<string>> constraints = ParseWhereClauses(whereClauses);
		List<string> items = new List<string>();

		foreach (string item in GenericArguments.GetTypeArguments(list))
		{
			string name = item;
			string variance = "";

			// C# variance is lower case ("in T" gives "In T"); a VB "In"/"Out" from an already
			// converted list is kept as written.
			if (StringHelper.StartsWith(name, "in ") || StringHelper.StartsWith(name, "out "))
			{
				int space = name.IndexOf(' ');
				variance = name.Substring(0, space) == "in" ? "In " : "Out ";
				name = name.Substring(space + 1).Trim();
			}
			else if (StringHelper.StartsWith(name, "In ") || StringHelper.StartsWith(name, "Out "))
			{
				int space = name.IndexOf(' ');
				variance = name.Substring(0, space + 1);
				name = name.Substring(space + 1).Trim();
			}

			string vbName = typeParameterMap != null && typeParameterMap.TryGetValue(name, out string renamed) ? renamed : name;
			string item2 = variance + vbName;

			if (constraints.TryGetValue(name, out List<string> nameConstraints) && nameConstraints.Count > 0)
			{
				// One constraint stands alone ("T As Class"); several go in braces ("T As {Class,
				// New}").
				item2 += " " + VBKeywords.As + " " + (nameConstraints.Count == 1 ? nameConstraints[0] : "{" + string.Join(", ", nameConstraints) + "}");
			}

			items.Add(item2);
		}

		return "(Of " + string.Join(", ", items) + ")";
	}

	// the VB constraints of each type parameter named in the C# 'where' clauses
	private static Dictionary<string, List<string>> ParseWhereClauses(string whereClauses)
	{
		Dictionary<string, List<string>> constraints = new Dictionary<string, List<string>>();
		// The clauses are converted to VB form first, so a constraint type such as IComparer<T>
		// reads IComparer(Of T).
		string clauses = GenericArguments.ConvertToVB(whereClauses);
		int where = StringHelper.IndexOfWord(clauses, "where", 0, true);

		while (where > -1)
		{
			// Each clause runs from its "where" to the next one. The search starts after the word,
			// so it does not find the same "where" again.
			int next = StringHelper.IndexOfWord(clauses, "where", where + "where".Length, true);
			string clause = (next > -1 ? clauses.Substring(where, next - where) : clauses.Substring(where)).Substring("where".Length);
			int colon = clause.IndexOf(':');

			if (colon > -1)
			{
				List<string> vbConstraints = new List<string>();

				foreach (string part in StringHelper.Split(clause.Substring(colon + 1), ',', true))
				{
					string constraint = ConvertConstraint(part.Trim());

					if (constraint.Length > 0)
					{
						vbConstraints.Add(constraint);
					}
				}

				// A second clause for the same name replaces the constraints of the first.
				constraints[clause.Substring(0, colon).Trim()] = vbConstraints;
			}

			where = next;
		}

		return constraints;
	}

	private static string ConvertConstraint(string constraint)
	{
		// "class?" becomes Class and "unmanaged" becomes Structure. "notnull" and "default" have
		// no VB form and give "", which ParseWhereClauses leaves out.
		switch (constraint)
		{
			case "class":
			case "class?":
				return VBKeywords.Class;
			case "struct":
			case "unmanaged":
				return VBKeywords.Structure;
			case "new()":
				return VBKeywords.New;
			case "notnull":
			case "default":
				return "";
			default:
				// Any other constraint is a type name.
				return TypeNameConversion.ConvertTypeName(constraint);
		}
	}
}
