/*
 * Forwards family-history description rows to the web service, with Get reading the set by the
 * name "FamilyHistoryDescription". Insert, both Update overloads and Delete clear that name after
 * their request returns. Every write goes to the same base route and differs only by verb, and
 * GetById also uses that route with GET. Key spellings differ between methods, so each dictionary
 * must keep its keys exactly as written. The lookups translate between an id and its description
 * text through separate sub-routes.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This class holds family-history lookups that carry a SNOMED code and a sync flag. Each write
    /// clears the "FamilyHistoryDescription" cache.
    /// </summary>
    [TraceSource("JaltaLio.DataAccess.Web.FamilyHistoryDescription", "Auto Generated Web Access Class for table: FamilyHistoryDescription")]
    public class FamilyHistoryDescription : DataAccessObject, IFamilyHistoryDescription
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("FamilyHistoryDescription");
        }


        /// <summary>
        /// Sends the label under "strDescription", while Update sends it under "strlabel".
        /// </summary>
        public int Insert(string strDescription, bool bDisabled, string strSnomed, bool bSyncToMPN)
        {
            var webParams = new Dictionary<string, object>
            {
                { "strDescription", strDescription },
                { "bDisabled", bDisabled },
                { "strSnomed", strSnomed },
                { "bSyncToMPN", bSyncToMPN }
            };

            // The new id is taken from the service and returned after the cache is cleared. If the
            // request throws, the clear is skipped.
            int nId = Client.Execute<int>("FamilyHistoryDescription", "POST", webParams);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("FamilyHistoryDescription");
            return nId;
        }

        /// <summary>
        /// The keys "nfamilyhistorydescriptionid" and "strlabel" are lowercase and differ from
        /// those used by Insert and Delete. They must be kept exactly as the service expects.
        /// </summary>
        public void Update(int nfamilyhistorydescriptionid, string strlabel, bool bDisabled, string strSnomed, bool bSyncToMPN)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nfamilyhistorydescriptionid", nfamilyhistorydescriptionid },
                { "strlabel", strlabel },
                { "bDisabled", bDisabled },
                { "strSnomed", strSnomed },
                { "bSyncToMPN", bSyncToMPN }
            };

            // A PUT to the base route. The other Update overload uses the same route and verb.
            Client.Execute("FamilyHistoryDescription", "PUT", webParams);
            Client.CacheClient?.ClearCache("FamilyHistoryDescription");
        }


        /// <summary>
        /// Delete uses the mixed-case key "nFamilyHistoryDescriptionId", unlike Update.
        /// </summary>
        public void Delete(int nFamilyHistoryDescriptionId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nFamilyHistoryDescriptionId", nFamilyHistoryDescriptionId }
            };

            Client.Execute("FamilyHistoryDescription", "DELETE", webParams);
            Client.CacheClient?.ClearCache("FamilyHistoryDescription");
        }

        /// <summary>
        /// Sends the id with GET to the base route that Insert, Update and Delete also use, and
        /// returns a single row.
        /// </summary>
        public DataRow GetById(int id)
        {
            var args = new Dictionary<string, object>
            {
                { "id", id }
            };
            return this.Client.GetDataRow("FamilyHistoryDescription", HttpMethods.GET, args);
        }

        /// <summary>
        /// Returns the service's boolean for the id and clears nothing.
        /// </summary>
        public bool ExistsById(int id)
        {
            var args = new Dictionary<string, object>
            {
                { "id", id }
            };
            return this.Client.Execute<bool>("FamilyHistoryDescription/ExistsById", HttpMethods.GET, args);
        }

        /// <summary>
        /// Returns the description text for the id as a string.
        /// </summary>
        public string GetDescriptionById(int id)
        {
            var args = new Dictionary<string, object>
            {
                { "id", id }
            };
            return this.Client.Execute<string>("FamilyHistoryDescription/GetDescriptionById", HttpMethods.GET, args);
        }

        /// <summary>
        /// Turns a description back into its id, the reverse of GetDescriptionById.
        /// </summary>
        public int GetIdByDescription(string strDescription)
        {
            var args = new Dictionary<string, object>
            {
                { "strDescription", strDescription }
            };
            return this.Client.Execute<int>("FamilyHistoryDescription/GetIdByDescription", HttpMethods.GET, args);
        }

        /// <summary>
        /// This overload sends no "strSnomed" key and passes
        /// WebExecuteType.INSERT_OR_UPDATE_OR_DELETE to Execute. Its other keys and its route match
        /// the five-argument Update.
        /// </summary>
        public void Update(int nfamilyhistorydescriptionid, string strlabel, bool bDisabled, bool bSyncToMPN)
        {
            var args = new Dictionary<string, object>
            {
                { "nfamilyhistorydescriptionid", nfamilyhistorydescriptionid },
                { "strlabel", strlabel },
                { "bDisabled", bDisabled },
                { "bSyncToMPN", bSyncToMPN }
            };
            this.Client.Execute("FamilyHistoryDescription", HttpMethods.PUT, args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
            Client.CacheClient?.ClearCache("FamilyHistoryDescription");
        }

        /// <summary>
        /// Sends the same single key as GetIdByDescription, but to its own sub-route.
        /// </summary>
        public int GetFamilyHistoryDescriptionIdByDescription(string strDescription)
        {
            var args = new Dictionary<string, object>
            {
                { "strDescription", strDescription }
            };
            return this.Client.Execute<int>("FamilyHistoryDescription/GetFamilyHistoryDescriptionIdByDescription", HttpMethods.GET, args);
        }
    }
}
