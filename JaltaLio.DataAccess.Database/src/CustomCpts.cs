/*
 * Keeps custom CPT code rows, each holding a code, a long and a full description, and a Disabled
 * flag. Get serves the cached CustomCpts data set, and GetByCPTCode looks up a single code
 * directly. Insert and Update write through Client.Execute, then refresh DataSetCaching and clear
 * CacheClient under the name CustomCpts so Get reflects the change.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class CustomCpts : DataAccessObject, ICustomCpts
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("CustomCpts");
        }

        /// <summary>
        /// Matches Cpt_Code exactly and returns the whole row via GetDataRow, including disabled
        /// rows.
        /// </summary>
        public DataRow GetByCPTCode(string strCustomCPTCode)
        {
            const string strSQL = "SELECT * \r\n" +
                            "                            FROM CustomCpts\r\n" +
                            "                            WHERE Cpt_Code = ?Cpt_Code";
            var dicParams = new Dictionary<string, object> { { "?Cpt_Code", strCustomCPTCode } };

            return Client.GetDataRow(strSQL, dicParams);
        }

        /// <summary>
        /// Returns the count Execute reports rather than the new customcptid.
        /// </summary>
        public int Insert(string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            const string strSQL = "INSERT INTO customcpts (cpt_code, long_desc, full_desc, disabled) VALUES (?cpt_code, ?long_desc, ?full_desc, ?disabled)";
            var dicParams = new Dictionary<string, object> {
                    {"?cpt_code", strCustomCPT},
                    {"?long_desc", strLongDescription},
                    {"?full_desc", strFullDescription},
                    {"?disabled", bDisabled},
                };

            var nAffected = Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("CustomCpts");
            Client.CacheClient?.ClearCache("CustomCpts");

            return nAffected;
        }

        /// <summary>
        /// Overwrites the code, both descriptions and Disabled on the row whose customcptid is
        /// nCustomCPTCodeID. Since there is no delete here, a row is turned off by passing
        /// bDisabled as true.
        /// </summary>
        public void Update(int nCustomCPTCodeID, string strCustomCPT, string strLongDescription, string strFullDescription, bool bDisabled)
        {
            const string strSQL = "UPDATE customcpts " +
                                        " SET cpt_code=?cpt_code, long_desc=?long_desc, full_desc=?full_desc, disabled=?disabled " +
                                        "WHERE customcptid = ?nCustomCPTCodeID";

            var dicParams = new Dictionary<string, object>
            {
                { "?cpt_code", strCustomCPT},
                { "?long_desc", strLongDescription},
                { "?full_desc", strFullDescription},
                { "?disabled", bDisabled},
                {"?nCustomCPTCodeID", nCustomCPTCodeID}
            };

            Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("CustomCpts");
            Client.CacheClient?.ClearCache("CustomCpts");
        }
    }
}
