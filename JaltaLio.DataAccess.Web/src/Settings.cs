/*
 * Fetches a help URL string from the service, either with no parameters or, through the overload,
 * with an integer id sent to a separate endpoint.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Settings : DataAccessObject, ISettings
    {
        public string GetHelpUrl()
        {
            return Client.Execute<string>("Settings/GetHelpUrl", "GET", null);
        }

        public string GetHelpUrl(int id)
        {
            var parameters = new Dictionary<string, object>()
                                 {
                                      {"id", id}
                                 };
            // The overload calls "Settings/GetHelpUrl2", not "Settings/GetHelpUrl" with an added
            // parameter.
            return Client.Execute<string>("Settings/GetHelpUrl2", "GET", parameters);
        }
    }
}
