/*
 * Writes and reads the audit trail of CDS rules. Insert posts a rule id, action type and comments
 * and returns the int result, and GetByCDSRuleIdForUltraDataSource fetches a DataSet for one rule
 * with GET. Neither method touches the cache.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;

namespace JaltaLio.DataAccess.Web
{
    public class CDSRulesAuditTrail : DataAccessObject, ICDSRulesAuditTrail
    {
        public int Insert(int nCDSRuleId, int nActionType, String strComments)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCDSRuleId", nCDSRuleId);
            parameters.Add("nActionType", nActionType);
            parameters.Add("strComments", strComments);

            int Output = this.Client.Execute<int>("CDSRulesAuditTrail", "POST", parameters);
            return Output;
        }

        /// <summary>
        /// Uses GetDataSet with a route, a verb and parameters, unlike the Get methods elsewhere
        /// that load a whole set by name.
        /// </summary>
        public DataSet GetByCDSRuleIdForUltraDataSource(int nCDSRuleId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCDSRuleId", nCDSRuleId);

            DataSet Output = this.Client.GetDataSet("CDSRulesAuditTrail/GetByCDSRuleIdForUltraDataSource", "GET", parameters);
            return Output;
        }
    }
}
