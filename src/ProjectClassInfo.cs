// a class that a XAML file of the project declares (x:Class), with its modifier (x:ClassModifier) and base type (the root element)
internal sealed class ProjectClassInfo
{
	private readonly string className;
	private readonly string modifier;
	private readonly string baseType;

	public ProjectClassInfo(string className, string modifier, string baseType)
	{
		this.className = className;
		this.modifier = modifier;
		this.baseType = baseType;
	}

	public bool Matches(string name, out string classModifier, out string classBaseType)
	{
		// A bare name matches the full class name or its last dotted part: "Main" matches
		// "App.Main" but not "AppMain".
		if (name == className || StringHelper.EndsWith(className, "." + name))
		{
			classModifier = modifier;
			classBaseType = baseType;
			return true;
		}

		// On no match the out values are empty strings, never null.
		classModifier = "";
		classBaseType = "";
		return false;
	}
}
