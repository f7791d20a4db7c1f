using System;
using System.Collections.Generic;
using BMS.VistaIntegration.Data;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.WF
{
    /// <summary>
    /// Lists one patient's appointments in each of the clinics, or in any clinic when none is
    /// given.
    /// </summary>
    public class ListPatientAppointmentFromClinicsAndPatientCommand
    {
        public IEnumerable<string> ClinicIens { get; set; }

        public string PatientIen { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public IEnumerable<PatientAppointment> Execute(ISession session)
        {
            var result = new List<PatientAppointment>();
            var list = new ListPatientAppointmentFromPatientCommand();

            // A null clinic IEN applies no clinic screen.
            foreach (var c in ClinicIens ?? new string[] { null })
            {
                list.ClinicIen = c;
                list.PatientIen = PatientIen;
                list.StartTime = StartTime;
                list.EndTime = EndTime;

                result.AddRange(list.Execute(session));
            }

            return result;
        }
    }
}
