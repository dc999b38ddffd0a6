/// <summary>
/// Rewrites C# generic syntax on single lines of text into the Visual Basic "(Of ...)" form.
/// ConvertAngleBrackets turns each "&lt;...&gt;" argument list into "(Of ...)", and along the way
/// rewrites tuple elements, array brackets, dynamic and variance keywords. ExtractTypeParameters
/// lifts an already-parenthesized type parameter list, plus any trailing where clauses, off a
/// declaration line. It hands them to ConvertConstraints, which folds each where constraint into
/// its parameter as an "As" clause. SplitGenericName separates a name from an "(Of" suffix. Type
/// names met along the way are registered with TypeUsageTracker whenever
/// ConversionState.RecordTypeNames is set.
/// </summary>
internal static class GenericTypeConverter
{
    /// <summary>
    /// Splits a name at the first "(Of" that IndexOfCode finds. For "List(Of Integer)" it returns
    /// "List", sets isGeneric, and gives typeArguments as "(Of Integer)". Without "(Of" the name
    /// comes back unchanged and typeArguments is empty.
    /// </summary>
    public static string SplitGenericName(string typeName, out bool isGeneric, out string typeArguments)
    {
        int ofIndex = StringHelper.IndexOfCode(typeName, "(Of", 0, true);
        if (ofIndex > -1)
        {
            isGeneric = true;
            // typeArguments keeps the "(Of" prefix and everything after it, so the caller can
            // append it straight back onto a converted base name.
            typeArguments = typeName.Substring(ofIndex).Trim();
            return typeName.Substring(0, ofIndex).Trim();
        }
        else
        {
            isGeneric = false;
            typeArguments = "";
            return typeName;
        }
    }

    public static void ConvertAngleBrackets(ref string line)
    {
        int open = -1;
        // Each pass searches from one past the last '<' handled, so already rewritten text to the
        // left is never revisited.
        while ((open = StringHelper.IndexOfCode(line, '<', open + 1)) > -1)
        {
			// On cancellation the method returns with the line only partly converted.
			if (App.IsCancelled)
            	return;
            // A "<<" shift operator is stepped over: open moves onto the second '<', and the
            // loop's open + 1 then moves past it.
            if (open + 1 < line.Length && line[open + 1] == '<')
                open++;
            else
            {
                int close;
                // When no matching '>' exists, the '<' is left alone as a comparison operator.
                if ((close = BracketHelper.FindClosingAngleBracket(line, open)) > -1)
                {
                    string original = BracketHelper.GetContents(line, open);
                    bool skip = false;
                    string arguments = original;
                    // Empty contents skip all rewriting, so an unbound "<>" only has its brackets
                    // swapped and becomes "(Of )".
                    if (original.Trim().Length > 0)
                    {
                        // A tuple element "int x" is rewritten as "x As int", so "(int x, string
                        // y)" becomes "(x As int, y As string)". An element with no space, such as
                        // "int", is copied as is. Only the element type is registered; the type
                        // name itself is not converted here.
                        if (StringHelper.StartsWith(arguments, '(') && StringHelper.EndsWith(arguments, ')'))
                        {
                            string tupleContents = BracketHelper.GetContents(arguments, 0, arguments.Length - 1);
                            if (tupleContents.Length > 0)
                            {
                                string[] elements = StringHelper.Split(tupleContents, ',', false);
                                arguments = "(";
                                for (int index = 0; index < elements.Length; index++)
                                {
                                    if (index > 0)
                                        arguments += ", ";
                                    string element = elements[index].Trim();
                                    int spaceIndex = element.IndexOf(' ');
                                    if (element.IndexOf(' ') > -1)
                                    {
                                        string elementType = element.Substring(0, spaceIndex).TrimEnd();
                                        string elementName = element.Substring(spaceIndex).TrimStart();
                                        arguments = arguments + elementName + " As " + elementType;
                                        if (ConversionState.RecordTypeNames)
                                            TypeUsageTracker.Register(elementType);
                                    }
                                    else
                                    {
                                        arguments += element;
                                        if (ConversionState.RecordTypeNames)
                                            TypeUsageTracker.Register(element);
                                    }
                                }
                                arguments += ")";
                            }
                        }
                        // Array brackets inside the arguments become parentheses, so "int[]"
                        // becomes "int()".
                        arguments = StringHelper.Replace(arguments, "[", "(", true, true);
                        arguments = StringHelper.Replace(arguments, "]", ")", true, true);
                        // dynamic is recorded through MarkDynamicType and replaced as a whole word
                        // by Object.
                        if (StringHelper.IndexOfCode(arguments, "dynamic", 0, true) > -1)
                        {
                            TypeNameConversion.MarkDynamicType();
                            arguments = StringHelper.ReplaceWord(arguments, "dynamic", "Object", true, true);
                        }
                        // Writing the rewritten arguments back changes the line's length, so close
                        // has to be found again on the next line before it is used.
                        line = StringHelper.ReplaceRange(line, open + 1, original.Length, arguments);
                        close = BracketHelper.FindClosingAngleBracket(line, open);
                        bool hasVariance = false;
                        // Checks that every argument looks like a type: an identifier, optionally
                        // followed by a generic or parenthesized part. For "i < n - 1 && j > 0"
                        // the argument "n - 1 && j" has identifier "n" but continues with neither
                        // "n(" nor "n<", so skip is set and the brackets are not converted.
                        string[] typeArgs = StringHelper.Split(arguments, ',', false);
                        for (int argIndex = 0; argIndex < typeArgs.Length; argIndex++)
                        {
                            string argument = typeArgs[argIndex].Trim();
                            string typeArgument;
                            if (StringHelper.StartsWith(argument, "out "))
                            {
                                typeArgument = argument.Substring("out ".Length);
                                hasVariance = true;
                            }
                            else if (StringHelper.StartsWith(argument, "in "))
                            {
                                typeArgument = argument.Substring("in ".Length);
                                hasVariance = true;
                            }
                            else
                                typeArgument = argument;
                            string identifier = IdentifierHelper.GetIdentifierAt(typeArgument, 0);
                            if (ConversionState.RecordTypeNames)
                                TypeUsageTracker.Register(identifier);
                            if (identifier != typeArgument)
                            {
                                if (StringHelper.StartsWith(StringHelper.RemoveWhitespace(typeArgument), identifier + "("))
                                {
                                    // An argument like "int()" from an array type is accepted
                                    // because its parenthesis closes at the argument's trimmed
                                    // end. Anything after that closing parenthesis marks the
                                    // bracket pair as not a type list.
                                    int parenIndex = typeArgs[argIndex].IndexOf('(');
                                    if (BracketHelper.FindClosingBracket(typeArgs[argIndex], parenIndex) == typeArgs[argIndex].TrimEnd().Length - 1)
                                        continue;
                                    skip = true;
                                    break;
                                }
                                else if (! StringHelper.StartsWith(StringHelper.RemoveWhitespace(typeArgument), identifier + "<"))
                                {
                                    skip = true;
                                    break;
                                }
                            }
                        }
                        if (skip)
                            continue;
                        // Variance words are capitalized only inside the open..close span, so "out
                        // T" becomes "Out T" without touching the rest of the line.
                        if (hasVariance)
                        {
                            string variance = line.Substring(open, 1 + close - open);
                            variance = StringHelper.ReplaceWord(variance, "out ", "Out ", true, true);
                            variance = StringHelper.ReplaceWord(variance, "in ", "In ", true, true);
                            line = StringHelper.ReplaceRange(line, open, 1 + close - open, variance);
                        }
                    }
                    // close is replaced before open because inserting the four-character "(Of " at
                    // open would shift close by three.
                    line = StringHelper.ReplaceCharAt(line, close, ')');
                    line = StringHelper.ReplaceCharAt(line, open, "(Of ");
                }
            }
        }
    }

    /// <summary>
    /// Moves each where constraint into the "(Of ...)" list. "(Of T, U) where T: class where U :
    /// IComparable, new()" becomes "(Of T As &lt;Class keyword&gt;, U As {IComparable, &lt;New
    /// keyword&gt;})". A single constraint is stored in constraints under its parameter name, only
    /// if the dictionary is given and the name is not already present. Multiple constraints are
    /// wrapped in braces and are not stored.
    /// </summary>
    public static void ConvertConstraints(ref string typeParameters, System.Collections.Generic.Dictionary<string, string> constraints)
    {
        int ofIndex = StringHelper.IndexOfCode(typeParameters, "(Of", 0, true);
        if (ofIndex > -1)
        {
            string contents = BracketHelper.GetContents(typeParameters, ofIndex);
            int contentsLength = contents.Length;
            // contents starts with "Of ", which is cut off before the parameter names are split on
            // commas.
            string[] parameters = StringHelper.Split(contents.Substring("Of ".Length), ',', false);
            string result = "";
            for (int index = 0; index < parameters.Length; index++)
            {
                parameters[index] = parameters[index].Trim();
                // "T :" is normalized to "T:" so the "where T:" search below also matches the
                // spaced form.
                typeParameters = StringHelper.Replace(typeParameters, parameters[index] + " :", parameters[index] + ":", false, true);
                string whereClause = "where " + parameters[index] + ":";
                int whereIndex = StringHelper.IndexOfCode(typeParameters, whereClause, 0, true);
                string parameter;
                if (whereIndex > -1)
                {
                    int colonIndex = typeParameters.IndexOf(':', whereIndex);
                    string constraint;
                    // The constraint text runs up to the next "where " after the colon, or to the
                    // end of the string.
                    int nextWhere = StringHelper.IndexOfCode(typeParameters, "where ", colonIndex, true);
                    if (nextWhere == -1)
                        constraint = typeParameters.Substring(colonIndex + 1);
                    else
                        constraint = typeParameters.Substring(colonIndex + 1, nextWhere - colonIndex - 1);
                    // The matched clause is removed at once, so each later search sees only the
                    // clauses that remain.
                    typeParameters = typeParameters.Remove(whereIndex, whereClause.Length + constraint.Length);
                    if (StringHelper.Split(constraint, ',', false).Length > 1)
                        constraint = "{" + constraint.Trim() + "}";
                    else
                    {
                        constraint = constraint.Trim();
                        if (constraints != null && !constraints.ContainsKey(parameters[index]))
                            constraints.Add(parameters[index], constraint);
                    }
                    // Both the C# "new()" and an already-converted keyword followed by "()" become
                    // the bare VB New keyword.
                    constraint = StringHelper.Replace(constraint, CSharpKeywords.New + "()", VBKeywords.New, true, true);
                    constraint = StringHelper.Replace(constraint, VBKeywords.New + "()", VBKeywords.New, true, true);
                    parameter = parameters[index] + " " + VBKeywords.As + " " + constraint.Trim();
                }
                else
                    parameter = parameters[index];
                if (index == 0)
                    result = "Of " + parameter;
                else
                    result = result + ", " + parameter;
            }
            result = StringHelper.Replace(result, CSharpKeywords.Class, VBKeywords.Class, true, true);
            result = StringHelper.Replace(result, CSharpKeywords.Struct, VBKeywords.Structure, true, true);
            // Only the text after the "(" at ofIndex is replaced, contentsLength characters of it.
            // The where clauses were already removed from the end of the string.
            typeParameters = StringHelper.ReplaceRange(typeParameters, ofIndex + 1, contentsLength, result);
            typeParameters = typeParameters.TrimEnd();
        }
    }

    /// <summary>
    /// position marks a parameter list on line. When PreviousChar reports ')' just before it, the
    /// bracket group ending there is treated as the type parameter list. For "void Foo(Of T)(T x)
    /// where T: class" this moves "(Of T) where T: class" into typeParameters and converts it,
    /// leaves "void Foo(T x)", and recomputes position because the removal shifted the text.
    /// </summary>
    public static void ExtractTypeParameters(ref string line, ref int position, System.Collections.Generic.Dictionary<string, string> constraints, out string typeParameters)
    {
        typeParameters = "";
        if (position > -1 && StringHelper.PreviousChar(line, position - 1) == ')')
        {
            int closeIndex = line.LastIndexOf(')', position - 1);
            int openIndex = BracketHelper.FindOpeningBracket(line, closeIndex);
            if (openIndex > -1)
            {
                // Lines containing "implicit operator" return here with line and position
                // unchanged and typeParameters empty.
                if (StringHelper.IndexOf(line, "implicit operator") > -1)
                    return;
                typeParameters = line.Substring(openIndex, 1 + closeIndex - openIndex);
                line = line.Substring(0, openIndex) + line.Substring(closeIndex + 1);
                int whereIndex = StringHelper.IndexOfCode(line, "where", 0, true);
                if (whereIndex > -1)
                {
                    typeParameters = typeParameters + " " + line.Substring(whereIndex);
                    ConvertConstraints(ref typeParameters, constraints);
                    line = line.Substring(0, whereIndex).TrimEnd();
                }
                position = DeclarationAnalyzer.FindParameterListStart(line);
            }
        }
    }
}
