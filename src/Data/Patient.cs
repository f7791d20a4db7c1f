/*
 * A patient with name, social security number and a pointer to its treating specialty.
 */
namespace BMS.VistaIntegration.Data
{
	public class Patient
	{
		public string IEN { get; set; }
		public string Name { get; set; }
		public string SocialSecurityNumber { get; set; }
		public FacilityTreatingSpecialty TreatingSpecialty { get; set; }
	}
}
