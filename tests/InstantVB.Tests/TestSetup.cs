using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
	// the program keeps its settings under App.DataFolder: the tests keep theirs in a folder of their own
	[ModuleInitializer]
	internal static void UseTemporaryDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "InstantVB.Tests." + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		// Set in the module initializer, so it is in place before any test code runs.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
	}

	// runs the program's start with the arguments and returns what it printed
	internal static string RunMain(params string[] args)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Program.Main(args);
		}
		finally
		{
			// Restored even when Main throws, so later tests write to the real console.
			Console.SetOut(console);
		}

		return output.ToString();
	}
}
