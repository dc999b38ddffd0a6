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
		Assert.Equal("", VisibilityKeywords.GetVbVisibilityKeyword("static"));
	}

	[Fact]
	public void VisibilityKeywordIsFoundOnlyAsAWholeWordInCode()
	{
		Assert.True(VisibilityKeywords.StartsWithVisibilityKeyword("Protected Friend Sub M()"));
		Assert.False(VisibilityKeywords.StartsWithVisibilityKeyword("Dim PublicValue As Integer"));
		Assert.False(VisibilityKeywords.StartsWithVisibilityKeyword("Dim s = \"Public\""));
	}
}
