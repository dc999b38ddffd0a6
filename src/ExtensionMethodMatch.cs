/*
 * Holds one result of an extension-method lookup: the receiver type's names and generic
 * parameters, plus the methods registered under one target key.
 */
using Cecil = Mono.Cecil;

#pragma warning disable 1591

namespace LorriVik
{
internal sealed class ExtensionMethodMatch
{
	public ExtensionMethodMatch(string typeName, string fullTypeName, int typeParameterCount, Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> typeParameters, Mono.Cecil.MethodDefinition[] methods, bool isExternal)
	{
		TypeName = typeName;
		FullTypeName = fullTypeName;
		TypeParameterCount = typeParameterCount;
		TypeParameters = typeParameters;
		Methods = methods;
		IsExternal = isExternal;
	}

	public string TypeName {get;}
	public string FullTypeName {get;}
	public int TypeParameterCount {get;}
	public Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> TypeParameters {get;}
	/// <summary>
	/// FindExtensionMethods sets this to true when the methods come from an assembly that is not a
	/// user assembly.
	/// </summary>
	public bool IsExternal {get;}
	public Mono.Cecil.MethodDefinition[] Methods {get;}
}
}
