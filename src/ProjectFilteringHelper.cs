/*
 * Static helpers that send each type or member question first to ProjectTypeFilter and then to
 * DotNetTypeFilter, returning the first answer found. Before delegating, they normalise the text:
 * VB "(Of" arguments and C# generic arguments are cut off, and C++ "::" becomes ".". They also
 * hold small fixed tables of object and enum member names whose case rule follows the source
 * language. Some checks inspect the text around a type name, such as IsTypeOf and
 * IsExcludedProjectFile. The interface and base-type methods feed AddInheritedMembers with the
 * current member position from ProjectPositionHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ProjectFilteringHelper
{
	private readonly static HashSet<string> ObjectAndValueTypeMembers;

	private readonly static HashSet<string> EnumMembers;

	static ProjectFilteringHelper()
	{
		// VB identifiers are matched without regard to case; all other source languages match
		// exactly.
		var comparer = App.SourceIsVB ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

		ObjectAndValueTypeMembers = new HashSet<string>(comparer)
		{
			"GetType",
			"GetHashCode",
			"ToString",
			"ReferenceEquals",
			"Equals",
			"MemberwiseClone"
		};

		EnumMembers = new HashSet<string>(comparer)
		{
			"Clone",
			"GetObject",
			"MemberwiseClone"
		};
	}

	public static bool IsTypeOf(string copiedCode, string typeName, int foundPos)
	{
		if (App.SourceIsCSharp)
		{
			// A name used inside typeof( (C#) or GetType( (VB) is not counted as a type use here.
			if (StringHelper.EndsWith(copiedCode.Substring(0, foundPos).TrimEnd(), "typeof("))
				return false;
		}
		else if (App.SourceIsVB && StringHelper.EndsWith(copiedCode.Substring(0, foundPos).TrimEnd(), "GetType("))
		{
			return false;
		}

		int rightIndex = foundPos + typeName.Length;
		// Only a dot right after the name triggers the member check; the bound needs at least one
		// character after the dot.
		if (rightIndex + 1 < copiedCode.Length && copiedCode[rightIndex] == '.')
		{
			var memberName = IdentifierHelper.GetIdentifierAt(copiedCode, rightIndex + 1);
			if (App.SourceIsJava)
			{
				// For Java, forValue and valueOf make the result false even when they are called.
				if (memberName == "forValue" || memberName == "valueOf")
					return false;
			}

			// The character after the member name decides: a call or index keeps true, and so does
			// a member that ends the text. Example: in "Color.Red;" with foundPos 0, rightIndex is
			// 5, memberName is "Red" and index 9 holds ';', so the result is false;
			// "Color.ToString;" stays true because ToString is listed below.
			int parenthesisIndex = rightIndex + 1 + memberName.Length;
			if (parenthesisIndex < copiedCode.Length)
			{
				if (copiedCode[parenthesisIndex] != '(' && copiedCode[parenthesisIndex] != '[')
				{
					if (!App.SourceIsJava || ((memberName != "getValue") && (memberName != "compareTo")))
					{
						if (memberName != "HasFlag" && memberName != "HasValue" && memberName != "CompareTo" && memberName != "Equals" && memberName != "GetHashCode" && memberName != "GetType" && memberName != "GetTypeCode" && memberName != "ToString")
							return false;
					}
				}
			}
		}
		return true;
	}

	public static bool IsExcludedProjectFile(string path)
	{
		// Only backslash separators are matched, so build and IDE folders written with forward
		// slashes do not hit this check.
		if ((StringHelper.IndexOf(path, @"\bin\") > -1) || (StringHelper.IndexOf(path, @"\obj\") > -1) || (StringHelper.IndexOf(path, @"\.vs\") > -1))
			return true;

		var file = new System.IO.FileInfo(path);
		// Extensions are compared without regard to case, and the source project extension comes
		// from App.
		if (string.Equals(file.Extension, App.SourceProjectExtension, StringComparison.OrdinalIgnoreCase) || string.Equals(file.Extension, ".sln", StringComparison.OrdinalIgnoreCase) || string.Equals(file.Extension, ".suo", StringComparison.OrdinalIgnoreCase) || string.Equals(file.Extension, ".projitems", StringComparison.OrdinalIgnoreCase) || string.Equals(file.Extension, ".pdb", StringComparison.OrdinalIgnoreCase) || string.Equals(file.Extension, ".shproj", StringComparison.OrdinalIgnoreCase) || string.Equals(file.Extension, ".user", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		if (ProductNameHelper.IsConvertedProjectFile(path))
		{
			return true;
		}
		if (App.SourceIsVB && StringHelper.EndsWithIgnoreCase(path, "Application.myapp"))
		{
			return true;
		}
		return false;
	}

	public static List<TypeLuDefinition> GetTypeDefinitions(string copiedNamespaceName, int kindNumber, string identifier)
	{
		try
		{
			// An empty namespace leaves just the identifier, e.g. "" and "List" give "List"; "Sys"
			// and "List" give "Sys.List".
			var copiedFullName = (copiedNamespaceName.Length > 0 ? (copiedNamespaceName + ".") : "") + identifier;

			// Project types win over .NET types, and the two DotNetTypeFilter lookups are tried in
			// order; any exception turns into null.
			TypeInfo copiedInfo; if ((copiedInfo = ProjectTypeFilter.Instance.FindTypeInfo(copiedFullName, kindNumber)) != null) return copiedInfo.TypeDefs;
			if (DotNetTypeFilter.Instance.GetTypeDefinitions(copiedFullName, kindNumber, out var copiedNet) == true) return copiedNet;
			if (DotNetTypeFilter.Instance.GetTypeDefinitionsDotNet(copiedFullName, kindNumber, out var copiedDefs) == true) return copiedDefs;
		}
		catch
		{
			return null;
		}
		return null;
	}

	public static bool IsOmissibleNamespace(string copiedNamespaceName, out bool includeOnlyTypes)
	{
		bool incOnlyTypesFound;
		// The project filter is asked first, and its includeOnlyTypes value is used whenever it
		// answers true.
		if (ProjectTypeFilter.Instance.IsOmissibleDotNetInterfaceOrClass(copiedNamespaceName, out incOnlyTypesFound) == true)
		{
			includeOnlyTypes = incOnlyTypesFound;
			return true;
		}
		else if (DotNetTypeFilter.Instance.IsOmissibleDotNetInterfaceOrClass(copiedNamespaceName, out incOnlyTypesFound) == true)
		{
			includeOnlyTypes = incOnlyTypesFound;
			return true;
		}

		includeOnlyTypes = false;
		return false;
	}

	public static bool HasMemberChanges(string copiedCode, int foundPos)
	{
		// Namespace members never have member changes, so the lookup is skipped for them.
		if (CodeLookupHelper.IsNamespaceMember(copiedCode)) return false;

		if (App.SourceIsVB)
		{
			// VB generic arguments are cut off, e.g. "List(Of Integer)" becomes "List", so the
			// word before the end is the bare type name.
			int ofIndex = StringHelper.IndexOfIgnoreCase(copiedCode, "(Of ");
			if (ofIndex > -1)
				copiedCode = copiedCode.Substring(0, ofIndex).TrimEnd();
		}
		else if (App.SourceIsCSharp)
		{
			GenericArgsHelper.RemoveGenericTypeArgs(ref copiedCode);

		}
		// Both filters key their groups by this identifier, and the trimmed copiedCode is the text
		// they match on.
		var identifier = IdentifierHelper.GetWordBefore(copiedCode, -1);

		if (ProjectTypeFilter.Instance.HasMemberChanges(copiedCode, identifier, foundPos)) return true;
		if (DotNetTypeFilter.Instance.HasMemberChanges(copiedCode, identifier, foundPos)) return true;

		return false;
	}

	/// <summary>
	/// Same trimming as HasMemberChanges but without the namespace-member check; the project
	/// filter's list wins over the .NET one.
	/// </summary>
	public static IReadOnlyList<MemberChangeProperties> GetMemberChanges(string copiedCode, int foundPos)
	{
		if (App.SourceIsVB)
		{
			int ofIndex = StringHelper.IndexOfIgnoreCase(copiedCode, "(Of ");
			if (ofIndex > -1)
				copiedCode = copiedCode.Substring(0, ofIndex).TrimEnd();
		}
		else if (App.SourceIsCSharp)
		{
			GenericArgsHelper.RemoveGenericTypeArgs(ref copiedCode);
		}
		var identifier = IdentifierHelper.GetWordBefore(copiedCode, -1);

		var memberChanges = ProjectTypeFilter.Instance.GetMemberChanges(copiedCode, identifier, foundPos);
		if (memberChanges != null)
			return memberChanges;

		memberChanges = DotNetTypeFilter.Instance.GetMemberChanges(copiedCode, identifier, foundPos);
		if (memberChanges != null)
			return memberChanges;

		return null;
	}

	public static bool EndsWithEnumMemberCall(string copiedCode)
	{
		foreach (var member in EnumMembers)
		{
			// Tests each enum member name followed by "()" against the end of the code, e.g.
			// "x.Clone()" matches.
			if (StringHelper.EndsWithAt(copiedCode, copiedCode.Length - 1, member + "()", false, true) == true)
				return true;
		}
		return false;
	}

	public static bool IsEnumMember(string copiedCode)
	{
		return EnumMembers.Contains(copiedCode);
	}

	public static bool IsObjectOrValueTypeMember(string copiedCode)
	{
		return ObjectAndValueTypeMembers.Contains(copiedCode);
	}

	public static bool IsDictionaryType(string copiedNamespaceName)
	{
		// Exact, case-sensitive match on these eight names only; a name with generic arguments or
		// another namespace does not match.
		switch (copiedNamespaceName)
		{
			case "Dictionary":
			case "System.Collections.Generic.Dictionary":
			case "IReadOnlyDictionary":
			case "System.Collections.Generic.IReadOnlyDictionary":
			case "IDictionary":
			case "System.Collections.Generic.IDictionary":
			case "SortedDictionary":
			case "System.Collections.Generic.SortedDictionary":
				return true;
		}
		return false;
	}

	public static bool IsDotNetStruct(string absComponentsName)
	{
		if (App.SourceIsCPlusPlus)
		{
			// Turns C++ scope separators into dots, e.g. "System::Int32" becomes "System.Int32",
			// before the filters look the name up.
			absComponentsName = absComponentsName.Replace(@"::", ".");
		}

		if (ProjectTypeFilter.Instance.IsDotNetStruct(absComponentsName) == true)
			return true;
		else if (DotNetTypeFilter.Instance.IsDotNetStruct(absComponentsName) == true)
			return true;

		return false;
	}

	public static bool IsOmissibleProjectNamespace(string absComponentsName)
	{
		if (App.SourceIsCPlusPlus)
		{
			absComponentsName = absComponentsName.Replace(@"::", ".");
		}

		if (ProjectTypeFilter.Instance.IsOmissibleProjectNamespace(absComponentsName) == true)
			return true;
		else if (DotNetTypeFilter.Instance.IsOmissibleProjectNamespace(absComponentsName) == true)
			return true;

		return false;
	}

	public static bool IsOmissibleProjectNamespace(string absComponentsName, out string omissibleProjectNameSpace)
	{
		if (App.SourceIsCPlusPlus)
		{
			absComponentsName = absComponentsName.Replace(@"::", ".");
		}

		// The out value is whatever the filter that answered last set; when both return false it
		// holds the .NET filter's value.
		if (ProjectTypeFilter.Instance.IsOmissibleProjectNamespace(absComponentsName, out omissibleProjectNameSpace))
		{
			return true;
		}
		else if (DotNetTypeFilter.Instance.IsOmissibleProjectNamespace(absComponentsName, out omissibleProjectNameSpace))
		{
			return true;
		}

		return false;
	}

	public static void UpdateMemberChangesNamespace(string copiedCode, string srcNameSpaceComponentsName, int foundPos)
	{
		// The null check covers the case where no changes were found for the code, and the loop
		// then sets the namespace on each change.
		var memberChanges = ExtensionMethods.CopyList<MemberChangeProperties>(GetMemberChanges(copiedCode, foundPos), null);
		if (memberChanges != null)
		{
			foreach (var m in memberChanges)
				m.SetFieldNamespace(srcNameSpaceComponentsName);
		}
	}

	public static void FilterInterfaceMembers(string copiedNamespaceName, string namespaceComponentsName, string genArgsString)
	{
		// If the previous TypeName is not an interface, then no member filtering is needed
		var prevTypeInfo = ProjectTypeFilter.Instance.PreviousTypeInfo;
		if ((prevTypeInfo == null) || (prevTypeInfo.TypeKind != TypeOrNamespaceType.InterfaceType))
			return;

		if (prevTypeInfo.AbsName == namespaceComponentsName)
			return;

		// The generic argument count picks the type definition level, and an empty argument string
		// means level 0.
		int identLevel = (genArgsString.Length > 0 ? GenericArguments.CountTypeArguments(genArgsString) : 0);
		var typeInfo = ProjectTypeFilter.Instance.GetTypeInfo(copiedNamespaceName, identLevel);
		if (typeInfo == null)
			return;

		var member = ProjectPositionHelper.Instance.MemberPosCharKey;
		var omissibleIfaceMemberPrefix = ProjectPositionHelper.Instance.OmissibleIfaceMemberPrefix;
		// Positions are recorded before the inherited members are added, and both use the same
		// member key and prefix from ProjectPositionHelper.
		ProjectTypeFilter.Instance.AddInterfaceMemberPositions(typeInfo.FullName, member, omissibleIfaceMemberPrefix, prevTypeInfo.AbsName);

		// A null base chain makes AddInheritedMembers check the type definition at count 0.
		ProjectTypeFilter.Instance.AddInheritedMembers(typeInfo.FullName, null, prevTypeInfo.AbsName, prevTypeInfo.HighestDerivationIndex, omissibleIfaceMemberPrefix, member);
	}

	public static void AddBaseTypeMembers(TypeInfo extensionTypeInfo)
	{
		if (extensionTypeInfo == null)
			return;

		if (extensionTypeInfo.TypeKind == TypeOrNamespaceType.InterfaceType)
			return;

		bool majorTypeDef = true;
		foreach (var typeInfo in ProjectTypeFilter.Instance.GetBaseTypeInfos(extensionTypeInfo))
		{
			// Only the first base type returned passes its BaseChain; each later one passes null.
			var majorBaseChain = (majorTypeDef == true ? typeInfo.BaseChain : null);
			if (majorTypeDef == true)
				majorTypeDef = false;

			ProjectTypeFilter.Instance.AddInheritedMembers(typeInfo.FullName, majorBaseChain, extensionTypeInfo.AbsName, extensionTypeInfo.HighestDerivationIndex, ProjectPositionHelper.Instance.OmissibleIfaceMemberPrefix, ProjectPositionHelper.Instance.MemberPosCharKey);
		}
	}
}
