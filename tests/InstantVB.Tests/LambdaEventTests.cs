using System;
using System.Text;
using Xunit;

public class LambdaEventTests
{
	private static MainPass NewPass()
	{
		return (MainPass)Activator.CreateInstance(typeof(MainPass), true);
	}

	[Fact]
	public void ExpressionLambdaBecomesFunctionOrSubLambda()
	{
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
		Notes.Reset();
		UserSymbolTracker.Instance.TrackLocal("value", false, "Integer", 1, false, "", "", true, "M", true, false);
		UserSymbolTracker.Instance.TrackLocal("Value", false, "Integer", 2, false, "", "", true, "M", true, false);
		StringBuilder notes = new StringBuilder();
		Notes.AppendPending(notes);
		Assert.Contains("The variable Value was renamed since Visual Basic will not allow local variables with the same case-insensitive name", notes.ToString());

		string line = "Value = value + 1";
		UserSymbolTracker.Instance.RenameLocals(ref line, false, NewPass());
		Assert.Equal("Value_Conflict = value + 1", line);
	}

	[Fact]
	public void BaseCallBecomesMyBaseCall()
	{
		UserSymbolTracker.Instance.Reset();
		string converted = FinalPassConversionTransformation.Convert(MainPass.Convert("return base.ToString();", true, null, false), "", false).Trim();
		Assert.EndsWith(" MyBase.ToString()", converted);
	}

	[Fact]
	public void LinqUseAddsTheSystemLinqImport()
	{
		NamespaceUsage usage = new NamespaceUsage();
		Assert.DoesNotContain("System.Linq", usage.Header(new StringBuilder("Class A\r\nEnd Class")));
		NamespaceUsage.MarkLinqUsed();
		Assert.Equal("Imports System.Linq", usage.Header(new StringBuilder("Class A\r\nEnd Class")));
	}
}
