/*
 * An orderable item: IEN and name; orders keep only the item IENs.
 */
namespace BMS.VistaIntegration.Data
{
	public class OrderableItem
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
