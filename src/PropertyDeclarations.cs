// the headers of properties and other struct members
internal static class PropertyDeclarations
{
	// a member's C# 'readonly' modifier ("public readonly int Sum()", "readonly get") is removed, VB having none;
	// whether there was one
	public static bool RemoveReadOnlyModifier(ref string line)
	{
		int index = StringHelper.IndexOfWord(line, CSharpKeywords.ReadOnly, 0, true);

		if (index == -1)
		{
			return false;
		}

		int bodyOrParameters = StringHelper.IndexOfCode(line, '(', 0);
		int brace = StringHelper.IndexOfCode(line, '{', 0);

		// the header ends at the first '(' or '{'; a 'readonly' after it is left and false is
		// returned
		if (bodyOrParameters == -1 || (brace > -1 && brace < bodyOrParameters))
		{
			bodyOrParameters = brace;
		}

		if (bodyOrParameters > -1 && index > bodyOrParameters)
		{
			return false;
		}

		int length = CSharpKeywords.ReadOnly.Length;
		// the space after the modifier goes with it: "public readonly int Sum()" becomes "public
		// int Sum()"
		line = line.Remove(index, index + length < line.Length && line[index + length] == ' ' ? length + 1 : length);
		return true;
	}

	// a property header made ready for conversion: C# 11's 'required' modifier ("public required string Name { get; set; }")
	// is removed from the modifiers before the property's name, VB having none
	public static void PrepareProperty(ref string line)
	{
		int index = StringHelper.IndexOfWord(line, "required", 0, true);

		if (index == -1)
		{
			return;
		}

		int brace = StringHelper.IndexOfCode(line, '{', 0);
		int arrow = StringHelper.IndexOfCode(line, "=>", 0, true);
		// the header ends at the first '{' or '=>', whichever comes first; with neither it is the
		// whole line
		int body = brace == -1 ? arrow : (arrow == -1 ? brace : System.Math.Min(brace, arrow));
		string header = (body == -1 ? line : line.Substring(0, body)).TrimEnd();

		// the modifier stands before the type and the name: at least two words follow it in the header
		if (index >= header.Length || StringHelper.Split(header.Substring(index).Trim(), ' ', true).Length < 3)
		{
			return;
		}

		int length = "required".Length;
		// "public required string Name { get; set; }" becomes "public string Name { get; set; }"
		line = line.Remove(index, index + length < line.Length && line[index + length] == ' ' ? length + 1 : length);
	}
}
