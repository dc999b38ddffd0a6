using System.Collections.Generic;

// calls of members that have overloads, matched to one overload by hand
internal static class Manual
{
	// whether a call's arguments fall outside this overload, so that another overload is meant: more arguments than
	// parameters without a ParamArray, a required parameter left without argument, or an out or ref argument where
	// the parameter is passed by value (or a plain argument where it is passed by reference)
	public static bool Is_Outlined_Call(string[] arguments, MemberSignature parameters, IReadOnlyList<VariableInfo> method_parameters)
	{
		// more arguments than parameters fit only with a ParamArray: 3 arguments for 2 parameters
		// without one means another overload
		if (arguments.Length > parameters.ParameterCount && !parameters.HasParamArray)
		{
			return true;
		}

		for (int i = 0; i < method_parameters.Count; i++)
		{
			if (i >= arguments.Length)
			{
				// a parameter without an argument is allowed only when it has a default value or
				// is the params parameter
				if (!method_parameters[i].HasDefaultValue && !method_parameters[i].IsParams)
				{
					return true;
				}
				continue;
			}

			bool byReferenceArgument = StringHelper.StartsWith(arguments[i], CSharpKeywords.Out + " ") || StringHelper.StartsWith(arguments[i], CSharpKeywords.Ref + " ");
			// an argument written "out x" or "ref x" must meet a ByRef or Out parameter, and a
			// plain argument a parameter passed by value
			if (byReferenceArgument != (method_parameters[i].IsByRef || method_parameters[i].IsOut))
			{
				return true;
			}
		}

		return false;
	}
}
