/// <summary>
/// Turns C# variable declarations into VB declaration lines, rewriting the caller's line in place.
/// ParseDeclaration splits a declaration into modifiers, a type, generic arguments, an array
/// suffix, and parallel lists of names and initializers. ConvertLocal and ConvertField then rebuild
/// the line from those parts and record each name in UserSymbolTracker.Instance. ConvertLocal keeps
/// every modifier and records names through TrackField, while ConvertField keeps only Shared,
/// writes a Dim line, infers var types and records names through TrackLocal.
/// ConvertTupleDeclaration handles declarations whose type is a parenthesized tuple.
/// </summary>
internal static class LocalVariables
{
	/// <summary>
	/// Returns false when cancelled, when no type word or variable name can be read, or when a
	/// declarator doesn't start with an identifier; the out values may then be partly filled. names
	/// and initializers always grow together, with "" for a declarator without '=', so entry i of
	/// each describes the same variable. Example: after the type, the remainder " a = 1, b;" splits
	/// into " a = 1" and " b;", giving names a and b, initializers "1" and "", and hasInitializer
	/// true.
	/// </summary>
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
		// static becomes the VB Shared word before the modifier loops run, so both loops only need
		// to match VB spellings.
		if (StringHelper.IndexOfWord(declaration, CSharpKeywords.Static, 0, true) > - 1) //static
		{
			declaration = StringHelper.ReplaceWord(declaration, CSharpKeywords.Static, VBKeywords.Shared, false, true);
		}

		string typeText, remainder;
		string[] declarators;
		int position = 0;
		string word = "";
		if (parseAllModifiers)
		{
			// Leading words are peeled off one at a time, each together with the space after it.
			// The first word that isn't a modifier ends the loop and is taken as the start of the
			// type.
			while ((position = StringHelper.IndexOfCode(declaration, ' ', 0)) > - 1)
			{
				if (App.IsCancelled)
				{
					return false;
				}
				int wordLength = position;
				word = declaration.Substring(0, wordLength);
				// Only VB spellings are matched here, so C# access keywords must already be
				// converted when this mode is used. Dim is collected as a modifier too.
				if (word == VBKeywords.Public || word == VBKeywords.Private || word == VBKeywords.Protected || word == VBKeywords.Friend || word == VBKeywords.Const || word == VBKeywords.Shared || word == VBKeywords.ReadOnly || word == VBKeywords.Shadows || word == VBKeywords.Dim)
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
					// volatile, checked and unchecked are removed from the declaration and
					// reported as a task note instead of being kept.
					Notes.Add(ErrorType.Task, "There is no VB equivalent to '" + word + "':");
					Notes.EndNote();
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
			// In this mode only Shared is collected. Any other leading word stops the loop.
			while ((position = StringHelper.IndexOfCode(declaration, ' ', 0)) > - 1)
			{
				if (App.IsCancelled)
				{
					return false;
				}
				int wordLength = position;
				string staticWord = declaration.Substring(0, wordLength);
				if (staticWord == VBKeywords.Shared)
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
					Notes.Add(ErrorType.Task, "There is no VB equivalent to '" + staticWord + "':");
					Notes.EndNote();
					declaration = declaration.Substring(staticWord.Length + 1);
				}
				else
				{
					break;
				}
			}
		}

		typeText = IdentifierHelper.GetWordAfter(declaration, 0);
		// Both callers leave the line untouched when this returns false.
		if (typeText.Length == 0)
		{
			return false;
		}
		// C# type arguments ("List<string>") are taken as the VB ones ("(Of String)")
		if (typeText.Length < declaration.Length && declaration[typeText.Length] == '<')
		{
			// The angle-bracket list is cut out of declaration so the remainder below starts right
			// after the bare type name. Example: in "Dictionary<string, int> d", typeText has
			// length 10 and '>' is at 22, so the 13 characters "<string, int>" are taken. If no
			// closing bracket is found, the text stays in place.
			int closeAngle = BracketHelper.FindClosingAngleBracket(declaration, typeText.Length);
			if (closeAngle > -1)
			{
				typeArguments = declaration.Substring(typeText.Length, closeAngle + 1 - typeText.Length);
				declaration = declaration.Remove(typeText.Length, typeArguments.Length);
				GenericTypeConverter.ConvertAngleBrackets(ref typeArguments);
				typeArguments = TypeNameConversion.ReplaceTypeKeywords(typeArguments);
				hasTypeArguments = true;
			}
		}


		remainder = declaration.Substring(typeText.Length);
		// Handles type arguments already in VB form after the type name; whitespace is ignored for
		// this test. A '.' right after the closing parenthesis pulls the following nested type
		// name into typeArguments.
		if (StringHelper.StartsWith(StringHelper.RemoveWhitespace(remainder), "(Of"))
		{
			position = StringHelper.IndexOfCode(remainder, "(Of ", 0, true);
			if (position > - 1)
			{
				int closePosition = BracketHelper.FindClosingBracket(remainder, position);
				typeArguments = "(" + BracketHelper.GetContents(remainder, position, closePosition) + ")";
				hasTypeArguments = true;
				if (remainder.Length > closePosition + 1 && remainder[closePosition + 1] == '.')
				{
					string nestedType = ExpressionHelper.GetFollowingExpression(remainder, closePosition + 1, ExpressionOptions.UnaryOps);
					typeArguments = typeArguments + "." + nestedType;
					remainder = remainder.Remove(closePosition + 1, nestedType.Length + 1);
				}
				// The nested part lies after closePosition and is removed first, so this range is
				// still at the same indices. Afterwards the remainder begins with the array suffix
				// or the variable name.
				remainder = remainder.Remove(position, 1 + closePosition - position);
			}
			else
			{
				typeArguments = "";
			}
		}

		// The bracketed suffix is kept whole, brackets included, and the one suffix read here is
		// used for every name.
		if (StringHelper.StartsWithAt(remainder, 0, '[', true))
		{
			int openBracket = remainder.IndexOf('[');
			int closeBracket = BracketHelper.FindClosingBracket(remainder, openBracket);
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

		typeName = TypeNameConversion.ConvertTypeName(typeText);
		// A var declaration is not split, so commas inside its initializer, such as in an
		// anonymous object, stay in one declarator.
		if (typeName == CSharpKeywords.Var)
		{
			declarators = new string[] {remainder};
		}
		else
		{
			// the commas of a generic type's arguments ("new Dictionary<string, T>()") do not separate declarators
			declarators = StringHelper.Split(GenericArguments.ConvertToVB(remainder), ',', false);
		}

		for (int index = 0; index < declarators.Length; index++)
		{
			string declarator = declarators[index].Trim();

			string name = IdentifierHelper.GetIdentifierAt(declarator, 0);
			if (name.Length == 0)
			{
				return false;
			}

			names.Add(name);

			string rest = declarator.Trim().Substring(name.Length);
			if (StringHelper.StartsWithAt(rest, 0, '=', true))
			{
				int equalsPosition = rest.IndexOf('=');
				// The initializer is the text after '=', with leading spaces and trailing
				// semicolons removed; "x = 5;" gives "5".
				initializers.Add(rest.Substring(equalsPosition + 1).TrimStart().TrimEnd(';'));
				hasInitializer = true;
			}
			else
			{
				initializers.Add("");
			}
		}

		return true;
	}
	/// <summary>
	/// Parses the line with all modifiers kept and rebuilds it from the parsed parts only: indent,
	/// modifiers, then each name. When register is true, each name is recorded through TrackField
	/// under the current namespace. Otherwise, handler receivers are dropped from tracking and
	/// already-known variables get a rename note.
	/// </summary>
	public static void ConvertLocal(ref string line, bool register)
	{
		string procedureName = TypeScope.Instance.CurrentNamespace;
		// These conversions must run before parsing, because ParseDeclaration recognises modifiers
		// only in their VB spelling.
		ArrayConversion.ConvertDeclaration(ref line);
		VisibilityKeywords.UpdateVisibilityKeyword(ref line, false, true);

		// A New word before any '=' can't be an object creation, so it is the hiding modifier and
		// becomes Shadows. A New after '=' belongs to the initializer and is left alone.
		int newPosition = StringHelper.IndexOfWord(line, VBKeywords.New, 0, true);
		if (newPosition > - 1)
		{
			int equalsPosition = line.IndexOf('=');
			if (equalsPosition == - 1 || newPosition < equalsPosition)
			{
				line = StringHelper.ReplaceRange(line, newPosition, VBKeywords.New.Length, VBKeywords.Shadows);
			}
		}

		// const and readonly are converted only when they are not the last word on the line.
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Const, 0, true) > - 1 && StringHelper.EndsWithAt(line, line.Length - 1, CSharpKeywords.Const, false, true) == false)
		{
			line = StringHelper.ReplaceWord(line, CSharpKeywords.Const, VBKeywords.Const, false, true);
		}

		//XSharp: readonly
		if (StringHelper.IndexOfWord(line, CSharpKeywords.ReadOnly, 0, true) > - 1 && StringHelper.EndsWithAt(line, line.Length - 1, CSharpKeywords.ReadOnly, false, true) == false)
		{
			line = StringHelper.ReplaceWord(line, CSharpKeywords.ReadOnly, VBKeywords.ReadOnly, false, true);
		}

		// Read after conversion, so the flag matches whether the source used the C# or the VB
		// spelling.
		bool isReadOnly = StringHelper.IndexOfWord(line, VBKeywords.ReadOnly, 0, true) > - 1;


		string modifiers, typeName, arraySize;
		System.Collections.Generic.List<string> names;
		bool hasInitializer;
		System.Collections.Generic.List<string> initializers;
		bool hasTypeArguments;
		string typeArguments;
		if (ParseDeclaration(line, true, out modifiers, out typeName, out arraySize, out names, out hasInitializer, out initializers, out hasTypeArguments, out typeArguments))
		{
			line = StringHelper.GetIndent(line) + modifiers;
			for (int index = 0; index < names.Count; index++)
			{
				// WithEvents is placed before each name the tracker knows as a handler receiver.
				// When not registering, that receiver entry is consumed.
				if (UserSymbolTracker.Instance.HasHandlerReceiver(names[index]))
				{
					line = line + " " + VBKeywords.WithEvents;
					if (!register)
					{
						UserSymbolTracker.Instance.RemoveHandlerReceiver(names[index]);
					}
				}

				// With an initializer or type arguments, each name gets its own As clause, since
				// VB rejects one shared type specifier when variables are explicitly initialized.
				if (hasInitializer || hasTypeArguments)
				{
					// ArrayBoundsOnType places the array suffix after the type ("x As T[]")
					// instead of after the name ("x[] As T").
					if (Options.ConversionOptions.ArrayBoundsOnType)
					{
						line = line + " " + names[index] + " " + VBKeywords.As + " " + typeName + typeArguments + arraySize;
					}
					else
					{
						line = line + " " + names[index] + arraySize + " " + VBKeywords.As + " " + typeName + typeArguments;
					}
					if (initializers[index].Length > 0)
					{
						string initializer = initializers[index];
						// The converted initializer is used only when ConvertValue reports
						// success; otherwise the parsed text is written unchanged.
						if (new ValueConverter(typeName, typeArguments, arraySize).ConvertValue(ref initializer))
						{
							initializers[index] = initializer;
						}
						line = line + " = " + initializers[index];
					}
				}
				else
				{
					// Without initializers or type arguments, names are listed bare and one As
					// clause is appended after the loop, giving "Dim a, b As T".
					line = line + " " + names[index];
					if (!Options.ConversionOptions.ArrayBoundsOnType)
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
					// Visibility is read from the rebuilt line, which already holds the modifiers.
					// Friend counts only without Protected, so Protected Friend is not treated as
					// Friend.
					bool isPrivate = StringHelper.IndexOfWord(line, VBKeywords.Private + " ", 0, true) > - 1;
					bool isFriend;
					if (isPrivate)
					{
						isFriend = false;
					}
					else
					{
						isFriend = StringHelper.IndexOfWord(line, VBKeywords.Friend, 0, true) > - 1 && StringHelper.IndexOfWord(line, VBKeywords.Protected, 0, true) == - 1;
					}
					UserSymbolTracker.Instance.TrackField(names[index], isPrivate, procedureName, typeName, StringHelper.IndexOfWord(modifiers, VBKeywords.Shared, 0, true) > - 1, isReadOnly, typeArguments, arraySize, true, isFriend, false);

					// A ReadOnly name is also added to the current type's shared fields, along
					// with whether it is an array. This is skipped when no type is current.
					if (isReadOnly)
					{
						ProjectType procedure = UserSymbolTracker.Instance.CurrentType;
						if (procedure != null)
						{
							procedure.AddSharedField(names[index], arraySize.Length > 0, CodeOrigin.UserCode, isPrivate);
						}
					}
				}
				else
				{
					string variableType;
					VariableKind variableKind;
					// When not registering, a name the tracker already holds with a kind other
					// than None gets a rename note.
					if (UserSymbolTracker.Instance.TryGetVariable(names[index], out variableType, out variableKind) && variableKind != VariableKind.None)
					{
						UserSymbolTracker.Instance.AddRenameNote(names[index], false, false, variableKind);
					}
				}
			}

			if (!(hasInitializer || hasTypeArguments))
			{
				line = line + " " + VBKeywords.As + " " + typeName;
				if (Options.ConversionOptions.ArrayBoundsOnType)
				{
					line = line + arraySize;
				}
			}
		}

	}
	/// <summary>
	/// Writes a Dim line that keeps only Shared, infers types for var, and records each name
	/// through TrackLocal with owner's block depth, member name and type context. lines and
	/// lineIndex are used only to look ahead in the current block for out arguments.
	/// </summary>
	public static void ConvertField(ref string line, MainPass owner, System.Collections.Generic.List<string> lines, ref int lineIndex)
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
				// A declaration whose modifiers start with Shared keeps that word as its keyword;
				// otherwise Dim leads the line.
				if (StringHelper.StartsWithAt(modifiers, 0, VBKeywords.Shared, false, true))
				{
					line = StringHelper.GetIndent(line) + modifiers;
				}
				else
				{
					line = StringHelper.GetIndent(line) + VBKeywords.Dim + " " + modifiers;
				}
			}
			else
			{
				line = StringHelper.GetIndent(line) + VBKeywords.Dim;
			}

			for (int index = 0; index < names.Count; index++)
			{
				int foundLine;
				// If any uninitialized name is later passed as "out name" in the block (searched
				// from lineIndex), every uninitialized name gets Nothing. Setting hasInitializer
				// then switches the whole line to per-name As clauses. One match is enough, hence
				// the break.
				if (initializers[index].Length == 0 && BlockScanner.FindInBlock(lines, CSharpKeywords.Out + " " + names[index], lineIndex, false, false, out foundLine, "", false))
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
						// A lambda starting with "Function(" is turned into a Sub lambda when
						// IsKnownMethod accepts the declared type with this many type arguments.
						if (StringHelper.StartsWith(initializers[index], "Function(") && TypeNameConversion.IsKnownMethod(typeName, GenericArguments.CountTypeArguments(typeArguments)))
						{
							initializers[index] = StringHelper.ReplaceWord(initializers[index], VBKeywords.Function, VBKeywords.Sub, false, true);
						}

						if (typeName == CSharpKeywords.Var)
						{
							// An anonymous object gives the variable no inferred type. Instead,
							// each "member = value" pair whose value type can be inferred is
							// tracked as a local named "variable.member".
							if (StringHelper.StartsWith(initializers[index], "new{"))
							{
								//This declares a class and a variable in a single step.
								int openBrace = initializers[index].IndexOf('{');
								int closeBrace = BracketHelper.FindClosingBracket(initializers[index], openBrace);
								if (closeBrace > - 1)
								{
									foreach(string member in StringHelper.Split(BracketHelper.GetContents(initializers[index], openBrace, closeBrace), ',', false))
									{
										int equalsPosition = member.IndexOf('=');
										if (equalsPosition > - 1)
										{
											string memberName = member.Substring(0, equalsPosition).Trim();
											string memberValue = member.Substring(equalsPosition + 1).Trim();
											if (memberName.Length > 0 && memberValue.Length > 0)
											{
												string memberType, memberTypeArguments, memberSize;
												if (TypeNameHelper.TryGetExpressionType(memberValue, out memberType, out memberTypeArguments, out memberSize, false, false))
												{
													UserSymbolTracker.Instance.TrackLocal(names[index] + "." + memberName, false, memberType, owner.BlockStack.Count, false, memberTypeArguments, memberSize, false, owner.MemberName, owner.CurrentTypeName.Length > 0, false);
												}
											}
										}
									}
								}
							}
							else
							{
								// inferredType stays empty when the initializer's type can't be
								// determined.
								TypeNameHelper.TryGetExpressionType(initializers[index], out inferredType, out inferredTypeArguments, out inferredSize, false, false);
							}
						}
					}

					// A var name keeps its initializer as written and is normally left to VB
					// inference. An explicit As with the inferred type is added only when the
					// variable's own name appears in its initializer outside a member access.
					if (initializers[index].Length > 0 && typeName == CSharpKeywords.Var)
					{
						line = line + " " + names[index];
						int namePosition = StringHelper.IndexOfCode(initializers[index], names[index], 0, false);
						if (namePosition > - 1)
						{
							if (inferredType.Length > 0 && !IdentifierHelper.IsPartOfMemberAccess(initializers[index], namePosition))
							{
								if (Options.ConversionOptions.ArrayBoundsOnType)
								{
									line = line + " " + VBKeywords.As + " " + inferredType + inferredTypeArguments + inferredSize;
								}
								else
								{
									line = line + inferredSize + " " + VBKeywords.As + " " + inferredType + inferredTypeArguments;
								}
							}
						}

						line = line + " = " + initializers[index];
					}
					else
					{
						// an array created with its sizes alone ("int[,] grid = new int[3, 4]") is declared with its upper
						// bounds ("Dim grid(2, 3) As Integer")
						string nameSize = arraySize;
						string creation = CSharpKeywords.New + " " + typeName + typeArguments + "[";
						// This applies only when arraySize holds no bounds (brackets and commas
						// only) and the initializer is exactly "new T[...]" with its closing
						// bracket last, so a creation with an element list is left for the inline
						// conversion below.
						if (!Options.ConversionOptions.ArrayBoundsOnType && arraySize.Replace(",", "").Replace(" ", "") == "[]" && StringHelper.StartsWithAt(initializers[index], 0, creation, false, false) && BracketHelper.FindClosingBracket(initializers[index], creation.Length - 1) == initializers[index].Length - 1)
						{
							string[] sizes = StringHelper.Split(BracketHelper.GetContents(initializers[index], creation.Length - 1), ',', false);
							// Each size is decremented separately; sizes 3 and 4 give "[2, 3]".
							// The initializer is cleared, so no "=" part is written.
							nameSize = "[" + string.Join(", ", System.Array.ConvertAll(sizes, NumericHelper.GetDecrementedValue)) + "]";
							initializers[index] = "";
						}

						if (Options.ConversionOptions.ArrayBoundsOnType)
						{
							line = line + " " + names[index] + " " + VBKeywords.As + " " + typeName + typeArguments + arraySize;
						}
						else
						{
							line = line + " " + names[index] + nameSize + " " + VBKeywords.As + " " + typeName + typeArguments;
						}
						if (initializers[index].Length > 0)
						{
							string initializer = initializers[index];
							if (new ValueConverter(typeName, typeArguments, arraySize).ConvertValue(ref initializer))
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
					if (!Options.ConversionOptions.ArrayBoundsOnType)
					{
						line = line + arraySize;
					}
				}

				if (index < names.Count - 1)
				{
					line = line + ",";
				}

				string fieldType;
				// The tracked type prefers the inferred type, then an alias from owner.Aliases,
				// then the declared type. Type arguments and size likewise prefer the inferred
				// values.
				if (inferredType.Length > 0)
				{
					fieldType = inferredType;
				}
				else if (owner.Aliases != null && owner.Aliases.ContainsKey(typeName))
				{
					fieldType = owner.Aliases[typeName];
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

				bool isStatic = StringHelper.IndexOfWord(modifiers, VBKeywords.Shared, 0, true) > - 1;
				UserSymbolTracker.Instance.TrackLocal(names[index], false, fieldType, owner.BlockStack.Count, isStatic, fieldTypeArguments, fieldSize, true, owner.MemberName, owner.CurrentTypeName.Length > 0, false);
			}


			if (!(hasInitializer || hasTypeArguments))
			{
				line = line + " " + VBKeywords.As + " " + typeName;
				if (Options.ConversionOptions.ArrayBoundsOnType)
				{
					line = line + arraySize;
				}
			}

			//This could be an inline initialization of an array.
			int equalsIndex = line.IndexOf('=');
			// When a declared array is given a brace list, the items between the braces are
			// converted as array elements of typeName. closeBrace is passed by reference so the
			// conversion can move it.
			if (arraySize.Length > 0 && equalsIndex > - 1 && StringHelper.NextChar(line, equalsIndex + 1) == '{')
			{
				int openBrace = line.IndexOf('{', equalsIndex + 1);
				int closeBrace = BracketHelper.FindClosingBracket(line, openBrace);

				ArgumentHelper.ConvertInitializerItems(ref line, typeName, ElementKind.ArrayType, openBrace, ref closeBrace);
			}
		}
	}
	/// <summary>
	/// Converts "(elements) name" or "(elements) name = value" into "Dim name As (...)", or for
	/// fields into the converted modifiers followed by the name. The tuple elements go through
	/// MethodDeclarationConverter.ConvertParameters, and the initializer text is kept as written. A
	/// line without a closing parenthesis, with an unclosed array suffix, or with anything but '='
	/// after the name is left unchanged.
	/// </summary>
	public static void ConvertTupleDeclaration(ref string line, bool isField)
	{
		string modifiers = "";
		if (isField)
		{
			// Field modifiers are removed from the line as they are read, so the tuple's '(' can
			// be found at the start. A field without an access modifier becomes Private.
			string accessModifier = DeclarationAnalyzer.GetAccessModifier(line);
			if (accessModifier.Length > 0)
			{
				int position = StringHelper.IndexOfWord(line, accessModifier, 0, true);
				line = line.Remove(position, (accessModifier + " ").Length);

				modifiers = modifiers + VisibilityKeywords.GetVbVisibilityKeyword(accessModifier) + " ";
			}
			else
			{
				modifiers += "Private ";
			}

			int staticPosition = StringHelper.IndexOfWord(line, "static ", 0, true);
			if (staticPosition > - 1)
			{
				line = line.Remove(staticPosition, "static ".Length);

				modifiers += "Shared ";
			}

			int readOnlyPosition = StringHelper.IndexOfWord(line, "readonly ", 0, true);
			if (readOnlyPosition > - 1)
			{
				line = line.Remove(readOnlyPosition, "readonly ".Length);
				modifiers += "ReadOnly ";
			}
		}

		if (StringHelper.StartsWithAt(line, 0, '(', true))
		{
			int openParen = line.IndexOf('(');
			int closeParen = BracketHelper.FindClosingBracket(line, openParen);
			// The second test requires something to follow the tuple type.
			if (closeParen > - 1 && closeParen + 1 < line.Length)
			{
				int nameStart;
				string arraySize, name;
				if (StringHelper.NextChar(line, closeParen + 1) == '[')
				{
					int openBracket = line.IndexOf('[', closeParen + 1);
					int closeBracket = BracketHelper.FindClosingBracket(line, openBracket);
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

				name = IdentifierHelper.GetWordAfter(line, nameStart);
				if (name.Length > 0)
				{
					// afterName is the index just past the name; in "(int a, int b) p = x", p
					// starts at 15, so afterName is 16.
					int afterName = StringHelper.IndexOf(line, name, nameStart) + name.Length;
					char nextChar = StringHelper.NextChar(line, afterName);
					// Only a name that ends the line or is followed by '=' is converted. A method
					// with a tuple return type, whose name is followed by '(', is left as it was.
					if (afterName == line.Length || nextChar == '=')
					{
						string tupleType;
						System.Collections.Generic.List<string> elementNames;
						int elementCount;
						tupleType = MethodDeclarationConverter.ConvertParameters(BracketHelper.GetContents(line, openParen, closeParen), true, null, out elementNames, out elementCount, "", false, false, false, - 1, true);
						string initializer;
						if (nextChar == '=')
						{
							// The initializer runs from the end of the name, including the '=',
							// and is copied unchanged.
							initializer = line.Substring(afterName);
						}
						else
						{
							initializer = "";
						}

						if (isField)
						{
							line = StringHelper.GetIndent(line) + modifiers + " " + name + " As (" + tupleType + ")" + arraySize + initializer;
						}
						else
						{
							line = StringHelper.GetIndent(line) + "Dim " + name + " As (" + tupleType + ")" + arraySize + initializer;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True only for volatile, checked and unchecked, the words the modifier loops in
	/// ParseDeclaration drop with a note.
	/// </summary>
	private static bool IsUnsupportedModifier(string modifier)
	{
		if (modifier == "volatile" || modifier == "checked" || modifier == "unchecked")
		{
			return true;
		}
		return false;
	}
}
