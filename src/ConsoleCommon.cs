/*
 * Provides console output helpers and the startup sequence for command-line runs.
 * InitializeConsoleApp prepares Registration, loads the stored registration and stops with
 * exitRequested on a rejected key or unregistered state; it then applies console settings and
 * checks the last argument for an options file. ReportProgress is the progress callback that
 * ProjectConversion passes to the code converter.
 */
using System;
using System.IO;

internal static class ConsoleCommon
{
	public static void ReportProgress(string message)
	{
		Console.WriteLine(message + "...");
	}

	public static void ReportMessage(string message)
	{
		Console.WriteLine(message);
	}

	public static void InitializeConsoleApp(string[] parameters, out bool exitRequested, out bool useOptionsFile)
	{
		Log.Write("+ InitializeConsoleApp");
		exitRequested = false;
		useOptionsFile = false;

		// These run before LoadRegistration, whose key and expiry checks call into Registration.
		Registration.Initialize();
		Registration.ReadMachineInfo();

		App.LoadRegistration(out string rejectedKey);

		if (rejectedKey.Length > 0)
		{
			Console.WriteLine(Texts.InvalidKey() + " (" + rejectedKey + "). " + Texts.ContactSupport() + ".");
			exitRequested = true;
			return;
		}

		if (LicenseState.Unregistered)
		{
			Console.WriteLine(Texts.NotRegistered());
			exitRequested = true;
			return;
		}

		ConsoleSettings.Session.Current.Apply();

		// Only the last argument is examined, and only when there are at least two. The extension
		// match ignores case, so ".OPT" also loads; any other extension leaves both flags false.
		if (parameters.Length > 1)
		{
			if (StringHelper.EndsWith(parameters[parameters.Length - 1].ToLower(), ".dat"))
			{
				Console.WriteLine("Command line conversion now only accepts the options file ('.opt' extension). You can generate this from the converter File menu in UI mode.");
				exitRequested = true;
				return;
			}

			if (StringHelper.EndsWith(parameters[parameters.Length - 1].ToLower(), ".opt"))
			{
				useOptionsFile = true;
				// GetFullPath resolves a relative path against the current directory, and the
				// trimmed argument is used.
				string optionsFile = Path.GetFullPath(parameters[parameters.Length - 1].Trim());

				if (!OptionsFile.Load(optionsFile))
				{
					Console.WriteLine($"The file {optionsFile} was not found.");
					exitRequested = true;
				}
			}
		}

		Log.Write("- InitializeConsoleApp");
	}
}
