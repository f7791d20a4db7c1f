/*
 * Builds the list screen from the optional StartDate and EndDate: a subclass configures the shared
 * builder once at construction, and each GetScreen call builds it from the current dates.
 */
using System;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands
{
	public abstract class BaseListPeriodCommand<T> : BaseListCommand<T> where T : class
	{
		private ScreenPeriodBuilder screenPeriodBuilder=new ScreenPeriodBuilder();

		protected abstract void InitScreenPeriodBuilder(ScreenPeriodBuilder screenPeriodBuilder);

		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }

		public BaseListPeriodCommand()
		{
			// Runs the subclass override before that subclass's own constructor body.
			InitScreenPeriodBuilder(screenPeriodBuilder);
		}

		protected string GetPeriodScreen() { return screenPeriodBuilder.Build(StartDate, EndDate); }

		protected override string GetScreen() { return GetPeriodScreen(); }
	}
}
