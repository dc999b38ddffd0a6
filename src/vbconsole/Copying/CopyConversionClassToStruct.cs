using System;
using System.Collections.Generic;

internal static class _g1203
{
	public static void _g1204(ref string _p0, List<string> Copyright_LorriVik_p1, int _p2, bool _p3)
	{
		int startParen = -1;
		while ((startParen = _g2590._g2639(_p0, '(', startParen + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			int endParen;
			string objectStr, castType;
			if (_g778._g805(ref _p0, startParen, out endParen, out objectStr, out castType))
			{
				int endIndex = endParen + castType.Length;
				castType = castType.Trim();
				castType = _g2753._g2822(castType);
				if (castType.Trim().Length == 0)
				{
					if (endIndex + 1 < _p0.Length && Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(_p0.Substring(endIndex + 1).TrimStart(), "=>"))
					{
						_p0 = _p0.Remove(startParen, 1 + endParen - startParen);
						continue;
					}
				}
				bool hasMatchingOuterParen = false;
				if (startParen > 0 && _g2590._g2657(_p0, startParen - 1) == '(')
				{
					int previousCloseParen = _p0.LastIndexOf('(', startParen - 1);
					if (previousCloseParen == 0)
						hasMatchingOuterParen = true;
					else
					{
						char ch = _g2590._g2657(_p0, previousCloseParen - 1);
						if (ch == ')')
						{
							int previousOpenParen = _p0.LastIndexOf(')', previousCloseParen - 1);
							int nestedWhichIndex = _g372._g385(_p0, previousOpenParen);
							if (nestedWhichIndex > -1 && !Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(_p0.Substring(nestedWhichIndex), "(Of "))
								hasMatchingOuterParen = true;
						}
						else if (ch != '>' && !_g2189.Copyright_LorriVik_g2191(ch))
							hasMatchingOuterParen = true;
					}
				}
				string replacementStr = ConvertCast(objectStr, castType, _p3);
				if (_g2590._g2643(_p0, _g3367.Copyright_LorriVik_g3436, startParen, true) == startParen - 3)
				{
					_p0 = _p0.Insert(startParen, " ");
					startParen += 1;
					endIndex += 1;
				}
				int index = startParen;
				_p0 = Copyright_LorriVik_g2566._g2568(_p0, index, 1 + endIndex - index, replacementStr);
				startParen += replacementStr.IndexOf('(');
				if (hasMatchingOuterParen)
				{
					if (_g2590._g2657(_p0, index - 1) == '(')
					{
						int outerOpenParen = _p0.LastIndexOf('(', index - 1);
						int outerCloseParen = _g372._g380(_p0, outerOpenParen);
						_p0 = _p0.Remove(outerCloseParen, 1);
						_p0 = _p0.Remove(outerOpenParen, 1);
						startParen -= 1;
					}
				}
			}
		}
	}
	public static void _g1207(ref string _p0)
	{
		int which = -1;
		while ((which = _g2590.Copyright_LorriVik_g2641(_p0, "as", which + 1, true)) > -1)
		{
			if (App.IsCancelled)
				return;

			string objectStr = _g2753.Copyright_LorriVik_g2811(_p0, which, Copyright_LorriVik_g2751.None).Trim();
			string castType = _g2753._g2812(_p0, which + "as".Length, Copyright_LorriVik_g2751.None).Trim();
			string innerType, innerNullable, ptrs;
			_g2753._g2790(castType, out innerType, out innerNullable, out ptrs);
			string newCastType = _g4198._g4213(innerType);
			string asOperand;
			if (Copyright_LorriVik_g3076._g3185(innerType))
				asOperand = "CType";
			else
				asOperand = "TryCast";
			_p0 = _g2590._g2633(_p0, objectStr + " as " + castType, asOperand + "(" + objectStr + ", " + newCastType + innerNullable + ptrs + ")", false, true);
			if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(Copyright_LorriVik_g2566._g2567(_p0), "(" + asOperand + "("))
			{
				int startParen = _p0.IndexOf('(');
				int endParen = _g372._g380(_p0, startParen);
				if (endParen > -1)
				{
					_p0 = _p0.Remove(endParen, 1);
					_p0 = _p0.Remove(startParen, 1);
				}
			}
		}
	}

	private static string ConvertCast(string typeName, string expression, bool forceAscW)
	{
		if (expression.Length == 0 || typeName.Length == 0)
			return "";

		bool isLegacyProject = _g3557._g3563(_g3748.Copyright_LorriVik_g3616._g2509);

		if (expression == _g3367._g3437 && !isLegacyProject)
			return "DirectCast(" + expression + ", " + typeName + ")";

		_g418 numericType;
		if (typeName == "dynamic")
		{
			_g4198._g4203();
			return "CType(" + expression + ", object)";
		}
		else
		{
			string objectKeyword, value, literalSuffix;
			bool isNumericLiteral = Copyright_LorriVik_g3076._g143(expression, out objectKeyword, out value, out literalSuffix, false, false);
			if (objectKeyword.Length > 0)
				numericType = Copyright_LorriVik_g3076._g3139(objectKeyword);
			else
				numericType = _g418.None;
			int sufLength = (value.Length > 0 ? _g2163._g2172(value) : 0);
			if (numericType == _g418.Object && !isLegacyProject)
				return "DirectCast(" + expression + ", " + typeName + ")";
			_g418 targetNumericType;
			if (Copyright_LorriVik_g2566._g2573(typeName, '>') || Copyright_LorriVik_g2566._g2573(typeName, ']'))
				targetNumericType = _g418.None;
			else
				targetNumericType = Copyright_LorriVik_g3076._g3139(typeName);
			if (targetNumericType == _g418.Object && !isLegacyProject)
				return "DirectCast(" + expression + ", " + typeName + ")";
			string result = "";
			bool usedCSharpIntegralLiteralLogic = false;
			if (Copyright_LorriVik_g3076._g3130(targetNumericType))
			{
				if (numericType == _g418.Char)
					result = "AscW";
				else
				{
					string stripped = _g2753._g2834(expression);
					if (stripped.Length > 0 && _g1020._g128(stripped))
					{
						switch (targetNumericType)
						{
							case _g418.SByte:
								result = "CSByte";
								break;
							case _g418.Short:
								result = "CShort";
								break;
							case _g418.Int:
								result = "CInt";
								break;
							case _g418.Long:
								result = "CLng";
								break;
							case _g418.Byte:
								result = "CByte";
								break;
							case _g418.UnsignedShort:
								result = "CUShort";
								break;
							case _g418.UnsignedInt:
								result = "CUInt";
								break;
							case _g418.UnsignedLong:
								result = "CULng";
								break;
						}
						usedCSharpIntegralLiteralLogic = true;
					}
					else if (objectKeyword.Length > 0)
					{
						if (Copyright_LorriVik_g3076._g3192(objectKeyword, value))
							result = "AscW";
						else if (numericType == _g418.String)
						{
							if (forceAscW)
							{
								result = "AscW";
							}
							else if (Copyright_LorriVik_g2566._g2573(expression, ']'))
							{
								result = "AscW"; //Sometimes necessary for array indices.
							}
						}
					}
				}
			}
			else if (targetNumericType == _g418.Char)
			{
				if (objectKeyword.Length > 0)
				{
					if (_g4198.Copyright_LorriVik_g4216(objectKeyword, value))
					{
						result = "ChrW";
						expression += ".ToInt32()";
					}
					else if (_g4198._g4217(objectKeyword, value))
					{
						result = "ChrW";
						expression += ".ToUInt32()";
					}
				}
			}
			else if (targetNumericType == _g418.IntPtr || targetNumericType == _g418.UIntPtr)
			{
				switch (numericType)
				{
					case _g418.Int:
					case _g418.Long:
					case _g418.Char:
						result = "New " + typeName;
						if (numericType == _g418.Char)
							expression = "AscW(" + expression + ")";
						break;
				}
			}
			if (result.Length == 0)
				result = GetConversionFunction(typeName);
			if (result.Length > 0)
			{
				if (result == "CChar")
				{
					if (_g2590.Copyright_LorriVik_g2641(expression, "AscW(", 0, true) > -1)
						result = "ChrW";
					else if (_g2369._g2372(expression) || _g2369._g2409(expression) || _g2369._g2410(expression) || _g2369.Copyright_LorriVik_g2411(expression))
						result = "ChrW";
					else if (objectKeyword.Length > 0 && Copyright_LorriVik_g3076._g3190(_g2189._g2199(objectKeyword, 0), value))
						result = "ChrW";
				}
				if (!Copyright_LorriVik_g2566._g2570(expression, '&') && !forceAscW && !usedCSharpIntegralLiteralLogic)
				{
					if ((result == "CSByte" || result == "CShort" || result == "CInt" || result == "CLng" || result == "CByte" || result == "CUShort" || result == "CUInt" || result == "CULng") && targetNumericType != _g418.IntPtr && targetNumericType != _g418.UIntPtr)
					{
						if (!isNumericLiteral || numericType == _g418.Double || numericType == _g418.Float || numericType == _g418.Decimal)
							return result + "(System.Math.Truncate(" + expression + "))";
						else
							return result + "(" + expression + ")";
					}
				}
				return result + "(" + expression + ")";
			}
			if (targetNumericType == _g418.UnsignedShort)
				return "CUShort(" + expression + ")";
			if (targetNumericType == _g418.UnsignedInt)
				return "CUInt(" + expression + ")";
			if (targetNumericType == _g418.UnsignedLong)
				return "CULng(" + expression + ")";
			if (targetNumericType == _g418.None && !isLegacyProject)
			{
				if (Copyright_LorriVik_g2566._g2570(typeName, '(') && Copyright_LorriVik_g2566._g2573(typeName, ')'))
				{
					string parenTypes = typeName.Substring(1, typeName.Length - 2).Trim();
					if (parenTypes.Length > 0)
					{
						string vbTypeName = "(";
						string[] parts = _g2590.Copyright_LorriVik_g2636(parenTypes, ',', false);
						for (int i = 0; i < parts.Length; i++)
						{
							if (i > 0)
								vbTypeName += ", ";
							string part = parts[i].Trim();
							string noNamedArgument = _g2189.Copyright_LorriVik_g2196(part, -1);
							if (noNamedArgument.Length > 0)
							{
								int namedArgumentIndex = Copyright_LorriVik_g2566._g2579(part, noNamedArgument);
								string propertyName = part.Substring(0, namedArgumentIndex).TrimEnd();
								if (propertyName.Length > 0)
								{
									string partType, partNullable, partPointerChars;
									_g2753._g2790(propertyName, out partType, out partNullable, out partPointerChars);
									string partConvertedType = _g4198._g4213(partType);
									string partConvertedNullable = _g2163.Copyright_LorriVik_g2176(partNullable);
									string partConvertedPointerChars = _g2753._g2824(partPointerChars);
									vbTypeName += noNamedArgument + " As " + partConvertedType + partConvertedNullable + partConvertedPointerChars;
								}
								else
									vbTypeName += propertyName;
							}
							else
								vbTypeName += part;
						}
						vbTypeName += ")";
						return "CType(" + expression + ", " + vbTypeName + ")";
					}
				}
				if (_g650._g717(typeName, 0))
					return "DirectCast(" + expression + ", " + typeName + ")";
				else if (objectKeyword.Length > 0 && _g650._g717(objectKeyword, 0))
					return "DirectCast(" + expression + ", " + typeName + ")";
				string conversionType, conversionNullable, conversionPointerChars;
				_g2753._g2790(typeName, out conversionType, out conversionNullable, out conversionPointerChars);
				if (_g83._g87)
					Copyright_LorriVik_g326._g329(conversionType);
				if (objectKeyword.Length > 0 && _g4130.Copyright_LorriVik_g3616._g2694(objectKeyword, sufLength, conversionType, _g2163._g2172(conversionNullable)))
					return "DirectCast(" + expression + ", " + typeName + ")";
				else if (conversionType.Length > 0)
				{
					int sufLen = (conversionNullable.Length > 0 ? _g2163._g2172(conversionNullable) : 0);
					if (_g4130.Copyright_LorriVik_g3616._g2694(conversionType, sufLen, objectKeyword, sufLength))
						return "DirectCast(" + expression + ", " + typeName + ")";
				}
			}
			return "CType(" + expression + ", " + typeName.TrimEnd('*', ' ') + ")";
		}
	}
	private static string GetConversionFunction(string typeName)
	{
		if (Copyright_LorriVik_g2566._g2573(typeName, '>') || Copyright_LorriVik_g2566._g2573(typeName, ']'))
			return "";
		switch (Copyright_LorriVik_g3076._g3139(typeName))
		{
			case _g418.Int:
				return "CInt";
			case _g418.UnsignedInt:
				return "CUInt";
			case _g418.Long:
				return "CLng";
			case _g418.UnsignedLong:
				return "CULng";
			case _g418.Short:
				return "CShort";
			case _g418.UnsignedShort:
				return "CUShort";
			case _g418.Boolean:
				return "CBool";
			case _g418.String:
				return "CStr";
			case _g418.Double:
				return "CDbl";
			case _g418.Decimal:
				return "CDec";
			case _g418.Float:
				return "CSng";
			case _g418.Char:
				return "CChar";
			case _g418.Date:
				return "CDate";
			case _g418.Byte:
				return "CByte";
			case _g418.SByte:
				return "CSByte";
			case _g418.Object:
				return "CObj";
		}
		return "";
	}
	public static void _g1208(ref string _p0, string Copyright_LorriVik_p1)
	{
		if (_p0.IndexOf('(') == -1)
			return;

		List<string> types = new List<string>();
		_g3497._g3502(types);
		foreach (string tr in types)
		{
			int which = -1;
			while ((which = _g2590.Copyright_LorriVik_g2641(_p0, tr + "(", which + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;

				if (which > 0 && _g2590._g2657(_p0, which - 1) == '(')
				{
					int startParen2 = _p0.IndexOf('(', which);
					int endParen2 = _g372._g380(_p0, startParen2);
					if (endParen2 > -1)
					{
						int closeParen2 = _p0.LastIndexOf('(', which);
						int closeParenIndex2 = _g372._g380(_p0, closeParen2);
						if (closeParenIndex2 == endParen2 + 1)
						{
							char ch2 = _g2590._g2655(_p0, closeParenIndex2 + 1);
							if (ch2 == '.' || ch2 == '[' || ch2 == '(')
							{
								char precedingChar = _g2590._g2657(_p0, closeParen2 - 1);
								bool isPrecedingChar = _g2189._g2192(precedingChar);
								if (isPrecedingChar && _g2217.Copyright_LorriVik_g2236(_p0.Substring(0, closeParen2).Trim()))
									isPrecedingChar = false;
								if (!isPrecedingChar && !char.IsDigit(precedingChar) && precedingChar != ')' && precedingChar != '>')
								{
									_p0 = _p0.Remove(closeParenIndex2, 1);
									_p0 = _p0.Remove(closeParen2, 1);
									which -= 1;
								}
							}
						}
					}
				}
				int startParen = _p0.IndexOf('(', which);
				int endParen = _g372._g380(_p0, startParen);
				if (endParen == -1 || endParen == _p0.Length - 1)
					break;
				int index = endParen + 1;
				string argsStr = _g372._g378(_p0, startParen, endParen);
				if (argsStr.Length == 0)
					continue;

				string[] args = _g2590.Copyright_LorriVik_g2636(argsStr, ',', false);
				if (args.Length != 1)
					continue;

				string parameter;
				if (tr.IndexOf('.') > -1)
					parameter = _g3497._g3529(tr);
				else
					parameter = _g3497._g3525(tr);
				_g4067 typeInfo = new _g4067(parameter, "", "", new Copyright_LorriVik_g2181(), false);
				_g4067._g4103(typeInfo, ref _p0, ref which, ref index, Copyright_LorriVik_p1);
			}
		}

		string[] castOperators = new string[] { "CType", "DirectCast" };
		foreach (string castOperator in castOperators)
		{
			int which = -1;
			while ((which = _g2590.Copyright_LorriVik_g2641(_p0, castOperator, which + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;

				if (_g2590._g2655(_p0, which + castOperator.Length) != '(')
					continue;

				if (which > 0 && _g2590._g2657(_p0, which - 1) == '(')
				{
					int startParen2 = _p0.IndexOf('(', which);
					int endParen2 = _g372._g380(_p0, startParen2);
					if (endParen2 > -1)
					{
						int closeParen2 = _p0.LastIndexOf('(', which);
						int closeParenIndex2 = _g372._g380(_p0, closeParen2);
						if (closeParenIndex2 == endParen2 + 1)
						{
							char ch2 = _g2590._g2655(_p0, closeParenIndex2 + 1);
							if (ch2 == '.' || ch2 == '[' || ch2 == '(')
							{
								char precedingChar = _g2590._g2657(_p0, closeParen2 - 1);
								bool isPrecedingChar = _g2189._g2192(precedingChar);
								if (isPrecedingChar && _g2217.Copyright_LorriVik_g2236(_p0.Substring(0, closeParen2).Trim()))
									isPrecedingChar = false;
								if (!isPrecedingChar && !char.IsDigit(precedingChar) && precedingChar != ')' && precedingChar != '>')
								{
									_p0 = _p0.Remove(closeParenIndex2, 1);
									_p0 = _p0.Remove(closeParen2, 1);
									which -= 1;
								}
							}
						}
					}
				}
				int startParen = _p0.IndexOf('(', which);
				int endParen = _g372._g380(_p0, startParen);
				if (endParen == -1 || endParen == _p0.Length - 1)
					break;
				int index = endParen + 1;
				string argsStr = _g372._g378(_p0, startParen, endParen);
				if (argsStr.Length == 0)
					continue;

				string[] args = _g2590.Copyright_LorriVik_g2636(argsStr, ',', false);
				if (args.Length != 2)
					continue;

				string typeType, typeNullable, typePointerChars;
				_g2753._g2790(_g2590._g2633(_g2590._g2633(args[1].Trim(), "[", "(", true, true), "]", ")", true, true), out typeType, out typeNullable, out typePointerChars);
				_g3497._g3504(ref typeNullable, ref typePointerChars);
				_g4067 typeInfo = new _g4067(_g4198._g4213(typeType), typeNullable, typePointerChars, new Copyright_LorriVik_g2181(), false);
				_g4067._g4103(typeInfo, ref _p0, ref which, ref index, Copyright_LorriVik_p1);
			}
		}
	}
}
