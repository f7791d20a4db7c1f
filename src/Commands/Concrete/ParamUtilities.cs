using System;
using System.Collections.Generic;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete
{
	/// <summary>
	/// Partial-match values of FileMan dates: the first five characters (YYYMM) name a month, e.g.
	/// "31212" for December 2012.
	/// </summary>
	public static class ParamUtilities
	{
		public static string GetMonthPart(DateTime date)
		{
			return Converters.ToInternalFormat(date).Substring(0, 5);
		}

		/// <summary>
		/// Each month from start's to end's, both included.
		/// </summary>
		public static List<string> GetPartMonthBetweenDates(DateTime start, DateTime end)
		{
			var result = new List<string>();

			for (var month = new DateTime(start.Year, start.Month, 1); month <= end; month = month.AddMonths(1))
				result.Add(GetMonthPart(month));

			return result;
		}
	}
}
