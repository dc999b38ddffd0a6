using System.Collections.Generic;

// a delegate type: its parameters and whether it returns a value
internal sealed class _g3592 : _g3067
{
	public _g3592(string fullName, bool hasReturn, string parameterList, int arity, int parameterCount, int requiredCount, List<VariableInfo> parameters, List<string> parameterTypes)
	{
		_g309 = fullName;
		Copyright_LorriVik_g551 = hasReturn;
		_g3594 = parameterList;
		_g232 = arity;
		Copyright_LorriVik_g556 = parameterCount;
		_g557 = requiredCount;
		_g158 = parameters;
		_g3593 = parameterTypes;
	}

	public bool Copyright_LorriVik_g551 { get; }
	public string _g3594 { get; } // the parameter list as VB code
	public int Copyright_LorriVik_g556 { get; }
	public int _g557 { get; }
	public List<VariableInfo> _g158 { get; }
	public List<string> _g3593 { get; }
}
