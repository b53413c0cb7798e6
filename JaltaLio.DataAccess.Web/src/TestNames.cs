using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.Web.ITestNames" />
    public class TestNames : DataAccessObject, ITestNames
    {
        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetForListView()
        {
            var parameters = new Dictionary<string, object>();

            // This uses the singular route "GetForListView"; the next method uses the plural
            // "GetForListViews". Both are distinct service routes.
            return Client.GetDataSet("TestNames/GetForListView", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetForListViews()
        {
            var parameters = new Dictionary<string, object>();

            // The plural route is a separate endpoint from the singular one above, not an alias
            // for it.
            return Client.GetDataSet("TestNames/GetForListViews", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="strTestName"></param>
        /// <param name="disabled"></param>
        /// <param name="strSnomed"></param>
        /// <returns></returns>
        public new int Insert(string strTestName, bool disabled, string strSnomed)
        {
            // The key "disabled" has no type prefix, unlike the other keys, and the service must
            // receive it spelled exactly this way.
            var parameters = new Dictionary<string, object>
            {
                { "strTestName", strTestName },
                { "disabled", disabled },
                { "strSnomed", strSnomed }
            };
            // Unlike TaxTypes, no cache is cleared after inserting a test name.
            var nId = Client.Execute<int>("TestNames", "POST", parameters);
            return nId;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="TestNameId"></param>
        /// <param name="strTestName"></param>
        /// <param name="disabled"></param>
        /// <param name="strSnomed"></param>
        public new void Update(int TestNameId, string strTestName, bool disabled, string strSnomed)
        {
            // Key order in the dictionary does not matter; the id is sent under "TestNameId" with
            // this exact casing.
            var parameters = new Dictionary<string, object>
            {
                { "strTestName", strTestName },
                { "strSnomed", strSnomed },
                { "disabled", disabled },
                { "TestNameId", TestNameId }
            };
            Client.Execute("TestNames", "PUT", parameters);
        }
    }
}
