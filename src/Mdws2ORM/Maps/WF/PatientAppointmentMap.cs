/*
 * Maps subfile 2.98 entries to PatientAppointment. It has no Location; entries are read through
 * GetSubEntities, which then assigns the parent Patient.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.WF
{
	public class PatientAppointmentMap : SubEntityMap<PatientAppointment>
	{
		public override PatientAppointment NewEntity(string ien) { return new PatientAppointment { IEN = ien }; }

		public override string File { get { return "2.98"; } }

		protected override void MapFields()
		{
			// The appointment's IEN is its date and time.
			MapDateTime(".001", (m, d) => m.AppointmentDateTime = d);
			// The clinic stays a raw IEN string, not a resolved HospitalLocation.
			MapFreeText(".01", (m, s) => m.ClinicId = s);
		}

		/// <summary>
		/// The cast throws InvalidCastException unless parent is a Patient or null.
		/// </summary>
		public override void SetParent(PatientAppointment entity, object parent)
		{
			entity.Patient = (Patient)parent;
		}
	}
}
