internal static class GenericTypeConverter
{
    public static string SplitGenericName(string typeName, out bool isGeneric, out string typeArguments)
    {
        int ofIndex = StringSearch.IndexOfCode(typeName, "(Of", 0, true);
        if (ofIndex > -1)
        {
            isGeneric = true;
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
        while ((open = StringSearch.IndexOfCode(line, '<', open + 1)) > -1)
        {
			if (App.CancelRequested)
            	return;
            if (line[open + 1] == '<')
                open++;
            else
            {
                int close;
                if ((close = BracketHelper.FindClosingAngle(line, open)) > -1)
                {
                    string original = BracketHelper.GetBracketContents(line, open);
                    bool skip = false;
                    string arguments = original;
                    if (original.Trim().Length > 0)
                    {
                        if (StringUtil.StartsWithChar(arguments, '(') && StringUtil.EndsWithChar(arguments, ')'))
                        {
                            string tupleContents = BracketHelper.GetTextBetween(arguments, 0, arguments.Length - 1);
                            if (tupleContents.Length > 0)
                            {
                                string[] elements = StringSearch.SplitTopLevel(tupleContents, ',', false);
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
                                        if (ConversionSettings.TrackTypeUsage)
                                            TypeUsageTracker.Register(elementType);
                                    }
                                    else
                                    {
                                        arguments += element;
                                        if (ConversionSettings.TrackTypeUsage)
                                            TypeUsageTracker.Register(element);
                                    }
                                }
                                arguments += ")";
                            }
                        }
                        arguments = StringSearch.ReplaceCode(arguments, "[", "(", true, true);
                        arguments = StringSearch.ReplaceCode(arguments, "]", ")", true, true);
                        if (StringSearch.IndexOfWholeWord(arguments, "dynamic", 0, true) > -1)
                        {
                            TypeConversion.NoteDynamicUsage();
                            arguments = StringSearch.ReplaceWholeWord(arguments, "dynamic", "Object", true, true);
                        }
                        line = StringUtil.ReplaceRange(line, open + 1, original.Length, arguments);
                        close = BracketHelper.FindClosingAngle(line, open);
                        bool hasVariance = false;
                        string[] typeArgs = StringSearch.SplitTopLevel(arguments, ',', false);
                        for (int argIndex = 0; argIndex < typeArgs.Length; argIndex++)
                        {
                            string argument = typeArgs[argIndex].Trim();
                            string typeArgument;
                            if (StringUtil.StartsWithText(argument, "out "))
                            {
                                typeArgument = argument.Substring("out ".Length);
                                hasVariance = true;
                            }
                            else if (StringUtil.StartsWithText(argument, "in "))
                            {
                                typeArgument = argument.Substring("in ".Length);
                                hasVariance = true;
                            }
                            else
                                typeArgument = argument;
                            string identifier = Identifier.GetIdentifierAt(typeArgument, 0);
                            if (ConversionSettings.TrackTypeUsage)
                                TypeUsageTracker.Register(identifier);
                            if (identifier != typeArgument)
                            {
                                if (StringUtil.StartsWithText(StringUtil.RemoveWhitespace(typeArgument), identifier + "("))
                                {
                                    int parenIndex = typeArgs[argIndex].IndexOf('(');
                                    if (BracketHelper.FindClosingParenthesis(typeArgs[argIndex], parenIndex) == typeArgs[argIndex].TrimEnd().Length - 1)
                                        continue;
                                    skip = true;
                                    break;
                                }
                                else if (! StringUtil.StartsWithText(StringUtil.RemoveWhitespace(typeArgument), identifier + "<"))
                                {
                                    skip = true;
                                    break;
                                }
                            }
                        }
                        if (skip)
                            continue;
                        if (hasVariance)
                        {
                            string variance = line.Substring(open, 1 + close - open);
                            variance = StringSearch.ReplaceWholeWord(variance, "out ", "Out ", true, true);
                            variance = StringSearch.ReplaceWholeWord(variance, "in ", "In ", true, true);
                            line = StringUtil.ReplaceRange(line, open, 1 + close - open, variance);
                        }
                    }
                    line = StringUtil.ReplaceAt(line, close, ')');
                    line = StringUtil.ReplaceAt(line, open, "(Of ");
                }
            }
        }
    }

    public static void ConvertConstraints(ref string typeParameters, System.Collections.Generic.Dictionary<string, string> constraints)
    {
        int ofIndex = StringSearch.IndexOfCode(typeParameters, "(Of", 0, true);
        if (ofIndex > -1)
        {
            string contents = BracketHelper.GetBracketContents(typeParameters, ofIndex);
            int contentsLength = contents.Length;
            string[] parameters = StringSearch.SplitTopLevel(contents.Substring("Of ".Length), ',', false);
            string result = "";
            for (int index = 0; index < parameters.Length; index++)
            {
                parameters[index] = parameters[index].Trim();
                typeParameters = StringSearch.ReplaceCode(typeParameters, parameters[index] + " :", parameters[index] + ":", false, true);
                string whereClause = "where " + parameters[index] + ":";
                int whereIndex = StringSearch.IndexOfCode(typeParameters, whereClause, 0, true);
                string parameter;
                if (whereIndex > -1)
                {
                    int colonIndex = typeParameters.IndexOf(':', whereIndex);
                    string constraint;
                    int nextWhere = StringSearch.IndexOfWholeWord(typeParameters, "where ", colonIndex, true);
                    if (nextWhere == -1)
                        constraint = typeParameters.Substring(colonIndex + 1);
                    else
                        constraint = typeParameters.Substring(colonIndex + 1, nextWhere - colonIndex - 1);
                    typeParameters = typeParameters.Remove(whereIndex, whereClause.Length + constraint.Length);
                    if (StringSearch.SplitTopLevel(constraint, ',', false).Length > 1)
                        constraint = "{" + constraint.Trim() + "}";
                    else
                    {
                        constraint = constraint.Trim();
                        if (constraints != null && !constraints.ContainsKey(parameters[index]))
                            constraints.Add(parameters[index], constraint);
                    }
                    constraint = StringSearch.ReplaceCode(constraint, VBKeywords.NewConstraint + "()", VBKeywords.New, true, true);
                    constraint = StringSearch.ReplaceCode(constraint, VBKeywords.New + "()", VBKeywords.New, true, true);
                    parameter = parameters[index] + " " + VBKeywords.As + " " + constraint.Trim();
                }
                else
                    parameter = parameters[index];
                if (index == 0)
                    result = "Of " + parameter;
                else
                    result = result + ", " + parameter;
            }
            result = StringSearch.ReplaceCode(result, CSharpKeywords.Class, VBKeywords.Class, true, true);
            result = StringSearch.ReplaceCode(result, CSharpKeywords.Struct, VBKeywords.Structure, true, true);
            typeParameters = StringUtil.ReplaceRange(typeParameters, ofIndex + 1, contentsLength, result);
            typeParameters = typeParameters.TrimEnd();
        }
    }

    public static void ExtractTypeParameters(ref string line, ref int position, System.Collections.Generic.Dictionary<string, string> constraints, out string typeParameters)
    {
        typeParameters = "";
        if (position > -1 && StringSearch.PreviousNonBlank(line, position - 1) == ')')
        {
            int closeIndex = line.LastIndexOf(')', position - 1);
            int openIndex = BracketHelper.FindOpeningParenthesis(line, closeIndex);
            if (openIndex > -1)
            {
                if (StringUtil.IndexOfText(line, "implicit operator") > -1)
                    return;
                typeParameters = line.Substring(openIndex, 1 + closeIndex - openIndex);
                line = line.Substring(0, openIndex) + line.Substring(closeIndex + 1);
                int whereIndex = StringSearch.IndexOfWholeWord(line, "where", 0, true);
                if (whereIndex > -1)
                {
                    typeParameters = typeParameters + " " + line.Substring(whereIndex);
                    ConvertConstraints(ref typeParameters, constraints);
                    line = line.Substring(0, whereIndex).TrimEnd();
                }
                position = StatementParser.FindBodyStart(line);
            }
        }
    }
}
