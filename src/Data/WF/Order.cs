/*
 * An order: patient IEN taken from its variable pointer, orderable item IENs, a status and a ward,
 * all filled by OrderMap.
 */
using System.Collections.Generic;

namespace BMS.VistaIntegration.Data.WF
{
	public class Order
	{
		public string IEN { get; set; }
		public string PatientId { get; set; }
		public List<string> OrderableItemIds { get; set; }
		public OrderStatus Status { get; set; }
		public WardLocation Ward { get; set; }
	}
}
