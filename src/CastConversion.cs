/*
 * Rewrites C# cast syntax in a single code string into VB conversion calls, editing the string in
 * place through its ref parameter. ConvertCastExpressions finds each parenthesised cast with
 * CastHelper.IsCast and asks ConvertCast, backed by the GetConversionFunction table, to choose
 * DirectCast, CType, AscW, ChrW, New or a C-prefixed function. ConvertAsOperators turns each "as"
 * into TryCast or CType. ConvertCastResults walks CType, DirectCast and the exception-list calls
 * to strip redundant wrapping parentheses and hand what follows them to
 * TypeConversionInfo.ConvertUsage. Each loop polls App.IsCancelled and returns early, leaving the
 * string partly converted.
 */
using System;
using System.Collections.Generic;

internal static class CastConversion
{
	/// <summary>
	/// Scans _p0 for each '(' and replaces the whole cast (parenthesised part plus operand) in
	/// place; only _p0 and _p3, which becomes ConvertCast's forceAscW, are read.
	/// </summary>
	public static void ConvertCastExpressions(ref string _p0, List<string> Copyright_LorriVik_p1, int _p2, bool _p3)
	{
		// Starting at -1 makes the first search begin at index 0; after each edit startParen is
		// moved so the next search resumes just past the cast's opening point.
		int startParen = -1;
		while ((startParen = StringHelper.IndexOfCode(_p0, '(', startParen + 1)) > -1)
		{
			if (App.IsCancelled)
				return;

			int endParen;
			string objectStr, castType;
			if (CastHelper.IsCast(ref _p0, startParen, out endParen, out objectStr, out castType))
			{
				// castType holds the text after the closing paren, so its untrimmed length extends
				// the replaced span from endParen to the operand's end; it is passed to
				// ConvertCast as the expression and objectStr as the type.
				int endIndex = endParen + castType.Length;
				castType = castType.Trim();
				castType = ExpressionHelper.RemoveOuterParentheses(castType);
				if (castType.Trim().Length == 0)
				{
					// An empty operand followed by "=>" is not a cast; the span from startParen
					// through endParen is deleted and scanning resumes at the same position.
					if (endIndex + 1 < _p0.Length && StringHelper.StartsWith(_p0.Substring(endIndex + 1).TrimStart(), "=>"))
					{
						_p0 = _p0.Remove(startParen, 1 + endParen - startParen);
						continue;
					}
				}
				// Decides whether the cast sits inside an extra pair of parentheses that can be
				// dropped after replacement: the outer '(' counts only if it starts the string, or
				// follows something other than an identifier character or '>', or follows a ')'
				// group that is not a VB "(Of " list.
				bool hasMatchingOuterParen = false;
				if (startParen > 0 && StringHelper.PreviousChar(_p0, startParen - 1) == '(')
				{
					int previousCloseParen = _p0.LastIndexOf('(', startParen - 1);
					if (previousCloseParen == 0)
						hasMatchingOuterParen = true;
					else
					{
						char ch = StringHelper.PreviousChar(_p0, previousCloseParen - 1);
						if (ch == ')')
						{
							int previousOpenParen = _p0.LastIndexOf(')', previousCloseParen - 1);
							int nestedWhichIndex = BracketHelper.FindOpeningBracket(_p0, previousOpenParen);
							if (nestedWhichIndex > -1 && !StringHelper.StartsWith(_p0.Substring(nestedWhichIndex), "(Of "))
								hasMatchingOuterParen = true;
						}
						else if (ch != '>' && !IdentifierHelper.IsIdentifierChar(ch))
							hasMatchingOuterParen = true;
					}
				}
				string replacementStr = ConvertCast(objectStr, castType, _p3);
				// Not is three letters, so a match ending right at startParen means "Not(" with no
				// space; a space is inserted so the replacement does not fuse into "NotCBool(",
				// and both indexes shift by one.
				if (StringHelper.LastIndexOfWholeWord(_p0, VBKeywords.Not, startParen, true) == startParen - 3)
				{
					_p0 = _p0.Insert(startParen, " ");
					startParen += 1;
					endIndex += 1;
				}
				int index = startParen;
				// The span from startParen through endIndex inclusive is swapped for the converted
				// call.
				_p0 = StringHelper.ReplaceRange(_p0, index, 1 + endIndex - index, replacementStr);
				// Moves the search into the new call's own '(' so casts nested in the operand are
				// found next; an empty replacement gives -1 here and the search restarts at the
				// old position.
				startParen += replacementStr.IndexOf('(');
				if (hasMatchingOuterParen)
				{
					if (StringHelper.PreviousChar(_p0, index - 1) == '(')
					{
						int outerOpenParen = _p0.LastIndexOf('(', index - 1);
						int outerCloseParen = BracketHelper.FindClosingBracket(_p0, outerOpenParen);
						// The closing bracket is removed first so outerOpenParen, which lies
						// before it, stays valid; startParen then shifts back by the one removed
						// character.
						_p0 = _p0.Remove(outerCloseParen, 1);
						_p0 = _p0.Remove(outerOpenParen, 1);
						startParen -= 1;
					}
				}
			}
		}
	}
	/// <summary>
	/// Replaces each "expr as Type" in _p0 with a TryCast or CType call.
	/// </summary>
	public static void ConvertAsOperators(ref string _p0)
	{
		int which = -1;
		while ((which = StringHelper.IndexOfWord(_p0, "as", which + 1, true)) > -1)
		{
			if (App.IsCancelled)
				return;

			string objectStr = ExpressionHelper.GetPrecedingExpression(_p0, which, ExpressionOptions.None).Trim();
			// The operand is the expression before "as" and the target is the expression after it,
			// both trimmed.
			string castType = ExpressionHelper.GetFollowingExpression(_p0, which + "as".Length, ExpressionOptions.None).Trim();
			string innerType, innerNullable, ptrs;
			// Splits the target into its base name, nullable or generic suffix and pointer
			// characters, so only the base name goes through ConvertTypeName and the suffixes are
			// appended unchanged.
			ExpressionHelper.SplitTypeName(castType, out innerType, out innerNullable, out ptrs);
			string newCastType = TypeNameConversion.ConvertTypeName(innerType);
			string asOperand;
			// When TypeNameHelper.IsNullableType accepts the base type CType is used, otherwise
			// TryCast, which VB allows only for reference types.
			if (TypeNameHelper.IsNullableType(innerType))
				asOperand = "CType";
			else
				asOperand = "TryCast";
			// The search text is rebuilt with single spaces around "as", so the replacement
			// applies only where the source spacing matches that form.
			_p0 = StringHelper.Replace(_p0, objectStr + " as " + castType, asOperand + "(" + objectStr + ", " + newCastType + innerNullable + ptrs + ")", false, true);
			// Strips parentheses that wrap the whole string when it begins with the new call, e.g.
			// "(x as Foo).Bar" becomes "(TryCast(x, Foo)).Bar" and then "TryCast(x, Foo).Bar".
			if (StringHelper.StartsWith(StringHelper.RemoveWhitespace(_p0), "(" + asOperand + "("))
			{
				int startParen = _p0.IndexOf('(');
				int endParen = BracketHelper.FindClosingBracket(_p0, startParen);
				if (endParen > -1)
				{
					_p0 = _p0.Remove(endParen, 1);
					_p0 = _p0.Remove(startParen, 1);
				}
			}
		}
	}

	/// <summary>
	/// Builds the VB text for one cast of expression to typeName; returns an empty string when
	/// either is empty.
	/// </summary>
	private static string ConvertCast(string typeName, string expression, bool forceAscW)
	{
		if (expression.Length == 0 || typeName.Length == 0)
			return "";

		bool isLegacyProject = Find.IsMyCode(TypeScope.Instance.FileName);

		// Casting Nothing keeps a plain DirectCast unless isLegacyProject is set.
		if (expression == VBKeywords.Nothing && !isLegacyProject)
			return "DirectCast(" + expression + ", " + typeName + ")";

		DataType numericType;
		if (typeName == "dynamic")
		{
			TypeNameConversion.MarkDynamicType();
			return "CType(" + expression + ", object)";
		}
		else
		{
			string objectKeyword, value, literalSuffix;
			// objectKeyword receives the expression's type as far as TryGetExpressionType can
			// tell, and is empty otherwise, which leaves numericType at None.
			bool isNumericLiteral = TypeNameHelper.TryGetExpressionType(expression, out objectKeyword, out value, out literalSuffix, false, false);
			if (objectKeyword.Length > 0)
				numericType = TypeNameHelper.GetDataType(objectKeyword);
			else
				numericType = DataType.None;
			// sufLength is the generic argument count of value, used below when comparing type
			// hierarchies.
			int sufLength = (value.Length > 0 ? GenericArguments.CountTypeArguments(value) : 0);
			if (numericType == DataType.Object && !isLegacyProject)
				return "DirectCast(" + expression + ", " + typeName + ")";
			DataType targetNumericType;
			// Names ending in '>' or ']' are generic or array types and never map to a DataType.
			if (StringHelper.EndsWith(typeName, '>') || StringHelper.EndsWith(typeName, ']'))
				targetNumericType = DataType.None;
			else
				targetNumericType = TypeNameHelper.GetDataType(typeName);
			if (targetNumericType == DataType.Object && !isLegacyProject)
				return "DirectCast(" + expression + ", " + typeName + ")";
			string result = "";
			bool usedCSharpIntegralLiteralLogic = false;
			if (TypeNameHelper.IsNumericType(targetNumericType))
			{
				// Char to a numeric type goes through AscW; a bare numeric literal (after
				// stripping parentheses and sign) gets the exact integral function for the target.
				if (numericType == DataType.Char)
					result = "AscW";
				else
				{
					string stripped = ExpressionHelper.StripParenthesesAndSign(expression);
					if (stripped.Length > 0 && StringHelper.IsNumber(stripped))
					{
						switch (targetNumericType)
						{
							case DataType.SByte:
								result = "CSByte";
								break;
							case DataType.Short:
								result = "CShort";
								break;
							case DataType.Int:
								result = "CInt";
								break;
							case DataType.Long:
								result = "CLng";
								break;
							case DataType.Byte:
								result = "CByte";
								break;
							case DataType.UnsignedShort:
								result = "CUShort";
								break;
							case DataType.UnsignedInt:
								result = "CUInt";
								break;
							case DataType.UnsignedLong:
								result = "CULng";
								break;
						}
						// Set even when the switch matched nothing (e.g. a Double target), which
						// keeps the Math.Truncate wrapping below from applying to literals.
						usedCSharpIntegralLiteralLogic = true;
					}
					else if (objectKeyword.Length > 0)
					{
						if (TypeNameHelper.IsNullableChar(objectKeyword, value))
							result = "AscW";
						else if (numericType == DataType.String)
						{
							// String sources to numeric targets use AscW only when forced or when
							// the expression ends in an index bracket.
							if (forceAscW)
							{
								result = "AscW";
							}
							else if (StringHelper.EndsWith(expression, ']'))
							{
								result = "AscW"; //Sometimes necessary for array indices.
							}
						}
					}
				}
			}
			else if (targetNumericType == DataType.Char)
			{
				// IntPtr and UIntPtr values are converted to an integer first so ChrW can take
				// them.
				if (objectKeyword.Length > 0)
				{
					if (TypeNameConversion.IsIntPtrAccess(objectKeyword, value))
					{
						result = "ChrW";
						expression += ".ToInt32()";
					}
					else if (TypeNameConversion.IsUIntPtrAccess(objectKeyword, value))
					{
						result = "ChrW";
						expression += ".ToUInt32()";
					}
				}
			}
			else if (targetNumericType == DataType.IntPtr || targetNumericType == DataType.UIntPtr)
			{
				// Int, Long and Char sources build a new IntPtr or UIntPtr, e.g. (IntPtr)c with a
				// Char becomes "New IntPtr(AscW(c))".
				switch (numericType)
				{
					case DataType.Int:
					case DataType.Long:
					case DataType.Char:
						result = "New " + typeName;
						if (numericType == DataType.Char)
							expression = "AscW(" + expression + ")";
						break;
				}
			}
			// Any target not settled above falls back to the plain conversion-function table.
			if (result.Length == 0)
				result = GetConversionFunction(typeName);
			if (result.Length > 0)
			{
				// CChar rejects integral input, so AscW calls, integer literals in any base and
				// integral source types switch to ChrW.
				if (result == "CChar")
				{
					if (StringHelper.IndexOfWord(expression, "AscW(", 0, true) > -1)
						result = "ChrW";
					else if (NumericHelper.IsDecimalIntegerLiteral(expression) || NumericHelper.IsHexLiteral(expression) || NumericHelper.IsOctalLiteral(expression) || NumericHelper.IsBinaryLiteral(expression))
						result = "ChrW";
					else if (objectKeyword.Length > 0 && TypeNameHelper.IsIntegralType(IdentifierHelper.GetWordAfter(objectKeyword, 0), value))
						result = "ChrW";
				}
				// Expressions starting with '&' are VB-style prefixed literals and skip the
				// truncation wrapper, as do forced AscW and literal conversions.
				if (!StringHelper.StartsWith(expression, '&') && !forceAscW && !usedCSharpIntegralLiteralLogic)
				{
					if ((result == "CSByte" || result == "CShort" || result == "CInt" || result == "CLng" || result == "CByte" || result == "CUShort" || result == "CUInt" || result == "CULng") && targetNumericType != DataType.IntPtr && targetNumericType != DataType.UIntPtr)
					{
						// C# integral casts truncate while the VB functions round, so non-literal
						// or floating sources are truncated first: (int)2.7 gives 2, CInt(2.7)
						// gives 3, and CInt(System.Math.Truncate(2.7)) gives 2.
						if (!isNumericLiteral || numericType == DataType.Double || numericType == DataType.Float || numericType == DataType.Decimal)
							return result + "(System.Math.Truncate(" + expression + "))";
						else
							return result + "(" + expression + ")";
					}
				}
				return result + "(" + expression + ")";
			}
			if (targetNumericType == DataType.UnsignedShort)
				return "CUShort(" + expression + ")";
			if (targetNumericType == DataType.UnsignedInt)
				return "CUInt(" + expression + ")";
			if (targetNumericType == DataType.UnsignedLong)
				return "CULng(" + expression + ")";
			if (targetNumericType == DataType.None && !isLegacyProject)
			{
				// Tuple types are rewritten element by element, e.g. "(int x, string y)" becomes
				// "(x As T1, y As T2)" with T1 and T2 from ConvertTypeName; elements without a
				// name before them are copied as they are.
				if (StringHelper.StartsWith(typeName, '(') && StringHelper.EndsWith(typeName, ')'))
				{
					string parenTypes = typeName.Substring(1, typeName.Length - 2).Trim();
					if (parenTypes.Length > 0)
					{
						string vbTypeName = "(";
						string[] parts = StringHelper.Split(parenTypes, ',', false);
						for (int i = 0; i < parts.Length; i++)
						{
							if (i > 0)
								vbTypeName += ", ";
							string part = parts[i].Trim();
							string noNamedArgument = IdentifierHelper.GetQualifiedWordBefore(part, -1);
							if (noNamedArgument.Length > 0)
							{
								int namedArgumentIndex = StringHelper.LastIndexOf(part, noNamedArgument);
								string propertyName = part.Substring(0, namedArgumentIndex).TrimEnd();
								if (propertyName.Length > 0)
								{
									string partType, partNullable, partPointerChars;
									ExpressionHelper.SplitTypeName(propertyName, out partType, out partNullable, out partPointerChars);
									string partConvertedType = TypeNameConversion.ConvertTypeName(partType);
									string partConvertedNullable = GenericArguments.ConvertToVB(partNullable);
									string partConvertedPointerChars = ExpressionHelper.Convert_Suffix(partPointerChars);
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
				// Interface targets or sources, and types related by DerivesFromOrImplements in
				// either direction, use DirectCast.
				if (DeclarationAnalyzer.IsInterface(typeName, 0))
					return "DirectCast(" + expression + ", " + typeName + ")";
				else if (objectKeyword.Length > 0 && DeclarationAnalyzer.IsInterface(objectKeyword, 0))
					return "DirectCast(" + expression + ", " + typeName + ")";
				string conversionType, conversionNullable, conversionPointerChars;
				ExpressionHelper.SplitTypeName(typeName, out conversionType, out conversionNullable, out conversionPointerChars);
				if (Conversion.Session.IsWebConversion)
					TypeUsageTracker.Register(conversionType);
				if (objectKeyword.Length > 0 && UserSymbolTracker.Instance.DerivesFromOrImplements(objectKeyword, sufLength, conversionType, GenericArguments.CountTypeArguments(conversionNullable)))
					return "DirectCast(" + expression + ", " + typeName + ")";
				else if (conversionType.Length > 0)
				{
					int sufLen = (conversionNullable.Length > 0 ? GenericArguments.CountTypeArguments(conversionNullable) : 0);
					if (UserSymbolTracker.Instance.DerivesFromOrImplements(conversionType, sufLen, objectKeyword, sufLength))
						return "DirectCast(" + expression + ", " + typeName + ")";
				}
			}
			// The last fallback is CType, with trailing '*' and spaces trimmed from the type name.
			return "CType(" + expression + ", " + typeName.TrimEnd('*', ' ') + ")";
		}
	}
	/// <summary>
	/// Maps a simple type name to its VB conversion function, or returns an empty string for
	/// generic, array or unlisted types.
	/// </summary>
	private static string GetConversionFunction(string typeName)
	{
		if (StringHelper.EndsWith(typeName, '>') || StringHelper.EndsWith(typeName, ']'))
			return "";
		switch (TypeNameHelper.GetDataType(typeName))
		{
			case DataType.Int:
				return "CInt";
			case DataType.UnsignedInt:
				return "CUInt";
			case DataType.Long:
				return "CLng";
			case DataType.UnsignedLong:
				return "CULng";
			case DataType.Short:
				return "CShort";
			case DataType.UnsignedShort:
				return "CUShort";
			case DataType.Boolean:
				return "CBool";
			case DataType.String:
				return "CStr";
			case DataType.Double:
				return "CDbl";
			case DataType.Decimal:
				return "CDec";
			case DataType.Float:
				return "CSng";
			case DataType.Char:
				return "CChar";
			case DataType.Date:
				return "CDate";
			case DataType.Byte:
				return "CByte";
			case DataType.SByte:
				return "CSByte";
			case DataType.Object:
				return "CObj";
		}
		return "";
	}
	public static void ConvertCastResults(ref string _p0, string Copyright_LorriVik_p1)
	{
		if (_p0.IndexOf('(') == -1)
			return;

		// The first pass covers each name supplied by AddVBExceptions, matched as a whole word
		// followed directly by '('.
		List<string> types = new List<string>();
		CSharpMethodsVB.AddVBExceptions(types);
		foreach (string tr in types)
		{
			int which = -1;
			while ((which = StringHelper.IndexOfWord(_p0, tr + "(", which + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;

				// Removes parentheses that wrap only the call when member access, indexing or a
				// call follows, e.g. "(CInt(x)).ToString" becomes "CInt(x).ToString"; an outer '('
				// after a letter, digit, ')' or '>' is kept as an argument list unless the whole
				// trimmed text before it is a VB keyword.
				if (which > 0 && StringHelper.PreviousChar(_p0, which - 1) == '(')
				{
					int startParen2 = _p0.IndexOf('(', which);
					int endParen2 = BracketHelper.FindClosingBracket(_p0, startParen2);
					if (endParen2 > -1)
					{
						int closeParen2 = _p0.LastIndexOf('(', which);
						int closeParenIndex2 = BracketHelper.FindClosingBracket(_p0, closeParen2);
						if (closeParenIndex2 == endParen2 + 1)
						{
							char ch2 = StringHelper.NextChar(_p0, closeParenIndex2 + 1);
							if (ch2 == '.' || ch2 == '[' || ch2 == '(')
							{
								char precedingChar = StringHelper.PreviousChar(_p0, closeParen2 - 1);
								bool isPrecedingChar = IdentifierHelper.IsLetter(precedingChar);
								if (isPrecedingChar && LanguageKeywords.IsVbKeyword(_p0.Substring(0, closeParen2).Trim()))
									isPrecedingChar = false;
								if (!isPrecedingChar && !char.IsDigit(precedingChar) && precedingChar != ')' && precedingChar != '>')
								{
									_p0 = _p0.Remove(closeParenIndex2, 1);
									_p0 = _p0.Remove(closeParen2, 1);
									// which moves back one because a character before the match
									// was removed.
									which -= 1;
								}
							}
						}
					}
				}
				int startParen = _p0.IndexOf('(', which);
				int endParen = BracketHelper.FindClosingBracket(_p0, startParen);
				// Stops this name's loop when the call is unbalanced or ends the string, since
				// nothing after it needs converting.
				if (endParen == -1 || endParen == _p0.Length - 1)
					break;
				int index = endParen + 1;
				string argsStr = BracketHelper.GetTrimmedContents(_p0, startParen, endParen);
				if (argsStr.Length == 0)
					continue;

				string[] args = StringHelper.Split(argsStr, ',', false);
				// Only single-argument calls are handled; index points just past the closing
				// paren, where ConvertUsage picks up the following usage.
				if (args.Length != 1)
					continue;

				string parameter;
				// Dotted names and plain names are mapped to the parameter type by different
				// helpers.
				if (tr.IndexOf('.') > -1)
					parameter = CSharpMethodsVB.ConvertVBCastExceptionsFromVBToCS(tr);
				else
					parameter = CSharpMethodsVB.ConvertTypeToArrayReferenceName(tr);
				TypeConversionInfo typeInfo = new TypeConversionInfo(parameter, "", "", new TypeReference(), false);
				TypeConversionInfo.ConvertUsage(typeInfo, ref _p0, ref which, ref index, Copyright_LorriVik_p1);
			}
		}

		// The second pass repeats the same parenthesis stripping for CType and DirectCast calls.
		string[] castOperators = new string[] { "CType", "DirectCast" };
		foreach (string castOperator in castOperators)
		{
			int which = -1;
			while ((which = StringHelper.IndexOfWord(_p0, castOperator, which + 1, true)) > -1)
			{
				if (App.IsCancelled)
					return;

				// A match not followed directly by '(' is the word used some other way and is
				// skipped.
				if (StringHelper.NextChar(_p0, which + castOperator.Length) != '(')
					continue;

				if (which > 0 && StringHelper.PreviousChar(_p0, which - 1) == '(')
				{
					int startParen2 = _p0.IndexOf('(', which);
					int endParen2 = BracketHelper.FindClosingBracket(_p0, startParen2);
					if (endParen2 > -1)
					{
						int closeParen2 = _p0.LastIndexOf('(', which);
						int closeParenIndex2 = BracketHelper.FindClosingBracket(_p0, closeParen2);
						if (closeParenIndex2 == endParen2 + 1)
						{
							char ch2 = StringHelper.NextChar(_p0, closeParenIndex2 + 1);
							if (ch2 == '.' || ch2 == '[' || ch2 == '(')
							{
								char precedingChar = StringHelper.PreviousChar(_p0, closeParen2 - 1);
								bool isPrecedingChar = IdentifierHelper.IsLetter(precedingChar);
								if (isPrecedingChar && LanguageKeywords.IsVbKeyword(_p0.Substring(0, closeParen2).Trim()))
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
				int endParen = BracketHelper.FindClosingBracket(_p0, startParen);
				if (endParen == -1 || endParen == _p0.Length - 1)
					break;
				int index = endParen + 1;
				string argsStr = BracketHelper.GetTrimmedContents(_p0, startParen, endParen);
				if (argsStr.Length == 0)
					continue;

				string[] args = StringHelper.Split(argsStr, ',', false);
				// Exactly two arguments are required; the second is the target type.
				if (args.Length != 2)
					continue;

				string typeType, typeNullable, typePointerChars;
				// Square brackets in the target type are turned into round ones before splitting,
				// and ConvertPIAndPIMinus1 adjusts the suffixes before the type name is converted.
				ExpressionHelper.SplitTypeName(StringHelper.Replace(StringHelper.Replace(args[1].Trim(), "[", "(", true, true), "]", ")", true, true), out typeType, out typeNullable, out typePointerChars);
				CSharpMethodsVB.ConvertPIAndPIMinus1(ref typeNullable, ref typePointerChars);
				TypeConversionInfo typeInfo = new TypeConversionInfo(TypeNameConversion.ConvertTypeName(typeType), typeNullable, typePointerChars, new TypeReference(), false);
				TypeConversionInfo.ConvertUsage(typeInfo, ref _p0, ref which, ref index, Copyright_LorriVik_p1);
			}
		}
	}
}
