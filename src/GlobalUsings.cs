/*
 * Collects distinct using directives in a static list, drawn from a project file's Using items and
 * its implicit-usings settings, and writes their text at the start of a list of source lines.
 * ReadProjectFile and Add fill the list, InsertUsings reads it, and Clear empties it.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;

namespace LorriVik
{
public static class GlobalUsings
{
	private static readonly List<UsingDirective> usings = new List<UsingDirective>();

	internal static void Clear()
	{
		usings.Clear();
	}

	internal static void Add(string namespaceName, bool isStatic, string alias)
	{
		bool exists = false;
		foreach (var directive in usings)
		{
			// A duplicate needs the same namespace, static flag and alias, so a plain "System" and
			// a static "System" are both kept.
			if (directive.NamespaceName == namespaceName && directive.IsStatic == isStatic && directive.Alias == alias)
			{
				exists = true;
				break;
			}
		}
		if (!exists)
			usings.Add(new UsingDirective(namespaceName, isStatic, alias));
	}

	internal static bool HasUsings { get { return usings.Count > 0; } }
	internal static IReadOnlyList<UsingDirective> Usings { get { return usings; } }

	internal static void InsertUsings(List<string> lines)
	{
		if (usings.Count > 0)
		{
			int index = 0;
			foreach (var directive in usings)
			{
				lines.Insert(index, directive.Text);
				index++;
			}

			// For example, usings A and B placed before ["namespace X;"] give "using A;", "using
			// B;", "", "namespace X;"; no blank line is added when there were no lines or the next
			// line already starts with a using.
			if (index < lines.Count && !StringHelper.StartsWith(lines[index], "using "))
				lines.Insert(index, "");
		}
	}

	public static void ReadProjectFile(string projectText)
	{
		int position = -1;
		// Each search starts one past the last hit, so it moves on to the next Using item;
		// starting from -1 makes the first search begin at 0.
		while ((position = StringHelper.IndexOf(projectText, "<Using Include=", position + 1)) > -1)
		{
			string namespaceName = SharedProjectFileConversion.Instance.GetAttributeValue(projectText, "<Using Include", position);

			int lineEnd = projectText.IndexOf('\n', position);
			// Static and Alias count only when found before the next line break, so the attributes
			// of a later item on another line are not taken.
			int staticPosition = StringHelper.IndexOf(projectText, "Static=\"True\"", position);
			bool isStatic;
			if (staticPosition > -1 && staticPosition < lineEnd)
				isStatic = true;
			else
				isStatic = false;

			string alias;
			int aliasPosition = StringHelper.IndexOf(projectText, "Alias=", position);
			if (aliasPosition > -1 && aliasPosition < lineEnd)
				alias = SharedProjectFileConversion.Instance.GetAttributeValue(projectText, "Alias", aliasPosition);
			else
				alias = "";

			Add(namespaceName, isStatic, alias);
		}

		// These are plain text searches: a Worker or Web SDK name anywhere in the file adds its
		// extra namespaces, then the common set is added, plus two more for Windows Forms; Add
		// drops any that are already present.
		if (StringHelper.IndexOf(projectText, "<ImplicitUsings>enable</ImplicitUsings>") > -1 || StringHelper.IndexOf(projectText, "<ImplicitUsings>true</ImplicitUsings>") > -1)
		{
			if (StringHelper.IndexOf(projectText, "Microsoft.NET.Sdk.Worker") > -1)
			{
				Add("Microsoft.Extensions.Configuration", false, "");
				Add("Microsoft.Extensions.DependencyInjection", false, "");
				Add("Microsoft.Extensions.Hosting", false, "");
				Add("Microsoft.Extensions.Logging", false, "");
			}
			else if (StringHelper.IndexOf(projectText, "Microsoft.NET.Sdk.Web") > -1)
			{
				Add("System.Net.Http.Json", false, "");
				Add("Microsoft.AspNetCore.Builder", false, "");
				Add("Microsoft.AspNetCore.Hosting", false, "");
				Add("Microsoft.AspNetCore.Http", false, "");
				Add("Microsoft.AspNetCore.Routing", false, "");
				Add("Microsoft.Extensions.Configuration", false, "");
				Add("Microsoft.Extensions.DependencyInjection", false, "");
				Add("Microsoft.Extensions.Hosting", false, "");
				Add("Microsoft.Extensions.Logging", false, "");
			}

			Add("System", false, "");
			Add("System.Collections.Generic", false, "");
			Add("System.IO", false, "");
			Add("System.Linq", false, "");
			Add("System.Net.Http", false, "");
			Add("System.Threading", false, "");
			Add("System.Threading.Tasks", false, "");
			if (StringHelper.IndexOf(projectText, "<UseWindowsForms>true</UseWindowsForms>") > -1 || StringHelper.IndexOf(projectText, "<UseWinForms>true</UseWinForms>") > -1)
			{
				Add("System.Drawing", false, "");
				Add("System.Windows.Forms", false, "");
			}
		}
	}
}
}
