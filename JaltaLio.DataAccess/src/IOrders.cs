/*
 * Declares order storage. It covers updating send details and requisition text and reading an
 * order or a patient's last order id. It also reads data for the requisition control and for
 * building a changed RTF, and declares two inserts. Both inserts take parallel arrays, one element
 * per service or per diagnosis, so arrays for the same item must line up by index.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace JaltaLio.DataAccess
{
    public interface IOrders : IDataAccessObject
    {
        /// <summary>
        /// Stores the destination together with HL7 file content and its message control id.
        /// </summary>
        void Update(int nOrderId, string strSentTo, string strHl7FileContent, string strHl7MessageControlId);
        void UpdateOrderRequisition(int nOrderId, string strRequistion);
        System.Data.DataRow GetById(int nOrderId);
        int GetLastIdByPatientId(int nPatientId);
        /// <summary>
        /// Takes a list of order template ids, despite the singular parameter name.
        /// </summary>
        System.Data.DataSet GetForOrderRequisitionControl(int nPatientId, List<int> nOrderTemplateId);
        System.Data.DataSet GetForCreateChangedRTF(int nOrderId, int nDocumentTemplateId);
        /// <summary>
        /// Takes the diagnosis arrays first, then the service arrays. Index i of strServiceName,
        /// nServiceID, dtDeadline, bActive and the reminder arrays describes the same service. For
        /// example, with two services, element 1 of each service array belongs to the second
        /// service.
        /// </summary>
        int InsertFileOrderAsCompleted(int nPatientId, int nOrderTemplateID, DateTime dtOrder, int nProviderId, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, string strComments, int iServiceFacility, string[] strDiagCode, string[] strDiagCodeDescription, int[] nDiagCodeIcdVersion, string[] strServiceName, string[] strServiceDetails, int[] nResultTimeUnits, int[] nResultTimeType, int[] nServiceID, DateTime[] dtDeadline, int[] nLoincId, string[] strInstructions, string[] strIndications, bool[] bActive, DateTime[] dtCReminder, int[] nCReminderUserId, string[] strCommentsCReminders);
        /// <summary>
        /// Adds billing, insurance, specimen, histology and microbiology fields. It takes the
        /// service arrays before the diagnosis arrays, the reverse of InsertFileOrderAsCompleted,
        /// and ends with per-item arrays such as strSite, strType and strRuleOut.
        /// </summary>
        int InsertSaveOrder(int nPatientId, int nOrderTemplateID, DateTime dtOrder, int nProviderId, int iBillType, int iSpecimensNumber, int iReferringProviderId, DateTime dtCollectionDate, int iPrimaryInsuranceId, int iSecondaryInsuranceId, bool bIncludeInsuranceCardCopy, int iSpecimenForId, string strSpecimenForOther, string strClinicalData, int nHospitalPatientStatus, int nHistologyClinicalPhotoAttached, string strHistologySite, bool bMicrobiologyAerobicBacterial, bool bMicrobiologyFungus, bool bMicrobiologyViral, string strMicrobiologyOther, int nInterface, bool bSecondaryInsuranceInformationAttached, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, string strComments, int iServiceFacility, string[] strServiceName, string[] strServiceDetails, int[] nResultTimeUnits, int[] nResultTimeType, int[] nServiceID, DateTime[] dtDeadline, int[] nLoincId, string[] strInstructions, string[] strIndications, bool[] bActive, DateTime[] dtCReminder, int[] nCReminderUserId, string[] strCommentsCReminders, string[] strDiagCode, string[] strDiagCodeDescription, int[] nDiagCodeIcdVersion, string[] strTypeSite, string[] strRuleOut, string[] strReadMargins, string[] strSite, string[] strType, string[] strClinicalDiagnosisAndHistory, string[] strSignsAndSymptoms);
    }
}
