/*
 * Stores and looks up numeric confirmation codes tied to a patient, an appointment and a cell
 * phone. A code row counts as open while its Completed and deleted flags are both 0.
 * GetConfirmationCodeByCellPhone proposes the next code for a phone and Insert records a code.
 * GetByCellPhone matches a phone and code among open rows. UpdateCompleted closes every row for a
 * patient and code, and UpdateAsDelete flags open rows whose appointment date lies more than three
 * days in the past.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Summary description for PatientAppointmentConfirmationCode.
    /// </summary>
    public class PatientAppointmentConfirmationCode : DataAccessObject, IPatientAppointmentConfirmationCode
    {
        #region GetByCellPhone

        /// <summary>
        /// GetByCellPhone.
        /// </summary>
        /// <param name="strCellPhone"> Cell Phone.</param>     
        /// <param name="nConfirmationCode"> Confirmation Code.</param>  
        public DataRow GetByCellPhone(string strCellPhone, int nConfirmationCode)
        {
            // Matches only open rows, so a code that is already completed or flagged deleted no
            // longer resolves for that phone.
            string sql = "SELECT * FROM PatientAppointmentConfirmationCode WHERE CellPhone = ?CellPhone AND ConfirmationCode = ?ConfirmationCode and Completed = 0 and deleted = 0";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                ["?CellPhone"] = strCellPhone,
                ["?ConfirmationCode"] = nConfirmationCode
            };

            return Client.GetDataRow(sql, parameters);
        }
        #endregion

        /// <summary>
        /// InsertPatientAppointmentConfirmationCode.
        /// </summary>
        /// <param name="nPatientId"> Patient Id.</param>  
        /// <param name="nApptId"> Appointment Id.</param> 
        /// <param name="nConfirmationCode"> Confirmation Code.</param> 
        /// <param name="strCellPhone"> Cell Phone.</param>     
        /// <returns>int</returns>
        public int Insert(int nPatientId, int nApptId, int nConfirmationCode, string strCellPhone)
        {
            // Only the patient, appointment, code and phone are written; the Completed and deleted
            // flags and their dates take the table's column defaults.
            string strSql = "INSERT INTO PatientAppointmentConfirmationCode (patientid, apptid, ConfirmationCode, cellphone) values (?PatientId,?ApptId,?ConfirmationCode,?cellphone)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientId"] = nPatientId,
                ["?ApptId"] = nApptId,
                ["?ConfirmationCode"] = nConfirmationCode,
                ["?cellphone"] = strCellPhone
            };
            return Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// GetConfirmationCodeByCellPhone.
        /// </summary>
        /// <param name="strCellPhone"> Cell Phone .</param>       
        /// <returns>int</returns>
        public int GetConfirmationCodeByCellPhone(string strCellPhone)
        {
            int nConfirmationCode = 0;
            // Takes the code from the newest open row for the phone, by highest ID, and IFNULL
            // turns a NULL code into 0.
            string sql = "SELECT IFNULL(ConfirmationCode,0) AS ConfirmationCode FROM PatientAppointmentConfirmationCode WHERE cellphone = ?cellphone and Completed = 0 and deleted = 0 ORDER BY ID DESC LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?cellphone"] = strCellPhone
            };
            var dr = Client.GetDataRow(sql, parameters);
            // With no open row for the phone, the code stays at 0 before the increment below.
            if (dr != null)
            {
                nConfirmationCode = Convert.ToInt32(dr["ConfirmationCode"]);
            }
            // The next code is one above the latest open code for this phone: a latest code of 41
            // gives 42, and a phone with no open row gets 1. Codes count per phone, so different
            // phones can be handed the same code.
            nConfirmationCode = nConfirmationCode + 1;
            return nConfirmationCode;
        }

        /// <summary>
        /// UpdateAsDelete.
        /// </summary>
        public void UpdateAsDelete()
        {
            // The join limits the update to codes whose appointment date is before midnight three
            // days ago. With today as day D, an appointment on D-4 qualifies and one on D-3 does
            // not. Matched rows get deleted = 1 and a deleteddate, which removes them from both
            // lookups above.
            string sql = @"UPDATE PatientAppointmentConfirmationCode confirmation 
                                JOIN PatientAppointments appt ON appt.apptid = confirmation.apptid
                                SET confirmation.deleted = 1, confirmation.deleteddate = sysdate()
                                WHERE confirmation.completed = 0 
                                AND confirmation.deleted =0
                                AND appt.apptdate < ADDDATE(CURDATE(), INTERVAL -3 DAY)";

            Client.Execute(sql);
        }

        /// <summary>
        /// UpdateCompleted.
        /// </summary>
        /// <param name="nPatientId"> Patient Id.</param>    
        /// <param name="nConfirmationCode"> Confirmation Code.</param> 
        public void UpdateCompleted(int nPatientId, int nConfirmationCode)
        {
            // Matches on patient and code only, with no Completed or deleted filter, so every row
            // for that pair is marked completed, including rows already flagged deleted.
            string sql = "UPDATE PatientAppointmentConfirmationCode SET completed = 1, completeddate = sysdate() WHERE patientid = ?PatientId AND ConfirmationCode = ?ConfirmationCode";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientId"] = nPatientId,
                ["?ConfirmationCode"] = nConfirmationCode
            };

            Client.Execute(sql, parameters);
        }
    }
}
