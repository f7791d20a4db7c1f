/*
 * Maps file 44 entries to HospitalLocation: field .01 becomes the name, and field 42 becomes a
 * pointer to a ward.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class HospitalLocationMap : EntityMap<HospitalLocation>
	{
		public override string Location { get { return "SC("; } }
		public override HospitalLocation NewEntity(string ien) { return new HospitalLocation { IEN = ien }; }

		public override string File { get { return "44"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
			// Field 42 becomes a WardLocation object rather than an IEN string.
			MapPointer<WardLocation>("42", (m, p) => m.WardLocation = p);
		}
	}
}
