using System;
using System.Collections.Generic;
using System.Text;

internal static class MethodDeclarationConverter {
    public static void ConvertDeclaration(ref string line, List<string> lines, int lineIndex, StringBuilder output, out BlockType blockType, string className, bool hasInlineAccessors, bool isSingleLine, bool isLocalFunction, out string vbReturnType, string returnAttributes, IReadOnlyList<string> implementedInterfaces, string baseTypeName, int baseTypeArity, out bool isConstructor, bool renameParameters, List<string> renamedParameters, out string memberName, out bool isExtensionMethod, bool isDelegate, Dictionary<string, string> typeParameterMap, out string trailingText, out ReturnTypeInfo returnTypeInfo) {
        isConstructor = false;
        memberName = "";
        vbReturnType = "";
        isExtensionMethod = false;
        trailingText = "";
        returnTypeInfo = null;
        if (PropertyDeclarations.RemoveReadOnlyModifier(ref line)) {
            ConversionNotes.Add(NoteKind.NoEquivalentToReadOnlyStructMembers);
        }

        int parameterCount = 0;
        string csReturnType;
        List<string> parameterTypes = null;

        int asyncIndex = StringTools.IndexOfWord(line, "async ", 0, true);
        if (asyncIndex > -1 && line.LastIndexOf('(', asyncIndex) == -1) {
            line = TextExtensions.ReplaceRange(line, asyncIndex, "async ".Length, "Async ");
        }

        int parenIndex = DeclarationParser.FindParameterListStart(line);
        string typeParameters;
        TypeParameters.Extract(ref line, ref parenIndex, typeParameterMap, out typeParameters);

        string interfaceTypeArguments = "";
        int ofIndex = StringTools.IndexOfCode(line, "(Of", 0, true);
        if (ofIndex > -1) {
            if (parenIndex > -1 && ofIndex > parenIndex) {
                ofIndex = -1;
            } else {
                int firstParen = line.IndexOf('(');
                if (firstParen > -1 && firstParen < ofIndex) {
                    ofIndex = -1;
                }
            }
        }

        string returnTypeArguments = "";
        if (ofIndex > -1) {
            int closeIndex = Brackets.FindClosing(line, ofIndex);
            if (StringTools.CharAt(line, closeIndex + 1) == '.') {
                int dotIndex = line.IndexOf('.', closeIndex + 1);
                string identifier = Identifiers.ReadIdentifier(line, dotIndex + 1);
                int afterIdentifier = dotIndex + identifier.Length + 1;
                if (afterIdentifier == line.Length || (StringTools.CharAt(line, afterIdentifier) == '(' && !StringTools.MatchesAt(line, afterIdentifier, "(Of ", true, true) || StringTools.CharAt(line, afterIdentifier) == '[')) {
                    interfaceTypeArguments = line.Substring(ofIndex, 1 + closeIndex - ofIndex);
                    line = line.Substring(0, ofIndex) + line.Substring(closeIndex + 1);
                }
                else {
                    returnTypeArguments = CodeScanner.ReadOperand(line, ofIndex - 1, OperatorSets.UnaryOps);
                    line = line.Remove(ofIndex, returnTypeArguments.Length);
                }
            }
            else {
                if (closeIndex + 1 < line.Length && line[closeIndex + 1] != ' ') {
                    line = line.Insert(closeIndex + 1, " ");
                    if (parenIndex > -1) {
                        parenIndex++;
                    }
                }
                returnTypeArguments = line.Substring(ofIndex, 1 + closeIndex - ofIndex);
                line = line.Substring(0, ofIndex) + line.Substring(closeIndex + 1);

                ofIndex = StringTools.IndexOfCode(line, "(Of", 0, true);
                if (ofIndex > -1) {
                    closeIndex = Brackets.FindClosing(line, ofIndex);
                    if (StringTools.CharAt(line, closeIndex + 1) == '.') {
                        interfaceTypeArguments = line.Substring(ofIndex, 1 + closeIndex - ofIndex);
                        line = line.Substring(0, ofIndex) + line.Substring(closeIndex + 1);
                    }
                }
            }
        }

        if (!isLocalFunction) {
            bool applyDefaultAccess;
            bool isTopLevelDelegate = false;
            if (StringTools.IndexOfWord(line, "Main", 0, true) > -1 && StringTools.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1) {
                applyDefaultAccess = false;
                if (StringTools.MatchesAt(line, 0, "private ", true, true)) {
                    line = StringTools.ReplaceWord(line, "private ", "Public ", false, true);
                }
            }
            else if (isDelegate) {
                applyDefaultAccess = true;
                if (className.Length == 0) {
                    isTopLevelDelegate = true;
                }
            }
            else if (className.Length > 0) {
                int classNameIndex = StringTools.IndexOfCode(line, className, 0, true);
                if (classNameIndex > -1 && classNameIndex < parenIndex) {
                    if (StringTools.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1) {
                        applyDefaultAccess = false;
                    }
                    else {
                        if (StringTools.MatchesAt(line, 0, '~', true)) {
                            line = StringTools.GetIndentation(line) + "Protected Overrides Sub Finalize()";
                            blockType = BlockType.SubBlock;
                            return;
                        }
                        applyDefaultAccess = true;
                    }
                }
                else {
                    applyDefaultAccess = true;
                }
            }
            else {
                applyDefaultAccess = false;
            }

            AccessModifiers.Convert(ref line, isTopLevelDelegate, applyDefaultAccess);
        }

        if (StringTools.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1 && !StringTools.EndsWithAt(line, line.Length - 1, CSharpKeywords.Static, false, true)) {
            line = StringTools.ReplaceWord(line, CSharpKeywords.Static, VbKeywords.Shared, false, true);
        }

        ConvertModifierKeywords(ref line);

        string indentation = StringTools.GetIndentation(line);

        bool isIndexer;
        if (StringTools.IndexOfCode(line, "." + CSharpKeywords.This + "[", 0, true) > -1) {
            isIndexer = true;
            line = StringTools.ReplaceToken(line, "." + CSharpKeywords.This, ".Item", false, true);
            int itemIndex = StringTools.IndexOfCode(line, ".Item", 0, true);
            int bracketIndex = line.IndexOf('[', itemIndex);
            int closeBracket = Brackets.FindClosing(line, bracketIndex);
            if (closeBracket > -1) {
                line = TextExtensions.ReplaceChar(line, closeBracket, ')');
                line = TextExtensions.ReplaceChar(line, bracketIndex, '(');
            }
        }
        else {
            line = StringTools.ReplaceWord(line, VbKeywords.Me + " [", VbKeywords.Me + "[", false, true);
            if (StringTools.IndexOfWord(line, VbKeywords.Me + "[", 0, true) > -1) {
                isIndexer = true;
                int meIndex = StringTools.IndexOfCode(line, VbKeywords.Me + "[", 0, true);
                int bracketIndex = line.IndexOf('[', meIndex);
                int closeBracket = Brackets.FindClosing(line, bracketIndex);
                if (closeBracket > -1) {
                    line = TextExtensions.ReplaceChar(line, closeBracket, ')');
                    line = TextExtensions.ReplaceChar(line, bracketIndex, '(');
                }
            }
            else {
                isIndexer = false;
            }
        }

        bool isOperator = false;
        parenIndex = DeclarationParser.FindParameterListStart(line);
        if (parenIndex > -1) {
            string header = line.Substring(0, parenIndex).Trim();
            memberName = StringTools.GetLastWord(header);
            bool isStrayConstructor = false;
            int wordCount = StringTools.SplitTopLevel(header, ' ', false).Length;
            if (className.Length == 0 && wordCount <= 2) {
                if (wordCount == 2) {
                    int sharedIndex = StringTools.IndexOfWord(line, VbKeywords.Shared, 0, true);
                    if (AccessModifiers.HasModifier(line) || (sharedIndex > -1 && sharedIndex < parenIndex)) {
                        isStrayConstructor = true;
                    }
                }
                else if (wordCount == 1) {
                    isStrayConstructor = true;
                }

                if (isStrayConstructor) {
                    ConversionNotes.Add(NoteKind.ConstructorDeclaredOutsideOfClass);
                }
            }
            
            if (memberName == className | isStrayConstructor && StringTools.IndexOfWord(line, CSharpKeywords.Operator, 0, true) == -1) {
                isConstructor = true;
                string constructorName = VbKeywords.New;
                line = StringTools.ReplaceToken(line, memberName, constructorName, false, true);
                memberName = constructorName;

                parenIndex = StringTools.IndexOfCode(line, '(', 0);
                header = line.Substring(0, parenIndex).Trim();
            }

            string modifiers;
            string prefix = header.Substring(0, header.Length - memberName.Length).Trim();
            if (StringTools.EndsWithAt(prefix, prefix.Length - 1, CSharpKeywords.Operator, false, true)) {
                isOperator = true;
                string compactLine = TextExtensions.RemoveSpaces(line);
                if (compactLine.Contains("operator++")) {
                    ConversionNotes.Add(NoteKind.OverloadingIncrementOperator);
                }
                else if (compactLine.Contains("operator--")) {
                    ConversionNotes.Add(NoteKind.OverloadingDecrementOperator);
                }

                prefix = prefix.Substring(0, prefix.Length - CSharpKeywords.Operator.Length).Trim();
                if (TextExtensions.IndexOfOrdinal(prefix, "implicit") > -1) {
                    prefix = StringTools.ReplaceToken(prefix, "implicit", VbKeywords.Widening, false, true);
                    csReturnType = memberName;
                    memberName = VbKeywords.CType;
                    modifiers = prefix;
                }
                else if (TextExtensions.IndexOfOrdinal(prefix, "explicit") > -1) {
                    prefix = StringTools.ReplaceToken(prefix, "explicit", VbKeywords.Narrowing, false, true);
                    csReturnType = memberName;
                    memberName = VbKeywords.CType;
                    modifiers = prefix;
                }
                else {
                    csReturnType = TypeNames.GetTrailingType(prefix);
                    modifiers = prefix.Substring(0, prefix.Length - csReturnType.Length).Trim();
                }
            }
            else {
                isOperator = false;
                if (isConstructor) {
                    csReturnType = "";
                }
                else {
                    csReturnType = TypeNames.GetTrailingType(prefix);
                }

                modifiers = prefix.Substring(0, prefix.Length - csReturnType.Length).Trim();
            }

            if (!isLocalFunction) {
                if (modifiers.Length == 0) {
                    if (isIndexer) {
                        modifiers = VbKeywords.Public;
                    }
                    else {
                        modifiers = VbKeywords.Private;
                    }
                }
                else if (isIndexer) {
                    modifiers = StringTools.ReplaceWord(modifiers, VbKeywords.Private, VbKeywords.Public, false, true);
                }
            }

            string parameters = "";
            string parameterText = Brackets.GetContents(line, parenIndex);
            if (parameterText.Length > 0) {
                isExtensionMethod = TextExtensions.StartsWithOrdinal(parameterText, VbKeywords.Me + " ");
                if (isExtensionMethod) {
                    parameterText = parameterText.Substring(VbKeywords.Me.Length + 1);
                }

                parameters = ConvertParameters(parameterText, renameParameters, renamedParameters, out parameterTypes, out parameterCount, memberName, !isConstructor && csReturnType != CSharpKeywords.Void, line.Contains("Public ") || line.Contains("Protected "), false, -1, false);

                if (isDelegate && StringTools.IndexOfWord(parameters, "Optional", 0, true) > -1) {
                    ConversionNotes.Add(NoteKind.DelegateOptionalParameter);
                }

                if (SourceTypes.Instance.HasOverloadDifferingOnlyByRef(memberName, parameterCount)) {
                    ConversionNotes.Add(NoteKind.MethodHasOverloadWhichDiffersOnlyInParameterByRef);
                }
            }

            if (isConstructor || csReturnType == CSharpKeywords.Void) {
                blockType = BlockType.SubBlock;
                line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.Sub + " " + memberName + typeParameters + "(" + parameters + ")";
            }
            else {
                string baseType, arraySuffix, vbType;
                if (TextExtensions.EndsWithChar(csReturnType, ']')) {
                    int openBracket = Brackets.FindOpening(csReturnType, csReturnType.Length - 1);
                    arraySuffix = csReturnType.Substring(openBracket);
                    baseType = csReturnType.Substring(0, openBracket).TrimEnd(Array.Empty<char>());
                }
                else {
                    arraySuffix = "";
                    baseType = csReturnType;
                }

                if (TextExtensions.StartsWithChar(baseType, '(')) {
                    string tupleElements;
                    int tupleCount;
                    tupleElements = ConvertParameters(Brackets.GetContents(baseType, 0), false, null, out parameterTypes, out tupleCount, "", false, false, false, -1, true);
                    vbType = "(" + tupleElements + ")" + arraySuffix;
                    vbReturnType = vbType + arraySuffix;
                }
                else {
                    string convertedType = TypeConverter.Convert(baseType);
                    vbType = convertedType + arraySuffix;
                    vbReturnType = convertedType + returnTypeArguments + arraySuffix;

                    returnTypeInfo = new ReturnTypeInfo(convertedType, returnTypeArguments, arraySuffix);
                }

                if (isOperator) {
                    blockType = BlockType.OperatorBlock;
                    if (memberName == "True") {
                        memberName = "IsTrue";
                    }
                    else if (memberName == "False") {
                        memberName = "IsFalse";
                    }

                    if (typeParameters.Length > 0) {
                        ConversionNotes.Add(NoteKind.GenericOperators);
                    }

                    line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.Operator + " " + memberName + "(" + parameters + ") " + VbKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
                }
                else if (isIndexer) {
                    blockType = BlockType.PropertyBlock;

                    if (hasInlineAccessors | isSingleLine | isLocalFunction) {
                        int braceIndex = line.IndexOf('{');
                        string accessorText = line.Substring(braceIndex);
                        line = line.Substring(0, braceIndex).TrimEnd(new char[] { ' ' });
                        bool hasGetter, hasSetter;
                        DeclarationParser.FindInlineAccessors(accessorText, out hasGetter, out hasSetter);
                        if (!hasSetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.ReadOnly;
                        }
                        else if (!hasGetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.WriteOnly;
                        }
                    }
                    else {
                        bool hasGetter, hasSetter;
                        int getterLine, setterLine;
                        DeclarationParser.FindAccessors(lines, lineIndex, out hasGetter, out hasSetter, out getterLine, out setterLine);
                        if (!hasSetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.ReadOnly;
                        }
                        else if (!hasGetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.WriteOnly;
                        }
                    }

                    if (typeParameters.Length > 0) {
                        ConversionNotes.Add(NoteKind.GenericIndexers);
                    }

                    line = indentation + VbKeywords.Default + " " + (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.Property + " Item(" + parameters + ") " + VbKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
                }
                else {
                    blockType = BlockType.FunctionBlock;
                    line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.Function + " " + memberName + typeParameters + "(" + parameters + ") " + VbKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
                }
            }
        }
        else {
            blockType = BlockType.PropertyBlock;
            PropertyDeclarations.PrepareProperty(ref line);
            string accessorText = "";

            if (hasInlineAccessors | isSingleLine | isLocalFunction) {
                int braceIndex = line.IndexOf('{');
                int closeBrace = Brackets.FindClosing(line, braceIndex);
                if (closeBrace > -1) {
                    accessorText = line.Substring(braceIndex, 1 + closeBrace - braceIndex);
                    if (closeBrace < line.Length - 1) {
                        trailingText = line.Substring(closeBrace + 1);
                    }
                    line = line.Substring(0, braceIndex).TrimEnd(new char[] { ' ' });
                }
            }

            memberName = Identifiers.GetLastQualifiedName(line, -1);
            int nameIndex = StringTools.LastIndexOfWord(line, memberName, -1, true);

            string prefix = line.Substring(0, nameIndex).Trim();
            csReturnType = TypeNames.GetTrailingType(prefix);
            string modifiers = prefix.Substring(0, prefix.Length - csReturnType.Length).Trim();
            if (modifiers.Length == 0 && !isLocalFunction) {
                modifiers = VbKeywords.Private;
            }

            string baseType, arraySuffix;
            if (TextExtensions.EndsWithChar(csReturnType, ']')) {
                int openBracket = Brackets.FindOpening(csReturnType, csReturnType.Length - 1);
                arraySuffix = csReturnType.Substring(openBracket);
                baseType = csReturnType.Substring(0, openBracket).TrimEnd(Array.Empty<char>());
            }
            else {
                arraySuffix = "";
                baseType = csReturnType;
            }

            if (trailingText.Length > 0) {
                PropertyDeclarations.ConvertInitializer(ref trailingText, baseType, returnTypeArguments, arraySuffix);
            }

            string convertedType = TypeConverter.Convert(baseType);
            string vbType = convertedType + arraySuffix;
            vbReturnType = convertedType + returnTypeArguments + arraySuffix;

            returnTypeInfo = new ReturnTypeInfo(convertedType, returnTypeArguments, arraySuffix);

            if (hasInlineAccessors | isSingleLine | isLocalFunction) {
                bool hasGetter, hasSetter;
                DeclarationParser.FindInlineAccessors(accessorText, out hasGetter, out hasSetter);
                if (!hasSetter) {
                    modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.ReadOnly;
                }
                else if (!hasGetter) {
                    modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.WriteOnly;
                }
            }
            else {
                bool hasGetter, hasSetter;
                int getterLine, setterLine;

                DeclarationParser.FindAccessors(lines, lineIndex, out hasGetter, out hasSetter, out getterLine, out setterLine);

                if (!hasSetter) {
                    bool accessorAdded = false;
                    if (baseTypeName.Length > 0 && StringTools.IndexOfWord(line, VbKeywords.Overrides, 0, true) > -1 && SourceTypes.Instance.IsInheritedProperty(memberName)) {
                        int insertLine = BlockScanner.FindAccessorInsertLine(lines, lineIndex);
                        if (insertLine > -1) {
                            lines.Insert(insertLine, indentation + Formatting.Indent + "}");
                            lines.Insert(insertLine, indentation + Formatting.Indent + Formatting.Indent + "MyBase." + memberName + " = value;");
                            lines.Insert(insertLine, indentation + Formatting.Indent + "{");
                            lines.Insert(insertLine, indentation + Formatting.Indent + "set");
                            accessorAdded = true;
                        }
                    }

                    if (!accessorAdded) {
                        modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.ReadOnly;
                    }
                }
                else if (!hasGetter) {
                    bool accessorAdded = false;
                    if (baseTypeName.Length > 0 && StringTools.IndexOfWord(line, VbKeywords.Overrides, 0, true) > -1 && SourceTypes.Instance.IsInheritedProperty(memberName)) {
                        int insertLine = BlockScanner.FindAccessorInsertLine(lines, lineIndex);
                        if (insertLine > -1) {
                            lines.Insert(insertLine, indentation + Formatting.Indent + "}");
                            lines.Insert(insertLine, indentation + Formatting.Indent + Formatting.Indent + "Return MyBase." + memberName + ";");
                            lines.Insert(insertLine, indentation + Formatting.Indent + "{");
                            lines.Insert(insertLine, indentation + Formatting.Indent + "get");
                            accessorAdded = true;
                        }
                    }

                    if (!accessorAdded) {
                        modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.WriteOnly;
                    }
                }
            }

            if (typeParameters.Length > 0) {
                ConversionNotes.Add(NoteKind.GenericProperties);
            }

            line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.Property + " " + memberName + "() " + VbKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
        }

        if (returnTypeArguments.Length > 0) {
            bool insertedBeforeEquals = false;

            if (isSingleLine) {
                int equalsIndex = line.IndexOf('=');
                if (equalsIndex > -1) {
                    line = line.Substring(0, equalsIndex).TrimEnd(Array.Empty<char>()) + returnTypeArguments + " " + line.Substring(equalsIndex);
                    insertedBeforeEquals = true;
                }
            }

            if (!insertedBeforeEquals) {
                if (TextExtensions.EndsWithChar(line, ']')) {
                    int openIndex = Brackets.FindOpening(line, line.Length - 1);
                    if (openIndex > -1) {
                        line = line.Insert(openIndex, returnTypeArguments);
                    }
                }
                else {
                    line = line + returnTypeArguments;
                }
            }
        }

        bool isExplicitImplementation;
        string implementedType;
        if (memberName.IndexOf('.') > -1) {
            isExplicitImplementation = true;
            string simpleName = Identifiers.GetLastPart(memberName, -1);
            implementedType = memberName.Substring(0, memberName.Length - 1 - simpleName.Length);
            simpleName = simpleName.TrimStart('@');
            line = StringTools.ReplaceToken(line, memberName, simpleName, false, true);
            memberName = simpleName;
        }
        else {
            isExplicitImplementation = false;
            implementedType = "";
            if (!isConstructor) {
                AddOverloadsModifier(ref line, memberName, baseTypeName, blockType, baseTypeArity);
            }
        }

        if (Options.Current.AddHandlesClauses && SourceTypes.Instance.HasEventHandlers(memberName)) {
            IReadOnlyList<string> handledEvents = SourceTypes.Instance.GetHandledEvents(memberName);
            if (handledEvents.Count > 0) {
                int openBraceLine;
                int nextLine = CodeScanner.FindNextCodeLine(lines, lineIndex + 1, true);
                if (nextLine > -1 && lines[nextLine].Trim() == "{") {
                    openBraceLine = nextLine;
                }
                else {
                    openBraceLine = -1;
                }

                string bodyIndentation = StringTools.GetIndentation(line) + Formatting.Indent;
                HashSet<string> guardedSources = new HashSet<string>();
                string handlesClause = " " + VbKeywords.Handles;
                for (int eventIndex = 0; eventIndex < handledEvents.Count; eventIndex++) {
                    if (eventIndex == 0) {
                        handlesClause = handlesClause + " " + handledEvents[eventIndex];
                    }
                    else {
                        handlesClause = handlesClause + ", " + handledEvents[eventIndex];
                    }

                    if (Options.Current.GuardHandleCreated && openBraceLine > -1) {
                        int lastDot = handledEvents[eventIndex].LastIndexOf('.');
                        if (lastDot > -1) {
                            string eventSource = handledEvents[eventIndex].Substring(0, lastDot);
                            if (!guardedSources.Contains(eventSource) && eventSource != "Me" && eventSource != "MyBase") {
                                bool isForm;
                                if (baseTypeName == "System.Windows.Forms.Form") {
                                    isForm = true;
                                }
                                else if (baseTypeName == "Form" && TypeResolver.IsImported("Form", "System.Windows.Forms.Form")) {
                                    isForm = true;
                                }
                                else {
                                    isForm = false;
                                }

                                bool isControl = false;
                                string sourceType, sourceTypeArguments, sourceArraySuffix;
                                if (isForm && TypeResolver.TryResolveMember(eventSource, out sourceType, out sourceTypeArguments, out sourceArraySuffix, false, false) && TextExtensions.StartsWithOrdinal(sourceType, "System.Windows.Forms") && IsControlType(sourceType, Generics.CountTypeArguments(sourceTypeArguments))) {
                                    isControl = true;
                                }

                                if (isControl) {
                                    lines.Insert(openBraceLine + 1, "");
                                    if (eventSource.IndexOf('.') > -1) {
                                        lines.Insert(openBraceLine + 1, bodyIndentation + "If Not " + eventSource + ".IsHandleCreated Then Return");
                                    }
                                    else {
                                        lines.Insert(openBraceLine + 1, bodyIndentation + "If Not Me." + eventSource + ".IsHandleCreated Then Return");
                                    }
                                    guardedSources.Add(eventSource);
                                }
                            }
                        }
                    }
                }

                line = line + handlesClause;
                SourceTypes.Instance.ClearHandledEvents(memberName);
            }
        }

        if (!isOperator) {
            if (isExplicitImplementation) {
                line = line + " " + VbKeywords.Implements + " " + implementedType + interfaceTypeArguments + "." + memberName;
                if (interfaceTypeArguments.Length > 0) {
                    line = StringTools.ReplaceWord(line, memberName, Identifiers.GetLastPart(implementedType, -1) + "Generic_" + memberName.TrimStart('@'), false, true);
                }
                else {
                    line = StringTools.ReplaceWord(line, memberName, Identifiers.GetLastPart(implementedType, -1) + "_" + memberName.TrimStart('@'), false, true);
                }

                if (isIndexer) {
                    line = StringTools.ReplaceWord(line, VbKeywords.Default + " ", "", false, true);
                }
                else {
                    string interfaceArguments;
                    if (interfaceTypeArguments.Length > 0) {
                        interfaceArguments = Brackets.GetInnerText(interfaceTypeArguments, 0).Substring("Of".Length + 1).Trim();
                    }
                    else {
                        interfaceArguments = "";
                    }

                    string returnSignature;
                    if (csReturnType == CSharpKeywords.Void) {
                        returnSignature = "Void";
                    }
                    else {
                        string typeName, typeArguments, typeArraySuffix;

                        CodeScanner.SplitTypeName(csReturnType, out typeName, out typeArguments, out typeArraySuffix);

                        bool isTypeParameter;
                        int typeParameterIndex, typeParameterOwner;
                        if (Generics.TryGetTypeParameter(ConversionScope.Instance.TypeParameterNames, typeName, typeArguments, out typeParameterIndex, out typeParameterOwner)) {
                            isTypeParameter = true;
                        }
                        else {
                            isTypeParameter = false;
                        }

                        returnSignature = DeclarationParser.BuildTypeSignature(typeName, returnTypeArguments, typeArraySuffix, isTypeParameter, typeParameterIndex, typeParameterOwner);
                    }

                    List<string> defaultValues = null;
                    int interfaceArity = interfaceTypeArguments.Length > 0 ? Generics.CountTypeArguments(interfaceTypeArguments) : 0;

                    bool found;
                    string renamedTypeParameters;
                    if (SourceTypes.Instance.ContainsType(implementedType, interfaceArity)) {
                        found = SourceTypes.Instance.TryFindInterfaceMember(implementedType, interfaceArguments, interfaceArity, memberName, parameterCount, parameterTypes, returnSignature, out _, out _, out _, out _, out defaultValues, out renamedTypeParameters, false);
                    }
                    else if (ReferencedTypes.Instance.ContainsAssemblyType(implementedType, interfaceArity)) {
                        found = ReferencedTypes.Instance.TryFindAssemblyInterfaceMember(implementedType, interfaceArguments, interfaceArity, memberName, parameterCount, parameterTypes, returnSignature, out _, out _, out _, out _, out defaultValues, out renamedTypeParameters, false);
                    }
                    else if (ReferencedTypes.Instance.ContainsFrameworkType(implementedType, interfaceArity)) {
                        found = ReferencedTypes.Instance.TryFindFrameworkInterfaceMember(implementedType, interfaceArguments, interfaceArity, memberName, parameterCount, parameterTypes, returnSignature, out _, out _, out _, out _, out defaultValues, out renamedTypeParameters, false);
                    }
                    else {
                        found = false;
                        renamedTypeParameters = "";
                    }

                    if (found) {
                        ApplyOptionalParameters(ref line, defaultValues, parameterCount);
                        if (typeParameters.Length > 0 && renamedTypeParameters.Length > 0) {
                            line = line.Replace(typeParameters, renamedTypeParameters);
                        }
                    }
                }
            }
            else if (!isConstructor && implementedInterfaces != null) {
                bool hasImplements = false;
                string implementsClause = "";
                HashSet<string> matchedInterfaces = new HashSet<string>();
                foreach (string interfaceName in implementedInterfaces) {
                    if (!matchedInterfaces.Contains(interfaceName)) {
                        string interfaceArguments;
                        string convertedArguments = "";
                        bool isGenericInterface;
                        string interfaceTypeList;
                        string interfaceBaseName = TypeParameters.SplitGenericName(interfaceName, out isGenericInterface, out interfaceTypeList);
                        int interfaceArity;
                        if (isGenericInterface) {
                            interfaceArguments = Brackets.GetInnerText(interfaceTypeList, 0).Substring("Of".Length + 1).Trim();
                            StringTools.SplitTopLevel(interfaceArguments, ',', false);

                            convertedArguments = interfaceTypeList;
                            TypeParameters.ConvertArguments(ref convertedArguments);
                            TypeArguments.Convert(ref convertedArguments);

                            interfaceArity = Generics.CountTypeArguments(interfaceTypeList);
                        }
                        else {
                            interfaceArguments = "";
                            interfaceArity = 0;
                        }

                        string returnSignature;
                        if (csReturnType == CSharpKeywords.Void) {
                            returnSignature = "Void";
                        }
                        else {
                            string typeName, typeArguments, typeArraySuffix;

                            CodeScanner.SplitTypeName(csReturnType, out typeName, out typeArguments, out typeArraySuffix);

                            bool isTypeParameter;
                            int typeParameterIndex, typeParameterOwner;
                            if (Generics.TryGetTypeParameter(ConversionScope.Instance.TypeParameterNames, typeName, typeArguments, out typeParameterIndex, out typeParameterOwner)) {
                                isTypeParameter = true;
                            }
                            else {
                                isTypeParameter = false;
                            }

                            returnSignature = DeclarationParser.BuildTypeSignature(typeName, returnTypeArguments, typeArraySuffix, isTypeParameter, typeParameterIndex, typeParameterOwner);
                        }

                        string foundInterface = "";
                        string lookupName = memberName;

                        if (lookupName == VbKeywords.Me) {
                            lookupName = "get_Item";
                        }

                        bool isGenericMember = false;
                        bool memberHasTypeParameters = false;
                        string memberTypeParameters = "";
                        List<string> defaultValues = null;
                        bool found;
                        if (SourceTypes.Instance.ContainsType(interfaceBaseName, interfaceArity)) {
                            found = SourceTypes.Instance.TryFindInterfaceMember(interfaceBaseName, interfaceArguments, interfaceArity, lookupName, parameterCount, parameterTypes, returnSignature, out isGenericMember, out foundInterface, out memberHasTypeParameters, out memberTypeParameters, out defaultValues, out _, false);
                        }
                        else if (ReferencedTypes.Instance.ContainsAssemblyType(interfaceBaseName, interfaceArity)) {
                            found = ReferencedTypes.Instance.TryFindAssemblyInterfaceMember(interfaceBaseName, interfaceArguments, interfaceArity, lookupName, parameterCount, parameterTypes, returnSignature, out isGenericMember, out foundInterface, out memberHasTypeParameters, out memberTypeParameters, out defaultValues, out _, false);
                        }
                        else if (ReferencedTypes.Instance.ContainsFrameworkType(interfaceBaseName, interfaceArity)) {
                            found = ReferencedTypes.Instance.TryFindFrameworkInterfaceMember(interfaceBaseName, interfaceArguments, interfaceArity, lookupName, parameterCount, parameterTypes, returnSignature, out isGenericMember, out foundInterface, out memberHasTypeParameters, out memberTypeParameters, out defaultValues, out _, false);
                        }
                        else {
                            found = false;
                        }

                        if (found && !matchedInterfaces.Contains(foundInterface)) {
                            matchedInterfaces.Add(foundInterface);

                            string memberTypeArguments;
                            if (isGenericMember) {
                                if (memberHasTypeParameters) {
                                    if (memberTypeParameters.Length > 0) {
                                        TypeArguments.Convert(ref memberTypeParameters);
                                        memberTypeArguments = "(Of " + Generics.FormatArguments(memberTypeParameters) + ")";
                                    }
                                    else {
                                        memberTypeArguments = convertedArguments;
                                    }
                                }
                                else {
                                    memberTypeArguments = "";
                                }
                            }
                            else {
                                memberTypeArguments = convertedArguments;
                            }

                            if (!SourceTypes.Instance.IsImplementedElsewhere(memberName, foundInterface, memberTypeArguments, parameterCount, parameterTypes)) {
                                if (!isIndexer) {
                                    ApplyOptionalParameters(ref line, defaultValues, parameterCount);
                                }

                                CodeScanner.RemoveTypeArguments(foundInterface);

                                string interfaceKey;
                                if (memberTypeArguments.Length > 0) {
                                    if (memberTypeParameters.Length > 0) {
                                        string typeArgumentList = "(Of " + Generics.FormatArguments(memberTypeParameters) + ")";
                                        interfaceKey = CodeScanner.RemoveTypeArguments(foundInterface) + typeArgumentList;
                                        foundInterface += typeArgumentList;
                                    }
                                    else {
                                        interfaceKey = CodeScanner.RemoveTypeArguments(foundInterface) + interfaceTypeList;
                                        foundInterface += interfaceTypeList;
                                    }
                                }
                                else {
                                    interfaceKey = CodeScanner.RemoveTypeArguments(foundInterface);
                                }

                                string implementedMember;
                                if (lookupName == "get_Item") {
                                    implementedMember = "Item";
                                }
                                else {
                                    implementedMember = lookupName;
                                }

                                if (TextExtensions.IndexOfOrdinal(implementsClause, interfaceKey + "." + implementedMember) == -1) {
                                    if (TextExtensions.IndexOfOrdinal(foundInterface, interfaceName) > -1 && TypeResolver.IsImported(interfaceName, foundInterface)) {
                                        foundInterface = interfaceName;
                                    }

                                    if (hasImplements) {
                                        implementsClause = implementsClause + ", " + foundInterface + "." + implementedMember;
                                    }
                                    else {
                                        implementsClause = " " + VbKeywords.Implements + " " + foundInterface + "." + implementedMember;
                                        hasImplements = true;
                                    }
                                }
                            }
                        }
                    }
                }
                if (implementsClause.Length > 0) {
                    if (TextExtensions.IndexOfOrdinal(implementsClause, "System.Collections.Generic.") > -1 && TypeResolver.IsImported("IList", "System.Collections.Generic.IList")) {
                        line = line + implementsClause.Replace("System.Collections.Generic.", "");
                    }
                    else {
                        line = line + implementsClause;
                    }
                }
            }
        }

        if (StringTools.IndexOfWord(line, VbKeywords.Shadows, 0, true) == -1) {
            string shadowName;
            if (memberName == VbKeywords.Me) {
                shadowName = "get_Item";
            }
            else {
                shadowName = memberName;
            }

            MemberNameSet shadowedMembers = SourceTypes.Instance.ShadowedMembers;
            if (shadowedMembers != null && shadowedMembers.Contains(shadowName)) {
                int overloadsIndex = StringTools.IndexOfWord(line, VbKeywords.Overloads, 0, true);
                if (overloadsIndex > -1) {
                    line = TextExtensions.ReplaceRange(line, overloadsIndex, VbKeywords.Overloads.Length, VbKeywords.Shadows);
                }
                else if (blockType == BlockType.SubBlock) {
                    line = StringTools.ReplaceWord(line, VbKeywords.Sub, VbKeywords.Shadows + " " + VbKeywords.Sub, false, true);
                }
                else if (blockType == BlockType.FunctionBlock) {
                    line = StringTools.ReplaceWord(line, VbKeywords.Function, VbKeywords.Shadows + " " + VbKeywords.Function, false, true);
                }
                else if (blockType == BlockType.PropertyBlock) {
                    if (StringTools.IndexOfWord(line, VbKeywords.ReadOnly + " " + VbKeywords.Property, 0, true) > -1) {
                        line = StringTools.ReplaceWord(line, VbKeywords.ReadOnly + " " + VbKeywords.Property, VbKeywords.Shadows + " " + VbKeywords.ReadOnly + " " + VbKeywords.Property, false, true);
                    }
                    else {
                        line = StringTools.ReplaceWord(line, VbKeywords.Property, VbKeywords.Shadows + " " + VbKeywords.Property, false, true);
                    }
                }
            }
        }

        if (blockType == BlockType.PropertyBlock && SourceTypes.Instance.NeedsPropertyRename(memberName, parameterCount)) {
            line = StringTools.ReplaceWord(line, memberName + "(", Options.Current.GetPropertyRename(memberName) + "(", false, true);
        }

        if (blockType == BlockType.PropertyBlock && !isSingleLine || blockType == BlockType.FunctionBlock) {
            if (BlockScanner.ContainsInBlock(lines, "yield ", lineIndex + 1, false, true, out _, "", false)) {
                if (blockType == BlockType.PropertyBlock) {
                    line = StringTools.ReplaceWord(line, VbKeywords.Property, "Iterator " + VbKeywords.Property, false, true);
                    return;
                }
                else if (blockType == BlockType.FunctionBlock) {
                    line = StringTools.ReplaceWord(line, VbKeywords.Function, "Iterator " + VbKeywords.Function, false, true);
                }
            }
        }
    }
    public static string ConvertParameters(string parameterText, bool renameParameters, List<string> renamedParameters, out List<string> parameterTypes, out int parameterCount, string methodName, bool hasReturnValue, bool isVisible, bool isLambda, int lambdaIndex, bool typesOnly) {
        parameterTypes = null;
        bool hasOptional = false;
        string result = "";

        string[] parts = StringTools.SplitTopLevel(parameterText, ',', false);

        parameterCount = parts.Length;

        for (int index = 0; index < parameterCount; index++) {
            parts[index] = parts[index].Trim();

            string name, typeArguments, typeName, arraySuffix, modifiers;
            bool isVoidPointer;
            string defaultValue;
            bool isArglist;
            DeclarationParser.ParseParameter(parts[index], out name, out typeArguments, out typeName, out arraySuffix, out modifiers, out isVoidPointer, out defaultValue, out isArglist, out _);

            if (isVoidPointer) {
                ConversionNotes.Add(NoteKind.NoEquivalentToVoidPointerType);
            }

            if (isArglist) {
                ConversionNotes.Add(NoteKind.NoEquivalentToArglistKeyword);
                return "__arglist";
            }

            if (StringTools.IndexOfWord(modifiers, CSharpKeywords.Out, 0, true) > -1) {
                modifiers = StringTools.ReplaceWord(modifiers, CSharpKeywords.Out, VbKeywords.ByRef, false, true);
                if (isVisible && !StringTools.MatchesAt(modifiers, 0, "[Out", false, true) && StringTools.IndexOfCode(modifiers, ", Out", 0, true) == -1 && !StringTools.MatchesAt(modifiers, 0, "[System.Runtime.InteropServices.Out", false, true) && StringTools.IndexOfCode(modifiers, ", System.Runtime.InteropServices.Out", 0, true) == -1) {
                    string outAttribute = "System.Runtime.InteropServices.Out()";
                    if (TextExtensions.StartsWithChar(modifiers, '[')) {
                        modifiers = modifiers.Insert(1, outAttribute + ", ");
                    }
                    else {
                        modifiers = "[" + outAttribute + "] " + modifiers;
                    }
                }
            }
            else if (StringTools.IndexOfWord(modifiers, CSharpKeywords.Ref, 0, true) > -1) {
                modifiers = StringTools.ReplaceWord(modifiers, CSharpKeywords.Ref, VbKeywords.ByRef, false, true);
            }
            else if (Options.Current.OmitByVal | typesOnly) {
                modifiers = modifiers.Length > 0 ? modifiers + " " : "";
            }
            else {
                modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VbKeywords.ByVal;
            }

            modifiers = StringTools.ReplaceWord(modifiers, "params", VbKeywords.ParamArray, false, true);

            string attributes;
            if (TextExtensions.StartsWithChar(modifiers, '[')) {
                AttributeParser.Extract(ref modifiers, out attributes, out _, out _, out _);

                if (TextExtensions.IndexOfOrdinal(attributes, "Optional") > -1) {
                    attributes = attributes.TrimStart('<').TrimEnd('>');
                    string[] attributeList = StringTools.SplitTopLevel(attributes, ',', false);
                    for (int attributeIndex = 0; attributeIndex < attributeList.Length; attributeIndex++) {
                        if (attributeList[attributeIndex].Trim() == "Optional") {
                            attributeList[attributeIndex] = "System.Runtime.InteropServices.Optional";
                        }
                        else if (attributeList[attributeIndex].Trim() == "Optional()") {
                            attributeList[attributeIndex] = "System.Runtime.InteropServices.Optional()";
                        }

                        if (attributeIndex == 0) {
                            attributes = attributeList[attributeIndex].Trim();
                        }
                        else {
                            attributes = attributes + ", " + attributeList[attributeIndex].Trim();
                        }
                    }

                    attributes = "<" + attributes + ">";
                }
            }
            else {
                attributes = "";
            }

            bool isTypeParameter;
            int typeParameterIndex, typeParameterOwner;
            if (Generics.TryGetTypeParameter(ConversionScope.Instance.TypeParameterNames, typeName, typeArguments, out typeParameterIndex, out typeParameterOwner)) {
                isTypeParameter = true;
            }
            else {
                isTypeParameter = false;
            }

            if (parameterTypes == null) {
                parameterTypes = new List<string>();
            }

            parameterTypes.Add(DeclarationParser.BuildTypeSignature(typeName, typeArguments, arraySuffix, isTypeParameter, typeParameterIndex, typeParameterOwner));

            string vbType = TypeConverter.Convert(typeName);
            string parameter;
            if (typesOnly && name.Length == 0) {
                parameter = vbType + typeArguments + arraySuffix;
            }
            else if (Options.Current.ArraySuffixAfterType) {
                parameter = (modifiers.Length > 0 ? modifiers + " " : "") + name + " " + VbKeywords.As + " " + vbType + typeArguments + arraySuffix;
            }
            else {
                parameter = (modifiers.Length > 0 ? modifiers + " " : "") + name + arraySuffix + " " + VbKeywords.As + " " + vbType + typeArguments;
            }

            if (defaultValue.Length > 0) {
                DefaultValueConverter converter = new DefaultValueConverter(vbType, typeArguments, arraySuffix);
                converter.Convert(ref defaultValue);
                parameter = "Optional " + parameter + " = " + defaultValue;
                hasOptional = true;
            }

            if (attributes.Length > 0) {
                parameter = attributes + " " + parameter;
            }

            if (renameParameters && name.Length > 0) {
                ParameterRename rename = SourceTypes.Instance.FindParameterRename(name, true, vbType, isLambda ? lambdaIndex : 0, false, typeArguments, arraySuffix, true, methodName, hasReturnValue, false);
                if (rename != null && rename.NewName.Length > 0) {
                    parameter = StringTools.ReplaceWord(parameter, name, rename.NewName, false, true);
                    if (renamedParameters != null) {
                        renamedParameters.Add(name);
                    }
                }
            }

            if (index == 0) {
                result = parameter;
            }
            else {
                result = result + ", " + parameter;
            }
        }
        if (isLambda & hasOptional) {
            ConversionNotes.Add(NoteKind.LambdaDefaultParameterValue);
        }
        return result;
    }
    private static void AddOverloadsModifier(ref string line, string memberName, string baseTypeName, BlockType blockType, int baseTypeArity) {
        if (StringTools.IndexOfWord(line, VbKeywords.Shadows, 0, true) > -1) {
            return;
        }

        if (StringTools.IndexOfWord(line, VbKeywords.Overrides, 0, true) > -1) {
            return;
        }

        bool needsOverloads = false;
        if (MethodNames.IsOverloadedFrameworkName(memberName) || ConversionSettings.CheckBaseOverloads && baseTypeName.Length > 0) {
            foreach (SourceMember member in SourceTypes.Instance.GetMembers(memberName)) {
                if (member.IsOverride) {
                    needsOverloads = true;
                    break;
                }
            }
        }

        if (!needsOverloads && baseTypeName.Length > 0) {
            if (StringTools.IndexOfWord(line, VbKeywords.Shared, 0, true) > -1 && SourceTypes.Instance.BaseHasSharedMember(baseTypeName, memberName)) {
                needsOverloads = true;
            }
            else {
                if (SourceTypes.Instance.BaseHasMember(baseTypeName, memberName, out _) || ReferencedTypes.Instance.BaseHasMember(baseTypeName, memberName, baseTypeArity))
                {
                    needsOverloads = true;
                }
            }
        }

        if (needsOverloads) {
            if (StringTools.IndexOfWord(line, VbKeywords.Overridable, 0, true) > -1) {
                line = StringTools.ReplaceWord(line, VbKeywords.Overridable + " ", VbKeywords.Overridable + " " + VbKeywords.Overloads + " ", false, true);
                return;
            }

            if (StringTools.IndexOfWord(line, VbKeywords.MustOverride, 0, true) > -1) {
                line = StringTools.ReplaceWord(line, VbKeywords.MustOverride + " ", VbKeywords.MustOverride + " " + VbKeywords.Overloads + " ", false, true);
                return;
            }

            if (StringTools.IndexOfWord(line, VbKeywords.Shared, 0, true) > -1) {
                line = StringTools.ReplaceWord(line, VbKeywords.Shared + " ", VbKeywords.Overloads + " " + VbKeywords.Shared + " ", false, true);
                return;
            }

            if (StringTools.IndexOfWord(line, "Async", 0, true) > -1) {
                line = StringTools.ReplaceWord(line, "Async ", VbKeywords.Overloads + " Async ", false, true);
                return;
            }

            string blockKeyword;
            switch (blockType) {
                case BlockType.SubBlock: {
                    blockKeyword = VbKeywords.Sub;
                    break;
                }

                case BlockType.FunctionBlock: {
                    blockKeyword = VbKeywords.Function;
                    break;
                }

                case BlockType.PropertyBlock: {
                    blockKeyword = VbKeywords.Property;
                    break;
                }

                default: {
                    return;
                }
            }

            line = StringTools.ReplaceWord(line, blockKeyword + " ", VbKeywords.Overloads + " " + blockKeyword + " ", false, true);
        }
    }
    public static bool FindNewModifier(string line, out int position) {
        int newIndex = StringTools.IndexOfWord(line, VbKeywords.New, 0, true);
        if (newIndex > -1) {
            int equalsIndex = line.IndexOf('=');
            if (equalsIndex == -1 || newIndex < equalsIndex) {
                if (!StringTools.EndsWithAt(line, line.Length - 1, VbKeywords.New, false, true)) {
                    char next = StringTools.CharAt(line, newIndex + VbKeywords.New.Length);
                    if (next != '(' && next != '=') {
                        position = newIndex;
                        return true;
                    }
                }
            }
        }

        position = -1;
        return false;
    }
    private static void ConvertModifierKeywords(ref string line) {
        if (FindNewModifier(line, out int newIndex)) {
            line = TextExtensions.ReplaceRange(line, newIndex, VbKeywords.New.Length, VbKeywords.Shadows);
        }

        line = StringTools.ReplaceWord(line, CSharpKeywords.Virtual, VbKeywords.Overridable, false, true);
        line = StringTools.ReplaceWord(line, CSharpKeywords.Abstract, VbKeywords.MustOverride, false, true);
        line = StringTools.ReplaceWord(line, CSharpKeywords.Override, VbKeywords.Overrides, false, true);

        line = StringTools.ReplaceWord(line, CSharpKeywords.Sealed, VbKeywords.NotOverridable, false, true);
        if (StringTools.IndexOfWord(line, VbKeywords.Overrides, 0, true) > -1) {
            line = StringTools.ReplaceToken(line, VbKeywords.Overrides + " " + VbKeywords.Public, VbKeywords.Public + " " + VbKeywords.Overrides, false, true);
            line = StringTools.ReplaceToken(line, VbKeywords.Overrides + " " + VbKeywords.Private, VbKeywords.Private + " " + VbKeywords.Overrides, false, true);
            line = StringTools.ReplaceToken(line, VbKeywords.Overrides + " " + VbKeywords.Friend, VbKeywords.Friend + " " + VbKeywords.Overrides, false, true);
        }
    }
    private static void ApplyOptionalParameters(ref string line, List<string> defaultValues, int parameterCount) {
        if (defaultValues != null && defaultValues.Count == parameterCount) {
            int openIndex = DeclarationParser.FindParameterListStart(line);
            if (openIndex > -1) {
                int closeIndex = Brackets.FindClosing(line, openIndex);
                if (closeIndex > -1) {
                    string parameterText = Brackets.GetContents(line, openIndex, closeIndex);
                    if (parameterText.Length > 0) {
                        string[] parameters = StringTools.SplitTopLevel(parameterText, ',', false);
                        if (parameters.Length == defaultValues.Count) {
                            bool changed = false;
                            string result = "";
                            for (int index = 0; index < defaultValues.Count; index++) {
                                if (index > 0) {
                                    result += ", ";
                                }

                                string parameter = parameters[index].Trim();
                                bool parameterChanged = false;
                                if (defaultValues[index].Length == 0) {
                                    if (TextExtensions.StartsWithOrdinal(parameter, "Optional ")) {
                                        int equalsIndex = parameter.IndexOf('=');
                                        if (equalsIndex > -1) {
                                            parameterChanged = true;
                                            parameter = parameter.Substring(0, equalsIndex).TrimEnd(Array.Empty<char>());
                                            parameter = parameter.Substring("Optional ".Length);
                                        }
                                    }
                                }
                                else if (!TextExtensions.StartsWithOrdinal(parameter, "Optional ")) {
                                    parameterChanged = true;
                                    parameter = "Optional " + parameter + " = " + defaultValues[index];
                                }

                                result += parameter;

                                if (parameterChanged) {
                                    changed = true;
                                }
                            }
                            if (changed) {
                                line = TextExtensions.ReplaceRange(line, openIndex + 1, closeIndex - openIndex - 1, result);
                            }
                        }
                    }
                }
            }
        }
    }
    private static bool IsControlType(string typeName, int arity) {
        if (typeName == "System.Object") {
            return false;
        }
        TypeEntry type = ReferencedTypes.Instance.FindType(typeName, arity);
        if (type != null) {
            if (App.IsStopping) {
                return false;
            }
            if (type.FullName == "System.Windows.Forms.Control") {
                return true;
            }
            return IsControlType(type.BaseType.FullName, type.BaseType.Arity);
        }
        return false;
    }
}
