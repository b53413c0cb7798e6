/*
 * Reads and writes the ServiceFacilityProcedures table, which links a service facility to a
 * procedure sub-entry with three cost figures. Get returns the whole table through the client's
 * named data set. Insert, Update and Delete each run one parameterized statement, then refresh the
 * named data set and clear the cache entry under the same name that Get reads by. Each write keeps
 * this order, so the caches are touched only after the row has changed.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ServiceFacilityProcedures : DataAccessObject, IServiceFacilityProcedures
    {
        #region IServiceFacilityProcedures Members

        /// <summary>
        /// Returns the table by name rather than through an SQL query, so its contents come from
        /// the client's named data set handling.
        /// </summary>
        public DataSet Get()
        {
            return (Client.GetDataSetByName("ServiceFacilityProcedures"));
        }

        public void Insert(int nServiceFacilityID, int nProcedureSubID, double dORCost, double dAnesthesiaCost,
            double dAssistantCost)
        {
            const string
                strSQL =
                    "INSERT INTO ServiceFacilityProcedures (ServiceFacilityId, ProcedureSubId, ORCost, AnesthesiaCost, AssistantCost) VALUES (?servicefacilityid,?proceduresubid,?orcost,?anesthesiacost,?assistantcost)";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?servicefacilityid", nServiceFacilityID},
                {"?proceduresubid", nProcedureSubID},
                {"?orcost", dORCost},
                {"?anesthesiacost", dAnesthesiaCost},
                {"?assistantcost", dAssistantCost}
            };
            // The statement's result is discarded; only its effect on the table matters here.
            Client.GetDataRow(strSQL, dictParams);
            Client.DataSetCaching.Update("ServiceFacilityProcedures");
            // CacheClient may be null, and then the null-conditional call skips clearing, leaving
            // only the data set refresh above.
            Client.CacheClient?.ClearCache("ServiceFacilityProcedures");
        }

        /// <summary>
        /// Update keys on ServiceFacilityProcedureID and cannot move a row to another service
        /// facility, since ServiceFacilityId is not in the SET list.
        /// </summary>
        public void Update(int nServiceFacilityProcedureID, int nProcedureSubID, double dORCost,
            double dAnesthesiaCost, double dAssistantCost)
        {
            const string
                strSQL =
                    "UPDATE ServiceFacilityProcedures SET ProcedureSubId=?proceduresubid, ORCost=?orcost, AnesthesiaCost=?anesthesiacost, AssistantCost=?assistantcost WHERE ServiceFacilityProcedureID=?servicefacilityprocedureid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?proceduresubid", nProcedureSubID},
                {"?orcost", dORCost},
                {"?anesthesiacost", dAnesthesiaCost},
                {"?servicefacilityprocedureid", nServiceFacilityProcedureID},
                {"?assistantcost", dAssistantCost}
            };
            Client.GetDataRow(strSQL, dictParams);
            Client.DataSetCaching.Update("ServiceFacilityProcedures");
            Client.CacheClient?.ClearCache("ServiceFacilityProcedures");
        }

        public void Delete(int nServiceFacilityProcedureID)
        {
            const string strSQL = "DELETE FROM ServiceFacilityProcedures WHERE ServiceFacilityProcedureID=?servicefacilityprocedureid";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?servicefacilityprocedureid", nServiceFacilityProcedureID}
            };
            Client.GetDataRow(strSQL, dictParams);
            Client.DataSetCaching.Update("ServiceFacilityProcedures");
            Client.CacheClient?.ClearCache("ServiceFacilityProcedures");
        }

        #endregion
    }
}
