/*
 * Maps file 100.01 entries to OrderStatus, reading only field .01 into Name; OrderMap points to
 * these through field 5.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EVS
{
	public class OrderStatusMap : EntityMap<OrderStatus>
	{
		public override string Location { get { return "ORD(100.01,"; } }
		public override OrderStatus NewEntity(string ien) { return new OrderStatus { IEN = ien }; }

		public override string File { get { return "100.01"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
