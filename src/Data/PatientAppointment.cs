/*
 * An appointment whose IEN is its date; Patient is the parent set through SetParent.
 */
using System;

namespace BMS.VistaIntegration.Data
{
	public class PatientAppointment
	{
		public string IEN { get; set; }
		public DateTime AppointmentDateTime { get; set; }
		public string ClinicId { get; set; }
		public Patient Patient { get; set; }
	}
}
