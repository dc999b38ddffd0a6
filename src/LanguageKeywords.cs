/*
 * Keeps fixed keyword tables for VB, C#, C++, Java and Python and answers lookups against them,
 * choosing the table for the current source or target language from the App flags. The static
 * constructor fills every table once, so the function-style set reflects whatever App language
 * flags hold when the class is first used. The lookup methods and the Source/Target properties
 * only read these shared sets. ConvertVerbatimIdentifiers turns '@'-escaped names into VB bracket
 * form, and RemoveKeywordEscapes strips '@' escapes using the source table and then the target
 * table. The remaining properties return target-language spellings of common words such as new,
 * this, base and null.
 */
using System;
using System.Collections.Generic;

public static class LanguageKeywords
{
	/// <summary>
	/// Holds each VB keyword lowercased, but its comparer ignores case, so 'DIM', 'Dim' and 'dim'
	/// all match; enumerating it yields the lowercase forms.
	/// </summary>
	private static readonly HashSet<string> vbKeywordsIgnoreCase = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	/// <summary>
	/// The same VB keywords with their written casing and the default comparer, so lookups are
	/// case-sensitive: 'Dim' matches, 'dim' does not.
	/// </summary>
	private static readonly HashSet<string> vbKeywords = new HashSet<string>();
	/// <summary>
	/// Preprocessor tables are lists rather than sets, so they keep the order the entries were
	/// added and can be returned as IReadOnlyList; some entries contain a space, such as '#End If'.
	/// </summary>
	private static readonly List<string> vbPreprocessorKeywords = new List<string>();
	private static readonly HashSet<string> vbQueryKeywords = new HashSet<string>();
	private static readonly HashSet<string> csharpKeywords = new HashSet<string>();
	/// <summary>
	/// C# contextual words, later extended with every query keyword; the entries also include
	/// 'args', 'Nullable' and 'System.Nullable'.
	/// </summary>
	private static readonly HashSet<string> csharpContextualKeywords = new HashSet<string>();
	private static readonly List<string> csharpPreprocessorKeywords = new List<string>();
	private static readonly HashSet<string> csharpQueryKeywords = new HashSet<string>();
	private static readonly HashSet<string> cppKeywords = new HashSet<string>();
	private static readonly List<string> cppPreprocessorKeywords = new List<string>();
	private static readonly HashSet<string> javaKeywords = new HashSet<string>();
	private static readonly HashSet<string> pythonKeywords = new HashSet<string>();

	/// <summary>
	/// Words written like calls, such as typeof(...) or CInt(...); its contents depend on which
	/// languages App reports as involved when the class is initialized.
	/// </summary>
	private static readonly HashSet<string> functionStyleKeywords = new HashSet<string>();

	/// <summary>
	/// Runs once, before any member is first used; every table is filled here, and none of the
	/// methods in this class add to them later.
	/// </summary>
	static LanguageKeywords()
	{
		// Called first; it reads App flags, so a later change to those flags is not reflected in
		// the function-style set.
		InitializeFunctionStyleKeywords();

		// Directive entries keep their leading '#', and each list is stored in the order shown.
		csharpPreprocessorKeywords.Add("#if");
		csharpPreprocessorKeywords.Add("#else");
		csharpPreprocessorKeywords.Add("#elif");
		csharpPreprocessorKeywords.Add("#endif");
		csharpPreprocessorKeywords.Add("#define");
		csharpPreprocessorKeywords.Add("#line");
		csharpPreprocessorKeywords.Add("#undef");
		csharpPreprocessorKeywords.Add("#error");
		csharpPreprocessorKeywords.Add("#warning");
		csharpPreprocessorKeywords.Add("#region");
		csharpPreprocessorKeywords.Add("#endregion");

		vbPreprocessorKeywords.Add("#If");
		vbPreprocessorKeywords.Add("#Else");
		vbPreprocessorKeywords.Add("#ElseIf");
		vbPreprocessorKeywords.Add("#End If");
		vbPreprocessorKeywords.Add("#Const");
		vbPreprocessorKeywords.Add("#Region");
		vbPreprocessorKeywords.Add("#End Region");

		cppPreprocessorKeywords.Add("#if");
		cppPreprocessorKeywords.Add("#ifdef");
		cppPreprocessorKeywords.Add("#ifndef");
		cppPreprocessorKeywords.Add("#else");
		cppPreprocessorKeywords.Add("#elif");
		cppPreprocessorKeywords.Add("#elifdef");
		cppPreprocessorKeywords.Add("#elifndef");
		cppPreprocessorKeywords.Add("#endif");
		cppPreprocessorKeywords.Add("#include");
		cppPreprocessorKeywords.Add("#define");
		cppPreprocessorKeywords.Add("#undef");
		// Multi-word directives are stored as single strings with exactly one space between the
		// words.
		cppPreprocessorKeywords.Add("#pragma once");
		cppPreprocessorKeywords.Add("#pragma region");
		cppPreprocessorKeywords.Add("#pragma endregion");

		csharpQueryKeywords.Add("ascending");
		csharpQueryKeywords.Add("by");
		csharpQueryKeywords.Add("descending");
		csharpQueryKeywords.Add("equals");
		csharpQueryKeywords.Add("from");
		csharpQueryKeywords.Add("group");
		csharpQueryKeywords.Add("in");
		csharpQueryKeywords.Add("into");
		csharpQueryKeywords.Add("join");
		csharpQueryKeywords.Add("let");
		csharpQueryKeywords.Add("on");
		csharpQueryKeywords.Add("orderby");
		csharpQueryKeywords.Add("select");
		csharpQueryKeywords.Add("where");

		vbQueryKeywords.Add("Aggregate");
		vbQueryKeywords.Add("Ascending");
		vbQueryKeywords.Add("Average");
		vbQueryKeywords.Add("By");
		vbQueryKeywords.Add("Count");
		vbQueryKeywords.Add("Descending");
		vbQueryKeywords.Add("Distinct");
		vbQueryKeywords.Add("Equals");
		vbQueryKeywords.Add("From");
		vbQueryKeywords.Add("Group");
		vbQueryKeywords.Add("In");
		vbQueryKeywords.Add("Into");
		vbQueryKeywords.Add("Join");
		vbQueryKeywords.Add("Let");
		vbQueryKeywords.Add("Max");
		vbQueryKeywords.Add("Min");
		vbQueryKeywords.Add("On");
		vbQueryKeywords.Add("Order");
		vbQueryKeywords.Add("Select");
		vbQueryKeywords.Add("Skip");
		vbQueryKeywords.Add("Sum");
		vbQueryKeywords.Add("Take");
		vbQueryKeywords.Add("Where");
		vbQueryKeywords.Add("While");


		javaKeywords.Add("abstract");
		javaKeywords.Add("assert");
		javaKeywords.Add("boolean");
		javaKeywords.Add("break");
		javaKeywords.Add("byte");
		javaKeywords.Add("case");
		javaKeywords.Add("catch");
		javaKeywords.Add("char");
		javaKeywords.Add("class");
		javaKeywords.Add("const");
		javaKeywords.Add("continue");
		javaKeywords.Add("default");
		javaKeywords.Add("do");
		javaKeywords.Add("double");
		javaKeywords.Add("else");
		javaKeywords.Add("enum");
		javaKeywords.Add("exports");
		javaKeywords.Add("extends");
		javaKeywords.Add("false");
		javaKeywords.Add("final");
		javaKeywords.Add("finally");
		javaKeywords.Add("float");
		javaKeywords.Add("for");
		javaKeywords.Add("goto");
		javaKeywords.Add("if");
		javaKeywords.Add("implements");
		javaKeywords.Add("import");
		javaKeywords.Add("instanceof");
		javaKeywords.Add("int");
		javaKeywords.Add("interface");
		javaKeywords.Add("long");
		javaKeywords.Add("module");
		javaKeywords.Add("native");
		javaKeywords.Add("new");
		javaKeywords.Add("null");
		javaKeywords.Add("package");
		javaKeywords.Add("private");
		javaKeywords.Add("protected");
		javaKeywords.Add("public");
		javaKeywords.Add("requires");
		javaKeywords.Add("return");
		javaKeywords.Add("short");
		javaKeywords.Add("static");
		javaKeywords.Add("strictfp");
		javaKeywords.Add("super");
		javaKeywords.Add("switch");
		javaKeywords.Add("synchronized");
		javaKeywords.Add("this");
		javaKeywords.Add("throw");
		javaKeywords.Add("throws");
		javaKeywords.Add("true");
		javaKeywords.Add("transient");
		javaKeywords.Add("try");
		javaKeywords.Add("var");
		javaKeywords.Add("void");
		javaKeywords.Add("volatile");
		javaKeywords.Add("while");


		pythonKeywords.Add("and");
		pythonKeywords.Add("as");
		pythonKeywords.Add("assert");
		pythonKeywords.Add("async");
		pythonKeywords.Add("await");
		pythonKeywords.Add("break");
		pythonKeywords.Add("case");
		pythonKeywords.Add("class");
		pythonKeywords.Add("continue");
		pythonKeywords.Add("def");
		pythonKeywords.Add("del");
		pythonKeywords.Add("elif");
		pythonKeywords.Add("else");
		pythonKeywords.Add("except");
		pythonKeywords.Add("False");
		pythonKeywords.Add("finally");
		pythonKeywords.Add("for");
		pythonKeywords.Add("from");
		pythonKeywords.Add("global");
		pythonKeywords.Add("if");
		pythonKeywords.Add("import");
		pythonKeywords.Add("in");
		pythonKeywords.Add("is");
		pythonKeywords.Add("lambda");
		pythonKeywords.Add("match");
		pythonKeywords.Add("None");
		pythonKeywords.Add("nonlocal");
		pythonKeywords.Add("not");
		pythonKeywords.Add("or");
		pythonKeywords.Add("pass");
		pythonKeywords.Add("raise");
		pythonKeywords.Add("return");
		pythonKeywords.Add("True");
		pythonKeywords.Add("try");
		pythonKeywords.Add("while");
		pythonKeywords.Add("with");
		pythonKeywords.Add("yield");


		csharpContextualKeywords.Add("Nullable");
		csharpContextualKeywords.Add("System.Nullable");
		csharpContextualKeywords.Add("add");
		csharpContextualKeywords.Add("alias");
		csharpContextualKeywords.Add("and");
		csharpContextualKeywords.Add("args");
		csharpContextualKeywords.Add("async");
		csharpContextualKeywords.Add("await");
		csharpContextualKeywords.Add("dynamic");
		csharpContextualKeywords.Add("get");
		csharpContextualKeywords.Add("global");
		csharpContextualKeywords.Add("init");
		csharpContextualKeywords.Add("nameof");
		csharpContextualKeywords.Add("nint");
		csharpContextualKeywords.Add("not");
		csharpContextualKeywords.Add("notnull");
		csharpContextualKeywords.Add("nuint");
		csharpContextualKeywords.Add("or");
		csharpContextualKeywords.Add("partial");
		csharpContextualKeywords.Add("record");
		csharpContextualKeywords.Add("remove");
		csharpContextualKeywords.Add("set");
		csharpContextualKeywords.Add("value");
		csharpContextualKeywords.Add("var");
		csharpContextualKeywords.Add("when");
		csharpContextualKeywords.Add("with");
		csharpContextualKeywords.Add("yield");
		// Copies the query keywords into the contextual set, so csharpQueryKeywords must already
		// be filled above or nothing is copied; any duplicate would simply be ignored by the
		// HashSet.
		foreach (string queryKeyword in csharpQueryKeywords)
			csharpContextualKeywords.Add(queryKeyword);



		csharpKeywords.Add("abstract");
		csharpKeywords.Add("as");
		csharpKeywords.Add("base");
		csharpKeywords.Add("bool");
		csharpKeywords.Add("break");
		csharpKeywords.Add("byte");
		csharpKeywords.Add("case");
		csharpKeywords.Add("catch");
		csharpKeywords.Add("char");
		csharpKeywords.Add("checked");
		csharpKeywords.Add("class");
		csharpKeywords.Add("const");
		csharpKeywords.Add("continue");
		csharpKeywords.Add("decimal");
		csharpKeywords.Add("default");
		csharpKeywords.Add("delegate");
		csharpKeywords.Add("do");
		csharpKeywords.Add("double");
		csharpKeywords.Add("else");
		csharpKeywords.Add("enum");
		csharpKeywords.Add("event");
		csharpKeywords.Add("explicit");
		csharpKeywords.Add("extern");
		csharpKeywords.Add("false");
		csharpKeywords.Add("finally");
		csharpKeywords.Add("fixed");
		csharpKeywords.Add("float");
		csharpKeywords.Add("for");
		csharpKeywords.Add("foreach");
		csharpKeywords.Add("goto");
		csharpKeywords.Add("if");
		csharpKeywords.Add("implicit");
		csharpKeywords.Add("in");
		csharpKeywords.Add("int");
		csharpKeywords.Add("interface");
		csharpKeywords.Add("internal");
		csharpKeywords.Add("is");
		csharpKeywords.Add("lock");
		csharpKeywords.Add("long");
		csharpKeywords.Add("namespace");
		csharpKeywords.Add("new");
		csharpKeywords.Add("null");
		csharpKeywords.Add("object");
		csharpKeywords.Add("operator");
		csharpKeywords.Add("out");
		csharpKeywords.Add("override");
		csharpKeywords.Add("params");
		csharpKeywords.Add("private");
		csharpKeywords.Add("protected");
		csharpKeywords.Add("public");
		csharpKeywords.Add("readonly");
		csharpKeywords.Add("ref");
		csharpKeywords.Add("return");
		csharpKeywords.Add("sbyte");
		csharpKeywords.Add("sealed");
		csharpKeywords.Add("short");
		csharpKeywords.Add("sizeof");
		csharpKeywords.Add("stackalloc");
		csharpKeywords.Add("static");
		csharpKeywords.Add("string");
		csharpKeywords.Add("struct");
		csharpKeywords.Add("switch");
		csharpKeywords.Add("this");
		csharpKeywords.Add("throw");
		csharpKeywords.Add("true");
		csharpKeywords.Add("try");
		csharpKeywords.Add("typeof");
		csharpKeywords.Add("uint");
		csharpKeywords.Add("ulong");
		csharpKeywords.Add("unchecked");
		csharpKeywords.Add("unsafe");
		csharpKeywords.Add("ushort");
		csharpKeywords.Add("using");
		csharpKeywords.Add("var");
		csharpKeywords.Add("virtual");
		csharpKeywords.Add("void");
		csharpKeywords.Add("volatile");
		csharpKeywords.Add("while");


		// Each VB keyword goes through AddVbKeyword so both VB sets stay in step; adding to only
		// one set would make IsVbKeyword and IsVbKeywordIgnoreCase disagree.
		AddVbKeyword("AddHandler");
		AddVbKeyword("AddressOf");
		AddVbKeyword("Alias");
		AddVbKeyword("And");
		AddVbKeyword("AndAlso");
		AddVbKeyword("As");
		AddVbKeyword("Boolean");
		AddVbKeyword("ByRef");
		AddVbKeyword("Byte");
		AddVbKeyword("ByVal");
		AddVbKeyword("Call");
		AddVbKeyword("Case");
		AddVbKeyword("Catch");
		AddVbKeyword("CBool");
		AddVbKeyword("CByte");
		AddVbKeyword("CChar");
		AddVbKeyword("CDate");
		AddVbKeyword("CDec");
		AddVbKeyword("CDbl");
		AddVbKeyword("Char");
		AddVbKeyword("CInt");
		AddVbKeyword("Class");
		AddVbKeyword("CLng");
		AddVbKeyword("CObj");
		AddVbKeyword("Const");
		AddVbKeyword("Continue");
		AddVbKeyword("CSByte");
		AddVbKeyword("CShort");
		AddVbKeyword("CSng");
		AddVbKeyword("CStr");
		AddVbKeyword("CType");
		AddVbKeyword("CUInt");
		AddVbKeyword("CULng");
		AddVbKeyword("CUShort");
		AddVbKeyword("Date");
		AddVbKeyword("Decimal");
		AddVbKeyword("Declare");
		AddVbKeyword("Default");
		AddVbKeyword("Delegate");
		AddVbKeyword("Dim");
		AddVbKeyword("DirectCast");
		AddVbKeyword("Do");
		AddVbKeyword("Double");
		AddVbKeyword("Each");
		AddVbKeyword("Else");
		AddVbKeyword("ElseIf");
		AddVbKeyword("End");
		AddVbKeyword("EndIf");
		AddVbKeyword("Enum");
		AddVbKeyword("Erase");
		AddVbKeyword("Error");
		AddVbKeyword("Event");
		AddVbKeyword("Exit");
		AddVbKeyword("False");
		AddVbKeyword("Finally");
		AddVbKeyword("For");
		AddVbKeyword("Friend");
		AddVbKeyword("Function");
		AddVbKeyword("Get");
		AddVbKeyword("GetType");
		AddVbKeyword("Global");
		AddVbKeyword("GoSub");
		AddVbKeyword("GoTo");
		AddVbKeyword("Handles");
		AddVbKeyword("If");
		AddVbKeyword("Implements");
		AddVbKeyword("Imports");
		AddVbKeyword("In");
		AddVbKeyword("Inherits");
		AddVbKeyword("Integer");
		AddVbKeyword("Interface");
		AddVbKeyword("Is");
		AddVbKeyword("IsNot");
		AddVbKeyword("Let");
		AddVbKeyword("Lib");
		AddVbKeyword("Like");
		AddVbKeyword("Long");
		AddVbKeyword("Loop");
		AddVbKeyword("Me");
		AddVbKeyword("Mod");
		AddVbKeyword("Module");
		AddVbKeyword("MustInherit");
		AddVbKeyword("MustOverride");
		AddVbKeyword("MyBase");
		AddVbKeyword("MyClass");
		AddVbKeyword("NameOf");
		AddVbKeyword("Namespace");
		AddVbKeyword("Narrowing");
		AddVbKeyword("New");
		AddVbKeyword("Next");
		AddVbKeyword("Not");
		AddVbKeyword("Nothing");
		AddVbKeyword("NotInheritable");
		AddVbKeyword("NotOverridable");
		AddVbKeyword("Object");
		AddVbKeyword("Of");
		AddVbKeyword("On");
		AddVbKeyword("Operator");
		AddVbKeyword("Option");
		AddVbKeyword("Optional");
		AddVbKeyword("Or");
		AddVbKeyword("OrElse");
		AddVbKeyword("Out");
		AddVbKeyword("Overloads");
		AddVbKeyword("Overridable");
		AddVbKeyword("Overrides");
		AddVbKeyword("ParamArray");
		AddVbKeyword("Partial");
		AddVbKeyword("Private");
		AddVbKeyword("Property");
		AddVbKeyword("Protected");
		AddVbKeyword("Public");
		AddVbKeyword("RaiseEvent");
		AddVbKeyword("ReadOnly");
		AddVbKeyword("ReDim");
		AddVbKeyword("REM");
		AddVbKeyword("RemoveHandler");
		AddVbKeyword("Resume");
		AddVbKeyword("Return");
		AddVbKeyword("SByte");
		AddVbKeyword("Select");
		AddVbKeyword("Set");
		AddVbKeyword("Shadows");
		AddVbKeyword("Shared");
		AddVbKeyword("Short");
		AddVbKeyword("Single");
		AddVbKeyword("Static");
		AddVbKeyword("Step");
		AddVbKeyword("Stop");
		AddVbKeyword("String");
		AddVbKeyword("Structure");
		AddVbKeyword("Sub");
		AddVbKeyword("SyncLock");
		AddVbKeyword("Then");
		AddVbKeyword("Throw");
		AddVbKeyword("To");
		AddVbKeyword("True");
		AddVbKeyword("Try");
		AddVbKeyword("TryCast");
		AddVbKeyword("TypeOf");
		AddVbKeyword("UInteger");
		AddVbKeyword("ULong");
		AddVbKeyword("UShort");
		AddVbKeyword("Using");
		AddVbKeyword("Variant");
		AddVbKeyword("Wend");
		AddVbKeyword("When");
		AddVbKeyword("While");
		AddVbKeyword("Widening");
		AddVbKeyword("With");
		AddVbKeyword("WithEvents");
		AddVbKeyword("WriteOnly");
		AddVbKeyword("Xor");

		cppKeywords.Add("alignas");
		cppKeywords.Add("alignof");
		cppKeywords.Add("and");
		cppKeywords.Add("and_eq");
		cppKeywords.Add("asm");
		cppKeywords.Add("auto");
		cppKeywords.Add("bitand");
		cppKeywords.Add("bitor");
		cppKeywords.Add("bool");
		cppKeywords.Add("_Bool");
		cppKeywords.Add("break");
		cppKeywords.Add("case");
		cppKeywords.Add("catch");
		cppKeywords.Add("char");
		cppKeywords.Add("char8_t");
		cppKeywords.Add("char16_t");
		cppKeywords.Add("char32_t");
		cppKeywords.Add("class");
		cppKeywords.Add("compl");
		cppKeywords.Add("_Complex");
		cppKeywords.Add("concept");
		cppKeywords.Add("const");
		cppKeywords.Add("const_cast");
		cppKeywords.Add("consteval");
		cppKeywords.Add("constexpr");
		cppKeywords.Add("constinit");
		cppKeywords.Add("continue");
		cppKeywords.Add("co_await");
		cppKeywords.Add("co_return");
		cppKeywords.Add("co_yield");
		cppKeywords.Add("decltype");
		cppKeywords.Add("default");
		cppKeywords.Add("delete");
		cppKeywords.Add("do");
		cppKeywords.Add("double");
		cppKeywords.Add("dynamic_cast");
		cppKeywords.Add("else");
		cppKeywords.Add("enum");
		cppKeywords.Add("explicit");
		cppKeywords.Add("export");
		cppKeywords.Add("extern");
		cppKeywords.Add("false");
		cppKeywords.Add("final");
		cppKeywords.Add("float");
		cppKeywords.Add("for");
		cppKeywords.Add("friend");
		cppKeywords.Add("goto");
		cppKeywords.Add("if");
		cppKeywords.Add("_Imaginary");
		cppKeywords.Add("inline");
		cppKeywords.Add("int");
		cppKeywords.Add("long");
		cppKeywords.Add("mutable");
		cppKeywords.Add("namespace");
		cppKeywords.Add("new");
		cppKeywords.Add("noexcept");
		cppKeywords.Add("not");
		cppKeywords.Add("not_eq");
		cppKeywords.Add("nullptr");
		cppKeywords.Add("operator");
		cppKeywords.Add("or_eq");
		cppKeywords.Add("override");
		cppKeywords.Add("private");
		cppKeywords.Add("protected");
		cppKeywords.Add("public");
		cppKeywords.Add("register");
		cppKeywords.Add("reinterpret_cast");
		cppKeywords.Add("requires");
		cppKeywords.Add("restrict");
		cppKeywords.Add("return");
		cppKeywords.Add("short");
		cppKeywords.Add("signed");
		cppKeywords.Add("sizeof");
		cppKeywords.Add("static");
		cppKeywords.Add("static_assert");
		cppKeywords.Add("static_cast");
		cppKeywords.Add("struct");
		cppKeywords.Add("switch");
		cppKeywords.Add("template");
		cppKeywords.Add("this");
		cppKeywords.Add("thread_local");
		cppKeywords.Add("throw");
		cppKeywords.Add("true");
		cppKeywords.Add("try");
		cppKeywords.Add("typedef");
		cppKeywords.Add("typeid");
		cppKeywords.Add("typename");
		cppKeywords.Add("union");
		cppKeywords.Add("unsigned");
		cppKeywords.Add("using");
		cppKeywords.Add("virtual");
		cppKeywords.Add("void");
		cppKeywords.Add("volatile");
		cppKeywords.Add("wchar_t");
		cppKeywords.Add("while");
		cppKeywords.Add("xor");
		cppKeywords.Add("xor_eq");
	}
	/// <summary>
	/// Adds only the words for languages App reports as involved. 'sizeof' can be added by both the
	/// C++ and the C# branch, and the HashSet keeps one copy.
	/// </summary>
	private static void InitializeFunctionStyleKeywords()
	{
		if (App.InvolvesCPlusPlus)
			functionStyleKeywords.Add("sizeof");

		if (App.InvolvesCSharp)
		{
			functionStyleKeywords.Add("typeof");
			functionStyleKeywords.Add("sizeof");
		}
		if (App.InvolvesVB)
		{
			// VB conversion operators; CTypeDynamic is listed here but is not in either VB keyword
			// set.
			functionStyleKeywords.Add("GetType");
			functionStyleKeywords.Add("CType");
			functionStyleKeywords.Add("CTypeDynamic");
			functionStyleKeywords.Add("DirectCast");
			functionStyleKeywords.Add("TryCast");
			functionStyleKeywords.Add("CBool");
			functionStyleKeywords.Add("CByte");
			functionStyleKeywords.Add("CChar");
			functionStyleKeywords.Add("CDate");
			functionStyleKeywords.Add("CDec");
			functionStyleKeywords.Add("CDbl");
			functionStyleKeywords.Add("CInt");
			functionStyleKeywords.Add("CLng");
			functionStyleKeywords.Add("CObj");
			functionStyleKeywords.Add("CSByte");
			functionStyleKeywords.Add("CShort");
			functionStyleKeywords.Add("CSng");
			functionStyleKeywords.Add("CStr");
			functionStyleKeywords.Add("CUInt");
			functionStyleKeywords.Add("CULng");
			functionStyleKeywords.Add("CUShort");
		}
	}
	private static void AddVbKeyword(string keyword)
	{
		// The lowercase form goes into the case-insensitive set. Its comparer makes the
		// lowercasing irrelevant to lookups; it only affects the strings seen when the set is
		// enumerated, as RemoveKeywordEscapes and VbKeywordsIgnoreCase callers do.
		vbKeywordsIgnoreCase.Add(keyword.ToLower());
		vbKeywords.Add(keyword);
	}
	internal static bool IsJavaKeyword(string word)
	{
		return javaKeywords.Contains(word);
	}
	internal static bool IsPythonKeyword(string word)
	{
		return pythonKeywords.Contains(word);
	}
	/// <summary>
	/// Case-insensitive: 'end', 'END' and 'End' all return true.
	/// </summary>
	internal static bool IsVbKeywordIgnoreCase(string word)
	{
		return vbKeywordsIgnoreCase.Contains(word);
	}
	/// <summary>
	/// Case-sensitive: only the exact casing that was added, such as 'ReDim' or 'REM', returns
	/// true.
	/// </summary>
	internal static bool IsVbKeyword(string word)
	{
		return vbKeywords.Contains(word);
	}
	/// <summary>
	/// Uses the default comparer, so 'Where' returns true while 'where' returns false.
	/// </summary>
	internal static bool IsVbQueryKeyword(string word)
	{
		return vbQueryKeywords.Contains(word);
	}
	internal static bool IsCSharpKeyword(string word)
	{
		return csharpKeywords.Contains(word);
	}
	internal static bool IsCSharpContextualKeyword(string word)
	{
		return csharpContextualKeywords.Contains(word);
	}
	internal static bool IsCSharpQueryKeyword(string word)
	{
		return csharpQueryKeywords.Contains(word);
	}
	internal static bool IsCppKeyword(string word)
	{
		return cppKeywords.Contains(word);
	}
	/// <summary>
	/// Returns an empty result for every word when App reported no involved language at
	/// initialization, because the set is then empty.
	/// </summary>
	internal static bool IsFunctionStyleKeyword(string word)
	{
		return functionStyleKeywords.Contains(word);
	}

	internal static HashSet<string> VbKeywordsIgnoreCase
	{
		get { return vbKeywordsIgnoreCase; }
	}
	/// <summary>
	/// Checks the target flags in a fixed order, C++ first, so the first flag that is set decides.
	/// It returns null when no flag is set, and the case-sensitive VB set for a VB target.
	/// </summary>
	public static HashSet<string> TargetKeywords
	{
		get
		{
			if (App.TargetIsCPlusPlus)
				return cppKeywords;
			else if (App.TargetIsCSharp)
				return csharpKeywords;
			else if (App.TargetIsJava)
				return javaKeywords;
			else if (App.TargetIsVB)
				return vbKeywords;
			else if (App.TargetIsPython)
				return pythonKeywords;
			else
				return null;
		}
	}
	/// <summary>
	/// Mirrors TargetKeywords but has no Python branch, so a Python source, or no source flag,
	/// yields null.
	/// </summary>
	public static HashSet<string> SourceKeywords
	{
		get
		{
			if (App.SourceIsCPlusPlus)
				return cppKeywords;
			else if (App.SourceIsCSharp)
				return csharpKeywords;
			else if (App.SourceIsJava)
				return javaKeywords;
			else if (App.SourceIsVB)
				return vbKeywords;
			else
				return null;
		}
	}
	/// <summary>
	/// A VB target uses the case-insensitive set instead of TargetKeywords, so 'class' counts as a
	/// VB keyword through 'Class'; other targets compare case-sensitively.
	/// </summary>
	public static bool IsTargetKeyword(string word)
	{
		return App.TargetIsVB ? vbKeywordsIgnoreCase.Contains(word) : TargetKeywords.Contains(word);
	}
	/// <summary>
	/// Same rule for the source side: a VB source ignores case, any other source uses
	/// SourceKeywords as it stands.
	/// </summary>
	public static bool IsSourceKeyword(string word)
	{
		return App.SourceIsVB ? vbKeywordsIgnoreCase.Contains(word) : SourceKeywords.Contains(word);
	}
	internal static HashSet<string> VbKeywords
	{
		get { return vbKeywords; }
	}
	/// <summary>
	/// Only C++, C# and VB targets have a list; Java, Python and an unset target all yield null.
	/// </summary>
	public static IReadOnlyList<string> TargetPreprocessorKeywords
	{
		get
		{
			if (App.TargetIsCPlusPlus)
				return cppPreprocessorKeywords;
			else if (App.TargetIsCSharp)
				return csharpPreprocessorKeywords;
			else if (App.TargetIsVB)
				return vbPreprocessorKeywords;
			else if (App.TargetIsJava)
				return null;
			else if (App.TargetIsPython)
				return null;
			else
				return null;
		}
	}
	public static IReadOnlyList<string> SourcePreprocessorKeywords
	{
		get
		{
			if (App.SourceIsCPlusPlus)
				return cppPreprocessorKeywords;
			else if (App.SourceIsCSharp)
				return csharpPreprocessorKeywords;
			else if (App.SourceIsVB)
				return vbPreprocessorKeywords;
			else if (App.SourceIsJava)
				return null;
			else
				return null;
		}
	}
	internal static void ConvertVerbatimIdentifiers(ref string code)
	{
		// Starts at -1 so the first search begins at index 0.
		int position = -1;

		// Each search resumes one past the last '@'. After a replacement, code[position] holds '['
		// or the first letter of the word, so the same '@' is never found twice.
		while ((position = StringHelper.IndexOfCode(code, '@', position + 1)) > -1)
		{
			// Cancelling returns at once and leaves the edits made so far in code.
			if (App.IsCancelled)
				return;

			// A trailing '@' has no identifier after it, so the scan stops and leaves it in place.
			if (position + 1 == code.Length)
				return;

			// The word starts just after the '@'; its length sets how many characters each
			// replacement below covers.
			string word = IdentifierHelper.GetIdentifierAt(code, position + 1);

			// After a member access, only New can be bracketed and every other word just loses its
			// '@'. Outside a member access, the word is bracketed only when it is a target
			// keyword; otherwise the '@' is removed.
			if (IdentifierHelper.IsPartOfMemberAccess(code, position))
			{
				if (word == "New")
				{
					// The qualifier is the dotted word before the '@' with trailing dots trimmed,
					// so 'MyBase.' gives 'MyBase'.
					string qualifier = IdentifierHelper.GetQualifiedWordBefore(code, position - 1).TrimEnd(new char[] { '.' });

					// The bounds check guards the index of the character after the word.
					// 'MyBase.@New(' or 'Me.@New(' only loses the '@', and continue skips the
					// bracketing below.
					if ((position + 1 + word.Length) < code.Length && code[position + 1 + word.Length] == '(')
						if (qualifier == VBKeywords.MyBase || qualifier == VBKeywords.Me)
						{
							code = code.Remove(position, 1);
							continue;
						}

					// Any other New after a dot, including one not followed by '(', is escaped:
					// 'x.@New' becomes 'x.[New]', replacing the '@' and the word together.
					code = StringHelper.ReplaceRange(code, position, (1 + word.Length), "[" + word + "]");
				}
				else
					code = code.Remove(position, 1);
			}
			else if (IsTargetKeyword(word))
				code = StringHelper.ReplaceRange(code, position, (1 + word.Length), "[" + word + "]");
			else
				code = code.Remove(position, 1);
		}
		// Quick checks first: the pair fixes run only when code contains a '[' and a '] ['
		// sequence.
		if (code.IndexOf('[') > -1)
		{
			if (StringHelper.IndexOfCode(code, "] [", 0, true) > -1)
			{
				// When a bracketed statement keyword is followed by the same bracketed word, the
				// first one is unbracketed: '[Return] [Return]' becomes 'Return [Return]'. The
				// same applies to Case, SyncLock and Using, using the VB spellings from
				// VBKeywords.
				code = StringHelper.ReplaceWord(code, "[" + VBKeywords.Return + "] [" + VBKeywords.Return + "]", VBKeywords.Return + " [" + VBKeywords.Return + "]", false, true);
				code = StringHelper.ReplaceWord(code, "[" + VBKeywords.Case + "] [" + VBKeywords.Case + "]", VBKeywords.Case + " [" + VBKeywords.Case + "]", false, true);
				code = StringHelper.ReplaceWord(code, "[" + VBKeywords.SyncLock + "] [" + VBKeywords.SyncLock + "]", VBKeywords.SyncLock + " [" + VBKeywords.SyncLock + "]", false, true);
				code = StringHelper.ReplaceWord(code, "[" + VBKeywords.Using + "] [" + VBKeywords.Using + "]", VBKeywords.Using + " [" + VBKeywords.Using + "]", false, true);
			}
		}
	}
	/// <summary>
	/// Removes '@' escapes in two passes: first for keywords of the source language, then, if any
	/// '@' remains, for keywords of the target language. StatementsCS.RemoveKeywordEscapes runs at
	/// the end in every case.
	/// </summary>
	internal static void RemoveKeywordEscapes(ref string code)
	{
		// All '@' handling is skipped when code has no '@'. A C# or Python source matches no
		// branch of the first pass and goes straight to the target pass.
		if (code.IndexOf('@') > -1)
		{
			// For a VB source the enumerated set holds lowercase words, so each replacement is
			// copied from code itself, starting after the '@', which keeps the casing written in
			// code rather than the set's lowercase form.
			if (App.SourceIsVB)
				foreach (string keyword in vbKeywordsIgnoreCase)
				{
					// Reset for each keyword so every keyword scan starts at index 0.
					int i = -1;

					while ((i = StringHelper.IndexOfCode(code, "@" + keyword, i + 1, false)) > -1)
					{
						string original = code.Substring(i + 1, keyword.Length);
						// Replacing 1 + length characters with length characters shortens code by
						// one; resuming at i + 1 lands inside the unescaped word, before any later
						// '@'.
						code = StringHelper.ReplaceRange(code, i, 1 + keyword.Length, original);
					}
				}
			else if (App.SourceIsCPlusPlus || App.SourceIsJava)
				foreach (string sourceKeyword in SourceKeywords)
					code = StringHelper.Replace(code, "@" + sourceKeyword, sourceKeyword, true, true);

			// Checked again because the first pass may have removed every '@'.
			if (code.IndexOf('@') > -1)
			{
				// The second pass picks its method by source first: a VB source uses the same
				// index loop over the target set, a VB target replaces against the lowercase VB
				// set, and any other pair replaces each target keyword directly.
				if (App.SourceIsVB)
					foreach (string targetKeyword in TargetKeywords)
					{
						int i = -1;

						while ((i = StringHelper.IndexOfCode(code, "@" + targetKeyword, i + 1, false)) > -1)
						{
							string original = code.Substring(i + 1, targetKeyword.Length);
							code = StringHelper.ReplaceRange(code, i, 1 + targetKeyword.Length, original);
						}
					}
				else if (App.TargetIsVB)
					foreach (string vbKeyword in VbKeywordsIgnoreCase)
						code = StringHelper.Replace(code, "@" + vbKeyword, vbKeyword, true, true);
				else
					foreach (string targetKeyword in TargetKeywords)
						code = StringHelper.Replace(code, "@" + targetKeyword, targetKeyword, true, true);

				// For a Java source, a doubled '@@' left after both passes is reduced to a single
				// '@'.
				if (App.SourceIsJava)
					code = StringHelper.Replace(code, "@@", "@", true, true);
			}
		}

		// Reached even when code had no '@', so this step always runs last.
		StatementsCS.RemoveKeywordEscapes(ref code);
	}
	/// <summary>
	/// These properties give the target language's spelling of a word and check App.TargetFormat on
	/// every read; here a VB target gives 'New' and every other target 'new'.
	/// </summary>
	internal static string NewKeyword
	{
		get
		{
			return App.TargetFormat == CodeFormat.VBCode ? "New" : "new";
		}
	}
	internal static string ReturnKeyword
	{
		get
		{
			// VB gives 'Return'; every other target gives 'return'.
			return App.TargetFormat == CodeFormat.VBCode ? "Return" : "return";
		}
	}
	internal static string ThisKeyword
	{
		get
		{
			// VB gives 'Me'; every other target gives 'this'.
			return App.TargetFormat == CodeFormat.VBCode ? "Me" : "this";
		}
	}
	internal static string BaseKeyword
	{
		get
		{
			// C++ shares C#'s 'base', Java gives 'super' and VB 'MyBase'. For any other format the
			// source/target pair decides.
			if (App.TargetFormat == CodeFormat.CPlusCode || App.TargetFormat == CodeFormat.CSharpCode)
				return "base";
			else if (App.TargetFormat == CodeFormat.JavaCode)
				return "super";
			else if (App.TargetFormat == CodeFormat.VBCode)
				return "MyBase";
			else
			{
				// Java to Python gives 'super'; C# or C++ to Python, and any other pair, give
				// 'base'.
				if (App.IsCSharpToPython || App.IsCPlusPlusToPython)
					return "base";
				else if (App.IsJavaToPython)
					return "super";
				else
					return "base";
			}
		}
	}
	internal static string TrueKeyword
	{
		get
		{
			// Python and VB capitalize, giving 'True'; every other target gives 'true'.
			return App.TargetFormat == CodeFormat.PythonCode || App.TargetFormat == CodeFormat.VBCode ? "True" : "true";
		}
	}
	internal static string FalseKeyword
	{
		get
		{
			// Same split as TrueKeyword: 'False' for Python and VB, 'false' otherwise.
			return App.TargetFormat == CodeFormat.PythonCode || App.TargetFormat == CodeFormat.VBCode ? "False" : "false";
		}
	}
	internal static string NullKeyword
	{
		get
		{
			// C# and Java give 'null', C++ 'nullptr', VB 'Nothing' and Python 'None'; any other
			// format falls back to 'null'.
			if (App.TargetFormat == CodeFormat.CSharpCode || App.TargetFormat == CodeFormat.JavaCode)
				return "null";
			else if (App.TargetFormat == CodeFormat.CPlusCode)
				return "nullptr";
			else
				return App.TargetFormat == CodeFormat.VBCode ? "Nothing" : App.TargetFormat == CodeFormat.PythonCode ? "None" : "null";
		}
	}
}
