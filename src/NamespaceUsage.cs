/*
 * Tracks which namespaces the converted code needs and strips their qualifiers. The constructor
 * picks a namespace set by conversion mode, and each namespace lists the type names whose
 * qualifier may be removed. RemoveQualifiers rewrites a line and flags a namespace as used when a
 * removal requires it, while the Mark methods set flags directly. UsedNamespaces and Header turn
 * the flags into using or Imports lines. The LINQ flag is static, so all instances share it, and
 * constructing any instance resets it.
 */
using System;
using System.Collections.Generic;
using System.Text;

sealed class NamespaceUsage
{
    /// <summary>
    /// In Java-to-C# mode the name lists are empty, so RemoveQualifier strips any qualifier of
    /// those namespaces.
    /// </summary>
    private readonly List<NamespaceInfo> Namespaces;
    private static bool linqUsed;
    public NamespaceUsage()
    {
        linqUsed = false;
        if (App.IsInstantCSharp)
        {
            Namespaces = new List<NamespaceInfo>()
            {
                new NamespaceInfo("System", new List<string>(){ "Array", "Convert", "DateTime", "Math", "MathF", "StringComparison", "Nullable" }),
                new NamespaceInfo("System.Windows.Forms", new List<string>(){ "MessageBox", "DialogResult" })
            };
        }
        else if (App.IsInstantVB)
        {
            Namespaces = new List<NamespaceInfo>()
            {
                new NamespaceInfo("System", new List<string>(){ "DateTime", "Environment", "Math", "MathF", "Nullable" }),
                new NamespaceInfo("Microsoft.VisualBasic", new List<string>(){ "Constants", "ControlChars", "Strings" })
            };
        }
        else if (!App.IsJavaToCSharp && App.IsCPlusPlusToCSharp)
        {
            Namespaces = new List<NamespaceInfo>()
            {
                new NamespaceInfo("System", new List<string>(){ "Action", "Array", "Byte", "CharEnumerator", "Console", "Convert", "Func", "IntPtr", "Math", "MathF", "MidpointRounding", "Nullable",
                "StringComparison", "Tuple", "UIntPtr" }),
                new NamespaceInfo("System.Collections.Generic", new List<string>(){ "List", "SortedDictionary", "Dictionary", "LinkedList", "Stack", "Queue", "SortedSet", "HashSet", "IReadOnlyList", "IReadOnlyDictionary" }),
                new NamespaceInfo("System.Diagnostics", new List<string>(){ "Debug" }),
                new NamespaceInfo("System.Diagnostics.Contracts", new List<string>(){ "Contract" }),
                new NamespaceInfo("System.Numerics", new List<string>(){ "Complex" })
            };
        }
        else if (App.IsJavaToCSharp)
        {
            Namespaces = new List<NamespaceInfo>()
            {
                new NamespaceInfo("System.Collections.Generic", new List<string>()),
                new NamespaceInfo("System.Runtime.InteropServices", new List<string>())
            };
        }
    }
    /// <summary>
    /// MemberwiseClone is shallow: the clone shares this Namespaces list and its NamespaceInfo
    /// objects, so Used flags set through either copy are seen by both.
    /// </summary>
    public NamespaceUsage Clone => (NamespaceUsage)MemberwiseClone();

    public static void MarkLinqUsed()
    {
        linqUsed = true;
    }
    /// <summary>
    /// Takes effect only in Java-to-C# mode, whose list holds this namespace.
    /// </summary>
    public void MarkCollectionsGenericUsed()
    {
        if (App.IsJavaToCSharp)
        {
            foreach (NamespaceInfo N in Namespaces) {
                if (N.Name == "System.Collections.Generic") {
                    N.Used = true;
                    break;
                }
            }
        }
    }
    public void MarkInteropServicesUsed()
    {
        if (App.IsJavaToCSharp)
        {
            foreach (NamespaceInfo N in Namespaces) {
                if (N.Name == "System.Runtime.InteropServices") {
                    N.Used = true;
                    break;
                }
            }
        }
    }
    public void RemoveQualifiers(ref string line)
    {
        // A VB Imports line is left intact so its own namespace name is not stripped.
        if (App.TargetIsVB && StringHelper.StartsWith(line, "Imports "))
            return;
        foreach (NamespaceInfo N in Namespaces)
            if (RemoveQualifier(ref line, N))
                N.Used = true;
    }
    private bool RemoveQualifier(ref string line, NamespaceInfo ns)
    {
        // A line with no '.' has no qualifier to remove.
        if (line.IndexOf('.') == -1)
            return false;
        bool used = false;
        int index = -1;
        // Each whole-word occurrence of the namespace name is checked, and only those followed by
        // '.' are candidates.
        while ((index = StringHelper.IndexOfWord(line, ns.Name, index + 1, true)) > -1)
        {
            if (App.IsCancelled)
                return false;
            if (StringHelper.NextChar(line, index + (ns.Name).Length) == '.')
            {
                bool nullable = false;
                bool noNullable = false;
                bool match = false;
                string match2 = "";
                int nameIndex = index + (ns.Name + ".").Length;
                if (ns.DefinedNames.Count > 0)
                {
                    string nameToCheck = IdentifierHelper.GetIdentifierAt(line, nameIndex);
                    if (nameToCheck.Length > 0)
                    {
                        foreach (string name in ns.DefinedNames)
                        {
                            if (nameToCheck == name)
                            {
                                // The qualifier is kept when a local, a method of the current
                                // type, a field, a property or an event in scope shares the name,
                                // since the bare name would then refer to that symbol.
                                if (!UserSymbolTracker.Instance.IsLocalInScope(name) && !UserSymbolTracker.Instance.IsMethodOfCurrentType(name) && !UserSymbolTracker.Instance.IsFieldInScope(name) && !UserSymbolTracker.Instance.IsFieldInScopeIgnoringCase(name) && !UserSymbolTracker.Instance.IsPropertyInScopeIgnoringCase(name) && !UserSymbolTracker.Instance.IsEventInCurrentNamespace(name) && !UserSymbolTracker.Instance.IsEventInAnyEnclosingNamespace(name))
                                {
                                    if (name == "Nullable")
                                        nullable = true;
                                    else
                                        noNullable = true;
                                    match = true;
                                    // For Constants and Strings the class qualifier goes too, so
                                    // Microsoft.VisualBasic.Strings.Len(s) becomes Len(s); the +1
                                    // in the removal length covers the trailing dot.
                                    if (ns.Name == "Microsoft.VisualBasic" && (name == "Constants" || name == "Strings"))
                                    {
                                        match2 = name;
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                else
                {
                    match = true;
                }
                if (match)
                {
                    if (match2.Length > 0)
                        line = line.Remove(index, (ns.Name + "." + match2).Length + 1);
                    else
                        line = line.Remove(index, (ns.Name).Length + 1);
                    // When the nullable-shorthand option is on, removing a Nullable qualifier does
                    // not by itself mark the namespace used; every other removal does.
                    if (!Options.ConversionOptions.UseNullableShorthand || nullable == false || noNullable)
                        used = true;
                }
            }
        }
        return used;
    }

    /// <summary>
    /// One line per flagged namespace in list order, then System.Linq if marked. For a target that
    /// is neither C# nor VB, only the LINQ line can appear, and it takes the Imports form.
    /// </summary>
    public IReadOnlyList<string> UsedNamespaces
    {
        get
        {
            List<string> sourceLines = new List<string>();
            foreach (NamespaceInfo N in Namespaces)
            {
                if (N.Used)
                {
                    if (App.TargetIsCSharp)
                        sourceLines.Add("using " + N.Name + ";");
                    else if (App.TargetIsVB)
                        sourceLines.Add("Imports " + N.Name);
                }
            }
            if (linqUsed)
            {
                if (App.TargetIsCSharp)
                    sourceLines.Add("using System.Linq;");
                else
                    sourceLines.Add("Imports System.Linq");
            }
            return sourceLines;
        }
    }
    /// <summary>
    /// Builds the same lines joined with CRLF, skipping namespace lines already in code. The VB
    /// check includes the line break so that Imports System.Text is not mistaken for Imports
    /// System. The System.Linq line is added without this check.
    /// </summary>
    public string Header(StringBuilder code)
    {
        string header = "";
        foreach (NamespaceInfo N in Namespaces)
        {
            if (N.Used)
            {
                if (App.TargetIsCSharp)
                {
                    string line = "using " + N.Name + ";";
                    if (StringHelper.IndexOfCode(code.ToString(), line, 0, true) == -1)
                    {
                        if (header.Length > 0)
                            header += "\r\n";
                        header += line;
                    }
                }
                else if (App.TargetIsVB)
                {
                    string line = "Imports " + N.Name;
                    if (StringHelper.IndexOfCode(code.ToString(), line + "\r\n", 0, true) == -1)
                    {
                        if (header.Length > 0)
                            header += "\r\n";
                        header += line;
                    }
                }
            }
        }
        if (linqUsed)
        {
            if (header.Length > 0)
                header += "\r\n";
            if (App.TargetIsCSharp)
                header += "using System.Linq;";
            else
                header += "Imports System.Linq";
        }
        return header;
    }
    private sealed class NamespaceInfo
    {
        public bool Used;
        public string Name
        {
            get;
        }
        public bool IsSystem
        {
            get;
        }
        public List<string> DefinedNames
        {
            get;
        } = new List<string>();
        /// <summary>
        /// Names that UserSymbolTracker knows as types, or that the converter reports as primary
        /// public types, are dropped, so qualifiers before them are never removed.
        /// </summary>
        public NamespaceInfo(string name, IReadOnlyList<string> definedNames)
        {
            Name = name;
            IsSystem = name == "System";
            foreach (string definedName in definedNames)
            {
                if (!UserSymbolTracker.Instance.IsKnownType(definedName, 0) && !CSConvert.Converter.IsPrimaryPublicType(definedName, 0))
                {
                    DefinedNames.Add(definedName);
                }
            }
        }
    }
}
