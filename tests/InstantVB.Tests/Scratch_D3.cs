using System;
using System.IO;
using System.Linq;
using Xunit;

public class Scratch_D3
{
	static string Run(params string[] args)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { ConsoleConversion.Run(args, args[args.Length - 1].EndsWith(".opt")); }
		catch (Exception e) { output.WriteLine("EXC: " + e); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	static void Dump(string name, string root, string output)
	{
		using StreamWriter w = new StreamWriter("/tmp/D3/" + name + ".txt");
		w.WriteLine("OUTPUT:\n" + output);
		if (Directory.Exists(root))
			foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
			{
				w.WriteLine("=== " + f);
				if (!f.EndsWith(".dll")) w.WriteLine(File.ReadAllText(f));
			}
	}

	const string Cls = "public class A\n{\n\tpublic int X(int y)\n\t{\n\t\treturn y + 1;\n\t}\n}\n";
	const string SdkProj = "<Project Sdk=\"Microsoft.NET.Sdk\">\n  <PropertyGroup>\n    <TargetFramework>net8.0</TargetFramework>\n  </PropertyGroup>\n</Project>\n";

	[Fact]
	public void File1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(d, "A.cs"), Cls);
		string o = Run(Path.Combine(d, "A.cs"), Path.Combine(d, "A.vb"));
		Dump("file", d, o);
	}

	[Fact]
	public void Proj1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		string s = Path.Combine(d, "P"); Directory.CreateDirectory(s);
		File.WriteAllText(Path.Combine(s, "P.csproj"), SdkProj);
		File.WriteAllText(Path.Combine(s, "A.cs"), Cls);
		File.WriteAllText(Path.Combine(s, "notes.txt"), "hello");
		string o = Run(Path.Combine(s, "P.csproj"), Path.Combine(d, "Out"));
		Dump("proj", d, o);
	}

	[Fact]
	public void Sln1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		string s = Path.Combine(d, "S"); Directory.CreateDirectory(Path.Combine(s, "P"));
		File.WriteAllText(Path.Combine(s, "P", "P.csproj"), SdkProj);
		File.WriteAllText(Path.Combine(s, "P", "A.cs"), Cls);
		File.WriteAllText(Path.Combine(s, "S.sln"), "Microsoft Visual Studio Solution File, Format Version 12.00\nProject(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"P\", \"P\\P.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\nGlobal\nEndGlobal\n");
		string o = Run(Path.Combine(s, "S.sln"), Path.Combine(d, "Out"));
		Dump("sln", d, o);
	}

	[Fact]
	public void Folder1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		string s = Path.Combine(d, "F"); Directory.CreateDirectory(Path.Combine(s, "P"));
		File.WriteAllText(Path.Combine(s, "P", "P.csproj"), SdkProj);
		File.WriteAllText(Path.Combine(s, "P", "A.cs"), Cls);
		string w = Path.Combine(s, "Web"); Directory.CreateDirectory(Path.Combine(w, "App_Code"));
		File.WriteAllText(Path.Combine(w, "App_Code", "Helper.cs"), "public class Helper\n{\n}\n");
		File.WriteAllText(Path.Combine(w, "Default.aspx"), "<%@ Page Language=\"C#\" CodeFile=\"Default.aspx.cs\" Inherits=\"_Default\" %>\n<html></html>\n");
		File.WriteAllText(Path.Combine(w, "Default.aspx.cs"), "public partial class _Default : System.Web.UI.Page\n{\n}\n");
		File.WriteAllText(Path.Combine(w, "web.config"), "<configuration>\n<system.web>\n<compilation defaultLanguage=\"c#\" />\n</system.web>\n</configuration>\n");
		string o = Run(s, Path.Combine(d, "Out"));
		Dump("folder", d, o);
	}

	[Fact]
	public void Group1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(d, "P"));
		File.WriteAllText(Path.Combine(d, "P", "P.csproj"), SdkProj);
		File.WriteAllText(Path.Combine(d, "P", "A.cs"), Cls);
		File.WriteAllText(Path.Combine(d, "group.txt"), "P/P.csproj|Out\n");
		string o = Run(Path.Combine(d, "group.txt"));
		Dump("group", d, o);
	}

	[Fact]
	public void Opt1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(d, "A.cs"), Cls);
		File.WriteAllText(Path.Combine(d, "o.opt"), "leading_white_space_tabs=false\n");
		bool ok = OptionsFile.Load(Path.Combine(d, "o.opt"));
		string o = Run(Path.Combine(d, "A.cs"), Path.Combine(d, "A.vb"), Path.Combine(d, "o.opt"));
		Dump("opt", d, "loaded " + ok + " tabs=" + Options.ConversionOptions.LeadingWhiteSpaceTabs + "\n" + o);
		Options.ConversionOptions.LeadingWhiteSpaceTabs = true;
	}

	[Fact]
	public void Missing1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		string o = Run(Path.Combine(d, "No.sln"), Path.Combine(d, "Out"));
		o += Run(Path.Combine(d, "No.csproj"), Path.Combine(d, "Out2"));
		Directory.CreateDirectory(Path.Combine(d, "P"));
		File.WriteAllText(Path.Combine(d, "P", "P.csproj"), SdkProj);
		File.WriteAllText(Path.Combine(d, "P", "A.cs"), Cls);
		o += Run(Path.Combine(d, "P", "P.csproj"), Path.Combine(d, "P", "Out"));
		Dump("missing", d, o);
	}
	[Fact]
	public void OldProj1()
	{
		string d = Directory.CreateTempSubdirectory().FullName;
		string s = Path.Combine(d, "P"); Directory.CreateDirectory(Path.Combine(s, "Sub"));
		File.WriteAllText(Path.Combine(s, "P.csproj"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <PropertyGroup>\n    <OutputType>Library</OutputType>\n    <RootNamespace>P</RootNamespace>\n    <AssemblyName>P</AssemblyName>\n    <TargetFrameworkVersion>v4.8</TargetFrameworkVersion>\n  </PropertyGroup>\n  <ItemGroup>\n    <Reference Include=\"System\" />\n  </ItemGroup>\n  <ItemGroup>\n    <Compile Include=\"A.cs\" />\n    <Compile Include=\"Sub\\B.cs\" />\n  </ItemGroup>\n  <ItemGroup>\n    <None Include=\"data.json\" />\n  </ItemGroup>\n  <Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\n</Project>\n");
		File.WriteAllText(Path.Combine(s, "A.cs"), Cls);
		File.WriteAllText(Path.Combine(s, "Sub", "B.cs"), "public class B\n{\n}\n");
		File.WriteAllText(Path.Combine(s, "data.json"), "{}");
		string o = Run(Path.Combine(s, "P.csproj"), Path.Combine(d, "Out"));
		Dump("oldproj", d, o);
	}
}
