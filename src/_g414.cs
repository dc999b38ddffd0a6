// how an indexed expression was indexed: array element, indexed collection item, indexer of a non-generic type, or not at all
internal enum _g414
{
	None,
	ArrayObjectType,
	_g2763,	// an item of an indexed (generic) collection
	NonGenericTypeWithIndexer
}
