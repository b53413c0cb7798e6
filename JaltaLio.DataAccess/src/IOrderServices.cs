/*
 * Declares updating an order service and marking one service or a list of services as received. It
 * also reads services for a list view by view number or by order id.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IOrderServices : IDataAccessObject
    {
        /// <summary>
        /// Besides the service fields, takes the patient id and the clinical reminder id, due date,
        /// user, summary and a changed flag, plus a status string.
        /// </summary>
        void Update(int nPatientId, int nOrderServiceId, string strServiceName, string strServiceDetails, int nResultTimeUnits, int nResultTimeType, int nServiceId, DateTime dtDeadline, int nLoincId, string strInstructions, string strIndications, bool bActive, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus);
        void UpdateReceived(int nOrderServiceId);
        void UpdateReceivedByList(List<int> nOrderServiceIds);
        System.Data.DataSet GetForListview(int nOrderView);
        System.Data.DataSet GetByOrderId(int nOrderId);
    }
}
