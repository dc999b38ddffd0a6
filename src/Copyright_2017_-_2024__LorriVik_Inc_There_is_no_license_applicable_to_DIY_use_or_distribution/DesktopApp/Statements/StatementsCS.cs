#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

internal static class StatementsCS
{

    private const string TangibleTempDoubleQuote = "TangibleTempDoubleQuote";
    private const string TangibleTempBackslash = "TangibleTempBackslash";

    public static void ConvertDocComment(ref String line)
    {
        line = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(line, "///", "'''", false, true);
        int crefIndex = TangibleStringHelper.IndexOf(line, "cref=\"");
        if (crefIndex > -1)
        {
            int crefEndIndex = TangibleStringHelper.IndexOf(line, "\"", crefIndex);
            int closeQuoteIndex = HandleCharsOutsideOfStrings.IndexOfClosingQuote(line, crefEndIndex);
            if (closeQuoteIndex > -1)
            {
                String value = line.Substring(crefEndIndex + 1, closeQuoteIndex - crefEndIndex - 1);
                line = TangibleStringHelper.TangibleSubStringReplace(line, crefEndIndex + 1, value.Length, value.Replace("&lt;", "{").Replace("&gt;", "}"));
            }
        }
    }

    public static void GetNamespaceStrings(ref String lineTxt, Dictionary<string, string> usingAliasesDict, Dictionary<string, string> namespaceAliasesDict,
        out bool convertedAliasOrStatic, out string typeReference, out string qualifiedName)
    {
        convertedAliasOrStatic = false;
        qualifiedName = "";

        int assignIndex = lineTxt.IndexOf('=');
        bool usingAlias = assignIndex > -1;
        bool usingStatic = HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineTxt, 0, "using static ", true, true);

        if (usingAlias)
        {
            typeReference = lineTxt.Substring(assignIndex + 1).Trim().TrimEnd(';');
            if (TangibleStringHelper.EndsWith(typeReference, ']') ||
                TangibleStringHelper.ContainsChar(typeReference, '('))
            {
                var savedTypeReference = lineTxt.Substring(assignIndex + 1).Trim().TrimEnd(';');
                string aliasToValidate = lineTxt.Substring(0, assignIndex).Trim().Substring(KeywordsCS.Using.Length + 1).Trim();
                if (!usingAliasesDict.ContainsKey(aliasToValidate))
                    usingAliasesDict.Add(aliasToValidate, savedTypeReference);
                convertedAliasOrStatic = true;
                return;
            }
        }
        else if (usingStatic)
            typeReference = lineTxt.TrimEnd(';').TrimStart().Substring("using static ".Length).TrimEnd();
        else
            typeReference = lineTxt.TrimEnd(';').TrimStart().Substring("using ".Length).TrimEnd();

        QualifiedNameHelper.SplitQualifiedName(typeReference, usingAlias, out var validated, out var isType, out var isNamespace, out var symbolName);

        if (!isNamespace & validated)
        {
            convertedAliasOrStatic = true; // skip
            return;
        }
        if (usingAlias)
        {
            var typeRef = lineTxt.Substring(assignIndex + 1).Trim().TrimEnd(';');
            string aliasToValidate = lineTxt.Substring(0, assignIndex).Trim().Substring(KeywordsCS.Using.Length + 1).Trim();
            var resolvedType = TypeNameResolver.ResolveAliasedName(typeRef, out var isAlias, out var qualifiedAlias);
            var aliasedTypeArity = ClassConversionCS.GetGenericParameterCountFromTypeName(qualifiedAlias);
            if (TypeInfoHelper.IsInterface(resolvedType, aliasedTypeArity))
            {
                ExceptionUtilities.CommentConversionWarning(Strings.VBDoesNotAllowAliasingInterfaces);
                lineTxt = LanguageConversion.AddCommentsToLine(lineTxt);
                if (!namespaceAliasesDict.ContainsKey(aliasToValidate))
                    namespaceAliasesDict.Add(aliasToValidate, typeRef);
                return;
            }
            
            if (!usingAliasesDict.ContainsKey(aliasToValidate))
                usingAliasesDict.Add(aliasToValidate, typeRef);
        }

        if (usingStatic)
            lineTxt = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(lineTxt, KeywordsCS.Using + " " + KeywordsCS.Static, StatementsVB.Imports, false, true);
        else
            lineTxt = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(lineTxt, KeywordsCS.Using, StatementsVB.Imports, false, true);
    }

    public static void GetPreprocessorStatements(ref string lineTxt)
    {
        lineTxt = ConversionHelper.ReplaceTriviaLineContinuations(lineTxt);
        String lineNoSpace = lineTxt.TrimStart();
        if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#if", false, true))
        {
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#if", "#If", false, true);
            lineTxt = lineTxt.TrimEnd() + " " + StatementsVB.Then;
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#elif", false, true))
        {
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#elif", "#ElseIf", false, true);
            lineTxt = lineTxt.TrimEnd() + " " + StatementsVB.Then;
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#else", false, true))
        {
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#else", "#Else", false, true);
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#endif", false, true))
        {
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#endif", "#End If", false, true);
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#define", false, true))
        {
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#define", "#Const", false, true);
            lineTxt = lineTxt.TrimEnd() + " = True";
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#undef", false, true))
        {
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#undef", "#Const", false, true);
            lineTxt = lineTxt.TrimEnd() + " = " + StatementsVB.Nothing;
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#error", false, true))
        {
            ExceptionUtilities.CommentConversionWarning(Strings.NoEquivalentToPreprocessorError);
            lineTxt = LanguageConversion.AddCommentsToLine(lineTxt);
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#warning", false, true))
        {
            ExceptionUtilities.CommentConversionWarning(Strings.NoEquivalentToPreprocessorWarning);
            lineTxt = LanguageConversion.AddCommentsToLine(lineTxt);
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#nullable", false, true))
        {
            ExceptionUtilities.CommentConversionWarning(Strings.NoEquivalentToPreprocessorNullable);
            lineTxt = LanguageConversion.AddCommentsToLine(lineTxt);
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#line", false, true))
        {
            ExceptionUtilities.CommentConversionWarning(Strings.NoEquivalentToPreprocessorLine);
            lineTxt = LanguageConversion.AddCommentsToLine(lineTxt);
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#region", false, true))
        {
            lineTxt = lineTxt.TrimEnd(';');
            //handles if "#region" occurs in a string (even though that would be silly)
            if (HandleCharsOutsideOfStrings.IndexOfFirstEqual(lineTxt, "\"", 0, true) == -1)
            {
                if (lineTxt.Trim() == "#region")
                    lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#region", "#Region \"\"", false, true);
                else
                    lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#region ", "#Region \"", false, true) + "\"";
            }
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#endregion", false, true))
        {
            if (lineTxt.Trim().Length > "#endregion".Length)
            {
                int ind = HandleCharsOutsideOfStrings.IndexOfFirstEqual(lineTxt, "#endregion", 0, true);
                lineTxt = lineTxt.Insert(ind + "#endregion".Length, " '");
            }
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#endregion", "#End Region", false, true);
        }
        else if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(lineNoSpace, 0, "#pragma warning", false, true))
        {
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#pragma warning disable", "#Disable Warning", false, true);
            lineTxt = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(lineTxt, "#pragma warning restore", "#Enable Warning", false, true);
            int warningIndex = TangibleStringHelper.IndexOf(lineTxt, "Warning") + "Warning".Length;
            if (warningIndex < lineTxt.Length)
            {
                string warningCodes = lineTxt.Substring(warningIndex).Trim();
                string[] warningCodesArray = HandleCharsOutsideOfStrings.SplitOutsideStrings(warningCodes, ',', false);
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
                int indexToInsert = TangibleStringHelper.IndexOf(lineTxt, warningCodes, warningIndex);
                lineTxt = TangibleStringHelper.TangibleSubStringReplace(lineTxt, indexToInsert, warningCodes.Length, stringToInsert);
            }
        }
    }

    public static void ConvertBackTempPlaceholders(ref String pattern)
    {
        pattern = pattern.Replace(TangibleTempBackslash, "\\");
        pattern = pattern.Replace(TangibleTempDoubleQuote, "\"\"");
    }

    public static void ConvertTypeRefs(ref string lineTxt)
    {
        lineTxt = TypeRefConversion.ConvertTypeRefs(lineTxt);
    }

    public static void ConvertInvocation(ref string pattern, string name, string escapedName, string escapedPrefix,
        ref int startIndex, List<string> convertedLine, int i, out bool invocationConverted)
    {
        invocationConverted = false;
        string escapedPlusPrefixedName;
        int prefixPlusIndex;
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
        if (!HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(pattern, prefixPlusIndex - 1, StatementsVB.AddHandler, true, true) &&
            !HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(pattern, prefixPlusIndex - 1, StatementsVB.RemoveHandler, true, true) &&
            !HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(pattern, prefixPlusIndex - 1, StatementsVB.RaiseEvent, true, true))
        {
            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(pattern, prefixPlusIndex, escapedPlusPrefixedName + " +=",
                    true, true))
            {
                var incrementIndex = HandleCharsOutsideOfStrings.IndexOfFirstEqual(pattern, "+=",
                    startIndex, true);
                pattern = pattern.Substring(0, prefixPlusIndex) + StatementsVB.AddHandler + " " + escapedPlusPrefixedName +
                          ", " + pattern.Substring(incrementIndex + 2).Trim();
                invocationConverted = true;
                return;
            }

            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(pattern, prefixPlusIndex, escapedPlusPrefixedName + " -=",
                    true, true))
            {
                var decrementIndex = HandleCharsOutsideOfStrings.IndexOfFirstEqual(pattern, "-=",
                    startIndex, true);
                pattern = pattern.Substring(0, prefixPlusIndex) + StatementsVB.RemoveHandler + " " + escapedPlusPrefixedName +
                          ", " + pattern.Substring(decrementIndex + 2).Trim();
                invocationConverted = true;
                return;
            }

            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(pattern, startIndex + escapedName.Length, "As",
                    true, true))
                return;

            if (pattern.IndexOf('!') > -1 &&
                TangibleStringHelper.IndexOf(pattern, "!=") > -1 &&
                TangibleStringHelper.IndexOf(pattern, "Nothing") > -1)
            {
                pattern = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(pattern, "Nothing != " + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);
                pattern = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(pattern, "Nothing!=" + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);
                pattern = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(pattern, "Nothing!= " + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);
                pattern = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(pattern, "Nothing !=" + escapedPlusPrefixedName, escapedPlusPrefixedName + " != Nothing", true, true);

                pattern = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(pattern, "If(", "If (", true, true);
                bool truePattern = false, andNull = false, nullAnd = false;

                string patternNoSpace = pattern.TrimStart();
                if (TangibleStringHelper.StartsWith(patternNoSpace, "If") ||
                    TangibleStringHelper.StartsWith(patternNoSpace, "If ("))
                {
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
                    bool nextLine = false;
                    int functionIndex = -1, endingFunctionIndex = -1;
                    int currentIndex = ConversionHelper.GetNextNonEmptyLine(convertedLine, i + 1);
                    if (currentIndex > -1)
                    {
                        bool rightPattern = false;
                        if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(convertedLine[currentIndex], 0, '{', true))
                        {
                            functionIndex = currentIndex;
                            currentIndex = ConversionHelper.GetNextNonEmptyLine(convertedLine, currentIndex + 1);
                            if (currentIndex > -1)
                            {
                                endingFunctionIndex = ConversionHelper.GetNextNonEmptyLine(convertedLine, currentIndex + 1);
                                if (endingFunctionIndex > -1 && HandleCharsOutsideOfStrings.SubstringAtIndexIs(convertedLine[endingFunctionIndex], 0, '}', true))
                                {
                                    int followingIndex = ConversionHelper.GetNextNonEmptyLine(convertedLine, endingFunctionIndex + 1);
                                    if (followingIndex > -1)
                                    {
                                        if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(convertedLine[followingIndex], 0, KeywordsCS.ElseIf, true, true) || HandleCharsOutsideOfStrings.SubstringAtIndexIs(convertedLine[followingIndex], 0, KeywordsCS.Else, true, true))
                                        {
                                            rightPattern = true;
                                        }
                                    }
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
                            int followingIndex = ConversionHelper.GetNextNonEmptyLine(convertedLine, currentIndex + 1);
                            if (followingIndex > -1)
                            {
                                if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(convertedLine[followingIndex], 0, KeywordsCS.ElseIf, true, true) || HandleCharsOutsideOfStrings.SubstringAtIndexIs(convertedLine[followingIndex], 0, KeywordsCS.Else, true, true))
                                {
                                    rightPattern = true;
                                }
                            }
                        }

                        if (!rightPattern) 
                        {
                            string nextLineText = convertedLine[currentIndex];
                            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(nextLineText, 0, name + "(", true, true) ||
                                HandleCharsOutsideOfStrings.SubstringAtIndexIs(nextLineText, 0, name + ".Invoke(", true, true) ||
                                HandleCharsOutsideOfStrings.SubstringAtIndexIs(nextLineText, 0, escapedPlusPrefixedName + "(", true, true) ||
                                HandleCharsOutsideOfStrings.SubstringAtIndexIs(nextLineText, 0, escapedPlusPrefixedName + ".Invoke(", true, true) ||
                                TangibleStringHelper.RemoveWhiteSpace(nextLineText).Contains("=" + name + "(") ||
                                TangibleStringHelper.RemoveWhiteSpace(nextLineText).Contains("=" + escapedPlusPrefixedName + "("))
                            {
                                if (truePattern)
                                {
                                    pattern = "ignore";
                                    if (TangibleStringHelper.StartsWith(convertedLine[currentIndex], Statements.PreCommentPreProcessorMarker))
                                        convertedLine[currentIndex] = convertedLine[currentIndex].Substring(Statements.PreCommentPreProcessorMarker.Length);
                                    if (nextLine)
                                    {
                                        convertedLine[functionIndex] = "ignore";
                                        convertedLine[endingFunctionIndex] = "ignore";
                                    }
                                }
                                else if (andNull)
                                {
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

            string eventFieldName = escapedName + StatementsVB.Event;
            pattern = TangibleStringHelper.TangibleSubStringReplace(pattern, startIndex, escapedName.Length, eventFieldName);

            if (BracketHelper.IsInsideBrackets(pattern, startIndex, BracketType.Round))
            {
                int openIndex = BracketHelper.GetOpeningBracketIndex(pattern, startIndex, BracketType.Round);
                if (openIndex == -1)
                    return;
                int closeIndex = BracketHelper.GetParenthesisEndIndex(pattern, openIndex);
                if (closeIndex == -1)
                    return;
                if (BracketHelper.GetBracketContent(pattern, openIndex, closeIndex) == eventFieldName)
                {
                    string delegateType = MemberAccessExpressionHelper.GetPrecedingPrefix(pattern, openIndex - 1);
                    if (delegateType.Length > -1)
                    {
                        int delegateTypeIndex = TangibleStringHelper.LastIndexOf(pattern, delegateType, openIndex);
                        if (HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(pattern, delegateTypeIndex - 1, "New", true, true))
                        {
                            int newIndex = TangibleStringHelper.LastIndexOf(pattern, "New", delegateTypeIndex);
                            startIndex = newIndex;
                            pattern = TangibleStringHelper.TangibleSubStringReplace(pattern, newIndex, 1 + closeIndex - newIndex, eventFieldName);
                        }
                    }
                }
            }
        }
    }

    public static bool ConvertParameterlessRef(ref string pattern, ref int startIndex, string escapedName, Scope scope,
        bool convertingMethodBlock, string methodBlockName)
    {
        char charAfterString = HandleCharsOutsideOfStrings.CharAtIndex(pattern, startIndex + escapedName.Length);
        if (charAfterString == '[' || charAfterString == '.' || ConversionHelper.IsVariableCharacter(charAfterString))
        {
            return false;
        }

        if (startIndex > 0)
        {
            char charBefore = HandleCharsOutsideOfStrings.PrecedingCharAtIndex(pattern, startIndex - 1);
            if (ConversionHelper.IsVariableCharacter(charBefore) && charBefore != '=')
            {
                return false;
            }
        }

        if (charAfterString == '(')
        {
            int parenthesisIndex = pattern.IndexOf('(', startIndex + escapedName.Length);
            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(pattern, parenthesisIndex, "(Of ", false, true))
            {
                int closeParenthesisIndex = BracketHelper.GetParenthesisEndIndex(pattern, parenthesisIndex);
                if (closeParenthesisIndex == -1)
                {
                    return false;
                }

                if (closeParenthesisIndex + 1 < pattern.Length)
                {
                    char openParenthesis = HandleCharsOutsideOfStrings.CharAtIndex(pattern, closeParenthesisIndex + 1);
                    if (openParenthesis == '(')
                    {
                        return false;
                    }

                    if (openParenthesis == ')')
                    {
                        int casterParenthesis = pattern.IndexOf(')', closeParenthesisIndex + 1);
                        int casterIndex = BracketHelper.GetParenthesisStartIndex(pattern, casterParenthesis);
                        string casterString = pattern.Substring(0, casterIndex).TrimEnd();
                        if (casterIndex > 0 &&
                            (HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(casterString, casterString.Length - 1, "CType", false, true) ||
                             HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(casterString, casterString.Length - 1, "DirectCast", false, true) ||
                             HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(casterString, casterString.Length - 1, "TryCast", false, true) ||
                             HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(casterString, casterString.Length - 1, "CTypeDynamic", false, true)))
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

        bool convertingGlobal = MemberAccessExpressionHelper.IsGlobalRef(pattern, startIndex);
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
            var markedPrefix = MemberAccessExpressionHelper.GetPrecedingPrefix(pattern, startIndex - 2);
            if (markedPrefix.Length > 0)
            {
                if (convertingMethodBlock &&
                    (markedPrefix == methodBlockName ||
                     ExpressionHelper.IsThrowExceptionName(markedPrefix, methodBlockName)))
                {
                    prefixIndex = startIndex - markedPrefix.Length - 1;
                }
                else if (scope == Scope.ClassLevel && markedPrefix == StatementsVB.Me)
                {
                    prefixIndex = startIndex - markedPrefix.Length - 1;
                }
                else if (ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(markedPrefix, out var type,
                        out var member, out var args, false, false))
                {
                    if (type == methodBlockName ||
                        ExpressionHelper.IsThrowExceptionName(type, methodBlockName))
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
                var parenthIndex = BracketHelper.GetParenthesisStartIndex(pattern, startIndex - 2);
                if (parenthIndex > -1 && parenthIndex > 0)
                {
                    var preString = pattern.Substring(0, parenthIndex);
                    if (HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(preString, preString.Length - 1, "CType", false, true))
                    {
                        prefixIndex = parenthIndex - "CType".Length;
                    }
                    else if (HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(preString, preString.Length - 1, "DirectCast", false, true))
                    {
                        prefixIndex = parenthIndex - "DirectCast".Length;
                    }
                    else if (HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(preString, preString.Length - 1, "TryCast", false, true))
                    {
                        prefixIndex = parenthIndex - "TryCast".Length;
                    }
                    else if (HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(preString, preString.Length - 1, "CTypeDynamic", false, true))
                    {
                        prefixIndex = parenthIndex - "CTypeDynamic".Length;
                    }
                    else
                    {
                        return false;
                    }

                    if (prefixIndex > -1)
                    {
                        var typeArray = HandleCharsOutsideOfStrings.SplitOutsideStrings(BracketHelper.GetBracketContent(pattern, parenthIndex), ',', false);
                        if (typeArray.Length == 2)
                        {
                            if (typeArray[1].Trim() != methodBlockName &&
                                !ExpressionHelper.IsThrowExceptionName(typeArray[1].Trim(), methodBlockName))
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

            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(pattern, 0, markedPrefix + "." + escapedName, true, true))
            {
                return false;
            }
        }
        else
        {
            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(pattern, 0, escapedName, true, true))
            {
                return false;
            }

            if (charAfterString != ')' && charAfterString != ',' &&
                SymbolHelper.IsFieldOrVariable(escapedName))
            {
                return false;
            }

            if (NameCollectionHelper.Instance.IsForeachName(escapedName))
            {
                return false;
            }
        }

        if (prefixIndex - 1 > 0)
        {
            var preString = pattern.Substring(0, prefixIndex).TrimEnd();
            if (!HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(preString, preString.Length - 1, StatementsVB.AddressOf, false, true) &&
                !HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(preString, preString.Length - 1, "New", false, true) &&
                !TangibleStringHelper.Contains(preString, "(Of") &&
                !TangibleStringHelper.Contains(preString, " As") &&
                !HandleCharsOutsideOfStrings.SubstringAtIndexIs(pattern, startIndex + escapedName.Length, " As", false, true) &&
                !TangibleStringHelper.Contains(preString, "Private") &&
                !TangibleStringHelper.Contains(preString, "Public") &&
                !TangibleStringHelper.Contains(preString, "Friend") &&
                !TangibleStringHelper.Contains(preString, "Protected") &&
                !HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(preString, preString.Length - 1, "NameOf(", false, true))
            {
                pattern = pattern.Insert(prefixIndex, StatementsVB.AddressOf + " ");
                startIndex = startIndex + (StatementsVB.AddressOf.Length + 1);
                return true;
            }
        }
        return false;
    }

    public static void ConvertKeywords(ref string pattern)
    {
        foreach (string bKeyWord in _csToVbKeywordsDict.Keys)
        {
            pattern = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(pattern, bKeyWord, _csToVbKeywordsDict[bKeyWord], true, true);
        }
    }

    public static void ConvertKeywordsBack(ref string pattern)
    {
        foreach (var item in _csToVbKeywordsDict)
        {
            pattern = HandleCharsOutsideOfStrings.ReplaceWholeWordOutsideStrings(pattern, item.Value, item.Key, true, true);
        }
    }

    public static void ConvertRawStringLiteral(ref string line, List<string> lines, int lineIndex)
    {
        int quotesIndex = HandleCharsOutsideOfStrings.IndexOfFirstEqual(line, "\"\"\"", 0, true);
        if (quotesIndex == -1)
            return;

        int dollarCount = 0;
        if (quotesIndex > 0)
        {
            int dollarIndex = -1;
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
                    line = TangibleStringHelper.TangibleSubStringReplace(line, dollarIndex, dollarCount, "$");
                    quotesIndex -= dollarCount - 1;
                    break;
                }
            }
        }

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
            delimiter = HandleCharsOutsideOfStrings.RepeatString(quoteCount, "\"");
            if (contentIndex != line.Length)
            {
                int closingIndex = TangibleStringHelper.IndexOf(line, delimiter, contentIndex);
                if (closingIndex > -1)
                {
                    if (closingIndex + delimiter.Length < line.Length)
                    {
                        for (int j = closingIndex + delimiter.Length; j < line.Length; j++)
                        {
                            if (line[j] != '"' || !TangibleStringHelper.StartsWith(line.Substring(closingIndex + 1), delimiter))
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

        int closingLineIndex = -1;
        int indentLength = -1;
        string afterClosing = "";
        for (int j = lineIndex + 1; j < lines.Count; j++)
        {
            string currentLine = lines[j].TrimEnd();
            if (TangibleStringHelper.StartsWith(currentLine.TrimStart(), delimiter))
            {
                closingLineIndex = j;
                indentLength = HandleCharsOutsideOfStrings.GetLeadingWhitespace(currentLine).Length;
                afterClosing = currentLine.TrimStart().Substring(delimiter.Length);
                break;
            }
        }
        if (closingLineIndex == -1)
            return;

        line = TangibleStringHelper.TangibleSubStringReplace(line, quotesIndex, quoteCount, "\"TangibleTempVerbatimOpenTag");
        for (int j = lineIndex + 1; j < closingLineIndex; j++)
        {
            string currentLine = lines[j].TrimEnd();
            lines[j] = "ignore";
            if (dollarCount > 0)
            {
                string openDelimiter = HandleCharsOutsideOfStrings.RepeatString(dollarCount, "{");
                string closeDelimiter = HandleCharsOutsideOfStrings.RepeatString(dollarCount, "}");
                bool joinedWithNextLine = false;
                int braceIndex = -1;
                while ((braceIndex = currentLine.IndexOf('{', braceIndex + 1)) > -1)
                {
                    if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(currentLine, braceIndex, openDelimiter, false, true) &&
                        (braceIndex + openDelimiter.Length >= currentLine.Length || currentLine[braceIndex + openDelimiter.Length] != '{'))
                    {
                        int closeIndex = TangibleStringHelper.IndexOf(currentLine, closeDelimiter, braceIndex + 1);
                        if (closeIndex > -1)
                        {
                            currentLine = TangibleStringHelper.TangibleSubStringReplace(currentLine, closeIndex, closeDelimiter.Length, "tempdelimclose");
                            currentLine = TangibleStringHelper.TangibleSubStringReplace(currentLine, braceIndex, openDelimiter.Length, "tempdelimopen");
                        }
                        else if (j + 1 < closingLineIndex)
                        {
                            lines[j + 1] = currentLine + lines[j + 1].TrimStart();
                            joinedWithNextLine = true;
                        }
                    }
                }
                if (joinedWithNextLine)
                    continue;
                currentLine = currentLine.Replace("{", "{{");
                currentLine = currentLine.Replace("}", "}}");
                currentLine = currentLine.Replace("tempdelimopen", "{");
                currentLine = currentLine.Replace("tempdelimclose", "}");
            }

            if (HandleCharsOutsideOfStrings.GetLeadingWhitespace(currentLine).Length >= indentLength)
                currentLine = currentLine.Substring(indentLength);
            else if (currentLine.Length > 0)
                currentLine = currentLine.TrimStart();

            currentLine = currentLine.Replace("\"", "TangibleTempVerbatimDoubleQuote");
            int backslashIndex = -2;
            while (backslashIndex + 2 < currentLine.Length && (backslashIndex = TangibleStringHelper.IndexOf(currentLine, "\\", backslashIndex + 2)) > -1)
                currentLine = TangibleStringHelper.ReplaceCharAt(currentLine, backslashIndex, "\\\\");

            if (!HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(line, line.Length - 1, "TangibleTempVerbatimOpenTag", false, true))
                line = line + "TangibleTempVerbatimStringLiteralLineJoin";
            line = line + currentLine;
        }
        line = line + "TangibleTempVerbatimCloseTag\"";
        line = line + afterClosing;
        line = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(line, "+ TangibleTempVerbatimDoubleQuoteTangibleTempVerbatimDoubleQuote +", "+", true, true);
        lines[closingLineIndex] = "ignore";
    }

    public static bool IsVoidMethodCall(string line)
    {
        if (TangibleStringHelper.EndsWith(line, ')'))
        {
            int openIndex = BracketHelper.GetParenthesisStartIndex(line, line.Length - 1);
            if (openIndex > -1)
            {
                string methodName = MemberAccessExpressionHelper.GetPrecedingName(line, openIndex - 1);
                if (methodName.Length == 0)
                    return false;
                if (TangibleStringHelper.StartsWith(methodName, "Set") || TangibleStringHelper.StartsWith(methodName, "set"))
                    return true;
                string arguments = BracketHelper.GetArgumentsText(line, openIndex);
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

    public static void HandleCharacters(ref string str)
    {
        //need to handle these two edge cases before converting the normal ones (which will be further edge cases)
        str = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(str, "'\\\"'", "\"\"\"\"c", true, true);
        str = HandleCharsOutsideOfStrings.ReplaceOutsideStrings(str, "'\"'", "\"\"\"\"c", true, true);

        HandleStringEscapeChars(ref str);
        
        HandleSingleQuotes(ref str);

    }

    private static void HandleSingleQuotes(ref string str)
    {
        int singleQuoteIndex = -1;
        while ((singleQuoteIndex = HandleCharsOutsideOfStrings.IndexOfOutsideStrings(str, "'", singleQuoteIndex + 1, true)) > -1)
        {
            if (App.TaskCancelled)
                return;
            int commentMarkIndex = HandleCharsOutsideOfStrings.IndexOfFirstEqual(str, LanguageConversion.CommentStartStr, 0, true);
            if (commentMarkIndex > -1 && singleQuoteIndex > commentMarkIndex)
                return; // comment
            else if (singleQuoteIndex == str.Length - 1)
                return;
            if (str[singleQuoteIndex + 1] == '\\')
            {
                if (str.Length > singleQuoteIndex + 3 && str[singleQuoteIndex + 3] == '\'')
                {
                    char currentChar = str[singleQuoteIndex + 2];
                    if (currentChar == '\\')
                    {
                        str = TangibleStringHelper.TangibleSubStringReplace(
                            str, singleQuoteIndex, 4, "\"\\\"c");
                        singleQuoteIndex = singleQuoteIndex + 4;
                    }
                    else if (currentChar == '\'')
                    {
                        str = TangibleStringHelper.TangibleSubStringReplace(
                                str, singleQuoteIndex, 4, "\"'\"c");
                        singleQuoteIndex = singleQuoteIndex + 4;
                    }
                    else if (currentChar == '"')
                    {
                        str = TangibleStringHelper.TangibleSubStringReplace(
                            str, singleQuoteIndex, 4, "\"\"\"\"c");
                        singleQuoteIndex = singleQuoteIndex + 5;
                    }
                    else
                    {
                        string charConversion = GetEscapedChar(currentChar, isString: false);
                        if (charConversion.Length > 0)
                        {
                            str = TangibleStringHelper.TangibleSubStringReplace(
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
                            str = TangibleStringHelper.TangibleSubStringReplace(
                                str, singleQuoteIndex, 8, charConversion);
                            conversionMade = true;
                        }
                    }

                    if (!conversionMade)
                    {
                        str = TangibleStringHelper.TangibleSubStringReplace(
                            str, singleQuoteIndex, 4 + hexValue.Length,
                            "ChrW(&H" + hexValue + ")");
                    }
                }
            }
            else if (str.Length > singleQuoteIndex + 2 && str[singleQuoteIndex + 2] == '\'')
            {
                if (str[singleQuoteIndex + 1] == '"')
                {
                    str = TangibleStringHelper.TangibleSubStringReplace(
                        str, singleQuoteIndex, 3, "\"\"\"\"c");
                    singleQuoteIndex = singleQuoteIndex + 5;
                }
                else
                {
                    str = TangibleStringHelper.TangibleSubStringReplace(
                        str, singleQuoteIndex, 1, "\"");
                    str = TangibleStringHelper.TangibleSubStringReplace(
                        str, singleQuoteIndex + 2, 1, "\"c");
                    singleQuoteIndex = singleQuoteIndex + 4;
                }
            }
        }
    }

    private static void HandleStringEscapeChars(ref string str)
    {
        int backSlashIndex = -1;
        while (backSlashIndex + 1 < str.Length && (backSlashIndex = TangibleStringHelper.IndexOf(str, @"\", backSlashIndex + 1)) > 0)
        {
            if (App.TaskCancelled)
                return;
            if (str.Length < backSlashIndex + 2)
                return;//backslash is last char

            if (HandleCharsOutsideOfStrings.CurrentIsQuotedChar(str, backSlashIndex))
            {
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
                                str = TangibleStringHelper.TangibleSubStringReplace(
                                    str, backSlashIndex + 1, 5,
                                    singleChar.ToString());
                                backSlashIndex--;
                                conversionMade = true;
                            }
                        }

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
                        str = TangibleStringHelper.TangibleSubStringReplace(
                            str, backSlashIndex, 2, TangibleTempBackslash);
                    }
                    else if (currentChar == '\'')
                    {
                        str = TangibleStringHelper.TangibleSubStringReplace(
                            str, backSlashIndex, 2, "'");
                    }
                    else if (currentChar == '"')
                    {
                        str = TangibleStringHelper.TangibleSubStringReplace(
                            str, backSlashIndex, 2, TangibleTempDoubleQuote);
                    }
                    else
                    {
                        string charConversion = GetEscapedChar(currentChar, isString: true);
                        if (charConversion.Length > 0)
                            ConvertEscapeCharOutsideOfString(ref str, ref backSlashIndex, 2, charConversion);
                    }
                }
            }
        }
    }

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
        str = TangibleStringHelper.TangibleSubStringReplace(
                str, backSlashIndex, charsToSkip,
                beginning + convertConstant + end);
    }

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
            if (CharDetection.VbHexChars.IndexOf(str[i]) == -1)
            {
                return str.Substring(hexIndex, i - hexIndex);
            }
        }
        return str.Substring(hexIndex);
    }

    public static void ConvertCharArithmetic(ref string str, string charName, ref int charIndex
        , ref int charEndIndex)
    {
        string lineNoSpace = TangibleStringHelper.RemoveWhiteSpace(str);
        if (lineNoSpace == TangibleStringHelper.RemoveWhiteSpace(charName) + "+=1")
        {
            str = HandleCharsOutsideOfStrings.GetLeadingWhitespace(str) + charName + " = ChrW(AscW(" + charName + ") + 1)";
            return;
        }
        if (lineNoSpace == TangibleStringHelper.RemoveWhiteSpace(charName) + "-=1")
        {
            str = HandleCharsOutsideOfStrings.GetLeadingWhitespace(str) + charName + " = ChrW(AscW(" + charName + ") - 1)";
            return;
        }

        bool needsAscW = false;
        if (charIndex > 0)
        {
            bool isComparison = false;
            if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(str, 0, "For ", true, true) &&
                HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(str, charIndex - 1, " To", true, true))
            {
                needsAscW = true;
            }
            else
            {
                char precedingChar = HandleCharsOutsideOfStrings.PrecedingCharAtIndex(str, charIndex - 1);
                switch (precedingChar)
                {
                    case '=':
                    {
                        int operatorIndex = str.LastIndexOf(precedingChar, charIndex);
                        if (operatorIndex <= 0)
                            break;
                        char operatorStart = str[operatorIndex - 1];
                        if (operatorStart == '=' || operatorStart == '!')
                        {
                            isComparison = true;
                            string left = ConversionHelper.GetPrecedingExpression(str, operatorIndex - 1, ExpressionOptions.None);
                            needsAscW = IsNumericOperand(left);
                            break;
                        }
                        switch (operatorStart)
                        {
                            case '+':
                                if (!(charEndIndex < str.Length && HandleCharsOutsideOfStrings.SubstringAtIndexIs(str, charEndIndex, '.', true)))
                                {
                                    int plusIndex = str.LastIndexOf('+', charIndex);
                                    string assignee = str.Substring(0, plusIndex).Trim();
                                    needsAscW = assignee.Length > 0 && ExpressionHelper.GetValueKind(assignee) != ValueKind.String;
                                }
                                break;
                            case '-':
                                if (!(charEndIndex < str.Length && HandleCharsOutsideOfStrings.SubstringAtIndexIs(str, charEndIndex, '.', true)))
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
                    case '+':
                    {
                        if (charEndIndex < str.Length && HandleCharsOutsideOfStrings.SubstringAtIndexIs(str, charEndIndex, '.', true))
                            break;
                        int operatorIndex = str.LastIndexOf(precedingChar, charIndex);
                        string left = ConversionHelper.GetPrecedingExpression(str, operatorIndex, ExpressionOptions.None).Trim();
                        needsAscW = left.Length > 0 && ExpressionHelper.GetValueKind(left) != ValueKind.String;
                        break;
                    }
                    case '-':
                        if (!(charEndIndex < str.Length && HandleCharsOutsideOfStrings.SubstringAtIndexIs(str, charEndIndex, '.', true)))
                            needsAscW = true;
                        break;
                    case '&':
                    case '|':
                    {
                        int operatorIndex = str.LastIndexOf(precedingChar, charIndex);
                        char nextChar = HandleCharsOutsideOfStrings.CharAtIndex(str, charEndIndex);
                        int nextIndex = str.IndexOf(nextChar, charEndIndex);
                        bool followedByComparison = false;
                        if (nextIndex + 1 < str.Length)
                        {
                            if (nextChar == '<' || nextChar == '>')
                                followedByComparison = true;
                            else if (nextChar == '=' || nextChar == '!')
                                followedByComparison = HandleCharsOutsideOfStrings.CharAtIndex(str, nextIndex + 1) == '=';
                        }
                        needsAscW = !followedByComparison && operatorIndex > 0 && str[operatorIndex - 1] != precedingChar;
                        break;
                    }
                    case '^':
                        needsAscW = true;
                        break;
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
                            string left = ConversionHelper.GetPrecedingExpression(str, operatorIndex, ExpressionOptions.None);
                            if (IsNumericOperand(left))
                                needsAscW = true;
                            else
                                isComparison = true;
                        }
                        break;
                    }
                }
            }

            if (!needsAscW && charEndIndex < str.Length)
            {
                if (HandleCharsOutsideOfStrings.SubstringAtIndexIs(str, 0, "For ", true, true) &&
                    HandleCharsOutsideOfStrings.SubstringAtIndexIs(str, charEndIndex, "To ", true, true))
                {
                    needsAscW = true;
                }
                else
                {
                    char followingChar = HandleCharsOutsideOfStrings.CharAtIndex(str, charEndIndex);
                    switch (followingChar)
                    {
                        case '!':
                        case '=':
                        {
                            int operatorIndex = str.IndexOf(followingChar, charIndex);
                            if (operatorIndex >= str.Length - 1 || str[operatorIndex + 1] != '=')
                                break;
                            char afterOperator = HandleCharsOutsideOfStrings.CharAtIndex(str, operatorIndex + 2);
                            if (afterOperator == '&' || char.IsDigit(afterOperator))
                            {
                                needsAscW = true;
                                break;
                            }
                            string right = ConversionHelper.GetFollowingExpression(str, operatorIndex + 1, ExpressionOptions.None);
                            needsAscW = right.Length > 0 && IsNumericOperand(right);
                            break;
                        }
                        case '+':
                        {
                            int operatorIndex = str.IndexOf(followingChar, charIndex);
                            string right = ConversionHelper.GetFollowingExpression(str, operatorIndex, ExpressionOptions.None).Trim();
                            needsAscW = right.Length > 0 && ExpressionHelper.GetValueKind(right) != ValueKind.String;
                            break;
                        }
                        case '-':
                            needsAscW = true;
                            break;
                        case '&':
                        case '|':
                        {
                            int operatorIndex = str.IndexOf(followingChar, charIndex);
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
                            char afterOperator = HandleCharsOutsideOfStrings.CharAtIndex(str, operatorIndex + 1);
                            if (afterOperator == '&' || char.IsDigit(afterOperator))
                            {
                                needsAscW = true;
                                break;
                            }
                            int operatorLength = afterOperator == '=' ? 2 : 1;
                            string right = ConversionHelper.GetFollowingExpression(str, operatorIndex + (operatorLength - 1), ExpressionOptions.None);
                            needsAscW = right.Length > 0 && IsNumericOperand(right);
                            break;
                        }
                    }
                }
            }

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

    private static bool IsNumericOperand(string expression)
    {
        if (ExpressionHelper.IsNumericExpression(expression))
            return true;
        return ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(expression, out var type, out var member, out var args, false, false) &&
               ExpressionHelper.IsNumericMember(type, member);
    }

    public static void ConvertComparisonOperator(ref string line, string name, string comparisonOperator, string vbOperator,
        string methodName, string typeName, ref int startIndex, ref int endIndex)
    {
        int operatorLength = comparisonOperator.Length;
        string originalLine = line;
        bool converted = false;
        int originalStartIndex = startIndex;
        int originalEndIndex = endIndex;
        try
        {
            if (endIndex < line.Length && HandleCharsOutsideOfStrings.SubstringAtIndexIs(line, endIndex, comparisonOperator, true, true))
            {
                int operatorIndex = TangibleStringHelper.IndexOf(line, comparisonOperator, endIndex);
                if (line[operatorIndex - 1] != ' ')
                {
                    line = line.Insert(operatorIndex, " ");
                    operatorIndex++;
                }
                if (operatorIndex < line.Length - operatorLength && line[operatorIndex + operatorLength] != ' ')
                    line = line.Insert(operatorIndex + operatorLength, " ");

                string right = ConversionHelper.GetFollowingExpression(line, operatorIndex + operatorLength - 1, ExpressionOptions.None).Trim();
                if (right.Length == 0)
                    return;
                if (ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(right, out var rightType, out var rightMember, out var rightArgs, false, false) &&
                    rightMember.Length == 0 && rightArgs.Length == 0 && TypeRefConversion.IsTypeName(rightType))
                    return;
                if (startIndex > 0)
                {
                    char charBefore = HandleCharsOutsideOfStrings.PrecedingCharAtIndex(line, startIndex - 1);
                    if (operatorsToHandle.Contains(charBefore))
                        return;
                }
                string rightExpressionType = ConversionHelper.GetExpressionType(right);
                if (rightExpressionType.Length > 0 && TypeHelper.IsValueType(rightExpressionType))
                    return;

                converted = true;
                if (vbOperator.Length > 0)
                {
                    line = TangibleStringHelper.TangibleSubStringReplace(line, operatorIndex, operatorLength, vbOperator);
                }
                else if (methodName.Length > 0)
                {
                    int rightIndex = TangibleStringHelper.IndexOf(line, right, operatorIndex);
                    line = TangibleStringHelper.TangibleSubStringReplace(line, rightIndex, right.Length, right + ")");
                    line = TangibleStringHelper.TangibleSubStringReplace(line, operatorIndex - 1, 4, "." + methodName + "(");
                }
                if (comparisonOperator == "!=" && vbOperator != StatementsVB.IsNot)
                {
                    string negatedName = StatementsVB.Not + " " + name;
                    int shift = StatementsVB.Not.Length + 1;
                    line = TangibleStringHelper.TangibleSubStringReplace(line, startIndex, name.Length, negatedName);
                    startIndex = startIndex + shift;
                    endIndex = endIndex + shift;
                }
            }

            if (HandleCharsOutsideOfStrings.SubstringEndsAtIndexIs(line, startIndex - 1, comparisonOperator, true, true))
            {
                int operatorIndex = TangibleStringHelper.LastIndexOf(line, comparisonOperator, startIndex);
                if (endIndex < line.Length)
                {
                    char charAfter = HandleCharsOutsideOfStrings.CharAtIndex(line, endIndex);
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

                string left = ConversionHelper.GetPrecedingExpression(line, operatorIndex - 1, ExpressionOptions.None).Trim();
                if (ExpressionHelper.GetTypeDotMemberSeparateParenthesisSplit(left, out var leftType, out var leftMember, out var leftArgs, false, false) &&
                    leftMember.Length == 0 && leftArgs.Length == 0 && TypeRefConversion.IsTypeName(leftType))
                    return;
                if (TangibleStringHelper.ContainsChar(left, '(') &&
                    InvocationParser.TryParseInvocation(ref left, 0, out int argumentsIndex, out string invokedName, out string invocationArguments) &&
                    TypeRefConversion.IsTypeName(TypeRefConversion.GetBaseName(invokedName)))
                    return;
                if (name != StatementsVB.Nothing && left.Length > 0 && left.IndexOf('.') > -1 && methodName != "Equals" &&
                    OperatorOverloadLookup.Instance.HasOverloadedOperator(left, typeName))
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
                    line = TangibleStringHelper.TangibleSubStringReplace(line, operatorIndex, operatorLength, vbOperator);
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
                    int nameIndex = TangibleStringHelper.IndexOf(line, name, operatorIndex);
                    line = TangibleStringHelper.TangibleSubStringReplace(line, nameIndex, name.Length, name + ")");
                    startIndex = startIndex + 1;
                    endIndex = endIndex + 1;
                    line = TangibleStringHelper.TangibleSubStringReplace(line, operatorIndex - 1, 4, "." + methodName + "(");
                    int shift = methodName.Length - 2;
                    startIndex = startIndex + shift;
                    endIndex = endIndex + shift;
                }

                if (comparisonOperator == "!=")
                {
                    if (name != StatementsVB.Nothing)
                    {
                        string leftExpressionType = ConversionHelper.GetExpressionType(left);
                        if (leftExpressionType.Length > 0 && TypeHelper.IsValueType(leftExpressionType))
                            return;
                    }
                    if (vbOperator != StatementsVB.IsNot)
                    {
                        int leftIndex = HandleCharsOutsideOfStrings.LastIndexOfFirstEqual(line, left, operatorIndex, true);
                        line = TangibleStringHelper.TangibleSubStringReplace(line, leftIndex, left.Length, StatementsVB.Not + " " + left);
                        int shift = StatementsVB.Not.Length + 1;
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

    public static void ConvertEqualityOperators(ref string line, string name, string typeName, ref int startIndex, ref int endIndex)
    {
        if (TangibleStringHelper.IndexOf(line, "==") == -1 && TangibleStringHelper.IndexOf(line, "!=") == -1)
            return;
        ConvertComparisonOperator(ref line, name, "==", StatementsVB.Is, "", typeName, ref startIndex, ref endIndex);
        ConvertComparisonOperator(ref line, name, "!=", StatementsVB.IsNot, "", typeName, ref startIndex, ref endIndex);
    }

    public static void ConvertHexLiterals(ref string str)
    {
        int hexIndex = -1;
        while ((hexIndex = HandleCharsOutsideOfStrings.IndexOfOutsideStrings(str, "0X", hexIndex + 1, false)) > -1)
        {
            if (App.TaskCancelled)
                return;
            if (hexIndex == 0)
                continue;
            if (hexIndex + 1 == str.Length - 1)
                return;
            if (hexIndex <= 0 || !MemberAccessExpressionHelper.IsIdentifierChar(str[hexIndex - 1]) && !char.IsDigit(str[hexIndex - 1]) && str[hexIndex - 1] != '_')
            {
                str = TangibleStringHelper.TangibleSubStringReplace(str, hexIndex, 2, "&H");
                for (int i = hexIndex + 2; i < str.Length; i++)
                {
                    if (str[i] != '0')
                        break;
                    if (i + 1 < str.Length &&
                        (MemberAccessExpressionHelper.IsIdentifierChar(str[i + 1]) || char.IsDigit(str[i + 1])))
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
                if (hexIndex > 0 && str[hexIndex - 1] == '&')
                    str = str.Insert(hexIndex, " ");
            }
        }
    }

    public static void ConvertBinaryLiterals(ref string str)
    {
        int binaryIndex = -1;
        while ((binaryIndex = HandleCharsOutsideOfStrings.IndexOfOutsideStrings(str, "0b", binaryIndex + 1, false)) > -1)
        {
            if (App.TaskCancelled)
                return;
            if (binaryIndex == 0)
                continue;
            if (binaryIndex + 1 == str.Length - 1)
                return;
            if (binaryIndex <= 0 || !MemberAccessExpressionHelper.IsIdentifierChar(str[binaryIndex - 1]) && !char.IsDigit(str[binaryIndex - 1]) && str[binaryIndex - 1] != '_')
            {
                str = TangibleStringHelper.TangibleSubStringReplace(str, binaryIndex, 2, "&B");
                if (binaryIndex > 0 && str[binaryIndex - 1] == '&')
                    str = str.Insert(binaryIndex, " ");
            }
        }
    }

    public static bool AddMemberQualifier(ref string line, string name, string prefix, ref int startIndex,
        bool inSharedMember, bool inModule, string className, out string qualifier)
    {
        qualifier = "";
        if (prefix.Length > 0)
            return false;
        if (NameCollectionHelper.Instance.IsClassField(name) || NameCollectionHelper.Instance.IsClassMethod(name))
        {
            if (inSharedMember | inModule)
                qualifier = className;
            else
                qualifier = StatementsVB.Me;
            line = line.Insert(startIndex, qualifier + ".");
            startIndex = startIndex + (qualifier.Length + 1);
            return true;
        }
        return false;
    }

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
            if (ConversionSettings.Instance.UseChrWForChars)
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

    private static readonly HashSet<char> operatorsToHandle = new() { '+', '-', '!', '~', '*', '/', '%', '<', '>' };

    #endregion ControlExpressions

    private static readonly IReadOnlyDictionary<string, string> _csToVbKeywordsDict = new Dictionary<string, string>
    {
        { "this", "Me" },
        { KeywordsCS.Null, StatementsVB.Nothing },
        { KeywordsCS.Base, StatementsVB.MyBase },
        { KeywordsCS.New, StatementsVB.New },
        { KeywordsCS.True, "True" },
        { KeywordsCS.False, "False" },
        { KeywordsCS.Default, StatementsVB.Default },
    };
}
