/*
 * Maps file 405.3 entries to MasMovementTransactionType, reading only field .01 into Name, with
 * the IEN set at creation.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EVS
{
	public class MasMovementTransactionTypeMap : EntityMap<MasMovementTransactionType>
	{
		public override string Location { get { return "DG(405.3,"; } }
		public override MasMovementTransactionType NewEntity(string ien) { return new MasMovementTransactionType { IEN = ien }; }

		public override string File { get { return "405.3"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
