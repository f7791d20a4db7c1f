/*
 * One action of an order: its date, with Order set as the parent.
 */
using System;

namespace BMS.VistaIntegration.Data.WF
{
	public class OrderAction
	{
		public string IEN { get; set; }
		public DateTime DateTime { get; set; }
		public Order Order { get; set; }
	}
}
