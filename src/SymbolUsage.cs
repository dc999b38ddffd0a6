// one use of a variable, as VariableInfo.Usages holds them; VariableInfo copies the set when it is cloned, and no part
// of the program in this source records a use yet, so the class carries no members
internal sealed class SymbolUsage
{
}
