/*
 * Helpers for reading Visual Basic source line by line: they recognise VB cast keywords and map
 * them to type names or DataType values, and they find the line that closes a VB block such as a
 * namespace, type, method, loop, Using, Select or If. Most scanners trim each line, skip blank and
 * whole-line comment lines, strip any trailing comment with CodeComments, then match keywords with
 * StringHelper. The method-aware scanners share a lazily created stack of open Function/Sub blocks
 * kept by UpdateStackForNestedBlocks. MethodEnds reports a method end only while that stack is
 * null, so an inner multi-line Function(...) body cannot end the outer method. Several members
 * read App flags, so results depend on the conversion direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Stateless: every member is static, and the three lists below are only read after initialisation.
/// </summary>
internal static class CSharpMethodsVB
{
    /// <summary>
    /// The four VB cast operator names. IsArrayCast, IsVBInstruction and LooksLikeIntegerArrayIndex
    /// all match against this list, using ordinal case-sensitive comparison for Contains and ==.
    /// </summary>
    private static readonly IReadOnlyList<string> VBArrayCastTypes = new List<string> { "CType", "CTypeDynamic", "DirectCast", "TryCast" };

    /// <summary>
    /// The sixteen VB conversion functions. ConvertTypeToArrayReferenceName has a case for each
    /// one; ConvertTypeToDataType has a case for all but CObj.
    /// </summary>
    private static readonly IReadOnlyList<string> VBCastExceptions = new List<string> { "CInt", "CUInt", "CLng", "CULng", "CShort", "CUShort", "CBool", "CStr", "CDbl", "CSng", "CChar", "CDate", "CByte", "CSByte", "CDec", "CObj" };

    /// <summary>
    /// Keywords that UpdateStackForNestedBlocks looks for when deciding whether a line opens a
    /// nested Function or Sub block.
    /// </summary>
    private static readonly IReadOnlyList<string> VBMethodKeywords = new List<string> { "Function", "Sub" };

    /// <summary>
    /// Returns true when source ends with one of the four cast operator names, so "x = DirectCast"
    /// matches and "DirectCast(a" does not.
    /// </summary>
    public static bool IsArrayCast(string source)
    {
        foreach (string arrayCastType in VBArrayCastTypes)
        {
            // The match is anchored at the last character of source, so a name that appears
            // earlier in the text does not count.
            if (StringHelper.EndsWithAt(source, source.Length - 1, arrayCastType, false, true))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Each of the five keywords is searched from index 0, and any hit position above -1 counts, so
    /// the keyword may appear anywhere in the text, not only at its start. The name suggests it is
    /// meant for text taken from a commented-out line.
    /// </summary>
    public static bool StartsWithCommentedOutNamespaceClassStructureEnumInterface(string source)
    {
        return StringHelper.IndexOfWord(source, "Namespace", 0, true) > -1 || StringHelper.IndexOfWord(source, "Class", 0, true) > -1 || StringHelper.IndexOfWord(source, "Structure", 0, true) > -1 || StringHelper.IndexOfWord(source, "Enum", 0, true) > -1 || StringHelper.IndexOfWord(source, "Interface", 0, true) > -1;
    }

    /// <summary>
    /// Exact, case-sensitive lookup among the sixteen conversion function names, so "CInt" is true
    /// and "cint" is false.
    /// </summary>
    public static bool IsVBException(string a_type)
    {
        return VBCastExceptions.Contains(a_type);
    }

    /// <summary>
    /// Appends all sixteen names in declared order to the caller's list without checking for
    /// entries already present, so calling it twice adds duplicates.
    /// </summary>
    public static void AddVBExceptions(List<string> list)
    {
        list.AddRange(VBCastExceptions);
    }

    /// <summary>
    /// Despite its name, this checks the four cast operator names, not the conversion function list
    /// that IsVBException uses.
    /// </summary>
    public static bool IsVBInstruction(string a_type)
    {
        return VBArrayCastTypes.Contains(a_type);
    }

    /// <summary>
    /// Adjusts a type-argument string (constant) and a companion text (constants) for the
    /// conversion direction. When the target is VB, the type references are converted, and if the
    /// source is C#, square brackets become parentheses. When the source is VB and the target is
    /// not, the type arguments are rewrapped in angle brackets and parentheses become square
    /// brackets, for example "a(0)" becomes "a[0]". If neither flag is set, both references are
    /// left unchanged.
    /// </summary>
    public static void ConvertPIAndPIMinus1(ref string constant, ref string constants)
    {
        if (App.TargetIsVB)
        {
            StatementsCS.ConvertTypeRefs(ref constant);
            if (App.SourceIsCSharp)
            {
                constants = constants.Replace('[', '(').Replace(']', ')');
            }
        }
        else if (App.SourceIsVB)
        {
            // An empty constant is skipped so that no bare "<>" is produced; otherwise the type
            // arguments are joined with ", " inside angle brackets.
            if (constant.Length > 0)
                constant = "<" + string.Join(", ", GenericArguments.GetTypeArguments(constant)) + ">";
            constants = constants.Replace('(', '[').Replace(')', ']');
        }
    }

    public static int EndIndexOfNamespace(List<string> sourceLines, int lineIndex)
    {
        int nextNamespaceCounter = 1;
        // Scanning starts after the opening line, because that line is already counted in the
        // initial depth of 1.
        for (int j = (lineIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            // Whole-line comments are skipped so commented-out keywords do not change the depth.
            // Stripping the trailing comment lets a line such as "End Namespace ' A" still match.
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Namespace", false, true))
                {
                    nextNamespaceCounter--;
                    if (nextNamespaceCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.StartsWithAt(trimmedLine, 0, "Namespace ", false, true))
                {
                    nextNamespaceCounter++;
                }
            }
        }
        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Same depth counting as EndIndexOfNamespace, applied to classes. A nested class is found by
    /// searching for the word anywhere in the line, and reaching an exact "End Namespace" gives up
    /// with -1, because a class cannot extend past its namespace.
    /// </summary>
    public static int EndIndexOfClass(List<string> sourceLines, int lineIndex)
    {
        int nextClassCounter = 1;
        for (int j = (lineIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);
                // "End Class" is tested before the nesting test, so a closing line is never also
                // counted as a nested class.
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Class", false, true))
                {
                    nextClassCounter--;
                    if (nextClassCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.IndexOfWord(trimmedLine, "Class ", 0, true) > -1)
                {
                    nextClassCounter++;
                    // A declaration line cannot be "End Namespace", so the abort check below is
                    // skipped for it.
                    continue;
                }
                // This is an exact, case-sensitive comparison on the trimmed line after its
                // trailing comment has been removed.
                if (trimmedLine == "End Namespace")
                {
                    return -1; // this shouldn't happen
                }
            }
        }
        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Depth counting for Structure blocks, as in EndIndexOfClass. Reaching an exact "End
    /// Namespace" or "End Class" returns -1 because the structure would have to close before
    /// either.
    /// </summary>
    public static int EndIndexOfStructure(List<string> sourceLines, int lineIndex)
    {
        int nextStructureCounter = 1;
        for (int j = (lineIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Structure", false, true))
                {
                    nextStructureCounter--;
                    if (nextStructureCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.IndexOfWord(trimmedLine, "Structure ", 0, true) > -1)
                {
                    nextStructureCounter++;
                    continue;
                }
                if ((trimmedLine == "End Namespace") || (trimmedLine == "End Class"))
                {
                    return -1; // this shouldn't happen
                }
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// No depth counter is kept here, so the first "End Module" after lineIndex is taken as the
    /// close. Reaching an exact "End Namespace" or "End Class" first gives -1.
    /// </summary>
    public static int EndIndexOfModule(List<string> sourceLines, int lineIndex)
    {
        for (int j = (lineIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Module", false, true))
                {
                    return j;
                }
                if ((trimmedLine == "End Namespace") || (trimmedLine == "End Class"))
                {
                    return -1; // this shouldn't happen
                }
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Depth counting for Interface blocks. A line containing the word "Interface " raises the
    /// depth, and an exact "End Namespace" or "End Class" aborts with -1.
    /// </summary>
    public static int EndIndexOfInterface(List<string> sourceLines, int lineIndex)
    {
        int nextInterfaceCounter = 1;
        for (int j = (lineIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Interface", false, true))
                {
                    nextInterfaceCounter--;
                    if (nextInterfaceCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.IndexOfWord(trimmedLine, "Interface ", 0, true) > -1)
                {
                    nextInterfaceCounter++;
                    continue;
                }
                if ((trimmedLine == "End Namespace") || (trimmedLine == "End Class"))
                {
                    return -1; // this shouldn't happen
                }
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Depth counting for Enum blocks, in the same way as EndIndexOfInterface but keyed on "Enum "
    /// and "End Enum".
    /// </summary>
    public static int EndIndexOfEnum(List<string> sourceLines, int lineIndex)
    {
        int nextEnumCounter = 1;
        for (int j = (lineIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Enum", false, true))
                {
                    nextEnumCounter--;
                    if (nextEnumCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.IndexOfWord(trimmedLine, "Enum ", 0, true) > -1)
                {
                    nextEnumCounter++;
                    continue;
                }
                if ((trimmedLine == "End Namespace") || (trimmedLine == "End Class"))
                {
                    return -1; // this shouldn't happen
                }
            }
        }

        return -1; // this shouldn't happen
    }

    public static int EndIndexOfMethod(List<string> sourceLines, int methodStartIndex)
    {
        Stack<string> stackBlockTypes = null;
        for (int j = (methodStartIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                // MethodEnds must run before the stack update. If the order were reversed, the End
                // Function that closes an inner block would pop the stack first and then be taken
                // as the method's own end.
                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return j;
                }

                // The isMethod output is discarded; only the stack is needed here.
                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);

                // The type-end check runs after the stack update. Reaching the end of a class,
                // structure, module, enum or interface means the scan has left the type without
                // finding the method's end.
                if (IsClassStructureModuleEnumOrInterfaceEnd(trimmedLine))
                {
                    return -1; // this shouldn't happen
                }
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Returns the first "End Event" after methodStartIndex. Event accessor blocks are not tracked
    /// for depth, and the scan returns -1 if an enclosing type closes first.
    /// </summary>
    public static int EndIndexOfEventMethod(List<string> sourceLines, int methodStartIndex)
    {
        for (int j = (methodStartIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Event", false, true))
                {
                    return j;
                }

                if (IsClassStructureModuleEnumOrInterfaceEnd(trimmedLine))
                {
                    return -1; // this shouldn't happen
                }
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Matches a Do block with its Loop line using a depth counter. Only an exact "Do", or a line
    /// starting "Do While" or "Do Until", counts as a nested opener. If the enclosing method ends
    /// before the counter reaches zero, the method returns -1.
    /// </summary>
    public static int EndIndexOfDoLoop(List<string> sourceLines, int doLineIndex)
    {
        Stack<string> stackBlockTypes = null;
        int nextLoopCounter = 1;
        for (int j = (doLineIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);

                // The prefix match covers "Loop", "Loop While cond" and "Loop Until cond".
                if (StringHelper.StartsWithAt(trimmedLine, 0, "Loop", false, true))
                {
                    nextLoopCounter--;
                    if (nextLoopCounter == 0)
                    {
                        return j;
                    }
                }
                else if ((trimmedLine == "Do") || StringHelper.StartsWithAt(trimmedLine, 0, "Do While", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "Do Until", false, true))
                {
                    nextLoopCounter++;
                    continue;
                }

                // A method end seen before the matching Loop means the Do block has no close
                // inside this method. The check is suppressed while an inner Function/Sub block is
                // open.
                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return -1; // this shouldn't happen
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Matches a Using block with "End Using" by depth. The closer must equal "End Using" exactly,
    /// while any line starting with "Using" counts as a nested opener. A method end reached first
    /// gives -1.
    /// </summary>
    public static int EndIndexOfUsing(List<string> sourceLines, int usingStartIndex)
    {
        Stack<string> stackBlockTypes = null;
        int nextUsingCounter = 1;
        for (int j = (usingStartIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);

                if (trimmedLine == "End Using")
                {
                    nextUsingCounter--;
                    if (nextUsingCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.StartsWithAt(trimmedLine, 0, "Using", false, true))
                {
                    nextUsingCounter++;
                    continue;
                }

                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return -1; // this shouldn't happen
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Matches "Select ..." with "End Select" by depth. Any line starting with "Select", such as
    /// "Select Case x", counts as nested, and the closer must match exactly.
    /// </summary>
    public static int EndIndexOfSelect(List<string> sourceLines, int selectStartIndex)
    {
        Stack<string> stackBlockTypes = null;
        int nextSelectCounter = 1;
        for (int j = (selectStartIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);

                if (trimmedLine == "End Select")
                {
                    nextSelectCounter--;
                    if (nextSelectCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.StartsWithAt(trimmedLine, 0, "Select", false, true))
                {
                    nextSelectCounter++;
                    continue;
                }

                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return -1; // this shouldn't happen
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Matches a multi-line If with its "End If" by depth. A nested If counts only if its line
    /// starts with "If" and either ends with Then or has no Then at all. "If x Then" therefore
    /// counts, while the one-line form "If x Then y = 1" has Then in the middle and no End If, so
    /// it does not.
    /// </summary>
    public static int EndIndexOfIf(List<string> sourceLines, int ifStartIndex)
    {
        Stack<string> stackBlockTypes = null;
        int nextIfCounter = 1;
        for (int j = (ifStartIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);

                if (trimmedLine == "End If")
                {
                    nextIfCounter--;
                    if (nextIfCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.StartsWithAt(trimmedLine, 0, "If", false, true) && (StringHelper.EndsWithAt(trimmedLine, trimmedLine.Length - 1, "Then", false, true) || StringHelper.IndexOfWord(trimmedLine, "Then", 0, true) == -1))
                {
                    nextIfCounter++;
                    continue;
                }

                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return -1; // this shouldn't happen
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// A single counter covers While and Do loops together. "Loop..." or "End While" lowers it, and
    /// lines starting with While or Do raise it. For "While a", "Do", "Loop", "End While", the
    /// counter goes 1, 2, 1, 0 and the method returns the End While line.
    /// </summary>
    public static int EndIndexOfWhileLoop(List<string> sourceLines, int whileStartIndex)
    {
        Stack<string> stackBlockTypes = null;
        int nextLoopCounter = 1;
        for (int j = (whileStartIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);

                if (StringHelper.StartsWithAt(trimmedLine, 0, "Loop", false, true) || (trimmedLine == "End While"))
                {
                    nextLoopCounter--;
                    if (nextLoopCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.StartsWithAt(trimmedLine, 0, "While", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "Do", false, true))
                {
                    nextLoopCounter++;
                    continue;
                }

                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return -1; // this shouldn't happen
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// Matches For with Next by depth. The "For" prefix also covers "For Each", and any line
    /// starting with "Next", including "Next i", closes one level.
    /// </summary>
    public static int EndIndexOfForLoop(List<string> sourceLines, int forStartIndex)
    {
        Stack<string> stackBlockTypes = null;
        int nextLoopCounter = 1;
        for (int j = (forStartIndex + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 && !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);

                if (StringHelper.StartsWithAt(trimmedLine, 0, "Next", false, true))
                {
                    nextLoopCounter--;
                    if (nextLoopCounter == 0)
                    {
                        return j;
                    }
                }
                else if (StringHelper.StartsWithAt(trimmedLine, 0, "For", false, true))
                {
                    nextLoopCounter++;
                    continue;
                }

                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return -1; // this shouldn't happen
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }
        }

        return -1; // this shouldn't happen
    }

    /// <summary>
    /// True for lines that close a block counted by BlockStarts: Loop, Next, and End
    /// If/Select/With/While/Using/SyncLock. The outer "End" test skips the six specific comparisons
    /// for lines that cannot match them.
    /// </summary>
    public static bool IsLoopToContinue(string trimmedLine)
    {
        return StringHelper.StartsWithAt(trimmedLine, 0, "Loop", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "Next", false, true) || (StringHelper.StartsWithAt(trimmedLine, 0, "End", false, true) && (StringHelper.StartsWithAt(trimmedLine, 0, "End If", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Select", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End With", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End While", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Using", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End SyncLock", false, true)));
    }

    /// <summary>
    /// Callers pass "stack != null", so while any inner Function/Sub block is open this always
    /// returns false. Otherwise it is true for lines starting End Sub, End Function, End Property,
    /// End Event or End Operator.
    /// </summary>
    public static bool MethodEnds(string trimmedLine, bool inNestedLoopAndOrLoop)
    {
        if (inNestedLoopAndOrLoop)
        {
            return false;
        }

        if (StringHelper.StartsWithAt(trimmedLine, 0, "End", false, true))
        {
            if (StringHelper.StartsWithAt(trimmedLine, 0, "End Sub", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Function", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Property", false, true))
            {
                return true;
            }

            if (StringHelper.StartsWithAt(trimmedLine, 0, "End Event", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Operator", false, true))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True for the five type-closing lines. "End Namespace" is not included, so callers that must
    /// stop there test for it separately, as FindEndOfBlockIndex does.
    /// </summary>
    public static bool IsClassStructureModuleEnumOrInterfaceEnd(string trimmedLine)
    {
        return StringHelper.StartsWithAt(trimmedLine, 0, "End", false, true) && (StringHelper.StartsWithAt(trimmedLine, 0, "End Class", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Structure", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Module", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Enum", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Interface", false, true));
    }

    /// <summary>
    /// Searches forward from startPosition for a line that matches a_sub, and sets currentIndex to
    /// the matching line or leaves it at -1. isPrivateSearch requires the whole line to be equal;
    /// internalOrPrivateSearch requires a prefix match; otherwise IndexOfCode may find a_sub
    /// anywhere in the code part. Scope.Local stops at the method end or at a block closer at depth
    /// zero. Other scopes except Global stop at a type end, and Global scans to the end of the
    /// list.
    /// </summary>
    public static bool Contains(IReadOnlyList<string> sourceLines, string a_sub, Scope searchScope, int startPosition, bool isPrivateSearch, bool internalOrPrivateSearch, out int currentIndex, string prefixToStripFromSub)
    {
        currentIndex = -1;
        int skipAheadCounter = 0;
        Stack<string> stackBlockTypes = null;

        for (int i = startPosition; i < sourceLines.Count; i++)
        {
            string trimmedLine = sourceLines[i].Trim();

            if (trimmedLine.Length == 0 || StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                continue;
            }

            CodeComments.SplitTrailingComment(ref trimmedLine, out _);

            // In local scope the method-end check runs before the stack update, for the same
            // reason as in EndIndexOfMethod.
            if (searchScope == Scope.Local)
            {
                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return false;
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }

            if (isPrivateSearch)
            {
                if (App.SourceIsVB)
                {
                    // A VB source is compared without regard to case, because VB identifiers and
                    // keywords are case-insensitive; any other source is compared exactly.
                    if (string.Equals(trimmedLine, a_sub, StringComparison.OrdinalIgnoreCase))
                    {
                        currentIndex = i;
                        return true;
                    }
                }

                else if (trimmedLine == a_sub)
                {
                    currentIndex = i;
                    return true;
                }
            }
            else if (internalOrPrivateSearch)
            {
                if (StringHelper.StartsWithAt(trimmedLine, 0, a_sub, false, !App.SourceIsVB))
                {
                    // A line starting with a_sub is rejected if it also starts with
                    // prefixToStripFromSub, and an empty prefix disables this exclusion. For
                    // example, with a_sub "Dim x" and prefix "Dim xy", "Dim xy = 1" is rejected
                    // and "Dim x = 1" is accepted.
                    if (prefixToStripFromSub.Length > 0)
                    {
                        if (!StringHelper.StartsWithAt(trimmedLine, 0, prefixToStripFromSub, false, !App.SourceIsVB))
                        {
                            currentIndex = i;
                            return true;
                        }
                    }
                    else
                    {
                        currentIndex = i;
                        return true;
                    }
                }
            }
            else if (StringHelper.IndexOfCode(trimmedLine, a_sub, 0, !App.SourceIsVB) > - 1)
            {
                currentIndex = i;
                return true;
            }

            // The match test runs before this bookkeeping, so a matching line is reported even if
            // it also closes a block. Openers (mid-block keywords excluded) raise skipAheadCounter
            // and closers lower it. A closer at zero means the block containing startPosition has
            // ended: starting inside an If body, "For i" gives 1, "Next" gives 0, and "End If"
            // then returns false.
            if (searchScope == Scope.Local)
            {
                if (BlockStarts(trimmedLine, false))
                {
                    skipAheadCounter++;
                }
                else if (IsLoopToContinue(trimmedLine))
                {
                    if (skipAheadCounter == 0)
                    {
                        return false;
                    }

                    skipAheadCounter--;
                }
            }

            else if (searchScope != Scope.Global && IsClassStructureModuleEnumOrInterfaceEnd(trimmedLine))
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the line where the block at or after lineIndex stops: a mid-block
    /// keyword, a closer, a method end, or a type or namespace end. Scanning includes lineIndex
    /// itself, so an opener there raises the counter to 1, which is why depth 1 is treated as the
    /// top level. For "If a Then", "x = 1", "Else", the method returns the Else line. It returns -1
    /// if the list runs out.
    /// </summary>
    public static int FindEndOfBlockIndex(IReadOnlyList<string> sourceLines, int lineIndex)
    {

        int skipAheadCounter = 0;
        Stack<string> stackBlockTypes = null;

        for (int i = lineIndex; i < sourceLines.Count; i++)
        {
            string trimmedLine = sourceLines[i].Trim();

            if (trimmedLine.Length == 0 || StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                continue;
            }

            CodeComments.SplitTrailingComment(ref trimmedLine, out _);

            // A method end also ends the block, unless an inner Function/Sub block is still open.
            if (MethodEnds(trimmedLine, stackBlockTypes != null))
            {
                return i;
            }

            UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);

            // Mid-block keywords end the block only at the top level. An Else that belongs to a
            // nested If, reached when the counter is 2 or more, is passed over.
            if (skipAheadCounter <= 1)
            {
                if (StringHelper.StartsWithAt(trimmedLine, 0, "Else", false, true))
                {
                    return i;
                }

                if (StringHelper.StartsWithAt(trimmedLine, 0, "ElseIf", false, true))
                {
                    return i;
                }

                if (StringHelper.StartsWithAt(trimmedLine, 0, "Catch", false, true))
                {
                    return i;
                }

                if (StringHelper.StartsWithAt(trimmedLine, 0, "Finally", false, true))
                {
                    return i;
                }
            }

            // BlockStarts is called with false so that Else and Catch lines are not counted as new
            // depth.
            if (BlockStarts(trimmedLine, false))
            {
                skipAheadCounter++;
            }
            else if (IsLoopToContinue(trimmedLine))
            {
                // For "If a Then"(1), "For i"(2), "Next": the counter is 2, so it drops to 1 and
                // scanning goes on. The following "End If" with counter 1 is then returned.
                if (skipAheadCounter <= 1)
                {
                    return i;
                }

                skipAheadCounter--;
            }
            else if (IsClassStructureModuleEnumOrInterfaceEnd(trimmedLine) || (trimmedLine == "End Namespace"))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Appends to inlineMethod every line in the inclusive range that matches trimmedLine, using
    /// the original untrimmed text. The three match modes are exact equality, prefix, and
    /// IndexOfCode anywhere, chosen in that order of precedence as in Contains, except that all
    /// comparisons here are case-sensitive. sourceLines itself is not changed.
    /// </summary>
    public static void CopyRemainingLocalMethodLinesToInlineMethod(IReadOnlyList<string> sourceLines, string trimmedLine, int localMethodStartLine, int localMethodEndLine, bool isPrivateSearch, bool internalOrPrivateSearch, List<string> inlineMethod)
    {
        for (int j = localMethodStartLine; j <= localMethodEndLine; j++)
        {
            string trimmedLocalMethodLine = sourceLines[j].Trim();

            if (trimmedLocalMethodLine.Length == 0 || StringHelper.StartsWith(trimmedLocalMethodLine, CodeComments.LineCommentToken))
            {
                continue;
            }

            // Trailing comments are kept when internalOrPrivateSearch is set. This does not affect
            // a prefix match, but it does apply when isPrivateSearch is also set, because equality
            // is then tested against the line with its comment.
            if (!internalOrPrivateSearch)
            {
                CodeComments.SplitTrailingComment(ref trimmedLocalMethodLine, out _);
            }


            if (isPrivateSearch)
            {
                if (trimmedLocalMethodLine == trimmedLine)
                {
                    inlineMethod.Add(sourceLines[j]);
                }
            }
            else if (internalOrPrivateSearch)
            {
                if (StringHelper.StartsWithAt(trimmedLocalMethodLine, 0, trimmedLine, false, true))
                {
                    inlineMethod.Add(sourceLines[j]);
                }
            }

            else if (StringHelper.IndexOfCode(trimmedLocalMethodLine, trimmedLine, 0, true) > -1)
            {
                inlineMethod.Add(sourceLines[j]);
            }
        }
    }

    /// <summary>
    /// Looks for toFind only in trailing comments, that is, comments after code on the same line,
    /// and sets currentIndex to the hit or -1. Local scope stops at the method end, and any
    /// non-Global scope stops at a line starting "End Class" or "End Namespace". No block depth is
    /// tracked here, unlike Contains.
    /// </summary>
    public static bool CommentContains(List<string> sourceLines, string toFind, Scope searchScope, int startPosition, out int currentIndex)
    {
        currentIndex = -1;
        Stack<string> stackBlockTypes = null;

        for (int i = startPosition; i < sourceLines.Count; i++)
        {
            string trimmedLine = sourceLines[i].Trim();

            // Whole-line comments are skipped before the comment is split off, so text that
            // appears only in them is never found.
            if (trimmedLine.Length == 0 || StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                continue;
            }

            CodeComments.SplitTrailingComment(ref trimmedLine, out string comment);

            if (searchScope == Scope.Local)
            {
                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    return false;
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }

            if (searchScope != Scope.Global)
            {
                if (StringHelper.StartsWithAt(trimmedLine, 0, "End Class", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "End Namespace", false, true))
                {
                    return false;
                }
            }

            if (StringHelper.IndexOfCode(comment, toFind, 0, true) > -1)
            {
                currentIndex = i;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Moves a local method out of sourceLines into inlineMethod. The declaration comes first, then
    /// every following line, including blank and comment lines, up to and including the method's
    /// end line. The caller's methodLine and each moved line are set to "ignore" rather than
    /// removed. If no end is found, every remaining line is moved.
    /// </summary>
    public static void StripInlineMethodFromSourceLines(ref string methodLine, List<string> sourceLines, int localMethodDeclarationLine, List<string> inlineMethod)
    {
        inlineMethod.Add(methodLine);
        // Replacing lines with a marker instead of removing them keeps the list count and the
        // indexes of later lines unchanged for callers that hold positions.
        methodLine = "ignore";

        Stack<string> stackBlockTypes = null;

        for (int j = (localMethodDeclarationLine + 1); j < sourceLines.Count; j++)
        {
            string trimmedLine = sourceLines[j].Trim();
            if (trimmedLine.Length > 0 &&
                !StringHelper.StartsWith(trimmedLine, CodeComments.LineCommentToken))
            {
                CodeComments.SplitTrailingComment(ref trimmedLine, out _);

                // The end line is moved as well before stopping, so the method's closing line does
                // not stay behind in sourceLines.
                if (MethodEnds(trimmedLine, stackBlockTypes != null))
                {
                    inlineMethod.Add(sourceLines[j]);
                    sourceLines[j] = "ignore";
                    break;
                }

                UpdateStackForNestedBlocks(trimmedLine, ref stackBlockTypes, out _);
            }
            // Blank and comment-only lines skip the checks above but are still moved.
            inlineMethod.Add(sourceLines[j]);
            sourceLines[j] = "ignore";
        }
    }

    /// <summary>
    /// True when a line opens a block that has a matching closer. Else, ElseIf, Catch and Finally
    /// return includeMidBlockKeywords, so depth counters pass false to avoid counting them twice.
    /// Try and Finally must make up the whole line, case-insensitively for VB source, while the
    /// other keywords are prefix matches. "Select Case x", "For Each", "With obj" and "SyncLock o"
    /// are true; "If a Then b" is false.
    /// </summary>
    public static bool BlockStarts(string trimmedLine, bool includeMidBlockKeywords)
    {
        // The same multi-line If test as in EndIndexOfIf: the line ends with Then, or contains no
        // Then word at all.
        if (StringHelper.StartsWithAt(trimmedLine, 0, "If", false, true) && (StringHelper.EndsWithAt(trimmedLine, trimmedLine.Length - 1, "Then", false, true) || StringHelper.IndexOfWord(trimmedLine, "Then", 0, true) == -1))
        {
            return true;
        }

        if (StringHelper.StartsWithAt(trimmedLine, 0, "Else", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "ElseIf", false, true))
        {
            return includeMidBlockKeywords;
        }

        if (StringHelper.StartsWithAt(trimmedLine, 0, "Catch", false, true))
        {
            return includeMidBlockKeywords;
        }

        if (App.SourceIsVB)
        {
            if (string.Equals(trimmedLine, "Try", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.Equals(trimmedLine, "Finally", StringComparison.OrdinalIgnoreCase))
            {
                return includeMidBlockKeywords;
            }
        }
        else
        {
            if (trimmedLine == "Try")
            {
                return true;
            }

            if (trimmedLine == "Finally")
            {
                return includeMidBlockKeywords;
            }
        }

        if (StringHelper.StartsWithAt(trimmedLine, 0, "Select", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "For", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "With", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "Do", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "While", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "Using", false, true) || StringHelper.StartsWithAt(trimmedLine, 0, "SyncLock", false, true))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when toCompare is the last argument of a call to one of the four cast operators. The
    /// text must be preceded by a comma and followed by ')', and the word before the matching '('
    /// must be the operator name, as for "Integer" in "DirectCast(a, Integer)". The length test
    /// before NextChar keeps the lookup inside source.
    /// </summary>
    public static bool LooksLikeIntegerArrayIndex(string source, string toCompare, int indexOfToCompare)
    {
        if (source.Length > (indexOfToCompare + toCompare.Length) && StringHelper.NextChar(source, indexOfToCompare + toCompare.Length) == ')' && indexOfToCompare > 0 && StringHelper.PreviousChar(source, (indexOfToCompare - 1)) == ',')
        {
            // This takes the first ')' at or after the end of toCompare, which is the one the
            // NextChar check just confirmed.
            int endParenthesisIndex = source.IndexOf(')', (indexOfToCompare + toCompare.Length));

            // The qualified word just before the matching opening bracket is the name of the
            // called function or operator.
            int typeBeginIndex = BracketHelper.FindOpeningBracket(source, endParenthesisIndex);
            if (typeBeginIndex > -1)
            {
                string typeString = IdentifierHelper.GetQualifiedWordBefore(source, typeBeginIndex - 1);

                if (typeString.Length == 0)
                {
                    return false;
                }

                // The comparison is exact and case-sensitive, so a lower-case spelling of a cast
                // operator is not recognised.
                foreach (string arrayToCastReferenceTypeName in VBArrayCastTypes)
                {
                    if (typeString == arrayToCastReferenceTypeName)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Maps each conversion function to the name of the VB type it produces. CDate gives the
    /// qualified "System.DateTime" rather than a keyword. Any other input, including the cast
    /// operators, gives "". Matching is case-sensitive.
    /// </summary>
    public static string ConvertTypeToArrayReferenceName(string typePairStartsWithName)
    {
        switch (typePairStartsWithName)
        {
            case "CInt":
                return "Integer";
            case "CUInt":
                return "UInteger";
            case "CLng":
                return "Long";
            case "CULng":
                return "ULong";
            case "CShort":
                return "Short";
            case "CUShort":
                return "UShort";
            case "CBool":
                return "Boolean";
            case "CStr":
                return "String";
            case "CDbl":
                return "Double";
            case "CSng":
                return "Single";
            case "CChar":
                return "Char";
            case "CDate":
                return "System.DateTime";
            case "CByte":
                return "Byte";
            case "CSByte":
                return "SByte";
            case "CDec":
                return "Decimal";
            case "CObj":
                return "Object";
            default:
                return "";
        }
    }

    /// <summary>
    /// The same keys mapped to DataType values, with CSng mapped to Float. CObj has no case, so it
    /// returns None just like an unknown name, and None cannot tell the two apart.
    /// </summary>
    public static DataType ConvertTypeToDataType(string typePairStartsWithName)
    {
        switch (typePairStartsWithName)
        {
            case "CInt":
                return DataType.Int;
            case "CUInt":
                return DataType.UnsignedInt;
            case "CLng":
                return DataType.Long;
            case "CULng":
                return DataType.UnsignedLong;
            case "CShort":
                return DataType.Short;
            case "CUShort":
                return DataType.UnsignedShort;
            case "CBool":
                return DataType.Boolean;
            case "CStr":
                return DataType.String;
            case "CDbl":
                return DataType.Double;
            case "CSng":
                return DataType.Float;
            case "CChar":
                return DataType.Char;
            case "CDate":
                return DataType.Date;
            case "CByte":
                return DataType.Byte;
            case "CSByte":
                return DataType.SByte;
            case "CDec":
                return DataType.Decimal;
            default:
                return DataType.None;
        }
    }

    #region stack-dependent

    /// <summary>
    /// First, if the line starts with "End " followed by the keyword on top of the stack, that
    /// entry is popped, and an emptied stack is reset to null so that "!= null" means at least one
    /// open block. Then, in lines containing '(', each Function or Sub word that is directly
    /// followed by '(' and whose matching ')' is the line's last character is pushed, and isMethod
    /// is set. "Dim f = Function(x)" is pushed, but "Dim g = Function(x) x * 2" is not, because the
    /// body follows on the same line.
    /// </summary>
    public static void UpdateStackForNestedBlocks(string line, ref Stack<string> stackBlockTypes, out bool isMethod)
    {
        isMethod = false;

        // The pop runs before the push scan, so one line can both close the innermost block and
        // open a new one.
        if (stackBlockTypes != null && stackBlockTypes.Count > 0 && StringHelper.StartsWithAt(line, 0, "End " + stackBlockTypes.Peek(), true, true))
        {
            stackBlockTypes.Pop();

            if (stackBlockTypes.Count == 0)
            {
                stackBlockTypes = null;
            }
        }

        if (line.IndexOf('(') > -1)
        {
            foreach (string methodType in VBMethodKeywords)
            {
                int methodNameIndex = -1;
                // Each search resumes one past the previous hit, so every occurrence of the
                // keyword in the line is examined.
                while ((methodNameIndex = StringHelper.IndexOfWord(line, methodType, methodNameIndex + 1, true)) > -1)
                {
                    // On cancellation the method returns at once, leaving the stack as it stands
                    // so far.
                    if (App.IsCancelled)
                    {
                        return;
                    }

                    if (StringHelper.NextChar(line, (methodNameIndex + methodType.Length)) == '(')
                    {
                        int startParenthesis = line.IndexOf('(', methodNameIndex);
                        int endParenthesis = BracketHelper.FindClosingBracket(line, startParenthesis);

                        if (endParenthesis > -1)
                        {
                            // For an "Iterator Function(" header, "Iterator" (8 characters) is
                            // removed from the local copy of the line. All three indexes are
                            // shifted back by 8 because they lie after the removed text, which
                            // keeps the end-of-line test below consistent with the shortened line.
                            if (StringHelper.EndsWithAt(line, (startParenthesis - 1), "Iterator Function", true, true))
                            {
                                const int intLenIterator = 8;
                                int iteratorIndex = StringHelper.LastIndexOfWholeWord(line, "Iterator", startParenthesis, true);
                                line = line.Remove(iteratorIndex, intLenIterator);

                                methodNameIndex -= intLenIterator;
                                startParenthesis -= intLenIterator;
                                endParenthesis -= intLenIterator;
                            }

                            // Only a parenthesis that closes at the end of the line counts,
                            // because a multi-line body starts on the next line.
                            if (endParenthesis == (line.Length - 1))
                            {
                                isMethod = true;

                                if (stackBlockTypes == null)
                                {
                                    stackBlockTypes = new Stack<string>();
                                }

                                stackBlockTypes.Push(methodType);
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion //stack-dependent

    /// <summary>
    /// Maps a .NET parse or convert call name to the type name that ConversionHelper produces for
    /// the matching DataType. Keyword, framework and VB spellings are all listed because the switch
    /// is case-sensitive; for example "int.Parse", "Int32.Parse" and "Integer.Parse" all give Int.
    /// Convert.ToString is the only mapping to String. Unknown names return "".
    /// </summary>
    public static string ConvertVBCastExceptionsFromVBToCS(string vbCast)
    {
        // Every occurrence of "System." is removed, not just a leading one, so
        // "System.Convert.ToInt32" and "Convert.ToInt32" reach the same case.
        vbCast = vbCast.Replace("System.", "");

        switch (vbCast)
        {
            case "Convert.ToInt32":
            case "Int32.Parse":
            case "int.Parse":
            case "Integer.Parse":
                return ConversionHelper.ConvertDataType(DataType.Int);
            case "Convert.ToUInt32":
            case "UInt32.Parse":
            case "uint.Parse":
            case "UInteger.Parse":
                return ConversionHelper.ConvertDataType(DataType.UnsignedInt);
            case "Convert.ToInt64":
            case "Int64.Parse":
            case "long.Parse":
            case "Long.Parse":
                return ConversionHelper.ConvertDataType(DataType.Long);
            case "ulong.Parse":
            case "ULong.Parse":
            case "Convert.ToUInt64":
            case "UInt64.Parse":
                return ConversionHelper.ConvertDataType(DataType.UnsignedLong);
            case "Convert.ToInt16":
            case "Int16.Parse":
            case "short.Parse":
            case "Short.Parse":
                return ConversionHelper.ConvertDataType(DataType.Short);
            case "Convert.ToUInt16":
            case "UInt16.Parse":
            case "UShort.Parse":
            case "ushort.Parse":
                return ConversionHelper.ConvertDataType(DataType.UnsignedShort);
            case "Boolean.Parse":
            case "bool.Parse":
            case "Convert.ToBoolean":
                return ConversionHelper.ConvertDataType(DataType.Boolean);
            case "Convert.ToString":
                return ConversionHelper.ConvertDataType(DataType.String);
            case "Convert.ToDouble":
            case "Double.Parse":
            case "double.Parse":
                return ConversionHelper.ConvertDataType(DataType.Double);
            case "float.Parse":
            case "Convert.ToSingle":
            case "Single.Parse":
                return ConversionHelper.ConvertDataType(DataType.Float);
            case "Char.Parse":
            case "char.Parse":
            case "Convert.ToChar":
                return ConversionHelper.ConvertDataType(DataType.Char);
            case "DateTime.Parse":
            case "Convert.ToDateTime":
                return ConversionHelper.ConvertDataType(DataType.Date);
            case "byte.Parse":
            case "Byte.Parse":
            case "Convert.ToByte":
                return ConversionHelper.ConvertDataType(DataType.Byte);
            case "Convert.ToSByte":
            case "SByte.Parse":
            case "sbyte.Parse":
                return ConversionHelper.ConvertDataType(DataType.SByte);
            case "Decimal.Parse":
            case "decimal.Parse":
            case "Convert.ToDecimal":
                return ConversionHelper.ConvertDataType(DataType.Decimal);
            default:
                return "";
        }
    }
}
