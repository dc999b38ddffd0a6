// how an expression scan left or right of a position treats what it meets
internal enum ExpressionOptions
{
	None,
	UnaryOps	// the scan reckons with unary operators (callers reading an operand)
}
