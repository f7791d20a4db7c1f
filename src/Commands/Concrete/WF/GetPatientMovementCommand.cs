using System;
using System.Linq;
using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.WF
{
    /// <summary>
    /// Reads the movement with PatientMovementIen, else the patient's movement of that transaction
    /// type at that date and time; null when there is none.
    /// </summary>
    public class GetPatientMovementCommand
    {
        private const string ScreenFormat = "I $P(^(0),U,1)={0},$P(^(0),U,2)={1},$P(^(0),U,3)={2}";

        public string PatientIen { get; set; }

        public DateTime DateTime { get; set; }

        public MovementTransactionType MovementType { get; set; }

        public string PatientMovementIen { get; set; }

        public PatientMovement Execute(ISession session)
        {
            if (!string.IsNullOrEmpty(PatientMovementIen))
                return session.Get<PatientMovement>(GetParamBuilder.DefaultParam, PatientMovementIen);

            var date = Converters.ToInternalFormat(DateTime);

            var builder = new ListParamBuilder();
            builder.Index("B");
            builder.Partial(date);
            builder.Number("1");
            builder.Screen(string.Format(ScreenFormat, date, (int)MovementType, PatientIen));

            return session.List<PatientMovement>(builder.Build(), string.Empty).Select(s => s.Entity).FirstOrDefault();
        }
    }
}
