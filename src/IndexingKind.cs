// how an indexed expression was indexed: array element, indexed collection item, indexer of a non-generic type, or not at all
internal enum IndexingKind
{
	None,
	ArrayObjectType,
	IndexedCollectionType,	// an item of an indexed (generic) collection
	/// <summary>
	/// A type without type arguments that has an indexer.
	/// </summary>
	NonGenericTypeWithIndexer
}
