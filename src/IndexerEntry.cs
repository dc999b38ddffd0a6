// an indexer of a type: the type of the value it gives, as code (type arguments and array suffix included)
internal sealed class IndexerEntry
{
	/// <summary>
	/// The type name is stored exactly as given.
	/// </summary>
	public IndexerEntry(string typeName)
	{
		TypeName = typeName;
	}

	public string TypeName { get; }
}
