/*
 * Turns a single source line that attaches or detaches an event handler with += or -= into a
 * statement built from the AddHandler or RemoveHandler keyword constants. IsEventWireup decides
 * whether a line is such a wire-up, using symbol lookups on UserSymbolTracker.Instance and name
 * heuristics. When a match is only possible, it can append a commented-out suggestion to the notes
 * builder. ParseWireup splits the line into the event expression, the handler text, a lambda flag
 * and the character range to replace. ConvertAddHandler and ConvertRemoveHandler call ParseWireup
 * and splice the result back into the line; neither checks on its own that the line is a wire-up.
 */
using System.Text;

internal static class EventWireupConverter
{
    /// <summary>
    /// Leaves the line unchanged when the event expression is a tracked delegate variable, because
    /// the -= is then plain delegate arithmetic. Otherwise only the inclusive range
    /// startIndex..endIndex is replaced, so surrounding text survives. For example, start 4 and end
    /// 20 replace 1 + 20 - 4 = 17 characters.
    /// </summary>
    public static void ConvertRemoveHandler(ref string line)
    {
        string eventName, handler;
        bool isLambda;
        int start, end;
        // With RemoveHandlerStatement, ParseWireup searches for "-=".
        ParseWireup(line, HandlerStatementType.RemoveHandlerStatement, out eventName, out handler, out isLambda, out start, out end);
        if (isLambda)
        {
            // A lambda handler rebuilds the whole line from its indent, so any text outside the
            // wire-up is dropped.
            line = StringHelper.GetIndent(line) + VBKeywords.RemoveHandler + " " + eventName + ", " + handler;
            return;
        }

        if (!UserSymbolTracker.Instance.IsDelegateVariable(eventName))
        {
            // A handler that is already a delegate variable, and not a method of the current type,
            // is passed as a value, so no AddressOf is put in front of it.
            if (UserSymbolTracker.Instance.IsDelegateVariable(handler) && !UserSymbolTracker.Instance.IsMethodOfCurrentType(handler))
            {
                line = StringHelper.ReplaceRange(line, start, (1 + end) - start, VBKeywords.RemoveHandler + " " + eventName + ", " + handler);
                return;
            }

            line = StringHelper.ReplaceRange(line, start, (1 + end) - start, VBKeywords.RemoveHandler + " " + eventName + ", " + VBKeywords.AddressOf + " " + handler);
        }
    }

    /// <summary>
    /// Sets handled to true only in the InitializeComponent branch, which records a note and leaves
    /// the line untouched. The other paths rewrite the line in place and leave handled false.
    /// </summary>
    public static void ConvertAddHandler(
        ref string line, MainPass context,
        StringBuilder notes, out bool handled)
    {
        handled = false;
        // Inside InitializeComponent with the AddHandlesClauses option set, the
        // InitializeComponentEventWireupsConvertedToHandles note is added and pending notes are
        // flushed into notes before returning.
        if (context.InInitializeComponent && Options.ConversionOptions.AddHandlesClauses)
        {
            Notes.Add(ControlFlags.InitializeComponentEventWireupsConvertedToHandles);
            Notes.AppendPending(notes);
            handled = true;
            return;
        }

        string eventName, handler;
        bool isLambda;
        int start, end;
        ParseWireup(line, HandlerStatementType.AddHandlerStatement, out eventName, out handler, out isLambda, out start, out end);

        if (isLambda)
        {
            line = StringHelper.GetIndent(line) + VBKeywords.AddHandler + " " + eventName + ", " + handler;
            return;
        }

        // Unlike the remove path, this also checks the converter's delegate fields, so "+=" on
        // such a field stays as delegate combination.
        if (!UserSymbolTracker.Instance.IsDelegateVariable(eventName) && !CSConvert.Converter.IsDelegateField(eventName))
        {
            if (UserSymbolTracker.Instance.IsDelegateVariable(handler) && !UserSymbolTracker.Instance.IsMethodOfCurrentType(handler))
            {
                line = StringHelper.ReplaceRange(line, start, (1 + end) - start, VBKeywords.AddHandler + " " + eventName + ", " + handler);
                return;
            }

            line = StringHelper.ReplaceRange(line, start, (1 + end) - start, VBKeywords.AddHandler + " " + eventName + ", " + VBKeywords.AddressOf + " " + handler);
        }
    }

    /// <summary>
    /// Returns true when the line looks like an event subscription of one of two shapes: operator
    /// plus constructor call, or operator plus expression. allowLooseMatch accepts weaker evidence.
    /// notes is used only on the unconfirmed path, which appends a commented statement but still
    /// returns false.
    /// </summary>
    public static bool IsEventWireup(string line, HandlerStatementType statementKind, bool allowLooseMatch, StringBuilder notes = null)
    {
        int operatorIndex;
        string assignmentOperator;
        if (statementKind == HandlerStatementType.AddHandlerStatement)
        {
            assignmentOperator = "+=";
        }
        else
        {
            assignmentOperator = "-=";
        }

        string handlerKeyword;
        if (statementKind == HandlerStatementType.AddHandlerStatement)
        {
            handlerKeyword = VBKeywords.AddHandler;
        }
        else
        {
            handlerKeyword = VBKeywords.RemoveHandler;
        }

        // Cheap rejection before trying the more specific spellings.
        if (StringHelper.IndexOfCode(line, assignmentOperator, 0, true) == -1)
            return false;

        // Tries four spellings in order: operator, space, keyword; operator then keyword with no
        // space; operator, space and "("; and operator and "(". The first that matches fixes
        // operatorIndex.
        operatorIndex = StringHelper.IndexOfCode(line, assignmentOperator + " " + LanguageKeywords.NewKeyword, 0, true);
        if (operatorIndex == -1)
            operatorIndex = StringHelper.IndexOfCode(line, assignmentOperator + LanguageKeywords.NewKeyword, 0, true);
        if (operatorIndex == -1)
            operatorIndex = StringHelper.IndexOfCode(line, assignmentOperator + " (" + LanguageKeywords.NewKeyword, 0, true);
        if (operatorIndex == -1)
            operatorIndex = StringHelper.IndexOfCode(line, assignmentOperator + "(" + LanguageKeywords.NewKeyword, 0, true);
        if (operatorIndex > -1)
        {
            int newKeywordIndex = StringHelper.IndexOfWord(line, LanguageKeywords.NewKeyword, operatorIndex, true);

            // The first '(' after the keyword opens either a "(Of ...)" type list or the
            // constructor arguments.
            int parenIndex = line.IndexOf('(', newKeywordIndex);

            if (parenIndex > -1)
            {
                int genericArgCount = 0;
                // For a generic type such as "H(Of T)(f)", the type list is counted (one argument
                // here) and parenIndex moves on to "(f)". An unclosed type list rejects the line.
                if (StringHelper.StartsWithAt(line, parenIndex, "(Of ", false, true))
                {
                    int typeArgsEnd = BracketHelper.FindClosingBracket(line, parenIndex);
                    if (typeArgsEnd > -1)
                    {
                        genericArgCount = GenericArguments.CountTypeArguments(line.Substring(parenIndex, 1 + typeArgsEnd - parenIndex));
                        parenIndex = line.IndexOf('(', typeArgsEnd + 1);
                    }
                    else
                    {
                        return false;
                    }
                }

                int closeParenIndex = BracketHelper.FindClosingBracket(line, parenIndex);
                // An argument list with no closing bracket is still treated as a wire-up.
                if (closeParenIndex == -1)
                    return true;

                // Holds the trimmed text passed to the constructor; an empty argument list skips
                // every heuristic and ends in false.
                string lambdaParameters = BracketHelper.GetTrimmedContents(line, parenIndex, closeParenIndex);
                if (lambdaParameters.Length > 0)
                {
                    string lhs = line.Substring(0, operatorIndex).Trim();
                    string declaredType;
                    string typeArguments;
                    string declaredName;
                    // If the left side resolves to a delegate type, the operator combines
                    // delegates rather than subscribing to an event.
                    if (TypeNameHelper.TryGetExpressionType(lhs, out declaredType, out typeArguments, out declaredName, false, false) && TypeNameConversion.IsDelegateType(declaredType, GenericArguments.CountTypeArguments(typeArguments)))
                        return false;

                    if (allowLooseMatch)
                    {
                        // Loose matching accepts any single, comma-free argument.
                        if (StringHelper.Split(lambdaParameters, ',', false).Length == 1)
                            return true;
                    }

                    // The delegate type name is read just after the keyword, and an angle-bracket
                    // argument list after it replaces genericArgCount; an unclosed '<' rejects the
                    // line.
                    int typeNameStart = (newKeywordIndex + CSharpKeywords.New.Length);

                    string delegateTypeName = IdentifierHelper.GetWordAfter(line, typeNameStart);
                    int afterTypeName = StringHelper.IndexOf(line, delegateTypeName, typeNameStart) + delegateTypeName.Length;
                    if (StringHelper.NextChar(line, afterTypeName) == '<')
                    {
                        int angleStart = line.IndexOf('<', afterTypeName);
                        int angleEnd = BracketHelper.FindClosingAngleBracket(line, angleStart);
                        if (angleEnd > -1)
                        {
                            genericArgCount = GenericArguments.CountTypeArguments(line.Substring(angleStart, 1 + angleEnd - angleStart));
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // The heuristics are tried in order, and the first hit wins: a known delegate
                    // type with that arity, a type name ending in "EventHandler", or an argument
                    // that is a method in scope.
                    if (TypeNameConversion.IsDelegateType(delegateTypeName, genericArgCount))
                        return true;
                    if (StringHelper.EndsWith(delegateTypeName, "EventHandler"))
                        return true;

                    if (UserSymbolTracker.Instance.IsMethodInScope(lambdaParameters))
                        return true;

                    // The argument is also accepted when it ends with the last word of the left
                    // side.
                    string lastSegment = IdentifierHelper.GetWordBefore(lhs, -1);
                    if (StringHelper.EndsWith(lambdaParameters, lastSegment))
                        return true;

                    // Past-tense event names are trimmed. For "Clicked", the code tries "Click"
                    // (two letters off) and "Clicke" (one off), so an argument "OnClick" matches.
                    if (StringHelper.EndsWith(lastSegment, "ed") && lastSegment.Length > 2 && (StringHelper.EndsWith(lambdaParameters, lastSegment.Substring(0, lastSegment.Length - 2)) || StringHelper.EndsWith(lambdaParameters, lastSegment.Substring(0, lastSegment.Length - 1))))
                        return true;
                }
            }
        }
        else
        {
            operatorIndex = StringHelper.IndexOfCode(line, assignmentOperator, 0, true);
            // The bare shape requires text after the operator, and the operator must not sit
            // inside round brackets.
            if (operatorIndex > -1 && operatorIndex + assignmentOperator.Length < line.Length && !BracketHelper.IsInsideBrackets(line, operatorIndex, BracketKind.Round))
            {
                // The operator's own '=' is at operatorIndex + 1, so any earlier '=' means another
                // assignment comes first, as in "a = b += c", and the line is rejected.
                if (line.IndexOf('=') < operatorIndex + 1)
                    return false;
                string rightSide = line.Substring(operatorIndex + assignmentOperator.Length).Trim();
                // Loose matching accepts a bare identifier before the delegate-type check can
                // reject it.
                if (allowLooseMatch && IdentifierHelper.IsIdentifier(rightSide))
                    return true;
                string declaredType;
                string typeArguments;
                string declaredName;
                if (TypeNameHelper.TryGetExpressionType(line.Substring(0, operatorIndex).Trim(), out declaredType, out typeArguments, out declaredName, false, false) && TypeNameConversion.IsDelegateType(declaredType, GenericArguments.CountTypeArguments(typeArguments)))
                    return false;
                if (IsLambdaStart(rightSide))
                    return true;

                // Covers a parenthesized group followed by text that starts a lambda.
                if (StringHelper.StartsWith(rightSide, '('))
                {
                    int closeIndex = BracketHelper.FindClosingBracket(rightSide, 0);
                    if (closeIndex > -1 && closeIndex + 1 < rightSide.Length && IsLambdaStart(rightSide.Substring(closeIndex + 1).TrimStart()))
                        return true;
                }

                string handlerName = IdentifierHelper.GetWordAfter(rightSide, 0);
                // The right side must be one word, optionally followed by ';', spaces or ')'; for
                // example, "OnClick);" trims down to "OnClick".
                if (handlerName.Length > 0 && handlerName == rightSide.TrimEnd(';', ' ', ')'))
                {
                    if (UserSymbolTracker.Instance.IsMethodInScope(handlerName) && !DeclarationAnalyzer.IsDelegateVariable(handlerName))
                        return true;

                    // The unconfirmed path needs a notes builder, needs the
                    // PossibleButUnconfirmedEventWireup flag to be reported, and needs a handler
                    // that is not a tracked delegate variable.
                    if (notes != null && Notes.IsReported(ControlFlags.PossibleButUnconfirmedEventWireup) && !UserSymbolTracker.Instance.IsDelegateVariable(handlerName))
                    {
                        string eventName = line.Substring(0, operatorIndex).Trim();

                        bool endsWithEvent = StringHelper.EndsWith(eventName, "Event");
                        bool isEventHandlerType = !endsWithEvent && StringHelper.EndsWith(handlerName, "EventHandler");
                        // && binds tighter than ||, so an event expression containing ".On"
                        // qualifies by itself, whatever the other conditions are.
                        bool looksLikeOnMethod =
                            !endsWithEvent && !isEventHandlerType && handlerName.Contains(eventName) && StringHelper.StartsWith(eventName, "On") ||
                            eventName.Contains(".On");

                        // On a match the line itself is not converted. Instead, the equivalent
                        // statement is appended to notes as a line comment on a new line with the
                        // same indent.
                        if (endsWithEvent | isEventHandlerType | looksLikeOnMethod)
                        {
                            Notes.AddComment(notes, ControlFlags.PossibleButUnconfirmedEventWireup);
                            string parsedEvent, parsedHandler;
                            bool parsedIsLambda;
                            int parsedStart, parsedEnd;

                            ParseWireup(line, HandlerStatementType.AddHandlerStatement, out parsedEvent, out parsedHandler, out parsedIsLambda, out parsedStart, out parsedEnd);

                            if (parsedIsLambda)
                            {
                                notes.Append("\r\n" + StringHelper.GetIndent(line) + CodeComments.LineCommentToken + handlerKeyword + " " + parsedEvent + ", " + parsedHandler);
                            }
                            else
                            {
                                notes.Append("\r\n" + StringHelper.GetIndent(line) + CodeComments.LineCommentToken + handlerKeyword + " " + parsedEvent + ", " + VBKeywords.AddressOf + " " + parsedHandler);
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Matches text that begins with "Function" or "Sub", optionally preceded by "async" and/or an
    /// opening parenthesis, for eight prefixes in all.
    /// </summary>
    private static bool IsLambdaStart(string text)
    {
        return StringHelper.StartsWithAt(text, 0, "Function", false, true) || StringHelper.StartsWithAt(text, 0, "(Function", false, true) || StringHelper.StartsWithAt(text, 0, "async Function", false, false) || StringHelper.StartsWithAt(text, 0, "(async Function", false, false) || StringHelper.StartsWithAt(text, 0, "Sub", false, true) || StringHelper.StartsWithAt(text, 0, "(Sub", false, true) || StringHelper.StartsWithAt(text, 0, "async Sub", false, false) || StringHelper.StartsWithAt(text, 0, "(async Sub", false, false);
    }

    /// <summary>
    /// Outputs start as empty strings, false and -1, and stay that way when no shape matches.
    /// startIndex is where the event text begins, and endIndex is the inclusive end of the range
    /// that the convert methods replace.
    /// </summary>
    public static void ParseWireup(string line, HandlerStatementType statementKind, out string eventName, out string handler, out bool isLambda, out int startIndex, out int endIndex)
    {
        eventName = "";
        handler = "";
        isLambda = false;
        startIndex = -1;
        endIndex = -1;
        string assignmentOperator;
        if (statementKind == HandlerStatementType.AddHandlerStatement)
        {
            assignmentOperator = "+=";
        }
        else
        {
            assignmentOperator = "-=";
        }

        int index;
        // Same four spellings as in IsEventWireup, here built with VBKeywords.New.
        index = StringHelper.IndexOfCode(line, assignmentOperator + " " + VBKeywords.New, 0, true);
        if (index == -1)
            index = StringHelper.IndexOfCode(line, assignmentOperator + VBKeywords.New, 0, true);
        if (index == -1)
            index = StringHelper.IndexOfCode(line, assignmentOperator + " (" + VBKeywords.New, 0, true);
        if (index == -1)
            index = StringHelper.IndexOfCode(line, assignmentOperator + "(" + VBKeywords.New, 0, true);
        if (index > -1)
        {
            eventName = line.Substring(0, index).Trim();
            // startIndex is taken before the event name is normalized, so it points at the text as
            // it appears in the line.
            startIndex = StringHelper.LastIndexOf(line, eventName, index);
            // Names with more than one dot lose their Me. and MyBase. qualifiers. A name with no
            // dot that is not a local gets a Me. prefix; for example, "Click" becomes "Me.Click".
            if (StringHelper.CountChar(eventName, '.') > 1)
            {
                eventName = StringHelper.ReplaceWord(eventName, VBKeywords.Me + ".", "", false, true);
                eventName = StringHelper.ReplaceWord(eventName, VBKeywords.MyBase + ".", "", false, true);
            }
            else if (StringHelper.CountChar(eventName, '.') == 0 && !UserSymbolTracker.Instance.IsLocalInScope(eventName))
            {
                eventName = VBKeywords.Me + "." + eventName;
            }

            int newKeywordIndex = StringHelper.IndexOfWord(line, VBKeywords.New, index, true);

            int parenIndex = line.IndexOf('(', newKeywordIndex);
            if (parenIndex > -1)
            {
                // Skips a "(Of ...)" type list so that parenIndex lands on the constructor
                // arguments; if the list is unclosed, parenIndex stays on it.
                if (StringHelper.StartsWithAt(line, parenIndex, "(Of ", false, true))
                {
                    int typeArgsEnd = BracketHelper.FindClosingBracket(line, parenIndex);
                    if (typeArgsEnd > -1)
                    {
                        parenIndex = line.IndexOf('(', typeArgsEnd + 1);
                    }
                }

                if (parenIndex > -1)
                {
                    int closeParenIndex = BracketHelper.FindClosingBracket(line, parenIndex);
                    endIndex = closeParenIndex;
                    if (closeParenIndex > -1)
                    {
                        // When a '.' follows the closing bracket, the constructor call is followed
                        // by member access. The handler then becomes everything from the keyword
                        // onward, and the replaced range extends to the end of the line.
                        if (closeParenIndex < line.Length && StringHelper.NextChar(line, closeParenIndex + 1) == '.')
                        {
                            handler = line.Substring(newKeywordIndex);
                            endIndex = line.Length - 1;
                        }
                        else
                        {
                            handler = BracketHelper.GetTrimmedContents(line, parenIndex, closeParenIndex);
                        }
                    }
                    else
                    {
                        // Without a closing bracket, the handler is the rest of the line from '('
                        // and endIndex stays -1.
                        handler = line.Substring(parenIndex);
                    }

                    handler = StringHelper.ReplaceWord(handler, VBKeywords.Me + ".", "", false, true);

                    // A lambda returns early, skipping nothing further, since the range is already
                    // set.
                    if (IsLambdaStart(handler))
                    {
                        isLambda = true;
                        return;
                    }
                }
            }
        }
        else
        {
            index = StringHelper.IndexOfCode(line, assignmentOperator, 0, true);
            if (index > -1 && index + assignmentOperator.Length < line.Length)
            {
                string rightSide = line.Substring(index + assignmentOperator.Length).Trim();
                // The bare shape accepts, in order: an identifier, a lambda, a parenthesized group
                // followed by a lambda, or a leading word that is a method in scope.
                if (IdentifierHelper.IsIdentifier(rightSide))
                {
                    eventName = line.Substring(0, index).Trim();
                    handler = rightSide;
                }
                else if (IsLambdaStart(rightSide))
                {
                    isLambda = true;
                    eventName = line.Substring(0, index).Trim();
                    handler = rightSide;
                }
                else if (StringHelper.StartsWith(rightSide, '('))
                {
                    int closeIndex = BracketHelper.FindClosingBracket(rightSide, 0);
                    if (closeIndex > -1 && closeIndex + 1 < rightSide.Length && IsLambdaStart(rightSide.Substring(closeIndex + 1).TrimStart()))
                    {
                        isLambda = true;
                        eventName = line.Substring(0, index).Trim();
                        handler = rightSide;
                    }
                }
                else
                {
                    string method;
                    method = IdentifierHelper.GetWordAfter(rightSide, 0);
                    if (UserSymbolTracker.Instance.IsMethodInScope(method))
                    {
                        // When the operator sits inside round brackets, only the expression just
                        // before it is the event, not the whole prefix.
                        if (BracketHelper.IsInsideBrackets(line, index, BracketKind.Round))
                        {
                            eventName = ExpressionHelper.GetPrecedingExpression(line, index, ExpressionOptions.None).Trim();
                        }
                        else
                        {
                            eventName = line.Substring(0, index).Trim();
                        }

                        handler = method;
                        handler = StringHelper.ReplaceWord(handler, VBKeywords.Me + ".", "", false, true);
                    }
                }

                startIndex = StringHelper.LastIndexOf(line, eventName, index);
                // endIndex is the last character of the handler's first occurrence after the
                // operator. For example, with the operator at 10 and "OnClick" found at 13,
                // endIndex is 19.
                endIndex = StringHelper.IndexOf(line, handler, index) + handler.Length - 1;
                // Same qualifier normalization as the constructor branch, applied after the
                // indices so that they refer to the original text.
                if (StringHelper.CountChar(eventName, '.') > 1)
                {
                    eventName = StringHelper.ReplaceWord(eventName, VBKeywords.Me + ".", "", false, true);
                    eventName = StringHelper.ReplaceWord(eventName, VBKeywords.MyBase + ".", "", false, true);
                    return;
                }
                else if (StringHelper.CountChar(eventName, '.') == 0 && !UserSymbolTracker.Instance.IsLocalInScope(eventName))
                {
                    eventName = VBKeywords.Me + "." + eventName;
                }
            }
        }
    }
}
