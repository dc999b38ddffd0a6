using System;
using System.Collections.Generic;
using System.Text;

internal static class LambdaConverter
{
    private const string LambdaTokenPrefix = "LambdaBodyToken";
    private static readonly Dictionary<string, List<string>> lambdaBodies = new Dictionary<string, List<string>>();
    private static int lambdaCount;

    public static void Reset()
    {
        lambdaCount = 0;
        lambdaBodies.Clear();
    }

    public static void ConvertInlineLambdas(ref string line, bool isStatement, Copyright_LorriVik_g3891 converter)
    {
        int arrowIndex = -1;
        while ((arrowIndex = _g2590.Copyright_LorriVik_g2641(line, "=>", arrowIndex + 1, true)) > -1)
        {
            if (App.IsCancelled) return;

            int bodyStart = arrowIndex + "=>".Length;
            if (bodyStart == line.Length || line.Substring(bodyStart).Trim().Length == 0) return;

            string lambdaKeyword = "";
            if (_g372.Copyright_LorriVik_g391(line, arrowIndex, _g370.Round))
            {
                int openIndex = _g372._g379(line, arrowIndex, _g370.Round);
                if (openIndex - 1 < line.Length && _g2590._g2657(line, openIndex - 1) == ')')
                {
                    int typeArgsEnd = line.LastIndexOf(')', openIndex - 1);
                    int typeArgsStart = _g372._g385(line, typeArgsEnd);
                    if (typeArgsStart > -1 && _g2590._g2618(line, typeArgsStart, "(Of ", false, true))
                    {
                        string typeArgs = line.Substring(typeArgsStart, 1 + typeArgsEnd - typeArgsStart);
                        string typeName = _g2189.Copyright_LorriVik_g2196(line.Substring(0, typeArgsStart).TrimEnd(), -1);
                        if (typeName.Length > 0)
                        {
                            int typeIndex = Copyright_LorriVik_g2566._g2579(line, typeName, typeArgsStart - 1);
                            if (_g2590._g2619(line, typeIndex - 1, "New", true, true))
                            {
                                if (_g4198._g3630(typeName, _g2163._g2172(typeArgs)))
                                    lambdaKeyword = _g3367._g3457;
                                else if (typeName == "Func")
                                    lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                                else if (typeName == "Action")
                                    lambdaKeyword = _g3367._g3457;
                            }
                        }
                    }
                }
                else
                {
                    string calleeName = _g2189.Copyright_LorriVik_g2196(line.Substring(0, openIndex).TrimEnd(), -1);
                    if (calleeName.Length > 0)
                    {
                        int calleeIndex = Copyright_LorriVik_g2566._g2579(line, calleeName, openIndex - 1);
                        if (_g2590._g2619(line, calleeIndex - 1, "New", true, true))
                        {
                            if (_g4198._g3630(calleeName, 0))
                                lambdaKeyword = _g3367._g3457;
                            else if (calleeName == "Action")
                                lambdaKeyword = _g3367._g3457;
                        }
                        else if (calleeName[0] != '.')
                        {
                            string arguments = _g372._g378(line, openIndex);
                            if (arguments.Length > 0)
                            {
                                int argumentPosition = -1;
                                string prefix = line.Substring(0, openIndex + 1);
                                string[] argumentList = _g2590.Copyright_LorriVik_g2636(arguments, ',', false);
                                for (int i = 0; i < argumentList.Length; i++)
                                {
                                    if (i > 0)
                                        prefix += ", ";
                                    prefix += argumentList[i];
                                    if (prefix.Length > arrowIndex)
                                    {
                                        argumentPosition = i;
                                        break;
                                    }
                                }
                                if (argumentPosition != -1 && (_g4130.Copyright_LorriVik_g3616.Copyright_LorriVik_g3631(calleeName, argumentPosition) ||
                                    _g3615.Copyright_LorriVik_g3616.Copyright_LorriVik_g3631(calleeName, argumentPosition, _g3748.Copyright_LorriVik_g3616._g2493())))
                                {
                                    lambdaKeyword = _g3367._g3457;
                                }
                            }
                        }
                        else if (_g2590._g2619(line, calleeIndex - 1, "Return", true, true))
                        {
                            lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                        }
                    }
                }
            }

            if (isStatement && lambdaKeyword.Length == 0)
            {
                // Single statement Lambda:
                string firstWord = _g2189._g2199(line, 0);
                if (firstWord.Length > 0)
                {
                    int wordEnd = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, firstWord) + firstWord.Length;
                    _g2590._g2655(line, wordEnd);
                    string genericArgs;
                    if (_g2590._g2618(line, wordEnd, "(Of ", true, true))
                    {
                        int genericOpen = line.IndexOf('(', wordEnd);
                        int genericClose = _g372._g380(line, genericOpen);
                        if (genericClose > -1)
                            genericArgs = line.Substring(genericOpen, 1 + genericClose - genericOpen);
                        else
                            genericArgs = "";
                    }
                    else
                        genericArgs = "";

                    if (_g2590._g2618(line, 0, firstWord + " ", true, true) && _g4198._g3630(firstWord, _g2163._g2172(genericArgs)))
                    {
                        lambdaKeyword = _g3367._g3457;
                    }
                }
            }

            if (lambdaKeyword.Length == 0)
            {
                string bodyHead = _g2753._g2812(line, bodyStart - 1, Copyright_LorriVik_g2751.None).Trim();
                if (bodyHead.Length > 0)
                {
                    if (bodyHead == "await")
                    {
                        int awaitIndex = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, "await", bodyStart);
                        bodyHead = _g2753._g2812(line, awaitIndex + "await".Length, Copyright_LorriVik_g2751.None).Trim();
                    }

                    if (bodyHead == "Return")
                        lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                    else if (Copyright_LorriVik_g2566._g2574(bodyHead, ".Dispose()"))
                        lambdaKeyword = _g3367._g3457;
                    else if (Copyright_LorriVik_g2566._g2574(bodyHead, "++") || Copyright_LorriVik_g2566._g2574(bodyHead, "--"))
                        lambdaKeyword = _g3367._g3457;
                    else if (bodyHead == "default")
                    {
                        lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                        int defaultIndex = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, "default", bodyStart);
                        line = Copyright_LorriVik_g2566._g2568(line, defaultIndex, "default".Length, "Nothing");
                    }
                    else if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(bodyHead, _g3367.Copyright_LorriVik_g861 + " "))
                    {
                        int headParen = bodyHead.IndexOf('(');
                        if (headParen > -1)
                        {
                            int headParenClose = _g372._g380(bodyHead, headParen);
                            if (headParenClose > -1 && headParenClose < bodyHead.Length - 1 && bodyHead[headParenClose + 1] == '.')
                            {
                                string memberName = bodyHead.Substring(headParenClose + 2);
                                if (_g4130.Copyright_LorriVik_g3616._g2742(memberName))
                                    lambdaKeyword = _g3367._g3457;
                                else if (_g3530._g3543(memberName))
                                    lambdaKeyword = _g3367._g3457;
                            }
                        }
                        else
                            lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                    }
                    else
                    {
                        if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(bodyHead, "await "))
                        {
                            int afterAwait = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(bodyHead, "await") + "await".Length;
                            bodyHead = _g2753._g2812(bodyHead, afterAwait, Copyright_LorriVik_g2751.None).Trim();
                        }

                        if (IsVoidCall(bodyHead, _g3748.Copyright_LorriVik_g3616._g2493()))
                        {
                            lambdaKeyword = _g3367._g3457;
                        }
                    }

                    if (lambdaKeyword.Length == 0)
                    {
                        if (_g2590._g2657(line, arrowIndex - 1) != ')')
                        {
                            string parameterName = _g2189.Copyright_LorriVik_g2196(line, arrowIndex - 1);
                            if (_g2590._g2618(line, bodyStart, parameterName, true, true))
                            {
                                int parameterEnd = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(line, parameterName, arrowIndex) + parameterName.Length;
                                char nextChar = _g2590._g2655(line, parameterEnd);
                                if (nextChar == ')' || nextChar == ',')
                                    lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                            }
                        }

                        if (lambdaKeyword.Length == 0)
                        {
                            int callParen = bodyHead.IndexOf('(');
                            if (callParen > -1)
                            {
                                string methodName, methodTypeArgs, methodQualifier;
                                if (Copyright_LorriVik_g3076._g143(bodyHead.Substring(0, callParen).TrimEnd(), out methodName, out methodTypeArgs, out methodQualifier, false, false))
                                {
                                    if (_g4198._g3630(methodName, _g2163._g2172(methodTypeArgs)))
                                        lambdaKeyword = _g3367._g3457;
                                    else
                                        lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                                }
                                else
                                    lambdaKeyword = _g3367.Copyright_LorriVik_g551;
                            }
                            else
                            {
                                lambdaKeyword = _g3367.Copyright_LorriVik_g551; // a plain expression is a Function, unless it is an assignment

                                string body = line.Substring(bodyStart).Trim();
                                if (body.Length > bodyHead.Length)
                                {
                                    string afterHead = body.Substring(bodyHead.Length).TrimStart();
                                    if (afterHead.IndexOf('=') > -1)
                                    {
                                        if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(afterHead, "+="))
                                        {
                                            string handlerStatement = body.TrimEnd(')');
                                            string originalStatement = handlerStatement;
                                            if (_g1209._g659(handlerStatement, _g647.AddHandlerStatement, converter._g3917, null))
                                            {
                                                bool converted;
                                                _g1209.Copyright_LorriVik_g1211(ref handlerStatement, converter, null, out converted);
                                                line = _g2590._g2635(line, originalStatement, handlerStatement, false, true);
                                            }

                                            lambdaKeyword = _g3367._g3457;
                                        }
                                        else if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(afterHead, "-="))
                                        {
                                            string removeStatement = body.TrimEnd(')');
                                            string originalRemove = removeStatement;
                                            if (_g1209._g659(removeStatement, _g647.RemoveHandlerStatement, converter._g3917, null))
                                            {
                                                _g1209._g1210(ref removeStatement);
                                                line = _g2590._g2635(line, originalRemove, removeStatement, false, true);
                                            }

                                            lambdaKeyword = _g3367._g3457;
                                        }
                                        else if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(afterHead, "*=") || Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(afterHead, "/="))
                                            lambdaKeyword = _g3367._g3457;
                                        else if (Copyright_LorriVik_g2566._g2570(afterHead, '=') && !Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(afterHead, "=="))
                                            lambdaKeyword = _g3367._g3457;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                    lambdaKeyword = _g3367.Copyright_LorriVik_g551;
            }

            // Parenthesized parameter list
            if (_g2590._g2657(line, arrowIndex - 1) == ')')
            {
                int closeIndex = line.LastIndexOf(')', arrowIndex);
                int openIndex = _g372._g385(line, closeIndex);
                if (openIndex > -1)
                {
                    string parameters = GetLambdaParameters(line, openIndex, -1);

                    if (_g2590._g2619(line, openIndex - 1, "async", false, true))
                    {
                        line = line.Insert(openIndex, " ");
                        openIndex++;
                        closeIndex++;
                        arrowIndex++;
                    }
                    line = Copyright_LorriVik_g2566._g2568(line, openIndex, 2 + arrowIndex - openIndex, lambdaKeyword + "(" + parameters + ") ");

                    if (_g372.Copyright_LorriVik_g391(line, arrowIndex, _g370.Round))
                    {
                        line = _g2590._g2633(line, ";)", ")", false, true);
                        line = _g2590._g2633(line, "; )", ")", false, true);
                        line = _g2590._g2633(line, ";,", ",", false, true);
                        line = _g2590._g2633(line, "; ,", ",", false, true);
                    }

                    _g2590._g2642(ref line);
                }
            }
            else
            {
                string parameterName = _g2189.Copyright_LorriVik_g2196(line, arrowIndex - 1);
                if (parameterName.Length > 0)
                {
                    int parameterIndex = Copyright_LorriVik_g2566._g2579(line, parameterName, arrowIndex);

                    if (parameterIndex > 0 && _g2590._g2619(line, parameterIndex - 1, "async", false, true))
                    {
                        line = line.Insert(parameterIndex, " ");
                        parameterIndex++;
                        arrowIndex++;
                    }
                    line = Copyright_LorriVik_g2566._g2568(line, parameterIndex, 2 + arrowIndex - parameterIndex, lambdaKeyword + "(" + parameterName.Trim() + ") ");

                    if (_g372.Copyright_LorriVik_g391(line, arrowIndex, _g370.Round))
                    {
                        line = _g2590._g2633(line, ";)", ")", false, true);
                        line = _g2590._g2633(line, "; )", ")", false, true);
                    }

                    _g2590._g2642(ref line);
                }
            }
        }
    }

    private static string GetLambdaParameters(string line, int openIndex, int parameterCount)
    {
        string parameterText = _g372._g377(line, openIndex);
        int convertedCount;
        string parameters;
        if (parameterText.Length > 0)
        {
            bool hasUntypedParameter = false;
            foreach (string parameter in _g2590.Copyright_LorriVik_g2636(parameterText, ',', false))
            {
                if (!parameter.Trim().Contains(" "))
                {
                    hasUntypedParameter = true;
                    break;
                }
            }

            if (hasUntypedParameter)
            {
                parameters = parameterText;
            }
            else
            {
                List<string> parameterNames;
                parameters = _g1242._g1244(parameterText, true, new List<string>(), out parameterNames, out convertedCount, "", false, false, true, parameterCount, false);
                parameters = _g2590._g2635(parameters, _g3367._g3374 + " ", "", true, true);
            }
        }
        else
            parameters = "";

        return parameters;
    }

    public static void ExtractLambdaBodies(ref string line, List<string> lines, int lineIndex, ref int position, Copyright_LorriVik_g3891 converter, StringBuilder output)
    {
        string arrow = "=>";
        int arrowIndex = -1;
        while ((arrowIndex = _g2590._g2639(line, arrow, arrowIndex + 1, true)) > -1)
        {
            int bodyStart = arrowIndex + arrow.Length;
            bool endsWithArrow = bodyStart == line.TrimEnd().Length;
            bool opensBlock = !endsWithArrow && bodyStart < line.Length && _g2590._g2655(line, bodyStart) == '{';

            if (App.IsCancelled) return;

            if (opensBlock)
            {
                //multi-statement Lambdas

                int braceIndex = line.IndexOf('{', bodyStart);
                int closeBrace = _g372._g380(line, braceIndex);
                if (closeBrace > -1)
                {
                    lambdaCount++;
                    string token = LambdaTokenPrefix + lambdaCount;
                    string body = line.Substring(braceIndex + 1, closeBrace - braceIndex - 1).Trim();
                    line = Copyright_LorriVik_g2566._g2568(line, braceIndex, 1 + closeBrace - braceIndex, token);

                    _g2217._g2252(ref body);
                    body = _g579._g598(body, out _, true, false, "", true);

                    List<string> bodyLines = new List<string>(_g2590._g2615(body));
                    List<string> blockLines = new List<string>();
                    string indent = _g2590.Copyright_LorriVik_g2611(line);
                    blockLines.Add(indent + "{");
                    foreach (string bodyLine in bodyLines)
                        blockLines.Add(indent + _g3332._g3343 + bodyLine);
                    blockLines.Add(indent + "}");

                    lambdaBodies.Add(token, blockLines);
                }
            }
            else if (endsWithArrow)
            {
                //Lambdas whose body starts on a following line

                List<string> lambdaLines = new List<string>();
                bool returnsNothing = false, returnsValue = false, awaitsValue = false;
                string joined = "";

                bool bodyReached = false;
                for (int index = lineIndex + 1; index < lines.Count; index++)
                {
                    string current = lines[index].TrimEnd();

                    // switch to skip out once encountered the lambda's actual method body
                    if (!bodyReached && _g2590._g2618(current, 0, '{', true))
                        bodyReached = true;

                    // need to skip conversions until reach the actual body of the lambda
                    if (bodyReached)
                    {
                        if (current.Length > 0 && !_g2590._g2618(current, 0, _g334._g337, true, true) && current.TrimStart()[0] != '#' && current != "ignore") //Skip line number comments, preprocessing directives, and "ignore"...
                        {
                            string comment;
                            _g334._g343(ref current, out comment);
                            if (App.IsCancelled) return;

                            _g624._g645(ref current, converter._g3913);
                            _g624._g645(ref current, converter._g3914);

                            ExtractLambdaBodies(ref current, lines, index, ref position, converter, output);

                            int joinedLength = joined.Length;
                            joined += current;

                            int openBrace = joined.IndexOf('{');
                            int closeBrace = _g372._g380(joined, openBrace);
                            if (closeBrace > -1)
                            {
                                lambdaCount++;
                                string token = LambdaTokenPrefix + lambdaCount;
                                bool isFunction;
                                if (returnsNothing)
                                    isFunction = false;
                                else if (returnsValue || awaitsValue)
                                    isFunction = true;
                                else
                                    isFunction = false;

                                ConvertLambdaHeader(ref line, isFunction, converter);


                                //Needed since the declaration line potentially includes other skipped through components:
                                int braceInLine = closeBrace - joinedLength;
                                if (braceInLine + 1 < current.Length)
                                    line = line + " " + token + current.Substring(braceInLine + 1);
                                else
                                    line = line + " " + token;

                                if (!_g650._g695(line) && !Copyright_LorriVik_g2566._g2573(line, ';'))
                                {
                                    for (int nextIndex = index + 1; nextIndex < lines.Count; )
                                    {
                                        string next = lines[nextIndex].TrimEnd();

                                        string nextComment = "";
                                        if (next.Length > 0 && !_g2590._g2618(next, 0, _g334._g337, true, true) && next.TrimStart()[0] != '#' && next != "ignore") //Skip line number comments, preprocessing directives, and "ignore"...
                                        {
                                            _g334._g343(ref next, out nextComment);
                                            if (App.IsCancelled) return;

                                            ExtractLambdaBodies(ref next, lines, nextIndex, ref position, converter, output);
                                        }

                                        line = line + next.TrimStart();
                                        lines.RemoveAt(nextIndex);

                                        if (Copyright_LorriVik_g2566._g2573(next, ';'))
                                            break;
                                    }
                                }

                                for (int removeIndex = index; removeIndex >= lineIndex + 1; removeIndex--)
                                    lines.RemoveAt(removeIndex);

                                if (comment.Length > 0)
                                    lambdaLines.Add(current.Substring(0, braceInLine + 1) + " " + _g334.Copyright_LorriVik_g336 + comment);
                                else
                                    lambdaLines.Add(current.Substring(0, braceInLine + 1));

                                lambdaBodies.Add(token, lambdaLines);
                                break;
                            }
                            else
                            {
                                if (comment.Length > 0)
                                    lambdaLines.Add(current + " " + _g334.Copyright_LorriVik_g336 + comment);
                                else
                                    lambdaLines.Add(current);

                                if (!returnsNothing && !returnsValue)
                                {
                                    if (_g2590._g2618(current, 0, _g3367._g872, true, true))
                                    {
                                        if (current.Trim().TrimEnd(';') == _g3367._g872)
                                            returnsNothing = true;
                                        else
                                            returnsValue = true;
                                    }
                                    else if (_g2590._g2618(current, 0, "await ", true, false))
                                    {
                                        int awaitEnd = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(current, "await") + "await".Length;
                                        if (IsVoidCall(_g2753._g2812(current, awaitEnd, Copyright_LorriVik_g2751.None).Trim(), _g3748.Copyright_LorriVik_g3616._g2493()))
                                            returnsNothing = true;
                                        else
                                            awaitsValue = true;
                                    }
                                }
                            }
                        }
                        else
                            lambdaLines.Add(current);
                    }
                    else
                        lambdaLines.Add(current);
                }
            }
        }
    }

    public static bool ExpandLambdaTokens(ref string line, StringBuilder output, Copyright_LorriVik_g3891 converter)
    {
        Stack<List<string>> expandedBodies = null;

        int tokenIndex;
        while ((tokenIndex = Copyright_LorriVik_g2566._g2579(line, LambdaTokenPrefix, line.Length - 1)) > -1)
        {
            if (App.IsCancelled) return false;

            string token = _g2189._g2198(line, tokenIndex);
            if (token.Length == 0) return false;
            if (!lambdaBodies.ContainsKey(token)) return false;

            string remainder;
            int tokenEnd = tokenIndex + token.Length;
            if (tokenEnd < line.Length)
                remainder = line.Substring(tokenEnd);
            else
                remainder = "";

            line = line.Substring(0, tokenIndex).TrimEnd();

            List<string> bodyLines = lambdaBodies[token];
            bool isFunction = false;
            if (Copyright_LorriVik_g2566._g2573(line, ')'))
            {
                int openIndex = _g372._g385(line, line.Length - 1);
                if (openIndex > -1 && _g2590._g2619(line, openIndex - 1, "Function", true, true))
                    isFunction = true;
            }

            ConvertLambdaBody(bodyLines, converter, isFunction, _g2590.Copyright_LorriVik_g2611(line));

            if (remainder.Length > 0)
                bodyLines[bodyLines.Count - 1] += remainder;

            if (expandedBodies == null)
                expandedBodies = new Stack<List<string>>();
            expandedBodies.Push(bodyLines);

            lambdaBodies.Remove(token);
        }

        if (expandedBodies != null)
        {
            if (line.Length > 0)
                output.Append("\r\n" + line);

            while (expandedBodies.Count > 0)
            {
                List<string> bodyLines = expandedBodies.Pop();
                for (int i = 0; i < bodyLines.Count; i++)
                    output.Append("\r\n" + bodyLines[i]);
            }

            return true;
        }
        else
            return false;
    }

    private static void ConvertLambdaBody(List<string> bodyLines, Copyright_LorriVik_g3891 converter, bool isFunction, string indent)
    {
        string source = "";
        for (int i = 0; i < bodyLines.Count; i++)
        {
            string bodyLine = bodyLines[i];
            if (i > 0)
                source += "\r\n";
            source += bodyLine;
        }

        _g2293._g2307();
        string converted = Copyright_LorriVik_g3891.Copyright_LorriVik_g3921(source, converter, isFunction, indent);
        converted = converted.TrimEnd().TrimStart('\n', '\r');

        bodyLines.Clear();
        bodyLines.AddRange(_g2590._g2615(converted));
    }

    private static bool ConvertLambdaHeader(ref string line, bool isFunction, Copyright_LorriVik_g3891 converter)
    {
        if (Copyright_LorriVik_g2566._g2574(line, "=>"))
        {
            int arrowIndex = Copyright_LorriVik_g2566._g2579(line, "=>");

            int openIndex, closeIndex;
            if (_g2590._g2657(line, arrowIndex - 1) == ')')
            {
                closeIndex = line.LastIndexOf(')', arrowIndex - 1);
                openIndex = _g372._g385(line, closeIndex);
                if (openIndex == -1)
                    return false;

                if (_g2590._g2619(line, openIndex - 1, "async", false, true))
                {
                    line = line.Insert(openIndex, " ");
                    openIndex++;
                }
            }
            else
            {
                string parameterName = _g2189.Copyright_LorriVik_g2196(line, arrowIndex - 1);
                int parameterIndex = Copyright_LorriVik_g2566._g2579(line, parameterName, arrowIndex);

                if (parameterIndex > 0 && _g2590._g2619(line, parameterIndex - 1, "async", false, true))
                {
                    line = line.Insert(parameterIndex, " ");
                    parameterIndex++;
                }
                line = Copyright_LorriVik_g2566._g2568(line, parameterIndex, parameterName.Length, "(" + parameterName + ")");

                openIndex = parameterIndex;
                closeIndex = line.IndexOf(')', openIndex + 1);
            }

            if (closeIndex > -1)
            {
                string parameters = GetLambdaParameters(line, openIndex, converter._g3912.Count);

                line = line.Substring(0, openIndex) + (isFunction ? _g3367.Copyright_LorriVik_g551 : _g3367._g3457) + "(" + parameters + ")";

                return true;
            }
        }
        return false;
    }

    private static bool IsVoidCall(string expression, string targetVersion)
    {
        return _g4130.Copyright_LorriVik_g3616._g3644(expression) || _g3530._g3543(expression) || _g3615.Copyright_LorriVik_g3616._g3644(expression, targetVersion);
    }
}
