using System.Collections.Generic;

// a method or property of an interface
internal sealed class _g3595
{
	public _g3595(string name, int parameterCount, List<string> parameterTypes, string returnType, List<VariableInfo> parameters, bool isProperty, bool hasGetter, bool hasSetter, string typeParameters)
	{
		Copyright_LorriVik_g3596 = name;
		ParameterCount = parameterCount;
		SubstitutionParameters = parameters == null ? null : parameters.ConvertAll(parameter => parameter.DefaultValue);
		FirstTypeArgument = typeParameters;
		_g3599 = returnType;
		_g553 = isProperty;
		Copyright_LorriVik_g551 = !isProperty && returnType != "Void";
		_g3600 = hasGetter;
		Copyright_LorriVik_g3601 = hasSetter;
		_g3602 = isProperty && parameterCount > 0;
		List<string> declarations = new List<string>();
		List<string> names = new List<string>();
		if (parameters != null)
		{
			foreach (VariableInfo parameter in parameters)
			{
				declarations.Add((parameter.IsByRef || parameter.IsOut ? "ByRef " : "ByVal ") + parameter.Name + " As " + parameter.TypeName + parameter.TypeArguments + parameter.TypeSuffix);
				names.Add(parameter.Name);
			}
		}
		_g3604 = string.Join(", ", declarations);
		_g3605 = string.Join(", ", names);
	}

	public string Copyright_LorriVik_g3596 { get; }
	public int ParameterCount { get; }
	public List<string> SubstitutionParameters { get; } // the default value of each parameter, "" for one without
	public string FirstTypeArgument { get; } // the member's type parameter list (TypeParameters.Extract)
	public string _g3599 { get; } // the return or property type
	public bool _g553 { get; } // a property
	public bool Copyright_LorriVik_g551 { get; } // a method that returns a value (a Function)
	public bool _g3600 { get; }
	public bool Copyright_LorriVik_g3601 { get; }
	public bool _g3602 { get; } // a property with parameters
	public string _g3604 { get; } // the parameters as VB declarations
	public string _g3605 { get; } // the parameter names as arguments
}
