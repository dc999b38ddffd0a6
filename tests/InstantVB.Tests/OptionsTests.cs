/*
 * Checks that conversion options persist through UserSettings, and that the preview methods lay
 * out long VB lines as their arguments ask.
 */
using Xunit;

public class OptionsTests
{
	[Fact]
	public void OptionSetIsReadBackAfterTheStoreIsReloaded()
	{
		bool tabs = Options.ConversionOptions.LeadingWhiteSpaceTabs;
		// The try/finally puts the option back, because it is written to the settings store that
		// other tests also read.
		try
		{
			Options.ConversionOptions.LeadingWhiteSpaceTabs = !tabs;
			UserSettings.Load();
			Assert.Equal(!tabs, Options.ConversionOptions.LeadingWhiteSpaceTabs);
		}
		finally
		{
			Options.ConversionOptions.LeadingWhiteSpaceTabs = tabs;
		}
	}

	[Fact]
	public void LongVBLineIsBrokenAsTheLineBreakingOptionsSay()
	{
		// Indentation.Unit is turned into a tab so the expected text does not depend on the
		// indentation setting. The first two calls differ only in whether & ends each line or
		// starts the next one after a _ continuation.
		Assert.Equal("test = \"literal1\" &\r\n\t\"literal2\" &\r\n\t\"literal3\" &\r\n\t\"literal4\" &\r\n\t\"literal5\"",
			Options.ConversionOptions.PreviewStringConcatenation(true, false, 10).Replace(Indentation.Unit, "\t"));
		Assert.StartsWith("test = \"literal1\" _\r\n\t& \"literal2\" _",
			Options.ConversionOptions.PreviewStringConcatenation(true, true, 10).Replace(Indentation.Unit, "\t"));
		Assert.Equal("test = \"literal1\" & \"literal2\" & \"literal3\" & \"literal4\" & \"literal5\"",
			Options.ConversionOptions.PreviewStringConcatenation(false, false, 10));
		Assert.Equal("If One _\r\n\tAndAlso Two Then",
			Options.ConversionOptions.PreviewVbControlStructure(true, true, 2, 5).Replace(Indentation.Unit, "\t"));
		// too few conditions to break: the line keeps its Then
		Assert.Equal("If One AndAlso Two Then", Options.ConversionOptions.PreviewVbControlStructure(true, true, 3, 5));
	}
}
