/*
 * A treating specialty: IEN and name, filled by FacilityTreatingSpecialtyMap.
 */
namespace BMS.VistaIntegration.Data
{
	public class FacilityTreatingSpecialty
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
