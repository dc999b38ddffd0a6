using System.Collections.Generic;

// source lines that the source language continues on the next line (VB: " _" at the end) joined into one
internal static class LineJoiner
{
	// a continued line takes in the lines that continue it, which are marked "ignore"; C# has no line continuation
	public static void JoinContinuationLines(List<string> lines)
	{
		if (!App.SourceIsVB)
		{
			return;
		}

		for (int i = 0; i < lines.Count - 1; i++)
		{
			int first = i;

			while (i < lines.Count - 1 && lines[first].TrimEnd().EndsWith(" _", System.StringComparison.Ordinal))
			{
				i++;
				lines[first] = lines[first].TrimEnd().TrimEnd('_').TrimEnd() + " " + lines[i].Trim();
				lines[i] = "ignore";
			}
		}
	}
}
