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
		int position = StringHelper.IndexOfOutsideStrings(line, "{", 0, true);
		int closing = StringHelper.IndexOfOutsideStrings(line, "}", 0, true);
		while (position > -1 || closing > -1)
		{
			hasBraces = true;
			// Braces are taken in the order they stand, so "} {" first closes and then opens.
			if (closing == -1 || (position > -1 && position < closing))
			{
				Depth++;
				position = StringHelper.IndexOfOutsideStrings(line, "{", position + 1, true);
			}
			else
			{
				Depth--;
				// closed stays set once the depth reaches 0 within the line, even if a later '{'
				// raises it again.
				if (Depth <= 0)
					closed = true;
				closing = StringHelper.IndexOfOutsideStrings(line, "}", closing + 1, true);
			}
		}

		closed = closed || (hasBraces && Depth <= 0);
		return hasBraces;
	}
}
