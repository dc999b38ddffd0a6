// an entry found by its name and type parameter count (TypeNameHelper.FindEntry)
internal abstract class NamedEntry
{
	public string FullName { get; protected set; }
	/// <summary>
	/// Zero for a non-generic entry; together with FullName it distinguishes same-named types.
	/// </summary>
	public int Arity { get; protected set; }
}
