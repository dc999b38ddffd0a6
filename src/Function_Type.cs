// the kind of member a library or project member entry describes
internal enum Function_Type
{
	Methods,
	Properties,
	Fields
}
