/*
 * A movement transaction type: IEN and name, filled by MasMovementTransactionTypeMap.
 */
namespace BMS.VistaIntegration.Data
{
	public class MasMovementTransactionType
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
