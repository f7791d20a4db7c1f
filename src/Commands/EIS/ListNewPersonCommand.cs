/*
 * Lists NewPerson entities within the date period, screening on piece 7 of node 1, which is held
 * in variable x.
 */
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.EntityCommands;

namespace BMS.VistaIntegration.Mdws.Commands.EIS
{
	public class ListNewPersonCommand : BaseListEntityPeriodCommand<NewPerson>
	{
		protected override void InitScreenPeriodBuilder(ScreenPeriodBuilder screenPeriodBuilder)
		{
			screenPeriodBuilder.Format("S x=$P(^(1),U,7)  I {0}").Variable("x");
		}
	}
}
