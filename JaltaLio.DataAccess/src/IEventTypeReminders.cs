/*
 * Declares reminders attached to event types. Insert adds one with an order and a name, Update
 * changes one reminder's send settings by id, and UpdateAll takes an order number in place of an
 * id. There are also a query for enabled reminders and a count for an event type.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IEventTypeReminders : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentEventTypeReminderId)]
        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        int Insert(
            int nEventTypeId,
            int nOrder,
            string strName
        );

        /// <summary>
        /// Sending is set by separate text and email flags. Timing uses a days type and value and
        /// an hours value and type; the hours pair comes value first, the reverse of the days pair,
        /// so the argument order must be kept.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentEventTypeReminderId, "nId")]
        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        void Update(
            int nId,
            bool bEnabled,
            bool bSendText,
            bool bSendEmail,
            int eTimePriorToSendDaysType,
            int nTimePriorToSendDaysValue,
            int nTimePriorToSendHoursValue,
            int eTimePriorToSendHoursType,
            int nEmailDocumentTemplateId,
            int nEmailDocumentTemplatePackageId,
            string strTextComments
        );

        /// <summary>
        /// Takes the same settings as Update, in the same order, with nOrderNum in place of the id.
        /// </summary>
        void UpdateAll
        (
            int nOrderNum,
            bool bEnabled,
            bool bSendText,
            bool bSendEmail,
            int eTimePriorToSendDaysType,
            int nTimePriorToSendDaysValue,
            int nTimePriorToSendHoursValue,
            int eTimePriorToSendHoursType,
            int nEmailDocumentTemplateId,
            int nEmailDocumentTemplatePackageId,
            string strTextComments
        );
        /// <summary>
        /// Returns a DataTable of enabled reminders for a single event type.
        /// </summary>
        DataTable GetEnableWhereEventTypeId(int nEventTypeId);
        /// <summary>
        /// Returns only a count for the event type.
        /// </summary>
        int GetCountByEventTypeId(int nEventTypeId);
    }
}
