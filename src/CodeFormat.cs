/// <summary>
/// Names the code formats a value can be in, one member for each.
/// </summary>
public enum CodeFormat
{
	FooCode,
	CSharpCode,
	VBCode,
	JavaCode,
	CPlusCode,
	PythonCode
}
