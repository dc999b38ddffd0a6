internal sealed partial class Copyright_LorriVik_g3891
{
	private static void _g3977(ref string line, string context)
	{
		int foundPosition = -1;
		while ((foundPosition = _g2590.Copyright_LorriVik_g2641(line, _g3367.Copyright_LorriVik_g861, foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int pos = foundPosition + _g3367.Copyright_LorriVik_g861.Length;
			if (pos != line.Length)
			{
				char nextChar = _g2590._g2655(line, pos);

				if (nextChar == '(' || nextChar == '=')
				{
					continue;
				}

				string expression = _g2189._g2199(line, pos + 1);
				if (expression.Length > 0)
				{
					int classPos = line.IndexOf('(', foundPosition);
					if (classPos != -1)
					{
						string typeArgs;
						int classPos2;
						int startPos;
						int setPos;

						int expressionPos = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, expression, pos + 1);
						int afterExpression = expressionPos + expression.Length;
						if (_g2590._g2618(line, afterExpression, "(Of ", true, true))
						{
							int afterOf = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, "(Of ", afterExpression);
							int endOfTypeArgs = _g372._g380(line, afterOf);

							if (_g2590._g2655(line, endOfTypeArgs + 1) != '(')
							{
								continue; // Invalid code
							}

							classPos2 = line.IndexOf('(', endOfTypeArgs + 1);
							typeArgs = line.Substring(afterOf, 1 + endOfTypeArgs - afterOf);
						}
						else
						{
							if (_g2590._g2655(line, afterExpression) != '(')
							{
								continue; // Invalid code
							}

							classPos2 = classPos;
							typeArgs = "";
						}

						if (_g2753.Copyright_LorriVik_g2806(ref line, ref foundPosition, ref classPos2, out startPos, out setPos))
						{
							_g4067 conversion = new _g4067(_g4198._g4213(expression), typeArgs, "", new Copyright_LorriVik_g2181(), false);

							int assignPos = setPos + 1;
							_g4067._g4103(conversion, ref line, ref startPos, ref assignPos, context);
						}
					}
				}
			}
		}
	}

	private static void _g3978(ref string line)
	{
		bool invalidCodeFixed = false;

		int foundPosition = -1;
		while ((foundPosition = _g2590.Copyright_LorriVik_g2641(line, _g3367.Copyright_LorriVik_g861, foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int pos = _g2590._g2639(line, '(', foundPosition);
			if (pos == -1)
			{
				return;
			}

			string nameInsideParentheses = _g2189._g2199(line, foundPosition + _g832.Copyright_LorriVik_g861.Length);

			int closingParenPos = foundPosition + _g832.Copyright_LorriVik_g861.Length + 1 + nameInsideParentheses.Length;

			if (pos == closingParenPos || pos == closingParenPos + 1)
			{
				string typeArgs;
				if (_g2590._g2618(line, pos, "(Of ", false, true))
				{
					int typeArgsEnd = _g372._g380(line, pos);
					typeArgs = line.Substring(pos, 1 + typeArgsEnd - pos);
					pos = _g2590._g2639(line, '(', typeArgsEnd);
					if (pos == -1)
					{
						return;
					}
				}
				else
				{
					typeArgs = "";
				}

				if (_g4198._g228(nameInsideParentheses, _g2163._g2172(typeArgs)))
				{
					string expressionInsideParentheses = _g372._g377(line, pos);
					if (expressionInsideParentheses.Trim().Length > 0)
					{
						string[] exprs = _g2590.Copyright_LorriVik_g2636(expressionInsideParentheses, ',', false);

						if (exprs.Length == 1)
						{
							if (_g2590._g2618(exprs[0], 0, _g3367.Copyright_LorriVik_g861 + " ", true, true))
							{
								if (_g2590._g2619(exprs[0], exprs[0].Length - 1, ')', true))
								{
									int p = exprs[0].IndexOf('(');
									if (_g372._g380(exprs[0], p) == exprs[0].TrimEnd().Length - 1)
									{
										exprs[0] = exprs[0].Substring(p + 1).TrimEnd(new char[] { ')', ' ' });
										int endOfTypeParam = _g372._g380(line, pos);
										line = Copyright_LorriVik_g2566._g2568(line, pos + 1, endOfTypeParam - pos - 1, exprs[0]);
									}
								}
							}
						}

						if (exprs.Length == 1 && exprs[0].Trim().IndexOf(' ') == -1 && !_g2753._g2777(exprs[0].Trim()))
						{
							line = line.Insert(pos + 1, _g3367._g3369 + " ");
							invalidCodeFixed = true;
						}
						else if (exprs.Length == 2 && exprs[0].Trim().IndexOf(' ') == -1 && exprs[1].Trim().IndexOf(' ') == -1 && !_g2753._g2777(exprs[1].Trim()))
						{
							string secondParam = exprs[0].Trim() + ", " + _g3367._g3369 + " " + exprs[1].Trim();
							line = Copyright_LorriVik_g2566._g2568(line, pos + 1, expressionInsideParentheses.Length, secondParam);
							invalidCodeFixed = true;
						}
					}
				}
			}
		}

		if (invalidCodeFixed)
		{
			int afterPos = -1;
			while ((afterPos = _g2590._g2639(line, "((AddressOf", afterPos + 1, true)) > -1)
			{
				if (App.IsCancelled)
				{
					return;
				}

				int closingParen = _g372._g380(line, afterPos);
				if (line.Substring(closingParen - 1, 2) == "))")
				{
					line = line.Remove(closingParen, 1);
					line = line.Remove(afterPos, 1);
				}
			}
		}
	}

	private static void _g3979(ref string line)
	{
		line = _g2590._g2633(line, ".ToString() [", ".ToString()[", true, true);

		int foundPosition = -1;
		while ((foundPosition = _g2590._g2639(line, ".ToString()[", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int closingBracketPos = _g372._g380(line, foundPosition + ".ToString()".Length);
			if (closingBracketPos > -1)
			{
				line = Copyright_LorriVik_g2566._g2569(line, foundPosition + ".ToString()".Length, ".Chars[");
			}
		}
	}

	private static void _g3980(ref string line)
	{
		int foundPosition = -1;
		while ((foundPosition = _g2590.Copyright_LorriVik_g2641(line, "sizeof(", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			bool noConversionAvailable = true;

			int leftParenPos = line.IndexOf('(', foundPosition);
			int rightParenPos = _g372._g380(line, leftParenPos);
			if (rightParenPos > -1)
			{
				string expr = _g372._g378(line, leftParenPos, rightParenPos);

				if (expr.Length > 0)
				{
					_g418 elementType = Copyright_LorriVik_g3076._g3139(expr);
					if (Copyright_LorriVik_g3076._g3134(elementType) && elementType != _g418.Decimal || elementType == _g418.Char)
					{
						line = Copyright_LorriVik_g2566._g2568(line, foundPosition, 1 + rightParenPos - foundPosition, "Len(New " + expr + "())");
						noConversionAvailable = false;
					}
				}
			}

			if (noConversionAvailable)
			{
				_g2293.Copyright_LorriVik_g2316(_g573.NoEquivalentToSizeOf);
			}
		}
	}

	private static void Copyright_LorriVik_g3981(ref string line)
	{
		if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, "ResourceManager") > -1)
		{
			int resourceMgrPos = _g2590._g2639(line, "New ResourceManager", 0, true);
			if (resourceMgrPos == -1)
			{
				resourceMgrPos = _g2590._g2639(line, "New System.Resources.ResourceManager", 0, true);
			}

			if (resourceMgrPos > -1)
			{
				int leftParen = line.IndexOf('(', resourceMgrPos);
				if (leftParen > -1)
				{
					int rightParen = _g372._g380(line, leftParen);
					if (rightParen > -1)
					{
						string args = _g372._g378(line, leftParen, rightParen);
						if (args.Length > 0)
						{
							string[] splitArgs = _g2590.Copyright_LorriVik_g2636(args, ',', false);
							if (splitArgs.Length > 1)
							{
								string firstArg = splitArgs[0].Trim();
								if (Copyright_LorriVik_g3076.Copyright_LorriVik_g3121(firstArg))
								{
									if (firstArg[0] == '"' && Copyright_LorriVik_g2566._g2574(firstArg, "Properties.Resources\""))
									{
										string newArg = "\"My.Resources\"";
										for (int i = 1; i < splitArgs.Length; i++)
										{
											newArg = newArg + ", " + splitArgs[i].Trim();
										}
										line = Copyright_LorriVik_g2566._g2568(line, leftParen + 1, rightParen - leftParen - 1, newArg);
									}

									_g2293.Copyright_LorriVik_g2316(_g573.ResourceManagerConstructor);
								}
							}
						}
					}
				}
			}
		}
	}

	private static void _g3982(ref string line, Copyright_LorriVik_g3891 converter)
	{
		if (line.IndexOf('.') > -1)
		{
			if (_g3762.Copyright_LorriVik_g3616._g3767.Length > 0)
			{
				line = _g2590._g2635(line, "TangibleGlobalScope." + _g3762.Copyright_LorriVik_g3616._g3767 + ".Properties.Resources.", "My.Resources.", true, true);
				line = _g2590._g2635(line, "TangibleGlobalScope." + _g3762.Copyright_LorriVik_g3616._g3767 + ".Properties.Settings.", "My.Settings.", true, true);

				line = _g2590._g2635(line, _g3762.Copyright_LorriVik_g3616._g3767 + ".Properties.Resources.", "My.Resources.", true, true);
				line = _g2590._g2635(line, _g3762.Copyright_LorriVik_g3616._g3767 + ".Properties.Settings.", "My.Settings.", true, true);

				if (converter != null && converter._g3899)
				{
					line = _g2590._g2635(line, "Resources.", "My.Resources.", true, true);
					line = _g2590._g2635(line, "Settings.", "My.Settings.", true, true);
				}
			}

			line = _g2590._g2635(line, "TangibleGlobalScope.Properties.Resources.", "My.Resources.", true, true);
			line = _g2590._g2635(line, "TangibleGlobalScope.Properties.Settings.", "My.Settings.", true, true);

			line = _g2590._g2635(line, "Properties.Resources.", "My.Resources.", true, true);
			line = _g2590._g2635(line, "Properties.Settings.", "My.Settings.", true, true);

			if (converter != null)
			{
				if (converter._g3897 == "Properties" || _g2590._g2639(converter._g3897, ".Properties", 0, true) > -1)
				{
					line = _g2590._g2635(line, "Resources.Culture.", "My.Resources.Culture.", true, true);
					line = _g2590._g2635(line, "Resources.ResourceManager.", "My.Resources.ResourceManager.", true, true);
					line = _g2590._g2635(line, "Settings.Default.", "My.Settings.Default.", true, true);
				}
			}
		}
	}

	private static void _g3983(ref string line)
	{
		if (_g2590._g2618(line, 0, "(await ", true, true))
		{
			int openParen = line.IndexOf('(');
			int closeParen = _g372._g380(line, openParen);
			if (closeParen > -1 && closeParen + 1 < line.Length)
			{
				if (_g2590._g2655(line, closeParen + 1) == '.')
				{
					line = line.Insert(openParen, "Call ");
				}
			}
		}
	}

	private static void _g3984(ref string line, Copyright_LorriVik_g3891 converter, out bool isKeywordLine, out bool isBlockKeyword1, out bool isBlockKeyword2, out bool isBlockKeyword3, out bool isAccessorKeyword1, out bool isAccessorKeyword2, out bool isBlockKeyword4, out bool isBlockKeyword5, out bool isChecked, out bool isUnchecked, out bool isUnsafe, out bool isOpeningBrace, out bool isClosingBrace, out bool isSwitchBreak, out bool isContinue, out bool isAddAccessor, out bool isRemoveAccessor)
	{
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
		else if (converter._g3905)
		{
			isKeywordLine = false;
			return;
		}
		else if (trimmedLine == _g832._g844)
		{
			line = _g2590._g2633(line, _g832._g844, _g3367._g844, false, true);
			isBlockKeyword4 = true;
			return;
		}
		else if (trimmedLine == _g3367._g872)
		{
			return;
		}
		else if (trimmedLine == _g832._g854)
		{
			line = _g2590._g2633(line, _g832._g854, _g3367._g854, false, true);
			isAccessorKeyword1 = true;
			return;
		}
		else if (_g2590.Copyright_LorriVik_g2641(trimmedLine, _g832._g854, 0, true) > -1 && _g2590.Copyright_LorriVik_g2641(trimmedLine, _g832._g833, 0, true) == -1)
		{
			string lineCopy = line;
			_g1195._g1198(ref lineCopy, false, false);

			trimmedLine = lineCopy.TrimEnd(new char[] { ';', ' ' }).Trim();

			bool predefinedCharFound = false;
			if (trimmedLine == _g3367._g868 + " " + _g832._g854)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == _g3367._g3418 + " " + _g832._g854)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == _g3367._g154 + " " + _g832._g854)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == _g3367._g154 + " " + _g3367._g3418 + " " + _g832._g854)
			{
				predefinedCharFound = true;
			}

			if (predefinedCharFound)
			{
				line = lineCopy;
				line = _g2590._g2633(line, _g832._g854, _g3367._g854, false, true);
				isAccessorKeyword1 = true;
				return;
			}
		}
		else if (trimmedLine == _g832._g874)
		{
			line = _g2590._g2633(line, _g832._g874, _g3367._g874, false, true);
			isAccessorKeyword2 = true;
			return;
		}
		else if (_g2590.Copyright_LorriVik_g2641(trimmedLine, _g832._g874, 0, true) > -1 && _g2590.Copyright_LorriVik_g2641(trimmedLine, _g832._g833, 0, true) == -1)
		{
			string lineCopy = line;
			_g1195._g1198(ref lineCopy, false, false);

			trimmedLine = lineCopy.TrimEnd(new char[] { ';', ' ' }).Trim();

			bool predefinedCharFound = false;
			if (trimmedLine == _g3367._g868 + " " + _g832._g874)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == _g3367._g3418 + " " + _g832._g874)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == _g3367._g154 + " " + _g832._g874)
			{
				predefinedCharFound = true;
			}
			else if (trimmedLine == _g3367._g154 + " " + _g3367._g3418 + " " + _g832._g874)
			{
				predefinedCharFound = true;
			}

			if (predefinedCharFound)
			{
				line = lineCopy;
				line = _g2590._g2633(line, _g832._g874, _g3367._g874, false, true);
				isAccessorKeyword2 = true;
				return;
			}
		}
		else if (trimmedLine == _g832.Copyright_LorriVik_g841)
		{
			isContinue = true;

			string forLoopName = "";
			Copyright_LorriVik_g3656 block = _g3993(converter._g3912);
			if (block != null)
			{
				switch (block._g3662)
				{
					case _g3655.ForBlock:
					case _g3655.ForEachBlock:
						{
							forLoopName = _g3367._g3377;
							break;
						}
					case _g3655.WhileBlock:
					case _g3655.DoWhileBlock:
						{
							forLoopName = _g3367.Copyright_LorriVik_g3376;
							break;
						}
				}
			}

			if (forLoopName.Length > 0)
			{
				line = _g2590._g2633(line, _g832.Copyright_LorriVik_g841, forLoopName, false, true);
			}

			return;
		}
		else if (trimmedLine == _g832._g882)
		{
			line = _g2590._g2633(line, _g832._g882, _g3367._g882, false, true);
			isBlockKeyword1 = true;
			return;
		}
		else if (trimmedLine == _g832._g838)
		{
			line = _g2590._g2633(line, _g832._g838, _g3367._g838, false, true);
			isBlockKeyword2 = true;
			return;
		}
		else if (trimmedLine == _g832.Copyright_LorriVik_g851)
		{
			line = _g2590._g2633(line, _g832.Copyright_LorriVik_g851, _g3367.Copyright_LorriVik_g851, false, true);
			isBlockKeyword3 = true;
			return;
		}
		else if (trimmedLine == _g832._g843)
		{
			line = _g2590._g2633(line, _g832._g843, _g3367._g843, false, true);
			isBlockKeyword5 = true;
			return;
		}
		else if (trimmedLine == _g832._g879)
		{
			line = _g2590._g2633(line, _g832._g879, _g3367._g879, false, true);
			return;
		}
		else if (trimmedLine == _g832.Copyright_LorriVik_g836)
		{
			string forLoopName = "";
			Copyright_LorriVik_g3656 block = _g3994(converter._g3912);
			if (block != null)
			{
				switch (block._g3662)
				{
					case _g3655.ForBlock:
					case _g3655.ForEachBlock:
						{
							forLoopName = _g3367._g3410;
							break;
						}
					case _g3655.WhileBlock:
					case _g3655.DoWhileBlock:
						{
							forLoopName = _g3367._g3409;
							break;
						}
					case _g3655.SwitchBlock:
						{
							isSwitchBreak = true;
							break;
						}
				}
			}

			if (forLoopName.Length > 0)
			{
				line = _g2590._g2633(line, _g832.Copyright_LorriVik_g836, forLoopName, false, true);
			}

			return;
		}
		else if (trimmedLine == "checked")
		{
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

		isKeywordLine = false;
	}

	private static void _g3985(ref string line)
	{
		int foundPosition = -1;
		while ((foundPosition = _g2590.Copyright_LorriVik_g2641(line, "typeof(", foundPosition + 1, true)) > -1)
		{
			line = Copyright_LorriVik_g2566._g2568(line, foundPosition, "typeof".Length, "GetType");

			int pos = line.IndexOf('(', foundPosition);
			int pos2 = _g372._g380(line, pos);

			string typeName = _g372._g378(line, pos, pos2);

			string original = typeName;

			_g3530._g3538(ref typeName);

			if (typeName != original)
			{
				line = Copyright_LorriVik_g2566._g2568(line, pos + 1, pos2 - pos - 1, typeName);
			}

			if (_g83._g87)
			{
				Copyright_LorriVik_g326._g329(typeName);
			}
		}
	}

	private static void Copyright_LorriVik_g3986(ref string line)
	{
		if (line.IndexOf(':') == -1)
		{
			return;
		}

		int pos = -1;
		while ((pos = _g2590._g2639(line, ':', pos + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			if (pos == line.Length - 1)
			{
				return;
			}

			int pos2 = _g372._g379(line, pos, _g370.Round);
			if (pos2 == -1)
			{
				return;
			}

			int pos3 = _g2590._g2639(line, '?', pos2);
			if (pos3 <= -1 || pos3 >= pos)
			{
				line = line.Insert(pos + 1, "=");
			}
		}
	}

	private static void _g3987(ref string line)
	{
		int foundPosition = -1;
		while ((foundPosition = _g2590._g2639(line, ">>>", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			if (_g372._g403(line, foundPosition + 2) <= -1)
			{
				string variable = _g2753.Copyright_LorriVik_g2811(line, foundPosition, Copyright_LorriVik_g2751.None).Trim();
				string type = Copyright_LorriVik_g3076._g2699(variable, false);
				int leftPos = Copyright_LorriVik_g2566._g2579(line, variable, foundPosition);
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

				string rightOperand = _g2753._g2812(line, foundPosition + 2, Copyright_LorriVik_g2751.None);
				if (rightOperand.Length > 0)
				{
					int rightPos = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, rightOperand, foundPosition + 2) + rightOperand.Length;
					line = line.Insert(rightPos, ")");
					line = line.Remove(foundPosition, 1);
					line = Copyright_LorriVik_g2566._g2568(line, leftPos, variable.Length, function + "(" + expression);
				}
			}
		}
	}

	private static void _g3988(ref string line, _g648 methodType)
	{
		if (methodType != _g648.Subroutine)
		{
			return;
		}

		int wordPosition = -1;
		while ((wordPosition = _g2590.Copyright_LorriVik_g2641(line, "await", wordPosition + 1, true)) > -1)
		{
			if (_g650._g712(line, wordPosition))
			{
				line = Copyright_LorriVik_g2566._g2568(line, wordPosition, "await".Length, "Await");
			}
		}
	}

	private static void _g3989(ref string line)
	{
		line = _g2590._g2635(line, _g2217._g2253 + " [", _g2217._g2253 + "[", true, true);

		int foundPosition = -1;
		while ((foundPosition = _g2590.Copyright_LorriVik_g2641(line, _g2217._g2253 + "[", foundPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int closingBracketPos = _g372._g400(line, foundPosition + _g832.Copyright_LorriVik_g861.Length);
			if (closingBracketPos != -1)
			{
				if (_g2590._g2655(line, closingBracketPos + 1) == '{')
				{
					bool isCollectionInitializer;
					if (_g372.Copyright_LorriVik_g391(line, foundPosition, _g370.Curly))
					{
						int pos = _g372._g379(line, foundPosition, _g370.Curly);
						if (pos > -1 && _g2590._g2619(line, pos - 1, "With", true, true))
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
						for (int i = (initializerStartPos_temporaryVariable = _g2590._g2639(line, '{', closingBracketPos)) + 1; i < line.Length; i++)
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

						string initializerContent = _g372._g378(line, initializerStartPos);
						if (initializerContent.Length > 0)
						{
							string name;
							string dimension, range;
							if (!Copyright_LorriVik_g3076._g143(_g2590.Copyright_LorriVik_g2636(initializerContent, ',', false)[0].Trim(), out name, out dimension, out range, false, false))
							{
								// It's a generic list, so derive the type from the preceding type argument
								if (Copyright_LorriVik_g2566._g2574(Copyright_LorriVik_g2566._g2567(line.Substring(0, foundPosition)), ">("))
								{
									int argsEndPos = line.LastIndexOf('>', foundPosition);
									int argsStartPos = _g372._g385(line, argsEndPos);
									if (argsStartPos > -1)
									{
										if (_g2753._g2773(_g2189.Copyright_LorriVik_g2196(line, argsStartPos - 1)))
										{
											name = _g372._g378(line, argsStartPos, argsEndPos);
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
								line = line.Insert(foundPosition + _g832.Copyright_LorriVik_g861.Length, " " + name + dimension + range);
							}
						}
					}
					else
					{
						line = line.Remove(foundPosition, 1 + closingBracketPos - foundPosition);
						_g2590._g2642(ref line);
					}
				}
			}
		}
	}

	private static void _g3990(ref string line, System.Text.StringBuilder builder, System.Collections.Generic.List<string> lines, int lineIndex, Copyright_LorriVik_g3891 converter, _g2537 context)
	{
		int foundPosition = -1;
		while ((foundPosition = _g2590._g2639(line, '(', foundPosition + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int pos = _g372._g380(line, foundPosition);
			if (pos == -1)
			{
				return;
			}

			string list = _g372._g378(line, foundPosition, pos);
			if (list.Length > 0)
			{
				bool start = false;
				string temp = "";
				string[] items = _g2590.Copyright_LorriVik_g2636(list, ',', false);
				for (int i = 0; i < items.Length; i++)
				{
					if (i > 0)
					{
						temp += ", ";
					}

					string item = items[i].Trim();
					if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(item, _g832._g865 + " "))
					{
						string[] words = _g2590.Copyright_LorriVik_g2636(item, ' ', false);
						if (words.Length == 3)
						{
							start = true;

							string variableType = words[1].Trim();
							string variable = words[2].Trim();

							string newValueName = _g832._g865 + " " + variable;
							temp += newValueName;

							int lineNum;
							if (_g650._g695(line))
							{
								lineNum = converter._g3912.Count - 1;
							}
							else
							{
								lineNum = converter._g3912.Count;
							}

							string lineStr = variableType + " " + variable + ";";
							lineStr = _g3920(lineStr, true, null, false);

							_g4130.Copyright_LorriVik_g3616.Copyright_LorriVik_g4151(variable, false, variableType, lineNum, false, "", "", true, "", false, false);
							_g2752 statementKind = _g2753._g2830(line);
							bool handled;

							_g2753.Copyright_LorriVik_g2831(ref line, statementKind, builder, lineStr, lines, lineIndex, out handled, converter, "", context);

							foundPosition = line.LastIndexOf('(', foundPosition);
							pos = _g372._g380(line, foundPosition);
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

				if (start)
				{
					line = Copyright_LorriVik_g2566._g2568(line, foundPosition + 1, pos - foundPosition - 1, temp);
				}
			}
		}
	}
}
