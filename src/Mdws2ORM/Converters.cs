using System;
using System.Globalization;

namespace Mdws2ORM
{
	/// <summary>
	/// FileMan's internal date form: YYYMMDD.HHMMSS, YYY being the year less 1700 and the time's
	/// trailing zeros dropped, e.g. 2012-12-01 08:30 is 3121201.083.
	/// </summary>
	public static class Converters
	{
		public static string ToInternalFormat(DateTime dateTime)
		{
			var date = ((dateTime.Year - 1700) * 10000 + dateTime.Month * 100 + dateTime.Day).ToString(CultureInfo.InvariantCulture);
			var time = dateTime.ToString("HHmmss", CultureInfo.InvariantCulture).TrimEnd('0');
			return time.Length > 0 ? date + "." + time : date;
		}

		public static DateTime FromInternalFormat(string value)
		{
			var parts = value.Split('.');
			var date = int.Parse(parts[0], CultureInfo.InvariantCulture);
			var time = (parts.Length > 1 ? parts[1] : string.Empty).PadRight(6, '0');
			return new DateTime(date / 10000 + 1700, date / 100 % 100, date % 100,
								int.Parse(time.Substring(0, 2)), int.Parse(time.Substring(2, 2)), int.Parse(time.Substring(4, 2)));
		}
	}
}
