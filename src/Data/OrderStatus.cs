/*
 * An order status: IEN and name, resolved as an order's Status pointer.
 */
namespace BMS.VistaIntegration.Data
{
	public class OrderStatus
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
