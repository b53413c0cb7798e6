/*
 * Reads and writes clinical reminder detail rows through the inherited Client. Get reads them by
 * the name "ClinicalRemindersDetails". Insert and Delete pass that same name to
 * CacheClient.ClearCache after their write returns, and skip the clear when CacheClient is null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalRemindersDetails : DataAccessObject, IClinicalRemindersDetails
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ClinicalRemindersDetails");
        }

        public int Insert(int ClinicalReminderId, int nOpenParen, int nSearchField, int nCompareType, string strRangeField1String, string strRangeField1String2, string strRangeField2String, string strRangeField2String2, int nCloseParen, int nAndOr, int nSearchOrder, int nSearchNameId, int nDiagCodeIcdVersion)
        {
            // All thirteen arguments go in under their own parameter names, prefixes included, so
            // the receiving side sees exactly these keys.
            var parameters = new Dictionary<string, object>
            {
                { "ClinicalReminderId", ClinicalReminderId }, { "nOpenParen", nOpenParen }, { "nSearchField", nSearchField }, { "nCompareType", nCompareType }, { "strRangeField1String", strRangeField1String }, { "strRangeField1String2", strRangeField1String2 }, { "strRangeField2String", strRangeField2String }, { "strRangeField2String2", strRangeField2String2 }, { "nCloseParen", nCloseParen }, { "nAndOr", nAndOr }, { "nSearchOrder", nSearchOrder }, { "nSearchNameId", nSearchNameId }, { "nDiagCodeIcdVersion", nDiagCodeIcdVersion }
            };

            var result = Client.Execute<int>("ClinicalRemindersDetails", "POST", parameters);
            Client.CacheClient?.ClearCache("ClinicalRemindersDetails");
            return result;
        }

        /// <summary>
        /// Takes a reminder id, not a detail row id. It is sent under nClinicalReminderId, while
        /// Insert uses ClinicalReminderId with no prefix for the same id.
        /// </summary>
        public void Delete(int nClinicalReminderId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nClinicalReminderId", nClinicalReminderId }
            };

            Client.Execute("ClinicalRemindersDetails", "DELETE", parameters);
            Client.CacheClient?.ClearCache("ClinicalRemindersDetails");
        }
    }
}
