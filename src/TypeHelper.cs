using System;
using System.Collections.Generic;

// what a type name tells of its values
internal static class TypeHelper
{
	// the VB names of the built-in value types
	private static readonly HashSet<string> VBValueTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Integer", "UInteger", "Long", "ULong", "Short", "UShort", "Boolean", "Double", "Single", "Char", "Date", "Byte", "SByte", "Decimal" };

	// whether a built-in type name (C#, VB or .NET: "int", "Integer", "System.Int32") or a nullable type names a value type
	public static bool IsValueType(string typeName)
	{
		typeName = typeName.Trim();
		// VB names are checked first because GetDotNetName knows only C# keywords; any nullable
		// name counts as a value type, whatever it wraps.
		if (VBValueTypes.Contains(typeName) || TypeNameHelper.IsNullableType(typeName))
		{
			return true;
		}

		string dotNetName = TypeNameHelper.GetDotNetName(typeName);
		if (dotNetName.Length == 0)
		{
			// a name that is not a C# keyword is tried as a .NET name, so "Int32" is looked up as
			// "System.Int32".
			dotNetName = typeName.StartsWith("System.", StringComparison.Ordinal) ? typeName : "System." + typeName;
		}

		DataType type = TypeNameHelper.GetDataTypeFromDotNetName(dotNetName);
		// None, String and Object give false.
		return type != DataType.None && type != DataType.String && type != DataType.Object;
	}
}
