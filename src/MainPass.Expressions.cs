internal sealed partial class MainPass
{
	/// <summary>
	/// Rewrites each object creation on the line that has a type name and an argument list, by
	/// passing the creation's span and converted type name to TypeConversionInfo.ConvertUsage.
	/// Occurrences of New that lack either part are skipped and left as they are.
	/// </summary>
	private static void ConvertNewObjectExpressions(ref string line, string context)
	{
		int foundPosition = -1;
		// The first search starts at 0. Each later search resumes one past the last match.
		// foundPosition is passed by ref to FindObjectCreationExtent, so the next search starts
		// after wherever that call leaves it.
		while ((foundPosition = StringHelper.IndexOfWord(line, VBKeywords.New, foundPosition + 1, true)) > -1)
		{
			// On cancellation the line keeps whatever rewrites were already applied to earlier
			// occurrences.
			if (App.IsCancelled)
			{
				return;
			}

			int pos = foundPosition + VBKeywords.New.Length;
			// A New at the very end of the line has nothing after it to convert.
			if (pos != line.Length)
			{
				char nextChar = StringHelper.NextChar(line, pos);

				// New followed directly by '(' or '=' has no type name to read, so this occurrence
				// is skipped.
				if (nextChar == '(' || nextChar == '=')
				{
					continue;
				}

				// Reading starts one character past the keyword, stepping over the separator
				// between New and the type name.
				string expression = IdentifierHelper.GetWordAfter(line, pos + 1);
				if (expression.Length > 0)
				{
					// classPos is the first '(' anywhere after New. Here it only proves that some
					// parenthesis exists; it is used as the argument-list position only in the
					// non-generic branch.
					int classPos = line.IndexOf('(', foundPosition);
					if (classPos != -1)
					{
						string typeArgs;
						int classPos2;
						int startPos;
						int setPos;

						// The type name is located again so that afterExpression is the index just
						// past it. For example, in "x = New Foo(1)" New is at 4, pos is 7, Foo is
						// at 8 and afterExpression is 11, where the '(' sits.
						int expressionPos = StringHelper.IndexOf(line, expression, pos + 1);
						int afterExpression = expressionPos + expression.Length;
						// Generic creation such as "New List(Of Integer)()": typeArgs becomes "(Of
						// Integer)" including both brackets, and classPos2 moves to the argument
						// list that follows.
						if (StringHelper.StartsWithAt(line, afterExpression, "(Of ", true, true))
						{
							int afterOf = StringHelper.IndexOf(line, "(Of ", afterExpression);
							int endOfTypeArgs = BracketHelper.FindClosingBracket(line, afterOf);

							// Type arguments must be followed by an argument list. Without one
							// this New is left untouched.
							if (StringHelper.NextChar(line, endOfTypeArgs + 1) != '(')
							{
								continue; // Invalid code
							}

							classPos2 = line.IndexOf('(', endOfTypeArgs + 1);
							typeArgs = line.Substring(afterOf, 1 + endOfTypeArgs - afterOf);
						}
						else
						{
							// For a non-generic type the argument list must start right after the
							// name, otherwise the occurrence is skipped.
							if (StringHelper.NextChar(line, afterExpression) != '(')
							{
								continue; // Invalid code
							}

							classPos2 = classPos;
							typeArgs = "";
						}

						// FindObjectCreationExtent may rewrite line and move foundPosition and
						// classPos2. It reports the creation's start and setPos, and only a true
						// result leads to a conversion.
						if (ExpressionHelper.FindObjectCreationExtent(ref line, ref foundPosition, ref classPos2, out startPos, out setPos))
						{
							TypeConversionInfo conversion = new TypeConversionInfo(TypeNameConversion.ConvertTypeName(expression), typeArgs, "", new TypeReference(), false);

							// ConvertUsage receives the index one past setPos by ref, together
							// with the converted type name and the type arguments captured above.
							int assignPos = setPos + 1;
							TypeConversionInfo.ConvertUsage(conversion, ref line, ref startPos, ref assignPos, context);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Inserts AddressOf into delegate creations whose argument is a bare method name, e.g. "New
	/// EventHandler(OnClick)" becomes "New EventHandler(AddressOf OnClick)". A redundant "New D(New
	/// D(x))" wrapper is collapsed first, and a target-plus-method pair gets AddressOf on its
	/// second argument.
	/// </summary>
	private static void AddAddressOfToDelegateCreations(ref string line)
	{
		bool invalidCodeFixed = false;

		int foundPosition = -1;
		while ((foundPosition = StringHelper.IndexOfWord(line, VBKeywords.New, foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			// With no '(' after this New, no later New can have an argument list either, so the
			// method returns at once. That return also bypasses the parenthesis cleanup at the
			// end.
			int pos = StringHelper.IndexOfCode(line, '(', foundPosition);
			if (pos == -1)
			{
				return;
			}

			string nameInsideParentheses = IdentifierHelper.GetWordAfter(line, foundPosition + CSharpKeywords.New.Length);

			// This is where '(' sits if it directly follows the name. In "New
			// EventHandler(OnClick)" at 0: 0+3+1+12 = 16, the index of '('. One space before the
			// parenthesis (17) is also accepted.
			int closingParenPos = foundPosition + CSharpKeywords.New.Length + 1 + nameInsideParentheses.Length;

			if (pos == closingParenPos || pos == closingParenPos + 1)
			{
				string typeArgs;
				// For a generic delegate the type arguments are captured and pos moves to the real
				// argument list. The type-argument count is needed to pick the delegate type in
				// IsDelegateType.
				if (StringHelper.StartsWithAt(line, pos, "(Of ", false, true))
				{
					int typeArgsEnd = BracketHelper.FindClosingBracket(line, pos);
					typeArgs = line.Substring(pos, 1 + typeArgsEnd - pos);
					pos = StringHelper.IndexOfCode(line, '(', typeArgsEnd);
					if (pos == -1)
					{
						return;
					}
				}
				else
				{
					typeArgs = "";
				}

				if (TypeNameConversion.IsDelegateType(nameInsideParentheses, GenericArguments.CountTypeArguments(typeArgs)))
				{
					string expressionInsideParentheses = BracketHelper.GetContents(line, pos);
					// Empty argument lists have nothing to reference and are left alone.
					if (expressionInsideParentheses.Trim().Length > 0)
					{
						string[] exprs = StringHelper.Split(expressionInsideParentheses, ',', false);

						// A single argument that is itself "New X(...)", with its parenthesis
						// closing at its last character, is unwrapped. Its inner text replaces the
						// outer argument, so "New D(New D(OnClick))" becomes "New D(OnClick)"
						// before the AddressOf test below.
						if (exprs.Length == 1)
						{
							if (StringHelper.StartsWithAt(exprs[0], 0, VBKeywords.New + " ", true, true))
							{
								if (StringHelper.EndsWithAt(exprs[0], exprs[0].Length - 1, ')', true))
								{
									int p = exprs[0].IndexOf('(');
									if (BracketHelper.FindClosingBracket(exprs[0], p) == exprs[0].TrimEnd().Length - 1)
									{
										// Everything after the inner '(' is kept, minus all
										// trailing ')' and spaces. With "New D(OnClick)" this
										// gives "OnClick".
										exprs[0] = exprs[0].Substring(p + 1).TrimEnd(new char[] { ')', ' ' });
										int endOfTypeParam = BracketHelper.FindClosingBracket(line, pos);
										line = StringHelper.ReplaceRange(line, pos + 1, endOfTypeParam - pos - 1, exprs[0]);
									}
								}
							}
						}

						// A lone argument qualifies only if it has no space (a single token) and
						// IsValueArgument rejects it. exprs[0] here may already be the unwrapped
						// inner argument.
						if (exprs.Length == 1 && exprs[0].Trim().IndexOf(' ') == -1 && !ExpressionHelper.IsValueArgument(exprs[0].Trim()))
						{
							line = line.Insert(pos + 1, VBKeywords.AddressOf + " ");
							invalidCodeFixed = true;
						}
						else if (exprs.Length == 2 && exprs[0].Trim().IndexOf(' ') == -1 && exprs[1].Trim().IndexOf(' ') == -1 && !ExpressionHelper.IsValueArgument(exprs[1].Trim()))
						{
							// Two single-token arguments are read as target and method. Only the
							// second gets AddressOf, so "(obj, Handler)" becomes "(obj, AddressOf
							// Handler)" with spacing normalised to ", ".
							string secondParam = exprs[0].Trim() + ", " + VBKeywords.AddressOf + " " + exprs[1].Trim();
							line = StringHelper.ReplaceRange(line, pos + 1, expressionInsideParentheses.Length, secondParam);
							invalidCodeFixed = true;
						}
					}
				}
			}
		}

		// When an argument was already wrapped in its own parentheses, inserting AddressOf leaves
		// "((AddressOf x))". This pass drops that extra pair.
		if (invalidCodeFixed)
		{
			int afterPos = -1;
			while ((afterPos = StringHelper.IndexOfCode(line, "((AddressOf", afterPos + 1, true)) > -1)
			{
				if (App.IsCancelled)
				{
					return;
				}

				// afterPos is the outer '(' of "((AddressOf". Its matching ')' must be directly
				// preceded by another ')' for the pair to count as redundant.
				int closingParen = BracketHelper.FindClosingBracket(line, afterPos);
				if (line.Substring(closingParen - 1, 2) == "))")
				{
					// The closing parenthesis is removed before the opening one. Removing afterPos
					// first would shift closingParen one place left, and the wrong character would
					// be deleted.
					line = line.Remove(closingParen, 1);
					line = line.Remove(afterPos, 1);
				}
			}
		}
	}

	/// <summary>
	/// Turns indexing on a ToString() result into a Chars call, so "s.ToString()[0]" becomes
	/// "s.ToString().Chars[0]". A space before '[' is removed first so both spellings are found.
	/// </summary>
	private static void UseCharsAfterToString(ref string line)
	{
		line = StringHelper.Replace(line, ".ToString() [", ".ToString()[", true, true);

		int foundPosition = -1;
		while ((foundPosition = StringHelper.IndexOfCode(line, ".ToString()[", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			// The '[' must have a matching closing bracket. Once it is replaced the pattern no
			// longer occurs at that spot, so the next search cannot find it again.
			int closingBracketPos = BracketHelper.FindClosingBracket(line, foundPosition + ".ToString()".Length);
			if (closingBracketPos > -1)
			{
				line = StringHelper.ReplaceCharAt(line, foundPosition + ".ToString()".Length, ".Chars[");
			}
		}
	}

	/// <summary>
	/// Replaces sizeof(T) with "Len(New T())" when T is Char or a numeric type other than Decimal.
	/// The type text inside is copied as written. Every occurrence that cannot be replaced adds a
	/// NoEquivalentToSizeOf note.
	/// </summary>
	private static void ConvertSizeOf(ref string line)
	{
		int foundPosition = -1;
		while ((foundPosition = StringHelper.IndexOfWord(line, "sizeof(", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			bool noConversionAvailable = true;

			int leftParenPos = line.IndexOf('(', foundPosition);
			int rightParenPos = BracketHelper.FindClosingBracket(line, leftParenPos);
			if (rightParenPos > -1)
			{
				string expr = BracketHelper.GetTrimmedContents(line, leftParenPos, rightParenPos);

				if (expr.Length > 0)
				{
					DataType elementType = TypeNameHelper.GetDataType(expr);
					// The && binds tighter than ||, so this reads as (numeric and not Decimal) or
					// Char.
					if (TypeNameHelper.IsNumericType(elementType) && elementType != DataType.Decimal || elementType == DataType.Char)
					{
						line = StringHelper.ReplaceRange(line, foundPosition, 1 + rightParenPos - foundPosition, "Len(New " + expr + "())");
						noConversionAvailable = false;
					}
				}
			}

			if (noConversionAvailable)
			{
				Notes.Add(ControlFlags.NoEquivalentToSizeOf);
			}
		}
	}

	/// <summary>
	/// Handles only the first ResourceManager creation on the line, looking for the short name
	/// first and then the fully qualified one. A first argument that is a string literal ending in
	/// Properties.Resources" is rewritten, e.g. New ResourceManager("App.Properties.Resources",
	/// asm) becomes New ResourceManager("My.Resources", asm).
	/// </summary>
	private static void ConvertResourceManagerCreation(ref string line)
	{
		// This cheap substring check skips the code searches on lines that cannot contain a
		// creation.
		if (StringHelper.IndexOf(line, "ResourceManager") > -1)
		{
			int resourceMgrPos = StringHelper.IndexOfCode(line, "New ResourceManager", 0, true);
			if (resourceMgrPos == -1)
			{
				resourceMgrPos = StringHelper.IndexOfCode(line, "New System.Resources.ResourceManager", 0, true);
			}

			if (resourceMgrPos > -1)
			{
				int leftParen = line.IndexOf('(', resourceMgrPos);
				if (leftParen > -1)
				{
					int rightParen = BracketHelper.FindClosingBracket(line, leftParen);
					if (rightParen > -1)
					{
						string args = BracketHelper.GetTrimmedContents(line, leftParen, rightParen);
						if (args.Length > 0)
						{
							string[] splitArgs = StringHelper.Split(args, ',', false);
							// At least two arguments are required. The note below is added
							// whenever the first one is a string expression, whether or not the
							// literal was rewritten.
							if (splitArgs.Length > 1)
							{
								string firstArg = splitArgs[0].Trim();
								if (TypeNameHelper.IsStringExpression(firstArg))
								{
									if (firstArg[0] == '"' && StringHelper.EndsWith(firstArg, "Properties.Resources\""))
									{
										string newArg = "\"My.Resources\"";
										// The remaining arguments are kept in order, trimmed and
										// rejoined with ", ".
										for (int i = 1; i < splitArgs.Length; i++)
										{
											newArg = newArg + ", " + splitArgs[i].Trim();
										}
										line = StringHelper.ReplaceRange(line, leftParen + 1, rightParen - leftParen - 1, newArg);
									}

									Notes.Add(ControlFlags.ResourceManagerConstructor);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewrites Properties.Resources and Properties.Settings access paths, with or without the
	/// project-class and TangibleGlobalScope qualifiers, to My.Resources and My.Settings. Bare
	/// Resources and Settings paths are rewritten only under the conditions checked below.
	/// </summary>
	private static void UseMyResourcesAndSettings(ref string line, MainPass converter)
	{
		// Every pattern replaced here contains a dot, so a line without one needs no work.
		if (line.IndexOf('.') > -1)
		{
			if (SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0)
			{
				// Longer qualified prefixes are replaced before shorter ones. Running a shorter
				// pattern first could match inside a longer path and leave its leading qualifier
				// in front of My.
				line = StringHelper.ReplaceWord(line, "TangibleGlobalScope." + SharedProjectFileConversion.Instance.XamlProjectClass + ".Properties.Resources.", "My.Resources.", true, true);
				line = StringHelper.ReplaceWord(line, "TangibleGlobalScope." + SharedProjectFileConversion.Instance.XamlProjectClass + ".Properties.Settings.", "My.Settings.", true, true);

				line = StringHelper.ReplaceWord(line, SharedProjectFileConversion.Instance.XamlProjectClass + ".Properties.Resources.", "My.Resources.", true, true);
				line = StringHelper.ReplaceWord(line, SharedProjectFileConversion.Instance.XamlProjectClass + ".Properties.Settings.", "My.Settings.", true, true);

				// Bare "Resources." and "Settings." prefixes are rewritten only when a project
				// class is known and converter.WasModified is true.
				if (converter != null && converter.WasModified)
				{
					line = StringHelper.ReplaceWord(line, "Resources.", "My.Resources.", true, true);
					line = StringHelper.ReplaceWord(line, "Settings.", "My.Settings.", true, true);
				}
			}

			line = StringHelper.ReplaceWord(line, "TangibleGlobalScope.Properties.Resources.", "My.Resources.", true, true);
			line = StringHelper.ReplaceWord(line, "TangibleGlobalScope.Properties.Settings.", "My.Settings.", true, true);

			line = StringHelper.ReplaceWord(line, "Properties.Resources.", "My.Resources.", true, true);
			line = StringHelper.ReplaceWord(line, "Properties.Settings.", "My.Settings.", true, true);

			if (converter != null)
			{
				// A _pendingText of "Properties", or one containing ".Properties", enables
				// rewriting three specific unqualified members, Culture, ResourceManager and
				// Settings.Default.
				if (converter._pendingText == "Properties" || StringHelper.IndexOfCode(converter._pendingText, ".Properties", 0, true) > -1)
				{
					line = StringHelper.ReplaceWord(line, "Resources.Culture.", "My.Resources.Culture.", true, true);
					line = StringHelper.ReplaceWord(line, "Resources.ResourceManager.", "My.Resources.ResourceManager.", true, true);
					line = StringHelper.ReplaceWord(line, "Settings.Default.", "My.Settings.Default.", true, true);
				}
			}
		}
	}

	/// <summary>
	/// A statement such as "(await GetAsync()).Wait()" starts with '('. Inserting "Call " gives
	/// "Call (await GetAsync()).Wait()", because a Visual Basic statement cannot begin with a
	/// parenthesis. The insert happens only when the parenthesised await is followed by a member
	/// access.
	/// </summary>
	private static void AddCallBeforeAwaitedResult(ref string line)
	{
		if (StringHelper.StartsWithAt(line, 0, "(await ", true, true))
		{
			int openParen = line.IndexOf('(');
			int closeParen = BracketHelper.FindClosingBracket(line, openParen);
			if (closeParen > -1 && closeParen + 1 < line.Length)
			{
				if (StringHelper.NextChar(line, closeParen + 1) == '.')
				{
					line = line.Insert(openParen, "Call ");
				}
			}
		}
	}

	/// <summary>
	/// Classifies one statement line and rewrites its keyword in place where there is a VB
	/// counterpart. At most one of the flags is set. isKeywordLine stays true unless the line is a
	/// continuation or matches no case, so plain "return" and "throw" count as keyword lines with
	/// no flag.
	/// </summary>
	private static void ClassifyKeywordLine(ref string line, MainPass converter, out bool isKeywordLine, out bool isBlockKeyword1, out bool isBlockKeyword2, out bool isBlockKeyword3, out bool isAccessorKeyword1, out bool isAccessorKeyword2, out bool isBlockKeyword4, out bool isBlockKeyword5, out bool isChecked, out bool isUnchecked, out bool isUnsafe, out bool isOpeningBrace, out bool isClosingBrace, out bool isSwitchBreak, out bool isContinue, out bool isAddAccessor, out bool isRemoveAccessor)
	{
		// Trailing semicolons and spaces are stripped before comparing, so "else;" and "else"
		// classify alike.
		string trimmedLine = line.TrimEnd(new char[] { ';', ' ' }).Trim();
		isKeywordLine = true;
		isBlockKeyword1 = false;
		isBlockKeyword2 = false;
		isBlockKeyword3 = false;
		isAccessorKeyword1 = false;
		isAccessorKeyword2 = false;
		isBlockKeyword4 = false;
		isBlockKeyword5 = false;
		isChecked = false;
		isUnchecked = false;
		isUnsafe = false;
		isOpeningBrace = false;
		isClosingBrace = false;
		isSwitchBreak = false;
		isContinue = false;
		isAddAccessor = false;
		isRemoveAccessor = false;

		// Braces are tested before the continuation check, so a lone brace is classified even on a
		// continuation line.
		if (trimmedLine == "{")
		{
			isOpeningBrace = true;
			return;
		}
		else if (trimmedLine == "}")
		{
			isClosingBrace = true;
			return;
		}
		else if (converter._isContinuation)
		{
			// A continuation line belongs to an earlier statement and is never classified as a
			// keyword line.
			isKeywordLine = false;
			return;
		}
		else if (trimmedLine == CSharpKeywords.Else)
		{
			// The keyword is replaced in line itself rather than in trimmedLine, so the line's
			// other characters stay as they were.
			line = StringHelper.Replace(line, CSharpKeywords.Else, VBKeywords.Else, false, true);
			isBlockKeyword4 = true;
			return;
		}
		else if (trimmedLine == VBKeywords.Return)
		{
			return;
		}
		else if (trimmedLine == CSharpKeywords.Get)
		{
			line = StringHelper.Replace(line, CSharpKeywords.Get, VBKeywords.Get, false, true);
			isAccessorKeyword1 = true;
			return;
		}
		else if (StringHelper.IndexOfWord(trimmedLine, CSharpKeywords.Get, 0, true) > -1 && StringHelper.IndexOfWord(trimmedLine, CSharpKeywords.Abstract, 0, true) == -1)
		{
			// A get with an accessor modifier, such as "private get;", has its visibility
			// converted on a copy. The copy is adopted only if it reduces to exactly one VB
			// visibility plus get. Otherwise line is left unchanged and falls through to
			// isKeywordLine = false.
			string lineCopy = line;
			VisibilityKeywords.UpdateVisibilityKeyword(ref lineCopy, false, false);

			trimmedLine = lineCopy.TrimEnd(new char[] { ';', ' ' }).Trim();

			bool predefinedCharFound = false;
			if (trimmedLine == VBKeywords.Private + " " + CSharpKeywords.Get)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == VBKeywords.Friend + " " + CSharpKeywords.Get)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == VBKeywords.Protected + " " + CSharpKeywords.Get)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == VBKeywords.Protected + " " + VBKeywords.Friend + " " + CSharpKeywords.Get)
			{
				predefinedCharFound = true;
			}

			if (predefinedCharFound)
			{
				line = lineCopy;
				line = StringHelper.Replace(line, CSharpKeywords.Get, VBKeywords.Get, false, true);
				isAccessorKeyword1 = true;
				return;
			}
		}
		else if (trimmedLine == CSharpKeywords.Set)
		{
			line = StringHelper.Replace(line, CSharpKeywords.Set, VBKeywords.Set, false, true);
			isAccessorKeyword2 = true;
			return;
		}
		else if (StringHelper.IndexOfWord(trimmedLine, CSharpKeywords.Set, 0, true) > -1 && StringHelper.IndexOfWord(trimmedLine, CSharpKeywords.Abstract, 0, true) == -1)
		{
			string lineCopy = line;
			VisibilityKeywords.UpdateVisibilityKeyword(ref lineCopy, false, false);

			trimmedLine = lineCopy.TrimEnd(new char[] { ';', ' ' }).Trim();

			bool predefinedCharFound = false;
			if (trimmedLine == VBKeywords.Private + " " + CSharpKeywords.Set)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == VBKeywords.Friend + " " + CSharpKeywords.Set)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == VBKeywords.Protected + " " + CSharpKeywords.Set)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == VBKeywords.Protected + " " + VBKeywords.Friend + " " + CSharpKeywords.Set)
			{
				predefinedCharFound = true;
			}

			if (predefinedCharFound)
			{
				line = lineCopy;
				line = StringHelper.Replace(line, CSharpKeywords.Set, VBKeywords.Set, false, true);
				isAccessorKeyword2 = true;
				return;
			}
		}
		else if (trimmedLine == CSharpKeywords.Continue)
		{
			// isContinue is set even when no enclosing loop is found. In that case the line keeps
			// "continue" unchanged.
			isContinue = true;

			string forLoopName = "";
			// For and ForEach loops map to ContinueFor, and While and DoWhile loops map to
			// ContinueDo. Other block types leave forLoopName empty.
			OpenBlock block = FindEnclosingLoop(converter.BlockStack);
			if (block != null)
			{
				switch (block.BlockType)
				{
					case BlockType.ForBlock:
					case BlockType.ForEachBlock:
						{
							forLoopName = VBKeywords.ContinueFor;
							break;
						}
					case BlockType.WhileBlock:
					case BlockType.DoWhileBlock:
						{
							forLoopName = VBKeywords.ContinueDo;
							break;
						}
				}
			}

			if (forLoopName.Length > 0)
			{
				line = StringHelper.Replace(line, CSharpKeywords.Continue, forLoopName, false, true);
			}

			return;
		}
		else if (trimmedLine == CSharpKeywords.Try)
		{
			line = StringHelper.Replace(line, CSharpKeywords.Try, VBKeywords.Try, false, true);
			isBlockKeyword1 = true;
			return;
		}
		else if (trimmedLine == CSharpKeywords.Catch)
		{
			line = StringHelper.Replace(line, CSharpKeywords.Catch, VBKeywords.Catch, false, true);
			isBlockKeyword2 = true;
			return;
		}
		else if (trimmedLine == CSharpKeywords.Finally)
		{
			line = StringHelper.Replace(line, CSharpKeywords.Finally, VBKeywords.Finally, false, true);
			isBlockKeyword3 = true;
			return;
		}
		else if (trimmedLine == CSharpKeywords.Do)
		{
			line = StringHelper.Replace(line, CSharpKeywords.Do, VBKeywords.Do, false, true);
			isBlockKeyword5 = true;
			return;
		}
		else if (trimmedLine == CSharpKeywords.Throw)
		{
			line = StringHelper.Replace(line, CSharpKeywords.Throw, VBKeywords.Throw, false, true);
			return;
		}
		else if (trimmedLine == CSharpKeywords.Break)
		{
			string forLoopName = "";
			// break is resolved against the nearest loop or switch. A switch only sets
			// isSwitchBreak and leaves the text for the caller, while loops get ExitFor or ExitDo.
			OpenBlock block = FindEnclosingLoopOrSwitch(converter.BlockStack);
			if (block != null)
			{
				switch (block.BlockType)
				{
					case BlockType.ForBlock:
					case BlockType.ForEachBlock:
						{
							forLoopName = VBKeywords.ExitFor;
							break;
						}
					case BlockType.WhileBlock:
					case BlockType.DoWhileBlock:
						{
							forLoopName = VBKeywords.ExitDo;
							break;
						}
					case BlockType.SwitchBlock:
						{
							isSwitchBreak = true;
							break;
						}
				}
			}

			if (forLoopName.Length > 0)
			{
				line = StringHelper.Replace(line, CSharpKeywords.Break, forLoopName, false, true);
			}

			return;
		}
		else if (trimmedLine == "checked")
		{
			// checked, unchecked, unsafe, add and remove are only flagged; their text is not
			// rewritten here.
			isChecked = true;
			return;
		}
		else if (trimmedLine == "unchecked")
		{
			isUnchecked = true;
			return;
		}
		else if (trimmedLine == "unsafe")
		{
			isUnsafe = true;
			return;
		}
		else if (trimmedLine == "add")
		{
			isAddAccessor = true;
			return;
		}
		else if (trimmedLine == "remove")
		{
			isRemoveAccessor = true;
			return;
		}

		// Anything not matched above, including get/set lines that fail the visibility test, is
		// not a keyword line.
		isKeywordLine = false;
	}

	/// <summary>
	/// Renames each typeof( to GetType( and passes the type inside through ConvertTypeRefs. The
	/// contents are written back only if that changed them. Web conversions also register the
	/// converted name with TypeUsageTracker.
	/// </summary>
	private static void ConvertTypeOf(ref string line)
	{
		int foundPosition = -1;
		while ((foundPosition = StringHelper.IndexOfWord(line, "typeof(", foundPosition + 1, true)) > -1)
		{
			// "typeof" (6 characters) becomes "GetType" (7), so the parentheses are located after
			// the replacement, searching from foundPosition.
			line = StringHelper.ReplaceRange(line, foundPosition, "typeof".Length, "GetType");

			int pos = line.IndexOf('(', foundPosition);
			int pos2 = BracketHelper.FindClosingBracket(line, pos);

			string typeName = BracketHelper.GetTrimmedContents(line, pos, pos2);

			string original = typeName;

			StatementsCS.ConvertTypeRefs(ref typeName);

			if (typeName != original)
			{
				line = StringHelper.ReplaceRange(line, pos + 1, pos2 - pos - 1, typeName);
			}

			if (Conversion.Session.IsWebConversion)
			{
				TypeUsageTracker.Register(typeName);
			}
		}
	}

	/// <summary>
	/// Adds '=' after each colon inside round parentheses, turning "Foo(count: 3)" into
	/// "Foo(count:= 3)".
	/// </summary>
	private static void ConvertNamedArguments(ref string line)
	{
		if (line.IndexOf(':') == -1)
		{
			return;
		}

		int pos = -1;
		while ((pos = StringHelper.IndexOfCode(line, ':', pos + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			// A colon at the end of the line, or one not inside parentheses, stops the whole scan,
			// so later colons on the line are left unchanged.
			if (pos == line.Length - 1)
			{
				return;
			}

			int pos2 = BracketHelper.GetOpeningBracketIndex(line, pos, BracketKind.Round);
			if (pos2 == -1)
			{
				return;
			}

			// A '?' between the opening parenthesis and the colon marks the colon as part of a
			// conditional expression, so it gets no '='. A '?' only after the colon does not
			// prevent the insert.
			int pos3 = StringHelper.IndexOfCode(line, '?', pos2);
			if (pos3 <= -1 || pos3 >= pos)
			{
				line = line.Insert(pos + 1, "=");
			}
		}
	}

	/// <summary>
	/// Rewrites x &gt;&gt;&gt; n as a shift of an unsigned copy cast back to the signed type. Short
	/// uses CShort/CUShort, Long uses CLng/CULng, and any other type uses CInt/CUInt. For example,
	/// "y = x &gt;&gt;&gt; 2" becomes "y = CInt(CUInt(x) &gt;&gt; 2)".
	/// </summary>
	private static void ConvertUnsignedRightShift(ref string line)
	{
		int foundPosition = -1;
		while ((foundPosition = StringHelper.IndexOfCode(line, ">>>", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			// This skips a ">>>" for which FindOpeningAngle, starting from its last character,
			// returns a non-negative index.
			if (BracketHelper.FindOpeningAngle(line, foundPosition + 2) <= -1)
			{
				string variable = ExpressionHelper.GetPrecedingExpression(line, foundPosition, ExpressionOptions.None).Trim();
				string type = TypeNameHelper.GetExpressionVBType(variable, false);
				// The left operand is located as its last occurrence before the operator.
				int leftPos = StringHelper.LastIndexOf(line, variable, foundPosition);
				string expression;
				string function;

				switch (type)
				{
					case "Short":
						function = "CShort";
						expression = "CUShort(" + variable + ")";
						break;
					case "Long":
						function = "CLng";
						expression = "CULng(" + variable + ")";
						break;
					default:
						function = "CInt";
						expression = "CUInt(" + variable + ")";
						break;
				}

				string rightOperand = ExpressionHelper.GetFollowingExpression(line, foundPosition + 2, ExpressionOptions.None);
				if (rightOperand.Length > 0)
				{
					// Edits run right to left: ")" after the right operand, then one '>' at
					// foundPosition, then the left operand at leftPos. Each edit lies before the
					// previous one, so earlier indices stay valid. In "y = x >>> 2" this inserts
					// at 11, removes at 6, then replaces 1 character at 4.
					int rightPos = StringHelper.IndexOf(line, rightOperand, foundPosition + 2) + rightOperand.Length;
					line = line.Insert(rightPos, ")");
					line = line.Remove(foundPosition, 1);
					line = StringHelper.ReplaceRange(line, leftPos, variable.Length, function + "(" + expression);
				}
			}
		}
	}

	/// <summary>
	/// Only TrackingMode.Subroutine is handled. There, each "await" that
	/// DeclarationAnalyzer.IsAwaitExpressionStart accepts becomes "Await".
	/// </summary>
	private static void ConvertAwait(ref string line, TrackingMode methodType)
	{
		if (methodType != TrackingMode.Subroutine)
		{
			return;
		}

		int wordPosition = -1;
		while ((wordPosition = StringHelper.IndexOfWord(line, "await", wordPosition + 1, true)) > -1)
		{
			if (DeclarationAnalyzer.IsAwaitExpressionStart(line, wordPosition))
			{
				line = StringHelper.ReplaceRange(line, wordPosition, "await".Length, "Await");
			}
		}
	}

	/// <summary>
	/// Handles New[] {...} with no element type. Standalone, the whole "New[...]" is dropped,
	/// leaving a brace array literal such as "x = {1, 2}". Nested inside another initializer's
	/// braces, an inferred element type is inserted instead.
	/// </summary>
	private static void ConvertImplicitArrayCreation(ref string line)
	{
		line = StringHelper.ReplaceWord(line, LanguageKeywords.NewKeyword + " [", LanguageKeywords.NewKeyword + "[", true, true);

		int foundPosition = -1;
		while ((foundPosition = StringHelper.IndexOfWord(line, LanguageKeywords.NewKeyword + "[", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int closingBracketPos = BracketHelper.FindClosingBracket(line, foundPosition + CSharpKeywords.New.Length);
			if (closingBracketPos != -1)
			{
				// Only a bracket pair followed by '{' counts as an implicit array creation.
				if (StringHelper.NextChar(line, closingBracketPos + 1) == '{')
				{
					bool isCollectionInitializer;
					if (BracketHelper.IsInsideBrackets(line, foundPosition, BracketKind.Curly))
					{
						int pos = BracketHelper.GetOpeningBracketIndex(line, foundPosition, BracketKind.Curly);
						// Braces opened right after "With" belong to an object initializer, so an
						// array there is treated as standalone rather than nested.
						if (pos > -1 && StringHelper.EndsWithAt(line, pos - 1, "With", true, true))
						{
							isCollectionInitializer = false;
						}
						else
						{
							isCollectionInitializer = true;
						}
					}
					else
					{
						isCollectionInitializer = false;
					}

					if (isCollectionInitializer)
					{
						// Handle a nested initializer
						int initializerStartPos_temporaryVariable;
						// Starting at the first '{', this advances over whitespace and further '{'
						// characters. For "New[] { {1, 2}, ...}" it stops on the inner brace, so
						// the element examined is "1" and not "{1".
						for (int i = (initializerStartPos_temporaryVariable = StringHelper.IndexOfCode(line, '{', closingBracketPos)) + 1; i < line.Length; i++)
						{
							if (!char.IsWhiteSpace(line[i]))
							{
								if (line[i] != '{')
								{
									break;
								}

								initializerStartPos_temporaryVariable = i;
							}
						}

						int initializerStartPos = initializerStartPos_temporaryVariable;

						string initializerContent = BracketHelper.GetTrimmedContents(line, initializerStartPos);
						if (initializerContent.Length > 0)
						{
							string name;
							string dimension, range;
							// The element type is inferred from the first element only.
							if (!TypeNameHelper.TryGetExpressionType(StringHelper.Split(initializerContent, ',', false)[0].Trim(), out name, out dimension, out range, false, false))
							{
								// It's a generic list, so derive the type from the preceding type argument
								if (StringHelper.EndsWith(StringHelper.RemoveWhitespace(line.Substring(0, foundPosition)), ">("))
								{
									int argsEndPos = line.LastIndexOf('>', foundPosition);
									int argsStartPos = BracketHelper.FindOpeningBracket(line, argsEndPos);
									if (argsStartPos > -1)
									{
										if (ExpressionHelper.IsIndexedCollection(IdentifierHelper.GetQualifiedWordBefore(line, argsStartPos - 1)))
										{
											name = BracketHelper.GetTrimmedContents(line, argsStartPos, argsEndPos);
										}
									}
								}

								if (name.Length == 0)
								{
									name = "Object";
								}
							}

							if (name.Length > 0)
							{
								// The type text goes between New and its bracket pair, followed by
								// dimension and range as TryGetExpressionType reported them.
								line = line.Insert(foundPosition + CSharpKeywords.New.Length, " " + name + dimension + range);
							}
						}
					}
					else
					{
						// This removes from New through the closing bracket, so only the brace
						// list remains before the line is normalised.
						line = line.Remove(foundPosition, 1 + closingBracketPos - foundPosition);
						line = StringHelper.NormalizeLine(line);
					}
				}
			}
		}
	}

	/// <summary>
	/// Splits C# out-variable declarations out of argument lists. "TryParse(s, out int n)" becomes
	/// "TryParse(s, out n)", while "int n;" is converted through Convert, inserted as its own
	/// statement and tracked as a local.
	/// </summary>
	private static void ExtractOutVariableDeclarations(ref string line, System.Text.StringBuilder builder, System.Collections.Generic.List<string> lines, int lineIndex, MainPass converter, DirectiveState context)
	{
		int foundPosition = -1;
		while ((foundPosition = StringHelper.IndexOfCode(line, '(', foundPosition + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int pos = BracketHelper.FindClosingBracket(line, foundPosition);
			if (pos == -1)
			{
				return;
			}

			string list = BracketHelper.GetTrimmedContents(line, foundPosition, pos);
			if (list.Length > 0)
			{
				bool start = false;
				string temp = "";
				string[] items = StringHelper.Split(list, ',', false);
				for (int i = 0; i < items.Length; i++)
				{
					if (i > 0)
					{
						temp += ", ";
					}

					string item = items[i].Trim();
					if (StringHelper.StartsWith(item, CSharpKeywords.Out + " "))
					{
						string[] words = StringHelper.Split(item, ' ', false);
						// Only the exact three-word form "out Type name" is split; other out
						// arguments are copied as they are.
						if (words.Length == 3)
						{
							start = true;

							string variableType = words[1].Trim();
							string variable = words[2].Trim();

							string newValueName = CSharpKeywords.Out + " " + variable;
							temp += newValueName;

							int lineNum;
							if (DeclarationAnalyzer.IsControlStatement(line))
							{
								// On a control statement the variable is tracked one level
								// shallower than BlockStack.Count; on other statements it is
								// tracked at Count.
								lineNum = converter.BlockStack.Count - 1;
							}
							else
							{
								lineNum = converter.BlockStack.Count;
							}

							string lineStr = variableType + " " + variable + ";";
							lineStr = Convert(lineStr, true, null, false);

							UserSymbolTracker.Instance.TrackLocal(variable, false, variableType, lineNum, false, "", "", true, "", false, false);
							StatementPosition statementKind = ExpressionHelper.Find_Statement_Position(line);
							bool handled;

							ExpressionHelper.InsertConvertedStatement(ref line, statementKind, builder, lineStr, lines, lineIndex, out handled, converter, "", context);

							// Inserting the declaration can change line, so this argument list's
							// parenthesis is found again by searching back from its old index, and
							// then its closing bracket.
							foundPosition = line.LastIndexOf('(', foundPosition);
							pos = BracketHelper.FindClosingBracket(line, foundPosition);
						}
						else
						{
							temp += item;
						}
					}
					else
					{
						temp += item;
					}
				}

				// The argument list is rebuilt only when at least one declaration was extracted.
				// The rebuilt items are trimmed and joined with ", ", so the original spacing is
				// not kept.
				if (start)
				{
					line = StringHelper.ReplaceRange(line, foundPosition + 1, pos - foundPosition - 1, temp);
				}
			}
		}
	}
}
