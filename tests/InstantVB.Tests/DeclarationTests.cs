using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

public class DeclarationTests
{
	// as the main pass converts a member header
	private static string ConvertHeader(string line, out BlockType blockType)
	{
		List<string> lines = new List<string> { line, "{", "}" };
		MethodDeclarationConverter.ConvertDeclaration(ref line, lines, 0, new StringBuilder(), out blockType, TypeScope.Instance.GetTypeName(), false, false, false, out _, "", TypeScope.Instance.Interfaces, TypeScope.Instance.BaseTypeName, TypeScope.Instance.BaseTypeArity, out _, true, new List<string>(), out _, out _, false, null, out _, out _);
		return line;
	}

	// as the main pass converts a class header: the header, the base class and the interfaces
	private static string ConvertClassHeader(string line, string className, List<string> interfaces, out string baseClass, out bool staticRemoved)
	{
		_g1250.Copyright_LorriVik_g1251(ref line, className, 0, interfaces, new List<_g3612>(), null, out baseClass, out _, out staticRemoved);
		return line;
	}

	[Fact]
	public void MethodHeaderBecomesSubOrFunctionWithByRefOptionalAndParamArray()
	{
		string sub = ConvertHeader("public void Move(ref int x, out int y, int z = 5, params int[] rest)", out BlockType blockType);
		Assert.Equal(BlockType.SubBlock, blockType);
		Assert.StartsWith("Public Sub Move(ByRef x As Integer, <System.Runtime.InteropServices.Out()> ByRef y As Integer, Optional z As Integer = 5, ParamArray ", sub);
		Assert.Matches(@"ParamArray +rest(\(\)|\[\]) As Integer\)$", sub);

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

		interfaces.Clear();
		ConvertClassHeader("public class Shape : IDisposable", "Shape", interfaces, out baseClass, out _);
		Assert.Equal("", baseClass);
		Assert.Equal(new[] { "IDisposable" }, interfaces);

		// the main pass makes a Module of the class whose static modifier was removed
		Assert.Equal("Public NotInheritable Class Helpers", ConvertClassHeader("public static class Helpers", "Helpers", new List<string>(), out _, out staticRemoved));
		Assert.True(staticRemoved);
	}

	[Fact]
	public void FieldAndLocalDeclarationsBecomePrivateAndDim()
	{
		// fields (the main pass's field declaration statements)
		string line = "private int count = 1, total;";
		LocalVariables.ConvertLocal(ref line, false);
		Assert.Equal("Private count As Integer = 1, total As Integer", line);
		line = "private readonly string name;";
		LocalVariables.ConvertLocal(ref line, false);
		Assert.Equal("Private ReadOnly name As String", line);

		// locals (the main pass's local declarations)
		MainPass pass = (MainPass)Activator.CreateInstance(typeof(MainPass), true);
		int index = 0;
		line = "var a = 3;";
		LocalVariables.ConvertField(ref line, pass, new List<string> { line }, ref index);
		Assert.Equal("Dim a = 3", line);
		line = "int b = 1, c = 2;";
		LocalVariables.ConvertField(ref line, pass, new List<string> { line }, ref index);
		Assert.Equal("Dim b As Integer = 1, c As Integer = 2", line);
		line = "(int a, string b) t = (1, \"s\");";
		LocalVariables.ConvertTupleDeclaration(ref line, false);
		Assert.StartsWith("Dim t As (a As Integer, b As String) = (1, \"s\")", line);
	}

	[Fact]
	public void AttributeListBecomesVBAttributes()
	{
		string line = "[Serializable, Obsolete(\"old\")]";
		ConversionMethodAttribute.SetAttributesProperty(ref line, out string attributes, out string returnAttributes, out _, out _);
		Assert.Equal("<Serializable, Obsolete(\"old\")>", attributes);
		Assert.Equal("", line);

		line = "[DllImport(\"user32.dll\", SetLastError = true)]";
		ConversionMethodAttribute.SetAttributesProperty(ref line, out attributes, out _, out _, out _);
		Assert.Equal("<DllImport(\"user32.dll\", SetLastError := True)>", attributes);

		line = "[assembly: AssemblyTitle(\"x\")]";
		ConversionMethodAttribute.SetAttributesProperty(ref line, out attributes, out _, out _, out _);
		Assert.Equal("<Assembly: AssemblyTitle(\"x\")>", attributes);

		line = "[return: MarshalAs(UnmanagedType.Bool)]";
		ConversionMethodAttribute.SetAttributesProperty(ref line, out attributes, out returnAttributes, out _, out _);
		Assert.Equal("", attributes);
		Assert.Equal("<MarshalAs(UnmanagedType.Bool)>", returnAttributes);
	}

	[Fact]
	public void ParameterTextIsParsedIntoNameTypeModifierAndDefault()
	{
		string Parse(string parameter)
		{
			DeclarationAnalyzer.ParseParameter(parameter, out string name, out string typeArguments, out string typeName, out string arraySuffix, out string modifier, out _, out string defaultValue, out _, out bool isIn);
			return string.Join("|", name, typeName, typeArguments, arraySuffix, modifier, defaultValue, isIn);
		}

		// name | type | type arguments | array suffix | modifier | default value | in
		Assert.Equal("x|int|||ref||False", Parse("ref int x"));
		Assert.Equal("y|string|||out||False", Parse("out string y"));
		Assert.Equal("rest|object||[]|params||False", Parse("params object[] rest"));
		Assert.Equal("s|string||||\"a,b\"|False", Parse("string s = \"a,b\""));
		Assert.Equal("items|IEnumerable|<T>||this||False", Parse("this IEnumerable<T> items"));
		Assert.Equal("p|Point|||||True", Parse("in Point p"));
	}
}
