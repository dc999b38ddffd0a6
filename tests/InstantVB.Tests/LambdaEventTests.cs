/*
 * ConvertFile wraps members in class A and runs every pass through VBConvertIntermediateResult
 * after resetting the shared UserSymbolTracker. The remaining tests call a single step on one
 * line, such as lambda conversion, local renaming, the main and final passes, or the import
 * header, with a MainPass built by NewPass where a step needs one.
 */
using System;
using System.Text;
using Xunit;

public class LambdaEventTests
{
	private static MainPass NewPass()
	{
		// nonPublic: true lets Activator call a parameterless constructor that is not public.
		return (MainPass)Activator.CreateInstance(typeof(MainPass), true);
	}

	// a small C# file through all passes, as ConsoleConversion converts it
	private static string ConvertFile(string members)
	{
		UserSymbolTracker.Instance.Reset();
		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult("using System;\nclass A\n{\n" + members + "}\n", false, "");
		conversion.Run();
		return conversion.Result;
	}

	[Fact]
	public void BlockLambdaAssignedToActionBecomesSubLambda()
	{
		// A block lambda assigned to an Action yields no value, so it becomes a multi-line Sub
		// closed by End Sub.
		string vb = ConvertFile("    void M()\n    {\n        Action<int> act = n => { Console.WriteLine(n); };\n    }\n");
		Assert.Contains("Dim act As Action(Of Integer) = Sub(n)\r\n\t\t\tConsole.WriteLine(n)\r\n\t\tEnd Sub", vb);
	}

	[Fact]
	public void CallThroughDelegateFieldIsKept()
	{
		string vb = ConvertFile("    private Func<int,int> handler;\n    int M(int x)\n    {\n        return handler(x);\n    }\n");
		Assert.Contains("Private handler As Func(Of Integer, Integer)", vb);
		Assert.Contains("Return handler(x)", vb);
	}

	[Fact]
	public void AddingToAFieldOfAGenericFrameworkDelegateTypeCombinesTheDelegates()
	{
		// a project: the framework's delegate types are known
		string vb = DeclarationFileTests.ConvertProject(ConsoleJobTests.SdkProject, "using System;\npublic class Hub\n{\n    private Action<int> onValue;\n    private Func<int, int> twice;\n    public void Wire(Action<int> a)\n    {\n        onValue += a;\n        twice += x => x * 2;\n    }\n}\n");

		// Delegate.Combine returns System.Delegate, so the result is cast back to the field's type
		// with DirectCast before it is assigned; the added operand is cast to the same type, which
		// also gives the lambda in the second statement its target type.
		Assert.Contains("onValue = DirectCast(System.Delegate.Combine(onValue, DirectCast(a, Action(Of Integer))), Action(Of Integer))", vb);
		Assert.Contains("twice = DirectCast(System.Delegate.Combine(twice, DirectCast(Function(x) x * 2, Func(Of Integer, Integer))), Func(Of Integer, Integer))", vb);
	}

	[Fact]
	public void QueryWithoutUsingSystemLinqAddsTheImport()
	{
		// The query uses LINQ with no using for it, so the Imports line is added at the very top.
		string vb = ConvertFile("    object M(int[] values)\n    {\n        return from v in values where v > 3 select v;\n    }\n");
		Assert.Contains("Return From v In values Where v > 3 Select v", vb);
		Assert.StartsWith("Imports System.Linq\r\n", vb);
	}

	[Fact]
	public void HandlerAddAndRemoveBecomeAddHandlerAndRemoveHandler()
	{
		// += and -= on an event become AddHandler and RemoveHandler, with the method group taken
		// by AddressOf and the event qualified by Me.
		string vb = ConvertFile("    public event EventHandler Changed;\n    void M()\n    {\n        Changed += OnChanged;\n        Changed -= OnChanged;\n    }\n    void OnChanged(object s, EventArgs e) { }\n");
		Assert.Contains("AddHandler Me.Changed, AddressOf OnChanged", vb);
		Assert.Contains("RemoveHandler Me.Changed, AddressOf OnChanged", vb);
	}

	[Fact]
	public void ExpressionLambdaBecomesFunctionOrSubLambda()
	{
		// Only the lambdas are rewritten; var and the trailing semicolon are left for other steps.
		string line = "var r = items.Where(z => z > 1);";
		LambdaConverter.ConvertInlineLambdas(ref line, false, NewPass());
		Assert.Equal("var r = items.Where(Function(z) z > 1);", line);

		line = "items.ForEach(n => Console.WriteLine(n));";
		LambdaConverter.ConvertInlineLambdas(ref line, false, NewPass());
		Assert.Equal("items.ForEach(Sub(n) Console.WriteLine(n));", line);
	}

	[Fact]
	public void LocalDifferingOnlyByCaseIsRenamedWithANote()
	{
		UserSymbolTracker.Instance.Reset();
		// The tracker and the pending notes are both shared, so both are reset to count only the
		// two locals tracked here.
		Notes.Reset();
		UserSymbolTracker.Instance.TrackLocal("value", false, "Integer", 1, false, "", "", true, "M", true, false);
		// Value differs from value only by case within the same method M, and VB treats the two as
		// one name.
		UserSymbolTracker.Instance.TrackLocal("Value", false, "Integer", 2, false, "", "", true, "M", true, false);
		StringBuilder notes = new StringBuilder();
		Notes.AppendPending(notes);
		Assert.Contains("The variable Value was renamed since Visual Basic will not allow local variables with the same case-insensitive name", notes.ToString());

		string line = "Value = value + 1";
		UserSymbolTracker.Instance.RenameLocals(ref line, false, NewPass());
		// Only the later-tracked Value is renamed; value keeps its name.
		Assert.Equal("Value_Conflict = value + 1", line);
	}

	[Fact]
	public void BaseCallBecomesMyBaseCall()
	{
		UserSymbolTracker.Instance.Reset();
		// MainPass.Convert's output is fed into the final pass, whose trimmed result must end with
		// MyBase.ToString() preceded by a space.
		string converted = FinalPassConversionTransformation.Convert(MainPass.Convert("return base.ToString();", true, null, false), "", false).Trim();
		Assert.EndsWith(" MyBase.ToString()", converted);
	}

	[Fact]
	public void LinqUseAddsTheSystemLinqImport()
	{
		NamespaceUsage usage = new NamespaceUsage();
		Assert.DoesNotContain("System.Linq", usage.Header(new StringBuilder("Class A\r\nEnd Class")));
		// MarkLinqUsed is static, so it sets shared state that the existing instance's Header then
		// reads.
		NamespaceUsage.MarkLinqUsed();
		Assert.Equal("Imports System.Linq", usage.Header(new StringBuilder("Class A\r\nEnd Class")));
	}
}
