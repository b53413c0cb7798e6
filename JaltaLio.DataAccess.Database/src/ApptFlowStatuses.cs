using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Provides appointment flow status data access.
    /// </summary>
    public class ApptFlowStatuses : DataAccessObject, IApptFlowStatuses
    {
        /// <summary>
        /// Get appointment flow status.
        /// </summary>
        public DataSet Get()
        {
            // The data comes through the named dataset cache; Insert and Update refresh that
            // cache.
            return Client.GetDataSetByName("ApptFlowStatuses");
        }


        /// <summary>
        /// Insert appointment flow status.
        /// </summary>
        /// <param name="strApptFlowStatus">Appointment flow status.</param>
        /// <param name="nOrderNum">Display order in appointment flow combo.</param>
        /// <param name="bDisabled">Disabled status or not.</param>        
        public int Insert(string strApptFlowStatus, int nOrderNum, bool bDisabled)
        {
            string sqlCmd = @"INSERT INTO ApptFlowStatuses (ApptFlowStatus, OrderNum, Disabled) VALUES (?apptflowstatus,?ordernum,?disabled)";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>{
                    {"?apptflowstatus", strApptFlowStatus},
                    {"?ordernum", nOrderNum},
                    {"?disabled", bDisabled}
                };
            // The value returned is whatever Execute yields for the insert, which the return value
            // of this method passes through.
            int nRowsAffected = Client.Execute(sqlCmd, dctParameters);
            // Both caches are refreshed after each write so that later Get calls return the
            // changed statuses.
            Client.DataSetCaching.Update(nameof(ApptFlowStatuses));
            Client.CacheClient?.ClearCache(nameof(ApptFlowStatuses));
            return nRowsAffected;
        }


        /// <summary>
        /// Update a appointment flow status.
        /// </summary>
        /// <param name="nApptFlowStatusID">Appointment flow status id.</param>
        /// <param name="strApptFlowStatus">Appointment flow status.</param>
        /// <param name="nOrderNum">Display order in appointment flow combo.</param>
        /// <param name="bDisabled">Disabled status or not.</param>
        public void Update(int nApptFlowStatusID, string strApptFlowStatus, int nOrderNum, bool bDisabled)
        {
            string sqlCmd = @"UPDATE ApptFlowStatuses SET ApptFlowStatus=?apptflowstatus, OrderNum=?ordernum, Disabled=?disabled WHERE ApptFlowStatusID=?apptflowstatusid";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>{
                    {"?apptflowstatus", strApptFlowStatus},
                    {"?ordernum", nOrderNum},
                    {"?disabled", bDisabled},
                    {"?apptflowstatusid", nApptFlowStatusID }
                };
            Client.Execute(sqlCmd, dctParameters);

            // The cache is refreshed even when the id matched no row.
            Client.DataSetCaching.Update(nameof(ApptFlowStatuses));
            Client.CacheClient?.ClearCache(nameof(ApptFlowStatuses));
        }

        public string GetNameById(int id)
        {
            string sql = @"SELECT apptflowstatus FROM ApptFlowStatuses WHERE ApptFlowStatusID = ?apptflowstatusid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?apptflowstatusid", id }
                };
            // An id that matches no row gives whatever GetValue returns when there is no value.
            return Client.GetValue<string>(sql, parameters);
        }
    }
}
