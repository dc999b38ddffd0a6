using System;
using System.IO;
using Xunit;

public class StatementTests
{
	[Fact]
	public void Explore()
	{
		foreach (string file in Directory.GetFiles("/tmp/W2", "*.cs"))
		{
			SingleFileConversion.Convert(File.ReadAllText(file), Path.GetFileName(file), "/tmp/W2", c => c.Run(), out string result, out string messages, out bool stop);
			File.WriteAllText(file + ".vb", result + "\n---MESSAGES---\n" + messages + "\n---NOTES---\n" + Notes.StatusMessage);
		}
	}
}
