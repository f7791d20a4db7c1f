using System.Collections.Generic;
using System.Linq;
using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.WF
{
    /// <summary>
    /// Lists the movements whose admission movement (piece 14 of the zero node) is AdmissionIen.
    /// </summary>
    public class ListPatientMovementsByAdmissionCommand
    {
        private const string ScreenFormat = "I $P(^(0),U,14)={0}";

        public string AdmissionIen { get; set; }

        public int? MaxCount { get; set; }

        public IList<PatientMovement> Execute(ISession session)
        {
            var result = new List<PatientMovement>();

            var builder = new ListParamBuilder();
            builder.Index("#");
            builder.Screen(string.Format(ScreenFormat, AdmissionIen));

            if (MaxCount.HasValue)
                builder.Number(MaxCount.Value.ToString());

            // A page with exactly MaxCount entries may have more behind it, so the next page
            // starts after the last IEN read.
            bool more = true;

            while (more)
            {
                var entries = session.List<PatientMovement>(builder.Build(), string.Empty);
                result.AddRange(entries.Select(s => s.Entity));

                more = MaxCount.HasValue ? MaxCount.Value == entries.Count : false;

                if (more)
                    builder.From(entries.Last().Ien);
            }

            return result;
        }
    }
}
