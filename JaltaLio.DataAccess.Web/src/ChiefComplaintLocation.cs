/*
 * Reads chief complaint locations from the web service by name and adds new ones with a POST, then
 * clears the matching cache entry so later reads see the change.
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
    /// Chief complaint locations, with inserts clearing the "ChiefComplaintLocation" cache.
    /// </summary>
    public class ChiefComplaintLocation : DataAccessObject, IChiefComplaintLocation
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("ChiefComplaintLocation");
        }

        /// <summary>
        /// bDisable is stored with the new location.
        /// </summary>
        public int Insert(String strLocation, bool bDisable)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("strLocation", strLocation);
            parameters.Add("bDisable", bDisable);

            // The service's integer reply is returned unchanged; if this call throws, the cache
            // below is never cleared.
            int Output = this.Client.Execute<int>("ChiefComplaintLocation", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            // The key equals the name Get reads; with a null CacheClient nothing is cleared.
            oCacheClient?.ClearCache("ChiefComplaintLocation");

            return Output;
        }
    }
}
