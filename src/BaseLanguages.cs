/*
 * Fills a caller's dictionary that maps control flags for C# constructs to the error info reported
 * for them, each entry being a message that ends in a colon plus an error type. Seventeen entries
 * are added: fifteen tasks, one note and one warning. The nested abstract result class declares no
 * members of its own.
 */
using System.Collections.Generic;

// the issue texts shared by the converters of one source language family
internal static class BaseLanguages
{
	// C# source constructs that have no direct VB equivalent
	internal static class CStandards
	{
		/// <summary>
		/// Dictionary.Add throws ArgumentException on a key already present, so this can run only
		/// once per dictionary, and the dictionary must not already hold any of these flags; the
		/// method keeps no state of its own.
		/// </summary>
		public static void AddErrorInfoFlags(Dictionary<ControlFlags, ErrorInfo> errorInfoFlagsForLanguage)
		{
			// App.ProductName is read each time this runs, so the messages carry whatever value it
			// has at that moment.
			errorInfoFlagsForLanguage.Add(ControlFlags.CSharpUnsafeCode,
				new ErrorInfo("Unsafe code is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.CoalesceOperator,
				new ErrorInfo("The null-coalescing assignment in the following line is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.IsOperatorPatternVariable,
				new ErrorInfo("The following 'is' pattern variable is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.IsOperatorUnsupportedPattern,
				new ErrorInfo("The following 'is' pattern is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.CasePositionalPattern,
				new ErrorInfo("The following positional 'case' pattern is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.SwitchOnTuplePattern,
				new ErrorInfo("The following switch on a tuple pattern is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			// Only this entry uses ErrorType.Note; the ref struct entry right after it is a task.
			errorInfoFlagsForLanguage.Add(ControlFlags.ReadOnlyStruct,
				new ErrorInfo("There is no equivalent in VB to C# 'readonly' structs:", ErrorType.Note, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.RefStruct,
				new ErrorInfo("There is no equivalent in VB to C# 'ref' structs:", ErrorType.Task, true));
			// The message states a VB rule rather than something the converter leaves out, yet it
			// is still filed as a task.
			errorInfoFlagsForLanguage.Add(ControlFlags.InterfaceNestedTypes,
				new ErrorInfo("VB does not allow types nested within interfaces:", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.LocalFunction,
				new ErrorInfo("The following local function is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.RecordsNotConverted,
				new ErrorInfo("C# records are not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.WithExpressions,
				new ErrorInfo("The following 'with' expression is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.DeconstructionAssignments,
				new ErrorInfo("The following deconstruction assignment is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.DeconstructionDeclarations,
				new ErrorInfo("The following deconstruction declaration is not converted by " + App.ProductName + ":", ErrorType.Task, true));
			errorInfoFlagsForLanguage.Add(ControlFlags.PrimaryConstructors,
				new ErrorInfo("Primary constructors are not converted by " + App.ProductName + ":", ErrorType.Task, true));
			// This is the one warning: its message says a ref readonly parameter converts like a
			// by-reference parameter, so this construct is converted rather than left as a task.
			errorInfoFlagsForLanguage.Add(ControlFlags.RefReadOnlyParameter,
				new ErrorInfo("VB has no equivalent to C# 'ref readonly' parameters, so they will convert the same as by reference parameters:", ErrorType.Warning, true));
			// Every entry passes true as the third ErrorInfo argument.
			errorInfoFlagsForLanguage.Add(ControlFlags.ThrowExpression,
				new ErrorInfo("The following 'throw' expression is not converted by " + App.ProductName + ":", ErrorType.Task, true));
		}
	}

	// the common base of the per-method and per-file results that the console collects
	internal abstract class MethodBodyResult
	{
	}
}
