// the block a VB line opens: If ... Then, Select Case, Do, another block, or none
internal enum _g2752
{
	None,
	IfBlock,
	SwitchBlock,
	DoWhileBlock,
	OtherBlock
}
