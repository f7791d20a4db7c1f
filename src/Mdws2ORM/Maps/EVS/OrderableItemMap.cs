/*
 * Maps file 101.43 entries to OrderableItem, reading only field .01 into Name, with the IEN set at
 * creation.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EVS
{
	public class OrderableItemMap : EntityMap<OrderableItem>
	{
		public override string Location { get { return "ORD(101.43,"; } }
		public override OrderableItem NewEntity(string ien) { return new OrderableItem { IEN = ien }; }

		public override string File { get { return "101.43"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
