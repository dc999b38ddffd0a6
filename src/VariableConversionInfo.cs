/*
 * Holds the conversion data for one variable or field and rewrites its references inside a line of
 * text. The constructor builds a TypeConversionInfo for the declared type and, when that type is a
 * delegate found first in UserSymbolTracker or else through CSConvert.Converter, a
 * MemberConversionInfo so that invocations can be converted as calls. The public Convert methods
 * choose a Scope, may swap a qualifier, find each occurrence and pass it to ConvertOccurrence.
 * ConvertOccurrence rewrites the type usage, may add a member qualifier and applies
 * ReplacementName. Clone and CreateCopy give copies whose list and delegate member are not shared
 * with the source.
 */
using System.Collections.Generic;

internal sealed class VariableConversionInfo {
	public string Name {
		get;
	}
	public bool IsStatic {
		get;
	}
	public bool IsConstant {
		get;
	}
	public int ScopeDepth {
		get;
	}
	public bool _g868 {
		get;
	}
	public bool Copyright_LorriVik_g4011 {
		get;
	}
	public TypeConversionInfo VariableType {
		get;
		private set;
	}
	public string ClassName {
		get;
		private set;
	}
	public string DeclaringTypeName {
		get;
		private set;
	}
	public int TypeParameterCount {
		get;
		private set;
	}
	public List<string> QualifyingTypeNames {
		get;
		private set;
	} = new List<string>();

	public VariableKind RenameReason {
		get;
		private set;
	}

	public string ReplacementName {
		get;
		private set;
	}
	private readonly string oldQualifier;
	private readonly string newQualifier;

	private MemberConversionInfo delegateMember;

	public VariableConversionInfo(string name, bool isExplicit, string containerName, string location, string typeName, string replacementName, VariableKind replacementKind, int index, bool flag, bool isMember, string typeArguments, string typeSuffix, bool isGlobal, bool isShared, bool typeFlag, string qualifierToReplace, string qualifierReplacement) {
		// Sets RenameReason and ReplacementName from the replacement arguments.
		SetRename(replacementKind, replacementName);

		Name = name;
		IsStatic = isMember;
		IsConstant = flag;
		ScopeDepth = index;
		_g868 = isGlobal;
		Copyright_LorriVik_g4011 = isShared;
		// Taken from the current TypeScope when the object is built, not from a parameter;
		// CreateCopy overwrites it with its position argument.
		TypeParameterCount = TypeScope.Instance.TypeParameterCount;
		ClassName = containerName;
		DeclaringTypeName = location;
		oldQualifier = qualifierToReplace;
		newQualifier = qualifierReplacement;

		VariableType = new TypeConversionInfo(typeName, typeArguments, typeSuffix, new TypeReference(typeName, typeArguments), typeFlag);

		if (VariableType.IsDelegate) {
			// An empty typeArguments string counts as zero type arguments, so the lookups search
			// for the non-generic delegate.
			int typeArgCount = typeArguments.Length > 0 ? GenericArguments.CountTypeArguments(typeArguments) : 0;
			DelegateEntry knownType = UserSymbolTracker.Instance.FindDelegateMapping(typeName, typeArgCount);

			// A delegate found in UserSymbolTracker takes priority over one found through the
			// converter. When neither lookup finds it, delegateMember stays null and every
			// delegate-call path below is skipped.
			if (knownType != null) {
				// The parameter count is passed twice, and the last argument is true only when the
				// delegate's Arity is above zero.
				delegateMember = new MemberConversionInfo(Name, containerName, location, isGlobal, isShared, typeName, typeArguments, typeSuffix, knownType.ReturnsValue, false, false, false, false, false, false, false, false, "", "", knownType.ParameterCount, knownType.ParameterCount, knownType.ParameterTypes, knownType.Parameters, false, typeFlag, false, "", "", replacementName, VariableKind.None, false, false, false, (knownType.Arity > 0));
			}
			else {
				DelegateEntry libraryType = CSConvert.Converter.FindDelegate(typeName, typeArgCount);

				if (libraryType != null) {
					delegateMember = new MemberConversionInfo(Name, containerName, location, isGlobal, isShared, typeName, typeArguments, typeSuffix, libraryType.ReturnsValue, false, false, false, false, false, false, false, false, "", "", libraryType.ParameterCount, libraryType.ParameterCount, libraryType.ParameterTypes, libraryType.Parameters, false, typeFlag, false, "", "", replacementName, VariableKind.None, false, false, false, (libraryType.Arity > 0));
				}
			}
		}
	}

	public VariableConversionInfo Clone {
		get {
			// MemberwiseClone copies the fields shallowly, so the delegate member and the
			// qualifying-name list are replaced here. Without that, edits to a copy would change
			// the source; VariableType is still shared by both.
			VariableConversionInfo clone = (VariableConversionInfo)MemberwiseClone();
			if (delegateMember != null) {
				clone.delegateMember = delegateMember.Copy;
			}
			clone.QualifyingTypeNames = CollectionCloner.Clone(QualifyingTypeNames, null);
			return clone;
		}
	}
	public static VariableConversionInfo CreateCopy(VariableConversionInfo source, string containerName, int position, string location, string extraLocation) {
		// The source is left untouched. Only the clone receives the extra qualifying name, the new
		// class and declaring names, and position as TypeParameterCount.
		VariableConversionInfo result = source.Clone;
		result.QualifyingTypeNames.Add(extraLocation);
		result.ClassName = containerName;
		result.DeclaringTypeName = location;
		result.TypeParameterCount = position;
		return result;
	}
	public static VariableConversionInfo CreateFromMember(Concrete_Function symbol, string containerName, bool typeFlag) {
		symbol.GetMemberType(out string typeText, out string typeArgText, out string typeSuffix, out bool clearTypeFlag);

		// A true clearTypeFlag from the member overrides the caller's typeFlag.
		if (clearTypeFlag) {
			typeFlag = false;
		}

		string typeArguments;
		if (typeArgText.Length > 0) {
			typeArguments = GenericArguments.ConvertToVB(typeArgText);
		}
		else {
			typeArguments = "";
		}

		string typeName = TypeNameConversion.ConvertTypeName(typeText);

		// The collection initializer adds string_comparison_modifier to the list created by the
		// property initializer; it does not replace that list.
		return new VariableConversionInfo(symbol.tokenized_identifier_name, true, containerName, TypeScope.Instance.CurrentNamespace, typeName, "", VariableKind.None, 0, false, symbol.source_proprietary_code, typeArguments, typeSuffix, false, symbol.IsProtected, typeFlag, "", "")
		{
			QualifyingTypeNames = { symbol.string_comparison_modifier }
		};
	}
	public void SetRename(VariableKind kind, string replacementName) {
		RenameReason = kind;
		ReplacementName = replacementName;
	}
	public bool ConvertGlobalReference(ref string line, ref int position, bool allowChange, MainPass context) {
		if (ClassName.Length > 0) {
			// Runs only for variables with a ClassName. At most one occurrence, the one at
			// position, is converted. It is tried as a field or property reference first and as a
			// delegate call only when that check fails. Returns true when either conversion
			// happened.
			if (MemberReferences.FindReference(line, Name, position, out string scopeText, out int start, out int end) && MemberReferences.RefersToFieldOrProperty(line, Name, position, Scope.Global, IsStatic, DeclaringTypeName, TypeParameterCount, QualifyingTypeNames, scopeText, TypeScope.Instance.GetTypeName(), allowChange, CodeOrigin.UserCode, false)) {
				ConvertOccurrence(ref line, Scope.Global, context, TypeScope.Instance.GetTypeName(), scopeText, ref start, ref position, ref end);

				return true;
			}
			else if (delegateMember != null && ConvertDelegateInvocation(ref line, context, Scope.Global, TypeScope.Instance.GetTypeName(), allowChange, ref position)) {
				return true;
			}
		}

		return false;
	}
	private bool ConvertDelegateInvocation(ref string line, MainPass context, Scope scope, string currentName, bool allowChange, ref int position) {
		if (delegateMember != null) {
			// Name.Invoke is tried before bare Name. If Name.Invoke is found and refers to the
			// method but ConvertCall fails, the bare-name branch is not tried and the method
			// returns false.
			if (MemberReferences.FindCallReference(line, Name + ".Invoke", position, delegateMember.Signature, out string scopeText, out int start, out int end, out string suffix) && MemberReferences.RefersToMethod(line, Name + ".Invoke", position, scope, IsStatic, DeclaringTypeName, TypeParameterCount, QualifyingTypeNames, scopeText, currentName, delegateMember.Signature, allowChange, CodeOrigin.UserCode, null, false, false, false, false)) {
				if (delegateMember.ConvertCall(ref line, Name + ".Invoke", scopeText, suffix, scope, context, null, -1, null, currentName, ref start, ref position, ref end, null)) {
					return true;
				}
			}
			else if (MemberReferences.FindCallReference(line, Name, position, delegateMember.Signature, out scopeText, out int otherStart, out int otherEnd, out string otherSuffix) && MemberReferences.RefersToMethod(line, Name, position, scope, IsStatic, DeclaringTypeName, TypeParameterCount, QualifyingTypeNames, scopeText, currentName, delegateMember.Signature, allowChange, CodeOrigin.UserCode, null, false, false, false, false) && delegateMember.ConvertCall(ref line, Name, scopeText, otherSuffix, scope, context, null, -1, null, currentName, ref otherStart, ref position, ref otherEnd, null)) {
				return true;
			}
		}

		return false;
	}
	public void ConvertQualifiedReferences(ref string line, bool allowChange, MainPass context) {
		// The qualifier swap happens before the search, so Name is matched in the already
		// rewritten line.
		ReplaceQualifier(ref line, false);

		if (StringHelper.IndexOfCode(line, Name, 0, true) > -1) {
			ConvertOccurrences(ref line, Scope.ClassLevel, allowChange, context);
		}
	}
	public void ConvertReferences(ref string line, bool allowChange, MainPass context) {
		// Static variables are converted at class level. Others are converted as globals only when
		// either constructor flag is set, and all remaining variables leave the line unchanged.
		if (IsStatic) {
			if (StringHelper.IndexOfCode(line, Name, 0, true) > -1) {
				ConvertOccurrences(ref line, Scope.ClassLevel, allowChange, context);
			}
		}
		else if (_g868 || Copyright_LorriVik_g4011) {
			if (StringHelper.IndexOfCode(line, Name, 0, true) > -1) {
				ConvertOccurrences(ref line, Scope.Global, allowChange, context);
			}
		}
	}
	public void ConvertLocalReferences(ref string line, bool allowChange, MainPass context) {
		// With isLocal true, the qualifier is not replaced when it names a field in scope.
		ReplaceQualifier(ref line, true);

		// A whole-word search is used here, unlike the code search in the other entry points.
		if (StringHelper.IndexOfWord(line, Name, 0, true) == -1) {
			return;
		}

		ConvertOccurrences(ref line, Scope.Local, allowChange, context);
	}
	private void ReplaceQualifier(ref string line, bool isLocal) {
		// Nothing happens unless a replacement qualifier was given. A qualifier that is a member
		// of the current type is also left alone.
		if (newQualifier.Length > 0) {
			int index = -1;
			while ((index = StringHelper.IndexOfWord(line, oldQualifier + ".", index + 1, true)) > -1) {
				// On cancellation the method returns at once, and any replacements already made
				// stay in the line.
				if (App.IsCancelled) {
					return;
				}

				if (!UserSymbolTracker.Instance.IsMemberOfCurrentType(oldQualifier)) {
					if (!isLocal || !UserSymbolTracker.Instance.IsFieldInScope(oldQualifier)) {
						line = StringHelper.ReplaceRange(line, index, oldQualifier.Length, newQualifier);
						// Moves index by the length change of the line so that the next search
						// continues from the rewritten text.
						index += newQualifier.Length - oldQualifier.Length;
					}
				}
			}
		}
	}
	private void ConvertOccurrence(ref string line, Scope scope, MainPass context, string currentName, string scopeText, ref int start, ref int position, ref int end) {
		TypeConversionInfo typeInfo = VariableType;
		string newName = typeInfo.TypeName;
		string newScopeName1 = typeInfo.TypeArguments;
		string newScopeName2 = typeInfo.ArraySuffix;

		// When the type refers to a type parameter that scopeText resolves, a substituted
		// TypeConversionInfo is used for this occurrence only; VariableType itself is left
		// unchanged.
		if (GenericArguments.SubstituteTypeParameter("", typeInfo.TypeParameterReference, scopeText, ref newName, ref newScopeName1, ref newScopeName2, false)) {
			typeInfo = new TypeConversionInfo(newName, newScopeName1, newScopeName2, new TypeReference(), false);
		}

		int originalStart = start;
		TypeConversionInfo.ConvertUsage(typeInfo, ref line, ref start, ref end, currentName);
		// Keeps position on the identifier after the type rewrite: if start moves from 10 to 14,
		// position moves forward by 4.
		position = position + (start - originalStart);

		if (scopeText.Length == 0) {
			// A qualifier is added only to an unqualified reference, and only at class level or
			// when the variable's class is the current base class.
			if (scope == Scope.ClassLevel || ClassName.Length > 0 && ClassName == TypeScope.Instance.BaseClassName) {
				if (position < line.Length && StringHelper.StartsWithAt(line, position, Name, false, true) && StatementsCS.AddMemberQualifier(ref line, Name, scopeText, ref position, IsStatic, context.IsStaticMember, currentName, out string _rhsScopeText)) {
					scopeText = _rhsScopeText;
				}
			}
		}

		// The rename applies only if the text at position still starts with Name after the earlier
		// edits.
		if (ReplacementName.Length > 0 && position < line.Length && StringHelper.StartsWithAt(line, position, Name, false, true)) {
			if (RenameReason == VariableKind.KeywordFieldNameInDesignerFile) {
				// In designer code, the string literal assigned to Name's .Name is renamed too.
				// The literal uses the name without '@', with the renaming token applied, and is
				// changed before the identifier itself is replaced.
				line = line.Replace(Name + ".Name = \"" + Name.TrimStart(new char[]{'@'}) + "\"", Name + ".Name = \"" + Options.ConversionOptions.ApplyRenamingToken(Name.TrimStart(new char[]{'@'}), RenameKind.None) + "\"");
			}

			line = StringHelper.ReplaceRange(line, position, Name.Length, ReplacementName);
		}
	}
	private void ConvertOccurrences(ref string line, Scope scope, bool allowChange, MainPass context) {
		int index = -1;

		if (scope == Scope.Global) {
			// Global scope matches whole words and checks each one with IsGlobalReference, passing
			// an empty scope text.
			while ((index = StringHelper.IndexOfWord(line, Name, index + 1, true)) > -1) {
				if (App.IsCancelled) {
					return;
				}

				int start = index;
				int newEnd = index + Name.Length;

				if (MemberReferences.IsGlobalReference(line, Name, index, allowChange, false)) {
					// index is passed by reference, so edits made by ConvertOccurrence keep the
					// search aligned with the changed line.
					ConvertOccurrence(ref line, scope, context, TypeScope.Instance.GetTypeName(), "", ref start, ref index, ref newEnd);
				}
			}
		}
		else {
			while ((index = StringHelper.IndexOfCode(line, Name, index + 1, true)) > -1) {
				if (App.IsCancelled) {
					return;
				}

				if (MemberReferences.FindReference(line, Name, index, out string scopeText, out int start, out int end)) {
					if (MemberReferences.RefersToFieldOrProperty(line, Name, index, scope, IsStatic, DeclaringTypeName, TypeParameterCount, QualifyingTypeNames, scopeText, TypeScope.Instance.GetTypeName(), allowChange, CodeOrigin.UserCode, false)) {
						ConvertOccurrence(ref line, scope, context, TypeScope.Instance.GetTypeName(), scopeText, ref start, ref index, ref end);
					}
				}
			}
		}

		// After the plain references, delegate calls are converted under both the Invoke form and
		// the bare signature name.
		if (delegateMember != null) {
			delegateMember.ConvertAllReferences(ref line, null, -1, null, delegateMember.Signature.Name + ".Invoke", scope, allowChange, context, true, null);
			delegateMember.ConvertAllReferences(ref line, null, -1, null, delegateMember.Signature.Name, scope, allowChange, context, true, null);
		}
	}
	public void ResolveVariableType() {
		// Runs only when the type waits on a base-type argument. An empty lookup result leaves
		// VariableType unchanged.
		if (VariableType.TypeParameterReference.PendingIndex > -1) {
			string fullName = TypeScope.Instance.GetBaseTypeArgument(VariableType.TypeParameterReference.PendingIndex);

			if (fullName.Length > 0) {
				ExpressionHelper.SplitTypeName(fullName, out string baseName, out string typeArguments, out string typeSuffix);
				string typeName = TypeNameConversion.ConvertTypeName(baseName);
				CSharpMethodsVB.ConvertPIAndPIMinus1(ref typeArguments, ref typeSuffix);
				// The resolved type replaces VariableType with a new object built with a default
				// TypeReference.
				VariableType = new TypeConversionInfo(typeName, typeArguments, typeSuffix, new TypeReference(), false);
			}
		}
	}
}
