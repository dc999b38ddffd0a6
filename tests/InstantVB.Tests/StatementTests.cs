/*
 * Tests single statements, either one converter method at a time or through the full chain of
 * passes, and checks the exact VB text. The helpers reset UserSymbolTracker and clear pending
 * Notes first, because both keep state across calls. ConvertStatement runs MainPass and then the
 * final pass, while ConvertSnippet runs every pass of VBConvertIntermediateResult. Both trim their
 * result, so expected strings have no leading or trailing line breaks. Indentation is replaced by
 * tabs where it matters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

public class StatementTests
{
	// a nested statement conversion, then the final pass, as the program converts a statement
	private static string ConvertStatement(string code)
	{
		UserSymbolTracker.Instance.Reset();
		Notes.ClearPending();
		return FinalPassConversionTransformation.Convert(MainPass.Convert(code, true, null, false), "", false).Trim();
	}

	[Fact]
	public void CountingForLoopBecomesForNextAndOtherForLoopBecomesWhile()
	{
		UserSymbolTracker.Instance.Reset();
		string line = "for (int i = 0; i < 10; i++)";
		// The list holds the loop header and its body line by line, so the converter can see what
		// the body does. Go(i) changes neither i nor the limit, so For/Next is possible.
		LoopConverter.ConvertForToForNext(ref line, new List<string> { line, "{", "Go(i);", "}" }, 0, 0, true, out string variable, out bool cannotConvert, out _);
		Assert.False(cannotConvert);
		Assert.Equal("i", variable);
		// The exclusive bound i < 10 becomes the inclusive To 9.
		Assert.Equal("For i As Integer = 0 To 9", line);

		line = "for (int j = 10; j >= 0; j -= 2)";
		LoopConverter.ConvertForToForNext(ref line, new List<string> { line, "{", "}" }, 0, 0, true, out _, out cannotConvert, out _);
		// The bound j >= 0 already includes its limit, so it stays 0, and j -= 2 gives Step -2.
		Assert.Equal("For j As Integer = 10 To 0 Step -2", line);

		// a limit the body changes, or a condition with && cannot be a For/Next: the caller makes it a While loop
		line = "for (int n = 0; n < items.Count; n++)";
		// items.Add(1) in the body changes items.Count, so cannotConvert comes back true.
		LoopConverter.ConvertForToForNext(ref line, new List<string> { line, "{", "items.Add(1);", "}" }, 0, 0, true, out _, out cannotConvert, out _);
		Assert.True(cannotConvert);

		UserSymbolTracker.Instance.Reset();
		line = "for (int k = 0; k < n && ok; k++)";
		LoopConverter.ConvertForToForNext(ref line, new List<string> { line, "{", "}" }, 0, 0, true, out _, out cannotConvert, out _);
		Assert.True(cannotConvert);
		StringBuilder output = new StringBuilder();
		// Activator is asked for a non-public constructor as well, to build the MainPass the
		// method needs. The declaration of k goes to output, the condition stays as written, and
		// the increment comes back indented one unit for the caller to place.
		LoopConverter.ConvertForToWhile(ref line, output, (MainPass)Activator.CreateInstance(typeof(MainPass), true), out string iterator);
		Assert.Equal("Do While k < n && ok", line);
		Assert.Equal("\r\nDim k As Integer = 0", output.ToString());
		Assert.Equal("\r\n" + Indentation.Unit + "k += 1", iterator);
	}

	[Fact]
	public void ForEachBecomesForEach()
	{
		UserSymbolTracker.Instance.Reset();
		string line = "foreach (var item in items)";
		// With var, the VB header carries no As clause, while a named type keeps one, as the
		// second call shows. The out value is the loop variable's name.
		LoopConverter.ConvertForEach(ref line, 0, out string variable, out _);
		Assert.Equal("For Each item In items", line);
		Assert.Equal("item", variable);

		line = "foreach (string s in names)";
		LoopConverter.ConvertForEach(ref line, 0, out variable, out _);
		Assert.Equal("For Each s As String In names", line);
	}

	[Fact]
	public void CSharpOperatorsBecomeTheirVBForms()
	{
		// The ternary becomes three-argument If, ?? becomes two-argument If and == becomes =.
		// Likewise, && || ! become AndAlso OrElse Not, % becomes Mod and ++ becomes += 1.
		Assert.Equal("Dim a As Integer = If(n > 0, 1, 2)", ConvertStatement("int a = n > 0 ? 1 : 2;"));
		Assert.Equal("Dim s As String = If(o, \"none\")", ConvertStatement("string s = o ?? \"none\";"));
		Assert.Equal("Dim b As Boolean = a = 1", ConvertStatement("bool b = a == 1;"));
		Assert.Equal("Dim b As Boolean = x AndAlso y OrElse Not z", ConvertStatement("bool b = x && y || !z;"));
		Assert.Equal("Dim m As Integer = a Mod 2", ConvertStatement("int m = a % 2;"));
		Assert.Equal("i += 1", ConvertStatement("i++;"));
	}

	[Fact]
	public void HexAndBinaryLiteralsBecomeVBLiterals()
	{
		string line = "int h = 0x1F + 0xff;";
		// These methods work on raw C# text: only the literal prefix changes, and the rest of the
		// line, C# type and semicolon included, stays.
		StatementsCS.ConvertHexLiterals(ref line);
		Assert.Equal("int h = &H1F + &Hff;", line);

		line = "int b = 0b1010;";
		StatementsCS.ConvertBinaryLiterals(ref line);
		Assert.Equal("int b = &B1010;", line);

		// digit separators are not digits: sixteen hex digits still make an unsigned long
		Assert.Equal("Dim h As ULong = &HFFFF_FFFF_FFFF_FFFFUL", ConvertSnippet("ulong h = 0xFFFF_FFFF_FFFF_FFFF;"));
	}

	[Fact]
	public void CastsBecomeConversionFunctionsOrCType()
	{
		string line = "t = (string)o; f = (Foo)bar; d = (double)i;";
		// Keyword casts become the matching VB conversion function, and the cast to Foo becomes
		// CType. The line list passed in has this single entry.
		CastConversion.ConvertCastExpressions(ref line, new List<string> { line }, 0, false);
		Assert.Equal("t = CStr(o); f = CType(bar, Foo); d = CDbl(i);", line);
	}

	[Fact]
	public void GenericTypeNamesBecomeOfLists()
	{
		string line = "List<int> x = new Dictionary<string, List<Foo>>();";
		GenericTypeConverter.ConvertAngleBrackets(ref line);
		// Only the angle brackets become (Of ...), and the type keywords inside keep their C#
		// spelling.
		Assert.Equal("List(Of int) x = new Dictionary(Of string, List(Of Foo))();", line);

		line = "if (a < b && c > d)";
		GenericTypeConverter.ConvertAngleBrackets(ref line);
		// Comparison operators that look like angle brackets must stay.
		Assert.Equal("if (a < b && c > d)", line);
	}

	[Fact]
	public void CSharpTypeKeywordsBecomeVBTypeNames()
	{
		Assert.Equal("Integer", TypeNameConversion.ConvertTypeName("int"));
		Assert.Equal("UInteger", TypeNameConversion.ConvertTypeName("uint"));
		Assert.Equal("Single", TypeNameConversion.ConvertTypeName("float"));
		Assert.Equal("Object", TypeNameConversion.ConvertTypeName("dynamic"));
		Assert.Equal("Foo", TypeNameConversion.ConvertTypeName("Foo"));
		// Only whole keywords change, so the int at the start of interior is left alone.
		Assert.Equal("Dictionary(Of String, Integer) x; String interior", TypeNameConversion.ReplaceTypeKeywords("Dictionary(Of string, int) x; string interior"));
	}

	// a snippet through all passes, as the single-file job converts it
	private static string ConvertSnippet(string code)
	{
		UserSymbolTracker.Instance.Reset();
		Notes.ClearPending();
		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult(code, false, "");
		conversion.Run();
		return conversion.Result.Trim();
	}

	[Fact]
	public void SwitchWithGroupedAndDefaultLabelsBecomesSelectCase()
	{
		// The stacked cases merge into Case 1, 2, default becomes Case Else, and the break
		// statements disappear.
		Assert.Equal("Select Case n\r\n\tCase 1, 2\r\n\t\tGo()\r\n\tCase Else\r\n\t\tStop2()\r\nEnd Select",
			ConvertSnippet("switch (n) { case 1: case 2: Go(); break; default: Stop2(); break; }").Replace(Indentation.Unit, "\t"));
		// != becomes <>, and the braced body gives If ... Then with End If.
		Assert.Equal("If a <> b Then\r\n\tx = 1\r\nEnd If", ConvertSnippet("if (a != b) { x = 1; }").Replace(Indentation.Unit, "\t"));
	}

	[Fact]
	public void CharAndEscapedStringLiteralsBecomeVBLiterals()
	{
		// A char literal takes the c suffix. The \t escape becomes & vbTab &, and the escaped
		// quote is doubled. Verbatim strings keep their backslashes and doubled quotes as they
		// are.
		Assert.Equal("Dim c As Char = \"x\"c", ConvertSnippet("char c = 'x';"));
		Assert.EndsWith("Dim e As String = \"a\" & vbTab & \"b\"\"c\"", ConvertSnippet("string e = \"a\\tb\\\"c\";"));
		Assert.Equal("Dim q = \"c:\\temp\"", ConvertSnippet("var q = @\"c:\\temp\";"));
		Assert.Equal("Dim w As String = \"say \"\"hi\"\"\"", ConvertSnippet("string w = @\"say \"\"hi\"\"\";"));
	}

	[Fact]
	public void AsOperatorBecomesTryCast()
	{
		Assert.Equal("Dim u As String = TryCast(o, String)", ConvertSnippet("string u = o as string;"));
	}

	[Fact]
	public void ObjectAndCollectionInitializersTakeWithAndFrom()
	{
		// Member assignments in braces take With and a leading dot, while element lists take From.
		Assert.Equal("Dim p = New Person With {.Name = \"a\", .Age = 3}", ConvertSnippet("var p = new Person { Name = \"a\", Age = 3 };"));
		Assert.Equal("Dim list = New List(Of Integer) From {1, 2}", ConvertSnippet("var list = new List<int> { 1, 2 };"));
		// after a constructor call, also where the brace opens the next line
		Assert.Equal("Dim q = New Person(1) With {.Name = \"a\"}", ConvertSnippet("var q = new Person(1)\n{\n    Name = \"a\"\n};"));
	}

	[Fact]
	public void TypeofBecomesGetTypeAndOnlyAnUnqualifiedGetTypeCallTakesMe()
	{
		Assert.Equal("Dim t As Type = GetType(Person)", ConvertSnippet("Type t = typeof(Person);"));
		// An unqualified GetType() call gains Me, while typeof becomes VB's GetType operator.
		Assert.Equal("Dim t As Type = Me.GetType()", ConvertSnippet("Type t = GetType();"));
		// is with a type becomes TypeOf ... Is.
		Assert.Equal("Dim b As Boolean = TypeOf x Is Person", ConvertSnippet("bool b = x is Person;"));
	}

	[Fact]
	public void NullableLocalAndNullConditionalOperatorsConvert()
	{
		// The ? of a nullable local moves onto the VB name, ?. passes through, and ?? still
		// becomes If.
		Assert.Equal("Dim n? As Integer = a?.Length", ConvertSnippet("int? n = a?.Length;"));
		Assert.Equal("Dim m As Integer = If(a?.Length, 0)", ConvertSnippet("int m = a?.Length ?? 0;"));
	}

	[Fact]
	public void InterpolatedStringUsingAndLockConvert()
	{
		Assert.Equal("Dim g As String = $\"Hi {name}!\"", ConvertSnippet("string g = $\"Hi {name}!\";"));
		// The interpolated string passes unchanged. using becomes Using ... End Using, and lock
		// becomes SyncLock, with count++ inside turned into += 1.
		Assert.Equal("Using r = New StreamReader(p)\r\n\tr.ReadToEnd()\r\nEnd Using", ConvertSnippet("using (var r = new StreamReader(p)) { r.ReadToEnd(); }").Replace(Indentation.Unit, "\t"));
		Assert.Equal("SyncLock sync\r\n\tcount += 1\r\nEnd SyncLock", ConvertSnippet("lock (sync) { count++; }").Replace(Indentation.Unit, "\t"));
	}

	[Fact]
	public void AbstractVirtualAndOverrideMembersConvert()
	{
		// abstract, virtual and override map to MustInherit or MustOverride, Overridable and
		// Overrides.
		string vb = ConvertSnippet("public abstract class Shape { public abstract double Area(); public virtual string Describe() { return \"s\"; } } public class Sq : Shape { public override double Area() { return 4; } }");
		Assert.Contains("Public MustInherit Class Shape", vb);
		Assert.Contains("Public MustOverride Function Area() As Double", vb);
		Assert.Contains("Public Overridable Function Describe() As String", vb);
		Assert.Contains("Public Overrides Function Area() As Double", vb);
	}

	[Fact]
	public void AwaitInAsyncMethodBecomesAwait()
	{
		Assert.Contains("Dim n = Await LoadAsync()", ConvertSnippet("class A { async Task Go() { var n = await LoadAsync(); } }"));
	}

	[Fact]
	public void NullableFieldsAndParametersTakeTheVBNullableForm()
	{
		// Fields and parameters put the ? on the name, as locals do.
		string vb = ConvertSnippet("class A { private int? f; void Go(int? z) { } }");
		Assert.Contains("Private f? As Integer", vb);
		Assert.Contains("Private Sub Go(z? As Integer)", vb);
	}

	[Fact]
	public void NullConditionalInvokeOfAnEventBecomesRaiseEvent()
	{
		// Invoking an event through ?. becomes RaiseEvent, with this turned into Me.
		Assert.Contains("RaiseEvent Changed(Me, e)", ConvertSnippet("class A { public event EventHandler Changed; void Raise(EventArgs e) { Changed?.Invoke(this, e); } }"));
	}
}
