/*
 * Holds records gathered during conversion: declarations with their type, declarator count and
 * initializer, type declarations, and lambda and anonymous delegate parameter lists. It also
 * rewrites interpolated strings to and from Format calls. A DeclarationInfo is found by its
 * integer match key, and Register passes its type and resolved initializer to the shared
 * UserSymbolTracker; LambdaInfo collects such declarations. ToStringFormat turns each $"..." into
 * a Format call with numbered placeholders and appends Marker in the Instant modes.
 * FromStringFormat rebuilds the interpolated string only for calls whose last argument is that
 * marker.
 */
using System;
using System.Collections.Generic;

sealed class DeclarationInfo
{
    private readonly string _dataType;
    private readonly int _declaratorCount;
    private readonly bool _isField;
    /// <summary>
    /// Position in a call's argument list that supplies the initializer; -1 means Register always
    /// uses the stored Initializer.
    /// </summary>
    private readonly int _initializerMatch;
    private readonly bool _isConstant;
    public string Initializer
    {
        get;
    }
    private readonly bool _initializerIsObject;
    /// <summary>
    /// Key compared by IsMatch and passed to the symbol tracker as the declaration's identity.
    /// </summary>
    private readonly int _match;
    public DeclarationInfo(string dataType, int match, int declaratorCount, string intializer, int initializerMatch, bool field, bool constant)
    {
        _dataType = dataType;
        _match = match;
        _declaratorCount = declaratorCount;
        Initializer = intializer;
        _initializerMatch = initializerMatch;
        _isField = field;
        _isConstant = constant;
        // The object-type check is skipped when the initializer ends in a closing bracket, which
        // is ')' for VB source and '>' or ']' otherwise; in those cases _initializerIsObject stays
        // false.
        if (App.SourceIsVB)
        {
            if (!StringHelper.EndsWith(Initializer, ')'))
            {
                _initializerIsObject = TypeNameHelper.GetDataType(Initializer) == DataType.Object;
            }
        }
        else
        {
            if (!StringHelper.EndsWith(Initializer, '>') && !StringHelper.EndsWith(Initializer, ']'))
            {
                _initializerIsObject = TypeNameHelper.GetDataType(Initializer) == DataType.Object;
            }
        }
    }
    /// <summary>
    /// Resolves the initializer value, then records the declaration in UserSymbolTracker. With
    /// _initializerMatch 2 and argumentString "a, b, c", SplitArguments yields three entries and
    /// the one for c is used. An empty argumentString, or fewer entries than the index, keeps
    /// Initializer.
    /// </summary>
    public void Register(string argumentString)
    {
        string actualValue = Initializer;
        if (_initializerMatch > -1 && argumentString.Length > 0)
        {
            var arguments = GenericArguments.SplitArguments(argumentString);
            if (arguments.Count > _initializerMatch)
                actualValue = arguments[_initializerMatch];
        }
        UserSymbolTracker.Instance.RegisterDeclaration(_match, _declaratorCount, _dataType, actualValue, _isField);
    }

    public bool IsMatch(int match)
    {
        return match == _match;
    }

    public bool HasDataType(string dataType)
    {
        return _dataType == dataType;
    }

    public void UpdateSource(ref string sourceString, string updatedCode, ref int _i, ref int _j)
    {
    }
    public void ConvertDeclaration(ref string sourceString, bool declaredInNamespaceOrModule = false)
    {
    }
}
/// <summary>
/// Record of a type declaration's parts, all set once in the constructor; AccessModifier receives
/// the accessModifierName argument.
/// </summary>
sealed class TypeDeclarationInfo
{
    public string DataType
    {
        get;
    }
    public string Name
    {
        get;
    }
    public string DataTypeAndGenerics
    {
        get;
    }
    public string BaseTypes
    {
        get;
    }
    public MemberSignature AccessModifier
    {
        get;
    }
    public TypeDeclarationInfo(string dataType, string name, string dataTypeAndGenerics, string baseTypes, MemberSignature accessModifierName)
    {
        DataType = dataType;
        Name = name;
        DataTypeAndGenerics = dataTypeAndGenerics;
        BaseTypes = baseTypes;
        AccessModifier = accessModifierName;
    }
}
/// <summary>
/// Pairs a lambda's parameter text with its match key and gathers DeclarationInfo entries in the
/// order AddDeclaration receives them; the get-only list starts empty.
/// </summary>
sealed class LambdaInfo : NamedEntry
{
    public int Match
    {
        get;
    }
    public string Parameters
    {
        get;
    }
    public List<DeclarationInfo> Declarations
    {
        get;
    } = new List<DeclarationInfo>();
    public LambdaInfo(string parameters, int match)
    {
        Parameters = parameters;
        Match = match;
    }
    public void AddDeclaration(DeclarationInfo match)
    {
        Declarations.Add(match);
    }
}
/// <summary>
/// Stores an anonymous delegate's parameter text together with the match value where it starts.
/// </summary>
sealed class AnonymousDelegateInfo
{
    public string Parameters
    {
        get;
    }
    public int Match
    {
        get;
    }
    public AnonymousDelegateInfo(string parameters, int anonymousDelegateStartMatch)
    {
        Parameters = parameters;
        Match = anonymousDelegateStartMatch;
    }
}
static class StringInterpolation
{
    /// <summary>
    /// Extra trailing argument that ToStringFormat adds in the Instant modes; FromStringFormat
    /// converts only Format calls whose last argument is exactly this text.
    /// </summary>
    public const string Marker = "TangibleStringInterpolationMarker";
    /// <summary>
    /// Rewrites every interpolated string in line in place, so $"Hi {name}!" becomes
    /// string.Format("Hi {0}!", name) for C# source, with ", TangibleStringInterpolationMarker"
    /// before the ')' in the Instant modes. lines and lineIndex let a literal that continues onto
    /// later lines be joined in.
    /// </summary>
    public static void ToStringFormat(ref string line, List<string> lines, int lineIndex)
    {
        // Without both a '$' and a quote there can be no interpolated string.
        if (line.IndexOf('$') == -1)
            return;
        if (line.IndexOf('"') == -1)
            return;
        int index = -1;
        // Each search starts one past the previous '$'; after a rewrite that position holds the
        // first character of the inserted Format call, so converted text is passed over.
        while ((index = StringHelper.IndexOfCode(line, "$\"", index + 1, true)) > -1)
        {
            if (App.IsCancelled)
                return;
            // endingIndex is the opening quote; FindStringEnd looks for the closing quote after
            // it.
            int endingIndex = index + 1;
            int _i = lineIndex;
            // Until the closing quote is found, the next line is appended with leading whitespace
            // trimmed and its slot is overwritten with "ignore", so the joined text is handled
            // once, here.
            while (FindStringEnd(line, endingIndex) == -1)
            {
                if (App.IsCancelled)
                    return;
                _i += 1;
                line += lines[_i].TrimStart();
                lines[_i] = "ignore";
            }
            int _index = -1;
            List<string> parameters = new List<string>();
            int braceIndex = index;
            // The string end is recomputed on every pass because each replacement changes the
            // line's length.
            while ((braceIndex = line.IndexOf('{', braceIndex + 1)) > -1 && braceIndex < FindStringEnd(line, endingIndex))
            {
                if (App.IsCancelled)
                    return;
                // A doubled '{{' is an escaped brace, so both characters are skipped and no number
                // is used.
                if (line[braceIndex + 1] == '{')
                {
                    braceIndex += 1;
                }
                else
                {
                    int stringEndPos = FindClosingBrace(line, braceIndex);
                    if (stringEndPos == -1)
                        return;
                    // The counter starts at -1, so the first placeholder becomes 0, the next 1,
                    // and so on.
                    _index += 1;
                    string argument = BracketHelper.GetTrimmedContents(line, braceIndex, stringEndPos);
                    string param, indexString;
                    // Splits the hole into the expression and the new placeholder: {x} gives 0,
                    // {x,5} gives x and 0,5, and {price,10:C2} gives price and 0,10:C2. When a
                    // colon is present, any alignment comma before it is also cut from the
                    // expression.
                    string[] colonParts = StringHelper.Split(argument, ':', false);
                    if (colonParts.Length == 1)
                    {
                        string[] commaParts = StringHelper.Split(argument, ',', false);
                        if (commaParts.Length == 1)
                        {
                            param = argument;
                            indexString = Convert.ToString(_index);
                        }
                        else
                        {
                            param = commaParts[0].Trim();
                            indexString = _index + argument.Substring(param.Length).TrimStart();
                        }
                    }
                    else
                    {
                        param = StringHelper.Split(colonParts[0], ',', false)[0].Trim();
                        indexString = _index + argument.Substring(param.Length).TrimStart();
                    }
                    // Only the text between the braces is replaced. The closing brace is then
                    // found again and the scan resumes there, so braces in the new text are not
                    // revisited.
                    line = StringHelper.ReplaceRange(line, braceIndex + 1, stringEndPos - braceIndex - 1, indexString);
                    stringEndPos = FindClosingBrace(line, braceIndex);
                    braceIndex = stringEndPos;
                    parameters.Add(param);
                }
            }
            // Arguments are appended in placeholder order, matching the numbers just assigned.
            string argumentsToAdd = "";
            foreach (string param in parameters)
            {
                argumentsToAdd += ", " + param;
            }
            if (App.IsInstantCSharp || App.IsInstantVB)
                argumentsToAdd += ", " + Marker;
            // The arguments and ')' go after the closing quote before the call name is inserted at
            // the opening quote, because inserting at the later position first keeps endingIndex
            // valid. The '$' at index is removed last for the same reason.
            int matchingParenIndex = FindStringEnd(line, endingIndex);
            line = line.Insert(matchingParenIndex + 1, argumentsToAdd + ")");
            if (App.SourceIsCSharp)
                line = line.Insert(endingIndex, "string.Format(");
            else
                line = line.Insert(endingIndex, "String.Format(");
            line = line.Remove(index, 1);
        }
    }
    /// <summary>
    /// Returns the quote that closes the string opened at startingIndex, or -1. Interpolation holes
    /// are skipped so quotes inside them are ignored, and a '{' with no later '}' gives -1. In VB
    /// source a doubled quote is escaped; in C# source a quote ends the string when
    /// IsInsideStringLiteral reports it is outside a literal.
    /// </summary>
    private static int FindStringEnd(string line, int startingIndex)
    {
        int index = startingIndex;
        while ((index = line.IndexOfAny(new char[] { '"', '{' }, index + 1)) > -1)
        {
            if (line[index] == '{')
            {
                if (index + 1 < line.Length && line[index + 1] == '{')
                {
                    index += 1;
                }
                else
                {
                    // Advances to a '}' that is not directly followed by another '}'.
                    while ((index = line.IndexOf('}', index + 1)) > -1)
                    {
                        if (index + 1 >= line.Length || line[index + 1] != '}')
                        {
                            break;
                        }
                    }
                    if (index == -1)
                        return -1;
                }
            }
            else if (line[index] == '"')
            {
                if (App.SourceIsVB)
                {
                    if (index < line.Length - 1 && line[index + 1] == '"')
                    {
                        index += 1;
                    }
                    else
                    {
                        return index;
                    }
                }
                else if (App.SourceIsCSharp)
                {
                    if (!StringHelper.IsInsideStringLiteral(line, index))
                    {
                        return index;
                    }
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the '}' that closes the brace at startingIndex, or -1. '{{' is skipped, and a nested
    /// single '{' is passed over up to its own '}'. For "{a{b}c}" from 0, the nested brace at 2 is
    /// skipped to 4, and 6 is returned.
    /// </summary>
    public static int FindClosingBrace(string line, int startingIndex)
    {
        int index = startingIndex;
        while ((index = line.IndexOfAny(new char[] { '{', '}' }, index + 1)) > -1)
        {
            if (line[index] == '{')
            {
                if (index + 1 < line.Length && line[index + 1] == '{')
                {
                    index += 1;
                }
                else
                {
                    while ((index = line.IndexOf('}', index + 1)) > -1)
                    {
                        if (index + 1 >= line.Length || line[index + 1] != '}')
                        {
                            break;
                        }
                    }
                }
            }
            else if (line[index] == '}')
            {
                return index;
            }
        }
        return -1;
    }
    /// <summary>
    /// Reverses ToStringFormat in the Instant modes, so string.Format("Hi {0}!", name,
    /// TangibleStringInterpolationMarker) becomes $"Hi {name}!". Calls without the marker as their
    /// last argument are left alone, and other modes return at once.
    /// </summary>
    public static void FromStringFormat(ref string code)
    {
        string separator;
        if (App.IsInstantCSharp)
        {
            separator = "string.Format";
        }
        else if (App.IsInstantVB)
        {
            separator = "String.Format";
        }
        else
            return;

        int index = -1;
        while ((index = StringHelper.IndexOf(code, separator, index + 1)) > -1)
        {
            if (App.IsCancelled)
                return;
            if (StringHelper.NextChar(code, index + separator.Length) == '(')
            {
                // A preceding '.' means the name is itself qualified, so that call is skipped.
                if (index <= 0 || code[index - 1] != '.')
                {
                    int startingIndex = code.IndexOf('(', index);
                    int matchingParenIndex = BracketHelper.FindClosingBracket(code, startingIndex);
                    // With no matching ')', the rest of code is not scanned.
                    if (matchingParenIndex == -1)
                        break;
                    string arguments = BracketHelper.GetTrimmedContents(code, startingIndex, matchingParenIndex);
                    if (arguments.Trim().Length > 0)
                    {
                        string[] parameters = StringHelper.Split(arguments, ',', false);
                        if (parameters.Length > 1 && parameters[parameters.Length - 1].Trim() == Marker)
                        {
                            string argument = parameters[0].Trim();
                            // For the VB target a non-literal format argument is not inlined; only
                            // the marker is dropped and the remaining arguments are rejoined with
                            // commas.
                            if (App.IsInstantVB && !StringHelper.IsStringLiteral(argument))
                            {
                                string newArguments = "";
                                for (int i = 0; i < parameters.Length - 1; i++)
                                {
                                    if (i > 0)
                                        newArguments += ",";
                                    newArguments += parameters[i].Trim();
                                }
                                code = StringHelper.ReplaceRange(code, startingIndex + 1, matchingParenIndex - startingIndex - 1, newArguments);
                            }
                            else
                            {
                                int firstIndex = -1;
                                while ((firstIndex = argument.IndexOf('{', firstIndex + 1)) > -1)
                                {
                                    if (App.IsCancelled)
                                        return;
                                    if (argument[firstIndex + 1] == '{')
                                    {
                                        firstIndex += 1;
                                    }
                                    else
                                    {
                                        int lastIndex = argument.IndexOf('}', firstIndex + 1);
                                        if (lastIndex == -1)
                                            break;
                                        int commaIndex;
                                        string parameter;
                                        string parameter2 = BracketHelper.GetTrimmedContents(argument, firstIndex, lastIndex);
                                        string[] parameters2 = StringHelper.Split(parameter2, ':', false);
                                        // commaIndex marks where an alignment or format suffix
                                        // starts in the hole's text so that it is kept: {0,5}
                                        // keeps ",5" and {0:C2} keeps ":C2".
                                        if (parameters2.Length == 1)
                                        {
                                            string[] parameters3 = StringHelper.Split(parameter2, ',', false);
                                            parameter = parameters3[0].Trim();
                                            if (parameters3.Length > 1)
                                                commaIndex = parameter2.IndexOf(',');
                                            else
                                                commaIndex = -1;
                                        }
                                        else
                                        {
                                            parameter = StringHelper.Split(parameters2[0], ',', false)[0].Trim();
                                            commaIndex = parameter.Length;
                                        }
                                        try
                                        {
                                            // Hole n takes argument n + 1 because parameters[0] is
                                            // the format string, so {1} with (fmt, a, b, marker)
                                            // becomes {b}. A number beyond the argument list
                                            // leaves the hole unchanged.
                                            int paramNumber = NumericHelper.ParseInt(parameter);
                                            if (parameters.Length > paramNumber + 1)
                                            {
                                                string parameter3 = parameters[paramNumber + 1].Trim();
                                                string finalParameter;
                                                if (commaIndex > -1)
                                                    finalParameter = parameter3 + parameter2.Substring(commaIndex);
                                                else
                                                    finalParameter = parameter3;
                                                argument = StringHelper.ReplaceRange(argument, firstIndex + 1, lastIndex - firstIndex - 1, finalParameter);
                                                // Moves past the inserted expression so braces
                                                // inside it are not read as placeholders.
                                                firstIndex += finalParameter.Length;
                                            }
                                        }
                                        catch
                                        {
                                            // A hole that does not parse as a number stops the
                                            // scan; holes already rewritten stay, and the call is
                                            // still replaced.
                                            break;
                                        }
                                    }
                                }
                                // Replaces everything from the Format name through the closing ')'
                                // with '$' plus the rebuilt literal, which drops all arguments.
                                code = StringHelper.ReplaceRange(code, index, 1 + matchingParenIndex - index, "$" + argument);
                            }
                        }
                    }
                }
            }
        }
    }
}
