/*
 * Lists WardLocation entities entirely through behavior inherited from BaseListEntityCommand.
 */
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.EntityCommands;

namespace BMS.VistaIntegration.Mdws.Commands.EIS
{
	public class ListWardLocationCommand : BaseListEntityCommand<WardLocation>
	{
	}
}
