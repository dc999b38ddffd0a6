// a change made to a member of a type while the type was converted (its range in the converted text, its new code)
internal sealed class MemberChangeProperties
{
	public string MemberName { get; }
	public int StartIndex { get; }
	public int EndIndex { get; }
	public string MemberCode { get; }
	public int LineIndex { get; }
	public bool IsShared { get; }
	public bool IsField { get; }

	// the namespace the member is reached through, once known
	public string FieldNamespace { get; private set; } = "";

	/// <summary>
	/// every value but FieldNamespace is fixed here
	/// </summary>
	public MemberChangeProperties(string memberName, int startIndex, int endIndex, string memberCode, int lineIndex, bool isShared, bool isField)
	{
		MemberName = memberName;
		StartIndex = startIndex;
		EndIndex = endIndex;
		MemberCode = memberCode;
		LineIndex = lineIndex;
		IsShared = isShared;
		IsField = isField;
	}

	/// <summary>
	/// the only value that changes after construction; "" until this is called
	/// </summary>
	public void SetFieldNamespace(string namespaceName)
	{
		FieldNamespace = namespaceName;
	}
}
