/*
 * Reads and writes "ServiceFacilityProcedures" rows through Client. Get fetches the data set by
 * name, and Insert, Update and Delete send POST, PUT and DELETE with a keyed dictionary to that
 * same path. Each write then clears the cache entry of that name when a cache client exists, and
 * clearing happens only after Execute returns.
 */
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ServiceFacilityProcedures : DataAccessObject, IServiceFacilityProcedures
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ServiceFacilityProcedures");
        }

        #region INSERT

        /// <summary>
        /// Sends the facility id, the procedure sub id and three cost values. Nothing is read back,
        /// unlike ServiceFacilities.Insert, which returns an int.
        /// </summary>
        public void Insert(int nServiceFacilityID, int nProcedureSubID, double dORCost, double dAnesthesiaCost, double dAssistantCost)
        {
            var parameters = new Dictionary<string, object>() {
                { "nServiceFacilityID", nServiceFacilityID },
                { "nProcedureSubID", nProcedureSubID },
                { "dORCost", dORCost },
                { "dAnesthesiaCost", dAnesthesiaCost },
                {"dAssistantCost", dAssistantCost }
            };
            Client.Execute("ServiceFacilityProcedures", "POST", parameters);
            Client.CacheClient?.ClearCache("ServiceFacilityProcedures");
        }

        #endregion INSERT

        #region UPDATE

        /// <summary>
        /// The row is named by nServiceFacilityProcedureID alone. No facility id is sent, so only
        /// nProcedureSubID and the three costs can be given new values.
        /// </summary>
        public void Update(int nServiceFacilityProcedureID, int nProcedureSubID, double dORCost, double dAnesthesiaCost, double dAssistantCost)
        {
            var parameters = new Dictionary<string, object>() {
                { "nProcedureSubID", nProcedureSubID },
                { "dORCost", dORCost },
                { "dAnesthesiaCost", dAnesthesiaCost },
                { "nServiceFacilityProcedureID", nServiceFacilityProcedureID },
                 { "dAssistantCost", dAssistantCost }
            };
            Client.Execute("ServiceFacilityProcedures", "PUT", parameters);
            Client.CacheClient?.ClearCache("ServiceFacilityProcedures");
        }

        #endregion UPDATE

        #region DELETE

        /// <summary>
        /// Sends only the row id; as with the other writes, only the "ServiceFacilityProcedures"
        /// cache name is cleared.
        /// </summary>
        public void Delete(int nServiceFacilityProcedureID)
        {
            var parameters = new Dictionary<string, object>() {
                { "nServiceFacilityProcedureID", nServiceFacilityProcedureID }
            };
            Client.Execute("ServiceFacilityProcedures", "DELETE", parameters);
            Client.CacheClient?.ClearCache("ServiceFacilityProcedures");
        }

        #endregion DELETE
    }
}
