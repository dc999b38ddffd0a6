/// <summary>
/// Sets up the console from the arguments, runs the conversion unless setup requested exit, then
/// flushes the log.
/// </summary>
internal static class Program
{
	public static void Main(string[] args)
	{
		bool exitRequested;
		bool useOptionsFile;
		ConsoleCommon.InitializeConsoleApp(args, out exitRequested, out useOptionsFile);

		if (!exitRequested)
		{
			ConsoleConversion.Run(args, useOptionsFile);
		}

		Log.Flush();
	}
}
