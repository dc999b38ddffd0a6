using System.Collections.Generic;

// the C# attribute sections a declaration or parameter starts with
internal static class AttributeText
{
	// the attribute sections ("[A]", "[B, C]") that text starts with go to attributes, text keeps what follows them
	public static void RemoveAttributeCarrots(ref string text, out List<string> attributes)
	{
		attributes = new List<string>();
		string rest = text.TrimStart();

		while (StringHelper.StartsWith(rest, '['))
		{
			int close = BracketHelper.FindClosingBracket(rest, 0);

			// An unclosed section ends the scan; it stays in the text together with what follows
			// it.
			if (close == -1)
			{
				break;
			}

			attributes.Add(rest.Substring(0, close + 1));
			// Whitespace between sections is dropped, so "[A] [B] void F()" gives two entries and
			// "void F()".
			rest = rest.Substring(close + 1).TrimStart();
		}

		// the declaration after the attributes keeps the line's indentation
		text = rest.Length > 0 ? StringHelper.GetIndent(text) + rest : rest;
	}
}
