using System.Collections.Generic;
using Mono.Cecil;
using Mono.Collections.Generic;

// reading a referenced assembly through Mono.Cecil: its types, their members (inherited ones too), parameters and type names
internal static class CecilHelper
{
	// whether the code being converted targets the .NET Framework, or .NET (Core): extension methods are kept per target;
	// code targets .NET unless its project says .NET Framework
	public static bool ConvertingDotNetFrameworkCode { get; set; }
	/// <summary>
	/// Code counts as targeting .NET by default.
	/// </summary>
	public static bool ConvertingDotNetCoreCode { get; set; } = true;

	private const string ExtensionAttribute = "System.Runtime.CompilerServices.ExtensionAttribute";

	// a static class
	public static bool IsStaticClass(TypeDefinition type)
	{
		// IL has no static modifier; a static class is emitted as abstract and sealed.
		return type.IsClass && type.IsAbstract && type.IsSealed;
	}

	// whether the type (of the full name and type parameter count given) is the target type or derives from it or implements it
	public static bool IsAssignableTo(TypeDefinition type, string fullName, int typeParameterCount, string targetName, int targetTypeParameterCount)
	{
		// The type itself counts as assignable to its own name.
		if (fullName == targetName && typeParameterCount == targetTypeParameterCount)
			return true;
		HashSet<string> seen = new HashSet<string>();
		Queue<Mono.Cecil.TypeReference> pending = new Queue<Mono.Cecil.TypeReference>();
		if (type.BaseType != null)
			pending.Enqueue(type.BaseType);
		foreach (InterfaceImplementation implementation in GetInterfaceImplementations(type))
			pending.Enqueue(implementation.InterfaceType);
		while (pending.Count > 0)
		{
			Mono.Cecil.TypeReference reference = pending.Dequeue();
			string name, typeArguments, arraySuffix;
			SplitTypeName(reference, out name, out typeArguments, out arraySuffix);
			// A constructed reference such as List<int> counts its arguments and an open one its
			// parameters, so either matches target "System.Collections.Generic.List" with count 1.
			int count = reference is GenericInstanceType instance ? instance.GenericArguments.Count : reference.GenericParameters.Count;
			if (name == targetName && count == targetTypeParameterCount)
				return true;
			// The name is compared before this check, so a repeated reference still matches; the
			// set only stops walking the same type twice.
			if (!seen.Add(reference.FullName))
				continue;
			TypeDefinition definition = ResolveType(reference);
			// Where a type cannot be resolved, its bases are not walked, so the result may be
			// false though the type does derive from the target.
			if (definition == null)
				continue;
			if (definition.BaseType != null)
				pending.Enqueue(definition.BaseType);
			foreach (InterfaceImplementation implementation in GetInterfaceImplementations(definition))
				pending.Enqueue(implementation.InterfaceType);
		}
		return false;
	}

	// a class marked as holding extension methods
	public static bool IsExtensionClass(TypeDefinition type)
	{
		return HasAttribute(type.CustomAttributes, ExtensionAttribute);
	}

	// an extension method
	public static bool IsExtensionMethod(MethodDefinition method)
	{
		return HasAttribute(method.CustomAttributes, ExtensionAttribute);
	}

	// a 'params' parameter
	public static bool IsParamArray(ParameterDefinition parameter)
	{
		return HasAttribute(parameter.CustomAttributes, "System.ParamArrayAttribute");
	}

	private static bool HasAttribute(Collection<CustomAttribute> attributes, string fullName)
	{
		foreach (CustomAttribute attribute in attributes)
		{
			if (attribute.AttributeType.FullName == fullName)
				return true;
		}
		return false;
	}

	// a name without its type parameter count marker (List`1 -> List)
	public static string StripArityMarker(string name)
	{
		int tick = name.IndexOf('`');
		return tick > -1 ? name.Substring(0, tick) : name;
	}

	// a delegate type
	public static bool DelegateType(TypeDefinition type, string name)
	{
		// An empty name never counts as a delegate, whatever the base type.
		return type.BaseType != null && (type.BaseType.FullName == "System.MulticastDelegate" || type.BaseType.FullName == "System.Delegate") && name.Length > 0;
	}

	// splits a type into its name (namespace-qualified, without the type parameter count marker), its type arguments ("<A, B>") and its array part ("[]", "[,]")
	public static void SplitTypeName(Mono.Cecil.TypeReference type, out string name, out string typeArguments, out string arraySuffix)
	{
		arraySuffix = "";
		// Arrays, by-ref, pointer and modifier wrappers are peeled off, but only arrays add to the
		// suffix: rank 1 gives "[]" and rank 2 gives "[,]".
		while (type is ArrayType || type is ByReferenceType || type is PointerType || type is RequiredModifierType || type is OptionalModifierType)
		{
			if (type is ArrayType array)
				arraySuffix += "[" + new string(',', array.Rank - 1) + "]";
			type = ((TypeSpecification)type).ElementType;
		}
		typeArguments = "";
		if (type is GenericInstanceType instance)
		{
			List<string> arguments = new List<string>();
			foreach (Mono.Cecil.TypeReference argument in instance.GenericArguments)
			{
				string argumentName, argumentTypeArguments, argumentArraySuffix;
				SplitTypeName(argument, out argumentName, out argumentTypeArguments, out argumentArraySuffix);
				arguments.Add(argumentName + argumentTypeArguments + argumentArraySuffix);
			}
			typeArguments = "<" + string.Join(", ", arguments) + ">";
			// The name is read from the open generic, so List<int> yields
			// "System.Collections.Generic.List" with "<int>".
			type = instance.ElementType;
		}
		else if (type.HasGenericParameters && !(type is GenericParameter))
		{
			List<string> parameters = new List<string>();
			foreach (GenericParameter parameter in type.GenericParameters)
				parameters.Add(parameter.Name);
			typeArguments = "<" + string.Join(", ", parameters) + ">";
		}
		if (type is GenericParameter)
			name = type.Name;
		else if (type.IsNested)
		{
			string declaringName, declaringTypeArguments, declaringArraySuffix;
			SplitTypeName(type.DeclaringType, out declaringName, out declaringTypeArguments, out declaringArraySuffix);
			// A nested type takes its declaring type's name joined by '.', with the declaring
			// type's arguments dropped, so Ns.Outer`1/Inner gives "Ns.Outer.Inner".
			name = declaringName + "." + StripArityMarker(type.Name);
		}
		else
			name = type.Namespace.Length > 0 ? type.Namespace + "." + StripArityMarker(type.Name) : StripArityMarker(type.Name);
	}

	// the default value of an optional parameter as code
	public static string GetDefaultValueCode(ParameterDefinition parameter)
	{
		// An optional parameter without a stored constant is given Nothing.
		if (!parameter.HasConstant)
			return "Nothing";
		object value = parameter.Constant;
		if (value == null)
			return "Nothing";
		if (value is string text)
			return "\"" + text.Replace("\"", "\"\"") + "\"";
		if (value is bool flag)
			return flag ? "True" : "False";
		if (value is char character)
			return "\"" + (character == '"' ? "\"\"" : character.ToString()) + "\"c";
		// Invariant culture keeps 1.5 from being written as 1,5.
		return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	// the accessor that tells a property's access: the getter, or else the setter
	public static MethodDefinition GetAccessor(PropertyDefinition property, out bool hasGetter, out bool hasSetter)
	{
		hasGetter = property.GetMethod != null;
		hasSetter = property.SetMethod != null;
		// The getter is returned when there is one.
		return property.GetMethod ?? property.SetMethod;
	}

	// the position of a type parameter of the declaring type, or -1
	public static int GetTypeParameterIndex(Mono.Cecil.TypeReference type, TypeDefinition declaringType)
	{
		// Only type-level parameters are looked up; a method's type parameter gives -1.
		if (type is GenericParameter parameter && parameter.Type == GenericParameterType.Type)
		{
			for (int index = 0; index < declaringType.GenericParameters.Count; index++)
			{
				if (declaringType.GenericParameters[index].Name == parameter.Name)
					return index;
			}
		}
		return -1;
	}

	// the position of a type parameter that a delegate's Invoke parameter has as its type, or -1
	public static int GetInvokeTypeParameterIndex(Mono.Cecil.TypeReference type, MethodDefinition invoke)
	{
		if (type is GenericParameter parameter)
		{
			// A method-level parameter is looked up among Invoke's own type parameters, any other
			// among those of the delegate type.
			Collection<GenericParameter> parameters = parameter.Type == GenericParameterType.Method ? invoke.GenericParameters : invoke.DeclaringType.GenericParameters;
			for (int index = 0; index < parameters.Count; index++)
			{
				if (parameters[index].Name == parameter.Name)
					return index;
			}
		}
		return -1;
	}

	// a type's simple name and its namespace-qualified name, both without the type parameter count marker
	public static void GetTypeNames(TypeDefinition type, out string name, out string fullName)
	{
		string typeArguments, arraySuffix;
		SplitTypeName(type, out fullName, out typeArguments, out arraySuffix);
		name = StripArityMarker(type.Name);
	}

	// a type that code can name: public (a nested type in public types), and not made by the compiler
	public static bool IsPublicType(TypeDefinition type)
	{
		// Compiler-made types have '<' in their names, as in closure classes.
		if (type.Name.IndexOf('<') > -1)
			return false;
		while (type.IsNested)
		{
			// Any non-public enclosing type hides the nested type.
			if (!type.IsNestedPublic)
				return false;
			type = type.DeclaringType;
		}
		return type.IsPublic;
	}

	public static void GetPassingMode(ParameterDefinition parameter, out bool isByRef, out bool isOut)
	{
		isOut = parameter.IsOut;
		// In IL an out parameter is also by-ref; isByRef excludes it, so at most one of the two is
		// set.
		isByRef = parameter.ParameterType.IsByReference && !isOut;
	}

	// whether a parameter's type is, or has as a type argument, a type parameter: its position among the type's (first, third) or the method's (second, fourth) type parameters
	public static bool UsesTypeParameter(ParameterDefinition parameter, string typeName, string typeArguments, string arraySuffix, Collection<GenericParameter> methodGenericParameters, Collection<GenericParameter> typeGenericParameters, out int first, out int second, out int third, out int fourth)
	{
		first = IndexOf(typeName, typeGenericParameters);
		second = IndexOf(typeName, methodGenericParameters);
		third = -1;
		fourth = -1;
		// "<>" alone has length 2 and holds no arguments.
		if (typeArguments.Length > 2)
		{
			foreach (string argument in typeArguments.Substring(1, typeArguments.Length - 2).Split(','))
			{
				// Array marks are cut off so "T[]" matches the parameter T; only the first match
				// in each list is kept.
				string argumentName = argument.Trim().TrimEnd('[', ']', ',');
				if (third == -1)
					third = IndexOf(argumentName, typeGenericParameters);
				if (fourth == -1)
					fourth = IndexOf(argumentName, methodGenericParameters);
			}
		}
		return first > -1 || second > -1 || third > -1 || fourth > -1;
	}

	private static int IndexOf(string name, Collection<GenericParameter> parameters)
	{
		// A null list of parameters finds nothing.
		if (parameters == null)
			return -1;
		for (int index = 0; index < parameters.Count; index++)
		{
			if (parameters[index].Name == name)
				return index;
		}
		return -1;
	}

	// the definition of a referenced type, or null where its assembly cannot be read
	public static TypeDefinition ResolveType(Mono.Cecil.TypeReference type)
	{
		try
		{
			// Resolve throws when the assembly cannot be found; the caller gets null instead.
			return type.Resolve();
		}
		catch (AssemblyResolutionException)
		{
			return null;
		}
	}

	// the type and its base types, the type first
	private static List<TypeDefinition> TypeAndBaseTypes(TypeDefinition type)
	{
		List<TypeDefinition> types = new List<TypeDefinition>();
		// The Contains check stops the walk if resolving ever leads back to a type already listed.
		while (type != null && !types.Contains(type))
		{
			types.Add(type);
			type = type.BaseType == null ? null : ResolveType(type.BaseType);
		}
		return types;
	}

	// properties, the inherited ones too where the type does not declare one of that name
	public static List<PropertyDefinition> GetAllProperties(TypeDefinition type)
	{
		List<PropertyDefinition> properties = new List<PropertyDefinition>();
		HashSet<string> names = new HashSet<string>();
		foreach (TypeDefinition current in TypeAndBaseTypes(type))
		{
			foreach (PropertyDefinition property in current.Properties)
			{
				// The key is name plus parameter count, so indexers of different counts are all
				// kept; the derived type comes first, so its member hides a base one.
				if (names.Add(property.Name + "/" + property.Parameters.Count))
					properties.Add(property);
			}
		}
		return properties;
	}

	// methods, the inherited ones too where the type does not declare one of that signature
	public static List<MethodDefinition> GetAllMethods(TypeDefinition type)
	{
		List<MethodDefinition> methods = new List<MethodDefinition>();
		HashSet<string> signatures = new HashSet<string>();
		foreach (TypeDefinition current in TypeAndBaseTypes(type))
		{
			foreach (MethodDefinition method in current.Methods)
			{
				// Base type constructors are not members of this type and are skipped.
				if (current != type && method.IsConstructor)
					continue;
				// The signature leaves out the return type, so a derived method hides any base
				// method with the same parameter types.
				string signature = method.Name + "(";
				foreach (ParameterDefinition parameter in method.Parameters)
					signature += parameter.ParameterType.FullName + ",";
				if (signatures.Add(signature))
					methods.Add(method);
			}
		}
		return methods;
	}

	public static List<FieldDefinition> GetAllFields(TypeDefinition type)
	{
		List<FieldDefinition> fields = new List<FieldDefinition>();
		HashSet<string> names = new HashSet<string>();
		foreach (TypeDefinition current in TypeAndBaseTypes(type))
		{
			foreach (FieldDefinition field in current.Fields)
			{
				// Fields are matched by name only, so a derived field hides any base field of that
				// name.
				if (names.Add(field.Name))
					fields.Add(field);
			}
		}
		return fields;
	}

	public static List<EventDefinition> GetAllEvents(TypeDefinition type)
	{
		List<EventDefinition> events = new List<EventDefinition>();
		HashSet<string> names = new HashSet<string>();
		foreach (TypeDefinition current in TypeAndBaseTypes(type))
		{
			foreach (EventDefinition eventDefinition in current.Events)
			{
				if (names.Add(eventDefinition.Name))
					events.Add(eventDefinition);
			}
		}
		return events;
	}

	public static Collection<InterfaceImplementation> GetInterfaceImplementations(TypeDefinition type)
	{
		return type.Interfaces;
	}

	// the names of the default members (indexers) of the type and its base types
	public static List<string> GetDefaultMemberNames(TypeDefinition type)
	{
		List<string> names = new List<string>();
		foreach (TypeDefinition current in TypeAndBaseTypes(type))
		{
			foreach (CustomAttribute attribute in current.CustomAttributes)
			{
				// Only the single string argument form is read; names may repeat across base
				// types.
				if (attribute.AttributeType.FullName == "System.Reflection.DefaultMemberAttribute" && attribute.ConstructorArguments.Count == 1 && attribute.ConstructorArguments[0].Value is string name)
					names.Add(name);
			}
		}
		return names;
	}

	// the types of the assembly that code can name, nested ones too
	public static IEnumerable<TypeDefinition> GetPublicTypes(AssemblyDefinition assembly)
	{
		foreach (ModuleDefinition module in assembly.Modules)
		{
			// GetTypes includes nested types, which IsPublicType then filters.
			foreach (TypeDefinition type in module.GetTypes())
			{
				if (IsPublicType(type))
					yield return type;
			}
		}
	}

	// the parameters of a method as parameter entries
	public static List<VariableInfo> GetParameterEntries(Collection<ParameterDefinition> parameters, Collection<GenericParameter> methodGenericParameters, Collection<GenericParameter> typeGenericParameters, out int requiredCount, out bool hasParamArray)
	{
		requiredCount = 0;
		hasParamArray = false;
		List<VariableInfo> entries = new List<VariableInfo>();
		foreach (ParameterDefinition parameter in parameters)
		{
			string typeName, typeArguments, arraySuffix;
			SplitTypeName(parameter.ParameterType, out typeName, out typeArguments, out arraySuffix);
			int first, second, third, fourth;
			UsesTypeParameter(parameter, typeName, typeArguments, arraySuffix, methodGenericParameters, typeGenericParameters, out first, out second, out third, out fourth);
			bool isParamArray = IsParamArray(parameter);
			hasParamArray |= isParamArray;
			// Optional and params parameters are not counted as required.
			if (!parameter.IsOptional && !isParamArray)
				requiredCount++;
			bool isByRef, isOut;
			GetPassingMode(parameter, out isByRef, out isOut);
			// A default value is given only for optional parameters, an empty string otherwise.
			entries.Add(new VariableInfo(parameter.Name, TypeNameConversion.ConvertTypeName(TypeNameHelper.GetTypeKeyword(typeName)), ExpressionHelper.Convert_Suffix(arraySuffix), GenericArguments.ConvertToVB(typeArguments), parameter.IsOptional ? GetDefaultValueCode(parameter) : "", isByRef, isOut, new TypeReference(first, second, third, fourth), isParamArray));
		}
		return entries;
	}
}
