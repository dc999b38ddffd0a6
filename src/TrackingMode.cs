// the kind of line the second pass is handling when it tracks methods and event references
internal enum TrackingMode
{
	Statement,
	MethodHeader,
	AbstractMethodHeader,
	AutomaticProperty,
	EventDeclaration,
	Subroutine
}
