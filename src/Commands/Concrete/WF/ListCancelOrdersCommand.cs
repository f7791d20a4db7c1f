/*
 * Keeps those order iens whose single string value, read through a map built from "100", "OR(100,"
 * and "5", is non-empty and not "6". Orders that the session returns nothing for are logged as a
 * warning and skipped.
 */
using System;
using System.Collections.Generic;
using Mdws2ORM;
using Mdws2ORM.Maps.SingleMaps;
using BMS.Utils;

namespace BMS.VistaIntegration.Mdws.Commands.Concrete.WF
{
    public class ListCancelOrdersCommand
    {
        public IEnumerable<string> OrderIens { get; set; }

        public List<string> Execute(ISession session)
        {
            var map = SingleMapFactory.MakeStringEntityMap("100", "OR(100,", "5");
            List<string> validOrders = new List<string>();

            foreach (var orderIen in OrderIens)
            {
                // The ien gets a trailing comma before the lookup, so "123" is requested as
                // "123,".
                var result = session.Get<Container<string>>(GetParamBuilder.DefaultParam, orderIen+",", map);
                if (result == null)
                {
                    //Shouldn't get here, very rare, we will skip this order, but we need to report that.
                    BmsLogger logger = new BmsLogger("ListCancelOrdersCommand");
                    logger.LogFormat(BmsLogger.Level.Warning, "Order with ien {0} was not found", orderIen);
                    continue;
                }

                // A null or empty value drops the order, and so does the value "6".
                if (!String.IsNullOrEmpty(result.Item) && (result.Item != "6"))
                    validOrders.Add(orderIen);
            }

            return validOrders;
        }
    }
}
