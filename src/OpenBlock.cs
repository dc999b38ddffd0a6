/// <summary>
/// Tracks one open block of the Visual Basic output while C# lines are converted, recording its
/// kind, its state, its leading trivia and the text that will close it. Callers create it in a
/// header state and may set a custom Next line or a loop footer. They then call
/// SetIncludeClosingLine, which fixes the closing text, and finally WriteClosingLine, which appends
/// the footer, the closing line and any pending trailing comment to the output. If and ElseIf
/// blocks keep their own directive state, so a closing End If can be wrapped in a matching #If when
/// the directive context has changed. The static helpers scan the raw line list around the closing
/// brace to find an #End If that belongs just before the End If.
/// </summary>
sealed class OpenBlock
{
    /// <summary>
    /// Set by SetIncludeClosingLine; when false, WriteClosingLine writes no closing line even if
    /// one was built.
    /// </summary>
    private bool includeClosingLine;
    /// <summary>
    /// Captured only for If and ElseIf blocks and null otherwise; null turns off the #If wrapping
    /// in WriteClosingLine.
    /// </summary>
    private DirectiveState directiveState;
    public BlockType BlockType { get; private set; }
    public BlockState State { get; private set; }
    private readonly string leadingTrivia = "";
    /// <summary>
    /// Set by SetLoopClosing or SetNextClosing; when non-empty it replaces the keyword from
    /// GetClosingKeyword, but only if it is set before SetIncludeClosingLine runs.
    /// </summary>
    private string customClosingLine = "";
    /// <summary>
    /// Leading trivia plus the closing keyword, or empty; fixed when SetIncludeClosingLine runs.
    /// </summary>
    private string closingLine = "";
    public string WhileFooter { get; private set; } = "";
    public OpenBlock(BlockType p,
        string leadingTrivia, DirectiveState directiveState)
    {
        BlockType = p;
        State = BlockState.HeaderState;
        this.leadingTrivia = leadingTrivia;
        // The condition in force when the block opened is kept here for comparison in
        // WriteClosingLine.
        if (directiveState != null)
            if (p == BlockType.IfBlock || p == BlockType.ElseIfBlock)
                this.directiveState = directiveState.Clone;
    }
    /// <summary>
    /// Leaves directiveState null, so blocks made this way never get #If wrapping around their
    /// closing line.
    /// </summary>
    public OpenBlock(BlockType p, BlockState s, string leadingTrivia)
    {
        BlockType = p;
        State = s;
        this.leadingTrivia = leadingTrivia;
    }

    public void SetWaitingForClosingBrace()
    {
        State = BlockState.WaitingForClosingBrace;
    }

    /// <summary>
    /// Blocks of any other kind are left unchanged.
    /// </summary>
    public void ChangeElseIfToElse()
    {
        if (BlockType == BlockType.ElseIfBlock)
            BlockType = BlockType.ElseBlock;
    }

    public OpenBlock Clone
    {
        get
        {
            // Strings and enums are immutable, so sharing them is harmless; the directive state is
            // cloned again so the two blocks do not share that object.
            OpenBlock clone = (OpenBlock)MemberwiseClone();
            if (directiveState != null)
                clone.directiveState = directiveState.Clone;
            return clone;
        }
    }

    public void SetIncludeClosingLine(bool includeClosingLine)
    {
        this.includeClosingLine = includeClosingLine;
        if (this.includeClosingLine)
        {
            string blockHeader;
            // A custom Next line wins over the default keyword; for example, 'Next i' with four
            // spaces of trivia gives '    Next i'.
            if (customClosingLine.Length > 0)
                blockHeader = customClosingLine;
            else
                blockHeader = GetClosingKeyword(BlockType);
            // Block kinds with no keyword yield an empty closingLine rather than bare trivia, so
            // nothing is written for them.
            if (blockHeader.Length > 0)
                closingLine = leadingTrivia + blockHeader;
            else
                closingLine = "";
        }
        else
            closingLine = "";
    }

    private static string GetClosingKeyword(BlockType blockType)
    {
        switch (blockType)
        {
            case BlockType.IfBlock:
            case BlockType.ElseIfBlock:
            case BlockType.ElseBlock:
                return VBKeywords.EndIf;
            case BlockType.SwitchBlock:
                return VBKeywords.EndSelect;
            case BlockType.ForBlock:
            case BlockType.ForEachBlock:
                return VBKeywords.Next;
            case BlockType.WhileBlock:
                return VBKeywords.Loop;
            case BlockType.SubBlock:
                return VBKeywords.EndSub;
            case BlockType.FunctionBlock:
                return VBKeywords.EndFunction;
            case BlockType.PropertyBlock:
                return VBKeywords.EndProperty;
            case BlockType.OperatorBlock:
                return VBKeywords.EndOperator;
            case BlockType.GetBlock:
                return VBKeywords.EndGet;
            case BlockType.SetBlock:
                return VBKeywords.EndSet;
            case BlockType.CustomEventBlock:
                return VBKeywords.EndEvent;
            case BlockType.EventAddHandlerBlock:
                return VBKeywords.End + " " + VBKeywords.AddHandler;
            case BlockType.EventRemoveHandlerBlock:
                return VBKeywords.End + " " + VBKeywords.RemoveHandler;
            case BlockType.TryBlock:
            case BlockType.CatchBlock:
            case BlockType.FinallyBlock:
                return VBKeywords.EndTry;
            case BlockType.NamespaceBlock:
                return VBKeywords.EndNamespace;
            case BlockType.ClassBlock:
                return VBKeywords.EndClass;
            case BlockType.ModuleBlock:
                return VBKeywords.EndModule;
            case BlockType.StructBlock:
                return VBKeywords.EndStructure;
            case BlockType.EnumBlock:
                return VBKeywords.EndEnum;
            case BlockType.InterfaceBlock:
                return VBKeywords.EndInterface;
            case BlockType.FunctionLambdaBlock:
                return VBKeywords.EndFunction;
            case BlockType.SubLambdaBlock:
                return VBKeywords.EndSub;
            case BlockType.LockBlock:
                return VBKeywords.EndSyncLock;
            case BlockType.UsingBlock:
                return VBKeywords.EndUsing;
            // Any unlisted block kind has no closing keyword.
            default:
                return "";
        }
    }

    public void SetLoopClosing(string variableName, string defaultName, string whileFooter)
    {
        // While blocks keep the Loop keyword and only record a footer, which WriteClosingLine
        // emits before the closing line; every other kind gets a Next line.
        if (BlockType == BlockType.WhileBlock)
            this.WhileFooter = whileFooter;
        else if (Options.ConversionOptions.IncludeVariableInNext)
        {
            // For example, variableName 'i' gives 'Next i', and an empty name with defaultName
            // 'item' gives 'Next item'.
            if (variableName.Length > 0)
                customClosingLine = $"{VBKeywords.Next} {variableName}";
            else
                customClosingLine = $"{VBKeywords.Next} {defaultName}";
        }
        else
            customClosingLine = $"{VBKeywords.Next}";
    }

    /// <summary>
    /// Same Next rule as SetLoopClosing, without the While case; it must run before
    /// SetIncludeClosingLine to take effect.
    /// </summary>
    public void SetNextClosing(string blockVariableName, string defaultName)
    {
        if (Options.ConversionOptions.IncludeVariableInNext)
        {
            if (blockVariableName.Length > 0)
                customClosingLine = $"{VBKeywords.Next} {blockVariableName}";
            else
                customClosingLine = $"{VBKeywords.Next} {defaultName}";
        }
        else
            customClosingLine = $"{VBKeywords.Next}";
    }

    public void WriteClosingLine(System.Collections.Generic.List<string> lines,
        int lineIndex, System.Text.StringBuilder output,
        DirectiveState currentDirectiveState, ref string trailingComment)
    {
        int recentIfIndex;
        // Only an End If closing starts the search; when a matching #End If follows, that
        // directive line is written before End If.
        if (closingLine.Trim() == "End If"
            && FindRecentEndIfDirective(lines, lineIndex,
            out recentIfIndex))
        {
            output.Append("\r\n" + lines[recentIfIndex]);
            if (lines[recentIfIndex].Trim() == "#End If")
            {
                // Only a bare #End If updates the caller's directive state, and this block's
                // captured state is dropped so no #If wrapper is added below.
                currentDirectiveState.ApplyDirective(lines[recentIfIndex].Trim());
                directiveState = null;
            }
            // The list is changed in place, so the directive line is replaced by the marker
            // 'ignore' at its original position.
            lines[recentIfIndex] = "ignore";
        }

        if (WhileFooter.Length > 0)
            output.Append(WhileFooter);

        if (includeClosingLine
            && closingLine.Length > 0)
        {
            if (Options.ConversionOptions.BlankLineBeforeBlockEnd)
                output.Append("\r\n");
            // Wrapping happens only for an End If whose captured condition is non-empty and
            // differs from the current innermost one; for example, a block opened under DEBUG and
            // closed outside it gives '#If DEBUG Then', 'End If', '#End If'.
            bool lastDirectiveIsDifferent = currentDirectiveState != null
                && directiveState != null
                && closingLine.TrimStart() == "End If"
                && directiveState.InnermostCondition.Length > 0
                && currentDirectiveState.InnermostCondition != directiveState.InnermostCondition;
            if (lastDirectiveIsDifferent)
                output.Append("\r\n#If " + directiveState.InnermostCondition + " Then");
            output.Append("\r\n" + closingLine);
            if (lastDirectiveIsDifferent)
                output.Append("\r\n#End If");
        }

        // The comment goes at the end of the last written line and is cleared through ref, so the
        // caller does not write it again.
        if (trailingComment.Length > 0)
        {
            output.Append(" "
                + CodeComments.LineCommentToken + trailingComment);
            trailingComment = "";
        }
    }

    /// <summary>
    /// Returns true only when the next non-empty line after lineIndex starts with #End If, the code
    /// line before the matching open brace starts with else, and the code line before that starts
    /// with #If or #Else.
    /// </summary>
    private static bool FindRecentEndIfDirective(System.Collections.Generic.List<string> lines,
        int lineIndex, out int recentIfIndex)
    {
        recentIfIndex = ExpressionHelper.GetNextNonEmptyLine(lines,
            lineIndex + 1);
        if (recentIfIndex > -1 && StringHelper.StartsWithAt(lines[recentIfIndex], 0, "#End If", true, true))
        {
            int previousOpenBraceIndex = FindPreviousOpenBraceIndex(lines, lineIndex);
            if (previousOpenBraceIndex > -1)
            {
                int previousCloseBraceIndex = ExpressionHelper.FindPreviousCodeLine(lines, previousOpenBraceIndex - 1);
                if (previousCloseBraceIndex > -1 && StringHelper.StartsWithAt(lines[previousCloseBraceIndex], 0, CSharpKeywords.Else, true, false))
                {
                    int previousElseDirectiveIndex = ExpressionHelper.FindPreviousCodeLine(lines, previousCloseBraceIndex - 1);
                    if (previousElseDirectiveIndex > -1 && (StringHelper.StartsWithAt(lines[previousElseDirectiveIndex], 0, "#If", true, true)
                        || StringHelper.StartsWithAt(lines[previousElseDirectiveIndex], 0, "#Else", true, true)))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private static int FindPreviousOpenBraceIndex(
        System.Collections.Generic.IReadOnlyList<string> lines,
        int lineIndex)
    {
        // Counting starts at one for the brace at lineIndex; a line starting with '}' adds a
        // nesting level and one starting with '{' removes one. For example, '{', 'x;', '}' with
        // lineIndex 2 reaches zero at index 0.
        int I = lineIndex - 1;
        bool foundClosingBrace = false;
        int unmatchedOpenBraceCount = 1;
        for (; I >= 0; I--)
        {
            // Cancellation returns -1, the same result as finding no match.
            if (App.IsCancelled)
                return -1;
            if (lines[I].IndexOf('{') > -1 && StringHelper.StartsWithAt(lines[I], 0, '{', true))
                unmatchedOpenBraceCount -= 1;
            else if (lines[I].IndexOf('}') > -1 && StringHelper.StartsWithAt(lines[I], 0, '}', true))
                unmatchedOpenBraceCount += 1;

            if (unmatchedOpenBraceCount == 0)
            {
                foundClosingBrace = true;
                break;
            }
        }
        
        if (foundClosingBrace)
            return I;
        else
            return -1;
    }
}
