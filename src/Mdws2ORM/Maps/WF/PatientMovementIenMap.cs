/*
 * Reads file 405 entries as PatientMovementIen, mapping only field .01 as a date and field .02 as
 * text, so fewer fields are requested than by PatientMovementMap.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.WF
{
	public class PatientMovementIenMap : EntityMap<PatientMovementIen>
	{
		public override string Location { get { return "DGPM("; } }
		public override PatientMovementIen NewEntity(string ien) { return new PatientMovementIen { IEN = ien }; }

		public override string File { get { return "405"; } }

		protected override void MapFields()
		{
			MapDateTime(".01", (m, d) => m.MovementDate = d);
			MapFreeText(".02", (m, s) => m.TransactionTypeId = s);
		}
	}
}
