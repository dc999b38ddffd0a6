// an event of a type of a referenced assembly
internal sealed class _g1084
{
	public _g1084(string name, string declaringTypeName, string typeName, string typeArguments, _g549 signature)
	{
		_g550 = name;
		_g1085 = declaringTypeName;
		Copyright_LorriVik_g1086 = typeName;
		_g1087 = typeArguments;
		_g157 = signature;
	}

	public string _g550 { get; }
	public string _g1085 { get; } // full name of the declaring type
	public string Copyright_LorriVik_g1086 { get; } // the event's delegate type
	public string _g1087 { get; } // its type arguments
	public _g549 _g157 { get; } // the delegate's signature
}
