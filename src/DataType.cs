// a built-in type an expression, a literal or a declaration has; None when it is no built-in type
internal enum DataType
{
	None,
	Int,
	UnsignedInt,
	Long,
	UnsignedLong,
	Short,
	UnsignedShort,
	Boolean,
	String,
	Double,
	Float,
	Char,
	Date,
	Byte,
	SByte,
	Decimal,
	Object,
	IntPtr,
	UIntPtr
}
