/*
 * Keeps the list of pathology sites, each with a Disabled flag. Get reads through the named data
 * set "PathologySites". Each write runs one statement, then refreshes that data set and clears the
 * cache entry of the same name. Rows are never removed: Delete flips the Disabled flag, so the
 * same call both disables and re-enables a site.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PathologySites : DataAccessObject, IPathologySites
    {
        #region IPathologySites Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("PathologySites");
        }

        /// <summary>
        /// Adds a site with its text and initial Disabled state. The return value is whatever
        /// Client.Execute reports.
        /// </summary>
        public int Insert(string strPathologySite, bool bDisabled)
        {
            string sQuery = "INSERT INTO PathologySites (PathologySite, Disabled) VALUES (?PathologySite, ?Disabled)";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
												            {"?PathologySite", strPathologySite},
                                                            {"?Disabled", bDisabled},

                                                        };

            int nResult = Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PathologySites");
            Client.CacheClient?.ClearCache("PathologySites");

            return nResult;
        }

        /// <summary>
        /// Sets both the text and the Disabled flag to the values passed in. This differs from
        /// Delete, which only toggles the flag.
        /// </summary>
        public void Update(int nPathologySiteId, string strPathologySite, bool bDisabled)
        {
            string sQuery = "UPDATE PathologySites SET PathologySite = ?PathologySite, Disabled = ?Disabled WHERE PathologySiteId = ?PathologySiteId";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
                                                            {"?PathologySiteId", nPathologySiteId},
												            {"?PathologySite", strPathologySite},
                                                            {"?Disabled", bDisabled},
                                                        };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PathologySites");
            Client.CacheClient?.ClearCache("PathologySites");
        }

        /// <summary>
        /// Flips Disabled instead of deleting the row. A value of 0 becomes 1, and any other value,
        /// including 1 or NULL, becomes 0. Calling it twice restores the original state, so a
        /// caller that wants the site to end up disabled must know its current state. Update sets
        /// the flag outright when a fixed result is needed.
        /// </summary>
        public void Delete(int nPathologySiteId)
        {
            string sQuery = "UPDATE PathologySites SET disabled = (case when disabled = 0 then 1 else 0 end) WHERE PathologySiteId=?pathologysiteid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
                                                            {"?pathologysiteid", nPathologySiteId}
                                                        };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PathologySites");
            Client.CacheClient?.ClearCache("PathologySites");
        }

        #endregion
    }
}
