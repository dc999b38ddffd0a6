using System.Collections.Generic;

// the #If directives open at a line: their conditions, innermost last
internal sealed class _g2537
{
	private List<string> conditions = new List<string>();

	// the condition of the innermost open #If (or #ElseIf, #Else) directive, or ""
	public string _g2547
	{
		get { return conditions.Count > 0 ? conditions[conditions.Count - 1] : ""; }
	}

	// takes in a directive line (#If, #ElseIf, #Else, #End If)
	public void _g2548(string directive)
	{
		if (StringHelper.StartsWithAt(directive, 0, "#If ", false, false))
			conditions.Add(Condition(directive, 4));
		else if (StringHelper.StartsWithAt(directive, 0, "#ElseIf ", false, false) && conditions.Count > 0)
			conditions[conditions.Count - 1] = Condition(directive, 8);
		else if (StringHelper.StartsWithAt(directive, 0, "#Else", false, false) && conditions.Count > 0)
			conditions[conditions.Count - 1] = "Not (" + conditions[conditions.Count - 1] + ")";
		else if (StringHelper.StartsWithAt(directive, 0, "#End If", false, false) && conditions.Count > 0)
			conditions.RemoveAt(conditions.Count - 1);
	}

	private static string Condition(string directive, int start)
	{
		string condition = directive.Substring(start).Trim();
		if (StringHelper.EndsWith(condition, " Then"))
			condition = condition.Substring(0, condition.Length - 5).TrimEnd();
		return condition;
	}

	public _g2537 Clone
	{
		get
		{
			_g2537 copy = (_g2537)MemberwiseClone();
			copy.conditions = new List<string>(conditions);
			return copy;
		}
	}
}
