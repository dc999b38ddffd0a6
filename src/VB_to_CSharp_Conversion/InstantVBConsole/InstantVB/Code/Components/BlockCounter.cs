// the brace depth of the C# lines read one after another, from the depth of the line where the reading starts
internal sealed class BlockCounter
{
	public BlockCounter(int depth)
	{
		Depth = depth;
	}

	public int Depth { get; private set; }

	// counts the braces of a code line; true where it holds any, closed telling that the depth came down to 0 (the block
	// the reading started in, or the first one it opened, has ended)
	public bool CheckBlockEnd(string line, out bool closed)
	{
		closed = false;
		bool hasBraces = false;
		int position = -1;
		while ((position = StringHelper.IndexOfOutsideStrings(line, "{", position + 1, true)) > -1)
		{
			Depth++;
			hasBraces = true;
		}

		position = -1;
		while ((position = StringHelper.IndexOfOutsideStrings(line, "}", position + 1, true)) > -1)
		{
			Depth--;
			hasBraces = true;
		}

		closed = hasBraces && Depth <= 0;
		return hasBraces;
	}
}
