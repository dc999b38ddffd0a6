/// <summary>
/// An empty sealed class that declares no state and no behaviour of its own.
/// </summary>
internal sealed class MappingRule
{
}
