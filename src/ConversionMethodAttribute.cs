/*
 * Turns C#-style bracketed attribute text into VB-style angle-bracket attribute lists.
 * SetAttributesProperty strips the attribute list with AttributeText.RemoveAttributeCarrots and
 * splits each bracket group on commas. It patches a few special forms, and unless the
 * IntelliSense3 option is set, it passes each attribute through AttributeParameter, which converts
 * it with MainPass.Convert. Attributes with a return: target are collected into attributesAssembly
 * and the rest into attributesProperty. Each bracket group adds at most one <...> to each list,
 * while convertedAttributeProperty keeps the trimmed original text of every group in square
 * brackets.
 */
using System.Collections.Generic;
using System;

internal static class ConversionMethodAttribute
{
	/// <summary>
	/// Prefix that makes a lone attribute look like an object-creation assignment for
	/// MainPass.Convert; AttributeParameter strips it again when it is still present after
	/// conversion.
	/// </summary>
	public const string DEFAULT_DELIM = "foo = New ";

	public static void SetAttributesProperty(ref string attribute, out string attributesProperty, out string attributesAssembly, out bool hasAssembly, out string convertedAttributeProperty)
	{
		hasAssembly = false;
		attributesAssembly = "";
		attributesProperty = "";
		convertedAttributeProperty = "";
        List<string> attributes;
        AttributeText.RemoveAttributeCarrots(ref attribute, out attributes);
		foreach (string attr in attributes)
		{
			// Drops the first and last character of each entry, so "[Serializable]" gives
			// "Serializable". Each entry must be at least two characters long or Substring throws.
			string content = attr.Substring(1, attr.Length - 2).Trim();
			if (content.Length == 0)
			{
				continue;
			}
			// Recorded before the assembly: rewrite below, so this copy keeps the source's own
			// casing.
			convertedAttributeProperty += "[" + content + "]";
			// The capitalised "Assembly:" form is the one AttributeParameter looks for when it
			// splits off the target prefix.
			content = StringHelper.Replace(content, "assembly:", "Assembly:", true, true);
			string convertedReturnParamAttributes = "";
			string convertedAttributes = "";

            string[] data = StringHelper.Split(content, ',', false);
            foreach (string item in data)
			{
				string newAttrProp = item.Trim();
				// Comparisons below use the normalized text, except the Out check, which uses the
				// raw trimmed item.
				string checkFor = StringHelper.NormalizeLine(newAttrProp);
				bool blnIsReturnParam = false;
				// Everything up to the first colon is dropped and the item is routed to the return
				// list. For example, "return: MarshalAs(UnmanagedType.Bool)" leaves
				// "MarshalAs(UnmanagedType.Bool)".
				if (StringHelper.StartsWithAt(checkFor, 0, "return:", false, false))
				{
					blnIsReturnParam = true;
                    int pos = newAttrProp.IndexOf(':');
                    if (attributesAssembly.Length == 0)
                    {
                        newAttrProp = newAttrProp.Substring(pos + 1).Trim();
                    }
                    else
                    {
                        newAttrProp = newAttrProp.Substring(pos + 1).Trim();
                    }
				}
				else if (checkFor == "DefaultValue(Nothing)" ||
					checkFor == "System.ComponentModel.DefaultValue(Nothing)")
				{
					newAttrProp = "System.ComponentModel.DefaultValue(CType(Nothing, Object))";
				}
				else if (newAttrProp == "Out")
				{
					newAttrProp = "Out()";
				}
                if (Options.ConversionOptions.IntelliSense3 == false)
                {
                    AttributeParameter(ref newAttrProp);
                    // Resource and settings paths are rewritten only for attributes whose
                    // converted text carries a named Target:= argument.
                    if (StringHelper.IndexOfCode(StringHelper.NormalizeLine(newAttrProp), "Target:=") > -1)
                    {
                        newAttrProp = newAttrProp.Replace(".Properties.Settings", ".Settings");
                        int pos;
                        // The loop ends because the replacement text no longer contains
                        // "Properties.Resources". A cancellation returns early and leaves the out
                        // values partly built.
                        while ((pos = StringHelper.IndexOf(newAttrProp, "Properties.Resources")) > -1)
                        {
                            if (App.IsCancelled)
							{
								return;
							}
							if (newAttrProp[pos - 1] == '.')
                            {
                                // For a qualified name such as "\"MyApp.Properties.Resources\"",
                                // the quote is at 0 and pos is 7. The range from index 1 with
                                // length 7-0-1+20=26 covers "MyApp.Properties.Resources" and
                                // becomes "My.Resources.Resources".
                                int quotePos = StringHelper.LastIndexOfWholeWord(newAttrProp, "\"", pos);
                                if (quotePos > -1)
                                {
                                    newAttrProp = StringHelper.ReplaceRange(newAttrProp, quotePos + 1, pos - quotePos - 1 + "Properties.Resources".Length, "My.Resources.Resources");
                                }
                                else
                                {
                                    newAttrProp = StringHelper.ReplaceRange(newAttrProp, pos, "Properties.Resources".Length, "My.Resources.Resources");
                                }
                            }
                            else
                            {
                                newAttrProp = StringHelper.ReplaceRange(newAttrProp, pos, "Properties.Resources".Length, "My.Resources.Resources");
                            }
                        }
                    }
				}
				if (blnIsReturnParam)
				{
					if (convertedReturnParamAttributes.Length > 0)
					{
						convertedReturnParamAttributes += ", ";
					}
					convertedReturnParamAttributes += newAttrProp;
				}
				else
				{
					if (convertedAttributes.Length > 0)
					{
						convertedAttributes += ", ";
					}
					convertedAttributes += newAttrProp;
				}
			}
            if (convertedReturnParamAttributes.Length > 0)
            {
                // Each group's return-target items are joined with ", " into a single <...> block,
                // so two groups give "<a><b>".
                attributesAssembly += "<" + convertedReturnParamAttributes + ">";
            }
            if (convertedAttributes.Length > 0)
            {
                attributesProperty += "<" + convertedAttributes + ">";
            }
		}
		// Only non-return attributes set this flag; a list made only of return: items leaves it
		// false.
		hasAssembly = attributesProperty.Length > 0;
	}

    /// <summary>
    /// Rewrites one attribute in place. Positional arguments stay in the call, while named ones
    /// (any item containing '=', plus every item after the first one) are converted separately and
    /// appended after conversion. A temporary "Attribute" suffix and "()" are added before
    /// MainPass.Convert and removed afterwards. Any "Assembly:" target prefix is kept aside and
    /// restored at the end.
    /// </summary>
    private static void AttributeParameter(ref string attrProp)
    {
        string addedName = "";
        int pos = attrProp.IndexOf('(');
        int posEndParenthesis;
        if (pos > -1)
        {
            posEndParenthesis = BracketHelper.FindClosingBracket(attrProp, pos);
            if (posEndParenthesis > -1)
            {
                string c = BracketHelper.GetContents(attrProp, pos, posEndParenthesis);
                if (c.Length > 0)
                {
                    string[] items = StringHelper.Split(c, ',', false);
                    attrProp = attrProp.Substring(0, pos);
                    string normalItems = "";
                    bool hasEqual = false;
                    for (int i = 0; i < items.Length; i++)
                    {
                        string item = items[i].Trim();
                        // Once a named argument is seen, hasEqual sends every later item to the
                        // named list, even one without '='.
                        if (hasEqual || StringHelper.IndexOfCode(item, '=', 0) > -1)
                        {
                            if (addedName.Length > 0)
                            {
                                addedName += ", ";
                            }
                            // The trailing ";" makes the item a statement for the converter, and
                            // the '=' in the result then becomes ":=". For example, Name = 1 ends
                            // up as Name := 1, as long as the conversion keeps the assignment.
                            item = MainPass.Convert(item + ";", true, null, false);
                            item = StringHelper.Replace(item, "=", ":=", false, true);
                            addedName += item;
                            hasEqual = true;
                        }
                        else
                        {
                            if (normalItems.Length > 0)
                            {
                                normalItems += ", ";
                            }
                            normalItems += item;
                        }
                    }
                    // Only positional arguments remain here; the named ones in addedName are
                    // inserted again after conversion.
                    attrProp = attrProp + "(" + normalItems + ")";
                }
            }
            else
            {
                // With no matching closing parenthesis the attribute is left unchanged, because
                // attrProp is only cut inside the branch above.
                return;
            }
        }
        string delimIndex = "";
        // Given "Assembly: Foo(1)", delimIndex becomes "Assembly" and attrProp becomes "Foo(1)".
        // The last line then rebuilds "Assembly: " plus the converted text.
        if (StringHelper.StartsWith(attrProp, "Assembly:"))
        {
            int posColon = attrProp.IndexOf(':');
            delimIndex = attrProp.Substring(0, posColon);
            attrProp = attrProp.Substring(posColon + 1).TrimStart();
        }
        bool hasAttribute = false;
        pos = attrProp.IndexOf('(');
        bool addedOutMethod;
        // hasAttribute and addedOutMethod record what was added so that only those additions are
        // removed. For example, "Serializable" becomes "SerializableAttribute()" here.
        if (pos == -1)
        {
            addedOutMethod = true;
            if (!StringHelper.EndsWith(attrProp, "Attribute"))
            {
                hasAttribute = true;
                attrProp = attrProp + "Attribute";
            }
            attrProp = attrProp + "()";
        }
        else
        {
            addedOutMethod = false;
            string attribute = attrProp.Substring(0, pos).TrimEnd();
            if (!StringHelper.EndsWith(attribute, "Attribute"))
            {
                hasAttribute = true;
                attrProp = attribute + "Attribute" + attrProp.Substring(pos);
            }
        }
        attrProp = MainPass.Convert(DEFAULT_DELIM + attrProp + ";", true, null, false);
        if (StringHelper.StartsWith(attrProp, DEFAULT_DELIM))
        {
            attrProp = attrProp.Substring(DEFAULT_DELIM.Length);
        }
        pos = attrProp.IndexOf('(');
        if (pos > -1)
        {
            // Tracing the example: "SerializableAttribute()" loses the suffix to give
            // "Serializable()". Then, because the parentheses were added here, it loses "()" to
            // give "Serializable".
            if (hasAttribute)
            {
                string sub = attrProp.Substring(0, pos).TrimEnd();
                if (StringHelper.EndsWith(sub, "Attribute"))
                {
                    attrProp = sub.Substring(0, sub.Length - "Attribute".Length) +
                        attrProp.Substring(pos);
                }
            }
            if (addedOutMethod)
            {
                if (StringHelper.EndsWith(attrProp, "()"))
                {
                    attrProp = attrProp.Substring(0, attrProp.Length - "()".Length);
                }
            }
            // Named arguments go just before the closing parenthesis, with ", " only when
            // positional arguments are present. For example, Obsolete("x") with "IsError := True"
            // becomes Obsolete("x", IsError := True).
            if (addedName.Length > 0)
            {
                pos = attrProp.IndexOf('(');
                posEndParenthesis = BracketHelper.FindClosingBracket(attrProp, pos);
                if (posEndParenthesis > -1)
                {
                    if (StringHelper.PreviousChar(attrProp, posEndParenthesis - 1) == '(')
                    {
                        attrProp = attrProp.Insert(posEndParenthesis, addedName);
                    }
                    else
                    {
                        attrProp = attrProp.Insert(posEndParenthesis, ", " + addedName);
                    }
                }
            }
        }
        attrProp = ((delimIndex.Length > 0) ? delimIndex + ": " : "") + attrProp;
    }
}
