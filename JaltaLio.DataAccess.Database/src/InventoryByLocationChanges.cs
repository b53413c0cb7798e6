/*
 * Keeps a history of per-location stock values, with each snapshot tagged by a product change id.
 * Insert copies every current InventoryByLocation row of a product, including its Last*
 * before-values, under the given change id. GetByProductId reads those snapshots back with
 * facility names and adjustment reason text.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database {
    /// <summary>Class providing data access operations for InventoryByLocationChanges.</summary>
    public class InventoryByLocationChanges : DataAccessObject, IInventoryByLocationChanges {

        /// <summary>
        /// The inner join drops snapshots whose facility row no longer matches, while the left join
        /// keeps snapshots without a reason and shows an empty string for them. Rows are sorted by
        /// facility name, not by change id.
        /// </summary>
        public DataSet GetByProductId(int nProductId) {
            var sSql = @"SELECT ProductChangeId,
                                 ServiceFacilities.Name, 
                                 inventorybylocationchanges.OnHand, 
                                 inventorybylocationchanges.LastOnHand, 
                                 inventorybylocationchanges.OnOrder, 
                                 inventorybylocationchanges.LastOnOrder,
                                 IFNULL(adjonhandreasons.Description ,'') AS Reason 
                            FROM inventorybylocationchanges 
                            INNER JOIN ServiceFacilities ON(inventorybylocationchanges.ServiceFacilityId = ServiceFacilities.ServiceFacilityId) 
                            LEFT JOIN adjonhandreasons ON(inventorybylocationchanges.AdjonhandID = adjonhandreasons.AdjonhandID) 
                            WHERE ProductId = ?nProductId 
                        ORDER BY ServiceFacilities.Name";
            var parms = new Dictionary<string, object> { { "?nProductId", nProductId } };
            return this.Client.GetDataSet(sSql, parms);
        }

        /// <summary>
        /// Adds one history row per location row the product currently has; a product with no
        /// location rows adds none.
        /// </summary>
        public int Insert(int nProductId, int nProductChangeId) {
            const string sSql = @"INSERT INTO inventorybylocationchanges
                                    (productchangeid, ServiceFacilityID, ProductID, Lowstockwarning, OnHand, OnOrder, LastOnHand, LastOnOrder, AdjonhandID, LastAdjonhandID)
                                Select ?nProductChangeId, ServiceFacilityID, ProductID, Lowstockwarning, OnHand, OnOrder, LastOnHand, LastOnOrder, AdjonhandID, LastAdjonhandID
                                From inventorybylocation
                                Where ProductID = ?productid";
            var parms = new Dictionary<string, object> { { "?productid", nProductId }, { "?nProductChangeId", nProductChangeId } };
            return this.Client.Execute(sSql, parms);
        }
    }
}
