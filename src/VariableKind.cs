// why a symbol had to be renamed in VB; None when it keeps its name
internal enum VariableKind
{
	None,
	SameNameAsType,
	FieldSameNameAsOtherClassMember,
	SameNameAsEnclosingMethod,
	SameNameOtherLocal,
	SameNameLocalAsMethodGenericTypeParameter,
	SameNameFieldAsClassGenericTypeParameter,
	SameSignatureMethods,
	KeywordFieldNameInDesignerFile,
	FieldItem,
	_g4131
}
