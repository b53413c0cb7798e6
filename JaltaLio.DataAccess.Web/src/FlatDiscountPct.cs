/*
 * Reads and writes flat discount percentages through the inherited Client. Insert and Update clear
 * the "FlatDiscountPct" cache entry, which is the same name Get passes to GetDataSetByName.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class FlatDiscountPct : DataAccessObject, IFlatDiscountPct
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("FlatDiscountPct");
        }

        public int Insert(double dDiscountPct, bool bDisabled)
        {
            Dictionary<string, object> inputs = new Dictionary<string, object>
            {
                {"dDiscountPct", dDiscountPct},
                {"bDisabled", bDisabled}
            };
            var result = Client.Execute<int>("FlatDiscountPct", "POST", inputs);
            // This runs only after Execute returns, so a POST that throws leaves the cache as it
            // was. The ?. skips the clear when no CacheClient is set.
            Client.CacheClient?.ClearCache("FlatDiscountPct");
            return result;
        }

        public void Update(int nFlatDiscountPctId, double dDiscountPct, bool bDisabled)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nFlatDiscountPctId", nFlatDiscountPctId },
                {"dDiscountPct", dDiscountPct},
                {"bDisabled", bDisabled}
            };
            Client.Execute("FlatDiscountPct", "PUT", inputs);
            Client.CacheClient?.ClearCache("FlatDiscountPct");
        }

        public double GetDiscountById(int id)
        {
            var args = new Dictionary<string, object>
            {
                { "id", id }
            };
            // Uses the HttpMethods.GET constant instead of a verb string and clears no cache.
            return this.Client.Execute<double>("FlatDiscountPct/GetDiscountById", HttpMethods.GET, args);
        }
    }
}
