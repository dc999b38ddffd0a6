/// <summary>
/// Rewrites C# loop headers as Visual Basic loop text. ConvertForToForNext builds a counted "For
/// ... To ... Step" header, or sets cannotConvert when the header falls outside the narrow patterns
/// it accepts. ConvertForToWhile handles any for header: it writes the converted initializer to
/// output, returns the converted iterator statements for the caller to place, and turns the line
/// into a Do While. ConvertForEach and ConvertLoopWhile rewrite foreach headers and closing "}
/// while" lines. Loop variables are registered through UserSymbolTracker.Instance.TrackLocal one
/// level deeper than the loop, and any replacement name it returns is passed back through
/// variableNote. IsLimitChangedInLoop scans the following lines to decide whether a loop bound may
/// change inside the body.
/// </summary>
internal static class LoopConverter
{
    /// <summary>
    /// For "for (int i = 0, j = 10; i &lt; j; i++, j--)", the two declarations become "int i = 0"
    /// and "int j = 10". They are converted together and appended to output. "i++" and "j--" are
    /// converted and indented one unit deeper into iteratorStatements. line becomes a Do While on
    /// "i &lt; j", with the condition text inserted unconverted. An empty condition gives "True".
    /// </summary>
    public static void ConvertForToWhile(ref string line, System.Text.StringBuilder output, MainPass context, out string iteratorStatements)
    {
        string initializer;
        string condition;
        string iterator;
        ForStatementParser.SplitForHeader(line, out initializer, out condition, out iterator);
        string indent = StringHelper.GetIndent(line);
        if (initializer.Length > 0)
        {
            string initializerCode = "";
            string declaredType = "";
            string[] declarations = StringHelper.Split(initializer, ',', false);
            for (int index = 0; index < declarations.Length; index++)
            {
                string name;
                string type;
                string value;
                // The second argument marks only the first declaration as the one that may carry a
                // type.
                ForStatementParser.ParseDeclaration(declarations[index], index == 0, out name, out type, out value);
                if (index == 0 && type.Length > 0)
                    declaredType = type;
                // If a typed declaration names a variable that is already a local, only an
                // assignment is emitted, so the variable is not declared a second time.
                if (declaredType.Length > 0 && UserSymbolTracker.Instance.IsLocalName(name))
                    initializerCode = initializerCode + "\r\n" + indent + name + " = " + value + ";";
				else
                {
	                if (declaredType.Length > 0)
	                {
		                string baseType;
		                string typeArguments;
		                // The generic part is split off so that ConvertTypeName sees only the base
		                // name, and the "(Of ...)" suffix goes to TrackLocal separately.
		                int ofIndex = StringHelper.IndexOf(declaredType, "(Of ");
		                if (ofIndex > -1)
		                {
			                typeArguments = declaredType.Substring(ofIndex);
			                baseType = declaredType.Substring(0, ofIndex).TrimEnd();
		                }
		                else
		                {
			                typeArguments = "";
			                baseType = declaredType;
		                }
		                string vbType = TypeNameConversion.ConvertTypeName(baseType);
		                UserSymbolTracker.Instance.TrackLocal(name, false, vbType, context.BlockStack.Count, false, typeArguments, "", true, "", false, false);
	                }
                    // Later declarations in a comma list have no type of their own, so the first
                    // declaration's type is prefixed. Each statement then stands alone as a C#
                    // declaration for MainPass.Convert.
                    if (declaredType.Length > 0 && index > 0)
                        initializerCode = initializerCode + "\r\n" + indent + declaredType + " " + declarations[index].Trim();
                    else
                        initializerCode = initializerCode + "\r\n" + indent + declarations[index].Trim();
                }
            }
            // The built lines are still C# statements ending in ";", and they are converted
            // together as one block.
            output.Append("\r\n" + MainPass.Convert(initializerCode, true, null, false));
        }
        iteratorStatements = "";
        if (iterator.Length > 0)
        {
            foreach (string part in StringHelper.Split(iterator, ',', false))
            {
                string statement = part.Trim();
                iteratorStatements = iteratorStatements + "\r\n" + indent + Indentation.Unit + MainPass.Convert(statement, true, null, false);
            }
        }
        if (condition.Length == 0)
            line = indent + VBKeywords.DoWhile + " True";
        else
            line = indent + VBKeywords.DoWhile + " " + condition;
    }

    /// <summary>
    /// Accepts only a single declaration with one '='. The condition must start with the loop
    /// variable followed by a comparison, and must contain no &amp;, | or ^. The iterator must be
    /// one step in the same direction. Dates, and negative steps on unsigned types, are rejected.
    /// For "for (int i = 0; i &lt;= 10; i += 2)" the header becomes "For i As &lt;converted int&gt;
    /// = 0 To 10 Step 2". Every early return leaves line unchanged with cannotConvert set.
    /// </summary>
    public static void ConvertForToForNext(ref string line, System.Collections.Generic.List<string> lines, int lineIndex, int depth, bool checkLimit, out string loopVariable, out bool cannotConvert, out string variableNote)
    {
        loopVariable = "";
        cannotConvert = false;
        variableNote = "";
        string initializer;
        string condition;
        string iterator;
        ForStatementParser.SplitForHeader(line, out initializer, out condition, out iterator);
        if (initializer.Length == 0)
        {
            cannotConvert = true;
            return;
        }
        // A condition needs '<' or '>'. Any &, | or ^ marks a compound condition such as "i < n &&
        // ok", which is rejected.
        char[] comparisonChars = new char[] {'<', '>'};
        char[] logicalChars = new char[] {'&', '|', '^'};
        if (condition.Length == 0 || condition.IndexOfAny(logicalChars) > -1 || condition.IndexOfAny(comparisonChars) == -1)
        {
            cannotConvert = true;
            return;
        }
        if (checkLimit)
        {
            string limit = "";
            // "<=" is searched before '<' (and ">=" before '>') so that the limit of "i <= n" is
            // "n" and not "= n".
            int operatorIndex = StringHelper.IndexOfCode(condition, "<=", 0, true);
            if (operatorIndex > -1)
                limit = condition.Substring(operatorIndex + 2).Trim();
            else
            {
                operatorIndex = StringHelper.IndexOfCode(condition, '<', 0);
                if (operatorIndex > -1)
                    limit = condition.Substring(operatorIndex + 1).Trim();
                else
                {
                    operatorIndex = StringHelper.IndexOfCode(condition, ">=", 0, true);
                    if (operatorIndex > -1)
                        limit = condition.Substring(operatorIndex + 2).Trim();
                    else
                    {
                        operatorIndex = StringHelper.IndexOfCode(condition, '>', 0);
                        if (operatorIndex > -1)
                            limit = condition.Substring(operatorIndex + 1).Trim();
                    }
                }
            }
            // A bound such as "list.Count" that the body may change cannot become a For bound,
            // which VB evaluates once, so the loop is rejected.
            if (limit.Length > 0 && IsLimitChangedInLoop(lines, limit, lineIndex))
            {
                cannotConvert = true;
                return;
            }
        }
        string variableType;
        string startValue;
        // Rejects several declarations such as "int i = 0, j = 0" and chained assignments such as
        // "i = j = 0".
        if (StringHelper.Split(initializer, ',', false).Length > 1 || StringHelper.CountChar(initializer, '=') > 1)
        {
            cannotConvert = true;
            return;
        }
        else if (initializer.IndexOf('=') == -1)
        {
            cannotConvert = true;
            return;
        }
        else
        {
            ForStatementParser.ParseDeclaration(initializer, true, out loopVariable, out variableType, out startValue);
            if (TypeNameHelper.GetDataType(variableType) == DataType.Date)
            {
                cannotConvert = true;
                return;
            }
        }
        bool ascending = true;
        string endValue = "";
        // Only conditions with the loop variable on the left are accepted, so "n > i" is rejected
        // by the final else.
        if (StringHelper.StartsWithAt(condition, 0, loopVariable + " <", false, true) || StringHelper.StartsWithAt(condition, 0, loopVariable + "<", false, true))
        {
            ascending = true;
            int lessIndex = condition.IndexOf('<');
            // VB's To bound is inclusive. "i <= n" uses "n" directly, while "i < n" passes "n"
            // through GetDecrementedValue.
            if (condition[lessIndex + 1] == '=')
                endValue = condition.Substring(lessIndex + 2).Trim();
            else
                endValue = NumericHelper.GetDecrementedValue(condition.Substring(lessIndex + 1).Trim());
        }
        else if (StringHelper.StartsWithAt(condition, 0, loopVariable + " >", false, true) || StringHelper.StartsWithAt(condition, 0, loopVariable + ">", false, true))
        {
            ascending = false;
            int greaterIndex = condition.IndexOf('>');
            // The descending case mirrors this: "i >= 0" uses "0", and "i > 0" passes "0" through
            // GetIncrementedValue.
            if (condition[greaterIndex + 1] == '=')
                endValue = condition.Substring(greaterIndex + 2).Trim();
            else
                endValue = NumericHelper.GetIncrementedValue(condition.Substring(greaterIndex + 1).Trim());
        }
        else
        {
            cannotConvert = true;
            return;
        }
        string stepValue = "";
        // Whitespace is removed so that "i += 1" and "i+=1" compare equal against the patterns
        // below.
        string compactIterator = StringHelper.RemoveWhitespace(iterator);
        if (iterator.Length == 0)
        {
            cannotConvert = true;
            return;
        }
        else if (StringHelper.Split(iterator, ',', false).Length > 1)
        {
            cannotConvert = true;
            return;
        }
        // Unit steps give "+1" or "-1" only when they match the direction the condition implies.
        // An ascending condition with "i--" falls through to rejection.
        if (ascending && (compactIterator == loopVariable + "++" || compactIterator == "++" + loopVariable || compactIterator == loopVariable + "=" + loopVariable + "+1" || compactIterator == loopVariable + "+=1"))
            stepValue = "+1";
        else if (! ascending && (compactIterator == loopVariable + "--" || compactIterator == "--" + loopVariable || compactIterator == loopVariable + "=" + loopVariable + "-1" || compactIterator == loopVariable + "-=1"))
            stepValue = "-1";
        else if (ascending && StringHelper.StartsWithAt(compactIterator, 0, loopVariable + "+=", false, true))
        {
            // The step text comes from the original iterator after "+=", so "i += 2" gives "2".
            int plusIndex = StringHelper.IndexOf(iterator, "+=");
            stepValue = iterator.Substring(plusIndex + 2).Trim();
        }
        else if (ascending && StringHelper.StartsWithAt(compactIterator, 0, loopVariable + "=" + loopVariable + "+", false, true))
        {
            // For "i = i + step" the first '+' is used, so "i = i + k" gives "k".
            int plusSign = iterator.IndexOf('+');
            stepValue = iterator.Substring(plusSign + 1).Trim();
        }
        else if (! ascending && StringHelper.StartsWithAt(compactIterator, 0, loopVariable + "-=", false, true))
        {
            int minusIndex = StringHelper.IndexOf(iterator, "-=");
            // Descending steps get a leading '-', so "i -= 2" gives "-2".
            stepValue = "-" + iterator.Substring(minusIndex + 2).Trim();
        }
        else if (! ascending && StringHelper.StartsWithAt(compactIterator, 0, loopVariable + "=" + loopVariable + "-", false, true))
        {
            int minusSign = iterator.IndexOf('-');
            stepValue = "-" + iterator.Substring(minusSign + 1).Trim();
        }
        else
        {
            cannotConvert = true;
            return;
        }
        // A negative step on an unsigned loop variable is rejected.
        if (StringHelper.StartsWith(stepValue, '-') && TypeInference.IsUnsignedType(variableType))
        {
            cannotConvert = true;
            return;
        }
        string forStatement;
        if (variableType.Length > 0)
        {
            // C# array brackets are turned into parentheses before the type is split into base,
            // type arguments and array suffix.
            variableType = variableType.Replace('[', '(').Replace(']', ')');
            string baseType;
            string typeArguments;
            string arraySuffix;
            ExpressionHelper.SplitTypeName(variableType, out baseType, out typeArguments, out arraySuffix);
            string vbType = TypeNameConversion.ConvertTypeName(baseType);
            // The variable is registered only when it is not already a local. A non-empty
            // ReplacementName is reported back through variableNote.
            if (! UserSymbolTracker.Instance.IsLocalName(loopVariable))
            {
                VariableConversionInfo variable = UserSymbolTracker.Instance.TrackLocal(loopVariable, false, vbType, depth + 1, false, typeArguments, arraySuffix, true, "", false, false);
                if (variable != null && variable.ReplacementName.Length > 0)
                    variableNote = variable.ReplacementName;
            }
            forStatement = VBKeywords.For + " " + loopVariable + " " + VBKeywords.As + " " + vbType + typeArguments + arraySuffix + " = " + startValue + " " + VBKeywords.To + " " + endValue;
        }
        else
            forStatement = VBKeywords.For + " " + loopVariable + " = " + startValue + " " + VBKeywords.To + " " + endValue;
        // A "+1" step is the For default and is left out of the header.
        if (stepValue != "+1")
            forStatement = forStatement + " " + VBKeywords.Step + " " + stepValue;
        line = StringHelper.GetIndent(line) + forStatement;
    }

    /// <summary>
    /// For "foreach (var item in items)" the parentheses are removed, "in" becomes the VB In
    /// keyword, and the variable is registered at depth + 1. Unless the implicit-type checks below
    /// require an "As" clause, only "item" is kept as the loop variable. The inferred element type
    /// is still recorded for the tracker.
    /// </summary>
    public static void ConvertForEach(ref string line, int depth, out string loopVariable, out string variableNote)
    {
        variableNote = "";
        int foreachIndex = StringHelper.IndexOfCode(line, CSharpKeywords.ForEach, 0, true);
        int openIndex = line.IndexOf('(');
        int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
        // The ')' is removed before the '(' so that openIndex still points at the opening
        // parenthesis.
        line = line.Remove(closeIndex, 1);
        if (line[openIndex - 1] == ' ')
            line = line.Remove(openIndex, 1);
        else
            line = StringHelper.Replace(line, "(", " ", false, true);
        int inIndex = StringHelper.IndexOfCode(line, "in", foreachIndex, true);
        line = StringHelper.ReplaceRange(line, inIndex, 2, VBKeywords.In);
        int declarationStart = foreachIndex + CSharpKeywords.ForEach.Length + 1;
        string declaration = line.Substring(declarationStart, inIndex - declarationStart).Trim();
        // "=foo;" is appended so that the analyzer sees a complete statement. A result of Other
        // means there is no declaration, such as a bare existing variable, and the loop variable
        // is used as written.
        if (DeclarationAnalyzer.GetDeclarationType(declaration + "=foo;", false, "", out bool _) == StatementType.Other)
        {
            line = StringHelper.ReplaceWord(line, CSharpKeywords.ForEach, VBKeywords.ForEach, false, true);
            loopVariable = declaration;
            return;
        }
        string declarationPrefix;
        string type;
        string arraySuffix;
        System.Collections.Generic.List<string> names;
        bool isMultiple;
        System.Collections.Generic.List<string> initializers;
        bool appendTypeArguments;
        string typeArguments;
        if (LocalVariables.ParseDeclaration(declaration, false, out declarationPrefix, out type, out arraySuffix, out names, out isMultiple, out initializers, out appendTypeArguments, out typeArguments))
            loopVariable = names[0];
        else
        {
            loopVariable = "";
            return;
        }
        int collectionStart = inIndex + "in".Length;
        string collection = line.Substring(collectionStart).Trim();
        // For a query expression, occurrences of the loop variable inside the collection text are
        // passed through ApplyRenamingToken.
        if (StringHelper.StartsWith(collection, "from "))
        {
            collection = StringHelper.ReplaceWord(collection, loopVariable, Options.ConversionOptions.ApplyRenamingToken(loopVariable, RenameKind.None), true, true);
            line = line.Substring(0, collectionStart) + " " + collection;
        }
        bool isImplicit = type == CSharpKeywords.Var;
        // An explicit char loop variable over a collection inferred as a Byte array, or with "(Of
        // Byte)" or "(Of System.Byte)" arguments, is declared as Byte instead.
        if (! isImplicit && arraySuffix.Length == 0 && typeArguments.Length == 0 && TypeNameHelper.GetDataType(type) == DataType.Char)
        {
            string collectionType;
            string collectionTypeArguments;
            string collectionArraySuffix;
            if (TypeNameHelper.TryGetExpressionType(collection, out collectionType, out collectionTypeArguments, out collectionArraySuffix, false, false))
            {
                if (collectionTypeArguments.Length > 0)
                {
                    if (collectionTypeArguments == "(Of Byte)" || collectionTypeArguments == "(Of System.Byte)")
                        type = "Byte";
                }
                else if (collectionArraySuffix.Length > 0 && TypeNameHelper.GetDataType(collectionType) == DataType.Byte)
                    type = "Byte";
            }
        }
        if (! UserSymbolTracker.Instance.IsLocalName(loopVariable))
        {
            string inferredType;
            string inferredTypeArguments;
            string inferredArraySuffix;
            // For var, the element type is inferred in order. An array gives its own type and
            // arguments. A dictionary gives KeyValuePair with the same arguments. A single type
            // argument gives that argument. A string gives Char. Otherwise the type of collection
            // + "[0]" is used.
            if (isImplicit && TypeNameHelper.TryGetExpressionType(collection, out inferredType, out inferredTypeArguments, out inferredArraySuffix, false, false))
            {
                if (inferredArraySuffix.Length > 0)
                {
                    type = inferredType;
                    typeArguments = inferredTypeArguments;
                }
                else if (inferredTypeArguments.Length > 0)
                {
                    if (ProjectFilteringHelper.IsDictionaryType(inferredType))
                    {
                        type = "KeyValuePair";
                        typeArguments = inferredTypeArguments;
                    }
                    else if (StringHelper.StartsWith(inferredTypeArguments, '(') && StringHelper.EndsWith(inferredTypeArguments, ')') && GenericArguments.CountTypeArguments(inferredTypeArguments) == 1)
                    {
                        string itemType;
                        string itemTypeArguments;
                        string itemArraySuffix;
                        ExpressionHelper.SplitTypeName(GenericArguments.GetFirst(inferredTypeArguments), out itemType, out itemTypeArguments, out itemArraySuffix);
                        if (IdentifierHelper.IsIdentifier(itemType))
                        {
                            type = itemType;
                            typeArguments = itemTypeArguments;
                            arraySuffix = itemArraySuffix;
                        }
                    }
                }
                else if (TypeNameHelper.GetDataType(inferredType) == DataType.String)
                    type = "Char";
                else
                {
                    string elementType;
                    string elementTypeArguments;
                    string elementArraySuffix;
                    if (TypeNameHelper.TryGetExpressionType(collection + "[0]", out elementType, out elementTypeArguments, out elementArraySuffix, false, false))
                    {
                        type = elementType;
                        typeArguments = elementTypeArguments;
                        arraySuffix = elementArraySuffix;
                    }
                }
            }
            VariableConversionInfo variable = UserSymbolTracker.Instance.TrackLocal(loopVariable, false, type, depth + 1, false, typeArguments, arraySuffix, true, "", false, false);
            if (variable != null && variable.ReplacementName.Length > 0)
                variableNote = variable.ReplacementName;
        }
        bool declareType;
        // An implicitly typed variable gets an explicit "As" clause only when its name matches the
        // current member, or ends one as ".name", or appears in VisualBasicFunctions. Otherwise
        // only the name is written.
        if (isImplicit)
        {
            string memberName = MemberContext.Instance.MemberName;
            if (string.Equals(memberName, loopVariable, System.StringComparison.OrdinalIgnoreCase) || StringHelper.EndsWith(memberName, "." + loopVariable))
                declareType = true;
            else if (VisualBasicFunctions.Contains(loopVariable))
                declareType = true;
            else
                declareType = false;
        }
        else
            declareType = true;
        if (declareType)
        {
            string declarationText = loopVariable + " " + VBKeywords.As + " " + type + arraySuffix;
            // Type arguments are appended only when ParseDeclaration reported appendTypeArguments.
            if (appendTypeArguments)
                declarationText += typeArguments;
            line = StringHelper.ReplaceRange(line, declarationStart, declaration.Length, declarationText);
        }
        else
            line = StringHelper.ReplaceRange(line, declarationStart, declaration.Length, loopVariable);
        line = StringHelper.Replace(line, CSharpKeywords.ForEach, VBKeywords.ForEach, false, true);
    }

    /// <summary>
    /// Turns "} while (x &gt; 0)" into the VB Loop While keyword followed by " x &gt; 0". Both "}
    /// while" and "}while" are matched when followsClosingBrace is set. pending and the optional
    /// blank line are appended to output during this call, while the rewritten line is returned
    /// only through line.
    /// </summary>
    public static void ConvertLoopWhile(ref string line, bool followsClosingBrace, string pending, System.Text.StringBuilder output)
    {
        if (followsClosingBrace)
        {
            line = StringHelper.Replace(line, "} " + CSharpKeywords.While, VBKeywords.LoopWhile, false, true);
            line = StringHelper.Replace(line, "}" + CSharpKeywords.While, VBKeywords.LoopWhile, false, true);
        }
        else
            line = StringHelper.Replace(line, CSharpKeywords.While, VBKeywords.LoopWhile, false, true);
        int openIndex = line.IndexOf('(');
        // A space is inserted before '(' when missing so that removing the parenthesis still
        // leaves the keyword and condition separated.
        if (line[openIndex - 1] != ' ')
        {
            line = line.Insert(openIndex, " ");
            openIndex++;
        }
        int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
        // The ')' is removed before the '(' so that openIndex stays valid for the second removal.
        line = line.Remove(closeIndex, 1);
        line = line.Remove(openIndex, 1);
        if (pending.Length > 0)
            output.Append(pending);
        if (Options.ConversionOptions.BlankLineAfterLoop)
            output.Append("\r\n");
    }

    /// <summary>
    /// Returns true when the loop bound may change inside the body. Literals never count as
    /// changed. For "list.Count", "arr.Length", "arr.GetUpperBound(0)" or "arr.GetLength(0)" the
    /// expression before the member is checked. Any other non-identifier bound counts as changed.
    /// </summary>
    private static bool IsLimitChangedInLoop(System.Collections.Generic.List<string> lines, string limit, int lineIndex)
    {
        if (CodeAnalysis.IsLiteral(limit))
            return false;
        int memberIndex = StringHelper.IndexOfCode(limit, ".Count", 0, true);
        if (memberIndex == -1)
            memberIndex = StringHelper.IndexOfCode(limit, ".Length", 0, true);
        if (memberIndex == -1)
            memberIndex = StringHelper.IndexOfCode(limit, ".GetUpperBound", 0, true);
        if (memberIndex == -1)
            memberIndex = StringHelper.IndexOfCode(limit, ".GetLength", 0, true);
        string limitVariable;
        if (memberIndex > -1)
            limitVariable = ExpressionHelper.GetPrecedingExpression(limit, memberIndex, ExpressionOptions.None).Trim();
        else
            limitVariable = limit;
        if (! IdentifierHelper.IsIdentifier(limitVariable))
            return true;
        // Following lines are scanned until CheckBlockEnd reports blockEnded. Blank lines and
        // full-line comments are skipped, and trailing comments are split off first.
        BlockCounter tracker = new BlockCounter(0);
        for (int index = lineIndex + 1; index < lines.Count; index++)
        {
            string codeLine = lines[index].Trim();
            if (codeLine.Length != 0 && ! StringHelper.StartsWith(codeLine, CodeComments.LineCommentToken))
            {
                string comment;
                CodeComments.SplitTrailingComment(ref codeLine, out comment);
                bool blockEnded;
                if (tracker.CheckBlockEnd(codeLine, out blockEnded))
                {
                    if (blockEnded)
                        break;
                }
                int position = StringHelper.IndexOfCode(codeLine, limitVariable, 0, true);
                if (position > -1)
                {
                    // A line counts as changing the bound when it starts with "list." (any member
                    // call, such as Add), or passes the variable as a bare argument such as
                    // "Fill(list)". It also counts when the line begins with an assignment to the
                    // variable: =, +=, -=, *= or /=.
                    if (StringHelper.StartsWith(codeLine, limitVariable + "."))
                        return true;
                    else if (BracketHelper.IsInsideBrackets(codeLine, position, BracketKind.Round))
                    {
                        char before = StringHelper.PreviousChar(codeLine, position - 1);
                        if (before == '(' || before == ',')
                        {
                            char after = StringHelper.NextChar(codeLine, position + limitVariable.Length);
                            if (after == ',' || after == ')')
                                return true;
                        }
                    }
                    else if (codeLine.IndexOf('=') > -1)
                    {
                        string compactLine = StringHelper.RemoveWhitespace(codeLine);
                        if (StringHelper.StartsWithAt(compactLine, 0, limitVariable + "=", false, true) || StringHelper.StartsWithAt(compactLine, 0, limitVariable + "+=", false, true) || StringHelper.StartsWithAt(compactLine, 0, limitVariable + "-=", false, true) || StringHelper.StartsWithAt(compactLine, 0, limitVariable + "*=", false, true) || StringHelper.StartsWithAt(compactLine, 0, limitVariable + "/=", false, true))
                            return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Names are matched case-insensitively, as VB identifiers are. An implicitly typed foreach
    /// variable with one of these names gets an explicit "As" clause.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> VisualBasicFunctions = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "Asc", "AscW", "Chr", "ChrW", "Filter", "Format", "FormatCurrency", "FormatDateTime", "FormatNumber", "FormatPercent", "GetChar", "InStr", "InStrRev", "Join", "LCase", "Left", "Len", "LSet", "LTrim", "Mid", "Replace", "Right", "RSet", "RTrim", "Space", "Split", "StrComp", "StrConv", "StrDup", "StrReverse", "Trim", "UCase", "AppActivate", "Beep", "DeleteSetting", "SaveSetting", "CallByName", "Choose", "Command", "CreateObject", "Environ", "GetAllSettings", "GetObject", "GetSetting", "IIf", "InputBox", "MsgBox", "Partition", "Shell", "Switch", "Err", "IsArray", "IsDate", "IsError", "IsNumeric", "IsReference", "QBColor", "RGB", "SystemTypeName", "TypeName", "VarType", "VbTypeName", "UBound", "LBound", "IsNothing", "IsDBNull", "DDB", "FV", "IPmt", "IRR", "MIRR", "NPer", "NPV", "Pmt", "PPmt", "PV", "Rate", "SLN", "SYD", "ChDir", "ChDrive", "CurDir", "Dir", "EOF", "FileAttr", "FileClose", "FileCopy", "FileDateTime", "FileGet", "FileGetObject", "FileLen", "FileOpen", "FilePut", "FilePutObject", "FileWidth", "FreeFile", "GetAttr", "InputString", "LineInput", "Loc", "LOF", "Input", "Kill", "MkDir", "Print", "PrintLine", "Rename", "Reset", "RmDir", "Seek", "SetAttr", "SPC", "TAB", "Unlock", "Write", "WriteLine", "DateAdd", "DateDiff", "DatePart", "DateSerial", "DateValue", "Day", "Hour", "Minute", "Month", "MonthName", "Second", "TimeSerial", "TimeValue", "Weekday", "WeekdayName", "Year", "ErrorToString", "Val", "Hex", "Oct", "Str", "Int", "Fix", "CTypeDynamic", "Randomize", "Rnd", "DateString", "Now", "TimeOfDay", "TimeString", "Today" };
}
