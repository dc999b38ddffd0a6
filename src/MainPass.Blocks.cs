/*
 * Converts C# operators inside one expression string into VB keywords, and pops blocks off the
 * converter's block stack when a closing brace is reached. ConvertLogicalOperators takes the
 * expression by reference and makes passes in a fixed order: `^`, then `&&`/`||`, then single `&`,
 * then single `|`, then `!` and `~`, and finally it normalizes the line. The order matters because
 * later passes look for the VB keywords written by earlier ones. CloseBlock takes the top
 * OpenBlock and reports which kind of container it closed, and whether an End line should be
 * written. The two FindEnclosing helpers search the same stack for the innermost loop, or the
 * innermost loop or switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class MainPass
{
	/// <summary>
	/// Holds both the unqualified and the fully qualified spelling of the Convert.ToString call
	/// name.
	/// </summary>
	private static readonly IReadOnlyList<string> ConvertToStringNames = new List<string>
	{
		"Convert.ToString", "System.Convert.ToString"
	};


	/// <summary>
	/// Maps .NET trim method names to VB Strings functions; TrimStart maps to LTrim and TrimEnd
	/// maps to RTrim.
	/// </summary>
	private static readonly Dictionary<string, string> TrimFunctions = new Dictionary<string, string>
	{
		{ "Trim", "Microsoft.VisualBasic.Strings.Trim" },
		{ "TrimStart", "Microsoft.VisualBasic.Strings.LTrim" },
		{ "TrimEnd", "Microsoft.VisualBasic.Strings.RTrim" }
	};

	/// <summary>
	/// Maps .NET case-conversion method names to the VB UCase and LCase functions.
	/// </summary>
	private static readonly Dictionary<string, string> CaseFunctions = new Dictionary<string, string>
	{
		{ "ToUpper", "Microsoft.VisualBasic.Strings.UCase" },
		{ "ToLower", "Microsoft.VisualBasic.Strings.LCase" }
	};

	/// <summary>
	/// Rewrites the expression in place. The cancellation checks inside each scan loop return early
	/// and leave the expression partly converted.
	/// </summary>
	private static void ConvertLogicalOperators(ref string expression)
	{
		var caretIndex = -1;
		while ((caretIndex = StringHelper.IndexOfCode(expression, '^', caretIndex + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			if (caretIndex > 0)
			{
				// A caret directly after '.' or '[' is left as it is, and the scan moves past it.
				switch (StringHelper.PreviousChar(expression, caretIndex - 1))
				{
					case '.':
					case '[':
						continue;
				}
			}

			// A compound "^=" is expanded using the text before it: "x ^= 3" becomes "x = x Xor 3"
			// once normalized.
			if (caretIndex + 1 < expression.Length && expression[caretIndex + 1] == '=')
			{ // operator assignment
				var assignTarget = ExpressionHelper.GetPrecedingExpression(expression, caretIndex, ExpressionOptions.None).Trim();

				expression = StringHelper.ReplaceRange(expression, caretIndex, 2, " = " + assignTarget + " " + VBKeywords.Xor + " ");
				expression = StringHelper.NormalizeLine(expression);
			}
			else
			{ // regular "power" operator
				// Parenthesizing is skipped on lines that declare an Operator, but the caret is
				// still turned into Xor below.
				if (StringHelper.LastIndexOfWord(expression, "Operator", caretIndex, true) == -1)
				{
					var leftOperand = ExpressionHelper.GetPrecedingExpression(expression, caretIndex, ExpressionOptions.None).Trim();
					if (leftOperand.Length > 0)
					{
						int leftStart = StringHelper.LastIndexOf(expression, leftOperand, caretIndex);
						if (leftStart > 0)
						{
							var textBefore = expression.Substring(0, leftStart).TrimEnd();
							// `&&` and `||` are not converted yet at this point, so they are
							// matched in their C# form here.
							bool needsParentheses = StringHelper.EndsWith(textBefore, "&&") || StringHelper.EndsWith(textBefore, "||") || StringHelper.EndsWith(textBefore, '|');
							var rightOperand = ExpressionHelper.GetFollowingExpression(expression, caretIndex, ExpressionOptions.None).Trim();
							int rightEnd = StringHelper.IndexOf(expression, rightOperand, caretIndex) + rightOperand.Length;
							if (!needsParentheses && rightEnd < expression.Length)
							{
								var textAfter = expression.Substring(rightEnd).TrimStart();
								needsParentheses = StringHelper.StartsWith(textAfter, "&&") || StringHelper.StartsWith(textAfter, "||") || StringHelper.StartsWith(textAfter, '|');
							}
							if (needsParentheses)
							{ // Example like: "(a && b*3 ^ 2 && c)" needs "(b*3 ^ 2)".
								// The closing parenthesis is inserted first, so leftStart still
								// points at the right place for the opening one.
								expression = expression.Insert(rightEnd, ")");
								expression = expression.Insert(leftStart, "(");
								// The '(' inserted before the operand shifts the caret one
								// position to the right.
								caretIndex++;
							}
						}
					}
				}

				expression = StringHelper.ReplaceCharAt(expression, caretIndex, " " + VBKeywords.Xor + " ");
			}
		}

		// Doubled operators become AndAlso/OrElse before the single-character scans run, so those
		// scans only ever meet a lone '&' or '|'.
		expression = StringHelper.Replace(expression, "&&", " " + VBKeywords.AndAlso + " ", true, true);
		expression = StringHelper.Replace(expression, "||", " " + VBKeywords.OrElse + " ", true, true);

		int ampersandIndex = -1;
		while ((ampersandIndex = StringHelper.IndexOfCode(expression, '&', ampersandIndex + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			if (ampersandIndex > 0)
			{
				var previousChar = StringHelper.PreviousChar(expression, ampersandIndex - 1);
				// '&' is only treated as a binary operator after an identifier character, digit,
				// underscore, ')', ']' or '"'. Otherwise it is skipped unchanged.
				if (!IdentifierHelper.IsLetter(previousChar) && !char.IsDigit(previousChar) && previousChar != '_' && previousChar != ')' && previousChar != ']' && previousChar != '"')
				{
					continue;
				}
			}

			// A "&H" sequence is a VB hex literal prefix and is left alone.
			if (ampersandIndex + 1 >= expression.Length || expression[ampersandIndex + 1] != 'H')
			{
				if (ampersandIndex + 1 < expression.Length && expression[ampersandIndex + 1] == '=')
				{ // operator assignment
					var assignTarget = ExpressionHelper.GetPrecedingExpression(expression, ampersandIndex, ExpressionOptions.None);
					int targetIndex = StringHelper.LastIndexOfWholeWord(expression, assignTarget, ampersandIndex, true);
					if (targetIndex > -1)
					{
						// Adds a space after And only when the text after "&=" does not already
						// start with one.
						string spacing = ((expression[ampersandIndex + 2] != ' ') ? " " : "");

						// "a &= b" becomes "a = a And b": the two characters "&=" are replaced by
						// "= a And", and the existing " b" follows.
						expression = StringHelper.ReplaceRange(expression, ampersandIndex, 2, "= " + assignTarget + " " + VBKeywords.And + spacing);
					}
				}
				else
				{ // regular "AND" operator
					expression = StringHelper.ReplaceCharAt(expression, ampersandIndex, " " + VBKeywords.And + " ");
				}
			}
		}

		int pipeIndex = -1;
		while ((pipeIndex = StringHelper.IndexOfCode(expression, '|', pipeIndex + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			if (pipeIndex + 1 < expression.Length && expression[pipeIndex + 1] == '=')
			{ // operator assignment
				var assignTarget = ExpressionHelper.GetPrecedingExpression(expression, pipeIndex, ExpressionOptions.None);
				int targetIndex = StringHelper.LastIndexOfWholeWord(expression, assignTarget, pipeIndex, true);
				if (targetIndex > -1)
				{
					string spacing = ((expression[pipeIndex + 2] != ' ') ? " " : "");

					expression = StringHelper.ReplaceRange(expression, pipeIndex, 2, "= " + assignTarget + " " + VBKeywords.Or + spacing);
				}
			}
			else
			{ // regular "OR" operator
				if (StringHelper.LastIndexOfWord(expression, "Operator", pipeIndex, true) == -1)
				{
					var leftOperand = ExpressionHelper.GetPrecedingExpression(expression, pipeIndex, ExpressionOptions.None).Trim();
					if (leftOperand.Length > 0)
					{
						int leftStart = StringHelper.LastIndexOf(expression, leftOperand, pipeIndex);
						if (leftStart > 0)
						{
							string textBefore = expression.Substring(0, leftStart).TrimEnd();
							// This checks for "AndAlso" rather than "&&" because `&&` was already
							// replaced above.
							bool needsParentheses = StringHelper.EndsWith(textBefore, "AndAlso");
							var rightOperand = ExpressionHelper.GetFollowingExpression(expression, pipeIndex, ExpressionOptions.None).Trim();
							int rightEnd = StringHelper.IndexOf(expression, rightOperand, pipeIndex) + rightOperand.Length;
							if (!needsParentheses && rightEnd < expression.Length)
							{
								string textAfter = expression.Substring(rightEnd).TrimStart();

								needsParentheses = StringHelper.StartsWith(textAfter, "AndAlso");
							}
							if (needsParentheses)
							{ // Example like: "a AndAlso b*3 Or 2 AndAlso c" needs "(b*3 Or 2)".
								expression = expression.Insert(rightEnd, ")");
								expression = expression.Insert(leftStart, "(");
								// The inserted '(' shifts the pipe one position to the right.
								pipeIndex++;
							}
						}
					}
				}

				expression = StringHelper.ReplaceCharAt(expression, pipeIndex, " " + VBKeywords.Or + " ");
			}
		}

		foreach (var notOperator in new[] { "!", "~" })
		{
			// Removing the space after the operator joins it to its operand, so "! x" is found as
			// "!x".
			expression = StringHelper.Replace(expression, notOperator + " ", notOperator, true, true);

			int notIndex = -1;
			while ((notIndex = StringHelper.IndexOfWord(expression, notOperator, notIndex + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;

				// On a line that declares an Operator, the first '!' or '~' becomes "Not" and the
				// method returns at once. This also skips the later passes and the final
				// NormalizeLine.
				if (StringHelper.LastIndexOfWord(expression, "Operator", notIndex, true) > -1)
				{
					expression = StringHelper.ReplaceCharAt(expression, notIndex, "Not");
					return;
				}

				string operand = ExpressionHelper.GetFollowingExpression(expression, notIndex, ExpressionOptions.None);

				// With no operand after the operator, it is left as it is.
				if (operand.Length == 0)
					continue;

				int operandEnd = StringHelper.IndexOf(expression, operand, notIndex + 1) + operand.Length;

				// Tracks whether the text to the left of the operator requires wrapping. Wrapping
				// is not needed after an opening bracket, a comma, ')', a plain '=', or a keyword
				// that begins or joins a condition.
				bool needsOpening = true;

				if (notIndex > 0)
				{
					char previousChar = StringHelper.PreviousChar(expression, notIndex - 1);

					if (previousChar == '(' || previousChar == '[' || previousChar == ',' || previousChar == '{')
					{
						needsOpening = false;
					}
					else if (previousChar == ')')
					{
						needsOpening = false;
					}
					else if (previousChar == '=')
					{ // assignment or "equal to" compare
						// Tells a plain assignment apart from "==" or "!=". For "a == !b" the
						// character before the last '=' is '=', so wrapping is still required and
						// the result is "a == (Not b)".
						int equalsIndex = expression.LastIndexOf('=', notIndex - 1);
						char charBeforeEquals = StringHelper.PreviousChar(expression, equalsIndex - 1);
						if (charBeforeEquals != '=' && charBeforeEquals != '!')
						{
							needsOpening = false;
						}
					}
					else
					{ // check for VB keywords.
						string previousWord = IdentifierHelper.GetQualifiedWordBefore(expression, notIndex - 1);

						if (previousWord.Length > 0)
						{
							switch (previousWord)
							{
								case "AndAlso":
								case "OrElse":
								case "ElseIf":
								case "Return":
								case "And":
								case "Xor":
								case "Or":
								case "If":
								case "While":
									needsOpening = false;
									break;

								default:
									if (LanguageKeywords.IsVbQueryKeyword(previousWord))
									{
										needsOpening = false;
									}
									break;
							}
						}
					}
				}

				// This is only cleared when the left side already allows no wrapping. In that case
				// the right side must also end cleanly: at '(', at the end of the text, at a
				// closing bracket or comma, or before a joining keyword.
				bool needsClosing = true;

				{
					if (!needsOpening)
					{
						if (StringHelper.NextChar(expression, notIndex + 1) == '(')
						{
							needsClosing = false;
						}
						else if (operand.Length > 0)
						{
							if (operandEnd == expression.Length)
							{
								needsClosing = false;
							}
							else
							{
								char nextChar = StringHelper.NextChar(expression, operandEnd);

								if (nextChar == ')' || nextChar == ']' || nextChar == ',' || nextChar == '}')
								{
									needsClosing = false;
								}
								else
								{ // check for VB keywords.
									string nextWord = IdentifierHelper.GetWordAfter(expression, operandEnd);
									if (nextWord.Length > 0)
									{
										switch (nextWord)
										{
											case "AndAlso":
											case "OrElse":
											case "And":
											case "Or":
											case "Xor":
											case "Then":
												needsClosing = false;
												break;

											default:
												if (LanguageKeywords.IsVbQueryKeyword(nextWord))
												{
													needsClosing = false;
												}
												break;
										}
									}
								}
							}
						}
					}

					// Wrapping is used if either side needs it. "x = !a AndAlso b" needs neither,
					// so it becomes "x = Not a AndAlso b"; otherwise the operator and operand are
					// replaced by "(Not operand)".
					if (needsOpening || needsClosing)
					{
						if (operandEnd > 0 && operand.Length > 0)
						{
							expression = StringHelper.ReplaceRange(expression, notIndex, operandEnd - notIndex, "(Not " + operand.Trim() + ")");
						}
						else
						{
							expression = StringHelper.ReplaceCharAt(expression, notIndex, "Not ");
						}
					}
					else
					{
						expression = StringHelper.ReplaceCharAt(expression, notIndex, "Not ");
					}
				}
			}
		}

		expression = StringHelper.NormalizeLine(expression);
	}

	/// <summary>
	/// All out flags are reset first, so callers can read them even when null is returned.
	/// </summary>
	private static OpenBlock CloseBlock(MainPass converter, List<string> lines, int lineIndex, bool onlyIfWaitingForBrace, out bool closesClass, out bool closesModule, out bool closesStruct, out bool closesEnum, out bool closesInterface, out bool closesMethod, out bool closesNamespace, out bool closesCustomEvent)
	{
		closesClass = false;
		closesModule = false;
		closesStruct = false;
		closesEnum = false;
		closesInterface = false;
		closesMethod = false;
		closesNamespace = false;
		closesCustomEvent = false;

		if (converter.BlockStack.Count == 0)
			return null;

		var block = converter.BlockStack.Peek();


		bool writeEnd = true;

		// This check runs before the Pop, so a block that is not waiting for a brace stays on the
		// stack and null is returned.
		if (onlyIfWaitingForBrace && block.State != BlockState.WaitingForClosingBrace)
			return null;

		converter.BlockStack.Pop();

		switch (block.BlockType)
		{
			// An unknown block gets an End line only when it was not closed in
			// onlyIfWaitingForBrace mode.
			case BlockType.UnknownBlock:
				if (onlyIfWaitingForBrace)
					writeEnd = false;

				break;

			// Checked, unchecked and fixed blocks record a note instead of writing an End line.
			case BlockType.CheckedBlock:
				Notes.Add(ControlFlags.EndOfCheckedBlock);

				writeEnd = false;
				break;

			case BlockType.UncheckedBlock:
				Notes.Add(ControlFlags.EndOfUnCheckedBlock);

				writeEnd = false;
				break;

			case BlockType.FixedBlock:
				Notes.Add(ControlFlags.EndOfFixedBlock);

				writeEnd = false;
				break;

			case BlockType.IfBlock:
			case BlockType.ElseIfBlock:
				// No End line is written when the next code line starts with else, so the If chain
				// continues into that branch.
				var nextLineIndex = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);

				if (nextLineIndex > -1)
				{
					if (StringHelper.StartsWithAt(lines[nextLineIndex], 0, CSharpKeywords.Else, true, true))
					{
						writeEnd = false;
					}
				}

				break;

			// A do-while block never writes an End line here.
			case BlockType.DoWhileBlock:
				writeEnd = false;
				break;

			case BlockType.TryBlock:
			case BlockType.CatchBlock:
				nextLineIndex = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);

				if (nextLineIndex > -1)
				{
					// No End line is written when the next code line starts with catch or finally,
					// so the Try statement continues.
					if (StringHelper.StartsWithAt(lines[nextLineIndex], 0, CSharpKeywords.Catch, true, true) || StringHelper.StartsWithAt(lines[nextLineIndex], 0, CSharpKeywords.Finally, true, true))
					{
						writeEnd = false;
					}
				}
				break;

			case BlockType.SubBlock:
			case BlockType.FunctionBlock:
			case BlockType.OperatorBlock:

				closesMethod = true;
				break;

			// A custom event is reported both as a method close and as a custom event close.
			case BlockType.CustomEventBlock:

				closesMethod = true;
				closesCustomEvent = true;
				break;

			case BlockType.PropertyBlock:

				closesMethod = true;
				break;

			case BlockType.EnumBlock:

				closesEnum = true;
				break;

			case BlockType.InterfaceBlock:

				closesInterface = true;
				break;

			case BlockType.ClassBlock:

				closesClass = true;
				break;

			case BlockType.ModuleBlock:

				closesModule = true;
				break;

			case BlockType.StructBlock:

				closesStruct = true;
				break;

			case BlockType.NamespaceBlock:

				closesNamespace = true;
				break;

			case BlockType.FinallyBlock:

				break;

			case BlockType.FunctionLambdaBlock:
				break;

			case BlockType.SubLambdaBlock:
				break;
		}

		// Stores the End-line decision on the popped block for the caller to use.
		block.SetIncludeClosingLine(writeEnd);

		return block;
	}

	/// <summary>
	/// Stack.ToArray lists items from the top down, so the first match is the innermost loop. Null
	/// is returned for a null or empty stack, or when no loop is open. Switch blocks are not
	/// counted here.
	/// </summary>
	private static OpenBlock FindEnclosingLoop(Stack<OpenBlock> blockStack)
	{
		if (blockStack != null && blockStack.Count > 0)
		{
			var blocks = blockStack.ToArray();
			for (int i = 0; i < blocks.Length; i++)
			{
				switch (blocks[i].BlockType)
				{

					case BlockType.ForBlock:
					case BlockType.ForEachBlock:
					case BlockType.WhileBlock:
					case BlockType.DoWhileBlock:
						return blocks[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Works the same as FindEnclosingLoop, except that a switch block also counts as a match, so
	/// the innermost loop or switch is returned.
	/// </summary>
	private static OpenBlock FindEnclosingLoopOrSwitch(Stack<OpenBlock> blockStack)
	{
		if (blockStack != null && blockStack.Count > 0)
		{
			var blocks = blockStack.ToArray();

			for (int i = 0; i < blocks.Length; i++)
			{
				switch (blocks[i].BlockType)
				{
					case BlockType.SwitchBlock:
					case BlockType.ForBlock:
					case BlockType.ForEachBlock:
					case BlockType.WhileBlock:
					case BlockType.DoWhileBlock:
						return blocks[i];
				}
			}
		}

		return null;
	}

}
