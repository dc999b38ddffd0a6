// where a member's or parameter's type is a type parameter: its position among the declaring type's type parameters
// (resolved later from the base type's type arguments, see TypeScope.GetBaseTypeArgument) or among the method's
internal sealed class TypeReference
{
	/// <summary>
	/// -1 means no type parameter is involved.
	/// </summary>
	public TypeReference() : this(-1, -1)
	{
	}

	public TypeReference(int typeParameterIndex, int methodTypeParameterIndex)
	{
		// PendingIndex holds the declaring type's type parameter position until ClearPending sets
		// it to -1.
		PendingIndex = typeParameterIndex;
		MethodTypeParameterIndex = methodTypeParameterIndex;
		TypeArgumentIndex = -1;
		MethodTypeArgumentIndex = -1;
	}

	// the type itself is a type parameter (first two), or one of its type arguments is (last two)
	public TypeReference(int typeParameterIndex, int methodTypeParameterIndex, int typeArgumentIndex, int methodTypeArgumentIndex) : this(typeParameterIndex, methodTypeParameterIndex)
	{
		TypeArgumentIndex = typeArgumentIndex;
		MethodTypeArgumentIndex = methodTypeArgumentIndex;
	}

	// a type written in the code being converted: one of the current type's type parameters, or none
	public TypeReference(string typeName, string typeArguments)
	{
		int typeIndex, methodIndex;
		// Both indexes are taken against the type parameters that TypeScope holds for the type
		// being converted.
		GenericArguments.IsTypeParameter(TypeScope.Instance.TypeParameters, typeName, typeArguments, out typeIndex, out methodIndex);
		PendingIndex = typeIndex;
		MethodTypeParameterIndex = methodIndex;
		TypeArgumentIndex = -1;
		MethodTypeArgumentIndex = -1;
	}

	public int PendingIndex { get; private set; }
	public int MethodTypeParameterIndex { get; }
	public int TypeArgumentIndex { get; }
	public int MethodTypeArgumentIndex { get; }

	/// <summary>
	/// Only the declaring type's index is cleared; the method's index and the argument indexes are
	/// kept.
	/// </summary>
	public void ClearPending()
	{
		PendingIndex = -1;
	}

	public TypeReference Clone
	{
		// Every property is an int, so the memberwise copy shares nothing with the original.
		get { return (TypeReference)MemberwiseClone(); }
	}
}
