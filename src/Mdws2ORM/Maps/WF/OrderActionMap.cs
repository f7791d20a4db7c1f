/*
 * Maps subfile 100.008 entries to OrderAction, reading the .01 date. GetSubEntities then sets each
 * action's Order through SetParent.
 */
using BMS.VistaIntegration.Data.WF;
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.WF
{
	public class OrderActionMap : SubEntityMap<OrderAction>
	{
		public override OrderAction NewEntity(string ien) { return new OrderAction { IEN = ien }; }

		public override string File { get { return "100.008"; } }

		protected override void MapFields()
		{
			MapDateTime(".01", (m, d) => m.DateTime = d);
		}

		/// <summary>
		/// The cast throws InvalidCastException unless parent is an Order or null.
		/// </summary>
		public override void SetParent(OrderAction entity, object parent)
		{
			entity.Order = (Order)parent;
		}
	}
}
