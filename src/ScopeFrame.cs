using System.Collections.Generic;

// one frame of a ScopeStack: its id, the names it refers to, the file it stands in, the frames local to it and the
// member names it declares with the names each can stand for
internal class ScopeFrame
{
	public ScopeFrame(string id, IReadOnlyList<string> references, ConversionData data, IReadOnlyList<string> localFrames,
		IReadOnlyDictionary<string, List<string>> memberLookup)
	{
		Id = id;
		References = references;
		Data = data;
		LocalFrames = localFrames;
		MemberLookup = memberLookup;
	}

	public string Id { get; }
	public IReadOnlyList<string> References { get; }
	public ConversionData Data { get; }
	public IReadOnlyList<string> LocalFrames { get; }
	public IReadOnlyDictionary<string, List<string>> MemberLookup { get; }

	// a copy of the frame, of the same kind
	public ScopeFrame Clone
	{
		get
		{
			return (ScopeFrame)MemberwiseClone();
		}
	}
}
