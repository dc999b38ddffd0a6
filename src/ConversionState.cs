// the state of the file being scanned or converted that the passes share: the imports of the file, and whether the
// type names the code declares and uses are gathered (TypeUsageTracker; ConversionSettings.TrackTypeUsage at the
// type name conversion)
internal static class ConversionState
{
	// on while the type names are gathered: the declaration scan and the type name conversion register them
	public static bool RecordTypeNames { get; set; }

	// the main pass of a file: the namespace imports are the file's own, as the declaration scan of it gathered them
	// (the previous file's no longer stand)
	public static void Initialize()
	{
		UsingTracker.SelectFile();
	}

	// a new file: the type names gathered for the previous one are dropped
	public static void ClearTypes()
	{
		TypeUsageTracker.Clear();
	}

	// a new file: the type names are gathered where the conversion asks for them (a web conversion registers the types
	// its code uses, as the is-operator conversion does)
	public static void LoadDefaults()
	{
		RecordTypeNames = Conversion.Session.IsWebConversion;
	}

	// a new source line: the line a previous step recorded as being converted no longer stands
	public static void ResetLine()
	{
		Conversion.Session.CurrentLine = "";
	}
}
