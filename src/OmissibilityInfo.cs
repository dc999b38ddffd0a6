using System.Collections.Generic;

// a member a filter knows under its declaring type, or inherited by a derived type (then pending until marked)
internal sealed class OmissibilityInfo
{
	public OmissibilitySegment Seg0Info { get; }
	public OmissibilitySegment Lvl0Member { get; private set; }
	public bool IncOnlyTypes { get; }
	public bool IsOverride { get; }
	public bool IsShadowed { get; }
	public bool IsInterfaceMember { get; }

	// the parameter types, comma-separated
	public string Signature { get; }

	// the types that inherit the member
	public List<string> InheritingTypes { get; } = new List<string>();

	public bool IsPending { get; private set; }
	private string qualifiedName = "";

	public OmissibilityInfo(OmissibilitySegment seg0Info, bool incOnlyTypes, bool isOverride, bool isShadowed, bool isInterfaceMember, string signature)
	{
		Seg0Info = seg0Info;
		// Lvl0Member is Seg0Info itself until CreateInherited gives an inherited copy a segment of
		// its own
		Lvl0Member = seg0Info;
		IncOnlyTypes = incOnlyTypes;
		IsOverride = isOverride;
		IsShadowed = isShadowed;
		IsInterfaceMember = isInterfaceMember;
		Signature = signature;
	}

	// the member as the derived type absName has it, derivationIndex levels below typeFullName
	public static OmissibilityInfo CreateInherited(OmissibilityInfo info, string absName, int derivationIndex, string qualifiedName, string typeFullName)
	{
		OmissibilityInfo inherited = new OmissibilityInfo(info.Seg0Info, info.IncOnlyTypes, info.IsOverride, info.IsShadowed, info.IsInterfaceMember, info.Signature);
		// a new segment, so UpdateKey on the inherited copy leaves the declaring type's segment as
		// it is; its key starts as "absName.Name"
		inherited.Lvl0Member = new OmissibilitySegment(info.Seg0Info.Name, info.Seg0Info.MemberKind, info.Seg0Info.IsHidden, info.Seg0Info.IsOmissibleToProject, absName + "." + info.Seg0Info.Name);
		inherited.qualifiedName = qualifiedName;
		inherited.InheritingTypes.Add(typeFullName);
		// pending until MarkInherited is called
		inherited.IsPending = true;
		return inherited;
	}

	public void MarkInherited()
	{
		IsPending = false;
	}

	// the member's key follows the qualified name it is inherited under
	public void UpdateKey()
	{
		// only an inherited copy has a qualified name; its key then becomes "qualifiedName.Name",
		// e.g. "N.Derived.Run"
		if (qualifiedName.Length > 0)
			Lvl0Member.AbsSymbolKey = qualifiedName + "." + Seg0Info.Name;
	}
}
