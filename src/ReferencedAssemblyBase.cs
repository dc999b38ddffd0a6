using System;
using System.Collections.Generic;
using System.IO;
using Mono.Cecil;

// one referenced assembly read through Mono.Cecil: its types by name, their members, delegates and events
internal abstract class ReferencedAssemblyBase
{
	protected readonly bool isSharedAssembly; // an assembly of the shared framework (.NET or .NET Framework)
	protected readonly bool isMicrosoftAssembly; // an assembly that Microsoft ships (System.*, Microsoft.*, mscorlib, netstandard)
	protected readonly AssemblyDefinition assemblyDefinition;
	protected readonly Dictionary<string, List<Concrete_Function>> fieldsAndPropertiesByTypeName = new Dictionary<string, List<Concrete_Function>>(); // fields and properties by type name
	private readonly Dictionary<string, List<Concrete_Function>> membersByName = new Dictionary<string, List<Concrete_Function>>();
	/// <summary>
	/// keyed by full name, a backquote and the type parameter count ("N.List`1"), with "`0" for
	/// non-generic types, so a generic and a non-generic type of one name stay apart
	/// </summary>
	private readonly Dictionary<string, ReferencedType> typesByFullName = new Dictionary<string, ReferencedType>();
	protected readonly Dictionary<string, List<Concrete_Function>> methodsWithParametersByName = new Dictionary<string, List<Concrete_Function>>(); // methods taking arguments by method name
	protected readonly Dictionary<string, List<Concrete_Function>> constructorsWithParametersByTypeName = new Dictionary<string, List<Concrete_Function>>(); // constructors taking arguments by type name
	private readonly Dictionary<string, List<EventEntry>> eventsByTypeName = new Dictionary<string, List<EventEntry>>();
	private readonly Dictionary<string, List<DelegateEntry>> delegatesByName = new Dictionary<string, List<DelegateEntry>>();
	protected readonly Dictionary<string, List<Concrete_Function>> methodsByTypeName = new Dictionary<string, List<Concrete_Function>>(); // methods by type name
	/// <summary>
	/// full name to simple name, here and in enumNames; a later entry for the same full name
	/// replaces the earlier one
	/// </summary>
	private readonly Dictionary<string, string> structNames = new Dictionary<string, string>();
	private readonly Dictionary<string, string> enumNames = new Dictionary<string, string>();
	private readonly Dictionary<string, List<ReferencedType>> typesByName = new Dictionary<string, List<ReferencedType>>(); // by name without namespace
	private readonly Dictionary<string, HashSet<ImplementedInterface>> interfacesByType = new Dictionary<string, HashSet<ImplementedInterface>>(); // by full name`arity
	private readonly Dictionary<string, List<IndexerEntry>> indexersByType = new Dictionary<string, List<IndexerEntry>>(); // by full name`arity

	/// <summary>
	/// this overload leaves isSharedAssembly and isMicrosoftAssembly false, so IsUserAssembly is
	/// true for any file read this way, and a read error is not passed on
	/// </summary>
	protected ReferencedAssemblyBase(string path)
	{
		string message = "";
		assemblyDefinition = Read(path, ref message);
		// the path stands in for the identity when the file could not be read, so the property is
		// never null
		AssemblyFullName = assemblyDefinition != null ? assemblyDefinition.FullName : path;
	}

	protected ReferencedAssemblyBase(string path, bool isShared, out bool success, ref string message)
	{
		isSharedAssembly = isShared;
		assemblyDefinition = Read(path, ref message);
		success = assemblyDefinition != null;
		AssemblyFullName = success ? assemblyDefinition.FullName : path;
		if (success)
		{
			string name = assemblyDefinition.Name.Name;
			// "System" carries no dot, so "System" itself and every name starting with those
			// letters count; "Microsoft." needs the dot, so a bare "Microsoft" does not
			isMicrosoftAssembly = name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft.", StringComparison.Ordinal) || name == "mscorlib" || name == "netstandard";
		}
	}

	/// <summary>
	/// only these four exception kinds turn into a message and null; any other exception reaches
	/// the caller
	/// </summary>
	private static AssemblyDefinition Read(string path, ref string message)
	{
		try
		{
			DefaultAssemblyResolver resolver = new DefaultAssemblyResolver();
			// GetFullPath first, since GetDirectoryName of a bare file name is empty; the
			// assembly's own folder lets the assemblies beside it resolve
			resolver.AddSearchDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			resolver.AddSearchDirectory(Path.GetDirectoryName(typeof(object).Assembly.Location));
			return AssemblyDefinition.ReadAssembly(path, new ReaderParameters { AssemblyResolver = resolver });
		}
		catch (Exception exception) when (exception is BadImageFormatException || exception is IOException || exception is UnauthorizedAccessException || exception is ArgumentException)
		{
			message = "The assembly '" + path + "' could not be read: " + exception.Message;
			return null;
		}
	}

	// the assembly's identity (its full name)
	public string AssemblyFullName { get; }

	// a user's assembly rather than one that Microsoft ships
	public bool IsUserAssembly { get { return !isSharedAssembly && !isMicrosoftAssembly; } }

	protected abstract void RegisterType(TypeDefinition type, string name, string fullName, int arity);

	protected abstract void RegisterTypeMembers(TypeDefinition type, ReferencedType container, string name, string fullName, Mono.Collections.Generic.Collection<GenericParameter> typeGenericParameters, int arity, bool skipInterface);

	// first pass: the types
	public void LoadTypes()
	{
		ForEachType((type, name, fullName) => RegisterType(type, name, fullName, type.GenericParameters.Count));
	}

	// second pass: the members of the types
	public void LoadMembers()
	{
		// GetTypeRecord makes a record where the first pass made none
		ForEachType((type, name, fullName) =>
		{
			int arity = type.GenericParameters.Count;
			// the key has the same "full name`arity" form that GetInterfaces and GetIndexers read,
			// "`0" included
			AddInterfacesAndIndexers(type, fullName + "`" + arity.ToString());
			RegisterTypeMembers(type, GetTypeRecord(fullName, arity), name, fullName, type.GenericParameters, arity, false);
		});
	}

	// each type of the assembly that code can name, with its name and full name
	private void ForEachType(System.Action<TypeDefinition, string, string> action)
	{
		if (assemblyDefinition == null)
			return;
		foreach (TypeDefinition type in CecilHelper.GetPublicTypes(assemblyDefinition))
		{
			// checked per type; a cancelled load returns with the dictionaries only partly filled
			if (App.IsCancelled)
				return;
			if (!CecilHelper.IsPublicType(type))
				continue;
			string name, fullName;
			CecilHelper.GetTypeNames(type, out name, out fullName);
			action(type, name, fullName);
		}
	}

	// the interfaces the type implements (through its base types too) and the types of its indexers
	private void AddInterfacesAndIndexers(TypeDefinition type, string key)
	{
		string name, typeArguments, arraySuffix;
		HashSet<ImplementedInterface> interfaces = new HashSet<ImplementedInterface>();
		// climbs the base chain and stops where a base type cannot be resolved, so interfaces
		// declared above that point are not collected
		for (TypeDefinition current = type; current != null; current = current.BaseType == null ? null : CecilHelper.ResolveType(current.BaseType))
		{
			foreach (InterfaceImplementation implementation in CecilHelper.GetInterfaceImplementations(current))
			{
				CecilHelper.SplitTypeName(implementation.InterfaceType, out name, out typeArguments, out arraySuffix);
				// a non-generic interface counts as 0 type arguments; the count is only taken from
				// a non-empty list
				interfaces.Add(new ImplementedInterface(name, typeArguments.Length > 0 ? GenericArguments.CountTypeArguments(typeArguments) : 0));
			}
		}
		// a type with no interfaces gets no entry; GetInterfaces answers that with an empty set
		if (interfaces.Count > 0)
			interfacesByType[key] = interfaces;

		List<string> defaultMembers = CecilHelper.GetDefaultMemberNames(type);
		foreach (PropertyDefinition property in CecilHelper.GetAllProperties(type))
		{
			// only parameterised properties named as a default member of the type count as
			// indexers
			if (property.HasParameters && defaultMembers.Contains(property.Name))
			{
				CecilHelper.SplitTypeName(property.PropertyType, out name, out typeArguments, out arraySuffix);
				Add(indexersByType, key, new IndexerEntry(name + typeArguments + arraySuffix));
			}
		}
	}

	// the type of this full name and type parameter count, null where the assembly declares none
	public ReferencedType FindType(string fullName, int arity)
	{
		ReferencedType type;
		return typesByFullName.TryGetValue(fullName + "`" + arity.ToString(), out type) ? type : null;
	}

	// the type that a name means in the current file (qualified, imported or aliased), null where the assembly declares none
	public ReferencedType FindImportedType(string name, int arity)
	{
		ReferencedType type = FindType(name, arity);
		List<ReferencedType> sameName;
		// a name with no dot gives LastIndexOf -1, so the whole name is the short-name key
		if (type != null || !typesByName.TryGetValue(name.Substring(name.LastIndexOf('.') + 1), out sameName))
			return type;
		foreach (ReferencedType candidate in sameName)
		{
			// the first candidate in registration order wins; a plain name must be imported, a
			// qualified one may match by name only when it holds a dot
			if (candidate.Arity == arity && (UsingTracker.IsImported(name, candidate.FullName) || TypeNameHelper.NamesMatch(name, candidate.FullName) && name.IndexOf('.') > -1))
				return candidate;
		}
		return null;
	}

	// the type parameter names of the class (with interfaces: the interface) of this full name and arity, null where the
	// assembly declares no such type
	public List<string> GetTypeParameterNames(string fullName, int arity, bool interfaces)
	{
		// Cecil names generic types with a backquote and the count ("List`1") and non-generic ones
		// without a suffix, unlike the "`0" keys above
		TypeDefinition type = assemblyDefinition == null ? null : assemblyDefinition.MainModule.GetType(arity > 0 ? fullName + "`" + arity.ToString() : fullName);
		// also null when the type exists but is the other kind, an interface where a class was
		// asked for or the reverse
		if (type == null || type.IsInterface != interfaces)
			return null;
		List<string> names = new List<string>();
		foreach (GenericParameter parameter in type.GenericParameters)
			names.Add(parameter.Name);
		return names;
	}

	// the interfaces that the type a name means implements, null where the assembly declares no such type
	public HashSet<ImplementedInterface> GetInterfaces(string name, int arity)
	{
		ReferencedType type = FindImportedType(name, arity);
		HashSet<ImplementedInterface> interfaces;
		if (type == null)
			return null;
		// null only for an unknown type, an empty set for a known one without interfaces; the key
		// uses the record's full name, not the name as written
		return interfacesByType.TryGetValue(type.FullName + "`" + arity.ToString(), out interfaces) ? interfaces : new HashSet<ImplementedInterface>();
	}

	// the indexers of the type of this full name, null where it has none
	public IReadOnlyList<IndexerEntry> GetIndexers(string fullName, int arity)
	{
		List<IndexerEntry> indexers;
		return indexersByType.TryGetValue(fullName + "`" + arity.ToString(), out indexers) ? indexers : null;
	}

	private static void Add<T>(Dictionary<string, List<T>> entries, string key, T entry)
	{
		List<T> list;
		if (entries.TryGetValue(key, out list))
			list.Add(entry);
		else
			entries.Add(key, new List<T>() { entry });
	}

	// a public member that returns a value, found by its name
	protected void AddValueMember(Concrete_Function entry)
	{
		Add(membersByName, entry.tokenized_identifier_name, entry);
	}

	protected void AddField(string typeName, Concrete_Function field)
	{
		Add(fieldsAndPropertiesByTypeName, typeName, field);
	}

	protected void AddProperty(string typeName, Concrete_Function property, bool isAbstract)
	{
		Add(fieldsAndPropertiesByTypeName, typeName, property);
	}

	protected void AddMethod(string typeName, Concrete_Function method, bool isAbstract)
	{
		Add(methodsByTypeName, typeName, method);
	}

	protected void AddEvent(string typeName, EventEntry eventEntry)
	{
		Add(eventsByTypeName, typeName, eventEntry);
	}

	// the type record of a type, made on first use
	protected ReferencedType GetTypeRecord(string fullName, int arity)
	{
		return GetType(fullName, arity, TypeOrNamespaceType.ClassType);
	}

	/// <summary>
	/// the first call for a key fixes the kind; later calls with another kind get the existing
	/// record unchanged
	/// </summary>
	private ReferencedType GetType(string fullName, int arity, TypeOrNamespaceType kind)
	{
		string key = fullName + "`" + arity.ToString();
		ReferencedType type;
		if (!typesByFullName.TryGetValue(key, out type))
		{
			type = new ReferencedType(fullName, arity, kind);
			typesByFullName.Add(key, type);
			// the short name is the text after the last dot, e.g. "System.String" gives "String"
			Add(typesByName, fullName.Substring(fullName.LastIndexOf('.') + 1), type);
		}
		return type;
	}

	protected void AddTypeRecord(TypeDefinition type, string name, string fullName)
	{
		// tested in this order: interface, value type, delegate, class; Cecil counts an enum as a
		// value type, so an enum reaching here gets DotNetStructType
		TypeOrNamespaceType kind = type.IsInterface ? TypeOrNamespaceType.InterfaceType : type.IsValueType ? TypeOrNamespaceType.DotNetStructType : CecilHelper.DelegateType(type, name) ? TypeOrNamespaceType.DelegateType : TypeOrNamespaceType.ClassType;
		ReferencedType record = GetType(fullName, type.GenericParameters.Count, kind);
		if (type.BaseType != null)
		{
			string baseName, baseTypeArguments, baseArraySuffix;
			CecilHelper.SplitTypeName(type.BaseType, out baseName, out baseTypeArguments, out baseArraySuffix);
			// the base name goes in as both the name and the mangled name
			record.SetBaseClass(baseName, baseName, baseTypeArguments);
		}
	}

	protected void AddStructName(string fullName, string name)
	{
		structNames[fullName] = name;
	}

	protected void AddEnumName(string fullName, string name)
	{
		enumNames[fullName] = name;
		// enums are recorded with arity 0 and EnumType, unless a record of that full name already
		// exists
		GetType(fullName, 0, TypeOrNamespaceType.EnumType);
	}

	// names that a compiler makes and that code cannot use
	public static bool IsCompilerGeneratedName(string name)
	{
		// e.g. "<>c__DisplayClass0_0" holds '<'
		return name.IndexOf('$') > -1 || name.IndexOf('<') > -1 || name.StartsWith("_Closure", StringComparison.Ordinal) || name.StartsWith("_Lambda", StringComparison.Ordinal);
	}

	// the member of the kind given, of that name, on the type the qualifier names (or on any type where there is no qualifier)
	protected Concrete_Function FindMember(string text, Function_Type kind, string name, ref string typeName, ref string typeArguments, ref string arraySuffix, string qualifier, bool isStatic, out bool found)
	{
		found = false;
		List<Concrete_Function> members;
		// only members added through AddValueMember are searched here
		if (!membersByName.TryGetValue(name, out members))
			return null;
		foreach (Concrete_Function member in members)
		{
			// with isStatic, only members whose source_proprietary_code is set qualify
			if (member.Kind != kind || (isStatic && !member.source_proprietary_code))
				continue;
			// an empty qualifier accepts the member on any type
			if (qualifier.Length > 0 && !TypeNameHelper.NamesMatch(qualifier, member.string_comparison_modifier))
				continue;
			// the first match in registration order wins; the ref arguments are overwritten only
			// on a match and keep the caller's values otherwise
			found = true;
			string resultValue, resultDerivation, resultEnclosure;
			bool resetSuppression;
			member.GetMemberType(out resultValue, out resultDerivation, out resultEnclosure, out resetSuppression);
			typeName = resultValue;
			typeArguments = resultDerivation;
			arraySuffix = resultEnclosure;
			return member;
		}
		return null;
	}

	// the enum or struct name that a name stands for in this assembly
	public bool TryGetFieldType(string name, string typeName, out string converted)
	{
		string match;
		if (enumNames.TryGetValue(typeName, out match) || structNames.TryGetValue(typeName, out match))
		{
			// e.g. name "Color" against "System.Drawing.Color"; converted is always the full name,
			// and "" when false
			if (match == name || typeName.EndsWith("." + name, StringComparison.Ordinal))
			{
				converted = typeName;
				return true;
			}
		}
		converted = "";
		return false;
	}

	protected void AddDelegate(string name, DelegateEntry delegateEntry)
	{
		Add(delegatesByName, name, delegateEntry);
	}

	// the delegate of that name and type parameter count
	public DelegateEntry FindDelegate(string name, int arity)
	{
		List<DelegateEntry> delegates;
		// when the name is a key, only that list is tried, even where FindEntry finds nothing in
		// it
		if (delegatesByName.TryGetValue(name, out delegates))
			return TypeNameHelper.FindEntry<DelegateEntry>(name, arity, delegates);
		// otherwise every entry is scanned by full name, for a qualified name
		List<DelegateEntry> matches = null;
		foreach (List<DelegateEntry> list in delegatesByName.Values)
		{
			foreach (DelegateEntry entry in list)
			{
				if (entry.FullName == name)
				{
					matches = matches ?? new List<DelegateEntry>();
					matches.Add(entry);
				}
			}
		}
		return matches == null ? null : TypeNameHelper.FindEntry<DelegateEntry>(name, arity, matches);
	}

	// a delegate of that name, whatever its type parameter count
	public bool HasDelegateNamed(string name)
	{
		// tests keys only; unlike FindDelegate it never looks at full names
		return delegatesByName.ContainsKey(name);
	}

	public bool IsDelegateType(string name, int arity)
	{
		return FindDelegate(name, arity) != null;
	}
}
