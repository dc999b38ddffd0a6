/*
 * File and folder helpers used around a conversion run: checking the target folder, reading and
 * writing source text, recursive copying, searching and deleting of folder trees, and path-string
 * arithmetic. Encoding choices are stored in UserSettings through the properties here. Readers
 * decode with InputFileEncodingDefault but let a byte-order mark override it. Writers swap any
 * UTF-8 encoding for one that follows IncludeUtf8Bom and, if the option is set, turn CRLF into LF.
 * The static constructor registers the code-page provider before any Encoding.GetEncoding call in
 * this class can run.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

public static class General
{
	/// <summary>
	/// Keys under which the encoding preferences are stored in UserSettings.
	/// </summary>
	private const string DEFAULT_FILE_ENCODING_INITIALIZED = "default_file_encoding_initialized";
	public const int UTF8_ENCODING = 65001;
	public const int ANSI_ENCODING = 1252; //Western European ANSI
	private const string INPUT_FILE_ENCODING_DEFAULT = "input_file_encoding_default";
	private const string INCLUDE_UTF8_BOM = "include_utf8_bom";

	static General()
	{
		// code pages such as 1252 are not in .NET without this provider
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
	}

	/// <summary>
	/// Checks run in order: empty name, same folder as the source, inside the source, then
	/// existence. Appending the separator keeps a sibling such as "C:\src2" from counting as inside
	/// "C:\src". The equality test is an exact string comparison.
	/// </summary>
	public static bool ValidTargetFolder(string folderName, string folderBeingConverted, out string errorMessage)
	{
		errorMessage = "";

		if (folderName.Length == 0)
		{
			errorMessage = "A folder was not selected for the converted files.";
			return false;
		}
		if (folderBeingConverted.Length > 0)
		{
			if (folderName == folderBeingConverted)
			{
				errorMessage = "The target folder cannot be the same as the " + App.SourceLanguageName + " folder.";
				return false;
			}
			if (StringHelper.StartsWith(folderName, folderBeingConverted + Path.DirectorySeparatorChar))
			{
				errorMessage = "The target folder cannot be within the " + App.SourceLanguageName + " folder.";
				return false;
			}
		}

		if (!Directory.Exists(folderName))
		{
			// Errors from CreateDirectory are swallowed; the existence check that follows decides
			// the result and the message.
			try
			{
				Directory.CreateDirectory(folderName);
			}
			catch
			{

			}
			if (!Directory.Exists(folderName))
			{
				errorMessage = "The target folder specified could not be created.";
				return false;
			}
		}

		return true;
	}

	public static bool DefaultFileEncodingInitialized
	{
		get { return UserSettings.GetBool(DEFAULT_FILE_ENCODING_INITIALIZED, false); }
		set { UserSettings.SetBool(DEFAULT_FILE_ENCODING_INITIALIZED, value); }
	}

	public static int InputFileEncodingDefault
	{
		// UTF-8 is used until a different code page has been stored.
		get { return UserSettings.GetInt(INPUT_FILE_ENCODING_DEFAULT, UTF8_ENCODING); }
		set { UserSettings.SetInt(INPUT_FILE_ENCODING_DEFAULT, value); }
	}

    public static bool IncludeUtf8Bom
    {
        get
        {
            // The BOM is written unless the user has turned it off.
            return UserSettings.GetBool(INCLUDE_UTF8_BOM, true);
        }
        set { UserSettings.SetBool(INCLUDE_UTF8_BOM, value); }
    }

    /// <summary>
    /// Only Path.DirectorySeparatorChar marks folders, and the cut is at the last dot. For example,
    /// "a\b.c.cs" gives "b.c" where '\' is the separator. Trim is applied only when a separator was
    /// found.
    /// </summary>
    public static string GetFileNameWithoutExtension(string filePath)
	{
		string fileName;
		int pos = filePath.LastIndexOf(Path.DirectorySeparatorChar);
		if (pos > -1)
		{
			fileName = filePath.Substring(pos + 1).Trim();
		}
		else
		{
			fileName = filePath;
		}
		pos = fileName.LastIndexOf('.');
		if (pos > -1)
		{
			return fileName.Substring(0, pos);
		}
		else
		{
			return fileName;
		}
	}

	public static void GetUtf8CodeFromFile(string filePath, out string code)
	{
		using (StreamReader sr = new StreamReader(filePath, Encoding.UTF8, true))
		{
			code = sr.ReadToEnd();
		}
	}

	public static void GetCodeFromFile(string filePath, out string code, out Encoding fileEncoding)
	{
		// CurrentEncoding is read after ReadToEnd, so it reflects any byte-order mark found. A
		// file with a UTF-16 BOM reports UTF-16 even when the stored default is 1252.
		using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding(InputFileEncodingDefault), true))
		{
			code = sr.ReadToEnd();
			fileEncoding = sr.CurrentEncoding;
		}
	}

	public static void GetCodeFromFile(string filePath, out string code)
	{
		using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding(InputFileEncodingDefault), true))
		{
			code = sr.ReadToEnd();
		}
	}

	/// <summary>
	/// An existing read-only file has its flag cleared and is deleted before writing. A writable
	/// one is simply overwritten because the writer does not append. A missing parent folder is
	/// created first.
	/// </summary>
	public static void PutCodeInFile(string filePath, string code, Encoding fileEncoding)
	{
		if (File.Exists(filePath))
		{
			FileInfo fi = new FileInfo(filePath);
			if (fi.IsReadOnly)
			{
				fi.IsReadOnly = false;
				File.Delete(filePath);
			}
		}
		else
		{
			string folderName = Path.GetDirectoryName(filePath);
			if (!Directory.Exists(folderName))
			{
				Directory.CreateDirectory(folderName);
			}
		}

        Encoding encoding;
		//Encoding uses 65001 for UTF8 without BOM and UTF8 with BOM
		if (fileEncoding.CodePage == UTF8_ENCODING)
        {
            // Any UTF-8 input, with or without a BOM, is written according to IncludeUtf8Bom.
            // Other encodings are reused exactly as read.
            encoding = new UTF8Encoding(IncludeUtf8Bom);
        }
        else
        {
            encoding = fileEncoding;
        }

        using (StreamWriter sw = new StreamWriter(filePath, false, encoding))
        {
            if (Options.ConversionOptions.UseSlashNLineEndings)
            {
                // Line endings are converted before writing, so the file never holds a mixture
                // produced by this call.
                code = StringHelper.Replace(code, "\r\n", "\n", true, true);
            }
            sw.Write(code);
        }
	}

	/// <summary>
	/// Opened in append mode, so the StreamWriter writes the BOM preamble only when the file is new
	/// or empty. The stream then starts at position zero.
	/// </summary>
	public static void AppendCodeToFile(string filePath, string code, Encoding fileEncoding)
	{
        Encoding encoding;
        //Encoding uses 65001 for UTF8 without BOM and UTF8 with BOM
        if (fileEncoding.CodePage == UTF8_ENCODING)
        {
            encoding = new UTF8Encoding(IncludeUtf8Bom);
        }
        else
        {
            encoding = fileEncoding;
        }

        using (StreamWriter sw = new StreamWriter(filePath, true, encoding))
        {
            if (Options.ConversionOptions.UseSlashNLineEndings)
            {
                code = StringHelper.Replace(code, "\r\n", "\n", true, true);
            }
            sw.Write(code);
		}
	}

	/// <summary>
	/// The string checks catch trivial no-ops. The full-path comparison also catches two spellings
	/// of one file, such as "a.cs" and ".\a.cs". A read-only destination is deleted first because
	/// File.Copy cannot overwrite a read-only file.
	/// </summary>
	public static void CopyFile(string sourceFileName, string destFileName)
	{
		if (sourceFileName.Length == 0 || destFileName.Length == 0 ||
			sourceFileName == destFileName || !File.Exists(sourceFileName))
		{
			return;
		}
		//overwrite - copy from same exact file to itself
		if (Path.GetFullPath(sourceFileName) == Path.GetFullPath(destFileName))
		{
			return;
		}
		if (File.Exists(destFileName))
		{
			FileInfo fi = new FileInfo(destFileName);
			if (fi.IsReadOnly)
			{
				fi.IsReadOnly = false;
				File.Delete(destFileName);
			}
		}
		File.Copy(sourceFileName, destFileName, true);
	}

	/// <summary>
	/// Copies depth-first, creating destination folders as needed and overwriting files already
	/// there. Each subfolder keeps its own name under the destination.
	/// </summary>
	public static void CopyFolder(string sourceFolder, string destFolder)
	{
		if (sourceFolder.Length == 0 || destFolder.Length == 0 ||
			sourceFolder == destFolder || !Directory.Exists(sourceFolder))
		{
			return;
		}

		if (!Directory.Exists(destFolder))
		{
			Directory.CreateDirectory(destFolder);
		}

		string[] files = Directory.GetFiles(sourceFolder);
		foreach (string fileName in files)
		{
			string destFileName = Path.Combine(destFolder, Path.GetFileName(fileName));
			if (File.Exists(destFileName))
			{
				FileInfo fi = new FileInfo(destFileName);
				if (fi.IsReadOnly)
				{
					fi.IsReadOnly = false;
					File.Delete(destFileName);
				}
			}
			File.Copy(fileName, destFileName, true);
		}

		string[] folders = Directory.GetDirectories(sourceFolder);
		foreach (string folderName in folders)
		{
			string destFolderName = Path.Combine(destFolder, Path.GetFileName(folderName));
			CopyFolder(folderName, destFolderName);
		}
	}

	/// <summary>
	/// Appends matches to the caller's list rather than replacing it: the folder's own files first,
	/// then each subfolder recursively. A folder that does not exist adds nothing.
	/// </summary>
	public static void GetFiles(string folderPath, string searchPattern, List<string> listToAddFiles)
	{
		if (Directory.Exists(folderPath))
		{
			string[] files = Directory.GetFiles(folderPath, searchPattern);
			listToAddFiles.AddRange(files);
			string[] folders = Directory.GetDirectories(folderPath);
			foreach (string folderName in folders)
			{
				GetFiles(folderName, searchPattern, listToAddFiles);
			}
		}
	}

	/// <summary>
	/// The current folder is checked before its subfolders, and the first match found depth-first
	/// wins. filePath stays "" when nothing is found.
	/// </summary>
	public static bool FileExistsInFolder(string folder, string fileNameToFind, out string filePath)
	{
		filePath = "";
		if (Directory.Exists(folder))
		{
			string filePathLooking = folder + Path.DirectorySeparatorChar + fileNameToFind;
			if (File.Exists(filePathLooking))
			{
				filePath = filePathLooking;
				return true;
			}
			string[] folders = Directory.GetDirectories(folder);
			foreach (string folderName in folders)
			{
				if (FileExistsInFolder(folderName, fileNameToFind, out filePath))
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool FileExistsInFolderSimple(string folder, string fileName)
	{
		if (Directory.Exists(folder))
		{
			// Passing the name as a search pattern lets wildcards match, which the exact-path
			// check in FileExistsInFolder does not.
			if (Directory.GetFiles(folder, fileName).Length > 0)
			{
				return true;
			}
			string[] folders = Directory.GetDirectories(folder);
			foreach (string folderName in folders)
			{
				if (FileExistsInFolderSimple(folderName, fileName))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Recreates the folder tree only, without files. Each destination comes from replacing every
	/// occurrence of oldRootFolder in the source path. For example, "C:\a\x" with old "C:\a" and
	/// new "D:\b" gives "D:\b\x".
	/// </summary>
	public static void CopyTheFolders(string copyFolder, string toFolder, string oldRootFolder, string newRootFolder)
	{
		if (!Directory.Exists(toFolder))
		{
			Directory.CreateDirectory(toFolder);
		}
		string[] folders = Directory.GetDirectories(copyFolder);
		for (int i = 0; i < folders.Length; i++)
		{
			string newToFolderName = folders[i].Replace(oldRootFolder, newRootFolder);
			CopyTheFolders(folders[i], newToFolderName, oldRootFolder, newRootFolder);
		}
	}

	public static void CopyTheFolders(string copyFolder, string toFolder, string oldRootFolder, string newRootFolder, List<string> listOfNewlyCreatedFolders)
	{
		if (!Directory.Exists(toFolder))
		{
			Directory.CreateDirectory(toFolder);
			// Only folders this call actually created are recorded, so the matching
			// DeleteEmptyFolder overload removes nothing that already existed.
			listOfNewlyCreatedFolders.Add(toFolder);
		}
		string[] folders = Directory.GetDirectories(copyFolder);
		for (int i = 0; i < folders.Length; i++)
		{
			string newToFolderName = folders[i].Replace(oldRootFolder, newRootFolder);
			CopyTheFolders(folders[i], newToFolderName, oldRootFolder, newRootFolder, listOfNewlyCreatedFolders);
		}
	}

	/// <summary>
	/// A folder with no files anywhere beneath it is deleted with its whole subtree. Otherwise each
	/// subfolder is tried in turn. Delete errors are ignored.
	/// </summary>
	public static void DeleteEmptyFolder(string folderToDelete)
	{
		if (Directory.Exists(folderToDelete))
		{
			if (Directory.GetFiles(folderToDelete, "*.*",
				SearchOption.AllDirectories).Length == 0)
			{
				try
				{
					Directory.Delete(folderToDelete, true);
				}
				catch
				{

				}
			}
			else
			{
				string[] folders = Directory.GetDirectories(folderToDelete);
				foreach (string folder in folders)
				{
					DeleteEmptyFolder(folder);
				}
			}
		}
	}

	public static void DeleteEmptyFolder(string folderToDelete, List<string> listOfNewlyCreatedFolders)
	{
		if (Directory.Exists(folderToDelete))
		{
			if (Directory.GetFiles(folderToDelete, "*.*",
				SearchOption.AllDirectories).Length == 0)
			{
				// The match is an exact string match against the recorded paths, so the same path
				// spelled differently is kept.
				if (listOfNewlyCreatedFolders.Contains(folderToDelete))
				{
					try
					{
						Directory.Delete(folderToDelete, true);
					}
					catch
					{

					}
				}
			}
			else
			{
				string[] folders = Directory.GetDirectories(folderToDelete);
				foreach (string folder in folders)
				{
					DeleteEmptyFolder(folder, listOfNewlyCreatedFolders);
				}
			}
		}
	}

	/// <summary>
	/// Directories get a trailing separator so that MakeRelativeUri resolves against the folder
	/// itself. Unescaping restores characters such as spaces. For example, "C:\a" to "C:\a\b\c.cs"
	/// gives "b\c.cs", while paths with different schemes return toPath unchanged.
	/// </summary>
	public static string GetRelativePath(string fromPath, string toPath)
	{
		if (string.IsNullOrEmpty(fromPath) || string.IsNullOrEmpty(toPath))
		{
			return "";
		}

		Uri fromUri = new Uri(GetFormattedPath(fromPath));
		Uri toUri = new Uri(GetFormattedPath(toPath));

		if (fromUri.Scheme != toUri.Scheme)
		{
			return toPath;
		}

		string relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());

		if (string.Equals(toUri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
		{
			relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
		}

		return relativePath;
	}

	private static string GetFormattedPath(string path)
	{
		// A path is treated as a file when it has an extension and is not an existing directory;
		// otherwise a separator is added if it lacks one.
		if ((Path.HasExtension(path) && Directory.Exists(path) == false) ||
			StringHelper.EndsWith(path, Path.DirectorySeparatorChar))
		{
			return path;
		}
		return path + Path.DirectorySeparatorChar;
	}

	public static string GetFullFileName(string startingFolder, string fileName)
	{
		startingFolder = startingFolder.Replace('/', Path.DirectorySeparatorChar);
		fileName = fileName.Replace('/', Path.DirectorySeparatorChar);
		string currentFolderFullName = startingFolder;
		// Each leading ".." segment moves up one parent. At a root, GetParent returns null and the
		// folder stays put. For example, "C:\a\b" with "..\..\x.cs" gives "C:\x.cs".
		while (StringHelper.StartsWith(fileName, ".." + Path.DirectorySeparatorChar))
		{
			if (fileName == "..")
			{
				fileName = "";
			}
			else
			{
				fileName = fileName.Substring((".." + Path.DirectorySeparatorChar).Length);
			}
			DirectoryInfo parentFolder;
			if (currentFolderFullName.Length == 0)
			{
				parentFolder = Directory.GetParent(startingFolder);
			}
			else
			{
				parentFolder = Directory.GetParent(currentFolderFullName);
			}
			if (parentFolder != null)
			{
				currentFolderFullName = parentFolder.FullName;
			}
		}
		if (fileName.Length == 0)
		{
			return currentFolderFullName;
		}
		return currentFolderFullName + Path.DirectorySeparatorChar + fileName;
	}

	public static string GetShortFileName(string fullFileName)
	{
		int pos = fullFileName.LastIndexOf(Path.DirectorySeparatorChar);
		if (pos == -1)
		{
			return fullFileName;
		}
		return fullFileName.Substring(pos + 1);
	}

	public static string GetFolder(string fullFolderName)
	{
		int pos = fullFolderName.LastIndexOf(Path.DirectorySeparatorChar);
		if (pos == -1)
		{
			// With no separator the input comes back whole, not as an empty folder.
			return fullFolderName;
		}
		return fullFolderName.Substring(0, pos);
	}

	/// <summary>
	/// Works only with '/' separators and returns the longest shared prefix that ends in '/'. For
	/// example, "a/b/c.cs" and "a/b/d.cs" give "a/b/", and scanning stops at the first mismatch.
	/// </summary>
	public static string GetCommonFolder(string fileName, string fileName2)
	{
		string commonFolder = "";
		int pos = -1;
		while ((pos = fileName.IndexOf('/', pos + 1)) > -1)
		{
			if (StringHelper.StartsWithAt(fileName2, 0, fileName.Substring(0, pos + 1), false, false))
			{
				commonFolder = fileName.Substring(0, pos + 1);
			}
			else
			{
				return commonFolder;
			}
		}
		return commonFolder;
	}

	public static bool StringInList(List<string> list, string value)
	{
		foreach (string item in list)
		{
			// The comparison ignores case and uses ordinal rules.
			if (string.Equals(item, value, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the segments left after the shared leading ones, each followed by the platform
	/// separator and starting with one. For example, "x\y\a.cs" and "x\z\b.cs" give "\y\a.cs\" and
	/// "\z\b.cs\". Only fileName decides the delimiter. Names equal apart from case, or a fileName
	/// without any delimiter, give "" for both.
	/// </summary>
	public static void ExtractFolders(string fileName, string fileName2, out string extractedFolders, out string extractedFolders2)
	{
		extractedFolders = "";
		extractedFolders2 = "";

		if (string.Equals(fileName, fileName2, StringComparison.OrdinalIgnoreCase))
		{
			return;
		}

		char folderDelim = '\0';
		if (StringHelper.IndexOf(fileName, "\\") > -1)
		{
			folderDelim = '\\';
		}
		else if (fileName.IndexOf('/') > -1)
		{
			folderDelim = '/';
		}
		if (folderDelim != '\0')
		{
			string[] folders1 = StringHelper.Split(fileName, folderDelim, false);
			string[] folders2 = StringHelper.Split(fileName2, folderDelim, false);

			extractedFolders = Path.DirectorySeparatorChar.ToString();
			extractedFolders2 = Path.DirectorySeparatorChar.ToString();

			for (int i = 0; i < folders1.Length; i++)
			{
				if (i == folders2.Length)
				{
					for (int j = i; j < folders1.Length; j++)
					{
						extractedFolders += folders1[j] + Path.DirectorySeparatorChar;
					}
					return;
				}
				else if (folders1[i] != folders2[i])
				{
					for (int j = i; j < folders1.Length; j++)
					{
						extractedFolders += folders1[j] + Path.DirectorySeparatorChar;
					}
					for (int j = i; j < folders2.Length; j++)
					{
						extractedFolders2 += folders2[j] + Path.DirectorySeparatorChar;
					}
					return;
				}
				else if (i == folders1.Length - 1 && i < folders2.Length - 1)
				{
					for (int j = i + 1; j < folders2.Length; j++)
					{
						extractedFolders2 += folders2[j] + Path.DirectorySeparatorChar;
					}
					return;
				}
			}
		}
		return;
	}

	/// <summary>
	/// Both strings must share the text before their first ':', compared without regard to case.
	/// After that, the first path segment after the colon is compared. For example,
	/// "ftp:\host\dir\a" and "ftp:\host\dir\b" both give "\host" and match.
	/// </summary>
	public static bool IsWithinRemoteUri(string fromProjectItemConnUri, string docPathBeingAdded)
	{
		int pos1 = fromProjectItemConnUri.IndexOf(':');
		int pos2 = docPathBeingAdded.IndexOf(':');
		if (pos1 == -1 || pos2 == -1)
		{
			return false;
		}
		string s1 = fromProjectItemConnUri.Substring(0, pos1).Trim();
		string s2 = docPathBeingAdded.Substring(0, pos2).Trim();
		if (string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase) == false)
		{
			return false;
		}
		if (pos1 + 1 == fromProjectItemConnUri.Length && pos2 + 1 == docPathBeingAdded.Length)
		{
			return false;
		}
		else if (pos1 + 1 == fromProjectItemConnUri.Length || pos2 + 1 == docPathBeingAdded.Length)
		{
			//definitely not the same level
			return false;
		}
		string s3 = fromProjectItemConnUri.Substring(pos1 + 1).TrimStart();
		string s4 = docPathBeingAdded.Substring(pos2 + 1).TrimStart();
		int pos3 = s3.IndexOf(Path.DirectorySeparatorChar);
		int pos4 = s4.IndexOf(Path.DirectorySeparatorChar);
		if (pos3 == -1 || pos4 == -1)
		{
			return false;
		}
		int pos5 = s3.IndexOf(Path.DirectorySeparatorChar, pos3 + 1);
		int pos6 = s4.IndexOf(Path.DirectorySeparatorChar, pos4 + 1);
		if (pos5 == -1 && pos6 == -1)
		{
			//remote with one folder which must be the same
			return true;
		}
		else if (pos5 == -1 || pos6 == -1)
		{
			return false;
		}
		string s5 = s3.Substring(0, pos5).Trim();
		string s6 = s4.Substring(0, pos6).Trim();
		if (string.Equals(s5, s6, StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		return false;
	}
}
