/// <summary>
/// Classifies one type, given as a name, generic argument text and array suffix, and then rewrites
/// the places in a line of code where an expression of that type is used. The constructor resolves
/// the name in a fixed order: framework types, keyword aliases, project symbols, imported project
/// types, imported framework types, then type aliases. From the result it sets flags and looks up
/// equality operators, overridable member names, indexers, enumerable support, and element,
/// collection-item and indexer types, some of them by recursive construction. ConvertUsage follows
/// indexing brackets through those nested types and applies the text rewrites the flags call for,
/// keeping start and end on the expression as the line changes. A static guard is shared by all
/// instances while indexer types are being built.
/// </summary>
internal sealed class TypeConversionInfo
{
    /// <summary>
    /// Marker text that ConvertStringConcatenation writes in place of a '+' next to a string
    /// operand.
    /// </summary>
    public const string TempAmpersand = "ConverterTempAmpersand";
    /// <summary>
    /// Marker text that MarkTempAddition writes in place of a '+' when the other operand is a
    /// string expression.
    /// </summary>
    public const string TempAddition = "InstantVBTempAddition";
    /// <summary>
    /// Marker text that MarkTempAddition writes in place of a '+=' when the right-hand side is a
    /// string expression.
    /// </summary>
    public const string TempAdditionEquals = "InstantVBTempAdditionEquals";
    /// <summary>
    /// Built at the end of the constructor from the final, possibly re-aliased, name, arguments and
    /// suffix, so every instance has one, arrays included; ConvertUsage calls ConvertOtherOperand
    /// on it at each indexing step.
    /// </summary>
    private readonly ValueConverter _typeNameConverter;
    private readonly bool _isReferenceType;
    private readonly bool _hasEqualityOperator;
    /// <summary>
    /// True only for names that TypeNameConversion.IsXElement accepts; it makes ConvertUsage turn
    /// ==, != and Is comparisons into Equals calls.
    /// </summary>
    private readonly bool _needsEqualsComparison;
    private readonly bool _isInterface;
    /// <summary>
    /// True only for names that TypeNameConversion.IsXNamespace accepts; it makes ConvertUsage run
    /// MarkTempAddition.
    /// </summary>
    private readonly bool _needsTempAddition;
    /// <summary>
    /// Set for enums, for structs, and for names where TypeNameConversion.HasEqualityOperator
    /// holds; it makes ConvertUsage append .ToString() when the other '+' operand is a string.
    /// </summary>
    private readonly bool _needsToStringInConcatenation;
    private readonly bool _isString;
    private readonly bool _isChar;
    private readonly bool _isNumericType;
    private readonly bool _isULong;
    private readonly bool _isUInt;
    private readonly bool _isNullable;
    /// <summary>
    /// Member names from the overridable-method lookup that matches how the type was resolved. It
    /// stays null for project types and for enums, delegates, nullables and built-in types, and
    /// ConvertUsage tests for null before use.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<string> _flaggedMemberNames;
    /// <summary>
    /// Number of '(' in ArraySuffix: "()" gives 1 and "()()" gives 2. GetIndexedType requires
    /// exactly this many bracket groups in one indexing step.
    /// </summary>
    private readonly int _arrayDepth;
    /// <summary>
    /// Type argument count of TypeArguments after conversion, 0 for non-generic types. It is passed
    /// to each lookup so that generic and non-generic types with the same name are kept apart.
    /// </summary>
    private readonly int _genericArity;
    /// <summary>
    /// Same name and arguments with an empty suffix, so indexing a jagged array such as "()()" goes
    /// straight to the scalar element type in one step.
    /// </summary>
    private readonly TypeConversionInfo _elementType;
    /// <summary>
    /// True only for generic types that ExpressionHelper.IsIndexedCollection accepts and whose item
    /// text passes the checks in ResolveIndexedTypes.
    /// </summary>
    private bool _isIndexedCollection;
    /// <summary>
    /// Built from the contents of TypeArguments; GetIndexedType returns it for any bracketed index
    /// on an indexed collection.
    /// </summary>
    private TypeConversionInfo _collectionItemType;
    /// <summary>
    /// Result type of the first indexer of a non-generic type. It is also null while a
    /// self-referencing indexer type is being built under _resolvingIndexer.
    /// </summary>
    private TypeConversionInfo _indexerType;
    /// <summary>
    /// Once CheckEnumerable sets this it is never reset, so later calls do nothing; in ConvertUsage
    /// it enables the .AsEnumerable() insertion.
    /// </summary>
    private bool _isEnumerable;
    /// <summary>
    /// Static, so one flag covers all instances. It is raised while building the indexer type of a
    /// type whose indexer returns that same type, which makes the nested construction skip its own
    /// indexer resolution and stops the recursion.
    /// </summary>
    private static bool _resolvingIndexer;

    public bool IsDelegate { get; }

    public bool IsEnum { get; }

    /// <summary>
    /// Null when no lookup ran and possibly empty after one; only element 0 is used to type an
    /// indexing expression.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<IndexerEntry> Indexers { get; }

    public TypeReference TypeParameterReference { get; }

    /// <summary>
    /// True when Indexers has entries. ResolveIndexedTypes also forces it true for accepted indexed
    /// collections even though they have no Indexers.
    /// </summary>
    public bool HasIndexer { get; private set; }

    /// <summary>
    /// Array dimension text such as "()"; empty for non-array types, and every element, item and
    /// indexer type is built with an empty suffix.
    /// </summary>
    public string ArraySuffix { get; } = "";

    /// <summary>
    /// Can be replaced during construction by the project type's full name or by a type alias
    /// target.
    /// </summary>
    public string TypeName { get; private set; } = "";

    /// <summary>
    /// Generic argument text after ConvertTypeRefs, or the converted generics of an alias target;
    /// empty for non-generic types.
    /// </summary>
    public string TypeArguments { get; private set; } = "";

    /// <summary>
    /// Steps must run in this order: generics first, because ResolveType and every lookup need
    /// _genericArity, then resolution, which may rename the type, then classification, and finally
    /// the value converter and the element type, which use the final names.
    /// </summary>
    public TypeConversionInfo(string name, string generics, string arrayDimensions, TypeReference context, bool isSystemType)
    {
        TypeName = name;
        TypeParameterReference = context;
        if (generics.Length > 0)
        {
            TypeArguments = generics;
            string adjustedGenerics = TypeArguments;
            // ConvertTypeRefs rewrites the text through ref, and the arity is counted on the
            // rewritten text.
            StatementsCS.ConvertTypeRefs(ref adjustedGenerics);
            TypeArguments = adjustedGenerics;
            _genericArity = GenericArguments.CountTypeArguments(TypeArguments);
        }
        if (arrayDimensions.Length > 0)
        {
            ArraySuffix = arrayDimensions;
            // Counts opening parentheses only, so "(,)" counts 1 while "()()" counts 2.
            _arrayDepth = StringHelper.CountChar(ArraySuffix, '(');
        }
        ProjectType projectType;
        ReferencedType dotNetType;
        string dotNetTypeName;
        string importedTypeName;
        // TypeName may change inside this call, and all later steps use the new value.
        ResolveType(isSystemType, out projectType, out dotNetType, out dotNetTypeName, out importedTypeName);
        InterfaceWithType baseType;
        if (projectType != null)
        {
            baseType = projectType.BaseClass;
        }
        else
        {
            baseType = null;
        }
        // Array types skip classification completely; whatever they need while indexed comes from
        // _elementType.
        if (ArraySuffix.Length == 0)
        {
            // Project types and generic types are never treated as built-in. Otherwise the
            // framework name is mapped if one was found, else the plain name, e.g. a keyword-like
            // alias.
            DataType builtInType;
            if (projectType != null)
            {
                builtInType = DataType.None;
            }
            else if (ArraySuffix.Length > 0 || TypeArguments.Length > 0)
            {
                builtInType = DataType.None;
            }
            else if (dotNetTypeName.Length > 0)
            {
                builtInType = TypeNameHelper.GetDataTypeFromDotNetName(dotNetTypeName);
            }
            else
            {
                builtInType = TypeNameHelper.GetDataType(TypeName);
            }
            if (builtInType != DataType.None)
            {
                // Only the numeric, char and string kinds and the two unsigned kinds set their own
                // flag here; other built-in kinds, such as Object, are handled below.
                _isNumericType = TypeNameHelper.IsNumericType(builtInType);
                switch (builtInType)
                {
                    case DataType.Char:
                        _isChar = true;
                        break;
                    case DataType.String:
                        _isString = true;
                        break;
                    case DataType.UnsignedInt:
                        _isUInt = true;
                        break;
                    case DataType.UnsignedLong:
                        _isULong = true;
                        break;
                }
            }
            // Nullable is recognised by its framework name alone; the arity is not checked.
            if (!_isNumericType && !_isChar && !_isString && dotNetTypeName.Length > 0 && dotNetTypeName == "System.Nullable")
            {
                _isNullable = true;
            }
            // Local only: it feeds _needsToStringInConcatenation and has no field of its own.
            bool isStruct = false;
            // Object is a reference type with no equality-operator lookup, so _hasEqualityOperator
            // stays false and ConvertUsage always converts its equality operators.
            if (builtInType == DataType.Object)
            {
                _isReferenceType = true;
            }
            else if (builtInType == DataType.None)
            {
                // A nullable counts as a value type, which keeps it out of the reference-type
                // equality path in ConvertUsage.
                if (_isNullable)
                {
                    _isReferenceType = false;
                }
                else if (dotNetType != null)
                {
                    // Kinds not listed here leave every flag false, and the type is then treated
                    // like a value type in ConvertUsage.
                    switch (dotNetType.Kind)
                    {
                        case TypeOrNamespaceType.ClassType:
                            _isReferenceType = true;
                            break;
                        case TypeOrNamespaceType.EnumType:
                            IsEnum = true;
                            break;
                        case TypeOrNamespaceType.DotNetStructType:
                            isStruct = true;
                            break;
                        case TypeOrNamespaceType.InterfaceType:
                            _isInterface = true;
                            _isReferenceType = true;
                            break;
                        case TypeOrNamespaceType.DelegateType:
                            IsDelegate = true;
                            _isReferenceType = true;
                            break;
                    }
                    // The equality-operator lookup follows the source that resolved the type: a
                    // framework name uses the Secondary lookup and an imported project name uses
                    // the Primary one. If neither name is set, the flag stays false.
                    if (_isReferenceType)
                    {
                        if (dotNetTypeName.Length > 0)
                        {
                            _hasEqualityOperator = CSConvert.Converter.SecondaryHasEqualityOperator(dotNetTypeName, _genericArity);
                        }
                        else if (importedTypeName.Length > 0)
                        {
                            _hasEqualityOperator = CSConvert.Converter.PrimaryHasEqualityOperator(importedTypeName, _genericArity);
                        }
                    }
                }
                else if (projectType != null)
                {
                    switch (projectType.Kind)
                    {
                        case TypeOrNamespaceType.ClassType:
                            _isReferenceType = true;
                            break;
                        case TypeOrNamespaceType.EnumType:
                            IsEnum = true;
                            break;
                        case TypeOrNamespaceType.DotNetStructType:
                            isStruct = true;
                            break;
                        case TypeOrNamespaceType.InterfaceType:
                            _isInterface = true;
                            _isReferenceType = true;
                            break;
                        case TypeOrNamespaceType.DelegateType:
                            IsDelegate = true;
                            _isReferenceType = true;
                            break;
                    }
                    if (_isReferenceType)
                    {
                        // Project types are looked up by class name in the user symbol tracker
                        // rather than by framework metadata.
                        _hasEqualityOperator = UserSymbolTracker.Instance.HasEqualityOperator(projectType.ClassName);
                    }
                }
                else
                {
                    // The name was not resolved anywhere, so only interface and delegate status
                    // can be found, through declaration analysis; other unresolved names stay
                    // unclassified.
                    if (DeclarationAnalyzer.IsInterface(TypeName, _genericArity))
                    {
                        _isInterface = true;
                    }
                    else if (TypeNameConversion.IsDelegateType(TypeName, _genericArity))
                    {
                        IsDelegate = true;
                    }
                    if (_isInterface || IsDelegate)
                    {
                        _isReferenceType = true;
                        _hasEqualityOperator = UserSymbolTracker.Instance.HasEqualityOperator(TypeName);
                    }
                }
                // Enums only get the ToString-in-concatenation behaviour and skip the indexer,
                // enumerable and member lookups below.
                if (IsEnum)
                {
                    _needsToStringInConcatenation = true;
                }
                else if (!IsDelegate && !_isNullable && builtInType == DataType.None)
                {
                    _needsTempAddition = TypeNameConversion.IsXNamespace(TypeName);
                    _needsEqualsComparison = TypeNameConversion.IsXElement(TypeName);
                    _needsToStringInConcatenation = isStruct || TypeNameConversion.HasEqualityOperator(TypeName);
                    // Follows the same source order as ResolveType. Project types get no flagged
                    // names, so the AddressOf rewrite never applies to them.
                    if (dotNetTypeName.Length > 0)
                    {
                        _flaggedMemberNames = CSConvert.Converter.GetSecondaryOverridableMethods(dotNetTypeName, _genericArity);
                    }
                    else if (importedTypeName.Length > 0)
                    {
                        _flaggedMemberNames = CSConvert.Converter.GetPrimaryOverridableMethods(importedTypeName, _genericArity);
                    }
                    else if (projectType == null)
                    {
                        _flaggedMemberNames = CSConvert.Converter.FindOverridableMethods(TypeName, _genericArity);
                    }
                    // Unresolved names get no indexers here, so HasIndexer stays false unless
                    // ResolveIndexedTypes later forces it.
                    if (dotNetTypeName.Length > 0)
                    {
                        Indexers = CSConvert.Converter.GetFrameworkIndexers(dotNetTypeName, _genericArity);
                    }
                    else if (importedTypeName.Length > 0)
                    {
                        Indexers = CSConvert.Converter.GetProjectIndexers(importedTypeName, _genericArity);
                    }
                    else if (projectType != null)
                    {
                        Indexers = UserSymbolTracker.Instance.GetIndexers(projectType.FullName, _genericArity);
                    }
                    HasIndexer = Indexers != null && Indexers.Count > 0;
                    // The declared type is checked with the names from resolution. Base classes
                    // and interfaces are added below only when no framework name was found.
                    CheckEnumerable(TypeName, _genericArity, true, projectType != null ? projectType.FullName : "", dotNetTypeName, importedTypeName);
                    if (dotNetTypeName.Length == 0)
                    {
                        CheckBaseTypes(baseType, TypeName, _genericArity, projectType != null);
                    }
                    // Must run after HasIndexer and Indexers are set, because the non-generic
                    // branch depends on both.
                    ResolveIndexedTypes(isSystemType);
                }
            }
        }
        _typeNameConverter = new ValueConverter(TypeName, TypeArguments, ArraySuffix);
        if (ArraySuffix.Length > 0)
        {
            // Recursion depth is one: the element instance has an empty suffix, so it builds no
            // element of its own.
            _elementType = new TypeConversionInfo(TypeName, TypeArguments, "", TypeParameterReference, isSystemType);
        }
    }

    /// <summary>
    /// Sets at most one source. A "System." prefix or the isSystemType flag goes straight to the
    /// framework lookup. A known alias name also maps to a framework name. Project symbols fill
    /// projectType, and importedTypeName is set only when the name resolves as an imported project
    /// type.
    /// </summary>
    private void ResolveType(bool isSystemType, out ProjectType projectType, out ReferencedType dotNetType, out string dotNetTypeName, out string importedTypeName)
    {
        projectType = null;
        dotNetType = null;
        dotNetTypeName = "";
        importedTypeName = "";

        string typeName = TypeName;
        if (isSystemType || StringHelper.StartsWith(typeName, "System."))
        {
            dotNetTypeName = typeName;
            dotNetType = CSConvert.Converter.FindFrameworkType(dotNetTypeName, _genericArity);
        }
        else
        {
            string aliasedName = TypeNameHelper.GetDotNetName(typeName);
            if (aliasedName.Length > 0)
            {
                dotNetTypeName = aliasedName;
                dotNetType = CSConvert.Converter.FindFrameworkType(dotNetTypeName, _genericArity);
            }
            else if (!UserSymbolTracker.Instance.IsKnownType(typeName, _genericArity, out projectType))
            {
                dotNetType = CSConvert.Converter.FindImportedProjectType(typeName, _genericArity);
                if (dotNetType != null)
                {
                    importedTypeName = dotNetType.FullName;
                }
                else
                {
                    dotNetType = CSConvert.Converter.FindImportedFrameworkType(typeName, _genericArity);
                    if (dotNetType != null)
                    {
                        dotNetTypeName = dotNetType.FullName;
                    }
                }
            }
        }
        // Renaming is skipped for system types, so a name passed with isSystemType is kept exactly
        // as given.
        if (!isSystemType)
        {
            if (projectType != null)
            {
                TypeName = projectType.FullName;
            }
            else if (dotNetTypeName.Length == 0 && importedTypeName.Length == 0)
            {
                // Aliases are applied only when nothing else resolved the name, so a real type
                // shadows an alias with the same name.
                ApplyTypeAlias();
            }
        }
    }

    /// <summary>
    /// Returns whether TypeName was replaced. The replacement happens after resolution, so the
    /// alias target's name is not resolved again; it is only converted by ConvertTypeName.
    /// </summary>
    private bool ApplyTypeAlias()
    {
        string aliasTarget = TypeScope.Instance.GetAliasTarget(TypeName);
        if (aliasTarget.Length > 0)
        {
            string targetName;
            string targetGenerics;
            string targetArray;
            ExpressionHelper.SplitTypeName(aliasTarget, out targetName, out targetGenerics, out targetArray);
            // Refuses an alias whose generic argument list is exactly the alias's own name, so
            // TypeName is not replaced by a target built around itself.
            if (targetGenerics.Length > 0 && TypeName == GenericArguments.GetListContents(targetGenerics))
            {
                return false;
            }
            else
            {
                TypeName = TypeNameConversion.ConvertTypeName(targetName);
                if (targetGenerics.Length > 0)
                {
                    // TypeArguments is replaced only when the target has generics; a non-generic
                    // target keeps any arguments already present.
                    TypeArguments = GenericArguments.ConvertToVB(targetGenerics);
                }
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Adds enumerable support inherited from the base class chain and from implemented interfaces.
    /// Project base classes are followed recursively, each call also gathering that class's
    /// interfaces. Framework bases ("System." names) are checked directly without walking further.
    /// CheckEnumerable stops changing anything once a match is found, but the walk itself
    /// continues.
    /// </summary>
    private void CheckBaseTypes(InterfaceWithType baseType, string typeName, int arity, bool isProjectType)
    {
        if (baseType != null)
        {
            string baseTypeName = TypeNameConversion.ConvertTypeName(baseType.BaseName);
            CheckEnumerable(baseTypeName, baseType.TypeArgumentCount, false);
            if (!StringHelper.StartsWith(baseTypeName, "System."))
            {
                ProjectType baseProjectType;
                // A project base class has its interfaces collected by full name and is then
                // recursed into. For a base the tracker does not know, only its referenced
                // interfaces are checked.
                if (UserSymbolTracker.Instance.IsKnownType(baseType.BaseName, baseType.TypeArgumentCount, out baseProjectType))
                {
                    System.Collections.Generic.HashSet<InterfaceWithType> implementedTypes = new System.Collections.Generic.HashSet<InterfaceWithType>();
                    UserSymbolTracker.Instance.CollectInterfacesByFullName(baseProjectType.FullName, baseProjectType.Arity, implementedTypes);
                    foreach (InterfaceWithType implementedType in implementedTypes)
                    {
                        string implementedName = TypeNameConversion.ConvertTypeName(implementedType.BaseName);
                        CheckEnumerable(implementedName, implementedType.TypeArgumentCount, false);
                    }
                    // Cancellation is checked before each recursive step, so a long inheritance
                    // chain stops early and leaves _isEnumerable as it is.
                    if (App.IsCancelled)
                    {
                        return;
                    }
                    // Passing true makes the recursive call also collect the interfaces declared
                    // directly on this base project class.
                    CheckBaseTypes(baseProjectType.BaseClass, baseProjectType.FullName, baseProjectType.Arity, true);
                }
                else
                {
                    System.Collections.Generic.HashSet<ImplementedInterface> baseInterfaces = CSConvert.Converter.GetReferencedInterfaces(baseType.BaseName, baseType.TypeArgumentCount);
                    if (baseInterfaces != null)
                    {
                        foreach (ImplementedInterface baseInterface in baseInterfaces)
                        {
                            string interfaceName = TypeNameConversion.ConvertTypeName(baseInterface.FullName);
                            CheckEnumerable(interfaceName, baseInterface.Arity, false);
                        }
                    }
                }
            }
        }
        // For project types, each directly implemented interface is checked, and non-framework
        // interfaces also have their inherited interfaces checked.
        if (isProjectType)
        {
            System.Collections.Generic.HashSet<InterfaceWithType> implementedTypes = new System.Collections.Generic.HashSet<InterfaceWithType>();
            UserSymbolTracker.Instance.CollectInterfaces(typeName, arity, implementedTypes);
            foreach (InterfaceWithType implementedType in implementedTypes)
            {
                string implementedName = TypeNameConversion.ConvertTypeName(implementedType.BaseName);
                CheckEnumerable(implementedName, implementedType.TypeArgumentCount, false);
                if (!StringHelper.StartsWith(implementedName, "System."))
                {
                    System.Collections.Generic.HashSet<ImplementedInterface> inheritedInterfaces = CSConvert.Converter.GetReferencedInterfaces(implementedName, implementedType.TypeArgumentCount);
                    if (inheritedInterfaces != null)
                    {
                        foreach (ImplementedInterface inheritedInterface in inheritedInterfaces)
                        {
                            string interfaceName = TypeNameConversion.ConvertTypeName(inheritedInterface.FullName);
                            CheckEnumerable(interfaceName, inheritedInterface.Arity, false);
                        }
                    }
                }
            }
        }
        else if (!StringHelper.StartsWith(typeName, "System."))
        {
            System.Collections.Generic.HashSet<ImplementedInterface> typeInterfaces = CSConvert.Converter.GetReferencedInterfaces(typeName, arity);
            if (typeInterfaces != null)
            {
                foreach (ImplementedInterface typeInterface in typeInterfaces)
                {
                    string interfaceName = TypeNameConversion.ConvertTypeName(typeInterface.FullName);
                    CheckEnumerable(interfaceName, typeInterface.Arity, false);
                }
            }
        }
    }

    /// <summary>
    /// Sets _isEnumerable to true at most once and never clears it. The declared type uses the
    /// source found during resolution; base classes and interfaces use the wider name tests in the
    /// final branch. Since &amp;&amp; binds tighter than ||, arity 1 with the generic name or arity
    /// 0 with the non-generic name both match, e.g. ("System.Collections.IEnumerable", 0) is true.
    /// </summary>
    private void CheckEnumerable(string typeName, int arity, bool isDeclaredType = false, string projectTypeName = "", string dotNetTypeName = "", string importedTypeName = "")
    {
        if (!_isEnumerable)
        {
            if (isDeclaredType)
            {
                // Source checks are tried in the order project, framework, imported; for an
                // unresolved name, only a short "IEnumerable" with arity below 2 matches.
                if (projectTypeName.Length > 0)
                {
                    _isEnumerable = UserSymbolTracker.Instance.ImplementsInterface(projectTypeName, arity, "IEnumerable");
                }
                else if (dotNetTypeName.Length > 0)
                {
                    _isEnumerable = (arity == 1 && dotNetTypeName == "System.Collections.Generic.IEnumerable" || (arity == 0 && dotNetTypeName == "System.Collections.IEnumerable") || CSConvert.Converter.SecondaryDeclaresPublicType(dotNetTypeName));
                }
                else if (importedTypeName.Length > 0)
                {
                    _isEnumerable = CSConvert.Converter.PrimaryDeclaresPublicType(importedTypeName);
                }
                else if (arity < 2 && typeName == "IEnumerable")
                {
                    _isEnumerable = true;
                }
            }
            else if (arity == 1 && typeName == "System.Collections.Generic.IEnumerable" || (arity == 0 && typeName == "System.Collections.IEnumerable") || (CSConvert.Converter.IsPublicType(typeName, arity) || UserSymbolTracker.Instance.ImplementsInterface(typeName, arity, "IEnumerable") || (arity < 2 && typeName == "IEnumerable")))
            {
                _isEnumerable = true;
            }
        }
    }

    /// <summary>
    /// Strings, arrays, and any type with HasIndexer set (including indexed collections) count as
    /// indexable.
    /// </summary>
    public bool IsIndexable
    {
        get
        {
            return _isString || ArraySuffix.Length > 0 || HasIndexer;
        }
    }

    /// <summary>
    /// True only when the indexed collection's item type is an enum; false for arrays and indexer
    /// types.
    /// </summary>
    public bool HasEnumItems
    {
        get
        {
            return _collectionItemType != null && _collectionItemType.IsEnum;
        }
    }

    /// <summary>
    /// With nested set, returns the indexer type of the indexer type when there is one, e.g. a type
    /// whose indexer returns another indexed type; otherwise it falls back to the first level.
    /// Array dimensions are always returned empty. The out values are empty and the result is false
    /// when there is no indexer type.
    /// </summary>
    public bool TryGetIndexerType(bool nested, out string typeName, out string generics, out string arrayDimensions)
    {
        if (_indexerType != null)
        {
            if (nested && _indexerType._indexerType != null)
            {
                typeName = _indexerType._indexerType.TypeName;
                generics = _indexerType._indexerType.TypeArguments;
                arrayDimensions = "";
            }
            else
            {
                typeName = _indexerType.TypeName;
                generics = _indexerType.TypeArguments;
                arrayDimensions = "";
            }
            return true;
        }
        typeName = "";
        generics = "";
        arrayDimensions = "";
        return false;
    }

    /// <summary>
    /// Generic types may become indexed collections typed by their argument list, while non-generic
    /// types with indexers take the type of the first indexer. Each new TypeConversionInfo built
    /// here can recurse again, so nested collections resolve level by level.
    /// </summary>
    private void ResolveIndexedTypes(bool isSystemType)
    {
        if (TypeArguments.Length > 0)
        {
            _isIndexedCollection = ExpressionHelper.IsIndexedCollection(TypeName);
            if (_isIndexedCollection)
            {
                // Enumerator, KeyCollection and ValueCollection argument text turns the collection
                // flag off.
                if (StringHelper.EndsWith(TypeArguments, ".Enumerator") || StringHelper.EndsWith(TypeArguments, ".KeyCollection") || StringHelper.EndsWith(TypeArguments, ".ValueCollection"))
                {
                    _isIndexedCollection = false;
                    return;
                }
                string itemTypeText = GenericArguments.GetListContents(TypeArguments);
                // Empty item text, or item text starting with '(', also clears the flag, so
                // _collectionItemType stays null.
                if (itemTypeText.Length == 0)
                {
                    _isIndexedCollection = false;
                    return;
                }
                if (StringHelper.StartsWith(itemTypeText, '('))
                {
                    _isIndexedCollection = false;
                    return;
                }
                // Forced true so that IsIndexable holds even though no indexer entries were found.
                HasIndexer = true;
                string itemName;
                string itemGenerics;
                string itemArray;
                ExpressionHelper.SplitTypeName(itemTypeText, out itemName, out itemGenerics, out itemArray);
                _collectionItemType = new TypeConversionInfo(itemName, itemGenerics, itemArray, new TypeReference(), isSystemType);
            }
        }
        else if (HasIndexer && !_resolvingIndexer && Indexers != null)
        {
            string indexerTypeName;
            string indexerGenerics;
            string indexerArray;
            // Only the first indexer's return type is used, even when the type has several
            // indexers.
            ExpressionHelper.SplitTypeName(Indexers[0].TypeName, out indexerTypeName, out indexerGenerics, out indexerArray);
            string shortName = ExpressionHelper.RemoveAliasQualifier(indexerTypeName);
            // Example: TypeName "A.Node" with an indexer returning "Node" raises the guard, so
            // building Node again skips its indexer. An unrelated return type leaves the guard
            // down, and the nested type can resolve its own indexer.
            _resolvingIndexer = TypeName == shortName || StringHelper.EndsWith(TypeName, '.' + shortName);
            try
            {
                // The indexer's generic and array text is rewritten through ref before the type is
                // built from it.
                CSharpMethodsVB.ConvertPIAndPIMinus1(ref indexerGenerics, ref indexerArray);
                string resolvedName = TypeNameConversion.ConvertTypeName(indexerTypeName);
                _indexerType = new TypeConversionInfo(resolvedName, indexerGenerics, indexerArray, new TypeReference(), isSystemType);
            }
            finally
            {
                // Reset in finally so that an exception during nested construction cannot leave
                // all instances skipping indexer resolution.
                _resolvingIndexer = false;
            }
        }
    }

    /// <summary>
    /// Consumes one indexing bracket that starts at index, appends it to expression, moves index
    /// past it and returns the type of the indexed result, or null if there is none. exprType tells
    /// which rule matched; it stays None when null is returned.
    /// </summary>
    private TypeConversionInfo GetIndexedType(ref string line, ref string expression, ref int index, out IndexingKind exprType)
    {
        exprType = IndexingKind.None;
        if (ArraySuffix.Length > 0)
        {
            if (index < line.Length && StringHelper.NextChar(line, index) == '[')
            {
                int openBracketIndex = line.IndexOf('[', index);
                char firstChar = StringHelper.NextChar(line, openBracketIndex + 1);
                // Empty or rank-only brackets such as "[]" or "[,]" and a nested '[' are not
                // treated as an element access.
                if (firstChar != ']' && firstChar != ',' && firstChar != '[')
                {
                    int closeBracketIndex;
                    int depthFound;
                    // All dimension groups must be taken in one step. For _arrayDepth 2, "a[1][2]"
                    // gives depthFound 2 and returns the element type, while "a[1]" advances index
                    // but returns null.
                    closeBracketIndex = BracketHelper.FindClosingBracketGroups(line, openBracketIndex, _arrayDepth, out depthFound);
                    if (closeBracketIndex > -1)
                    {
                        index = closeBracketIndex + 1;
                        if (depthFound == _arrayDepth)
                        {
                            // For arrays the appended text starts at the bracket; the collection
                            // and indexer branches below append from index, which keeps any
                            // whitespace before the bracket.
                            expression = expression + line.Substring(openBracketIndex, 1 + closeBracketIndex - openBracketIndex);
                            if (_elementType != null)
                            {
                                exprType = IndexingKind.ArrayObjectType;
                                return _elementType;
                            }
                            return null;
                        }
                    }
                }
            }
        }
        else if (_isIndexedCollection)
        {
            // A collection whose item text failed to parse has no item type, and indexing it ends
            // the walk.
            if (_collectionItemType == null)
            {
                return null;
            }
            if (index < line.Length && StringHelper.NextChar(line, index) == '[')
            {
                int openBracketIndex = line.IndexOf('[', index);
                int closeBracketIndex = BracketHelper.FindClosingBracket(line, openBracketIndex);
                if (closeBracketIndex > -1)
                {
                    expression = expression + line.Substring(index, 1 + closeBracketIndex - index);
                    index = closeBracketIndex + 1;
                    exprType = IndexingKind.IndexedCollectionType;
                    return _collectionItemType;
                }
            }
        }
        else if (_indexerType != null && index < line.Length && StringHelper.NextChar(line, index) == '[')
        {
            int openBracketIndex = line.IndexOf('[', index);
            // An empty "[]" after an indexer type is not an index and is left alone.
            if (StringHelper.NextChar(line, openBracketIndex + 1) != ']')
            {
                int closeBracketIndex = BracketHelper.FindClosingBracket(line, openBracketIndex);
                if (closeBracketIndex > -1)
                {
                    expression = expression + line.Substring(index, 1 + closeBracketIndex - index);
                    index = closeBracketIndex + 1;
                    exprType = IndexingKind.NonGenericTypeWithIndexer;
                    return _indexerType;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// start and end mark the expression inside line; both are ref and are moved as rewrites change
    /// the line. The first pass handles the expression's own type. Each later pass takes one index
    /// bracket through GetIndexedType and handles the resulting type, so "list[0][1]" is processed
    /// at each level. The walk stops when no further indexed type results.
    /// </summary>
    public static void ConvertUsage(TypeConversionInfo type, ref string line, ref int start, ref int end, string context)
    {
        // Surrounding parentheses are included while converting and removed again in finally, so
        // the caller's span is kept in both normal and early returns.
        bool isWrapped = ExpressionHelper.IsWrappedInParentheses(line, start, end);
        if (isWrapped)
        {
            end = end + 1;
            start = start - 1;
        }
        try
        {
            string expression = line.Substring(start, end - start);
            bool isFirst = true;
            // Repeats only while the current type can be indexed further; a plain scalar type runs
            // a single pass.
            while (isFirst || type._isIndexedCollection || type._indexerType != null || type.ArraySuffix.Length > 0)
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    IndexingKind exprType;
                    type = type.GetIndexedType(ref line, ref expression, ref end, out exprType);
                    if (type == null)
                    {
                        return;
                    }
                }

                // Char arithmetic applies to scalar chars only; char arrays are not rewritten this
                // way.
                if (type._isChar && type.ArraySuffix.Length == 0)
                {
                    StatementsCS.ConvertCharArithmetic(ref line, expression, ref start, ref end);
                }
                type._typeNameConverter.ConvertOtherOperand(ref line, ref start, ref end);
                // An array that is not indexed right away gets equality handling only and ends the
                // walk. If '[' follows, the loop indexes into its element type. At the end of the
                // line nothing happens here, and the next GetIndexedType returns null.
                if (type.ArraySuffix.Length > 0)
                {
                    if (end < line.Length && StringHelper.NextChar(line, end) != '[')
                    {
                        StatementsCS.ConvertEqualityOperators(ref line, expression, context, ref start, ref end);
                        return;
                    }
                }
                else
                {
                    // Runs before the type-specific branches below, which see the
                    // DirectCast-shifted start and end.
                    if (type._isInterface)
                    {
                        ConvertInterfaceObjectCalls(ref line, expression, ref start, ref end);
                    }
                    // string type
                    if (type._isString)
                    {
                        ConvertStringUsage(ref line, expression, ref start, ref end);
                    }
                    else if (type.IsDelegate)
                    {
                        ConvertDelegateAssignment(ref line, expression, type.TypeName, type.TypeArguments, ref start, ref end);
                    }
                    else if (type._isNumericType)
                    {
                        // uint or ulong type
                        if (type._isUInt)
                        {
                            WrapIntLiteralForUInt(ref line, expression, ref start, ref end);
                        }
                        else if (type._isULong)
                        {
                            WrapLiteralForULong(ref line, expression, ref start, ref end);
                        }
                    }
                    else if (type._isNullable)
                    {
                        ConvertNullableComparison(ref line, expression, ref start, ref end);
                    }
                    else if (type._isEnumerable)
                    {
                        // Example: "items.Count(x => x > 0)" becomes "items.AsEnumerable().Count(x
                        // => x > 0)". A Count() call with empty arguments is left unchanged.
                        if (end < line.Length && StringHelper.StartsWithAt(line, end, ".Count(", false, true))
                        {
                            int openParenIndex = line.IndexOf('(', end);
                            int closeParenIndex = BracketHelper.FindClosingBracket(line, openParenIndex);
                            if (closeParenIndex > -1 && BracketHelper.GetTrimmedContents(line, openParenIndex, closeParenIndex).Length > 0)
                            {
                                line = line.Insert(end, ".AsEnumerable()");
                            }
                        }
                    }
                    if (type._needsTempAddition)
                    {
                        MarkTempAddition(ref line, ref start, ref end);
                    }
                    if (type._needsToStringInConcatenation)
                    {
                        AppendToStringForConcatenation(ref line, ref start, ref end);
                    }
                    if (type._needsEqualsComparison)
                    {
                        ConvertEqualityToEquals(ref line, expression, context, ref start, ref end);
                    }
                    // Reference types with their own equality operator keep their operators. Other
                    // reference types go through ConvertEqualityOperators, and plain value types
                    // are checked for comparisons with Nothing.
                    if (type._isReferenceType)
                    {
                        if (!type._hasEqualityOperator)
                        {
                            StatementsCS.ConvertEqualityOperators(ref line, expression, context, ref start, ref end);
                        }
                    }
                    else if (!type._isNullable && !type._isString)
                    {
                        // The comparison, expression included, was replaced by a literal, so there
                        // is nothing left to convert and the walk stops.
                        if (ConvertValueTypeNothingComparison(ref line, ref start, ref end))
                        {
                            return;
                        }
                    }
                    // The AddressOf check needs a flagged member after a period, an expression not
                    // starting with '(', and non-blank text before it, so a statement that starts
                    // with the expression is skipped.
                    if (end < line.Length && line[end] == '.' && type._flaggedMemberNames != null && type._flaggedMemberNames.Count > 0 && !StringHelper.StartsWith(expression, '(') && start > 0 && line.Substring(0, start).Trim().Length > 0)
                    {
                        string nameAfterPeriod = IdentifierHelper.GetIdentifierAt(line, end + 1);
                        if (nameAfterPeriod.Length > 0)
                        {
                            int exprEndIndex = end + 1 + nameAfterPeriod.Length;
                            bool appendMe = false;
                            // A member name followed by '(' is a call and is left alone; a name at
                            // the end of the line or followed by anything else gets AddressOf.
                            // Example: "h = obj.Run" becomes "h = AddressOf obj.Run".
                            if (exprEndIndex == line.Length)
                            {
                                appendMe = true;
                            }
                            else if (StringHelper.NextChar(line, exprEndIndex) != '(')
                            {
                                appendMe = true;
                            }
                            if (appendMe && type._flaggedMemberNames.Contains(nameAfterPeriod) && !StringHelper.EndsWithAt(line, start - 1, VBKeywords.AddressOf, true, true))
                            {
                                line = line.Insert(start, VBKeywords.AddressOf + " ");
                                int insertedLength = VBKeywords.AddressOf.Length + 1;
                                start = start + insertedLength;
                                end = end + insertedLength;
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            if (isWrapped)
            {
                start = start + 1;
                end = end - 1;
            }
        }
    }

    /// <summary>
    /// Wraps an int literal on the other side of an arithmetic operator in CUInt, e.g. "5 + u"
    /// becomes "CUInt(5) + u" and "u * 3" becomes "u * CUInt(3)". At most one side is wrapped, with
    /// the preceding side tried first. Nothing changes when a member access follows the expression.
    /// </summary>
    private static void WrapIntLiteralForUInt(ref string line, string expression, ref int start, ref int end)
    {
        if (end < line.Length && line[end] == '.')
        {
            return;
        }
        if (start > 0)
        {
            char previousOperator = StringHelper.PreviousChar(line, start - 1);
            switch (previousOperator)
            {
                case '+':
                case '-':
                case '*':
                case '/':
                case '%':
                    // Only the last occurrence of the operator before start is used, which is the
                    // one next to the expression.
                    int operatorIndex = line.LastIndexOf(previousOperator, start - 1);
                    string literal = ExpressionHelper.GetPrecedingExpression(line, operatorIndex, ExpressionOptions.None).Trim();
                    DataType literalTypeSuffix;
                    if (NumericHelper.TryGetIntegerKind(literal, out literalTypeSuffix) && literalTypeSuffix == DataType.Int)
                    {
                        int literalIndex = StringHelper.LastIndexOf(line, literal, operatorIndex - 1);
                        int literalEnd = literalIndex + literal.Length;
                        // The closing parenthesis is inserted first so that literalIndex stays
                        // valid for the second insert.
                        line = line.Insert(literalEnd, ")");
                        line = line.Insert(literalIndex, "CUInt(");
                        // The expression moved right by the inserted text, so it is found again by
                        // searching after the inserted prefix.
                        start = StringHelper.IndexOf(line, expression, literalIndex + "CUInt(".Length);
                        end = start + expression.Length;
                        return;
                    }
                    break;
            }
        }
        if (end < line.Length)
        {
            char nextOperator = StringHelper.NextChar(line, end);
            switch (nextOperator)
            {
                case '+':
                case '-':
                case '*':
                case '/':
                case '%':
                    int nextOperatorIndex = line.IndexOf(nextOperator, end);
                    // A compound assignment such as "u += 3" is skipped; the target of the
                    // assignment is not wrapped.
                    if (StringHelper.NextChar(line, nextOperatorIndex + 1) != '=')
                    {
                        string nextLiteral = ExpressionHelper.GetFollowingExpression(line, nextOperatorIndex, ExpressionOptions.None).Trim();
                        DataType nextLiteralTypeSuffix;
                        if (NumericHelper.TryGetIntegerKind(nextLiteral, out nextLiteralTypeSuffix) && nextLiteralTypeSuffix == DataType.Int)
                        {
                            int nextLiteralIndex = StringHelper.IndexOf(line, nextLiteral, nextOperatorIndex + 1);
                            int nextLiteralEnd = nextLiteralIndex + nextLiteral.Length;
                            line = line.Insert(nextLiteralEnd, ")");
                            // Both inserts come after the expression, so start and end need no
                            // change.
                            line = line.Insert(nextLiteralIndex, "CUInt(");
                            return;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Same scheme as WrapIntLiteralForUInt but with CULng. It also wraps Long literals and
    /// literals whose kind is UnsignedInt without a U suffix, so "7 * x" becomes "CULng(7) * x".
    /// </summary>
    private static void WrapLiteralForULong(ref string line, string expression, ref int start, ref int end)
    {
        if (end < line.Length && line[end] == '.')
        {
            return;
        }
        if (start > 0)
        {
            char previousOperator = StringHelper.PreviousChar(line, start - 1);
            switch (previousOperator)
            {
                case '+':
                case '-':
                case '*':
                case '/':
                case '%':
                    int operatorIndex = line.LastIndexOf(previousOperator, start - 1);
                    string literal = ExpressionHelper.GetPrecedingExpression(line, operatorIndex, ExpressionOptions.None).Trim();
                    DataType literalTypeSuffix;
                    bool hasU;
                    if (NumericHelper.TryGetIntegerKind(literal, out literalTypeSuffix, out hasU))
                    {
                        if (literalTypeSuffix == DataType.Int || literalTypeSuffix == DataType.Long || (literalTypeSuffix == DataType.UnsignedInt && !hasU))
                        {
                            int literalIndex = StringHelper.LastIndexOf(line, literal, operatorIndex - 1);
                            int literalEnd = literalIndex + literal.Length;
                            line = line.Insert(literalEnd, ")");
                            // The closing parenthesis goes in first so that literalIndex still
                            // points at the literal when CULng( is inserted.
                            line = line.Insert(literalIndex, "CULng(");
                            start = StringHelper.IndexOf(line, expression, literalIndex + "CULng(".Length);
                            end = start + expression.Length;
                            return;
                        }
                    }
                    break;
            }
        }
        if (end < line.Length)
        {
            char nextOperator = StringHelper.NextChar(line, end);
            switch (nextOperator)
            {
                case '+':
                case '-':
                case '*':
                case '/':
                case '%':
                    int nextOperatorIndex = line.IndexOf(nextOperator, end);
                    if (StringHelper.NextChar(line, nextOperatorIndex + 1) != '=')
                    {
                        string nextLiteral = ExpressionHelper.GetFollowingExpression(line, nextOperatorIndex, ExpressionOptions.None).Trim();
                        DataType nextLiteralTypeSuffix;
                        bool nextHasU;
                        if (NumericHelper.TryGetIntegerKind(nextLiteral, out nextLiteralTypeSuffix, out nextHasU))
                        {
                            if (nextLiteralTypeSuffix == DataType.Int || nextLiteralTypeSuffix == DataType.Long || (nextLiteralTypeSuffix == DataType.UnsignedInt && !nextHasU))
                            {
                                int nextLiteralIndex = StringHelper.IndexOf(line, nextLiteral, nextOperatorIndex + 1);
                                int nextLiteralEnd = nextLiteralIndex + nextLiteral.Length;
                                line = line.Insert(nextLiteralEnd, ")");
                                line = line.Insert(nextLiteralIndex, "CULng(");
                                return;
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Adjusts the spacing of the expression throughout the line, turns a single index into a Chars
    /// access, e.g. "s[i]" into "s.Chars[i]", and then converts concatenation with '+'. An index
    /// starting with a quote or containing commas keeps its bracket.
    /// </summary>
    private static void ConvertStringUsage(ref string line, string expression, ref int start, ref int end)
    {
        line = StringHelper.Replace(line, expression + " [", expression + '[', true, true);
        line = StringHelper.Replace(line, expression + "+", expression + " +", true, true);
        if (end < line.Length && StringHelper.StartsWithAt(line, end, '[', true))
        {
            int bracketIndex = end;
            if (line[bracketIndex + 1] != '\"')
            {
                int closeBracketIndex = BracketHelper.FindClosingBracket(line, bracketIndex);
                if (closeBracketIndex > -1)
                {
                    int indexedEnd = closeBracketIndex + 1;
                    int originalStart = start;
                    // Char arithmetic runs over the whole indexed expression. If it shifts start,
                    // end is shifted by the same amount so it stays on the '[' for the replacement
                    // below.
                    StatementsCS.ConvertCharArithmetic(ref line, line.Substring(start, 1 + closeBracketIndex - start), ref start, ref indexedEnd);
                    if (originalStart != start)
                    {
                        end = end + (start - originalStart);
                    }
                    bracketIndex = end;
                    string indexContents = BracketHelper.GetTrimmedContents(line, bracketIndex);
                    if (indexContents.Length > 0 && StringHelper.Split(indexContents, ',', false).Length == 1)
                    {
                        // Replaces only the '[' itself; the index contents and the closing bracket
                        // stay as they are.
                        line = StringHelper.ReplaceCharAt(line, bracketIndex, ".Chars[");
                    }
                }
            }
        }
        ConvertStringConcatenation(ref line, expression, ref start, ref end);
    }

    /// <summary>
    /// Replaces the '+' next to a string expression with the TempAmpersand marker. Example: "a = s
    /// + t" becomes "a = s ConverterTempAmpersand t".
    /// </summary>
    private static void ConvertStringConcatenation(ref string line, string expression, ref int start, ref int end)
    {
        if (end < line.Length && StringHelper.StartsWithAt(line, end, " +", false, true))
        {
            // A following '+' is left as it is when the only text before the expression is the
            // Return keyword.
            if (line.Substring(0, start).Trim() != VBKeywords.Return)
            {
                int plusIndex = line.IndexOf('+', end);
                line = StringHelper.ReplaceRange(line, plusIndex, 1, TempAmpersand);
            }
        }
        if (StringHelper.PreviousChar(line, start - 1) == '+')
        {
            // A preceding '+' is replaced only when no member access follows, because then the
            // expression is not the whole operand.
            if (end == line.Length || !StringHelper.StartsWithAt(line, end, '.', true))
            {
                int plusIndex = line.LastIndexOf('+', start);
                line = StringHelper.ReplaceCharAt(line, plusIndex, " ConverterTempAmpersand ");
                line = StringHelper.NormalizeLine(line);
                line = StringHelper.NormalizeLine(line);
                // Padding and normalising change the spacing, so the expression is found again as
                // a whole word from the replaced position.
                start = StringHelper.IndexOfWord(line, expression, plusIndex, true);
                end = start + expression.Length;
            }
        }
    }

    /// <summary>
    /// Turns ==/!= with a nullable on either side into Equals calls on the nullable. Examples: "n
    /// != x" becomes "Not n.Equals(x)" and "x == n" becomes "n.Equals(x)". Operators after the
    /// expression are tried before operators before it. The use of the operator is noted with
    /// TypeNameHelper before anything changes.
    /// </summary>
    private static void ConvertNullableComparison(ref string line, string expression, ref int start, ref int end)
    {
        TypeNameHelper.NoteNullableOperator(line, start, end);
        if (end < line.Length && StringHelper.StartsWithAt(line, end, "!=", true, true))
        {
            int operatorIndex = StringHelper.IndexOf(line, "!=", end);
            // The right operand is read from the second character of the operator, and everything
            // from start to the end of that operand is replaced.
            string rightSide = ExpressionHelper.GetFollowingExpression(line, operatorIndex + 1, ExpressionOptions.None);
            int rightSideIndex = StringHelper.IndexOf(line, rightSide, operatorIndex + 1);
            line = StringHelper.ReplaceRange(line, start, rightSideIndex + rightSide.Length - start, "Not " + expression + ".Equals(" + rightSide.Trim() + ")");
            // start moves past the inserted "Not " so it points at the expression again.
            start = start + "Not ".Length;
            end = start + expression.Length;
        }
        else if (end < line.Length && StringHelper.StartsWithAt(line, end, "==", true, true))
        {
            int operatorIndex = StringHelper.IndexOf(line, "==", end);
            string rightSide = ExpressionHelper.GetFollowingExpression(line, operatorIndex + 1, ExpressionOptions.None);
            int rightSideIndex = StringHelper.IndexOf(line, rightSide, operatorIndex + 1);
            line = StringHelper.ReplaceRange(line, start, rightSideIndex + rightSide.Length - start, expression + ".Equals(" + rightSide.Trim() + ")");
        }
        else if (StringHelper.EndsWithAt(line, start - 1, "!=", true, true))
        {
            int operatorIndex = StringHelper.LastIndexOf(line, "!=", start);
            string leftSide = ExpressionHelper.GetPrecedingExpression(line, operatorIndex, ExpressionOptions.None);
            // When no left operand can be found, nothing is replaced.
            if (leftSide.Length > 0)
            {
                int leftSideIndex = StringHelper.LastIndexOf(line, leftSide, operatorIndex);
                line = StringHelper.ReplaceRange(line, leftSideIndex, end - leftSideIndex, "Not " + expression + ".Equals(" + leftSide.Trim() + ")");
                start = StringHelper.IndexOfWord(line, expression, leftSideIndex, true);
                end = start + expression.Length;
            }
        }
        else if (StringHelper.EndsWithAt(line, start - 1, "==", true, true))
        {
            int operatorIndex = StringHelper.LastIndexOf(line, "==", start);
            string leftSide = ExpressionHelper.GetPrecedingExpression(line, operatorIndex, ExpressionOptions.None);
            if (leftSide.Length > 0)
            {
                int leftSideIndex = StringHelper.LastIndexOf(line, leftSide, operatorIndex);
                line = StringHelper.ReplaceRange(line, leftSideIndex, end - leftSideIndex, expression + ".Equals(" + leftSide.Trim() + ")");
            }
        }
    }

    /// <summary>
    /// Handles delegate compound assignment in two ways. When the expression is the target, "d +=
    /// h" becomes "d = DirectCast(System.Delegate.Combine(d, DirectCast(h, T)), T)", with Remove
    /// used for -=. When the expression is on the right, "obj.E += h" becomes "AddHandler obj.E,
    /// h", or RemoveHandler for -=. Lines with neither operator in code return at once.
    /// </summary>
    private static void ConvertDelegateAssignment(ref string line, string expression, string typeName, string generics, ref int start, ref int end)
    {
        if (StringHelper.IndexOfCode(line, "+=", 0, true) == -1 && StringHelper.IndexOfCode(line, "-=", 0, true) == -1)
        {
            return;
        }
        bool isAdditionAssignment = StringHelper.StartsWithAt(line, end, "+=", true, true);
        bool isSubtractionAssignment = !isAdditionAssignment && StringHelper.StartsWithAt(line, end, "-=", true, true);
        if (isAdditionAssignment || isSubtractionAssignment)
        {
            int statementEnd = line.IndexOf('=', end);
            // The right side is all text after the '=' to the end of the line, and the whole line
            // is rebuilt keeping only its indentation.
            string rightSide = line.Substring(statementEnd + 1).TrimStart();
            string delegateMethod;
            if (isAdditionAssignment)
            {
                delegateMethod = "Combine";
            }
            else
            {
                delegateMethod = "Remove";
            }
            line = StringHelper.GetIndent(line) + expression + " = DirectCast(System.Delegate." + delegateMethod + "(" + expression + ", DirectCast(" + rightSide + ", " + typeName + generics + ")), " + typeName + generics + ')';
            return;
        }
        bool isAddition = false;
        bool isSubtraction = false;
        int assignmentIndex = -1;
        // The "+= CType(" form also counts, so a cast value still becomes a handler statement.
        if (StringHelper.EndsWithAt(line, start - 1, "+=", true, true) || StringHelper.EndsWithAt(line, start - 1, "+= CType(", true, true))
        {
            isAddition = true;
            assignmentIndex = StringHelper.LastIndexOf(line, "+=", start);
        }
        else if (StringHelper.EndsWithAt(line, start - 1, "-=", true, true) || StringHelper.EndsWithAt(line, start - 1, "-= CType(", true, true))
        {
            isSubtraction = true;
            assignmentIndex = StringHelper.LastIndexOf(line, "-=", start);
        }
        if (!isAddition && !isSubtraction)
        {
            return;
        }
        string objectExpr = ExpressionHelper.GetPrecedingExpression(line, assignmentIndex, ExpressionOptions.None).Trim();
        if (objectExpr.Length == 0)
        {
            return;
        }
        int statementStart = StringHelper.LastIndexOf(line, objectExpr, assignmentIndex);
        // The handler value is everything after the operator, including a cast opened before the
        // expression.
        string value = line.Substring(assignmentIndex + 2).Trim();
        if (isAddition)
        {
            line = line.Substring(0, statementStart) + VBKeywords.AddHandler + ' ' + objectExpr + ", " + value;
        }
        else if (isSubtraction)
        {
            line = line.Substring(0, statementStart) + VBKeywords.RemoveHandler + ' ' + objectExpr + ", " + value;
        }
        // The line was rebuilt, so the expression is found again as the first whole-word match in
        // the new line.
        start = StringHelper.IndexOfWord(line, expression, 0, true);
        end = start + expression.Length;
    }

    /// <summary>
    /// Parameterless Object members that ConvertInterfaceObjectCalls reaches through a DirectCast
    /// to Object when they are called on an interface value.
    /// </summary>
    private static readonly System.Collections.Generic.IReadOnlyList<string> ObjectMethodNames = new System.Collections.Generic.List<string>() { "GetType", "GetHashCode", "ToString", "MemberwiseClone" };

    /// <summary>
    /// Casts an interface expression to Object when an Object member is called on it, e.g.
    /// "i.GetHashCode()" becomes "DirectCast(i, Object).GetHashCode()". start and end both move
    /// right by the length of "DirectCast(" so they keep marking the expression.
    /// </summary>
    private static void ConvertInterfaceObjectCalls(ref string line, string expression, ref int start, ref int end)
    {
        if (end < line.Length && StringHelper.StartsWithAt(line, end, ".Equals(", false, true))
        {
            // An Equals call on an expression preceded by ')' is left unchanged.
            if (start > 0 && line[start - 1] == ')')
            {
                return;
            }
            int openParenIndex = line.IndexOf('(', end);
            // The Equals rewrite needs non-empty arguments, and splitting the line on ',' must
            // give a single part.
            if (BracketHelper.GetContents(line, openParenIndex).Length > 0 && StringHelper.Split(line, ',', false).Length == 1)
            {
                line = StringHelper.ReplaceRange(line, start, expression.Length, "DirectCast(" + expression + ", Object)");
                start = start + "DirectCast(".Length;
                end = end + "DirectCast(".Length;
                return;
            }
        }
        else
        {
            foreach (string objectMethod in ObjectMethodNames)
            {
                if (end < line.Length && StringHelper.StartsWithAt(line, end, '.' + objectMethod + "()", false, true))
                {
                    line = StringHelper.ReplaceRange(line, start, expression.Length + ".".Length + objectMethod.Length + "()".Length, "DirectCast(" + expression + ", Object)." + objectMethod + "()");
                    start = start + "DirectCast(".Length;
                    end = end + "DirectCast(".Length;
                }
            }
        }
    }

    /// <summary>
    /// Replaces a '+' that joins a string expression with the TempAddition marker, or a '+=' with
    /// TempAdditionEquals. Missing spaces around the operator are inserted first. Lines without any
    /// '+' return at once.
    /// </summary>
    private static void MarkTempAddition(ref string line, ref int start, ref int end)
    {
        if (line.IndexOf('+') == -1)
        {
            return;
        }
        if (StringHelper.NextChar(line, end) == '+')
        {
            // Searching from start finds the first '+' at or after the expression, which is the
            // operator that follows it.
            int plusIndex = line.IndexOf('+', start);
            if (line[plusIndex - 1] != ' ')
            {
                line = line.Insert(plusIndex, " ");
                plusIndex++;
            }
            int startingIndex;
            bool isAssignment;
            if (StringHelper.StartsWithAt(line, end, "+=", true, true))
            {
                startingIndex = line.IndexOf('=', end);
                isAssignment = true;
            }
            else
            {
                if (plusIndex + 1 < line.Length && line[plusIndex + 1] != ' ')
                {
                    line = line.Insert(plusIndex + 1, " ");
                }
                startingIndex = line.IndexOf('+', end);
                isAssignment = false;
            }
            // For "+=" the right side is read from the '=' and for '+' from the operator; the
            // operator is marked only when that operand is a string expression.
            if (TypeNameHelper.IsStringExpression(ExpressionHelper.GetFollowingExpression(line, startingIndex, ExpressionOptions.None).Trim()))
            {
                if (isAssignment)
                {
                    int assignmentIndex = StringHelper.IndexOf(line, "+=", end);
                    line = StringHelper.ReplaceRange(line, assignmentIndex, "+=".Length, TempAdditionEquals);
                }
                else
                {
                    int additionIndex = line.IndexOf('+', end);
                    line = StringHelper.ReplaceRange(line, additionIndex, 1, TempAddition);
                }
            }
        }
        // For a preceding '+', the left operand must be a string expression; start and end move
        // one position for each space inserted.
        if (start > 0 && StringHelper.PreviousChar(line, start - 1) == '+')
        {
            int plusIndex = line.LastIndexOf('+', start);
            if (TypeNameHelper.IsStringExpression(ExpressionHelper.GetPrecedingExpression(line, plusIndex, ExpressionOptions.None).Trim()))
            {
                if (plusIndex > 0 && line[plusIndex - 1] != ' ')
                {
                    line = line.Insert(plusIndex, " ");
                    plusIndex++;
                    start = start + 1;
                    end = end + 1;
                }
                if (plusIndex + 1 < line.Length && line[plusIndex + 1] != ' ')
                {
                    line = line.Insert(plusIndex + 1, " ");
                    start = start + 1;
                    end = end + 1;
                }
                line = StringHelper.ReplaceRange(line, plusIndex, 1, TempAddition);
                // One character is replaced by the 21-character marker, so the expression moves
                // right by 20.
                start = start + TempAddition.Length - 1;
                end = end + TempAddition.Length - 1;
            }
        }
    }

    /// <summary>
    /// Skipped when the line contains neither == nor !=. Otherwise Is, == and != are passed in turn
    /// to ConvertComparisonOperator with Equals; start and end are updated by ref between the
    /// calls.
    /// </summary>
    private static void ConvertEqualityToEquals(ref string line, string expression, string context, ref int start, ref int end)
    {
        if (StringHelper.IndexOf(line, "==") == -1 && StringHelper.IndexOf(line, "!=") == -1)
        {
            return;
        }
        StatementsCS.ConvertComparisonOperator(ref line, expression, "Is", "", "Equals", context, ref start, ref end);
        StatementsCS.ConvertComparisonOperator(ref line, expression, "==", "", "Equals", context, ref start, ref end);
        StatementsCS.ConvertComparisonOperator(ref line, expression, "!=", "", "Equals", context, ref start, ref end);
    }

    /// <summary>
    /// Appends .ToString() to the expression when the other operand of an adjacent '+' is a string
    /// expression, e.g. e + "x" becomes e.ToString() + "x". Spaces are inserted around the
    /// operator. Lines without a '+' return at once.
    /// </summary>
    private static void AppendToStringForConcatenation(ref string line, ref int start, ref int end)
    {
        if (line.IndexOf('+') == -1)
        {
            return;
        }
        if (end < line.Length && StringHelper.NextChar(line, end) == '+')
        {
            int plusIndex = line.IndexOf('+', start);
            if (line[plusIndex - 1] != ' ')
            {
                line = line.Insert(plusIndex, " ");
                plusIndex++;
            }
            int startingIndex;
            // For "+=" the right side is read from the '='; for a plain '+' a space is added after
            // the operator before reading.
            if (StringHelper.StartsWithAt(line, end, "+=", true, true))
            {
                startingIndex = line.IndexOf('=', end);
            }
            else
            {
                if (plusIndex + 1 < line.Length && line[plusIndex + 1] != ' ')
                {
                    line = line.Insert(plusIndex + 1, " ");
                }
                startingIndex = line.IndexOf('+', end);
            }
            if (TypeNameHelper.IsStringExpression(ExpressionHelper.GetFollowingExpression(line, startingIndex, ExpressionOptions.None).Trim()))
            {
                line = line.Insert(end, ".ToString()");
            }
        }
        if (start > 0 && StringHelper.PreviousChar(line, start - 1) == '+')
        {
            // A preceding '+' is handled only when no member access follows, since the expression
            // is then the whole right operand.
            if (end == line.Length || StringHelper.NextChar(line, end) != '.')
            {
                int plusIndex = line.LastIndexOf('+', start);
                if (TypeNameHelper.IsStringExpression(ExpressionHelper.GetPrecedingExpression(line, plusIndex, ExpressionOptions.None).Trim()))
                {
                    if (plusIndex > 0 && line[plusIndex - 1] != ' ')
                    {
                        line = line.Insert(plusIndex, " ");
                        plusIndex++;
                        start = start + 1;
                        end = end + 1;
                    }
                    if (plusIndex + 1 < line.Length && line[plusIndex + 1] != ' ')
                    {
                        line = line.Insert(plusIndex + 1, " ");
                        start = start + 1;
                        end = end + 1;
                    }
                    // At the end of the line the text is appended rather than inserted, because
                    // end equals the line length.
                    if (end == line.Length)
                    {
                        line = line + ".ToString()";
                    }
                    else
                    {
                        line = line.Insert(end, ".ToString()");
                    }
                }
            }
        }
    }

    /// <summary>
    /// A non-nullable value type compared with Nothing is replaced by a constant: "v == Nothing"
    /// becomes "False" and "v != Nothing" becomes "True", and a note flag is recorded. The match
    /// needs exactly one space between the operator and Nothing after leading spaces are trimmed.
    /// Returns true only when a replacement was made.
    /// </summary>
    private static bool ConvertValueTypeNothingComparison(ref string line, ref int start, ref int end)
    {
        if (end < line.Length)
        {
            string rest = line.Substring(end).TrimStart();
            if (StringHelper.StartsWith(rest, "== Nothing"))
            {
                int endIndex = StringHelper.IndexOf(line, "Nothing", end) + "Nothing".Length;
                // Everything from the expression start to the end of Nothing is replaced, so the
                // expression is gone and the caller must not use start or end afterwards.
                line = StringHelper.ReplaceRange(line, start, endIndex - start, "False");
                Notes.Add(ControlFlags.ValueTypeComparedWithNull);
                return true;
            }
            else if (StringHelper.StartsWith(rest, "!= Nothing"))
            {
                int endIndex = StringHelper.IndexOf(line, "Nothing", end) + "Nothing".Length;
                line = StringHelper.ReplaceRange(line, start, endIndex - start, "True");
                Notes.Add(ControlFlags.ValueTypeComparedWithNull);
                return true;
            }
        }
        return false;
    }
}
