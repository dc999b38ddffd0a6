/*
 * Static helpers that MainPass uses to rewrite single C# lines into VB text. They cover struct and
 * method headers, case labels, using blocks, New statements, ternaries, integer division, indexers
 * and string escapes. Most take the line by ref and change it in place. Some also edit the shared
 * lines list: they mark consumed lines with the literal "ignore" or insert new lines after the
 * current index. Shared state lives in TypeScope.Instance and UserSymbolTracker.Instance, Notes
 * collects warning flags, and the long-running loops return early when App.IsCancelled is set.
 */
using System;

internal sealed partial class MainPass
{
    /// <summary>
    /// Turns a struct declaration into a VB header, pushes a StructBlock onto converter.BlockStack
    /// and opens a type scope. Implemented interfaces are appended to pendingText as a separate
    /// Implements line. handled is set to true only for an unsafe struct, whose whole block is
    /// commented out instead.
    /// </summary>
    private static void ConvertStructHeader(ref string line, MainPass converter, System.Collections.Generic.List<string> lines, int index, ref string pendingText, out bool handled)
    {
        handled = false;
        // A new type starts, so locals from the previous member are cleared and the next line is
        // treated as the start of a statement.
        UserSymbolTracker.Instance.ClearLocals();
        converter._isStatementStart = true;
        // For an unsafe struct no block or scope is opened, because BlockBraces comments out the
        // braces and everything between them.
        if (DeclarationAnalyzer.IsUnsafe(line))
        {
            BlockBraces.CommentOutBlock(ref line, lines, index);
            handled = true;
            return;
        }
        System.Collections.Generic.List<string> typeParameters;
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> constraints;
        // The parser expects angle brackets, so "(Of " is mapped back to "<" and every ")" becomes
        // ">". For example, "Pair(Of T)" is parsed as "Pair<T>".
        DeclarationAnalyzer.GetTypeParameters(line.Replace("(Of ", "<").Replace(')', '>'), out typeParameters, out constraints);
        System.Collections.Generic.List<string> implementedInterfaces = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> baseTypes = new System.Collections.Generic.List<string>();
        string typeName = DeclarationAnalyzer.GetStructName(line);
        DeclarationAnalyzer.CheckPrimaryConstructor(line, typeName);
        // The project type is looked up by its namespace-qualified name and arity, so Pair<T> and
        // Pair<T, U> resolve to different types.
        ProjectType typeInfo = FindStructType(typeName, typeParameters);
        // Fills implementedInterfaces and baseTypes, which are both empty until this call.
        TypeHeaderConverter.ConvertStructHeader(ref line, typeInfo, implementedInterfaces, baseTypes);
        // The indent is stored with the block so the matching closing brace can be found and
        // closed at the same indentation.
        converter.BlockStack.Push(new OpenBlock(BlockType.StructBlock, StringHelper.GetIndent(line), null));
        TypeScope.Instance.OpenType(typeName, typeParameters, constraints, TypeOrNamespaceType.DotNetStructType, false, baseTypes, true, StringHelper.GetIndent(line), false);
        TypeScope.Instance.AddInterfaces(baseTypes);
        if (implementedInterfaces.Count > 0)
        {
            // Builds a comma-separated list, for example "IComparable, IDisposable", with no
            // leading separator.
            string interfaceList = "";
            foreach (string implementedInterface in implementedInterfaces)
            {
                if (interfaceList.Length == 0)
                {
                    interfaceList = implementedInterface;
                }
                else
                {
                    interfaceList = interfaceList + ", " + implementedInterface;
                }
            }
            // Puts the Implements clause on its own line, one indentation unit deeper than the
            // header. It is appended to pendingText, so it is emitted after the header line.
            pendingText = pendingText + "\r\n" + StringHelper.GetIndent(line) + Indentation.Unit + VBKeywords.Implements + " " + interfaceList;
        }
    }

    /// <summary>
    /// Qualifies typeName with the current namespace and asks UserSymbolTracker for the type with
    /// that arity. It returns null for an empty name. A null typeParameters list counts as arity 0.
    /// </summary>
    private static ProjectType FindStructType(string typeName, System.Collections.Generic.List<string> typeParameters)
    {
        int parameterCount;
        string fullName;
        if (typeName.Length > 0)
        {
            if (typeParameters != null)
            {
                parameterCount = typeParameters.Count;
            }
            else
            {
                parameterCount = 0;
            }
            fullName = TypeScope.Instance.CurrentNamespace;
            if (fullName.Length > 0)
            {
                // When the current namespace equals TypeScope's NamespaceName, the type name is
                // always appended, even if the namespace already ends with it.
                if (fullName == TypeScope.Instance.NamespaceName)
                {
                    fullName = fullName + "." + typeName;
                }
                else if (fullName != typeName && !StringHelper.EndsWith(fullName, "." + typeName))
                {
                    fullName = fullName + "." + typeName;
                }
            }
            else
            {
                // Outside any namespace, the bare type name is used as the full name.
                fullName = typeName;
            }
            return UserSymbolTracker.Instance.FindType(fullName, parameterCount);
        }
        return null;
    }

    /// <summary>
    /// Converts a method declaration inside a type, passing the current type name, interfaces and
    /// base type so the declaration converter can resolve overrides and implementations. An unsafe
    /// method is commented out, flagged in Notes and reported through skipped.
    /// </summary>
    private static void ConvertMethodHeader(ref string line, System.Collections.Generic.List<string> lines, int index, System.Text.StringBuilder output, ref string pendingText, out bool handled, out bool skipped)
    {
        handled = false;
        skipped = false;
        if (DeclarationAnalyzer.IsUnsafe(line))
        {
            Notes.Add(ControlFlags.CSharpUnsafeCode);
            line = CodeComments.CommentOut(line);
            skipped = true;
            return;
        }
        if (DeclarationAnalyzer.IsUnsafe(line))
        {
            line = CodeComments.CommentOut(line);
            skipped = true;
            return;
        }
        // The member scope gets the attribute lines that precede index. It is opened only around
        // ConvertDeclaration and popped right after, so it never leaks into the method body.
        TypeScope.Instance.PushMember(StringHelper.GetLeadingAttributes(lines, index));
        BlockType blockType;
        string headerName;
        bool headerFlag;
        string extraDeclarations;
        string returnTypeName;
        ReturnTypeInfo details;
        MethodDeclarationConverter.ConvertDeclaration(ref line, lines, index, output, out blockType, TypeScope.Instance.GetTypeName(), true, false, false, out headerName, pendingText, TypeScope.Instance.Interfaces, TypeScope.Instance.BaseTypeName, TypeScope.Instance.BaseTypeArity, out headerFlag, false, null, out extraDeclarations, out handled, false, null, out returnTypeName, out details);
        TypeScope.Instance.PopMember();
        // pendingText has been handed to ConvertDeclaration, so it is cleared to keep it from
        // being emitted a second time.
        pendingText = "";
    }

    /// <summary>
    /// Converts a method signature with no enclosing type context: empty type name, no interfaces,
    /// no base type and arity 0. endText receives the End keyword that must close the produced
    /// block.
    /// </summary>
    private static void ConvertMethodSignature(ref string line, System.Collections.Generic.List<string> lines, int index, System.Text.StringBuilder output, ref string pendingText, out bool handled, out string endText, out bool skipped)
    {
        handled = false;
        endText = "";
        skipped = false;
        // An unsafe signature is commented out and flagged, and endText stays empty.
        if (DeclarationAnalyzer.IsUnsafe(line))
        {
            Notes.Add(ControlFlags.CSharpUnsafeCode);
            line = CodeComments.CommentOut(line);
            skipped = true;
            return;
        }
        if (DeclarationAnalyzer.IsUnsafe(line))
        {
            line = CodeComments.CommentOut(line);
            skipped = true;
            return;
        }
        TypeScope.Instance.PushMember(StringHelper.GetLeadingAttributes(lines, index));
        BlockType blockType;
        string headerName;
        bool headerFlag;
        string extraDeclarations;
        string returnTypeName;
        ReturnTypeInfo details;
        MethodDeclarationConverter.ConvertDeclaration(ref line, lines, index, output, out blockType, "", false, false, false, out headerName, pendingText, null, "", 0, out headerFlag, false, null, out extraDeclarations, out handled, false, null, out returnTypeName, out details);
        TypeScope.Instance.PopMember();
        pendingText = "";
        // The word "partial" left in the output becomes the VB keyword pair Partial Private.
        line = StringHelper.ReplaceWord(line, "partial", VBKeywords.Partial + " " + VBKeywords.Private, false, true);
        // endText is a line break plus the header's indent plus End Sub, End Function or End
        // Property, so the caller can close the block at the header's indentation. Any other block
        // type leaves endText empty.
        switch (blockType)
        {
            case BlockType.SubBlock:
                endText = "\r\n" + StringHelper.GetIndent(line) + VBKeywords.EndSub;
                break;
            case BlockType.FunctionBlock:
                endText = "\r\n" + StringHelper.GetIndent(line) + VBKeywords.EndFunction;
                break;
            case BlockType.PropertyBlock:
                endText = "\r\n" + StringHelper.GetIndent(line) + VBKeywords.EndProperty;
                break;
        }
    }

    /// <summary>
    /// Converts a case label to a VB Case and merges the consecutive case labels after it into one
    /// comma-separated list. defaultFollows is set when the run of labels ends at a default label.
    /// </summary>
    private static void ConvertCaseLabel(ref string line, MainPass converter, System.Collections.Generic.List<string> lines, int index, out bool defaultFollows)
    {
        defaultFollows = false;
        bool hasPatternVariable;
        bool hasPositionalPattern;
        // Pattern forms are not converted here. Only the first matching kind (pattern variable,
        // then positional pattern, then a when clause) is recorded in Notes.
        DeclarationAnalyzer.AnalyzeCasePattern(line, out hasPatternVariable, out hasPositionalPattern);
        if (hasPatternVariable)
        {
            Notes.Add(ControlFlags.CasePatternVariable);
        }
        else if (hasPositionalPattern)
        {
            Notes.Add(ControlFlags.CasePositionalPattern);
        }
        else if (StringHelper.IndexOfWord(line, "@when", 0, true) > -1)
        {
            Notes.Add(ControlFlags.CaseWhenKeyword);
        }
        // Locals declared deeper than the current block depth belong to the previous case section,
        // so they are dropped before this section starts.
        UserSymbolTracker.Instance.TrimLocals(converter.BlockStack.Count);
        line = StringHelper.Replace(line, CSharpKeywords.Case, VBKeywords.Case, false, true);
        // Strips every trailing colon, so "Case 1:" becomes "Case 1".
        line = line.TrimEnd(':');
        for (int i = index + 1; i < lines.Count; i++)
        {
            string nextLine = lines[i].Trim();
            // A following label is appended without its keyword and colon, for example "case 1:"
            // then "case 2:" gives "Case 1, 2". The merged line is set to "ignore" so the main
            // loop skips it.
            if (StringHelper.StartsWithAt(nextLine, 0, CSharpKeywords.Case, false, true))
            {
                string comment;
                // The trailing comment is split off so only the label text is appended to the Case
                // list.
                CodeComments.SplitTrailingComment(ref nextLine, out comment);
                line = line + ", " + nextLine.Substring(CSharpKeywords.Case.Length).Trim().TrimEnd(':');
                lines[i] = "ignore";
            }
            else
            {
                // Whitespace is removed before the comparison, so "default :" also matches.
                // Stopping here leaves the default label for the caller.
                if (StringHelper.RemoveWhitespace(nextLine) == CSharpKeywords.Default + ":")
                {
                    defaultFollows = true;
                    return;
                }
                // Blank lines and comment lines are passed over. Any other code line ends the run
                // of labels.
                if (nextLine.Length > 0 && !StringHelper.StartsWith(nextLine, CodeComments.LineCommentToken))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Resolves a member first as a tracked event. declaringType comes from the member's
    /// DefaultValue and resolvedName from its TypeName. Otherwise it falls back to the converter's
    /// event-type lookup, which sets only resolvedName. It returns false when both lookups fail,
    /// leaving both outputs empty.
    /// </summary>
    private static bool TryResolveMember(string expression, string memberName, int position, out string declaringType, out string resolvedName)
    {
        declaringType = "";
        resolvedName = "";
        MemberIdentifier member = UserSymbolTracker.Instance.FindEvent(expression, memberName);
        if (member != null)
        {
            declaringType = member.DefaultValue;
            resolvedName = member.TypeName;
            return true;
        }
        string referencedName = CSConvert.Converter.GetEventType(expression, memberName, position);
        if (referencedName.Length > 0)
        {
            resolvedName = referencedName;
            return true;
        }
        return false;
    }

    /// <summary>
    /// At top level (nesting depth 0) it marks the converter as single-line. For a non-snippet
    /// conversion, with the root-namespace option on and a XAML project class present, it opens
    /// "Namespace Global" and indents the line one unit into it.
    /// </summary>
    private static void BeginGlobalNamespace(ref string line, MainPass converter, System.Text.StringBuilder output)
    {
        if (TypeScope.Instance.NestingDepth == 0)
        {
            converter._isSingleLine = true;
            if (!IsSnippet && Options.ConversionOptions.UseRootNamespace && SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0)
            {
                // A line break goes before the namespace opener only when output already has text,
                // so the output never starts with a blank line.
                if (output.Length == 0)
                {
                    output.Append("Namespace Global");
                }
                else
                {
                    output.Append("\r\nNamespace Global");
                }
                line = Indentation.Unit + line;
            }
        }
    }

    /// <summary>
    /// Returns true and records a note when the line contains "=&gt;" outside string literals. The
    /// line itself is left unchanged.
    /// </summary>
    private static bool WarnOnLambda(string line)
    {
        if (StringHelper.IndexOfOutsideStrings(line, "=>", 0, true) > -1)
        {
            Notes.Add(ControlFlags.LambdaExpressionsNotConvertedIfLocalsReferenced);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inside a class whose base is Form, or whose base name ends with ".Form", a bare
    /// "DialogResult." is fully qualified. The qualified name refers to the Windows Forms enum and
    /// not the Form property of the same name.
    /// </summary>
    private static void QualifyDialogResult(ref string line)
    {
        string baseTypeName = TypeScope.Instance.BaseClassName;
        if (baseTypeName == "Form" || StringHelper.EndsWith(baseTypeName, ".Form"))
        {
            // The rewrite is skipped when the current type defines its own DialogResult member or
            // the project declares a primary public type with that name.
            if (line.Contains("DialogResult") && !UserSymbolTracker.Instance.IsMemberOfCurrentType("DialogResult") && !CSConvert.Converter.IsPrimaryPublicType("DialogResult", 0))
            {
                line = StringHelper.ReplaceWord(line, "DialogResult.", "System.Windows.Forms.DialogResult.", true, true);
            }
        }
    }

    /// <summary>
    /// When a listed conversion call gets a Char argument, the whole call from the name through its
    /// closing parenthesis is replaced by "(argument).ToString()". For example, "N(c)" becomes
    /// "(c).ToString()" when c is a Char.
    /// </summary>
    private static void ConvertCharToString(ref string line)
    {
        // Both a call parenthesis and a member-access dot are needed for any candidate, so lines
        // lacking either are skipped cheaply.
        if (line.IndexOf('(') == -1 || line.IndexOf('.') == -1)
        {
            return;
        }
        foreach (string conversion in ConvertToStringNames)
        {
            int position = -1;
            while ((position = StringHelper.IndexOfWord(line, conversion, position + 1, true)) > -1)
            {
                if (App.IsCancelled)
                {
                    return;
                }
                // Only the name followed directly by "(" counts as a call. The search then
                // restarts one character past the match, in the possibly rewritten line.
                if (StringHelper.NextChar(line, position + conversion.Length) == '(')
                {
                    int openParen = line.IndexOf('(', position);
                    int closeParen = BracketHelper.FindClosingBracket(line, openParen);
                    if (closeParen > -1)
                    {
                        string argument = BracketHelper.GetContents(line, openParen, closeParen);
                        string argumentType;
                        string genericArguments;
                        string extra;
                        if (TypeNameHelper.TryGetExpressionType(argument, out argumentType, out genericArguments, out extra, false, false))
                        {
                            // The rewrite also requires a non-empty extra result from the type
                            // lookup. An argument whose type cannot be determined is left
                            // untouched.
                            if (TypeNameHelper.GetDataType(argumentType) == DataType.Char && extra.Length > 0)
                            {
                                line = StringHelper.ReplaceRange(line, position, 1 + closeParen - position, "(" + argument + ").ToString()");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects the run of adjacent angle-bracket attribute blocks that starts at the first "&lt;".
    /// For example, "&lt;A&gt;&lt;B&gt; Sub F()" gives ["&lt;A&gt;", "&lt;B&gt;"]. It returns null
    /// on cancellation or when a "&lt;" has no closing bracket.
    /// </summary>
    private static System.Collections.Generic.List<string> GetAttributeBlocks(string line)
    {
        System.Collections.Generic.List<string> blocks = new System.Collections.Generic.List<string>();
        int start = -1;
        int end;
        // Each search resumes just after the previous block's closing bracket, because start is
        // set to end after every pass.
        for (; (start = line.IndexOf('<', start + 1)) > -1 ; start = end)
        {
            if (App.IsCancelled)
            {
                return null;
            }
            end = BracketHelper.FindClosingBracket(line, start);
            if (end == -1)
            {
                return null;
            }
            blocks.Add(line.Substring(start, 1 + end - start));
            // The run ends at the end of the line or when the next character after a block is not
            // another "<".
            if (end + 1 == line.Length || StringHelper.NextChar(line, end + 1) != '<')
            {
                break;
            }
        }
        return blocks;
    }

    /// <summary>
    /// Inserts extraLines one by one after index, leaving index on the last inserted line. A null
    /// list does nothing and leaves line unchanged.
    /// </summary>
    private static void InsertAdditionalDeclarations(ref string line, string declaration, System.Collections.Generic.List<string> extraLines, bool assignToVariable, System.Collections.Generic.List<string> lines, ref int index)
    {
        if (extraLines == null)
        {
            return;
        }
        string variableName = "";
        if (assignToVariable)
        {
            // For an assigned declaration, line becomes the part before "=" and variableName the
            // word before " As ". For example, "Dim x As Integer = F()" gives line "Dim x As
            // Integer" and variableName "x".
            int equalsPosition = declaration.IndexOf('=');
            if (equalsPosition > -1)
            {
                line = declaration.Substring(0, equalsPosition).TrimEnd();
                int asPosition = StringHelper.IndexOf(line, " As ");
                variableName = IdentifierHelper.GetWordBefore(line, asPosition - 1);
            }
        }
        for (int i = 0; i < extraLines.Count; i++)
        {
            if (assignToVariable)
            {
                int assignPosition = extraLines[i].IndexOf('=');
                // An extra line whose first "=" is not inside round brackets is rewritten to
                // indent + "x = " + its right-hand side, so the extra statements assign the
                // declared variable.
                if (assignPosition > -1 && !BracketHelper.IsInsideBrackets(extraLines[i], assignPosition, BracketKind.Round))
                {
                    extraLines[i] = StringHelper.GetIndent(extraLines[i]) + variableName + " = " + extraLines[i].Substring(assignPosition + 1).TrimStart();
                }
            }
            // index is advanced before each insert, so the lines keep their order and the caller
            // resumes after them.
            index = index + 1;
            lines.Insert(index, extraLines[i]);
        }
    }

    /// <summary>
    /// Rewrites C# ternaries as VB If(condition, a, b) when that can be done inline. When a branch
    /// needs a full statement and inline use is not allowed, replacementLines gets an if/else
    /// statement pair instead. Lines with no "?" in code return at once.
    /// </summary>
    private static void ConvertConditionalOperators(ref string line, ref System.Collections.Generic.List<string> replacementLines, bool allowInline)
    {
        if (StringHelper.IndexOfCode(line, '?', 0) == -1)
        {
            return;
        }
        bool needsStatement = false;
        string originalLine = CurrentLine;
        int position = line.Length;
        // The scan runs from right to left, so a nested ternary in a false branch is converted
        // first. For example, "a ? b : c ? d : e" becomes "a ? b : If(c, d, e)" and then "If(a, b,
        // If(c, d, e))".
        while (position > 0 && (position = StringHelper.LastIndexOfWholeWord(line, '?', position - 1)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }
            // A "?" directly before ")" is passed over as a nullable type marker, as in "(Of
            // Integer?)".
            if (position + 1 >= line.Length || StringHelper.NextChar(line, position + 1) != ')')
            {
                int start;
                ExpressionHelper.FindExpressionStart(line, position, true, out start);
                // A "?" whose expression starts with "New " is also passed over. If no expression
                // lies before the "?" or no matching colon exists, conversion stops and the rest
                // of the line is left as it is.
                if (!StringHelper.StartsWithAt(line, start, "New ", true, true))
                {
                    if (start >= position)
                    {
                        return;
                    }
                    int colon = ExpressionHelper.FindColon(line, position);
                    if (colon > -1)
                    {
                        int end;
                        ExpressionHelper.FindExpressionEnd(line, colon, out end);
                        if (end > colon)
                        {
                            // Example: "x = a > b ? a : b" gives condition "a > b", true part "a"
                            // and false part "b". The range from start through end becomes "If(a >
                            // b, a, b)".
                            string condition = line.Substring(start, position - start).Trim();
                            condition = ExpressionHelper.RemoveOuterParentheses(condition);
                            string truePart = line.Substring(position + 1, colon - position - 1).Trim();
                            string falsePart = line.Substring(colon + 1, end - colon).Trim();
                            if (ExpressionHelper.RequiresStatement(truePart) || ExpressionHelper.RequiresStatement(falsePart))
                            {
                                needsStatement = true;
                                // Inline rewrites made so far are discarded by restoring the line
                                // from CurrentLine, and the statement form is built from that text
                                // below.
                                if (!allowInline)
                                {
                                    line = originalLine;
                                    break;
                                }
                            }
                            line = StringHelper.ReplaceRange(line, start, 1 + end - start, VBKeywords.If + "(" + condition + ", " + truePart + ", " + falsePart + ")");
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        // The second pass works on the untouched text. Only the leftmost "?" is turned into
        // statements. Each inner ternary on the way has its colon swapped for a placeholder so
        // FindColon on the outer "?" skips it.
        if (needsStatement && !allowInline)
        {
            string indent = StringHelper.GetIndent(originalLine);
            position = originalLine.Length;
            while (position > 0 && (position = StringHelper.LastIndexOfWholeWord(originalLine, '?', position - 1)) > -1)
            {
                if (App.IsCancelled)
                {
                    return;
                }
                int expressionStart;
                ExpressionHelper.FindExpressionStart(originalLine, position, true, out expressionStart);
                int colonPosition;
                if (StringHelper.StartsWithAt(originalLine, expressionStart, "New ", true, true))
                {
                    string typeName = IdentifierHelper.GetWordAfter(originalLine.Substring(expressionStart).TrimStart(), 0);
                    int typePosition = StringHelper.IndexOf(originalLine, typeName, expressionStart);
                    // A "?" right after the type name of a New expression, and the first "?" after
                    // it, is a nullable type marker and not a ternary, so it is passed over.
                    if (StringHelper.NextChar(originalLine, typePosition + typeName.Length) == '?' && originalLine.IndexOf('?', typePosition) == position)
                    {
                        continue;
                    }
                }
                if (expressionStart >= position)
                {
                    return;
                }
                colonPosition = ExpressionHelper.FindColon(originalLine, position);
                if (colonPosition > -1)
                {
                    int expressionEnd;
                    ExpressionHelper.FindExpressionEnd(originalLine, colonPosition, out expressionEnd);
                    if (expressionEnd > colonPosition)
                    {
                        // This branch runs only when no "?" lies to the left. Each branch text
                        // replaces the whole ternary in a copy of the line, and the placeholders
                        // are turned back into ":".
                        if (position > 0 && StringHelper.LastIndexOfWholeWord(originalLine, '?', position - 1) == -1)
                        {
                            string conditionText = originalLine.Substring(expressionStart, position - expressionStart).Trim();
                            conditionText = ExpressionHelper.RemoveOuterParentheses(conditionText);
                            string trueText = originalLine.Substring(position + 1, colonPosition - position - 1).Trim();
                            trueText = ExpressionHelper.RemoveOuterParentheses(trueText);
                            string falseText = originalLine.Substring(colonPosition + 1, expressionEnd - colonPosition).Trim();
                            falseText = ExpressionHelper.RemoveOuterParentheses(falseText);
                            string trueLine = originalLine;
                            string falseLine = originalLine;
                            trueLine = StringHelper.ReplaceRange(trueLine, expressionStart, 1 + expressionEnd - expressionStart, trueText);
                            falseLine = StringHelper.ReplaceRange(falseLine, expressionStart, 1 + expressionEnd - expressionStart, falseText);
                            trueLine = StringHelper.ReplaceWord(trueLine, ConditionalColonPlaceholder, ":", true, true);
                            falseLine = StringHelper.ReplaceWord(falseLine, ConditionalColonPlaceholder, ":", true, true);
                            if (!StringHelper.EndsWith(falseLine, ';'))
                            {
                                falseLine += ";";
                            }
                            // The lines are inserted at index 0 in reverse, giving the order if
                            // (condition), true line, else, false line. For example, "return ok ?
                            // A() : B();" becomes "if (ok)", "return A();", "else", "return B();".
                            replacementLines = new System.Collections.Generic.List<string>();
                            replacementLines.Insert(0, Indentation.Unit + falseLine);
                            // The if and else lines take the original indent. The branch lines are
                            // prefixed with one extra indentation unit before their own indent,
                            // and each branch ends with ";" so the lines can be converted again as
                            // C#.
                            replacementLines.Insert(0, indent + CSharpKeywords.Else);
                            if (!StringHelper.EndsWith(trueLine, ';'))
                            {
                                trueLine += ";";
                            }
                            replacementLines.Insert(0, Indentation.Unit + trueLine);
                            replacementLines.Insert(0, indent + CSharpKeywords.If + " (" + conditionText + ")");
                            return;
                        }
                        originalLine = StringHelper.ReplaceRange(originalLine, colonPosition, 1, ConditionalColonPlaceholder);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces "/" with VB's integer division operator "\" only when both operands are known
    /// integral types, so "a / b" with two Integers becomes "a \ b". When either operand's type
    /// cannot be determined, PossibleIntegerDivision is recorded and the operator is kept.
    /// </summary>
    private static void ConvertIntegerDivision(ref string line)
    {
        int position = -1;
        while ((position = StringHelper.IndexOfCode(line, '/', position + 1)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }
            string leftOperand = ExpressionHelper.GetPrecedingExpression(line, position, ExpressionOptions.None).Trim();
            // An empty left operand, or one with a known non-integral type, leaves that "/" alone
            // without any note.
            if (leftOperand.Length != 0)
            {
                string leftType;
                string leftGenericArguments;
                string leftExtra;
                if (TypeNameHelper.TryGetExpressionType(leftOperand, out leftType, out leftGenericArguments, out leftExtra, false, false))
                {
                    if (!TypeNameHelper.IsIntegralType(leftType, leftGenericArguments))
                    {
                        continue;
                    }
                }
                else
                {
                    Notes.Add(ControlFlags.PossibleIntegerDivision);
                    continue;
                }
                string rightOperand;
                // For a compound "/=", the right operand is read after the "=", and the result is
                // "\=".
                if (line[position + 1] == '=')
                {
                    rightOperand = ExpressionHelper.GetFollowingExpression(line, position + 1, ExpressionOptions.None).Trim();
                }
                else
                {
                    rightOperand = ExpressionHelper.GetFollowingExpression(line, position, ExpressionOptions.None).Trim();
                }
                if (rightOperand.Length != 0)
                {
                    string rightType;
                    string rightGenericArguments;
                    string rightExtra;
                    if (TypeNameHelper.TryGetExpressionType(rightOperand, out rightType, out rightGenericArguments, out rightExtra, false, false))
                    {
                        if (!TypeNameHelper.IsIntegralType(rightType, rightGenericArguments))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        Notes.Add(ControlFlags.PossibleIntegerDivision);
                        continue;
                    }
                    line = StringHelper.ReplaceCharAt(line, position, '\\');
                }
            }
        }
    }

    /// <summary>
    /// Walks the string literals in the line. When the four characters from a literal's opening
    /// quote match IsEscapedQuoteSequence, StringLiteralConverter rewrites that literal in place.
    /// Scanning continues after the literal.
    /// </summary>
    private static void ConvertStringEscapes(ref string line)
    {
        int position = -1;
        while ((position = StringHelper.IndexOfOutsideStrings(line, "\"", position + 1, true)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }
            // Fewer than four characters remain from the quote, so there is no sequence to test
            // and the scan ends.
            if (line.Length <= position + 3)
            {
                break;
            }
            if (StringHelper.IsEscapedQuoteSequence(line.Substring(position, 4)))
            {
                string sequence = line.Substring(position, 4);
                int sequenceEnd = position + sequence.Length;
                StringLiteralConverter.Convert(ref line, sequence, ref position, ref sequenceEnd);
            }
            // Resumes after the end of the current literal. The scan stops if SkipStringLiteral
            // finds no end.
            position = StringHelper.SkipStringLiteral(line, position);
            if (position == -1)
            {
                break;
            }
        }
    }

    /// <summary>
    /// For each bracketed index in code, every comma-separated argument is passed through
    /// ValueConverter.WrapCharInAscW. The bracket contents are replaced only when at least one
    /// argument changed.
    /// </summary>
    private static void ConvertIndexers(ref string line)
    {
        int openBracket = -1;
        while ((openBracket = StringHelper.IndexOfCode(line, '[', openBracket + 1)) > -1)
        {
            if (App.IsCancelled)
            {
                return;
            }
            int closeBracket = BracketHelper.FindClosingBracket(line, openBracket);
            string contents = BracketHelper.GetContents(line, openBracket, closeBracket);
            if (contents.Length != 0)
            {
                string target = IdentifierHelper.GetQualifiedWordBefore(line, openBracket - 1);
                if (target.Length != 0)
                {
                    string targetType;
                    string genericArguments;
                    string extra;
                    // Targets whose known generic arguments start with Char, for example
                    // Dictionary(Of Char, Integer), keep their index as written. Targets whose
                    // type is unknown or not generic are always processed.
                    if (!TypeNameHelper.TryGetExpressionType(target, out targetType, out genericArguments, out extra, false, false) || genericArguments.Length <= 0 || !StringHelper.StartsWith(genericArguments, "(Of Char") && !StringHelper.StartsWith(genericArguments, "(Of System.Char"))
                    {
                        string[] parts = StringHelper.Split(contents, ',', false);
                        string converted = "";
                        bool changed = false;
                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (i > 0)
                            {
                                converted += ", ";
                            }
                            string part = parts[i].Trim();
                            if (ValueConverter.WrapCharInAscW(ref part))
                            {
                                changed = true;
                            }
                            converted += part;
                        }
                        if (changed)
                        {
                            line = StringHelper.ReplaceRange(line, openBracket + 1, closeBracket - openBracket - 1, converted);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts a using header into VB Using, replacing the parenthesised list with its converted
    /// declarations without the parentheses. Assignments to existing variables are moved to
    /// extraDeclarations, each on its own indented line.
    /// </summary>
    private static void ConvertUsingStatement(ref string line, out string extraDeclarations)
    {
        extraDeclarations = "";
        line = StringHelper.Replace(line, "using", "Using", false, true);
        int openParen = line.IndexOf('(');
        if (openParen > -1)
        {
            int closeParen = BracketHelper.FindClosingBracket(line, openParen);
            if (closeParen > -1)
            {
                string converted = "";
                string[] parts = StringHelper.Split(BracketHelper.GetTrimmedContents(line, openParen, closeParen), ',', false);
                string previousType = "";
                for (int i = 0; i < parts.Length; i++)
                {
                    string part = parts[i].Trim();
                    string declaration = "";
                    string firstWord = IdentifierHelper.GetWordAfter(part, 0);
                    // A part that is a single word names an existing variable and is kept as it
                    // is.
                    if (part == firstWord)
                    {
                        declaration = part;
                    }
                    else
                    {
                        // A later declarator without its own type reuses the previous type. In
                        // "Foo a = x, b = y", the part "b = y" is converted as "Foo b = y".
                        if (previousType.Length > 0)
                        {
                            part = previousType + " " + part;
                        }
                        declaration = Convert(part, true, null, false).TrimStart();
                        if (StringHelper.StartsWithAt(declaration, 0, VBKeywords.Dim, false, true))
                        {
                            // The leading "Dim " (four characters) is dropped, because the Using
                            // keyword already declares the variables.
                            declaration = declaration.Substring(4);
                            // The remembered type includes its "(Of ...)" arguments when the part
                            // starts with a generic type and the closing parenthesis is found.
                            if (StringHelper.StartsWith(part, firstWord + "(Of "))
                            {
                                int genericOpen = part.IndexOf('(');
                                int genericClose = BracketHelper.FindClosingBracket(part, genericOpen);
                                if (genericClose > -1)
                                {
                                    previousType = firstWord + part.Substring(genericOpen, 1 + genericClose - genericOpen);
                                }
                                else
                                {
                                    previousType = firstWord;
                                }
                            }
                            else
                            {
                                previousType = firstWord;
                            }
                        }
                        else if (StringHelper.StartsWith(StringHelper.RemoveWhitespace(part), firstWord + "="))
                        {
                            extraDeclarations = extraDeclarations + "\r\n" + StringHelper.GetIndent(line) + declaration;
                            int equalsPosition = declaration.IndexOf('=');
                            declaration = declaration.Substring(0, equalsPosition).Trim();
                        }
                    }
                    if (i == 0)
                    {
                        converted = declaration;
                    }
                    else
                    {
                        converted = converted + ", " + declaration;
                    }
                }
                line = StringHelper.ReplaceRange(line, openParen, 1 + closeParen - openParen, converted);
                // Removing the parentheses could join the keyword and the list, so a space is
                // inserted when none precedes the list.
                if (line[openParen - 1] != ' ')
                {
                    line = line.Insert(openParen, " ");
                }
            }
        }
    }

    /// <summary>
    /// Handles a statement that starts with "New " or "(New ". VB cannot use a bare object creation
    /// as a statement, so it becomes either a Call statement or an assignment to a temporary
    /// variable.
    /// </summary>
    private static void ConvertNewStatement(ref string line)
    {
        if (StringHelper.StartsWithAt(line, 0, "(" + VBKeywords.New + " ", true, true) || StringHelper.StartsWithAt(line, 0, VBKeywords.New + " ", true, true))
        {
            int newPosition = StringHelper.IndexOfOutsideStrings(line, VBKeywords.New, 0, true);
            switch (StringHelper.NextChar(line, newPosition + VBKeywords.New.Length))
            {
                // A "(" or "=" right after New means no type name follows, so the line is left
                // unchanged.
                case '(':
                case '=':
                    break;
                default:
                    string typeName = IdentifierHelper.GetWordAfter(line, newPosition + VBKeywords.New.Length + 1);
                    if (typeName.Length == 0)
                    {
                        break;
                    }
                    int typePosition = StringHelper.IndexOf(line, typeName, newPosition + VBKeywords.New.Length + 1);
                    char nextChar;
                    // An object initializer, "{" right after the type, gets "Call " in front and
                    // nothing else is changed.
                    if ((nextChar = StringHelper.NextChar(line, typePosition + typeName.Length)) == '{')
                    {
                        line = StringHelper.GetIndent(line) + "Call " + line.TrimStart();
                    }
                    if (nextChar != '(')
                    {
                        break;
                    }
                    int openParen = line.IndexOf('(', newPosition);
                    if (openParen == -1)
                    {
                        break;
                    }
                    int argumentsOpen;
                    int argumentsClose;
                    // For a generic type, an empty argument list "()" is added if none follows
                    // "(Of ...)", and the type name is extended with its type arguments for the
                    // declaration below.
                    if (StringHelper.StartsWithAt(line, openParen, "(Of ", false, true))
                    {
                        int genericClose = BracketHelper.FindClosingBracket(line, openParen);
                        if (StringHelper.NextChar(line, genericClose + 1) != '(')
                        {
                            line = line.Insert(genericClose + 1, "()");
                        }
                        argumentsOpen = line.IndexOf('(', genericClose + 1);
                        typeName = typeName + line.Substring(openParen, 1 + genericClose - openParen);
                    }
                    else
                    {
                        argumentsOpen = openParen;
                    }
                    argumentsClose = BracketHelper.FindClosingBracket(line, argumentsOpen);
                    // When the arguments end the line or are followed by ";", the statement
                    // becomes a Dim of the temporary name. For example, "New Foo(1);" becomes "Dim
                    // <temp> As Foo = New Foo(1);". A statement that continues after the
                    // arguments, such as "New Foo().Run()", gets "Call " in front instead.
                    if (argumentsClose == line.Length - 1 || StringHelper.NextChar(line, argumentsClose + 1) == ';')
                    {
                        string variableName = Formatting.TempVariableName;
                        line = StringHelper.GetIndent(line) + VBKeywords.Dim + " " + variableName + " " + VBKeywords.As + " " + typeName + " = " + line.TrimStart();
                    }
                    else
                    {
                        line = StringHelper.GetIndent(line) + "Call " + line.TrimStart();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Replaces "await" with Await and removes the parentheses around its operand. For example,
    /// "await(t)" becomes "Await (t)" and then "Await t".
    /// </summary>
    private static void ConvertKeywordCall(ref string line)
    {
        line = StringHelper.Replace(line, CSharpKeywords.Await, VBKeywords.Await, false, true);
        int openParen = line.IndexOf('(');
        if (line[openParen - 1] != ' ')
        {
            line = line.Insert(openParen, " ");
            openParen++;
        }
        // The closing parenthesis is removed first so that openParen still points at the opening
        // one.
        int closeParen = BracketHelper.FindClosingBracket(line, openParen);
        line = line.Remove(closeParen, 1);
        if (line[openParen - 1] == ' ')
        {
            line = line.Remove(openParen, 1);
        }
        else
        {
            line = StringHelper.ReplaceCharAt(line, openParen, ' ');
        }
    }

    /// <summary>
    /// Finds the first case label at the current block's own depth. That label and every non-blank,
    /// non-comment line after it up to the end of the block are moved to just before the line at
    /// index. Returns true if any line was moved.
    /// </summary>
    private static bool MoveCaseLabels(System.Collections.Generic.List<string> lines, int index)
    {
        // Depth starts at 1 for the block being scanned, so labels inside nested blocks are not
        // collected. The scan stops once the counter reports that this block has closed.
        BlockCounter counter = new BlockCounter(1);
        System.Collections.Generic.List<string> movedLines = new System.Collections.Generic.List<string>();
        bool collecting = false;
        for (int i = index + 1; i < lines.Count; i++)
        {
            string trimmed = lines[i].Trim();
            if (trimmed.Length != 0 && !StringHelper.StartsWith(trimmed, CodeComments.LineCommentToken))
            {
                string comment;
                CodeComments.SplitTrailingComment(ref trimmed, out comment);
                bool blockClosed;
                if (counter.CheckBlockEnd(trimmed, out blockClosed))
                {
                    if (blockClosed)
                    {
                        break;
                    }
                }
                if (counter.Depth == 1 && StringHelper.StartsWithAt(trimmed, 0, CSharpKeywords.Case, false, true))
                {
                    collecting = true;
                }
                if (collecting)
                {
                    movedLines.Add(lines[i]);
                    // Moved lines leave "ignore" in their old place, so the main pass skips them
                    // after they are reinserted.
                    lines[i] = "ignore";
                }
            }
        }
        if (movedLines.Count > 0)
        {
            // Insertion starts at index, so the moved lines keep their order and the line that was
            // at index now follows them.
            int insertPosition = index - 1;
            for (int j = 0; j < movedLines.Count; j++)
            {
                insertPosition = insertPosition + 1;
                lines.Insert(insertPosition, movedLines[j]);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Marks the case labels that directly follow index as "ignore". Blank lines and comment lines
    /// are passed over, and marking stops at the first other code line.
    /// </summary>
    private static void IgnoreFollowingCaseLabels(System.Collections.Generic.List<string> lines, int index)
    {
        for (int i = index + 1; i < lines.Count; i++)
        {
            string trimmed = lines[i].Trim();
            if (trimmed.Length != 0 && !StringHelper.StartsWith(trimmed, CodeComments.LineCommentToken))
            {
                if (!StringHelper.StartsWithAt(trimmed, 0, CSharpKeywords.Case, false, true))
                {
                    break;
                }
                lines[i] = "ignore";
            }
        }
    }

    /// <summary>
    /// Prepares an expression line for VB. For lines other than method headers, abstract method
    /// headers and delegate declarations, assignments inside expressions are pulled out first. Then
    /// != and == become VB's &lt;&gt; and =, and logical operators are converted.
    /// </summary>
    private static void ConvertExpressionLine(ref string line, StatementType lineKind, System.Text.StringBuilder output, System.Collections.Generic.List<string> lines, ref int index, MainPass converter, DirectiveState context)
    {
        // A line starting with "foo = New " skips the extraction and comparison rewrites but still
        // gets its logical operators converted.
        if (!StringHelper.StartsWith(line, "foo = New "))
        {
            if (lineKind != StatementType.MethodHeader && lineKind != StatementType.AbstractMethodHeader && lineKind != StatementType.DelegateDeclaration)
            {
                ExtractAssignmentsWithinExpressions(ref line, output, lines, ref index, converter, context);
                // The extraction can consume the whole line by setting it to "ignore", and then
                // nothing is left to convert.
                if (line == "ignore")
                {
                    return;
                }
            }
            line = StringHelper.Replace(line, "!=", "<>", true, true);
            line = StringHelper.Replace(line, "==", "=", true, true);
        }
        ConvertLogicalOperators(ref line);
    }
}
