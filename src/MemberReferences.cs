using System.Collections.Generic;

// where a member's name stands in a line being converted: the receiver before it, the span of the reference and its
// type arguments, and whether the reference means a given member (by scope, qualifier, arguments and hiding locals)
internal static class MemberReferences
{
	// words after which a name is a type or a declared name, never a reference to a member
	private static readonly string[] typeKeywords = { VBKeywords.As, VBKeywords.New, "Of", VBKeywords.Implements, VBKeywords.Handles };
	/// <summary>
	/// Checked only on declaration lines, so the name a line declares is not taken as a reference
	/// to itself.
	/// </summary>
	private static readonly string[] declarationKeywords = { VBKeywords.Sub, VBKeywords.Function, VBKeywords.Property, VBKeywords.Event, VBKeywords.Dim, VBKeywords.Const, VBKeywords.Class, VBKeywords.Structure, VBKeywords.Interface, VBKeywords.Enum, "Delegate" };

	// the reference to name at position: its receiver (the expression before the dot, "" when unqualified), and the
	// span from the receiver's start to the name's end
	public static bool FindReference(string line, string name, int position, out string receiver, out int start, out int end)
	{
		// The out values are set first so every false return leaves them defined.
		receiver = "";
		start = position;
		end = position + name.Length;

		// The name must stand at position exactly, compared ordinally and with case.
		if (position < 0 || end > line.Length || string.CompareOrdinal(line, position, name, 0, name.Length) != 0)
		{
			return false;
		}

		// Whole words only: "Count" inside "ItemCount" is no reference.
		if ((position > 0 && IdentifierHelper.IsIdentifierChar(line[position - 1])) || (end < line.Length && IdentifierHelper.IsIdentifierChar(line[end])))
		{
			return false;
		}

		// a named argument ("name:=" or "name: value") names a parameter
		if (StringHelper.StartsWithAt(line, end, ":=", true, true) || (StringHelper.NextChar(line, end) == ':' && StringHelper.PreviousChar(line, position - 1) is '(' or ','))
		{
			return false;
		}

		receiver = GetReceiver(line, position);

		// Only an unqualified name after As, New, Of and the like is a type; "As NS.T" has a
		// receiver and goes on.
		if (receiver.Length == 0 && FollowsKeyword(line, position, typeKeywords))
		{
			return false;
		}

		// For "Me.Foo()" with Foo at 3, the receiver is "Me", start is 0 and end is 6.
		start = position - (receiver.Length > 0 ? receiver.Length + 1 : 0);
		return true;
	}

	// as FindReference for a call or a method group: the span runs to the end of the argument list, which must fit the
	// signature's parameter counts; typeArguments are the call's own ("(Of T)" or "<T>")
	public static bool FindCallReference(string line, string name, int position, MemberSignature signature, out string receiver, out int start, out int end, out string typeArguments)
	{
		typeArguments = "";

		if (!FindReference(line, name, position, out receiver, out start, out end))
		{
			return false;
		}

		int openParen = ExpressionHelper.Open_Parenthesis_Index(line, position, name, out typeArguments);

		if (openParen == -1)
		{
			// With no argument list, the span still takes in the type arguments.
			end += typeArguments.Length;
			return true;
		}

		// An unclosed argument list is no call.
		int closeParen = BracketHelper.FindClosingBracket(line, openParen);

		if (closeParen == -1)
		{
			return false;
		}

		// Property arguments are not checked against the parameter counts. For 1 required of 3
		// parameters and no ParamArray, 0 or 4 arguments are rejected.
		if (signature != null && !signature.IsProperty)
		{
			int argumentCount = CountArguments(BracketHelper.GetTrimmedContents(line, openParen, closeParen));

			if (argumentCount < signature.RequiredParameterCount || (argumentCount > signature.ParameterCount && !signature.HasParamArray))
			{
				return false;
			}
		}

		end = closeParen + 1;
		return true;
	}

	// whether the reference found by FindCallReference means the member: the receiver fits the declaring type, no local hides an
	// unqualified name, a hidden or shadowed member is only reached through MyBase, named arguments name its parameters
	public static bool RefersToMethod(string line, string name, int position, Scope scope, bool isStatic, string declaringType, int typeParameterCount, List<string> qualifyingTypeNames, string receiver, string currentTypeName, MemberSignature signature, bool isDeclarationLine, CodeOrigin origin, IReadOnlyList<VariableInfo> parameters, bool isHidden, bool isShadowed, bool isExtension, bool requiresArguments)
	{
		// a referenced assembly's member passes whether it is overloaded in its type here: its argument count settles that (FindCallReference)
		if ((isHidden || isShadowed) && origin == CodeOrigin.UserCode && !IsBaseReceiver(receiver))
		{
			return false;
		}

		// Such a member counts only when called with parentheses.
		if (requiresArguments && ExpressionHelper.Open_Parenthesis_Index(line, position, name, out string _) == -1)
		{
			return false;
		}

		if (!isExtension && !ReceiverFits(scope, declaringType, typeParameterCount, qualifyingTypeNames, isStatic, receiver, currentTypeName, origin, signature))
		{
			return false;
		}

		if (!IsReference(line, name, position, scope, receiver, isDeclarationLine))
		{
			return false;
		}

		// With no parameter list, named arguments are not checked.
		return parameters == null || NamedArgumentsFit(line, position, name, parameters, origin);
	}

	// as RefersToMethod for a field, property or event
	public static bool RefersToFieldOrProperty(string line, string name, int position, Scope scope, bool isStatic, string declaringType, int typeParameterCount, List<string> qualifyingTypeNames, string receiver, string currentTypeName, bool isDeclarationLine, CodeOrigin origin, bool isShadowed)
	{
		// A shadowed field or property is reached only through MyBase or base, whatever its
		// origin.
		if (isShadowed && !IsBaseReceiver(receiver))
		{
			return false;
		}

		return ReceiverFits(scope, declaringType, typeParameterCount, qualifyingTypeNames, isStatic, receiver, currentTypeName, origin, null) && IsReference(line, name, position, scope, receiver, isDeclarationLine);
	}

	// an unqualified reference to a global or module-level name at index
	public static bool IsGlobalReference(string line, string name, int index, bool isDeclarationLine, bool isShadowed)
	{
		// Any name after a dot is a member access, never a global.
		if (isShadowed || IdentifierHelper.IsPartOfMemberAccess(line, index))
		{
			return false;
		}

		return FindReference(line, name, index, out string _, out int _, out int _) && IsReference(line, name, index, Scope.Global, "", isDeclarationLine);
	}

	// the receiver of the member access whose name starts at position: the expression before the dot ("" when the name
	// is not preceded by a dot), e.g. "Me", "items(0)", "Outer.Inner", "GetList(Of T)()"
	public static string GetReceiver(string text, int position)
	{
		if (!IdentifierHelper.IsPartOfMemberAccess(text, position))
		{
			return "";
		}

		// The dot sits right before position, so the receiver ends at position - 2. It walks back
		// over names, dots and whole bracket groups.
		int i = position - 2;

		while (i >= 0)
		{
			char c = text[i];

			if (c == ')' || c == ']')
			{
				i = BracketHelper.FindOpeningBracket(text, i) - 1;
			}
			else if (c == '>')
			{
				i = BracketHelper.FindOpeningAngle(text, i) - 1;
			}
			else if (IdentifierHelper.IsIdentifierChar(c) || c == '.' || c == '@')
			{
				i--;
			}
			else
			{
				break;
			}

			// An unmatched bracket moves i below -1; then there is no receiver.
			if (i < -1)
			{
				return "";
			}
		}

		// For "x = items(0).Count" with Count at 13, i stops at 3 and this gives "items(0)".
		return text.Substring(i + 1, position - 2 - i);
	}

	// whether a reference with this receiver can mean a member of declaringType: unqualified or through Me/MyBase
	// inside the type (or a type nested in it or derived from it), or qualified by the type's name or one of the
	// qualifying type names (shared members), or through a local or field of the type (instance members)
	public static bool ReceiverFits(Scope scope, string declaringType, int typeParameterCount, List<string> qualifyingTypeNames, bool isStatic, string receiver, string currentTypeName, CodeOrigin origin, MemberSignature signature)
	{
		// VB names compare ignoring case; C# and assembly names compare with case.
		bool matchCase = origin != CodeOrigin.VB;
		receiver = receiver.Trim();

		if (receiver.Length == 0 || IsThisReceiver(receiver) || IsBaseReceiver(receiver))
		{
			// Locals always fit; globals only when unqualified; otherwise the current type must be
			// inside declaringType.
			return scope == Scope.Local || receiver.Length == 0 && scope == Scope.Global || IsInsideType(declaringType, currentTypeName, matchCase);
		}

		// A variable is never reached through a receiver.
		if (signature != null && signature.IsVariable)
		{
			return false;
		}

		ExpressionHelper.SplitTypeArguments(receiver, out string receiverName, out string receiverTypeArguments);
		receiverName = TypeNameConversion.GetFrameworkTypeName(receiverName); // a VB type keyword ("Integer.TryParse")

		// A receiver with type arguments must match the type's generic arity.
		if (receiverTypeArguments.Length > 0 && GenericArguments.CountTypeArguments(receiverTypeArguments) != typeParameterCount)
		{
			return false;
		}

		if (NamesType(receiverName, declaringType, matchCase))
		{
			// A type name reaches only shared members or globals.
			return isStatic || scope == Scope.Global;
		}

		if (qualifyingTypeNames != null)
		{
			foreach (string qualifyingType in qualifyingTypeNames)
			{
				if (NamesType(receiverName, qualifyingType, matchCase))
				{
					return isStatic || scope == Scope.Global;
				}
			}
		}

		// A shared member is never reached through an instance, and the receiver must be a plain
		// identifier to be looked up.
		if (isStatic || !IdentifierHelper.IsIdentifier(receiverName))
		{
			return false;
		}

		VariableConversionInfo variable = UserSymbolTracker.Instance.FindVariable(receiverName);
		return variable != null && NamesType(variable.VariableType.TypeName, declaringType, matchCase);
	}

	// splits a qualified expression at its last dot; direct when it is a plain dotted name, converted when its qualifier
	// is already VB's Me, MyBase or MyClass (then it is no type name)
	public static void SplitAtLastDot(ref string expression, out string beforeDot, out string lastWord, out bool direct, out bool isConverted)
	{
		// Whitespace goes first so "Me . x" splits as "Me" and "x". "global::NS.T.M" gives "NS.T"
		// and "M"; with no dot, beforeDot is "".
		expression = StringHelper.RemoveWhitespace(expression);

		if (StringHelper.StartsWith(expression, "global::"))
		{
			expression = expression.Substring("global::".Length);
		}

		int lastDot = expression.LastIndexOf('.');
		beforeDot = lastDot > -1 ? expression.Substring(0, lastDot) : "";
		lastWord = expression.Substring(lastDot + 1);
		direct = IdentifierHelper.IsQualifiedName(expression);

		string firstWord = beforeDot.Split('.')[0];
		isConverted = firstWord == VBKeywords.Me || firstWord == VBKeywords.MyBase || firstWord == "MyClass";
	}

	// not a declared name on its own declaration line, and not hidden by a local of the same name when unqualified
	private static bool IsReference(string line, string name, int position, Scope scope, string receiver, bool isDeclarationLine)
	{
		if (receiver.Length > 0)
		{
			return true;
		}

		if (isDeclarationLine && FollowsKeyword(line, position, declarationKeywords))
		{
			return false;
		}

		// A local of the same name hides an unqualified non-local member.
		return scope == Scope.Local || !IdentifierHelper.IsIdentifier(name) || !UserSymbolTracker.Instance.IsLocalInScope(name);
	}

	// each named argument of the call names one of the parameters
	private static bool NamedArgumentsFit(string line, int position, string name, IReadOnlyList<VariableInfo> parameters, CodeOrigin origin)
	{
		int openParen = ExpressionHelper.Open_Parenthesis_Index(line, position, name, out string _);

		if (openParen == -1)
		{
			return true;
		}

		foreach (string argument in StringHelper.Split(BracketHelper.GetContents(line, openParen), ',', true))
		{
			string argumentName = IdentifierHelper.GetIdentifierAt(argument, 0);
			string rest = argument.Trim().Substring(argumentName.Length).TrimStart();

			// Arguments not starting with a name and then ":=" or a single ":" are positional and
			// skipped.
			if (argumentName.Length == 0 || !(rest.StartsWith(":=") || (rest.StartsWith(":") && !rest.StartsWith("::"))))
			{
				continue;
			}

			bool found = false;

			foreach (VariableInfo parameter in parameters)
			{
				if (origin == CodeOrigin.VB ? StringHelper.EqualsIgnoreCase(parameter.Name, argumentName) : parameter.Name == argumentName)
				{
					found = true;
					break;
				}
			}

			if (!found)
			{
				return false;
			}
		}

		return true;
	}

	private static int CountArguments(string argumentList)
	{
		// An empty list counts as no arguments, not one.
		return argumentList.Length == 0 ? 0 : StringHelper.Split(argumentList, ',', false).Length;
	}

	private static bool FollowsKeyword(string line, int position, string[] keywords)
	{
		string wordBefore = IdentifierHelper.GetWordBefore(line, position - 1);

		foreach (string keyword in keywords)
		{
			if (StringHelper.EqualsIgnoreCase(wordBefore, keyword))
			{
				return true;
			}
		}

		return false;
	}

	private static bool IsThisReceiver(string receiver)
	{
		return receiver == VBKeywords.Me || receiver == CSharpKeywords.This || receiver == "MyClass";
	}

	private static bool IsBaseReceiver(string receiver)
	{
		return receiver == VBKeywords.MyBase || receiver == CSharpKeywords.Base;
	}

	// the code inside typeName (the current type's simple name) may reach declaringType's members unqualified:
	// the current type is declaringType, nested in it, or derived from it
	private static bool IsInsideType(string declaringType, string typeName, bool matchCase)
	{
		string currentScope = TypeScope.Instance.CurrentNamespace;

		// Nesting shows as a current namespace equal to declaringType or starting with it and a
		// dot; only the direct base class is checked.
		if (NamesType(typeName, declaringType, matchCase) || currentScope == declaringType || StringHelper.StartsWith(currentScope, declaringType + "."))
		{
			return true;
		}

		string baseClass = TypeScope.Instance.BaseClassName;
		return baseClass.Length > 0 && NamesType(baseClass, declaringType, matchCase);
	}

	// name is the full type name or a trailing part of it ("Inner", "Outer.Inner" for "NS.Outer.Inner")
	private static bool NamesType(string name, string fullTypeName, bool matchCase)
	{
		// An empty name or type never matches.
		if (name.Length == 0 || fullTypeName.Length == 0)
		{
			return false;
		}

		if (matchCase ? name == fullTypeName : StringHelper.EqualsIgnoreCase(name, fullTypeName))
		{
			return true;
		}

		// The leading dot keeps "nner" from matching "NS.Outer.Inner", while "Outer.Inner" does.
		return matchCase ? StringHelper.EndsWith(fullTypeName, "." + name) : StringHelper.EndsWithIgnoreCase(fullTypeName, "." + name);
	}
}
