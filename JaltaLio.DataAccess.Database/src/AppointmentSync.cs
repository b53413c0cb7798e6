using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;


namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Provides appointmentsync data access.
    /// </summary>
    public class AppointmentSync : DataAccessObject, IAppointmentSync
    {
        /// <summary>
        /// Update only last modified date of Patient Appointment and Office Appointment sync.
        /// </summary>
        /// <param name="nPatientAppointmentId">Patient appointment id.</param>
        /// <param name="nOfficeAppointmentId">Office appointment id.</param>
        public void UpdateLastModified(int nPatientAppointmentId, int nOfficeAppointmentId = 0)
        {
            // Only the modification stamp changes; the row for every user with this appointment
            // pair is touched, because the user id is not part of the filter.
            string sql = @"UPDATE appointmentsync SET
                                LastModifiedDate = NOW()
                            WHERE PatientAppointmentId=?PatientAppointmentId 
                              AND OfficeAppointmentId=?OfficeAppointmentId";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>
            {
                { "?PatientAppointmentId", nPatientAppointmentId },
                { "?OfficeAppointmentId", nOfficeAppointmentId }
            };

            // If no sync row exists for the pair, nothing is updated and no row is created here.
            Client.Execute(sql, dctParameters);
        }



        /// <summary>
        /// Update last sync date of Patient Appointment and Office Appointment sync for a given user.
        /// </summary>
        /// <param name="nApptUserId">Appointment user id.</param>
        /// <param name="nPatientAppointmentId">Patient appointment id.</param>
        /// <param name="nOfficeAppointmentId">Office appointment id.</param>
        public void UpdateLastSync(int nApptUserId, int nPatientAppointmentId, int nOfficeAppointmentId)
        {
            // This update and the insert below act as an upsert keyed on the patient appointment,
            // office appointment and user.
            string sql = 
                    @"UPDATE appointmentsync
                            SET appointmentsync.LastSyncedDate = NOW()
                            WHERE PatientAppointmentId = ?PatientAppointmentId 
                                AND OfficeAppointmentId = ?OfficeAppointmentId
                                AND UserId = ?UserId";

            // The same dictionary is reused by the insert below, so it must hold every parameter
            // that either statement needs.
            Dictionary<string, object> dctParameters = new Dictionary<string, object>
            {
                { "?PatientAppointmentId", nPatientAppointmentId },
                { "?OfficeAppointmentId", nOfficeAppointmentId},
                { "?UserId", nApptUserId }               
            };

            int updCount;
            // updCount is the number of affected rows; it decides whether the record already
            // existed.
            Client.Execute(sql, dctParameters, out updCount);
            // The row is inserted only when none was updated; two concurrent callers could both
            // see zero rows and both insert.
            if (updCount < 1)
            {
                // A new row gets only LastSyncedDate; LastModifiedDate is left to its column
                // default.
                sql = @"INSERT INTO appointmentsync (
	                            PatientAppointmentId, 
	                            OfficeAppointmentId, 
	                            LastSyncedDate,
	                            UserId) 
                            VALUES (
	                            ?PatientAppointmentId, 
	                            ?OfficeAppointmentId,
	                            NOW(), 
	                            ?UserId);";
                Client.Execute(sql, dctParameters);
            }
        }

        /// <summary>
        /// Delete the appointment sync with the given patient appointment id, office appointment id and user id.
        /// </summary>
        /// <param name="nApptUserId">Appointment user id.</param>
        /// <param name="nPatientAppointmentId">Patient appointment id.</param>
        /// <param name="nOfficeAppointmentId">Office appointment id.</param>
        public void Delete(int nApptUserId, int nPatientAppointmentId, int nOfficeAppointmentId)
        {
            // All three keys must match, so rows for other users with the same appointment pair
            // are kept.
            string sql = @"
                DELETE FROM appointmentsync 
                WHERE PatientAppointmentId=?PatientAppointmentId 
                  AND OfficeAppointmentId=?OfficeAppointmentId
                  AND UserId=?UserId;";

            Dictionary<string, object> dctParameters = new Dictionary<string, object>
            {
                { "?PatientAppointmentId", nPatientAppointmentId },
                { "?OfficeAppointmentId", nOfficeAppointmentId},
                { "?UserId", nApptUserId }
            };

            Client.Execute(sql, dctParameters);
        }

        /// <summary>
        /// Delete the appointmentsync related to a given user
        /// </summary>
        /// <param name="nUserId"></param>
        public void DeleteByUserId(int nUserId)
        {
            // This removes every sync row for the user, whichever appointments they cover.
            string sql = "DELETE FROM appointmentsync WHERE UserId=?UserId;";
            Dictionary<string, object> dctParameters = new Dictionary<string, object> { { "?UserId", nUserId } };
            Client.Execute(sql, dctParameters);
        }

        /// <summary>
        /// Delete the appointmentsync related to a given userId, patient appointment ids list and office appointment ids list
        /// </summary>
        /// <param name="nUserId"></param>
        public void DeleteByUserIdAndLists(int nUserId, List<int> lstPatientAppointmentsIds, List<int> lstOfficeAppointmentsIds)
        {
            // The IN list is only sent when it has ids, so a statement with an empty IN clause is
            // never built; an empty list leaves the rows unchanged. A null list throws on Count.
            if (lstPatientAppointmentsIds.Count > 0)
            {
                DeletePatientAppointmentsByUserId(nUserId, lstPatientAppointmentsIds);
            }
            // The office list is checked separately, so either list may be empty while the other
            // one still deletes rows.
            if (lstOfficeAppointmentsIds.Count > 0)
            {
                DeleteOfficeAppointmentsByUserId(nUserId, lstOfficeAppointmentsIds);
            }
        }

        /// <summary>
        /// Delete the appointmentsync related to a given user id and list of patient appointment ids
        /// </summary>
        /// <param name="nUserId"></param>
        /// <param name="lstPatientAppointmentsIds"></param>
        private void DeletePatientAppointmentsByUserId(int nUserId, List<int> lstPatientAppointmentsIds)
        {
            // The double-prefixed ??Ids parameter is given a whole list and fills the IN clause;
            // the caller must not pass an empty list.
            string sql = "DELETE FROM appointmentsync WHERE UserId = ?UserId AND PatientAppointmentId IN(??Ids)";
            Dictionary<string, object> dictparameters = new Dictionary<string, object>
            {
                { "?UserId", nUserId },
                { "??Ids", lstPatientAppointmentsIds }
            };
            Client.Execute(sql, dictparameters);
        }

        /// <summary>
        /// Delete the appointmentsync related to a given user id and list of office appointment ids
        /// </summary>
        /// <param name="nUserId"></param>
        /// <param name="lstOfficeAppointmentsIds"></param>
        private void DeleteOfficeAppointmentsByUserId(int nUserId, List<int> lstOfficeAppointmentsIds)
        {
            // This mirrors the patient version but matches on OfficeAppointmentId.
            string sql = "DELETE FROM appointmentsync WHERE UserId = ?UserId AND OfficeAppointmentId IN(??Ids)";
            Dictionary<string, object> dictparameters = new Dictionary<string, object> {
                { "?UserId", nUserId },
                { "??Ids", lstOfficeAppointmentsIds }
            };
            Client.Execute(sql, dictparameters);
        }

        /// <summary>
        /// Get the count of appointment syncs related with the given user.
        /// </summary>
        /// <param name="nUserId">User Id</param>
        /// <returns></returns>
        public int GetCountByUserId(int nUserId)
        {
            // COUNT always returns one row, so a user with no sync rows yields 0.
            string sql = "SELECT COUNT(Id) FROM appointmentsync WHERE UserId = ?UserId";
            Dictionary<string, object> dctParameters = new Dictionary<string, object>
            {
                { "?UserId", nUserId },
            };

            return Client.GetValue<int>(sql, dctParameters);
        }
    }
}
