/*
 * Records inventory adjustments for a product at a service facility, one row per call, each
 * stamped with the database's current time from NOW() and the id of the logged-in user taken from
 * Client. One method logs a quantity change linked to an on-hand record; the other logs a change
 * in quantity on order, tagged with AdjustmentType 1 and keeping both the previous and the new
 * on-order figures.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class InventoryAdjustments : DataAccessObject, IInventoryAdjustments
    {
        public int Insert(int ServiceFacilityId, int ProductId, double dQuantity, int AdjOnHandId)
        {
            const string strSql = @"INSERT INTO InventoryAdjustments(ProductID, Adjustdatetime, AdjustuserID, AdjonhandID, ServiceFacilityId, Quantity) VALUES (?ProductID, NOW(), ?AdjustuserID, ?AdjonhandID, ?ServiceFacilityId, ?Quantity)";

            var param = new Dictionary<string, Object> { { "?ProductID", ProductId }
                , { "?AdjustuserID", Client.LoggedUserId }, { "?AdjonhandID", AdjOnHandId }
                , { "?ServiceFacilityId", ServiceFacilityId }
                , { "?Quantity", dQuantity }
            };

            return Client.Execute(strSql, param);
        }

        public int InsertOnOrder(int ServiceFacilityId, int ProductId, double dOnOrder, double dOnOrderNew)
        {
            var strSql = @"INSERT INTO InventoryAdjustments (ProductID, Adjustdatetime, AdjustuserID,
                                                    ServiceFacilityId, AdjustmentType,
                                                    QuantityOnOrderBefore, QuantityOnOrderNew) 
                                                    VALUES (?ProductID, NOW(), ?AdjustuserID, ?ServiceFacilityId
                                                    , ?AdjustmentType, ?QuantityOnOrderBefore, ?QuantityOnOrderNew)";

            // Keeping both values, e.g. 10 before and 25 new, lets the size of the change be
            // worked out later from the row alone.
            var param = new Dictionary<string, Object> { { "?ProductID", ProductId }
                , { "?AdjustuserID", Client.LoggedUserId }, {"?ServiceFacilityId", ServiceFacilityId }
                , { "?AdjustmentType", 1 }, { "?QuantityOnOrderBefore", dOnOrder  }, { "?QuantityOnOrderNew", dOnOrderNew }
            };

            return Client.Execute(strSql, param);
        }
    }
}
