// the kind of project being converted, read from its project file: web, Windows Forms or WPF
public abstract class ProjectConverterBase
{
	public bool IsWebProject { get; private set; }
	public bool IsWinFormsProject { get; private set; }
	public bool IsWpfProject { get; private set; }

	protected void DetectProjectKind(string projectText)
	{
		// Web is detected by the SDK name, matched case-sensitively, or by either project type
		// GUID, matched ignoring case.
		IsWebProject = StringHelper.IndexOf(projectText, "Microsoft.NET.Sdk.Web") > -1 ||
			StringHelper.IndexOfIgnoreCase(projectText, "{349c5851-65df-11da-9384-00065b846f21}") > -1 ||
			StringHelper.IndexOfIgnoreCase(projectText, "{E24C65DC-7377-472B-9ABA-BC803B73C61A}") > -1;
		IsWpfProject = StringHelper.IndexOfIgnoreCase(projectText, "<UseWPF>true</UseWPF>") > -1 ||
			StringHelper.IndexOfIgnoreCase(projectText, "{60dc8134-eba5-43b8-bcc9-bb4bc16c2548}") > -1;
		// WPF is tested first, so a project that sets both flags counts only as WPF.
		IsWinFormsProject = !IsWpfProject && (StringHelper.IndexOfIgnoreCase(projectText, "<UseWindowsForms>true</UseWindowsForms>") > -1 ||
			StringHelper.IndexOf(projectText, "Reference Include=\"System.Windows.Forms\"") > -1);
	}

	// a new project file replaces what was read from the former one
	protected void OverwriteFile()
	{
		IsWebProject = false;
		IsWinFormsProject = false;
		IsWpfProject = false;
	}
}
