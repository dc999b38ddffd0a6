/*
 * Reads referenced assemblies with Mono.Cecil and records their public and nested public types,
 * with their public and protected methods, properties, fields and events. Each queue runs its
 * handler on its own background thread and keeps exception messages for the caller. An assembly is
 * read on the DefinitionQueue thread, which then adds each type it read that has a base type to
 * DefinitionRequestQueue. That second thread walks the recorded base names into each type's
 * BaseChain. Both threads share baseTypeNames under the Sync lock.
 */
using System.Collections.Generic;
using Mono.Cecil;

// the type filter of the referenced assemblies: the assemblies queued on DefinitionQueue are read (their public types and
// members), then the base types of their types are resolved through DefinitionRequestQueue
internal sealed class DotNetTypeFilter : NonMemberFiltering
{
	public static DotNetTypeFilter Instance { get; } = new DotNetTypeFilter();

	private readonly Dictionary<TypeInfo, string> baseTypeNames = new Dictionary<TypeInfo, string>();

	public DefinitionQueue<string> DefinitionQueue { get; }
	public DefinitionQueue<TypeInfo> DefinitionRequestQueue { get; }

	private DotNetTypeFilter()
	{
		// ReadAssembly runs on the thread this queue starts with its first added path, so a
		// failing ReadModule ends up in the queue's errors.
		DefinitionQueue = new DefinitionQueue<string>(ReadAssembly);
		DefinitionRequestQueue = new DefinitionQueue<TypeInfo>(ResolveBaseChain);
	}

	public void Reset()
	{
		ResetFiltering();
	}

	public bool GetTypeDefinitions(string fullName, int arity, out List<TypeLuDefinition> typeDefinitions)
	{
		TypeInfo typeInfo = FindTypeInfo(fullName, arity);
		// When the type is not found, typeDefinitions is null and the result is false.
		typeDefinitions = (typeInfo == null ? null : typeInfo.TypeDefs);
		return typeInfo != null;
	}

	// the definitions of the types of the simple name in any namespace
	public bool GetTypeDefinitionsDotNet(string name, int arity, out List<TypeLuDefinition> typeDefinitions)
	{
		typeDefinitions = new List<TypeLuDefinition>();
		// Gathers the definitions of every match, so the result is false only when no type with
		// that name and arity was read.
		foreach (TypeInfo typeInfo in FindTypeInfosBySimpleName(name, arity))
			typeDefinitions.AddRange(typeInfo.TypeDefs);
		return typeDefinitions.Count > 0;
	}

	private void ReadAssembly(string path)
	{
		List<TypeInfo> typesRead = new List<TypeInfo>();
		using (ModuleDefinition module = ModuleDefinition.ReadModule(path))
		{
			foreach (TypeDefinition type in module.Types)
				ReadType(type, path, typesRead);
		}

		// the base types are resolved once the whole assembly is read
		foreach (TypeInfo typeInfo in typesRead)
			DefinitionRequestQueue.Add(typeInfo);
	}

	private void ReadType(TypeDefinition type, string path, List<TypeInfo> typesRead)
	{
		// Returning here also skips the nested types, so a nested type under a non-public type is
		// never read.
		if (!type.IsPublic && !type.IsNestedPublic)
			return;

		// Nesting '/' becomes '.', and a trailing generic tick gives the arity:
		// "System.Collections.Generic.List`1" becomes "System.Collections.Generic.List" with arity
		// 1. Text after the tick that is not a number leaves the name as it is, with arity 0.
		string absName = type.FullName.Replace('/', '.');
		int arity = 0;
		int tick = absName.LastIndexOf('`');
		if (tick > -1 && int.TryParse(absName.Substring(tick + 1), out arity))
			absName = absName.Substring(0, tick);

		TypeOrNamespaceType kind;
		// Interfaces are tested first, and enums before IsValueType, because enums are value types
		// too.
		if (type.IsInterface)
			kind = TypeOrNamespaceType.InterfaceType;
		else if (type.IsEnum)
			kind = TypeOrNamespaceType.EnumType;
		else if (type.IsValueType)
			kind = TypeOrNamespaceType.DotNetStructType;
		else if (type.BaseType != null && type.BaseType.FullName == "System.MulticastDelegate")
			kind = TypeOrNamespaceType.DelegateType;
		else
			kind = TypeOrNamespaceType.ClassType;

		TypeInfo typeInfo = new TypeInfo(absName, arity, kind);
		typeInfo.TypeDefs.Add(new TypeLuDefinition(path, type.FullName));
		AddTypeInfo(typeInfo);

		bool isModule = false;
		foreach (CustomAttribute attribute in type.CustomAttributes)
		{
			// StandardModuleAttribute marks a Visual Basic Module, whose members the segments
			// record as module members.
			if (attribute.AttributeType.Name == "StandardModuleAttribute")
				isModule = true;
		}

		int dot = absName.LastIndexOf('.');
		// The type is filed under its namespace or containing type; with no dot, the holder is ""
		// and Substring(0) keeps the whole name.
		string holder = (dot > -1 ? absName.Substring(0, dot) : "");
		AddExtractedInfo(holder, new OmissibilityInfo(new OmissibilitySegment(absName.Substring(dot + 1), "Type", false, isModule, absName), true, false, false, false, ""));

		foreach (MethodDefinition method in type.Methods)
		{
			// Constructors and accessor methods are left out because properties and events are
			// added below under their own names.
			if ((method.IsPublic || method.IsFamily) && !method.IsConstructor && !method.IsGetter && !method.IsSetter && !method.IsAddOn && !method.IsRemoveOn)
				AddMember(typeInfo, method.Name, "Method", method, isModule, type.IsInterface);
		}
		foreach (PropertyDefinition property in type.Properties)
		{
			// Takes the property's access from its getter, or from its setter when there is no
			// getter.
			MethodDefinition accessor = property.GetMethod ?? property.SetMethod;
			if (accessor != null && (accessor.IsPublic || accessor.IsFamily))
				AddMember(typeInfo, property.Name, "Property", accessor, isModule, type.IsInterface);
		}
		foreach (FieldDefinition field in type.Fields)
		{
			if (field.IsPublic || field.IsFamily)
				AddExtractedInfo(typeInfo.FullName, new OmissibilityInfo(new OmissibilitySegment(field.Name, "Field", false, isModule, absName + "." + field.Name), false, false, false, false, ""));
		}
		foreach (EventDefinition eventDefinition in type.Events)
		{
			if (eventDefinition.AddMethod != null && (eventDefinition.AddMethod.IsPublic || eventDefinition.AddMethod.IsFamily))
				AddMember(typeInfo, eventDefinition.Name, "Event", eventDefinition.AddMethod, isModule, type.IsInterface);
		}

		if (type.BaseType != null)
		{
			lock (Sync)
			{
				// Guarded by the lock because ResolveBaseChain reads this dictionary on the other
				// queue's thread.
				baseTypeNames[typeInfo] = type.BaseType.GetElementType().FullName.Replace('/', '.');
			}
			typesRead.Add(typeInfo);
		}

		foreach (TypeDefinition nestedType in type.NestedTypes)
			ReadType(nestedType, path, typesRead);
	}

	private void AddMember(TypeInfo typeInfo, string name, string memberKind, MethodDefinition method, bool isModule, bool isInterfaceMember)
	{
		List<string> parameterTypes = new List<string>();
		foreach (ParameterDefinition parameter in method.Parameters)
			parameterTypes.Add(parameter.ParameterType.FullName);

		OmissibilitySegment segment = new OmissibilitySegment(name, memberKind, !method.IsPublic, isModule, typeInfo.AbsName + "." + name);
		// Passes whether the member is an override (virtual but not a new slot), whether it hides
		// by name (not HideBySig), whether it belongs to an interface, and its parameter types
		// joined by commas.
		AddExtractedInfo(typeInfo.FullName, new OmissibilityInfo(segment, false, method.IsVirtual && !method.IsNewSlot, !method.IsHideBySig, isInterfaceMember, string.Join(",", parameterTypes)));
	}

	// the base types of the type, as far as the types read know them
	private void ResolveBaseChain(TypeInfo typeInfo)
	{
		List<string> baseChain = new List<string>();
		TypeInfo current = typeInfo;
		string baseName;
		// The cap of 64 ends the walk on a chain that never reaches a type without a recorded
		// base.
		while (current != null && baseChain.Count < 64)
		{
			lock (Sync)
			{
				// The walk ends at a type with no recorded base, such as one whose BaseType was
				// null.
				if (!baseTypeNames.TryGetValue(current, out baseName))
					break;
			}
			baseChain.Add(baseName);
			current = FindTypeInfoByFullName(baseName);
		}
		// For A deriving from B, which derives from System.Object, with B read, the chain is "B"
		// then "System.Object".
		typeInfo.BaseChain = baseChain;
	}
}
