// the methods every type has from System.Object
internal static class _g1020
{
	public static bool _g1029(string name)
	{
		switch (name)
		{
			case "Equals":
			case "GetHashCode":
			case "GetType":
			case "ToString":
			case "ReferenceEquals":
			case "MemberwiseClone":
			case "Finalize":
				return true;
			default:
				return false;
		}
	}
}
