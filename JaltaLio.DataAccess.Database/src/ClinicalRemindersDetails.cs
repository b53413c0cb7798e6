/*
 * Stores and reads the detail rows of clinical reminders, and keeps two caches in step with them.
 * Get reads the whole set by name through the client instead of running its own query. Insert and
 * Delete change the table and then refresh and clear the cached copy under that same name. This
 * lets the next Get see the change.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalRemindersDetails : DataAccessObject, IClinicalRemindersDetails
    {
        /// <summary>
        /// Returns every detail row with no filter. The client supplies the result by dataset name,
        /// so it can come from the cached copy that Insert and Delete refresh.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("ClinicalRemindersDetails");
        }

        public int Insert(int ClinicalReminderId, int nOpenParen, int nSearchField, int nCompareType, string strRangeField1String,
                string strRangeField1String2, string strRangeField2String, string strRangeField2String2, int nCloseParen, int nAndOr, int nSearchOrder, int nSearchNameId, int nDiagCodeIcdVersion)
        {
            // Each parameter fills the column of the same position. The lower-case placeholder
            // names must match the dictionary keys below exactly.
            const string strQuery = "INSERT INTO ClinicalRemindersDetails (ClinicalReminderId, OpenParen, SearchField, CompareType, RangeField1String, RangeField1String2, RangeField2String, RangeField2String2, CloseParen, AndOr, SearchOrder, SearchNameId, diagCodeIcdVersion) VALUES (?ClinicalReminderId,?openparen,?searchfield,?comparetype,?rangefield1string,?rangefield1string2,?rangefield2string,?rangefield2string2,?closeparen,?andor,?searchorder,?searchnameid,?diagcodeicdversion)";

            var dic = new Dictionary<string, object>
            {
                { "?ClinicalReminderId", ClinicalReminderId },
                { "?openparen", nOpenParen },
                { "?searchfield", nSearchField },
                { "?comparetype", nCompareType },
                { "?rangefield1string", strRangeField1String },
                { "?rangefield1string2", strRangeField1String2 },
                { "?rangefield2string", strRangeField2String },
                { "?rangefield2string2", strRangeField2String2 },
                { "?closeparen", nCloseParen },
                { "?andor", nAndOr },
                { "?searchorder", nSearchOrder },
                { "?searchnameid", nSearchNameId },
                { "?diagcodeicdversion", nDiagCodeIcdVersion }
            };

            // The cache steps run only after the write. If Execute throws, the caches stay as they
            // were.
            int nResult = Client.Execute(strQuery, dic);
            Client.DataSetCaching.Update("ClinicalRemindersDetails");
            // The null-conditional call skips this step when no cache client is configured. The
            // dataset refresh above still runs.
            Client.CacheClient?.ClearCache("ClinicalRemindersDetails");
            return nResult;
        }

        /// <summary>
        /// Removes every detail row of one reminder at once. This is a real delete, not a soft
        /// delete, and it writes no audit trail entry.
        /// </summary>
        public void Delete(int nClinicalReminderId)
        {
            const string strQuery = "DELETE FROM ClinicalRemindersDetails WHERE ClinicalReminderId=?ClinicalReminderId";
            var dic = new Dictionary<string, object>
            {
                { "?ClinicalReminderId", nClinicalReminderId }
            };

            Client.Execute(strQuery, dic);
            Client.DataSetCaching.Update("ClinicalRemindersDetails");
            Client.CacheClient?.ClearCache("ClinicalRemindersDetails");
        }
    }
}
