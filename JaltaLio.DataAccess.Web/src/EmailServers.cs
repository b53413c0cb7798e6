using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="EmailServers"/>
    /// </summary>
    public class EmailServers : DataAccessObject, IEmailServers
    {
        /// <summary>
        /// Implementation of <see cref="IEmailServers.Get"/> in web context
        /// </summary>
        /// <returns>A Dataset of email server rows</returns>
        public DataSet Get()
        {
            // Read through the named cache entry "EmailServers". The write methods below clear
            // that entry so this call reloads fresh data.
            return Client.GetDataSetByName("EmailServers");
        }

        /// <summary>
        /// Web version of <see cref="DataAccess.EmailServers.GetGmailAccountData()"/>
        /// </summary>
        public DataRow GetGmailAccountData()
        {
            // Returns a single DataRow.
            return Client.GetDataRow(WebUrl.Action("GetGmailAccountData"), HttpMethods.GET);
        }

        /// <summary>
        /// Web version of <see cref="DataAccess.EmailServers.GetMicrosoftAccountData()"/>
        /// </summary>
        public DataRow GetMicrosoftAccountData()
        {
            // Returns a single DataRow.
            return Client.GetDataRow(WebUrl.Action("GetMicrosoftAccountData"), HttpMethods.GET);
        }

        /// <summary>
        /// Implementation of <see cref="IEmailServers.InsertOrUpdate(EmailServerType, DateTime, string, string, int)"/> in web context
        /// </summary>
        /// <param name="emailServerType">The email server type</param>
        /// <param name="createdDateTime">The created datetime</param>
        /// <param name="account">The account</param>
        /// <param name="jsonToken">The json defining the token</param>
        /// <param name="nUserId">The user id</param>
        /// <returns>An int of the new row identifier</returns>
        public int InsertOrUpdate(EmailServerType emailServerType, DateTime createdDateTime, string account, string jsonToken, int nUserId)
        {
            // The enum value is sent as it is under "emailServerType".
            var requestDictionary = new Dictionary<string, object>
            {
                { "emailServerType", emailServerType}, { "createdDateTime", createdDateTime },
                { "account", account }, { "jsonToken", jsonToken }, { "nUserId", nUserId }
            };
            // The id is captured before the cache is cleared, so it can be returned afterwards.
            var nId = Client.Execute<int>(WebUrl.Action("InsertOrUpdate"), HttpMethods.POST, requestDictionary);

            // Cleared only after the write returns, so Get reloads the changed rows. The
            // null-conditional call skips this when no cache client is set.
            Client.CacheClient?.ClearCache("EmailServers");
            // Returns the id the service produced.
            return nId;
        }

        /// <summary>
        /// Web version of <see cref="DataAccess.EmailServers.GetJsonTokenById(int)"/>
        /// </summary>
        public string GetJsonTokenById(int id)
        {
            // The id is sent with a GET request.
            var requestDictionary = new Dictionary<string, object>
            {
                { "id", id }
            };
            // Returns the token JSON as a string.
            return Client.Execute<string>(WebUrl.Action("GetJsonTokenById"), HttpMethods.GET, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="DataAccess.EmailServers.UpdateJsonTokenById(int,string)"/>
        /// </summary>
        public void UpdateJsonTokenById(int id, string jsonToken)
        {
            // The token JSON is sent as it is.
            var requestDictionary = new Dictionary<string, object>
            {
                { "id", id }, { "jsonToken", jsonToken }
            };
            // Sent as a PUT request.
            Client.Execute(WebUrl.Action("UpdateJsonTokenById"), HttpMethods.PUT, requestDictionary);

            // The cached server list is cleared so the next Get reloads it.
            Client.CacheClient?.ClearCache("EmailServers");
        }

        /// <summary>
        /// Web version of <see cref="DataAccess.EmailServers.UpdateAccountById(int,string)"/>
        /// </summary>
        public void UpdateAccountById(int id, string account)
        {
            // Updates the account for the row with this id.
            var requestDictionary = new Dictionary<string, object>
            {
                { "id", id }, { "account", account }
            };
            // Sent as a PUT request.
            Client.Execute(WebUrl.Action("UpdateAccountById"), HttpMethods.PUT, requestDictionary);

            // The cached server list is cleared so the next Get reloads it.
            Client.CacheClient?.ClearCache("EmailServers");
        }

        /// <summary>
        /// Implementation of <see cref="IEmailServers.UpdateAccountByUserId(int, EmailServerType, string)"/> in web context
        /// </summary>
        public int UpdateAccountByUserId(int nUserId, EmailServerType emailServerType, string account)
        {
            // The user id and server type are both sent to select the row.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nUserId", nUserId }, { "emailServerType", emailServerType }, { "account", account}
            };
            // Sent as a PUT request.
            var nId = Client.Execute<int>(WebUrl.Action("UpdateAccountByUserId"), HttpMethods.PUT, requestDictionary);

            // The cached server list is cleared so the next Get reloads it.
            Client.CacheClient?.ClearCache("EmailServers");
            // Returns the id from the service.
            return nId;
        }

        /// <summary>
        /// Implementation of <see cref="IEmailServers.UpdateJsonTokenByUserId(int, EmailServerType, string)"/> in web context
        /// </summary>
        public int UpdateJsonTokenByUserId(int nUserId, EmailServerType emailServerType, string jsonToken)
        {
            // The user id and server type are both sent to select the row.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nUserId", nUserId }, { "emailServerType", emailServerType }, { "jsonToken", jsonToken }
            };
            // Sent as a PUT request.
            var nId = Client.Execute<int>(WebUrl.Action("UpdateJsonTokenByUserId"), HttpMethods.PUT, requestDictionary);

            // Three cache entries are cleared here, not only "EmailServers", because this change
            // affects cached global settings and users too.
            Client.CacheClient?.ClearCache("GlobalSettings");
            // Clears the cached server list.
            Client.CacheClient?.ClearCache("EmailServers");
            // Clears the cached user data.
            Client.CacheClient?.ClearCache("Users");
            // Returns the id from the service.
            return nId;
        }

        /// <summary>
        /// Web version of <see cref="DataAccess.EmailServers.ClearByUserId(int)"/>
        /// </summary>
        public void ClearByUserId(int nUserId)
        {
            // The user id is the only key sent.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nUserId", nUserId }
            };
            // Sent as a DELETE request.
            Client.Execute(WebUrl.Action("ClearByUserId"), HttpMethods.DELETE, requestDictionary);

            // Clears the same three cache entries as UpdateJsonTokenByUserId.
            Client.CacheClient?.ClearCache("GlobalSettings");
            // Clears the cached server list.
            Client.CacheClient?.ClearCache("EmailServers");
            // Clears the cached user data.
            Client.CacheClient?.ClearCache("Users");
        }

        /// <summary>
        /// Web version of <see cref="DataAccess.EmailServers.GetByUserId(int)"/>
        /// </summary>
        public DataRow GetByUserId(int nUserId)
        {
            // The user id is sent with a GET request.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nUserId", nUserId }
            };
            // Returns a single DataRow.
            return Client.GetDataRow(WebUrl.Action("GetByUserId"), HttpMethods.GET, requestDictionary);
        }
    }
}
