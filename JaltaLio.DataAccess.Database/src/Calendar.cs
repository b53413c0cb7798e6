/*
 * Keeps each practice user's Google calendar and the local mapping from appointments to Google
 * events in step. Every public method first resolves the logged practice and the user's row in
 * Calendar.Users, then works on Google through a GoogleCalendar instance. That instance is stored
 * in _GoogleCalendar for the length of a using block, so the private helpers that reach Google can
 * share it. SyncAppointments and DeleteAppointments queue deletes and inserts into tables and send
 * them in one UpdateEventBatch call. Afterwards they fix up Calendar.Appointments from the
 * returned ids and report failures in a Result table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using NodaTime;
using NodaTime.TimeZones;

namespace JaltaLio.DataAccess.Database
{
    public class Calendar : DataAccessObject, ICalendar
    {
        /// <summary>
        /// Set by each public method's using statement and disposed when that block ends. AddUser
        /// and UpdateUser read it without creating one, so they may only be called inside such a
        /// block; outside it the field is null or refers to a disposed instance.
        /// </summary>
        private GoogleCalendar _GoogleCalendar;

        /// <summary>
        /// True only when the user has a row for the logged practice and Google reports that the
        /// stored calendar id exists. The Disabled column is not consulted here, so a disabled user
        /// whose calendar still exists also returns true.
        /// </summary>
        public bool IsActiveUser(int UserId)
        {
            int PracticeId = GetLoggedPracticeId();
            DataRow drUser = GetUser(UserId, PracticeId);

            if (drUser != null)
            {
                string GoogleCalendarId = Convert.ToString(drUser["GoogleCalendarId"]);
                using (GoogleCalendar GoogleCalendar = _GoogleCalendar = new GoogleCalendar())
                {
                    return _GoogleCalendar.ExistsCalendar(GoogleCalendarId);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// When GoogleTimeZoneAsUserTimeZoneInfoId is true, TimeZoneInfoId is taken to be an IANA
        /// id already and is used unchanged. Otherwise it is converted from a Windows id. The
        /// resulting zone reaches only AddUser; an existing user keeps the zone stored in its row.
        /// UpdateUserDisabled runs last in both branches, so a new user, who is first inserted as
        /// enabled, ends up with the requested Disabled flag.
        /// </summary>
        public void AddUpdateUser(int UserId, string CalendarName, string GoogleAddress, string TimeZoneInfoId, bool Disabled, bool GoogleTimeZoneAsUserTimeZoneInfoId)
        {
            using (GoogleCalendar GoogleCalendar = _GoogleCalendar = new GoogleCalendar())
            {
                int PracticeId = GetLoggedPracticeId();
                string GoogleTimeZone = "";

                if (GoogleTimeZoneAsUserTimeZoneInfoId)
                {
                    GoogleTimeZone = TimeZoneInfoId;
                }
                else
                {
                    // For example, "UTC" becomes "Etc/UTC", and a Windows id with no primary
                    // mapping yields null.
                    GoogleTimeZone = WindowsToIana(TimeZoneInfoId);
                }

                DataRow drUser = GetUser(UserId, PracticeId);

                if (drUser == null)
                {
                    AddUser(UserId, PracticeId, CalendarName, GoogleTimeZone, GoogleAddress);
                }
                else
                {
                    UpdateUser(drUser, CalendarName, GoogleAddress);
                }

                UpdateUserDisabled(UserId, PracticeId, Disabled);
            }
        }

        /// <summary>
        /// Rejects users without a row for the logged practice, but does not check Disabled. The
        /// table holds only PatientAppointmentId and OfficeAppointmentId pairs, one per stored
        /// mapping.
        /// </summary>
        public DataSet GetAppointments(int UserId)
        {
            int PracticeId = GetLoggedPracticeId();

            if (GetUser(UserId, PracticeId) == null)
            {
                throw new Exception("The user is not enrolled or is not enabled.");
            }

            DataTable dt = GetAppointments(UserId, PracticeId);

            var ds = new DataSet();
            ds.AddDataTables(dt, "Appointments");
            return ds;
        }

        /// <summary>
        /// Each incoming row becomes, at most, one delete of its previous Google event plus one
        /// fresh insert, so an update is a delete followed by a re-create. The input must hold the
        /// tables Appointments, RecurrenceInfo, RecurrenceInfoExceptionDates and
        /// RecurrenceInfoAdditionalDates. The returned DataSet holds only the Result table, with
        /// one row per failed appointment; an empty table means no errors were reported.
        /// </summary>
        public DataSet SyncAppointments(DataSet dsAppointments)
        {
            // Discards cached time zone data so that conversions done during this sync see the
            // current system zone definitions.
            TimeZoneInfo.ClearCachedData();

            using (GoogleCalendar GoogleCalendar = _GoogleCalendar = new GoogleCalendar())
            {
                int PracticeId = GetLoggedPracticeId();
                DataTable dtResult = GetDataTableSchemaToSyncResult();
                DataTable dtApptsToInsert = GetDataTableSchemaToInsertToGoogle();
                DataTable dtApptsToDelete = GetDataTableSchemaToDeleteFromGoogle();
                var lstCalApptIdsToRemove = new List<int>();

                foreach (DataRow dr in dsAppointments.Tables["Appointments"].Rows)
                {
                    int UserId = Convert.ToInt32(dr["UserId"]);
                    int PatientAppointmentId = Convert.ToInt32(dr["PatientAppointmentId"]);
                    int OfficeAppointmentId = Convert.ToInt32(dr["OfficeAppointmentId"]);
                    DateTime StartDate = Convert.ToDateTime(dr["StartDate"]);
                    int Duration = Convert.ToInt32(dr["Duration"]);
                    int PatientId = Convert.ToInt32(dr["PatientId"]);
                    string PatientFirstName = Convert.ToString(dr["PatientFirstName"]);
                    string PatientLastName = Convert.ToString(dr["PatientLastName"]);
                    string PatientPhoneNumber = Convert.ToString(dr["PatientPhoneNumber"]);
                    string Provider = Convert.ToString(dr["Provider"]);
                    string Facility = Convert.ToString(dr["Facility"]);
                    string Reason = Convert.ToString(dr["Reason"]);
                    bool IsRecurring = Convert.ToBoolean(dr["IsRecurring"]);
                    bool Deleted = Convert.ToBoolean(dr["Deleted"]);
                    int CalendarAppointmentId = 0;
                    string ErrorMessage = "";

                    DataRow drUser = GetUser(UserId, PracticeId);

                    // Unlike the other entry points, this one also rejects rows whose user is
                    // marked Disabled. Such rows are only reported; nothing is queued for Google.
                    if (drUser == null || Convert.ToBoolean(drUser["Disabled"]))
                    {
                        ErrorMessage = "The user is not enrolled or is not enabled.";
                        dtResult.Rows.Add(new Object[] { UserId,
                                                         PatientAppointmentId,
                                                         OfficeAppointmentId,
                                                         ErrorMessage
                        });
                    }
                    else
                    {
                        string GoogleCalendarId = Convert.ToString(drUser["GoogleCalendarId"]);
                        string GoogleTimeZone = Convert.ToString(drUser["GoogleTimeZone"]);

                        DataRow drAppt = GetAppointment(UserId, PracticeId, PatientAppointmentId, OfficeAppointmentId);

                        // An existing mapping always has its old Google event queued for deletion,
                        // whether the row is being re-sent or removed.
                        if (drAppt != null)
                        {
                            CalendarAppointmentId = Convert.ToInt32(drAppt["Id"]);
                            string GoogleAppointmentId = Convert.ToString(drAppt["GoogleAppointmentId"]);

                            dtApptsToDelete.Rows.Add(new Object[] { GoogleCalendarId,
                                                                    GoogleAppointmentId
                            });
                        }

                        // The trailing CalendarAppointmentId, GoogleAppointmentId and ErrorMessage
                        // values carry 0 or the mapping Id, then two empty strings. These are read
                        // back from the same table after the batch. A row with Deleted true and no
                        // mapping queues nothing and produces no result row.
                        if (!Deleted)
                        {
                            dtApptsToInsert.Rows.Add(new Object[] { UserId,
                                                                    PatientAppointmentId,
                                                                    OfficeAppointmentId,
                                                                    StartDate,
                                                                    Duration,
                                                                    PatientId,
                                                                    PatientFirstName,
                                                                    PatientLastName,
                                                                    PatientPhoneNumber,
                                                                    Provider,
                                                                    Facility,
                                                                    Reason,
                                                                    IsRecurring,
                                                                    Deleted,
                                                                    GoogleCalendarId,
                                                                    GoogleTimeZone,
                                                                    CalendarAppointmentId,
                                                                    "",
                                                                    ""
                            });
                        }
                        else if (CalendarAppointmentId > 0)
                        {
                            lstCalApptIdsToRemove.Add(CalendarAppointmentId);
                        }
                    }
                }

                var ds = new DataSet();
                // The recurrence tables are copied because a DataTable can belong to only one
                // DataSet, and adding the caller's tables directly would throw. Indexing a table
                // the input lacks yields null, and Copy then throws.
                ds.Tables.AddRange(new DataTable[] { dtApptsToInsert,
                                                     dsAppointments.Tables["RecurrenceInfo"].Copy(),
                                                     dsAppointments.Tables["RecurrenceInfoExceptionDates"].Copy(),
                                                     dsAppointments.Tables["RecurrenceInfoAdditionalDates"].Copy(),
                                                     dtApptsToDelete
                });

                // Passed by ref, so the results are read from whatever DataSet comes back. That
                // DataSet must still contain a table named ApptsToInsert with the same columns.
                _GoogleCalendar.UpdateEventBatch(ref ds);

                foreach (DataRow drResult in ds.Tables["ApptsToInsert"].Rows)
                {
                    int UserId = Convert.ToInt32(drResult["UserId"]);
                    int PatientAppointmentId = Convert.ToInt32(drResult["PatientAppointmentId"]);
                    int OfficeAppointmentId = Convert.ToInt32(drResult["OfficeAppointmentId"]);
                    int CalendarAppointmentId = Convert.ToInt32(drResult["CalendarAppointmentId"]);
                    string GoogleAppointmentId = Convert.ToString(drResult["GoogleAppointmentId"]);
                    string ErrorMessage = Convert.ToString(drResult["ErrorMessage"]);

                    // Example: a row sent with CalendarAppointmentId 7 that comes back with a
                    // Google id and no error updates mapping 7 in place. The same row with
                    // CalendarAppointmentId 0 inserts a new mapping instead.
                    if (GoogleAppointmentId != "" &&  ErrorMessage == "")
                    {
                        if (CalendarAppointmentId <= 0)
                        {
                            AddAppointment(UserId, PracticeId, PatientAppointmentId, OfficeAppointmentId, GoogleAppointmentId);
                        }
                        else
                        {
                            UpdateAppointmentGoogleAppointmentId(CalendarAppointmentId, GoogleAppointmentId);
                        }
                    }
                    else
                    {
                        if (ErrorMessage != "")
                        {
                            dtResult.Rows.Add(new Object[] { UserId,
                                                             PatientAppointmentId,
                                                             OfficeAppointmentId,
                                                             ErrorMessage
                            });
                        }

                        // On failure, an existing mapping is dropped, since its old event was
                        // already queued for deletion and no new event id was recorded.
                        if (CalendarAppointmentId > 0)
                        {
                            lstCalApptIdsToRemove.Add(CalendarAppointmentId);
                        }
                    }
                }

                // Skipped when empty, so the IN list passed to the List overload is never empty.
                if (lstCalApptIdsToRemove.Count > 0)
                {
                    DeleteAppointments(lstCalApptIdsToRemove);
                }

                return new DataSet { Tables = { dtResult } };
            }
        }

        /// <summary>
        /// Rebuilds the user's calendar from scratch by deleting it at Google and creating a new
        /// one with the same name and address and the stored time zone. The calendar must still
        /// exist at Google, because its name and address are read from there first. Returns true
        /// whenever no exception is thrown, including the case where DeleteCalendar returns false
        /// and nothing is changed.
        /// </summary>
        public bool ClearAppointments(int UserId)
        {
            int PracticeId = GetLoggedPracticeId();
            DataRow drUser = GetUser(UserId, PracticeId);

            if (drUser == null)
            {
                throw new Exception("The user is not enrolled or is not enabled.");
            }

            using (GoogleCalendar GoogleCalendar = _GoogleCalendar = new GoogleCalendar())
            {
                string GoogleCalendarId = Convert.ToString(drUser["GoogleCalendarId"]);
                string GoogleTimeZone = Convert.ToString(drUser["GoogleTimeZone"]);

                _GoogleCalendar.GetCalendarNameAndGoogleAddress(GoogleCalendarId, out string CalendarName, out string GoogleAddress);

                if (CalendarName == "" || GoogleAddress == "")
                {
                    throw new Exception("The calendar for the user was not found at Google.");
                }

                if (_GoogleCalendar.DeleteCalendar(GoogleCalendarId))
                {
                    string NewGoogleCalendarId = _GoogleCalendar.CreateCalendar(CalendarName, GoogleTimeZone, GoogleAddress);

                    // Local mappings are wiped only when Google returned a new calendar id. The
                    // stored calendar id is replaced in either case.
                    if (!String.IsNullOrEmpty(NewGoogleCalendarId))
                    {
                        DeleteAllAppointments(UserId, PracticeId);
                    }

                    UpdateUserGoogleCalendarId(UserId, PracticeId, NewGoogleCalendarId);
                }

                return true;
            }
        }

        /// <summary>
        /// Deletes each listed appointment's Google event one call at a time and returns one
        /// AppointmentsRemoved row per input row. A row with no local mapping is reported as
        /// Deleted true, since there is nothing left to remove.
        /// </summary>
        public DataSet RemoveAppointments(int UserId, DataTable dtAppointmentsToRemove)
        {
            if (dtAppointmentsToRemove == null || dtAppointmentsToRemove.Rows.Count <= 0)
            {
                throw new Exception("No appointments to remove were received.");
            }

            int PracticeId = GetLoggedPracticeId();
            DataRow drUser = GetUser(UserId, PracticeId);

            if (drUser == null)
            {
                throw new Exception("The user is not enrolled or is not enabled.");
            }

            using (GoogleCalendar GoogleCalendar = _GoogleCalendar = new GoogleCalendar())
            {
                string GoogleCalendarId = Convert.ToString(drUser["GoogleCalendarId"]);
                var dt = new DataTable("AppointmentsRemoved");
                dt.Columns.AddRange(new DataColumn[] {
                    new DataColumn("PatientAppointmentId", typeof(int)),
                    new DataColumn("OfficeAppointmentId", typeof(int)),
                    new DataColumn("Deleted", typeof(bool)),
                    new DataColumn("DeletedError", typeof(string))
                });

                foreach (DataRow dr in dtAppointmentsToRemove.Rows)
                {
                    int PatientAppointmentId = Convert.ToInt32(dr["PatientAppointmentId"]);
                    int OfficeAppointmentId = Convert.ToInt32(dr["OfficeAppointmentId"]);
                    bool Deleted = false;
                    string DeletedError = "";

                    DataRow drAppt = GetAppointment(UserId, PracticeId, PatientAppointmentId, OfficeAppointmentId);

                    if (drAppt == null)
                    {
                        Deleted = true;
                    }
                    else
                    {
                        // An exception from DeleteEvent is caught per row, so one failure does not
                        // stop the loop; its message is returned as DeletedError with Deleted
                        // false.
                        try
                        {
                            string GoogleAppointmentId = Convert.ToString(drAppt["GoogleAppointmentId"]);
                            Deleted = _GoogleCalendar.DeleteEvent(GoogleCalendarId, GoogleAppointmentId);
                        }
                        catch (Exception ex)
                        {
                            DeletedError = ex.Message;
                        }

                        // The local mapping is deleted only after Google confirms the delete, so a
                        // failed row keeps its mapping and can be retried.
                        if (Deleted)
                        {
                            int Id = Convert.ToInt32(drAppt["Id"]);
                            DeleteAppointment(Id);
                        }
                    }

                    dt.Rows.Add(new Object[] { PatientAppointmentId,
                                               OfficeAppointmentId,
                                               Deleted,
                                               DeletedError
                    });
                }

                return new DataSet { Tables = { dt } };
            }
        }

        /// <summary>
        /// Batch counterpart of RemoveAppointments for rows that may belong to several users. It
        /// reports only rows whose user or mapping is missing. The mappings found are deleted
        /// locally once UpdateEventBatch returns; the batch's per-row outcome is not read here.
        /// Users marked Disabled are not rejected in this method.
        /// </summary>
        public DataSet DeleteAppointments(DataTable dtAppointments)
        {
            using (GoogleCalendar GoogleCalendar = _GoogleCalendar = new GoogleCalendar())
            {
                int PracticeId = GetLoggedPracticeId();
                DataTable dtResult = GetDataTableSchemaToSyncResult();
                DataTable dtApptsToDelete = GetDataTableSchemaToDeleteFromGoogle();
                var lstCalApptIdsToRemove = new List<int>();

                foreach (DataRow dr in dtAppointments.Rows)
                {
                    int UserId = Convert.ToInt32(dr["UserId"]);
                    int PatientAppointmentId = Convert.ToInt32(dr["PatientAppointmentId"]);
                    int OfficeAppointmentId = Convert.ToInt32(dr["OfficeAppointmentId"]);
                    string ErrorMessage = "";

                    DataRow drUser = GetUser(UserId, PracticeId);

                    if (drUser == null)
                    {
                        ErrorMessage = "The user is not enrolled or is not enabled.";
                    }
                    else
                    {
                        string GoogleCalendarId = Convert.ToString(drUser["GoogleCalendarId"]);

                        DataRow drAppt = GetAppointment(UserId, PracticeId, PatientAppointmentId, OfficeAppointmentId);

                        if (drAppt == null)
                        {
                            // Examples: ids (5, 0) give "Patient Appointment 5 for user does not
                            // exist.", ids (0, 12) give "Office Appointment 12 for user does not
                            // exist.", and (0, 0) gives "Zero Id Value Appointment for user does
                            // not exist.".
                            ErrorMessage = $"{(PatientAppointmentId > 0 ? $"Patient Appointment { PatientAppointmentId}" :  (OfficeAppointmentId > 0 ? $"Office Appointment { OfficeAppointmentId }" : "Zero Id Value Appointment"))} for user does not exist.";
                        }
                        else
                        {
                            string GoogleAppointmentId = Convert.ToString(drAppt["GoogleAppointmentId"]);
                            dtApptsToDelete.Rows.Add(new Object[] { GoogleCalendarId,
                                                                    GoogleAppointmentId
                            });

                            int CalendarAppointmentId = Convert.ToInt32(drAppt["Id"]);
                            lstCalApptIdsToRemove.Add(CalendarAppointmentId);
                        }
                    }

                    if (ErrorMessage != "")
                    {
                        dtResult.Rows.Add(new Object[] { UserId,
                                                         PatientAppointmentId,
                                                         OfficeAppointmentId,
                                                         ErrorMessage
                        });
                    }
                }

                var ds = new DataSet();
                ds.Tables.Add(dtApptsToDelete);

                // The DataSet carries only ApptsToDelete, with no ApptsToInsert or recurrence
                // tables.
                _GoogleCalendar.UpdateEventBatch(ref ds);

                if (lstCalApptIdsToRemove.Count > 0)
                {
                    // Resolves to the private List<int> overload, which issues one SQL delete for
                    // every collected mapping Id.
                    DeleteAppointments(lstCalApptIdsToRemove);
                }

                return new DataSet { Tables = { dtResult } };
            }
        }        

        /// <summary>
        /// "UTC" is answered directly. Any other id is resolved to a system zone and looked up in
        /// NodaTime's Windows-to-IANA primary mapping. The mapped id is then replaced by its
        /// canonical TZDB id, so an alias never gets stored. For example, "Pacific Standard Time"
        /// maps to "America/Los_Angeles". Null is returned when no mapping exists.
        /// </summary>
        private string WindowsToIana(string windowsZoneId)
        {
            if (windowsZoneId.Equals("UTC", StringComparison.Ordinal))
            {
                return "Etc/UTC";
            }

            var source = TzdbDateTimeZoneSource.Default;

            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById( windowsZoneId );
           
            if(tzi == null)
            {
                return null;
            }

            string ianaId = source.WindowsMapping.PrimaryMapping.TryGetValue(tzi.Id, out string mappedId) ? mappedId : null;

            if (ianaId == null)
            {
                return null;
            }
            return source.CanonicalIdMap[ianaId];
        }

        /// <summary>
        /// Both keys are required, so the same UserId under another practice is not found. Callers
        /// treat a null row as "not enrolled".
        /// </summary>
        private DataRow GetUser(int UserId, int PracticeId)
        {
            string query = "SELECT * FROM Calendar.Users WHERE UserId = ?UserId AND PracticeId = ?PracticeId";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId }
            };

            return Client.GetDataRow(query, dic, pointToMain: true);
        }

        /// <summary>
        /// Creates the Google calendar before inserting the row and stores the returned id. The
        /// stored GoogleTimeZone is what UpdateUser and ClearAppointments later reuse when they
        /// re-create the calendar.
        /// </summary>
        private void AddUser(int UserId, int PracticeId, string CalendarName, string GoogleTimeZone, string GoogleAddress)
        {
            string GoogleCalendarId = _GoogleCalendar.CreateCalendar(CalendarName, GoogleTimeZone, GoogleAddress);

            string query = "INSERT INTO Calendar.Users (UserId, PracticeId, GoogleCalendarId, GoogleTimeZone, Disabled) VALUES (?UserId, ?PracticeId, ?GoogleCalendarId, ?GoogleTimeZone, ?Disabled)";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId },
                { "?GoogleCalendarId", GoogleCalendarId },
                { "?GoogleTimeZone", GoogleTimeZone },
                { "?Disabled", false }
            };

            Client.Execute(query, dic, pointToMain: true);
        }

        /// <summary>
        /// Ignores any newly requested time zone and re-creates the calendar with the zone stored
        /// in the row. When the calendar exists, it is deleted and created again with the new name
        /// and address, which wipes all local mappings whenever a new id comes back. When it is
        /// missing, a new calendar is created and its id stored, and existing mappings are kept.
        /// </summary>
        private void UpdateUser(DataRow drUser, string CalendarName, string GoogleAddress)
        {
            int UserId = Convert.ToInt32(drUser["UserId"]);
            int PracticeId = Convert.ToInt32(drUser["PracticeId"]);
            string GoogleCalendarId = Convert.ToString(drUser["GoogleCalendarId"]);
            string GoogleTimeZone = Convert.ToString(drUser["GoogleTimeZone"]);

            if (_GoogleCalendar.ExistsCalendar(GoogleCalendarId))
            {               
                if (_GoogleCalendar.DeleteCalendar(GoogleCalendarId))
                {
                    string NewGoogleCalendarId = _GoogleCalendar.CreateCalendar(CalendarName, GoogleTimeZone, GoogleAddress);

                    if (!String.IsNullOrEmpty(NewGoogleCalendarId))
                    {
                        DeleteAllAppointments(UserId, PracticeId);
                    }
                    UpdateUserGoogleCalendarId(UserId, PracticeId, NewGoogleCalendarId);
                }
            }
            else
            {
                GoogleCalendarId = _GoogleCalendar.CreateCalendar(CalendarName, GoogleTimeZone, GoogleAddress);
                UpdateUserGoogleCalendarId(UserId, PracticeId, GoogleCalendarId);
            }
        }

        private void UpdateUserGoogleCalendarId(int UserId, int PracticeId, string GoogleCalendarId)
        {
            string query = "UPDATE Calendar.Users SET GoogleCalendarId = ?GoogleCalendarId WHERE UserId = ?UserId AND PracticeId = ?PracticeId";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId },
                { "?GoogleCalendarId", GoogleCalendarId }
            };

            Client.Execute(query, dic, pointToMain: true);
        }

        private void UpdateUserDisabled(int UserId, int PracticeId, bool Disabled)
        {
            string query = "UPDATE Calendar.Users SET Disabled = ?Disabled WHERE UserId = ?UserId AND PracticeId = ?PracticeId";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId },
                { "?Disabled", Disabled }
            };

            Client.Execute(query, dic, pointToMain: true);
        }

        /// <summary>
        /// Only Id and GoogleAppointmentId are selected. Both appointment ids must match, together
        /// with user and practice.
        /// </summary>
        private DataRow GetAppointment(int UserId, int PracticeId, int PatientAppointmentId, int OfficeAppointmentId)
        {
            string query = "SELECT Id, GoogleAppointmentId FROM Calendar.Appointments WHERE UserId = ?UserId AND PracticeId = ?PracticeId AND PatientAppointmentId = ?PatientAppointmentId AND OfficeAppointmentId = ?OfficeAppointmentId";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId },
                { "?PatientAppointmentId", PatientAppointmentId },
                { "?OfficeAppointmentId", OfficeAppointmentId }
            };

            return Client.GetDataRow(query, dic, pointToMain: true);
        }

        /// <summary>
        /// Lists the appointment id pairs mapped for one user and practice; GetAppointments(int)
        /// wraps the result for callers.
        /// </summary>
        private DataTable GetAppointments(int UserId, int PracticeId)
        {
            string query = "SELECT PatientAppointmentId, OfficeAppointmentId FROM Calendar.Appointments WHERE UserId = ?UserId AND PracticeId = ?PracticeId";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId }
            };

            return Client.GetDataTable(query, dic, pointToMain: true);
        }

        /// <summary>
        /// The value from Client.Execute is passed on unchanged; SyncAppointments ignores it.
        /// </summary>
        private int AddAppointment(int UserId, int PracticeId, int PatientAppointmentId, int OfficeAppointmentId, string GoogleAppointmentId)
        {
            string query = "INSERT INTO Calendar.Appointments (UserId, PracticeId, PatientAppointmentId, OfficeAppointmentId, GoogleAppointmentId) VALUES (?UserId, ?PracticeId, ?PatientAppointmentId, ?OfficeAppointmentId, ?GoogleAppointmentId)";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId },
                { "?PatientAppointmentId", PatientAppointmentId },
                { "?OfficeAppointmentId", OfficeAppointmentId },
                { "?GoogleAppointmentId", GoogleAppointmentId }
            };

            return Client.Execute(query, dic, pointToMain: true);
        }

        private void UpdateAppointmentGoogleAppointmentId(int Id, string GoogleAppointmentId)
        {
            string query = "UPDATE Calendar.Appointments SET GoogleAppointmentId = ?GoogleAppointmentId WHERE Id = ?Id";
            var dic = new Dictionary<string, object> {
                { "?GoogleAppointmentId", GoogleAppointmentId },
                { "?Id", Id }
            };

            Client.Execute(query, dic, pointToMain: true);
        }

        private void DeleteAppointment(int Id)
        {
            string query = "DELETE FROM Calendar.Appointments WHERE Id = ?Id";
            var dic = new Dictionary<string, object> {
                { "?Id", Id }
            };

            Client.Execute(query, dic, pointToMain: true);
        }

        /// <summary>
        /// The whole list is bound to the ??Id placeholder inside IN(...), unlike the single-value
        /// ? parameters elsewhere. Both callers pass only non-empty lists.
        /// </summary>
        private void DeleteAppointments(List<int> lstIds)
        {
            string query = "DELETE FROM Calendar.Appointments WHERE Id IN(??Id)";
            var dic = new Dictionary<string, object> {
                { "??Id", lstIds }
            };

            Client.Execute(query, dic, pointToMain: true);
        }

        private void DeleteAllAppointments(int UserId, int PracticeId)
        {
            string query = "DELETE FROM Calendar.Appointments WHERE UserId = ?UserId AND PracticeId = ?PracticeId";
            var dic = new Dictionary<string, object> {
                { "?UserId", UserId },
                { "?PracticeId", PracticeId }
            };


            Client.Execute(query, dic, pointToMain: true);
        }

        /// <summary>
        /// Every public method starts here. The practice is found from the client's logged
        /// membership user name, and only practices with Disabled = 0 match.
        /// </summary>
        private int GetLoggedPracticeId()
        {
            return GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
        }

        private int GetPracticeIdByMembershipUserName(string membershipUserName)
        {
            string query = "SELECT Id FROM Calendar.Practices WHERE MembershipUserName = ?membershipUserName AND Disabled = 0";
            var dic = new Dictionary<string, object> {
                { "?membershipUserName", membershipUserName }
            };

            return Client.GetValue<int>(query, dic, pointToMain: true);
        }

        /// <summary>
        /// Values are added to these tables positionally through object arrays, so the column order
        /// here must match every Rows.Add call. Callers and UpdateEventBatch also read the columns
        /// by name.
        /// </summary>
        private DataTable GetDataTableSchemaToSyncResult()
        {
            DataTable dt = new DataTable("Result");
            dt.Columns.AddRange(new DataColumn[] { new DataColumn("UserId", typeof(int)),
                                                   new DataColumn("PatientAppointmentId", typeof(int)),
                                                   new DataColumn("OfficeAppointmentId", typeof(int)),
                                                   new DataColumn("ErrorMessage", typeof(string))
            });

            return dt;
        }

        /// <summary>
        /// The table name ApptsToInsert is used to find the table again after UpdateEventBatch. Its
        /// last three columns hold the local mapping Id (0 when none) and the Google event id and
        /// error message read back after the batch.
        /// </summary>
        private DataTable GetDataTableSchemaToInsertToGoogle()
        {
            DataTable dt = new DataTable("ApptsToInsert");
            dt.Columns.AddRange(new DataColumn[] { new DataColumn("UserId", typeof(int)),
                                                   new DataColumn("PatientAppointmentId", typeof(int)),
                                                   new DataColumn("OfficeAppointmentId", typeof(int)),
                                                   new DataColumn("StartDate", typeof(DateTime)),
                                                   new DataColumn("Duration", typeof(int)),
                                                   new DataColumn("PatientId", typeof(int)),
                                                   new DataColumn("PatientFirstName", typeof(string)),
                                                   new DataColumn("PatientLastName", typeof(string)),
                                                   new DataColumn("PatientPhoneNumber", typeof(string)),
                                                   new DataColumn("Provider", typeof(string)),
                                                   new DataColumn("Facility", typeof(string)),
                                                   new DataColumn("Reason", typeof(string)),
                                                   new DataColumn("IsRecurring", typeof(bool)),
                                                   new DataColumn("Deleted", typeof(bool)),
                                                   new DataColumn("GoogleCalendarId", typeof(string)),
                                                   new DataColumn("GoogleTimeZone", typeof(string)),
                                                   new DataColumn("CalendarAppointmentId", typeof(int)),
                                                   new DataColumn("GoogleAppointmentId", typeof(string)),
                                                   new DataColumn("ErrorMessage", typeof(string))
            });

            return dt;
        }


        /// <summary>
        /// Each row pairs a calendar id with the Google event id to remove from it.
        /// </summary>
        private DataTable GetDataTableSchemaToDeleteFromGoogle()
        {
            DataTable dt = new DataTable("ApptsToDelete");
            dt.Columns.AddRange(new DataColumn[] { new DataColumn("GoogleCalendarId", typeof(string)),
                                                   new DataColumn("GoogleAppointmentId", typeof(string))
            });

            return dt;
        }
    }
}
