// where an open block stands: its header seen, waiting for its '{', or inside it waiting for its '}'
internal enum BlockState
{
	HeaderState,
	// the header state is the wait for the '{' (LeadingTrivia.cs and the brace handling name it either way)
	WaitingForOpeningBrace = HeaderState,
	/// <summary>
	/// It follows the alias of HeaderState, so its value is 1.
	/// </summary>
	WaitingForClosingBrace
}
