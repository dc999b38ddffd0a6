// one segment of a name a filter knows (the member a name starts with, or the top-level member it belongs to)
internal sealed class OmissibilitySegment
{
	public string Name { get; }
	public string MemberKind { get; }

	// not visible outside its type (private, or compiler-generated)
	public bool IsHidden { get; }

	// the qualifier before the name can be left out in the converted project: the name is reachable without it
	public bool IsOmissibleToProject { get; }

	// the key of the member with its declaring type: "Namespace.Type.Member"
	public string AbsSymbolKey { get; set; }

	/// <summary>
	/// AbsSymbolKey alone can change after construction; OmissibilityInfo.UpdateKey sets it
	/// </summary>
	public OmissibilitySegment(string name, string memberKind, bool isHidden, bool isOmissibleToProject, string absSymbolKey)
	{
		Name = name;
		MemberKind = memberKind;
		IsHidden = isHidden;
		IsOmissibleToProject = isOmissibleToProject;
		AbsSymbolKey = absSymbolKey;
	}
}
