/*
 * Declares the data-access contract for patient clinical reminders: insert and update, batch
 * status changes over id lists, lookups, and a filtered list view.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientClinicalReminders : IDataAccessObject
    {
        /// <summary>
        /// nApptId defaults to 0, so callers without an appointment can leave it out.
        /// </summary>
        int Insert(int nPatientId, int nTypeId, int nRecordId, DateTime dtDueDate, int nClinicalReminderUserId, string strSummary, int nClinicalReminderId, int nApptId = 0);

        void Update(int nPatientClinicalReminderId, DateTime dtDueDate, int nClinicalReminderUserId, string strSummary);

        void UpdateAsCompleted(List<int> nPatientClinicalReminderIds);

        void UpdateAsDimissed(List<int> nPatientClinicalReminderIds);

        void UpdateClearAssignment(List<int> nPatientClinicalReminderIds);

        DataRow GetById(int nPatientClinicalReminderId);

        /// <summary>
        /// Looks a reminder up by the same nTypeId and nRecordId pair passed to Insert.
        /// </summary>
        DataRow GetByTypeRecord(int nTypeId, int nRecordId);

        /// <summary>
        /// Takes nDateRange together with explicit start and end dates.
        /// </summary>
        DataSet GetForListView(bool bIncludeCompleted, bool bIncludeDimissed, 
            int nDateRange, DateTime dtStart, DateTime dtEnd,
            int nAssignedTSUserId);
    }
}
