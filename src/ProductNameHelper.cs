using System;
using System.IO;

internal static class ProductNameHelper
{
	// a project file in the target language, as the converter writes it
	public static bool IsConvertedProjectFile(string path)
	{
		string extension = Path.GetExtension(path);
		// Either the target project extension or the fixed alternate one for the target language
		// counts, ignoring case.
		return string.Equals(extension, App.TargetProjectExtension, StringComparison.OrdinalIgnoreCase) || string.Equals(extension, (App.TargetIsVB ? ".vbdproj" : ".csdproj"), StringComparison.OrdinalIgnoreCase);
	}
}
