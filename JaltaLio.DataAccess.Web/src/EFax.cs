using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="EFax"/>
    /// </summary>
    public class EFax : DataAccessObject, IEFax
    {
        /// <summary>
        /// Web version of <see cref="IEFax.GetConfiguration()"/>
        /// </summary>
        DataRow IEFax.GetConfiguration()
        {
            // No arguments are sent. Returns a single configuration row.
            return Client.GetDataRow(WebUrl.Action("GetConfiguration"), HttpMethods.GET);
        }

        /// <summary>
        /// Web version of <see cref="IEFax.GetApiCredentials()"/>
        /// </summary>
        public DataRow GetApiCredentials()
        {
            // Returns the credentials as a single DataRow.
            return Client.GetDataRow(WebUrl.Action("GetApiCredentials"), HttpMethods.GET);
        }

        /// <summary>
        /// Web version of <see cref="IEFax.UpdateConfiguration"/>
        /// </summary>
        public void UpdateConfiguration(string strEFaxUserId, string strEFaxNumber, bool bEFaxEnabled, string strMyFaxUser,
                                        string strMyFaxPassword, bool bMyFaxEnabled)
        {
            // Every setting is sent together, so a single call updates all of them.
            var requestDictionary = new Dictionary<string, object>
            {
                { "strEFaxUserId", strEFaxUserId},
                { "strEFaxNumber", strEFaxNumber },
                { "bEFaxEnabled", bEFaxEnabled },
                { "strMyFaxUser", strMyFaxUser },
                { "strMyFaxPassword", strMyFaxPassword },
                { "bMyFaxEnabled", bMyFaxEnabled }
            };
            // Sent as a PUT request.
            Client.Execute(WebUrl.Action("UpdateConfiguration"), HttpMethods.PUT, requestDictionary);
        }

        /// <summary>
        /// Implementation of <see cref="IEFax.UpdateMyFaxInactiveAccount"/> in web context
        /// </summary>
        public void UpdateMyFaxInactiveAccount()
        {
            // No request body is passed, since the action takes no arguments.
            Client.Execute(WebUrl.Action("UpdateMyFaxInactiveAccount"), HttpMethods.PUT, null);
        }
    }
}
