/*
 * Describes one variable or parameter: its name, type parts, default value and passing flags.
 * FullType is a ValueConverter rebuilt from TypeName, TypeArguments and TypeSuffix whenever those
 * change. The constructor replaces a non-generic type name with its alias target from TypeScope.
 * ResolvePendingType later swaps in the type parts resolved for a pending reference.
 */
using System.Collections.Generic;

internal sealed class
    VariableInfo
{
    public VariableInfo
    (string name,
        string typeName, // type
        string typeSuffix,
        string typeArguments,
        string defaultValue,
        bool isByRef,
        bool isOut,
        TypeReference reference,
        bool isParams)
    {
        // The alias lookup runs only when there are no type arguments. For example, a type with
        // "<int>" keeps its name as written.
        int typeArgumentCount = typeArguments.Length > 0 ? GenericArguments.CountTypeArguments(typeArguments) : 0;
        string aliasTarget = typeArgumentCount == 0 ? TypeScope.Instance.GetAliasTarget(typeName) : "";
        if (aliasTarget.Length > 0)
            TypeName = aliasTarget;
        else
            TypeName = typeName;
        TypeSuffix = typeSuffix;
        TypeArguments = typeArguments;
        Reference = reference;
        Name = name;
        IsByRef = isByRef;
        IsOut = isOut;
        DefaultValue = defaultValue;
        // An empty default value string means there is no default.
        HasDefaultValue = defaultValue.Length > 0;
        IsParams = isParams;
        UpdateFullType();
    }

    public string Name { get; }
    public string TypeName { get; private set; }
    public string TypeArguments { get; private set; }
    public string TypeSuffix { get; private set; }
    public bool HasDefaultValue { get; }
    public string DefaultValue { get; }
    public bool IsByRef { get; }
    public bool IsOut { get; }
    public TypeReference Reference { get; private set; }
    public bool IsParams { get; }
    public ValueConverter FullType { get; private set; }

    private void UpdateFullType()
    {
        FullType = new ValueConverter(TypeName, TypeArguments, TypeSuffix);
    }

    public VariableInfo Clone
    {
        get
        {
            // MemberwiseClone shares reference fields, so Usages and Reference are cloned again to
            // give the copy its own.
            VariableInfo copy = (VariableInfo)MemberwiseClone();
            if (Usages != null)
                copy.Usages = CollectionCloner.Clone(Usages, null);
            if (Reference != null)
                copy.Reference = Reference.Clone;
            return copy;
        }
    }

    public HashSet<SymbolUsage> Usages { get; private set; } = new HashSet<SymbolUsage>();

    /// <summary>
    /// Replaces the type with the one resolved for the pending reference, if there is one.
    /// </summary>
    public void ResolvePendingType()
    {
        if (Reference.PendingIndex > -1)
        {
            // The pending state is cleared only when a type actually resolves. An empty result
            // leaves it pending so a later call can try again.
            string resolvedType = TypeScope.Instance.GetBaseTypeArgument(Reference.PendingIndex);
            if (resolvedType.Length > 0)
            {
                Reference.ClearPending();
                string resolvedName, resolvedArguments, resolvedSuffix;
                // The resolved text is split into name, arguments and suffix, and FullType is
                // rebuilt from the new parts.
                ExpressionHelper.SplitTypeName(resolvedType, out resolvedName, out resolvedArguments, out resolvedSuffix);
                TypeName = resolvedName;
                TypeArguments = resolvedArguments;
                TypeSuffix = resolvedSuffix;
                UpdateFullType();
            }
        }
    }
}
