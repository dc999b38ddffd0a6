/*
 * Scans every code file of the current conversion for type declarations and reports names that
 * differ only in case. The message lists each clash, and the result tells whether there were any.
 */
using System.Collections.Generic;
using System.Text;

// C# tells names apart by case, VB does not: types of one project whose names differ only in case cannot stand in VB
internal static class CLIDetector
{
	private static readonly string[] TypeKeywords = { "class", "struct", "interface", "enum", "record" };

	public static bool HasCliIncompatibility(out string message)
	{
		// The first spelling seen is kept under a case-blind key. "Foo" then "FOO" records "Foo
		// and FOO", while the same spelling twice is no clash.
		Dictionary<string, string> typeNames = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		StringBuilder clashes = new StringBuilder();
		foreach (string file in Conversion.Session.CodeFiles)
		{
			string code;
			General.GetCodeFromFile(file, out code);
			foreach (string keyword in TypeKeywords)
			{
				int position = -1;
				// Each search resumes one past the last match, so every occurrence is visited
				// once.
				while ((position = StringHelper.IndexOfWord(code, keyword, position + 1)) > -1)
				{
					string name = IdentifierHelper.GetWordAfter(code, position + keyword.Length);
					string existing;
					if (name.Length == 0)
						continue;
					if (!typeNames.TryGetValue(name, out existing))
						typeNames.Add(name, name);
					else if (existing != name)
						clashes.Append((clashes.Length > 0 ? ", " : "") + existing + " and " + name);
				}
			}
		}

		message = (clashes.Length > 0 ? "These type names differ only in case, which VB does not tell apart: " + clashes + "." : "");
		return clashes.Length > 0;
	}
}
