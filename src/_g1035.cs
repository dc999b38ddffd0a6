using System.Collections.Generic;

// the symbols of the code being converted: its types, the fields and methods of each type, and the locals in scope
internal abstract class UserSymbolTable
{
	private readonly Dictionary<string, List<_g4038>> typesByFullName = new Dictionary<string, List<_g4038>>();
	private readonly Dictionary<string, List<_g4038>> typesByName = new Dictionary<string, List<_g4038>>();

	protected List<_g4053> Locals { get; } = new List<_g4053>(); // locals and parameters in scope
	protected Dictionary<string, List<_g4053>> FieldsByType { get; } = new Dictionary<string, List<_g4053>>(); // fields by declaring type
	protected Dictionary<string, List<_g4053>> FieldsByName { get; } = new Dictionary<string, List<_g4053>>(); // fields by name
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
	public _g4038 CurrentType
	{
		get { return FindType(TypeScope.Instance.CurrentNamespace, TypeScope.Instance.TypeParameterCount); }
	}

	public void Add(string name, _g4038 type)
	{
		AddTo(typesByFullName, type.FullName, type);
		AddTo(typesByName, name, type);
	}

	private static void AddTo(Dictionary<string, List<_g4038>> types, string key, _g4038 type)
	{
		if (types.TryGetValue(key, out List<_g4038> list))
		{
			list.Add(type);
		}
		else
		{
			types.Add(key, new List<_g4038> { type });
		}
	}

	private static _g4038 WithArity(List<_g4038> types, int arity)
	{
		foreach (_g4038 type in types)
		{
			if (type.Arity == arity)
			{
				return type;
			}
		}

		return null;
	}

	// the type of this full name and type parameter count
	public _g4038 FindType(string fullName, int arity)
	{
		return typesByFullName.TryGetValue(fullName, out List<_g4038> types) ? WithArity(types, arity) : null;
	}

	// the type that a full, partly qualified or simple name means at the current line
	public _g4038 ResolveType(string name, int arity, out string qualifiedName)
	{
		_g4038 type = FindType(name, arity);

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

		if (type == null && typesByName.TryGetValue(name, out List<_g4038> sameName))
		{
			type = WithArity(sameName, arity);
		}

		qualifiedName = type == null ? "" : type.FullName;
		return type;
	}

	public _g4038 ResolveType(string name, int arity)
	{
		return ResolveType(name, arity, out string _);
	}

	public bool IsKnownType(string name, int arity, out _g4038 type)
	{
		type = ResolveType(name, arity);
		return type != null;
	}

	public bool IsKnownType(string name, out _g4038 type)
	{
		return IsKnownType(name, 0, out type);
	}

	public bool IsKnownType(string name, int arity)
	{
		return IsKnownType(name, arity, out _g4038 _);
	}

	// the type parameter names of the type of this full name (of any arity)
	public bool TryGetTypeParameterNames(string fullName, out List<string> typeParameters)
	{
		typeParameters = null;
		if (typesByFullName.TryGetValue(fullName, out List<_g4038> types) && types.Count > 0)
		{
			typeParameters = new List<string>(types[0].TypeParameters);
		}

		return typeParameters != null;
	}

	// the type of a field of a type of the code being converted (its type arguments kept, for "New T" before a nested
	// initializer of the field, ".Items = {...}")
	public bool TryGetFieldType(string name, string typeName, out string fieldType)
	{
		fieldType = "";
		_g4038 type = ResolveType(typeName, 0);

		if (FieldsByType.TryGetValue(type == null ? typeName : type.FullName, out List<_g4053> fields))
		{
			foreach (_g4053 field in fields)
			{
				if (field.Name == name && field._g4013.Copyright_LorriVik_g566.Length == 0)
				{
					fieldType = field._g4013._g564 + field._g4013._g3744;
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
		_g4053 symbol = FindVariable(name);
		if (symbol != null)
		{
			return symbol._g4057;
		}

		int dot = name.LastIndexOf('.');
		return dot > 0 && IsKnownType(name.Substring(0, dot), 0, out _g4038 type) && type.Kind == TypeOrNamespaceType.EnumType;
	}

	// the type and its user-declared base classes, nearest first
	protected IEnumerable<_g4038> TypeAndBaseClasses(_g4038 type)
	{
		while (type != null)
		{
			yield return type;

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

	private void AddInterfaces(_g4038 type, HashSet<InterfaceWithType> interfaces)
	{
		if (type == null)
		{
			return;
		}

		foreach (InterfaceWithType implemented in type._g2553)
		{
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

		foreach (_g4038 type in TypeAndBaseClasses(ResolveType(name, arity)))
		{
			AddInterfaces(type, interfaces);
		}

		foreach (InterfaceWithType implemented in interfaces)
		{
			if (Copyright_LorriVik_g3076._g3179(interfaceName, implemented.BaseName))
			{
				return true;
			}
		}

		return false;
	}

	// whether the project type this name means derives from or implements the other type (a cast between them is a DirectCast)
	public bool DerivesFromOrImplements(string name, int arity, string otherName, int otherArity)
	{
		foreach (_g4038 type in TypeAndBaseClasses(ResolveType(name, arity)))
		{
			if (IsNamed(type.BaseClass, otherName, otherArity))
			{
				return true;
			}

			foreach (InterfaceWithType implemented in type._g2553)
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
		return type != null && type.TypeArgumentCount == arity && Copyright_LorriVik_g3076._g3179(name, type.BaseName);
	}

	// the indexers of the project type of this full name, null where it has none
	public IReadOnlyList<IndexerEntry> GetIndexers(string fullName, int arity)
	{
		_g4038 type = FindType(fullName, arity);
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
			if (FieldsByType.TryGetValue(scope, out List<_g4053> fields))
			{
				foreach (_g4053 field in fields)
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
	public _g4053 FindVariable(string name)
	{
		for (int i = Locals.Count - 1; i >= 0; i--)
		{
			if (Locals[i].Name == name)
			{
				return Locals[i];
			}
		}

		foreach (string scope in TypeScope.Instance.EnclosingNamespaces)
		{
			if (FieldsByType.TryGetValue(scope, out List<_g4053> fields))
			{
				foreach (_g4053 field in fields)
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
