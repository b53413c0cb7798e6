/*
 * Declares the patient-record data access for referral, pharmacy, addresses, demographics,
 * contacts, photo consent, emergency contact, other clinical providers, family consents,
 * procedures of interest, patient types and unique identifiers. It also declares lookup lists such
 * as countries, states, providers and facilities. Every member takes practiceMembershipUserName
 * and user as its first two arguments. Some reads return typed response objects and others return
 * DataRow or DataSet. The interface has neither tracing attributes nor the cond markers used by
 * the neighbouring interfaces.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientRecord : IDataAccessObject
    {
        /// <summary>
        /// InsertReferral and UpdateReferral take the same source id, source object id, detail and
        /// other-provider id.
        /// </summary>
        PatientRecordReferralResponse GetReferral(string practiceMembershipUserName, string user, int PatientId);

        void InsertReferral(string practiceMembershipUserName, string user, int PatientId, int RefSourceId,
          int RefSourceObjId, string RefSourceDetail, int COtherProviderId);

        void UpdateReferral(string practiceMembershipUserName, string user, int PatientId, int RefSourceId,
           int RefSourceObjId, string RefSourceDetail, int COtherProviderId);

        PatientRecordPharmacy GetPharmacy(string practiceMembershipUserName, string user, int PatientId);

        /// <summary>
        /// Addresses come back as a list. UpdateAddress takes no address id, only PatientId and a
        /// Type string among its values.
        /// </summary>
        List<PatientRecordAddressResponse> GetAddress(string practiceMembershipUserName, string user, int PatientId);

        void InsertAddress(string practiceMembershipUserName, string user, int PatientId, string Type,
           bool SendRegularMail, string StreetAddress, string Zip, string City, string State, string Country, string Fax);

        void UpdateAddress(string practiceMembershipUserName, string user, int PatientId, string Type,
           bool SendRegularMail, string StreetAddress, string Zip, string City, string State, string Country, string Fax);

        /// <summary>
        /// GetAbout and GetPatient return different response types for the same patient id.
        /// </summary>
        PatientRecordAboutResponse GetAbout(string practiceMembershipUserName, string user, int PatientId);

        PatientRecordPatientResponse GetPatient(string practiceMembershipUserName, string user, int PatientId);

        /// <summary>
        /// InsertAbout takes no patient id and returns an int. UpdateAbout adds PatientId and
        /// otherwise takes the same fields in the same order. DateOfDeath is a non-nullable
        /// DateTime in both.
        /// </summary>
        int InsertAbout(string practiceMembershipUserName, string user, string FirstName, string MiddleName,
         string LastName, string NickName,string FormerName,string MotherName, System.DateTime DateOfBirth, System.DateTime DateOfDeath, string Gender,
          string SSN, string Type, int MainProviderId,
          int MainFacilityId, int CoordinatorId, int PrimaryCareProviderId, string OccupationStatus, bool IsTransgender, string Title);

        void UpdateAbout(string practiceMembershipUserName, string user, int PatientId, string FirstName, string MiddleName,
            string LastName, string NickName,string FormerName,string MotherName, System.DateTime DateOfBirth, System.DateTime DateOfDeath, string Gender, string SSN, string Type,
            int MainProviderId, int MainFacilityId, int CoordinatorId, int PrimaryCareProviderId, string OccupationStatus, bool IsTransgender, string Title);

        /// <summary>
        /// InsertClinicalOtherProviders returns an int. The update form adds a COtherProviderId,
        /// the same parameter name the referral methods use.
        /// </summary>
        int InsertClinicalOtherProviders(string practiceMembershipUserName, string user, int PatientId, int ReferringDoctorId,
         bool ReleaseAllowed, string Relationship, string Comments);

        void UpdateClinicalOtherProviders(string practiceMembershipUserName, string user, int PatientId, int COtherProviderId, int ReferringDoctorId,
         bool ReleaseAllowed, string Relationship, string Comments);

        /// <summary>
        /// Contacts come back as a list. InsertContact and UpdateContact take Type and Value, eight
        /// bool flags and a best-time string, with no contact id.
        /// </summary>
        List<PatientRecordContactResponse> GetContact(string practiceMembershipUserName, string user, int PatientId);

        void InsertContact(string practiceMembershipUserName, string user, int PatientId, string Type, string Value,
            bool PrimaryMethod, bool PermissionToCall, bool PermissionToText, bool LeaveVoicemail, bool LeaveMessageAnotherPerson,
            bool AppointmentReminder, bool MedicalInformation, bool SpecialOffers, string BestTimeCall);

        void UpdateContact(string practiceMembershipUserName, string user, int PatientId, string Type, string Value,
           bool PrimaryMethod, bool PermissionToCall, bool PermissionToText, bool LeaveVoicemail, bool LeaveMessageAnotherPerson,
           bool AppointmentReminder, bool MedicalInformation, bool SpecialOffers, string BestTimeCall);

        /// <summary>
        /// Photo consent pairs a consent date and limitation text with three use flags: medical,
        /// office and internet.
        /// </summary>
        PatientRecordPhotoConsentResponse GetPhotoConsent(string practiceMembershipUserName, string user, int PatientId);

        void InsertPhotoConsent(string practiceMembershipUserName, string user, int PatientId, System.DateTime DateOfConsent,
          string PhotoLimitationDetails, bool MedicalUse, bool OfficeUse, bool InternetUse);

        void UpdatePhotoConsent(string practiceMembershipUserName, string user, int PatientId, System.DateTime DateOfConsent,
            string PhotoLimitationDetails, bool MedicalUse, bool OfficeUse, bool InternetUse);

        /// <summary>
        /// Returns a DataRow, not a typed response. Insert and update take the same name fields,
        /// address fields and three phone numbers.
        /// </summary>
        DataRow GetEmergencyContact(string practiceMembershipUserName, string user, int PatientId);

        void InsertEmergencyContact(string practiceMembershipUserName, string user, int PatientId, string FirstName, string LastName,
           string MiddleName, string NickName, string StreetAddress, string AptNumber, string Zip, string City, string State,
           string Country, string HomePhone, string CellPhone, string WorkPhone);

        void UpdateEmergencyContact(string practiceMembershipUserName, string user, int PatientId, string FirstName, string LastName,
            string MiddleName, string NickName, string StreetAddress, string AptNumber, string Zip, string City, string State,
            string Country, string HomePhone, string CellPhone, string WorkPhone);

        /// <summary>
        /// The lookups from here to GetRefSource take only the two leading arguments.
        /// </summary>
        DataSet GetCountries(string practiceMembershipUserName, string user);

        DataSet GetRelationships(string practiceMembershipUserName, string user);

        DataSet GetStates(string practiceMembershipUserName, string user);

        DataSet GetPatientTypes(string practiceMembershipUserName, string user);

        DataSet GetCoordinators(string practiceMembershipUserName, string user);

        DataSet GetProviders(string practiceMembershipUserName, string user);

        DataSet GetRefSource(string practiceMembershipUserName, string user);

        /// <summary>
        /// Unlike the lookups above, this one takes a patient id.
        /// </summary>
        DataSet GetClinicalOtherProviders(string practiceMembershipUserName, string user, int nPatientId);

        /// <summary>
        /// InsertFamilyConsent takes the patient id and returns an int. Update and delete take
        /// nFamilyMemberId instead, with no patient id.
        /// </summary>
        int InsertFamilyConsent(string practiceMembershipUserName, string user, int nPatientId, string strFamilyMember, System.DateTime dtDOB, string strRelationship,
           bool bReleaseResults, string strComments);

        void UpdateFamilyConsent(string practiceMembershipUserName, string user, int nFamilyMemberId, string strFamilyMember, System.DateTime dtDOB, string strRelationship,
          bool bReleaseResults, string strComments);

        void DeleteFamilyConsent(string practiceMembershipUserName, string user, int nFamilyMemberId);

        DataSet GetFamilyConsents(string practiceMembershipUserName, string user, int nPatientId);

        /// <summary>
        /// Takes no patient id. GetPatientProceduresOfInterest below narrows the read to one
        /// patient.
        /// </summary>
        DataSet GetProceduresOfInterest(string practiceMembershipUserName, string user);

        DataSet GetPatientProceduresOfInterest(string practiceMembershipUserName, string user, int nPatientId);

        /// <summary>
        /// Takes only the selected ids, while IPatientProceduresOfInterest2.Update also takes the
        /// unselected ones and a user name.
        /// </summary>
        void UpdatePatientProceduresOfInterest(string practiceMembershipUserName, string user,List<int> nProcedureSelectedIds, int nPatientId, string strComputerName);

        /// <summary>
        /// Deletes by patient and category id, as IPatientProceduresOfInterest2.Delete does.
        /// </summary>
        void DeletePatientProceduresOfInterest(string practiceMembershipUserName, string user, int nPatientId, int nProcedureCategoryId);


        /// <summary>
        /// InsertPatientType takes an externalID that UpdatePatientType does not. Update and delete
        /// address the type by patientTypeId.
        /// </summary>
        int InsertPatientType(string practiceMembershipUserName, string user, string label, bool disabled, bool medicationReconciliation, string externalID);
        void UpdatePatientType(string practiceMembershipUserName, string user, int patientTypeId, string label, bool disabled, bool medicationReconciliation);
        void DeletePatientType(string practiceMembershipUserName, string user, int patientTypeId);

        /// <summary>
        /// Here type is an int, not the Type string used by the address and contact methods.
        /// </summary>
        DataSet GetReferralDetail(string practiceMembershipUserName, string user, int refSourceId, int type);

        /// <summary>
        /// Patient number and chart id are passed as strings. GetPatientUniqueIdentifier takes only
        /// the patient id and returns a DataSet.
        /// </summary>
        void PutUniqueIdentifier(string practiceMembershipUserName, string user, int patientId, string patientNumber, string chartId);

        DataSet GetPatientUniqueIdentifier(string practiceMembershipUserName, string user, int patientId);


        #region Facilities
        DataSet GetFacilities(string practiceMembershipUserName, string user);
        #endregion

        #region Occupation Status
        /// <summary>
        /// Returns an array of responses, while InsertAbout and UpdateAbout take OccupationStatus
        /// as a string.
        /// </summary>
        OccupationStatusResponse[] GetOccupationStatus(string practiceMembershipUserName, string user);
        #endregion

    }
}
