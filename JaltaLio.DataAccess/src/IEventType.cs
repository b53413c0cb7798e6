/*
 * Declares inserting and updating event types, plus several narrower updates. An event type
 * bundles a code and name, default duration and note, colours, treatment plan and trigger ids, and
 * surgery, consult, procedure and telehealth flags. It also covers appointment type and category,
 * email, text and print notification settings, envelope printing, a checkout survey, and cancel
 * and no-show triggers. Separate methods set sync and credit-card requirements for a list of type
 * ids, and update email, text and print notification settings without taking an event type id.
 */
using System;
using System.Collections.Generic;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IEventType : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Insert takes 45 values in a fixed order, and Update takes the same list after the id.
        /// Long runs of bool and int values sit side by side, so swapping two of them still
        /// compiles; a new field must go into both methods at the same position.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentEventTypeId)]
        int Insert(
            string strCode,
            string strName,
            int nDefaultDuration,
            string strDefaultNote,
            bool bTimeless,
            bool bConflictWithCallCoverage,
            string strBackgroundColor,
            string strTextColor,
            int nTreatmentPlanId,
            int nCreationTriggerId,
            int nCheckInTriggerId,
            bool bDisabled,
            bool bSurgery,
            bool bConsult,
            int nApptType,
            bool nEmailNotification,
            int nEmailDocumentTemplateId,
            bool bPrintNotification,
            int nPrintDocumentTemplateId,
            string strDefaultPrinter,
            string strPrinterTray,
            bool bTextNotification,
            string strTextContents,
            int nEmailDays,
            int nTextDays,
            int nTextHours,
            DateTime dtTextFrom,
            DateTime dtTextTo,
            int nPrintDays,
            string strPrintPaper,
            int nPrintEnvelope,
            string strPrintEnvelopePrinter,
            string strPrintEnvelopeSource,
            string strPrintEnvelopePaper,
            int nTemplateId,
            bool printincludereturnaddress,
            bool bProcedure,
            int nSurveyCheckOutTemplateId,
            int eSurveyCheckOutTimePriorToSendType,
            int nSurveyCheckOutTimePriorToSendValue,
            string strEmailSubject,
            int nCancelTriggerId,
            int nNoShowTriggerId,
            bool bTelehealth,
            int nAppointmentCategoryId
        );

        /// <summary>
        /// The attribute names nEventTypeId, which is Update's first parameter; the remaining 45
        /// follow Insert's order.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        void Update(
            int nEventTypeId,
            string strCode,
            string strName,
            int nDefaultDuration,
            string strDefaultNote,
            bool bTimeless,
            bool bConflictWithCallCoverage,
            string strBackgroundColor,
            string strTextColor,
            int nTreatmentPlanId,
            int nCreationTriggerId,
            int nCheckInTriggerId,
            bool bDisabled,
            bool bSurgery,
            bool bConsult,
            int nApptType,
            bool nEmailNotification,
            int nEmailDocumentTemplateId,
            bool bPrintNotification,
            int nPrintDocumentTemplateId,
            string strDefaultPrinter,
            string strPrinterTray,
            bool bTextNotification,
            string strTextContents,
            int nEmailDays,
            int nTextDays,
            int nTextHours,
            DateTime dtTextFrom,
            DateTime dtTextTo,
            int nPrintDays,
            string strPrintPaper,
            int nPrintEnvelope,
            string strPrintEnvelopePrinter,
            string strPrintEnvelopeSource,
            string strPrintEnvelopePaper,
            int nTemplateId,
            bool printincludereturnaddress,
            bool bProcedure,
            int nSurveyCheckOutTemplateId,
            int eSurveyCheckOutTimePriorToSendType,
            int nSurveyCheckOutTimePriorToSendValue,
            string strEmailSubject,
            int nCancelTriggerId,
            int nNoShowTriggerId,
            bool bTelehealth,
            int nAppointmentCategoryId
        );

        /// <summary>
        /// Takes a list of event type ids, unlike the single-id Update.
        /// </summary>
        void UpdateSyncToMyApptNow(List<int> nTypeIds);
        /// <summary>
        /// Like the sync update, this takes a list of event type ids.
        /// </summary>
        void UpdateRequireCreditCard(List<int> nTypeIds);

        /// <summary>
        /// Changes email notification settings without an event type id. It also takes a
        /// refer-to-friend template id, which Insert and Update do not have.
        /// </summary>
        void UpdateEmailNotification
        (
            bool nEmailNotification,
            int nEmailDocumentTemplateId,
            int nEmailDays,
            int nReferToFriendEmailDocumentTemplateId
        );
        /// <summary>
        /// Sets a refer-to-friend template id for the given nEventType value.
        /// </summary>
        void UpdateReminderActionReferToFriendDocumentTemplateId
        (
            int nEventType,
            int ndocumentTemplateId
        );
        /// <summary>
        /// Takes the same text notification fields as Insert, but no id.
        /// </summary>
        void UpdateTextNotification
        (
            bool bTextNotification,
            string strTextContents,
            int nTextDays,
            int nTextHours,
            DateTime dtTextFrom,
            DateTime dtTextTo
       );
        /// <summary>
        /// Takes the same eleven print and envelope fields as Insert, but no id.
        /// </summary>
        void UpdatePrintNotification
        (
            bool bPrintNotification,
            int nPrintDocumentTemplateId,
            string strDefaultPrinter,
            string strPrinterTray,
            int nPrintDays,
            string strPrintPaper,
            int nPrintEnvelope,
            string strPrintEnvelopePrinter,
            string strPrintEnvelopeSource,
            string strPrintEnvelopePaper,
            bool printincludereturnaddress
        );
    }
}
