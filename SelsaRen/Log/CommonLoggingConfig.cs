using SelsaRen.Common.Logging;
using System.Linq;

namespace SelsaRen.Log
{
	/// <summary>
	/// Sets the message logger for the Common library.
	/// </summary>
	public static class CommonLoggingConfig
	{
		#region Public methods

		/// <summary>
		/// Intercepts logger messages passed from the Common library and sends them
		/// to the Engine's CoreEngineer interface for processing.
		/// </summary>
		public static void InterceptCommonLogging()
		{
			// Pre-release just to make sure we notice internal errors early
			if (!EnforceCommonAndEngineLoggingLevelEquality())
			{
				// Thrown before the handler is attached, so a mismatch leaves no messages
				// forwarded to the engine.
				throw new LogException("Internal error (30): Please contact support department at support@vendor.example");
			}

			// This will cause all messages received by the Logger to be passed to the Engine.
			Logger.Level = LoggingLevel.All;
			// Detaching first keeps repeated calls from attaching the handler twice and logging
			// each message twice.
			Logger.MessageLogged -= LoggerMessageLogged;
			Logger.MessageLogged += LoggerMessageLogged;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Converts a LoggingLevel instance from Common library to a equivalent LogMessageLevel instance
		/// used by the Engine library
		/// </summary>
		/// <param name="level">Instance of LoggingLevel to convert</param>
		/// <returns>Returns the converted LogMessageLevel instance</returns>
		private static LogMessageLevel ConvertFromCommonToEngineLoggingLevel(LoggingLevel level)
		{
			// Can't do optimal cast form int.MaxValue to uint :(
			if ((int)level == int.MaxValue)
			{
				// Common's catch-all level is int.MaxValue, which a plain cast would not map to
				// the engine's EVERYTHING value, so it is handled separately.
				return LogMessageLevel.EVERYTHING;
			}
			else
			{
				// A direct cast keeps the same number, relying on the enum values checked in
				// EnforceCommonAndEngineLoggingLevelEquality.
				return (LogMessageLevel)level;
			}
		}

		/// <summary>
		/// Indicates whether the LoggingLevel instance from Common library is
		/// equal to a equivalent LogMessageLevel instance used by the Engine library.
		/// Used to verify that enum values between the two libraries are kept in sync.
		/// </summary>
		/// <param name="commonLevel">The instance of the logging level from Common library to check for equality</param>
		/// <param name="engineLevel">The instance of the logging level from Engine library to check for equality</param>
		/// <returns>Returns true if the logging levels are equal, otherwise false</returns>
		private static bool CommonAndEngineLoggingLevelEquals(LoggingLevel commonLevel, LogMessageLevel engineLevel)
		{
			// Compared as int, so only the numeric values have to match, not the names.
			return (int)commonLevel == (int)engineLevel;
		}

		/// <summary>
		/// Indicates whether all the (IMPORTANT) logging levels in Common library are equal
		/// to equivalent logging levels in the Engine library.
		/// Used to verify that important enum values between the two libraries were kept in sync.
		/// </summary>
		/// <returns>Returns true if all checked logging levels are equal, otherwise false</returns>
		private static bool EnforceCommonAndEngineLoggingLevelEquality()
		{
			// Only these levels are checked; any other level passes through the cast unchecked,
			// and a mismatch there would reach the engine as a different level.
			return CommonAndEngineLoggingLevelEquals(LoggingLevel.Off, LogMessageLevel.OFF) &&
				CommonAndEngineLoggingLevelEquals(LoggingLevel.ErrorsOnly, LogMessageLevel.ERRORS_ONLY) &&
				CommonAndEngineLoggingLevelEquals(LoggingLevel.CommandsAndErrors, LogMessageLevel.COMMANDS_AND_ERRORS) &&
				CommonAndEngineLoggingLevelEquals(LoggingLevel.DebugMessages, LogMessageLevel.DEBUG_MESSAGES) &&
				CommonAndEngineLoggingLevelEquals(LoggingLevel.CasesControl, LogMessageLevel.CASES_CONTROL) &&
				CommonAndEngineLoggingLevelEquals(LoggingLevel.DataCollection, LogMessageLevel.DATA_COLLECTION_MESSAGE);
		}

		/// <summary>
		/// Intercepts a single log message issued by the Common logger and passes it on
		/// to the Engine's CoreEngineer interface.
		/// </summary>
		/// <param name="message">The log message to intercept</param>
		private static void LoggerMessageLogged(LoggingLevel level, string message)
		{
			// Runs on whichever thread raised the Common log event.
			CoreEngineer.Log.Message(ConvertFromCommonToEngineLoggingLevel(level), message);
		}

		#endregion
	}
}
