using System;
using System.IO;
using System.Text;

// the program's log: lines are kept until Flush appends them to the log file in App.DataFolder
internal static class Log
{
	private const int FlushSize = 16384;
	private static readonly StringBuilder pending = new StringBuilder();

	public static void Write(string line)
	{
		lock (pending)
		{
			pending.Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append(' ').AppendLine(line);
			if (pending.Length > FlushSize)
			{
				Flush();
			}
		}
	}

	public static void Flush()
	{
		lock (pending)
		{
			if (pending.Length == 0 || string.IsNullOrEmpty(App.DataFolder))
			{
				return;
			}

			try
			{
				File.AppendAllText(Path.Combine(App.DataFolder, "log.txt"), pending.ToString());
			}
			catch (IOException)
			{
				return;
			}

			pending.Clear();
		}
	}
}
