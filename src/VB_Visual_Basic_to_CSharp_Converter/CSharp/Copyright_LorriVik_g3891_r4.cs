using System;
using System.Collections.Generic;
using System.Linq;
using Copyright_LorriVik_g2180;
using Copyright_LorriVik_g2197;
using Copyright_LorriVik_g2565;
using Copyright_LorriVik_g2644;
using Copyright_LorriVik_g2696;
using Copyright_LorriVik_g2705;
using Copyright_LorriVik_g2722;
using Copyright_LorriVik_g2732;
using Copyright_LorriVik_g2752;
using Copyright_LorriVik_g3379;
using Copyright_LorriVik_g3420;
using Copyright_LorriVik_g3606;
using Copyright_LorriVik_g3657;
using Copyright_LorriVik_g3668;
using Copyright_LorriVik_g43;

internal sealed partial class Copyright_LorriVik_g3891
{
	private static readonly HashSet<string> _g3894 = new HashSet<string>();

	private static readonly IReadOnlyList<string> _g3943 = new List<string>
	{
		"Convert.ToString", "System.Convert.ToString"
	};


	private static readonly Dictionary<string, string> _g3970 = new Dictionary<string, string>
	{
		{ "Trim", "Microsoft.VisualBasic.Strings.Trim" },
		{ "TrimStart", "Microsoft.VisualBasic.Strings.LTrim" },
		{ "TrimEnd", "Microsoft.VisualBasic.Strings.RTrim" }
	};

	private static readonly Dictionary<string, string> _g3972 = new Dictionary<string, string>
	{
		{ "ToUpper", "Microsoft.VisualBasic.Strings.UCase" },
		{ "ToLower", "Microsoft.VisualBasic.Strings.LCase" }
	};

	private static void Copyright_LorriVik_g3991(ref string expression)
	{
		var caretIndex = -1;
		while ((caretIndex = _g2590._g2639(expression, '^', caretIndex + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			if (caretIndex > 0)
			{
				switch (_g2590._g2657(expression, caretIndex - 1))
				{
					case '.':
					case '[':
						continue;
				}
			}

			if (caretIndex + 1 < expression.Length && expression[caretIndex + 1] == '=')
			{ // operator assignment
				var assignTarget = _g2753.Copyright_LorriVik_g2811(expression, caretIndex, Copyright_LorriVik_g2751.None).Trim();

				expression = Copyright_LorriVik_g2566._g2568(expression, caretIndex, 2, " = " + assignTarget + " " + _g3367.Copyright_LorriVik_g3466 + " ");
				_g2590._g2642(ref expression);
			}
			else
			{ // regular "power" operator
				if (_g2590._g2644(expression, "Operator", caretIndex, true) == -1)
				{
					var leftOperand = _g2753.Copyright_LorriVik_g2811(expression, caretIndex, Copyright_LorriVik_g2751.None).Trim();
					if (leftOperand.Length > 0)
					{
						int leftStart = Copyright_LorriVik_g2566._g2579(expression, leftOperand, caretIndex);
						if (leftStart > 0)
						{
							var textBefore = expression.Substring(0, leftStart).TrimEnd();
							bool needsParentheses = Copyright_LorriVik_g2566._g2574(textBefore, "&&") || Copyright_LorriVik_g2566._g2574(textBefore, "||") || Copyright_LorriVik_g2566._g2573(textBefore, '|');
							var rightOperand = _g2753._g2812(expression, caretIndex, Copyright_LorriVik_g2751.None).Trim();
							int rightEnd = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(expression, rightOperand, caretIndex) + rightOperand.Length;
							if (!needsParentheses && rightEnd < expression.Length)
							{
								var textAfter = expression.Substring(rightEnd).TrimStart();
								needsParentheses = Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(textAfter, "&&") || Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(textAfter, "||") || Copyright_LorriVik_g2566._g2570(textAfter, '|');
							}
							if (needsParentheses)
							{ // Example like: "(a && b*3 ^ 2 && c)" needs "(b*3 ^ 2)".
								expression = expression.Insert(rightEnd, ")");
								expression = expression.Insert(leftStart, "(");
								caretIndex++;
							}
						}
					}
				}

				expression = Copyright_LorriVik_g2566._g2569(expression, caretIndex, " " + _g3367.Copyright_LorriVik_g3466 + " ");
			}
		}

		expression = _g2590._g2633(expression, "&&", " " + _g3367.Copyright_LorriVik_g3371 + " ", true, true);
		expression = _g2590._g2633(expression, "||", " " + _g3367._g3442 + " ", true, true);

		int ampersandIndex = -1;
		while ((ampersandIndex = _g2590._g2639(expression, '&', ampersandIndex + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			if (ampersandIndex > 0)
			{
				var previousChar = _g2590._g2657(expression, ampersandIndex - 1);
				if (!_g2189._g2192(previousChar) && !char.IsDigit(previousChar) && previousChar != '_' && previousChar != ')' && previousChar != ']' && previousChar != '"')
				{
					continue;
				}
			}

			if (ampersandIndex + 1 >= expression.Length || expression[ampersandIndex + 1] != 'H')
			{
				if (ampersandIndex + 1 < expression.Length && expression[ampersandIndex + 1] == '=')
				{ // operator assignment
					var assignTarget = _g2753.Copyright_LorriVik_g2811(expression, ampersandIndex, Copyright_LorriVik_g2751.None);
					int targetIndex = _g2590._g2643(expression, assignTarget, ampersandIndex, true);
					if (targetIndex > -1)
					{
						string spacing = ((expression[ampersandIndex + 2] != ' ') ? " " : "");

						expression = Copyright_LorriVik_g2566._g2568(expression, ampersandIndex, 2, "= " + assignTarget + " " + _g3367._g3370 + spacing);
					}
				}
				else
				{ // regular "AND" operator
					expression = Copyright_LorriVik_g2566._g2569(expression, ampersandIndex, " " + _g3367._g3370 + " ");
				}
			}
		}

		int pipeIndex = -1;
		while ((pipeIndex = _g2590._g2639(expression, '|', pipeIndex + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			if (pipeIndex + 1 < expression.Length && expression[pipeIndex + 1] == '=')
			{ // operator assignment
				var assignTarget = _g2753.Copyright_LorriVik_g2811(expression, pipeIndex, Copyright_LorriVik_g2751.None);
				int targetIndex = _g2590._g2643(expression, assignTarget, pipeIndex, true);
				if (targetIndex > -1)
				{
					string spacing = ((expression[pipeIndex + 2] != ' ') ? " " : "");

					expression = Copyright_LorriVik_g2566._g2568(expression, pipeIndex, 2, "= " + assignTarget + " " + _g3367.Copyright_LorriVik_g3441 + spacing);
				}
			}
			else
			{ // regular "OR" operator
				if (_g2590._g2644(expression, "Operator", pipeIndex, true) == -1)
				{
					var leftOperand = _g2753.Copyright_LorriVik_g2811(expression, pipeIndex, Copyright_LorriVik_g2751.None).Trim();
					if (leftOperand.Length > 0)
					{
						int leftStart = Copyright_LorriVik_g2566._g2579(expression, leftOperand, pipeIndex);
						if (leftStart > 0)
						{
							string textBefore = expression.Substring(0, leftStart).TrimEnd();
							bool needsParentheses = Copyright_LorriVik_g2566._g2574(textBefore, "AndAlso");
							var rightOperand = _g2753._g2812(expression, pipeIndex, Copyright_LorriVik_g2751.None).Trim();
							int rightEnd = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(expression, rightOperand, pipeIndex) + rightOperand.Length;
							if (!needsParentheses && rightEnd < expression.Length)
							{
								string textAfter = expression.Substring(rightEnd).TrimStart();

								needsParentheses = Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(textAfter, "AndAlso");
							}
							if (needsParentheses)
							{ // Example like: "a AndAlso b*3 Or 2 AndAlso c" needs "(b*3 Or 2)".
								expression = expression.Insert(rightEnd, ")");
								expression = expression.Insert(leftStart, "(");
								pipeIndex++;
							}
						}
					}
				}

				expression = Copyright_LorriVik_g2566._g2569(expression, pipeIndex, " " + _g3367.Copyright_LorriVik_g3441 + " ");
			}
		}

		foreach (var notOperator in new[] { "!", "~" })
		{
			expression = _g2590._g2633(expression, notOperator + " ", notOperator, true, true);

			int notIndex = -1;
			while ((notIndex = _g2590.Copyright_LorriVik_g2641(expression, notOperator, notIndex + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;

				if (_g2590._g2644(expression, "Operator", notIndex, true) > -1)
				{
					expression = Copyright_LorriVik_g2566._g2569(expression, notIndex, "Not");
					return;
				}

				string operand = _g2753._g2812(expression, notIndex, Copyright_LorriVik_g2751.None);

				if (operand.Length == 0)
					continue;

				int operandEnd = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(expression, operand, notIndex + 1) + operand.Length;

				bool needsOpening = true;

				if (notIndex > 0)
				{
					char previousChar = _g2590._g2657(expression, notIndex - 1);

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
						int equalsIndex = expression.LastIndexOf('=', notIndex - 1);
						char charBeforeEquals = _g2590._g2657(expression, equalsIndex - 1);
						if (charBeforeEquals != '=' && charBeforeEquals != '!')
						{
							needsOpening = false;
						}
					}
					else
					{ // check for VB keywords.
						string previousWord = _g2189.Copyright_LorriVik_g2196(expression, notIndex - 1);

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
									if (_g2217._g2237(previousWord))
									{
										needsOpening = false;
									}
									break;
							}
						}
					}
				}

				bool needsClosing = true;

				{
					if (!needsOpening)
					{
						if (_g2590._g2655(expression, notIndex + 1) == '(')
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
								char nextChar = _g2590._g2655(expression, operandEnd);

								if (nextChar == ')' || nextChar == ']' || nextChar == ',' || nextChar == '}')
								{
									needsClosing = false;
								}
								else
								{ // check for VB keywords.
									string nextWord = _g2189._g2199(expression, operandEnd);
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
												if (_g2217._g2237(nextWord))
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

					if (needsOpening || needsClosing)
					{
						if (operandEnd > 0 && operand.Length > 0)
						{
							expression = Copyright_LorriVik_g2566._g2568(expression, notIndex, operandEnd - notIndex, "(Not " + operand.Trim() + ")");
						}
						else
						{
							expression = Copyright_LorriVik_g2566._g2569(expression, notIndex, "Not ");
						}
					}
					else
					{
						expression = Copyright_LorriVik_g2566._g2569(expression, notIndex, "Not ");
					}
				}
			}
		}

		_g2590._g2642(ref expression);
	}

	private static Copyright_LorriVik_g3656 _g3992(Copyright_LorriVik_g3891 converter, List<string> lines, int lineIndex, bool onlyIfWaitingForBrace, out bool closesClass, out bool closesModule, out bool closesStruct, out bool closesEnum, out bool closesInterface, out bool closesMethod, out bool closesNamespace, out bool closesCustomEvent)
	{
		closesClass = false;
		closesModule = false;
		closesStruct = false;
		closesEnum = false;
		closesInterface = false;
		closesMethod = false;
		closesNamespace = false;
		closesCustomEvent = false;

		if (converter._g3912.Count == 0)
			return null;

		var block = converter._g3912.Pop();


		bool writeEnd = true;

		if (onlyIfWaitingForBrace && block._g3663 != _g777.WaitingForClosingBrace)
			return null;

		switch (block._g3662)
		{
			case _g3655.UnknownBlock:
				if (onlyIfWaitingForBrace)
					writeEnd = false;

				break;

			case _g3655.CheckedBlock:
				_g2293.Copyright_LorriVik_g2316(_g573.EndOfCheckedBlock);

				writeEnd = false;
				break;

			case _g3655.UncheckedBlock:
				_g2293.Copyright_LorriVik_g2316(_g573.EndOfUnCheckedBlock);

				writeEnd = false;
				break;

			case _g3655.FixedBlock:
				_g2293.Copyright_LorriVik_g2316(_g573.EndOfFixedBlock);

				writeEnd = false;
				break;

			case _g3655.IfBlock:
			case _g3655.ElseIfBlock:
				var nextLineIndex = _g2753._g2803(lines, lineIndex + 1, true);

				if (nextLineIndex > -1)
				{
					if (_g2590._g2618(lines[nextLineIndex], 0, _g832._g844, true, true))
					{
						writeEnd = false;
					}
				}

				break;

			case _g3655.DoWhileBlock:
				writeEnd = false;
				break;

			case _g3655.TryBlock:
			case _g3655.CatchBlock:
				nextLineIndex = _g2753._g2803(lines, lineIndex + 1, true);

				if (nextLineIndex > -1)
				{
					if (_g2590._g2618(lines[nextLineIndex], 0, _g832._g838, true, true) || _g2590._g2618(lines[nextLineIndex], 0, _g832.Copyright_LorriVik_g851, true, true))
					{
						writeEnd = false;
					}
				}
				break;

			case _g3655.SubBlock:
			case _g3655.FunctionBlock:
			case _g3655.OperatorBlock:

				closesMethod = true;
				break;

			case _g3655.CustomEventBlock:

				closesMethod = true;
				closesCustomEvent = true;
				break;

			case _g3655.PropertyBlock:

				closesMethod = true;
				break;

			case _g3655.EnumBlock:

				closesEnum = true;
				break;

			case _g3655.InterfaceBlock:

				closesInterface = true;
				break;

			case _g3655.ClassBlock:

				closesClass = true;
				break;

			case _g3655.ModuleBlock:

				closesModule = true;
				break;

			case _g3655.StructBlock:

				closesStruct = true;
				break;

			case _g3655.NamespaceBlock:

				closesNamespace = true;
				break;

			case _g3655.FinallyBlock:

				break;

			case _g3655.FunctionLambdaBlock:
				break;

			case _g3655.SubLambdaBlock:
				break;
		}

		block._g3667(writeEnd);

		return block;
	}

	private static Copyright_LorriVik_g3656 _g3993(Stack<Copyright_LorriVik_g3656> blockStack)
	{
		if (blockStack != null && blockStack.Count > 0)
		{
			var blocks = blockStack.ToArray();
			for (int i = 0; i < blocks.Length; i++)
			{
				switch (blocks[i]._g3662)
				{

					case _g3655.FunctionLambdaBlock:
					case _g3655.SubLambdaBlock:
					case _g3655.FunctionLocalDeclBlockConverted:
					case _g3655.SubLocalDeclBlockConverted:
						return blocks[i];
				}
			}
		}

		return null;
	}

	private static Copyright_LorriVik_g3656 _g3994(Stack<Copyright_LorriVik_g3656> blockStack)
	{
		if (blockStack != null && blockStack.Count > 0)
		{
			var blocks = blockStack.ToArray();

			for (int i = 0; i < blocks.Length; i++)
			{
				switch (blocks[i]._g3662)
				{
					case _g3655.ParameterLambdaBlock:
					case _g3655.FunctionLambdaBlock:
					case _g3655.SubLambdaBlock:
					case _g3655.FunctionLocalDeclBlockConverted:
					case _g3655.SubLocalDeclBlockConverted:
						return blocks[i];
				}
			}
		}

		return null;
	}

}
