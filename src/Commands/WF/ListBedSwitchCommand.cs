using System.Collections.Generic;
using BMS.VistaIntegration.Data.WF;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.WF
{
    /// <summary>
    /// Reads the ward and bed of each movement as they stand. The session has a BedSwitch map only
    /// at sites that support bed hold; elsewhere the read throws.
    /// </summary>
    public class ListBedSwitchCommand
    {
        public IEnumerable<string> PatientMovementsIEn { get; set; }

        public IList<BedSwitch> Execute(ISession session)
        {
            var result = new List<BedSwitch>();

            foreach (var ien in PatientMovementsIEn)
            {
                var bedSwitch = session.Get<BedSwitch>(GetParamBuilder.DefaultParam, ien);
                if (bedSwitch != null)
                    result.Add(bedSwitch);
            }

            return result;
        }
    }
}
