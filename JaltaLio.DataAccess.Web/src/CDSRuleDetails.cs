/*
 * Maintains condition rows for CDS rules. Get fetches the whole set by name, Insert posts one row
 * and returns the int result, and Delete removes rows by rule id. Both writes clear the
 * CDSRuleDetails cache when a cache client exists.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    public class CDSRuleDetails : DataAccessObject, ICDSRuleDetails
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("CDSRuleDetails");
        }

        /// <summary>
        /// The arguments make up one condition row: open and close paren values, a search field and
        /// compare type, two ranges given as two strings each, an and/or value, a search order, a
        /// search name id and an ICD version. All are sent as given, so nothing here checks that
        /// the open and close parens balance across rows.
        /// </summary>
        public int Insert(int nCDSRuleId, int nOpenParen, int nSearchField, int nCompareType, String strRangeField1String, String strRangeField1String2, String strRangeField2String, String strRangeField2String2, int nCloseParen, int nAndOr, int nSearchOrder, int nSearchNameId, int nDiagCodeIcdVersion)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCDSRuleId", nCDSRuleId);
            parameters.Add("nOpenParen", nOpenParen);
            parameters.Add("nSearchField", nSearchField);
            parameters.Add("nCompareType", nCompareType);
            parameters.Add("strRangeField1String", strRangeField1String);
            parameters.Add("strRangeField1String2", strRangeField1String2);
            parameters.Add("strRangeField2String", strRangeField2String);
            parameters.Add("strRangeField2String2", strRangeField2String2);
            parameters.Add("nCloseParen", nCloseParen);
            parameters.Add("nAndOr", nAndOr);
            parameters.Add("nSearchOrder", nSearchOrder);
            parameters.Add("nSearchNameId", nSearchNameId);
            parameters.Add("nDiagCodeIcdVersion", nDiagCodeIcdVersion);

            int Output = this.Client.Execute<int>("CDSRuleDetails", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            oCacheClient?.ClearCache("CDSRuleDetails");

            return Output;
        }

        /// <summary>
        /// Names the rule id, not a detail row id, in the DELETE.
        /// </summary>
        public void Delete(int nCDSRuleId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCDSRuleId", nCDSRuleId);

            this.Client.Execute("CDSRuleDetails", "DELETE", parameters);

            Client.CacheClient?.ClearCache("CDSRuleDetails");
        }
    }
}
