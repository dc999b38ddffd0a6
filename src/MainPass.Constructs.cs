/*
 * Rewrites one source line, held as a string passed by reference, from C#-style constructs into
 * Visual Basic forms: hex literal suffixes, reference comparisons, lock headers, the ?? operator,
 * object and collection initializers, event declarations, catch clauses, and member calls turned
 * into function calls. Most methods scan the line with a moving index, rewrite the match, and
 * resume the search just after it. Each pass checks App.IsCancelled, so a cancelled run returns
 * with the line partly rewritten. Several methods also change shared state. They insert lines into
 * the caller's line list or overwrite later entries, add Notes flags, record symbols in
 * UserSymbolTracker, and set fields on the MainPass instance passed in.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
#endregion

internal sealed partial class MainPass
{
#region Event Handling Methods
    /// <summary>
    /// Adds U, L or UL to an &amp;H literal when NumericHelper reports an unsigned int, long or
    /// unsigned long type for it. Only literals whose first digit is 8 through F and whose length,
    /// counting the "&amp;H", is at least ten are checked. When insideCInt is set and a literal
    /// directly follows "CInt(", the break leaves the while loop, so no later literal on the line
    /// is changed either.
    /// </summary>
    private static void AddHexLiteralSuffixes(ref string line, bool insideCInt)
    {
        // Starts at -1 so the first search begins at index 0; each later search starts one past
        // the previous match.
        int hexIndex = -1;

        while ((hexIndex = StringHelper.IndexOfOutsideStrings(line, "&H", hexIndex + 1, false)) > -1)
        {
            if (App.IsCancelled) return;

            // There must be at least one character after "&H"
            if (hexIndex + 2 < line.Length)
            {
                // Careful not to mess up conversions from Hex like "CInt(&H100)"
                if (insideCInt && StringHelper.EndsWithAt(line, hexIndex - 1, "CInt(", true))
                    break;

                // Only a leading digit from 8 through F reaches the suffix logic; any other digit
                // matches no case and the line is left as it is.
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

                        // The helper gets the rest of the line from "&H" onward, and the returned
                        // length includes the two prefix characters. For example, "&H80000000" is
                        // 10 characters: two for the prefix and eight digits. So hexIndex +
                        // literalLength is the first position after the literal.
                        int literalLength = NumericHelper.GetHexLiteralLength(line.Substring(hexIndex));

                        // 10 is the minimum length that the type needs to be other than int
                        if (literalLength >= 10)
                        {
                            // The helper sets invalid, and an invalid literal gets no suffix.
                            var literalType = NumericHelper.GetHexLiteralType(line.Substring(hexIndex, literalLength), out var invalid);

                            if (!invalid)
                            {
                                string suffix = "";

                                // Any other reported type leaves suffix empty, so nothing is
                                // added.
                                switch (literalType)
                                {
                                    case DataType.UnsignedInt:
                                        suffix = "U";
                                        break;
                                    case DataType.Long:
                                        suffix = "L";
                                        break;
                                    case DataType.UnsignedLong:
                                        suffix = "UL";
                                        break;
                                }

                                if (suffix.Length > 0)
                                {
                                    // A literal that ends the line gets the suffix appended.
                                    // Otherwise the suffix is inserted right after the digits,
                                    // unless the next character is already an L or U suffix, so an
                                    // existing suffix is never doubled.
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

    /// <summary>
    /// Passes every operand that needs reference equality to StatementsCS.ConvertEqualityOperators:
    /// Nothing, Me, DBNull.Value, GetType(...) calls and Cursor, the last two including any
    /// qualifier before them. Start and end are passed by reference, so the helper can rewrite the
    /// surrounding comparison and move the positions from which the next search resumes.
    /// </summary>
    private static void ConvertReferenceComparisons(ref string line, string context)
    {
        int keywordIndex = -1;

        while ((keywordIndex = StringHelper.IndexOfWord(line, VBKeywords.Nothing, keywordIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int keywordEnd = keywordIndex + VBKeywords.Nothing.Length;

            StatementsCS.ConvertEqualityOperators(ref line, VBKeywords.Nothing, context, ref keywordIndex, ref keywordEnd);
        }

        // Me is handled only inside a reference type whose context has no user-defined equality
        // operator. Otherwise the Me loop is skipped and comparisons with Me stay as written.
        if (!TypeScope.Instance.IsValueType && !UserSymbolTracker.Instance.HasEqualityOperator(context))
        {
            int meIndex = -1;

            while ((meIndex = StringHelper.IndexOfWord(line, "Me", meIndex + 1)) > -1)
            {
                if (App.IsCancelled) return;

                // End is one past the keyword; for example, Me found at index 4 gives meEnd 6.
                int meEnd = meIndex + "Me".Length;

                StatementsCS.ConvertEqualityOperators(ref line, "Me", context, ref meIndex, ref meEnd);
            }
        }

        int dbNullIndex = -1;

        while ((dbNullIndex = StringHelper.IndexOfWord(line, "DBNull.Value", dbNullIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int dbNullEnd = dbNullIndex + "DBNull.Value".Length;

            StatementsCS.ConvertEqualityOperators(ref line, "DBNull.Value", context, ref dbNullIndex, ref dbNullEnd);
        }

        int getTypeIndex = -1;

        while ((getTypeIndex = StringHelper.IndexOfCode(line, "GetType(", getTypeIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int openParen = line.IndexOf('(', getTypeIndex);

            // A GetType call whose ')' is not on this line is left alone, and the search moves on.
            var closeParen = BracketHelper.FindClosingBracket(line, openParen);

            if (closeParen > -1)
            {
                var end = closeParen + 1;

                int start;
                // For a qualified call such as "obj.GetType()", the operand must include the
                // qualifier. getTypeIndex - 1 - 1 steps back over the dot to the last character of
                // "obj".
                if (IdentifierHelper.IsPartOfMemberAccess(line, getTypeIndex))
                {
                    string qualifier = IdentifierHelper.GetQualifiedWordBefore(line, getTypeIndex - 1 - 1);

                    // Searches back from the call for the qualifier text to find where the whole
                    // operand starts.
                    start = StringHelper.LastIndexOf(line, qualifier, getTypeIndex);
                }
                else
                    start = getTypeIndex;

                // For "If obj.GetType() = t", start is at "obj" and end is one past ")", so
                // expression is "obj.GetType()".
                string expression = line.Substring(start, end - start);

                StatementsCS.ConvertEqualityOperators(ref line, expression, context, ref start, ref end);
            }
        }

        int cursorIndex = -1;

        while ((cursorIndex = StringHelper.IndexOfCode(line, "Cursor", cursorIndex + 1)) > -1)
        {
            if (App.IsCancelled) return;

            int cursorEnd = cursorIndex + "Cursor".Length;

            int start;
            // Same qualifier handling as for GetType, but with no brackets: for "Me.Cursor", the
            // operand runs from "Me" to just after "Cursor".
            if (IdentifierHelper.IsPartOfMemberAccess(line, cursorIndex))
            {
                string qualifier = IdentifierHelper.GetQualifiedWordBefore(line, cursorIndex - 1 - 1);

                start = StringHelper.LastIndexOf(line, qualifier, cursorIndex);
            }
            else
                start = cursorIndex;

            string expression = line.Substring(start, cursorEnd - start);

            StatementsCS.ConvertEqualityOperators(ref line, expression, context, ref start, ref cursorEnd);
        }
    }

    /// <summary>
    /// Replaces the lock keyword with SyncLock and removes the parentheses around the locked
    /// expression.
    /// </summary>
    private static void ConvertLock(ref string line)
    {
        line = StringHelper.ReplaceWord(line, "lock", VBKeywords.SyncLock, false);

        // This line removes the unnecessary parenthesis
        int openParen = line.IndexOf('(');

        // Only the first '(' on the line is treated. Without one, or without its matching ')',
        // only the keyword is replaced.
        if (openParen > -1)
        {
            int closeParen = BracketHelper.FindClosingBracket(line, openParen);

            if (closeParen > -1)
            {
                // The ')' is removed before the '('. Removing '(' first would shift closeParen one
                // place to the left.
                line = line.Remove(closeParen, 1);

                // If a space already precedes '(', the bracket is deleted; otherwise it becomes
                // the separating space. So "SyncLock(x)" and "SyncLock (x)" both end as "SyncLock
                // x".
                if (line[openParen - 1] == ' ')
                    line = line.Remove(openParen, 1);

                else
                    line = StringHelper.ReplaceCharAt(line, openParen, ' ');
            }
        }
    }

    /// <summary>
    /// Rewrites each "left ?? right" on the line. A throw on the right of a plain assignment in a
    /// lambda body becomes an if/else block inserted after this line. A right operand that starts
    /// with '(' and is a method call gives a conditional expression. Any other right operand gives
    /// "If(left, right)". linesInserted tells the caller that lines were added after lineIndex.
    /// </summary>
    private static void ConvertNullCoalescingOperator(ref string line, StringBuilder output,
        List<string> lines, int lineIndex, MainPass converter, out bool linesInserted, DirectiveState context)
    {
        linesInserted = false;

        // Starts at -2 so the first search begins at 0; each later search skips the two characters
        // of the matched operator.
        int operatorIndex = -2;

        while ((operatorIndex = StringHelper.IndexOfOutsideStrings(line, "??", operatorIndex + 2, true)) > -1)
        {
            if (App.IsCancelled) return;

            // The If statement needs a condition and a false expression

            string left = ExpressionHelper.GetPrecedingExpression(line, operatorIndex, ExpressionOptions.None).Trim();

            // When either operand comes back empty, control falls to the end of the loop body. A
            // CoalesceOperator note is added and the method returns, leaving this and any later ??
            // unchanged.
            if (left.Length > 0)
            {
                string right = ExpressionHelper.GetFollowingExpression(line, operatorIndex + 1, ExpressionOptions.None).Trim();

                if (right.Length > 0)
                {
                    // Make sure there is a space between "??" and the next operand
                    if (line[operatorIndex + 2] != ' ')
                        line = line.Insert(operatorIndex + 2, " ");

                    // We need a space between the first operand and "??"
                    if (line[operatorIndex - 1] != ' ')
                        line = line.Insert(operatorIndex, " ");

                    // Left operands for which NeedsParentheses is true are wrapped, so the
                    // .HasValue access or the != test below applies to the whole operand.
                    string enclosedLeft = (ExpressionHelper.NeedsParentheses(left)) ? 
                        "(" + left + ")" : left;

                    // Searches back from the operator for where left begins; the characters before
                    // that position decide the '=' and ':' cases below.
                    int leftIndex = StringHelper.LastIndexOf(line, left, operatorIndex);
                    var blockType = ExpressionHelper.Find_Statement_Position(line);

                    if (!StringHelper.StartsWith(right, '(') || !ExpressionHelper.IsMethodCall(right))
                    {
                        // This path needs all of these: a lambda body, no enclosing statement
                        // block, a right operand starting with "throw ", and an '=' just before
                        // left that is not the end of a compound operator such as "+=". The text
                        // before '=' becomes label, the assignment target.
                        if (converter._isLambdaBody && blockType == StatementPosition.None &&
                            StringHelper.StartsWith(right, "throw ") && leftIndex > 0 && StringHelper.PreviousChar(line, leftIndex - 1) == '=')
                        {
                            int equalsIndex = line.LastIndexOf('=', leftIndex - 1);

                            if (!ExpressionHelper.IsCompoundOperatorChar(StringHelper.PreviousChar(line, equalsIndex - 1)))
                            {
                                string label = line.Substring(0, equalsIndex).Trim();

                                string indentation = StringHelper.GetIndent(line);

                                // When left ends with ')', its value is first stored in
                                // Formatting.TempVariableName. The test and the assignment then
                                // use that variable instead of repeating left, and five lines are
                                // inserted instead of four.
                                if (StringHelper.EndsWith(left, ')'))
                                {
                                    string varName = Formatting.TempVariableName;

                                    lines.Insert(lineIndex + 1, indentation + "var " + varName + " = " + left + ";");

                                    lines.Insert(lineIndex + 2, indentation + "if (" + varName + " != Nothing)");

                                    lines.Insert(lineIndex + 3, indentation + Indentation.Unit + label + " = " + varName + ";");

                                    lines.Insert(lineIndex + 4, indentation + "else");

                                    lines.Insert(lineIndex + 5, indentation + Indentation.Unit + right + ";");
                                }
                                else
                                {
                                    lines.Insert(lineIndex + 1, indentation + "if (" + left + " != Nothing)");

                                    lines.Insert(lineIndex + 2, indentation + Indentation.Unit + label + " = " + left + ";");

                                    lines.Insert(lineIndex + 3, indentation + "else");

                                    lines.Insert(lineIndex + 4, indentation + Indentation.Unit + right + ";");
                                }

                                linesInserted = true;

                                // The method returns at once, so any further ?? on this line is
                                // not processed here; the current line itself is not rewritten.
                                return;
                            }
                        }

                        // For example, "y = a ?? b" becomes "y = If(a, b)". The exact "left ??
                        // right" text can be found because the spacing around "??" was made
                        // uniform above.
                        line = StringHelper.Replace(line, left + " ?? " + right, "If(" + left + ", " + right + ")", true, true);
                    }

                    else
                    {
                        string varName = "";

                        // Calling a method more than once unnecessarily can cause problems, so store the value in a temp variable
                        bool useTempVariable = (StringHelper.EndsWith(left, ')') && BracketHelper.FindOpeningBracket(left, left.Length - 1) > 0 &&
                            output != null && blockType != StatementPosition.SwitchBlock && 
                            blockType != StatementPosition.DoWhileBlock && blockType != StatementPosition.OtherBlock);

                        // A temp variable is used only when all of these hold: left ends with ')',
                        // its matching '(' is past index 0, an output buffer is given, and the
                        // block type is not SwitchBlock, DoWhileBlock or OtherBlock.
                        if (useTempVariable)
                        {
                            varName = Formatting.TempVariableName;

                            string assignment = varName + " = " + left + ";";

                            // A known full type name gives a typed declaration; otherwise "var" is
                            // used. The declaration is converted on its own through Convert.
                            // InsertConvertedStatement then places it in output or lines according
                            // to blockType, and it also receives the bare assignment text.
                            string typeName = DeclarationAnalyzer.GetFullTypeName(left);

                            string localVarDeclQuery;
                            if (typeName.Length > 0)
                                localVarDeclQuery = typeName + " " + varName + " = " + left + ";";
                            else
                                localVarDeclQuery = "var " + varName + " = " + left + ";";

                            var convertedDeclaration = Convert(localVarDeclQuery, true, null, false);

                            ExpressionHelper.InsertConvertedStatement(ref line, blockType, output,
                                convertedDeclaration, lines, lineIndex, out var inserted, converter, assignment, context);
                        }

                        // A ':' directly before left makes the whole replacement get wrapped in
                        // parentheses.
                        bool needsParentheses = (leftIndex > 0 && StringHelper.PreviousChar(line, leftIndex - 1) == ':');

                        string replacement;
                        // When left has a value type with a nonempty suffix, and the type is not
                        // String, the test uses .HasValue; otherwise it compares against the null
                        // keyword. With temp t this gives "t.HasValue ? t : right" or "(t != <null
                        // keyword>) ? t : right".
                        if (TypeNameHelper.TryGetExpressionType(left, out var declaredType, out var suffix, out var rest, false, false) &&
                            suffix.Length > 0 && TypeNameConversion.IsValueExpression(declaredType) &&
                            TypeNameHelper.GetDataType(declaredType) != DataType.String)
                        {
                            if (varName.Length > 0)
                                replacement = varName + ".HasValue ? " + varName + " : " + right;
                            else
                                replacement = enclosedLeft + ".HasValue ? " + left + " : " + right;
                        }
                        else if (varName.Length > 0)
                            replacement = "(" + varName + " != " + LanguageKeywords.NullKeyword + ") ? " + varName + " : " + right;
                        else
                            replacement = "(" + enclosedLeft + " != " + LanguageKeywords.NullKeyword + ") ? " + left + " : " + right;

                        if (needsParentheses)
                            replacement = "(" + replacement + ")";

                        line = StringHelper.Replace(line, left + " ?? " + right, replacement, false, true);
                    }

                    // CurrentLine is refreshed after each rewrite, so readers of
                    // MainPass.CurrentLine see the new text. The next search then resumes two past
                    // the old operator position.
                    MainPass.CurrentLine = line;

                    continue;
                }
            }

            Notes.Add(ControlFlags.CoalesceOperator);

            return;
        }
    }

    /// <summary>
    /// For each New followed by an initializer brace, it first classifies the type text as
    /// anonymous, generic, plain or a non-generic collection. It then rewrites the items inside the
    /// braces, and inserts " With " before the brace when any item is named, or " From " otherwise.
    /// Named items get a leading '.', and in anonymous types a "Key" prefix as well.
    /// </summary>
    private static void ConvertObjectInitializers(ref string line)
    {
        int keywordIndex = -1;

        while ((keywordIndex = StringHelper.IndexOfWord(line, VBKeywords.New, keywordIndex + 1, false)) > -1)
        {
            if (App.IsCancelled) return;

            int openBrace = ExpressionHelper.FindInitializerBrace(line, keywordIndex);

            if (openBrace != -1)
            {
                bool anonymousType = false;
                int typeStart = keywordIndex + CSharpKeywords.New.Length;

                string genericPart = "";
                string typeName = "";
                string typeArguments = "";
                bool skipInitializer = false;

                string typeText = line.Substring(typeStart, openBrace - typeStart).Trim();
                bool hasNamedFields = false;

                // "New With {" is already in Visual Basic anonymous-type form and is skipped.
                if (typeText == "With")
                {
                    continue;
                }
                else if (StringHelper.EndsWith(typeText, ')'))
                {
                    // For "List(Of Integer)", openParen is 4 and closeParen 15. So genericPart is
                    // "(Of Integer)", typeArguments is "Integer" and typeName is "List".
                    int openParen = typeText.IndexOf('(');

                    // Type text ending in ')' without any '(' is skipped.
                    if (openParen <= -1)
                        continue;

                    if (StringHelper.StartsWithAt(typeText, openParen, "(Of ", false, true))
                    {
                        int closeParen = BracketHelper.FindClosingBracket(typeText, openParen);

                        if (closeParen > -1)
                        {
                            genericPart = typeText.Substring(openParen, 1 + closeParen - openParen);

                            int lastArgIndex = closeParen - 1;

                            int argumentsStart = openParen + "(Of ".Length;

                            typeArguments = typeText.Substring(argumentsStart, 1 + lastArgIndex - argumentsStart).Trim();
                        }
                    }

                    typeName = typeText.Substring(0, openParen).Trim();

                    if (!IdentifierHelper.IsIdentifier(typeName))
                        continue;

                    // Web conversions record each type name used in an initializer in
                    // TypeUsageTracker.
                    if (Conversion.Session.IsWebConversion)
                        TypeUsageTracker.Register(typeName);

                    // A non-generic collection type, as reported by IsNonGenericCollection, skips
                    // the item rewriting below but still gets " From " before its brace.
                    if (typeArguments.Length == 0)
                        skipInitializer = TypeNameConversion.IsNonGenericCollection(typeName);
                }
                else if (typeText.Length == 0)
                {
                    // An empty type text, as in "New {", is an anonymous type. It always gets "
                    // With ", even when no item is named.
                    anonymousType = true;

                    hasNamedFields = true;
                }

                else
                {
                    if (!IdentifierHelper.IsIdentifier(typeText))
                        continue;

                    skipInitializer = TypeNameConversion.IsNonGenericCollection(typeText);

                    if (Conversion.Session.IsWebConversion)
                        TypeUsageTracker.Register(typeText);
                }

                if (!skipInitializer)
                {
                    int closeBrace = BracketHelper.FindClosingBracket(line, openBrace);

                    if (closeBrace > -1)
                    {
                        if (genericPart.Length > 0)
                        {
                            // With one type argument, the items are treated as list elements. With
                            // two, they are treated as dictionary entries typed by the second
                            // argument. ConvertInitializerItems may move closeBrace.
                            var typeArgumentList = GenericArguments.GetTypeArguments(genericPart);

                            if (typeArgumentList.Count == 1)
                                ArgumentHelper.ConvertInitializerItems(ref line, typeArgumentList[0], ElementKind.ListType, openBrace, ref closeBrace);

                            else if (typeArgumentList.Count == 2)
                                ArgumentHelper.ConvertInitializerItems(ref line, typeArgumentList[1], ElementKind.DictionaryType, openBrace, ref closeBrace);
                        }

                        string contents = BracketHelper.GetContents(line, openBrace, closeBrace);

                        // An empty initializer has its braces removed, and neither With nor From
                        // is added.
                        if (contents.Trim().Length == 0)
                        {
                            line = line.Remove(openBrace, 1 + closeBrace - openBrace);

                            continue;
                        }

                        string result = "";

                        string[] items = StringHelper.Split(contents.Trim(), ',', false);

                        for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
                        {

                            int equalsIndex = StringHelper.IndexOfCode(items[itemIndex], '=', 0);

                            // An item counts as named when it has an '=' outside nested curly
                            // braces. For example, "Name = x" is named, but "{a = 1}" is not.
                            if (equalsIndex > -1 && !BracketHelper.IsInsideBrackets(items[itemIndex], equalsIndex, BracketKind.Curly))
                            {
                                hasNamedFields = true;

                                string fieldName = IdentifierHelper.GetWordAfter(items[itemIndex], 0);

                                // An item is prefixed only when it starts with its field name
                                // followed directly by '=', ignoring spaces. "Name = x" becomes
                                // ".Name = x", or "Key .Name = x" in an anonymous type.
                                if (StringHelper.StartsWith(StringHelper.RemoveWhitespace(items[itemIndex]), fieldName + "="))
                                {
                                    if (anonymousType)
                                    {
                                        items[itemIndex] = "Key ." + items[itemIndex].Trim();
                                    }
                                    else
                                    {
                                        items[itemIndex] = "." + items[itemIndex].Trim();

                                        // When a named field's value is itself a brace list, "New
                                        // T " is inserted before the brace if the field type T is
                                        // found. So ".Pos = {1, 2}" becomes ".Pos = New T {1, 2}".
                                        if (typeName.Length > 0 && StringHelper.StartsWith(StringHelper.RemoveWhitespace(items[itemIndex]), "." + fieldName + "={"))
                                        {
                                            if (UserSymbolTracker.Instance.TryGetFieldType(fieldName, typeName, out var recordType) ||
                                                CSConvert.Converter.TryGetFieldType(fieldName, typeName, out recordType))
                                            {
                                                int braceIndex = items[itemIndex].IndexOf('{');
                                                items[itemIndex] = items[itemIndex].Insert(braceIndex, "New " + recordType + " ");
                                            }
                                        }
                                    }
                                }

                                // For every item except the last, if the word before its last word
                                // is "select", the value after '=' is wrapped in parentheses. For
                                // example, "Q = from x in y select x" becomes "Q = (from x in y
                                // select x)".
                                if (itemIndex < items.Length - 1)
                                {
                                    string lastWord = IdentifierHelper.GetQualifiedWordBefore(items[itemIndex], -1);

                                    if (lastWord.Length > 0)
                                    {
                                        int wordIndex = StringHelper.LastIndexOf(items[itemIndex], lastWord);

                                        if (IdentifierHelper.GetQualifiedWordBefore(items[itemIndex].Substring(0, wordIndex), -1) == "select")
                                        {
                                            equalsIndex = StringHelper.IndexOfCode(items[itemIndex], '=', 0);

                                            items[itemIndex] = items[itemIndex].Substring(0, equalsIndex) + " = (" + items[itemIndex].Substring(equalsIndex + 1).TrimStart() + ")";
                                        }
                                    }
                                }
                            }

                            else if (anonymousType)
                            {
                                // In an anonymous type, a bare identifier item becomes "Key name".
                                if (IdentifierHelper.IsIdentifier(items[itemIndex].Trim()))
                                    items[itemIndex] = "Key " + items[itemIndex].Trim();
                            }

                            else if (typeArguments.Length > 0)
                                items[itemIndex] = items[itemIndex].Trim();

                            if (itemIndex > 0)
                                result += ", ";

                            result += items[itemIndex];
                        }

                        // The rewritten items replace the old contents starting just after '{'. An
                        // empty result removes the braces instead.
                        if (result.Length > 0)
                            line = StringHelper.ReplaceRange(line, openBrace + 1, contents.Length, result);
                        else
                        {
                            line = line.Remove(openBrace, 1 + closeBrace - openBrace);

                            continue;
                        }
                    }
                }

                // All edits in this method after the type checks start after openBrace, so it
                // still marks the '{' where With or From is inserted.
                if (hasNamedFields)
                {
                    line = line.Insert(openBrace, " With ");

                    line = StringHelper.NormalizeLine(line);
                }
                else
                {
                    line = line.Insert(openBrace, " From ");

                    line = StringHelper.NormalizeLine(line);
                }
            }
        }
    }

    /// <summary>
    /// Rewrites an event declaration into Visual Basic form. Modifiers are mapped or dropped, a "=
    /// Nothing" initializer is removed, "Type Name" becomes "Name As Type", and an Implements
    /// clause is appended. That clause comes either from an explicit qualifier or from the current
    /// type's interfaces that declare an event with this name and have no explicit implementation.
    /// For custom events it also stores information on converter.
    /// </summary>
    private static void ConvertEventDeclaration(ref string line, MainPass converter, bool alreadyConverted,
        bool isCustomEvent, List<string> lines, int lineIndex)
    {
        if (isCustomEvent && ArgumentHelper.RemoveReadOnlyModifier(ref line))
            Notes.Add(ControlFlags.NoEquivalentToReadOnlyStructMembers);

        // Visibility is updated only for lines not yet converted. The last argument is true when
        // there is no converter or the current type has a name.
        if (!alreadyConverted)
            VisibilityKeywords.UpdateVisibilityKeyword(ref line, false, (converter == null ||
                TypeScope.Instance.GetTypeName().Length > 0));

        // The new and override modifiers both become Shadows; abstract, sealed and virtual are
        // dropped.
        line = StringHelper.ReplaceWord(line, VBKeywords.New, VBKeywords.Shadows, false);

        line = StringHelper.ReplaceWord(line, CSharpKeywords.Abstract + " ", "");
        line = StringHelper.ReplaceWord(line, CSharpKeywords.Sealed + " ", "");
        line = StringHelper.ReplaceWord(line, CSharpKeywords.Virtual + " ", "");

        // static becomes Shared unless the line ends with that word.
        if (StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0) > -1 && !StringHelper.EndsWithAt(line, line.Length - 1, CSharpKeywords.Static))
            line = StringHelper.ReplaceWord(line, CSharpKeywords.Static, VBKeywords.Shared, false);

        line = StringHelper.ReplaceWord(line, CSharpKeywords.Override, VBKeywords.Shadows, false);

        string eventName = DeclarationAnalyzer.GetDeclaredName(line);

        int equalsIndex = StringHelper.IndexOfCode(line, '=', 0);

        int nameIndex;

        // With an initializer, the name is searched only before '='. A "= Nothing" ending is
        // dropped; any other value stays on the line and adds a
        // CannotAssignToEventsInEventDeclaration note.
        if (equalsIndex > -1)
        {
            nameIndex = StringHelper.LastIndexOfWholeWord(line, eventName, equalsIndex);

            if (StringHelper.EndsWith(line, "= Nothing"))
            {
                line = line.Substring(0, equalsIndex).TrimEnd();
            }

            else
                Notes.Add(ControlFlags.CannotAssignToEventsInEventDeclaration);
        }

        else
            nameIndex = StringHelper.LastIndexOfWholeWord(line, eventName);

        // A qualified name such as "IFoo.Changed" is an explicit interface member. The qualified
        // text is replaced by the bare name but kept for the Implements clause, and nameIndex
        // moves to where the qualifier started.
        bool isQualified = IdentifierHelper.IsPartOfMemberAccess(line, nameIndex);

        string qualifier;
        if (isQualified)
        {
            qualifier = IdentifierHelper.GetQualifiedWordBefore(line, nameIndex + eventName.Length - 1);

            nameIndex = StringHelper.LastIndexOfWholeWord(line, qualifier, nameIndex + eventName.Length - 1);

            line = StringHelper.Replace(line, qualifier, eventName, false);
        }
        else
            qualifier = "";

        // The delegate type is the expression before the space preceding the name. For example,
        // "event EventHandler Changed" gives "EventHandler", and the declaration ends as "Changed
        // As EventHandler" after the keyword is mapped.
        int spaceIndex = StringHelper.LastIndexOfWholeWord(line, ' ', nameIndex);
        string delegateType;

        if (spaceIndex > -1)
        {
            delegateType = ExpressionHelper.GetPrecedingExpression(line, spaceIndex, ExpressionOptions.None);

            if (UserSymbolTracker.Instance.IsFunctionDelegate(delegateType, 0))
                Notes.Add(ControlFlags.EventWithNonVoidDelegateType);

            if (isCustomEvent)
                line = StringHelper.Replace(line, "event", VBKeywords.CustomEvent, false);
            else
                line = StringHelper.Replace(line, "event", VBKeywords.Event, false);

            line = StringHelper.Replace(line, delegateType + " " + eventName, eventName + " " + VBKeywords.As + " " + delegateType, false);
        }

        else
            delegateType = "";

        // For a custom event, the delegate type goes to _prefixText. The body lines from lineIndex
        // + 2 up to the block end are scanned for the first "+=" outside round brackets whose
        // target is a plain identifier. A delegate variable goes to _indentText, and an event in
        // the current namespace goes to _suffixText.
        if (isCustomEvent)
        {
            converter._prefixText = delegateType;

            int blockEnd = BlockBraces.FindBlockEnd(lines, lineIndex);

            if (blockEnd > -1)
            {
                for (int index = lineIndex + 2; index < blockEnd; index++)
                {
                    string statement = lines[index];

                    int plusEqualsIndex = StringHelper.IndexOfCode(statement, "+=", 0, true);

                    if (plusEqualsIndex > -1 && !BracketHelper.IsInsideBrackets(statement, plusEqualsIndex, BracketKind.Round))
                    {
                        string target = statement.Substring(0, plusEqualsIndex).Trim();

                        if (IdentifierHelper.IsIdentifier(target))
                        {
                            if (UserSymbolTracker.Instance.IsDelegateVariable(target))
                            {
                                converter._indentText = target;
                                break;
                            }
                            else if (UserSymbolTracker.Instance.IsEventInCurrentNamespace(target))
                            {
                                converter._suffixText = target;
                                break;
                            }
                        }
                    }
                }
            }
        }

        string implementsClause;

        if (isQualified)
            implementsClause = " " + VBKeywords.Implements + " " + qualifier;

        else if (converter != null)
        {
            implementsClause = "";

            var interfaces = TypeScope.Instance.Interfaces;

            if (interfaces != null)
            {
                bool found = false;

                // Each interface is looked up by base name and type argument count in external,
                // primary or secondary interface data. "IList(Of T)", for example, is looked up
                // with a count of 1.
                foreach (string interfaceName in interfaces)
                {
                    string baseName = TypeParameters.SplitGenericName(interfaceName, out var isGeneric, out var typeArguments);

                    int typeArgumentCount;

                    if (isGeneric)
                    {
                        typeArgumentCount = GenericArguments.CountTypeArguments(typeArguments);
                    }
                    else
                        typeArgumentCount = 0;

                    string declaringType = "";

                    bool hasEvent;

                    if (UserSymbolTracker.Instance.IsExternalMethod(baseName, typeArgumentCount))
                        hasEvent = UserSymbolTracker.Instance.TryGetExternalProperty(baseName, eventName, typeArgumentCount, out declaringType, false);
                    else if (CSConvert.Converter.IsPrimaryInterface(baseName, typeArgumentCount))
                        hasEvent = CSConvert.Converter.TryFindPrimaryInterfaceDeclaringMember(baseName, eventName, typeArgumentCount, out declaringType, false);
                    else if (CSConvert.Converter.IsSecondaryInterface(baseName, typeArgumentCount))
                        hasEvent = CSConvert.Converter.TryFindSecondaryInterfaceDeclaringMember(baseName, eventName, typeArgumentCount, out declaringType, false);
                    else
                        hasEvent = false;

                    // Interfaces whose event already has an explicit implementation are skipped.
                    // Generic declaring types get the type arguments appended, and a declaring
                    // type that contains the interface name as written is replaced by that name.
                    if (hasEvent && !UserSymbolTracker.Instance.HasExplicitEventImplementation(eventName, declaringType))
                    {
                        string displayName;
                        if (isGeneric)
                        {
                            displayName = ExpressionHelper.RemoveAliasQualifier(declaringType) + typeArguments;

                            declaringType += typeArguments;
                        }
                        else
                            displayName = ExpressionHelper.RemoveAliasQualifier(declaringType);

                        // The displayName check keeps the same member from being listed twice. The
                        // first match starts " Implements ", and later matches are joined with ",
                        // ".
                        if (StringHelper.IndexOf(implementsClause, displayName + "." + eventName) == -1)
                        {
                            if (StringHelper.IndexOf(declaringType, interfaceName) > -1)
                            {
                                declaringType = interfaceName;
                            }

                            if (found)
                                implementsClause = implementsClause + ", " + declaringType + "." + eventName;
                            else
                            {
                                implementsClause = " " + VBKeywords.Implements + " " + declaringType + "." + eventName;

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

    /// <summary>
    /// Turns each ".K()" call, for a key K in TrimFunctions, into a function call on its target:
    /// with K mapped to F, "s.K()" becomes "F(s)".
    /// </summary>
    private static void UseTrimFunctions(ref string line)
    {
        foreach (string methodName in TrimFunctions.Keys)
        {
            string call = "." + methodName + "()";

            int index = -1;

            // The length guard keeps the start position inside the line. After a replacement, the
            // search resumes one past the old match position in the rewritten line.
            while (index + 1 < line.Length && (index = StringHelper.IndexOfCode(line, call, index + 1)) > -1)
            {
                if (App.IsCancelled) return;

                string target = ExpressionHelper.GetPrecedingExpression(line, index, ExpressionOptions.None);

                // Searches back from the dot for where the target starts; the replaced range
                // covers the target and the whole call.
                int targetIndex = StringHelper.LastIndexOfWholeWord(line, target, index);

                string replacement = TrimFunctions[methodName];

                line = StringHelper.ReplaceRange(line, targetIndex, target.Length + call.Length, replacement + "(" + target + ")");
            }
        }
    }

    /// <summary>
    /// Works the same way as UseTrimFunctions, but uses the names and replacements in
    /// CaseFunctions.
    /// </summary>
    private static void UseCaseFunctions(ref string line)
    {
        foreach (string methodName in CaseFunctions.Keys)
        {
            string call = "." + methodName + "()";

            int index = -1;

            while (index + 1 < line.Length && (index = StringHelper.IndexOfCode(line, call, index + 1)) > -1)
            {
                if (App.IsCancelled) return;

                string target = ExpressionHelper.GetPrecedingExpression(line, index, ExpressionOptions.None);

                int targetIndex = StringHelper.LastIndexOfWholeWord(line, target, index);

                string replacement = CaseFunctions[methodName];

                line = StringHelper.ReplaceRange(line, targetIndex, target.Length + call.Length, replacement + "(" + target + ")");
            }
        }
    }

    /// <summary>
    /// Replaces only argument-free ".ToString()" calls: "x.ToString()" becomes "CStr(x)", while
    /// ToString calls with arguments are left as they are.
    /// </summary>
    private static void UseCStrForToString(ref string line)
    {
        string call = ".ToString()";

        int index = -1;

        while (index + 1 < line.Length && (index = StringHelper.IndexOfCode(line, call, index + 1)) > -1)
        {
            if (App.IsCancelled) return;

            string target = ExpressionHelper.GetPrecedingExpression(line, index, ExpressionOptions.None);

            int targetIndex = StringHelper.LastIndexOfWholeWord(line, target, index);

            line = StringHelper.ReplaceRange(line, targetIndex, target.Length + call.Length, "CStr(" + target + ")");
        }
    }

    private static void UseLenForLength(ref string line)
    {
        int index = -1;

        while (index + 1 < line.Length && (index = StringHelper.IndexOfCode(line, ".Length", index + 1)) > -1)
        {
            if (App.IsCancelled) return;

            // A '(' or '[' after ".Length" marks a call or an index, which is left alone.
            switch (StringHelper.NextChar(line, index + ".Length".Length))
            {
                case '(':
                case '[':
                    break;

                default:

                    string target = ExpressionHelper.GetPrecedingExpression(line, index, ExpressionOptions.None);

                    // Only string expressions are converted: "s.Length" becomes
                    // "Microsoft.VisualBasic.Strings.Len(s)".
                    if (TypeNameHelper.IsStringExpression(target))
                    {
                        int targetIndex = StringHelper.LastIndexOfWholeWord(line, target, index);

                        line = StringHelper.ReplaceRange(line, targetIndex, target.Length + ".Length".Length, "Microsoft.VisualBasic.Strings.Len(" + target + ")");
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Rewrites a catch header. "catch (IOException ex)" becomes "Catch ex As IOException", and a
    /// following filter line is merged in as " When condition". A catch that names only a type gets
    /// a generated variable name.
    /// </summary>
    private static void ConvertCatch(ref string line, MainPass converter,
        List<string> lines, int lineIndex)
    {
        line = StringHelper.ReplaceWord(line, CSharpKeywords.Catch, VBKeywords.Catch, false);

        int openParen = line.IndexOf('(');

        if (openParen > -1)
        {
            string contents = BracketHelper.GetTrimmedContents(line, openParen);

            // For "IOException ex", the space is at 11, typeName is "IOException", and
            // variableName is the last word, "ex".
            int spaceIndex = contents.IndexOf(' ');

            if (spaceIndex > -1)
            {
                string typeName, typeArguments;
                int genericIndex = StringHelper.IndexOf(contents, "(Of ");

                // A generic type keeps its "(Of ...)" part. For "MyError(Of T) ex", typeName is
                // "MyError" and typeArguments is "(Of T)". An unmatched bracket returns with only
                // the keyword replaced.
                if (genericIndex > -1)
                {
                    typeName = contents.Substring(0, genericIndex).TrimEnd();

                    int closeParen = BracketHelper.FindClosingBracket(contents, genericIndex);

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

                string variableName = IdentifierHelper.GetQualifiedWordBefore(contents, -1);

                string declaration = variableName + " " + VBKeywords.As + " " + typeName + typeArguments;

                line = StringHelper.ReplaceRange(line, openParen + 1, contents.Length, declaration);

                // The catch variable is recorded as a local one level deeper than the current
                // block stack.
                UserSymbolTracker.Instance.TrackLocal(variableName, false, typeName, converter.BlockStack.Count + 1, false,
                    typeArguments, "", true, "", false, false);

                // Look at the next line to see if it contains a filter like "@when(StringValue = "Hello")"
                int nextLineIndex = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1);

                if (nextLineIndex > -1)
                {
                    string nextLine = lines[nextLineIndex].Trim();

                    if (StringHelper.StartsWithAt(nextLine, 0, "@when (", true, true) || StringHelper.StartsWithAt(nextLine, 0, "@when(", true, true))
                    {
                        nextLine = StringHelper.ReplaceWord(nextLine, "@when", "When", false);

                        int filterOpen = nextLine.IndexOf('(');

                        int filterClose = BracketHelper.FindClosingBracket(nextLine, filterOpen);

                        // The ')' is removed before the '(' so filterOpen stays valid. "@when(x =
                        // 1)" goes to "When(x = 1)", then "Whenx = 1", and finally "When x = 1".
                        nextLine = nextLine.Remove(filterClose, 1);

                        nextLine = nextLine.Remove(filterOpen, 1);

                        // Make sure there is a space between "When" and the condition
                        if (nextLine[filterOpen] != ' ')
                            nextLine = nextLine.Insert(filterOpen, " ");

                        line = line + " " + nextLine;

                        // The filter now sits on the Catch line, so the next line is overwritten
                        // with the text "ignore".
                        lines[nextLineIndex] = "ignore";
                    }

                    else if (CastHelper.IsExceptionFilter(nextLine))
                    {
                        // A C# style if filter on the next line is handled the same way, with its
                        // if keyword replaced by When.
                        nextLine = StringHelper.ReplaceWord(nextLine, CSharpKeywords.If, "When", false);

                        int filterOpen = nextLine.IndexOf('(');
                        int filterClose = BracketHelper.FindClosingBracket(nextLine, filterOpen);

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
                // Without a variable, a counter on converter builds the name. The first such catch
                // of IOException becomes "e1 As IOException".
                converter._currentCount += 1;

                string exceptionDeclaration = "e" + converter._currentCount + " As " + contents;

                line = StringHelper.ReplaceRange(line, openParen + 1, contents.Length, exceptionDeclaration);
            }

            // The closing paren is looked up again because the replaced contents moved it. It is
            // removed before the '(' so that openParen stays valid.
            int closingParen = BracketHelper.FindClosingBracket(line, openParen);

            line = line.Remove(closingParen, 1);

            if (line[openParen - 1] == ' ')
                line = line.Remove(openParen, 1);

            else
                line = StringHelper.ReplaceCharAt(line, openParen, ' ');
        }
    }
#endregion
}
