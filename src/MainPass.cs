/*
 * Holds the state of one conversion pass (open blocks, replacement, type and alias maps, the
 * current namespace, type and member) and runs conversions through the static Convert and
 * ConvertLambdaBody. Both put a clone of the caller's pass in the static _current, call Execute,
 * and clear _current in a finally block. The caller's own pass is therefore not changed by the
 * conversion. _processedNames is static and outlives every call until ResetProcessedNames clears
 * it.
 */
using System;
using System.Collections.Generic;

internal sealed partial class MainPass
{
    public const string ConditionalFlagPrefix = "TangibleTempConditionalFlag_";

    public const string UnderscorePlaceholder = "TangibleTempUnderscore";

    // stands for the ':' of a conditional operator already looked at while the line's further ones are sought
    private const string ConditionalColonPlaceholder = "TangibleTempConditionalColon";

    private int _currentIndex, _currentCount;

    private string _pendingText = "";

    private HashSet<string> _declaredNames = new HashSet<string>();

    public bool WasModified {get;private set;}

    public bool HasWarnings {get;private set;}

    private bool _isInsideBlock, _isAfterHeader;

    private string _currentLine = "";

    private ValueConverter _helper;

    private List<string> _outputLines = new List<string>();

    // the converted statements that go before the line being converted, after its notes (ExpressionHelper puts them)
    internal List<string> StatementsBeforeLine {get;} = new List<string>();

    private bool _hasPendingLine, _isContinuation, _isStatementStart;

    private bool _isSingleLine, _isLambdaBody;

    private string _prefixText = "";

    private string _suffixText = "";

    private string _indentText = "";

    public Stack<OpenBlock> BlockStack {get;private set;} = new Stack<OpenBlock>();

    public Dictionary<string, string> Replacements {get;private set;} = new Dictionary<string, string>();

    public Dictionary<string, string> TypeMappings {get;private set;} = new Dictionary<string, string>();

    public string CurrentNamespace {get;private set;} = "";

    public string CurrentTypeName {get;private set;} = "";

    // the member whose body is being converted: its name and whether it is static (Shared); MemberContext gives it to
    // code that has no hold of the pass
    public string MemberName
    {
        get
        {
            return _memberName;
        }
        set
        {
            _memberName = value;
            // Setting the name also updates the MemberContext singleton, so code without a
            // reference to this pass sees the same member name.
            MemberContext.Instance.MemberName = value;
        }
    }

    private string _memberName = "";

    public bool IsStaticMember {get;set;}

    // get_Item calls are kept (a custom rule), not made Item
    public bool KeepGetItem {get;set;}

    public Dictionary<string, string> Aliases {get;private set;} = new Dictionary<string, string>();

    private static MainPass _current;

    /// <summary>
    /// Private, so instances come only from inside the class, for example through Clone.
    /// </summary>
    private MainPass()
    {
    }

    public MainPass Clone
    {
        get
        {
            // MemberwiseClone copies fields shallowly, so each collection reassigned below gets
            // its own copy for the clone.
            MainPass result = (MainPass)this.MemberwiseClone();

            result.Replacements = CollectionCloner.Clone(Replacements);
            result.TypeMappings = CollectionCloner.Clone(TypeMappings);

            // Each OpenBlock is cloned as well, so changing a block's state in the clone leaves
            // the original's blocks as they were.
            result.BlockStack = CollectionCloner.Clone(BlockStack, c => c.Clone);

            result.Aliases = CollectionCloner.Clone(Aliases);

            // No element converter is passed here because the elements are immutable strings.
            result._declaredNames = CollectionCloner.Clone(_declaredNames, (Func<string, string>)null);
            result._outputLines = CollectionCloner.Clone(_outputLines, (Func<string, string>)null);
            return result;
        }
    }

    /// <summary>
    /// Static, so every pass shares this set, and Convert does not empty it.
    /// </summary>
    private static readonly HashSet<string> _processedNames = new HashSet<string>();
    public static void ResetProcessedNames()
    {
        _processedNames.Clear();
    }

    public static string Convert(string source, bool includeHeader = true, MainPass state = null, bool isFragment = false)
    {
        try
        {
            // With no state given, _current is null; otherwise it is a clone, so the caller's pass
            // stays untouched.
            _current = state == null ? null : state.Clone;
            return Execute(source, true, isFragment, includeHeader, "");
        }
        finally
        {
            // Runs even when Execute throws, so a later call never picks up this pass's state.
            _current = null;
        }
    }

    public static string ConvertLambdaBody(string source, MainPass state, bool isFunction, string lambdaText)
    {
        if (state == null)
        {
            // Without a pass to work from, the body comes back unconverted.
            return source;
        }

        try
        {
            _current = state.Clone;
            _current._isLambdaBody = true;
            if (isFunction)
            {
                // The pushed lambda block, in header state and carrying the lambda text, makes the
                // body convert as if already inside that lambda. isFunction chooses between the
                // function and the sub kind.
                _current.BlockStack.Push(new OpenBlock(BlockType.FunctionLambdaBlock, BlockState.HeaderState, lambdaText));
            }
            else
            {
                _current.BlockStack.Push(new OpenBlock(BlockType.SubLambdaBlock, BlockState.HeaderState, lambdaText));
            }
            return Execute(source, true, true, true, "");
        }
        finally
        {
            _current = null;
        }
    }
}
