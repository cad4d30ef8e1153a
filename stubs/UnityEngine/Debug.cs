// Engine stand-in: UnityEngine.Debug, the log written to the console (errors and exceptions to
// standard error). The host can read what was logged through PlayerHost.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public class Debug
	{
		internal static void Write(LogType type, string message)
		{
			PlayerHost.RecordLog(type, message);
			if (type == LogType.Log || type == LogType.Warning)
				Console.Out.WriteLine(type == LogType.Warning ? "Warning: " + message : message);
			else
				Console.Error.WriteLine((type == LogType.Exception ? "" : type + ": ") + message);
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(LogType.Log, Text(message)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
		public static void LogError(object message) { Write(LogType.Error, Text(message)); }

		public static void LogException(Exception exception)
		{
			PlayerHost.RecordException(exception);
			Write(LogType.Exception, exception == null ? "Null" : exception.ToString());
		}

	}
}
