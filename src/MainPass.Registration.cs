using System.Collections.Generic;

// steps of the main pass's line loop (Execute) before and around the statement conversions: statements continued over
// several lines, collection expressions, "is not" patterns, and what a converted line declares or names
internal sealed partial class MainPass
{
	/// <summary>
	/// a line that ends in one of these leaves its statement open; "++", "--", "=&gt;" and "::"
	/// also end in one of them, so EndsContinued rules them out before this table is read
	/// </summary>
	private static readonly string[] continuedLineEndings = { ",", "(", "=", "+", "-", "*", "/", "%", "&&", "||", "&", "|", "^", "?", "??", ":", ".", "<<", ">>" };
	/// <summary>
	/// a code line that starts with one of these carries on the statement above; "++", "--" and
	/// comment starts begin with one of them, so StartsContinuing rules them out first
	/// </summary>
	private static readonly string[] continuingLineStarts = { ".", "?.", "&&", "||", "??", "+", "-", "*", "/", "?", ":" };

	// Options.ConversionOptions.JoinContinuedLines: a statement written over several lines (the line ends in an operator
	// or a comma, or the next code line starts with one) is taken as one line; the lines joined are set to "ignore" and
	// lastLine is the last of them
	private static void JoinContinuedLines(ref string line, List<string> lines, int index, ref int lastLine)
	{
		string code = line.TrimEnd();
		// a line with a trailing comment is left as it is, so the comment keeps its place after
		// its own code
		CodeComments.SplitTrailingComment(ref code, out string lineComment);
		if (lineComment.Length > 0)
		{
			return;
		}
		// blank lines, directives and lines starting with an attribute are never joined
		if (code.Trim().Length == 0 || StringHelper.StartsWithAt(code, 0, '#', true) || StringHelper.StartsWithAt(code, 0, '[', true))
		{
			return;
		}

		// joining stops as soon as the joined text ends the statement with ';' or opens or closes
		// a block
		while (!StringHelper.EndsWith(code, ';') && !StringHelper.EndsWith(code, '{') && !StringHelper.EndsWith(code, '}'))
		{
			int next = ExpressionHelper.FindNextCodeLine(lines, lastLine + 1, true);
			if (next == -1)
			{
				return;
			}

			string nextCode = lines[next].TrimEnd('\r').Trim();
			// a directive or a brace line ends the statement; any other line is joined only if the
			// text so far ends open or the next line starts with a continuing operator
			if (nextCode.Length == 0 || nextCode[0] == '#' || nextCode[0] == '{' || nextCode[0] == '}' || (!EndsContinued(code) && !StartsContinuing(nextCode)))
			{
				return;
			}

			CodeComments.SplitTrailingComment(ref nextCode, out string comment);
			if (comment.Length > 0)
			{
				return;
			}

			code = code + " " + nextCode;
			line = code;
			// the joined line stays in the list as "ignore" so the count and the indexes of later
			// lines do not change
			lines[next] = "ignore";
			lastLine = next;
		}
	}

	private static bool EndsContinued(string code)
	{
		// these endings would match "+", "-", "=" and ":" in continuedLineEndings, so they are
		// ruled out first
		if (StringHelper.EndsWith(code, "++") || StringHelper.EndsWith(code, "--") || StringHelper.EndsWith(code, "=>") || StringHelper.EndsWith(code, "::"))
		{
			return false;
		}

		// "case x:" and "default:" are complete; so is a label
		if (StringHelper.EndsWith(code, ':') && (StringHelper.StartsWithAt(code, 0, CSharpKeywords.Case, true, true) || StringHelper.StartsWithAt(code, 0, CSharpKeywords.Default, true, true) || IdentifierHelper.IsIdentifier(code.Trim().TrimEnd(':').Trim())))
		{
			return false;
		}

		foreach (string ending in continuedLineEndings)
		{
			if (StringHelper.EndsWith(code, ending))
			{
				return true;
			}
		}

		return false;
	}

	private static bool StartsContinuing(string code)
	{
		if (StringHelper.StartsWith(code, "++") || StringHelper.StartsWith(code, "--") || StringHelper.StartsWith(code, "//") || StringHelper.StartsWith(code, "/*"))
		{
			return false;
		}

		foreach (string start in continuingLineStarts)
		{
			if (StringHelper.StartsWith(code, start))
			{
				return true;
			}
		}

		return false;
	}

	// a collection expression ("[1, 2, 3]" after "=", "return", "=>", "(" or ",") becomes the VB array literal
	// "{1, 2, 3}"; an attribute at the start of the line and an element access ("a[i]") are not collection expressions
	private static void ConvertTuplesStructureToArray(ref string line)
	{
		int open = -1;
		while ((open = StringHelper.IndexOfCode(line, '[', open + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			string before = line.Substring(0, open).TrimEnd();
			// '[' opens a collection only after an assignment, "=>", '(', ',', '?', ':' or
			// "return"; "==", "!=", "<=" and ">=" end in '=' but are comparisons. In "int[] a =
			// [1, 2]" the first '[' follows "int" and is skipped, the second becomes "{1, 2}"
			bool startsExpression = StringHelper.EndsWith(before, '=') && !StringHelper.EndsWith(before, "==") && !StringHelper.EndsWith(before, "!=") && !StringHelper.EndsWith(before, "<=") && !StringHelper.EndsWith(before, ">=")
				|| StringHelper.EndsWith(before, "=>") || StringHelper.EndsWith(before, '(') || StringHelper.EndsWith(before, ',') || StringHelper.EndsWith(before, '?') || StringHelper.EndsWith(before, ':')
				|| before.Trim() == CSharpKeywords.Return || StringHelper.EndsWith(before, " " + CSharpKeywords.Return);
			// nothing before the '[' means the line starts with an attribute
			if (!startsExpression || before.Trim().Length == 0)
			{
				continue;
			}

			// with no closing bracket on the line, the rest of the line is left unconverted
			int close = BracketHelper.FindClosingBracket(line, open);
			if (close == -1)
			{
				return;
			}

			string elements = line.Substring(open + 1, close - open - 1).Trim();
			if (StringHelper.StartsWith(elements, ".."))
			{
				// a spread element has no VB counterpart
				continue;
			}

			// the search carries on from open + 1, inside the new braces, so a nested collection
			// expression is converted too
			line = line.Substring(0, open) + "{" + elements + "}" + line.Substring(close + 1);
		}
	}

	// "x is not T" patterns: the pattern's "not" is marked "@not" so that no later step takes it for a name; the
	// is-operator conversion (ConvertIsOperator) reads the mark and negates the test
	private static void ConvertDeclarationPatterns(ref string line)
	{
		int isIndex = -1;
		while ((isIndex = StringHelper.IndexOfWord(line, "is", isIndex + 1, true)) > -1)
		{
			int afterIs = isIndex + "is".Length;
			// only a "not" that is a whole word and the next word after "is" is marked; "is
			// nothing" or "is notX" are left alone
			if (StringHelper.StartsWithAt(line, afterIs, "not", true, true))
			{
				int notIndex = StringHelper.IndexOfWord(line, "not", afterIs, true);
				if (notIndex > -1 && line.Substring(afterIs, notIndex - afterIs).Trim().Length == 0)
				{
					// the inserted '@' lies after isIndex, so the next search from isIndex + 1
					// finds the following "is"
					line = line.Insert(notIndex, "@");
				}
			}
		}
	}

	// the type names a converted line uses are gathered while ConversionState.RecordTypeNames is on: each name of a
	// type the code being converted declares
	private static void RegisterIdentifiers(string line)
	{
		if (!ConversionState.RecordTypeNames)
		{
			return;
		}

		int index = 0;
		while (index < line.Length)
		{
			// the inside of a string literal is skipped; a literal without a closing quote ends
			// the scan
			if (line[index] == '"')
			{
				int end = line.IndexOf('"', index + 1);
				index = end == -1 ? line.Length : end + 1;
				continue;
			}

			// nothing after a line comment is registered
			if (StringHelper.StartsWithAt(line, index, CodeComments.LineCommentToken, false, true))
			{
				return;
			}

			// a name starts only where no identifier character comes before it, so a name is never
			// taken from the middle of another
			if (IdentifierHelper.IsIdentifierStart(line[index]) && (index == 0 || !IdentifierHelper.IsIdentifierChar(line[index - 1])))
			{
				string name = IdentifierHelper.GetIdentifierAt(line, index);
				if (name.Length == 0)
				{
					index++;
					continue;
				}

				// a name right after '.' is a member of something else, so it is not registered as
				// a type name
				if (StringHelper.PreviousChar(line, index - 1) != '.' && UserSymbolTracker.Instance.ResolveType(name, 0) != null)
				{
					TypeUsageTracker.Register(name);
				}

				index += name.Length;
				continue;
			}

			index++;
		}
	}

	// a local a statement declares without the local declaration conversion (a tuple-typed local: "Dim t As (...) = ...")
	// is registered with the symbol tracker so later lines know its type; a name VB would take for another is renamed
	private static void RegisterVariable(ref string line, StatementType statementType)
	{
		// only a statement of no other known kind that starts with "Dim " is handled here
		if (statementType != StatementType.Other || !StringHelper.StartsWithAt(line, 0, VBKeywords.Dim + " ", true, true))
		{
			return;
		}

		int nameStart = StringHelper.IndexOfWord(line, VBKeywords.Dim, 0, true) + VBKeywords.Dim.Length;
		string name = IdentifierHelper.GetWordAfter(line, nameStart);
		// a name that is already a local in scope is not tracked again
		if (name.Length == 0 || UserSymbolTracker.Instance.IsLocalInScope(name))
		{
			return;
		}

		int nameIndex = StringHelper.IndexOf(line, name, nameStart);
		int afterName = nameIndex + name.Length;
		string typeName = "";
		if (StringHelper.StartsWithAt(line, afterName, VBKeywords.As + " ", true, true))
		{
			int typeStart = StringHelper.IndexOfWord(line, VBKeywords.As, afterName, true) + VBKeywords.As.Length;
			// the type runs up to " = " or to the end of the line; "Dim t As (Integer, String) =
			// x" gives "(Integer, String)"
			int equals = StringHelper.IndexOfCode(line, " = ", typeStart, true);
			typeName = (equals == -1 ? line.Substring(typeStart) : line.Substring(typeStart, equals - typeStart)).Trim();
		}

		VariableConversionInfo symbol = UserSymbolTracker.Instance.TrackLocal(name, false, typeName, 1, false, "", "", true, "", false, typeName.Length == 0);
		// when the tracker chose another name for the local, that name is written in place of the
		// declared one
		if (symbol != null && symbol.ReplacementName.Length > 0)
		{
			line = StringHelper.ReplaceRange(line, nameIndex, name.Length, symbol.ReplacementName);
		}
	}
}
