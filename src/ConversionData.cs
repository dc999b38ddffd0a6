using System.Text;

// one source file of a multi-file conversion: its code as it goes through the passes, its encoding, its path and the
// target file it is written to
public sealed class ConversionData
{
	public string Code { get; private set; }
	public Encoding Encoding { get; }
	public string Path { get; }
	public string Destination { get; }

	/// <summary>
	/// the code is replaced pass by pass through SetCode; path, encoding and destination stay fixed
	/// for the file.
	/// </summary>
	public ConversionData(string code, Encoding encoding, string path, string destination)
	{
		Code = code;
		Encoding = encoding;
		Path = path;
		Destination = destination;
	}

	public string ShortFileName
	{
		get
		{
			return System.IO.Path.GetFileName(Path);
		}
	}

	public void SetCode(string code)
	{
		Code = code;
	}
}
