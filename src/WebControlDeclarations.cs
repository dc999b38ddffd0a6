using System.Collections.Generic;
using System.IO;
using System.Text;

// the server controls of the web pages (<asp:... id="..."> in a page whose Inherits names the code-behind class): their
// declarations are written for the converted code-behind classes
internal static class WebControlDeclarations
{
	private static readonly Dictionary<string, List<string>> declarationsByClass = new Dictionary<string, List<string>>();

	public static void Add(string controlName, string className, string controlTypeName)
	{
		List<string> declarations;
		// Declarations are grouped by class name, and the same declaration text is kept only once.
		if (!declarationsByClass.TryGetValue(className, out declarations))
		{
			declarations = new List<string>();
			declarationsByClass.Add(className, declarations);
		}

		string declaration = "Protected WithEvents " + controlName + " As " + controlTypeName;
		if (!declarations.Contains(declaration))
			declarations.Add(declaration);
	}

	// writes the declarations gathered to a file in the target folder; the message names the file
	public static bool WriteDeclarations(out string message)
	{
		message = "";
		// When nothing was gathered, no file is written and the result is false.
		if (declarationsByClass.Count == 0)
			return false;

		StringBuilder code = new StringBuilder();
		foreach (KeyValuePair<string, List<string>> entry in declarationsByClass)
		{
			code.Append("Partial Public Class " + entry.Key + "\r\n");
			foreach (string declaration in entry.Value)
				code.Append(Indentation.Unit + declaration + "\r\n");
			code.Append("End Class\r\n\r\n");
		}
		// Cleared once the text is built, so a second call returns false.
		declarationsByClass.Clear();

		string filePath = Path.Combine(ConsoleFolders.TargetFolder, "ControlDeclarations" + App.TargetFileExtension);
		General.PutCodeInFile(filePath, code.ToString(), new UTF8Encoding(General.IncludeUtf8Bom));
		message = "The declarations of the web pages' controls were written to " + filePath + ".";
		return true;
	}
}
