/*
 * Tracks, per filtering run, two kinds of positional data: positions recorded under the current
 * namespace, and member changes grouped by member key, level and namespace. Both read the shared
 * ProjectPositionHelper state at the moment of each call. It also answers omissibility questions
 * by combining lookups from TypeFilteringBase with the file-name flags those lookups return.
 * AddInheritedMembers copies a base type's resource and omissibility entries into the current
 * namespace's lists so that inherited members are filtered like declared ones. ResetFiltering must
 * run before a new run so that entries left from the previous one are gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class NonMemberFiltering : TypeFilteringBase
{
	/// <summary>
	/// Keyed by the member key current when AddMemberChange ran; each list holds at most one group
	/// per (level, namespace) pair, because AddMemberChange reuses a matching group rather than
	/// adding another.
	/// </summary>
	private readonly Dictionary<string, List<MemberChangeGroup>> MemberChangeGroups = new Dictionary<string, List<MemberChangeGroup>>();
	/// <summary>
	/// Keyed by the namespace that was current when AddPosition ran; a position added twice under
	/// one namespace is stored twice.
	/// </summary>
	private readonly Dictionary<string, List<string>> AbsNamespaceToPositions = new Dictionary<string, List<string>>();

	protected void ResetFiltering()
	{
		MemberChangeGroups.Clear();
		AbsNamespaceToPositions.Clear();

		// Runs after the clears so that positions it loads are not wiped by them.
		LoadExtractedPositions();
	}

	public bool IsDotNetStruct(string name)
	{
		// An unqualified name returns false without any lookup; a qualified one is a struct only
		// when its type definition is found and its kind is DotNetStructType.
		if (IdentifierHelper.IsQualifiedName(name))
			return (GetTypeDefsAbsName(name, out var typeInfo) && typeInfo.TypeKind == TypeOrNamespaceType.DotNetStructType);
		else
			return false;
	}

	public void AddPosition(string position)
	{
		var namespaceName = ProjectPositionHelper.Instance.CurrentNamespace;

		if (!AbsNamespaceToPositions.ContainsKey(namespaceName))
			AbsNamespaceToPositions.Add(namespaceName, new List<string>());

		AbsNamespaceToPositions[namespaceName].Add(position);
	}

	public bool GetCopiedPositions(string position, out List<string> copiedPositions)
	{
		// CodeLookupHelper.FindValue does the match against the namespace-keyed map; a null result
		// becomes false with a null list.
		copiedPositions = CodeLookupHelper.FindValue<List<string>>(position, AbsNamespaceToPositions);
		return copiedPositions != null;
	}

	public bool IsOmissibleResource(string extHintPath)
	{
		// Either file-name flag being set makes the resource non-omissible, even when the returned
		// info says it is omissible.
		var resourceOmissibilityInfo = GetResourceOmissibilityInfo(extHintPath, out var fileNameFoundForProj, out var fileNameNotFoundForProj);
		if (fileNameFoundForProj || fileNameNotFoundForProj)
			return false;

		if ((resourceOmissibilityInfo != null) && resourceOmissibilityInfo.IsOmissibleResource)
			return true;

		return false;
	}

	public bool IsOmissibleToProject(string absComponentsName)
	{
		var omissibilityInfo = GetOmissibilityInfo(absComponentsName);
		return omissibilityInfo != null && omissibilityInfo.Seg0Info.IsOmissibleToProject;
	}

	public bool IsOmissibleToProject(string absComponentsName, out OmissibilityInfo omissibilityInfo)
	{
		// On a false result the out value is reset to null, so callers get an info object only
		// when the name is omissible.
		omissibilityInfo = GetOmissibilityInfo(absComponentsName);
		if (omissibilityInfo != null && omissibilityInfo.Seg0Info.IsOmissibleToProject)
			return true;

		omissibilityInfo = null;
		return false;
	}

	public bool IsOmissibleDotNetInterfaceOrClass(string absComponentsName)
	{
		// The true argument and the two file-name flags behave as in IsOmissibleResource: either
		// flag forces false before the info is checked.
		var omissibilityInfo = GetDotNetOmissibilityInfo(absComponentsName, true, out var fileNameFoundForProj, out var fileNameNotFoundForProj);

		if (fileNameFoundForProj || fileNameNotFoundForProj)
			return false;

		return omissibilityInfo != null && omissibilityInfo.Seg0Info.IsOmissibleToProject;
	}

	public bool IsOmissibleDotNetInterfaceOrClass(string absComponentsName, out bool omitOnlyTypes)
	{
		omitOnlyTypes = false;

		var omissibilityInfo = GetDotNetOmissibilityInfo(absComponentsName, true, out var fileNameFoundForProj, out var fileNameNotFoundForProj);

		if (fileNameFoundForProj || fileNameNotFoundForProj)
			return false;

		if ((omissibilityInfo != null) && omissibilityInfo.Seg0Info.IsOmissibleToProject)
		{
			// omitOnlyTypes is copied only on success; every false return leaves it false.
			omitOnlyTypes = omissibilityInfo.IncOnlyTypes;
			return true;
		}
		else
			return false;
	}

	public bool IsOmissibleDotNetInterfaceOrClass(string absComponentsName, out bool omitOnlyTypes, out string lvl0MemberAbsSymbolKey)
	{
		omitOnlyTypes = false;
		// Both outs start at false and an empty string, and they keep those values on every false
		// return.
		lvl0MemberAbsSymbolKey = "";

		var omissibilityInfo = GetDotNetOmissibilityInfo(absComponentsName, true, out var fileNameFoundForProj, out var fileNameNotFoundForProj);

		if (fileNameFoundForProj || fileNameNotFoundForProj)
			return false;

		if ((omissibilityInfo != null) && omissibilityInfo.Seg0Info.IsOmissibleToProject)
		{
			omitOnlyTypes = omissibilityInfo.IncOnlyTypes;
			lvl0MemberAbsSymbolKey = omissibilityInfo.Lvl0Member.AbsSymbolKey;
			return true;
		}
		else
			return false;
	}

	public void AddMemberChange(int startIndex, int endIndex, string memberName, string memberCode, bool isShared)
	{
		// The key, level and namespace all come from ProjectPositionHelper's current state, so
		// this must be called while the position helper still points at the member being changed.
		var memberKey = ProjectPositionHelper.Instance.GetCurrentMemberKey();
		MemberChangeGroup group = null;
		List<MemberChangeGroup> groups;
		if (MemberChangeGroups.TryGetValue(memberKey, out groups))
		{
			foreach (var existingGroup in groups)
			{
				if (existingGroup.Level == ProjectPositionHelper.Instance.CurrentLevel && existingGroup.NamespaceName == ProjectPositionHelper.Instance.CurrentNamespace)
				{
					group = existingGroup;
					break;
				}
			}
		}
		else
			MemberChangeGroups.Add(memberKey, new List<MemberChangeGroup>());

		// Reached with null when the key is new or when no group matches the current level and
		// namespace; the new group is added to the list created above or to the existing one.
		if (group == null)
		{
			group = new MemberChangeGroup(ProjectPositionHelper.Instance.CurrentNamespace, ProjectPositionHelper.Instance.CurrentLevel);
			MemberChangeGroups[memberKey].Add(group);
		}

		int lineIndex, columnIndex;
		// Only the line index found for memberCode is stored in the change record.
		ProjectPositionHelper.Instance.FindPosition(memberCode, "", out lineIndex, out columnIndex);
		group.AddMemberChange(new MemberChangeProperties(memberName, startIndex, endIndex, memberCode, lineIndex, isShared, false));
	}

	public bool HasMemberChanges(string copiedCode, string identifier, int foundPos)
	{
		List<MemberChangeGroup> groups;
		// True only when groups exist for the identifier and CodeLookupHelper finds one that
		// matches the copied code at foundPos.
		return MemberChangeGroups.TryGetValue(identifier, out groups) && CodeLookupHelper.FindValue<MemberChangeGroup>(copiedCode, foundPos, groups) != null;
	}

	public IReadOnlyList<MemberChangeProperties> GetMemberChanges(string copiedCode, string identifier, int foundPos)
	{
		List<MemberChangeGroup> groups;
		if (MemberChangeGroups.TryGetValue(identifier, out groups))
		{
			var group = CodeLookupHelper.FindValue<MemberChangeGroup>(copiedCode, foundPos, groups);
			if (group != null)
				return group.MemberChanges;
		}
		// Null means either no groups for the identifier or no matching group; callers cannot tell
		// the two apart.
		return null;
	}

	public IReadOnlyList<MemberChangeProperties> GetMemberChangesForCode(string copiedCode, int foundPos)
	{
		// The identifier is the word before the end of copiedCode, so the code must end with the
		// type name used as the key.
		var identifier = IdentifierHelper.GetWordBefore(copiedCode, -1);
		List<MemberChangeGroup> groups;
		if (MemberChangeGroups.TryGetValue(identifier, out groups))
		{
			var group = CodeLookupHelper.FindValue<MemberChangeGroup>(copiedCode, foundPos, groups);
			if (group != null)
				return group.MemberChanges;
		}
		return null;
	}

	public void AddInheritedMembers(string typeFullName, IReadOnlyList<string> baseChain, string absName, int derivationIndex, string memberPrefix, string positionKey)
	{
		int baseChainCount = (baseChain == null ? 0 : baseChain.Count);
		// Returns without adding anything unless a type definition exists for typeFullName at the
		// base-chain count; a null chain counts as 0.
		if (!GetTypeDefsAbsName(typeFullName, baseChainCount))
			return;

		var namespaceName = ProjectPositionHelper.Instance.CurrentNamespace;

		List<ResourceOmissibilityInfo> resourceInfos;
		if (ResourceInfosByNamespace.TryGetValue(typeFullName, out resourceInfos))
		{
			foreach (var resourceInfo in resourceInfos)
			{
				// Dotted join that skips empty parts, e.g. positionKey "P", memberPrefix "" and
				// absName "Foo" give "P.Foo"; all three given gives "P.M.Foo".
				var qualifiedName = (positionKey.Length > 0 ? positionKey + "." : "") + (memberPrefix.Length > 0 ? memberPrefix + "." : "") + absName;
				var inheritedInfo = ResourceOmissibilityInfo.CreateInherited(resourceInfo, absName, derivationIndex, qualifiedName, typeFullName);
				// Interface members go only into the namespace list; other members that are not
				// overrides also go into the by-name index; overrides are not copied.
				if (resourceInfo.IsInterfaceMember)
				{
					inheritedInfo.MarkInherited();
					List<ResourceOmissibilityInfo> namespaceInfos;
					if (ResourceInfosByNamespace.TryGetValue(namespaceName, out namespaceInfos))
					{
						if (!namespaceInfos.Contains(inheritedInfo))
							namespaceInfos.Add(inheritedInfo);
					}
					else
						ResourceInfosByNamespace.Add(namespaceName, new List<ResourceOmissibilityInfo> { inheritedInfo });
				}
				else if (!resourceInfo.IsOverride)
				{
					inheritedInfo.MarkInherited();
					if (!ResourceInfosByNamespace.ContainsKey(namespaceName))
						ResourceInfosByNamespace.Add(namespaceName, new List<ResourceOmissibilityInfo>());
					if (!ResourceInfosByNamespace[namespaceName].Contains(inheritedInfo))
						ResourceInfosByNamespace[namespaceName].Add(inheritedInfo);

					List<ResourceOmissibilityInfo> nameInfos;
					if (ResourceInfosByName.TryGetValue(inheritedInfo.Name, out nameInfos))
						nameInfos.Add(inheritedInfo);
					else
						ResourceInfosByName.Add(inheritedInfo.Name, new List<ResourceOmissibilityInfo> { inheritedInfo });
				}
			}
		}

		List<OmissibilityInfo> existingInfos;
		List<OmissibilityInfo> currentNamespaceInfos;
		// Taking a copy of the current namespace list before the loop means entries added by this
		// loop are not compared as duplicates of later ones.
		if (OmissibilityInfosByNamespace.TryGetValue(namespaceName, out currentNamespaceInfos))
			existingInfos = new List<OmissibilityInfo>(currentNamespaceInfos);
		else
			existingInfos = null;

		List<OmissibilityInfo> typeInfos;
		if (OmissibilityInfosByNamespace.TryGetValue(typeFullName, out typeInfos))
		{
			foreach (var info in typeInfos)
			{
				// Hidden, overriding and shadowed base members are never inherited.
				if (info.Seg0Info.IsHidden || info.IsOverride || info.IsShadowed)
					continue;

				if (existingInfos != null)
				{
					bool alreadyPresent = false;
					foreach (var existingInfo in existingInfos)
					{
						// A member with the same kind, name and matching signature is treated as
						// already present: the existing entry records this type as an inheriting
						// type, and no new entry is made.
						if (existingInfo.Seg0Info.MemberKind == info.Seg0Info.MemberKind && existingInfo.Seg0Info.Name == info.Seg0Info.Name && SignaturesMatch(existingInfo.Signature, info.Signature))
						{
							alreadyPresent = true;
							if (!existingInfo.InheritingTypes.Contains(typeFullName))
								existingInfo.InheritingTypes.Add(typeFullName);
							break;
						}
					}
					if (alreadyPresent)
						continue;
				}

				var qualifiedName = (positionKey.Length > 0 ? positionKey + "." : "") + (memberPrefix.Length > 0 ? memberPrefix + "." : "") + absName;
				var inheritedInfo = OmissibilityInfo.CreateInherited(info, absName, derivationIndex, qualifiedName, typeFullName);
				if (info.IsInterfaceMember)
				{
					// Pending entries are marked inherited before UpdateKey, so the key is
					// computed from the inherited state.
					if (inheritedInfo.IsPending)
						inheritedInfo.MarkInherited();
					inheritedInfo.UpdateKey();

					if (!OmissibilityInfosByNamespace.ContainsKey(namespaceName))
						OmissibilityInfosByNamespace.Add(namespaceName, new List<OmissibilityInfo>());
					if (!OmissibilityInfosByNamespace[namespaceName].Contains(inheritedInfo))
						OmissibilityInfosByNamespace[namespaceName].Add(inheritedInfo);
				}
				else
				{
					if (inheritedInfo.IsPending)
						inheritedInfo.MarkInherited();
					inheritedInfo.UpdateKey();

					List<OmissibilityInfo> namespaceInfos;
					if (OmissibilityInfosByNamespace.TryGetValue(namespaceName, out namespaceInfos))
					{
						if (!namespaceInfos.Contains(inheritedInfo))
							namespaceInfos.Add(inheritedInfo);
					}
					else
						OmissibilityInfosByNamespace.Add(namespaceName, new List<OmissibilityInfo> { inheritedInfo });

					// The by-name index has no duplicate check, unlike the namespace list above,
					// which is checked with Contains.
					List<OmissibilityInfo> nameInfos;
					if (OmissibilityInfosByName.TryGetValue(inheritedInfo.Seg0Info.Name, out nameInfos))
						nameInfos.Add(inheritedInfo);
					else
						OmissibilityInfosByName.Add(inheritedInfo.Seg0Info.Name, new List<OmissibilityInfo> { inheritedInfo });
				}
			}
		}
	}
}
