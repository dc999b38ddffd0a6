/*
 * Turns one C# member declaration line into a Visual Basic declaration header, rewriting `line` in
 * place and reporting through `blockType` whether a Sub, Function, Operator or Property block
 * opens. The work runs in a fixed order: it converts modifiers, separates generic arguments,
 * classifies the member, builds the parameter list with ConvertParameters, and then appends
 * Overloads, Handles, Implements, Shadows and Iterator as needed. The shared `lines` list can gain
 * lines after the declaration: a MyBase.New or Me.New call, synthesized forwarding accessors, or
 * IsHandleCreated guards. Notes, UserSymbolTracker.Instance, TypeScope and Options are shared
 * state that the code both reads and updates. IsControlType walks framework base classes, and
 * ApplyOptionalParameters copies default values found on interface members.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class MethodDeclarationConverter {
    /// <summary>
    /// Mutates `line` into the VB header and may insert lines into `lines` after `lineIndex`.
    /// `typeParameterMap` goes to TypeParameters.Extract, and `renamedParameters` collects the
    /// original names of parameters that the tracker renamed. `trailingText` returns anything after
    /// a property's inline accessor block, converted as a value.
    /// </summary>
    public static void ConvertDeclaration(ref string line, List<string> lines, int lineIndex, StringBuilder output, out BlockType blockType, string className, bool hasInlineAccessors, bool isSingleLine, bool isLocalFunction, out string vbReturnType, string returnAttributes, IReadOnlyList<string> implementedInterfaces, string baseTypeName, int baseTypeArity, out bool isConstructor, bool renameParameters, List<string> renamedParameters, out string memberName, out bool isExtensionMethod, bool isDelegate, Dictionary<string, string> typeParameterMap, out string trailingText, out ReturnTypeInfo returnTypeInfo) {
        // Defaults are set first because the finalizer path returns early. That path assigns
        // `blockType` itself before returning.
        isConstructor = false;
        memberName = "";
        vbReturnType = "";
        isExtensionMethod = false;
        trailingText = "";
        returnTypeInfo = null;
        // A readonly modifier on a struct member is dropped from the line and only a note is
        // recorded.
        if (PropertyDeclarations.RemoveReadOnlyModifier(ref line)) {
            Notes.Add(ControlFlags.NoEquivalentToReadOnlyStructMembers);
        }

        int parameterCount = 0;
        string csReturnType;
        List<string> parameterTypes = null;

        // The async keyword is replaced only when no '(' appears before it, so an `async` inside
        // the parameter list stays untouched. For example, "public async Task Run()" becomes
        // "public Async Task Run()".
        int asyncIndex = StringHelper.IndexOfWord(line, "async ", 0, true);
        if (asyncIndex > -1 && line.LastIndexOf('(', asyncIndex) == -1) {
            line = StringHelper.ReplaceRange(line, asyncIndex, "async ".Length, "Async ");
        }

        // `parenIndex` marks the start of the parameter list. Extract takes it by ref so it keeps
        // pointing there after the method's own type parameters are cut out into `typeParameters`.
        int parenIndex = DeclarationAnalyzer.FindParameterListStart(line);
        string typeParameters;
        TypeParameters.Extract(ref line, ref parenIndex, typeParameterMap, out typeParameters);

        string interfaceTypeArguments = "";
        // Any "(Of" still in the header belongs to the return type or to an interface qualifier.
        // One found after the parameter list start, or after an earlier '(', belongs to the
        // parameters and is ignored.
        int ofIndex = StringHelper.IndexOfCode(line, "(Of", 0, true);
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
            int closeIndex = BracketHelper.FindClosingBracket(line, ofIndex);
            // When a '.' follows the closing parenthesis, the generic arguments sit on a qualified
            // name. If the identifier after the dot ends the line or is followed by '[' or a
            // non-generic '(', that identifier is the member. The arguments then belong to an
            // explicit interface, as in "IComparer(Of T).Compare(", where "(Of T)" goes to
            // interfaceTypeArguments.
            if (StringHelper.NextChar(line, closeIndex + 1) == '.') {
                int dotIndex = line.IndexOf('.', closeIndex + 1);
                string identifier = IdentifierHelper.GetIdentifierAt(line, dotIndex + 1);
                int afterIdentifier = dotIndex + identifier.Length + 1;
                if (afterIdentifier == line.Length || (StringHelper.NextChar(line, afterIdentifier) == '(' && !StringHelper.StartsWithAt(line, afterIdentifier, "(Of ", true, true) || StringHelper.NextChar(line, afterIdentifier) == '[')) {
                    interfaceTypeArguments = line.Substring(ofIndex, 1 + closeIndex - ofIndex);
                    line = line.Substring(0, ofIndex) + line.Substring(closeIndex + 1);
                }
                else {
                    // Otherwise the dotted name is part of the return type. The expression found
                    // from just before "(Of" is stored as return type arguments, and that many
                    // characters are cut from the line.
                    returnTypeArguments = ExpressionHelper.GetFollowingExpression(line, ofIndex - 1, ExpressionOptions.UnaryOps);
                    line = line.Remove(ofIndex, returnTypeArguments.Length);
                }
            }
            else {
                // Here the arguments belong to the return type. A space is inserted when ')'
                // touches the next token, so the removal does not fuse the type with the following
                // word, and `parenIndex` moves right by one to match.
                if (closeIndex + 1 < line.Length && line[closeIndex + 1] != ' ') {
                    line = line.Insert(closeIndex + 1, " ");
                    if (parenIndex > -1) {
                        parenIndex++;
                    }
                }
                // The arguments are kept aside so the plain type name can be converted alone. They
                // are reattached to the header later and included in vbReturnType.
                returnTypeArguments = line.Substring(ofIndex, 1 + closeIndex - ofIndex);
                line = line.Substring(0, ofIndex) + line.Substring(closeIndex + 1);

                // A second "(Of" can remain on an explicit interface qualifier. For example,
                // "List(Of T) IFoo(Of T).Bar(" first loses List's arguments, and IFoo's arguments
                // are then taken here.
                ofIndex = StringHelper.IndexOfCode(line, "(Of", 0, true);
                if (ofIndex > -1) {
                    closeIndex = BracketHelper.FindClosingBracket(line, ofIndex);
                    if (StringHelper.NextChar(line, closeIndex + 1) == '.') {
                        interfaceTypeArguments = line.Substring(ofIndex, 1 + closeIndex - ofIndex);
                        line = line.Substring(0, ofIndex) + line.Substring(closeIndex + 1);
                    }
                }
            }
        }

        // Local functions get no visibility handling at all.
        if (!isLocalFunction) {
            bool applyDefaultAccess;
            bool isTopLevelDelegate = false;
            // A static member whose header contains the word Main gets no default access, and a
            // leading "private " is made Public.
            if (StringHelper.IndexOfWord(line, "Main", 0, true) > -1 && StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1) {
                applyDefaultAccess = false;
                if (StringHelper.StartsWithAt(line, 0, "private ", true, true)) {
                    line = StringHelper.ReplaceWord(line, "private ", "Public ", false, true);
                }
            }
            else if (isDelegate) {
                // Delegates get default access. One with no enclosing class name is flagged as top
                // level for UpdateVisibilityKeyword.
                applyDefaultAccess = true;
                if (className.Length == 0) {
                    isTopLevelDelegate = true;
                }
            }
            else if (className.Length > 0) {
                // When the class name appears before the parameter list, the member is a
                // constructor, or a finalizer if the line starts with '~'. Static ones get no
                // default access added.
                int classNameIndex = StringHelper.IndexOfCode(line, className, 0, true);
                if (classNameIndex > -1 && classNameIndex < parenIndex) {
                    if (StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1) {
                        applyDefaultAccess = false;
                    }
                    else {
                        if (StringHelper.StartsWithAt(line, 0, '~', true)) {
                            // The whole finalizer line is replaced and the method returns at once.
                            // Parameters, Handles and Implements are never processed for it.
                            line = StringHelper.GetIndent(line) + "Protected Overrides Sub Finalize()";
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
                // Members outside any class that are not delegates get no default access.
                applyDefaultAccess = false;
            }

            VisibilityKeywords.UpdateVisibilityKeyword(ref line, isTopLevelDelegate, applyDefaultAccess);
        }

        // static becomes Shared only when it is not the final word of the line.
        if (StringHelper.IndexOfWord(line, CSharpKeywords.Static, 0, true) > -1 && !StringHelper.EndsWithAt(line, line.Length - 1, CSharpKeywords.Static, false, true)) {
            line = StringHelper.ReplaceWord(line, CSharpKeywords.Static, VBKeywords.Shared, false, true);
        }

        // Modifiers must be VB words before the header is split into modifiers, return type and
        // name. AddOverloadsModifier and the Shadows step later look for Overrides, Overridable,
        // MustOverride and Shadows.
        ConvertModifierKeywords(ref line);

        // Every rebuilt header below starts with this indentation.
        string indentation = StringHelper.GetIndent(line);

        bool isIndexer;
        // For an explicit interface indexer, "IList.this[int i]" becomes "IList.Item(int i)".
        // Swapping the brackets for parentheses lets FindParameterListStart treat the index list
        // as a parameter list.
        if (StringHelper.IndexOfCode(line, "." + CSharpKeywords.This + "[", 0, true) > -1) {
            isIndexer = true;
            line = StringHelper.Replace(line, "." + CSharpKeywords.This, ".Item", false, true);
            int itemIndex = StringHelper.IndexOfCode(line, ".Item", 0, true);
            int bracketIndex = line.IndexOf('[', itemIndex);
            int closeBracket = BracketHelper.FindClosingBracket(line, bracketIndex);
            if (closeBracket > -1) {
                line = StringHelper.ReplaceCharAt(line, closeBracket, ')');
                line = StringHelper.ReplaceCharAt(line, bracketIndex, '(');
            }
        }
        else {
            // An ordinary indexer already reads "Me [" or "Me[". The space is removed, the
            // brackets become parentheses, and the member name comes out as Me, which later
            // lookups translate to get_Item.
            line = StringHelper.ReplaceWord(line, VBKeywords.Me + " [", VBKeywords.Me + "[", false, true);
            if (StringHelper.IndexOfWord(line, VBKeywords.Me + "[", 0, true) > -1) {
                isIndexer = true;
                int meIndex = StringHelper.IndexOfCode(line, VBKeywords.Me + "[", 0, true);
                int bracketIndex = line.IndexOf('[', meIndex);
                int closeBracket = BracketHelper.FindClosingBracket(line, bracketIndex);
                if (closeBracket > -1) {
                    line = StringHelper.ReplaceCharAt(line, closeBracket, ')');
                    line = StringHelper.ReplaceCharAt(line, bracketIndex, '(');
                }
            }
            else {
                isIndexer = false;
            }
        }

        bool isOperator = false;
        // The position is recomputed because the rewrites above changed the line's length. A
        // result of -1 means there is no parameter list, and the member is handled as a property
        // in the else branch.
        parenIndex = DeclarationAnalyzer.FindParameterListStart(line);
        if (parenIndex > -1) {
            // The header is the text before '(' and the member name is its last word. For example,
            // "Public Shared int Parse" yields Parse.
            string header = line.Substring(0, parenIndex).Trim();
            memberName = StringHelper.GetLastWord(header);
            bool isStrayConstructor = false;
            // Outside any class, a header of one word ("Foo(") or two words led by a visibility
            // keyword or Shared ("Public Foo(") has no return type. It is therefore taken as a
            // constructor, and a note is recorded.
            int wordCount = StringHelper.Split(header, ' ', false).Length;
            if (className.Length == 0 && wordCount <= 2) {
                if (wordCount == 2) {
                    int sharedIndex = StringHelper.IndexOfWord(line, VBKeywords.Shared, 0, true);
                    if (VisibilityKeywords.StartsWithVisibilityKeyword(line) || (sharedIndex > -1 && sharedIndex < parenIndex)) {
                        isStrayConstructor = true;
                    }
                }
                else if (wordCount == 1) {
                    isStrayConstructor = true;
                }

                if (isStrayConstructor) {
                    Notes.Add(ControlFlags.ConstructorDeclaredOutsideOfClass);
                }
            }
            
            // Constructors are renamed New. The header is then rebuilt from the new '(' position
            // because the line length changed.
            if (memberName == className | isStrayConstructor && StringHelper.IndexOfWord(line, CSharpKeywords.Operator, 0, true) == -1) {
                isConstructor = true;
                string constructorName = VBKeywords.New;
                line = StringHelper.Replace(line, memberName, constructorName, false, true);
                memberName = constructorName;

                parenIndex = StringHelper.IndexOfCode(line, '(', 0);
                header = line.Substring(0, parenIndex).Trim();
            }

            string modifiers;
            // The prefix is the header without the member name, holding the modifiers and the
            // return type. For example, "Public Shared int Parse" gives "Public Shared int".
            string prefix = header.Substring(0, header.Length - memberName.Length).Trim();
            // A prefix ending in operator marks an operator. For "Public Shared Money operator +",
            // the name is "+", the return type is Money and the modifiers are "Public Shared".
            if (StringHelper.EndsWithAt(prefix, prefix.Length - 1, CSharpKeywords.Operator, false, true)) {
                isOperator = true;
                string compactLine = StringHelper.RemoveWhitespace(line);
                // Whitespace is removed so that "operator ++" is detected too.
                if (compactLine.Contains("operator++")) {
                    Notes.Add(ControlFlags.OverloadingIncrementOperator);
                }
                else if (compactLine.Contains("operator--")) {
                    Notes.Add(ControlFlags.OverloadingDecrementOperator);
                }

                prefix = prefix.Substring(0, prefix.Length - CSharpKeywords.Operator.Length).Trim();
                // In a conversion operator the word after operator is the target type. That type
                // becomes the return type, the name becomes CType, and implicit or explicit
                // becomes Widening or Narrowing among the modifiers.
                if (StringHelper.IndexOf(prefix, "implicit") > -1) {
                    prefix = StringHelper.Replace(prefix, "implicit", VBKeywords.Widening, false, true);
                    csReturnType = memberName;
                    memberName = VBKeywords.CType;
                    modifiers = prefix;
                }
                else if (StringHelper.IndexOf(prefix, "explicit") > -1) {
                    prefix = StringHelper.Replace(prefix, "explicit", VBKeywords.Narrowing, false, true);
                    csReturnType = memberName;
                    memberName = VBKeywords.CType;
                    modifiers = prefix;
                }
                else {
                    csReturnType = TypeNames.GetTrailingType(prefix);
                    modifiers = prefix.Substring(0, prefix.Length - csReturnType.Length).Trim();
                }
            }
            else {
                isOperator = false;
                // Constructors have no return type, so the whole prefix counts as modifiers.
                if (isConstructor) {
                    csReturnType = "";
                }
                else {
                    csReturnType = TypeNames.GetTrailingType(prefix);
                }

                modifiers = prefix.Substring(0, prefix.Length - csReturnType.Length).Trim();
            }

            if (!isLocalFunction) {
                // An empty modifier list defaults to Public for indexers and Private otherwise. An
                // explicit Private on an indexer is raised to Public.
                if (modifiers.Length == 0) {
                    if (isIndexer) {
                        modifiers = VBKeywords.Public;
                    }
                    else {
                        modifiers = VBKeywords.Private;
                    }
                }
                else if (isIndexer) {
                    modifiers = StringHelper.ReplaceWord(modifiers, VBKeywords.Private, VBKeywords.Public, false, true);
                }
            }

            string parameters = "";
            string parameterText = BracketHelper.GetContents(line, parenIndex);
            if (parameterText.Length > 0) {
                // The extension `this` modifier has already become Me. A leading "Me " marks an
                // extension method and is stripped before the parameters are converted.
                isExtensionMethod = StringHelper.StartsWith(parameterText, VBKeywords.Me + " ");
                if (isExtensionMethod) {
                    parameterText = parameterText.Substring(VBKeywords.Me.Length + 1);
                }

                // The return-value flag excludes constructors and void methods. The visibility
                // test on Public or Protected decides whether ConvertParameters adds an Out
                // attribute to out parameters.
                parameters = ConvertParameters(parameterText, renameParameters, renamedParameters, out parameterTypes, out parameterCount, memberName, !isConstructor && csReturnType != CSharpKeywords.Void, line.Contains("Public ") || line.Contains("Protected "), false, -1, false);

                if (isDelegate && StringHelper.IndexOfWord(parameters, "Optional", 0, true) > -1) {
                    Notes.Add(ControlFlags.DelegateOptionalParameter);
                }

                // A note is recorded when the tracker reports overloads with this name and
                // parameter count that differ only by ref.
                if (UserSymbolTracker.Instance.HasOverloadsDifferingOnlyByRef(memberName, parameterCount)) {
                    Notes.Add(ControlFlags.MethodHasOverloadWhichDiffersOnlyInParameterByRef);
                }
            }

            if (isConstructor) {
                // a constructor initializer, ": base(...)" or ": this(...)", becomes the first statement of the body
                string initializer = line.Substring(BracketHelper.FindClosingBracket(line, parenIndex) + 1).Trim();
                // The initializer moves only when the next code line is a lone "{". The call is
                // inserted right after that brace, one indentation unit deeper. For example, ":
                // base(a, b)" becomes "MyBase.New(a, b);", while any target other than base gives
                // Me.New.
                int braceLine = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);
                if (StringHelper.StartsWith(initializer, ':') && braceLine > -1 && lines[braceLine].Trim() == "{") {
                    initializer = initializer.Substring(1).Trim();
                    string target = IdentifierHelper.GetWordAfter(initializer, 0);
                    string call = target == CSharpKeywords.Base ? VBKeywords.MyBase : VBKeywords.Me;
                    lines.Insert(braceLine + 1, indentation + Indentation.Unit + call + ".New" + initializer.Substring(target.Length).Trim() + ";");
                }
            }

            // Constructors and void methods become Subs, with the method's type parameters written
            // after the name.
            if (isConstructor || csReturnType == CSharpKeywords.Void) {
                blockType = BlockType.SubBlock;
                line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.Sub + " " + memberName + typeParameters + "(" + parameters + ")";
            }
            else {
                string baseType, arraySuffix, vbType;
                // A trailing bracket group is split off the return type. For example, "int[]"
                // gives base type "int" and suffix "[]", so only the element type goes through
                // type-name conversion.
                if (StringHelper.EndsWith(csReturnType, ']')) {
                    int openBracket = BracketHelper.FindOpeningBracket(csReturnType, csReturnType.Length - 1);
                    arraySuffix = csReturnType.Substring(openBracket);
                    baseType = csReturnType.Substring(0, openBracket).TrimEnd();
                }
                else {
                    arraySuffix = "";
                    baseType = csReturnType;
                }

                // A tuple return type such as "(int count, string name)" has its elements
                // converted by ConvertParameters in types-only mode. Unnamed elements become bare
                // types and named ones become "name As Type".
                if (StringHelper.StartsWith(baseType, '(')) {
                    string tupleElements;
                    int tupleCount;
                    tupleElements = ConvertParameters(BracketHelper.GetContents(baseType, 0), false, null, out _, out tupleCount, "", false, false, false, -1, true);
                    vbType = "(" + tupleElements + ")" + arraySuffix;
                    vbReturnType = vbType + arraySuffix;
                }
                else {
                    // The return type arguments stay out of `vbType` because they are appended to
                    // the header afterwards. `vbReturnType` and `returnTypeInfo` carry the full
                    // type for the caller.
                    string convertedType = TypeNameConversion.ConvertTypeName(baseType);
                    vbType = convertedType + arraySuffix;
                    vbReturnType = convertedType + returnTypeArguments + arraySuffix;

                    returnTypeInfo = new ReturnTypeInfo(convertedType, returnTypeArguments, arraySuffix);
                }

                if (isOperator) {
                    blockType = BlockType.OperatorBlock;
                    // The true and false operators, whose names already read True and False, are
                    // renamed IsTrue and IsFalse.
                    if (memberName == "True") {
                        memberName = "IsTrue";
                    }
                    else if (memberName == "False") {
                        memberName = "IsFalse";
                    }

                    if (typeParameters.Length > 0) {
                        Notes.Add(ControlFlags.GenericOperators);
                    }

                    line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.Operator + " " + memberName + "(" + parameters + ") " + VBKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
                }
                else if (isIndexer) {
                    blockType = BlockType.PropertyBlock;

                    // When the accessors are on the same line, the text from the first '{' is cut
                    // off and inspected. Otherwise FindAccessors scans the following lines. A
                    // missing setter adds ReadOnly, and a missing getter adds WriteOnly.
                    if (hasInlineAccessors | isSingleLine | isLocalFunction) {
                        int braceIndex = line.IndexOf('{');
                        string accessorText = line.Substring(braceIndex);
                        line = line.Substring(0, braceIndex).TrimEnd(new char[] { ' ' });
                        bool hasGetter, hasSetter;
                        DeclarationAnalyzer.HasAccessors(accessorText, out hasGetter, out hasSetter);
                        if (!hasSetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.ReadOnly;
                        }
                        else if (!hasGetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.WriteOnly;
                        }
                    }
                    else {
                        bool hasGetter, hasSetter;
                        int getterLine, setterLine;
                        DeclarationAnalyzer.FindAccessors(lines, lineIndex, out hasGetter, out hasSetter, out getterLine, out setterLine);
                        if (!hasSetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.ReadOnly;
                        }
                        else if (!hasGetter) {
                            modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.WriteOnly;
                        }
                    }

                    if (typeParameters.Length > 0) {
                        Notes.Add(ControlFlags.GenericIndexers);
                    }

                    // Every indexer becomes a default property named Item.
                    line = indentation + VBKeywords.Default + " " + (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.Property + " Item(" + parameters + ") " + VBKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
                }
                else {
                    blockType = BlockType.FunctionBlock;
                    line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.Function + " " + memberName + typeParameters + "(" + parameters + ") " + VBKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
                }
            }
        }
        else {
            // A declaration with no parameter list is a property.
            blockType = BlockType.PropertyBlock;
            PropertyDeclarations.PrepareProperty(ref line);
            string accessorText = "";

            // Inline accessors such as "{ get; set; } = 5;" are removed from the line. Text after
            // the closing brace, "= 5;" in this example, goes to `trailingText` and is converted
            // below as a value of the property's type.
            if (hasInlineAccessors | isSingleLine | isLocalFunction) {
                int braceIndex = line.IndexOf('{');
                int closeBrace = BracketHelper.FindClosingBracket(line, braceIndex);
                if (closeBrace > -1) {
                    accessorText = line.Substring(braceIndex, 1 + closeBrace - braceIndex);
                    if (closeBrace < line.Length - 1) {
                        trailingText = line.Substring(closeBrace + 1);
                    }
                    line = line.Substring(0, braceIndex).TrimEnd(new char[] { ' ' });
                }
            }

            // The name is the possibly qualified word at the end of the line, for example
            // "IFoo.Count". Its last whole-word position splits the modifiers and type from it.
            memberName = IdentifierHelper.GetQualifiedWordBefore(line, -1);
            int nameIndex = StringHelper.LastIndexOfWord(line, memberName, -1, true);

            string prefix = line.Substring(0, nameIndex).Trim();
            csReturnType = TypeNames.GetTrailingType(prefix);
            string modifiers = prefix.Substring(0, prefix.Length - csReturnType.Length).Trim();
            if (modifiers.Length == 0 && !isLocalFunction) {
                modifiers = VBKeywords.Private;
            }

            string baseType, arraySuffix;
            if (StringHelper.EndsWith(csReturnType, ']')) {
                int openBracket = BracketHelper.FindOpeningBracket(csReturnType, csReturnType.Length - 1);
                arraySuffix = csReturnType.Substring(openBracket);
                baseType = csReturnType.Substring(0, openBracket).TrimEnd();
            }
            else {
                arraySuffix = "";
                baseType = csReturnType;
            }

            if (trailingText.Length > 0) {
                new ValueConverter(baseType, returnTypeArguments, arraySuffix).ConvertValue(ref trailingText);
            }

            string convertedType = TypeNameConversion.ConvertTypeName(baseType);
            string vbType = convertedType + arraySuffix;
            vbReturnType = convertedType + returnTypeArguments + arraySuffix;

            returnTypeInfo = new ReturnTypeInfo(convertedType, returnTypeArguments, arraySuffix);

            if (hasInlineAccessors | isSingleLine | isLocalFunction) {
                bool hasGetter, hasSetter;
                DeclarationAnalyzer.HasAccessors(accessorText, out hasGetter, out hasSetter);
                if (!hasSetter) {
                    modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.ReadOnly;
                }
                else if (!hasGetter) {
                    modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.WriteOnly;
                }
            }
            else {
                bool hasGetter, hasSetter;
                int getterLine, setterLine;

                DeclarationAnalyzer.FindAccessors(lines, lineIndex, out hasGetter, out hasSetter, out getterLine, out setterLine);

                // A property with only a getter that overrides a member the base types declare
                // overridable receives a synthesized setter forwarding to MyBase, instead of being
                // marked ReadOnly. Each insert goes at the same index, so the four lines end up
                // reading set, {, MyBase.X = value;, }.
                if (!hasSetter) {
                    bool accessorAdded = false;
                    if (baseTypeName.Length > 0 && StringHelper.IndexOfWord(line, VBKeywords.Overrides, 0, true) > -1 && UserSymbolTracker.Instance.BaseTypesDeclareOverridable(memberName)) {
                        int insertLine = BlockScanner.FindAccessorInsertLine(lines, lineIndex);
                        if (insertLine > -1) {
                            lines.Insert(insertLine, indentation + Indentation.Unit + "}");
                            lines.Insert(insertLine, indentation + Indentation.Unit + Indentation.Unit + "MyBase." + memberName + " = value;");
                            lines.Insert(insertLine, indentation + Indentation.Unit + "{");
                            lines.Insert(insertLine, indentation + Indentation.Unit + "set");
                            accessorAdded = true;
                        }
                    }

                    if (!accessorAdded) {
                        modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.ReadOnly;
                    }
                }
                else if (!hasGetter) {
                    // This mirrors the setter case. An override with only a setter receives a
                    // getter that returns the MyBase value, instead of being marked WriteOnly.
                    bool accessorAdded = false;
                    if (baseTypeName.Length > 0 && StringHelper.IndexOfWord(line, VBKeywords.Overrides, 0, true) > -1 && UserSymbolTracker.Instance.BaseTypesDeclareOverridable(memberName)) {
                        int insertLine = BlockScanner.FindAccessorInsertLine(lines, lineIndex);
                        if (insertLine > -1) {
                            lines.Insert(insertLine, indentation + Indentation.Unit + "}");
                            lines.Insert(insertLine, indentation + Indentation.Unit + Indentation.Unit + "Return MyBase." + memberName + ";");
                            lines.Insert(insertLine, indentation + Indentation.Unit + "{");
                            lines.Insert(insertLine, indentation + Indentation.Unit + "get");
                            accessorAdded = true;
                        }
                    }

                    if (!accessorAdded) {
                        modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.WriteOnly;
                    }
                }
            }

            if (typeParameters.Length > 0) {
                Notes.Add(ControlFlags.GenericProperties);
            }

            // Non-indexer properties are written with an empty parameter list "()".
            line = indentation + (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.Property + " " + memberName + "() " + VBKeywords.As + " " + (returnAttributes.Length > 0 ? returnAttributes + " " : "") + vbType;
        }

        // The saved return type arguments go back right after the type name. For an initialized
        // single-line declaration, they go before the '='. For an array type ending in ']', they
        // go before the bracket group, so "As List[]" becomes "As List(Of Integer)[]". Otherwise
        // they are appended to the end.
        if (returnTypeArguments.Length > 0) {
            bool insertedBeforeEquals = false;

            if (isSingleLine) {
                int equalsIndex = line.IndexOf('=');
                if (equalsIndex > -1) {
                    line = line.Substring(0, equalsIndex).TrimEnd() + returnTypeArguments + " " + line.Substring(equalsIndex);
                    insertedBeforeEquals = true;
                }
            }

            if (!insertedBeforeEquals) {
                if (StringHelper.EndsWith(line, ']')) {
                    int openIndex = BracketHelper.FindOpeningBracket(line, line.Length - 1);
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
        // A dotted member name is an explicit interface implementation. "IDisposable.Dispose"
        // gives the simple name Dispose and the implemented type IDisposable; the -1 drops the
        // dot. A leading '@' escape is trimmed from the simple name.
        if (memberName.IndexOf('.') > -1) {
            isExplicitImplementation = true;
            string simpleName = IdentifierHelper.GetWordBefore(memberName, -1);
            implementedType = memberName.Substring(0, memberName.Length - 1 - simpleName.Length);
            simpleName = simpleName.TrimStart('@');
            line = StringHelper.Replace(line, memberName, simpleName, false, true);
            memberName = simpleName;
        }
        else {
            isExplicitImplementation = false;
            implementedType = "";
            if (!isConstructor) {
                // Overloads is considered only for members that are neither explicit
                // implementations nor constructors.
                AddOverloadsModifier(ref line, memberName, baseTypeName, blockType, baseTypeArity);
            }
        }

        // Events recorded from AddHandler statements for this member become a Handles clause. The
        // tracker entries are then removed, so they are not used again.
        if (Options.ConversionOptions.AddHandlesClauses && UserSymbolTracker.Instance.HasAddHandlerStatements(memberName)) {
            IReadOnlyList<string> handledEvents = UserSymbolTracker.Instance.GetAddHandlerStatements(memberName);
            if (handledEvents.Count > 0) {
                int openBraceLine;
                // Guards can be inserted only when the body's '{' is the next code line.
                int nextLine = ExpressionHelper.FindNextCodeLine(lines, lineIndex + 1, true);
                if (nextLine > -1 && lines[nextLine].Trim() == "{") {
                    openBraceLine = nextLine;
                }
                else {
                    openBraceLine = -1;
                }

                string bodyIndentation = StringHelper.GetIndent(line) + Indentation.Unit;
                HashSet<string> guardedSources = new HashSet<string>();
                string handlesClause = " " + VBKeywords.Handles;
                for (int eventIndex = 0; eventIndex < handledEvents.Count; eventIndex++) {
                    if (eventIndex == 0) {
                        handlesClause = handlesClause + " " + handledEvents[eventIndex];
                    }
                    else {
                        handlesClause = handlesClause + ", " + handledEvents[eventIndex];
                    }

                    // An IsHandleCreated guard is added only when the class derives from the
                    // Windows Forms Form, named in full or imported, and the event source's type
                    // is a Windows Forms type deriving from Control. Me and MyBase sources are
                    // skipped, and `guardedSources` keeps it to one guard per source.
                    if (Options.ConversionOptions.GuardHandleCreated && openBraceLine > -1) {
                        int lastDot = handledEvents[eventIndex].LastIndexOf('.');
                        if (lastDot > -1) {
                            string eventSource = handledEvents[eventIndex].Substring(0, lastDot);
                            if (!guardedSources.Contains(eventSource) && eventSource != "Me" && eventSource != "MyBase") {
                                bool isForm;
                                if (baseTypeName == "System.Windows.Forms.Form") {
                                    isForm = true;
                                }
                                else if (baseTypeName == "Form" && UsingTracker.IsImported("Form", "System.Windows.Forms.Form")) {
                                    isForm = true;
                                }
                                else {
                                    isForm = false;
                                }

                                bool isControl = false;
                                string sourceType, sourceTypeArguments, sourceArraySuffix;
                                if (isForm && TypeNameHelper.TryGetExpressionType(eventSource, out sourceType, out sourceTypeArguments, out sourceArraySuffix, false, false) && StringHelper.StartsWith(sourceType, "System.Windows.Forms") && IsControlType(sourceType, GenericArguments.CountTypeArguments(sourceTypeArguments))) {
                                    isControl = true;
                                }

                                if (isControl) {
                                    // Both inserts go at the same index, so the guard line ends up
                                    // above the blank line. A later source's guard lands above
                                    // earlier ones. A simple name is qualified, so "button1.Click"
                                    // yields "If Not Me.button1.IsHandleCreated Then Return".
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

                // The result reads, for example, " Handles button1.Click, button2.Click".
                line = line + handlesClause;
                UserSymbolTracker.Instance.RemoveAddHandlerStatements(memberName);
            }
        }

        // Operators never get an Implements clause.
        if (!isOperator) {
            if (isExplicitImplementation) {
                // The clause names the interface with any generic arguments and the member. The
                // declared name gets the interface's last name segment as a prefix, plus "Generic"
                // for a generic interface; for example, Dispose with IDisposable becomes
                // IDisposable_Dispose.
                line = line + " " + VBKeywords.Implements + " " + implementedType + interfaceTypeArguments + "." + memberName;
                if (interfaceTypeArguments.Length > 0) {
                    line = StringHelper.ReplaceWord(line, memberName, IdentifierHelper.GetWordBefore(implementedType, -1) + "Generic_" + memberName.TrimStart('@'), false, true);
                }
                else {
                    line = StringHelper.ReplaceWord(line, memberName, IdentifierHelper.GetWordBefore(implementedType, -1) + "_" + memberName.TrimStart('@'), false, true);
                }

                if (isIndexer) {
                    line = StringHelper.ReplaceWord(line, VBKeywords.Default + " ", "", false, true);
                }
                else {
                    string interfaceArguments;
                    if (interfaceTypeArguments.Length > 0) {
                        // From "(Of K, V)", GetContents yields "Of K, V", and skipping "Of "
                        // leaves "K, V".
                        interfaceArguments = BracketHelper.GetContents(interfaceTypeArguments, 0).Substring("Of".Length + 1).Trim();
                    }
                    else {
                        interfaceArguments = "";
                    }

                    string returnSignature;
                    // The return signature is a type key used with the name and parameter types to
                    // match the interface member, or "Void" for void methods.
                    if (csReturnType == CSharpKeywords.Void) {
                        returnSignature = "Void";
                    }
                    else {
                        string typeName, typeArguments, typeArraySuffix;

                        ExpressionHelper.SplitTypeName(csReturnType, out typeName, out typeArguments, out typeArraySuffix);

                        bool isTypeParameter;
                        int typeParameterIndex, typeParameterOwner;
                        if (GenericArguments.IsTypeParameter(TypeScope.Instance.TypeParameters, typeName, typeArguments, out typeParameterIndex, out typeParameterOwner)) {
                            isTypeParameter = true;
                        }
                        else {
                            isTypeParameter = false;
                        }

                        returnSignature = DeclarationAnalyzer.GetTypeKey(typeName, returnTypeArguments, typeArraySuffix, isTypeParameter, typeParameterIndex, typeParameterOwner);
                    }

                    List<string> defaultValues = null;
                    int interfaceArity = interfaceTypeArguments.Length > 0 ? GenericArguments.CountTypeArguments(interfaceTypeArguments) : 0;

                    bool found;
                    string renamedTypeParameters;
                    // Lookup tries tracked external methods first, then primary interfaces, then
                    // secondary ones. On a match, the interface's default values are applied to
                    // the parameters and the method's type parameter names are replaced with the
                    // ones the lookup returned.
                    if (UserSymbolTracker.Instance.IsExternalMethod(implementedType, interfaceArity)) {
                        found = UserSymbolTracker.Instance.TryGetExternalMethod(implementedType, interfaceArguments, interfaceArity, memberName, parameterCount, parameterTypes, returnSignature, out _, out _, out _, out _, out defaultValues, out renamedTypeParameters, false);
                    }
                    else if (CSConvert.Converter.IsPrimaryInterface(implementedType, interfaceArity)) {
                        found = CSConvert.Converter.TryFindPrimaryInterfaceDeclaringMethod(implementedType, interfaceArguments, interfaceArity, memberName, parameterCount, parameterTypes, returnSignature, out _, out _, out _, out _, out defaultValues, out renamedTypeParameters, false);
                    }
                    else if (CSConvert.Converter.IsSecondaryInterface(implementedType, interfaceArity)) {
                        found = CSConvert.Converter.TryFindSecondaryInterfaceDeclaringMethod(implementedType, interfaceArguments, interfaceArity, memberName, parameterCount, parameterTypes, returnSignature, out _, out _, out _, out _, out defaultValues, out renamedTypeParameters, false);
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
                        // A generic name such as "IComparer(Of T)" splits into "IComparer" and
                        // "(Of T)". The argument list is also converted with type keywords
                        // replaced, for use when the member takes the interface's arguments.
                        string interfaceBaseName = TypeParameters.SplitGenericName(interfaceName, out isGenericInterface, out interfaceTypeList);
                        int interfaceArity;
                        if (isGenericInterface) {
                            interfaceArguments = BracketHelper.GetContents(interfaceTypeList, 0).Substring("Of".Length + 1).Trim();
                            StringHelper.Split(interfaceArguments, ',', false);

                            convertedArguments = interfaceTypeList;
                            TypeParameters.ConvertArguments(ref convertedArguments);
                            convertedArguments = TypeNameConversion.ReplaceTypeKeywords(convertedArguments);

                            interfaceArity = GenericArguments.CountTypeArguments(interfaceTypeList);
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

                            ExpressionHelper.SplitTypeName(csReturnType, out typeName, out typeArguments, out typeArraySuffix);

                            bool isTypeParameter;
                            int typeParameterIndex, typeParameterOwner;
                            if (GenericArguments.IsTypeParameter(TypeScope.Instance.TypeParameters, typeName, typeArguments, out typeParameterIndex, out typeParameterOwner)) {
                                isTypeParameter = true;
                            }
                            else {
                                isTypeParameter = false;
                            }

                            returnSignature = DeclarationAnalyzer.GetTypeKey(typeName, returnTypeArguments, typeArraySuffix, isTypeParameter, typeParameterIndex, typeParameterOwner);
                        }

                        string foundInterface = "";
                        string lookupName = memberName;

                        // An indexer is looked up as get_Item and is named Item in the Implements
                        // clause.
                        if (lookupName == VBKeywords.Me) {
                            lookupName = "get_Item";
                        }

                        bool isGenericMember = false;
                        bool memberHasTypeParameters = false;
                        string memberTypeParameters = "";
                        List<string> defaultValues = null;
                        bool found;
                        if (UserSymbolTracker.Instance.IsExternalMethod(interfaceBaseName, interfaceArity)) {
                            found = UserSymbolTracker.Instance.TryGetExternalMethod(interfaceBaseName, interfaceArguments, interfaceArity, lookupName, parameterCount, parameterTypes, returnSignature, out isGenericMember, out foundInterface, out memberHasTypeParameters, out memberTypeParameters, out defaultValues, out _, false);
                        }
                        else if (CSConvert.Converter.IsPrimaryInterface(interfaceBaseName, interfaceArity)) {
                            found = CSConvert.Converter.TryFindPrimaryInterfaceDeclaringMethod(interfaceBaseName, interfaceArguments, interfaceArity, lookupName, parameterCount, parameterTypes, returnSignature, out isGenericMember, out foundInterface, out memberHasTypeParameters, out memberTypeParameters, out defaultValues, out _, false);
                        }
                        else if (CSConvert.Converter.IsSecondaryInterface(interfaceBaseName, interfaceArity)) {
                            found = CSConvert.Converter.TryFindSecondaryInterfaceDeclaringMethod(interfaceBaseName, interfaceArguments, interfaceArity, lookupName, parameterCount, parameterTypes, returnSignature, out isGenericMember, out foundInterface, out memberHasTypeParameters, out memberTypeParameters, out defaultValues, out _, false);
                        }
                        else {
                            found = false;
                        }

                        if (found && !matchedInterfaces.Contains(foundInterface)) {
                            matchedInterfaces.Add(foundInterface);

                            string memberTypeArguments;
                            // A generic member with its own type parameters uses them as the
                            // argument list, falling back to the interface's converted arguments
                            // when none are returned. A non-generic member of a generic interface
                            // uses the interface's arguments.
                            if (isGenericMember) {
                                if (memberHasTypeParameters) {
                                    if (memberTypeParameters.Length > 0) {
                                        memberTypeParameters = TypeNameConversion.ReplaceTypeKeywords(memberTypeParameters);
                                        memberTypeArguments = "(Of " + GenericArguments.FormatArguments(memberTypeParameters) + ")";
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

                            // The member is skipped when the tracker already records an explicit
                            // implementation of it for that interface.
                            if (!UserSymbolTracker.Instance.HasExplicitMethodImplementation(memberName, foundInterface, memberTypeArguments, parameterCount, parameterTypes)) {
                                if (!isIndexer) {
                                    ApplyOptionalParameters(ref line, defaultValues, parameterCount);
                                }

                                ExpressionHelper.RemoveAliasQualifier(foundInterface);

                                string interfaceKey;
                                // `interfaceKey`, without any alias qualifier, is used to test
                                // whether the clause already names this interface member.
                                // `foundInterface` gets the same type argument list appended for
                                // output.
                                if (memberTypeArguments.Length > 0) {
                                    if (memberTypeParameters.Length > 0) {
                                        string typeArgumentList = "(Of " + GenericArguments.FormatArguments(memberTypeParameters) + ")";
                                        interfaceKey = ExpressionHelper.RemoveAliasQualifier(foundInterface) + typeArgumentList;
                                        foundInterface += typeArgumentList;
                                    }
                                    else {
                                        interfaceKey = ExpressionHelper.RemoveAliasQualifier(foundInterface) + interfaceTypeList;
                                        foundInterface += interfaceTypeList;
                                    }
                                }
                                else {
                                    interfaceKey = ExpressionHelper.RemoveAliasQualifier(foundInterface);
                                }

                                string implementedMember;
                                if (lookupName == "get_Item") {
                                    implementedMember = "Item";
                                }
                                else {
                                    implementedMember = lookupName;
                                }

                                if (StringHelper.IndexOf(implementsClause, interfaceKey + "." + implementedMember) == -1) {
                                    // The found name is replaced by the name as written in the
                                    // class header when IsImported accepts that pair.
                                    if (StringHelper.IndexOf(foundInterface, interfaceName) > -1 && UsingTracker.IsImported(interfaceName, foundInterface)) {
                                        foundInterface = interfaceName;
                                    }

                                    if (hasImplements) {
                                        implementsClause = implementsClause + ", " + foundInterface + "." + implementedMember;
                                    }
                                    else {
                                        implementsClause = " " + VBKeywords.Implements + " " + foundInterface + "." + implementedMember;
                                        hasImplements = true;
                                    }
                                }
                            }
                        }
                    }
                }
                if (implementsClause.Length > 0) {
                    // When the IsImported check for IList succeeds, every
                    // "System.Collections.Generic." qualifier is removed from the clause.
                    if (StringHelper.IndexOf(implementsClause, "System.Collections.Generic.") > -1 && UsingTracker.IsImported("IList", "System.Collections.Generic.IList")) {
                        line = line + implementsClause.Replace("System.Collections.Generic.", "");
                    }
                    else {
                        line = line + implementsClause;
                    }
                }
            }
        }

        // A member that the current type marks with C#'s new modifier gets Shadows. It replaces an
        // Overloads already present, or otherwise goes before Sub, Function or Property. For
        // read-only properties it goes ahead of ReadOnly.
        if (StringHelper.IndexOfWord(line, VBKeywords.Shadows, 0, true) == -1) {
            string shadowName;
            if (memberName == VBKeywords.Me) {
                shadowName = "get_Item";
            }
            else {
                shadowName = memberName;
            }

            ProjectType currentType = UserSymbolTracker.Instance.CurrentType;
            if (currentType != null && currentType.HasNewModifier(shadowName)) {
                int overloadsIndex = StringHelper.IndexOfWord(line, VBKeywords.Overloads, 0, true);
                if (overloadsIndex > -1) {
                    line = StringHelper.ReplaceRange(line, overloadsIndex, VBKeywords.Overloads.Length, VBKeywords.Shadows);
                }
                else if (blockType == BlockType.SubBlock) {
                    line = StringHelper.ReplaceWord(line, VBKeywords.Sub, VBKeywords.Shadows + " " + VBKeywords.Sub, false, true);
                }
                else if (blockType == BlockType.FunctionBlock) {
                    line = StringHelper.ReplaceWord(line, VBKeywords.Function, VBKeywords.Shadows + " " + VBKeywords.Function, false, true);
                }
                else if (blockType == BlockType.PropertyBlock) {
                    if (StringHelper.IndexOfWord(line, VBKeywords.ReadOnly + " " + VBKeywords.Property, 0, true) > -1) {
                        line = StringHelper.ReplaceWord(line, VBKeywords.ReadOnly + " " + VBKeywords.Property, VBKeywords.Shadows + " " + VBKeywords.ReadOnly + " " + VBKeywords.Property, false, true);
                    }
                    else {
                        line = StringHelper.ReplaceWord(line, VBKeywords.Property, VBKeywords.Shadows + " " + VBKeywords.Property, false, true);
                    }
                }
            }
        }

        // A property sharing its name and parameter count with a tracked method is renamed through
        // ApplyRenamingToken.
        if (blockType == BlockType.PropertyBlock && UserSymbolTracker.Instance.HasMatchingMethod(memberName, parameterCount)) {
            line = StringHelper.ReplaceWord(line, memberName + "(", Options.ConversionOptions.ApplyRenamingToken(memberName) + "(", false, true);
        }

        // Functions, and properties not declared on a single line, become iterators when their
        // block contains "yield ". Properties return right after the keyword is added.
        if (blockType == BlockType.PropertyBlock && !isSingleLine || blockType == BlockType.FunctionBlock) {
            if (BlockScanner.FindInBlock(lines, "yield ", lineIndex + 1, false, true, out _, "", false)) {
                if (blockType == BlockType.PropertyBlock) {
                    line = StringHelper.ReplaceWord(line, VBKeywords.Property, "Iterator " + VBKeywords.Property, false, true);
                    return;
                }
                else if (blockType == BlockType.FunctionBlock) {
                    line = StringHelper.ReplaceWord(line, VBKeywords.Function, "Iterator " + VBKeywords.Function, false, true);
                }
            }
        }
    }
    /// <summary>
    /// Converts a comma-separated C# parameter list into VB parameter text, and reports the count
    /// and a type key per parameter for overload and interface matching. In types-only mode, used
    /// for tuple elements, ByVal is omitted and unnamed entries become bare types.
    /// </summary>
    public static string ConvertParameters(string parameterText, bool renameParameters, List<string> renamedParameters, out List<string> parameterTypes, out int parameterCount, string methodName, bool hasReturnValue, bool isVisible, bool isLambda, int lambdaIndex, bool typesOnly) {
        parameterTypes = null;
        bool hasOptional = false;
        string result = "";

        string[] parts = StringHelper.Split(parameterText, ',', false);

        // The count is the number of comma-separated parts, so it matches what `parameterTypes`
        // will hold unless __arglist ends the loop early.
        parameterCount = parts.Length;

        for (int index = 0; index < parameterCount; index++) {
            parts[index] = parts[index].Trim();

            string name, typeArguments, typeName, arraySuffix, modifiers;
            bool isVoidPointer;
            string defaultValue;
            bool isArglist;
            DeclarationAnalyzer.ParseParameter(parts[index], out name, out typeArguments, out typeName, out arraySuffix, out modifiers, out isVoidPointer, out defaultValue, out isArglist, out _);

            if (isVoidPointer) {
                Notes.Add(ControlFlags.NoEquivalentToVoidPointerType);
            }

            // __arglist ends conversion immediately. The literal is returned in place of the whole
            // list, and any parameters already converted are discarded.
            if (isArglist) {
                Notes.Add(ControlFlags.NoEquivalentToArglistKeyword);
                return "__arglist";
            }

            // An out parameter becomes ByRef. For visible members it also gets an InteropServices
            // Out attribute, unless an Out attribute already leads the attribute list or appears
            // after a comma in it.
            if (StringHelper.IndexOfWord(modifiers, CSharpKeywords.Out, 0, true) > -1) {
                modifiers = StringHelper.ReplaceWord(modifiers, CSharpKeywords.Out, VBKeywords.ByRef, false, true);
                if (isVisible && !StringHelper.StartsWithAt(modifiers, 0, "[Out", false, true) && StringHelper.IndexOfCode(modifiers, ", Out", 0, true) == -1 && !StringHelper.StartsWithAt(modifiers, 0, "[System.Runtime.InteropServices.Out", false, true) && StringHelper.IndexOfCode(modifiers, ", System.Runtime.InteropServices.Out", 0, true) == -1) {
                    string outAttribute = "System.Runtime.InteropServices.Out()";
                    if (StringHelper.StartsWith(modifiers, '[')) {
                        modifiers = modifiers.Insert(1, outAttribute + ", ");
                    }
                    else {
                        modifiers = "[" + outAttribute + "] " + modifiers;
                    }
                }
            }
            else if (StringHelper.IndexOfWord(modifiers, CSharpKeywords.Ref, 0, true) > -1) {
                modifiers = StringHelper.ReplaceWord(modifiers, CSharpKeywords.Ref, VBKeywords.ByRef, false, true);
            }
            else if (Options.ConversionOptions.OmitByVal | typesOnly) {
                modifiers = modifiers.Length > 0 ? modifiers + " " : "";
            }
            else {
                modifiers = (modifiers.Length > 0 ? modifiers + " " : "") + VBKeywords.ByVal;
            }

            modifiers = StringHelper.ReplaceWord(modifiers, "params", VBKeywords.ParamArray, false, true);

            string attributes;
            if (StringHelper.StartsWith(modifiers, '[')) {
                // The attribute text is separated from the modifiers. A bare Optional attribute is
                // fully qualified so it is not read as the Optional keyword, which other checks
                // look for, for example the delegate note and ApplyOptionalParameters.
                ConversionMethodAttribute.SetAttributesProperty(ref modifiers, out attributes, out _, out _, out _);

                if (StringHelper.IndexOf(attributes, "Optional") > -1) {
                    attributes = attributes.TrimStart('<').TrimEnd('>');
                    string[] attributeList = StringHelper.Split(attributes, ',', false);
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
            if (GenericArguments.IsTypeParameter(TypeScope.Instance.TypeParameters, typeName, typeArguments, out typeParameterIndex, out typeParameterOwner)) {
                isTypeParameter = true;
            }
            else {
                isTypeParameter = false;
            }

            // The list is created on the first parameter and receives one type key per parameter,
            // in order.
            if (parameterTypes == null) {
                parameterTypes = new List<string>();
            }

            parameterTypes.Add(DeclarationAnalyzer.GetTypeKey(typeName, typeArguments, arraySuffix, isTypeParameter, typeParameterIndex, typeParameterOwner));

            string vbType = TypeNameConversion.ConvertTypeName(typeName);
            // A tuple-typed parameter has its element list converted recursively in types-only
            // mode.
            if (StringHelper.StartsWith(typeName, '(')) {
                vbType = "(" + ConvertParameters(BracketHelper.GetContents(typeName, 0), false, null, out _, out _, "", false, false, false, -1, true) + ")";
            }
            string parameter;
            if (typesOnly && name.Length == 0) {
                parameter = vbType + typeArguments + arraySuffix;
            }
            else if (Options.ConversionOptions.ArraySuffixAfterType) {
                parameter = (modifiers.Length > 0 ? modifiers + " " : "") + name + " " + VBKeywords.As + " " + vbType + typeArguments + arraySuffix;
            }
            else {
                parameter = (modifiers.Length > 0 ? modifiers + " " : "") + name + arraySuffix + " " + VBKeywords.As + " " + vbType + typeArguments;
            }

            // A default value is converted for the parameter's type and makes the parameter
            // Optional. For example, "int count = 0" yields "Optional ByVal count As <type> = 0".
            // Attributes are placed before Optional.
            if (defaultValue.Length > 0) {
                ValueConverter converter = new ValueConverter(vbType, typeArguments, arraySuffix);
                converter.ConvertValue(ref defaultValue);
                parameter = "Optional " + parameter + " = " + defaultValue;
                hasOptional = true;
            }

            if (attributes.Length > 0) {
                parameter = attributes + " " + parameter;
            }

            // Named parameters are registered as locals of `methodName`. When the tracker supplies
            // a replacement name, the parameter is renamed and its original name is recorded.
            if (renameParameters && name.Length > 0) {
                VariableConversionInfo rename = UserSymbolTracker.Instance.TrackLocal(name, true, vbType, isLambda ? lambdaIndex : 0, false, typeArguments, arraySuffix, true, methodName, hasReturnValue, false);
                if (rename != null && rename.ReplacementName.Length > 0) {
                    parameter = StringHelper.ReplaceWord(parameter, name, rename.ReplacementName, false, true);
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
        // Optional parameters in a lambda record a note.
        if (isLambda & hasOptional) {
            Notes.Add(ControlFlags.LambdaDefaultParameterValue);
        }
        return result;
    }
    /// <summary>
    /// Adds Overloads when this member shares a name with a tracked or base-type member. Nothing is
    /// added when Shadows or Overrides is already on the line.
    /// </summary>
    private static void AddOverloadsModifier(ref string line, string memberName, string baseTypeName, BlockType blockType, int baseTypeArity) {
        if (StringHelper.IndexOfWord(line, VBKeywords.Shadows, 0, true) > -1) {
            return;
        }

        if (StringHelper.IndexOfWord(line, VBKeywords.Overrides, 0, true) > -1) {
            return;
        }

        bool needsOverloads = false;
        // The first test applies to names the filtering helper reports as Object or ValueType
        // members, or when the current type's base class is resolved. It then needs any tracked
        // method of this name with VarsBecomeLocal set.
        if (ProjectFilteringHelper.IsObjectOrValueTypeMember(memberName) || UserSymbolTracker.Instance.CurrentType != null && UserSymbolTracker.Instance.CurrentType.BaseClassResolved && baseTypeName.Length > 0) {
            foreach (MemberConversionInfo member in UserSymbolTracker.Instance.GetMethodsNamed(memberName)) {
                if (member.VarsBecomeLocal) {
                    needsOverloads = true;
                    break;
                }
            }
        }

        // Otherwise a base type triggers Overloads when it has a shared method of this name (for
        // Shared members), or when it declares the method or an overridable member of that name.
        if (!needsOverloads && baseTypeName.Length > 0) {
            if (StringHelper.IndexOfWord(line, VBKeywords.Shared, 0, true) > -1 && UserSymbolTracker.Instance.HasSharedMethod(baseTypeName, memberName)) {
                needsOverloads = true;
            }
            else {
                if (UserSymbolTracker.Instance.TryGetMethod(baseTypeName, memberName, out _) || CSConvert.Converter.HasOverridableMember(baseTypeName, memberName, baseTypeArity))
                {
                    needsOverloads = true;
                }
            }
        }

        if (needsOverloads) {
            // The keyword goes after Overridable or MustOverride and before Shared or Async.
            // Failing those, it goes before the block keyword. Operator blocks are left unchanged.
            if (StringHelper.IndexOfWord(line, VBKeywords.Overridable, 0, true) > -1) {
                line = StringHelper.ReplaceWord(line, VBKeywords.Overridable + " ", VBKeywords.Overridable + " " + VBKeywords.Overloads + " ", false, true);
                return;
            }

            if (StringHelper.IndexOfWord(line, VBKeywords.MustOverride, 0, true) > -1) {
                line = StringHelper.ReplaceWord(line, VBKeywords.MustOverride + " ", VBKeywords.MustOverride + " " + VBKeywords.Overloads + " ", false, true);
                return;
            }

            if (StringHelper.IndexOfWord(line, VBKeywords.Shared, 0, true) > -1) {
                line = StringHelper.ReplaceWord(line, VBKeywords.Shared + " ", VBKeywords.Overloads + " " + VBKeywords.Shared + " ", false, true);
                return;
            }

            if (StringHelper.IndexOfWord(line, "Async", 0, true) > -1) {
                line = StringHelper.ReplaceWord(line, "Async ", VBKeywords.Overloads + " Async ", false, true);
                return;
            }

            string blockKeyword;
            switch (blockType) {
                case BlockType.SubBlock: {
                    blockKeyword = VBKeywords.Sub;
                    break;
                }

                case BlockType.FunctionBlock: {
                    blockKeyword = VBKeywords.Function;
                    break;
                }

                case BlockType.PropertyBlock: {
                    blockKeyword = VBKeywords.Property;
                    break;
                }

                default: {
                    return;
                }
            }

            line = StringHelper.ReplaceWord(line, blockKeyword + " ", VBKeywords.Overloads + " " + blockKeyword + " ", false, true);
        }
    }
    /// <summary>
    /// Finds the word New used as a modifier, not as object creation. It must appear before any '='
    /// and not end the line, and it must not be followed by '(' or '='. That excludes "= New
    /// List()" and "New(" while accepting New placed ahead of the return type.
    /// </summary>
    public static bool FindNewModifier(string line, out int position) {
        int newIndex = StringHelper.IndexOfWord(line, VBKeywords.New, 0, false);
        if (newIndex > -1) {
            int equalsIndex = line.IndexOf('=');
            if (equalsIndex == -1 || newIndex < equalsIndex) {
                if (!StringHelper.EndsWithAt(line, line.Length - 1, VBKeywords.New, false, true)) {
                    char next = StringHelper.NextChar(line, newIndex + VBKeywords.New.Length);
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
    /// <summary>
    /// Maps C# inheritance modifiers to VB ones: new to Shadows, virtual to Overridable, abstract
    /// to MustOverride, override to Overrides and sealed to NotOverridable.
    /// </summary>
    private static void ConvertModifierKeywords(ref string line) {
        if (FindNewModifier(line, out int newIndex)) {
            line = StringHelper.ReplaceRange(line, newIndex, VBKeywords.New.Length, VBKeywords.Shadows);
        }

        line = StringHelper.ReplaceWord(line, CSharpKeywords.Virtual, VBKeywords.Overridable, false, true);
        line = StringHelper.ReplaceWord(line, CSharpKeywords.Abstract, VBKeywords.MustOverride, false, true);
        line = StringHelper.ReplaceWord(line, CSharpKeywords.Override, VBKeywords.Overrides, false, true);

        line = StringHelper.ReplaceWord(line, CSharpKeywords.Sealed, VBKeywords.NotOverridable, false, true);
        // An access keyword placed after Overrides is moved in front of it, so "Overrides Public"
        // becomes "Public Overrides".
        if (StringHelper.IndexOfWord(line, VBKeywords.Overrides, 0, true) > -1) {
            line = StringHelper.Replace(line, VBKeywords.Overrides + " " + VBKeywords.Public, VBKeywords.Public + " " + VBKeywords.Overrides, false, true);
            line = StringHelper.Replace(line, VBKeywords.Overrides + " " + VBKeywords.Private, VBKeywords.Private + " " + VBKeywords.Overrides, false, true);
            line = StringHelper.Replace(line, VBKeywords.Overrides + " " + VBKeywords.Friend, VBKeywords.Friend + " " + VBKeywords.Overrides, false, true);
        }
    }
    /// <summary>
    /// Makes the declared parameters match the optionality of an interface member. The defaults
    /// must count exactly as many as the parameters, both the reported count and the split list, or
    /// nothing changes.
    /// </summary>
    private static void ApplyOptionalParameters(ref string line, List<string> defaultValues, int parameterCount) {
        if (defaultValues != null && defaultValues.Count == parameterCount) {
            int openIndex = DeclarationAnalyzer.FindParameterListStart(line);
            if (openIndex > -1) {
                int closeIndex = BracketHelper.FindClosingBracket(line, openIndex);
                if (closeIndex > -1) {
                    string parameterText = BracketHelper.GetContents(line, openIndex, closeIndex);
                    if (parameterText.Length > 0) {
                        string[] parameters = StringHelper.Split(parameterText, ',', false);
                        if (parameters.Length == defaultValues.Count) {
                            bool changed = false;
                            string result = "";
                            for (int index = 0; index < defaultValues.Count; index++) {
                                if (index > 0) {
                                    result += ", ";
                                }

                                string parameter = parameters[index].Trim();
                                bool parameterChanged = false;
                                // An empty default removes an existing Optional prefix together
                                // with its "= value". A non-empty default turns a plain parameter
                                // into "Optional ByVal x As Integer = 0" when the default is "0".
                                // Parameters already Optional keep their own value.
                                if (defaultValues[index].Length == 0) {
                                    if (StringHelper.StartsWith(parameter, "Optional ")) {
                                        int equalsIndex = parameter.IndexOf('=');
                                        if (equalsIndex > -1) {
                                            parameterChanged = true;
                                            parameter = parameter.Substring(0, equalsIndex).TrimEnd();
                                            parameter = parameter.Substring("Optional ".Length);
                                        }
                                    }
                                }
                                else if (!StringHelper.StartsWith(parameter, "Optional ")) {
                                    parameterChanged = true;
                                    parameter = "Optional " + parameter + " = " + defaultValues[index];
                                }

                                result += parameter;

                                if (parameterChanged) {
                                    changed = true;
                                }
                            }
                            // The line is rebuilt only if a parameter changed. Only the text
                            // between the parentheses is replaced.
                            if (changed) {
                                line = StringHelper.ReplaceRange(line, openIndex + 1, closeIndex - openIndex - 1, result);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks a framework type's base class chain to see whether it reaches
    /// System.Windows.Forms.Control. The walk stops with false at System.Object, at a type
    /// FindFrameworkType cannot resolve, at a type with no base class, or when the app is
    /// cancelled.
    /// </summary>
    private static bool IsControlType(string typeName, int arity) {
        if (typeName == "System.Object") {
            return false;
        }
        ReferencedType type = CSConvert.Converter.FindFrameworkType(typeName, arity);
        if (type != null) {
            if (App.IsCancelled) {
                return false;
            }
            if (type.FullName == "System.Windows.Forms.Control") {
                return true;
            }
            return type.BaseClass != null && IsControlType(type.BaseClass.BaseName, type.BaseClass.TypeArgumentCount);
        }
        return false;
    }
}
