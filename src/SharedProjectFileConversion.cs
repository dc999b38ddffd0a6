/*
 * Rewrites a C# project file into Visual Basic form and keeps the shared state for that
 * conversion. ConvertOptions first runs RemoveIntegerCheckNodes over the PropertyGroup blocks,
 * then walks the text line by line, renaming C# targets, folders and extensions, adding Visual
 * Basic option nodes and recasting DefineConstants. The single Instance also holds namespaces to
 * drop from using directives, upper-cased defined constants, classes read from XAML files, and
 * diiDict, whose flags DetectDii sets and ConvertOptions emits as Import items. DetectDii
 * therefore has to run before ConvertOptions. ConvertOptions stores the class name that
 * ConvertXamlProjectClassNames later strips from x:Class attributes, and ClearUsings resets most
 * of this state.
 */
using System;
using System.Text;
using System.Collections.Generic;

public sealed class SharedProjectFileConversion : ProjectConverterBase
{
	/// <summary>
	/// Namespaces collected through AddUsingToRemove, which keeps them free of duplicates; the list
	/// is shared by reference through UsingsToRemove.
	/// </summary>
	private readonly List<string> usings = new List<string>();
	/// <summary>
	/// Stored upper-cased so lookups through ContainsDefinedConstant ignore case; duplicates are
	/// not filtered.
	/// </summary>
	private List<string> definedConstants = new List<string>();
	/// <summary>
	/// Maps each default namespace to whether it should be written as an Import item. The
	/// constructor fixes the keys, DetectDii sets the flags, ConvertOptions reads them and
	/// ClearUsings resets them.
	/// </summary>
	private Dictionary<string, bool> diiDict = new Dictionary<string, bool>();

	/// <summary>
	/// One entry per XAML file passed to AddXamlProjectClass, searched in insertion order by
	/// TryGetXamlProjectClass.
	/// </summary>
	private List<ProjectClassInfo> projectXamlClasses = new List<ProjectClassInfo>();

	/// <summary>
	/// Set by ConvertOptions from its className argument; ConvertXamlProjectClassNames strips this
	/// prefix from x:Class values.
	/// </summary>
	public string XamlProjectClass { get; internal set; } = "";

	// the namespaces whose using directives the converted files drop
	public List<string> UsingsToRemove
	{
		// Returns the live list, so changes a caller makes show up in later ContainsUsingToRemove
		// and MergeUsingsListWith calls.
		get { return usings; }
	}

	/// <summary>
	/// Private so that Instance is the only object. Seeds diiDict with every namespace from the
	/// four default lists, each flagged false; the ContainsKey checks add a namespace shared by
	/// several lists once instead of throwing on a duplicate key.
	/// </summary>
	private SharedProjectFileConversion()
	{
		foreach (string item in Find.DefaultCSUsingForWeb)
		{
			if (!diiDict.ContainsKey(item))
				diiDict.Add(item, false);
		}
		foreach (string item in Find.DefaultUsingForWinForms)
		{
			if (!diiDict.ContainsKey(item))
				diiDict.Add(item, false);
		}
		foreach (string item in Find.DefaultUsingForWPF)
		{
			if (!diiDict.ContainsKey(item))
				diiDict.Add(item, false);
		}
		foreach (string item in Find.DefaultVBUsingForWeb)
		{
			if (!diiDict.ContainsKey(item))
				diiDict.Add(item, false);
		}
	}

	public void AddDefinedConstant(string definedConstant)
	{
		definedConstants.Add(definedConstant.ToUpper());
	}

	public bool ContainsDefinedConstant(string definedConstant)
	{
		return definedConstants.Contains(definedConstant.ToUpper());
	}

	// the quoted value of the attribute that starts at position (e.g. "<Using Include" or "Alias")
	public string GetAttributeValue(string projectText, string attributeName, int position)
	{
		// The search for '=' starts just past the attribute name. For "<Using
		// Include=\"System.IO\" />" at position 0 with the 14-character name "<Using Include", '='
		// is found at 14.
		int equalsIndex = projectText.IndexOf('=', position + attributeName.Length);
		if (equalsIndex == -1)
			return "";

		// Continuing that example, the quotes are at 15 and 25, and the 9 characters between them
		// give "System.IO". A missing opening quote makes closeQuoteIndex -1, so the method
		// returns an empty string.
		int openQuoteIndex = projectText.IndexOf('"', equalsIndex);
		int closeQuoteIndex = (openQuoteIndex > -1 ? projectText.IndexOf('"', openQuoteIndex + 1) : -1);
		if (closeQuoteIndex == -1)
			return "";

		return projectText.Substring(openQuoteIndex + 1, closeQuoteIndex - openQuoteIndex - 1);
	}

	public void ClearDefinedConstants()
	{
		definedConstants.Clear();
	}

	internal void ClearUsings()
	{
		// OverwriteFile runs before any list is emptied.
		OverwriteFile();

		usings.Clear();

		// Flags are reset only under the same condition in which ConvertOptions reads them. The
		// keys are copied to an array first so the dictionary is not modified while its Keys
		// collection is being enumerated.
		if (Options.ConversionOptions.AddMissingUsingsOnConversion && !App.IsInstantCSharp)
		{
			string[] keys = new string[diiDict.Keys.Count];
			diiDict.Keys.CopyTo(keys, 0);
			foreach (string key in keys)
			{
				diiDict[key] = false;
			}
		}

		// XAML classes and the class name are cleared on every call, whatever the options.
		projectXamlClasses.Clear();

		XamlProjectClass = "";
	}

	public void AddUsingToRemove(string nameSpace)
	{
		if (!usings.Contains(nameSpace))
		{
			usings.Add(nameSpace);
		}
	}

	public void AddUsingsToRemove()
	{
		// Marks every namespace of the default C# web list for removal.
		foreach (string nameSpace in Find.DefaultCSUsingForWeb)
		{
			AddUsingToRemove(nameSpace);
		}
	}

	public void MergeUsingsListWith(List<string> existingList)
	{
		// Appends only entries missing from the caller's list, leaving its existing order
		// untouched.
		foreach (string item in usings)
		{
			if (!existingList.Contains(item))
				existingList.Add(item);
		}
	}

	internal bool ContainsUsingToRemove(string usingToRemove)
	{
		return usings.Contains(usingToRemove);
	}

	public void AddXamlProjectClass(string xamlContents)
	{
		// Only the first ":Class=\"" in the text is used, so at most one class is recorded per
		// XAML file.
		int classIndex = StringHelper.IndexOf(xamlContents, ":Class=\"");
		if (classIndex > -1)
		{
			// The quote found here is the one inside the matched ":Class=\"" text itself. The
			// class name runs to the next quote, and a missing closing quote records nothing.
			int openQuoteIndex = xamlContents.IndexOf('"', classIndex);
			int closeQuoteIndex = xamlContents.IndexOf('"', openQuoteIndex + 1);
			if (closeQuoteIndex > -1)
			{
				string className = xamlContents.Substring(openQuoteIndex + 1, closeQuoteIndex - openQuoteIndex - 1);
				string modifier = "";
				// An absent ClassModifier attribute gives "public"; one that is present but has no
				// closing quote leaves the modifier empty.
				int modifierIndex = StringHelper.IndexOf(xamlContents, ":ClassModifier=\"");
				if (modifierIndex > -1)
				{
					int modifierOpenQuoteIndex = xamlContents.IndexOf('"', modifierIndex);
					int modifierCloseQuoteIndex = xamlContents.IndexOf('"', modifierOpenQuoteIndex + 1);
					if (modifierCloseQuoteIndex > -1)
					{
						modifier = xamlContents.Substring(modifierOpenQuoteIndex + 1, modifierCloseQuoteIndex - modifierOpenQuoteIndex - 1);
					}
				}
				else
				{
					modifier = "public";
				}

				// The root element is the first '<' followed by a letter, which passes over
				// "<?xml" declarations, "<!--" comments and closing tags before it.
				int rootElementIndex = -1;
				int tagIndex = -1;
				while (rootElementIndex == -1)
				{
					tagIndex = xamlContents.IndexOf('<', tagIndex + 1);
					if (tagIndex == -1)
						break;

					if (tagIndex + 1 < xamlContents.Length && IdentifierHelper.IsLetter(xamlContents[tagIndex + 1]))
						rootElementIndex = tagIndex;
				}

				// A file with no such element records nothing, even when a class name was found.
				if (rootElementIndex > -1)
				{
					string baseType;
					string elementName = IdentifierHelper.GetIdentifierAt(xamlContents.Substring(rootElementIndex + 1), 0);
					if (elementName.Length > 0)
					{
						// In a WPF project, Application and Window get fixed full names and other
						// element names go through TypeNameResolver. For example, a root "<Window
						// x:Class=\"Demo.MainWindow\">" without ClassModifier records
						// ("Demo.MainWindow", "public", "System.Windows.Window").
						if (IsWpfProject)
						{
							if (elementName == "Application")
								baseType = "System.Windows.Application";
							else if (elementName == "Window")
								baseType = "System.Windows.Window";
							else
								baseType = TypeNameResolver.GetFullName(elementName, 0);
						}
						else
						{
							baseType = TypeNameResolver.GetFullName(elementName, 0);
						}
					}
					else
					{
						// A root tag that yields no identifier still records the class, with an
						// empty base type.
						baseType = "";
					}
					projectXamlClasses.Add(new ProjectClassInfo(className, modifier, baseType));
				}
			}
		}
	}

	internal bool TryGetXamlProjectClass(string className, out string modifier, out string baseType)
	{
		// The first entry whose Matches succeeds wins, so a class added twice reports the earlier
		// file's modifier and base type.
		foreach (ProjectClassInfo classInfo in projectXamlClasses)
		{
			if (classInfo.Matches(className, out modifier, out baseType))
				return true;
		}
		// On a miss, both outputs are empty strings rather than null.
		modifier = "";
		baseType = "";
		return false;
	}

	public void DetectDii(string fileContents)
	{
		// Called before the IsWebProject, IsWinFormsProject and IsWpfProject checks below are
		// read.
		DetectProjectKind(fileContents);

		// The default C# web namespaces are flagged for every project kind.
		foreach (string item in Find.DefaultCSUsingForWeb)
		{
			diiDict[item] = true;
		}

		// Web projects also flag the VB web list and return without reading any references.
		if (IsWebProject)
		{
			foreach (string item in Find.DefaultVBUsingForWeb)
			{
				diiDict[item] = true;
			}
			return;
		}

		bool foundItemGroup = false;

		// Each line flags at most one reference, because the checks below form an else-if chain.
		foreach (var line in fileContents.Split('\n'))
		{
			var lineToUse = line.TrimEnd();
			try
			{
				if (lineToUse.Contains("<Reference Include") || lineToUse.Contains("< Reference Include"))
				{
					foundItemGroup = true;
					// Removes a space before '=' so the quoted comparisons below match both
					// spellings. "< Reference Include" needs no change, because those comparisons
					// start at "Reference".
					lineToUse = lineToUse.Replace("Reference Include =", "Reference Include=");
					try
					{

						if (IsWinFormsProject)
						{
							if (lineToUse.Contains("Reference Include=\"System.Data\""))
							{
								diiDict["System.Data"] = true;
							}
							else if (lineToUse.Contains("Reference Include=\"System.Drawing\""))
							{
								diiDict["System.Drawing"] = true;
							}
							else if (lineToUse.Contains("Reference Include=\"System.Windows.Forms\""))
							{
								diiDict["System.Windows.Forms"] = true;
							}
						}
						else if (IsWpfProject)
						{
							if (lineToUse.Contains("Reference Include=\"System.Data\""))
							{
								diiDict["System.Data"] = true;
							}
							else if (lineToUse.Contains("Reference Include=\"PresentationFramework\""))
							{
								// The WPF namespaces are flagged only through the
								// PresentationFramework and PresentationCore references.
								diiDict["System.Windows.Controls"] = true;
								diiDict["System.Windows.Data"] = true;
								diiDict["System.Windows.Shapes"] = true;
							}
							else if (lineToUse.Contains("Reference Include=\"PresentationCore\""))
							{
								diiDict["System.Windows"] = true;
								diiDict["System.Windows.Documents"] = true;
								diiDict["System.Windows.Input"] = true;
								diiDict["System.Windows.Media"] = true;
								diiDict["System.Windows.Media.Imaging"] = true;
								diiDict["System.Windows.Navigation"] = true;
							}
						}
						continue;
					}
					catch
					{ continue; }
				}
				else if (foundItemGroup && lineToUse.Trim().Contains("</ItemGroup>"))
				{
					// Scanning stops at the first closing ItemGroup after a reference was seen, so
					// later ItemGroup blocks are not read. An ItemGroup closed before any
					// reference does not stop it.
					break;
				}
			}
			catch
			{ }
		}
	}

	/// <summary>
	/// Gives PropertyGroup blocks a RemoveIntegerChecks node. It visits the first unconditioned
	/// group and every conditioned group, replaces any CheckForOverflowUnderflow node in them, and
	/// inserts a node into conditioned groups that lack one.
	/// </summary>
	private void RemoveIntegerCheckNodes(ref string fileContents)
	{
		// Set once any conditioned group is seen. Only when none is seen does the final step add a
		// node to the first plain PropertyGroup.
		bool allTruesAlready = false;
		bool foundUncommentedPropertyGroupNode = false;
		int xmlTagNameIndex = -1;
		while ((xmlTagNameIndex = StringHelper.IndexOf(fileContents, "<PropertyGroup", xmlTagNameIndex + 1)) > -1)
		{
			int indexToUse = xmlTagNameIndex + "<PropertyGroup".Length;

			// The character after "<PropertyGroup" tells "<PropertyGroup>" from "<PropertyGroup
			// Condition"; anything else matches neither case and is skipped.
			bool propertyGroupWithNoCondition = fileContents[indexToUse] == '>';
			bool propertyGroupWithCondition = !propertyGroupWithNoCondition && StringHelper.StartsWithAt(fileContents, indexToUse, " Condition", false, false);

			if (propertyGroupWithCondition)
			{
				allTruesAlready = true;
			}
			else
			{
				if (propertyGroupWithNoCondition)
				{
					// Only the first unconditioned group is handled; later ones are passed over.
					if (foundUncommentedPropertyGroupNode)
						continue;

					foundUncommentedPropertyGroupNode = true;
				}
			}

			if (propertyGroupWithNoCondition || propertyGroupWithCondition)
			{
				// The end tag bounds the CheckForOverflowUnderflow lookup to this group, and a
				// group with no end tag ends the whole method.
				int propertyGroupEndIndex = StringHelper.IndexOf(fileContents, "</PropertyGroup>", xmlTagNameIndex);
				if (propertyGroupEndIndex == -1)
					return;

				bool existingSectionIsTrue = false;
				int existingSectionIndex = StringHelper.IndexOf(fileContents, "<CheckForOverflowUnderflow>", xmlTagNameIndex);
				int existingSectionEndIndex = -1;

				if (existingSectionIndex > -1)
				{
					// A node found past this group's end belongs to a later group and is ignored
					// here.
					if (existingSectionIndex > propertyGroupEndIndex)
					{
						existingSectionIndex = -1;
					}
					else
					{
						existingSectionEndIndex = StringHelper.IndexOf(fileContents, "</CheckForOverflowUnderflow>", existingSectionIndex);

						if (existingSectionEndIndex > -1 && existingSectionEndIndex < propertyGroupEndIndex)
						{

							int startX = existingSectionIndex + "<CheckForOverflowUnderflow>".Length;
							var substring = fileContents.Substring(startX, existingSectionEndIndex - startX);
							// The comparison is exact, so "True" or "false" both leave
							// existingSectionIsTrue false.
							if (substring.Trim() == "true")
							{
								existingSectionIsTrue = true;
							}
						}
						else
						{
							// A node whose closing tag is missing or lies outside the group stops
							// the method, keeping the edits made so far.
							return;
						}
					}
				}

				string toPasteValue;
				// Overflow checking that was on stays on, by writing false; otherwise the option
				// decides. For example, "<CheckForOverflowUnderflow> true
				// </CheckForOverflowUnderflow>" becomes
				// "<RemoveIntegerChecks>false</RemoveIntegerChecks>" whatever the option says.
				if (existingSectionIsTrue || !Options.ConversionOptions.RemoveIntegerChecks)
					toPasteValue = "<RemoveIntegerChecks>false</RemoveIntegerChecks>";
				else
					toPasteValue = "<RemoveIntegerChecks>true</RemoveIntegerChecks>";

				if (existingSectionIndex > -1)
				{
					// lineEndIndex is the '>' of the closing tag, so the replaced range covers the
					// whole element from its opening '<'.
					int lineEndIndex = fileContents.IndexOf('>', existingSectionEndIndex);

					fileContents = StringHelper.ReplaceRange(fileContents, existingSectionIndex, 1 + lineEndIndex - existingSectionIndex, toPasteValue);
				}
				else if (propertyGroupWithCondition)
				{
					// Edits land at or after the current match, so the next search from
					// xmlTagNameIndex + 1 still finds the following groups.
					fileContents = fileContents.Insert(propertyGroupEndIndex, "  " + toPasteValue + "\r\n  ");
				}
			}
		}

		if (!allTruesAlready)
		{
			// With no conditioned group, the first exact "<PropertyGroup>" gets a node, unless
			// "RemoveIntegerChecks" already appears before its end tag, which the loop above may
			// have written.
			int propertyGroupIndex = StringHelper.IndexOf(fileContents, "<PropertyGroup>", 0);

			if (propertyGroupIndex > -1)
			{
				int propertyGroupEndIndex = StringHelper.IndexOf(fileContents, "</PropertyGroup>", propertyGroupIndex);
				if (propertyGroupEndIndex == -1)
					return;

				var nodeIndex = StringHelper.IndexOf(fileContents, "RemoveIntegerChecks", propertyGroupIndex);
				if (nodeIndex == -1 || nodeIndex > propertyGroupEndIndex)
				{
					if (Options.ConversionOptions.RemoveIntegerChecks)
					{
						fileContents = fileContents.Insert(propertyGroupEndIndex, "  <RemoveIntegerChecks>true</RemoveIntegerChecks>\r\n  ");
						return;
					}
					fileContents = fileContents.Insert(propertyGroupEndIndex, "  <RemoveIntegerChecks>false</RemoveIntegerChecks>\r\n  ");
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the project text line by line in newContents. RemoveIntegerCheckNodes runs first,
	/// so the line pass sees the rewritten PropertyGroups.
	/// </summary>
	public void ConvertOptions(ref string fileContents, bool convertStartupObjectCode, List<string> oldNamespaces, string className)
	{
		XamlProjectClass = className;
		RemoveIntegerCheckNodes(ref fileContents);

		// Import items come from LorriVik.GlobalUsings for InstantCSharp runs and from the flagged
		// diiDict keys otherwise.
		bool insertUsingNodes = (App.IsInstantCSharp && LorriVik.GlobalUsings.HasUsings) || (!App.IsInstantCSharp && Options.ConversionOptions.AddMissingUsingsOnConversion);

		bool insertedRemovedOptionPropertyGroupNodes = false;
		bool captureResourcesNode = false;
		bool captureSettingsNode = false;
		string previousLineIndentation = "";
		bool hasRootNamespaceText = (StringHelper.IndexOf(fileContents, "<RootNamespace") > -1);
		StringBuilder newContents = new StringBuilder();

		var lines = StringHelper.SplitLines(fileContents);

		for (int i = 0; i < lines.Length; ++i)
		{
			var line = lines[i].TrimEnd();

			// Continuation lines whose text was merged into an earlier line carry this marker.
			if (line == "ignore")
				continue;

			var currentLine = line;
			try
			{
				var trimmedLine = line.TrimStart();

				// Stand-alone closing lines of these three elements are dropped, because the
				// handlers below fold a closing tag from the next one or two lines into the
				// opening line.
				if (StringHelper.StartsWith(trimmedLine, "</DefineConstants>"))
					continue;

				else if (StringHelper.StartsWith(trimmedLine, "</RootNamespace>"))
					continue;

				else if (StringHelper.StartsWith(trimmedLine, "</StartupObject>"))
					continue;

				// Applied before the checks below, so later steps see the renamed generator.
				line = StringHelper.Replace(line, "ResXFileCodeGenerator", "VbMyResourcesResXFileCodeGenerator", false, false);

				if (StringHelper.StartsWith(trimmedLine, "<Compile Include"))
				{
					// The Compile item for the resources designer file is dropped. When it is not
					// self-closing, i jumps to its "</Compile>" line so the children go too; if
					// there is no such line, only the opening line is dropped.
					if (StringHelper.IndexOf(line, "Properties\\Resources.Designer.cs") > -1 || StringHelper.IndexOf(line, "Properties/Resources.Designer.cs") > -1)
					{
						if (!StringHelper.EndsWith(line, "/>"))
						{
							for (int j = i + 1; j < lines.Length; ++j)
							{
								if (StringHelper.StartsWith(lines[j].Trim(), "</Compile>"))
								{
									i = j;
									break;
								}
							}
						}
						continue;
					}
					else if (StringHelper.IndexOf(line, "Properties\\Settings.Designer.cs") > -1 || StringHelper.IndexOf(line, "Properties/Settings.Designer.cs") > -1)
					{
						// Same handling for the settings designer file.
						if (!StringHelper.EndsWith(line, "/>"))
						{
							for (int j = i + 1; j < lines.Length; ++j)
							{
								if (StringHelper.StartsWith(lines[j].Trim(), "</Compile>"))
								{
									i = j;
									break;
								}
							}
						}
						continue;
					}
				}
				else
				{
					if (line.Contains("<EmbeddedResource") && !StringHelper.EndsWith(line, "/>"))
					{
						// The flag gives the next "</EmbeddedResource>" line a CustomToolNamespace
						// child. The child is appended before that closing line, which is written
						// at the end of the iteration.
						if (line.Contains("Properties\\Resources.resx") || line.Contains("Properties/Resources.resx"))
						{
							captureResourcesNode = true;
						}
					}
					else if (captureResourcesNode && line.Contains("</EmbeddedResource>"))
					{
						newContents.Append("\r\n" + StringHelper.GetIndent(line) + "  <CustomToolNamespace>My.Resources</CustomToolNamespace>");
						captureResourcesNode = false;
					}
					else if (line.Contains("<None Include") && !StringHelper.EndsWith(line, "/>"))
					{
						// Same pattern for the settings file, whose child uses the namespace "My".
						if (line.Contains("Properties\\Settings.settings") || line.Contains("Properties/Settings.settings"))
						{
							captureSettingsNode = true;
						}
					}
					else if (captureSettingsNode && line.Contains("</None>"))
					{
						newContents.Append("\r\n" + StringHelper.GetIndent(line) + "  <CustomToolNamespace>My</CustomToolNamespace>");
						captureSettingsNode = false;
					}
				}


				string newText = line.Trim();

				// Self-closing Using items and enabled ImplicitUsings nodes are dropped.
				if (StringHelper.StartsWith(line.TrimStart(), "<Using Include=") && StringHelper.EndsWith(newText, "/>"))
					continue;
				else if ((newText == "<ImplicitUsings>enable</ImplicitUsings>") || (newText == "<ImplicitUsings>true</ImplicitUsings>"))
					continue;

				if (StringHelper.StartsWith(line.TrimStart(), "<LangVersion>") && StringHelper.EndsWithAt(line, line.Length - 1, "</LangVersion>", true, true))
					line = StringHelper.GetIndent(line) + "<LangVersion>latest</LangVersion>";

				if (insertUsingNodes)
				{
					// A new ItemGroup of Import items is written once, before the first line with
					// an ItemGroup opening or the Project closing tag, using that line's
					// indentation. For example, Alias "IO" with NamespaceName "System.IO" becomes
					// "<Import Include=\"IO = System.IO\" />".
					if ((newText.Contains("<ItemGroup>") || newText.Contains("</Project>")))
					{
						insertUsingNodes = false;
						string newLineIndenation = StringHelper.GetIndent(line);
						newContents.Append("\r\n" + newLineIndenation + "<ItemGroup>");

						if (App.IsInstantCSharp)
						{
							foreach (LorriVik.UsingDirective namespaceEntry in LorriVik.GlobalUsings.Usings)
							{
								if (namespaceEntry.Alias.Length > 0)
								{
									newContents.Append("\r\n" + newLineIndenation + "  <Import Include=\"" + namespaceEntry.Alias + " = " + namespaceEntry.NamespaceName + "\" />");
								}
								else
								{
									newContents.Append("\r\n" + newLineIndenation + "  <Import Include=\"" + namespaceEntry.NamespaceName + "\" />");
								}
							}
						}
						else
						{
							if (Options.ConversionOptions.AddMissingUsingsOnConversion)
							{
								foreach (string item in diiDict.Keys)
								{
									if (diiDict[item])
									{
										newContents.Append("\r\n" + newLineIndenation + "  <Import Include=\"" + item + "\" />");
									}
								}
							}
						}

						newContents.Append("\r\n" + newLineIndenation + "</ItemGroup>");
						// The triggering line is written here and the iteration ends, so the later
						// rewrites skip it.
						newContents.Append("\r\n" + line);
						continue;
					}
				}

				if (StringHelper.StartsWith(line.TrimStart(), "<WarningLevel>") || StringHelper.StartsWith(line.TrimStart(), "</WarningLevel>"))
					continue;
				else if (StringHelper.StartsWith(line.TrimStart(), "<AppDesignerFolder>") || StringHelper.StartsWith(line.TrimStart(), "</AppDesignerFolder>"))
					continue;

				int startIndex = StringHelper.IndexOf(line, "<DefineConstants>", 0);
				if (startIndex > -1)
				{
					int endIndex = StringHelper.IndexOf(line, "</DefineConstants>", startIndex);
					if (endIndex == -1)
					{
						// A value split over up to three lines is joined onto this line, and the
						// continuation lines are marked "ignore". A closing tag farther away
						// leaves endIndex at -1.
						if (i + 1 < lines.Length && StringHelper.IndexOf(lines[i + 1], "</DefineConstants>") > -1)
						{
							line = line + lines[i + 1].Trim();
							lines[i + 1] = "ignore";
							endIndex = StringHelper.IndexOf(line, "</DefineConstants>", startIndex);
						}
						else if (i + 2 < lines.Length && StringHelper.IndexOf(lines[i + 2], "</DefineConstants>") > -1)
						{
							line = line + lines[i + 1].Trim();
							line = line + lines[i + 2].Trim();
							lines[i + 1] = "ignore";
							lines[i + 2] = "ignore";
							endIndex = StringHelper.IndexOf(line, "</DefineConstants>", startIndex);
						}
					}

					if (endIndex > -1)
					{
						int xStart = startIndex + "<DefineConstants>".Length;
						int len = endIndex - xStart;
						var defineConstants = line.Substring(xStart, len).Trim();
						// DefineDebug and DefineTrace nodes go before the DefineConstants line.
						// "DEBUG;TRACE;NET48" gives two true nodes and the value "NET48=True";
						// "DEBUG;TRACE" alone leaves hadItems false, so the line is dropped.
						var newDefineConstants = AdjustDebugAndTrace(defineConstants, out var hadItems, out var hasDebug, out var hasTrace);

						string debugString;
						if (hasDebug)
							debugString = "true";
						else
							debugString = "false";

						string traceString;
						if (hasTrace)
							traceString = "true";
						else
							traceString = "false";
						newContents.Append("\r\n" + StringHelper.GetIndent(line) + "<DefineDebug>" + debugString + "</DefineDebug>");
						newContents.Append("\r\n" + StringHelper.GetIndent(line) + "<DefineTrace>" + traceString + "</DefineTrace>");
						if (hadItems)
						{
							line = StringHelper.ReplaceRange(line, xStart, len, newDefineConstants);
						}
						else
						{
							continue;
						}
					}
				}

				if (hasRootNamespaceText)
				{
					int startIndex2 = StringHelper.IndexOf(line, "<RootNamespace>", 0);
					if (startIndex2 > -1)
					{
						int endIndex2 = StringHelper.IndexOf(line, "</RootNamespace>", startIndex2);
						if (endIndex2 == -1)
						{
							if (i + 1 < lines.Length && StringHelper.IndexOf(lines[i + 1], "</RootNamespace>") > -1)
							{
								line = line + lines[i + 1].Trim();
								lines[i + 1] = "ignore";
								endIndex2 = StringHelper.IndexOf(line, "</RootNamespace>", startIndex2);
							}
							else if (i + 2 < lines.Length && StringHelper.IndexOf(lines[i + 2], "</RootNamespace>") > -1)
							{
								line = line + lines[i + 1].Trim();
								line = line + lines[i + 2].Trim();
								lines[i + 1] = "ignore";
								lines[i + 2] = "ignore";
								endIndex2 = StringHelper.IndexOf(line, "</RootNamespace>", startIndex2);
							}
						}

						if (endIndex2 > -1)
						{
							int xStart = startIndex2 + "<RootNamespace>".Length;

							// When a class name is given and XAML namespaces are kept,
							// className.Length characters are removed from the start of the
							// RootNamespace value.
							if (className.Length > 0 && !Options.ConversionOptions.RemoveXamlProjectClassNamespaces)
							{
								line = line.Remove(xStart, className.Length);
							}
						}
					}
				}

				if (StringHelper.StartsWith(line.TrimStart(), "<ProjectTypeGuids>"))
					Find.SwitchProjectGUIDs(ref line);

				// A documentation path that starts at $(SolutionDir) is cut down to its file name.
				if (StringHelper.StartsWith(newText, "<DocumentationFile>$(SolutionDir)"))
				{
					int endIndex = StringHelper.IndexOf(line, "</DocumentationFile>", 0);
					if (endIndex == -1)
					{
						if (i + 1 < lines.Length && StringHelper.IndexOf(lines[i + 1], "</DocumentationFile>") > -1)
						{
							line = line + lines[i + 1].Trim();
							lines[i + 1] = "ignore";
							endIndex = StringHelper.IndexOf(line, "</DocumentationFile>", 0);
						}
						else if (i + 2 < lines.Length && StringHelper.IndexOf(lines[i + 2], "</DocumentationFile>") > -1)
						{
							line = line + lines[i + 1].Trim();
							line = line + lines[i + 2].Trim();
							lines[i + 1] = "ignore";
							lines[i + 2] = "ignore";
							endIndex = StringHelper.IndexOf(line, "</DocumentationFile>", 0);
						}
					}

					if (endIndex > -1)
					{
						// The value starts at the line's first '$'. "$(SolutionDir)docs\\Lib.xml"
						// gives "Lib.xml" through the last backslash; "$(SolutionDir)Lib.xml"
						// gives the same through the text after ')'.
						int newStartIndex = StringHelper.IndexOf(line, "$");

						int newLength = endIndex - newStartIndex;
						var oldValue = line.Substring(newStartIndex, newLength);
						int indexOfParen = oldValue.IndexOf(')');
						if (indexOfParen > -1)
						{
							int lastSlashIndex = oldValue.LastIndexOf('\\');

							if (lastSlashIndex == -1)
								lastSlashIndex = oldValue.LastIndexOf('/');

							string filename;
							if (lastSlashIndex == -1)
								filename = oldValue.Substring(indexOfParen + 1).Trim();
							else
								filename = oldValue.Substring(lastSlashIndex + 1).Trim();
							line = StringHelper.ReplaceRange(line, newStartIndex, endIndex - newStartIndex, filename);
						}
					}
				}

				// An empty StartupObject, or "Not Set" in any case, becomes "Sub Main"; other
				// values are kept.
				int startIndex3 = StringHelper.IndexOf(line, "<StartupObject>", 0);
				if (startIndex3 > -1)
				{
					int endIndex3 = StringHelper.IndexOf(line, "</StartupObject>", startIndex3);
					if (endIndex3 == -1)
					{
						if (i + 1 < lines.Length && StringHelper.IndexOf(lines[i + 1], "</StartupObject>") > -1)
						{
							line = line + lines[i + 1].Trim();
							lines[i + 1] = "ignore";
							endIndex3 = StringHelper.IndexOf(line, "</StartupObject>", startIndex3);
						}
						else if (i + 2 < lines.Length && StringHelper.IndexOf(lines[i + 2], "</StartupObject>") > -1)
						{
							line = line + lines[i + 1].Trim();
							line = line + lines[i + 2].Trim();
							lines[i + 1] = "ignore";
							lines[i + 2] = "ignore";
							endIndex3 = StringHelper.IndexOf(line, "</StartupObject>", startIndex3);
						}
					}

					if (endIndex3 > -1)
					{
						int startX = startIndex3 + "<StartupObject>".Length;
						var value = line.Substring(startX, endIndex3 - startX).Trim();
						if (value.Length == 0)
						{
							line = line.Insert(startX, "Sub Main");
						}
						else
						{
							if (string.Equals(value, "Not Set", StringComparison.OrdinalIgnoreCase))
							{
								line = StringHelper.ReplaceRange(line, startX, value.Length, "Sub Main");
							}
						}
					}
				}

				// These dotted and Targets forms go first, because the loop below skips "CSharp"
				// when a '.' or a letter follows it.
				line = line.Replace(".CSharp.", ".VisualBasic.");
				line = line.Replace(".CSHARP.", ".VisualBasic.");
				line = line.Replace("CSharp.Targets", "VisualBasic.Targets");
				line = line.Replace("CSHARP.Targets", "VisualBasic.Targets");
				// Only paths directly after '>' or '"' are renamed.
				line = line.Replace(">Properties\\", ">My Project\\");
				line = line.Replace(">Properties/", ">My Project/");
				line = line.Replace("\"Properties\\", "\"My Project\\");
				line = line.Replace("\"Properties/", "\"My Project/");

				if (IsWpfProject)
				{
					// The ".cs" forms come before plain "App.xaml"; in the other order they would
					// end up as "Application.xaml.cs".
					line = line.Replace("\"App.xaml.cs", "\"Application.xaml.vb");
					line = line.Replace("\"App.xaml.CS", "\"Application.xaml.vb");
					line = line.Replace("\"App.xaml", "\"Application.xaml");
					line = line.Replace(">App.xaml", ">Application.xaml");
					line = line.Replace("> App.xaml", ">Application.xaml");
				}

				if (convertStartupObjectCode)
				{
					// Without a namespace list, the source extension is swapped only at the end of
					// the line or before a character other than '-', '.', a letter or a digit. A
					// longer extension that merely begins with it is left alone.
					if (oldNamespaces == null)
					{
						int idXCSharp = -1;
						while ((idXCSharp = StringHelper.IndexOf(line, App.SourceFileExtension, idXCSharp + 1)) > -1)
						{
							int xStartIndex = App.SourceFileExtension.Length;
							if (line.Length <= idXCSharp + xStartIndex || (line[idXCSharp + xStartIndex] != '-' && line[idXCSharp + xStartIndex] != '.' && !IdentifierHelper.IsLetter(line[idXCSharp + xStartIndex]) && !char.IsDigit(line[idXCSharp + xStartIndex])))
							{
								line = StringHelper.ReplaceRange(line, idXCSharp, xStartIndex, App.TargetFileExtension);
							}
						}
					}
					else
					{
						// With a list, only listed names directly after a backslash or a quote
						// have their extension swapped.
						foreach (string oldValue in oldNamespaces)
						{
							line = line.Replace("\\" + oldValue, "\\" + oldValue.Replace(App.SourceFileExtension, App.TargetFileExtension));
							line = line.Replace("\"" + oldValue, "\"" + oldValue.Replace(App.SourceFileExtension, App.TargetFileExtension));
						}
					}
				}

				int idCSharp = -1;

				// Same boundary rule: "CSharp\"" becomes "VisualBasic\"", while "CSharpCode"
				// stays.
				while ((idCSharp = StringHelper.IndexOf(line, "CSharp", idCSharp + 1)) > -1)
				{
					int xStartIndex = "CSharp".Length;
					if (line.Length <= idCSharp + xStartIndex || (line[idCSharp + xStartIndex] != '-' && line[idCSharp + xStartIndex] != '.' && !IdentifierHelper.IsLetter(line[idCSharp + xStartIndex]) && !char.IsDigit(line[idCSharp + xStartIndex])))
					{
						line = StringHelper.ReplaceRange(line, idCSharp, xStartIndex, "VisualBasic");
					}
				}

				// Once per file, before the first line holding "</PropertyGroup>", option nodes
				// are added with the previous line's indentation, plus an empty RootNamespace when
				// the file has none.
				if (!insertedRemovedOptionPropertyGroupNodes && StringHelper.IndexOf(line, "</PropertyGroup>", 0) > -1)
				{
					insertedRemovedOptionPropertyGroupNodes = true;

					if (App.IsInstantCSharp == false)
					{
						newContents.Append("\r\n" + previousLineIndentation + "<OptionExplicit>On</OptionExplicit>\r\n" + previousLineIndentation + "<OptionCompare>Binary</OptionCompare>\r\n" + previousLineIndentation + "<OptionStrict>Off</OptionStrict>\r\n" + previousLineIndentation + "<OptionInfer>On</OptionInfer>");
					}
					if (hasRootNamespaceText == false)
					{
						newContents.Append("\r\n" + previousLineIndentation + "<RootNamespace />");
					}
				}

				// Only the first line is written without a leading line break.
				if (i == 0)
					newContents.Append(line);
				else
					newContents.Append("\r\n" + line);
				previousLineIndentation = StringHelper.GetIndent(line);
			}
			catch
			{
				// On an exception, the line is kept as read, with its end trimmed, and this
				// iteration's rewrites are discarded.
				newContents.Append("\r\n" + currentLine);
			}
		}

		fileContents = newContents.ToString();
	}

	/// <summary>
	/// Returns the constants in Visual Basic form, removing Debug and Trace and reporting them
	/// through the flags. "\"DEBUG;TRACE;NET48;$(Extra)\"" gives "NET48=True, $(Extra)" with all
	/// three flags true.
	/// </summary>
	private string AdjustDebugAndTrace(string fileContents, out bool hadItems, out bool hasDebug, out bool hasTrace)
	{
		hadItems = false;
		hasDebug = false;
		hasTrace = false;

		// A leading quote is removed, together with a trailing one if present.
		if (StringHelper.StartsWith(fileContents, "\""))
		{
			fileContents = fileContents.Substring(1);
			if (StringHelper.EndsWith(fileContents, "\""))
				fileContents = fileContents.Substring(0, fileContents.Length - 1);
		}
		// An empty value returns with all flags false.
		if (fileContents.Length == 0)
		{
			return "";
		}
		var newDefineConstants = "";
		var constants = StringHelper.Split(fileContents, ';', false);
		foreach (var constant in constants)
		{
			var newConstant = constant.Trim();
			// Empty entries, from ";;" or a trailing ';', are skipped.
			if (newConstant.Length == 0)
				continue;

			if (string.Equals(newConstant, "Debug", StringComparison.OrdinalIgnoreCase))
			{
				hasDebug = true;
				continue;
			}
			else if (string.Equals(newConstant, "Trace", StringComparison.OrdinalIgnoreCase))
			{
				hasTrace = true;
				continue;
			}
			if (hadItems)
			{
				newDefineConstants += ", ";
			}
			else
			{
				hadItems = true;
			}
			// Entries holding '$' are kept as they are; the others get "=True".
			if (StringHelper.Contains(newConstant, '$'))
			{
				newDefineConstants += newConstant;
			}
			else
			{
				newDefineConstants += newConstant + "=True";
			}
		}
		return newDefineConstants;
	}

	/// <summary>
	/// Strips the stored project class prefix from x:Class, renames App.xaml, and maps
	/// ClassModifier values to Visual Basic keywords.
	/// </summary>
	public void ConvertXamlProjectClassNames(ref string fileContents, ref string fileName, ref string filePath)
	{
		// With XamlProjectClass "Demo", ":Class=\"Demo.MainWindow\"" becomes
		// ":Class=\"MainWindow\"".
		if (Options.ConversionOptions.RemoveXamlProjectClassNamespaces && XamlProjectClass.Length > 0)
			fileContents = fileContents.Replace(":Class=\"" + XamlProjectClass + ".", ":Class=\"");

		if (string.Equals(fileName, "App.xaml", StringComparison.OrdinalIgnoreCase))
		{
			// Every occurrence of the old name in filePath is replaced, not only the last segment.
			string oldItem = fileName;
			fileName = "Application.xaml";
			filePath = filePath.Replace(oldItem, fileName);
		}

		StringBuilder fileContentsBuilder = new StringBuilder();

		var lines = StringHelper.SplitLines(fileContents);
		foreach (var line2 in lines)
		{
			string line3 = line2.TrimEnd('\r');

			if (StringHelper.IndexOf(line3, "Modifier=") > -1)
			{
				line3 = line3.Replace("Modifier=\"public\"", "Modifier=\"Public\"");
				line3 = line3.Replace("Modifier=\"private\"", "Modifier=\"Private\"");
				line3 = line3.Replace("Modifier=\"internal\"", "Modifier=\"Friend\"");
				// Each pattern ends at the closing quote, so "protected" does not match inside
				// "protected internal", which the next lines map to "Protected Friend".
				line3 = line3.Replace("Modifier=\"protected\"", "Modifier=\"Protected\"");
				line3 = line3.Replace("Modifier=\"protected internal\"", "Modifier=\"Protected Friend\"");
				line3 = line3.Replace("Modifier=\"internal protected\"", "Modifier=\"Protected Friend\"");
			}

			// Lines are rejoined with CRLF, with no trailing line break.
			if (fileContentsBuilder.Length == 0)
				fileContentsBuilder.Append(line3);
			else
				fileContentsBuilder.Append("\r\n" + line3);
		}
		fileContents = fileContentsBuilder.ToString();
	}

	/// <summary>
	/// The one shared object. Its state persists across calls until ClearUsings or
	/// ClearDefinedConstants resets it.
	/// </summary>
	public static SharedProjectFileConversion Instance { get; } = new SharedProjectFileConversion();
}
