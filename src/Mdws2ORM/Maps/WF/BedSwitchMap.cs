/*
 * Maps file 405 entries to BedSwitch, keeping fields .06 and .07 as raw ward and bed IENs. It is
 * registered only where bed hold is supported.
 */
using BMS.VistaIntegration.Data.WF;
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.WF
{
	public class BedSwitchMap : EntityMap<BedSwitch>
	{
		public override string Location { get { return "DGPM("; } }
		public override BedSwitch NewEntity(string ien) { return new BedSwitch { IEN = ien }; }

		public override string File { get { return "405"; } }

		protected override void MapFields()
		{
			MapFreeText(".06", (m, s) => m.WardLocationId = s);
			MapFreeText(".07", (m, s) => m.RoomBedId = s);
		}
	}
}
