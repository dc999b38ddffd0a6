/*
 * Converts C# source text into VB text one line at a time and returns all of it as a single
 * string. Execute splits the input into a mutable list of lines that helpers may insert into, join
 * or mark "ignore". It passes each line through the local ConvertLine, which classifies the
 * statement and runs the rewrite passes allowed for that statement type. It then appends the
 * result, along with attributes, trailing comments and queued text, to one StringBuilder. State is
 * shared through a MainPass instance (open blocks, replacements, queued output) and singletons
 * such as TypeScope.Instance and UserSymbolTracker.Instance. ProcessDirective saves and restores
 * that state across #If branches, and three small helpers finish the text.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed partial class MainPass
{
	/// <summary>
	/// A nested call reuses the static _current instance and skips the global resets, progress
	/// updates and pending-note output. Otherwise, a fresh instance gets _isLambdaBody from
	/// startInCodeBlock. Cancellation returns an empty string, discarding any partial output.
	/// </summary>
	public static string Execute(string code, bool isNested, bool trackIndent, bool startInCodeBlock, string fileName)
	{
		int TickCount = Environment.TickCount;
		StringBuilder Converted = new StringBuilder();
		MainPass cvm;
		// When isNested is true but _current is null, this falls back to a fresh instance, so
		// startInCodeBlock still takes effect.
		if (isNested && _current != null)
		{
			cvm = _current;
		}
		else
		{
			cvm = new MainPass();
			cvm._isLambdaBody = startInCodeBlock;
		}
		// These stacks hold the saved converter states and type scopes for open #If directives.
		// ProcessDirective is their only user in this code.
		Stack<MainPass> CVMs = new Stack<MainPass>();
		Stack<TypeScope> Visiting = new Stack<TypeScope>();

		// Helpers receive this list and the current index. They can insert lines or overwrite
		// lines with "ignore", so the loop re-reads Lines.Count on every pass.
		List<string> Lines = new List<string>(StringHelper.SplitLines(code));
		DirectiveState CommentTracker = new DirectiveState();

		bool TrackVariables;
		int line;

		// Only a top-level call resets the type scope, the conversion state and the type tables,
		// and only it loads the defaults. A nested call keeps whatever the outer call has built
		// up.
		if (!isNested) // not reusing it.
		{
			TypeScope.Instance.Reset(false, fileName);
			cvm.KeepGetItem = Options.ConversionOptions.KeepGetItem;
			ConversionState.Initialize();
			ConversionState.ClearTypes();
			ConversionState.LoadDefaults();
			// the project's global usings: where the converted project imports them (SharedProjectFileConversion.ConvertOptions)
			// they are only registered, else they become the file's own
			if (App.IsInstantCSharp && LorriVik.GlobalUsings.HasUsings)
			{
				// Each global using goes through GetNamespaceStrings only for its side effect of
				// filling cvm.TypeMappings and cvm.Replacements; the pattern and the out values
				// are discarded.
				foreach (LorriVik.UsingDirective rule in LorriVik.GlobalUsings.Usings)
				{
					string pattern = rule.Text;
					StatementsCS.GetNamespaceStrings(ref pattern, cvm.TypeMappings, cvm.Replacements, out _, out _, out _);
				}
			}
			else
			{
				// Here the usings are inserted into Lines, so the loop below converts them as if
				// the file had written them.
				LorriVik.GlobalUsings.InsertUsings(Lines);
			}
		}

		// One flag drives both the per-line logging inside ConvertLine and the timing record after
		// the loop.
		TrackVariables = ConversionLog.Enabled;

		// The index starts at -1 and is incremented first thing in the try. A continue, or an
		// exception thrown while converting a line, therefore still moves on to the next line.
		// With three lines, line takes the values 0, 1 and 2.
		line = -1;
		while (line < Lines.Count - 1)
		{
			if (App.IsCancelled)
			{
				return "";
			}
			if (!isNested)
			{
				Notes.UpdateProgress();
			}

			// These per-line values are reset on every pass. ConvertLine sets them through the
			// closure, and the output code after it reads them.
			string TagPlusParams = "";
			bool inUncheckedRange = false;
			bool hasAttributes = false;
			string attributeLines = "";
			string attributeComment = "";
			string attribute = "";
			bool inExtension = false;
			string constraint = "";
			bool isClassLevel = false;
			string partialMethodText = "";
			string declareText = "";
			bool processed = false;
			bool isDeclaration = false;
			bool isExpandableProp = false;
			bool changedToEndIf = false;

			try
			{
				line++;
				// originalLine starts at the current index and is passed by ref to the helpers
				// that join or consume later lines.
				int originalLine = line;
				string theLine = Lines[line].TrimEnd('\r');

				// An earlier line can replace a later one with "ignore", as the using(Nothing)
				// case does with its braces. Such a line produces no output.
				if (theLine == "ignore")
				{
					continue;
				}

				if (!isNested)
				{
					// CurrentLine is the static copy of the source line. It is used later when a
					// whole statement or an attribute comment has to be emitted commented out.
					CurrentLine = theLine;
				}

				// Returns false when the line produces no output of its own.
				bool ConvertLine()
				{
					// A line starting with "Dim " returns before any conversion runs, so it is
					// emitted as it stands.
					if (StringHelper.StartsWithAt(theLine, 0, "Dim ", true, true))
					{
						return true;
					}

					NormalizeComment(ref theLine);

					if (TrackVariables)
					{
						ConversionLog.WriteLine(theLine, "MainPass.Execute", fileName, isNested);
					}

					// The non-short-circuit '|' evaluates both operands, so the indent is recorded
					// for every top-level line and for nested lines when trackIndent is set.
					if (!isNested | trackIndent)
					{
						Notes.CurrentIndent = StringHelper.GetIndent(theLine);
					}

					// This applies when the root-namespace option is on and a XAML project class
					// is set. With warnings, lines inside that namespace lose one indentation
					// unit. Otherwise, in single-line mode, every non-empty line except a
					// namespace line gains one unit, which matches the End Namespace appended
					// after the loop.
					if (!IsSnippet && Options.ConversionOptions.UseRootNamespace && SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0)
					{
						if (cvm.HasWarnings)
						{
							if (TypeScope.Instance.NamespaceName == SharedProjectFileConversion.Instance.XamlProjectClass
							    && StringHelper.StartsWith(theLine, Indentation.Unit))
							{
								theLine = theLine.Substring(Indentation.Unit.Length);
							}
						}
						else if (theLine.Length > 0 && cvm._isSingleLine && !StringHelper.StartsWithAt(theLine, 0, "namespace ", true, true))
						{
							theLine = Indentation.Unit + theLine;
						}
					}

					// _outputLines collects extra text produced while converting this line. It is
					// written out after the line and cleared again.
					cvm._outputLines.Clear();
					if (!isNested)
					{
						cvm.StatementsBeforeLine.Clear();
					}

					// Comment lines are emitted without conversion.
					if (StringHelper.StartsWithAt(theLine, 0, CodeComments.LineCommentToken, true, true))
					{
						return true;
					}

					// Region lines are commented out inside a code block. Other directives are
					// first rewritten by GetPreprocessorStatements, so the tracker and
					// ProcessDirective see the rewritten text and match it against "#If ", "#Else"
					// and "#End If".
					if (theLine.IndexOf('#') > -1 && StringHelper.StartsWithAt(theLine, 0, '#', true))
					{
						if (StringHelper.StartsWithAt(theLine, 0, "#Region", true, true) || StringHelper.StartsWithAt(theLine, 0, "#End Region", true, true))
						{
							if (cvm._isLambdaBody)
							{
								theLine = CodeComments.CommentOut(theLine);
							}
						}
						else
						{
							StatementsCS.GetPreprocessorStatements(ref theLine);
						}

						CommentTracker.ApplyDirective(theLine.TrimStart());
						ProcessDirective(theLine.TrimStart(), CVMs, ref cvm, Visiting);
						return true;
					}

					// Blank lines are emitted as they are.
					if (theLine.Trim().Length == 0)
					{
						return true;
					}

					// Whitespace is removed before the match, so "fixed (" and "fixed(" both
					// qualify. The header is commented out, and a FixedBlock is pushed so the
					// block's closing line has an open block to match.
					if (theLine.IndexOf('(') > -1 && StringHelper.StartsWith(StringHelper.RemoveWhitespace(theLine), "fixed("))
					{
						cvm._isLambdaBody = true;
						cvm.BlockStack.Push(new OpenBlock(BlockType.FixedBlock, StringHelper.GetIndent(theLine), null));
						Notes.Add(ControlFlags.FixedBlock);
						theLine = CodeComments.CommentOut(theLine);
						return true;
					}

					// extern alias only adds its note; the line is returned without further
					// conversion.
					if (StringHelper.StartsWithAt(theLine, 0, "extern alias", true, true))
					{
						Notes.Add(ControlFlags.ExternAlias);
						return true;
					}

					// The trailing comment is moved into TagPlusParams, so the passes below see
					// only code. It is re-attached after the converted line with the line-comment
					// token.
					CodeComments.SplitTrailingComment(ref theLine, out TagPlusParams);

					ConversionState.ResetLine();

					// Continued lines are joined before the replacements and the statement
					// analysis, so those passes see the whole statement.
					if (Options.ConversionOptions.JoinContinuedLines)
					{
						JoinContinuedLines(ref theLine, Lines, line, ref originalLine);
					}

					ConvertTuplesStructureToArray(ref theLine);
					// Tracked type mappings and replacements are applied here on the C# text, and
					// the replacements run again at the end on the converted text.
					LinePreprocessor.ReplaceTrackedVariables(ref theLine, cvm.TypeMappings);
					LinePreprocessor.ReplaceTrackedVariables(ref theLine, cvm.Replacements);
					LinePreprocessor.AppendContinuation(ref theLine, Lines, line, ref TagPlusParams);

					StringInterpolation.ToStringFormat(ref theLine, Lines, line);

					LambdaConverter.ExtractLambdaBodies(ref theLine, Lines, line, ref originalLine, cvm, Converted);

					PrepareCondition(ref theLine, out _);

					// Leading attributes are split off here. doneStructToArray ends the line
					// early, emitting whatever text is left.
					if (theLine.IndexOf('[') > -1 && StringHelper.StartsWithAt(theLine, 0, '[', true))
					{
						ExtractAttributes(ref theLine, Lines, line, out hasAttributes, out attributeLines, out attribute, out bool doneStructToArray, out attributeComment);

						if (doneStructToArray)
						{
							return true;
						}
					}

					// CurrentLine is refreshed after joining and preprocessing, so any
					// commented-out copy made from it later reflects the whole statement.
					if (!isNested)
					{
						CurrentLine = theLine;
					}

					PrepareLine(ref theLine);

					// ConvertKeywordLine can finish the line itself. noReplacementCSharpCode means
					// nothing is appended, and handledMethod means theLine is appended without the
					// passes below.
					ConvertKeywordLine(ref theLine, cvm, out bool handledMethod, out bool noReplacementCSharpCode, isNested, Converted, Lines, line, ref originalLine, ref TagPlusParams,
						ref changedToEndIf, CommentTracker);

					if (noReplacementCSharpCode)
					{
						return false;
					}

					if (handledMethod)
					{
						return true;
					}

					bool isSub = false;
					bool isFunction = false;
					// _isContinuation is set when an enum header is met, so the enum's member
					// lines reach ConvertEnumMembers first. When that call handles a line, it has
					// already written to Converted, so false is returned.
					if (cvm._isContinuation)
					{
						ConvertEnumMembers(theLine, Converted, ref TagPlusParams, hasAttributes, attributeLines, out bool enumHandled);

						if (enumHandled)
						{
							return false;
						}
					}
					else if (TypeScope.Instance.CurrentKind == TypeOrNamespaceType.InterfaceType)
					{
						// The trailing ';' is removed first, so the member is analysed as a bare
						// signature. A line that held only ';' becomes blank and is emitted as
						// such.
						theLine = theLine.TrimEnd(';', ' ');
						if (theLine.Length == 0)
						{
							return true;
						}
						StatementType ACVMSC = DeclarationAnalyzer.GetDeclarationType(theLine, BlockScanner.IsBlockStart(theLine, Lines, line), "", out _);
						if (ACVMSC == StatementType.FieldDeclaration)
						{
							theLine = CodeComments.CommentOut(theLine);
							Notes.Add(ControlFlags.NoEquivalentToInterfaceFields);
							return true;
						}
						if (ACVMSC == StatementType.MethodHeader)
						{
							BlockBraces.CommentOutBlock(ref theLine, Lines, line);
							if (StringHelper.IndexOfWord(theLine, CSharpKeywords.Static, 0, true) > -1)
							{
								Notes.Add(ControlFlags.NoEquivalentToInterfaceStaticMethods);
							}
							else if (StringHelper.IndexOfWord(theLine, CSharpKeywords.Private, 0, true) > -1)
							{
								Notes.Add(ControlFlags.NoEquivalentToInterfacePrivateMethods);
							}
							else
							{
								Notes.Add(ControlFlags.NoEquivalentToInterfaceDefaultMethods);
							}
							return true;
						}
						if (DeclarationAnalyzer.IsUnsafe(theLine))
						{
							theLine = CodeComments.CommentOut(theLine);
							return true;
						}
						if (ACVMSC == StatementType.EventDeclaration)
						{
							ConvertEventDeclaration(ref theLine, cvm, true, false, Lines, line);
							LinePreprocessor.ReplaceTrackedVariables(ref theLine, cvm.Replacements);
							ConvertToVBFunctions(ref theLine);
							return true;
						}
						if (!DeclarationAnalyzer.IsTypeDeclarationType(ACVMSC))
						{
							if (DeclarationAnalyzer.IsDelegateDeclaration(theLine))
							{
								Notes.Add(ControlFlags.InterfaceNestedTypes);
								theLine = CodeComments.CommentOut(theLine);
								return true;
							}

							// Leading attributes are pushed as the current member while the
							// declaration is converted, and popped afterwards.
							TypeScope.Instance.PushMember(StringHelper.GetLeadingAttributes(Lines, line));

							ConvertAbstract(ref theLine, out bool isAbstract);
							if (isAbstract)
							{
								return true;
							}

							MethodDeclarationConverter.ConvertDeclaration(ref theLine, Lines, line, Converted, out _, "", false, ACVMSC == StatementType.AutomaticProperty, true, out _, attribute, null, "", 0, out _, false, null, out _, out inExtension, false, null, out _, out _);

							TypeScope.Instance.PopMember();
							attribute = "";
							// The isSub and isFunction flags make the code below skip the ';'
							// handling and force the statement type, so the converted member is
							// not analysed a second time.
							if (ACVMSC == StatementType.AutomaticProperty)
							{
								isFunction = true;
							}
							else
							{
								isSub = true;
							}
						}
					}

					// For all other lines one trailing ';' run is removed, together with spaces. A
					// line left empty returns true and is emitted blank.
					bool endsWithSemicolon;
					if (isSub | isFunction)
					{
						endsWithSemicolon = false;
					}
					else
					{
						endsWithSemicolon = StringHelper.EndsWith(theLine, ';');
						if (endsWithSemicolon)
						{
							theLine = theLine.TrimEnd(';', ' ');
						}
						if (theLine.Trim().Length == 0)
						{
							return true;
						}
					}

					StatementType CSharpStatement;
					// Inside a code block every line is treated as a statement (Other) and never
					// goes through declaration analysis. Any Other statement further down sets
					// _isLambdaBody.
					if (cvm._isLambdaBody)
					{
						CSharpStatement = StatementType.Other;
					}
					else if (isSub)
					{
						CSharpStatement = StatementType.MethodHeader;
					}
					else if (isFunction)
					{
						CSharpStatement = StatementType.AutomaticProperty;
					}
					else
					{
						// hasBody records whether a block follows the line. GetDeclarationType
						// uses it, and the record and method-header cases below use it too.
						bool hasBody = BlockScanner.IsBlockStart(theLine, Lines, line);
						CSharpStatement = DeclarationAnalyzer.GetDeclarationType(theLine, hasBody, TypeScope.Instance.GetTypeName(), out bool isShared);

						if (CSharpStatement != StatementType.Other)
						{
							// the declaration converters below take a nullable type in its Nullable(Of T) form
							ConvertNullables(ref theLine);
						}

						// Each case either finishes the line by returning, or breaks with
						// CSharpStatement set. That value then selects which of the passes below
						// apply.
						switch (CSharpStatement)
						{
							case StatementType.PartialMethodDefinition:
								ConvertMethodSignature(ref theLine, Lines, line, Converted, ref attribute, out inExtension, out partialMethodText, out bool partialDone);

								if (partialDone)
								{
									return true;
								}

								break;
							case StatementType.AbstractMethodHeader:
								ConvertMethodHeader(ref theLine, Lines, line, Converted, ref attribute, out inExtension, out bool abstractDone);

								if (abstractDone)
								{
									return true;
								}

								break;
							// propertyDone emits theLine directly. propertyHandled means the
							// property text is already in Converted, so only the pending notes are
							// flushed and nothing more is appended.
							case StatementType.AutomaticProperty:
								ConvertAutomaticProperty(ref theLine, cvm, Converted, Lines, line, hasAttributes, attributeLines, ref attribute, out inExtension, out bool propertyHandled, out bool propertyDone, CommentTracker);

								if (propertyDone)
								{
									return true;
								}

								if (propertyHandled)
								{
									Notes.AppendPending(Converted);
									return false;
								}

								break;
							case StatementType.APIDeclaration:
								ConvertApiDeclaration(ref theLine, Lines, line, Converted, attributeComment, ref hasAttributes, ref attributeLines, ref attribute, out inExtension, out declareText, out bool declareDone);

								if (declareDone)
								{
									return true;
								}

								break;
							case StatementType.DelegateDeclaration:
								// Type-level declarations (delegates, classes, structures,
								// interfaces and enums) call BeginGlobalNamespace first. It
								// receives Converted and can write there before the header.
								BeginGlobalNamespace(ref theLine, cvm, Converted);
								ConvertDelegateDeclaration(ref theLine, cvm, Lines, line, Converted, ref attribute, out inExtension, out bool delegateDone);

								if (delegateDone)
								{
									return true;
								}

								break;
							// methodSkipped appends nothing for the line, while methodDone appends
							// theLine without the passes below.
							case StatementType.MethodHeader:
								BeginMember(ref theLine, cvm, hasBody, Converted, Lines, line, out inExtension, ref hasAttributes, ref attributeLines, ref attribute, out bool methodSkipped, out bool methodDone);

								if (methodSkipped)
								{
									return false;
								}
								else if (methodDone)
								{
									return true;
								}

								break;
							case StatementType.ClassHeader:
								BeginGlobalNamespace(ref theLine, cvm, Converted);
								ConvertClassHeader(ref theLine, cvm, Lines, line, ref constraint, ref isClassLevel, out bool classDone);

								if (classDone)
								{
									return true;
								}

								break;
							case StatementType.StructureHeader:
								BeginGlobalNamespace(ref theLine, cvm, Converted);
								ConvertStructHeader(ref theLine, cvm, Lines, line, ref constraint, out bool doConvertStructToTuple);

								if (doConvertStructToTuple)
								{
									return true;
								}

								break;
							case StatementType.InterfaceHeader:
								BeginGlobalNamespace(ref theLine, cvm, Converted);
								ConvertInterfaceHeader(ref theLine, cvm, Lines, line, ref constraint, out bool interfaceDone);

								if (interfaceDone)
								{
									return true;
								}
								break;
							// Records are not converted: the header is commented out, together
							// with its whole block when it has one.
							case StatementType.RecordHeader:
								Notes.Add(ControlFlags.RecordsNotConverted);
								if (hasBody)
								{
									BlockBraces.CommentOutBlock(ref theLine, Lines, line);
								}
								else
								{
									theLine = CodeComments.CommentOut(theLine);
								}
								return true;
							// Two flags are set here. _hasPendingLine is set, and _isContinuation
							// sends later lines to ConvertEnumMembers. The EnumBlock gives the
							// closing brace an open block to end.
							case StatementType.EnumHeader:
								BeginGlobalNamespace(ref theLine, cvm, Converted);
								cvm._hasPendingLine = true;
								cvm._isContinuation = true;
								TypeHeaderConverter.ConvertEnumHeader(ref theLine);
								cvm.BlockStack.Push(new OpenBlock(BlockType.EnumBlock, StringHelper.GetIndent(theLine), null));
								break;
							case StatementType.EventDeclaration:
								// Several declarators on one event line are split apart before the
								// declaration is converted.
								SplitEventDeclarators(ref theLine, Lines, line);
								if (StringHelper.EndsWith(theLine, ';'))
								{
									theLine = theLine.TrimEnd(';');
								}

								if (DeclarationAnalyzer.IsUnsafe(theLine))
								{
									theLine = CodeComments.CommentOut(theLine);
									return true;
								}

								ConvertEventDeclaration(ref theLine, cvm, false, false, Lines, line);

								RegisterIdentifiers(theLine);
								isDeclaration = true;

								// An event carrying NonSerialized gets a note, and its attribute
								// text is emitted commented out. hasAttributes is then cleared, so
								// the attribute is not written a second time after the line.
								if (hasAttributes && attributeLines.Contains("NonSerialized"))
								{
									Notes.AddComment(Converted, ControlFlags.NonSerializedAttributeOnEvents);
									Converted.Append("\r\n" + CodeComments.CommentOut(StringHelper.GetIndent(theLine) + attributeComment));
									hasAttributes = false;
									attributeLines = "";
								}

								break;
							case StatementType.CustomEventHeader:

								if (DeclarationAnalyzer.IsUnsafe(theLine))
								{
									BlockBraces.CommentOutBlock(ref theLine, Lines, line);
									return true;
								}

								// Accessor bodies are converted as statements, and the counters
								// start again from zero for this event.
								cvm._isLambdaBody = true;
								cvm._currentCount = 0;
								cvm._currentIndex = 0;

								ConvertEventDeclaration(ref theLine, cvm, false, true, Lines, line);

								cvm.BlockStack.Push(new OpenBlock(BlockType.CustomEventBlock, StringHelper.GetIndent(theLine), null));

								break;
							case StatementType.FieldDeclaration:

								if (DeclarationAnalyzer.IsUnsafe(theLine))
								{
									theLine = CodeComments.CommentOut(theLine);
									return true;
								}

								// A field with "fixed" that ends in ']' is a fixed-size buffer. It
								// only adds a note and returns without further conversion.
								if (StringHelper.IndexOfWord(theLine, "fixed", 0, true) > -1 && StringHelper.EndsWith(theLine.TrimEnd(';', ' '), ']'))
								{
									Notes.Add(ControlFlags.FixedSizeBuffers);
									return true;
								}

								ConvertChecked(ref theLine, out inUncheckedRange);

								// isShared comes from GetDeclarationType and selects
								// tuple-declaration conversion for shared fields and local
								// conversion for the rest.
								if (isShared)
								{
									LocalVariables.ConvertTupleDeclaration(ref theLine, true);
								}
								else
								{
									LocalVariables.ConvertLocal(ref theLine, false);
								}

								isDeclaration = true;

								break;
							case StatementType.UsingDirective:
								ConvertUsingDirective(ref theLine, cvm, Converted, out bool usingHandled);

								// Here false means the converter did not write output itself, so
								// theLine is appended. True means the output is already in
								// Converted.
								if (usingHandled == false)
								{
									return true;
								}

								return false;
							case StatementType.NamespaceStatement:
								ConvertNamespaceDeclaration(ref theLine, cvm, Converted, out bool namespaceHandled);

								if (namespaceHandled == false)
								{
									return true;
								}

								return false;
						}
					}

					// From here on, each pass is gated by statement type, and each one works on
					// the output of the one before it, so reordering them changes the result.
					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration || CSharpStatement == StatementType.AutomaticProperty || CSharpStatement == StatementType.EventDeclaration)
					{
						StatementsCS.ConvertTypeRefs(ref theLine);
					}

					if (CSharpStatement == StatementType.Other)
					{
						ConvertObjectInitializers(ref theLine);

						// A with expression only gets a note: the keyword's "@" is dropped and the
						// line is commented out.
						if (StringHelper.IndexOfWord(theLine, "@with {", 0, true) > -1 || StringHelper.IndexOfWord(theLine, "@with{", 0, true) > -1)
						{
							Notes.Add(ControlFlags.WithExpressions);
							theLine = theLine.Replace("@with", "with");

							theLine = CodeComments.CommentOut(theLine);

							return true;
						}
					}

					bool doNothing = false;
					// For a statement line, IsLocalDeclaration decides whether the line is a local
					// declaration. doNothing then chooses tuple-declaration conversion over
					// ConvertField.
					isExpandableProp = CSharpStatement == StatementType.Other && IsLocalDeclaration(theLine, out doNothing);

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration || CSharpStatement == StatementType.AutomaticProperty)
					{
						ConvertDeclarationPatterns(ref theLine);
						QueryConversion.ConvertQuerySyntax(ref theLine);
						LambdaConverter.ConvertInlineLambdas(ref theLine, isExpandableProp, cvm);
						ConvertNullables(ref theLine);
						if (IsSnippet)
						{
							SnippetConverter.Register(theLine);
						}
					}

					if (CSharpStatement == StatementType.Other)
					{
						cvm._isLambdaBody = true;

						ConvertChecked(ref theLine, out inUncheckedRange);

						// A block start whose line ends in switch is a switch expression. It is
						// commented out together with the following block, using the whole source
						// statement when the call is top-level.
						if (BlockScanner.IsBlockStart(theLine, Lines, line) && StringHelper.EndsWithAt(theLine, theLine.Length - 1, CSharpKeywords.Switch, false, true))
						{
							// a switch expression: its arms are set one a line and it is commented out
							DeclarationAnalyzer.AnalyzeSwitchExpression(theLine, Lines, ExpressionHelper.FindNextCodeLine(Lines, line + 1, true), out _, out _, out _);
							Notes.Add(ControlFlags.SwitchExpressionNotConverted);
							theLine = CodeComments.CommentOut(isNested ? theLine : CurrentLine);
							CommentOutFollowingBlock(Lines, line);
							return true;
						}

						if (isExpandableProp)
						{
							if (doNothing)
							{
								LocalVariables.ConvertTupleDeclaration(ref theLine, false);
							}
							else
							{
								LocalVariables.ConvertField(ref theLine, cvm, Lines, ref originalLine);
							}
						}
						else if (IsIf(theLine))
						{
							// The brace on the next line is removed. "if (" or "if(" is replaced
							// by the VB If keyword and a space, the final character (the
							// condition's ')') is dropped, and " Then" is added. So "if (a > b)"
							// ends as If, then "a > b", then Then.
							RemoveOpeningBrace(Lines, line);
							theLine = StringHelper.Replace(theLine, CSharpKeywords.If + " (", VBKeywords.If + " ", false, true);
							theLine = StringHelper.Replace(theLine, CSharpKeywords.If + "(", VBKeywords.If + " ", false, true);

							theLine = theLine.Remove(theLine.Length - 1, 1);
							theLine = theLine + " " + VBKeywords.Then;
							int ifPos = ExpressionHelper.FindPreviousCodeLine(Lines, line - 1);
							// When the previous code line is #Else, the IfBlock is pushed without
							// the directive tracker.
							if (ifPos > -1 && StringHelper.StartsWithAt(Lines[ifPos], 0, "#Else", true, true))
							{
								cvm.BlockStack.Push(new OpenBlock(BlockType.IfBlock, StringHelper.GetIndent(theLine), null));
							}
							else
							{
								cvm.BlockStack.Push(new OpenBlock(BlockType.IfBlock, StringHelper.GetIndent(theLine), CommentTracker));
							}
						}
						else if (IsElseIf(theLine))
						{
							theLine = StringHelper.Replace(theLine, CSharpKeywords.ElseIf + " (", VBKeywords.ElseIf + " ", false, true);
							theLine = StringHelper.Replace(theLine, CSharpKeywords.ElseIf + "(", VBKeywords.ElseIf + " ", false, true);

							theLine = theLine.Remove(theLine.Length - 1, 1);
							theLine = theLine + " " + VBKeywords.Then;
							int ifPos = ExpressionHelper.FindPreviousCodeLine(Lines, line - 1);
							// As with if, the ')' is dropped and Then is appended. An ElseIfBlock
							// directly after #If is pushed without the tracker.
							if (ifPos > -1 && StringHelper.StartsWithAt(Lines[ifPos], 0, "#If ", true, true))
							{
								cvm.BlockStack.Push(new OpenBlock(BlockType.ElseIfBlock, StringHelper.GetIndent(theLine), null));
							}
							else
							{
								cvm.BlockStack.Push(new OpenBlock(BlockType.ElseIfBlock, StringHelper.GetIndent(theLine), CommentTracker));
							}
						}
						else if (IsFor(theLine))
						{
							RemoveOpeningBrace(Lines, line);
							ConvertForLoop(ref theLine, cvm, Converted, Lines, line);
						}
						else if (IsForEach(theLine, out bool awaitForEach))
						{
							// await foreach has no VB form. The await is removed for the loop
							// conversion, noted, and put back in front of the converted line.
							if (awaitForEach)
							{
								theLine = StringHelper.ReplaceWord(theLine, "await ", "", false, true);
								Notes.Add(ControlFlags.NoEquivalentToAwaitForEach);
							}

							RemoveOpeningBrace(Lines, line);
							// The keywords returned by ConvertForEach are stored on the block with
							// SetNextClosing, so they are available when the block closes.
							LoopConverter.ConvertForEach(ref theLine, cvm.BlockStack.Count, out string GetKeyword, out string SetKeyword);

							OpenBlock cvmsc = new OpenBlock(BlockType.ForEachBlock, StringHelper.GetIndent(theLine), null);

							cvmsc.SetNextClosing(SetKeyword, GetKeyword);
							cvm.BlockStack.Push(cvmsc);
							if (awaitForEach)
							{
								theLine = StringHelper.GetIndent(theLine) + "await " + theLine.TrimStart();
							}
						}
						else if (IsWhile(theLine, out bool isWhileStart, out bool isDoWhileEnd))
						{
							if (isWhileStart)
							{
								// An empty-bodied "while (x);" gets an indented ';' line inserted
								// after it, so the loop has a body line to convert.
								if (endsWithSemicolon)
								{
									Lines.Insert(line + 1, StringHelper.GetIndent(theLine) + Indentation.Unit + ";");
									endsWithSemicolon = false;
								}

								RemoveOpeningBrace(Lines, line);
								string rep = VBKeywords.DoWhile + " ";
								// Both spacings of "while (" become the do-while keyword and a
								// space, and the final ')' is removed.
								theLine = StringHelper.Replace(theLine, CSharpKeywords.While + " (", rep, false, true);
								theLine = StringHelper.Replace(theLine, CSharpKeywords.While + "(", rep, false, true);
								theLine = theLine.Remove(theLine.Length - 1, 1);
								OpenBlock cvmsc = new OpenBlock(BlockType.WhileBlock, StringHelper.GetIndent(theLine), null);
								cvm.BlockStack.Push(cvmsc);
							}
							else if (isDoWhileEnd && cvm.BlockStack.Count > 0)
							{
								// A do-while footer is converted only when the innermost block is
								// a DoWhileBlock. changedToEndIf then makes the code after
								// ConvertLine close that block.
								OpenBlock MyCVMStackContainer = cvm.BlockStack.Peek();
								if (MyCVMStackContainer.BlockType == BlockType.DoWhileBlock)
								{
									changedToEndIf = true;
									LoopConverter.ConvertLoopWhile(ref theLine, StringHelper.StartsWith(StringHelper.RemoveWhitespace(theLine.TrimStart()), "}while"), MyCVMStackContainer.WhileFooter, Converted);
								}
							}
						}
						else if (StringHelper.StartsWithAt(theLine, 0, VBKeywords.Return, true, true))
						{
							// With a helper set, the returned expression (minus ';') goes to
							// ConvertValue. The line is rebuilt from it only when ConvertValue
							// returns true.
							if (cvm._helper != null)
							{
								int index = StringHelper.IndexOfCode(theLine, VBKeywords.Return);
								if (index > -1)
								{
									string exprssn = theLine.Substring(index + VBKeywords.Return.Length).TrimStart().TrimEnd(';', ' ');

									bool removeParens = cvm._helper.ConvertValue(ref exprssn);
									if (removeParens)
									{
										theLine = StringHelper.GetIndent(theLine) + VBKeywords.Return + " " + exprssn;
									}
								}
							}
						}
						else if (StringHelper.StartsWithAt(theLine, 0, CSharpKeywords.Catch, true, true))
						{
							ConvertCatch(ref theLine, cvm, Lines, line);
							cvm.BlockStack.Push(new OpenBlock(BlockType.CatchBlock, StringHelper.GetIndent(theLine), null));
						}
						else if (StringHelper.StartsWithAt(theLine, 0, CSharpKeywords.Finally, true, true))
						{
							theLine = StringHelper.Replace(theLine, CSharpKeywords.Finally, VBKeywords.Finally, false, true);
						}
						else if (StringHelper.StartsWithAt(theLine, 0, CSharpKeywords.Try, true, true))
						{
							// tryHandled means the try has been converted elsewhere, and nothing
							// is appended here.
							ConvertTry(ref theLine, cvm, Lines, line, out bool tryHandled);

							if (tryHandled)
							{
								return false;
							}
						}
						else if (StringHelper.StartsWithAt(theLine, 0, CSharpKeywords.Switch, true, true))
						{
							int parenIndex = theLine.IndexOf('(');

							// The text inside the first parentheses is split on commas. "switch
							// (a, b)" yields two parts, so the statement counts as a tuple switch
							// and is commented out with its block.
							if (StringHelper.Split(BracketHelper.GetContents(theLine, parenIndex), ',', false).Length > 1)
							{
								Notes.Add(ControlFlags.SwitchOnTuplePattern);
								theLine = CodeComments.CommentOut(isNested ? theLine : CurrentLine);
								CommentOutFollowingBlock(Lines, line);
								return true;
							}

							ConvertSwitch(ref theLine);
							cvm.BlockStack.Push(new OpenBlock(BlockType.SwitchBlock, StringHelper.GetIndent(theLine), null));

							// CountCases is given cvm._currentIndex by ref and sets it from the
							// case labels that follow.
							CountCases(Lines, line, ref cvm._currentIndex);
						}
						else if (StringHelper.RemoveWhitespace(theLine) == CSharpKeywords.Default + ":")
						{
							// When MoveCaseLabels reorders the lines, the index is stepped back by
							// one and the loop's increment returns to the same index, so the
							// rewritten line is converted next.
							IgnoreFollowingCaseLabels(Lines, line);
							if (MoveCaseLabels(Lines, line))
							{
								line -= 1;
								return false;
							}

							theLine = StringHelper.Replace(theLine, CSharpKeywords.Default, VBKeywords.CaseElse, false, true);
							theLine = theLine.TrimEnd(':');
							// Locals deeper than the current block depth are dropped, so locals
							// declared in earlier cases do not carry into Case Else.
							UserSymbolTracker.Instance.TrimLocals(cvm.BlockStack.Count);
						}
						else if (StringHelper.StartsWithAt(theLine, 0, CSharpKeywords.Case, true, true))
						{
							// "case 1:" and the labels after it become "Case 1, 2"; labels that share the default's
							// statements are left to its "Case Else"
							ConvertCaseLabel(ref theLine, cvm, Lines, line, out bool defaultFollows);
							if (defaultFollows)
							{
								return false;
							}
						}
						else if (StringHelper.StartsWithAt(theLine, 0, "yield", true, true))
						{
							theLine = StringHelper.ReplaceWord(theLine, "yield Return", VBKeywords.Yield, false, true);
							theLine = StringHelper.ReplaceWord(theLine, "yield break", VBKeywords.Return, false, true);
						}
						else if (StringHelper.StartsWithAt(theLine, 0, "lock", true, true))
						{
							// As with the other block statements, the next line's brace is removed
							// and a LockBlock is pushed so the block's end can close it.
							RemoveOpeningBrace(Lines, line);
							ConvertLock(ref theLine);
							cvm.BlockStack.Push(new OpenBlock(BlockType.LockBlock, StringHelper.GetIndent(theLine), null));
						}
						else if (StringHelper.StartsWithAt(theLine, 0, CSharpKeywords.Using, true, true))
						{
							ConvertUsingDeclaration(ref theLine, Lines, line);

							bool noChange = false;
							RemoveOpeningBrace(Lines, line);
							// With whitespace removed, "using(Nothing)" is a using with a null
							// resource. Its braces are turned into "ignore" lines and nothing is
							// appended, so only the body remains. Any other using returns true
							// right away, skipping the passes below.
							if (StringHelper.RemoveWhitespace(theLine) == "using(Nothing)")
							{
								if (BlockScanner.IsBlockStart(theLine, Lines, line))
								{
									int pos = ExpressionHelper.FindNextCodeLine(Lines, line + 1, true);
									int epos = BlockBraces.FindBlockEnd(Lines, pos);
									if (epos > -1)
									{
										Lines[pos] = "ignore";
										Lines[epos] = "ignore";
									}
								}
								noChange = true;
							}
							else
							{
								// Text that ConvertUsingStatement must place before the converted
								// line is written to Converted first.
								ConvertUsingStatement(ref theLine, out string usingPrefix);

								if (usingPrefix.Length > 0)
								{
									Converted.Append(usingPrefix);
								}

								OpenBlock MyCVMStackContainer = new OpenBlock(BlockType.UsingBlock, StringHelper.GetIndent(theLine), null);
								cvm.BlockStack.Push(MyCVMStackContainer);
							}

							if (noChange)
							{
								return false;
							}
							else
							{
								return true;
							}
						}
						else if (BlockScanner.IsBlockStart(theLine, Lines, line) && DeclarationAnalyzer.IsMethodHeader(theLine, ""))
						{
							// Local functions are commented out together with their body.
							// processed makes any attributes on them come out as a comment too.
							Notes.Add(ControlFlags.LocalFunction);
							BlockBraces.CommentOutBlock(ref theLine, Lines, line);
							processed = true;
							return true;
						}

						// Block-ending lines are emitted without the passes below.
						if (IsBlockEnd(theLine))
						{
							return true;
						}

						ConvertIncrementsWithinExpressions(ref theLine, Lines, line, Converted, cvm, CommentTracker);

						// Beep, Shell and Environ calls are qualified with QualifierPrefix, and
						// Stop( becomes a call on Me.
						theLine = StringHelper.ReplaceWord(theLine, VBKeywords.Beep + "(", VBKeywords.QualifierPrefix + "." + VBKeywords.Beep + "(", true, true);
						theLine = StringHelper.ReplaceWord(theLine, VBKeywords.Shell + "(", VBKeywords.QualifierPrefix + "." + VBKeywords.Shell + "(", true, true);
						theLine = StringHelper.ReplaceWord(theLine, VBKeywords.Environ + "(", VBKeywords.QualifierPrefix + "." + VBKeywords.Environ + "(", true, true);

						theLine = StringHelper.ReplaceWord(theLine, "Stop(", VBKeywords.Me + ".Stop(", true, true);

						if (!cvm.KeepGetItem)
						{
							theLine = StringHelper.Replace(theLine, "get_Item", "Item", true, true);
						}

						UseMyResourcesAndSettings(ref theLine, cvm);

						ConvertAssignments(ref theLine);

						// Only the first '=' is checked. When the text to its left is a plain
						// identifier naming a tracked event, "+" is inserted before the '=', so
						// "Clicked = h" becomes "Clicked += h" before the event-wiring check
						// below.
						int zeqpos = theLine.IndexOf('=');
						if (zeqpos > -1)
						{
							string left = theLine.Substring(0, zeqpos).Trim();

							if (IdentifierHelper.IsIdentifier(left) && UserSymbolTracker.Instance.HasEventNamed(left))
							{
								theLine = theLine.Insert(zeqpos, "+");
							}
						}

						// An add-handler wiring can be written out in full by ConvertAddHandler.
						// When it reports handlerDone, nothing more is appended.
						if (EventWireupConverter.IsEventWireup(theLine, HandlerStatementType.AddHandlerStatement, cvm.InInitializeComponent, Converted))
						{
							EventWireupConverter.ConvertAddHandler(ref theLine, cvm, Converted, out bool handlerDone);

							if (handlerDone)
							{
								return false;
							}
						}
						else if (EventWireupConverter.IsEventWireup(theLine, HandlerStatementType.RemoveHandlerStatement, false, Converted))
						{
							EventWireupConverter.ConvertRemoveHandler(ref theLine);
						}

						RegisterIdentifiers(theLine);
						ConvertIntegerDivision(ref theLine);

						// register the variable for later reference.
						RegisterVariable(ref theLine, CSharpStatement);
					}

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration || CSharpStatement == StatementType.AbstractMethodHeader || CSharpStatement == StatementType.MethodHeader || CSharpStatement == StatementType.DelegateDeclaration)
					{
						// This runs once for statements, declarations and headers. The flag says
						// whether the line declares something. A second pass runs after
						// out-variable extraction.
						ConvertArgumentModifiers(ref theLine, isDeclaration || isExpandableProp);
					}

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration || CSharpStatement == StatementType.AutomaticProperty)
					{
						StatementsCS.ConvertHexLiterals(ref theLine);
						StatementsCS.ConvertBinaryLiterals(ref theLine);
						DeclarationAnalyzer.CheckThrowExpression(theLine);
						UseCharsAfterToString(ref theLine);

						ConvertIndexers(ref theLine);
					}

					if (CSharpStatement == StatementType.Other)
					{
						ConvertStatementExpressions(ref theLine);
					}

					ConvertDefaultValues(ref theLine);
					StatementsCS.ConvertKeywords(ref theLine);

					if (StringHelper.IndexOfCode(theLine, "Assembly.GetManifestResourceNames", 0, true) > -1)
					{
						Notes.Add(ControlFlags.DifferentFormatsForEmbeddedResourceNames);
					}

					if (StringHelper.IndexOfWord(theLine, "stackalloc", 0, true) > -1)
					{
						Notes.Add(ControlFlags.StackAlloc);
					}

					if (CSharpStatement == StatementType.Other)
					{
						CSConvert.Converter.ConvertMemberReferences(ref theLine, isDeclaration || isExpandableProp, Lines, line);
					}
					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.EventDeclaration)
					{
						// When event-reference conversion replaces the line with "ignore", nothing
						// is emitted. If the innermost block is an IfBlock, it is popped as well.
						UserSymbolTracker.Instance.ConvertEventReferences(ref theLine, CSharpStatement == StatementType.EventDeclaration ? TrackingMode.EventDeclaration : TrackingMode.Statement, Lines, line);
						if (theLine == "ignore")
						{
							if (cvm.BlockStack.Count > 0 && cvm.BlockStack.Peek().BlockType == BlockType.IfBlock)
							{
								cvm.BlockStack.Pop();
							}
							return false;
						}
					}
					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration)
					{
						ConvertTypeOf(ref theLine);

						theLine = StringHelper.ReplaceWord(theLine, "GetType()", "Me.GetType()", true, true);

						ConvertIsOperator(ref theLine, Converted, Lines, line, cvm, CommentTracker);

						ConvertObjectCreationArguments(ref theLine);

						// The current type's name is handed to the comparison, call and
						// member-access passes below.
						string Identifier = TypeScope.Instance.GetTypeName();
						if (StringHelper.IndexOfCode(theLine, "==") > -1 || StringHelper.IndexOfCode(theLine, "!=") > -1)
						{
							ConvertReferenceComparisons(ref theLine, Identifier);
						}

						ConvertCharToString(ref theLine);
						StatementsCS.HandleCharacters(ref theLine);

						CastConversion.ConvertCastExpressions(ref theLine, Lines, line, false);
						CastConversion.ConvertAsOperators(ref theLine);

						CSConvert.Converter.ConvertObjectCreations(ref theLine, Lines, line, Converted, cvm, CommentTracker);

						CSConvert.Converter.ConvertMethodCalls(ref theLine, isDeclaration || isExpandableProp, Identifier, Converted, Lines, line, cvm, CommentTracker);

						CSConvert.Converter.MemberAccess(ref theLine, Identifier, isDeclaration || isExpandableProp);

						ConvertNewObjectExpressions(ref theLine, Identifier);

						ConvertNullCoalescingAssignment(ref theLine);
					}

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration)
					{
						// setPropertyDone means the null-coalescing conversion has already emitted
						// the statement.
						ConvertNullCoalescingOperator(ref theLine, Converted, Lines, line, cvm, out bool setPropertyDone, CommentTracker);
						if (setPropertyDone)
						{
							return false;
						}
					}

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration || CSharpStatement == StatementType.MethodHeader)
					{
						UserSymbolTracker.Instance.RenameFieldsInCurrentNamespace(ref theLine, isDeclaration || isExpandableProp, cvm);
					}

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration)
					{
						UserSymbolTracker.Instance.RenameFieldsInEnclosingNamespace(ref theLine, isDeclaration || isExpandableProp, cvm);
						UserSymbolTracker.Instance.RenameQualifiedFieldReferences(ref theLine, isDeclaration || isExpandableProp, cvm);

						if (CSharpStatement == StatementType.Other)
						{
							UserSymbolTracker.Instance.RenameLocals(ref theLine, isExpandableProp, cvm);
						}
						UserSymbolTracker.Instance.RenameMethodReferencesInCurrentNamespace(ref theLine, Lines, line, Converted, isDeclaration || isExpandableProp, cvm, CommentTracker);
						UserSymbolTracker.Instance.RenameMethodReferencesInEnclosingNamespace(ref theLine, Lines, line, Converted, isDeclaration || isExpandableProp, cvm, CommentTracker);
						UserSymbolTracker.Instance.RenameStaticMethodReferences(ref theLine, Lines, line, Converted, isDeclaration || isExpandableProp, cvm, CommentTracker);
						UserSymbolTracker.Instance.RenameQualifiedMethodReferences(ref theLine, Lines, line, Converted, isDeclaration || isExpandableProp, cvm, CommentTracker);

						CSConvert.Converter.AdjustMethodCalls(ref theLine);

						List<string> idents = null;
						string theCopy = theLine;

						// idents comes back non-null when the conditional-operator conversion
						// needs extra declarations. Those are inserted into the output, and unless
						// the line is an expandable local declaration, nothing more is appended
						// for it.
						ConvertConditionalOperators(ref theLine, ref idents, isDeclaration);
						if (idents != null)
						{
							InsertAdditionalDeclarations(ref theLine, theCopy, idents, isExpandableProp, Lines, ref originalLine);

							if (!isExpandableProp)
							{
								return false;
							}
						}
					}

					if (CSharpStatement != StatementType.Other)
					{
						// Shared is removed from declarations in a module, and from declarations
						// in a snippet extension, since module members are implicitly shared in
						// VB.
						if (TypeScope.Instance.IsModule || IsSnippet && inExtension)
						{
							theLine = StringHelper.ReplaceWord(theLine, VBKeywords.Shared + " ", "", false, true);
						}
					}

					ConvertExpressionLine(ref theLine, CSharpStatement, Converted, Lines, ref originalLine, cvm, CommentTracker);

					// ConvertExpressionLine can consume the line by setting it to "ignore".
					if (theLine == "ignore")
					{
						return false;
					}

					// Method headers are excluded from ConvertAngleBrackets.
					if (CSharpStatement != StatementType.MethodHeader)
					{
						GenericTypeConverter.ConvertAngleBrackets(ref theLine);
					}

					// Any ConverterTempAmpersand text turns into '&' here, before
					// ConvertStringEscapes runs.
					theLine = theLine.Replace("ConverterTempAmpersand", "&");
					ConvertStringEscapes(ref theLine);

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration)
					{
						ConvertImplicitArrayCreation(ref theLine);
					}

					ConvertAwait(ref theLine, CSharpStatement == StatementType.Other ? TrackingMode.Subroutine : TrackingMode.Statement);

					// && binds tighter than ||, so the line counts as unchecked either when its
					// declaration was in an unchecked range or when the innermost block is an
					// UncheckedBlock.
					bool inUnchecked = inUncheckedRange || cvm.BlockStack.Count > 0 && cvm.BlockStack.Peek().BlockType == BlockType.UncheckedBlock;

					AddHexLiteralSuffixes(ref theLine, inUnchecked);

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration)
					{
						ConvertIncrements(ref theLine);

						ConvertUnsignedRightShift(ref theLine);
					}

					if (CSharpStatement == StatementType.Other || CSharpStatement == StatementType.FieldDeclaration || CSharpStatement == StatementType.AbstractMethodHeader || CSharpStatement == StatementType.MethodHeader || CSharpStatement == StatementType.DelegateDeclaration)
					{
						ConvertNamedArguments(ref theLine);
					}

					// Out-of-scope locals are pruned only for top-level statement lines.
					if (!isNested && CSharpStatement == StatementType.Other)
					{
						UserSymbolTracker.Instance.RemoveOutOfScopeLocals();
					}

					if (CSharpStatement == StatementType.Other)
					{
						ExtractOutVariableDeclarations(ref theLine, Converted, Lines, line, cvm, CommentTracker);
						ConvertArgumentModifiers(ref theLine, false); // the "out x" left by the declarations taken out of calls
					}

					// The underscore placeholder becomes "_" in CurrentLine and "underscore" in
					// the output. The note depends on whether that name is also an outer local or
					// property, or otherwise on whether the line is a statement.
					if (StringHelper.IndexOfWord(theLine, UnderscorePlaceholder, 0, true) > -1)
					{
						CurrentLine = StringHelper.ReplaceWord(CurrentLine, UnderscorePlaceholder, "_", true, true);
						theLine = StringHelper.ReplaceWord(theLine, UnderscorePlaceholder, "underscore", true, true);
						if (UserSymbolTracker.Instance.IsOuterLocalName(UnderscorePlaceholder) || UserSymbolTracker.Instance.HasPropertyNamed(UnderscorePlaceholder))
						{
							Notes.Add(ControlFlags.UnderscoreIdentifier);
						}
						else if (CSharpStatement == StatementType.Other)
						{
							Notes.Add(ControlFlags.UnderscoreDiscard);
						}
					}

					// TrimStatement runs before the optional rewrites, so they see the line
					// without its ';'.
					TrimStatement(ref theLine);

					if (Options.ConversionOptions.SimplifyNames)
					{
						SimplifyNames(ref theLine);
					}
					if (Options.ConversionOptions.RemoveThisQualifier)
					{
						RemoveThisQualifier(ref theLine);
					}
					if (Options.ConversionOptions.UseShortCircuitOperators)
					{
						UseShortCircuitOperators(ref theLine);
					}
					if (Options.ConversionOptions.UseTypeInference)
					{
						UseTypeInference(ref theLine);
					}

					// The replacements are applied a second time, this time to the converted text.
					LinePreprocessor.ReplaceTrackedVariables(ref theLine, cvm.Replacements);
					ConvertToVBFunctions(ref theLine);

					return true;
				}

				if (!ConvertLine())
				{
					continue;
				}

				// The first line handled outside class level can add an empty Private Sub Main at
				// the namespace's indent, when a Main is needed and the type is not a module.
				// MarkTopLevelHandled keeps this to one insertion, and a blank line follows only
				// when the next source line is not blank.
				if (!isClassLevel && !TypeScope.Instance.TopLevelHandled)
				{
					if (TypeScope.Instance.NeedsMain && !TypeScope.Instance.IsModule)
					{
						string namespaceTab = TypeScope.Instance.NamespaceIndent + Indentation.Unit;
						Converted.Append("\r\n\r\n" + namespaceTab + VBKeywords.Private + " " + VBKeywords.Sub + " " + VBKeywords.Main + "()\r\n" + namespaceTab + VBKeywords.EndSub);
						if (line + 1 < Lines.Count && Lines[line + 1].Trim().Length > 0)
						{
							Converted.Append("\r\n");
						}
					}
					TypeScope.Instance.MarkTopLevelHandled();
				}

				if (!isNested)
				{
					// For top-level calls, pending notes and statements queued before this line
					// are written ahead of it.
					Notes.AppendPending(Converted);
					foreach (string statement in cvm.StatementsBeforeLine)
					{
						Converted.Append("\r\n" + statement);
					}
				}

				if (hasAttributes)
				{
					// Attributes of a commented-out local function are emitted as a comment.
					// Otherwise each attribute block goes on its own line at the statement's
					// indent, followed by " _" unless implicit line continuation is enabled.
					if (processed)
					{
						Converted.Append("\r\n" + CodeComments.CommentOut(StringHelper.GetIndent(CurrentLine) + attributeComment));
					}
					else
					{
						foreach (string param in GetAttributeBlocks(attributeLines))
						{
							if (Options.ConversionOptions.ImplicitLineContinuation)
							{
								Converted.Append("\r\n" + StringHelper.GetIndent(theLine) + param);
							}
							else
							{
								Converted.Append("\r\n" + StringHelper.GetIndent(theLine) + param + " _");
							}
						}
					}
				}

				if (inExtension)
				{
					Converted.Append("\r\n" + StringHelper.GetIndent(theLine) + "<System.Runtime.CompilerServices.Extension> _");
				}

				// When ExpandLambdaTokens does not write the line itself, it is appended here. The
				// first piece gets no leading newline, so the output does not start with a blank
				// line.
				if (!LambdaConverter.ExpandLambdaTokens(ref theLine, Converted, cvm))
				{
					if (Converted.Length == 0)
					{
						Converted.Append(theLine);
					}
					else
					{
						Converted.Append("\r\n" + theLine);
					}
				}

				if (TagPlusParams.Length > 0)
				{
					Converted.Append(" " + CodeComments.LineCommentToken + TagPlusParams);
				}

				// declareText takes precedence over partialMethodText; at most one of them is
				// appended.
				if (declareText.Length > 0)
				{
					Converted.Append(declareText);
				}
				else if (partialMethodText.Length > 0)
				{
					Converted.Append(partialMethodText);
				}

				// changedToEndIf is set by a do-while footer. The innermost block is closed right
				// after the line, and locals are trimmed using the depth plus one.
				if (changedToEndIf && cvm.BlockStack.Count > 0)
				{
					CloseBlock(cvm, Lines, line, false, out _, out _, out _, out _, out _, out _, out _, out _);
					UserSymbolTracker.Instance.TrimLocals(cvm.BlockStack.Count + 1);
				}

				// Constraint text follows the header. A newline is added after it when the next
				// line starts with '{' and the line after that is not blank.
				if (constraint.Length > 0)
				{
					bool extraNewLine = false;

					if (line + 2 < Lines.Count && StringHelper.StartsWithAt(Lines[line + 1], 0, '{', true) && Lines[line + 2].Trim().Length > 0)
					{
						extraNewLine = true;
					}

					if (extraNewLine)
					{
						Converted.Append(constraint + "\r\n");
					}
					else
					{
						Converted.Append(constraint);
					}
				}

				// Text queued in _outputLines during the line goes after it, followed by a
				// newline. The list is cleared so the next line starts empty.
				if (cvm._outputLines.Count > 0)
				{
					foreach (string pending in cvm._outputLines)
					{
						Converted.Append(pending);
					}

					Converted.Append("\r\n");
					cvm._outputLines.Clear();
				}
			}
			catch (Exception ex)
			{
				// An exception is reported into the output, and the loop continues with the next
				// line, since the index has already moved.
				Notes.ReportException(Converted, isNested, ex);
			}
		}

		if (TrackVariables)
		{
			ConversionLog.Record(fileName, Environment.TickCount - TickCount, "MP");
		}

		if (!IsSnippet && cvm._isSingleLine && Options.ConversionOptions.UseRootNamespace && SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0)
		{
			// This closes the namespace level assumed by the extra indentation given to
			// single-line output at the top of ConvertLine.
			Converted.Append("\r\nEnd Namespace");
		}

		return Converted.ToString();
	}

	// the conversion state and the open types at a conditional directive: "#If" keeps them, each "#ElseIf" and "#Else"
	// branch starts again from them (the branches may each open the same type or block), "#End If" drops them
	private static void ProcessDirective(string directive, Stack<MainPass> saved, ref MainPass current, Stack<TypeScope> savedScopes)
	{
		// With nested #If blocks, each one pushes its own clone, so an #Else always restarts from
		// the state at the innermost open #If. The Count checks make an #Else or #End If with no
		// saved state do nothing. "#ElseIf " is tested before the shorter "#Else" prefix, though
		// both lead to the same branch.
		if (StringHelper.StartsWithAt(directive, 0, "#If ", false, true))
		{
			saved.Push(current.Clone);
			savedScopes.Push(TypeScope.Instance.Snapshot);
		}
		else if (saved.Count > 0 && (StringHelper.StartsWithAt(directive, 0, "#ElseIf ", false, true) || StringHelper.StartsWithAt(directive, 0, "#Else", false, true)))
		{
			// A fresh clone is taken each time, so changes made in one branch never reach the
			// saved copy.
			current = saved.Peek().Clone;
			TypeScope.RestoreTypes(savedScopes);
		}
		else if (saved.Count > 0 && StringHelper.StartsWithAt(directive, 0, "#End If", false, true))
		{
			saved.Pop();
			savedScopes.Pop();
		}
	}

	// the statement without the ';' that ended it in C#
	private static void TrimStatement(ref string line)
	{
		// Only one ';' is removed: "x = 1 ; " becomes "x = 1", while "x;;" becomes "x;".
		line = line.TrimEnd();
		if (StringHelper.EndsWith(line, ';'))
		{
			line = line.Substring(0, line.Length - 1).TrimEnd();
		}
	}

	// "Me." before a member is dropped (not where it qualifies a call of Me's own New)
	private static void RemoveThisQualifier(ref string line)
	{
		int index = -1;
		// The search restarts one past the previous hit. After a removal the member name sits at
		// that position, so the search moves past it.
		while ((index = StringHelper.IndexOfWord(line, VBKeywords.Me + ".", index + 1, true)) > -1)
		{
			string name = IdentifierHelper.GetIdentifierAt(line, index + VBKeywords.Me.Length + 1);
			// An occurrence is kept when it is preceded by '.', when New follows it, or when
			// IndexOfWord finds the member's name as a word in the line.
			if ((index > 0 && line[index - 1] == '.') || StringHelper.StartsWithAt(line, index + VBKeywords.Me.Length + 1, VBKeywords.New, false, true)
				|| (name.Length > 0 && StringHelper.IndexOfWord(line, name, 0, false) > -1))
			{
				continue;
			}
			line = line.Remove(index, VBKeywords.Me.Length + 1);
		}
	}

	// "Dim x As T = New T(...)" becomes "Dim x = New T(...)": the type is inferred from the object created
	private static void UseTypeInference(ref string line)
	{
		string code = line.TrimStart();
		// Only Dim lines are rewritten.
		if (!StringHelper.StartsWithAt(code, 0, VBKeywords.Dim + " ", false, true))
		{
			return;
		}

		int asIndex = StringHelper.IndexOfWord(line, VBKeywords.As, 0, true);
		int equalsIndex = line.IndexOf('=');
		// The rewrite needs an As before the '='. A missing '=' (index -1) fails this check too. A
		// comma before the '=' also stops it, which covers several declarators and types with more
		// than one argument, such as Dictionary(Of A, B).
		if (asIndex == -1 || equalsIndex < asIndex || line.IndexOf(',') > -1 && line.IndexOf(',') < equalsIndex)
		{
			return;
		}

		string typeName = line.Substring(asIndex + VBKeywords.As.Length, equalsIndex - asIndex - VBKeywords.As.Length).Trim();
		string value = line.Substring(equalsIndex + 1).TrimStart();
		// The initializer must be New, a space and exactly the declared type, ending there or
		// followed by '('. "Dim x As List(Of T) = New List(Of T)()" becomes "Dim x = New List(Of
		// T)()", while "As Foo = New FooBar()" fails on the 'B' and is left unchanged.
		if (typeName.Length > 0 && StringHelper.StartsWithAt(value, 0, VBKeywords.New + " " + typeName, false, true)
			&& (value.Length == (VBKeywords.New + " " + typeName).Length || value[(VBKeywords.New + " " + typeName).Length] == '('))
		{
			line = line.Substring(0, asIndex).TrimEnd() + " = " + value;
		}
	}
}
