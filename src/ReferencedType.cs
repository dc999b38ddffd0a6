using System.Collections.Generic;

// a type of a referenced assembly: its kind, base class, nested types and the shared (static) members that code can call on the type name
internal class ReferencedType
{
	private readonly HashSet<string> nestedTypes = new HashSet<string>();
	private readonly Dictionary<string, List<MemberSignature>> methods = new Dictionary<string, List<MemberSignature>>();
	/// <summary>
	/// property and field names map to their array suffix; a repeated name keeps the last suffix
	/// </summary>
	private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
	private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

	public ReferencedType(string fullName, int arity, TypeOrNamespaceType kind)
	{
		FullName = fullName;
		Arity = arity;
		Kind = kind;
	}

	public TypeOrNamespaceType Kind { get; }
	public string FullName { get; }
	public int Arity { get; }

	// the base class, null where there is none (an interface, System.Object, a type of the code whose base list names none)
	public InterfaceWithType BaseClass { get; private set; }

	/// <summary>
	/// a later call replaces the base class; the first argument loses its alias qualifier, the
	/// second keeps it
	/// </summary>
	public void SetBaseClass(string name, string mangledName, string typeArguments)
	{
		BaseClass = new InterfaceWithType(ExpressionHelper.RemoveAliasQualifier(name), name, mangledName, typeArguments);
	}

	public void AddNestedType(string nestedTypeName)
	{
		nestedTypes.Add(nestedTypeName);
	}

	/// <summary>
	/// each call appends an overload, so one signature added twice is listed twice
	/// </summary>
	public void AddMethod(string name, bool hasReturn, int parameterCount, int requiredCount, string arraySuffix, CodeOrigin origin, bool isGeneric)
	{
		List<MemberSignature> overloads;
		if (!methods.TryGetValue(name, out overloads))
		{
			overloads = new List<MemberSignature>();
			methods.Add(name, overloads);
		}
		overloads.Add(new MemberSignature(name, hasReturn, false, false, parameterCount, requiredCount, false, false, isGeneric));
	}

	public void AddProperty(string name, string arraySuffix, CodeOrigin origin)
	{
		properties[name] = arraySuffix;
	}

	public void AddField(string name, string arraySuffix, CodeOrigin origin)
	{
		fields[name] = arraySuffix;
	}
}
