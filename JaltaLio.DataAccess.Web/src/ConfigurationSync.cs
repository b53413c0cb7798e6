/*
 * Forwards a whole ConfigurationSyncInputDto to the server by POST, nested under the single key
 * "request". It returns nothing, so the caller learns only that Execute returned without an
 * exception.
 */
using System.Collections.Generic;

using JaltaLio.DataAccess.ConfigurationSync;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ConfigurationSync : DataAccessObject, IConfigurationSync
    {
        /// <summary>
        /// Interface to method Sync(ConfigurationSyncInputDto request)
        /// </summary>
        public void Sync(ConfigurationSyncInputDto request)
        {
            var hashWebRequestParams = new Dictionary<string, object>
            {
                { "request", request }
            };

            Client.Execute(
                "ConfigurationSync/Sync",
                "POST",
                hashWebRequestParams, WebExecuteType.Default
            );
        }
    }
}
