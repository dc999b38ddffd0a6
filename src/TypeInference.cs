// what a type name says about the values its variables hold
internal static class TypeInference
{
	// whether a type name (C# or VB keyword, .NET name) is an unsigned integral type: byte, ushort, uint, ulong
	public static bool IsUnsignedType(string typeName)
	{
		// SByte, the signed types and None for an unknown name all fall to the default.
		switch (TypeNameHelper.GetDataType(typeName))
		{
			case DataType.Byte:
			case DataType.UnsignedShort:
			case DataType.UnsignedInt:
			case DataType.UnsignedLong:
				return true;
			default:
				return false;
		}
	}
}
