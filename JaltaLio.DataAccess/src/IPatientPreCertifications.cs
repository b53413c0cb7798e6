/*
 * Declares the data access for a patient's pre-certification records. It covers creating, updating
 * and deleting a record, writing numbered diagnosis entries on it, and reading records back as
 * DataSets or DataRows for list views, combo boxes and selection. Write members carry tracing
 * attributes that name which parameter supplies the current patient or pre-certification id.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientPreCertifications : IDataAccessObject
    //! \endcond
    {
        /// <summary>
        /// Insert returns an int and uses TracingParameterSet for the pre-certification id instead
        /// of a Replace, because none of its parameters is a pre-certification id.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientPreCertificationId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, string strName, DateTime dtDate, int nStatus, bool bInPatient, bool bOBS23hrs, bool bOutPatient, string strInsurance, string strReason, string strLengthTime, string strPreviousAttempts, string strComments, int nPatientInsuranceId, int nPatientTreatmentPlanid, bool bImportDiagnosis, bool bImportProcedures, DateTime dtImportStartDate, DateTime dtImportEndDate);

        /// <summary>
        /// Update's parameters differ from Insert's: it adds facility, phone, provider,
        /// authorization and referral number, and drops the insurance id and the import flags and
        /// dates.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationId, "nPreCertificationID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPreCertificationID, int nPatientId, string strName, DateTime dtDate, int intStatus, int intFacility, bool bInpatient, bool bOBS23hrs, bool bOutPatient, string strInsurance, string strPhone, string strReason, string strLengthTime, string strPreviousAttempts, string strComments, int nProviderID, string strAuthorization, string strReferralNumber, int nPatientTreatmentPlanid);

        /// <summary>
        /// Each diagnosis entry is addressed by the record id plus nDiagIndex, with a code, a
        /// description and an ICD version number.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationId, "nPatientPreCertificationId")]
        void UpdateDiagnosis(int nPatientPreCertificationId, int nDiagIndex, string strDiagCode, string strDescription, int nIcdVersion);

        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationId, "nPreCertificationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPreCertificationId, int nPatientId);

        DataSet GetByPatientForListView(int nPatientId);

        DataSet GetByPatientForComboBox(int nPatientId);

        DataRow GetDiagnosis(int nPatientPreCertificationId);

        /// <summary>
        /// Takes both the record id and the patient id.
        /// </summary>
        DataSet GetForSelectionById(int nPatientPreCertificationId, int nPatientId);
    }
}
