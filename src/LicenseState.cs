/// <summary>
/// Holds process-wide license flags: Unregistered starts true until LoadRegistration clears it, and
/// AddLimitNotice sets LimitReached.
/// </summary>
public static class LicenseState
{
	public static bool IsFileLimit;
	public static bool LimitReached;
	public static string InfoText = "";
	public static string WarningText = "";
	public static bool Unregistered = true;
}
