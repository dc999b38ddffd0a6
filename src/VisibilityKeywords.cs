/*
 * Maps C# access modifiers to VB visibility keywords and adds a default keyword to declarations
 * that have none. StartsWithVisibilityKeyword reports a match for any of the four VB keywords
 * found by IndexOfCode from index 0. GetVbVisibilityKeyword maps a single modifier string exactly,
 * and UpdateVisibilityKeyword rewrites a whole declaration line in place.
 */
using System;

internal static class VisibilityKeywords
{
	public static bool StartsWithVisibilityKeyword(string modifierValuesOnly)
	{
		return StringHelper.IndexOfCode(modifierValuesOnly, "Public", 0, true) > -1 ||
			StringHelper.IndexOfCode(modifierValuesOnly, "Protected", 0, true) > -1 ||
			StringHelper.IndexOfCode(modifierValuesOnly, "Friend", 0, true) > -1 ||
			StringHelper.IndexOfCode(modifierValuesOnly, "Private", 0, true) > -1;
	}

	public static string GetVbVisibilityKeyword(string csKeywordModifier)
	{
		// The match is exact and case-sensitive; any other input, including extra spaces, gives
		// "".
		switch (csKeywordModifier)
		{
			case "private":
				return "Private";
			case "public":
				return "Public";
			case "internal":
				return "Friend";
			case "protected":
				return "Protected";
			case "protected internal":
				return "Protected Friend";
			case "private protected":
				return "Private Protected";
			default:
				return "";
		}
	}

	public static void UpdateVisibilityKeyword(ref string result, bool handleOverridable, bool replaceFriendFirst)
	{
		if (!DeclarationAnalyzer.HasAccessModifier(result))
		{
			// A declaration without a modifier changes only when replaceFriendFirst is set. It
			// then gets Friend or Private after its original indent, unless StyleCopFriend applies
			// to a partial declaration.
			if (replaceFriendFirst)
			{
				if (Options.ConversionOptions.StyleCopFriend &&
					StringHelper.IndexOfCode(result, "partial", 0, true) > -1)
				{
					return;
				}
				if (handleOverridable)
				{
					result = StringHelper.GetIndent(result) + VBKeywords.Friend + " " + result.Trim();
					return;
				}
				result = StringHelper.GetIndent(result) + VBKeywords.Private + " " + result.Trim();
				return;
			}
		}
		else
		{
			// "private protected" is replaced as one pair, and the single-keyword replacements are
			// then skipped for that line.
			if (StringHelper.IndexOfCode(result, CSharpKeywords.Private + " " + CSharpKeywords.Protected,
				0, true) > -1)
			{
				result = StringHelper.Replace(result,
					CSharpKeywords.Private + " " + CSharpKeywords.Protected, VBKeywords.Private + " " + VBKeywords.Protected, false, true);
				return;
			}
			result = StringHelper.Replace(result, CSharpKeywords.Public, VBKeywords.Public, false, true);
			result = StringHelper.Replace(result, CSharpKeywords.Protected, VBKeywords.Protected, false, true);
			result = StringHelper.Replace(result, CSharpKeywords.Internal, VBKeywords.Friend, false, true);
			result = StringHelper.Replace(result, CSharpKeywords.Private, VBKeywords.Private, false, true);
		}
	}
}
