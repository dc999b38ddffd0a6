internal static class CopyrightInfo
{
	private const int FirstYear = 2017;

	// the years of the copyright notice: the first year to the year of this release
	public static string CopyrightYearRange(string productName)
	{
		return FirstYear.ToString() + " - " + App.ReleaseDate.Year.ToString();
	}
}
