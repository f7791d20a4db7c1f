/*
 * A medical center division: IEN and name, referenced by scheduled admissions.
 */
namespace BMS.VistaIntegration.Data
{
	public class MedicalCenterDivision
	{
		public string IEN { get; set; }
		public string Name { get; set; }
	}
}
