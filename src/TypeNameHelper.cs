using System.Collections.Generic;

// finding types and entries by a name that may be qualified by only part of its namespace
internal static partial class TypeNameHelper
{
	// the key of a type name (its type arguments dropped) with a type parameter count: "List`1", or the name when 0
	public static string GetArityKey(string typeName, int arity)
	{
		// type arguments are dropped before the arity is added.
		ExpressionHelper.SplitTypeArguments(typeName, out string name, out string _);
		return arity > 0 ? name + "`" + arity : name;
	}

	// the entry for a type name, taking a partly qualified name for the fully qualified one and the other way round
	public static T FindEntry<T>(string fullName, IReadOnlyDictionary<string, T> entries) where T : class
	{
		T entry;
		// an exact key wins; otherwise the first partial match in dictionary order does, so keys
		// "A.Item" and "B.Item" make "Item" ambiguous.
		if (entries.TryGetValue(fullName, out entry))
			return entry;
		foreach (KeyValuePair<string, T> pair in entries)
		{
			if (NamesMatch(fullName, pair.Key))
				return pair.Value;
		}
		return null;
	}

	// the entry of that name and type parameter count
	public static T FindEntry<T>(string name, int arity, IReadOnlyList<T> entries) where T : NamedEntry
	{
		foreach (T entry in entries)
		{
			// the arity must be equal; the first match in list order wins.
			if (entry.Arity == arity && NamesMatch(name, entry.FullName))
				return entry;
		}
		return null;
	}

	// whether two type or namespace names are the same, one of them being qualified by more of the namespace
	public static bool NamesMatch(string name, string otherName)
	{
		if (name == otherName)
			return true;
		// the longer name must end with "." and the shorter one: "Collections.List" matches
		// "System.Collections.List", but "MyList" never matches "List"; names of equal length
		// match only when identical.
		if (name.Length > otherName.Length)
			return name.EndsWith("." + otherName, System.StringComparison.Ordinal);
		return otherName.EndsWith("." + name, System.StringComparison.Ordinal);
	}

	// the C# type keywords with the .NET types they stand for
	private static readonly Dictionary<string, string> DotNetNames = new Dictionary<string, string>
	{
		{"bool", "System.Boolean"}, {"byte", "System.Byte"}, {"sbyte", "System.SByte"}, {"char", "System.Char"},
		{"short", "System.Int16"}, {"ushort", "System.UInt16"}, {"int", "System.Int32"}, {"uint", "System.UInt32"},
		{"long", "System.Int64"}, {"ulong", "System.UInt64"}, {"float", "System.Single"}, {"double", "System.Double"},
		{"decimal", "System.Decimal"}, {"string", "System.String"}, {"object", "System.Object"}, {"nint", "System.IntPtr"},
		{"nuint", "System.UIntPtr"}
	};

	// the .NET types with the data type each holds
	private static readonly Dictionary<string, DataType> DataTypes = new Dictionary<string, DataType>
	{
		{"System.Boolean", DataType.Boolean}, {"System.Byte", DataType.Byte}, {"System.SByte", DataType.SByte},
		{"System.Char", DataType.Char}, {"System.Int16", DataType.Short}, {"System.UInt16", DataType.UnsignedShort},
		{"System.Int32", DataType.Int}, {"System.UInt32", DataType.UnsignedInt}, {"System.Int64", DataType.Long},
		{"System.UInt64", DataType.UnsignedLong}, {"System.Single", DataType.Float}, {"System.Double", DataType.Double},
		{"System.Decimal", DataType.Decimal}, {"System.String", DataType.String}, {"System.Object", DataType.Object},
		{"System.DateTime", DataType.Date}, {"System.IntPtr", DataType.IntPtr}, {"System.UIntPtr", DataType.UIntPtr}
	};

	// whether the data type is a number type
	public static bool IsNumericType(DataType type)
	{
		switch (type)
		{
			case DataType.Int:
			case DataType.UnsignedInt:
			case DataType.Long:
			case DataType.UnsignedLong:
			case DataType.Short:
			case DataType.UnsignedShort:
			case DataType.Double:
			case DataType.Float:
			case DataType.Byte:
			case DataType.SByte:
			case DataType.Decimal:
			case DataType.IntPtr:
			// IntPtr and UIntPtr count as numbers; Char, Boolean and Date do not.
			case DataType.UIntPtr:
				return true;
			default:
				return false;
		}
	}

	// the .NET type a C# type keyword stands for ("int" gives "System.Int32"), "" for any other name
	public static string GetDotNetName(string typeName)
	{
		string dotNetName;
		return DotNetNames.TryGetValue(typeName, out dotNetName) ? dotNetName : "";
	}

	// the C# type keyword for a .NET type ("System.Int32" gives "int"), the name itself for any other type
	public static string GetTypeKeyword(string dotNetName)
	{
		// each .NET name appears once in the table, so the keyword found is the only one.
		foreach (KeyValuePair<string, string> pair in DotNetNames)
			if (pair.Value == dotNetName)
				return pair.Key;
		return dotNetName;
	}

	// the VB type keywords with the .NET types they stand for
	private static readonly Dictionary<string, string> VBDotNetNames = new Dictionary<string, string>
	{
		{"Boolean", "System.Boolean"}, {"Byte", "System.Byte"}, {"SByte", "System.SByte"}, {"Char", "System.Char"},
		{"Short", "System.Int16"}, {"UShort", "System.UInt16"}, {"Integer", "System.Int32"}, {"UInteger", "System.UInt32"},
		{"Long", "System.Int64"}, {"ULong", "System.UInt64"}, {"Single", "System.Single"}, {"Double", "System.Double"},
		{"Decimal", "System.Decimal"}, {"String", "System.String"}, {"Object", "System.Object"}, {"Date", "System.DateTime"}
	};

	// the built-in type of a type name (C# or VB keyword, .NET name), a literal or a parameterless object creation
	// ("int", "42" and "new Int32()" give Int, "\"a\"" String, "new object()" Object); None for anything else
	public static DataType GetDataType(string text)
	{
		text = text.Trim();
		// "new Int32()" keeps "Int32"; "new List<int>()" keeps "List<int>", which gives None.
		if ((StringHelper.StartsWith(text, "new ") || StringHelper.StartsWith(text, "New ")) && StringHelper.EndsWith(text, "()"))
			text = text.Substring(4, text.Length - 6).Trim();

		string dotNetName = GetDotNetName(text);
		if (dotNetName.Length == 0 && !VBDotNetNames.TryGetValue(text, out dotNetName))
			dotNetName = StringHelper.StartsWith(text, "System.") ? text : "System." + text;
		DataType type = GetDataTypeFromDotNetName(dotNetName);
		if (type != DataType.None)
			return type;

		// a type name is matched before any literal check.
		if (StringHelper.IsStringLiteral(text))
			return DataType.String;
		if (StringHelper.IsCharLiteral(text))
			return DataType.Char;
		if (text == "true" || text == "false" || text == "True" || text == "False")
			return DataType.Boolean;
		if (NumericHelper.TryGetIntegerKind(text, out type))
			return type;
		// a real literal must start with a digit and have more than one character; an "f" suffix
		// gives Float, "m" Decimal, anything else Double, so "1.5d" and "1e3" give Double.
		if (text.Length > 1 && char.IsDigit(text[0]) && double.TryParse(text.TrimEnd('f', 'F', 'd', 'D', 'm', 'M'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))
		{
			char suffix = char.ToLowerInvariant(text[text.Length - 1]);
			return suffix == 'f' ? DataType.Float : suffix == 'm' ? DataType.Decimal : DataType.Double;
		}
		return DataType.None;
	}

	// the data type of a .NET type name ("System.Int32" gives Int), None for any other type
	public static DataType GetDataTypeFromDotNetName(string dotNetTypeName)
	{
		DataType type;
		return DataTypes.TryGetValue(dotNetTypeName, out type) ? type : DataType.None;
	}

	// whether a type name is a nullable value type ("int?", "Nullable<int>", "System.Nullable<int>")
	public static bool IsNullableType(string typeName)
	{
		typeName = typeName.Trim();
		// only the written form is checked; the VB "Nullable(Of" form gives false here.
		return StringHelper.EndsWith(typeName, '?') || StringHelper.StartsWith(typeName, "Nullable<") || StringHelper.StartsWith(typeName, "System.Nullable<");
	}

	// whether a type (name and type arguments) is a nullable char: "char?", "Nullable<char>", "Nullable(Of Char)"
	public static bool IsNullableChar(string typeName, string typeArguments)
	{
		string underlying = NullableUnderlyingType(typeName, typeArguments);
		return underlying.Length > 0 && GetDataType(underlying) == DataType.Char;
	}

	// whether a type (name and type arguments) is an integral type or a nullable one ("int", "long?", "Nullable<byte>")
	public static bool IsIntegralType(string typeName, string typeArguments)
	{
		string underlying = NullableUnderlyingType(typeName, typeArguments);
		// a name that is not nullable is checked as itself.
		switch (GetDataType(underlying.Length > 0 ? underlying : typeName))
		{
			case DataType.Int:
			case DataType.UnsignedInt:
			case DataType.Long:
			case DataType.UnsignedLong:
			case DataType.Short:
			case DataType.UnsignedShort:
			case DataType.Byte:
			case DataType.SByte:
				return true;
			default:
				return false;
		}
	}

	// the type a nullable type holds ("int?" and "Nullable<int>" give "int"), "" for a type that is not nullable
	private static string NullableUnderlyingType(string typeName, string typeArguments)
	{
		typeName = typeName.Trim();
		if (StringHelper.EndsWith(typeName, '?'))
			return typeName.TrimEnd('?').Trim();
		return typeName == "Nullable" || typeName == "System.Nullable" ? GenericArguments.GetListContents(typeArguments) : "";
	}

	// notes an operator next to a nullable instance (line from start to end) that VB takes otherwise: a relational
	// comparison needs Option Strict Off, a bitwise operator is not supported on nullable types
	public static void NoteNullableOperator(string line, int start, int end)
	{
		// the operator after end and the one before start are both checked.
		foreach (string op in new[] { OperatorAt(line, end, 1), OperatorAt(line, start - 1, -1) })
		{
			if (op == "<" || op == ">" || op == "<=" || op == ">=")
				Notes.Add(ControlFlags.ComparisonInvolvingNullableTypeInstances);
			else if (op == "&" || op == "|" || op == "^")
				Notes.Add(ControlFlags.BitwiseOperatorsAppliedToNullableTypes);
		}
	}

	// the operator characters next to a position, read forward (step 1) or backward (step -1), spaces skipped
	private static string OperatorAt(string line, int index, int step)
	{
		while (index >= 0 && index < line.Length && line[index] == ' ')
			index += step;
		int first = index;
		// "!" is taken in, so "!=" is read whole and matches neither list; at either end of the
		// line the result is "".
		while (index >= 0 && index < line.Length && "<>=&|^!".IndexOf(line[index]) > -1)
			index += step;
		return step > 0 ? line.Substring(first, index - first) : line.Substring(index + 1, first - index);
	}

	// whether an expression is plainly a char: a char literal (C# 'x' or VB "x"c) or a ChrW call
	public static bool IsCharExpression(string expression)
	{
		expression = expression.Trim();
		// "ChrW(" has its parenthesis at 4, and that bracket must close at the last character, so
		// "ChrW(65) & x" does not count.
		return StringHelper.IsCharLiteral(expression) || (StringHelper.StartsWith(expression, "ChrW(") && BracketHelper.FindClosingBracket(expression, 4) == expression.Length - 1);
	}

	// whether an expression is plainly a string: a string literal (verbatim and interpolated ones too), a ToString call,
	// or a concatenation starting or ending with one
	public static bool IsStringExpression(string expression)
	{
		expression = expression.Trim();
		if (StringHelper.IsStringLiteral(expression) || StringHelper.EndsWith(expression, ".ToString()"))
		{
			return true;
		}

		// only the first and last operands are checked, so a string literal in the middle alone
		// does not count.
		string[] operands = { ExpressionHelper.GetPrecedingExpression(expression, expression.Length, ExpressionOptions.UnaryOps).Trim(), ExpressionHelper.GetFollowingExpression(expression, -1, ExpressionOptions.UnaryOps).Trim() };
		foreach (string operand in operands)
		{
			// an operand as long as the whole expression is that expression itself, which the
			// check above already rejected.
			if (operand.Length > 0 && operand.Length < expression.Length && (StringHelper.IsStringLiteral(operand) || StringHelper.EndsWith(operand, ".ToString()")))
			{
				return true;
			}
		}

		return false;
	}
}
