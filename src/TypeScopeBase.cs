using System;
using System.Collections.Generic;

// where the scan or the conversion of one file stands: the namespaces and types open around the current line
// (a nested type is a "namespace" of its members: CurrentNamespace is "NS.Outer.Inner"), the member being converted,
// the base class and interfaces of the current type, and the file's type aliases
internal class TypeScopeBase
{
	protected sealed class TypeFrame
	{
		public string Name = "";
		public TypeOrNamespaceType Kind;
		public List<string> TypeParameters = new List<string>();
		public List<string> Interfaces = new List<string>();
		public string BaseClassName = "";
		public string BaseTypeArguments = "";
		public string BaseTypeName = "";
		public int BaseTypeArity;
		public bool IsModule;
		public bool IsValueType;
		public string Indent = "";
		public bool TopLevelHandled;

		public TypeFrame Copy()
		{
			TypeFrame copy = (TypeFrame)MemberwiseClone();
			copy.TypeParameters = new List<string>(TypeParameters);
			copy.Interfaces = new List<string>(Interfaces);
			return copy;
		}
	}

	private sealed class MemberFrame
	{
		public List<string> TypeParameters = new List<string>();
		public bool IsOpen;
	}

	protected List<string> namespaces = new List<string>();
	protected List<TypeFrame> types = new List<TypeFrame>();
	private readonly List<MemberFrame> members = new List<MemberFrame>();
	private readonly Dictionary<string, string> aliases = new Dictionary<string, string>(StringComparer.Ordinal);

	// the file being scanned or converted
	public string FileName { get; private set; } = "";

	// true while the declarations are scanned, false while the file is converted
	public bool IsDeclarationScan { get; private set; }

	public void Reset(bool declarationScan, string fileName)
	{
		IsDeclarationScan = declarationScan;
		FileName = fileName ?? "";
		namespaces.Clear();
		types.Clear();
		members.Clear();
		aliases.Clear();
	}

	#region namespaces

	public void OpenNamespace(string name)
	{
		namespaces.Add(name.Trim());
	}

	// closes the innermost namespace and gives its name
	public string CloseNamespace()
	{
		if (namespaces.Count == 0)
		{
			return "";
		}

		string name = namespaces[namespaces.Count - 1];
		namespaces.RemoveAt(namespaces.Count - 1);
		return name;
	}

	public int NamespaceCount
	{
		get
		{
			return namespaces.Count;
		}
	}

	// the declared namespaces around the line, joined: "Company.Product"
	public string NamespaceName
	{
		get
		{
			return string.Join(".", namespaces);
		}
	}

	// the namespaces and types around the line: "Company.Product.Outer.Inner"
	public string CurrentNamespace
	{
		get
		{
			string typePath = TypePath;
			if (namespaces.Count == 0)
			{
				return typePath;
			}

			return typePath.Length == 0 ? NamespaceName : NamespaceName + "." + typePath;
		}
	}

	// CurrentNamespace and each scope enclosing it, innermost first
	public IEnumerable<string> EnclosingNamespaces
	{
		get
		{
			string name = CurrentNamespace;
			while (name.Length > 0)
			{
				yield return name;
				int dot = name.LastIndexOf('.');
				name = dot > -1 ? name.Substring(0, dot) : "";
			}
		}
	}

	#endregion

	#region types

	public void OpenType(string name, List<string> typeParameters, Dictionary<string, List<string>> constraints, TypeOrNamespaceType kind, List<string> interfaces)
	{
		OpenTypeFrame(name, typeParameters, kind, interfaces);
	}

	protected TypeFrame OpenTypeFrame(string name, List<string> typeParameters, TypeOrNamespaceType kind, List<string> interfaces)
	{
		TypeFrame frame = new TypeFrame();
		frame.Name = name;
		frame.Kind = kind;
		if (typeParameters != null)
		{
			frame.TypeParameters.AddRange(typeParameters);
		}
		if (interfaces != null)
		{
			frame.Interfaces.AddRange(interfaces);
		}
		types.Add(frame);
		return frame;
	}

	public void CloseType()
	{
		if (types.Count > 0)
		{
			types.RemoveAt(types.Count - 1);
		}
	}

	protected TypeFrame CurrentType
	{
		get
		{
			return types.Count == 0 ? null : types[types.Count - 1];
		}
	}

	// number of types open around the line (0: at namespace level)
	public int NestingDepth
	{
		get
		{
			return types.Count;
		}
	}

	// the innermost type's name ("" outside types)
	public string GetTypeName()
	{
		return CurrentType == null ? "" : CurrentType.Name;
	}

	// the innermost type's kind (null outside types)
	public TypeOrNamespaceType? CurrentKind
	{
		get
		{
			return CurrentType == null ? null : CurrentType.Kind;
		}
	}

	// the open types' names joined: "Outer.Inner"
	public string TypePath
	{
		get
		{
			List<string> names = new List<string>();
			foreach (TypeFrame frame in types)
			{
				names.Add(frame.Name);
			}
			return string.Join(".", names);
		}
	}

	// the type enclosing a nested type ("" when the current type is not nested)
	public string OuterTypeName
	{
		get
		{
			return types.Count < 2 ? "" : types[types.Count - 2].Name;
		}
	}

	// key of the current type within its declared namespace: "Company.Product.Inner"
	public string TypeKey
	{
		get
		{
			string typeName = GetTypeName();
			return NamespaceName.Length == 0 ? typeName : NamespaceName + "." + typeName;
		}
	}

	// the type parameters of all open types, outermost first
	public IReadOnlyList<string> TypeParameters
	{
		get
		{
			List<string> names = new List<string>();
			foreach (TypeFrame frame in types)
			{
				names.AddRange(frame.TypeParameters);
			}
			return names;
		}
	}

	// the innermost type's own type parameters (null outside types)
	public List<string> OwnTypeParameters
	{
		get
		{
			return CurrentType == null ? null : CurrentType.TypeParameters;
		}
	}

	public int TypeParameterCount
	{
		get
		{
			return CurrentType == null ? 0 : CurrentType.TypeParameters.Count;
		}
	}

	// the base class as written after the type name, with its type arguments: SetBaseClass("List", "(Of Integer)")
	public void SetBaseClass(string baseClassName, string typeArguments)
	{
		if (CurrentType != null)
		{
			CurrentType.BaseClassName = baseClassName;
			CurrentType.BaseTypeArguments = typeArguments ?? "";
		}
	}

	// the base class with its type argument count, as member headers are converted against it
	public void AddBaseClass(string baseTypeName, int arity)
	{
		if (CurrentType != null)
		{
			CurrentType.BaseTypeName = baseTypeName;
			CurrentType.BaseTypeArity = arity;
		}
	}

	public string BaseClassName
	{
		get
		{
			return CurrentType == null ? "" : CurrentType.BaseClassName;
		}
	}

	public string BaseTypeArguments
	{
		get
		{
			return CurrentType == null ? "" : CurrentType.BaseTypeArguments;
		}
	}

	public string BaseTypeName
	{
		get
		{
			return CurrentType == null ? "" : CurrentType.BaseTypeName;
		}
	}

	public int BaseTypeArity
	{
		get
		{
			return CurrentType == null ? 0 : CurrentType.BaseTypeArity;
		}
	}

	// the base class's type argument at a type parameter index of the base ("" if there is none)
	public string GetBaseTypeArgument(int index)
	{
		string arguments = BaseTypeArguments.Trim();
		if (arguments.Length < 2)
		{
			return "";
		}

		arguments = arguments.Substring(1, arguments.Length - 2).Trim();
		if (arguments.StartsWith("Of ", StringComparison.OrdinalIgnoreCase))
		{
			arguments = arguments.Substring(3);
		}

		List<string> parts = SplitTypeList(arguments);
		return index < parts.Count ? parts[index] : "";
	}

	public void AddInterfaces(List<string> interfaces)
	{
		if (CurrentType == null || interfaces == null)
		{
			return;
		}

		foreach (string name in interfaces)
		{
			if (!CurrentType.Interfaces.Contains(name))
			{
				CurrentType.Interfaces.Add(name);
			}
		}
	}

	// the interfaces the innermost type implements (null outside types)
	public IReadOnlyList<string> Interfaces
	{
		get
		{
			return CurrentType == null ? null : CurrentType.Interfaces;
		}
	}

	#endregion

	#region members

	// a member whose header is converted now (the leading attributes are part of its text)
	public void PushMember(string leadingAttributes)
	{
		members.Add(new MemberFrame());
	}

	public void PopMember()
	{
		if (members.Count > 0)
		{
			members.RemoveAt(members.Count - 1);
		}
	}

	// a member header seen by the scan: its type parameter names are known until EndFunction,
	// or until CloseFunction if the member has a body
	public void BeginFunction(string header)
	{
		MemberFrame frame = new MemberFrame();
		int open = FindParameterList(header);
		if (open > -1)
		{
			int typeParametersEnd = open - 1;
			while (typeParametersEnd > -1 && char.IsWhiteSpace(header[typeParametersEnd]))
			{
				typeParametersEnd--;
			}
			if (typeParametersEnd > -1 && header[typeParametersEnd] == '>')
			{
				int typeParametersStart = BracketHelper.FindOpeningAngle(header, typeParametersEnd);
				if (typeParametersStart > -1)
				{
					foreach (string typeParameter in SplitTypeList(header.Substring(typeParametersStart + 1, typeParametersEnd - typeParametersStart - 1)))
					{
						frame.TypeParameters.Add(IdentifierHelper.GetWordBefore(typeParameter, typeParameter.Length - 1));
					}
				}
			}
		}

		string trimmed = header.TrimEnd();
		frame.IsOpen = !trimmed.EndsWith(";") && trimmed.IndexOf("=>", StringComparison.Ordinal) == -1;
		members.Add(frame);
	}

	// the member header is done: a member without a body is closed with it
	public void EndFunction()
	{
		if (members.Count > 0 && !members[members.Count - 1].IsOpen)
		{
			members.RemoveAt(members.Count - 1);
		}
	}

	// the closing brace of a member's body
	public void CloseFunction()
	{
		PopMember();
	}

	public int OpenFunctionCount
	{
		get
		{
			int count = 0;
			foreach (MemberFrame frame in members)
			{
				if (frame.IsOpen)
				{
					count++;
				}
			}
			return count;
		}
	}

	// the type parameters of the member being converted (null outside members)
	public IReadOnlyList<string> MethodTypeParameters
	{
		get
		{
			return members.Count == 0 ? null : members[members.Count - 1].TypeParameters;
		}
	}

	#endregion

	#region aliases

	// a "using Alias = Target;" of the file
	public void AddAlias(string alias, string target)
	{
		aliases[alias] = target;
	}

	// the target of a type alias ("" if the name is none)
	public string GetAliasTarget(string name)
	{
		return aliases.TryGetValue(name, out string target) ? target : "";
	}

	#endregion

	protected void CopyFrom(TypeScopeBase other)
	{
		namespaces = new List<string>(other.namespaces);
		types = new List<TypeFrame>();
		foreach (TypeFrame frame in other.types)
		{
			types.Add(frame.Copy());
		}
	}

	// the parameter list's opening parenthesis of a member header, attributes before it skipped
	private static int FindParameterList(string header)
	{
		int start = 0;
		while (true)
		{
			while (start < header.Length && char.IsWhiteSpace(header[start]))
			{
				start++;
			}
			if (start == header.Length || header[start] != '[')
			{
				break;
			}

			int close = BracketHelper.FindClosingBracket(header, start);
			if (close == -1)
			{
				return -1;
			}
			start = close + 1;
		}

		return StringHelper.IndexOfCode(header, '(', start);
	}

	// a comma list of types or parameters, commas inside <...> and brackets kept
	private static List<string> SplitTypeList(string text)
	{
		List<string> parts = new List<string>();
		string pending = "";
		foreach (string part in StringHelper.Split(text, ',', false))
		{
			pending = pending.Length == 0 ? part : pending + "," + part;
			if (StringHelper.CountChar(pending, '<') <= StringHelper.CountChar(pending, '>'))
			{
				if (pending.Trim().Length > 0)
				{
					parts.Add(pending.Trim());
				}
				pending = "";
			}
		}
		if (pending.Trim().Length > 0)
		{
			parts.Add(pending.Trim());
		}
		return parts;
	}
}
