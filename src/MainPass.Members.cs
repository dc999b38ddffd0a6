/*
 * Turns C# member and type declarations into VB text during the main pass, rewriting the current
 * line in place and appending extra generated lines to the output builder or to the context's
 * output list. BeginMember and EndMember bracket a member: BeginMember pushes a TypeScope member
 * scope and an OpenBlock and fills per-member fields on the context, while EndMember resets those
 * fields, pops the member scope and clears tracked locals. ExtractAttributes saves the raw line in
 * MainPass.CurrentLine before attributes are removed, and BeginMember and ConvertClassHeader read
 * that raw text back. The other methods handle delegates, extern API declarations, auto-properties
 * (expanded into a backing field with Get/Set when an accessor has its own modifier), class
 * headers (including interface forwarding stubs) and for loops (pushed as For or While blocks).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed partial class MainPass
{
	/// <summary>
	/// Resets every per-member field that BeginMember sets, then pops the member scope that
	/// BeginMember pushed and clears local-variable tracking so the next member starts from empty
	/// state.
	/// </summary>
	private static void EndMember(MainPass context)
	{
		context._isLambdaBody = false;
		context.IsStaticMember = false;
		context.InInitializeComponent = false;
		context.MemberName = "";
		context.CurrentTypeName = "";
		// Drops the ValueConverter that BeginMember built from the member's return type
		// information.
		context._helper = null;
		context.Aliases.Clear();

		TypeScope.Instance.PopMember();
		UserSymbolTracker.Instance.ClearLocals();
	}

	/// <summary>
	/// Converts a member declaration line. Const and unsafe members are commented out and reported
	/// as handled before any scope is pushed. Otherwise it strips extern and a leading partial
	/// modifier, pushes a member scope, converts the declaration, applies a member rename if one is
	/// registered, fixes doc-comment parameter names, and finally pushes an OpenBlock for the
	/// member body.
	/// </summary>
	private static void BeginMember(ref string line, MainPass context, bool keepOriginal, StringBuilder output, List<string> lines, int lineIndex, out bool declarationFlag, ref bool hasPendingAttribute, ref string pendingAttribute, ref string pendingText, out bool removeLine, out bool handled)
	{
		removeLine = false;
		handled = false;
		declarationFlag = false;

		if (DeclarationAnalyzer.IsConstMember(line))
		{
			// keepOriginal picks between commenting out the whole braced block and commenting out
			// only this one line.
			if (keepOriginal)
			{
				BlockBraces.CommentOutBlock(ref line, lines, lineIndex);
			}
			else
			{
				line = CodeComments.CommentOut(line);
			}

			// Records a conversion note so the output reports that the constant was left
			// unconverted.
			Notes.Add(ControlFlags.ConstantDeclarationNotConverted);
			handled = true;
			return;
		}
		else if (DeclarationAnalyzer.IsUnsafe(line))
		{
			BlockBraces.CommentOutBlock(ref line, lines, lineIndex);
			handled = true;
			return;
		}

		// VB has no extern modifier, so the word is removed here before the declaration is
		// converted.
		line = StringHelper.ReplaceWord(line, CSharpKeywords.Extern + " ", "", false, true);
		// Set for every member that reaches this point; the nested-module path further down turns
		// it back off.
		context._isLambdaBody = true;
		// The static word is looked up before conversion, while the line is still C# text.
		context.IsStaticMember = StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1;
		context._currentCount = 0;
		context._currentIndex = 0;

		// LastIndexOf('(', pos) searches backward from pos, so -1 means no '(' appears before the
		// word and partial is a modifier, not text inside a parameter list. For example, "partial
		// void Load()" has partial at 0 with no '(' before it and becomes "void Load()".
		int pos = StringHelper.IndexOfWord(line, "partial ", 0, true);
		if (pos > -1)
		{
			if (line.LastIndexOf('(', pos) == -1)
			{
				line = line.Remove(pos, "partial ".Length);
			}
		}

		// The member scope is given the attribute lines that precede this declaration.
		TypeScope.Instance.PushMember(StringHelper.GetLeadingAttributes(lines, lineIndex));



		int i;
		int j;
		DeclarationAnalyzer.CountParameters(line, DeclarationAnalyzer.IsIndexerDeclaration(line), out i, out j);

		// ConvertDeclaration fills this list with parameter names; the loop below uses it to
		// rewrite matching doc-comment tags.
		List<string> usedRemarkNames = new List<string>();

		BlockType objectType;
		string returnType;
		bool isArray;

		string rowColumnExpressions;

		string outCommentParams;
		ReturnTypeInfo lastAttribute;

		// Rewrites line into a VB declaration and returns the block kind, return type, the isArray
		// flag, the member name (in rowColumnExpressions), any trailing commented parameters and
		// the return type info used for _helper.
		MethodDeclarationConverter.ConvertDeclaration(ref line, lines, lineIndex, output, out objectType, TypeScope.Instance.GetTypeName(), false, false, false, out returnType, pendingText, TypeScope.Instance.Interfaces, TypeScope.Instance.BaseTypeName, TypeScope.Instance.BaseTypeArity, out isArray, true, usedRemarkNames, out rowColumnExpressions, out declarationFlag, false, context.Aliases, out outCommentParams, out lastAttribute);

		context.CurrentTypeName = returnType;
		context.MemberName = rowColumnExpressions;


		string singleDimensionName;
		VariableKind whichType;
		// A registered rename is applied as a whole-word replacement in the line, and MemberName
		// is updated so later steps use the new name. A rename note is added for every kind except
		// VariableKind._g4131.
		if (isArray == false && UserSymbolTracker.Instance.TryGetMemberRename(context.MemberName, out singleDimensionName, out whichType))
		{
			if (whichType != VariableKind._g4131)
			{
				UserSymbolTracker.Instance.AddRenameNote(context.MemberName, objectType == BlockType.PropertyBlock, false, whichType);
			}

			line = StringHelper.ReplaceWord(line, context.MemberName, singleDimensionName, false, true);
			context.MemberName = singleDimensionName;
		}


		// The helper is rebuilt or nulled for each member, so no converter is carried over from
		// the previous member.
		if (lastAttribute != null)
		{
			context._helper = new ValueConverter(lastAttribute.TypeName, lastAttribute.TypeArguments, lastAttribute.ArraySuffix);
		}
		else
		{
			context._helper = null;
		}

		// StringBuilder.Replace acts on the whole output buffer, so every earlier doc-comment tag
		// with the old parameter name is rewritten to the renamed token.
		foreach (string commentName in usedRemarkNames)
		{
			output.Replace("param name=\"" + commentName + "\"", "param name=\"" + Options.ConversionOptions.ApplyRenamingToken(commentName, RenameKind.None) + "\"");
		}


		// For a non-static member flagged isArray inside a nested type of a module, the raw line
		// saved in CurrentLine replaces the converted text and the whole block is commented out.
		// The pending attribute is dropped with it, and no OpenBlock is pushed.
		if (isArray && TypeScope.Instance.NestingDepth > 0 && TypeScope.Instance.IsModule && !context.IsStaticMember)
		{
			line = MainPass.CurrentLine;

			BlockBraces.CommentOutBlock(ref line, lines, lineIndex);

			pendingAttribute = "";
			hasPendingAttribute = false;

			context._isLambdaBody = false;

			handled = true;
			return;
		}
		else if (StringHelper.EndsWithAt(line, line.Length - 1, "InitializeComponent()", true, true) && StringHelper.IndexOfWord(line.Trim(), VBKeywords.Sub, 0, true) > -1)
		{
			context.InInitializeComponent = true;
		}


		pendingText = "";
		// pendingText has been consumed by ConvertDeclaration. The block kind and indent are
		// pushed on BlockStack for the member body.
		context.BlockStack.Push(new OpenBlock(objectType, StringHelper.GetIndent(line), null));
	}

	/// <summary>
	/// Splits leading attributes off the line. CurrentLine is saved first, so the unmodified text
	/// is still available after SetAttributesProperty rewrites line. When nothing but the attribute
	/// remains, attributeOnly is set and the pending attribute is cleared. Either the attribute is
	/// written in place of the line, or the line is left blank.
	/// </summary>
	private static void ExtractAttributes(ref string line, List<string> lines, int lineIndex, out bool hasPendingAttribute, out string pendingAttribute, out string trailingText, out bool attributeOnly, out string extraText)
	{
		attributeOnly = false;

		MainPass.CurrentLine = line;

		ConversionMethodAttribute.SetAttributesProperty(ref line, out pendingAttribute, out trailingText, out hasPendingAttribute, out extraText);

		if (line.Trim().Length == 0)
		{
			// Assembly attributes are matched after whitespace is removed, so "< Assembly : X >"
			// also matches. They are emitted on their own line instead of being attached to the
			// next declaration.
			if (StringHelper.StartsWithAt(StringHelper.RemoveWhitespace(pendingAttribute), 0, "<Assembly:", false, false))
			{
				line = pendingAttribute;
			}
			else
			{
				// check the next line if it is a pre-compiler directive to preserve line continuation
				int index = ExpressionHelper.GetNextNonEmptyLine(lines, lineIndex + 1);
				// A negative index means no following line was found. A preprocessor directive
				// other than #Region would come between the attribute and its target, so the
				// attribute is written here with an explicit continuation when needed.
				if (index > -1 && StringHelper.StartsWithAt(lines[index], 0, "#", true, true) && !StringHelper.StartsWithAt(lines[index], 0, "#Region", true, false))
				{
					// For example, with implicit continuation off, "<Serializable>" becomes
					// "<Serializable> _".
					line = pendingAttribute + (Options.ConversionOptions.ImplicitLineContinuation ? "" : " _");
				}
			}

			pendingAttribute = "";
			hasPendingAttribute = false;
			attributeOnly = true;
		}
	}

	/// <summary>
	/// Converts a delegate declaration. It has no body, so the member scope is pushed only for the
	/// ConvertDeclaration call and popped right after, and nothing is pushed on BlockStack. Unsafe
	/// delegates are commented out and flagged for removal.
	/// </summary>
	private static void ConvertDelegateDeclaration(ref string line, MainPass context, List<string> lines, int lineIndex, StringBuilder output, ref string pendingText, out bool declarationFlag, out bool removeLine)
	{
		declarationFlag = false;
		removeLine = false;

		if (DeclarationAnalyzer.IsUnsafe(line))
		{
			line = CodeComments.CommentOut(line);
			removeLine = true;
			return;
		}


		TypeScope.Instance.PushMember(StringHelper.GetLeadingAttributes(lines, lineIndex));


		context._isStatementStart = true;

		BlockType objectType;
		string returnType;
		bool isArray;

		string rowColumnExpressions;

		string outCommentParams;
		ReturnTypeInfo lastAttribute;

		// Unlike BeginMember, no interfaces, base type or aliases are passed, and the flag before
		// the aliases argument is true.
		MethodDeclarationConverter.ConvertDeclaration(ref line, lines, lineIndex, output, out objectType, TypeScope.Instance.GetTypeName(), false, false, false, out returnType, pendingText, null, "", 0, out isArray, false, null, out rowColumnExpressions, out declarationFlag, true, null, out outCommentParams, out lastAttribute);

		TypeScope.Instance.PopMember();

		pendingText = "";

		// After conversion, the delegate keyword is swapped for the VB Delegate keyword and the
		// ParamArray word for "<@ParamArray>".
		line = StringHelper.Replace(line, "delegate", VBKeywords.Delegate, false, true);
		line = StringHelper.ReplaceWord(line, VBKeywords.ParamArray, "<@ParamArray>", false, true);
	}

	/// <summary>
	/// Converts an extern API declaration without opening a member scope or block. blockEnd returns
	/// the matching End Sub, End Function or End Property text on a new line at the declaration's
	/// indent, and stays empty for any other block kind.
	/// </summary>
	private static void ConvertApiDeclaration(ref string line, List<string> lines, int lineIndex, StringBuilder output, string prefix, ref bool hasPendingAttribute, ref string pendingAttribute, ref string pendingText, out bool declarationFlag, out string blockEnd, out bool removeLine)
	{
		declarationFlag = false;
		blockEnd = "";
		removeLine = false;

		if (DeclarationAnalyzer.IsUnsafe(line))
		{
			// For unsafe declarations the commented-out text is rebuilt from the indent, the
			// prefix, the trimmed line and a closing semicolon. The pending attribute is discarded
			// with it.
			line = CodeComments.CommentOut(StringHelper.GetIndent(line) + prefix + " " + line.TrimStart(null) + ";");
			hasPendingAttribute = false;
			pendingAttribute = "";
			removeLine = true;
			return;
		}


		BlockType objectType;
		string returnType;
		bool isArray;

		string rowColumnExpressions;

		string outCommentParams;
		ReturnTypeInfo lastAttribute;

		MethodDeclarationConverter.ConvertDeclaration(ref line, lines, lineIndex, output, out objectType, TypeScope.Instance.GetTypeName(), false, false, false, out returnType, pendingText, null, "", 0, out isArray, false, null, out rowColumnExpressions, out declarationFlag, false, null, out outCommentParams, out lastAttribute);

		pendingText = "";

		// The extern word is removed after conversion, since it has no VB counterpart.
		line = StringHelper.Replace(line, CSharpKeywords.Extern + " ", "", false, true);

		switch (objectType)
		{
			case BlockType.SubBlock:
				blockEnd = "\r\n" + StringHelper.GetIndent(line) + VBKeywords.EndSub;
				break;
			case BlockType.FunctionBlock:
				blockEnd = "\r\n" + StringHelper.GetIndent(line) + VBKeywords.EndFunction;
				break;
			case BlockType.PropertyBlock:
				blockEnd = "\r\n" + StringHelper.GetIndent(line) + VBKeywords.EndProperty;
				break;
		}
	}

	/// <summary>
	/// Converts an auto-property. If neither accessor has its own access modifier, the converted
	/// line stays a VB auto-property. Otherwise the property is written out in full to output: a
	/// "private"-prefixed backing field, any pending attribute, the property line, then Get and Set
	/// blocks that read and write the field, with expanded set to true.
	/// </summary>
	private static void ConvertAutomaticProperty(ref string line, MainPass context, StringBuilder output, List<string> lines, int lineIndex, bool hasPendingAttribute, string pendingAttribute, ref string pendingText, out bool declarationFlag, out bool expanded, out bool removeLine, DirectiveState blockInfo)
	{
		declarationFlag = false;
		expanded = false;
		removeLine = false;

		if (DeclarationAnalyzer.IsUnsafe(line))
		{
			line = CodeComments.CommentOut(line);
			removeLine = true;
			return;
		}

		int firstBracePos = line.IndexOf('{');
		// propertyModifiers is the text inside the first brace pair, for example "get; private
		// set;".
		string propertyModifiers = BracketHelper.GetContents(line, firstBracePos);

		// The check is a plain substring test, so an accessor written as "get ;" with a space is
		// not detected.
		bool hasGetter = propertyModifiers.Contains("get;");
		bool hasSetter = propertyModifiers.Contains("set;");

		string getModifier = "";
		string setModifier = "";

		// Order matters. "protected internal get;" contains "internal get;", so the combined form
		// must be tested before the plain internal case or it would map to Friend instead of
		// Protected Friend.
		if (hasGetter)
		{
			if (propertyModifiers.Contains(CSharpKeywords.Private + " get;"))
			{
				getModifier = VBKeywords.Private;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Public + " get;"))
			{
				getModifier = VBKeywords.Public;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Protected + " " + CSharpKeywords.Internal + " get;"))
			{
				getModifier = VBKeywords.Protected + " " + VBKeywords.Friend;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Protected + " get;"))
			{
				getModifier = VBKeywords.Protected;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Internal + " get;"))
			{
				getModifier = VBKeywords.Friend;
			}
		}

		if (hasSetter)
		{
			if (propertyModifiers.Contains(CSharpKeywords.Private + " set;"))
			{
				setModifier = VBKeywords.Private;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Public + " set;"))
			{
				setModifier = VBKeywords.Public;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Protected + " " + CSharpKeywords.Internal + " set;"))
			{
				setModifier = VBKeywords.Protected + " " + VBKeywords.Friend;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Protected + " set;"))
			{
				setModifier = VBKeywords.Protected;
			}
			else if (propertyModifiers.Contains(CSharpKeywords.Internal + " set;"))
			{
				setModifier = VBKeywords.Friend;
			}
		}

		// True when the static word is present. It is used only to decide on Shared for the
		// backing field.
		bool isPublicOverride = StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1;

		BlockType objectType;
		string returnType;
		bool isArray;

		string rowColumnExpressions;

		string outCommentParams;
		ReturnTypeInfo lastAttribute;

		MethodDeclarationConverter.ConvertDeclaration(ref line, lines, lineIndex, output, out objectType, TypeScope.Instance.GetTypeName(), false, true, false, out returnType, pendingText, TypeScope.Instance.Interfaces, TypeScope.Instance.BaseTypeName, TypeScope.Instance.BaseTypeArity, out isArray, false, null, out rowColumnExpressions, out declarationFlag, false, null, out outCommentParams, out lastAttribute);

		UserSymbolTracker.Instance.RenameMethodReferencesInCurrentNamespace(ref line, lines, lineIndex, output, false, context, blockInfo);


		// With no per-accessor modifiers, the VB auto-property syntax already expresses the
		// property. Only trailing commented parameters and field renames are applied before
		// returning.
		if (getModifier.Length == 0 && setModifier.Length == 0)
		{
			if (outCommentParams.Length > 0)
			{
				line = line + outCommentParams;
			}

			UserSymbolTracker.Instance.RenameFieldsInCurrentNamespace(ref line, false, context);

			return;
		}

		expanded = true;
		pendingText = "";


		string newIndent = StringHelper.GetIndent(line);

		// The leading '@' is trimmed, so "@Count" gives a backing field named "privateCount".
		string privatePropertyName = "private" + rowColumnExpressions.TrimStart('@');

		// The ternary is always true inside this branch, so a static property outside a module
		// gets "Private Shared privateCount As Integer".
		if (isPublicOverride && !TypeScope.Instance.IsModule)
		{
			output.Append("\r\n" + newIndent + "Private " + (isPublicOverride ? VBKeywords.Shared + " " : "") + privatePropertyName + " As " + returnType + outCommentParams);
		}
		else
		{
			output.Append("\r\n" + newIndent + "Private " + privatePropertyName + " As " + returnType + outCommentParams);
		}

		// VB module members are implicitly shared and may not use Shared, so the keyword is
		// removed from the property line.
		if (TypeScope.Instance.IsModule)
		{
			line = StringHelper.ReplaceWord(line, VBKeywords.Shared + " ", "", false, true);
		}


		// The attribute goes above the property, not the backing field, with " _" when implicit
		// line continuation is off.
		if (hasPendingAttribute)
		{
			if (Options.ConversionOptions.ImplicitLineContinuation)
			{
				output.Append("\r\n" + newIndent + pendingAttribute);
			}
			else
			{
				output.Append("\r\n" + newIndent + pendingAttribute + " _");
			}
		}


		output.Append("\r\n" + line); // The property declaration

		if (hasGetter)
		{
			output.Append("\r\n" + newIndent + Indentation.Unit + (getModifier.Length > 0 ? getModifier + " " : "") + "Get");
			output.Append("\r\n" + newIndent + Indentation.Unit + Indentation.Unit + "Return " + privatePropertyName);
			output.Append("\r\n" + newIndent + Indentation.Unit + "End Get");
		}

		if (hasSetter)
		{
			// The setter takes a parameter named value of the property's return type, and the Set
			// body assigns it to the backing field.
			output.Append("\r\n" + newIndent + Indentation.Unit + (setModifier.Length > 0 ? setModifier + " " : "") + "Set(ByVal value As " + returnType + ")");
			output.Append("\r\n" + newIndent + Indentation.Unit + Indentation.Unit + privatePropertyName + " = value");
			output.Append("\r\n" + newIndent + Indentation.Unit + "End Set");
		}

		output.Append("\r\n" + newIndent + VBKeywords.EndProperty);
	}

	/// <summary>
	/// Converts a class header and opens the type. A top-level non-generic type becomes a Module
	/// when it has extension methods, or when it is static and not partial and the module option is
	/// on. Otherwise it stays a class. When a base type and interfaces exist, it emits private
	/// forwarding stubs into _outputLines for interface members that appear to be satisfied by the
	/// base type, once per namespace. Inherits and Implements lines are appended to
	/// trailingDeclarations.
	/// </summary>
	private static void ConvertClassHeader(ref string line, MainPass context, List<string> lines, int lineIndex, ref string trailingDeclarations, ref bool typeStarted, out bool handled)
	{
		handled = false;

		UserSymbolTracker.Instance.ClearLocals();

		context._isStatementStart = true;

		// Unsafe types are commented out as a whole block and no type scope is opened.
		if (DeclarationAnalyzer.IsUnsafe(line))
		{
			BlockBraces.CommentOutBlock(ref line, lines, lineIndex);
			handled = true;
			return;
		}

		typeStarted = true;

		List<string> typeParameterNames;
		Dictionary<string, List<string>> typeParameterStringsByName;
		DeclarationAnalyzer.GetTypeParameters(GenericArguments.GetTypeParameterClause(line), out typeParameterNames, out typeParameterStringsByName);


		List<BaseTypeEntry> interfaceNames = new List<BaseTypeEntry>();

		List<string> usedRemarkNames = new List<string>();

		string className = DeclarationAnalyzer.GetClassName(line);
		DeclarationAnalyzer.CheckPrimaryConstructor(line, className);

		// baseInfo is the project's record for this type. Its arity (0 when not found) decides
		// whether the type is generic.
		ProjectType baseInfo = FindStructType(className, typeParameterNames);
		int baseDepth = baseInfo == null ? 0 : baseInfo.Arity;

		string rowColumnExpressions;
		string visibility;
		bool isPartialType;

		// From here on, visibility is used as the base type name and rowColumnExpressions as its
		// type-argument text, as SetBaseClass and the Inherits line below show.
		TypeHeaderConverter.ConvertClassHeader(ref line, className, baseDepth, usedRemarkNames, interfaceNames, baseInfo, out visibility, out rowColumnExpressions, out isPartialType);

		bool isPreviouslyAmbiguous = false;
		if (TypeScope.Instance.NestingDepth == 0 && baseDepth == 0 && ((Options.ConversionOptions.ConvertStaticClassesToModules && baseInfo != null && baseInfo.IsStatic && !baseInfo.IsPartial) || (baseInfo != null && baseInfo.HasExtensionMethods)))
		{
			line = StringHelper.ReplaceWord(line, VBKeywords.NotInheritable + " " + VBKeywords.Class, VBKeywords.Module, false, true);

			// Only the extension-method path can reach this with a partial type, since the static
			// path requires !IsPartial. A class literally named Partial keeps the word.
			if (baseInfo.IsPartial && className != "Partial")
			{
				line = StringHelper.ReplaceWord(line, "Partial ", "", false, true);
			}

			// Set only on the module path and passed on to OpenType.
			isPreviouslyAmbiguous = true;
			OpenBlock blockType = new OpenBlock(BlockType.ModuleBlock, StringHelper.GetIndent(line), null);
			context.BlockStack.Push(blockType);
		}
		else
		{
			OpenBlock blockType = new OpenBlock(BlockType.ClassBlock, StringHelper.GetIndent(line), null);
			context.BlockStack.Push(blockType);
		}



		List<string> interfaceNameStrings = new List<string>();
		foreach (BaseTypeEntry interfaceNameAndTypeArg in interfaceNames)
		{
			interfaceNameStrings.Add(interfaceNameAndTypeArg.Entry);
		}

		TypeScope.Instance.OpenType(className, typeParameterNames, typeParameterStringsByName, TypeOrNamespaceType.ClassType, isPartialType, interfaceNameStrings, false, StringHelper.GetIndent(line), isPreviouslyAmbiguous);
		TypeScope.Instance.SetBaseClass(visibility, rowColumnExpressions);

		// The base class is registered with its type-argument count, for example 1 for "List(Of
		// T)".
		TypeScope.Instance.AddBaseClass(visibility, GenericArguments.CountTypeArguments(rowColumnExpressions));
		TypeScope.Instance.AddInterfaces(interfaceNameStrings);

		if (visibility.Length > 0)
		{
			// The Inherits line is added only when the raw C# line has a ':' base list. It is
			// indented one unit deeper than the header.
			if (MainPass.CurrentLine.IndexOf(':') > -1)
			{
				trailingDeclarations = trailingDeclarations + "\r\n" + StringHelper.GetIndent(line) + Indentation.Unit + VBKeywords.Inherits + " " + visibility + rowColumnExpressions;
			}

			// Stub generation needs a base type and at least one interface, and runs only for the
			// first such class in each namespace because the namespace is added to
			// _processedNames.
			if (interfaceNames.Count > 0 && _processedNames.Contains(TypeScope.Instance.CurrentNamespace) == false)
			{
				_processedNames.Add(TypeScope.Instance.CurrentNamespace);

				int classDimensions = rowColumnExpressions.Length > 0 ? GenericArguments.CountTypeArguments(rowColumnExpressions) : 0;

				// Holds keys for stubs already written. Event keys are the qualified name plus the
				// raw name again, and method keys add the parameter declarations, so each overload
				// gets its own stub.
				HashSet<string> outputEvents = new HashSet<string>();
				for (int interfaceNameIndex = 0; interfaceNameIndex < interfaceNames.Count; interfaceNameIndex++)
				{
					string interfaceName = interfaceNames[interfaceNameIndex].Name;
					int interfaceTypeArgsCount = interfaceNames[interfaceNameIndex].Arity;

					HashSet<string> interfaceEventNames = UserSymbolTracker.Instance.GetExternalMemberNames(interfaceName, interfaceTypeArgsCount);
					if (interfaceEventNames != null)
					{
						foreach (string eventName_Raw in interfaceEventNames)
						{
							string implementedInterface;
							string declarationArgs;
							// An event is stubbed only if this class declares no event of that
							// name and TryResolveMember finds it through the base type.
							if (UserSymbolTracker.Instance.CountEventsNamed(eventName_Raw) == 0 && TryResolveMember(visibility, eventName_Raw, classDimensions, out implementedInterface, out declarationArgs))
							{
								string simpleInterfaceName = ExpressionHelper.RemoveAliasQualifier(interfaceName);
								if (implementedInterface.Length > 0)
								{
									// The base member already implements this same interface,
									// compared by alias-stripped, full or matching name, so no
									// stub is needed.
									if (implementedInterface == simpleInterfaceName || implementedInterface == interfaceName)
									{
										continue;
									}
									if (TypeNameHelper.NamesMatch(implementedInterface, interfaceName))
									{
										continue;
									}
								}
								else if (UserSymbolTracker.Instance.ImplementsInterface(visibility, classDimensions, interfaceName))
								{
									continue;
								}

								string fullInterfaceName;
								// A qualified interface name is shortened to its alias-free form
								// when NamesMatch says both forms name the same interface.
								if (interfaceName.IndexOf('.') == -1)
								{
									fullInterfaceName = interfaceName;
								}
								else if (TypeNameHelper.NamesMatch(simpleInterfaceName, interfaceName))
								{
									fullInterfaceName = simpleInterfaceName;
								}
								else
								{
									fullInterfaceName = interfaceName;
								}

								string memberInterfaceName = fullInterfaceName + "." + eventName_Raw;

								string eventName = memberInterfaceName + eventName_Raw;
								if (outputEvents.Contains(eventName) == false)
								{
									outputEvents.Add(eventName);
									string eventIndent = StringHelper.GetIndent(line);

									// A blank line separates each stub from the previous one.
									if (context._outputLines.Count > 0)
									{
										context._outputLines.Add("\r\n");
									}

									// For example: "Private Event IFoo_Changed As EventHandler
									// Implements IFoo.Changed".
									context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + VBKeywords.Private + " Event " + simpleInterfaceName + "_" + eventName_Raw.TrimStart('@') + " " + VBKeywords.As + " " + declarationArgs + " " + VBKeywords.Implements + " " + memberInterfaceName);
								}
							}
						}
					}

					// Interface members known to the converter are tried first, and members
					// tracked from user code are used as the fallback.
					IReadOnlyDictionary<string, InterfaceMember> interfaceMembersByName = CSConvert.Converter.GetInterfaceMembers(interfaceName, interfaceTypeArgsCount);
					if (interfaceMembersByName == null)
					{
						interfaceMembersByName = UserSymbolTracker.Instance.GetExternalMethods(interfaceName, interfaceTypeArgsCount);
					}

					if (interfaceMembersByName != null)
					{
						foreach (InterfaceMember member in interfaceMembersByName.Values)
						{
							string eventName_Raw = member.MemberName;

							// A method the class declares itself under this name is left alone,
							// since it can implement the interface directly.
							if (UserSymbolTracker.Instance.GetMethodsNamed(eventName_Raw).Count > 0)
							{
								continue;
							}

							string implementedInterface;
							// A stub is made only when the base type has the member, either as a
							// tracked method or as an overridable member.
							if (UserSymbolTracker.Instance.TryGetMethod(visibility, eventName_Raw, out implementedInterface) || CSConvert.Converter.HasOverridableMember(visibility, eventName_Raw, classDimensions))
							{
								string simpleInterfaceName = ExpressionHelper.RemoveAliasQualifier(interfaceName);
								if (implementedInterface.Length > 0)
								{
									if (implementedInterface == simpleInterfaceName || implementedInterface == interfaceName)
									{
										continue;
									}
									if (TypeNameHelper.NamesMatch(implementedInterface, interfaceName))
									{
										continue;
									}
								}
								else if (UserSymbolTracker.Instance.ImplementsInterface(visibility, classDimensions, interfaceName))
								{
									continue;
								}

								string fullInterfaceName;
								if (interfaceName.IndexOf('.') == -1)
								{
									fullInterfaceName = interfaceName;
								}
								else if (TypeNameHelper.NamesMatch(simpleInterfaceName, interfaceName))
								{
									fullInterfaceName = simpleInterfaceName;
								}
								else
								{
									fullInterfaceName = interfaceName;
								}

								string memberInterfaceName = fullInterfaceName + "." + eventName_Raw;

								string eventName = memberInterfaceName + member.ParameterDeclarations;
								if (outputEvents.Contains(eventName) == false)
								{
									outputEvents.Add(eventName);
									string eventIndent = StringHelper.GetIndent(line);

									if (context._outputLines.Count > 0)
									{
										context._outputLines.Add("\r\n");
									}

									string methodOrPropertyType;
									// ReturnsValue is tested first, so it decides the keyword even
									// for members that are also properties.
									if (member.ReturnsValue)
									{
										methodOrPropertyType = VBKeywords.Function;
									}
									else if (member.IsProperty)
									{
										methodOrPropertyType = VBKeywords.Property;
									}
									else
									{
										methodOrPropertyType = VBKeywords.Sub;
									}

									if (member.IsProperty)
									{
										string accessorCharacteristics = "";
										// A property with no getter becomes WriteOnly and one with
										// no setter becomes ReadOnly. With both, no modifier is
										// added.
										if (member.HasGetter == false)
										{
											accessorCharacteristics = VBKeywords.WriteOnly;
										}
										else if (member.HasSetter == false)
										{
											accessorCharacteristics = VBKeywords.ReadOnly;
										}

										// A parameterized property maps to the indexer. For
										// example: "Private ReadOnly Property IList_Item(index As
										// Integer) As Object Implements IList.Item".
										if (member.IsParameterizedProperty)
										{
											context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + VBKeywords.Private + " " + (accessorCharacteristics.Length > 0 ? accessorCharacteristics + " " : "") + methodOrPropertyType + " " + simpleInterfaceName + "_Item(" + member.ParameterDeclarations + ") " + VBKeywords.As + " " + member.ReturnType + " " + VBKeywords.Implements + " " + fullInterfaceName + ".Item");
										}
										else
										{
											context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + VBKeywords.Private + " " + (accessorCharacteristics.Length > 0 ? accessorCharacteristics + " " : "") + methodOrPropertyType + " " + simpleInterfaceName + "_" + eventName_Raw.TrimStart('@') + "(" + member.ParameterDeclarations + ") " + VBKeywords.As + " " + member.ReturnType + " " + VBKeywords.Implements + " " + memberInterfaceName);
										}
									}
									else if (member.ReturnsValue)
									{
										context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + VBKeywords.Private + " " + methodOrPropertyType + " " + simpleInterfaceName + "_" + eventName_Raw.TrimStart('@') + "(" + member.ParameterDeclarations + ") " + VBKeywords.As + " " + member.ReturnType + " " + VBKeywords.Implements + " " + memberInterfaceName);
									}
									else
									{
										context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + VBKeywords.Private + " " + methodOrPropertyType + " " + simpleInterfaceName + "_" + eventName_Raw.TrimStart('@') + "(" + member.ParameterDeclarations + ") " + VBKeywords.Implements + " " + memberInterfaceName);
									}

									// The body forwards to the base type: Return
									// MyBase.Name(args), Get/Set through MyBase, or a plain MyBase
									// call for a Sub.
									if (member.ReturnsValue)
									{
										context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + VBKeywords.Return + " " + VBKeywords.MyBase + "." + eventName_Raw + "(" + member.ParameterNames + ")");
									}
									else if (member.IsProperty)
									{
										if (member.HasGetter)
										{
											context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + VBKeywords.Get);

											if (member.IsParameterizedProperty)
											{
												context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + Indentation.Unit + VBKeywords.Return + " " + VBKeywords.MyBase + ".Item(" + member.ParameterNames + ")");
											}
											else
											{
												context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + Indentation.Unit + VBKeywords.Return + " " + VBKeywords.MyBase + "." + eventName_Raw);
											}

											context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + VBKeywords.EndGet);
										}

										if (member.HasSetter)
										{
											context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + VBKeywords.Set);

											if (member.IsParameterizedProperty)
											{
												// The setter forwards the text of
												// CSharpKeywords.Value as the assigned expression.
												context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + Indentation.Unit + VBKeywords.MyBase + ".Item(" + member.ParameterNames + ") = " + CSharpKeywords.Value);
											}
											else
											{
												context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + Indentation.Unit + VBKeywords.MyBase + "." + eventName_Raw + " = " + CSharpKeywords.Value);
											}

											context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + VBKeywords.EndSet);
										}
									}
									else
									{
										context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + Indentation.Unit + VBKeywords.MyBase + "." + eventName_Raw + "(" + member.ParameterNames + ")");
									}

									// Closes the stub with "End " plus the same keyword used to
									// open it.
									context._outputLines.Add("\r\n" + eventIndent + Indentation.Unit + "End " + methodOrPropertyType);
								}
							}
						}
					}
				}
			}
		}

		// The names collected during header conversion are joined into one Implements line, for
		// example "Implements IDisposable, IComparable". This happens only when the raw line had a
		// ':' base list.
		if (usedRemarkNames.Count > 0)
		{
			if (MainPass.CurrentLine.IndexOf(':') > -1)
			{
				string paramNames = "";
				foreach (string name in usedRemarkNames)
				{
					if (paramNames.Length == 0)
					{
						paramNames = name;
					}
					else
					{
						paramNames = paramNames + ", " + name;
					}
				}
				trailingDeclarations = trailingDeclarations + "\r\n" + StringHelper.GetIndent(line) + Indentation.Unit + VBKeywords.Implements + " " + paramNames;
			}
		}
	}

	/// <summary>
	/// Converts a C# for header. It first looks at the next code line to see whether the body is a
	/// braced block or a single statement. ConvertForToForNext then rewrites the header and reports
	/// whether it must become a While loop. The matching For or While block is pushed with its
	/// closing details.
	/// </summary>
	private static void ConvertForLoop(ref string line, MainPass context, StringBuilder output, List<string> lines, int lineIndex)
	{
		bool bracketOpen = false;
		bool atEndOfStatement = false;

		// check the next line for a bracket or for the end of the statement
		int index = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);
		if (index > -1)
		{
			string temp = lines[index].Trim();
			string bracketComment;
			// Trailing comments are removed first, so a line like "{ // loop" still counts as an
			// opening brace.
			CodeComments.SplitTrailingComment(ref temp, out bracketComment);

			if (temp == "{")
			{
				bracketOpen = true;
			}
			else if (StringHelper.EndsWith(temp, ';'))
			{
				atEndOfStatement = true;
			}
		}

		string forCommentIntro;
		bool isWhileBlock;
		string trailingComment;
		// The header decides between For...Next and While. The braced/single-statement flag and
		// the current block depth are passed in.
		LoopConverter.ConvertForToForNext(ref line, lines, lineIndex, context.BlockStack.Count, bracketOpen || atEndOfStatement, out forCommentIntro, out isWhileBlock, out trailingComment);


		string rect;

		OpenBlock blockType;
		if (isWhileBlock)
		{
			blockType = new OpenBlock(BlockType.WhileBlock, StringHelper.GetIndent(line), null);

			// For the While form, ConvertForToWhile writes the required statements to output and
			// returns text in rect.
			LoopConverter.ConvertForToWhile(ref line, output, context, out rect);
		}
		else
		{
			rect = "";
			blockType = new OpenBlock(BlockType.ForBlock, StringHelper.GetIndent(line), null);
		}


		// The trailing comment, the comment intro and rect are stored on the block before it is
		// pushed. rect is empty for For blocks.
		blockType.SetLoopClosing(trailingComment, forCommentIntro, rect);
		context.BlockStack.Push(blockType);
	}
}
