#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
#endregion

internal sealed partial class Copyright_LorriVik_g3891
{
#region Event Handling Methods
    private static void _g3964(ref string line, bool insideCInt)
    {
        int hexIndex = -1;

        while ((hexIndex = _g2590._g2640(line, "&H", hexIndex + 1, false)) > -1)
        {
            if (App.IsCancelled) return;

            // There must be at least one character after "&H"
            if (hexIndex + 2 < line.Length)
            {
                // Careful not to mess up conversions from Hex like "CInt(&H100)"
                if (insideCInt && _g2590._g2619(line, hexIndex - 1, "CInt(", true))
                    break;

                switch (line[hexIndex + 2].ToString().ToUpper())
                {
                    case "8":
                    case "9":
                    case "A":
                    case "B":
                    case "C":
                    case "D":
                    case "E":
                    case "F":

                        int literalLength = _g2369._g2432(line.Substring(hexIndex));

                        // 10 is the minimum length that the type needs to be other than int
                        if (literalLength >= 10)
                        {
                            var literalType = _g2369._g2430(line.Substring(hexIndex, literalLength), out var invalid);

                            if (!invalid)
                            {
                                string suffix = "";

                                switch (literalType)
                                {
                                    case _g418.UnsignedInt:
                                        suffix = "U";
                                        break;
                                    case _g418.Long:
                                        suffix = "L";
                                        break;
                                    case _g418.UnsignedLong:
                                        suffix = "UL";
                                        break;
                                }

                                if (suffix.Length > 0)
                                {
                                    if (hexIndex + literalLength == line.Length)
                                        line += suffix;

                                    else if (char.ToUpper(line[hexIndex + literalLength]) != 'L' && char.ToUpper(line[hexIndex + literalLength]) != 'U')
                                        line = line.Insert(hexIndex + literalLength, suffix);
                                }
                            }
                        }

                        break;
                }
            }
        }
    }

    private static void _g3965(ref string line, string context)
    {
        int keywordIndex = -1;

        while ((keywordIndex = _g2590.Copyright_LorriVik_g2641(line, _g3367._g3437, keywordIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int keywordEnd = keywordIndex + _g3367._g3437.Length;

            _g3530._g3552(ref line, _g3367._g3437, context, ref keywordIndex, ref keywordEnd);
        }

        if (!_g3748.Copyright_LorriVik_g3616._g3759 && !_g4130.Copyright_LorriVik_g3616.Copyright_LorriVik_g4191(context))
        {
            int meIndex = -1;

            while ((meIndex = _g2590.Copyright_LorriVik_g2641(line, "Me", meIndex + 1)) > -1)
            {
                if (App.IsCancelled) return;

                int meEnd = meIndex + "Me".Length;

                _g3530._g3552(ref line, "Me", context, ref meIndex, ref meEnd);
            }
        }

        int dbNullIndex = -1;

        while ((dbNullIndex = _g2590.Copyright_LorriVik_g2641(line, "DBNull.Value", dbNullIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int dbNullEnd = dbNullIndex + "DBNull.Value".Length;

            _g3530._g3552(ref line, "DBNull.Value", context, ref dbNullIndex, ref dbNullEnd);
        }

        int getTypeIndex = -1;

        while ((getTypeIndex = _g2590._g2639(line, "GetType(", getTypeIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int openParen = line.IndexOf('(', getTypeIndex);

            var closeParen = _g372._g380(line, openParen);

            if (closeParen > -1)
            {
                var end = closeParen + 1;

                int start;
                if (_g2189._g2197(line, getTypeIndex))
                {
                    string qualifier = _g2189.Copyright_LorriVik_g2196(line, getTypeIndex - 1 - 1);

                    start = Copyright_LorriVik_g2566._g2579(line, qualifier, getTypeIndex);
                }
                else
                    start = getTypeIndex;

                string expression = line.Substring(start, end - start);

                _g3530._g3552(ref line, expression, context, ref start, ref end);
            }
        }

        int cursorIndex = -1;

        while ((cursorIndex = _g2590._g2639(line, "Cursor", cursorIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int cursorEnd = cursorIndex + "Cursor".Length;

            int start;
            if (_g2189._g2197(line, cursorIndex))
            {
                string qualifier = _g2189.Copyright_LorriVik_g2196(line, cursorIndex - 1 - 1);

                start = Copyright_LorriVik_g2566._g2579(line, qualifier, cursorIndex);
            }
            else
                start = cursorIndex;

            string expression = line.Substring(start, cursorEnd - start);

            _g3530._g3552(ref line, expression, context, ref start, ref cursorEnd);
        }
    }

    private static void Copyright_LorriVik_g3966(ref string line)
    {
        line = _g2590._g2635(line, "lock", _g3367._g3458, false);

        // This line removes the unnecessary parenthesis
        int openParen = line.IndexOf('(');

        if (openParen > -1)
        {
            int closeParen = _g372._g380(line, openParen);

            if (closeParen > -1)
            {
                line = line.Remove(closeParen, 1);

                if (line[openParen - 1] == ' ')
                    line = line.Remove(openParen, 1);

                else
                    line = Copyright_LorriVik_g2566._g2569(line, openParen, ' ');
            }
        }
    }

    private static void _g3967(ref string line, StringBuilder output,
        List<string> lines, int lineIndex, Copyright_LorriVik_g3891 converter, out bool linesInserted, _g2537 context)
    {
        linesInserted = false;

        int operatorIndex = -2;

        while ((operatorIndex = _g2590._g2640(line, "??", operatorIndex + 2, true)) > -1)
        {
            if (App.IsCancelled) return;

            // The If statement needs a condition and a false expression

            string left = _g2753.Copyright_LorriVik_g2811(line, operatorIndex, Copyright_LorriVik_g2751.None).Trim();

            if (left.Length > 0)
            {
                string right = _g2753._g2812(line, operatorIndex + 1, Copyright_LorriVik_g2751.None).Trim();

                if (right.Length > 0)
                {
                    // Make sure there is a space between "??" and the next operand
                    if (line[operatorIndex + 2] != ' ')
                        line = line.Insert(operatorIndex + 2, " ");

                    // We need a space between the first operand and "??"
                    if (line[operatorIndex - 1] != ' ')
                        line = line.Insert(operatorIndex, " ");

                    string enclosedLeft = (_g2753._g2823(left)) ? 
                        "(" + left + ")" : left;

                    int leftIndex = Copyright_LorriVik_g2566._g2579(line, left, operatorIndex);
                    var blockType = _g2753._g2830(line);

                    if (!Copyright_LorriVik_g2566._g2570(right, '(') || !_g2753._g2798(right))
                    {
                        if (converter._g3908 && blockType == _g2752.None &&
                            Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(right, "throw ") && leftIndex > 0 && _g2590._g2657(line, leftIndex - 1) == '=')
                        {
                            int equalsIndex = line.LastIndexOf('=', leftIndex - 1);

                            if (!_g2753._g683(_g2590._g2657(line, equalsIndex - 1)))
                            {
                                string label = line.Substring(0, equalsIndex).Trim();

                                string indentation = _g2590.Copyright_LorriVik_g2611(line);

                                if (Copyright_LorriVik_g2566._g2573(left, ')'))
                                {
                                    string varName = _g3332.Copyright_LorriVik_g3356;

                                    lines.Insert(lineIndex + 1, indentation + "var " + varName + " = " + left + ";");

                                    lines.Insert(lineIndex + 2, indentation + "if (" + varName + " != Nothing)");

                                    lines.Insert(lineIndex + 3, indentation + _g3332._g3343 + label + " = " + varName + ";");

                                    lines.Insert(lineIndex + 4, indentation + "else");

                                    lines.Insert(lineIndex + 5, indentation + _g3332._g3343 + right + ";");
                                }
                                else
                                {
                                    lines.Insert(lineIndex + 1, indentation + "if (" + left + " != Nothing)");

                                    lines.Insert(lineIndex + 2, indentation + _g3332._g3343 + label + " = " + left + ";");

                                    lines.Insert(lineIndex + 3, indentation + "else");

                                    lines.Insert(lineIndex + 4, indentation + _g3332._g3343 + right + ";");
                                }

                                linesInserted = true;

                                return;
                            }
                        }

                        line = _g2590._g2633(line, left + " ?? " + right, "If(" + left + ", " + right + ")", true, true);
                    }

                    else
                    {
                        string varName = "";

                        // Calling a method more than once unnecessarily can cause problems, so store the value in a temp variable
                        bool useTempVariable = (Copyright_LorriVik_g2566._g2573(left, ')') && _g372._g385(left, left.Length - 1) != _g370.Square &&
                            output != null && blockType != _g2752.SwitchBlock && 
                            blockType != _g2752.DoWhileBlock && blockType != _g2752.OtherBlock);

                        if (useTempVariable)
                        {
                            varName = _g3332.Copyright_LorriVik_g3356;

                            string assignment = varName + " = " + left + ";";

                            string typeName = _g650.Copyright_LorriVik_g721(left);

                            string localVarDeclQuery;
                            if (typeName.Length > 0)
                                localVarDeclQuery = typeName + " " + varName + " = " + left + ";";
                            else
                                localVarDeclQuery = "var " + varName + " = " + left + ";";

                            var convertedDeclaration = _g3920(localVarDeclQuery, true, null, false);

                            _g2753.Copyright_LorriVik_g2831(ref line, blockType, output,
                                convertedDeclaration, lines, lineIndex, out var inserted, converter, assignment, context);
                        }

                        bool needsParentheses = (leftIndex > 0 && _g2590._g2657(line, leftIndex - 1) == ':');

                        string replacement;
                        if (Copyright_LorriVik_g3076._g143(left, out var declaredType, out var suffix, out var rest, false, false) &&
                            suffix.Length > 0 && _g4198._g4209(declaredType) &&
                            Copyright_LorriVik_g3076._g3139(declaredType) != _g418.String)
                        {
                            if (varName.Length > 0)
                                replacement = varName + ".HasValue ? " + varName + " : " + right;
                            else
                                replacement = enclosedLeft + ".HasValue ? " + left + " : " + right;
                        }
                        else if (varName.Length > 0)
                            replacement = "(" + varName + " != " + _g2217._g2259 + ") ? " + varName + " : " + right;
                        else
                            replacement = "(" + enclosedLeft + " != " + _g2217._g2259 + ") ? " + left + " : " + right;

                        if (needsParentheses)
                            replacement = "(" + replacement + ")";

                        line = _g2590._g2633(line, left + " ?? " + right, replacement, false, true);
                    }

                    _g83._g84 = line;

                    continue;
                }
            }

            _g2293.Copyright_LorriVik_g2316(_g573.CoalesceOperator);

            return;
        }
    }

    private static void _g3968(ref string line)
    {
        int keywordIndex = -1;

        while ((keywordIndex = _g2590.Copyright_LorriVik_g2641(line, _g3367.Copyright_LorriVik_g861, keywordIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int openBrace = _g2753._g2783(line, keywordIndex);

            if (openBrace != -1)
            {
                bool anonymousType = false;
                int typeStart = keywordIndex + _g832.Copyright_LorriVik_g861.Length;

                string genericPart = "";
                string typeName = "";
                string typeArguments = "";
                bool skipInitializer = false;

                string typeText = line.Substring(typeStart, openBrace - typeStart).Trim();
                bool hasNamedFields = false;

                if (typeText == "With")
                {
                    continue;
                }
                else if (Copyright_LorriVik_g2566._g2573(typeText, ')'))
                {
                    int openParen = typeText.IndexOf('(');

                    if (openParen <= -1)
                        continue;

                    if (_g2590._g2618(typeText, openParen, "(Of ", false, true))
                    {
                        int closeParen = _g372._g380(typeText, openParen);

                        if (closeParen > -1)
                        {
                            genericPart = typeText.Substring(openParen, 1 + closeParen - openParen);

                            int lastArgIndex = closeParen - 1;

                            int argumentsStart = openParen + "(Of ".Length;

                            typeArguments = typeText.Substring(argumentsStart, 1 + lastArgIndex - argumentsStart).Trim();
                        }
                    }

                    typeName = typeText.Substring(0, openParen).Trim();

                    if (!_g2189._g2194(typeName))
                        continue;

                    if (_g83._g87)
                        Copyright_LorriVik_g326._g329(typeName);

                    if (typeArguments.Length == 0)
                        skipInitializer = _g4198._g4214(typeName);
                }
                else if (typeText.Length == 0)
                {
                    anonymousType = true;

                    hasNamedFields = true;
                }

                else
                {
                    if (!_g2189._g2194(typeText))
                        continue;

                    skipInitializer = _g4198._g4214(typeText);

                    if (_g83._g87)
                        Copyright_LorriVik_g326._g329(typeText);
                }

                if (!skipInitializer)
                {
                    int closeBrace = _g372._g380(line, openBrace);

                    if (closeBrace > -1)
                    {
                        if (genericPart.Length > 0)
                        {
                            var typeArgumentList = _g2163.Copyright_LorriVik_g2171(genericPart);

                            if (typeArgumentList.Count == 1)
                                _g624._g644(ref line, typeArgumentList[0], _g415.ListType, openBrace, ref closeBrace);

                            else if (typeArgumentList.Count == 2)
                                _g624._g644(ref line, typeArgumentList[1], _g415.DictionaryType, openBrace, ref closeBrace);
                        }

                        string contents = _g372._g377(line, openBrace, closeBrace);

                        if (contents.Trim().Length == 0)
                        {
                            line = line.Remove(openBrace, 1 + closeBrace - openBrace);

                            continue;
                        }

                        string result = "";

                        string[] items = _g2590.Copyright_LorriVik_g2636(contents.Trim(), ',', false);

                        for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
                        {

                            int equalsIndex = _g2590._g2639(items[itemIndex], '=', 0);

                            if (equalsIndex > -1 && !_g372.Copyright_LorriVik_g391(items[itemIndex], equalsIndex, _g370.Curly))
                            {
                                hasNamedFields = true;

                                string fieldName = _g2189._g2199(items[itemIndex], 0);

                                if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(Copyright_LorriVik_g2566._g2567(items[itemIndex]), fieldName + "="))
                                {
                                    if (anonymousType)
                                    {
                                        items[itemIndex] = "Key ." + items[itemIndex].Trim();
                                    }
                                    else
                                    {
                                        items[itemIndex] = "." + items[itemIndex].Trim();

                                        if (typeName.Length > 0 && Copyright_LorriVik_g2566.Copyright_LorriVik_g2571(Copyright_LorriVik_g2566._g2567(items[itemIndex]), "." + fieldName + "={"))
                                        {
                                            if (_g4130.Copyright_LorriVik_g3616._g223(fieldName, typeName, out var recordType) ||
                                                _g3615.Copyright_LorriVik_g3616._g223(fieldName, typeName, out recordType))
                                            {
                                                int braceIndex = items[itemIndex].IndexOf('{');
                                                items[itemIndex] = items[itemIndex].Insert(braceIndex, "New " + recordType + " ");
                                            }
                                        }
                                    }
                                }

                                if (itemIndex < items.Length - 1)
                                {
                                    string lastWord = _g2189.Copyright_LorriVik_g2196(items[itemIndex], -1);

                                    if (lastWord.Length > 0)
                                    {
                                        int wordIndex = Copyright_LorriVik_g2566._g2579(items[itemIndex], lastWord);

                                        if (_g2189.Copyright_LorriVik_g2196(items[itemIndex].Substring(0, wordIndex), -1) == "select")
                                        {
                                            equalsIndex = _g2590._g2639(items[itemIndex], '=', 0);

                                            items[itemIndex] = items[itemIndex].Substring(0, equalsIndex) + " = (" + items[itemIndex].Substring(equalsIndex + 1).TrimStart() + ")";
                                        }
                                    }
                                }
                            }

                            else if (anonymousType)
                            {
                                if (_g2189._g2194(items[itemIndex].Trim()))
                                    items[itemIndex] = "Key " + items[itemIndex].Trim();
                            }

                            else if (typeArguments.Length > 0)
                                items[itemIndex] = items[itemIndex].Trim();

                            if (itemIndex > 0)
                                result += ", ";

                            result += items[itemIndex];
                        }

                        if (result.Length > 0)
                            line = Copyright_LorriVik_g2566._g2568(line, openBrace + 1, contents.Length, result);
                        else
                        {
                            line = line.Remove(openBrace, 1 + closeBrace - openBrace);

                            continue;
                        }
                    }
                }

                if (hasNamedFields)
                {
                    line = line.Insert(openBrace, " With ");

                    _g2590._g2642(ref line);
                }
                else
                {
                    line = line.Insert(openBrace, " From ");

                    _g2590._g2642(ref line);
                }
            }
        }
    }

    private static void _g3969(ref string line, Copyright_LorriVik_g3891 converter, bool alreadyConverted,
        bool isCustomEvent, List<string> lines, int lineIndex)
    {
        if (isCustomEvent && _g624._g640(ref line))
            _g2293.Copyright_LorriVik_g2316(_g573.NoEquivalentToReadOnlyStructMembers);

        if (!alreadyConverted)
            _g1195._g1198(ref line, false, (converter == null ||
                _g3748.Copyright_LorriVik_g3616._g2493().Length > 0));

        line = _g2590._g2635(line, _g3367.Copyright_LorriVik_g861, _g3367._g3453, false);

        line = _g2590._g2635(line, _g832._g833 + " ", "");
        line = _g2590._g2635(line, _g832._g873 + " ", "");
        line = _g2590._g2635(line, _g832.Copyright_LorriVik_g886 + " ", "");

        if (_g2590.Copyright_LorriVik_g2641(line, _g832._g554, 0) > -1 && !_g2590._g2619(line, line.Length - 1, _g832._g554))
            line = _g2590._g2635(line, _g832._g554, _g3367._g3454, false);

        line = _g2590._g2635(line, _g832.Copyright_LorriVik_g866, _g3367._g3453, false);

        string eventName = _g650._g688(line);

        int equalsIndex = _g2590._g2639(line, '=', 0);

        int nameIndex;

        if (equalsIndex > -1)
        {
            nameIndex = _g2590._g2643(line, eventName, equalsIndex);

            if (Copyright_LorriVik_g2566._g2574(line, "= Nothing"))
            {
                line = line.Substring(0, equalsIndex).TrimEnd();
            }

            else
                _g2293.Copyright_LorriVik_g2316(_g573.CannotAssignToEventsInEventDeclaration);
        }

        else
            nameIndex = _g2590._g2643(line, eventName);

        bool isQualified = _g2189._g2197(line, nameIndex);

        string qualifier;
        if (isQualified)
        {
            qualifier = _g2189.Copyright_LorriVik_g2196(line, nameIndex + eventName.Length - 1);

            nameIndex = _g2590._g2643(line, qualifier, nameIndex + eventName.Length - 1);

            line = _g2590._g2633(line, qualifier, eventName, false);
        }
        else
            qualifier = "";

        int spaceIndex = _g2590._g2643(line, ' ', nameIndex);
        string delegateType;

        if (spaceIndex > -1)
        {
            delegateType = _g2753.Copyright_LorriVik_g2811(line, spaceIndex, Copyright_LorriVik_g2751.None);

            if (_g4130.Copyright_LorriVik_g3616._g4192(delegateType, 0))
                _g2293.Copyright_LorriVik_g2316(_g573.EventWithNonVoidDelegateType);

            if (isCustomEvent)
                line = _g2590._g2633(line, "event", _g3367._g3380, false);
            else
                line = _g2590._g2633(line, "event", _g3367._g3407, false);

            line = _g2590._g2633(line, delegateType + " " + eventName, eventName + " " + _g3367._g3372 + " " + delegateType, false);
        }

        else
            delegateType = "";

        if (isCustomEvent)
        {
            converter._g3909 = delegateType;

            int blockEnd = Copyright_LorriVik_g816._g822(lines, lineIndex);

            if (blockEnd > -1)
            {
                for (int index = lineIndex + 2; index < blockEnd; index++)
                {
                    string statement = lines[index];

                    int plusEqualsIndex = _g2590._g2639(statement, "+=", 0, true);

                    if (plusEqualsIndex > -1 && !_g372.Copyright_LorriVik_g391(statement, plusEqualsIndex, _g370.Round))
                    {
                        string target = statement.Substring(0, plusEqualsIndex).Trim();

                        if (_g2189._g2194(target))
                        {
                            if (_g4130.Copyright_LorriVik_g3616._g4179(target))
                            {
                                converter.Copyright_LorriVik_g3911 = target;
                                break;
                            }
                            else if (_g4130.Copyright_LorriVik_g3616._g4137(target))
                            {
                                converter._g3910 = target;
                                break;
                            }
                        }
                    }
                }
            }
        }

        string implementsClause;

        if (isQualified)
            implementsClause = " " + _g3367._g857 + " " + qualifier;

        else if (converter != null)
        {
            implementsClause = "";

            var interfaces = _g3748.Copyright_LorriVik_g3616.Copyright_LorriVik_g2516;

            if (interfaces != null)
            {
                bool found = false;

                foreach (string interfaceName in interfaces)
                {
                    string baseName = _g1230.Copyright_LorriVik_g1231(interfaceName, out var isGeneric, out var typeArguments);

                    int typeArgumentCount;

                    if (isGeneric)
                    {
                        typeArgumentCount = _g2163._g2172(typeArguments);
                    }
                    else
                        typeArgumentCount = 0;

                    string declaringType = "";

                    bool hasEvent;

                    if (_g4130.Copyright_LorriVik_g3616._g717(baseName, typeArgumentCount))
                        hasEvent = _g4130.Copyright_LorriVik_g3616._g3804(baseName, eventName, typeArgumentCount, out declaringType, false);
                    else if (_g3615.Copyright_LorriVik_g3616._g3634(baseName, typeArgumentCount))
                        hasEvent = _g3615.Copyright_LorriVik_g3616._g3617(baseName, eventName, typeArgumentCount, out declaringType, false);
                    else if (_g3615.Copyright_LorriVik_g3616._g3633(baseName, typeArgumentCount))
                        hasEvent = _g3615.Copyright_LorriVik_g3616._g3618(baseName, eventName, typeArgumentCount, out declaringType, false);
                    else
                        hasEvent = false;

                    if (hasEvent && !_g4130.Copyright_LorriVik_g3616._g4142(eventName, declaringType))
                    {
                        string displayName;
                        if (isGeneric)
                        {
                            displayName = _g2753._g2797(declaringType) + typeArguments;

                            declaringType += typeArguments;
                        }
                        else
                            displayName = _g2753._g2797(declaringType);

                        if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(implementsClause, displayName + "." + eventName) == -1)
                        {
                            if (Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(declaringType, interfaceName) > -1)
                            {
                                declaringType = interfaceName;
                            }

                            if (found)
                                implementsClause = implementsClause + ", " + declaringType + "." + eventName;
                            else
                            {
                                implementsClause = " " + _g3367._g857 + " " + declaringType + "." + eventName;

                                found = true;
                            }
                        }
                    }
                }
            }
        }
        else
            implementsClause = "";

        if (implementsClause.Length > 0)
            line += implementsClause;

        return;
    }

    private static void Copyright_LorriVik_g3971(ref string line)
    {
        foreach (string methodName in _g3970.Keys)
        {
            string call = "." + methodName + "()";

            int index = -1;

            while (index + 1 < line.Length && (index = _g2590._g2639(line, call, index + 1)) > -1)
            {
                if (App.IsCancelled) return;

                string target = _g2753.Copyright_LorriVik_g2811(line, index, Copyright_LorriVik_g2751.None);

                int targetIndex = _g2590._g2643(line, target, index);

                string replacement = _g3970[methodName];

                line = Copyright_LorriVik_g2566._g2568(line, targetIndex, target.Length + call.Length, replacement + "(" + target + ")");
            }
        }
    }

    private static void _g3973(ref string line)
    {
        foreach (string methodName in _g3972.Keys)
        {
            string call = "." + methodName + "()";

            int index = -1;

            while (index + 1 < line.Length && (index = _g2590._g2639(line, call, index + 1)) > -1)
            {
                if (App.IsCancelled) return;

                string target = _g2753.Copyright_LorriVik_g2811(line, index, Copyright_LorriVik_g2751.None);

                int targetIndex = _g2590._g2643(line, target, index);

                string replacement = _g3972[methodName];

                line = Copyright_LorriVik_g2566._g2568(line, targetIndex, target.Length + call.Length, replacement + "(" + target + ")");
            }
        }
    }

    private static void _g3974(ref string line)
    {
        string call = ".ToString()";

        int index = -1;

        while (index + 1 < line.Length && (index = _g2590._g2639(line, call, index + 1)) > -1)
        {
            if (App.IsCancelled) return;

            string target = _g2753.Copyright_LorriVik_g2811(line, index, Copyright_LorriVik_g2751.None);

            int targetIndex = _g2590._g2643(line, target, index);

            line = Copyright_LorriVik_g2566._g2568(line, targetIndex, target.Length + call.Length, "CStr(" + target + ")");
        }
    }

    private static void _g3975(ref string line)
    {
        int index = -1;

        while (index + 1 < line.Length && (index = _g2590._g2639(line, ".Length", index + 1)) > -1)
        {
            if (App.IsCancelled) return;

            switch (_g2590._g2655(line, index + ".Length".Length))
            {
                case '(':
                case '[':
                    break;

                default:

                    string target = _g2753.Copyright_LorriVik_g2811(line, index, Copyright_LorriVik_g2751.None);

                    if (Copyright_LorriVik_g3076.Copyright_LorriVik_g3121(target))
                    {
                        int targetIndex = _g2590._g2643(line, target, index);

                        line = Copyright_LorriVik_g2566._g2568(line, targetIndex, target.Length + ".Length".Length, "Microsoft.VisualBasic.Strings.Len(" + target + ")");
                    }

                    break;
            }
        }
    }

    private static void Copyright_LorriVik_g3976(ref string line, Copyright_LorriVik_g3891 converter,
        List<string> lines, int lineIndex)
    {
        line = _g2590._g2635(line, _g832._g838, _g3367._g838, false);

        int openParen = line.IndexOf('(');

        if (openParen > -1)
        {
            string contents = _g372._g378(line, openParen);

            int spaceIndex = contents.IndexOf(' ');

            if (spaceIndex > -1)
            {
                string typeName, typeArguments;
                int genericIndex = Copyright_LorriVik_g2566.Copyright_LorriVik_g2576(contents, "(Of ");

                if (genericIndex > -1)
                {
                    typeName = contents.Substring(0, genericIndex).TrimEnd();

                    int closeParen = _g372._g380(contents, genericIndex);

                    if (closeParen > -1)
                        typeArguments = contents.Substring(genericIndex, 1 + closeParen - genericIndex);

                    else
                        return;
                }
                else
                {
                    typeName = contents.Substring(0, spaceIndex);

                    typeArguments = "";
                }

                string variableName = _g2189.Copyright_LorriVik_g2196(contents, -1);

                string declaration = variableName + " " + _g3367._g3372 + " " + typeName + typeArguments;

                line = Copyright_LorriVik_g2566._g2568(line, openParen + 1, contents.Length, declaration);

                _g4130.Copyright_LorriVik_g3616.Copyright_LorriVik_g4151(variableName, false, typeName, converter._g3912.Count + 1, false,
                    typeArguments, "", true, "", false, false);

                // Look at the next line to see if it contains a filter like "@when(StringValue = "Hello")"
                int nextLineIndex = _g2753._g2803(lines, lineIndex + 1);

                if (nextLineIndex > -1)
                {
                    string nextLine = lines[nextLineIndex].Trim();

                    if (_g2590._g2618(nextLine, 0, "@when (", true, true) || _g2590._g2618(nextLine, 0, "@when(", true, true))
                    {
                        nextLine = _g2590._g2635(nextLine, "@when", "When", false);

                        int filterOpen = nextLine.IndexOf('(');

                        int filterClose = _g372._g380(nextLine, filterOpen);

                        nextLine = nextLine.Remove(filterClose, 1);

                        nextLine = nextLine.Remove(filterOpen, 1);

                        // Make sure there is a space between "When" and the condition
                        if (nextLine[filterOpen] != ' ')
                            nextLine = nextLine.Insert(filterOpen, " ");

                        line = line + " " + nextLine;

                        lines[nextLineIndex] = "ignore";
                    }

                    else if (_g778._g793(nextLine))
                    {
                        nextLine = _g2590._g2635(nextLine, _g832.Copyright_LorriVik_g856, "When", false);

                        int filterOpen = nextLine.IndexOf('(');
                        int filterClose = _g372._g380(nextLine, filterOpen);

                        nextLine = nextLine.Remove(filterClose, 1);

                        nextLine = nextLine.Remove(filterOpen, 1);

                        // Make sure there is a space between "When" and the condition
                        if (nextLine[filterOpen] != ' ')
                            nextLine = nextLine.Insert(filterOpen, " ");

                        line = line + " " + nextLine;

                        lines[nextLineIndex] = "ignore";
                    }
                }
            }

            else
            {
                converter.Copyright_LorriVik_g3896 += 1;

                string exceptionDeclaration = "e" + converter.Copyright_LorriVik_g3896 + " As " + contents;

                line = Copyright_LorriVik_g2566._g2568(line, openParen + 1, contents.Length, exceptionDeclaration);
            }

            int closingParen = _g372._g380(line, openParen);

            line = line.Remove(closingParen, 1);

            if (line[openParen - 1] == ' ')
                line = line.Remove(openParen, 1);

            else
                line = Copyright_LorriVik_g2566._g2569(line, openParen, ' ');
        }
    }
#endregion
}
