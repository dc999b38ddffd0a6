/*
 * Scans source text one line at a time and works out what each declaration line declares, using
 * text heuristics with branches for VB, Java and C++ sources chosen by the App flags.
 * AcquireSourceData drives the scan: it resets TypeScope.Instance, joins continuation lines, and
 * tracks brace depth, method-body depth, enum and interface context and #if snapshots while
 * classifying each line with GetDeclarationType. Depending on the ScanType pass it records types,
 * members, base classes, interfaces and events into UserSymbolTracker, TypeScope, UsingTracker and
 * BaseClassMembers. The remaining helpers pull names, parameter counts, return types, base lists
 * and type parameters out of single lines, and some of them add flags to Notes as a side effect.
 * The shared singletons mean results depend on earlier passes having filled UserSymbolTracker.
 */
using System;
using System.Collections.Generic;

internal static class DeclarationAnalyzer
{
	/// <summary>
	/// Splits one parameter's text into default value, name, type arguments, type name, array
	/// suffix and modifier. Example: "ref List&lt;int&gt; items = null" gives defaultValue "null"
	/// and name "items". Its type arguments are "&lt;int&gt;", and the leftover text before the
	/// type is the modifier. Pointer, void pointer, __arglist, "in" and "ref readonly" forms get
	/// special handling further down.
	/// </summary>
	public static void ParseParameter(string parameter, out string name, out string typeArguments, out string typeName, out string arraySuffix, out string modifier, out bool isVoidPointer, out string defaultValue, out bool isArgList, out bool isInParameter)
	{
		// Reset here because only the "in" modifier branch below sets it to true, and the
		// __arglist early return must also leave it assigned.
		isInParameter = false;
		var equalSignPosition = parameter.IndexOf('=');

		// Only the first '=' in the text is looked at. If that '=' lies inside round brackets, the
		// parameter is treated as having no default, even when a later '=' exists.
		if (equalSignPosition > -1 && !BracketHelper.IsInsideBrackets(parameter, equalSignPosition, BracketKind.Round))
		{
			defaultValue = parameter.Substring(equalSignPosition + 1).Trim();
			parameter = parameter.Substring(0, equalSignPosition).TrimEnd();
		}
		else
		{
			defaultValue = "";
		}

		// The last (possibly dotted) word is taken as the name. When the parameter has only one
		// word, the steps below treat that word as the type instead.
		var nameToEOL = IdentifierHelper.GetQualifiedWordBefore(parameter, -1);

		// A C-style variable argument list has no type of its own. All outputs are filled with
		// fixed values and nothing else is parsed.
		if (nameToEOL == "__arglist")
		{
			isArgList = true;
			name = nameToEOL;
			typeName = "__arglist";
			typeArguments = "";
			arraySuffix = "";
			modifier = "";
			isVoidPointer = false;
			return;
		}

		isArgList = false;
		// Everything before the name, such as modifiers, type and type arguments, is what the rest
		// of the method takes apart.
		var prefix = parameter.Substring(0, parameter.Length - nameToEOL.Length).Trim();

		// A one-word parameter gives an empty prefix. The name is then cleared and the whole text
		// becomes the prefix, so the word ends up as the type name.
		if (prefix.Length == 0)
		{
			name = "";
			prefix = parameter;
		}
		else
		{
			name = nameToEOL;
		}

		// A trailing '*' marks a pointer. It is removed so the type can be parsed, and it is put
		// back on typeName at the end unless the type is void.
		var isReferenceParameter = StringHelper.EndsWith(prefix, '*');

		if (isReferenceParameter)
		{
			prefix = prefix.TrimEnd('*', ' ');
		}

		// A tuple type begins with '(' and has no separate generic argument list to take out.
		if (StringHelper.StartsWith(prefix, '('))
		{
			typeArguments = "";
		}
		else
		{
			int openAngleBracketPosition;

			// VB opens type arguments with "(Of " and closes them with ')', while C-style code
			// uses '<' and a matching '>'. The search and the matching-bracket finder therefore
			// differ by language.
			if (App.SourceIsVB)
			{
				openAngleBracketPosition = StringHelper.IndexOfCode(prefix, "(Of ", 0, true);
			}
			else
			{
				openAngleBracketPosition = StringHelper.IndexOfCode(prefix, '<', 0);
			}

			if (openAngleBracketPosition > -1)
			{
				int closeAngleBracketPosition;

				if (App.SourceIsVB)
				{
					closeAngleBracketPosition = BracketHelper.FindClosingBracket(prefix, openAngleBracketPosition);
				}
				else
				{
					closeAngleBracketPosition = BracketHelper.FindClosingAngleBracket(prefix, openAngleBracketPosition);
				}

				if (closeAngleBracketPosition > -1)
				{
					// If a '.' follows the closing bracket, the arguments belong to an outer
					// qualifying type, as in "Outer<int>.Inner". They stay inside the type name
					// and typeArguments remains empty.
					if (closeAngleBracketPosition + 1 < prefix.Length && (StringHelper.NextChar(prefix, closeAngleBracketPosition + 1) == '.'))
					{
						typeArguments = "";
					}
					else
					{
						// For "ref List<int>" the bracket opens at 8 and closes at 12. That gives
						// Substring(8, 5) = "<int>", and the prefix becomes "ref List".
						typeArguments = prefix.Substring(openAngleBracketPosition, 1 + closeAngleBracketPosition - openAngleBracketPosition);

						// When text follows the closing bracket, such as "[]", the argument list
						// is cut out of the middle. "List<int>[]" becomes "List[]", so the array
						// suffix is still found below.
						if (closeAngleBracketPosition != prefix.Length - 1)
						{
							prefix = prefix.Substring(0, openAngleBracketPosition) + prefix.Substring(closeAngleBracketPosition + 1);
						}
						else
						{
							prefix = prefix.Substring(0, openAngleBracketPosition);
						}
					}
				}
				else
				{
					typeArguments = "";
				}
			}
			else
			{
				typeArguments = "";
			}
		}

		// "void*" becomes an Object type flagged as a void pointer. Clearing isReferenceParameter
		// keeps a '*' from being added back to "Object" at the end.
		if (isReferenceParameter && prefix == CSharpKeywords.Void)
		{
			isReferenceParameter = false;
			typeName = "Object";
			arraySuffix = "";
			isVoidPointer = true;
			modifier = "";
		}
		else
		{
			// TypeNames.GetTrailingType decides how much of the prefix's end is the type. Whatever
			// comes before it is kept as the modifier.
			var typeToEOL = TypeNames.GetTrailingType(prefix);
			// The array suffix starts at the first '['. For "int[][]" that gives arraySuffix
			// "[][]" and typeName "int".
			var index = typeToEOL.IndexOf('[');

			if (index > -1)
			{
				arraySuffix = typeToEOL.Substring(index); // array symbol
				typeName = typeToEOL.Substring(0, index).Trim();
			}
			else
			{
				arraySuffix = "";
				typeName = typeToEOL;
			}

			isVoidPointer = false;
			modifier = prefix.Substring(0, prefix.Length - typeToEOL.Length).Trim();

			// "in" and "ref readonly" are removed from the modifier and reported through Notes,
			// and only "in" sets isInParameter. Any other modifier text, such as "ref" or "out",
			// is returned unchanged.
			if (modifier == "in")
			{
				modifier = "";
				isInParameter = true;
				Notes.Add(ControlFlags.InParameter);
			}
			else if (modifier == "ref readonly")
			{
				modifier = "";
				Notes.Add(ControlFlags.RefReadOnlyParameter);
			}
		}

		if (isReferenceParameter)
		{
			typeName += "*";
		}
	}

	/// <summary>
	/// Adds the PrimaryConstructors note when the type name on the header line is followed directly
	/// by '('. In VB, a '(' that starts "(Of " opens a type parameter list, so no note is added for
	/// it.
	/// </summary>
	public static void CheckPrimaryConstructor(string line, string typeName) // record, tuple, anonymous type
	{
		var nameStart = StringHelper.IndexOfWord(line, typeName, 0, true);

		if (StringHelper.NextChar(line, nameStart + typeName.Length) == '(')
		{
			if (App.SourceIsVB)
			{
				var startOfArguments = line.IndexOf('(', nameStart + typeName.Length);

				if (App.SourceIsVB && !StringHelper.StartsWithAt(line, startOfArguments, "(Of ", true, true))
				{
					Notes.Add(ControlFlags.PrimaryConstructors);
					return;
				}
			}
			else
			{
				Notes.Add(ControlFlags.PrimaryConstructors);
			}
		}
	}

	/// <summary>
	/// Finds the argument list of a "new" expression that starts at newKeywordPosition, skipping a
	/// generic argument list after the type name if there is one. It returns the bracket positions
	/// and the argument text. It also flags lambda arguments and reports whether the whole argument
	/// text is a name UserSymbolTracker knows as an instance method.
	/// </summary>
	public static void ParseObjectCreation(string line, int newKeywordPosition, out string arguments, out bool isUserMethodArgument, out int openParenthesisPosition, out int closeParenthesisPosition, out bool hasLambda)
	{
		// Every output starts at its "no argument list" value, so each early return below leaves
		// the caller with -1 positions and empty arguments.
		arguments = "";
		isUserMethodArgument = false;
		openParenthesisPosition = -1;
		closeParenthesisPosition = -1;
		hasLambda = false;

		var objectTypeStart = newKeywordPosition + "new".Length;
		var objectType = IdentifierHelper.GetWordAfter(line, objectTypeStart);
		// Position just past the type name; the next character decides between a generic list, an
		// argument list or neither.
		var position = StringHelper.IndexOfCode(line, objectType, objectTypeStart) + objectType.Length;

		if (position == -1 || position == line.Length - 1)
		{
			return;
		}

		var ch = StringHelper.NextChar(line, position);

		// For a generic type the argument list has to follow the closing '>'. An unmatched '<', or
		// a '>' at the very end of the line, ends the search with no arguments.
		if (ch == '<')
		{
			var openAngleBracketPosition = line.IndexOf('<', position);
			var closeAngleBracketPosition = BracketHelper.FindClosingAngleBracket(line, openAngleBracketPosition);

			if (closeAngleBracketPosition == -1 || closeAngleBracketPosition == line.Length - 1)
			{
				return;
			}

			if (StringHelper.NextChar(line, closeAngleBracketPosition + 1) == '(') // start of argument list
			{
				openParenthesisPosition = line.IndexOf('(', closeAngleBracketPosition + 1);
			}
		}
		else if (ch == '(') // argument list
		{
			openParenthesisPosition = line.IndexOf('(', position);
		}

		if (openParenthesisPosition > -1) // there is an argument list
		{
			closeParenthesisPosition = BracketHelper.FindClosingBracket(line, openParenthesisPosition);

			// With no closing parenthesis on this line and a "=>" after the opening one, the
			// arguments hold a lambda that runs past the line end. It is flagged and no argument
			// text is returned.
			if (closeParenthesisPosition == -1 && StringHelper.IndexOfCode(line.Substring(openParenthesisPosition + 1), "=>", 0, true) > -1)
			{
				hasLambda = true;
				return;
			}

			var argumentText = BracketHelper.GetContents(line, openParenthesisPosition, closeParenthesisPosition);

			// "()" gives empty contents and returns with arguments "" and isUserMethodArgument
			// false.
			if (argumentText.Length == 0)
			{
				return;
			}
			else if (argumentText.Contains("=>"))
			{
				hasLambda = true;
				return;
			}

			arguments = argumentText;
			isUserMethodArgument = UserSymbolTracker.Instance.HasInstanceMethodNamed(arguments);
		}
	}

	/// <summary>
	/// Looks up the entries stored under the type name with its alias qualifier removed. It returns
	/// true only when one entry's Arity equals the position argument and its FullName matches
	/// typeName exactly or through TypeNameHelper.NamesMatch.
	/// </summary>
	public static bool HasTypeOfArity(string typeName, int position, IReadOnlyDictionary<string, List<InterfaceEntry>> userBaseClassPositions)
	{
		var baseName = ExpressionHelper.RemoveAliasQualifier(typeName);

		if (userBaseClassPositions.ContainsKey(baseName))
		{
			foreach (var baseClassPosition in userBaseClassPositions[baseName])
			{
				if ((baseClassPosition.Arity == position) &&
					((baseClassPosition.FullName == typeName) || TypeNameHelper.NamesMatch(typeName, baseClassPosition.FullName)))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Walks every line of a code block and returns at the first line that settles the answer.
	/// Preprocessor symbol definitions, attributes, access modifiers, and static, readonly or
	/// volatile fields give false. A control statement or a "var " line gives true at once, without
	/// looking at later lines. Blank and comment lines are ignored, and a block that never settles
	/// the answer counts as unmodified.
	/// </summary>
	public static bool IsDesignerCodeUnmodified(string code)
	{
		var lines = new List<string>(StringHelper.SplitLines(code));

		for (int J = 0; J < lines.Count; J++)
		{
			var line = lines[J].TrimEnd('\r').Trim();

			// Lines of one character, such as a lone brace, are skipped.
			if (line.Length > 1)
			{
				if (line[0] == '#')
				{
					// Only symbol-defining directives ("#Const" in VB, "#define" otherwise) give
					// false. Other directives such as "#region" are ignored.
					if (App.SourceIsVB)
					{
						if (StringHelper.StartsWith(line, "#Const"))
						{
							return false;
						}
					}
					else if (StringHelper.StartsWith(line, "#define"))
					{
						return false;
					}
				}
				else if (line[0] == '[')
				{
					return false;
				}
				else if (!StringHelper.StartsWith(line, CodeComments.LineCommentToken))
				{
					// A line with any access modifier makes the block count as modified.
					if (HasAccessModifier(line))
					{
						return false;
					}
					else if (IsControlStatement(line))
					{
						return true;
					}
					else if (StringHelper.StartsWith(line, "var "))
					{
						return true;
					}

					CodeComments.SplitTrailingComment(ref line, out _);

					// An empty type name is passed, so IsMethodHeader cannot match a constructor
					// by name here.
					var type = GetDeclarationType(line, BlockScanner.IsBlockStart(line, lines, J), "", out _);

					if (type == StatementType.FieldDeclaration)
					{
						if (StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1)
						{
							return false;
						}

						// "readonly" gives false unless it appears in the "const readonly" pair.
						if (StringHelper.IndexOfWord(line, CSharpKeywords.ReadOnly, 0, true) > -1 && StringHelper.IndexOfWord(line, CSharpKeywords.Const + " " + CSharpKeywords.ReadOnly, 0, true) == -1)
						{
							return false;
						}

						if (StringHelper.IndexOfWord(line, "volatile", 0, true) > -1)
						{
							return false;
						}
					}
					else if (type != StatementType.Other)
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Makes one ScanType pass over a source file. The UserTypes pass registers types, delegates,
	/// interface members and static methods. BaseClasses records base classes and interfaces,
	/// UserBaseClassMembers gathers base-class and interface members, and Members tracks fields,
	/// properties, events and methods. Every pass keeps the same brace and scope bookkeeping, so
	/// TypeScope reflects the nesting of the line being handled.
	/// </summary>
	public static void AcquireSourceData(string source, ScanType scanType, bool startInsideMethodBody, string outputFileName, string sluggedOutputFileName = "")
	{
		// When the conversion log is on, each line is logged and the total ticks for the pass are
		// recorded in the finally block.
		var profileCode = ConversionLog.Enabled;
		var startTime = Environment.TickCount;

		var sourceLines = new List<string>(StringHelper.SplitLines(source));

		// The shared scope is reset for this file, so nesting left over from an earlier file or
		// pass does not carry into this one.
		TypeScope.Instance.Reset(true, outputFileName);

		var isInInitializeComponent = false;
		// isInMethodBody makes lines be classified as Other, so locals are not taken for fields. A
		// caller starting inside a body begins at depth 1, and the matching '}' then ends the
		// body.
		var isInMethodBody = startInsideMethodBody;
		var methodBodyDepth = startInsideMethodBody ? 1 : 0;
		// These maps hold names whose text is substituted into later lines before classification.
		// Delegate signatures and aliases are handed to UsingTracker.Process on using directives,
		// and the other maps are used only for C++ sources.
		var delegateSignatures = new Dictionary<string, string>();
		var enumVariables = new Dictionary<string, string>();
		var structVariables = new Dictionary<string, string>();
		var apiVariables = new Dictionary<string, string>();
		var aliasVariables = new Dictionary<string, string>();
		var isEnumType = false;
		var enumTypeName = "";
		// typeDepth counts braces from a type header so the matching '}' closes the type.
		// functionDepth counts braces from a namespace so open functions can be closed.
		var typeDepth = new DepthCounter();
		var functionDepth = new DepthCounter();

		// One entry per open #if. An entry holds a TypeScope snapshot when a type declaration
		// follows the #if, and null otherwise, so #endif can always pop.
		var conditionalTypeScopes = new Stack<TypeScope>();

		var isInterfaceType = false;
		var currentInterfaceSource = "";
		var currentInterface = "";

		UsingTracker.Clear();

		try
		{
			// Continuation lines are joined before the loop, so each list entry holds one logical
			// line when it is classified.
			LineJoiner.JoinContinuationLines(sourceLines);

			for (var I = 0; I < sourceLines.Count; I++)
			{
				if (App.IsCancelled)
				{
					return;
				}

				var line = sourceLines[I].TrimEnd('\r');

				try
				{
					// AnalyzeSwitchExpression replaces the lines it has merged into an earlier
					// line with "ignore", and those lines are skipped here.
					if (line == "ignore")
					{
						continue;
					}

					// Published so that code called below can see which line is being handled. It
					// is set again once the trailing comment has been removed.
					Conversion.Session.CurrentLine = line;

					if (profileCode)
					{
						ConversionLog.WriteLine(line, "AcquireSourceData(" + scanType.ToString() + ")", outputFileName, false);
					}

					if (App.SourceIsVB)
					{
						line = line.TrimEnd(';', ' ');
					}

					// Blank and comment-only lines are skipped before Notes.ClearPending, so
					// pending notes are cleared once per code line.
					if ((line.Trim().Length == 0) || StringHelper.StartsWithAt(line, 0, CodeComments.LineCommentToken, true, true))
					{
						continue;
					}

					Notes.ClearPending();

					CodeComments.SplitTrailingComment(ref line, out var linePostscript);

					Conversion.Session.CurrentLine = line;
					var trimmedLine = line.Trim();

					if (App.SourceIsVB)
					{
						// A VB line holding only ')' characters (plus ';' in C-style code) holds
						// no declaration.
						if (trimmedLine.Trim(')').Length == 0)
						{
							continue; // no more useful information is located on this line
						}
					}
					else
					{
						if (trimmedLine.Trim(')', ';').Length == 0)
						{
							continue; // no more useful information is located on this line
						}
					}

					// The attribute text is removed, and whatever follows it on the same line is
					// then classified as a normal declaration.
					if (StringHelper.StartsWith(trimmedLine, '[')) // attribute
					{
						AttributeText.RemoveAttributeCarrots(ref line, out _);
						trimmedLine = line.Trim();

						if (trimmedLine.Length == 0)
						{
							continue; // no more useful information is located on this line
						}
					}
					else if (StringHelper.StartsWith(trimmedLine, '#'))
					{
						// At #if, a snapshot is pushed when a type declaration lies ahead. #else
						// or #elif gives the stack, whose top holds that snapshot, to
						// TypeScope.RestoreTypes, and the next branch is scanned against it.
						// #endif pops, and every directive line is then skipped.
						if ((App.SourceIsVB && StringHelper.StartsWith(trimmedLine, "#If")) ||
							(!App.SourceIsVB && StringHelper.StartsWith(trimmedLine, "#if")))
						{
							if (TypeNames.IsTypeDeclarationAhead(sourceLines, I + 1))
							{
								conditionalTypeScopes.Push(TypeScope.Instance.Snapshot);
							}
							else
							{
								conditionalTypeScopes.Push(null);
							}
						}
						else if ((App.SourceIsVB && StringHelper.StartsWith(trimmedLine, "#Else")) ||
							(!App.SourceIsVB && (StringHelper.StartsWith(trimmedLine, "#else") || StringHelper.StartsWith(trimmedLine, "#elif"))))
						{
							if ((conditionalTypeScopes.Count > 0) && (conditionalTypeScopes.Peek() != null))
							{
								TypeScope.RestoreTypes(conditionalTypeScopes);
							}
						}
						else if ((App.SourceIsVB && StringHelper.StartsWith(trimmedLine, "#End If")) ||
							(!App.SourceIsVB && StringHelper.StartsWith(trimmedLine, "#endif")))
						{
							if (conditionalTypeScopes.Count > 0)
							{
								conditionalTypeScopes.Pop();
							}
						}

						continue;
					}

					// A lone '{' deepens the type and function counters, and the body depth as
					// well when inside a method.
					if (trimmedLine == "{")
					{
						typeDepth.Increment();

						if (isInMethodBody)
						{
							methodBodyDepth++;
						}

						functionDepth.Increment();

						continue;
					}

					// A line that starts with '}' is fully handled here, and any text after the
					// brace on that line is not examined. It ends any enum body and decrements the
					// counters. When the type depth reaches zero, the type is closed and the
					// interface context is taken again from the enclosing scope.
					if (StringHelper.StartsWith(trimmedLine, '}'))
					{
						if (isEnumType)
						{
							isEnumType = false;
							enumTypeName = "";
						}

						typeDepth.Decrement();

						if (typeDepth.Depth == 0)
						{
							typeDepth.Stop();

							// close the class or struct or enum or interface
							TypeScope.Instance.CloseType();

							// After a nested type closes inside an interface, the outer interface
							// becomes current again, and its name and namespace are read back so
							// interface members keep being tracked against it.
							if (TypeScope.Instance.CurrentKind == TypeOrNamespaceType.InterfaceType)
							{
								isInterfaceType = true;
								currentInterfaceSource = TypeScope.Instance.GetTypeName();
								currentInterface = TypeScope.Instance.CurrentNamespace;
							}
							else
							{
								isInterfaceType = false;
								currentInterfaceSource = "";
								currentInterface = "";
							}
						}

						// Example: a method header sets depth 0; '{' makes it 1, an inner '{' 2,
						// and the two '}' lines bring it back to 0, which ends the body and any
						// InitializeComponent tracking.
						if (isInMethodBody)
						{
							methodBodyDepth--;

							if (methodBodyDepth == 0)
							{
								isInMethodBody = false;
								isInInitializeComponent = false;
							}
						}

						// Functions are closed only while TypeScope reports one open, so a '}'
						// that closes a type or namespace does not call CloseFunction.
						if (TypeScope.Instance.OpenFunctionCount > 0)
						{
							functionDepth.Decrement();

							if (functionDepth.Depth == 0)
							{
								// close any function or event
								TypeScope.Instance.CloseFunction();

								functionDepth.Stop();
							}
						}

						continue;
					}

					line = StringHelper.NormalizeLine(line);

					// Tracked names are substituted into the line before it is classified: aliases
					// for VB, enum, struct and API names for C++, and delegate signatures for VB
					// and Java.
					if (App.SourceIsVB)
					{
						LinePreprocessor.ReplaceTrackedVariables(ref line, aliasVariables);
					}
					else if (App.SourceIsCPlusPlus)
					{
						LinePreprocessor.ReplaceTrackedVariables(ref line, enumVariables);
						LinePreprocessor.ReplaceTrackedVariables(ref line, structVariables);
						LinePreprocessor.ReplaceTrackedVariables(ref line, apiVariables);
					}

					if (App.SourceIsVB || App.SourceIsJava)
					{
						LinePreprocessor.ReplaceTrackedVariables(ref line, delegateSignatures);
					}

					// Can pull text from the following lines into this one. The trailing comment
					// is passed along so it stays attached to the joined line.
					LinePreprocessor.AppendContinuation(ref line, sourceLines, I, ref linePostscript);

					// Inside an enum body every line is taken as a member list and the loop moves
					// on, so no other classification runs. On the Members pass, "Red = 1, Green,"
					// in enum Color in namespace App records "Red" and "Green" under the key
					// "App.Color".
					if (isEnumType)
					{
						if ((scanType == ScanType.Members) &&
							(enumTypeName.Length > 0) && (line.Trim().Length > 0) && (line.Trim() != "{"))
						{
							AttributeText.RemoveAttributeCarrots(ref line, out _);

							var pairs = StringHelper.Split(line.TrimEnd(',', ' '), ',', false);

							foreach (var pair in pairs)
							{
								var assignmentStatement = pair.Trim();

								if (assignmentStatement.Length > 0)
								{
									if (StringHelper.StartsWith(assignmentStatement, '['))
									{
										// An attribute in front of a single enum member is
										// removed, so only the member text is left for the name
										// below.
										ConversionMethodAttribute.SetAttributesProperty(ref assignmentStatement, out _, out _, out _, out _);
									}

									if (!App.SourceIsJava)
									{
										string typeMemberKey;
										string memberName;

										if (TypeScope.Instance.CurrentNamespace.Length > 0)
										{
											typeMemberKey = TypeScope.Instance.CurrentNamespace + "." + enumTypeName;
										}
										else
										{
											typeMemberKey = enumTypeName;
										}

										// The member name is the text before '=' when a value is
										// given, and otherwise the whole entry.
										var pos = assignmentStatement.IndexOf('='); // equal sign

										if (pos > -1)
										{
											memberName = assignmentStatement.Substring(0, pos).Trim();
										}
										else
										{
											memberName = assignmentStatement;
										}

										UserSymbolTracker.Instance.TrackTypeMember(memberName, enumTypeName, typeMemberKey);
									}
								}
							}
						}

						continue;
					}

					var isMethod = false;
					var isEvent = false;

					// Inside an interface, events and members on the UserTypes pass are recorded
					// as external members of the current interface, and the line is then finished.
					// On other passes the isMethod or isEvent flag fixes the statement type used
					// below.
					if (isInterfaceType)
					{
						if (IsEventDeclaration(line))
						{
							isEvent = true;

							if (scanType == ScanType.UserTypes)
							{
								// The count of the interface's own type parameters goes with the
								// event, and it is 0 when the interface is not generic.
								UserSymbolTracker.Instance.TrackExternalMemberName(line, currentInterface, TypeScope.Instance.OwnTypeParameters == null ? 0 : TypeScope.Instance.OwnTypeParameters.Count);
								continue;
							}
						}
						else
						{
							var typeOfDeclaration = GetDeclarationType(line, BlockScanner.IsBlockStart(line, sourceLines, I), "", out _);

							if (typeOfDeclaration == StatementType.MethodHeader)
							{
								// A method header in an interface is passed to
								// BlockScanner.MarkMethodBody with the line list and index, so the
								// lines after it are handled by that call.
								BlockScanner.MarkMethodBody(sourceLines, I);
							}

							if ((typeOfDeclaration == StatementType.Other) || (typeOfDeclaration == StatementType.AutomaticProperty) || (typeOfDeclaration == StatementType.MethodHeader))
							{
								isMethod = true;

								if (scanType == ScanType.UserTypes)
								{
									// Members with a second parameter list or a const modifier are
									// not recorded. The others are recorded between BeginFunction
									// and EndFunction on the shared scope.
									if (!IsConstMember(line) && !HasSecondParameterList(line))
									{
										TypeScope.Instance.BeginFunction(line);

										UserSymbolTracker.Instance.TrackExternalMethod(line, currentInterface, TypeScope.Instance.OwnTypeParameters != null ? TypeScope.Instance.OwnTypeParameters : new List<string>());
										TypeScope.Instance.EndFunction();
									}

									continue;
								}
							}
						}
					}

					var isBlockStart = false;
					StatementType type;

					// Order of precedence: inside a body everything is Other, then the interface
					// flags set above, and only then a full classification of the line.
					if (isInMethodBody)
					{
						type = StatementType.Other;
					}
					else if (isMethod)
					{
						type = StatementType.MethodHeader;
					}
					else if (isEvent)
					{
						type = StatementType.EventDeclaration;
					}
					else
					{
						isBlockStart = BlockScanner.IsBlockStart(line, sourceLines, I);

						// A block-start line ending in "=>" has an expression body. It is recorded
						// as an event or a field, and the following lines are treated as body with
						// depth starting at 0.
						if (isBlockStart && StringHelper.EndsWith(line, "=>"))
						{
							if (IsEventDeclaration(line))
							{
								type = StatementType.EventDeclaration;
							}
							else
							{
								type = StatementType.FieldDeclaration;
							}

							isInMethodBody = true;
							methodBodyDepth = 0;
						}
						else
						{
							type = GetDeclarationType(line, isBlockStart, TypeScope.Instance.GetTypeName(), out _);

							if (type == StatementType.AutomaticProperty)
							{
								// "readonly " is dropped from automatic property lines before they
								// are tracked on the Members pass.
								line = StringHelper.ReplaceWord(line, "readonly ", "", false, true);
							}
						}
					}

					switch (type)
					{
						case StatementType.AutomaticProperty:
							if (scanType == ScanType.Members)
							{
								UserSymbolTracker.Instance.TrackMethod(line, sourceLines, I, TrackingMode.AutomaticProperty, currentInterfaceSource, isInterfaceType, false);
							}
							break;

						case StatementType.DelegateDeclaration:
							{
								// The delegate's name is the word before its parameter list, or
								// before its type parameter list when it is generic. It is
								// recorded on the UserTypes pass between BeginFunction and
								// EndFunction calls.
								var associatedDelegateType = GetDelegateName(line);

								if ((associatedDelegateType.Length > 0) && (scanType == ScanType.UserTypes))
								{
									if (ConversionState.RecordTypeNames)
									{
										TypeUsageTracker.Register(associatedDelegateType);
									}

									TypeScope.Instance.BeginFunction(line);
									UserSymbolTracker.Instance.TrackDelegate(line, associatedDelegateType);
									TypeScope.Instance.EndFunction();
								}
								break;
							}

						case StatementType.AbstractMethodHeader:
						case StatementType.MethodHeader:
							// A destructor header only switches to body mode. It is not recorded
							// and opens no function scope.
							if (StringHelper.StartsWithAt(line, 0, '~', true))
							{
								isInMethodBody = true;
							}
							else if (HasSecondParameterList(line) || IsConstMember(line))
							{
								if (type == StatementType.MethodHeader)
								{
									if (isBlockStart)
									{
										BlockScanner.SkipBlock(ref line, sourceLines, I);
									}
									else
									{
										line = BlockScanner.StripBody(line);
									}
								}
							}
							else
							{
								// Opens a function scope for the member. It is closed again after
								// the pass-specific work below, whatever the pass.
								TypeScope.Instance.BeginFunction(line);

								// Only a concrete method outside an interface has a body to skip.
								// Abstract headers and interface members end on the same line.
								if ((type == StatementType.MethodHeader) && (!isInterfaceType))
								{
									isInMethodBody = true;
									methodBodyDepth = 0;
								}

								if (scanType == ScanType.UserTypes)
								{
									var name = GetMemberName(line);

									// Indexers are recorded only when they are declared in an
									// interface or are not private. No modifier counts as private.
									if (isInterfaceType || !IsPrivate(line))
									{
										if (IsIndexerDeclaration(line))
										{
											var closeSquareBracket = line.LastIndexOf(']');

											// The indexer needs a matching "[" and "]" pair before
											// its parameter counts and return type are taken.
											if (closeSquareBracket > -1 && BracketHelper.FindOpeningBracket(line, closeSquareBracket) > -1)
											{
												if (App.SourceIsJava)
												{
													if (name == CSharpKeywords.This)
													{
														name = "Item";
													}
												}

												CountParameters(line, true, out var parameterCount, out var requiredParameterCount);
												var returnType = GetReturnType(line);

												UserSymbolTracker.Instance.AddIndexer(parameterCount, requiredParameterCount, name, returnType, false);
											}
										}
									}

									// Static members other than one named like the type (the
									// static constructor) are added to the current type as shared
									// methods. The flags passed say whether there is a return type
									// and whether that type ends in ']'.
									if (StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1 && name != TypeScope.Instance.GetTypeName())
									{
										var currentType = UserSymbolTracker.Instance.CurrentType;

										if (currentType != null)
										{
											var returnType = GetReturnType(line);
											CountParameters(line, false, out var parameterCount, out var requiredParameterCount);

											currentType.AddSharedMethod(name, (returnType.Length > 0), parameterCount, requiredParameterCount, StringHelper.EndsWith(returnType, ']'), CodeOrigin.UserCode, IsPrivate(line), TypeScope.Instance.IsModule);
										}
									}
								}
								else if ((scanType != ScanType.BaseClasses) && (scanType == ScanType.Members))
								{
									trimmedLine = line.Trim();

									// A void method header ending in "InitializeComponent()" turns
									// on tracking of "+=" handler lines in its body, which the
									// Other case below performs.
									if ((type == StatementType.MethodHeader) && StringHelper.EndsWith(trimmedLine, "InitializeComponent()") && StringHelper.IndexOfWord(trimmedLine, CSharpKeywords.Void, 0, true) > -1)
									{
										isInInitializeComponent = true;
									}

									if (isInterfaceType)
									{
										UserSymbolTracker.Instance.TrackMethod(line, sourceLines, I, ToTrackingMode(type), currentInterfaceSource, true, TypeScope.Instance.IsModule);
									}
									else
									{
										UserSymbolTracker.Instance.TrackMethod(line, sourceLines, I, ToTrackingMode(type), "", false, TypeScope.Instance.IsModule);
									}
								}

								TypeScope.Instance.EndFunction();
							}
							break;

						case StatementType.ClassHeader:
							{
								// The class name, its type parameters and their constraints come
								// from the header before the scope is opened.
								var currentType = GetClassName(line);
								GetTypeParameters(line, out var templateTypeNames, out var templateConstraints);

								// A type declared while another type is open is registered as
								// reachable through a using entry.
								if ((scanType == ScanType.UserTypes) && (TypeScope.Instance.TypePath.Length > 0))
								{
									UserSymbolTracker.Instance.AddTypeAccessibleThroughUsing(currentType);
								}

								typeDepth.Start();

								// Splits the base list into the base class, its type arguments and
								// parameter names, and the interface list, all of which are used
								// below depending on the pass.
								AnalyzeBaseTypes(line, TypeOrNamespaceType.ClassType, out var baseClass, out var interfaces, out var inheritsArguments, out var baseClassTypeParameters, out var nameSpaceDeclaredInterfaces);

								TypeScope.Instance.OpenType(currentType, templateTypeNames, templateConstraints, TypeOrNamespaceType.ClassType, nameSpaceDeclaredInterfaces);
								TypeScope.Instance.SetBaseClass(baseClass, inheritsArguments);

								if (currentType.Length > 0)
								{
									if (nameSpaceDeclaredInterfaces != null)
									{
										TypeScope.Instance.AddInterfaces(nameSpaceDeclaredInterfaces);
									}

									if (baseClass.Length > 0)
									{
										// The base class's type-argument count is derived from its
										// argument text and used for both the scope entry and the
										// dependency record.
										var baseClassParameterCount = GenericArguments.CountTypeArguments(inheritsArguments);

										TypeScope.Instance.AddBaseClass(baseClass, baseClassParameterCount);

										var baseClassNoParameters = ExpressionHelper.RemoveAliasQualifier(baseClass);

										// Each pass does its own base-class work. Failures inside
										// the BaseClassMembers and converter calls are ignored, so
										// the scan continues with the next line.
										if (scanType == ScanType.UserBaseClassMembers)
										{
											try
											{
												BaseClassMembers.AddFromType(UserSymbolTracker.Instance.CurrentType);
											}
											catch { }
										}
										else if (scanType == ScanType.UserTypes)
										{
											try
											{
												CSConvert.Converter.AddTypeDependency(baseClass, baseClassNoParameters, currentType, baseClassParameterCount);
											}
											catch { }
										}
										else if ((scanType == ScanType.BaseClasses) && baseClass.Length > 0)
										{
											var type2 = UserSymbolTracker.Instance.CurrentType;

											// The base class is added and marked resolved only
											// when the current tracked type is a class.
											if (type2 != null && type2.Kind == TypeOrNamespaceType.ClassType)
											{
												BaseClassMembers.AddBaseClass(baseClass, inheritsArguments, baseClassParameterCount);
												type2.MarkBaseClassResolved();
											}
										}
									}

									var @namespace = TypeScope.Instance.CurrentNamespace;

									if (scanType == ScanType.UserTypes)
									{
										if (ConversionState.RecordTypeNames)
										{
											TypeUsageTracker.Register(currentType);
										}

										var type2 = UserSymbolTracker.Instance.CurrentType;

										// A class is treated as partial when the word "partial"
										// appears, or when the shared project has a XAML class
										// entry for this namespace. In the second case the named
										// class also becomes its base and a dependency.
										var isPartial = StringHelper.IndexOfWord(line, "partial ", 0, true) > -1;

										var isStatic = StringHelper.IndexOfWord(line, CSharpKeywords.Static + " ", 0, true) > -1;

										var modifier = GetAccessModifier(line);

										bool isClassAs;
										var classAsClassName = "";

										if ((SharedProjectFileConversion.Instance.XamlProjectClass.Length > 0) && SharedProjectFileConversion.Instance.TryGetXamlProjectClass(@namespace, out var fileName, out classAsClassName))
										{
											isPartial = true;

											if ((modifier.Length == 0) && (fileName.Length > 0))
											{
												modifier = fileName;
											}

											isClassAs = true;
										}
										else
										{
											isClassAs = false;
										}

										// The first declaration creates the ProjectType. A later
										// partial declaration of the same type only merges its
										// access modifier into the existing one.
										if (type2 == null)
										{
											type2 = new ProjectType(currentType, @namespace, TypeOrNamespaceType.ClassType, isPartial, modifier, isStatic, GetTypeParameterList(line));
											UserSymbolTracker.Instance.Add(currentType, type2);
										}
										else
										{
											type2.MergeAccessModifier(modifier);
										}

										if (isClassAs && (classAsClassName.Length > 0))
										{
											type2.SetBaseClass(classAsClassName, classAsClassName, "");
											var classAsBaseName = ExpressionHelper.RemoveAliasQualifier(classAsClassName);

											CSConvert.Converter.AddTypeDependency(classAsClassName, classAsBaseName, currentType, 0);
										}

										UsingTracker.AddToUsingEntry(TypeScope.Instance.NamespaceName, currentType, "");
									}
									else if (scanType == ScanType.BaseClasses)
									{
										var type2 = UserSymbolTracker.Instance.CurrentType;

										if (type2 != null)
										{
											if (interfaces != null)
											{
												foreach (var interfaceWithType in interfaces)
												{
													type2.AddInterface(interfaceWithType);
												}
											}

											if (baseClass.Length > 0)
											{
												string mangledName;

												// The mangled name encodes the base class's
												// type-parameter count, which is 0 when the base has
												// no type parameters.
												if (baseClassTypeParameters != null)
												{
													mangledName = TypeNameMangler.GetMangledName(baseClass, baseClassTypeParameters.Count); // C# class name
												}
												else
												{
													mangledName = TypeNameMangler.GetMangledName(baseClass, 0); // C# class name
												}

												type2.SetBaseClass(baseClass, mangledName, inheritsArguments);

												if (ConversionState.RecordTypeNames)
												{
													TypeUsageTracker.Register(baseClass);

													if (interfaces != null)
													{
														foreach (var interfaceWithType in interfaces)
														{
															TypeUsageTracker.Register(interfaceWithType.BaseName);
														}
													}
												}
											}
										}
									}
									else if ((scanType == ScanType.Members) && !(StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1))
									{
										UserSymbolTracker.Instance.TrackField(CSharpKeywords.This, true, currentType, currentType, false, false, "", "", false, false, false);

										if (baseClass.Length > 0)
										{
											UserSymbolTracker.Instance.TrackField(CSharpKeywords.Base, true, currentType, baseClass, false, false, "", "", false, false, false);
										}
									}
								}
								break;
							}

						case StatementType.StructureHeader:
							{
								var structName = GetStructName(line);

								if (structName.Length > 0)
								{
									GetTypeParameters(line, out var templateTypeNames, out var templateConstraints);

									if (scanType == ScanType.UserTypes)
									{
										if (ConversionState.RecordTypeNames)
										{
											TypeUsageTracker.Register(structName);
										}

										var @namespace = TypeScope.Instance.CurrentNamespace;
										// Example: struct Point in namespace App gives
										// "App.Point". The type is looked up by that name and its
										// type-parameter count before a new ProjectType is
										// created.
										var declaredNamespaceAndType = (@namespace.Length > 0 ? @namespace + "." : "") + structName;

										var templateTypeNamesCount = templateTypeNames == null ? 0 : templateTypeNames.Count;
										var structType = UserSymbolTracker.Instance.FindType(declaredNamespaceAndType, templateTypeNamesCount);

										if (structType == null)
										{
											var isPartial = StringHelper.IndexOfWord(line, "partial ", 0, true) > -1;
											var isStatic = StringHelper.IndexOfWord(line, CSharpKeywords.Static + " ", 0, true) > -1;

											structType = new ProjectType(structName, declaredNamespaceAndType, TypeOrNamespaceType.DotNetStructType, isPartial, GetAccessModifier(line), isStatic, GetTypeParameterList(line));

											UserSymbolTracker.Instance.Add(structName, structType);
										}
										else
										{
											structType.MergeAccessModifier(GetAccessModifier(line));
										}

										UsingTracker.AddToUsingEntry(TypeScope.Instance.NamespaceName, structName, "");

										if (TypeScope.Instance.TypePath.Length > 0)
										{
											UserSymbolTracker.Instance.AddTypeAccessibleThroughUsing(structName);
										}
									}

									typeDepth.Start();

									// A struct has no base class, so only its interfaces are kept
									// from the base list.
									AnalyzeBaseTypes(line, TypeOrNamespaceType.DotNetStructType, out _, out var interfaces, out _, out _, out var nameSpaceDeclaredInterfaces);

									TypeScope.Instance.OpenType(structName, templateTypeNames, templateConstraints, TypeOrNamespaceType.DotNetStructType, nameSpaceDeclaredInterfaces);

									if (nameSpaceDeclaredInterfaces != null)
									{
										TypeScope.Instance.AddInterfaces(nameSpaceDeclaredInterfaces);
									}

									if (scanType == ScanType.Members)
									{
										UserSymbolTracker.Instance.TrackField(CSharpKeywords.This, false, structName, structName, false, false, "", "", false, false, false);
									}
									else if (scanType == ScanType.BaseClasses)
									{
										var currentType = UserSymbolTracker.Instance.CurrentType;

										if ((currentType != null) && (interfaces != null))
										{
											foreach (var interfaceWithType in interfaces)
											{
												currentType.AddInterface(interfaceWithType);
											}
										}
									}
								}
								break;
							}

						case StatementType.InterfaceHeader:
							{
								// Interface context is set before the name is checked, so members
								// up to the matching '}' are treated as interface members.
								isInterfaceType = true;

								typeDepth.Start();

								currentInterfaceSource = GetInterfaceName(line);

								if (currentInterfaceSource.Length > 0)
								{
									var @namespace = TypeScope.Instance.CurrentNamespace;
									// Example: namespace "App" and interface "IShape" give the
									// qualified name "App.IShape", which interface members are
									// recorded against.
									currentInterface = (@namespace.Length > 0 ? @namespace + "." : "") + currentInterfaceSource;

									GetTypeParameters(line, out var templateTypeNames, out var templateConstraints);

									if (scanType == ScanType.UserTypes)
									{
										if (ConversionState.RecordTypeNames)
										{
											TypeUsageTracker.Register(currentInterfaceSource);
										}

										var templateTypeNamesCount = templateTypeNames == null ? 0 : templateTypeNames.Count;

										UserSymbolTracker.Instance.TrackExternalType(line, currentInterfaceSource, currentInterface, templateTypeNamesCount, templateTypeNames);

										if (TypeScope.Instance.TypePath.Length > 0)
										{
											UserSymbolTracker.Instance.AddTypeAccessibleThroughUsing(currentInterfaceSource);
										}
									}

									AnalyzeBaseTypes(line, TypeOrNamespaceType.InterfaceType, out _, out var interfaces, out _, out _, out var nameSpaceDeclaredInterfaces);

									TypeScope.Instance.OpenType(currentInterfaceSource, templateTypeNames, templateConstraints, TypeOrNamespaceType.InterfaceType, nameSpaceDeclaredInterfaces);

									// Each base interface is handled per pass:
									// UserBaseClassMembers adds its members, UserTypes records a
									// dependency, and BaseClasses attaches a copy to the current
									// type. Failures in the first two are ignored.
									if ((scanType == ScanType.UserBaseClassMembers) || (scanType == ScanType.UserTypes) || (scanType == ScanType.BaseClasses))
									{
										if (interfaces != null)
										{
											foreach (var interfaceWithType in interfaces)
											{
												if (scanType == ScanType.UserBaseClassMembers)
												{
													try
													{
														BaseClassMembers.AddInterface(interfaceWithType.Name, interfaceWithType.BaseName, interfaceWithType.TypeArguments);
													}
													catch { }
												}
												else if (scanType == ScanType.UserTypes)
												{
													try
													{
														CSConvert.Converter.AddTypeDependency(interfaceWithType.Name, interfaceWithType.BaseName, currentInterfaceSource, interfaceWithType.TypeArgumentCount);
													}
													catch { }
												}
												else if (scanType == ScanType.BaseClasses)
												{
													var curInterfaceWithType = new InterfaceWithType(interfaceWithType.BaseName, interfaceWithType.Name, interfaceWithType.MangledName, interfaceWithType.TypeArguments);
													var currentType = UserSymbolTracker.Instance.CurrentType;

													if (currentType != null)
													{
														currentType.AddInterface(curInterfaceWithType);
													}

													if (ConversionState.RecordTypeNames)
													{
														TypeUsageTracker.Register(interfaceWithType.BaseName);
													}
												}
											}
										}
									}
								}
								break;
							}

						case StatementType.RecordHeader:
							// A record's whole block, or the body on its line, is passed over, so
							// record members are not recorded by this scan.
							if (isBlockStart)
							{
								BlockScanner.SkipBlock(ref line, sourceLines, I);
							}
							else
							{
								line = BlockScanner.StripBody(line);
							}
							break;

						case StatementType.EnumHeader:
							{
								// Enum mode lasts until the next line starting with '}', and the
								// lines in between are read as member lists.
								isEnumType = true;
								enumTypeName = GetEnumName(line);

								if ((enumTypeName.Length > 0) && (scanType == ScanType.UserTypes))
								{
									if (ConversionState.RecordTypeNames)
									{
										TypeUsageTracker.Register(enumTypeName);
									}

									var @namespace = TypeScope.Instance.CurrentNamespace;

									string declaredNamespaceAndType;

									if (@namespace.Length > 0)
									{
										declaredNamespaceAndType = @namespace + "." + enumTypeName;
									}
									else
									{
										declaredNamespaceAndType = enumTypeName;
									}

									var enumType = new ProjectType(enumTypeName, declaredNamespaceAndType, TypeOrNamespaceType.EnumType, false, GetAccessModifier(line), false, null);

									UserSymbolTracker.Instance.Add(enumTypeName, enumType);

									// A Java enum gets four shared methods with their parameter
									// counts: forValue and valueOf take one, getValue and values
									// take none.
									if (App.SourceIsJava && (enumType != null))
									{
										enumType.AddSharedMethod("forValue", true, 1, 1, false, CodeOrigin.UserCode, false, false);
										enumType.AddSharedMethod("getValue", true, 0, 0, false, CodeOrigin.UserCode, false, false);
										enumType.AddSharedMethod("values", true, 0, 0, false, CodeOrigin.UserCode, false, false);
										enumType.AddSharedMethod("valueOf", true, 1, 1, false, CodeOrigin.UserCode, false, false);
									}

									if (TypeScope.Instance.TypePath.Length > 0)
									{
										UserSymbolTracker.Instance.AddTypeAccessibleThroughUsing(enumTypeName);
									}

									UsingTracker.AddToUsingEntry(TypeScope.Instance.NamespaceName, enumTypeName, "");
								}
								break;
							}

						case StatementType.EventDeclaration:
						case StatementType.CustomEventHeader:
							// A custom event with accessors has a body to skip. A plain event
							// declaration with several declarators is split into separate
							// declarations first.
							if (type == StatementType.CustomEventHeader)
							{
								isInMethodBody = true;
								methodBodyDepth = 0;
							}
							else
							{
								MainPass.SplitEventDeclarators(ref line, sourceLines, I);
							}

							if (scanType == ScanType.Members)
							{
								GetEventNameAndType(line, out var eventName, out var eventType);

								if (eventName.Length > 0)
								{
									var modifier = GetAccessModifier(line);

									// The event counts as private when its modifier is private or
									// missing, and as protected only for the exact word protected.
									UserSymbolTracker.Instance.TrackEvent(line, eventName, eventType, TypeScope.Instance.CurrentNamespace, StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1, modifier == CSharpKeywords.Private || modifier.Length == 0, modifier == CSharpKeywords.Protected);
								}
							}
							break;

						case StatementType.FieldDeclaration:
							if (scanType == ScanType.Members)
							{
								// Array bounds are removed before the field is handed to
								// LocalVariables.ConvertLocal.
								ArrayBounds.RemoveBounds(ref line); // possible array bounds ()

								LocalVariables.ConvertLocal(ref line, true);
							}
							break;

						case StatementType.UsingDirective:
							// The delegate-signature and alias maps are passed along here, and
							// those maps are the ones substituted into later lines.
							UsingTracker.Process(ref line, delegateSignatures, aliasVariables, out _, out _, out _);
							break;

						case StatementType.NamespaceStatement:
							{
								var namespaceName = GetNamespaceName(line);
								// Starting functionDepth at a namespace lets its closing brace be
								// counted against any function still open.
								TypeScope.Instance.OpenNamespace(namespaceName);
								functionDepth.Start();
								break;
							}

						case StatementType.Other:
							if (scanType == ScanType.Members)
							{
								// Only inside InitializeComponent are "+=" handler statements
								// recorded, using the lenient check, against the current type.
								if (isInInitializeComponent && IsEventHandlerStatement(line, HandlerStatementType.AddHandlerStatement, true))
								{
									UserSymbolTracker.Instance.TrackAddHandlerStatement(line, TypeScope.Instance.GetTypeName());
								}
							}
							break;
					}
				}
				catch (Exception)
				{
				}
			}
		}
		finally
		{
			// Runs on every exit, including a cancellation return, so the elapsed ticks are always
			// logged when profiling.
			if (profileCode)
			{
				ConversionLog.Record(outputFileName, (Environment.TickCount - startTime), "ASD");
			}
		}
	}

	// the kind of member declaration that UserSymbolTracker.TrackMethod records
	private static TrackingMode ToTrackingMode(StatementType type)
	{
		switch (type)
		{
			case StatementType.MethodHeader:
				return TrackingMode.MethodHeader;
			case StatementType.AbstractMethodHeader:
				return TrackingMode.AbstractMethodHeader;
			case StatementType.AutomaticProperty:
				return TrackingMode.AutomaticProperty;
			case StatementType.EventDeclaration:
				return TrackingMode.EventDeclaration;
			// DelegateDeclaration, PartialMethodDefinition and every other kind map to Statement.
			default:
				return TrackingMode.Statement;
		}
	}

	public static bool IsUnsupportedIsPattern(string pattern)
	{
		if (StringHelper.StartsWith(pattern, '{'))
		{
			Notes.Add(ControlFlags.IsOperatorUnsupportedPattern);
			return true;
		}

		if (StringHelper.StartsWith(pattern, '['))
		{
			Notes.Add(ControlFlags.IsOperatorUnsupportedPattern);
			return true;
		}

		if (StringHelper.StartsWith(pattern, '('))
		{
			var closeParenthesisPosition = BracketHelper.FindClosingBracket(pattern, 0);

			if (closeParenthesisPosition > -1)
			{
				var paren = BracketHelper.GetContents(pattern, 0, closeParenthesisPosition);

				if (paren.Length > 0)
				{
					// More than one comma-separated element means a tuple-style pattern such as
					// "(1, 2)".
					if (StringHelper.Split(paren, ',', false).Length > 1)
					{
						Notes.Add(ControlFlags.IsOperatorUnsupportedPattern);
						return true;
					}

					if (App.SourceIsVB)
					{
						if (StringHelper.IndexOfWord(paren, "@and", 0, true) > -1 || StringHelper.IndexOfWord(paren, "@or", 0, true) > -1)
						{
							Notes.Add(ControlFlags.IsOperatorUnsupportedPattern);
							return true;
						}
					}
					else
					{
						if (StringHelper.IndexOfWord(paren, "and", 0, true) > -1 || StringHelper.IndexOfWord(paren, "or", 0, true) > -1)
						{
							Notes.Add(ControlFlags.IsOperatorUnsupportedPattern);
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Reads the text after "case" without its trailing colon. A parenthesised list with commas is
	/// a tuple pattern, and the method returns at once. Otherwise a non-empty "when" guard is cut
	/// off, and the rest is a declaration pattern when it is a declaration followed by more text.
	/// Example: "case Circle c when c.R &gt; 0:" becomes "Circle c", which is a declaration
	/// pattern.
	/// </summary>
	public static void AnalyzeCasePattern(string line, out bool isDeclarationPattern, out bool isTuplePattern)
	{
		isDeclarationPattern = false;
		isTuplePattern = false;
		var f = StringHelper.IndexOfCode(line, CSharpKeywords.Case, 0);
		var test = line.Substring(f + CSharpKeywords.Case.Length).TrimStart().TrimEnd(':', ' ');

		if (StringHelper.StartsWith(test, '('))
		{
			var closeParenthesisPosition = BracketHelper.FindClosingBracket(test, 0);

			if (closeParenthesisPosition > -1)
			{
				var parenString = BracketHelper.GetContents(test, 0, closeParenthesisPosition);

				if ((parenString.Length > 0) && (StringHelper.Split(parenString, ',', false).Length > 1))
				{
					isTuplePattern = true;
					return;
				}
			}
		}

		string when;

		if (App.SourceIsVB)
		{
			when = "@when";
		}
		else
		{
			when = "when";
		}

		var p2 = StringHelper.IndexOfWord(test, when, 0, true);

		// The guard is removed only when something follows "when".
		if (p2 > -1 && (test.Substring(p2 + when.Length).TrimStart().TrimEnd(':', ' ').Length > 0))
		{
			test = test.Substring(0, p2).TrimEnd();
		}

		// A ';' is added so the pattern can be tested as a declaration statement, and a pattern
		// with no space is never a declaration.
		if (test.IndexOf(' ') > -1 && TypeNames.IsDeclaration(test + ";", out _))
		{
			var name = ExpressionHelper.GetFollowingExpression(test, -1, ExpressionOptions.None);

			if (name.Length > 0 && (test.Substring(name.Length).TrimStart().Length > 0))
			{
				isDeclarationPattern = true;
			}
		}
	}

	/// <summary>
	/// Decides whether a line adds ("+=") or removes ("-=") an event handler. The "op new" form is
	/// checked by delegate-constructor heuristics, and any other form by what stands right of the
	/// operator. isLenient accepts a single constructor argument or a bare identifier without
	/// further checks.
	/// </summary>
	public static bool IsEventHandlerStatement(string line, HandlerStatementType handlerType, bool isLenient)
	{
		string op;

		if (handlerType == HandlerStatementType.AddHandlerStatement)
		{
			op = "+=";
		}
		else
		{
			op = "-=";
		}

		if (StringHelper.IndexOfCode(line, op, 0, true) == -1)
		{
			return false;
		}

		// Four spellings are tried in turn: with and without a space, and with or without a
		// parenthesis before "new".
		var singleHandler = StringHelper.IndexOfCode(line, op + " " + CSharpKeywords.New, 0, true);

		if (singleHandler == -1)
		{
			singleHandler = StringHelper.IndexOfCode(line, op + CSharpKeywords.New, 0, true);
		}

		if (singleHandler == -1)
		{
			singleHandler = StringHelper.IndexOfCode(line, op + " (" + CSharpKeywords.New, 0, true);
		}

		if (singleHandler == -1)
		{
			singleHandler = StringHelper.IndexOfCode(line, op + "(" + CSharpKeywords.New, 0, true);
		}

		if (singleHandler > -1) // there is a single handler
		{
			var positionOfNew = StringHelper.IndexOfWord(line, CSharpKeywords.New, singleHandler, true);
			var p = line.IndexOf('(', positionOfNew);

			if (p > -1) // there is a parameter list
			{
				var closeParenthesisPosition = BracketHelper.FindClosingBracket(line, p);

				// An argument list that is not closed on this line is accepted as a handler.
				if (closeParenthesisPosition == -1)
				{
					return true;
				}

				var parenthesisContents = BracketHelper.GetContents(line, p, closeParenthesisPosition);

				if (parenthesisContents.Length > 0)
				{
					var stringToTheLeftOfOperator = line.Substring(0, singleHandler).Trim();

					// The results of this call are not used by this method.
					TypeNameHelper.TryGetExpressionType(stringToTheLeftOfOperator, out _, out _, out _, false, false);

					if (isLenient && (StringHelper.Split(parenthesisContents, ',', false).Length == 1))
					{
						return true;
					}

					var p4 = positionOfNew + CSharpKeywords.New.Length;
					var e = IdentifierHelper.GetWordAfter(line, p4);
					var position = StringHelper.IndexOfCode(line, e, p4) + e.Length;

					// A generic delegate constructor gives false when its '>' has no match.
					// Otherwise the method falls through to the final false.
					if (StringHelper.NextChar(line, position) == '<')
					{
						var openAngleBracketPosition = line.IndexOf('<', position);
						var closeAngleBracketPosition = BracketHelper.FindClosingAngleBracket(line, openAngleBracketPosition);

						if (closeAngleBracketPosition == -1)
						{
							return false;
						}
					}
					else
					{
						if (UserSymbolTracker.Instance.HasInstanceMethodNamed(parenthesisContents))
						{
							return true;
						}

						// The argument may end with the event name: "button.Click += new
						// EventHandler(OnClick)" matches because "OnClick" ends with "Click".
						var f2 = IdentifierHelper.GetWordBefore(stringToTheLeftOfOperator, -1);

						if (StringHelper.EndsWith(parenthesisContents, f2))
						{
							return true;
						}

						// A past-tense event name is tried with "ed" or "d" dropped. "Clicked"
						// becomes "Click", which "OnClick" ends with, and "Closed" becomes
						// "Close", which "OnClose" ends with.
						if (StringHelper.EndsWith(f2, "ed") && f2.Length > 2 &&
							(StringHelper.EndsWith(parenthesisContents, f2.Substring(0, f2.Length - 2)) ||
							StringHelper.EndsWith(parenthesisContents, f2.Substring(0, f2.Length - 1))))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			singleHandler = StringHelper.IndexOfCode(line, op, 0, true);

			// Without "new", the operator must lie outside round brackets and must have text after
			// it.
			if (singleHandler > -1 && (singleHandler + op.Length < line.Length) && !BracketHelper.IsInsideBrackets(line, singleHandler, BracketKind.Round))
			{
				// An '=' before the operator's own '=' means the line is some other assignment or
				// comparison, so the line is not a handler statement.
				if (line.IndexOf('=') < singleHandler + 1)
				{
					return false;
				}

				var stringToTheRightOfOperator = line.Substring(singleHandler + op.Length).Trim();

				if (isLenient && IdentifierHelper.IsIdentifier(stringToTheRightOfOperator))
				{
					return true;
				}

				var nameToEOL = IdentifierHelper.GetWordAfter(stringToTheRightOfOperator, 0);

				// Strictly, the right side must be a single word, ignoring a trailing ';' or ')'.
				// That word must be a known instance method and must not be a delegate variable.
				if (nameToEOL.Length > 0 && nameToEOL == stringToTheRightOfOperator.TrimEnd(';', ' ', ')') &&
					UserSymbolTracker.Instance.HasInstanceMethodNamed(nameToEOL) && !IsDelegateVariable(nameToEOL))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Detects deconstruction and notes its kind. "(int a, string b) = t" is a declaration, because
	/// its first element contains a space. "(a, b) = t" is an assignment. "var (a, b) = t" is also
	/// a declaration, and "=&gt;" after the parentheses rules out a lambda.
	/// </summary>
	public static bool IsDeconstruction(string line)
	{
		if (StringHelper.StartsWithAt(line, 0, '(', true))
		{
			var leftParen = line.IndexOf('(');
			var rightParen = BracketHelper.FindClosingBracket(line, leftParen);

			if ((rightParen > -1) && (rightParen + 1 < line.Length) &&
				StringHelper.NextChar(line, rightParen + 1) == '=' &&
				!StringHelper.StartsWithAt(line, rightParen + 1, "=>", true, true))
			{
				var content = BracketHelper.GetContents(line, leftParen, rightParen);

				// Empty parentheses, "() = ...", are not counted as a deconstruction.
				if (content.Length > 0)
				{
					if (StringHelper.Split(content, ',', false)[0].Trim().Contains(" "))
					{
						Notes.Add(ControlFlags.DeconstructionDeclarations);
					}
					else
					{
						Notes.Add(ControlFlags.DeconstructionAssignments);
					}

					return true;
				}
			}
		}
		else if (StringHelper.StartsWithAt(line, 0, "var", true, true) &&
			(StringHelper.NextChar(line.TrimStart(), "var".Length) == '('))
		{
			var leftParen = line.IndexOf('(');
			var rightParen = BracketHelper.FindClosingBracket(line, leftParen);

			if ((rightParen > -1) && (rightParen + 1 < line.Length) &&
				StringHelper.NextChar(line, rightParen + 1) == '=' &&
				!StringHelper.StartsWithAt(line, rightParen + 1, "=>", true, true))
			{
				Notes.Add(ControlFlags.DeconstructionDeclarations);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Classifies a statement line that consists of a brace or a single bare keyword, comparing the
	/// line exactly once ';' has been trimmed. "continue" and "throw" count as keyword statements
	/// without any flag. When isFileConversion is set, only brace lines are classified and every
	/// other line is not a keyword statement.
	/// </summary>
	public static void AnalyzeStatement(string line, bool isFileConversion, out bool isKeywordStatement, out bool isDefault, out bool isDo, out bool isElse, out bool isBreak, out bool isFor, out bool isChecked, out bool isUnchecked, out bool isUnsafe, out bool isOpenBrace, out bool isCloseBrace, out bool isLock, out bool isGoto)
	{
		var trimmedLine = line.TrimEnd(';', ' ').Trim();

		isKeywordStatement = true;
		isDefault = false;
		isDo = false;
		isElse = false;
		isBreak = false;
		isFor = false;
		isChecked = false;
		isUnchecked = false;
		isUnsafe = false;
		isOpenBrace = false;
		isCloseBrace = false;
		isLock = false;
		isGoto = false;

		if (trimmedLine == "{")
		{
			isOpenBrace = true;
			return;
		}

		if (StringHelper.StartsWith(trimmedLine, '}'))
		{
			if (trimmedLine.Length == 1)
			{
				isCloseBrace = true;
				return;
			}

			// "}" followed by other text is a closing brace unless "while" follows, as in "} while
			// (x);". File conversion skips this check.
			if (!isFileConversion)
			{
				var index = trimmedLine.IndexOf('}');
				var remainder = trimmedLine.Substring(index + 1).TrimStart();

				if (!StringHelper.StartsWithAt(remainder, 0, "while", false, true))
				{
					isCloseBrace = true;
					return;
				}
			}
		}

		if (isFileConversion)
		{
			isKeywordStatement = false;
			return;
		}

		if (trimmedLine == CSharpKeywords.Break)
		{
			isBreak = true;
		}
		else if (trimmedLine == CSharpKeywords.Continue)
		{
			return;
		}
		else if (trimmedLine == CSharpKeywords.Default)
		{
			isDefault = true;
		}
		else if (trimmedLine == CSharpKeywords.Do)
		{
			isDo = true;
		}
		else if (trimmedLine == CSharpKeywords.Else)
		{
			isElse = true;
		}
		else if (trimmedLine == CSharpKeywords.For)
		{
			isFor = true;
		}
		else if (trimmedLine == CSharpKeywords.Lock)
		{
			isLock = true;
		}
		else if (trimmedLine == CSharpKeywords.Goto)
		{
			isGoto = true;
		}
		else if (trimmedLine == CSharpKeywords.Throw)
		{
			return;
		}
		else if (trimmedLine == "checked")
		{
			isChecked = true;
		}
		else if (trimmedLine == "unchecked")
		{
			isUnchecked = true;
		}
		else if (trimmedLine == "unsafe")
		{
			isUnsafe = true;
		}
		else
		{
			isKeywordStatement = false;
		}
	}

	/// <summary>
	/// Returns the first classification that matches, so the order of the checks decides ties. A
	/// record is tested first. A block-start line is then tested as class, struct, interface,
	/// custom event, enum, namespace and method header, in that order. Other lines are tested for
	/// event, abstract, partial, automatic property, extern, delegate and using, and then fall to
	/// the field-or-statement rules below. hasTupleType is set only for fields declared with a
	/// tuple type.
	/// </summary>
	public static StatementType GetDeclarationType(string line, bool isBlockStart, string currentTypeName, out bool hasTupleType)
	{
		hasTupleType = false;
		line = StringHelper.NormalizeLine(line);

		if (App.SourceIsVB)
		{
			SyntaxHelper.NormalizeVBSyntax(ref line);
		}

		if (IsRecordHeader(line, isBlockStart))
		{
			return StatementType.RecordHeader;
		}

		if (isBlockStart)
		{
			if (IsClassHeader(line))
			{
				return StatementType.ClassHeader;
			}

			if (IsStructHeader(line))
			{
				return StatementType.StructureHeader;
			}

			if (IsInterfaceHeader(line))
			{
				return StatementType.InterfaceHeader;
			}

			if (IsEventDeclaration(line))
			{
				return StatementType.CustomEventHeader;
			}

			if (IsEnumHeader(line))
			{
				return StatementType.EnumHeader;
			}

			if (StringHelper.StartsWithAt(line, 0, CSharpKeywords.Namespace + " ", true, true))
			{
				return StatementType.NamespaceStatement;
			}

			if (IsMethodHeader(line, currentTypeName))
			{
				return StatementType.MethodHeader;
			}
		}
		else
		{
			if (IsEventDeclaration(line))
			{
				return StatementType.EventDeclaration;
			}

			if (IsAbstractMethod(line))
			{
				return StatementType.AbstractMethodHeader;
			}

			if (IsPartialMethod(line))
			{
				return StatementType.PartialMethodDefinition;
			}

			if (IsAutomaticProperty(line))
			{
				return StatementType.AutomaticProperty;
			}

			if (IsExternDeclaration(line))
			{
				return StatementType.APIDeclaration;
			}

			if (IsDelegateDeclaration(line))
			{
				return StatementType.DelegateDeclaration;
			}

			// "using X;" is a directive, while "using (" with any spacing is a statement and
			// continues to the rules below.
			if (StringHelper.StartsWithAt(line, 0, "using ", true, true) && !StringHelper.StartsWithAt(StringHelper.RemoveWhitespace(line), 0, "using(", true, true))
			{
				return StatementType.UsingDirective;
			}

			line = line.Trim().TrimEnd(';', ' ');
			var index = StringHelper.IndexOfCode(line, '=', 0);

			string word;
			int position = -1;

			if (index > -1)
			{
				word = IdentifierHelper.GetQualifiedWordBefore(line, index - 1);

				// When the text before '=' is one dotted word, the line is an assignment: "count =
				// 5" gives Other, while "int count = 5" goes on to the next rules.
				if (word == line.Substring(0, index).Trim())
				{
					return StatementType.Other;
				}

				if (word.Length > 0)
				{
					position = StringHelper.LastIndexOfWholeWord(line, word, index - 1);
				}
			}
			else
			{
				word = IdentifierHelper.GetQualifiedWordBefore(line, -1);

				if (word.Length > 0)
				{
					position = StringHelper.LastIndexOfWholeWord(line, word);
				}
			}

			var parenthesisPosition = StringHelper.IndexOfCode(line, '(', 0);

			if (parenthesisPosition == -1)
			{
				// With no parentheses, a line that is one word gives Other, and any other line
				// gives FieldDeclaration, for example "int count".
				if (IdentifierHelper.GetQualifiedWordBefore(line, -1) == line)
				{
					return StatementType.Other;
				}
				else
				{
					return StatementType.FieldDeclaration;
				}
			}

			if (position > 0)
			{
				var characterLeftOfWord = StringHelper.PreviousChar(line, position - 1);

				// A name right after ')' means a tuple-typed field such as "(int, int) pair = (1,
				// 2)". After ']', the matching '[' is checked the same way, for a tuple array such
				// as "(int, int)[] pairs".
				if (characterLeftOfWord == ')')
				{
					hasTupleType = true;

					return StatementType.FieldDeclaration;
				}
				else if (characterLeftOfWord == ']')
				{
					var squareBracket = line.LastIndexOf(']', position - 1);
					var indexOfOpenSquareBracket = BracketHelper.FindOpeningBracket(line, squareBracket);

					if (indexOfOpenSquareBracket > 0)
					{
						characterLeftOfWord = StringHelper.PreviousChar(line, indexOfOpenSquareBracket - 1);

						if (characterLeftOfWord == ')')
						{
							hasTupleType = true;

							return StatementType.FieldDeclaration;
						}
					}
				}
			}

			// An '=' before the first '(' is a field with an initializer, as in "List<int> items =
			// new List<int>()". A call like "Run(1)" falls through to Other.
			if ((index > -1) && (index < parenthesisPosition))
			{
				return StatementType.FieldDeclaration;
			}
		}

		return StatementType.Other;
	}

	public static bool IsMethodDeclarationType(StatementType declarationType)
	{
		if (declarationType == StatementType.MethodHeader || declarationType == StatementType.AbstractMethodHeader ||
			declarationType == StatementType.PartialMethodDefinition || declarationType == StatementType.APIDeclaration)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Records and enums count as type declarations here, together with classes, structs and
	/// interfaces.
	/// </summary>
	public static bool IsTypeDeclarationType(StatementType declarationType)
	{
		if (declarationType == StatementType.ClassHeader || declarationType == StatementType.StructureHeader ||
			declarationType == StatementType.InterfaceHeader || declarationType == StatementType.RecordHeader ||
			declarationType == StatementType.EnumHeader)
		{
			return true;
		}

		return false;
	}

	public static bool IsClassHeader(string line)
	{
		var index = StringHelper.IndexOfWord(line, CSharpKeywords.Class, 0, true);

		if (index > -1)
		{
			// A "class" whose nearest preceding character, as PreviousChar finds it, is ':' is
			// treated as a constraint such as "where T : class" rather than a header.
			if (index == 0 || StringHelper.PreviousChar(line, index - 1) != ':')
			{
				return true;
			}
		}

		return false;
	}

	public static bool IsStructHeader(string line)
	{
		var index = StringHelper.IndexOfWord(line, CSharpKeywords.Struct, 0, true);

		if (index > -1)
		{
			if (index == 0 || StringHelper.PreviousChar(line, index - 1) != ':')
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Accepts "record" as a word unless it directly follows class, struct, enum or interface. A
	/// block start needs a name after "record". Otherwise the line must end with ')' (ignoring
	/// ';'), and C-style code also needs a name after the keyword, as in "record Point(int X, int
	/// Y);".
	/// </summary>
	public static bool IsRecordHeader(string line, bool isBlockStart)
	{
		var index = StringHelper.IndexOfWord(line, "record", 0, true);

		if (index > -1)
		{
			if (StringHelper.IndexOfWord(line, "class record", 0, true) == -1 &&
				StringHelper.IndexOfWord(line, "struct record", 0, true) == -1 &&
				StringHelper.IndexOfWord(line, "enum record", 0, true) == -1 &&
				StringHelper.IndexOfWord(line, "interface record", 0, true) == -1)
			{
				if (isBlockStart)
				{
					var declarationPosition = index + "record".Length;
					var record = IdentifierHelper.GetWordAfter(line, declarationPosition);

					return (record.Length > 0);
				}
				else if (App.SourceIsVB)
				{
					if (StringHelper.EndsWith(line.TrimEnd(';'), ')'))
					{
						return true;
					}
				}
				else
				{
					if (StringHelper.EndsWith(line.TrimEnd(';'), ')') && IdentifierHelper.GetWordAfter(line, index + "record".Length).Length > 0)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public static bool IsInterfaceHeader(string line)
	{
		// Only the presence of the word is tested; GetDeclarationType calls this just for
		// block-start lines, after the class and struct checks.
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Interface, 0, true) > -1)
		{
			return true;
		}

		return false;
	}

	public static bool IsEnumHeader(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Enum, 0, true) > -1)
		{
			return true;
		}

		return false;
	}

	public static bool IsEventDeclaration(string line)
	{
		if (StringHelper.IndexOfWord(line, "event", 0, true) > -1)
		{
			return true;
		}

		return false;
	}

	public static bool IsDelegateDeclaration(string line)
	{
		if (StringHelper.IndexOfWord(line, "delegate", 0, true) > -1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// "abstract" with no "class" word, or with "class" only in a ':'-preceded constraint, marks an
	/// abstract member rather than an abstract class.
	/// </summary>
	private static bool IsAbstractMethod(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Abstract, 0, true) > -1)
		{
			var classPosition = StringHelper.IndexOfWord(line, CSharpKeywords.Class, 0, true);

			if (classPosition == -1 || StringHelper.PreviousChar(line, classPosition - 1) == ':')
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// "partial" counts as a partial method unless it ends the line, is followed by ';' or '=' (a
	/// variable with that name), or the line also has the word "class".
	/// </summary>
	private static bool IsPartialMethod(string line)
	{
		var finderPos = StringHelper.IndexOfWord(line, "partial", 0, true);

		if (finderPos > -1)
		{
			var pos0 = finderPos + "partial".Length;

			if (pos0 == line.Length || StringHelper.NextChar(line, pos0) == ';')
			{
				return false;
			}
			if (StringHelper.NextChar(line, pos0) == '=')
			{
				return false;
			}
			if (StringHelper.IndexOfWord(line, CSharpKeywords.Class, 0, true) == -1)
			{
				return true;
			}
		}

		return false;
	}

	private static bool IsExternDeclaration(string line)
	{
		var position = StringHelper.IndexOfWord(line, CSharpKeywords.Extern, 0, true);

		// "extern" must be followed later by a '(' in code, that is, an external method with a
		// parameter list.
		if (position > -1 && StringHelper.IndexOfCode(line, '(', position) > position)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Tests whether a block-start line opens a method, constructor, destructor, operator or
	/// property. A '(' without a matching ')' gives false. Example: in type "Widget", "Widget(int
	/// size)" is a constructor and "~Widget()" a destructor. "public void Run()" has several words
	/// before '(' and is accepted.
	/// </summary>
	public static bool IsMethodHeader(string line, string currentTypeName)
	{
		var index = StringHelper.IndexOfCode(line, '(', 0);

		if (index > -1)
		{
			if (BracketHelper.FindClosingBracket(line, index) == -1)
			{
				return false;
			}

			var parsedWord = line.Substring(0, index).Trim();

			// One word before '(' is a constructor, a destructor or a call. Without a current type
			// name, a control keyword such as "if" gives false, and any single-word line ending in
			// ';' is a call.
			if (parsedWord.IndexOf(' ') == -1)
			{
				if (currentTypeName.Length > 0) // test the constructor name
				{
					if (parsedWord == currentTypeName)
					{
						return true; // constructor
					}
					else if ((parsedWord == "~" + currentTypeName) || (parsedWord == "~ " + currentTypeName))
					{
						return true; // destructor
					}
				}
				else
				{
					if (StringHelper.StartsWith(parsedWord, '~'))
					{
						// destructor name unknown
						return true;
					}
					else if (IsControlStatement(line))
					{
						return false;
					}
				}

				if (StringHelper.EndsWith(line, ';'))
				{
					return false;
				}

				return true;
			}
			else
			{
				// Several words before '(' form a header unless they are "yield return" or "await
				// foreach", or they hold an '=' without "operator", which makes them an
				// assignment.
				if (parsedWord == CSharpKeywords.YieldReturn)
				{
					return false;
				}
				else if (parsedWord == "await foreach")
				{
					return false;
				}
				else if (parsedWord.IndexOf('=') > -1 && StringHelper.IndexOfCode(parsedWord, CSharpKeywords.Operator) == -1)
				{
					return false;
				}

				return true;
			}
		}
		else
		{
			// Without parentheses, a multi-word line such as "public int Count" is taken as a
			// property header, and a single word is not.
			if (line.Trim().IndexOf(' ') == -1)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Tests whether text follows the first parenthesised group as another argument list. A ':'
	/// right after it (a constructor initializer) gives false, and so does a VB "(Of " group at
	/// that position. A later '(' counts unless a "where" clause begins before it. With no later
	/// '(', the answer is true when the text before the first '(' is a .NET type name or a C#
	/// keyword.
	/// </summary>
	public static bool HasSecondParameterList(string line)
	{
		var openParenthesisPosition = line.IndexOf('(');

		if (openParenthesisPosition > -1)
		{
			if (App.SourceIsVB && StringHelper.StartsWithAt(line, openParenthesisPosition, "(Of ", false, true))
			{
				return false;
			}

			var closeParenthesisPosition = BracketHelper.FindClosingBracket(line, openParenthesisPosition);

			if ((closeParenthesisPosition > -1) && closeParenthesisPosition + 1 < line.Length)
			{
				if (StringHelper.NextChar(line, closeParenthesisPosition + 1) == ':')
				{
					return false;
				}
				else
				{
					var constructorPosition = line.IndexOf('(', closeParenthesisPosition + 1);

					if (constructorPosition > -1) // has parameter list
					{
						var whereKeywordPosition = StringHelper.IndexOfWord(line, "where", closeParenthesisPosition + 1, true);

						if (whereKeywordPosition == -1 || whereKeywordPosition > constructorPosition)
						{
							return true;
						}
					}
					else
					{
						var className = line.Substring(0, openParenthesisPosition).Trim();

						if (TypeNameHelper.GetDotNetName(className).Length > 0 || LanguageKeywords.IsCSharpKeyword(className))
						{
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	public static bool IsConstMember(string line)
	{
		var openParenthesisPosition = line.IndexOf('(');

		if (openParenthesisPosition > -1)
		{
			// Only the text before the first '(' is searched, so a const inside the parameter list
			// is not counted.
			if (StringHelper.IndexOfWord(line.Substring(0, openParenthesisPosition), CSharpKeywords.Const, 0, true) > -1)
			{
				return true;
			}
		}
		else
		{
			if (StringHelper.IndexOfWord(line, CSharpKeywords.Const, 0, true) > -1)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Looks up a type's parameter names by its namespace-qualified name, e.g. "App.Box". The user
	/// symbols are tried first, then the converter's type table and its interface table, using the
	/// given count. It returns null when none of them knows the type.
	/// </summary>
	public static List<string> GetTypeParameterNames(string @namespace, int typeParameterCount, string typeName)
	{
		List<string> includeTypeNames;
		var data = (@namespace.Length > 0 ? @namespace + "." : "") + typeName;

		if (UserSymbolTracker.Instance.TryGetTypeParameterNames(data, out includeTypeNames))
		{
			return includeTypeNames;
		}
		else if (CSConvert.Converter.TryGetTypeParameterNames(data, typeParameterCount, out includeTypeNames))
		{
			return includeTypeNames;
		}
		else if (CSConvert.Converter.TryGetInterfaceTypeParameterNames(data, typeParameterCount, out includeTypeNames))
		{
			return includeTypeNames;
		}

		return null;
	}

	public static void CheckThrowExpression(string line)
	{
		var position = StringHelper.IndexOfWord(line, CSharpKeywords.Throw, 0, true);

		// "throw" with code before it on the line is an expression, as in "x = y ?? throw new
		// E()". A line that starts with throw is a statement.
		if (position > -1 && line.Substring(0, position).Trim().Length > 0)
		{
			Notes.Add(ControlFlags.ThrowExpression);
		}
	}

	public static bool IsIndexerDeclaration(string line)
	{
		// Found through IndexOfWord on "this[" (and "Me[" for VB).
		var isIndexer = StringHelper.IndexOfWord(line, "this[", 0, true) > -1;

		if (!isIndexer && App.SourceIsVB)
		{
			isIndexer = StringHelper.IndexOfWord(line, "Me[", 0, true) > -1;
		}

		return isIndexer;
	}

	/// <summary>
	/// Void members and names not found give false. The access modifier is removed, and the text
	/// before the member name's last whole-word position before the parameter list must be
	/// non-empty and not "~". Example: "public int Count()" leaves "int" before "Count" (true),
	/// while "public Widget()" leaves only a space (false).
	/// </summary>
	public static bool HasReturnType(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Void, 0, true) > -1)
		{
			return false;
		}

		line = StringHelper.NormalizeLine(line);
		var name = GetMemberName(line);

		if (name.Length == 0)
		{
			return false;
		}

		var modifier = GetAccessModifier(line);

		if (modifier.Length > 0)
		{
			// Replace removes every occurrence of the modifier text, so the positions computed
			// below refer to the shortened line.
			line = line.Replace(modifier, "");
		}

		var tokenIndex = FindParameterListStart(line);

		if (tokenIndex == -1)
		{
			return false;
		}

		var index = StringHelper.LastIndexOfWholeWord(line, name, tokenIndex);

		if (index == 0)
		{
			return false;
		}

		var typeOrInterface = line.Substring(0, index).Trim();

		if (typeOrInterface.Length > 0 && typeOrInterface != "~")
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Whitespace is removed, so "public int X { get; set; }" becomes "...{get;set;}" and ends with
	/// "set;}". The "get;}=" and "set;}=" forms cover initializers: "{ get; set; } = 5;" contains
	/// "set;}=". Abstract lines are excluded.
	/// </summary>
	private static bool IsAutomaticProperty(string line)
	{
		if ((StringHelper.IndexOfWord(line, CSharpKeywords.Abstract, 0, true) == -1) && line.IndexOf(';') > -1)
		{
			var sourceReordered = StringHelper.RemoveWhitespace(line);

			if (StringHelper.EndsWith(sourceReordered, CSharpKeywords.Get + ";}") || StringHelper.EndsWith(sourceReordered, CSharpKeywords.Set + ";}"))
			{
				return true;
			}

			if (StringHelper.IndexOfOutsideStrings(sourceReordered, CSharpKeywords.Get + ";}=", 0, true) > -1 || StringHelper.IndexOfOutsideStrings(sourceReordered, CSharpKeywords.Set + ";}=", 0, true) > -1)
			{
				return true;
			}
		}

		return false;
	}

	public static bool IsOperatorDeclaration(string line)
	{
		return (StringHelper.IndexOfWord(line, CSharpKeywords.Operator, 0, true) > -1);
	}

	/// <summary>
	/// Returns the first modifier found in a fixed order, with "public" tested first and the pairs
	/// tested before the single words. "private protected int x" gives "private protected". Only
	/// those two word orders are recognised as pairs, so "internal protected" gives "protected".
	/// </summary>
	public static string GetAccessModifier(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Public, 0, true) > -1)
		{
			return CSharpKeywords.Public;
		}

		if (StringHelper.IndexOfWord(line, CSharpKeywords.Protected + " " + CSharpKeywords.Internal, 0, true) > -1)
		{
			return CSharpKeywords.Protected + " " + CSharpKeywords.Internal;
		}

		if (StringHelper.IndexOfWord(line, CSharpKeywords.Private + " " + CSharpKeywords.Protected, 0, true) > -1)
		{
			return CSharpKeywords.Private + " " + CSharpKeywords.Protected;
		}

		if (StringHelper.IndexOfWord(line, CSharpKeywords.Protected, 0, true) > -1)
		{
			return CSharpKeywords.Protected;
		}

		if (StringHelper.IndexOfWord(line, CSharpKeywords.Internal, 0, true) > -1)
		{
			return CSharpKeywords.Internal;
		}

		if (StringHelper.IndexOfWord(line, CSharpKeywords.Private, 0, true) > -1)
		{
			return CSharpKeywords.Private;
		}

		return "";
	}

	public static bool HasAccessModifier(string line)
	{
		return StringHelper.IndexOfWord(line, CSharpKeywords.Public, 0, true) > -1 ||
			StringHelper.IndexOfWord(line, CSharpKeywords.Protected, 0, true) > -1 ||
			StringHelper.IndexOfWord(line, CSharpKeywords.Internal, 0, true) > -1 ||
			StringHelper.IndexOfWord(line, CSharpKeywords.Private, 0, true) > -1;
	}

	public static bool IsPrivate(string line)
	{
		var modifier = GetAccessModifier(line);

		// No modifier counts as private here.
		if (modifier.Length == 0)
		{
			return true;
		}

		if (modifier == CSharpKeywords.Private)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finds the ':' that starts a base list by trying each ':' in code from the left. A colon is
	/// taken when its preceding qualified word has no '.' and is not preceded by "where". The
	/// position arithmetic steps back over the word and one character on each side, which fits the
	/// spacing "where T :". It returns -1 when no colon qualifies.
	/// </summary>
	public static int FindBaseListColon(string declaration)
	{
		var lastPosition = -1;

		while ((lastPosition = StringHelper.IndexOfCode(declaration, ':', lastPosition + 1)) > -1)
		{
			var d = IdentifierHelper.GetQualifiedWordBefore(declaration, lastPosition - 1);

			if (d.IndexOf('.') == -1 && IdentifierHelper.GetWordBefore(declaration, lastPosition - d.Length - 1 - 1) != "where")
			{
				break;
			}
		}

		return lastPosition;
	}

	public static string GetDeclaredName(string declaration)
	{
		// The declared name is the word before the first '=' in code, or else the last word once
		// trailing ';' characters are removed. "event EventHandler Changed;" gives "Changed".
		var index = StringHelper.IndexOfCode(declaration, '=', 0);

		if (index > -1)
		{
			return IdentifierHelper.GetWordBefore(declaration, index - 1);
		}

		declaration = declaration.TrimEnd(';');
		return IdentifierHelper.GetWordBefore(declaration, -1);
	}

	public static string GetClassName(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Class + " ", 0, true) > -1)
		{
			// The identifier begins right after the keyword and its following space.
			var i = StringHelper.IndexOfWord(line, CSharpKeywords.Class + " ", 0, true) + CSharpKeywords.Class.Length + 1;

			return IdentifierHelper.GetIdentifierAt(line, i);
		}

		return "";
	}

	public static string GetStructName(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Struct + " ", 0, true) > -1)
		{
			var k = StringHelper.IndexOfWord(line, CSharpKeywords.Struct + " ", 0, true) + CSharpKeywords.Struct.Length + 1;

			return IdentifierHelper.GetIdentifierAt(line, k);
		}

		return "";
	}

	public static string GetInterfaceName(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Interface + " ", 0, true) > -1)
		{
			var pos = StringHelper.IndexOfWord(line, CSharpKeywords.Interface + " ", 0, true) + CSharpKeywords.Interface.Length + 1;

			return IdentifierHelper.GetIdentifierAt(line, pos);
		}

		return "";
	}

	public static string GetInterfaceName(string line, out bool hasTypeParameters)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Interface + " ", 0, true) > -1)
		{
			var pos = StringHelper.IndexOfWord(line, CSharpKeywords.Interface + " ", 0, true) + CSharpKeywords.Interface.Length + 1;
			var interfaceName = IdentifierHelper.GetIdentifierAt(line, pos);

			// hasTypeParameters is set when '<' follows the name, as in "interface IRepo<T>".
			if (StringHelper.NextChar(line, pos + interfaceName.Length) == '<')
			{
				hasTypeParameters = true;
			}
			else
			{
				hasTypeParameters = false;
			}

			return interfaceName;
		}

		hasTypeParameters = false;
		return "";
	}

	public static string GetEnumName(string line)
	{
		// A ':' introduces the underlying type, so the name is the word before it: "enum Color :
		// byte" gives "Color". Without one, the last word is used.
		var index = StringHelper.IndexOfCode(line, ':', 0);

		if (index > -1)
		{
			return IdentifierHelper.GetWordBefore(line, index - 1);
		}

		return IdentifierHelper.GetWordBefore(line, -1);
	}

	/// <summary>
	/// Works backward from the last ')' to its matching '(' and takes the word before it. For a
	/// generic delegate it takes the word before the '&lt;'. "delegate void Handler&lt;T&gt;(T
	/// item);" gives "Handler".
	/// </summary>
	public static string GetDelegateName(string line)
	{
		var lastCloseParenthesis = line.LastIndexOf(')');

		if (lastCloseParenthesis == -1)
		{
			return "";
		}

		var lastOpenParenthesis = BracketHelper.FindOpeningBracket(line, lastCloseParenthesis);

		var character = StringHelper.PreviousChar(line, lastOpenParenthesis - 1);

		if (character == '>')
		{
			var lastCloseAngleBracket = line.LastIndexOf('>', lastOpenParenthesis - 1);
			var lastOpenAngleBracket = BracketHelper.FindOpeningBracket(line, lastCloseAngleBracket);

			return IdentifierHelper.GetQualifiedWordBefore(line, lastOpenAngleBracket - 1);
		}
		else
		{
			return IdentifierHelper.GetQualifiedWordBefore(line, lastOpenParenthesis - 1);
		}
	}

	/// <summary>
	/// Uses the same backward walk as GetDelegateName but returns the angle-bracket text itself,
	/// e.g. "&lt;T&gt;". It returns "" for a non-generic delegate.
	/// </summary>
	public static string GetDelegateTypeParameters(string line)
	{
		var lastCloseParenthesis = line.LastIndexOf(')');

		if (lastCloseParenthesis == -1)
		{
			return "";
		}

		var lastOpenParenthesis = BracketHelper.FindOpeningBracket(line, lastCloseParenthesis);

		var character = StringHelper.PreviousChar(line, lastOpenParenthesis - 1);

		if (character == '>')
		{
			var lastCloseAngleBracket = line.LastIndexOf('>', lastOpenParenthesis - 1);
			var lastOpenAngleBracket = BracketHelper.FindOpeningBracket(line, lastCloseAngleBracket);

			return line.Substring(lastOpenAngleBracket, lastCloseAngleBracket - lastOpenAngleBracket + 1);
		}
		else
		{
			return "";
		}
	}

	/// <summary>
	/// Recognises control statements. A keyword before the first '(' counts, and so does an
	/// accessor line with a body: "get { return x; }" gives true, "get;" gives false. Lines
	/// starting with for, break, default, do, else, add or remove count as well, as do the bare
	/// words checked, unchecked and unsafe.
	/// </summary>
	public static bool IsControlStatement(string line)
	{
		var parenthesisIndex = line.IndexOf('(');

		if (parenthesisIndex > -1)
		{
			switch (line.Substring(0, parenthesisIndex).Trim())
			{
				case "if":
				case "else if":
				case "foreach":
				case "for":
				case "while":
				case "catch":
				case "using":
				case "fixed":
				case "switch":
				case "lock":
					return true;
			}
		}

		var sourceTrimmed = line.Trim();

		if (sourceTrimmed.Length < 2)
		{
			return false;
		}

		if (StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Get, false, true))
		{
			return !StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Get + ";", false, true);
		}

		if (StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Set, false, true))
		{
			return !StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Set + ";", false, true);
		}

		if (StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.For, false, true) || StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Break, false, true) ||
			StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Default, false, true) || StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Do, false, true) ||
			StringHelper.StartsWithAt(sourceTrimmed, 0, CSharpKeywords.Else, false, true) || sourceTrimmed == "checked" ||
			sourceTrimmed == "unchecked" || sourceTrimmed == "unsafe" || StringHelper.StartsWithAt(sourceTrimmed, 0, "add", false, true) || StringHelper.StartsWithAt(sourceTrimmed, 0, "remove", false, true))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// "this[" makes the line an indexer property. A line with no parameter list is a plain
	/// property, and anything else leaves both flags false.
	/// </summary>
	public static void AnalyzeIndexer(string line, out bool isProperty, out bool isIndexer)
	{
		if (StringHelper.IndexOfCode(line, CSharpKeywords.This + "[", 0, true) > -1)
		{
			isIndexer = true;
			isProperty = true;
			return;
		}

		if (FindParameterListStart(line) == -1)
		{
			isProperty = true;
			isIndexer = false;
			return;
		}

		isProperty = false;
		isIndexer = false;
	}

	/// <summary>
	/// Returns the position of the '(' that opens a member's parameter list, or -1. An automatic
	/// property's initializer is removed first, so parentheses in "= new Foo()" are not taken. A
	/// '(' inside curly braces, such as one in an accessor body, is passed over.
	/// </summary>
	public static int FindParameterListStart(string line)
	{
		if (IsAutomaticProperty(line))
		{
			var x = line.IndexOf('=');

			if (x > -1)
			{
				line = line.Substring(0, x).TrimEnd();
			}
		}

		var parenthesisPosition = -1;

		while ((parenthesisPosition = StringHelper.IndexOfCode(line, '(', parenthesisPosition + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return -1;
			}

			if (App.SourceIsVB)
			{
				// VB type parameter groups "(Of ...)" are jumped over. When a second parameter
				// list follows the first group, its '(' is returned.
				if (StringHelper.StartsWithAt(line, parenthesisPosition, "(Of ", false, true))
				{
					parenthesisPosition = BracketHelper.FindClosingBracket(line, parenthesisPosition);
					continue;
				}

				var closeParenthesisPosition = BracketHelper.FindClosingBracket(line, parenthesisPosition);

				if (closeParenthesisPosition == -1)
				{
					return -1;
				}

				if ((closeParenthesisPosition < line.Length - 1) && HasSecondParameterList(line))
				{
					return line.IndexOf('(', closeParenthesisPosition + 1);
				}
			}

			if (!BracketHelper.IsInsideBrackets(line, parenthesisPosition, BracketKind.Curly))
			{
				// a tuple type is followed by the member's name: "(int count, string name) Info()", "(int, int)[] Pairs()"
				var closingPosition = BracketHelper.FindClosingBracket(line, parenthesisPosition);
				while (closingPosition > -1 && StringHelper.NextChar(line, closingPosition + 1) == '[')
				{
					closingPosition = BracketHelper.FindClosingBracket(line, line.IndexOf('[', closingPosition + 1));
				}
				var nextWord = closingPosition > -1 ? IdentifierHelper.GetWordAfter(line, closingPosition + 1) : "";
				// A '(' right after a non-space character, one with no word after its group, or
				// one followed by "where" is the parameter list. "(int count, string name) Info()"
				// skips the tuple at 0 and stops at 29, and "void Run (int x)" still stops at its
				// '('.
				if (App.SourceIsVB || parenthesisPosition > 0 && !char.IsWhiteSpace(line[parenthesisPosition - 1]) || nextWord.Length == 0 || nextWord == "where")
				{
					break;
				}

				parenthesisPosition = closingPosition;
			}
		}

		return parenthesisPosition;
	}

	/// <summary>
	/// Returns the text inside the member's parameter list, or "" when no list or no closing ')' is
	/// found.
	/// </summary>
	public static string GetParameterList(string line)
	{
		var parenthesisPosition = FindParameterListStart(line);

		if (parenthesisPosition > -1)
		{
			var index = BracketHelper.FindClosingBracket(line, parenthesisPosition);

			if (index > -1)
			{
				return BracketHelper.GetContents(line, parenthesisPosition, index);
			}
		}

		return "";
	}

	/// <summary>
	/// Counts all parameters and the required ones (those without '='). An indexer's list is read
	/// from "this[". "__arglist" counts as one required parameter. Example: "void F(int a, int b =
	/// 2)" gives 2 and 1.
	/// </summary>
	public static void CountParameters(string line, bool isIndexer, out int parameterCount, out int requiredParameterCount)
	{
		parameterCount = 0;
		requiredParameterCount = 0;

		string foundStatement = "";

		if (isIndexer)
		{
			if (StringHelper.IndexOfCode(line, CSharpKeywords.This + "[") > -1)
			{
				foundStatement = BracketHelper.GetContents(line, line.IndexOf('['));
			}
		}
		else
		{
			var position = FindParameterListStart(line);

			if (position > -1)
			{
				foundStatement = BracketHelper.GetContents(line, position);
			}
		}

		if (foundStatement.Length > 0)
		{
			if (foundStatement == "__arglist")
			{
				parameterCount = 1;
				requiredParameterCount = 1;
				return;
			}

			if (foundStatement.Trim().Length > 0)
			{
				var parameters = StringHelper.Split(foundStatement, ',', false);

				parameterCount = parameters.Length;

				for (var index = 0; index < parameters.Length; index++)
				{
					// Attributes are removed first, so an '=' inside attribute arguments does not
					// mark the parameter optional.
					if (StringHelper.StartsWithAt(parameters[index], 0, '[', true))
					{
						AttributeText.RemoveAttributeCarrots(ref parameters[index], out _);
					}

					if (parameters[index].IndexOf('=') == -1) // not an optional parameter
					{
						requiredParameterCount++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Both accessors are searched in the block that starts on the line after index, and their line
	/// positions are returned through the out parameters.
	/// </summary>
	public static void FindAccessors(IReadOnlyList<string> lines, int index, out bool hasGetter, out bool hasSetter, out int getterIndex, out int setterIndex)
	{
		hasGetter = BlockScanner.FindInBlock(lines, CSharpKeywords.Get, index + 1, false, false, out getterIndex, "", false);
		hasSetter = BlockScanner.FindInBlock(lines, CSharpKeywords.Set, index + 1, false, false, out setterIndex, "", false);
	}

	public static void HasAccessors(string line, out bool hasGetter, out bool hasSetter)
	{
		// Only the auto-accessor forms count, that is "get;" or "set;" once whitespace is gone. An
		// accessor with a body "get { ... }" does not.
		var reordered = StringHelper.RemoveWhitespace(line);

		hasGetter = reordered.Contains(CSharpKeywords.Get + ";");
		hasSetter = reordered.Contains(CSharpKeywords.Set + ";");
	}

	public static bool IsStatic(string line)
	{
		return StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1;
	}

	/// <summary>
	/// Returns the return type of a member header, and "" for void, destructors and members with no
	/// return type such as constructors. Example: "public static List&lt;int&gt;[] Load()" skips
	/// the modifiers, walks "List&lt;int&gt;", adds "[]" and returns "List&lt;int&gt;[]".
	/// </summary>
	public static string GetReturnType(string line)
	{
		if (StringHelper.IndexOfWord(line, CSharpKeywords.Void, 0, true) > -1)
		{
			return "";
		}

		var goLoop = true;
		string[] keywordsNotPartOfTypeName = new string[] { CSharpKeywords.Public, CSharpKeywords.Private, CSharpKeywords.Internal, CSharpKeywords.Protected, CSharpKeywords.Static, CSharpKeywords.Virtual, CSharpKeywords.Override, CSharpKeywords.Abstract, CSharpKeywords.Sealed, "async", CSharpKeywords.New, "required" };
		var iterPos = StringHelper.GetIndent(line).Length;
		int typeNamePosition;
		string typeName;
		bool existsKeyWord;
		// Passes are repeated until one finds no listed keyword, so modifiers are skipped in any
		// order. Each skip adds one character for the space after the keyword.
		while (goLoop)
		{
			if (App.IsCancelled)
			{
				return "";
			}

			existsKeyWord = false;

			for (var index = 0; index < keywordsNotPartOfTypeName.Length; index++)
			{
				if (StringHelper.StartsWithAt(line, iterPos, keywordsNotPartOfTypeName[index], false, true))
				{
					iterPos += keywordsNotPartOfTypeName[index].Length + 1;
					existsKeyWord = true;
				}
			}

			if (!existsKeyWord)
			{
				goLoop = false;
			}
		}

		if (StringHelper.NextChar(line, iterPos) == '~')
		{
			return "";
		}

		var firstTypeNamePosition = -1;
		// Each pass takes one name segment and continues through '.', a closed generic list or a
		// VB "(Of ...)" group. Any other character ends the type name.
		while (true)
		{
			typeName = IdentifierHelper.GetWordAfter(line, iterPos);
			typeNamePosition = StringHelper.IndexOfCode(line, typeName, iterPos);

			iterPos = typeNamePosition + typeName.Length;

			if (firstTypeNamePosition == -1)
			{
				firstTypeNamePosition = typeNamePosition;
			}

			var ch = StringHelper.NextChar(line, iterPos);

			if (ch == '.')
			{
				iterPos++;
			}
			else if (ch == '<')
			{
				var openAngleBracketPosition = line.IndexOf('<', typeNamePosition);
				var closeAngleBracketPosition = BracketHelper.FindClosingAngleBracket(line, openAngleBracketPosition);

				if (closeAngleBracketPosition > -1)
				{
					iterPos = closeAngleBracketPosition + 1;

					if (line[iterPos] != '.')
					{
						break;
					}

					iterPos++;
				}
				else
				{
					// When a '<' is not matched, only the current name segment is returned,
					// without its arguments.
					return line.Substring(typeNamePosition, iterPos - typeNamePosition).Trim();
				}
			}
			else if (ch == '(')
			{
				if (!App.SourceIsVB || !StringHelper.StartsWithAt(line, iterPos, "(Of ", true, true))
				{
					// A '(' straight after the name means the word was the member name, so no
					// return type is present (e.g. "public Widget()").
					return "";
				}

				var ofPos = StringHelper.IndexOfCode(line, "(Of ", iterPos);
				var ofCloseParenthesisPosition = BracketHelper.FindClosingBracket(line, ofPos);

				if (ofCloseParenthesisPosition <= -1)
				{
					return line.Substring(typeNamePosition, iterPos - typeNamePosition).Trim();
				}

				iterPos = ofCloseParenthesisPosition + 1;

				if (line[iterPos] != '.')
				{
					break;
				}

				iterPos++;
			}
			else
			{
				break;
			}
		}

		// Array brackets after the type become part of it.
		if (StringHelper.StartsWithAt(line, iterPos, '[', true))
		{
			var openSquareBracket = line.IndexOf('[', iterPos);
			var closeSquareBracket = BracketHelper.FindClosingBracket(line, openSquareBracket);

			if (closeSquareBracket > -1)
			{
				iterPos = closeSquareBracket + 1;
			}
			else
			{
				return line.Substring(firstTypeNamePosition, iterPos - firstTypeNamePosition).Trim();
			}
		}

		var typeStr = line.Substring(firstTypeNamePosition, iterPos - firstTypeNamePosition).Trim();

		if (App.SourceIsVB)
		{
			typeStr = SyntaxHelper.ConvertVBTypeArguments(typeStr);
		}

		return typeStr;
	}

	public static string GetNamespaceName(string line)
	{
		// Returns all text after the keyword: "namespace App.Core" gives "App.Core".
		return line.Trim().Substring(CSharpKeywords.Namespace.Length).Trim();
	}

	public static string GetMemberName(string declaration)
	{
		bool isQualified;
		string qualifier;
		return GetMemberName(declaration, out isQualified, out qualifier);
	}

	public static string GetMemberName(string declaration, out bool isQualified)
	{
		string qualifier;
		return GetMemberName(declaration, out isQualified, out qualifier);
	}

	/// <summary>
	/// Returns a member's name and, for a dotted name, the part before it as the qualifier. "void
	/// IDisposable.Dispose()" gives "Dispose" with qualifier "IDisposable". Header shapes are tried
	/// in order: parameter list, a property body ending in '}', an automatic property, an indexer
	/// ending in ']', and finally a field's last word.
	/// </summary>
	public static string GetMemberName(string declaration, out bool isQualified, out string qualifier)
	{
		isQualified = false;
		qualifier = "";

		if (App.SourceIsVB)
		{
			SyntaxHelper.NormalizeVBSyntax(ref declaration);
		}
		else
		{
			declaration = StringHelper.NormalizeLine(declaration);
		}

		var parenthesisPosition = FindParameterListStart(declaration);
		var curlyBracketPosition = declaration.IndexOf('{');

		if (parenthesisPosition > -1)
		{
			// The parameter list counts only when it comes before any '{', so parentheses in a
			// property body on the same line are ignored.
			if (curlyBracketPosition == -1 || parenthesisPosition < curlyBracketPosition)
			{
				var signature = IdentifierHelper.GetWordBefore(declaration, parenthesisPosition - 1);
				var signatureWithScope = IdentifierHelper.GetQualifiedWordBefore(declaration, parenthesisPosition - 1);

				isQualified = (signature != signatureWithScope);

				if (isQualified)
				{
					qualifier = signatureWithScope.Substring(0, signatureWithScope.Length - signature.Length).TrimEnd('.');
				}

				return signature;
			}
		}

		// For a one-line property such as "int Count { get { return n; } }", the name is the word
		// before the '{' that matches the final '}'. A ']' there marks an indexer, named "this"
		// (or "get_Item" in VB).
		if (StringHelper.EndsWith(declaration, '}'))
		{
			curlyBracketPosition = BracketHelper.FindOpeningBracket(declaration, declaration.Length - 1);

			var w = declaration.Substring(0, curlyBracketPosition);
			var x = IdentifierHelper.GetWordBefore(w, -1);
			var y = IdentifierHelper.GetQualifiedWordBefore(w, -1);

			isQualified = (x != y);

			if (StringHelper.EndsWithAt(w, w.Length - 1, ']', true))
			{
				if (App.SourceIsVB)
				{
					return "get_Item";
				}
				else
				{
					return CSharpKeywords.This;
				}
			}

			if (isQualified)
			{
				qualifier = y.Substring(0, y.Length - x.Length).TrimEnd('.');
			}

			return x;
		}

		if (IsAutomaticProperty(declaration))
		{
			curlyBracketPosition = declaration.IndexOf('{');
			var propertyDeclaration = declaration.Substring(0, curlyBracketPosition);
			var signature = IdentifierHelper.GetWordBefore(propertyDeclaration, -1);
			var signatureWithNamespace = IdentifierHelper.GetQualifiedWordBefore(propertyDeclaration, -1);

			isQualified = (signature != signatureWithNamespace);

			if (isQualified)
			{
				qualifier = signatureWithNamespace.Substring(0, signatureWithNamespace.Length - signature.Length).TrimEnd('.');
			}

			return signature;
		}

		if (StringHelper.EndsWith(declaration, ']'))
		{
			// test for indexer
			var indexerBracket = StringHelper.IndexOfCode(declaration, ".this[", 0, true);

			isQualified = (indexerBracket > -1);

			if (isQualified)
			{
				qualifier = IdentifierHelper.GetQualifiedWordBefore(declaration, indexerBracket - 1);
			}

			if (App.SourceIsVB)
			{
				return "get_Item";
			}
			else
			{
				return CSharpKeywords.This;
			}
		}
		else
		{
			var field = IdentifierHelper.GetWordBefore(declaration, -1);
			var fieldWithScope = IdentifierHelper.GetQualifiedWordBefore(declaration, -1);

			isQualified = (field != fieldWithScope);

			if (isQualified)
			{
				qualifier = fieldWithScope.Substring(0, fieldWithScope.Length - field.Length).TrimEnd('.');
			}

			return field;
		}
	}

	/// <summary>
	/// Splits a type header into declaration, type parameters, base list and constraints. Example:
	/// "class Box&lt;T&gt; : Base&lt;T&gt;, IBox where T : class" gives "class Box", "&lt;T&gt;",
	/// "Base&lt;T&gt;, IBox" and "where T : class". Without a base-list colon, the text after the
	/// first '&lt;...&gt;' becomes the constraints, as in "class Box&lt;T&gt; where T : new()".
	/// </summary>
	public static void SplitBaseList(string declaration, out string declarationWithoutTypeParameters, out string typeParameters, out string baseList, out string constraints)
	{
		declarationWithoutTypeParameters = declaration;
		typeParameters = "";
		baseList = "";
		constraints = "";
		var baseListPosition = FindBaseListColon(declaration);

		if (baseListPosition > -1)
		{
			var whereClausePosition = StringHelper.IndexOfWord(declaration, "where", baseListPosition, true);

			if (whereClausePosition > -1) // generic type parameter(s) where clause
			{
				baseList = declaration.Substring(baseListPosition + 1, whereClausePosition - baseListPosition - 1).Trim();
				constraints = declaration.Substring(whereClausePosition).Trim();
			}
			else
			{
				baseList = declaration.Substring(baseListPosition + 1).Trim();
			}
			// Type parameters are split off only when the character before the colon, as
			// PreviousChar finds it, is '>'.
			if (StringHelper.PreviousChar(declaration, baseListPosition - 1) == '>')
			{
				var lastCloseAngleBracket = declaration.LastIndexOf('>', baseListPosition);
				var lastOpenAngleBracket = BracketHelper.FindOpeningBracket(declaration, lastCloseAngleBracket);

				if (lastOpenAngleBracket > -1)
				{
					typeParameters = declaration.Substring(lastOpenAngleBracket, lastCloseAngleBracket - lastOpenAngleBracket + 1);
					declarationWithoutTypeParameters = declaration.Substring(0, lastOpenAngleBracket).TrimEnd();
				}
			}
			else
			{
				declarationWithoutTypeParameters = declaration.Substring(0, baseListPosition).TrimEnd();
			}
		}
		else
		{
			var templateTypesOpenAngleBracket = declaration.IndexOf('<');

			if (templateTypesOpenAngleBracket > -1)
			{
				var templateTypesCloseAngleBracket = BracketHelper.FindClosingAngleBracket(declaration, templateTypesOpenAngleBracket);

				if (templateTypesCloseAngleBracket > -1)
				{
					typeParameters = declaration.Substring(templateTypesOpenAngleBracket, templateTypesCloseAngleBracket - templateTypesOpenAngleBracket + 1);

					if (templateTypesCloseAngleBracket < declaration.Length - 1)
					{
						declarationWithoutTypeParameters = declaration.Substring(0, templateTypesOpenAngleBracket).TrimEnd();
						constraints = declaration.Substring(templateTypesCloseAngleBracket + 1).Trim();
						return;
					}
					else
					{
						declarationWithoutTypeParameters = declaration.Substring(0, templateTypesOpenAngleBracket);
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns the base list into a base class and interface entries. For a class, the first entry is
	/// the base class unless IsInterface says otherwise, and every other entry becomes an
	/// interface. Example: "class Form1 : Form, IDisposable" gives baseClass "Form" and one
	/// interface. Without a base list, the interface and declaredTypes lists stay null.
	/// </summary>
	public static void AnalyzeBaseTypes(string declaration, TypeOrNamespaceType typeKind, out string baseClass, out List<InterfaceWithType> interfaces, out string baseTypeArguments, out List<string> baseTypeParameterNames, out List<string> declaredTypes)
	{
		baseClass = "";
		interfaces = null;
		baseTypeArguments = "";
		baseTypeParameterNames = null;
		declaredTypes = null;

		SplitBaseList(declaration, out _, out _, out var typeList, out _);

		if (typeList.Length > 0)
		{
			interfaces = new List<InterfaceWithType>();
			declaredTypes = new List<string>();

			var baseTypes = StringHelper.Split(typeList, ',', false);
			var firstEntryChecked = false;

			foreach (var baseType in baseTypes)
			{
				var name = baseType.Trim();

				if ((typeKind == TypeOrNamespaceType.ClassType) && !firstEntryChecked)
				{
					firstEntryChecked = true;

					var typeArgumentList = "";
					var typeNameWithoutArguments = name;

					// Trailing type arguments are split off first so the interface test can use
					// the bare name and its argument count.
					if (StringHelper.EndsWith(typeNameWithoutArguments, '>'))
					{
						var openAngleBracketPosition = BracketHelper.FindOpeningBracket(typeNameWithoutArguments, typeNameWithoutArguments.Length - 1);

						if (openAngleBracketPosition > -1)
						{
							typeArgumentList = typeNameWithoutArguments.Substring(openAngleBracketPosition);
							typeNameWithoutArguments = typeNameWithoutArguments.Substring(0, openAngleBracketPosition);
						}
					}

					var typeArgumentCount = GenericArguments.CountTypeArguments(typeArgumentList);

					if (!IsInterface(typeNameWithoutArguments, typeArgumentCount))
					{
						baseTypeArguments = typeArgumentList;
						var start = name.IndexOf('<');

						if (start > -1)
						{
							// Example: "Base<T, U>" gives baseClass "Base" with parameter names T
							// and U, while baseTypeArguments keeps "<T, U>".
							baseTypeParameterNames = GetTypeParameterList(name);
							baseClass = name.Substring(0, start).TrimEnd();
						}
						else
						{
							baseClass = name;
						}

						continue;
					}
				}

				// Each interface entry holds its name with and without the alias qualifier, a
				// mangled name that includes the argument count, and its argument text.
				ExpressionHelper.SplitTypeArguments(name, out var interfaceName, out var interfaceTypeArguments);

				var interfaceBaseName = ExpressionHelper.RemoveAliasQualifier(interfaceName);
				var mangledName = TypeNameMangler.GetMangledName(interfaceName, GenericArguments.CountTypeArguments(interfaceTypeArguments));

				var interfaceWithType = new InterfaceWithType(interfaceBaseName, interfaceName, mangledName, interfaceTypeArguments);
				interfaces.Add(interfaceWithType);
				declaredTypes.Add(name);
			}
		}
	}

	/// <summary>
	/// Maps C# keyword type names to their .NET type names, e.g. "int" to "Int32". Any other name
	/// only loses its alias qualifier, and C++ "::" becomes "." first.
	/// </summary>
	public static string GetFrameworkTypeName(string typeName)
	{
		if (App.SourceIsCPlusPlus)
		{
			typeName = typeName.Replace("::", ".");
		}

		switch (typeName)
		{
			case "void":
				return "Void";
			case "string":
				return "String";
			case "float":
				return "Single";
			case "bool":
				return "Boolean";
			case "double":
				return "Double";
			case "byte":
				return "Byte";
			case "sbyte":
				return "SByte";
			case "char":
				return "Char";
			case "decimal":
				return "Decimal";
			case "object":
				return "Object";
			case "short":
				return "Int16";
			case "int":
				return "Int32";
			case "long":
				return "Int64";
			case "ushort":
				return "UInt16";
			case "uint":
				return "UInt32";
			case "ulong":
				return "UInt64";
			default:
				return ExpressionHelper.RemoveAliasQualifier(typeName);
		}
	}

	/// <summary>
	/// Builds a lookup key for a type. A class type parameter with no arguments becomes "T" plus
	/// its index plus the suffix, so index 0 with suffix "[]" gives "T0[]". Other types use their
	/// .NET name, add a backtick when they have type arguments, and then the suffix, so "List" with
	/// "&lt;int&gt;" gives "List`".
	/// </summary>
	public static string GetTypeKey(string typeName, string typeArguments, string suffix, bool isTypeParameter, int typeParameterIndex, int methodTypeParameterIndex)
	{
		if (isTypeParameter)
		{
			if (typeParameterIndex > -1 && typeArguments.Length == 0)
			{
				return "T" + typeParameterIndex.ToString() + suffix;
			}
			else if (methodTypeParameterIndex > -1 && typeArguments.Length > 0)
			{
				return typeName + "<T" + typeParameterIndex.ToString() + ">" + suffix;
			}
		}

		var key = GetFrameworkTypeName(typeName);
		if (typeArguments.Length > 0)
		{
			key += "`";
		}

		key += suffix;
		return key;
	}

	/// <summary>
	/// Scans from start for the '"' that ends a string literal, stepping over doubled quotes. In
	/// a"b" starting at 0, the pair is skipped and 4 is returned. It returns -1 when no closing
	/// quote is found.
	/// </summary>
	public static int FindClosingQuote(string text, int start)
	{
		for (var i = start; i < text.Length; i++)
		{
			if (text[i] == '"')
			{
				if (i < text.Length - 1 && text[i + 1] == '"')
				{
					// Escaped quote character, skip over
					i++;
				}
				else
				{
					return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Rewrites the lines of a switch expression in place and reports whether every arm pattern is
	/// simple. Simple means "_", an identifier or dotted name, a string or char literal, or a
	/// number. The list can grow or shrink, merged lines are set to "ignore", and endIndex is the
	/// line where the braces, counted from the first '{', close.
	/// </summary>
	public static bool AnalyzeSwitchExpression(string line, List<string> lines, int startIndex, out int endIndex, out int switchPosition, out string governingExpression)
	{
		endIndex = -1;

		var verified = true;

		switchPosition = StringHelper.LastIndexOfWholeWord(line, CSharpKeywords.Switch);
		governingExpression = ExpressionHelper.GetPrecedingExpression(line, switchPosition, ExpressionOptions.None);

		if (governingExpression.Trim().Length == 0)
		{
			verified = false;
		}
		else
		{
			var saveStatement = "";

			for (var i = startIndex; i < lines.Count; i++)
			{
				var curStatement = lines[i].TrimEnd();

				if (!StringHelper.StartsWithAt(curStatement, 0, CodeComments.LineCommentToken, true, true) && (curStatement.TrimStart().Length != 0))
				{
					CodeComments.SplitTrailingComment(ref curStatement, out var commentStr);

					if (verified)
					{
						if (i == startIndex)
						{
							// Text after '{' on the switch line is moved to a new,
							// further-indented line: "x switch { 1 => a," becomes "x switch {"
							// followed by "1 => a,".
							if (curStatement.TrimStart() != "{")
							{
								var curlyPosition = curStatement.IndexOf('{');

								var curlyRest = curStatement.Substring(curlyPosition + 1).TrimStart();

								curStatement = curStatement.Substring(0, curlyPosition + 1);

								if (commentStr.Length > 0)
								{
									curStatement = curStatement + " " + CodeComments.LineCommentToken + commentStr;
								}

								lines[i] = curStatement;
								lines.Insert(i + 1, StringHelper.GetIndent(curStatement) + Indentation.Unit + curlyRest);
							}

							saveStatement += curStatement;
							continue;
						}

						// join lines continued with the 'or' pattern combinator
						var offset = 1;

						// Patterns split across lines with "or" are merged into this line. The
						// merged lines become "ignore", which AcquireSourceData skips.
						while (StringHelper.EndsWith(curStatement, " or") ||
							(i + offset < lines.Count && StringHelper.StartsWith(lines[i + offset].TrimStart(), "or ")))
						{
							curStatement = curStatement + " " + lines[i + offset].TrimStart();
							lines[i + offset] = "ignore";
							offset++;
						}

						int indexOfArrowOperator;

						// Lines are joined until "=>" appears, either when this line ends with ','
						// or when the next line begins with "=>". Joined lines are removed from
						// the list.
						while ((indexOfArrowOperator = StringHelper.IndexOfCode(curStatement, "=>", 0, true)) == -1)
						{
							var nextIndex = ExpressionHelper.FindNextCodeLine(lines, i + 1, true);

							if (nextIndex <= -1)
							{
								break;
							}

							if (StringHelper.EndsWith(curStatement, ','))
							{
								curStatement = curStatement + " " + lines[nextIndex].Trim();
								lines.RemoveAt(nextIndex);
							}
							else if (StringHelper.StartsWithAt(lines[nextIndex], 0, "=>", true, true))
							{
								curStatement = curStatement + " " + lines[nextIndex].Trim();
								lines.RemoveAt(nextIndex);
							}
							else
							{
								break;
							}
						}

						if (indexOfArrowOperator > -1)
						{
							// A closing '}' on the arm's line is moved to its own line below, so
							// the arm text no longer includes it.
							if (StringHelper.EndsWith(curStatement, "};") || StringHelper.EndsWith(curStatement, '}'))
							{
								var curlyPosition = curStatement.LastIndexOf('}');
								lines.Insert(i + 1, StringHelper.GetIndent(curStatement) + curStatement.Substring(curlyPosition));

								curStatement = curStatement.Substring(0, curlyPosition).TrimEnd();
							}

							// "or" becomes a comma, so "1 or 2 => "low"" checks "1" and "2". A
							// pattern such as "> 5" or "int n" clears verified and ends the check.
							foreach (var pattern in StringHelper.Split(StringHelper.Replace(curStatement.Substring(0, indexOfArrowOperator).Trim(), " or ", ", ", true, true), ',', false))
							{
								var trimmedPattern = pattern.Trim();

								if (StringHelper.EndsWith(trimmedPattern, '_') && trimmedPattern != "_")
								{
									verified = false;
									break;
								}

								if (trimmedPattern != "_" && !IdentifierHelper.IsIdentifier(trimmedPattern) && !IdentifierHelper.IsQualifiedName(trimmedPattern) && !StringHelper.IsStringLiteral(trimmedPattern) && !StringHelper.IsCharLiteral(trimmedPattern) && !StringHelper.IsNumber(trimmedPattern))
								{
									verified = false;
									break;
								}
							}

							var argumentsAfterArrow = curStatement.Substring(indexOfArrowOperator + "=>".Length);

							// An arm whose result is on the next line has that line joined into
							// it.
							if (argumentsAfterArrow.Trim().Length == 0)
							{
								var nextIndex = ExpressionHelper.FindNextCodeLine(lines, i + 1, true);
								curStatement = curStatement + " " + lines[nextIndex].Trim();

								lines.RemoveAt(nextIndex);
								argumentsAfterArrow = curStatement.Substring(indexOfArrowOperator + "=>".Length);
							}

							var commaPosition = -1;

							while ((commaPosition = StringHelper.IndexOfCode(argumentsAfterArrow, ',', commaPosition + 1)) > -1)
							{
								if (commaPosition == argumentsAfterArrow.TrimEnd().Length - 1)
								{
									break;
								}

								// The first top-level comma that is not at the end splits the
								// line: "1 => a, 2 => b" becomes "1 => a," with "2 => b" inserted
								// below.
								if (BracketHelper.GetNestingDepth(argumentsAfterArrow, commaPosition) == 0)
								{
									curStatement = curStatement.Substring(0, indexOfArrowOperator + "=>".Length) + argumentsAfterArrow.Substring(0, commaPosition + 1);
									var remainder = argumentsAfterArrow.Substring(commaPosition + 1).TrimStart();

									lines.Insert(i + 1, StringHelper.GetIndent(curStatement) + remainder);

									break;
								}
							}
						}
					}

					if (commentStr.Length > 0)
					{
						curStatement = curStatement + " " + CodeComments.LineCommentToken + commentStr;
					}

					lines[i] = curStatement;
					saveStatement += curStatement;

					if (BracketHelper.FindClosingBracket(saveStatement, saveStatement.IndexOf('{')) > -1)
					{
						endIndex = i;
						break;
					}
				}
			}
		}

		return verified;
	}

	/// <summary>
	/// Tells whether "await" at the given position begins an awaited expression. It is true for
	/// "await (from ..." or "await (new ...", and when an identifier character follows. In VB, "
	/// As" after the word gives false.
	/// </summary>
	public static bool IsAwaitExpressionStart(string line, int awaitPosition)
	{
		var positionOfContinued = awaitPosition + "await".Length;

		if (positionOfContinued < line.Length)
		{
			var characterFollowing = StringHelper.NextChar(line, positionOfContinued);

			if (characterFollowing == '(')
			{
				var openParenthesisPosition = line.IndexOf('(', positionOfContinued);

				if (openParenthesisPosition + 1 < line.Length)
				{
					if (StringHelper.StartsWithAt(line, openParenthesisPosition + 1, "from ", true, true))
					{
						return true;
					}

					if (App.SourceIsVB)
					{
						if (StringHelper.StartsWithAt(line, openParenthesisPosition + 1, "New ", true, true))
						{
							// constructed object; for example: await (new ChunkList()).loadModel().ConfigureAwait(false);
							return true;
						}
					}
					else
					{
						if (StringHelper.StartsWithAt(line, openParenthesisPosition + 1, "new ", true, true))
						{
							// constructed object; for example: await (new ChunkList()).loadModel().ConfigureAwait(false);
							return true;
						}
					}
				}
			}
			else if (IdentifierHelper.IsIdentifierChar(characterFollowing))
			{
				if (App.SourceIsVB && StringHelper.StartsWithAt(line, positionOfContinued, " As", false, true))
				{
					return false;
				}

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the text from just after start up to the "in" keyword. With start at the '(' of
	/// "foreach (var item in list)", the result is "var item".
	/// </summary>
	public static string GetForeachVariable(string line, int start, out int inKeywordPosition)
	{
		inKeywordPosition = StringHelper.IndexOfWord(line, "in", start, true);

		var j = start + 1;
		return line.Substring(j, inKeywordPosition - j).Trim();
	}

	public static bool IsUnsafe(string line)
	{
		if (StringHelper.IndexOfWord(line, "unsafe", 0, true) > -1)
		{
			Notes.Add(ControlFlags.CSharpUnsafeCode);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only the statement form with a parenthesis counts, such as "using (" or "await using (". A
	/// declaration like "using var x = ..." gives false.
	/// </summary>
	public static bool IsUsingStatement(string line, out bool isAwaitUsing)
	{
		isAwaitUsing = false;
		var source = line.TrimStart();

		if (StringHelper.StartsWith(source, CSharpKeywords.Using + " (") || StringHelper.StartsWith(source, CSharpKeywords.Using + "("))
		{
			return true;
		}

		if (StringHelper.StartsWith(source, "await " + CSharpKeywords.Using + " (") || StringHelper.StartsWith(source, "await " + CSharpKeywords.Using + "("))
		{
			isAwaitUsing = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// The name comes from GetDeclaredName, and the type is the text between "event" and the name.
	/// "public event EventHandler Changed;" gives "Changed" and "EventHandler".
	/// </summary>
	public static void GetEventNameAndType(string declaration, out string eventName, out string eventType)
	{
		eventName = GetDeclaredName(declaration);
		eventType = "";

		if (eventName.Length > 0)
		{
			var eventKeywordPos = StringHelper.IndexOfWord(declaration, "event", 0, true);

			if (eventKeywordPos > -1)
			{
				var index = StringHelper.LastIndexOfWholeWord(declaration, eventName);
				var j = eventKeywordPos + "event".Length;
				eventType = declaration.Substring(j, index - j).Trim();
			}
		}
	}

	/// <summary>
	/// Decides whether a name is an interface, trying sources in a fixed order. A user interface
	/// gives true, and any other known user type gives false. The converter's primary and secondary
	/// interface tables come next, and last a naming rule: 'I', then an upper-case letter, then a
	/// letter that is not upper-case. "IList" passes, while "IPAddress" and "IO" do not.
	/// </summary>
	public static bool IsInterface(string typeName, int typeArgumentCount)
	{
		if (UserSymbolTracker.Instance.IsInterface(typeName, typeArgumentCount))
		{
			return true;
		}

		if (UserSymbolTracker.Instance.IsKnownType(typeName, typeArgumentCount))
		{
			return false;
		}

		if (CSConvert.Converter.IsPrimaryInterface(typeName, typeArgumentCount))
		{
			return true;
		}

		if (CSConvert.Converter.IsSecondaryInterface(typeName, typeArgumentCount))
		{
			return true;
		}

		var commonTypeName = ExpressionHelper.RemoveAliasQualifier(typeName);

		if ((commonTypeName.Length > 2) && StringHelper.StartsWith(commonTypeName, 'I') && char.IsUpper(commonTypeName[1]) && !char.IsUpper(commonTypeName[2]))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Starts after startIndex and counts only lines whose first non-space character is a brace. It
	/// returns the first '}' that drops below the starting level, which closes the block already
	/// open at startIndex. It returns the last line when no such brace is found.
	/// </summary>
	public static int FindBlockEnd(IReadOnlyList<string> lines, int startIndex)
	{
		var braceLevel = 0;

		for (var i = startIndex + 1; i < lines.Count; i++)
		{
			var curStatement = lines[i].TrimStart();

			if (curStatement.Length > 0)
			{
				if (curStatement[0] == '{')
				{
					braceLevel++;
				}
				else if (curStatement[0] == '}')
				{
					braceLevel--;

					if (braceLevel == -1)
					{
						return i;
					}
				}
			}
		}

		return lines.Count - 1; // not found, take last line
	}

	/// <summary>
	/// True only for a plain identifier that UserSymbolTracker knows as a class or an interface.
	/// </summary>
	public static bool IsClassOrInterface(string typeName)
	{
		if (!IdentifierHelper.IsIdentifier(typeName))
		{
			return false;
		}

		ProjectType type;
		return UserSymbolTracker.Instance.IsKnownType(typeName, out type) &&
			(type.Kind == TypeOrNamespaceType.ClassType || type.Kind == TypeOrNamespaceType.InterfaceType);
	}

	public static bool IsDelegateVariable(string name)
	{
		return UserSymbolTracker.Instance.IsDelegateVariable(name);
	}

	/// <summary>
	/// Joins the three parts reported for a known user type, and returns "" for an unknown type.
	/// </summary>
	public static string GetFullTypeName(string typeName)
	{
		if (UserSymbolTracker.Instance.TryGetFullTypeName(typeName, out var name, out var b3, out var b4))
		{
			return (name + b3 + b4);
		}

		return "";
	}

	/// <summary>
	/// For each type parameter, reads the comma-separated list after "where T :" up to the next
	/// "where" or the line end. It leaves out class, struct and new() (and VB New()). "where T :
	/// class, IComparable&lt;T&gt;, new()" adds only "IComparable&lt;T&gt;" under T.
	/// </summary>
	private static void AddTypeConstraints(string declaration, IReadOnlyList<string> typeParameterNames, Dictionary<string, List<string>> constraints)
	{
		foreach (var templateParameter in typeParameterNames)
		{
			var a = StringHelper.IndexOfWord(declaration, "where " + templateParameter, 0, true);

			if (a > -1)
			{
				var pos1 = declaration.IndexOf(':', a);
				if (pos1 > -1)
				{
					string constraintList;
					var pos2 = StringHelper.IndexOfWord(declaration, "where", pos1, true);
					if (pos2 > -1)
					{
						constraintList = declaration.Substring(pos1 + 1, pos2 - pos1 - 1).Trim();
					}
					else
					{
						constraintList = declaration.Substring(pos1 + 1).Trim();
					}

					if (constraintList.Length > 0)
					{
						foreach (var templateConstraint in StringHelper.Split(constraintList, ',', false))
						{
							var item = templateConstraint.Trim();

							if ((item != "class") && (item != "new()") &&
								(!App.SourceIsVB || item != "New()") && (item != "struct"))
							{
								if (!constraints.ContainsKey(templateParameter))
								{
									constraints.Add(templateParameter, new List<string>());
								}

								constraints[templateParameter].Add(item);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// No type parameters gives null for both outputs. Otherwise the constraint map can be empty
	/// when there is no where clause.
	/// </summary>
	public static void GetTypeParameters(string declaration, out List<string> typeParameterNames, out Dictionary<string, List<string>> constraints)
	{
		typeParameterNames = GetTypeParameterList(declaration); // type parameter names
		if (typeParameterNames == null)
		{
			constraints = null;
			return;
		}

		constraints = new Dictionary<string, List<string>>(); // type parameter to constraints mapping

		AddTypeConstraints(declaration, typeParameterNames, constraints);
	}

	/// <summary>
	/// Same as GetTypeParameters, but the names come from the '&lt;...&gt;' directly before the
	/// parameter list, so a generic return type is not taken.
	/// </summary>
	public static void GetMethodTypeParameters(string declaration, out List<string> typeParameterNames, out Dictionary<string, List<string>> constraints)
	{
		typeParameterNames = GetMethodTypeParameterList(declaration); // type parameter names

		if (typeParameterNames == null)
		{
			constraints = null;
		}
		else
		{
			constraints = new Dictionary<string, List<string>>(); // type parameter to constraints mapping
			AddTypeConstraints(declaration, typeParameterNames, constraints);
		}
	}

	/// <summary>
	/// Uses the first '&lt;' in code. A '&lt;' after a ':' belongs to the base list, so "class A :
	/// List&lt;int&gt;" gives null. Variance keywords are removed: "interface IFoo&lt;out T, in
	/// U&gt;" gives T and U.
	/// </summary>
	private static List<string> GetTypeParameterList(string declaration) // type parameter names
	{
		var openAngleBracketPosition = StringHelper.IndexOfCode(declaration, '<', 0);

		if (openAngleBracketPosition == -1)
		{
			return null;
		}
		else
		{
			var sourceColonPos = declaration.IndexOf(':');

			if (sourceColonPos > -1 && (openAngleBracketPosition > sourceColonPos))
			{
				return null;
			}
		}

		var closeAngleBracketPosition = BracketHelper.FindClosingAngleBracket(declaration, openAngleBracketPosition);

		if (closeAngleBracketPosition == -1)
		{
			return null;
		}

		var a = BracketHelper.GetContents(declaration, openAngleBracketPosition, closeAngleBracketPosition);
		var tg = StringHelper.Split(a, ',', false);
		var templateArguments = new List<string>();

		foreach (var element in tg)
		{
			var trimmed = element.Trim();

			if (StringHelper.StartsWith(trimmed, "out "))
			{
				trimmed = trimmed.Substring("out ".Length);
			}
			else if (StringHelper.StartsWith(trimmed, "in "))
			{
				trimmed = trimmed.Substring("in ".Length);
			}

			templateArguments.Add(trimmed);
		}

		return templateArguments;
	}

	private static List<string> GetMethodTypeParameterList(string declaration) // type parameter names
	{
		var openAngleBracketPosition = -1;

		while ((openAngleBracketPosition = StringHelper.IndexOfCode(declaration, '<', openAngleBracketPosition + 1)) > -1)
		{
			if (App.IsCancelled)
			{
				return null;
			}

			var closeAngleBracketPosition = BracketHelper.FindClosingAngleBracket(declaration, openAngleBracketPosition);

			if (closeAngleBracketPosition == -1)
			{
				return null;
			}

			// Only a '<...>' that ends the text or is followed by '(' holds method type
			// parameters. "List<int> Get<T>()" passes over "List<int>" and returns T.
			if (((closeAngleBracketPosition + 1) >= declaration.Length) || (StringHelper.NextChar(declaration, closeAngleBracketPosition + 1) == '('))
			{
				var a = BracketHelper.GetContents(declaration, openAngleBracketPosition, closeAngleBracketPosition);
				var tg = StringHelper.Split(a, ',', false);

				var templateArguments = new List<string>();

				foreach (var element in tg)
				{
					var trimmed = element.Trim();

					if (StringHelper.StartsWith(trimmed, "out "))
					{
						trimmed = trimmed.Substring("out ".Length);
					}
					else if (StringHelper.StartsWith(trimmed, "in "))
					{
						trimmed = trimmed.Substring("in ".Length);
					}

					templateArguments.Add(trimmed);
				}

				return templateArguments;
			}
		}

		return null;
	}
}
