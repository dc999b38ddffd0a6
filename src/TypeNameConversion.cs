/*
 * Converts C# type names to their VB spellings and answers type questions the conversion asks:
 * whether an expression is a reference or value, whether a name is a known type, delegate or
 * method. It also resolves a method call to the interface or type that declares it. Two static
 * flags, SystemObjectQualified and HasDynamicType, accumulate as ConvertTypeName and
 * MarkDynamicType run, and stay set until Reset. Method lookups take a table keyed by the name
 * without type arguments, then try an exact signature key, then T-placeholder substitution. After
 * that they walk base interfaces, searching the current file's UserSymbolTracker before
 * CSConvert.Converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class TypeNameConversion
{
	/// <summary>
	/// Each name here is replaced with its qualified form only when user code declares no
	/// non-generic type of the same name.
	/// </summary>
	private static readonly System.Collections.Generic.IReadOnlyDictionary<string, string> ReservedTypeNames = new System.Collections.Generic.Dictionary<string, string> {{"Delegate", "System.Delegate"}, {"Assembly", "System.Reflection.Assembly"}, {"Module", "System.Reflection.Module"}, {"Enum", "System.Enum"}};
	/// <summary>
	/// Keyword to VB name; nint and nuint map to qualified framework names because they have no VB
	/// keyword.
	/// </summary>
	private static readonly System.Collections.Generic.IReadOnlyDictionary<string, string> TypeKeywords = new System.Collections.Generic.Dictionary<string, string> {{"int", "Integer"}, {"double", "Double"}, {"string", "String"}, {"bool", "Boolean"}, {"object", "Object"}, {"short", "Short"}, {"long", "Long"}, {"decimal", "Decimal"}, {"float", "Single"}, {"char", "Char"}, {"byte", "Byte"}, {"sbyte", "SByte"}, {"ushort", "UShort"}, {"uint", "UInteger"}, {"ulong", "ULong"}, {"nint", "System.IntPtr"}, {"nuint", "System.UIntPtr"}};
	/// <summary>
	/// Set only by ConvertTypeName, when RecordTypeNames is on and the input equals
	/// CSharpKeywords.Object; cleared only by Reset.
	/// </summary>
	public static bool SystemObjectQualified {get; private set;} // indicates whether a keyword translation was needed to use the System.Object class or whether this class should be referenced as Object with the leading System namespace omitted

	public static bool HasDynamicType {get; private set;} // being used to indicate that the code has the Dynamic type


	/// <summary>
	/// Adds the note on every call, not just the first.
	/// </summary>
	public static void MarkDynamicType()
	{
		HasDynamicType = true;

		Notes.Add(ControlFlags.SubstitutedObjectForDynamic);
	}

	/// <summary>
	/// Clears both flags so they reflect only conversions made after this call.
	/// </summary>
	public static void Reset()
	{
		HasDynamicType = false;
		SystemObjectQualified = false;
	}


	/// <summary>
	/// Each keyword is passed to StringHelper.ReplaceWord in turn, e.g. "int x" becomes "Integer
	/// x".
	/// </summary>
	public static string ReplaceTypeKeywords(string code)
	{
		foreach (var pair in TypeKeywords)
			code = StringHelper.ReplaceWord(code, pair.Key, pair.Value, true, true);

		return code;
	}

	/// <summary>
	/// Reverse lookup by exact, case-sensitive match: "Integer" gives "int", and an unmapped name
	/// gives "".
	/// </summary>
	public static string GetTypeKeyword(string typeName)
	{
		foreach (var key in TypeKeywords.Keys)
			if (typeName == TypeKeywords[key])
				return key;

		return "";
	}

	/// <summary>
	/// The case-insensitive search is a cheap precheck before the per-occurrence scan. A hit that
	/// is part of a member access is left alone. On cancel the method returns, and code keeps the
	/// replacements already made.
	/// </summary>
	public static void QualifyReservedTypeNames(ref string code)
	{
		foreach (var key in ReservedTypeNames.Keys)
			if (StringHelper.IndexOfIgnoreCase(code, key) > -1 && UserSymbolTracker.Instance.IsKnownType(key, 0) == false)
			{
				int pos = -1;

				while ((pos = StringHelper.IndexOfCode(code, key, pos + 1, true)) > -1)
				{
					if (App.IsCancelled) // if cancel button was clicked
						return;

					if (IdentifierHelper.IsPartOfMemberAccess(code, pos) == false)
						code = StringHelper.ReplaceWord(code, key, ReservedTypeNames[key], true, true);
				}
			}
	}

	/// <summary>
	/// String and Object are reference types. An expression of unknown data type counts only if it
	/// is not a literal and names a delegate variable or delegate field. Every other data type
	/// returns false.
	/// </summary>
	public static bool IsReferenceTypeExpression(string expression)
	{
		switch (TypeNameHelper.GetDataType(expression))
		{
			case DataType.String:
			case DataType.Object:
				return true;

			case DataType.None:
				if (CodeAnalysis.IsLiteral(expression)) // a literal like Nothing, 5, or "abc" or when using option strict off: MyObject
					return false;

				if (UserSymbolTracker.Instance.IsDelegateVariable(expression)) // an enum member
					return true;

				if (CSConvert.Converter.IsDelegateField(expression))
					return true;

				break;
		}

		return false;
	}

	/// <summary>
	/// Not the exact inverse of IsReferenceTypeExpression: an unknown-type expression matching none
	/// of the checks below is false in both.
	/// </summary>
	public static bool IsValueExpression(string expression)
	{
		switch (TypeNameHelper.GetDataType(expression))
		{
			case DataType.String:
			case DataType.Object:
				return false;

			case DataType.None:
				if (CodeAnalysis.IsLiteral(expression)) // a literal like Nothing, 5, or "abc" or when using option strict off: MyObject
					return true;

				if (UserSymbolTracker.Instance.FindVariable(expression) != null || UserSymbolTracker.Instance.IsMemberOfCurrentType(expression)) // an out-of-order local declaration or a local method
					return true;

				if (CSConvert.Converter.IsSimpleValueMemberAccess(expression, TypeScope.Instance.GetTypeName()))
					return true;

				if (CSConvert.Converter.IsKnownQualifiedMember(expression, TypeScope.Instance.GetTypeName()))
					return true;

				return false;
		}

		return true;
	}

	public static bool IsXNamespace(string typeName)
	{
		if (typeName == "XNamespace" || typeName == "System.Xml.Linq.XNamespace")
			return true;

		return false;
	}

	/// <summary>
	/// Exact match only, in short or namespace-qualified form; any other spelling returns false.
	/// </summary>
	public static bool HasEqualityOperator(string typeName)
	{
		switch (typeName)
		{
			case "Type":
			case "Uri":
			case "XName":
			case "MethodBase":
			case "IDictionary":
			case "System.Type":
			case "System.Uri":
			case "System.Xml.Linq.XName":
			case "System.Reflection.MethodBase":
			case "System.Collections.IDictionary":
				return true;
		}

		return false;
	}

	public static bool IsXElement(string typeName)
	{
		if (typeName == "XElement" || typeName == "System.Xml.Linq.XElement")
			return true;

		return false;
	}


	/// <summary>
	/// Checks the current file first, then referenced assemblies; Action is accepted at any arity
	/// as a last resort.
	/// </summary>
	public static bool IsKnownMethod(string name, int arity)
	{
		if (UserSymbolTracker.Instance.IsSubDelegate(name, arity)) // method in current file
			return true;

		if (CSConvert.Converter.IsSubDelegate(name, arity))
			return true;

		return name == "Action" || name == "System.Action"; // framework Sub delegate when no references are loaded
	}

	// a delegate type of the name, declared in the converted code or in a referenced assembly
	public static bool IsDelegateType(string name, int arity)
	{
		return UserSymbolTracker.Instance.IsDelegateType(name, arity) || CSConvert.Converter.IsDelegateType(name, arity);
	}

	/// <summary>
	/// Types declared in the converted code are checked before public types in references.
	/// </summary>
	public static bool IsKnownType(string name, int arity)
	{
		if (UserSymbolTracker.Instance.IsKnownType(name, arity))
			return true;

		if (CSConvert.Converter.IsPublicType(name, arity))
			return true;

		return false;
	}

	/// <summary>
	/// A keyword maps straight to its VB name and is not registered. "dynamic" becomes Object and
	/// sets HasDynamicType. A reserved name is qualified unless user code declares it, and anything
	/// else passes through. E.g. "Assembly" gives "System.Reflection.Assembly", registered with
	/// TypeUsageTracker when RecordTypeNames is on.
	/// </summary>
	public static string ConvertTypeName(string typeName)
	{
		// The Object check uses the incoming name, before any mapping.
		if (ConversionState.RecordTypeNames && typeName == CSharpKeywords.Object)
			SystemObjectQualified = true;

		string ret;

		if (TypeKeywords.TryGetValue(typeName, out string converted))
			ret = converted;
		else
		{
			if (typeName == "dynamic")
			{
				ret = "Object";
				MarkDynamicType();
			}
			else if (ReservedTypeNames.ContainsKey(typeName) && UserSymbolTracker.Instance.IsKnownType(typeName, 0) == false)
				ret = ReservedTypeNames[typeName];
			else
				ret = typeName;

			if (ret.Length > 0 && ConversionState.RecordTypeNames)
				TypeUsageTracker.Register(ret);
		}

		return ret;
	}

	public static bool IsNonGenericCollection(string typeName)
	{
		if (typeName == "ArrayList" || typeName == "Queue" || typeName == "Hashtable" || typeName == "Stack" || typeName == "StringCollection")
			return true;

		return false;
	}

	/// <summary>
	/// Maps VB integer names to framework struct names, e.g. "Integer" to "Int32"; any other name
	/// only loses its type arguments.
	/// </summary>
	public static string GetFrameworkTypeName(string typeName)
	{
		switch (typeName) // in C# the language name is used for member access
		{
			case "Short": return "Int16"; // this list of language names doesn't need to be exhaustive
			case "Integer": return "Int32";
			case "Long": return "Int64";
			case "UShort": return "UInt16";
			case "UInteger": return "UInt32";
			case "ULong": return "UInt64";
		}

		return ExpressionHelper.StripTypeArguments(typeName);
	}

	/// <summary>
	/// With a member access, the first identifier of memberAccess is tested only when expression is
	/// a literal; otherwise false. Without one, expression itself is tested.
	/// </summary>
	public static bool IsIntPtrAccess(string expression, string memberAccess)
	{
		string propertyIdentifier;

		if (memberAccess.Length > 0)
		{
			if (CodeAnalysis.IsLiteral(expression))
				propertyIdentifier = IdentifierHelper.GetIdentifierAt(memberAccess, 0);
			else
				return false;
		}
		else
			propertyIdentifier = expression;

		return IsIntPtr(propertyIdentifier);
	}

	public static bool IsUIntPtrAccess(string expression, string memberAccess)
	{
		string propertyIdentifier;

		if (memberAccess.Length > 0)
		{
			if (CodeAnalysis.IsLiteral(expression))
				propertyIdentifier = IdentifierHelper.GetIdentifierAt(memberAccess, 0);
			else
				return false;
		}
		else
			propertyIdentifier = expression;

		return IsUIntPtr(propertyIdentifier);
	}

	public static bool IsIntPtr(string typeName)
	{
		if (typeName == "IntPtr" || typeName == "System.IntPtr")
			return true;

		return false;
	}

	public static bool IsUIntPtr(string typeName)
	{
		if (typeName == "UIntPtr" || typeName == "System.UIntPtr")
			return true;

		return false;
	}


	/// <summary>
	/// The bucket key drops type arguments, but a match needs both the exact arity and the exact
	/// FullName; the first match wins.
	/// </summary>
	public static InterfaceEntry FindMethod(string name, int arity, IReadOnlyDictionary<string, List<InterfaceEntry>> methods)
	{
		string key = ExpressionHelper.StripTypeArguments(name);

		if (methods.ContainsKey(key))
			foreach (var method in methods[key])
				if (method.Arity == arity && method.FullName == name)
					return method;

		return null;
	}

	/// <summary>
	/// Same bucket lookup as FindMethod, with matching within the bucket left to
	/// TypeNameHelper.FindEntry.
	/// </summary>
	public static InterfaceEntry FindMethodByArity(string name, int arity, IReadOnlyDictionary<string, List<InterfaceEntry>> methods)
	{
		string key = ExpressionHelper.StripTypeArguments(name);

		if (methods.ContainsKey(key))
			return TypeNameHelper.FindEntry<InterfaceEntry>(name, arity, methods[key]);

		return null;
	}

	public static bool HasTypeWithFullName(string name, int arity, IReadOnlyDictionary<string, List<InterfaceEntry>> methods)
	{
		string key = ExpressionHelper.StripTypeArguments(name);

		if (methods.ContainsKey(key))
			foreach (var method in methods[key])
				if (method.Arity == arity && method.FullName == name)
					return true;

		return false;
	}


	/// <summary>
	/// Finds the declaring entry by name and arity, then looks for a signature in that entry
	/// matching the call. If none matches, it tries each base interface through the current file
	/// and then the converter. On failure both names come back empty.
	/// </summary>
	public static bool TryResolveMethodCall(bool searchCurrentFile, string methodName, string typeArguments, int arity, string containingType, int parameterCount, IReadOnlyList<string> parameterTypes, string returnType, out bool foundOverload, out string resolvedName, out bool isOverload, out string resolvedTypeArguments, out List<string> substitutionParameters, out string firstTypeArgument, bool skipSelf, IReadOnlyDictionary<string, List<InterfaceEntry>> methods)
	{
		substitutionParameters = null; // method-call substitution parameters or the object created by a new-call
		firstTypeArgument = ""; // first type argument (substitution) for a Func or Action lambda (in this case, second substitution type parameter is type arg 1)
		foundOverload = false;
		isOverload = false;
		var methodFound = FindMethodByArity(methodName, arity, methods);

		if (methodFound == null)
		{
			resolvedName = "";
			resolvedTypeArguments = "";
			return false;
		}

		// Key shape is type.count.paramTypes.return; see BuildSignatureKey.
		string signatureKey = BuildSignatureKey(containingType, parameterCount, parameterTypes, returnType);

		string matchingKey = "";
		if (methodFound.Methods.ContainsKey(signatureKey))
			matchingKey = signatureKey;
		else
		{
			List<string> typeArgumentNames = null;

			if (typeArguments.Trim().Length > 0)
			{
				typeArgumentNames = new List<string>();

				// Each type argument becomes its framework name, followed by a backtick if it is
				// generic itself, so it can stand in for a T0, T1 placeholder in stored keys.
				foreach (string s in StringHelper.Split(typeArguments, ',', false))
				{
					ExpressionHelper.SplitTypeName(s.Trim(), out string baseName, out string genericPart, out string arrayPart);
					typeArgumentNames.Add(DeclarationAnalyzer.GetFrameworkTypeName(baseName) + (genericPart.Length > 0 ? "`" : ""));
				}
			}

			// Only candidates with the same parameter count and containing type are tried. A type
			// argument literally named "T" leaves its placeholder in place, e.g. a framework name
			// Foo turns candidate "C.1.T0.Void" into "C.1.Foo.Void", which is compared with the
			// call's key.
			if (typeArgumentNames != null && typeArgumentNames.Count > 0)
				foreach (string candidateKey in methodFound.Methods.Keys)
					if (methodFound.Methods[candidateKey].ParameterCount == parameterCount && methodFound.Methods[candidateKey].MemberName == containingType)
					{
						string temp = candidateKey;
						for (int i = 0; i < typeArgumentNames.Count; i++)
							if (typeArgumentNames[i] != "T")
								temp = StringHelper.Replace(temp, "T" + i, typeArgumentNames[i], true, true);

						if (signatureKey == temp)
						{
							matchingKey = candidateKey;

							break;
						}
					}
		}

		// A signature match resolves to the entry's own full name with no type arguments, carrying
		// that signature's substitution data.
		if (matchingKey.Length > 0 && methodFound.Methods.ContainsKey(matchingKey))
		{
			resolvedName = methodFound.FullName;

			resolvedTypeArguments = "";

			substitutionParameters = methodFound.Methods[matchingKey].SubstitutionParameters;

			firstTypeArgument = methodFound.Methods[matchingKey].FirstTypeArgument;

			return true;
		}
		else
		{
			// No signature matched, so the method is sought on each base interface, skipping the
			// entry for this very name and arity when skipSelf is set.
			foreach (BaseInterface overload in methodFound.BaseInterfaces)
			{
				if (App.IsCancelled)
					break;

				if (skipSelf && methodName == overload.Name && arity == overload.Arity)
					continue;

				string targetTypeArguments;

				// The caller's type arguments are spliced between the overload's first '<' and its
				// matching '>', e.g. "IEnumerable<T>" with "String" gives "IEnumerable<String>". A
				// bare T-form is replaced whole; an overload with none just takes the caller's.
				if (overload.TypeArguments.Length > 0)
				{
					targetTypeArguments = overload.TypeArguments;

					if (typeArguments.Length > 0)
					{
						int ltPos = targetTypeArguments.IndexOf('<');

						if (ltPos > -1)
						{
							int gtPos = BracketHelper.FindClosingBracket(targetTypeArguments, ltPos);

							if (gtPos > -1)
								targetTypeArguments = StringHelper.ReplaceRange(targetTypeArguments, ltPos + 1, gtPos - ltPos - 1, typeArguments);
						}
						else if (StringHelper.StartsWith(targetTypeArguments, 'T'))
							targetTypeArguments = typeArguments;
					}
				}
				else
					targetTypeArguments = typeArguments;

				// The current file is searched only when searchCurrentFile is set; the converter's
				// primary lookup, then its secondary lookup, follow.
				if (searchCurrentFile && UserSymbolTracker.Instance.TryGetExternalMethod(overload.Name, targetTypeArguments, overload.Arity, containingType, parameterCount, parameterTypes, returnType, out foundOverload, out resolvedName, out isOverload, out resolvedTypeArguments, out substitutionParameters, out firstTypeArgument, true))
				{
					// foundOverload, isOverload and resolvedTypeArguments from the nested lookup
					// are overwritten here; resolvedName and the substitution outputs keep the
					// nested values.
					foundOverload = true;

					isOverload = overload.Arity > 0;

					resolvedTypeArguments = overload.TypeArguments;

					// Same splice as above, but a bare T-form is replaced only when the overload's
					// arity equals the call's.
					if (typeArguments.Length > 0 && resolvedTypeArguments.Length > 0)
					{
						int ltPos = resolvedTypeArguments.IndexOf('<');

						if (ltPos > -1)
						{
							int gtPos = BracketHelper.FindClosingBracket(resolvedTypeArguments, ltPos);

							if (gtPos > -1)
								resolvedTypeArguments = StringHelper.ReplaceRange(resolvedTypeArguments, ltPos + 1, gtPos - ltPos - 1, typeArguments);
						}
						else if (StringHelper.StartsWith(resolvedTypeArguments, 'T') && overload.Arity == arity)
							resolvedTypeArguments = typeArguments;
					}

					return true;
				}
				else if (CSConvert.Converter.TryFindPrimaryInterfaceDeclaringMethod(overload.Name, targetTypeArguments, overload.Arity, containingType, parameterCount, parameterTypes, returnType, out foundOverload, out resolvedName, out isOverload, out resolvedTypeArguments, out substitutionParameters, out firstTypeArgument, true) || CSConvert.Converter.TryFindSecondaryInterfaceDeclaringMethod(overload.Name, targetTypeArguments, overload.Arity, containingType, parameterCount, parameterTypes, returnType, out foundOverload, out resolvedName, out isOverload, out resolvedTypeArguments, out substitutionParameters, out firstTypeArgument, true))
				{
					foundOverload = true;

					isOverload = overload.Arity > 0;

					resolvedTypeArguments = overload.TypeArguments;

					if (typeArguments.Length > 0 && resolvedTypeArguments.Length > 0)
					{
						int ltPos = resolvedTypeArguments.IndexOf('<');

						if (ltPos > -1)
						{
							int gtPos = BracketHelper.FindClosingBracket(resolvedTypeArguments, ltPos);

							if (gtPos > -1)
								resolvedTypeArguments = StringHelper.ReplaceRange(resolvedTypeArguments, ltPos + 1, gtPos - ltPos - 1, typeArguments);
						}
						else if (StringHelper.StartsWith(resolvedTypeArguments, 'T') && overload.Arity == arity)
							resolvedTypeArguments = typeArguments;
					}

					return true;
				}
			}
		}

		// Reached when nothing matched or cancel stopped the interface walk.
		resolvedName = "";
		resolvedTypeArguments = "";
		return false;
	}

	/// <summary>
	/// Resolves like TryResolveMethodCall, but the match is the entry listing delegateType among
	/// its member names. Base interfaces are searched through property lookups.
	/// </summary>
	public static bool TryFindDeclaringType(bool searchCurrentFile, string methodName, string delegateType, int arity, out string resolvedName, bool skipSelf, IReadOnlyDictionary<string, List<InterfaceEntry>> methods)
	{
		var methodFound = FindMethodByArity(methodName, arity, methods);

		if (methodFound == null)
		{
			resolvedName = "";
			return false;
		}
		else if (methodFound.MemberNames.Contains(delegateType))
		{
			resolvedName = methodFound.FullName;

			return true;
		}
		else
		{
			foreach (var method in methodFound.BaseInterfaces)
			{
				if (App.IsCancelled)
					break;

				if (skipSelf && methodName == method.Name && arity == method.Arity)
					continue;

				if (searchCurrentFile && UserSymbolTracker.Instance.TryGetExternalProperty(method.Name, delegateType, method.Arity, out resolvedName, true))
				{
					return true;
				}
				else if (CSConvert.Converter.TryFindPrimaryInterfaceDeclaringMember(method.Name, delegateType, method.Arity, out resolvedName, true) || CSConvert.Converter.TryFindSecondaryInterfaceDeclaringMember(method.Name, delegateType, method.Arity, out resolvedName, true))
					return true;
			}
		}

		resolvedName = "";
		return false;
	}

	/// <summary>
	/// E.g. ("Foo", 2, ["Int32", "String"], "Void") gives "Foo.2.Int32.String.Void". The count
	/// comes from parameterCount rather than the list, and null types give "Foo.2.Void".
	/// </summary>
	public static string BuildSignatureKey(string containingType, int parameterCount, IReadOnlyList<string> parameterTypes, string returnType)
	{
		string key = containingType + "." + parameterCount;

		if (parameterTypes != null)
			for (int i = 0; i < parameterTypes.Count; i++)
				key += "." + parameterTypes[i];

		key += "." + returnType;

		return key;
	}
}
