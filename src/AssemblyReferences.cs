/*
 * Keeps a list of referenced assemblies, unique by full name, and loads their contents on a
 * separate thread. Callers fill the list through the add methods or LoadReferencedAssemblies, then
 * call LoadTypes, which starts LoadAll on a new thread and polls the loadingComplete flag that
 * LoadAll sets when it finishes.
 */
using System;
using System.Collections.Generic;
using Cecil = Mono.Cecil;
using System.IO;
using System.Threading;

#pragma warning disable 1591

internal sealed class AssemblyReferences
{
	public AssemblyReferences()
	{
	}

	/// <summary>
	/// Returns true whenever the assembly loads, even when one with the same full name is already
	/// listed and this one is dropped.
	/// </summary>
	public bool TryAddAssembly(string path, bool isShared, ref string error, bool option = true)
	{
		ReferencedAssembly assembly;
		bool loaded;
		assembly = new ReferencedAssembly(path, isShared, out loaded, ref error);
		if (loaded && assembly != null)
		{
			if (!ContainsAssembly(assembly))
				assemblies.Add(assembly);
			return true;
		}
		return false;
	}

	private readonly List<ReferencedAssembly> assemblies = new List<ReferencedAssembly>();

	internal IReadOnlyList<ReferencedAssembly> Assemblies { get { return assemblies;} }

	internal bool ContainsAssembly(ReferencedAssembly assembly)
	{
		foreach (var existing in assemblies)
		{
			if (existing.AssemblyFullName == assembly.AssemblyFullName)
				return true;
		}
		return false;
	}

	public bool AddAssembly(string path, bool isShared, ref string error)
	{
		if (TryAddAssembly(path, isShared, ref error, true))
			return true;
		return false;
	}

	public void AddAssemblyFile(string path, string displayName, List<ReferenceMessage> messages, out bool fileExists, bool isShared, ref string error, bool reportFailure = true)
	{
		// fileExists is true for any existing file, even if loading it fails; a missing file
		// reports no message.
		if (File.Exists(path))
		{
			fileExists = true;
			if (!TryAddAssembly(path, isShared, ref error, true))
			{
				if (reportFailure && messages != null)
					ReferenceMessage.Add(messages, displayName, "", false);
			}
		}
		else
			fileExists = false;
	}

	public void Clear()
	{
		assemblies.Clear();
	}

	// the assemblies the web files reference (gathered from web.config); info tells which of them could not be loaded
	public void LoadReferencedAssemblies(out string info)
	{
		info = "";
		foreach (string path in TempRegHelper.References)
		{
			if (!path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
				continue;

			string error = "";
			// Failures are joined one per line, as "The assembly a.dll could not be loaded:
			// reason", or ending in a period when error is empty.
			if (AddAssembly(path, true, ref error))
				DotNetTypeFilter.Instance.DefinitionQueue.Add(path);
			else
				info = info + (info.Length > 0 ? Environment.NewLine : "") + "The assembly " + path + " could not be loaded" + (error.Length > 0 ? ": " + error : ".");
		}
	}

	private bool loadingComplete;

	public bool IsLoadingComplete()
	{
		return loadingComplete;
	}

	public void StartLoading()
	{
		// Cleared before the thread starts so that a true left from an earlier run cannot end the
		// caller's wait early.
		loadingComplete = false;
		System.Threading.Thread loader = new System.Threading.Thread(LoadAll);
		loader.Start();
	}

	// the types and members of the assemblies, loaded on the loading thread while the caller waits
	public void LoadTypes()
	{
		StartLoading();
		while (!IsLoadingComplete())
			Thread.Sleep(50);
	}

	private void LoadAll()
	{
		loadingComplete = false;
		try
		{
			if (assemblies == null || assemblies.Count == 0)
				return;

			// Each pass runs over every assembly before the next pass starts, so members are
			// loaded only after all types, and extension methods only after all members.
			foreach (var assembly in assemblies)
			{
				assembly.LoadTypes();
			}
			foreach (var assembly in assemblies)
			{
				assembly.LoadMembers();
				assembly.RemoveInheritedMembers();
			}
			foreach (var assembly in assemblies)
			{
				assembly.LoadExtensionMethods();
				assembly.LoadSharedExtensionMethods();
			}

			foreach (var assembly in CSConvert.Converter.FrameworkReferences.Assemblies)
			{
				assembly.LoadExtensionMethods();
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			// Set in finally so LoadTypes stops waiting even when the list is empty or a pass
			// throws; exceptions are swallowed and the remaining passes are skipped.
			loadingComplete = true;
		}
	}
}
