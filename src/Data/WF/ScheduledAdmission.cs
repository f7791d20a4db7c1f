/*
 * A scheduled admission: patient IEN, reservation time and three resolved pointers (ward, treating
 * specialty and division).
 */
using System;

namespace BMS.VistaIntegration.Data.WF
{
	public class ScheduledAdmission
	{
		public string IEN { get; set; }
		public string PatientId { get; set; }
		public DateTime ReservationDateTime { get; set; }
		public WardLocation Ward { get; set; }
		public FacilityTreatingSpecialty TreatingSpecialty { get; set; }
		public MedicalCenterDivision Division { get; set; }
	}
}
