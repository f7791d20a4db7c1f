using System.Diagnostics;

namespace BMS.Utils
{
	/// <summary>
	/// Named logger; each message goes to System.Diagnostics.Trace prefixed with the name and level.
	/// </summary>
	public class BmsLogger
	{
		public enum Level
		{
			LOCAL,
			Debug,
			LOG_DEBUG,
			INFO,
			Warning
		}

		private readonly string name;

		public BmsLogger(string name)
		{
			this.name = name;
		}

		public void LogFormat(Level level, string format, params object[] args)
		{
			Trace.WriteLine(string.Format(format, args), name + " " + level);
		}
	}
}
