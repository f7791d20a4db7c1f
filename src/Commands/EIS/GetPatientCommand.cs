using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.EIS
{
	/// <summary>
	/// Reads one patient by IEN; null when there is none.
	/// </summary>
	public class GetPatientCommand
	{
		public string Ien { get; set; }

		public Patient Execute(ISession session)
		{
			return session.Get<Patient>(GetParamBuilder.DefaultParam, Ien);
		}
	}
}
