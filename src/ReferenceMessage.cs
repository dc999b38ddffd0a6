using System.Collections.Generic;

// a note on a project reference that could not be used (an assembly file that could not be read)
internal sealed class ReferenceMessage
{
	private ReferenceMessage(string name, string detail, bool isWarning)
	{
		Name = name;
		Detail = detail;
		IsWarning = isWarning;
	}

	public string Name { get; }
	public string Detail { get; }
	public bool IsWarning { get; }

	/// <summary>
	/// the constructor is private, so Add is the only way to make a message
	/// </summary>
	public static void Add(List<ReferenceMessage> messages, string name, string detail, bool isWarning)
	{
		messages.Add(new ReferenceMessage(name, detail, isWarning));
	}
}
