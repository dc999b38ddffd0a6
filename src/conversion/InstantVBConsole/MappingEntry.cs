internal sealed class MappingEntry
{
}
