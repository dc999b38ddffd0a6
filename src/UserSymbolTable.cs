using System.Collections.Generic;

// the symbols of the code being converted: its types, the fields and methods of each type, and the locals in scope
internal abstract class UserSymbolTable
{
	/// <summary>
	/// A list per key, because one name can stand for types of different arity ("List" and
	/// "List&lt;T&gt;"); WithArity picks among them.
	/// </summary>
	private readonly Dictionary<string, List<ProjectType>> typesByFullName = new Dictionary<string, List<ProjectType>>();
	/// <summary>
	/// Keyed by the simple name, the last resort of ResolveType.
	/// </summary>
	private readonly Dictionary<string, List<ProjectType>> typesByName = new Dictionary<string, List<ProjectType>>();

	protected List<VariableConversionInfo> Locals { get; } = new List<VariableConversionInfo>(); // locals and parameters in scope
	protected Dictionary<string, List<VariableConversionInfo>> FieldsByType { get; } = new Dictionary<string, List<VariableConversionInfo>>(); // fields by declaring type
	protected Dictionary<string, List<VariableConversionInfo>> FieldsByName { get; } = new Dictionary<string, List<VariableConversionInfo>>(); // fields by name
	protected Dictionary<string, List<MemberConversionInfo>> Methods { get; } = new Dictionary<string, List<MemberConversionInfo>>(); // methods by declaring type
	protected Dictionary<string, List<MemberConversionInfo>> MethodsByName { get; } = new Dictionary<string, List<MemberConversionInfo>>(); // methods by name

	protected void ClearSymbols()
	{
		typesByFullName.Clear();
		typesByName.Clear();
		Locals.Clear();
		FieldsByType.Clear();
		FieldsByName.Clear();
		Methods.Clear();
		MethodsByName.Clear();
	}

	// the type whose body holds the current line
	public ProjectType CurrentType
	{
		// The type is looked up by the current namespace string and TypeScope's type parameter
		// count. It is null outside types of the code being converted.
		get { return FindType(TypeScope.Instance.CurrentNamespace, TypeScope.Instance.TypeParameterCount); }
	}

	public void Add(string name, ProjectType type)
	{
		AddTo(typesByFullName, type.FullName, type);
		AddTo(typesByName, name, type);
	}

	private static void AddTo(Dictionary<string, List<ProjectType>> types, string key, ProjectType type)
	{
		if (types.TryGetValue(key, out List<ProjectType> list))
		{
			list.Add(type);
		}
		else
		{
			types.Add(key, new List<ProjectType> { type });
		}
	}

	private static ProjectType WithArity(List<ProjectType> types, int arity)
	{
		foreach (ProjectType type in types)
		{
			// The first type of the arity wins, in the order Add recorded them.
			if (type.Arity == arity)
			{
				return type;
			}
		}

		return null;
	}

	// the type of this full name and type parameter count
	public ProjectType FindType(string fullName, int arity)
	{
		return typesByFullName.TryGetValue(fullName, out List<ProjectType> types) ? WithArity(types, arity) : null;
	}

	// the type that a full, partly qualified or simple name means at the current line
	public ProjectType ResolveType(string name, int arity, out string qualifiedName)
	{
		// Lookup order: the name as a full name, then the name under each of EnclosingNamespaces
		// in the order given, then any type of that simple name.
		ProjectType type = FindType(name, arity);

		if (type == null)
		{
			foreach (string scope in TypeScope.Instance.EnclosingNamespaces)
			{
				type = FindType(scope + "." + name, arity);

				if (type != null)
				{
					break;
				}
			}
		}

		// This fallback ignores namespaces: any recorded type of that simple name and arity is
		// taken.
		if (type == null && typesByName.TryGetValue(name, out List<ProjectType> sameName))
		{
			type = WithArity(sameName, arity);
		}

		qualifiedName = type == null ? "" : type.FullName;
		return type;
	}

	public ProjectType ResolveType(string name, int arity)
	{
		return ResolveType(name, arity, out string _);
	}

	public bool IsKnownType(string name, int arity, out ProjectType type)
	{
		type = ResolveType(name, arity);
		return type != null;
	}

	public bool IsKnownType(string name, out ProjectType type)
	{
		// Only non-generic types match this overload.
		return IsKnownType(name, 0, out type);
	}

	public bool IsKnownType(string name, int arity)
	{
		return IsKnownType(name, arity, out ProjectType _);
	}

	// the type parameter names of the type of this full name (of any arity)
	public bool TryGetTypeParameterNames(string fullName, out List<string> typeParameters)
	{
		typeParameters = null;
		if (typesByFullName.TryGetValue(fullName, out List<ProjectType> types) && types.Count > 0)
		{
			// The first type recorded under the name, whatever its arity. The list is copied, so a
			// change by the caller does not reach the type.
			typeParameters = new List<string>(types[0].TypeParameters);
		}

		return typeParameters != null;
	}

	// the type of a field of a type of the code being converted (its type arguments kept, for "New T" before a nested
	// initializer of the field, ".Items = {...}")
	public bool TryGetFieldType(string name, string typeName, out string fieldType)
	{
		fieldType = "";
		// The owner is resolved as non-generic. When it is unknown, typeName is used as the key
		// just as written.
		ProjectType type = ResolveType(typeName, 0);

		if (FieldsByType.TryGetValue(type == null ? typeName : type.FullName, out List<VariableConversionInfo> fields))
		{
			foreach (VariableConversionInfo field in fields)
			{
				// Array fields are skipped; they are not a "New T" target.
				if (field.Name == name && field.VariableType.ArraySuffix.Length == 0)
				{
					fieldType = field.VariableType.TypeName + field.VariableType.TypeArguments;
					return true;
				}
			}
		}

		return false;
	}

	// a constant of the code being converted: a local or field constant in scope, or a member of a project enum
	// ("Color.Red"), so that "x is Name" compares with it
	public bool IsConstant(string name)
	{
		// A local or field of the name decides, even when it is not a constant, before any enum is
		// looked at.
		VariableConversionInfo symbol = FindVariable(name);
		if (symbol != null)
		{
			return symbol.IsConstant;
		}

		int dot = name.LastIndexOf('.');
		// The split is at the last dot ("N.Color.Red" gives type "N.Color"); a name with no dot,
		// or a leading one, is never an enum member.
		return dot > 0 && IsKnownType(name.Substring(0, dot), 0, out ProjectType type) && type.Kind == TypeOrNamespaceType.EnumType;
	}

	// the type and its user-declared base classes, nearest first
	protected IEnumerable<ProjectType> TypeAndBaseClasses(ProjectType type)
	{
		while (type != null)
		{
			yield return type;

			// Each base class is resolved by name from the current line's scope. The walk ends at
			// the first base that is not a type of the code being converted.
			type = type.BaseClass == null ? null : ResolveType(type.BaseClass.BaseName, type.BaseClass.TypeArgumentCount);
		}
	}

	// the interfaces that the project type this name means implements, and the ones they extend
	public void CollectInterfaces(string name, int arity, HashSet<InterfaceWithType> interfaces)
	{
		AddInterfaces(ResolveType(name, arity), interfaces);
	}

	// the same for the project type of this full name
	public void CollectInterfacesByFullName(string fullName, int arity, HashSet<InterfaceWithType> interfaces)
	{
		AddInterfaces(FindType(fullName, arity), interfaces);
	}

	private void AddInterfaces(ProjectType type, HashSet<InterfaceWithType> interfaces)
	{
		if (type == null)
		{
			return;
		}

		foreach (InterfaceWithType implemented in type.Interfaces)
		{
			// An interface already in the set is not followed again, so shared and repeated bases
			// are visited once.
			if (interfaces.Add(implemented))
			{
				AddInterfaces(ResolveType(implemented.BaseName, implemented.TypeArgumentCount), interfaces);
			}
		}
	}

	// whether the project type this name means, or one of its project base classes, implements an interface of that name
	public bool ImplementsInterface(string name, int arity, string interfaceName)
	{
		HashSet<InterfaceWithType> interfaces = new HashSet<InterfaceWithType>();

		foreach (ProjectType type in TypeAndBaseClasses(ResolveType(name, arity)))
		{
			AddInterfaces(type, interfaces);
		}

		foreach (InterfaceWithType implemented in interfaces)
		{
			if (TypeNameHelper.NamesMatch(interfaceName, implemented.BaseName))
			{
				return true;
			}
		}

		return false;
	}

	// whether the project type this name means derives from or implements the other type (a cast between them is a DirectCast)
	public bool DerivesFromOrImplements(string name, int arity, string otherName, int otherArity)
	{
		foreach (ProjectType type in TypeAndBaseClasses(ResolveType(name, arity)))
		{
			// Each level's base class and interfaces must match both the name and the exact arity.
			if (IsNamed(type.BaseClass, otherName, otherArity))
			{
				return true;
			}

			foreach (InterfaceWithType implemented in type.Interfaces)
			{
				if (IsNamed(implemented, otherName, otherArity))
				{
					return true;
				}
			}
		}

		return false;
	}

	private static bool IsNamed(InterfaceWithType type, string name, int arity)
	{
		return type != null && type.TypeArgumentCount == arity && TypeNameHelper.NamesMatch(name, type.BaseName);
	}

	// the indexers of the project type of this full name, null where it has none
	public IReadOnlyList<IndexerEntry> GetIndexers(string fullName, int arity)
	{
		ProjectType type = FindType(fullName, arity);
		// null rather than an empty list when there are no indexers.
		return type == null || type.Indexers.Count == 0 ? null : type.Indexers;
	}

	// a local or parameter of exactly this name is in scope
	public bool IsLocalInScope(string name)
	{
		for (int i = Locals.Count - 1; i >= 0; i--)
		{
			if (Locals[i].Name == name)
			{
				return true;
			}
		}

		return false;
	}

	// the current type or a type enclosing it has a field of exactly this name
	public bool IsFieldInScope(string name)
	{
		foreach (string scope in TypeScope.Instance.EnclosingNamespaces)
		{
			if (FieldsByType.TryGetValue(scope, out List<VariableConversionInfo> fields))
			{
				foreach (VariableConversionInfo field in fields)
				{
					if (field.Name == name)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	// the declarators a declaration pattern registers, by the pattern's match number: their count, data type,
	// initial value and whether they are fields
	private readonly Dictionary<int, (int DeclaratorCount, string DataType, string Value, bool IsField)> registeredDeclarations = new Dictionary<int, (int, string, string, bool)>();

	public void RegisterDeclaration(int match, int declaratorCount, string dataType, string value, bool isField)
	{
		registeredDeclarations[match] = (declaratorCount, dataType, value, isField);
	}

	// the current type has a method or property of exactly this name
	public bool IsMemberOfCurrentType(string name)
	{
		if (Methods.TryGetValue(TypeScope.Instance.CurrentNamespace, out List<MemberConversionInfo> methods))
		{
			foreach (MemberConversionInfo method in methods)
			{
				if (method.Signature.Name == name)
				{
					return true;
				}
			}
		}

		return false;
	}

	// the local, parameter or field that this name means at the current line
	public VariableConversionInfo FindVariable(string name)
	{
		// Newest first, so the innermost of several locals of one name wins.
		for (int i = Locals.Count - 1; i >= 0; i--)
		{
			if (Locals[i].Name == name)
			{
				return Locals[i];
			}
		}

		// Fields come only after locals, so a local hides a field of the same name.
		foreach (string scope in TypeScope.Instance.EnclosingNamespaces)
		{
			if (FieldsByType.TryGetValue(scope, out List<VariableConversionInfo> fields))
			{
				foreach (VariableConversionInfo field in fields)
				{
					if (field.Name == name)
					{
						return field;
					}
				}
			}
		}

		return null;
	}

	// the method of the current type that a name (possibly after this. or base.) calls;
	// isOverloaded when a single match is required and there are several, isVariable when a local or field hides the methods
	protected MemberConversionInfo FindCalledMethod(string name, bool requireSingle, out bool isOverloaded, out bool isVariable)
	{
		isOverloaded = false;
		string memberName = name;

		foreach (string prefix in new[] { CSharpKeywords.This + ".", CSharpKeywords.Base + "." })
		{
			if (StringHelper.StartsWith(memberName, prefix))
			{
				memberName = memberName.Substring(prefix.Length);
			}
		}

		// isVariable applies only to a bare name: "this.x" means the member even when a local x
		// exists.
		isVariable = memberName == name && FindVariable(memberName) != null;

		MemberConversionInfo found = null;

		if (!isVariable && Methods.TryGetValue(TypeScope.Instance.CurrentNamespace, out List<MemberConversionInfo> methods))
		{
			foreach (MemberConversionInfo method in methods)
			{
				if (method.Signature.Name == memberName)
				{
					if (found != null)
					{
						// Without requireSingle, the first match is returned and isOverloaded
						// stays false.
						isOverloaded = requireSingle;
						break;
					}

					found = method;
				}
			}
		}

		return found;
	}
}
