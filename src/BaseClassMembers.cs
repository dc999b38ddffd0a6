// the base class and interfaces of the user type being scanned, recorded in the scan of user base-class members, so that
// members a type inherits are found through it
internal static class BaseClassMembers
{
	// the interfaces of the type's base class, when that base class is a type of the code being converted, become the
	// type's own too (a derived type implements what its base implements)
	public static void AddFromType(ProjectType type)
	{
		if (type == null || type.BaseClass == null)
		{
			return;
		}

		ProjectType baseType;
		// A type that resolves to itself as its base is skipped. Only one level is copied: the
		// base's own base reaches this type only through what the base's list already holds.
		if (UserSymbolTracker.Instance.IsKnownType(type.BaseClass.BaseName, type.BaseClass.TypeArgumentCount, out baseType) && baseType != type)
		{
			foreach (InterfaceWithType implementedInterface in baseType.Interfaces)
			{
				type.AddInterface(implementedInterface);
			}
		}
	}

	public static void AddBaseClass(string baseClass, string typeArguments, int arity)
	{
		// The name is stored without its alias qualifier, and its mangled form is built from that
		// name and the given arity.
		string name = ExpressionHelper.RemoveAliasQualifier(baseClass);
		UserSymbolTracker.Instance.CurrentType.SetBaseClass(name, TypeNameMangler.GetMangledName(name, arity), typeArguments);
	}

	public static void AddInterface(string name, string baseName, string typeArguments)
	{
		// Here the arity is counted from the written type argument list rather than passed in.
		UserSymbolTracker.Instance.CurrentType.AddInterface(new InterfaceWithType(baseName, name, TypeNameMangler.GetMangledName(baseName, GenericArguments.CountTypeArguments(typeArguments)), typeArguments));
	}
}
