/*
 * Keeps the local MySQL records, under the Walnut schema, of a practice's link to the Walnut
 * payment service, and makes the matching calls through Client.WalnutApi. Connect and Refresh copy
 * a provider and its locations from Walnut into local rows and link that provider to the logged
 * practice. UpdateFacility maps a location to a practice facility, and AddBill needs that mapping
 * before it can create a bill. A bill then moves through AddBill, CheckBillStatusByDataRow,
 * CancelBillByDataRow and RefundBillByDataRow, and each of these keeps the Walnut.Bills row and
 * the practice's patient bill payment in step with the status Walnut reports. Both the application
 * token and each provider's token are stored in the database and renewed five minutes before they
 * expire. Many queries are scoped through Client.LoggedPracticeId, so those callers need a logged
 * practice.
 */
using System;
using System.Data;
using System.Web;
using System.Data.Common;
using System.Text;
using System.Configuration;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Security.Cryptography;
using MySql.Data.MySqlClient;
using System.Web.Security;
using System.Web.Configuration;

namespace JaltaLio.DataAccess.Database 
{
    /// <summary>
    /// Communication with the database for the Walnut tables
    /// </summary>
    public class Walnut : DataAccessObject, IWalnut
    {
        /// <SUMMary>
        /// Returns the walnut settings row.
        /// </SUMMary>
        /// <returns></returns>
        public DataRow GetSettings()
        {
            // Only the row with Id 1 is read. AddBill takes MaximumLimitAmount from it to cap the
            // amount it sends to Walnut.
            string strQuery = "SELECT * FROM Walnut.Settings WHERE Id = 1";

            return Client.GetDataRow(strQuery, readOnly: true);
        }

        /// <SUMMary>
        /// Returns the walnut provider row.
        /// </SUMMary>
        /// <returns></returns>
        public DataRow Get()
        {
            // Only links with Deleted = 0 count, so once Disconnect soft-deletes the link this
            // returns no row and Refresh throws. Only PublicKey is selected because Refresh needs
            // nothing else to run Connect again.
            string strQuery = @"
                SELECT p.PublicKey
                FROM Walnut.Providers AS p 
                    INNER JOIN Walnut.ProvidersJaltaLioPractices AS ppnp ON(ppnp.ProviderId = p.Id)
                WHERE ppnp.JaltaLioPracticeId = ?JaltaLioPracticeId 
                    AND ppnp.Deleted = 0";

            // The practice comes from Client.LoggedPracticeId, so the result depends on which
            // practice is logged in and not on any argument.
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?JaltaLioPracticeId", Client.LoggedPracticeId }
            };

            return Client.GetDataRow(strQuery, dicParameters, readOnly: true);
        }

        /// <SUMMary>
        /// Returns all Locations
        /// </SUMMary>
        /// <returns></returns>
        public DataTable GetLocations()
        {
            // Lists every non-deleted location of each provider that has an active link to the
            // logged practice. The LEFT JOIN keeps locations with no facility mapping for this
            // practice, and IFNULL reports them with FacilityId 0. For example, a location mapped
            // to facility 12 shows 12 and an unmapped one shows 0. The mapping join also matches
            // on practice id, so two practices sharing a location each see only their own
            // facility.
            string strQuery = @"
                SELECT
                    PL.Id,
                    PL.Name AS WalnutPracticeName,
                    IFNULL(PLPNM.JaltaLioPracticeServiceFacilityId, 0) AS FacilityId
                FROM Walnut.ProvidersJaltaLioPractices AS PPNP
                    INNER JOIN Walnut.ProvidersLocations AS PL ON (PL.ProviderId = PPNP.ProviderId AND PL.Deleted = 0)
                    LEFT JOIN Walnut.ProvidersLocationsJaltaLioMapping AS PLPNM ON (PLPNM.ProvidersLocationsId = PL.Id AND PLPNM.JaltaLioPracticeId = PPNP.JaltaLioPracticeId)
                WHERE PPNP.JaltaLioPracticeId = ?PracticeId
                    AND PPNP.Deleted = 0;
                ";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?PlatformWalnut", MerchantsMappingPlatform.Walnut },
                {"?PracticeId", Client.LoggedPracticeId }
            };

            return Client.GetDataTable(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Connect practice to Walnut.
        /// </summary>
        /// <param name="strPublicApiKey"></param>
        public void Connect(string strPublicApiKey)
        {
            // Everything below depends on this API result. No local row is written before it
            // returns.
            ProviderInfo objProvider = Client.WalnutApi.GetProviderByPublicKey(strPublicApiKey).providerInfo;

            // The local provider row is found by public key. A result of 0 or less is treated as
            // no row: a provider is inserted, and the value InsertProvider returns is used as its
            // Id for the locations. Otherwise the existing row is overwritten with the current
            // Walnut id, name and keys.
            int nProviderId = GetProviderIdByPublicKey(strPublicApiKey);
            if (nProviderId <= 0)
            {
                nProviderId = InsertProvider(objProvider.providerId, objProvider.providerName, objProvider.publicKey, objProvider.secretKey);
            }
            else
            {
                UpdateProvider(nProviderId, objProvider.providerId, objProvider.providerName, objProvider.publicKey, objProvider.secretKey);
            }

            // Collects the Walnut ids of the locations Walnut returned, so that the soft delete
            // after the loop leaves those rows alone.
            List<string> lstWalnutIds = new List<string>();
            foreach(ProviderLocation objProviderLocation in objProvider.providerLocations)
            {
                // Locations are matched by provider and Walnut id together. A match is renamed
                // and, through UpdateProviderLocation, set back to Deleted = 0. So a location that
                // was soft-deleted earlier and now reappears in Walnut becomes active again and
                // keeps its local Id and any facility mapping.
                int nProviderLocationId = GetProviderLocationIdByWalnutId(nProviderId, objProviderLocation.locationId);
                if (nProviderLocationId <= 0)
                {
                    InsertProviderLocation(nProviderId, objProviderLocation.locationId, objProviderLocation.locationName);
                }
                else
                {
                    UpdateProviderLocation(nProviderLocationId, objProviderLocation.locationName);
                }

                // The id is collected whether the location was inserted or updated.
                lstWalnutIds.Add(objProviderLocation.locationId);
            }
            // This runs after the loop, so every location Walnut still reports has already been
            // inserted or reactivated. Example: locally A, B and C are active and Walnut returns A
            // and D; D is inserted, then B and C get Deleted = 1. If Walnut returns no locations,
            // the list is empty and every active location of the provider is soft-deleted.
            DeleteProvidersLocationsNotIn(nProviderId, lstWalnutIds);

            // A link to the logged practice is created only when no active link exists, so running
            // Connect again, as Refresh does, adds no duplicate link row.
            int nProviderJaltaLioPracticeId = GetProviderJaltaLioPracticeIdByProvider(nProviderId);
            if (nProviderJaltaLioPracticeId <= 0)
            {
                InsertProviderJaltaLioPractice(nProviderId);
            }
        }

        /// <summary>
        /// Insert or update a mapping between Walnut ProviderLocation and JaltaLio Facility.
        /// </summary>
        /// <param name="nProviderLocationId"></param>
        /// <param name="nServiceFacilityId"></param>
        public void UpdateFacility(int nProviderLocationId, int nServiceFacilityId)
        {
            // The lookup is keyed by the logged practice and the location. A second call for the
            // same location therefore replaces the facility instead of adding another mapping.
            int nProviderLocationJaltaLioMappingId = GetProviderLocationJaltaLioMappingIdByLocation(nProviderLocationId);
            if(nProviderLocationJaltaLioMappingId > 0)
            {
                UpdateProviderLocationJaltaLioMapping(nProviderLocationId, nServiceFacilityId);
            }
            else
            {
                InsertProviderLocationJaltaLioMapping(nProviderLocationId, nServiceFacilityId);
            }
        }

        /// <summary>
        /// Re-synchronizes the provider already linked to the logged practice. It reads that
        /// provider's public key and runs Connect with it, which refreshes names and keys and adds,
        /// reactivates or soft-deletes locations. It throws when the practice has no active link.
        /// </summary>
        public void Refresh() 
        {
            DataRow drProvider = Get();
            if(drProvider == null)
            {
                throw new System.Exception("Walnut provider was not found");
            }

            string strPublicKey = Convert.ToString(drProvider["PublicKey"]);

            Connect(strPublicKey);
        }

        /// <summary>
        /// Remove Walnut Provider and the connection between JaltaLio and Walnut.
        /// </summary>
        public DataSet Disconnect()
        {
            bool boolSuccess = true;
            bool boolConnectionDeleted = false;
            string strErrorMessage = "";

            // A count of 1 or more leaves boolSuccess false, so the link is kept and the error
            // text is returned instead.
            int nPendingBillsCount = GetPendingBillsCountByJaltaLioPracticeId(Client.LoggedPracticeId);
            if (nPendingBillsCount > 0)
            {
                boolSuccess = false;
                strErrorMessage = "Your Walnut account cannot be disconnected because there are pending Walnut payments.";
            }

            if (boolSuccess)
            {
                // Only the practice link is soft-deleted. The provider, its locations and the
                // facility mappings stay, so a later Connect with the same public key finds and
                // reuses them.
                DeleteProviderJaltaLioPractice();
                boolConnectionDeleted = true;
            }

            // The caller gets a table named Result built from Success and ErrorMessage. Success is
            // true only when the link was actually deleted.
            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(new
            {
                Success = boolConnectionDeleted,
                ErrorMessage = strErrorMessage
            }.ToDataRow(), "Result");

            return dsResult;
        }

        #region Token
        /// <summary>
        /// Get JaltaLio key for Walnut from Amazon SSM
        /// </summary>
        /// <returns></returns>
        private string getJaltaLioClientId()
        {
            // Returns the decrypted value of the parameter that the WalnutClientId app setting
            // names, not the app setting's own text.
            return getParameterStore("WalnutClientId");
        }

        /// <summary>
        /// Get JaltaLio secret key for Walnut from Amazon SSM
        /// </summary>
        /// <returns></returns>
        private string getJaltaLioSecretKey()
        {
            // Same lookup as getJaltaLioClientId, driven by the WalnutSecretKey app setting.
            return getParameterStore("WalnutSecretKey");
        }

        /// <summary>
        /// Get the SSM mapping for an AppSetting name
        /// </summary>
        /// <param name="appSettingName"></param>
        private string getParameterStore(string appSettingName)
        {
            // The cache key is the app-setting name, not the parameter name. A value fetched once
            // stays in the ASP.NET cache, and later calls skip both the configuration read and the
            // remote call. This requires a current HttpContext.
            object cachedParameter = HttpContext.Current.Cache[appSettingName];
            if (cachedParameter == null)
            {
                // The app setting holds the name of a parameter in AWS Systems Manager Parameter
                // Store. If the setting is absent, AppSettings returns null and the ToString call
                // throws.
                string ssmParameterName = ConfigurationManager.AppSettings[appSettingName].ToString();

                // WithDecryption asks the service to return encrypted parameters as plain text,
                // and the token request needs them in that form.
                Amazon.SimpleSystemsManagement.Model.GetParameterRequest request = new Amazon.SimpleSystemsManagement.Model.GetParameterRequest()
                {
                    Name = ssmParameterName,
                    WithDecryption = true
                };

                using(Amazon.SimpleSystemsManagement.AmazonSimpleSystemsManagementClient ssmClient = new Amazon.SimpleSystemsManagement.AmazonSimpleSystemsManagementClient())
                {
                    // The asynchronous call is waited on synchronously, so the request thread
                    // blocks until the value arrives. The value is stored in the cache before the
                    // client is disposed.
                    cachedParameter = ssmClient.GetParameterAsync(request).GetAwaiter().GetResult().Parameter.Value;
                    HttpContext.Current.Cache[appSettingName] = cachedParameter;
                }
            }

            return Convert.ToString(cachedParameter);
        }

        /// <summary>
        /// Update JaltaLio token.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="expiresIn"></param>
        private void UpdateJaltaLioToken(string token, int expiresIn)
        {
            // REPLACE with the fixed Id 1 keeps a single application token row: the first call
            // inserts it and later calls overwrite it. The expiry is computed in the database from
            // NOW(), in the session time zone. For example, expiresIn 3600 gives an expiry one
            // hour after the creation time.
            string strQuery = "REPLACE Walnut.Tokens (Id, Token, TokenCreatedDateTime, TokenExpirationDateTime) VALUES (1, ?Token, NOW(), DATE_ADD(NOW(), INTERVAL ?ExpiresIn SECOND))";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?Token", token },
                {"?ExpiresIn", expiresIn }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Get JaltaLio token.
        /// </summary>
        /// <returns></returns>
        internal string GetJaltaLioToken()
        {
            // The expiry is converted from the session time zone to UTC here so that
            // IsItToTimeToGenerateNewToken can compare it with DateTime.UtcNow.
            string strQuery = @"
                SELECT Token, CONVERT_TZ(TokenExpirationDateTime, @@session.time_zone, '+00:00') AS TokenExpirationDateTime 
                FROM Walnut.Tokens
                WHERE Id = 1
                ";

            string strToken = "";
            // This default matters only when no token row exists, and in that case the empty token
            // already forces a new request.
            DateTime dtTokenExpirationDateTime = DateTime.Now;
            DataRow drToken = Client.GetDataRow(strQuery, readOnly: true);
            if (drToken != null)
            {
                strToken = Convert.ToString(drToken["Token"]);
                dtTokenExpirationDateTime = Convert.ToDateTime(drToken["TokenExpirationDateTime"]);
            }
            // A new token is requested when none is stored or when the stored one is within five
            // minutes of expiring. Otherwise the stored token is returned without calling Walnut.
            if (String.IsNullOrEmpty(strToken) || IsItToTimeToGenerateNewToken(dtTokenExpirationDateTime))
            {
                string strClientId = getJaltaLioClientId();
                string strSecretKey = getJaltaLioSecretKey();
                string strNewToken;
                int nExpiresIn;
                // The application credentials are used here, with 0 for both the practice id and
                // the provider id. GetPracticeTokenByPracticeId instead passes the practice and
                // provider with the provider's own key pair.
                Client.WalnutApi.GetToken(0, 0, "GetJaltaLioToken", strClientId, strSecretKey, out strNewToken, out nExpiresIn);

                // The new token is saved before it is returned, so later callers reuse it until it
                // nears expiry.
                UpdateJaltaLioToken(strNewToken, nExpiresIn);

                return strNewToken;
            }
            else
            {
                return strToken;
            }
        }

        private bool IsItToTimeToGenerateNewToken(DateTime tokenExpirationDateTime)
        {
            // Renewal starts five minutes before the stored expiry. Example: an expiry of 14:00:00
            // UTC gives true from 13:55:00 on and false at 13:54:59. Both sides are in UTC because
            // the token queries convert the stored expiry with CONVERT_TZ.
            if (DateTime.UtcNow >= tokenExpirationDateTime.AddMinutes(-5))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Provider
        private int GetProviderIdByPublicKey(string strPublicKey)
        {
            // The public key is the lookup key for providers, so a provider connected again with
            // the same key is updated rather than duplicated.
            string strQuery = "SELECT Id FROM Walnut.Providers WHERE PublicKey = ?strPublicKey";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?strPublicKey", strPublicKey }
            };

            // Connect treats a result of 0 or less as no provider with this key.
            return Client.GetValue<int>(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Insert a new Provider.
        /// </summary>
        /// <param name="strWalnutId"></param>
        /// <param name="strName"></param>
        /// <param name="strPublicKey"></param>
        /// <param name="strSecretKey"></param>
        private int InsertProvider(string strWalnutId, string strName, string strPublicKey, string strSecretKey)
        {
            // The creator columns record the logged practice and user. The secret key stored here
            // is what GetPracticeTokenByPracticeId later sends to request provider tokens. Connect
            // uses the value returned by Client.Execute as the new provider's Id.
            string strQuery = "INSERT INTO Walnut.Providers (WalnutId, Name, PublicKey, SecretKey, CreatedJaltaLioPracticeId, CreatedJaltaLioUserId, CreatedDateTime) VALUES (?strWalnutId, ?strName, ?strPublicKey, ?strSecretKey, ?nCreatedJaltaLioPracticeId, ?nCreatedJaltaLioUserId, NOW())";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?strWalnutId", strWalnutId },
                {"?strName", strName },
                {"?strPublicKey", strPublicKey },
                {"?strSecretKey", strSecretKey },
                {"?nCreatedJaltaLioPracticeId", Client.LoggedPracticeId },
                {"?nCreatedJaltaLioUserId", Client.LoggedUserId }
            };

            return Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Update a Provider.
        /// </summary>
        /// <param name="nId"></param>
        /// <param name="strWalnutId"></param>
        /// <param name="strName"></param>
        /// <param name="strPublicKey"></param>
        /// <param name="strSecretKey"></param>
        private void UpdateProvider(int nId, string strWalnutId, string strName, string strPublicKey, string strSecretKey)
        {
            // All four values from Walnut are overwritten, so Refresh picks up a provider name or
            // key pair that has changed in Walnut.
            string strQuery = "UPDATE Walnut.Providers SET WalnutId = ?strWalnutId, Name = ?strName, PublicKey = ?strPublicKey, SecretKey = ?strSecretKey WHERE Id = ?nId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nId", nId },
                {"?strWalnutId", strWalnutId },
                {"?strName", strName },
                {"?strPublicKey", strPublicKey },
                {"?strSecretKey", strSecretKey }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Update Provider token.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <param name="expiresIn"></param>
        private void UpdateProviderToken(int id, string token, int expiresIn)
        {
            // Uses the same expiry arithmetic as UpdateJaltaLioToken, but stores the result on the
            // provider row that GetPracticeTokenByPracticeId reads back.
            string strQuery = "UPDATE Walnut.Providers SET Token = ?Token, TokenCreatedDateTime = NOW(), TokenExpirationDateTime = DATE_ADD(NOW(), INTERVAL ?ExpiresIn SECOND) WHERE Id = ?Id";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?Token", token },
                {"?ExpiresIn", expiresIn },
                {"?Id", id }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }
        #endregion

        #region ProviderLocations
        private int GetProviderLocationIdByWalnutId(int nProviderId, string strWalnutId)
        {
            // The match uses both the provider and the Walnut id, so the same Walnut id under
            // another provider is a separate row.
            string strQuery = "SELECT Id FROM Walnut.ProvidersLocations WHERE ProviderId = ?nProviderId AND WalnutId = ?strWalnutId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nProviderId", nProviderId },
                {"?strWalnutId", strWalnutId }
            };

            return Client.GetValue<int>(strQuery, dicParameters, readOnly: true);
        }

        private int InsertProviderLocation(int nProviderId, string strWalnutId, string strName)
        {
            // New rows have no facility mapping. GetLocations reports them with FacilityId 0 until
            // UpdateFacility maps them.
            string strQuery = "INSERT INTO Walnut.ProvidersLocations (ProviderId, WalnutId, Name) VALUES (?nProviderId, ?strWalnutId, ?strName)";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nProviderId", nProviderId },
                {"?strWalnutId", strWalnutId },
                {"?strName", strName }
            };

            return Client.Execute(strQuery, parameters: dicParameters);
        }

        private void UpdateProviderLocation(int nId, string strName)
        {
            // Clearing Deleted here is what reactivates a location that Walnut lists again after
            // it was soft-deleted.
            string strQuery = "UPDATE Walnut.ProvidersLocations SET Name = ?strName, Deleted = 0 WHERE Id = ?nId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nId", nId },
                {"?strName", strName }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }

        private void DeleteProvidersLocationsNotIn(int nProviderId, List<string> strWalnutIds)
        {
            // Only active rows of this provider are touched, so rows deleted earlier keep their
            // original DeletedDateTime.
            string strQuery = "UPDATE Walnut.ProvidersLocations SET Deleted = 1, DeletedDateTime = NOW() WHERE ProviderId = ?nProviderId AND Deleted = 0";
            if(strWalnutIds != null && strWalnutIds.Count > 0)
            {
                // The NOT IN clause is added only for a non-empty list. Without it, the statement
                // soft-deletes every active location of the provider.
                strQuery += " AND WalnutId NOT IN(??strWalnutIds)";
            }

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nProviderId", nProviderId },
                {"??strWalnutIds", strWalnutIds }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }
        #endregion

        #region ProviderJaltaLioPractice
        private int GetProviderJaltaLioPracticeIdByProvider(int nProviderId)
        {
            // Only an active link for the logged practice counts. After Disconnect, the next
            // Connect therefore inserts a new link row instead of reviving the deleted one.
            string strQuery = "SELECT Id FROM Walnut.ProvidersJaltaLioPractices WHERE ProviderId = ?nProviderId AND JaltaLioPracticeId = ?nPracticeId AND Deleted = 0";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nProviderId", nProviderId },
                {"?nPracticeId", Client.LoggedPracticeId }
            };

            return Client.GetValue<int>(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Insert a new provider for this JaltaLio practice.
        /// </summary>
        /// <param name="nProviderId"></param>
        /// <returns></returns>
        private int InsertProviderJaltaLioPractice(int nProviderId)
        {
            // The link inserted here is what Get, GetLocations, the facility mapping lookup and
            // the provider token lookup all join through.
            string strQuery = "INSERT INTO Walnut.ProvidersJaltaLioPractices (ProviderId, JaltaLioPracticeId, CreatedJaltaLioUserId, CreatedDateTime) VALUES (?nProviderId, ?nPracticeId, ?nUserId, NOW())";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nProviderId", nProviderId },
                {"?nPracticeId", Client.LoggedPracticeId },
                {"?nUserId", Client.LoggedUserId }
            };

            return Client.Execute(strQuery, parameters: dicParameters);
        }

        private void DeleteProviderJaltaLioPractice()
        {
            // Soft-deletes every active link of the logged practice, whichever provider it points
            // to, and records the logged user and the time.
            string strQuery = "UPDATE Walnut.ProvidersJaltaLioPractices SET Deleted = 1, DeletedUserId = ?nUserId, DeletedDateTime = NOW() WHERE JaltaLioPracticeId = ?nPracticeId AND Deleted = 0";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nPracticeId", Client.LoggedPracticeId },
                {"?nUserId", Client.LoggedUserId }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }
        #endregion

        #region ProviderLocationJaltaLioMapping
        private int GetProviderLocationJaltaLioMappingIdByLocation(int nProviderLocationId)
        {
            // The mapping is found by practice and location alone, with no Deleted flag in the
            // query. A mapping made before its location was soft-deleted is still found and
            // updated.
            string strQuery = "SELECT Id FROM Walnut.ProvidersLocationsJaltaLioMapping WHERE JaltaLioPracticeId = ?nPracticeId AND ProvidersLocationsId = ?nProvidersLocationsId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nPracticeId", Client.LoggedPracticeId },
                {"?nProvidersLocationsId", nProviderLocationId }
            };

            return Client.GetValue<int>(strQuery, dicParameters, readOnly: true);
        }

        private int InsertProviderLocationJaltaLioMapping(int nProviderLocationId, int nServiceFacilityId)
        {
            string strQuery = "INSERT INTO Walnut.ProvidersLocationsJaltaLioMapping (JaltaLioPracticeId, ProvidersLocationsId, JaltaLioPracticeServiceFacilityId) VALUES (?nPracticeId, ?nProvidersLocationsId, ?nServiceFacilityId)";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nPracticeId", Client.LoggedPracticeId },
                {"?nProvidersLocationsId", nProviderLocationId },
                {"?nServiceFacilityId", nServiceFacilityId }
            };

            return Client.Execute(strQuery, parameters: dicParameters);
        }

        private void UpdateProviderLocationJaltaLioMapping(int nProviderLocationId, int nServiceFacilityId)
        {
            // Changes the facility of the existing mapping for this practice and location, the
            // same pair the lookup in UpdateFacility used.
            string strQuery = "UPDATE Walnut.ProvidersLocationsJaltaLioMapping SET JaltaLioPracticeServiceFacilityId = ?nServiceFacilityId WHERE JaltaLioPracticeId = ?nPracticeId AND ProvidersLocationsId = ?nProvidersLocationsId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?nPracticeId", Client.LoggedPracticeId },
                {"?nProvidersLocationsId", nProviderLocationId },
                {"?nServiceFacilityId", nServiceFacilityId }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Returns the Walnut ProviderLocation connected to a JaltaLio Facility.
        /// </summary>
        /// <param name="practiceId"></param>
        /// <param name="serviceFacilityId"></param>
        /// <returns></returns>
        public DataRow GetProviderLocationJaltaLioMappingByPracticeIdAndServiceFacilityId(int practiceId, int serviceFacilityId)
        {
            // Turns a facility into the Walnut location and provider that AddBill bills through.
            // Three conditions must hold: the mapping belongs to the practice, the location is not
            // soft-deleted, and its provider has an active link to that practice. If any of them
            // fails, no row is returned.
            string strQuery = @"SELECT m.Id AS Id, pl.ProviderId AS ProviderId, m.ProvidersLocationsId AS ProviderLocationId, pl.WalnutId AS ProviderLocationWalnutId 
                        FROM Walnut.ProvidersLocationsJaltaLioMapping AS m 
                        INNER JOIN Walnut.ProvidersLocations AS pl ON(pl.Id = m.ProvidersLocationsId) 
                        INNER JOIN Walnut.ProvidersJaltaLioPractices AS ppnp ON(ppnp.ProviderId = pl.ProviderId AND ppnp.JaltaLioPracticeId = ?PracticeId) 
                        WHERE m.JaltaLioPracticeId = ?PracticeId AND 
                            m.JaltaLioPracticeServiceFacilityId = ?ServiceFacilityId AND 
                            pl.Deleted = 0 AND 
                            ppnp.Deleted = 0";

            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?PracticeId", practiceId },
                {"?ServiceFacilityId", serviceFacilityId }
            };

            return Client.GetDataRow(strQuery, dicParameters, readOnly: true);
        }
        #endregion

        #region Token
        /// <summary>
        /// Returns a Walnut provider token for the JaltaLio current logged practice.
        /// </summary>
        /// <returns></returns>
        internal string GetPracticeTokenByLoggedPractice()
        {
            return GetPracticeTokenByPracticeId(Client.LoggedPracticeId);
        }

        /// <summary>
        /// Returns a Walnut provider token for a JaltaLio practice id.
        /// </summary>
        /// <param name="practiceId"></param>
        /// <returns></returns>
        internal string GetPracticeTokenByPracticeId(int practiceId)
        {
            // Query
            string strQuery = @"SELECT p.Id AS ProviderId, p.PublicKey, p.SecretKey, p.Token, CONVERT_TZ(p.TokenExpirationDateTime, @@session.time_zone, '+00:00') AS TokenExpirationDateTime 
                        FROM Walnut.Providers AS p 
                        INNER JOIN Walnut.ProvidersJaltaLioPractices AS ppnp ON(ppnp.ProviderId = p.Id)
                        WHERE ppnp.JaltaLioPracticeId = ?JaltaLioPracticeId 
                            AND ppnp.Deleted = 0";

            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?JaltaLioPracticeId", practiceId }
            };

            // Get
            DataRow drProvider = Client.GetDataRow(strQuery, dicParameters, readOnly: true);
            // A practice without an active provider link cannot get a token. The caller gets an
            // exception rather than an empty string.
            if(drProvider == null)
            {
                throw new System.Exception("Walnut provider not found");
            }

            // Fields
            int nProviderId = Convert.ToInt32(drProvider["ProviderId"]);
            // The provider's own public and secret keys are the credentials for its token request.
            string strPublicKey = Convert.ToString(drProvider["PublicKey"]);
            string strSecretKey = Convert.ToString(drProvider["SecretKey"]);
            // An empty token forces a new request below even when the stored expiry is still in
            // the future.
            string strToken = Convert.ToString(drProvider["Token"]);
            // A NULL expiry is read as the current UTC time, so a new token is requested.
            DateTime dtTokenExpirationDateTime = drProvider["TokenExpirationDateTime"] == DBNull.Value ? DateTime.UtcNow : Convert.ToDateTime(drProvider["TokenExpirationDateTime"]);

            // Generate a new token
            if (String.IsNullOrEmpty(strToken) || IsItToTimeToGenerateNewToken(dtTokenExpirationDateTime))
            {
                string strNewToken;
                int nExpiresIn;
                // Unlike the application token, this request is made with the provider's key pair
                // and carries the practice and provider ids.
                Client.WalnutApi.GetToken(practiceId, nProviderId, "GetPracticeToken", strPublicKey, strSecretKey, out strNewToken, out nExpiresIn);

                // The token and its expiry are written to the provider row, so any practice linked
                // to the same provider reuses this token until it nears expiry.
                UpdateProviderToken(nProviderId, strNewToken, nExpiresIn);

                return strNewToken;
            }
            else
            {
                return strToken;
            }
        }
        #endregion

        #region Payment
        /// <summary>
        /// Create a new bill in Walnut.
        /// </summary>
        /// <param name="machineName"></param>
        /// <param name="computerName"></param>
        /// <param name="computerUserName"></param>
        public DataSet AddBill(int patientBillId, string machineName, string computerName, string computerUserName)
        {
            // Default
            bool boolPatientDataIncomplete = false;
            string strPatientIncompleteError = "";
            bool boolPendingError = false;
            string strError = "";

            // Get the invoice
            DataSet dsPatientBills = Client.PatientBills.GetForWalnult(patientBillId);
            // A patient bill id that yields no rows stops the method before anything is validated
            // or sent.
            if (dsPatientBills.Tables[0].Rows.Count <= 0)
            {
                throw new System.Exception("Invoice not found");
            }

            // Fields
            DataRow drPatientBill = dsPatientBills.Tables[0].Rows[0];
            int patientId = Convert.ToInt32(drPatientBill["PatientId"]);
            string strPatientLastName = Convert.ToString(drPatientBill["PatientLastName"]);
            string strPatientFirstName = Convert.ToString(drPatientBill["PatientFirstName"]);
            // The column must hold a date, because Convert.ToDateTime cannot convert DBNull.
            DateTime dtPatientDob = Convert.ToDateTime(drPatientBill["PatientDob"]);
            string strPatientEmail = Convert.ToString(drPatientBill["PatientEmail"]);
            string strPatientCell = Convert.ToString(drPatientBill["PatientCell"]);
            string strPatientHomePhone = Convert.ToString(drPatientBill["PatientHomePhone"]);
            string strInvoiceName = Convert.ToString(drPatientBill["InvoiceName"]);
            DateTime dtInvoiceDate = Convert.ToDateTime(drPatientBill["InvoiceDate"]);
            double dInvoiceBalanceDue = Convert.ToDouble(drPatientBill["InvoiceBalanceDue"]);
            // This facility decides, through its Walnut mapping, which location and provider the
            // bill is created under.
            int jaltaLioPracticeServiceFacilityId = Convert.ToInt32(drPatientBill["InvoiceIncomeFacilityId"]);

            // Verify patient fields
            StringBuilder sbPatientErrors = new StringBuilder();
            // Each missing field adds its own line, so the caller sees every gap at once. Example:
            // with no email and no phone of either kind, the text has two lines, Patient Email and
            // Patient Phone Number.
            if (String.IsNullOrEmpty(strPatientFirstName))
            {
                sbPatientErrors.AppendLine("- Patient First Name.");
            }
            if (String.IsNullOrEmpty(strPatientLastName))
            {
                sbPatientErrors.AppendLine("- Patient Last Name.");
            }
            // A DOB year of 1900 or earlier is reported as missing. For example, 1900-01-01 fails
            // and 1901-01-01 passes.
            if (dtPatientDob.Year <= 1900)
            {
                sbPatientErrors.AppendLine("- Patient DOB.");
            }
            if (String.IsNullOrEmpty(strPatientEmail))
            {
                sbPatientErrors.AppendLine("- Patient Email.");
            }
            // Either phone number is enough. Only the absence of both is reported.
            if (String.IsNullOrEmpty(strPatientCell) && String.IsNullOrEmpty(strPatientHomePhone))
            {
                sbPatientErrors.AppendLine("- Patient Phone Number.");
            }

            // Check for errors
            strPatientIncompleteError = sbPatientErrors.ToString();
            // Any collected text marks the patient data as incomplete. In that case nothing is
            // sent to Walnut, no rows are written, and the list is returned in
            // PatientIncompleteError.
            boolPatientDataIncomplete = !String.IsNullOrEmpty(strPatientIncompleteError);
            if (!boolPatientDataIncomplete)
            {
                // Maximum limit amount
                DataRow drSettings = GetSettings();
                // Requires the settings row with Id 1. MaximumLimitAmount caps the amount sent to
                // Walnut: a balance of 2500 with a limit of 2000 sends 2000, and a balance of 150
                // sends 150.
                double dMaximumLimitAmount = Convert.ToDouble(drSettings["MaximumLimitAmount"]);

                // Get practice id and provider id by facility selected for the transaction
                DataRow drProviderLocationJaltaLioMapping = GetProviderLocationJaltaLioMappingByPracticeIdAndServiceFacilityId(Client.LoggedPracticeId, jaltaLioPracticeServiceFacilityId);
                // A facility without a usable mapping is an exception, not a result flag like
                // missing patient data.
                if (drProviderLocationJaltaLioMapping == null)
                {
                    throw new System.Exception("Invoice income facility not mapped with Walnut");
                }
                // The local location id goes into the Walnut.Bills row. The Walnut location id and
                // the provider id go to the API call.
                int nProviderLocationId = Convert.ToInt32(drProviderLocationJaltaLioMapping["ProviderLocationId"]);
                // The location's Walnut id is stored as text but read here as a number, so it must
                // contain digits for Convert.ToInt32 to succeed.
                int nProviderLocationWalnutId = Convert.ToInt32(drProviderLocationJaltaLioMapping["ProviderLocationWalnutId"]);
                int nProviderId = Convert.ToInt32(drProviderLocationJaltaLioMapping["ProviderId"]);

                // Preferred phone
                string strPhoneNumber = String.IsNullOrEmpty(strPatientCell) ? strPatientHomePhone : strPatientCell;

                // Value amount treatment
                double dAmountTreatment = dInvoiceBalanceDue > dMaximumLimitAmount ? dMaximumLimitAmount : dInvoiceBalanceDue;

                // Create bill in Walnut
                string strWalnutId = "";
                // CreateBill receives the cell number, or the home number when the cell is empty,
                // and the capped amount. Only a WalnutException is caught: it becomes PendingError
                // with its message, and nothing is stored locally. Any other exception reaches the
                // caller.
                try
                {
                    strWalnutId = Client.WalnutApi.CreateBill(Client.LoggedPracticeId, nProviderId, strPatientFirstName, strPatientLastName, dtPatientDob, strPhoneNumber, strPatientEmail, dAmountTreatment, strInvoiceName, nProviderLocationWalnutId, patientBillId, dtInvoiceDate);
                }
                catch (WalnutException ex)
                {
                    boolPendingError = true;
                    strError = ex.Message;
                }

                // Insert bill into walnut
                if (!boolPendingError)
                {
                    // Every new bill starts as INCOMPLETE with no due date. Later status checks
                    // replace that status with the one Walnut reports.
                    string billStatus = "INCOMPLETE";
                    // The bill row is written first because the payment insert below takes its id.
                    int billId = InsertBill(Client.LoggedPracticeId, nProviderLocationId, strWalnutId, strPatientFirstName, strPatientLastName, dtPatientDob, strPhoneNumber, strPatientEmail, dAmountTreatment, strInvoiceName, nProviderLocationWalnutId, dtInvoiceDate, null, billStatus, patientBillId);

                    // Payment
                    int nPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel(ApplicationConstants.PaymentType.PAYMENT_TYPE_PAYMENT);
                    string strCashierName = ApplicationConstants.PatientBillPayments.PaymentCashierNameWalnut;
                    int nPaymentMethodId = Client.PaymentMethods.GetWalnutPaymentMethodId();
                    // The payment status is derived from the same starting bill status, so the
                    // bill and its payment begin in matching states.
                    string strPaymentStatus = Client.Walnut.GetJaltaLioPaymentStatus(billStatus);

                    // Insert payment
                    int patientBillPaymentId = Convert.ToInt32(Client.PatientBillPayments.Insert(0, patientBillId, Client.JaltaLioClock.GetServerDateTime(), nPaymentTypeId, nPaymentMethodId, strCashierName, dAmountTreatment, "", 0, 0, 0, 0, 0, 0, "", "", "", 0, 0, null, machineName, false, false, false, null, false, computerName, computerUserName, false, 0, null, "", 0, strPaymentStatus, billId)["PatientBillPaymentId"]);
                    // Writing the payment id back links the bill and the payment in both
                    // directions. Only from this point does the bill count in the pending-bill
                    // list and count, because both require JaltaLioPatientBillPaymentId > 0.
                    UpdateBillJaltaLioPatientBillPaymentId(billId, patientBillPaymentId);
                }
            }

            // The Result table reports the two outcomes separately: incomplete patient data and a
            // rejection by Walnut. When both flags are false, the bill and its payment were
            // created.
            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(new
            {
                PatientDataIncomplete = boolPatientDataIncomplete,
                PatientIncompleteError = strPatientIncompleteError,
                PendingError = boolPendingError,
                Error = strError
            }.ToDataRow(), "Result");

            return dsResult;
        }

        /// <summary>
        /// Returns a Walnut bill by WalnutId.
        /// </summary>
        /// <param name="walnutId"></param>
        /// <returns></returns>
        public DataRow GetBillByWalnutIdForCheckStatus(string walnutId)
        {
            // Unlike GetBill, this lookup has no practice filter, so a bill is found from its
            // Walnut id alone. The columns match what CheckBillStatusByDataRow reads.
            string strQuery = @"SELECT b.Id, b.JaltaLioPracticeId, pl.ProviderId, b.ProviderLocationId, b.WalnutId, b.JaltaLioPatientBillPaymentId, CONVERT_TZ(b.CreatedDateTime, @@session.time_zone, '+00:00') AS CreatedDateTime, b.BillStatus 
                        FROM Walnut.Bills AS b 
                        INNER JOIN Walnut.ProvidersLocations AS pl ON(pl.Id = b.ProviderLocationId) 
                        WHERE b.WalnutId = ?WalnutId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?WalnutId", walnutId }
            };

            return Client.GetDataRow(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Returns the practice id of a Walnut bill.
        /// </summary>
        /// <param name="walnutId"></param>
        /// <returns></returns>
        public int GetWalnutBillPracticeIdByWalnutId(string walnutId)
        {
            // Resolves the owning practice from the Walnut id without needing a logged practice.
            string strQuery = "SELECT JaltaLioPracticeId FROM Walnut.Bills WHERE WalnutId = ?walnutId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?walnutId", walnutId }
            };

            return Client.GetValue<int>(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Returns a Walnut bill.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private DataRow GetBill(int id)
        {
            // Restricted to the logged practice. CheckBillStatusById, CancelBill and RefundBill
            // therefore get null for another practice's bill and end in the Walnut bill not found
            // exception. CreatedDateTime is converted to UTC.
            string strQuery = @"SELECT b.Id, b.JaltaLioPracticeId, pl.ProviderId, b.ProviderLocationId, b.WalnutId, b.JaltaLioPatientBillPaymentId, CONVERT_TZ(b.CreatedDateTime, @@session.time_zone, '+00:00') AS CreatedDateTime 
                        FROM Walnut.Bills AS b 
                        INNER JOIN Walnut.ProvidersLocations AS pl ON(pl.Id = b.ProviderLocationId) 
                        WHERE b.Id = ?Id 
                            AND b.JaltaLioPracticeId = ?JaltaLioPracticeId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?Id", id },
                {"?JaltaLioPracticeId", Client.LoggedPracticeId }
            };

            return Client.GetDataRow(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Insert a Walnut bill.
        /// </summary>
        /// <param name="jaltaLioPracticeId"></param>
        /// <param name="providerLocationId"></param>
        /// <param name="walnutId"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="dob"></param>
        /// <param name="phoneNumber"></param>
        /// <param name="email"></param>
        /// <param name="amountDue"></param>
        /// <param name="treatmentName"></param>
        /// <param name="providerAddressInfoExtId"></param>
        /// <param name="treatmentDate"></param>
        /// <param name="DueDate"></param>
        /// <param name="billStatus"></param>
        /// <param name="jaltaLioPatientBillId"></param>
        private int InsertBill(int jaltaLioPracticeId, int providerLocationId, string walnutId, string firstName, string lastName, DateTime dob, string phoneNumber, string email, double amountDue, string treatmentName, int providerAddressInfoExtId, DateTime treatmentDate, DateTime? DueDate, string billStatus, int jaltaLioPatientBillId)
        {
            // Query
            string strQuery = @"INSERT INTO Walnut.Bills (JaltaLioPracticeId, ProviderLocationId, WalnutId, FirstName, LastName, Dob, PhoneNumber, Email, AmountDue, TreatmentName, ProviderAddressInfoExtId, TreatmentDate, DueDate, BillStatus, JaltaLioPatientBillId, CreatedDateTime, LastUpdatedDateTime) 
                        VALUES(?JaltaLioPracticeId, ?ProviderLocationId, ?WalnutId, ?FirstName, ?LastName, ?Dob, ?PhoneNumber, ?Email, ?AmountDue, ?TreatmentName, ?ProviderAddressInfoExtId, ?TreatmentDate, ?DueDate, ?BillStatus, ?JaltaLioPatientBillId, NOW(), NOW())";

            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?JaltaLioPracticeId", jaltaLioPracticeId },
                {"?ProviderLocationId", providerLocationId },
                {"?WalnutId", walnutId },
                {"?FirstName", firstName },
                {"?LastName", lastName },
                {"?Dob", dob },
                {"?PhoneNumber", phoneNumber },
                {"?Email", email },
                {"?AmountDue", amountDue },
                {"?TreatmentName", treatmentName },
                {"?ProviderAddressInfoExtId", providerAddressInfoExtId },
                {"?TreatmentDate", treatmentDate },
                {"?DueDate", DueDate },
                {"?BillStatus", billStatus },
                {"?JaltaLioPatientBillId", jaltaLioPatientBillId }
            };

            // The bill is inserted without a payment id, which AddBill sets afterwards. AddBill
            // uses the returned value as the bill's Id.
            return Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Update bill JaltaLioPatientBillPaymentId.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="jaltaLioPatientBillPaymentId"></param>
        private void UpdateBillJaltaLioPatientBillPaymentId(int id, int jaltaLioPatientBillPaymentId)
        {
            // Query
            string strQuery = "UPDATE Walnut.Bills SET JaltaLioPatientBillPaymentId = ?JaltaLioPatientBillPaymentId, LastUpdatedDateTime = NOW() WHERE Id = ?Id";

            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?JaltaLioPatientBillPaymentId", jaltaLioPatientBillPaymentId },
                {"?Id", id }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Update bill status.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="billStatus"></param>
        private void UpdateBillStatus(int id, string billStatus)
        {
            // Query
            string strQuery = "UPDATE Walnut.Bills SET BillStatus = ?BillStatus, LastUpdatedDateTime = NOW() WHERE Id = ?Id";

            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?BillStatus", billStatus },
                {"?Id", id }
            };

            // CompletedDate keeps its earlier value. RefundBillByDataRow uses this form after a
            // refund.
            Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Update bill status and completed date.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="billStatus"></param>
        /// <param name="completedDate"></param>
        private void UpdateBillStatusAndCompletedDate(int id, string billStatus, DateTime? completedDate)
        {
            // Query
            string strQuery = "UPDATE Walnut.Bills SET BillStatus = ?BillStatus, CompletedDate = ?CompletedDate, LastUpdatedDateTime = NOW() WHERE Id = ?Id";

            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?BillStatus", billStatus },
                {"?CompletedDate", completedDate },
                {"?Id", id }
            };

            // A null completedDate writes NULL, which is how VoidBill clears it.
            Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Returns the PracticeIds with pending Walnut payments ordered by PracticeId.
        /// </summary>
        /// <returns></returns>
        public DataSet GetJaltaLioPracticesIdsWithPendingBills()
        {
            // Returns one row per practice that has at least one bill in a pending status,
            // together with the connection settings of the database cluster that practice uses.
            // Unlike the per-practice pending queries, it does not require a linked payment id, so
            // a bill still lacking one also puts its practice on the list.
            string strQuery = @"SELECT Practices.PracticeId AS PracticeId, 
                            Practices.MembershipUserName, 
                            DBClusters.ConnectionStringParam, 
                            DBClusters.ReadOnlyConnectionStringParam 
                        FROM Walnut.Bills AS b 
                        INNER JOIN {PracticesPrefix}Practices ON(b.JaltaLioPracticeId = Practices.PracticeId) 
                        INNER JOIN {PracticesPrefix}DBClusters ON(Practices.DBClusterId = DBClusters.Id) 
                        WHERE b.BillStatus IN(?Incomplete, ?Processing, ?Confirming) 
                        GROUP BY b.JaltaLioPracticeId 
                        ORDER BY Practices.PracticeId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?Incomplete", ApplicationConstants.WalnutBill.Status.Incomplete },
                {"?Processing", ApplicationConstants.WalnutBill.Status.Processing },
                {"?Confirming", ApplicationConstants.WalnutBill.Status.Confirming }
            };

            return Client.GetDataSet(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Returns all pending Walnut bills for a JaltaLio practice.
        /// </summary>
        /// <param name="jaltaLioPracticeId"></param>
        /// <returns></returns>
        public DataSet GetPendingBillsByJaltaLioPracticeId(int jaltaLioPracticeId)
        {
            // Each row carries every column that CheckBillStatusByDataRow and CancelBillByDataRow
            // read, so rows can be passed to them directly.
            string strQuery = @"SELECT b.Id, b.JaltaLioPracticeId, pl.ProviderId, b.ProviderLocationId, b.WalnutId, b.JaltaLioPatientBillPaymentId, CONVERT_TZ(b.CreatedDateTime, @@session.time_zone, '+00:00') AS CreatedDateTime, b.BillStatus 
                        FROM Walnut.Bills AS b 
                        INNER JOIN Walnut.ProvidersLocations AS pl ON(pl.Id = b.ProviderLocationId) 
                        WHERE b.JaltaLioPracticeId = ?JaltaLioPracticeId 
                            AND b.BillStatus IN(?Incomplete, ?Processing, ?Confirming)
                            AND b.JaltaLioPatientBillPaymentId > 0";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?JaltaLioPracticeId", jaltaLioPracticeId },
                {"?Incomplete", ApplicationConstants.WalnutBill.Status.Incomplete },
                {"?Processing", ApplicationConstants.WalnutBill.Status.Processing },
                {"?Confirming", ApplicationConstants.WalnutBill.Status.Confirming }
            };

            return Client.GetDataSet(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Returns all pending Walnut bills count for a JaltaLio practice.
        /// </summary>
        /// <param name="jaltaLioPracticeId"></param>
        /// <returns></returns>
        public int GetPendingBillsCountByJaltaLioPracticeId(int jaltaLioPracticeId)
        {
            // Counts the same rows that GetPendingBillsByJaltaLioPracticeId returns. A result
            // greater than 0 blocks Disconnect.
            string strQuery = @"SELECT COUNT(b.Id) AS PendingBillsCount 
                        FROM Walnut.Bills AS b 
                        WHERE b.JaltaLioPracticeId = ?JaltaLioPracticeId 
                            AND b.BillStatus IN(?Incomplete, ?Processing, ?Confirming) 
                            AND b.JaltaLioPatientBillPaymentId > 0";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?JaltaLioPracticeId", jaltaLioPracticeId },
                {"?Incomplete", ApplicationConstants.WalnutBill.Status.Incomplete },
                {"?Processing", ApplicationConstants.WalnutBill.Status.Processing },
                {"?Confirming", ApplicationConstants.WalnutBill.Status.Confirming }
            };

            return Client.GetValue<int>(strQuery, dicParameters, readOnly: true);
        }

        /// <summary>
        /// Check bill status by Walnut bill id.
        /// </summary>
        /// <param name="id"></param>
        public void CheckBillStatusById(int id)
        {
            // Get bill by id
            DataRow drBill = GetBill(id);

            // The returned status is discarded here. The effect of the call is the updated bill
            // and payment rows.
            CheckBillStatusByDataRow(drBill);
        }

        /// <summary>
        /// Check bill status by a DataRow object
        /// </summary>
        /// <param name="drBill"></param>
        /// <returns></returns>
        public BillResponse CheckBillStatusByDataRow(DataRow drBill)
        {
            if (drBill == null)
            {
                // A null row, which is what GetBill returns for an unknown id or another
                // practice's bill, stops here before any remote call.
                throw new System.Exception("Walnut bill not found");
            }

            int nId = Convert.ToInt32(drBill["Id"]);
            int nJaltaLioPracticeId = Convert.ToInt32(drBill["JaltaLioPracticeId"]);
            int nProviderId = Convert.ToInt32(drBill["ProviderId"]);
            int nProviderLocationId = Convert.ToInt32(drBill["ProviderLocationId"]);
            string strWalnutId = Convert.ToString(drBill["WalnutId"]);
            int nJaltaLioPatientBillPaymentId = Convert.ToInt32(drBill["JaltaLioPatientBillPaymentId"]);
            // CreatedDateTime arrives in UTC from the bill queries and is passed on unchanged to
            // the payment update.
            DateTime dtCreatedDateTime = Convert.ToDateTime(drBill["CreatedDateTime"]);

            // Walnut's current status and completion date are written to the bill row before the
            // payment is updated. The stored status therefore follows Walnut even if the payment
            // update throws.
            BillResponse objBillResponse = Client.WalnutApi.FetchBill(nJaltaLioPracticeId, nProviderId, strWalnutId);
            UpdateBillStatusAndCompletedDate(nId, objBillResponse.billStatus, objBillResponse.completedDateInPracticeTimeZone);

            bool boolPatientBillPaymentDelete;
            bool? boolExpired;
            // UpdateWalnutPayment reports through out parameters whether it deleted the payment
            // and whether the bill expired. The expired flag may be null.
            Client.PatientBillPayments.UpdateWalnutPayment(nJaltaLioPatientBillPaymentId, nJaltaLioPracticeId, nProviderId, nId, strWalnutId, objBillResponse.billStatus, dtCreatedDateTime, objBillResponse.completedDateInPracticeTimeZone, out boolPatientBillPaymentDelete, out boolExpired);
            if (boolPatientBillPaymentDelete)
            {
                // When the payment was deleted, the status returned to the caller becomes
                // Cancelled. The bill row keeps the status Walnut reported.
                objBillResponse.billStatus = ApplicationConstants.WalnutBill.Status.Cancelled;
            }
            // Expired is copied even when it is null, so CancelBillByDataRow can tell an expired
            // bill from a cancelled one.
            objBillResponse.Expired = boolExpired;

            return objBillResponse;
        }

        /// <summary>
        /// Void a bill on Walnut.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="jaltaLioPracticeId"></param>
        /// <param name="providerId"></param>
        /// <param name="billId"></param>
        public bool VoidBill(int id, int jaltaLioPracticeId, int providerId, string billId)
        {
            // The bill row takes the status from the void response and its CompletedDate is
            // cleared, whether or not success is true. Only the success flag is returned to the
            // caller.
            VoidResponse objVoidResponse = Client.WalnutApi.VoidBill(jaltaLioPracticeId, providerId, billId);
            UpdateBillStatusAndCompletedDate(id, objVoidResponse.billStatus, null);
            return objVoidResponse.success;
        }

        /// <summary>
        /// Cancel a Walnut bill.
        /// </summary>
        /// <param name="id"></param>
        public DataSet CancelBill(int id)
        {
            DataRow drBill = GetBill(id);
            return CancelBillByDataRow(drBill);
        }

        /// <summary>
        /// Cancel a Walnut bill by data row.
        /// </summary>
        /// <param name="drBill"></param>
        /// <returns></returns>
        public DataSet CancelBillByDataRow(DataRow drBill)
        {
            // Defaults
            bool boolSuccess = false;
            // Success stays false unless the void branch runs. The status check below first
            // fetches Walnut's current status, so it updates the bill and payment rows even when
            // the cancel is then refused.
            string strErrorMessage = "";

            // Check status
            BillResponse objBillResponse = CheckBillStatusByDataRow(drBill);

            // Stop if the status is paid
            if(objBillResponse.billStatus == ApplicationConstants.WalnutBill.Status.Completed)
            {
                strErrorMessage = "Payment already completed.";
            }
            // Stop if the status is partially refunded
            else if (objBillResponse.billStatus == ApplicationConstants.WalnutBill.Status.PartiallyRefunded)
            {
                strErrorMessage = "Payment partially refunded.";
            }
            // Stop if the status is refunded
            else if (objBillResponse.billStatus == ApplicationConstants.WalnutBill.Status.Refunded)
            {
                strErrorMessage = "Payment refunded.";
            }
            // Stop if the status is cancelled
            else if (objBillResponse.billStatus == ApplicationConstants.WalnutBill.Status.Cancelled)
            {
                // A cancelled bill is reported as expired only when the status check returned
                // Expired = true. Both false and null are reported as already cancelled.
                if(objBillResponse.Expired.HasValue)
                {
                    if (objBillResponse.Expired.Value)
                    {
                        strErrorMessage = "Payment already expired.";
                    }
                    else
                    {
                        strErrorMessage = "Payment already cancelled.";
                    }
                }
                else
                {
                    strErrorMessage = "Payment already cancelled.";
                }
            }
            // Must be one of these statuses to be cancelled
            else if (objBillResponse.billStatus == ApplicationConstants.WalnutBill.Status.Incomplete || objBillResponse.billStatus == ApplicationConstants.WalnutBill.Status.Processing || objBillResponse.billStatus == ApplicationConstants.WalnutBill.Status.Confirming)
            {
                // Fields
                int nId = Convert.ToInt32(drBill["Id"]);
                int nPracticeId = Convert.ToInt32(drBill["JaltaLioPracticeId"]);
                int nProviderId = Convert.ToInt32(drBill["ProviderId"]);
                string strWalnutId = Convert.ToString(drBill["WalnutId"]);
                int nJaltaLioPatientBillPaymentId = Convert.ToInt32(drBill["JaltaLioPatientBillPaymentId"]);
                DateTime dtCreatedDateTime = Convert.ToDateTime(drBill["CreatedDateTime"]);

                // Cancel bill
                if (!Client.Walnut.VoidBill(nId, nPracticeId, nProviderId, strWalnutId))
                {
                    // A void that Walnut does not confirm throws before the patient payment is
                    // marked cancelled. The bill row already holds the status from the void
                    // response.
                    throw new System.Exception("Walnut bill was not voided");
                }

                // Set flag
                boolSuccess = true;

                // Delete patient bill payment
                Client.PatientBillPayments.UpdateWalnutPaymentAsCancelled(nJaltaLioPatientBillPaymentId, dtCreatedDateTime);
            }
            // Stop if the status is not maped
            else
            {
                // Any status not handled above throws an exception that names it. A new Walnut
                // status must be added to these branches before such a bill can be cancelled.
                throw new System.Exception("'" + objBillResponse.billStatus + "' is not a supported status in JaltaLio");
            }

            // Refusals come back as Success false with a message. Failures of the void itself
            // surface as exceptions instead.
            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(new
            {
                Success = boolSuccess,
                ErrorMessage = strErrorMessage
            }.ToDataRow(), "Result");

            return dsResult;
        }

        /// <summary>
        /// Refund a Walnut bill.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="refundAmount"></param>
        /// <param name="reason"></param>
        public DataSet RefundBill(int id, double refundAmount, string reason)
        {
            DataRow drBill = GetBill(id);
            return RefundBillByDataRow(drBill, refundAmount, reason);
        }

        /// <summary>
        /// Refund a Walnut bill by data row.
        /// </summary>
        /// <param name="drBill"></param>
        /// <param name="refundAmount"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public DataSet RefundBillByDataRow(DataRow drBill, double refundAmount, string reason)
        {
            // A bill of another practice also arrives here as null, because RefundBill reads it
            // through GetBill.
            if (drBill == null)
            {
                throw new System.Exception("Walnut bill not found");
            }

            // Fields
            int nId = Convert.ToInt32(drBill["Id"]);
            int nPracticeId = Convert.ToInt32(drBill["JaltaLioPracticeId"]);
            int nProviderId = Convert.ToInt32(drBill["ProviderId"]);
            string strWalnutId = Convert.ToString(drBill["WalnutId"]);
            int nJaltaLioPatientBillPaymentId = Convert.ToInt32(drBill["JaltaLioPatientBillPaymentId"]);
            DateTime dtCreatedDateTime = Convert.ToDateTime(drBill["CreatedDateTime"]);

            // Current logged user email
            string strJaltaLioUserEmail = Client.Users.GetEmailById(Client.LoggedUserId);

            // Refund
            if (!Client.WalnutApi.RefundBill(nPracticeId, nProviderId, strWalnutId, refundAmount, reason, strJaltaLioUserEmail).success)
            {
                // The refund is requested with the logged user's email and with the amount and
                // reason as given. A response without success throws before any local row changes.
                throw new System.Exception("Walnut refund was not applied");
            }

            // Update bill status
            BillResponse objBillResponse = Client.WalnutApi.FetchBill(nPracticeId, nProviderId, strWalnutId);
            // After the refund, the status is fetched again rather than assumed, because Walnut
            // can report either Refunded or PartiallyRefunded. CompletedDate keeps its earlier
            // value.
            UpdateBillStatus(nId, objBillResponse.billStatus);

            // Update patient payment
            Client.PatientBillPayments.UpdateWalnutPaymentAsRefunded(nJaltaLioPatientBillPaymentId, dtCreatedDateTime);

            // Success is true on every path that reaches this line, because each failure above
            // throws.
            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(new
            {
                Success = true
            }.ToDataRow(), "Result");

            return dsResult;
        }
        #endregion

        #region Request
        /// <summary>
        /// Writes the request part of a log row, with RequestDateTime set to NOW().
        /// UpdateRequestResponse fills in the response columns of the same Id later.
        /// </summary>
        internal int InsertRequest(int jaltaLioPracticeId, int providerId, string requestType, string requestContent)
        {
            // Query
            string strQuery = "INSERT INTO Walnut.Requests (JaltaLioPracticeId, ProviderId, RequestDateTime, RequestType, RequestContent) VALUES (?JaltaLioPracticeId, ?ProviderId, NOW(), ?RequestType, ?RequestContent)";

            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?JaltaLioPracticeId", jaltaLioPracticeId },
                {"?ProviderId", providerId },
                {"?RequestType", requestType },
                {"?RequestContent", requestContent }
            };

            return Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// ResponseDateTime is set when the response is stored, so the difference from
        /// RequestDateTime measures the round trip.
        /// </summary>
        internal void UpdateRequestResponse(int id, string responseContent, bool responseError, string responseErrorMessage)
        {
            // Query
            string strQuery = "UPDATE Walnut.Requests SET ResponseDateTime = NOW(), ResponseContent = ?ResponseContent, ResponseError = ?ResponseError, ResponseErrorMessage = ?ResponseErrorMessage WHERE Id = ?Id";


            // Parameters
            Dictionary<string, object> dicParameters = new Dictionary<string, object>()
            {
                {"?ResponseContent", responseContent },
                {"?ResponseError", responseError },
                {"?ResponseErrorMessage", responseErrorMessage },
                {"?Id", id }
            };

            Client.Execute(strQuery, parameters: dicParameters);
        }

        /// <summary>
        /// Automatically delete requests on Walnut after certain amount of dates.
        /// </summary>
        public void DeleteRequests()
        {
            // Query
            string strQuery = "DELETE FROM Walnut.Requests WHERE TIMESTAMPDIFF(DAY, DATE(RequestDateTime), DATE(NOW())) > 30;";

            // Whole calendar days are compared and the time of day is ignored. A request made on
            // day D is kept through day D+30 and deleted from day D+31 on.
            Client.Execute(strQuery);
        }
        #endregion
    }
}
