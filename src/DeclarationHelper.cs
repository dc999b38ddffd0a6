// VB declarations in the final pass
internal static class DeclarationHelper
{
	/// <summary>
	/// The search is linear, so the order of these modifiers doesn't matter.
	/// </summary>
	private static readonly string[] modifiers = { VBKeywords.Private, VBKeywords.Public, VBKeywords.Friend, VBKeywords.Protected, VBKeywords.Shared, VBKeywords.ReadOnly, VBKeywords.Const, VBKeywords.WithEvents };

	// a field or constant declaration: modifiers ("Private Shared ReadOnly"), then a name with " As " or "=" after it
	public static bool IsDeclaration(string line)
	{
		int index = 0;
		bool hasModifier = false;
		string word = IdentifierHelper.GetWordAfter(line, index);
		// Consumes any run of modifiers in any order, repeats included, such as "Private Shared
		// ReadOnly".
		while (System.Array.IndexOf(modifiers, word) > -1)
		{
			hasModifier = true;
			// Moves past the matched modifier so the next word is read after it.
			index = StringHelper.IndexOfWord(line, word, index, true) + word.Length;
			word = IdentifierHelper.GetWordAfter(line, index);
		}

		// A bare assignment such as "x = 1" has no modifier and is not treated as a declaration.
		if (!hasModifier || !IdentifierHelper.IsIdentifier(word))
		{
			return false;
		}

		string rest = line.Substring(StringHelper.IndexOfWord(line, word, index, true) + word.Length).TrimStart();
		// "(" admits array bounds, as in "Private a(5) As Integer".
		return StringHelper.StartsWith(rest, "As ") || StringHelper.StartsWith(rest, "=") || StringHelper.StartsWith(rest, "(");
	}
}
