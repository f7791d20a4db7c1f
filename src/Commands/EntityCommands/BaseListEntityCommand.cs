using System.Collections.Generic;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.EntityCommands
{
	/// <summary>
	/// Lists the entries of T's file through its registered map, with no screen.
	/// </summary>
	public abstract class BaseListEntityCommand<T> : BaseListCommand<T> where T : class
	{
		protected override List<T> GetList(ISession session, ListParam param, out Entry lastEntry)
		{
			return EntityCommandStrategy.Execute<T>(session, param, this, out lastEntry);
		}
	}
}
