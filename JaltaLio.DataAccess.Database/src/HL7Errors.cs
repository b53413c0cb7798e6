/*
 * Lists unprocessed HL7 error rows with the patient's name, returns the full error text for one
 * message, and marks a set of messages as processed by the logged-in user. A row counts as
 * unprocessed while processeduserid is 0, so UpdateProcessed is what removes rows from
 * GetUnProcessed's results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace JaltaLio.DataAccess.Database
{
    public class HL7Errors : DataAccessObject, IHL7Errors
    {
        public void UpdateProcessed(List<int> lstMsgId)
        {
            // The ids are ints, so the joined text holds only digits, minus signs and commas: [3,
            // 7, 12] gives 'in (3,7,12)'. An empty list leaves 'in ()', which MySQL rejects, so
            // callers pass at least one id.
            string strMsgIds = String.Join(",", lstMsgId);

            string strSQL = "UPDATE hl7errors SET processeduserid = ?processeduserid, processdate = NOW() WHERE msgid in (" + strMsgIds + ");";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?processeduserid", base.Client.LoggedUserId }
            };

            Client.Execute(strSQL, parameters);
        }

        public DataSet GetUnProcessed(int nSeletedCredential)
        {
            string strSQL = @"SELECT 
                                hl7errors.msgid, hl7errors.createdate, hl7errors.msgtype, hl7errors.eventcode, hl7errors.msgObjectId,
					            hl7errors.patientid, CONCAT(patients.lastname,' ',patients.firstname) AS patientname, hl7errors.errortext
                            FROM hl7errors
					            LEFT JOIN patients ON(hl7errors.patientid = patients.patientid)
					        WHERE processeduserid = 0 AND NoCred = ?NoCred 
					        ORDER BY msgid;";

            // A credential of 0 or less drops the NoCred filter and returns unprocessed rows for
            // every credential, while 5 returns only rows with NoCred = 5. The Replace must match
            // the SQL text exactly, spacing included, or the filter stays in.
            if (nSeletedCredential <= 0)
            {
                strSQL = strSQL.Replace("AND NoCred = ?NoCred", "");
            }

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>() {
                { "?NoCred", nSeletedCredential }
            };

            return base.Client.GetDataSet(strSQL, parameters);
        }

        public string GetErrorTextFullByMsgId(int nMsgId)
        {
            string strSQL = "SELECT errortextfull FROM hl7errors WHERE msgid = ?msgid ORDER BY msgid;";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?msgid", nMsgId }
            };

            return Client.GetValue<string>(strSQL, parameters);
        }
    }
}
