using System.IO;
using System.Text;
using Xunit;

public class ProjectFileTests
{
	[Fact]
	public void TargetFolderInsideTheSourceFolderIsRefused()
	{
		string source = Directory.CreateTempSubdirectory().FullName;

		Assert.False(General.ValidTargetFolder(source, source, out string sameMessage));
		Assert.Contains("cannot be the same", sameMessage);
		Assert.False(General.ValidTargetFolder(Path.Combine(source, "VB"), source, out string insideMessage));
		Assert.Contains("cannot be within", insideMessage);
		Assert.False(Directory.Exists(Path.Combine(source, "VB")));
		Assert.True(General.ValidTargetFolder(source + "_VB", source, out _));
		Assert.True(Directory.Exists(source + "_VB"));
	}

	[Fact]
	public void CodeFileKeepsItsWindows1252Encoding()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		string source = Path.Combine(folder, "A.cs");
		string target = Path.Combine(folder, "A.vb");
		File.WriteAllBytes(source, new byte[] { (byte)'\'', (byte)' ', 0xE9, (byte)'t', 0xE9 });
		int defaultEncoding = General.InputFileEncodingDefault;
		General.InputFileEncodingDefault = 1252;
		try
		{
			General.GetCodeFromFile(source, out string code, out Encoding encoding);
			Assert.Equal("' \u00e9t\u00e9", code);

			General.PutCodeInFile(target, code, encoding);
			Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
		}
		finally
		{
			General.InputFileEncodingDefault = defaultEncoding;
		}
	}
}
