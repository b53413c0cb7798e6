/*
 * Keeps custom ICD-9 code rows with long and full descriptions and a Disabled flag, following the
 * same pattern as CustomCpts. Get serves the cached CustomICD9s data set, and Insert and Update
 * write through Client.Execute before refreshing DataSetCaching and clearing CacheClient under
 * that name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class CustomICD9s : DataAccessObject, ICustomICD9s
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("CustomICD9s");
        }

        /// <summary>
        /// Returns the count Execute reports, not the new customicd9id.
        /// </summary>
        public int Insert(string strCustomICD9, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            const string strSQL = "INSERT INTO customicd9s (icd9_code, long_desc, full_desc, disabled) VALUES (?icd9_code, ?long_desc, ?full_desc, ?disabled)";
            var dicParams = new Dictionary<string, object> {
                    {"?icd9_code", strCustomICD9},
                    {"?long_desc", strLongDescription},
                    {"?full_desc", strFullDescription},
                    {"?disabled", bDisabled},
                };

            var nAffected = Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("CustomICD9s");
            Client.CacheClient?.ClearCache("CustomICD9s");

            return nAffected;
        }

        /// <summary>
        /// strCustomCPT carries the ICD-9 code that is written to icd9_code. All four columns of
        /// the row whose customicd9id is nCustomICD9CodeID are overwritten.
        /// </summary>
        public void Update(int nCustomICD9CodeID, string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            const string strSQL = "UPDATE customicd9s " +
                                        " SET icd9_code=?icd9_code, long_desc=?long_desc, full_desc=?full_desc, disabled=?disabled " +
                                        "WHERE customicd9id = ?nCustomICD9CodeID";

            var dicParams = new Dictionary<string, object>
            {
                { "?icd9_code", strCustomCPT},
                { "?long_desc", strLongDescription},
                { "?full_desc", strFullDescription},
                { "?disabled", bDisabled},
                {"?nCustomICD9CodeID", nCustomICD9CodeID}
            };

            Client.Execute(strSQL, dicParams);

            // Both caches are refreshed even when no row matched the id, because the result of
            // Execute is not checked.
            Client.DataSetCaching.Update("CustomICD9s");
            Client.CacheClient?.ClearCache("CustomICD9s");
        }
    }
}
