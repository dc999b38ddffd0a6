using System.Collections.Generic;

// the scope of the file being scanned or converted (one for the whole program), with what the conversion of a
// type header adds: whether the type became a Module, is a value type, and the indentation of its header
internal sealed class TypeScope : TypeScopeBase
{
	/// <summary>
	/// Private: only Instance and the copies made by Snapshot exist.
	/// </summary>
	private TypeScope()
	{
	}

	public static TypeScope Instance { get; } = new TypeScope();

	// a converted type header: isModule when a static class became a Module
	public void OpenType(string name, List<string> typeParameters, Dictionary<string, List<string>> constraints, TypeOrNamespaceType kind, bool isPartial, List<string> interfaces, bool isValueType, string indent, bool isModule)
	{
		TypeFrame frame = OpenTypeFrame(name, typeParameters, kind, interfaces);
		frame.IsValueType = isValueType;
		frame.Indent = indent;
		frame.IsModule = isModule;
	}

	public bool IsModule
	{
		get
		{
			return CurrentType != null && CurrentType.IsModule;
		}
	}

	public bool IsValueType
	{
		get
		{
			return CurrentType != null && CurrentType.IsValueType;
		}
	}

	// the indentation of the innermost type's header
	public string NamespaceIndent
	{
		get
		{
			return CurrentType == null ? "" : CurrentType.Indent;
		}
	}

	// the first line inside the innermost type's body was dealt with (outside types there is nothing to deal with)
	public bool TopLevelHandled
	{
		get
		{
			return CurrentType == null || CurrentType.TopLevelHandled;
		}
	}

	public void MarkTopLevelHandled()
	{
		if (CurrentType != null)
		{
			CurrentType.TopLevelHandled = true;
		}
	}

	// the type is the class "Program" of a C# program written with top-level statements: the compiler generates its
	// Main, VB needs one written (an outermost class Program that declares no Main of its own)
	public bool NeedsMain
	{
		get
		{
			// types.Count == 1 means the class is outermost, not nested.
			return types.Count == 1 && CurrentType.Kind == TypeOrNamespaceType.ClassType && CurrentType.Name == "Program"
				&& !UserSymbolTracker.Instance.IsMemberOfCurrentType(VBKeywords.Main);
		}
	}

	// a copy of the open namespaces and types, taken at an #if whose branches declare a type
	public TypeScope Snapshot
	{
		get
		{
			TypeScope copy = new TypeScope();
			// The copy is a separate TypeScope, so Instance is left as it is.
			copy.CopyFrom(this);
			return copy;
		}
	}

	// at #else: the namespaces and types back as the latest snapshot has them
	public static void RestoreTypes(Stack<TypeScope> snapshots)
	{
		// Peek, not Pop: the snapshot stays for any further branch of the same #if, and removing
		// it is left to the caller.
		Instance.CopyFrom(snapshots.Peek());
	}
}
