// an event of a type of a referenced assembly
internal sealed class EventEntry
{
	public EventEntry(string name, string declaringTypeName, string typeName, string typeArguments, MemberSignature signature)
	{
		Name = name;
		DeclaringTypeName = declaringTypeName;
		TypeName = typeName;
		TypeArguments = typeArguments;
		Signature = signature;
	}

	public string Name { get; }
	public string DeclaringTypeName { get; } // full name of the declaring type
	public string TypeName { get; } // the event's delegate type
	public string TypeArguments { get; } // its type arguments
	public MemberSignature Signature { get; } // the delegate's signature
}
