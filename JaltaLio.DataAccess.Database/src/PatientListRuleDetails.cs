using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// This class defines methods for handle Patient List Rule Details.
    /// </summary>
    public class PatientListRuleDetails : DataAccessObject, IPatientListRuleDetails
    {
        #region Get
        /// <summary>
        /// Return all Patient List Rule Details.
        /// </summary>
        /// <returns>Data set.</returns>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PatientListRuleDetails");
        }
        #endregion

        #region Insert
        /// <summary>
        /// Register a new Patient List Rule Detail.
        /// </summary>
        /// <param name="nPatientListRuleId">Patient list rule identifier.</param>
        /// <param name="nOpenParen">Open paren.</param>
        /// <param name="nSearchField">Search field.</param>
        /// <param name="nCompareType">Compare type.</param>
        /// <param name="strRangeField1String">Range field1 string.</param>
        /// <param name="strRangeField1String2">Range field 1 string2.</param>
        /// <param name="strRangeField2String">Range field2 string.</param>
        /// <param name="strRangeField2String2">Range field 2 string2.</param>
        /// <param name="nCloseParen">Close paren.</param>
        /// <param name="nAndOr">And or.</param>
        /// <param name="nSearchOrder">Search order.</param>
        /// <param name="nSearchNameId">Search name identifier.</param>
        /// <param name="nDiagCodeIcdVersion">Diagnosis code ICD version.</param>
        /// <returns>Primary key.</returns>
        public int Insert(int nPatientListRuleId, int nOpenParen, int nSearchField, int nCompareType,
            string strRangeField1String, string strRangeField1String2, string strRangeField2String, string strRangeField2String2, 
            int nCloseParen, int nAndOr, int nSearchOrder, int nSearchNameId, int nDiagCodeIcdVersion)
        {
            // The column list and the VALUES list are matched by position, so a new column must be
            // added at the same place in both.
            string strSql = "INSERT INTO PatientListRuleDetails " +
                "(PatientListRuleId, OpenParen, SearchField, CompareType,RangeField1String, " +
                "RangeField1String2, RangeField2String, RangeField2String2, CloseParen, AndOr, SearchOrder, SearchNameId, diagCodeIcdVersion) " +
                "VALUES (?patientlistruleid,?openparen,?searchfield,?comparetype,?rangefield1string, " +
                "?rangefield1string2,?rangefield2string,?rangefield2string2,?closeparen,?andor,?searchorder, ?searchnameid, ?diagcodeicdversion)";

            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                {"?patientlistruleid", nPatientListRuleId}, 
                {"?openparen", nOpenParen}, 
                {"?searchfield", nSearchField}, 
                {"?comparetype", nCompareType}, 
                {"?rangefield1string", strRangeField1String}, 
                {"?rangefield1string2", strRangeField1String2}, 
                {"?rangefield2string", strRangeField2String}, 
                {"?rangefield2string2", strRangeField2String2}, 
                {"?closeparen", nCloseParen}, 
                {"?andor", nAndOr}, 
                {"?searchorder", nSearchOrder},
                {"?searchnameid", nSearchNameId},
                {"?diagcodeicdversion", nDiagCodeIcdVersion}
            };

            // The cache is refreshed only after the insert returns. If Execute throws, both cache
            // steps are skipped and the cached set stays as it was.
            int result = Client.Execute(strSql, oParams);

            // This refreshes the local named data set that Get reads, so the new detail shows up
            // at once in this process.
            Client.DataSetCaching.Update("PatientListRuleDetails");

            //Clear dataset cache for all users of the tenant
            Client.CacheClient?.ClearCache("PatientListRuleDetails");

            // The docs call this the primary key, but it is whatever Client.Execute returns.
            return result;
        }
        #endregion

        #region Delete
        /// <summary>
        ///Removes a Patient List Rule Detail.
        /// </summary>
        /// <param name="nPatientListRuleId">Patient list rule identifier.</param>
        public void Delete(int nPatientListRuleId)
        {
            // This deletes by rule id, not by detail id, so every condition of the rule is removed
            // in one call. Running it on a rule with no details is a no-op.
            string strSql = "DELETE FROM PatientListRuleDetails WHERE PatientListRuleId=?patientlistruleid";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                {"?patientlistruleid", nPatientListRuleId}
            };

            Client.Execute(strSql, oParams);

            // The cache is cleared even when no row was deleted, which keeps every path the same.
            Client.DataSetCaching.Update("PatientListRuleDetails");

            //Clear dataset cache for all users of the tenant
            Client.CacheClient?.ClearCache("PatientListRuleDetails");
        }
        #endregion
    }
}
