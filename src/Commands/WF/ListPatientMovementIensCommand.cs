/*
 * Lists movement iens whose transaction type id falls in 1–1.1, 2–2.1, 3–3.1 or 6–6.1, over a
 * period that the caller must supply in full. It reads index "B" one month part at a time, paging
 * when MaxCount is set, and filters by type only after all reads. It sets no screen, starts
 * exactly at StartTime, and never looks up missing times.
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
    public class ListPatientMovementIensCommand
    {
        private readonly static BmsLogger logger = new BmsLogger("Vista Integration: ListPatientMovementIensCommand:");

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public int? MaxCount { get; set; }

        private IList<PatientMovementIen> NoResult()
        {
            return new PatientMovementIen[0];
        }

        public IList<PatientMovementIen> Execute(ISession session)
        {

            // Both times must be set, and StartTime must not be after EndTime; equal times pass.
            var validPeriod = StartTime.HasValue && EndTime.HasValue && StartTime.Value <= EndTime.Value;

            if (!validPeriod)
            {
                return NoResult();
            }

            var listParam = new ListParamBuilder();
            listParam.Index("B");

            // Copied so that doubling the page size does not change MaxCount.
            var pageSize = MaxCount;
            if (pageSize.HasValue)
                listParam.Number(pageSize.Value.ToString());

            List<PatientMovementIen> moves = new List<PatientMovementIen>();
            // The first month part starts at StartTime itself, with no time subtracted.
            var from = Converters.ToInternalFormat(StartTime.Value);

            // EndTime shapes only this month list, since no screen is set on the query.
            var monthList = ParamUtilities.GetPartMonthBetweenDates(StartTime.Value, EndTime.Value);
            foreach(var month in monthList)
            {
                listParam.Partial(month);
            
                var getAgain = true;

                while (getAgain)
                {
                    listParam.From(from);

                    var cnt = moves.Count();

                    moves.AddRange(session.List<PatientMovementIen>(listParam.Build(), string.Empty).Select(s => s.Entity));

                    var nowCnt = moves.Count() - cnt;
                    logger.LogFormat(BmsLogger.Level.Debug, "ListPatientMovementIensCommand: count - {0} month {1}", nowCnt, month);

                    // A full page (exactly pageSize rows) is taken to mean more rows may follow,
                    // so the same month is queried again. With no MaxCount the month is read once.
                    getAgain = pageSize.HasValue ? (pageSize.Value == nowCnt) : false;

                    if (getAgain)
                    {
                        // The last timestamp of a full page may continue past the page, so every
                        // row of the page with that timestamp is dropped and re-read from one
                        // second earlier. A page that holds that one timestamp only is read again
                        // twice as long.
                        var lastMoveTime = moves.Last().MovementDate;
                        from = Converters.ToInternalFormat(lastMoveTime.AddSeconds(-1));
                        // Example with MaxCount 20: if the first and last rows of a full page both
                        // carry 09:00:00, all 20 are removed and the next read asks for 40 rows
                        // from 08:59:59.
                        if (moves[cnt].MovementDate == lastMoveTime)
                        {
                            pageSize = pageSize.Value * 2;
                            listParam.Number(pageSize.Value.ToString());
                        }
                        
                        while (moves.Count > cnt && moves.Last().MovementDate == lastMoveTime)
                            moves.RemoveAt(moves.Count - 1);
                    }
                }

                // Later month parts get an empty from rather than StartTime.
                from = string.Empty;
            }

            var transFiltered = new List<PatientMovementIen>();

            if (moves != null && moves.Count >0)
            {
                decimal transId = 0;
                foreach (var move in moves)
                {
                    // An id that fails to parse leaves transId at 0, and the row is dropped.
                    decimal.TryParse(move.TransactionTypeId, out transId);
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
