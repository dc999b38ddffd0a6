/*
 * Indexes the extension methods of referenced assemblies by a target key, which is the receiver's
 * type name plus its number of type arguments, and finds the ones that apply to a given type.
 * AddExtensionMethods files each method into one of four stores, chosen by conversion mode and by
 * whether the assembly is shared. GetExtensionMethods and GetSharedExtensionMethods read the
 * matching store through FindExtensionMethods. That search records every type it tests against
 * each assembly's key in a matched-set cache, so each pair is tested at most once while the cache
 * holds it.
 */
using System;
using System.Collections.Generic;
using LorriVik;
using System.Linq;

internal static class ExtensionMethodRegistry
{
	/// <summary>
	/// Each store maps an assembly to target keys and each key to its methods; which store is
	/// filled or read depends on framework versus core conversion and on whether the assembly is
	/// shared.
	/// </summary>
	private static readonly Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>> sharedCoreMethods = new Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>>();
	private static readonly Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>> coreMethods = new Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>>();
	private static readonly Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>> sharedFrameworkMethods = new Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>>();
	private static readonly Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>> frameworkMethods = new Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>>();

	/// <summary>
	/// Keyed by "assemblyId|targetKey"; each set holds the type keys already tested against that
	/// target.
	/// </summary>
	private static readonly Dictionary<string, HashSet<string>> sharedCoreMatched = new Dictionary<string, HashSet<string>>();
	private static readonly Dictionary<string, HashSet<string>> coreMatched = new Dictionary<string, HashSet<string>>();
	private static readonly Dictionary<string, HashSet<string>> sharedFrameworkMatched = new Dictionary<string, HashSet<string>>();
	private static readonly Dictionary<string, HashSet<string>> frameworkMatched = new Dictionary<string, HashSet<string>>();
	private static readonly Dictionary<ReferencedAssembly, int> assemblyIds = new Dictionary<ReferencedAssembly, int>();

	/// <summary>
	/// Ids are handed out in first-seen order: the first assembly gets 0, the next 1, and so on;
	/// they are used to build the cache keys.
	/// </summary>
	private static int GetAssemblyId(ReferencedAssembly assembly)
	{
		if (!assemblyIds.TryGetValue(assembly, out int id))
		{
			id = assemblyIds.Count;
			assemblyIds.Add(assembly, id);
		}
		return id;
	}

	/// <summary>
	/// Empties only the non-shared stores and caches; the shared stores and the assembly ids are
	/// kept.
	/// </summary>
	public static void Clear()
	{
		coreMethods.Clear();
		frameworkMethods.Clear();
		coreMatched.Clear();
		frameworkMatched.Clear();
	}

	/// <summary>
	/// For example, MakeKey("Dictionary", 2) gives "Dictionary-2".
	/// </summary>
	private static string MakeKey(string name, int typeParameterCount) // name of the class and the number of type parameters it has
	{
		return name + "-" + typeParameterCount.ToString();
	}

	private static void ParseKey(string key, out string name, out int typeParameterCount) // name, number of type parameters
	{
		// Splits at the first '-': "Dictionary-2" gives Dictionary and 2, and a key without '-'
		// gives a count of 0.
		int separator = key.IndexOf('-');
		if (separator > -1)
		{
			name = key.Substring(0, separator);
			typeParameterCount = int.Parse(key.Substring(separator + 1));
		}
		else
		{
			name = key;
			typeParameterCount = 0;
		}
	}

	private static bool IsExtensionContainer(Mono.Cecil.TypeDefinition type)
	{
		// C# allows extension methods only in a static, non-generic, top-level class, so other
		// types are skipped at once.
		return CecilHelper.IsStaticClass(type) && !type.HasGenericParameters && !type.IsNested;
	}

	public static void AddExtensionMethods(ReferencedAssembly assembly, Mono.Cecil.TypeDefinition type, bool isShared)
	{
		if (!IsExtensionContainer(type))
			return;
		if (!CecilHelper.IsExtensionClass(type))
			return;

		List<Mono.Cecil.MethodDefinition> methods = CecilHelper.GetAllMethods(type);
		for (int i = 0; i < methods.Count; i++)
		{
			// Public, protected and protected internal methods are kept; private and internal ones
			// are not.
			if (methods[i].IsPublic || methods[i].IsFamily || methods[i].IsFamilyOrAssembly)
			{
				if ( !methods[i].IsConstructor && methods[i].IsStatic && CecilHelper.IsExtensionMethod(methods[i]))
				{
					Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> parameters = methods[i].Parameters;
					// An empty parameter list ends the scan of this whole type, not just this
					// method.
					if (parameters == null || parameters.Count == 0)
						break;

					string targetName, typeArguments, remainder;
					// The key comes from the first parameter, the receiver: a receiver with two
					// type arguments gets a key ending in "-2", and a non-generic one a key ending
					// in "-0".
					CecilHelper.SplitTypeName(parameters[0].ParameterType, out targetName, out typeArguments, out remainder);
					int targetTypeParameterCount = typeArguments.Length > 0 ? GenericArguments.CountTypeArguments(typeArguments) : 0;
					string key = MakeKey(targetName, targetTypeParameterCount);

					// Framework mode is tested first, so it wins if both flags are set; with
					// neither flag set, nothing is stored.
					if (CecilHelper.ConvertingDotNetFrameworkCode)
					{
						if (isShared)
						{
							// The inner dictionary and list are created on first use, so one key
							// gathers every method of that assembly that extends that target.
							if (!sharedFrameworkMethods.ContainsKey(assembly))
								sharedFrameworkMethods.Add(assembly, new Dictionary<string, List<Mono.Cecil.MethodDefinition>>());
							if (!sharedFrameworkMethods[assembly].ContainsKey(key))
								sharedFrameworkMethods[assembly].Add(key, new List<Mono.Cecil.MethodDefinition>());
							sharedFrameworkMethods[assembly][key].Add(methods[i]);
						}
						else
						{
							if (!frameworkMethods.ContainsKey(assembly))
								frameworkMethods.Add(assembly, new Dictionary<string, List<Mono.Cecil.MethodDefinition>>());
							if (!frameworkMethods[assembly].ContainsKey(key))
								frameworkMethods[assembly].Add(key, new List<Mono.Cecil.MethodDefinition>());
							frameworkMethods[assembly][key].Add(methods[i]);
						}
					}
					else if (CecilHelper.ConvertingDotNetCoreCode)
					{
						if (isShared)
						{
							if (!sharedCoreMethods.ContainsKey(assembly))
								sharedCoreMethods.Add(assembly, new Dictionary<string, List<Mono.Cecil.MethodDefinition>>());
							if (!sharedCoreMethods[assembly].ContainsKey(key))
								sharedCoreMethods[assembly].Add(key, new List<Mono.Cecil.MethodDefinition>());
							sharedCoreMethods[assembly][key].Add(methods[i]);
						}
						else
						{
							if (!coreMethods.ContainsKey(assembly))
								coreMethods.Add(assembly, new Dictionary<string, List<Mono.Cecil.MethodDefinition>>());
							if (!coreMethods[assembly].ContainsKey(key))
								coreMethods[assembly].Add(key, new List<Mono.Cecil.MethodDefinition>());
							coreMethods[assembly][key].Add(methods[i]);
						}
					}
				}
			}
		}
	}

	public static IReadOnlyList<ExtensionMethodMatch> GetExtensionMethods(Mono.Cecil.TypeDefinition type)
	{
		Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>> source;
		// Returns null when neither conversion mode is set.
		if (CecilHelper.ConvertingDotNetFrameworkCode)
			source = frameworkMethods;
		else if (CecilHelper.ConvertingDotNetCoreCode)
			source = coreMethods;
		else
			return null;
		return FindExtensionMethods(type, source, false);
	}

	public static IReadOnlyList<ExtensionMethodMatch> GetSharedExtensionMethods(Mono.Cecil.TypeDefinition type)
	{
		Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>> source;
		if (CecilHelper.ConvertingDotNetFrameworkCode)
			source = sharedFrameworkMethods;
		else if (CecilHelper.ConvertingDotNetCoreCode)
			source = sharedCoreMethods;
		else
			return null;
		return FindExtensionMethods(type, source, true);
	}

	private static IReadOnlyList<ExtensionMethodMatch> FindExtensionMethods(Mono.Cecil.TypeDefinition type, Dictionary<ReferencedAssembly, Dictionary<string, List<Mono.Cecil.MethodDefinition>>> source, bool isShared)
	{
		// Static classes and types whose full name comes back empty get null.
		if (CecilHelper.IsStaticClass(type))
			return null;

		string fullTypeName, typeName;
		CecilHelper.GetTypeNames(type, out typeName, out fullTypeName);

		if (fullTypeName.Length == 0)
			return null;
		Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> typeParameters;
		int typeParameterCount;
		if (type.HasGenericParameters)
		{
			typeParameters = type.GenericParameters;
			typeParameterCount = typeParameters.Count;
		}
		else
		{
			typeParameters = null;
			typeParameterCount = 0;
		}

		string typeKey = null;
		List<ExtensionMethodMatch> matches = new List<ExtensionMethodMatch>();

		// Cancellation returns null, which differs from an empty list when nothing matched, so
		// callers must check for both.
		foreach (ReferencedAssembly assembly in source.Keys)
		{
			if (App.IsCancelled)
				return null;

			// Assemblies that the converter does not hold are skipped.
			if (CSConvert.Converter.ContainsAssembly(assembly))
			{
				foreach (string key in source[assembly].Keys)
				{
					if (App.IsCancelled)
						return null;

					// Built once, on the first key, from the full name and the type-parameter
					// count.
					if (typeKey == null)
						typeKey = MakeKey(fullTypeName, typeParameterCount);

					HashSet<string> checkedTypes = null;
					// For example, key "IEnumerable-1" in the assembly with id 3 gives
					// "3|IEnumerable-1".
					string matchedKey = GetAssemblyId(assembly).ToString() + "|" + key;

					if (CecilHelper.ConvertingDotNetFrameworkCode)
					{
						if (isShared)
						{
							if (!sharedFrameworkMatched.TryGetValue(matchedKey, out checkedTypes))
							{
								checkedTypes = new HashSet<string>();
								sharedFrameworkMatched.Add(matchedKey, checkedTypes);
							}
							else if (checkedTypes.Contains(typeKey))
								continue;
						}
						else
						{
							if (!frameworkMatched.TryGetValue(matchedKey, out checkedTypes))
							{
								checkedTypes = new HashSet<string>();
								frameworkMatched.Add(matchedKey, checkedTypes);
							}
							else if (checkedTypes.Contains(typeKey))
								continue;
						}
					}
					else if (CecilHelper.ConvertingDotNetCoreCode)
					{
						if (isShared)
						{
							if (!sharedCoreMatched.TryGetValue(matchedKey, out checkedTypes))
							{
								checkedTypes = new HashSet<string>();
								sharedCoreMatched.Add(matchedKey, checkedTypes);
							}
							else if (checkedTypes.Contains(typeKey))
								continue;
						}
						else
						{
							if (!coreMatched.TryGetValue(matchedKey, out checkedTypes))
							{
								checkedTypes = new HashSet<string>();
								coreMatched.Add(matchedKey, checkedTypes);
							}
							else if (checkedTypes.Contains(typeKey))
								continue;
						}
					}

					// The type is marked as tested before the assignability check, so a later call
					// for the same type skips this target whether or not it matched.
					checkedTypes.Add(typeKey);

					ParseKey(key, out var targetName, out var targetTypeParameterCount);
					// Only the first assignable key per assembly is taken: the break leaves this
					// assembly's keys, so one call yields at most one match per assembly.
					if (CecilHelper.IsAssignableTo(type, fullTypeName, typeParameterCount, targetName, targetTypeParameterCount))
					{

						// ToArray copies the list, so methods added to this key later do not
						// change the match.
						var methods = source[assembly][key].ToArray();
						matches.Add(new ExtensionMethodMatch(typeName, fullTypeName, typeParameterCount, typeParameters, methods, !assembly.IsUserAssembly));

						break;
					}
				}
			}
		}

		return matches;
	}
}
