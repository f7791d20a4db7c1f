/*
 * Maps file 42 entries to WardLocation: field .01 gives the name, and field .017 a resolved
 * Specialty.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class WardLocationMap : EntityMap<WardLocation>
	{
		public override string Location { get { return "DIC(42,"; } }
		public override WardLocation NewEntity(string ien) { return new WardLocation { IEN = ien }; }

		public override string File { get { return "42"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
			// Field .017 yields a Specialty object, not the raw IEN.
			MapPointer<Specialty>(".017", (m, p) => m.Specialty = p);
		}
	}
}
