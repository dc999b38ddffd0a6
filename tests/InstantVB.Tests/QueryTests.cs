/*
 * Checks the query keyword rewrite on single lines. Only the query keywords change, for example
 * orderby to Order By and equals to Equals, while the rest of the line, semicolon included, is
 * left as it is.
 */
using Xunit;

public class QueryTests
{
	[Fact]
	public void QueryExpressionBecomesVBQuerySyntax()
	{
		string line = "var names = from c in customers where c.Age > 3 orderby c.Name select c.Name;";
		QueryConversion.ConvertQuerySyntax(ref line);
		Assert.Equal("var names = From c In customers Where c.Age > 3 Order By c.Name Select c.Name;", line);

		line = "var q = from a in xs join b in ys on a.Id equals b.Id select a;";
		QueryConversion.ConvertQuerySyntax(ref line);
		Assert.Equal("var q = From a In xs Join b In ys On a.Id Equals b.Id Select a;", line);
	}

	[Fact]
	public void WordFromOutsideAQueryStaysAsItIs()
	{
		// A variable named from and a query inside a string literal must both stay untouched.
		string line = "int from = 3; string s = \"from x in y select x\";";
		QueryConversion.ConvertQuerySyntax(ref line);
		Assert.Equal("int from = 3; string s = \"from x in y select x\";", line);
	}
}
