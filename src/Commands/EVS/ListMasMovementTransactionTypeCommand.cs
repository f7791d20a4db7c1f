/*
 * Declares the list command for MasMovementTransactionType; all its behavior comes from
 * BaseListEntityCommand.
 */
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.EntityCommands;

namespace BMS.VistaIntegration.Mdws.Commands.EVS
{
    public class ListMasMovementTransactionTypeCommand : BaseListEntityCommand<MasMovementTransactionType>
    {
    }
}
