public sealed class VBConvertIntermediateResult
{
    public string Result { get; private set; } = "";
    private readonly bool _querySubstituted;
    private readonly string _startupDirectory;
    private readonly string _label = "";

    public VBConvertIntermediateResult(string label, bool querySubstituted, string startupDirectory)
    {
        _label = label;
        _querySubstituted = querySubstituted;
        _startupDirectory = startupDirectory;
    }

    public void Run()
    {
        _g334._g338();
        string converted = _g579._g598(_label, out int declarationStatementCount, true, _querySubstituted, _startupDirectory, false);
        if (App.Cancelling)
            return;

        _g334._g339();
        if (0 < converted.Length)
        {
            bool callSubstituted = DeclarationAnalyzer.IsDesignerCodeUnmodified(converted);
            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserTypes, callSubstituted, _startupDirectory, "");
            if (App.Cancelling)
                return;

            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.BaseClasses, callSubstituted, _startupDirectory, "");
            if (App.Cancelling)
                return;

            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.Members, callSubstituted, _startupDirectory, "");
            if (App.Cancelling)
                return;

            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserBaseClassMembers, callSubstituted, _startupDirectory, "");
            if (App.Cancelling)
                return;

            converted = _g3891._g1217(converted, false, false, callSubstituted, _startupDirectory);
            if (App.Cancelling)
                return;

            Result = FinalPassConversionTransformation.Convert(converted, _startupDirectory, _querySubstituted).TrimStart(new char[] { '\n', '\r' }).TrimEnd();
        }
    }
}
