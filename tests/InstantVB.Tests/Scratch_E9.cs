using System;
using Xunit;
using Xunit.Abstractions;

public class Scratch_E9
{
	private readonly ITestOutputHelper output;
	public Scratch_E9(ITestOutputHelper output) { this.output = output; }

	private string Run(string code)
	{
		UserSymbolTracker.Instance.Reset();
		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult(code, false, "");
		conversion.Run();
		return conversion.Result;
	}

	[Fact]
	public void All()
	{
		output.WriteLine(Run("using System;\nclass A\n{\n    void M()\n    {\n        Action<int> act = n => { Console.WriteLine(n); };\n        act(1);\n    }\n}\n"));
		output.WriteLine("=====");
		output.WriteLine(Run("using System;\nclass A\n{\n    private Func<int,int> handler;\n    int M(int x)\n    {\n        return handler(x);\n    }\n}\n"));
		output.WriteLine("=====");
		output.WriteLine(Run("using System;\nclass A\n{\n    int M(int[] values)\n    {\n        var big = from v in values where v > 3 select v;\n        return 1;\n    }\n}\n"));
		output.WriteLine("=====");
		output.WriteLine(Run("using System;\nclass A\n{\n    int M(int[] values)\n    {\n        var big = values.Where(v => v > 3);\n        return 1;\n    }\n}\n"));
		output.WriteLine("=====");
		output.WriteLine(Run("using System;\nclass A\n{\n    public event EventHandler Changed;\n    void M()\n    {\n        Changed += OnChanged;\n        Changed -= OnChanged;\n    }\n    void OnChanged(object s, EventArgs e) { }\n}\n"));
	}
}
