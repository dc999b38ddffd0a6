/*
 * Infers the VB type arguments of a generic method call that writes none by pairing each argument
 * with its parameter. A parameter typed by one of the method's type parameters gives that position
 * the type ArgumentType reads from the argument. The result is built only if the inferred
 * positions run from 0 without a gap.
 */
using System.Collections.Generic;

internal static partial class GenericArguments
{
	// the type arguments of a generic method call that gives none ("Max(1, 2)" gives "(Of Integer)"), from the arguments
	// passed for parameters typed by the method's type parameters; "" unless each type parameter gets a type
	public static string InferTypeArguments(string text, int searchStart, int statementEnd, IReadOnlyList<VariableInfo> parameters)
	{
		int openParen = text.IndexOf('(', searchStart);

		// A '(' at or after statementEnd lies outside this call.
		if (parameters == null || openParen == -1 || openParen >= statementEnd)
		{
			return "";
		}

		string[] arguments = StringHelper.Split(BracketHelper.GetContents(text, openParen), ',', false);
		SortedDictionary<int, string> inferred = new SortedDictionary<int, string>();

		for (int i = 0; i < parameters.Count && i < arguments.Length; i++)
		{
			// -1 where the parameter's type is not a method type parameter.
			int typeParameterIndex = parameters[i].Reference == null ? -1 : parameters[i].Reference.MethodTypeParameterIndex;
			string argumentType = ArgumentType(arguments[i].Trim());

			// The first argument wins: "Max(1, 2.5)" keeps Integer.
			if (typeParameterIndex > -1 && argumentType.Length > 0 && !inferred.ContainsKey(typeParameterIndex))
			{
				inferred.Add(typeParameterIndex, argumentType);
			}
		}

		int expected = 0;
		foreach (int index in inferred.Keys)
		{
			// Keys {0, 2} fail at 2, where 1 is expected.
			if (index != expected++)
			{
				return "";
			}
		}

		return inferred.Count == 0 ? "" : "(Of " + string.Join(", ", inferred.Values) + ")";
	}

	// the VB type of a literal or object creation; "" for other expressions
	private static string ArgumentType(string argument)
	{
		if (StringHelper.IsStringLiteral(argument))
		{
			return "String";
		}

		if (StringHelper.IsCharLiteral(argument))
		{
			return "Char";
		}

		if (StringHelper.EqualsIgnoreCase(argument, "true") || StringHelper.EqualsIgnoreCase(argument, "false"))
		{
			return "Boolean";
		}

		if (argument.Length > 0 && char.IsDigit(argument[0]) && StringHelper.IsNumber(argument))
		{
			// A hex or binary prefix is read first, so "0x1F" gives Integer, not Single from its
			// last digit.
			if (argument.Length > 1 && "xXbB".IndexOf(argument[1]) > -1)
			{
				return "Integer";
			}

			switch (char.ToUpperInvariant(argument[argument.Length - 1]))
			{
				case 'F':
					return "Single";
				case 'D':
					return "Double";
				case 'M':
					return "Decimal";
				case 'L':
					return "Long";
			}

			// "2.5" gives Double, "42" Integer.
			return argument.IndexOfAny(new[] { '.', 'e', 'E' }) > -1 ? "Double" : "Integer";
		}

		if (StringHelper.StartsWithAt(argument, 0, "New ", false, false))
		{
			string typeText = argument.Substring(4).TrimStart();
			int openParen = typeText.IndexOf('(');

			// "New List(Of Integer)(5)" skips past the type argument list to the constructor's
			// '(', giving "List(Of Integer)".
			if (StringHelper.StartsWithAt(typeText, openParen, "(Of ", false, true))
			{
				int close = BracketHelper.FindClosingBracket(typeText, openParen);
				openParen = close == -1 ? -1 : typeText.IndexOf('(', close + 1);
			}

			return (openParen == -1 ? typeText : typeText.Substring(0, openParen)).Trim();
		}

		return "";
	}
}
