// an entry found by its name and type parameter count (Copyright_LorriVik_g3076._g3175)
internal abstract class _g3067
{
	public string _g309 { get; protected set; }
	public int _g232 { get; protected set; }
}
