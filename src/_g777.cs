// where an open block stands: its header seen, waiting for its '{', or inside it waiting for its '}'
internal enum _g777
{
	HeaderState,
	WaitingForOpeningBrace,
	WaitingForClosingBrace
}
