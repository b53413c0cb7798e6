/*
 * Declares data access for a patient's personal information. It has reads of the whole row and of
 * single fields by patient id. Reverse lookups find a patient id from a Canfield id or a patient
 * number. Single-field updates sit beside wide updates that take many values plus bool change
 * arrays. Each write names nPatientId in its tracing attribute, so that name must stay unchanged.
 * The wide updates are positional, and many neighbouring parameters share a type, so a swapped
 * argument still compiles.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientPersonalInfo : IDataAccessObject
    {
        /// <summary>
        /// GetByPatientId and GetInfoByPatientId both return a DataRow for the same key.
        /// </summary>
        DataRow GetByPatientId(int nPatientId);
        DataRow GetInfoByPatientId(int nPatientId);

        string GetEmailByPatientId(int nPatientId);
        string GetSexByPatientId(int nPatientId);
        string GetSSNByPatientId(int nPatientId);
        string GetUniPatientIdByPatientId(int nPatientId);
        int GetOtherProviderIdByPatientId(int nPatientId);
        int GetMainProviderIdByPatientId(int nPatientId);
        int GetMainFacilityIdByPatientId(int nPatientId);
        string GetCanfieldIdByPatientId(int nPatientId);
        /// <summary>
        /// The reverse of GetCanfieldIdByPatientId: it takes the string id and returns the int
        /// patient id.
        /// </summary>
        int GetPatientIdByCanfieldId(string strCanfieldId);

        string GetCareCreditStatusByPatientId(int nPatientId);

        /// <summary>
        /// Looks a patient up by patient number as a string and returns the int id.
        /// </summary>
        int GetPatientIdByPatientNumber(string strPatientNumber);

        /// <summary>
        /// phoneType is an int that selects how strPhone is stored. The two trailing bools travel
        /// with strChartId.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateNewPatient(int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strSex, int phoneType, string strPhone, string strPatientNumber
            , string strChartId, bool bInternalChartId, bool bMedSoftChartId);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateSex(int nPatientId, string strSex);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateMiddleInitial(int nPatientId, string strMiddleInitial);
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateEmail(int nPatientId, string strEmail);
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateRace(int nPatientId, string strRace);
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateSSN(int nPatientId, string strSSN);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdatePharmacyFromPrescribeService(int nPatientId, string strPharmacyGuid);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateMainProviderId(int nPatientId, int nMainProviderId);

        /// <summary>
        /// The parameter is named nCOtherProviderId, matching the wide UpdateInfoChanged overloads.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateOtherProvider(int nPatientId, int nCOtherProviderId);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateCanfieldId(int nPatientId, string strCanfieldId);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateTransitionOfCare(int nPatientId, bool bTransitionOfCare);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateUniPatientID(int nPatientId, string uniPatientID);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateCareCreditStatus(int nPatientId, string strCareCreditStatus);

        /// <summary>
        /// Values are passed together with a bool array named changed. The two chart-id flags come
        /// after that array.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateChanged(int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strPatientNum, string strSSN, string strSex, string strRace, string strMaritalStatus,
            string strReligion, string strChurch, string strLanguage, bool bInterpreterRequired, string strChartId, bool bTransGender, string strPatientType, string strFormerName, int nPharmacy, string strTitle,
            string strEthnicity, bool bTransitionOfCare, bool[] changed, bool bInternalChartId, bool bMedSoftChartId);

        /// <summary>
        /// Two bool arrays appear. changedValues covers the main field list, and
        /// bchangedValuesReferralDetailObjId is a separate flag for nReferralDetailObjId. The old
        /// chart id is passed beside the new one.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateInfoChanged(int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strPatientNum, string strSSN, string strSex, string strMaritalStatus,
            string strReligion, string strChurch, string strLanguage, bool bInterpreterRequired, string strChartId, string strOldChartId, bool bTransGender, string strPatientType, string strFormerName, int nPharmacy, string strTitle,
            string strEthnicity, int nReferralSourceId, string strReferralDetail, string strPharmacyGuid, string strMotherMaidenName, bool[] changedValues, bool bInternalChartId, bool bMedSoftChartId,
            bool bchangedValuesReferralDetailObjId, int nReferralDetailObjId, int nMainFacilityId, int nMainProviderId, int nCOtherProviderId, int nCPrimaryProviderId);

        /// <summary>
        /// This overload adds name, birth and death dates, their old values, a changed array and
        /// two update switches in front of the parameters of the previous overload. A final
        /// bUpdateInfoChanged flag follows them.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateInfoChanged(string strLastName, string strFirstName, System.DateTime dtDOB, System.DateTime dtDeathDate, bool[] changed, string strOldLastName, string strOldFirstName, System.DateTime dtOldDOB, bool bUpdateNamesAndDates, bool bUpdatePatientType,
            int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strPatientNum, string strSSN, string strSex, string strMaritalStatus,
            string strReligion, string strChurch, string strLanguage, bool bInterpreterRequired, string strChartId, string strOldChartId, bool bTransGender, string strPatientType, string strFormerName, int nPharmacy, string strTitle,
            string strEthnicity, int nReferralSourceId, string strReferralDetail, string strPharmacyGuid, string strMotherMaidenName, bool[] changedValues, bool bInternalChartId, bool bMedSoftChartId,
            bool bchangedValuesReferralDetailObjId, int nReferralDetailObjId, int nMainFacilityId, int nMainProviderId, int nCOtherProviderId, int nCPrimaryProviderId, bool bUpdateInfoChanged);

        /// <summary>
        /// Saves four address groups in one call: present address, permanent address, employer and
        /// emergency contact. Each group ends with its own bool change array. The email comes last,
        /// after changedEC.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateContactInfo(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell,
            string strCountry, string strHomePhoneIntl, string strCellIntl, int carrier, bool[] changedPresendAddress, string strPermAddress, string strPermApt, string strPermCity, string strPermState, string strPermZip, string strPermZip4,
            string strPermPhone, string strAltPhone, string strPermCountry, string strPermPhoneIntl, string strAltPhoneIntl, bool[] changedPermAddress, string strEmployer, string strEmployerAddress, string strEmployerCity, string strEmployerState, string strEmployerZip, string strEmployerZip4, string strEmployerPhone, string strEmployerFax, string strEmployerOccupation, string strEmployerExtension,
            string strEmployerCountry, string strEmployerPhoneIntl, string strEmployerFaxIntl, int nEmployerOccupation, string strEmployeeStatus, DateTime dtEmployerRetiredDate, bool[] changedEmployer,
            string strECRelationship, string strECNickName, string strECLastName, string strECFirstName, string strECMI, string strECAddress, string strECApt, string strECCity, string strECState, string strECZip,
            string strECZip4, string strECHomePhone, string strECWorkPhone, string strECCountry, string strECHomePhoneIntl, string strECWorkPhoneIntl, int nECRelationshipId, string strECCellPhoneIntl, string strECCellPhone, bool[] changedEC
            , string strEmail);

        /// <summary>
        /// Takes only the patient id, which is also the trace key.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertIfNotExits(int nPatientId);
    }
}
