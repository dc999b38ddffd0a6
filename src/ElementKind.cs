// the kind of collection an initializer fills
internal enum ElementKind
{
	ArrayType,
	ListType,
	DictionaryType
}
