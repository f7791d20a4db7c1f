using System;
using System.Collections.Generic;
using System.Linq;
using BMS.Utils;
using BMS.VistaIntegration.Data;
using BMS.VistaIntegration.Data.WF;
using Mdws2ORM;
using MdwsService;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.WF
{
    /// <summary>
    /// Lists the orders (of one patient when PatientIen is given) that hold one of the orderable
    /// items, and returns their actions dated in the period, each with its order.
    /// </summary>
    public class ListOrdersCommand
    {
        private readonly static BmsLogger logger = new BmsLogger("Vista Integration: ListOrdersCommand:");

        /// <summary>
        /// The object of the order is a variable pointer to the patient file, e.g. "5;DPT(".
        /// </summary>
        private const string PatientScreenFormat = "I $P(^(0),U,2)=\"{0};DPT(\"";

        private readonly ScreenPeriodBuilder actionPeriodBuilder =
            new ScreenPeriodBuilder().Format("S x=$P(^(0),U,1) I {0}").Variable("x");

        public string PatientIen { get; set; }

        public IEnumerable<string> OrderableItemsIen { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public MdwsClient Client { get; set; }

        public int? MaxCount { get; set; }

        public VistASite VistaSite { get; set; }

        private string GetScreen()
        {
            return (!string.IsNullOrEmpty(PatientIen))
                       ? string.Format(PatientScreenFormat, PatientIen)
                       : "";
        }

        public IList<OrderAction> Execute(ISession session)
        {
            var result = new List<OrderAction>();

            var builder = new ListParamBuilder();
            builder.Index("#");
            builder.Screen(GetScreen());

            if (MaxCount.HasValue)
                builder.Number(MaxCount.Value.ToString());

            var actionParam = new ListParamBuilder().Screen(actionPeriodBuilder.Build(StartTime, EndTime)).Build();

            bool more = true;

            while (more)
            {
                var orders = session.List<Order>(builder.Build(), string.Empty);

                foreach (var order in orders.Select(s => s.Entity).Where(o => o.OrderableItemIds.Intersect(OrderableItemsIen).Any()))
                {
                    result.AddRange(session.GetSubEntities<OrderAction, Order>(actionParam, order, string.Format(",{0},", order.IEN)));
                }

                logger.LogFormat(BmsLogger.Level.Debug, "ListOrdersCommand: orders - {0}, actions - {1}", orders.Count, result.Count);

                // A full page may have more behind it; the next one starts after the last IEN read,
                // on a connection that still stands.
                more = MaxCount.HasValue ? MaxCount.Value == orders.Count : false;

                if (more)
                {
                    builder.From(orders.Last().Ien);

                    if (!Client.IsConnected)
                        Client.Connect(VistaSite.Name);
                }
            }

            return result;
        }
    }
}
