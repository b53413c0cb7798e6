/*
 * Writes and reads clinical audit rows in the ClinicalAuditTrail table through the shared Client,
 * passing every value as a named ?-parameter rather than joining it into the SQL. The short Insert
 * takes the acting user from Client.LoggedUserId and hands off to the full Insert, which stamps
 * ActionDate with the database's NOW(). The list Insert makes one call per record id. Reads either
 * pull a single user id for a patient or list one record's history with user names.
 */
using JaltaLio.DataAccess;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalAuditTrail : DataAccessObject, IClinicalAuditTrail
    {
        /// <summary>
        /// Defaults to an add action and an empty comment, and the user is whoever
        /// Client.LoggedUserId reports at call time.
        /// </summary>
        public void Insert(int nPatientId, int nTableId, int nRecordId, int nActionType = (int)Actions.ActionAdd, string strComments = "")
        {
            this.Insert(nPatientId, nTableId, nRecordId, nActionType, Client.LoggedUserId, strComments);
        }

        public void Insert(int nPatientId, int nTableId, int nRecordId, int nActionType, int nUserId, string strComments = "")
        {
            string sSQL = "INSERT INTO ClinicalAuditTrail (PatientId, TableId, RecordId, ActionType, ActionDate, ActionUserId, ActionComment) VALUES (?patientid, ?tableid, ?recordid, ?actiontype, NOW(), ?userid, ?comment)";
            Dictionary<string, object> parametros = new Dictionary<string, object>() {
            { "?patientid", nPatientId },
            { "?tableid", nTableId },
            { "?recordid", nRecordId },
            { "?actiontype", nActionType },
            { "?userid", nUserId },
            { "?comment", strComments }
        };
            Client.Execute(sSQL, parametros);
        }

        public void Insert(int nPatientId, int nTableId, List<int> lstRecordId, int nActionType, string strComments = "")
        {
            // There is one insert per id, each with its own NOW() timestamp, so an empty list
            // writes nothing and duplicate ids give duplicate rows.
            foreach (var item in lstRecordId)
            {
                Client.ClinicalAuditTrail.Insert(nPatientId, nTableId, item, nActionType, strComments);
            }
        }

        public int GetActionUserIdByPatientId(int nPatientId)
        {
            // With no ORDER BY, LIMIT 1 keeps whichever matching row the database returns first
            // when several rows match.
            string sSQL = "SELECT actionuserid FROM clinicalaudittrail WHERE tableid = 0 AND actiontype = 0 AND patientid = ?PatientId LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
            { "?PatientId", nPatientId }
        };
            return Client.GetValue<int>(sSQL, parameters);
        }

        public DataSet GetForListView(int nPatientId, int nTableId, int nRecordId)
        {
            // The inner join leaves out entries whose ActionUserId has no Users row, and the
            // newest actions come first.
            var sSQL = "SELECT ClinicalAuditTrail.AuditTrailId, ClinicalAuditTrail.ActionDate, ClinicalAuditTrail.ActionType, ClinicalAuditTrail.ActionUserId, Users.username, Users.firstname, Users.lastname FROM ClinicalAuditTrail INNER JOIN Users ON(ClinicalAuditTrail.ActionUserId = Users.UserId) WHERE PatientId=?patientid AND TableId=?tableid AND RecordId=?recordid ORDER BY ActionDate Desc";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId },
                { "?tableid", nTableId },
                { "?recordid", nRecordId }
            };
            return Client.GetDataSet(sSQL, parameters);
        }

    }
}
