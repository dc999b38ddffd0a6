// a resource member (a string or object of a resource file) a filter knows, or inherited by a derived type
internal sealed class ResourceOmissibilityInfo
{
	public string Name { get; }
	public string ResourceFile { get; }
	public bool IsOmissibleResource { get; }
	public bool IsInterfaceMember { get; }
	public bool IsOverride { get; }
	public bool IsInherited { get; private set; }
	/// <summary>
	/// Stays empty until CreateInherited sets it, so a record made by the constructor compares
	/// equal only to records with no qualified name.
	/// </summary>
	public string QualifiedName { get; private set; } = "";

	public ResourceOmissibilityInfo(string name, string resourceFile, bool isOmissibleResource, bool isInterfaceMember, bool isOverride)
	{
		Name = name;
		ResourceFile = resourceFile;
		IsOmissibleResource = isOmissibleResource;
		IsInterfaceMember = isInterfaceMember;
		IsOverride = isOverride;
	}

	/// <summary>
	/// Copies the name, resource file and the three flags from the given record and sets only the
	/// qualified name; IsInherited starts false on the copy until MarkInherited is called.
	/// </summary>
	public static ResourceOmissibilityInfo CreateInherited(ResourceOmissibilityInfo info, string absName, int derivationIndex, string qualifiedName, string typeFullName)
	{
		ResourceOmissibilityInfo inherited = new ResourceOmissibilityInfo(info.Name, info.ResourceFile, info.IsOmissibleResource, info.IsInterfaceMember, info.IsOverride);
		inherited.QualifiedName = qualifiedName;
		return inherited;
	}

	public void MarkInherited()
	{
		IsInherited = true;
	}

	/// <summary>
	/// Records match on name, resource file and qualified name alone, so two records that differ
	/// only in their flags count as one in a set or dictionary.
	/// </summary>
	public override bool Equals(object obj)
	{
		ResourceOmissibilityInfo other = obj as ResourceOmissibilityInfo;
		return other != null && other.Name == Name && other.ResourceFile == ResourceFile && other.QualifiedName == QualifiedName;
	}

	/// <summary>
	/// Hashes the same three fields that Equals compares, joined with '|', so equal records always
	/// hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		return (Name + "|" + ResourceFile + "|" + QualifiedName).GetHashCode();
	}
}
