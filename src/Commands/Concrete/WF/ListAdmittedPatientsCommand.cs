/*
 * Lists admitted patients through an MDWS session by reading the ACA index with a screen bounded
 * by AdmissionIen, fetching MaxCount-sized batches until a batch comes back short. Execute traces
 * a message and returns an empty list when AdmissionIen is missing.
 */
using Mdws2ORM;
using System.Collections.Generic;
using System.Linq;
using BMS.VistaIntegration.Data;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.WF
{
    public class ListAdmittedPatientsCommand
    {
        #region Constants

        /// <summary>
        /// {0} receives AdmissionIen, and the screen keeps entries whose .105 node exists and whose
        /// first piece is below that value.
        /// </summary>
        private const string ScreenFormat = "I $D(^DPT(Y,.105)),$P(^DPT(Y,.105),U,1)<{0}";

        #endregion


        #region Properties

        public string AdmissionIen { get; set; }

        public int? MaxCount { get; set; }

        #endregion


        #region Private Methods

        private string GetScreen()
        {
            return string.Format(ScreenFormat, AdmissionIen);
        }

        #endregion


        #region Public Interface

        public List<AdmittedPatient> Execute(ISession session)
        {
            var result = new List<AdmittedPatient>();

            if (string.IsNullOrEmpty(AdmissionIen))
            {
                Utils.Tracer.TraceMessage("ListAdmittedPatientsCommand - Admission Ien was not provided!");
                return result;
            }
     
            var builder = new ListParamBuilder();
            builder.Index("ACA");
            builder.Screen(GetScreen());

            if (MaxCount.HasValue)
                builder.Number(MaxCount.Value.ToString());

            bool more = true;
            int last = 0;
            int added = 0;

            while (more)
            {
                last = result.Count();
                result.AddRange(session.List<AdmittedPatient>(builder.Build(), "").Select(s => s.Entity));

                added = result.Count() - last;

                // A full batch means more may remain: with MaxCount 100, a batch of 100 triggers
                // another call and a batch of 40 stops the loop. Without MaxCount only one call is
                // made.
                more = MaxCount.HasValue ? MaxCount.Value == added : false;
           
                //Case of more commands - set "From" to last IEN
                if (more)
                    builder.From(result[result.Count() - 1].AdmissionIen);
            }

            return result;
        }

        #endregion
    }
}
