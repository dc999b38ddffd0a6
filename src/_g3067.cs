// an entry found by its name and type parameter count (Copyright_LorriVik_g3076._g3175)
internal abstract class NamedEntry
{
	public string FullName { get; protected set; }
	public int Arity { get; protected set; }
}
