/*
 * Turns text already partly rewritten from C# into Visual Basic by running a last pass over it
 * line by line. Convert splits the source into a list and walks it with an index that other steps
 * can push ahead, skip, or feed with inserted lines. Each code line goes through a fixed series of
 * rewrites, most of them private helpers that edit the line in place, before it is appended to a
 * single CRLF-joined StringBuilder. CombineSingleStatementIf writes into the shared list and into
 * the loop's pending-join index, so later passes of the loop depend on it. After the loop,
 * leftover marker tokens are replaced across the whole output, and an Imports header and option
 * lines may be added in front.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class FinalPassConversionTransformation
{
	/// <summary>
	/// Marker for a C# null-check conditional that earlier code wrote as a call with three
	/// arguments. The loop turns the recognised forms into ?. access; any that are still left at
	/// the end become the VB If operator.
	/// </summary>
	public const string TangibleTempSpecialIfOperator = "TangibleTempSpecialIfOperator";

	// "[New]": a member named New (".New(" is written so), not an object creation
	private const string NewExclusionPrefix = "[";

	// C# keywords that XML documentation names with <see langword="..."/>, and the VB keywords for them
	private static readonly Dictionary<string, string> LangwordKeywords = new Dictionary<string, string>()
	{
		{ "null", VBKeywords.Nothing },
		{ "true", "True" },
		{ "false", "False" },
		{ "static", VBKeywords.Shared },
		{ "virtual", "Overridable" },
		{ "abstract", "MustOverride" },
		{ "sealed", VBKeywords.NotInheritable },
		{ "this", VBKeywords.Me },
		{ "base", "MyBase" },
		{ "void", VBKeywords.Sub }
	};

	/// <summary>
	/// Returns the converted text, or an empty string as soon as cancellation is seen.
	/// csharpMethodComment labels the log records, and when it is non-empty the AddToTopOfFiles
	/// text is put in front of the result. useNETConversions only switches off the timeout check.
	/// </summary>
	public static string Convert(string source, string csharpMethodComment, bool useNETConversions = false)
	{
		// Start time in milliseconds, used only for the log record written at the end when logging
		// is on.
		int startTickCount = Environment.TickCount;

		StringBuilder builder = new StringBuilder();
		NamespaceUsage switchTransformation = new NamespaceUsage();
		// The namespace header is produced only for snippets, when base framework conversions are
		// off, or for web conversions.
		bool generateInitBlock = MainPass.IsSnippet || !Options.ConversionOptions.UseBaseFrameworkConversions || Conversion.Session.IsWebConversion;
		// Stays -1 until the first Imports line is seen; after that it holds the output offset
		// where the header is inserted.
		int initBlockInsertionPoint = -1;
		// Names of the Sub and Function blocks that are open, innermost on top, so an Event line
		// can be matched to the method it sits in.
		Stack<string> functionStack = new Stack<string>();
		// A List rather than an array, because lines are inserted (raise-event lines) and
		// overwritten with "ignore" while the loop is running.
		List<string> lines = new List<string>(StringHelper.SplitLines(source));
		// Index of the statement line that will be appended to the line holding the preceding If
		// ... Then; -1 while no join is pending.
		int singleLineIfIndex = -1;
		string singleLineIfComment = "";
		int callCount = 0;
		bool loggingEnabled = ConversionLog.Enabled;
		// i starts at -1 and is incremented at the top of the loop, so every continue moves on to
		// the next line. The bound is read again on each pass because the list can grow.
		int i = -1;
		string result;
		while (i < lines.Count - 1)
		{
			if (App.IsCancelled)
			{
				return "";
			}

			i++;
			int originalIndex = i;

			// Any CR left over from the split is removed so that the end-of-line tests below see
			// only code.
			string line = lines[i].TrimEnd('\r');

			// Lines that CombineSingleStatementIf has blanked out produce no output at all.
			if (line == "ignore")
			{
				continue;
			}

			if (loggingEnabled)
			{
				ConversionLog.WriteLine(line, "FinalPass.Execute", csharpMethodComment, false);
			}

			Notes.IncrementLineCount();

			string afterLine = "";
			try
			{
				bool isCommentLine = false;

				// Blank lines and lines that start with # get none of the code rewrites; they only
				// pass through the verbatim-string, normalising and append steps below.
				if (line.Trim().Length != 0 && !StringHelper.StartsWithAt(line, 0, '#', true))
				{
					if (StringHelper.StartsWithAt(line, 0, CodeComments.LineCommentToken, true, true))
					{
						isCommentLine = true;
					}
					else
					{
						// Convert non-ternary cases of special if operator
						int lastIndex = line.Length;
						// Searches backwards from the end of the line, so a replacement never
						// moves the positions of matches that are still to be visited. Only the
						// form (x Is Nothing, ..., x...) is rewritten; the middle argument is
						// never read.
						while ((lastIndex = StringHelper.LastIndexOfWholeWord(line, "TangibleTempSpecialIfOperator(", lastIndex - 1, true)) > -1)
						{
							if (App.IsCancelled)
							{
								return "";
							}

							int openParenthesisIndex = line.IndexOf('(', lastIndex);
							int closeParenthesisIndex = BracketHelper.FindClosingBracket(line, openParenthesisIndex);
							if (closeParenthesisIndex > -1)
							{
								string[] args = StringHelper.Split(BracketHelper.GetContents(line, openParenthesisIndex,
									closeParenthesisIndex), ',', false);
								// Any other number of arguments leaves the call as it is, and it
								// becomes If at the end of Convert.
								if (args.Length == 3)
								{
									string firstArg = args[0].Trim();
									if (StringHelper.EndsWith(firstArg, " Is Nothing"))
									{
										string variableName = firstArg.Substring(0, firstArg.Length - " Is Nothing".Length);
										string secondArg = args[2].Trim();
										// The third argument has to start with the tested
										// expression. For example, (s Is Nothing, Nothing,
										// s.Length) has ".Length" as the text after the operand,
										// so the result is s?.Length.
										if (StringHelper.StartsWith(secondArg, variableName))
										{
											string afterIfOperand = secondArg.Substring(variableName.Length);
											// A tested expression that is wholly parenthesised
											// loses those parentheses: (a) Is Nothing with the
											// third argument (a).X gives a?.X.
											if (StringHelper.StartsWith(variableName, '(') && BracketHelper.FindClosingBracket(variableName, 0) == variableName.Length - 1)
											{
												variableName = variableName.Substring(1, variableName.Length - 2).Trim();
											}
											string newSegment = variableName + "?" + afterIfOperand;
											line = StringHelper.ReplaceRange(line, lastIndex, 1 + closeParenthesisIndex - lastIndex, newSegment);
										}
										else
										{
											// The third argument may wrap a bare tested name in
											// parentheses. For example, a with (a).X gives (a)?.X,
											// and here the parentheses are kept.
											string fullyParenthesized = "(" + variableName + ")";
											if (StringHelper.StartsWith(secondArg, fullyParenthesized))
											{
												string afterIfOperand = secondArg.Substring(fullyParenthesized.Length);
												string newSegment = fullyParenthesized + "?" + afterIfOperand;
												line = StringHelper.ReplaceRange(line, lastIndex, 1 + closeParenthesisIndex - lastIndex, newSegment);
											}
										}
									}
								}
							}
						}

						// Counts the code lines handled. When App.TimedOut reports true the whole
						// loop stops, but the output produced so far is still finished and
						// returned.
						if (!useNETConversions && MainPass.TimeoutCheckEnabled)
						{
							if (App.TimedOut(++callCount, builder))
							{
								break;
							}
						}

						// Removes empty parameter parentheses from a property declaration, so
						// Property Name() As Integer becomes Property Name As Integer. This
						// applies only to the first "() As " found, and only when it is outside
						// other round brackets.
						if (Options.ConversionOptions.VBNETPropertiesShouldExcludeParentheses && StringHelper.IndexOfWord(line, "Property", 0, true) > -1)
						{
							string withParentheses = "() As ";
							int indexOfWithParentheses = StringHelper.IndexOfCode(line, withParentheses, 0, true);
							if (indexOfWithParentheses > -1 && !BracketHelper.IsInsideBrackets(line, indexOfWithParentheses, BracketKind.Round))
							{
								line = StringHelper.ReplaceRange(line, indexOfWithParentheses, withParentheses.Length, " As ");
							}
						}

						// The trailing comment is split off here so the rewrites below see only
						// code; it is appended again after the converted line.
						CodeComments.SplitTrailingComment(ref line, out afterLine);

						MainPass.CurrentLine = line;
						// Marks where the header goes once the first Imports line is reached: 0 if
						// nothing has been written yet, otherwise the builder length plus two, the
						// width of the CRLF that comes before each appended line.
						if (generateInitBlock && initBlockInsertionPoint == -1 && StringHelper.StartsWithAt(line, 0, VBKeywords.Imports + " ", true, true))
						{
							if (builder.Length == 0)
							{
								initBlockInsertionPoint = 0;
							}
							else
							{
								initBlockInsertionPoint = builder.Length + 2;
							}
						}

						// LINQ use is reported only while the output so far has no Imports
						// System.Linq line.
						switchTransformation.RemoveQualifiers(ref line);
						if (QueryConversion.IsQuery(line) && StringHelper.IndexOfCode(builder.ToString(), VBKeywords.Imports + " System.Linq\r\n", 0, true) == -1)
						{
							NamespaceUsage.MarkLinqUsed();
						}
						StatementsCS.ConvertBackTempPlaceholders(ref line);
						StatementsCS.ConvertRawStringLiteral(ref line, lines, i);
						// When TryJoinStatement returns true, nothing is appended for this line. A
						// pending If join aimed at this index moves to the next index.
						if (MainPass.TryJoinStatement(line, lines, ref originalIndex, afterLine))
						{
							if (singleLineIfIndex == i)
							{
								singleLineIfIndex++;
							}
							continue;
						}

						ConvertArrayCreationBounds(ref line);

						int functionStatementIndex = -1;
						// The name after Sub or Function is pushed, and a bare End Sub or End
						// Function pops it. Lines inside a method are checked for Event
						// statements.
						if (StringHelper.IndexOfWord(line, VBKeywords.Sub + " ", 0, true) > -1)
						{
							functionStatementIndex = StringHelper.IndexOfWord(line, VBKeywords.Sub + " ", 0, true) + VBKeywords.Sub.Length + 1;
						}
						else if (StringHelper.IndexOfWord(line, VBKeywords.Function + " ", 0, true) > -1)
						{
							functionStatementIndex = StringHelper.IndexOfWord(line, VBKeywords.Function + " ", 0, true) + VBKeywords.Function.Length + 1;
						}
						if (functionStatementIndex > -1)
						{
							string functionName = IdentifierHelper.GetIdentifierAt(line, functionStatementIndex);
							if (functionName.Length > 0)
							{
								functionStack.Push(functionName);
							}
						}
						else if (functionStack.Count > 0)
						{
							if (line.Trim() == VBKeywords.EndSub || line.Trim() == VBKeywords.EndFunction)
							{
								functionStack.Pop();
							}
							else
							{
								int eventStmtIndex = StringHelper.IndexOfWord(line, VBKeywords.Event, 0, true);
								// Only Event lines that are not Custom and are not End Event ask
								// the symbol tracker for extra lines. Those lines are inserted
								// right after the current one, so this loop converts them next.
								if (eventStmtIndex > -1 && line.Trim() != VBKeywords.EndEvent && StringHelper.IndexOfWord(line, "Custom", 0, true) == -1)
								{
									// The event name is read one character past the five letters
									// of the keyword.
									int eventNameIndex = eventStmtIndex + "event".Length + 1;
									string eventName = IdentifierHelper.GetIdentifierAt(line, eventNameIndex);
									if (eventName.Length > 0)
									{
										string functionName = functionStack.Peek();
										List<string> additionalLines;
										if (UserSymbolTracker.Instance.TryGetRaiseEventInfo(eventName, functionName, out additionalLines))
										{
											lines.InsertRange(i + 1, additionalLines);
										}
									}
								}
							}
						}

						line = StringHelper.ReplaceWord(line, "async Sub", "Async Sub", false, true);
						line = StringHelper.ReplaceWord(line, "async Function", "Async Function", false, true);

						// For a bare Do, the scan moves forward to the first Loop line at the same
						// indent. If that line is Loop While followed by a single flag identifier
						// with the conditional-flag prefix, a Boolean declaration of the flag is
						// written at the Do's indent, just before the Do.
						if (line.Trim() == "Do")
						{
							// the "Loop While" line closing this Do (at its indent)
							int nextLineIndex = i + 1;
							while (nextLineIndex < lines.Count && !(StringHelper.GetIndent(lines[nextLineIndex]) == StringHelper.GetIndent(line) && StringHelper.StartsWith(lines[nextLineIndex].TrimStart(), "Loop")))
							{
								nextLineIndex++;
							}
							if (nextLineIndex < lines.Count && StringHelper.StartsWith(lines[nextLineIndex].TrimStart(), "Loop While "))
							{
								string nextLine = lines[nextLineIndex].TrimStart().Substring("Loop While ".Length).Trim();
								if (StringHelper.StartsWith(nextLine, MainPass.ConditionalFlagPrefix) && IdentifierHelper.IsIdentifier(nextLine))
								{
									string variableDeclaration = StringHelper.GetIndent(line) + "Dim " + nextLine + " As Boolean";
									variableDeclaration = StringHelper.NormalizeLine(variableDeclaration);
									builder.Append("\r\n" + variableDeclaration);
								}
							}
						}

						// An alias-qualified name such as alias::Name becomes alias.Name.
						line = StringHelper.Replace(line, "::", ".", true, true);

						// Only the first Me[...] is handled, and it becomes Me.Item(...). The
						// closing bracket is replaced first because its index would move once the
						// longer prefix is written.
						int indexerIndex = StringHelper.IndexOf(line, VBKeywords.Me + "[");
						if (indexerIndex > -1)
						{
							int openBracketIndex = line.IndexOf('[', indexerIndex);
							int closeBracketIndex = BracketHelper.FindClosingBracket(line, openBracketIndex);
							if (closeBracketIndex > -1)
							{
								line = StringHelper.ReplaceCharAt(line, closeBracketIndex, ")");
								line = StringHelper.ReplaceRange(line, indexerIndex, (VBKeywords.Me + "[").Length, VBKeywords.Me + ".Item(");
							}
						}

						// Convert "[" to "(" and "]" to ")"

						line = StringHelper.Replace(line, "[", "(", true, true);
						line = StringHelper.Replace(line, "]", ")", true, true);
						LanguageKeywords.ConvertVerbatimIdentifiers(ref line);

						// unsafe and volatile are removed together with the space that follows
						// them.
						line = StringHelper.ReplaceWord(line, CSharpKeywords.Unsafe + " ", "", true, true);
						line = StringHelper.ReplaceWord(line, CSharpKeywords.Volatile + " ", "", true, true);

						StatementsCS.ConvertKeywords(ref line);

						// These brackets are added after the [ to ( step above, so they stay in
						// the output; default becomes Nothing.
						line = StringHelper.ReplaceWord(line, "partial", "[partial]", true, true);
						line = StringHelper.ReplaceWord(line, "global", "[global]", true, true);
						line = StringHelper.ReplaceWord(line, "default", "Nothing", true, true);
						line = StringHelper.ReplaceWord(line, "goto", "GoTo", false, true);

						ConvertStringFunctionConcatenation(ref line);

						ConvertAdditionToConcatenation(ref line);

						// The markers that kept these + and += operators away from the
						// concatenation rewrite are turned back into operators only after that
						// rewrite has run.
						line = line.Replace("InstantVBTempAdditionEquals", "+=");
						line = line.Replace("InstantVBTempAddition", "+");

						// A string literal indexed directly, such as "abc"(0), becomes
						// "abc".Chars(0).
						ConvertOpenParenthesesToCharAccess(ref line);

						NumericHelper.ConvertLiterals(ref line);

						MainPass.ConvertAssignments(ref line);

						ConvertModulusToMod(ref line);

						// Do While True is an endless loop, so a plain Do is written.
						if (line.Trim() == "Do While True")
						{
							line = StringHelper.GetIndent(line) + "Do";
						}

						// Remove leftover "As var" from declarations combined with assignments
						line = StringHelper.Replace(line, " As var =", " =", true, true);
						line = StringHelper.Replace(line, " As var=", " =", true, true);

						// Imports lines are left out so that a namespace path is never given the ?
						// form.
						if (Options.ConversionOptions.UseNullableShorthand && !StringHelper.StartsWith(line, "Imports "))
						{
							ConvertNullableToShorthand(ref line);
						}

						if (Options.ConversionOptions.ConvertConvertMethodsToCasts)
						{
							ConvertConvertMethodCalls(ref line);
						}

						if (Options.ConversionOptions.ConvertParseMethodsToCasts)
						{
							ConvertParseMethodCalls(ref line);
						}

						if (Options.ConversionOptions.RemoveEmptyConstructorParentheses)
						{
							RemoveEmptyConstructorParentheses(ref line);
						}

						// This is checked only while no join is pending, so only one If is
						// combined at a time. The helper can set singleLineIfIndex and take over
						// this line's trailing comment.
						if (Options.ConversionOptions.CombineSingleStatementIfBlocks && singleLineIfIndex == -1)
						{
							CombineSingleStatementIf(line, lines, i, ref singleLineIfIndex, ref afterLine, out singleLineIfComment);
						}

						ArrayConverter.Convert(ref line);

						// Each .New( that follows anything other than Me or MyBase becomes
						// .[New](. The next search starts one character further on, past the text
						// that was just rewritten.
						if (line.IndexOf('.') > -1)
						{
							int startIndex = -1;
							while ((startIndex = StringHelper.IndexOfCode(line, ".New(", startIndex + 1, true)) > -1)
							{
								string precedingIdentifier = IdentifierHelper.GetWordBefore(line, startIndex - 1);
								if (precedingIdentifier != "Me" && precedingIdentifier != "MyBase")
								{
									line = StringHelper.ReplaceRange(line, startIndex + 1, "New".Length, "[New]");
								}
							}
						}

						// This runs after RemoveEmptyConstructorParentheses, so the () of a
						// constructor may already be gone by the time As New is formed.
						ConvertToAsNewSyntax(ref line);

						// Whatever Notes has pending is appended to the output before the
						// converted line.
						Notes.AppendPending(builder);
					}
				}

				// Comment lines go through this step as well, so verbatim strings inside them get
				// the same rebuild.
				ConvertVerbatimStrings(ref line, isCommentLine);

				if (isCommentLine)
				{
					line = line.Replace(", TangibleStringInterpolationMarker", "");
					line = ProcessComment(line);
				}

				// The length test is only a quick filter; the word replacement does the actual
				// matching of the global-scope marker followed by a dot.
				if (line.IndexOf('.') > -1 && line.Length > "TangibleGlobalScope".Length)
				{
					line = StringHelper.ReplaceWord(line, "TangibleGlobalScope.", "Global.", true, true);
				}

				if (isCommentLine)
				{
					StatementsCS.ConvertDocComment(ref line);
				}

				line = StringHelper.NormalizeLine(line);

				// Only code lines can be broken across lines; comments and # lines are kept whole.
				if (!isCommentLine && !StringHelper.StartsWithAt(line, 0, '#', true))
				{
					Options.ConversionOptions.BreakLongLine(ref line, lines, i);
				}

				// The first output line has no CRLF in front of it. The statement picked by
				// CombineSingleStatementIf is appended to its If line with a space, so "If x Then"
				// and "Return" give "If x Then Return", followed by the If's moved comment. Every
				// other line starts a new output line.
				if (builder.Length == 0)
				{
					builder.Append(line);
				}
				else if (i == singleLineIfIndex)
				{
					builder.Append(" " + line.Trim());
					if (singleLineIfComment.Length > 0)
					{
						builder.Append(" " + CodeComments.LineCommentToken + singleLineIfComment);
						singleLineIfComment = "";
					}
					singleLineIfIndex = -1;
				}
				else
				{
					builder.Append("\r\n" + line);
				}

				if (afterLine.Length > 0)
				{
					// The comment that was split off earlier is put back after the code, with its
					// doc-comment keywords converted.
					builder.Append(" " + ProcessComment(CodeComments.LineCommentToken + afterLine));
				}
			}
			catch
			{
				// A line whose conversion throws is reported into the output and the loop moves
				// on. That line is not appended unless the append step had already run.
				Notes.WriteException(builder);
			}
		}

		builder.Replace("TangibleTempUnderscore", "underscore");
		builder.Replace("TangibleTempFlag_", "");
		builder.Replace("TangibleTempConditionalFlag_", "");
		// Any special-if markers that were not rewritten into ?. above become the VB If operator.
		builder.Replace(TangibleTempSpecialIfOperator, VBKeywords.If);

		result = builder.ToString();
		// Output for a whole file always ends with a CRLF; snippets are left as they are.
		if (!MainPass.IsSnippet && !StringHelper.EndsWith(result, "\r\n"))
		{
			result += "\r\n";
		}

		if (generateInitBlock)
		{
			// The header is built from what the builder holds. It is inserted at the first Imports
			// line if one was seen; otherwise it goes in front of everything, followed by a blank
			// line.
			string initBlock = switchTransformation.Header(builder);
			if (initBlock.Length > 0)
			{
				if (initBlockInsertionPoint > -1)
				{
					result = result.Insert(initBlockInsertionPoint, initBlock + "\r\n");
				}
				else
				{
					result = initBlock + "\r\n\r\n" + result;
				}
			}
		}

		// Snippets can get Option Infer On and Option Strict Off at the top, with a note comment
		// placed before the Strict line.
		if (MainPass.IsSnippet)
		{
			string optionHeader = "";
			if (Options.ConversionOptions.IncludeOptionInferOn)
			{
				optionHeader += "Option Infer On\r\n";
			}
			if (Options.ConversionOptions.IncludeOptionStrictOff)
			{
				Notes.AddComment(ref optionHeader, ControlFlags.OptionStrictOffForDynamicTyping);
				optionHeader += "\r\nOption Strict Off\r\n";
			}
			if (optionHeader.Length > 0)
			{
				result = optionHeader + "\r\n" + result;
			}
		}

		// Runs once over the whole result, after all the line rewrites, the header and the option
		// lines are in place.
		StringInterpolation.FromStringFormat(ref result);

		if (loggingEnabled)
		{
			ConversionLog.Record(csharpMethodComment, Environment.TickCount - startTickCount, "FP");
		}

		if (csharpMethodComment.Length > 0 && Options.ConversionOptions.AddToTopOfFiles.Length > 0)
		{
			return Options.ConversionOptions.AddToTopOfFiles + result;
		}

		return result;
	}

	/// <summary>
	/// C# gives an array's length, while VB gives its upper bound, so each size in New T[...] is
	/// lowered by one and {} is added when no initializer follows. For example, New Integer[5]
	/// becomes New Integer[4]{}, which later turns into (4){}. A size of 0 leaves the brackets
	/// empty. Other sizes go through GetDecrementedValue.
	/// </summary>
	private static void ConvertArrayCreationBounds(ref string line)
	{
		int startIndex = -1;
		while ((startIndex = StringHelper.IndexOfWord(line, "New ", startIndex + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			// The text after "New ", whose first word is the type name being created.
			string lineAfterNew = line.Substring(startIndex + "New".Length + 1);

			string typeName = IdentifierHelper.GetWordAfter(lineAfterNew, 0);
			bool precededImmediatelyByAssignment = StringHelper.PreviousChar(line, startIndex - 1) == '=';

			int indexAfterName;
			// For a generic type written as New List(Of T)[...], the bracket is looked for after
			// the (Of ...) group. If that group is not closed, the bracket is looked for right
			// after the bare name.
			if (StringHelper.StartsWith(StringHelper.RemoveWhitespace(lineAfterNew), typeName + "(Of"))
			{
				int ofIndex = StringHelper.IndexOf(lineAfterNew, "(Of ");
				int closeParenthesisIndex = BracketHelper.FindClosingBracket(lineAfterNew, ofIndex);
				if (closeParenthesisIndex > -1)
				{
					indexAfterName = closeParenthesisIndex + 1;
				}
				else
				{
					indexAfterName = typeName.Length;
				}
			}
			else
			{
				indexAfterName = typeName.Length;
			}

			if (StringHelper.StartsWithAt(lineAfterNew, indexAfterName, '[', true))
			{
				bool braceElimination = false;
				bool needsToRevertBraceElimination = false;

				int openBracketIndex = line.IndexOf('[', startIndex);
				string arrayElementValues = BracketHelper.GetContents(line, openBracketIndex);
				string initializer = "";
				// Empty brackets: C# then carries an explicit initializer. Right after '=', this
				// is flagged so the New part may later be cut back to only the braces.
				if (arrayElementValues.Trim().Length == 0)
				{
					if (precededImmediatelyByAssignment)
					{
						needsToRevertBraceElimination = true;
					}
				}
				else
				{
					int closeBracketIndex = BracketHelper.FindClosingBracket(line, openBracketIndex);
					// A bracket that ends the line gets {} appended. If '=' comes right before it,
					// the New may later be moved into the declaration instead.
					if (closeBracketIndex + 1 == line.Length)
					{
						line += "{}";
						if (precededImmediatelyByAssignment)
						{
							braceElimination = true;
						}
					}
					else if (StringHelper.NextChar(line, closeBracketIndex + 1) == '{')
					{
						if (precededImmediatelyByAssignment)
						{
							needsToRevertBraceElimination = true;
						}
					}
					else
					{
						line = line.Insert(closeBracketIndex + 1, "{}");
					}

					// Each comma-separated size is lowered on its own. For example, [10, n] gives
					// "9, " plus whatever GetDecrementedValue returns for n, and [3, 0] gives "2,
					// ".
					string[] dimensions = StringHelper.Split(arrayElementValues, ',', false);
					for (int i = 0; i < dimensions.Length; i++)
					{
						string dimension = dimensions[i].Trim();
						string dimensionValue;
						DataType integerKind;
						bool isIntegerLiteral = NumericHelper.TryGetIntegerKind(dimension, out integerKind);
						if (isIntegerLiteral && integerKind == DataType.Int)
						{
							// A literal of int or long type is parsed and lowered by one; a result
							// of -1, from a size of 0, leaves that dimension empty.
							int upperBound = NumericHelper.ParseInt(dimension) - 1;
							if (upperBound == -1)
							{
								dimensionValue = "";
							}
							else
							{
								dimensionValue = upperBound.ToString();
							}
						}
						else if (isIntegerLiteral && integerKind == DataType.Long)
						{
							long upperBound = NumericHelper.ParseLong(dimension) - 1L;
							if (upperBound == -1L)
							{
								dimensionValue = "";
							}
							else
							{
								dimensionValue = upperBound.ToString();
							}
						}
						else if (dimension.Length > 0)
						{
							dimensionValue = NumericHelper.GetDecrementedValue(dimension);
						}
						else
						{
							dimensionValue = "";
						}

						if (i == 0)
						{
							initializer = dimensionValue;
						}
						else
						{
							initializer += ", " + dimensionValue;
						}
					}

					// An initializer that is fully empty comes only from a single zero or blank
					// size, and then the bracket contents are simply removed.
					if (initializer.Length > 0)
					{
						line = StringHelper.ReplaceRange(line, openBracketIndex + 1, arrayElementValues.Length, initializer);
					}
					else
					{
						line = line.Remove(openBracketIndex + 1, arrayElementValues.Length);
					}
				}

				// Applies only when the option to omit New for array initializers is on, the line
				// has no Sub, and the line is a declaration whose text before '=' contains As with
				// the same type name.
				if ((braceElimination || needsToRevertBraceElimination) && Options.ConversionOptions.OmitNewForArrayInitializers && StringHelper.IndexOfWord(line, VBKeywords.Sub, 0, true) == -1)
				{
					string firstWord = IdentifierHelper.GetWordAfter(line, 0);
					if (firstWord == VBKeywords.Dim || firstWord == VBKeywords.Static || DeclarationHelper.IsDeclaration(line))
					{
						int equalsIndex = line.LastIndexOf('=', startIndex);
						if (StringHelper.IndexOfWord(line.Substring(0, equalsIndex), VBKeywords.As + " " + typeName, 0, true) > -1)
						{
							// Everything between '=' and the brace is replaced by one space, so
							// Dim a As Integer[] = New Integer[] {1, 2} becomes Dim a As Integer[]
							// = {1, 2}.
							if (needsToRevertBraceElimination)
							{
								int braceIndex = StringHelper.IndexOfCode(line, '{', equalsIndex);
								if (braceIndex > -1)
								{
									line = line.Remove(equalsIndex + 1, braceIndex - equalsIndex - 1).Insert(equalsIndex + 1, " ");
								}
							}
							else if (braceElimination && !Options.ConversionOptions.AllowNewArrayZeroLength)
							{
								int openIndex = line.IndexOf('[');
								if (openIndex > -1 && openIndex < startIndex)
								{
									line = line.Substring(0, equalsIndex).TrimEnd();
									int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
									if (initializer.Length == 0)
									{
										initializer = "-1";
									}
									else if (initializer.Replace(",", "").Trim().Length == 0)
									{
										initializer = initializer.Replace(",", "-1,");
										initializer += "-1";
									}
									line = StringHelper.ReplaceRange(line, openIndex + 1, closeIndex - openIndex - 1, initializer);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// After a call with empty parentheses to any name in StringExpressions.StringFunctions, a
	/// following + is treated as concatenation. All six spacing variants become "name() &amp; ", so
	/// " ()" also loses its space.
	/// </summary>
	private static void ConvertStringFunctionConcatenation(ref string line)
	{
		if (line.IndexOf('+') > -1 && line.Contains("()"))
		{
			foreach (string function in StringExpressions.StringFunctions)
			{
				line = StringHelper.Replace(line, function + "() + ", function + "() & ", true, true);
				line = StringHelper.Replace(line, function + " () + ", function + "() & ", true, true);
				line = StringHelper.Replace(line, function + "()+ ", function + "() & ", true, true);
				line = StringHelper.Replace(line, function + " ()+ ", function + "() & ", true, true);
				line = StringHelper.Replace(line, function + "()+", function + "() & ", true, true);
				line = StringHelper.Replace(line, function + " ()+", function + "() & ", true, true);
			}
		}
	}

	/// <summary>
	/// Decides from the tokens on either side whether + joins strings. Next to known string
	/// constants, ControlChars members, Environment.NewLine or a string literal it becomes &amp;,
	/// and += with a literal on the right becomes &amp;=. The last loop then carries &amp; on to
	/// the later + operators of the same chain.
	/// </summary>
	private static void ConvertAdditionToConcatenation(ref string line)
	{
		if (line.IndexOf('+') == -1)
		{
			return;
		}

		int index;

		// Each constant is checked on both sides of the operator, for every spacing variant, and
		// the result always has one space around &.
		foreach (string part in StringExpressions.StringConstants)
		{
			line = StringHelper.Replace(line, part + " + ", part + " & ", true, true);
			line = StringHelper.Replace(line, part + "+ ", part + " & ", true, true);
			line = StringHelper.Replace(line, part + "+", part + " & ", true, true);

			line = StringHelper.Replace(line, " + " + part, " & " + part, true, true);
			line = StringHelper.Replace(line, " +" + part, " & " + part, true, true);
			line = StringHelper.Replace(line, "+" + part, " & " + part, true, true);
		}

		foreach (string part in ControlCharsConstants)
		{
			line = StringHelper.Replace(line, part + " + ", part + " & ", true, true);
			line = StringHelper.Replace(line, part + "+ ", part + " & ", true, true);
			line = StringHelper.Replace(line, part + "+", part + " & ", true, true);

			line = StringHelper.Replace(line, " + " + part, " & " + part, true, true);
			line = StringHelper.Replace(line, " +" + part, " & " + part, true, true);
			line = StringHelper.Replace(line, "+" + part, " & " + part, true, true);
		}

		if (line.Contains("Environment.NewLine"))
		{
			line = StringHelper.Replace(line, "Environment.NewLine + ", "Environment.NewLine & ", true, true);
			line = StringHelper.Replace(line, "Environment.NewLine+ ", "Environment.NewLine & ", true, true);
			line = StringHelper.Replace(line, "Environment.NewLine+", "Environment.NewLine & ", true, true);

			line = StringHelper.Replace(line, " + Environment.NewLine", " & Environment.NewLine", true, true);
			line = StringHelper.Replace(line, " +Environment.NewLine", " & Environment.NewLine", true, true);
			line = StringHelper.Replace(line, "+Environment.NewLine", " & Environment.NewLine", true, true);

			line = StringHelper.Replace(line, " + System.Environment.NewLine", " & System.Environment.NewLine", true, true);
			line = StringHelper.Replace(line, " +System.Environment.NewLine", " & System.Environment.NewLine", true, true);
			line = StringHelper.Replace(line, "+System.Environment.NewLine", " & System.Environment.NewLine", true, true);
		}

		// += followed by a string literal appends to a string, and is written as &= with one space
		// on each side.
		line = StringHelper.Replace(line, " += \"", " &= \"", false, true);
		line = StringHelper.Replace(line, "+= \"", " &= \"", false, true);
		line = StringHelper.Replace(line, " +=\"", " &= \"", false, true);
		line = StringHelper.Replace(line, "+=\"", " &= \"", false, true);

		index = -1;
		// Handles "+ (" followed by a string literal. The next search starts after the next quote
		// found from two characters past the operator, and the loop stops when there is no such
		// quote.
		while ((index = StringHelper.IndexOfCode(line, "+ (\"", index + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int openIndex = line.IndexOf('(', index);
			int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
			if (closeIndex > -1)
			{
				// leave C# syntax of "x" + ("y").ToString() alone
				if (closeIndex + 1 >= line.Length || StringHelper.NextChar(line, closeIndex + 1) != '.')
				{
					line = StringHelper.ReplaceCharAt(line, index, '&');
					// A space is put before & when the character before it is not already one, and
					// index moves along so that it still points at the &.
					if (line[index - 1] != ' ')
					{
						line = line.Insert(index, " ");
						index++;
					}
				}
			}

			index = StringHelper.IndexOfQuote(line, index + 2);
			if (index == -1)
			{
				break;
			}
		}

		index = -1;
		// Same step for "+ " followed directly by a string literal: x+ "a" becomes x & "a".
		while ((index = StringHelper.IndexOfCode(line, "+ \"", index + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			line = StringHelper.ReplaceCharAt(line, index, '&');
			if (line[index - 1] != ' ')
			{
				line = line.Insert(index, " ");
				index++;
			}

			index = StringHelper.IndexOfQuote(line, index + 2);
			if (index == -1)
			{
				break;
			}
		}

		index = -1;
		// Replacing the + with "& " also separates the operator from the quote: x+"a" becomes x &
		// "a".
		while ((index = StringHelper.IndexOfCode(line, "+\"", index + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			line = StringHelper.ReplaceCharAt(line, index, "& ");
			if (line[index - 1] != ' ')
			{
				line = line.Insert(index, " ");
				index++;
			}

			index = StringHelper.IndexOfQuote(line, index + 2);
			if (index == -1)
			{
				break;
			}
		}

		index = -1;
		// A + that follows a closing quote becomes &, unless the quote found actually opens a
		// literal and the + is part of its text, as in x & " + y".
		while ((index = StringHelper.IndexOf(line, "\" + ", index + 1)) > -1)
		{
			int plusIndex = line.IndexOf('+', index + 1);
			if (!StringHelper.IsInsideStringLiteral(line, plusIndex))
			{
				line = StringHelper.ReplaceCharAt(line, plusIndex, '&');
			}
		}

		index = -1;
		// The same step for a character literal, which ends in "c in VB.
		while ((index = StringHelper.IndexOf(line, "\"c + ", index + 1)) > -1)
		{
			int plusIndex = line.IndexOf('+', index + 1);
			if (!StringHelper.IsInsideStringLiteral(line, plusIndex))
			{
				line = StringHelper.ReplaceCharAt(line, plusIndex, '&');
			}
		}

		index = -1;
		// Replaces "+ " after the quote with " & ": "a"+ b becomes "a" & b.
		while ((index = StringHelper.IndexOf(line, "\"+ ", index + 1)) > -1)
		{
			if (!StringHelper.IsInsideStringLiteral(line, index + 1))
			{
				line = StringHelper.ReplaceRange(line, index + 1, 2, " & ");
			}
		}

		index = -1;
		// Replaces " +" after the quote with " & ": "a" +b becomes "a" & b.
		while ((index = StringHelper.IndexOf(line, "\" +", index + 1)) > -1)
		{
			if (!StringHelper.IsInsideStringLiteral(line, index + 2))
			{
				line = StringHelper.ReplaceRange(line, index + 1, 2, " & ");
			}
		}

		index = -1;
		// Replaces the + in "a"+b with " & ", giving "a" & b.
		while ((index = StringHelper.IndexOf(line, "\"+", index + 1)) > -1)
		{
			if (!StringHelper.IsInsideStringLiteral(line, index + 1))
			{
				line = StringHelper.ReplaceCharAt(line, index + 1, " & ");
			}
		}

		// VB's "&" binds more loosely than "+": the chain that a concatenation starts concatenates each operand after it
		// ("a & b + c" becomes "a & b & c", as C# adds from the left)
		index = -1;
		// end is the position just past the operand that follows this &. Only + signs found before
		// end, and reported by BracketHelper.IsSameLevel as on the & sign's level, are changed.
		while ((index = StringHelper.IndexOfCode(line, " & ", index + 1, true)) > -1)
		{
			int end = index + 2 + ExpressionHelper.GetFollowingExpression(line, index + 1, ExpressionOptions.None).Length;
			int plusIndex = index;
			while ((plusIndex = StringHelper.IndexOfCode(line, " + ", plusIndex + 1, true)) > -1 && plusIndex < end)
			{
				if (BracketHelper.IsSameLevel(line, index, plusIndex))
				{
					line = StringHelper.ReplaceCharAt(line, plusIndex + 1, '&');
				}
			}
		}
	}

	/// <summary>
	/// Each quote directly followed by ( and not inside a literal gets .Chars inserted. The search
	/// then starts again one character past the quote, which now comes before .Chars, so the same
	/// place is not matched twice.
	/// </summary>
	private static void ConvertOpenParenthesesToCharAccess(ref string line)
	{
		int index = -1;
		while ((index = StringHelper.IndexOf(line, "\"(", index + 1)) > -1)
		{
			if (!StringHelper.IsInsideStringLiteral(line, index + 1))
			{
				line = line.Insert(index + 1, ".Chars");
			}
		}
	}

	/// <summary>
	/// Rewrites Nullable(Of T). Where it follows As and the C-style form is allowed, the ? goes on
	/// the declared name: x As Nullable(Of Integer) becomes x? As Integer, and f(a) As ... becomes
	/// f?(a) As Integer. Otherwise it becomes T? in place.
	/// </summary>
	private static void ConvertNullableToShorthand(ref string line)
	{
		if (line.IndexOf('(') == -1)
		{
			return;
		}

		int startIndex = -1;
		while ((startIndex = StringHelper.IndexOfCode(line, "Nullable(Of ", startIndex + 1, false)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int openParenthesisIndex = line.IndexOf('(', startIndex);
			int closeParenthesisIndex = BracketHelper.FindClosingBracket(line, openParenthesisIndex);
			if (closeParenthesisIndex > -1)
			{
				// The type is the bracket contents without the leading "Of ".
				string type = BracketHelper.GetContents(line, openParenthesisIndex, closeParenthesisIndex).Substring("Of ".Length);
				if (type.Length > 0)
				{
					int asIndex;
					if (IdentifierHelper.GetWordBefore(line, startIndex - 1) == VBKeywords.As)
					{
						asIndex = StringHelper.LastIndexOfWholeWord(line, VBKeywords.As, startIndex, true);
					}
					else
					{
						asIndex = -1;
					}

					// Any Function, Sub or delegate word anywhere on the line marks it as a lambda
					// or delegate.
					bool isLambdaOrDelegate = StringHelper.IndexOfWord(line, VBKeywords.Function, 0, true) > -1
						|| StringHelper.IndexOfWord(line, VBKeywords.Sub, 0, true) > -1
						|| StringHelper.IndexOfWord(line, CSharpKeywords.Delegate, 0, true) > -1
						|| StringHelper.IndexOfWord(line, "delegate", 0, true) > -1;

					// T? is written in place when no As comes before it, when the C-style form is
					// turned off, or when it is on a lambda or delegate line with the As outside
					// round brackets.
					if (asIndex == -1 || Options.ConversionOptions.CStyleNullableUnsupported || isLambdaOrDelegate && !BracketHelper.IsInsideBrackets(line, asIndex, BracketKind.Round))
					{
						line = StringHelper.ReplaceRange(line, startIndex, 1 + closeParenthesisIndex - startIndex, type + "?");
					}
					else if (StringHelper.NextChar(line, closeParenthesisIndex + 1) == '(')
					{
						// A parenthesis right after the type, such as an array bound, also keeps
						// the T? form.
						line = StringHelper.ReplaceRange(line, startIndex, 1 + closeParenthesisIndex - startIndex, type + "?");
					}
					else
					{
						line = StringHelper.ReplaceRange(line, startIndex, 1 + closeParenthesisIndex - startIndex, type);
						if (StringHelper.PreviousChar(line, asIndex - 1) == ')')
						{
							int closingParenthesisIndex = line.LastIndexOf(')', asIndex);
							int openingParenthesisIndex = BracketHelper.FindOpeningBracket(line, closingParenthesisIndex);
							if (openingParenthesisIndex > -1)
							{
								line = line.Insert(openingParenthesisIndex, "?");
							}
						}
						else
						{
							// asIndex - 1 is the space before As, so the ? lands right after the
							// name: "x As" becomes "x? As".
							line = line.Insert(asIndex - 1, "?");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// On a line without the word operator, x %= v becomes x = x Mod v, with all the text before %=
	/// used as the variable and the indent kept. This is skipped when a '&lt;' comes right before
	/// it. Then every remaining % becomes Mod.
	/// </summary>
	private static void ConvertModulusToMod(ref string line)
	{
		if (line.IndexOf('%') == -1)
		{
			return;
		}

		if (StringHelper.IndexOfCode(line, "operator", 0, false) == -1)
		{
			int modulusAssignmentIndex = StringHelper.IndexOfCode(line, "%=", 0, true);
			if (modulusAssignmentIndex > -1 && StringHelper.PreviousChar(line, modulusAssignmentIndex - 1) != '<')
			{
				string variable = line.Substring(0, modulusAssignmentIndex).Trim();
				string value = line.Substring(modulusAssignmentIndex + 2).Trim();
				line = StringHelper.GetIndent(line) + variable + " = " + variable + " Mod " + value;
			}
		}

		// The most specific spacing is replaced first, so a % b, a %b, a% b and a%b all end up as
		// a Mod b with single spaces.
		line = StringHelper.Replace(line, " % ", " Mod ", true, true);
		line = StringHelper.Replace(line, " %", " Mod ", true, true);
		line = StringHelper.Replace(line, "% ", " Mod ", true, true);
		line = StringHelper.Replace(line, "%", " Mod ", true, true);
	}

	/// <summary>
	/// Each Convert.ToX call becomes the matching VB conversion function. The System.-qualified
	/// name is tried first so that its prefix is not left behind; the early returns are only quick
	/// filters.
	/// </summary>
	private static void ConvertConvertMethodCalls(ref string line)
	{
		if (line.IndexOf('.') == -1)
		{
			return;
		}

		if (StringHelper.IndexOf(line, "Convert.To") == -1)
		{
			return;
		}

		MethodCallReplacer.Replace(ref line, "System.Convert.ToBoolean", "CBool", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToBoolean", "CBool", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToByte", "CByte", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToByte", "CByte", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToChar", "CChar", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToChar", "CChar", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToDateTime", "CDate", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToDateTime", "CDate", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToDecimal", "CDec", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToDecimal", "CDec", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToDouble", "CDbl", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToDouble", "CDbl", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToInt16", "CShort", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToInt16", "CShort", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToInt32", "CInt", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToInt32", "CInt", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToInt64", "CLng", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToInt64", "CLng", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToSingle", "CSng", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToSingle", "CSng", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToString", "CStr", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToString", "CStr", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToSByte", "CSByte", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToSByte", "CSByte", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToUInt16", "CUShort", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToUInt16", "CUShort", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToUInt32", "CUInt", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToUInt32", "CUInt", 1);

		MethodCallReplacer.Replace(ref line, "System.Convert.ToUInt64", "CULng", 1);
		MethodCallReplacer.Replace(ref line, "Convert.ToUInt64", "CULng", 1);
	}

	/// <summary>
	/// When enabled, x As T = New T(args) becomes x As New T(args). For each "= New", the text of
	/// the created type is measured. The line must end in " As " plus exactly that text right
	/// before '=', and must not have "? As". Dim l As List(Of Integer) = New List(Of Integer)()
	/// becomes Dim l As New List(Of Integer)().
	/// </summary>
	private static void ConvertToAsNewSyntax(ref string line)
	{
		if (Options.ConversionOptions.UseAsNewSyntax)
		{
			int assignmentIndex = -1;
			while ((assignmentIndex = StringHelper.IndexOfCode(line, "= New", assignmentIndex + 1, true)) > -1)
			{
				if (App.IsCancelled)
				{
					return;
				}

				// Position just past "= New", where the type name is looked for.
				int typeStart = assignmentIndex + "= ".Length + "New".Length;
				string typeName = IdentifierHelper.GetWordAfter(line, typeStart);
				if (typeName.Length > 0)
				{
					string createdType;
					int endOfType;
					int typeNameIndex = StringHelper.IndexOf(line, typeName, typeStart);
					int afterTypeNameIndex = typeNameIndex + typeName.Length;
					if (StringHelper.NextChar(line, afterTypeNameIndex) == '(')
					{
						int openIndex = line.IndexOf('(', afterTypeNameIndex);
						// For a generic type, the (Of ...) group is part of the type. What comes
						// after it decides the shape: constructor arguments, member access, or
						// nothing.
						if (StringHelper.StartsWithAt(line, openIndex, "(Of ", false, true))
						{
							int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
							if (closeIndex > -1)
							{
								char nextChar = StringHelper.NextChar(line, closeIndex + 1);
								if (nextChar == '(')
								{
									openIndex = line.IndexOf('(', closeIndex + 1);
									createdType = line.Substring(typeNameIndex, openIndex - typeNameIndex).TrimEnd();
									endOfType = openIndex;
								}
								else if (nextChar == '.')
								{
									int dotIndex = line.IndexOf('.', closeIndex + 1);
									// Member access after the generic group, such as a nested
									// type, is part of the created type; a trailing () is left out
									// as constructor arguments.
									string memberAccess = ExpressionHelper.GetFollowingExpression(line, dotIndex, ExpressionOptions.UnaryOps);
									if (StringHelper.EndsWith(memberAccess, "()"))
									{
										memberAccess = memberAccess.Substring(0, memberAccess.Length - "()".Length);
									}
									int memberAccessEnd = dotIndex + memberAccess.Length + 1;
									createdType = line.Substring(typeNameIndex, memberAccessEnd - typeNameIndex);
									endOfType = memberAccessEnd;
								}
								else
								{
									createdType = line.Substring(typeNameIndex, 1 + closeIndex - typeNameIndex);
									endOfType = closeIndex + 1;
								}
							}
							else
							{
								// An (Of group that is never closed stops the rewrite for the rest
								// of the line.
								return;
							}
						}
						else
						{
							// A non-generic type followed by arguments: the type text runs up to
							// the parenthesis, with trailing spaces trimmed.
							createdType = line.Substring(typeNameIndex, openIndex - typeNameIndex).TrimEnd();
							endOfType = openIndex;
						}
					}
					else
					{
						createdType = typeName;
						endOfType = afterTypeNameIndex;
					}

					// When New is not being omitted for array initializers, a creation whose
					// argument list is followed by '{' leaves the rest of the line unchanged.
					if (!Options.ConversionOptions.OmitNewForArrayInitializers && endOfType < line.Length && StringHelper.NextChar(line, endOfType) == '(')
					{
						int argumentsOpenIndex = line.IndexOf('(', endOfType);
						int argumentsCloseIndex = BracketHelper.FindClosingBracket(line, argumentsOpenIndex);
						if (argumentsCloseIndex > -1 && argumentsCloseIndex + 1 < line.Length && StringHelper.NextChar(line, argumentsCloseIndex + 1) == '{')
						{
							return;
						}
					}

					// A brace straight after the type (an initializer) also keeps the = New form.
					if (endOfType == line.Length || StringHelper.NextChar(line, endOfType) != '{')
					{
						if (StringHelper.EndsWithAt(line, assignmentIndex - 1, " " + VBKeywords.As + " " + createdType, true, true)
							&& !StringHelper.EndsWithAt(line, assignmentIndex - 1, "? " + VBKeywords.As + " " + createdType, true, true))
						{
							// Searches backwards for the As at the same bracket depth as '=', so
							// an As inside a parameter list is skipped. The text from that As to
							// the end of the type is replaced.
							int depth = BracketHelper.GetNestingDepth(line, assignmentIndex);
							int asIndex = assignmentIndex;
							while ((asIndex = StringHelper.LastIndexOfWholeWord(line, VBKeywords.As, asIndex - 1, true)) > -1)
							{
								if (App.IsCancelled)
								{
									return;
								}

								if (BracketHelper.GetNestingDepth(line, asIndex) == depth)
								{
									break;
								}
							}
							line = StringHelper.ReplaceRange(line, asIndex, endOfType - asIndex, VBKeywords.As + " New " + createdType);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Each Parse call on a numeric, Boolean, Char or date type becomes the matching VB conversion
	/// function. The VB type names Short, Integer, Long, UShort, UInteger, ULong and Date are
	/// matched as well as the framework names, and qualified names are tried first.
	/// </summary>
	private static void ConvertParseMethodCalls(ref string line)
	{
		if (line.IndexOf('.') == -1)
		{
			return;
		}

		MethodCallReplacer.Replace(ref line, "System.Boolean.Parse", "CBool", 1);
		MethodCallReplacer.Replace(ref line, "Boolean.Parse", "CBool", 1);
		MethodCallReplacer.Replace(ref line, "System.Byte.Parse", "CByte", 1);
		MethodCallReplacer.Replace(ref line, "Byte.Parse", "CByte", 1);
		MethodCallReplacer.Replace(ref line, "System.Char.Parse", "CChar", 1);
		MethodCallReplacer.Replace(ref line, "Char.Parse", "CChar", 1);
		MethodCallReplacer.Replace(ref line, "System.DateTime.Parse", "CDate", 1);
		MethodCallReplacer.Replace(ref line, "DateTime.Parse", "CDate", 1);
		MethodCallReplacer.Replace(ref line, "Date.Parse", "CDate", 1);
		MethodCallReplacer.Replace(ref line, "System.Decimal.Parse", "CDec", 1);
		MethodCallReplacer.Replace(ref line, "Decimal.Parse", "CDec", 1);
		MethodCallReplacer.Replace(ref line, "System.Double.Parse", "CDbl", 1);
		MethodCallReplacer.Replace(ref line, "Double.Parse", "CDbl", 1);
		MethodCallReplacer.Replace(ref line, "System.Int16.Parse", "CShort", 1);
		MethodCallReplacer.Replace(ref line, "Int16.Parse", "CShort", 1);
		MethodCallReplacer.Replace(ref line, "Short.Parse", "CShort", 1);
		MethodCallReplacer.Replace(ref line, "System.Int32.Parse", "CInt", 1);
		MethodCallReplacer.Replace(ref line, "Int32.Parse", "CInt", 1);
		MethodCallReplacer.Replace(ref line, "Integer.Parse", "CInt", 1);
		MethodCallReplacer.Replace(ref line, "System.Int64.Parse", "CLng", 1);
		MethodCallReplacer.Replace(ref line, "Int64.Parse", "CLng", 1);
		MethodCallReplacer.Replace(ref line, "Long.Parse", "CLng", 1);
		MethodCallReplacer.Replace(ref line, "System.Single.Parse", "CSng", 1);
		MethodCallReplacer.Replace(ref line, "Single.Parse", "CSng", 1);
		MethodCallReplacer.Replace(ref line, "System.SByte.Parse", "CSByte", 1);
		MethodCallReplacer.Replace(ref line, "SByte.Parse", "CSByte", 1);
		MethodCallReplacer.Replace(ref line, "System.UInt16.Parse", "CUShort", 1);
		MethodCallReplacer.Replace(ref line, "UInt16.Parse", "CUShort", 1);
		MethodCallReplacer.Replace(ref line, "UShort.Parse", "CUShort", 1);
		MethodCallReplacer.Replace(ref line, "System.UInt32.Parse", "CUInt", 1);
		MethodCallReplacer.Replace(ref line, "UInt32.Parse", "CUInt", 1);
		MethodCallReplacer.Replace(ref line, "UInteger.Parse", "CUInt", 1);
		MethodCallReplacer.Replace(ref line, "System.UInt64.Parse", "CULng", 1);
		MethodCallReplacer.Replace(ref line, "UInt64.Parse", "CULng", 1);
		MethodCallReplacer.Replace(ref line, "ULong.Parse", "CULng", 1);
	}

	/// <summary>
	/// Rebuilds a verbatim string that earlier code wrapped in open and close markers. The
	/// doubled-quote marker becomes "", which is VB's escaped quote. The line-join marker becomes a
	/// CRLF, followed by the comment token on comment lines so the next part stays a comment.
	/// Markers and quotes are then replaced by one plain literal.
	/// </summary>
	private static void ConvertVerbatimStrings(ref string line, bool isCommentLine)
	{
		int startIndex = -1;
		while ((startIndex = StringHelper.IndexOf(line, "\"TangibleTempVerbatimOpenTag", startIndex + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int closeTagIndex = StringHelper.IndexOf(line, "TangibleTempVerbatimCloseTag", startIndex + "TangibleTempVerbatimOpenTag".Length);
			// A missing close marker, or a missing quote after it, stops processing for the rest
			// of the line.
			if (closeTagIndex == -1)
			{
				break;
			}

			int contentStart = startIndex + "\"".Length + "TangibleTempVerbatimOpenTag".Length;
			string content = line.Substring(contentStart, closeTagIndex - contentStart);
			content = content.Replace("TangibleTempVerbatimDoubleQuote", "\"\"");
			if (isCommentLine)
			{
				content = content.Replace("TangibleTempVerbatimStringLiteralLineJoin", "\r\n" + CodeComments.LineCommentToken);
			}
			else
			{
				content = content.Replace("TangibleTempVerbatimStringLiteralLineJoin", "\r\n");
			}

			int closeQuoteIndex = StringHelper.IndexOf(line, "\"", closeTagIndex);
			if (closeQuoteIndex == -1)
			{
				break;
			}

			line = StringHelper.ReplaceRange(line, startIndex, 1 + closeQuoteIndex - startIndex, "\"" + content + "\"");
		}
	}

	// a comment of the converted code: the C# keywords its XML documentation names (<see langword="null"/>) become the
	// VB keywords
	private static string ProcessComment(string comment)
	{
		int index = -1;
		// Each langword="..." value found in the map is replaced, so langword="virtual" becomes
		// langword="Overridable". Other values are left as written, and a value with no closing
		// quote ends the scan.
		while ((index = StringHelper.IndexOf(comment, "langword=\"", index + 1)) > -1)
		{
			int start = index + "langword=\"".Length;
			int end = comment.IndexOf('"', start);
			if (end == -1)
			{
				break;
			}

			if (LangwordKeywords.TryGetValue(comment.Substring(start, end - start), out string keyword))
			{
				comment = StringHelper.ReplaceRange(comment, start, end - start, keyword);
			}
		}

		return comment;
	}

	/// <summary>
	/// Drops an empty argument list after New T or New T(Of U) when no brace follows. New Foo()
	/// becomes New Foo, but New Foo() {...} is kept. A New written as [New] stops the scan for the
	/// rest of the line.
	/// </summary>
	private static void RemoveEmptyConstructorParentheses(ref string line)
	{
		if (line.IndexOf('(') == -1)
		{
			return;
		}

		int newIndex = -1;
		while ((newIndex = StringHelper.IndexOfWord(line, VBKeywords.New, newIndex + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			if (StringHelper.EndsWithAt(line, newIndex - 1, NewExclusionPrefix, true, true))
			{
				return;
			}

			int typeStart = newIndex + VBKeywords.New.Length;
			string typeName = IdentifierHelper.GetWordAfter(line, typeStart);
			int afterTypeNameIndex = StringHelper.IndexOf(line, typeName, typeStart) + typeName.Length;
			if (StringHelper.NextChar(line, afterTypeNameIndex) == '(')
			{
				int argumentsOpenIndex = -1;
				int openIndex = line.IndexOf('(', afterTypeNameIndex);
				if (StringHelper.StartsWithAt(line, openIndex, "(Of ", false, true))
				{
					int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
					if (closeIndex == -1)
					{
						// An (Of group that is never closed skips this New and the search goes on.
						continue;
					}

					// For a generic type, only a second parenthesis group after (Of ...) counts as
					// the argument list.
					if (StringHelper.NextChar(line, closeIndex + 1) == '(')
					{
						argumentsOpenIndex = line.IndexOf('(', closeIndex + 1);
					}
				}
				else
				{
					argumentsOpenIndex = openIndex;
				}

				if (argumentsOpenIndex > -1 && StringHelper.NextChar(line, argumentsOpenIndex + 1) == ')')
				{
					int argumentsCloseIndex = line.IndexOf(')', argumentsOpenIndex + 1);
					if (argumentsCloseIndex + 1 == line.Length || StringHelper.NextChar(line, argumentsCloseIndex + 1) != '{')
					{
						line = line.Remove(argumentsOpenIndex, 1 + argumentsCloseIndex - argumentsOpenIndex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches If cond Then, then one statement, then End If, using FindNextCodeLine to find the
	/// next code lines. The statement must not be Else, ElseIf or End If. On a match it sets
	/// joinedLineIndex, writes "ignore" over every other line up to and including End If, and moves
	/// the If line's trailing comment into movedComment.
	/// </summary>
	private static void CombineSingleStatementIf(string line, List<string> lines, int index, ref int joinedLineIndex, ref string trailingComment, out string movedComment)
	{
		movedComment = "";
		if (StringHelper.StartsWithAt(line, 0, "If ", true, true) && StringHelper.EndsWith(line, " Then"))
		{
			int statementIndex = ExpressionHelper.FindNextCodeLine(lines, index + 1);
			if (statementIndex > -1)
			{
				string statement = lines[statementIndex].Trim();
				if (statement != "Else" && !StringHelper.StartsWith(statement, "ElseIf") && !StringHelper.StartsWith(statement, "End If"))
				{
					int endIfIndex = ExpressionHelper.FindNextCodeLine(lines, statementIndex + 1);
					if (endIfIndex > -1 && lines[endIfIndex].Trim() == "End If")
					{
						joinedLineIndex = statementIndex;
						for (int i = index + 1; i <= endIfIndex; i++)
						{
							if (i != statementIndex)
							{
								lines[i] = "ignore";
							}
						}
						movedComment = trailingComment;
						trailingComment = "";
					}
				}
			}
		}
	}

	/// <summary>
	/// Names that ConvertAdditionToConcatenation treats like string constants, so a + beside any of
	/// them becomes &amp;.
	/// </summary>
	private static IReadOnlyList<string> ControlCharsConstants { get; } = new List<string>() { "ControlChars.CrLf", "ControlChars.Lf", "ControlChars.Back", "ControlChars.Tab", "ControlChars.Cr", "ControlChars.VerticalTab", "ControlChars.FormFeed", "ControlChars.NullChar", "ControlChars.NewLine", "ControlChars.Quote" };
}
