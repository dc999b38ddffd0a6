// the signature of a member as a call matches it: name, whether it returns a value, its kind, parameter counts
internal sealed class _g549
{
	public _g549(string name, bool hasReturn, bool isVariable, bool isProperty, int parameterCount, int paramArrayIndex, bool hasParamArray, bool isStatic, bool isGeneric)
	{
		Name = name;
		ReturnsValue = hasReturn;
		_g552 = isVariable;
		IsProperty = isProperty;
		IsStatic = isStatic;
		ParameterCount = parameterCount;
		RequiredParameterCount = paramArrayIndex;
		_g558 = hasParamArray;
		_g559 = isGeneric;
	}

	public string Name { get; }
	public bool ReturnsValue { get; } // returns a value
	public bool _g552 { get; } // a variable (field or event), not called
	public bool IsProperty { get; } // a property
	public bool IsStatic { get; } // shared (static)
	public int ParameterCount { get; } // parameter count
	public int RequiredParameterCount { get; } // required parameter count: where a ParamArray starts
	public bool _g558 { get; } // the last parameter is a ParamArray
	public bool _g559 { get; } // generic: its type depends on the method's type parameters

	public string _g560 { get; private set; } = ""; // an extension method's receiver type
	public string _g561 { get; private set; } = ""; // its array suffix

	// an extension method: the type it extends (its first parameter's)
	public void _g562(string receiverType, string receiverSuffix)
	{
		_g560 = receiverType;
		_g561 = receiverSuffix;
	}
}
