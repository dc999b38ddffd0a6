// where a member comes from: the user's code, a referenced assembly, or a C# or VB library
internal enum CodeOrigin
{
	UserCode,
	CustomAssemblyCode,
	CSharp,
	VB
}
