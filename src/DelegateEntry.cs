using System.Collections.Generic;

// a delegate type: its parameters and whether it returns a value
internal sealed class DelegateEntry : NamedEntry
{
	/// <summary>
	/// The lists are stored by reference, so later changes the caller makes to them show through
	/// here.
	/// </summary>
	public DelegateEntry(string fullName, bool hasReturn, string parameterList, int arity, int parameterCount, int requiredCount, List<VariableInfo> parameters, List<string> parameterTypes)
	{
		FullName = fullName;
		ReturnsValue = hasReturn;
		ParameterList = parameterList;
		Arity = arity;
		ParameterCount = parameterCount;
		RequiredParameterCount = requiredCount;
		Parameters = parameters;
		ParameterTypes = parameterTypes;
	}

	public bool ReturnsValue { get; }
	public string ParameterList { get; } // the parameter list as VB code
	public int ParameterCount { get; }
	/// <summary>
	/// At most ParameterCount, counting the parameters that must be passed.
	/// </summary>
	public int RequiredParameterCount { get; }
	public List<VariableInfo> Parameters { get; }
	public List<string> ParameterTypes { get; }
}
