using System.Collections.Generic;
using System.Text;

// the first pass: C# text laid out as the later passes read it, one statement a line, each block brace on a line of its
// own, line comments carrying the target's comment token, "#region" as "#Region"; the file counts as one converted code file
internal static class FirstPass
{
	public static string Convert(string code, out int classCount, bool isSnippet, bool querySubstituted, string fileName, bool isNested)
	{
		classCount = 1;
		if (!isNested)
		{
			// A nested conversion keeps the snippet flag its outer call set.
			MainPass.IsSnippet = isSnippet;
		}
		List<string> lines = new List<string>();
		StringBuilder current = new StringBuilder();
		int depth = 0;
		int parenthesisDepth = 0;
		int inlineBraceDepth = 0;
		int i = 0;
		while (i < code.Length)
		{
			if (App.IsCancelled)
			{
				// Cancelling returns an empty result, not the lines made so far.
				return "";
			}

			char c = code[i];
			// Literals are copied whole, so braces, semicolons and comment marks inside them never
			// split a line; an unterminated literal runs to the end of the code.
			if (c == '"' || c == '\'' || (c == '@' && i + 1 < code.Length && code[i + 1] == '"'))
			{
				int end = c == '@' ? SkipVerbatimString(code, i + 1) : StringHelper.SkipStringLiteral(code, i);
				if (end == -1)
				{
					end = code.Length - 1;
				}
				if (c == '@')
				{
					// The "@\"" prefix and the closing quote are left out: for @"a" at i = 0, end
					// is 3 and "a" is kept.
					current.Append(MarkVerbatimString(code.Substring(i + 2, end - i - 2)));
				}
				else
				{
					current.Append(code, i, end + 1 - i);
				}
				i = end + 1;
				continue;
			}

			if (c == '/' && i + 1 < code.Length && (code[i + 1] == '/' || code[i + 1] == '*'))
			{
				// If code before the comment on its source line was already flushed, the first
				// comment line joins the last output line. If a statement is still being
				// collected, the comment ends that statement's line.
				bool trailing = current.ToString().Trim().Length > 0 || EndsOnSameLine(code, i);
				int end = code[i + 1] == '/' ? code.IndexOf('\n', i) : code.IndexOf("*/", i + 2);
				end = end == -1 ? code.Length : end;
				// a documentation comment keeps its "///": the main pass makes it VB's "'''"
				int markLength = string.CompareOrdinal(code, i, "///", 0, 3) == 0 && (i + 3 == code.Length || code[i + 3] != '/') ? 3 : 2;
				string text = code.Substring(i + markLength, end - i - markLength).TrimEnd('\r');
				i = code[i + 1] == '*' ? System.Math.Min(end + 2, code.Length) : end;
				foreach (string commentLine in StringHelper.SplitLines(text))
				{
					string comment = (markLength == 3 ? "///" : CodeComments.LineCommentToken) + commentLine.TrimEnd();
					// Only the first line of a comment can trail; the others each take a line of
					// their own.
					if (trailing && current.ToString().Trim().Length == 0 && lines.Count > 0)
					{
						lines[lines.Count - 1] += " " + comment;
					}
					else
					{
						current.Append(current.Length > 0 ? " " + comment : comment);
						Flush(lines, current, depth);
					}
					trailing = false;
				}
				continue;
			}

			if (c == '#' && current.ToString().Trim().Length == 0)
			{
				int end = code.IndexOf('\n', i);
				end = end == -1 ? code.Length : end;
				current.Append(ConvertRegion(code.Substring(i, end - i).TrimEnd('\r', ' ')));
				Flush(lines, current, depth);
				i = end;
				continue;
			}

			if (c == '\n')
			{
				// Only a source line of nothing but whitespace gives an empty output line; any
				// other line break inside a statement becomes a space, joining a statement written
				// over several lines.
				if (current.ToString().Trim().Length == 0 && IsBlankLine(code, i))
				{
					lines.Add("");
				}
				else if (current.Length > 0)
				{
					current.Append(' ');
				}
				i++;
				continue;
			}

			// Brackets count with parentheses, so the ';' of "for (;;)" and braces inside
			// arguments or indexers stay on the line.
			if (c == '(' || c == '[')
			{
				parenthesisDepth++;
			}
			else if (c == ')' || c == ']')
			{
				parenthesisDepth--;
			}

			if (c == '{' && (parenthesisDepth > 0 || inlineBraceDepth > 0 || IsInitializerBrace(current.ToString()) || IsAccessorList(code, i)))
			{
				inlineBraceDepth++;
				current.Append(c);
			}
			else if (c == '}' && inlineBraceDepth > 0)
			{
				inlineBraceDepth--;
				current.Append(c);
				// an automatic property ("{ get; set; }") stays on its line, which ends there unless an initializer follows
				if (inlineBraceDepth == 0 && parenthesisDepth == 0 && NextCodeChar(code, i + 1) != '=' && IsAccessorList(code, code.LastIndexOf('{', i)))
				{
					Flush(lines, current, depth);
				}
			}
			else if (c == '{' || c == '}')
			{
				// The text before a block brace is written first. A "}" lowers the depth before it
				// is written and a "{" raises it after, so "if (a) {" at depth 1 gives "if (a)"
				// and "{" at depth 1, with the body at depth 2.
				Flush(lines, current, depth);
				depth += c == '{' ? 0 : -1;
				current.Append(c);
				Flush(lines, current, depth);
				depth += c == '{' ? 1 : 0;
			}
			else if (c == ';' && parenthesisDepth == 0 && inlineBraceDepth == 0)
			{
				current.Append(c);
				Flush(lines, current, depth);
			}
			else if (c == ':' && parenthesisDepth == 0 && inlineBraceDepth == 0 && IsCaseLabel(current.ToString(), code, i))
			{
				// a case label ("case 1:", "default:") stands on a line of its own
				current.Append(c);
				Flush(lines, current, depth);
			}
			else if (IdentifierHelper.IsIdentifierStart(c) && (i == 0 || !IdentifierHelper.IsIdentifierChar(code[i - 1]) && code[i - 1] != '@' && code[i - 1] != '.'))
			{
				// a name that is a VB keyword ("Next", "end", "loop") gets the verbatim mark: the final pass writes it "[Next]";
				// a C# keyword stays, and so do a VB type keyword naming its .NET type ("String.Empty") and a function-style
				// keyword the main pass reads as a call ("GetType()")
				string word = IdentifierHelper.GetIdentifierAt(code, i);
				bool isVBKeyword = LanguageKeywords.IsVbKeywordIgnoreCase(word) && !LanguageKeywords.IsCSharpKeyword(word) && !LanguageKeywords.IsCSharpContextualKeyword(word) && !LanguageKeywords.IsFunctionStyleKeyword(word) && TypeNameHelper.GetDataTypeFromDotNetName("System." + word) == DataType.None;
				current.Append(isVBKeyword ? "@" + word : word);
				// The whole name is consumed, so its later characters are not taken as word
				// starts.
				i += word.Length;
				continue;
			}
			else if (c != '\r')
			{
				current.Append(c);
			}
			i++;
		}
		Flush(lines, current, depth);
		IndentCaseBodies(lines);

		if (ConversionLog.Enabled)
		{
			foreach (string line in lines)
			{
				ConversionLog.WriteLine(line, "FirstPass.Convert", fileName, isNested);
			}
		}
		return string.Join("\r\n", lines);
	}

	private static void Flush(List<string> lines, StringBuilder current, int depth)
	{
		string text = StringHelper.NormalizeLine(current.ToString().Trim());
		current.Clear();
		// A ';' alone after a line holding only "}" is dropped, as when "};" ends a block.
		if (text.Length == 0 || (text == ";" && lines.Count > 0 && lines[lines.Count - 1].Trim() == "}"))
		{
			return;
		}

		// a control statement and its body statement ("if (a) x = 1;", "else x = 2;") go on lines of their own, the
		// body in braces
		int bodyStart = EmbeddedStatementStart(text);
		// "if (a) x = 1;" becomes "if (a)", "{", "x = 1;" one level deeper, then "}"; the
		// recursive call splits a body that is itself a control statement the same way.
		if (bodyStart > 0)
		{
			// A depth driven below zero by an unmatched '}' is written with no indent.
			string indent = StringHelper.Repeat(System.Math.Max(depth, 0), Indentation.Unit);
			lines.Add(indent + text.Substring(0, bodyStart).TrimEnd());
			lines.Add(indent + "{");
			current.Append(text.Substring(bodyStart).TrimStart());
			Flush(lines, current, depth + 1);
			lines.Add(indent + "}");
			return;
		}

		// an expression-bodied member ("int Total => n;", "void Log(string s) => Write(s);", "get => n;") gets its block
		// body: the property's get accessor or the method's statement, "return" before a value
		int arrow = StringHelper.IndexOfCode(text, "=>", 0, true);
		if (arrow > 0 && StringHelper.EndsWith(text, ';') && BracketHelper.GetNestingDepth(text, arrow) == 0 && IsExpressionBodiedMember(text.Substring(0, arrow).Trim(), out bool isProperty, out bool returnsValue))
		{
			string indent = StringHelper.Repeat(System.Math.Max(depth, 0), Indentation.Unit);
			string body = text.Substring(arrow + 2).Trim();
			// A throw expression stands as a statement, never after "return".
			if (StringHelper.StartsWithAt(body, 0, "throw ", false, true))
			{
				returnsValue = false;
			}
			lines.Add(indent + text.Substring(0, arrow).Trim());
			lines.Add(indent + "{");
			int bodyDepth = depth + 1;
			if (isProperty)
			{
				lines.Add(indent + Indentation.Unit + "get");
				lines.Add(indent + Indentation.Unit + "{");
				bodyDepth++;
			}
			current.Append((returnsValue ? "return " : "") + body);
			Flush(lines, current, bodyDepth);
			if (isProperty)
			{
				lines.Add(indent + Indentation.Unit + "}");
			}
			lines.Add(indent + "}");
			return;
		}

		lines.Add(StringHelper.Repeat(System.Math.Max(depth, 0), Indentation.Unit) + text);
	}

	// the statements under a case label stand one level deeper than the label
	private static void IndentCaseBodies(List<string> lines)
	{
		List<int> labelIndents = new List<int>();
		for (int i = 0; i < lines.Count; i++)
		{
			string code = lines[i].Trim();
			if (code.Length == 0)
			{
				continue;
			}

			int indent = StringHelper.GetIndent(lines[i]).Length;
			bool isLabel = StringHelper.EndsWith(code, ':') && (StringHelper.StartsWithAt(code, 0, "case", false, true) || StringHelper.RemoveWhitespace(code) == "default:");
			// A label's scope closes at a line indented less than it, or at a further label or a
			// "}" at its own indent. Each label still open adds one unit, so a body line at the
			// label's indent of 8 moves to 8 plus one unit.
			while (labelIndents.Count > 0 && (labelIndents[labelIndents.Count - 1] > indent || labelIndents[labelIndents.Count - 1] == indent && (isLabel || code == "}")))
			{
				labelIndents.RemoveAt(labelIndents.Count - 1);
			}

			if (labelIndents.Count > 0)
			{
				lines[i] = StringHelper.Repeat(labelIndents.Count, Indentation.Unit) + lines[i];
			}

			if (isLabel)
			{
				labelIndents.Add(indent);
			}
		}
	}

	// the ':' at colonIndex ends the case label written before it in the switch ("case 1", "default"), not a "::" or
	// the ':' of a conditional expression in the label
	private static bool IsCaseLabel(string textBefore, string code, int colonIndex)
	{
		string text = textBefore.Trim();
		if ((colonIndex + 1 < code.Length && code[colonIndex + 1] == ':') || (colonIndex > 0 && code[colonIndex - 1] == ':'))
		{
			return false;
		}

		if (text == "default")
		{
			return true;
		}

		return StringHelper.StartsWithAt(text, 0, "case", false, true) && text.Length > "case".Length && StringHelper.IndexOfCode(text, '?', 0) == -1;
	}

	// where the body statement of a control statement written on its line starts, or -1
	private static int EmbeddedStatementStart(string text)
	{
		if (!StringHelper.EndsWith(text, ';'))
		{
			return -1;
		}

		if (StringHelper.StartsWithAt(text, 0, "else", false, true) && !StringHelper.StartsWithAt(text, "else".Length, "if", true, true))
		{
			return text.Substring("else".Length).Trim().Length > 0 ? "else".Length : -1;
		}

		foreach (string keyword in new[] { "else if", "if", "while", "foreach", "for", "lock", "using", "fixed" })
		{
			int open = keyword.Length;
			if (StringHelper.StartsWithAt(text, 0, keyword, false, true) && StringHelper.StartsWithAt(text, open, '(', true))
			{
				int close = BracketHelper.FindClosingBracket(text, text.IndexOf('(', open));
				// A body of only ';' ("while (x);") leaves the statement on one line.
				if (close > -1 && text.Substring(close + 1).Trim().TrimEnd(';').Trim().Length > 0)
				{
					return close + 1;
				}
				return -1;
			}
		}

		return -1;
	}

	// head, the text before "=>", declares a member or accessor, not a lambda, an assignment or a switch arm: a property
	// or indexer ("public int Total", "int this[int i]"), a method, constructor or operator ("void Log(string s)") or an
	// accessor ("get", "private set"); whether it is a property (a get accessor is written) and whether the body returns
	private static bool IsExpressionBodiedMember(string head, out bool isProperty, out bool returnsValue)
	{
		isProperty = false;
		returnsValue = false;
		// An '=' outside brackets in the head marks an assignment or an initializer, not a member.
		for (int index = head.IndexOf('='); index > -1; index = head.IndexOf('=', index + 1))
		{
			if (BracketHelper.GetNestingDepth(head, index) == 0)
			{
				return false;
			}
		}

		string[] modifiers = { "public", "private", "protected", "internal", "static", "virtual", "override", "abstract", "sealed", "new", "unsafe", "extern", "partial", "readonly", "async" };
		int parameters = StringHelper.EndsWith(head, ')') ? BracketHelper.FindOpeningBracket(head, head.Length - 1) : -1;
		string signature = parameters > -1 ? head.Substring(0, parameters).TrimEnd() : head;
		// A constraint can end the head in ')' ("T Make<T>(int n) where T : new()"); the parameter
		// list is then the last '(' before "where", not the one of "new()".
		int whereIndex = StringHelper.IndexOfWord(head, "where", 0, true);
		if (whereIndex > 0 && BracketHelper.GetNestingDepth(head, whereIndex) == 0)
		{
			int open = head.LastIndexOf('(', whereIndex);
			signature = open > -1 ? head.Substring(0, open).TrimEnd() : "";
			parameters = open;
		}

		List<string> words = new List<string>(StringHelper.Split(signature, ' ', true));
		// A head starting with one of these words is a statement or switch arm, whose "=>" is not
		// a member body.
		if (words.Count == 0 || words[0] == "return" || words[0] == "yield" || words[0] == "await" || words[0] == "case" || words[0] == "else")
		{
			return false;
		}

		string last = words[words.Count - 1];
		// Here only the last word is not a modifier. A bare name with parameters and no modifier
		// is not taken as a constructor.
		if (words.TrueForAll(word => word == last || System.Array.IndexOf(modifiers, word) > -1))
		{
			// an accessor, or a constructor ("public Counter(int start)")
			if (last == "get" || last == "set" || last == "init" || last == "add" || last == "remove")
			{
				returnsValue = last == "get";
				return parameters == -1;
			}
			return parameters > -1 && words.Count > 1 && IdentifierHelper.IsIdentifier(last);
		}

		if (parameters == -1)
		{
			// a property or indexer: its type and name
			isProperty = IdentifierHelper.IsIdentifier(last) || (StringHelper.EndsWith(last, ']') && StringHelper.IndexOfWord(signature, "this", 0, true) > -1);
			returnsValue = true;
			return isProperty;
		}

		// words has at least two entries here, since a single word is handled above; an "async
		// Task" method, like a void one, gets no "return".
		returnsValue = StringHelper.IndexOfWord(signature, "void", 0, true) == -1 && !(words.Contains("async") && words[words.Count - 2] == "Task");
		return true;
	}

	// a brace opening an array, collection or object initializer or an anonymous type, not a block
	private static bool IsInitializerBrace(string textBefore)
	{
		string text = textBefore.TrimEnd();
		if (text.Length == 0)
		{
			return false;
		}

		char last = text[text.Length - 1];
		if (last == '=' || last == ',' || last == '(' || last == '[' || last == '?' || StringHelper.EndsWith(text, "=>"))
		{
			return true;
		}

		if (last == ')')
		{
			int open = BracketHelper.FindOpeningBracket(text, text.Length - 1);
			string before = open > 0 ? text.Substring(0, open).TrimEnd() : "";
			int newIndex = StringHelper.LastIndexOfWord(before, "new", -1, true);
			// "where T : class, new()" is a constraint ending a type or method header
			string beforeNew = newIndex > -1 ? before.Substring(0, newIndex).TrimEnd() : "";
			// A bracket, '=' or ';' after "new" means the "new" belongs to an earlier expression;
			// a "new" after ':' or ',' is a constraint.
			return newIndex > -1 && before.IndexOfAny(new[] { '(', ')', '=', ';' }, newIndex) == -1 && !StringHelper.EndsWith(beforeNew, ':') && !StringHelper.EndsWith(beforeNew, ',');
		}

		return StringHelper.LastIndexOfWord(text, "new", -1, true) > -1;
	}

	// the brace at openIndex opens an automatic property's accessor list: "{ get; private set; }", "{ get; init; }"
	private static bool IsAccessorList(string code, int openIndex)
	{
		// openIndex is -1 when LastIndexOf found no '{'. Only the text up to the first '}' is
		// read, so a list holding a block is rejected; an empty "{ }" fails the ';' test.
		int closeIndex = openIndex < 0 ? -1 : code.IndexOf('}', openIndex);
		if (closeIndex == -1)
		{
			return false;
		}

		string body = code.Substring(openIndex + 1, closeIndex - openIndex - 1).Trim();
		if (body.IndexOf('{') > -1 || !StringHelper.EndsWith(body, ';'))
		{
			return false;
		}

		foreach (string accessor in body.TrimEnd(';').Split(';'))
		{
			string[] words = accessor.Trim().Split(new char[] { ' ', '\t', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || (words[words.Length - 1] != "get" && words[words.Length - 1] != "set" && words[words.Length - 1] != "init"))
			{
				return false;
			}
		}
		return true;
	}

	private static char NextCodeChar(string code, int index)
	{
		while (index < code.Length && char.IsWhiteSpace(code[index]))
		{
			index++;
		}
		return index < code.Length ? code[index] : '\0';
	}

	// a verbatim string's text in the marked form the final pass turns into a VB string: its doubled quotes and line
	// breaks marked, its backslashes escaped so that the escape conversion leaves them as they are
	private static string MarkVerbatimString(string text)
	{
		// Doubled quotes are marked before backslashes are doubled, and "\r\n" becomes "\n" first
		// so that each line break gets one mark; the marks hold no quote or backslash, so the
		// later replacements leave them alone. For @"a\b" the text a\b becomes a\\b between the
		// open and close tags.
		text = text.Replace("\"\"", "TangibleTempVerbatimDoubleQuote").Replace("\\", "\\\\").Replace("\r\n", "\n").Replace("\n", "TangibleTempVerbatimStringLiteralLineJoin");
		return "\"TangibleTempVerbatimOpenTag" + text + "TangibleTempVerbatimCloseTag\"";
	}

	private static int SkipVerbatimString(string code, int quoteIndex)
	{
		// The scan starts after the opening quote; a doubled quote is part of the text, and -1
		// means no closing quote.
		for (int i = quoteIndex + 1; i < code.Length; i++)
		{
			if (code[i] == '"')
			{
				if (i + 1 < code.Length && code[i + 1] == '"')
				{
					i++;
					continue;
				}
				return i;
			}
		}
		return -1;
	}

	private static bool EndsOnSameLine(string code, int index)
	{
		int lineStart = code.LastIndexOf('\n', System.Math.Max(index - 1, 0)) + 1;
		return code.Substring(lineStart, index - lineStart).Trim().Length > 0;
	}

	private static bool IsBlankLine(string code, int newlineIndex)
	{
		// The first source line, with no '\n' before it, never counts as blank.
		int previous = newlineIndex == 0 ? -1 : code.LastIndexOf('\n', newlineIndex - 1);
		return previous > -1 && code.Substring(previous + 1, newlineIndex - previous - 1).Trim().Length == 0;
	}

	private static string ConvertRegion(string directive)
	{
		// Whitespace is removed only for matching, so "# region" is found while the region name
		// keeps its spacing; other directives pass through unchanged.
		string text = StringHelper.RemoveWhitespace(directive);
		if (StringHelper.StartsWith(text, "#endregion"))
		{
			return "#End Region";
		}
		if (StringHelper.StartsWith(text, "#region"))
		{
			return "#Region " + directive.Substring(directive.IndexOf("region") + "region".Length).Trim();
		}
		return directive;
	}
}
