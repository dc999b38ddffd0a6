using System.Text;

internal static class EventWireupConverter
{
    public static void ConvertRemoveHandler(ref string line)
    {
        string eventName, handler;
        bool isLambda;
        int start, end;
        ParseWireup(line, _g647.RemoveHandlerStatement, out eventName, out handler, out isLambda, out start, out end);
        if (isLambda)
        {
            line = _g2590.Copyright_LorriVik_g2611(line) + _g3367.Copyright_LorriVik_g3451 + " " + eventName + ", " + handler;
            return;
        }

        if (!_g4130.Copyright_LorriVik_g3616._g4179(eventName))
        {
            if (_g4130.Copyright_LorriVik_g3616._g4179(handler) && !_g4130.Copyright_LorriVik_g3616._g2722(handler))
            {
                line = Copyright_LorriVik_g2566._g2568(line, start, (1 + end) - start, _g3367.Copyright_LorriVik_g3451 + " " + eventName + ", " + handler);
                return;
            }

            line = Copyright_LorriVik_g2566._g2568(line, start, (1 + end) - start, _g3367.Copyright_LorriVik_g3451 + " " + eventName + ", " + _g3367._g3369 + " " + handler);
        }
    }

    public static void ConvertAddHandler(
        ref string line, Copyright_LorriVik_g3891 context,
        StringBuilder notes, out bool handled)
    {
        handled = false;
        if (context._g3917 && Options.Copyright_LorriVik_g3821._g3844)
        {
            _g2293.Copyright_LorriVik_g2316(_g573.InitializeComponentEventWireupsConvertedToHandles);
            _g2293._g2308(notes);
            handled = true;
            return;
        }

        string eventName, handler;
        bool isLambda;
        int start, end;
        ParseWireup(line, _g647.AddHandlerStatement, out eventName, out handler, out isLambda, out start, out end);

        if (isLambda)
        {
            line = _g2590.Copyright_LorriVik_g2611(line) + _g3367._g3368 + " " + eventName + ", " + handler;
            return;
        }

        if (!_g4130.Copyright_LorriVik_g3616._g4179(eventName) && !_g3615.Copyright_LorriVik_g3616._g3640(eventName))
        {
            if (_g4130.Copyright_LorriVik_g3616._g4179(handler) && !_g4130.Copyright_LorriVik_g3616._g2722(handler))
            {
                line = Copyright_LorriVik_g2566._g2568(line, start, (1 + end) - start, _g3367._g3368 + " " + eventName + ", " + handler);
                return;
            }

            line = Copyright_LorriVik_g2566._g2568(line, start, (1 + end) - start, _g3367._g3368 + " " + eventName + ", " + _g3367._g3369 + " " + handler);
        }
    }

    public static bool IsEventWireup(string line, _g647 statementKind, bool allowLooseMatch, StringBuilder notes = null)
    {
        int operatorIndex;
        string assignmentOperator;
        if (statementKind == _g647.AddHandlerStatement)
        {
            assignmentOperator = "+=";
        }
        else
        {
            assignmentOperator = "-=";
        }

        string handlerKeyword;
        if (statementKind == _g647.AddHandlerStatement)
        {
            handlerKeyword = _g3367._g3368;
        }
        else
        {
            handlerKeyword = _g3367.Copyright_LorriVik_g3451;
        }

        if (_g2590._g2639(line, assignmentOperator, 0, true) == -1)
            return false;

        operatorIndex = _g2590._g2639(line, assignmentOperator + " " + _g2217._g2253, 0, true);
        if (operatorIndex == -1)
            operatorIndex = _g2590._g2639(line, assignmentOperator + _g2217._g2253, 0, true);
        if (operatorIndex == -1)
            operatorIndex = _g2590._g2639(line, assignmentOperator + " (" + _g2217._g2253, 0, true);
        if (operatorIndex == -1)
            operatorIndex = _g2590._g2639(line, assignmentOperator + "(" + _g2217._g2253, 0, true);
        if (operatorIndex > -1)
        {
            int newKeywordIndex = _g2590.Copyright_LorriVik_g2641(line, _g2217._g2253, operatorIndex, true);

            int parenIndex = line.IndexOf('(', newKeywordIndex);

            if (parenIndex > -1)
            {
                int genericArgCount = 0;
                if (_g2590._g2618(line, parenIndex, "(Of ", false, true))
                {
                    int typeArgsEnd = _g372._g380(line, parenIndex);
                    if (typeArgsEnd > -1)
                    {
                        genericArgCount = _g2163._g2172(line.Substring(parenIndex, 1 + typeArgsEnd - parenIndex));
                        parenIndex = line.IndexOf('(', typeArgsEnd + 1);
                    }
                    else
                    {
                        return false;
                    }
                }

                int closeParenIndex = _g372._g380(line, parenIndex);
                if (closeParenIndex == -1)
                    return true;

                string lambdaParameters = _g372._g378(line, parenIndex, closeParenIndex);
                if (lambdaParameters.Length > 0)
                {
                    string lhs = line.Substring(0, operatorIndex).Trim();
                    string declaredType;
                    string typeArguments;
                    string declaredName;
                    if (Copyright_LorriVik_g3076._g143(lhs, out declaredType, out typeArguments, out declaredName, false, false) && _g4198._g228(declaredType, _g2163._g2172(typeArguments)))
                        return false;

                    if (allowLooseMatch)
                    {
                        if (_g2590.Copyright_LorriVik_g2636(lambdaParameters, ',', false).Length == 1)
                            return true;
                    }

                    int typeNameStart = (newKeywordIndex + _g832.Copyright_LorriVik_g861.Length);

                    string delegateTypeName = _g2189._g2199(line, typeNameStart);
                    int afterTypeName = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, delegateTypeName, typeNameStart) + delegateTypeName.Length;
                    if (_g2590._g2655(line, afterTypeName) == '<')
                    {
                        int angleStart = line.IndexOf('<', afterTypeName);
                        int angleEnd = _g372._g402(line, angleStart);
                        if (angleEnd > -1)
                        {
                            genericArgCount = _g2163._g2172(line.Substring(angleStart, 1 + angleEnd - angleStart));
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (_g4198._g228(delegateTypeName, genericArgCount))
                        return true;
                    if (Copyright_LorriVik_g2566._g2574(delegateTypeName, "EventHandler"))
                        return true;

                    if (_g4130.Copyright_LorriVik_g3616._g2743(lambdaParameters))
                        return true;

                    string lastSegment = _g2189._g2195(lhs, -1);
                    if (Copyright_LorriVik_g2566._g2574(lambdaParameters, lastSegment))
                        return true;

                    if (Copyright_LorriVik_g2566._g2574(lastSegment, "ed") && lastSegment.Length > 2 && (Copyright_LorriVik_g2566._g2574(lambdaParameters, lastSegment.Substring(0, lastSegment.Length - 2)) || Copyright_LorriVik_g2566._g2574(lambdaParameters, lastSegment.Substring(0, lastSegment.Length - 1))))
                        return true;
                }
            }
        }
        else
        {
            operatorIndex = _g2590._g2639(line, assignmentOperator, 0, true);
            if (operatorIndex > -1 && operatorIndex + assignmentOperator.Length < line.Length && !_g372.Copyright_LorriVik_g391(line, operatorIndex, _g370.Round))
            {
                if (line.IndexOf('=') < operatorIndex + 1)
                    return false;
                string rightSide = line.Substring(operatorIndex + assignmentOperator.Length).Trim();
                if (allowLooseMatch && _g2189._g2194(rightSide))
                    return true;
                string declaredType;
                string typeArguments;
                string declaredName;
                if (Copyright_LorriVik_g3076._g143(line.Substring(0, operatorIndex).Trim(), out declaredType, out typeArguments, out declaredName, false, false) && _g4198._g228(declaredType, _g2163._g2172(typeArguments)))
                    return false;
                if (IsLambdaStart(rightSide))
                    return true;

                if (Copyright_LorriVik_g2566._g2570(rightSide, '('))
                {
                    int closeIndex = _g372._g380(rightSide, 0);
                    if (closeIndex > -1 && closeIndex + 1 < rightSide.Length && IsLambdaStart(rightSide.Substring(closeIndex + 1).TrimStart()))
                        return true;
                }

                string handlerName = _g2189._g2199(rightSide, 0);
                if (handlerName.Length > 0 && handlerName == rightSide.TrimEnd(';', ' ', ')'))
                {
                    if (_g4130.Copyright_LorriVik_g3616._g2743(handlerName) && !_g650._g720(handlerName))
                        return true;

                    if (notes != null && _g2293._g2312(_g573.PossibleButUnconfirmedEventWireup) && !_g4130.Copyright_LorriVik_g3616._g4179(handlerName))
                    {
                        string eventName = line.Substring(0, operatorIndex).Trim();

                        bool endsWithEvent = Copyright_LorriVik_g2566._g2574(eventName, "Event");
                        bool isEventHandlerType = !endsWithEvent && Copyright_LorriVik_g2566._g2574(handlerName, "EventHandler");
                        bool looksLikeOnMethod =
                            !endsWithEvent && !isEventHandlerType && handlerName.Contains(eventName) && Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(eventName, "On") ||
                            eventName.Contains(".On");

                        if (endsWithEvent | isEventHandlerType | looksLikeOnMethod)
                        {
                            _g2293._g2317(notes, _g573.PossibleButUnconfirmedEventWireup);
                            string parsedEvent, parsedHandler;
                            bool parsedIsLambda;
                            int parsedStart, parsedEnd;

                            ParseWireup(line, _g647.AddHandlerStatement, out parsedEvent, out parsedHandler, out parsedIsLambda, out parsedStart, out parsedEnd);

                            if (parsedIsLambda)
                            {
                                notes.Append("\r\n" + _g2590.Copyright_LorriVik_g2611(line) + _g334.Copyright_LorriVik_g336 + handlerKeyword + " " + parsedEvent + ", " + parsedHandler);
                            }
                            else
                            {
                                notes.Append("\r\n" + _g2590.Copyright_LorriVik_g2611(line) + _g334.Copyright_LorriVik_g336 + handlerKeyword + " " + parsedEvent + ", " + _g3367._g3369 + " " + parsedHandler);
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    private static bool IsLambdaStart(string text)
    {
        return _g2590._g2618(text, 0, "Function", false, true) || _g2590._g2618(text, 0, "(Function", false, true) || _g2590._g2618(text, 0, "async Function", false, false) || _g2590._g2618(text, 0, "(async Function", false, false) || _g2590._g2618(text, 0, "Sub", false, true) || _g2590._g2618(text, 0, "(Sub", false, true) || _g2590._g2618(text, 0, "async Sub", false, false) || _g2590._g2618(text, 0, "(async Sub", false, false);
    }

    public static void ParseWireup(string line, _g647 statementKind, out string eventName, out string handler, out bool isLambda, out int startIndex, out int endIndex)
    {
        eventName = "";
        handler = "";
        isLambda = false;
        startIndex = -1;
        endIndex = -1;
        string assignmentOperator;
        if (statementKind == _g647.AddHandlerStatement)
        {
            assignmentOperator = "+=";
        }
        else
        {
            assignmentOperator = "-=";
        }

        int index;
        index = _g2590._g2639(line, assignmentOperator + " " + _g3367.Copyright_LorriVik_g861, 0, true);
        if (index == -1)
            index = _g2590._g2639(line, assignmentOperator + _g3367.Copyright_LorriVik_g861, 0, true);
        if (index == -1)
            index = _g2590._g2639(line, assignmentOperator + " (" + _g3367.Copyright_LorriVik_g861, 0, true);
        if (index == -1)
            index = _g2590._g2639(line, assignmentOperator + "(" + _g3367.Copyright_LorriVik_g861, 0, true);
        if (index > -1)
        {
            eventName = line.Substring(0, index).Trim();
            startIndex = Copyright_LorriVik_g2566._g2579(line, eventName, index);
            if (_g2590._g2653(eventName, '.') > 1)
            {
                eventName = _g2590._g2635(eventName, _g3367._g3429 + ".", "", false, true);
                eventName = _g2590._g2635(eventName, _g3367._g3433 + ".", "", false, true);
            }
            else if (_g2590._g2653(eventName, '.') == 0 && !_g4130.Copyright_LorriVik_g3616._g2704(eventName))
            {
                eventName = _g3367._g3429 + "." + eventName;
            }

            int newKeywordIndex = _g2590.Copyright_LorriVik_g2641(line, _g3367.Copyright_LorriVik_g861, index, true);

            int parenIndex = line.IndexOf('(', newKeywordIndex);
            if (parenIndex > -1)
            {
                if (_g2590._g2618(line, parenIndex, "(Of ", false, true))
                {
                    int typeArgsEnd = _g372._g380(line, parenIndex);
                    if (typeArgsEnd > -1)
                    {
                        parenIndex = line.IndexOf('(', typeArgsEnd + 1);
                    }
                }

                if (parenIndex > -1)
                {
                    int closeParenIndex = _g372._g380(line, parenIndex);
                    endIndex = closeParenIndex;
                    if (closeParenIndex > -1)
                    {
                        if (closeParenIndex < line.Length && _g2590._g2655(line, closeParenIndex + 1) == '.')
                        {
                            handler = line.Substring(newKeywordIndex);
                            endIndex = line.Length - 1;
                        }
                        else
                        {
                            handler = _g372._g378(line, parenIndex, closeParenIndex);
                        }
                    }
                    else
                    {
                        handler = line.Substring(parenIndex);
                    }

                    handler = _g2590._g2635(handler, _g3367._g3429 + ".", "", false, true);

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
            index = _g2590._g2639(line, assignmentOperator, 0, true);
            if (index > -1 && index + assignmentOperator.Length < line.Length)
            {
                string rightSide = line.Substring(index + assignmentOperator.Length).Trim();
                if (_g2189._g2194(rightSide))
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
                else if (Copyright_LorriVik_g2566._g2570(rightSide, '('))
                {
                    int closeIndex = _g372._g380(rightSide, 0);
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
                    method = _g2189._g2199(rightSide, 0);
                    if (_g4130.Copyright_LorriVik_g3616._g2743(method))
                    {
                        if (_g372.Copyright_LorriVik_g391(line, index, _g370.Round))
                        {
                            eventName = _g2753.Copyright_LorriVik_g2811(line, index, Copyright_LorriVik_g2751.None).Trim();
                        }
                        else
                        {
                            eventName = line.Substring(0, index).Trim();
                        }

                        handler = method;
                        handler = _g2590._g2635(handler, _g3367._g3429 + ".", "", false, true);
                    }
                }

                startIndex = Copyright_LorriVik_g2566._g2579(line, eventName, index);
                endIndex = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, handler, index) + handler.Length - 1;
                if (_g2590._g2653(eventName, '.') > 1)
                {
                    eventName = _g2590._g2635(eventName, _g3367._g3429 + ".", "", false, true);
                    eventName = _g2590._g2635(eventName, _g3367._g3433 + ".", "", false, true);
                    return;
                }
                else if (_g2590._g2653(eventName, '.') == 0 && !_g4130.Copyright_LorriVik_g3616._g2704(eventName))
                {
                    eventName = _g3367._g3429 + "." + eventName;
                }
            }
        }
    }
}
