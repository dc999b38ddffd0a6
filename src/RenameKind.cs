// the kind of symbol a renaming token is added to
internal enum RenameKind
{
	None,
	Method,
	Local,
	Field
}
