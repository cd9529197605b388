namespace SelsaRen.Log
{
	/// <summary>
	/// Additional config for Config class from CoreLog.
	/// Sets up config for logging (Common library) and
	/// resolves assingment issues
	/// </summary>
	public class Config : CoreConfig
	{
		#region Constructors

		/// <summary>
		/// Additional advanced static constructor of Config class.
		/// </summary>
		static Config()
		{
			// Runs once, before the first use of Config, so Common logging is intercepted before
			// any logging is configured through this class; an exception here makes the type
			// unusable for the rest of the process.
			Initialize();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Configures logging for SelsaRen.Log namespace.
		/// </summary>
		public static void ConfigureLogging(LoggingConfiguration config)
		{
			// Passes straight to the base class; the static constructor above is what adds the
			// interception.
			CoreConfig.ConfigureLogging(config);
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private static void Initialize()
		{
			CommonLoggingConfig.InterceptCommonLogging();
		}

		#endregion
	}
}
