/*
 * Both methods reuse the inherited Client: Get fetches the size list by name, and Insert posts a
 * new size, then drops that same name from the client's cache.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Chief complaint sizes, with inserts clearing the "ChiefComplaintSize" cache.
    /// </summary>
    public class ChiefComplaintSize : DataAccessObject, IChiefComplaintSize
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("ChiefComplaintSize");
        }

        /// <summary>
        /// bDisable is stored with the new size.
        /// </summary>
        public int Insert(String strSize, bool bDisable)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("strSize", strSize);
            parameters.Add("bDisable", bDisable);

            // The cache is cleared only after this call returns, so a POST that throws leaves the
            // cache untouched.
            int Output = this.Client.Execute<int>("ChiefComplaintSize", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            // When Client has no cache client, the clear is skipped and the insert result is still
            // returned.
            oCacheClient?.ClearCache("ChiefComplaintSize");

            return Output;
        }
    }
}
