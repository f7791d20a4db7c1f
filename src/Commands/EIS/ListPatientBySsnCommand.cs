/*
 * Looks up patients one SSN at a time through the SSN index, returning matches in input order and
 * logging a masked SSN for each miss.
 */
using BMS.Utils;
using System.Collections.Generic;
using System.Linq;
using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.EIS
{
	public class ListPatientBySsnCommand
	{
		public IEnumerable<string> SSNs { get; set; }

		public IList<Patient> Execute(ISession session)
		{
			var result = new List<Patient>();
			var builder = new ListParamBuilder();
			builder.Index("SSN");
			builder.Number("1");
			foreach (var item in SSNs)
			{
				// Dashes are stripped only for the index search; the match check below compares
				// against the original item.
				var ssn = item.Replace("-", "");
				var param = builder.Partial(ssn).Build();
				var pat = session.List<Patient>(param, "")
								 .Select(s => s.Entity)
								 .SingleOrDefault();

				if (pat == null || pat.SocialSecurityNumber != item)
				{
					var logger = new BmsLogger("ListPatientBySsnCommand");
					// Only the last four characters are logged; inputs of four or fewer characters
					// log just the mask.
					var maskedSsn = "***-**-" + (item.Length > 4 ? item.Substring(item.Length - 4) : string.Empty);
					logger.LogFormat(BmsLogger.Level.LOCAL, "Patient with ssn {0} was not found", maskedSsn);
					continue;
				}
				result.Add(pat);
			}
			return result;
		}
	}
}
