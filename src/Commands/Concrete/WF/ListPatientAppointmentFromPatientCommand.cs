/*
 * Lists a patient's appointments within a time window, optionally narrowed to one clinic and
 * capped at MaxCount. Execute first stores the patient ien in the ",ien," form that every session
 * call here uses. It then fills a missing StartTime or EndTime from the patient's first and last
 * appointment. If the period is still incomplete or reversed, it returns an empty array. Otherwise
 * it joins the clinic and period screens and reads the patient's appointment sub-entities,
 * starting just before StartTime within StartTime's month part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BMS.Utils;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.Concrete;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.WF
{
    public class ListPatientAppointmentFromPatientCommand
    {
        private readonly static BmsLogger logger = new BmsLogger("Vista Integration: ListPatientAppointmentFromPatientCommand:");

        /// <summary>
        /// Screen clause that compares the first U-delimited piece of the zero node with the clinic
        /// ien; the trailing space separates it from the period clause appended after it.
        /// </summary>
        private const string ClinicFormat = "I $P(^(0),U,1)={0} ";

        private readonly ScreenPeriodBuilder screenPeriodBuilder =
            new ScreenPeriodBuilder().Format("I {0}").Variable("Y");

        /// <summary>
        /// Set at the start of Execute, and read by InitStartTime and InitEndTime, so both must run
        /// after that assignment.
        /// </summary>
        private string patientIenFormat;

        public string PatientIen { get; set; }

        public string ClinicIen { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public int? MaxCount { get; set; }

        private string GetScreen()
        {
            return GetClinicScreen() + GetPeriodScreen();
        }

        private string GetClinicScreen()
        {
            return (!string.IsNullOrEmpty(ClinicIen))
                       ? string.Format(ClinicFormat, ClinicIen)
                       : "";
        }

        private string GetPeriodScreen()
        {
            return screenPeriodBuilder.Build(StartTime, EndTime);
        }

        private IList<PatientAppointment> NoResult()
        {
            return new PatientAppointment[0];
        }

        private void InitStartTime(ISession session)
        {
            var listParam = new ListParamBuilder();
            listParam.Number("1");
            listParam.Index("#");

            var startAppoints = session.List<PatientAppointment>(listParam.Build(),
                                                                 patientIenFormat).Select(s => s.Entity).ToList();

            if (startAppoints.Any())
            {
                StartTime = startAppoints[0].AppointmentDateTime;
            }
        }

        /// <summary>
        /// Same one-row query as InitStartTime, with flag "B" appended; one second is added so that
        /// EndTime lies after the appointment found.
        /// </summary>
        private void InitEndTime(ISession session)
        {
            var listParam = new ListParamBuilder();
            listParam.Number("1");
            listParam.Index("#");
            listParam.AppendFlags("B");

            var endAppoints = session.List<PatientAppointment>(listParam.Build(),
                                                               patientIenFormat).Select(s => s.Entity).ToList();

            if (endAppoints.Any())
            {
                EndTime = endAppoints[0].AppointmentDateTime.AddSeconds(1);
            }
        }

        public IList<PatientAppointment> Execute(ISession session)
        {
            patientIenFormat = string.Format(",{0},", PatientIen);

            if (!StartTime.HasValue)
                InitStartTime(session);

            if (!EndTime.HasValue)
                InitEndTime(session);

            // A time can still be unset when the patient has no appointments, and then nothing
            // more is queried.
            var validPeriod = StartTime.HasValue && EndTime.HasValue && StartTime.Value <= EndTime.Value;

            if (!validPeriod)
            {
                return NoResult();
            }

            var listParam = new ListParamBuilder()
                .Screen(GetScreen());

            if (MaxCount.HasValue)
                listParam.Number(MaxCount.Value.ToString());

            List<PatientAppointment> appoints = new List<PatientAppointment>();
            var patientEntity = session.Get<Patient>(GetParamBuilder.DefaultParam, PatientIen);
            // Example: StartTime 5 March 10:00:00 gives a from of 09:59:59 in internal format.
            // StartTime 1 March 00:00:00 gives 28 February 23:59:59, which is another month, so
            // from is empty.
            var time = StartTime.Value.AddSeconds(-1);
            //time cannot be lower than this month time 
            var from = (time.Month == StartTime.Value.Month) ? Converters.ToInternalFormat(time) : "";
            
            //setting to part of month to make it faster
            listParam.Partial(ParamUtilities.GetMonthPart(StartTime.Value));
            listParam.From(from);
            appoints.AddRange(session.GetSubEntities<PatientAppointment, Patient>(listParam.Build(),
                                                                                  patientEntity,
                                                                                  patientIenFormat));
            logger.LogFormat(BmsLogger.Level.Debug, "ListPatientAppointmentFromPatientCommand - Execute: count - {0}", appoints.Count);

            return appoints;
        }
    }
}
