using System;
using System.Collections.Generic;

namespace SELLATIA.MobileSDK
{
	/// <summary>
	/// SDK logging. Nothing is written here: each line and each exception is raised as an event,
	/// so the app decides where SDK output goes.
	/// </summary>
	public static class LogManager
	{
		public static event EventHandler<LogEventArgs> OnLogEvent;
		public static event EventHandler<LogExceptionEventArgs> OnLogException;

		/// <summary>
		/// The message is formatted only when arguments are given, so a preformatted text may hold braces.
		/// </summary>
		public static void ShowDebug(string format, params object[] args)
		{
			OnLogEvent?.Invoke(null, new LogEventArgs { Details = Format(format, args) });
		}

		public static void LogException(Exception ex, string details = "", Dictionary<string, string> customData = null)
		{
			OnLogException?.Invoke(null, new LogExceptionEventArgs { LoggedException = ex, Details = details, CustomData = customData });
		}

		/// <summary>
		/// Logs a message without an exception; the message itself becomes the logged exception.
		/// </summary>
		public static void LogException(string format, params object[] args)
		{
			var details = Format(format, args);
			LogException(new Exception(details), details);
		}

		static string Format(string format, object[] args)
		{
			return (args == null || args.Length == 0) ? format : string.Format(format, args);
		}
	}

	public class LogEventArgs : EventArgs
	{
		public string Details { get; set; }
	}

	public class LogExceptionEventArgs : EventArgs
	{
		public Exception LoggedException { get; set; }
		public string Details { get; set; }
		public Dictionary<string, string> CustomData { get; set; }
	}
}
