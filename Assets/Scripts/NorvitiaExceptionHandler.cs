/*
 * A lazily created singleton. It joins a message, an optional stack trace and optional extra text,
 * one per line, into a single Debug.Log entry.
 */
using UnityEngine;

public class NorvitiaExceptionHandler
{
	static NorvitiaExceptionHandler s_Instance = null;
	public static NorvitiaExceptionHandler Instance
	{
		get
		{
			if (s_Instance == null) { s_Instance = new NorvitiaExceptionHandler(); }
			return s_Instance;
		}
	}

	public void CrashLog(string message, string stackTrace = "", string extra = "")
	{
		string report = "CrashLog: " + message;
		if (!string.IsNullOrEmpty(stackTrace))
		{
			report += "\n" + stackTrace;
		}
		if (!string.IsNullOrEmpty(extra))
		{
			report += "\n" + extra;
		}
		Debug.Log(report);
	}
}
