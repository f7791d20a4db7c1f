/*
 * A ward with its name and a resolved pointer to its specialty.
 */
namespace BMS.VistaIntegration.Data
{
	public class WardLocation
	{
		public string IEN { get; set; }
		public string Name { get; set; }
		public Specialty Specialty { get; set; }
	}
}
