// names the converted code declares that the C# code did not have
internal static class Formatting
{
	// a temporary variable: "tempVar", numbered ("tempVar2", ...) where a local of that name is in scope
	public static string TempVariableName
	{
		get
		{
			string name = "tempVar";
			// Numbering starts at 2, so a clash gives "tempVar2", then "tempVar3".
			for (int number = 2; UserSymbolTracker.Instance.IsLocalName(name); number++)
			{
				name = "tempVar" + number.ToString();
			}

			return name;
		}
	}
}
