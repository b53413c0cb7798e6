/*
 * Keeps an audit trail of lock and unlock actions on patient bills and reads it back. Insert
 * stamps each entry with the logged-in user from Client and the server's NOW(); the caller gives
 * only the bill, computer name and action code. GetByPatientBillId formats the trail for display,
 * and HasPatientBillBeenLocked asks whether a lock entry exists.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientBillsLocksLog : DataAccessObject, IPatientBillsLocksLog
    {
        public int Insert(int nPatientBillId, string strComputerName, int nAction)
        {
            string sql = "INSERT INTO patientbillslockslog (patientbillid, userid, pc, action, actiondate) VALUES (?patientbillid , ?userid, ?pc, ?action, NOW());";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientbillid", nPatientBillId);
            parameters.Add("?userid", Client.LoggedUserId);
            parameters.Add("?pc", strComputerName);
            parameters.Add("?action", nAction);
            return Client.Execute(sql, parameters);
        }


        public DataSet GetByPatientBillId(int nPatientBillId)
        {
            // Action 0 shows as Locked and any other value as Unlocked. The LEFT JOIN keeps
            // entries with no matching user and shows an empty username. Newest entries come
            // first, with month/day/year and 12-hour time.
            string sql = @"SELECT patientbillslockid, DATE_FORMAT(actiondate,'%m/%d/%Y %h:%i %p') AS actiondate, IF(action = 0, 'Locked', 'Unlocked') AS action, IFNULL(username,'') AS username, pc 
                            FROM patientbillslockslog LEFT JOIN users ON(users.userid = patientbillslockslog.userid) WHERE patientbillid = ?patientbillid  ORDER BY patientbillslockslog.actiondate DESC;";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientbillid", nPatientBillId);
            return Client.GetDataSet(sql, parameters);
        }

        
        public bool HasPatientBillBeenLocked(int nPatientBillId)
        {
            // GROUP BY returns no row when the bill has no lock entry, so that case depends on
            // what Client.GetValue yields for an empty result.
            string sql = @"SELECT COUNT(PatientBillsLockId) AS count FROM PatientBillsLocksLog WHERE PatientBillId = ?PatientBillId AND Action = ?Action GROUP BY PatientBillId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId }, { "?Action", (int)PatientBillsLocksLogAction.Locked } };
            return Client.GetValue<int>(sql, parameters) > 0;
        }

    }
}
