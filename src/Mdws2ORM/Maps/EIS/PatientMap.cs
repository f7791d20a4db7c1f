using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class PatientMap : EntityMap<Patient>
	{
		public override string Location { get { return "DPT("; } }
		public override Patient NewEntity(string ien) { return new Patient { IEN = ien }; }

		public override string File { get { return "2"; } }

		protected override void MapFields()
		{
			MapFreeText(".01", (m, s) => m.Name = s);
			// The program keeps SSNs as 123-45-6789 (ListPatientBySsnCommand matches them so); the
			// site stores nine digits.
			MapFreeText(".09", (m, s) => m.SocialSecurityNumber = s.Length == 9 ? s.Insert(5, "-").Insert(3, "-") : s);
			MapPointer<FacilityTreatingSpecialty>(".103", (m, p) => m.TreatingSpecialty = p);
		}
	}
}
