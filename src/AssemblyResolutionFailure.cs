/*
 * Holds the reference name and hint path and prints them to the console as one sentence.
 */
using System;

// a project reference whose assembly file was not found
internal sealed class AssemblyResolutionFailure
{
	public string ReferenceName { get; }
	public string HintPath { get; }

	public AssemblyResolutionFailure(string referenceName, string hintPath)
	{
		ReferenceName = referenceName;
		HintPath = hintPath;
	}

	public void WriteToConsole()
	{
		// An empty HintPath leaves out the parenthesis.
		Console.WriteLine("The reference " + ReferenceName + " could not be resolved" + (HintPath.Length > 0 ? " (" + HintPath + " was not found)." : "."));
	}
}
