// where a type is defined: the assembly file (or the project) and the type's full name there
internal sealed class TypeLuDefinition
{
	public string Location { get; }
	public string FullName { get; }

	/// <summary>
	/// a TypeInfo keeps a list of these, so one type can have several locations.
	/// </summary>
	public TypeLuDefinition(string location, string fullName)
	{
		Location = location;
		FullName = fullName;
	}
}
