/*
 * Maps file 405 entries to PatientMovement. Date, transaction type, patient, ward and bed are kept
 * as values or raw IENs. Movement type and treating specialty are resolved pointers.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.WF
{
	public class PatientMovementMap : EntityMap<PatientMovement>
	{
		public override string Location { get { return "DGPM("; } }
		public override PatientMovement NewEntity(string ien) { return new PatientMovement { IEN = ien }; }

		public override string File { get { return "405"; } }

		protected override void MapFields()
		{
			MapDateTime(".01", (m, d) => m.DateTime = d);
			MapFreeText(".02", (m, s) => m.TransactionTypeId = s);
			MapFreeText(".03", (m, s) => m.PatientId = s);
			MapPointer<FacilityMovementType>(".04", (m, p) => m.TypeOfMovement = p);
			// Ward and bed stay IEN strings; Ward and Bed on the entity are left unset here.
			MapFreeText(".06", (m, s) => m.WardLocationId = s);
			MapFreeText(".07", (m, s) => m.RoomBedId = s);
			MapPointer<FacilityTreatingSpecialty>(".09", (m, p) => m.TreatingSpecialty = p);
		}
	}
}
