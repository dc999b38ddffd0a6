/// <summary>
/// Holds the symbol tables that a C#-to-Visual Basic conversion consults. Events, delegates,
/// external interface types, AddHandler statements and handler receivers are kept here, while
/// methods, fields and locals are kept in the base table. The Track* methods record declarations as
/// headers are scanned, and most of them key entries by TypeScope.Instance.CurrentNamespace, so
/// they must run while TypeScope points at the declaring type. The Has*, Is*, TryGet* and Rename*
/// methods later read the same tables with the same keys to answer lookups and rewrite converted
/// lines. Reset empties every table between runs, and the single shared object is reached through
/// Instance.
/// </summary>
internal sealed class UserSymbolTracker : UserSymbolTable
{
	/// <summary>
	/// Set only for the duration of TrackProjectField, and reset in its finally block. While set,
	/// TrackField files the field under the namespace it was given and with zero type parameters,
	/// instead of under the current scope.
	/// </summary>
	private bool trackingProjectField;

	#region User Symbols

	/// <summary>
	/// Keyed by the delegate's simple name. Each list holds one entry per declaration, so delegates
	/// of the same name in different namespaces or with different type parameter counts can
	/// coexist; GetDelegateMapping picks among them by name and arity.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<DelegateEntry>> delegateTypeMappings = [];

	/// <summary>
	/// Keyed by the type path that was current when each event was tracked. ImportAliasedEvents
	/// copies entries from one key to another, and the Find/Count lookups fall back to the first
	/// key that TypeNameHelper.NamesMatch accepts.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<MemberIdentifier>> eventsByNamespace = [];

	/// <summary>
	/// Keyed by simple type name, with one InterfaceEntry per namespace and arity.
	/// TrackExternalType creates the entries, and TrackExternalMethod and TrackExternalMemberName
	/// fill them only once an entry exists.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<InterfaceEntry>> externalTypesByName = [];

	/// <summary>
	/// The key is the current namespace and the handler key joined with no separator. The value
	/// lists the parsed statements in the order they were tracked.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> addHandlerStatements = [];

	/// <summary>
	/// Holds two kinds of keys. The namespace plus receiver key maps to the declaring type's name.
	/// The type key plus arity key plus receiver maps to the receiver's type with its alias
	/// qualifier removed. Only the first value stored under a key is kept.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, string> handlerReceivers = [];

	/// <summary>
	/// Type names taken from TypeScope for each operator == declaration. Because this is a list, a
	/// type may appear more than once; HasEqualityOperator only tests membership.
	/// </summary>
	private readonly System.Collections.Generic.List<string> typesWithEqualityOperator = [];
	/// <summary>
	/// Counts, per "namespace.member" key, how many member headers TryGetMemberRename has already
	/// been asked about. This lets the nth header of a name be paired with the nth recorded member
	/// of that name.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, int> convertedHeaderCounts = [];

	#endregion
	#region Constructor

	/// <summary>
	/// Private, so the only instance is the one exposed through Instance.
	/// </summary>
	private UserSymbolTracker()
	{
	}

	#endregion

	/// <summary>
	/// Clears the tables declared here and then the base tables through ClearSymbols.
	/// trackingProjectField needs no reset, because the finally block in TrackProjectField always
	/// leaves it false.
	/// </summary>
	public void Reset()
	{
		delegateTypeMappings.Clear();
		eventsByNamespace.Clear();
		externalTypesByName.Clear();
		typesWithEqualityOperator.Clear();
		handlerReceivers.Clear();
		addHandlerStatements.Clear();
		convertedHeaderCounts.Clear();
		ClearSymbols();
	}

	public void RemoveOutOfScopeLocals()
	{
		// Removes each local whose ScopeDepth is -1. After RemoveAt, the i-- makes the element
		// that shifted into slot i get tested too. For example, depths [-1, -1, 2] lose both of
		// their first two entries, not just the first.
		for (int i = 0; i < Locals.Count; i++)
		{
			if (Locals[i].ScopeDepth == -1)
			{
				Locals.RemoveAt(i);
				i--;
			}
		}
	}

	public void TrimLocals(int scopeDepth)
	{
		BlockBraces.TrimLocals(scopeDepth, Locals);
	}

	public void ClearLocals()
	{
		Locals.Clear();
	}

	/// <summary>
	/// Copies each event of sourceNamespace that is not marked IsOut into the current namespace,
	/// under a name built from the alias parts. Events are only copied if sourceNamespace already
	/// has events tracked; otherwise nothing happens.
	/// </summary>
	public void ImportAliasedEvents(string sourceNamespace, string aliasQualifier, string aliasName, string typeName)
	{
		if (eventsByNamespace.TryGetValue(sourceNamespace, out System.Collections.Generic.List<MemberIdentifier> listVBSymbols))
		{
			string currentNamespace = TypeScope.Instance.CurrentNamespace;

			foreach (MemberIdentifier eventSymbol in listVBSymbols)
			{
				if (!eventSymbol.IsOut)
				{
					// An empty part is dropped together with its dot. For example, ("", "A", "T")
					// gives "A.T", ("G", "", "T") gives "G.T", and ("", "", "T") gives "T".
					string sSymbolName = (aliasQualifier.Length > 0 ? aliasQualifier + "." : "") + (aliasName.Length > 0 ? aliasName + "." : "") + typeName;
					MemberIdentifier sSymbol = MemberIdentifier.CopyWith(eventSymbol, sSymbolName, sourceNamespace);
					// The target list is created on first use, so the Contains check and Add below
					// can index it directly.
					if (!eventsByNamespace.ContainsKey(currentNamespace))
					{
						eventsByNamespace.Add(currentNamespace, []);
					}

					// Contains relies on MemberIdentifier's equality, so re-importing the same
					// alias does not pile up copies.
					if (!eventsByNamespace[currentNamespace].Contains(sSymbol))
					{
						eventsByNamespace[currentNamespace].Add(sSymbol);
					}
				}
			}
		}
	}

	/// <summary>
	/// An exact, case-sensitive name match, limited to the current type path. HasEventNamed is the
	/// variant that compares through DiffersOnlyInCase.
	/// </summary>
	public bool IsEventInCurrentNamespace(string name)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (eventsByNamespace.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberIdentifier> lstEvents = eventsByNamespace[currentNamespace];

			for (int i = 0; i < lstEvents.Count; i++)
			{
				if (lstEvents[i].Name == name)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Tries each namespace in TypeScope.EnclosingNamespaces and returns at the first exact name
	/// match.
	/// </summary>
	public bool IsEventInAnyEnclosingNamespace(string name)
	{
		foreach (string sCurrentNS in TypeScope.Instance.EnclosingNamespaces)
		{
			if (eventsByNamespace.ContainsKey(sCurrentNS))
			{
				System.Collections.Generic.IReadOnlyList<MemberIdentifier> lstEvents = eventsByNamespace[sCurrentNS];

				for (int i = 0; i < lstEvents.Count; i++)
				{
					if (lstEvents[i].Name == name)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Searches the method lists of every namespace, not just the current one. Indexers are stored
	/// under VBKeywords.Me by TrackMethod, and a name of get_Item is also accepted. Entries that
	/// are module level or flagged Signature.IsVariable never count.
	/// </summary>
	public bool HasInstanceIndexer
	{
		get
		{
			if (Methods.Count > 0)
			{
				foreach (string namespaceKey in Methods.Keys)
				{
					foreach (MemberConversionInfo method in Methods[namespaceKey])
					{
						if (!method.IsModuleLevel && !method.Signature.IsVariable && (method.Signature.Name == "get_Item" || method.Signature.Name == VBKeywords.Me))
						{
							return true;
						}
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Matches on exact name and parameter count, and only among entries with FormControlsUsed
	/// false. HasExplicitMethodImplementation is the counterpart for entries with that flag set.
	/// </summary>
	public bool HasImplicitMethod(string name, int parameterCount)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (Methods.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberConversionInfo> methodSymbols = Methods[currentNamespace];

			for (int i = 0; i < methodSymbols.Count; i++)
			{
				if (methodSymbols[i].Signature.Name == name && !methodSymbols[i].FormControlsUsed && methodSymbols[i].Signature.ParameterCount == parameterCount)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Every condition must hold: same name, FormControlsUsed set, same parameter count, and equal
	/// parameter type lists in order, where a null list counts as empty. The interface and return
	/// type checks follow.
	/// </summary>
	public bool HasExplicitMethodImplementation(string name, string interfaceName, string returnType, int parameterCount, System.Collections.Generic.List<string> parameterTypes)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (Methods.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberConversionInfo> methodSymbols = Methods[currentNamespace];

			for (int i = 0; i < methodSymbols.Count; i++)
			{
				if (methodSymbols[i].Signature.Name == name && methodSymbols[i].FormControlsUsed && methodSymbols[i].Signature.ParameterCount == parameterCount && System.Linq.Enumerable.SequenceEqual(methodSymbols[i].TypeParameters ?? [], parameterTypes ?? []))
				{
					// The interface names match if they are equal, or if either one is the dotted
					// tail of the other. For example, "IShape" matches a stored "Geo.IShape", and
					// the reverse also matches.
					if (methodSymbols[i].SimpleAssignExpression == interfaceName || StringHelper.EndsWith(methodSymbols[i].SimpleAssignExpression, "." + interfaceName) || StringHelper.EndsWith(interfaceName, "." + methodSymbols[i].SimpleAssignExpression))
					{
						// Whitespace is removed from both sides before comparing, so
						// "Dictionary(Of K, V)" equals "Dictionary(Of K,V)".
						if (StringHelper.RemoveWhitespace(methodSymbols[i].SimpleAssignCurrExpression) == StringHelper.RemoveWhitespace(returnType))
						{
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Only events with HasDefaultValue take part. Their DefaultValue is compared with
	/// interfaceName using the same equal-or-dotted-tail rule as HasExplicitMethodImplementation.
	/// </summary>
	public bool HasExplicitEventImplementation(string name, string interfaceName)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (eventsByNamespace.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberIdentifier> eventSymbols = eventsByNamespace[currentNamespace];

			for (int i = 0; i < eventSymbols.Count; i++)
			{
				if (eventSymbols[i].Name == name && eventSymbols[i].HasDefaultValue)
				{
					if (eventSymbols[i].DefaultValue == interfaceName || StringHelper.EndsWith(eventSymbols[i].DefaultValue, "." + interfaceName) || StringHelper.EndsWith(interfaceName, "." + eventSymbols[i].DefaultValue))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Compares every entry of the current type not flagged Signature.IsVariable, including
	/// properties, using StringHelper.DiffersOnlyInCase instead of ==. GetRenameReason uses it to
	/// find fields that would clash with members.
	/// </summary>
	public bool HasInstanceMethodNamed(string name)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (Methods.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberConversionInfo> methodSymbols = Methods[currentNamespace];

			for (int i = 0; i < methodSymbols.Count; i++)
			{
				if (!methodSymbols[i].Signature.IsVariable && StringHelper.DiffersOnlyInCase(methodSymbols[i].Signature.Name, name))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The same test narrowed to one parameter count. TrackMethod calls it before adding the new
	/// method, so the new method cannot match itself.
	/// </summary>
	private bool HasInstanceMethodNamed(string name, int parameterCount)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (Methods.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberConversionInfo> methodSymbols = Methods[currentNamespace];

			for (int i = 0; i < methodSymbols.Count; i++)
			{
				if (!methodSymbols[i].Signature.IsVariable && methodSymbols[i].Signature.ParameterCount == parameterCount && StringHelper.DiffersOnlyInCase(methodSymbols[i].Signature.Name, name))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Only entries flagged Signature.IsProperty count. Names are compared with
	/// StringHelper.DiffersOnlyInCase.
	/// </summary>
	public bool HasPropertyNamed(string name)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (Methods.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberConversionInfo> methodSymbols = Methods[currentNamespace];

			for (int i = 0; i < methodSymbols.Count; i++)
			{
				if (methodSymbols[i].Signature.IsProperty && StringHelper.DiffersOnlyInCase(methodSymbols[i].Signature.Name, name))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first field of the current type that passes the DiffersOnlyInCase test.
	/// TrackEvent and TrackMethod use the out value to rename that field; when nothing matches, the
	/// out value is null.
	/// </summary>
	private bool HasFieldNamed(string name, out VariableConversionInfo field)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (FieldsByType.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.List<VariableConversionInfo> typeSymbols = FieldsByType[currentNamespace];

			for (int i = 0; i < typeSymbols.Count; i++)
			{
				if (StringHelper.DiffersOnlyInCase(typeSymbols[i].Name, name))
				{
					field = typeSymbols[i];
					return true;
				}
			}
		}

		field = null;
		return false;
	}

	/// <summary>
	/// Same test as the private overload, but without handing back the field. GetRenameReason uses
	/// it before the new field is added, so a field only conflicts with fields tracked earlier.
	/// </summary>
	public bool HasFieldNamed(string name)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (FieldsByType.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.List<VariableConversionInfo> typeSymbols = FieldsByType[currentNamespace];

			for (int i = 0; i < typeSymbols.Count; i++)
			{
				if (StringHelper.DiffersOnlyInCase(typeSymbols[i].Name, name))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Text that is not a plain identifier returns false at once. Otherwise every tracked local of
	/// any depth is compared with StringHelper.DiffersOnlyInCase.
	/// </summary>
	public bool IsLocalName(string name)
	{
		if (!IdentifierHelper.IsIdentifier(name))
		{
			return false;
		}

		for (int i = 0; i < Locals.Count; i++)
		{
			if (StringHelper.DiffersOnlyInCase(Locals[i].Name, name))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Like IsLocalName, but only locals recorded at ScopeDepth 0 take part.
	/// </summary>
	public bool IsOuterLocalName(string name)
	{
		if (!IdentifierHelper.IsIdentifier(name))
		{
			return false;
		}

		for (int i = 0; i < Locals.Count; i++)
		{
			if (Locals[i].ScopeDepth == 0 && StringHelper.DiffersOnlyInCase(Locals[i].Name, name))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Compares the events of the current type with StringHelper.DiffersOnlyInCase. GetRenameReason
	/// uses it to flag fields that share a name with an event.
	/// </summary>
	public bool HasEventNamed(string name)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (eventsByNamespace.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.IReadOnlyList<MemberIdentifier> eventSymbols = eventsByNamespace[currentNamespace];

			for (int i = 0; i < eventSymbols.Count; i++)
			{
				if (StringHelper.DiffersOnlyInCase(eventSymbols[i].Name, name))
				{
					return true;
				}
			}
		}

		return false;
	}

	public void TrackEvent(string declaration, string eventName, string eventType, string modifiers, bool isStatic, bool checkQualifier, bool isCustom)
	{
		bool hasNameConflict = false;

		// After any trailing ';' is trimmed, a declaration that ends in "Name Name" (its type and
		// name are the same word, as in "event Changed Changed") is flagged as a conflict. A
		// same-named method in the current type also counts.
		if (StringHelper.EndsWithAt(declaration.TrimEnd(';'), declaration.TrimEnd(';').Length - 1, eventName + " " + eventName, false, false))
		{
			hasNameConflict = true;
		}
		else if (HasInstanceMethodNamed(eventName))
		{
			hasNameConflict = true;
		}

		// A field with the event's name gets a renaming token, recorded as
		// FieldSameNameAsOtherClassMember.
		if (HasFieldNamed(eventName, out VariableConversionInfo field))
		{
			field.SetRename(VariableKind.FieldSameNameAsOtherClassMember, Options.ConversionOptions.ApplyRenamingToken(field.Name, RenameKind.None));
		}

		int index = StringHelper.IndexOf(declaration, "." + eventName);
		// The event is qualified when checkQualifier is set and its first code occurrence is
		// directly preceded by a dot, as in an explicit "IShape.Changed".
		bool isQualified = checkQualifier && index > -1 && index == StringHelper.IndexOfCode(declaration, eventName, 0, true) - 1;

		string prefix;
		if (isQualified)
		{
			int period = StringHelper.LastIndexOf(declaration, "." + eventName);

			// When the text before the dot ends in ')', the qualifier is the word before the
			// matching '(' if that group starts with "Of ". For example, "IList(Of T).Changed"
			// gives "IList"; any other parenthesised group leaves the prefix empty.
			if (StringHelper.PreviousChar(declaration, period - 1) == ')')
			{
				int parenthesisLastIndexOfQualifier = declaration.LastIndexOf(')', period);
				int matchingOpenParenthesisIndex = BracketHelper.FindOpeningBracket(declaration, parenthesisLastIndexOfQualifier);

				if (matchingOpenParenthesisIndex > -1 && StringHelper.StartsWithAt(declaration, matchingOpenParenthesisIndex + 1, "Of ", true, true))
				{
					prefix = IdentifierHelper.GetQualifiedWordBefore(declaration, matchingOpenParenthesisIndex - 1);
				}
				else
				{
					prefix = "";
				}
			}
			else
			{
				prefix = IdentifierHelper.GetQualifiedWordBefore(declaration, period - 1);
			}
		}
		else
		{
			prefix = "";
		}

		// The type arguments are split off the event type, and their count becomes the arity used
		// to find the delegate. A type with no type arguments looks up arity 0.
		ExpressionHelper.SplitTypeArguments(eventType, out string sReturnType, out string sReturnTypeRankSpecifier);

		int rank = sReturnTypeRankSpecifier.Length > 0 ? GenericArguments.CountTypeArguments(sReturnTypeRankSpecifier) : 0;

		// Delegates declared in the user's code are searched first, then library delegates through
		// CSConvert.Converter.FindDelegate. With neither, the event has no delegate signature
		// (null).
		DelegateEntry delegateMapping = FindDelegateMapping(sReturnType, rank);

		MemberSignature delegateInfo;

		if (delegateMapping != null)
		{
			delegateInfo = new MemberSignature(eventName, delegateMapping.ReturnsValue, false, false, delegateMapping.ParameterCount, delegateMapping.RequiredParameterCount, false, isStatic, false);
		}
		else if (CSConvert.Converter.FindDelegate(sReturnType, rank) is DelegateEntry libraryMapping)
		{
			delegateInfo = new MemberSignature(eventName, libraryMapping.ReturnsValue, false, false, libraryMapping.ParameterCount, libraryMapping.RequiredParameterCount, false, isStatic, false);
		}
		else
		{
			delegateInfo = null;
		}

		// The event is always appended, with no duplicate check, to the list of the current type
		// path.
		MemberIdentifier eventSymbol = new MemberIdentifier(eventName, eventType, hasNameConflict, modifiers, isStatic, prefix, checkQualifier, isCustom, delegateInfo);

		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (!eventsByNamespace.ContainsKey(currentNamespace))
		{
			eventsByNamespace.Add(currentNamespace, []);
		}

		eventsByNamespace[currentNamespace].Add(eventSymbol);
	}

	public void TrackProjectField(string name, string namespaceName, string typeName)
	{
		// The flag changes how TrackField picks its key. The finally block clears it even if
		// TrackField throws, so later fields are keyed by the current scope again.
		trackingProjectField = true;

		try
		{
			TrackField(name, true, namespaceName, typeName, false, false, "", "", false, false, false);
		}
		finally
		{
			trackingProjectField = false;
		}
	}

	public VariableConversionInfo TrackLocal(string name, bool isParameter, string typeName, int scopeDepth, bool isConstant, string initializer, string declaredType, bool checkConflicts, string enclosingMemberName, bool inNamedMember, bool isImplicitlyTyped)
	{
		// An empty name, or a name already in scope, returns null and adds nothing. Callers must
		// be ready for a null result.
		if (name.Length == 0)
		{
			return null;
		}

		if (IsLocalInScope(name))
		{
			return null;
		}

		string sPostConversionName = "";

		// The rename reason is computed before the new local is added, so IsLocalName inside
		// GetRenameReason only sees earlier locals.
		GetRenameReason(checkConflicts, name, false, enclosingMemberName, inNamedMember, scopeDepth, out VariableKind result);

		// For any reason other than None, the local gets a renaming token and a user-facing note
		// explaining the rename.
		if (result != VariableKind.None)
		{
			sPostConversionName = Options.ConversionOptions.ApplyRenamingToken(name, RenameKind.None);
			AddRenameNote(name, false, isParameter, result);
		}

		string cbsAnnotation = ExpressionHelper.Convert_Suffix(declaredType);

		// Fills pascalName and matchedTypeName only for names starting with a lowercase letter;
		// see GetPascalTypeName.
		string matchedTypeName = GetPascalTypeName(name, out string pascalName);

		VariableConversionInfo symbol = new VariableConversionInfo(name, false, "", "", typeName, sPostConversionName, result, scopeDepth, isConstant, false, initializer, cbsAnnotation, false, false, isImplicitlyTyped, pascalName, matchedTypeName);

		if (IsLocalInScope(name))
		{
			CastHelper.RemoveLocalsNamed(name, Locals);
		}

		Locals.Add(symbol);

		return symbol;
	}

	/// <summary>
	/// Unlike TrackLocal, there is no in-scope check, so the same field name can be tracked twice.
	/// Callers must not repeat a declaration.
	/// </summary>
	public VariableConversionInfo TrackField(string name, bool isExternal, string namespaceName, string typeName, bool isStatic, bool isConstant, string initializer, string declaredType, bool checkConflicts, bool isEvent, bool isReadOnly)
	{
		if (name.Length == 0)
		{
			return null;
		}

		string sPostConversionName = "";

		// Fields are checked at scope depth 0 with isField set, so GetRenameReason applies its
		// field rules. No rename note is added here.
		GetRenameReason(checkConflicts, name, true, "", false, 0, out VariableKind result);

		if (result != VariableKind.None)
		{
			sPostConversionName = Options.ConversionOptions.ApplyRenamingToken(name, RenameKind.None);
		}

		string cbsAnnotation = ExpressionHelper.Convert_Suffix(declaredType);

		string pascalName, matchedTypeName;

		// Only external and event fields get a Pascal-case type match; other fields keep both
		// names empty.
		if (isExternal || isEvent)
		{
			matchedTypeName = GetPascalTypeName(name, out pascalName);
		}
		else
		{
			pascalName = "";
			matchedTypeName = "";
		}

		VariableConversionInfo symbol = new VariableConversionInfo(name, true, namespaceName, TypeScope.Instance.CurrentNamespace, typeName, sPostConversionName, result, 0, isStatic, isConstant, initializer, cbsAnnotation, isExternal, isEvent, isReadOnly, pascalName, matchedTypeName);

		string namespaceKey;
		int expectedTypeParamCount;

		// During TrackProjectField, the field is filed under the namespace it was given and looked
		// up as a non-generic type. Otherwise it is filed under the current type path with that
		// type's own type parameter count.
		if (trackingProjectField)
		{
			namespaceKey = namespaceName;
			expectedTypeParamCount = 0;
		}
		else
		{
			namespaceKey = TypeScope.Instance.CurrentNamespace;
			expectedTypeParamCount = TypeScope.Instance.TypeParameterCount;
		}

		if (FieldsByType.TryGetValue(namespaceKey, out System.Collections.Generic.List<VariableConversionInfo> typeSymbols))
		{
			typeSymbols.Add(symbol);
		}
		else
		{
			FieldsByType.Add(namespaceKey, [symbol]);
		}

		// Only the project's own non-event fields are indexed by short name. As a result,
		// RenameQualifiedFieldReferences never rewrites external or event fields.
		if (!isExternal && !isEvent)
		{
			if (FieldsByName.TryGetValue(name, out System.Collections.Generic.List<VariableConversionInfo> shortNameTypeSymbols))
			{
				shortNameTypeSymbols.Add(symbol);
			}
			else
			{
				FieldsByName.Add(name, [symbol]);
			}
		}

		// When the owning type is known, its field modifiers are updated with the constant and
		// external flags.
		ProjectType typeSymbol = ResolveType(namespaceKey, expectedTypeParamCount);

		if (typeSymbol != null)
		{
			typeSymbol.RecordFieldModifiers(isConstant, isExternal);
		}

		return symbol;
	}

	/// <summary>
	/// Registers a member under typeName itself, not under the current scope. It is added to the
	/// type's field list when a non-generic ProjectType of that name exists, and always to both
	/// field tables.
	/// </summary>
	public void TrackTypeMember(string name, string declaringNamespace, string typeName)
	{
		if (name.Length == 0)
		{
			return;
		}

		ProjectType typeInfo = FindType(typeName, 0);

		if (typeInfo != null)
		{
			typeInfo.AddField(name, false, CodeOrigin.UserCode, false);
		}

		// This symbol sets true in the two positions that TrackField fills with isStatic and
		// isConstant.
		VariableConversionInfo memberSymbol = new VariableConversionInfo(name, true, declaringNamespace, typeName, typeName, "", VariableKind.None, 0, true, true, "", "", false, false, false, "", "");

		if (FieldsByType.TryGetValue(typeName, out System.Collections.Generic.List<VariableConversionInfo> typeSymbols))
		{
			typeSymbols.Add(memberSymbol);
		}
		else
		{
			FieldsByType.Add(typeName, [memberSymbol]);
		}

		if (FieldsByName.TryGetValue(name, out System.Collections.Generic.List<VariableConversionInfo> shortNameTypeSymbols))
		{
			shortNameTypeSymbols.Add(memberSymbol);
		}
		else
		{
			FieldsByName.Add(name, [memberSymbol]);
		}
	}

	public MemberConversionInfo TrackMethod(string header, System.Collections.Generic.List<string> accessors, int accessorCount, TrackingMode mode, string declaringType, bool isExternal, bool isGenerated)
	{
		// Operator declarations never become method entries, and the method returns null. An ==
		// operator inside a type (NestingDepth > 0) is only remembered so that HasEqualityOperator
		// can report it.
		if (mode == TrackingMode.MethodHeader && DeclarationAnalyzer.IsOperatorDeclaration(header))
		{
			if (StringHelper.IndexOfWord(header, CSharpKeywords.Operator + " ==", 0, true) > -1 && TypeScope.Instance.NestingDepth > 0)
			{
				typesWithEqualityOperator.Add(TypeScope.Instance.GetTypeName());
			}

			return null;
		}

		TypeParameters.ConvertArguments(ref header);

		// Except for automatic properties, ".this" in the header becomes ".Me" (an explicit
		// indexer implementation), and the method's own type parameters are removed so that
		// GetMemberName sees the plain name.
		if (mode != TrackingMode.AutomaticProperty)
		{
			header = StringHelper.Replace(header, "." + CSharpKeywords.This, "." + VBKeywords.Me, false, true);
			int headerNameIndex = DeclarationAnalyzer.FindParameterListStart(header);
			TypeParameters.Extract(ref header, ref headerNameIndex, null, out string _);
		}

		string name = DeclarationAnalyzer.GetMemberName(header);

		// A header with no member name is not tracked, and null is returned.
		if (name.Length == 0)
		{
			return null;
		}

		// Each flag comes from header keywords. Private and external headers leave most of them
		// false, and a static header never sets isVirtual or isNew. isNew also requires isVirtual
		// to be false.
		bool noAccessModifier = !isExternal && DeclarationAnalyzer.IsPrivate(header);
		bool isOverride = !noAccessModifier && !isExternal && StringHelper.IndexOfWord(header, CSharpKeywords.Protected, 0, true) > -1 && StringHelper.IndexOfWord(header, CSharpKeywords.Internal, 0, true) == -1;
		bool isStatic = !isExternal && StringHelper.IndexOfWord(header, CSharpKeywords.Static, 0, true) > -1;
		// A static method whose parameter list begins with "Me " is treated as an extension
		// method; its first parameter is the receiver.
		bool isExtension = isStatic && StringHelper.IndexOfCode(header, "(" + VBKeywords.Me + " ", 0, true) > -1;
		bool isVirtual = !noAccessModifier && !isStatic && !isExternal && StringHelper.IndexOfWord(header, CSharpKeywords.Override, 0, true) > -1;
		bool isNew = !noAccessModifier && !isStatic && !isVirtual && StringHelper.IndexOfWord(header, CSharpKeywords.Virtual, 0, true) > -1;

		bool isAbstract;

		// isAbstract comes from the abstract keyword only for automatic properties. For ordinary
		// headers it comes from the AbstractMethodHeader mode, and it is forced false for private,
		// static, external, isVirtual and isNew headers.
		if (noAccessModifier || isStatic || isVirtual || isNew)
		{
			isAbstract = false;
		}
		else if (mode == TrackingMode.AutomaticProperty)
		{
			isAbstract = StringHelper.IndexOfWord(header, CSharpKeywords.Abstract, 0, true) > -1;
		}
		else if (isExternal)
		{
			isAbstract = false;
		}
		else
		{
			isAbstract = mode == TrackingMode.AbstractMethodHeader;
		}

		DeclarationAnalyzer.AnalyzeIndexer(header, out bool isProperty, out bool isIndexer);

		bool hasInlineAccessors;

		// External properties always carry their accessor block in the header text. For the
		// project's own members, only automatic properties do.
		if (isExternal)
		{
			hasInlineAccessors = isProperty;
		}
		else
		{
			hasInlineAccessors = mode == TrackingMode.AutomaticProperty;
		}

		string receiverType = "";
		string receiverSuffix = "";
		string receiverRank = "";

		int parameterCount;
		int requiredParameterCount;
		bool hasParamArray;
		System.Collections.Generic.List<string> parameterTypes;
		System.Collections.Generic.List<VariableInfo> parameters;

		// Non-indexed properties have no parameter list, so all counts are 0 and the lists stay
		// null. Indexers and methods are parsed by ParseParameters.
		if (isProperty && !isIndexer)
		{
			parameterCount = 0;
			requiredParameterCount = 0;
			hasParamArray = false;
			parameterTypes = null;
			parameters = null;
		}
		else
		{
			ParseParameters(header, isIndexer, out parameterCount, out requiredParameterCount, out hasParamArray, out parameterTypes, null, out parameters);
		}

		string ownerType;

		// The receiver parameter is removed from the method: its type becomes the owner type, and
		// the method is treated as an instance method. For example, "Area(Me Shape s, int scale)"
		// leaves 1 parameter and 1 required.
		if (isExtension)
		{
			receiverType = parameters[0].TypeName;
			receiverSuffix = parameters[0].TypeSuffix;
			receiverRank = parameters[0].TypeArguments;
			ownerType = receiverType;
			isStatic = false;
			parameters.RemoveAt(0);
			parameterCount--;
			requiredParameterCount--;
		}
		else if (isExternal)
		{
			ownerType = declaringType;
		}
		else
		{
			ownerType = TypeScope.Instance.GetTypeName();
		}

		bool isConstructor;

		// A member is a constructor when its name equals the owner type. When no owner type is
		// known, it is a constructor when the header starts with "<access modifier> Name(" or
		// "static Name(".
		if (ownerType.Length > 0)
		{
			isConstructor = name == ownerType;
		}
		else
		{
			string modifiers = DeclarationAnalyzer.GetAccessModifier(header);
			isConstructor = StringHelper.StartsWithAt(header, 0, modifiers + " " + name + "(", true, true) || StringHelper.StartsWithAt(header, 0, CSharpKeywords.Static + " " + name + "(", true, true);
		}

		// Static constructors are not tracked, and null is returned.
		if (isConstructor && isStatic)
		{
			return null;
		}

		string memberName;

		// Indexers are filed under VBKeywords.Me. That is why several lookups also accept get_Item
		// or Me.
		if (isIndexer)
		{
			memberName = VBKeywords.Me;
		}
		else
		{
			memberName = name;
		}

		int qualifiedIndex = StringHelper.IndexOf(header, "." + memberName);
		// Only private headers can be qualified. As in TrackEvent, the first code occurrence of
		// the name must directly follow a dot.
		bool isQualified = noAccessModifier && qualifiedIndex > -1 && qualifiedIndex == StringHelper.IndexOfCode(header, memberName, 0, true) - 1;

		string qualifier = "";
		string qualifierTypeArguments = "";

		if (isQualified)
		{
			int period;
			// The dot is searched only before the parameter list, so a dotted type inside the
			// parameters cannot be taken for the qualifier.
			int nameIndex = DeclarationAnalyzer.FindParameterListStart(header);

			if (nameIndex > -1)
			{
				period = StringHelper.LastIndexOf(header.Substring(0, nameIndex), "." + memberName);
			}
			else
			{
				period = StringHelper.LastIndexOf(header, "." + memberName);
			}

			if (StringHelper.PreviousChar(header, period - 1) == ')')
			{
				int closeParenthesisIndex = header.LastIndexOf(')', period);
				int openParenthesisIndex = BracketHelper.FindOpeningBracket(header, closeParenthesisIndex);

				// For a generic qualifier such as "IList(Of T).Add", the qualifier is "IList", and
				// its "(Of T)" text is kept with its type references converted.
				if (openParenthesisIndex > -1 && StringHelper.StartsWithAt(header, openParenthesisIndex + 1, "Of ", true, true))
				{
					qualifier = IdentifierHelper.GetQualifiedWordBefore(header, openParenthesisIndex - 1);
					qualifierTypeArguments = header.Substring(openParenthesisIndex, 1 + closeParenthesisIndex - openParenthesisIndex);
					StatementsCS.ConvertTypeRefs(ref qualifierTypeArguments);
				}
			}
			else
			{
				qualifier = IdentifierHelper.GetQualifiedWordBefore(header, period - 1);
			}
		}

		bool isFunction = false;
		bool isOperator = false;

		// A member counts as a function or operator when it is not a constructor, its header
		// (without ';') ends in ')', and it has no void. For example, "int Sum(int a)" is a
		// function, and "void Run()" is neither a function nor an operator.
		if (!isConstructor && StringHelper.EndsWith(header.TrimEnd(';'), ')') && StringHelper.IndexOfWord(header, CSharpKeywords.Void, 0, true) == -1)
		{
			if (StringHelper.IndexOfWord(header, CSharpKeywords.Operator, 0, true) > -1)
			{
				isOperator = true;
			}
			else
			{
				isFunction = true;
			}
		}

		string returnType, returnTypeRank, returnTypeSuffix;

		// The return type is split into name, rank and suffix only for functions, properties and
		// operators; for all other members the three values stay empty.
		if (isFunction || isProperty || isOperator)
		{
			ExpressionHelper.SplitTypeName(DeclarationAnalyzer.GetReturnType(header), out returnType, out returnTypeRank, out returnTypeSuffix);
		}
		else
		{
			returnType = "";
			returnTypeRank = "";
			returnTypeSuffix = "";
		}

		bool hasGetter = false;
		bool hasSetter = false;

		if (isProperty)
		{
			// Automatic properties read their getter and setter from the brace block in the
			// header. Other properties read them from the accessor lines passed in.
			if (hasInlineAccessors)
			{
				int openBraceIndex = header.IndexOf('{');
				int closeBraceIndex = BracketHelper.FindClosingBracket(header, openBraceIndex);
				DeclarationAnalyzer.HasAccessors(header.Substring(openBraceIndex, 1 + closeBraceIndex - openBraceIndex), out hasGetter, out hasSetter);
			}
			else
			{
				DeclarationAnalyzer.FindAccessors(accessors, accessorCount, out hasGetter, out hasSetter, out int _, out int _);
			}
		}

		string currentNamespace = TypeScope.Instance.CurrentNamespace;
		string convertedName = "";
		bool matchesTypeName = false;
		string pascalName, matchedTypeName;

		// Only private or isOverride properties are checked. For example, a property "shape" in
		// "Geo.Canvas" whose Pascal name "Shape" resolves to "Geo.Canvas.Shape" gets a renaming
		// token and matchesTypeName.
		if (isProperty && (noAccessModifier || isOverride))
		{
			matchedTypeName = GetTypeNameForIdentifier(name, out pascalName);

			if (StringHelper.DiffersOnlyInCase(matchedTypeName, currentNamespace + "." + name))
			{
				matchesTypeName = true;
				convertedName = Options.ConversionOptions.ApplyRenamingToken(name);
			}
		}
		else
		{
			pascalName = "";
			matchedTypeName = "";
		}

		VariableKind renameReason = VariableKind.None;

		string declaringNamespace;

		// An extension method names its receiver type as its declaring namespace, yet it is still
		// filed in Methods under the current type path.
		if (isExtension)
		{
			declaringNamespace = ownerType;
		}
		else
		{
			declaringNamespace = TypeScope.Instance.CurrentNamespace;
		}

		MemberConversionInfo newMethod = new MemberConversionInfo(memberName, ownerType, declaringNamespace, noAccessModifier, isOverride, returnType, returnTypeRank, returnTypeSuffix, isFunction, isConstructor, matchesTypeName, isProperty, hasGetter, hasSetter, isIndexer, isStatic, isQualified, qualifier, qualifierTypeArguments, parameterCount, requiredParameterCount, parameterTypes, parameters, hasParamArray, false, isVirtual, pascalName, matchedTypeName, convertedName, renameReason, isNew, isAbstract, false, isGenerated);

		if (isExtension)
		{
			newMethod.SetLocalType(receiverType, receiverSuffix, receiverRank);
		}

		// This must be computed before the new method is added; otherwise the method would always
		// find itself.
		bool hasSameSignatureMethod = !isConstructor && HasInstanceMethodNamed(name, parameterCount);

		// Shadowing is marked against the existing tables before the new method is inserted into
		// them.
		MethodShadowing.MarkHiddenAndShadowed(newMethod, Methods);

		if (!Methods.ContainsKey(currentNamespace))
		{
			Methods.Add(currentNamespace, []);
		}

		Methods[currentNamespace].Add(newMethod);

		// Private and isOverride members are left out of the by-name index, so the
		// qualified-reference pass never rewrites them.
		if (!noAccessModifier && !isOverride)
		{
			if (MethodsByName.TryGetValue(name, out System.Collections.Generic.List<MemberConversionInfo> namedMethods))
			{
				namedMethods.Add(newMethod);
			}
			else
			{
				MethodsByName.Add(name, [newMethod]);
			}
		}

		MemberIdentifier.MarkCallerMemberNameUsed(name, eventsByNamespace);

		// A field sharing the method's name gets a renaming token.
		if (HasFieldNamed(name, out VariableConversionInfo field))
		{
			field.SetRename(VariableKind.FieldSameNameAsOtherClassMember, Options.ConversionOptions.ApplyRenamingToken(field.Name, RenameKind.None));
		}

		// A method with the same name and parameter count as an earlier one is marked
		// SameSignatureMethods and gets a renaming token.
		if (hasSameSignatureMethod)
		{
			newMethod.SetExtension(VariableKind.SameSignatureMethods, Options.ConversionOptions.ApplyRenamingToken(newMethod.Signature.Name, RenameKind.None));
		}

		// Type-level modifiers are recorded only inside a type, and only for method headers and
		// automatic properties.
		if (TypeScope.Instance.CurrentNamespace.Length > 0)
		{
			if (mode == TrackingMode.MethodHeader || mode == TrackingMode.AutomaticProperty)
			{
				ProjectType typeInfo = CurrentType;

				if (typeInfo != null)
				{
					bool isPartialWithNoParameters = !isExternal && MethodDeclarationConverter.FindNewModifier(header, out int _);

					typeInfo.RecordMemberModifiers(name, isStatic, noAccessModifier, isPartialWithNoParameters, isExtension);
				}
			}
		}

		return newMethod;
	}

	public System.Collections.Generic.IReadOnlyDictionary<string, InterfaceMember> GetExternalMethods(string typeName, int typeParameterCount)
	{
		// Finds the external type by name and arity. The result is null when no such type was
		// tracked by TrackExternalType.
		InterfaceEntry externalType = TypeNameConversion.FindMethodByArity(typeName, typeParameterCount, externalTypesByName);

		if (externalType != null)
		{
			return externalType.Methods;
		}

		return null;
	}

	public System.Collections.Generic.HashSet<string> GetExternalMemberNames(string typeName, int typeParameterCount)
	{
		InterfaceEntry externalType = TypeNameConversion.FindMethodByArity(typeName, typeParameterCount, externalTypesByName);

		if (externalType != null)
		{
			return externalType.MemberNames;
		}

		return null;
	}

	/// <summary>
	/// All resolution is done by TypeNameConversion against the external types table; this method
	/// only supplies that table.
	/// </summary>
	public bool TryGetExternalMethod(string typeName, string memberName, int typeParameterCount, string argumentList, int argumentCount, System.Collections.Generic.IReadOnlyList<string> argumentTypes, string receiver, out bool isProperty, out string returnType, out bool hasParamArray, out string convertedName, out System.Collections.Generic.List<string> parameterTypes, out string key, bool searchBaseTypes)
	{
		return TypeNameConversion.TryResolveMethodCall(true, typeName, memberName, typeParameterCount, argumentList, argumentCount, argumentTypes, receiver, out isProperty, out returnType, out hasParamArray, out convertedName, out parameterTypes, out key, searchBaseTypes, externalTypesByName);
	}

	public bool TryGetExternalProperty(string typeName, string memberName, int typeParameterCount, out string returnType, bool searchBaseTypes)
	{
		return TypeNameConversion.TryFindDeclaringType(true, typeName, memberName, typeParameterCount, out returnType, searchBaseTypes, externalTypesByName);
	}

	public bool HasAddHandlerStatements(string handlerKey)
	{
		// An empty key always answers false. Otherwise the key is joined with the current type
		// path exactly as TrackAddHandlerStatement joined it.
		if (handlerKey.Length > 0)
		{
			string allNamespacesQualifiedName = TypeScope.Instance.CurrentNamespace + handlerKey;
			return addHandlerStatements.ContainsKey(allNamespacesQualifiedName);
		}

		return false;
	}

	/// <summary>
	/// When nothing is stored, a new empty list is returned rather than null, so callers can
	/// iterate without checking.
	/// </summary>
	public System.Collections.Generic.IReadOnlyList<string> GetAddHandlerStatements(string handlerKey)
	{
		if (handlerKey.Length > 0)
		{
			string allNamespacesQualifiedName = TypeScope.Instance.CurrentNamespace + handlerKey;

			if (addHandlerStatements.ContainsKey(allNamespacesQualifiedName))
			{
				return addHandlerStatements[allNamespacesQualifiedName];
			}
		}

		return new System.Collections.Generic.List<string>();
	}

	/// <summary>
	/// Removes every statement stored for the handler in the current type path. A missing key is
	/// ignored.
	/// </summary>
	public void RemoveAddHandlerStatements(string handlerKey)
	{
		if (handlerKey.Length > 0)
		{
			string allNamespacesQualifiedName = TypeScope.Instance.CurrentNamespace + handlerKey;

			if (addHandlerStatements.ContainsKey(allNamespacesQualifiedName))
			{
				addHandlerStatements.Remove(allNamespacesQualifiedName);
			}
		}
	}

	/// <summary>
	/// Builds the same namespace plus receiver key that TrackAddHandlerStatement stores. An empty
	/// receiver answers false.
	/// </summary>
	public bool HasHandlerReceiver(string receiver)
	{
		if (receiver.Length > 0)
		{
			string allNamespacesQualifiedName = TypeScope.Instance.CurrentNamespace + receiver;
			return handlerReceivers.ContainsKey(allNamespacesQualifiedName);
		}

		return false;
	}

	/// <summary>
	/// Removes only the namespace plus receiver entry; the type-local receiver key is left in
	/// place.
	/// </summary>
	public void RemoveHandlerReceiver(string receiver)
	{
		if (receiver.Length > 0)
		{
			string allNamespacesQualifiedName = TypeScope.Instance.CurrentNamespace + receiver;

			if (handlerReceivers.ContainsKey(allNamespacesQualifiedName))
			{
				handlerReceivers.Remove(allNamespacesQualifiedName);
			}
		}
	}

	public bool IsExternalMethod(string name, int parameterCount)
	{
		return DeclarationAnalyzer.HasTypeOfArity(name, parameterCount, externalTypesByName);
	}

	/// <summary>
	/// Looks up the exact namespace key first. Failing that, it uses the first key, in dictionary
	/// order, that NamesMatch accepts.
	/// </summary>
	public bool TryGetMethod(string namespaceName, string name, out string interfaceName)
	{
		interfaceName = "";

		System.Collections.Generic.List<MemberConversionInfo> methodList = null;

		if (Methods.ContainsKey(namespaceName))
		{
			methodList = Methods[namespaceName];
		}
		else
		{
			foreach (string partialVariationNamespace in Methods.Keys)
			{
				if (TypeNameHelper.NamesMatch(namespaceName, partialVariationNamespace))
				{
					methodList = Methods[partialVariationNamespace];

					break;
				}
			}
		}

		if (methodList != null)
		{
			for (int i = 0; i < methodList.Count; ++i)
			{
				// Only instance members that are not module level count. An indexer asked for as
				// get_Item matches its stored name "Me".
				if (!methodList[i].IsModuleLevel && !methodList[i].Signature.IsStatic)
				{
					if (methodList[i].Signature.Name == name || (methodList[i].Signature.Name == "Me" && name == "get_Item"))
					{
						// interfaceName stays empty unless the matching entry has FormControlsUsed
						// set.
						if (methodList[i].FormControlsUsed)
						{
							interfaceName = methodList[i].SimpleAssignExpression;
						}

						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Uses the same namespace fallback as TryGetMethod, but counts only static members that are
	/// not module level.
	/// </summary>
	public bool HasSharedMethod(string namespaceName, string name)
	{
		System.Collections.Generic.List<MemberConversionInfo> methodList = null;

		if (Methods.ContainsKey(namespaceName))
		{
			methodList = Methods[namespaceName];
		}
		else
		{
			foreach (string partialVariationNamespace in Methods.Keys)
			{
				if (TypeNameHelper.NamesMatch(namespaceName, partialVariationNamespace))
				{
					methodList = Methods[partialVariationNamespace];

					break;
				}
			}
		}

		if (methodList != null)
		{
			for (int i = 0; i < methodList.Count; ++i)
			{
				if (methodList[i].Signature.IsStatic && !methodList[i].IsModuleLevel && methodList[i].Signature.Name == name)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Always returns a new list, which may be empty. The namespace is resolved like TryGetMethod,
	/// and only entries without qualifying type names are collected.
	/// </summary>
	public System.Collections.Generic.IReadOnlyList<MemberConversionInfo> GetMethodsNamed(string name)
	{
		System.Collections.Generic.List<MemberConversionInfo> returnList = [];

		System.Collections.Generic.List<MemberConversionInfo> invocables = null;

		if (Methods.ContainsKey(TypeScope.Instance.CurrentNamespace))
		{
			invocables = Methods[TypeScope.Instance.CurrentNamespace];
		}
		else
		{
			foreach (string partialVariationNamespace in Methods.Keys)
			{
				if (TypeNameHelper.NamesMatch(TypeScope.Instance.CurrentNamespace, partialVariationNamespace))
				{
					invocables = Methods[partialVariationNamespace];

					break;
				}
			}
		}

		if (invocables != null)
		{
			for (int i = 0; i < invocables.Count; ++i)
			{
				if (invocables[i].QualifyingTypeNames.Count == 0)
				{
					if (invocables[i].Signature.Name == name || (invocables[i].Signature.Name == "Me" && name == "get_Item"))
					{
						returnList.Add(invocables[i]);
					}
				}
			}
		}

		return returnList;
	}

	/// <summary>
	/// Looks for a pair of same-named overloads with equal parameter counts and identical parameter
	/// types in order, where at least one position differs in being ref/out. For example, F(ref
	/// int) and F(int) give true, while F(ref int) and F(out int) give false.
	/// </summary>
	public bool HasOverloadsDifferingOnlyByRef(string name, int parameterCount)
	{
		string currentNamespace = TypeScope.Instance.CurrentNamespace;

		if (Methods.ContainsKey(currentNamespace))
		{
			System.Collections.Generic.List<MemberConversionInfo> invocables = Methods[currentNamespace];

			for (int i = 0; i < invocables.Count; i++)
			{
				if (invocables[i].Signature.ParameterCount == parameterCount && invocables[i].Signature.Name == name)
				{
					for (int j = 0; j < invocables.Count; j++)
					{
						if (j != i && invocables[j].Signature.ParameterCount == parameterCount && invocables[j].Signature.Name == name)
						{
							bool bAllPairwiseMatchParamTypes = true;
							bool bAnyParamModifierDifferents = false;

							// ref and out count the same, so only a difference between
							// by-reference and by-value matters. With zero parameters the loop
							// never runs and the pair cannot match.
							for (int k = 0; k < invocables[i].Signature.ParameterCount; k++)
							{
								if (invocables[i].Parameters[k].TypeName == invocables[j].Parameters[k].TypeName)
								{
									if ((invocables[i].Parameters[k].IsByRef || invocables[i].Parameters[k].IsOut) != (invocables[j].Parameters[k].IsByRef || invocables[j].Parameters[k].IsOut))
									{
										bAnyParamModifierDifferents = true;
									}
								}
								else
								{
									bAllPairwiseMatchParamTypes = false;

									break;
								}
							}

							if (bAllPairwiseMatchParamTypes && bAnyParamModifierDifferents)
							{
								return true;
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Uses the same exact-then-NamesMatch namespace fallback and returns the first event with the
	/// exact name, or null.
	/// </summary>
	public MemberIdentifier FindEvent(string namespaceName, string name)
	{
		System.Collections.Generic.List<MemberIdentifier> matchingEvents = null;

		if (eventsByNamespace.ContainsKey(namespaceName))
		{
			matchingEvents = eventsByNamespace[namespaceName];
		}
		else
		{
			foreach (string partialVariationNamespace in eventsByNamespace.Keys)
			{
				if (TypeNameHelper.NamesMatch(namespaceName, partialVariationNamespace))
				{
					matchingEvents = eventsByNamespace[partialVariationNamespace];

					break;
				}
			}
		}

		if (matchingEvents != null)
		{
			for (int i = 0; i < matchingEvents.Count; ++i)
			{
				if (matchingEvents[i].Name == name)
				{
					return matchingEvents[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Counts only events whose Sources list is empty, which leaves out events that carry sources.
	/// </summary>
	public int CountEventsNamed(string name)
	{
		int cMatchingEvents = 0;

		System.Collections.Generic.List<MemberIdentifier> matchingEvents = null;

		if (eventsByNamespace.ContainsKey(TypeScope.Instance.CurrentNamespace))
		{
			matchingEvents = eventsByNamespace[TypeScope.Instance.CurrentNamespace];
		}
		else
		{
			foreach (string partialVariationNamespace in eventsByNamespace.Keys)
			{
				if (TypeNameHelper.NamesMatch(TypeScope.Instance.CurrentNamespace, partialVariationNamespace))
				{
					matchingEvents = eventsByNamespace[partialVariationNamespace];

					break;
				}
			}
		}

		if (matchingEvents != null)
		{
			for (int i = 0; i < matchingEvents.Count; ++i)
			{
				if (matchingEvents[i].Sources.Count == 0 && matchingEvents[i].Name == name)
				{
					cMatchingEvents++;
				}
			}
		}

		return cMatchingEvents;
	}

	public void TrackAddHandlerStatement(string statement, string receiverType)
	{
		// The statement is reduced to its VB form and a handler key. Nothing is stored when the
		// key is empty or the element is to be ignored.
		EventWireupConverter.ParseWireup(statement, HandlerStatementType.AddHandlerStatement, out string sStatementParsedVb, out string sHandlerKey, out bool bIgnoreElement, out int _, out int _);

		if (sHandlerKey != null && sHandlerKey.Length > 0 && !bIgnoreElement)
		{
			string sCurrentType = TypeScope.Instance.GetTypeName();

			string sRemoteKey = TypeScope.Instance.CurrentNamespace + sHandlerKey;

			if (addHandlerStatements.ContainsKey(sRemoteKey))
			{
				addHandlerStatements[sRemoteKey].Add(sStatementParsedVb);
			}
			else
			{
				addHandlerStatements.Add(sRemoteKey, [sStatementParsedVb]);
			}

			// Only a statement containing a dot has a receiver, which is taken as the identifier
			// at its start.
			if (sStatementParsedVb.IndexOf('.') > -1)
			{
				string sReceiver = IdentifierHelper.GetIdentifierAt(sStatementParsedVb, 0);
				string sReceiverMappingKey = TypeScope.Instance.CurrentNamespace + sReceiver;

				if (!handlerReceivers.ContainsKey(sReceiverMappingKey))
				{
					handlerReceivers.Add(sReceiverMappingKey, sCurrentType);
				}

				// When the receiver's type is known, it is also stored under the current type's
				// key plus an arity key. The arity comes from the type's own type parameters, or 0
				// when it has none.
				if (receiverType.Length > 0)
				{
					string typeArgLevelIfGeneric;

					if (TypeScope.Instance.OwnTypeParameters != null)
					{
						typeArgLevelIfGeneric = TypeNameHelper.GetArityKey(receiverType, TypeScope.Instance.OwnTypeParameters.Count);
					}
					else
					{
						typeArgLevelIfGeneric = TypeNameHelper.GetArityKey(receiverType, 0);
					}

					string sReceiverTypeLocalKey = TypeScope.Instance.TypeKey + typeArgLevelIfGeneric + sReceiver;

					if (!handlerReceivers.ContainsKey(sReceiverTypeLocalKey))
					{
						handlerReceivers.Add(sReceiverTypeLocalKey, ExpressionHelper.RemoveAliasQualifier(receiverType));
					}
				}
			}
		}
	}

	public void TrackDelegate(string declaration, string delegateName)
	{
		// The arity is counted from the delegate's type parameters before ConvertArguments
		// rewrites the declaration. A delegate with none gets 0.
		string cbsRankSpecsParsedCs = DeclarationAnalyzer.GetDelegateTypeParameters(declaration);

		int returnTypeRank = cbsRankSpecsParsedCs.Length > 0 ? GenericArguments.CountTypeArguments(cbsRankSpecsParsedCs) : 0;

		TypeParameters.ConvertArguments(ref declaration);

		int iDelegateKeywordIndex = StringHelper.IndexOfWord(declaration, "delegate", 0, true);
		// The word after "delegate" is the return type, and only "void" makes the delegate
		// value-less.
		string sPostDelegateKeyword = IdentifierHelper.GetWordAfter(declaration, iDelegateKeywordIndex + "delegate".Length);

		ParseParameters(declaration, false, out int cParsedParams, out int cRequiredSignatureMatchingParams, out bool _, out System.Collections.Generic.List<string> parameterTypes, null, out System.Collections.Generic.List<VariableInfo> varParams);

		string sCurrentNamespace = TypeScope.Instance.CurrentNamespace;
		string sCurrentNamespaceDelegateKey;

		// The full name is qualified by the current type path when one is set. For example,
		// "Handler" declared in "Geo.Canvas" becomes "Geo.Canvas.Handler".
		if (sCurrentNamespace.Length > 0)
		{
			sCurrentNamespaceDelegateKey = sCurrentNamespace + "." + delegateName;
		}
		else
		{
			sCurrentNamespaceDelegateKey = delegateName;
		}

		string sVbParams = "";

		// Builds a VB parameter list such as "ByVal a As <type>, ByRef b As <type>". ref and out
		// parameters both become ByRef, and type names pass through GetFrameworkTypeName.
		if (varParams != null)
		{
			for (int i = 0; i < varParams.Count; i++)
			{
				if (i > 0)
				{
					sVbParams += ", ";
				}

				if (varParams[i].IsByRef || varParams[i].IsOut)
				{
					sVbParams += VBKeywords.ByRef;
				}
				else
				{
					sVbParams += VBKeywords.ByVal;
				}

				string tempForRefactor = TypeNameConversion.GetFrameworkTypeName(varParams[i].TypeName);

				sVbParams = sVbParams + " " + varParams[i].Name + " " + VBKeywords.As + " " + tempForRefactor + varParams[i].TypeArguments + varParams[i].TypeSuffix;
			}
		}

		DelegateEntry delegateSignatureMapping = new DelegateEntry(sCurrentNamespaceDelegateKey, sPostDelegateKeyword != "void", sVbParams, returnTypeRank, cParsedParams, cRequiredSignatureMatchingParams, varParams, parameterTypes);

		// Filed under the simple name, so GetDelegateMapping can later choose among same-named
		// delegates by full name and arity.
		if (!delegateTypeMappings.ContainsKey(delegateName))
		{
			delegateTypeMappings.Add(delegateName, []);
		}

		delegateTypeMappings[delegateName].Add(delegateSignatureMapping);
	}

	public void TrackExternalMethod(string header, string typeName, System.Collections.Generic.IReadOnlyList<string> typeParameters)
	{
		// Methods are added only to external types already created by TrackExternalType; otherwise
		// the header is ignored.
		InterfaceEntry externalType = TypeNameConversion.FindMethod(typeName, typeParameters.Count, externalTypesByName);

		if (externalType == null)
		{
			return;
		}

		TypeParameters.ConvertArguments(ref header);

		DeclarationAnalyzer.AnalyzeIndexer(header, out bool isProperty, out bool isIndexer);

		ParseParameters(header, isIndexer, out int parameterCount, out int _, out bool _, out System.Collections.Generic.List<string> parameterTypes, typeParameters, out System.Collections.Generic.List<VariableInfo> parameters);

		bool hasGetter = false;
		bool hasSetter = false;

		// A property's accessor block is cut off before the name and return type are parsed, and
		// read separately for its getter and setter.
		if (isProperty)
		{
			int openBraceIndex = header.IndexOf('{');
			string accessorText = header.Substring(openBraceIndex);
			header = header.Substring(0, openBraceIndex).TrimEnd(' ');
			DeclarationAnalyzer.HasAccessors(accessorText, out hasGetter, out hasSetter);
		}

		string name = DeclarationAnalyzer.GetMemberName(header);
		string returnTypeText = DeclarationAnalyzer.GetReturnType(header);
		string returnType;

		// A member with no return type is stored as "Void". Otherwise the type is turned into a
		// key, taking the external type's type parameters into account.
		if (returnTypeText.Length == 0)
		{
			returnType = "Void";
		}
		else
		{
			ExpressionHelper.SplitTypeName(returnTypeText, out string typeVal, out string typeRankSpecifier, out string typeSuffix);

			bool isTypeParameter = GenericArguments.IsTypeParameter(typeParameters, typeVal, typeRankSpecifier, out int typeParamCount, out int typeRank);

			returnType = DeclarationAnalyzer.GetTypeKey(typeVal, typeRankSpecifier, typeSuffix, isTypeParameter, typeParamCount, typeRank);
		}

		string key;

		// Only methods get a key, which is the type-parameter text extracted from the header;
		// properties use an empty key.
		if (isProperty)
		{
			key = "";
		}
		else
		{
			int nameIndex = DeclarationAnalyzer.FindParameterListStart(header);
			TypeParameters.Extract(ref header, ref nameIndex, null, out key);
		}

		externalType.AddMethod(name, parameterCount, parameterTypes, returnType, parameters, isProperty, hasGetter, hasSetter, key);
	}

	public void TrackExternalMemberName(string declaration, string typeName, int typeParameterCount)
	{
		InterfaceEntry externalType = TypeNameConversion.FindMethod(typeName, typeParameterCount, externalTypesByName);

		if (externalType != null)
		{
			string memberName = DeclarationAnalyzer.GetDeclaredName(declaration);
			externalType.AddMemberName(memberName);
		}
	}

	public void TrackExternalType(string declaration, string typeName, string namespaceName, int typeParameterCount, System.Collections.Generic.List<string> typeParameters)
	{
		// A new type is recorded only when no project type of that name and arity exists. A second
		// declaration (for example, another part) only merges its access modifier.
		ProjectType classInfo = FindType(namespaceName, typeParameterCount);

		if (classInfo == null)
		{
			// A "partial " word anywhere in the declaration marks the type as partial.
			bool bProbablyPartial = StringHelper.IndexOfWord(declaration, "partial ", 0, true) > -1;

			ProjectType generatedClassSymbol = new ProjectType(typeName, namespaceName, TypeOrNamespaceType.InterfaceType, bProbablyPartial, DeclarationAnalyzer.GetAccessModifier(declaration), false, typeParameters);

			Add(typeName, generatedClassSymbol);

			System.Collections.Generic.List<BaseInterface> typeArgs = [];

			// Each entry after the base-list colon becomes a BaseInterface of name, type-argument
			// text and type-argument count.
			int iOfIndex = DeclarationAnalyzer.FindBaseListColon(declaration);

			if (iOfIndex > -1)
			{
				string typeParamCloseToEnsureSameAsClassIfNotPartial;

				// For a generic type, its own type parameter text is kept, so a base that repeats
				// it exactly records no constraint text.
				if (typeParameters != null)
				{
					int lessThanIndex = declaration.IndexOf('<');
					typeParamCloseToEnsureSameAsClassIfNotPartial = BracketHelper.GetTrimmedContents(declaration, lessThanIndex);
				}
				else
				{
					typeParamCloseToEnsureSameAsClassIfNotPartial = "";
				}

				System.Collections.Generic.IReadOnlyList<string> typeArgList = StringHelper.Split(declaration.Substring(iOfIndex + 1).TrimStart(System.Array.Empty<char>()), ',', false);

				foreach (string typeArg in typeArgList)
				{
					string typeArgMost = typeArg.Trim();

					string constraintPart = "";
					string scTypeArgMost = typeArgMost;
					string typeArgLast = "";

					if (StringHelper.EndsWith(typeArgMost, '>'))
					{
						int lessThanIdx = BracketHelper.FindOpeningBracket(typeArgMost, typeArgMost.Length - 1);

						if (lessThanIdx > -1)
						{
							scTypeArgMost = typeArgMost.Substring(0, lessThanIdx).TrimEnd(System.Array.Empty<char>());

							typeArgLast = typeArgMost.Substring(lessThanIdx);

							string sTypeArgNameBeforeNestedTypeArgs = BracketHelper.GetTrimmedContents(typeArgMost, lessThanIdx);

							// For example, in "interface IBag<T> : IEnumerable<T>, IKeyed<int>",
							// IEnumerable's "T" equals the type's own parameters and is dropped,
							// while IKeyed keeps "int".
							if (typeParameters != null)
							{
								if (sTypeArgNameBeforeNestedTypeArgs != typeParamCloseToEnsureSameAsClassIfNotPartial)
								{
									constraintPart = sTypeArgNameBeforeNestedTypeArgs;
								}
							}
							else
							{
								constraintPart = sTypeArgNameBeforeNestedTypeArgs;
							}
						}
					}

					int rankSpecifier = GenericArguments.CountTypeArguments(typeArgLast);

					typeArgs.Add(new BaseInterface(scTypeArgMost, constraintPart, rankSpecifier));
				}
			}

			InterfaceEntry methodsByName = new InterfaceEntry(namespaceName, typeArgs, typeParameters != null ? typeParameters.Count : 0);

			if (!externalTypesByName.ContainsKey(typeName))
			{
				externalTypesByName.Add(typeName, []);
			}

			externalTypesByName[typeName].Add(methodsByName);

			// The type is also registered under the current namespace's using entry, with no type
			// path.
			UsingTracker.AddToUsingEntry(TypeScope.Instance.NamespaceName, typeName, "");
		}
		else
		{
			classInfo.MergeAccessModifier(DeclarationAnalyzer.GetAccessModifier(declaration));
		}
	}

	public void RenameFieldsInCurrentNamespace(ref string line, bool isDeclaration, MainPass context)
	{
		// Returns immediately when no fields are tracked. Otherwise every field of the current
		// type rewrites its qualified references in the line.
		if (FieldsByType.Count == 0)
		{
			return;
		}

		if (FieldsByType.TryGetValue(TypeScope.Instance.CurrentNamespace, out System.Collections.Generic.List<VariableConversionInfo> typeSymbols))
		{
			foreach (VariableConversionInfo typeSymbol in typeSymbols)
			{
				typeSymbol.ConvertQualifiedReferences(ref line, isDeclaration, context);
			}
		}
	}

	public void RenameFieldsInEnclosingNamespace(ref string line, bool isDeclaration, MainPass context)
	{
		if (FieldsByType.Count == 0)
		{
			return;
		}

		string namespaceQualifiedName = TypeScope.Instance.CurrentNamespace;

		// Runs only when both the namespace and the type path are dotted, which means a nested
		// type. The enclosing key is the text before the last dot; for example, "Geo.Outer.Inner"
		// gives "Geo.Outer".
		if (namespaceQualifiedName.IndexOf('.') > -1 && TypeScope.Instance.TypePath.IndexOf('.') > -1)
		{
			int iLastPeriod = namespaceQualifiedName.LastIndexOf('.');
			string sEnclosingNamespace = namespaceQualifiedName.Substring(0, iLastPeriod);

			if (FieldsByType.TryGetValue(sEnclosingNamespace, out System.Collections.Generic.List<VariableConversionInfo> typeSymbols))
			{
				foreach (VariableConversionInfo typeSymbol in typeSymbols)
				{
					typeSymbol.ConvertReferences(ref line, isDeclaration, context);
				}
			}
		}
	}

	/// <summary>
	/// Every tracked local gets the chance to rewrite its references; the order follows the Locals
	/// list.
	/// </summary>
	public void RenameLocals(ref string line, bool isDeclaration, MainPass context)
	{
		foreach (VariableConversionInfo typeSymbol in Locals)
		{
			typeSymbol.ConvertLocalReferences(ref line, isDeclaration, context);
		}
	}

	public void RenameQualifiedFieldReferences(ref string line, bool isDeclaration, MainPass context)
	{
		if (FieldsByName.Count == 0)
		{
			return;
		}

		int index = -1;

		// Visits each code '.' and looks up the identifier that follows it. The cancellation check
		// runs once per dot.
		while ((index = StringHelper.IndexOfCode(line, '.', index + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int innerStart = index + 1;

			string name = IdentifierHelper.GetIdentifierAt(line, innerStart);

			if (name.Length > 0 && FieldsByName.TryGetValue(name, out System.Collections.Generic.List<VariableConversionInfo> typeSymbols))
			{
				foreach (VariableConversionInfo typeSymbol in typeSymbols)
				{
					// Fields of the current type are skipped, since the current-namespace pass
					// handles them.
					if (typeSymbol.DeclaringTypeName != TypeScope.Instance.CurrentNamespace)
					{
						if (typeSymbol.ConvertGlobalReference(ref line, ref innerStart, isDeclaration, context))
						{
							// After a rewrite, the scan resumes from the position the conversion
							// reports, so that it does not rescan replaced text.
							index = innerStart;

							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Like the field pass, but entries flagged Signature.IsVariable (the ones the New-call pass
	/// converts) are skipped.
	/// </summary>
	public void RenameMethodReferencesInCurrentNamespace(ref string line, System.Collections.Generic.List<string> typeParameters, int scopeDepth, System.Text.StringBuilder output, bool isDeclaration, MainPass context, DirectiveState lineInfo)
	{
		if (Methods.Count == 0)
		{
			return;
		}

		if (Methods.TryGetValue(TypeScope.Instance.CurrentNamespace, out System.Collections.Generic.List<MemberConversionInfo> methodsForNamespace))
		{
			foreach (MemberConversionInfo methodForNamespace in methodsForNamespace)
			{
				if (!methodForNamespace.Signature.IsVariable)
				{
					methodForNamespace.ConvertQualifiedReferences(ref line, typeParameters, scopeDepth, output, isDeclaration, context, lineInfo);
				}
			}
		}
	}

	/// <summary>
	/// Enclosing-type members are found as in RenameFieldsInEnclosingNamespace. Here every entry,
	/// including those flagged Signature.IsVariable, is offered the line.
	/// </summary>
	public void RenameMethodReferencesInEnclosingNamespace(ref string line, System.Collections.Generic.List<string> typeParameters, int scopeDepth, System.Text.StringBuilder output, bool isDeclaration, MainPass context, DirectiveState lineInfo)
	{
		if (Methods.Count == 0)
		{
			return;
		}

		string namespaceQualifiedName = TypeScope.Instance.CurrentNamespace;

		if (namespaceQualifiedName.IndexOf('.') > -1 && TypeScope.Instance.TypePath.IndexOf('.') > -1)
		{
			int iLastPeriod = namespaceQualifiedName.LastIndexOf('.');
			string sEnclosingNamespace = namespaceQualifiedName.Substring(0, iLastPeriod);

			if (Methods.TryGetValue(sEnclosingNamespace, out System.Collections.Generic.List<MemberConversionInfo> methodsForNamespace))
			{
				foreach (MemberConversionInfo methodForNamespace in methodsForNamespace)
				{
					methodForNamespace.ConvertReferences(ref line, typeParameters, scopeDepth, output, isDeclaration, context, lineInfo);
				}
			}
		}
	}

	public void RenameStaticMethodReferences(ref string line, System.Collections.Generic.List<string> typeParameters, int scopeDepth, System.Text.StringBuilder output, bool isDeclaration, MainPass context, DirectiveState lineInfo)
	{
		if (Methods.Count == 0)
		{
			return;
		}

		string currentType = TypeScope.Instance.GetTypeName();

		// First pass: a "Me.New" call is offered to each IsVariable entry of the current type, and
		// scanning stops at the first entry that converts it.
		int indexReceiverStartsWithMe = StringHelper.IndexOfWord(line, "Me.New", 0, true);

		if (indexReceiverStartsWithMe > -1 && Methods.TryGetValue(TypeScope.Instance.CurrentNamespace, out System.Collections.Generic.List<MemberConversionInfo> methodsForNamespace))
		{
			foreach (MemberConversionInfo methodForNamespace in methodsForNamespace)
			{
				if (methodForNamespace.Signature.IsVariable && methodForNamespace.ConvertMeNewCall(ref line, indexReceiverStartsWithMe, typeParameters, scopeDepth, output, currentType, isDeclaration, context, lineInfo))
				{
					break;
				}
			}
		}

		// Second pass: when the type has a base class, a "MyBase.New(" call is offered to
		// IsVariable entries filed under the base class name.
		if (MethodsByName.Count > 0)
		{
			string sParentClassIfDefined = TypeScope.Instance.BaseClassName;

			if (sParentClassIfDefined.Length > 0)
			{
				int indexMyBaseReceiver = StringHelper.IndexOfWord(line, "MyBase.New(", 0, true);

				if (indexMyBaseReceiver > -1 && MethodsByName.TryGetValue(sParentClassIfDefined, out System.Collections.Generic.List<MemberConversionInfo> baseMethodsForNamespace))
				{
					foreach (MemberConversionInfo baseMethodForNamespace in baseMethodsForNamespace)
					{
						if (baseMethodForNamespace.Signature.IsVariable && baseMethodForNamespace.ConvertMyBaseNewCall(ref line, ref indexMyBaseReceiver, TypeScope.Instance.BaseTypeArguments, typeParameters, scopeDepth, output, currentType, isDeclaration, context, lineInfo))
						{
							break;
						}
					}
				}
			}
		}

		int nameIndex = -1;

		// Third pass: each "New <name>" is matched against IsVariable entries of every namespace.
		// Module-level entries count only in the current namespace.
		while ((nameIndex = StringHelper.IndexOfWord(line, VBKeywords.New, nameIndex + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int nameStart = nameIndex + VBKeywords.New.Length;
			string name = IdentifierHelper.GetWordAfter(line, nameStart);

			if (name.Length > 0)
			{
				string nameNoAlias = ExpressionHelper.RemoveAliasQualifier(name);

				foreach (string possibleNamespace in Methods.Keys)
				{
					// NamesMatch is evaluated at most once per namespace, and only when a name
					// matches. The nullable caches the answer for the rest of that namespace's
					// entries.
					System.Nullable<bool> insensitivelyMatchingNamespaces = null;

					bool bInnerLoopBreak = false;

					foreach (MemberConversionInfo invocable in Methods[possibleNamespace])
					{
						if (invocable.Signature.IsVariable)
						{
							if (!invocable.IsModuleLevel || possibleNamespace == TypeScope.Instance.CurrentNamespace)
							{
								if (nameNoAlias == invocable.Signature.Name)
								{
									if (insensitivelyMatchingNamespaces == null)
									{
										insensitivelyMatchingNamespaces = TypeNameHelper.NamesMatch(name, possibleNamespace);
									}

									if (insensitivelyMatchingNamespaces == true)
									{
										if (invocable.ConvertClassLevelCall(ref line, nameNoAlias, nameStart, typeParameters, scopeDepth, output, currentType, isDeclaration, context, lineInfo))
										{
											bInnerLoopBreak = true;

											break;
										}
									}
								}
							}
						}
					}

					// After a successful conversion, no other namespace is tried for this
					// occurrence; the scan moves on to the next "New".
					if (bInnerLoopBreak)
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors RenameQualifiedFieldReferences for methods in the by-name index, again skipping
	/// members of the current type.
	/// </summary>
	public void RenameQualifiedMethodReferences(ref string line, System.Collections.Generic.List<string> typeParameters, int scopeDepth, System.Text.StringBuilder output, bool isDeclaration, MainPass context, DirectiveState lineInfo)
	{
		if (MethodsByName.Count == 0)
		{
			return;
		}

		int index = -1;

		while ((index = StringHelper.IndexOfCode(line, '.', index + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			int innerStart = index + 1;

			string name = IdentifierHelper.GetIdentifierAt(line, innerStart);

			if (name.Length > 0 && MethodsByName.TryGetValue(name, out System.Collections.Generic.List<MemberConversionInfo> methodsForNamespace))
			{
				foreach (MemberConversionInfo methodForNamespace in methodsForNamespace)
				{
					if (methodForNamespace.DeclaringTypeName != TypeScope.Instance.CurrentNamespace)
					{
						if (methodForNamespace.ConvertGlobalReference(ref line, ref innerStart, typeParameters, scopeDepth, output, isDeclaration, context, lineInfo))
						{
							index = innerStart;

							break;
						}
					}
				}
			}
		}
	}

	private void ParseParameters(string header, bool isIndexer, out int parameterCount, out int requiredParameterCount, out bool hasParamArray, out System.Collections.Generic.List<string> parameterTypes, System.Collections.Generic.IReadOnlyList<string> typeParameters, out System.Collections.Generic.List<VariableInfo> parameters)
	{
		// Every output starts empty or null, so a header without a parameter list reports zero
		// parameters and null lists.
		parameterCount = 0;
		requiredParameterCount = 0;
		hasParamArray = false;
		parameterTypes = null;
		parameters = null;

		int parenIndex;

		if (isIndexer)
		{
			// For an indexer, the index points just past "Me", at its '['. The bracket contents
			// are then read like a parameter list.
			parenIndex = StringHelper.IndexOfCode(header, "Me[", 0, true) + "Me".Length;
		}
		else
		{
			parenIndex = DeclarationAnalyzer.FindParameterListStart(header);
		}

		if (parenIndex > -1)
		{
			string parameterList = BracketHelper.GetTrimmedContents(header, parenIndex);

			if (parameterList.Length > 0)
			{
				string[] paramDeclarations = StringHelper.Split(parameterList, ',', false);

				// The required count starts equal to the full count. A params array lowers it by
				// one, and the first optional parameter resets it to its own index. For example,
				// "(int a, int b = 1)" gives 2 and 1, and "(int a, params int[] b)" gives 2 and 1.
				parameterCount = paramDeclarations.Length;
				requiredParameterCount = parameterCount;

				bool optionalFound = false;

				parameters = [];

				for (int i = 0; i < paramDeclarations.Length; i++)
				{
					DeclarationAnalyzer.ParseParameter(paramDeclarations[i], out string parameterName, out string rankSpecifier, out string typeName, out string typeSuffix, out string modifiers, out bool _, out string defaultValue, out bool _, out bool _);

					bool isParamArray = modifiers == "params";

					if (isParamArray)
					{
						hasParamArray = true;
						requiredParameterCount = requiredParameterCount - 1;
					}

					bool isOptional = defaultValue.Length > 0;

					if (!optionalFound && isOptional)
					{
						requiredParameterCount = i;
						optionalFound = true;
					}

					bool isByRef = false;

					bool isOut = false;

					// ref takes precedence over out, so a parameter is never flagged both ways.
					if (StringHelper.IndexOfWord(modifiers, CSharpKeywords.Ref, 0, true) > -1)
					{
						isByRef = true;
					}
					else if (StringHelper.IndexOfWord(modifiers, CSharpKeywords.Out, 0, true) > -1)
					{
						isOut = true;
					}

					TypeReference declarationInfo = new TypeReference(typeName, rankSpecifier);

					parameters.Add(new VariableInfo(parameterName, TypeNameConversion.ConvertTypeName(typeName), ExpressionHelper.Convert_Suffix(typeSuffix), rankSpecifier, isOptional ? defaultValue : "", isByRef, isOut, declarationInfo, isParamArray));

					bool isTypeParameter = GenericArguments.IsTypeParameter(typeParameters, typeName, rankSpecifier, out int typeParamCount, out int typeRank);

					if (parameterTypes == null)
					{
						parameterTypes = [];
					}

					// The list is created at the first parameter, with one type key per parameter.
					// Each key is built with the type parameters the caller passed in.
					parameterTypes.Add(DeclarationAnalyzer.GetTypeKey(typeName, rankSpecifier, typeSuffix, isTypeParameter, typeParamCount, typeRank));
				}
			}
		}
	}

	public void TrackReferencedMethod(Concrete_Function member, string namespaceName, bool isStatic)
	{
		// Filed under the current type path, and indexed by name unless the member is global
		// level.
		MemberConversionInfo method = MemberConversionInfo.CreateFromMethod(member, namespaceName, isStatic);

		string namespaceQualifiedName = TypeScope.Instance.CurrentNamespace;

		if (!Methods.ContainsKey(namespaceQualifiedName))
		{
			Methods.Add(namespaceQualifiedName, []);
		}

		Methods[namespaceQualifiedName].Add(method);

		if (!method.IsGlobalLevel)
		{
			if (MethodsByName.TryGetValue(method.Signature.Name, out System.Collections.Generic.List<MemberConversionInfo> localMethods))
			{
				localMethods.Add(method);
			}
			else
			{
				MethodsByName.Add(method.Signature.Name, [method]);
			}
		}

		// When the member's source_proprietary_code flag is set, the current type also records it
		// as a shared method of CustomAssemblyCode origin. Its array flag is true only for a
		// value-returning member with an array suffix.
		if (member.source_proprietary_code)
		{
			ProjectType typeInfo = CurrentType;

			if (typeInfo != null)
			{
				typeInfo.AddSharedMethod(member.tokenized_identifier_name, member.parameters.ReturnsValue, member.parameters.ParameterCount, member.parameters.RequiredParameterCount, member.parameters.ReturnsValue && member._modifications_data.ArraySuffix.Length > 0, CodeOrigin.CustomAssemblyCode, false, member.parameters.IsGeneric);
			}
		}
	}

	public void TrackReferencedProperty(Concrete_Function member, string namespaceName, bool isStatic)
	{
		// Stored like a referenced method, but built with CreateFromMember and indexed under the
		// member's tokenized name.
		MemberConversionInfo method = MemberConversionInfo.CreateFromMember(member, namespaceName, isStatic);

		string namespaceQualifiedName = TypeScope.Instance.CurrentNamespace;

		if (!Methods.ContainsKey(namespaceQualifiedName))
		{
			Methods.Add(namespaceQualifiedName, new System.Collections.Generic.List<MemberConversionInfo>());
		}

		Methods[namespaceQualifiedName].Add(method);

		if (!method.IsGlobalLevel)
		{
			if (MethodsByName.TryGetValue(member.tokenized_identifier_name, out var classLevelMethods))
			{
				classLevelMethods.Add(method);
			}
			else
			{
				MethodsByName.Add(member.tokenized_identifier_name, [method]);
			}
		}

		if (member.source_proprietary_code)
		{
			ProjectType typeInfo = CurrentType;

			if (typeInfo != null)
			{
				typeInfo.AddSharedProperty(member.tokenized_identifier_name, (member._modifications_data.ArraySuffix.Length > 0), CodeOrigin.CustomAssemblyCode, false);
			}
		}
	}

	public void TrackReferencedField(Concrete_Function member, string namespaceName, bool isStatic)
	{
		// Filed under the current type path in FieldsByType.
		VariableConversionInfo symbol = VariableConversionInfo.CreateFromMember(member, namespaceName, isStatic);

		string namespaceQualifiedName = TypeScope.Instance.CurrentNamespace;

		if (FieldsByType.TryGetValue(namespaceQualifiedName, out var exemplarTypeSymbols))
		{
			exemplarTypeSymbols.Add(symbol);
		}
		else
		{
			FieldsByType.Add(namespaceQualifiedName, [symbol]);
		}

		if (!symbol.Copyright_LorriVik_g4011)
		{
			if (FieldsByName.TryGetValue(member.tokenized_identifier_name, out var localTypeSymbols))
			{
				localTypeSymbols.Add(symbol);
			}
			else
			{
				FieldsByName.Add(member.tokenized_identifier_name, [symbol]);
			}
		}

		if (member.source_proprietary_code)
		{
			ProjectType typeInfo = CurrentType;

			if (typeInfo != null)
			{
				typeInfo.AddSharedField(member.tokenized_identifier_name, (member._modifications_data.ArraySuffix.Length > 0), CodeOrigin.CustomAssemblyCode, false);
			}
		}
	}

	public void TrackReferencedEvent(EventEntry member)
	{
		// Filed under the current type path, with no duplicate check.
		MemberIdentifier symbol = MemberIdentifier.FromParameter(member);

		string namespaceQualifiedName = TypeScope.Instance.CurrentNamespace;

		if (eventsByNamespace.TryGetValue(namespaceQualifiedName, out var eventSymbols))
		{
			eventSymbols.Add(symbol);
		}
		else
		{
			eventsByNamespace.Add(namespaceQualifiedName, [symbol]);
		}
	}

	public bool IsDelegateVariable(string name)
	{
		// True only when a variable visible at the current line is found and its type is a
		// delegate.
		VariableConversionInfo symbol = FindVariable(name);

		return symbol != null && symbol.VariableType.IsDelegate;
	}

	public DelegateEntry GetDelegateMapping(string typeName, int typeParameterCount)
	{
		// The alias qualifier is removed for the dictionary key, while FindEntry is given the full
		// name and arity to choose among same-named delegates.
		string qualifiedNoAlias = ExpressionHelper.RemoveAliasQualifier(typeName);

		if (delegateTypeMappings.ContainsKey(qualifiedNoAlias))
		{
			DelegateEntry matchMapping = TypeNameHelper.FindEntry<DelegateEntry>(typeName, typeParameterCount, delegateTypeMappings[qualifiedNoAlias]);

			if (matchMapping != null)
			{
				return matchMapping;
			}
		}

		return null;
	}

	public bool IsDelegateType(string typeName, int typeParameterCount)
	{
		return IsDelegateType(typeName, typeParameterCount, out _);
	}

	/// <summary>
	/// On a match, qualifiedName is the delegate's namespace-qualified name recorded by
	/// TrackDelegate; otherwise it is empty.
	/// </summary>
	public bool IsDelegateType(string typeName, int typeParameterCount, out string qualifiedName)
	{
		DelegateEntry typeMapping = GetDelegateMapping(typeName, typeParameterCount);

		if (typeMapping != null)
		{
			qualifiedName = typeMapping.FullName;

			return true;
		}

		qualifiedName = "";

		return false;
	}

	public DelegateEntry FindDelegateMapping(string typeName, int typeParameterCount)
	{
		return GetDelegateMapping(typeName, typeParameterCount);
	}

	public bool BaseTypesDeclareOverridable(string name)
	{
		// Walks the current type and then its bases. The first same-named method with both flags
		// set answers true, one without VarsBecomeLocal answers false, and any other lets the
		// search go on.
		foreach (ProjectType currentClass in TypeAndBaseClasses(CurrentType))
		{
			if (Methods.ContainsKey(currentClass.FullName))
			{
				System.Collections.Generic.List<MemberConversionInfo> possibleShadowsMethodList = Methods[currentClass.FullName];

				if (possibleShadowsMethodList != null)
				{
					for (int i = 0; i < possibleShadowsMethodList.Count; i++)
					{
						if (possibleShadowsMethodList[i].Signature.Name == name)
						{
							if (possibleShadowsMethodList[i].HandlesMethodEventArgument && possibleShadowsMethodList[i].SkipLocalsCheck)
							{
								return true;
							}

							if (!possibleShadowsMethodList[i].VarsBecomeLocal)
							{
								return false;
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Uses the exact-then-NamesMatch namespace fallback. True when a same-named method has
	/// HandlesMethodEventArgument set and SkipLocalsCheck clear.
	/// </summary>
	public bool HasOverridableMethod(string name, string namespaceName)
	{
		System.Collections.Generic.List<MemberConversionInfo> possibleShadowsMethodList = null;

		if (Methods.ContainsKey(namespaceName))
		{
			possibleShadowsMethodList = Methods[namespaceName];
		}
		else
		{
			foreach (string partialVariationNamespace in Methods.Keys)
			{
				if (TypeNameHelper.NamesMatch(namespaceName, partialVariationNamespace))
				{
					possibleShadowsMethodList = Methods[partialVariationNamespace];

					break;
				}
			}
		}

		if (possibleShadowsMethodList != null)
		{
			for (int i = 0; i < possibleShadowsMethodList.Count; i++)
			{
				if (possibleShadowsMethodList[i].HandlesMethodEventArgument && !possibleShadowsMethodList[i].SkipLocalsCheck && possibleShadowsMethodList[i].Signature.Name == name)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The mirror of HasOverridableMethod, requiring HandlesMethodEventArgument clear and
	/// SkipLocalsCheck set.
	/// </summary>
	public bool HasOverridingMethod(string name, string namespaceName)
	{
		System.Collections.Generic.List<MemberConversionInfo> possibleOverridesMethodList = null;

		if (Methods.ContainsKey(namespaceName))
		{
			possibleOverridesMethodList = Methods[namespaceName];
		}
		else
		{
			foreach (string partialVariationNamespace in Methods.Keys)
			{
				if (TypeNameHelper.NamesMatch(namespaceName, partialVariationNamespace))
				{
					possibleOverridesMethodList = Methods[partialVariationNamespace];

					break;
				}
			}
		}

		if (possibleOverridesMethodList != null)
		{
			for (int i = 0; i < possibleOverridesMethodList.Count; i++)
			{
				if (!possibleOverridesMethodList[i].HandlesMethodEventArgument && possibleOverridesMethodList[i].SkipLocalsCheck && possibleOverridesMethodList[i].Signature.Name == name)
				{
					return true;
				}
			}
		}

		return false;
	}

	public void ConvertEventReferences(ref string line, TrackingMode mode, System.Collections.Generic.List<string> typeParameters, int scopeDepth)
	{
		// Every tracked event of every namespace is applied to the line. It is applied at class
		// level when its AlternateName is the current type path, and at global scope otherwise.
		foreach (string nsKey in eventsByNamespace.Keys)
		{
			foreach (MemberIdentifier symbol in eventsByNamespace[nsKey])
			{
				if (symbol.AlternateName == TypeScope.Instance.CurrentNamespace)
				{
					ConvertEventReference(ref line, mode, symbol, Scope.ClassLevel, typeParameters, scopeDepth);
				}
				else
				{
					ConvertEventReference(ref line, mode, symbol, Scope.Global, typeParameters, scopeDepth);
				}
			}
		}
	}

	private void ConvertEventReference(ref string line, TrackingMode mode, MemberIdentifier eventSymbol, Scope scope, System.Collections.Generic.List<string> typeParameters, int scopeDepth)
	{
		bool bEventRenamed = false;

		string sChangeTo;

		// Only used events are renamed, and only in event declarations and statements; in every
		// other case the name stays as it is.
		if (eventSymbol.IsUsed)
		{
			if (mode == TrackingMode.EventDeclaration || mode == TrackingMode.Statement)
			{
				sChangeTo = Options.ConversionOptions.ApplyRenamingToken(eventSymbol.Name, RenameKind.None);

				bEventRenamed = true;
			}
			else
			{
				sChangeTo = eventSymbol.Name;
			}
		}
		else
		{
			sChangeTo = eventSymbol.Name;
		}

		// Spacing is normalised first, so "Changed (" becomes "Changed(" and "Changed+=" becomes
		// "Changed +=", for the reference searches below.
		line = StringHelper.Replace(line, eventSymbol.Name + " (", eventSymbol.Name + "(", true, true);

		line = StringHelper.Replace(line, eventSymbol.Name + "+=", eventSymbol.Name + " +=", true, true);

		line = StringHelper.Replace(line, eventSymbol.Name + "-=", eventSymbol.Name + " -=", true, true);

		int index = -1;

		while ((index = StringHelper.IndexOfCode(line, eventSymbol.Name, index + 1, true)) > -1)
		{
			int innerEnd = index + eventSymbol.Name.Length;

			// Strips Invoke, so "Changed.Invoke(this, e)" becomes "Changed(this, e)".
			if (StringHelper.StartsWithAt(line, innerEnd, ".Invoke(", false, true))
			{
				line = line.Remove(innerEnd, ".Invoke".Length);
			}
			else if (StringHelper.StartsWithAt(line, innerEnd, "?.Invoke(", false, true))
			{
				// RaiseEvent does the null check itself
				line = line.Remove(innerEnd, "?.Invoke".Length);
			}

			if (MemberReferences.FindCallReference(line, eventSymbol.Name, index, null, out string receiver, out int _, out int _, out string _) && MemberReferences.RefersToMethod(line, eventSymbol.Name, index, scope, eventSymbol.IsByRef, eventSymbol.AlternateName, 0, null, receiver, TypeScope.Instance.GetTypeName(), eventSymbol.Scope, false, CodeOrigin.UserCode, null, false, false, false, false))
			{
				bool bPartiallyQualified = receiver.Length > 0;

				if (bEventRenamed)
				{
					line = StringHelper.ReplaceRange(line, index, eventSymbol.Name.Length, sChangeTo);
				}

				string renamedQualified;

				if (bPartiallyQualified)
				{
					renamedQualified = receiver + "." + sChangeTo;
				}
				else
				{
					renamedQualified = sChangeTo;
				}

				// A statement that is only a call of the event is turned into a raise. At global
				// scope inside an outer type, it calls a Raise<Name>Event method, created once per
				// event; at class level, it gets a RaiseEvent prefix.
				if (mode == TrackingMode.Statement)
				{
					if (StringHelper.StartsWithAt(line, 0, renamedQualified + "(", true, true))
					{
						int parenOpen = line.IndexOf('(');

						if (parenOpen > -1 && BracketHelper.FindClosingBracket(line, parenOpen) == line.Length - 1)
						{
							if (scope == Scope.Global)
							{
								if (TypeScope.Instance.OuterTypeName.Length > 0)
								{
									string sEventMethodName = "Raise" + sChangeTo + "Event";

									if (!eventSymbol.HasRaiseEventMethod)
									{
										eventSymbol.CreateRaiseEventMethod(line, parenOpen, sChangeTo, sEventMethodName);
									}

									line = StringHelper.ReplaceRange(line, index, sChangeTo.Length, sEventMethodName);
								}
							}
							else
							{
								line = StringHelper.GetIndent(line) + VBKeywords.RaiseEvent + " " + line.Trim();

								// A "Me." receiver is dropped after RaiseEvent, so "RaiseEvent
								// Me.Changed(e)" becomes "RaiseEvent Changed(e)".
								if (bPartiallyQualified)
								{
									line = StringHelper.Replace(line, VBKeywords.RaiseEvent + " " + VBKeywords.Me + ".", VBKeywords.RaiseEvent + " ", false, false);
								}
							}

							return;
						}
					}
					else if (index > 0 && StringHelper.PreviousChar(line, index - 1) == ')')
					{
						int parenCloseIndex = line.LastIndexOf(')', index - 1);

						int parenOpenIndex = BracketHelper.FindOpeningBracket(line, parenCloseIndex);

						if (parenOpenIndex > -1)
						{
							if (StringHelper.EndsWithAt(line, parenOpenIndex - 1, "Function", false, true) || StringHelper.EndsWithAt(line, parenOpenIndex - 1, "Sub", false, true))
							{
								if (scope != Scope.Global)
								{
									line = line.Insert(index, VBKeywords.RaiseEvent + " ");

									if (bPartiallyQualified)
									{
										line = StringHelper.Replace(line, VBKeywords.RaiseEvent + " " + VBKeywords.Me + ".", VBKeywords.RaiseEvent + " ", false, false);
									}
								}

								return;
							}
						}
					}
				}
			}
		}

		// Second pass: the remaining references used as fields or properties are renamed. In
		// statements they are also passed to ConvertInvocation, which can end the conversion of
		// the line.
		index = -1;

		while ((index = StringHelper.IndexOfCode(line, eventSymbol.Name, index + 1, true)) > -1)
		{
			if (App.IsCancelled)
			{
				return;
			}

			if (MemberReferences.FindReference(line, eventSymbol.Name, index, out string fullReceiver, out int _, out int _) && MemberReferences.RefersToFieldOrProperty(line, eventSymbol.Name, index, scope, eventSymbol.IsByRef, eventSymbol.AlternateName, 0, null, fullReceiver, TypeScope.Instance.GetTypeName(), false, CodeOrigin.UserCode, false))
			{
				if (bEventRenamed)
				{
					line = StringHelper.ReplaceRange(line, index, eventSymbol.Name.Length, sChangeTo);
				}

				if (mode == TrackingMode.Statement)
				{
					StatementsCS.ConvertInvocation(ref line, eventSymbol.Name, sChangeTo, fullReceiver, ref index, typeParameters, scopeDepth, out bool bInArgFiltered);

					if (bInArgFiltered)
					{
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Accepts a namespace key that equals namespaceName or ends in "." followed by it. Only events
	/// that already have a raise method return their lines.
	/// </summary>
	public bool TryGetRaiseEventInfo(string eventName, string namespaceName, out System.Collections.Generic.List<string> raiseEventInfo)
	{
		foreach (string nsKey in eventsByNamespace.Keys)
		{
			if (nsKey == namespaceName || StringHelper.EndsWith(nsKey, "." + namespaceName))
			{
				foreach (MemberIdentifier symbol in eventsByNamespace[nsKey])
				{
					if (symbol.HasRaiseEventMethod && symbol.Name == eventName)
					{
						raiseEventInfo = symbol.RaiseEventLines;

						return true;
					}
				}
			}
		}

		raiseEventInfo = null;

		return false;
	}

	public string GetTypeNameForIdentifier(string identifier, out string pascalName)
	{
		pascalName = "";

		string sPostConversionName = "";

		// Only identifiers starting with a lowercase letter are matched; otherwise both results
		// stay empty. For example, "shape" gives pascalName "Shape".
		if (char.IsLower(identifier[0]))
		{
			pascalName = char.ToUpper(identifier[0]) + identifier.Substring(1);

			// A known type wins only when its full name is longer than the bare Pascal name, which
			// means qualified. Otherwise TypeNameResolver supplies the full name.
			if (IsKnownType(pascalName, out ProjectType typeInstance) && typeInstance.FullName.Length > pascalName.Length)
			{
				sPostConversionName = typeInstance.FullName;
			}

			if (sPostConversionName.Length == 0)
			{
				sPostConversionName = TypeNameResolver.GetFullName(pascalName, 0);
			}
		}

		return sPostConversionName;
	}

	private string GetPascalTypeName(string identifier, out string pascalName)
	{
		pascalName = "";

		string sPostConversionName = "";

		// Same rules as GetTypeNameForIdentifier: a lowercase first letter is raised, and a
		// qualified known type name is preferred to the resolver's answer.
		if (char.IsLower(identifier[0]))
		{
			pascalName = char.ToUpper(identifier[0]) + identifier.Substring(1);

			if (IsKnownType(pascalName, out ProjectType typeInstance) && typeInstance.FullName.Length > pascalName.Length)
			{
				sPostConversionName = typeInstance.FullName;
			}

			if (sPostConversionName.Length == 0)
			{
				sPostConversionName = TypeNameResolver.GetFullName(pascalName, 0);
			}
		}

		return sPostConversionName;
	}

	public bool TryGetInterfacePropertyType(string name, string interfaceName, out string propertyType)
	{
		if (IdentifierHelper.IsIdentifier(name))
		{
			string sInterfaceQualifiedAndDottedConsolidated = ExpressionHelper.RemoveAliasQualifier(interfaceName);

			// The by-name index is searched first. It only holds non-private members, so private
			// properties are found in the current-type scan that follows.
			if (MethodsByName.TryGetValue(name, out System.Collections.Generic.List<MemberConversionInfo> localScopeMethods))
			{
				foreach (MemberConversionInfo method in localScopeMethods)
				{
					// The interface names are compared with their alias qualifiers removed, and
					// the type text joins the name, type arguments and array suffix.
					if (method.Signature.IsProperty && sInterfaceQualifiedAndDottedConsolidated == ExpressionHelper.RemoveAliasQualifier(method.ScopeName))
					{
						propertyType = method.ResultType.TypeName + method.ResultType.TypeArguments + method.ResultType.ArraySuffix;

						return true;
					}
				}
			}

			if (Methods.Count > 0)
			{
				string currentNamespace = TypeScope.Instance.CurrentNamespace;

				if (Methods.ContainsKey(currentNamespace))
				{
					System.Collections.Generic.IReadOnlyList<MemberConversionInfo> methodSymbols = Methods[currentNamespace];

					for (int i = 0; i < methodSymbols.Count; i++)
					{
						if (methodSymbols[i].Signature.IsProperty && sInterfaceQualifiedAndDottedConsolidated == ExpressionHelper.RemoveAliasQualifier(methodSymbols[i].ScopeName) && methodSymbols[i].Signature.Name == name)
						{
							propertyType = methodSymbols[i].ResultType.TypeName + methodSymbols[i].ResultType.TypeArguments + methodSymbols[i].ResultType.ArraySuffix;

							return true;
						}
					}
				}
			}
		}

		propertyType = "";

		return false;
	}

	public bool HasEqualityOperator(string typeName)
	{
		return typesWithEqualityOperator.Contains(typeName);
	}

	public bool ReturnsNothingOrTask(string name)
	{
		// If either flag returned by FindCalledMethod is set, the answer is false.
		MemberConversionInfo localScopeMethod = FindCalledMethod(name, true, out bool firstFlag, out bool secondFlag);

		if (firstFlag || secondFlag)
		{
			return false;
		}

		if (localScopeMethod != null)
		{
			// A method without a result type returns nothing; a result of non-generic
			// System.Threading.Tasks.Task also counts. An unknown method answers false.
			if (localScopeMethod.ResultType == null)
			{
				return true;
			}

			return localScopeMethod.ResultType.TypeName == "System.Threading.Tasks.Task" && localScopeMethod.ResultType.TypeArguments.Length == 0;
		}

		return false;
	}

	public bool IsParameterDelegateType(string name, int parameterIndex)
	{
		MemberConversionInfo localScopeMethod = FindCalledMethod(name, false, out _, out _);

		if (localScopeMethod != null)
		{
			// The index must lie inside the parameter list. The parameter's type and type-argument
			// count must then be known to TypeNameConversion.IsKnownMethod.
			if (localScopeMethod.Parameters != null && localScopeMethod.Parameters.Count > parameterIndex && TypeNameConversion.IsKnownMethod(localScopeMethod.Parameters[parameterIndex].TypeName, GenericArguments.CountTypeArguments(localScopeMethod.Parameters[parameterIndex].TypeArguments)))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Unknown delegates answer false here and in IsSubDelegate, so the two tests are never both
	/// true.
	/// </summary>
	public bool IsFunctionDelegate(string typeName, int typeParameterCount)
	{
		DelegateEntry typeMapping = GetDelegateMapping(typeName, typeParameterCount);

		return typeMapping != null && typeMapping.ReturnsValue;
	}

	public string GetDelegateParameters(string typeName, int typeParameterCount)
	{
		DelegateEntry mappedReturnValue = GetDelegateMapping(typeName, typeParameterCount);

		if (mappedReturnValue != null)
		{
			return mappedReturnValue.ParameterList;
		}

		return null;
	}

	public bool IsSubDelegate(string typeName, int typeParameterCount)
	{
		DelegateEntry typeMapping = GetDelegateMapping(typeName, typeParameterCount);

		return typeMapping != null && !typeMapping.ReturnsValue;
	}

	public System.Collections.Generic.IReadOnlyList<InterfaceWithType> GetTypeParameters(string typeName, int typeParameterCount)
	{
		// An empty name returns null without a lookup, and so does an unresolved type.
		if (typeName.Length == 0)
		{
			return null;
		}

		ProjectType matchedType = ResolveType(typeName, typeParameterCount);

		if (matchedType != null)
		{
			return matchedType.Interfaces;
		}

		return null;
	}

	private System.Collections.Generic.List<MemberConversionInfo> GetInstanceMethodsNamed(string name)
	{
		System.Collections.Generic.List<MemberConversionInfo> localMethods = [];

		if (Methods.Count > 0 && IdentifierHelper.IsIdentifier(name))
		{
			string currentNamespace = TypeScope.Instance.CurrentNamespace;

			if (Methods.TryGetValue(currentNamespace, out var possibleInvocables))
			{
				string relevantPart;

				// A leading "this." or "base." is stripped, so "this.Draw" finds "Draw". Entries
				// flagged Signature.IsVariable are never collected.
				if (StringHelper.StartsWith(name, LanguageKeywords.ThisKeyword + "."))
				{
					relevantPart = name.Substring(LanguageKeywords.ThisKeyword.Length + 1);
				}
				else if (StringHelper.StartsWith(name, LanguageKeywords.BaseKeyword + "."))
				{
					relevantPart = name.Substring(LanguageKeywords.BaseKeyword.Length + 1);
				}
				else
				{
					relevantPart = name;
				}

				for (int i = 0; i < possibleInvocables.Count; i++)
				{
					if (!possibleInvocables[i].Signature.IsVariable && possibleInvocables[i].Signature.Name == relevantPart)
					{
						localMethods.Add(possibleInvocables[i]);
					}
				}
			}
		}

		return localMethods;
	}

	public void AddRenameNote(string name, bool isProperty, bool isParameter, VariableKind reason)
	{
		switch (reason)
		{
			case VariableKind.SameNameAsType:
				// The C# verbatim '@' is removed from the shown name.
				// KeywordFieldNameInDesignerFile and None fall to the default branch and add no
				// note.
				Notes.Add(ErrorType.Note, "The " + (isParameter ? "parameter " : "variable ") + name.Replace("@", "") + " was renamed since it may cause conflicts with calls to static members of the user-defined type with this name:");

				break;

			case VariableKind.FieldSameNameAsOtherClassMember:
				Notes.Add(ErrorType.Note, "The field " + name.Replace("@", "") + " was renamed since Visual Basic does not allow fields to have the same case-insensitive name as other class members:");

				break;

			case VariableKind.SameNameAsEnclosingMethod:
				Notes.Add(ErrorType.Note, "The " + (isParameter ? "parameter " : "local variable ") + name.Replace("@", "") + " was renamed since Visual Basic will not allow " + (isParameter ? "parameters" : "local variables") + " with the same case-insensitive name as their enclosing function or property:");

				break;

			case VariableKind.SameNameOtherLocal:
				Notes.Add(ErrorType.Note, "The variable " + name.Replace("@", "") + " was renamed since Visual Basic will not allow local variables with the same case-insensitive name as parameters or other local variables:");

				break;

			case VariableKind.SameNameLocalAsMethodGenericTypeParameter:
				Notes.Add(ErrorType.Note, "The " + (isParameter ? "parameter " : "variable ") + name.Replace("@", "") + " was renamed since Visual Basic does not allow " + (isParameter ? "parameters" : "local variables") + " with the same case-insensitive name as method-level generic type parameters:");

				break;

			case VariableKind.SameNameFieldAsClassGenericTypeParameter:
				Notes.Add(ErrorType.Note, "The field " + name.Replace("@", "") + " was renamed since Visual Basic does not allow fields with the same case-insensitive name as class-level generic type parameters:");

				break;

			case VariableKind.SameSignatureMethods:

				if (isProperty)
				{
					Notes.Add(ErrorType.Note, "The property " + name.Replace("@", "") + " was renamed since Visual Basic does not allow properties with the same case-insensitive name:");
				}
				else
				{
					Notes.Add(ErrorType.Note, "The method " + name.Replace("@", "") + " was renamed since Visual Basic does not allow methods with the same case-insensitive signature:");
				}

				break;

			default:
				break;
		}
	}

	public void GetRenameReason(bool checkConflicts, string name, bool isField, string enclosingMemberName, bool inNamedMember, int scopeDepth, out VariableKind reason)
	{
		reason = VariableKind.None;

		if (checkConflicts)
		{
			string sFlip;

			// The case of the name is flipped to find a type it could clash with. A leading
			// capital lowers the whole name ("Point" becomes "point"); a leading lowercase letter
			// raises only the first letter ("point" becomes "Point").
			if (char.IsUpper(name[0]))
			{
				sFlip = name.ToLower();
			}
			else
			{
				char firstUpper = char.ToUpper(name[0]);

				sFlip = firstUpper + name.Substring(1);
			}

			ProjectType matchedType = ResolveType(sFlip, 0);

			// A same-named type with accessible shared members takes precedence over every other
			// reason.
			if (matchedType != null && matchedType.HasAccessibleSharedMembers)
			{
				reason = VariableKind.SameNameAsType;

				return;
			}

			// For fields, the checks run in order, and the first hit wins: a member of the current
			// type, then a class type parameter, then an '@' name in a file that Find.IsMyCode
			// accepts.
			if (isField)
			{
				if (HasFieldNamed(name) || HasInstanceMethodNamed(name) || HasEventNamed(name))
				{
					reason = VariableKind.FieldSameNameAsOtherClassMember;

					return;
				}

				System.Collections.Generic.IReadOnlyList<string> typeParamNames = TypeScope.Instance.TypeParameters;

				if (typeParamNames != null)
				{
					foreach (string typeParamName in typeParamNames)
					{
						if (StringHelper.DiffersOnlyInCase(name, typeParamName))
						{
							reason = VariableKind.SameNameFieldAsClassGenericTypeParameter;

							return;
						}
					}
				}

				if (StringHelper.StartsWith(name, '@') && Find.IsMyCode(TypeScope.Instance.FileName))
				{
					reason = VariableKind.KeywordFieldNameInDesignerFile;

					return;
				}
			}

			if (!isField)
			{
				bool isTopLevel = scopeDepth == 0;

				// For locals, the enclosing member name is compared ignoring case, but only inside
				// a named member. Other locals conflict only below scope depth 0, and method type
				// parameters are checked last.
				if (inNamedMember && string.Equals(name, enclosingMemberName, System.StringComparison.OrdinalIgnoreCase))
				{
					reason = VariableKind.SameNameAsEnclosingMethod;
				}
				else if (!isTopLevel && IsLocalName(name))
				{
					reason = VariableKind.SameNameOtherLocal;
				}
				else
				{
					System.Collections.Generic.IReadOnlyList<string> methodTypeParamNames = TypeScope.Instance.MethodTypeParameters;

					if (methodTypeParamNames != null)
					{
						foreach (string sTypeParam in methodTypeParamNames)
						{
							if (StringHelper.DiffersOnlyInCase(name, sTypeParam))
							{
								reason = VariableKind.SameNameLocalAsMethodGenericTypeParameter;

								break;
							}
						}
					}
				}
			}
		}
	}

	public bool HasMatchingMethod(string name, int parameterCount)
	{
		// True when an instance method of that name has NoAllowNumericTypeArgumentsOmit set and
		// the given parameter count.
		foreach (MemberConversionInfo method in GetInstanceMethodsNamed(name))
		{
			if (method.NoAllowNumericTypeArgumentsOmit && method.Signature.ParameterCount == parameterCount)
			{
				return true;
			}
		}

		return false;
	}

	// the methods and properties of the current type and of the types enclosing it, innermost first
	private System.Collections.Generic.IEnumerable<MemberConversionInfo> MembersInScope()
	{
		// Yields lazily, so TypeScope and Methods are read only as the caller enumerates. Scopes
		// with no recorded members are skipped.
		foreach (string scopeName in TypeScope.Instance.EnclosingNamespaces)
		{
			if (Methods.TryGetValue(scopeName, out var members))
			{
				foreach (MemberConversionInfo member in members)
				{
					yield return member;
				}
			}
		}
	}

	// a property of the current type or of a type enclosing it has the name (in any case, as VB sees it)
	public bool IsPropertyInScopeIgnoringCase(string name)
	{
		foreach (MemberConversionInfo member in MembersInScope())
		{
			if (member.Signature.IsProperty && StringHelper.EqualsIgnoreCase(member.Signature.Name, name))
			{
				return true;
			}
		}

		return false;
	}

	// the member header named so that is converted now, in the current type: the scan gave it a new name when VB would
	// take it for another member (same case-insensitive signature); the headers of one name are met in the order the
	// scan recorded them
	public bool TryGetMemberRename(string memberName, out string newName, out VariableKind reason)
	{
		newName = "";
		reason = VariableKind.None;

		string key = TypeScope.Instance.CurrentNamespace + "." + memberName;
		// The count rises on every call, including calls whose lookup fails, and only Reset clears
		// it. For example, with two "Run" members, the second call is paired with the second
		// "Run".
		convertedHeaderCounts.TryGetValue(key, out int seen);
		convertedHeaderCounts[key] = seen + 1;

		if (!Methods.TryGetValue(TypeScope.Instance.CurrentNamespace, out var members))
		{
			return false;
		}

		int index = 0;
		foreach (MemberConversionInfo member in members)
		{
			if (member.Signature.Name != memberName)
			{
				continue;
			}

			if (index++ == seen)
			{
				// A missing or unchanged replacement name counts as no rename. For example, a
				// second "Run" with ReplacementName "Run1" yields "Run1" and its ExtensionKind.
				if (member.ReplacementName.Length == 0 || member.ReplacementName == memberName)
				{
					return false;
				}

				newName = member.ReplacementName;
				reason = member.ExtensionKind;
				return true;
			}
		}

		return false;
	}

	// a method (not a property or constructor) of the current type has the name
	public bool IsMethodOfCurrentType(string name)
	{
		if (Methods.TryGetValue(TypeScope.Instance.CurrentNamespace, out var members))
		{
			foreach (MemberConversionInfo member in members)
			{
				if (!member.Signature.IsVariable && !member.Signature.IsProperty && member.Signature.Name == name)
				{
					return true;
				}
			}
		}

		return false;
	}

	// a field of the current type or of a type enclosing it has the name (in any case, as VB sees it)
	public bool IsFieldInScopeIgnoringCase(string name)
	{
		foreach (string scopeName in TypeScope.Instance.EnclosingNamespaces)
		{
			if (FieldsByType.TryGetValue(scopeName, out var fields))
			{
				foreach (VariableConversionInfo field in fields)
				{
					if (StringHelper.EqualsIgnoreCase(field.Name, name))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	// a method of the user's code named so (the name may carry its argument list) returns nothing: it is a Sub
	public bool IsSubMethod(string name)
	{
		int parenthesis = name.IndexOf('(');
		// The name is cut at its first '(' and trimmed, so "Save(file)" looks up "Save". Methods
		// of every namespace are searched.
		string methodName = parenthesis > -1 ? name.Substring(0, parenthesis).Trim() : name.Trim();

		foreach (System.Collections.Generic.List<MemberConversionInfo> members in Methods.Values)
		{
			foreach (MemberConversionInfo member in members)
			{
				if (!member.Signature.IsVariable && !member.Signature.IsProperty && member.Signature.Name == methodName && member.ResultType == null)
				{
					return true;
				}
			}
		}

		return false;
	}

	// a method of the current type or of a type enclosing it has the name, which may start with "this." or "base."
	public bool IsMethodInScope(string name)
	{
		string methodName = name;
		if (StringHelper.StartsWith(name, LanguageKeywords.ThisKeyword + "."))
		{
			methodName = name.Substring(LanguageKeywords.ThisKeyword.Length + 1);
		}
		else if (StringHelper.StartsWith(name, LanguageKeywords.BaseKeyword + "."))
		{
			methodName = name.Substring(LanguageKeywords.BaseKeyword.Length + 1);
		}

		foreach (MemberConversionInfo member in MembersInScope())
		{
			if (!member.Signature.IsVariable && !member.Signature.IsProperty && member.Signature.Name == methodName)
			{
				return true;
			}
		}

		return false;
	}

	// a project type of this name and type parameter count is an interface
	public bool IsInterface(string name, int typeParameterCount)
	{
		// True only for a project type of that name and arity whose kind is InterfaceType.
		return IsKnownType(name, typeParameterCount, out ProjectType type) && type.Kind == TypeOrNamespaceType.InterfaceType;
	}

	// an indexer of the current type: kept with the type's members as a member taking parameters
	public void AddIndexer(int parameterCount, int requiredParameterCount, string name, string returnType, bool isStatic)
	{
		// The member is value-returning when it has a return type, and array-valued when that type
		// ends in ']'. With no current type, nothing is recorded.
		CurrentType?.AddSharedMethod(name, returnType.Length > 0, parameterCount, requiredParameterCount, StringHelper.EndsWith(returnType, ']'), CodeOrigin.UserCode, false, isStatic);
		CurrentType?.AddIndexer(returnType);
	}

	// a type declared inside the open types (TypeScope.TypePath) is reached from other files through a using of its
	// namespace, qualified by those types
	public void AddTypeAccessibleThroughUsing(string typeName)
	{
		UsingTracker.AddToUsingEntry(TypeScope.Instance.NamespaceName, typeName, TypeScope.Instance.TypePath);
	}

	// the local, parameter or field that name means at the current line: its type name and why it was renamed
	public bool TryGetVariable(string name, out string typeName, out VariableKind renameReason)
	{
		VariableConversionInfo variable = FindVariable(name);
		typeName = variable == null ? "" : variable.VariableType.TypeName;
		renameReason = variable == null ? VariableKind.None : variable.RenameReason;
		return variable != null;
	}

	// the type of the local, parameter or field that name means at the current line: its name, type arguments and array suffix
	public bool TryGetFullTypeName(string name, out string typeName, out string typeArguments, out string arraySuffix)
	{
		VariableConversionInfo variable = FindVariable(name);
		typeName = variable == null ? "" : variable.VariableType.TypeName;
		typeArguments = variable == null ? "" : variable.VariableType.TypeArguments;
		arraySuffix = variable == null ? "" : variable.VariableType.ArraySuffix;
		return variable != null;
	}

	/// <summary>
	/// Created once when the class is initialised; every caller shares this table.
	/// </summary>
	public static UserSymbolTracker Instance { get; } = new UserSymbolTracker();
}
