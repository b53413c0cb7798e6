/*
 * Looks up ICD-9-CM diagnosis rows in the shared ICD9CM table by code or by description.
 * GetDescriptionByCode builds on GetByCode and returns an empty string when no row matches. The
 * nested Diagnosis class bundles a code, a description and an ICD version number, and no method
 * here uses it.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ICD9cm : DataAccessObject, IICD9cm
    {
        /// <summary>
        /// Plain holder whose fields start empty or 0, so an instance made with the parameterless
        /// constructor never has null fields.
        /// </summary>
        public class Diagnosis
        {
            public string Code = "";
            public string Description = "";
            public int IcdVersion = 0;

            public Diagnosis() : this("", "", 0)
            {

            }

            public Diagnosis(string strCode, string strDescription, int nIcdVersion)
            {
                Code = strCode;
                Description = strDescription;
                IcdVersion = nIcdVersion;
            }

        }

        public DataRow GetByCode(string strICD9CMCode)
        {
            const string sql = "SELECT * FROM {SharedTablesPrefix}ICD9CM WHERE Icd9cm_Code=?code";
            var parms = new Dictionary<string, object> { { "?code", strICD9CMCode } };

            return Client.GetDataRow(sql, parms);
        }

        public string GetCodeByDescription(string strDescription)
        {
            // A description matches when it equals either the short or the long text, so one input
            // can hit rows through either column.
            const string sql = "SELECT * FROM {SharedTablesPrefix}ICD9CM WHERE short_desc=?Description OR long_desc=?Description";
            var parms = new Dictionary<string, object> { { "?Description", strDescription } };

            return Client.GetValue<string>(sql, parms);
        }

        public string GetDescriptionByCode(string strICD9CMCode)
        {
            DataRow row = GetByCode(strICD9CMCode);

            if (row != null)
            {
                // long_desc is returned, not short_desc, even when the code was found through
                // GetCodeByDescription's short_desc match.
                return row["long_desc"].ToString();
            }
            else
            {
                return "";
            }
        }
    }
}
