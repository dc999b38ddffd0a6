using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Cecil;
using Xunit;

public class AssemblyReferenceTests
{
	// the framework assemblies go into the program's framework set and are loaded on its loading thread
	[Fact]
	public void FrameworkAssemblyTypesMembersAndExtensionMethodsBecomeKnown()
	{
		AssemblyReferences shared = CSConvert.Converter.FrameworkReferences;
		// a project conversion keeps the framework set it read
		shared.Clear();
		try
		{
			string error = "";
			Assert.True(shared.TryAddAssembly(typeof(object).Assembly.Location, true, ref error), error);
			Assert.True(shared.TryAddAssembly(typeof(Enumerable).Assembly.Location, true, ref error), error);
			shared.StartLoading();
			Stopwatch clock = Stopwatch.StartNew();
			// Loading runs on another thread. The loop polls for up to two minutes, and the assert
			// below fails if loading has not finished.
			while (!shared.IsLoadingComplete() && clock.Elapsed < TimeSpan.FromMinutes(2))
				Thread.Sleep(50);
			Assert.True(shared.IsLoadingComplete());

			// public types and their members
			Assert.True(CSConvert.Converter.SecondaryDeclaresPublicType("System.Linq.Enumerable"));
			Assert.True(CSConvert.Converter.HasClassOrInterface("Stream"));
			Assert.False(CSConvert.Converter.HasClassOrInterface("NoSuchTypeAnywhere"));
			Assert.NotNull(CSConvert.Converter.FindFrameworkType("System.Collections.Generic.List", 1));

			// an overridable method of a class that is not sealed
			Assert.True(CSConvert.Converter.HasOverridableMember("System.IO.Stream", "Read", 0));
			Assert.Contains("Read", CSConvert.Converter.GetSecondaryOverridableMethods("System.IO.Stream", 0));
			// String is sealed, so Trim does not count as overridable.
			Assert.False(CSConvert.Converter.HasOverridableMember("System.String", "Trim", 0));

			// Enumerable's extension methods are found for a type that implements the interface they extend (one that no
			// earlier loading of the framework set has matched already)
			using AssemblyDefinition tests = AssemblyDefinition.ReadAssembly(typeof(Bag).Assembly.Location);
			// Bag implements only the non-generic IEnumerable, which is the interface that
			// Enumerable.Cast extends.
			IReadOnlyList<LorriVik.ExtensionMethodMatch> matches = ExtensionMethodRegistry.GetSharedExtensionMethods(tests.MainModule.GetType("Bag"));
			Assert.All(matches, match => Assert.Equal("Bag", match.FullTypeName));
			Assert.Contains(matches.SelectMany(match => match.Methods), method => method.Name == "Cast" && method.DeclaringType.FullName == "System.Linq.Enumerable");
		}
		finally
		{
			// Cleared again so these assemblies do not stay in the shared set for later tests.
			shared.Clear();
		}
	}

	[Fact]
	public void PathThatIsNotAnAssemblyIsRefused()
	{
		// The unique name keeps runs apart. The file holds plain text, so reading it as an
		// assembly fails.
		string path = Path.Combine(Path.GetTempPath(), "ivb-not-an-assembly-" + Guid.NewGuid().ToString("N") + ".dll");
		File.WriteAllText(path, "not an assembly");
		try
		{
			AssemblyReferences references = new AssemblyReferences();
			string error = "";
			Assert.False(references.TryAddAssembly(path, false, ref error));
			Assert.StartsWith("The assembly '" + path + "' could not be read: ", error);
			Assert.Empty(references.Assemblies);
		}
		finally
		{
			File.Delete(path);
		}
	}
}

public class Bag : System.Collections.IEnumerable
{
	public System.Collections.IEnumerator GetEnumerator()
	{
		// Never called; only the interface the type implements matters to the test.
		return null;
	}
}
