/*
 * Keeps a stack of integer counters in which only the top counter is changed or read; on an empty
 * stack the calls do nothing, DecrementCount returns false and Count gives -1.
 */
using System.Collections.Generic;

internal sealed class ElvaLin
{
    private sealed class Entry
    {
        public int count;
    }

    private readonly Stack<Entry> entries = new Stack<Entry>();

    /// <summary>
    /// Each push starts a new counter at zero, which hides the one below it until Pop.
    /// </summary>
    public void Push() => entries.Push(new Entry());

    public void Pop()
    {
        if (entries.Count > 0)
        {
            entries.Pop();
        }
    }

    public void IncrementCount()
    {
        if (entries.Count > 0)
        {
            entries.Peek().count++;
        }
    }

    public bool DecrementCount()
    {
        if (entries.Count > 0)
        {
            entries.Peek().count--;
            return true;
        }

        return false;
    }

    public bool HasEntry => entries.Count > 0;

    public int Count => HasEntry ? entries.Peek().count : -1;
}
