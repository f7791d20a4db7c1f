namespace BMS.VistaIntegration.Data
{
	/// <summary>
	/// MAS movement transaction types (file 405.3) by their IEN.
	/// </summary>
	public enum MovementTransactionType
	{
		Admission = 1,
		Transfer = 2,
		Discharge = 3,
		SpecialtyTransfer = 6
	}
}
