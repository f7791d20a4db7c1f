using System;
using System.Collections.Generic;
using System.Linq;
using BMS.VistaIntegration.Data.WF;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.WF
{
    /// <summary>
    /// Lists the scheduled admissions whose reservation falls in the period, of one patient when
    /// PatientIen is given.
    /// </summary>
    public class ListScheduledAdmissionCommand
    {
        private const string PatientScreenFormat = "I $P(^(0),U,1)={0} ";

        private readonly ScreenPeriodBuilder screenPeriodBuilder =
            new ScreenPeriodBuilder().Format("S x=$P(^(0),U,2) I {0}").Variable("x");

        public string PatientIen { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public int? MaxCount { get; set; }

        private string GetScreen()
        {
            var patientScreen = (!string.IsNullOrEmpty(PatientIen))
                                    ? string.Format(PatientScreenFormat, PatientIen)
                                    : "";

            return patientScreen + screenPeriodBuilder.Build(StartTime, EndTime);
        }

        public IList<ScheduledAdmission> Execute(ISession session)
        {
            var result = new List<ScheduledAdmission>();

            var builder = new ListParamBuilder();
            builder.Index("#");
            builder.Screen(GetScreen());

            if (MaxCount.HasValue)
                builder.Number(MaxCount.Value.ToString());

            // A page with exactly MaxCount entries may have more behind it, so the next page
            // starts after the last IEN read.
            bool more = true;

            while (more)
            {
                var entries = session.List<ScheduledAdmission>(builder.Build(), string.Empty);
                result.AddRange(entries.Select(s => s.Entity));

                more = MaxCount.HasValue ? MaxCount.Value == entries.Count : false;

                if (more)
                    builder.From(entries.Last().Ien);
            }

            return result;
        }
    }
}
