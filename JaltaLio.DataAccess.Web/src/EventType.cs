/*
 * Wraps the EventType web resource: each method packs its arguments into a name-to-value
 * dictionary and hands it to the inherited Client, with a resource path and an HTTP verb. Get
 * reads the whole set by the name "EventType". Insert posts a new record and returns the int the
 * call yields, Update puts a full record keyed by nEventTypeId, and the other Update methods put
 * smaller groups of fields to sub-paths under "EventType/". After each write, the "EventType"
 * cache entry is cleared when a cache client exists, and that is the same name Get reads by.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Holds no state of its own; every call goes through the Client inherited from
    /// DataAccessObject, so calls share only what that client shares.
    /// </summary>
    [TraceSource("JaltaLio.DataAccess.Web.EventType", "Auto Generated Web Access Class for table: EventType")]
    public class EventType : DataAccessObject, IEventType
    {
        #region "  Public Methods  "


        /// <summary>
        /// Returns the whole EventType set as one DataSet, with no filter argument; reading clears
        /// nothing.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("EventType");
        }


        /// <summary>
        /// Takes every field of a new event type except its id and sends them all in a single POST;
        /// the int Execute returns is handed back unchanged.
        /// </summary>
        public int Insert(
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
            int nAppointmentCategoryId)
        {
            // Each key repeats its parameter's name exactly, odd ones included (nEmailNotification
            // is a bool), and the keys, not the C# parameter names, are what the request carries;
            // a collection initializer calls Add, so a repeated key throws ArgumentException
            // before any request is made.
            var webParams = new Dictionary<string, object>
            {
                { "strCode", strCode },
			    { "strName", strName },
			    { "nDefaultDuration", nDefaultDuration },
			    { "strDefaultNote", strDefaultNote },
			    { "bTimeless", bTimeless },
			    { "bConflictWithCallCoverage", bConflictWithCallCoverage },
			    { "strBackgroundColor", strBackgroundColor },
			    { "strTextColor", strTextColor },
			    { "nTreatmentPlanId", nTreatmentPlanId },
			    { "nCreationTriggerId", nCreationTriggerId },
			    { "nCheckInTriggerId", nCheckInTriggerId },
			    { "bDisabled", bDisabled },
			    { "bSurgery", bSurgery },
			    { "bConsult", bConsult },
			    { "nApptType", nApptType },
			    { "nEmailNotification", nEmailNotification },
			    { "nEmailDocumentTemplateId", nEmailDocumentTemplateId },
			    { "bPrintNotification", bPrintNotification },
			    { "nPrintDocumentTemplateId", nPrintDocumentTemplateId },
			    { "strDefaultPrinter", strDefaultPrinter },
			    { "strPrinterTray", strPrinterTray },
			    { "bTextNotification", bTextNotification },
			    { "strTextContents", strTextContents },
			    { "nEmailDays", nEmailDays },
			    { "nTextDays", nTextDays },
			    { "nTextHours", nTextHours },
			    { "dtTextFrom", dtTextFrom },
			    { "dtTextTo", dtTextTo },
			    { "nPrintDays", nPrintDays },
			    { "strPrintPaper", strPrintPaper },
			    { "nPrintEnvelope", nPrintEnvelope },
			    { "strPrintEnvelopePrinter", strPrintEnvelopePrinter },
			    { "strPrintEnvelopeSource", strPrintEnvelopeSource },
			    { "strPrintEnvelopePaper", strPrintEnvelopePaper },
			    { "nTemplateId", nTemplateId },
			    { "printincludereturnaddress", printincludereturnaddress },
			    { "bProcedure", bProcedure },
			    { "nSurveyCheckOutTemplateId", nSurveyCheckOutTemplateId },
			    { "eSurveyCheckOutTimePriorToSendType", eSurveyCheckOutTimePriorToSendType },
			    { "nSurveyCheckOutTimePriorToSendValue", nSurveyCheckOutTimePriorToSendValue },
			    { "strEmailSubject", strEmailSubject },
			    { "nCancelTriggerId", nCancelTriggerId },
			    { "nNoShowTriggerId", nNoShowTriggerId },
                { "bTelehealth", bTelehealth },
                { "nAppointmentCategoryId", nAppointmentCategoryId }
            };

            // The POST runs before the cache is cleared; if Execute throws, ClearCache is never
            // reached and no id is returned.
            int nId = Client.Execute<int>("EventType", "POST", webParams);
            // This explicit null check does the same as the ?. form the other writes use: with no
            // cache client the write still goes through and nothing is cleared.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("EventType");
            return nId;
        }


        /// <summary>
        /// Sends the same fields as Insert plus nEventTypeId, in one PUT with no way to leave a
        /// field out, so a caller changing one value must still supply a value for every other
        /// field.
        /// </summary>
        public void Update(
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
            int nAppointmentCategoryId)
        {
            // Apart from nEventTypeId these keys match Insert's one for one; adding a field means
            // adding it to both signatures and both dictionaries.
            var webParams = new Dictionary<string, object>
            {
                { "nEventTypeId", nEventTypeId },
			    { "strCode", strCode },
			    { "strName", strName },
			    { "nDefaultDuration", nDefaultDuration },
			    { "strDefaultNote", strDefaultNote },
			    { "bTimeless", bTimeless },
			    { "bConflictWithCallCoverage", bConflictWithCallCoverage },
			    { "strBackgroundColor", strBackgroundColor },
			    { "strTextColor", strTextColor },
			    { "nTreatmentPlanId", nTreatmentPlanId },
			    { "nCreationTriggerId", nCreationTriggerId },
			    { "nCheckInTriggerId", nCheckInTriggerId },
			    { "bDisabled", bDisabled },
			    { "bSurgery", bSurgery },
			    { "bConsult", bConsult },
			    { "nApptType", nApptType },
			    { "nEmailNotification", nEmailNotification },
			    { "nEmailDocumentTemplateId", nEmailDocumentTemplateId },
			    { "bPrintNotification", bPrintNotification },
			    { "nPrintDocumentTemplateId", nPrintDocumentTemplateId },
			    { "strDefaultPrinter", strDefaultPrinter },
			    { "strPrinterTray", strPrinterTray },
			    { "bTextNotification", bTextNotification },
			    { "strTextContents", strTextContents },
			    { "nEmailDays", nEmailDays },
			    { "nTextDays", nTextDays },
			    { "nTextHours", nTextHours },
			    { "dtTextFrom", dtTextFrom },
			    { "dtTextTo", dtTextTo },
			    { "nPrintDays", nPrintDays },
			    { "strPrintPaper", strPrintPaper },
			    { "nPrintEnvelope", nPrintEnvelope },
			    { "strPrintEnvelopePrinter", strPrintEnvelopePrinter },
			    { "strPrintEnvelopeSource", strPrintEnvelopeSource },
			    { "strPrintEnvelopePaper", strPrintEnvelopePaper },
			    { "nTemplateId", nTemplateId },
			    { "printincludereturnaddress", printincludereturnaddress },
			    { "bProcedure", bProcedure },
			    { "nSurveyCheckOutTemplateId", nSurveyCheckOutTemplateId },
			    { "eSurveyCheckOutTimePriorToSendType", eSurveyCheckOutTimePriorToSendType },
			    { "nSurveyCheckOutTimePriorToSendValue", nSurveyCheckOutTimePriorToSendValue },
			    { "strEmailSubject", strEmailSubject },
			    { "nCancelTriggerId", nCancelTriggerId },
			    { "nNoShowTriggerId", nNoShowTriggerId },
                { "bTelehealth", bTelehealth },
                { "nAppointmentCategoryId", nAppointmentCategoryId }
            };

            // The non-generic Execute is used and nothing is read back, so success shows only as
            // the call not throwing.
            Client.Execute("EventType", "PUT", webParams);
            // Cleared only after the PUT returns, under the same name Get reads by.
            Client.CacheClient?.ClearCache("EventType");
        }


        /// <summary>
        /// Sends the whole list under the single key nTypeIds in one PUT; how the list is encoded
        /// is left to Client, and an empty list is still sent and the cache still cleared.
        /// </summary>
        public void UpdateSyncToMyApptNow(List<int> nTypeIds)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nTypeIds", nTypeIds }
            };

            Client.Execute("EventType/UpdateSyncToMyApptNow", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventType");
        }


        /// <summary>
        /// Same shape as UpdateSyncToMyApptNow; the two differ only in the path string.
        /// </summary>
        public void UpdateRequireCreditCard(List<int> nTypeIds)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nTypeIds", nTypeIds }
            };

            Client.Execute("EventType/UpdateRequireCreditCard", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventType");
        }


        /// <summary>
        /// Sends only the four email values, with no event type id in the request, and clears the
        /// same "EventType" name as the full Update.
        /// </summary>
        public void UpdateEmailNotification(
            bool nEmailNotification, 
            int nEmailDocumentTemplateId, 
            int nEmailDays, 
            int nReferToFriendEmailDocumentTemplateId
            )
        {
            // nReferToFriendEmailDocumentTemplateId appears only here and not in Insert or Update.
            var webParams = new Dictionary<string, object>
            {
                { "nEmailNotification", nEmailNotification },
                { "nEmailDocumentTemplateId", nEmailDocumentTemplateId },
                { "nEmailDays", nEmailDays },
                { "nReferToFriendEmailDocumentTemplateId", nReferToFriendEmailDocumentTemplateId }
            };

            Client.Execute("EventType/UpdateEmailNotification", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventType");
        }


        /// <summary>
        /// Pairs one event type number with one document template id; the key keeps its lowercase-d
        /// spelling, ndocumentTemplateId, and that spelling is what goes into the request.
        /// </summary>
        public void UpdateReminderActionReferToFriendDocumentTemplateId(int nEventType, int ndocumentTemplateId)
        {
            var webParams = new Dictionary<string, object>
            {
                { "nEventType", nEventType },
                { "ndocumentTemplateId", ndocumentTemplateId }
            };

            Client.Execute("EventType/UpdateReminderActionReferToFriendDocumentTemplateId", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventType");
        }


        /// <summary>
        /// Sends the six text fields that Insert and Update also carry, under the same key names,
        /// to a sub-path of its own.
        /// </summary>
        public void UpdateTextNotification(
			bool bTextNotification,
			string strTextContents,
			int nTextDays,
			int nTextHours,
			DateTime dtTextFrom,
			DateTime dtTextTo)
        {
            // The trailing comma after the last entry is allowed in a C# collection initializer
            // and adds nothing.
            var webParams = new Dictionary<string, object>
            {
                { "bTextNotification", bTextNotification },
			    { "strTextContents", strTextContents },
			    { "nTextDays", nTextDays },
			    { "nTextHours", nTextHours },
			    { "dtTextFrom", dtTextFrom },
			    { "dtTextTo", dtTextTo },
            };

            Client.Execute("EventType/UpdateTextNotification", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventType");
        }


        /// <summary>
        /// Sends the eleven print fields under the same key names as Insert and Update, including
        /// the all-lowercase printincludereturnaddress.
        /// </summary>
        public void UpdatePrintNotification(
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
			bool printincludereturnaddress)
        {
            var webParams = new Dictionary<string, object>
            {
                { "bPrintNotification", bPrintNotification },
			    { "nPrintDocumentTemplateId", nPrintDocumentTemplateId },
			    { "strDefaultPrinter", strDefaultPrinter },
			    { "strPrinterTray", strPrinterTray },
			    { "nPrintDays", nPrintDays },
			    { "strPrintPaper", strPrintPaper },
			    { "nPrintEnvelope", nPrintEnvelope },
			    { "strPrintEnvelopePrinter", strPrintEnvelopePrinter },
			    { "strPrintEnvelopeSource", strPrintEnvelopeSource },
			    { "strPrintEnvelopePaper", strPrintEnvelopePaper },
			    { "printincludereturnaddress", printincludereturnaddress }
            };

            // As with the other partial updates, no event type id is sent, only the print values.
            Client.Execute("EventType/UpdatePrintNotification", "PUT", webParams);
            Client.CacheClient?.ClearCache("EventType");
        }
        
        #endregion
    }
}
