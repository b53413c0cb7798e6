/*
 * Sends create, update, delete and lookup requests for a patient's pre-certifications through
 * Client, with one dictionary of named arguments per call. Insert posts the header fields plus
 * import options and returns the int from Client.Execute<int>. Update puts a different field set
 * to the same route, so the two argument lists are not interchangeable. UpdateDiagnosis writes one
 * diagnosis slot, chosen by index, to its own sub-route, while the list-view, combo-box, diagnosis
 * and selection lookups read back DataSets or a DataRow. No fields are held, so each call stands
 * alone.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Web
{
    public class PatientPreCertifications : DataAccessObject, IPatientPreCertifications
    {
        #region IPatientPreCertifications Members

        public int Insert(int nPatientId, string strName, System.DateTime dtDate, int nStatus, bool bInPatient, bool bOBS23hrs, bool bOutPatient, string strInsurance, string strReason, string strLengthTime, string strPreviousAttempts, string strComments, int nPatientInsuranceId, int nPatientTreatmentPlanid, bool bImportDiagnosis, bool bImportProcedures, System.DateTime dtImportStartDate, System.DateTime dtImportEndDate)
        {
            // Key strings reach Client exactly as written, and their casing differs between
            // methods. Insert sends bInPatient, nStatus and nPatientTreatmentPlanid, while Update
            // sends bInpatient and intStatus, so editing a key changes the name the request
            // carries. The import flags travel with dtImportStartDate and dtImportEndDate, and
            // nothing here checks that the start precedes the end.
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId },{ "strName", strName },{ "dtDate", dtDate },{ "nStatus", nStatus },{ "bInPatient", bInPatient },{ "bOBS23hrs", bOBS23hrs },{ "bOutPatient", bOutPatient },{ "strInsurance", strInsurance },{ "strReason", strReason },{ "strLengthTime", strLengthTime },{ "strPreviousAttempts", strPreviousAttempts },{ "strComments", strComments },{ "nPatientInsuranceId", nPatientInsuranceId },{ "nPatientTreatmentPlanid", nPatientTreatmentPlanid },{ "bImportDiagnosis", bImportDiagnosis },{ "bImportProcedures", bImportProcedures },{ "dtImportStartDate", dtImportStartDate },{ "dtImportEndDate", dtImportEndDate } };
            // The generic Execute<int> gives this POST its int result, which is returned to the
            // caller unchanged.
            return Client.Execute<int>("PatientPreCertifications", "POST", dic);
        }

        public void Update(int nPreCertificationID, int nPatientId, string strName, System.DateTime dtDate, int intStatus, int intFacility, bool bInpatient, bool bOBS23hrs, bool bOutPatient, string strInsurance, string strPhone, string strReason, string strLengthTime, string strPreviousAttempts, string strComments, int nProviderID, string strAuthorization, string strReferralNumber, int nPatientTreatmentPlanid)
        {
            // Update carries fields that Insert lacks: intFacility, strPhone, nProviderID,
            // strAuthorization and strReferralNumber. It drops the import flags and dates, and it
            // sends both the pre-certification id and the patient id.
            var dic = new Dictionary<string, object> { { "nPreCertificationID", nPreCertificationID },{ "nPatientId", nPatientId },{ "strName", strName },{ "dtDate", dtDate },{ "intStatus", intStatus },{ "intFacility", intFacility },{ "bInpatient", bInpatient },{ "bOBS23hrs", bOBS23hrs },{ "bOutPatient", bOutPatient },{ "strInsurance", strInsurance },{ "strPhone", strPhone },{ "strReason", strReason },{ "strLengthTime", strLengthTime },{ "strPreviousAttempts", strPreviousAttempts },{ "strComments", strComments },{ "nProviderID", nProviderID },{ "strAuthorization", strAuthorization },{ "strReferralNumber", strReferralNumber },{ "nPatientTreatmentPlanid", nPatientTreatmentPlanid } };
            Client.Execute("PatientPreCertifications", "PUT", dic);
        }

        public void UpdateDiagnosis(int nPatientPreCertificationId, int nDiagIndex, string strDiagCode, string strDescription, int nIcdVersion)
        {
            // nDiagIndex and nIcdVersion are forwarded as given, with no range check in this
            // method.
            var dic = new Dictionary<string, object> { { "nPatientPreCertificationId", nPatientPreCertificationId },{ "nDiagIndex", nDiagIndex },{ "strDiagCode", strDiagCode },{ "strDescription", strDescription },{ "nIcdVersion", nIcdVersion } };
            Client.Execute("PatientPreCertifications/UpdateDiagnosis", "PUT", dic);
        }

        public void Delete(int nPreCertificationId, int nPatientId)
        {
            // Delete sends the patient id alongside the pre-certification id, so callers must
            // supply both.
            var dic = new Dictionary<string, object> { { "nPreCertificationId", nPreCertificationId },{ "nPatientId", nPatientId } };
            Client.Execute("PatientPreCertifications", "DELETE", dic);
        }

        public DataSet GetByPatientForListView(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            return Client.GetDataSet("PatientPreCertifications/GetByPatientForListView", "GET", dic);
        }

        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            return Client.GetDataSet("PatientPreCertifications/GetByPatientForComboBox", "GET", dic);
        }

        public DataRow GetDiagnosis(int nPatientPreCertificationId)
        {
            var dic = new Dictionary<string, object> { { "nPatientPreCertificationId", nPatientPreCertificationId } };
            return Client.GetDataRow("PatientPreCertifications/GetDiagnosis", "GET", dic);
        }

        public DataSet GetForSelectionById(int nPatientPreCertificationId, int nPatientId)
        {
            // Unlike the single-id lookups, this one sends both the pre-certification id and the
            // patient id.
            var dic = new Dictionary<string, object>{{ "nPatientPreCertificationId", nPatientPreCertificationId },
                                                     { "nPatientId", nPatientId}
                                                    };
                        

            return Client.GetDataSet("PatientPreCertifications/GetForSelectionById", "GET", dic);
            
        }

        #endregion
    }
}
