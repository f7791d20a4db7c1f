/*
 * Maps file 45.7 entries to FacilityTreatingSpecialty, reading only field .01 into Name.
 * Movements, patients and scheduled admissions point to these entries.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class FacilityTreatingSpecialtyMap : EntityMap<FacilityTreatingSpecialty>
	{
		public override string Location { get { return "DIC(45.7,"; } }
		public override FacilityTreatingSpecialty NewEntity(string ien) { return new FacilityTreatingSpecialty { IEN = ien }; }

		public override string File { get { return "45.7"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
