// the messages and setting names that App and ConsoleCommon ask for
internal static class Texts
{
	public static string InvalidKey()
	{
		return "The registration code is not valid";
	}

	public static string ContactSupport()
	{
		return "Please contact support with your order details";
	}

	/// <summary>
	/// Built anew on each call, so the sentence carries whatever App.ProductName holds at that
	/// moment.
	/// </summary>
	public static string NotRegistered()
	{
		return "The command line converter is only available in the registered Premium Edition of " + App.ProductName + ".";
	}

	public static string EditionName()
	{
		return "Free Edition";
	}

	/// <summary>
	/// A sentence fragment with neither subject nor number of its own.
	/// </summary>
	public static string LimitText()
	{
		return "is limited";
	}

	/// <summary>
	/// Like LinesPerSnippet, a unit fragment that holds no count itself.
	/// </summary>
	public static string LinesPerFile()
	{
		return "lines per file";
	}

	public static string LinesPerSnippet()
	{
		return "lines per snippet";
	}

	public static string PurchaseLabel()
	{
		return "To purchase the Premium Edition";
	}

	public static string FreeEditionNotice()
	{
		return "This output was produced by the Free Edition";
	}

	/// <summary>
	/// From here on the methods return setting names rather than messages, so their text works as a
	/// lookup key and its exact spelling matters.
	/// </summary>
	public static string LicenseKeySetting()
	{
		return "LicenseKey";
	}

	public static string SerialNumberSetting()
	{
		return "SerialNumber";
	}

	public static string RegistrationDateSetting()
	{
		return "RegistrationDate";
	}

	public static string RejectedKeySetting()
	{
		return "RejectedKey";
	}

	public static string DeactivatedSetting()
	{
		return "Deactivated";
	}
}
