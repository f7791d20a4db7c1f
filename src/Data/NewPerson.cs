/*
 * A person entry: IEN and name, filled by NewPersonMap from field .01.
 */
namespace BMS.VistaIntegration.Data
{
	public class NewPerson
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
