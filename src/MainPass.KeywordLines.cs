/*
 * Converts single C# source lines that open or close blocks, or that declare namespaces, using
 * directives and interfaces, into Visual Basic text. It shares one MainPass state across calls,
 * including a stack of open blocks. Keyword and header lines push an OpenBlock, and a later
 * closing brace pops it through CloseBlock and writes the matching End line. Each method can
 * rewrite the line in place, append or insert text in the shared output builder, and set skipLine
 * so the caller drops the original line. Event accessor text is carried in _prefixText,
 * _suffixText and _indentText until the event's closing brace, where a RaiseEvent accessor is
 * built from it and those fields are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed partial class MainPass
{
	/// <summary>
	/// Handles lines that ClassifyKeywordLine reports as brace or block-keyword lines and returns
	/// at once for all others. An opening brace updates or pushes a stack entry. A closing brace
	/// pops one and writes its End text. A keyword such as else, try, get, set or add pushes the
	/// block that the following brace will complete.
	/// </summary>
	private static void ConvertKeywordLine(ref string line, MainPass state, out bool isBraceLine, out bool skipLine, bool suppressFlush, StringBuilder output, List<string> lines, int lineIndex, ref int position, ref string pendingComment, ref bool modified, DirectiveState context)
	{
		skipLine = false;
		bool isTry, isCatch, isFinally, isGet, isSet, isElse, isDoWhile, isChecked, isUnchecked, isUnsafe, isOpeningBrace, isClosingBrace, needsKeywordRewrite, emitsPendingText, isEventAdd, isEventRemove;
		ClassifyKeywordLine(ref line, state, out isBraceLine, out isTry, out isCatch, out isFinally, out isGet, out isSet, out isElse, out isDoWhile, out isChecked, out isUnchecked, out isUnsafe, out isOpeningBrace, out isClosingBrace, out needsKeywordRewrite, out emitsPendingText, out isEventAdd, out isEventRemove);
		if (!(isBraceLine))
		{
			return;
		}

		// Trailing semicolons and spaces are removed so that keyword replacement and indent
		// handling work on the bare keyword.
		line = line.TrimEnd(new char[] {';', ' '});
		if (isOpeningBrace)
		{
			// With an empty stack, a placeholder UnknownBlock stands in for the top so the checks
			// below can read its fields without a null test.
			OpenBlock topBlock;
			if (state.BlockStack.Count > 0)
			{
				topBlock = state.BlockStack.Peek();
			}
			else
			{
				topBlock = new OpenBlock(BlockType.UnknownBlock, "", null);
			}

			// A checked, unchecked or fixed block that is not yet waiting for its closing brace
			// takes this brace as its own, so no new block is pushed.
			if (state.BlockStack.Count > 0 && topBlock.State != BlockState.WaitingForClosingBrace && (topBlock.BlockType == BlockType.CheckedBlock || topBlock.BlockType == BlockType.UncheckedBlock || topBlock.BlockType == BlockType.FixedBlock))
			{
				topBlock.SetWaitingForClosingBrace();
			}
			else if (state.BlockStack.Count == 0 || topBlock.State != BlockState.WaitingForOpeningBrace)
			{
				// A bare brace normally pushes an UnknownBlock. When _isLambdaBody is set and the
				// top is not a switch, the brace instead becomes an "If True Then" block so that
				// Visual Basic gets a real statement block.
				if (!state._isLambdaBody || (state.BlockStack.Count > 0 && topBlock.BlockType == BlockType.SwitchBlock))
				{
					state.BlockStack.Push(new OpenBlock(BlockType.UnknownBlock, BlockState.WaitingForClosingBrace, StringHelper.GetIndent(line)));
				}
				else if (state._isLambdaBody)
				{
					string indent = StringHelper.GetIndent(line);
					state.BlockStack.Push(new OpenBlock(BlockType.IfBlock, BlockState.WaitingForClosingBrace, indent));
					output.Append("\r\n" + indent + VBKeywords.If + " True " + VBKeywords.Then);
				}
			}
			else if (topBlock.State == BlockState.WaitingForOpeningBrace)
			{
				// The top keyword block, such as try, get or else, was waiting for this brace and
				// now waits for its closing brace instead.
				topBlock.SetWaitingForClosingBrace();
			}

			// A comment held from the previous line is attached after the text just written,
			// because the brace line itself is dropped.
			if (pendingComment.Length > 0)
			{
				output.Append(" " + CodeComments.LineCommentToken + pendingComment);
				pendingComment = "";
			}
			skipLine = true;
		}
		else if (isClosingBrace)
		{
			if (state.BlockStack.Count > 0)
			{
				bool closedClass, closedStruct, closedModule, closedMember, closedInterface, closedEventBlock, closedNamespace, needsRaiseMethod;
				// CloseBlock pops the stack and reports, through flags, which kind of construct
				// ended. The returned block writes its own closing line further down.
				OpenBlock closedBlock = MainPass.CloseBlock(state, lines, lineIndex, true, out closedClass, out closedStruct, out closedModule, out closedMember, out closedInterface, out closedEventBlock, out closedNamespace, out needsRaiseMethod);
				if (closedEventBlock)
				{
					MainPass.EndMember(state);

					// Builds a RaiseEvent accessor from the event's delegate type in _prefixText.
					// For "EventHandler(Of MyArgs)", the generic part is split off so the delegate
					// is looked up with a type-parameter count of one.
					if (needsRaiseMethod)
					{
						string parameterList;
						int ofIndex = StringHelper.IndexOfCode(state._prefixText, "(Of ", 0, true);
						string typeArguments;
						if (ofIndex > -1)
						{
							typeArguments = state._prefixText.Substring(ofIndex);
							parameterList = GetDelegateParameterList(state._prefixText.Substring(0, ofIndex), GenericArguments.CountTypeArguments(typeArguments));
						}
						else
						{
							typeArguments = "";
							parameterList = GetDelegateParameterList(state._prefixText, 0);
						}

						string bodyIndent = StringHelper.GetIndent(line) + Indentation.Unit;
						// With no known delegate signature, the standard sender and e parameters
						// are used.
						if (parameterList == null)
						{
							parameterList = "ByVal sender As Object, ByVal e As EventArgs";
						}
						else
						{
							bool replacedType = false;
							// When the type arguments end in "Args)", the last " As" type in the
							// list is replaced by that argument type. For "(Of MyArgs)" this gives
							// "... As MyArgs".
							if (typeArguments.Length > 0 && StringHelper.EndsWith(typeArguments, "Args)"))
							{
								string argsType = IdentifierHelper.GetQualifiedWordBefore(typeArguments.Substring(0, typeArguments.Length - 1), -1);
								int asIndex = StringHelper.LastIndexOf(parameterList, " As ");
								if (asIndex > -1)
								{
									replacedType = true;
									parameterList = parameterList.Substring(0, asIndex) + " As " + argsType;
								}
							}

							if (!replacedType)
							{
								parameterList += typeArguments;
							}
						}

						output.Append("\r\n" + bodyIndent + VBKeywords.RaiseEvent + "(" + parameterList + ")");
						if (state._suffixText.Length > 0 || state._indentText.Length > 0)
						{
							// Collects argument names from the parameter list. For "ByVal sender
							// As Object, ByVal e As EventArgs", allArgumentNames becomes "sender,
							// e" and forwardedArgumentNames becomes "e", because the first
							// parameter is left out of the forwarded list.
							string[] parameters = StringHelper.Split(parameterList, ',', false);
							string allArgumentNames = "";
							string forwardedArgumentNames = "";
							for (int index = 0; index < parameters.Length; index++)
							{
								if (index > 0)
								{
									allArgumentNames += ", ";
								}
								if (index > 1)
								{
									forwardedArgumentNames += ", ";
								}

								int asPosition = StringHelper.IndexOf(parameters[index], " As ");
								if (asPosition > -1)
								{
									string argumentName = IdentifierHelper.GetWordBefore(parameters[index].Substring(0, asPosition), -1);
									allArgumentNames += argumentName;
									if (index > 0)
									{
										forwardedArgumentNames += argumentName;
									}
								}
							}

							if (state._suffixText.Length > 0)
							{
								// A "MyBase." suffix calls the base On-method with the forwarded
								// arguments. For example, "MyBase.Click" becomes
								// "MyBase.OnClick(e)".
								if (StringHelper.StartsWith(state._suffixText, VBKeywords.MyBase + "."))
								{
									int dotIndex = state._suffixText.IndexOf('.');
									string baseCall = VBKeywords.MyBase + ".On" + state._suffixText.Substring(dotIndex + 1);
									output.Append("\r\n" + bodyIndent + Indentation.Unit + baseCall + "(" + forwardedArgumentNames + ")");
								}
								else if (state._suffixText.IndexOf('.') == -1 || StringHelper.StartsWith(state._suffixText, VBKeywords.Me + "."))
								{
									string raisedEvent = IdentifierHelper.GetWordBefore(state._suffixText, -1);
									output.Append("\r\n" + bodyIndent + Indentation.Unit + VBKeywords.RaiseEvent + " " + raisedEvent + "(" + allArgumentNames + ")");
								}
							}
							else if (state._indentText.Length > 0)
							{
								// A delegate named in _indentText is invoked with a null guard.
								// Unless the symbol tracker reports it as a field, only its last
								// dotted segment goes through the renaming token.
								string delegateName = IdentifierHelper.GetWordBefore(state._indentText, -1);
								UserSymbolTracker.Instance.GetRenameReason(true, delegateName, true, state.MemberName, false, 0, out var itemKind);
								string invokeTarget;
								if (itemKind != VariableKind.FieldItem)
								{
									int lastDot = state._indentText.LastIndexOf('.');
									if (lastDot > -1)
									{
										invokeTarget = state._indentText.Substring(0, lastDot) + "." + Options.ConversionOptions.ApplyRenamingToken(delegateName, RenameKind.None);
									}
									else
									{
										invokeTarget = Options.ConversionOptions.ApplyRenamingToken(delegateName, RenameKind.None);
									}
								}
								else
								{
									invokeTarget = state._indentText;
								}

								output.Append("\r\n" + bodyIndent + Indentation.Unit + "If " + invokeTarget + " IsNot Nothing Then");
								output.Append("\r\n" + bodyIndent + Indentation.Unit + Indentation.Unit + invokeTarget + ".Invoke(" + allArgumentNames + ")");
								output.Append("\r\n" + bodyIndent + Indentation.Unit + "End If");
							}
						}

						// The accessor is closed and the three shared text fields are cleared so
						// the next event starts empty.
						output.Append("\r\n" + bodyIndent + "End " + VBKeywords.RaiseEvent);
						state._prefixText = "";
						state._suffixText = "";
						state._indentText = "";
					}
				}

				if (closedInterface)
				{
					// _currentLine holds the interface name set by ConvertInterfaceHeader, so it
					// is cleared when that interface closes.
					state._currentLine = "";
				}
				else if (closedMember)
				{
					state._isContinuation = false;
				}

				// Every type closed here leaves its TypeScope entry. Locals are cleared only for
				// class, struct and module.
				if (closedClass || closedStruct || closedModule || closedInterface)
				{
					TypeScope.Instance.CloseType();
				}

				if (closedClass || closedStruct || closedModule)
				{
					UserSymbolTracker.Instance.ClearLocals();
				}
				else if (closedNamespace && TypeScope.Instance.NamespaceCount > 0)
				{
					string closedNamespaceName = TypeScope.Instance.CloseNamespace();
					// After the outermost namespace closes, the HasWarnings flag set in
					// ConvertNamespaceDeclaration is reset. If that namespace was the XAML project
					// class and removal is enabled, the closing line is dropped to match the
					// header that was skipped.
					if (!Conversion.Session.IsWebConversion && TypeScope.Instance.NamespaceName.Length == 0 && state.HasWarnings)
					{
						state.HasWarnings = false;
						if (closedNamespaceName == SharedProjectFileConversion.Instance.XamlProjectClass && Options.ConversionOptions.RemoveXamlProjectClassNamespaces)
						{
							skipLine = true;
							return;
						}
					}
				}

				// Pending notes are written before the End line unless the caller asked to hold
				// them.
				if (!suppressFlush)
				{
					Notes.AppendPending(output);
				}

				if (closedBlock != null)
				{
					closedBlock.WriteClosingLine(lines, lineIndex, output, context, ref pendingComment);
				}

				// Locals deeper than the remaining stack depth plus one are dropped. For example,
				// with two blocks left, entries tracked above depth three go away.
				UserSymbolTracker.Instance.TrimLocals(state.BlockStack.Count + 1);
				skipLine = true;
			}
			else
			{
				// A stray closing brace with an empty stack still trims locals, and the line is
				// not skipped.
				UserSymbolTracker.Instance.TrimLocals(state.BlockStack.Count + 1);
			}
		}
		else
		{
			if (state.BlockStack.Count > 0)
			{
				if (emitsPendingText)
				{
					// Writes the footer text of the nearest enclosing loop at this line's indent,
					// when it has one.
					OpenBlock pendingBlock = FindEnclosingLoop(state.BlockStack);
					if (pendingBlock != null && pendingBlock.WhileFooter.Length > 0)
					{
						output.Append("\r\n" + StringHelper.GetIndent(line) + pendingBlock.WhileFooter.TrimStart());
					}
				}

				// A break statement becomes "Exit Select" unless it is redundant. A break directly
				// before case, default or the switch's closing brace is dropped, because a Select
				// Case branch ends on its own.
				if (needsKeywordRewrite)
				{
					int nextIndex = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);
					if (nextIndex > -1)
					{
						if (StringHelper.StartsWithAt(lines[nextIndex], 0, CSharpKeywords.Case, true, true) || StringHelper.StartsWithAt(lines[nextIndex], 0, CSharpKeywords.Default, true, true))
						{
							skipLine = true;
							return;
						}

						// Stack.ToArray lists the most recently pushed block first, so index 0 is
						// the innermost block and index 1 is its parent.
						OpenBlock[] openBlocks = state.BlockStack.ToArray();
						OpenBlock innerBlock = openBlocks[0];
						OpenBlock outerBlock;
						if (state.BlockStack.Count > 1)
						{
							outerBlock = openBlocks[1];
						}
						else
						{
							outerBlock = null;
						}

						if (innerBlock.BlockType == BlockType.SwitchBlock && innerBlock.State == BlockState.WaitingForClosingBrace && StringHelper.StartsWithAt(lines[nextIndex], 0, '}', true))
						{
							skipLine = true;
							return;
						}

						// This covers a braced case body, meaning an UnknownBlock inside a switch,
						// whose break comes just before the body's closing brace.
						if (outerBlock != null && outerBlock.BlockType == BlockType.SwitchBlock && outerBlock.State == BlockState.WaitingForClosingBrace && innerBlock.BlockType == BlockType.UnknownBlock && innerBlock.State == BlockState.WaitingForClosingBrace && StringHelper.StartsWithAt(lines[nextIndex], 0, '}', true))
						{
							skipLine = true;
							return;
						}

						line = StringHelper.ReplaceWord(line, CSharpKeywords.Break, VBKeywords.ExitSelect, false, true);
					}
				}
			}

			if (isElse)
			{
				// An else line pushes an ElseBlock. It gets no directive context when the
				// preceding code line is an "#If " directive.
				RemoveOpeningBrace(lines, lineIndex);
				int previousIndex = ExpressionHelper.FindPreviousCodeLine(lines, lineIndex - 1);
				if (previousIndex > -1 && StringHelper.StartsWithAt(lines[previousIndex], 0, "#If ", true, true))
				{
					state.BlockStack.Push(new OpenBlock(BlockType.ElseBlock, StringHelper.GetIndent(line), null));
					return;
				}

				state.BlockStack.Push(new OpenBlock(BlockType.ElseBlock, StringHelper.GetIndent(line), context));
			}
			else if (isTry)
			{
				// Setting _isLambdaBody here changes how a later bare opening brace is handled in
				// the opening-brace branch.
				state._isLambdaBody = true;
				state.BlockStack.Push(new OpenBlock(BlockType.TryBlock, StringHelper.GetIndent(line), null));
			}
			else if (isCatch)
			{
				state.BlockStack.Push(new OpenBlock(BlockType.CatchBlock, StringHelper.GetIndent(line), null));
			}
			else if (isFinally)
			{
				state.BlockStack.Push(new OpenBlock(BlockType.FinallyBlock, StringHelper.GetIndent(line), null));
			}
			else if (isGet)
			{
				state._isLambdaBody = true;
				state.BlockStack.Push(new OpenBlock(BlockType.GetBlock, StringHelper.GetIndent(line), null));
			}
			else if (isSet)
			{
				state._isLambdaBody = true;
				state.BlockStack.Push(new OpenBlock(BlockType.SetBlock, StringHelper.GetIndent(line), null));
				string propertyType;
				string arraySuffix = "";
				// Splits the property type into an array suffix and generic arguments so that
				// "value" can be tracked as a typed local. For example, "Foo(Of T)[]" gives
				// arraySuffix "[]", baseTypeName "Foo" and typeArguments "(Of T)".
				if (StringHelper.EndsWith(state.CurrentTypeName, ']'))
				{
					int bracketIndex = BracketHelper.FindOpeningBracket(state.CurrentTypeName, state.CurrentTypeName.Length - 1);
					if (bracketIndex > -1)
					{
						arraySuffix = state.CurrentTypeName.Substring(bracketIndex);
						propertyType = state.CurrentTypeName.Substring(0, bracketIndex).TrimEnd();
					}
					else
					{
						propertyType = state.CurrentTypeName;
					}
				}
				else
				{
					propertyType = state.CurrentTypeName;
				}

				string typeArguments = "";
				string baseTypeName;
				int ofIndex = StringHelper.IndexOf(propertyType, "(Of ");
				if (ofIndex > -1)
				{
					baseTypeName = propertyType.Substring(0, ofIndex).TrimEnd();
					int closeIndex = BracketHelper.FindClosingBracket(propertyType, ofIndex);
					if (closeIndex > -1)
					{
						typeArguments = propertyType.Substring(ofIndex, 1 + closeIndex - ofIndex);
					}
				}
				else
				{
					baseTypeName = propertyType;
				}

				UserSymbolTracker.Instance.TrackLocal(CSharpKeywords.Value, true, baseTypeName, state.BlockStack.Count, false, typeArguments, arraySuffix, false, "", false, false);
				// Visual Basic setters declare their parameter, so "(value As Type)" is appended,
				// with ByVal unless ExplicitSetterParameter is set. Nothing is added when the type
				// is unknown.
				if (state.CurrentTypeName.Length > 0)
				{
					if (Options.ConversionOptions.ExplicitSetterParameter)
					{
						line = line + "(" + CSharpKeywords.Value + " " + VBKeywords.As + " " + state.CurrentTypeName + ")";
					}
					else
					{
						line = line + "(" + VBKeywords.ByVal + " " + CSharpKeywords.Value + " " + VBKeywords.As + " " + state.CurrentTypeName + ")";
					}
				}
			}
			else if (isDoWhile)
			{
				state._isLambdaBody = true;
				// The do line is joined with its trailing while before the block is pushed.
				BlockBraces.JoinDoWhileEnd(lines, lineIndex);
				state.BlockStack.Push(new OpenBlock(BlockType.DoWhileBlock, StringHelper.GetIndent(line), null));
			}
			else if (isChecked)
			{
				state._isLambdaBody = true;
				state.BlockStack.Push(new OpenBlock(BlockType.CheckedBlock, StringHelper.GetIndent(line), null));
				Notes.Add(ControlFlags.CheckedBlock);
				// Visual Basic has no checked or unchecked statement, so the keyword line is
				// commented out and a note is recorded. The block still takes the following
				// braces.
				line = CodeComments.CommentOut(line);
			}
			else if (isUnchecked)
			{
				state._isLambdaBody = true;
				state.BlockStack.Push(new OpenBlock(BlockType.UncheckedBlock, StringHelper.GetIndent(line), null));
				Notes.Add(ControlFlags.UncheckedBlock);
				line = CodeComments.CommentOut(line);
			}
			else if (isUnsafe)
			{
				state._isLambdaBody = true;
				Notes.Add(ControlFlags.CSharpUnsafeCode);
				// An unsafe block is commented out as a whole and no stack entry is pushed.
				BlockBraces.CommentOutBlock(ref line, lines, lineIndex);
			}
			else if (isEventAdd || isEventRemove)
			{
				state._isLambdaBody = true;
				string parameterClause;
				// _prefixText holds the event's delegate type here. It becomes the accessor's
				// value parameter and is tracked as a local at depth zero.
				if (state._prefixText.Length > 0)
				{
					if (Options.ConversionOptions.ExplicitSetterParameter)
					{
						parameterClause = "(" + CSharpKeywords.Value + " " + VBKeywords.As + " " + state._prefixText + ")";
					}
					else
					{
						parameterClause = "(" + VBKeywords.ByVal + " " + CSharpKeywords.Value + " " + VBKeywords.As + " " + state._prefixText + ")";
					}
					UserSymbolTracker.Instance.TrackLocal(CSharpKeywords.Value, true, state._prefixText, 0, false, "", "", false, "", false, false);
				}
				else
				{
					parameterClause = "";
				}

				if (isEventAdd)
				{
					// The C# accessor keyword is replaced by AddHandler or RemoveHandler followed
					// by the parameter clause.
					line = StringHelper.Replace(line, "add", VBKeywords.AddHandler + parameterClause, false, true);
					state.BlockStack.Push(new OpenBlock(BlockType.EventAddHandlerBlock, StringHelper.GetIndent(line), null));
				}
				else if (isEventRemove)
				{
					line = StringHelper.Replace(line, "remove", VBKeywords.RemoveHandler + parameterClause, false, true);
					state.BlockStack.Push(new OpenBlock(BlockType.EventRemoveHandlerBlock, StringHelper.GetIndent(line), null));
				}
			}
		}
	}

	/// <summary>
	/// Returns a parameter list for a delegate with the given type-parameter count. Delegates
	/// declared in the converted code are checked first, then those known to the converter, and
	/// null is returned when neither matches.
	/// </summary>
	private static string GetDelegateParameterList(string delegateName, int typeParameterCount)
	{
		if (UserSymbolTracker.Instance.IsDelegateType(delegateName, typeParameterCount))
		{
			return UserSymbolTracker.Instance.GetDelegateParameters(delegateName, typeParameterCount);
		}

		if (CSConvert.Converter.IsDelegateType(delegateName, typeParameterCount))
		{
			return CSConvert.Converter.GetDelegateParameterList(delegateName, typeParameterCount);
		}

		return null;
	}

	/// <summary>
	/// Opens a namespace in TypeScope and pushes its block. It sets _pendingText to the declared
	/// name.
	/// </summary>
	private static void ConvertNamespaceDeclaration(ref string line, MainPass state, StringBuilder output, out bool skipLine)
	{
		skipLine = false;
		state._isStatementStart = true;
		line = StringHelper.Replace(line, "namespace", "Namespace", false, true);
		// The name is the text after the keyword. For "namespace App.Views", _pendingText is
		// "App.Views".
		state._pendingText = line.Trim().Substring("namespace".Length).Trim();
		TypeScope.Instance.OpenNamespace(state._pendingText);
		state.BlockStack.Push(new OpenBlock(BlockType.NamespaceBlock, StringHelper.GetIndent(line), null));
		if (!Conversion.Session.IsWebConversion && state._isSingleLine && Options.ConversionOptions.RemoveXamlProjectClassNamespaces && SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0)
		{
			output.Append("\r\nEnd Namespace\r\n");
		}

        // _isSingleLine is cleared after the check above so that it applies to this declaration
        // only.
        state._isSingleLine = false;
		if (!Conversion.Session.IsWebConversion && SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0)
		{
			// A namespace equal to the XAML project class sets HasWarnings and, when removal is
			// enabled, is skipped. The closing-brace branch skips its End line under the same
			// conditions.
			if (TypeScope.Instance.NamespaceName == SharedProjectFileConversion.Instance.XamlProjectClass)
			{
				state.HasWarnings = true;
				if (Options.ConversionOptions.RemoveXamlProjectClassNamespaces)
				{
					skipLine = true;
					return;
				}
			}
			else
			{
				// A top-level namespace under the XAML project class loses that prefix. With
				// project class "App", "App.Views" becomes "Views".
				if (StringHelper.StartsWith(TypeScope.Instance.NamespaceName, SharedProjectFileConversion.Instance.XamlProjectClass + ".") && state._pendingText == TypeScope.Instance.NamespaceName)
				{
					state.HasWarnings = true;
					if (Options.ConversionOptions.RemoveXamlProjectClassNamespaces)
					{
						line = StringHelper.ReplaceWord(line, SharedProjectFileConversion.Instance.XamlProjectClass + ".", "", false, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts a using directive to an Imports line. Duplicates, ignored namespaces and the
	/// project's Properties namespace are dropped.
	/// </summary>
	private static void ConvertUsingDirective(ref string line, MainPass state, StringBuilder output, out bool skipLine)
	{
		skipLine = false;
		// The replacement count taken before parsing shows whether GetNamespaceStrings added an
		// entry for this directive.
		int previousImportCount = state.Replacements.Count;
		bool isIgnored;
		string importedNamespace, extraText;
		StatementsCS.GetNamespaceStrings(ref line, state.TypeMappings, state.Replacements, out isIgnored, out importedNamespace, out extraText);
		if (SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0 && importedNamespace == SharedProjectFileConversion.Instance.XamlProjectClass + ".Properties")
		{
			state.WasModified = true;
			skipLine = true;
			return;
		}

        if (isIgnored)
		{
			line = "ignore";
			skipLine = true;
			return;
		}

		bool addedImport = state.Replacements.Count > previousImportCount;
		// A namespace already imported is skipped unless the line is an alias, which contains '='.
		if (state._declaredNames.Contains(importedNamespace) && line.IndexOf('=') == -1)
		{
			skipLine = true;
			return;
		}

		if (!state._declaredNames.Contains(importedNamespace))
		{
			state._declaredNames.Add(importedNamespace);
		}

		// At statement start the Imports line goes to the top of the output, unless a replacement
		// entry was added, in which case it is appended in place.
		if (state._isStatementStart)
		{
			Notes.AppendPending(output);
			if (addedImport)
			{
				output.Append("\r\n" + line);
			}
			else
			{
				if (!addedImport && !UsingTracker.IsDeclaredNamespace(importedNamespace))
				{
					string currentNamespace = TypeScope.Instance.NamespaceName;
					bool found = false;
					string candidatePrefix = currentNamespace;
					// Tries to qualify the import against each enclosing namespace prefix, from
					// the longest to the shortest. With current namespace "A.B" and import "C", it
					// tests "A.B.C" and then "A.C", and stops when no dot is left.
					while (!found)
					{
						// Cancellation exits at once, leaving the line unskipped.
						if (App.IsCancelled)
						{
							return;
						}

						string qualifiedName = candidatePrefix + "." + importedNamespace;
						if (UsingTracker.IsDeclaredNamespace(qualifiedName))
						{
							line = StringHelper.ReplaceWord(line, importedNamespace, qualifiedName, false, true);
							UsingTracker.RemoveImport(importedNamespace);
							UsingTracker.AddImport(qualifiedName);
							found = true;
						}
						else
						{
							int dotIndex = candidatePrefix.LastIndexOf('.');
							if (dotIndex > -1)
							{
								candidatePrefix = candidatePrefix.Substring(0, dotIndex);
							}
							else
							{
								break;
							}
						}
					}
				}

				// Output that already starts with Imports gets one line break after the new line.
				// Otherwise a blank line separates the imports from the code that follows.
				if (StringHelper.StartsWithAt(output.ToString(), 0, "Imports ", true, true))
				{
					output.Insert(0, line.TrimStart() + "\r\n");
				}
				else
				{
					output.Insert(0, line.TrimStart() + "\r\n\r\n");
				}
			}

			skipLine = true;
		}
		else
		{
			// Outside statement start, only the extra text from parsing is appended, and the line
			// itself is kept.
			if (extraText.Length > 0)
			{
				output.Append("\r\n" + extraText);
			}
		}
	}

	/// <summary>
	/// Converts an interface declaration, pushes its block and opens it in TypeScope. An unsafe
	/// interface is commented out as a whole and skipped.
	/// </summary>
	private static void ConvertInterfaceHeader(ref string line, MainPass state, List<string> lines, int lineIndex, ref string trailingText, out bool skipLine)
	{
		skipLine = false;
		state._isStatementStart = true;

		if (DeclarationAnalyzer.IsUnsafe(line))
		{
			BlockBraces.CommentOutBlock(ref line, lines, lineIndex);
			skipLine = true;
			return;
		}

		List<string> typeParameters;
		Dictionary<string, List<string>> constraints;
		DeclarationAnalyzer.GetTypeParameters(GenericArguments.GetTypeParameterClause(line), out typeParameters, out constraints);

		// The interface name stays in _currentLine until the closing brace reports
		// closedInterface.
		state._currentLine = DeclarationAnalyzer.GetInterfaceName(line);
		ProjectType typeInfo = FindStructType(state._currentLine, typeParameters);

		string extraText;
		TypeHeaderConverter.ConvertInterfaceHeader(ref line, typeInfo, out extraText);

		state.BlockStack.Push(new OpenBlock(BlockType.InterfaceBlock, StringHelper.GetIndent(line), null));
		if (extraText.Length > 0)
		{
			// Extra header text is queued in trailingText, one indent unit deeper than the
			// declaration.
			trailingText = trailingText + "\r\n" + StringHelper.GetIndent(line) + Indentation.Unit + extraText;
		}

		TypeScope.Instance.OpenType(state._currentLine, typeParameters, constraints, TypeOrNamespaceType.InterfaceType, false, new List<string>(), false, StringHelper.GetIndent(line), false);
	}
}
