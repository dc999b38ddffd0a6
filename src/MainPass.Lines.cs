using System.Collections.Generic;

// statement conversions of the main pass's line loop (Execute): comments, control statement headers, the braces of
// blocks, local declarations, try, null checks, "is", string concatenation and the options applied last
internal sealed partial class MainPass
{
	private static readonly string[] ControlKeywords = { "else if", "if", "while", "foreach", "for", "switch", "lock", "using", "catch", "fixed" };

	// a whole-line comment: "///" becomes "'''", "//" and a one-line "/* */" become "'"
	private static void NormalizeComment(ref string line)
	{
		string code = line.TrimStart();
		string indent = StringHelper.GetIndent(line);

		// "///" is tested before "//", which would also match it.
		if (StringHelper.StartsWith(code, "///"))
		{
			line = indent + "'''" + code.Substring(3);
		}
		else if (StringHelper.StartsWith(code, "//"))
		{
			line = indent + CodeComments.LineCommentToken + code.Substring(2);
		}
		else if (StringHelper.StartsWith(code, "/*") && code.IndexOf("*/") == code.Length - 2)
		{
			line = indent + CodeComments.LineCommentToken + code.Substring(2, code.Length - 4).Trim();
		}
	}

	// "if(", "while(", ... get the one space before the parenthesis that the header conversions look for
	private static void PrepareCondition(ref string line, out bool isControlHeader)
	{
		isControlHeader = false;

		foreach (string keyword in ControlKeywords)
		{
			if (StringHelper.StartsWithAt(line, 0, keyword, true, true))
			{
				// This is the index just past the keyword. For "    if(x)", 4 characters of indent
				// plus 2 give 6, the '(' position.
				int end = line.Length - line.TrimStart().Length + keyword.Length;
				if (StringHelper.NextChar(line, end) == '(')
				{
					isControlHeader = true;
					// "if(x)" becomes "if (x)": exactly one space goes before the parenthesis.
					line = line.Substring(0, end) + " " + line.Substring(end).TrimStart();
				}
				// The first keyword the line starts with ends the search, whether or not a
				// parenthesis follows it.
				return;
			}
		}
	}

	private static bool StartsWithKeywordAndParenthesis(string line, string keyword)
	{
		return StringHelper.StartsWithAt(line, 0, keyword, true, true) && StringHelper.NextChar(line, line.Length - line.TrimStart().Length + keyword.Length) == '(';
	}

	private static bool IsIf(string line)
	{
		return StartsWithKeywordAndParenthesis(line, CSharpKeywords.If);
	}

	private static bool IsElseIf(string line)
	{
		return StartsWithKeywordAndParenthesis(line, CSharpKeywords.ElseIf);
	}

	// "for (...)" opening a for loop (a line "else" alone is a keyword line of its own)
	private static bool IsFor(string line)
	{
		return StartsWithKeywordAndParenthesis(line, CSharpKeywords.For);
	}

	// "while (...)" opening a loop, or "} while (...)" ending a do loop
	private static bool IsWhile(string line, out bool isWhileStart, out bool isDoWhileEnd)
	{
		// Whitespace is removed first, so "} while (" and "}while(" both match "}while(".
		isDoWhileEnd = StringHelper.StartsWith(StringHelper.RemoveWhitespace(line.TrimStart()), "}" + CSharpKeywords.While + "(");
		isWhileStart = !isDoWhileEnd && StartsWithKeywordAndParenthesis(line, CSharpKeywords.While);
		return isWhileStart || isDoWhileEnd;
	}

	private static bool IsForEach(string line, out bool awaitForEach)
	{
		string code = line.TrimStart();
		// "await foreach" sets awaitForEach.
		awaitForEach = StringHelper.StartsWithAt(code, 0, "await", false, true) && StringHelper.StartsWithAt(code, "await".Length, CSharpKeywords.ForEach, true, true);
		return awaitForEach || StringHelper.StartsWithAt(code, 0, CSharpKeywords.ForEach, false, true);
	}

	// a VB closing line made from the C# line ("Loop", "End ..."): nothing left to convert in it ("Loop While ..." still
	// has its condition to convert)
	private static bool IsBlockEnd(string line)
	{
		string code = line.TrimStart();
		// "Loop While" is not an end, since its condition is still to convert.
		return StringHelper.StartsWithAt(code, 0, "End", false, true) || (StringHelper.StartsWithAt(code, 0, "Loop", false, true) && !StringHelper.StartsWithAt(code, 0, VBKeywords.LoopWhile, false, true)) || StringHelper.StartsWithAt(code, 0, "Next", false, true);
	}

	// verbatim identifiers: "@class" keeps its mark where the name is a VB keyword (the final pass writes "[class]"),
	// else it becomes the plain name; the keyword "return" is VB's "Return" already here (the statement conversions
	// that follow look for "Return")
	private static void PrepareLine(ref string line)
	{
		line = StringHelper.ReplaceWord(line, CSharpKeywords.Return, VBKeywords.Return, true, true);
		line = StringHelper.ReplaceWord(line, CSharpKeywords.This, VBKeywords.Me, true, true);
		int index = -1;
		while ((index = StringHelper.IndexOfCode(line, '@', index + 1)) > -1)
		{
			int end = index + 1;
			while (end < line.Length && IdentifierHelper.IsIdentifierChar(line[end]))
			{
				end++;
			}

			// An '@' followed by no identifier character is skipped.
			if (end == index + 1)
			{
				continue;
			}

			string name = line.Substring(index + 1, end - index - 1);
			if (!LanguageKeywords.IsVbKeywordIgnoreCase(name))
			{
				line = StringHelper.ReplaceRange(line, index, end - index, name);
			}
		}
	}

	// an interface member marked "abstract": a static abstract member has no VB equivalent (commented out), else
	// the modifier is dropped (interface members are abstract in VB)
	private static void ConvertAbstract(ref string line, out bool isAbstract)
	{
		isAbstract = false;
		int index = StringHelper.IndexOfWord(line, CSharpKeywords.Abstract, 0, true);
		if (index == -1)
		{
			return;
		}

		if (StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1)
		{
			Notes.Add(ControlFlags.NoEquivalentToInterfaceStaticMethods);
			line = CodeComments.CommentOut(line);
			isAbstract = true;
			return;
		}

		// Removing the keyword leaves a double space that is collapsed. "public abstract void
		// M();" becomes "public void M();".
		line = StringHelper.ReplaceRange(line, index, CSharpKeywords.Abstract.Length, "").Replace("  ", " ");
	}

	// checked(...) and unchecked(...) expressions: VB has no such operators, the expression stays; an unchecked one
	// is converted as an unchecked range
	private static void ConvertChecked(ref string line, out bool inUncheckedRange)
	{
		inUncheckedRange = false;

		foreach (string keyword in new[] { "unchecked", "checked" })
		{
			int index = -1;
			while ((index = StringHelper.IndexOfWord(line, keyword, index + 1, true)) > -1)
			{
				int open = StringHelper.IndexOfCode(line, '(', index);
				// The keyword must be followed directly by '(', with only whitespace between. Any
				// other use of the word is skipped.
				if (open == -1 || line.Substring(index + keyword.Length, open - index - keyword.Length).Trim().Length > 0)
				{
					continue;
				}

				int close = BracketHelper.FindClosingBracket(line, open);
				if (close == -1)
				{
					continue;
				}

				// "checked(a + b)" becomes "(a + b)".
				line = StringHelper.ReplaceRange(line, index, close + 1 - index, "(" + BracketHelper.GetContents(line, open, close) + ")");
				if (keyword == "unchecked")
				{
					inUncheckedRange = true;
				}
				else
				{
					Notes.Add(ControlFlags.CheckedBlock);
				}
			}
		}
	}

	// the null-forgiving operator ("name!.Member", "name!") has no VB equivalent: it is dropped; a nullable type in a
	// declaration ("Integer? n = ...") becomes Nullable(Of T), which the final pass writes as "n? As T"
	private static void ConvertNullables(ref string line)
	{
		int index = -1;
		while ((index = StringHelper.IndexOfCode(line, '?', index + 1)) > -1)
		{
			string typeName = index > 0 && IdentifierHelper.IsIdentifierChar(line[index - 1]) ? IdentifierHelper.GetQualifiedWordBefore(line, index - 1) : "";
			string declared = index + 1 < line.Length && line[index + 1] == ' ' ? IdentifierHelper.GetWordAfter(line, index + 1) : "";
			string after = declared.Length > 0 ? line.Substring(line.IndexOf(declared, index + 1) + declared.Length).TrimStart() : "";
			// Only "T? name" followed by nothing, '=', ',', ';' or ')' is a declaration. In a
			// conditional "a ? b : c" the word after b is ':', so it is left alone.
			if (typeName.Length > 0 && declared.Length > 0 && declared.IndexOf('.') == -1
				&& (after.Length == 0 || after[0] == '=' || after[0] == ',' || after[0] == ';' || after[0] == ')'))
			{
				int typeStart = index - typeName.Length;
				typeName = TypeNameConversion.ConvertTypeName(typeName);
				// String and Object are reference types and take no Nullable wrapper.
				string replacement = typeName == "String" || typeName == "Object" ? typeName : "Nullable(Of " + typeName + ")";
				line = StringHelper.ReplaceRange(line, typeStart, index + 1 - typeStart, replacement);
				// The search resumes after the replacement. For "Integer? n" at index 0,
				// "Nullable(Of Integer)" has 20 characters, so index becomes 19.
				index = typeStart + replacement.Length - 1;
			}
		}

		index = -1;
		while ((index = StringHelper.IndexOfCode(line, '!', index + 1)) > -1)
		{
			char previous = index > 0 ? line[index - 1] : ' ';
			char next = index + 1 < line.Length ? line[index + 1] : ' ';
			// The '!' must follow an identifier, ')' or ']'. This leaves a prefix "!x" in place,
			// and a following '=' leaves "!=" in place.
			if ((IdentifierHelper.IsIdentifierChar(previous) || previous == ')' || previous == ']') && next != '=')
			{
				line = line.Remove(index, 1);
				// One character was removed, so the next search starts at the old index.
				index--;
			}
		}
	}

	// the number of case labels of the switch whose header is at lineIndex (its own labels, not nested switches')
	private static void CountCases(List<string> lines, int lineIndex, ref int caseCount)
	{
		int end = BlockBraces.FindBlockEnd(lines, lineIndex);
		// Depth 1 is the switch's own braces. Labels of a nested switch are at depth 2 or more.
		// This relies on each brace standing on a line of its own.
		int depth = 0;
		caseCount = 0;

		for (int i = lineIndex + 1; i < end; i++)
		{
			string code = lines[i].Trim();
			if (code == "{")
			{
				depth++;
			}
			else if (code == "}")
			{
				depth--;
			}
			else if (depth == 1 && (StringHelper.StartsWithAt(code, 0, CSharpKeywords.Case, false, true) || StringHelper.RemoveWhitespace(code) == CSharpKeywords.Default + ":"))
			{
				caseCount++;
			}
		}
	}

	// a using declaration ("using var x = ...;") becomes a using statement whose block runs to the end of the
	// enclosing block
	private static void ConvertUsingDeclaration(ref string line, List<string> lines, int lineIndex)
	{
		string code = line.TrimStart();
		int start = CSharpKeywords.Using.Length;
		// "using (" is already the statement form; a line without '=' is left unchanged.
		if (StringHelper.NextChar(code, start) == '(' || code.IndexOf('=') == -1)
		{
			return;
		}

		string indent = StringHelper.GetIndent(line);
		// "using var x = F();" becomes "using (var x = F())".
		line = indent + CSharpKeywords.Using + " (" + code.Substring(start).Trim().TrimEnd(';', ' ') + ")";

		int depth = 0;
		int i = lineIndex + 1;
		// The first '}' at depth 0 closes the enclosing block.
		for (; i < lines.Count; i++)
		{
			string next = lines[i].Trim();
			if (next == "{")
			{
				depth++;
			}
			else if (next == "}")
			{
				if (depth == 0)
				{
					break;
				}
				depth--;
			}
		}

		// The closing brace is inserted first, at the higher index, so that i still points at the
		// right line; inserting the opening brace first would shift it by one. If no enclosing '}'
		// is found, i equals lines.Count and the brace is appended at the end.
		lines.Insert(i, indent + "}");
		lines.Insert(lineIndex + 1, indent + "{");
	}

	// the body of a block header is a block in braces: the '{' on the line after the header moves the header's block
	// (pushed just after) to wait for its '}'; a body without braces (a statement, or a header with its own block) is
	// put in braces here
	private static void RemoveOpeningBrace(List<string> lines, int lineIndex)
	{
		int next = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);
		if (next == -1 || lines[next].Trim() == "{" || lines[next].Trim() == "}")
		{
			return;
		}

		int end = BlockBraces.FindBlockEnd(lines, next);
		if (end == -1)
		{
			end = next;
		}

		string indent = StringHelper.GetIndent(lines[lineIndex]);
		// Inserted before the opening brace for the same reason: end is never less than next, so
		// inserting at next first would move the body's last line. When FindBlockEnd gives -1, the
		// body is the single line at next.
		lines.Insert(end + 1, indent + "}");
		lines.Insert(next, indent + "{");
	}

	// the block following the line (already commented out) is commented out too
	private static void CommentOutFollowingBlock(List<string> lines, int lineIndex)
	{
		int end = BlockBraces.FindBlockEnd(lines, lineIndex);
		for (int i = lineIndex + 1; i <= end; i++)
		{
			lines[i] = CodeComments.CommentOut(lines[i]);
		}
	}

	// whether the statement declares locals ("T name", "T name = value", "var name = ..."); isTupleDeclaration
	// where the declared type is a tuple ("(int, string) pair = ...")
	private static bool IsLocalDeclaration(string line, out bool isTupleDeclaration)
	{
		isTupleDeclaration = false;
		string code = line.Trim().TrimEnd(';').TrimEnd();
		if (DeclarationAnalyzer.IsControlStatement(code))
		{
			return false;
		}

		foreach (string modifier in new[] { CSharpKeywords.Const + " ", "ref ", "readonly " })
		{
			if (StringHelper.StartsWithAt(code, 0, modifier, false, true))
			{
				code = code.Substring(modifier.Length).TrimStart();
			}
		}

		int end;
		if (StringHelper.StartsWith(code, '('))
		{
			end = BracketHelper.FindClosingBracket(code, 0);
			// A tuple type needs a space inside its parentheses ("(int, string)"); "(a)" has none
			// and is not read as a declaration.
			if (end == -1 || code.Substring(1, end - 1).IndexOf(' ') == -1)
			{
				return false;
			}
			isTupleDeclaration = true;
			end++;
		}
		else
		{
			end = 0;
			while (end < code.Length && (IdentifierHelper.IsIdentifierChar(code[end]) || code[end] == '.'))
			{
				end++;
			}
			string typeName = code.Substring(0, end);
			// Keywords are rejected unless they name a predefined type. "Return" is rejected
			// because PrepareLine has already written the VB keyword.
			if (typeName.Length == 0 || LanguageKeywords.IsCSharpKeyword(typeName) && !IsPredefinedTypeName(typeName) || typeName == VBKeywords.Return)
			{
				return false;
			}
			// the type arguments, in VB form already where the type names were converted ("List(Of Integer) list")
			if (end < code.Length && (code[end] == '<' || StringHelper.StartsWithAt(code, end, "(Of ", false, true)))
			{
				end = BracketHelper.FindClosingBracket(code, end);
				if (end == -1)
				{
					return false;
				}
				end++;
			}
		}

		// Array and nullable suffixes belong to the type. A space counts only inside an open '[',
		// so "int[ , ] a" keeps "int[ , ]" as the type and stops at the space before "a".
		while (end < code.Length && (code[end] == '?' || code[end] == '[' || code[end] == ']' || code[end] == ',' || code[end] == ' ' && code.LastIndexOf('[', end) > code.LastIndexOf(']', end)))
		{
			end++;
		}

		string rest = code.Substring(end);
		// The type must be followed by whitespace and then a name. For "x = 5", the type "x"
		// leaves " = 5" with no name, and "a.b();" leaves "()": neither is a declaration.
		if (rest.Length == 0 || !char.IsWhiteSpace(rest[0]))
		{
			isTupleDeclaration = false;
			return false;
		}

		string name = IdentifierHelper.GetIdentifierAt(rest, 0);
		string after = rest.TrimStart().Substring(name.Length).TrimStart();
		// "=" starts an initializer, but "==" is a comparison and does not.
		bool declares = name.Length > 0 && !LanguageKeywords.IsCSharpKeyword(name) && (after.Length == 0 || after[0] == ',' || after[0] == '=' && !StringHelper.StartsWith(after, "=="));
		if (!declares)
		{
			isTupleDeclaration = false;
		}
		return declares;
	}

	private static bool IsPredefinedTypeName(string name)
	{
		switch (name)
		{
			case "bool": case "byte": case "sbyte": case "char": case "decimal": case "double": case "float": case "int": case "uint":
			case "long": case "ulong": case "short": case "ushort": case "object": case "string": case "var": case "dynamic":
				return true;
			default:
				return false;
		}
	}

	// "try" becomes "Try" and opens a Try block; an empty try block with only catch clauses does nothing and is
	// dropped with them (tryHandled)
	private static void ConvertTry(ref string line, MainPass converter, List<string> lines, int lineIndex, out bool tryHandled)
	{
		tryHandled = false;
		int bodyEnd = BlockBraces.FindBlockEnd(lines, lineIndex);
		int bodyStart = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);

		// The try body is empty: the first code line after its opening line is its end.
		if (bodyEnd > -1 && ExpressionHelper.FindNextCodeLine(lines, bodyStart + 1, true) == bodyEnd)
		{
			int clauseEnd = bodyEnd;
			int next = ExpressionHelper.FindNextCodeLine(lines, clauseEnd + 1, true);
			bool onlyCatches = next > -1 && StringHelper.StartsWithAt(lines[next], 0, CSharpKeywords.Catch, true, true);
			while (next > -1 && StringHelper.StartsWithAt(lines[next], 0, CSharpKeywords.Catch, true, true))
			{
				clauseEnd = BlockBraces.FindBlockEnd(lines, next);
				next = clauseEnd == -1 ? -1 : ExpressionHelper.FindNextCodeLine(lines, clauseEnd + 1, true);
			}

			// A finally clause keeps the try, since its block still runs. Only an empty try
			// followed by catch clauses alone is dropped.
			if (onlyCatches && clauseEnd > -1 && (next == -1 || !StringHelper.StartsWithAt(lines[next], 0, CSharpKeywords.Finally, true, true)))
			{
				for (int i = lineIndex + 1; i <= clauseEnd; i++)
				{
					// The try's body and every catch clause up to clauseEnd are overwritten with
					// the line "ignore".
					lines[i] = "ignore";
				}
				tryHandled = true;
				return;
			}
		}

		line = StringHelper.Replace(line, CSharpKeywords.Try, VBKeywords.Try, false, true);
		RemoveOpeningBrace(lines, lineIndex);
		// Pushed after RemoveOpeningBrace so that the '{' now on the next line is paired with this
		// block.
		converter.BlockStack.Push(new OpenBlock(BlockType.TryBlock, StringHelper.GetIndent(line), null));
	}

	// the arguments of object creations VB writes otherwise: a delegate created from a method name gets AddressOf,
	// a ResourceManager of the C# project's resources those of My.Resources
	private static void ConvertObjectCreationArguments(ref string line)
	{
		AddAddressOfToDelegateCreations(ref line);
		ConvertResourceManagerCreation(ref line);
	}

	// "a ??= b" becomes "a = a ?? b" (the "??" is converted with the others)
	private static void ConvertNullCoalescingAssignment(ref string line)
	{
		int index = StringHelper.IndexOfCode(line, "??=");
		if (index == -1)
		{
			return;
		}

		string target = line.Substring(0, index).Trim();
		// "x ??= y;" becomes "x = x ?? y;".
		line = StringHelper.GetIndent(line) + target + " = " + target + " ?? " + line.Substring(index + 3).Trim();
	}

	// the "And" and "Or" of conditions become "AndAlso" and "OrElse" (option UseShortCircuitOperators): C#'s "&" and
	// "|" applied to comparisons evaluate both sides, which the conditions here do not depend on
	private static void UseShortCircuitOperators(ref string line)
	{
		string code = line.TrimStart();
		// Only lines starting If, ElseIf, Do While or Loop While are changed.
		if (!(StringHelper.StartsWithAt(code, 0, VBKeywords.If + " ", false, true) || StringHelper.StartsWithAt(code, 0, VBKeywords.ElseIf + " ", false, true) ||
			StringHelper.StartsWithAt(code, 0, VBKeywords.DoWhile + " ", false, true) || StringHelper.StartsWithAt(code, 0, "Loop While ", false, true)))
		{
			return;
		}

		line = StringHelper.ReplaceWord(line, "And", VBKeywords.AndAlso, true, true);
		line = StringHelper.ReplaceWord(line, "Or", VBKeywords.OrElse, true, true);
	}

	// names qualified by the namespace or type the line is in, or one enclosing it, lose the qualifier: VB finds
	// them in the enclosing scopes (option SimplifyNames)
	private static void SimplifyNames(ref string line)
	{
		foreach (string scope in TypeScope.Instance.EnclosingNamespaces)
		{
			int index = -1;
			while ((index = StringHelper.IndexOfWord(line, scope + ".", index + 1, true)) > -1)
			{
				// "A.B.C x", with "A.B" as an enclosing scope, becomes "C x".
				line = line.Remove(index, scope.Length + 1);
			}
		}
	}
	// the C# operators that VB writes otherwise, for a statement: sizeof(T) and a call on an awaited result; a
	// statement "throw e" becomes "Throw e"
	private static void ConvertStatementExpressions(ref string line)
	{
		ConvertSizeOf(ref line);
		AddCallBeforeAwaitedResult(ref line);
		if (StringHelper.StartsWithAt(line, 0, CSharpKeywords.Throw, true, true))
		{
			line = StringHelper.Replace(line, CSharpKeywords.Throw, VBKeywords.Throw, false, true);
		}
	}

	// "ref", "out" and "in" before arguments are dropped (VB passes ByRef where the parameter is ByRef); in a
	// declaration also the "ref" of a ref local's initializer ("= ref x")
	private static void ConvertArgumentModifiers(ref string line, bool isDeclaration)
	{
		foreach (string modifier in new[] { "ref ", "out ", "in " })
		{
			int index = -1;
			while ((index = StringHelper.IndexOfWord(line, modifier, index + 1, true)) > -1)
			{
				string before = line.Substring(0, index).TrimEnd();
				char previous = before.Length > 0 ? before[before.Length - 1] : ' ';
				string argument = ExpressionHelper.GetFollowingExpression(line, index + modifier.Length - 1, ExpressionOptions.None).Trim();
				// When a word follows the argument ("out int x"), the argument declares a variable
				// and the modifier stays. "F(out x)" becomes "F(x)".
				bool declaresVariable = IdentifierHelper.GetWordAfter(line, line.IndexOf(argument, index + modifier.Length, System.StringComparison.Ordinal) + argument.Length).Length > 0;
				// Only a modifier after '(' or ',' is an argument's. In a declaration, one after
				// '=' is also dropped.
				if ((previous == '(' || previous == ',' || isDeclaration && previous == '=') && !declaresVariable)
				{
					line = line.Remove(index, modifier.Length);
				}
			}
		}
	}

	// the .NET string members written as VB's string functions (Trim, UCase, CStr, Len, ...) where the option to
	// keep the framework members is off
	private static void ConvertToVBFunctions(ref string line)
	{
		if (Options.ConversionOptions.UseBaseFrameworkConversions)
		{
			return;
		}

		UseTrimFunctions(ref line);
		UseCaseFunctions(ref line);
		UseCStrForToString(ref line);
		UseLenForLength(ref line);
	}
	// "event T A, B;" declares several events: VB declares one in each Event statement, the others go on lines of
	// their own after this one (each converted in its turn)
	internal static void SplitEventDeclarators(ref string line, List<string> lines, int lineIndex)
	{
		string code = line.TrimEnd().TrimEnd(';').TrimEnd();
		// Events with an initializer are not split.
		if (StringHelper.IndexOfCode(code, '=', 0) > -1)
		{
			return;
		}

		string[] parts = StringHelper.Split(code, ',', false);
		// This is 0 when the first part has no space, and so no type before the name.
		int nameStart = parts[0].TrimEnd().LastIndexOf(' ') + 1;
		if (parts.Length < 2 || nameStart == 0 || !IdentifierHelper.IsIdentifier(parts[0].Substring(nameStart).Trim()))
		{
			return;
		}

		for (int i = 1; i < parts.Length; i++)
		{
			if (!IdentifierHelper.IsIdentifier(parts[i].Trim()))
			{
				return;
			}
		}

		// The prefix keeps the line's indent and the text before the first name, such as "event
		// EventHandler ".
		string prefix = parts[0].Substring(0, nameStart);
		line = parts[0].TrimEnd() + ";";
		// Inserting in reverse at the same index keeps the original order. "event E A, B, C;"
		// yields lines for A, B and C in that order.
		for (int i = parts.Length - 1; i > 0; i--)
		{
			lines.Insert(lineIndex + 1, prefix + parts[i].Trim() + ";");
		}
	}
}
