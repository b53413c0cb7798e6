/*
 * Stores outgoing appointment records in a SwellQueue table and tracks whether each one has been
 * synced. Callers add a row with Insert, read unsynced rows in insertion order with GetPending,
 * and then mark each row with UpdateSynced or record a failure with UpdateLastError.
 * AreTherePendingByApptId checks whether other unsynced rows exist for the same appointment. Every
 * method sends parameterised SQL through the inherited Client, and timestamps come from its
 * JaltaLioClock rather than the local machine.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Provides the methods needed to insert, update,
    /// and query swell queue status records.
    /// </summary>
    public class SwellQueue : DataAccessObject
    {
        /// <summary>
        /// Inserts a new row in SwellQueue table.
        /// </summary>
        public int Insert(SwellPayload data)
        {
            // The Synced and SyncedDate columns are not written here, so a new row's sync state
            // comes from whatever the table supplies for them.
            string sql
                = @"INSERT INTO SwellQueue( ApptId, AppointmentType, Status, StatusUpdatedAt, Timezone, StartTime, EndTime, Notes, ProviderId, ProviderName,
                            PatientId, PatientName, PatientMobilePhone, PatientCountryCode, PatientEmail, LocationId, LocationName, LastError, LastErrorDate )
                        VALUES ( ?ApptId, ?AppointmentType, ?Status, ?StatusUpdatedAt, ?Timezone, ?StartTime, ?EndTime, ?Notes, ?ProviderId, ?ProviderName,
                            ?PatientId, ?PatientName, ?PatientMobilePhone, ?PatientCountryCode, ?PatientEmail, ?LocationId, ?LocationName, ?LastError, ?LastErrorDate)";

            // Each key must match a placeholder in the SQL exactly, including its leading question
            // mark, or that value will not be bound.
            Dictionary<string, object> parameters
                = new Dictionary<string, object>
                {
                    {"?ApptId", data.ApptId },
                    {"?AppointmentType", data.AppointmentType },
                    {"?Status", data.Status },
                    {"?StatusUpdatedAt", data.StatusUpdatedAt },
                    {"?Timezone", data.Timezone },
                    {"?StartTime", data.StartTime },
                    {"?EndTime", data.EndTime },
                    {"?Notes", data.Notes },
                    {"?ProviderId", data.ProviderId },
                    {"?ProviderName", data.ProviderName },
                    {"?PatientId", data.PatientId },
                    {"?PatientName", data.PatientName },
                    {"?PatientMobilePhone", data.PatientMobilePhone },
                    {"?PatientCountryCode", data.PatientCountryCode },
                    {"?PatientEmail", data.PatientEmail },
                    {"?LocationId", data.LocationId },
                    {"?LocationName", data.LocationName },
                    {"?LastError", data.LastError },
                    {"?LastErrorDate", data.LastErrorDate },
            };

            // Passes on whatever Client.Execute returns, unchanged.
            return Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Marks one queue row as delivered by setting Synced to 1, which takes it out of the
        /// results of GetPending and AreTherePendingByApptId.
        /// </summary>
        public void UpdateSynced(int id)
        {
            // Only the row with this Id changes, and an Id with no row leaves the table unchanged.
            string sql = @"UPDATE SwellQueue SET Synced = ?Synced, SyncedDate = ?SyncedDate WHERE Id = ?Id";

            Dictionary<string, object> parameters
                = new Dictionary<string, object>
                {
                    {"?Synced", 1 },
                    {"?SyncedDate", Client.JaltaLioClock.GetServerDateTime() },
                    { "?Id", id }
                };

            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Records the latest failure for a row. The row stays unsynced, so GetPending returns it
        /// again.
        /// </summary>
        public void UpdateLastError(int id, string LastError)
        {
            // Overwrites any earlier error text and date, so only the most recent failure is kept.
            string sql = @"UPDATE SwellQueue SET LastError = ?LastError, LastErrorDate = ?LastErrorDate WHERE Id = ?Id";

            Dictionary<string, object> parameters
                = new Dictionary<string, object>
                {
                    { "?LastError", LastError },
                    { "?LastErrorDate", Client.JaltaLioClock.GetServerDateTime() },
                    { "?Id", id }
                };

            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Reports whether another unsynced row exists for the same appointment, leaving out the
        /// row whose Id is given. For example, with ApptId 42 and Id 7, an unsynced row 9 for
        /// appointment 42 gives true, while row 7 on its own gives false.
        /// </summary>
        public bool AreTherePendingByApptId(int ApptId, int Id = 0)
        {
            // The default Id of 0 leaves out only a row with Id 0, so a call without Id counts
            // every unsynced row for the appointment.
            string sql = @"SELECT Count(*) AS c FROM SwellQueue WHERE Id <> ?Id AND ApptId = ?ApptId AND Synced = 0";

            System.Collections.Generic.Dictionary<string, object> parameters
                = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "?Id", Id },
                    { "?ApptId", ApptId }
                };

            // Any count of one or more gives true.
            return Client.GetValue<int>(sql, parameters) > 0;
        }

        /// <summary>
        /// Builds a SwellPayload for each unsynced row, from the lowest Id to the highest, so
        /// records come back in the order they were inserted.
        /// </summary>
        public List<SwellPayload> GetPending()
        {
            string sql = "SELECT * FROM SwellQueue WHERE Synced = 0 ORDER BY Id";

            DataTable resultTable = Client.GetDataTable(sql);
            var list = new List<SwellPayload>();
            // A null table gives an empty list rather than null, so callers can loop over the
            // result without checking it.
            if (resultTable != null)
                foreach (DataRow row in resultTable.Rows)
                {
                            // Columns are read by name, so renaming a table column breaks this
                            // mapping. Text columns that hold null come back as empty strings.
                            SwellPayload data = new SwellPayload
                            {
                                Id = Convert.ToInt32(row["Id"]),
                                ApptId = Convert.ToInt32(row["ApptId"]),
                                AppointmentType = Convert.ToString(row["AppointmentType"]),
                                Status = Convert.ToString(row["Status"]),
                                StatusUpdatedAt = Convert.ToDateTime(row["StatusUpdatedAt"]),
                                Timezone = Convert.ToString(row["Timezone"]),
                                StartTime = Convert.ToDateTime(row["StartTime"]),
                                EndTime = Convert.ToDateTime(row["EndTime"]),
                                Notes = Convert.ToString(row["Notes"]),
                                ProviderId = Convert.ToInt32(row["ProviderId"]),
                                ProviderName = Convert.ToString(row["ProviderName"]),
                                PatientId = Convert.ToInt32(row["PatientId"]),
                                PatientName = Convert.ToString(row["PatientName"]),
                                PatientMobilePhone = Convert.ToString(row["PatientMobilePhone"]),
                                PatientCountryCode = Convert.ToString(row["PatientCountryCode"]),
                                PatientEmail = Convert.ToString(row["PatientEmail"]),
                                LocationId = Convert.ToInt32(row["LocationId"]),
                                LocationName = Convert.ToString(row["LocationName"]),
                                LastError = Convert.ToString(row["LastError"]),
                                LastErrorDate = Convert.ToDateTime(row["LastErrorDate"]),
                                Synced = Convert.ToBoolean(row["Synced"]),
                                SyncedDate = Convert.ToDateTime(row["SyncedDate"])
                            };

                            list.Add(data);
                }

            return list;
        }
    }
}
