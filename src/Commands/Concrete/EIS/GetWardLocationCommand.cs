using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.EIS
{
	/// <summary>
	/// Reads one ward location by IEN; null when there is none.
	/// </summary>
	public class GetWardLocationCommand
	{
		public string Ien { get; set; }

		public WardLocation Execute(ISession session)
		{
			return session.Get<WardLocation>(GetParamBuilder.DefaultParam, Ien);
		}
	}
}
