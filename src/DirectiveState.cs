using System.Collections.Generic;

// the #If directives open at a line: their conditions, innermost last
internal sealed class DirectiveState
{
	/// <summary>
	/// The open conditions, outermost first; Clone copies this list so each copy is changed on its
	/// own.
	/// </summary>
	private List<string> conditions = new List<string>();

	// the condition of the innermost open #If (or #ElseIf, #Else) directive, or ""
	public string InnermostCondition
	{
		get { return conditions.Count > 0 ? conditions[conditions.Count - 1] : ""; }
	}

	// takes in a directive line (#If, #ElseIf, #Else, #End If)
	public void ApplyDirective(string directive)
	{
		// Directive lines are matched by prefix, so "#ElseIf " must be tried before "#Else". An
		// #ElseIf, #Else or #End If with no open #If is ignored.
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
		// "#If DEBUG Then" gives "DEBUG". Without " Then" the trimmed rest is kept as it is.
		if (StringHelper.EndsWith(condition, " Then"))
			condition = condition.Substring(0, condition.Length - 5).TrimEnd();
		return condition;
	}

	public DirectiveState Clone
	{
		get
		{
			DirectiveState copy = (DirectiveState)MemberwiseClone();
			copy.conditions = new List<string>(conditions);
			return copy;
		}
	}
}
