/*
 * A site known only by name, which is passed to MdwsClient and logged.
 */
namespace BMS.VistaIntegration.Data
{
	public class VistASite
	{
		public string Name { get; set; }
	}
}
