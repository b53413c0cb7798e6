/*
 * Reads and writes the PostponeReason table through the inherited Client. Get returns the client's
 * data set named PostponeReason. Insert and Update run a parameterised statement, then update
 * DataSetCaching and clear CacheClient under that same name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class PostponeReason : DataAccessObject, IPostponeReason
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("PostponeReason");
        }

        /// <summary>
        /// Returns what Client.Execute reports. The cache steps come after it, so if Execute
        /// throws, neither of them runs.
        /// </summary>
        public int Insert(string strLabel, bool bDisabled)
        {
            string strSql = "INSERT INTO PostponeReason (Label, Disabled) VALUES (?label,?disabled)";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                { "?label", strLabel },
                { "?disabled", bDisabled}
            };

            int ret = Client.Execute(strSql, parameters);

            Client.DataSetCaching.Update("PostponeReason");
            Client.CacheClient?.ClearCache("PostponeReason");

            return ret;
        }

        /// <summary>
        /// Overwrites both Label and Disabled, so a caller that only toggles Disabled must still
        /// pass the current label. Unlike PhotoTags, this class has no separate disable method.
        /// </summary>
        public void Update(int nPostponeReasonId, string strLabel, bool bDisabled)
        {
            string strSql = "UPDATE PostponeReason SET Label=?label, Disabled=?disabled WHERE PostponeReasonId=?postponereasonid";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                { "?label", strLabel },
                { "?disabled", bDisabled},
                { "?postponereasonid", nPostponeReasonId },
            };

            Client.Execute(strSql, parameters);

            Client.DataSetCaching.Update("PostponeReason");
            Client.CacheClient?.ClearCache("PostponeReason");
        }
    }
}
