using System.Collections.Generic;
using System.Text;

// the first pass: C# text laid out as the later passes read it, one statement a line, each block brace on a line of its
// own, line comments carrying the target's comment token, "#region" as "#Region"; it counts the type declarations
internal static class FirstPass
{
	public static string Convert(string code, out int classCount, bool isSnippet, bool querySubstituted, string fileName, bool isNested)
	{
		classCount = 0;
		if (!isNested)
		{
			MainPass.IsSnippet = isSnippet;
		}
		List<string> lines = new List<string>();
		StringBuilder current = new StringBuilder();
		int depth = 0;
		int parenthesisDepth = 0;
		int inlineBraceDepth = 0;
		int i = 0;
		while (i < code.Length)
		{
			if (App.IsCancelled)
			{
				return "";
			}

			char c = code[i];
			if (c == '"' || c == '\'' || (c == '@' && i + 1 < code.Length && code[i + 1] == '"'))
			{
				int end = c == '@' ? SkipVerbatimString(code, i + 1) : StringHelper.SkipStringLiteral(code, i);
				if (end == -1)
				{
					end = code.Length - 1;
				}
				current.Append(code, i, end + 1 - i);
				i = end + 1;
				continue;
			}

			if (c == '/' && i + 1 < code.Length && (code[i + 1] == '/' || code[i + 1] == '*'))
			{
				bool trailing = current.ToString().Trim().Length > 0 || EndsOnSameLine(code, i);
				int end = code[i + 1] == '/' ? code.IndexOf('\n', i) : code.IndexOf("*/", i + 2);
				end = end == -1 ? code.Length : end;
				string text = code.Substring(i + 2, end - i - 2).TrimEnd('\r');
				i = code[i + 1] == '*' ? System.Math.Min(end + 2, code.Length) : end;
				foreach (string commentLine in StringHelper.SplitLines(text))
				{
					string comment = CodeComments.LineCommentToken + commentLine.TrimEnd();
					if (trailing && current.ToString().Trim().Length == 0 && lines.Count > 0)
					{
						lines[lines.Count - 1] += " " + comment;
					}
					else
					{
						current.Append(current.Length > 0 ? " " + comment : comment);
						Flush(lines, current, depth, ref classCount);
					}
					trailing = false;
				}
				continue;
			}

			if (c == '#' && current.ToString().Trim().Length == 0)
			{
				int end = code.IndexOf('\n', i);
				end = end == -1 ? code.Length : end;
				current.Append(ConvertRegion(code.Substring(i, end - i).TrimEnd('\r', ' ')));
				Flush(lines, current, depth, ref classCount);
				i = end;
				continue;
			}

			if (c == '\n')
			{
				if (current.ToString().Trim().Length == 0 && IsBlankLine(code, i))
				{
					lines.Add("");
				}
				else if (current.Length > 0)
				{
					current.Append(' ');
				}
				i++;
				continue;
			}

			if (c == '(' || c == '[')
			{
				parenthesisDepth++;
			}
			else if (c == ')' || c == ']')
			{
				parenthesisDepth--;
			}

			if (c == '{' && (parenthesisDepth > 0 || inlineBraceDepth > 0 || IsInitializerBrace(current.ToString())))
			{
				inlineBraceDepth++;
				current.Append(c);
			}
			else if (c == '}' && inlineBraceDepth > 0)
			{
				inlineBraceDepth--;
				current.Append(c);
			}
			else if (c == '{' || c == '}')
			{
				Flush(lines, current, depth, ref classCount);
				depth += c == '{' ? 0 : -1;
				current.Append(c);
				Flush(lines, current, depth, ref classCount);
				depth += c == '{' ? 1 : 0;
			}
			else if (c == ';' && parenthesisDepth == 0 && inlineBraceDepth == 0)
			{
				current.Append(c);
				Flush(lines, current, depth, ref classCount);
			}
			else if (c != '\r')
			{
				current.Append(c);
			}
			i++;
		}
		Flush(lines, current, depth, ref classCount);

		if (ConversionLog.Enabled)
		{
			foreach (string line in lines)
			{
				ConversionLog.WriteLine(line, "FirstPass.Convert", fileName, isNested);
			}
		}
		return string.Join("\r\n", lines);
	}

	private static void Flush(List<string> lines, StringBuilder current, int depth, ref int classCount)
	{
		string text = StringHelper.NormalizeLine(current.ToString().Trim());
		current.Clear();
		if (text.Length == 0 || (text == ";" && lines.Count > 0 && lines[lines.Count - 1].Trim() == "}"))
		{
			return;
		}

		if (IsTypeDeclaration(text))
		{
			classCount++;
		}
		lines.Add(StringHelper.Repeat(System.Math.Max(depth, 0), Indentation.Unit) + text);
	}

	private static bool IsTypeDeclaration(string line)
	{
		int whereIndex = StringHelper.IndexOfWord(line, "where", 0, true);
		foreach (string keyword in new[] { "class", "struct", "interface", "record" })
		{
			int index = StringHelper.IndexOfWord(line, keyword, 0, true);
			int openIndex = line.IndexOf('(');
			if (index > -1 && (whereIndex == -1 || index < whereIndex) && (openIndex == -1 || index < openIndex))
			{
				return true;
			}
		}
		return false;
	}

	// a brace opening an array, collection or object initializer or an anonymous type, not a block
	private static bool IsInitializerBrace(string textBefore)
	{
		string text = textBefore.TrimEnd();
		if (text.Length == 0)
		{
			return false;
		}

		char last = text[text.Length - 1];
		if (last == '=' || last == ',' || last == '(' || last == '[' || last == ']' || last == '?' || StringHelper.EndsWith(text, "=>"))
		{
			return true;
		}

		return last != ')' && StringHelper.LastIndexOfWord(text, "new", -1, true) > -1;
	}

	private static int SkipVerbatimString(string code, int quoteIndex)
	{
		for (int i = quoteIndex + 1; i < code.Length; i++)
		{
			if (code[i] == '"')
			{
				if (i + 1 < code.Length && code[i + 1] == '"')
				{
					i++;
					continue;
				}
				return i;
			}
		}
		return -1;
	}

	private static bool EndsOnSameLine(string code, int index)
	{
		int lineStart = code.LastIndexOf('\n', System.Math.Max(index - 1, 0)) + 1;
		return code.Substring(lineStart, index - lineStart).Trim().Length > 0;
	}

	private static bool IsBlankLine(string code, int newlineIndex)
	{
		int previous = code.LastIndexOf('\n', System.Math.Max(newlineIndex - 1, 0));
		return previous > -1 && code.Substring(previous + 1, newlineIndex - previous - 1).Trim().Length == 0;
	}

	private static string ConvertRegion(string directive)
	{
		string text = StringHelper.RemoveWhitespace(directive);
		if (StringHelper.StartsWith(text, "#endregion"))
		{
			return "#End Region";
		}
		if (StringHelper.StartsWith(text, "#region"))
		{
			return "#Region " + directive.Substring(directive.IndexOf("region") + "region".Length).Trim();
		}
		return directive;
	}
}
