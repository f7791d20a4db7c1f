/*
 * Closes BaseListEntityCommand over Specialty and adds no members of its own.
 */
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.EntityCommands;

namespace BMS.VistaIntegration.Mdws.Commands.EIS
{
	public class ListSpecialtyCommand : BaseListEntityCommand<Specialty>
	{
	}
}
