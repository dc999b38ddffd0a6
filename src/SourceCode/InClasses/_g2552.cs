using System.Collections.Generic;

// a type declared in the code being converted: besides what a referenced type records, its base class and the
// interfaces its base list names, and the members the declaration scan finds
internal class _g2552 : _g304
{
	private readonly List<InterfaceWithType> interfaces = new List<InterfaceWithType>();

	public _g2552(string name, string fullName, TypeOrNamespaceType kind, IReadOnlyList<string> typeParameters) : base(fullName, typeParameters == null ? 0 : typeParameters.Count, kind)
	{
	}

	// the base class, null where the base list names none
	public InterfaceWithType _g310 { get; private set; }

	// the interfaces of the base list
	public IReadOnlyList<InterfaceWithType> _g2553
	{
		get { return interfaces; }
	}

	// the base class scan has recorded the base class's members for this type
	public bool BaseClassResolved { get; private set; }

	public void SetBaseClass(string name, string mangledName, string typeArguments)
	{
		_g310 = new InterfaceWithType(ExpressionHelper._g2797(name), name, mangledName, typeArguments);
	}

	public void AddInterface(InterfaceWithType implementedInterface)
	{
		interfaces.Add(implementedInterface);
	}

	public void MarkBaseClassResolved()
	{
		BaseClassResolved = true;
	}

	// a method: returnsArray where its return type is an array
	public void _g314(string name, bool hasReturn, int parameterCount, int requiredCount, bool returnsArray, CodeOrigin origin, bool isPrivate, bool isStatic)
	{
		_g314(name, hasReturn, parameterCount, requiredCount, returnsArray ? "[]" : "", origin, false);
	}

	// a property: isArray where its type is an array
	public void _g315(string name, bool isArray, CodeOrigin origin, bool isPrivate)
	{
		_g315(name, isArray ? "[]" : "", origin);
	}

	// a field: isArray where its type is an array
	public void Copyright_LorriVik_g316(string name, bool isArray, CodeOrigin origin, bool isPrivate)
	{
		Copyright_LorriVik_g316(name, isArray ? "[]" : "", origin);
	}
}
