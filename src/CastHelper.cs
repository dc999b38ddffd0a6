using System;
using System.Collections.Generic;

// C# casts "(Type)operand" found in a line being converted
internal static partial class CastHelper
{
	// words after which a '(' opens an expression rather than an argument list
	private static readonly HashSet<string> ExpressionKeywords = new HashSet<string>(StringComparer.Ordinal) { "return", "in", "case", "await", "yield", "throw", "else", "Return", "In", "Case", "Await", "Throw", "Else", "Not", "And", "Or", "AndAlso", "OrElse", "Xor", "Is", "IsNot", "Mod" };

	// whether the '(' at start opens a cast "(Type)operand": end is its ')', typeName the type (spaces inside the
	// parentheses taken out of line) and operand the text after ')' up to the operand's end
	public static bool IsCast(ref string line, int start, out int end, out string typeName, out string operand)
	{
		typeName = "";
		operand = "";
		end = BracketHelper.FindClosingBracket(line, start);
		if (end == -1)
		{
			return false;
		}

		// A ')', ']', '>' or identifier before '(' makes it a call or index, as in "Foo(x)" or
		// "a[i](x)"; keywords such as return still allow a cast.
		char before = StringHelper.PreviousChar(line, start - 1);
		if (before == ')' || before == ']' || before == '>' || (IdentifierHelper.IsIdentifierChar(before) && !ExpressionKeywords.Contains(IdentifierHelper.GetWordBefore(line, start))))
		{
			return false;
		}

		string content = line.Substring(start + 1, end - start - 1);
		string type = content.Trim();
		string name, typeArguments, suffix;
		ExpressionHelper.SplitTypeName(type, out name, out typeArguments, out suffix);
		// The suffix may hold only nullable, array or pointer marks, so "int?[]" passes and
		// anything else is not a type.
		if (!IdentifierHelper.IsQualifiedName(name) || suffix.Trim('?', '[', ']', ',', '*', ' ').Length > 0)
		{
			return false;
		}

		bool isKeywordType = TypeNameHelper.GetDotNetName(name).Length > 0;
		char next = StringHelper.NextChar(line, end + 1);
		bool operandFollows = IdentifierHelper.IsIdentifierChar(next) || next == '(' || next == '"' || next == '\'' || next == '@' || next == '$';
		// After ')', a sign, '!' or '~' starts an operand only for keyword types: "(int)-x" is a
		// cast, but "(a)-b" stays a subtraction.
		if (!operandFollows && !(isKeywordType && (next == '-' || next == '+' || next == '!' || next == '~')))
		{
			return false;
		}

		// Taking the spaces out shortens the line, so end is moved back onto the ')' before the
		// operand is read from it.
		if (type.Length < content.Length)
		{
			line = StringHelper.ReplaceRange(line, start + 1, content.Length, type);
			end = start + 1 + type.Length;
		}

		operand = ExpressionHelper.GetFollowingExpression(line, end, ExpressionOptions.UnaryOps);
		typeName = type;
		// Without an operand there is no cast.
		return operand.Trim().Length > 0;
	}

	// whether a line holds only an exception filter in its pre-release C# form "if (condition)", standing after a catch
	public static bool IsExceptionFilter(string line)
	{
		line = line.Trim();
		if (!StringHelper.StartsWithAt(line, 0, "if (", false, true) && !StringHelper.StartsWithAt(line, 0, "if(", false, true))
		{
			return false;
		}

		// The ')' must end the line, so "if (a) b" is not taken as a filter.
		return BracketHelper.FindClosingBracket(line, line.IndexOf('(')) == line.Length - 1;
	}
}
