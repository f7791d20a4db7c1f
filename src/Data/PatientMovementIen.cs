/*
 * A lightweight movement with only IEN, date and transaction type, as PatientMovementIenMap reads
 * it.
 */
using System;

namespace BMS.VistaIntegration.Data
{
	public class PatientMovementIen
	{
		public string IEN { get; set; }
		public DateTime MovementDate { get; set; }
		public string TransactionTypeId { get; set; }
	}
}
