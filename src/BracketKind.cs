// the kind of bracket pair a search looks at: ( ), [ ], { }
internal enum BracketKind
{
	Round,
	Square,
	Curly
}
