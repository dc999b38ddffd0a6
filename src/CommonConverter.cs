/*
 * Adds the shared constant-declaration issue text to a language's issue table, keyed by flag.
 */
using System.Collections.Generic;

// the issue texts every converter shares
internal static class CommonConverter
{
	public static void AddErrorInfoFlags(Dictionary<ControlFlags, ErrorInfo> errorInfoFlagsForLanguage)
	{
		// Dictionary.Add throws on a flag already present, so call this once per table.
		errorInfoFlagsForLanguage.Add(ControlFlags.ConstantDeclarationNotConverted,
			new ErrorInfo("The following constant declaration is not converted by " + App.ProductName + ":", ErrorType.Task, true));
	}
}
