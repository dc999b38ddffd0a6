/*
 * Defines the records that hold what a scan of source text found, and what the converter needs to
 * write VB output. MethodDeclaration holds one found method's positions and signature.
 * MethodDetails builds VB parameter declaration text once, in its constructor. UsingDirectiveInfo
 * and EventDeclaration hold a name plus a start position. FileConversionResult gathers a file's
 * using names and method details, and keys each method by a signature key so that a repeated
 * signature is stored only once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// Immutable record of a method found during scanning; ParamCount is stored as given rather than
/// taken from Parameters.Count, so callers must keep the two consistent.
/// </summary>
sealed class MethodDeclaration : BaseLanguages.MethodBodyResult
{
    public bool ReturnsValue
    { get; }

    public int ParamCount
    { get; }

    public int MethodEnd
    { get; }

    public IReadOnlyList<VariableInfo> Parameters
    { get; }

    public IReadOnlyList<string> ParamTypes
    { get; }

    public string ReturnType
    { get; }

    public string MethodName
    { get; }

    public int StartIndex
    { get; }

    public MethodDeclaration(string methodName, bool returnsValue, string returnType,
      int startIndex, int paramCount, int methodEnd,
      IReadOnlyList<VariableInfo> parameters, IReadOnlyList<string> paramTypes)
    {
        MethodName = methodName;
        StartIndex = startIndex;
        ReturnsValue = returnsValue;
        ParamCount = paramCount;
        MethodEnd = methodEnd;
        Parameters = parameters;
        ParamTypes = paramTypes;
        ReturnType = returnType;
    }
}

/// <summary>
/// Precomputes VB-ready parameter text and flags for one method; every property is fixed after
/// construction.
/// </summary>
sealed class MethodDetails
{
    public string MethodName
    { get; }

    public int ParamCount
    { get; }

    public IReadOnlyList<VariableInfo> Parameters
    { get; }

    /// <summary>
    /// Stays null when the constructor receives a null parameter list, because the list is only
    /// created in the non-null branch, so callers must check before use.
    /// </summary>
    public List<string> ParamTypes
    { get; }

    public string ReturnType
    { get; }

    public bool IsStaticMethod
    { get; }

    public bool IsUserDefinedMethod
    { get; }

    public bool IsOverride
    { get; }

    public bool IsGetIndexerMethod
    { get; }

    public bool ReturnsValue
    { get; }

    public string BaseMethodName
    { get; }

    /// <summary>
    /// Starts empty so the constructor can append with += and so a method with no parameters yields
    /// an empty string rather than null.
    /// </summary>
    public string ParameterDeclarations
    { get; } = "";

    public string ParameterNames
    { get; } = "";

    public MethodDetails(string methodName, IReadOnlyList<VariableInfo> parameters, string returnType,
      bool isStaticMethod, bool isUserDefinedMethod, bool isOverride, string baseMethodName)
    {
        MethodName = methodName;
        Parameters = parameters;
        ReturnType = returnType;
        IsStaticMethod = isStaticMethod;
        IsUserDefinedMethod = isUserDefinedMethod;
        IsOverride = isOverride;
        IsGetIndexerMethod = MethodName == "get_Item";
        // Static methods never count as returning a value, even when their return type is not
        // Void; for example, non-static "Int32" gives true, while "Void" or "" gives false.
        // returnType must not be null, since its Length is read.
        ReturnsValue = !IsStaticMethod && returnType.Length > 0 && returnType != "Void";
        BaseMethodName = baseMethodName;
        if (Parameters == null)
            ParamCount = 0;
        else
        {
            ParamCount = Parameters.Count;
            ParamTypes = new List<string>();
            // Builds ParameterNames and ParameterDeclarations in step, adding the ", " separator
            // before every item after the first; each declaration has the form [Optional
            // ]ByRef|ByVal name As type, then type arguments and suffix, then [ = default].
            for (int i = 0; i < Parameters.Count; i++)
            {
                if (i > 0)
                {
                    ParameterNames += ", ";
                    ParameterDeclarations += ", ";
                }
                ParameterNames += Parameters[i].Name;
                ParamTypes.Add(Parameters[i].TypeName);
                // Optional is written whenever HasDefaultValue is set, but the " = value" part is
                // added only when DefaultValue is non-empty, so a parameter can be marked Optional
                // with no default text.
                if (Parameters[i].HasDefaultValue)
                    ParameterDeclarations += "Optional ";
                if (Parameters[i].IsByRef)
                    ParameterDeclarations += VBKeywords.ByRef;
                else
                    ParameterDeclarations += VBKeywords.ByVal;
                // Only the base type name is converted; TypeArguments and TypeSuffix are appended
                // to it unchanged.
                string typeWithoutHelpers = TypeNameConversion.ConvertTypeName(Parameters[i].TypeName);
                ParameterDeclarations += " " + Parameters[i].Name + " " + VBKeywords.As + " " + typeWithoutHelpers +
                  Parameters[i].TypeArguments + Parameters[i].TypeSuffix;
                if (Parameters[i].HasDefaultValue && Parameters[i].DefaultValue.Length > 0)
                    ParameterDeclarations += " = " + Parameters[i].DefaultValue;
            }
        }
    }
}

sealed class UsingDirectiveInfo
{
    public string UsingName
    { get; }

    public string Alias
    { get; }

    public int StartIndex
    { get; }

    public UsingDirectiveInfo(string usingName, string alias, int startIndex)
    {
        UsingName = usingName;
        Alias = alias;
        StartIndex = startIndex;
    }
}

sealed class EventDeclaration
{
    public string EventName
    { get; }

    public string DelegateType
    { get; }

    public int StartIndex
    { get; }

    public EventDeclaration(string eventName, string delegateType, int startIndex)
    {
        EventName = eventName;
        DelegateType = delegateType;
        StartIndex = startIndex;
    }
}

sealed class FileConversionResult : BaseLanguages.MethodBodyResult
{
    public IReadOnlyList<UsingDirectiveInfo> Usings
    { get; }

    public int StartIndex
    { get; }

    public string FileName
    { get; }

    /// <summary>
    /// Initialized inline with a private setter, so both collections are never null for callers.
    /// </summary>
    public HashSet<string> UsingDirectives
    { get; private set; } = new HashSet<string>();

    public Dictionary<string, MethodDetails> Methods
    { get; private set; } = new Dictionary<string, MethodDetails>();

    /// <summary>
    /// The parameter FileName shadows the property of the same name, which is why the assignment
    /// needs this.
    /// </summary>
    public FileConversionResult(string FileName, IReadOnlyList<UsingDirectiveInfo> usings, int startIndex)
    {
        this.FileName = FileName;
        Usings = usings;
        StartIndex = startIndex;
    }

    public void AddUsingDirective(string usingDirective)
    {
        if (!UsingDirectives.Contains(usingDirective))
            UsingDirectives.Add(usingDirective);
    }

    public void AddMethod(string methodName, int genericParameterCount, IReadOnlyList<string> paramTypes, string returnType, IReadOnlyList<VariableInfo> parameters, bool isStaticMethod, bool isUserDefinedMethod, bool isOverride, string baseMethodName)
    {
        // The key is built from the paramTypes argument, while the stored MethodDetails derives
        // its own ParamTypes from parameters, so the two type lists can differ if callers pass
        // mismatched values.
        string methodID = TypeNameConversion.BuildSignatureKey(methodName, genericParameterCount, paramTypes, returnType);
        // The first registration for a signature key wins; later calls with the same key are
        // dropped silently, even when their flags or base method name differ.
        if (!Methods.ContainsKey(methodID))
            Methods.Add(methodID, new MethodDetails(methodName, parameters, returnType, isStaticMethod, isUserDefinedMethod, isOverride, baseMethodName));
    }
}
