/*
 * Declares data access for a patient's insurance policies. The reads are shaped for list views,
 * combo boxes, balances and single rows. Other methods look up a patient's company by type, the
 * primary default id and the linked verification id. Writes include Insert, one very wide
 * UpdateInsurance, verification linking and Delete. Insert only sets the patient, insured type,
 * company and insurance id, so the remaining fields come from UpdateInsurance. The tracing
 * attribute strings must match the parameter names they refer to.
 */
using JaltaLio.Tracing;
using System.Data;
using System;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientInsurance : IDataAccessObject
    {
        DataSet GetPatientForListView(int nPatientId);
        DataSet GetInfoByPatientId(int nPatientId);
        /// <summary>
        /// The two exclude flags are separate bools, so a caller can drop the primary entry, the
        /// secondary entry, both or neither from the combo list.
        /// </summary>
        DataSet GetPatientAndPatientInsuranceForComboBox(int nPatientId, int nPatientInsuranceId, bool bExcludePrimary, bool bExcludeSecondary);

        DataSet GetBalances(int nPatientId, int nBillId);

        DataRow GetById(int nPatientInsuranceId);
        DataSet GetForSelectionById(int nPatientInsuranceId);

        /// <summary>
        /// Reads back the verification id that UpdateVerificationId stores for the same insurance
        /// id.
        /// </summary>
        int GetPatientInsuranceVerificationIdById(int nPatientInsuranceId);

        string GetCompanyByPatientIdAndType(int nPatientId, int nType);
        int GetPrimaryDefautlIdByPatientId(int nPatientId);

        /// <summary>
        /// Returns the new row's int id, and the Set attribute is placed on it. Callers that need
        /// the other fields pass this id to UpdateInsurance.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientInsuranceId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nInsuredType, string strCompany, int nInsuranceId);

        /// <summary>
        /// Every field is passed in one positional call. The groups are, in order: policy and
        /// contact fields, then visit and referral fields, then two groups prefixed INB and ONB,
        /// then the insured person's details, then the insured's employer details, then the LabCorp
        /// payer code. The INB and ONB groups have the same fields in the same order: deductible,
        /// deductible met, co-pay and co-insurance as doubles, then four flags, phone, extension,
        /// fax, verifying rep, verify date and staff. Many neighbouring parameters share a type, so
        /// swapping two arguments still compiles.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientInsuranceId, "nPatientInsuranceId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateInsurance(int nPatientId, int nPatientInsuranceId, int nType, string strCompany, string strCode, string strPolicy, string strGroup, string strAddress, string strCity
            , string strState, string strZip, string strZip4, string strPhone, string strFax, DateTime dtEffective, DateTime dtExpires, string strExtension, int nInsuredType
            , int nInsuranceId, string strNotes, int nMedicareSecondaryIndicatorId, int nSecondaryIDTypeId, string strGroupName, int visitsallowed, string strReferralNumber
            , int nInsuredAssignBenefitId, int nPatientReleaseInformationId
            , double dINBDeductible, double dINBDeductibleMet, double dINBCoPay, double dINBCoInsurance, bool bINBReferralNeeded, bool bINBPreExisting, bool bINBPreCertOPProc, bool bINBPreCertIPProc, string strINBPhone, string strINBExt, string strINBFax, string strINBVerifyInsRep, DateTime dtINBVerifyDate, string strINBVerifyStaff
            , double dONBDeductible, double dONBDeductibleMet, double dONBCoPay, double dONBCoInsurance, bool bONBReferralNeeded, bool bONBPreExisting, bool bONBPreCertOPProc, bool bONBPreCertIPProc, string strONBPhone, string strONBExt, string strONBFax, string strONBVerifyInsRep, DateTime dtONBVerifyDate, string strONBVerifyStaff
            , string strInsuredRelationship, string strInsuredNickName, string strInsuredLastName, string strInsuredFirstName, string strInsuredMI, DateTime dtInsuredDOB, string strInsuredSSN, string strInsuredAddress, string strInsuredApt, string strInsuredCity
            , string strInsuredState, string strInsuredZip, string strInsuredZip4, string strInsuredHomePhone, string strInsuredCell, string strInsuredEmployer, string strInsuredEmployerAddress, string strInsuredEmployerCity, string strInsuredEmployerState, string strInsuredEmployerZip, string strInsuredEmployerZip4, string strInsuredEmployerPhone, string strInsuredEmployerFax, string strInsuredOccupation, string strInsuredExtension
            , int nInsuredRelationship, string strInsuredSex, string strInsuredEmployeeStatus, DateTime dtInsuredRetiredDate, int nInsuredOccupationId, string strLabCorpPayerCode);

        /// <summary>
        /// These parameter names have no n prefix, and both attribute strings use those exact
        /// names. The verification id has the same trace parameter that
        /// IPatientInsuranceVerifications.Insert sets.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientInsuranceId, "PatientInsuranceId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientInsuranceVerificationId, "PatientInsuranceVerificationId")]
        void UpdateVerificationId(int PatientInsuranceId, int PatientInsuranceVerificationId);


        [TracingParameterReplace(TracingParameter.CurrentPatientInsuranceId, "nPatientInsuranceId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nPatientInsuranceId);
    }
}
