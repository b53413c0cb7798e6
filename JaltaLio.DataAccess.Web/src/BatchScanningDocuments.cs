/*
 * Manages "BatchScanningDocuments" records through the shared Client. Insert POSTs a batch id and
 * returns an int. Delete removes many ids in one DELETE. GetStorageId and GetAll read with GET.
 */
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BatchScanningDocuments : DataAccessObject, IBatchScanningDocuments
    {
        #region Methods

        public int Insert(int nBatchScanningId)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nBatchScanningId", nBatchScanningId}
            };
            return Client.Execute<int>("BatchScanningDocuments", "POST", data, WebExecuteType.NoFaultException);
        }

        /// <summary>
        /// The whole list goes in one request under "nIds". An empty or null list is forwarded
        /// without a local check.
        /// </summary>
        public void Delete(List<int> nIds)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nIds", nIds}
            };
            Client.Execute("BatchScanningDocuments", "DELETE", data, WebExecuteType.NoFaultException);
        }

        public int GetStorageId(int nId)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nId", nId}
            };
            return Client.Execute<int>("BatchScanningDocuments/GetStorageId", "GET", data, WebExecuteType.NoFaultException);
        }

        /// <summary>
        /// Passes null data and asks Execute for a DataSet directly, rather than using GetDataSet
        /// as the other DataSet readers do.
        /// </summary>
        public DataSet GetAll()
        {
            return Client.Execute<DataSet>("BatchScanningDocuments/GetAll", "GET", null, WebExecuteType.NoFaultException);
        }
        #endregion
    }
}
