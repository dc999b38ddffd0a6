/*
 * Convert places member text in class Ex, whose usings and fields name and hits the members can
 * use, and sends it through DeclarationFileTests.ConvertFile, so each case runs the file job end
 * to end. The out-variable case uses ConvertProject with an SDK project instead, so that framework
 * method signatures are known. Assertions match exact VB fragments in which members sit one tab
 * deep and statements two.
 */
using Xunit;

// expressions and statements of a C# file converted by the file job, as Main runs it once the licence check has passed
public class ExpressionFileTests
{
	private static string Convert(string members)
	{
		return DeclarationFileTests.ConvertFile("using System;\nusing System.Collections.Generic;\nusing System.Linq;\nusing System.Text;\npublic class Ex\n{\n    private string name;\n    private int hits;\n" + members + "}\n");
	}

	[Fact]
	public void ConcatenationKeepsItsOperandsInConditionalsAndChains()
	{
		// Once an operand is a string, + means concatenation and becomes &. In (a + b + s) the
		// additions run left to right: with a = 1, b = 2 and s = "x", C# gives 3 and then "3x",
		// and VB's a + b & s gives the same because + binds tighter than &.
		string vb = Convert("    public string Hello(string name) { return string.IsNullOrEmpty(name) ? \"Hello\" : \"Hello, \" + name; }\n    public string Chain(bool flag, int casted, string str, int[] grid) { StringBuilder sb = new StringBuilder(); return sb.ToString() + flag + casted + str + grid.Length + typeof(Ex).Name; }\n    public int Sum(int a, int b, string s) { return (a + b + s).Length; }\n");

		Assert.Contains("Return If(String.IsNullOrEmpty(name), \"Hello\", \"Hello, \" & name)", vb);
		Assert.Contains("Return sb.ToString() & flag & casted & str & grid.Length & GetType(Ex).Name", vb);
		// the additions before the first string operand stay additions
		Assert.Contains("Return (a + b & s).Length", vb);
	}

	[Fact]
	public void LambdaWithAValueIsAFunctionAndAnAssignmentASub()
	{
		// A lambda whose body yields a value becomes a Function, and one whose body is an
		// assignment becomes a Sub; the block lambda with a return stays a Function.
		string vb = Convert("    public IEnumerable<int> Evens(int[] numbers) { return numbers.Where(n => n % 2 == 0).Select(n => n * 10); }\n    public void Add(List<int> xs) { xs.ForEach(x => hits += x); var f = xs.Select(x => { return x + 1; }); }\n");

		// % becomes Mod and == becomes =.
		Assert.Contains("Return numbers.Where(Function(n) n Mod 2 = 0).Select(Function(n) n * 10)", vb);
		Assert.Contains("xs.ForEach(Sub(x) hits += x)", vb);
		Assert.Contains("Dim f = xs.Select(Function(x)", vb);
	}

	[Fact]
	public void PatternVariableAndThrowExpressionKeepTheBlocksBalanced()
	{
		// The throw expression after ?? cannot stay inline in VB, so the assignment is split into
		// an If/Else with the throw in the Else branch; the is-pattern's variable is declared
		// before the If, from a type test held in tempVar.
		string vb = Convert("    public Ex(string name)\n    {\n        this.name = name ?? throw new ArgumentNullException(\"name\");\n    }\n    public string Pattern(object o)\n    {\n        if (o is int i && i > 10) return \"big \" + i;\n        return \"small\";\n    }\n");

		Assert.Contains("\t\tIf name IsNot Nothing Then\r\n\t\t\tMe.name = name\r\n\t\tElse\r\n\t\t\tThrow New ArgumentNullException(\"name\")\r\n\t\tEnd If\r\n\tEnd Sub", vb);
		Assert.Contains("\t\tDim tempVar As Boolean = TypeOf o Is Integer\r\n\t\tDim i As Integer = If(tempVar, DirectCast(o, Integer), Nothing)\r\n\t\tIf tempVar AndAlso i > 10 Then\r\n\t\t\tReturn \"big \" & i\r\n\t\tEnd If", vb);
		// Neither note may appear for these statements.
		Assert.DoesNotContain("could not convert", vb);
		Assert.DoesNotContain("local function", vb);
	}

	[Fact]
	public void DefaultValueAndInterpolationAlignmentTakeTheVBForm()
	{
		// default of a value type becomes that type's VB literal, 0 or False, and default(T)
		// becomes Nothing; the interpolated string's alignment and format parts are left as they
		// are.
		string vb = Convert("    public T First<T>(int n) { int d = default(int); bool b = default(bool); return default(T); }\n    public string Show(KeyValuePair<string, double> pair) { return $\"{pair.Key}={pair.Value,5:N1} {pair.Value,-3}\"; }\n");

		Assert.Contains("Dim d As Integer = 0", vb);
		Assert.Contains("Dim b As Boolean = False", vb);
		Assert.Contains("Return Nothing", vb);
		Assert.Contains("Return $\"{pair.Key}={pair.Value,5:N1} {pair.Value,-3}\"", vb);
	}

	[Fact]
	public void IncrementInADeclarationIsExtractedUnderTheOriginalLine()
	{
		// With counter = 5 on entry, before takes 5 and counter becomes 6; then counter becomes 7
		// and after takes 7. The post-increment is emitted after the declaration and the
		// pre-increment before it, each under a warning and the original line.
		string vb = Convert("    public int Next(ref int counter)\n    {\n        int before = counter++;\n        int after = ++counter;\n        int n = ++hits;\n        return before + after + n;\n    }\n");

		string warning = "\t\t'INSTANT VB WARNING: An assignment within expression was extracted from the following statement:\r\n";
		Assert.Contains(warning + "\t\t'ORIGINAL LINE: int before = counter++;\r\n\t\tDim before As Integer = counter\r\n\t\tcounter += 1\r\n", vb);
		Assert.Contains(warning + "\t\t'ORIGINAL LINE: int after = ++counter;\r\n\t\tcounter += 1\r\n\t\tDim after As Integer = counter\r\n", vb);
		// The pre-increment of the field hits is extracted in the same order; only the two
		// resulting statements are pinned here.
		Assert.Contains("\t\thits += 1\r\n\t\tDim n As Integer = hits\r\n", vb);
	}

	[Fact]
	public void OutVariableDeclaredInACallIsDeclaredBeforeTheStatement()
	{
		// a project: the framework's methods are known with their parameter types
		string vb = DeclarationFileTests.ConvertProject(ConsoleJobTests.SdkProject, "using System.Collections.Generic;\npublic class Finder\n{\n    private Dictionary<string, int> map = new Dictionary<string, int>();\n    public static bool TryGet(string key, out int value) { value = 1; return true; }\n    public int Find(string key)\n    {\n        if (TryGet(key, out int found)) return found;\n        if (map.TryGetValue(key, out int other)) return other;\n        int.TryParse(key, out var parsed);\n        return parsed;\n    }\n}\n");

		// VB cannot declare a variable inside an argument list, so each out variable gets its own
		// Dim just before the statement; out var parsed gets Integer from TryParse's parameter
		// type.
		Assert.Contains("\t\tDim found As Integer\r\n\t\tIf TryGet(key, found) Then", vb);
		Assert.Contains("\t\tDim other As Integer\r\n\t\tIf map.TryGetValue(key, other) Then", vb);
		Assert.Contains("\t\tDim parsed As Integer\r\n\t\tInteger.TryParse(key, parsed)", vb);
	}

	[Fact]
	public void SwitchExpressionIsCommentedOutUnderItsTaskNote()
	{
		string vb = Convert("    public string Word(int n)\n    {\n        string result = n switch\n        {\n            0 => \"none\", 1 => \"one\",\n            _ => \"many\"\n        };\n        return result;\n    }\n    public int Next(int n) { return n + 1; }\n");

		// The two arms written on one source line are split onto separate commented lines, one
		// indentation level deeper than the statement.
		Assert.Contains("\t\t'INSTANT VB TASK: The following 'switch expression' was not converted by Instant VB:\r\n\t\t'string result = n switch\r\n\t\t'{\r\n\t\t\t'0 => \"none\",\r\n\t\t\t'1 => \"one\",\r\n", vb);
		// No uncommented line may contain => or switch, so nothing of the switch expression is
		// left as code.
		Assert.DoesNotContain(vb.Split('\n'), line => !line.TrimStart().StartsWith("'") && (line.Contains("=>") || line.Contains("switch")));
		// The method after it converts normally, with Next bracketed as a VB keyword.
		Assert.Contains("\tPublic Function [Next](n As Integer) As Integer\r\n\t\tReturn n + 1\r\n", vb);
	}
}
