/*
 * Converts a fixed list of source files in a series of passes and then writes every result to its
 * destination. The source text, encoding and paths are first loaded into a dictionary keyed by
 * destination path. Each pass then finishes over all entries before the next begins: a first
 * rewrite, four DeclarationAnalyzer scans whose results are not stored here, a main rewrite and a
 * final rewrite. SetProgress must run before Convert, because Convert reports through Progress1
 * without a null check. Cancellation between files returns early, before any file is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;


public sealed class MyNamespaceConversionRunner
{
    /// <summary>
    /// Of the four reporters, Convert reports only through Progress1.
    /// </summary>
    private IProgress<string> Progress1;
    private IProgress<string> Progress2;
    private IProgress<int> Progress3;
    private IProgress<int> Progress4;

    /// <summary>
    /// `_files` and `_subfolders` are index-aligned: `_subfolders[i]` places `_files[i]`.
    /// </summary>
    private readonly IReadOnlyList<string> _files;

    private readonly string _destinationFolder;
    private readonly IReadOnlyList<string> _subfolders;

    private readonly bool _cSharp;

    /// <summary>
    /// ClassCount is added to in every Convert call and is never reset.
    /// </summary>
    public int ClassCount { get; private set; }

    public MyNamespaceConversionRunner(bool cSharp, IReadOnlyList<string> files, string destinationFolder, IReadOnlyList<string> subfolders)
    {
        _cSharp = cSharp;
        _files = files;

        _destinationFolder = destinationFolder;
        _subfolders = subfolders;
    }

    public void SetProgress(IProgress<string> Progress1, IProgress<string> progress2, IProgress<int> progress3, IProgress<int> progress4)
    {
        this.Progress1 = Progress1;
        this.Progress2 = progress2;
        this.Progress3 = progress3;
        this.Progress4 = progress4;
    }

    public int FileCount
    {
        get { return _files.Count; }
    }

    private void GetTheSourceData(Dictionary<string, ConversionData> data)
    {
        for (int i = 0; i < _files.Count; i++)
        {
            string code;
            Encoding encoding;
            General.GetCodeFromFile(_files[i], out code, out encoding);

            // The dictionary key is the destination file name. If two sources map to the same
            // destination, the later one replaces the earlier one.
            string file = TempRegHelper.ReplaceFileName(Path.GetFileName(_files[i]), _destinationFolder, _subfolders[i], true);

            data[file] = new ConversionData(code, encoding, _files[i], file);

            TempRegHelper.ReplaceForRef(_files[i]);
        }
    }

    public void Convert()
    {
        // Save before the first pass and Restore after it bracket only that pass. A cancellation
        // during the first pass returns before Restore runs.
        CodeComments.Save();
        var dictionary = new Dictionary<string, ConversionData>();
        GetTheSourceData(dictionary);

        Progress1.Report("First pass");

        int count = -1;
        foreach (string key in dictionary.Keys)
        {
            count++;

            // First and second passes are done to collect info.
            dictionary[key].SetCode(FirstPass.Convert(dictionary[key].Code, out int classCount, false, false, dictionary[key].ShortFileName, false));
            // Class counts from the first rewrite are summed over all files.
            ClassCount += classCount;

            if (App.IsCancelled)
                return;
        }

        CodeComments.Restore();

        Progress1.Report("Second pass");

        count = -1;
        foreach (string key in dictionary.Keys)
        {
            count++;

            // The four scans run in this order over the whole set: UserTypes, BaseClasses,
            // Members, UserBaseClassMembers. None of them changes the stored code.
            DeclarationAnalyzer.AcquireSourceData(dictionary[key].Code, ScanType.UserTypes, false, dictionary[key].Path, "");

            if (App.IsCancelled)
                return;
        }

        Progress1.Report("Third pass");

        count = -1;
        foreach (string key in dictionary.Keys)
        {
            count++;

            DeclarationAnalyzer.AcquireSourceData(dictionary[key].Code, ScanType.BaseClasses, false, dictionary[key].Path, "");

            if (App.IsCancelled)
                return;
        }

        Progress1.Report("Fourth pass");

        count = -1;
        foreach (string key in dictionary.Keys)
        {
            count++;

            DeclarationAnalyzer.AcquireSourceData(dictionary[key].Code, ScanType.Members, false, dictionary[key].Path, "");

            if (App.IsCancelled)
                return;
        }

        Progress1.Report("Fifth pass");

        count = -1;
        foreach (string key in dictionary.Keys)
        {
            count++;

            DeclarationAnalyzer.AcquireSourceData(dictionary[key].Code, ScanType.UserBaseClassMembers, false, dictionary[key].Path, "");

            if (App.IsCancelled)
                return;
        }

        Progress1.Report("Sixth pass");

        count = -1;
        foreach (string key in dictionary.Keys)
        {
            count++;

            // The main pass takes the code produced by the first rewrite.
            dictionary[key].SetCode(MainPass.Execute(dictionary[key].Code, false, false, false, dictionary[key].Path));

            if (App.IsCancelled)
                return;
        }

        Progress1.Report("Seventh pass");

        count = -1;
        foreach (string key in dictionary.Keys)
        {
            count++;

            dictionary[key].SetCode(FinalPassConversionTransformation.Convert(dictionary[key].Code, dictionary[key].Path, false));

            if (App.IsCancelled)
                return;
        }

        // Files are written only after every pass has finished, with leading CR and LF characters
        // removed and the original encoding kept.
        foreach (string key in dictionary.Keys)
            General.PutCodeInFile(dictionary[key].Destination, dictionary[key].Code.TrimStart('\n', '\r'), dictionary[key].Encoding);
    }
}
