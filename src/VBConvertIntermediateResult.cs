/// <summary>
/// Runs the conversion passes for one label and keeps the trimmed text in Result. If the first pass
/// gives text, DeclarationAnalyzer scans it four times, for user types, base classes, members and
/// user base class members, before MainPass and the final pass rewrite it. Cancellation after any
/// step returns early and leaves Result as it was.
/// </summary>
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
        // CodeComments is saved before FirstPass.Convert and restored right after it, so the save
        // and restore bracket only that pass.
        CodeComments.Save();
        string converted = FirstPass.Convert(_label, out int declarationStatementCount, true, _querySubstituted, _startupDirectory, false);
        if (App.IsCancelled)
            return;

        CodeComments.Restore();
        // An empty first-pass result skips every later pass, and Result keeps its previous value.
        if (0 < converted.Length)
        {
            bool callSubstituted = DeclarationAnalyzer.IsDesignerCodeUnmodified(converted);
            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserTypes, callSubstituted, _startupDirectory, "");
            if (App.IsCancelled)
                return;

            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.BaseClasses, callSubstituted, _startupDirectory, "");
            if (App.IsCancelled)
                return;

            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.Members, callSubstituted, _startupDirectory, "");
            if (App.IsCancelled)
                return;

            DeclarationAnalyzer.AcquireSourceData(converted, ScanType.UserBaseClassMembers, callSubstituted, _startupDirectory, "");
            if (App.IsCancelled)
                return;

            converted = MainPass.Execute(converted, false, false, callSubstituted, _startupDirectory);
            if (App.IsCancelled)
                return;

            // Leading line breaks and trailing whitespace are trimmed from the final text.
            Result = FinalPassConversionTransformation.Convert(converted, _startupDirectory, _querySubstituted).TrimStart(new char[] { '\n', '\r' }).TrimEnd();
        }
    }
}
