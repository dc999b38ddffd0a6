using System.Collections.Generic;

// a stack of scope frames, the innermost on top, with the top frame and the member lookup of all frames at hand
internal class ScopeStack
{
	protected Stack<ScopeFrame> Frames { get; private set; } = new Stack<ScopeFrame>();

	// the innermost frame, or null
	protected ScopeFrame CurrentFrame { get; private set; }

	// member name -> the names it can stand for, from the innermost frame declaring it
	protected Dictionary<string, List<string>> MemberLookup { get; private set; } = new Dictionary<string, List<string>>();

	protected void UpdateCurrentFrame()
	{
		CurrentFrame = Frames.Count > 0 ? Frames.Peek() : null;
	}

	protected void UpdateLookups()
	{
		MemberLookup = new Dictionary<string, List<string>>();
		foreach (ScopeFrame frame in Frames)
		{
			if (frame.MemberLookup == null)
			{
				continue;
			}

			foreach (KeyValuePair<string, List<string>> entry in frame.MemberLookup)
			{
				if (!MemberLookup.ContainsKey(entry.Key))
				{
					MemberLookup.Add(entry.Key, new List<string>(entry.Value));
				}
			}
		}
	}

	// a copy of the stack, of the same kind, with copies of its frames
	public ScopeStack Clone
	{
		get
		{
			ScopeStack copy = (ScopeStack)MemberwiseClone();
			ScopeFrame[] frames = Frames.ToArray();
			copy.Frames = new Stack<ScopeFrame>();
			for (int i = frames.Length - 1; i >= 0; i--)
			{
				copy.Frames.Push(frames[i].Clone);
			}

			copy.UpdateCurrentFrame();
			copy.UpdateLookups();
			return copy;
		}
	}
}
