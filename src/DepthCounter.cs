using System.Collections.Generic;

// brace depth of nested blocks (types or functions): Start opens a block, Stop closes the innermost one
internal sealed class DepthCounter
{
	private readonly Stack<int> depths = new Stack<int>();

	// brace depth inside the innermost open block, -1 when no block is open
	public int Depth
	{
		get
		{
			return depths.Count == 0 ? -1 : depths.Peek();
		}
	}

	public void Start()
	{
		depths.Push(0);
	}

	public void Stop()
	{
		if (depths.Count > 0)
		{
			depths.Pop();
		}
	}

	public void Increment()
	{
		if (depths.Count > 0)
		{
			depths.Push(depths.Pop() + 1);
		}
	}

	public void Decrement()
	{
		if (depths.Count > 0)
		{
			depths.Push(depths.Pop() - 1);
		}
	}
}
