/*
 * Holds a parameter, member or variable seen during conversion: its name, type, by-ref, out and
 * param-array flags, default value and owning signature, plus the mutable parts set later. IsUsed,
 * AlternateName, Sources and the generated raise-event lines can only be set from inside the
 * class. FromParameter and CopyWith make new entries, and MarkCallerMemberNameUsed flips IsUsed on
 * an entry already stored in a lookup. CreateRaiseEventMethod fills RaiseEventLines and
 * HasRaiseEventMethod only when every argument's type resolves.
 */
using System.Collections.Generic;

internal sealed class MemberIdentifier // member or variable identifier
{
	public string Name {get;}
	public string TypeName {get;}
	public bool IsByRef {get;}
	public bool HasDefaultValue {get;}
	public string DefaultValue {get;}
	public bool IsOut {get;}
	public bool IsParamArray {get;}
	public MemberSignature Scope {get;}

	public MemberIdentifier(string name, string typeName, bool isUsed, string alternateName, bool isByRef, string defaultValue, bool isOut, bool isParamArray, MemberSignature scope)
	{
		this.Name = name;
		this.TypeName = typeName;
		this.IsUsed = isUsed;
		this.AlternateName = alternateName;
		this.IsByRef = isByRef;
		this.DefaultValue = defaultValue;
		// defaultValue must not be null, because its Length is read here; an empty string means
		// the identifier has no default.
		this.HasDefaultValue = DefaultValue.Length > 0;
		this.IsOut = isOut;
		this.IsParamArray = isParamArray;
		this.Scope = scope;
	}

	public string AlternateName {get; private set;} // member identifier when VB member name is different
	public bool HasRaiseEventMethod {get; private set;}
	public List<string> RaiseEventLines {get; private set;} // lines of code added to the nested class to raise an event in the outer class
	public bool IsUsed {get; private set;}
	public List<string> Sources {get; private set;} = new List<string>();

	public MemberIdentifier Clone
	{
		get
		{
			// MemberwiseClone shares the list references with the original, so both lists are
			// replaced through CollectionCloner.Clone before the copy is returned.
			var copy = (MemberIdentifier)MemberwiseClone();

			copy.RaiseEventLines = CollectionCloner.Clone(RaiseEventLines, null);
			copy.Sources = CollectionCloner.Clone(Sources, null);

			return copy;
		}
	}

	/// <summary>
	/// Works on a clone, so adding the source and setting the alternate name leave the original
	/// entry as it was.
	/// </summary>
	public static MemberIdentifier CopyWith(MemberIdentifier original, string alternateName, string source)
	{
		var copy = original.Clone;

		copy.Sources.Add(source);
		copy.AlternateName = alternateName;

		return copy;
	}

	public static MemberIdentifier FromParameter(EventEntry parameter)
	{
		return (new MemberIdentifier(parameter.Name, parameter.TypeName, false, TypeScope.Instance.CurrentNamespace, false, "", false, false, parameter.Signature) // defaulting to System.Runtime.CompilerServices.CallerMemberName
		{
			Sources = {parameter.DeclaringTypeName}
		});
	}

	/// <summary>
	/// Looks up the bucket stored under the current TypeScope namespace, and marks only the first
	/// entry whose name matches case-insensitively. A missing bucket or no match changes nothing.
	/// </summary>
	public static void MarkCallerMemberNameUsed(string name, IReadOnlyDictionary<string, List<MemberIdentifier>> parameters)
	{
		var csExpr = TypeScope.Instance.CurrentNamespace; // System.Runtime.CompilerServices.CallerMemberName

		if (parameters.ContainsKey(csExpr))
		{
			var param = parameters[csExpr];

			for (int i = 0; i < param.Count; i++)
			{
				var param2 = param[i];

				if (StringHelper.EqualsIgnoreCase(param2.Name, name))
				{
					param2.IsUsed = true;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Turns each comma-separated argument into "ByVal arg As Type", e.g. "a, b" with types
	/// resolving to Integer and String gives "(ByVal a As Integer, ByVal b As String)". Empty
	/// arguments give "()".
	/// </summary>
	public void CreateRaiseEventMethod(string paramList, int openPos, string eventName, string methodName)
	{
		var parameters = "(";
		string arguments = BracketHelper.GetContents(paramList, openPos); // get the text between () or <>

		if (arguments.Length > 0)
		{
			string[] argumentList = StringHelper.Split(arguments, ',', false);

			for (int i = 0; i < argumentList.Length; i++)
			{
				if (i > 0)
					parameters += ", ";

				parameters += "ByVal ";

				string argument = argumentList[i].Trim();
				parameters += argument;

				// If any argument's type can't be resolved, the method returns before
				// RaiseEventLines or HasRaiseEventMethod are set, so nothing is generated.
				if (TypeNameHelper.TryGetExpressionType(argument, out string typeName, out string typeArguments, out string arraySuffix, false, false))
					parameters = parameters + " As " + typeName + typeArguments + arraySuffix;
				else
					return;
			}
		}

		parameters += ")";

		// The RaiseEvent call passes the argument text unchanged, so the generated Sub forwards
		// its parameters under the same names.
		RaiseEventLines = (new List<string>
		{
			Indentation.Unit + "'This method was added to allow the '" + eventName + "' event to be raised from the nested class:",
			Indentation.Unit + "Private Sub " + methodName + parameters,
			Indentation.Unit + Indentation.Unit + "RaiseEvent " + eventName + "(" + arguments + ")",
			Indentation.Unit + "End Sub"
		});

		this.HasRaiseEventMethod = true;
	}
}
