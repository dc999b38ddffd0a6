using System.Collections.Generic;

// a type declared in the code being converted: besides what a referenced type records, its base class and the
// interfaces its base list names, and the members the declaration scan finds
internal class DeclaredType : ReferencedType
{
	private readonly List<InterfaceWithType> interfaces = new List<InterfaceWithType>();
	private readonly List<IndexerEntry> indexers = new List<IndexerEntry>();

	/// <summary>
	/// A null typeParameters means arity 0 and an empty list, so TypeParameters is never null.
	/// </summary>
	public DeclaredType(string name, string fullName, TypeOrNamespaceType kind, IReadOnlyList<string> typeParameters) : base(fullName, typeParameters == null ? 0 : typeParameters.Count, kind)
	{
		ClassName = name;
		TypeParameters = typeParameters ?? new List<string>();
	}

	// the type's name as declared, without its namespace
	public string ClassName { get; }

	// the names of the type's type parameters, as declared
	public IReadOnlyList<string> TypeParameters { get; }

	// the interfaces of the base list
	public IReadOnlyList<InterfaceWithType> Interfaces
	{
		get { return interfaces; }
	}

	// the base class scan has recorded the base class's members for this type
	public bool BaseClassResolved { get; private set; }

	public void AddInterface(InterfaceWithType implementedInterface)
	{
		interfaces.Add(implementedInterface);
	}

	// the indexers the declaration scan finds, by the type of the value each gives
	public IReadOnlyList<IndexerEntry> Indexers
	{
		get { return indexers; }
	}

	public void AddIndexer(string typeName)
	{
		indexers.Add(new IndexerEntry(typeName));
	}

	/// <summary>
	/// Once set, the flag is never cleared by this type.
	/// </summary>
	public void MarkBaseClassResolved()
	{
		BaseClassResolved = true;
	}

	// a method: returnsArray where its return type is an array
	public void AddMethod(string name, bool hasReturn, int parameterCount, int requiredCount, bool returnsArray, CodeOrigin origin, bool isPrivate, bool isStatic)
	{
		// The base records array-ness as the suffix "[]" and a plain type as "".
		AddMethod(name, hasReturn, parameterCount, requiredCount, returnsArray ? "[]" : "", origin, false);
	}

	// a property: isArray where its type is an array
	public void AddProperty(string name, bool isArray, CodeOrigin origin, bool isPrivate)
	{
		// Array-ness is passed on as the suffix "[]", or "" for a type that is not an array.
		AddProperty(name, isArray ? "[]" : "", origin);
	}

	// a field: isArray where its type is an array
	public void AddField(string name, bool isArray, CodeOrigin origin, bool isPrivate)
	{
		AddField(name, isArray ? "[]" : "", origin);
	}
}
