/*
 * Wraps the BatchChecks routes of Client. Get, GetInvoicesById and GetById go through GetDataSet
 * or GetDataRow with the GET verb. Insert, Update and Delete go through Execute. No method here
 * clears a cache, and Get passes null parameters instead of using GetDataSetByName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BatchChecks : DataAccessObject, IBatchChecks
    {
        public DataSet Get()
        {
            return Client.GetDataSet("BatchChecks", "GET", null);
        }

        public DataSet GetInvoicesById(int nBatchCheckId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchCheckId), nBatchCheckId }
            };

            return Client.GetDataSet("BatchChecks/GetInvoicesById", "GET", parameters);
        }

        /// <summary>
        /// The check number is a string despite its prefix, and the amount is a double. Returns the
        /// int from Execute&lt;int&gt;.
        /// </summary>
        public int Insert(int nInsurancePlanId, DateTime dtCheckDate, double dCheckAmount, string nCheckNumber)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nInsurancePlanId), nInsurancePlanId },
                { nameof(dtCheckDate), dtCheckDate },
                { nameof(dCheckAmount), dCheckAmount },
                { nameof(nCheckNumber), nCheckNumber }
            };

            return Client.Execute<int>("BatchChecks", "POST", parameters);
        }

        /// <summary>
        /// Same values as Insert with nBatchCheckId first, sent with PUT.
        /// </summary>
        public void Update(int nBatchCheckId, int nInsurancePlanId, DateTime dtCheckDate, double dCheckAmount, string nCheckNumber)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchCheckId), nBatchCheckId },
                { nameof(nInsurancePlanId), nInsurancePlanId },
                { nameof(dtCheckDate), dtCheckDate },
                { nameof(dCheckAmount), dCheckAmount },
                { nameof(nCheckNumber), nCheckNumber }
            };

            Client.Execute("BatchChecks", "PUT", parameters);
        }

        /// <summary>
        /// Only the ID is sent, with the DELETE verb on the base route.
        /// </summary>
        public void Delete(int nBatchCheckId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchCheckId), nBatchCheckId }
            };

            Client.Execute("BatchChecks", "DELETE", parameters);
        }

        /// <summary>
        /// Uses the same "BatchChecks" route and GET verb as Get but passes the ID and reads a
        /// single DataRow through GetDataRow.
        /// </summary>
        public DataRow GetById(int nBatchCheckId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchCheckId), nBatchCheckId }
            };

            return Client.GetDataRow("BatchChecks", "GET", parameters);
        }
    }
}
