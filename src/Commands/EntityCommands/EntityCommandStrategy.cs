using System.Collections.Generic;
using System.Linq;
using BMS.Utils;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.EntityCommands
{
	/// <summary>
	/// The list call shared by the entity commands: the entities read, and the last entry through
	/// lastEntry (null when none was read).
	/// </summary>
	public static class EntityCommandStrategy
	{
		private readonly static BmsLogger logger = new BmsLogger("Vista Integration: EntityCommandStrategy:");

		public static List<T> Execute<T>(ISession session, ListParam param, BaseListCommand<T> command, out Entry lastEntry) where T : class
		{
			var entries = session.List<T>(param, string.Empty);
			lastEntry = entries.LastOrDefault();

			logger.LogFormat(BmsLogger.Level.Debug, "{0}: count - {1}", command.GetType().Name, entries.Count);
			return entries.Select(s => s.Entity).ToList();
		}
	}
}
