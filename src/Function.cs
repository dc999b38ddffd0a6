using System.Collections.Generic;

// a method, property or field of a type of a referenced assembly, as calls to it are matched: its kind, name, type,
// signature and parameters (Concrete_Function adds its result type and the rewriting of the calls)
internal abstract class Function
{
	protected Function(Function_Type param_function_type, string param_name, bool param_is_protected, bool param_is_static,
		string param_type_name, string param_full_type_name, int param_arity, bool param_has_getter, bool param_has_setter,
		IReadOnlyList<VariableInfo> param_parameters, int param_required_count, TypeReference param_variance,
		bool param_has_return, bool param_is_abstract, bool param_is_generic)
	{
		Kind = param_function_type;
		tokenized_identifier_name = param_name;
		IsProtected = param_is_protected;
		source_proprietary_code = param_is_static;
		constructor_identifier = param_type_name;
		string_comparison_modifier = param_full_type_name;
		parameters_count = param_arity;
		HasGetter = param_has_getter;
		HasSetter = param_has_setter;
		method_parameters = param_parameters;
		variance = param_variance;
		IsAbstract = param_is_abstract;
		// Fields and properties always count as returning a value, whatever param_has_return says;
		// the parameter count is 0 where param_parameters is null.
		parameters = new MemberSignature(param_name, param_has_return || param_function_type != Function_Type.Methods,
			param_function_type == Function_Type.Fields, param_function_type == Function_Type.Properties,
			param_parameters != null ? param_parameters.Count : 0, param_required_count, false, param_is_static, param_is_generic);
	}

	public Function_Type Kind { get; }
	public string tokenized_identifier_name { get; }
	public bool IsProtected { get; } // protected
	public bool source_proprietary_code { get; } // shared (static)
	public string constructor_identifier { get; } // the name of the type, as a constructor call writes it
	public string string_comparison_modifier { get; } // the full name of the type
	public int parameters_count { get; } // the type parameter count of the type
	public bool HasGetter { get; } // has a getter
	public bool HasSetter { get; } // has a setter
	public IReadOnlyList<VariableInfo> method_parameters { get; }
	public TypeReference variance { get; } // where the member's type is one of the type parameters
	public bool IsAbstract { get; } // abstract
	public MemberSignature parameters { get; }
	public bool manual_conversion_enabled { get; private set; } // overloaded in its type

	// a property: a call of it without arguments gets the parentheses VB needs to index its result
	public bool is_static
	{
		get { return Kind == Function_Type.Properties; }
	}

	// a member with a type: a property, a field, or a method that returns a value
	public bool is_included
	{
		get { return parameters.ReturnsValue; }
	}

	// the type of the member as VB writes it
	public abstract TypeConversionInfo _modifications_data { get; }

	/// <summary>
	/// Clears only this member; the members it marked through MarkOverloads stay marked.
	/// </summary>
	public void ClearOverloaded()
	{
		manual_conversion_enabled = false;
	}

	// marks this member and the earlier members of its type that have its name and kind as overloads
	public void MarkOverloads(IReadOnlyList<Function> earlier_members)
	{
		foreach (Function member in earlier_members)
		{
			// Names compare exactly, case included, and only members of the same kind count, so a
			// property and a method of one name are not overloads.
			if (member.tokenized_identifier_name == tokenized_identifier_name && member.Kind == Kind)
			{
				// Both sides are marked, so the first member of a name gets marked once a second
				// one is seen.
				member.manual_conversion_enabled = true;
				manual_conversion_enabled = true;
			}
		}
	}

	// the type of the member (name, type arguments, array part; "" for none) and whether it depends on the method's own
	// type parameters
	public void GetMemberType(out string type_name, out string generic_arguments, out string suffix, out bool is_generic)
	{
		// With no type, all three parts are ""; is_generic comes from the signature either way.
		TypeConversionInfo type = _modifications_data;
		type_name = type != null ? type.TypeName : "";
		generic_arguments = type != null ? type.TypeArguments : "";
		suffix = type != null ? type.ArraySuffix : "";
		is_generic = parameters.IsGeneric;
	}
}
