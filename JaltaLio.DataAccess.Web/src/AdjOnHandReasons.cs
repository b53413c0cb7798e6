/*
 * Wraps the "AdjOnHandReasons" resource of the shared Client. Get reads it by name as a DataSet.
 * Insert and Update each pack their arguments into a dictionary, send it with POST or PUT, and
 * then drop the "AdjOnHandReasons" cache entry if a cache client exists.
 */
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class AdjOnHandReasons : DataAccessObject, IAdjOnHandReasons
    {
        #region Methods (3) 

        // Public Methods (3) 

        public DataSet Get()
        {
            return Client.GetDataSetByName("AdjOnHandReasons");
        }

        /// <summary>
        /// Returns the int that the POST call yields.
        /// </summary>
        public int Insert(string strReason, bool bInvoicing, bool bAdjustments, bool bDisabled)
        {
            // Keys are literal strings, so renaming a parameter does not change the key that is
            // sent.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strReason", strReason},
                {"bInvoicing", bInvoicing},
                {"bAdjustments", bAdjustments},
                {"bDisabled", bDisabled}
            };
            int rslt = Client.Execute<int>("AdjOnHandReasons", "POST", data, WebExecuteType.NoFaultException);
            // The clear runs only after Execute returns, so a call that throws leaves any cached
            // copy in place. A null CacheClient skips the clear entirely.
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("AdjOnHandReasons");
            return rslt;
        }

        public void Update(int nAdjOnHandID, string strDescription, bool bInvoicing, bool bAdjustments, bool bDisabled)
        {
            // Unlike Insert, the text goes under the key "strDescription", and the row is picked
            // by "nAdjOnHandID".
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nAdjOnHandID", nAdjOnHandID},
                {"strDescription", strDescription},
                {"bInvoicing", bInvoicing},
                {"bAdjustments", bAdjustments},
                {"bDisabled", bDisabled}
            };
            Client.Execute("AdjOnHandReasons", "PUT", data, WebExecuteType.NoFaultException);
            // Clears the same name that Get passes to GetDataSetByName.
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("AdjOnHandReasons");
        }
        #endregion Methods

    }
}
