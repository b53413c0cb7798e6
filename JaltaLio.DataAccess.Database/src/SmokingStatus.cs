/*
 * Reads and maintains smoking status entries, each tied to a social history description and
 * optionally disabled. Queries return single rows, labels, the enabled entries for a description,
 * or the subset of given ids that belongs to it. Writes come in two kinds. Insert, Update and
 * DisableNotIn refresh the SmokingStatus named data set and clear its cache entry after the
 * statement. The NoCache variants run only the statement and leave the caches as they were.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class SmokingStatus : DataAccessObject, ISmokingStatus
    {
        #region ISmokingStatus Members   

        /// <summary>
        /// Returns the named data set whose cache the cached write methods below refresh.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("SmokingStatus");
        }

        public DataRow GetById(int id)
        {
            const string strSQL = @"SELECT * FROM SmokingStatus WHERE SmokingStatusId = ?Id";
            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?Id", id}
            };
            return Client.GetDataRow(strSQL, dictParams);
        }

        public DataTable GetBySocialHistoryDescriptionId(int nSocialHistoryDescriptionId)
        {
            // Disabled entries are left out, and the rest are sorted by label.
            const string strSQL = @"SELECT * FROM SmokingStatus WHERE SocialHistoryDescriptionId = ?nSocialHistoryDescriptionId AND Disabled = 0 ORDER BY Label";

            var parameters = new Dictionary<string, object>
            {
                {"?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId}
            };

            return Client.GetDataTable(strSQL, parameters);
        }

        public string GetLabelById(int id)
        {
            const string strSQL = @"SELECT label 
                            FROM SmokingStatus
                            WHERE SmokingStatusId = ?Id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?Id", id}
            };

            return Client.GetValue<string>(strSQL, dictParams);
        }

        /// <summary>
        /// Returns those ids from the given sequence that exist and belong to the description; for
        /// ids 2, 5 and 9 where only 5 belongs, the list holds 5. The double question mark key
        /// carries the whole sequence for the IN list.
        /// </summary>
        public List<int> GetIdsByIds(int nSocialHistoryDescriptionId, IEnumerable<int> nSmokingStatusIds)
        {
            const string strSQL = @"SELECT SmokingStatusId FROM SmokingStatus WHERE SocialHistoryDescriptionId = ?nSocialHistoryDescriptionId AND SmokingStatusId IN (??nSmokingStatusIds)";

            var parameters = new Dictionary<string, object>
            {
                {"?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId},
                {"??nSmokingStatusIds", nSmokingStatusIds}
            };

            return Client.GetList<int>(strSQL, parameters);
        }

        public int Insert(string strRecode, string strLabel, bool bDisabled, int nSocialHistoryDescriptionId)
        {
            const string strSQL = @"INSERT INTO SmokingStatus (recode, label, disabled, socialhistorydescriptionid) VALUES (?strRecode, ?strLabel, ?bDisabled, ?nSocialHistoryDescriptionId)";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?strRecode", strRecode},
                {"?strLabel", strLabel},
                {"?bDisabled", bDisabled},
                {"?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId}
            };

            // The value from Client.Execute is returned only after both caches have been
            // refreshed.
            var nId = Client.Execute(strSQL, dictParams);
            Client.DataSetCaching.Update("SmokingStatus");
            Client.CacheClient?.ClearCache("SmokingStatus");
            return nId;
        }

        /// <summary>
        /// Unlike Insert, this writes no recode and touches neither cache, so it does not refresh
        /// readers of the named data set.
        /// </summary>
        public int InsertNoCache(string strLabel, bool bDisabled, int nSocialHistoryDescriptionId)
        {
            const string strSQL = @"INSERT INTO SmokingStatus (label, disabled, socialhistorydescriptionid) VALUES (?strLabel, ?bDisabled, ?nSocialHistoryDescriptionId)";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?strLabel", strLabel},
                {"?bDisabled", bDisabled},
                {"?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId}
            };

            return Client.Execute(strSQL, dictParams);
        }

        /// <summary>
        /// All four columns are overwritten on each call, including recode and external id.
        /// </summary>
        public void Update(int nSmokingStatusId, string strrecode, string strLabel, bool bDisabled, string strExternalId)
        {
            const string strSQL = @"UPDATE SmokingStatus SET Recode = ?strrecode, label = ?strLabel, disabled = ?bDisabled, externalid = ?strExternalId 
                                                WHERE SmokingStatusId = ?nSmokingStatusId";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?strrecode", strrecode},
                {"?strLabel", strLabel},
                {"?bDisabled", bDisabled},
                {"?strExternalId", strExternalId},
                {"?nSmokingStatusId", nSmokingStatusId}
            };

            Client.Execute(strSQL, dictParams);
            Client.DataSetCaching.Update("SmokingStatus");
            Client.CacheClient?.ClearCache("SmokingStatus");
        }

        /// <summary>
        /// Changes only label and disabled, keeping recode and external id, and skips the cache
        /// refresh.
        /// </summary>
        public void UpdateNoCache(int nSmokingStatusId, string strLabel, bool bDisabled)
        {
            const string strSQL = @"UPDATE SmokingStatus SET label = ?strLabel, disabled = ?bDisabled WHERE SmokingStatusId = ?nSmokingStatusId";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?strLabel", strLabel},
                {"?bDisabled", bDisabled},
                {"?nSmokingStatusId", nSmokingStatusId}
            };

            Client.Execute(strSQL, dictParams);
        }

        /// <summary>
        /// Disables every entry of the description whose id is not in the sequence; with ids 3 and
        /// 7, all other entries of that description get disabled = 1.
        /// </summary>
        public void DisableNotIn(int nSocialHistoryDescriptionId, IEnumerable<int> nSmokingStatusIds)
        {
            var strSQL = @"UPDATE SmokingStatus SET disabled = 1 WHERE SocialHistoryDescriptionId = ?nSocialHistoryDescriptionId";
            // With an empty sequence the NOT IN clause is not added, so every entry of the
            // description is disabled.
            if (nSmokingStatusIds.Count() > 0)
                strSQL += " AND SmokingStatusId NOT IN (??nSmokingStatusIds)";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?nSocialHistoryDescriptionId", nSocialHistoryDescriptionId},
                {"??nSmokingStatusIds", nSmokingStatusIds}
            };

            Client.Execute(strSQL, dictParams);
            Client.DataSetCaching.Update("SmokingStatus");
            Client.CacheClient?.ClearCache("SmokingStatus");
        }

        #endregion

    }
}
