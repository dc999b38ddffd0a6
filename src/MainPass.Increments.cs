/*
 * Rewrites one source line at a time for VB output, pulling assignments, ++ and -- operators and
 * is-pattern variables out of expressions, and writing enum member lists one member per output
 * line. An extracted statement is placed in one of two ways. It can be passed through Convert and
 * placed with ExpressionHelper.InsertConvertedStatement, or it can be put into lines at lineIndex
 * as unconverted source with InsertSourceStatement. Every method except ConvertEnumMembers changes
 * line in place, and it adds a ControlFlags note to Notes where a construct is left as it is.
 * Loops check App.IsCancelled and return early, which can leave a line partly rewritten.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed partial class MainPass
{
	/// <summary>
	/// Handles two shapes. The first is a leading parenthesised assignment used as a receiver, such
	/// as (x = y).Foo(). Otherwise the '=' signs are scanned from the right, and an assignment
	/// inside round brackets, in a Select Case header or in a chain is pulled out into its own
	/// statement. Each extraction returns at once, though the round-bracket case recurses first to
	/// handle the rest. A construct it cannot extract sets reportUnconverted.
	/// </summary>
	private static void ExtractAssignmentsWithinExpressions(ref string line, System.Text.StringBuilder output, System.Collections.Generic.List<string> lines, ref int lineIndex, MainPass converter, DirectiveState context)
	{
		// Set by branches that meet an assignment they cannot move out. It is reported only once,
		// at the end, and only when the Return split below does not apply.
		bool reportUnconverted = false;
		if (line.IndexOf('=') > -1 && StringHelper.StartsWithAt(line, 0, '(', true))
		{
			int openParen = line.IndexOf('(');
			int closeParen = BracketHelper.FindClosingBracket(line, openParen);
			if (closeParen > -1 && closeParen < line.Length - 1)
			{
				char nextChar = StringHelper.NextChar(line, closeParen + 1);
				if (nextChar == '.' || nextChar == '[')
				{
					int equalsIndex = line.IndexOf('=');
					// equalsIndex is the first '=' on the line. It must lie inside the leading
					// parentheses and must not be part of == or !=, and both sides must be plain
					// identifiers.
					if (equalsIndex < closeParen && line[equalsIndex + 1] != '=' && line[equalsIndex - 1] != '!')
					{
						string target = line.Substring(openParen + 1, equalsIndex - openParen - 1).Trim();
						string value = line.Substring(equalsIndex + 1, closeParen - equalsIndex - 1).Trim();
						if (IdentifierHelper.IsIdentifier(target) && IdentifierHelper.IsIdentifier(value))
						{
							string assignment = target + " = " + value;
							StatementPosition blockType = ExpressionHelper.Find_Statement_Position(line);
							assignment = Convert(assignment, true, null, false);
							ExpressionHelper.InsertConvertedStatement(ref line, blockType, output, assignment, lines, lineIndex, out var _, converter, assignment, context);
							// The line now reads the assigned value in place of the bracketed
							// assignment. For example, "(x = y).Foo()" becomes "y.Foo()", and "x =
							// y" is inserted as its own converted statement.
							line = StringHelper.GetIndent(line) + value + line.Substring(closeParen + 1);
							Notes.Add(ControlFlags.ExtractedAssignmentWithinExpression);
							return;
						}
					}
				}
			}
		}
		// assignmentFound is set at the first, rightmost, plain or compound assignment.
		// assignmentPos then holds where its operator starts, which is one character earlier for
		// compound forms such as +=.
		bool assignmentFound = false;
		int equalsPos = line.Length;
		int assignmentPos = -1;
		// Walks the '=' characters from right to left, each search starting just before the
		// previous match. equalsPos starts at line.Length so the whole line is covered, and a
		// match at index 0 ends the loop.
		while (equalsPos > 0 && (equalsPos = StringHelper.LastIndexOfWholeWord(line, '=', equalsPos - 1)) > -1)
		{
			char previousChar = '\0';
			if (App.IsCancelled)
			{
				return;
			}
			if (equalsPos > 0)
			{
				// For ==, the extra decrement moves the next search before both characters, so the
				// pair is skipped as a single comparison.
				if (line.Substring(equalsPos - 1, 2) == "==")
				{
					equalsPos--;
					continue;
				}
				previousChar = StringHelper.PreviousChar(line, equalsPos - 1);
				// A preceding ':', '<', '>' or '!' means :=, <=, >= or !=, none of which is an
				// assignment.
				switch (previousChar)
				{
				case ':':
				case '<':
				case '>':
					continue;
				}
				if (previousChar == '!')
				{
					continue;
				}
			}
			// The => of a lambda is skipped.
			if (line.Length > equalsPos + 1 && line[equalsPos + 1] == '>')
			{
				continue;
			}
			// An '=' inside curly braces, such as in an initializer, is ignored entirely.
			if (!BracketHelper.IsInsideBrackets(line, equalsPos, BracketKind.Curly))
			{
				// An '=' that comes after a Function( or Sub( on the line belongs to a lambda and
				// is skipped.
				int keywordCallPos = StringHelper.IndexOfWord(line, VBKeywords.Function + "(", 0, true);
				int otherKeywordCallPos = StringHelper.IndexOfWord(line, VBKeywords.Sub + "(", 0, true);
				if (keywordCallPos > -1 && keywordCallPos < equalsPos)
				{
					continue;
				}
				if (otherKeywordCallPos > -1 && otherKeywordCallPos < equalsPos)
				{
					continue;
				}
				// A line with a From word that does not start it is treated as a query. Since this
				// test does not depend on equalsPos, every '=' outside curly braces on such a line
				// lands in this branch, and the branches below never run for it.
				if (StringHelper.IndexOfWord(line, "From", 0, true) > -1 && !StringHelper.StartsWithAt(line, 0, "From", true, true))
				{
					if (!StringHelper.StartsWithAt(line, equalsPos + 1, "(From", true, true))
					{
						string nextWord = IdentifierHelper.GetWordAfter(line, equalsPos + 1);
						if (!(nextWord == "Group") && !(nextWord == "From"))
						{
							int fromPos = StringHelper.IndexOfWord(line, "From", 0, true);
							if (StringHelper.NextChar(line, fromPos + "From".Length) != '{')
							{
								string previousWord = IdentifierHelper.GetQualifiedWordBefore(line, equalsPos - 1);
								int previousWordPos;
								if (previousWord.Length > 0)
								{
									previousWordPos = StringHelper.LastIndexOf(line, previousWord, equalsPos);
									if (IdentifierHelper.GetQualifiedWordBefore(line, previousWordPos - 1) != "Let")
									{
										if (assignmentFound)
										{
											reportUnconverted = true;
										}
									}
								}
								else if (assignmentFound)
								{
									reportUnconverted = true;
								}
							}
						}
					}
				}
				else if (BracketHelper.IsInsideBrackets(line, equalsPos, BracketKind.Square))
				{
					// An assignment inside square brackets is not extracted, only reported.
					reportUnconverted = true;
				}
				else if (BracketHelper.IsInsideBrackets(line, equalsPos, BracketKind.Round))
				{
					// Extracts an assignment from inside round brackets. For Foo(x = 5), openPos
					// is 3, closePos is 9, the target is "x" and the value is "5". The line
					// becomes Foo(x), and the converted statement x = 5; is inserted.
					int openPos = BracketHelper.GetOpeningBracketIndex(line, equalsPos, BracketKind.Round);
					if (openPos > -1)
					{
						int closePos = BracketHelper.FindClosingBracket(line, openPos);
						if (closePos > -1)
						{
							string leftText = line.Substring(openPos + 1, equalsPos - openPos - 1).Trim();
							string target;
							string assignmentOperator;
							// If the text before '=' ends in an operator character, the assignment
							// is compound. The target then ends one character earlier, and the
							// two-character operator, such as "+=", is kept.
							if (StringHelper.EndsWith(leftText, '/') || StringHelper.EndsWith(leftText, '*') || StringHelper.EndsWith(leftText, '+') || StringHelper.EndsWith(leftText, '-') || StringHelper.EndsWith(leftText, '%') || StringHelper.EndsWith(leftText, '&') || StringHelper.EndsWith(leftText, '|') || StringHelper.EndsWith(leftText, '^'))
							{
								target = ExpressionHelper.GetPrecedingExpression(line, equalsPos - 1, ExpressionOptions.None).Trim();
								assignmentOperator = line.Substring(equalsPos - 1, 2);
							}
							else
							{
								target = ExpressionHelper.GetPrecedingExpression(line, equalsPos, ExpressionOptions.None).Trim();
								assignmentOperator = "=";
							}
							// Only targets that need no parentheses are extracted. Any other
							// target falls through to reportUnconverted below.
							if (!ExpressionHelper.NeedsParentheses(target))
							{
								string value = ExpressionHelper.GetFollowingExpression(line, equalsPos, ExpressionOptions.None).Trim();
								int targetPos = StringHelper.LastIndexOf(line, target, equalsPos - 1);
								string prefix;
								// prefix and suffix keep whatever else is inside the brackets
								// before the target and after the value.
								if (openPos + 1 < targetPos)
								{
									prefix = line.Substring(openPos + 1, targetPos - openPos - 1);
								}
								else
								{
									prefix = "";
								}
								int valueEnd = StringHelper.IndexOf(line, value, equalsPos + 1) + value.Length;
								string suffix;
								if (valueEnd < closePos)
								{
									suffix = line.Substring(valueEnd, closePos - valueEnd);
								}
								else
								{
									suffix = "";
								}
								string wordBefore = IdentifierHelper.GetQualifiedWordBefore(line, openPos - 1);
								// The brackets stay when they follow ')' or a word that is not a
								// keyword, as in a call or an index. When a keyword or nothing
								// word-like precedes them, they are dropped and only the target
								// remains.
								if (StringHelper.PreviousChar(line, openPos - 1) == ')' || (wordBefore.Length > 0 && !LanguageKeywords.IsVbKeywordIgnoreCase(wordBefore)))
								{
									if (closePos + 1 < line.Length)
									{
										line = line.Substring(0, openPos) + "(" + prefix + target + suffix + ")" + line.Substring(closePos + 1);
									}
									else
									{
										line = line.Substring(0, openPos) + "(" + prefix + target + suffix + ")";
									}
								}
								else if (closePos + 1 < line.Length)
								{
									line = line.Substring(0, openPos) + prefix + target + suffix + line.Substring(closePos + 1);
								}
								else
								{
									line = line.Substring(0, openPos) + prefix + target + suffix;
								}
								string extracted = target + " " + assignmentOperator + " " + value + ";";
								extracted = Convert(extracted, true, null, false);
								StatementPosition blockType = ExpressionHelper.Find_Statement_Position(line);
								// Convert may return several lines. Each non-empty one is inserted
								// separately, with its trailing carriage return removed.
								foreach (string extractedLine in new System.Collections.Generic.List<string>(StringHelper.SplitLines(extracted)))
								{
									string trimmed = extractedLine.TrimEnd('\r');
									if (trimmed.Length > 0)
									{
										ExpressionHelper.InsertConvertedStatement(ref line, blockType, output, trimmed, lines, lineIndex, out var _, converter, extracted, context);
									}
								}
								if (App.IsCancelled)
								{
									return;
								}
								// The recursion handles any further assignment left on the
								// rewritten line, removing one per round. The note is added on the
								// way back out.
								ExtractAssignmentsWithinExpressions(ref line, output, lines, ref lineIndex, converter, context);
								Notes.Add(ControlFlags.ExtractedAssignmentWithinExpression);
								return;
							}
						}
					}
					reportUnconverted = true;
				}
				else if (StringHelper.StartsWithAt(line, 0, VBKeywords.SelectCase, true, true))
				{
					string switchExpression = line.Substring(0, equalsPos).Trim().Substring(VBKeywords.SelectCase.Length)
						.Trim();
					if (!ExpressionHelper.NeedsParentheses(switchExpression))
					{
						string assignment = switchExpression + " = " + line.Substring(equalsPos + 1).TrimStart();
						StatementPosition blockType = ExpressionHelper.Find_Statement_Position(line);
						assignment = Convert(assignment, true, null, false);
						ExpressionHelper.InsertConvertedStatement(ref line, blockType, output, assignment, lines, lineIndex, out var _, converter, assignment, context);
						line = StringHelper.GetIndent(line) + "Select Case " + switchExpression;
						Notes.Add(ControlFlags.ExtractedAssignmentWithinExpression);
						return;
					}
					reportUnconverted = true;
				}
				else if (assignmentFound)
				{
					string firstWord = IdentifierHelper.GetIdentifierAt(line, 0);
					if (!(firstWord == VBKeywords.Dim || firstWord == VBKeywords.Static || firstWord == VBKeywords.Shared || firstWord == VBKeywords.Const || firstWord == VBKeywords.Private || firstWord == VBKeywords.Public || firstWord == VBKeywords.Friend || firstWord == VBKeywords.Protected || firstWord == VBKeywords.ReadOnly) || StringHelper.Split(line, ',', false).Length <= 1)
					{
						if (lines != null)
						{
							string value = ExpressionHelper.GetFollowingExpression(line, equalsPos, ExpressionOptions.None);
							if (value.Length > 0)
							{
								int valuePos = StringHelper.IndexOfCode(line, value, equalsPos, true);
								if (valuePos > -1)
								{
									// Take a = b = c, with value "b" found after the left '=', so
									// assignmentPos is 6. firstAssignment is "a = b" and the line
									// becomes "b = c". a = b is then inserted as a source
									// statement, unless both sides are the same text.
									string firstAssignment = line.Substring(0, assignmentPos).Trim();
									string remainder = line.Substring(valuePos).Trim();
									line = StringHelper.GetIndent(line) + remainder;
									int firstEquals = firstAssignment.IndexOf('=');
									if (firstEquals > -1 && firstAssignment.Substring(0, firstEquals).Trim() != firstAssignment.Substring(firstEquals + 1).Trim())
									{
										bool handled = false;
										StatementPosition blockType = ExpressionHelper.Find_Statement_Position(line);
										ExpressionHelper.InsertSourceStatement(ref line, blockType, lines, lineIndex, firstAssignment, ref handled, true);
									}
									Notes.Add(ControlFlags.ExtractedAssignmentWithinExpression);
									return;
								}
							}
						}
						reportUnconverted = true;
					}
				}
				else if (StringHelper.IndexOfCode(line, "Operator", 0, true) == -1)
				{
					assignmentFound = true;
					// For the compound operators listed here, assignmentPos points at the operator
					// character, so Substring(0, assignmentPos) later stops before it.
					switch (previousChar)
					{
					case '+':
					case '-':
					case '%':
					case '&':
					case '*':
					case '/':
					case '|':
						break;
					default:
						assignmentPos = equalsPos;
						continue;
					}
					assignmentPos = equalsPos - 1;
				}
			}
		}
		// A Return whose expression holds an assignment becomes two new lines after the current
		// one: first the text after the keyword, then the Return up to the operator. For example,
		// "Return x = 5" gives "x = 5" and "Return x". The current line becomes the text "ignore",
		// and lineIndex ends on the last inserted line. lines must be non-null on this path.
		if (assignmentPos > -1 && StringHelper.StartsWithAt(line, 0, VBKeywords.Return + " ", true, true))
		{
			string declaration = line.Substring(0, assignmentPos).TrimEnd();
			string remaining = StringHelper.GetIndent(line) + line.TrimStart().Substring(CSharpKeywords.Return.Length).TrimStart();
			lineIndex++;
			lines.Insert(lineIndex, remaining);
			lineIndex++;
			lines.Insert(lineIndex, declaration);
			line = "ignore";
		}
		else if (reportUnconverted)
		{
			Notes.Add(ControlFlags.AssignmentsWithinExpressions);
		}
	}

	private static void ConvertIsOperator(ref string line, System.Text.StringBuilder output, System.Collections.Generic.List<string> lines, int lineIndex, MainPass converter, DirectiveState context)
	{
		int isPos = line.Length;
		while (isPos > 0 && (isPos = StringHelper.LastIndexOfWholeWord(line, "is", isPos - 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				break;
			}
			int afterIs = isPos + "is".Length;
			bool negated;
			if (StringHelper.StartsWithAt(line, afterIs, " @not", false, true))
			{
				negated = true;
				line = line.Remove(afterIs, " @not".Length);
			}
			else
			{
				negated = false;
			}
			// Makes sure a space follows is, so that the following expression is read starting
			// from afterIs.
			if (line[afterIs] != ' ')
			{
				line = line.Insert(afterIs, " ");
			}
			string typeName = ExpressionHelper.GetFollowingExpression(line, afterIs, ExpressionOptions.None);
			if (typeName.Length == 0)
			{
				// No pattern follows, so the marker is put back and the text is left unchanged.
				if (negated)
				{
					line = line.Insert(afterIs, " @not");
				}
			}
			else if (UserSymbolTracker.Instance.IsConstant(typeName))
			{
				if (negated)
				{
					// A constant pattern: x is 5 becomes x == 5, or x != 5 when negated.
					line = StringHelper.ReplaceRange(line, isPos, "is".Length, "!=");
				}
				else
				{
					line = StringHelper.ReplaceRange(line, isPos, "is".Length, "==");
				}
			}
			else if (DeclarationAnalyzer.IsUnsupportedIsPattern(typeName))
			{
				if (negated)
				{
					// The pattern is left as it is, and the negation is restored as a plain not.
					line = line.Insert(afterIs, " not");
				}
			}
			else if (typeName == VBKeywords.Nothing)
			{
				if (negated)
				{
					line = StringHelper.ReplaceRange(line, isPos, "is".Length, VBKeywords.IsNot);
				}
				else
				{
					line = StringHelper.ReplaceRange(line, isPos, "is".Length, VBKeywords.Is);
				}
			}
			else
			{
				string patternType = typeName;
				if (Conversion.Session.IsWebConversion)
				{
					TypeUsageTracker.Register(patternType.Trim());
				}
				// typePos is looked up after is. The word right after the type, if there is one
				// and it is not a keyword of the target language, is the pattern variable, as f in
				// o is Foo f.
				int typePos = StringHelper.IndexOf(line, patternType, afterIs);
				string operand = ExpressionHelper.GetPrecedingExpression(line, isPos, ExpressionOptions.None);
				int afterType = typePos + patternType.Length;
				if (afterType < line.Length)
				{
					string variableName = IdentifierHelper.GetWordAfter(line, afterType);
					if (variableName.Length > 0 && !LanguageKeywords.IsTargetKeyword(variableName))
					{
						bool declared = false;
						if (converter != null && lines != null && lineIndex > -1)
						{
							string trimmedOperand = ExpressionHelper.GetPrecedingExpression(line, isPos, ExpressionOptions.None).Trim();
							if (trimmedOperand.Length > 0 && !StringHelper.StartsWithAt(line, 0, VBKeywords.DoWhile, true, true))
							{
								StatementPosition blockType = ExpressionHelper.Find_Statement_Position(line);
								int variablePos = StringHelper.IndexOf(line, variableName, afterType);
								int afterVariable = variablePos + variableName.Length;
								// The simple case applies when the line is not a block header by
								// Find_Statement_Position, f is not used again on the line, and
								// the line is not a Return. Then f is removed and Foo f = (Foo)o;
								// is inserted as a source statement. The line then gets the plain
								// TypeOf test below.
								if (blockType == StatementPosition.None && StringHelper.IndexOfWord(line, variableName, afterVariable, true) == -1 && !StringHelper.StartsWithAt(line, 0, "Return", true, true))
								{
									line = line.Remove(variablePos, variableName.Length);
									string declaration = patternType + " " + variableName + " = (" + patternType + ")" + trimmedOperand + ";";
									bool handled = false;
									ExpressionHelper.InsertSourceStatement(ref line, blockType, lines, lineIndex, declaration, ref handled, false);
									declared = true;
								}
								else
								{
									// Otherwise, the test result is stored in a bool named by
									// Formatting.TempVariableName, and the variable is declared
									// from it with a conditional. For example, x = o is Foo f &&
									// f.Ok becomes x = tmp && f.Ok, where tmp is that name.
									string tempName = Formatting.TempVariableName;
									string testDeclaration;
									if (negated)
									{
										testDeclaration = "bool " + tempName + " = ! (" + operand.Trim() + " is " + patternType.Trim() + ")";
									}
									else
									{
										testDeclaration = "bool " + tempName + " = " + operand.Trim() + " is " + patternType.Trim();
									}
									string convertedTest = Convert(testDeclaration, true, converter, false);
									ExpressionHelper.InsertConvertedStatement(ref line, blockType, output, convertedTest, lines, lineIndex, out var insertedIf, converter, "", context);
									// If inserting the test opened an If block, the variable
									// declaration is placed in that same block.
									if (insertedIf)
									{
										blockType = StatementPosition.IfBlock;
									}
									string variableDeclaration;
									if (negated)
									{
										variableDeclaration = patternType + " " + variableName + " = " + tempName + " ? Nothing : (" + patternType.Trim() + ")" + trimmedOperand + ";";
									}
									else
									{
										variableDeclaration = patternType + " " + variableName + " = " + tempName + " ? (" + patternType.Trim() + ")" + trimmedOperand + " : Nothing;";
									}
									string convertedDeclaration = Convert(variableDeclaration, true, converter, false);
									ExpressionHelper.InsertConvertedStatement(ref line, blockType, output, convertedDeclaration, lines, lineIndex, out insertedIf, converter, "", context);
									// The span from the operand to the end of the variable is
									// replaced by the temporary. Both positions are found again
									// because the inserts may have changed line.
									int operandPos = StringHelper.LastIndexOf(line, operand.Trim(), isPos);
									variablePos = StringHelper.IndexOf(line, variableName, afterType);
									afterVariable = variablePos + variableName.Length;
									line = StringHelper.ReplaceRange(line, operandPos, afterVariable - operandPos, tempName);
									ExpressionHelper.SplitTypeName(patternType, out var typePart, out var boundsPart, out var extraPart);
									string convertedType = TypeNameConversion.ConvertTypeName(typePart);
									string lowerBoundLeftExpr = GenericArguments.ConvertToVB(boundsPart);
									// The variable is registered as a local with its converted
									// type, at the depth of converter.BlockStack.
									UserSymbolTracker.Instance.TrackLocal(variableName, false, convertedType, converter.BlockStack.Count, false, lowerBoundLeftExpr, extraPart, true, converter.MemberName, converter.CurrentTypeName.Length > 0, false);
									// Skips the TypeOf rewrite below, because the test now lives
									// in the temporary.
									continue;
								}
							}
						}
						// Reached when the variable could not be declared. This happens when
						// converter or lines is missing, lineIndex is negative, the operand is
						// empty, or the line starts with Do While.
						if (!declared)
						{
							Notes.Add(ControlFlags.IsOperatorPatternVariable);
						}
					}
				}
				if (negated)
				{
					line = StringHelper.ReplaceRange(line, isPos, "is".Length, "IsNot");
				}
				else
				{
					line = StringHelper.ReplaceRange(line, isPos, "is".Length, "Is");
				}
				// operand is the untrimmed preceding expression, so isPos - operand.Length is
				// where it starts. For example, o is Foo becomes TypeOf o Is Foo.
				line = line.Insert(isPos - operand.Length, VBKeywords.TypeOf + " ");
			}
		}
	}

	/// <summary>
	/// Writes one enum body line as one output line per member, each preceded by a line break and
	/// the line's indent. Blank, "{" and "}" lines are skipped, leaving converted false. The header
	/// is written first when writeHeader is set, followed by " _" continuation unless implicit line
	/// continuation is on.
	/// </summary>
	private static void ConvertEnumMembers(string line, System.Text.StringBuilder output, ref string pendingComment, bool writeHeader, string header, out bool converted)
	{
		converted = false;
		if (line.Trim().Length <= 0 || !(line.Trim() != "{") || !(line.Trim() != "}"))
		{
			return;
		}
		string indent = StringHelper.GetIndent(line);
		if (writeHeader)
		{
			if (Options.ConversionOptions.ImplicitLineContinuation)
			{
				output.Append("\r\n" + indent + header);
			}
			else
			{
				output.Append("\r\n" + indent + header + " _");
			}
		}
		ArgumentHelper.RemoveUnchecked(ref line, out var lineFlag);
		AddHexLiteralSuffixes(ref line, lineFlag);
		// Trailing commas and spaces are trimmed first, so a final comma does not produce an empty
		// member.
		string[] members = StringHelper.Split(line.TrimEnd(',', ' '), ',', false);
		foreach (string member in members)
		{
			string memberText = member.Trim();
			string attributes;
			if (StringHelper.StartsWith(memberText, '['))
			{
				// Leading attributes are split off and written on their own line above the member.
				ConversionMethodAttribute.SetAttributesProperty(ref memberText, out attributes, out var _, out var _, out var _);
			}
			else
			{
				attributes = "";
			}
			ConvertLogicalOperators(ref memberText);
			CastConversion.ConvertCastExpressions(ref memberText, null, -1, true);
			int equalsPos = memberText.IndexOf('=');
			string memberName;
			if (equalsPos > -1)
			{
				memberName = memberText.Substring(0, equalsPos).Trim();
				string value = memberText.Substring(equalsPos + 1).Trim();
				// A char literal value is wrapped, so A = 'x' becomes A = AscW('x'). The text
				// before '=' keeps its original spacing.
				if (StringHelper.IsCharLiteral(value))
				{
					memberText = memberText.Substring(0, equalsPos) + "= AscW(" + value + ")";
				}
			}
			else
			{
				memberName = memberText;
			}
			// Member names that are VB keywords get an @ prefix.
			if (LanguageKeywords.IsVbKeywordIgnoreCase(memberName))
			{
				memberText = StringHelper.ReplaceWord(memberText, memberName, "@" + memberName, false, true);
			}
			if (attributes.Length > 0)
			{
				output.Append("\r\n" + indent + attributes + (Options.ConversionOptions.ImplicitLineContinuation ? "" : " _"));
			}
			output.Append("\r\n" + indent + memberText);
		}
		// The pending comment goes at the end of the last member line written. It is then cleared
		// so it cannot be written again.
		if (pendingComment.Length > 0)
		{
			output.Append(" " + CodeComments.LineCommentToken + pendingComment);
			pendingComment = "";
		}
		converted = true;
	}

	/// <summary>
	/// Normalises increments in three passes. First, a bracketed (x += 1) or (x -= 1) with an
	/// identifier target becomes ++x or --x. Next, each ++ and then each -- found in code is
	/// classified as prefix or postfix and rewritten by the helpers below. Finally, the double
	/// spaces that postfix rewriting leaves before += 1 and -= 1 are collapsed.
	/// </summary>
	private static void ConvertIncrementsWithinExpressions(ref string line, System.Collections.Generic.List<string> lines, int lineIndex, System.Text.StringBuilder output, MainPass converter, DirectiveState context)
	{
		string[] operators = new string[2] { "+", "-" };
		foreach (string op in operators)
		{
			int compoundPos = -1;
			while ((compoundPos = StringHelper.IndexOfCode(line, op + "=", compoundPos + 1, true)) > -1)
			{
				if (App.IsCancelled)
				{
					return;
				}
				int valuePos = compoundPos + (op + "=").Length;
				// Only a literal 1 right after the operator qualifies. onePos is then the first
				// '1' at or after compoundPos.
				if (valuePos >= line.Length || StringHelper.NextChar(line, valuePos) != '1')
				{
					continue;
				}
				int onePos = line.IndexOf('1', compoundPos);
				// The 1 must be followed by ')', and that bracket's opening partner bounds the
				// target.
				if (onePos + 1 < line.Length && StringHelper.NextChar(line, onePos + 1) == ')')
				{
					int closeParen = line.IndexOf(')', compoundPos);
					int openParen = BracketHelper.FindOpeningBracket(line, closeParen);
					if (openParen <= -1)
					{
						continue;
					}
					string target = line.Substring(openParen + 1, compoundPos - openParen - 1).Trim();
					if (IdentifierHelper.IsIdentifier(target))
					{
						// After an identifier the brackets are a call, so only their contents
						// change: Foo(x += 1) becomes Foo(++x). Otherwise the whole group is
						// replaced: y = (x += 1) becomes y = ++x.
						if (openParen > 0 && IdentifierHelper.IsIdentifierChar(line[openParen - 1]))
						{
							line = StringHelper.ReplaceRange(line, openParen + 1, closeParen - openParen - 1, op + op + target);
							continue;
						}
						line = StringHelper.ReplaceRange(line, openParen, 1 + closeParen - openParen, op + op + target);
					}
				}
			}
		}
		int incrementPos = -1;
		// Each search resumes one past the last hit, so an operator left in place because only a
		// note was added does not stall the loop.
		while ((incrementPos = StringHelper.IndexOfCode(line, "++", incrementPos + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}
			ClassifyIncrementOperator(line, incrementPos, out var isPrefix, out var isPostfix);
			if (isPrefix)
			{
				ConvertPrefixIncrement(ref line, incrementPos, '+', lines, lineIndex, output, converter, context);
			}
			else if (isPostfix)
			{
				ConvertPostfixIncrement(ref line, incrementPos, '+', lines, lineIndex);
			}
		}
		// Postfix rewriting replaces ++ with " += 1", which doubles the space in forms such as x
		// ++.
		line = StringHelper.Replace(line, "  += 1", " += 1", true, true);
		int decrementPos = -1;
		while ((decrementPos = StringHelper.IndexOfCode(line, "--", decrementPos + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}
			ClassifyIncrementOperator(line, decrementPos, out var isPrefix, out var isPostfix);
			if (isPrefix)
			{
				ConvertPrefixIncrement(ref line, decrementPos, '-', lines, lineIndex, output, converter, context);
			}
			else if (isPostfix)
			{
				ConvertPostfixIncrement(ref line, decrementPos, '-', lines, lineIndex);
			}
		}
		line = StringHelper.Replace(line, "  -= 1", " -= 1", true, true);
	}
	private static void ClassifyIncrementOperator(string line, int operatorPos, out bool isPrefix, out bool isPostfix)
	{
		// A ++ at the very end of the line is postfix.
		if (operatorPos + 2 >= line.Length)
		{
			isPostfix = true;
			isPrefix = false;
			return;
		}
		string following = line.Substring(operatorPos + 2).Trim();
		// When an identifier follows and it is not a VB keyword, the operator is prefix, as in
		// ++x. When a keyword follows, as in x++ Then, or any other character does, it is postfix.
		if (following.Length > 0 && IdentifierHelper.IsIdentifierStart(following[0]))
		{
			if (LanguageKeywords.IsVbKeyword(IdentifierHelper.GetWordAfter(following, 0)))
			{
				isPrefix = false;
				isPostfix = true;
			}
			else
			{
				isPrefix = true;
				isPostfix = false;
			}
		}
		else
		{
			isPostfix = true;
			isPrefix = false;
		}
	}

	/// <summary>
	/// Rewrites ++x or --x. After a short-circuit &amp;&amp; or || earlier on the line, or right
	/// after select, only AssignmentsWithinExpressions is noted, since moving the increment out
	/// could change when it runs. Otherwise, a bare statement becomes x += 1, and a For header gets
	/// the increment in place. An increment used as a value is removed and inserted as its own
	/// converted statement.
	/// </summary>
	private static void ConvertPrefixIncrement(ref string line, int operatorPos, char op, System.Collections.Generic.List<string> lines, int lineIndex, System.Text.StringBuilder output, MainPass converter, DirectiveState context)
	{
		if (operatorPos > 0)
		{
			string before = line.Substring(0, operatorPos).TrimEnd();
			if (before.Contains("&&") || before.Contains("||"))
			{
				Notes.Add(ControlFlags.AssignmentsWithinExpressions);
				return;
			}
			if (StringHelper.EndsWithAt(before, before.Length - 1, "select", true, true))
			{
				Notes.Add(ControlFlags.AssignmentsWithinExpressions);
				return;
			}
		}
		// operatorPos + 1 is the second operator character, so the operand is read from after it.
		string operand = ExpressionHelper.GetFollowingExpression(line, operatorPos + 1, ExpressionOptions.None).Trim();
		if (operand.Length <= 0)
		{
			return;
		}
		string trimmedLine = line.TrimStart();
		string doubledOperator = $"{op}{op}";
		// The whole statement is compared with whitespace removed, so "++x" becomes "x += 1".
		if (doubledOperator + StringHelper.RemoveWhitespace(operand) == StringHelper.RemoveWhitespace(trimmedLine))
		{
			line = StringHelper.GetIndent(line) + operand + " " + op + "= 1";
		}
		else if (StringHelper.StartsWithAt(trimmedLine, 0, VBKeywords.For, false, true))
		{
			int operandPos = StringHelper.IndexOf(line, operand, operatorPos);
			if (operandPos > -1)
			{
				// Inserting after the operand before removing the two operator characters keeps
				// operatorPos valid, because the insert lies to its right.
				line = line.Insert(operandPos + operand.Length, $" {op}= 1");
				line = line.Remove(operatorPos, 2);
			}
		}
		else
		{
			bool extract = false;
			// Extracted when the increment is the right side of an assignment, or when this is the
			// operand's first whole-word use on the line; otherwise it is only noted. For example,
			// y = ++x gives the line y = x and the statement x += 1.
			if (StringHelper.EndsWith(StringHelper.RemoveWhitespace(trimmedLine), doubledOperator + operand) && StringHelper.PreviousChar(line, operatorPos - 1) == '=')
			{
				extract = true;
			}
			else
			{
				int operandPos = StringHelper.IndexOf(line, operand, operatorPos);
				if (operandPos > -1)
				{
					if (StringHelper.IndexOfWord(line, operand, 0, true) == operandPos)
					{
						extract = true;
					}
					else
					{
						Notes.Add(ControlFlags.AssignmentsWithinExpressions);
					}
				}
			}
			if (extract)
			{
				line = line.Remove(operatorPos, 2);
				string statement = $"{operand} {op}= 1";
				StatementPosition blockType = ExpressionHelper.Find_Statement_Position(line);
				statement = Convert(statement, true, null, false);
				ExpressionHelper.InsertConvertedStatement(ref line, blockType, output, statement, lines, lineIndex, out var _, converter, statement, context);
				Notes.Add(ControlFlags.ExtractedAssignmentWithinExpression);
			}
		}
	}
	/// <summary>
	/// The postfix counterpart. x++ on its own or in a For header becomes x += 1 in place. When it
	/// is used as a value, the ++ is dropped and x += 1; is inserted as an unconverted source
	/// statement. Without lines, nothing is extracted.
	/// </summary>
	private static void ConvertPostfixIncrement(ref string line, int operatorPos, char op, System.Collections.Generic.List<string> lines, int lineIndex)
	{
		if (operatorPos > 0)
		{
			string before = line.Substring(0, operatorPos).TrimEnd();
			if (before.Contains("&&") || before.Contains("||"))
			{
				Notes.Add(ControlFlags.AssignmentsWithinExpressions);
				return;
			}
		}
		string operand = ExpressionHelper.GetPrecedingExpression(line, operatorPos, ExpressionOptions.None).Trim();
		if (operand.Length <= 0)
		{
			return;
		}
		// operandPos is the operand's last whole-word occurrence before the operator. It is used
		// by the select check and the reuse check below.
		int operandPos = StringHelper.LastIndexOfWholeWord(line, operand, operatorPos, true);
		if (StringHelper.EndsWithAt(line, operandPos - 1, "select", true, true))
		{
			Notes.Add(ControlFlags.AssignmentsWithinExpressions);
			return;
		}
		string trimmedLine = line.TrimStart();
		string doubledOperator = $"{op}{op}";
		if (StringHelper.RemoveWhitespace(operand) + doubledOperator == StringHelper.RemoveWhitespace(trimmedLine))
		{
			line = StringHelper.ReplaceRange(line, operatorPos, 2, $" {op}= 1");
		}
		else if (StringHelper.StartsWithAt(trimmedLine, 0, VBKeywords.For, false, true))
		{
			line = StringHelper.ReplaceRange(line, operatorPos, 2, $" {op}= 1");
		}
		else
		{
			if (lines == null)
			{
				return;
			}
			bool extract = false;
			// Extracted when it is the right side of an assignment. For example, y = x++ becomes y
			// = x, and x += 1; is inserted.
			if (operandPos > 0 && StringHelper.EndsWith(StringHelper.RemoveWhitespace(trimmedLine), operand + doubledOperator) && StringHelper.PreviousChar(line, operandPos - 1) == '=')
			{
				extract = true;
			}
			else if (StringHelper.StartsWithAt(trimmedLine, 0, VBKeywords.LoopWhile, false, true) || StringHelper.StartsWithAt(trimmedLine, 0, VBKeywords.SelectCase, false, true))
			{
				Notes.Add(ControlFlags.AssignmentsWithinExpressions);
			}
			else if (operandPos > -1)
			{
				// Also extracted when the operand does not appear again later on the line;
				// otherwise it is only noted.
				if (StringHelper.IndexOfWord(line, operand, operandPos + operand.Length, true) == -1)
				{
					extract = true;
				}
				else
				{
					Notes.Add(ControlFlags.AssignmentsWithinExpressions);
				}
			}
			if (extract)
			{
				line = line.Remove(operatorPos, 2);
				bool handled = false;
				StatementPosition blockType = ExpressionHelper.Find_Statement_Position(line);
				ExpressionHelper.InsertSourceStatement(ref line, blockType, lines, lineIndex, $"{operand} {op}= 1;", ref handled, true);
				Notes.Add(ControlFlags.ExtractedAssignmentWithinExpression);
			}
		}
	}
}
