/*
 * Keeps the converter's options as static properties that read and write UserSettings under
 * private key constants, each getter supplying its own default, and holds the routines that split
 * an over-long converted line according to those options. BreakLongLine runs four passes in a
 * fixed order: control structures, method declarations, method calls, then string concatenation.
 * Each pass rewrites the line through its ref parameter and inserts further lines into the
 * caller's list after lineIndex. Each Preview method saves one group of persisted settings, writes
 * the caller's values, runs BreakLongLine on a sample line, joins the output with CRLF and writes
 * the saved values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Options
{
    /// <summary>
    /// The class has no instance state and caches nothing. Every getter goes back to UserSettings,
    /// so the next read sees a value written by any setter, including the temporary writes inside
    /// the Preview methods.
    /// </summary>
    public static class ConversionOptions
    {
        public static string AddToTopOfHeaderFiles
        {
            get { return UserSettings.GetString(AddToTopOfHeaderFilesKey, ""); }
            // A non-empty value is stored only with a trailing CRLF: "// header" is stored as "//
            // header\r\n". An empty string, or a value already ending in CRLF, is stored
            // unchanged, so the CRLF is never doubled. A value ending in a bare "\n" still gains
            // "\r\n". Passing null throws, since Length is read before anything is stored.
            set  { if (((value.Length == 0) || StringHelper.EndsWith(value, "\r\n"))) { UserSettings.SetString(AddToTopOfHeaderFilesKey, value); } else { UserSettings.SetString(AddToTopOfHeaderFilesKey, (value + "\r\n")); } }
        }
        /// <summary>
        /// Key under which this option is persisted. Renaming any of these key constants leaves
        /// values saved under the old key unread, and the getter then returns the default it passes
        /// in.
        /// </summary>
        private const string AddToTopOfHeaderFilesKey = "add_to_top_of_header_files";
        
        public static string AddToTopOfCppFiles
        {
            get { return UserSettings.GetString(AddToTopOfCppFilesKey, ""); }
            // Same rule as the header-file setter: "#include x" becomes "#include x\r\n", while ""
            // and text already ending in CRLF are stored as given.
            set  { if (((value.Length == 0) || StringHelper.EndsWith(value, "\r\n"))) { UserSettings.SetString(AddToTopOfCppFilesKey, value); } else { UserSettings.SetString(AddToTopOfCppFilesKey, (value + "\r\n")); } }
        }
        private const string AddToTopOfCppFilesKey = "add_to_top_of_.cpp_files";
        
        public static string AddToTopOfFiles
        {
            get { return UserSettings.GetString(AddToTopOfFilesKey, ""); }
            // Same CRLF rule again, for the third of these prefix options. Nothing in this class
            // combines the three stored values.
            set  { if (((value.Length == 0) || StringHelper.EndsWith(value, "\r\n"))) { UserSettings.SetString(AddToTopOfFilesKey, value); } else { UserSettings.SetString(AddToTopOfFilesKey, (value + "\r\n")); } }
        }
        private const string AddToTopOfFilesKey = "add_to_top_of_files";
        
        public static bool UseSlashNLineEndings
        {
            get { return UserSettings.GetBool(SlashNLineEndingsKey, false); }
            set  { UserSettings.SetBool(SlashNLineEndingsKey, value); }
        }
        private const string SlashNLineEndingsKey = "slash_n_line_endings";
        
        public static bool CopyNonCodeFilesInFolderConversion
        {
            get { return UserSettings.GetBool(CopyNonCodeFilesKey, false); }
            set  { UserSettings.SetBool(CopyNonCodeFilesKey, value); }
        }
        private const string CopyNonCodeFilesKey = "copy_non_code_files_in_folder_conversion";
        
        public static string NoteMessage
        {
            // The fallback is DefaultNoteMessage, the upper-cased App.ProductName followed by "
            // NOTE: ", built once at the end of the class.
            get { return UserSettings.GetString(NoteMessageKey, DefaultNoteMessage); }
            // An empty value is not stored as such; DefaultNoteMessage is written instead. Setting
            // "" therefore restores the default rather than clearing the prefix. Any non-empty
            // text, including whitespace only, is stored as given.
            set  { if (((value.Length > 0))) { UserSettings.SetString(NoteMessageKey, value); } else { UserSettings.SetString(NoteMessageKey, DefaultNoteMessage); } }
        }
        private const string NoteMessageKey = "note_message";
        
        public static string WarningMessage
        {
            get { return UserSettings.GetString(WarningMessageKey, DefaultWarningMessage); }
            // Same pattern as NoteMessage: assigning an empty string writes DefaultWarningMessage
            // back.
            set  { if (((value.Length > 0))) { UserSettings.SetString(WarningMessageKey, value); } else { UserSettings.SetString(WarningMessageKey, DefaultWarningMessage); } }
        }
        private const string WarningMessageKey = "warning_message";
        
        public static string TaskMessage
        {
            get { return UserSettings.GetString(TaskMessageKey, DefaultTaskMessage); }
            // Same pattern: assigning "" stores DefaultTaskMessage, the product-name prefix
            // followed by " TASK: ".
            set  { if (((value.Length > 0))) { UserSettings.SetString(TaskMessageKey, value); } else { UserSettings.SetString(TaskMessageKey, DefaultTaskMessage); } }
        }
        private const string TaskMessageKey = "task_message";
        
        public static string OmitFromConversionTag
        {
            get { return UserSettings.GetString(OmitFromConversionTagKey, ""); }
            // The list is cleaned before storing. After StringHelper.NormalizeLine, the text is
            // split on ';', each part is trimmed, and empty parts and a lone "." are dropped. A
            // separator is appended only after a kept part that is not the last part, and
            // TrimEnd(';') removes the one left over when trailing parts were dropped. Example,
            // with normalization leaving the text as it is: " a ; ;b;." gives parts "a", "", "b",
            // "." and builds "a;", then "a;b;", then "a;b". If normalization leaves nothing, an
            // empty string is stored.
            set  { var tags = value; tags = StringHelper.NormalizeLine(tags); if (((tags.Length > 0))) { var parts = tags.Split(';'); tags = ""; for (int i = 0; (i < parts.Length); i += 1) { parts[i] = parts[i].Trim(); if (((parts[i].Length != 0) && ((parts[i] != ".")))) { tags += parts[i]; if (((i < (parts.Length - 1)))) { tags += ";"; } } } tags = tags.TrimEnd(';'); } UserSettings.SetString(OmitFromConversionTagKey, tags); }
        }
        private const string OmitFromConversionTagKey = "omit_from_conversion_tag";
        
        public static string CopyUnconverted
        {
            get { return UserSettings.GetString(CopyUnconvertedKey, ""); }
            // The same cleaning rules as OmitFromConversionTag apply. "x;;y; " splits into "x",
            // "", "y", "", builds "x;y;" and is saved as "x;y", assuming normalization keeps it
            // unchanged.
            set  { var tags = value; tags = StringHelper.NormalizeLine(tags); if (((tags.Length > 0))) { var parts = tags.Split(';'); tags = ""; for (int i = 0; (i < parts.Length); i += 1) { parts[i] = parts[i].Trim(); if (((parts[i].Length != 0) && ((parts[i] != ".")))) { tags += parts[i]; if (((i < (parts.Length - 1)))) { tags += ";"; } } } tags = tags.TrimEnd(';'); } UserSettings.SetString(CopyUnconvertedKey, tags); }
        }
        private const string CopyUnconvertedKey = "copy_unconverted";
        
        public static int TabSize
        {
            get { return UserSettings.GetInt(TabSizeKey, 4); }
            // Writes the setting and also passes the value to Indentation.SetTabSize. The getter
            // only reads UserSettings, so Indentation learns of a tab size only when one is
            // assigned here.
            set  { UserSettings.SetInt(TabSizeKey, value); Indentation.SetTabSize(value); }
        }
        private const string TabSizeKey = "tab_size";
        
        public static bool LeadingWhiteSpaceTabs
        {
            get
            {
                // The default passed to UserSettings depends on the target: false when
                // App.TargetIsPython, true otherwise. The setter stores the value the same way for
                // every target.
                if (App.TargetIsPython)
                    return UserSettings.GetBool(LeadingWhiteSpaceTabsKey, false);
                return UserSettings.GetBool(LeadingWhiteSpaceTabsKey, true);
            }
            set  { UserSettings.SetBool(LeadingWhiteSpaceTabsKey, value); }
        }
        private const string LeadingWhiteSpaceTabsKey = "leading_white_space_tabs";
        
        /// <summary>
        /// The empty string is rejected before IdentifierHelper.IsIdentifier is asked, so an empty
        /// name is invalid whatever that helper would say. A null name throws because Length is
        /// read first.
        /// </summary>
        public static bool IsValidIdentifier(string name)
        {
            if (((name.Length == 0) || !IdentifierHelper.IsIdentifier(name)))
            {
                return false;
            }
            return true;
        }
        internal static string ApplyRenamingToken(string name, RenameKind kind = RenameKind.None)
        {
            string renamed;
            if (RenamingTokenIsSuffix)
            {
                renamed = (name + RenamingToken);
                // The '@' test runs on the joined result. Removing its first character removes the
                // name's own first character whenever the name is non-empty.
                if (StringHelper.StartsWith(renamed, '@'))
                {
                    renamed = renamed.Substring(1);
                }
            }
            else if (StringHelper.StartsWith(name, '@'))
            {
                renamed = (RenamingToken + name.Substring(1));
            }
            else
            {
                renamed = (RenamingToken + name);
            }
            return renamed;
        }
        public static string RenamingToken
        {
            get { return UserSettings.GetString(RenamingTokenKey, DefaultRenamingToken); }
            // An empty assignment stores DefaultRenamingToken ("_Conflict") instead.
            // ApplyRenamingToken therefore never gets an empty token through this setter.
            set  { var token = value; if (((token.Length == 0))) { token = DefaultRenamingToken; } UserSettings.SetString(RenamingTokenKey, token); }
        }
        private const string RenamingTokenKey = "renaming_token";
        
        private const string DefaultRenamingToken = "_Conflict";
        
        public static bool RenamingTokenIsSuffix
        {
            // The default is true, so ApplyRenamingToken appends the token unless false has been
            // stored.
            get { return UserSettings.GetBool(RenamingSuffixKey, true); }
            set  { UserSettings.SetBool(RenamingSuffixKey, value); }
        }
        private const string RenamingSuffixKey = "renaming_suffix";
        
        /// <summary>
        /// Decides the final name of a method. With rename set, it always returns a token-marked
        /// name, built from newName when one is given and from originalName otherwise. Without
        /// rename, it returns newName, or "" when there is none. Examples with the default suffix:
        /// ("Run", "", true) gives "Run_Conflict"; ("Run", "Start", true) gives "Start_Conflict";
        /// ("Run", "Start", false) gives "Start"; ("Run", "", false) gives "".
        /// </summary>
        public static string GetMethodRename(string originalName, string newName, bool rename)
        {
            if (rename)
            {
                if (((newName.Length > 0)))
                {
                    return ApplyRenamingToken(newName, RenameKind.Method);
                }
                return ApplyRenamingToken(originalName, RenameKind.Method);
            }
            if (((newName.Length > 0)))
            {
                return newName;
            }
            return "";
        }
        
        /// <summary>
        /// Same decision table as GetMethodRename, passing RenameKind.Local. An empty result means
        /// neither a new name nor a token rename applies.
        /// </summary>
        public static string GetLocalRename(string originalName, string newName, bool rename)
        {
            if (rename)
            {
                if (((newName.Length > 0)))
                {
                    return ApplyRenamingToken(newName, RenameKind.Local);
                }
                return ApplyRenamingToken(originalName, RenameKind.Local);
            }
            if (((newName.Length > 0)))
            {
                return newName;
            }
            return "";
        }
        
        /// <summary>
        /// Same decision table again, with RenameKind.Field. newName must not be null, because its
        /// Length is read in both branches.
        /// </summary>
        public static string GetFieldRename(string originalName, string newName, bool rename)
        {
            if (rename)
            {
                if (((newName.Length > 0)))
                {
                    return ApplyRenamingToken(newName, RenameKind.Field);
                }
                return ApplyRenamingToken(originalName, RenameKind.Field);
            }
            if (((newName.Length > 0)))
            {
                return newName;
            }
            return "";
        }
        
        public static bool BreakStringConcatenation
        {
            // Off by default. While it is false, BreakStringConcatenationLine returns without
            // looking at the line.
            get { return UserSettings.GetBool(BreakStringConcatenationKey, false); }
            set  { UserSettings.SetBool(BreakStringConcatenationKey, value); }
        }
        private const string BreakStringConcatenationKey = "break_string_concatenation";
        
        public static bool BreakStringConcatenationOperatorAtStart
        {
            // The default is true: the '&' starts the continuation line and the head ends with "
            // _". False leaves the '&' at the end of the head line instead.
            get { return UserSettings.GetBool(BreakStringConcatenationOperatorAtStartKey, true); }
            set  { UserSettings.SetBool(BreakStringConcatenationOperatorAtStartKey, value); }
        }
        private const string BreakStringConcatenationOperatorAtStartKey = "break_string_concatenation_with_operator_at_start";
        
        public static int BreakStringConcatenationMinimumLineLength
        {
            // Lines shorter than this (30 by default) are left alone by
            // BreakStringConcatenationLine. It compares with >=, so a line of exactly this length
            // is eligible.
            get { return UserSettings.GetInt(BreakStringConcatenationMinimumLineLengthKey, 30); }
            set  { UserSettings.SetInt(BreakStringConcatenationMinimumLineLengthKey, value); }
        }
        private const string BreakStringConcatenationMinimumLineLengthKey = "break_string_concatenation_minimum_line_length";
        
        /// <summary>
        /// Shows how the string-concatenation settings would split a five-literal assignment for
        /// the current target. Only the three string-concatenation options are replaced during the
        /// run. The samples contain no '(' and no AndAlso or OrElse, so of the four passes in
        /// BreakLongLine only the string pass can change them.
        /// </summary>
        public static string PreviewStringConcatenation(bool breakConcatenation, bool operatorAtStart, int minimumLineLength)
        {
            string sample;
            // The VB sample joins its literals with '&' and the others use '+'; only the sample
            // for targets that are neither VB nor Python ends with ';'.
            if (App.TargetIsVB)
            {
                sample = "test = \"literal1\" & \"literal2\" & \"literal3\" & \"literal4\" & \"literal5\"";
            }
            else if (App.TargetIsPython)
            {
                sample = "test = \"literal1\" + \"literal2\" + \"literal3\" + \"literal4\" + \"literal5\"";
            }
            else
            {
                sample = "test = \"literal1\" + \"literal2\" + \"literal3\" + \"literal4\" + \"literal5\";";
            }
            // lines starts with the sample at index 0 and BreakLongLine is given lineIndex 0, so
            // any line a pass adds goes in at index 1 onwards. lines[0] keeps the unbroken text,
            // which is why the result starts from sample, the ref variable holding the rewritten
            // first line.
            List<string> lines = new List<string>() { sample };
            // The current persisted values are read before being overwritten, so the preview can
            // put them back. Between here and the restore, any other reader of these properties
            // sees the preview values.
            var savedBreak = BreakStringConcatenation;
            var savedOperatorAtStart = BreakStringConcatenationOperatorAtStart;
            var savedMinimumLineLength = BreakStringConcatenationMinimumLineLength;
            BreakStringConcatenation = breakConcatenation;
            BreakStringConcatenationOperatorAtStart = operatorAtStart;
            BreakStringConcatenationMinimumLineLength = minimumLineLength;
            BreakLongLine(ref sample, lines, 0);
            string result = sample;
            // Joins the first line with each inserted line using CRLF. Breaks made by the string
            // pass already sit inside sample as embedded CRLFs.
            for (int i = 1; (i < lines.Count); i += 1)
            {
                result += ("\r\n" + lines[i]);
            }
            // Writes the saved values back, so the persisted settings match their earlier values
            // after a normal return.
            BreakStringConcatenation = savedBreak;
            BreakStringConcatenationOperatorAtStart = savedOperatorAtStart;
            BreakStringConcatenationMinimumLineLength = savedMinimumLineLength;
            return result;
        }
        public static bool BreakControlStructures
        {
            // Off by default. BreakControlStructureLine does nothing unless this is true.
            get { return UserSettings.GetBool(BreakControlStructuresKey, false); }
            set  { UserSettings.SetBool(BreakControlStructuresKey, value); }
        }
        private const string BreakControlStructuresKey = "break_control_structures";
        
        public static bool BreakControlStructuresLogicalOpsAtStart
        {
            // The default is true: each continuation line begins with its operator. False ends the
            // head line and each middle piece with the operator instead.
            get { return UserSettings.GetBool(BreakControlStructuresLogicalOpsAtStartKey, true); }
            set  { UserSettings.SetBool(BreakControlStructuresLogicalOpsAtStartKey, value); }
        }
        private const string BreakControlStructuresLogicalOpsAtStartKey = "break_control_structures_logical_ops_at_start";
        
        public static bool BreakControlStructuresFirstConditionOnNewLine
        {
            get { return UserSettings.GetBool(BreakControlStructuresFirstConditionOnNewLineKey, false); }
            set  { UserSettings.SetBool(BreakControlStructuresFirstConditionOnNewLineKey, value); }
        }
        private const string BreakControlStructuresFirstConditionOnNewLineKey = "break_control_structures_first_condition_on_new_line";
        
        public static bool BreakControlStructuresClosingParenthesisOnNewLine
        {
            get { return UserSettings.GetBool(BreakControlStructuresClosingParenthesisOnNewLineKey, false); }
            set  { UserSettings.SetBool(BreakControlStructuresClosingParenthesisOnNewLineKey, value); }
        }
        private const string BreakControlStructuresClosingParenthesisOnNewLineKey = "break_control_structures_closing_parenthesis_on_new_line";
        
        public static bool BreakControlStructuresIndentClosingParenthesis
        {
            get { return UserSettings.GetBool(BreakControlStructuresIndentClosingParenthesisKey, true); }
            set  { UserSettings.SetBool(BreakControlStructuresIndentClosingParenthesisKey, value); }
        }
        private const string BreakControlStructuresIndentClosingParenthesisKey = "break_control_structures_indent_closing_parenthesis";
        
        public static int BreakControlStructuresMinimumConditions
        {
            // Minimum number of top-level conditions (default 2) used by
            // BreakControlStructureLine. A line's condition count is one more than its number of
            // top-level AndAlso and OrElse operators.
            get { return UserSettings.GetInt(BreakControlStructuresMinimumConditionsKey, 2); }
            set  { UserSettings.SetInt(BreakControlStructuresMinimumConditionsKey, value); }
        }
        private const string BreakControlStructuresMinimumConditionsKey = "break_control_structures_minimum_conditions";
        
        public static int BreakControlStructuresMinimumLineLength
        {
            // The default is 20. BreakControlStructureLine compares the line length with >= to set
            // isLongLine.
            get { return UserSettings.GetInt(BreakControlStructuresMinimumLineLengthKey, 20); }
            set  { UserSettings.SetInt(BreakControlStructuresMinimumLineLengthKey, value); }
        }
        private const string BreakControlStructuresMinimumLineLengthKey = "break_control_structures_minimum_line_length";
        
        public static bool BreakControlStructuresRequireBothConditions
        {
            // Chooses how the length and count limits combine in BreakControlStructureLine. When
            // true (the default), a line must be long and have at least the minimum number of
            // conditions. When false, a line is broken if it is long and has at least two
            // conditions, or if it has the minimum number of conditions at any length.
            get { return UserSettings.GetBool(BreakControlStructuresRequireBothConditionsKey, true); }
            set  { UserSettings.SetBool(BreakControlStructuresRequireBothConditionsKey, value); }
        }
        private const string BreakControlStructuresRequireBothConditionsKey = "break_control_structures_require_both_conditions";
        /// <summary>
        /// Previews the VB control-structure options on "If One AndAlso Two Then", which is 23
        /// characters. With breaking on, a minimum length of 20 and a minimum of 2 conditions
        /// passed in, it splits into the head line and one continuation ending in " Then".
        /// Operators at start give "If One _" and Indentation.Unit plus "AndAlso Two Then".
        /// Operators at end with implicit continuation give "If One AndAlso" and Indentation.Unit
        /// plus "Two Then".
        /// </summary>
        public static string PreviewVbControlStructure(bool breakControlStructures, bool logicalOpsAtStart, int minimumConditions, int minimumLineLength)
        {
            string sample = "If One AndAlso Two Then";
            List<string> lines = new List<string>() { sample };
            var savedBreak = BreakControlStructures;
            var savedLogicalOpsAtStart = BreakControlStructuresLogicalOpsAtStart;
            var savedMinimumConditions = BreakControlStructuresMinimumConditions;
            var savedMinimumLineLength = BreakControlStructuresMinimumLineLength;
            BreakControlStructures = breakControlStructures;
            BreakControlStructuresLogicalOpsAtStart = logicalOpsAtStart;
            BreakControlStructuresMinimumConditions = minimumConditions;
            BreakControlStructuresMinimumLineLength = minimumLineLength;
            BreakLongLine(ref sample, lines, 0);
            string result = sample;
            for (int i = 1; (i < lines.Count); i += 1)
            {
                result += ("\r\n" + lines[i]);
            }
            BreakControlStructures = savedBreak;
            BreakControlStructuresLogicalOpsAtStart = savedLogicalOpsAtStart;
            BreakControlStructuresMinimumConditions = savedMinimumConditions;
            BreakControlStructuresMinimumLineLength = savedMinimumLineLength;
            return result;
        }
        /// <summary>
        /// Runs the same save, override, break and restore sequence as the VB preview. It also
        /// swaps the first-condition, closing-parenthesis and indent-closing-parenthesis settings,
        /// giving seven saved values that are written back after the run.
        /// </summary>
        public static string PreviewPythonControlStructure(bool breakControlStructures, bool logicalOpsAtStart, bool firstConditionOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumConditions, int minimumLineLength)
        {
            string sample = "if condition1 and condition2:";
            List<string> lines = new List<string>() { sample };
            var savedBreak = BreakControlStructures;
            var savedLogicalOpsAtStart = BreakControlStructuresLogicalOpsAtStart;
            var savedFirstConditionOnNewLine = BreakControlStructuresFirstConditionOnNewLine;
            var savedClosingParenthesisOnNewLine = BreakControlStructuresClosingParenthesisOnNewLine;
            var savedIndentClosingParenthesis = BreakControlStructuresIndentClosingParenthesis;
            var savedMinimumConditions = BreakControlStructuresMinimumConditions;
            var savedMinimumLineLength = BreakControlStructuresMinimumLineLength;
            BreakControlStructures = breakControlStructures;
            BreakControlStructuresLogicalOpsAtStart = logicalOpsAtStart;
            BreakControlStructuresFirstConditionOnNewLine = firstConditionOnNewLine;
            BreakControlStructuresClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
            BreakControlStructuresIndentClosingParenthesis = indentClosingParenthesis;
            BreakControlStructuresMinimumConditions = minimumConditions;
            BreakControlStructuresMinimumLineLength = minimumLineLength;
            BreakLongLine(ref sample, lines, 0);
            string result = sample;
            for (int i = 1; (i < lines.Count); i += 1)
            {
                result += ("\r\n" + lines[i]);
            }
            BreakControlStructures = savedBreak;
            BreakControlStructuresLogicalOpsAtStart = savedLogicalOpsAtStart;
            BreakControlStructuresFirstConditionOnNewLine = savedFirstConditionOnNewLine;
            BreakControlStructuresClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
            BreakControlStructuresIndentClosingParenthesis = savedIndentClosingParenthesis;
            BreakControlStructuresMinimumConditions = savedMinimumConditions;
            BreakControlStructuresMinimumLineLength = savedMinimumLineLength;
            return result;
        }
        /// <summary>
        /// Same sequence as the Python preview, on an if line whose condition is in parentheses.
        /// The seven settings are restored in the order they were saved.
        /// </summary>
        public static string PreviewBraceControlStructure(bool breakControlStructures, bool logicalOpsAtStart, bool firstConditionOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumConditions, int minimumLineLength)
        {
            string sample = "if (condition1 && condition2)";
            List<string> lines = new List<string>() { sample };
            var savedBreak = BreakControlStructures;
            var savedLogicalOpsAtStart = BreakControlStructuresLogicalOpsAtStart;
            var savedFirstConditionOnNewLine = BreakControlStructuresFirstConditionOnNewLine;
            var savedClosingParenthesisOnNewLine = BreakControlStructuresClosingParenthesisOnNewLine;
            var savedIndentClosingParenthesis = BreakControlStructuresIndentClosingParenthesis;
            var savedMinimumConditions = BreakControlStructuresMinimumConditions;
            var savedMinimumLineLength = BreakControlStructuresMinimumLineLength;
            BreakControlStructures = breakControlStructures;
            BreakControlStructuresLogicalOpsAtStart = logicalOpsAtStart;
            BreakControlStructuresFirstConditionOnNewLine = firstConditionOnNewLine;
            BreakControlStructuresClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
            BreakControlStructuresIndentClosingParenthesis = indentClosingParenthesis;
            BreakControlStructuresMinimumConditions = minimumConditions;
            BreakControlStructuresMinimumLineLength = minimumLineLength;
            BreakLongLine(ref sample, lines, 0);
            string result = sample;
            for (int i = 1; (i < lines.Count); i += 1)
            {
                result += ("\r\n" + lines[i]);
            }
            BreakControlStructures = savedBreak;
            BreakControlStructuresLogicalOpsAtStart = savedLogicalOpsAtStart;
            BreakControlStructuresFirstConditionOnNewLine = savedFirstConditionOnNewLine;
            BreakControlStructuresClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
            BreakControlStructuresIndentClosingParenthesis = savedIndentClosingParenthesis;
            BreakControlStructuresMinimumConditions = savedMinimumConditions;
            BreakControlStructuresMinimumLineLength = savedMinimumLineLength;
            return result;
        }
        public static bool BreakMethodDeclarationsOnParameters
        {
            // Off by default. While it is false, BreakMethodDeclarationLine returns without
            // examining the line.
            get { return UserSettings.GetBool(BreakMethodDeclarationsOnParametersKey, false); }
            set  { UserSettings.SetBool(BreakMethodDeclarationsOnParametersKey, value); }
        }
        private const string BreakMethodDeclarationsOnParametersKey = "break_method_declarations_on_parameters";
        
        public static bool BreakMethodDeclarationsFirstItemOnNewLine
        {
            // The default is false: the first parameter stays on the head line after '('. True
            // moves it, along with all the others, onto continuation lines.
            get { return UserSettings.GetBool(BreakMethodDeclarationsFirstItemOnNewLineKey, false); }
            set  { UserSettings.SetBool(BreakMethodDeclarationsFirstItemOnNewLineKey, value); }
        }
        private const string BreakMethodDeclarationsFirstItemOnNewLineKey = "break_method_declarations_first_item_on_new_line";
        
        public static bool BreakMethodDeclarationsClosingParenthesisOnNewLine
        {
            // The default is false: ')' and the remainder follow the last entries. True puts them
            // on a line of their own.
            get { return UserSettings.GetBool(BreakMethodDeclarationsClosingParenthesisOnNewLineKey, false); }
            set  { UserSettings.SetBool(BreakMethodDeclarationsClosingParenthesisOnNewLineKey, value); }
        }
        private const string BreakMethodDeclarationsClosingParenthesisOnNewLineKey = "break_method_declarations_closing_parenthesis_on_new_line";
        
        public static bool BreakMethodDeclarationsIndentClosingParenthesis
        {
            // The default is true. It is consulted only when the closing parenthesis goes on its
            // own line, to choose between the indent plus one unit (two for Python in first-item
            // mode, the alignment for Python otherwise) and the bare indent.
            get { return UserSettings.GetBool(BreakMethodDeclarationsIndentClosingParenthesisKey, true); }
            set  { UserSettings.SetBool(BreakMethodDeclarationsIndentClosingParenthesisKey, value); }
        }
        private const string BreakMethodDeclarationsIndentClosingParenthesisKey = "break_method_declarations_indent_closing_parenthesis";
        
        public static int BreakMethodDeclarationsMaximumCharactersPerLine
        {
            get
            {
                // The default depends on the target: 20 for Python and 30 otherwise.
                // BreakMethodDeclarationLine uses the value twice: the whole line must be longer
                // than it before any break, and it caps the joined parameter text on each
                // continuation line, not counting indentation.
                if (App.TargetIsPython)
                    return UserSettings.GetInt(BreakMethodDeclarationsMaximumCharactersPerLineKey, 20);
                return UserSettings.GetInt(BreakMethodDeclarationsMaximumCharactersPerLineKey, 30);
            }
            set  { UserSettings.SetInt(BreakMethodDeclarationsMaximumCharactersPerLineKey, value); }
        }
        private const string BreakMethodDeclarationsMaximumCharactersPerLineKey = "break_method_declarations_maximum_characters_per_line";
        
        public static int BreakMethodDeclarationsMinimumItems
        {
            // The default is 2. A parameter list is broken only when it has more than one entry
            // and at least this many, so 0 and 1 behave like 2.
            get { return UserSettings.GetInt(BreakMethodDeclarationsMinimumItemsKey, 2); }
            set  { UserSettings.SetInt(BreakMethodDeclarationsMinimumItemsKey, value); }
        }
        private const string BreakMethodDeclarationsMinimumItemsKey = "break_method_declarations_minimum_items";
        /// <summary>
        /// Example for a target that is neither VB nor Python, with the limit at 30, the first item
        /// kept on the opening line and the closing parenthesis not on its own line. "void
        /// method(Foo parameterOne, Bar parameterTwo)" is 47 characters, so it becomes "void
        /// method(Foo parameterOne," followed by Indentation.Unit plus "Bar parameterTwo)". The new
        /// head is 29 characters, so the later call pass, which needs more than its limit, leaves
        /// it alone at the default of 30.
        /// </summary>
        public static string PreviewMethodDeclaration(bool breakOnParameters, bool firstItemOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumItems, int maximumCharactersPerLine)
        {
            string sample;
            if (App.TargetIsVB)
            {
                sample = "Sub method(parameterOne As Foo, parameterTwo As Bar)";
            }
            else if (App.TargetIsPython)
            {
                sample = "def method(parameterOne, parameterTwo):";
            }
            else
            {
                sample = "void method(Foo parameterOne, Bar parameterTwo)";
            }
            List<string> lines = new List<string>() { sample };
            var savedBreak = BreakMethodDeclarationsOnParameters;
            var savedFirstItemOnNewLine = BreakMethodDeclarationsFirstItemOnNewLine;
            var savedClosingParenthesisOnNewLine = BreakMethodDeclarationsClosingParenthesisOnNewLine;
            var savedIndentClosingParenthesis = BreakMethodDeclarationsIndentClosingParenthesis;
            var savedMinimumItems = BreakMethodDeclarationsMinimumItems;
            var savedMaximumCharactersPerLine = BreakMethodDeclarationsMaximumCharactersPerLine;
            BreakMethodDeclarationsOnParameters = breakOnParameters;
            BreakMethodDeclarationsFirstItemOnNewLine = firstItemOnNewLine;
            BreakMethodDeclarationsClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
            BreakMethodDeclarationsIndentClosingParenthesis = indentClosingParenthesis;
            BreakMethodDeclarationsMinimumItems = minimumItems;
            BreakMethodDeclarationsMaximumCharactersPerLine = maximumCharactersPerLine;
            BreakLongLine(ref sample, lines, 0);
            string result = sample;
            for (int i = 1; (i < lines.Count); i += 1)
            {
                result += ("\r\n" + lines[i]);
            }
            BreakMethodDeclarationsOnParameters = savedBreak;
            BreakMethodDeclarationsFirstItemOnNewLine = savedFirstItemOnNewLine;
            BreakMethodDeclarationsClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
            BreakMethodDeclarationsIndentClosingParenthesis = savedIndentClosingParenthesis;
            BreakMethodDeclarationsMinimumItems = savedMinimumItems;
            BreakMethodDeclarationsMaximumCharactersPerLine = savedMaximumCharactersPerLine;
            return result;
        }
        public static bool BreakMethodCallsOnArguments
        {
            // Off by default. While it is false, BreakMethodCallLine returns without examining the
            // line.
            get { return UserSettings.GetBool(BreakMethodCallsOnArgumentsKey, false); }
            set  { UserSettings.SetBool(BreakMethodCallsOnArgumentsKey, value); }
        }
        private const string BreakMethodCallsOnArgumentsKey = "break_method_calls_on_arguments";
        
        public static bool BreakMethodCallsFirstItemOnNewLine
        {
            // The default is false, keeping the first argument on the head line; true moves every
            // argument to continuation lines.
            get { return UserSettings.GetBool(BreakMethodCallsFirstItemOnNewLineKey, false); }
            set  { UserSettings.SetBool(BreakMethodCallsFirstItemOnNewLineKey, value); }
        }
        private const string BreakMethodCallsFirstItemOnNewLineKey = "break_method_calls_first_item_on_new_line";
        
        public static bool BreakMethodCallsClosingParenthesisOnNewLine
        {
            get { return UserSettings.GetBool(BreakMethodCallsClosingParenthesisOnNewLineKey, false); }
            set  { UserSettings.SetBool(BreakMethodCallsClosingParenthesisOnNewLineKey, value); }
        }
        private const string BreakMethodCallsClosingParenthesisOnNewLineKey = "break_method_calls_closing_parenthesis_on_new_line";
        
        public static bool BreakMethodCallsIndentClosingParenthesis
        {
            // The default is true. It is used only when ')' goes on its own line, choosing the
            // indent plus one unit over the bare indent.
            get { return UserSettings.GetBool(BreakMethodCallsIndentClosingParenthesisKey, true); }
            set  { UserSettings.SetBool(BreakMethodCallsIndentClosingParenthesisKey, value); }
        }
        private const string BreakMethodCallsIndentClosingParenthesisKey = "break_method_calls_indent_closing_parenthesis";
        
        public static int BreakMethodCallsMaximumCharactersPerLine
        {
            // Unlike the declaration limit, this default is 30 for every target. It gates the
            // whole line and caps the argument text on each continuation line.
            get { return UserSettings.GetInt(BreakMethodCallsMaximumCharactersPerLineKey, 30); }
            set  { UserSettings.SetInt(BreakMethodCallsMaximumCharactersPerLineKey, value); }
        }
        private const string BreakMethodCallsMaximumCharactersPerLineKey = "break_method_calls_maximum_characters_per_line";
        
        public static int BreakMethodCallsMinimumItems
        {
            // Uses the same rule as the declaration minimum: more than one entry and at least this
            // many.
            get { return UserSettings.GetInt(BreakMethodCallsMinimumItemsKey, 2); }
            set  { UserSettings.SetInt(BreakMethodCallsMinimumItemsKey, value); }
        }
        private const string BreakMethodCallsMinimumItemsKey = "break_method_calls_minimum_items";
        /// <summary>
        /// Example with the limit at 30 and the first item kept on the opening line. The sample
        /// "method(methodArgumentOne, methodArgumentTwo);" (45 characters) becomes
        /// "method(methodArgumentOne," followed by Indentation.Unit plus "methodArgumentTwo);". The
        /// ';' after ')' is carried over as the remainder.
        /// </summary>
        public static string PreviewMethodCall(bool breakOnArguments, bool firstItemOnNewLine, bool closingParenthesisOnNewLine, bool indentClosingParenthesis, int minimumItems, int maximumCharactersPerLine)
        {
            string sample;
            if (App.TargetIsVB || App.TargetIsPython)
            {
                sample = "method(methodArgumentOne, methodArgumentTwo)";
            }
            else
            {
                sample = "method(methodArgumentOne, methodArgumentTwo);";
            }
            List<string> lines = new List<string>() { sample };
            var savedBreak = BreakMethodCallsOnArguments;
            var savedFirstItemOnNewLine = BreakMethodCallsFirstItemOnNewLine;
            var savedClosingParenthesisOnNewLine = BreakMethodCallsClosingParenthesisOnNewLine;
            var savedIndentClosingParenthesis = BreakMethodCallsIndentClosingParenthesis;
            var savedMinimumItems = BreakMethodCallsMinimumItems;
            var savedMaximumCharactersPerLine = BreakMethodCallsMaximumCharactersPerLine;
            BreakMethodCallsOnArguments = breakOnArguments;
            BreakMethodCallsFirstItemOnNewLine = firstItemOnNewLine;
            BreakMethodCallsClosingParenthesisOnNewLine = closingParenthesisOnNewLine;
            BreakMethodCallsIndentClosingParenthesis = indentClosingParenthesis;
            BreakMethodCallsMinimumItems = minimumItems;
            BreakMethodCallsMaximumCharactersPerLine = maximumCharactersPerLine;
            BreakLongLine(ref sample, lines, 0);
            string result = sample;
            for (int i = 1; (i < lines.Count); i += 1)
            {
                result += ("\r\n" + lines[i]);
            }
            BreakMethodCallsOnArguments = savedBreak;
            BreakMethodCallsFirstItemOnNewLine = savedFirstItemOnNewLine;
            BreakMethodCallsClosingParenthesisOnNewLine = savedClosingParenthesisOnNewLine;
            BreakMethodCallsIndentClosingParenthesis = savedIndentClosingParenthesis;
            BreakMethodCallsMinimumItems = savedMinimumItems;
            BreakMethodCallsMaximumCharactersPerLine = savedMaximumCharactersPerLine;
            return result;
        }
        /// <summary>
        /// Order matters here. Each pass sees the line as the previous pass left it, and each
        /// inserts starting right after lineIndex. Lines that a later pass splits off the head
        /// therefore land directly below it and push an earlier pass's lines further down. Only the
        /// head line goes through the later passes; continuation lines already inserted do not.
        /// lineIndex must be the list position of line, since every insert is placed relative to
        /// it.
        /// </summary>
        internal static void BreakLongLine(ref string line, List<string> lines, int lineIndex)
        {
            // Computed from the line before any pass changes it, and shared by the declaration and
            // call passes. A Python "def" line is handled only as a declaration, never as a call.
            bool isPythonDefinition = (App.TargetIsPython && StringHelper.StartsWith(line.TrimStart(), "def "));
            BreakControlStructureLine(ref line, lines, lineIndex);
            BreakMethodDeclarationLine(ref line, lines, lineIndex, isPythonDefinition);
            BreakMethodCallLine(ref line, lines, lineIndex, isPythonDefinition);
            BreakStringConcatenationLine(ref line, lines, lineIndex);
        }
        /// <summary>
        /// Splits a VB If...Then, ElseIf...Then, Do While or Loop While line at its top-level
        /// AndAlso and OrElse operators. It strips a trailing " Then" first, then walks the
        /// operators left to right, collecting the head line and the middle pieces. The length and
        /// count limits then decide whether to commit. If they do, line becomes the head and the
        /// pieces plus the final condition are inserted after lineIndex; otherwise " Then" is put
        /// back.
        /// </summary>
        private static void BreakControlStructureLine(ref string line, List<string> lines, int lineIndex)
        {
            int insertIndex = lineIndex;
            if (BreakControlStructures)
            {
                // Measured on the full line, including any trailing " Then" and leading
                // indentation.
                bool isLongLine = (line.Length >= BreakControlStructuresMinimumLineLength);
                // With RequireBothConditions, a short line is rejected here. Without it, a short
                // line still goes on, because enough conditions alone can justify a break at the
                // commit test further down.
                if (((!BreakControlStructuresRequireBothConditions || isLongLine)))
                {
                    // A case-sensitive substring test made before the word search. Lines without
                    // either keyword's text are left untouched.
                    if ((line.Contains(VBKeywords.AndAlso) || line.Contains(VBKeywords.OrElse)))
                    {
                        // An If or ElseIf counts only when the line also ends in a space plus
                        // VBKeywords.Then. An If without that ending matches none of the three
                        // forms and is not split.
                        bool isIfStatement = ((StringHelper.StartsWithAt(line, 0, "If ", true, true) && StringHelper.EndsWith(line, (" " + VBKeywords.Then))) || (StringHelper.StartsWithAt(line, 0, "ElseIf ", true, true) && StringHelper.EndsWith(line, (" " + VBKeywords.Then))));
                        if (isIfStatement)
                        {
                            // Removing " Then" first keeps it out of the last condition. It is
                            // appended again either to the last inserted line or, when no break
                            // happens, to line itself.
                            line = line.Substring(0, (line.Length - (" " + VBKeywords.Then).Length));
                        }
                        // The loop forms are tested only when the line is not an If, and Do While
                        // is tested before Loop While. Their text is kept unchanged.
                        bool isDoWhile = (!isIfStatement && StringHelper.StartsWithAt(line, 0, "Do While ", true, true));
                        bool isLoopWhile = (!isIfStatement && !isDoWhile && StringHelper.StartsWithAt(line, 0, "Loop While ", true, true));
                        // Other lines that contain the operators, such as assignments or a plain
                        // While, fall through unchanged.
                        if ((isIfStatement || isDoWhile || isLoopWhile))
                        {
                            List<string> continuationLines = new List<string>();
                            // Walk state: previousPosition and previousOperator mark the last
                            // top-level operator handled. conditionCount starts at 1 for the
                            // condition before any operator. firstLine receives the head once a
                            // second condition is found, and position is where the next search
                            // begins.
                            int previousPosition = 0;
                            string previousOperator = "";
                            int conditionCount = 1;
                            string firstLine = "";
                            // Indent of the incoming line. Every inserted line starts with it plus
                            // one Indentation.Unit.
                            string indent = StringHelper.GetIndent(line);
                            int position = 0;
                            string foundOperator = "";
                            while (true)
                            {
                                // A cancelled run returns at once, before anything has been
                                // inserted into lines.
                                if (App.IsCancelled)
                                    return;
                                // Both operators are searched for as words, starting one past the
                                // last hit. The nearer one wins, and the loop ends when neither is
                                // found.
                                int andAlsoPosition = StringHelper.IndexOfWord(line, VBKeywords.AndAlso, (position + 1), true);
                                int orElsePosition = StringHelper.IndexOfWord(line, VBKeywords.OrElse, (position + 1), true);
                                if (((andAlsoPosition > -1) && ((((orElsePosition == -1)) || ((andAlsoPosition < orElsePosition))))))
                                {
                                    position = andAlsoPosition;
                                    foundOperator = VBKeywords.AndAlso;
                                }
                                else if (((orElsePosition > -1) && ((((andAlsoPosition == -1)) || ((orElsePosition < andAlsoPosition))))))
                                {
                                    position = orElsePosition;
                                    foundOperator = VBKeywords.OrElse;
                                }
                                else
                                {
                                    break;
                                }
                                // Operators inside brackets, as BracketHelper.GetNestingDepth
                                // reports them, are skipped. So "If f(a AndAlso b) OrElse c Then"
                                // is split only at OrElse. A skipped operator still advances
                                // position.
                                if (BracketHelper.GetNestingDepth(line, position) <= 0)
                                {
                                    conditionCount += 1;
                                    if (conditionCount == 2)
                                    {
                                        // Worked example, operators at start, empty indent. "If a
                                        // AndAlso b OrElse c Then" loses " Then". AndAlso at 5
                                        // gives the head "If a _". OrElse at 15 gives the piece
                                        // line[5..13], "AndAlso b", plus " _". The final condition
                                        // is the text from 15, "OrElse c", plus " Then". A line
                                        // that ends before an operator needs the explicit " _",
                                        // because VB allows implicit continuation after an
                                        // operator but not before one.
                                        if (BreakControlStructuresLogicalOpsAtStart)
                                        {
                                            firstLine = line.Substring(0, position).TrimEnd() + " _";
                                        }
                                        else
                                        {
                                            // Operators at end: the head runs through the
                                            // operator, "If a AndAlso" in the same example. It
                                            // gets " _" only when ImplicitLineContinuation is off.
                                            firstLine = line.Substring(0, (position + foundOperator.Length)) + (ImplicitLineContinuation ? "" : " _");
                                        }
                                    }
                                    else if (BreakControlStructuresLogicalOpsAtStart)
                                    {
                                        // Takes the piece from the previous operator up to the
                                        // character before this one. It therefore begins with the
                                        // previous operator and stops before the space that
                                        // precedes this operator.
                                        continuationLines.Add(indent + Indentation.Unit + line.Substring(previousPosition, position - previousPosition - 1).TrimEnd() + " _");
                                    }
                                    else
                                    {
                                        // Takes the piece from just after the previous operator
                                        // through this operator plus one character, then trims it.
                                        // In the example, " b OrElse " becomes "b OrElse".
                                        continuationLines.Add(indent + Indentation.Unit + line.Substring((previousPosition + previousOperator.Length), (1 + position + foundOperator.Length) - (previousPosition + previousOperator.Length)).TrimStart().TrimEnd() + (ImplicitLineContinuation ? "" : " _"));
                                    }
                                    // Only top-level operators update these markers, so a nested
                                    // operator never starts a piece.
                                    previousPosition = position;
                                    previousOperator = foundOperator;
                                }
                            }
                            // Commit test. With RequireBothConditions, the line must be long and
                            // have at least the minimum number of conditions. Without it, either a
                            // long line with at least two conditions or a line with the minimum
                            // number of conditions at any length qualifies. Example without it,
                            // minimum 3: a short line with two conditions stays whole, while a
                            // short line with three is broken.
                            if (((BreakControlStructuresRequireBothConditions && isLongLine && (conditionCount >= BreakControlStructuresMinimumConditions)) || (!BreakControlStructuresRequireBothConditions && ((isLongLine && (conditionCount > 1)) || (conditionCount >= BreakControlStructuresMinimumConditions)))))
                            {
                                // Pieces go in first, in their order, directly after lineIndex;
                                // the last condition follows them.
                                foreach (string continuationLine in continuationLines)
                                {
                                    insertIndex += 1;
                                    lines.Insert(insertIndex, continuationLine);
                                }
                                string lastLine;
                                // The last condition keeps the final operator at its start,
                                // "OrElse c". With operators at end, it is the trimmed text after
                                // the final operator, "c".
                                if (BreakControlStructuresLogicalOpsAtStart)
                                {
                                    lastLine = (indent + Indentation.Unit + line.Substring(previousPosition));
                                }
                                else
                                {
                                    lastLine = (indent + Indentation.Unit + line.Substring((previousPosition + foundOperator.Length)).TrimStart().TrimEnd());
                                }
                                // The " Then" removed earlier returns on the last line, not on the
                                // head.
                                if (isIfStatement)
                                {
                                    lastLine = (lastLine + " " + VBKeywords.Then);
                                }
                                // line now holds only the head, and the caller's list has received
                                // the rest.
                                line = firstLine;
                                insertIndex += 1;
                                lines.Insert(insertIndex, lastLine);
                            }
                            else if (isIfStatement)
                            {
                                // No break: the line is restored exactly as it came in.
                                line = (line + " " + VBKeywords.Then);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Splits the parameter lists of declarations. For each '(' found by
        /// StringHelper.IndexOfCode, the bracketed text is split on commas. If it qualifies, its
        /// entries are packed greedily onto continuation lines, leaving line ending either at '('
        /// or after the first parameter and its comma.
        /// </summary>
        private static void BreakMethodDeclarationLine(ref string line, List<string> lines, int lineIndex, bool isPythonDefinition)
        {
            // The length gate is checked once, on the line as the control pass left it. Later
            // changes to line inside the loop do not re-test it.
            if (((BreakMethodDeclarationsOnParameters && ((line.Length > BreakMethodDeclarationsMaximumCharactersPerLine)))))
            {
                int openPosition = -1;
                // The search resumes one past the last '(' in the current line, which may have
                // been cut down by then. In first-item mode the line ends right at that '(', so no
                // further '(' remains.
                while ((openPosition = StringHelper.IndexOfCode(line, '(', (openPosition + 1))) > -1)
                {
                    if (App.IsCancelled)
                        return;
                    // insertIndex restarts at lineIndex for each bracket. Lines from a later
                    // bracket therefore go directly below the head, above those from an earlier
                    // one.
                    int insertIndex = lineIndex;
                    int closePosition = BracketHelper.FindClosingBracket(line, openPosition);
                    if (closePosition > -1)
                    {
                        string parameterText = BracketHelper.GetContents(line, openPosition, closePosition);
                        if (parameterText.Length > 0)
                        {
                            string[] parameters = StringHelper.Split(parameterText, ',', false);
                            // Python lines qualify only when they start with "def ". Other targets
                            // qualify when IsParameterDeclaration accepts the first entry; the
                            // call pass uses the opposite test.
                            if ((isPythonDefinition || (!App.TargetIsPython && IsParameterDeclaration(parameters[0]))))
                            {
                                if (((parameters.Length > 1) && ((parameters.Length >= BreakMethodDeclarationsMinimumItems))))
                                {
                                    // indent is taken from the line as it is now, after any
                                    // control-structure rewrite.
                                    string indent = StringHelper.GetIndent(line);
                                    // remainder is whatever follows the closing ')', such as ':'
                                    // after a Python def. It is appended after the new ')'.
                                    string remainder = line.Substring((closePosition + 1));
                                    if (BreakMethodDeclarationsFirstItemOnNewLine)
                                    {
                                        // First-item mode: the head keeps only the text through
                                        // '(', and every parameter moves to continuation lines.
                                        line = line.Substring(0, (openPosition + 1));
                                        string currentLine = "";
                                        for (int i = 0; (i < parameters.Length); i += 1)
                                        {
                                            if (((currentLine.Length > 0)))
                                            {
                                                currentLine += ", ";
                                            }
                                            currentLine += parameters[i].Trim();
                                            // Greedy packing. A continuation line is emitted after
                                            // the last entry, or when adding ", " and the next
                                            // trimmed entry would go over the maximum. A single
                                            // entry longer than the maximum still gets a line to
                                            // itself.
                                            if ((((i + 1) >= parameters.Length) || (((currentLine + ", " + parameters[(i + 1)].Trim()).Length) > BreakMethodDeclarationsMaximumCharactersPerLine)))
                                            {
                                                insertIndex += 1;
                                                // The last line closes the list. It holds either the
                                                // entries plus ')' and the remainder, or, with
                                                // ClosingParenthesisOnNewLine, the entries alone
                                                // followed by a separate ')' line whose indent
                                                // depends on IndentClosingParenthesis.
                                                if (((i == (parameters.Length - 1))))
                                                {
                                                    if (BreakMethodDeclarationsClosingParenthesisOnNewLine)
                                                    {
                                                        // Python declarations in this mode use two
                                                        // indentation units for both the entries and an
                                                        // indented ')'; other targets use one.
                                                        if (App.TargetIsPython)
                                                        {
                                                            lines.Insert(insertIndex, (indent + Indentation.Unit + Indentation.Unit + currentLine));
                                                        }
                                                        else
                                                        {
                                                            lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine));
                                                        }
                                                        insertIndex += 1;
                                                        if (BreakMethodDeclarationsIndentClosingParenthesis)
                                                        {
                                                            if (App.TargetIsPython)
                                                            {
                                                                lines.Insert(insertIndex, (indent + Indentation.Unit + Indentation.Unit + ")" + remainder));
                                                            }
                                                            else
                                                            {
                                                                lines.Insert(insertIndex, (indent + Indentation.Unit + ")" + remainder));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lines.Insert(insertIndex, (indent + ")" + remainder));
                                                        }
                                                    }
                                                    else if (App.TargetIsPython)
                                                    {
                                                        lines.Insert(insertIndex, (indent + Indentation.Unit + Indentation.Unit + currentLine + ")" + remainder));
                                                    }
                                                    else
                                                    {
                                                        lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ")" + remainder));
                                                    }
                                                }
                                                else if (App.TargetIsPython)
                                                {
                                                    // Lines that are not last end with ',', because the
                                                    // commas the entries were split on are re-added only
                                                    // between entries on the same line.
                                                    lines.Insert(insertIndex, (indent + Indentation.Unit + Indentation.Unit + currentLine + ","));
                                                }
                                                else
                                                {
                                                    lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ","));
                                                }
                                                // currentLine is cleared only when more entries
                                                // follow; after the last entry the loop ends anyway.
                                                if (((i + 1) < parameters.Length))
                                                {
                                                    currentLine = "";
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        string alignment;
                                        if (App.TargetIsPython)
                                        {
                                            // In Python, continuation lines start with alignment
                                            // instead of the indent: a width counted from the
                                            // start of the line through '(', original indentation
                                            // included, for example 11 for "def method(". Other
                                            // targets use the indent plus one Indentation.Unit.
                                            alignment = StringHelper.Repeat(line.Substring(0, (openPosition + 1)).Length, " ");
                                        }
                                        else
                                        {
                                            alignment = "";
                                        }
                                        // The head becomes everything through '(' plus the trimmed
                                        // first entry and ','. The loop then starts from the
                                        // second entry.
                                        line = (line.Substring(0, (openPosition + 1)) + parameters[0].Trim() + ",");
                                        string currentLine = "";
                                        for (int i = 1; (i < parameters.Length); i += 1)
                                        {
                                            if (((currentLine.Length > 0)))
                                            {
                                                currentLine += ", ";
                                            }
                                            currentLine += parameters[i].Trim();
                                            // Uses the same greedy packing as first-item mode,
                                            // measured on the entry text only.
                                            if ((((i + 1) >= parameters.Length) || (((currentLine + ", " + parameters[(i + 1)].Trim()).Length) > BreakMethodDeclarationsMaximumCharactersPerLine)))
                                            {
                                                insertIndex += 1;
                                                if (((i == (parameters.Length - 1))))
                                                {
                                                    if (BreakMethodDeclarationsClosingParenthesisOnNewLine)
                                                    {
                                                        if (App.TargetIsPython)
                                                        {
                                                            lines.Insert(insertIndex, (alignment + currentLine));
                                                        }
                                                        else
                                                        {
                                                            lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine));
                                                        }
                                                        insertIndex += 1;
                                                        if (BreakMethodDeclarationsIndentClosingParenthesis)
                                                        {
                                                            if (App.TargetIsPython)
                                                            {
                                                                lines.Insert(insertIndex, (alignment + ")" + remainder));
                                                            }
                                                            else
                                                            {
                                                                lines.Insert(insertIndex, (indent + Indentation.Unit + ")" + remainder));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lines.Insert(insertIndex, (indent + ")" + remainder));
                                                        }
                                                    }
                                                    else if (App.TargetIsPython)
                                                    {
                                                        lines.Insert(insertIndex, (alignment + currentLine + ")" + remainder));
                                                    }
                                                    else
                                                    {
                                                        lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ")" + remainder));
                                                    }
                                                }
                                                else if (App.TargetIsPython)
                                                {
                                                    lines.Insert(insertIndex, (alignment + currentLine + ","));
                                                }
                                                else
                                                {
                                                    lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ","));
                                                }
                                                if (((i + 1) < parameters.Length))
                                                {
                                                    currentLine = "";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors BreakMethodDeclarationLine for argument lists, with the opposite qualifying test
        /// and no Python-specific layout. Every continuation line, and an indented ')', uses the
        /// indent plus one Indentation.Unit.
        /// </summary>
        private static void BreakMethodCallLine(ref string line, List<string> lines, int lineIndex, bool isPythonDefinition)
        {
            // Gated once, on the line as the declaration pass left it. A declaration already cut
            // below this limit is not split again here.
            if (((BreakMethodCallsOnArguments && ((line.Length > BreakMethodCallsMaximumCharactersPerLine)))))
            {
                int openPosition = -1;
                while ((openPosition = StringHelper.IndexOfCode(line, '(', (openPosition + 1))) > -1)
                {
                    if (App.IsCancelled)
                        return;
                    int insertIndex = lineIndex;
                    int closePosition = BracketHelper.FindClosingBracket(line, openPosition);
                    if (closePosition > -1)
                    {
                        string argumentText = BracketHelper.GetContents(line, openPosition, closePosition);
                        if (argumentText.Length > 0)
                        {
                            string[] arguments = StringHelper.Split(argumentText, ',', false);
                            // && binds tighter than ||. Python lines qualify unless they are "def"
                            // lines; other targets qualify when the first argument is not a
                            // parameter declaration.
                            if (((App.TargetIsPython && !isPythonDefinition || !App.TargetIsPython && !IsParameterDeclaration(arguments[0]))))
                            {
                                if (((arguments.Length > 1) && ((arguments.Length >= BreakMethodCallsMinimumItems))))
                                {
                                    string indent = StringHelper.GetIndent(line);
                                    string remainder = line.Substring((closePosition + 1));
                                    // First-item mode: the head ends at '(' and all arguments move
                                    // to continuation lines.
                                    if (BreakMethodCallsFirstItemOnNewLine)
                                    {
                                        line = line.Substring(0, (openPosition + 1));
                                        string currentLine = "";
                                        for (int i = 0; (i < arguments.Length); i += 1)
                                        {
                                            if (((currentLine.Length > 0)))
                                            {
                                                currentLine += ", ";
                                            }
                                            currentLine += arguments[i].Trim();
                                            if ((((i + 1) >= arguments.Length) || (((currentLine + ", " + arguments[(i + 1)].Trim()).Length) > BreakMethodCallsMaximumCharactersPerLine)))
                                            {
                                                insertIndex += 1;
                                                if (((i == (arguments.Length - 1))))
                                                {
                                                    if (BreakMethodCallsClosingParenthesisOnNewLine)
                                                    {
                                                        lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine));
                                                        insertIndex += 1;
                                                        if (BreakMethodCallsIndentClosingParenthesis)
                                                        {
                                                            lines.Insert(insertIndex, (indent + Indentation.Unit + ")" + remainder));
                                                        }
                                                        else
                                                        {
                                                            lines.Insert(insertIndex, (indent + ")" + remainder));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without ClosingParenthesisOnNewLine, the last
                                                        // entries, ')' and the remainder share one line, as
                                                        // in "methodArgumentTwo);" in the preview sample.
                                                        lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ")" + remainder));
                                                    }
                                                }
                                                else
                                                {
                                                    lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ","));
                                                }
                                                if (((i + 1) < arguments.Length))
                                                {
                                                    currentLine = "";
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Default mode: the first argument and its comma stay on
                                        // the head line.
                                        line = (line.Substring(0, (openPosition + 1)) + arguments[0].Trim() + ",");
                                        string currentLine = "";
                                        for (int i = 1; (i < arguments.Length); i += 1)
                                        {
                                            if (((currentLine.Length > 0)))
                                            {
                                                currentLine += ", ";
                                            }
                                            currentLine += arguments[i].Trim();
                                            if ((((i + 1) >= arguments.Length) || (((currentLine + ", " + arguments[(i + 1)].Trim()).Length) > BreakMethodCallsMaximumCharactersPerLine)))
                                            {
                                                insertIndex += 1;
                                                if (((i == (arguments.Length - 1))))
                                                {
                                                    if (BreakMethodCallsClosingParenthesisOnNewLine)
                                                    {
                                                        lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine));
                                                        insertIndex += 1;
                                                        if (BreakMethodCallsIndentClosingParenthesis)
                                                        {
                                                            lines.Insert(insertIndex, (indent + Indentation.Unit + ")" + remainder));
                                                        }
                                                        else
                                                        {
                                                            lines.Insert(insertIndex, (indent + ")" + remainder));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ")" + remainder));
                                                    }
                                                }
                                                else
                                                {
                                                    lines.Insert(insertIndex, (indent + Indentation.Unit + currentLine + ","));
                                                }
                                                if (((i + 1) < arguments.Length))
                                                {
                                                    currentLine = "";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Splits a line between string literals joined by '&amp;'. Unlike the other passes, it
        /// inserts nothing into lines. Each break is written into line itself as CRLF followed by
        /// the indent, one Indentation.Unit and the rest, so the caller gets back one string with
        /// embedded line ends. Only '&amp;' is searched for.
        /// </summary>
        private static void BreakStringConcatenationLine(ref string line, List<string> lines, int lineIndex)
        {
            // Gated on >= BreakStringConcatenationMinimumLineLength, checked once before any
            // split.
            if (((BreakStringConcatenation && ((line.Length >= BreakStringConcatenationMinimumLineLength)))))
            {
                // Starting at 0 and searching from position + 1 means a '&' in the first column is
                // never considered; the loop also stops if IndexOfCode returns 0.
                int ampersandPosition = 0;
                while ((ampersandPosition = StringHelper.IndexOfCode(line, '&', (ampersandPosition + 1))) > 0)
                {
                    if (App.IsCancelled)
                        return;
                    // A '&' in the last column has nothing after it to move, so the search ends
                    // there.
                    if (((ampersandPosition + 1) >= line.Length))
                    {
                        break;
                    }
                    // Splits only where the characters StringHelper reports on both sides of the
                    // '&' are '"', that is, between two literals. A '&' joining a variable and a
                    // literal stays on its line.
                    if (((StringHelper.NextChar(line, (ampersandPosition + 1)) == '"') && ((StringHelper.PreviousChar(line, (ampersandPosition - 1)) == '"'))))
                    {
                        string rest;
                        // Operator at start: the head is trimmed and ends with " _", since the
                        // next line opens with the operator, and rest begins with the '&'.
                        if (BreakStringConcatenationOperatorAtStart)
                        {
                            rest = line.Substring(ampersandPosition);
                            line = line.Substring(0, ampersandPosition).TrimEnd();
                            line += " _";
                        }
                        else
                        {
                            // Operator at end: the head keeps the '&', and rest is trimmed, with
                            // no " _" added.
                            rest = line.Substring((ampersandPosition + 1)).TrimStart();
                            line = line.Substring(0, (ampersandPosition + 1));
                        }
                        // GetIndent reads the start of the accumulated string. Every later piece
                        // therefore gets the first line's indent plus one unit, not a growing
                        // indent.
                        string indent = StringHelper.GetIndent(line);
                        // Example with operator at start and an empty indent: test = "literal1" &
                        // "literal2" becomes test = "literal1" _ then CRLF, Indentation.Unit and &
                        // "literal2", assuming NormalizeLine leaves that text as it is.
                        line = (line + "\r\n" + StringHelper.NormalizeLine((indent + Indentation.Unit + rest)));
                        // Finds the '&' just handled again in the rebuilt string, searching from
                        // its old index. With operator at end it is still at that index. With
                        // operator at start it has moved past the added " _", the CRLF and the
                        // indent. The next search begins one beyond it.
                        ampersandPosition = line.IndexOf('&', ampersandPosition);
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether one list entry is a typed parameter declaration rather than an argument.
        /// For VB, it is one when it contains " As ". For other targets, the entry must end in a
        /// name preceded by type text that is a plain identifier once C++ '*' and '&amp;' suffixes,
        /// a trailing [..] and a trailing &lt;..&gt; are removed.
        /// </summary>
        private static bool IsParameterDeclaration(string text)
        {
            if (App.TargetIsVB)
            {
                // The search ignores case, so "x as Integer" also counts as a declaration.
                return ((StringHelper.IndexOfIgnoreCase(text, " As ") > -1));
            }
            // Examples, taking the helpers' reported words: "Foo parameterOne" leaves type text
            // "Foo" and gives true. "List<int> items" reduces "List<int>" to "List" and gives
            // true. "methodArgumentOne" alone fails the length test and gives false. "a + b"
            // leaves "a +", which is not an identifier, and gives false.
            string lastIdentifier = IdentifierHelper.GetWordBefore(text, -1);
            // The last word must be non-empty, shorter than the whole entry, and equal to what
            // GetQualifiedWordBefore reports for the same end.
            if (lastIdentifier.Length > 0 && lastIdentifier.Length < text.Length && lastIdentifier == IdentifierHelper.GetQualifiedWordBefore(text, -1))
            {
                // The name's position is found again with IndexOfWord, and everything before it,
                // trimmed, becomes the type text.
                int position = StringHelper.IndexOfWord(text, lastIdentifier);
                string typeText = text.Substring(0, position).TrimEnd();
                if (App.TargetIsCPlusPlus)
                {
                    // C++ only: pointer and reference markers and spaces are stripped from the
                    // end, so "char * name" checks "char".
                    typeText = typeText.TrimEnd(new char[] { '*', '&', ' ' });
                }
                // Array brackets are removed before angle brackets, so "List<int>[] xs" goes to
                // "List<int>" and then to "List". An opening bracket at index 0 leaves the text as
                // it is.
                if (StringHelper.EndsWith(typeText, ']'))
                {
                    int openPosition = BracketHelper.FindOpeningBracket(typeText, (typeText.Length - 1));
                    if (openPosition > 0)
                    {
                        typeText = typeText.Substring(0, openPosition).TrimEnd();
                    }
                }
                // Generic arguments are dropped the same way, using FindOpeningAngle from the last
                // '>'.
                if (StringHelper.EndsWith(typeText, '>'))
                {
                    int openPosition = BracketHelper.FindOpeningAngle(typeText, (typeText.Length - 1));
                    if (openPosition > 0)
                    {
                        typeText = typeText.Substring(0, openPosition).TrimEnd();
                    }
                }
                // Whatever is left must be a single identifier; any other text, such as "a +",
                // makes the entry count as an argument.
                return IdentifierHelper.IsIdentifier(typeText);
            }
            return false;
        }
        public static bool ImplicitLineContinuation
        {
            // The default is true. The control-structure pass reads it in operators-at-end mode:
            // when true, head lines and pieces ending in AndAlso or OrElse get no " _".
            get { return UserSettings.GetBool(ImplicitLineContinuationKey, true); }
            set  { UserSettings.SetBool(ImplicitLineContinuationKey, value); }
        }
        private const string ImplicitLineContinuationKey = "implicit_line_continuation";
        
        /// <summary>
        /// From here to the end, the properties have no logic of their own. Each getter reads a
        /// bool under its key with the default written in it, and each setter stores the value
        /// unchanged.
        /// </summary>
        public static bool IndentQueryOnNewLine
        {
            get { return UserSettings.GetBool(IndentQueryOnNewLineKey, true); }
            set  { UserSettings.SetBool(IndentQueryOnNewLineKey, value); }
        }
        private const string IndentQueryOnNewLineKey = "indent_query_on_new_line";
        
        public static bool PlaceQueryClausesOnNewLines
        {
            get { return UserSettings.GetBool(PlaceQueryClausesOnNewLinesKey, true); }
            set  { UserSettings.SetBool(PlaceQueryClausesOnNewLinesKey, value); }
        }
        private const string PlaceQueryClausesOnNewLinesKey = "place_query_clauses_on_new_lines";
        
        public static bool ArrayBoundsOnType
        {
            get { return UserSettings.GetBool(ArrayBoundsOnTypeKey, false); }
            set  { UserSettings.SetBool(ArrayBoundsOnTypeKey, value); }
        }
        private const string ArrayBoundsOnTypeKey = "array_bounds_on_type";
        
        public static bool ArraySuffixAfterType
        {
            get { return UserSettings.GetBool(ArraySuffixAfterTypeKey, false); }
            set  { UserSettings.SetBool(ArraySuffixAfterTypeKey, value); }
        }
        private const string ArraySuffixAfterTypeKey = "array_suffix_after_type";
        
        public static bool UseRootNamespace
        {
            get { return UserSettings.GetBool(UseRootNamespaceKey, false); }
            set  { UserSettings.SetBool(UseRootNamespaceKey, value); }
        }
        private const string UseRootNamespaceKey = "use_root_namespace";
        
        public static bool JoinContinuedLines
        {
            get { return UserSettings.GetBool(JoinContinuedLinesKey, false); }
            set  { UserSettings.SetBool(JoinContinuedLinesKey, value); }
        }
        private const string JoinContinuedLinesKey = "join_continued_lines";
        
        public static bool SimplifyNames
        {
            get { return UserSettings.GetBool(SimplifyNamesKey, false); }
            set  { UserSettings.SetBool(SimplifyNamesKey, value); }
        }
        private const string SimplifyNamesKey = "simplify_names";
        
        public static bool RemoveThisQualifier
        {
            get { return UserSettings.GetBool(RemoveThisQualifierKey, false); }
            set  { UserSettings.SetBool(RemoveThisQualifierKey, value); }
        }
        private const string RemoveThisQualifierKey = "remove_this_qualifier";
        
        public static bool UseShortCircuitOperators
        {
            get { return UserSettings.GetBool(UseShortCircuitOperatorsKey, true); }
            set  { UserSettings.SetBool(UseShortCircuitOperatorsKey, value); }
        }
        private const string UseShortCircuitOperatorsKey = "use_short_circuit_operators";
        
        public static bool UseTypeInference
        {
            get { return UserSettings.GetBool(UseTypeInferenceKey, true); }
            set  { UserSettings.SetBool(UseTypeInferenceKey, value); }
        }
        private const string UseTypeInferenceKey = "use_type_inference";
        
        public static bool UseProjectSettings
        {
            get { return UserSettings.GetBool(UseProjectSettingsKey, true); }
            set  { UserSettings.SetBool(UseProjectSettingsKey, value); }
        }
        private const string UseProjectSettingsKey = "use_project_settings";
        
        public static bool UseBaseFrameworkConversions
        {
            get { return UserSettings.GetBool(UseBaseFrameworkConversionsKey, true); }
            set  { UserSettings.SetBool(UseBaseFrameworkConversionsKey, value); }
        }
        private const string UseBaseFrameworkConversionsKey = "use_base_framework_conversions";
        
        public static bool VBNETPropertiesShouldExcludeParentheses
        {
            get { return UserSettings.GetBool(VBNETPropertiesShouldExcludeParenthesesKey, false); }
            set  { UserSettings.SetBool(VBNETPropertiesShouldExcludeParenthesesKey, value); }
        }
        private const string VBNETPropertiesShouldExcludeParenthesesKey = "vbnet_properties_should_exclude_parentheses";
        
        public static bool UseNullableShorthand
        {
            get { return UserSettings.GetBool(UseNullableShorthandKey, true); }
            set  { UserSettings.SetBool(UseNullableShorthandKey, value); }
        }
        private const string UseNullableShorthandKey = "use_nullable_shorthand";
        
        public static bool ConvertConvertMethodsToCasts
        {
            get { return UserSettings.GetBool(ConvertConvertMethodsToCastsKey, false); }
            set  { UserSettings.SetBool(ConvertConvertMethodsToCastsKey, value); }
        }
        private const string ConvertConvertMethodsToCastsKey = "convert_convert_methods_to_casts";
        
        public static bool ConvertParseMethodsToCasts
        {
            get { return UserSettings.GetBool(ConvertParseMethodsToCastsKey, false); }
            set  { UserSettings.SetBool(ConvertParseMethodsToCastsKey, value); }
        }
        private const string ConvertParseMethodsToCastsKey = "convert_parse_methods_to_casts";
        
        public static bool RemoveEmptyConstructorParentheses
        {
            get { return UserSettings.GetBool(RemoveEmptyConstructorParenthesesKey, false); }
            set  { UserSettings.SetBool(RemoveEmptyConstructorParenthesesKey, value); }
        }
        private const string RemoveEmptyConstructorParenthesesKey = "remove_empty_constructor_parentheses";
        
        public static bool CombineSingleStatementIfBlocks
        {
            get { return UserSettings.GetBool(CombineSingleStatementIfBlocksKey, false); }
            set  { UserSettings.SetBool(CombineSingleStatementIfBlocksKey, value); }
        }
        private const string CombineSingleStatementIfBlocksKey = "combine_single_statement_if_blocks";
        
        public static bool OmitNewForArrayInitializers
        {
            get { return UserSettings.GetBool(OmitNewForArrayInitializersKey, false); }
            set  { UserSettings.SetBool(OmitNewForArrayInitializersKey, value); }
        }
        private const string OmitNewForArrayInitializersKey = "omit_new_for_array_initializers";
        
        public static bool AllowNewArrayZeroLength
        {
            get { return UserSettings.GetBool(AllowNewArrayZeroLengthKey, false); }
            set  { UserSettings.SetBool(AllowNewArrayZeroLengthKey, value); }
        }
        private const string AllowNewArrayZeroLengthKey = "allow_new_array_zero_length";
        
        public static bool CStyleNullableUnsupported
        {
            get { return UserSettings.GetBool(CStyleNullableUnsupportedKey, false); }
            set  { UserSettings.SetBool(CStyleNullableUnsupportedKey, value); }
        }
        private const string CStyleNullableUnsupportedKey = "c_style_nullable_unsupported";
        
        public static bool UseAsNewSyntax
        {
            get { return UserSettings.GetBool(UseAsNewSyntaxKey, true); }
            set  { UserSettings.SetBool(UseAsNewSyntaxKey, value); }
        }
        private const string UseAsNewSyntaxKey = "use_as_new_syntax";
        
        public static bool IncludeOptionInferOn
        {
            get { return UserSettings.GetBool(IncludeOptionInferOnKey, false); }
            set  { UserSettings.SetBool(IncludeOptionInferOnKey, value); }
        }
        private const string IncludeOptionInferOnKey = "include_option_infer_on";
        
        public static bool IncludeOptionStrictOff
        {
            get { return UserSettings.GetBool(IncludeOptionStrictOffKey, false); }
            set  { UserSettings.SetBool(IncludeOptionStrictOffKey, value); }
        }
        private const string IncludeOptionStrictOffKey = "include_option_strict_off";
        
        public static bool IntelliSense3
        {
            get { return UserSettings.GetBool(IntelliSense3Key, false); }
            set  { UserSettings.SetBool(IntelliSense3Key, value); }
        }
        private const string IntelliSense3Key = "intellisense3";
        
        public static bool StyleCopFriend
        {
            get { return UserSettings.GetBool(StyleCopFriendKey, false); }
            set  { UserSettings.SetBool(StyleCopFriendKey, value); }
        }
        private const string StyleCopFriendKey = "stylecop_friend";
        
        public static bool AddHandlesClauses
        {
            get { return UserSettings.GetBool(AddHandlesClausesKey, true); }
            set  { UserSettings.SetBool(AddHandlesClausesKey, value); }
        }
        private const string AddHandlesClausesKey = "add_handles_clauses";
        
        public static bool GuardHandleCreated
        {
            get { return UserSettings.GetBool(GuardHandleCreatedKey, false); }
            set  { UserSettings.SetBool(GuardHandleCreatedKey, value); }
        }
        private const string GuardHandleCreatedKey = "guard_handle_created";
        
        public static bool OmitByVal
        {
            get { return UserSettings.GetBool(OmitByValKey, true); }
            set  { UserSettings.SetBool(OmitByValKey, value); }
        }
        private const string OmitByValKey = "omit_byval";
        
        public static bool BlankLineAfterLoop
        {
            get { return UserSettings.GetBool(BlankLineAfterLoopKey, false); }
            set  { UserSettings.SetBool(BlankLineAfterLoopKey, value); }
        }
        private const string BlankLineAfterLoopKey = "blank_line_after_loop";
        
        public static bool AddMissingUsingsOnConversion
        {
            get { return UserSettings.GetBool(AddMissingUsingsOnConversionKey, true); }
            set  { UserSettings.SetBool(AddMissingUsingsOnConversionKey, value); }
        }
        private const string AddMissingUsingsOnConversionKey = "add_missing_usings_on_conversion";
        
        public static bool RemoveIntegerChecks
        {
            get { return UserSettings.GetBool(RemoveIntegerChecksKey, true); }
            set  { UserSettings.SetBool(RemoveIntegerChecksKey, value); }
        }
        private const string RemoveIntegerChecksKey = "remove_integer_checks";
        
        public static bool RemoveXamlProjectClassNamespaces
        {
            get { return UserSettings.GetBool(RemoveXamlProjectClassNamespacesKey, false); }
            set  { UserSettings.SetBool(RemoveXamlProjectClassNamespacesKey, value); }
        }
        private const string RemoveXamlProjectClassNamespacesKey = "remove_xaml_project_class_namespaces";
        
        public static bool AddRelativePath
        {
            get { return UserSettings.GetBool(AddRelativePathKey, true); }
            set  { UserSettings.SetBool(AddRelativePathKey, value); }
        }
        private const string AddRelativePathKey = "add_relative_path";
        
        public static bool CopyWebRuntime
        {
            get { return UserSettings.GetBool(CopyWebRuntimeKey, false); }
            set  { UserSettings.SetBool(CopyWebRuntimeKey, value); }
        }
        private const string CopyWebRuntimeKey = "copy_web_runtime";
        
        public static bool ConvertXaml
        {
            get { return UserSettings.GetBool(ConvertXamlKey, true); }
            set  { UserSettings.SetBool(ConvertXamlKey, value); }
        }
        private const string ConvertXamlKey = "convert_xaml";
        
        // "Next i" rather than a bare "Next" closing a For loop
        public static bool IncludeVariableInNext
        {
            get { return UserSettings.GetBool(IncludeVariableInNextKey, false); }
            set  { UserSettings.SetBool(IncludeVariableInNextKey, value); }
        }
        private const string IncludeVariableInNextKey = "include_variable_in_next";
        
        // a blank line before the closing line of a block ("End If", "Next", ...)
        public static bool BlankLineBeforeBlockEnd
        {
            get { return UserSettings.GetBool(BlankLineBeforeBlockEndKey, false); }
            set  { UserSettings.SetBool(BlankLineBeforeBlockEndKey, value); }
        }
        private const string BlankLineBeforeBlockEndKey = "blank_line_before_block_end";
        
        // a property setter written with its parameter: "Set(value As T)"
        public static bool ExplicitSetterParameter
        {
            get { return UserSettings.GetBool(ExplicitSetterParameterKey, true); }
            set  { UserSettings.SetBool(ExplicitSetterParameterKey, value); }
        }
        private const string ExplicitSetterParameterKey = "explicit_setter_parameter";
        
        // a static class converted to a VB Module rather than a NotInheritable Class
        public static bool ConvertStaticClassesToModules
        {
            get { return UserSettings.GetBool(ConvertStaticClassesToModulesKey, true); }
            set  { UserSettings.SetBool(ConvertStaticClassesToModulesKey, value); }
        }
        private const string ConvertStaticClassesToModulesKey = "convert_static_classes_to_modules";
        
        // calls of an indexer's accessor method ("get_Item(...)") kept as written rather than made "Item(...)"
        public static bool KeepGetItem
        {
            get { return UserSettings.GetBool(KeepGetItemKey, false); }
            set  { UserSettings.SetBool(KeepGetItemKey, value); }
        }
        private const string KeepGetItemKey = "keep_get_item";
        
        // a char escape ('\n', '\t', ...) converted to a ChrW call ("ChrW(10)") rather than a ControlChars constant
        public static bool UseChrWForChars
        {
            get { return UserSettings.GetBool(UseChrWForCharsKey, false); }
            set  { UserSettings.SetBool(UseChrWForCharsKey, value); }
        }
        private const string UseChrWForCharsKey = "use_chrw_for_chars";
        
        /// <summary>
        /// Built once, during type initialization, from App.ProductName in upper case. NoteMessage,
        /// WarningMessage and TaskMessage pass these as their getter defaults and store them when
        /// assigned "".
        /// </summary>
        private static readonly string DefaultNoteMessage = (string.Concat(App.ProductName.ToUpper(), " NOTE: "));
        private static readonly string DefaultWarningMessage = (string.Concat(App.ProductName.ToUpper(), " WARNING: "));
        private static readonly string DefaultTaskMessage = (string.Concat(App.ProductName.ToUpper(), " TASK: "));
    }
}
