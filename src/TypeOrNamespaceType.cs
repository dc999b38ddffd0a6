// the kind of a declared or referenced type
internal enum TypeOrNamespaceType
{
	ClassType,
	DotNetStructType,
	EnumType,
	/// <summary>
	/// TrackExternalType records every referenced type it registers with this kind.
	/// </summary>
	InterfaceType,
	DelegateType	// a delegate type (a reference type whose IsDelegate is set)
}
