/*
 * Fills a language's table of conversion diagnostics, keyed by ControlFlags, for C#-to-VB output.
 * It first adds the shared C-standard entries, then the common converter entries, then the
 * VB-specific ones below. Each entry pairs a message with a severity (Note, Task or Warning) and a
 * boolean. Most messages end in a colon and refer to "the following" statement, so they read as a
 * lead-in to the code they flag. Because Dictionary.Add throws on an existing key, every flag must
 * be unique across all three sources, and the method can fill a given dictionary only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;


static class VBMethodsToOverride
{
    /// <summary>
    /// The caller owns the dictionary; it must not already hold any of these flags, or the first
    /// duplicate Add throws ArgumentException and leaves the dictionary partly filled.
    /// </summary>
    public static void AddErrorInfoFlags(Dictionary<ControlFlags, ErrorInfo> errorInfoFlagsForLanguage)
    {
        // Base entries go in first, so any VB-specific key that repeats one of them fails at its
        // own Add call below rather than replacing the base message.
        BaseLanguages.CStandards.AddErrorInfoFlags(errorInfoFlagsForLanguage);
        CommonConverter.AddErrorInfoFlags(errorInfoFlagsForLanguage);

        errorInfoFlagsForLanguage.Add(ControlFlags.UnderscoreIdentifier,
            new ErrorInfo("An underscore by itself is not a valid identifier in VB:", ErrorType.Note, true));
        // App.ProductName is read when this method runs, so messages embed the name current at
        // registration; a later change to it does not update entries already added.
        errorInfoFlagsForLanguage.Add(ControlFlags.AssignmentsWithinExpressions,
            new ErrorInfo("The following line contains an assignment within expression that was not extracted by " + App.ProductName + ":", ErrorType.Task, true));
        // This pairs with the entry above: an assignment left inside an expression is a Task,
        // while one that was extracted is only a Warning.
        errorInfoFlagsForLanguage.Add(ControlFlags.ExtractedAssignmentWithinExpression,
            new ErrorInfo("An assignment within expression was extracted from the following statement:", ErrorType.Warning, true));
        // The boolean here is false, unlike the neighbouring entries, so the same severity can
        // carry either boolean value.
        errorInfoFlagsForLanguage.Add(ControlFlags.PossibleIntegerDivision,
            new ErrorInfo(App.ProductName + " cannot determine whether both operands of this division are integer types - if they are then you should use the VB integer division operator:", ErrorType.Warning, false));
        // The two 'case' entries cover separate parts of a switch label, so one label can raise
        // both.
        errorInfoFlagsForLanguage.Add(ControlFlags.CasePatternVariable,
            new ErrorInfo("The following 'case' pattern variable is not converted by " + App.ProductName + ":", ErrorType.Task, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.CaseWhenKeyword,
            new ErrorInfo("The 'when' keyword in 'case' statements is not converted by " + App.ProductName + ":", ErrorType.Task, true));
        // Delegate and lambda default values use separate flags, so each can be reported on its
        // own even though the wording matches.
        errorInfoFlagsForLanguage.Add(ControlFlags.DelegateOptionalParameter,
            new ErrorInfo("VB does not allow delegate parameter default values:", ErrorType.Task, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.LambdaDefaultParameterValue,
            new ErrorInfo("VB does not allow lambda parameter default values:", ErrorType.Task, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.ResourceManagerConstructor,
            new ErrorInfo("The ResourceManager constructor call's first argument may need adjustment:", ErrorType.Task, false));
        // These four interface entries share Task severity with a false boolean and differ only in
        // the member kind they name.
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToInterfaceFields,
            new ErrorInfo("There is no equivalent in VB to C# interface fields:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToInterfaceDefaultMethods,
            new ErrorInfo("There is no equivalent in VB to C# default interface methods:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToInterfaceStaticMethods,
            new ErrorInfo("There is no equivalent in VB to C# static interface methods:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToInterfacePrivateMethods,
            new ErrorInfo("There is no equivalent in VB to C# private interface methods:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToAwaitForEach,
            new ErrorInfo("There is no equivalent to 'await foreach' in VB:", ErrorType.Task, true));
        // This is a Note rather than a Task: a conversion is still produced, but it is reported as
        // unconfirmed.
        errorInfoFlagsForLanguage.Add(ControlFlags.PossibleButUnconfirmedEventWireup,
            new ErrorInfo("The following is a possible conversion of the following statement, but " + App.ProductName + " cannot confirm that the left side is an event or that the right side is a method:", ErrorType.Note, true));
        // The 'in' modifier is reported as a Warning, since the converted parameter still compiles
        // as by value.
        errorInfoFlagsForLanguage.Add(ControlFlags.InParameter,
            new ErrorInfo("VB has no equivalent to C# 'in' parameters, so they will convert the same as by value parameters:", ErrorType.Warning, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.UnderscoreDiscard,
            new ErrorInfo("Underscore 'discards' are not converted by " + App.ProductName + ":", ErrorType.Task, true));
        // Unlike the discard entry above, the switch expression entry uses a false boolean.
        errorInfoFlagsForLanguage.Add(ControlFlags.SwitchExpressionNotConverted,
            new ErrorInfo("The following 'switch expression' was not converted by " + App.ProductName + ":", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.StaticLambda,
            new ErrorInfo("VB does not have static lambdas:", ErrorType.Note, true));
        // Both lambda entries are Tasks with a false boolean; the second describes when an
        // anonymous method is left unconverted.
        errorInfoFlagsForLanguage.Add(ControlFlags.ReturnTypeOfAnonymousMethodNotDetermined,
            new ErrorInfo("The return type of this anonymous method could not be determined by " + App.ProductName + ":", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.LambdaExpressionsNotConvertedIfLocalsReferenced,
            new ErrorInfo("Lambda expressions and anonymous methods are not converted by " + App.ProductName + " if local variables of the outer method are referenced within the anonymous method:", ErrorType.Task, false));
        // These end-of-block markers pair with the block entries further down (checked, unchecked,
        // fixed). The fixed pair uses Note for its end marker but Task for its start, while
        // checked and unchecked use Task for both.
        errorInfoFlagsForLanguage.Add(ControlFlags.EndOfCheckedBlock,
            new ErrorInfo("End of the original C# 'checked' block.", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.EndOfUnCheckedBlock,
            new ErrorInfo("End of the original C# 'unchecked' block.", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.EndOfFixedBlock,
            new ErrorInfo("End of the original C# 'fixed' block.", ErrorType.Note, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToReadOnlyStructMembers,
            new ErrorInfo(App.ProductName + " has no equivalent to readonly struct members:", ErrorType.Task, true));
        // The Option Strict Off requirement is a Warning here, while the dynamic-typing entries
        // near the end report it only as a Note.
        errorInfoFlagsForLanguage.Add(ControlFlags.ComparisonInvolvingNullableTypeInstances,
            new ErrorInfo("Comparisons involving nullable type instances require Option Strict Off:", ErrorType.Warning, false));
        // Overloads that differ only in ByRef/ByVal would collide in VB, so this is a Task with a
        // true boolean.
        errorInfoFlagsForLanguage.Add(ControlFlags.MethodHasOverloadWhichDiffersOnlyInParameterByRef,
            new ErrorInfo("VB does not allow method overloads which differ only in parameter ByVal/ByRef:", ErrorType.Task, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.EventWithNonVoidDelegateType,
            new ErrorInfo("VB does not allow events to be declared with a delegate type that has a return type:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.ValueTypeComparedWithNull,
            new ErrorInfo("VB does not allow comparing non-nullable value types with 'null' - they are never equal to 'null':", ErrorType.Warning, true));
        // This entry is a Note because the wireup was converted, into a Handles clause.
        errorInfoFlagsForLanguage.Add(ControlFlags.InitializeComponentEventWireupsConvertedToHandles,
            new ErrorInfo("The following InitializeComponent event wireup was converted to a 'Handles' clause:", ErrorType.Note, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToSizeOf,
            new ErrorInfo("There is no VB equivalent to 'sizeof':", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.VBDoesNotAllowAliasingInterfaces,
            new ErrorInfo("VB does not allow aliasing interfaces:", ErrorType.Note, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.CannotAssignToEventsInEventDeclaration,
            new ErrorInfo("VB does not allow assigning to events in the event declaration:", ErrorType.Task, false));
        // This is a Warning rather than a Task, because the constructor is still emitted.
        errorInfoFlagsForLanguage.Add(ControlFlags.ConstructorDeclaredOutsideOfClass,
            new ErrorInfo("The following constructor is declared outside of its associated class:", ErrorType.Warning, true));
        // Operators, indexers and properties each get their own flag, so one declaration reports
        // only the member kind it is.
        errorInfoFlagsForLanguage.Add(ControlFlags.GenericOperators,
            new ErrorInfo("Generic operators are not available in VB:", ErrorType.Task, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.GenericIndexers,
            new ErrorInfo("Generic indexers are not available in VB:", ErrorType.Task, true));
        errorInfoFlagsForLanguage.Add(ControlFlags.GenericProperties,
            new ErrorInfo("Generic properties are not available in VB:", ErrorType.Task, true));
        // Each of these four preprocessor directives has its own flag with identical settings, so
        // reports can name the specific directive.
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToPreprocessorError,
            new ErrorInfo("There is no equivalent to #error in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToPreprocessorWarning,
            new ErrorInfo("There is no equivalent to #warning in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToPreprocessorNullable,
            new ErrorInfo("There is no equivalent to #nullable in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToPreprocessorLine,
            new ErrorInfo("There is no equivalent to #line in VB:", ErrorType.Task, false));
        // The entries from here on cover constructs with no VB form, mostly Tasks with a false
        // boolean; the NonSerialized entry is a Note, and embedded resource names are a Warning.
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToVoidPointerType,
            new ErrorInfo("There is no equivalent to the 'void*' type in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NoEquivalentToArglistKeyword,
            new ErrorInfo("There is no equivalent to the undocumented C# '__arglist' keyword in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.FixedBlock,
            new ErrorInfo("There is no equivalent to a 'fixed' block in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.ExternAlias,
            new ErrorInfo("There is no equivalent to 'extern alias' in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.NonSerializedAttributeOnEvents,
            new ErrorInfo("The 'NonSerialized' attribute cannot be used on events in VB:", ErrorType.Note, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.FixedSizeBuffers,
            new ErrorInfo("Fixed-size buffers aren't available in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.DifferentFormatsForEmbeddedResourceNames,
            new ErrorInfo("VB & C# use different formats for embedded resource names. You may need to adjust references to these names:", ErrorType.Warning, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.StackAlloc,
            new ErrorInfo("There is no equivalent to 'stackalloc' in VB:", ErrorType.Task, false));
        // The two dynamic entries work together: one marks each line where Object replaced
        // dynamic, the other marks where Option Strict Off was used for it.
        errorInfoFlagsForLanguage.Add(ControlFlags.SubstitutedObjectForDynamic,
            new ErrorInfo("In the following line, " + App.ProductName + " substituted 'Object' for 'dynamic' - this will work in VB with Option Strict Off:", ErrorType.Note, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.OptionStrictOffForDynamicTyping,
            new ErrorInfo("'Option Strict Off' is used here since dynamic typing is used:", ErrorType.Note, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.CheckedBlock,
            new ErrorInfo("There is no equivalent to a 'checked' block in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.UncheckedBlock,
            new ErrorInfo("There is no equivalent to an 'unchecked' block in VB:", ErrorType.Task, false));
        // Unlike the nullable comparison Warning above, bitwise operators on nullable types are a
        // Task.
        errorInfoFlagsForLanguage.Add(ControlFlags.BitwiseOperatorsAppliedToNullableTypes,
            new ErrorInfo("VB does not support usage of the bitwise operators on nullable types:", ErrorType.Task, false));
        // Increment and decrement overloads get separate flags so each is reported on its own;
        // this is the last entry added.
        errorInfoFlagsForLanguage.Add(ControlFlags.OverloadingIncrementOperator,
            new ErrorInfo("There is no equivalent to overloading the '++' operator in VB:", ErrorType.Task, false));
        errorInfoFlagsForLanguage.Add(ControlFlags.OverloadingDecrementOperator,
            new ErrorInfo("There is no equivalent to overloading the '--' operator in VB:", ErrorType.Task, false));
    }
}
