/*
 * Maps file 405.1 entries to FacilityMovementType, reading only field .01 into Name.
 * PatientMovementMap points to these through field .04.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EVS
{
	public class FacilityMovementTypeMap : EntityMap<FacilityMovementType>
	{
		public override string Location { get { return "DG(405.1,"; } }
		public override FacilityMovementType NewEntity(string ien) { return new FacilityMovementType { IEN = ien }; }

		public override string File { get { return "405.1"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
