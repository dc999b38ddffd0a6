using System.Collections.Generic;

// a method being recorded against the methods already known: a method it overrides or hides in the base class is
// reached only through MyBase from now on, one of the same name in an enclosing type is shadowed
internal static class _g2440
{
	public static void Copyright_LorriVik_g2441(MemberConversionInfo method, Dictionary<string, List<MemberConversionInfo>> methodsByType)
	{
		string currentType = TypeScope.Instance.CurrentNamespace;
		string baseClass = TypeScope.Instance.BaseClassName;

		foreach (KeyValuePair<string, List<MemberConversionInfo>> entry in methodsByType)
		{
			bool isBase = baseClass.Length > 0 && (entry.Key == baseClass || StringHelper.EndsWith(entry.Key, "." + baseClass));
			bool isEnclosing = StringHelper.StartsWith(currentType, entry.Key + ".");

			if (!isBase && !isEnclosing)
			{
				continue;
			}

			foreach (MemberConversionInfo known in entry.Value)
			{
				if (known.Signature._g550 != method.Signature._g550 || known.Signature._g552)
				{
					continue;
				}

				if (isBase && known.Signature.Copyright_LorriVik_g556 == method.Signature.Copyright_LorriVik_g556)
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
