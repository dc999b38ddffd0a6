using System.Collections.Generic;
using System.IO;

// the types a filter knows and the names of their members; a name is "omissible" where the code may leave out the type that
// qualifies it: the members of a VB module (a type with StandardModuleAttribute) are reached without the module's name
internal abstract class TypeFilteringBase
{
	protected readonly object Sync = new object();
	private readonly Dictionary<string, List<TypeInfo>> typeInfos = new Dictionary<string, List<TypeInfo>>();
	private readonly HashSet<string> namespaceNames = new HashSet<string>();
	private readonly List<OmissibilityInfo> extractedInfos = new List<OmissibilityInfo>();
	private readonly Dictionary<OmissibilityInfo, string> extractedInfoTypes = new Dictionary<OmissibilityInfo, string>();

	// member names by the full name of the type (or namespace) that holds them, and by the member name
	protected readonly Dictionary<string, List<OmissibilityInfo>> OmissibilityInfosByNamespace = new Dictionary<string, List<OmissibilityInfo>>();
	protected readonly Dictionary<string, List<OmissibilityInfo>> OmissibilityInfosByName = new Dictionary<string, List<OmissibilityInfo>>();
	protected readonly Dictionary<string, List<ResourceOmissibilityInfo>> ResourceInfosByNamespace = new Dictionary<string, List<ResourceOmissibilityInfo>>();
	protected readonly Dictionary<string, List<ResourceOmissibilityInfo>> ResourceInfosByName = new Dictionary<string, List<ResourceOmissibilityInfo>>();

	protected void AddTypeInfo(TypeInfo typeInfo)
	{
		lock (Sync)
		{
			List<TypeInfo> infos;
			if (!typeInfos.TryGetValue(typeInfo.AbsName, out infos))
			{
				infos = new List<TypeInfo>();
				typeInfos.Add(typeInfo.AbsName, infos);
			}
			infos.Add(typeInfo);

			int dot = typeInfo.AbsName.LastIndexOf('.');
			while (dot > 0)
			{
				// Every dot-separated prefix is a namespace: "A.B.C" adds "A.B" and then "A". The
				// dot > 0 test keeps the next LastIndexOf from starting at -1, and a leading dot
				// from adding "".
				namespaceNames.Add(typeInfo.AbsName.Substring(0, dot));
				dot = typeInfo.AbsName.LastIndexOf('.', dot - 1);
			}
		}
	}

	// a member (or type) name read from a type definition: kept, so that each reset of the filter starts from them
	protected void AddExtractedInfo(string holderFullName, OmissibilityInfo info)
	{
		lock (Sync)
		{
			extractedInfos.Add(info);
			// Each info object can be added only once, because Dictionary.Add throws on a repeated
			// key.
			extractedInfoTypes.Add(info, holderFullName);
			AddInfo(holderFullName, info);
		}
	}

	/// <summary>
	/// Takes no lock of its own; both callers already hold Sync.
	/// </summary>
	private void AddInfo(string holderFullName, OmissibilityInfo info)
	{
		List<OmissibilityInfo> infos;
		if (!OmissibilityInfosByNamespace.TryGetValue(holderFullName, out infos))
			OmissibilityInfosByNamespace.Add(holderFullName, infos = new List<OmissibilityInfo>());
		infos.Add(info);

		if (!OmissibilityInfosByName.TryGetValue(info.Seg0Info.Name, out infos))
			OmissibilityInfosByName.Add(info.Seg0Info.Name, infos = new List<OmissibilityInfo>());
		infos.Add(info);
	}

	// drops what the conversion added (inherited members) and goes back to the names read from the type definitions
	protected void LoadExtractedPositions()
	{
		lock (Sync)
		{
			OmissibilityInfosByNamespace.Clear();
			OmissibilityInfosByName.Clear();
			ResourceInfosByNamespace.Clear();
			ResourceInfosByName.Clear();
			// Refills in the order the names were added, so first-match lookups give the same
			// result after a reset. The resource maps stay empty.
			foreach (OmissibilityInfo info in extractedInfos)
				AddInfo(extractedInfoTypes[info], info);
		}
	}

	public TypeInfo FindTypeInfo(string absName, int arity)
	{
		lock (Sync)
		{
			List<TypeInfo> infos;
			if (typeInfos.TryGetValue(absName, out infos))
			{
				foreach (TypeInfo info in infos)
				{
					if (info.Arity == arity)
						return info;
				}
			}
			return null;
		}
	}

	// a type by its full name with arity ("System.Collections.Generic.List`1")
	protected TypeInfo FindTypeInfoByFullName(string fullName)
	{
		// "List`1" gives "List" with arity 1. A name with no backtick, or with a non-numeric
		// suffix, is looked up whole with arity 0.
		int tick = fullName.LastIndexOf('`');
		int arity;
		if (tick > -1 && int.TryParse(fullName.Substring(tick + 1), out arity))
			return FindTypeInfo(fullName.Substring(0, tick), arity);
		return FindTypeInfo(fullName, 0);
	}

	// the types of a simple name ("List") and arity, in whatever namespace
	public List<TypeInfo> FindTypeInfosBySimpleName(string name, int arity)
	{
		List<TypeInfo> found = new List<TypeInfo>();
		lock (Sync)
		{
			foreach (KeyValuePair<string, List<TypeInfo>> entry in typeInfos)
			{
				// Matching on "." + name keeps "List" from matching "MyList". A key equal to the
				// name is a type in no namespace.
				if (entry.Key == name || entry.Key.EndsWith("." + name, System.StringComparison.Ordinal))
				{
					foreach (TypeInfo info in entry.Value)
					{
						if (info.Arity == arity)
							found.Add(info);
					}
				}
			}
		}
		return found;
	}

	public bool IsNamespace(string name)
	{
		lock (Sync)
		{
			return namespaceNames.Contains(name);
		}
	}

	// the type of the name, whatever its arity
	protected bool GetTypeDefsAbsName(string absName, out TypeInfo typeInfo)
	{
		lock (Sync)
		{
			List<TypeInfo> infos;
			// A list in typeInfos is only created alongside its first entry, so it is never empty;
			// [0] is the first type added under the name.
			typeInfo = (typeInfos.TryGetValue(absName, out infos) ? infos[0] : null);
			return typeInfo != null;
		}
	}

	// whether a type of the full name is known with at least baseChainCount base types
	protected bool GetTypeDefsAbsName(string typeFullName, int baseChainCount)
	{
		lock (Sync)
		{
			// Scans every known type, since the map is keyed by AbsName, not FullName.
			foreach (List<TypeInfo> infos in typeInfos.Values)
			{
				foreach (TypeInfo info in infos)
				{
					if (info.FullName == typeFullName && info.BaseChain.Count >= baseChainCount)
						return true;
				}
			}
			return false;
		}
	}

	// the name with its holder ("Namespace.Module.Member"), found by its last segment
	protected OmissibilityInfo GetOmissibilityInfo(string absComponentsName)
	{
		lock (Sync)
		{
			List<OmissibilityInfo> infos;
			// With no dot, dot is -1 and the whole name is used as the member name.
			int dot = absComponentsName.LastIndexOf('.');
			if (OmissibilityInfosByName.TryGetValue(absComponentsName.Substring(dot + 1), out infos))
			{
				foreach (OmissibilityInfo info in infos)
				{
					if (info.Lvl0Member.AbsSymbolKey == absComponentsName)
						return info;
				}
			}
			return null;
		}
	}

	// as GetOmissibilityInfo, for a .NET name: the project's own declaration of the name (found), or a project namespace
	// that the name is in without being declared there (not found), takes precedence over it
	protected OmissibilityInfo GetDotNetOmissibilityInfo(string absComponentsName, bool includeTypes, out bool fileNameFoundForProj, out bool fileNameNotFoundForProj)
	{
		fileNameFoundForProj = false;
		fileNameNotFoundForProj = false;
		// The project filter itself skips these checks so that it does not compare against itself.
		if (this != ProjectTypeFilter.Instance)
		{
			TypeInfo projectType;
			fileNameFoundForProj = ProjectTypeFilter.Instance.GetTypeDefsAbsName(absComponentsName, out projectType) || ProjectTypeFilter.Instance.GetOmissibilityInfo(absComponentsName) != null;
			int dot = absComponentsName.LastIndexOf('.');
			// For "A.B.C", this means "A.B" is a project namespace in which the project declares
			// no "C".
			fileNameNotFoundForProj = !fileNameFoundForProj && dot > 0 && ProjectTypeFilter.Instance.IsNamespace(absComponentsName.Substring(0, dot));
		}

		OmissibilityInfo omissibilityInfo = GetOmissibilityInfo(absComponentsName);
		// Entries that stand only for types are hidden unless the caller asks for them.
		if (omissibilityInfo != null && !includeTypes && omissibilityInfo.IncOnlyTypes)
			return null;
		return omissibilityInfo;
	}

	// the resource names of a resource file (named by its hint path); the project's own resource file of the name takes precedence
	protected ResourceOmissibilityInfo GetResourceOmissibilityInfo(string extHintPath, out bool fileNameFoundForProj, out bool fileNameNotFoundForProj)
	{
		// A hint path of "Dir\Resources.resx" gives the name "Resources".
		string resourceName = Path.GetFileNameWithoutExtension(extHintPath);
		fileNameFoundForProj = false;
		fileNameNotFoundForProj = false;
		if (this != ProjectTypeFilter.Instance)
		{
			List<ResourceOmissibilityInfo> projectInfos;
			fileNameFoundForProj = ProjectTypeFilter.Instance.ResourceInfosByName.TryGetValue(resourceName, out projectInfos);
			// Checks the disk on every call.
			fileNameNotFoundForProj = !fileNameFoundForProj && !File.Exists(extHintPath);
		}

		lock (Sync)
		{
			List<ResourceOmissibilityInfo> infos;
			return (ResourceInfosByName.TryGetValue(resourceName, out infos) ? infos[0] : null);
		}
	}

	// whether the types of two members' parameter lists are the same, spaces aside
	protected static bool SignaturesMatch(string signature, string otherSignature)
	{
		// Only spaces are ignored, so "int, string" matches "int,string" but a tab still makes the
		// signatures differ.
		return signature.Replace(" ", "") == otherSignature.Replace(" ", "");
	}

	// the module (omissible type) the name starts with
	public bool IsOmissibleProjectNamespace(string absComponentsName)
	{
		string omissibleProjectNamespace;
		return IsOmissibleProjectNamespace(absComponentsName, out omissibleProjectNamespace);
	}

	public bool IsOmissibleProjectNamespace(string absComponentsName, out string omissibleProjectNamespace)
	{
		omissibleProjectNamespace = "";
		int dot = absComponentsName.LastIndexOf('.');
		// Tries the longest holder first, so "N.M.X" checks "N.M" before "N" and returns the
		// innermost module.
		while (dot > 0)
		{
			string holder = absComponentsName.Substring(0, dot);
			OmissibilityInfo info = GetOmissibilityInfo(holder);
			if (info != null && info.IncOnlyTypes && info.Seg0Info.IsOmissibleToProject)
			{
				omissibleProjectNamespace = holder;
				return true;
			}
			dot = absComponentsName.LastIndexOf('.', dot - 1);
		}
		return false;
	}
}
