/*
 * Reads and inserts anesthesia cost data for a service facility through the shared Client. Get
 * asks for a DataSet by the name "AnesthesiaCost", the same string that Insert passes to
 * ClearCache after its POST. A Get that runs after a successful Insert therefore does not depend
 * on what was cached before that Insert. Insert puts the facility id and every duration cost into
 * one dictionary and returns the int that the service sends back.
 */
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Anesthesia costs for one facility, in steps of 15 minutes.
    /// </summary>
    public class AnesthesiaCost : DataAccessObject, IAnesthesiaCost
    {
        #region Methods (2) 

        // Public Methods (2) 

        public DataSet Get()
        {
            // Keep this name identical to the string in Insert's ClearCache call; if the two
            // differ, that clear no longer targets what this read uses.
            return Client.GetDataSetByName("AnesthesiaCost");
        }

        /// <summary>
        /// There are forty duration steps, from 0h15 (dH0M15) to 10h (dH10); for example dH1M30 is
        /// the cost at 1 hour 30 minutes. Key names must match the service exactly.
        /// </summary>
        public int Insert(int nServiceFacilityId, double dH0M15, double dH0M30, double dH0M45, double dH1, double dH1M15, double dH1M30, double dH1M45, double dH2, double dH2M15, double dH2M30, double dH2M45, double dH3, double dH3M15, double dH3M30, double dH3M45, double dH4, double dH4M15, double dH4M30, double dH4M45, double dH5, double dH5M15, double dH5M30, double dH5M45, double dH6, double dH6M15, double dH6M30, double dH6M45, double dH7, double dH7M15, double dH7M30, double dH7M45, double dH8, double dH8M15, double dH8M30, double dH8M45, double dH9, double dH9M15, double dH9M30, double dH9M45, double dH10)
        {
            // Each value goes under a key spelled exactly like its parameter, so a call with
            // dH1M30 = 120.0 sends the pair ("dH1M30", 120.0). The body holds 41 entries: the
            // facility id plus the forty steps.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nServiceFacilityId", nServiceFacilityId},
                {"dH0M15", dH0M15},
                {"dH0M30", dH0M30},
                {"dH0M45", dH0M45},
                {"dH1", dH1},
                {"dH1M15", dH1M15},
                {"dH1M30", dH1M30},
                {"dH1M45", dH1M45},
                {"dH2", dH2},
                {"dH2M15", dH2M15},
                {"dH2M30", dH2M30},
                {"dH2M45", dH2M45},
                {"dH3", dH3},
                {"dH3M15", dH3M15},
                {"dH3M30", dH3M30},
                {"dH3M45", dH3M45},
                {"dH4", dH4},
                {"dH4M15", dH4M15},
                {"dH4M30", dH4M30},
                {"dH4M45", dH4M45},
                {"dH5", dH5},
                {"dH5M15", dH5M15},
                {"dH5M30", dH5M30},
                {"dH5M45", dH5M45},
                {"dH6", dH6},
                {"dH6M15", dH6M15},
                {"dH6M30", dH6M30},
                {"dH6M45", dH6M45},
                {"dH7", dH7},
                {"dH7M15", dH7M15},
                {"dH7M30", dH7M30},
                {"dH7M45", dH7M45},
                {"dH8", dH8},
                {"dH8M15", dH8M15},
                {"dH8M30", dH8M30},
                {"dH8M45", dH8M45},
                {"dH9", dH9},
                {"dH9M15", dH9M15},
                {"dH9M30", dH9M30},
                {"dH9M45", dH9M45},
                {"dH10", dH10}
            };
            // The POST goes to the bare route, with no sub-path after the name.
            int rslt = Client.Execute<int>("AnesthesiaCost", "POST", data, WebExecuteType.NoFaultException);
            // Cleared only after the insert succeeds, so Get does not return stale costs.
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("AnesthesiaCost");
            // The value comes back unchanged from Execute<int>, after the cache step.
            return rslt;
        }
        #endregion Methods

    }
}
