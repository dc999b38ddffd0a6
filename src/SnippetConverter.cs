// a snippet (code converted without its file: no member scan has seen its locals): a local declared by a statement at
// the snippet's top level ("T name = ...", "var name = ...") is registered with the symbol tracker, so that the later
// lines of the snippet know its type
internal static class SnippetConverter
{
	public static void Register(string line)
	{
		string code = line.Trim().TrimEnd(';').TrimEnd();
		int equals = StringHelper.IndexOfCode(code, '=', 0);
		// Only a plain "=" counts. "==", "!=", "<=" and compound assignments such as "+=" are
		// skipped.
		if (equals < 1 || StringHelper.NextChar(code, equals + 1) == '=' || "!<>+-*/%&|^?".IndexOf(code[equals - 1]) > -1)
		{
			return;
		}

		string declaration = code.Substring(0, equals).Trim();
		string name = IdentifierHelper.GetWordBefore(declaration, declaration.Length - 1);
		// A left side that is only the name, as in "x = 1", is an assignment, not a declaration.
		if (name.Length == 0 || name.Length == declaration.Length)
		{
			return;
		}

		string typeName = declaration.Substring(0, declaration.Length - name.Length).Trim();
		if (!IdentifierHelper.IsQualifiedName(typeName.TrimEnd('?')) || UserSymbolTracker.Instance.IsLocalInScope(name))
		{
			return;
		}

		// "var" is registered with an empty type and marked as implicitly typed.
		bool isImplicitlyTyped = typeName == CSharpKeywords.Var;
		string convertedType = isImplicitlyTyped ? "" : TypeNameConversion.ConvertTypeName(typeName.TrimEnd('?'));
		UserSymbolTracker.Instance.TrackLocal(name, false, convertedType, 0, false, "", "", false, "", false, isImplicitlyTyped);
	}
}
