using System.Collections.Generic;

// a method or property of an interface
internal sealed class InterfaceMember
{
	public InterfaceMember(string name, int parameterCount, List<string> parameterTypes, string returnType, List<VariableInfo> parameters, bool isProperty, bool hasGetter, bool hasSetter, string typeParameters)
	{
		MemberName = name;
		ParameterCount = parameterCount;
		// Default values come in parameter order. If parameters is null this stays null rather
		// than becoming an empty list.
		SubstitutionParameters = parameters == null ? null : parameters.ConvertAll(parameter => parameter.DefaultValue);
		FirstTypeArgument = typeParameters;
		ReturnType = returnType;
		IsProperty = isProperty;
		// A property never counts as returning a value, whatever its type. Only the exact text
		// "Void" marks a Sub.
		ReturnsValue = !isProperty && returnType != "Void";
		HasGetter = hasGetter;
		HasSetter = hasSetter;
		IsParameterizedProperty = isProperty && parameterCount > 0;
		List<string> declarations = new List<string>();
		List<string> names = new List<string>();
		if (parameters != null)
		{
			foreach (VariableInfo parameter in parameters)
			{
				// out parameters become ByRef as well, e.g. "ByRef x As Integer".
				declarations.Add((parameter.IsByRef || parameter.IsOut ? "ByRef " : "ByVal ") + parameter.Name + " As " + parameter.TypeName + parameter.TypeArguments + parameter.TypeSuffix);
				names.Add(parameter.Name);
			}
		}
		// Both strings are "" when there are no parameters.
		ParameterDeclarations = string.Join(", ", declarations);
		ParameterNames = string.Join(", ", names);
	}

	public string MemberName { get; }
	public int ParameterCount { get; }
	public List<string> SubstitutionParameters { get; } // the default value of each parameter, "" for one without
	public string FirstTypeArgument { get; } // the member's type parameter list (TypeParameters.Extract)
	public string ReturnType { get; } // the return or property type
	public bool IsProperty { get; } // a property
	public bool ReturnsValue { get; } // a method that returns a value (a Function)
	public bool HasGetter { get; }
	public bool HasSetter { get; }
	public bool IsParameterizedProperty { get; } // a property with parameters
	public string ParameterDeclarations { get; } // the parameters as VB declarations
	public string ParameterNames { get; } // the parameter names as arguments
}
