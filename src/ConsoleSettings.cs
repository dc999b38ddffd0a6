internal static class ConsoleSettings
{
	// the settings a console run converts with
	internal sealed class Session
	{
		public static Session Current { get; } = new Session();

		// the run starts from the settings the user saved last
		public void Apply()
		{
			UserSettings.Load();
		}
	}
}
