/*
 * Forwards order reads and writes to a web service through the Client inherited from
 * DataAccessObject. Each method packs its arguments into a Dictionary whose keys are the service's
 * parameter names, then makes a single Client call. Execute is used for writes with no result,
 * Execute<int> when an id or count comes back, GetDataRow for one row and GetDataSet for tables.
 * Update and GetById share the bare "Orders" route (nameof(Orders)) and differ only by verb, while
 * the other methods append "/ActionName" to it. The class keeps no state of its own between calls,
 * so the methods can be called in any order.
 */
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Web-service access for orders. None of these methods clear any cache.
    /// </summary>
    public class Orders : DataAccessObject, IOrders {
        /// <summary>
        /// Records where the order was sent, along with its HL7 content and message control id.
        /// </summary>
        public void Update(int nOrderId, string strSentTo, string strHl7FileContent, string strHl7MessageControlId) {
            // Every value is stored as an object under its key. A null string stays a null entry
            // in the dictionary and is not turned into an empty string.
            var parameters = new Dictionary<string, object> { { "nOrderId", nOrderId },
                                                               { "strSentTo", strSentTo},
                                                               { "strHl7FileContent", strHl7FileContent},
                                                               { "strHl7MessageControlId", strHl7MessageControlId}
            };
            // PUT on the bare "Orders" route. GetById sends GET to the same route, so the verb
            // alone decides which operation runs. There is no try block here, so an exception
            // thrown by Execute propagates to the caller.
            Client.Execute($"{nameof(Orders)}", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Sends the parameter under the key "strRequisition", whose spelling differs from the C#
        /// name strRequistion. The key is what the service sees.
        /// </summary>
        public void UpdateOrderRequisition(int nOrderId, string strRequistion) {
            // The id goes in as an int and the requisition text as a string, each under its own
            // key.
            var parameters = new Dictionary<string, object> { { "nOrderId", nOrderId },
                                                               { "strRequisition", strRequistion } };
            // Any exception from the call is caught and not rethrown, so the caller gets no signal
            // that the update failed.
            try {
                // The request goes to "Orders/UpdateOrderRequisition" with POST, while Update uses
                // PUT on the bare route. To move this call elsewhere, both the suffix and the verb
                // have to change together.
                Client.Execute($"{nameof(Orders)}/UpdateOrderRequisition", HttpMethods.POST, parameters);
            } catch (Exception ex) {
                string exceptionMsg = ex.Message;
            }
        }

        /// <summary>
        /// Returns a single DataRow.
        /// </summary>
        public DataRow GetById(int nOrderId) {
            // nOrderId is the only key sent, so the service finds the row by that id alone.
            var parameters = new Dictionary<string, object> { { "nOrderId", nOrderId } };

            // The row from GetDataRow is returned as it is, with no null or column check. Any
            // handling of a missing order falls to the caller.
            return Client.GetDataRow($"{nameof(Orders)}", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// The service chooses which id counts as last; this method only forwards the patient id.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId) {
            // Only the patient id is sent. The order id that comes back depends entirely on the
            // service.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            // GET to "Orders/GetLastIdByPatientId", and the int from Execute<int> is returned
            // without adjustment.
            return Client.Execute<int>($"{nameof(Orders)}/GetLastIdByPatientId", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Sent as POST even though it reads data, so the list of template ids travels in the
        /// request body.
        /// </summary>
        public DataSet GetForOrderRequisitionControl(int nPatientId, List<int> nOrderTemplateId) {
            // nOrderTemplateId is a List<int> stored as one dictionary value, so the whole list
            // travels as a single parameter. A null list goes through as null, and an empty list
            // is sent as it is.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId },
                                                               { "nOrderTemplateId", nOrderTemplateId}};

            // GetDataSet is called with POST, unlike the GET reads in this class. The DataSet
            // comes back exactly as the client builds it.
            return Client.GetDataSet($"{nameof(Orders)}/GetForOrderRequisitionControl", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Reads the data for one order and one document template from
        /// "Orders/GetForCreateChangedRTF" with GET. Both ids are sent unchanged and the DataSet is
        /// returned without inspection.
        /// </summary>
        public DataSet GetForCreateChangedRTF(int nOrderId, int nDocumentTemplateId) {
            // Both ints go in under their own names. Neither is checked for zero or negative
            // values before sending.
            var parameters = new Dictionary<string, object> { { "nOrderId", nOrderId }, { "nDocumentTemplateId", nDocumentTemplateId } };
            // Uses GET, because the two scalar ids need no request body.
            return Client.GetDataSet($"{nameof(Orders)}/GetForCreateChangedRTF", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// The array parameters are parallel lists, such as services, diagnoses and reminders. Any
        /// pairing of entries by index is left to the service, because lengths are not checked
        /// here. Returns the int from the service.
        /// </summary>
        public int InsertFileOrderAsCompleted(int nPatientId, int nOrderTemplateID, DateTime dtOrder, int nProviderId, string strName,
                                              string strCity, string strLocation, string strAddress, string strPhone, string strFax,
                                              string strComments, int iServiceFacility, string[] strDiagCode,
                                              string[] strDiagCodeDescription, int[] nDiagCodeIcdVersion, string[] strServiceName,
                                              string[] strServiceDetails, int[] nResultTimeUnits, int[] nResultTimeType, int[] nServiceID,
                                              DateTime[] dtDeadline, int[] nLoincId, string[] strInstructions, string[] strIndications,
                                              bool[] bActive, DateTime[] dtCReminder, int[] nCReminderUserId,
                                              string[] strCommentsCReminders) {
            // Single-value fields come first, followed by the diagnosis arrays and then the
            // per-service arrays. Key names must match the service exactly.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId },
                                                               { "nOrderTemplateID", nOrderTemplateID },
                                                               { "dtOrder", dtOrder },
                                                               { "nProviderId", nProviderId},
                                                               { "strName", strName },
                                                               { "strCity", strCity },
                                                               { "strLocation", strLocation },
                                                               { "strAddress", strAddress },
                                                               { "strPhone", strPhone },
                                                               { "strFax", strFax},
                                                               { "strComments", strComments },
                                                               { "iServiceFacility", iServiceFacility },
                                                               { "strDiagCode", strDiagCode },
                                                               { "strDiagCodeDescription", strDiagCodeDescription},
                                                               { "nDiagCodeIcdVersion", nDiagCodeIcdVersion },
                                                               { "strServiceName", strServiceName },
                                                               { "strServiceDetails", strServiceDetails },
                                                               { "nResultTimeUnits",  nResultTimeUnits },
                                                               { "nResultTimeType", nResultTimeType },
                                                               { "nServiceID", nServiceID },
                                                               { "dtDeadline", dtDeadline },
                                                               { "nLoincId", nLoincId },
                                                               { "strInstructions", strInstructions},
                                                               { "strIndications",  strIndications },
                                                               { "bActive", bActive },
                                                               { "dtCReminder", dtCReminder },
                                                               { "nCReminderUserId", nCReminderUserId },
                                                               { "strCommentsCReminders", strCommentsCReminders}};

            // POST to "Orders/InsertFileOrderAsCompleted", and the int returned by the service is
            // passed back unchanged. Each key in the initializer above stays as written.
            // "nOrderTemplateID" here is spelled with a capital ID, while
            // GetForOrderRequisitionControl sends "nOrderTemplateId". A collection initializer
            // calls Add, so a new field whose key is already present throws ArgumentException
            // before any request is made.
            return Client.Execute<int>($"{nameof(Orders)}/InsertFileOrderAsCompleted", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Saves a full lab order with billing, specimen, microbiology and histology fields and the
        /// parallel per-service and per-diagnosis arrays. Array lengths are not checked here.
        /// </summary>
        public int InsertSaveOrder(int nPatientId, int nOrderTemplateID, DateTime dtOrder, int nProviderId, int iBillType,
                                   int iSpecimensNumber, int iReferringProviderId, DateTime dtCollectionDate, int iPrimaryInsuranceId,
                                   int iSecondaryInsuranceId, bool bIncludeInsuranceCardCopy, int iSpecimenForId,
                                   string strSpecimenForOther, string strClinicalData, int nHospitalPatientStatus,
                                   int nHistologyClinicalPhotoAttached, string strHistologySite, bool bMicrobiologyAerobicBacterial,
                                   bool bMicrobiologyFungus, bool bMicrobiologyViral, string strMicrobiologyOther, int nInterface,
                                   bool bSecondaryInsuranceInformationAttached, string strName, string strCity, string strLocation,
                                   string strAddress, string strPhone, string strFax, string strComments, int iServiceFacility,
                                   string[] strServiceName, string[] strServiceDetails, int[] nResultTimeUnits, int[] nResultTimeType,
                                   int[] nServiceID, DateTime[] dtDeadline, int[] nLoincId, string[] strInstructions,
                                   string[] strIndications, bool[] bActive, DateTime[] dtCReminder, int[] nCReminderUserId,
                                   string[] strCommentsCReminders, string[] strDiagCode, string[] strDiagCodeDescription,
                                   int[] nDiagCodeIcdVersion, string[] strTypeSite, string[] strRuleOut, string[] strReadMargins,
                                   string[] strSite, string[] strType, string[] strClinicalDiagnosisAndHistory, string[] strSignsAndSymptoms) {
            // Every argument is forwarded under its own name. Null arrays go through as null
            // rather than being replaced with empty ones.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId },
                                                               { "nOrderTemplateID", nOrderTemplateID },
                                                               { "dtOrder", dtOrder },
                                                               { "nProviderId", nProviderId},
                                                               { "iBillType", iBillType},
                                                               { "iSpecimensNumber", iSpecimensNumber },
                                                               { "iReferringProviderId", iReferringProviderId },
                                                               { "dtCollectionDate", dtCollectionDate },
                                                               { "iPrimaryInsuranceId", iPrimaryInsuranceId },
                                                               { "iSecondaryInsuranceId", iSecondaryInsuranceId},
                                                               { "bIncludeInsuranceCardCopy", bIncludeInsuranceCardCopy },
                                                               { "iSpecimenForId", iSpecimenForId },
                                                               { "strSpecimenForOther", strSpecimenForOther },
                                                               { "strClinicalData", strClinicalData},
                                                               { "nHospitalPatientStatus",  nHospitalPatientStatus },
                                                               { "nHistologyClinicalPhotoAttached", nHistologyClinicalPhotoAttached},
                                                               { "strHistologySite", strHistologySite },
                                                               { "bMicrobiologyAerobicBacterial",  bMicrobiologyAerobicBacterial },
                                                               { "bMicrobiologyFungus", bMicrobiologyFungus },
                                                               { "bMicrobiologyViral", bMicrobiologyViral },
                                                               { "strMicrobiologyOther", strMicrobiologyOther },
                                                               { "nInterface", nInterface },
                                                               { "bSecondaryInsuranceInformationAttached", bSecondaryInsuranceInformationAttached },
                                                               { "strName", strName},
                                                               { "strCity", strCity },
                                                               { "strLocation", strLocation },
                                                               { "strAddress", strAddress },
                                                               { "strPhone", strPhone },
                                                               { "strFax", strFax},
                                                               { "strComments", strComments },
                                                               { "iServiceFacility", iServiceFacility },
                                                               { "strServiceName", strServiceName },
                                                               { "strServiceDetails", strServiceDetails },
                                                               { "nResultTimeUnits",  nResultTimeUnits },
                                                               { "nResultTimeType", nResultTimeType },
                                                               { "nServiceID", nServiceID },
                                                               { "dtDeadline", dtDeadline },
                                                               { "nLoincId", nLoincId },
                                                               { "strInstructions", strInstructions},
                                                               { "strIndications",  strIndications },
                                                               { "bActive", bActive },
                                                               { "dtCReminder", dtCReminder },
                                                               { "nCReminderUserId", nCReminderUserId },
                                                               { "strCommentsCReminders", strCommentsCReminders},
                                                               { "strDiagCode", strDiagCode },
                                                               { "strDiagCodeDescription", strDiagCodeDescription},
                                                               { "nDiagCodeIcdVersion", nDiagCodeIcdVersion },
                                                               { "strTypeSite",  strTypeSite },
                                                               { "strRuleOut", strRuleOut },
                                                               { "strReadMargins", strReadMargins },
                                                               { "strSite", strSite},
                                                               { "strType", strType },
                                                               { "strClinicalDiagnosisAndHistory", strClinicalDiagnosisAndHistory },
                                                               { "strSignsAndSymptoms",  strSignsAndSymptoms }};

            // POST to "Orders/InsertSaveOrder", and the service's int is returned unchanged. This
            // call shares the scalar address and contact keys and the per-service and diagnosis
            // array keys with InsertFileOrderAsCompleted, so renaming a shared key means changing
            // it in both places. As in that method, a repeated key in the initializer throws
            // ArgumentException before the request is sent.
            return Client.Execute<int>($"{nameof(Orders)}/InsertSaveOrder", HttpMethods.POST, parameters);
        }
    }
}
