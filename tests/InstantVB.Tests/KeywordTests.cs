/*
 * Checks the keyword helpers directly on short strings: mapping access modifiers, detecting a
 * visibility keyword as a whole word, looking up keywords of either language, and converting
 * @-prefixed identifiers.
 */
using Xunit;

public class KeywordTests
{
	[Fact]
	public void EachCSharpAccessModifierCombinationGetsItsVBKeyword()
	{
		Assert.Equal("Private", VisibilityKeywords.GetVbVisibilityKeyword("private"));
		Assert.Equal("Public", VisibilityKeywords.GetVbVisibilityKeyword("public"));
		Assert.Equal("Friend", VisibilityKeywords.GetVbVisibilityKeyword("internal"));
		Assert.Equal("Protected", VisibilityKeywords.GetVbVisibilityKeyword("protected"));
		Assert.Equal("Protected Friend", VisibilityKeywords.GetVbVisibilityKeyword("protected internal"));
		Assert.Equal("Private Protected", VisibilityKeywords.GetVbVisibilityKeyword("private protected"));
		// A modifier that has nothing to do with access maps to an empty string.
		Assert.Equal("", VisibilityKeywords.GetVbVisibilityKeyword("static"));
	}

	[Fact]
	public void VisibilityKeywordIsFoundOnlyAsAWholeWordInCode()
	{
		Assert.True(VisibilityKeywords.StartsWithVisibilityKeyword("Protected Friend Sub M()"));
		// PublicValue only begins with the letters of Public, and the next case has Public inside
		// a string literal; neither one counts.
		Assert.False(VisibilityKeywords.StartsWithVisibilityKeyword("Dim PublicValue As Integer"));
		Assert.False(VisibilityKeywords.StartsWithVisibilityKeyword("Dim s = \"Public\""));
	}

	[Fact]
	public void CSharpIdentifierThatIsAVBKeywordIsRecognizedIgnoringCase()
	{
		Assert.True(LanguageKeywords.IsVbKeywordIgnoreCase("Dim"));
		Assert.True(LanguageKeywords.IsVbKeywordIgnoreCase("dim"));
		Assert.True(LanguageKeywords.IsTargetKeyword("Error"));
		Assert.False(LanguageKeywords.IsVbKeywordIgnoreCase("count"));
		Assert.True(LanguageKeywords.IsCSharpContextualKeyword("yield"));
		// yield is contextual in C#, a keyword only in some positions, so the reserved-keyword
		// check rejects it.
		Assert.False(LanguageKeywords.IsCSharpKeyword("yield"));
	}

	[Fact]
	public void VerbatimIdentifierIsConvertedToItsVBForm()
	{
		string code = "int @class = @value + @count;";
		LanguageKeywords.ConvertVerbatimIdentifiers(ref code);
		// class is a VB keyword, so @class becomes [class]; value and count are not, so their @ is
		// simply dropped.
		Assert.Equal("int [class] = value + count;", code);

		string call = "@this.@New(1)";
		LanguageKeywords.ConvertVerbatimIdentifiers(ref call);
		Assert.Equal("this.[New](1)", call);
	}
}
