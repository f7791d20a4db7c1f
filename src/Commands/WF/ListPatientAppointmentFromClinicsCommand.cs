/*
 * Collects patient appointments for a set of clinics in two stages. For each clinic IEN, the
 * nested ListClinicsCommand reads appointment slots of subfile 44.001 within the date range,
 * paging by slot time, and the patient IENs on each slot are gathered into one list. Each distinct
 * patient is then queried through ListPatientAppointmentFromPatientCommand for that clinic and
 * range, and all results are concatenated. One static ClinicMap instance is shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mdws2ORM;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.Concrete.WF;
using Mdws2ORM.Maps;
using BMS.Utils;

namespace BMS.VistaIntegration.Mdws.Commands.WF
{
    public class ListPatientAppointmentFromClinicsCommand 
    {
        private class ClinicApp
        {
            string _patients;

            public DateTime AppDateTime { get; set; }
            public string Patients
            {
                get
                {
                    return _patients;
                }
                set
                {
                    // Every assignment rebuilds PatientList: null or empty text yields an empty
                    // list, and "12,34" yields two entries.
                    _patients = value;
                    PatientList = new List<string>();
                    if (!string.IsNullOrEmpty(_patients))
                        PatientList = _patients.Split(',').ToList();
                }
            }

            public List<string> PatientList { get; set; }
        }

        private class ClinicMap : SubEntityMap<ClinicApp>
        {
            public override ClinicApp NewEntity(string ien)
            {
                return new ClinicApp();
            }

            public override string File { get { return "44.001"; } }

            protected override void MapFields()
            {
                // Field .01 gives the slot time, and field 2 gives the comma-separated patient
                // text that ClinicApp parses.
                MapDateTime(".01", (m, s) => m.AppDateTime = s);
                MapFreeText("2", (m, s) => m.Patients = s);
            }
        }

        private class ListClinicsCommand 
        {
            /// <summary>
            /// Holds the IENS passed to each List call to address this clinic's subfile, and is set
            /// at the start of Execute.
            /// </summary>
            private string clinicIenFormat;

            public DateTime? StartTime { get; set; }

            public DateTime? EndTime { get; set; }

            public int? MaxCount { get; set; }

            public string ClinicIen { get; set; }


            /// <summary>
            /// Reads one entry in # order and takes its time as StartTime, so a call with no start
            /// date begins at the clinic's first slot.
            /// </summary>
            private void InitStartTime(ISession session)
            {
                var builder = new ListParamBuilder();
                builder.Number("1");
                builder.Index("#");

                var firstApp = session.List<ClinicApp>(builder.Build(), AppClinicMap, clinicIenFormat).Select(s => s.Entity).ToList();
                if (firstApp.Any())
                    StartTime = firstApp[0].AppDateTime;
            }

            private string GetScreen()
            {
                // Without EndTime no screen is applied, and every slot from StartTime onward is
                // eligible.
                if (EndTime.HasValue)
                    return new ScreenPeriodBuilder().Format("I {0}").Variable("Y").Build(StartTime, EndTime);

                return string.Empty;
            }


            public IList<ClinicApp> Execute(ISession session)
            {
                clinicIenFormat = string.Format(",{0},", ClinicIen);

                if (!StartTime.HasValue)
                    InitStartTime(session);

                // There was no explicit start and the clinic has no slots, so there is nothing to
                // list.
                if (!StartTime.HasValue)
                    return new ClinicApp[] { };

                var builder = new ListParamBuilder();
                builder.Index("#");
                builder.Screen(GetScreen());

                if (MaxCount.HasValue)
                    builder.Number(MaxCount.Value.ToString());

                // The identity code walks the slot's subentries under this clinic and outputs the
                // first piece of each zero node.
                builder.Identity(@"I $D(^SC([CLINIC_IEN],""S"",Y,1)) S I=0 F  S I=$O(^SC([CLINIC_IEN],""S"",Y,1,I)) Q:+I=0  D EN^DDIOL($P(^(I,0),U))".Replace("[CLINIC_IEN]", ClinicIen));

                // Starting one second before StartTime lets a slot at exactly StartTime be
                // returned.
                string from = Converters.ToInternalFormat(StartTime.Value.AddSeconds(-1));
                List<ClinicApp> result = new List<ClinicApp>();

                bool more = true;

                int last;
                int added;

                while (more)
                {
                    builder.From(from);
                    last = result.Count();

                    result.AddRange(session.List<ClinicApp>(builder.Build(), AppClinicMap, clinicIenFormat).Select(s => s.Entity));

                    added = result.Count() - last;
                    more = MaxCount.HasValue ? MaxCount.Value == added : false;

                    if (more)
                    {
                        // After a full page, the next page starts from the last slot time while
                        // that time is within EndTime. Otherwise slots past EndTime are dropped
                        // and paging ends: for example, with MaxCount 50, if the last slot falls
                        // after EndTime the trailing late slots are removed.
                        var lastAppDt = result.Last().AppDateTime;
                        if (!EndTime.HasValue || (lastAppDt <= EndTime.Value))
                            from = Converters.ToInternalFormat(lastAppDt);

                        else
                        {
                            result.RemoveAll(a => a.AppDateTime > EndTime);
                            more = false;
                        }
                    }
                }

                return result;
            }
        }


        /// <summary>
        /// Built once in the static constructor and shared by every instance and by both List
        /// calls.
        /// </summary>
        private static ClinicMap AppClinicMap;

        static BmsLogger logger = new BmsLogger("Vista Integration: ListPatientAppointmentFromClinicsCommand:");

        public IEnumerable<string> ClinicIens { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int? MaxCount { get; set; }

        static ListPatientAppointmentFromClinicsCommand()
        {
            AppClinicMap = new ClinicMap();
        }

        private IEnumerable<string> GetPatients(string ien, ISession session)
        {
            var result = new List<string>();

            var list = new ListClinicsCommand();
            list.ClinicIen = ien;
            list.StartTime = StartDate;
            list.EndTime = EndDate;
            list.MaxCount = MaxCount;

            var clinicAppointments = list.Execute(session);

            foreach (var c in clinicAppointments)
            {
                if (c.PatientList != null && c.PatientList.Count > 0)
                    result.AddRange(c.PatientList);
            }

            logger.LogFormat(BmsLogger.Level.LOG_DEBUG, "ListPatientAppointmentFromClinicsCommand - GetPatients: count - {0} for clinic {1}", result.Count, ien);
            return result;
        }


        public List<PatientAppointment> Execute(ISession session)
        {
            // ClinicIens is required. StartDate and EndDate may be null, and MaxCount only sets
            // the page size of the clinic slot query, not the per-patient queries.
            if (ClinicIens == null)
                throw new InvalidOperationException();

            var result = new List<PatientAppointment>();

            // One command instance is reused, and ClinicIen, PatientIen and the dates are
            // overwritten before each Execute.
            var list = new Concrete.WF.ListPatientAppointmentFromPatientCommand();

            foreach (var c in ClinicIens)
            {
                list.ClinicIen = c;

                // Each patient is read once: the patient's query already gives all of that
                // patient's appointments in the clinic.
                foreach (var p in GetPatients(c, session).Distinct())
                {
                    list.PatientIen = p;
                    list.StartTime = StartDate;
                    list.EndTime = EndDate;

                    result.AddRange(list.Execute(session));
                }

            }

            return result;
        }

    }
}
