/*
 * Keeps named string settings in a dictionary that is loaded from a JSON file on first access and
 * rewritten whole after each change. Typed getters parse the stored string and fall back to the
 * caller's default, while typed setters format the value (ints and longs in invariant culture) and
 * go through SetString, which saves. Recent conversions are stored as one newline-joined setting.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

// the user's settings, kept in settings.json in App.DataFolder: a value set in one run is read in the next
internal static class UserSettings
{
	private static Dictionary<string, string> values;

	private static string FilePath
	{
		get
		{
			return Path.Combine(App.DataFolder, "settings.json");
		}
	}

	private static Dictionary<string, string> Values
	{
		get
		{
			// The first access loads the file; calling Load directly later rereads it and replaces
			// the cached values.
			if (values == null)
			{
				Load();
			}

			return values;
		}
	}

	public static void Load()
	{
		values = new Dictionary<string, string>();

		if (File.Exists(FilePath))
		{
			try
			{
				// If the file holds JSON null, the empty dictionary is kept; after a JsonException
				// it also stays empty.
				values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
			}
			catch (JsonException)
			{
				Log.Write("settings file could not be read: " + FilePath);
			}
		}
	}

	private static void Save()
	{
		File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}

	public static string GetString(string name, string defaultValue)
	{
		string value;
		if (Values.TryGetValue(name, out value))
		{
			return value;
		}

		return defaultValue;
	}

	public static void SetString(string name, string value)
	{
		Values[name] = value;
		Save();
	}

	public static bool GetBool(string name, bool defaultValue)
	{
		bool value;
		// A missing name comes back as "", which fails to parse, so the default is returned.
		if (bool.TryParse(GetString(name, ""), out value))
		{
			return value;
		}

		return defaultValue;
	}

	public static void SetBool(string name, bool value)
	{
		SetString(name, value.ToString());
	}

	public static int GetInt(string name, int defaultValue)
	{
		int value;
		if (int.TryParse(GetString(name, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}

		return defaultValue;
	}

	public static void SetInt(string name, int value)
	{
		SetString(name, value.ToString(CultureInfo.InvariantCulture));
	}

	public static long GetLong(string name, long defaultValue)
	{
		long value;
		if (long.TryParse(GetString(name, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}

		return defaultValue;
	}

	public static void SetLong(string name, long value)
	{
		SetString(name, value.ToString(CultureInfo.InvariantCulture));
	}

	public static void Remove(string name)
	{
		// Writes the file only when the name was actually present.
		if (Values.Remove(name))
		{
			Save();
		}
	}

	private const string RecentConversionsKey = "recent_conversions";
	private const int RecentConversionCount = 10;

	// the latest conversions, newest first, one a line: source, target and the seconds taken (the time parts are differences of times of day)
	public static void AddRecentConversion(string source, string target, int hours, int minutes, int seconds)
	{
		int totalSeconds = hours * 3600 + minutes * 60 + seconds;
		// A negative total is taken as a span across midnight, so one day is added: 0 h, -1 min,
		// 30 s gives -30, then 86370.
		if (totalSeconds < 0)
		{
			totalSeconds += 24 * 3600;
		}

		List<string> entries = new List<string>();
		entries.Add(source + "|" + target + "|" + totalSeconds.ToString(CultureInfo.InvariantCulture));
		// Older entries follow the new one, skipping blanks and any with the same source and
		// target, until ten lines are kept.
		foreach (string entry in GetString(RecentConversionsKey, "").Split('\n'))
		{
			if (entry.Length > 0 && entries.Count < RecentConversionCount && !entry.StartsWith(source + "|" + target + "|"))
			{
				entries.Add(entry);
			}
		}
		SetString(RecentConversionsKey, string.Join("\n", entries));
	}
}
