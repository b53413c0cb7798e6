/*
 * Keeps the SocialHistoryDescriptions table, whose rows hold a label, comments, a smoking-status
 * flag and a disabled flag, through the inherited Client. Reads go by id or take the whole named
 * data set. Each write runs its statement, then refreshes the "SocialHistoryDescriptions" entry in
 * DataSetCaching and clears it from CacheClient when one is present. Delete does not remove rows:
 * it flips the disabled flag.
 */
namespace JaltaLio.DataAccess.Database {
    using System.Collections.Generic;
    using System.Data;
    using JaltaLio.Storage;

    public class SocialHistoryDescriptions : DataAccessObject, ISocialHistoryDescriptions {
        public DataSet Get() {
            return Client.GetDataSetByName("SocialHistoryDescriptions");
        }

        /// <summary>
        /// Fetches only the label column for one id, through GetValue&lt;string&gt;.
        /// </summary>
        public string GetLabelById(int id) {
            string query = @"SELECT label 
                            FROM SocialHistoryDescriptions
                            WHERE socialhistorydescriptionid = ?Id";
            var parameters = new Dictionary<string, object>() {
                { "?Id", id }
            };
            return Client.GetValue<string>(query, parameters);
        }

        /// <summary>
        /// Returns the whole row, with every column, for one id.
        /// </summary>
        public DataRow GetById(int id) {
            string query = "SELECT * FROM SocialHistoryDescriptions WHERE socialhistorydescriptionid = ?Id";
            var parameters = new Dictionary<string, object>() {
                { "?Id", id }
            };
            return Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// True when COUNT(*) for the id is above zero, so a disabled row still counts as existing.
        /// </summary>
        public bool ExistsById(int id) {
            string query = "SELECT COUNT(*) FROM SocialHistoryDescriptions WHERE socialhistorydescriptionid = ?Id";
            var parameters = new Dictionary<string, object>() {
                { "?Id", id }
            };
            return Client.GetValue<int>(query, parameters) > 0;
        }

        /// <summary>
        /// Adds an entry, with strDescription stored in the label column. Returns whatever
        /// Client.Execute reports.
        /// </summary>
        public int Insert(string strDescription, string strComments, bool bIsSmokingStatus, bool bDisabled) {


            string query = "INSERT INTO socialhistorydescriptions (label, comments,issmokingstatus, disabled) VALUES (?label, ?comments,?bIsSmokingStatus, ?bDisabled)";
            var parameters = new Dictionary<string, object>() {
                { "?label", strDescription },{ "?comments", strComments},{ "?bIsSmokingStatus", bIsSmokingStatus},{ "?bDisabled", bDisabled},
            };

            var result = Client.Execute(query, parameters);

            Client.DataSetCaching.Update("SocialHistoryDescriptions");
            Client.CacheClient?.ClearCache("SocialHistoryDescriptions");

            return result;
        }

        /// <summary>
        /// Full update: rewrites the label, comments, smoking status and disabled flag of one row.
        /// </summary>
        public void Update(int nSocialHistoryDescriptionId, string strDescription, string strComments, bool bIsSmokingstatus, bool bDisabled) {


            string query = "UPDATE socialhistorydescriptions SET label = ?label, comments = ?comments,isSmokingStatus=?bIsSmokingstatus, disabled = ?bDisabled WHERE socialhistorydescriptionid = ?socialhistorydescriptionid";
            var parameters = new Dictionary<string, object>() {
                {"?label", strDescription }, {"?comments", strComments }, {"?bIsSmokingstatus", bIsSmokingstatus}, {"?bDisabled", bDisabled}, { "?socialhistorydescriptionid", nSocialHistoryDescriptionId }
            };

            Client.Execute(query, parameters);

            Client.DataSetCaching.Update("SocialHistoryDescriptions");
            Client.CacheClient?.ClearCache("SocialHistoryDescriptions");
        }

        /// <summary>
        /// Short update: sets only the label and disabled flag, leaving comments and
        /// issmokingstatus as stored.
        /// </summary>
        public void Update(int nSocialHistoryDescriptionId, string strDescription, bool bDisabled) {
            string query = "UPDATE socialhistorydescriptions SET label = ?label, disabled = ?bDisabled WHERE socialhistorydescriptionid = ?socialhistorydescriptionid";
            var parameters = new Dictionary<string, object>() {
                {"?label", strDescription }, {"?bDisabled", bDisabled}, { "?socialhistorydescriptionid", nSocialHistoryDescriptionId }
            };

            Client.Execute(query, parameters);

            Client.DataSetCaching.Update("SocialHistoryDescriptions");
            Client.CacheClient?.ClearCache("SocialHistoryDescriptions");
        }

        /// <summary>
        /// Toggles rather than deletes. A disabled value of 0 becomes 1, and 1 or any other
        /// non-zero value becomes 0. Calling this twice on the same id therefore enables the row
        /// again.
        /// </summary>
        public void Delete(int nSocialHistoryDescriptionId) {
            string query = "UPDATE socialhistorydescriptions SET disabled = (case when disabled = 0 then 1 else 0 end) WHERE socialhistorydescriptionid=?nSocialHistoryDescriptionId";
            var parameters = new Dictionary<string, object>() {
                { "?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId }
            };
            Client.Execute(query, parameters);

            Client.DataSetCaching.Update("SocialHistoryDescriptions");
            Client.CacheClient?.ClearCache("SocialHistoryDescriptions");
        }
    }
}
