// one level of indentation in converted code: a tab, or as many spaces as the tab size option says
internal static class Indentation
{
	/// <summary>
	/// Read once when the type initializes. Later changes to the option take effect only through
	/// SetTabSize.
	/// </summary>
	private static int tabSize = Options.ConversionOptions.TabSize;

	public static string Unit
	{
		get
		{
			// The tabs option wins over any tab size.
			if (Options.ConversionOptions.LeadingWhiteSpaceTabs)
			{
				return "\t";
			}

			return new string(' ', tabSize);
		}
	}

	public static void SetTabSize(int size)
	{
		tabSize = size;
	}
}
