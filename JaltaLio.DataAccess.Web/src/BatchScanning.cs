/*
 * Creates a "BatchScanning" record by POSTing a single date and returns the int the service
 * yields.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BatchScanning : DataAccessObject, IBatchScanning
    {
        #region Methods

        public int Insert(DateTime dtScanningDate)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"dtScanningDate", dtScanningDate}
            };
            // No cache is cleared here, unlike the Insert methods that clear one after writing.
            return Client.Execute<int>("BatchScanning", "POST", data, WebExecuteType.NoFaultException);
        }
        #endregion
    }
}
