/*
 * Wraps the ApptFlowStatuses routes of Client. Get reads the data set by name. Insert and Update
 * send the status text, order number and disabled flag, then clear the "ApptFlowStatuses" cache
 * entry when CacheClient is set.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ApptFlowStatuses : DataAccessObject, IApptFlowStatuses
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ApptFlowStatuses");
        }

        /// <summary>
        /// Posts the three values and returns the int from Execute&lt;int&gt;; the cache is cleared
        /// only after Execute returns.
        /// </summary>
        public int Insert(string strApptFlowStatus, int nOrderNum, bool bDisabled)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(strApptFlowStatus), strApptFlowStatus },
                { nameof(nOrderNum), nOrderNum },
                { nameof(bDisabled), bDisabled }
            };

            var result = Client.Execute<int>("ApptFlowStatuses", "POST", parameters);

            Client.CacheClient?.ClearCache("ApptFlowStatuses");

            return result;
        }

        /// <summary>
        /// Same values as Insert with nApptFlowStatusID first, sent with PUT.
        /// </summary>
        public void Update(int nApptFlowStatusID, string strApptFlowStatus, int nOrderNum, bool bDisabled)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nApptFlowStatusID), nApptFlowStatusID },
                { nameof(strApptFlowStatus), strApptFlowStatus },
                { nameof(nOrderNum), nOrderNum },
                { nameof(bDisabled), bDisabled }
            };

            Client.Execute("ApptFlowStatuses", "PUT", parameters);

            Client.CacheClient?.ClearCache("ApptFlowStatuses");
        }
    }
}
