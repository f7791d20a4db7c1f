/*
 * Maps file 40.8 to MedicalCenterDivision objects, creating each one from its IEN and copying
 * field .01 as free text into Name.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EVS
{
	public class MedicalCenterDivisionMap : EntityMap<MedicalCenterDivision>
	{
		public override string Location { get { return "DG(40.8,"; } }
        public override MedicalCenterDivision NewEntity(string ien) { return new MedicalCenterDivision { IEN = ien }; }

		public override string File { get { return "40.8"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
