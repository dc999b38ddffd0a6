/*
 * Rewrites C#-style lambdas on a line into Sub or Function lambdas. The keyword comes from the
 * call the lambda is passed to, from the body's leading expression, or from the statements inside
 * a block. ExtractLambdaBodies cuts out each brace-delimited body, puts a unique token in its
 * place and keeps its lines in a static dictionary. When such a body starts on a later line, it
 * also pulls in and removes those lines from the shared line list. ConvertInlineLambdas rewrites
 * the arrow heads on a single line, and ExpandLambdaTokens later swaps each token for its
 * converted body, writing the head line and the bodies to the output.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class LambdaConverter
{
    /// <summary>
    /// A token is this prefix followed by the running counter, for example LambdaBodyToken3;
    /// ExpandLambdaTokens finds tokens by searching the line for this prefix and then reading the
    /// whole identifier.
    /// </summary>
    private const string LambdaTokenPrefix = "LambdaBodyToken";
    /// <summary>
    /// Maps each token to the lines of the body it replaced. ExtractLambdaBodies adds entries and
    /// ExpandLambdaTokens removes them as they are emitted. Dictionary.Add throws on a repeated
    /// key, so tokens must stay unique while entries remain.
    /// </summary>
    private static readonly Dictionary<string, List<string>> lambdaBodies = new Dictionary<string, List<string>>();
    /// <summary>
    /// Only ever incremented between resets, which keeps each token string distinct from earlier
    /// ones still held in lambdaBodies.
    /// </summary>
    private static int lambdaCount;

    /// <summary>
    /// Clears the counter and the stored bodies together; resetting only the counter would let a
    /// new token collide with a leftover key and make Dictionary.Add throw.
    /// </summary>
    public static void Reset()
    {
        lambdaCount = 0;
        lambdaBodies.Clear();
    }

    /// <summary>
    /// Visits each arrow on the line from left to right and picks Sub or Function for it. It then
    /// replaces the parameter list and arrow with that keyword and the parameters in parentheses,
    /// leaving the body text in place.
    /// </summary>
    public static void ConvertInlineLambdas(ref string line, bool isStatement, MainPass converter)
    {
        int arrowIndex = -1;
        // Each search resumes one past the previous arrow, and the previous arrow's two characters
        // have already been rewritten away, so the loop moves on to the next lambda.
        while ((arrowIndex = StringHelper.IndexOfWord(line, "=>", arrowIndex + 1, true)) > -1)
        {
            if (App.IsCancelled) return;

            int bodyStart = arrowIndex + "=>".Length;
            // An arrow with nothing after it has its body on a later line; the method stops there,
            // leaving that arrow and any later ones on this line unchanged.
            if (bodyStart == line.Length || line.Substring(bodyStart).Trim().Length == 0) return;

            string lambdaKeyword = "";
            // An arrow inside round brackets is an argument, so the call or constructor it is
            // passed to is inspected first.
            if (BracketHelper.IsInsideBrackets(line, arrowIndex, BracketKind.Round))
            {
                int openIndex = BracketHelper.GetOpeningBracketIndex(line, arrowIndex, BracketKind.Round);
                // A ')' just before the opening bracket means a generic argument list such as New
                // Func(Of Integer)(x => x + 1), where the delegate type is named before the (Of
                // ...) part.
                if (openIndex - 1 < line.Length && StringHelper.PreviousChar(line, openIndex - 1) == ')')
                {
                    int typeArgsEnd = line.LastIndexOf(')', openIndex - 1);
                    int typeArgsStart = BracketHelper.FindOpeningBracket(line, typeArgsEnd);
                    if (typeArgsStart > -1 && StringHelper.StartsWithAt(line, typeArgsStart, "(Of ", false, true))
                    {
                        // typeArgs keeps the brackets, for example "(Of Integer)", so
                        // CountTypeArguments can give the arity used in the known-method lookup.
                        string typeArgs = line.Substring(typeArgsStart, 1 + typeArgsEnd - typeArgsStart);
                        string typeName = IdentifierHelper.GetQualifiedWordBefore(line.Substring(0, typeArgsStart).TrimEnd(), -1);
                        if (typeName.Length > 0)
                        {
                            int typeIndex = StringHelper.LastIndexOf(line, typeName, typeArgsStart - 1);
                            if (StringHelper.EndsWithAt(line, typeIndex - 1, "New", true, true))
                            {
                                // Only applies after New: a known method of that arity or Action
                                // gives Sub, Func gives Function, and anything else falls through
                                // to the body-based checks below.
                                if (TypeNameConversion.IsKnownMethod(typeName, GenericArguments.CountTypeArguments(typeArgs)))
                                    lambdaKeyword = VBKeywords.Sub;
                                else if (typeName == "Func")
                                    lambdaKeyword = VBKeywords.Function;
                                else if (typeName == "Action")
                                    lambdaKeyword = VBKeywords.Sub;
                            }
                        }
                    }
                }
                else
                {
                    // No generic list: the word before the bracket is the called method or
                    // constructed type.
                    string calleeName = IdentifierHelper.GetQualifiedWordBefore(line.Substring(0, openIndex).TrimEnd(), -1);
                    if (calleeName.Length > 0)
                    {
                        int calleeIndex = StringHelper.LastIndexOf(line, calleeName, openIndex - 1);
                        // New X(lambda): a known zero-arity method or Action makes the lambda a
                        // Sub.
                        if (StringHelper.EndsWithAt(line, calleeIndex - 1, "New", true, true))
                        {
                            if (TypeNameConversion.IsKnownMethod(calleeName, 0))
                                lambdaKeyword = VBKeywords.Sub;
                            else if (calleeName == "Action")
                                lambdaKeyword = VBKeywords.Sub;
                        }
                        else if (calleeName[0] != '.')
                        {
                            // A callee not starting with '.' is looked up by argument position to
                            // see if that parameter is a delegate type.
                            string arguments = BracketHelper.GetTrimmedContents(line, openIndex);
                            if (arguments.Length > 0)
                            {
                                int argumentPosition = -1;
                                // Rebuilds the call text argument by argument with ", "
                                // separators; the first argument whose end passes the arrow's
                                // index holds the lambda. For "Foo(a, x => x)" the prefix "Foo(a"
                                // has length 5, not past the arrow at 9, but "Foo(a, x => x" has
                                // length 13, so the position is 1.
                                string prefix = line.Substring(0, openIndex + 1);
                                string[] argumentList = StringHelper.Split(arguments, ',', false);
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
                                // Either the user's own symbols or the converter's known data
                                // marking that parameter as a delegate type gives Sub.
                                if (argumentPosition != -1 && (UserSymbolTracker.Instance.IsParameterDelegateType(calleeName, argumentPosition) ||
                                    CSConvert.Converter.IsParameterDelegateType(calleeName, argumentPosition, TypeScope.Instance.GetTypeName())))
                                {
                                    lambdaKeyword = VBKeywords.Sub;
                                }
                            }
                        }
                        else if (StringHelper.EndsWithAt(line, calleeIndex - 1, "Return", true, true))
                        {
                            // A member name starting with '.' right after Return is treated as
                            // producing a value, so the lambda becomes a Function.
                            lambdaKeyword = VBKeywords.Function;
                        }
                    }
                }
            }

            // For a statement line with no keyword yet, the line's first word is checked as a call
            // that takes the lambda.
            if (isStatement && lambdaKeyword.Length == 0)
            {
                // Single statement Lambda:
                string firstWord = IdentifierHelper.GetWordAfter(line, 0);
                if (firstWord.Length > 0)
                {
                    int wordEnd = StringHelper.IndexOf(line, firstWord) + firstWord.Length;
                    StringHelper.NextChar(line, wordEnd);
                    string genericArgs;
                    // Captures a generic argument list right after the first word so its count can
                    // go into the known-method lookup; without a closing bracket the count comes
                    // from an empty string.
                    if (StringHelper.StartsWithAt(line, wordEnd, "(Of ", true, true))
                    {
                        int genericOpen = line.IndexOf('(', wordEnd);
                        int genericClose = BracketHelper.FindClosingBracket(line, genericOpen);
                        if (genericClose > -1)
                            genericArgs = line.Substring(genericOpen, 1 + genericClose - genericOpen);
                        else
                            genericArgs = "";
                    }
                    else
                        genericArgs = "";

                    // The first word must be followed by a space at the start of the line and be a
                    // known method of that arity for Sub to be chosen.
                    if (StringHelper.StartsWithAt(line, 0, firstWord + " ", true, true) && TypeNameConversion.IsKnownMethod(firstWord, GenericArguments.CountTypeArguments(genericArgs)))
                    {
                        lambdaKeyword = VBKeywords.Sub;
                    }
                }
            }

            // Still undecided: the choice now rests on the body's first expression.
            if (lambdaKeyword.Length == 0)
            {
                string bodyHead = ExpressionHelper.GetFollowingExpression(line, bodyStart - 1, ExpressionOptions.None).Trim();
                if (bodyHead.Length > 0)
                {
                    // A bare await is skipped so the awaited expression decides the kind.
                    if (bodyHead == "await")
                    {
                        int awaitIndex = StringHelper.IndexOf(line, "await", bodyStart);
                        bodyHead = ExpressionHelper.GetFollowingExpression(line, awaitIndex + "await".Length, ExpressionOptions.None).Trim();
                    }

                    // A leading Return means a value is produced; a Dispose call or a ++/--
                    // statement produces none.
                    if (bodyHead == "Return")
                        lambdaKeyword = VBKeywords.Function;
                    else if (StringHelper.EndsWith(bodyHead, ".Dispose()"))
                        lambdaKeyword = VBKeywords.Sub;
                    else if (StringHelper.EndsWith(bodyHead, "++") || StringHelper.EndsWith(bodyHead, "--"))
                        lambdaKeyword = VBKeywords.Sub;
                    else if (bodyHead == "default")
                    {
                        lambdaKeyword = VBKeywords.Function;
                        // Along with choosing Function, the body's default is rewritten to Nothing
                        // in the line itself.
                        int defaultIndex = StringHelper.IndexOf(line, "default", bodyStart);
                        line = StringHelper.ReplaceRange(line, defaultIndex, "default".Length, "Nothing");
                    }
                    else if (StringHelper.StartsWith(bodyHead, VBKeywords.New + " "))
                    {
                        // For New ...(...).Member, the member after the closing bracket decides; a
                        // New without a bracket is taken as creating a value, so Function. A New
                        // with a bracket but no member access stays undecided here.
                        int headParen = bodyHead.IndexOf('(');
                        if (headParen > -1)
                        {
                            int headParenClose = BracketHelper.FindClosingBracket(bodyHead, headParen);
                            if (headParenClose > -1 && headParenClose < bodyHead.Length - 1 && bodyHead[headParenClose + 1] == '.')
                            {
                                // Everything after the ')' and '.' is taken as the member text and
                                // passed to the void-call lookups.
                                string memberName = bodyHead.Substring(headParenClose + 2);
                                if (UserSymbolTracker.Instance.IsSubMethod(memberName))
                                    lambdaKeyword = VBKeywords.Sub;
                                else if (StatementsCS.IsVoidMethodCall(memberName))
                                    lambdaKeyword = VBKeywords.Sub;
                            }
                        }
                        else
                            lambdaKeyword = VBKeywords.Function;
                    }
                    else
                    {
                        // Strips a leading "await " from the head so IsVoidCall sees the awaited
                        // call itself.
                        if (StringHelper.StartsWith(bodyHead, "await "))
                        {
                            int afterAwait = StringHelper.IndexOf(bodyHead, "await") + "await".Length;
                            bodyHead = ExpressionHelper.GetFollowingExpression(bodyHead, afterAwait, ExpressionOptions.None).Trim();
                        }

                        if (IsVoidCall(bodyHead, TypeScope.Instance.GetTypeName()))
                        {
                            lambdaKeyword = VBKeywords.Sub;
                        }
                    }

                    // Fallbacks when no rule matched, tried in order: identity lambda, method
                    // call, then plain expression or assignment.
                    if (lambdaKeyword.Length == 0)
                    {
                        if (StringHelper.PreviousChar(line, arrowIndex - 1) != ')')
                        {
                            string parameterName = IdentifierHelper.GetQualifiedWordBefore(line, arrowIndex - 1);
                            if (StringHelper.StartsWithAt(line, bodyStart, parameterName, true, true))
                            {
                                // For x => x inside an argument list, the first x at or after the
                                // arrow is the body's; a ')' or ',' right after it means the body
                                // is just the parameter, so Function.
                                int parameterEnd = StringHelper.IndexOf(line, parameterName, arrowIndex) + parameterName.Length;
                                char nextChar = StringHelper.NextChar(line, parameterEnd);
                                if (nextChar == ')' || nextChar == ',')
                                    lambdaKeyword = VBKeywords.Function;
                            }
                        }

                        if (lambdaKeyword.Length == 0)
                        {
                            // A bracket in the head means a call: if the called name resolves and
                            // is a known method of its arity, Sub, otherwise Function; if it does
                            // not resolve, Function.
                            int callParen = bodyHead.IndexOf('(');
                            if (callParen > -1)
                            {
                                string methodName, methodTypeArgs, methodQualifier;
                                if (TypeNameHelper.TryGetExpressionType(bodyHead.Substring(0, callParen).TrimEnd(), out methodName, out methodTypeArgs, out methodQualifier, false, false))
                                {
                                    if (TypeNameConversion.IsKnownMethod(methodName, GenericArguments.CountTypeArguments(methodTypeArgs)))
                                        lambdaKeyword = VBKeywords.Sub;
                                    else
                                        lambdaKeyword = VBKeywords.Function;
                                }
                                else
                                    lambdaKeyword = VBKeywords.Function;
                            }
                            else
                            {
                                lambdaKeyword = VBKeywords.Function; // a plain expression is a Function, unless it is an assignment

                                // The whole body is inspected, since bodyHead may stop before an
                                // assignment operator.
                                string body = line.Substring(bodyStart).Trim();
                                if (body.Length > bodyHead.Length)
                                {
                                    string afterHead = body.Substring(bodyHead.Length).TrimStart();
                                    // The operator right after the head decides: += and -= are
                                    // event wiring or compound assignment, *=, /= and a single =
                                    // are assignments, all Sub; == keeps Function.
                                    if (afterHead.IndexOf('=') > -1)
                                    {
                                        if (StringHelper.StartsWith(afterHead, "+="))
                                        {
                                            // Trailing ')' characters of the enclosing call are
                                            // stripped so the wireup check sees only the
                                            // statement; the converted text then replaces the
                                            // original inside the line.
                                            string handlerStatement = body.TrimEnd(')');
                                            string originalStatement = handlerStatement;
                                            if (EventWireupConverter.IsEventWireup(handlerStatement, HandlerStatementType.AddHandlerStatement, converter.InInitializeComponent, null))
                                            {
                                                bool converted;
                                                EventWireupConverter.ConvertAddHandler(ref handlerStatement, converter, null, out converted);
                                                line = StringHelper.ReplaceWord(line, originalStatement, handlerStatement, false, true);
                                            }

                                            lambdaKeyword = VBKeywords.Sub;
                                        }
                                        else if (StringHelper.StartsWith(afterHead, "-="))
                                        {
                                            // Same as the += branch, but for RemoveHandler; the
                                            // lambda is a Sub whether or not it was recognised as
                                            // event wiring.
                                            string removeStatement = body.TrimEnd(')');
                                            string originalRemove = removeStatement;
                                            if (EventWireupConverter.IsEventWireup(removeStatement, HandlerStatementType.RemoveHandlerStatement, converter.InInitializeComponent, null))
                                            {
                                                EventWireupConverter.ConvertRemoveHandler(ref removeStatement);
                                                line = StringHelper.ReplaceWord(line, originalRemove, removeStatement, false, true);
                                            }

                                            lambdaKeyword = VBKeywords.Sub;
                                        }
                                        else if (StringHelper.StartsWith(afterHead, "*=") || StringHelper.StartsWith(afterHead, "/="))
                                            lambdaKeyword = VBKeywords.Sub;
                                        else if (StringHelper.StartsWith(afterHead, '=') && !StringHelper.StartsWith(afterHead, "=="))
                                            lambdaKeyword = VBKeywords.Sub;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                    lambdaKeyword = VBKeywords.Function;
            }

            // Parenthesized parameter list
            if (StringHelper.PreviousChar(line, arrowIndex - 1) == ')')
            {
                // By this point lambdaKeyword is always set. The range from the '(' through the
                // two arrow characters is replaced, so "(a, b) => a + b" becomes "Function(a, b) a
                // + b".
                int closeIndex = line.LastIndexOf(')', arrowIndex);
                int openIndex = BracketHelper.FindOpeningBracket(line, closeIndex);
                if (openIndex > -1)
                {
                    string parameters = GetLambdaParameters(line, openIndex, -1);

                    if (StringHelper.EndsWithAt(line, openIndex - 1, "async", false, true))
                    {
                        // "async(" has no space before the bracket, so one is inserted and every
                        // saved index after it shifts by one to keep the replacement range right.
                        line = line.Insert(openIndex, " ");
                        openIndex++;
                        closeIndex++;
                        arrowIndex++;
                    }
                    line = StringHelper.ReplaceRange(line, openIndex, 2 + arrowIndex - openIndex, lambdaKeyword + "(" + parameters + ") ");

                    // Inside an argument list, semicolons left before ')' or ',' are removed.
                    if (BracketHelper.IsInsideBrackets(line, arrowIndex, BracketKind.Round))
                    {
                        line = StringHelper.Replace(line, ";)", ")", false, true);
                        line = StringHelper.Replace(line, "; )", ")", false, true);
                        line = StringHelper.Replace(line, ";,", ",", false, true);
                        line = StringHelper.Replace(line, "; ,", ",", false, true);
                    }

                    line = StringHelper.NormalizeLine(line);
                }
            }
            else
            {
                // Unparenthesized single parameter: "x =>" is replaced by keyword + "(x) ".
                string parameterName = IdentifierHelper.GetQualifiedWordBefore(line, arrowIndex - 1);
                if (parameterName.Length > 0)
                {
                    int parameterIndex = StringHelper.LastIndexOf(line, parameterName, arrowIndex);

                    // Same async spacing as above; only the indexes still used afterwards are
                    // shifted.
                    if (parameterIndex > 0 && StringHelper.EndsWithAt(line, parameterIndex - 1, "async", false, true))
                    {
                        line = line.Insert(parameterIndex, " ");
                        parameterIndex++;
                        arrowIndex++;
                    }
                    line = StringHelper.ReplaceRange(line, parameterIndex, 2 + arrowIndex - parameterIndex, lambdaKeyword + "(" + parameterName.Trim() + ") ");

                    if (BracketHelper.IsInsideBrackets(line, arrowIndex, BracketKind.Round))
                    {
                        line = StringHelper.Replace(line, ";)", ")", false, true);
                        line = StringHelper.Replace(line, "; )", ")", false, true);
                    }

                    line = StringHelper.NormalizeLine(line);
                }
            }
        }
    }

    /// <summary>
    /// Returns the parameter text inside the bracket at openIndex. If any parameter is a bare name
    /// without a type, the text is kept as it is. Only when every parameter has a space, that is a
    /// type and a name, is the list converted, with ByVal removed. parameterCount is passed
    /// straight to ConvertParameters.
    /// </summary>
    private static string GetLambdaParameters(string line, int openIndex, int parameterCount)
    {
        string parameterText = BracketHelper.GetContents(line, openIndex);
        int convertedCount;
        string parameters;
        if (parameterText.Length > 0)
        {
            bool hasUntypedParameter = false;
            foreach (string parameter in StringHelper.Split(parameterText, ',', false))
            {
                // A parameter without a space after trimming is a bare name; one such parameter
                // keeps the whole list unconverted.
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
                parameters = MethodDeclarationConverter.ConvertParameters(parameterText, true, new List<string>(), out parameterNames, out convertedCount, "", false, false, true, parameterCount, false);
                // Lambda parameters are written without ByVal, so the word is removed from the
                // converted list.
                parameters = StringHelper.ReplaceWord(parameters, VBKeywords.ByVal + " ", "", true, true);
            }
        }
        else
            parameters = "";

        return parameters;
    }

    /// <summary>
    /// Replaces each brace body after an arrow with a token and stores its lines in lambdaBodies.
    /// For a body on the same line it runs a first-pass conversion; for an arrow ending the line it
    /// gathers the following lines from lines up to the matching '}'. Lines it consumes are removed
    /// from lines, and nested lambdas are handled by recursion.
    /// </summary>
    public static void ExtractLambdaBodies(ref string line, List<string> lines, int lineIndex, ref int position, MainPass converter, StringBuilder output)
    {
        string arrow = "=>";
        int arrowIndex = -1;
        while ((arrowIndex = StringHelper.IndexOfCode(line, arrow, arrowIndex + 1, true)) > -1)
        {
            int bodyStart = arrowIndex + arrow.Length;
            // The arrow is the last non-space text, so the body starts on a following line.
            bool endsWithArrow = bodyStart == line.TrimEnd().Length;
            // The first non-space character after the arrow being '{' means the whole block may
            // sit on this line.
            bool opensBlock = !endsWithArrow && bodyStart < line.Length && StringHelper.NextChar(line, bodyStart) == '{';

            if (App.IsCancelled) return;

            if (opensBlock)
            {
                //multi-statement Lambdas

                int braceIndex = line.IndexOf('{', bodyStart);
                // A block whose closing brace is not on this line is left unchanged here.
                int closeBrace = BracketHelper.FindClosingBracket(line, braceIndex);
                if (closeBrace > -1)
                {
                    lambdaCount++;
                    string token = LambdaTokenPrefix + lambdaCount;
                    string body = line.Substring(braceIndex + 1, closeBrace - braceIndex - 1).Trim();
                    // The braces and everything between them become the token, for example "x => {
                    // a(); }" becomes "x => LambdaBodyToken1".
                    line = StringHelper.ReplaceRange(line, braceIndex, 1 + closeBrace - braceIndex, token);

                    LanguageKeywords.RemoveKeywordEscapes(ref body);
                    // The body gets its own first pass, since it was cut out of the line before
                    // that pass could see it.
                    body = FirstPass.Convert(body, out _, true, false, "", true);

                    List<string> bodyLines = new List<string>(StringHelper.SplitLines(body));
                    List<string> blockLines = new List<string>();
                    // Stored lines use the declaring line's indent, with body lines one
                    // Indentation.Unit deeper, so the emitted block lines up.
                    string indent = StringHelper.GetIndent(line);
                    blockLines.Add(indent + "{");
                    foreach (string bodyLine in bodyLines)
                        blockLines.Add(indent + Indentation.Unit + bodyLine);
                    blockLines.Add(indent + "}");

                    lambdaBodies.Add(token, blockLines);
                }
            }
            else if (endsWithArrow)
            {
                //Lambdas whose body starts on a following line

                List<string> lambdaLines = new List<string>();
                // returnsNothing wins over the other two; otherwise a value return or a non-void
                // await makes the header a Function.
                bool returnsNothing = false, returnsValue = false, awaitsValue = false;
                string joined = "";

                bool bodyReached = false;
                // Lines before the first one starting with '{' are stored as they are; conversion
                // only begins at the body.
                for (int index = lineIndex + 1; index < lines.Count; index++)
                {
                    string current = lines[index].TrimEnd();

                    // switch to skip out once encountered the lambda's actual method body
                    if (!bodyReached && StringHelper.StartsWithAt(current, 0, '{', true))
                        bodyReached = true;

                    // need to skip conversions until reach the actual body of the lambda
                    if (bodyReached)
                    {
                        // Blank lines, line comments, '#' directives and lines equal to "ignore"
                        // are stored unchanged and do not take part in brace matching.
                        if (current.Length > 0 && !StringHelper.StartsWithAt(current, 0, CodeComments.LineCommentToken, true, true) && current.TrimStart()[0] != '#' && current != "ignore") //Skip line number comments, preprocessing directives, and "ignore"...
                        {
                            string comment;
                            CodeComments.SplitTrailingComment(ref current, out comment);
                            if (App.IsCancelled) return;

                            // Replacements are applied before TypeMappings, so a renamed variable
                            // is then type-mapped under its new name.
                            LinePreprocessor.ReplaceTrackedVariables(ref current, converter.Replacements);
                            LinePreprocessor.ReplaceTrackedVariables(ref current, converter.TypeMappings);

                            // Nested lambdas in this body line are extracted first; the recursion
                            // may remove further entries from lines.
                            ExtractLambdaBodies(ref current, lines, index, ref position, converter, output);

                            // The body lines are joined so braces can be matched across lines;
                            // joinedLength records where this line starts within joined.
                            int joinedLength = joined.Length;
                            joined += current;

                            int openBrace = joined.IndexOf('{');
                            // Matches from the first '{' of the whole body; a result means this
                            // line holds the closing brace.
                            int closeBrace = BracketHelper.FindClosingBracket(joined, openBrace);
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

                                // The declaring line, which still ends with the arrow, becomes
                                // keyword + "(params)"; the return kind was gathered from the body
                                // lines seen before this one.
                                ConvertLambdaHeader(ref line, isFunction, converter);


                                //Needed since the declaration line potentially includes other skipped through components:
                                int braceInLine = closeBrace - joinedLength;
                                // braceInLine is the closing brace's position within the current
                                // line. For joined length 40 and closeBrace 41 in "});", it is 1,
                                // so " LambdaBodyTokenN);" is appended.
                                if (braceInLine + 1 < current.Length)
                                    line = line + " " + token + current.Substring(braceInLine + 1);
                                else
                                    line = line + " " + token;

                                // A line that is not a control statement and lacks ';' continues
                                // below. Following lines are appended and removed one by one until
                                // one ends with ';'.
                                if (!DeclarationAnalyzer.IsControlStatement(line) && !StringHelper.EndsWith(line, ';'))
                                {
                                    for (int nextIndex = index + 1; nextIndex < lines.Count; )
                                    {
                                        string next = lines[nextIndex].TrimEnd();

                                        string nextComment = "";
                                        if (next.Length > 0 && !StringHelper.StartsWithAt(next, 0, CodeComments.LineCommentToken, true, true) && next.TrimStart()[0] != '#' && next != "ignore") //Skip line number comments, preprocessing directives, and "ignore"...
                                        {
                                            CodeComments.SplitTrailingComment(ref next, out nextComment);
                                            if (App.IsCancelled) return;

                                            ExtractLambdaBodies(ref next, lines, nextIndex, ref position, converter, output);
                                        }

                                        line = line + next.TrimStart();
                                        // The loop index never moves because RemoveAt shifts the
                                        // next line into nextIndex.
                                        lines.RemoveAt(nextIndex);

                                        if (StringHelper.EndsWith(next, ';'))
                                            break;
                                    }
                                }

                                // Removing from the highest index down keeps the lower indexes
                                // valid; this removes every line from lineIndex + 1 through index.
                                for (int removeIndex = index; removeIndex >= lineIndex + 1; removeIndex--)
                                    lines.RemoveAt(removeIndex);

                                // The closing line is kept only up to its brace; any text after it
                                // was already moved onto the declaring line.
                                if (comment.Length > 0)
                                    lambdaLines.Add(current.Substring(0, braceInLine + 1) + " " + CodeComments.LineCommentToken + comment);
                                else
                                    lambdaLines.Add(current.Substring(0, braceInLine + 1));

                                lambdaBodies.Add(token, lambdaLines);
                                break;
                            }
                            else
                            {
                                if (comment.Length > 0)
                                    lambdaLines.Add(current + " " + CodeComments.LineCommentToken + comment);
                                else
                                    lambdaLines.Add(current);

                                // Only the first Return decides, because once returnsNothing or
                                // returnsValue is set these checks stop. A void-call await can
                                // still set returnsNothing after awaitsValue.
                                if (!returnsNothing && !returnsValue)
                                {
                                    if (StringHelper.StartsWithAt(current, 0, VBKeywords.Return, true, true))
                                    {
                                        // "return;" with nothing after Return means no value;
                                        // anything after Return means a value.
                                        if (current.Trim().TrimEnd(';') == VBKeywords.Return)
                                            returnsNothing = true;
                                        else
                                            returnsValue = true;
                                    }
                                    else if (StringHelper.StartsWithAt(current, 0, "await ", true, false))
                                    {
                                        // The awaited expression is tested with IsVoidCall: a void
                                        // call counts as returning nothing, anything else as
                                        // awaiting a value.
                                        int awaitEnd = StringHelper.IndexOf(current, "await") + "await".Length;
                                        if (IsVoidCall(ExpressionHelper.GetFollowingExpression(current, awaitEnd, ExpressionOptions.None).Trim(), TypeScope.Instance.GetTypeName()))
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

    /// <summary>
    /// Replaces every token on the line with its converted body. It writes the head and the bodies
    /// to output, each line preceded by "\r\n", and returns true. If the line has no token, it
    /// returns false and writes nothing.
    /// </summary>
    public static bool ExpandLambdaTokens(ref string line, StringBuilder output, MainPass converter)
    {
        Stack<List<string>> expandedBodies = null;

        int tokenIndex;
        // Tokens are taken from the rightmost one leftward, so each token's remainder is plain
        // text plus tokens already handled.
        while ((tokenIndex = StringHelper.LastIndexOf(line, LambdaTokenPrefix, line.Length - 1)) > -1)
        {
            if (App.IsCancelled) return false;

            // An empty identifier or a key missing from lambdaBodies ends the method with false.
            string token = IdentifierHelper.GetIdentifierAt(line, tokenIndex);
            if (token.Length == 0) return false;
            if (!lambdaBodies.ContainsKey(token)) return false;

            string remainder;
            int tokenEnd = tokenIndex + token.Length;
            // Text after the token, such as a closing ")", is attached to the end of that body's
            // last line.
            if (tokenEnd < line.Length)
                remainder = line.Substring(tokenEnd);
            else
                remainder = "";

            line = line.Substring(0, tokenIndex).TrimEnd();

            List<string> bodyLines = lambdaBodies[token];
            bool isFunction = false;
            // The body is a Function only when the remaining line ends with a bracket preceded by
            // Function.
            if (StringHelper.EndsWith(line, ')'))
            {
                int openIndex = BracketHelper.FindOpeningBracket(line, line.Length - 1);
                if (openIndex > -1 && StringHelper.EndsWithAt(line, openIndex - 1, "Function", true, true))
                    isFunction = true;
            }

            // Converts the stored lines in place, indented to match the line that held the token.
            ConvertLambdaBody(bodyLines, converter, isFunction, StringHelper.GetIndent(line));

            if (remainder.Length > 0)
                bodyLines[bodyLines.Count - 1] += remainder;

            if (expandedBodies == null)
                expandedBodies = new Stack<List<string>>();
            // Right-to-left collection plus a stack pops bodies left to right. For "Foo(Sub() T1,
            // Sub() T2)", T2 is pushed with remainder ")" and T1 with ", Sub()". Output is
            // "Foo(Sub()", then T1's lines ending ", Sub()", then T2's lines ending ")".
            expandedBodies.Push(bodyLines);

            // Each body is emitted once; the entry is removed so the dictionary does not grow and
            // the key is free again.
            lambdaBodies.Remove(token);
        }

        if (expandedBodies != null)
        {
            // An empty head, such as when the line was only a token, is not written.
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

    /// <summary>
    /// Joins the body lines with "\r\n", converts them as one lambda body, and puts the resulting
    /// lines back into the same list object. Callers holding that list see the converted lines.
    /// </summary>
    private static void ConvertLambdaBody(List<string> bodyLines, MainPass converter, bool isFunction, string indent)
    {
        string source = "";
        for (int i = 0; i < bodyLines.Count; i++)
        {
            string bodyLine = bodyLines[i];
            if (i > 0)
                source += "\r\n";
            source += bodyLine;
        }

        // Pending notes are cleared before converting this body.
        Notes.ClearPending();
        string converted = MainPass.ConvertLambdaBody(source, converter, isFunction, indent);
        // Trailing whitespace and leading line breaks are trimmed so no blank line is emitted at
        // either end.
        converted = converted.TrimEnd().TrimStart('\n', '\r');

        bodyLines.Clear();
        bodyLines.AddRange(StringHelper.SplitLines(converted));
    }

    /// <summary>
    /// Turns a line ending in an arrow into text before the parameters + Sub or Function +
    /// "(params)", dropping the arrow. It returns false when the line does not end with the arrow
    /// or the parameter brackets cannot be found.
    /// </summary>
    private static bool ConvertLambdaHeader(ref string line, bool isFunction, MainPass converter)
    {
        if (StringHelper.EndsWith(line, "=>"))
        {
            int arrowIndex = StringHelper.LastIndexOf(line, "=>");

            int openIndex, closeIndex;
            // A ')' before the arrow means the parameters are already bracketed; a missing opening
            // bracket returns false with the line unchanged.
            if (StringHelper.PreviousChar(line, arrowIndex - 1) == ')')
            {
                closeIndex = line.LastIndexOf(')', arrowIndex - 1);
                openIndex = BracketHelper.FindOpeningBracket(line, closeIndex);
                if (openIndex == -1)
                    return false;

                // Inserting a space before the bracket keeps async apart from the keyword written
                // at openIndex.
                if (StringHelper.EndsWithAt(line, openIndex - 1, "async", false, true))
                {
                    line = line.Insert(openIndex, " ");
                    openIndex++;
                }
            }
            else
            {
                // A bare parameter is wrapped in brackets, so x becomes (x), and both paths then
                // read parameters from a bracket pair.
                string parameterName = IdentifierHelper.GetQualifiedWordBefore(line, arrowIndex - 1);
                int parameterIndex = StringHelper.LastIndexOf(line, parameterName, arrowIndex);

                if (parameterIndex > 0 && StringHelper.EndsWithAt(line, parameterIndex - 1, "async", false, true))
                {
                    line = line.Insert(parameterIndex, " ");
                    parameterIndex++;
                }
                line = StringHelper.ReplaceRange(line, parameterIndex, parameterName.Length, "(" + parameterName + ")");

                openIndex = parameterIndex;
                closeIndex = line.IndexOf(')', openIndex + 1);
            }

            if (closeIndex > -1)
            {
                // The open block count is passed as the parameter count for parameter conversion.
                string parameters = GetLambdaParameters(line, openIndex, converter.BlockStack.Count);

                // The arrow and anything after openIndex are replaced; the body is added later by
                // the caller.
                line = line.Substring(0, openIndex) + (isFunction ? VBKeywords.Function : VBKeywords.Sub) + "(" + parameters + ")";

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the expression returns nothing or a Task in the user's symbols, is a known void
    /// method call, or is a known qualified member for the second argument. Callers pass the
    /// current type name as that argument.
    /// </summary>
    private static bool IsVoidCall(string expression, string targetVersion)
    {
        return UserSymbolTracker.Instance.ReturnsNothingOrTask(expression) || StatementsCS.IsVoidMethodCall(expression) || CSConvert.Converter.IsKnownQualifiedMember(expression, targetVersion);
    }
}
