/*
 * Combines the date-period screen with entity listing by passing each fetch to
 * EntityCommandStrategy, which returns the items and the last entry read.
 */
using System.Collections.Generic;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.EntityCommands
{
	public abstract class BaseListEntityPeriodCommand<T> : BaseListPeriodCommand<T> where T : class
	{
		protected override List<T> GetList(ISession session, ListParam param, out Entry lastEntry)
		{
			return EntityCommandStrategy.Execute<T>(session, param, this, out lastEntry);
		}
	}
}
