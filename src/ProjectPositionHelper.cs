// where the conversion stands, as the type filters record it: the declared namespace, the type (its simple name is the
// key of its member changes) and its nesting level, from TypeScope
internal sealed class ProjectPositionHelper
{
	public static ProjectPositionHelper Instance { get; } = new ProjectPositionHelper();

	private ProjectPositionHelper()
	{
	}

	public string CurrentNamespace
	{
		get { return TypeScope.Instance.NamespaceName; }
	}

	public int CurrentLevel
	{
		get { return TypeScope.Instance.NestingDepth; }
	}

	public string GetCurrentMemberKey()
	{
		return TypeScope.Instance.GetTypeName();
	}

	// the key members of the current type are recorded under: "Namespace.Outer.Inner"
	public string MemberPosCharKey
	{
		get { return TypeScope.Instance.TypeKey; }
	}

	// the prefix of the interface members the current type implements: the enclosing types' path
	public string OmissibleIfaceMemberPrefix
	{
		get { return TypeScope.Instance.OuterTypeName; }
	}

	// the line and column of text in code (text "": the start of code)
	public void FindPosition(string code, string text, out int lineIndex, out int columnIndex)
	{
		// a text that is not found counts as the start of code, as an empty text does
		int index = (text.Length > 0 ? code.IndexOf(text, System.StringComparison.Ordinal) : 0);
		if (index < 0)
			index = 0;

		int lineStart = (index > 0 ? code.LastIndexOf('\n', index - 1) : -1);
		lineIndex = 0;
		for (int i = 0; i < index; i++)
		{
			if (code[i] == '\n')
				lineIndex++;
		}
		columnIndex = index - lineStart - 1;
	}
}
