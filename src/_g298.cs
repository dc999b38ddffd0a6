using System.Collections.Generic;

// a note on a project reference that could not be used (an assembly file that could not be read)
internal sealed class _g298
{
	private _g298(string name, string detail, bool isWarning)
	{
		Name = name;
		Detail = detail;
		IsWarning = isWarning;
	}

	public string Name { get; }
	public string Detail { get; }
	public bool IsWarning { get; }

	public static void _g303(List<_g298> messages, string name, string detail, bool isWarning)
	{
		messages.Add(new _g298(name, detail, isWarning));
	}
}
