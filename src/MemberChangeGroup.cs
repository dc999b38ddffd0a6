using System.Collections.Generic;

// the member changes of one type: the namespace it is declared in and its nesting level
internal class MemberChangeGroup
{
	/// <summary>
	/// changes are kept in the order they were added; MemberChanges is a read-only view of this
	/// same list, so later additions show through it
	/// </summary>
	private readonly List<MemberChangeProperties> memberChanges = new List<MemberChangeProperties>();

	public string NamespaceName { get; }
	public int Level { get; }

	public MemberChangeGroup(string namespaceName, int level)
	{
		NamespaceName = namespaceName;
		Level = level;
	}

	public IReadOnlyList<MemberChangeProperties> MemberChanges
	{
		get { return memberChanges; }
	}

	public void AddMemberChange(MemberChangeProperties memberChange)
	{
		memberChanges.Add(memberChange);
	}
}
