using System.Collections.Generic;

// a type a filter knows: FullName carries the arity ("List`1"), AbsName is the dotted name without it
internal sealed class TypeInfo
{
	public string FullName { get; }
	public string AbsName { get; }
	public int Arity { get; }
	public TypeOrNamespaceType TypeKind { get; }
	public List<TypeLuDefinition> TypeDefs { get; } = new List<TypeLuDefinition>();

	// the full names of the base types, nearest first
	public IReadOnlyList<string> BaseChain { get; set; } = new List<string>();

	public TypeInfo(string absName, int arity, TypeOrNamespaceType typeKind)
	{
		AbsName = absName;
		Arity = arity;
		// "List" with arity 1 gives "List`1"; arity 0 leaves the name as it is.
		FullName = (arity > 0 ? absName + "`" + arity : absName);
		TypeKind = typeKind;
	}

	// how far the type derives from its outermost known base type
	public int HighestDerivationIndex
	{
		// 0 for a type with no known base type, one more for each entry of BaseChain.
		get { return BaseChain.Count; }
	}
}
