using System.Collections.Generic;
using System.Linq;
using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.EIS
{
	/// <summary>
	/// Lists the patients that have a current admission, in IEN order.
	/// </summary>
	public class ListAdmittedPatientsForUpdateCommand
	{
		private const string Screen = "I $P(^(.105),U,1)'=\"\"";

		public int? MaxCount { get; set; }

		public List<Patient> Execute(ISession session)
		{
			var result = new List<Patient>();

			var builder = new ListParamBuilder();
			builder.Index("#");
			builder.Screen(Screen);

			if (MaxCount.HasValue)
				builder.Number(MaxCount.Value.ToString());

			// A page with exactly MaxCount entries may have more behind it, so the next page
			// starts after the last IEN read.
			bool more = true;

			while (more)
			{
				var entries = session.List<Patient>(builder.Build(), string.Empty);
				result.AddRange(entries.Select(s => s.Entity));

				more = MaxCount.HasValue ? MaxCount.Value == entries.Count : false;

				if (more)
					builder.From(entries.Last().Ien);
			}

			return result;
		}
	}
}
