using System.Collections.Generic;

internal static partial class CastHelper
{
	// a local declared again under a name that is in scope: the earlier declarations of that name leave the locals in scope
	public static void RemoveLocalsNamed(string name, List<VariableConversionInfo> locals)
	{
		// Every entry of that name goes, however many earlier declarations it had.
		locals.RemoveAll(local => local.Name == name);
	}
}
