/*
 * Indexes one assembly's types and members, read through Mono.Cecil, and answers lookups that
 * rewrite calls, property and field accesses, events and constructors in source text. The
 * RegisterType and RegisterTypeMembers overrides fill name-keyed dictionaries here and in the base
 * class. RegisterMethod handles both ordinary and extension methods; LoadExtensionMethods and
 * LoadSharedExtensionMethods add the extension methods afterwards. RemoveInheritedMembers then
 * prunes flagged entries and re-marks overloads. Most queries look up candidates by simple name
 * and try each in turn until one matches or converts. isSharedAssembly changes filtering
 * throughout and picks the CodeOrigin passed to matchers.
 */
using LorriVik;

/// <summary>
/// Most indexes below map a simple name to a list, because several types or members in one assembly
/// can share a simple name. Queries then narrow the list by full name, arity or a text match. Apart
/// from the interface, type-entry and overridable indexes, which use their own keys, every list
/// grows only by appending.
/// </summary>
internal sealed class ReferencedAssembly : ReferencedAssemblyBase
{
	/// <summary>
	/// Interface entries grouped by the interface's simple name. One key can hold interfaces that
	/// differ in namespace or arity. Filled by RegisterTypeMembers only when skipInterface is
	/// false.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<InterfaceEntry>> interfacesByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<InterfaceEntry>>();
	/// <summary>
	/// Full names of registered classes and interfaces per simple name. AddClassFullName appends
	/// without checking, so the same full name can appear twice.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> classFullNamesByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
	/// <summary>
	/// Every public type registered by AddTypeEntry, grouped by simple name so that IsPublicType
	/// can also filter by arity.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<TypeEntry>> typeEntriesByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<TypeEntry>>();
	/// <summary>
	/// The first TypeEntry seen for each full name; a later type with the same full name but a
	/// different arity does not replace it.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, TypeEntry> typeEntriesByFullName = new System.Collections.Generic.Dictionary<string, TypeEntry>();
	/// <summary>
	/// Visible, non-protected fields grouped by field name (keywords already prefixed with "@"),
	/// searched by TryConvertFieldReference.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>> fieldsByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>>();
	/// <summary>
	/// Non-protected properties grouped by property name, searched by TryConvertPropertyReference.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>> propertiesByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>>();
	/// <summary>
	/// Non-protected methods, extension methods included, grouped by method name. Read by _g3644,
	/// TryConvertMethodReference and IsParameterDelegateType, and pruned by RemoveInheritedMembers.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>> methodsByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>>();
	/// <summary>
	/// Full names of types that expose a property named Count; RegisterExtensionMethods reads it to
	/// skip extension methods of the same name.
	/// </summary>
	private readonly System.Collections.Generic.HashSet<string> typesWithCount = new System.Collections.Generic.HashSet<string>();
	/// <summary>
	/// Events grouped by the event's own name; an entry carries its declaring type's full name so
	/// that callers can tell same-named events apart.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<EventEntry>> eventsByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<EventEntry>>();
	/// <summary>
	/// Per full type name, the names of instance methods on unsealed classes. A HashSet absorbs
	/// overloads, so each name appears once.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>> overridableMethodsByType = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>>();
	/// <summary>
	/// Per full type name, the names of instance properties on unsealed classes; the method queries
	/// subtract these names.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>> overridablePropertiesByType = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>>();
	/// <summary>
	/// Full names of delegate classes that define op_Equality, filled by RegisterMethod.
	/// </summary>
	private readonly System.Collections.Generic.HashSet<string> typesWithEqualityOperator = new System.Collections.Generic.HashSet<string>();
	/// <summary>
	/// Property name to the getter's parameter count, kept only for indexed getters in assemblies
	/// that are neither shared nor Microsoft ones; the first registration of a name wins.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, int> indexedGetterParameterCounts = new System.Collections.Generic.Dictionary<string, int>();
	/// <summary>
	/// Property name to the setter's parameter count, the value parameter included, so a setter
	/// with one index records 2.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, int> indexedSetterParameterCounts = new System.Collections.Generic.Dictionary<string, int>();
	/// <summary>
	/// Methods per declaring TypeDefinition in registration order. Each new method is compared
	/// against this list when marking overloads, and RemoveInheritedMembers rebuilds those marks
	/// from it.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<Mono.Cecil.TypeDefinition, System.Collections.Generic.List<Concrete_Function>> membersByType = new System.Collections.Generic.Dictionary<Mono.Cecil.TypeDefinition, System.Collections.Generic.List<Concrete_Function>>();
	/// <summary>
	/// Members whose type (or return type) is System.String, a value type or a primitive, grouped
	/// by name, for IsSimpleValueMemberAccess.
	/// </summary>
	private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>> simpleValueMembersByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Concrete_Function>>();
	/// <summary>
	/// Field initializers run before the base constructor, so the index fields above are already
	/// allocated when the base constructor body runs, including any override it calls.
	/// </summary>
	public ReferencedAssembly(string path) : base(path)
	{
	}

	/// <summary>
	/// Same as the constructor above; success and message are filled by the base constructor.
	/// </summary>
	public ReferencedAssembly(string path, bool option, out bool success, ref string message) : base(path, option, out success, ref message)
	{
	}
	/// <summary>
	/// True when a class or interface with this simple name has a recorded full name that equals
	/// fullName or that TypeNameHelper.NamesMatch accepts. An unknown simple name returns false at
	/// once.
	/// </summary>
	public bool HasClassOrInterface(string fullName, string name)
	{
		System.Collections.Generic.List<string> fullNames;
		if (classFullNamesByName.TryGetValue(name, out fullNames))
		{
			foreach (string candidate in fullNames)
			{
				// The cheap exact comparison runs first; the looser NamesMatch test runs only when
				// the strings differ.
				if (fullName == candidate)
				{
					return true;
				}
				if (TypeNameHelper.NamesMatch(fullName, candidate))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Appends to the list for the simple name, creating it on first use.
	/// </summary>
	private void AddClassFullName(string fullName, string name)
	{
		System.Collections.Generic.List<string> fullNames;
		if (classFullNamesByName.TryGetValue(name, out fullNames))
		{
			fullNames.Add(fullName);
			return;
		}
		classFullNamesByName.Add(name, new System.Collections.Generic.List<string>() { fullName });
	}

	/// <summary>
	/// Creates the per-type set on first use. Adding a name that is already present does nothing,
	/// so overloads collapse to one name.
	/// </summary>
	private void AddOverridableMethod(string fullName, string memberName, int arity)
	{
		if (!overridableMethodsByType.ContainsKey(fullName))
		{
			overridableMethodsByType.Add(fullName, new System.Collections.Generic.HashSet<string>());
		}
		overridableMethodsByType[fullName].Add(memberName);
	}

	/// <summary>
	/// Property counterpart of AddOverridableMethod, filling overridablePropertiesByType.
	/// </summary>
	private void AddOverridableProperty(string fullName, string memberName, int arity)
	{
		if (!overridablePropertiesByType.ContainsKey(fullName))
		{
			overridablePropertiesByType.Add(fullName, new System.Collections.Generic.HashSet<string>());
		}
		overridablePropertiesByType[fullName].Add(memberName);
	}

	/// <summary>
	/// Looks up both sets through TypeNameHelper.FindEntry rather than an exact key, so the type
	/// name may match loosely. Method names are checked first, then property names, and a missing
	/// set counts as no match.
	/// </summary>
	public bool HasOverridableMember(string fullName, string memberName, int arity)
	{
		System.Collections.Generic.HashSet<string> methods = TypeNameHelper.FindEntry<System.Collections.Generic.HashSet<string>>(fullName, overridableMethodsByType);
		if (methods != null && methods.Contains(memberName))
		{
			return true;
		}
		System.Collections.Generic.HashSet<string> properties = TypeNameHelper.FindEntry<System.Collections.Generic.HashSet<string>>(fullName, overridablePropertiesByType);
		return properties != null && properties.Contains(memberName);
	}

	/// <summary>
	/// Returns the overridable method names that do not also appear as property names. For example,
	/// methods {Run, Item} and properties {Item} give {Run}. Returns null when the type has no
	/// method set.
	/// </summary>
	public System.Collections.Generic.HashSet<string> FindOverridableMethods(string fullName, int arity)
	{
		System.Collections.Generic.HashSet<string> methods = TypeNameHelper.FindEntry<System.Collections.Generic.HashSet<string>>(fullName, overridableMethodsByType);
		if (methods != null)
		{
			System.Collections.Generic.HashSet<string> properties = TypeNameHelper.FindEntry<System.Collections.Generic.HashSet<string>>(fullName, overridablePropertiesByType);
			if (properties != null)
			{
				// A new set is built only when there is something to subtract, so the stored
				// method set itself is never altered here.
				System.Collections.Generic.HashSet<string> result = new System.Collections.Generic.HashSet<string>();
				foreach (string method in methods)
				{
					if (!properties.Contains(method))
					{
						result.Add(method);
					}
				}
				return result;
			}
			// With no property set, the stored set itself is returned, so a caller that changes it
			// changes the index.
			return methods;
		}
		return null;
	}

	/// <summary>
	/// Same subtraction as FindOverridableMethods, but with exact dictionary keys instead of
	/// FindEntry matching.
	/// </summary>
	public System.Collections.Generic.HashSet<string> GetOverridableMethodsExact(string fullName, int arity)
	{
		System.Collections.Generic.HashSet<string> methods;
		if (overridableMethodsByType.TryGetValue(fullName, out methods))
		{
			System.Collections.Generic.HashSet<string> properties;
			if (overridablePropertiesByType.TryGetValue(fullName, out properties))
			{
				System.Collections.Generic.HashSet<string> result = new System.Collections.Generic.HashSet<string>();
				foreach (string method in methods)
				{
					if (!properties.Contains(method))
					{
						result.Add(method);
					}
				}
				return result;
			}
			return methods;
		}
		return null;
	}

	/// <summary>
	/// Takes the first event of this name whose declaring type matches fullName under NamesMatch
	/// and returns its type name followed by its type-argument text.
	/// </summary>
	public string GetEventType(string fullName, string eventName, int arity)
	{
		System.Collections.Generic.List<EventEntry> events;
		if (eventsByName.TryGetValue(eventName, out events))
		{
			foreach (EventEntry eventEntry in events)
			{
				if (TypeNameHelper.NamesMatch(fullName, eventEntry.DeclaringTypeName))
				{
					return eventEntry.TypeName + eventEntry.TypeArguments;
				}
			}
		}
		// The empty string stands for no matching event; callers test for it instead of null.
		return "";
	}

	/// <summary>
	/// Returns true when text calls one of the methods registered under name. Only entries whose
	/// _added_to_dependent_delegate_group flag is set are considered. A call counts when
	/// FindCallReference locates it and RefersToMethod accepts it against qualifier.
	/// </summary>
	public bool _g3644(string text, string qualifier, string name)
	{
		System.Collections.Generic.List<Concrete_Function> methods;
		if (methodsByName.TryGetValue(name, out methods))
		{
			// The position is found once, at the first code occurrence of name, and is reused for
			// every candidate overload.
			int position = StringHelper.IndexOfCode(text, name, 0, true);
			foreach (Concrete_Function method in methods)
			{
				string arguments;
				int start, end;
				string rest;
				if (method._added_to_dependent_delegate_group && MemberReferences.FindCallReference(text, method.tokenized_identifier_name, position, method.parameters, out arguments, out start, out end, out rest))
				{
					if (MemberReferences.RefersToMethod(text, method.tokenized_identifier_name, position, Scope.Global, method.source_proprietary_code, method.string_comparison_modifier, method.parameters_count, null, arguments, qualifier, method.parameters, false, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB, method.method_parameters, method.manual_conversion_enabled, false, false, false))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Rewrites explicit accessor calls on indexed properties into ordinary indexed syntax,
	/// changing code in place. Getter calls become plain property calls. A setter call that ends
	/// the code becomes an assignment. Stops early, leaving partial edits, when the app is
	/// cancelled.
	/// </summary>
	public void ConvertIndexedPropertyAccessorCalls(ref string code)
	{
		foreach (string property in indexedGetterParameterCounts.Keys)
		{
			int index = -1;
			// Each search starts one character past the last hit. After a removal the text shifts
			// left, but the hit just rewritten no longer reads ".get_", so it is not found again.
			while ((index = StringHelper.IndexOfCode(code, ".get_" + property, index + 1, true)) > -1)
			{
				if (App.IsCancelled)
				{
					return;
				}
				int parameterCount = indexedGetterParameterCounts[property];
				int open = StringHelper.IndexOfCode(code, '(', index);
				if (open > -1)
				{
					string arguments = BracketHelper.GetContents(code, open);
					// The rewrite happens only when the argument count matches the recorded getter
					// count. For example, with Item recorded as 2, "a.get_Item(i, j)" becomes
					// "a.Item(i, j)", while "a.get_Item(i)" stays unchanged.
					if (arguments.Length > 0 && StringHelper.Split(arguments, ',', false).Length == parameterCount)
					{
						// index points at the '.', so removing four characters from index + 1
						// deletes exactly "get_".
						code = code.Remove(index + 1, 4);
					}
				}
			}
		}
		foreach (string property in indexedSetterParameterCounts.Keys)
		{
			// Only the first ".set_" occurrence per property is examined.
			int index = StringHelper.IndexOfCode(code, ".set_" + property, 0, true);
			if (index > -1)
			{
				int open = StringHelper.IndexOfCode(code, '(', index);
				if (open > -1)
				{
					int close = BracketHelper.FindClosingBracket(code, open);
					// The setter call must close at the last character of code, that is, it must
					// be the whole tail of the statement; otherwise it is left alone.
					if (close == code.Length - 1)
					{
						int parameterCount = indexedSetterParameterCounts[property];
						string arguments = BracketHelper.GetContents(code, open, close);
						if (arguments.Length > 0)
						{
							string[] parts = StringHelper.Split(arguments, ',', false);
							// The setter's last argument is the assigned value and the rest are
							// indexes. For example, with Item recorded as 3, "a.set_Item(i, j, v)"
							// first becomes "a.set_Item(i, j) = v".
							if (parts.Length == parameterCount)
							{
								string indexes = "(";
								string value;
								for (int part = 0; part < parts.Length - 1; part++)
								{
									if (part > 0)
									{
										indexes += ", ";
									}
									indexes += parts[part].Trim();
								}
								indexes += ")";
								value = parts[parts.Length - 1].Trim();
								// The replaced range starts at open and spans the argument text
								// plus both parentheses. This edit is made before "set_" is
								// removed because removing it first would shift open by four
								// characters; the removal then yields "a.Item(i, j) = v".
								code = StringHelper.ReplaceRange(code, open, arguments.Length + 2, indexes + " = " + value);
								code = code.Remove(index + 1, 4);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the member table of the interface that TypeNameConversion.FindMethodByArity picks
	/// for this name and arity, or null when none is found.
	/// </summary>
	public System.Collections.Generic.IReadOnlyDictionary<string, InterfaceMember> GetInterfaceMembers(string name, int arity)
	{
		InterfaceEntry interfaceEntry = TypeNameConversion.FindMethodByArity(name, arity, interfacesByName);
		if (interfaceEntry != null)
		{
			return interfaceEntry.Methods;
		}
		return null;
	}

	/// <summary>
	/// Passes the query, together with interfacesByName, to
	/// TypeNameConversion.TryResolveMethodCall, which fills every out value.
	/// </summary>
	public bool TryFindInterfaceDeclaringMethod(string interfaceName, string memberName, int arity, string text, int position, System.Collections.Generic.IReadOnlyList<string> arguments, string qualifier, out bool found, out string returnType, out bool isProperty, out string returnTypeArguments, out System.Collections.Generic.List<string> parameterTypes, out string returnArraySuffix, bool option)
	{
		return TypeNameConversion.TryResolveMethodCall(false, interfaceName, memberName, arity, text, position, arguments, qualifier, out found, out returnType, out isProperty, out returnTypeArguments, out parameterTypes, out returnArraySuffix, option, interfacesByName);
	}

	/// <summary>
	/// Passes the query, together with interfacesByName, to
	/// TypeNameConversion.TryFindDeclaringType.
	/// </summary>
	public bool TryFindInterfaceDeclaringMember(string interfaceName, string memberName, int arity, out string returnType, bool option)
	{
		return TypeNameConversion.TryFindDeclaringType(false, interfaceName, memberName, arity, out returnType, option, interfacesByName);
	}

	/// <summary>
	/// Tries each method registered under name in turn and stops at the first whose
	/// _try_append_type_for_var_declaration_and_modify reports success; text and position may have
	/// been changed by then.
	/// </summary>
	public bool TryConvertMethodReference(ref string text, bool flag, string qualifier, string name, ref int position)
	{
		System.Collections.Generic.List<Concrete_Function> methods;
		if (methodsByName.TryGetValue(name, out methods))
		{
			foreach (Concrete_Function method in methods)
			{
				if (method._try_append_type_for_var_declaration_and_modify(ref text, flag, isSharedAssembly, qualifier, ref position))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same pattern as TryConvertMethodReference, over propertiesByName, calling
	/// _try_modify_shared_member_invocation on each candidate.
	/// </summary>
	public bool TryConvertPropertyReference(ref string text, bool flag, string qualifier, string name, ref int position)
	{
		System.Collections.Generic.List<Concrete_Function> properties;
		if (propertiesByName.TryGetValue(name, out properties))
		{
			foreach (Concrete_Function property in properties)
			{
				if (property._try_modify_shared_member_invocation(ref text, flag, isSharedAssembly, qualifier, ref position))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same pattern over fieldsByName, calling _try_modify_generic_invocation on each candidate.
	/// </summary>
	public bool TryConvertFieldReference(ref string text, bool flag, string qualifier, string name, ref int position)
	{
		System.Collections.Generic.List<Concrete_Function> fields;
		if (fieldsByName.TryGetValue(name, out fields))
		{
			foreach (Concrete_Function field in fields)
			{
				if (field._try_modify_generic_invocation(ref text, flag, isSharedAssembly, qualifier, ref position))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when the reference to name at position is a member of simple type (string, value type
	/// or primitive) that this assembly registered. Methods and fields or properties go through
	/// different matchers.
	/// </summary>
	public bool IsSimpleValueMemberAccess(string text, string qualifier, string name, int position)
	{
		System.Collections.Generic.List<Concrete_Function> members;
		if (simpleValueMembersByName.TryGetValue(name, out members))
		{
			foreach (Concrete_Function member in members)
			{
				// A method counts when a call to it is found and RefersToMethod accepts it; the
				// next candidate is tried otherwise.
				if (member.Kind == Function_Type.Methods)
				{
					string arguments;
					int start, end;
					string rest;
					if (!MemberReferences.FindCallReference(text, member.tokenized_identifier_name, position, member.parameters, out arguments, out start, out end, out rest))
					{
						continue;
					}
					// Unlike _g3644, no method parameter list is passed to RefersToMethod and all
					// its trailing flags are false.
					if (!MemberReferences.RefersToMethod(text, member.tokenized_identifier_name, position, Scope.Global, member.source_proprietary_code, member.string_comparison_modifier, member.parameters_count, null, arguments, qualifier, member.parameters, false, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB, null, false, false, false, false))
					{
						continue;
					}
					return true;
				}
				else
				{
					string memberArguments;
					int memberStart, memberEnd;
					if (MemberReferences.FindReference(text, member.tokenized_identifier_name, position, out memberArguments, out memberStart, out memberEnd))
					{
						// A field or property counts only if the reference ends exactly at the end
						// of text, so "x.Value" qualifies while "x.Value.Length" does not.
						if (MemberReferences.RefersToFieldOrProperty(text, member.tokenized_identifier_name, position, Scope.Global, member.source_proprietary_code, member.string_comparison_modifier, member.parameters_count, null, memberArguments, qualifier, false, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB, false) && memberEnd == text.Length)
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
	/// Asks DeclarationAnalyzer whether an interface of this simple name and arity is registered.
	/// </summary>
	public bool IsInterface(string name, int arity)
	{
		return DeclarationAnalyzer.HasTypeOfArity(name, arity, interfacesByName);
	}

	/// <summary>
	/// Full-name counterpart of IsInterface, answered by TypeNameConversion.
	/// </summary>
	public bool IsInterfaceByFullName(string name, int arity)
	{
		return TypeNameConversion.HasTypeWithFullName(name, arity, interfacesByName);
	}

	/// <summary>
	/// Classifies one type. Enums and non-primitive structs go to the base's name tables. Classes
	/// and interfaces also record their nested types and their events. Independently of that
	/// branch, any delegate type also gets a DelegateEntry built from its Invoke method.
	/// </summary>
	protected override void RegisterType(Mono.Cecil.TypeDefinition type, string name, string fullName, int arity)
	{
		if (type.IsEnum)
		{
			AddEnumName(fullName, name);
		}
		else if (type.IsValueType)
		{
			// Primitive value types are not registered here at all.
			if (!type.IsPrimitive)
			{
				AddStructName(fullName, name);
				AddTypeRecord(type, name, fullName);
			}
		}
		else if (type.IsInterface || type.IsClass)
		{
			// In the shared assembly, System.String is left out of the class tables; in every
			// other assembly no class is excluded by name.
			if (!isSharedAssembly || !(fullName == "System.String"))
			{
				AddClassFullName(fullName, name);
				AddTypeRecord(type, name, fullName);
				if (type.IsClass)
				{
					// Only classes get their extension methods handed to ExtensionMethodRegistry
					// and their nested types recorded; interfaces skip both.
					ExtensionMethodRegistry.AddExtensionMethods(this, type, isSharedAssembly);
					Mono.Collections.Generic.Collection<Mono.Cecil.TypeDefinition> nestedTypes = type.NestedTypes;
					if (nestedTypes != null)
					{
						ReferencedType container;
						// Generic types look up their record under the given arity, while a
						// non-generic type is looked up under arity 0 whatever arity was passed.
						if (type.IsGenericInstance)
						{
							container = GetTypeRecord(fullName, arity);
						}
						else if (type.HasGenericParameters)
						{
							container = GetTypeRecord(fullName, arity);
						}
						else
						{
							container = GetTypeRecord(fullName, 0);
						}
						foreach (Mono.Cecil.TypeDefinition nestedType in nestedTypes)
						{
							container.AddNestedType(nestedType.Name);
						}
					}
				}
				// Each event is recorded under both its declaring type and its own name. The
				// delegate's Invoke method supplies the return flag and the parameter counts.
				System.Collections.Generic.List<Mono.Cecil.EventDefinition> events = CecilHelper.GetAllEvents(type);
				if (events != null && events.Count > 0)
				{
					foreach (Mono.Cecil.EventDefinition eventDefinition in events)
					{
						string eventTypeName, eventTypeArguments, eventArraySuffix;
						CecilHelper.SplitTypeName(eventDefinition.EventType, out eventTypeName, out eventTypeArguments, out eventArraySuffix);
						bool eventHasReturn = false;
						int eventParameterCount = 0;
						int eventRequiredCount = 0;
						// Any exception while resolving or recording one event abandons only that
						// event, and the loop goes on with the next one.
						try
						{
							Mono.Cecil.TypeDefinition delegateType = CecilHelper.ResolveType(eventDefinition.EventType);
							// An event whose type cannot be resolved is not recorded at all.
							if (delegateType != null)
							{
								// If this delegate check fails, the event is still recorded, but
								// with no return value and zero parameters.
								if (CecilHelper.DelegateType(delegateType, name))
								{
									Mono.Cecil.MethodDefinition eventInvoke = null;
									foreach (Mono.Cecil.MethodDefinition delegateMethod in delegateType.Methods)
									{
										if (delegateMethod.Name == "Invoke")
										{
											eventInvoke = delegateMethod;
											break;
										}
									}
									if (eventInvoke != null)
									{
										Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> eventParameters = eventInvoke.Parameters;
										// A null parameter collection counts as zero parameters.
										// Required parameters are those not marked optional.
										eventParameterCount = eventParameters != null ? eventParameters.Count : 0;
										if (eventParameters != null)
										{
											foreach (Mono.Cecil.ParameterDefinition eventParameter in eventParameters)
											{
												if (!eventParameter.IsOptional)
												{
													eventRequiredCount++;
												}
											}
										}
										// The return type is compared by its simple name, so any
										// return type named Void counts as no return.
										eventHasReturn = eventInvoke.ReturnType.Name != "Void";
									}
								}
								// The signature carries the event name, the return flag, and the
								// total and required parameter counts found above.
								MemberSignature signature = new MemberSignature(eventDefinition.Name, eventHasReturn, false, false, eventParameterCount, eventRequiredCount, false, false, false);
								EventEntry eventEntry = new EventEntry(eventDefinition.Name, fullName, eventTypeName, eventTypeArguments, signature);
								// The base receives the event under the declaring type's simple
								// name; eventsByName, used by GetEventType and
								// TryConvertEventReference, is keyed by the event name.
								AddEvent(name, eventEntry);
								System.Collections.Generic.List<EventEntry> eventEntries;
								if (eventsByName.TryGetValue(eventDefinition.Name, out eventEntries))
								{
									eventEntries.Add(eventEntry);
								}
								else
								{
									eventsByName.Add(eventDefinition.Name, new System.Collections.Generic.List<EventEntry>() { eventEntry });
								}
							}
						}
						catch
						{
						}
					}
				}
			}
		}
		// This check runs for every type, so a delegate that was also registered as a class above
		// gets both records.
		if (CecilHelper.DelegateType(type, name))
		{
			string parameterList = "";
			bool hasReturn = false;
			int parameterCount = 0;
			int requiredCount = 0;
			System.Collections.Generic.List<VariableInfo> parameterEntries = new System.Collections.Generic.List<VariableInfo>();
			System.Collections.Generic.List<string> parameterTypes = null;
			Mono.Cecil.MethodDefinition invoke = null;
			// The delegate's signature comes from its first method named Invoke; without one, the
			// entry has no parameters and no return.
			foreach (Mono.Cecil.MethodDefinition method in type.Methods)
			{
				if (method.Name == "Invoke")
				{
					invoke = method;
					break;
				}
			}
			if (invoke != null)
			{
				Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> parameters = invoke.Parameters;
				parameterCount = parameters != null ? parameters.Count : 0;
				if (parameters != null)
				{
					// Parameter type keys are built before the loop and are independent of the
					// display text assembled below.
					parameterTypes = GetParameterTypeNames(parameters, false, null, null);
					bool hasPrevious = false;
					foreach (Mono.Cecil.ParameterDefinition parameter in parameters)
					{
						if (!parameter.IsOptional)
						{
							requiredCount++;
						}
						string parameterTypeName, typeArguments, arraySuffix;
						CecilHelper.SplitTypeName(parameter.ParameterType, out parameterTypeName, out typeArguments, out arraySuffix);
						int genericIndex = CecilHelper.GetInvokeTypeParameterIndex(parameter.ParameterType, invoke);
						parameterEntries.Add(new VariableInfo(parameter.Name, TypeNameConversion.ConvertTypeName(parameterTypeName), arraySuffix, typeArguments, "", false, false, new TypeReference(-1, genericIndex), false));
						// Each parameter becomes a VB declaration "ByVal name As Type", with
						// generic arguments and array suffix converted to VB form. Declarations
						// are joined with ", ", so two parameters give "ByVal a As X, ByVal b As
						// Y".
						string declaration = "ByVal " + parameter.Name + " As " + parameterTypeName + GenericArguments.ConvertToVB(typeArguments) + ExpressionHelper.Convert_Suffix(arraySuffix);
						if (hasPrevious)
						{
							parameterList = parameterList + ", " + declaration;
						}
						else
						{
							parameterList += declaration;
							hasPrevious = true;
						}
					}
				}
				hasReturn = invoke.ReturnType.Name != "Void";
			}
			// The entry stores the joined parameter text, which GetDelegateParameterList returns
			// later, and the return flag that IsSubDelegate reads.
			AddDelegate(name, new DelegateEntry(fullName, hasReturn, parameterList, arity, parameterCount, requiredCount, parameterEntries, parameterTypes));
		}
	}

	/// <summary>
	/// Registers a type's members: a public type entry, methods, constructors with parameters,
	/// properties, fields, and, for interfaces, a full InterfaceEntry. Protected members reach the
	/// base tables but not this class's name lookups.
	/// </summary>
	protected override void RegisterTypeMembers(Mono.Cecil.TypeDefinition type, ReferencedType container, string name, string fullName, Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> typeGenericParameters, int arity, bool skipInterface)
	{
		// The only exception is the generic System.Collections.Generic.IEnumerable`1 in the shared
		// assembly, which gets no type entry; every other public type gets one.
		if (!isSharedAssembly || !type.HasGenericParameters || !(type.FullName == "System.Collections.Generic.IEnumerable`1"))
		{
			if (CecilHelper.IsPublicType(type))
			{
				AddTypeEntry(fullName, name, arity);
			}
		}
		if (!type.IsEnum)
		{
			// Enums contribute no methods; all other kinds, interfaces included, pass every method
			// through RegisterMethod, whose filters decide what is kept.
			System.Collections.Generic.List<Mono.Cecil.MethodDefinition> methods = CecilHelper.GetAllMethods(type);
			for (int index = 0; index < methods.Count; index++)
			{
				RegisterMethod(type, false, methods[index], fullName, name, arity, container, typeGenericParameters, false);
			}
		}
		// Constructors are read from type.Methods, the type's own method list. Each constructor is
		// wrapped in its own try so that one failure skips just that constructor.
		if (!type.IsInterface && !type.IsEnum)
		{
			try
			{
				System.Collections.Generic.List<Concrete_Function> constructors = new System.Collections.Generic.List<Concrete_Function>();
				System.Collections.Generic.List<Mono.Cecil.MethodDefinition> allMethods = new System.Collections.Generic.List<Mono.Cecil.MethodDefinition>(System.Linq.Enumerable.Select<Mono.Cecil.MethodDefinition, Mono.Cecil.MethodDefinition>(System.Linq.Enumerable.Cast<Mono.Cecil.MethodDefinition>(type.Methods), (Mono.Cecil.MethodDefinition method) => { return method; } ));
				for (int index = 0; index < allMethods.Count; index++)
				{
					try
					{
						if (!allMethods[index].IsConstructor)
						{
							continue;
						}
						// Only public, protected and protected-internal constructors are kept.
						if (!allMethods[index].IsPublic && !allMethods[index].IsFamily && !allMethods[index].IsFamilyOrAssembly)
						{
							continue;
						}
						Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> parameters = allMethods[index].Parameters;
						// Parameterless constructors are skipped, so
						// constructorsWithParametersByTypeName only ever holds constructors that
						// take arguments.
						if (parameters.Count == 0)
						{
							continue;
						}
						System.Collections.Generic.IReadOnlyList<VariableInfo> parameterEntries;
						int requiredCount;
						bool hasParamArray;
						parameterEntries = CecilHelper.GetParameterEntries(parameters, typeGenericParameters, null, out requiredCount, out hasParamArray);
						Concrete_Function constructor = new Concrete_Function(Function_Type.Methods, name, name, false, allMethods[index].IsStatic, type, name, fullName, arity, false, false, "", "", parameterEntries, requiredCount, null, false, isSharedAssembly, GetParameterTypeNames(parameters, false, typeGenericParameters, null), false, false, false, false);
						// Overloads are marked against the constructors of this type collected so
						// far. The shared name list, by contrast, can also hold constructors of
						// other types with the same simple name.
						constructor.MarkOverloads(constructors);
						constructors.Add(constructor);
						System.Collections.Generic.List<Concrete_Function> constructorEntries;
						if (constructorsWithParametersByTypeName.TryGetValue(name, out constructorEntries))
						{
							constructorEntries.Add(constructor);
						}
						else
						{
							constructorsWithParametersByTypeName.Add(name, new System.Collections.Generic.List<Concrete_Function>() { constructor });
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
		}
		if (!type.IsEnum)
		{
			System.Collections.Generic.List<string> excludedNames = CecilHelper.GetDefaultMemberNames(type);
			foreach (Mono.Cecil.PropertyDefinition property in CecilHelper.GetAllProperties(type))
			{
				// A property is skipped only when it is a default member that also takes
				// parameters (an indexer). A parameterless property with a default-member name is
				// still registered.
				if (!excludedNames.Contains(property.Name) || !property.HasParameters)
				{
					// Compiler-generated names are filtered out in every assembly except the
					// shared one.
					if (isSharedAssembly || !ReferencedAssemblyBase.IsCompilerGeneratedName(property.Name))
					{
						Mono.Cecil.MethodDefinition accessor;
						bool hasGetter, hasSetter;
						accessor = CecilHelper.GetAccessor(property, out hasGetter, out hasSetter);
						if (accessor != null)
						{
							if (accessor.IsPublic || accessor.IsFamily || accessor.IsFamilyOrAssembly)
							{
								string propertyName;
								// A name that is a keyword in either language is stored with an
								// "@" prefix, so lookups must use the escaped form.
								if (LanguageKeywords.IsTargetKeyword(property.Name) || LanguageKeywords.IsSourceKeyword(property.Name))
								{
									propertyName = "@" + property.Name;
								}
								else
								{
									propertyName = property.Name;
								}
								// Flags the type so that RegisterExtensionMethods skips a Count
								// extension method on it.
								if (propertyName == "Count")
								{
									typesWithCount.Add(fullName);
								}
								bool isStatic = false;
								bool isProtected = false;
								bool getterUsed = false;
								bool isAbstract = false;
								bool isInherited = false;
								string propertyTypeName, typeArguments, arraySuffix;
								TypeReference genericInfo;
								Concrete_Function entry;
								System.Collections.Generic.List<Concrete_Function> entries;
								// The accessor's visibility, static, abstract and inherited flags
								// stand in for the property's own flags.
								if (hasGetter)
								{
									Mono.Cecil.MethodDefinition getter = property.GetMethod;
									if (getter != null)
									{
										if (getter.IsPublic || getter.IsFamily || getter.IsFamilyOrAssembly)
										{
											isProtected = getter.IsFamily;
											isStatic = getter.IsStatic;
											isAbstract = getter.IsAbstract;
											isInherited = getter.DeclaringType != type;
											getterUsed = true;
											// Indexed getter counts are kept only for assemblies
											// that are neither shared nor Microsoft ones. A getter
											// such as Item(row, col) records 2, and the first type
											// to register a property name wins.
											if (!isSharedAssembly && !isMicrosoftAssembly)
											{
												Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> getterParameters = getter.Parameters;
												if (getterParameters != null && getterParameters.Count > 0 && !indexedGetterParameterCounts.ContainsKey(propertyName))
												{
													indexedGetterParameterCounts.Add(propertyName, getterParameters.Count);
												}
											}
										}
									}
								}
								if (hasSetter)
								{
									// In the shared assembly the setter is looked at only when no
									// getter was used, so the getter's flags stand. Elsewhere a
									// visible setter overwrites the flags the getter set.
									if (!getterUsed || !isSharedAssembly)
									{
										Mono.Cecil.MethodDefinition setter = property.SetMethod;
										if (setter != null)
										{
											if (setter.IsPublic || setter.IsFamily || setter.IsFamilyOrAssembly)
											{
												isProtected = setter.IsFamily;
												isStatic = setter.IsStatic;
												isAbstract = setter.IsAbstract;
												isInherited = setter.DeclaringType != type;
												if (!isSharedAssembly && !isMicrosoftAssembly)
												{
													Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> setterParameters = setter.Parameters;
													// The setter's count includes the value parameter,
													// so more than one parameter means indexed;
													// Item(row, col) records 3.
													if (setterParameters != null && setterParameters.Count > 1 && !indexedSetterParameterCounts.ContainsKey(propertyName))
													{
														indexedSetterParameterCounts.Add(propertyName, setterParameters.Count);
													}
												}
											}
										}
									}
								}
								// Only instance properties of unsealed classes count as
								// overridable.
								if (type.IsClass && !type.IsSealed && !isStatic)
								{
									AddOverridableProperty(fullName, propertyName, arity);
								}
								CecilHelper.SplitTypeName(property.PropertyType, out propertyTypeName, out typeArguments, out arraySuffix);
								// Holds the property type's index among the declaring type's
								// generic parameters, with -1 when it is not one of them.
								genericInfo = new TypeReference(CecilHelper.GetTypeParameterIndex(property.PropertyType, type), -1);
								entry = new Concrete_Function(Function_Type.Properties, propertyName, propertyTypeName, isProtected, isStatic, type, name, fullName, arity, hasGetter, hasSetter, typeArguments, arraySuffix, null, 0, genericInfo, false, isSharedAssembly, null, isInherited, isAbstract, false, false);
								AddProperty(name, entry, isAbstract);
								// Protected properties stay in the base's property table but are
								// kept out of the value-member, simple-value and name indexes.
								if (!isProtected)
								{
									AddValueMember(entry);
									if (isStatic)
									{
										container.AddProperty(propertyName, arraySuffix, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB);
									}
									// The String check compares the type's full name text; value
									// types and primitives are recognised by Cecil flags.
									if (property.PropertyType.ToString() == "System.String" || property.PropertyType.IsValueType || property.PropertyType.IsPrimitive)
									{
										System.Collections.Generic.List<Concrete_Function> simpleEntries;
										if (simpleValueMembersByName.TryGetValue(propertyName, out simpleEntries))
										{
											simpleEntries.Add(entry);
										}
										else
										{
											simpleValueMembersByName.Add(propertyName, new System.Collections.Generic.List<Concrete_Function>() { entry });
										}
									}
									if (propertiesByName.TryGetValue(propertyName, out entries))
									{
										entries.Add(entry);
									}
									else
									{
										propertiesByName.Add(propertyName, new System.Collections.Generic.List<Concrete_Function>() { entry });
									}
								}
							}
						}
					}
				}
			}
		}
		// Interfaces contribute no fields. Enum values are public static fields, so they pass
		// through here as fields.
		if (!type.IsInterface)
		{
			foreach (Mono.Cecil.FieldDefinition field in CecilHelper.GetAllFields(type))
			{
				// Special-name fields, such as an enum's value__ backing field, are skipped.
				if (!field.IsSpecialName)
				{
					if (field.IsPublic || field.IsFamily || field.IsFamilyOrAssembly)
					{
						if (isSharedAssembly || !ReferencedAssemblyBase.IsCompilerGeneratedName(field.Name))
						{
							string fieldName;
							if (LanguageKeywords.IsTargetKeyword(field.Name) || LanguageKeywords.IsSourceKeyword(field.Name))
							{
								fieldName = "@" + field.Name;
							}
							else
							{
								fieldName = field.Name;
							}
							string fieldTypeName, typeArguments, arraySuffix;
							CecilHelper.SplitTypeName(field.FieldType, out fieldTypeName, out typeArguments, out arraySuffix);
							bool isProtected = field.IsFamily;
							TypeReference genericInfo = new TypeReference(CecilHelper.GetTypeParameterIndex(field.FieldType, type), -1);
							Concrete_Function entry = new Concrete_Function(Function_Type.Fields, fieldName, fieldTypeName, isProtected, field.IsStatic, type, name, fullName, arity, false, false, typeArguments, arraySuffix, null, 0, genericInfo, false, isSharedAssembly, null, false, false, false, false);
							AddField(name, entry);
							if (!isProtected)
							{
								AddValueMember(entry);
								// The container receives the field only when the entry's
								// source_proprietary_code flag is set.
								if (entry.source_proprietary_code)
								{
									container.AddField(fieldName, arraySuffix, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB);
								}
								System.Collections.Generic.List<Concrete_Function> entries;
								if (field.FieldType.ToString() == "System.String" || field.FieldType.IsValueType || field.FieldType.IsPrimitive)
								{
									System.Collections.Generic.List<Concrete_Function> simpleEntries;
									if (simpleValueMembersByName.TryGetValue(fieldName, out simpleEntries))
									{
										simpleEntries.Add(entry);
									}
									else
									{
										simpleValueMembersByName.Add(fieldName, new System.Collections.Generic.List<Concrete_Function>() { entry });
									}
								}
								if (fieldsByName.TryGetValue(fieldName, out entries))
								{
									entries.Add(entry);
								}
								else
								{
									fieldsByName.Add(fieldName, new System.Collections.Generic.List<Concrete_Function>() { entry });
								}
							}
						}
					}
				}
			}
		}
		// Interfaces are additionally described as an InterfaceEntry: base interfaces, event
		// names, methods and properties. The entry is appended to interfacesByName under the
		// simple name.
		if (type.IsInterface && !skipInterface)
		{
			System.Collections.Generic.List<BaseInterface> baseInterfaces = new System.Collections.Generic.List<BaseInterface>();
			foreach (Mono.Cecil.InterfaceImplementation implementation in CecilHelper.GetInterfaceImplementations(type))
			{
				string typeArgumentList, interfaceTypeName, typeArguments, arraySuffix;
				CecilHelper.SplitTypeName(implementation.InterfaceType, out interfaceTypeName, out typeArguments, out arraySuffix);
				// The type-argument list text is kept for each base interface, with an empty
				// string for a non-generic base.
				if (typeArguments.Length > 0)
				{
					typeArgumentList = GenericArguments.GetListContents(typeArguments);
				}
				else
				{
					typeArgumentList = "";
				}
				string baseName;
				// A base name loses its arity marker only when the interface reference has generic
				// parameters. The type-argument count is stored separately and is 0 when there are
				// none.
				if (implementation.InterfaceType.HasGenericParameters)
				{
					baseName = CecilHelper.StripArityMarker(interfaceTypeName);
				}
				else
				{
					baseName = interfaceTypeName;
				}
				int typeArgumentCount = typeArguments.Length > 0 ? GenericArguments.CountTypeArguments(typeArguments) : 0;
				baseInterfaces.Add(new BaseInterface(baseName, typeArgumentList, typeArgumentCount));
			}
			InterfaceEntry interfaceEntry = new InterfaceEntry(fullName, baseInterfaces, arity);
			foreach (Mono.Cecil.EventDefinition eventDefinition in type.Events)
			{
				// An event with no add method is also listed; otherwise the add method must be
				// public, protected or protected-internal.
				if (eventDefinition.AddMethod == null || eventDefinition.AddMethod.IsPublic || eventDefinition.AddMethod.IsFamily || eventDefinition.AddMethod.IsFamilyOrAssembly)
				{
					interfaceEntry.AddMemberName(eventDefinition.Name);
				}
			}
			foreach (Mono.Cecil.MethodDefinition method in type.Methods)
			{
				if (method.IsPublic || method.IsFamily || method.IsFamilyOrAssembly)
				{
					// Accessors and other special-name methods are skipped, except get_Item, which
					// is kept so that the indexer appears as a member.
					if (!method.IsSpecialName || !(method.Name != "get_Item"))
					{
						string methodName;
						if (LanguageKeywords.IsTargetKeyword(method.Name) || LanguageKeywords.IsSourceKeyword(method.Name))
						{
							methodName = "@" + method.Name;
						}
						else
						{
							methodName = method.Name;
						}
						int parameterCount;
						System.Collections.Generic.List<string> parameterTypes = null;
						Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> parameters = method.Parameters;
						System.Collections.Generic.List<VariableInfo> parameterEntries = new System.Collections.Generic.List<VariableInfo>();
						string returnTypeName;
						if (parameters == null)
						{
							parameterCount = 0;
						}
						else
						{
							Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> methodGenericParameters = method.GenericParameters;
							parameterTypes = GetParameterTypeNames(parameters, false, typeGenericParameters, methodGenericParameters);
							parameterCount = parameters.Count;
							for (int index = 0; index < parameters.Count; index++)
							{
								string parameterTypeName, parameterTypeArguments, parameterArraySuffix;
								CecilHelper.SplitTypeName(parameters[index].ParameterType, out parameterTypeName, out parameterTypeArguments, out parameterArraySuffix);
								string typeArgumentText = GenericArguments.ConvertToVB(parameterTypeArguments);
								string arraySuffixText = ExpressionHelper.Convert_Suffix(parameterArraySuffix);
								int first, second, third, fourth;
								CecilHelper.UsesTypeParameter(parameters[index], parameterTypeName, parameterTypeArguments, parameterArraySuffix, methodGenericParameters, typeGenericParameters, out first, out second, out third, out fourth);
								TypeReference genericInfo = new TypeReference(first, second, third, fourth);
								bool isParamArray = CecilHelper.IsParamArray(parameters[index]);
								bool isByRef, isOut;
								CecilHelper.GetPassingMode(parameters[index], out isByRef, out isOut);
								VariableInfo parameterEntry = new VariableInfo(parameters[index].Name, TypeNameConversion.ConvertTypeName(parameterTypeName), arraySuffixText, typeArgumentText, parameters[index].IsOptional ? CecilHelper.GetDefaultValueCode(parameters[index]) : "", isByRef, isOut, genericInfo, isParamArray);
								parameterEntries.Add(parameterEntry);
							}
						}
						// A return type that is one of the interface's own type parameters is
						// stored by position, so for IFoo<T> a method returning T is stored with
						// "T0".
						if (method.ReturnType.IsGenericParameter)
						{
							int genericIndex = CecilHelper.GetTypeParameterIndex(method.ReturnType, type);
							if (genericIndex > -1)
							{
								returnTypeName = "T" + genericIndex.ToString();
							}
							else
							{
								// Generic parameters that belong to the method rather than the
								// type give -1 and keep their own name.
								returnTypeName = method.ReturnType.Name;
							}
						}
						else
						{
							returnTypeName = method.ReturnType.Name;
							int tick = returnTypeName.IndexOf('`');
							// A generic name keeps only its tick, so "List`1" becomes "List`". A
							// name that already ends in the tick is left as it is.
							if (tick > -1 && tick != returnTypeName.Length - 1)
							{
								returnTypeName = returnTypeName.Substring(0, tick).Trim() + "`";
							}
						}
						interfaceEntry.AddMethod(methodName, parameterCount, parameterTypes, returnTypeName, parameterEntries, false, false, false, "");
					}
				}
			}
			// Properties are added through AddMethod with the property flag, no parameters and no
			// parameter types; the accessor flags record what can be read or written.
			foreach (Mono.Cecil.PropertyDefinition property in type.Properties)
			{
				Mono.Cecil.MethodDefinition accessor;
				bool hasGetter, hasSetter;
				accessor = CecilHelper.GetAccessor(property, out hasGetter, out hasSetter);
				if (accessor != null)
				{
					if (accessor.IsPublic || accessor.IsFamily || accessor.IsFamilyOrAssembly)
					{
						string propertyName;
						if (LanguageKeywords.IsTargetKeyword(property.Name) || LanguageKeywords.IsSourceKeyword(property.Name))
						{
							propertyName = "@" + property.Name;
						}
						else
						{
							propertyName = property.Name;
						}
						string propertyTypeName;
						if (property.PropertyType.IsGenericParameter)
						{
							int genericIndex = CecilHelper.GetTypeParameterIndex(property.PropertyType, type);
							if (genericIndex > -1)
							{
								// Same positional naming as for method return types: the type's
								// first type parameter becomes "T0".
								propertyTypeName = "T" + genericIndex.ToString();
							}
							else
							{
								propertyTypeName = property.PropertyType.Name;
							}
						}
						else
						{
							propertyTypeName = property.PropertyType.Name;
							int tick = propertyTypeName.IndexOf('`');
							if (tick > -1 && tick != propertyTypeName.Length - 1)
							{
								propertyTypeName = propertyTypeName.Substring(0, tick).Trim() + "`";
							}
						}
						interfaceEntry.AddMethod(propertyName, 0, null, propertyTypeName, null, true, hasGetter, hasSetter, "");
					}
				}
			}
			// Interfaces with the same simple name accumulate in one list; FindMethodByArity and
			// the other helpers choose among them later.
			if (!interfacesByName.ContainsKey(name))
			{
				interfacesByName.Add(name, new System.Collections.Generic.List<InterfaceEntry>());
			}
			interfacesByName[name].Add(interfaceEntry);
		}
	}

	/// <summary>
	/// Filters one method and, if kept, records it in the overload list of its type, the base
	/// method table, the name indexes and the container. Extension methods arrive with isExtension
	/// set and a null container, and their receiver parameter is removed.
	/// </summary>
	private void RegisterMethod(Mono.Cecil.TypeDefinition type, bool isExtension, Mono.Cecil.MethodDefinition method, string fullName, string name, int arity, ReferencedType container, Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> typeGenericParameters, bool option)
	{
		if (!method.IsPublic && !method.IsFamily && !method.IsFamilyOrAssembly)
		{
			return;
		}
		if (method.IsConstructor)
		{
			return;
		}
		// A method with an object-method name returns here unless it is GetType, or it is ToString
		// on System.Convert in the shared assembly.
		if (ObjectMethods.IsObjectMethod(method.Name))
		{
			if (!isSharedAssembly || !(fullName == "System.Convert") || !(method.Name == "ToString"))
			{
				if (method.Name != "GetType")
				{
					return;
				}
			}
		}
		if (!isSharedAssembly && ReferencedAssemblyBase.IsCompilerGeneratedName(method.Name))
		{
			return;
		}
		// Every special-name method (accessors, operators) stops here. The only thing recorded is
		// op_Equality on a delegate class.
		if (method.IsSpecialName)
		{
			if (type.IsClass && method.Name == "op_Equality" && CecilHelper.DelegateType(type, name) && !typesWithEqualityOperator.Contains(fullName))
			{
				typesWithEqualityOperator.Add(fullName);
			}
			return;
		}
		string methodName;
		if (LanguageKeywords.IsTargetKeyword(method.Name) || LanguageKeywords.IsSourceKeyword(method.Name))
		{
			methodName = "@" + method.Name;
		}
		else
		{
			methodName = method.Name;
		}
		bool isProtected = method.IsFamily;
		// Like elsewhere, a void return is detected by the return type's simple name.
		bool hasReturn = method.ReturnType.Name != "Void";
		string returnTypeName, typeArguments, arraySuffix;
		if (hasReturn)
		{
			CecilHelper.SplitTypeName(method.ReturnType, out returnTypeName, out typeArguments, out arraySuffix);
		}
		else
		{
			returnTypeName = "";
			typeArguments = "";
			arraySuffix = "";
		}
		Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> parameters = method.Parameters;
		Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> methodGenericParameters;
		if (isExtension)
		{
			// When an extension method's return type is exactly TSource, it is renamed T in the
			// return name, its type arguments and its array suffix. The method's own generic
			// parameters are then dropped, so the return is resolved against type parameters only.
			if (returnTypeName == "TSource")
			{
				methodGenericParameters = null;
				returnTypeName = StringHelper.ReplaceWord(returnTypeName, "TSource", "T", true, true);
				typeArguments = StringHelper.ReplaceWord(typeArguments, "TSource", "T", true, true);
				arraySuffix = StringHelper.ReplaceWord(arraySuffix, "TSource", "T", true, true);
			}
			else
			{
				methodGenericParameters = method.GenericParameters;
			}
		}
		else
		{
			methodGenericParameters = method.GenericParameters;
		}
		TypeReference genericInfo;
		if (hasReturn)
		{
			// Void methods carry no generic reference for their return.
			genericInfo = CSConvert.Converter.GetTypeParameterReference(typeGenericParameters, methodGenericParameters, returnTypeName, typeArguments, arraySuffix);
		}
		else
		{
			genericInfo = null;
		}
		System.Collections.Generic.List<VariableInfo> parameterEntries;
		int requiredCount;
		bool hasParamArray;
		parameterEntries = CecilHelper.GetParameterEntries(parameters, methodGenericParameters, typeGenericParameters, out requiredCount, out hasParamArray);
		int parameterCount = parameterEntries != null ? parameterEntries.Count : 0;
		bool isStatic;
		// An extension method is treated as an instance call on its receiver. The first parameter
		// is dropped and both counts go down by one, so Foo(this X source, int n) with both
		// parameters required ends with 1 and 1. This needs at least one parameter entry.
		if (isExtension)
		{
			isStatic = false;
			parameterCount -= 1;
			requiredCount -= 1;
			parameterEntries.RemoveAt(0);
		}
		else
		{
			isStatic = method.IsStatic;
		}
		// Only non-static methods of unsealed classes are recorded as overridable; extension
		// methods count here because isStatic was set to false.
		if (type.IsClass && !type.IsSealed && !isStatic)
		{
			AddOverridableMethod(fullName, methodName, arity);
		}
		bool isGeneric = methodGenericParameters != null && methodGenericParameters.Count > 0;
		// The entry is marked inherited when Cecil reports a declaring type other than the type
		// being registered.
		Concrete_Function entry = new Concrete_Function(Function_Type.Methods, methodName, returnTypeName, isProtected, isStatic, type, name, fullName, arity, false, false, typeArguments, arraySuffix, parameterEntries, requiredCount, genericInfo, hasReturn, isSharedAssembly, GetParameterTypeNames(parameters, isExtension, typeGenericParameters, methodGenericParameters), method.DeclaringType != type, method.IsAbstract, option, isGeneric);
		System.Collections.Generic.List<Concrete_Function> typeMembers;
		// Overloads are marked against the methods already listed for the same TypeDefinition,
		// before the new entry is appended.
		if (membersByType.TryGetValue(type, out typeMembers))
		{
			entry.MarkOverloads(typeMembers);
			typeMembers.Add(entry);
		}
		else
		{
			typeMembers = new System.Collections.Generic.List<Concrete_Function>() { entry };
			membersByType.Add(type, typeMembers);
		}
		AddMethod(name, entry, method.IsAbstract);
		// Protected methods stop here: they are in membersByType and the base method table, but
		// not in the name indexes or the container.
		if (isProtected)
		{
			return;
		}
		// ToString is kept out of the value members, but if it returns a string it can still enter
		// simpleValueMembersByName below.
		if (hasReturn && methodName != "ToString")
		{
			AddValueMember(entry);
		}
		if (hasReturn)
		{
			if (method.ReturnType.ToString() == "System.String" || method.ReturnType.IsValueType || method.ReturnType.IsPrimitive)
			{
				System.Collections.Generic.List<Concrete_Function> simpleEntries;
				if (simpleValueMembersByName.TryGetValue(methodName, out simpleEntries))
				{
					simpleEntries.Add(entry);
				}
				else
				{
					simpleValueMembersByName.Add(methodName, new System.Collections.Generic.List<Concrete_Function>() { entry });
				}
			}
		}
		System.Collections.Generic.List<Concrete_Function> entries;
		if (methodsByName.TryGetValue(methodName, out entries))
		{
			entries.Add(entry);
		}
		else
		{
			methodsByName.Add(methodName, new System.Collections.Generic.List<Concrete_Function>() { entry });
		}
		// Extension methods pass a null container, so they never reach it; other methods need
		// source_proprietary_code set.
		if (entry.source_proprietary_code && container != null)
		{
			container.AddMethod(methodName, hasReturn, parameterCount, requiredCount, arraySuffix, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB, isGeneric);
		}
		if (parameterCount > 0)
		{
			// Methods with parameters go into methodsWithParametersByName for
			// TryConvertMethodCall. The exception is the To* methods of System.Convert in the
			// shared assembly.
			if (!isSharedAssembly || !(fullName == "System.Convert") || !StringHelper.StartsWith(methodName, "To"))
			{
				System.Collections.Generic.List<Concrete_Function> callEntries;
				if (methodsWithParametersByName.TryGetValue(methodName, out callEntries))
				{
					callEntries.Add(entry);
					return;
				}
				methodsWithParametersByName.Add(methodName, new System.Collections.Generic.List<Concrete_Function>() { entry });
			}
		}
	}

	/// <summary>
	/// Removes every entry whose _can_transpile_all_statements flag is set from four name-keyed
	/// collections and from membersByType. It then re-marks overloads for each type that lost
	/// members. Other indexes, such as propertiesByName or simpleValueMembersByName, are not pruned
	/// here.
	/// </summary>
	public void RemoveInheritedMembers()
	{
		System.Collections.Generic.HashSet<Mono.Cecil.TypeDefinition> changedTypes = new System.Collections.Generic.HashSet<Mono.Cecil.TypeDefinition>();
		foreach (string key in fieldsAndPropertiesByTypeName.Keys)
		{
			// Only list contents change inside these loops, never the dictionaries themselves, so
			// enumerating Keys stays valid while entries are removed.
			for (int index = 0; index < fieldsAndPropertiesByTypeName[key].Count; index++)
			{
				if (fieldsAndPropertiesByTypeName[key][index]._can_transpile_all_statements)
				{
					Mono.Cecil.TypeDefinition owner = fieldsAndPropertiesByTypeName[key][index]._appended_class_type_definition;
					changedTypes.Add(owner);
					System.Collections.Generic.List<Concrete_Function> members;
					if (membersByType.TryGetValue(owner, out members))
					{
						members.Remove(fieldsAndPropertiesByTypeName[key][index]);
					}
					fieldsAndPropertiesByTypeName[key].RemoveAt(index);
					// Stepping back after RemoveAt keeps the element that moved into this slot
					// from being skipped.
					index--;
				}
			}
		}
		foreach (string key in methodsByTypeName.Keys)
		{
			for (int index = 0; index < methodsByTypeName[key].Count; index++)
			{
				if (methodsByTypeName[key][index]._can_transpile_all_statements)
				{
					Mono.Cecil.TypeDefinition owner = methodsByTypeName[key][index]._appended_class_type_definition;
					changedTypes.Add(owner);
					System.Collections.Generic.List<Concrete_Function> members;
					if (membersByType.TryGetValue(owner, out members))
					{
						members.Remove(methodsByTypeName[key][index]);
					}
					methodsByTypeName[key].RemoveAt(index);
					index--;
				}
			}
		}
		foreach (string key in methodsByName.Keys)
		{
			for (int index = 0; index < methodsByName[key].Count; index++)
			{
				if (methodsByName[key][index]._can_transpile_all_statements)
				{
					Mono.Cecil.TypeDefinition owner = methodsByName[key][index]._appended_class_type_definition;
					changedTypes.Add(owner);
					System.Collections.Generic.List<Concrete_Function> members;
					if (membersByType.TryGetValue(owner, out members))
					{
						members.Remove(methodsByName[key][index]);
					}
					methodsByName[key].RemoveAt(index);
					index--;
				}
			}
		}
		foreach (string key in methodsWithParametersByName.Keys)
		{
			for (int index = 0; index < methodsWithParametersByName[key].Count; index++)
			{
				if (methodsWithParametersByName[key][index]._can_transpile_all_statements)
				{
					Mono.Cecil.TypeDefinition owner = methodsWithParametersByName[key][index]._appended_class_type_definition;
					changedTypes.Add(owner);
					System.Collections.Generic.List<Concrete_Function> members;
					if (membersByType.TryGetValue(owner, out members))
					{
						members.Remove(methodsWithParametersByName[key][index]);
					}
					methodsWithParametersByName[key].RemoveAt(index);
					index--;
				}
			}
		}
		// For each changed type, overloads are rebuilt in list order: each member is compared only
		// with those before it. Members with manual_conversion_enabled are cleared first.
		foreach (Mono.Cecil.TypeDefinition changedType in changedTypes)
		{
			System.Collections.Generic.List<Concrete_Function> members;
			if (membersByType.TryGetValue(changedType, out members))
			{
				System.Collections.Generic.List<Concrete_Function> previous = new System.Collections.Generic.List<Concrete_Function>();
				foreach (Concrete_Function member in members)
				{
					if (member.manual_conversion_enabled)
					{
						member.ClearOverloaded();
					}
					if (previous.Count > 0)
					{
						member.MarkOverloads(previous);
					}
					previous.Add(member);
				}
			}
		}
	}

	/// <summary>
	/// Adds extension methods found by ExtensionMethodRegistry.GetSharedExtensionMethods, but only
	/// for the shared assembly. It checks for cancellation before each type.
	/// </summary>
	public void LoadSharedExtensionMethods()
	{
		if (assemblyDefinition == null)
		{
			return;
		}
		if (App.IsCancelled)
		{
			return;
		}
		if (!isSharedAssembly)
		{
			return;
		}
		// Relies on typesWithCount, which RegisterTypeMembers fills, so the Count filter only
		// works if this runs after member registration.
		foreach (Mono.Cecil.TypeDefinition type in CecilHelper.GetPublicTypes(assemblyDefinition))
		{
			if (App.IsCancelled)
			{
				return;
			}
			System.Collections.Generic.IReadOnlyList<ExtensionMethodMatch> extensions = ExtensionMethodRegistry.GetSharedExtensionMethods(type);
			if (extensions != null)
			{
				foreach (ExtensionMethodMatch extension in extensions)
				{
					RegisterExtensionMethods(type, extension);
				}
			}
		}
	}

	/// <summary>
	/// Like LoadSharedExtensionMethods, but for any assembly, using
	/// ExtensionMethodRegistry.GetExtensionMethods; it has the same dependency on typesWithCount.
	/// </summary>
	public void LoadExtensionMethods()
	{
		if (assemblyDefinition == null)
		{
			return;
		}
		if (App.IsCancelled)
		{
			return;
		}
		foreach (Mono.Cecil.TypeDefinition type in CecilHelper.GetPublicTypes(assemblyDefinition))
		{
			if (App.IsCancelled)
			{
				return;
			}
			System.Collections.Generic.IReadOnlyList<ExtensionMethodMatch> extensions = ExtensionMethodRegistry.GetExtensionMethods(type);
			if (extensions != null)
			{
				foreach (ExtensionMethodMatch extension in extensions)
				{
					RegisterExtensionMethods(type, extension);
				}
			}
		}
	}

	/// <summary>
	/// Registers each matched method under the match's type name, full name and type parameters.
	/// The match's IsExternal value is passed as RegisterMethod's option flag.
	/// </summary>
	private void RegisterExtensionMethods(Mono.Cecil.TypeDefinition type, ExtensionMethodMatch extension)
	{
		bool hasCount = typesWithCount.Contains(type.FullName);
		for (int index = 0; index < extension.Methods.Length; index++)
		{
			if (App.IsCancelled)
			{
				return;
			}
			// An extension named Count is skipped for a type that already has a Count property;
			// all other methods go through.
			if (!hasCount || !(extension.Methods[index].Name == "Count"))
			{
				RegisterMethod(type, true, extension.Methods[index], extension.FullTypeName, extension.TypeName, extension.TypeParameterCount, null, extension.TypeParameters, extension.IsExternal);
			}
		}
	}

	/// <summary>
	/// Builds one type key per parameter for signature comparison. It returns null for a null
	/// collection, and also when every parameter was skipped; a single-parameter extension method
	/// with skipFirst gives null, not an empty list.
	/// </summary>
	private System.Collections.Generic.List<string> GetParameterTypeNames(Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> parameters, bool skipFirst, Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> typeGenericParameters, Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> methodGenericParameters)
	{
		if (parameters == null)
		{
			return null;
		}
		System.Collections.Generic.List<string> typeNames = null;
		for (int index = 0; index < parameters.Count; index++)
		{
			// skipFirst drops the extension receiver, matching the parameter entry RegisterMethod
			// removes.
			if (!skipFirst || index != 0)
			{
				Mono.Cecil.ParameterDefinition parameter = parameters[index];
				string parameterTypeName, typeArguments, arraySuffix;
				CecilHelper.SplitTypeName(parameter.ParameterType, out parameterTypeName, out typeArguments, out arraySuffix);
				bool isGeneric;
				int first, second, third, fourth;
				isGeneric = CecilHelper.UsesTypeParameter(parameter, parameterTypeName, typeArguments, arraySuffix, methodGenericParameters, typeGenericParameters, out first, out second, out third, out fourth);
				int firstIndex = -1;
				int secondIndex = -1;
				// Of the four indices from UsesTypeParameter, the first non-negative wins in
				// order. The first and third go into firstIndex, the second and fourth into
				// secondIndex, and the other slot stays -1.
				if (isGeneric)
				{
					if (first > -1)
					{
						firstIndex = first;
					}
					else if (second > -1)
					{
						secondIndex = second;
					}
					else if (third > -1)
					{
						firstIndex = third;
					}
					else if (fourth > -1)
					{
						secondIndex = fourth;
					}
				}
				if (typeNames == null)
				{
					typeNames = new System.Collections.Generic.List<string>();
				}
				// the key names the type without its namespace, as the return type's and the source's keys do
				typeNames.Add(DeclarationAnalyzer.GetTypeKey(IdentifierHelper.GetWordBefore(parameterTypeName, -1), typeArguments, arraySuffix, isGeneric, firstIndex, secondIndex));
			}
		}
		return typeNames;
	}

	/// <summary>
	/// Tries each parameterised constructor registered under the type's simple name and stops at
	/// the first whose _try_modify_constructor_arguments succeeds.
	/// </summary>
	public bool TryConvertConstructorCall(ref string text, System.Collections.Generic.List<string> namespaces, int depth, MainPass options, string name, System.Text.StringBuilder builder, string qualifier, int position, DirectiveState state)
	{
		System.Collections.Generic.List<Concrete_Function> constructors;
		if (constructorsWithParametersByTypeName.TryGetValue(name, out constructors))
		{
			foreach (Concrete_Function constructor in constructors)
			{
				// The start is the last occurrence of name at or before position; it is searched
				// again for each candidate because text is passed by reference.
				int start = StringHelper.LastIndexOf(text, name, position);
				if (constructor._try_modify_constructor_arguments(ref text, start, qualifier, position, builder, namespaces, depth, options, state))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Tries each method in methodsWithParametersByName under name and stops at the first whose
	/// _try_modify_arguments_for_invocation succeeds.
	/// </summary>
	public bool TryConvertMethodCall(ref string text, bool flag, string qualifier, string name, int position, System.Text.StringBuilder builder, System.Collections.Generic.List<string> namespaces, int depth, MainPass options, DirectiveState state)
	{
		System.Collections.Generic.List<Concrete_Function> methods;
		if (methodsWithParametersByName.TryGetValue(name, out methods))
		{
			foreach (Concrete_Function method in methods)
			{
				if (method._try_modify_arguments_for_invocation(ref text, position, qualifier, flag, builder, namespaces, depth, isSharedAssembly, options, state))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Looks for a reference to an event of this name that RefersToFieldOrProperty accepts for the
	/// event's declaring type and the current type in TypeScope. It then rewrites it as an
	/// invocation.
	/// </summary>
	public bool TryConvertEventReference(ref string text, bool flag, System.Collections.Generic.List<string> namespaces, int depth, string name, int position)
	{
		System.Collections.Generic.List<EventEntry> events;
		if (eventsByName.TryGetValue(name, out events))
		{
			foreach (EventEntry eventEntry in events)
			{
				string arguments;
				int start, end;
				if (MemberReferences.FindReference(text, name, position, out arguments, out start, out end))
				{
					if (MemberReferences.RefersToFieldOrProperty(text, name, position, Scope.Global, false, eventEntry.DeclaringTypeName, 0, null, arguments, TypeScope.Instance.GetTypeName(), flag, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB, false))
					{
						bool changed;
						// Returns true once the reference is accepted, whether or not
						// ConvertInvocation reported a change.
						StatementsCS.ConvertInvocation(ref text, name, name, arguments, ref position, namespaces, depth, out changed);
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Exact full-name test against the delegate classes recorded by RegisterMethod.
	/// </summary>
	public bool HasEqualityOperator(string fullName)
	{
		return typesWithEqualityOperator.Contains(fullName);
	}

	/// <summary>
	/// Adds the entry to the simple-name list; the full-name map keeps only the first entry for
	/// each full name.
	/// </summary>
	private void AddTypeEntry(string fullName, string name, int arity)
	{
		TypeEntry entry = new TypeEntry(fullName, arity);
		System.Collections.Generic.List<TypeEntry> entries;
		if (typeEntriesByName.TryGetValue(name, out entries))
		{
			entries.Add(entry);
		}
		else
		{
			typeEntriesByName.Add(name, new System.Collections.Generic.List<TypeEntry>());
			typeEntriesByName[name].Add(entry);
		}
		if (!typeEntriesByFullName.ContainsKey(fullName))
		{
			typeEntriesByFullName.Add(fullName, entry);
		}
	}

	/// <summary>
	/// Requires both the simple name and a list entry that TypeNameHelper.FindEntry accepts for
	/// fullName and arity.
	/// </summary>
	public bool IsPublicType(string fullName, string name, int arity)
	{
		System.Collections.Generic.List<TypeEntry> entries;
		return typeEntriesByName.TryGetValue(name, out entries) && TypeNameHelper.FindEntry<TypeEntry>(fullName, arity, entries) != null;
	}

	/// <summary>
	/// Full-name test only, ignoring arity, against typeEntriesByFullName.
	/// </summary>
	public bool DeclaresPublicType(string fullName)
	{
		return typeEntriesByFullName.ContainsKey(fullName);
	}

	/// <summary>
	/// True when a delegate of this name and arity is registered and its Invoke returns nothing,
	/// that is, it would be a Sub in VB.
	/// </summary>
	public bool IsSubDelegate(string name, int arity)
	{
		DelegateEntry delegateEntry = FindDelegate(name, arity);
		return delegateEntry != null && !delegateEntry.ReturnsValue;
	}

	/// <summary>
	/// Looks up methods keyed by text and asks whether the parameter at parameterIndex has a type
	/// that TypeNameConversion.IsKnownMethod accepts. It also requires a call in text that
	/// FindCallReference and RefersToMethod accept.
	/// </summary>
	public bool IsParameterDelegateType(string text, int parameterIndex, string qualifier)
	{
		System.Collections.Generic.List<Concrete_Function> methods;
		if (methodsByName.TryGetValue(text, out methods))
		{
			int position = StringHelper.IndexOfCode(text, text, 0, true);
			foreach (Concrete_Function method in methods)
			{
				string arguments;
				int start, end;
				string rest;
				// Candidates with too few parameter entries are skipped before any text matching
				// is done.
				if (method.method_parameters != null && method.method_parameters.Count > parameterIndex && TypeNameConversion.IsKnownMethod(method.method_parameters[parameterIndex].TypeName, GenericArguments.CountTypeArguments(method.method_parameters[parameterIndex].TypeArguments)) && MemberReferences.FindCallReference(text, method.tokenized_identifier_name, position, method.parameters, out arguments, out start, out end, out rest))
				{
					if (MemberReferences.RefersToMethod(text, method.tokenized_identifier_name, position, Scope.Global, method.source_proprietary_code, method.string_comparison_modifier, method.parameters_count, null, arguments, qualifier, method.parameters, false, isSharedAssembly ? CodeOrigin.CSharp : CodeOrigin.VB, method.method_parameters, method.manual_conversion_enabled, false, false, false))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the VB-style "ByVal name As Type" list built in RegisterType, or null when no
	/// delegate matches.
	/// </summary>
	public string GetDelegateParameterList(string name, int arity)
	{
		DelegateEntry delegateEntry = FindDelegate(name, arity);
		if (delegateEntry != null)
		{
			return delegateEntry.ParameterList;
		}
		return null;
	}

	/// <summary>
	/// Uses the base FindMember to resolve a field reference; the result counts only if the member
	/// is a field whose modification data marks it as a delegate.
	/// </summary>
	public bool IsDelegateField(string text, string name, string qualifier)
	{
		string typeName = null;
		string typeArguments = null;
		string arraySuffix = null;
		Concrete_Function member;
		bool found;
		member = FindMember(text, Function_Type.Fields, name, ref typeName, ref typeArguments, ref arraySuffix, qualifier, false, out found);
		return member != null && (member.Kind == Function_Type.Fields && member._modifications_data.IsDelegate);
	}

	/// <summary>
	/// Pairs a full type name with its arity, so that IsPublicType can filter a simple-name list by
	/// both.
	/// </summary>
	private sealed class TypeEntry : NamedEntry
	{
		public TypeEntry(string fullName, int arity)
		{
			FullName = fullName;
			Arity = arity;
		}
	}
}
