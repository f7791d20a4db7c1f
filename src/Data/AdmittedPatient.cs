/*
 * A patient IEN with its admission IEN, as AdmittedPatientMap reads them.
 */
namespace BMS.VistaIntegration.Data
{
	public class AdmittedPatient
	{
		public string IEN { get; set; }
		public string AdmissionIen { get; set; }
	}
}
