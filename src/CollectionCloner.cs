using System;
using System.Collections.Generic;

// copies of collections, the items copied too where a copier is given (null: the same items)
internal static class CollectionCloner
{
	public static List<T> Clone<T>(IReadOnlyList<T> items, Func<T, T> copyItem)
	{
		if (items == null)
		{
			return null;
		}

		List<T> copy = new List<T>(items.Count);
		foreach (T item in items)
		{
			copy.Add(copyItem == null ? item : copyItem(item));
		}

		return copy;
	}

	public static HashSet<T> Clone<T>(HashSet<T> items, Func<T, T> copyItem)
	{
		if (items == null)
		{
			return null;
		}

		// the copy keeps the comparer; items whose copies are equal under it end up as one entry
		HashSet<T> copy = new HashSet<T>(items.Comparer);
		foreach (T item in items)
		{
			copy.Add(copyItem == null ? item : copyItem(item));
		}

		return copy;
	}

	// the copy keeps the order: its top is the original's top
	public static Stack<T> Clone<T>(Stack<T> items, Func<T, T> copyItem)
	{
		if (items == null)
		{
			return null;
		}

		// ToArray lists top first, so pushing from the end back rebuilds the order: pushes 1, 2, 3
		// give [3, 2, 1], pushed again as 1, 2, 3
		T[] fromTop = items.ToArray();
		Stack<T> copy = new Stack<T>(fromTop.Length);
		for (int i = fromTop.Length - 1; i >= 0; i--)
		{
			copy.Push(copyItem == null ? fromTop[i] : copyItem(fromTop[i]));
		}

		return copy;
	}

	public static Dictionary<TKey, TValue> Clone<TKey, TValue>(Dictionary<TKey, TValue> items)
	{
		// a shallow copy: keys and values are the same objects
		return items == null ? null : new Dictionary<TKey, TValue>(items, items.Comparer);
	}
}
