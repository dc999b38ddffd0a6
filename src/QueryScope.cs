/*
 * Keeps a stack of query frames on top of ScopeStack, each frame carrying a query text, its id and
 * a few flags. The Current* properties read the top frame and return an empty string or false when
 * the stack is empty. PushQuery adds a frame unless the top frame has the same id, then refreshes
 * the base class's current frame and lookups. SetCurrent sets the static Current to a clone of the
 * top of a stack held by the caller.
 */
using System.Collections.Generic;

internal sealed class 
    QueryScope : ScopeStack
{
    /// <summary>
    /// Instances come only from the static initializer or from Clone.
    /// </summary>
    private QueryScope () { }

    // Public Functions
    public static void SetCurrent
    (
        Stack<QueryScope> scopes
    )
    {
        // Stack.Peek throws on an empty stack, so the caller must pass a stack with at least one
        // scope.
        Current = scopes.Peek().Clone;
    }

    public QueryScope Clone
    {
        get
        {
            // The cast relies on the base Clone returning a QueryScope at run time.
            return (QueryScope)base.Clone;
        }
    }

    public static QueryScope Current { get; private set; } = new QueryScope();
    private sealed class QueryFrame : ScopeFrame
    {
        public QueryFrame
        (
            string id,
            IReadOnlyList<string> references,
            ConversionData data,
            bool isModule,
            IReadOnlyList<string> localFrames,
            bool inProject,
            string query,
            bool isCSharp,
            IReadOnlyDictionary<string, List<string>> memberLookup
        ) : base (id, references, data, localFrames, memberLookup)
        {
            IsModule = isModule;
            InProject = inProject;
            QueryConsumed = false;
            Query = query;
            IsCSharp = isCSharp;
        }

        public QueryFrame Clone
        {
            get
            {
                return (QueryFrame)base.Clone;
            }
        }

        /// <summary>
        /// False when the frame is created and set true only through MarkQueryConsumed.
        /// </summary>
        public bool QueryConsumed;
        public bool IsModule { get; }
        public bool InProject { get; }
        public string Query { get; }
        public bool IsCSharp { get; }
    }

    public void PushQuery
    (
        string id,
        IReadOnlyList<string> references,
        IReadOnlyDictionary<string, List<string>> memberLookup,
        ConversionData data,
        bool isModule,
        IReadOnlyList<string> localFrames,
        bool inProject,
        string query,
        bool isCSharp
    )
    {
        // Prevent adding the same expression multiple times.
        if (Frames.Count > 0)
            if (Frames.Peek().Id == id)
                return;

        QueryScope.QueryFrame frame = new QueryFrame(id, references, data, isModule, localFrames, inProject, query, isCSharp, memberLookup);
        Frames.Push(frame);
        UpdateCurrentFrame();
        UpdateLookups();
    }

    public string CurrentQuery
    {
        get
        {
            if (Frames.Count > 0)
                return ((QueryFrame)Frames.Peek()).Query;
            return "";
        }
    }

    public bool CurrentIsModule
    {
        get
        {
            return Frames.Count > 0 && ((QueryFrame)Frames.Peek()).IsModule;
        }
    }

    public bool CurrentIsCSharp
    {
        get
        {
            return Frames.Count > 0 && ((QueryFrame)Frames.Peek()).IsCSharp;
        }
    }

    public bool CurrentInProject
    {
        get
        {
            return Frames.Count > 0 && ((QueryFrame)Frames.Peek()).InProject;
        }
    }

    public bool CurrentQueryConsumed
    {
        get
        {
            return Frames.Count > 0 && ((QueryFrame)Frames.Peek()).QueryConsumed;
        }
    }

    /// <summary>
    /// Does nothing when the stack is empty.
    /// </summary>
    public void MarkQueryConsumed()
    {
        if (Frames.Count > 0)
            ((QueryFrame)Frames.Peek()).QueryConsumed = true;
    }
}
