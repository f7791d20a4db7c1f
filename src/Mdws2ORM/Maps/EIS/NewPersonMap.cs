/*
 * Maps file 200 entries to NewPerson, reading only field .01 into Name, with the IEN set at
 * creation.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class NewPersonMap : EntityMap<NewPerson>
	{
		public override string Location { get { return "VA(200,"; } }
		public override NewPerson NewEntity(string ien) { return new NewPerson { IEN = ien }; }

		public override string File { get { return "200"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
		}
	}
}
