/*
 * Runs whole C# sources through every conversion pass and checks the VB text for expected lines.
 * One snippet goes through VBConvertIntermediateResult, and a pair of files goes through
 * MyNamespaceConversionRunner. UserSymbolTracker.Instance is a shared singleton, so each
 * conversion first calls Reset. Most checks are Assert.Contains on single lines, so they pin what
 * is produced rather than the whole layout. Where an expected string holds tabs, it also pins the
 * nesting depth.
 */
using System;
using System.IO;
using Xunit;

public class PassTests
{
	[Fact]
	public void CSharpFileGoesThroughAllPassesToVB()
	{
		// The sample holds a namespace, a field, an event with a handler, a property, a
		// constructor, for, if/else, foreach, a switch with stacked labels, a lambda and a query,
		// so one run covers many statement kinds.
		string code = @"using System;
using System.Linq;

namespace Demo
{
    public class Counter
    {
        private int total;

        public event EventHandler Changed;

        public int Total
        {
            get { return total; }
            set { total = value; }
        }

        public Counter(int start)
        {
            total = start;
            Changed += OnChanged;
        }

        private void OnChanged(object sender, EventArgs e)
        {
            total = 0;
        }

        public int Sum(int[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] > 0)
                {
                    total += values[i];
                }
                else
                {
                    total -= 1;
                }
            }
            foreach (int v in values)
            {
                switch (v)
                {
                    case 1:
                    case 2:
                        total++;
                        break;
                    default:
                        break;
                }
            }
            Func<int, int> twice = x => x * 2;
            var big = from v in values where v > 3 select v;
            return twice(total) + big.Count();
        }
    }
}
";
		// Resetting first keeps symbols recorded by an earlier conversion out of this one.
		UserSymbolTracker.Instance.Reset();
		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult(code, false, "");
		conversion.Run();
		string vb = conversion.Result;

		Assert.Contains("Imports System.Linq", vb);
		Assert.Contains("Namespace Demo", vb);
		// The leading tab pins the class one level inside the namespace. Likewise, four tabs
		// before Else pin it inside the namespace, class, method and For body.
		Assert.Contains("\tPublic Class Counter", vb);
		Assert.Contains("Public Property Total() As Integer", vb);
		Assert.Contains("Public Sub New(start As Integer)", vb);
		// The += on an event becomes AddHandler, with the event qualified by Me.
		Assert.Contains("AddHandler Me.Changed, AddressOf OnChanged", vb);
		Assert.Contains("Private Sub OnChanged(sender As Object, e As EventArgs)", vb);
		Assert.Contains("Public Function Sum(values() As Integer) As Integer", vb);
		// The C# bound i < values.Length excludes the limit, so the VB upper bound is expected as
		// values.Length - 1.
		Assert.Contains("For i As Integer = 0 To values.Length - 1", vb);
		Assert.Contains("If values(i) > 0 Then", vb);
		Assert.Contains("\t\t\t\tElse", vb);
		Assert.Contains("End If", vb);
		Assert.Contains("For Each v As Integer In values", vb);
		Assert.Contains("Select Case v", vb);
		// The two stacked case labels are expected to merge into one comma-separated Case.
		Assert.Contains("Case 1, 2", vb);
		Assert.Contains("End Select", vb);
		Assert.Contains("Function(x) x * 2", vb);
		Assert.Contains("Dim big = From v In values Where v > 3 Select v", vb);
		Assert.Contains("End Function", vb);
		Assert.Contains("\tEnd Class", vb);
		// TrimEnd drops trailing line breaks, so the check does not depend on how the output ends.
		Assert.EndsWith("End Namespace", vb.TrimEnd());
	}

	[Fact]
	public void FilesRunnerConvertsATypeUsedByAnotherFileAsItsMembers()
	{
		// Separate temporary folders hold the sources and the output, so the written .vb files sit
		// apart from the .cs files.
		string source = Directory.CreateTempSubdirectory().FullName;
		string target = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(source, "Shape.cs"), "namespace Demo\n{\n    public class Shape\n    {\n        public int Area { get; set; }\n        public void Scale(int factor) { Area = Area * factor; }\n    }\n}\n");
		File.WriteAllText(Path.Combine(source, "Use.cs"), "namespace Demo\n{\n    public class Use\n    {\n        public int Run()\n        {\n            Shape s = new Shape();\n            s.Scale(2);\n            return s.Area;\n        }\n    }\n}\n");

		MyNamespaceConversionRunner runner = new MyNamespaceConversionRunner(false, new[] { Path.Combine(source, "Shape.cs"), Path.Combine(source, "Use.cs") }, target, new[] { "", "" });
		// SetProgress is called before Convert, with a Progress whose handler discards every
		// report and with the other three arguments null.
		runner.SetProgress(new Progress<string>(_ => { }), null, null, null);
		runner.Convert();
		Assert.Contains("Public Sub Scale(factor As Integer)", File.ReadAllText(Path.Combine(target, "Shape.vb")));
		string use = File.ReadAllText(Path.Combine(target, "Use.vb"));
		// Use.vb is checked for uses of Shape's members, which needs Shape.cs to be known while
		// Use.cs converts. The local declared as Shape is expected with its type inferred from
		// New.
		Assert.Contains("Dim s = New Shape()", use);
		Assert.Contains("s.Scale(2)", use);
		Assert.Contains("Return s.Area", use);
	}

	/// <summary>
	/// Resets the shared symbol tracker, then runs one source through all passes. The VB text is
	/// returned untrimmed, so tests can match leading tabs and line endings.
	/// </summary>
	private static string Convert(string code)
	{
		UserSymbolTracker.Instance.Reset();
		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult(code, false, "");
		conversion.Run();
		return conversion.Result;
	}

	[Fact]
	public void TypeKindsAndFieldsConvert()
	{
		// One source holds an interface, an enum, a struct and a static class, and the assertions
		// check the VB keyword each becomes. The static class becomes a Module whose members carry
		// no Shared.
		string vb = Convert("namespace Demo\n{\n    public interface IShape\n    {\n        double Area();\n        string Name { get; }\n    }\n    public enum Color\n    {\n        Red,\n        Green = 5\n    }\n    public struct Point\n    {\n        public int X;\n        public Point(int x) { X = x; }\n    }\n    public static class Tools\n    {\n        private static readonly string Name = \"x\";\n        public const int Max = 10;\n        public static int Twice(int x) { return x * 2; }\n    }\n}\n");

		Assert.Contains("Public Interface IShape", vb);
		Assert.Contains("\t\tFunction Area() As Double", vb);
		Assert.Contains("\t\tReadOnly Property Name() As String", vb);
		Assert.Contains("End Interface", vb);
		Assert.Contains("Public Enum Color", vb);
		// The \r\n after Red checks that an enum member with no value gets nothing after its name.
		Assert.Contains("\t\tRed\r\n", vb);
		Assert.Contains("\t\tGreen = 5", vb);
		Assert.Contains("End Enum", vb);
		Assert.Contains("Public Structure Point", vb);
		Assert.Contains("Public X As Integer", vb);
		Assert.Contains("Public Sub New(x As Integer)", vb);
		Assert.Contains("End Structure", vb);
		Assert.Contains("Public Module Tools", vb);
		Assert.Contains("Private ReadOnly Name As String = \"x\"", vb);
		Assert.Contains("Public Const Max As Integer = 10", vb);
		Assert.Contains("Public Function Twice(x As Integer) As Integer", vb);
		Assert.Contains("End Module", vb);
	}

	[Fact]
	public void GenericTypesInMemberHeadersTakeTheVBForm()
	{
		// Generic types appear in a delegate, an interface method, a property, constrained type
		// parameters and a local, and each must take the (Of ...) form.
		string vb = Convert("using System.Collections.Generic;\nnamespace Demo\n{\n    public delegate List<int> Maker(List<string> names);\n    public interface IRepo\n    {\n        List<int> Get(Dictionary<string, int> map);\n    }\n    public class G\n    {\n        private static readonly string Name = \"x\";\n        public List<int> Items { get; set; }\n        public static T First<T>(List<T> items) where T : class\n        {\n            return items[0];\n        }\n        public static List<T> All<T>(Dictionary<string, List<T>> map) where T : IComparable<T>\n        {\n            List<int> list = new List<int>();\n            return null;\n        }\n    }\n}\n");

		Assert.Contains("Public Delegate Function Maker(names As List(Of String)) As List(Of Integer)", vb);
		// Get is a VB keyword, so the method name is expected in square brackets.
		Assert.Contains("Function [Get](map As Dictionary(Of String, Integer)) As List(Of Integer)", vb);
		// Inside an ordinary class, unlike the static class above, the static field keeps Shared.
		Assert.Contains("Private Shared ReadOnly Name As String = \"x\"", vb);
		Assert.Contains("Public Property Items() As List(Of Integer)", vb);
		// The where constraint moves into the type parameter list as Of T As Class.
		Assert.Contains("Public Shared Function First(Of T As Class)(items As List(Of T)) As T", vb);
		Assert.Contains("Return items(0)", vb);
		Assert.Contains("Public Shared Function All(Of T As IComparable(Of T))(map As Dictionary(Of String, List(Of T))) As List(Of T)", vb);
		// the type of a local created with New is inferred: the type inference option is on by default
		Assert.Contains("Dim list = New List(Of Integer)()", vb);
	}

	[Fact]
	public void BaseListAndAutoPropertyInitializerTakeVBTypeKeywords()
	{
		string vb = Convert("using System.Collections.Generic;\nnamespace Demo\n{\n    public class Bag : IEnumerable<int>\n    {\n        public List<int> Items { get; set; } = new List<int>();\n    }\n}\n");

		// Both the base list and the property initializer must use the VB name for int. The
		// DoesNotContain check catches any spot still holding (Of int).
		Assert.Contains("Implements IEnumerable(Of Integer)", vb);
		// An auto-property with a New initializer is expected to take the As New form.
		Assert.Contains("Public Property Items() As New List(Of Integer)()", vb);
		Assert.DoesNotContain("(Of int)", vb);
	}

	[Fact]
	public void FieldThatDiffersFromAParameterOnlyByCaseIsQualifiedWithMe()
	{
		string vb = Convert("namespace Demo\n{\n    public struct Point\n    {\n        public int X;\n        public Point(int x) { X = x; }\n    }\n}\n");

		// VB names ignore case, so X and x would clash, and the field is expected as Me.X.
		Assert.Contains("Me.X = x", vb);
	}

	[Fact]
	public void ImportsOfTheFileAreKnownInTheMainPass()
	{
		// FrameworkReferences is shared state, so the finally clears it whatever the outcome.
		AssemblyReferences shared = CSConvert.Converter.FrameworkReferences;
		try
		{
			string error = "";
			// The assembly that holds System.Object is added and loaded. The loop polls every 50
			// ms for up to two minutes, so IDisposable can be found through the file's using
			// System import.
			Assert.True(shared.TryAddAssembly(typeof(object).Assembly.Location, true, ref error), error);
			shared.StartLoading();
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (!shared.IsLoadingComplete() && clock.Elapsed < TimeSpan.FromMinutes(2))
				System.Threading.Thread.Sleep(50);

			string vb = Convert("using System;\nnamespace Demo\n{\n    public class R : IDisposable\n    {\n        public void Dispose() { }\n    }\n}\n");

			// The Implements clause on Dispose is what shows that the interface was resolved.
			Assert.Contains("Public Sub Dispose() Implements IDisposable.Dispose", vb);
		}
		finally
		{
			shared.Clear();
		}
	}
}
