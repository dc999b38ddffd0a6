using System.Collections.Generic;

// a method being recorded against the methods already known: a method it overrides or hides in the base class is
// reached only through MyBase from now on, one of the same name in an enclosing type is shadowed
internal static class MethodShadowing
{
	/// <summary>
	/// Marks methods already recorded, never the incoming one. A method is hidden only when it is
	/// in the base class and has the same parameter count; otherwise a same-named method in an
	/// enclosing type is shadowed.
	/// </summary>
	public static void MarkHiddenAndShadowed(MemberConversionInfo method, Dictionary<string, List<MemberConversionInfo>> methodsByType)
	{
		string currentType = TypeScope.Instance.CurrentNamespace;
		string baseClass = TypeScope.Instance.BaseClassName;

		foreach (KeyValuePair<string, List<MemberConversionInfo>> entry in methodsByType)
		{
			// An empty base class name matches nothing. Otherwise the key matches either exactly
			// or as a qualified name ending in ".BaseName".
			bool isBase = baseClass.Length > 0 && (entry.Key == baseClass || StringHelper.EndsWith(entry.Key, "." + baseClass));
			bool isEnclosing = StringHelper.StartsWith(currentType, entry.Key + ".");

			if (!isBase && !isEnclosing)
			{
				continue;
			}

			foreach (MemberConversionInfo known in entry.Value)
			{
				// Only methods of the same name count; entries flagged as variables are never
				// marked.
				if (known.Signature.Name != method.Signature.Name || known.Signature.IsVariable)
				{
					continue;
				}

				// A base-class method with a different parameter count is left unmarked unless its
				// type also encloses the current one.
				if (isBase && known.Signature.ParameterCount == method.Signature.ParameterCount)
				{
					known.MarkHidden();
				}
				else if (isEnclosing)
				{
					known.MarkShadowed();
				}
			}
		}
	}
}
