using System.Collections.Generic;

// an interface of a referenced assembly or of the user's code: its base interfaces and members
internal sealed class InterfaceEntry : NamedEntry
{
	/// <summary>
	/// Keyed by signature rather than by name, so overloads stay apart.
	/// </summary>
	private readonly Dictionary<string, InterfaceMember> membersByName = new Dictionary<string, InterfaceMember>();

	public InterfaceEntry(string fullName, List<BaseInterface> baseInterfaces, int arity)
	{
		FullName = fullName;
		BaseInterfaces = baseInterfaces;
		Arity = arity;
	}

	public List<BaseInterface> BaseInterfaces { get; }
	public IReadOnlyDictionary<string, InterfaceMember> Methods { get { return membersByName; } }
	public HashSet<string> MemberNames { get; } = new HashSet<string>(); // the member names

	public void AddMemberName(string memberName)
	{
		MemberNames.Add(memberName);
	}

	// a member by its signature key (TypeNameConversion.BuildSignatureKey: name, parameter count and types, return type);
	// typeParameters: the member's own type parameter list
	public void AddMethod(string name, int parameterCount, List<string> parameterTypes, string returnType, List<VariableInfo> parameters, bool isProperty, bool hasGetter, bool hasSetter, string typeParameters)
	{
		string memberKey = TypeNameConversion.BuildSignatureKey(name, parameterCount, parameterTypes, returnType);
		// A second member with the same signature is ignored, and the first one is kept.
		if (!membersByName.ContainsKey(memberKey))
			membersByName.Add(memberKey, new InterfaceMember(name, parameterCount, parameterTypes, returnType, parameters, isProperty, hasGetter, hasSetter, typeParameters));
		// The name is recorded even when the signature was a duplicate.
		MemberNames.Add(name);
	}
}
