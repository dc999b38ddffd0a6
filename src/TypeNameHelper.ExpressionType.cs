// the type an expression plainly has (needs the symbols of the code being converted: UserSymbolTracker)
internal static partial class TypeNameHelper
{
	// the type of an expression as a declaration writes it (name, type arguments, array suffix): a local, parameter or
	// field of the code being converted ("this." allowed), an element of one ("items[0]"), and unless symbolsOnly a
	// literal, a cast or an object or array creation; fullName gives a type of the code by its full name
	public static bool TryGetExpressionType(string expression, out string typeName, out string typeArguments, out string arraySuffix, bool symbolsOnly, bool fullName)
	{
		typeName = "";
		typeArguments = "";
		arraySuffix = "";
		expression = expression.Trim();
		if (expression.Length == 0)
			return false;

		// parentheses around the whole expression are unwrapped; otherwise a leading parenthesis
		// is read as a cast, "(Foo)x" giving Foo, and "()" gives nothing.
		if (expression[0] == '(')
		{
			int close = BracketHelper.FindClosingBracket(expression, 0);
			if (close == expression.Length - 1)
				return TryGetExpressionType(expression.Substring(1, close - 1), out typeName, out typeArguments, out arraySuffix, symbolsOnly, fullName);
			if (!symbolsOnly && close > 1)
				ExpressionHelper.SplitTypeName(expression.Substring(1, close - 1).Trim(), out typeName, out typeArguments, out arraySuffix);
		}
		else if (expression[expression.Length - 1] == ']' && (symbolsOnly || !StringHelper.StartsWith(expression, "new ")))
		{
			int open = BracketHelper.FindOpeningBracket(expression, expression.Length - 1);
			if (open > 0 && TryGetExpressionType(expression.Substring(0, open), out typeName, out typeArguments, out arraySuffix, symbolsOnly, false))
			{
				if (arraySuffix.Length > 0)
				{
					// indexing drops the first rank: "int[][]" gives "int[]", and "int[,]" gives
					// "int".
					int rankEnd = arraySuffix.IndexOf(']');
					arraySuffix = rankEnd > -1 ? arraySuffix.Substring(rankEnd + 1) : "";
				}
				else
				{
					// a non-array needs a variable whose type has an indexer; otherwise the result
					// is "".
					VariableConversionInfo collection = UserSymbolTracker.Instance.FindVariable(StripThis(expression.Substring(0, open).Trim()));
					if (collection == null || !collection.VariableType.TryGetIndexerType(false, out typeName, out typeArguments, out arraySuffix))
						typeName = "";
				}
			}
		}
		else if (StringHelper.StartsWith(expression, "new ") && !symbolsOnly)
		{
			string created = expression.Substring(4).TrimStart();
			int end = created.IndexOfAny(new[] { '(', '[', '{' });
			ExpressionHelper.SplitTypeName(end > -1 ? created.Substring(0, end).Trim() : created, out typeName, out typeArguments, out arraySuffix);
			if (end > -1 && created[end] == '[')
				arraySuffix = "[" + new string(',', StringHelper.CountChar(BracketHelper.GetContents(created, end), ',')) + "]" + arraySuffix;
		}
		else
		{
			VariableConversionInfo symbol = UserSymbolTracker.Instance.FindVariable(StripThis(expression));
			if (symbol != null)
			{
				typeName = symbol.VariableType.TypeName;
				typeArguments = symbol.VariableType.TypeArguments;
				arraySuffix = symbol.VariableType.ArraySuffix;
			}
			else if (!symbolsOnly)
			{
				// a literal or built-in type name gets the VB name of its built-in type.
				typeName = ConversionHelper.ConvertDataType(GetDataType(expression));
			}
		}

		if (fullName && typeName.Length > 0)
		{
			// the type is resolved with its count of type arguments; a type the code does not
			// declare keeps its name.
			ProjectType type = UserSymbolTracker.Instance.ResolveType(typeName, typeArguments.Length > 0 ? GenericArguments.CountTypeArguments(typeArguments) : 0);
			if (type != null)
				typeName = type.FullName;
		}

		return typeName.Length > 0;
	}

	// the VB name of the type an expression has (see TryGetExpressionType): a built-in type by its VB keyword ("short", "System.Int16"
	// and "Short" give "Short"), another type as declared with its type arguments and array suffix; "" when unknown
	public static string GetExpressionVBType(string expression, bool symbolsOnly)
	{
		string typeName, typeArguments, arraySuffix;
		if (!TryGetExpressionType(expression, out typeName, out typeArguments, out arraySuffix, symbolsOnly, false))
			return "";

		if (typeArguments.Length == 0 && arraySuffix.Length == 0)
		{
			string builtIn = ConversionHelper.ConvertDataType(GetDataType(typeName));
			if (builtIn.Length > 0)
				return builtIn;
		}

		return typeName + typeArguments + arraySuffix;
	}

	private static string StripThis(string name)
	{
		// only one leading "this." is dropped.
		return StringHelper.StartsWith(name, CSharpKeywords.This + ".") ? name.Substring(CSharpKeywords.This.Length + 1) : name;
	}
}
