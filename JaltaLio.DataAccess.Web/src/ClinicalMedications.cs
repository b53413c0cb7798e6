/*
 * Reads and writes a patient's medication list, built like the other clinical accessors. Each
 * method fills a dictionary with keys named after its parameters and passes it, with a path and an
 * HTTP verb, to Client. Two reads return DataSets, GetById returns a DataRow, the inserts return
 * an int, and the updates and delete return nothing. Insert and InsertInfo each have two overloads
 * that differ only by a trailing strDrugDBTypeId, and each overload posts to its own numbered
 * path, so the argument count decides which endpoint is hit. Narrow updates such as UpdateActive
 * and UpdateRxNormCode change one field without resending the full record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalMedications : DataAccessObject, IClinicalMedications
    {
        /// <summary>
        /// The optional flag is sent even when left at its false default, so the service always
        /// receives both keys.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, bool bGetDataForMainWindowIcons = false)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("bGetDataForMainWindowIcons", bGetDataForMainWindowIcons);

            return Client.GetDataSet("ClinicalMedications/GetByPatientForListView", "GET", parameters);
        }
        /// <summary>
        /// bActiveOnly defaults to false and is sent either way. This read uses the GetByPatientId
        /// path rather than the list-view one.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bActiveOnly = false)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("bActiveOnly", bActiveOnly);

            return Client.GetDataSet("ClinicalMedications/GetByPatientId", "GET", parameters);
        }
        /// <summary>
        /// Only the medication id is sent; no patient id.
        /// </summary>
        public DataRow GetById(int nCMedicationID)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nCMedicationID", nCMedicationID);

            return Client.GetDataRow("ClinicalMedications", "GET", parameters );
        }
        /// <summary>
        /// This twelve-argument form posts to InsertInfo. The thirteen-argument overload further
        /// down adds strDrugDBTypeId and posts to InsertInfo2 instead. Neither form carries the
        /// clinical reminder keys that Insert sends.
        /// </summary>
        public int InsertInfo(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("dtEntryDate", dtEntryDate);
            parameters.Add("bActive", bActive);
            parameters.Add("strMedication", strMedication);
            parameters.Add("strInstructions", strInstructions);
            parameters.Add("strAdditionalInstructions", strAdditionalInstructions);
            parameters.Add("strPrescriber", strPrescriber);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nDrugId", nDrugId);
            parameters.Add("bAdministeredInOffice", bAdministeredInOffice);
            parameters.Add("strNDC", strNDC);
            parameters.Add("strRxNormCode", strRxNormCode);

            return Client.Execute<int>("ClinicalMedications/InsertInfo", "POST", parameters);
        }
        /// <summary>
        /// This eighteen-argument form sends the InsertInfo fields plus six clinical reminder keys,
        /// posted to Insert2. One more trailing string selects the Insert3 overload instead, so a
        /// call with one argument more or fewer reaches a different endpoint.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("dtEntryDate", dtEntryDate);
            parameters.Add("bActive", bActive);
            parameters.Add("strMedication", strMedication);
            parameters.Add("strInstructions", strInstructions);
            parameters.Add("strAdditionalInstructions", strAdditionalInstructions);
            parameters.Add("strPrescriber", strPrescriber);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nDrugId", nDrugId);
            parameters.Add("bAdministeredInOffice", bAdministeredInOffice);
            parameters.Add("strNDC", strNDC);
            parameters.Add("strRxNormCode", strRxNormCode);
            // The reminder keys are added unconditionally. bClinicalReminderChanged travels
            // alongside them, and the other reminder values are sent whatever its value is.
            parameters.Add("bClinicalReminderChanged", bClinicalReminderChanged);
            parameters.Add("nPatientClinicalReminderId", nPatientClinicalReminderId);
            parameters.Add("dateClinicalReminderDueDate", dateClinicalReminderDueDate);
            parameters.Add("nClinicalReminderUserId", nClinicalReminderUserId);
            parameters.Add("strClinicalReminderSummary", strClinicalReminderSummary);
            parameters.Add("strStatus", strStatus);

            return Client.Execute<int>("ClinicalMedications/Insert2", "POST", parameters);
        }
        /// <summary>
        /// Posts only the patient id to InsertNoneIndicated and returns the int it yields.
        /// </summary>
        public int InsertNoneIndicated(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            return Client.Execute<int>("ClinicalMedications/InsertNoneIndicated", "POST", parameters);
        }
        /// <summary>
        /// Same shape as InsertNoneIndicated, on the InsertUpToDate path. The matching
        /// UpdateUpToDate below takes the medication id and an entry date as well.
        /// </summary>
        public int InsertUpToDate(int nPatientId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);

            return Client.Execute<int>("ClinicalMedications/InsertUpToDate", "POST", parameters);
        }
        /// <summary>
        /// Full update by PUT on the bare path, with patient id before medication id in the
        /// argument list. Unlike both Insert forms, it sends no strRxNormCode and no
        /// strDrugDBTypeId key; the RxNorm code is changed through UpdateRxNormCode.
        /// </summary>
        public void Update(int nPatientId, int nCMedicationID, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            var parameters = new Dictionary<string, object>();
            // nCMedicationID is added before nPatientId, the reverse of the argument order. Only
            // the key names tie each value to its meaning.
            parameters.Add("nCMedicationID", nCMedicationID);
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("dtEntryDate", dtEntryDate);
            parameters.Add("bActive", bActive);
            parameters.Add("strMedication", strMedication);
            parameters.Add("strInstructions", strInstructions);
            parameters.Add("strAdditionalInstructions", strAdditionalInstructions);
            parameters.Add("strPrescriber", strPrescriber);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nDrugId", nDrugId);
            parameters.Add("bAdministeredInOffice", bAdministeredInOffice);
            parameters.Add("strNDC", strNDC);
            parameters.Add("bClinicalReminderChanged", bClinicalReminderChanged);
            parameters.Add("nPatientClinicalReminderId", nPatientClinicalReminderId);
            parameters.Add("dateClinicalReminderDueDate", dateClinicalReminderDueDate);
            parameters.Add("nClinicalReminderUserId", nClinicalReminderUserId);
            parameters.Add("strClinicalReminderSummary", strClinicalReminderSummary);
            parameters.Add("strStatus", strStatus);

            Client.Execute("ClinicalMedications", "PUT", parameters);
        }
        /// <summary>
        /// Changes only the bActive flag via PUT on UpdateActive. The key is spelled nCMedicationId
        /// with a lowercase d, unlike most methods here. Dictionary keys compare case-sensitively
        /// by default, so editing that spelling changes the key the service receives.
        /// </summary>
        public void UpdateActive(int nPatientId, int nCMedicationId, bool bActive)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMedicationId", nCMedicationId);
            parameters.Add("bActive", bActive);

            Client.Execute("ClinicalMedications/UpdateActive", "PUT", parameters);
        }
        /// <summary>
        /// Sends only the RxNorm code with the two ids, using the same nCMedicationId spelling as
        /// UpdateActive.
        /// </summary>
        public void UpdateRxNormCode(int nPatientId, int nCMedicationId, string strRxNormCode)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMedicationId", nCMedicationId);
            parameters.Add("strRxNormCode", strRxNormCode);

            Client.Execute("ClinicalMedications/UpdateRxNormCode", "PUT", parameters);
        }
        /// <summary>
        /// Sends the two ids and an entry date to UpdateNoneIndicated; no medication text is
        /// included.
        /// </summary>
        public void UpdateNoneIndicated(int nPatientId, int nCMedicationID, DateTime dtEntryDate)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMedicationID", nCMedicationID);
            parameters.Add("dtEntryDate", dtEntryDate);

            Client.Execute("ClinicalMedications/UpdateNoneIndicated", "PUT", parameters);
        }
        /// <summary>
        /// Same three keys as UpdateNoneIndicated, sent to the UpdateUpToDate path.
        /// </summary>
        public void UpdateUpToDate(int nPatientId, int nCMedicationID, DateTime dtEntryDate)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMedicationID", nCMedicationID);
            parameters.Add("dtEntryDate", dtEntryDate);

            Client.Execute("ClinicalMedications/UpdateUpToDate", "PUT", parameters);
        }
        /// <summary>
        /// Delete and restore share one DELETE call. bRestore is sent in every request and defaults
        /// to false, so a plain Delete(p, m) sends bRestore as false.
        /// </summary>
        public void Delete(int nPatientId, int nCMedicationID, bool bRestore = false)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("nCMedicationID", nCMedicationID);
            parameters.Add("bRestore", bRestore);

            Client.Execute("ClinicalMedications", "DELETE", parameters);
        }
        /// <summary>
        /// Thirteen-argument overload of InsertInfo; the extra strDrugDBTypeId routes the call to
        /// InsertInfo2.
        /// </summary>
        public int InsertInfo(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode, string strDrugDBTypeId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("dtEntryDate", dtEntryDate);
            parameters.Add("bActive", bActive);
            parameters.Add("strMedication", strMedication);
            parameters.Add("strInstructions", strInstructions);
            parameters.Add("strAdditionalInstructions", strAdditionalInstructions);
            parameters.Add("strPrescriber", strPrescriber);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nDrugId", nDrugId);
            parameters.Add("bAdministeredInOffice", bAdministeredInOffice);
            parameters.Add("strNDC", strNDC);
            parameters.Add("strRxNormCode", strRxNormCode);
            parameters.Add("strDrugDBTypeId", strDrugDBTypeId);

            return Client.Execute<int>("ClinicalMedications/InsertInfo2", "POST", parameters);
        }
        /// <summary>
        /// Nineteen-argument overload of Insert. It sends every key of the eighteen-argument form
        /// plus strDrugDBTypeId, to Insert3.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntryDate, bool bActive, string strMedication, string strInstructions, string strAdditionalInstructions, string strPrescriber, int nProviderId, int nDrugId, bool bAdministeredInOffice, string strNDC, string strRxNormCode, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus, string strDrugDBTypeId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("dtEntryDate", dtEntryDate);
            parameters.Add("bActive", bActive);
            parameters.Add("strMedication", strMedication);
            parameters.Add("strInstructions", strInstructions);
            parameters.Add("strAdditionalInstructions", strAdditionalInstructions);
            parameters.Add("strPrescriber", strPrescriber);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nDrugId", nDrugId);
            parameters.Add("bAdministeredInOffice", bAdministeredInOffice);
            parameters.Add("strNDC", strNDC);
            parameters.Add("strRxNormCode", strRxNormCode);
            parameters.Add("bClinicalReminderChanged", bClinicalReminderChanged);
            parameters.Add("nPatientClinicalReminderId", nPatientClinicalReminderId);
            parameters.Add("dateClinicalReminderDueDate", dateClinicalReminderDueDate);
            parameters.Add("nClinicalReminderUserId", nClinicalReminderUserId);
            parameters.Add("strClinicalReminderSummary", strClinicalReminderSummary);
            parameters.Add("strStatus", strStatus);
            parameters.Add("strDrugDBTypeId", strDrugDBTypeId);

            return Client.Execute<int>("ClinicalMedications/Insert3", "POST", parameters);
        }
    }
}
