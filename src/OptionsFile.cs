using System.IO;

// an options file ('.opt'): one 'name=value' line for each setting the conversion reads
internal static class OptionsFile
{
	public static bool Load(string path)
	{
		if (!File.Exists(path))
		{
			return false;
		}

		foreach (string line in File.ReadAllLines(path))
		{
			int equalsPosition = line.IndexOf('=');
			if (equalsPosition > 0)
			{
				UserSettings.SetString(line.Substring(0, equalsPosition).Trim(), line.Substring(equalsPosition + 1).Trim());
			}
		}

		return true;
	}
}
