/*
 * Lists patient movements in a time window, optionally for one patient, keeping only transaction
 * type ids in 1–1.1, 2–2.1, 3–3.1 or 6–6.1. A missing StartTime or EndTime is filled from the
 * first or last entry of index "B", and an incomplete or reversed period gives an empty array. The
 * period is split into month parts. When MaxCount is set, each part is read page by page, and
 * every full page restarts just before its last timestamp. The type filter runs only after all
 * months are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BMS.Utils;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Mdws.Commands.Concrete;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands.WF
{
    public class ListPatientMovementCommand
    {
        private readonly static BmsLogger logger = new BmsLogger("Vista Integration: ListPatientMovementCommand:");

        /// <summary>
        /// Screen clause that matches the third U-delimited piece of the movement's zero node
        /// against the patient ien; the trailing space separates it from the period clause.
        /// </summary>
        private const string PatientScreenFormat = "I $P(^DGPM(Y,0),U,3)={0} ";

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public int? MaxCount { get; set; }

        public string PatientIen { get; set; }

        private string GetPatientScreen()
        {
            // Only null skips the patient clause; an empty string still produces it.
            return (PatientIen != null)
                       ? string.Format(PatientScreenFormat,
                                       PatientIen)
                       : "";
        }

        private string GetScreen()
        {
            // The period clause runs only when the "USR" node exists, and it hands that node's
            // second piece, held in x, to the period test built from StartTime and EndTime.
            return GetPatientScreen() + new ScreenPeriodBuilder().Format("I $D(^(\"USR\")) S x=$P(^(\"USR\"),U,2) I {0}")
                                                                 .Variable("x")
                                                                 .Build(StartTime, EndTime);
        }

        private void InitStartTime(ISession session)
        {
            var listParam = new ListParamBuilder();
            listParam.Number("1");
            listParam.Index("B");

            var startMovements = session.List<PatientMovement>(listParam.Build(), string.Empty)
                                        .Select(s => s.Entity)
                                        .ToList();
            if (startMovements.Any())
            {
                StartTime = startMovements[0].DateTime;
            }
        }

        private void InitEndTime(ISession session)
        {
            var listParam = new ListParamBuilder();
            listParam.Number("1");
            listParam.Index("B");
            listParam.AppendFlags("B");

            var endMovements = session.List<PatientMovement>(listParam.Build(), string.Empty)
                                      .Select(s => s.Entity)
                                      .ToList();
            if (endMovements.Any())
            {
                // One second is added so that EndTime lies after the latest movement found.
                EndTime = endMovements[0].DateTime.AddSeconds(1);
            }
        }

        private IList<PatientMovement> NoResult()
        {
            return new PatientMovement[0];
        }

        public IList<PatientMovement> Execute(ISession session)
        {
            if (!StartTime.HasValue)
                InitStartTime(session);
            if (!EndTime.HasValue)
                InitEndTime(session);

            var validPeriod = StartTime.HasValue && EndTime.HasValue && StartTime.Value <= EndTime.Value;

            if (!validPeriod)
            {
                return NoResult();
            }

            var listParam = new ListParamBuilder();
            listParam.Index("B");
            listParam.Screen(GetScreen());

            // A local copy, so the doubling below leaves MaxCount unchanged.
            var pageSize = MaxCount;
            if (pageSize.HasValue)
                listParam.Number(pageSize.Value.ToString());

            List<PatientMovement> moves = new List<PatientMovement>();
            // Example: StartTime 5 March 08:00 starts the read at 07:50. StartTime 1 April 00:05
            // gives 31 March 23:55, which is another month, so from is empty.
            var time = StartTime.Value.AddMinutes(-10);
            var from = (time.Month == StartTime.Value.Month) ? Converters.ToInternalFormat(time) : "";

            var monthList = ParamUtilities.GetPartMonthBetweenDates(StartTime.Value, EndTime.Value);
            foreach(var month in monthList)
            {
                listParam.Partial(month);
            
                var getAgain = true;

                while (getAgain)
                {
                    listParam.From(from);

                    var cnt = moves.Count();

                    moves.AddRange(session.List<PatientMovement>(listParam.Build(), string.Empty).Select(s => s.Entity));

                    var nowCnt = moves.Count() - cnt;
                    logger.LogFormat(BmsLogger.Level.Debug, "ListPatientMovementCommand: count - {0} day {1}", nowCnt, month);

                    // A full page is treated as possibly incomplete and the month is queried again.
                    getAgain = pageSize.HasValue ? (pageSize.Value == nowCnt) : false;

                    if (getAgain)
                    {
                        // Rows sharing the last timestamp are removed and re-read from one second
                        // earlier, so a time split across pages is not duplicated or cut short. A
                        // page that holds that one timestamp only is read again twice as long.
                        var lastMoveTime = moves.Last().DateTime;
                        from = Converters.ToInternalFormat(lastMoveTime.AddSeconds(-1));
                        // Example with MaxCount 50: if the last three rows of a page share
                        // 10:15:30, 47 rows are kept and the read resumes from 10:15:29. If all 50
                        // rows share 10:15:30, all are dropped and the next read asks for 100
                        // rows.
                        if (moves[cnt].DateTime == lastMoveTime)
                        {
                            pageSize = pageSize.Value * 2;
                            listParam.Number(pageSize.Value.ToString());
                        }
                        
                        while (moves.Count > cnt && moves.Last().DateTime == lastMoveTime)
                            moves.RemoveAt(moves.Count - 1);
                    }
                }

                // Only the first month part uses the start offset; every later part gets an empty
                // from.
                from = string.Empty;
            }

            var transFiltered = new List<PatientMovement>();

            if (moves != null && moves.Count >0)
            {
                decimal transId = 0;
                foreach (var move in moves)
                {
                    // A non-numeric id leaves transId at 0, which no range accepts, so the
                    // movement is dropped.
                    decimal.TryParse(move.TransactionTypeId, out transId);
                    // Example: "1", "1.1" and "6.05" pass, while "1.2", "4" and "5" do not.
                    if  (transId >= 1 && transId <= 1.1m ||
                        transId >= 2 && transId <= 2.1m ||
                        transId >= 3 && transId <= 3.1m ||
                        transId >= 6 && transId <= 6.1m)
                    {
                        transFiltered.Add(move);
                    }
                }
            }

            return transFiltered;
        }
    }
}
