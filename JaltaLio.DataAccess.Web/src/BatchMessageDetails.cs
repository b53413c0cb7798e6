/*
 * Wraps the BatchMessageDetails routes of Client for the rows linked to one batch message. Insert
 * sends a batch ID with a list of patient IDs in one call. The two getters return DataSets for a
 * batch, and GetErrorDetails returns a string for a batch and patient pair. Nothing here clears a
 * cache.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BatchMessageDetails : DataAccessObject, IBatchMessageDetails
    {
        /// <summary>
        /// The whole patient ID list goes as one dictionary value, so one call covers every patient
        /// in the list; nothing is returned.
        /// </summary>
        public void Insert(int nBatchMessageId, List<int> lstPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchMessageId), nBatchMessageId },
                { nameof(lstPatientId), lstPatientId }
            };

            Client.Execute("BatchMessageDetails", "POST", parameters);
        }

        public DataSet GetByBatchMessageId(int nBatchMessageId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchMessageId), nBatchMessageId }
            };

            return Client.GetDataSet("BatchMessageDetails/GetByBatchMessageId", "GET", parameters);
        }

        /// <summary>
        /// Same batch ID key as GetByBatchMessageId but on the "GetPendingsByBatchMessageId" route.
        /// </summary>
        public DataSet GetPendingsByBatchMessageId(int nBatchMessageId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchMessageId), nBatchMessageId }
            };

            return Client.GetDataSet("BatchMessageDetails/GetPendingsByBatchMessageId", "GET", parameters);
        }

        /// <summary>
        /// Needs both IDs, and returns the string from Execute&lt;string&gt;.
        /// </summary>
        public string GetErrorDetails(int nBatchMessageId, int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchMessageId), nBatchMessageId },
                { nameof(nPatientId), nPatientId }
            };

            return Client.Execute<string>("BatchMessageDetails/GetErrorDetails", "GET", parameters);
        }
    }
}
