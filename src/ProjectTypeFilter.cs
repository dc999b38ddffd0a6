using System.Collections.Generic;

// the type filter of the project's own types
internal sealed class ProjectTypeFilter : NonMemberFiltering
{
	public static ProjectTypeFilter Instance { get; } = new ProjectTypeFilter();

	// the type the previous GetTypeInfo found
	public TypeInfo PreviousTypeInfo { get; private set; }

	private ProjectTypeFilter()
	{
	}

	public void Reset()
	{
		PreviousTypeInfo = null;
		ResetFiltering();
	}

	/// <summary>
	/// a miss leaves PreviousTypeInfo as the last type found
	/// </summary>
	public TypeInfo GetTypeInfo(string name, int arity)
	{
		TypeInfo typeInfo = FindTypeInfo(name, arity);
		if (typeInfo != null)
			PreviousTypeInfo = typeInfo;
		return typeInfo;
	}

	// the members of the interface typeFullName, as positions of the type absName implementing it
	public void AddInterfaceMemberPositions(string typeFullName, string positionKey, string memberPrefix, string absName)
	{
		List<OmissibilityInfo> members;
		// an interface not known here adds no positions
		if (!OmissibilityInfosByNamespace.TryGetValue(typeFullName, out members))
			return;

		// empty parts drop out with their dots: key "N.Outer", prefix "Mid", absName "Impl" and
		// member "Run" give "N.Outer.Mid.Impl.Run"
		string qualifiedName = (positionKey.Length > 0 ? positionKey + "." : "") + (memberPrefix.Length > 0 ? memberPrefix + "." : "") + absName;
		foreach (OmissibilityInfo member in members)
			AddPosition(qualifiedName + "." + member.Seg0Info.Name);
	}

	// the known base types of the type, nearest first
	public IEnumerable<TypeInfo> GetBaseTypeInfos(TypeInfo typeInfo)
	{
		// base names not found among the project's types are skipped; the sequence is evaluated
		// lazily
		foreach (string baseName in typeInfo.BaseChain)
		{
			TypeInfo baseInfo = FindTypeInfoByFullName(baseName);
			if (baseInfo != null)
				yield return baseInfo;
		}
	}
}
