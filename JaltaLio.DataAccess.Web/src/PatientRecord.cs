/*
 * Wraps each patient-record operation as a single call on the inherited Client: referral,
 * pharmacy, address, about, clinical other providers, contact, photo consent, emergency contact,
 * lookups, family consents, procedures of interest, patient types and unique identifiers. Every
 * method builds a fresh Dictionary<string, object> whose first two entries are
 * practiceMembershipUserName and user, then adds its own arguments. It sends that dictionary with
 * HttpMethods.POST to PatientRecord/ followed by the method's own name, reads included. Typed
 * results come from Execute<T>, tables from GetDataSet, and void methods use plain Execute. The
 * class holds no fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Server;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///     This class manages Patient Record for accounts/patients tables.
    /// </summary>
    [DataAccessObject(typeof(IPatientRecord))]
    public class PatientRecord : DataAccessObject, IPatientRecord
    {
        /// <summary>
        ///     Return the Referral data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>        
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>        
        public PatientRecordReferralResponse GetReferral(string practiceMembershipUserName, string user, int PatientId)
        {
            // These three keys, practiceMembershipUserName, user and PatientId, are the read shape
            // reused by GetPharmacy, GetAddress, GetAbout, GetPatient, GetContact, GetPhotoConsent
            // and GetEmergencyContact. Note the capital P in PatientId, which differs from the
            // nPatientId and patientId keys used further down.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}   
                                                                                             };
            // Although this only reads, the request goes out as POST like every method in this
            // class; the caller receives whatever Execute<PatientRecordReferralResponse> returns,
            // with no null check or conversion here.
            return this.Client.Execute<PatientRecordReferralResponse>($"PatientRecord/GetReferral", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Insert the Referral data for the given account(patient)       
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>    
        public void InsertReferral(string practiceMembershipUserName, string user, int PatientId, int RefSourceId, int RefSourceObjId, string RefSourceDetail, int COtherProviderId)
        {
            // The dictionary uses the default case-sensitive string comparer, so the exact
            // spelling of each key, such as the capital C in COtherProviderId, matters. A
            // duplicated key in this initializer would make Dictionary.Add throw ArgumentException
            // before any request is made.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},                                                                                                                                                                                       
                                                                                                 {"RefSourceId", RefSourceId},
                                                                                                 {"RefSourceObjId", RefSourceObjId},
                                                                                                 {"RefSourceDetail", RefSourceDetail},
                                                                                                 {"COtherProviderId", COtherProviderId}
                                                                                             };
            // Execute without a type argument yields nothing to return, so failures can surface
            // only as exceptions from the Client; nothing is caught here.
            this.Client.Execute($"PatientRecord/InsertReferral", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Update the Referral data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        public void UpdateReferral(string practiceMembershipUserName, string user, int PatientId, int RefSourceId, int RefSourceObjId, string RefSourceDetail, int COtherProviderId)
        {
            // Carries exactly the same seven keys as InsertReferral and only the route differs, so
            // a change to one initializer should be mirrored in the other to keep the pair in
            // step.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},
                                                                                                 {"RefSourceId", RefSourceId},
                                                                                                 {"RefSourceObjId", RefSourceObjId},
                                                                                                 {"RefSourceDetail", RefSourceDetail},
                                                                                                 {"COtherProviderId", COtherProviderId}
                                                                                             }; 
            // No referral row id is passed; besides the two user fields, the only values are
            // PatientId, RefSourceId, RefSourceObjId, RefSourceDetail and COtherProviderId.
            this.Client.Execute($"PatientRecord/UpdateReferral", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Return the Pharmacy data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>         
        public PatientRecordPharmacy GetPharmacy(string practiceMembershipUserName, string user, int PatientId)
        {
            // String arguments may be null; Dictionary<string, object> allows null values, so a
            // null practiceMembershipUserName or user is stored as is and nothing checks it before
            // the call.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}
                                                                                             };
            // The PatientRecordPharmacy from Execute is returned directly; unlike the other
            // getters, its type name has no Response suffix.
            return this.Client.Execute<PatientRecordPharmacy>($"PatientRecord/GetPharmacy", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Returns the address data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>         
        public List<PatientRecordAddressResponse> GetAddress(string practiceMembershipUserName, string user, int PatientId)
        {
            // Same three-key read shape as GetReferral, but the result is a
            // List<PatientRecordAddressResponse>, so the call may yield several address entries
            // for one PatientId.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}
                                                                                             };
            // Whatever list Execute returns, empty or null, goes straight to the caller without
            // inspection.
            return this.Client.Execute<List<PatientRecordAddressResponse>>($"PatientRecord/GetAddress", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Inserts address data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being inserted</param>         
        public void InsertAddress(string practiceMembershipUserName, string user, int PatientId, string Type, bool SendRegularMail, string StreetAddress, string Zip, string City, string State, string Country, string Fax)
        {
            // SendRegularMail is boxed into the dictionary as a System.Boolean and PatientId as an
            // int, while every other value is a string passed unchanged, null included.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},
                                                                                                 {"Type", Type},
                                                                                                 {"SendRegularMail", SendRegularMail},
                                                                                                 {"StreetAddress", StreetAddress},
                                                                                                 {"Zip", Zip},
                                                                                                 {"City", City},
                                                                                                 {"State", State},
                                                                                                 {"Country", Country},
                                                                                                 {"Fax", Fax}
                                                                                             };
            // Returns nothing: no new address id comes back, unlike InsertAbout and
            // InsertClinicalOtherProviders, which each return an int.
            this.Client.Execute($"PatientRecord/InsertAddress", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Updates address data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being updated</param>    
        public void UpdateAddress(string practiceMembershipUserName, string user, int PatientId, string Type, bool SendRegularMail, string StreetAddress, string Zip, string City, string State, string Country, string Fax)
        {
            // Same keys as InsertAddress and no address id, so PatientId and Type are the only
            // values in the dictionary that could pick out which address the update concerns.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},                                                                                                     
                                                                                                 {"Type", Type},
                                                                                                 {"SendRegularMail", SendRegularMail},
                                                                                                 {"StreetAddress", StreetAddress},
                                                                                                 {"Zip", Zip},
                                                                                                 {"City", City},
                                                                                                 {"State", State},
                                                                                                 {"Country", Country},
                                                                                                 {"Fax", Fax}
                                                                                             };
            // The route string is the only thing that separates this request from InsertAddress.
            this.Client.Execute($"PatientRecord/UpdateAddress", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Returns the A & P data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>         
        public PatientRecordAboutResponse GetAbout(string practiceMembershipUserName, string user, int PatientId)
        {
            // InsertAbout returns the account id that this and the other per-patient methods take
            // as PatientId, so the A & P record has to exist before it can be read here.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}
                                                                                             };
            // The PatientRecordAboutResponse from Execute is handed back without a null check.
            return this.Client.Execute<PatientRecordAboutResponse>($"PatientRecord/GetAbout", HttpMethods.POST, dictionaryParams);
        }


        /// <summary>
        ///     Returns the patient data for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>         
        public PatientRecordPatientResponse GetPatient(string practiceMembershipUserName, string user, int PatientId)
        {
            // GetPatient and GetAbout send identical dictionaries; they differ only in route and
            // in the response type requested, here PatientRecordPatientResponse.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}
                                                                                             };
            // As with the other getters, the typed result is returned exactly as Execute produced
            // it.
            return this.Client.Execute<PatientRecordPatientResponse>($"PatientRecord/GetPatient", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Inserts A & P Information and returns the Account id
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <returns>Returns account(patient) id</returns>
        public int InsertAbout(string practiceMembershipUserName, string user, string FirstName, string MiddleName, string LastName, string NickName, string FormerName,
                                string MotherName, DateTime DateOfBirth, DateTime DateOfDeath, string Gender, string SSN, string Type, int MainProviderId, int MainFacilityId,
                                int CoordinatorId, int PrimaryCareProviderId, string OccupationStatus, bool IsTransgender, string Title)
        {
            // This is the one A & P method without a PatientId parameter, because it creates the
            // account and returns its id. DateOfBirth and DateOfDeath are non-nullable DateTime
            // values, so each is always stored in the dictionary; a caller with no real date must
            // still pass something, such as default(DateTime).
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName },
                                                                                                 {"user", user },
                                                                                                 {"FirstName", FirstName},
                                                                                                 {"MiddleName", MiddleName},
                                                                                                 {"LastName", LastName},
                                                                                                 {"NickName", NickName},
                                                                                                 {"FormerName", FormerName},
                                                                                                 {"MotherName", MotherName},
                                                                                                 {"DateOfBirth", DateOfBirth},
                                                                                                 {"DateOfDeath", DateOfDeath},
                                                                                                 {"Gender", Gender},
                                                                                                 {"SSN", SSN},
                                                                                                 {"Type", Type},
                                                                                                 {"MainProviderId", MainProviderId},
                                                                                                 {"MainFacilityId", MainFacilityId},
                                                                                                 {"CoordinatorId", CoordinatorId},
                                                                                                 {"PrimaryCareProviderId", PrimaryCareProviderId},
                                                                                                 {"OccupationStatus", OccupationStatus},
                                                                                                 {"IsTransgender", IsTransgender},
                                                                                                 {"Title", Title}
                                                                                             };
            // The int from Execute<int> is returned as the account id with no check that it is
            // positive or non-zero.
            return this.Client.Execute<int>($"PatientRecord/InsertAbout", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Updates A & P Information
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        public void UpdateAbout(string practiceMembershipUserName, string user, int PatientId, string FirstName, string MiddleName, string LastName, string NickName, string FormerName,
                                string MotherName, DateTime DateOfBirth, DateTime DateOfDeath, string Gender, string SSN, string Type, int MainProviderId, int MainFacilityId,
                                int CoordinatorId, int PrimaryCareProviderId, string OccupationStatus, bool IsTransgender, string Title)
        {
            // Sends InsertAbout's twenty keys plus PatientId as the third entry, naming the
            // account to change. Every field is always included, so any field the caller leaves
            // null or default is sent as that value rather than left out.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},
                                                                                                 {"FirstName", FirstName},
                                                                                                 {"MiddleName", MiddleName},
                                                                                                 {"LastName", LastName},
                                                                                                 {"NickName", NickName},
                                                                                                 {"FormerName", FormerName},
                                                                                                 {"MotherName", MotherName},
                                                                                                 {"DateOfBirth", DateOfBirth},                                                                                                     
                                                                                                 {"DateOfDeath", DateOfDeath},
                                                                                                 {"Gender", Gender},
                                                                                                 {"SSN", SSN},
                                                                                                 {"Type", Type},
                                                                                                 {"MainProviderId", MainProviderId},
                                                                                                 {"MainFacilityId", MainFacilityId},
                                                                                                 {"CoordinatorId", CoordinatorId},
                                                                                                 {"PrimaryCareProviderId", PrimaryCareProviderId},
                                                                                                 {"OccupationStatus", OccupationStatus},
                                                                                                 {"IsTransgender", IsTransgender},
                                                                                                 {"Title", Title}
                                                                                             };
            // Unlike InsertAbout nothing is returned, since the caller already holds the account
            // id.
            this.Client.Execute($"PatientRecord/UpdateAbout", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Inserts Clinical Others
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        public int InsertClinicalOtherProviders(string practiceMembershipUserName, string user, int PatientId, int ReferringDoctorId, bool ReleaseAllowed, string Relationship, string Comments)
        {
            // Returns an int from Execute<int>. UpdateClinicalOtherProviders and both referral
            // methods take a COtherProviderId int, and this is the only method in the class that
            // returns an int for clinical other providers.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},
                                                                                                 {"ReferringDoctorId", ReferringDoctorId},
                                                                                                 {"ReleaseAllowed", ReleaseAllowed},
                                                                                                 {"Relationship", Relationship},
                                                                                                 {"Comments", Comments}                                                                                                     
                                                                                             };
            // The returned int is passed through unchecked.
            return this.Client.Execute<int>($"PatientRecord/InsertClinicalOtherProviders", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Updates Clinical Others
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param> 
        public void UpdateClinicalOtherProviders(string practiceMembershipUserName, string user, int PatientId, int COtherProviderId, int ReferringDoctorId, bool ReleaseAllowed, string Relationship, string Comments)
        {
            // Adds COtherProviderId as the fourth key on top of InsertClinicalOtherProviders'
            // keys, so the update carries an id the insert does not; the remaining keys are
            // identical.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},
                                                                                                 {"COtherProviderId", COtherProviderId},                                                                                                                                                                                        
                                                                                                 {"ReferringDoctorId", ReferringDoctorId},
                                                                                                 {"ReleaseAllowed", ReleaseAllowed},
                                                                                                 {"Relationship", Relationship},
                                                                                                 {"Comments", Comments} 
                                                                                             };
            // Returns nothing, so success is known only by the absence of an exception.
            this.Client.Execute($"PatientRecord/UpdateClinicalOtherProviders", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Returns the contact data for the given patient(account)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>         
        public List<PatientRecordContactResponse> GetContact(string practiceMembershipUserName, string user, int PatientId)
        {
            // Contacts come back as a List<PatientRecordContactResponse>, so one PatientId can
            // yield several entries, each with its own Type and Value.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}
                                                                                             };
            // An empty or null list from Execute is returned unchanged.
            return this.Client.Execute<List<PatientRecordContactResponse>>($"PatientRecord/GetContact", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Inserts contact data for the given patient(account)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being inserted</param>         
        public void InsertContact(string practiceMembershipUserName, string user, int PatientId, string Type, string Value, bool PrimaryMethod, bool PermissionToCall, bool PermissionToText, bool LeaveVoicemail, bool LeaveMessageAnotherPerson, bool AppointmentReminder, bool MedicalInformation, bool SpecialOffers, string BestTimeCall)
        {
            // Eight consent and preference flags travel as booleans alongside the Type, Value and
            // BestTimeCall strings, giving fourteen keys in all. Every key is always added because
            // the method has no optional parameters.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},
                                                                                                 {"Type", Type},
                                                                                                 {"Value", Value},
                                                                                                 {"PrimaryMethod", PrimaryMethod},
                                                                                                 {"PermissionToCall", PermissionToCall},
                                                                                                 {"PermissionToText", PermissionToText},
                                                                                                 {"LeaveVoicemail", LeaveVoicemail},
                                                                                                 {"LeaveMessageAnotherPerson", LeaveMessageAnotherPerson},
                                                                                                 {"AppointmentReminder", AppointmentReminder},
                                                                                                 {"MedicalInformation", MedicalInformation},
                                                                                                 {"SpecialOffers", SpecialOffers},
                                                                                                 {"BestTimeCall", BestTimeCall}
                                                                                             };
            // Returns nothing, so a caller that needs the stored contact must read it back with
            // GetContact.
            this.Client.Execute($"PatientRecord/InsertContact", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Updates contact data for the given patient(account)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being updated</param>    
        public void UpdateContact(string practiceMembershipUserName, string user, int PatientId, string Type, string Value, bool PrimaryMethod, bool PermissionToCall, bool PermissionToText, bool LeaveVoicemail, bool LeaveMessageAnotherPerson, bool AppointmentReminder, bool MedicalInformation, bool SpecialOffers, string BestTimeCall)
        {
            // Same fourteen keys as InsertContact and no contact id, so PatientId, Type and Value
            // are the only identifying values sent.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},                                                                                                     
                                                                                                 {"Type", Type},
                                                                                                 {"Value", Value},
                                                                                                 {"PrimaryMethod", PrimaryMethod},
                                                                                                 {"PermissionToCall", PermissionToCall},
                                                                                                 {"PermissionToText", PermissionToText},
                                                                                                 {"LeaveVoicemail", LeaveVoicemail},
                                                                                                 {"LeaveMessageAnotherPerson", LeaveMessageAnotherPerson},
                                                                                                 {"AppointmentReminder", AppointmentReminder},
                                                                                                 {"MedicalInformation", MedicalInformation},
                                                                                                 {"SpecialOffers", SpecialOffers},
                                                                                                 {"BestTimeCall", BestTimeCall}
                                                                                             };
            // The route is the only difference from InsertContact.
            this.Client.Execute($"PatientRecord/UpdateContact", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Returns the photo consent for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>         
        public PatientRecordPhotoConsentResponse GetPhotoConsent(string practiceMembershipUserName, string user, int PatientId)
        {
            // Uses the common three-key dictionary; the result is a single
            // PatientRecordPhotoConsentResponse rather than a list, unlike addresses and contacts.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}
                                                                                             };
            // Returned as Execute produced it, null included.
            return this.Client.Execute<PatientRecordPhotoConsentResponse>($"PatientRecord/GetPhotoConsent", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Inserts photo consent for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being inserted</param>         
        public void InsertPhotoConsent(string practiceMembershipUserName, string user, int PatientId, DateTime DateOfConsent, string PhotoLimitationDetails, bool MedicalUse, bool OfficeUse, bool InternetUse)
        {
            // DateOfConsent is a non-nullable DateTime boxed as is, so its Kind and time-of-day
            // part reach the Client exactly as the caller set them. The three bools record
            // medical, office and internet use separately.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},                                                                                                                                                                                       
                                                                                                 {"DateOfConsent", DateOfConsent},
                                                                                                 {"PhotoLimitationDetails", PhotoLimitationDetails},
                                                                                                 {"MedicalUse", MedicalUse},
                                                                                                 {"OfficeUse", OfficeUse},
                                                                                                 {"InternetUse", InternetUse}
                                                                                             };
            // Returns nothing and no consent id is produced.
            this.Client.Execute($"PatientRecord/InsertPhotoConsent", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///    Updates photo consent for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        public void UpdatePhotoConsent(string practiceMembershipUserName, string user, int PatientId, DateTime DateOfConsent, string PhotoLimitationDetails, bool MedicalUse, bool OfficeUse, bool InternetUse)
        {
            // Carries the same eight keys as InsertPhotoConsent; neither dictionary holds a
            // consent id, only PatientId.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},                                                                                                                                                                                       
                                                                                                 {"DateOfConsent", DateOfConsent},
                                                                                                 {"PhotoLimitationDetails", PhotoLimitationDetails},
                                                                                                 {"MedicalUse", MedicalUse},
                                                                                                 {"OfficeUse", OfficeUse},
                                                                                                 {"InternetUse", InternetUse}
                                                                                             };
            // The route is the only difference from InsertPhotoConsent.
            this.Client.Execute($"PatientRecord/UpdatePhotoConsent", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Returns the emergency contact for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being requested</param>         
        public DataRow GetEmergencyContact(string practiceMembershipUserName, string user, int PatientId)
        {
            // Same three-key read shape, but the result is requested as a raw System.Data.DataRow
            // instead of a typed response class, so callers work with it as a data row.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId}
                                                                                             };
            // The DataRow from Execute<DataRow> is returned unchecked; a null result passes
            // straight through to the caller.
            return this.Client.Execute<DataRow>($"PatientRecord/GetEmergencyContact", HttpMethods.POST, dictionaryParams);                        
        }

        /// <summary>
        ///     Inserts the emergency contact for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being inserted</param>         
        public void InsertEmergencyContact(string practiceMembershipUserName, string user, int PatientId, string FirstName, string LastName, string MiddleName, string NickName, string StreetAddress, string AptNumber, string Zip, string City, string State, string Country, string HomePhone, string CellPhone, string WorkPhone)
        {
            // Sixteen keys: the two user fields, PatientId, four name parts, six address parts and
            // three phone numbers, all strings except PatientId. The parameter order is FirstName,
            // LastName, MiddleName, unlike InsertAbout's FirstName, MiddleName, LastName, so a
            // positional caller that mixes them up swaps names without any compile error.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},                                                                                                                                                                                       
                                                                                                 {"FirstName", FirstName},
                                                                                                 {"LastName", LastName},
                                                                                                 {"MiddleName", MiddleName},
                                                                                                 {"NickName", NickName},
                                                                                                 {"StreetAddress", StreetAddress},
                                                                                                 {"AptNumber", AptNumber},
                                                                                                 {"Zip", Zip},
                                                                                                 {"City", City},
                                                                                                 {"State", State},
                                                                                                 {"Country", Country},
                                                                                                 {"HomePhone", HomePhone},
                                                                                                 {"CellPhone", CellPhone},
                                                                                                 {"WorkPhone", WorkPhone}
                                                                                             };
            // Returns nothing; the contact can be read back with GetEmergencyContact.
            this.Client.Execute($"PatientRecord/InsertEmergencyContact", HttpMethods.POST, dictionaryParams);            
        }

        /// <summary>
        ///     Updates the emergency contact for the given account(patient)
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param> 
        /// <param name="user">User ID</param>   
        /// <param name="PatientId">ID of Patient(Account) for which the details are being updated</param>         
        public void UpdateEmergencyContact(string practiceMembershipUserName, string user, int PatientId, string FirstName, string LastName, string MiddleName, string NickName, string StreetAddress, string AptNumber, string Zip, string City, string State, string Country, string HomePhone, string CellPhone, string WorkPhone)
        {
            // Same sixteen keys as InsertEmergencyContact and no contact id, matching
            // GetEmergencyContact, which also yields a single DataRow for a PatientId.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"PatientId", PatientId},                                                                                                                                                                                       
                                                                                                 {"FirstName", FirstName},
                                                                                                 {"LastName", LastName},
                                                                                                 {"MiddleName", MiddleName},
                                                                                                 {"NickName", NickName},
                                                                                                 {"StreetAddress", StreetAddress},
                                                                                                 {"AptNumber", AptNumber},
                                                                                                 {"Zip", Zip},
                                                                                                 {"City", City},
                                                                                                 {"State", State},
                                                                                                 {"Country", Country},
                                                                                                 {"HomePhone", HomePhone},
                                                                                                 {"CellPhone", CellPhone},
                                                                                                 {"WorkPhone", WorkPhone}
                                                                                             };
            // The route is the only difference from InsertEmergencyContact.
            this.Client.Execute($"PatientRecord/UpdateEmergencyContact", HttpMethods.POST, dictionaryParams);            
        }

        /// <summary>
        ///     Returns list of countries available 
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param>
        /// <param name="user">user</param>        
        public DataSet GetCountries(string practiceMembershipUserName, string user)
        {
            // Lookups like this one send only the two user fields and no filter, so the DataSet
            // holds whatever list the call yields for that user.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            // GetDataSet is used instead of Execute<T>, so the result stays an untyped DataSet
            // that callers read through its tables.
            return this.Client.GetDataSet($"PatientRecord/GetCountries", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        ///     Returns list of Relationships available 
        /// </summary>
        /// <param name="practiceMembershipUserName">impersonate username</param>
        /// <param name="user">user</param>        
        public DataSet GetRelationships(string practiceMembershipUserName, string user)
        {
            // Relationships are fetched the same way as countries, with only the two user fields.
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetRelationships", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// States lookup, built with the same two-key dictionary and POST as GetCountries. The
        /// State values passed to InsertAddress and InsertEmergencyContact are plain strings, so
        /// nothing here ties them to this list.
        /// </summary>
        public DataSet GetStates(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetStates", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// Patient types lookup. InsertPatientType, UpdatePatientType and DeletePatientType further
        /// down use an int patientTypeId, while the About calls send Type as a string.
        /// </summary>
        public DataSet GetPatientTypes(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetPatientTypes", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// Lists coordinators as a DataSet from the two user fields; InsertAbout and UpdateAbout
        /// take a CoordinatorId int supplied by the caller.
        /// </summary>
        public DataSet GetCoordinators(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetCoordinators", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// Lists providers the same way; the About calls take MainProviderId and
        /// PrimaryCareProviderId as ints the caller supplies.
        /// </summary>
        public DataSet GetProviders(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetProviders", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// Referral sources list. GetReferralDetail narrows by refSourceId and type, and
        /// InsertReferral and UpdateReferral send a RefSourceId.
        /// </summary>
        public DataSet GetRefSource(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetRefSource", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// The only DataSet lookup here that takes a patient. The key is spelled nPatientId, not
        /// the PatientId used by InsertClinicalOtherProviders and UpdateClinicalOtherProviders, so
        /// each dictionary must keep its own spelling.
        /// </summary>
        public DataSet GetClinicalOtherProviders(string practiceMembershipUserName, string user, int nPatientId)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user},
                                                                                                 {"nPatientId", nPatientId}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetClinicalOtherProviders", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// Facilities list fetched with the two user fields; MainFacilityId in the About calls is a
        /// separate int that the caller provides.
        /// </summary>
        public DataSet GetFacilities(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}
                                                                                             };
            return this.Client.GetDataSet($"PatientRecord/GetFacilities", HttpMethods.POST, dictionaryParams);
        }
        /// <summary>
        /// Occupation statuses come back as a typed OccupationStatusResponse[] through Execute
        /// instead of a DataSet, unlike the other lookups; the About calls send OccupationStatus as
        /// a string.
        /// </summary>
        public OccupationStatusResponse[] GetOccupationStatus(string practiceMembershipUserName, string user)
        {
            Dictionary<string, object> dictionaryParams = new Dictionary<string, object> {
                                                                                                 {"practiceMembershipUserName", practiceMembershipUserName},
                                                                                                 {"user", user}                                                                                                
                                                                                             };
            return this.Client.Execute<OccupationStatusResponse[]>($"PatientRecord/GetOccupationStatus", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// From here on the dictionaries are named args and their keys carry prefixes such as
        /// nPatientId, dtDOB and bReleaseResults. Execute&lt;int&gt; returns an int, while
        /// UpdateFamilyConsent and DeleteFamilyConsent identify their entry by an int
        /// nFamilyMemberId.
        /// </summary>
        public int InsertFamilyConsent(string practiceMembershipUserName, string user, int nPatientId, string strFamilyMember, System.DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "nPatientId", nPatientId },
                { "strFamilyMember", strFamilyMember },
                { "dtDOB", dtDOB },
                { "strRelationship", strRelationship },
                { "bReleaseResults", bReleaseResults },
                { "strComments", strComments }
            };
            // The int is returned unchecked.
            return this.Client.Execute<int>("PatientRecord/InsertFamilyConsent", HttpMethods.POST, args);
        }

        /// <summary>
        /// The entry is identified by nFamilyMemberId alone and no nPatientId key is sent. The
        /// other keys match InsertFamilyConsent, including dtDOB as a non-nullable DateTime that is
        /// always present.
        /// </summary>
        public void UpdateFamilyConsent(string practiceMembershipUserName, string user, int nFamilyMemberId, string strFamilyMember, System.DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "nFamilyMemberId", nFamilyMemberId },
                { "strFamilyMember", strFamilyMember },
                { "dtDOB", dtDOB },
                { "strRelationship", strRelationship },
                { "bReleaseResults", bReleaseResults },
                { "strComments", strComments }
            };
            this.Client.Execute("PatientRecord/UpdateFamilyConsent", HttpMethods.POST, args);
        }

        /// <summary>
        /// Deletion sends only the two user fields and nFamilyMemberId and returns nothing, so a
        /// caller learns of a failure only through an exception from Execute.
        /// </summary>
        public void DeleteFamilyConsent(string practiceMembershipUserName, string user, int nFamilyMemberId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "nFamilyMemberId", nFamilyMemberId }
            };
            this.Client.Execute("PatientRecord/DeleteFamilyConsent", HttpMethods.POST, args);
        }

        /// <summary>
        /// Lists the family consents for nPatientId as a DataSet; with InsertFamilyConsent,
        /// UpdateFamilyConsent and DeleteFamilyConsent it completes the family-consent calls.
        /// </summary>
        public DataSet GetFamilyConsents(string practiceMembershipUserName, string user, int nPatientId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("PatientRecord/GetFamilyConsents", HttpMethods.POST, args);
        }

        /// <summary>
        /// Lists procedures of interest with no patient key, while GetPatientProceduresOfInterest
        /// below narrows the list to one nPatientId.
        /// </summary>
        public DataSet GetProceduresOfInterest(string practiceMembershipUserName, string user)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user }
            };
            return this.Client.GetDataSet("PatientRecord/GetProceduresOfInterest", HttpMethods.POST, args);
        }

        /// <summary>
        /// Same two user fields plus nPatientId, returned as a DataSet through GetDataSet.
        /// </summary>
        public DataSet GetPatientProceduresOfInterest(string practiceMembershipUserName, string user, int nPatientId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "nPatientId", nPatientId }
            };
            return this.Client.GetDataSet("PatientRecord/GetPatientProceduresOfInterest", HttpMethods.POST, args);
        }

        /// <summary>
        /// nProcedureSelectedIds is stored in the dictionary as the List&lt;int&gt; object itself,
        /// not a copy. An empty list goes in as is, and a null list is stored as a null value.
        /// strComputerName is passed along unchanged.
        /// </summary>
        public void UpdatePatientProceduresOfInterest(string practiceMembershipUserName, string user, List<int> nProcedureSelectedIds, int nPatientId, string strComputerName)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "nProcedureSelectedIds", nProcedureSelectedIds },
                { "nPatientId", nPatientId },
                { "strComputerName", strComputerName }
            };
            this.Client.Execute("PatientRecord/UpdatePatientProceduresOfInterest", HttpMethods.POST, args);
        }

        /// <summary>
        /// Removes entries by nPatientId and nProcedureCategoryId, a category id rather than the
        /// procedure ids sent by UpdatePatientProceduresOfInterest.
        /// </summary>
        public void DeletePatientProceduresOfInterest(string practiceMembershipUserName, string user, int nPatientId, int nProcedureCategoryId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "nPatientId", nPatientId },
                { "nProcedureCategoryId", nProcedureCategoryId }
            };
            this.Client.Execute("PatientRecord/DeletePatientProceduresOfInterest", HttpMethods.POST, args);
        }

        /// <summary>
        /// Creates a patient type and returns the int from Execute&lt;int&gt;. externalID is sent
        /// only here, because UpdatePatientType has no externalID key.
        /// </summary>
        public int InsertPatientType(string practiceMembershipUserName, string user, string label, bool disabled, bool medicationReconciliation, string externalID)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "label", label },
                { "disabled", disabled },
                { "medicationReconciliation", medicationReconciliation },
                { "externalID", externalID }
            };
            return this.Client.Execute<int>("PatientRecord/InsertPatientType", HttpMethods.POST, args);
        }

        /// <summary>
        /// patientTypeId picks the entry. label, disabled and medicationReconciliation are always
        /// sent in full, and externalID is not among the keys, so this call cannot change it.
        /// </summary>
        public void UpdatePatientType(string practiceMembershipUserName, string user, int patientTypeId, string label, bool disabled, bool medicationReconciliation)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "patientTypeId", patientTypeId },
                { "label", label },
                { "disabled", disabled },
                { "medicationReconciliation", medicationReconciliation }
            };
            this.Client.Execute("PatientRecord/UpdatePatientType", HttpMethods.POST, args);
        }

        /// <summary>
        /// Deletes a patient type by patientTypeId alone and returns nothing.
        /// </summary>
        public void DeletePatientType(string practiceMembershipUserName, string user, int patientTypeId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "patientTypeId", patientTypeId }
            };
            this.Client.Execute("PatientRecord/DeletePatientType", HttpMethods.POST, args);
        }

        /// <summary>
        /// type is an int sent alongside refSourceId without interpretation here; this method
        /// attaches no meaning to its values.
        /// </summary>
        public DataSet GetReferralDetail(string practiceMembershipUserName, string user, int refSourceId, int type)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "refSourceId", refSourceId },
                { "type", type }
            };
            return this.Client.GetDataSet("PatientRecord/GetReferralDetail", HttpMethods.POST, args);
        }

        /// <summary>
        /// Sends patientNumber and chartId for patientId in one POST. Both are strings, so null or
        /// empty values go through unchanged. Despite the name Put, the HTTP method is POST like
        /// all the others.
        /// </summary>
        public void PutUniqueIdentifier(string practiceMembershipUserName, string user, int patientId, string patientNumber, string chartId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "patientId", patientId },
                { "patientNumber", patientNumber },
                { "chartId", chartId }
            };
            this.Client.Execute("PatientRecord/PutUniqueIdentifier", HttpMethods.POST, args);
        }

        /// <summary>
        /// Reads back, as a DataSet, the values PutUniqueIdentifier sends; both methods use the
        /// same lower-case patientId key.
        /// </summary>
        public DataSet GetPatientUniqueIdentifier(string practiceMembershipUserName, string user, int patientId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "patientId", patientId }
            };
            return this.Client.GetDataSet("PatientRecord/GetPatientUniqueIdentifier", HttpMethods.POST, args);
        }
    }
}
