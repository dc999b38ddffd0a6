/*
 * Represents one convertible function and rewrites references to it inside a line of converted
 * code held as a string. The constructor stores naming and type data and decides whether an arrow
 * body is allowed. The _modifications_data getter lazily builds one shared TypeConversionInfo,
 * which append_type specializes for each call site's type arguments. The public _try_ methods look
 * for the identifier at position end, check what it refers to, and then either rewrite the usage
 * through TypeConversionInfo.ConvertUsage or pass the argument list to
 * _modify_when_ref_or_out_arguments_match. That method converts argument values and splits inline
 * out declarations into separate statements. Callers pass output, and often end, by reference, and
 * get back the edited text and a shifted position.
 */
using System.Collections.Generic;
using System.Text;
using Mono.Cecil;

internal sealed class Concrete_Function : Function
{
	/// <summary>
	/// Cached result of _modifications_data; it stays null until the getter first builds it.
	/// </summary>
	private TypeConversionInfo _write;

	private readonly string _generic_class;
	private readonly string _method_group_name;
	private readonly string _type_suffix;

	private readonly bool _append_return_type;

	/// <summary>
	/// Set once _write is built, so the getter builds it at most once.
	/// </summary>
	private bool _modifications_data_created;

	public bool _can_transpile_all_statements { get; }

	/// <summary>
	/// Only assigned for Function_Type.Methods; other function types keep false.
	/// </summary>
	public bool _can_declare_with_arrow_expression_body { get; }

	public IReadOnlyList<string> _implemented_interface_code { get; }

	public bool _added_to_dependent_delegate_group { get; }

	public TypeDefinition _appended_class_type_definition { get; }

	public Concrete_Function(Function_Type param_function_type, string param_class, string param_generic_class,
		bool param_ignore_declaration, bool param_is_static, TypeDefinition param_class_type_definition, string param_name,
		string param_return_type, int param_access_modifier, bool param_is_readonly, bool param_is_static_constructor,
		string param_method_group_name, string param_type_suffix, IReadOnlyList<VariableInfo> param_parameters,
		int param_environment, TypeReference param_variance, bool param_is_in_interface_or_shared_member_and_is_from_conversion_list,
		bool param_append_return_type, IReadOnlyList<string> param_implemented_interface_code,
		bool param_can_transpile_all_statements, bool param_is_extension, bool param_added_to_dependent_delegate_group,
		bool param_has_external_delegate_parameters) :
		base(param_function_type, param_class, param_ignore_declaration, param_is_static, param_name,
			param_return_type, param_access_modifier, param_is_readonly, param_is_static_constructor, param_parameters,
			param_environment, param_variance, param_is_in_interface_or_shared_member_and_is_from_conversion_list,
			param_is_extension, param_has_external_delegate_parameters)
	{
		_generic_class = param_generic_class;

		_append_return_type = param_append_return_type;

		_method_group_name = param_method_group_name;
		_type_suffix = param_type_suffix;

		_added_to_dependent_delegate_group = param_added_to_dependent_delegate_group;

		_appended_class_type_definition = param_class_type_definition;

		if (param_function_type == Function_Type.Methods)
		{
			// True when the function is not an interface or shared member from the conversion
			// list; otherwise true only when it returns exactly System.Threading.Tasks.Task and
			// has an empty method group name.
			_can_declare_with_arrow_expression_body = !param_is_in_interface_or_shared_member_and_is_from_conversion_list ||
				param_is_in_interface_or_shared_member_and_is_from_conversion_list &&
				param_return_type == "System.Threading.Tasks.Task" && param_method_group_name.Length == 0;
		}

		_can_transpile_all_statements = param_can_transpile_all_statements;

		_implemented_interface_code = param_implemented_interface_code;
	}

	public override TypeConversionInfo _modifications_data
	{
		get
		{
			// Built only when the function is included and has a generic class; otherwise the
			// cached value is returned, which is null if it was never built. A value once built is
			// never rebuilt.
			if (is_included && !_modifications_data_created && _generic_class.Length > 0)
			{
				string modified_class = ExpressionHelper.Convert_Suffix(_type_suffix);
				string a_class = GenericArguments.ConvertToVB(_method_group_name);
				_write = new TypeConversionInfo(_generic_class, a_class, modified_class,
					variance, _append_return_type);
				_modifications_data_created = true;
			}
			return _write;
		}
	}

	private TypeConversionInfo append_type(string type, string generic_arguments)
	{
		// Starts from the shared conversion data and replaces it only when the call site's type
		// arguments substitute a type parameter, so the shared instance itself is not modified
		// here.
		var write = _modifications_data;
		string declaring_type = write.TypeName;
		string a_class = write.TypeArguments;
		string suffix = write.ArraySuffix;
		if (GenericArguments.SubstituteTypeParameter(generic_arguments, write.TypeParameterReference, type, ref declaring_type, ref a_class,
			ref suffix, false))
		{
			// The substituted copy has an empty TypeReference and no return-type append.
			write = new TypeConversionInfo(declaring_type, a_class, suffix, new TypeReference(), false);
		}
		return write;
	}

	public bool _try_append_type_for_var_declaration_and_modify(ref string output, bool manual_conversion,
		bool is_outlined, string root_namespace, ref int end)
	{
		string fixed_string;
		// The field and parameterless-reference attempt is skipped only when the name is Count and
		// the function takes parameters; in every other case it runs first and ends the method
		// with true if it rewrites output.
		if (parameters_count <= 0 || !(tokenized_identifier_name == "Count"))
		{
			if (!CSConvert.Converter.TryGetFieldType(tokenized_identifier_name, string_comparison_modifier, out fixed_string) &&
				StatementsCS.ConvertParameterlessRef(ref output, ref end, tokenized_identifier_name, Scope.Global,
					source_proprietary_code, string_comparison_modifier))
			{
				return true;
			}
		}

		string original_identifier;
		int start, param_delta;
		string generic_arguments;
		// Only value-returning functions are rewritten here, and only when a call reference is
		// found at end.
		if (parameters.ReturnsValue && MemberReferences.FindCallReference(output,
			tokenized_identifier_name, end, parameters, out original_identifier, out start, out param_delta, out generic_arguments))
		{
			if (MemberReferences.RefersToMethod(output, tokenized_identifier_name, end, Scope.Global,
				source_proprietary_code, string_comparison_modifier, parameters_count, null, original_identifier,
				root_namespace, parameters, manual_conversion, is_outlined ? CodeOrigin.CSharp : CodeOrigin.VB,
				method_parameters, manual_conversion_enabled, false, false, false))
			{
				if (generic_arguments.Length == 0 && parameters.ParameterCount > 0)
				{
					// When the call has no explicit type arguments, they are inferred from its
					// arguments against the declared parameters.
					generic_arguments = GenericArguments.InferTypeArguments(output, end, param_delta, method_parameters);
				}
				TypeConversionInfo modifications_data = append_type(original_identifier, generic_arguments);
				int m = start;
				TypeConversionInfo.ConvertUsage(modifications_data, ref output, ref start, ref param_delta,
					root_namespace);
				// ConvertUsage may insert text and move start; end shifts by the same amount, so
				// if start moves from 10 to 14, an end of 20 becomes 24.
				end = end + (start - m);
				return true;
			}
		}
		return false;
	}

	public bool _try_modify_shared_member_invocation(ref string output, bool manual_conversion, bool is_outlined, string root_namespace, ref int end)
	{
		// Only static functions are handled by this method.
		if (!is_static)
		{
			return false;
		}

		string original_identifier;
		int start, param_delta;
		string generic_arguments;
		if (_modifications_data.IsDelegate)
		{
			string class_type_name;
			// The receiver is the text before the member access; it is empty when the identifier
			// stands alone.
			if (IdentifierHelper.IsPartOfMemberAccess(output, end))
			{
				class_type_name = MemberReferences.GetReceiver(output, end);
			}
			else
			{
				class_type_name = "";
			}
			if (class_type_name.Length == 0 || !MemberReferences.ReceiverFits(Scope.Global,
				string_comparison_modifier, parameters_count, null, source_proprietary_code, class_type_name,
				TypeScope.Instance.GetTypeName(), is_outlined ? CodeOrigin.CSharp : CodeOrigin.VB, null))
			{
				// For a delegate with no receiver, or a receiver that doesn't fit, an argument
				// list directly after the name gets an empty call inserted ahead of it, so F(1)
				// becomes F()(1).
				int a_end = end + tokenized_identifier_name.Length;
				if (a_end < output.Length && output[a_end] == '(')
				{
					// a_start equals a_end here, because the character at a_end was just checked
					// to be the opening parenthesis.
					int a_start = output.IndexOf('(', a_end);
					int closing_parenthesis = BracketHelper.FindClosingBracket(output, a_start);
					if (closing_parenthesis > -1)
					{
						// The insertion is skipped when another call already follows, as in
						// F(1)(2), or when the word Property appears anywhere in the line.
						if (closing_parenthesis == output.Length - 1 || StringHelper.NextChar(output, closing_parenthesis + 1) != '(')
						{
							if (StringHelper.IndexOfWord(output, "Property", 0, true) == -1)
							{
								output = output.Insert(a_end, "()");
							}
						}
					}
				}
			}
		}

		if (MemberReferences.FindCallReference(output, tokenized_identifier_name,
			end, parameters, out original_identifier, out start, out param_delta, out generic_arguments))
		{
			if (MemberReferences.RefersToMethod(output, tokenized_identifier_name, end, Scope.Global,
				source_proprietary_code, string_comparison_modifier, parameters_count, null, original_identifier,
				root_namespace, parameters, manual_conversion, is_outlined ? CodeOrigin.CSharp : CodeOrigin.VB,
				null, false, false, false, false))
			{
				// The rewrite below is the same as in
				// _try_append_type_for_var_declaration_and_modify, but without inferring missing
				// type arguments.
				TypeConversionInfo modifications_data = append_type(original_identifier, generic_arguments);
				int m = start;
				TypeConversionInfo.ConvertUsage(modifications_data, ref output, ref start, ref param_delta, root_namespace);
				end = end + (start - m);
				return true;
			}
		}

		return false;
	}

	public bool _try_modify_generic_invocation(ref string output, bool manual_conversion, bool is_outlined, string root_namespace, ref int end)
	{
		string original_identifier;
		int start, param_delta;
		// Looks for a reference without a call and rewrites it only when it resolves to a field or
		// property, with no type arguments passed to append_type.
		if (MemberReferences.FindReference(output, tokenized_identifier_name, end,
			out original_identifier, out start, out param_delta))
		{
			if (MemberReferences.RefersToFieldOrProperty(output, tokenized_identifier_name, end, Scope.Global,
				source_proprietary_code, string_comparison_modifier, parameters_count, null, original_identifier,
				root_namespace, manual_conversion, is_outlined ? CodeOrigin.CSharp : CodeOrigin.VB, false))
			{
				TypeConversionInfo modifications_data = append_type(original_identifier, "");
				int m = start;
				TypeConversionInfo.ConvertUsage(modifications_data, ref output, ref start, ref param_delta, root_namespace);
				end = end + (start - m);
				return true;
			}
		}
		return false;
	}

	public bool _try_modify_constructor_arguments(ref string output, int end, string type_name, int open_parenthesis_index,
		StringBuilder declarations, List<string> lines, int line_index, MainPass writer, DirectiveState locations)
	{
		if (TypeNameHelper.NamesMatch(type_name, string_comparison_modifier))
		{
			string arguments_text = BracketHelper.GetTrimmedContents(output, open_parenthesis_index);
			if (arguments_text.Length > 0)
			{
				// The argument count must lie between the required and total parameter counts;
				// with 3 parameters of which 1 is required, 1 to 3 arguments pass. An empty
				// argument list never qualifies.
				int argument_count = StringHelper.Split(arguments_text, ',', false).Length;
				if (argument_count <= parameters.ParameterCount && !(argument_count < parameters.RequiredParameterCount) &&
					_modify_when_ref_or_out_arguments_match(ref output, "", true, end, declarations, lines, line_index, writer, locations))
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool _try_modify_arguments_for_invocation(ref string output, int end, string root_namespace, bool manual_conversion,
		StringBuilder declarations, List<string> lines, int line_index, bool is_outlined, MainPass writer, DirectiveState locations)
	{
		string original_identifier;
		int start, param_delta;
		string generic_arguments;
		if (MemberReferences.FindCallReference(output, tokenized_identifier_name, end, parameters,
			out original_identifier, out start, out param_delta, out generic_arguments))
		{
			if (MemberReferences.RefersToMethod(output, tokenized_identifier_name, end, Scope.Global,
				source_proprietary_code, string_comparison_modifier, parameters_count, null, original_identifier,
				root_namespace, parameters, manual_conversion, is_outlined ? CodeOrigin.CSharp : CodeOrigin.VB,
				method_parameters, manual_conversion_enabled, false, false, false))
			{
				// A call whose original identifier is empty is left alone.
				if (original_identifier.Length == 0)
				{
					return false;
				}
				if (_modify_when_ref_or_out_arguments_match(ref output, original_identifier, false, end, declarations, lines, line_index, writer, locations))
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool _modify_when_ref_or_out_arguments_match(ref string output, string original_type,
		bool match_constructor_identifier, int end, StringBuilder declarations, List<string> lines, int line_index,
		MainPass writer, DirectiveState locations)
	{
		string argument_modifier_symbol;
		// Constructors are located by constructor_identifier, other calls by the tokenized name.
		if (match_constructor_identifier)
		{
			argument_modifier_symbol = constructor_identifier;
		}
		else
		{
			argument_modifier_symbol = tokenized_identifier_name;
		}
		if (method_parameters == null)
		{
			return false;
		}
		int open_parenthesis_index;
		string declaration_argument_modifier;
		// Also returns declaration_argument_modifier, which is used later as the call's
		// type-argument text for TryParse and for type-parameter substitution.
		open_parenthesis_index = ExpressionHelper.Open_Parenthesis_Index(output, end, argument_modifier_symbol, out declaration_argument_modifier);
		if (open_parenthesis_index == -1)
		{
			return false;
		}
		string original;
		// Kept so the outlined-call check can restore the text before returning false.
		original = output;
		string arguments_and_parenthetical = BracketHelper.GetTrimmedContents(output, open_parenthesis_index);
		// Length of the argument text before reordering; the final rewrite replaces exactly this
		// many characters after the opening parenthesis.
		int arguments_length = arguments_and_parenthetical.Length;
		bool has_named_arguments;
		List<int> arguments_index_list;
		bool cannot_reorder;
		// Named arguments are moved into parameter order. arguments_index_list records a parameter
		// index for each named slot and -1 for each positional slot, so the original order can be
		// restored at the end.
		has_named_arguments = ArgumentHelper.ReorderNamedArguments(ref arguments_and_parenthetical, parameters.ParameterCount, method_parameters, out arguments_index_list, out cannot_reorder);
		if (cannot_reorder)
		{
			return false;
		}
		string[] arguments;
		bool has_ref_arguments, has_out_arguments;
		if (arguments_and_parenthetical.Trim().Length > 0)
		{
			arguments = StringHelper.Split(arguments_and_parenthetical, ',', false);
			for (int i = 0;i < arguments.Length;i++)
			{
				arguments[i] = arguments[i].Trim();
			}
		}
		else
		{
			arguments = null;
		}
		if (match_constructor_identifier && manual_conversion_enabled && parameters.ParameterCount > 0 && arguments != null && Manual.Is_Outlined_Call(arguments, parameters, method_parameters))
		{
			output = original;
			return false;
		}
		has_ref_arguments = false;
		has_out_arguments = false;
		// An empty argument list leaves nothing to convert.
		if (arguments == null)
		{
			return false;
		}
		if (arguments_and_parenthetical.Length > 0 | has_out_arguments)
		{
			for (int i = 0;i < arguments.Length;i++)
			{
				string argument = arguments[i].Trim();
				// Inline declarations such as out int n, which split into three words, are only
				// handled when a declarations buffer is supplied.
				if (declarations != null && StringHelper.StartsWith(argument, CSharpKeywords.Out + " "))
				{
					string[] string_array = StringHelper.Split(argument, ' ', false);
					if (string_array.Length == 3)
					{
						has_ref_arguments = true;
						string argument_declaration_type = string_array[1].Trim();
						string out_declaring_type, out_generic_arguments, out_suffix, argument_name;
						StatementPosition statement_position;
						string replacement_out_declaration;
						bool out_declaration_inserted;
						// For var, the type is resolved in this order: the first type argument of
						// a TryParse call, then the original type's substituted type parameter,
						// and last the parameter's declared type.
						if (argument_declaration_type == "var")
						{
							if (declaration_argument_modifier.Length > 0 && argument_modifier_symbol == "TryParse")
							{
								argument_declaration_type = GenericArguments.GetFirst(declaration_argument_modifier);
							}
							else
							{
								string parsed_name, parsed_type, parsed_initializer;
								if (method_parameters[i].Reference.PendingIndex > -1 && TypeNameHelper.TryGetExpressionType(original_type, out parsed_name, out parsed_type, out parsed_initializer, false, false) && parsed_type.Length > 0)
								{
									string modified_declaring_type = GenericArguments.Convert_Type_Name(parsed_type, method_parameters[i].Reference.PendingIndex);
									if (modified_declaring_type.Length > 0)
									{
										argument_declaration_type = modified_declaring_type;
									}
								}
							}
							if (argument_declaration_type == "var")
							{
								argument_declaration_type = method_parameters[i].TypeName + method_parameters[i].TypeArguments + method_parameters[i].TypeSuffix;
								out_declaring_type = method_parameters[i].TypeName;
								out_generic_arguments = method_parameters[i].TypeArguments;
								out_suffix = method_parameters[i].TypeSuffix;
							}
							else
							{
								ExpressionHelper.SplitTypeName(argument_declaration_type, out out_declaring_type, out out_generic_arguments, out out_suffix);
							}
						}
						else
						{
							ExpressionHelper.SplitTypeName(argument_declaration_type, out out_declaring_type, out out_generic_arguments, out out_suffix);
						}
						argument_name = string_array[2].Trim();
						// The argument is reduced to out n, and a converted Dim n As int statement
						// is inserted ahead of the current statement, so the variable is declared
						// separately.
						argument = CSharpKeywords.Out + " " + argument_name;
						arguments[i] = argument;
						statement_position = ExpressionHelper.Find_Statement_Position(output);
						replacement_out_declaration = VBKeywords.Dim + " " + argument_name + " " + VBKeywords.As + " " + argument_declaration_type;
						replacement_out_declaration = MainPass.Convert(replacement_out_declaration, true, writer, false);
						ExpressionHelper.InsertConvertedStatement(ref output, statement_position, declarations, replacement_out_declaration, lines, line_index, out out_declaration_inserted, writer, "", locations);
						if (out_declaration_inserted)
						{
							// The inserted statement shifts the call, so the identifier is
							// searched for again past its old position; if it is no longer found,
							// the method returns false.
							end = StringHelper.IndexOfWord(output, argument_modifier_symbol, end + argument_modifier_symbol.Length, true);
							if (end == -1)
							{
								return false;
							}
							open_parenthesis_index = ExpressionHelper.Open_Parenthesis_Index(output, end, argument_modifier_symbol, out _);
							arguments_and_parenthetical = BracketHelper.GetContents(output, open_parenthesis_index);
						}
						// Registers the new local at the current block depth with its split type
						// parts, so later lookups can see it.
						UserSymbolTracker.Instance.TrackLocal(argument_name, false, out_declaring_type, writer.BlockStack.Count, false, out_generic_arguments, out_suffix, true, writer.MemberName, (writer.CurrentTypeName.Length > 0), false);
					}
				}
			}
			for (int i = 0;i < arguments.Length;i++)
			{
				ValueConverter conversion;
				string declaring_type, generic_arguments, suffix;
				if (parameters.HasParamArray)
				{
					bool is_declaration = false;
					string parsed_name, parsed_type, parsed_initializer;
					// When the only argument at the param-array position is the last one and
					// parses as a declaration with an initializer, it is passed through unchanged.
					if (i == parameters.RequiredParameterCount && i == arguments.Length - 1 && TypeNameHelper.TryGetExpressionType(arguments[i], out parsed_name, out parsed_type, out parsed_initializer, false, false) && parsed_initializer.Length > 0)
					{
						is_declaration = true;
					}
					if (i >= parameters.RequiredParameterCount)
					{
						// Each argument from the param-array position onward is converted to the
						// param-array parameter's type; an argument that is unchanged or null is
						// skipped.
						if (is_declaration || arguments[i] == null || !new ValueConverter(method_parameters[parameters.RequiredParameterCount].TypeName, method_parameters[parameters.RequiredParameterCount].TypeArguments, "").ConvertValue(ref arguments[i]))
						{
							continue;
						}
						has_ref_arguments = true;
						continue;
					}
				}

				declaring_type = method_parameters[i].TypeName;
				generic_arguments = method_parameters[i].TypeArguments;
				suffix = method_parameters[i].TypeSuffix;
				// If the call's type arguments fill a type parameter in this parameter's type, the
				// converter uses the substituted type; otherwise it uses the parameter's declared
				// full type.
				if (GenericArguments.SubstituteTypeParameter(declaration_argument_modifier, method_parameters[i].Reference, original_type, ref declaring_type, ref generic_arguments, ref suffix, false))
				{
					conversion = new ValueConverter(declaring_type, generic_arguments, suffix);
				}
				else
				{
					conversion = method_parameters[i].FullType;
				}
				// ByRef parameters keep their argument text as written.
				if (conversion != null && arguments[i] != null && !method_parameters[i].IsByRef && conversion.ConvertValue(ref arguments[i]))
				{
					has_ref_arguments = true;
				}
			}
		}

		// has_ref_arguments is set whenever an out declaration was split off or any value was
		// converted, so an unchanged call leaves output untouched.
		if (has_ref_arguments)
		{
			string modified_arguments;
			modified_arguments = "";
			for (int i = 0;i < arguments.Length;i++)
			{
				modified_arguments = modified_arguments + arguments[i];
				if (i < arguments.Length - 1)
				{
					modified_arguments = modified_arguments + ", ";
				}
			}
			// Named arguments are put back in their original positions using the index list from
			// the reorder step.
			if (has_named_arguments && arguments_index_list != null)
			{
				string[] result_arguments;
				result_arguments = StringHelper.Split(modified_arguments, ',', false);
				modified_arguments = "";
				for (int i = 0;i < arguments_index_list.Count;i++)
				{
					int arg_index = arguments_index_list[i];
					bool is_named_argument = !(arg_index == -1);
					if (i > 0)
					{
						modified_arguments = modified_arguments + ", ";
					}
					if (is_named_argument)
					{
						// Uses the Visual Basic named-argument form Name:=value, taking the value
						// from the slot of the named parameter.
						modified_arguments = modified_arguments + method_parameters[arg_index].Name + ":=" + result_arguments[arg_index].Trim();
					}
					else
					{
						modified_arguments = modified_arguments + result_arguments[i].Trim();
					}
				}
			}
			// Replaces only the original argument span, keeping the parentheses and all text
			// outside them.
			output = StringHelper.ReplaceRange(output, open_parenthesis_index + 1, arguments_length, modified_arguments);
			// If the symbol is not found starting exactly at end, the span at end is overwritten
			// with the symbol's spelling; constructors named String or Decimal keep their original
			// text.
			if (StringHelper.IndexOfWord(output, argument_modifier_symbol, end) != end)
			{
				if (match_constructor_identifier)
				{
					if (argument_modifier_symbol != "String" && argument_modifier_symbol != "Decimal")
					{
						output = StringHelper.ReplaceRange(output, end, argument_modifier_symbol.Length, argument_modifier_symbol);
					}
				}
				else
				{
					output = StringHelper.ReplaceRange(output, end, argument_modifier_symbol.Length, argument_modifier_symbol);
				}
			}
		}
		// Once the argument checks pass, the method returns true even when no argument changed.
		return true;
	}
}
