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

		if (bodyOrParameters == -1 || (brace > -1 && brace < bodyOrParameters))
		{
			bodyOrParameters = brace;
		}

		if (bodyOrParameters > -1 && index > bodyOrParameters)
		{
			return false;
		}

		int length = CSharpKeywords.ReadOnly.Length;
		line = line.Remove(index, index + length < line.Length && line[index + length] == ' ' ? length + 1 : length);
		return true;
	}
}
