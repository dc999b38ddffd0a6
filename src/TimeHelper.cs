using System;

internal static class TimeHelper
{
	// the hours, minutes and seconds of the time of day now
	public static void GetTimeParts(out int hours, out int minutes, out int seconds)
	{
		// Read once, so all three parts come from the same moment.
		DateTime now = DateTime.Now;
		hours = now.Hour;
		minutes = now.Minute;
		seconds = now.Second;
	}
}
