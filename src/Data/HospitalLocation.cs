/*
 * A hospital location with its name and the ward it points to.
 */
namespace BMS.VistaIntegration.Data
{
	public class HospitalLocation
	{
		public string IEN { get; set; }
		public string Name { get; set; }
		public WardLocation WardLocation { get; set; }
	}
}
