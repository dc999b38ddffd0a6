using System.Collections.Generic;
using System.Text;
using Xunit;

public class BlockTests
{
	private static string Close(Copyright_LorriVik_g3656 block, string trailingComment)
	{
		StringBuilder output = new StringBuilder();
		block._g3667(true);
		block.Copyright_LorriVik_g3671(new List<string> { "}" }, 0, output, null, ref trailingComment);
		return output.ToString();
	}

	[Fact]
	public void OpenBlockYieldsItsVBClosingLine()
	{
		Assert.Equal("\r\n    End Try", Close(new Copyright_LorriVik_g3656(BlockType.CatchBlock, _g777.HeaderState, "    "), ""));
		Assert.Equal("\r\nEnd Namespace ' done", Close(new Copyright_LorriVik_g3656(BlockType.NamespaceBlock, _g777.HeaderState, ""), " done"));

		Copyright_LorriVik_g3656 elseIf = new Copyright_LorriVik_g3656(BlockType.ElseIfBlock, _g777.HeaderState, "\t");
		elseIf.Copyright_LorriVik_g3666();
		Assert.Equal(BlockType.ElseBlock, elseIf._g3662);
		Assert.Equal("\r\n\tEnd If", Close(elseIf, ""));
	}

	[Fact]
	public void LoopBlockClosesWithItsNextOrWhileFooter()
	{
		Copyright_LorriVik_g3656 forBlock = new Copyright_LorriVik_g3656(BlockType.ForBlock, _g777.HeaderState, "");
		forBlock._g3669("i", "", "");
		Assert.Equal("\r\nNext", Close(forBlock, ""));

		Copyright_LorriVik_g3656 whileBlock = new Copyright_LorriVik_g3656(BlockType.WhileBlock, _g777.HeaderState, "");
		whileBlock._g3669("", "", "\r\n    i += 1");
		Assert.Equal("\r\n    i += 1\r\nLoop", Close(whileBlock, ""));
	}

	[Fact]
	public void BlockWithoutClosingLineWritesNothing()
	{
		Copyright_LorriVik_g3656 block = new Copyright_LorriVik_g3656(BlockType.ClassBlock, _g777.HeaderState, "");
		StringBuilder output = new StringBuilder();
		string trailing = "";
		block._g3667(false);
		block.Copyright_LorriVik_g3671(new List<string> { "}" }, 0, output, null, ref trailing);
		Assert.Equal("", output.ToString());
	}
}
