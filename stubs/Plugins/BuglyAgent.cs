// Plugin stand-in: Tencent Bugly's BuglyAgent (global namespace). Enabling the exception handler routes the
// process's unhandled exceptions to Debug.LogException instead of a crash-report server.
using System;
using UnityEngine;

public static class BuglyAgent
{
	static bool exceptionHandlerEnabled;

	public static void EnableExceptionHandler()
	{
		if (exceptionHandlerEnabled)
			return;
		exceptionHandlerEnabled = true;
		AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
		{
			Exception exception = e.ExceptionObject as Exception;
			if (exception != null)
				Debug.LogException(exception);
		};
	}
}
