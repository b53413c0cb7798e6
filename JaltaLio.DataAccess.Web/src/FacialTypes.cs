/*
 * Reads, adds and updates facial type records, each a label with a disabled flag, through the
 * inherited Client. Insert posts the label and flag and returns the int id; Update puts all three
 * values keyed by nFacialTypeId. Both clear the "FacialTypes" cache entry, the name Get reads by,
 * when a cache client exists.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    [TraceSource("JaltaLio.DataAccess.Web.FacialTypes", "Auto Generated Web Access Class for table: FacialTypes")]
    public class FacialTypes : DataAccessObject, IFacialTypes
    {
        #region "  Public Methods  "

        public DataSet Get()
        {
            return Client.GetDataSetByName("FacialTypes");
        }


        public int Insert(string strLabel, bool bDisabled)
        {
            var webParams = new Dictionary<string, object>
            {
                { "strLabel", strLabel },
			    { "bDisabled", bDisabled }
            };

            int nId = Client.Execute<int>("FacialTypes", "POST", webParams);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("FacialTypes");
            return nId;
        }


        /// <summary>
        /// The label and the flag are both sent on every update, so disabling a type still means
        /// passing its label.
        /// </summary>
        public void Update(int nFacialTypeId, string strLabel, bool bDisabled)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFacialTypeId", nFacialTypeId },
			    { "strLabel", strLabel },
			    { "bDisabled", bDisabled }
            };

            Client.Execute("FacialTypes", "PUT", webParams);
            Client.CacheClient?.ClearCache("FacialTypes");
        }

        #endregion
    }
}
