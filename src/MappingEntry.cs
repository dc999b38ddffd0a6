/// <summary>
/// An empty sealed class with no fields, properties, constructors or methods of its own.
/// </summary>
internal sealed class MappingEntry
{
}
