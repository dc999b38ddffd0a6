// string literals that hold just an escaped quote: C# "\"" is VB """"
internal static class StringLiteralConverter
{
	// the escaped-quote literal at position in line (sequence, ending at end) in its VB form; end follows the change
	public static void Convert(ref string line, string sequence, ref int position, ref int end)
	{
		const string vbQuote = "\"\"\"\"";
		line = StringHelper.ReplaceRange(line, position, sequence.Length, vbQuote);
		// end points just past the four-character VB literal, so a caller going on from end does
		// not scan it again.
		end = position + vbQuote.Length;
	}
}
