/*
 * Rewrites single lines of C# source into Visual Basic text, one construct per method: using
 * directives, preprocessor directives, doc comments, event hookups and null-guarded event calls,
 * method references that need AddressOf, raw string literals, char and string escapes, hex and
 * binary literals, char arithmetic and comparison operators. Most methods take the line by ref and
 * rewrite it in place. Those that track a name's position also shift the caller's start and end
 * indices so they stay on that name. ConvertInvocation and ConvertRawStringLiteral also edit
 * neighbouring entries of the caller's line list, replacing lines they consume with the text
 * "ignore". Placeholders written by HandleStringEscapeChars become VB text only in a later
 * ConvertBackTempPlaceholders call.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds static helpers only. The mutable state they read or change between calls lives in
/// UserSymbolTracker.Instance, TypeScope.Instance, Notes and Options, so a result can depend on
/// what other code has recorded there.
/// </summary>
internal static class StatementsCS
{

    /// <summary>
    /// Stands in for an escaped double quote (\") found inside a string literal.
    /// HandleStringEscapeChars writes it instead of a real quote, so later scans of the same line
    /// that track string boundaries don't meet an extra quote. ConvertBackTempPlaceholders later
    /// turns it into two quotes.
    /// </summary>
    private const string TangibleTempDoubleQuote = "TangibleTempDoubleQuote";
    /// <summary>
    /// Stands in for an escaped backslash (\\) inside a string literal. Replacing both characters
    /// at once keeps the escape scan from reading the second backslash as the start of another
    /// escape. ConvertBackTempPlaceholders later restores a single backslash.
    /// </summary>
    private const string TangibleTempBackslash = "TangibleTempBackslash";
    // the mark of a line that a preprocessor directive was moved in front of a comment on
    private const string PreCommentPreProcessorMarker = "TangibleTempPreCommentPreProcessor";

    /// <summary>
    /// Turns a /// doc comment line into a ''' line and rewrites escaped angle brackets in the
    /// first cref attribute into braces, so cref="List&amp;lt;T&amp;gt;" becomes cref="List{T}".
    /// Only the first cref=" on the line is looked at. When SkipStringLiteral gives -1, the value
    /// keeps its escaped brackets.
    /// </summary>
    public static void ConvertDocComment(ref String line)
    {
        line = StringHelper.Replace(line, "///", "'''", false, true);
        int crefIndex = StringHelper.IndexOf(line, "cref=\"");
        if (crefIndex > -1)
        {
            // The search starts at the cref itself, so this finds the quote that opens the
            // attribute value.
            int crefEndIndex = StringHelper.IndexOf(line, "\"", crefIndex);
            // Starting at that opening quote, the returned index is taken as the closing quote,
            // and the value lies strictly between the two.
            int closeQuoteIndex = StringHelper.SkipStringLiteral(line, crefEndIndex);
            if (closeQuoteIndex > -1)
            {
                String value = line.Substring(crefEndIndex + 1, closeQuoteIndex - crefEndIndex - 1);
                // Only the value is replaced. Its length can shrink, since each four-character
                // &lt; or &gt; becomes one brace.
                line = StringHelper.ReplaceRange(line, crefEndIndex + 1, value.Length, value.Replace("&lt;", "{").Replace("&gt;", "}"));
            }
        }
    }

    /// <summary>
    /// Converts a using directive into an Imports line. It tells three shapes apart: an alias (any
    /// '=' on the line), using static, and a plain using. typeReference gets the text after '=' or
    /// after the keyword. When convertedAliasOrStatic comes back true, the line is still as the
    /// caller passed it, except in the interface case, where it is commented out. Aliases are also
    /// recorded in usingAliasesDict, or in namespaceAliasesDict for interface targets.
    /// </summary>
    public static void GetNamespaceStrings(ref String lineTxt, Dictionary<string, string> usingAliasesDict, Dictionary<string, string> namespaceAliasesDict,
        out bool convertedAliasOrStatic, out string typeReference, out string qualifiedName)
    {
        // Both outs are set before any branch can return. typeReference is assigned in each branch
        // below before it is first read.
        convertedAliasOrStatic = false;
        qualifiedName = "";

        // The first '=' splits an alias directive. In "using L = System.Text;" the alias is left
        // of it, and typeReference becomes System.Text once the ';' is trimmed.
        int assignIndex = lineTxt.IndexOf('=');
        bool usingAlias = assignIndex > -1;
        bool usingStatic = StringHelper.StartsWithAt(lineTxt, 0, "using static ", true, true);

        if (usingAlias)
        {
            typeReference = lineTxt.Substring(assignIndex + 1).Trim().TrimEnd(';');
            // A target ending in ']' (such as int[]) or containing '(' (such as a tuple) takes a
            // short path. It is recorded as an alias, the line text isn't rewritten, and
            // convertedAliasOrStatic reports that.
            if (StringHelper.EndsWith(typeReference, ']') ||
                StringHelper.Contains(typeReference, '('))
            {
                var savedTypeReference = lineTxt.Substring(assignIndex + 1).Trim().TrimEnd(';');
                // Strips the using keyword and the space after it from the left side. "using L "
                // trims to "using L", and Substring(6) gives L.
                string aliasToValidate = lineTxt.Substring(0, assignIndex).Trim().Substring(CSharpKeywords.Using.Length + 1).Trim();
                // The first registration of an alias name wins in the dictionary, but
                // TypeScope.Instance.AddAlias is called again on each repeat.
                if (!usingAliasesDict.ContainsKey(aliasToValidate))
                    usingAliasesDict.Add(aliasToValidate, savedTypeReference);
                TypeScope.Instance.AddAlias(aliasToValidate, savedTypeReference);
                convertedAliasOrStatic = true;
                return;
            }
        }
        else if (usingStatic)
            typeReference = lineTxt.TrimEnd(';').TrimStart().Substring("using static ".Length).TrimEnd();
        else
            typeReference = lineTxt.TrimEnd(';').TrimStart().Substring("using ".Length).TrimEnd();

        // Classifies the reference. Only validated and isNamespace are read afterwards.
        QualifiedNameHelper.SplitQualifiedName(typeReference, usingAlias, out var validated, out var isType, out var isNamespace, out var symbolName);

        // A validated reference that isn't a namespace stops here with the line untouched. The
        // single & evaluates both bool operands and gives the same result as &&.
        if (!isNamespace & validated)
        {
            convertedAliasOrStatic = true; // skip
            return;
        }
        if (usingAlias)
        {
            // Aliases reaching this point are namespaces or were not validated. The target is
            // resolved so it can be checked against known interfaces.
            var typeRef = lineTxt.Substring(assignIndex + 1).Trim().TrimEnd(';');
            string aliasToValidate = lineTxt.Substring(0, assignIndex).Trim().Substring(CSharpKeywords.Using.Length + 1).Trim();
            var resolvedType = TypeNameResolver.ResolveAliasedName(typeRef, out var isAlias, out var qualifiedAlias);
            // The type arguments are split off and counted so a generic target is matched by name
            // and arity; IComparer<T>, for instance, has arity 1.
            ExpressionHelper.SplitTypeArguments(qualifiedAlias, out var aliasedTypeName, out var aliasedTypeArguments);
            var aliasedTypeArity = GenericArguments.CountTypeArguments(aliasedTypeArguments);
            // An interface target adds a note and comments the whole line out. The alias goes into
            // namespaceAliasesDict instead of usingAliasesDict, and TypeScope is not told about
            // it.
            if (DeclarationAnalyzer.IsInterface(resolvedType, aliasedTypeArity))
            {
                Notes.Add(ControlFlags.VBDoesNotAllowAliasingInterfaces);
                lineTxt = CodeComments.CommentOut(lineTxt);
                if (!namespaceAliasesDict.ContainsKey(aliasToValidate))
                    namespaceAliasesDict.Add(aliasToValidate, typeRef);
                return;
            }
            
            if (!usingAliasesDict.ContainsKey(aliasToValidate))
                usingAliasesDict.Add(aliasToValidate, typeRef);
            TypeScope.Instance.AddAlias(aliasToValidate, typeRef);
            // the alias target is a C# type reference: VB's "(Of ...)" and type names
            string vbTypeRef = typeRef;
            ConvertTypeRefs(ref vbTypeRef);
            // Keeps everything up to and including '=' and appends the converted target, dropping
            // the trailing ';'. "using L = Foo;" becomes "using L = Foo" here and "Imports L =
            // Foo" after the keyword swap below.
            lineTxt = lineTxt.Substring(0, assignIndex + 1) + " " + vbTypeRef;
        }

        // For using static, the two words are replaced together, so the VB line carries no static
        // keyword. Plain using lines, including rewritten aliases, only have the using word
        // swapped.
        if (usingStatic)
            lineTxt = StringHelper.ReplaceWord(lineTxt, CSharpKeywords.Using + " " + CSharpKeywords.Static, VBKeywords.Imports, false, true);
        else
            lineTxt = StringHelper.ReplaceWord(lineTxt, CSharpKeywords.Using, VBKeywords.Imports, false, true);
    }

    /// <summary>
    /// Translates one C# preprocessor line into its VB form, choosing the form by the directive
    /// that starts the line after leading whitespace. A line that starts with none of the listed
    /// directives comes back with only its line continuations rewritten.
    /// </summary>
    public static void GetPreprocessorStatements(ref string lineTxt)
    {
        // This runs for every line, directive or not.
        lineTxt = ConversionHelper.ReplaceTriviaLineContinuations(lineTxt);
        String lineNoSpace = lineTxt.TrimStart();
        if (StringHelper.StartsWithAt(lineNoSpace, 0, "#if", false, true))
        {
            lineTxt = StringHelper.Replace(lineTxt, "#if", "#If", false, true);
            // "#if DEBUG" becomes "#If DEBUG Then". The condition text itself is kept as written.
            lineTxt = lineTxt.TrimEnd() + " " + VBKeywords.Then;
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#elif", false, true))
        {
            lineTxt = StringHelper.Replace(lineTxt, "#elif", "#ElseIf", false, true);
            lineTxt = lineTxt.TrimEnd() + " " + VBKeywords.Then;
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#else", false, true))
        {
            lineTxt = StringHelper.Replace(lineTxt, "#else", "#Else", false, true);
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#endif", false, true))
        {
            lineTxt = StringHelper.Replace(lineTxt, "#endif", "#End If", false, true);
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#define", false, true))
        {
            lineTxt = StringHelper.Replace(lineTxt, "#define", "#Const", false, true);
            // "#define TRACE" becomes "#Const TRACE = True".
            lineTxt = lineTxt.TrimEnd() + " = True";
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#undef", false, true))
        {
            lineTxt = StringHelper.Replace(lineTxt, "#undef", "#Const", false, true);
            // "#undef TRACE" becomes a #Const that sets the symbol to VBKeywords.Nothing.
            lineTxt = lineTxt.TrimEnd() + " = " + VBKeywords.Nothing;
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#error", false, true))
        {
            // #error, #warning, #nullable and #line get no VB form here. Each adds its own note,
            // and the line is commented out.
            Notes.Add(ControlFlags.NoEquivalentToPreprocessorError);
            lineTxt = CodeComments.CommentOut(lineTxt);
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#warning", false, true))
        {
            Notes.Add(ControlFlags.NoEquivalentToPreprocessorWarning);
            lineTxt = CodeComments.CommentOut(lineTxt);
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#nullable", false, true))
        {
            Notes.Add(ControlFlags.NoEquivalentToPreprocessorNullable);
            lineTxt = CodeComments.CommentOut(lineTxt);
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#line", false, true))
        {
            Notes.Add(ControlFlags.NoEquivalentToPreprocessorLine);
            lineTxt = CodeComments.CommentOut(lineTxt);
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#region", false, true))
        {
            // A trailing semicolon is dropped first. A region line with a quote in its code is
            // then left in its C# form.
            lineTxt = lineTxt.TrimEnd(';');
            //handles if "#region" occurs in a string (even though that would be silly)
            if (StringHelper.IndexOfCode(lineTxt, "\"", 0, true) == -1)
            {
                // A bare #region becomes #Region with an empty quoted name. Otherwise the rest of
                // the line is quoted, so #region Helpers becomes #Region "Helpers".
                if (lineTxt.Trim() == "#region")
                    lineTxt = StringHelper.Replace(lineTxt, "#region", "#Region \"\"", false, true);
                else
                    lineTxt = StringHelper.Replace(lineTxt, "#region ", "#Region \"", false, true) + "\"";
            }
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#endregion", false, true))
        {
            // Text after #endregion is turned into a VB comment, so "#endregion Helpers" becomes
            // "#End Region ' Helpers".
            if (lineTxt.Trim().Length > "#endregion".Length)
            {
                int ind = StringHelper.IndexOfCode(lineTxt, "#endregion", 0, true);
                lineTxt = lineTxt.Insert(ind + "#endregion".Length, " '");
            }
            lineTxt = StringHelper.Replace(lineTxt, "#endregion", "#End Region", false, true);
        }
        else if (StringHelper.StartsWithAt(lineNoSpace, 0, "#pragma warning", false, true))
        {
            lineTxt = StringHelper.Replace(lineTxt, "#pragma warning disable", "#Disable Warning", false, true);
            lineTxt = StringHelper.Replace(lineTxt, "#pragma warning restore", "#Enable Warning", false, true);
            // warningIndex points just past the first "Warning". A line that ends there has no
            // codes to rewrite.
            int warningIndex = StringHelper.IndexOf(lineTxt, "Warning") + "Warning".Length;
            if (warningIndex < lineTxt.Length)
            {
                string warningCodes = lineTxt.Substring(warningIndex).Trim();
                string[] warningCodesArray = StringHelper.Split(warningCodes, ',', false);
                string stringToInsert = "";
                for (int i = 0; i < warningCodesArray.Length; i++) 
                {
                    if (i > 0)
                        stringToInsert += ", ";
                    string code = warningCodesArray[i].Trim();
                    if (code.Length > 0)
                        stringToInsert += "BC" + code;
                    else
                        stringToInsert += code;
                }
                // The code list is found again from warningIndex and replaced in place, leaving
                // the text before it as it was.
                int indexToInsert = StringHelper.IndexOf(lineTxt, warningCodes, warningIndex);
                lineTxt = StringHelper.ReplaceRange(lineTxt, indexToInsert, warningCodes.Length, stringToInsert);
            }
        }
    }

    /// <summary>
    /// Undoes the placeholders HandleStringEscapeChars left. The backslash placeholder becomes one
    /// backslash, and the quote placeholder becomes two quotes, VB's way of writing a quote inside
    /// a string.
    /// </summary>
    public static void ConvertBackTempPlaceholders(ref String pattern)
    {
        pattern = pattern.Replace(TangibleTempBackslash, "\\");
        pattern = pattern.Replace(TangibleTempDoubleQuote, "\"\"");
    }

    /// <summary>
    /// Type arguments are converted to VB form first, then type keywords are replaced in the
    /// result.
    /// </summary>
    public static void ConvertTypeRefs(ref string lineTxt)
    {
        lineTxt = TypeNameConversion.ReplaceTypeKeywords(GenericArguments.ConvertToVB(lineTxt));
    }

    /// <summary>
    /// Converts one use of an event name found at startIndex. += and -= become AddHandler and
    /// RemoveHandler, a null check guarding a call of the event is removed, and any other use is
    /// renamed. escapedPrefix is the qualifier already in front of the name, if any.
    /// invocationConverted is set only on the handler and null-check paths.
    /// </summary>
    public static void ConvertInvocation(ref string pattern, string name, string escapedName, string escapedPrefix,
        ref int startIndex, List<string> convertedLine, int i, out bool invocationConverted)
    {
        invocationConverted = false;
        string escapedPlusPrefixedName;
        int prefixPlusIndex;
        // prefixPlusIndex is where the qualified name begins. With prefix Me and the name at 10,
        // it is 10 - 3 = 7.
        if (escapedPrefix.Length > 0)
        {
            escapedPlusPrefixedName = escapedPrefix + "." + escapedName;
            prefixPlusIndex = startIndex - ((escapedPrefix + ".").Length);
        }
        else
        {
            escapedPlusPrefixedName = escapedName;
            prefixPlusIndex = startIndex;
        }
        // A name already inside an AddHandler, RemoveHandler or RaiseEvent statement is left
        // alone. The check looks at the text ending just before the qualified name.
        if (!StringHelper.EndsWithAt(pattern, prefixPlusIndex - 1, VBKeywords.AddHandler, true, true) &&
            !StringHelper.EndsWithAt(pattern, prefixPlusIndex - 1, VBKeywords.RemoveHandler, true, true) &&
            !StringHelper.EndsWithAt(pattern, prefixPlusIndex - 1, VBKeywords.RaiseEvent, true, true))
        {
            // "    Click += OnClick" becomes AddHandler Click, OnClick, keeping the indentation.
            // The match needs exactly one space between the name and +=.
            if (StringHelper.StartsWithAt(pattern, prefixPlusIndex, escapedPlusPrefixedName + " +=",
                    true, true))
            {
                var incrementIndex = StringHelper.IndexOfCode(pattern, "+=",
                    startIndex, true);
                pattern = pattern.Substring(0, prefixPlusIndex) + VBKeywords.AddHandler + " " + escapedPlusPrefixedName +
                          ", " + pattern.Substring(incrementIndex + 2).Trim();
                invocationConverted = true;
                return;
            }

            // -= follows the same pattern, with RemoveHandler.
            if (StringHelper.StartsWithAt(pattern, prefixPlusIndex, escapedPlusPrefixedName + " -=",
                    true, true))
            {
                var decrementIndex = StringHelper.IndexOfCode(pattern, "-=",
                    startIndex, true);
                pattern = pattern.Substring(0, prefixPlusIndex) + VBKeywords.RemoveHandler + " " + escapedPlusPrefixedName +
                          ", " + pattern.Substring(decrementIndex + 2).Trim();
                invocationConverted = true;
                return;
            }

            // A name followed by As is being declared, not used, so nothing is changed.
            if (StringHelper.StartsWithAt(pattern, startIndex + escapedName.Length, "As",
                    true, true))
                return;

            // The null check is matched in its mixed form, with Nothing already in place and the
            // C# != operator still present.
            if (pattern.IndexOf('!') > -1 &&
                StringHelper.IndexOf(pattern, "!=") > -1 &&
                StringHelper.IndexOf(pattern, "Nothing") > -1)
            {
                // The four spacings of the reversed form "Nothing != Click" are turned around
                // first, so only the "Click != Nothing" shape needs matching below.
                pattern = StringHelper.ReplaceWord(pattern, "Nothing != " + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);
                pattern = StringHelper.ReplaceWord(pattern, "Nothing!=" + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);
                pattern = StringHelper.ReplaceWord(pattern, "Nothing!= " + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);
                pattern = StringHelper.ReplaceWord(pattern, "Nothing !=" + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);

                // Closing up "If(" to "If (" lets the two exact shapes below cover both the
                // parenthesised and the bare condition.
                pattern = StringHelper.ReplaceWord(pattern, "If(", "If (", true, true);
                bool truePattern = false, andNull = false, nullAnd = false;

                string patternNoSpace = pattern.TrimStart();
                if (StringHelper.StartsWith(patternNoSpace, "If") ||
                    StringHelper.StartsWith(patternNoSpace, "If ("))
                {
                    // truePattern means the whole line is nothing but the null check, as in "If
                    // (Click != Nothing) Then". Otherwise andNull and nullAnd look for the check
                    // as the last or first operand of &&.
                    truePattern = patternNoSpace == "If " + escapedPlusPrefixedName + " != Nothing Then"
                                  || patternNoSpace == "If (" + escapedPlusPrefixedName + " != Nothing) Then";

                    if (!truePattern)
                    {
                        andNull = pattern.Contains(" && " + escapedPlusPrefixedName + " != Nothing");
                        nullAnd = pattern.Contains(escapedPlusPrefixedName + " != Nothing && ");
                    }
                }

                if (truePattern || andNull || nullAnd)
                {
                    // Inspects the lines after the If for a guarded statement that may be
                    // unwrapped. rightPattern set to true means the shape can't be simplified.
                    // That covers a '{' with nothing after it, a braced block whose second
                    // non-empty line isn't a lone '}', and a block or statement followed by else
                    // or else if.
                    bool nextLine = false;
                    int functionIndex = -1, endingFunctionIndex = -1;
                    // GetNextNonEmptyLine skips blank entries, and -1 means no line is left.
                    int currentIndex = ExpressionHelper.GetNextNonEmptyLine(convertedLine, i + 1);
                    if (currentIndex > -1)
                    {
                        bool rightPattern = false;
                        if (StringHelper.StartsWithAt(convertedLine[currentIndex], 0, '{', true))
                        {
                            functionIndex = currentIndex;
                            currentIndex = ExpressionHelper.GetNextNonEmptyLine(convertedLine, currentIndex + 1);
                            if (currentIndex > -1)
                            {
                                endingFunctionIndex = ExpressionHelper.GetNextNonEmptyLine(convertedLine, currentIndex + 1);
                                if (endingFunctionIndex > -1 && StringHelper.StartsWithAt(convertedLine[endingFunctionIndex], 0, '}', true))
                                {
                                    int followingIndex = ExpressionHelper.GetNextNonEmptyLine(convertedLine, endingFunctionIndex + 1);
                                    if (followingIndex > -1)
                                    {
                                        if (StringHelper.StartsWithAt(convertedLine[followingIndex], 0, CSharpKeywords.ElseIf, true, true) || StringHelper.StartsWithAt(convertedLine[followingIndex], 0, CSharpKeywords.Else, true, true))
                                        {
                                            rightPattern = true;
                                        }
                                    }
                                    // nextLine records that the body sits between its own brace
                                    // lines, which are blanked as well when the check is removed.
                                    nextLine = true;
                                }
                                else
                                {
                                    rightPattern = true;
                                }
                            }
                            else
                            {
                                rightPattern = true;
                            }
                        }
                        else
                        {
                            int followingIndex = ExpressionHelper.GetNextNonEmptyLine(convertedLine, currentIndex + 1);
                            if (followingIndex > -1)
                            {
                                if (StringHelper.StartsWithAt(convertedLine[followingIndex], 0, CSharpKeywords.ElseIf, true, true) || StringHelper.StartsWithAt(convertedLine[followingIndex], 0, CSharpKeywords.Else, true, true))
                                {
                                    rightPattern = true;
                                }
                            }
                        }

                        if (!rightPattern) 
                        {
                            string nextLineText = convertedLine[currentIndex];
                            // The guarded statement must call the event. That means name( or
                            // name.Invoke( at its start, in plain or qualified form, or an
                            // assignment from name( once whitespace is removed, as in "x =
                            // Click(e)".
                            if (StringHelper.StartsWithAt(nextLineText, 0, name + "(", true, true) ||
                                StringHelper.StartsWithAt(nextLineText, 0, name + ".Invoke(", true, true) ||
                                StringHelper.StartsWithAt(nextLineText, 0, escapedPlusPrefixedName + "(", true, true) ||
                                StringHelper.StartsWithAt(nextLineText, 0, escapedPlusPrefixedName + ".Invoke(", true, true) ||
                                StringHelper.RemoveWhitespace(nextLineText).Contains("=" + name + "(") ||
                                StringHelper.RemoveWhitespace(nextLineText).Contains("=" + escapedPlusPrefixedName + "("))
                            {
                                if (truePattern)
                                {
                                    // The If line becomes "ignore" and the call is left standing
                                    // without its guard. Any PreCommentPreProcessorMarker prefix
                                    // on the call line is stripped.
                                    pattern = "ignore";
                                    if (StringHelper.StartsWith(convertedLine[currentIndex], PreCommentPreProcessorMarker))
                                        convertedLine[currentIndex] = convertedLine[currentIndex].Substring(PreCommentPreProcessorMarker.Length);
                                    if (nextLine)
                                    {
                                        convertedLine[functionIndex] = "ignore";
                                        convertedLine[endingFunctionIndex] = "ignore";
                                    }
                                }
                                else if (andNull)
                                {
                                    // Only the null test is removed from the condition, so "If ok
                                    // && Click != Nothing Then" becomes "If ok Then".
                                    pattern = pattern.Replace(" && " + escapedPlusPrefixedName + " != Nothing", "");
                                }
                                else if (nullAnd)
                                {
                                    pattern = pattern.Replace(escapedPlusPrefixedName + " != Nothing && ", "");
                                }

                                invocationConverted = true;
                                return;
                            }
                        }
                    }
                }
            }

            // Any other use of the event name is renamed, in place at startIndex, to the name with
            // VBKeywords.Event appended.
            string eventFieldName = escapedName + VBKeywords.Event;
            pattern = StringHelper.ReplaceRange(pattern, startIndex, escapedName.Length, eventFieldName);

            // When the renamed name X is the only content of round brackets preceded by New and a
            // delegate type, the whole delegate creation collapses to the name. "Foo(New
            // EventHandler(X))" becomes "Foo(X)", and startIndex moves to where New stood.
            if (BracketHelper.IsInsideBrackets(pattern, startIndex, BracketKind.Round))
            {
                int openIndex = BracketHelper.GetOpeningBracketIndex(pattern, startIndex, BracketKind.Round);
                if (openIndex == -1)
                    return;
                int closeIndex = BracketHelper.FindClosingBracket(pattern, openIndex);
                if (closeIndex == -1)
                    return;
                if (BracketHelper.GetContents(pattern, openIndex, closeIndex) == eventFieldName)
                {
                    string delegateType = IdentifierHelper.GetQualifiedWordBefore(pattern, openIndex - 1);
                    if (delegateType.Length > -1)
                    {
                        int delegateTypeIndex = StringHelper.LastIndexOf(pattern, delegateType, openIndex);
                        if (StringHelper.EndsWithAt(pattern, delegateTypeIndex - 1, "New", true, true))
                        {
                            int newIndex = StringHelper.LastIndexOf(pattern, "New", delegateTypeIndex);
                            startIndex = newIndex;
                            pattern = StringHelper.ReplaceRange(pattern, newIndex, 1 + closeIndex - newIndex, eventFieldName);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides whether a method name used without a call needs AddressOf in front, and inserts it.
    /// It returns true only after inserting, with startIndex moved past the inserted "AddressOf ".
    /// Each failing check returns false with the line untouched. scope says whether the name must
    /// be qualified (Global) or bare (Local); other scopes accept both.
    /// </summary>
    public static bool ConvertParameterlessRef(ref string pattern, ref int startIndex, string escapedName, Scope scope,
        bool convertingMethodBlock, string methodBlockName)
    {
        // A following '[', '.' or identifier character means the match is an index, a member
        // access or part of a longer name.
        char charAfterString = StringHelper.NextChar(pattern, startIndex + escapedName.Length);
        if (charAfterString == '[' || charAfterString == '.' || IdentifierHelper.IsIdentifierChar(charAfterString))
        {
            return false;
        }

        // Likewise, a preceding identifier character means the match is the tail of another word.
        if (startIndex > 0)
        {
            char charBefore = StringHelper.PreviousChar(pattern, startIndex - 1);
            if (IdentifierHelper.IsIdentifierChar(charBefore) && charBefore != '=')
            {
                return false;
            }
        }

        // A following '(' marks a call and is rejected, unless it opens a generic argument list
        // (Of ...).
        if (charAfterString == '(')
        {
            int parenthesisIndex = pattern.IndexOf('(', startIndex + escapedName.Length);
            if (StringHelper.StartsWithAt(pattern, parenthesisIndex, "(Of ", false, true))
            {
                int closeParenthesisIndex = BracketHelper.FindClosingBracket(pattern, parenthesisIndex);
                if (closeParenthesisIndex == -1)
                {
                    return false;
                }

                // After (Of ...), another '(' means a call with type arguments and is rejected. So
                // is a ')' that closes a bracket opened right after CType, DirectCast, TryCast or
                // CTypeDynamic.
                if (closeParenthesisIndex + 1 < pattern.Length)
                {
                    char openParenthesis = StringHelper.NextChar(pattern, closeParenthesisIndex + 1);
                    if (openParenthesis == '(')
                    {
                        return false;
                    }

                    if (openParenthesis == ')')
                    {
                        int casterParenthesis = pattern.IndexOf(')', closeParenthesisIndex + 1);
                        int casterIndex = BracketHelper.FindOpeningBracket(pattern, casterParenthesis);
                        string casterString = casterIndex > 0 ? pattern.Substring(0, casterIndex).TrimEnd() : "";
                        if (casterIndex > 0 &&
                            (StringHelper.EndsWithAt(casterString, casterString.Length - 1, "CType", false, true) ||
                             StringHelper.EndsWithAt(casterString, casterString.Length - 1, "DirectCast", false, true) ||
                             StringHelper.EndsWithAt(casterString, casterString.Length - 1, "TryCast", false, true) ||
                             StringHelper.EndsWithAt(casterString, casterString.Length - 1, "CTypeDynamic", false, true)))
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }
        }

        int prefixIndex = startIndex;

        // IsPartOfMemberAccess reports whether the name follows a qualifier and a dot.
        bool convertingGlobal = IdentifierHelper.IsPartOfMemberAccess(pattern, startIndex);
        if (scope == Scope.Global && !convertingGlobal)
        {
            return false;
        }
        else if ((scope == Scope.Local) & convertingGlobal)
        {
            return false;
        }
        if (convertingGlobal)
        {
            // startIndex - 2 steps back over the dot to read the qualifier. The qualifier is
            // accepted if it names the method block's type while converting one, is Me at class
            // level, or splits as Type.Member with a matching Type. prefixIndex then moves back to
            // where the qualifier starts, so AddressOf goes before the whole access. For "Me.Tick"
            // with Tick at 10, prefixIndex is 10 - 2 - 1 = 7.
            var markedPrefix = IdentifierHelper.GetQualifiedWordBefore(pattern, startIndex - 2);
            if (markedPrefix.Length > 0)
            {
                if (convertingMethodBlock &&
                    (markedPrefix == methodBlockName ||
                     TypeNameHelper.NamesMatch(markedPrefix, methodBlockName)))
                {
                    prefixIndex = startIndex - markedPrefix.Length - 1;
                }
                else if (scope == Scope.ClassLevel && markedPrefix == VBKeywords.Me)
                {
                    prefixIndex = startIndex - markedPrefix.Length - 1;
                }
                else if (ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(markedPrefix, out var type,
                        out var member, out var args, false, false))
                {
                    if (type == methodBlockName ||
                        TypeNameHelper.NamesMatch(type, methodBlockName))
                    {
                        prefixIndex = startIndex - markedPrefix.Length - 1;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (pattern[startIndex - 2] == ')' && !convertingMethodBlock)
            {
                var parenthIndex = BracketHelper.FindOpeningBracket(pattern, startIndex - 2);
                if (parenthIndex > -1 && parenthIndex > 0)
                {
                    var preString = pattern.Substring(0, parenthIndex);
                    if (StringHelper.EndsWithAt(preString, preString.Length - 1, "CType", false, true))
                    {
                        prefixIndex = parenthIndex - "CType".Length;
                    }
                    else if (StringHelper.EndsWithAt(preString, preString.Length - 1, "DirectCast", false, true))
                    {
                        prefixIndex = parenthIndex - "DirectCast".Length;
                    }
                    else if (StringHelper.EndsWithAt(preString, preString.Length - 1, "TryCast", false, true))
                    {
                        prefixIndex = parenthIndex - "TryCast".Length;
                    }
                    else if (StringHelper.EndsWithAt(preString, preString.Length - 1, "CTypeDynamic", false, true))
                    {
                        prefixIndex = parenthIndex - "CTypeDynamic".Length;
                    }
                    else
                    {
                        return false;
                    }

                    if (prefixIndex > -1)
                    {
                        // The cast must have exactly two comma-separated arguments.
                        var typeArray = StringHelper.Split(BracketHelper.GetContents(pattern, parenthIndex), ',', false);
                        if (typeArray.Length == 2)
                        {
                            if (typeArray[1].Trim() != methodBlockName &&
                                !TypeNameHelper.NamesMatch(typeArray[1].Trim(), methodBlockName))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // A line that starts with the qualified name is left unchanged.
            if (StringHelper.StartsWithAt(pattern, 0, markedPrefix + "." + escapedName, true, true))
            {
                return false;
            }
        }
        else
        {
            // A line that starts with the bare name is left unchanged as well.
            if (StringHelper.StartsWithAt(pattern, 0, escapedName, true, true))
            {
                return false;
            }

            // A bare name that is a known field or local is rejected unless it is followed
            // directly by ')' or ','. The next check rejects locals in any position, so only
            // fields get through, and only as a last or middle argument.
            if (charAfterString != ')' && charAfterString != ',' &&
                (UserSymbolTracker.Instance.HasFieldNamed(escapedName) || UserSymbolTracker.Instance.IsLocalName(escapedName)))
            {
                return false;
            }

            if (UserSymbolTracker.Instance.IsLocalName(escapedName))
            {
                return false;
            }
        }

        // Insertion needs prefixIndex of at least 2. The text before the name must not end with
        // AddressOf, New or NameOf(, and must not contain (Of, " As", Private, Public, Friend or
        // Protected anywhere as a substring. The name must not be followed by " As". For example,
        // "Run(OnTick)" with OnTick at 4 becomes "Run(AddressOf OnTick)", and startIndex becomes
        // 14.
        if (prefixIndex - 1 > 0)
        {
            var preString = pattern.Substring(0, prefixIndex).TrimEnd();
            if (!StringHelper.EndsWithAt(preString, preString.Length - 1, VBKeywords.AddressOf, false, true) &&
                !StringHelper.EndsWithAt(preString, preString.Length - 1, "New", false, true) &&
                !StringHelper.Contains(preString, "(Of") &&
                !StringHelper.Contains(preString, " As") &&
                !StringHelper.StartsWithAt(pattern, startIndex + escapedName.Length, " As", false, true) &&
                !StringHelper.Contains(preString, "Private") &&
                !StringHelper.Contains(preString, "Public") &&
                !StringHelper.Contains(preString, "Friend") &&
                !StringHelper.Contains(preString, "Protected") &&
                !StringHelper.EndsWithAt(preString, preString.Length - 1, "NameOf(", false, true))
            {
                pattern = pattern.Insert(prefixIndex, VBKeywords.AddressOf + " ");
                startIndex = startIndex + (VBKeywords.AddressOf.Length + 1);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces each C# keyword in the table with its VB word, matched as a word; this, for
    /// instance, becomes Me. Each entry is a separate pass over the line.
    /// </summary>
    public static void ConvertKeywords(ref string pattern)
    {
        foreach (string bKeyWord in _csToVbKeywordsDict.Keys)
        {
            pattern = StringHelper.ReplaceWord(pattern, bKeyWord, _csToVbKeywordsDict[bKeyWord], true, true);
        }
    }

    /// <summary>
    /// Runs the same table backwards, turning each VB word into its C# word. It can't tell words
    /// ConvertKeywords produced from ones already in the line, so every match ReplaceWord finds is
    /// reverted.
    /// </summary>
    public static void ConvertKeywordsBack(ref string pattern)
    {
        foreach (var item in _csToVbKeywordsDict)
        {
            pattern = StringHelper.ReplaceWord(pattern, item.Value, item.Key, true, true);
        }
    }

    // drops the '@' of the verbatim identifiers that are left (@value gives value), outside string literals
    public static void RemoveKeywordEscapes(ref string code)
    {
        int atIndex = -1;
        while ((atIndex = StringHelper.IndexOfOutsideStrings(code, "@", atIndex + 1, true)) > -1)
        {
            // An '@' is dropped only when an identifier start follows it and no identifier
            // character precedes it. An '@' before a quote, or inside a word, stays. The search
            // resumes one past the removed position, which now holds the identifier's first
            // character.
            if (atIndex + 1 < code.Length && IdentifierHelper.IsIdentifierStart(code[atIndex + 1]) && (atIndex == 0 || !IdentifierHelper.IsIdentifierChar(code[atIndex - 1])))
                code = code.Remove(atIndex, 1);
        }
    }

    /// <summary>
    /// Turns a C# raw string literal (three or more quotes) that opens on this line into one VB
    /// string literal on this line. The literal is built with marker texts for the opening, line
    /// joins, closing and inner quotes. A raw string that opens and closes on the same line is
    /// first split into three list entries, so both shapes follow one path. Consumed content lines
    /// and the closing line become "ignore". If no closing delimiter is found, the method returns
    /// before the opening quotes are replaced.
    /// </summary>
    public static void ConvertRawStringLiteral(ref string line, List<string> lines, int lineIndex)
    {
        int quotesIndex = StringHelper.IndexOfCode(line, "\"\"\"", 0, true);
        if (quotesIndex == -1)
            return;

        // dollarCount counts the '$' signs right before the quotes; for an interpolated raw
        // string, it is the number of braces that open a hole. A run of two or more collapses to
        // one '$' and quotesIndex shifts back. In x = $$""" the quotes start at 6, the run at 4
        // and 5 becomes one '$', quotesIndex becomes 5, and dollarCount stays 2.
        int dollarCount = 0;
        if (quotesIndex > 0)
        {
            int dollarIndex = -1;
            // The loop stops before index 0, so a '$' in the first column isn't counted.
            for (int j = quotesIndex - 1; j > 0; j--)
            {
                if (line[j] == '$')
                {
                    dollarCount++;
                    dollarIndex = j;
                }
                else
                {
                    if (dollarCount <= 1)
                        break;
                    line = StringHelper.ReplaceRange(line, dollarIndex, dollarCount, "$");
                    quotesIndex -= dollarCount - 1;
                    break;
                }
            }
        }

        // The delimiter is the full run of quotes at the opening, so four quotes in a row give a
        // four-quote delimiter. When three quotes end the line, a three-quote delimiter is used.
        int quoteCount = 3;
        int contentIndex = quotesIndex + "\"\"\"".Length;
        string delimiter;
        if (contentIndex == line.Length)
        {
            delimiter = "\"\"\"";
        }
        else
        {
            for (int j = contentIndex; j < line.Length; j++)
            {
                if (line[j] != '"')
                    break;
                quoteCount++;
                contentIndex++;
            }
            delimiter = StringHelper.Repeat(quoteCount, "\"");
            // With content on the opening line, the closing delimiter must be on this line too, or
            // the method returns. s = """abc"""; is split into the entries s = """, abc and """;.
            if (contentIndex != line.Length)
            {
                int closingIndex = StringHelper.IndexOf(line, delimiter, contentIndex);
                if (closingIndex > -1)
                {
                    if (closingIndex + delimiter.Length < line.Length)
                    {
                        // closingIndex moves right one place for each extra quote, as long as a
                        // whole delimiter still starts just after it. The last delimiter-length
                        // run of quotes is therefore taken as the closer, and earlier quotes stay
                        // in the content.
                        for (int j = closingIndex + delimiter.Length; j < line.Length; j++)
                        {
                            if (line[j] != '"' || !StringHelper.StartsWith(line.Substring(closingIndex + 1), delimiter))
                                break;
                            closingIndex++;
                        }
                    }
                    string content = line.Substring(contentIndex, closingIndex - contentIndex);
                    string rest = line.Substring(closingIndex + delimiter.Length);
                    lines.Insert(lineIndex + 1, content);
                    lines.Insert(lineIndex + 2, delimiter + rest);
                    line = line.Substring(0, contentIndex);
                }
                else
                {
                    return;
                }
            }
        }

        // The closing line is the first later entry whose trimmed text starts with the delimiter.
        // Its indentation is the amount removed from each content line. Whatever follows the
        // delimiter there, such as a semicolon, is appended after the converted literal.
        int closingLineIndex = -1;
        int indentLength = -1;
        string afterClosing = "";
        for (int j = lineIndex + 1; j < lines.Count; j++)
        {
            string currentLine = lines[j].TrimEnd();
            if (StringHelper.StartsWith(currentLine.TrimStart(), delimiter))
            {
                closingLineIndex = j;
                indentLength = StringHelper.GetIndent(currentLine).Length;
                afterClosing = currentLine.TrimStart().Substring(delimiter.Length);
                break;
            }
        }
        if (closingLineIndex == -1)
            return;

        // Only now is the line changed to the marker form: the opening quotes become a quote
        // followed by TangibleTempVerbatimOpenTag.
        line = StringHelper.ReplaceRange(line, quotesIndex, quoteCount, "\"TangibleTempVerbatimOpenTag");
        for (int j = lineIndex + 1; j < closingLineIndex; j++)
        {
            string currentLine = lines[j].TrimEnd();
            lines[j] = "ignore";
            // In an interpolated raw string, a hole opens with exactly dollarCount braces not
            // followed by another '{', so a further brace in front is literal text. Holes are
            // swapped for temporary words, all remaining braces are doubled, and the words then
            // become single braces. With $$, { {{x}} } becomes {{ {x} }}.
            if (dollarCount > 0)
            {
                string openDelimiter = StringHelper.Repeat(dollarCount, "{");
                string closeDelimiter = StringHelper.Repeat(dollarCount, "}");
                bool joinedWithNextLine = false;
                int braceIndex = -1;
                while ((braceIndex = currentLine.IndexOf('{', braceIndex + 1)) > -1)
                {
                    if (StringHelper.StartsWithAt(currentLine, braceIndex, openDelimiter, false, true) &&
                        (braceIndex + openDelimiter.Length >= currentLine.Length || currentLine[braceIndex + openDelimiter.Length] != '{'))
                    {
                        int closeIndex = StringHelper.IndexOf(currentLine, closeDelimiter, braceIndex + 1);
                        if (closeIndex > -1)
                        {
                            currentLine = StringHelper.ReplaceRange(currentLine, closeIndex, closeDelimiter.Length, "tempdelimclose");
                            currentLine = StringHelper.ReplaceRange(currentLine, braceIndex, openDelimiter.Length, "tempdelimopen");
                        }
                        else if (j + 1 < closingLineIndex)
                        {
                            // A hole that opens here but closes on a later content line is carried
                            // forward. This line's text is prepended to the next content line,
                            // which the next pass handles, and this line adds nothing itself.
                            lines[j + 1] = currentLine + lines[j + 1].TrimStart();
                            joinedWithNextLine = true;
                        }
                    }
                }
                if (joinedWithNextLine)
                    continue;
                // Doubling happens only after holes are hidden, so hole braces end up single while
                // literal braces take the doubled form of VB interpolated strings.
                currentLine = currentLine.Replace("{", "{{");
                currentLine = currentLine.Replace("}", "}}");
                currentLine = currentLine.Replace("tempdelimopen", "{");
                currentLine = currentLine.Replace("tempdelimclose", "}");
            }

            // Lines indented at least as far as the closing delimiter lose exactly that
            // indentation. Less-indented non-empty lines lose all of theirs.
            if (StringHelper.GetIndent(currentLine).Length >= indentLength)
                currentLine = currentLine.Substring(indentLength);
            else if (currentLine.Length > 0)
                currentLine = currentLine.TrimStart();

            // Inner quotes become TangibleTempVerbatimDoubleQuote. Each backslash is then doubled,
            // and the search resumes two places on, so the inserted copy isn't doubled again.
            currentLine = currentLine.Replace("\"", "TangibleTempVerbatimDoubleQuote");
            int backslashIndex = -2;
            while (backslashIndex + 2 < currentLine.Length && (backslashIndex = StringHelper.IndexOf(currentLine, "\\", backslashIndex + 2)) > -1)
                currentLine = StringHelper.ReplaceCharAt(currentLine, backslashIndex, "\\\\");

            // Content lines are joined with TangibleTempVerbatimStringLiteralLineJoin between
            // them, and the first one follows the open tag directly. Content lines a and b give
            // the open tag, a, the join marker, b and then the close tag, with no spaces.
            if (!StringHelper.EndsWithAt(line, line.Length - 1, "TangibleTempVerbatimOpenTag", false, true))
                line = line + "TangibleTempVerbatimStringLiteralLineJoin";
            line = line + currentLine;
        }
        line = line + "TangibleTempVerbatimCloseTag\"";
        line = line + afterClosing;
        // Two adjacent quote markers standing alone between + signs collapse to a single +.
        line = StringHelper.Replace(line, "+ TangibleTempVerbatimDoubleQuoteTangibleTempVerbatimDoubleQuote +", "+", true, true);
        lines[closingLineIndex] = "ignore";
    }

    /// <summary>
    /// Guesses from the text alone whether a line ending in ')' calls a method treated as returning
    /// nothing. It reads the name before the bracket that matches the final ')'. A Set or set
    /// prefix, argument text containing both "sender" and "args", or a name from the fixed list
    /// gives true. "list.Add(x)" gives true. "GetValue(x)" gives false, and so does a final bracket
    /// with no name before it.
    /// </summary>
    public static bool IsVoidMethodCall(string line)
    {
        if (StringHelper.EndsWith(line, ')'))
        {
            int openIndex = BracketHelper.FindOpeningBracket(line, line.Length - 1);
            if (openIndex > -1)
            {
                string methodName = IdentifierHelper.GetWordBefore(line, openIndex - 1);
                if (methodName.Length == 0)
                    return false;
                if (StringHelper.StartsWith(methodName, "Set") || StringHelper.StartsWith(methodName, "set"))
                    return true;
                string arguments = BracketHelper.GetContents(line, openIndex);
                if (arguments.Contains("sender") && arguments.Contains("args"))
                    return true;
                switch (methodName)
                {
                    case "Add":
                    case "Log":
                    case "AddRange":
                    case "RemoveAt":
                    case "Clear":
                    case "Reset":
                    case "Write":
                    case "CopyTo":
                    case "Insert":
                    case "InsertRange":
                    case "Sort":
                    case "WriteLine":
                        return true;
                }
            }
        }
        return false;
    }

    #region StringsAndChars

    /// <summary>
    /// Converts C# char literals and string escapes on one line into VB text. The two double-quote
    /// char literals are handled first, then escapes inside string literals, then the remaining
    /// single-quoted chars.
    /// </summary>
    public static void HandleCharacters(ref string str)
    {
        //need to handle these two edge cases before converting the normal ones (which will be further edge cases)
        str = StringHelper.Replace(str, "'\\\"'", "\"\"\"\"c", true, true);
        // Both spellings of the C# char for a double quote become the VB char literal """"c before
        // the general passes see them.
        str = StringHelper.Replace(str, "'\"'", "\"\"\"\"c", true, true);

        HandleStringEscapeChars(ref str);
        
        HandleSingleQuotes(ref str);

    }

    /// <summary>
    /// Rewrites C# char literals outside strings into VB char literals or constant forms. The scan
    /// stops at a quote after the comment token, at a quote in the last column, or on cancellation.
    /// After most rewrites the index moves past the new text.
    /// </summary>
    private static void HandleSingleQuotes(ref string str)
    {
        int singleQuoteIndex = -1;
        while ((singleQuoteIndex = StringHelper.IndexOfOutsideStrings(str, "'", singleQuoteIndex + 1, true)) > -1)
        {
            if (App.IsCancelled)
                return;
            int commentMarkIndex = StringHelper.IndexOfCode(str, CodeComments.SourceLineCommentToken, 0, true);
            if (commentMarkIndex > -1 && singleQuoteIndex > commentMarkIndex)
                return; // comment
            else if (singleQuoteIndex == str.Length - 1)
                return;
            // For an escaped char whose fourth character is the closing quote, the escape letter
            // decides the form. '\\' becomes "\"c, and '\n' becomes ChrW(10) or ControlChars.Lf,
            // depending on Options.ConversionOptions.UseChrWForChars.
            if (str[singleQuoteIndex + 1] == '\\')
            {
                if (str.Length > singleQuoteIndex + 3 && str[singleQuoteIndex + 3] == '\'')
                {
                    char currentChar = str[singleQuoteIndex + 2];
                    if (currentChar == '\\')
                    {
                        str = StringHelper.ReplaceRange(
                            str, singleQuoteIndex, 4, "\"\\\"c");
                        singleQuoteIndex = singleQuoteIndex + 4;
                    }
                    else if (currentChar == '\'')
                    {
                        str = StringHelper.ReplaceRange(
                                str, singleQuoteIndex, 4, "\"'\"c");
                        singleQuoteIndex = singleQuoteIndex + 4;
                    }
                    else if (currentChar == '"')
                    {
                        str = StringHelper.ReplaceRange(
                            str, singleQuoteIndex, 4, "\"\"\"\"c");
                        singleQuoteIndex = singleQuoteIndex + 5;
                    }
                    else
                    {
                        // An escape letter that GetEscapedChar doesn't know yields an empty
                        // string, and the literal is left as written.
                        string charConversion = GetEscapedChar(currentChar, isString: false);
                        if (charConversion.Length > 0)
                        {
                            str = StringHelper.ReplaceRange(
                                str, singleQuoteIndex, 4, charConversion);
                            singleQuoteIndex = singleQuoteIndex + charConversion.Length;
                        }
                    }
                }
                else if (str.Length > singleQuoteIndex + 4 && (str[singleQuoteIndex + 2] == 'u' || str[singleQuoteIndex + 2] == 'x' || str[singleQuoteIndex + 2] == 'U'))
                {
                    bool conversionMade = false;
                    string hexValue = GetHexValue(str, singleQuoteIndex + 3);
                    if (hexValue.Length == 4)
                    {
                        string charConversion = GetEscapedChar(GetSingleCharForStringEscape(str.Substring(singleQuoteIndex + 3, 4)),
                            isString: false);
                        if (charConversion.Length > 0)
                        {
                            str = StringHelper.ReplaceRange(
                                str, singleQuoteIndex, 8, charConversion);
                            conversionMade = true;
                        }
                    }

                    if (!conversionMade)
                    {
                        str = StringHelper.ReplaceRange(
                            str, singleQuoteIndex, 4 + hexValue.Length,
                            "ChrW(&H" + hexValue + ")");
                    }
                }
            }
            else if (str.Length > singleQuoteIndex + 2 && str[singleQuoteIndex + 2] == '\'')
            {
                // '"' becomes """"c. Any other single char is wrapped in double quotes and
                // followed by c, so 'a' becomes "a"c.
                if (str[singleQuoteIndex + 1] == '"')
                {
                    str = StringHelper.ReplaceRange(
                        str, singleQuoteIndex, 3, "\"\"\"\"c");
                    singleQuoteIndex = singleQuoteIndex + 5;
                }
                else
                {
                    str = StringHelper.ReplaceRange(
                        str, singleQuoteIndex, 1, "\"");
                    str = StringHelper.ReplaceRange(
                        str, singleQuoteIndex + 2, 1, "\"c");
                    singleQuoteIndex = singleQuoteIndex + 4;
                }
            }
        }
    }

    private static void HandleStringEscapeChars(ref string str)
    {
        int backSlashIndex = -1;
        // The loop continues only while the next backslash is found past index 0.
        while (backSlashIndex + 1 < str.Length && (backSlashIndex = StringHelper.IndexOf(str, @"\", backSlashIndex + 1)) > 0)
        {
            if (App.IsCancelled)
                return;
            if (str.Length < backSlashIndex + 2)
                return;//backslash is last char

            if (StringHelper.IsInsideStringLiteral(str, backSlashIndex))
            {
                // \r\n together becomes one vbCrLf, so "a\r\nb" becomes "a" + vbCrLf + "b".
                if (str.Length > backSlashIndex + 3 && str.Substring(backSlashIndex, 4) == @"\r\n")
                    ConvertEscapeCharOutsideOfString(ref str, ref backSlashIndex, 4, "vbCrLf");
                else if (str[backSlashIndex + 1] == 'u' || str[backSlashIndex + 1] == 'x' ||
                         str[backSlashIndex + 1] == 'U')
                {
                    if (str.Length > backSlashIndex + 2)
                    {
                        bool conversionMade = false;
                        string hexValue = GetHexValue(str, backSlashIndex + 2);
                        if (hexValue.Length == 4)
                        {
                            char singleChar = GetSingleCharForStringEscape(str.Substring(backSlashIndex + 2, 4));
                            if (singleChar != 0)
                            {
                                str = StringHelper.ReplaceRange(
                                    str, backSlashIndex + 1, 5,
                                    singleChar.ToString());
                                backSlashIndex--;
                                conversionMade = true;
                            }
                        }

                        // Other values leave the literal as ChrW(&H...).ToString(), replacing the
                        // backslash, the letter and the digits.
                        if (!conversionMade)
                        {
                            ConvertEscapeCharOutsideOfString(ref str, ref backSlashIndex, 2 + hexValue.Length,
                                "ChrW(&H" + hexValue + ").ToString()");
                        }
                    }
                }
                else
                {
                    char currentChar = str[backSlashIndex + 1];
                    if (currentChar == '\\')
                    {
                        // \\ and \" become the placeholder constants and \' a plain apostrophe,
                        // all staying inside the literal.
                        str = StringHelper.ReplaceRange(
                            str, backSlashIndex, 2, TangibleTempBackslash);
                    }
                    else if (currentChar == '\'')
                    {
                        str = StringHelper.ReplaceRange(
                            str, backSlashIndex, 2, "'");
                    }
                    else if (currentChar == '"')
                    {
                        str = StringHelper.ReplaceRange(
                            str, backSlashIndex, 2, TangibleTempDoubleQuote);
                    }
                    else
                    {
                        // Letter escapes such as \n or \t leave the literal as Constants names.
                        // Unknown letters are left as written.
                        string charConversion = GetEscapedChar(currentChar, isString: true);
                        if (charConversion.Length > 0)
                            ConvertEscapeCharOutsideOfString(ref str, ref backSlashIndex, 2, charConversion);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces charsToSkip characters at backSlashIndex with convertConstant and reconnects the
    /// surrounding string. An opening quote directly before the escape, unless doubled as "", is
    /// removed; otherwise the literal is closed with " +. A quote directly after the escape is
    /// removed; otherwise + " reopens the literal. "\nb" gives Microsoft.VisualBasic.Constants.vbLf
    /// + "b".
    /// </summary>
    private static void ConvertEscapeCharOutsideOfString(ref string str, ref int backSlashIndex, int charsToSkip, string convertConstant)
    {
        string beginning = "";
        if (backSlashIndex > 0)
        {
            if (str[backSlashIndex - 1] == '"' &&
                (backSlashIndex < 2 || str[backSlashIndex - 2] != '"'))
            {
                str =
                str.Remove(backSlashIndex - 1, 1);
                backSlashIndex = backSlashIndex - 1;
            }
            else
            {
                beginning = "\" + ";
            }
        }
        string end = "";
        if ((str.Length > backSlashIndex + charsToSkip))
        {
            if (str[backSlashIndex + charsToSkip] == '"')
                str = str.Remove(backSlashIndex + charsToSkip, 1);
            else
            {
                end = " + \"";
            }
        }
        str = StringHelper.ReplaceRange(
                str, backSlashIndex, charsToSkip,
                beginning + convertConstant + end);
    }

    /// <summary>
    /// Reads the hex digits of an escape starting at hexIndex. The character just before it sets
    /// the limit: four digits for u and x, eight for U. Reading stops early at the first non-hex
    /// character or at the end of the string, so \x41' gives 41.
    /// </summary>
    private static string GetHexValue(string str, int hexIndex)
    {
        char backSlashEquivalent = str[hexIndex - 1];
        for (int i = hexIndex; i < str.Length; i++)
        {
            if (backSlashEquivalent == 'u' || backSlashEquivalent == 'x')
            {
                if (i == hexIndex + 4)
                {
                    return str.Substring(hexIndex, 4);
                }
            }

            if (backSlashEquivalent == 'U')
            {
                if (i == hexIndex + 8)
                {
                    return str.Substring(hexIndex, 8);
                }
            }
            if (!Uri.IsHexDigit(str[i]))
            {
                return str.Substring(hexIndex, i - hexIndex);
            }
        }
        return str.Substring(hexIndex);
    }

    /// <summary>
    /// Wraps a Char variable in AscW(...) where it is used as a number, since VB has no arithmetic
    /// operators for Char. charIndex and charEndIndex mark charName in str, and both move when
    /// AscW( is inserted. The operator right before the name is checked first, then the one right
    /// after it.
    /// </summary>
    public static void ConvertCharArithmetic(ref string str, string charName, ref int charIndex
        , ref int charEndIndex)
    {
        string lineNoSpace = StringHelper.RemoveWhitespace(str);
        // A whole-line increment or decrement by 1 becomes a round trip through AscW and ChrW,
        // keeping the indentation: c += 1 becomes c = ChrW(AscW(c) + 1).
        if (lineNoSpace == StringHelper.RemoveWhitespace(charName) + "+=1")
        {
            str = StringHelper.GetIndent(str) + charName + " = ChrW(AscW(" + charName + ") + 1)";
            return;
        }
        if (lineNoSpace == StringHelper.RemoveWhitespace(charName) + "-=1")
        {
            str = StringHelper.GetIndent(str) + charName + " = ChrW(AscW(" + charName + ") - 1)";
            return;
        }

        bool needsAscW = false;
        // Nothing is wrapped when the name starts the line.
        if (charIndex > 0)
        {
            bool isComparison = false;
            // The upper bound of a For loop, the name right after To, always needs a number.
            if (StringHelper.StartsWithAt(str, 0, "For ", true, true) &&
                StringHelper.EndsWithAt(str, charIndex - 1, " To", true, true))
            {
                needsAscW = true;
            }
            else
            {
                char precedingChar = StringHelper.PreviousChar(str, charIndex - 1);
                switch (precedingChar)
                {
                    case '=':
                    {
                        // For an '=' just before the name, the character before it names the
                        // operator. == and != need AscW only with a numeric left side. += needs it
                        // unless the target is a String, and -= always does, unless a '.' follows
                        // the name. &= and |= need it when they are not part of && or ||. <= and
                        // >= only mark a comparison.
                        int operatorIndex = str.LastIndexOf(precedingChar, charIndex);
                        if (operatorIndex <= 0)
                            break;
                        char operatorStart = str[operatorIndex - 1];
                        if (operatorStart == '=' || operatorStart == '!')
                        {
                            isComparison = true;
                            string left = ExpressionHelper.GetPrecedingExpression(str, operatorIndex - 1, ExpressionOptions.None);
                            needsAscW = IsNumericOperand(left);
                            break;
                        }
                        switch (operatorStart)
                        {
                            case '+':
                                if (!(charEndIndex < str.Length && StringHelper.StartsWithAt(str, charEndIndex, '.', true)))
                                {
                                    int plusIndex = str.LastIndexOf('+', charIndex);
                                    string assignee = str.Substring(0, plusIndex).Trim();
                                    needsAscW = assignee.Length > 0 && TypeNameHelper.GetDataType(assignee) != DataType.String;
                                }
                                break;
                            case '-':
                                if (!(charEndIndex < str.Length && StringHelper.StartsWithAt(str, charEndIndex, '.', true)))
                                    needsAscW = true;
                                break;
                            case '&':
                            case '|':
                            {
                                int bitwiseIndex = str.LastIndexOf(operatorStart, charIndex);
                                needsAscW = bitwiseIndex > 0 && str[bitwiseIndex - 1] != operatorStart;
                                break;
                            }
                            case '<':
                            case '>':
                                isComparison = true;
                                break;
                        }
                        break;
                    }
                    // A '+' before the name is concatenation when the left side is a String and
                    // addition needing AscW otherwise. A following '.' means a member of the char
                    // is used, so it is left alone.
                    case '+':
                    {
                        if (charEndIndex < str.Length && StringHelper.StartsWithAt(str, charEndIndex, '.', true))
                            break;
                        int operatorIndex = str.LastIndexOf(precedingChar, charIndex);
                        string left = ExpressionHelper.GetPrecedingExpression(str, operatorIndex, ExpressionOptions.None).Trim();
                        needsAscW = left.Length > 0 && TypeNameHelper.GetDataType(left) != DataType.String;
                        break;
                    }
                    case '-':
                        if (!(charEndIndex < str.Length && StringHelper.StartsWithAt(str, charEndIndex, '.', true)))
                            needsAscW = true;
                        break;
                    // A single & or | (not && or ||) needs AscW unless a comparison follows the
                    // name.
                    case '&':
                    case '|':
                    {
                        int operatorIndex = str.LastIndexOf(precedingChar, charIndex);
                        char nextChar = StringHelper.NextChar(str, charEndIndex);
                        int nextIndex = str.IndexOf(nextChar, charEndIndex);
                        bool followedByComparison = false;
                        if (nextIndex + 1 < str.Length)
                        {
                            if (nextChar == '<' || nextChar == '>')
                                followedByComparison = true;
                            else if (nextChar == '=' || nextChar == '!')
                                followedByComparison = StringHelper.NextChar(str, nextIndex + 1) == '=';
                        }
                        needsAscW = !followedByComparison && operatorIndex > 0 && str[operatorIndex - 1] != precedingChar;
                        break;
                    }
                    case '^':
                        needsAscW = true;
                        break;
                    // << and >> are shifts and need AscW. A single < or > needs it only with a
                    // numeric left side; otherwise it is recorded as a comparison.
                    case '<':
                    case '>':
                    {
                        int operatorIndex = str.LastIndexOf(precedingChar, charIndex);
                        if (operatorIndex > 0 && str[operatorIndex - 1] == precedingChar)
                        {
                            needsAscW = true;
                        }
                        else
                        {
                            string left = ExpressionHelper.GetPrecedingExpression(str, operatorIndex, ExpressionOptions.None);
                            if (IsNumericOperand(left))
                                needsAscW = true;
                            else
                                isComparison = true;
                        }
                        break;
                    }
                }
            }

            // If the operator before the name didn't decide, the operator after it is checked the
            // same way.
            if (!needsAscW && charEndIndex < str.Length)
            {
                if (StringHelper.StartsWithAt(str, 0, "For ", true, true) &&
                    StringHelper.StartsWithAt(str, charEndIndex, "To ", true, true))
                {
                    needsAscW = true;
                }
                else
                {
                    char followingChar = StringHelper.NextChar(str, charEndIndex);
                    switch (followingChar)
                    {
                        case '!':
                        case '=':
                        {
                            int operatorIndex = str.IndexOf(followingChar, charIndex);
                            if (operatorIndex >= str.Length - 1 || str[operatorIndex + 1] != '=')
                                break;
                            char afterOperator = StringHelper.NextChar(str, operatorIndex + 2);
                            // A right side starting with a digit or '&', as in &H10, is taken as
                            // numeric.
                            if (afterOperator == '&' || char.IsDigit(afterOperator))
                            {
                                needsAscW = true;
                                break;
                            }
                            string right = ExpressionHelper.GetFollowingExpression(str, operatorIndex + 1, ExpressionOptions.None);
                            needsAscW = right.Length > 0 && IsNumericOperand(right);
                            break;
                        }
                        case '+':
                        {
                            int operatorIndex = str.IndexOf(followingChar, charIndex);
                            string right = ExpressionHelper.GetFollowingExpression(str, operatorIndex, ExpressionOptions.None).Trim();
                            needsAscW = right.Length > 0 && TypeNameHelper.GetDataType(right) != DataType.String;
                            break;
                        }
                        case '-':
                            needsAscW = true;
                            break;
                        case '&':
                        case '|':
                        {
                            int operatorIndex = str.IndexOf(followingChar, charIndex);
                            // A single & or | after the name needs AscW unless the name was found
                            // to be compared.
                            needsAscW = !isComparison && operatorIndex < str.Length - 1 && str[operatorIndex + 1] != followingChar;
                            break;
                        }
                        case '^':
                            needsAscW = true;
                            break;
                        case '<':
                        case '>':
                        {
                            int operatorIndex = str.IndexOf(followingChar, charIndex);
                            if (operatorIndex < str.Length - 1 && str[operatorIndex + 1] == followingChar)
                            {
                                needsAscW = true;
                                break;
                            }
                            char afterOperator = StringHelper.NextChar(str, operatorIndex + 1);
                            if (afterOperator == '&' || char.IsDigit(afterOperator))
                            {
                                needsAscW = true;
                                break;
                            }
                            // For <, >, <= and >=, the right side is read from the operator's last
                            // character.
                            int operatorLength = afterOperator == '=' ? 2 : 1;
                            string right = ExpressionHelper.GetFollowingExpression(str, operatorIndex + (operatorLength - 1), ExpressionOptions.None);
                            needsAscW = right.Length > 0 && IsNumericOperand(right);
                            break;
                        }
                    }
                }
            }

            // The closing bracket goes in first at charEndIndex, so inserting AscW( afterwards
            // doesn't move that position. x=c-1 becomes x=AscW(c)-1, with charIndex going from 2
            // to 7 and charEndIndex to 8.
            if (needsAscW)
            {
                if (charEndIndex == str.Length)
                    str = str + ")";
                else
                    str = str.Insert(charEndIndex, ")");
                str = str.Insert(charIndex, "AscW(");
                charIndex = charIndex + "AscW(".Length;
                charEndIndex = charIndex + charName.Length;
            }
        }
    }

    /// <summary>
    /// An operand counts as numeric if its data type is numeric, or if it splits into Type.Member
    /// with a member known to be numeric.
    /// </summary>
    private static bool IsNumericOperand(string expression)
    {
        if (TypeNameHelper.IsNumericType(TypeNameHelper.GetDataType(expression)))
            return true;
        return ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(expression, out var type, out var member, out var args, false, false) &&
               ExpressionHelper.IsNumericMember(type, member);
    }

    /// <summary>
    /// Converts one C# comparison operator next to name, either into vbOperator or, when vbOperator
    /// is empty, into a call of methodName, adding Not for != where needed. The name may be the
    /// left operand, with the operator right after endIndex, or the right operand, with the
    /// operator right before startIndex; both shapes are tried in turn. Spaces are added around the
    /// operator, and startIndex and endIndex shift with each insertion before the name.
    /// </summary>
    public static void ConvertComparisonOperator(ref string line, string name, string comparisonOperator, string vbOperator,
        string methodName, string typeName, ref int startIndex, ref int endIndex)
    {
        int operatorLength = comparisonOperator.Length;
        string originalLine = line;
        bool converted = false;
        int originalStartIndex = startIndex;
        int originalEndIndex = endIndex;
        // Every early return before converted is set falls through to the finally. The finally
        // restores the line and both indices, so spacing added while checking is thrown away.
        try
        {
            if (endIndex < line.Length && StringHelper.StartsWithAt(line, endIndex, comparisonOperator, true, true))
            {
                int operatorIndex = StringHelper.IndexOf(line, comparisonOperator, endIndex);
                // Spaces are added around the operator here. Both insertions are at or after
                // endIndex, so the name's indices stay as they are.
                if (line[operatorIndex - 1] != ' ')
                {
                    line = line.Insert(operatorIndex, " ");
                    operatorIndex++;
                }
                if (operatorIndex < line.Length - operatorLength && line[operatorIndex + operatorLength] != ' ')
                    line = line.Insert(operatorIndex + operatorLength, " ");

                string right = ExpressionHelper.GetFollowingExpression(line, operatorIndex + operatorLength - 1, ExpressionOptions.None).Trim();
                if (right.Length == 0)
                    return;
                // No conversion happens if the right side is a bare known type name, the name is
                // the operand of another operator (a character from operatorsToHandle before it),
                // or the right side is a non-array value type.
                if (ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(right, out var rightType, out var rightMember, out var rightArgs, false, false) &&
                    rightMember.Length == 0 && rightArgs.Length == 0 && TypeNameConversion.IsKnownType(rightType, 0))
                    return;
                if (startIndex > 0)
                {
                    char charBefore = StringHelper.PreviousChar(line, startIndex - 1);
                    if (operatorsToHandle.Contains(charBefore))
                        return;
                }
                if (TypeNameHelper.TryGetExpressionType(right, out var rightExpressionType, out var rightTypeArguments, out var rightArraySuffix, false, false) &&
                    rightArraySuffix.Length == 0 && TypeHelper.IsValueType(rightExpressionType))
                    return;

                converted = true;
                if (vbOperator.Length > 0)
                {
                    line = StringHelper.ReplaceRange(line, operatorIndex, operatorLength, vbOperator);
                }
                else if (methodName.Length > 0)
                {
                    // With a method, "a == b" becomes "a.Equals(b)". A ')' is appended after the
                    // right side, and the four characters space, operator, space are replaced by
                    // .Method(. This relies on a two-character operator and the spaces made above.
                    int rightIndex = StringHelper.IndexOf(line, right, operatorIndex);
                    line = StringHelper.ReplaceRange(line, rightIndex, right.Length, right + ")");
                    line = StringHelper.ReplaceRange(line, operatorIndex - 1, 4, "." + methodName + "(");
                }
                // For != without IsNot, the result is negated, so "a.Equals(b)" becomes "Not
                // a.Equals(b)". Both indices move by the length of Not plus one.
                if (comparisonOperator == "!=" && vbOperator != VBKeywords.IsNot)
                {
                    string negatedName = VBKeywords.Not + " " + name;
                    int shift = VBKeywords.Not.Length + 1;
                    line = StringHelper.ReplaceRange(line, startIndex, name.Length, negatedName);
                    startIndex = startIndex + shift;
                    endIndex = endIndex + shift;
                }
            }

            // Second shape: the operator ends just before the name.
            if (StringHelper.EndsWithAt(line, startIndex - 1, comparisonOperator, true, true))
            {
                int operatorIndex = StringHelper.LastIndexOf(line, comparisonOperator, startIndex);
                // A name followed by '.' or '[' is only the start of a longer operand, so it isn't
                // compared here.
                if (endIndex < line.Length)
                {
                    char charAfter = StringHelper.NextChar(line, endIndex);
                    if (charAfter == '.' || charAfter == '[')
                        return;
                }
                if (operatorIndex > 0 && line[operatorIndex - 1] != ' ')
                {
                    line = line.Insert(operatorIndex, " ");
                    operatorIndex++;
                    startIndex = startIndex + 1;
                    endIndex = endIndex + 1;
                }

                // No conversion happens if the left side is a bare known type or a call on a known
                // type. It is also skipped for a name other than Nothing when methodName isn't
                // Equals, the left side is dotted, and typeName defines its own equality operator.
                string left = ExpressionHelper.GetPrecedingExpression(line, operatorIndex - 1, ExpressionOptions.None).Trim();
                if (ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(left, out var leftType, out var leftMember, out var leftArgs, false, false) &&
                    leftMember.Length == 0 && leftArgs.Length == 0 && TypeNameConversion.IsKnownType(leftType, 0))
                    return;
                if (StringHelper.Contains(left, '(') &&
                    TypeNameConversion.IsKnownType(IdentifierHelper.GetQualifiedWordBefore(left, left.IndexOf('(') - 1), 0))
                    return;
                if (name != VBKeywords.Nothing && left.Length > 0 && left.IndexOf('.') > -1 && methodName != "Equals" &&
                    (TypeNameConversion.HasEqualityOperator(typeName) || UserSymbolTracker.Instance.HasEqualityOperator(typeName)))
                    return;

                if (line[operatorIndex + operatorLength] != ' ')
                {
                    line = line.Insert(operatorIndex + operatorLength, " ");
                    startIndex = startIndex + 1;
                    endIndex = endIndex + 1;
                }

                converted = true;
                if (vbOperator.Length > 0)
                {
                    line = StringHelper.ReplaceRange(line, operatorIndex, operatorLength, vbOperator);
                    int shift;
                    if (vbOperator.Length > operatorLength)
                        shift = vbOperator.Length - operatorLength;
                    else
                        shift = operatorLength - vbOperator.Length;
                    startIndex = startIndex + shift;
                    endIndex = endIndex + shift;
                }
                else if (methodName.Length > 0)
                {
                    int nameIndex = StringHelper.IndexOf(line, name, operatorIndex);
                    line = StringHelper.ReplaceRange(line, nameIndex, name.Length, name + ")");
                    startIndex = startIndex + 1;
                    endIndex = endIndex + 1;
                    line = StringHelper.ReplaceRange(line, operatorIndex - 1, 4, "." + methodName + "(");
                    // Replacing the four characters around the operator with .Method( changes the
                    // length before the name by methodName.Length - 2.
                    int shift = methodName.Length - 2;
                    startIndex = startIndex + shift;
                    endIndex = endIndex + shift;
                }

                if (comparisonOperator == "!=")
                {
                    if (name != VBKeywords.Nothing)
                    {
                        // For a name other than Nothing with a non-array value type on the left,
                        // no Not is added. converted is already true, so the finally keeps the
                        // operator replacement.
                        if (TypeNameHelper.TryGetExpressionType(left, out var leftExpressionType, out var leftTypeArguments, out var leftArraySuffix, false, false) &&
                            leftArraySuffix.Length == 0 && TypeHelper.IsValueType(leftExpressionType))
                            return;
                    }
                    // Otherwise, without IsNot, the left operand, found as a whole word before the
                    // operator, gets Not in front.
                    if (vbOperator != VBKeywords.IsNot)
                    {
                        int leftIndex = StringHelper.LastIndexOfWholeWord(line, left, operatorIndex, true);
                        line = StringHelper.ReplaceRange(line, leftIndex, left.Length, VBKeywords.Not + " " + left);
                        int shift = VBKeywords.Not.Length + 1;
                        startIndex = startIndex + shift;
                        endIndex = endIndex + shift;
                    }
                }
            }
        }
        finally
        {
            if (!converted)
            {
                line = originalLine;
                startIndex = originalStartIndex;
                endIndex = originalEndIndex;
            }
        }
    }

    /// <summary>
    /// Turns == into VBKeywords.Is and != into VBKeywords.IsNot around name, returning at once when
    /// neither operator is on the line. Both passes run, and each starts from the indices the one
    /// before left.
    /// </summary>
    public static void ConvertEqualityOperators(ref string line, string name, string typeName, ref int startIndex, ref int endIndex)
    {
        if (StringHelper.IndexOf(line, "==") == -1 && StringHelper.IndexOf(line, "!=") == -1)
            return;
        ConvertComparisonOperator(ref line, name, "==", VBKeywords.Is, "", typeName, ref startIndex, ref endIndex);
        ConvertComparisonOperator(ref line, name, "!=", VBKeywords.IsNot, "", typeName, ref startIndex, ref endIndex);
    }

    /// <summary>
    /// Changes C# hex literals outside strings from 0x... to &amp;H... and drops zeros after the
    /// prefix that are followed by another letter or digit. 0x00FF becomes &amp;HFF, while 0x0
    /// followed by ')' stays &amp;H0. A zero right before an I, L, S or U suffix letter is kept.
    /// </summary>
    public static void ConvertHexLiterals(ref string str)
    {
        int hexIndex = -1;
        while ((hexIndex = StringHelper.IndexOfOutsideStrings(str, "0X", hexIndex + 1, false)) > -1)
        {
            if (App.IsCancelled)
                return;
            // A match at index 0 is skipped, and the search goes on from the next position. A
            // match in the last two characters ends the scan.
            if (hexIndex == 0)
                continue;
            if (hexIndex + 1 == str.Length - 1)
                return;
            // Only a literal standing on its own is changed. A letter, digit or underscore before
            // it means it is inside a word.
            if (hexIndex <= 0 || !IdentifierHelper.IsLetter(str[hexIndex - 1]) && !char.IsDigit(str[hexIndex - 1]) && str[hexIndex - 1] != '_')
            {
                str = StringHelper.ReplaceRange(str, hexIndex, 2, "&H");
                for (int i = hexIndex + 2; i < str.Length; i++)
                {
                    if (str[i] != '0')
                        break;
                    if (i + 1 < str.Length &&
                        (IdentifierHelper.IsLetter(str[i + 1]) || char.IsDigit(str[i + 1])))
                    {
                        switch (char.ToUpper(str[i + 1]))
                        {
                            case 'I':
                            case 'L':
                            case 'S':
                            case 'U':
                                continue;
                        }
                        str = str.Remove(i, 1);
                        i--;
                    }
                }
                // If the character before the new &H is '&', a space is put between them.
                if (hexIndex > 0 && str[hexIndex - 1] == '&')
                    str = str.Insert(hexIndex, " ");
            }
        }
    }

    /// <summary>
    /// Binary literals follow the same approach, so 0b1010 becomes &amp;B1010. The same guards
    /// apply against a match at index 0, at the end, or inside a word, and zeros after the prefix
    /// are kept.
    /// </summary>
    public static void ConvertBinaryLiterals(ref string str)
    {
        int binaryIndex = -1;
        while ((binaryIndex = StringHelper.IndexOfOutsideStrings(str, "0b", binaryIndex + 1, false)) > -1)
        {
            if (App.IsCancelled)
                return;
            if (binaryIndex == 0)
                continue;
            if (binaryIndex + 1 == str.Length - 1)
                return;
            if (binaryIndex <= 0 || !IdentifierHelper.IsLetter(str[binaryIndex - 1]) && !char.IsDigit(str[binaryIndex - 1]) && str[binaryIndex - 1] != '_')
            {
                str = StringHelper.ReplaceRange(str, binaryIndex, 2, "&B");
                if (binaryIndex > 0 && str[binaryIndex - 1] == '&')
                    str = str.Insert(binaryIndex, " ");
            }
        }
    }

    /// <summary>
    /// Qualifies a bare member name. The name must have no prefix, must be known as a local name or
    /// an instance method, and must not be followed by " As ". The qualifier is the class name
    /// inside a shared member or module, and Me otherwise; startIndex moves past it and true is
    /// returned. "    Foo()" with Foo at 4 becomes "    Me.Foo()", and startIndex becomes 7.
    /// </summary>
    public static bool AddMemberQualifier(ref string line, string name, string prefix, ref int startIndex,
        bool inSharedMember, bool inModule, string className, out string qualifier)
    {
        qualifier = "";
        if (prefix.Length > 0)
            return false;
        if ((UserSymbolTracker.Instance.IsLocalName(name) || UserSymbolTracker.Instance.HasInstanceMethodNamed(name)) && !StringHelper.StartsWithAt(line, startIndex + name.Length, " " + VBKeywords.As + " ", false, true))
        {
            if (inSharedMember | inModule)
                qualifier = className;
            else
                qualifier = VBKeywords.Me;
            line = line.Insert(startIndex, qualifier + ".");
            startIndex = startIndex + (qualifier.Length + 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the letter of a simple escape to VB text. In strings it gives
    /// Microsoft.VisualBasic.Constants names. In chars it gives ChrW with the code (13 for r, 10
    /// for n, 8 for b, 9 for t, 11 for v, 12 for f, 0 for 0) or ControlChars names, as
    /// Options.ConversionOptions.UseChrWForChars selects. The letter a always gives ChrW(7), and
    /// any other letter gives an empty string, which callers read as no conversion.
    /// </summary>
    private static string GetEscapedChar(char charDecoder, bool isString)
    {
        if (isString)
        {
            switch (charDecoder)
            {
                case 'r':
                    return "Microsoft.VisualBasic.Constants.vbCr";
                case 'n':
                    return "Microsoft.VisualBasic.Constants.vbLf";
                case 'b':
                    return "Microsoft.VisualBasic.Constants.vbBack";
                case 't':
                    return "Microsoft.VisualBasic.Constants.vbTab";
                case 'v':
                    return "Microsoft.VisualBasic.Constants.vbVerticalTab";
                case 'f':
                    return "Microsoft.VisualBasic.Constants.vbFormFeed";
                case '0':
                    return "Microsoft.VisualBasic.Constants.vbNullChar";
                case 'a':
                    return "ChrW(7)";
                default:
                    return "";
            }
        }
        else
        {
            if (Options.ConversionOptions.UseChrWForChars)
            {
                switch (charDecoder)
                {
                    case 'r':
                        return "ChrW(13)";
                    case 'n':
                        return "ChrW(10)";
                    case 'b':
                        return "ChrW(8)";
                    case 't':
                        return "ChrW(9)";
                    case 'v':
                        return "ChrW(11)";
                    case 'f':
                        return "ChrW(12)";
                    case '0':
                        return "ChrW(0)";
                    case 'a':
                        return "ChrW(7)";
                    default:
                        return "";
                }
            }
            else
            {
                switch (charDecoder)
                {
                    case 'r':
                        return "Microsoft.VisualBasic.ControlChars.Cr";
                    case 'n':
                        return "Microsoft.VisualBasic.ControlChars.Lf";
                    case 'b':
                        return "Microsoft.VisualBasic.ControlChars.Back";
                    case 't':
                        return "Microsoft.VisualBasic.ControlChars.Tab";
                    case 'v':
                        return "Microsoft.VisualBasic.ControlChars.VerticalTab";
                    case 'f':
                        return "Microsoft.VisualBasic.ControlChars.FormFeed";
                    case '0':
                        return "Microsoft.VisualBasic.ControlChars.NullChar";
                    case 'a':
                        return "ChrW(7)";
                    default:
                        return "";
                }
            }
        }
    }

    /// <summary>
    /// Maps the four hex digits of a control char to its escape letter, ignoring case, so 000a
    /// gives n. Anything else gives the NUL char, which callers treat as no mapping. 0000 is not
    /// mapped to the letter 0.
    /// </summary>
    private static char GetSingleCharForStringEscape(string hex)
    {
        switch (hex.ToUpper())
        {
            case "000D":
                return 'r';
            case "000A":
                return 'n';
            case "000C":
                return 'f';
            case "000B":
                return 'v';
            case "0009":
                return 't';
            case "0008":
                return 'b';
            default:
                return '\0';
        }
    }

    #endregion StringsAndChars

    #region ControlExpressions

    /// <summary>
    /// Characters that, right before a name, make it the operand of another operator.
    /// ConvertComparisonOperator then leaves the comparison alone.
    /// </summary>
    private static readonly HashSet<char> operatorsToHandle = new() { '+', '-', '!', '~', '*', '/', '%', '<', '>' };

    #endregion ControlExpressions

    /// <summary>
    /// Pairs used in both directions, by ConvertKeywords and ConvertKeywordsBack. Each key is
    /// matched through ReplaceWord.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> _csToVbKeywordsDict = new Dictionary<string, string>
    {
        { "this", "Me" },
        { CSharpKeywords.Null, VBKeywords.Nothing },
        { CSharpKeywords.Base, VBKeywords.MyBase },
        { CSharpKeywords.New, VBKeywords.New },
        { CSharpKeywords.True, "True" },
        { CSharpKeywords.False, "False" },
        { CSharpKeywords.Default, VBKeywords.Default },
    };
}
