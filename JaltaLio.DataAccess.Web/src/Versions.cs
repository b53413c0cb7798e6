/*
 * Queries version information from the Versions resource. Get fetches one DataRow with a plain
 * GET. Each other method does a secure GET on its own sub-route with no parameters and returns the
 * value typed as string or, for ExistsTable, bool.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Versions : DataAccessObject, IVersions
    {
        /// <summary>
        /// Unlike the other methods here, this one passes no property set and no WebExecuteType.
        /// </summary>
        public DataRow Get()
        {
            return Client.GetDataRow("Versions", HttpMethods.GET);
        }

        public string GetJaltaLio()
        {
            return Client.Execute<string>("Versions/GetJaltaLio", HttpMethods.GET, null, WebExecuteType.Secure);
        }

        public string GetPNOutlookPlugin()
        {
            return Client.Execute<string>("Versions/GetPNOutlookPlugin", HttpMethods.GET, null, WebExecuteType.Secure);
        }

        public string GetPNReminderService()
        {
            return Client.Execute<string>("Versions/GetPNReminderService", HttpMethods.GET, null, WebExecuteType.Secure);
        }

        public string GetPNHl7messageservice2()
        {
            return Client.Execute<string>("Versions/GetPNHl7messageservice2", HttpMethods.GET, null, WebExecuteType.Secure);
        }

        public bool ExistsTable()
        {
            return Client.Execute<bool>("Versions/ExistsTable", HttpMethods.GET, null, WebExecuteType.Secure);
        }
    }
}
