// what a source line declares or is: a type header, a member, a directive, or another statement
internal enum StatementType
{
	Other,
	ClassHeader,
	StructureHeader,
	InterfaceHeader,
	RecordHeader,
	EnumHeader,
	NamespaceStatement,
	UsingDirective,
	MethodHeader,
	AbstractMethodHeader,
	PartialMethodDefinition,
	AutomaticProperty,
	CustomEventHeader,
	EventDeclaration,
	APIDeclaration,
	DelegateDeclaration,
	FieldDeclaration
}
