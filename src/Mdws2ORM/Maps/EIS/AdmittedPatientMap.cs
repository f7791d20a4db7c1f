/*
 * Maps file 2 entries to AdmittedPatient, reading field .105 only, kept as free text in
 * AdmissionIen.
 */
using BMS.VistaIntegration.Data;

namespace Mdws2ORM.Maps.EIS
{
	public class AdmittedPatientMap : EntityMap<AdmittedPatient>
	{
		public override string Location { get { return "DPT("; } }
		public override AdmittedPatient NewEntity(string ien) { return new AdmittedPatient { IEN = ien }; }

		public override string File { get { return "2"; } }

		protected override void MapFields()
		{
			MapFreeText(".105", (m, s) => m.AdmissionIen = s);
		}
	}
}
