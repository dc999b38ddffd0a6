internal static class CodeComments
{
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
}
