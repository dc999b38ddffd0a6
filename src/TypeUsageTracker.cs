using System;
using System.Collections.Generic;

// the type names the converted code names, gathered while ConversionSettings.TrackTypeUsage is on
internal static class TypeUsageTracker
{
	/// <summary>
	/// Ordinal: names differing only in case are kept apart.
	/// </summary>
	private static readonly HashSet<string> usedTypes = new HashSet<string>(StringComparer.Ordinal);

	public static void Register(string typeName)
	{
		// An empty name is not recorded.
		if (typeName.Length > 0)
		{
			usedTypes.Add(typeName);
		}
	}

	// a new file: the names gathered for the previous one are dropped
	public static void Clear()
	{
		usedTypes.Clear();
	}
}
