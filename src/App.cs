/*
 * Keeps the converter's process-wide static state: the fixed source and target language pair, a
 * line limit for limited editions, cancellation and warning tracking, and registration and
 * license-term checks. The static constructor sets the language flags once, and the names,
 * extensions and formats below read them. LoadRegistration reads the stored key and serial from
 * UserSettings. It clears LicenseState.Unregistered only when the key is present, not deactivated,
 * accepted by IsKeyAccepted and not expired. LicenseEndDate and IsLicenseExpired share
 * registeredTicks, releaseTicks and Registration's per-key end ticks, and add spans of one year
 * and one month counted from the current date. DataFolder picks a per-user folder once, caches it
 * and creates it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

public static class App
{
	/// <summary>
	/// The only line limit that triggers the notice banners in AddLimitNotice; it also sets the
	/// width of each banner rule.
	/// </summary>
	private const int StandardLimit = 100;
	public const string Version = "24.4.18";
	/// <summary>
	/// Ticks of the release date, set in the static constructor; used for ReleaseDate,
	/// VersionDateText, the clock checks and the fallback expiry check.
	/// </summary>
	private static readonly long releaseTicks;
	/// <summary>
	/// Sentinel held by licenseKey when no key is stored or after ClearRegistration; HasLicenseKey
	/// treats it the same as an empty key.
	/// </summary>
	private const string MissingKey = "missing";
	private static string licenseKey;
	private static string serialNumber;
	/// <summary>
	/// Ticks of the stored registration date; 0 means none, and the expiry checks then skip the
	/// registration-based branches.
	/// </summary>
	private static long registeredTicks;
	private static bool hasWarnings;
	/// <summary>
	/// WarningFiles and WarningPaths are parallel: AddWarning appends to both, so the same index
	/// pairs a file name with its path.
	/// </summary>
	private static readonly List<string> warningFiles;
	private static readonly List<string> warningPaths;
	/// <summary>
	/// 0 means not read yet; LineLimit fills it on first use.
	/// </summary>
	private static int lineLimit;
	private static bool abortRequested;
	private static bool cancelRequested;
	/// <summary>
	/// Time of the first cancel request since the last ResetCancel; RequestCancel measures the
	/// five-second escalation from it.
	/// </summary>
	private static DateTime? cancelTime;
	/// <summary>
	/// Set by TimedOut on the first call of a pass; later calls measure elapsed time from it.
	/// </summary>
	private static DateTime passStartTime;

	public static bool IsInstantCSharp { get; }
	public static bool IsInstantVB { get; }
	public static bool IsJavaToCSharp { get; }
	public static bool IsJavaToCPlusPlus { get; }
	public static bool IsJavaToPython { get; }
	public static bool IsCPlusPlusToCSharp { get; }
	public static bool IsCPlusPlusToJava { get; }
	public static bool IsCPlusPlusToPython { get; }
	public static bool IsCSharpToCPlusPlus { get; }
	public static bool IsCSharpToJava { get; }
	public static bool IsCSharpToPython { get; }
	public static bool SourceIsVB { get; }
	public static bool SourceIsCPlusPlus { get; }
	public static bool SourceIsJava { get; }
	public static bool SourceIsCSharp { get; }
	public static bool TargetIsVB { get; }
	public static bool TargetIsCPlusPlus { get; }
	public static bool TargetIsJava { get; }
	public static bool TargetIsCSharp { get; }
	public static bool TargetIsPython { get; }
	public static bool InvolvesVB { get; }
	public static bool InvolvesCPlusPlus { get; }
	public static bool InvolvesJava { get; }
	public static bool InvolvesCSharp { get; }
	public static bool IsJavaOrCPlusPlusConverter { get; }

	/// <summary>
	/// Only IsInstantVB, SourceIsCSharp and TargetIsVB become true; every other language flag keeps
	/// its default false. The Involves* and IsJavaOrCPlusPlusConverter flags are get-only, so they
	/// are derived here after the base flags are set and never change. With these settings
	/// InvolvesVB and InvolvesCSharp are true, and the other derived flags are false.
	/// </summary>
	static App()
	{
		releaseTicks = 638490248903158885L;
		licenseKey = "";
		serialNumber = "";
		warningFiles = new List<string>();
		warningPaths = new List<string>();
		cancelTime = null;
		IsInstantVB = true;
		SourceIsCSharp = true;
		TargetIsVB = true;
		InvolvesVB = SourceIsVB || TargetIsVB;
		InvolvesCPlusPlus = SourceIsCPlusPlus || TargetIsCPlusPlus;
		InvolvesJava = SourceIsJava || TargetIsJava;
		InvolvesCSharp = SourceIsCSharp || TargetIsCSharp;
		IsJavaOrCPlusPlusConverter = IsJavaToCSharp || IsCSharpToJava || IsJavaToCPlusPlus || IsCSharpToCPlusPlus;
	}

	public static DateTime ReleaseDate
	{
		get
		{
			return new DateTime(releaseTicks);
		}
	}

	public static string CompanyName
	{
		get
		{
			return "Contoso Labs";
		}
	}

	/// <summary>
	/// The first true flag in this order wins, and an empty string is returned when none is set;
	/// with the constructor's flags this resolves through IsInstantVB.
	/// </summary>
	public static string ProductName
	{
		get
		{
			if (IsCPlusPlusToCSharp)
			{
				return "C++ to C# Converter";
			}
			else if (IsCPlusPlusToJava)
			{
				return "C++ to Java Converter";
			}
			else if (IsCPlusPlusToPython)
			{
				return "C++ to Python Converter";
			}
			else if (IsCSharpToCPlusPlus)
			{
				return "C# to C++ Converter";
			}
			else if (IsCSharpToJava)
			{
				return "C# to Java Converter";
			}
			else if (IsCSharpToPython)
			{
				return "C# to Python Converter";
			}
			else if (IsInstantCSharp)
			{
				return "Instant C#";
			}
			else if (IsInstantVB)
			{
				return "Instant VB";
			}
			else if (IsJavaToCPlusPlus)
			{
				return "Java to C++ Converter";
			}
			else if (IsJavaToCSharp)
			{
				return "Java to C# Converter";
			}
			else if (IsJavaToPython)
			{
				return "Java to Python Converter";
			}

			return "";
		}
	}

	/// <summary>
	/// This is the process's current working directory, not the executable's location, so
	/// HelpFilePath depends on where the process was started.
	/// </summary>
	private static string ApplicationFolder
	{
		get
		{
			return Environment.CurrentDirectory;
		}
	}

	public static string HelpFilePath
	{
		get
		{
			if (IsCPlusPlusToCSharp) // C++ to C#
			{
				return ApplicationFolder + "\\cplusplus-to-csharp-help.html";
			}
			else if (IsCPlusPlusToJava) // C++ to Java
			{
				return ApplicationFolder + "\\cplusplus-to-java-help.html";
			}
			else if (IsCPlusPlusToPython) // C++ to Python
			{
				return ApplicationFolder + "\\cplusplus-to-python-help.html";
			}
			else if (IsCSharpToCPlusPlus) // C# to C++
			{
				return ApplicationFolder + "\\csharp-to-cplusplus-help.html";
			}
			else if (IsCSharpToJava) // C# to Java
			{
				return ApplicationFolder + "\\csharp-to-java-help.html";
			}
			else if (IsCSharpToPython) // C# to Python
			{
				return ApplicationFolder + "\\csharp-to-python-help.html";
			}
			else if (IsInstantCSharp) // Instant C#
			{
				return ApplicationFolder + "\\instant-csharp-help.html";
			}
			else if (IsInstantVB) // Instant VB
			{
				return ApplicationFolder + "\\instant-vb-help.html";
			}
			else if (IsJavaToCPlusPlus) // Java to C++
			{
				return ApplicationFolder + "\\java-to-cplusplus-help.html";
			}
			else if (IsJavaToCSharp) // Java to C#
			{
				return ApplicationFolder + "\\java-to-csharp-help.html";
			}
			else if (IsJavaToPython) // Java to Python
			{
				return ApplicationFolder + "\\java-to-python-help.html";
			}

			return "";
		}
	}

	/// <summary>
	/// Parses the decoded text once and caches it in lineLimit; int.Parse throws if the decoded
	/// text is not an integer.
	/// </summary>
	private static int LineLimit
	{
		get
		{
			if (lineLimit == 0)
			{
				lineLimit = int.Parse(KeyCodec.Decode(KeyCodec.Unscramble("goezWzaotioD")));
			}

			return lineLimit;
		}
	}

	/// <summary>
	/// The ending picks per-file or per-snippet wording from LicenseState.IsFileLimit.
	/// </summary>
	public static string LimitDescription
	{
		[DebuggerHidden]
		get
		{
			string description = "The " + Texts.EditionName() + " of " + ProductName + " " + Texts.LimitText()
							   + " to " + LineLimit.ToString() + " ";

			if (LicenseState.IsFileLimit)
			{
				return description + Texts.LinesPerFile() + ".";
			}
			else
			{
				return description + Texts.LinesPerSnippet() + ".";
			}
		}
	}

	/// <summary>
	/// Returns true without changing code when the limit differs from StandardLimit. Within the
	/// limit it returns false. Past the limit it sets LimitReached, prepends a header banner and
	/// appends a footer banner. With a limit of 100, lineCount 101 adds both banners and returns
	/// true, while lineCount 100 returns false.
	/// </summary>
	[DebuggerHidden]
	internal static bool AddLimitNotice(int lineCount, StringBuilder code)
	{
		if (LineLimit != StandardLimit)
		{
			return true;
		}

		if (lineCount > LineLimit)
		{
			LicenseState.LimitReached = true;

			// Each banner rule is StandardLimit '=' characters, so 100 wide.
			int dashCount = StandardLimit;

			// commenting is appropriate for the file format
			string comment;
			// Python targets get '#' directly; other targets take the line-comment token from
			// CodeComments.
			if (TargetIsPython)
			{
				comment = "#";
			}
			else
			{
				comment = CodeComments.LineCommentToken;
			}

			string headerMessage = comment + " " + "".PadRight(dashCount, '=') + "\r\n" + comment + " " + LimitDescription + "\r\n\r\n" + comment + " "
							+ Texts.PurchaseLabel() + ":\r\n" + comment + " " + Registration.PurchaseInfo + "\r\n" + comment + " "
							+ "".PadRight(dashCount, '=') + "\r\n\r\n";

			// Insert at index 0 places the header before the existing code, and the footer is
			// appended after it, so the code ends up framed by both.
			code.Insert(0, headerMessage);

			string footerMessage = "\r\n\r\n" + comment + " " + "".PadRight(dashCount, '=') + "\r\n" + comment + " " + Texts.FreeEditionNotice() + " of " + ProductName + ".\r\n\r\n"
							+ comment + " " + Texts.PurchaseLabel() + ":\r\n" + comment + " " + Registration.PurchaseInfo + "\r\n" + comment + " "
							+ "".PadRight(dashCount, '=') + "\r\n";

			code.Append(footerMessage);

			return true;
		}

		return false;
	}

	public static string HelperClassPackageName
	{
		get
		{
			return "contoso";
		}
	}

	public static void RequestAbort()
	{
		abortRequested = true;
	}

	/// <summary>
	/// ResetCancel clears only cancelRequested, so once RequestAbort sets abortRequested, this
	/// stays true for the rest of the process.
	/// </summary>
	public static bool IsCancelled
	{
		get
		{
			if (cancelRequested || abortRequested)
			{
				return true;
			}
			return false;
		}
	}

	internal static bool HasWarnings
	{
		get
		{
			return hasWarnings;
		}
	}

	/// <summary>
	/// No de-duplication is done: a file added twice appears twice in both lists.
	/// </summary>
	internal static void AddWarning(string fileName, string path)
	{
		hasWarnings = true;
		warningFiles.Add(fileName);
		warningPaths.Add(path);
	}

	/// <summary>
	/// Returns the live list as a read-only view, so later AddWarning and ResetCancel calls show
	/// through a reference kept by a caller.
	/// </summary>
	public static IReadOnlyList<string> WarningFiles
	{
		get
		{
			return warningFiles;
		}
	}

	public static IReadOnlyList<string> WarningPaths
	{
		get
		{
			return warningPaths;
		}
	}

	// the time one final pass may take, in seconds (user setting; 0: no limit)
	internal static int ConversionTimeLimit
	{
		get
		{
			// Falls back to 300 seconds when the setting is absent; the setting is read again on
			// every access.
			return UserSettings.GetInt("conversion_time_limit", 300);
		}
	}

	// the time limit check of a final pass, called once per converted line with the count of calls so far: the first
	// call starts the clock; past the limit a note ends output and the pass stops
	internal static bool TimedOut(int callCount, StringBuilder output)
	{
		// A callCount of 1 restarts the clock and never times out. With a limit of 300, a call
		// made 301 seconds later appends the stop note and returns true. A limit of 0 never times
		// out.
		if (callCount == 1)
		{
			passStartTime = DateTime.Now;
			return false;
		}

		if (ConversionTimeLimit == 0 || (DateTime.Now - passStartTime).TotalSeconds <= ConversionTimeLimit)
		{
			return false;
		}

		output.Append("\r\n" + CodeComments.LineCommentToken + Options.ConversionOptions.TaskMessage + "the conversion stopped here: it took longer than " + ConversionTimeLimit + " seconds");
		return true;
	}

	/// <summary>
	/// The first request records cancelTime. A later request more than five seconds after that
	/// first one sets forceExit, while requests inside the five seconds do not. cancelTime is not
	/// moved by later requests, and the log is flushed on every call.
	/// </summary>
	public static void RequestCancel(out bool forceExit)
	{
		forceExit = false;
		cancelRequested = true;

		if (!cancelTime.HasValue)
		{
			cancelTime = DateTime.Now;
		}
		else if ((DateTime.Now - cancelTime.Value).TotalSeconds > 5)
		{
			forceExit = true;
		}

		Log.Flush();
	}

	/// <summary>
	/// Also clears the warnings, so it resets the per-run state; abortRequested is left as it is.
	/// </summary>
	public static void ResetCancel()
	{
		cancelRequested = false;
		cancelTime = null;
		hasWarnings = false;
		warningFiles.Clear();
		warningPaths.Clear();
	}

	public static string VersionDateText
	{
		get
		{
			return "Current version date: " + new DateTime(releaseTicks).ToLongDateString();
		}
	}

	/// <summary>
	/// False both for an empty key and for the MissingKey sentinel.
	/// </summary>
	public static bool HasLicenseKey
	{
		get
		{
			return licenseKey.Length > 0 && licenseKey != MissingKey;
		}
	}

	[DebuggerHidden]
	public static string LicenseKey // by client registration window
	{
		get
		{
			return licenseKey;
		}
	}

	[DebuggerHidden]
	public static string SerialNumber // by client registration window
	{
		get
		{
			return serialNumber;
		}
	}

	/// <summary>
	/// The current key is stored as rejected before ClearRegistration replaces licenseKey with the
	/// sentinel; reversing the order would store the sentinel instead. IsKeyAccepted then refuses
	/// that key later.
	/// </summary>
	[DebuggerHidden]
	public static void DeactivateLicense()
	{
		UserSettings.SetBool(Texts.DeactivatedSetting(), true);

		UserSettings.SetString(Texts.RejectedKeySetting(), licenseKey);

		ClearRegistration();
	}

	[DebuggerHidden]
	public static bool IsDeactivated
	{
		get
		{
			return UserSettings.GetBool(Texts.DeactivatedSetting(), false);
		}
	}

	/// <summary>
	/// Uses the sentinel, not an empty string, and removes all three stored registration settings.
	/// </summary>
	[DebuggerHidden]
	private static void ClearRegistration()
	{
		licenseKey = MissingKey;
		serialNumber = "";
		registeredTicks = 0L;

		UserSettings.Remove(Texts.LicenseKeySetting());
		UserSettings.Remove(Texts.SerialNumberSetting());
		UserSettings.Remove(Texts.RegistrationDateSetting());
	}

	/// <summary>
	/// Stops early, leaving LicenseState.Unregistered at its current value, when no key is stored,
	/// when the license is deactivated, or when it is expired. rejectedKey is filled only when
	/// IsKeyAccepted fails, and in that case the stored registration is also cleared.
	/// </summary>
	[DebuggerHidden]
	public static void LoadRegistration(out string rejectedKey)
	{
		rejectedKey = "";

		serialNumber = UserSettings.GetString(Texts.SerialNumberSetting(), "");
		licenseKey = UserSettings.GetString(Texts.LicenseKeySetting(), MissingKey);

		if (licenseKey == MissingKey)
		{
			return;
		}

		if (IsDeactivated)
		{
			return;
		}

		if (!IsKeyAccepted(licenseKey, serialNumber))
		{
			rejectedKey = licenseKey;
			ClearRegistration();
			return;
		}

		// Loaded only after the key passes, because IsLicenseExpired reads registeredTicks.
		registeredTicks = UserSettings.GetLong(Texts.RegistrationDateSetting(), 0L);

		if (IsLicenseExpired)
		{
			return;
		}

		LicenseState.Unregistered = false;
	}

	/// <summary>
	/// Stores the key and serial as given, without validation, and stamps the current time as the
	/// registration date.
	/// </summary>
	[DebuggerHidden]
	public static void SaveRegistration(string key, string serial)
	{
		licenseKey = key;
		serialNumber = serial;
		registeredTicks = DateTime.Now.Ticks;

		UserSettings.SetString(Texts.LicenseKeySetting(), licenseKey);
		UserSettings.SetString(Texts.SerialNumberSetting(), serialNumber);
		UserSettings.SetLong(Texts.RegistrationDateSetting(), registeredTicks);
	}

	/// <summary>
	/// Accepts when either range bound is 0 or less, when the serial is not an integer, or when it
	/// lies inside the inclusive range. For a range of 100–200, "150" passes, "250" fails and "abc"
	/// passes.
	/// </summary>
	[DebuggerHidden]
	private static bool IsSerialInRange(string key, string serial)
	{
		Registration.GetSerialRange(key, out int lowestSerial, out int highestSerial);

		return lowestSerial <= 0 || highestSerial <= 0 || !int.TryParse(serial, out int serialValue) || serialValue >= lowestSerial && serialValue <= highestSerial;
	}

	/// <summary>
	/// Checks run in order: an empty key, a key stored as rejected, a blocked key, then key
	/// validity. A blocked key is written as rejected, so later calls stop at the second check
	/// without calling Registration.IsBlockedKey again.
	/// </summary>
	[DebuggerHidden]
	private static bool IsKeyAccepted(string key, string serial)
	{
		if (key.Length == 0)
		{
			return false;
		}

		if (UserSettings.GetString(Texts.RejectedKeySetting(), "") == key)
		{
			return false;
		}

		if (Registration.IsBlockedKey(key, serial))
		{
			UserSettings.SetString(Texts.RejectedKeySetting(), key);
			return false;
		}

		return KeyCodec.IsValidKey(key);
	}

	/// <summary>
	/// With positive end ticks, one fixed serial and key-fragment pair returns a fixed date.
	/// Otherwise, a registration dated before the key's end plus one month runs one year from
	/// registration; for example, a registration ten days after the key's end date falls inside
	/// that month. Any other case runs one year plus one month from the key's end. Without end
	/// ticks, only extendLicenseEnd yields a date, counted from registration; DateTime.MinValue
	/// means no date.
	/// </summary>
	[DebuggerHidden]
	public static DateTime LicenseEndDate
	{
		get
		{
			if (HasLicenseKey)
			{
				long endTicks = Registration.GetLicenseEndTicks(licenseKey, out bool deviceHasNoHardware, out bool extendLicenseEnd);

				if (endTicks > 0L)
				{
					if (serialNumber == "13383" && StringHelper.Contains(licenseKey, "86341KV"))
					{
						return new DateTime(2024, 11, 4);
					}

					DateTime today = DateTime.Now;
					// The span is one calendar month from now, so its length is 28 to 31 days
					// depending on the current date.
					long todayToLicenseEndTicksDifference = new DateTime(today.AddMonths(1).Ticks).Ticks - new DateTime(DateTime.Now.Ticks).Ticks;

					if (registeredTicks > 0L && registeredTicks < endTicks + todayToLicenseEndTicksDifference)
					{
						return new DateTime(registeredTicks + OneYearTicks);
					}
					else
					{
						return new DateTime(endTicks + OneYearTicks + todayToLicenseEndTicksDifference);
					}
				}
				else // either a date couldn't be found or the license is expired
				{
					if (extendLicenseEnd)
					{
						return new DateTime(registeredTicks + OneYearTicks);
					}
				}
			}

			return DateTime.MinValue;
		}
	}

	/// <summary>
	/// Empty when there is no end date; the tense comes from IsLicenseExpired, whose one-day
	/// allowance can make the text say "expires" for a date already passed by less than a day.
	/// </summary>
	[DebuggerHidden]
	public static string LicenseEndText
	{
		get
		{
			DateTime endDate = LicenseEndDate;

			if (endDate == DateTime.MinValue)
			{
				return "";
			}

			if (IsLicenseExpired) // license end has passed
			{
				return "Your one-year subscription license expired on " + endDate.ToLongDateString() + ".";
			}

			return "Your one-year subscription license expires on " + endDate.ToLongDateString() + ".";
		}
	}

	/// <summary>
	/// Compares the latest time recorded by Registration with the release ticks; the variant below
	/// allows three days past release.
	/// </summary>
	[DebuggerHidden]
	public static bool IsClockAfterRelease
	{
		get
		{
			return Registration.LatestSeenTicks > releaseTicks;
		}
	}

	[DebuggerHidden]
	public static bool IsClockWellAfterRelease
	{
		get
		{
			System.DateTime productReleaseDate = new DateTime(releaseTicks);
			System.DateTime dateWithAllowedDifference = productReleaseDate.AddDays(3);

			return Registration.LatestSeenTicks > dateWithAllowedDifference.Ticks; // three days allowed difference
		}
	}

	/// <summary>
	/// The length of the year starting now, which is 365 or 366 days in ticks, computed afresh on
	/// each read.
	/// </summary>
	private static long OneYearTicks
	{
		get
		{
			DateTime today = DateTime.Now;
			long endTicks = new DateTime(today.AddYears(1).Ticks).Ticks;
			today = DateTime.Now;
			return endTicks - new DateTime(today.Ticks).Ticks;
		}
	}

	/// <summary>
	/// No key, or a Registration override, means not expired. With positive end ticks, it mirrors
	/// LicenseEndDate's branches and adds one day of allowance. Without them, a device with no
	/// hardware counts as expired. Otherwise, with a registration date, the license is expired when
	/// either the latest seen date or the release date lies past registration plus one year and one
	/// month.
	/// </summary>
	[DebuggerHidden]
	public static bool IsLicenseExpired
	{
		get
		{
			if (HasLicenseKey)
			{
				if (Registration.IsLicenseOverride)
				{
					return false;
				}

				long todayToLicenseEndTicksDifference = new DateTime(DateTime.Now.AddMonths(1).Ticks).Ticks - new DateTime(DateTime.Now.Ticks).Ticks;
				bool deviceHasNoHardware, extendLicenseEnd;
				long endTicks = Registration.GetLicenseEndTicks(licenseKey, out deviceHasNoHardware, out extendLicenseEnd);

				if (endTicks > 0L)
				{
					if (serialNumber == "13383" && StringHelper.Contains(licenseKey, "86341KV"))
					{
						DateTime now = DateTime.Now;
						long nowTicks = now.Ticks;
						now = new DateTime(2024, 11, 4);
						if (nowTicks > new System.DateTime(now.Ticks).Ticks)
						{
							return true;
						}
						else
						{
							return false;
						}
					}

					// One day in ticks, added as allowance to both end-tick branches.
					long fromLoadedTicks = new DateTime(DateTime.Now.AddDays(1).Ticks).Ticks - new DateTime(DateTime.Now.Ticks).Ticks; // one day allowed difference
					DateTime now2;

					if (registeredTicks > 0L && registeredTicks < endTicks + todayToLicenseEndTicksDifference)
					{
						now2 = DateTime.Now;
						if (now2.Ticks > (registeredTicks + OneYearTicks + fromLoadedTicks))
						{
							return true;
						}
					}
					else
					{
						now2 = DateTime.Now;
						if (now2.Ticks > (endTicks + OneYearTicks + todayToLicenseEndTicksDifference + fromLoadedTicks)) // one day allowed difference
						{
							return true;
						}
					}
				}
				else // either a date couldn't be found or the license expired
				{
					if (deviceHasNoHardware)
					{
						return true;
					}

					if (registeredTicks > 0L)
					{
						// DateTime.MinValue means no date was recorded, and then only the
						// release-date check below applies.
						if (Registration.LatestSeenDate != System.DateTime.MinValue)
						{
							System.DateTime now3 = Registration.LatestSeenDate;
							if (now3.Ticks > (registeredTicks + OneYearTicks + todayToLicenseEndTicksDifference))
							{
								return true; // license expired
							}
						}
						// A build released more than a year and a month after registration counts
						// as expired, whatever the current clock says.
						if (releaseTicks > (registeredTicks + OneYearTicks + todayToLicenseEndTicksDifference))
						{
							return true; // license expired
						}
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// The checks short-circuit left to right, so IsKeyAccepted can store a blocked key as rejected
	/// before the range and deactivation checks run.
	/// </summary>
	[DebuggerHidden]
	public static bool IsValidRegistration(string key, string serial)
	{
		return IsKeyAccepted(key, serial) && IsSerialInRange(key, serial) && !IsDeactivated;
	}

	/// <summary>
	/// The first true target flag in this order wins; with none set, it returns FooCode.
	/// </summary>
	public static CodeFormat TargetFormat
	{
		get
		{
			if (TargetIsCSharp) // C#
			{
				return CodeFormat.CSharpCode;
			}
			else if (TargetIsVB) // Visual Basic
			{
				return CodeFormat.VBCode;
			}
			else if (TargetIsJava) // Java
			{
				return CodeFormat.JavaCode;
			}
			else if (TargetIsCPlusPlus) // C++
			{
				return CodeFormat.CPlusCode;
			}
			else if (TargetIsPython) // Python
			{
				return CodeFormat.PythonCode;
			}
			else // No File Format
			{
				return CodeFormat.FooCode;
			}
		}
	}

	public static CodeFormat SourceFormat
	{
		get
		{
			if (SourceIsCSharp) // C#
			{
				return CodeFormat.CSharpCode;
			}
			else if (SourceIsVB) // Visual Basic
			{
				return CodeFormat.VBCode;
			}
			else if (SourceIsJava) // Java
			{
				return CodeFormat.JavaCode;
			}
			else if (SourceIsCPlusPlus) // C++
			{
				return CodeFormat.CPlusCode;
			}
			else // No file format
			{
				return CodeFormat.FooCode;
			}
		}
	}

	public static string SourceLanguageName
	{
		get
		{
			if (SourceIsCSharp) // C#
			{
				return "C#";
			}
			else if (SourceIsVB) // VB
			{
				return "VB";
			}
			else if (SourceIsJava) // Java
			{
				return "Java";
			}
			else if (SourceIsCPlusPlus) // C++
			{
				return "C++";
			}
			else // No file format
			{
				return "";
			}
		}
	}

	public static string TargetLanguageName
	{
		get
		{
			if (TargetIsCSharp) // C#
			{
				return "C#";
			}
			else if (TargetIsVB) // Visual Basic
			{
				return "VB";
			}
			else if (TargetIsJava) // Java
			{
				return "Java";
			}
			else if (TargetIsCPlusPlus) // C++
			{
				return "C++";
			}
			else if (TargetIsPython) // Python
			{
				return "Python";
			}
			else // No File Format
			{
				return "";
			}
		}
	}

	/// <summary>
	/// A C++ source, or no source flag, yields an empty string.
	/// </summary>
	public static string SourceFileExtension
	{
		get
		{
			if (SourceIsCSharp) // C#
			{
				return ".cs";
			}
			else if (SourceIsVB) // VB
			{
				return ".vb";
			}
			else if (SourceIsJava) // Java
			{
				return ".java";
			}

			return "";
		}
	}

	/// <summary>
	/// A C++ target and the no-target case both return an empty string.
	/// </summary>
	public static string TargetFileExtension
	{
		get
		{
			if (TargetIsCSharp) // C#
			{
				return ".cs";
			}
			else if (TargetIsVB) // Visual Basic
			{
				return ".vb";
			}
			else if (TargetIsJava) // Java
			{
				return ".java";
			}
			else if (TargetIsCPlusPlus) // C++
			{
			}
			else if (TargetIsPython) // Python
			{
				return ".py";
			}

			return "";
		}
	}

	public static string SourceProjectExtension
	{
		get
		{
			if (SourceIsCSharp) // C#
			{
				return ".csproj";
			}
			else if (SourceIsVB) // VB
			{
				return ".vbproj";
			}
			else // No file format
			{
				return "";
			}
		}
	}

	public static string TargetProjectExtension
	{
		get
		{
			if (TargetIsCSharp) // C#
			{
				return ".csproj";
			}
			else if (TargetIsVB) // Visual Basic
			{
				return ".vbproj";
			}
			else // No File Format
			{
				return "";
			}
		}
	}

	/// <summary>
	/// Null until a folder is found; if all three special folders fail, it stays null, and
	/// DataFolder retries on every read and returns null.
	/// </summary>
	private static string dataFolder;


	/// <summary>
	/// Tries the roaming, then local, then common application-data folder, and moves on only when
	/// the previous one is empty or throws. The chosen folder is cached and created if missing.
	/// </summary>
	public static string DataFolder
	{
		get
		{
			if (dataFolder != null)
			{
				return dataFolder;
			}

			// Starts with a separator because it is appended directly to the special folder path.
			string path = Path.DirectorySeparatorChar + CompanyName + " Inc" + Path.DirectorySeparatorChar + ProductName;

			bool errorWithPath = false;

			// Try the Roaming Data folder.  Throws an exception if this folder doesn't exist for this computer.
			try
			{
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

				if (String.IsNullOrEmpty(folder))
				{
					errorWithPath = true;
				}
				else
				{
					dataFolder = folder + path;
				}
			}
			catch
			{
				errorWithPath = true;
			}

			// If there's a problem getting the Roaming Data folder use the Local Data folder.
			if (errorWithPath)
			{
				bool errorWithLocalPath = false;

				// Try the Local Data folder.  Throws an exception if this folder doesn't exist for this computer.
				try
				{
					string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

					if (String.IsNullOrEmpty(folder))
					{
						errorWithLocalPath = true;
					}
					else
					{
						dataFolder = folder + path;
					}
				}
				catch
				{
					errorWithLocalPath = true;
				}

				if (errorWithLocalPath)
				{
					// Try the Common Data folder.  Throws an exception if this folder doesn't exist for this computer.
					try
					{
						string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

						if (!String.IsNullOrEmpty(folder))
						{
							dataFolder = folder + path;
						}
					}
					catch
					{
					}
				}
			}

			// Ensure the directory exists.
			if (!String.IsNullOrEmpty(dataFolder) && !Directory.Exists(dataFolder))
			{
				Directory.CreateDirectory(dataFolder);
			}

			return dataFolder;
		}
	}
}
