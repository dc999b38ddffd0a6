// the block a VB line opens: If ... Then, Select Case, Do, another block, or none
internal enum StatementPosition
{
	None,
	IfBlock,
	SwitchBlock,
	DoWhileBlock,
	/// <summary>
	/// Any block other than If, Select Case and Do.
	/// </summary>
	OtherBlock
}
