internal static partial class ConversionTables {
    /// <summary>
    /// Being static readonly, every field here can be assigned only by a field initializer or a
    /// static constructor of this class, so all of them are fixed once the type is initialized; a
    /// bool left unassigned stays false.
    /// </summary>
    private static readonly bool _isReady;
    /// <summary>
    /// Readonly fixes only which dictionary the field refers to, so entries can still be added,
    /// replaced or removed later; an indexer lookup of a missing key throws KeyNotFoundException,
    /// while TryGetValue returns false.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _typeMap;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _memberMap;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _keywordMap;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _operatorMap;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _attributeMap;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _namespaceMap;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _functionMap;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _constantMap;
    /// <summary>
    /// These lists keep insertion order and accept duplicates, so a name added twice appears twice,
    /// and Contains scans the whole list.
    /// </summary>
    private static readonly System.Collections.Generic.List<string> _importNames;
    /// <summary>
    /// Holds instances of the nested PendingEntry class declared at the bottom of this class.
    /// </summary>
    private static readonly System.Collections.Generic.List<ConversionTables.PendingEntry> _pendingEntries;
    private static readonly System.Collections.Generic.List<string> _globalNames;
    private static readonly System.Collections.Generic.List<string> _moduleNames;
    private static readonly System.Collections.Generic.List<string> _reservedNames;
    private static readonly System.Collections.Generic.List<string> _declaredNames;
    private static readonly System.Collections.Generic.List<string> _usedNames;
    /// <summary>
    /// Unlike the lists above, these sets ignore a second Add of an equal string, returning false
    /// instead of storing it twice.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> _valueTypes;
    private static readonly System.Collections.Generic.HashSet<string> _referenceTypes;
    private static readonly System.Collections.Generic.HashSet<string> _intrinsicTypes;
    private static readonly System.Collections.Generic.HashSet<string> _reservedWords;
    private static readonly System.Collections.Generic.HashSet<string> _contextualWords;
    private static readonly System.Collections.Generic.HashSet<string> _operatorWords;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _aliasMap;
    /// <summary>
    /// Maps a string key to a MappingRule rather than the MappingEntry used by the other
    /// dictionaries.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, MappingRule> _unaryRules;
    private static readonly System.Collections.Generic.Dictionary<string, MappingRule> _binaryRules;
    private static readonly System.Collections.Generic.Dictionary<string, MappingRule> _castRules;
    private static readonly System.Collections.Generic.Dictionary<string, MappingRule> _callRules;
    private static readonly System.Collections.Generic.Dictionary<string, MappingEntry> _overrideMap;
    /// <summary>
    /// Typed as IReadOnlyList, so code using these fields cannot add or remove items through them,
    /// whatever concrete collection they hold.
    /// </summary>
    private static readonly System.Collections.Generic.IReadOnlyList<string> _modifierWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _accessWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _declarationWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _statementWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _expressionWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _typeWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _literalWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _queryWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _preprocessorWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _attributeWords;
    private static readonly System.Collections.Generic.IReadOnlyList<string> _miscWords;
    private static readonly System.Collections.Generic.IReadOnlyList<char> _separatorChars;
    /// <summary>
    /// A get-only auto-property with no setter, so it can be assigned only during static
    /// initialization of this class.
    /// </summary>
    public static System.Collections.Generic.IReadOnlyList<string> KnownNames {
        get;
    }
    /// <summary>
    /// Sealed, so no type can derive from it; it is the element type of _pendingEntries.
    /// </summary>
    internal sealed class PendingEntry {
    }
}
