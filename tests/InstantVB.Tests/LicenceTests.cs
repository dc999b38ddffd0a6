/*
 * Runs the program's entry point on a one-class C# file through TestSetup.RunMain and checks the
 * licence message it prints; neither run writes the .vb file.
 */
using System.IO;
using Xunit;

public class LicenceTests
{
	[Fact]
	public void StartWithNothingRegisteredEndsWithNotRegisteredMessage()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		string source = Path.Combine(folder, "A.cs");
		File.WriteAllText(source, "class A { }");
		string target = Path.Combine(folder, "A.vb");

		string output = TestSetup.RunMain(source, target);

		Assert.Contains(Texts.NotRegistered(), output);
		Assert.False(File.Exists(target));
	}

	[Fact]
	public void StoredKeyThatIsRefusedGivesInvalidKeyMessage()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		string source = Path.Combine(folder, "A.cs");
		File.WriteAllText(source, "class A { }");
		string target = Path.Combine(folder, "A.vb");
		// The key is stored before the run. The last assertion expects the refused key to be gone
		// from the settings afterwards, because reading it back returns the given default.
		UserSettings.SetString(Texts.LicenseKeySetting(), "ABCDE-12345-FGHIJ");

		string output = TestSetup.RunMain(source, target);

		Assert.Contains(Texts.InvalidKey() + " (ABCDE-12345-FGHIJ)", output);
		Assert.DoesNotContain(Texts.NotRegistered(), output);
		Assert.False(File.Exists(target));
		Assert.Equal("missing", UserSettings.GetString(Texts.LicenseKeySetting(), "missing"));
	}
}
