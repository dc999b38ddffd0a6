using System.Collections.Generic;

// an interface of a referenced assembly or of the user's code: its base interfaces and members
internal sealed class _g3609 : _g3067
{
	private readonly Dictionary<string, _g3595> membersByName = new Dictionary<string, _g3595>();

	public _g3609(string fullName, List<Copyright_LorriVik_g3606> baseInterfaces, int arity)
	{
		_g309 = fullName;
		BaseInterfaces = baseInterfaces;
		_g232 = arity;
	}

	public List<Copyright_LorriVik_g3606> BaseInterfaces { get; }
	public IReadOnlyDictionary<string, _g3595> _g2674 { get { return membersByName; } }
	public HashSet<string> _g3610 { get; } = new HashSet<string>(); // the member names

	public void Copyright_LorriVik_g3611(string memberName)
	{
		_g3610.Add(memberName);
	}

	// a member by its signature key (TypeNameConversion.BuildSignatureKey: name, parameter count and types, return type);
	// typeParameters: the member's own type parameter list
	public void AddMethod(string name, int parameterCount, List<string> parameterTypes, string returnType, List<VariableInfo> parameters, bool isProperty, bool hasGetter, bool hasSetter, string typeParameters)
	{
		string memberKey = TypeNameConversion.BuildSignatureKey(name, parameterCount, parameterTypes, returnType);
		if (!membersByName.ContainsKey(memberKey))
			membersByName.Add(memberKey, new _g3595(name, parameterCount, parameterTypes, returnType, parameters, isProperty, hasGetter, hasSetter, typeParameters));
		_g3610.Add(name);
	}
}
