using System.Collections.Generic;

internal sealed class _g4053 {
	public string Name {
		get;
	}
	public bool _g554 {
		get;
	}
	public bool _g4057 {
		get;
	}
	public int _g4058 {
		get;
	}
	public bool _g868 {
		get;
	}
	public bool Copyright_LorriVik_g4011 {
		get;
	}
	public _g4067 _g4013 {
		get;
		private set;
	}
	public string _g2202 {
		get;
		private set;
	}
	public string _g152 {
		get;
		private set;
	}
	public int _g153 {
		get;
		private set;
	}
	public List<string> _g4014 {
		get;
		private set;
	} = new List<string>();

	public VariableKind _g4015 {
		get;
		private set;
	}

	public string Copyright_LorriVik_g4016 {
		get;
		private set;
	}
	private readonly string oldQualifier;
	private readonly string newQualifier;

	private MemberConversionInfo delegateMember;

	public _g4053(string name, bool isExplicit, string containerName, string location, string typeName, string replacementName, VariableKind replacementKind, int index, bool flag, bool isMember, string typeArguments, string typeSuffix, bool isGlobal, bool isShared, bool typeFlag, string qualifierToReplace, string qualifierReplacement) {
		_g4024(replacementKind, replacementName);

		Name = name;
		_g554 = isMember;
		_g4057 = flag;
		_g4058 = index;
		_g868 = isGlobal;
		Copyright_LorriVik_g4011 = isShared;
		_g153 = TypeScope.Instance.TypeParameterCount;
		_g2202 = containerName;
		_g152 = location;
		oldQualifier = qualifierToReplace;
		newQualifier = qualifierReplacement;

		_g4013 = new _g4067(typeName, typeArguments, typeSuffix, new TypeReference(typeName, typeArguments), typeFlag);

		if (_g4013._g4090) {
			int typeArgCount = typeArguments.Length > 0 ? GenericArguments.CountTypeArguments(typeArguments) : 0;
			DelegateEntry knownType = UserSymbolTracker.Instance.FindDelegateMapping(typeName, typeArgCount);

			if (knownType != null) {
				delegateMember = new MemberConversionInfo(Name, containerName, location, isGlobal, isShared, typeName, typeArguments, typeSuffix, knownType.ReturnsValue, false, false, false, false, false, false, false, false, "", "", knownType.ParameterCount, knownType.ParameterCount, knownType.ParameterTypes, knownType.Parameters, false, typeFlag, false, "", "", replacementName, VariableKind.None, false, false, false, (knownType.Arity > 0));
			}
			else {
				DelegateEntry libraryType = CSConvert.Converter.GetExtensionMethods(typeName, typeArgCount);

				if (libraryType != null) {
					delegateMember = new MemberConversionInfo(Name, containerName, location, isGlobal, isShared, typeName, typeArguments, typeSuffix, libraryType.ReturnsValue, false, false, false, false, false, false, false, false, "", "", libraryType.ParameterCount, libraryType.ParameterCount, libraryType.ParameterTypes, libraryType.Parameters, false, typeFlag, false, "", "", replacementName, VariableKind.None, false, false, false, (libraryType.Arity > 0));
				}
			}
		}
	}

	public _g4053 _g413 {
		get {
			_g4053 clone = (_g4053)MemberwiseClone();
			if (delegateMember != null) {
				clone.delegateMember = delegateMember.Copy;
			}
			clone._g4014 = _g412._g413(_g4014, null);
			return clone;
		}
	}
	public static _g4053 _g4059(_g4053 source, string containerName, int position, string location, string extraLocation) {
		_g4053 result = source._g413;
		result._g4014.Add(extraLocation);
		result._g2202 = containerName;
		result._g152 = location;
		result._g153 = position;
		return result;
	}
	public static _g4053 _g4060(Concrete_Function symbol, string containerName, bool typeFlag) {
		symbol.Copyright_LorriVik_g166(out string typeText, out string typeArgText, out string typeSuffix, out bool clearTypeFlag);

		if (clearTypeFlag) {
			typeFlag = false;
		}

		string typeArguments;
		if (typeArgText.Length > 0) {
			typeArguments = GenericArguments.Copyright_LorriVik_g2176(typeArgText);
		}
		else {
			typeArguments = "";
		}

		string typeName = TypeNameConversion.ConvertTypeName(typeText);

		return new _g4053(symbol.tokenized_identifier_name, true, containerName, TypeScope.Instance.CurrentNamespace, typeName, "", VariableKind.None, 0, false, symbol.source_proprietary_code, typeArguments, typeSuffix, false, symbol._g154, typeFlag, "", "")
		{
			_g4014 = { symbol.string_comparison_modifier }
		};
	}
	public void _g4024(VariableKind kind, string replacementName) {
		_g4015 = kind;
		Copyright_LorriVik_g4016 = replacementName;
	}
	public bool Copyright_LorriVik_g4061(ref string line, ref int position, bool allowChange, MainPass context) {
		if (_g2202.Length > 0) {
			if (_g2260._g2267(line, Name, position, out string scopeText, out int start, out int end) && _g2260._g2273(line, Name, position, Scope.Global, _g554, _g152, _g153, _g4014, scopeText, TypeScope.Instance.GetTypeName(), allowChange, CodeOrigin.UserCode, false)) {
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
			if (_g2260._g2268(line, Name + ".Invoke", position, delegateMember.Signature, out string scopeText, out int start, out int end, out string suffix) && _g2260._g2272(line, Name + ".Invoke", position, scope, _g554, _g152, _g153, _g4014, scopeText, currentName, delegateMember.Signature, allowChange, CodeOrigin.UserCode, null, false, false, false, false)) {
				if (delegateMember.ConvertCall(ref line, Name + ".Invoke", scopeText, suffix, scope, context, null, -1, null, currentName, ref start, ref position, ref end, null)) {
					return true;
				}
			}
			else if (_g2260._g2268(line, Name, position, delegateMember.Signature, out scopeText, out int otherStart, out int otherEnd, out string otherSuffix) && _g2260._g2272(line, Name, position, scope, _g554, _g152, _g153, _g4014, scopeText, currentName, delegateMember.Signature, allowChange, CodeOrigin.UserCode, null, false, false, false, false) && delegateMember.ConvertCall(ref line, Name, scopeText, otherSuffix, scope, context, null, -1, null, currentName, ref otherStart, ref position, ref otherEnd, null)) {
				return true;
			}
		}

		return false;
	}
	public void _g4063(ref string line, bool allowChange, MainPass context) {
		ReplaceQualifier(ref line, false);

		if (StringHelper.IndexOfCode(line, Name, 0, true) > -1) {
			ConvertOccurrences(ref line, Scope.ClassLevel, allowChange, context);
		}
	}
	public void _g4064(ref string line, bool allowChange, MainPass context) {
		if (_g554) {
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
	public void _g4065(ref string line, bool allowChange, MainPass context) {
		ReplaceQualifier(ref line, true);

		if (StringHelper.IndexOfWord(line, Name, 0, true) == -1) {
			return;
		}

		ConvertOccurrences(ref line, Scope.Local, allowChange, context);
	}
	private void ReplaceQualifier(ref string line, bool isLocal) {
		if (newQualifier.Length > 0) {
			int index = -1;
			while ((index = StringHelper.IndexOfWord(line, oldQualifier + ".", index + 1, true)) > -1) {
				if (App.IsCancelled) {
					return;
				}

				if (!UserSymbolTracker.Instance.IsMemberOfCurrentType(oldQualifier)) {
					if (!isLocal || !UserSymbolTracker.Instance.IsFieldInScope(oldQualifier)) {
						line = StringHelper.ReplaceRange(line, index, oldQualifier.Length, newQualifier);
						index += newQualifier.Length - oldQualifier.Length;
					}
				}
			}
		}
	}
	private void ConvertOccurrence(ref string line, Scope scope, MainPass context, string currentName, string scopeText, ref int start, ref int position, ref int end) {
		_g4067 typeInfo = _g4013;
		string newName = typeInfo._g564;
		string newScopeName1 = typeInfo._g3744;
		string newScopeName2 = typeInfo.Copyright_LorriVik_g566;

		if (GenericArguments._g2167("", typeInfo._g3742, scopeText, ref newName, ref newScopeName1, ref newScopeName2, false)) {
			typeInfo = new _g4067(newName, newScopeName1, newScopeName2, new TypeReference(), false);
		}

		int originalStart = start;
		_g4067._g4103(typeInfo, ref line, ref start, ref end, currentName);
		position = position + (start - originalStart);

		if (scopeText.Length == 0) {
			if (scope == Scope.ClassLevel || _g2202.Length > 0 && _g2202 == TypeScope.Instance.BaseClassName) {
				if (position < line.Length && StringHelper.StartsWithAt(line, position, Name, false, true) && StatementsCS.AddMemberQualifier(ref line, Name, scopeText, ref position, _g554, context._g3915, currentName, out string _rhsScopeText)) {
					scopeText = _rhsScopeText;
				}
			}
		}

		if (Copyright_LorriVik_g4016.Length > 0 && position < line.Length && StringHelper.StartsWithAt(line, position, Name, false, true)) {
			if (_g4015 == VariableKind.KeywordFieldNameInDesignerFile) {
				line = line.Replace(Name + ".Name = \"" + Name.TrimStart(new char[]{'@'}) + "\"", Name + ".Name = \"" + Options.ConversionOptions.ApplyRenamingToken(Name.TrimStart(new char[]{'@'}), RenameKind.None) + "\"");
			}

			line = StringHelper.ReplaceRange(line, position, Name.Length, Copyright_LorriVik_g4016);
		}
	}
	private void ConvertOccurrences(ref string line, Scope scope, bool allowChange, MainPass context) {
		int index = -1;

		if (scope == Scope.Global) {
			while ((index = StringHelper.IndexOfWord(line, Name, index + 1, true)) > -1) {
				if (App.IsCancelled) {
					return;
				}

				int start = index;
				int newEnd = index + Name.Length;

				if (_g2260._g2274(line, Name, index, allowChange, false)) {
					ConvertOccurrence(ref line, scope, context, TypeScope.Instance.GetTypeName(), "", ref start, ref index, ref newEnd);
				}
			}
		}
		else {
			while ((index = StringHelper.IndexOfCode(line, Name, index + 1, true)) > -1) {
				if (App.IsCancelled) {
					return;
				}

				if (_g2260._g2267(line, Name, index, out string scopeText, out int start, out int end)) {
					if (_g2260._g2273(line, Name, index, scope, _g554, _g152, _g153, _g4014, scopeText, TypeScope.Instance.GetTypeName(), allowChange, CodeOrigin.UserCode, false)) {
						ConvertOccurrence(ref line, scope, context, TypeScope.Instance.GetTypeName(), scopeText, ref start, ref index, ref end);
					}
				}
			}
		}

		if (delegateMember != null) {
			delegateMember.ConvertAllReferences(ref line, null, -1, null, delegateMember.Signature.Name + ".Invoke", scope, allowChange, context, true, null);
			delegateMember.ConvertAllReferences(ref line, null, -1, null, delegateMember.Signature.Name, scope, allowChange, context, true, null);
		}
	}
	public void _g4035() {
		if (_g4013._g3742.PendingIndex > -1) {
			string fullName = TypeScope.Instance.GetBaseTypeArgument(_g4013._g3742.PendingIndex);

			if (fullName.Length > 0) {
				ExpressionHelper.SplitTypeName(fullName, out string baseName, out string typeArguments, out string typeSuffix);
				string typeName = TypeNameConversion.ConvertTypeName(baseName);
				CSharpMethodsVB.ConvertPIAndPIMinus1(ref typeArguments, ref typeSuffix);
				_g4013 = new _g4067(typeName, typeArguments, typeSuffix, new TypeReference(), false);
			}
		}
	}
}
