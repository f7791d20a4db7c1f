/*
 * A specialty: IEN and name, pointed to by WardLocation.Specialty.
 */
namespace BMS.VistaIntegration.Data
{
	public class Specialty
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
