using System;
using System.Diagnostics;

namespace BMS.Utils
{
	/// <summary>
	/// Writes messages and exceptions to System.Diagnostics.Trace.
	/// </summary>
	public static class Tracer
	{
		public static void TraceMessage(string message)
		{
			Trace.WriteLine(message);
		}

		public static void TraceException(Exception exception)
		{
			Trace.WriteLine(exception.ToString());
		}
	}
}
