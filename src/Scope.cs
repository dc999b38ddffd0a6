// how far a search or a reference reaches: within the method, the class, or everywhere
internal enum Scope
{
	Local,
	ClassLevel,
	Global
}
