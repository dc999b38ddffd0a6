/*
 * Holds what the converter knows about one user-declared member (its signature, result type,
 * parameters, scope and optional qualifier or name replacement) and rewrites references to that
 * member inside a line of text, producing VB forms such as AddressOf, Me/MyBase calls and := named
 * arguments. Instances come from the constructor or from CreateFromMember and CreateFromMethod,
 * and CreateCopy clones one for another scope. The ConvertReferences family scans the text for the
 * member name, asks MemberReferences whether each hit is a call to this member, and hands
 * confirmed hits to ConvertCall. ConvertCall converts result-type usage, arguments, qualifier and
 * name. The text and search positions travel by ref, and the TypeScope and UserSymbolTracker
 * singletons supply the current type, locals and fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class MemberConversionInfo
{
	/// <summary>
	/// When set, ConvertGlobalReference and ConvertAllReferences return at once and leave the text
	/// untouched.
	/// </summary>
	private readonly bool suppressConversion;

	/// <summary>
	/// Identifier that ConvertQualifiedReferences looks for in the form "qualifier.", and the text
	/// that replaces it; an empty replacement turns that pass off.
	/// </summary>
	private readonly string qualifier;

	private readonly string qualifierReplacement;

	/// <summary>
	/// Assigned only when the constructor's pInIterator is true, otherwise false; in ConvertCall it
	/// lets a property still get its result-type usage converted.
	/// </summary>
	public bool ForceNotAppendageOp { get; }

	public bool ForceIntegerAppendage { get; }

	public bool HandlesMethodEventArgument { get; }

	public bool SkipLocalsCheck { get; }

	public bool VarsBecomeLocal { get; }

	public bool FormControlsUsed { get; }

	public string SimpleAssignExpression { get; }

	public string SimpleAssignCurrExpression { get; }

	public bool NoAllowNumericTypeArgumentsOmit { get; }

	public string NamespacePrefix { get; }

	public bool IsModuleLevel { get; }

	public bool IsGlobalLevel { get; }

	public MemberSignature Signature { get; }

	/// <summary>
	/// May be null, in which case ConvertCall skips all argument rewriting; Copy replaces it with
	/// an element-by-element clone.
	/// </summary>
	public IReadOnlyList<VariableInfo> Parameters { get; private set; }

	/// <summary>
	/// IsHidden and IsShadowed are passed to every RefersToMethod check; MarkHidden clears
	/// IsShadowed, so a hidden member is never also reported as shadowed.
	/// </summary>
	public bool IsHidden { get; private set; }

	public bool IsShadowed { get; private set; }

	/// <summary>
	/// Stays null when the constructor receives an empty result value; HasResultType reports this.
	/// </summary>
	public TypeConversionInfo ResultType { get; private set; }

	public string ScopeName { get; private set; }

	public string DeclaringTypeName { get; private set; }

	/// <summary>
	/// Starts as TypeScope's current type parameter count, and is later overwritten by CreateCopy
	/// or SetLocalType.
	/// </summary>
	public int TypeArgumentCount { get; private set; }

	public VariableKind ExtensionKind { get; private set; }

	public string ReplacementName { get; private set; }

	public IReadOnlyList<string> TypeParameters { get; private set; }

	/// <summary>
	/// Starts empty; both factory methods add one entry, and CreateCopy appends the call text to
	/// the copy's own cloned list.
	/// </summary>
	public List<string> QualifyingTypeNames { get; private set; } = new List<string>();

	/// <summary>
	/// NamespacePrefix becomes empty when pNoNamespace is set, otherwise the trimmed session root
	/// namespace. Both factory methods pass true there.
	/// </summary>
	public MemberConversionInfo(string pName, string pScopeName, string pDeclaringTypeName, bool pIsModuleLevel, bool pIsGlobalLevel, string pResultValue, string pResultDerivation, string pResultValueStringExtensionEnclosure, bool pIsMethod, bool pIsField, bool pNoAllowNumericTypeArgumentsOmit, bool pInIterator, bool pForceNotAppendageOp, bool pForceIntegerAppendage, bool pSuppressConversion, bool pIsOperator, bool pFormControlsUsed, string pSimpleAssignExpression, string pSimpleAssignCurrExpression, int pParameterCount, int pParamArrayIndex, IReadOnlyList<string> pTypeParameters, IReadOnlyList<VariableInfo> pParameters, bool pSkipFullParameterizedTest, bool pSuppressStringExtensionEnclosure, bool pVarsBecomeLocal, string pQualifier, string pQualifierReplacement, string pReplacementName, VariableKind pExtensionKind, bool pHandlesMethodEventArgument, bool pSkipLocalsCheck, bool pNoNamespace, bool pIgnoreExpressionOnNoDefaultMember)
	{
		Parameters = pParameters;
		Signature = new MemberSignature(pName, pIsMethod, pIsField, pInIterator, pParameterCount, pParamArrayIndex, pSkipFullParameterizedTest, pIsOperator, pIgnoreExpressionOnNoDefaultMember);
		NamespacePrefix = (pNoNamespace ? "" : Conversion.Session.RootNamespace.Trim());
		IsModuleLevel = pIsModuleLevel;
		IsGlobalLevel = pIsGlobalLevel;
		TypeArgumentCount = TypeScope.Instance.TypeParameterCount;
		ScopeName = pScopeName;
		DeclaringTypeName = pDeclaringTypeName;
		suppressConversion = pSuppressConversion;
		VarsBecomeLocal = pVarsBecomeLocal;
		HandlesMethodEventArgument = pHandlesMethodEventArgument;
		SkipLocalsCheck = pSkipLocalsCheck;
		// Outside an iterator both force flags keep their default false, whatever values were
		// passed in.
		if (pInIterator)
		{
			ForceIntegerAppendage = pForceIntegerAppendage;
			ForceNotAppendageOp = pForceNotAppendageOp;
		}
		FormControlsUsed = pFormControlsUsed;
		SimpleAssignExpression = pSimpleAssignExpression;
		SimpleAssignCurrExpression = pSimpleAssignCurrExpression;
		SetExtension(pExtensionKind, pReplacementName);
		NoAllowNumericTypeArgumentsOmit = pNoAllowNumericTypeArgumentsOmit;
		TypeParameters = pTypeParameters;
		qualifier = pQualifier;
		qualifierReplacement = pQualifierReplacement;
		// Only a non-empty result value builds a ResultType. The converted type name feeds both
		// the TypeConversionInfo and its TypeReference, so the two describe the same type.
		if (pResultValue.Length > 0)
		{
			string typeName = TypeNameConversion.ConvertTypeName(pResultValue);
			string derivation = GenericArguments.ConvertToVB(pResultDerivation);
			string enclosure = ExpressionHelper.Convert_Suffix(pResultValueStringExtensionEnclosure);
			ResultType = new TypeConversionInfo(typeName, derivation, enclosure, new TypeReference(typeName, derivation), pSuppressStringExtensionEnclosure);
		}
	}

	/// <summary>
	/// MemberwiseClone shares list references with the source, so the three collections are
	/// replaced with clones. Without this, CreateCopy's Add would also change the source's
	/// QualifyingTypeNames. Parameters are cloned through VariableInfo.Clone, and the string lists
	/// are copied with no per-item cloner.
	/// </summary>
	public MemberConversionInfo Copy
	{
		get
		{
			MemberConversionInfo copy = (MemberConversionInfo)MemberwiseClone();
			copy.Parameters = CollectionCloner.Clone<VariableInfo>(Parameters, (VariableInfo c) => c.Clone);
			copy.QualifyingTypeNames = CollectionCloner.Clone<string>(QualifyingTypeNames, (Func<string, string>)null);
			copy.TypeParameters = CollectionCloner.Clone<string>(TypeParameters, (Func<string, string>)null);
			return copy;
		}
	}

	public bool HasResultType
	{
		get { return (ResultType != null); }
	}

	public void MarkHidden()
	{
		IsHidden = true;
		IsShadowed = false;
	}

	public void MarkShadowed()
	{
		IsShadowed = true;
	}

	/// <summary>
	/// Produces a scoped variant of an existing member: the copy gets the extra qualifying name and
	/// a new scope, declaring type and type argument count, while pSource is unchanged.
	/// </summary>
	public static MemberConversionInfo CreateCopy(MemberConversionInfo pSource, string pScopeName, int pTypeArgumentCount, string pDeclaringTypeName, string pCall)
	{
		MemberConversionInfo copy = pSource.Copy;
		copy.QualifyingTypeNames.Add(pCall);
		copy.ScopeName = pScopeName;
		copy.DeclaringTypeName = pDeclaringTypeName;
		copy.TypeArgumentCount = pTypeArgumentCount;
		return copy;
	}

	/// <summary>
	/// Builds the entry for a non-method member. pInIterator is true, so HasGetter and HasSetter
	/// become ForceNotAppendageOp and ForceIntegerAppendage. IsProtected fills the global-level
	/// flag and IsAbstract fills VarsBecomeLocal. Parameters stay null, so calls get no argument
	/// rewriting. The type name returned by UserSymbolTracker becomes the qualifier replacement,
	/// and its out value becomes the qualifier.
	/// </summary>
	public static MemberConversionInfo CreateFromMember(Concrete_Function pDeclaration, string pScopeName, bool pSuppressStringExtensionEnclosure)
	{
		string resultValue;
		string resultDerivation;
		string resultEnclosure;
		bool resetSuppression;
		pDeclaration.GetMemberType(out resultValue, out resultDerivation, out resultEnclosure, out resetSuppression);
		// A reset request from GetMemberType overrides the caller's choice and turns enclosure
		// suppression off.
		if (resetSuppression)
		{
			pSuppressStringExtensionEnclosure = false;
		}
		string qualifierName;
		string replacement = UserSymbolTracker.Instance.GetTypeNameForIdentifier(pDeclaration.tokenized_identifier_name, out qualifierName);
		return new MemberConversionInfo(pDeclaration.tokenized_identifier_name, pScopeName, TypeScope.Instance.CurrentNamespace, false, pDeclaration.IsProtected, resultValue, resultDerivation, resultEnclosure, false, false, false, true, pDeclaration.HasGetter, pDeclaration.HasSetter, false, pDeclaration.source_proprietary_code, false, "", "", 0, 0, null, null, false, pSuppressStringExtensionEnclosure, pDeclaration.IsAbstract, qualifierName, replacement, "", VariableKind.None, false, false, true, false)
		{
			QualifyingTypeNames = 
			{
				pDeclaration.string_comparison_modifier
			}
		};
	}

	/// <summary>
	/// Builds the entry for a method. A result type is read only when the method returns a value;
	/// otherwise the empty strings leave ResultType null. ReturnsValue also fills the method flag,
	/// and RequiredParameterCount goes into the param-array index slot. Empty qualifier strings
	/// make ConvertQualifiedReferences skip its replacement pass.
	/// </summary>
	public static MemberConversionInfo CreateFromMethod(Concrete_Function pDeclaration, string pScopeName, bool pSuppressStringExtensionEnclosure)
	{
		string resultValue;
		string resultDerivation;
		string resultEnclosure;
		List<VariableInfo> parameters;
		if (pDeclaration.parameters.ReturnsValue)
		{
			bool resetSuppression;
			pDeclaration.GetMemberType(out resultValue, out resultDerivation, out resultEnclosure, out resetSuppression);
			if (resetSuppression)
			{
				pSuppressStringExtensionEnclosure = false;
			}
		}
		else
		{
			resultValue = "";
			resultDerivation = "";
			resultEnclosure = "";
		}
		// Parameters are cloned before ResolvePendingType is called, so the declaration's own
		// method_parameters list is not resolved in place; a null list yields null Parameters.
		if (pDeclaration.method_parameters == null)
		{
			parameters = null;
		}
		else
		{
			parameters = new List<VariableInfo>();
			foreach (VariableInfo item in pDeclaration.method_parameters)
			{
				VariableInfo parameter = item.Clone;
				parameters.Add(parameter);
				parameter.ResolvePendingType();
			}
		}
		return new MemberConversionInfo(pDeclaration.tokenized_identifier_name, pScopeName, TypeScope.Instance.CurrentNamespace, false, pDeclaration.IsProtected, resultValue, resultDerivation, resultEnclosure, pDeclaration.parameters.ReturnsValue, false, false, false, false, false, false, pDeclaration.source_proprietary_code, false, "", "", pDeclaration.parameters.ParameterCount, pDeclaration.parameters.RequiredParameterCount, pDeclaration._implemented_interface_code, parameters, false, pSuppressStringExtensionEnclosure, pDeclaration.IsAbstract, "", "", "", VariableKind.None, false, false, true, pDeclaration.parameters.IsGeneric)
		{
			QualifyingTypeNames = 
			{
				pDeclaration.string_comparison_modifier
			}
		};
	}

	/// <summary>
	/// Recounts type arguments from the source-side type name and records the local that receives
	/// an extension call.
	/// </summary>
	public void SetLocalType(string pLocalName, string pTypeName, string pSourceCorrespondingTypeName)
	{
		TypeArgumentCount = GenericArguments.CountTypeArguments(pSourceCorrespondingTypeName);
		Signature.SetExtensionReceiver(pLocalName, pTypeName);
	}

	public void SetExtension(VariableKind pExtensionKind, string pReplacementName)
	{
		ExtensionKind = pExtensionKind;
		ReplacementName = pReplacementName;
	}

	/// <summary>
	/// Converts a single occurrence at pSearchStartPos, not every occurrence. Variables, suppressed
	/// members and members with no scope name return false. A confirmed call goes through
	/// ConvertCall. Otherwise a parameterless reference is converted and, if ReplacementName is
	/// set, the name at pSearchStartPos is swapped for it. A false return means the text was not
	/// claimed.
	/// </summary>
	public bool ConvertGlobalReference(ref string text, ref int pSearchStartPos, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, bool pInsideMemberDeclaration, MainPass pLoopParserInfo, DirectiveState pCurrNodeScope)
	{
		if (Signature.IsVariable || suppressConversion || ScopeName.Length <= 0)
		{
			return false;
		}
		// A delegate-typed property first gets an explicit empty argument list, so the parentheses
		// that follow are read as the delegate invocation.
		if (Signature.IsProperty && ResultType.IsDelegate)
		{
			AddEmptyArgumentList(ref text, pSearchStartPos, Scope.Global);
		}
		if (MemberReferences.FindCallReference(text, Signature.Name, pSearchStartPos, Signature, out var leftHandSide, out var statementStart, out var statementEnd, out var statementAppend) && MemberReferences.RefersToMethod(text, Signature.Name, pSearchStartPos, Scope.Global, Signature.IsStatic, DeclaringTypeName, TypeArgumentCount, QualifyingTypeNames, leftHandSide, TypeScope.Instance.GetTypeName(), Signature, pInsideMemberDeclaration, CodeOrigin.UserCode, Parameters, IsHidden, IsShadowed, false, false) && ConvertCall(ref text, Signature.Name, leftHandSide, statementAppend, Scope.Global, pLoopParserInfo, pSourceLines, pFullSourceLineNum, pTrailingComments, TypeScope.Instance.GetTypeName(), ref statementStart, ref pSearchStartPos, ref statementEnd, pCurrNodeScope))
		{
			return true;
		}
		// A member named Count on a type with type arguments is excluded from the parameterless
		// conversion.
		if (!Signature.IsVariable && !Signature.IsProperty && (TypeArgumentCount <= 0 || !(Signature.Name == "Count")) && StatementsCS.ConvertParameterlessRef(ref text, ref pSearchStartPos, Signature.Name, Scope.Global, Signature.IsStatic, DeclaringTypeName))
		{
			if (ReplacementName.Length > 0)
			{
				text = StringHelper.ReplaceRange(text, pSearchStartPos, Signature.Name.Length, ReplacementName);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Acts only when the name has no receiver, or the receiver does not fit this member's
	/// declaring type. If the name is directly followed by a bracket pair, that pair is not
	/// followed by another "(", and the line has no word Property, "()" is inserted after the name.
	/// Example: a delegate property Handler in "Handler(x)" gives "Handler()(x)". "Handler(x)(y)"
	/// is left alone because a second "(" follows.
	/// </summary>
	private void AddEmptyArgumentList(ref string text, int pSearchStartPos, Scope pScope)
	{
		string memberName = "";
		if (IdentifierHelper.IsPartOfMemberAccess(text, pSearchStartPos))
		{
			memberName = MemberReferences.GetReceiver(text, pSearchStartPos);
		}
		if (memberName.Length == 0 || !MemberReferences.ReceiverFits(pScope, DeclaringTypeName, TypeArgumentCount, QualifyingTypeNames, Signature.IsStatic, memberName, TypeScope.Instance.GetTypeName(), CodeOrigin.UserCode, null))
		{
			int afterName = pSearchStartPos + Signature.Name.Length;
			if (afterName < text.Length && text[afterName] == '(')
			{
				int openParen = text.IndexOf('(', afterName);
				int closeParen = BracketHelper.FindClosingBracket(text, openParen);
				if (closeParen > -1 && (closeParen == text.Length - 1 || StringHelper.NextChar(text, closeParen + 1) != '(') && StringHelper.IndexOfWord(text, "Property", 0, true) == -1)
				{
					text = text.Insert(afterName, "()");
				}
			}
		}
	}

	/// <summary>
	/// Each whole-word "qualifier." becomes the replacement unless a field with the qualifier's
	/// name is in scope. Only the qualifier's characters are replaced, and the dot is kept. The
	/// position is moved by the length difference, so with qualifier Foo and replacement Bar.Baz
	/// the next search begins 4 characters further on. After that, every reference to the member
	/// name is converted at class level.
	/// </summary>
	public void ConvertQualifiedReferences(ref string text, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, bool pInsideMemberDeclaration, MainPass pLoopParserInfo, DirectiveState pCurrNodeScope)
	{
		if (qualifierReplacement.Length > 0)
		{
			int position = -1;
			while ((position = StringHelper.IndexOfWord(text, qualifier + ".", position + 1, true)) > -1)
			{
				// Cancellation returns with the replacements made so far already in the text.
				if (App.IsCancelled)
				{
					return;
				}
				if (!UserSymbolTracker.Instance.IsFieldInScope(qualifier))
				{
					text = StringHelper.ReplaceRange(text, position, qualifier.Length, qualifierReplacement);
					position += qualifierReplacement.Length - qualifier.Length;
				}
			}
		}
		if (StringHelper.IndexOfCode(text, Signature.Name, 0, true) > -1)
		{
			ConvertAllReferences(ref text, pSourceLines, pFullSourceLineNum, pTrailingComments, Signature.Name, Scope.ClassLevel, pInsideMemberDeclaration, pLoopParserInfo, false, pCurrNodeScope);
		}
	}

	/// <summary>
	/// Variables are never converted here. Static members are converted with class-level scope.
	/// Instance members are converted with global scope, and only when they are module or global
	/// level, so other instance members are left as written.
	/// </summary>
	public void ConvertReferences(ref string text, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, bool pInsideMemberDeclaration, MainPass pLoopParserInfo, DirectiveState pCurrNodeScope)
	{
		if (Signature.IsVariable)
		{
			return;
		}
		if (Signature.IsStatic)
		{
			if (StringHelper.IndexOfCode(text, Signature.Name, 0, true) > -1)
			{
				ConvertAllReferences(ref text, pSourceLines, pFullSourceLineNum, pTrailingComments, Signature.Name, Scope.ClassLevel, pInsideMemberDeclaration, pLoopParserInfo, false, pCurrNodeScope);
			}
		}
		else if ((IsModuleLevel || IsGlobalLevel) && StringHelper.IndexOfCode(text, Signature.Name, 0, true) > -1)
		{
			ConvertAllReferences(ref text, pSourceLines, pFullSourceLineNum, pTrailingComments, Signature.Name, Scope.Global, pInsideMemberDeclaration, pLoopParserInfo, false, pCurrNodeScope);
		}
	}

	/// <summary>
	/// Treats "Me.New" as a call to this constructor at class-level scope, checked against the
	/// caller's target expression.
	/// </summary>
	public bool ConvertMeNewCall(ref string text, int pSearchStartPos, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, string pTargetExpression, bool pInsideMemberDeclaration, MainPass pLoopParserInfo, DirectiveState pCurrNodeScope)
	{
		if (MemberReferences.FindCallReference(text, "Me.New", pSearchStartPos, Signature, out var leftHandSide, out var statementStart, out var statementEnd, out var statementAppend) && MemberReferences.RefersToMethod(text, "Me.New", pSearchStartPos, Scope.ClassLevel, Signature.IsStatic, DeclaringTypeName, TypeArgumentCount, QualifyingTypeNames, leftHandSide, pTargetExpression, Signature, pInsideMemberDeclaration, CodeOrigin.UserCode, Parameters, IsHidden, IsShadowed, false, false) && ConvertCall(ref text, "Me.New", leftHandSide, statementAppend, Scope.ClassLevel, pLoopParserInfo, pSourceLines, pFullSourceLineNum, pTrailingComments, pTargetExpression, ref statementStart, ref pSearchStartPos, ref statementEnd, pCurrNodeScope))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Applies only when this member's declaring type is the named base; pSearchStartPos is by ref
	/// so any shift made by ConvertCall reaches the caller.
	/// </summary>
	public bool ConvertMyBaseNewCall(ref string text, ref int pSearchStartPos, string pBaseName, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, string pTargetExpression, bool pInsideMemberDeclaration, MainPass pLoopParserInfo, DirectiveState pCurrNodeScope)
	{
		if (DeclaringTypeName == pBaseName && MemberReferences.FindCallReference(text, "MyBase.New", pSearchStartPos, Signature, out var leftHandSide, out var statementStart, out var statementEnd, out var statementAppend) && MemberReferences.RefersToMethod(text, "MyBase.New", pSearchStartPos, Scope.ClassLevel, Signature.IsStatic, DeclaringTypeName, TypeArgumentCount, QualifyingTypeNames, leftHandSide, pTargetExpression, Signature, pInsideMemberDeclaration, CodeOrigin.UserCode, Parameters, IsHidden, IsShadowed, false, false) && ConvertCall(ref text, "MyBase.New", leftHandSide, statementAppend, Scope.ClassLevel, pLoopParserInfo, pSourceLines, pFullSourceLineNum, pTrailingComments, pTargetExpression, ref statementStart, ref pSearchStartPos, ref statementEnd, pCurrNodeScope))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs only for variables with a scope name. It searches from pSearchStartPos for the first
	/// code occurrence and converts only that one.
	/// </summary>
	public bool ConvertClassLevelCall(ref string text, string pSearchFor, int pSearchStartPos, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, string pTargetExpression, bool pInsideMemberDeclaration, MainPass pLoopParserInfo, DirectiveState pCurrNodeScope)
	{
		if (Signature.IsVariable && ScopeName.Length > 0)
		{
			int foundPos = StringHelper.IndexOfCode(text, pSearchFor, pSearchStartPos, true);
			if (MemberReferences.FindCallReference(text, pSearchFor, foundPos, Signature, out var leftHandSide, out var statementStart, out var statementEnd, out var statementAppend) && MemberReferences.RefersToMethod(text, pSearchFor, foundPos, Scope.ClassLevel, Signature.IsStatic, DeclaringTypeName, TypeArgumentCount, QualifyingTypeNames, leftHandSide, pTargetExpression, Signature, pInsideMemberDeclaration, CodeOrigin.UserCode, Parameters, IsHidden, IsShadowed, false, false) && ConvertCall(ref text, pSearchFor, leftHandSide, statementAppend, Scope.ClassLevel, pLoopParserInfo, pSourceLines, pFullSourceLineNum, pTrailingComments, pTargetExpression, ref statementStart, ref foundPos, ref statementEnd, pCurrNodeScope))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs in four stages on one confirmed call: result-type usage, argument conversion, adding a
	/// member qualifier, and renaming. It returns false only when the arguments cannot be handled
	/// safely: no parenthesis on a non-delegate, a named argument without its colon, or a call that
	/// can no longer be found after an out declaration is inserted. Otherwise it returns true even
	/// if nothing changed.
	/// </summary>
	public bool ConvertCall(ref string text, string pSearchFor, string pLeftHandSide, string pStatementAppend, Scope pScope, MainPass pLoopParserInfo, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, string pTargetExpression, ref int pStatementStartPos, ref int pSearchStartPos, ref int pStatementEndPos, DirectiveState pCurrNodeScope)
	{
		if (ResultType != null && (!Signature.IsProperty || ForceNotAppendageOp))
		{
			// With no type arguments supplied, a value-returning call with parameters infers them
			// from its own arguments.
			if (Signature.ReturnsValue && pStatementAppend.Length == 0 && Signature.ParameterCount > 0)
			{
				pStatementAppend = GenericArguments.InferTypeArguments(text, pSearchStartPos, pStatementEndPos, Parameters);
			}
			TypeConversionInfo resultType = ResultType;
			string resultValue = resultType.TypeName;
			string resultDerivation = resultType.TypeArguments;
			string resultEnclosure = resultType.ArraySuffix;
			if (GenericArguments.SubstituteTypeParameter(pStatementAppend, resultType.TypeParameterReference, pLeftHandSide, ref resultValue, ref resultDerivation, ref resultEnclosure, false))
			{
				resultType = new TypeConversionInfo(resultValue, resultDerivation, resultEnclosure, new TypeReference(), false);
			}
			// ConvertUsage may move the statement start, and the search position moves by the same
			// delta so it still points at the name. For example, a start moving from 10 to 15
			// turns a search position of 20 into 25.
			int previousStatementStart = pStatementStartPos;
			TypeConversionInfo.ConvertUsage(resultType, ref text, ref pStatementStartPos, ref pStatementEndPos, pTargetExpression);
			pSearchStartPos += pStatementStartPos - previousStatementStart;
		}
		// Argument work needs known parameters and the name still sitting exactly at the search
		// position.
		if (Parameters != null && pSearchStartPos < text.Length && StringHelper.StartsWithAt(text, pSearchStartPos, pSearchFor, false, true))
		{
			int openParen = ExpressionHelper.Open_Parenthesis_Index(text, pSearchStartPos, pSearchFor, out pStatementAppend);
			// Without a parenthesis after the name, only a delegate called as "Name.Invoke(" is
			// accepted, and the argument list is taken from that call.
			if (openParen == -1)
			{
				if (ResultType == null || !ResultType.IsDelegate)
				{
					return false;
				}
				if (!StringHelper.StartsWithAt(text, pStatementStartPos, pSearchFor + ".Invoke(", false, true))
				{
					return false;
				}
				openParen = text.IndexOf('(', pStatementStartPos);
			}
			string argumentList = BracketHelper.GetTrimmedContents(text, openParen);
			if (argumentList.Length > 0)
			{
				List<int> newArgIndexes;
				bool nameColonMissing;
				bool reordered = ArgumentHelper.ReorderNamedArguments(ref argumentList, Signature.ParameterCount, Parameters, out newArgIndexes, out nameColonMissing);
				if (nameColonMissing)
				{
					return false;
				}
				string[] arguments = StringHelper.Split(argumentList, ',', false);
				string newArgumentList = "";
				bool changed = false;
				for (int i = 0; i < arguments.Length; i++)
				{
					if (i > 0)
					{
						newArgumentList += ", ";
					}
					string argument = arguments[i].Trim();
					ValueConverter argumentConversion;
					// For a ParamArray, arguments from RequiredParameterCount onward are converted
					// to the type of the parameter at that index. The exception is a single last
					// argument at exactly that index whose expression type has an array suffix,
					// which passes through unchanged. Example: with 1 required parameter, in "a,
					// 1, 2" both 1 and 2 are converted, while in "a, arr" an array-typed arr is
					// kept.
					if (Signature.HasParamArray)
					{
						bool hasEnclosure = false;
						string argValue;
						string argDerivation;
						string argEnclosure;
						if (i == Signature.RequiredParameterCount && i == arguments.Length - 1 && TypeNameHelper.TryGetExpressionType(argument, out argValue, out argDerivation, out argEnclosure, false, false) && argEnclosure.Length > 0)
						{
							hasEnclosure = true;
						}
						if (i >= Signature.RequiredParameterCount)
						{
							if (!hasEnclosure)
							{
								changed |= new ValueConverter(Parameters[Signature.RequiredParameterCount].TypeName, Parameters[Signature.RequiredParameterCount].TypeArguments, "").ConvertValue(ref argument);
							}
							newArgumentList += argument;
							continue;
						}
					}
					string parameterType = Parameters[i].TypeName;
					string parameterDerivation = Parameters[i].TypeArguments;
					string parameterEnclosure = Parameters[i].TypeSuffix;
					if (GenericArguments.SubstituteTypeParameter(pStatementAppend, Parameters[i].Reference, pLeftHandSide, ref parameterType, ref parameterDerivation, ref parameterEnclosure, false))
					{
						argumentConversion = new ValueConverter(parameterType, parameterDerivation, parameterEnclosure);
					}
					else
					{
						argumentConversion = Parameters[i].FullType;
					}
					// Only an inline declaration of exactly three space-separated parts, such as
					// "out int x", is split. The argument becomes "out x", and a converted "int
					// x;" declaration is inserted into the text as a separate statement. With var,
					// the parameter's own type is declared.
					if (pTrailingComments != null && StringHelper.StartsWith(argument, CSharpKeywords.Out + " "))
					{
						string[] argumentParts = StringHelper.Split(argument, ' ', false);
						if (argumentParts.Length == 3)
						{
							changed = true;
							string declaredType = argumentParts[1].Trim();
							string typeName;
							string typeCharPunctuation;
							string typeCharTrailingIdChar;
							if (declaredType == "var")
							{
								declaredType = parameterType + parameterDerivation + parameterEnclosure;
								typeName = parameterType;
								typeCharPunctuation = parameterDerivation;
								typeCharTrailingIdChar = parameterEnclosure;
							}
							else
							{
								ExpressionHelper.SplitTypeName(declaredType, out typeName, out typeCharPunctuation, out typeCharTrailingIdChar);
							}
							string variableName = argumentParts[2].Trim();
							argument = CSharpKeywords.Out + " " + variableName;
							arguments[i] = argument;
							StatementPosition lineState = ExpressionHelper.Find_Statement_Position(text);
							string insertText = MainPass.Convert(declaredType + " " + variableName + ";", true, pLoopParserInfo, false);
							bool patternFoundMultipleTimes;
							ExpressionHelper.InsertConvertedStatement(ref text, lineState, pTrailingComments, insertText, pSourceLines, pFullSourceLineNum, out patternFoundMultipleTimes, pLoopParserInfo, "", pCurrNodeScope);
							// If the inserted pattern matched more than once, the call is found
							// again by searching backwards from just past the name, and its end is
							// recomputed. Losing the call aborts with false.
							if (patternFoundMultipleTimes)
							{
								pSearchStartPos = StringHelper.LastIndexOfWholeWord(text, pSearchFor, pSearchStartPos + pSearchFor.Length, true);
								if (pSearchStartPos == -1)
								{
									return false;
								}
								string unusedArguments;
								openParen = ExpressionHelper.Open_Parenthesis_Index(text, pSearchStartPos, pSearchFor, out unusedArguments);
								pStatementEndPos = BracketHelper.FindClosingBracket(text, openParen) + 1;
							}
							// On a control statement line the new local is tracked one block
							// shallower than the current block stack depth.
							int scopeDepth = ((!DeclarationAnalyzer.IsControlStatement(text)) ? pLoopParserInfo.BlockStack.Count : (pLoopParserInfo.BlockStack.Count - 1));
							UserSymbolTracker.Instance.TrackLocal(variableName, false, typeName, scopeDepth, false, typeCharPunctuation, typeCharTrailingIdChar, true, pLoopParserInfo.MemberName, pLoopParserInfo.CurrentTypeName.Length > 0, false);
						}
					}
					// A leading "in " modifier is dropped and counts as a change.
					if (StringHelper.StartsWith(argument, "in "))
					{
						argument = argument.Substring("in ".Length);
						changed = true;
					}
					if (argumentConversion != null && argumentConversion.ConvertValue(ref argument))
					{
						changed = true;
					}
					newArgumentList += argument;
				}
				// Each newArgIndexes entry of -1 keeps the converted argument at that position.
				// Any other entry emits that parameter's name, ":=", and the converted argument at
				// that index.
				if (reordered && newArgIndexes != null)
				{
					string[] convertedArguments = StringHelper.Split(newArgumentList, ',', false);
					newArgumentList = "";
					for (int j = 0; j < newArgIndexes.Count; j++)
					{
						int newIndex = newArgIndexes[j];
						bool isNamed = newIndex != -1;
						if (j > 0)
						{
							newArgumentList += ", ";
						}
						if (isNamed)
						{
							newArgumentList = newArgumentList + Parameters[newIndex].Name + ":=" + convertedArguments[newIndex].Trim();
						}
						else
						{
							newArgumentList += convertedArguments[j].Trim();
						}
					}
				}
				// The text inside the original parentheses is replaced only when some argument
				// changed, and only if the closing bracket is found.
				if (changed)
				{
					int closeParen = BracketHelper.FindClosingBracket(text, openParen);
					if (closeParen > -1)
					{
						text = StringHelper.ReplaceRange(text, openParen + 1, closeParen - openParen - 1, newArgumentList);
					}
				}
			}
		}
		// An unqualified call gets a qualifier added when the scope is class level, or when the
		// member's scope is the current base class.
		if (!Signature.IsVariable && pLeftHandSide.Length == 0 && (pScope == Scope.ClassLevel || (ScopeName.Length > 0 && ScopeName == TypeScope.Instance.BaseClassName)))
		{
			string newLeftHandSide;
			if (pSearchStartPos < text.Length && StringHelper.StartsWithAt(text, pSearchStartPos, pSearchFor, false, true) && StatementsCS.AddMemberQualifier(ref text, pSearchFor, pLeftHandSide, ref pSearchStartPos, Signature.IsStatic, pLoopParserInfo.IsStaticMember, pTargetExpression, out newLeftHandSide))
			{
				pLeftHandSide = newLeftHandSide;
			}
		}
		// The rename happens last so that the earlier stages still match on the original name.
		if (!Signature.IsVariable && ReplacementName.Length > 0 && pSearchStartPos < text.Length && StringHelper.StartsWithAt(text, pSearchStartPos, pSearchFor, false, true))
		{
			text = StringHelper.ReplaceRange(text, pSearchStartPos, pSearchFor.Length, ReplacementName);
		}
		return true;
	}

	/// <summary>
	/// Handles every occurrence in the text. Delegate properties first get empty argument lists,
	/// then each confirmed call goes through ConvertCall. Variables, properties, alternate result
	/// values and Count on a generic type stop there. For the remaining methods, references that
	/// are not calls are treated as method references.
	/// </summary>
	public void ConvertAllReferences(ref string text, List<string> pSourceLines, int pFullSourceLineNum, StringBuilder pTrailingComments, string pSearchFor, Scope pScope, bool pInsideMemberDeclaration, MainPass pLoopParserInfo, bool pIsAltResultValue, DirectiveState pCurrNodeScope)
	{
		if (suppressConversion)
		{
			return;
		}
		if (Signature.IsProperty && ResultType.IsDelegate)
		{
			int position = -1;
			while ((position = StringHelper.IndexOfCode(text, pSearchFor, position + 1, true)) > -1)
			{
				if (App.IsCancelled)
				{
					return;
				}
				AddEmptyArgumentList(ref text, position, pScope);
			}
		}
		int searchPosition = -1;
		while ((searchPosition = StringHelper.IndexOfCode(text, pSearchFor, searchPosition + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}
			if (MemberReferences.FindCallReference(text, pSearchFor, searchPosition, Signature, out var leftHandSide, out var statementStart, out var statementEnd, out var statementAppend) && MemberReferences.RefersToMethod(text, pSearchFor, searchPosition, pScope, Signature.IsStatic, DeclaringTypeName, TypeArgumentCount, QualifyingTypeNames, leftHandSide, TypeScope.Instance.GetTypeName(), Signature, pInsideMemberDeclaration, CodeOrigin.UserCode, Parameters, IsHidden, IsShadowed, false, false))
			{
				ConvertCall(ref text, Signature.Name, leftHandSide, statementAppend, pScope, pLoopParserInfo, pSourceLines, pFullSourceLineNum, pTrailingComments, TypeScope.Instance.GetTypeName(), ref statementStart, ref searchPosition, ref statementEnd, pCurrNodeScope);
			}
		}
		if (Signature.IsVariable || Signature.IsProperty || pIsAltResultValue || (TypeArgumentCount > 0 && pSearchFor == "Count"))
		{
			return;
		}
		bool isAssignedAtClassLevel = false;
		// "=Name" is normalised to "= Name" so that the end-of-text test and the AddressOf
		// insertion point, two characters after the last "=", line up. Example: "h = Foo" becomes
		// "h = AddressOf Foo" when no local named Foo is in scope.
		text = StringHelper.Replace(text, "=" + pSearchFor, "= " + pSearchFor, false, true);
		text = StringHelper.Replace(text, "=" + VBKeywords.Me + "." + pSearchFor, "= " + VBKeywords.Me + "." + pSearchFor, false, true);
		if (pScope == Scope.ClassLevel && (StringHelper.EndsWith(text, "= " + pSearchFor) || StringHelper.EndsWith(text, "= " + VBKeywords.Me + "." + pSearchFor)))
		{
			if (!UserSymbolTracker.Instance.IsLocalInScope(pSearchFor))
			{
				int equalsPos = text.LastIndexOf('=');
				text = text.Insert(equalsPos + 2, VBKeywords.AddressOf + " ");
			}
			isAssignedAtClassLevel = true;
		}
		// Occurrences directly after the word To are skipped. Cancellation breaks out of this loop
		// but still allows the final AddressOf rename.
		if (!isAssignedAtClassLevel)
		{
			int referencePos = -1;
			while ((referencePos = StringHelper.IndexOfCode(text, pSearchFor, referencePos + 1, true)) > -1)
			{
				if (App.IsCancelled)
				{
					break;
				}
				if (!StringHelper.EndsWithAt(text, referencePos - 1, "To", true, true))
				{
					StatementsCS.ConvertParameterlessRef(ref text, ref referencePos, pSearchFor, pScope, Signature.IsStatic, DeclaringTypeName);
				}
			}
		}
		// A method reference written as AddressOf with the old name is pointed at the replacement
		// name.
		if (ReplacementName.Length > 0)
		{
			text = StringHelper.Replace(text, VBKeywords.AddressOf + " " + pSearchFor, VBKeywords.AddressOf + " " + ReplacementName, false, true);
		}
	}

	/// <summary>
	/// Re-resolves each parameter's pending type in place; a null or empty parameter list does
	/// nothing.
	/// </summary>
	public void ResetParameters()
	{
		if (Parameters == null || Parameters.Count == 0)
		{
			return;
		}
		for (int i = 0; i < Parameters.Count; i++)
		{
			Parameters[i].ResolvePendingType();
		}
	}

	/// <summary>
	/// If the result type refers to a pending type parameter index, the base type's argument at
	/// that index replaces it. The new result type has an empty TypeReference, so it no longer
	/// counts as pending. An empty base argument leaves the result type unchanged.
	/// </summary>
	public void ResolveResultType()
	{
		if (ResultType.TypeParameterReference.PendingIndex > -1)
		{
			string associatedValueExpression = TypeScope.Instance.GetBaseTypeArgument(ResultType.TypeParameterReference.PendingIndex);
			if (associatedValueExpression.Length > 0)
			{
				string exprTypeName;
				string exprTypeCharPunctuation;
				string exprTypeCharTrailingIdChar;
				ExpressionHelper.SplitTypeName(associatedValueExpression, out exprTypeName, out exprTypeCharPunctuation, out exprTypeCharTrailingIdChar);
				string resultValue = TypeNameConversion.ConvertTypeName(exprTypeName);
				CSharpMethodsVB.ConvertPIAndPIMinus1(ref exprTypeCharPunctuation, ref exprTypeCharTrailingIdChar);
				ResultType = new TypeConversionInfo(resultValue, exprTypeCharPunctuation, exprTypeCharTrailingIdChar, new TypeReference(), false);
			}
		}
	}
}
