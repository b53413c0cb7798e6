/*
 * Posts a membership user name, with either a practice name or a query text, to the PNExports
 * resources. It returns a typed PracticeExport or a DataTable.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PNExports : DataAccessObject, IPNExports
    {
        public PracticeExport GetPractice(string membershipUserName, string practiceName)
        {
            var parameters = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName },
                { "practiceName", practiceName }
            };
            // Execute<PracticeExport> turns the reply into that type, while RunQuery below asks
            // the Client for a DataTable instead.
            return Client.Execute<PracticeExport>("PNExports/GetPractice", HttpMethods.POST, parameters);
        }
        public DataTable RunQuery(string membershipUserName, string query)
        {
            var parameters = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName },
                { "query", query }
            };
            return Client.GetDataTable("PNExports/RunQuery", HttpMethods.POST, parameters);
        }
    }
}
