// STAND-IN for Instant VB's licence-key codec, which is not part of this source.
// The key scheme is not known and is not invented here: no key is ever valid, and nothing is decoded.
using System;

internal static class KeyCodec
{
	public static bool IsValidKey(string key)
	{
		return false;
	}

	public static string Unscramble(string text)
	{
		throw new NotSupportedException("The licence-key scheme is not part of this source.");
	}

	public static string Decode(string text)
	{
		throw new NotSupportedException("The licence-key scheme is not part of this source.");
	}
}
