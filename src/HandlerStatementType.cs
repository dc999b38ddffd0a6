// an event wireup statement: AddHandler (+=) or RemoveHandler (-=)
internal enum HandlerStatementType
{
	AddHandlerStatement,
	RemoveHandlerStatement
}
