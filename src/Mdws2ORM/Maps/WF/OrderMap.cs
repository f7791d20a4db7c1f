/*
 * Maps file 100 entries to Order. The patient IEN is cut from a variable pointer, the item IENs
 * are split from a comma list, and status and ward are resolved pointers.
 */
using System;
using System.Linq;
using BMS.VistaIntegration.Data.WF;
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.WF
{
	public class OrderMap : EntityMap<Order>
	{
		public override string Location { get { return "OR(100,"; } }
		public override Order NewEntity(string ien) { return new Order { IEN = ien }; }

		public override string File { get { return "100"; } }

		protected override void MapFields()
		{
			// The object of the order is a variable pointer, e.g. "5;DPT(" for patient 5.
			MapFreeText(".02", (m, s) => m.PatientId = s.Split(';')[0]);
			// Empty pieces are dropped, so an empty field gives an empty list; "3,9" gives "3" and
			// "9".
			MapFreeText(".1", (m, s) => m.OrderableItemIds = s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList());
			// Fields 5 and 6 yield objects rather than IEN strings.
			MapPointer<OrderStatus>("5", (m, p) => m.Status = p);
			MapPointer<WardLocation>("6", (m, p) => m.Ward = p);
		}
	}
}
