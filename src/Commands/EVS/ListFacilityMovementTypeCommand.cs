/*
 * Closes BaseListEntityCommand over FacilityMovementType and adds no members of its own.
 */
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.EntityCommands;

namespace BMS.VistaIntegration.Mdws.Commands.EVS
{
	public class ListFacilityMovementTypeCommand : BaseListEntityCommand<FacilityMovementType>
	{
	}
}
