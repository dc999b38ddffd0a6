internal static class LocalVariables
{
	public static bool ParseDeclaration(string declaration, bool parseAllModifiers, out string modifiers, out string typeName, out string arraySize, out System.Collections.Generic.List<string> names, out bool hasInitializer, out System.Collections.Generic.List<string> initializers, out bool hasTypeArguments, out string typeArguments)
	{
		modifiers = "";
		typeName = "";
		//type
		arraySize = "";
		//size
		//If there are multiple variables listed, then they may have different dimensions.
		names = new System.Collections.Generic.List<string>();
		//variable names
		initializers = new System.Collections.Generic.List<string>();
		//initializers
		hasInitializer = false;
		//whether or not there is an initializer
		typeArguments = "";
		//generic type arguments
		hasTypeArguments = false;
		//whether or not there are generic type arguments

		//modifiers
		declaration = declaration.Trim();
		if (CodeSearch.IndexOfWord(declaration, CSKeyword.Static, 0, true) > - 1) //static
		{
			declaration = CodeSearch.ReplaceWord(declaration, CSKeyword.Static, VBKeyword.Static, false, true);
		}

		string typeText, remainder;
		string[] declarators;
		int position = 0;
		string word = "";
		if (parseAllModifiers)
		{
			while ((position = CodeSearch.IndexOfCode(declaration, ' ', 0)) > - 1)
			{
				if (App.Cancelled)
				{
					return false;
				}
				int wordLength = position;
				word = declaration.Substring(0, wordLength);
				if (word == VBKeyword.Public || word == VBKeyword.Private || word == VBKeyword.Protected || word == VBKeyword.Friend || word == VBKeyword.Const || word == VBKeyword.Static || word == VBKeyword.ReadOnly || word == VBKeyword.Shadows || word == VBKeyword.Dim)
				{
					if (modifiers.Length == 0)
					{
						modifiers = word;
					}
					else
					{
						modifiers = modifiers + " " + word;
					}
					declaration = declaration.Substring(word.Length + 1);
				}
				else if (IsUnsupportedModifier(word))
				{
					ConversionNotes.Add(NoteType.Task, "There is no VB equivalent to '" + word + "':");
					ConversionNotes.EndNote();
					declaration = declaration.Substring(word.Length + 1);
				}
				else
				{
					break;
				}
			}
		}
		else
		{
			while ((position = CodeSearch.IndexOfCode(declaration, ' ', 0)) > - 1)
			{
				if (App.Cancelled)
				{
					return false;
				}
				int wordLength = position;
				string staticWord = declaration.Substring(0, wordLength);
				if (staticWord == VBKeyword.Static)
				{
					if (modifiers.Length == 0)
					{
						modifiers = staticWord;
					}
					else
					{
						modifiers = modifiers + " " + staticWord;
					}
					declaration = declaration.Substring(staticWord.Length + 1);
				}
				else if (IsUnsupportedModifier(staticWord))
				{
					ConversionNotes.Add(NoteType.Task, "There is no VB equivalent to '" + staticWord + "':");
					ConversionNotes.EndNote();
					declaration = declaration.Substring(staticWord.Length + 1);
				}
				else
				{
					break;
				}
			}
		}

		typeText = Identifiers.GetTypeName(declaration, 0);
		if (typeText.Length == 0)
		{
			return false;
		}


		remainder = declaration.Substring(typeText.Length);
		if (StringHelper.StartsWithText(StringHelper.RemoveWhitespace(remainder), "(Of"))
		{
			position = CodeSearch.IndexOfCode(remainder, "(Of ", 0, true);
			if (position > - 1)
			{
				int closePosition = Brackets.FindClosing(remainder, position);
				typeArguments = "(" + Brackets.GetInnerText(remainder, position, closePosition) + ")";
				hasTypeArguments = true;
				if (remainder.Length > closePosition + 1 && remainder[closePosition + 1] == '.')
				{
					string nestedType = ExpressionParser.GetOperand(remainder, closePosition + 1, OperatorSet.UnaryOps);
					typeArguments = typeArguments + "." + nestedType;
					remainder = remainder.Remove(closePosition + 1, nestedType.Length + 1);
				}
				remainder = remainder.Remove(position, 1 + closePosition - position);
			}
			else
			{
				typeArguments = "";
			}
		}

		if (CodeSearch.ContainsCode(remainder, 0, '[', true))
		{
			int openBracket = remainder.IndexOf('[');
			int closeBracket = Brackets.FindClosingBracket(remainder, openBracket);
			if (closeBracket > - 1)
			{
				arraySize = remainder.Substring(openBracket, 1 + closeBracket - openBracket);
				remainder = remainder.Substring(closeBracket + 1);
			}
		}
		else if (!StringHelper.Contains(remainder, ' '))
		{
			return false;
		}

		typeName = TypeConverter.ConvertType(typeText);
		if (typeName == CSKeyword.Var)
		{
			declarators = new string[] {remainder};
		}
		else
		{
			declarators = CodeSearch.SplitCode(remainder, ',', false);
		}

		for (int index = 0; index < declarators.Length; index++)
		{
			string declarator = declarators[index].Trim();

			string name = Identifiers.GetIdentifier(declarator, 0);
			if (name.Length == 0)
			{
				return false;
			}

			names.Add(name);

			string rest = declarator.Trim().Substring(name.Length);
			if (CodeSearch.ContainsCode(rest, 0, '=', true))
			{
				int equalsPosition = rest.IndexOf('=');
				initializers.Add(rest.Substring(equalsPosition + 1).TrimStart(new char[] {}).TrimEnd(';'));
				hasInitializer = true;
			}
			else
			{
				initializers.Add("");
			}
		}

		return true;
	}
	public static void ConvertLocal(ref string line, bool register)
	{
		string procedureName = Procedures.Instance.CurrentName();
		ArrayConversion.ConvertDeclaration(ref line);
		ModifierConversion.ConvertModifiers(ref line, false, true);

		int newPosition = CodeSearch.IndexOfWord(line, VBKeyword.New, 0, true);
		if (newPosition > - 1)
		{
			int equalsPosition = line.IndexOf('=');
			if (equalsPosition == - 1 || newPosition < equalsPosition)
			{
				line = StringHelper.ReplaceAt(line, newPosition, VBKeyword.New.Length, VBKeyword.Shadows);
			}
		}

		if (CodeSearch.IndexOfWord(line, CSKeyword.Const, 0, true) > - 1 && CodeSearch.IsWordAt(line, line.Length - 1, CSKeyword.Const, false, true) == false)
		{
			line = CodeSearch.ReplaceWord(line, CSKeyword.Const, VBKeyword.Const, false, true);
		}

		//XSharp: readonly
		if (CodeSearch.IndexOfWord(line, CSKeyword.ReadOnly, 0, true) > - 1 && CodeSearch.IsWordAt(line, line.Length - 1, CSKeyword.ReadOnly, false, true) == false)
		{
			line = CodeSearch.ReplaceWord(line, CSKeyword.ReadOnly, VBKeyword.ReadOnly, false, true);
		}

		bool isReadOnly = CodeSearch.IndexOfWord(line, VBKeyword.ReadOnly, 0, true) > - 1;


		string modifiers, typeName, arraySize;
		System.Collections.Generic.List<string> names;
		bool hasInitializer;
		System.Collections.Generic.List<string> initializers;
		bool hasTypeArguments;
		string typeArguments;
		if (ParseDeclaration(line, true, out modifiers, out typeName, out arraySize, out names, out hasInitializer, out initializers, out hasTypeArguments, out typeArguments))
		{
			line = CodeSearch.LeadingWhitespace(line) + modifiers;
			for (int index = 0; index < names.Count; index++)
			{
				if (Variables.Instance.IsWithEvents(names[index]))
				{
					line = line + " " + VBKeyword.WithEvents;
					if (!register)
					{
						Variables.Instance.ClearWithEvents(names[index]);
					}
				}

				if (hasInitializer || hasTypeArguments)
				{
					if (Options.Current.ArrayBoundsOnType)
					{
						line = line + " " + names[index] + " " + VBKeyword.As + " " + typeName + typeArguments + arraySize;
					}
					else
					{
						line = line + " " + names[index] + arraySize + " " + VBKeyword.As + " " + typeName + typeArguments;
					}
					if (initializers[index].Length > 0)
					{
						string initializer = initializers[index];
						if (ArrayConversion.ConvertInitializer(ref initializer, typeName, typeArguments, arraySize))
						{
							initializers[index] = initializer;
						}
						line = line + " = " + initializers[index];
					}
				}
				else
				{
					line = line + " " + names[index];
					if (!Options.Current.ArrayBoundsOnType)
					{
						line = line + arraySize;
					}
				}

				if (index < names.Count - 1)
				{
					line = line + ",";
				}

				if (register)
				{
					bool isPrivate = CodeSearch.IndexOfWord(line, VBKeyword.Private + " ", 0, true) > - 1;
					bool isFriend;
					if (isPrivate)
					{
						isFriend = false;
					}
					else
					{
						isFriend = CodeSearch.IndexOfWord(line, VBKeyword.Friend, 0, true) > - 1 && CodeSearch.IndexOfWord(line, VBKeyword.Protected, 0, true) == - 1;
					}
					Variables.Instance.AddLocal(names[index], isPrivate, procedureName, typeName, CodeSearch.IndexOfWord(modifiers, VBKeyword.Static, 0, true) > - 1, isReadOnly, typeArguments, arraySize, true, isFriend, false);

					if (isReadOnly)
					{
						ProcedureInfo procedure = Variables.Instance.CurrentProcedure;
						if (procedure != null)
						{
							procedure.AddVariable(names[index], arraySize.Length > 0, CodeOrigin.UserCode, isPrivate);
						}
					}
				}
				else
				{
					string variableType;
					VariableKind variableKind;
					if (Variables.Instance.TryGetVariable(names[index], out variableType, out variableKind) && variableKind != VariableKind.None)
					{
						Variables.Instance.UpdateVariable(names[index], false, false, variableKind);
					}
				}
			}

			if (!(hasInitializer || hasTypeArguments))
			{
				line = line + " " + VBKeyword.As + " " + typeName;
				if (Options.Current.ArrayBoundsOnType)
				{
					line = line + arraySize;
				}
			}
		}

	}
	public static void ConvertField(ref string line, TypeDeclaration owner, System.Collections.Generic.List<string> lines, ref int lineIndex)
	{
		string modifiers, typeName, arraySize;
		System.Collections.Generic.List<string> names;
		bool hasInitializer;
		System.Collections.Generic.List<string> initializers;
		bool hasTypeArguments;
		string typeArguments;
		if (ParseDeclaration(line, false, out modifiers, out typeName, out arraySize, out names, out hasInitializer, out initializers, out hasTypeArguments, out typeArguments))
		{
			if (modifiers.Length > 0)
			{
				if (CodeSearch.ContainsCode(modifiers, 0, VBKeyword.Static, false, true))
				{
					line = CodeSearch.LeadingWhitespace(line) + modifiers;
				}
				else
				{
					line = CodeSearch.LeadingWhitespace(line) + VBKeyword.Dim + " " + modifiers;
				}
			}
			else
			{
				line = CodeSearch.LeadingWhitespace(line) + VBKeyword.Dim;
			}

			for (int index = 0; index < names.Count; index++)
			{
				int foundLine;
				if (initializers[index].Length == 0 && LineSearch.FindInFollowingLines(lines, CSKeyword.Out + " " + names[index], lineIndex, false, false, out foundLine, "", false))
				{
					hasInitializer = true;
					for (int other = 0; other < names.Count; other++)
					{
						if (initializers[other].Length == 0)
						{
							initializers[other] = "Nothing";
						}
					}
					break;
				}
			}

			for (int index = 0; index < names.Count; index++)
			{
				string inferredType = "";
				string inferredTypeArguments = "";
				string inferredSize = "";
				if (hasInitializer || hasTypeArguments)
				{
					if (hasInitializer)
					{
						if (StringHelper.StartsWithText(initializers[index], "Function(") && TypeConverter.IsSubDelegate(typeName, GenericHelper.GetArguments(typeArguments)))
						{
							initializers[index] = CodeSearch.ReplaceWord(initializers[index], VBKeyword.Function, VBKeyword.Sub, false, true);
						}

						if (typeName == CSKeyword.Var)
						{
							if (StringHelper.StartsWithText(initializers[index], "new{"))
							{
								//This declares a class and a variable in a single step.
								int openBrace = initializers[index].IndexOf('{');
								int closeBrace = Brackets.FindClosing(initializers[index], openBrace);
								if (closeBrace > - 1)
								{
									foreach(string member in CodeSearch.SplitCode(Brackets.GetContent(initializers[index], openBrace, closeBrace), ',', false))
									{
										int equalsPosition = member.IndexOf('=');
										if (equalsPosition > - 1)
										{
											string memberName = member.Substring(0, equalsPosition).Trim();
											string memberValue = member.Substring(equalsPosition + 1).Trim();
											if (memberName.Length > 0 && memberValue.Length > 0)
											{
												string memberType, memberTypeArguments, memberSize;
												if (TypeInference.InferType(memberValue, out memberType, out memberTypeArguments, out memberSize, false, false))
												{
													Variables.Instance.AddField(names[index] + "." + memberName, false, memberType, owner.Members.Count, false, memberTypeArguments, memberSize, false, owner.Name, owner.GenericParameters.Length > 0, false);
												}
											}
										}
									}
								}
							}
							else
							{
								TypeInference.InferType(initializers[index], out inferredType, out inferredTypeArguments, out inferredSize, false, false);
							}
						}
					}

					if (initializers[index].Length > 0 && typeName == CSKeyword.Var)
					{
						line = line + " " + names[index];
						int namePosition = CodeSearch.IndexOfCode(initializers[index], names[index], 0, false);
						if (namePosition > - 1)
						{
							if (inferredType.Length > 0 && !Identifiers.IsPartOfMemberAccess(initializers[index], namePosition))
							{
								if (Options.Current.ArrayBoundsOnType)
								{
									line = line + " " + VBKeyword.As + " " + inferredType + inferredTypeArguments + inferredSize;
								}
								else
								{
									line = line + inferredSize + " " + VBKeyword.As + " " + inferredType + inferredTypeArguments;
								}
							}
						}

						line = line + " = " + initializers[index];
					}
					else
					{
						if (Options.Current.ArrayBoundsOnType)
						{
							line = line + " " + names[index] + " " + VBKeyword.As + " " + typeName + typeArguments + arraySize;
						}
						else
						{
							line = line + " " + names[index] + arraySize + " " + VBKeyword.As + " " + typeName + typeArguments;
						}
						if (initializers[index].Length > 0)
						{
							string initializer = initializers[index];
							if (ArrayConversion.ConvertInitializer(ref initializer, typeName, typeArguments, arraySize))
							{
								initializers[index] = initializer;
							}
							line = line + " = " + initializers[index];
						}
					}
				}
				else
				{
					line = line + " " + names[index];
					if (!Options.Current.ArrayBoundsOnType)
					{
						line = line + arraySize;
					}
				}

				if (index < names.Count - 1)
				{
					line = line + ",";
				}

				string fieldType;
				if (inferredType.Length > 0)
				{
					fieldType = inferredType;
				}
				else if (owner.TypeAliases != null && owner.TypeAliases.ContainsKey(typeName))
				{
					fieldType = owner.TypeAliases[typeName];
				}
				else
				{
					fieldType = typeName;
				}

				string fieldTypeArguments;
				if (inferredTypeArguments.Length > 0)
				{
					fieldTypeArguments = inferredTypeArguments;
				}
				else
				{
					fieldTypeArguments = typeArguments;
				}

				string fieldSize;
				if (inferredSize.Length > 0)
				{
					fieldSize = inferredSize;
				}
				else
				{
					fieldSize = arraySize;
				}

				bool isStatic = CodeSearch.IndexOfWord(modifiers, VBKeyword.Static, 0, true) > - 1;
				Variables.Instance.AddField(names[index], false, fieldType, owner.Members.Count, isStatic, fieldTypeArguments, fieldSize, true, owner.Name, owner.GenericParameters.Length > 0, false);
			}


			if (!(hasInitializer || hasTypeArguments))
			{
				line = line + " " + VBKeyword.As + " " + typeName;
				if (Options.Current.ArrayBoundsOnType)
				{
					line = line + arraySize;
				}
			}

			//This could be an inline initialization of an array.
			int equalsIndex = line.IndexOf('=');
			if (arraySize.Length > 0 && equalsIndex > - 1 && CodeSearch.NextNonSpace(line, equalsIndex + 1) == '{')
			{
				int openBrace = line.IndexOf('{', equalsIndex + 1);
				int closeBrace = Brackets.FindClosing(line, openBrace);

				ArrayConversion.ConvertArrayInitializer(ref line, typeName, ElementKind.ArrayType, openBrace, ref closeBrace);
			}
		}
	}
	public static void ConvertTupleDeclaration(ref string line, bool isField)
	{
		string modifiers = "";
		if (isField)
		{
			string accessModifier = AccessModifiers.GetAccessModifier(line);
			if (accessModifier.Length > 0)
			{
				int position = CodeSearch.IndexOfWord(line, accessModifier, 0, true);
				line = line.Remove(position, (accessModifier + " ").Length);

				modifiers = modifiers + ModifierConversion.ConvertAccess(accessModifier) + " ";
			}
			else
			{
				modifiers += "Private ";
			}

			int staticPosition = CodeSearch.IndexOfWord(line, "static ", 0, true);
			if (staticPosition > - 1)
			{
				line = line.Remove(staticPosition, "static ".Length);

				modifiers += "Shared ";
			}

			int readOnlyPosition = CodeSearch.IndexOfWord(line, "readonly ", 0, true);
			if (readOnlyPosition > - 1)
			{
				line = line.Remove(readOnlyPosition, "readonly ".Length);
				modifiers += "ReadOnly ";
			}
		}

		if (CodeSearch.ContainsCode(line, 0, '(', true))
		{
			int openParen = line.IndexOf('(');
			int closeParen = Brackets.FindClosing(line, openParen);
			if (closeParen > - 1 && closeParen + 1 < line.Length)
			{
				int nameStart;
				string arraySize, name;
				if (CodeSearch.NextNonSpace(line, closeParen + 1) == '[')
				{
					int openBracket = line.IndexOf('[', closeParen + 1);
					int closeBracket = Brackets.FindClosingBracket(line, openBracket);
					if (closeBracket == - 1)
					{
						return;
					}
					arraySize = line.Substring(openBracket, 1 + closeBracket - openBracket);
					nameStart = closeBracket + 1;
				}
				else
				{
					arraySize = "";
					nameStart = closeParen + 1;
				}

				name = Identifiers.GetTypeName(line, nameStart);
				if (name.Length > 0)
				{
					int afterName = StringHelper.IndexOfText(line, name, nameStart) + name.Length;
					char nextChar = CodeSearch.NextNonSpace(line, afterName);
					if (afterName == line.Length || nextChar == '=')
					{
						string tupleType;
						System.Collections.Generic.List<string> elementNames;
						int elementCount;
						tupleType = TupleConversion.ConvertElements(Brackets.GetContent(line, openParen, closeParen), true, null, out elementNames, out elementCount, "", false, false, false, - 1, true);
						string initializer;
						if (nextChar == '=')
						{
							initializer = line.Substring(afterName);
						}
						else
						{
							initializer = "";
						}

						if (isField)
						{
							line = CodeSearch.LeadingWhitespace(line) + modifiers + " " + name + " As (" + tupleType + ")" + arraySize + initializer;
						}
						else
						{
							line = CodeSearch.LeadingWhitespace(line) + "Dim " + name + " As (" + tupleType + ")" + arraySize + initializer;
						}
					}
				}
			}
		}
	}

	private static bool IsUnsupportedModifier(string modifier)
	{
		if (modifier == "volatile" || modifier == "checked" || modifier == "unchecked")
		{
			return true;
		}
		return false;
	}
}
