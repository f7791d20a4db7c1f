/*
 * Maps file 42.4 entries to Specialty, reading only field .01 into Name, with the IEN set at
 * creation.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class SpecialtyMap : EntityMap<Specialty>
	{
		public override string Location { get { return "DIC(42.4,"; } }
		public override Specialty NewEntity(string ien) { return new Specialty { IEN = ien }; }

		public override string File { get { return "42.4"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
