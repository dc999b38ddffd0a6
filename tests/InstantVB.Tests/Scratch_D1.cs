using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

public class Scratch_D1
{
	private readonly ITestOutputHelper output;
	public Scratch_D1(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Run()
	{
		string file = Environment.GetEnvironmentVariable("D1_FILE") ?? "/tmp/D1/sample.cs";
		string code = File.ReadAllText(file);
		UserSymbolTracker.Instance.Reset();
		CodeComments.Save();
		string converted = FirstPass.Convert(code, out int n, true, false, "/tmp/D1", false);
		CodeComments.Restore();
		File.WriteAllText("/tmp/D1/p1.txt", converted);
		bool cs = DeclarationAnalyzer.IsDesignerCodeUnmodified(converted);
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserTypes, cs, "/tmp/D1", "");
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.BaseClasses, cs, "/tmp/D1", "");
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.Members, cs, "/tmp/D1", "");
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserBaseClassMembers, cs, "/tmp/D1", "");
		converted = MainPass.Execute(converted, false, false, cs, "/tmp/D1");
		File.WriteAllText("/tmp/D1/p3.txt", converted);
		string result = FinalPassConversionTransformation.Convert(converted, "/tmp/D1", false);
		File.WriteAllText("/tmp/D1/p4.txt", result);
	}
}
