using Mono.Cecil;
using Mono.Collections.Generic;

// the referenced assemblies of the conversion, in two sets: the project's own references (primary) and the framework's (secondary)
public abstract class ReferencedAssemblies
{
	/// <summary>
	/// the order of the two sets matters where both are searched: see GetReferencedInterfaces
	/// </summary>
	internal readonly AssemblyReferences PrimaryReferences = new AssemblyReferences();
	internal readonly AssemblyReferences SecondaryReferences = new AssemblyReferences();

	internal AssemblyReferences ProjectReferences { get { return PrimaryReferences; } }
	internal AssemblyReferences FrameworkReferences { get { return SecondaryReferences; } }

	// whether an assembly belongs to one of the sets
	internal bool ContainsAssembly(ReferencedAssembly assembly)
	{
		return PrimaryReferences.ContainsAssembly(assembly) || SecondaryReferences.ContainsAssembly(assembly);
	}

	// the framework type of this full name and type parameter count, null where none
	internal ReferencedType FindFrameworkType(string fullName, int arity)
	{
		// the first assembly in the set that declares the type wins; later ones are not consulted
		foreach (var item in SecondaryReferences.Assemblies)
		{
			ReferencedType type = item.FindType(fullName, arity);
			if (type != null)
				return type;
		}
		return null;
	}

	// the framework type that a name means in the current file, null where none
	internal ReferencedType FindImportedFrameworkType(string name, int arity)
	{
		return FindImportedType(SecondaryReferences, name, arity);
	}

	// the type of the project's own references that a name means in the current file, null where none
	internal ReferencedType FindImportedProjectType(string name, int arity)
	{
		return FindImportedType(PrimaryReferences, name, arity);
	}

	/// <summary>
	/// first match in the set's assembly order, as in FindFrameworkType
	/// </summary>
	private static ReferencedType FindImportedType(AssemblyReferences references, string name, int arity)
	{
		foreach (var item in references.Assemblies)
		{
			ReferencedType type = item.FindImportedType(name, arity);
			if (type != null)
				return type;
		}
		return null;
	}

	// the indexers of the framework type of this full name, null where none
	internal System.Collections.Generic.IReadOnlyList<IndexerEntry> GetFrameworkIndexers(string fullName, int arity)
	{
		return FindIndexers(SecondaryReferences, fullName, arity);
	}

	// the indexers of the type of this full name of the project's own references, null where none
	internal System.Collections.Generic.IReadOnlyList<IndexerEntry> GetProjectIndexers(string fullName, int arity)
	{
		return FindIndexers(PrimaryReferences, fullName, arity);
	}

	/// <summary>
	/// an empty list from an assembly counts as found and ends the search; only null moves on
	/// </summary>
	private static System.Collections.Generic.IReadOnlyList<IndexerEntry> FindIndexers(AssemblyReferences references, string fullName, int arity)
	{
		foreach (var item in references.Assemblies)
		{
			System.Collections.Generic.IReadOnlyList<IndexerEntry> indexers = item.GetIndexers(fullName, arity);
			if (indexers != null)
				return indexers;
		}
		return null;
	}

	// the interfaces that the referenced type a name means implements, null where no referenced assembly declares it
	internal System.Collections.Generic.HashSet<ImplementedInterface> GetReferencedInterfaces(string name, int arity)
	{
		// project references are searched before the framework's, so a project assembly declaring
		// the same name shadows the framework type
		foreach (AssemblyReferences references in new[] { PrimaryReferences, SecondaryReferences })
		{
			foreach (var item in references.Assemblies)
			{
				System.Collections.Generic.HashSet<ImplementedInterface> interfaces = item.GetInterfaces(name, arity);
				if (interfaces != null)
					return interfaces;
			}
		}
		return null;
	}

	// where a member's type is one of the type parameters: of the method (first, third) or of its type (second, fourth), as the type itself or as a type argument of it
	internal TypeReference GetTypeParameterReference(Collection<GenericParameter> typeGenericParameters, Collection<GenericParameter> methodGenericParameters, string typeName, string typeArguments, string arraySuffix)
	{
		int first, second, third, fourth;
		// method type parameters are passed before the type's; with no parameter definition, only
		// the names and text decide
		if (CecilHelper.UsesTypeParameter(null, typeName, typeArguments, arraySuffix, methodGenericParameters, typeGenericParameters, out first, out second, out third, out fourth))
			return new TypeReference(first, second, third, fourth);
		return null;
	}
}
