/*
 * A facility movement type: IEN and name, filled by FacilityMovementTypeMap.
 */
namespace BMS.VistaIntegration.Data
{
	public class FacilityMovementType
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
