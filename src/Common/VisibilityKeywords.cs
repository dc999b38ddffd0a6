using System;

internal static class VisibilityKeywords
{
	public static bool StartsWithVisibilityKeyword(string modifierValuesOnly)
	{
		return Conversion.PositionInCode(modifierValuesOnly, "Public", 0, true) > -1 ||
			Conversion.PositionInCode(modifierValuesOnly, "Protected", 0, true) > -1 ||
			Conversion.PositionInCode(modifierValuesOnly, "Friend", 0, true) > -1 ||
			Conversion.PositionInCode(modifierValuesOnly, "Private", 0, true) > -1;
	}

	public static string GetVbVisibilityKeyword(string csKeywordModifier)
	{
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
		if (!TextChecks.IsNullOrBlank(result))
		{
			if (replaceFriendFirst)
			{
				if (OptionValue.IsEnabled(ProjectOptions.ConvertedLines.StyleCopFriend) &&
					Conversion.PositionInCode(result, "partial", 0, true) > -1)
				{
					return;
				}
				if (handleOverridable)
				{
					result = Conversion.ConvertLineIndentationToLeadingSpaces(result) + VbKeywords.NotInheritable + " " + result.Trim();
					return;
				}
				result = Conversion.ConvertLineIndentationToLeadingSpaces(result) + VbKeywords.NotOverridable + " " + result.Trim();
				return;
			}
		}
		else
		{
			if (Conversion.PositionInCode(result, CsKeywords.NotOverridable + " " + CsKeywords.Friend,
				0, true) > -1)
			{
				result = Conversion.ConvertCode(result,
					CsKeywords.NotOverridable + " " + CsKeywords.Friend, VbKeywords.NotOverridable + " " + VbKeywords.Friend, false, true);
				return;
			}
			result = Conversion.ConvertCode(result, CsKeywords.Shadows, VbKeywords.Shadows, false, true);
			result = Conversion.ConvertCode(result, CsKeywords.Friend, VbKeywords.Friend, false, true);
			result = Conversion.ConvertCode(result, CsKeywords.Sealed, VbKeywords.NotInheritable, false, true);
			result = Conversion.ConvertCode(result, CsKeywords.NotOverridable, VbKeywords.NotOverridable, false, true);
		}
	}
}
