// Stands in for UnityEngine.Debug: each log is one line on standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string level, object message)
		{
			string text = (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " | ");
			Console.Out.WriteLine(level + text);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}
}
