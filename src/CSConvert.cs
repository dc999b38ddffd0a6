/*
 * Answers questions about types declared in two groups of referenced assemblies, and rewrites
 * source lines with their help, by asking each assembly in PrimaryReferences.Assemblies and
 * SecondaryReferences.Assemblies in turn and taking the first hit. Most lookups ask the primary
 * group first. Field types, simple value member access, overridable members, event types and
 * qualified member checks ask the secondary group first. The line-rewriting methods take the line
 * by ref, scan it for dots or parentheses and let an assembly change the text in place, so later
 * searches run on the changed line; each scanning loop checks App.IsCancelled and stops early. One
 * shared instance, reached through Converter, also records which user types derive from each
 * referenced type.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Its only state is the dependentTypes map. Apart from AddTypeDependency, each member passes a
/// question or a rewrite on to the assemblies of PrimaryReferences and SecondaryReferences.
/// </summary>
public sealed class CSConvert : ReferencedAssemblies
{
    // the user types that derive from or implement each referenced type, by the referenced type's name and arity
    private readonly Dictionary<string, List<string>> dependentTypes = new Dictionary<string, List<string>>();

    /// <summary>
    /// Private, so the static Converter property is the only instance.
    /// </summary>
    private CSConvert()
    {
    }

    // a user type (dependentType) names the referenced type as its base class or an interface
    internal void AddTypeDependency(string name, string nameNoAlias, string dependentType, int arity)
    {
        // Nothing is recorded when dependentType is empty or when no referenced assembly declares
        // nameNoAlias as a class or interface, so every key in the map names a referenced type.
        if (dependentType.Length == 0 || !HasClassOrInterface(nameNoAlias))
        {
            return;
        }

        // The key is built from both nameNoAlias and arity, so a type name used with different
        // arities can get separate lists.
        string key = TypeNameMangler.GetMangledName(nameNoAlias, arity);
        // A list is created only on the first use of a key and the dependent type is then added at
        // once, so every key in the map has at least one entry.
        if (!dependentTypes.TryGetValue(key, out List<string> types))
        {
            types = new List<string>();
            dependentTypes.Add(key, types);
        }

        // Contains keeps each dependent type once per key, so recording the same pair twice
        // changes nothing; the check is a linear scan of the list.
        if (!types.Contains(dependentType))
        {
            types.Add(dependentType);
        }
    }

    internal bool HasClassOrInterface(string typeName)
    {
        // Each assembly gets both the name as given and the name with its alias qualifier removed.
        // The first assembly that answers true ends the search, and primary references are asked
        // before secondary ones.
        string source = ExpressionHelper.RemoveAliasQualifier(typeName);
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.HasClassOrInterface(typeName, source))
                return true;

        foreach (var item in SecondaryReferences.Assemblies)
            if (item.HasClassOrInterface(typeName, source))
                return true;

        return false;
    }

    internal bool TryGetFieldType(string name, string typeName, out string convertedType)
    {
        // Unlike HasClassOrInterface, only the alias-stripped name is passed on, and secondary
        // references come first, so a field known to both groups takes its type from the secondary
        // one.
        string source = ExpressionHelper.RemoveAliasQualifier(typeName);
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.TryGetFieldType(name, source, out convertedType))
                return true;

        foreach (var item in PrimaryReferences.Assemblies)
            if (item.TryGetFieldType(name, source, out convertedType))
                return true;

        // On failure the out value is an empty string rather than null.
        convertedType = "";
        return false;
    }

    internal bool TryFindPrimaryInterfaceDeclaringMember(string name, string typeName, int lineIndex, out string typeInfo, bool exactMatch)
    {
        // Only the first primary assembly that reports a match fills typeInfo, and exactMatch is
        // passed through unchanged. The secondary twin below has the same shape, so the caller
        // sets the order of the groups by which method it calls first.
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.TryFindInterfaceDeclaringMember(name, typeName, lineIndex, out typeInfo, exactMatch))
                return true;

        typeInfo = "";
        return false;
    }

    internal bool TryFindSecondaryInterfaceDeclaringMember(string name, string typeName, int lineIndex, out string typeInfo, bool exactMatch)
    {
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.TryFindInterfaceDeclaringMember(name, typeName, lineIndex, out typeInfo, exactMatch))
                return true;

        typeInfo = "";
        return false;
    }

    internal bool IsPublicType(string typeName, int arity)
    {
        // True when any assembly in either group declares a public type with this name and arity,
        // primary first; both the raw and the alias-stripped name are passed on.
        string source = ExpressionHelper.RemoveAliasQualifier(typeName);
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsPublicType(typeName, source, arity))
                return true;

        foreach (var item in SecondaryReferences.Assemblies)
            if (item.IsPublicType(typeName, source, arity))
                return true;

        return false;
    }

    // whether the project's own references (not the framework's) declare a type of the name and arity
    internal bool IsPrimaryPublicType(string typeName, int arity)
    {
        string source = ExpressionHelper.RemoveAliasQualifier(typeName);
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsPublicType(typeName, source, arity))
                return true;

        return false;
    }

    // the type parameter names of a referenced class of this full name and arity
    internal bool TryGetTypeParameterNames(string fullName, int arity, out List<string> typeParameters)
    {
        // Only null counts as not found, so an empty list returned by an assembly still counts as
        // a match and gives true.
        typeParameters = FindTypeParameterNames(fullName, arity, false);
        return typeParameters != null;
    }

    // the type parameter names of a referenced interface of this full name and arity
    internal bool TryGetInterfaceTypeParameterNames(string fullName, int arity, out List<string> typeParameters)
    {
        typeParameters = FindTypeParameterNames(fullName, arity, true);
        return typeParameters != null;
    }

    /// <summary>
    /// Shared by the two Try methods above; the interfaces flag chooses whether classes or
    /// interfaces are sought. The first non-null list wins, primary group first, and null means no
    /// assembly knows the name.
    /// </summary>
    private List<string> FindTypeParameterNames(string fullName, int arity, bool interfaces)
    {
        foreach (var item in PrimaryReferences.Assemblies)
        {
            var names = item.GetTypeParameterNames(fullName, arity, interfaces);
            if (names != null)
                return names;
        }

        foreach (var item in SecondaryReferences.Assemblies)
        {
            var names = item.GetTypeParameterNames(fullName, arity, interfaces);
            if (names != null)
                return names;
        }

        return null;
    }

    /// <summary>
    /// This and PrimaryDeclaresPublicType each ask one group, so a caller can tell which group
    /// declares the name. Unlike IsPublicType they take no arity and pass the name unchanged.
    /// </summary>
    internal bool SecondaryDeclaresPublicType(string name)
    {
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.DeclaresPublicType(name))
                return true;

        return false;
    }

    internal bool PrimaryDeclaresPublicType(string name)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.DeclaresPublicType(name))
                return true;

        return false;
    }

    internal HashSet<string> FindOverridableMethods(string name, int lineIndex)
    {
        // Returns the first non-null set, primary first. Null means no assembly recognised the
        // name, while an empty set from an assembly is returned as a match.
        foreach (var item in PrimaryReferences.Assemblies)
        {
            var types = item.FindOverridableMethods(name, lineIndex);
            if (types != null)
                return types;
        }

        foreach (var item in SecondaryReferences.Assemblies)
        {
            var types = item.FindOverridableMethods(name, lineIndex);
            if (types != null)
                return types;
        }

        return null;
    }

    /// <summary>
    /// The two variants below each ask a single group and call GetOverridableMethodsExact, whereas
    /// FindOverridableMethods calls each assembly's FindOverridableMethods across both groups.
    /// </summary>
    internal HashSet<string> GetSecondaryOverridableMethods(string name, int lineIndex)
    {
        foreach (var item in SecondaryReferences.Assemblies)
        {
            var types = item.GetOverridableMethodsExact(name, lineIndex);
            if (types != null)
                return types;
        }

        return null;
    }

    internal HashSet<string> GetPrimaryOverridableMethods(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
        {
            var types = item.GetOverridableMethodsExact(name, lineIndex);
            if (types != null)
                return types;
        }

        return null;
    }

    internal bool SecondaryHasEqualityOperator(string name, int lineIndex)
    {
        // True as soon as one secondary assembly reports an equality operator for the name; the
        // primary twin below does the same for the other group.
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.HasEqualityOperator(name))
                return true;

        return false;
    }

    internal bool PrimaryHasEqualityOperator(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.HasEqualityOperator(name))
                return true;

        return false;
    }

    internal DelegateEntry FindDelegate(string name, int lineIndex)
    {
        // The first non-null DelegateEntry wins, primary first, and null means no assembly knows
        // the delegate. FindSecondaryDelegate and FindPrimaryDelegate below limit the search to
        // one group.
        foreach (var item in PrimaryReferences.Assemblies)
        {
            var extensionMethods = item.FindDelegate(name, lineIndex);
            if (extensionMethods != null)
                return extensionMethods;
        }

        foreach (var item in SecondaryReferences.Assemblies)
        {
            var extensionMethods = item.FindDelegate(name, lineIndex);
            if (extensionMethods != null)
                return extensionMethods;
        }

        return null;
    }

    internal DelegateEntry FindSecondaryDelegate(string name, int lineIndex)
    {
        foreach (var item in SecondaryReferences.Assemblies)
        {
            var extensionMethods = item.FindDelegate(name, lineIndex);
            if (extensionMethods != null)
                return extensionMethods;
        }

        return null;
    }

    internal DelegateEntry FindPrimaryDelegate(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
        {
            var extensionMethods = item.FindDelegate(name, lineIndex);
            if (extensionMethods != null)
                return extensionMethods;
        }

        return null;
    }

    /// <summary>
    /// IsDelegateType, IsSubDelegate and IsParameterDelegateType share one pattern: primary
    /// assemblies, then secondary ones, stopping at the first true.
    /// </summary>
    internal bool IsDelegateType(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsDelegateType(name, lineIndex))
                return true;

        foreach (var item in SecondaryReferences.Assemblies)
            if (item.IsDelegateType(name, lineIndex))
                return true;

        return false;
    }

    internal bool SecondaryHasDelegateNamed(string name)
    {
        // Checks by name only, with no line index, against the secondary group; the primary twin
        // follows.
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.HasDelegateNamed(name))
                return true;

        return false;
    }

    internal bool PrimaryHasDelegateNamed(string name)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.HasDelegateNamed(name))
                return true;

        return false;
    }

    internal bool IsSubDelegate(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsSubDelegate(name, lineIndex))
                return true;

        foreach (var item in SecondaryReferences.Assemblies)
            if (item.IsSubDelegate(name, lineIndex))
                return true;

        return false;
    }

    internal bool IsParameterDelegateType(string name, int lineIndex, string memberName)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsParameterDelegateType(name, lineIndex, memberName))
                return true;

        foreach (var item in SecondaryReferences.Assemblies)
            if (item.IsParameterDelegateType(name, lineIndex, memberName))
                return true;

        return false;
    }

    internal string GetDelegateParameterList(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
        {
            string key = item.GetDelegateParameterList(name, lineIndex);
            // An assembly's answer counts only when it is non-empty, so an empty string lets the
            // search go on. If nothing matches the result is null, not an empty string, so callers
            // must test for null.
            if (key != null && key.Length > 0)
                return key;
        }

        foreach (var item in SecondaryReferences.Assemblies)
        {
            string key = item.GetDelegateParameterList(name, lineIndex);
            if (key != null && key.Length > 0)
                return key;
        }

        return null;
    }

    internal bool IsSecondaryInterface(string name, int lineIndex)
    {
        // Each of the four interface checks asks a single group. The ByFullName pair call
        // IsInterfaceByFullName and the others call IsInterface, so the caller picks both the
        // group and the kind of match.
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.IsInterface(name, lineIndex))
                return true;

        return false;
    }

    internal bool IsPrimaryInterface(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsInterface(name, lineIndex))
                return true;

        return false;
    }

    internal bool IsSecondaryInterfaceByFullName(string name, int lineIndex)
    {
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.IsInterfaceByFullName(name, lineIndex))
                return true;

        return false;
    }

    internal bool IsPrimaryInterfaceByFullName(string name, int lineIndex)
    {
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsInterfaceByFullName(name, lineIndex))
                return true;

        return false;
    }

    internal IReadOnlyDictionary<string, InterfaceMember> GetInterfaceMembers(string name, int lineIndex)
    {
        // Returns the first non-null member map, primary first, or null when no assembly knows the
        // interface.
        foreach (var item in PrimaryReferences.Assemblies)
        {
            IReadOnlyDictionary<string, InterfaceMember> names = item.GetInterfaceMembers(name, lineIndex);
            if (names != null)
                return names;
        }

        foreach (var item in SecondaryReferences.Assemblies)
        {
            IReadOnlyDictionary<string, InterfaceMember> names = item.GetInterfaceMembers(name, lineIndex);
            if (names != null)
                return names;
        }

        return null;
    }

    internal bool TryFindSecondaryInterfaceDeclaringMethod(string identifier, string typeName, int identifierIndex, string expression, int lineIndex, IReadOnlyList<string> typeArguments, string containingType, out bool nameIsType, out string identifierConversion, out bool isProperty, out string equivalentTypeName, out List<string> arguments, out string heritageClauses, bool isDeclaration)
    {
        foreach (var item in SecondaryReferences.Assemblies)
        {
            // The first matching assembly fills every out value itself and the search stops there,
            // so no later assembly overwrites them.
            if (item.TryFindInterfaceDeclaringMethod(identifier, typeName, identifierIndex, expression, lineIndex, typeArguments, containingType, out nameIsType, out identifierConversion, out isProperty, out equivalentTypeName, out arguments, out heritageClauses, isDeclaration))
                return true;
        }

        // C# requires every out parameter to be assigned before return, so on failure they are
        // reset to false, empty strings and a null argument list; callers must check the result
        // before using arguments.
        nameIsType = false;
        identifierConversion = "";
        isProperty = false;
        equivalentTypeName = "";
        arguments = null;
        heritageClauses = "";
        return false;
    }

    internal bool TryFindPrimaryInterfaceDeclaringMethod(string identifier, string typeName, int identifierIndex, string expression, int lineIndex, IReadOnlyList<string> typeArguments, string containingType, out bool nameIsType, out string identifierConversion, out bool isProperty, out string equivalentTypeName, out List<string> arguments, out string heritageClauses, bool isDeclaration)
    {
        // Same as the secondary version above but over the primary group.
        foreach (var item in PrimaryReferences.Assemblies)
        {
            if (item.TryFindInterfaceDeclaringMethod(identifier, typeName, identifierIndex, expression, lineIndex, typeArguments, containingType, out nameIsType, out identifierConversion, out isProperty, out equivalentTypeName, out arguments, out heritageClauses, isDeclaration))
                return true;
        }

        nameIsType = false;
        identifierConversion = "";
        isProperty = false;
        equivalentTypeName = "";
        arguments = null;
        heritageClauses = "";
        return false;
    }

    internal bool IsDelegateField(string identifier)
    {
        // SplitAtLastDot may change identifier, since it is passed by ref, and fills beforeDot and
        // lastTryWord; the checks below read its direct and isConverted flags.
        MemberReferences.SplitAtLastDot(ref identifier, out string beforeDot, out string lastTryWord, out bool direct, out bool isConverted);
        // When the split is not direct or there is no text before the last dot, the answer is
        // false and no assembly is asked.
        if (!direct || "" == beforeDot)
            return false;

        // A true isConverted flag also ends the check with false before any assembly lookup.
        if (isConverted)
            return false;

        // Each assembly gets the possibly updated identifier and both halves of the split, primary
        // group first.
        foreach (var item in PrimaryReferences.Assemblies)
            if (item.IsDelegateField(identifier, lastTryWord, beforeDot))
                return true;

        foreach (var item in SecondaryReferences.Assemblies)
            if (item.IsDelegateField(identifier, lastTryWord, beforeDot))
                return true;

        return false;
    }

    internal bool IsSimpleValueMemberAccess(string expression, string typeName)
    {
        // Checks each member name that follows a dot, left to right. For "a.b.c" the dots are at 1
        // and 3, so the assemblies are asked about "b" at index 2 and then about "c" at index 4,
        // secondary group before primary, until one answers true.
        int dotIndex = -1;
        while ((dotIndex = StringHelper.IndexOfCode(expression, '.', dotIndex + 1)) > -1)
        {
            // Cancellation returns false rather than throwing, so a cancelled run reads as no
            // match.
            if (App.IsCancelled)
                return false;

            // A dot in the last position has no member after it, so the scan ends there.
            if (dotIndex == expression.Length - 1)
                break;

            string afterDot = IdentifierHelper.GetIdentifierAt(expression, dotIndex + 1);
            // When no identifier starts right after the dot, this dot is skipped and the scan
            // moves on to the next one.
            if ("" != afterDot)
            {
                int index = dotIndex + 1;
                foreach (var item in SecondaryReferences.Assemblies)
                    if (item.IsSimpleValueMemberAccess(expression, typeName, afterDot, index))
                        return true;

                foreach (var item in PrimaryReferences.Assemblies)
                    if (item.IsSimpleValueMemberAccess(expression, typeName, afterDot, index))
                        return true;
            }
        }

        return false;
    }

    internal bool HasOverridableMember(string name, string typeName, int lineIndex)
    {
        // Secondary group first; true as soon as any assembly reports an overridable member with
        // this name on typeName.
        foreach (var item in SecondaryReferences.Assemblies)
            if (item.HasOverridableMember(name, typeName, lineIndex))
                return true;

        foreach (var item in PrimaryReferences.Assemblies)
            if (item.HasOverridableMember(name, typeName, lineIndex))
                return true;

        return false;
    }

    internal string GetEventType(string name, string typeName, int lineIndex)
    {
        foreach (var item in SecondaryReferences.Assemblies)
        {
            var targetMember = item.GetEventType(name, typeName, lineIndex);
            // An assembly signals a miss with an empty string, and the first non-empty event type
            // wins, secondary first. The overall miss is also an empty string, unlike
            // GetDelegateParameterList, which returns null.
            if (targetMember.Length > 0)
                return targetMember;
        }

        foreach (var item in PrimaryReferences.Assemblies)
        {
            var targetMember = item.GetEventType(name, typeName, lineIndex);
            if (targetMember.Length > 0)
                return targetMember;
        }

        return "";
    }

    internal bool IsKnownQualifiedMember(string expression, string typeName)
    {
        // Only dotted expressions can match; a bare name returns false before any split.
        if (expression.IndexOf('.') == -1)
            return false;

        // The last flag is discarded, so unlike IsDelegateField this check does not stop on it.
        MemberReferences.SplitAtLastDot(ref expression, out string beforeDot, out string lastTryWord, out bool direct, out _);
        if (!direct || "" == beforeDot)
            return false;

        // _g3644 gets the whole expression, the type name and the text before the last dot, with
        // secondary assemblies asked first.
        foreach (var item in SecondaryReferences.Assemblies)
            if (item._g3644(expression, typeName, beforeDot))
                return true;

        foreach (var item in PrimaryReferences.Assemblies)
            if (item._g3644(expression, typeName, beforeDot))
                return true;

        return false;
    }

    internal void ConvertObjectCreations(ref string line, List<string> lines, int lineIndex, StringBuilder output, MainPass converter, DirectiveState context)
    {
        // Visits each opening parenthesis in the line and offers a constructor call to the
        // assemblies when the word before it is preceded by New. Because line is passed by ref and
        // may be rewritten, each search resumes one past the current parenthesis position in the
        // changed line.
        int openingParenIndex = -1;
        while ((openingParenIndex = StringHelper.IndexOfCode(line, '(', openingParenIndex + 1)) > -1)
        {
            if (App.IsCancelled)
                return;

            // GetQualifiedWordBefore reads the possibly dotted name that ends just before the
            // parenthesis; a parenthesis with no name before it is ignored.
            string identifier = IdentifierHelper.GetQualifiedWordBefore(line, openingParenIndex - 1);
            if ("" != identifier)
            {
                // startOfExpression is the last occurrence of that name before the parenthesis, so
                // the New check looks at the text just before the name.
                int startOfExpression = StringHelper.LastIndexOf(line, identifier, openingParenIndex);
                // Only object creations go on; a plain call such as Foo(1), with no New before
                // Foo, is left unchanged here.
                if (StringHelper.EndsWithAt(line, startOfExpression - 1, "New", true, true))
                {
                    // A generic creation carries its type arguments in a first (Of ...) group. For
                    // "New Foo(Of T)(1)" the first parenthesis opens "(Of T)", its closing bracket
                    // is found, the next character is '(', and openingParenIndex moves to the
                    // parenthesis before 1, so the argument list is what gets converted.
                    if (StringHelper.StartsWithAt(line, openingParenIndex, "(Of ", false, true))
                    {
                        int closingParenIndex = BracketHelper.FindClosingBracket(line, openingParenIndex);
                        // With an unmatched bracket the scan of the rest of the line stops, not
                        // just this match.
                        if (closingParenIndex == -1)
                            break;

                        // With nothing after the type arguments, as in "New List(Of T)", there is
                        // no argument list; continue resumes the search just inside the (Of ...)
                        // group.
                        if (closingParenIndex >= line.Length - 1 || StringHelper.NextChar(line, closingParenIndex + 1) != '(')
                            continue;

                        openingParenIndex = line.IndexOf('(', closingParenIndex + 1);
                    }

                    // A creation with an empty argument list, where NextChar reports ')' right
                    // after the parenthesis, is not offered to any assembly.
                    if (!(openingParenIndex + 1 < line.Length && StringHelper.NextChar(line, openingParenIndex + 1) == ')'))
                    {
                        // Assemblies match on the alias-stripped name, and they also receive the
                        // name as written and the parenthesis position.
                        string safeSource = ExpressionHelper.RemoveAliasQualifier(identifier);
                        bool found = false;
                        // The first primary assembly that converts the call ends the attempt. Only
                        // when none does are the secondary assemblies asked, and again the first
                        // success wins.
                        foreach (var item in PrimaryReferences.Assemblies)
                        {
                            if (item.TryConvertConstructorCall(ref line, lines, lineIndex, converter, safeSource, output, identifier, openingParenIndex, context))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            foreach (var item in SecondaryReferences.Assemblies)
                            {
                                if (item.TryConvertConstructorCall(ref line, lines, lineIndex, converter, safeSource, output, identifier, openingParenIndex, context))
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }

    internal void ConvertMethodCalls(ref string line, bool inStaticContext, string typeName, StringBuilder output, List<string> lines, int lineIndex, MainPass converter, DirectiveState context)
    {
        // A line without a parenthesis cannot hold a call, so the method returns before scanning
        // any dots.
        if (line.IndexOf('(') == -1)
            return;

        int indexBeforeDot = -1;
        // Looks at each name right after a dot and offers the call to the assemblies when an
        // opening parenthesis follows it. For "x.Foo(1)" the dot is at 1, name is "Foo" starting
        // at 2, indexAfterName is 5 and the character there is '(', so the call is tried.
        while ((indexBeforeDot = StringHelper.IndexOfCode(line, '.', indexBeforeDot + 1)) > -1)
        {
            if (App.IsCancelled)
                return;

            int startOfName = indexBeforeDot + 1;
            string name = IdentifierHelper.GetIdentifierAt(line, startOfName);
            if ("" != name)
            {
                int indexAfterName = startOfName + name.Length;
                if (indexAfterName != line.Length && StringHelper.NextChar(line, indexAfterName) == '(')
                {
                    // parenIndex is the first '(' from the end of the name onward.
                    int parenIndex = line.IndexOf('(', indexAfterName);
                    // Calls with an empty argument list are not offered to any assembly.
                    if (!(parenIndex + 1 < line.Length && StringHelper.NextChar(line, parenIndex + 1) == ')'))
                    {
                        bool didSubstitution = false;
                        foreach (var item in PrimaryReferences.Assemblies)
                        {
                            // After a rewrite the index is raised by one, so the next search
                            // starts two characters past the old dot in the changed line.
                            if (item.TryConvertMethodCall(ref line, inStaticContext, typeName, name, startOfName, output, lines, lineIndex, converter, context))
                            {
                                indexBeforeDot++;
                                didSubstitution = true;
                                break;
                            }
                        }

                        // Secondary assemblies are tried only when no primary one rewrote the
                        // call.
                        if (!didSubstitution)
                        {
                            foreach (var item in SecondaryReferences.Assemblies)
                            {
                                if (item.TryConvertMethodCall(ref line, inStaticContext, typeName, name, startOfName, output, lines, lineIndex, converter, context))
                                {
                                    indexBeforeDot++;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    internal void AdjustMethodCalls(ref string line)
    {
        // Returns early unless the line has both a parenthesis and a dot. Unlike the other passes,
        // every assembly in both groups rewrites the line in turn, primary first, and each sees
        // the changes made by those before it.
        if (line.IndexOf('(') == -1)
            return;

        if (line.IndexOf('.') == -1)
            return;

        foreach (var item in PrimaryReferences.Assemblies)
            item.ConvertIndexedPropertyAccessorCalls(ref line);

        foreach (var item in SecondaryReferences.Assemblies)
            item.ConvertIndexedPropertyAccessorCalls(ref line);
    }

    internal void ConvertMemberReferences(ref string line, bool inStaticContext, List<string> lines, int lineIndex)
    {
        int dotIndex = -1;
        // Each identifier after a dot is offered as a possible event reference at its start
        // position dotIndex + 1. The first primary assembly that converts it ends the search,
        // otherwise secondary ones are tried, and the next dot is sought from one past the old
        // position in the possibly rewritten line.
        while ((dotIndex = StringHelper.IndexOfCode(line, '.', dotIndex + 1)) > -1)
        {
            if (App.IsCancelled)
                return;

            string member = IdentifierHelper.GetIdentifierAt(line, dotIndex + 1);
            if ("" != member)
            {
                bool found = false;
                foreach (var item in PrimaryReferences.Assemblies)
                {
                    if (item.TryConvertEventReference(ref line, inStaticContext, lines, lineIndex, member, dotIndex + 1))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    foreach (var item in SecondaryReferences.Assemblies)
                    {
                        if (item.TryConvertEventReference(ref line, inStaticContext, lines, lineIndex, member, dotIndex + 1))
                            break;
                    }
                }
            }
        }
    }

    internal void MemberAccess(ref string line, string typeName, bool inStaticContext)
    {
        int indexBeforeDot = line.Length;
        // Scans dots from right to left, with the first search starting at line.Length - 1, so the
        // rightmost member is handled first.
        while ((indexBeforeDot = StringHelper.LastIndexOfWholeWord(line, '.', indexBeforeDot - 1)) > -1)
        {
            if (App.IsCancelled)
                return;

            int startOfName = indexBeforeDot + 1;
            string name = IdentifierHelper.GetIdentifierAt(line, startOfName);
            if ("" != name)
            {
                int indexAfterName = startOfName + name.Length;
                // Recorded before any rewrite because field conversion is tried only for a name
                // not directly followed by '('; methods and properties are tried either way.
                bool directlyFollowedByOpeningParenthesis = indexAfterName < line.Length && StringHelper.NextChar(line, indexAfterName) == '(';
                bool substitutionDone = false;
                // Each assembly tries method, then property, then field, and the first success
                // ends the loop; startOfName is passed by ref and may be moved by the conversion.
                foreach (var item in PrimaryReferences.Assemblies)
                {
                    if (item.TryConvertMethodReference(ref line, inStaticContext, typeName, name, ref startOfName))
                    {
                        // If the name still starts after the old dot, the next backward search
                        // begins just left of the dot: for a dot at 5 with the name at 6,
                        // indexBeforeDot stays 5 and the search resumes from 4. If the conversion
                        // moved the start to or before the dot, the scan restarts from the end of
                        // the line.
                        if (startOfName > indexBeforeDot)
                            indexBeforeDot = startOfName - 1;
                        else
                            indexBeforeDot = line.Length;
                        substitutionDone = true;
                        break;
                    }
                    else if (item.TryConvertPropertyReference(ref line, inStaticContext, typeName, name, ref startOfName))
                    {
                        if (startOfName > indexBeforeDot)
                            indexBeforeDot = startOfName - 1;
                        else
                            indexBeforeDot = line.Length;
                        substitutionDone = true;
                        break;
                    }
                    else if (!directlyFollowedByOpeningParenthesis && item.TryConvertFieldReference(ref line, inStaticContext, typeName, name, ref startOfName))
                    {
                        if (startOfName > indexBeforeDot)
                            indexBeforeDot = startOfName - 1;
                        else
                            indexBeforeDot = line.Length;
                        substitutionDone = true;
                        break;
                    }
                }

                // Secondary assemblies are tried in the same method, property, field order only
                // when no primary one converted the name, with the same rules for where the scan
                // resumes.
                if (!substitutionDone)
                {
                    foreach (var item in SecondaryReferences.Assemblies)
                    {
                        if (item.TryConvertMethodReference(ref line, inStaticContext, typeName, name, ref startOfName))
                        {
                            if (startOfName > indexBeforeDot)
                                indexBeforeDot = startOfName - 1;
                            else
                                indexBeforeDot = line.Length;
                            break;
                        }
                        else if (item.TryConvertPropertyReference(ref line, inStaticContext, typeName, name, ref startOfName))
                        {
                            if (startOfName > indexBeforeDot)
                                indexBeforeDot = startOfName - 1;
                            else
                                indexBeforeDot = line.Length;
                            break;
                        }
                        else if (!directlyFollowedByOpeningParenthesis && item.TryConvertFieldReference(ref line, inStaticContext, typeName, name, ref startOfName))
                        {
                            if (startOfName > indexBeforeDot)
                                indexBeforeDot = startOfName - 1;
                            else
                                indexBeforeDot = line.Length;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Created once, when the class is first used; every caller shares this instance and its
    /// dependentTypes map.
    /// </summary>
    public static CSConvert Converter { get; } = new CSConvert();
}
