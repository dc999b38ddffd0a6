// the methods every type has from System.Object
internal static class ObjectMethods
{
	/// <summary>
	/// exact, case-sensitive names; the static ReferenceEquals and the protected MemberwiseClone
	/// and Finalize count too
	/// </summary>
	public static bool IsObjectMethod(string name)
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
