/*
 * Holds one using directive and renders it as a line of C#.
 */
namespace LorriVik
{
internal sealed class UsingDirective
{
	public UsingDirective(string namespaceName, bool isStatic, string alias)
	{
		NamespaceName = namespaceName;
		IsStatic = isStatic;
		Alias = alias;
	}

	public string NamespaceName {get;}
	public bool IsStatic {get;}
	public string Alias {get;}

	/// <summary>
	/// For example, static System.Math gives "using static System.Math;" and alias IO gives "using
	/// IO = System.IO;".
	/// </summary>
	public string Text {get { return "using " + (IsStatic ? "static " : "") + (Alias.Length > 0 ? Alias + " = " : "") + NamespaceName + ";"; } }
}
}
