/*
 * Sends sub-test name reads and writes to the SubTestNames endpoints. GetForListView lists them,
 * Insert posts a name, disabled flag and strLoinc, and Update puts the same values with the id.
 * The class does not implement IDataAccessCacheObject, and no method here clears a cache.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// SubTestNames Object
    /// </summary>
    public class SubTestNames : DataAccessObject, ISubTestNames
    {
        /// <summary>
        /// Gets All SubTestNames Data.
        /// </summary>
        /// <returns></returns>
        public DataSet GetForListView()
        {
            // The dictionary is empty but still built, because GetDataSet is called with a
            // parameter dictionary.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>
            {
            };
            return this.Client.GetDataSet("SubTestNames/GetForListView", "GET", param);
        }

        /// <summary>
        /// Creates a new SubTestNames.
        /// </summary>
        /// <param name="strSubTestName"></param>
        /// <param name="disabled"></param>
        /// <returns></returns>
        public int Insert(string strSubTestName, bool disabled, string strLoinc)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>
                {
                    {"strSubTestName", strSubTestName},
                    {"disabled", disabled },
                    {"strLoinc",strLoinc }
                };
            // No cache clear follows, unlike most writes in this namespace; the int reply is
            // returned directly.
            return this.Client.Execute<int>("SubTestNames", "POST", param);
        }

        /// <summary>
        /// Updates an existing SubTestNames.
        /// </summary>
        /// <param name="SubTestNameId"></param>
        /// <param name="strSubTestName"></param>
        /// <param name="disabled"></param>
        public void Update(int SubTestNameId, string strSubTestName, bool disabled, string strLoinc)
        {
            // The id key SubTestNameId has no type prefix, unlike the other keys, and its spelling
            // is what the endpoint reads.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>
                {
                    {"strSubTestName", strSubTestName},
                    {"disabled", disabled },
                    { "SubTestNameId", SubTestNameId},
                    {"strLoinc",strLoinc }
                };
            this.Client.Execute("SubTestNames", "PUT", param);
        }
    }
}
