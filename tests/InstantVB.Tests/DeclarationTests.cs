using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

public class DeclarationTests
{
	private readonly ITestOutputHelper output;
	public DeclarationTests(ITestOutputHelper output) { this.output = output; }

	private static string Convert(string code)
	{
		string folder = Path.Combine(Path.GetTempPath(), "ivb-decl-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		UserSymbolTracker.Instance.Reset();
		CodeComments.Save();
		string converted = FirstPass.Convert(code, out int n, true, false, folder, false);
		CodeComments.Restore();
		bool cs = DeclarationAnalyzer.IsDesignerCodeUnmodified(converted);
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserTypes, cs, folder, "");
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.BaseClasses, cs, folder, "");
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.Members, cs, folder, "");
		DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserBaseClassMembers, cs, folder, "");
		converted = MainPass.Execute(converted, false, false, cs, folder);
		return FinalPassConversionTransformation.Convert(converted, folder, false);
	}

	[Fact]
	public void Probe()
	{
		string code = File.ReadAllText("/tmp/W1/in.cs");
		output.WriteLine(Convert(code));
	}
}
