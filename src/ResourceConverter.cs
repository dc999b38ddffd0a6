using System.Collections.Generic;
using System.IO;
using System.Text;

// a project's resource files (.resx) in the target folder: the code files they name get the target extension
internal static class ResourceConverter
{
	/// <summary>
	/// resourceFolders runs parallel to resourceFiles by index; an empty folder entry writes into
	/// targetFolder itself
	/// </summary>
	public static void ConvertResources(List<string> resourceFiles, string targetFolder, List<string> resourceFolders)
	{
		for (int i = 0; i < resourceFiles.Count; i++)
		{
			string text;
			Encoding encoding;
			General.GetCodeFromFile(resourceFiles[i], out text, out encoding);

			// plain replacement anywhere in the text, lower-case form then upper-case; mixed case
			// stays
			text = text.Replace(App.SourceFileExtension, App.TargetFileExtension);
			text = text.Replace(App.SourceFileExtension.ToUpper(), App.TargetFileExtension.ToUpper());

			string folder = (resourceFolders[i].Length > 0 ? Path.Combine(targetFolder, resourceFolders[i]) : targetFolder);
			General.PutCodeInFile(Path.Combine(folder, Path.GetFileName(resourceFiles[i])), text, encoding);
		}
	}
}
