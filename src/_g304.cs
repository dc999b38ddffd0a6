using System.Collections.Generic;

// a type of a referenced assembly: its kind, base class, nested types and the shared (static) members that code can call on the type name
internal class _g304
{
	private readonly HashSet<string> nestedTypes = new HashSet<string>();
	private readonly Dictionary<string, List<_g549>> methods = new Dictionary<string, List<_g549>>();
	private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
	private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

	public _g304(string fullName, int arity, TypeOrNamespaceType kind)
	{
		_g309 = fullName;
		_g232 = arity;
		_g308 = kind;
	}

	public TypeOrNamespaceType _g308 { get; }
	public string _g309 { get; }
	public int _g232 { get; }

	// the base class, null where there is none (an interface, System.Object, a type of the code whose base list names none)
	public InterfaceWithType _g310 { get; private set; }

	public void SetBaseClass(string name, string mangledName, string typeArguments)
	{
		_g310 = new InterfaceWithType(ExpressionHelper._g2797(name), name, mangledName, typeArguments);
	}

	public void _g313(string nestedTypeName)
	{
		nestedTypes.Add(nestedTypeName);
	}

	public void _g314(string name, bool hasReturn, int parameterCount, int requiredCount, string arraySuffix, CodeOrigin origin, bool isGeneric)
	{
		List<_g549> overloads;
		if (!methods.TryGetValue(name, out overloads))
		{
			overloads = new List<_g549>();
			methods.Add(name, overloads);
		}
		overloads.Add(new _g549(name, hasReturn, false, false, parameterCount, requiredCount, false, false, isGeneric));
	}

	public void _g315(string name, string arraySuffix, CodeOrigin origin)
	{
		properties[name] = arraySuffix;
	}

	public void Copyright_LorriVik_g316(string name, string arraySuffix, CodeOrigin origin)
	{
		fields[name] = arraySuffix;
	}
}
