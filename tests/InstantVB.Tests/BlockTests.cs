/*
 * Checks that an OpenBlock, told to include its closing line, writes the VB line ending it: a line
 * break, then the block's own indentation, then the closing keywords, with a trailing comment
 * after an apostrophe.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

public class BlockTests
{
	/// <summary>
	/// Turns the closing line on and hands WriteClosingLine a one-line "}" source at index 0,
	/// returning only the text it appended.
	/// </summary>
	private static string Close(OpenBlock block, string trailingComment)
	{
		StringBuilder output = new StringBuilder();
		block.SetIncludeClosingLine(true);
		block.WriteClosingLine(new List<string> { "}" }, 0, output, null, ref trailingComment);
		return output.ToString();
	}

	[Fact]
	public void OpenBlockYieldsItsVBClosingLine()
	{
		// A catch block ends with End Try; the "    " indentation follows the line break.
		Assert.Equal("\r\n    End Try", Close(new OpenBlock(BlockType.CatchBlock, BlockState.HeaderState, "    "), ""));
		// The trailing comment " done" is written after the keywords as " ' done".
		Assert.Equal("\r\nEnd Namespace ' done", Close(new OpenBlock(BlockType.NamespaceBlock, BlockState.HeaderState, ""), " done"));

		OpenBlock elseIf = new OpenBlock(BlockType.ElseIfBlock, BlockState.HeaderState, "\t");
		// After the change the block is an Else block, which still closes with End If.
		elseIf.ChangeElseIfToElse();
		Assert.Equal(BlockType.ElseBlock, elseIf.BlockType);
		Assert.Equal("\r\n\tEnd If", Close(elseIf, ""));
	}

	[Fact]
	public void LoopBlockClosesWithItsNextOrWhileFooter()
	{
		OpenBlock forBlock = new OpenBlock(BlockType.ForBlock, BlockState.HeaderState, "");
		forBlock.SetLoopClosing("i", "", "");
		Assert.Equal("\r\nNext", Close(forBlock, ""));

		OpenBlock whileBlock = new OpenBlock(BlockType.WhileBlock, BlockState.HeaderState, "");
		// The footer text is written as given, before Loop.
		whileBlock.SetLoopClosing("", "", "\r\n    i += 1");
		Assert.Equal("\r\n    i += 1\r\nLoop", Close(whileBlock, ""));
	}

	[Fact]
	public void BlockWithoutClosingLineWritesNothing()
	{
		OpenBlock block = new OpenBlock(BlockType.ClassBlock, BlockState.HeaderState, "");
		StringBuilder output = new StringBuilder();
		string trailing = "";
		// With the closing line off, nothing is appended, not even the line break.
		block.SetIncludeClosingLine(false);
		block.WriteClosingLine(new List<string> { "}" }, 0, output, null, ref trailing);
		Assert.Equal("", output.ToString());
	}
}
