/*
 * One movement as PatientMovementMap reads it. Ward and bed arrive as raw IENs in WardLocationId
 * and RoomBedId, and that map never sets Ward or Bed.
 */
using System;

namespace BMS.VistaIntegration.Data
{
	public class PatientMovement
	{
		public string IEN { get; set; }
		public DateTime DateTime { get; set; }
		public string TransactionTypeId { get; set; }
		public string PatientId { get; set; }
		public FacilityMovementType TypeOfMovement { get; set; }
		public string WardLocationId { get; set; }
		public WardLocation Ward { get; set; }
		public string RoomBedId { get; set; }
		public RoomBed Bed { get; set; }
		public FacilityTreatingSpecialty TreatingSpecialty { get; set; }
	}
}
