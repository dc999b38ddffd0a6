/*
 * Rewrites a value expression so it fits a declared target type in VB syntax. The constructor
 * inspects the type name, generic arguments and array suffix once and sets flags: built-in type,
 * nullable, numeric, list, dictionary, enumerable, span, or the number of array levels.
 * ConvertValue uses those flags to turn collection literals, `default`, target-typed `new`, char
 * operands and JSON calls into VB forms. It recurses into conditional branches through
 * TryConvertConditional. ConvertOtherOperand finds the operand on the other side of an operator in
 * a line and passes it through ConvertValue.
 */
using System;
using System.Collections.Generic;

internal sealed class ValueConverter
{
	private readonly string _typeName;
	private readonly string _arraySuffix;
	private readonly string _genericArguments;
	private readonly bool _isNumeric;
	private readonly bool _isList;
	private readonly bool _isDictionary;
	private readonly bool _isEnumerable;
	private readonly bool _isSpan;
	/// <summary>
	/// Number of '(' groups in the array suffix, e.g. "()()" gives 2; it stays 0 when there is no
	/// suffix.
	/// </summary>
	private readonly int _arrayRank;
	/// <summary>
	/// True only for a generic type that TypeNameHelper reports as nullable, and it stays true even
	/// after the type collapses to its underlying built-in type.
	/// </summary>
	private readonly bool _isNullable;

	public DataType BuiltInType {get;}

	public ValueConverter(string typeName, string genericArguments, string arraySuffix)
	{
		this._typeName = typeName;
		this._genericArguments = genericArguments;
		this._arraySuffix = arraySuffix;

		// Only a bare name can map to a built-in type, so names with a suffix, generic arguments
		// or a trailing ')' start as DataType.None.
		if (this._arraySuffix.Length > 0 || this._genericArguments.Length > 0 || StringHelper.EndsWith(this._typeName, ')'))
			this.BuiltInType = DataType.None;
		else
			this.BuiltInType = TypeNameHelper.GetDataType(this._typeName);

		if (this._arraySuffix.Length == 0 && this.BuiltInType == DataType.None && this._genericArguments.Length > 0)
			this._isNullable = TypeNameHelper.IsNullableType(this._typeName);

		if (this._isNullable)
		{
			// For a nullable of a built-in type, the converter switches to the underlying type.
			// Because BuiltInType is then set, the numeric check below can still mark it numeric,
			// while `default` yields the null keyword.
			string underlyingType = GenericArguments.GetListContents(_genericArguments);
			this.BuiltInType = TypeNameHelper.GetDataType(underlyingType);
			if (this.BuiltInType != DataType.None)
			{
				this._typeName = underlyingType;
				this._genericArguments = "";
			}
		}

		if (this._arraySuffix.Length == 0)
		{
			if (this.BuiltInType == DataType.None)
			{
				if (this._genericArguments.Length > 0)
				{
					// At most one collection flag is set. Each match returns at once, and the
					// flags are only checked when generic arguments are present.
					if (this._typeName == "System.Collections.Generic.List" || this._typeName == "List")
					{
						this._isList = true;
						return;
					}
					if (this._typeName == "System.Collections.Generic.Dictionary" || this._typeName == "Dictionary")
					{
						this._isDictionary = true;
						return;
					}
					if (this._typeName == "System.Collections.Generic.IEnumerable" || this._typeName == "IEnumerable")
					{
						this._isEnumerable = true;
						return;
					}
					if (this._typeName == "System.Span" || this._typeName == "Span")
					{
						this._isSpan = true;
						return;
					}
				}
			}
			else if (TypeNameHelper.IsNumericType(this.BuiltInType))
			{
				this._isNumeric = true;
				return;
			}
		}
		else
		{
			// Array types skip the numeric and collection checks entirely.
			this._arrayRank = StringHelper.CountChar(this._arraySuffix, '(');
			return;
		}
	}

	/// <summary>
	/// Returns true and updates value only when a rewrite happened. Conditionals are tried first,
	/// so each branch is converted on its own before the whole value is matched.
	/// </summary>
	public bool ConvertValue(ref string value)
	{
		if (this.TryConvertConditional(ref value))
			return true;

		// A bare `new` with empty parentheses gets the full declared type spelled out, including
		// generic arguments and array suffix.
		if (value == LanguageKeywords.NewKeyword + "()")
		{
			value = LanguageKeywords.NewKeyword + " " + this._typeName + this._genericArguments + this._arraySuffix + "()";
			return true;
		}

		if (StringHelper.StartsWith(value, '[') && StringHelper.EndsWith(value, ']'))
		{
			if (this._isList)
			{
				// "[]" becomes an empty list. "[a, b]" becomes "New List(Of T)() From { a, b }",
				// where T is the first generic argument.
				string innerTypeName = GenericArguments.GetFirst(_genericArguments);
				if (value == "[]")
					value = "New List(Of " + innerTypeName + ")()";
				else
					value = "New List(Of " + innerTypeName + ")() From { " + BracketHelper.GetTrimmedContents(value, 0) + " }";
				return true;
			}
			if (this._isDictionary)
			{
				// Only an empty dictionary literal is rewritten. A non-empty one falls through to
				// the later checks unchanged.
				if (value == "[]")
				{
					value = "New Dictionary" + this._genericArguments + "()";
					return true;
				}
			}
			else if (this._isEnumerable || this._isSpan)
			{
				// Enumerable and span targets both get an array of their first generic argument,
				// filled with the bracket contents.
				string innerTypeName = GenericArguments.GetFirst(_genericArguments);
				value = "New " + innerTypeName + "[] { " + BracketHelper.GetTrimmedContents(value, 0) + " }";
				return true;
			}
			else if (this._arraySuffix.Length > 0)
			{
				if (this._arrayRank == 1)
				{
					// With a single array level, every bracket pair maps directly to braces.
					value = StringHelper.Replace(value, "[", "{", true, true);
					value = StringHelper.Replace(value, "]", "}", true, true);
					return true;
				}
				else if (this._arrayRank > 1)
				{
					if (value == "[]")
					{
						value = "{}";
						return true;
					}

					bool replaced = false;
					string result = value;
					int openIndex = -1;
					// The search restarts after each '['. Any '[' directly followed by ']' is
					// skipped, and this also skips the "[]" pairs inserted by earlier
					// replacements.
					while ((openIndex = StringHelper.IndexOfCode(result, "[", (openIndex + 1), true)) > -1)
					{
						if (StringHelper.NextChar(result, (openIndex + 1)) != ']')
						{
							int closeIndex = BracketHelper.FindClosingBracket(result, openIndex);
							if (closeIndex > -1)
							{
								replaced = true;
								int position = openIndex + "[".Length;
								int rankCount = 1;
								// Counts consecutive '[' after the opening one to find how deep
								// this literal nests. For "[[1],[2]]" the outer '[' gets rankCount
								// 2, and the inner ones get 1 each.
								while (position < result.Length - 1 && result.Substring(position, "[".Length) == "[")
								{
									rankCount++;
									position += "[".Length;
								}
								// The closing bracket is replaced before the opening one, because
								// the longer text inserted at openIndex would shift closeIndex.
								result = StringHelper.ReplaceCharAt(result, closeIndex, "}");
								result = StringHelper.ReplaceRange(result, openIndex, 1, "New " + this._typeName + this._genericArguments + StringHelper.Repeat(rankCount, "[]") + " {");
							}
						}
					}
					if (replaced)
					{
						value = result;
						return true;
					}
				}
			}
		}

		if (value == CSharpKeywords.Default)
		{
			string defaultValue;
			// A nullable target defaults to the null keyword rather than the underlying type's
			// zero.
			if (this._isNullable)
				defaultValue = LanguageKeywords.NullKeyword;
			else
				defaultValue = GetDefaultValue(this.BuiltInType);
			if (defaultValue.Length > 0)
			{
				value = defaultValue;
				return true;
			}
		}

		if (this._isNumeric)
		{
			// A char expression assigned to a numeric type is wrapped so it yields its character
			// code.
			if (ValueConverter.WrapCharInAscW(ref value))
				return true;

			// Digit-only literals above Int64.MaxValue, e.g. "18446744073709551615", get a "UL"
			// suffix.
			if (this.BuiltInType == DataType.UnsignedLong && NumericHelper.IsDigitsOnly(value) && NumericHelper.ParseULong(value) > 9223372036854775807ul)
			{
				value = value + "UL";
				return true;
			}
		}
		else if (this.BuiltInType == DataType.Object && StringHelper.StartsWith(value, "JsonConvert.DeserializeObject(") && !StringHelper.StartsWith(value, "JsonConvert.DeserializeObject(Of "))
		{
			// "JsonConvert.DeserializeObject(json)" becomes "JsonConvert.DeserializeObject(Of
			// System.Dynamic.ExpandoObject)(json)".
			int parenIndex = value.IndexOf('(');
			value = value.Insert(parenIndex, "(Of System.Dynamic.ExpandoObject)");
			return true;
		}

		return false;
	}

	/// <summary>
	/// Maps a built-in type to its VB default literal. Types not listed fall back to the Nothing
	/// keyword.
	/// </summary>
	private static string GetDefaultValue(DataType type)
	{
		switch (type)
		{
			case DataType.Boolean:
				return "False";
			case DataType.Char:
				return "Microsoft.VisualBasic.ControlChars.NullChar";
			case DataType.Int:
			case DataType.Long:
			case DataType.Short:
			case DataType.Byte:
			case DataType.SByte:
			case DataType.UnsignedInt:
			case DataType.UnsignedLong:
			case DataType.UnsignedShort:
				return "0";
			case DataType.Decimal:
				return "0D";
			case DataType.Double:
				return "0R";
			case DataType.Float:
				return "0F";
			case DataType.Date:
				return "System.DateTime.MinValue";
			default:
				return VBKeywords.Nothing;
		}
	}

	private bool TryConvertConditional(ref string value)
	{
		int firstStart;
		string firstPart, secondPart;
		int secondStart;
		// Each branch of a conditional is converted separately. Method calls are left alone, while
		// anything else may recurse through ConvertValue.
		if (ExpressionHelper.SplitConditional(value, out firstStart, out firstPart, out secondStart, out secondPart))
		{
			bool secondChanged = false;
			// The second part is rewritten before the first. If it lies later in the string,
			// firstStart stays valid after the length change.
			if (!ExpressionHelper.IsMethodCall(secondPart))
			{
				int secondLength = secondPart.Length;
				if (this.ConvertValue(ref secondPart))
				{
					secondChanged = true;
					value = StringHelper.ReplaceRange(value, secondStart, secondLength, secondPart);
				}
			}
			
			bool firstChanged = false;
			if (!ExpressionHelper.IsMethodCall(firstPart))
			{
				int firstLength = firstPart.Length;
				if (this.ConvertValue(ref firstPart))
				{
					firstChanged = true;
					value = StringHelper.ReplaceRange(value, firstStart, firstLength, firstPart);
				}
			}
			
			if (firstChanged || secondChanged)
				return true;
		}
		else if (StringHelper.StartsWith(value, "If(") || StringHelper.StartsWith(value, "IIf("))
		{
			int openParen = value.IndexOf('(');
			int closeParen = BracketHelper.FindClosingBracket(value, openParen);
			// Only handled when the closing parenthesis ends the value, so "If(a, b).X" is
			// skipped.
			if (closeParen > -1 && closeParen == value.Length - 1)
			{
				string arguments = BracketHelper.GetTrimmedContents(value, openParen, closeParen);
				if (arguments.Length > 0)
				{
					string[] parts = StringHelper.Split(arguments, ',', false);
					if (parts.Length == 2)
					{
						firstPart = parts[0].Trim();
						secondPart = parts[1].Trim();
						bool firstChanged = false;
						if (!ExpressionHelper.IsMethodCall(firstPart) && this.ConvertValue(ref firstPart))
							firstChanged = true;
						bool secondChanged = false;
						if (!ExpressionHelper.IsMethodCall(secondPart) && this.ConvertValue(ref secondPart))
							secondChanged = true;
						if (firstChanged || secondChanged)
						{
							// The argument list is rebuilt from the trimmed parts with ", "
							// separators. The condition of the three-argument form is copied back
							// unconverted.
							value = StringHelper.ReplaceRange(value, openParen + 1, closeParen - openParen - 1, firstPart + ", " + secondPart);
							return true;
						}
					}
					else if (parts.Length == 3)
					{
						string condition = parts[0].Trim();
						firstPart = parts[1].Trim();
						secondPart = parts[2].Trim();
						bool firstChanged = false;
						if (!ExpressionHelper.IsMethodCall(firstPart) && this.ConvertValue(ref firstPart))
							firstChanged = true;
						bool secondChanged = false;
						if (!ExpressionHelper.IsMethodCall(secondPart) && this.ConvertValue(ref secondPart))
							secondChanged = true;
						if (firstChanged || secondChanged)
						{
							value = StringHelper.ReplaceRange(value, openParen + 1, closeParen - openParen - 1, condition + ", " + firstPart + ", " + secondPart);
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// start and end delimit an expression in line. When an operator follows it, only the
	/// right-hand operand is converted. Otherwise the operand before a preceding operator is
	/// converted, and start and end are shifted to stay on the same expression.
	/// </summary>
	public void ConvertOtherOperand(ref string line, ref int start, ref int end)
	{
		// Returns early when the character before start reads as ')'.
		if (start > 0 && StringHelper.PreviousChar(line, start - 1) == ')')
			return;

		if (end < line.Length)
		{
			bool isCompound;
			string operatorText = ExpressionHelper.GetFollowingOperator(line, end, out isCompound);
			if (operatorText.Length > 0)
			{
				// valueStart points just past the operator text found at or after end.
				int valueStart = StringHelper.IndexOf(line, operatorText, end) + operatorText.Length;
				string valueText = ExpressionHelper.GetFollowingExpression(line, valueStart - 1, ExpressionOptions.None).Trim();
				int valueLength = valueText.Length;
				if (valueLength == 0)
					return;
				// The trimmed text is located again so the replacement covers exactly the trimmed
				// operand.
				int valueIndex = StringHelper.IndexOf(line, valueText, valueStart);
				if (this.ConvertValue(ref valueText))
					line = StringHelper.ReplaceRange(line, valueIndex, valueLength, valueText);
				return;
			}
		}

		if (start > 0)
		{
			// A following '.' means the expression is the target of a member access, so the left
			// operand is not touched.
			if (end < line.Length && StringHelper.NextChar(line, end) == '.')
				return;

			string precedingOperator = ExpressionHelper.GetPrecedingOperator(line, start);
			if (precedingOperator.Length > 0)
			{
				int operatorIndex = StringHelper.LastIndexOf(line, precedingOperator, start - 1);
				string precedingValue = ExpressionHelper.GetPrecedingExpression(line, operatorIndex, ExpressionOptions.None).Trim();
				int precedingLength = precedingValue.Length;
				if (precedingLength == 0)
					return;
				int precedingIndex = StringHelper.LastIndexOf(line, precedingValue, operatorIndex);
				if (this.ConvertValue(ref precedingValue))
				{
					line = StringHelper.ReplaceRange(line, precedingIndex, precedingLength, precedingValue);
					// The replacement lies before start, so both bounds move by the change in
					// length.
					start += precedingValue.Length - precedingLength;
					end += precedingValue.Length - precedingLength;
				}
			}
		}
	}

	/// <summary>
	/// Wraps a char expression as "AscW(x)". Returns false and leaves value unchanged for empty or
	/// non-char input.
	/// </summary>
	public static bool WrapCharInAscW(ref string value)
	{
		if (value.Length > 0 && TypeNameHelper.IsCharExpression(value))
		{
			value = "AscW(" + value + ")";
			return true;
		}
	
		return false;
	}
}
