using System;
using System.Collections.Generic;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands
{
	/// <summary>
	/// Builds the M test of a period on one variable, e.g. "x'&lt;3121201,x&lt;3121215" (the end
	/// excluded), and puts it into the format's {0}. Empty when both bounds are null.
	/// </summary>
	public class ScreenPeriodBuilder
	{
		private string format = "{0}";
		private string variable;

		public ScreenPeriodBuilder Format(string format)
		{
			this.format = format;
			return this;
		}

		public ScreenPeriodBuilder Variable(string variable)
		{
			this.variable = variable;
			return this;
		}

		public string Build(DateTime? start, DateTime? end)
		{
			var tests = new List<string>();

			if (start.HasValue)
				tests.Add(variable + "'<" + Converters.ToInternalFormat(start.Value));

			if (end.HasValue)
				tests.Add(variable + "<" + Converters.ToInternalFormat(end.Value));

			return tests.Count > 0 ? string.Format(format, string.Join(",", tests)) : string.Empty;
		}
	}
}
