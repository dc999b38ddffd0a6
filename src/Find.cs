/*
 * Rewrites solution, project and configuration text when code is converted between C# and Visual
 * Basic, and gathers namespace and assembly entries from web.config files. FindProjectReferences
 * walks the solution text line by line, rewrites each project line, and fills two parallel lists:
 * project paths and their destination subfolders. ConvertReferenceFiles expects those lists
 * aligned by index; it reads each file, hands it to a format helper chosen by its extension, and
 * writes it under the destination folder. The helpers rewrite one string in place through ref
 * parameters, and every direction is chosen by App.TargetIsCSharp or App.TargetIsVB. Errors are
 * swallowed per solution line or per file, so one bad entry leaves the others processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

public static class Find
{
    /// <summary>
    /// Returns true for designer-generated source files other than the Application, Settings and
    /// Resources ones; for example "Form1.Designer" plus the source extension gives true, while
    /// "MySettings.Designer" gives false because it also ends with "Settings.Designer". An empty
    /// path gives false, and null throws on Length.
    /// </summary>
    public static bool IsMyCode(string file)
    {
        if (file.Length == 0)
            return false;

        return file.EndsWith(".designer" + App.SourceFileExtension, System.StringComparison.OrdinalIgnoreCase)
                && !file.EndsWith("Application.Designer" + App.SourceFileExtension, System.StringComparison.OrdinalIgnoreCase)
                && !file.EndsWith("Settings.Designer" + App.SourceFileExtension, System.StringComparison.OrdinalIgnoreCase)
                && !file.EndsWith("Resources.Designer" + App.SourceFileExtension, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The marker must be followed by a dot, so "Default.aspx.cs" matches and "Default.aspx" does
    /// not. The whole path is searched, so a folder named like "x.master.old" also matches.
    /// </summary>
    public static bool IsWebPageCodeBehind(string file)
    {
        if (file.Length == 0)
            return false;

        if (file.IndexOf(".aspx.", System.StringComparison.OrdinalIgnoreCase) > -1
                || file.IndexOf(".asax.", System.StringComparison.OrdinalIgnoreCase) > -1
                || file.IndexOf(".ashx.", System.StringComparison.OrdinalIgnoreCase) > -1
                || file.IndexOf(".asmx.", System.StringComparison.OrdinalIgnoreCase) > -1
                || file.IndexOf(".ascx.", System.StringComparison.OrdinalIgnoreCase) > -1
                || file.IndexOf(".master.", System.StringComparison.OrdinalIgnoreCase) > -1)
        {
            return true;
        }

        return false;
    }

    public static void FindProjectReferences(ref string solutionCode, List<string> projects, List<string> subfolders)
    {
        StringBuilder solution = new StringBuilder();

        // Splitting on an optional carriage return accepts both CRLF and LF input, but the output
        // is always rebuilt with CRLF.
        string[] lines = Regex.Split(solutionCode, @"\r?\n");
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd();
            // Kept so the catch block can write the line back exactly as it was before any
            // rewriting.
            string originalLine = line;
            try
            {
                // The product name is swapped on every line, not just project lines.
                if (App.TargetIsCSharp)
                    line = line.Replace("Visual Basic", "Visual C#");
                else
                    line = line.Replace("Visual C#", "Visual Basic");

                if (line.TrimStart(null).StartsWith("Project(\"{", StringComparison.OrdinalIgnoreCase))
                {
                    string extension = App.SourceProjectExtension;
                    // The search includes the closing quote, so the extension only counts at the
                    // end of a quoted path.
                    int projectFileIndex = line.IndexOf(extension + "\"", StringComparison.OrdinalIgnoreCase);
                    // Falls back to the other language's extension, e.g. ".vbdproj" when the
                    // target is C#.
                    if (projectFileIndex == -1)
                    {
                        if (App.TargetIsCSharp)
                        {
                            extension = ".vbdproj";
                        }
                        else
                        {
                            extension = ".csdproj";
                        }
                        projectFileIndex = line.IndexOf(extension + "\"", StringComparison.OrdinalIgnoreCase);
                    }
                    // Lines with no matching quoted extension keep only the product-name swap.
                    if (projectFileIndex > -1)
                    {
                        // With extension ".vbproj" and the line Project("{...}") = "App",
                        // "Sub\App.vbproj", "{...}", lineToPath ends at the quote after ".vbproj",
                        // and searching back from the character before that quote finds the
                        // opening quote, giving relativePath "Sub\App.vbproj".
                        string lineToPath = line.Substring(0, projectFileIndex + extension.Length + 1);
                        string path = lineToPath.Substring(lineToPath.LastIndexOf('"', lineToPath.Length - 2));
                        string relativePath = path.Substring(1, path.Length - 2);
                        string subfolders2;
                        // Only the first "..\" or "../" is removed; both forms have the same
                        // length, so one Substring serves both. "..\..\A\B.vbproj" becomes
                        // "..\A\B.vbproj".
                        int index = relativePath.IndexOf("..\\");
                        if (index == -1)
                            index = relativePath.IndexOf("../");
                        if (index > -1)
                        {
                            // When relative paths are not wanted, the line is written unchanged
                            // and nothing is added to either list, so the two lists stay aligned.
                            if (!Options.ConversionOptions.AddRelativePath)
                            {
                                solution.Append("\r\n" + line);
                                continue;
                            }

                            subfolders2 = relativePath.Substring(index + "..\\".Length);
                        }
                        else
                        {
                            subfolders2 = relativePath;
                        }
                        // Swapping "vb" and "cs" inside the extension turns ".vbproj" into
                        // ".csproj" and ".vbdproj" into ".csdproj", and the reverse for a Visual
                        // Basic target.
                        if (App.TargetIsCSharp)
                            subfolders2 = subfolders2.Substring(0, subfolders2.Length - extension.Length) + extension.Replace("vb", "cs");
                        else
                            subfolders2 = subfolders2.Substring(0, subfolders2.Length - extension.Length) + extension.Replace("cs", "vb");
                        line = line.Replace(relativePath, subfolders2);

                        string destinationFolder;
                        // The destination folder is everything before the last separator, e.g.
                        // "Sub" for "Sub\App.csproj", or empty when there is no separator.
                        int lastIndexOfBackslash = subfolders2.LastIndexOf('\\');
                        if (lastIndexOfBackslash == -1)
                            lastIndexOfBackslash = subfolders2.LastIndexOf('/');
                        if (lastIndexOfBackslash == -1)
                            destinationFolder = "";
                        else
                            destinationFolder = subfolders2.Substring(0, lastIndexOfBackslash);
                        // projects and subfolders get one entry each per converted project line,
                        // so index i of one always matches index i of the other.
                        projects.Add(relativePath.Replace('\\', Path.DirectorySeparatorChar));
                        subfolders.Add(destinationFolder.Replace('\\', Path.DirectorySeparatorChar));

                        SwitchProjectGUIDs(ref line);
                    }
                }

                // The first line gets no leading newline; each later line is prefixed with CRLF.
                if (i == 0)
                    solution.Append(line);
                else
                    solution.Append("\r\n" + line);
            }
            catch
            {
                // Any failure while rewriting a line puts back the untouched original.
                solution.Append("\r\n" + originalLine);
            }
        }

        solutionCode = solution.ToString();
    }

    /// <summary>
    /// Builds each output path from destinationFolder, the matching subfolder and the file name,
    /// creates the subfolder when missing, rewrites the content by file type, and writes it out.
    /// configFileName stays empty unless a .webinfo file is converted; with several, the last one
    /// wins.
    /// </summary>
    public static void ConvertReferenceFiles(List<string> projects, string destinationFolder, string sourceFolder, List<string> subfolders, out string configFileName)
    {
        configFileName = "";
        string name = "";
        string file = "";

        // Individually convert each file, if need be.
        for (int i = 0; i < projects.Count; ++i)
        {
            name = Path.GetFileName(projects[i]);
            string subfolder = subfolders[i];
            if (subfolder == null || subfolder.Length == 0)
                file = destinationFolder + Path.DirectorySeparatorChar + name;
            else
            {
                string newPath = destinationFolder + Path.DirectorySeparatorChar + subfolder;
                file = newPath + Path.DirectorySeparatorChar + name;
                if (!Directory.Exists(newPath))
                    Directory.CreateDirectory(newPath);
            }

            TempRegHelper.ReplaceForRef(projects[i]);

            string script = "";
            Encoding encoding;
            try
            {
                // A file that cannot be read is skipped entirely and nothing is written for it.
                General.GetCodeFromFile(projects[i], out script, out encoding);
            }
            catch
            {
                continue;
            }

            // Names are compared case-insensitively and only the first matching branch runs; other
            // files get only the folder replacement below.
            if (name.EndsWith(".CONFIG", StringComparison.OrdinalIgnoreCase))
            {
                ReplaceCSConfigToVBConfig(ref script);
            }
            else if (name.EndsWith(".WEBINFO", StringComparison.OrdinalIgnoreCase))
                ReplaceForConvertWebInfo(ref script, out configFileName, ref file, sourceFolder, destinationFolder);
            else if (name.EndsWith(".XAML", StringComparison.OrdinalIgnoreCase))
            {
                if (Options.ConversionOptions.ConvertXaml)
                    SharedProjectFileConversion.Instance.ConvertXamlProjectClassNames(ref script, ref name, ref file);
            }
            else if (name.EndsWith(".USER", StringComparison.OrdinalIgnoreCase))
            {
                // Each opening and closing tag name is rewritten in both plain and "E"-prefixed
                // forms.
                if (App.TargetIsCSharp)
                {
                    script = script.Replace("<VisualBasic", "<CSHARP");
                    script = script.Replace("<EVisualBasic", "<ECSHARP");
                    script = script.Replace("</VisualBasic", "</CSHARP");
                    script = script.Replace("</EVisualBasic", "</ECSHARP");
                }
                else if (App.TargetIsVB)
                {
                    script = script.Replace("<CSHARP", "<VisualBasic");
                    script = script.Replace("<ECSHARP", "<EVisualBasic");
                    script = script.Replace("</CSHARP", "</VisualBasic");
                    script = script.Replace("</ECSHARP", "</EVisualBasic");
                }
                // The output name is changed too, so the user file follows its renamed project
                // file.
                file = file.Replace(App.SourceProjectExtension, App.TargetProjectExtension);
                if (App.TargetIsCSharp)
                    file = file.Replace(".vbdproj.", ".csdproj.");
                else
                    file = file.Replace(".csdproj.", ".vbdproj.");
            }
            else if (name.EndsWith(".RESX", StringComparison.OrdinalIgnoreCase))
            {
                // Both the original and upper-case forms of the extension are replaced.
                script = script.Replace(App.SourceFileExtension, App.TargetFileExtension);
                script = script.Replace(App.SourceFileExtension.ToUpper(), App.TargetFileExtension.ToUpper());
            }
            else if (StringHelper.EndsWithIgnoreCase(name, ".shproj"))
            {
                ReplaceSHProject(ref script);
            }
            else if(StringHelper.EndsWithIgnoreCase(name, ".projitems"))
            {
                ReplaceProjItems(ref script);
            }

            // Absolute source paths in any file type are repointed at the destination, both with
            // backslashes and with forward slashes.
            script = script.Replace(sourceFolder, destinationFolder);
            script = script.Replace(sourceFolder.Replace("\\", "/"), destinationFolder.Replace("\\", "/"));

            try
            {
                // Normal attributes are set first so an existing read-only file can be
                // overwritten; a failed write is ignored.
                if (File.Exists(file))
                    File.SetAttributes(file, FileAttributes.Normal);
                General.PutCodeInFile(file, script, encoding);
            }
            catch
            { }
        }
    }

    // This method switches the shared project targets import
    // to the target language.
    public static void ReplaceSHProject(ref string script)
    {
        // If neither target flag is set, the script is left as it is.
        if (App.TargetIsCSharp)
            script = script.Replace("Microsoft.CodeSharing.VisualBasic.targets", "Microsoft.CodeSharing.CSharp.targets");
        else
            script = script.Replace("Microsoft.CodeSharing.CSharp.targets", "Microsoft.CodeSharing.VisualBasic.targets");
    }

    // This method replaces the quoted file extensions inside .projitems files.
    public static void ReplaceProjItems(ref string script)
    {
        // Only extensions directly followed by a quote are replaced, so the same text inside
        // longer names is left alone.
        script = script.Replace(App.SourceFileExtension + "\"", App.TargetFileExtension + "\"");
        script = script.Replace(App.SourceFileExtension.ToUpper() + "\"", App.TargetFileExtension.ToUpper() + "\"");
    }

    // This method replaces the project extensions inside .webinfo files
    // and in the output file name.
    // If a web path is present, it is updated to match the new folder name.
    public static void ReplaceForConvertWebInfo(ref string script, out string configFileName, ref string file, string sourceFolder, string destinationFolder)
    {
        // Stays empty unless a quoted URLPath value is found.
        configFileName = "";

        script = script.Replace(App.SourceProjectExtension, App.TargetProjectExtension);
        script = script.Replace(App.SourceProjectExtension.ToUpper(), App.TargetProjectExtension);
        if (App.TargetIsCSharp)
            script = script.Replace(".vbdproj", ".csdproj");
        else
            script = script.Replace(".csdproj", ".vbdproj");
        // The output file name is renamed the same way as the references inside the script.
        file = file.Replace(App.SourceProjectExtension, App.TargetProjectExtension);
        if (App.TargetIsCSharp)
            file = file.Replace(".vbdproj.", ".csdproj.");
        else
            file = file.Replace(".csdproj.", ".vbdproj.");

        int urlIndex = script.IndexOf("URLPath = ", StringComparison.OrdinalIgnoreCase);
        if (urlIndex > 0)
        {
            int firstIndex = script.IndexOf('"', urlIndex);
            if (firstIndex > -1)
            {
                int secondIndex = script.IndexOf('"', firstIndex + 1);
                if (secondIndex > -1)
                {
                    // DirectoryInfo.Name gives the last folder name, e.g. source C:\src\Site and
                    // destination C:\out\SiteVB turn "localhost/Site/" into "localhost/SiteVB/".
                    DirectoryInfo di = new DirectoryInfo(sourceFolder);
                    DirectoryInfo newDirectory = new DirectoryInfo(destinationFolder);
                    script = script.Replace("localhost/" + di.Name + "/", "localhost/" + newDirectory.Name + "/");
                    // The replace above can change the text's length, so the closing quote is
                    // found again before the value is cut out.
                    secondIndex = script.IndexOf('"', firstIndex + 1);
                    configFileName = script.Substring(firstIndex + 1, secondIndex - firstIndex - 1);
                }
            }
        }
    }

    // This method switches the project type GUIDs to those of the target language.
    public static void SwitchProjectGUIDs(ref string script)
    {
        // Each pair is replaced in its upper-case form and its lower-cased form, but the
        // replacement is always upper case. Two different GUIDs map to the same one in this
        // branch, while the C# branch maps that GUID back to only the first of them.
        if (App.TargetIsVB)
        {
            script = script.Replace("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}");
            script = script.Replace("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}".ToLower(), "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}");

            script = script.Replace("{FAE04EC1-301F-11D3-BF4B-00C04F79EFBC}", "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}");
            script = script.Replace("{FAE04EC1-301F-11D3-BF4B-00C04F79EFBC}".ToLower(), "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}");

            script = script.Replace("{9A19103F-16F7-4668-BE54-9A1E7A4F7556}", "{778DAE3C-4631-46EA-AA77-85C1314464D9}");
            script = script.Replace("{9A19103F-16F7-4668-BE54-9A1E7A4F7556}".ToLower(), "{778DAE3C-4631-46EA-AA77-85C1314464D9}");

            script = script.Replace("{B69E3092-B931-443C-ABE7-7E7B65F2A37F}", "{BB063C12-22D6-4E50-A55F-F678D783E61D}");
            script = script.Replace("{B69E3092-B931-443C-ABE7-7E7B65F2A37F}".ToLower(), "{BB063C12-22D6-4E50-A55F-F678D783E61D}");

            script = script.Replace("{593B0543-81F6-4436-BA1E-4747859CAAE2}", "{EC05E597-79D4-47f3-ADA0-324C4F7C7484}");
            script = script.Replace("{593B0543-81F6-4436-BA1E-4747859CAAE2}".ToLower(), "{EC05E597-79D4-47f3-ADA0-324C4F7C7484}");

            script = script.Replace("{14822709-B5A1-4724-98CA-57A101D1B079}", "{D59BE175-2ED0-4C54-BE3D-CDAA9F3214C8}");
            script = script.Replace("{14822709-B5A1-4724-98CA-57A101D1B079}".ToLower(), "{D59BE175-2ED0-4C54-BE3D-CDAA9F3214C8}");

            script = script.Replace("{4D628B5B-2FBC-4AA6-8C16-197242AEB884}", "{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}");
            script = script.Replace("{4D628B5B-2FBC-4AA6-8C16-197242AEB884}".ToLower(), "{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}");

            script = script.Replace("{C089C8C0-30E0-4E22-80C0-CE093F111A43}", "{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}");
            script = script.Replace("{C089C8C0-30E0-4E22-80C0-CE093F111A43}".ToLower(), "{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}");
        }
        else if (App.TargetIsCSharp)
        {
            script = script.Replace("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}");
            script = script.Replace("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}".ToLower(), "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}");

            script = script.Replace("{778DAE3C-4631-46EA-AA77-85C1314464D9}", "{9A19103F-16F7-4668-BE54-9A1E7A4F7556}");
            script = script.Replace("{778DAE3C-4631-46EA-AA77-85C1314464D9}".ToLower(), "{9A19103F-16F7-4668-BE54-9A1E7A4F7556}");

            script = script.Replace("{BB063C12-22D6-4E50-A55F-F678D783E61D}", "{B69E3092-B931-443C-ABE7-7E7B65F2A37F}");
            script = script.Replace("{BB063C12-22D6-4E50-A55F-F678D783E61D}".ToLower(), "{B69E3092-B931-443C-ABE7-7E7B65F2A37F}");

            script = script.Replace("{EC05E597-79D4-47f3-ADA0-324C4F7C7484}", "{593B0543-81F6-4436-BA1E-4747859CAAE2}");
            script = script.Replace("{EC05E597-79D4-47f3-ADA0-324C4F7C7484}".ToLower(), "{593B0543-81F6-4436-BA1E-4747859CAAE2}");

            script = script.Replace("{D59BE175-2ED0-4C54-BE3D-CDAA9F3214C8}", "{14822709-B5A1-4724-98CA-57A101D1B079}");
            script = script.Replace("{D59BE175-2ED0-4C54-BE3D-CDAA9F3214C8}".ToLower(), "{14822709-B5A1-4724-98CA-57A101D1B079}");

            script = script.Replace("{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}", "{4D628B5B-2FBC-4AA6-8C16-197242AEB884}");
            script = script.Replace("{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}".ToLower(), "{4D628B5B-2FBC-4AA6-8C16-197242AEB884}");

            script = script.Replace("{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}", "{C089C8C0-30E0-4E22-80C0-CE093F111A43}");
            script = script.Replace("{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}".ToLower(), "{C089C8C0-30E0-4E22-80C0-CE093F111A43}");
        }
    }

    // This method replaces C# configuration files values 
    // with VB configuration files values
    // and vice-versa.
    public static void ReplaceCSConfigToVBConfig(ref string script)
    {
        // cs holds the source language token and vb the target token, whatever the direction.
        string cs, vb;
        if (App.TargetIsCSharp)
        {
            cs = "vb";
            vb = "c#";
        }
        else
        {
            cs = "c#";
            vb = "vb";
        }

        // This section replaces the values of the defaultLanguage, language and extension attributes.
        // In addition, it replaces the CSharpCodeProvider with the VBCodeProvider and vice-versa.
        // If the target provider is already present in the file, the conversion stops
        // after the defaultLanguage attribute.
        script = script.Replace("defaultLanguage =", "defaultLanguage=");
        script = script.Replace("defaultLanguage= ", "defaultLanguage=");
        script = script.Replace("defaultLanguage=\"" + cs + "\"", "defaultLanguage=\"" + vb + "\"");
        script = script.Replace("defaultLanguage=" + cs, "defaultLanguage=" + vb);
        if (App.TargetIsCSharp)
        {
            // If the target provider already appears, the method stops here and the language and
            // extension attributes are not rewritten.
            if (script.IndexOf("CSharpCodeProvider", StringComparison.Ordinal) > -1)
                return;
            // The namespace-qualified name is replaced before the bare name; in the reverse order,
            // the qualified form would keep the old namespace with the new class name.
            script = script.Replace("VisualBasic.VBCodeProvider", "CSharp.CSharpCodeProvider");
            script = script.Replace("VBCodeProvider", "CSharpCodeProvider");
        }
        else
        {
            if (script.IndexOf("VBCodeProvider", StringComparison.Ordinal) > -1)
                return;
            script = script.Replace("CSharp.CSharpCodeProvider", "VisualBasic.VBCodeProvider");
            script = script.Replace("CSharpCodeProvider", "VBCodeProvider");
        }
        // Replace is case-sensitive, so "language=" does not match inside "defaultLanguage=",
        // which was handled above.
        script = script.Replace("language =", "language=");
        script = script.Replace("language= ", "language=");
        script = script.Replace("language=\"" + cs + "\"", "language=\"" + vb + "\"");
        script = script.Replace("language=" + cs, "language=" + vb);
        if (App.TargetIsVB)
        {
            // The semicolon-separated lists of language aliases are swapped as a whole.
            script = script.Replace("language=\"c#;cs;csharp\"", "language=\"vb;vbs;visualbasic;vbscript\"");
            script = script.Replace("language=c#;cs;csharp", "language=vb;vbs;visualbasic;vbscript");
        }
        else
        {
            script = script.Replace("language=\"vb;vbs;visualbasic;vbscript\"", "language=\"c#;cs;csharp\"");
            script = script.Replace("language=vb;vbs;visualbasic;vbscript", "language=c#;cs;csharp");
        }
        script = script.Replace("extension =", "extension=");
        script = script.Replace("extension= ", "extension=");
        // Only an extension that exactly fills the attribute value is replaced in the quoted form.
        script = script.Replace("extension=\"" + App.SourceFileExtension + "\"", "extension=\"" + App.TargetFileExtension + "\"");
        script = script.Replace("extension=" + App.SourceFileExtension, "extension=" + App.TargetFileExtension);
    }

    /// <summary>
    /// Returns true as soon as any web.config is found, even if none of them contains namespace or
    /// assembly entries; contents receives only assembly names that are not in a framework or
    /// runtime folder.
    /// </summary>
    public static bool GetImports(string path, out List<string> contents)
    {
        contents = new List<string>();

        List<string> webConfigPaths = new List<string>();
        General.GetFiles(path, "web.config", webConfigPaths);
        if (webConfigPaths.Count > 0)
        {
            foreach (var webConfigPath in webConfigPaths)
            {
                if (File.Exists(webConfigPath))
                {
                    string text;
                    General.GetCodeFromFile(webConfigPath, out text);

                    int index = -1;
                    // For add namespace="System.Web", currentIndex points at the opening quote,
                    // and the text up to the next quote, "System.Web", is passed on.
                    while ((index = text.IndexOf("add namespace=\"", index + 1, StringComparison.OrdinalIgnoreCase)) > -1)
                    {
                        int currentIndex = index + "add namespace=".Length;
                        string substring = text.Substring(currentIndex);
                        string givenName = substring.Substring(1, substring.IndexOf('"', 1) - 1);

                        TempRegHelper.AddReference(givenName);
                    }
                    // An error here ends the assembly scan for this file only; entries already
                    // collected are kept.
                    try
                    {
                        index = -1;
                        while ((index = text.IndexOf("add assembly=\"", index + 1, StringComparison.OrdinalIgnoreCase)) > -1)
                        {
                            int currentIndex = index + "add assembly=".Length;
                            string substring = text.Substring(currentIndex);
                            string codeBase = substring.Substring(1, substring.IndexOf('"', 1) - 1);
                            string filePath = RuntimeInfo.GetPathFromAssembly(codeBase);
                            // Framework or runtime paths become references, added once each.
                            if (RuntimeInfo.FrameworkFolderContains(ref filePath) || RuntimeInfo.IsRuntimeFolderPath(ref filePath))
                            {
                                if (!TempRegHelper.References.Contains(filePath))
                                    TempRegHelper.References.Add(filePath);
                            }
                            else if (RuntimeInfo.ContainsFilePath(codeBase))
                            {
                                string assemblyName = RuntimeInfo.GetAssemblyName(codeBase);
                                // Other assemblies with a file path are returned by name unless
                                // the web runtime is being copied.
                                if (assemblyName.Length > 0 && !Options.ConversionOptions.CopyWebRuntime)
                                {
                                    contents.Add(assemblyName);
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            return true;
        }

        return false;
    }

    // The default using / Imports for C# and VB projects
    public static IReadOnlyList<string> DefaultVBUsingForWeb { get; } =
        new List<string>
        {
            "System",
            "System.Collections",
            "System.Collections.Specialized",
            "System.Configuration",
            "System.IO",
            "System.Text",
            "System.Text.RegularExpressions",
            "System.Web",
            "System.Web.Caching",
            "System.Web.Security",
            "System.Web.SessionState",
            "System.Web.UI",
            "System.Web.UI.HtmlControls",
            "System.Web.UI.WebControls"
        };

    /// <summary>
    /// Exposed as IReadOnlyList, so callers cannot change the list through this property's type.
    /// </summary>
    public static IReadOnlyList<string> DefaultCSUsingForWeb { get; } =
        new List<string> // in alphabetical order
        {
            "Microsoft.VisualBasic",
            "System",
            "System.Collections",
            "System.Collections.Generic",
            "System.Diagnostics",
            "System.Linq",
            "System.Threading.Tasks",
            "System.Xml.Linq"
        };

    /// <summary>
    /// Extra namespaces for Windows Forms, kept in alphabetical order like the lists around them.
    /// </summary>
    public static IReadOnlyList<string> DefaultUsingForWinForms { get; } =
        new List<string> // in alphabetical order
        {
            "System.Data",
            "System.Drawing",
            "System.Windows.Forms"
        };

    /// <summary>
    /// Extra namespaces for WPF, in alphabetical order.
    /// </summary>
    public static IReadOnlyList<string> DefaultUsingForWPF { get; } =
        new List<string> // in alphabetical order
        {
            "System.Data",
            "System.Windows",
            "System.Windows.Controls",
            "System.Windows.Data",
            "System.Windows.Documents",
            "System.Windows.Input",
            "System.Windows.Media",
            "System.Windows.Media.Imaging",
            "System.Windows.Navigation",
            "System.Windows.Shapes"
        };

    /// <summary>
    /// Extra namespaces for UWP, mixing System and Windows namespaces in alphabetical order.
    /// </summary>
    public static IReadOnlyList<string> DefaultUsingForUWP { get; } =
        new List<string> // in alphabetical order
        {
            "System.Collections.ObjectModel",
            "System.ComponentModel",
            "System.IO",
            "System.Runtime.CompilerServices",
            "System.Runtime.InteropServices.WindowsRuntime",
            "System.Windows.Input",
            "Windows.ApplicationModel",
            "Windows.ApplicationModel.Activation",
            "Windows.Foundation",
            "Windows.Foundation.Collections",
            "Windows.Graphics.Display",
            "Windows.UI.ViewManagement",
            "Windows.UI.Xaml",
            "Windows.UI.Xaml.Controls",
            "Windows.UI.Xaml.Controls.Primitives",
            "Windows.UI.Xaml.Data",
            "Windows.UI.Xaml.Input",
            "Windows.UI.Xaml.Media",
            "Windows.UI.Xaml.Media.Imaging",
            "Windows.UI.Xaml.Navigation"
        };
}
