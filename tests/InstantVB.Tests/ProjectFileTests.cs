/*
 * Checks how the C#-to-VB converter rewrites project-level files: solution project lines, web info
 * files, project file text, target-folder checks and code-file encodings. Each test builds its
 * input inline or in a new temp folder, calls one conversion helper and checks the rewritten text,
 * the out values or the files on disk. The encoding test changes the shared static
 * General.InputFileEncodingDefault and restores it in a finally block, so later tests see the
 * original default.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

public class ProjectFileTests
{
	[Fact]
	public void SolutionProjectLinePointsAtTheVBProject()
	{
		string solution = "Microsoft Visual Studio Solution File, Format Version 12.00\r\n"
			+ "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\r\n"
			+ "EndProject";
		List<string> projects = new List<string>();
		List<string> subfolders = new List<string>();

		// The solution text is rewritten in place, while projects gets the original .csproj path
		// and subfolders gets its folder.
		Find.FindProjectReferences(ref solution, projects, subfolders);

		Assert.Contains("\"App\\App.vbproj\"", solution);
		Assert.Contains("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", solution);
		Assert.DoesNotContain("FAE04EC0", solution);
		// Backslashes are replaced so the check holds whichever separator the recorded path uses.
		Assert.Equal("App/App.csproj", Assert.Single(projects).Replace('\\', '/'));
		Assert.Equal(new[] { "App" }, subfolders);
	}

	[Fact]
	public void WebInfoFilePointsAtTheVBProjectInTheTargetFolder()
	{
		string script = "<VisualStudioUNCWeb>\r\n  <Web URLPath = \"http://localhost/WebApp/WebApp.csproj\" />\r\n</VisualStudioUNCWeb>";
		string file = "WebApp.csproj.webinfo";

		// The URL's folder segment takes the target folder's last name, and both the URL and the
		// file name switch to .vbproj. Example: WebApp/WebApp.csproj with target /out/WebApp_VB
		// becomes WebApp_VB/WebApp.vbproj.
		Find.ReplaceForConvertWebInfo(ref script, out string configFileName, ref file, "/src/WebApp", "/out/WebApp_VB");

		Assert.Contains("\"http://localhost/WebApp_VB/WebApp.vbproj\"", script);
		Assert.Equal("http://localhost/WebApp_VB/WebApp.vbproj", configFileName);
		Assert.Equal("WebApp.vbproj.webinfo", file);
	}

	[Fact]
	public void CSharpProjectTextBecomesVBProjectText()
	{
		string project = "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n"
			+ "  <PropertyGroup>\r\n    <OutputType>Exe</OutputType>\r\n"
			+ "    <ProjectTypeGuids>{60dc8134-eba5-43b8-bcc9-bb4bc16c2548};{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}</ProjectTypeGuids>\r\n"
			+ "    <DefineConstants>DEBUG;TRACE</DefineConstants>\r\n  </PropertyGroup>\r\n"
			+ "  <ItemGroup>\r\n    <Compile Include=\"Program.cs\" />\r\n    <Compile Include=\"App.xaml.CS\" />\r\n    <ProjectReference Include=\"..\\Lib\\Lib.csproj\" />\r\n  </ItemGroup>\r\n"
			+ "  <Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\r\n</Project>";

		// Settings are read from the unconverted text, and the same string is then converted in
		// place.
		Conversion.Session.ReadProjectSettings(project);
		Conversion.Session.ConvertProjectFile(ref project, true, null, "App");

		Assert.Contains("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}</ProjectTypeGuids>", project);
		Assert.Contains("<Compile Include=\"Program.vb\" />", project);
		// The upper-case .CS extension still matches, and App.xaml is renamed to Application.xaml.
		Assert.Contains("<Compile Include=\"Application.xaml.vb\" />", project);
		Assert.Contains("<ProjectReference Include=\"..\\Lib\\Lib.vbproj\" />", project);
		// DEBUG;TRACE is split into two boolean elements, and the DefineConstants element is
		// removed.
		Assert.Contains("<DefineDebug>true</DefineDebug>", project);
		Assert.Contains("<DefineTrace>true</DefineTrace>", project);
		Assert.Contains("<OptionStrict>Off</OptionStrict>", project);
		Assert.Contains("Microsoft.VisualBasic.targets", project);
		Assert.DoesNotContain("DefineConstants", project);
	}

	[Fact]
	public void TargetFolderInsideTheSourceFolderIsRefused()
	{
		string source = Directory.CreateTempSubdirectory().FullName;

		Assert.False(General.ValidTargetFolder(source, source, out string sameMessage));
		Assert.Contains("cannot be the same", sameMessage);
		Assert.False(General.ValidTargetFolder(Path.Combine(source, "VB"), source, out string insideMessage));
		Assert.Contains("cannot be within", insideMessage);
		// A refused target leaves no folder behind, while an accepted sibling such as source_VB is
		// created by the check itself.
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
		// 0xE9 followed by 't' is not valid UTF-8, so getting é back shows the reader fell back to
		// code page 1252.
		File.WriteAllBytes(source, new byte[] { (byte)'\'', (byte)' ', 0xE9, (byte)'t', 0xE9 });
		int defaultEncoding = General.InputFileEncodingDefault;
		General.InputFileEncodingDefault = 1252;
		try
		{
			General.GetCodeFromFile(source, out string code, out Encoding encoding);
			Assert.Equal("' \u00e9t\u00e9", code);

			General.PutCodeInFile(target, code, encoding);
			// Writing back with the returned encoding must give the same bytes, so no byte order
			// mark may be added.
			Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
		}
		finally
		{
			// Restored so that other tests reading this static see the default again.
			General.InputFileEncodingDefault = defaultEncoding;
		}
	}
}
