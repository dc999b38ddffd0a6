/*
 * Each test writes C# source into a fresh temporary folder, runs the console conversion on it
 * through ConsoleJobTests.Run, and reads the produced VB text back, so assertions can look for
 * exact fragments including CRLF line endings and tab indentation. ConvertFile drives the
 * single-file job. ConvertProject lays out a project folder, optionally with an assembly under
 * lib, and drives the project job, whose output folder is expected to hold A.vb. The Greeters
 * interface is compiled into this test assembly so the old-style project case can reference that
 * assembly by hint path and see a user interface's members.
 */
using System;
using System.IO;
using Xunit;

// declarations of a C# file or project converted by the console jobs, as Main runs them once the licence check has passed
public class DeclarationFileTests
{
	// the VB file that the file job writes for the C# code
	internal static string ConvertFile(string code)
	{
		// CreateTempSubdirectory makes a new, uniquely named folder on each call, so tests running
		// in parallel do not overwrite one another's A.cs and A.vb.
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(folder, "A.cs"), code);
		ConsoleJobTests.Run(false, Path.Combine(folder, "A.cs"), Path.Combine(folder, "A.vb"));
		return File.ReadAllText(Path.Combine(folder, "A.vb"));
	}

	// the VB file that the project job writes for a project of the one code file
	internal static string ConvertProject(string projectText, string code, string referencedAssembly = null)
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		// The project sits in its own subfolder P, apart from the Out folder, so the job's output
		// does not land among its input files.
		string source = Path.Combine(folder, "P");
		Directory.CreateDirectory(Path.Combine(source, "lib"));
		File.WriteAllText(Path.Combine(source, "P.csproj"), projectText);
		File.WriteAllText(Path.Combine(source, "A.cs"), code);
		if (referencedAssembly != null)
		{
			// The assembly goes into P/lib under its own file name, which is where the lib\ hint
			// path in the old-style project text points, relative to the project file.
			File.Copy(referencedAssembly, Path.Combine(source, "lib", Path.GetFileName(referencedAssembly)));
		}

		ConsoleJobTests.Run(false, Path.Combine(source, "P.csproj"), Path.Combine(folder, "Out"));
		// The project job is given a folder, not a file, and the test expects the converted code
		// file there under its C# name with a .vb extension.
		return File.ReadAllText(Path.Combine(folder, "Out", "A.vb"));
	}

	[Fact]
	public void ConstructorInitializerBecomesTheFirstStatementOfTheConstructor()
	{
		// Bird has one constructor chaining to the base class and one chaining to its sibling that
		// also has a body, so both the MyBase.New and the Me.New placement are checked, the latter
		// ahead of the body's own statement.
		string vb = ConvertFile("public class Animal\n{\n    public Animal(string name) { }\n}\npublic class Bird : Animal\n{\n    public Bird(string name) : base(name) { }\n    public Bird() : this(\"none\")\n    {\n        int x = 1;\n    }\n}\n");

		Assert.Contains("Public Sub New(name As String)\r\n\t\tMyBase.New(name)\r\n\tEnd Sub", vb);
		Assert.Contains("Public Sub New()\r\n\t\tMe.New(\"none\")\r\n\t\tDim x As Integer = 1\r\n", vb);
	}

	[Fact]
	public void PropertyFieldAndArrayDeclarationsKeepTheirParts()
	{
		// Combines a generic class with two constraints, an auto-property with a private setter
		// and an initializer, a field whose generic type has a comma inside its angle brackets,
		// and a rectangular array creation: new int[3, 4] has indexes 0..2 and 0..3, so the VB
		// declaration carries the upper bounds 2 and 3.
		string vb = ConvertFile("using System.Collections.Generic;\npublic class Store<T> where T : class, new()\n{\n    public string Title { get; private set; } = \"untitled\";\n    private readonly Dictionary<string, T> items = new Dictionary<string, T>();\n    public void Fill()\n    {\n        int[,] grid = new int[3, 4];\n    }\n}\n");

		// the property keeps its private setter, its backing field the initial value
		Assert.Contains("Private privateTitle As String = \"untitled\"\r\n\tPublic Property Title() As String\r\n", vb);
		// The private setter keeps its access level inside the VB property and gets an explicit
		// ByVal value parameter of the property's type.
		Assert.Contains("\t\tPrivate Set(ByVal value As String)\r\n", vb);
		// the commas of the created generic type's arguments do not separate declarators
		Assert.Contains("Private ReadOnly items As New Dictionary(Of String, T)()\r\n", vb);
		// a local of a multi-dimensional array type is declared with the upper bounds of the array created
		Assert.Contains("Dim grid(2, 3) As Integer\r\n", vb);
	}

	[Fact]
	public void NamesThatAreVBKeywordsAreBracketedAtEachUse()
	{
		// Lib, Step, Next, End, Loop, Error and Stop are ordinary C# identifiers but VB keywords,
		// so every occurrence, declaration or use, must come out in brackets.
		string vb = ConvertFile("namespace Lib { public class Step { public int Next(int end) { int loop = end; string error = \"e\"; return loop + error.Length; } public string Text() { Stop(); return String.Empty + GetType().Name; } public void Stop() { } } }");

		Assert.Contains("Namespace [Lib]", vb);
		Assert.Contains("Public Class [Step]", vb);
		Assert.Contains("Public Function [Next]([end] As Integer) As Integer", vb);
		Assert.Contains("Dim [loop] As Integer = [end]", vb);
		Assert.Contains("Dim [error] As String = \"e\"", vb);
		Assert.Contains("Return [loop] + [error].Length", vb);
		// a statement keyword's conversion leaves a marked name alone
		Assert.Contains("\t\t\t[Stop]()\r\n", vb);
		// a VB type keyword naming its .NET type and a call the converter reads stay as they are
		Assert.Contains("Return String.Empty & Me.GetType().Name", vb);
	}

	[Fact]
	public void DocumentationCommentBecomesVBDocumentationComment()
	{
		string vb = ConvertFile("/// <summary>A delegate for changes.</summary>\npublic delegate void ChangedHandler(object sender, int value);\n// a plain comment\n");

		Assert.Contains("''' <summary>A delegate for changes.</summary>\r\n", vb);
		Assert.Contains("' a plain comment", vb);
		// Replacing only the first // of a /// line with ' would leave '/ behind, and none may
		// appear.
		Assert.DoesNotContain("'/", vb);
	}

	[Fact]
	public void EventTypeIsConvertedAndOnlyADelegateWithAReturnTypeIsMarked()
	{
		// Two custom delegates, one returning void and one returning int, plus a generic framework
		// delegate, so the note before an event is tested both present and absent.
		string vb = ConvertFile("using System;\npublic delegate void ChangedHandler(object sender, int value);\npublic delegate int Counter(int x);\npublic class Model\n{\n    public event ChangedHandler Changed;\n    public event Counter Counted;\n    public event EventHandler<string> Found;\n}\n");

		Assert.Contains("\tPublic Event Changed As ChangedHandler\r\n", vb);
		// The note ends in "return type:" with the event on the next line, so this checks that no
		// note precedes the event of the void delegate.
		Assert.DoesNotContain("return type:\r\n\tPublic Event Changed", vb);
		Assert.Contains("delegate type that has a return type:\r\n\tPublic Event Counted As Counter\r\n", vb);
		Assert.Contains("Public Event Found As EventHandler(Of String)", vb);
	}

	[Fact]
	public void TupleTypesOfMemberHeadersNameTheirElementsTheVBWay()
	{
		// Named tuple elements become Name As Type pairs in both return and parameter positions,
		// while an unnamed tuple keeps bare VB type names and its array suffix becomes ().
		string vb = ConvertFile("public class Pairs\n{\n    public (int count, string name) Info() { return (2, \"pairs\"); }\n    public int Total((int a, int b) pair) { return pair.a + pair.b; }\n    public (int, string)[] Many() { return null; }\n}\n");

		Assert.Contains("Public Function Info() As (count As Integer, name As String)\r\n", vb);
		Assert.Contains("Public Function Total(pair As (a As Integer, b As Integer)) As Integer\r\n", vb);
		Assert.Contains("Public Function Many() As (Integer, String)()\r\n", vb);
	}

	[Fact]
	public void RecordsAreCommentedOutUnderTheirTaskNoteAndTheTypesAfterThemConvert()
	{
		// The positional record and the record with a body are each commented out line by line
		// under a note and their original line, and the class named Directory after them must
		// still come out as ordinary VB.
		string vb = ConvertFile("public record Person(string Name, int Age);\npublic record Point\n{\n    public int X { get; init; }\n}\npublic class Directory\n{\n    public string Find(string name) { return name; }\n}\n");

		Assert.Contains("'INSTANT VB TASK: C# records are not converted by Instant VB:\r\n'ORIGINAL LINE: public record Person(string Name, int Age);\r\n'public record Person", vb);
		Assert.Contains("'INSTANT VB TASK: C# records are not converted by Instant VB:\r\n'ORIGINAL LINE: public record Point\r\n'public record Point\r\n'{\r\n", vb);
		Assert.Contains("Public Class Directory\r\n\tPublic Function Find(name As String) As String\r\n", vb);
		// No note about local functions may arise from the record lines' parenthesised parameter
		// lists.
		Assert.DoesNotContain("local function", vb);
	}

	[Fact]
	public void MembersImplementingInterfacesOfReferencedAssembliesGetImplementsClauses()
	{
		// an SDK-style project: the framework's interfaces
		string vb = ConvertProject("<Project Sdk=\"Microsoft.NET.Sdk\">\n  <PropertyGroup>\n    <TargetFramework>net8.0</TargetFramework>\n  </PropertyGroup>\n</Project>\n", "using System;\npublic class Res : IDisposable, IComparable<Res>\n{\n    public int Size;\n    public void Dispose() { }\n    public int CompareTo(Res other) { return Size - other.Size; }\n}\n");
		// The SDK project makes the framework's interfaces known, so the members matching
		// IDisposable and IComparable<Res> get Implements clauses, the generic one in VB's Of
		// form.
		Assert.Contains("Public Sub Dispose() Implements IDisposable.Dispose", vb);
		Assert.Contains("Public Function CompareTo(other As Res) As Integer Implements IComparable(Of Res).CompareTo", vb);

		// an old-style project: the interface of an assembly it references by its hint path
		string assembly = typeof(Greeters.IGreeter).Assembly.Location;
		// IGreeter is declared in this test assembly, so the file located from its type is the one
		// copied into lib and named by the project's HintPath.
		vb = ConvertProject("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Reference Include=\"InstantVB.Tests\">\n      <HintPath>lib\\" + Path.GetFileName(assembly) + "</HintPath>\n    </Reference>\n  </ItemGroup>\n  <ItemGroup>\n    <Compile Include=\"A.cs\" />\n  </ItemGroup>\n</Project>\n", "using Greeters;\npublic class Polite : IGreeter\n{\n    public string Greet(string name) { return name; }\n    public int Count { get { return 1; } }\n}\n", assembly);
		Assert.Contains("Public Function Greet(name As String) As String Implements IGreeter.Greet", vb);
		// Count has only a getter, so it becomes a ReadOnly property and still gets its Implements
		// clause.
		Assert.Contains("Public ReadOnly Property Count() As Integer Implements IGreeter.Count", vb);
	}
}

namespace Greeters
{
	/// <summary>
	/// Compiled into the test assembly so a converted project can reference it; one method and one
	/// get-only property exercise Implements for both member kinds.
	/// </summary>
	public interface IGreeter
	{
		string Greet(string name);
		int Count { get; }
	}
}
