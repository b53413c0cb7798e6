/*
 * Wraps the remote PatientClinicalReminders endpoints for reminders tied to a patient and to a
 * typed record. Each method builds a dictionary keyed by its argument names and passes it to the
 * inherited Client with a route and an HTTP verb. Reminders are created with Insert and edited
 * with Update. The state-change methods each take a list of reminder ids, so one request covers
 * many reminders. Reads return a single DataRow by id or by type and record, or a DataSet for list
 * views filtered by flags, a date range and an assigned user.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientClinicalReminders : DataAccessObject, IPatientClinicalReminders
    {
        /// <summary>
        /// nApptId defaults to 0, so callers that pass seven arguments still send an nApptId entry,
        /// with the value 0.
        /// </summary>
        public int Insert(int nPatientId, int nTypeId, int nRecordId, DateTime dtDueDate,
            int nClinicalReminderUserId, string strSummary, int nClinicalReminderId, int nApptId = 0)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nTypeId", nTypeId},
                {"nRecordId", nRecordId},
                {"dtDueDate", dtDueDate},
                {"nClinicalReminderUserId", nClinicalReminderUserId},
                {"strSummary", strSummary},
                {"nClinicalReminderId", nClinicalReminderId},
                {"nApptId", nApptId}
            };
            // Returns the int the endpoint answers with for the new reminder.
            return Client.Execute<int>("PatientClinicalReminders", "POST", parameters);
        }

        /// <summary>
        /// Only the due date, assigned user and summary can change here; the patient, type, record
        /// and reminder ids are not sent.
        /// </summary>
        public void Update(int nPatientClinicalReminderId, DateTime dtDueDate, int nClinicalReminderUserId, string strSummary)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientClinicalReminderId", nPatientClinicalReminderId},
                {"dtDueDate", dtDueDate},
                {"nClinicalReminderUserId", nClinicalReminderUserId},
                {"strSummary", strSummary}
            };
            Client.Execute("PatientClinicalReminders", "PUT", parameters);
        }

        /// <summary>
        /// Sends the whole id list as one parameter value, so one PUT covers every listed reminder.
        /// </summary>
        public void UpdateAsCompleted(List<int> nPatientClinicalReminderIds)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientClinicalReminderIds", nPatientClinicalReminderIds}
            };
            Client.Execute("PatientClinicalReminders/UpdateAsCompleted", "PUT", parameters);
        }

        /// <summary>
        /// Same pattern as UpdateAsCompleted, with a different sub-route; the method name and route
        /// are kept exactly as spelled.
        /// </summary>
        public void UpdateAsDimissed(List<int> nPatientClinicalReminderIds)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientClinicalReminderIds", nPatientClinicalReminderIds}
            };
            Client.Execute("PatientClinicalReminders/UpdateAsDimissed", "PUT", parameters);
        }

        /// <summary>
        /// Same list-based PUT as the other state changes, on the UpdateClearAssignment sub-route.
        /// </summary>
        public void UpdateClearAssignment(List<int> nPatientClinicalReminderIds)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientClinicalReminderIds", nPatientClinicalReminderIds}
            };
            Client.Execute("PatientClinicalReminders/UpdateClearAssignment", "PUT", parameters);
        }

        /// <summary>
        /// Uses GET on the bare route with the reminder id, whereas Insert and Update reach the
        /// same route with POST and PUT.
        /// </summary>
        public DataRow GetById(int nPatientClinicalReminderId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientClinicalReminderId", nPatientClinicalReminderId}
            };
            return Client.GetDataRow("PatientClinicalReminders", "GET", parameters);
        }

        /// <summary>
        /// Looks up a reminder by the pair of type and record id instead of by its own id, matching
        /// the nTypeId and nRecordId given to Insert.
        /// </summary>
        public DataRow GetByTypeRecord(int nTypeId, int nRecordId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nTypeId", nTypeId},
                {"nRecordId", nRecordId}
            };
            return Client.GetDataRow("PatientClinicalReminders/GetByTypeRecord", "GET", parameters);
        }

        /// <summary>
        /// All six filters are always sent, including both dates. How nDateRange relates to dtStart
        /// and dtEnd is left to the endpoint.
        /// </summary>
        public DataSet GetForListView(bool bIncludeCompleted, bool bIncludeDimissed, int nDateRange, DateTime dtStart, DateTime dtEnd, int nAssignedTSUserId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"bIncludeCompleted", bIncludeCompleted},
                {"bIncludeDimissed", bIncludeDimissed},
                {"nDateRange", nDateRange},
                {"dtStart", dtStart},
                {"dtEnd", dtEnd},
                {"nAssignedTSUserId", nAssignedTSUserId}
            };
            return Client.GetDataSet("PatientClinicalReminders/GetForListView", "GET", parameters);
        }
    }
}
