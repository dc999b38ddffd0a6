using System;
using System.Collections.Generic;

// Statement and expression text of a line being converted (C# source, part way to VB): the expression left or right of
// an operator, type names split into name, type arguments and suffix, the next or previous code line, the kind of block
// a line opens, and statements put in before or after the line.
internal static class ExpressionHelper
{
	private enum TokenKind
	{
		Word,
		Number,
		Literal,
		Operator,
		// '.', '?.', '::' and the '?' of '?['
		Dot,
		Open,
		Close,
		// a generic type argument list "<...>" standing just after a name
		TypeArguments,
		// ',' ';'
		Separator
	}

	private sealed class Token
	{
		public TokenKind Kind;
		public int Start;
		public int End;
		public string Text;
		// the matching bracket token of an Open or Close token, -1 if unmatched
		public int Match = -1;
	}

	// the scan of a whole operand, whatever the operator next to it
	private const int OperandOnly = int.MaxValue;

	/// <summary>
	/// Matched in list order, first match wins, so the longer spellings come first: "&gt;&gt;&gt;="
	/// before "&gt;&gt;&gt;" and "&gt;&gt;", "??=" before "??". Single-character operators are
	/// matched in Tokenize.
	/// </summary>
	private static readonly string[] Operators = { ">>>=", ">>>", "<<=", ">>=", "<<", ">>", "??=", "??", "=>", "==", "!=", "<>", "<=", ">=", "&&", "||", "++", "--", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "\\=", "->" };

	// keywords that start an operand and belong to it
	private static readonly HashSet<string> PrefixKeywords = new HashSet<string>(StringComparer.Ordinal) { "new", "New", "await", "Await", "Not", "AddressOf", "TypeOf", "stackalloc" };

	// names that stand before '(' without making a method call
	private static readonly HashSet<string> NonMethodNames = new HashSet<string>(StringComparer.Ordinal) { "new", "New", "typeof", "sizeof", "default", "nameof", "checked", "unchecked", "stackalloc", "If", "CType", "DirectCast", "TryCast", "GetType", "NameOf", "throw", "Throw" };

	// generic collections whose items are read by index, with the namespaces they are written with
	private static readonly HashSet<string> IndexedCollections = new HashSet<string>(StringComparer.Ordinal) { "List", "IList", "IReadOnlyList", "Collection", "ObservableCollection", "ReadOnlyCollection", "ReadOnlyObservableCollection", "ImmutableList", "ImmutableArray" };
	/// <summary>
	/// The "" entry matches a bare name. A qualified name counts only with one of these namespaces.
	/// </summary>
	private static readonly string[] CollectionNamespaces = { "", "System.Collections.Generic.", "System.Collections.ObjectModel.", "System.Collections.Immutable." };

	// whether c is an operator character that joins a following '=' into one operator (+=, ==, <=, !=, ...)
	public static bool IsCompoundOperatorChar(char c)
	{
		// '\\' is here for VB's "\=".
		return "+-*/%&|^<>!=?\\".IndexOf(c) > -1;
	}

	// whether typeName is a generic collection read by index (List, IList, Collection, ...), its items being its type argument
	public static bool IsIndexedCollection(string typeName)
	{
		foreach (string prefix in CollectionNamespaces)
		{
			// The match is ordinal and exact, so a name still carrying type arguments
			// ("List<int>") never counts.
			if (typeName.StartsWith(prefix, StringComparison.Ordinal) && IndexedCollections.Contains(typeName.Substring(prefix.Length)))
			{
				return true;
			}
		}

		return false;
	}

	// whether a delegate constructor argument is a value rather than a method name (so it takes no AddressOf):
	// a literal, Nothing/Me/True/False, a call or index result, a lambda or an AddressOf expression
	public static bool IsValueArgument(string argument)
	{
		switch (argument)
		{
			case "Nothing":
			case "null":
			case "Me":
			case "this":
			case "True":
			case "False":
			case "true":
			case "false":
				return true;
		}

		if (StringHelper.IsNumber(argument) || StringHelper.IsStringLiteral(argument) || StringHelper.IsCharLiteral(argument))
		{
			return true;
		}

		// Anything holding '(' or '[' counts as a value, so "Foo(1)" and "a[0]" do.
		return StringHelper.Contains(argument, '(') || StringHelper.Contains(argument, '[') || StringHelper.Contains(argument, "=>") || StringHelper.StartsWithAt(argument, 0, "AddressOf", false, true);
	}

	// the position of the '{' of the initializer that follows the "New" at keywordIndex and its type (New Foo(1) {,
	// New List(Of Integer) From {, New With {, New {), or -1 where something else follows the type
	public static int FindInitializerBrace(string line, int keywordIndex)
	{
		List<Token> tokens = Tokenize(line);
		int i = FirstTokenFrom(tokens, keywordIndex);

		// The token at keywordIndex must be one of PrefixKeywords.
		if (i == -1 || tokens[i].Kind != TokenKind.Word || !PrefixKeywords.Contains(tokens[i].Text))
		{
			return -1;
		}

		// Name parts, dots, type arguments, argument lists and a lone '?' are passed over. Words
		// such as From and With are names here too, so "New List(Of Integer) From {" finds its
		// brace.
		for (i++; i < tokens.Count; i++)
		{
			Token token = tokens[i];
			switch (token.Kind)
			{
				case TokenKind.Word:
				case TokenKind.Dot:
				case TokenKind.TypeArguments:
					break;
				case TokenKind.Open:
					if (token.Text == "{")
					{
						return token.Start;
					}

					if (token.Match == -1)
					{
						return -1;
					}

					// The loop's i++ then moves past the closing bracket.
					i = token.Match;
					break;
				case TokenKind.Operator:
					if (token.Text != "?")
					{
						return -1;
					}

					break;
				default:
					return -1;
			}
		}

		return -1;
	}

	// the start of the condition before the '?' at position: the whole expression binding tighter than "?:" if
	// wholeExpression, else one operand; position itself if none stands there
	public static void FindExpressionStart(string line, int position, bool wholeExpression, out int start)
	{
		string expression = GetPrecedingExpression(line, position, wholeExpression ? ExpressionOptions.None : ExpressionOptions.UnaryOps);
		// The preceding expression ends at position, so subtracting its length gives its first
		// character.
		start = position - expression.Length;
	}

	// the ':' that closes the conditional operator whose '?' is at position (nested "?:" and brackets skipped), or -1
	public static int FindColon(string line, int position)
	{
		List<Token> tokens = Tokenize(line);
		// pending counts the nested '?'. In "a ? b ? c : d : e", the first ':' closes the inner
		// '?' and the second ':' is returned.
		int pending = 0;

		for (int i = FirstTokenFrom(tokens, position + 1); i > -1 && i < tokens.Count; i++)
		{
			Token token = tokens[i];
			if (token.Kind == TokenKind.Open && token.Match > -1)
			{
				i = token.Match;
			}
			else if (token.Kind == TokenKind.Close || token.Kind == TokenKind.Separator)
			{
				// A closing bracket, ',' or ';' ends the conditional before its ':' is found.
				return -1;
			}
			else if (token.Kind == TokenKind.Operator && token.Text == "?")
			{
				pending++;
			}
			else if (token.Kind == TokenKind.Operator && token.Text == ":")
			{
				if (pending == 0)
				{
					return token.Start;
				}

				pending--;
			}
		}

		return -1;
	}

	// the last character of the expression after the ':' at colon (the false part of a conditional operator)
	public static void FindExpressionEnd(string line, int colon, out int end)
	{
		// Example: in "a ? b : c" the colon is at 6 and the following text " c" has length 2, so
		// end is 8, the 'c'.
		end = colon + GetFollowingExpression(line, colon, ExpressionOptions.None).Length;
	}

	// whether a result of a conditional operator can only stand as a statement (a throw expression)
	public static bool RequiresStatement(string expression)
	{
		return StringHelper.StartsWithAt(expression.TrimStart(), 0, "throw", false, true) || StringHelper.StartsWithAt(expression.TrimStart(), 0, "Throw", false, true);
	}

	// splits a conditional expression "condition ? first : second" into its two results (trimmed) and their positions
	public static bool SplitConditional(string value, out int firstStart, out string firstPart, out int secondStart, out string secondPart)
	{
		firstStart = -1;
		firstPart = "";
		secondStart = -1;
		secondPart = "";
		List<Token> tokens = Tokenize(value);
		int question = -1;
		int pending = 0;

		// Only top-level '?' and ':' split: bracket groups are skipped whole.
		for (int i = 0; i < tokens.Count; i++)
		{
			Token token = tokens[i];
			if (token.Kind == TokenKind.Open && token.Match > -1)
			{
				i = token.Match;
			}
			else if (token.Kind == TokenKind.Operator && token.Text == "?")
			{
				if (question == -1)
				{
					question = token.Start;
				}
				else
				{
					// A later '?' nests inside the first result: "a ? b ? c : d : e" gives "b ? c
					// : d" and "e".
					pending++;
				}
			}
			else if (token.Kind == TokenKind.Operator && token.Text == ":" && question > -1)
			{
				if (pending > 0)
				{
					pending--;
					continue;
				}

				firstPart = TrimmedPart(value, question + 1, token.Start, out firstStart);
				secondPart = TrimmedPart(value, token.End, value.Length, out secondStart);
				// False where either result is empty.
				return firstPart.Length > 0 && secondPart.Length > 0;
			}
		}

		return false;
	}

	// whether the expression between start and end stands alone inside a pair of parentheses ("(x)", not a call "f(x)")
	public static bool IsWrappedInParentheses(string line, int start, int end)
	{
		// The '(' just before start and the ')' at end must close each other.
		if (start < 1 || end >= line.Length || line[start - 1] != '(' || line[end] != ')' || BracketHelper.FindClosingBracket(line, start - 1) != end)
		{
			return false;
		}

		char before = StringHelper.PreviousChar(line, start - 2);
		// An identifier character, ')', ']' or '>' before the '(' makes it a call or index:
		// "f(x)", "a[0](x)", "M<T>(x)".
		return !(IdentifierHelper.IsIdentifierChar(before) || before == ')' || before == ']' || before == '>');
	}

	// the position of the '(' opening the arguments of the call named name at start, past its type arguments ("<int>"
	// or "(Of Integer)"), which go to typeArguments; -1 where no argument list follows
	public static int Open_Parenthesis_Index(string text, int start, string name, out string typeArguments)
	{
		typeArguments = "";
		// Spaces may stand between the name, its type arguments and the '('. An unclosed type
		// argument list gives -1.
		int position = start + name.Length;

		while (position < text.Length && char.IsWhiteSpace(text[position]))
		{
			position++;
		}

		if (position < text.Length && text[position] == '<')
		{
			int close = BracketHelper.FindClosingAngleBracket(text, position);
			if (close == -1)
			{
				return -1;
			}

			typeArguments = text.Substring(position, close + 1 - position);
			position = close + 1;
		}
		else if (StringHelper.StartsWithAt(text, position, "(Of ", false, true))
		{
			int close = BracketHelper.FindClosingBracket(text, position);
			if (close == -1)
			{
				return -1;
			}

			typeArguments = text.Substring(position, close + 1 - position);
			position = close + 1;
		}

		while (position < text.Length && char.IsWhiteSpace(text[position]))
		{
			position++;
		}

		return position < text.Length && text[position] == '(' ? position : -1;
	}

	// splits a type name into the name and the rest from its type argument list ("EventHandler<T>": "EventHandler", "<T>")
	public static void SplitTypeArguments(string typeText, out string name, out string typeArguments)
	{
		typeText = typeText.Trim();
		// The earlier of '<' and "(Of " is taken.
		int open = TypeArgumentsStart(typeText);

		if (open == -1)
		{
			name = typeText;
			typeArguments = "";
			return;
		}

		name = typeText.Substring(0, open).TrimEnd();
		// Everything from the list on is kept: "List<int>[]" gives "<int>[]". SplitTypeName splits
		// off the suffix instead.
		typeArguments = typeText.Substring(open).Trim();
	}

	// splits "Type.Member(arguments)" into the qualifier, the last name and the argument list (without its parentheses
	// unless keepParentheses; a trailing index "[...]" counts as arguments if allowIndex): "Math.Abs(x)" gives "Math",
	// "Abs", "x"; a plain name "x" gives "x", "", "". False where the expression has another form
	public static bool GetTypeDotMemberSeparateParenthesisSplit(string expression, out string type, out string member, out string arguments, bool allowIndex, bool keepParentheses)
	{
		type = "";
		member = "";
		arguments = "";
		expression = expression.Trim();
		int nameEnd = expression.Length;

		if (StringHelper.EndsWith(expression, ')') || (allowIndex && StringHelper.EndsWith(expression, ']')))
		{
			int open = BracketHelper.FindOpeningBracket(expression, expression.Length - 1);
			// A bracket at 0, or an unmatched one, has no name before it ("(x)"), so the split
			// fails.
			if (open < 1)
			{
				return false;
			}

			arguments = keepParentheses ? expression.Substring(open) : expression.Substring(open + 1, expression.Length - open - 2).Trim();
			nameEnd = open;
		}

		string name = expression.Substring(0, nameEnd).TrimEnd();
		if (!IdentifierHelper.IsQualifiedName(name))
		{
			return false;
		}

		int dot = name.LastIndexOf('.');
		if (dot == -1)
		{
			type = name;
		}
		else
		{
			type = name.Substring(0, dot);
			member = name.Substring(dot + 1);
		}

		return true;
	}

	// whether type.member gives a number: a member of a number type or of Math ("int.MaxValue", "Math.Abs"), or the
	// length or count of anything
	public static bool IsNumericMember(string type, string member)
	{
		// Length, LongLength and Count count whatever the type.
		if (member == "Length" || member == "LongLength" || member == "Count")
		{
			return true;
		}

		if (type == "Math" || type == "System.Math")
		{
			// Every named member of Math counts.
			return member.Length > 0;
		}

		string dotNetName = TypeNameHelper.GetDotNetName(type);
		if (dotNetName.Length == 0)
		{
			// An unknown name is tried under System: "Int32" is looked up as "System.Int32".
			dotNetName = type.StartsWith("System.", StringComparison.Ordinal) ? type : "System." + type;
		}

		// Parse and TryParse never count, even on a number type.
		return member.Length > 0 && member != "Parse" && member != "TryParse" && TypeNameHelper.IsNumericType(TypeNameHelper.GetDataTypeFromDotNetName(dotNetName));
	}

	// the type's own name, without its type argument list and its namespace or alias qualifier (the key the type
	// tables file a type under): "List<int>", "List(Of Integer)" and "System.Collections.Generic.List<int>" give "List"
	public static string StripTypeArguments(string typeText)
	{
		string name, typeArguments;
		SplitTypeArguments(RemoveAliasQualifier(typeText), out name, out typeArguments);
		// Example: "global::System.String" gives "String".
		return name.Substring(name.LastIndexOf('.') + 1);
	}

	// splits a type name into the name, its type argument list ("<int>" or "(Of Integer)", with a nested type after it:
	// "<int>.Enumerator") and the suffix after them (array brackets, '?', '*'): "List<int>[]" gives "List", "<int>", "[]"
	public static void SplitTypeName(string typeText, out string name, out string typeArguments, out string suffix)
	{
		typeText = typeText.Trim();
		typeArguments = "";
		int open = TypeArgumentsStart(typeText);
		int rest;

		if (open > -1)
		{
			name = typeText.Substring(0, open).TrimEnd();
			// A '<' is closed by '>', and "(Of " by ')'. An unclosed list takes the rest of the
			// text.
			int close = typeText[open] == '<' ? BracketHelper.FindClosingAngleBracket(typeText, open) : BracketHelper.FindClosingBracket(typeText, open);
			if (close == -1)
			{
				close = typeText.Length - 1;
			}

			rest = close + 1;
			// Nested type names after the list stay with it, each with its own type arguments. An
			// unclosed one stops the walk.
			while (rest + 1 < typeText.Length && typeText[rest] == '.' && IdentifierHelper.IsIdentifierStart(typeText[rest + 1]))
			{
				string nested = IdentifierHelper.GetIdentifierAt(typeText, rest + 1);
				rest += 1 + nested.Length;
				if (rest < typeText.Length && (typeText[rest] == '<' || StringHelper.StartsWithAt(typeText, rest, "(Of ", false, true)))
				{
					int nestedClose = typeText[rest] == '<' ? BracketHelper.FindClosingAngleBracket(typeText, rest) : BracketHelper.FindClosingBracket(typeText, rest);
					if (nestedClose == -1)
					{
						break;
					}

					rest = nestedClose + 1;
				}
			}

			typeArguments = typeText.Substring(open, rest - open);
		}
		else
		{
			rest = 0;
			// With no list, the name runs over identifier characters, '.', '@' and ':':
			// "global::System.Int32?" gives "global::System.Int32" and "?".
			while (rest < typeText.Length && (IdentifierHelper.IsIdentifierChar(typeText[rest]) || typeText[rest] == '.' || typeText[rest] == '@' || typeText[rest] == ':'))
			{
				rest++;
			}

			name = typeText.Substring(0, rest);
		}

		suffix = typeText.Substring(rest).Trim();
	}

	// the name without its alias qualifier: "global::System.String" and "Global.System.String" give "System.String",
	// "Alias::Name" gives "Name"
	public static string RemoveAliasQualifier(string name)
	{
		// The text after the last "::" is kept. "Global." is matched case-sensitively.
		int alias = name.LastIndexOf("::", StringComparison.Ordinal);

		if (alias > -1)
		{
			return name.Substring(alias + 2);
		}

		if (name.StartsWith("Global.", StringComparison.Ordinal))
		{
			return name.Substring("Global.".Length);
		}

		return name;
	}

	// whether expression is one method call: a name (or member chain) with argument lists, not new, typeof, If, a cast ...
	public static bool IsMethodCall(string expression)
	{
		expression = expression.Trim();
		if (!StringHelper.EndsWith(expression, ')'))
		{
			return false;
		}

		int open = BracketHelper.FindOpeningBracket(expression, expression.Length - 1);
		// Operators, keyword operands and parts standing apart rule out a single call: "a + f(x)"
		// and "new Foo(x)" are not calls.
		if (open < 1 || NeedsParentheses(expression))
		{
			return false;
		}

		List<Token> tokens = Tokenize(expression.Substring(0, open));
		if (tokens.Count == 0)
		{
			return false;
		}

		Token last = tokens[tokens.Count - 1];
		// Type arguments before the '(' are passed over ("M<T>(x)"). A closing bracket there makes
		// a call on a result ("f(a)(b)", "a[0](x)").
		if (last.Kind == TokenKind.TypeArguments && tokens.Count > 1)
		{
			last = tokens[tokens.Count - 2];
		}

		return (last.Kind == TokenKind.Word && !NonMethodNames.Contains(last.Text)) || last.Kind == TokenKind.Close;
	}

	// the index of the first line at or after index that is not blank, or -1
	public static int GetNextNonEmptyLine(IList<string> lines, int index)
	{
		// A negative index starts at 0.
		for (int i = Math.Max(index, 0); i < lines.Count; i++)
		{
			if (lines[i].Trim().Length > 0)
			{
				return i;
			}
		}

		return -1;
	}

	// the index of the first line at or after index that holds code: not blank, not a line the pass marked "ignore",
	// and with skipComments not a comment line; -1 if none
	public static int FindNextCodeLine(IList<string> lines, int index, bool skipComments = false)
	{
		for (int i = Math.Max(index, 0); i < lines.Count; i++)
		{
			if (IsCodeLine(lines[i], skipComments))
			{
				return i;
			}
		}

		return -1;
	}

	// the index of the last line at or before index that is not blank and not marked "ignore", or -1
	public static int FindPreviousCodeLine(IList<string> lines, int index)
	{
		// An index past the end starts at the last line.
		for (int i = Math.Min(index, lines.Count - 1); i >= 0; i--)
		{
			if (IsCodeLine(lines[i], false))
			{
				return i;
			}
		}

		return -1;
	}

	// the extent of the object creation whose "New" is at newPosition and whose arguments open at openParen: from the
	// "New" (startPos) to the last character of its arguments or of the initializer after them (endPos); false where the
	// arguments do not close or the new object is used at once (New Foo().Bar)
	public static bool FindObjectCreationExtent(ref string line, ref int newPosition, ref int openParen, out int startPos, out int endPos)
	{
		startPos = newPosition;
		endPos = BracketHelper.FindClosingBracket(line, openParen);

		if (endPos == -1)
		{
			return false;
		}

		int brace = FindInitializerBrace(line, newPosition);
		// An initializer after the arguments moves the end to its '}'. If the brace does not
		// close, the end stays at ')'.
		if (brace > endPos)
		{
			int closeBrace = BracketHelper.FindClosingBracket(line, brace);
			if (closeBrace > -1)
			{
				endPos = closeBrace;
			}
		}

		char next = StringHelper.NextChar(line, endPos + 1);
		return next != '.' && next != '[' && next != '(';
	}

	// the comparison or assignment operator standing just before start (skipping spaces), or ""
	public static string GetPrecedingOperator(string line, int start)
	{
		List<Token> tokens = Tokenize(line);
		int i = LastTokenBefore(tokens, start);

		if (i == -1 || tokens[i].Kind != TokenKind.Operator || !IsComparisonOrAssignment(tokens[i].Text))
		{
			return "";
		}

		return tokens[i].Text;
	}

	// the assignment or comparison operator standing just after end (skipping spaces), or ""; isCompound tells a
	// compound assignment (+=, -=, ...)
	public static string GetFollowingOperator(string line, int end, out bool isCompound)
	{
		isCompound = false;
		List<Token> tokens = Tokenize(line);
		int i = FirstTokenFrom(tokens, end);

		if (i == -1 || tokens[i].Kind != TokenKind.Operator || !IsComparisonOrAssignment(tokens[i].Text))
		{
			return "";
		}

		string op = tokens[i].Text;
		// Compound means an assignment operator of more than one character: "+=" is, while "="
		// (one character), "==" and "<=" (not assignments) are not.
		isCompound = op.Length > 1 && op[op.Length - 1] == '=' && Precedence(op) == 1;
		return op;
	}

	// the expression ending just before the operator at index: it takes in what binds tighter than that operator (all
	// of "a + b" before "??", only "b" before '/' in "a + b / c"); with UnaryOps, or where no operator stands at index,
	// one operand with its unary operators. The text runs from the expression's first character to index.
	public static string GetPrecedingExpression(string text, int index, ExpressionOptions options)
	{
		// An index of 0 or past the end gives "".
		if (index <= 0 || index > text.Length)
		{
			return "";
		}

		List<Token> tokens = Tokenize(text);
		int operatorPrecedence = OperandOnly;
		bool rightAssociative = false;
		int at = FirstTokenFrom(tokens, index);

		// an operator that is not binary ("++") stands after one operand
		if (options == ExpressionOptions.None && at > -1 && tokens[at].Start == index && BinaryPrecedence(tokens[at]) > 0)
		{
			operatorPrecedence = BinaryPrecedence(tokens[at]);
			// Assignment, "?:" and "??" group to the right. Before the second "??" of "a ?? b ??
			// c" only "b " is taken.
			rightAssociative = operatorPrecedence <= 3;
		}

		int i = LastTokenBefore(tokens, index);
		int start = -1;

		while (i > -1)
		{
			int operandStart = ReadOperandBackward(tokens, i);
			if (operandStart == -1)
			{
				break;
			}

			start = tokens[operandStart].Start;
			i = operandStart - 1;

			if (i == -1)
			{
				break;
			}

			int precedence = BinaryPrecedence(tokens[i]);
			// Stops at an operator binding looser, or equally where the grouping is to the right.
			// Before the second '-' of "a - b - c" the result is "a - b ", the space before index
			// included.
			if (precedence == 0 || operatorPrecedence == OperandOnly || precedence < operatorPrecedence || (precedence == operatorPrecedence && rightAssociative))
			{
				break;
			}

			// A ':' continues the expression only as the ':' of a conditional whose '?' stands
			// before it at the same bracket level.
			if (tokens[i].Text == ":" && !HasQuestionBefore(tokens, i))
			{
				break;
			}

			i--;
		}

		return start == -1 ? "" : text.Substring(start, index - start);
	}

	// the expression starting just after the operator that ends at index: it takes in what binds tighter than that
	// operator (all of "b + c" after '=', only "b" after '*' in "a * b + c"); with UnaryOps, or where no operator ends at
	// index, one operand with its unary operators. The text runs from index + 1 (spaces included) to the expression's end.
	public static string GetFollowingExpression(string text, int index, ExpressionOptions options)
	{
		if (index + 1 >= text.Length)
		{
			return "";
		}

		List<Token> tokens = Tokenize(text);
		int operatorPrecedence = OperandOnly;
		bool rightAssociative = false;
		bool afterArrow = false;

		if (options == ExpressionOptions.None && index >= 0)
		{
			foreach (Token token in tokens)
			{
				// The operator token holding index, which is the operator's last character.
				if (token.Start <= index && index < token.End)
				{
					operatorPrecedence = BinaryPrecedence(token);
					if (operatorPrecedence == 0)
					{
						operatorPrecedence = OperandOnly;
					}

					rightAssociative = operatorPrecedence <= 3;
					afterArrow = token.Text == "=>";
					break;
				}
			}
		}

		int i = FirstTokenFrom(tokens, index + 1);
		int end = -1;
		int questions = 0;
		bool first = true;

		while (i > -1 && i < tokens.Count)
		{
			// A leading throw is taken in as part of the operand: "x ?? throw e".
			if (first && tokens[i].Kind == TokenKind.Word && (tokens[i].Text == "throw" || tokens[i].Text == "Throw"))
			{
				i++;
			}

			first = false;
			int operandEnd = ReadOperandForward(tokens, i);
			if (operandEnd == -1)
			{
				break;
			}

			end = tokens[operandEnd].End;
			i = operandEnd + 1;

			if (i >= tokens.Count)
			{
				break;
			}

			int precedence = BinaryPrecedence(tokens[i]);
			// a lambda's body stops before an assignment: the assignment makes the body a statement
			if (precedence == 0 || operatorPrecedence == OperandOnly || precedence < operatorPrecedence || (precedence == operatorPrecedence && (!rightAssociative || afterArrow && tokens[i].Text != "=>")))
			{
				break;
			}

			// A ':' ends the expression unless it closes a '?' taken in before it.
			if (tokens[i].Text == "?")
			{
				questions++;
			}
			else if (tokens[i].Text == ":")
			{
				if (questions == 0)
				{
					break;
				}

				questions--;
			}

			i++;
		}

		// From index + 1 through the last character of the expression.
		return end == -1 ? "" : text.Substring(index + 1, end - index - 1);
	}

	// expression without the parentheses that enclose all of it: "((a + b))" gives "a + b"
	public static string RemoveOuterParentheses(string expression)
	{
		expression = expression.Trim();

		// "(a) + (b)" is kept whole, as its first '(' closes before the end.
		while (expression.Length > 1 && expression[0] == '(' && BracketHelper.FindClosingBracket(expression, 0) == expression.Length - 1)
		{
			expression = expression.Substring(1, expression.Length - 2).Trim();
		}

		return expression;
	}

	// whether expression needs parentheses to be used as an operand: it holds an operator, a keyword operand (new,
	// await), a cast or a lambda outside brackets, or parts standing apart
	public static bool NeedsParentheses(string expression)
	{
		List<Token> tokens = Tokenize(expression.Trim());

		for (int i = 0; i < tokens.Count; i++)
		{
			Token token = tokens[i];
			// Tokens apart with a space, other than before a dot, make separate parts: "f (x)"
			// needs parentheses. The spacing inside brackets is skipped.
			if (i > 0 && token.Start > tokens[i - 1].End && token.Kind != TokenKind.Dot)
			{
				return true;
			}

			switch (token.Kind)
			{
				case TokenKind.Operator:
					// A '!' (null-forgiving) or a postfix ++ or -- after the first token is
					// allowed. Any other operator, or a leading one, is not.
					if (!(token.Text == "!" && i > 0) && !((token.Text == "++" || token.Text == "--") && i > 0))
					{
						return true;
					}

					break;
				case TokenKind.Separator:
					return true;
				case TokenKind.Word:
					if (PrefixKeywords.Contains(token.Text) || WordPrecedence(token.Text) > 0)
					{
						return true;
					}

					// A word right after a bracket group makes a cast: "(int)x".
					if (i > 0 && tokens[i - 1].Kind == TokenKind.Close)
					{
						return true;
					}

					break;
				case TokenKind.Open:
					if (token.Match > -1)
					{
						i = token.Match;
					}

					break;
			}
		}

		return false;
	}

	// a C# type suffix written as in VB: array brackets "[]" and "[,]" become "()" and "(,)"
	public static string Convert_Suffix(string suffix)
	{
		// Every bracket is replaced, so an index "[0]" becomes "(0)" too.
		return suffix.Replace('[', '(').Replace(']', ')');
	}

	// the kind of block the line opens, which tells where a statement drawn out of it can go: before an If or ElseIf
	// line, a Select Case, a loop whose condition is tested at each pass, another block header, or a plain statement
	public static StatementPosition Find_Statement_Position(string line)
	{
		string trimmed = line.TrimStart();

		// The keyword sets are tried in order, so "else if" is taken as an If before "else", and
		// "Do While" as a loop before "Do".
		if (StartsWithKeyword(trimmed, "If", "ElseIf", "if", "else if"))
		{
			return StatementPosition.IfBlock;
		}

		if (StartsWithKeyword(trimmed, "Select Case", "switch"))
		{
			return StatementPosition.SwitchBlock;
		}

		if (StartsWithKeyword(trimmed, "Do While", "Do Until", "Loop While", "Loop Until", "While", "while"))
		{
			return StatementPosition.DoWhileBlock;
		}

		if (StartsWithKeyword(trimmed, "For", "for", "foreach", "Using", "using", "SyncLock", "lock", "With", "Case", "case", "Catch", "catch", "Else", "else", "Do", "do"))
		{
			return StatementPosition.OtherBlock;
		}

		return StatementPosition.None;
	}

	// puts the C# statement into the source lines, to be converted in its turn: after the current line (after), or
	// before it, the current line then going after the statement to be converted again (line becomes "ignore");
	// after a block header (position not None) the statement opens the block's body
	public static void InsertSourceStatement(ref string line, StatementPosition position, List<string> lines, int lineIndex, string statement, ref bool handled, bool after)
	{
		string indent = StringHelper.GetIndent(line);

		if (after)
		{
			int insertAt = lineIndex + 1;
			if (position != StatementPosition.None)
			{
				// After a header whose next code line is a lone "{", the statement goes after that
				// brace, as the first line of the body.
				int next = FindNextCodeLine(lines, lineIndex + 1, true);
				if (next > -1 && lines[next].Trim() == "{")
				{
					insertAt = next + 1;
				}
			}

			lines.Insert(insertAt, indent + statement);
		}
		else
		{
			lines.Insert(lineIndex + 1, indent + statement);
			lines.Insert(lineIndex + 2, line);
			// The current line's copy is converted in its turn. The original, now "ignore", is
			// skipped by the code-line searches.
			line = "ignore";
		}

		handled = true;
	}

	// puts a converted statement (an out variable's Dim, an extracted assignment) before the statement of the line being
	// converted: among the statements the pass writes between the line's notes and the line, in the order put; without
	// a pass, into the line itself ahead of it (inserted: the line's text moved on); before an ElseIf, into the output
	// ahead of the If line that opens the block
	public static void InsertConvertedStatement(ref string line, StatementPosition position, System.Text.StringBuilder output, string declaration, List<string> lines, int lineIndex, out bool inserted, MainPass converter, string statement, DirectiveState directiveState)
	{
		string indent = StringHelper.GetIndent(line);
		inserted = false;
		// A statement cannot stand between an If and its ElseIf, so it goes above the last If line
		// at the same indent in the output. If there is none, it is handled as any other
		// statement.
		if (position == StatementPosition.IfBlock && StartsWithKeyword(line.TrimStart(), "ElseIf", "else if"))
		{
			string text = output.ToString();
			int ifLine = text.LastIndexOf("\n" + indent + "If ", StringComparison.Ordinal);
			if (ifLine > -1)
			{
				// +1 puts it just after the '\n'.
				output.Insert(ifLine + 1, indent + declaration + "\r\n");
				return;
			}
		}

		if (converter != null)
		{
			converter.StatementsBeforeLine.Add(indent + declaration.Trim());
			return;
		}

		line = indent + declaration.Trim() + "\r\n" + line;
		inserted = true;
	}

	// expression without enclosing parentheses and a leading sign: "(-5)" gives "5"
	public static string StripParenthesesAndSign(string expression)
	{
		string stripped = RemoveOuterParentheses(expression);

		if (stripped.Length > 0 && (stripped[0] == '-' || stripped[0] == '+'))
		{
			// One sign only is removed: "(-(-5))" gives "-5".
			stripped = RemoveOuterParentheses(stripped.Substring(1));
		}

		return stripped;
	}

	private static bool IsCodeLine(string line, bool skipComments)
	{
		string trimmed = line.Trim();

		if (trimmed.Length == 0 || trimmed == "ignore")
		{
			return false;
		}

		return !(skipComments && (trimmed.StartsWith("//", StringComparison.Ordinal) || trimmed.StartsWith("/*", StringComparison.Ordinal) || trimmed[0] == '\''));
	}

	private static bool StartsWithKeyword(string text, params string[] keywords)
	{
		foreach (string keyword in keywords)
		{
			if (StringHelper.StartsWithAt(text, 0, keyword, false, true))
			{
				return true;
			}
		}

		return false;
	}

	private static bool IsComparisonOrAssignment(string op)
	{
		int precedence = Precedence(op);
		// "=>" shares the assignment precedence but is neither a comparison nor an assignment.
		return (precedence == 1 && op != "=>") || precedence == 9 || (precedence == 10 && op.Length <= 2);
	}

	// the position of the type argument list of a type name ('<' or "(Of "), or -1
	private static int TypeArgumentsStart(string typeText)
	{
		int angle = typeText.IndexOf('<');
		int of = StringHelper.IndexOf(typeText, "(Of ");

		if (angle > -1 && (of == -1 || angle < of))
		{
			return angle;
		}

		return of;
	}

	private static string TrimmedPart(string text, int start, int end, out int partStart)
	{
		while (start < end && char.IsWhiteSpace(text[start]))
		{
			start++;
		}

		while (end > start && char.IsWhiteSpace(text[end - 1]))
		{
			end--;
		}

		partStart = start;
		return text.Substring(start, end - start);
	}

	private static bool HasQuestionBefore(List<Token> tokens, int index)
	{
		// Bracket groups are skipped. An opening bracket or a separator ends the search, as the
		// '?' must stand at the same level.
		for (int i = index - 1; i >= 0; i--)
		{
			if (tokens[i].Kind == TokenKind.Close && tokens[i].Match > -1)
			{
				i = tokens[i].Match;
			}
			else if (tokens[i].Kind == TokenKind.Open || tokens[i].Kind == TokenKind.Separator)
			{
				return false;
			}
			else if (tokens[i].Kind == TokenKind.Operator && tokens[i].Text == "?")
			{
				return true;
			}
		}

		return false;
	}

	// the operand that starts at token i going right (unary operators and keyword prefixes, a primary, member accesses,
	// calls, indexes, casts, initializers); the index of its last token, or -1 where no operand starts there
	private static int ReadOperandForward(List<Token> tokens, int i)
	{
		bool isNew = false;

		while (i < tokens.Count)
		{
			Token token = tokens[i];
			// The C# pointer '*' and '&' are taken as prefixes here too.
			if (token.Kind == TokenKind.Operator && (token.Text == "-" || token.Text == "+" || token.Text == "!" || token.Text == "~" || token.Text == "++" || token.Text == "--" || token.Text == "*" || token.Text == "&"))
			{
				i++;
			}
			else if (token.Kind == TokenKind.Word && PrefixKeywords.Contains(token.Text))
			{
				isNew |= token.Text == "new" || token.Text == "New";
				i++;
			}
			else if (token.Kind == TokenKind.Open && token.Text == "(" && token.Match > -1 && token.Match + 1 < tokens.Count && tokens[token.Match + 1].Start == tokens[token.Match].End && IsPrimaryStart(tokens[token.Match + 1]))
			{
				// a cast: (Type)operand
				i = token.Match + 1;
			}
			else
			{
				break;
			}
		}

		if (i >= tokens.Count || !IsPrimaryStart(tokens[i]))
		{
			// A new with no type name ("new[] ...", "new (1, 2)") ends at the bracket group after
			// it.
			if (isNew && i < tokens.Count && tokens[i].Kind == TokenKind.Open && tokens[i].Match > -1)
			{
				return tokens[i].Match;
			}

			return -1;
		}

		int last = tokens[i].Kind == TokenKind.Open ? tokens[i].Match : i;
		if (last == -1)
		{
			return -1;
		}

		while (last + 1 < tokens.Count)
		{
			Token next = tokens[last + 1];
			bool adjacent = next.Start == tokens[last].End;

			// "a.b", "a?.b", "a::b" and "a?[i]" (the '?' is a Dot token, the '[' its own group) go
			// on reading.
			if (next.Kind == TokenKind.Dot && last + 2 < tokens.Count)
			{
				Token member = tokens[last + 2];
				if (member.Kind == TokenKind.Word)
				{
					last += 2;
				}
				else if (member.Kind == TokenKind.Open && member.Text == "[" && member.Match > -1)
				{
					last = member.Match;
				}
				else
				{
					break;
				}
			}
			else if ((next.Kind == TokenKind.Open && next.Text != "{" && next.Match > -1 && (adjacent || isNew)) || (next.Kind == TokenKind.TypeArguments && adjacent))
			{
				last = next.Kind == TokenKind.Open ? next.Match : last + 1;
			}
			else if (next.Kind == TokenKind.Open && next.Text == "{" && isNew && next.Match > -1)
			{
				last = next.Match;
			}
			else if (next.Kind == TokenKind.Word && isNew && (next.Text == "With" || next.Text == "From") && last + 2 < tokens.Count && tokens[last + 2].Text == "{" && tokens[last + 2].Match > -1)
			{
				last = tokens[last + 2].Match;
			}
			else if (next.Kind == TokenKind.Operator && adjacent && (next.Text == "++" || next.Text == "--" || (next.Text == "!" && last + 2 < tokens.Count && tokens[last + 2].Kind == TokenKind.Dot)))
			{
				last++;
			}
			else
			{
				break;
			}
		}

		return last;
	}

	// the operand that ends at token i going left; the index of its first token, or -1 where no operand ends there
	private static int ReadOperandBackward(List<Token> tokens, int i)
	{
		int first = -1;

		while (i > -1)
		{
			Token token = tokens[i];
			int start;

			if (token.Kind == TokenKind.Close)
			{
				if (token.Match == -1)
				{
					return first;
				}

				start = token.Match;
			}
			else if (token.Kind == TokenKind.Word && WordPrecedence(token.Text) == 0 && !PrefixKeywords.Contains(token.Text))
			{
				start = i;
			}
			else if (token.Kind == TokenKind.Number || token.Kind == TokenKind.Literal || token.Kind == TokenKind.TypeArguments)
			{
				start = i;
			}
			else if (token.Kind == TokenKind.Operator && first == -1 && (token.Text == "++" || token.Text == "--") && i > 0 && tokens[i - 1].End == token.Start)
			{
				i--;
				continue;
			}
			else
			{
				return first;
			}

			first = start;
			i = start - 1;

			if (i == -1)
			{
				break;
			}

			Token before = tokens[i];
			bool adjacent = before.End == tokens[start].Start;

			if (before.Kind == TokenKind.Dot)
			{
				i--;
				// "x!.y": the null-forgiving '!' before the dot goes with the operand.
				if (i > -1 && tokens[i].Kind == TokenKind.Operator && tokens[i].Text == "!" && tokens[i].End == before.Start)
				{
					i--;
				}

				continue;
			}

			// A bracket group or type argument list touching a name, group or literal before it is
			// part of one operand: "f(x)", "a[0]", "M<T>".
			if (adjacent && (tokens[start].Kind == TokenKind.Open || tokens[start].Kind == TokenKind.TypeArguments) && (before.Kind == TokenKind.Word || before.Kind == TokenKind.Close || before.Kind == TokenKind.TypeArguments || before.Kind == TokenKind.Literal))
			{
				continue;
			}

			if (adjacent && before.Kind == TokenKind.Close && before.Text == ")" && tokens[start].Kind != TokenKind.Open)
			{
				// a cast: (Type)operand
				continue;
			}

			// An initializer brace belongs to the new before its type, so the operand starts at
			// that new.
			if (tokens[start].Kind == TokenKind.Open && tokens[start].Text == "{")
			{
				int newWord = FindNewBeforeInitializer(tokens, i);
				if (newWord > -1)
				{
					first = newWord;
					i = newWord - 1;
				}
			}

			break;
		}

		// unary operators and keyword prefixes in front of the operand
		while (i > -1)
		{
			Token token = tokens[i];
			// '-' is unary only at the start or after an operator, an opening bracket, a separator
			// or a word operator. In "a - b" it is binary.
			bool unary = token.Kind == TokenKind.Operator && (token.Text == "-" || token.Text == "+" || token.Text == "!" || token.Text == "~" || token.Text == "++" || token.Text == "--") && (i == 0 || tokens[i - 1].Kind == TokenKind.Operator || tokens[i - 1].Kind == TokenKind.Open || tokens[i - 1].Kind == TokenKind.Separator || (tokens[i - 1].Kind == TokenKind.Word && WordPrecedence(tokens[i - 1].Text) > 0));
			if (unary || (token.Kind == TokenKind.Word && PrefixKeywords.Contains(token.Text)))
			{
				first = i;
				i--;
			}
			else
			{
				break;
			}
		}

		return first;
	}

	// the "New" before an initializer '{' whose type and arguments end at token i, or -1
	private static int FindNewBeforeInitializer(List<Token> tokens, int i)
	{
		while (i > -1)
		{
			Token token = tokens[i];
			if (token.Kind == TokenKind.Word && (token.Text == "new" || token.Text == "New"))
			{
				return i;
			}

			if (token.Kind == TokenKind.Close && token.Match > -1)
			{
				i = token.Match - 1;
			}
			else if (token.Kind == TokenKind.Word || token.Kind == TokenKind.Dot || token.Kind == TokenKind.TypeArguments)
			{
				i--;
			}
			else
			{
				return -1;
			}
		}

		return -1;
	}

	private static bool IsPrimaryStart(Token token)
	{
		switch (token.Kind)
		{
			case TokenKind.Word:
				return WordPrecedence(token.Text) == 0;
			case TokenKind.Number:
			case TokenKind.Literal:
				return true;
			case TokenKind.Open:
				return token.Match > -1;
			default:
				return false;
		}
	}

	// the precedence of a binary operator token (1 assignment and lambda ... 13 multiplicative), 0 for none
	private static int BinaryPrecedence(Token token)
	{
		if (token.Kind == TokenKind.Operator)
		{
			return Precedence(token.Text);
		}

		if (token.Kind == TokenKind.Word)
		{
			return WordPrecedence(token.Text);
		}

		return 0;
	}

	private static int Precedence(string op)
	{
		switch (op)
		{
			case "=":
			case "=>":
			case "+=":
			case "-=":
			case "*=":
			case "/=":
			case "%=":
			case "&=":
			case "|=":
			case "^=":
			case "\\=":
			case "<<=":
			case ">>=":
			case ">>>=":
			case "??=":
				// "=>" is placed with the assignments, so a lambda body takes in everything
				// binding tighter.
				return 1;
			case "?":
			case ":":
				return 2;
			case "??":
				return 3;
			case "||":
				return 4;
			case "&&":
				return 5;
			case "|":
				return 6;
			case "^":
				return 7;
			case "&":
				return 8;
			case "==":
			case "!=":
			case "<>":
				return 9;
			case "<":
			case ">":
			case "<=":
			case ">=":
				return 10;
			case "<<":
			case ">>":
			case ">>>":
				return 11;
			case "+":
			case "-":
				return 12;
			case "*":
			case "/":
			case "%":
			case "\\":
				return 13;
			default:
				return 0;
		}
	}

	private static int WordPrecedence(string word)
	{
		switch (word)
		{
			case "OrElse":
			case "Or":
				return 4;
			case "AndAlso":
			case "And":
				return 5;
			case "Xor":
				return 7;
			case "is":
			case "as":
			case "Is":
			case "IsNot":
			case "Like":
				return 10;
			case "Mod":
				return 13;
			case TypeConversionInfo.TempAmpersand: // the '+' of a string concatenation, marked until the line is converted
				return 12;
			default:
				return 0;
		}
	}

	private static int FirstTokenFrom(List<Token> tokens, int position)
	{
		for (int i = 0; i < tokens.Count; i++)
		{
			// -1 when every token starts before position.
			if (tokens[i].Start >= position)
			{
				return i;
			}
		}

		return -1;
	}

	private static int LastTokenBefore(List<Token> tokens, int position)
	{
		for (int i = tokens.Count - 1; i >= 0; i--)
		{
			// The last token ending at or before position, or -1.
			if (tokens[i].End <= position)
			{
				return i;
			}
		}

		return -1;
	}

	// the tokens of a line of code; a comment ends the line
	private static List<Token> Tokenize(string text)
	{
		List<Token> tokens = new List<Token>();
		Stack<int> open = new Stack<int>();
		int i = 0;

		while (i < text.Length)
		{
			char c = text[i];
			char next = i + 1 < text.Length ? text[i + 1] : '\0';
			int start = i;
			TokenKind kind;

			if (char.IsWhiteSpace(c))
			{
				i++;
				continue;
			}

			if (c == '/' && (next == '/' || next == '*'))
			{
				break;
			}

			if (c == '"' || c == '\'' || ((c == '$' || c == '@') && (next == '"' || next == '$' || next == '@')))
			{
				int quote = i;
				while (quote < text.Length && (text[quote] == '$' || text[quote] == '@'))
				{
					quote++;
				}

				if (quote >= text.Length || (text[quote] != '"' && text[quote] != '\''))
				{
					// A '$' or '@' not followed by a quote ends the scan.
					break;
				}

				int close = StringHelper.SkipStringLiteral(text, quote);
				if (close == -1)
				{
					if (text[quote] == '\'')
					{
						// An unclosed "'" is a VB comment and ends the scan. An unclosed '"'
						// string runs to the end of the text.
						break;
					}

					close = text.Length - 1;
				}

				i = close + 1;
				// A VB character literal's 'c' suffix ("\"a\"c") belongs to the literal.
				if (i < text.Length && (text[i] == 'c' || text[i] == 'C') && (i + 1 == text.Length || !IdentifierHelper.IsIdentifierChar(text[i + 1])))
				{
					i++;
				}

				kind = TokenKind.Literal;
			}
			else if (IdentifierHelper.IsIdentifierStart(c) || (c == '@' && IdentifierHelper.IsIdentifierStart(next)))
			{
				i++;
				while (i < text.Length && IdentifierHelper.IsIdentifierChar(text[i]))
				{
					i++;
				}

				kind = TokenKind.Word;
			}
			else if (char.IsDigit(c) || (c == '.' && char.IsDigit(next)) || (c == '&' && "hHoObB".IndexOf(next) > -1 && i + 2 < text.Length && Uri.IsHexDigit(text[i + 2])))
			{
				i += c == '&' ? 2 : 1;
				while (i < text.Length && (IdentifierHelper.IsIdentifierChar(text[i]) || (text[i] == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])) || ((text[i] == '+' || text[i] == '-') && (text[i - 1] == 'e' || text[i - 1] == 'E') && !StringHelper.StartsWithAt(text, start, "0x", false, false))))
				{
					i++;
				}

				kind = TokenKind.Number;
			}
			else if (c == '(' || c == '[' || c == '{')
			{
				// Each close pairs with the latest open, whatever the bracket kind. A close with
				// nothing open keeps Match -1.
				open.Push(tokens.Count);
				i++;
				kind = TokenKind.Open;
			}
			else if (c == ')' || c == ']' || c == '}')
			{
				i++;
				kind = TokenKind.Close;
			}
			else if (c == '<' && tokens.Count > 0 && tokens[tokens.Count - 1].End == i && tokens[tokens.Count - 1].Kind == TokenKind.Word && BracketHelper.FindClosingAngleBracket(text, i) > -1)
			{
				i = BracketHelper.FindClosingAngleBracket(text, i) + 1;
				kind = TokenKind.TypeArguments;
			}
			else if (c == ',' || c == ';')
			{
				i++;
				kind = TokenKind.Separator;
			}
			else if (c == '.' || (c == ':' && next == ':') || (c == '?' && (next == '.' || next == '[') && !(i + 2 < text.Length && char.IsDigit(text[i + 2]))))
			{
				// The "?" of "?[" is taken alone, leaving '[' to open its group.
				i += c == '.' || next == '[' ? 1 : 2;
				kind = TokenKind.Dot;
			}
			else
			{
				string op = null;
				foreach (string candidate in Operators)
				{
					if (string.CompareOrdinal(text, i, candidate, 0, candidate.Length) == 0)
					{
						op = candidate;
						break;
					}
				}

				// An unknown character ends the scan and the rest of the text is ignored.
				if (op == null && "+-*/%&|^!~<>=?:\\".IndexOf(c) == -1)
				{
					break;
				}

				i += op == null ? 1 : op.Length;
				kind = TokenKind.Operator;
			}

			Token token = new Token { Kind = kind, Start = start, End = i, Text = text.Substring(start, i - start) };
			if (kind == TokenKind.Close && open.Count > 0)
			{
				int match = open.Pop();
				tokens[match].Match = tokens.Count;
				token.Match = match;
			}

			tokens.Add(token);
		}

		return tokens;
	}
}
