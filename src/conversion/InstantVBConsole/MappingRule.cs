internal sealed class MappingRule
{
}
