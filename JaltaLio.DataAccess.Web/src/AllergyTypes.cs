/*
 * Reads and adds "AllergyTypes" entries through the shared Client. Insert sends a POST and then
 * clears the "AllergyTypes" cache entry, which is the same name Get reads.
 */
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class AllergyTypes : DataAccessObject, IAllergyTypes
    {
        #region Methods (2) 

        // Public Methods (2) 

        public DataSet Get()
        {
            return Client.GetDataSetByName("AllergyTypes");
        }

        public int Insert(string strType, string strCode, bool bDisable)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"strType", strType},
                {"strCode", strCode},
                {"bDisable", bDisable}
            };
            // The id comes back before the cache clear. If Execute throws, no clear happens.
            int rslt = Client.Execute<int>("AllergyTypes", "POST", data, WebExecuteType.NoFaultException);
            // Skipped when CacheClient is null.
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("AllergyTypes");
            return rslt;
        }
        #endregion Methods

    }
}
