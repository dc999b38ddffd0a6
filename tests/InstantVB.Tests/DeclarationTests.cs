/*
 * Unit-level tests call single converter entry points directly on one line of C# and inspect the
 * ref-updated text and the out values. ConvertMembers instead wraps member text in a namespace and
 * a class and runs every pass through VBConvertIntermediateResult. UserSymbolTracker.Instance is a
 * shared singleton, so the snippet helpers reset it before and after each run to keep the symbols
 * of one conversion out of the next. Header conversion reads the current type's name, interfaces
 * and base type from TypeScope.Instance, another shared instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

public class DeclarationTests
{
	// as the main pass converts a member header
	private static string ConvertHeader(string line, out BlockType blockType)
	{
		// The header is followed by an empty body, so the converter, given the list and the
		// header's index 0, sees a complete member.
		List<string> lines = new List<string> { line, "{", "}" };
		// Most outputs are discarded; only the rewritten line and the block kind are checked.
		MethodDeclarationConverter.ConvertDeclaration(ref line, lines, 0, new StringBuilder(), out blockType, TypeScope.Instance.GetTypeName(), false, false, false, out _, "", TypeScope.Instance.Interfaces, TypeScope.Instance.BaseTypeName, TypeScope.Instance.BaseTypeArity, out _, true, new List<string>(), out _, out _, false, null, out _, out _);
		return line;
	}

	// as the main pass converts a class header: the header, the base class and the interfaces
	private static string ConvertClassHeader(string line, string className, List<string> interfaces, out string baseClass, out bool staticRemoved)
	{
		// The interfaces list passed in is appended to by the call and the base class comes back
		// separately, so the returned header carries neither.
		TypeHeaderConverter.ConvertClassHeader(ref line, className, 0, interfaces, new List<BaseTypeEntry>(), null, out baseClass, out _, out staticRemoved);
		return line;
	}

	[Fact]
	public void MethodHeaderBecomesSubOrFunctionWithByRefOptionalAndParamArray()
	{
		string sub = ConvertHeader("public void Move(ref int x, out int y, int z = 5, params int[] rest)", out BlockType blockType);
		Assert.Equal(BlockType.SubBlock, blockType);
		// C# out has no VB keyword, so y becomes ByRef with the interop Out attribute; a default
		// value becomes Optional and params becomes ParamArray.
		Assert.StartsWith("Public Sub Move(ByRef x As Integer, <System.Runtime.InteropServices.Out()> ByRef y As Integer, Optional z As Integer = 5, ParamArray ", sub);
		// The pattern accepts either () or [] after rest and any number of spaces after
		// ParamArray, pinning only the name, the array form and the element type.
		Assert.Matches(@"ParamArray +rest(\(\)|\[\]) As Integer\)$", sub);

		// A non-void return type gives a Function with an As clause and reports FunctionBlock,
		// where void above gave SubBlock.
		Assert.Equal("Public Function Sum(a As Integer, Optional s As String = \"x\") As Integer", ConvertHeader("public int Sum(int a, string s = \"x\")", out blockType));
		Assert.Equal(BlockType.FunctionBlock, blockType);
	}

	[Fact]
	public void ClassHeaderSeparatesBaseClassFromInterfacesAndStaticClassIsNotInheritable()
	{
		List<string> interfaces = new List<string>();
		Assert.Equal("Public Class Shape", ConvertClassHeader("public class Shape : Base, IDisposable, IComparable<Shape>", "Shape", interfaces, out string baseClass, out bool staticRemoved));
		Assert.Equal("Base", baseClass);
		Assert.Equal(new[] { "IDisposable", "IComparable(Of Shape)" }, interfaces);
		Assert.False(staticRemoved);

		// Cleared because the converter appends to the list it is handed.
		interfaces.Clear();
		ConvertClassHeader("public class Shape : IDisposable", "Shape", interfaces, out baseClass, out _);
		// With only IDisposable listed the base class comes back empty, so the first entry of the
		// base list is not simply taken as the base class.
		Assert.Equal("", baseClass);
		Assert.Equal(new[] { "IDisposable" }, interfaces);

		// the main pass makes a Module of the class whose static modifier was removed
		Assert.Equal("Public NotInheritable Class Helpers", ConvertClassHeader("public static class Helpers", "Helpers", new List<string>(), out _, out staticRemoved));
		// static is dropped from the header, NotInheritable is put in its place, and staticRemoved
		// reports the change.
		Assert.True(staticRemoved);
	}

	[Fact]
	public void FieldAndLocalDeclarationsBecomePrivateAndDim()
	{
		// fields (the main pass's field declaration statements)
		string line = "private int count = 1, total;";
		LocalVariables.ConvertLocal(ref line, false);
		// Each declarator gets its own As clause, and total, which has no initializer, is declared
		// without one.
		Assert.Equal("Private count As Integer = 1, total As Integer", line);
		line = "private readonly string name;";
		LocalVariables.ConvertLocal(ref line, false);
		Assert.Equal("Private ReadOnly name As String", line);

		// locals (the main pass's local declarations)
		MainPass pass = (MainPass)Activator.CreateInstance(typeof(MainPass), true);
		int index = 0;
		// var has no VB spelling, so the declaration becomes Dim with no As clause and the type is
		// inferred from the initializer.
		line = "var a = 3;";
		LocalVariables.ConvertField(ref line, pass, new List<string> { line }, ref index);
		Assert.Equal("Dim a = 3", line);
		line = "int b = 1, c = 2;";
		LocalVariables.ConvertField(ref line, pass, new List<string> { line }, ref index);
		Assert.Equal("Dim b As Integer = 1, c As Integer = 2", line);
		line = "(int a, string b) t = (1, \"s\");";
		// The declared tuple type moves into an As clause after the variable name, with its
		// elements in Name As Type form.
		LocalVariables.ConvertTupleDeclaration(ref line, false);
		Assert.StartsWith("Dim t As (a As Integer, b As String) = (1, \"s\")", line);
	}

	[Fact]
	public void AttributeListBecomesVBAttributes()
	{
		string line = "[Serializable, Obsolete(\"old\")]";
		// The attributes come back through the out values, and the line is emptied, as the
		// assertion below shows.
		ConversionMethodAttribute.SetAttributesProperty(ref line, out string attributes, out string returnAttributes, out _, out _);
		Assert.Equal("<Serializable, Obsolete(\"old\")>", attributes);
		Assert.Equal("", line);

		// Named arguments switch from = to := and true becomes True, while the string argument is
		// kept as written.
		line = "[DllImport(\"user32.dll\", SetLastError = true)]";
		ConversionMethodAttribute.SetAttributesProperty(ref line, out attributes, out _, out _, out _);
		Assert.Equal("<DllImport(\"user32.dll\", SetLastError := True)>", attributes);

		line = "[assembly: AssemblyTitle(\"x\")]";
		ConversionMethodAttribute.SetAttributesProperty(ref line, out attributes, out _, out _, out _);
		Assert.Equal("<Assembly: AssemblyTitle(\"x\")>", attributes);

		// A return: target goes to the separate return-attribute output and leaves the ordinary
		// attributes empty.
		line = "[return: MarshalAs(UnmanagedType.Bool)]";
		ConversionMethodAttribute.SetAttributesProperty(ref line, out attributes, out returnAttributes, out _, out _);
		Assert.Equal("", attributes);
		Assert.Equal("<MarshalAs(UnmanagedType.Bool)>", returnAttributes);
	}

	[Fact]
	public void ParameterTextIsParsedIntoNameTypeModifierAndDefault()
	{
		// Joins the outputs in a fixed order that differs from the out-parameter order, empty
		// fields showing as adjacent bars. For "ref int x" the name is x, the type int, there are
		// no type arguments or array suffix, the modifier is ref, there is no default and isIn is
		// False, giving x|int|||ref||False.
		string Parse(string parameter)
		{
			DeclarationAnalyzer.ParseParameter(parameter, out string name, out string typeArguments, out string typeName, out string arraySuffix, out string modifier, out _, out string defaultValue, out _, out bool isIn);
			return string.Join("|", name, typeName, typeArguments, arraySuffix, modifier, defaultValue, isIn);
		}

		// name | type | type arguments | array suffix | modifier | default value | in
		Assert.Equal("x|int|||ref||False", Parse("ref int x"));
		Assert.Equal("y|string|||out||False", Parse("out string y"));
		Assert.Equal("rest|object||[]|params||False", Parse("params object[] rest"));
		// The comma inside the string default does not split the parameter, and the default keeps
		// its quotes.
		Assert.Equal("s|string||||\"a,b\"|False", Parse("string s = \"a,b\""));
		// The extension-method this is reported as the modifier, and the generic arguments are
		// split off the type name together with their angle brackets.
		Assert.Equal("items|IEnumerable|<T>||this||False", Parse("this IEnumerable<T> items"));
		// in is reported through isIn, not through the modifier, which stays empty.
		Assert.Equal("p|Point|||||True", Parse("in Point p"));
	}

	// a class's members converted through all passes, as the snippet runner does
	private static string ConvertMembers(string members, string baseList = "", string before = "")
	{
		// Reset first so symbols recorded by an earlier conversion cannot affect this one, and
		// again afterwards so this one leaves none behind.
		UserSymbolTracker.Instance.Reset();
		// Sample provides the fields count and items for member snippets to use; before is placed
		// ahead of the class inside the namespace, and baseList right after the class name. Types
		// in the namespace come out one tab deep, members two and statements three.
		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult("namespace Demo\n{\n" + before + "    public class Sample" + baseList + "\n    {\n        private int count;\n        private int[] items = new int[4];\n" + members + "\n    }\n}\n", false, "");
		conversion.Run();
		UserSymbolTracker.Instance.Reset();
		return conversion.Result;
	}

	[Fact]
	public void ExpressionBodiedMembersBecomeReadOnlyPropertyFunctionAndSub()
	{
		string vb = ConvertMembers("        public int Total => count * 2;\n        public int Twice(int x) => x * 2;\n        public void Log(string s) => Console.WriteLine(s);\n");
		// An expression-bodied property has only a getter, hence ReadOnly with a Get that returns
		// the expression.
		Assert.Contains("Public ReadOnly Property Total() As Integer\r\n\t\t\tGet\r\n\t\t\t\tReturn count * 2\r\n\t\t\tEnd Get\r\n\t\tEnd Property", vb);
		Assert.Contains("Public Function Twice(x As Integer) As Integer\r\n\t\t\tReturn x * 2\r\n\t\tEnd Function", vb);
		Assert.Contains("Public Sub Log(s As String)\r\n\t\t\tConsole.WriteLine(s)\r\n\t\tEnd Sub", vb);
	}

	[Fact]
	public void IndexerBecomesDefaultItemProperty()
	{
		string vb = ConvertMembers("        public int this[int i]\n        {\n            get { return items[i]; }\n            set { items[i] = value; }\n        }\n");
		// The indexer becomes the default property Item, and items[i] becomes items(i) in both
		// accessors.
		Assert.Contains("Default Public Property Item(i As Integer) As Integer\r\n\t\t\tGet\r\n\t\t\t\tReturn items(i)\r\n\t\t\tEnd Get\r\n\t\t\tSet(value As Integer)\r\n\t\t\t\titems(i) = value", vb);
	}

	[Fact]
	public void MemberOfAnInterfaceOfTheBaseListImplementsIt()
	{
		// IShape is declared in the same namespace ahead of Sample, so the conversion knows its
		// members by the time it reaches Sample's base list.
		string vb = ConvertMembers("        public int Area()\n        {\n            return 1;\n        }\n        public void Move(int dx, int dy)\n        {\n        }\n", " : IShape", "    public interface IShape\n    {\n        int Area();\n        void Move(int dx, int dy);\n    }\n");
		Assert.Contains("Public Function Area() As Integer Implements IShape.Area", vb);
		// a member with parameters: the interface's members are recorded with their parameter types
		Assert.Contains("Public Sub Move(dx As Integer, dy As Integer) Implements IShape.Move", vb);
	}

	[Fact]
	public void OperatorOverloadBecomesSharedOperator()
	{
		string vb = ConvertMembers("        public static Sample operator +(Sample a, Sample b)\n        {\n            return a;\n        }\n");
		// The operator's static becomes Shared and the body is closed by End Operator.
		Assert.Contains("Public Shared Operator +(a As Sample, b As Sample) As Sample\r\n\t\t\tReturn a\r\n\t\tEnd Operator", vb);
	}

	[Fact]
	public void UsingAliasBecomesImportsAliasOfTheVBType()
	{
		UserSymbolTracker.Instance.Reset();
		// A using alias has to stand before the namespace, so this case cannot go through
		// ConvertMembers; the Imports line must come first in the output.
		VBConvertIntermediateResult conversion = new VBConvertIntermediateResult("using Map = System.Collections.Generic.Dictionary<string, int>;\n\nnamespace Demo\n{\n    public class Sample\n    {\n    }\n}\n", false, "");
		conversion.Run();
		UserSymbolTracker.Instance.Reset();
		Assert.StartsWith("Imports Map = System.Collections.Generic.Dictionary(Of String, Integer)\r\n", conversion.Result);
	}

	[Fact]
	public void DoWhileBecomesDoLoopWhileWithTheConditionConverted()
	{
		string vb = ConvertMembers("        public void Drain(bool more)\n        {\n            do\n            {\n                count++;\n            } while (more && count < 10);\n        }\n");
		// VB has no ++, so count++ becomes count += 1, and && becomes AndAlso, which also
		// short-circuits; the condition moves to Loop While after the body, so the body still runs
		// at least once.
		Assert.Contains("\t\t\tDo\r\n\t\t\t\tcount += 1\r\n\t\t\tLoop While more AndAlso count < 10", vb);
	}

	[Fact]
	public void PartialNestedFlagsAndConstrainedGenericTypesKeepTheirModifiers()
	{
		// The types passed as before sit one tab deep in the namespace, while Entry is nested in
		// Sample and so sits two deep.
		string vb = ConvertMembers("        public class Entry\n        {\n        }\n", "", "    [Flags]\n    public enum Access\n    {\n        None = 0,\n        Read = 1\n    }\n    public partial class Store\n    {\n    }\n    public class Box<T> where T : new()\n    {\n    }\n");
		Assert.Contains("\t<Flags>\r\n\tPublic Enum Access\r\n", vb);
		Assert.Contains("\tPartial Public Class Store\r\n", vb);
		// The new() constraint moves into the type parameter list as T As New.
		Assert.Contains("\tPublic Class Box(Of T As New)\r\n", vb);
		Assert.Contains("\t\tPublic Class Entry\r\n\t\tEnd Class", vb);
	}

	[Fact]
	public void ExtensionMethodBecomesModuleFunctionWithExtensionAttribute()
	{
		string vb = ConvertMembers("", "", "    public static class IntExtensions\n    {\n        public static int Twice(this int x)\n        {\n            return x * 2;\n        }\n    }\n");
		// The static class becomes a Module, and the this modifier is dropped from the parameter;
		// instead the method carries the Extension attribute, followed by a line continuation.
		Assert.Contains("\tPublic Module IntExtensions\r\n\t\t<System.Runtime.CompilerServices.Extension> _\r\n\t\tPublic Function Twice(x As Integer) As Integer\r\n", vb);
	}

	[Fact]
	public void AsyncAndIteratorMethodsWithContinueAndBreak()
	{
		// async with Task<int> gives an Async Function, and a method containing yield return gives
		// an Iterator Function that uses Yield. In VB, continue and break inside the for loop must
		// name the loop kind: Continue For and Exit For.
		string vb = ConvertMembers("        public async Task<int> LoadAsync()\n        {\n            return count;\n        }\n        public IEnumerable<int> Numbers(int n)\n        {\n            for (int i = 0; i < n; i++)\n            {\n                if (i == 3)\n                {\n                    continue;\n                }\n                if (i == 8)\n                {\n                    break;\n                }\n                yield return i;\n            }\n        }\n");
		Assert.Contains("Public Async Function LoadAsync() As Task(Of Integer)", vb);
		Assert.Contains("Public Iterator Function Numbers(n As Integer) As IEnumerable(Of Integer)", vb);
		Assert.Contains("\t\t\t\t\tContinue For\r\n", vb);
		Assert.Contains("\t\t\t\t\tExit For\r\n", vb);
		Assert.Contains("\t\t\t\tYield i\r\n\t\t\tNext", vb);
	}
}
