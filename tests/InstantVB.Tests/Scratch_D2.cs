using System;
using System.IO;
using System.Text;
using Xunit;

public class Scratch_D2
{
	private static string[] Samples = new string[]
	{
		"if (a > 0) { x = 1; } else if (a < 0) { x = 2; } else { x = 3; }",
		"for (int i = 0; i < n; i++) { s += i; }",
		"for (int i = 0; Check(i); i += 2) { }",
		"foreach (var v in values) { Use(v); }",
		"while (x < 5) x++;",
		"switch (v) { case 1: case 2: t++; break; default: t = 0; break; }",
		"var s = a == b && c != d || !e ? \"y\" : \"n\";",
		"int m = a % b; var z = p ?? q; var t = \"a\" + n;",
		"object o = (string)x; var y = x as string; int h = 0x1F; char c = 'a'; string e = \"a\\tb\";",
		"List<int> list = new List<int>();",
		"Func<int, int> twice = x => x * 2;",
		"Action<int> a = x => { Console.WriteLine(x); };",
		"var big = from v in values where v > 3 orderby v select v;",
		"button.Click += OnClick; button.Click -= OnClick;",
		"try { Run(); } catch (Exception ex) { Log(ex); } finally { Done(); }",
		"return x;",
		"throw new ArgumentException(\"a\");",
	};

	[Fact]
	public void Dump()
	{
		StringBuilder sb = new StringBuilder();
		string only = Environment.GetEnvironmentVariable("D2ONLY");
		for (int k = 0; k < Samples.Length; k++)
		{
			if (!string.IsNullOrEmpty(only) && only != k.ToString()) continue;
			foreach (bool inClass in new[] { false, true })
			{
				string code = inClass ? "class C\n{\n    void M()\n    {\n        " + Samples[k] + "\n    }\n}\n" : Samples[k] + "\n";
				sb.AppendLine("==== " + k + (inClass ? " class" : " snippet") + ": " + Samples[k]);
				try
				{
					UserSymbolTracker.Instance.Reset();
					VBConvertIntermediateResult r = new VBConvertIntermediateResult(code, false, Path.GetTempPath());
					if (Environment.GetEnvironmentVariable("D2STAGES") == "1")
					{
						string dir = Path.GetTempPath();
						CodeComments.Save();
						string converted = FirstPass.Convert(code, out int cnt, true, false, dir, false);
						CodeComments.Restore();
						sb.AppendLine("-- first:\n" + converted);
						bool cs = DeclarationAnalyzer.IsDesignerCodeUnmodified(converted);
						DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserTypes, cs, dir, "");
						DeclarationAnalyzer.AcquireSourceData(converted, ScanType.BaseClasses, cs, dir, "");
						DeclarationAnalyzer.AcquireSourceData(converted, ScanType.Members, cs, dir, "");
						DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserBaseClassMembers, cs, dir, "");
						converted = MainPass.Execute(converted, false, false, cs, dir);
						sb.AppendLine("-- main:\n" + converted);
						sb.AppendLine("-- final:\n" + FinalPassConversionTransformation.Convert(converted, dir, false));
					}
					else
					{
						r.Run();
						sb.AppendLine(r.Result);
					}
				}
				catch (Exception ex)
				{
					sb.AppendLine("EXC " + ex);
				}
			}
		}
		File.WriteAllText("/tmp/D2/out.txt", sb.ToString());
	}
}

public class Scratch_D2_Probe
{
	[Fact]
	public void Probe()
	{
		StringBuilder sb = new StringBuilder();
		string input = Environment.GetEnvironmentVariable("D2PROBE") ?? "If a > 0 Then";
		foreach (Type t in typeof(MainPass).Assembly.GetTypes())
		{
			foreach (var m in t.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			{
				var ps = m.GetParameters();
				if (ps.Length != 1 || ps[0].ParameterType != typeof(string).MakeByRefType() || m.ContainsGenericParameters) continue;
				if (t.Name.Contains("Scratch")) continue;
				object[] args = { input };
				try { m.Invoke(null, args); } catch (Exception ex) { args[0] = "EXC " + (ex.InnerException?.GetType().Name); }
				if ((string)args[0] != input) sb.AppendLine(t.Name + "." + m.Name + " => " + args[0]);
			}
		}
		File.WriteAllText("/tmp/D2/probe.txt", sb.ToString());
	}
}
