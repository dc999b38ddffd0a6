// line comments of the code being converted: their tokens, splitting a trailing comment off a code line, commenting out
// a line. After the first pass the code's comments carry the target language's token ("'" for VB).
internal static class CodeComments
{
	/// <summary>
	/// each Save pushes one snapshot and each Restore pops one, so nested conversions unwind in
	/// reverse order
	/// </summary>
	private static readonly System.Collections.Generic.Stack<TypeScope> savedScopes = new System.Collections.Generic.Stack<TypeScope>();

	// before a first pass: keeps the open namespaces and types of the conversion under way, which the passes of a
	// further (nested) conversion change
	public static void Save()
	{
		savedScopes.Push(TypeScope.Instance.Snapshot);
	}

	// after the first pass: the namespaces and types back as Save kept them; notes the first pass left pending belong to
	// no converted line and are dropped
	public static void Restore()
	{
		// RestoreTypes gets the stack with the kept snapshot still on top, so the Pop comes after
		// it
		TypeScope.RestoreTypes(savedScopes);
		savedScopes.Pop();
		Notes.ClearPending();
	}

	// the token that starts a line comment in the target language
	public static string LineCommentToken
	{
		get
		{
			if (App.TargetIsVB)
			{
				return "'";
			}

			return "//";
		}
	}

	// the token that starts a line comment in the source language
	public static string SourceLineCommentToken
	{
		get
		{
			if (App.SourceIsVB)
			{
				return "'";
			}

			return "//";
		}
	}

	// line made a comment: its indentation, the comment token, its text
	public static string CommentOut(string line)
	{
		// e.g. "    Foo();" with a VB target gives "    'Foo();"
		return StringHelper.GetIndent(line) + LineCommentToken + line.TrimStart();
	}

	// splits a trailing comment ("'" or "//" outside string and char literals) off line: line keeps the code before
	// it, without trailing whitespace, and comment gets the text after the comment token ("" where there is none)
	public static void SplitTrailingComment(ref string line, out string comment)
	{
		comment = "";
		int i = 0;

		while (i < line.Length)
		{
			char c = line[i];

			// a "//" or apostrophe inside a string or char literal is not a comment;
			// SkipStringLiteral gives -1 where the literal does not close
			if (c == '"' || c == '\'')
			{
				int close = StringHelper.SkipStringLiteral(line, i);
				if (close > -1)
				{
					i = close + 1;
					continue;
				}

				if (c == '"')
				{
					// an unclosed double quote makes the rest of the line string text, so line
					// stays as it is and comment stays ""
					return;
				}

				// an apostrophe that opens no char literal starts a VB comment
				comment = line.Substring(i + 1);
				line = line.Substring(0, i).TrimEnd();
				return;
			}

			// e.g. "x = 1; // note" leaves line "x = 1;" and comment " note", its leading space
			// kept
			if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
			{
				comment = line.Substring(i + 2);
				line = line.Substring(0, i).TrimEnd();
				return;
			}

			i++;
		}
	}
}
