/*
 * Each test writes C# sources into a fresh temporary folder, runs one console conversion on a
 * single file, a project, a solution, a mixed folder or a project-group list, and then inspects
 * the VB files written and the console text captured. Run swaps Console.Out for a StringWriter so
 * the messages can be checked, and restores the writer even when the conversion throws. A
 * converted class is recognised by a line ending in "Class Name" that holds no lowercase "class".
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// the console jobs, run as Main runs them once the licence check has passed
public class ConsoleJobTests
{
	/// <summary>
	/// A minimal class with one method, shared by the file, project, solution, folder and group
	/// tests.
	/// </summary>
	private const string ClassA = "public class A\n{\n\tpublic int X(int y)\n\t{\n\t\treturn y + 1;\n\t}\n}\n";
	/// <summary>
	/// MakeProject pairs this project with A.cs; the solution, folder and group tests expect A.vb
	/// to appear even though the project lists no Compile item.
	/// </summary>
	internal const string SdkProject = "<Project Sdk=\"Microsoft.NET.Sdk\">\n  <PropertyGroup>\n    <TargetFramework>net8.0</TargetFramework>\n  </PropertyGroup>\n</Project>\n";

	/// <summary>
	/// useOptionsFile is passed unchanged to ConsoleConversion.Run; the returned text is everything
	/// the conversion wrote to the console.
	/// </summary>
	internal static string Run(bool useOptionsFile, params string[] args)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			ConsoleConversion.Run(args, useOptionsFile);
		}
		finally
		{
			// Restoring in finally keeps later tests writing to the real console if the conversion
			// throws.
			Console.SetOut(console);
		}

		return output.ToString();
	}

	/// <summary>
	/// Returns the project's path, ready to pass as the source argument.
	/// </summary>
	private static string MakeProject(string folder, string name)
	{
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, name + ".csproj"), SdkProject);
		File.WriteAllText(Path.Combine(folder, "A.cs"), ClassA);
		return Path.Combine(folder, name + ".csproj");
	}

	private static bool IsVBClass(string path, string name)
	{
		// The "class" check rejects C# lines such as "public class A", so only VB declaration
		// lines match.
		return File.ReadAllLines(path).Any(line => line.TrimEnd().EndsWith("Class " + name) && !line.Contains("class"));
	}

	[Fact]
	public void ProjectStatusCountsItsCodeFilesWhateverTypesTheyDeclare()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		string source = Path.Combine(folder, "P");
		Directory.CreateDirectory(Path.Combine(source, "Properties"));
		// The project lists two Compile items, and AssemblyInfo.cs declares no type at all.
		File.WriteAllText(Path.Combine(source, "P.csproj"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Compile Include=\"A.cs\" />\n    <Compile Include=\"Properties\\AssemblyInfo.cs\" />\n  </ItemGroup>\n</Project>\n");
		File.WriteAllText(Path.Combine(source, "A.cs"), ClassA);
		File.WriteAllText(Path.Combine(source, "Properties", "AssemblyInfo.cs"), "using System.Reflection;\n[assembly: AssemblyTitle(\"P\")]\n");

		string output = Run(false, Path.Combine(source, "P.csproj"), Path.Combine(folder, "Out"));

		// The status line counts both code files, giving 2 files, whether or not they declare a
		// class.
		Assert.EndsWith(" in 2 files of 1 project.", output.Trim());
	}

	[Fact]
	public void CodeFileIsConvertedToTheTargetVBFile()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(folder, "A.cs"), ClassA);

		// With a single code file as source, the second argument is the target file path itself.
		Run(false, Path.Combine(folder, "A.cs"), Path.Combine(folder, "A.vb"));

		Assert.True(IsVBClass(Path.Combine(folder, "A.vb"), "A"));
	}

	[Fact]
	public void ProjectIsConvertedWithItsFilesAndOtherFilesCopied()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		string source = Path.Combine(folder, "P");
		Directory.CreateDirectory(Path.Combine(source, "Sub"));
		// The None item data.json is expected to be copied unchanged, and the Import of the C#
		// targets is expected to become the VB targets.
		File.WriteAllText(Path.Combine(source, "P.csproj"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <PropertyGroup>\n    <OutputType>Library</OutputType>\n    <RootNamespace>P</RootNamespace>\n  </PropertyGroup>\n  <ItemGroup>\n    <Compile Include=\"A.cs\" />\n    <Compile Include=\"Sub\\B.cs\" />\n  </ItemGroup>\n  <ItemGroup>\n    <None Include=\"data.json\" />\n  </ItemGroup>\n  <Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\n</Project>\n");
		File.WriteAllText(Path.Combine(source, "A.cs"), ClassA);
		File.WriteAllText(Path.Combine(source, "Sub", "B.cs"), "public class B\n{\n}\n");
		File.WriteAllText(Path.Combine(source, "data.json"), "{}");
		string target = Path.Combine(folder, "VB");

		Run(false, Path.Combine(source, "P.csproj"), target);

		string project = File.ReadAllText(Path.Combine(target, "P.vbproj"));
		Assert.Contains("<Compile Include=\"A.vb\" />", project);
		// A file in a subfolder keeps its relative path, with the .vb extension.
		Assert.Contains("<Compile Include=\"Sub\\B.vb\" />", project);
		Assert.Contains("Microsoft.VisualBasic.targets", project);
		Assert.True(IsVBClass(Path.Combine(target, "A.vb"), "A"));
		Assert.True(IsVBClass(Path.Combine(target, "Sub", "B.vb"), "B"));
		Assert.Equal("{}", File.ReadAllText(Path.Combine(target, "data.json")));
	}

	[Fact]
	public void SolutionIsRewrittenAndEachProjectConverted()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		string source = Path.Combine(folder, "S");
		MakeProject(Path.Combine(source, "P"), "P");
		// The solution refers to P\P.csproj, so the rewritten solution is expected to refer to
		// P\P.vbproj with a different project type GUID.
		File.WriteAllText(Path.Combine(source, "S.sln"), "Microsoft Visual Studio Solution File, Format Version 12.00\nProject(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"P\", \"P\\P.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\nGlobal\nEndGlobal\n");
		string target = Path.Combine(folder, "VB");

		Run(false, Path.Combine(source, "S.sln"), target);

		string solution = File.ReadAllText(Path.Combine(target, "S.sln"));
		Assert.Contains("Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"P\", \"P\\P.vbproj\"", solution);
		Assert.True(File.Exists(Path.Combine(target, "P", "P.vbproj")));
		Assert.True(IsVBClass(Path.Combine(target, "P", "A.vb"), "A"));
	}

	[Fact]
	public void FolderWithAProjectAndAWebFolderIsConverted()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		string source = Path.Combine(folder, "F");
		MakeProject(Path.Combine(source, "P"), "P");
		string web = Path.Combine(source, "Web");
		Directory.CreateDirectory(Path.Combine(web, "App_Code"));
		File.WriteAllText(Path.Combine(web, "App_Code", "Helper.cs"), "public class Helper\n{\n}\n");
		// The page names its code-behind through CodeFile, and web.config sets the default
		// language to C#.
		File.WriteAllText(Path.Combine(web, "Default.aspx"), "<%@ Page Language=\"C#\" CodeFile=\"Default.aspx.cs\" Inherits=\"_Default\" %>\n<html></html>\n");
		File.WriteAllText(Path.Combine(web, "Default.aspx.cs"), "public partial class _Default : System.Web.UI.Page\n{\n}\n");
		File.WriteAllText(Path.Combine(web, "web.config"), "<configuration>\n<system.web>\n<compilation defaultLanguage=\"c#\" />\n</system.web>\n</configuration>\n");
		string target = Path.Combine(folder, "VB");

		// The source is a plain folder holding a project folder and a web folder without a project
		// file; both are expected to be converted.
		Run(false, source, target);

		Assert.True(File.Exists(Path.Combine(target, "P", "P.vbproj")));
		Assert.True(IsVBClass(Path.Combine(target, "P", "A.vb"), "A"));
		Assert.True(IsVBClass(Path.Combine(target, "Web", "App_Code", "Helper.vb"), "Helper"));
		Assert.True(IsVBClass(Path.Combine(target, "Web", "Default.aspx.vb"), "_Default"));
		Assert.True(File.Exists(Path.Combine(target, "Web", "Default.aspx")));
		Assert.Contains("defaultLanguage=\"vb\"", File.ReadAllText(Path.Combine(target, "Web", "web.config")));
	}

	[Fact]
	public void ProjectGroupConvertsEachProjectToItsFolder()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		MakeProject(Path.Combine(folder, "P"), "P");
		MakeProject(Path.Combine(folder, "Q"), "Q");
		// Each line is "source|target", with paths relative to the group file's folder, so Run
		// gets no target argument.
		File.WriteAllText(Path.Combine(folder, "group.txt"), "P/P.csproj|VB/P\nQ/Q.csproj|VB/Q\n");

		Run(false, Path.Combine(folder, "group.txt"));

		Assert.True(File.Exists(Path.Combine(folder, "VB", "P", "P.vbproj")));
		Assert.True(IsVBClass(Path.Combine(folder, "VB", "P", "A.vb"), "A"));
		Assert.True(File.Exists(Path.Combine(folder, "VB", "Q", "Q.vbproj")));
		Assert.True(IsVBClass(Path.Combine(folder, "VB", "Q", "A.vb"), "A"));
	}

	[Fact]
	public void TrailingOptionsFileSetsTheOptions()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(folder, "A.cs"), ClassA);
		string options = Path.Combine(folder, "spaces.opt");
		File.WriteAllText(options, "leading_white_space_tabs=false\n");
		try
		{
			// The options file is loaded once here to show it is readable before the conversion
			// gets it as its third argument.
			Assert.True(OptionsFile.Load(options));
			Run(true, Path.Combine(folder, "A.cs"), Path.Combine(folder, "A.vb"), options);

			Assert.False(Options.ConversionOptions.LeadingWhiteSpaceTabs);
			string[] lines = File.ReadAllLines(Path.Combine(folder, "A.vb"));
			// With tabs turned off, indentation is written as four spaces.
			Assert.Contains(lines, line => line.StartsWith("    ") && line.Trim().Length > 0);
			Assert.DoesNotContain(lines, line => line.StartsWith("\t"));
		}
		finally
		{
			// The option is static, so it is set back to tabs for the tests that follow.
			Options.ConversionOptions.LeadingWhiteSpaceTabs = true;
		}
	}

	[Fact]
	public void MissingSourceOrTargetInsideTheSourceWritesNothing()
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		// A missing solution and a missing project each give their own message.
		Assert.Contains("The solution specified does not exist.", Run(false, Path.Combine(folder, "No.sln"), Path.Combine(folder, "VB")));
		Assert.Contains("The C# project specified does not exist.", Run(false, Path.Combine(folder, "No.csproj"), Path.Combine(folder, "VB")));

		string project = MakeProject(Path.Combine(folder, "P"), "P");
		// A target folder inside the project's folder is refused.
		Assert.Contains("The target folder cannot be within the C# folder.", Run(false, project, Path.Combine(folder, "P", "VB")));

		// After the failed runs only P remains, holding just its project and A.cs, so no failing
		// case created a folder or file.
		Assert.Equal(new[] { Path.Combine(folder, "P") }, Directory.GetDirectories(folder));
		Assert.Empty(Directory.GetDirectories(Path.Combine(folder, "P")));
		Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "P")).Length);
	}
}
