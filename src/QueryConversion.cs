/*
 * Rewrites the C# LINQ query expressions in one line of text into Visual Basic query syntax, and
 * can then break a converted query across several lines. ConvertQuerySyntax first rewrites
 * select-into through ConvertSelectInto, then walks each from in turn, using FindQuerySelect to
 * bound the query at a select on the same bracket level. For each query it merges nested froms
 * into comma-separated ranges, rewrites into-groups and turns "Type name" range declarations into
 * "name As Type". Only after at least one query has been handled are the C# keywords swapped for
 * their Visual Basic spellings. IsQuery and SplitQueryClauses then work on the converted text, and
 * SplitQueryClauses inserts the extra lines into the caller's list.
 */
using System.Collections.Generic;

internal static class 
    QueryConversion
{
    /// <summary>
    /// Converts the C# query expressions in a line to Visual Basic query syntax.
    /// </summary>
    public static void ConvertQuerySyntax
        (ref string line)
    {
        
        // Select-into is rewritten before any from is located, so every position computed below
        // refers to the already rewritten text.
        ConvertSelectInto(ref line);
        // Set only when a from passes the checks below, and it gates the keyword renaming at the
        // end. A line whose from words are all rejected keeps its spelling unchanged.
        bool converted = false;
        // Counts synthetic group keys across every query on the line. The first is named GroupKey,
        // the second GroupKey2, the third GroupKey3, and so on.
        int groupKeyCount = 0;
        int searchStart;
        // A from at the very start of the line is skipped: searchStart becomes 1, so the first
        // search begins at 2. Otherwise searchStart is -1 and the first search begins at 0.
        if (StringHelper.StartsWithAt(line, 0, CsFrom, true, true))
            searchStart = StringHelper.IndexOfWord(line, CsFrom, 0, true) + 1;
        else
            searchStart = -1;
        int fromPos;
        // Each pass looks for the next from after searchStart, and searchStart is moved forward
        // after each handled query, so the scan only ever advances.
        while ((fromPos = StringHelper.IndexOfWord(line, CsFrom, searchStart + 1, true)) > -1)
        {
            // Cancellation returns at once, leaving the line partly rewritten and skipping the
            // keyword renaming.
            if (App.IsCancelled) return;
            int afterFrom = fromPos + CsFrom.Length;
            // A from at the very end of the line ends the whole method, and the final keyword
            // renaming is skipped even for queries already handled.
            if (line.Length == afterFrom) return;
            // "from As" is a declaration, not a query. Bumping searchStart by one moves the next
            // search on, and it may find this same from again until searchStart passes it.
            if (StringHelper.StartsWithAt(line, afterFrom, " As ", false, true))
                {
                    searchStart++;
                    continue;
                }
            // A query from must be followed by the start of an identifier, either a range variable
            // or a type name.
            if (!IdentifierHelper.IsIdentifierStart(StringHelper.NextChar(line, afterFrom)))
                {
                    searchStart++;
                    continue;
                }
            converted = true;
            // The next outer pass resumes at this query's select, or just after this from if the
            // query has none.
            int selectPos = FindQuerySelect(line, fromPos);
            if (selectPos > -1)
                searchStart = selectPos;
            else
                searchStart = fromPos;
            // Only froms before selectPos are inspected. When selectPos is -1, the condition
            // nestedFrom < selectPos is false at once and the loop does not run.
            int nestedFrom = fromPos + 1;
            while ((nestedFrom = StringHelper.IndexOfWord(line, CsFrom, nestedFrom + 1, true)) > -1 && nestedFrom < selectPos)
                {
                    
                    if (App.IsCancelled) return;
                    // Froms at a different bracket level belong to subqueries, and a later pass of
                    // the outer loop handles them.
                    if (BracketHelper.IsSameLevel(line, fromPos, nestedFrom))
                        {
                            int rangeStart = nestedFrom + CsFrom.Length;
                            int inPos = StringHelper.IndexOfWord(line, CsIn, rangeStart, true);
                            if (inPos > -1)
                                {
                                    // Exactly one space inside the declaration means "Type name".
                                    // For example, "from int n in xs" becomes "from n As int in
                                    // xs" using VBKeywords.As.
                                    string rangeDeclaration = line.Substring(rangeStart, inPos - rangeStart).Trim();
                                    if (StringHelper.CountChar(rangeDeclaration, ' ') == 1)
                                        {
                                            int spacePos = StringHelper.IndexOfCode(rangeDeclaration, ' ', 0);
                                            string rangeType = rangeDeclaration.Substring(0, spacePos);
                                            string rangeName = rangeDeclaration.Substring(spacePos + 1);
                                            line = StringHelper.ReplaceRange(line, rangeStart, inPos - rangeStart, " " + rangeName + " " + VBKeywords.As + " " + rangeType + " ");
                                        }
                                }
                            // These positions are searched from the outer from. The nested from
                            // becomes a comma only if no join, where or let comes before it and
                            // the character PreviousChar reports before it is not '('.
                            int joinPos = StringHelper.IndexOfWord(line, CsJoin, fromPos, true);
                            int wherePos = StringHelper.IndexOfWord(line, CsWhere, fromPos, true);
                            int letPos = StringHelper.IndexOfWord(line, CsLet, fromPos, true);
                            if ((joinPos == -1 || joinPos > nestedFrom) && (wherePos == -1 || wherePos > nestedFrom) && (letPos == -1 || letPos > nestedFrom) && StringHelper.PreviousChar(line, nestedFrom - 1) != '(')
                                {
                                    // "xs from b" first becomes "xs , b", and removing the space
                                    // before the comma gives "xs, b". The text has shrunk, so
                                    // selectPos is searched again.
                                    line = StringHelper.ReplaceRange(line, nestedFrom, CsFrom.Length, ",");
                                    if (line[nestedFrom - 1] == ' ')
                                        line = line.Remove(nestedFrom - 1, 1);
                                    selectPos = FindQuerySelect(line, fromPos);
                                }
                        }
                }
            // Into clauses are only rewritten when the query has a select that bounds them.
            if (selectPos > -1)
                {
                    int lastJoin = -1;
                    int intoPos = fromPos;
                    while ((intoPos = StringHelper.IndexOfWord(line, CsInto, intoPos + 1, true)) > -1 && intoPos < selectPos)
                        {
                            
                            if (App.IsCancelled) return;
                            if (BracketHelper.IsSameLevel(line, fromPos, intoPos))
                                {
                                    // The group name is rewritten to "name = Group". If the name
                                    // was itself Group, the second call collapses "Group = Group"
                                    // back to "Group".
                                    string groupName = IdentifierHelper.GetIdentifierAt(line, intoPos + CsInto.Length);
                                    line = StringHelper.ReplaceWord(line, groupName, groupName + " = Group", false, true);
                                    line = StringHelper.ReplaceWord(line, "Group = Group", "Group", false, true);
                                    string keyExpression = "";
                                    string keyName = "";
                                    // The by must lie between this from and the into. A key that
                                    // is not a plain identifier, such as "group p by p.City into
                                    // g", gets a synthetic name inserted one character after by,
                                    // giving "by GroupKey == p.City".
                                    int byPos = StringHelper.LastIndexOfWord(line, CsBy, intoPos, true);
                                    if (byPos > fromPos)
                                        {
                                            int keyStart = byPos + CsBy.Length;
                                            if (!IdentifierHelper.IsIdentifier(line.Substring(keyStart, intoPos - keyStart).Trim()))
                                                {
                                                    groupKeyCount++;
                                                    if (groupKeyCount == 1)
                                                        keyExpression = "GroupKey";
                                                    else
                                                        keyExpression = "GroupKey" + groupKeyCount.ToString();
                                                    keyName = keyExpression;
                                                    string keyAssignment = keyExpression + " == ";
                                                    line = line.Insert(keyStart + 1, keyAssignment);
                                                    // intoPos is shifted by the inserted length so it
                                                    // still points at the into, and selectPos is
                                                    // searched again for the same reason.
                                                    intoPos += keyAssignment.Length;
                                                    selectPos = FindQuerySelect(line, fromPos);
                                                }
                                        }
                                    // For a plain identifier key, the key expression is the
                                    // qualified word just before into, and the key name is taken
                                    // from it with GetWordBefore.
                                    if (keyExpression.Length == 0)
                                        {
                                            keyExpression = IdentifierHelper.GetQualifiedWordBefore(line, intoPos - 1);
                                            keyName = IdentifierHelper.GetWordBefore(keyExpression, -1);
                                        }
                                    string groupKey = groupName + ".Key";
                                    // References to "name.Key" are replaced by the key name, and a
                                    // redundant "let k = k " clause that this produces is then
                                    // removed.
                                    line = StringHelper.ReplaceWord(line, groupKey, keyName, true, true);
                                    line = StringHelper.ReplaceWord(line, "let " + keyName + " = " + keyName + " ", "", true, true);
                                    // A join before this into gets the group keyword prefixed,
                                    // making it a group join, but only if no group already sits
                                    // between that join and the into. lastJoin stops the same join
                                    // from being prefixed twice.
                                    int joinPos = StringHelper.LastIndexOfWord(line, CsJoin, intoPos, true);
                                    if (joinPos > -1 && joinPos > lastJoin)
                                        {
                                            int groupPos = StringHelper.IndexOfWord(line, CsGroup, joinPos, true);
                                            if (groupPos == -1 || groupPos > intoPos)
                                                {
                                                    lastJoin = joinPos;
                                                    line = line.Insert(joinPos, CsGroup + " ");
                                                    intoPos += CsGroup.Length + 1;
                                                }
                                        }
                                    selectPos = FindQuerySelect(line, fromPos);
                                }
                        }
                }
            // Finds the first in at the same bracket level as the from; an in inside brackets
            // belongs to a subquery.
            int inClausePos = -1;
            int searchIn = fromPos;
            while ((searchIn = StringHelper.IndexOfWord(line, CsIn, searchIn + 1, true)) > -1)
            {
                if (App.IsCancelled) return;
                if (BracketHelper.IsSameLevel(line, fromPos, searchIn))
                    {
                        inClausePos = searchIn;
                        break;
                    }
            }
            if (inClausePos > -1)
                {
                    
                    
                    // Without a select, a line that ends exactly with the group key gets " Into
                    // Group" appended. For example, "from p in ps group p by k" becomes "... by k
                    // Into Group".
                    if (selectPos == -1)
                        {
                            int groupPos = -1;
                            int searchGroup = inClausePos;
                            while ((searchGroup = StringHelper.IndexOfWord(line, CsGroup, searchGroup + 1, true)) > -1)
                            {
                                if (App.IsCancelled) return;
                                if (BracketHelper.IsSameLevel(line, fromPos, searchGroup))
                                    {
                                        groupPos = searchGroup;
                                        break;
                                    }
                            }
                            if (groupPos > -1)
                                {
                                    int byPos = StringHelper.IndexOfWord(line, CsBy, groupPos, true);
                                    if (byPos > -1)
                                        {
                                            int keyStart = byPos + CsBy.Length;
                                            string key = IdentifierHelper.GetIdentifierAt(line, keyStart);
                                            if (key.Length > 0)
                                                {
                                                    int keyPos = StringHelper.IndexOf(line, key, keyStart);
                                                    // The check holds only when the key is the last text
                                                    // on the line.
                                                    if (line.Substring(keyPos) == key)
                                                        line = line.TrimEnd(';', ' ') + " Into Group";
                                                }
                                        }
                                }
                        }
                    // The outer range declaration is rewritten the same way as the nested ones.
                    // afterFrom is recomputed here because earlier steps in this pass may have
                    // changed the text.
                    afterFrom = fromPos + CsFrom.Length;
                    string rangeDeclaration = line.Substring(afterFrom, inClausePos - afterFrom).Trim();
                    if (StringHelper.CountChar(rangeDeclaration, ' ') == 1)
                        {
                            int spacePos = StringHelper.IndexOfCode(rangeDeclaration, ' ', 0);
                            string rangeType = rangeDeclaration.Substring(0, spacePos);
                            string rangeName = rangeDeclaration.Substring(spacePos + 1);
                            line = StringHelper.ReplaceRange(line, afterFrom, inClausePos - afterFrom, " " + rangeName + " " + VBKeywords.As + " " + rangeType + " ");
                        }
                }
        }
        // Renaming runs over the whole line in this fixed order. "orderby" becomes the two words
        // "Order By".
        if (converted)
        {
            line = StringHelper.ReplaceWord(line, CsAscending, VbAscending, true, true);
            line = StringHelper.ReplaceWord(line, CsBy, VbBy, true, true);
            line = StringHelper.ReplaceWord(line, CsDescending, VbDescending, true, true);
            line = StringHelper.ReplaceWord(line, CsEquals, VbEquals, true, true);
            line = StringHelper.ReplaceWord(line, CsFrom, VbFrom, true, true);
            line = StringHelper.ReplaceWord(line, CsGroup, VbGroup, true, true);
            line = StringHelper.ReplaceWord(line, CsIn, VbIn, true, true);
            line = StringHelper.ReplaceWord(line, CsInto, VbInto, true, true);
            line = StringHelper.ReplaceWord(line, CsJoin, VbJoin, true, true);
            line = StringHelper.ReplaceWord(line, CsLet, VbLet, true, true);
            line = StringHelper.ReplaceWord(line, CsOn, VbOn, true, true);
            line = StringHelper.ReplaceWord(line, CsOrderBy, VbOrderBy, true, true);
            line = StringHelper.ReplaceWord(line, CsSelect, VbSelect, true, true);
            line = StringHelper.ReplaceWord(line, CsWhere, VbWhere, true, true);
        }
    }

    /// <summary>
    /// Whether a Visual Basic line holds a query (From ... In), which needs the System.Linq import.
    /// </summary>
    public static bool IsQuery(string line)
    {
        // "From {" is a collection initializer rather than a query, so a query needs From without
        // a following brace and an In somewhere after it.
        int fromPos = StringHelper.IndexOfWord(line, VbFrom, 0, true);
        return fromPos > -1 && StringHelper.NextChar(line, fromPos + VbFrom.Length) != '{' && StringHelper.IndexOfWord(line, VbIn, fromPos, true) > -1;
    }

    /// <summary>
    /// Returns the first select after fromPos at the same bracket level, or -1. Cancellation also
    /// returns -1, so callers treat it the same as a query with no select.
    /// </summary>
    private static int FindQuerySelect(string line, int fromPos)
    {
        int selectPos = fromPos;
        while ((selectPos = StringHelper.IndexOfWord(line, CsSelect, selectPos + 1, true)) > -1)
        {
            if (App.IsCancelled) return -1;
            if (BracketHelper.IsSameLevel(line, fromPos, selectPos))
                return selectPos;
        }
        return -1;
    }

    /// <summary>
    /// Places the clauses of a Visual Basic query on separate lines.<para />
    /// The new lines are inserted into the line list after the given index.
    /// </summary>
    public static void SplitQueryClauses
        (ref string line,
        List<string> lines,
        int lineIndex)
    {
        // The options are read once, so the whole split uses one consistent setting.
        bool implicitContinuation = Options.ConversionOptions.ImplicitLineContinuation;
        bool indentQueryOnNewLine = Options.ConversionOptions.IndentQueryOnNewLine;
        string queryKeyword = "";
        // From takes priority, and Aggregate is only looked for when the line has no From.
        int queryPos = StringHelper.IndexOfWord(line, VbFrom, 0, true);
        if (queryPos > -1)
        {
            queryKeyword = VbFrom;
        }
        else
        {
            queryPos = StringHelper.IndexOfWord(line, "Aggregate", 0, true);
            if (queryPos > -1)
                queryKeyword = "Aggregate";
        }
        // A line that already starts with its query keyword is left untouched; when neither
        // keyword is found, queryPos is -1 and nothing happens.
        if (queryPos > -1 && !StringHelper.StartsWithAt(line, 0, queryKeyword, true, true))
        {
            // Restored when no clause is found or when any exception is thrown.
            string originalLine = line;
            try
            {
                string leadingWhitespace = StringHelper.GetIndent(line);
                // The bracket depth at the query start is the baseline for every clause indent
                // below.
                int queryDepth = BracketHelper.GetNestingDepth(line, queryPos);
                char charBeforeQuery = StringHelper.PreviousChar(line, queryPos - 1);
                // The query is moved to its own line unless it directly follows '=' with
                // IndentQueryOnNewLine off, and never for "Return From" or "Return Aggregate". "
                // _" is added unless implicit continuation is on and the character before the
                // query is not ')'.
                if (indentQueryOnNewLine || charBeforeQuery != '=')
                {
                    if (!StringHelper.StartsWithAt(line, 0, "Return " + queryKeyword, true, true))
                    {
                        line = line.Substring(0, queryPos).TrimEnd() + (implicitContinuation && charBeforeQuery != ')' ? "" : " _") + "\r\n" + leadingWhitespace + Indentation.Unit + line.Substring(queryPos);
                        // The break and indent shifted the text, so the keyword is located again.
                        queryPos = StringHelper.IndexOfWord(line, queryKeyword, 0, true);
                    }
                }
                bool split = false;
                // Clauses are handled in the order of VbQueryClauses, and each occurrence found
                // after the query keyword is examined.
                foreach (string clause in VbQueryClauses)
                {
                    int clausePos = queryPos;
                    while ((clausePos = StringHelper.IndexOfWord(line, clause, clausePos + 1, true)) > -1)
                    {
                        // Cancellation returns with the line partly split and nothing yet inserted
                        // into the list.
                        if (App.IsCancelled) return;
                        // Set for any clause word found after the keyword, even when
                        // PlaceQueryClausesOnNewLines is off. In that case only the break made
                        // before the query can split the line.
                        split = true;
                        if (Options.ConversionOptions.PlaceQueryClausesOnNewLines)
                        {
                            
                            
                            // "From {" is an initializer and stays in place. The search itself
                            // starts at clausePos + 1, so the loop still moves on.
                            if (clause == "From")
                            {
                                int afterClause = clausePos + clause.Length;
                                if (afterClause < line.Length && StringHelper.NextChar(line, afterClause) == '{')
                                    continue;
                            }
                            else if (clause == "Group")
                            {
                                
                                // "= Group" comes from the into rewriting above and is part of an
                                // assignment, not a clause.
                                if (StringHelper.PreviousChar(line, clausePos - 1) == '=')
                                {
                                    clausePos++;
                                    continue;
                                }

                                // Group directly after the words in CsInto, CsSelect, CsLet or
                                // CsIn, or after Key, is part of an expression and is not moved to
                                // a new line.
                                string beforeClause = line.Substring(0, clausePos).TrimEnd();
                                if (StringHelper.EndsWithAt(beforeClause, beforeClause.Length - 1, CsInto, false, false) || StringHelper.EndsWithAt(beforeClause, beforeClause.Length - 1, "Key", false, false) || StringHelper.EndsWithAt(beforeClause, beforeClause.Length - 1, CsSelect, false, false) || StringHelper.EndsWithAt(beforeClause, beforeClause.Length - 1, CsLet, false, false) || StringHelper.EndsWithAt(beforeClause, beforeClause.Length - 1, CsIn, false, false))
                                {
                                    clausePos++;
                                    continue;
                                }
                            }
                            else if (clause == "Join" && clausePos - "Group ".Length > 0 && StringHelper.StartsWithAt(line, clausePos - "Group ".Length, "Group Join", true, true))
                            {
                                clausePos++;
                                continue;
                            }
                            
                            
                            // Each bracket level deeper than the query start adds one indent unit.
                            // For example, a query at depth 1 and a clause at depth 2 give two
                            // units after the leading whitespace.
                            int clauseDepth = BracketHelper.GetNestingDepth(line, clausePos);
                            string clauseIndent;
                            if (indentQueryOnNewLine)
                                clauseIndent = StringHelper.Repeat(clauseDepth + 1 - queryDepth, Indentation.Unit);
                            else
                                clauseIndent = Indentation.Unit + StringHelper.Repeat(clauseDepth - queryDepth, Indentation.Unit);

                            line = line.Substring(0, clausePos).TrimEnd() + (implicitContinuation ? "" : " _") + "\r\n" + leadingWhitespace + clauseIndent + line.Substring(clausePos);
                            // Moves the search position past the inserted break, the indent and
                            // the keyword, so the same clause is not found again.
                            clausePos += clause.Length + (implicitContinuation ? 0 : 2) + "\r\n".Length + leadingWhitespace.Length + clauseIndent.Length;
                        }
                    }
                }
                if (split)
                    {
                        // Pieces are peeled off from the end, and each is inserted at lineIndex +
                        // 1. For example, "a\r\nb\r\nc" inserts "c" and then "b" ahead of it, so
                        // the list ends up a, b, c with "a" left in line.
                        int lineBreakPos = line.Length;
                        while ((lineBreakPos = StringHelper.LastIndexOfWholeWord(line, "\r\n", lineBreakPos - 1, true)) > -1)
                        {
                            if (App.IsCancelled) return;
                            lines.Insert(lineIndex + 1, line.Substring(lineBreakPos + 2));
                            line = line.Substring(0, lineBreakPos);
                        }
                    }
                else
                    line = originalLine;
            }
            catch
            {
                // Any failure falls back to the unsplit text.
                line = originalLine;
            }
        }
    }

    /// <summary>
    /// Rewrites "select expr into name" as "select name = expr". For example, "select p.Name into
    /// n" becomes "select n = p.Name".
    /// </summary>
    private static void ConvertSelectInto(ref string line)
    {
        // Starting at -1 makes the first search begin at index 0.
        int selectPos = -1;
            while ((selectPos = StringHelper.IndexOfWord(line, CsSelect, selectPos + 1, true)) > -1)
            {
                if (App.IsCancelled) return;
            int afterSelect = selectPos + CsSelect.Length;
            string selection = ExpressionHelper.GetFollowingExpression(line, afterSelect, ExpressionOptions.None);
            if (selection.Length > 0)
            {
                int selectionPos = StringHelper.IndexOf(line, selection, afterSelect);
                // For an anonymous "New With {...}", the selection is cut at its closing brace, so
                // text after the initializer is not swallowed into it.
                if (StringHelper.StartsWithAt(selection, 0, "New With {", true, true))
                {
                    int bracePos = selection.IndexOf('{');
                    int closingBracePos = BracketHelper.FindClosingBracket(selection, bracePos);
                    if (closingBracePos < selection.Length - 1)
                        selection = selection.Substring(0, closingBracePos + 1);
                }
                int afterSelection = selectionPos + selection.Length;
                // The into must come right after the selection, surrounded by single spaces.
                if (afterSelection < line.Length && StringHelper.StartsWithAt(line, afterSelection, " " + CsInto + " ", false, true))
                {
                    int intoEnd = StringHelper.IndexOf(line, CsInto, afterSelection) + CsInto.Length;
                    if (intoEnd < line.Length)
                    {
                        string intoName = ExpressionHelper.GetFollowingExpression(line, intoEnd, ExpressionOptions.None);
                        if (intoName.Length > 0)
                        {
                            int intoNameEnd = StringHelper.IndexOf(line, intoName, intoEnd) + intoName.Length;
                            // Everything from the selection's start through the end of the name is
                            // replaced in one step.
                            line = StringHelper.ReplaceRange(line, selectionPos, intoNameEnd - selectionPos, intoName + " = " + selection);
                        }
                    }
                }
            }
        }
    }

    #region LINQ to Objects

    /// <summary>
    /// C# spellings are used to find query parts; the matching VB spellings are used for the final
    /// renaming, in IsQuery and in SplitQueryClauses.
    /// </summary>
    private static readonly string CsAscending = "ascending";
    private static readonly string VbAscending = "Ascending";
    private static readonly string CsBy = "by";
    private static readonly string VbBy = "By";
    private static readonly string CsDescending = "descending";
    private static readonly string VbDescending = "Descending";
    private static readonly string CsEquals = "equals";
    private static readonly string VbEquals = "Equals";
    private static readonly string CsFrom = "from";
    private static readonly string VbFrom = "From";
    private static readonly string CsGroup = "group";
    private static readonly string VbGroup = "Group";
    private static readonly string CsIn = "in";
    private static readonly string VbIn = "In";
    private static readonly string CsInto = "into";
    private static readonly string VbInto = "Into";
    private static readonly string CsJoin = "join";
    private static readonly string VbJoin = "Join";
    private static readonly string CsLet = "let";
    private static readonly string VbLet = "Let";
    private static readonly string CsOn = "on";
    private static readonly string VbOn = "On";
    private static readonly string CsOrderBy = "orderby";
    private static readonly string VbOrderBy = "Order By";
    private static readonly string CsSelect = "select";
    private static readonly string VbSelect = "Select";
    private static readonly string CsWhere = "where";
    private static readonly string VbWhere = "Where";

    /// <summary>
    /// The order sets the order in which SplitQueryClauses handles clauses. Skip and Take have no
    /// C# pair and appear only here.
    /// </summary>
    private static readonly IReadOnlyList<string> VbQueryClauses = new List<string> {
        VbWhere,
        VbFrom,
        VbSelect,
        VbGroup,
        VbJoin,
        VbOrderBy,
        VbLet,
        "Skip",
        "Take"
    };

    #endregion
}
