// the signature of a member as a call matches it: name, whether it returns a value, its kind, parameter counts
internal sealed class MemberSignature
{
	public MemberSignature(string name, bool hasReturn, bool isVariable, bool isProperty, int parameterCount, int paramArrayIndex, bool hasParamArray, bool isStatic, bool isGeneric)
	{
		Name = name;
		ReturnsValue = hasReturn;
		IsVariable = isVariable;
		IsProperty = isProperty;
		IsStatic = isStatic;
		ParameterCount = parameterCount;
		// The ParamArray's zero-based index doubles as the count of parameters before it: for (a,
		// b, ParamArray c) it is 2.
		RequiredParameterCount = paramArrayIndex;
		HasParamArray = hasParamArray;
		IsGeneric = isGeneric;
	}

	public string Name { get; }
	public bool ReturnsValue { get; } // returns a value
	public bool IsVariable { get; } // a variable (field or event), not called
	public bool IsProperty { get; } // a property
	public bool IsStatic { get; } // shared (static)
	public int ParameterCount { get; } // parameter count
	public int RequiredParameterCount { get; } // required parameter count: where a ParamArray starts
	public bool HasParamArray { get; } // the last parameter is a ParamArray
	public bool IsGeneric { get; } // generic: its type depends on the method's type parameters

	/// <summary>
	/// Both receiver fields start empty, not null, so members that are not extensions read as "".
	/// </summary>
	public string ExtensionReceiverType { get; private set; } = ""; // an extension method's receiver type
	public string ExtensionReceiverSuffix { get; private set; } = ""; // its array suffix

	// an extension method: the type it extends (its first parameter's)
	public void SetExtensionReceiver(string receiverType, string receiverSuffix)
	{
		ExtensionReceiverType = receiverType;
		ExtensionReceiverSuffix = receiverSuffix;
	}
}
