/*
 * Maps file 41.1 entries to ScheduledAdmission. Field .01 keeps the patient as a raw IEN, field 2
 * is the reservation date, and fields 8, 9 and 10 resolve to ward, treating specialty and
 * division.
 */
using BMS.VistaIntegration.Data.WF;
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.WF
{
	public class ScheduledAdmissionMap : EntityMap<ScheduledAdmission>
	{
		public override string Location { get { return "DGS(41.1,"; } }
		public override ScheduledAdmission NewEntity(string ien) { return new ScheduledAdmission { IEN = ien }; }

		public override string File { get { return "41.1"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.PatientId = s);
			MapDateTime("2", (m, d) => m.ReservationDateTime = d);
			MapPointer<WardLocation>("8", (m, p) => m.Ward = p);
			MapPointer<FacilityTreatingSpecialty>("9", (m, p) => m.TreatingSpecialty = p);
			MapPointer<MedicalCenterDivision>("10", (m, p) => m.Division = p);
		}
	}
}
