/*
 * Keeps the list of pathology types, each with a Disabled flag. Get reads through the named data
 * set "PathologyTypes". Every write runs one statement, then refreshes that data set and clears
 * the cache entry of the same name. No method removes a row: Delete toggles the Disabled flag, so
 * disabling and re-enabling use the same call.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PathologyTypes : DataAccessObject, IPathologyTypes
    {
        #region IPathologyTypes Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("PathologyTypes");
        }

        /// <summary>
        /// Adds a type with its name and starting Disabled state. Returns whatever Client.Execute
        /// reports.
        /// </summary>
        public int Insert(string strPathologyType, bool bDisabled)
        {
            string sQuery = "INSERT INTO PathologyTypes (PathologyType, Disabled) VALUES (?PathologyType, ?Disabled)";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
												            {"?PathologyType", strPathologyType},
                                                            {"?Disabled", bDisabled},

                                                        };

            int nResult = Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PathologyTypes");
            Client.CacheClient?.ClearCache("PathologyTypes");

            return nResult;
        }

        /// <summary>
        /// Writes the name and the Disabled flag exactly as given for the matching PathologyTypeId.
        /// If no row has that id, nothing changes.
        /// </summary>
        public void Update(int nPathologyTypeId, string strPathologyType, bool bDisabled)
        {
            string sQuery = "UPDATE PathologyTypes SET PathologyType = ?PathologyType, Disabled = ?Disabled WHERE PathologyTypeId = ?PathologyTypeId";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
                                                            {"?PathologyTypeId", nPathologyTypeId},
												            {"?PathologyType", strPathologyType},
                                                            {"?Disabled", bDisabled},
                                                        };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PathologyTypes");
            Client.CacheClient?.ClearCache("PathologyTypes");
        }

        /// <summary>
        /// Toggles the row instead of deleting it. If disabled is 0 it becomes 1, otherwise it
        /// becomes 0, which also turns NULL into 0. Example: a type with disabled = 1 becomes 0
        /// after one call and 1 again after a second call, so repeated calls alternate.
        /// </summary>
        public void Delete(int nPathologyTypeId)
        {
            string sQuery = "UPDATE PathologyTypes SET disabled = (case when disabled = 0 then 1 else 0 end) WHERE PathologyTypeId=?pathologytypeid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
                                                            {"?pathologytypeid", nPathologyTypeId}
                                                        };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PathologyTypes");
            Client.CacheClient?.ClearCache("PathologyTypes");
        }

        #endregion
    }
}
