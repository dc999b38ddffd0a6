// STAND-IN for Instant VB's registration machinery (serial ranges, blocked keys, licence end dates),
// which is not part of this source. It knows no serial range, no end date and no override, blocks
// nothing, and records only the latest date it has seen on this machine.
using System;

internal static class Registration
{
	private const string LatestSeenSetting = "LatestSeen";

	public static string PurchaseInfo
	{
		get
		{
			return "Purchase information is not part of this build.";
		}
	}

	public static bool IsLicenseOverride
	{
		get
		{
			return false;
		}
	}

	public static long LatestSeenTicks { get; private set; }

	public static DateTime LatestSeenDate
	{
		get
		{
			return LatestSeenTicks > 0L ? new DateTime(LatestSeenTicks) : DateTime.MinValue;
		}
	}

	public static void Initialize()
	{
		LatestSeenTicks = 0L;
	}

	// the latest date seen: the later of the date recorded before and now
	public static void ReadMachineInfo()
	{
		LatestSeenTicks = Math.Max(UserSettings.GetLong(LatestSeenSetting, 0L), DateTime.Now.Ticks);
		UserSettings.SetLong(LatestSeenSetting, LatestSeenTicks);
	}

	public static void GetSerialRange(string key, out int lowestSerial, out int highestSerial)
	{
		lowestSerial = 0;
		highestSerial = 0;
	}

	public static bool IsBlockedKey(string key, string serial)
	{
		return false;
	}

	public static long GetLicenseEndTicks(string key, out bool deviceHasNoHardware, out bool extendLicenseEnd)
	{
		deviceHasNoHardware = false;
		extendLicenseEnd = false;
		return 0L;
	}
}
