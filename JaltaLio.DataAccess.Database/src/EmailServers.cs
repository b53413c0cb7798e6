/*
 * Stores each user's email server link (server type, account and JSON token) in the EmailServers
 * table, with user id 0 standing for the global settings, and reads the Gmail and Microsoft app
 * settings from configuration. The public methods find a user's row with GetIdByUserId, which
 * callers treat as having no row when it returns 0, and then call the private Insert or an update
 * helper. Every write then refreshes the cached "EmailServers" data set and clears the optional
 * cache client's entry. Inserts and token-by-id updates also push the global SMTP settings and the
 * token to the email sending interface.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class EmailServers : DataAccessObject, IEmailServers
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("EmailServers");
        }

        public DataRow GetGmailAccountData()
        {
            // A missing key falls back through ?? before conversion, so the row holds no null
            // fields.
            string applicationName = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Gmail.ApplicationName"] ?? "");
            string clientId = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Gmail.ClientId"] ?? "");
            string clientSecret = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Gmail.ClientSecret"] ?? "");

            // The anonymous object's property names become the row's field names for callers.
            return (new { applicationName, clientId, clientSecret }).ToDataRow();
        }

        public DataRow GetMicrosoftAccountData()
        {
            string applicationName = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Microsoft.ApplicationName"] ?? "");
            string clientId = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Microsoft.ClientId"] ?? "");
            string clientSecret = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Microsoft.ClientSecret"] ?? "");
            string instance = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Microsoft.Instance"] ?? "");
            string tenant = Convert.ToString(ConfigurationManager.AppSettings["JaltaLio.EmailServer.Microsoft.Tenant"] ?? "");

            return (new { applicationName, clientId, clientSecret, instance, tenant }).ToDataRow();
        }

        /// <summary>
        /// Looks up before writing, so each user keeps a single row and repeated calls update it in
        /// place. Returns the row id either way.
        /// </summary>
        public int InsertOrUpdate(EmailServerType emailServerType, DateTime createdDateTime, string account, string jsonToken, int nUserId)
        {
            var id = GetIdByUserId(nUserId);
            if (id == 0)
            {
                id = Insert(emailServerType, account, jsonToken, nUserId);
            }
            else
            {
                // Update also resets CreatedDate and CreatedUserId. Unlike Insert, it does not
                // call the email sending interface.
                Update(id, account, jsonToken);
            }

            return id;
        }

        public string GetJsonTokenById(int id)
        {
            string query = @"SELECT JsonToken FROM EmailServers WHERE Id = ?Id";
            var parameters = new Dictionary<string, object> { { "?Id", id } };

            return Client.GetValue<string>(query, parameters);
        }

        public void UpdateJsonTokenById(int id, string jsonToken)
        {
            UpdateJsonToken(id, jsonToken);
            // Always passes type 2, so the token is sent as OauthJsonToken whatever server type
            // the row has.
            InsertUpdateJsonTokenEmailSettings(jsonToken, 2);
        }

        public void UpdateAccountById(int id, string account)
        {
            UpdateAccount(id, account);
        }

        /// <summary>
        /// Creates the row with an empty token when the user has none yet. Otherwise only the
        /// account column changes.
        /// </summary>
        public int UpdateAccountByUserId(int nUserId, EmailServerType emailServerType, string account)
        {
            var id = GetIdByUserId(nUserId);
            if (id == 0)
            {
                id = Insert(emailServerType, account, "", nUserId);
            }
            else
            {
                UpdateAccount(id, account);
            }

            return id;
        }

        /// <summary>
        /// Same lookup-then-write as UpdateAccountByUserId, but the new row gets an empty account.
        /// The owner is then pointed at the row.
        /// </summary>
        public int UpdateJsonTokenByUserId(int nUserId, EmailServerType emailServerType, string jsonToken)
        {
            var id = GetIdByUserId(nUserId);
            if (id == 0)
            {
                id = Insert(emailServerType, "", jsonToken, nUserId);
            }
            else
            {
                UpdateJsonToken(id, jsonToken);
            }

            // User id 0 is the global owner, so its reference lives in GlobalSettings. Any other
            // id updates that user's record.
            if (nUserId == 0)
            {
                Client.GlobalSettings.UpdateEmailServerId(id);
            }
            else
            {
                Client.Users.UpdateEmailServerId(nUserId, id);
            }

            return id;
        }

        /// <summary>
        /// Resets the owner's email server reference to 0 even when no row was found, so the
        /// reference never points at a deleted row.
        /// </summary>
        public void ClearByUserId(int nUserId)
        {
            var id = GetIdByUserId(nUserId);
            if (id > 0)
            {
                Delete(id);
            }

            if (nUserId == 0)
            {
                Client.GlobalSettings.UpdateEmailServerId(0);
            }
            else
            {
                Client.Users.UpdateEmailServerId(nUserId, 0);
            }
        }

        /// <summary>
        /// Returns null rather than an empty row when the user has no email server row.
        /// </summary>
        public DataRow GetByUserId(int nUserId)
        {
            var id = GetIdByUserId(nUserId);
            if (id == 0)
            {
                return null;
            }

            return GetById(id);
        }

        private DataRow GetById(int id)
        {
            string query = @"SELECT * FROM EmailServers WHERE id = ?id";
            var parameters = new Dictionary<string, object> { { "?id", id } };

            return Client.GetDataRow(query, parameters);
        }

        private int GetIdByUserId(int nUserId)
        {
            // limit 1 returns one id even if several rows share a UserId. Which one is left to the
            // database.
            string query = @"SELECT id FROM EmailServers WHERE UserId = ?UserId limit 1";
            var parameters = new Dictionary<string, object> { { "?UserId", nUserId } };

            return Client.GetValue<int>(query, parameters);
        }

        /// <summary>
        /// CreatedDate comes from the database clock (NOW()), not from the caller.
        /// </summary>
        private int Insert(EmailServerType emailServerType, string account, string jsonToken, int nUserId)
        {
            string query = @"INSERT INTO EmailServers (UserId, EmailServerType, CreatedDate, CreatedUserId, Account, JsonToken)
                             VALUES (?UserId, ?EmailServerType, NOW(), ?CreatedUserId, ?Account, ?JsonToken)";
            var parameters = new Dictionary<string, object>
                {
                    { "?UserId", nUserId },
                    { "?EmailServerType", emailServerType },                    
                    { "?CreatedUserId", Client.LoggedUserId },
                    { "?Account", account },
                    { "?JsonToken", jsonToken }
                };

            // The value returned by Client.Execute is taken as the new row's id and passed back to
            // the public callers.
            var id = Client.Execute(query, parameters);

            Client.DataSetCaching.Update("EmailServers");
            Client.CacheClient?.ClearCache("EmailServers");

            // Sends the new token out under the row's server type cast to int. An empty token from
            // UpdateAccountByUserId is sent as well.
            InsertUpdateJsonTokenEmailSettings(jsonToken, (int)emailServerType);

            return id;
        }

        private void Update(int id, string account, string jsonToken)
        {
            // Overwrites both account and token in one statement, so passing an empty value clears
            // that column.
            string query = @"UPDATE EmailServers SET CreatedDate = NOW(), Account = ?Account, JsonToken = ?JsonToken, CreatedUserId = ?CreatedUserId WHERE Id = ?Id";
            var parameters = new Dictionary<string, object> { { "?Account", account }, { "?JsonToken", jsonToken }, { "?CreatedUserId", Client.LoggedUserId }, { "?Id", id } };

            Client.Execute(query, parameters);

            Client.DataSetCaching.Update("EmailServers");
            Client.CacheClient?.ClearCache("EmailServers");
        }

        /// <summary>
        /// Touches only the account column and leaves CreatedDate as it was.
        /// </summary>
        private void UpdateAccount(int id, string account)
        {
            string query = @"UPDATE EmailServers SET Account = ?Account WHERE Id = ?Id";
            var parameters = new Dictionary<string, object> { { "?Account", account }, { "?Id", id } };

            Client.Execute(query, parameters);

            Client.DataSetCaching.Update("EmailServers");
            Client.CacheClient?.ClearCache("EmailServers");
        }

        /// <summary>
        /// Touches only the JsonToken column. Callers decide whether the sending interface is
        /// updated as well.
        /// </summary>
        private void UpdateJsonToken(int id, string jsonToken)
        {
            string query = @"UPDATE EmailServers SET JsonToken = ?JsonToken WHERE Id = ?Id";
            var parameters = new Dictionary<string, object> { { "?JsonToken", jsonToken }, { "?Id", id } };

            Client.Execute(query, parameters);

            Client.DataSetCaching.Update("EmailServers");
            Client.CacheClient?.ClearCache("EmailServers");
        }

        /// <summary>
        /// Removes the row and refreshes the caches. ClearByUserId resets the owner's reference
        /// afterwards.
        /// </summary>
        private void Delete(int id)
        {
            string query = @"DELETE FROM EmailServers WHERE Id = ?Id";
            var parameters = new Dictionary<string, object> { { "?Id", id } };

            Client.Execute(query, parameters);

            Client.DataSetCaching.Update("EmailServers");
            Client.CacheClient?.ClearCache("EmailServers");
        }

        /// <summary>
        /// Builds the sending account's settings from the global settings row and adds the token to
        /// one of two slots chosen by type.
        /// </summary>
        private void InsertUpdateJsonTokenEmailSettings(string jsonToken, int type)
        {
            var emailSettingsDataRow = Client.GlobalSettings.GetById();
            var SMTPServer = Convert.ToString(emailSettingsDataRow["SMTPServer"]);
            // Convert.ToInt32 is applied to the stored port and SSL flag, so they must hold
            // numbers or DBNull. DBNull converts to 0.
            var SMTPPort = Convert.ToInt32(emailSettingsDataRow["SMTPPort"]);
            var SMTPEnableSsl = Convert.ToInt32(emailSettingsDataRow["SMTPEnableSsl"]);
            var SMTPUserName = Convert.ToString(emailSettingsDataRow["SMTPUserName"]);
            var SMTPPassword = Convert.ToString(emailSettingsDataRow["SMTPPassword"]);
            var OauthJsonToken = string.Empty;
            var ServerUnsubscribeJsonToken = string.Empty;

            // Type 2 fills OauthJsonToken and type 3 fills ServerUnsubscribeJsonToken. Any other
            // type sends both as empty with the SMTP fields only.
            if (type == 2)
            {
                OauthJsonToken = jsonToken;
            }
            else if (type == 3)
            {
                ServerUnsubscribeJsonToken = jsonToken;
            }

            // PostAccount runs first because its returned id names the account whose settings the
            // next call replaces. It is keyed by the logged practice membership user name.
            var id = Client.EmailSendingInterface.PostAccount(Client.LoggedPracticeMembershipUserName);
            Client.EmailSendingInterface.PutAccountEmailSettings(id, SMTPServer, SMTPPort, SMTPEnableSsl, SMTPUserName, SMTPPassword, type, OauthJsonToken, ServerUnsubscribeJsonToken);
        }
    }
}
