// the member whose body the main pass is converting, for code that has no hold of the pass (LoopConverter): kept by
// MainPass as it sets its member name (MemberName), "" between members
internal sealed class MemberContext
{
	/// <summary>
	/// one shared instance; MainPass.MemberName writes to it whenever the pass's member name is set
	/// </summary>
	public static MemberContext Instance { get; } = new MemberContext();

	private MemberContext()
	{
	}

	// the member's name as the converted code has it ("" outside a member)
	public string MemberName { get; set; } = "";
}
