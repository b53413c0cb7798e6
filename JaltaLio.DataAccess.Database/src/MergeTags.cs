/*
 * Collects the values behind document merge tags into one MergeTagsData object for a patient and
 * its related records. Get calls a fixed run of Add methods. Each method first scans the requested
 * tag names for its own prefix or exact name, and only then reads the database, file storage or
 * the caller's arguments, so groups no tag asks for stay null. Several steps pass ids forward
 * through out parameters, so the order in Get matters: for example, the insurance id feeds the
 * policy read, and the plan's provider leads to the provider's signature. Culture settings and the
 * reminder service URL are loaded once per instance into private fields. The remaining public
 * helpers turn minutes, dates, phone digits and day spans into display text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    /// <summary>
    /// All data access goes through the Client member. Instance state is limited to the cached
    /// settings rows and strings below, so one object can serve several Get calls and read those
    /// settings only once.
    /// </summary>
    public class MergeTags : DataAccessObject, IMergeTags {

        /// <summary>
        /// LoadCulture sets this on its first run and reuses it afterwards. Nothing in this class
        /// resets it, so a settings change made later is not seen by the same instance.
        /// </summary>
        private DataRow _drGlobalSettings;      // Cache
        /// <summary>
        /// LoadJaltaLioCloud sets this the first time the reminder URL is needed, and it is kept
        /// for the life of the instance in the same way as the global settings row.
        /// </summary>
        private DataRow _drJaltaLioCloud;     // Cache
        /// <summary>
        /// The three culture strings use null to mean "not loaded yet". LoadCulture sets all three
        /// together, first to empty strings and then to the culture row's values if a row is found.
        /// </summary>
        private string _strCultureCode;
        /// <summary>
        /// Read through GetCultureDateFormat, which triggers the shared load if none of the three
        /// culture strings has been loaded yet.
        /// </summary>
        private string _strCultureDateFormat;
        /// <summary>
        /// Read through GetCulturePhoneFormat, with the same shared load as the code and date
        /// format.
        /// </summary>
        private string _strCulturePhoneFormat;

        /// <summary>
        /// Null until GetReminderServiceApplicationUrl first asks for it. After that it holds the
        /// cloud row's URL or an empty string, and it is never null again on this instance.
        /// </summary>
        private string _strReminderServiceApplicationUrl;

        /// <summary>
        /// nProviderId and nUserId are not used. The pathway provider comes from the treatment
        /// plan, and the system user comes from the logged-in user.
        /// </summary>
        public MergeTagsData Get(
            string[] mergeTags, 
            int nPatientId, 
            int nPatientTreatmentPlanId, 
            int nAppointmentId, 
            int nProviderId, 
            int nUserId, 
            int nRampLeadId, 
            int nPatientMembershipPlanId, 
            DateTime dtPatientMembershipPlanChargeDate, 
            double dPatientMembershipPlanChargeAmount, 
            string strPatientSecurePayNowCardNumber,
            string strReminderActionFriendName, string strReminderActionMyName, string strReminderActionContent, 
            string strMyJaltaLioUrlInvite, 
            string strMyAppointmentNowUrlInvite,
            string strTextNowPhoneNumber) {

            // Each Add method checks the requested tags itself and leaves its group null when
            // nothing in it is needed. Callers must therefore allow for null groups.
            MergeTagsData mergeTagsData = new MergeTagsData();

            // Practice settings
            AddPracticeCulture(mergeTagsData);

            // Current date/time
            AddSystemDateTime(mergeTagsData, mergeTags);

            // Current system user (logged)
            int nSystemSignatureStorageId;
            // Must run before AddSystemSignature, which needs the storage id it returns.
            AddSystemUser(mergeTagsData, mergeTags, out nSystemSignatureStorageId);

            // System signature
            AddSystemSignature(mergeTagsData, mergeTags, nSystemSignatureStorageId);

            // Patient's main info
            AddPatient(mergeTagsData, mergeTags, nPatientId);

            // Patient personal info
            int nRefSourceId;
            // Supplies the referral source id used by AddPatientReferral. It stays 0 when no
            // personal_info_ tag is requested.
            AddPatientPersonalInfo(mergeTagsData, mergeTags, nPatientId, out nRefSourceId);

            // Patient Face Shot
            AddPatientFaceShot(mergeTagsData, mergeTags, nPatientId);

            // Patient race info
            AddPatientRace(mergeTagsData, mergeTags, nPatientId);

            // Patient balance info
            AddPatientBalanceDue(mergeTagsData, mergeTags, nPatientId);

            // Patient referral info
            AddPatientReferral(mergeTagsData, mergeTags, nRefSourceId);

            // Patient present address
            AddPatientPresentAddress(mergeTagsData, mergeTags, nPatientId);

            // Patient permanent address
            AddPatientPermanentAddress(mergeTagsData, mergeTags, nPatientId);

            // Patient Employer address
            AddPatientEmployerAddress(mergeTagsData, mergeTags, nPatientId);

            // Patient emergency contact
            AddPatientEmergencyContact(mergeTagsData, mergeTags, nPatientId);

            // Primary insurance
            int nPatientInsuranceId1;
            // The insurance id is looked up only when a primary_insurance_ tag is present.
            // Otherwise it is 0 and the detail call returns early.
            AddPatientPrimaryInsuranceId(mergeTagsData, mergeTags, nPatientId, out nPatientInsuranceId1);
            int nPrimaryInsuredType;
            // The insured type picks the source of the insured fields. 0 uses the patient and the
            // patient's employer, 1 uses the responsible party, and 2 uses the names stored on the
            // policy. -1 means no policy was read, and none of the three calls below fill
            // anything.
            AddPatientPrimaryInsurance(mergeTagsData, mergeTags, nPatientInsuranceId1, out nPrimaryInsuredType);
            // Each of the three insured calls tests the insured type before it looks at the tag
            // list, so only one source of insured names can act. The policy read above has
            // returned the type and has already set the names itself for type 2.
            AddPatientPrimaryInsuranceInsuredSelf(mergeTagsData, mergeTags, nPatientId, nPrimaryInsuredType);
            // SelfEmployer listens only for primary_insurance_employer_ tags, and Self only for
            // primary_insurance_insured_ tags. A template can therefore ask for the insured's
            // employer without loading the insured's name, and the other way round.
            AddPatientPrimaryInsuranceInsuredSelfEmployer(mergeTagsData, mergeTags, nPatientId, nPrimaryInsuredType);
            // For type 1, either tag family leads to this one call, which sets all four insured
            // fields from the responsible party row at once.
            AddPatientPrimaryInsuranceInsuredRespParty(mergeTagsData, mergeTags, nPatientId, nPrimaryInsuredType);

            // Secondary insurance
            int nPatientInsuranceId2;
            // The secondary policy follows the same id-then-detail pattern as the primary one, but
            // its detail query reads no insured-type column, so no insured names are filled for
            // it.
            AddPatientSecondaryInsuranceId(mergeTagsData, mergeTags, nPatientId, out nPatientInsuranceId2);
            // An id below 1, from an absent tag or from no default secondary policy, makes this
            // call return before any query.
            AddPatientSecondaryInsurance(mergeTagsData, mergeTags, nPatientInsuranceId2);

            // Responsible Party
            AddPatientRespParty(mergeTagsData, mergeTags, nPatientId);

            // Treatment pathway
            int nCoordinatorId;
            // Each of these ids receives one column of the treatment plan row and is passed to the
            // lookups below. All of them keep the value 0 when the plan is not read.
            int nNurseId;
            int nAnesthesiologistId;
            int nOfficeFacilityId;
            int nProcFacilityId;
            int nRecoveryFacilityId;
            int nNextApptdateId;
            int nProcedureDateId;
            // Each referral source id travels with its free-text detail from the plan row. The ids
            // are turned into labels further down, while the details are copied unchanged.
            int nReferralSourceId1;
            string strReferralDetail1;
            int nReferralSourceId2;
            string strReferralDetail2;
            int nReferralSourceId3;
            string strReferralDetail3;
            // This is the plan's provider, which starts the provider, user and signature chain
            // below.
            int nTreatPathwayProviderId;
            // The ids returned here drive all the treatment pathway lookups that follow. All of
            // them are 0 when no treatment_pathway_ tag is requested.
            AddTreatmentPathway(mergeTagsData, mergeTags, nPatientTreatmentPlanId, nPatientId, 
                out nCoordinatorId, out nNurseId, out nAnesthesiologistId, out nOfficeFacilityId, out nProcFacilityId, out nRecoveryFacilityId, 
                out nNextApptdateId, out nProcedureDateId, 
                out nReferralSourceId1, out strReferralDetail1, out nReferralSourceId2, out strReferralDetail2, out nReferralSourceId3, out strReferralDetail3, 
                out nTreatPathwayProviderId);

            // Treatment pathway - Previous appointment
            AddTreatmentPathwayPreviousAppointment(mergeTagsData, mergeTags, nPatientId);
            // The coordinator comes from the treatment plan, not from the previous appointment
            // row. The name shown is therefore the plan's coordinator even when the previous
            // appointment belongs to another plan.
            AddTreatmentPathwayPreviousAppointmentCoordinator(mergeTagsData, mergeTags, nCoordinatorId);

            // Treatment pathway - Next appointment
            AddTreatmentPathwayNextAppointment(mergeTagsData, mergeTags, nNextApptdateId);

            // Treatment pathway - Next procedure appointment
            AddTreatmentPathwayNextProcAppointment(mergeTagsData, mergeTags, nProcedureDateId);

            // Treatment pathway - Provider info
            int nTreatPathwayUserId;
            // The provider's user id leads to the signature storage id, which leads to the
            // signature bytes, so these three calls must stay in this order.
            AddTreatmentPathwayProvider(mergeTagsData, mergeTags, nTreatPathwayProviderId, out nTreatPathwayUserId);
            int nTreatPathwaySignatureStorageId;
            AddTreatmentPathwayProviderSignatureId(mergeTagsData, mergeTags, nTreatPathwayUserId, out nTreatPathwaySignatureStorageId);
            // The download runs only for a positive storage id. A provider without a linked user,
            // or a user without a stored signature, leaves Signature unset.
            AddTreatmentPathwayProviderSignature(mergeTagsData, mergeTags, nTreatPathwaySignatureStorageId);

            // Treatment pathway - Others info
            AddTreatmentPathwayAssistant(mergeTagsData, mergeTags, nNurseId);
            // The same coordinator id feeds two groups. Here it fills the TreatmentPathwayOthers
            // names under treatment_pathway_others_coordinator; above, it fills the
            // previous-appointment names under their own prefix.
            AddTreatmentPathwayCoordinator(mergeTagsData, mergeTags, nCoordinatorId);
            AddTreatmentPathwayAnesthesiologist(mergeTagsData, mergeTags, nAnesthesiologistId);
            // The office, procedure location and recovery facility are three facility ids from the
            // plan. The matching call reads each one from ServiceFacilities into its own group.
            AddTreatmentPathwayOffice(mergeTagsData, mergeTags, nOfficeFacilityId);
            AddTreatmentPathwayProcLocation(mergeTagsData, mergeTags, nProcFacilityId);
            AddTreatmentPathwayRecoveryFacility(mergeTagsData, mergeTags, nRecoveryFacilityId);

            // Referrals
            AddTreatmentPathwayReferral1(mergeTagsData, mergeTags, nReferralSourceId1, strReferralDetail1);
            // The three referral calls share one tag prefix, so any treatment_pathway_referral_
            // tag loads all three labels whose sources exist.
            AddTreatmentPathwayReferral2(mergeTagsData, mergeTags, nReferralSourceId2, strReferralDetail2);
            AddTreatmentPathwayReferral3(mergeTagsData, mergeTags, nReferralSourceId3, strReferralDetail3);

            // Appointments
            AddTreatmentPathwayAppointments(mergeTagsData, mergeTags, nPatientId, nPatientTreatmentPlanId, nNextApptdateId, nProcedureDateId);

            // Patient next appointment
            int nApptId;
            // AddAppointment sets these out values before they reach the cancel and facility
            // steps; each is 0 when no upcoming appointment was read.
            int nReasonApptCancelId;
            int nFacilityId;
            // The facility id and cancel reason id returned here feed the two calls that follow.
            AddAppointment(mergeTagsData, mergeTags, nPatientId, out nApptId, out nReasonApptCancelId, out nFacilityId);

            // Patient cancelled appointment
            AddAppointmentCancel(mergeTagsData, mergeTags, nReasonApptCancelId, nPatientId);

            // Appointment facility info
            AddAppointmentFacility(mergeTagsData, mergeTags, nFacilityId);

            // Reminder action
            AddRemiderActionEmail(mergeTagsData, mergeTags, strReminderActionFriendName, strReminderActionMyName, strReminderActionContent);

            // My JaltaLio
            AddMyJaltaLio(mergeTagsData, mergeTags, strMyJaltaLioUrlInvite);

            // My Appointment Now
            AddMyAppointmentNow(mergeTagsData, mergeTags, strMyAppointmentNowUrlInvite);

            // TextNow
            AddTextNow(mergeTagsData, mergeTags, strTextNowPhoneNumber);

            // Total Award Points
            AddTotalAwardPoints(mergeTagsData, mergeTags, nPatientId);

            // Membership Plan name only
            AddPatientMembershipPlanName(mergeTagsData, mergeTags, nPatientMembershipPlanId);

            // Membership Plan
            AddPatientMembershipPlan(mergeTagsData, mergeTags, nPatientMembershipPlanId, 
                dtPatientMembershipPlanChargeDate, 
                dPatientMembershipPlanChargeAmount, 
                strPatientSecurePayNowCardNumber);

            // Ramp Lead
            AddRampLead(mergeTagsData, mergeTags, nRampLeadId);

            // Practice
            AddPractice(mergeTagsData, mergeTags);

            // Telehealth
            AddTelehealth(mergeTagsData, mergeTags, nAppointmentId);

            // Patient data points
            AddDataPointAllAllergies(mergeTagsData, mergeTags, nPatientId);
            // Each data point call checks its own tag prefix, loads a DataSet through a Client
            // service and passes it, with the full tag list, to a MergeTagsSnippets formatter. The
            // formatter's ToString text is kept in the DataPoint group.
            AddDataPointAllDiagnoses(mergeTagsData, mergeTags, nPatientId);
            AddDataPointAllProcedures(mergeTagsData, mergeTags, nPatientId);
            AddDataPointCurrentAllergies(mergeTagsData, mergeTags, nPatientId);
            AddDataPointCurrentDiagnoses(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentAllergies(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentAppointments(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentDiagnoses(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentLeftTeFillVolumeRecords(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentPostOpMeasurement(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentPreOpMeasurements(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentPrescriptions(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentProcedures(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentRightTeFillVolumeRecords(mergeTagsData, mergeTags, nPatientId);
            AddDataPointMostRecentVitalSigns(mergeTagsData, mergeTags, nPatientId);

            // Appointment Actions
            AddAppointmentReminderActions(mergeTagsData, mergeTags, nAppointmentId);

            // With an empty tag array, every step returns at its check and the result holds only
            // PracticeCulture, the one group filled unconditionally. A null array makes the first
            // tag check throw, and a null entry throws as soon as a check reaches it.
            return mergeTagsData;
        }

        /// <summary>
        /// Ids of 0 or less count as "not given".
        /// </summary>
        private int GetPatientTreatmentPlanId(int nPatientTreatmentPlanId, int nPatientId) {
            if (nPatientTreatmentPlanId < 1) {
                // The value returned by GetMRIdByPatientId is used unchecked. The plan query that
                // follows simply returns no row if no plan matches it.
                nPatientTreatmentPlanId = Client.PatientTreatmentPlans.GetMRIdByPatientId(nPatientId);
            }
            // A caller's id of 1 or more is returned as given, without checking that it belongs to
            // nPatientId.
            return nPatientTreatmentPlanId;
        }

        /// <summary>
        /// There is no tag check, so every Get reads the practice culture. Because the three
        /// getters share one LoadCulture, each instance makes at most one settings read and one
        /// culture read.
        /// </summary>
        public void AddPracticeCulture(MergeTagsData mergeTagsData) {
            if (mergeTagsData.PracticeCulture == null) {
                mergeTagsData.PracticeCulture = new MergeTagsData._PracticeCulture();
            }
            // The first getter triggers LoadCulture, which fills all three fields, so the next two
            // getters return cached values without another query.
            mergeTagsData.PracticeCulture.Code = GetCultureCode();
            mergeTagsData.PracticeCulture.PhoneFormat = GetCulturePhoneFormat();
            mergeTagsData.PracticeCulture.DateFormat = GetCultureDateFormat();
        }

        /// <summary>
        /// Age tags also need the current time, so "personal_info_age" loads it even when no system
        /// tag is present.
        /// </summary>
        private void AddSystemDateTime(MergeTagsData mergeTagsData, string[] mergeTags) {

            if (!mergeTags.Where(m => m.StartsWith("system_") || m.StartsWith("personal_info_age")).Any()) {
                return;
            }

            // Use current time at MySql rather than Windows server so that we have a unified representation. 
            const string sSQL = @"
                SELECT NOW()
                ";
            // Passes no parameters. The value is the database server's clock, as noted above, so
            // it does not depend on the web server's clock or time zone.
            DateTime dt = Client.GetValue<DateTime>(sSQL, default(Dictionary<string, object>), null, null);

            // The System group is shared with the user and signature steps. Each creates it only
            // when it is missing, so the time set here is kept when they run later.
            if (mergeTagsData.System == null) {
                mergeTagsData.System = new MergeTagsData._System();
            }
            mergeTagsData.System.DateTime = dt;

        }

        /// <summary>
        /// Reads the logged-in user, not nUserId. nSignatureStorageId stays 0 when no user tag is
        /// requested or the user row is missing, and that skips the signature download.
        /// </summary>
        public void AddSystemUser(MergeTagsData mergeTagsData, string[] mergeTags, out int nSignatureStorageId) {

            // Assigned before the tag check because an out parameter must be set on every path.
            // Get then passes this 0 to the signature step.
            nSignatureStorageId = 0;

            if (!mergeTags.Where(m => m.StartsWith("system_user_")).Any()) {
                return;
            }

            // UserName is the first and last name joined by a space. The login user name replaces
            // it only when that joined text compares equal to an empty string.
            const string sSQL = @"
SELECT IF(concat(firstname, ' ', lastname) = '', username, concat(firstname, ' ', lastname)) AS UserName
     , UserTitle
     , Email
     , SignatureStorageId
  FROM Users 
 WHERE UserId = ?UserId";
            // The user comes from Client.LoggedUserId, so the same template gives different system
            // user values for different logged-in users.
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?UserId", Client.LoggedUserId } };
            DataRow drUser = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drUser != null) {
                if (mergeTagsData.System == null) {
                    mergeTagsData.System = new MergeTagsData._System();
                }
                mergeTagsData.System.UserName = Convert.ToString(drUser["UserName"]);
                mergeTagsData.System.UserTitle = Convert.ToString(drUser["UserTitle"]);
                mergeTagsData.System.UserEmail = Convert.ToString(drUser["Email"]);
                // The storage id is the only value this method hands back to Get, for
                // AddSystemSignature. Convert.ToInt32 throws on a NULL column, because DBNull
                // cannot convert to Int32.
                nSignatureStorageId = Convert.ToInt32(drUser["SignatureStorageId"]);
            }
        }

        public void AddSystemSignature(MergeTagsData mergeTagsData, string[] mergeTags, int nSignatureStorageId) {

            // Any system_user_signature tag also starts with system_user_, so AddSystemUser has
            // already run and supplied the id. The tag test comes before the id test, so storage
            // is not contacted without a signature tag.
            if (!mergeTags.Where(m => m.StartsWith("system_user_signature")).Any()) {
                return;
            }

            // A storage id of 0 or less means no signature is linked, so the download is skipped.
            if (nSignatureStorageId <= 0) {
                return;
            }
            
            // A null download leaves UserSignature unset. The group is not created just for a
            // missing image.
            byte[] byUserSignature = Client.Storage.Download(nSignatureStorageId);
            if (byUserSignature != null) {
                if (mergeTagsData.System == null) {
                    mergeTagsData.System = new MergeTagsData._System();
                }
                mergeTagsData.System.UserSignature = byUserSignature;
            }
        }

        /// <summary>
        /// This call and AddPatientPersonalInfo share the same personal_info_ prefix check, so any
        /// personal tag loads both rows.
        /// </summary>
        public void AddPatient(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // This is a prefix match, so every personal_info_ tag, including exact-name ones such
            // as personal_info_race, also loads the Patients row.
            if (!mergeTags.Where(m => m.StartsWith("personal_info_")).Any()) {
                return;
            }

            // Only the names and the birth date come from Patients. The rest of the personal data
            // comes from PatientPersonalInfo in the next call.
            const string sSQL = @"
SELECT LastName    
     , FirstName   
     , DOB         
  FROM Patients         
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatient = Client.GetDataRow(sSQL, dictParameters, null, null);
            // A missing patient row leaves PersonalInfo as it is. Later personal steps may still
            // create the group for their own fields.
            if (drPatient != null) {
                if (mergeTagsData.PersonalInfo == null) {
                    mergeTagsData.PersonalInfo = new MergeTagsData._PersonalInfo();
                }
                mergeTagsData.PersonalInfo.LastName = Convert.ToString(drPatient["LastName"]);
                mergeTagsData.PersonalInfo.FirstName = Convert.ToString(drPatient["FirstName"]);
                // A NULL DOB throws here, because Convert.ToDateTime cannot convert DBNull.
                mergeTagsData.PersonalInfo.DOB = Convert.ToDateTime(drPatient["DOB"]);
            }
        }

        public void AddPatientPersonalInfo(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, out int nRefSourceId) {

            nRefSourceId = 0;

            if (!mergeTags.Where(m => m.StartsWith("personal_info_")).Any()) {
                return;
            }

            // The two personal queries fill separate fields of PersonalInfo, so the order between
            // them does not change any value. Only RefSourceId has to reach Get before
            // AddPatientReferral runs.
            const string sSQL = @"
SELECT MiddleInitial
     , NickName
     , Title
     , Email
     , PatientNumber
     , ChartId
     , SSN
     , Sex
     , MaritalStatus
     , Religion
     , Language
     , RequireInterpreter
     , RefSourceId
  FROM PatientPersonalInfo       
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientPersonalInfo = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPersonalInfo != null) {
                if (mergeTagsData.PersonalInfo == null) {
                    mergeTagsData.PersonalInfo = new MergeTagsData._PersonalInfo();
                }
                mergeTagsData.PersonalInfo.MiddleInitial = Convert.ToString(drPatientPersonalInfo["MiddleInitial"]);
                mergeTagsData.PersonalInfo.NickName = Convert.ToString(drPatientPersonalInfo["NickName"]);
                mergeTagsData.PersonalInfo.Title = Convert.ToString(drPatientPersonalInfo["Title"]);
                mergeTagsData.PersonalInfo.EmailAddress = Convert.ToString(drPatientPersonalInfo["Email"]);
                mergeTagsData.PersonalInfo.PatientID = Convert.ToString(drPatientPersonalInfo["PatientNumber"]);
                mergeTagsData.PersonalInfo.ChartNumber = Convert.ToString(drPatientPersonalInfo["ChartId"]);
                mergeTagsData.PersonalInfo.SSN = Convert.ToString(drPatientPersonalInfo["SSN"]);
                mergeTagsData.PersonalInfo.Sex = Convert.ToString(drPatientPersonalInfo["Sex"]);
                mergeTagsData.PersonalInfo.MaritalStatus = Convert.ToString(drPatientPersonalInfo["MaritalStatus"]);
                mergeTagsData.PersonalInfo.Religion = Convert.ToString(drPatientPersonalInfo["Religion"]);
                mergeTagsData.PersonalInfo.Language = Convert.ToString(drPatientPersonalInfo["Language"]);
                // Convert.ToBoolean accepts a boolean or numeric column, turning 0 into false and
                // any other number into true. A NULL value throws.
                mergeTagsData.PersonalInfo.Interpreter = Convert.ToBoolean(drPatientPersonalInfo["RequireInterpreter"]);
                // Returned to Get for AddPatientReferral. It stays 0 when the personal info row is
                // missing.
                nRefSourceId = Convert.ToInt32(drPatientPersonalInfo["RefSourceId"]);
            }
        }   // AddPatientPersonalInfo
        
        public void AddPatientFaceShot(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Unlike the prefix checks, this is an exact comparison, so only the tag
            // personal_info_face_shot itself loads the photo. That tag also passes the
            // personal_info_ prefix checks, so the two patient queries run for it too.
            if (!mergeTags.Where(m => m == "personal_info_face_shot").Any()) {
                return;
            }
            
            const string sSQL = @"SELECT StorageId FROM PatientPhotos WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            
            // GetValue with int gives 0 or less when the patient has no photo, and the download is
            // then skipped.
            int nStorageId = Client.GetValue<int>(sSQL, dictParameters, null, null);
            if (nStorageId <= 0) {
                return;
            }
        
            // The storage id comes from PatientPhotos. The bytes are stored as returned, and the
            // group is created only when bytes arrive.
            byte[] byPatientFaceShot = Client.Storage.Download(nStorageId);
            if (byPatientFaceShot != null) {
                if (mergeTagsData.PersonalInfo == null) {
                    mergeTagsData.PersonalInfo = new MergeTagsData._PersonalInfo();
                }
                mergeTagsData.PersonalInfo.FaceShot = byPatientFaceShot;
            }
        }

        public void AddPatientRace(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Exact comparison, so only personal_info_race itself triggers the race query.
            if (!mergeTags.Where(m => m == "personal_info_race").Any()) {
                return;
            }

            // Several races are joined alphabetically, for example "Asian, White". When none
            // exist, GROUP_CONCAT returns NULL and Race stays unset.
            const string sSQL = @"
SELECT GROUP_CONCAT(Races.Description ORDER BY Races.Description SEPARATOR ', ') AS Item
  FROM      PatientRaces 
 INNER JOIN {SharedTablesPrefix}Races
         ON Races.RaceId = PatientRaces.RaceId 
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            string sRaces = Client.GetValue<string>(sSQL, dictParameters, null, null);
            // IsNullOrEmpty covers both the NULL that GROUP_CONCAT gives when there are no races
            // and an empty result, so Race is never set to an empty string here.
            if (!string.IsNullOrEmpty(sRaces)) {
                if (mergeTagsData.PersonalInfo == null) {
                    mergeTagsData.PersonalInfo = new MergeTagsData._PersonalInfo();
                }
                mergeTagsData.PersonalInfo.Race = sRaces;
            }
        }

        public void AddPatientBalanceDue(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Exact comparison on personal_info_balance_due. No other personal tag reads the
            // bills.
            if (!mergeTags.Where(m => m == "personal_info_balance_due").Any()) {
                return;
            }
            
            // Only bills that are locked and not deleted count. IFNULL turns no matching bills
            // into 0, and ROUND keeps two decimals. For example, balances of 120.50 and -20.25 sum
            // to 100.25.
            const string sSQL = @"
SELECT ROUND(IFNULL(SUM(balancedue), 0), 2) AS Item 
  FROM patientbills 
 WHERE deleteduserid = 0
   AND Locked = 1 
   AND patientid = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            
            double dBalanceDue = Client.GetValue<double>(sSQL, dictParameters, null, null);
            // A net credit is shown as zero: a sum of -35.10 becomes 0, so BalanceDue is never
            // negative.
            if (dBalanceDue < 0) {
                dBalanceDue = 0;
            }
            
            // Unlike most steps, the group is created whether or not any bills exist, so a
            // requested balance tag always receives a number of at least 0.
            if (mergeTagsData.PersonalInfo == null) {
                mergeTagsData.PersonalInfo = new MergeTagsData._PersonalInfo();
            }
            mergeTagsData.PersonalInfo.BalanceDue = dBalanceDue;
        }

        public void AddPatientReferral(MergeTagsData mergeTagsData, string[] mergeTags, int nRefSourceId) {

            // Exact comparison, so the referral source is read only for
            // personal_info_referral_source.
            if (!mergeTags.Where(m => m == "personal_info_referral_source").Any()) {
                return;
            }

            // This tag also starts with personal_info_, so AddPatientPersonalInfo has already run
            // for it. A patient without a personal info row arrives here with id 0.
            const string sSQL = "SELECT Label, Description FROM RefSource WHERE RefSourceId = ?RefSourceId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?RefSourceId", nRefSourceId } };
            
            DataRow drRefSource = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drRefSource != null) {
                if (mergeTagsData.PersonalInfo == null) {
                    mergeTagsData.PersonalInfo = new MergeTagsData._PersonalInfo();
                }
                
                string sLabel = Convert.ToString(drRefSource["Label"]);
                string sDescription = Convert.ToString(drRefSource["Description"]);
                // The description is preferred, and the label is used only when the description is
                // empty.
                if (string.IsNullOrEmpty(sDescription)) {
                    sDescription = sLabel;
                }
                // Example: Label "Web" with an empty Description stores "Web". The same label with
                // Description "Search ad" stores "Search ad".
                mergeTagsData.PersonalInfo.ReferralSource = sDescription;
            }
        }

        public void AddPatientPresentAddress(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Any present_address_ tag loads the whole address row at once, so one tag fills every
            // field of the group.
            if (!mergeTags.Where(m => m.StartsWith("present_address_")).Any()) {
                return;
            }

            // Every text column goes through Convert.ToString, which turns a SQL NULL into an
            // empty string. NULL address fields therefore arrive as empty strings, not null.
            const string sSQL = @"
SELECT Address
     , Apt
     , City
     , State
     , Zip
     , Zip4
     , HomePhone
     , Cell
  FROM PatientPresentAddress 
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientPresentAddress = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPresentAddress != null) {
                if (mergeTagsData.PresentAddress == null) {
                    mergeTagsData.PresentAddress = new MergeTagsData._PresentAddress();
                }
                mergeTagsData.PresentAddress.Address = Convert.ToString(drPatientPresentAddress["Address"]);
                mergeTagsData.PresentAddress.Apt = Convert.ToString(drPatientPresentAddress["Apt"]);
                mergeTagsData.PresentAddress.City = Convert.ToString(drPatientPresentAddress["City"]);
                mergeTagsData.PresentAddress.State = Convert.ToString(drPatientPresentAddress["State"]);
                mergeTagsData.PresentAddress.Zip = Convert.ToString(drPatientPresentAddress["Zip"]);
                mergeTagsData.PresentAddress.Zip4 = Convert.ToString(drPatientPresentAddress["Zip4"]);
                mergeTagsData.PresentAddress.HomePhone = Convert.ToString(drPatientPresentAddress["HomePhone"]);
                // The Cell column is stored as CellPhone. The other fields keep their column
                // names.
                mergeTagsData.PresentAddress.CellPhone = Convert.ToString(drPatientPresentAddress["Cell"]);
            }
        }

        public void AddPatientPermanentAddress(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Any permanent_address_ tag loads the whole permanent address row.
            if (!mergeTags.Where(m => m.StartsWith("permanent_address_")).Any()) {
                return;
            }

            // Same shape as the present address, except that PermPhone and AltPhone are stored as
            // PermanentPhone and AlternateNumber.
            const string sSQL = @"
SELECT Address
     , Apt
     , City
     , State
     , Zip
     , Zip4
     , PermPhone
     , AltPhone
  FROM PatientPermAddress 
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientPermanentAddress = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPermanentAddress != null) {
                if (mergeTagsData.PermanentAddress == null) {
                    mergeTagsData.PermanentAddress = new MergeTagsData._PermanentAddress();
                }
                mergeTagsData.PermanentAddress.Address = Convert.ToString(drPatientPermanentAddress["Address"]);
                mergeTagsData.PermanentAddress.Apt = Convert.ToString(drPatientPermanentAddress["Apt"]);
                mergeTagsData.PermanentAddress.City = Convert.ToString(drPatientPermanentAddress["City"]);
                mergeTagsData.PermanentAddress.State = Convert.ToString(drPatientPermanentAddress["State"]);
                mergeTagsData.PermanentAddress.Zip = Convert.ToString(drPatientPermanentAddress["Zip"]);
                mergeTagsData.PermanentAddress.Zip4 = Convert.ToString(drPatientPermanentAddress["Zip4"]);
                mergeTagsData.PermanentAddress.PermanentPhone = Convert.ToString(drPatientPermanentAddress["PermPhone"]);
                mergeTagsData.PermanentAddress.AlternateNumber = Convert.ToString(drPatientPermanentAddress["AltPhone"]);
            }
        }

        public void AddPatientEmployerAddress(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Any employer_address_ tag loads the whole employer row, including Occupation.
            if (!mergeTags.Where(m => m.StartsWith("employer_address_")).Any()) {
                return;
            }

            // AddPatientPrimaryInsuranceInsuredSelfEmployer reads the same PatientEmployerAddress
            // table again for its Employer column, independently of this step.
            const string sSQL = @"
SELECT Employer
     , Address
     , City
     , State
     , Zip
     , Zip4
     , Phone
     , Fax
     , Occupation
  FROM PatientEmployerAddress 
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientEmployerAddress = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientEmployerAddress != null) {
                if (mergeTagsData.EmployerAddress == null) {
                    mergeTagsData.EmployerAddress = new MergeTagsData._EmployerAddress();
                }
                mergeTagsData.EmployerAddress.Employer = Convert.ToString(drPatientEmployerAddress["Employer"]);
                mergeTagsData.EmployerAddress.Address = Convert.ToString(drPatientEmployerAddress["Address"]);
                mergeTagsData.EmployerAddress.City = Convert.ToString(drPatientEmployerAddress["City"]);
                mergeTagsData.EmployerAddress.State = Convert.ToString(drPatientEmployerAddress["State"]);
                mergeTagsData.EmployerAddress.Zip = Convert.ToString(drPatientEmployerAddress["Zip"]);
                mergeTagsData.EmployerAddress.Zip4 = Convert.ToString(drPatientEmployerAddress["Zip4"]);
                mergeTagsData.EmployerAddress.Phone = Convert.ToString(drPatientEmployerAddress["Phone"]);
                mergeTagsData.EmployerAddress.Fax = Convert.ToString(drPatientEmployerAddress["Fax"]);
                mergeTagsData.EmployerAddress.Occupation = Convert.ToString(drPatientEmployerAddress["Occupation"]);
            }
        }

        public void AddPatientEmergencyContact(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Any emergency_contact_ tag loads the whole contact row.
            if (!mergeTags.Where(m => m.StartsWith("emergency_contact_")).Any()) {
                return;
            }

            // The contact is read by patient id alone, in the same one-row pattern as the address
            // steps.
            const string sSQL = @"
SELECT FirstName
     , MiddleInitial
     , LastName
     , NickName
     , Address
     , Apt
     , City
     , State
     , Zip
     , Zip4
     , HomePhone
     , WorkPhone
     , CellPhone
     , Relationship
  FROM PatientEmergencyContact 
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientEmergencyContact = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientEmergencyContact != null) {
                if (mergeTagsData.EmergencyContact == null) {
                    mergeTagsData.EmergencyContact = new MergeTagsData._EmergencyContact();
                }
                mergeTagsData.EmergencyContact.FirstName = Convert.ToString(drPatientEmergencyContact["FirstName"]);
                mergeTagsData.EmergencyContact.MiddleInitial = Convert.ToString(drPatientEmergencyContact["MiddleInitial"]);
                mergeTagsData.EmergencyContact.LastName = Convert.ToString(drPatientEmergencyContact["LastName"]);
                mergeTagsData.EmergencyContact.NickName = Convert.ToString(drPatientEmergencyContact["NickName"]);
                // The Address column is stored as ContactAddress and CellPhone as Cellphone. Every
                // other field keeps its column's name.
                mergeTagsData.EmergencyContact.ContactAddress = Convert.ToString(drPatientEmergencyContact["Address"]);
                mergeTagsData.EmergencyContact.Apt = Convert.ToString(drPatientEmergencyContact["Apt"]);
                mergeTagsData.EmergencyContact.City = Convert.ToString(drPatientEmergencyContact["City"]);
                mergeTagsData.EmergencyContact.State = Convert.ToString(drPatientEmergencyContact["State"]);
                mergeTagsData.EmergencyContact.Zip = Convert.ToString(drPatientEmergencyContact["Zip"]);
                mergeTagsData.EmergencyContact.Zip4 = Convert.ToString(drPatientEmergencyContact["Zip4"]);
                mergeTagsData.EmergencyContact.HomePhone = Convert.ToString(drPatientEmergencyContact["HomePhone"]);
                mergeTagsData.EmergencyContact.WorkPhone = Convert.ToString(drPatientEmergencyContact["WorkPhone"]);
                mergeTagsData.EmergencyContact.Cellphone = Convert.ToString(drPatientEmergencyContact["CellPhone"]);
                mergeTagsData.EmergencyContact.Relationship = Convert.ToString(drPatientEmergencyContact["Relationship"]);
            }
        }   // AddPatientEmergencyContact

        public void AddPatientPrimaryInsuranceId(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, out int nPatientInsuranceId1) {

            // Zero is the id that makes the detail step return without a query.
            nPatientInsuranceId1 = 0;

            if (!mergeTags.Where(m => m.StartsWith("primary_insurance_")).Any()) {
                return;
            }

            // The id comes from the default-primary lookup in PatientInsurance.
            // AddPatientPrimaryInsurance returns at once when it is 0 or less.
            nPatientInsuranceId1 = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);

        } // AddPatientPrimaryInsuranceId

        public void AddPatientPrimaryInsurance(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientInsuranceId) {

            if (nPatientInsuranceId <= 0) {
                return;
            }

            if (!mergeTags.Where(m => m.StartsWith("primary_insurance_")).Any()) {
                return;
            }

            const string sSQL = @"
SELECT Company
     , Code
     , Policy
     , InsGroup
     , Address
     , City
     , State
     , Zip
     , Zip4
     , Phone
     , Fax
     , INBCopay
     , ONBCopay
     , InsuredType
     , iLastName
     , iFirstName
     , iRelationship
     , iEmployer
  FROM PatientInsurance
 WHERE PatientInsuranceId = ?PatientInsuranceId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientInsuranceId", nPatientInsuranceId } };
            DataRow drPatientPrimaryInsurance = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPrimaryInsurance != null) {
                if (mergeTagsData.PrimaryInsurance == null) {
                    mergeTagsData.PrimaryInsurance = new MergeTagsData._PrimaryInsurance();
                }
                mergeTagsData.PrimaryInsurance.InsuranceCompany = Convert.ToString(drPatientPrimaryInsurance["Company"]);
                mergeTagsData.PrimaryInsurance.InsuranceCode = Convert.ToString(drPatientPrimaryInsurance["Code"]);
                mergeTagsData.PrimaryInsurance.PolicyNumber = Convert.ToString(drPatientPrimaryInsurance["Policy"]);
                mergeTagsData.PrimaryInsurance.GroupNumber = Convert.ToString(drPatientPrimaryInsurance["InsGroup"]);
                mergeTagsData.PrimaryInsurance.ClaimsAddress = Convert.ToString(drPatientPrimaryInsurance["Address"]);
                mergeTagsData.PrimaryInsurance.City = Convert.ToString(drPatientPrimaryInsurance["City"]);
                mergeTagsData.PrimaryInsurance.State = Convert.ToString(drPatientPrimaryInsurance["State"]);
                mergeTagsData.PrimaryInsurance.Zip = Convert.ToString(drPatientPrimaryInsurance["Zip"]);
                mergeTagsData.PrimaryInsurance.Zip4 = Convert.ToString(drPatientPrimaryInsurance["Zip4"]);
                mergeTagsData.PrimaryInsurance.Phone = Convert.ToString(drPatientPrimaryInsurance["Phone"]);
                mergeTagsData.PrimaryInsurance.Fax = Convert.ToString(drPatientPrimaryInsurance["Fax"]);
                mergeTagsData.PrimaryInsurance.InNetworkCopay = Convert.ToDouble(drPatientPrimaryInsurance["INBCopay"]);
                mergeTagsData.PrimaryInsurance.OutofNetworkCopay = Convert.ToDouble(drPatientPrimaryInsurance["ONBCopay"]);

                int nInsuredType = Convert.ToInt32(drPatientPrimaryInsurance["InsuredType"]);
                if (nInsuredType == 0) {
                    mergeTagsData.PrimaryInsurance.InsuredLastName = mergeTagsData.PersonalInfo.LastName;
                    mergeTagsData.PrimaryInsurance.InsuredFirstName = Convert.ToString(drPatientPrimaryInsurance["iFirstName"]);
                    mergeTagsData.PrimaryInsurance.InsuredRelationship = Convert.ToString(drPatientPrimaryInsurance["iRelationship"]);
                    mergeTagsData.PrimaryInsurance.InsuredEmployerName = Convert.ToString(drPatientPrimaryInsurance["iEmployer"]);
                }
                else if (nInsuredType == 1) {
                    mergeTagsData.PrimaryInsurance.InsuredLastName = Convert.ToString(drPatientPrimaryInsurance["iLastName"]);
                    mergeTagsData.PrimaryInsurance.InsuredFirstName = Convert.ToString(drPatientPrimaryInsurance["iFirstName"]);
                    mergeTagsData.PrimaryInsurance.InsuredRelationship = Convert.ToString(drPatientPrimaryInsurance["iRelationship"]);
                    mergeTagsData.PrimaryInsurance.InsuredEmployerName = Convert.ToString(drPatientPrimaryInsurance["iEmployer"]);
                }
                else if (nInsuredType == 2) {
                    mergeTagsData.PrimaryInsurance.InsuredLastName = Convert.ToString(drPatientPrimaryInsurance["iLastName"]);
                    mergeTagsData.PrimaryInsurance.InsuredFirstName = Convert.ToString(drPatientPrimaryInsurance["iFirstName"]);
                    mergeTagsData.PrimaryInsurance.InsuredRelationship = Convert.ToString(drPatientPrimaryInsurance["iRelationship"]);
                    mergeTagsData.PrimaryInsurance.InsuredEmployerName = Convert.ToString(drPatientPrimaryInsurance["iEmployer"]);
                }
            }
        } // AddPatientPrimaryInsurance

        /// <summary>
        /// Fills only the policy fields. The insured name fields are set here only for type 2.
        /// Types 0 and 1 are filled by the separate Self, SelfEmployer and RespParty calls.
        /// </summary>
        public void AddPatientPrimaryInsurance(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientInsuranceId, out int nInsuredType) {

            nInsuredType = -1;

            if (nPatientInsuranceId <= 0) {
                return;
            }

            if (!mergeTags.Where(m => m.StartsWith("primary_insurance_")).Any()) {
                return;
            }

            // The four i-prefixed insured columns are read together with the policy, but they are
            // used only when InsuredType is 2.
            const string sSQL = @"
SELECT Company
     , Code
     , Policy
     , InsGroup
     , Address
     , City
     , State
     , Zip
     , Zip4
     , Phone
     , Fax
     , INBCopay
     , ONBCopay
     , InsuredType
     , iLastName
     , iFirstName
     , iRelationship
     , iEmployer
  FROM PatientInsurance
 WHERE PatientInsuranceId = ?PatientInsuranceId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientInsuranceId", nPatientInsuranceId } };
            DataRow drPatientPrimaryInsurance = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPrimaryInsurance != null) {
                if (mergeTagsData.PrimaryInsurance == null) {
                    mergeTagsData.PrimaryInsurance = new MergeTagsData._PrimaryInsurance();
                }
                mergeTagsData.PrimaryInsurance.InsuranceCompany = Convert.ToString(drPatientPrimaryInsurance["Company"]);
                mergeTagsData.PrimaryInsurance.InsuranceCode = Convert.ToString(drPatientPrimaryInsurance["Code"]);
                mergeTagsData.PrimaryInsurance.PolicyNumber = Convert.ToString(drPatientPrimaryInsurance["Policy"]);
                mergeTagsData.PrimaryInsurance.GroupNumber = Convert.ToString(drPatientPrimaryInsurance["InsGroup"]);
                mergeTagsData.PrimaryInsurance.ClaimsAddress = Convert.ToString(drPatientPrimaryInsurance["Address"]);
                mergeTagsData.PrimaryInsurance.City = Convert.ToString(drPatientPrimaryInsurance["City"]);
                mergeTagsData.PrimaryInsurance.State = Convert.ToString(drPatientPrimaryInsurance["State"]);
                mergeTagsData.PrimaryInsurance.Zip = Convert.ToString(drPatientPrimaryInsurance["Zip"]);
                mergeTagsData.PrimaryInsurance.Zip4 = Convert.ToString(drPatientPrimaryInsurance["Zip4"]);
                mergeTagsData.PrimaryInsurance.Phone = Convert.ToString(drPatientPrimaryInsurance["Phone"]);
                mergeTagsData.PrimaryInsurance.Fax = Convert.ToString(drPatientPrimaryInsurance["Fax"]);
                mergeTagsData.PrimaryInsurance.InNetworkCopay = Convert.ToDouble(drPatientPrimaryInsurance["INBCopay"]);
                mergeTagsData.PrimaryInsurance.OutofNetworkCopay = Convert.ToDouble(drPatientPrimaryInsurance["ONBCopay"]);

                // The type is returned to Get whatever its value. A type other than 0, 1 or 2
                // fills no insured fields in any of the calls.
                nInsuredType = Convert.ToInt32(drPatientPrimaryInsurance["InsuredType"]);
                // Type 2 keeps the insured person's details on the policy row itself, so no second
                // query is needed for it.
                if (nInsuredType == 2) {
                    mergeTagsData.PrimaryInsurance.InsuredLastName = Convert.ToString(drPatientPrimaryInsurance["iLastName"]);
                    mergeTagsData.PrimaryInsurance.InsuredFirstName = Convert.ToString(drPatientPrimaryInsurance["iFirstName"]);
                    mergeTagsData.PrimaryInsurance.InsuredRelationship = Convert.ToString(drPatientPrimaryInsurance["iRelationship"]);
                    mergeTagsData.PrimaryInsurance.InsuredEmployerName = Convert.ToString(drPatientPrimaryInsurance["iEmployer"]);
                }
            }
        } // AddPatientPrimaryInsurance

        /// <summary>
        /// Applies only to insured type 0. Relationship is always "Self" and the names come from
        /// the Patients row.
        /// </summary>
        public void AddPatientPrimaryInsuranceInsuredSelf(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, int nInsuredType) {

            // AddPatientPrimaryInsurance is split into multiple functions so that we can take advantage of PatientResParty. 
            if (nInsuredType != 0) {
                return;
            }

            // This call and SelfEmployer both run for type 0 but check different tag prefixes, so
            // either can run without the other.
            if (!mergeTags.Where(m => m.StartsWith("primary_insurance_insured_")).Any()) {
                return;
            }

            // The names are read again from Patients instead of from PersonalInfo, because that
            // group exists only when personal_info_ tags were requested.
            const string sSQL = @"SELECT LastName, FirstName FROM Patients WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientPrimaryInsurance = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPrimaryInsurance != null) {
                if (mergeTagsData.PrimaryInsurance == null) {
                    mergeTagsData.PrimaryInsurance = new MergeTagsData._PrimaryInsurance();
                }
                mergeTagsData.PrimaryInsurance.InsuredLastName = Convert.ToString(drPatientPrimaryInsurance["LastName"]);
                mergeTagsData.PrimaryInsurance.InsuredFirstName = Convert.ToString(drPatientPrimaryInsurance["FirstName"]);
                // InsuredEmployerName is left to SelfEmployer, which fills it from the patient's
                // employer row when an employer tag is present.
                mergeTagsData.PrimaryInsurance.InsuredRelationship = "Self";
            }
        } // AddPatientPrimaryInsuranceInsuredSelf

        /// <summary>
        /// Used for insured type 0 with an employer tag. The employer name comes from the patient's
        /// own employer record.
        /// </summary>
        public void AddPatientPrimaryInsuranceInsuredSelfEmployer(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, int nInsuredType) {

            // AddPatientPrimaryInsurance is split into multiple functions so that we can take advantage of PatientResParty. 
            if (nInsuredType != 0) {
                return;
            }

            // Only primary_insurance_employer_ tags reach the employer read for type 0.
            if (!mergeTags.Where(m => m.StartsWith("primary_insurance_employer_")).Any()) {
                return;
            }

            // Reads PatientEmployerAddress directly instead of using EmployerAddress, which is
            // filled only when employer_address_ tags are present.
            const string sSQL = @"SELECT Employer FROM PatientEmployerAddress WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientPrimaryInsurance = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPrimaryInsurance != null) {
                if (mergeTagsData.PrimaryInsurance == null) {
                    mergeTagsData.PrimaryInsurance = new MergeTagsData._PrimaryInsurance();
                }
                mergeTagsData.PrimaryInsurance.InsuredEmployerName = Convert.ToString(drPatientPrimaryInsurance["Employer"]);
            }
        } // AddPatientPrimaryInsuranceInsuredSelfEmployer

        /// <summary>
        /// Used for insured type 1. All four insured fields come from the patient's responsible
        /// party row, and either tag family triggers it.
        /// </summary>
        public void AddPatientPrimaryInsuranceInsuredRespParty(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, int nInsuredType) {

            // AddPatientPrimaryInsurance is split into multiple functions so that we can take advantage of PatientResParty. 
            if (nInsuredType != 1) {
                return;
            }

            if (!mergeTags.Where(m => m.StartsWith("primary_insurance_insured_") || m.StartsWith("primary_insurance_employer_")).Any()) {
                return;
            }

            // The responsible party row supplies name, relationship and employer, so this one
            // query serves both the insured and the employer tag families.
            const string sSQL = @"SELECT LastName, FirstName, Relationship, Employer FROM PatientRespParty WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientPrimaryInsurance = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientPrimaryInsurance != null) {
                if (mergeTagsData.PrimaryInsurance == null) {
                    mergeTagsData.PrimaryInsurance = new MergeTagsData._PrimaryInsurance();
                }
                mergeTagsData.PrimaryInsurance.InsuredLastName = Convert.ToString(drPatientPrimaryInsurance["LastName"]);
                mergeTagsData.PrimaryInsurance.InsuredFirstName = Convert.ToString(drPatientPrimaryInsurance["FirstName"]);
                mergeTagsData.PrimaryInsurance.InsuredRelationship = Convert.ToString(drPatientPrimaryInsurance["Relationship"]);
                mergeTagsData.PrimaryInsurance.InsuredEmployerName = Convert.ToString(drPatientPrimaryInsurance["Employer"]);
            }
        } // AddPatientPrimaryInsuranceInsuredRespParty

        public void AddPatientSecondaryInsuranceId(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, out int nPatientInsuranceId2) {

            nPatientInsuranceId2 = 0;

            if (!mergeTags.Where(m => m.StartsWith("secondary_insurance_")).Any()) {
                return;
            }

            // Mirrors the primary lookup, using the default secondary policy id.
            nPatientInsuranceId2 = Client.PatientInsurance.GetSecondaryDefautlIdByPatientId(nPatientId);

        } // AddPatientSecondaryInsuranceId

        public void AddPatientSecondaryInsurance(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientInsuranceId) {

            // For integer ids, the test < 1 is the same as the primary step's <= 0.
            if (nPatientInsuranceId < 1) {
                return;
            }

            if (!mergeTags.Where(m => m.StartsWith("secondary_insurance_")).Any()) {
                return;
            }
            // Unlike the primary query, no InsuredType or insured name columns are read, so
            // SecondaryInsurance receives only policy, address and copay fields.
            string sSQL = @"
SELECT Company
     , Code
     , Policy
     , InsGroup
     , Address
     , City
     , State
     , Zip
     , Zip4
     , Phone
     , Fax
     , INBCopay
     , ONBCopay
  FROM PatientInsurance 
 WHERE PatientInsuranceId = ?PatientInsuranceId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientInsuranceId", nPatientInsuranceId } };
            DataRow drPatientSecondaryInsurance = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientSecondaryInsurance != null) {
                if (mergeTagsData.SecondaryInsurance == null) {
                    mergeTagsData.SecondaryInsurance = new MergeTagsData._SecondaryInsurance();
                }
                mergeTagsData.SecondaryInsurance.InsuranceCompany = Convert.ToString(drPatientSecondaryInsurance["Company"]);
                mergeTagsData.SecondaryInsurance.InsuranceCode = Convert.ToString(drPatientSecondaryInsurance["Code"]);
                mergeTagsData.SecondaryInsurance.PolicyNumber = Convert.ToString(drPatientSecondaryInsurance["Policy"]);
                mergeTagsData.SecondaryInsurance.GroupNumber = Convert.ToString(drPatientSecondaryInsurance["InsGroup"]);
                mergeTagsData.SecondaryInsurance.ClaimsAddress = Convert.ToString(drPatientSecondaryInsurance["Address"]);
                mergeTagsData.SecondaryInsurance.City = Convert.ToString(drPatientSecondaryInsurance["City"]);
                mergeTagsData.SecondaryInsurance.State = Convert.ToString(drPatientSecondaryInsurance["State"]);
                mergeTagsData.SecondaryInsurance.Zip = Convert.ToString(drPatientSecondaryInsurance["Zip"]);
                mergeTagsData.SecondaryInsurance.Zip4 = Convert.ToString(drPatientSecondaryInsurance["Zip4"]);
                mergeTagsData.SecondaryInsurance.Phone = Convert.ToString(drPatientSecondaryInsurance["Phone"]);
                mergeTagsData.SecondaryInsurance.Fax = Convert.ToString(drPatientSecondaryInsurance["Fax"]);
                mergeTagsData.SecondaryInsurance.InNetworkCopay = Convert.ToDouble(drPatientSecondaryInsurance["INBCopay"]);
                mergeTagsData.SecondaryInsurance.OutofNetworkCopay = Convert.ToDouble(drPatientSecondaryInsurance["ONBCopay"]);
            }
        } // AddPatientSecondaryInsurance

        public void AddPatientRespParty(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("responsible_party_")).Any()) {
                return;
            }

            // One row feeds two groups. The employer columns carry an Employer prefix in the table
            // and are stored without it in ResponsiblePartyEmployer.
            const string sSQL = @"
SELECT Relationship
     , LastName
     , FirstName
     , MiddleInitial
     , NickName
     , DOB
     , SSN
     , Address
     , Apt
     , City
     , State
     , Zip
     , Zip4
     , HomePhone
     , Cell
     , Employer
     , EmployerAddress
     , EmployerCity
     , EmployerState
     , EmployerZip
     , EmployerZip4
     , EmployerPhone
     , EmployerFax
     , Occupation
  FROM PatientRespParty 
 WHERE PatientId = ?PatientId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientRespParty = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientRespParty != null) {
                if (mergeTagsData.ResponsibleParty == null) {
                    mergeTagsData.ResponsibleParty = new MergeTagsData._ResponsibleParty();
                }
                mergeTagsData.ResponsibleParty.Relationship = Convert.ToString(drPatientRespParty["Relationship"]);
                mergeTagsData.ResponsibleParty.LastName = Convert.ToString(drPatientRespParty["LastName"]);
                mergeTagsData.ResponsibleParty.FirstName = Convert.ToString(drPatientRespParty["FirstName"]);
                mergeTagsData.ResponsibleParty.MiddleInitial = Convert.ToString(drPatientRespParty["MiddleInitial"]);
                mergeTagsData.ResponsibleParty.NickName = Convert.ToString(drPatientRespParty["NickName"]);
                // A NULL DOB throws in the same way as the patient DOB.
                mergeTagsData.ResponsibleParty.DOB = Convert.ToDateTime(drPatientRespParty["DOB"]);
                mergeTagsData.ResponsibleParty.SSN = Convert.ToString(drPatientRespParty["SSN"]);
                mergeTagsData.ResponsibleParty.Address = Convert.ToString(drPatientRespParty["Address"]);
                mergeTagsData.ResponsibleParty.City = Convert.ToString(drPatientRespParty["City"]);
                mergeTagsData.ResponsibleParty.State = Convert.ToString(drPatientRespParty["State"]);
                mergeTagsData.ResponsibleParty.Zip = Convert.ToString(drPatientRespParty["Zip"]);
                mergeTagsData.ResponsibleParty.Zip4 = Convert.ToString(drPatientRespParty["Zip4"]);
                mergeTagsData.ResponsibleParty.HomePhone = Convert.ToString(drPatientRespParty["HomePhone"]);
                mergeTagsData.ResponsibleParty.CellPhone = Convert.ToString(drPatientRespParty["Cell"]);
                // ResponsiblePartyEmployer is created from the same row, so responsible_party_
                // tags alone fill both groups and there is no separate employer tag check.
                if (mergeTagsData.ResponsiblePartyEmployer == null) {
                    mergeTagsData.ResponsiblePartyEmployer = new MergeTagsData._ResponsiblePartyEmployer();
                }
                mergeTagsData.ResponsiblePartyEmployer.Employer = Convert.ToString(drPatientRespParty["Employer"]);
                mergeTagsData.ResponsiblePartyEmployer.Address = Convert.ToString(drPatientRespParty["EmployerAddress"]);
                mergeTagsData.ResponsiblePartyEmployer.City = Convert.ToString(drPatientRespParty["EmployerCity"]);
                mergeTagsData.ResponsiblePartyEmployer.State = Convert.ToString(drPatientRespParty["EmployerState"]);
                mergeTagsData.ResponsiblePartyEmployer.Zip = Convert.ToString(drPatientRespParty["EmployerZip"]);
                mergeTagsData.ResponsiblePartyEmployer.Zip4 = Convert.ToString(drPatientRespParty["EmployerZip4"]);
                mergeTagsData.ResponsiblePartyEmployer.Phone = Convert.ToString(drPatientRespParty["EmployerPhone"]);
                mergeTagsData.ResponsiblePartyEmployer.Fax = Convert.ToString(drPatientRespParty["EmployerFax"]);
                mergeTagsData.ResponsiblePartyEmployer.Occupation = Convert.ToString(drPatientRespParty["Occupation"]);
            }
        } // AddPatientRespParty

        /// <summary>
        /// All the out ids default to 0 and the details to empty. When no pathway tag is requested
        /// or no plan row exists, the later lookups get id 0.
        /// </summary>
        public void AddTreatmentPathway(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientTreatmentPlanId, int nPatientId, 
            out int nCoordinatorId, 
            out int nNurseId, 
            out int nAnesthesiologistId, 
            out int nOfficeFacilityId, 
            out int nProcFacilityId, 
            out int nRecoveryFacilityId, 
            out int nNextApptdateId, 
            out int nProcedureDateId, 
            out int nReferralSourceId1, 
            out string strReferralDetail1,
            out int nReferralSourceId2, 
            out string strReferralDetail2, 
            out int nReferralSourceId3, 
            out string strReferralDetail3, 
            out int nProviderId) {

            // Out parameters must be assigned before any return, so each one gets its default
            // first. Get relies on these zeros and empty details when the pathway is skipped.
            nCoordinatorId = 0;
            nNurseId = 0;
            nAnesthesiologistId = 0;
            nOfficeFacilityId = 0;
            nProcFacilityId = 0;
            nRecoveryFacilityId = 0;
            nNextApptdateId = 0;
            nProcedureDateId = 0;
            nReferralSourceId1 = 0;
            // The details default to empty strings rather than null, so the referral steps never
            // receive a null detail from here.
            strReferralDetail1 = "";
            nReferralSourceId2 = 0;
            strReferralDetail2 = "";
            nReferralSourceId3 = 0;
            strReferralDetail3 = "";
            nProviderId = 0;

            // The second prefix is already covered by "treatment_pathway_". Every treatment
            // pathway tag loads this row.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_") || m.StartsWith("treatment_pathway_prev_appt_coordinator")).Any()) {
                return;
            }

            // An id below 1 means "use the patient's plan" and is looked up through
            // GetMRIdByPatientId. The same resolution is repeated in
            // AddTreatmentPathwayAppointments.
            nPatientTreatmentPlanId = GetPatientTreatmentPlanId(nPatientTreatmentPlanId, nPatientId);
            // Only ids and referral details come from the plan row. Names, facilities and
            // appointments are read by the lookups that Get makes with these ids. Any NULL id
            // column throws in Convert.ToInt32.
            string sSQL = @"
                SELECT 
                    CoordinatorId, NurseId, AnesthesiologistId, FacilityId, ProcFacilityId, RecoveryFacilityId,
                    NextApptdateId, ProcedureDateId,
                    ReferralSourceId, RefSourceDetail, ReferralSourceId2, RefSourceDetail2, ReferralSourceId3, RefSourceDetail3, ProviderId
                FROM PatientTreatmentPlans
                WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId;
                ";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientTreatmentPlanId", nPatientTreatmentPlanId } };
            DataRow drInfo = Client.GetDataRow(sSQL, dictParameters, null, null);
            // When no plan row matches, every out value keeps its default, and the dependent
            // lookups run with id 0.
            if (drInfo != null) {
                nCoordinatorId = Convert.ToInt32(drInfo["CoordinatorId"]);
                nNurseId = Convert.ToInt32(drInfo["NurseId"]);
                nAnesthesiologistId = Convert.ToInt32(drInfo["AnesthesiologistId"]);
                nOfficeFacilityId = Convert.ToInt32(drInfo["FacilityId"]);
                nProcFacilityId = Convert.ToInt32(drInfo["ProcFacilityId"]);
                nRecoveryFacilityId = Convert.ToInt32(drInfo["RecoveryFacilityId"]);
                nNextApptdateId = Convert.ToInt32(drInfo["NextApptdateId"]);
                nProcedureDateId = Convert.ToInt32(drInfo["ProcedureDateId"]);
                nReferralSourceId1 = Convert.ToInt32(drInfo["ReferralSourceId"]);
                strReferralDetail1 = Convert.ToString(drInfo["RefSourceDetail"]);
                nReferralSourceId2 = Convert.ToInt32(drInfo["ReferralSourceId2"]);
                strReferralDetail2 = Convert.ToString(drInfo["RefSourceDetail2"]);
                nReferralSourceId3 = Convert.ToInt32(drInfo["ReferralSourceId3"]);
                strReferralDetail3 = Convert.ToString(drInfo["RefSourceDetail3"]);
                // This is the first link of the provider chain in Get: provider row, then user id,
                // then signature storage id.
                nProviderId = Convert.ToInt32(drInfo["ProviderId"]);
            }
        }
        
        public void AddTreatmentPathwayPreviousAppointment(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // The tag is checked by prefix only. The query does not use the treatment plan and
            // takes the patient's latest past appointment, whatever plan it belongs to.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_prev_appt_")).Any()) {
                return;
            }

            // ApptDate < CURDATE() compares against midnight today on the database clock, so an
            // appointment earlier today does not count as previous.
            const string sSQL = @"
SELECT ApptDate, ApptDuration, Provider, Reason, Comments
  FROM PatientAppointments
 WHERE PatientId = ?PatientId
   AND DeletedUserId = 0
   AND Cancelled = 0
   AND ApptDate < CURDATE()
 ORDER BY ApptDate DESC LIMIT 1";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drTreatmentPrevAppt = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drTreatmentPrevAppt != null) {
                if (mergeTagsData.TreatmentPathwayPrevAppt == null) {
                    mergeTagsData.TreatmentPathwayPrevAppt = new MergeTagsData._TreatmentPathwayPrevAppt();
                }
                // A NULL ApptDate or ApptDuration on the chosen row throws in these conversions.
                mergeTagsData.TreatmentPathwayPrevAppt.DateTime = Convert.ToDateTime(drTreatmentPrevAppt["ApptDate"]);
                mergeTagsData.TreatmentPathwayPrevAppt.Duration = Convert.ToInt32(drTreatmentPrevAppt["ApptDuration"]);
                mergeTagsData.TreatmentPathwayPrevAppt.Provider = Convert.ToString(drTreatmentPrevAppt["Provider"]);
                mergeTagsData.TreatmentPathwayPrevAppt.Reason = Convert.ToString(drTreatmentPrevAppt["Reason"]);
                mergeTagsData.TreatmentPathwayPrevAppt.Comments = Convert.ToString(drTreatmentPrevAppt["Comments"]);
            }
        }   // AddTreatmentPathwayPreviousAppointment

        public void AddTreatmentPathwayPreviousAppointmentCoordinator(MergeTagsData mergeTagsData, string[] mergeTags, int nCoordinatorId) {

            // Coordinator tags also match treatment_pathway_, so the plan has been read and
            // nCoordinatorId is the plan's coordinator or 0.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_prev_appt_coordinator")).Any()) {
                return;
            }

            // Only the two name fields are read. They go into the previous-appointment group, not
            // into TreatmentPathwayOthers.
            const string sSQL = @"
SELECT LastName, FirstName  
  FROM Coordinators 
 WHERE CoordinatorId = ?CoordinatorId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?CoordinatorId", nCoordinatorId } };
            DataRow drCoordinator = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drCoordinator != null) {
                if (mergeTagsData.TreatmentPathwayPrevAppt == null) {
                    mergeTagsData.TreatmentPathwayPrevAppt = new MergeTagsData._TreatmentPathwayPrevAppt();
                }
                mergeTagsData.TreatmentPathwayPrevAppt.CoordinatorLastName = Convert.ToString(drCoordinator["LastName"]);
                mergeTagsData.TreatmentPathwayPrevAppt.CoordinatorFirstName = Convert.ToString(drCoordinator["FirstName"]);
            }
        }   // AddTreatmentPathwayPreviousAppointmentCoordinator

        public void AddTreatmentPathwayNextAppointment(MergeTagsData mergeTagsData, string[] mergeTags, int nApptId) {

            // Next-appointment tags also start with treatment_pathway_, so AddTreatmentPathway has
            // always read the plan before this runs. nApptId is the plan's NextApptdateId or 0.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_next_appt_")).Any()) {
                return;
            }

            // Loads by the id stored on the treatment plan, so a cancelled appointment still
            // appears if the plan points to it.
            const string sSQL = @"
SELECT ApptDate, ApptDuration, Provider, Reason, Comments
  FROM          PatientAppointments
 WHERE ApptId = ?ApptId
   AND DeletedUserId = 0";
            // The appointment is read by its id alone. DeletedUserId = 0 hides a deleted
            // appointment, and the group then stays null.
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?ApptId", nApptId } };
            DataRow drTreatmentNextAppt =  Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drTreatmentNextAppt != null) {
                if (mergeTagsData.TreatmentPathwayNextAppt == null) {
                    mergeTagsData.TreatmentPathwayNextAppt = new MergeTagsData._TreatmentPathwayNextAppt();
                }
                mergeTagsData.TreatmentPathwayNextAppt.DateTime = Convert.ToDateTime(drTreatmentNextAppt["ApptDate"]);
                mergeTagsData.TreatmentPathwayNextAppt.Duration = Convert.ToInt32(drTreatmentNextAppt["ApptDuration"]);
                mergeTagsData.TreatmentPathwayNextAppt.Provider = Convert.ToString(drTreatmentNextAppt["Provider"]);
                mergeTagsData.TreatmentPathwayNextAppt.Reason = Convert.ToString(drTreatmentNextAppt["Reason"]);
                mergeTagsData.TreatmentPathwayNextAppt.Comments = Convert.ToString(drTreatmentNextAppt["Comments"]);
            }
        }

        public void AddTreatmentPathwayNextProcAppointment(MergeTagsData mergeTagsData, string[] mergeTags, int nApptId) {

            // Same pattern as the next appointment, but keyed by the plan's ProcedureDateId and
            // stored in TreatmentPathwayProcAppt.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_proc_appt_")).Any()) {
                return;
            }

            // The query text matches the next-appointment query. Only the id passed in and the
            // target group differ.
            const string sSQL = @"
SELECT ApptDate, ApptDuration, Provider, Reason, Comments
  FROM          PatientAppointments
 WHERE ApptId = ?ApptId
   AND DeletedUserId = 0";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?ApptId", nApptId } };
            DataRow drTreatmentProcAppt = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drTreatmentProcAppt != null) {
                if (mergeTagsData.TreatmentPathwayProcAppt == null) {
                    mergeTagsData.TreatmentPathwayProcAppt = new MergeTagsData._TreatmentPathwayProcAppt();
                }
                mergeTagsData.TreatmentPathwayProcAppt.DateTime = Convert.ToDateTime(drTreatmentProcAppt["ApptDate"]);
                mergeTagsData.TreatmentPathwayProcAppt.Duration = Convert.ToInt32(drTreatmentProcAppt["ApptDuration"]);
                mergeTagsData.TreatmentPathwayProcAppt.Provider = Convert.ToString(drTreatmentProcAppt["Provider"]);
                mergeTagsData.TreatmentPathwayProcAppt.Reason = Convert.ToString(drTreatmentProcAppt["Reason"]);
                mergeTagsData.TreatmentPathwayProcAppt.Comments = Convert.ToString(drTreatmentProcAppt["Comments"]);
            }
        }

        /// <summary>
        /// nProviderId is the plan's provider. nUserId goes back to Get for the signature id lookup
        /// and stays 0 when the provider tags are absent or the row is missing.
        /// </summary>
        public void AddTreatmentPathwayProvider(MergeTagsData mergeTagsData, string[] mergeTags, int nProviderId, out int nUserId) {

            nUserId = 0;

            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_provider_")).Any()) {
                return;
            }

            // Provider is a single display-name column, stored as Name. UserId is read last and is
            // not stored in the group.
            const string sSQL = "SELECT Provider, License, Email, Address, City, State, Zip, Zip4, Phone, Fax, UserId FROM Providers WHERE ProviderId = ?ProviderId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?ProviderId", nProviderId } };
            DataRow drTreatmentProvider = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drTreatmentProvider != null) {
                if (mergeTagsData.TreatmentPathwayProvider == null) {
                    mergeTagsData.TreatmentPathwayProvider = new MergeTagsData._TreatmentPathwayProvider();
                }
                mergeTagsData.TreatmentPathwayProvider.Name = Convert.ToString(drTreatmentProvider["Provider"]);
                mergeTagsData.TreatmentPathwayProvider.License = Convert.ToString(drTreatmentProvider["License"]);
                mergeTagsData.TreatmentPathwayProvider.Email = Convert.ToString(drTreatmentProvider["Email"]);
                mergeTagsData.TreatmentPathwayProvider.Address = Convert.ToString(drTreatmentProvider["Address"]);
                mergeTagsData.TreatmentPathwayProvider.City = Convert.ToString(drTreatmentProvider["City"]);
                mergeTagsData.TreatmentPathwayProvider.State = Convert.ToString(drTreatmentProvider["State"]);
                mergeTagsData.TreatmentPathwayProvider.Zip = Convert.ToString(drTreatmentProvider["Zip"]);
                mergeTagsData.TreatmentPathwayProvider.Zip4 = Convert.ToString(drTreatmentProvider["Zip4"]);
                mergeTagsData.TreatmentPathwayProvider.Phone = Convert.ToString(drTreatmentProvider["Phone"]);
                mergeTagsData.TreatmentPathwayProvider.Fax = Convert.ToString(drTreatmentProvider["Fax"]);

                // UserId links the provider to a login user, whose Users row holds the signature
                // storage id. A NULL link throws in Convert.ToInt32.
                nUserId = Convert.ToInt32(drTreatmentProvider["UserId"]);
            }
        }

        public void AddTreatmentPathwayProviderSignatureId(MergeTagsData mergeTagsData, string[] mergeTags, int nUserId, out int nSignatureStorageId) {

            nSignatureStorageId = 0;

            // The tag test runs before the query, so without a signature tag the Users row is not
            // read and the storage id stays 0.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_provider_signature")).Any()) {
                return;
            }

            // Reads the same SignatureStorageId column that AddSystemUser reads for the logged-in
            // user, but here for the provider's user.
            const string sSQL = "SELECT SignatureStorageId FROM Users WHERE UserId = ?UserId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?UserId", nUserId } };
            DataRow drProvider = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drProvider != null) {
                nSignatureStorageId = Convert.ToInt32(drProvider["SignatureStorageId"]);
            }
        }

        public void AddTreatmentPathwayProviderSignature(MergeTagsData mergeTagsData, string[] mergeTags, int nSignatureStorageId) {

            // Signature tags also start with treatment_pathway_provider_, so the provider row has
            // been read before this runs.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_provider_signature")).Any()) {
                return;
            }

            if (nSignatureStorageId <= 0) {
                return;
            }

            // The bytes are stored as returned. A null download leaves Signature unset, as with
            // the system signature.
            byte[] byProviderSignature = Client.Storage.Download(nSignatureStorageId);
            if (byProviderSignature != null) {
                if (mergeTagsData.TreatmentPathwayProvider == null) {
                    mergeTagsData.TreatmentPathwayProvider = new MergeTagsData._TreatmentPathwayProvider();
                }
                mergeTagsData.TreatmentPathwayProvider.Signature = byProviderSignature;
            }
        }   // AddTreatmentPathwayProviderSignature

        public void AddTreatmentPathwayAssistant(MergeTagsData mergeTagsData, string[] mergeTags, int nNurseId) {

            // The assistant comes from the Nurses table through the plan's NurseId, and both name
            // fields are set from one row.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_others_assistant")).Any()) {
                return;
            }

            // A NurseId of 0, from a plan without an assistant or no plan, is queried like any
            // other id.
            const string sSQL = "SELECT FirstName, LastName FROM Nurses WHERE NurseId = ?NurseId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?NurseId", nNurseId } };
            DataRow drAssistant = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drAssistant != null) {
                if (mergeTagsData.TreatmentPathwayOthers == null) {
                    mergeTagsData.TreatmentPathwayOthers = new MergeTagsData._TreatmentPathwayOthers();
                }
                mergeTagsData.TreatmentPathwayOthers.AssistantLastName = Convert.ToString(drAssistant["LastName"]);
                mergeTagsData.TreatmentPathwayOthers.AssistantFirstName = Convert.ToString(drAssistant["FirstName"]);
            }
        }   // AddTreatmentPathwayAssistant

        public void AddTreatmentPathwayCoordinator(MergeTagsData mergeTagsData, string[] mergeTags, int nCoordinatorId) {

            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_others_coordinator")).Any()) {
                return;
            }

            // Same Coordinators table as the previous-appointment coordinator, but the result is
            // stored in TreatmentPathwayOthers under a separate tag prefix.
            const string sSQL = "SELECT FirstName, LastName FROM Coordinators WHERE CoordinatorId = ?CoordinatorId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?CoordinatorId", nCoordinatorId } };
            DataRow drCoordinator = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drCoordinator != null) {
                if (mergeTagsData.TreatmentPathwayOthers == null) {
                    mergeTagsData.TreatmentPathwayOthers = new MergeTagsData._TreatmentPathwayOthers();
                }
                mergeTagsData.TreatmentPathwayOthers.CoordinatorLastName = Convert.ToString(drCoordinator["LastName"]);
                mergeTagsData.TreatmentPathwayOthers.CoordinatorFirstName = Convert.ToString(drCoordinator["FirstName"]);
            }
        }   // AddTreatmentPathwayCoordinator

        public void AddTreatmentPathwayAnesthesiologist(MergeTagsData mergeTagsData, string[] mergeTags, int nAnesthesiologistId) {

            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_others_anesthesiologist")).Any()) {
                return;
            }

            // Same two-name pattern, read from Anesthesiologists by the plan's AnesthesiologistId.
            const string sSQL = "SELECT FirstName, LastName FROM Anesthesiologists WHERE AnesthesiologistId = ?AnesthesiologistId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?AnesthesiologistId", nAnesthesiologistId } };
            DataRow drAnesthesiologist = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drAnesthesiologist != null) {
                if (mergeTagsData.TreatmentPathwayOthers == null) {
                    mergeTagsData.TreatmentPathwayOthers = new MergeTagsData._TreatmentPathwayOthers();
                }
                mergeTagsData.TreatmentPathwayOthers.AnesthesiologistLastName = Convert.ToString(drAnesthesiologist["LastName"]);
                mergeTagsData.TreatmentPathwayOthers.AnesthesiologistFirstName = Convert.ToString(drAnesthesiologist["FirstName"]);
            }
        }   // AddTreatmentPathwayAnesthesiologist

        public void AddTreatmentPathwayOffice(MergeTagsData mergeTagsData, string[] mergeTags, int nFacilityId) {

            // Any tag starting with treatment_pathway_office_name loads all eight office fields,
            // so the address and phone fields are filled only when such a tag is present.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_office_name")).Any()) {
                return;
            }

            // The office is a service facility, selected by the plan's FacilityId column.
            const string sSQL = @"
SELECT Name, Address, City, State, Zip, Zip4, Phone, Fax 
  FROM ServiceFacilities 
 WHERE ServiceFacilityId = ?FacilityId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?FacilityId", nFacilityId } };
            DataRow drFacility = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drFacility != null) {
                if (mergeTagsData.TreatmentPathwayOffice == null) {
                    mergeTagsData.TreatmentPathwayOffice = new MergeTagsData._TreatmentPathwayOffice();
                }
                mergeTagsData.TreatmentPathwayOffice.Name = Convert.ToString(drFacility["Name"]);
                mergeTagsData.TreatmentPathwayOffice.Address = Convert.ToString(drFacility["Address"]);
                mergeTagsData.TreatmentPathwayOffice.City = Convert.ToString(drFacility["City"]);
                mergeTagsData.TreatmentPathwayOffice.State = Convert.ToString(drFacility["State"]);
                mergeTagsData.TreatmentPathwayOffice.Zip = Convert.ToString(drFacility["Zip"]);
                mergeTagsData.TreatmentPathwayOffice.Zip4 = Convert.ToString(drFacility["Zip4"]);
                mergeTagsData.TreatmentPathwayOffice.Phone = Convert.ToString(drFacility["Phone"]);
                mergeTagsData.TreatmentPathwayOffice.Fax = Convert.ToString(drFacility["Fax"]);
            }
        }   // AddTreatmentPathwayOffice

        public void AddTreatmentPathwayProcLocation(MergeTagsData mergeTagsData, string[] mergeTags, int nFacilityId) {

            // Same facility query as the office, using the plan's ProcFacilityId and storing the
            // result in TreatmentPathwayProcLocation.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_proc_location_name")).Any()) {
                return;
            }

            const string sSQL = @"
SELECT Name, Address, City, State, Zip, Zip4, Phone, Fax 
  FROM ServiceFacilities 
 WHERE ServiceFacilityId = ?FacilityId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?FacilityId", nFacilityId } };
            DataRow drFacility = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drFacility != null) {
                if (mergeTagsData.TreatmentPathwayProcLocation == null) {
                    mergeTagsData.TreatmentPathwayProcLocation = new MergeTagsData._TreatmentPathwayProcLocation();
                }
                mergeTagsData.TreatmentPathwayProcLocation.Name = Convert.ToString(drFacility["Name"]);
                mergeTagsData.TreatmentPathwayProcLocation.Address = Convert.ToString(drFacility["Address"]);
                mergeTagsData.TreatmentPathwayProcLocation.City = Convert.ToString(drFacility["City"]);
                mergeTagsData.TreatmentPathwayProcLocation.State = Convert.ToString(drFacility["State"]);
                mergeTagsData.TreatmentPathwayProcLocation.Zip = Convert.ToString(drFacility["Zip"]);
                mergeTagsData.TreatmentPathwayProcLocation.Zip4 = Convert.ToString(drFacility["Zip4"]);
                mergeTagsData.TreatmentPathwayProcLocation.Phone = Convert.ToString(drFacility["Phone"]);
                mergeTagsData.TreatmentPathwayProcLocation.Fax = Convert.ToString(drFacility["Fax"]);
            }
        }   // AddTreatmentPathwayProcLocation

        public void AddTreatmentPathwayRecoveryFacility(MergeTagsData mergeTagsData, string[] mergeTags, int nFacilityId) {

            // Same query again for the plan's RecoveryFacilityId, stored in
            // TreatmentPathwayRecoveryFacility.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_recovery_facility")).Any()) {
                return;
            }

            const string sSQL = @"
SELECT Name, Address, City, State, Zip, Zip4, Phone, Fax 
  FROM ServiceFacilities 
 WHERE ServiceFacilityId = ?FacilityId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?FacilityId", nFacilityId } };
            DataRow drFacility = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drFacility != null) {
                if (mergeTagsData.TreatmentPathwayRecoveryFacility == null) {
                    mergeTagsData.TreatmentPathwayRecoveryFacility = new MergeTagsData._TreatmentPathwayRecoveryFacility();
                }
                mergeTagsData.TreatmentPathwayRecoveryFacility.Name = Convert.ToString(drFacility["Name"]);
                mergeTagsData.TreatmentPathwayRecoveryFacility.Address = Convert.ToString(drFacility["Address"]);
                mergeTagsData.TreatmentPathwayRecoveryFacility.City = Convert.ToString(drFacility["City"]);
                mergeTagsData.TreatmentPathwayRecoveryFacility.State = Convert.ToString(drFacility["State"]);
                mergeTagsData.TreatmentPathwayRecoveryFacility.Zip = Convert.ToString(drFacility["Zip"]);
                mergeTagsData.TreatmentPathwayRecoveryFacility.Zip4 = Convert.ToString(drFacility["Zip4"]);
                mergeTagsData.TreatmentPathwayRecoveryFacility.Phone = Convert.ToString(drFacility["Phone"]);
                mergeTagsData.TreatmentPathwayRecoveryFacility.Fax = Convert.ToString(drFacility["Fax"]);
            }
        }   // AddTreatmentPathwayRecoveryFacility

        public void AddTreatmentPathwayReferral1(MergeTagsData mergeTagsData, string[] mergeTags, int nRefSourceId, string strReferralDetail) {

            // The three referral calls check the same prefix, so one referral tag runs three
            // queries, one for each plan referral slot.
            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_referral_")).Any()) {
                return;
            }

            // Only Label is read here, whereas the patient's own referral source prefers
            // Description.
            const string sSQL = @"SELECT Label FROM RefSource WHERE RefSourceId = ?RefSourceId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?RefSourceId", nRefSourceId } };
            DataRow drReferral = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drReferral != null) {
                if (mergeTagsData.TreatmentPathwayReferral == null) {
                    mergeTagsData.TreatmentPathwayReferral = new MergeTagsData._TreatmentPathwayReferral();
                }
                mergeTagsData.TreatmentPathwayReferral.Source1 = Convert.ToString(drReferral["Label"]);
                // The detail text is stored only when the source row exists, so a detail without a
                // matching source is dropped.
                mergeTagsData.TreatmentPathwayReferral.Detail1 = strReferralDetail;
            }
        }   // AddTreatmentPathwayReferral1

        public void AddTreatmentPathwayReferral2(MergeTagsData mergeTagsData, string[] mergeTags, int nRefSourceId, string strReferralDetail) {

            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_referral_")).Any()) {
                return;
            }

            const string sSQL = @"
SELECT Label FROM RefSource WHERE RefSourceId = ?RefSourceId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?RefSourceId", nRefSourceId } };
            DataRow drReferral = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drReferral != null) {
                if (mergeTagsData.TreatmentPathwayReferral == null) {
                    mergeTagsData.TreatmentPathwayReferral = new MergeTagsData._TreatmentPathwayReferral();
                }
                // Fills the second slot. Source and detail are paired in the same way as in slot
                // one.
                mergeTagsData.TreatmentPathwayReferral.Source2 = Convert.ToString(drReferral["Label"]);
                mergeTagsData.TreatmentPathwayReferral.Detail2 = strReferralDetail;
            }
        }   // AddTreatmentPathwayReferral2

        public void AddTreatmentPathwayReferral3(MergeTagsData mergeTagsData, string[] mergeTags, int nRefSourceId, string strReferralDetail) {

            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_referral_")).Any()) {
                return;
            }

            const string sSQL = @"
SELECT Label 
  FROM RefSource 
 WHERE RefSourceId = ?RefSourceId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?RefSourceId", nRefSourceId } };
            DataRow drReferral = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drReferral != null) {
                if (mergeTagsData.TreatmentPathwayReferral == null) {
                    mergeTagsData.TreatmentPathwayReferral = new MergeTagsData._TreatmentPathwayReferral();
                }
                // Third slot, with the same rule: without a source row, neither Source3 nor
                // Detail3 is set.
                mergeTagsData.TreatmentPathwayReferral.Source3 = Convert.ToString(drReferral["Label"]);
                mergeTagsData.TreatmentPathwayReferral.Detail3 = strReferralDetail;
            }
        }   // AddTreatmentPathwayReferral3

        /// <summary>
        /// Builds four HTML line lists from all of the patient's non-deleted appointments, in date
        /// order, including past and cancelled ones. "Other" excludes the treatment plan's next
        /// appointment and next procedure appointment. The TF lists keep only the rows linked to
        /// the resolved treatment plan.
        /// </summary>
        public void AddTreatmentPathwayAppointments(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, int nPatientTreatmentPlanId, int nNextApptId, int nNextProcApptId) {

            if (!mergeTags.Where(m => m.StartsWith("treatment_pathway_appointments_")).Any()) {
                return;
            }

            // Falls back to the patient's plan when no plan id is given. The TF lists are then
            // matched against that plan.
            nPatientTreatmentPlanId = GetPatientTreatmentPlanId(nPatientTreatmentPlanId, nPatientId);
            // The LEFT JOIN keeps appointments that have no category-0 procedure-of-interest row,
            // and IFNULL gives them plan id 0. They appear in All and Other, and reach the TF
            // lists only if the resolved plan id is itself 0.
            const string sSQL = @"
                SELECT 
                    PatientAppointments.ApptId, 
                    PatientAppointments.ApptDate, 
                    PatientAppointments.ApptDuration,
                    PatientAppointments.Provider, 
                    PatientAppointments.Reason, 
                    IFNULL(PatientAppointmentProcedureOfInterests.PatientTreatmentPlanId, 0) AS PatientTreatmentPlanId
                FROM PatientAppointments 
                LEFT JOIN PatientAppointmentProcedureOfInterests ON PatientAppointmentProcedureOfInterests.PatientAppointmentId = PatientAppointments.ApptId AND patientappointmentprocedureofinterests.ProcedureCategoryId = 0
                WHERE PatientAppointments.DeletedUserId = 0 
                    AND PatientAppointments.PatientId = ?PatientId 
                ORDER BY PatientAppointments.ApptDate
                ";
            // All four lists start empty, so a patient without appointments still gets the group,
            // with four empty strings.
            string sAllAppts = "";
            string sOtherAppts = "";
            string sTFAllAppts = "";
            string sTFOtherAppts = "";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataTable dtAppointments = Client.GetDataTable(sSQL, dictParameters, null, null);
            // Rows arrive in ascending ApptDate order, so each list reads from the earliest
            // appointment to the latest.
            foreach (DataRow row in dtAppointments.Rows) {
                int ApptId = Convert.ToInt32(row["ApptId"]);
                DateTime ApptDate = Convert.ToDateTime(row["ApptDate"]);
                int ApptDuration = Convert.ToInt32(row["ApptDuration"]);
                string Provider = Convert.ToString(row["Provider"]);
                string Reason = Convert.ToString(row["Reason"]);
                // The plan id for each row, 0 for appointments that the join does not tie to a
                // plan.
                int TreatPlanId = Convert.ToInt32(row["PatientTreatmentPlanId"]);

                // Example line: "3/4/2024 9:30 AM 1 hr 15 mins Provider Reason<br>". The date and
                // time use the current thread culture, not the practice culture.
                string s = String.Format("{0:d} {1:t} {2} {3} {4}<br>", ApptDate, ApptDate, GetDuration(ApptDuration), Provider, Reason);
                sAllAppts += s;
                // Example: with next appointment 501 and procedure appointment 502, rows 500 to
                // 503 all go to All, while only 500 and 503 go to Other.
                if (ApptId != nNextApptId && ApptId != nNextProcApptId) {
                    sOtherAppts += s;
                }

                // The TF lists use the same line text, filtered to the resolved plan. TFOther also
                // drops the next and procedure appointments.
                if (TreatPlanId == nPatientTreatmentPlanId) {
                    sTFAllAppts += s;
                    if (ApptId != nNextApptId && ApptId != nNextProcApptId) {
                        sTFOtherAppts += s;
                    }
                }
            }
            // The group is created after the loop, however many lines were built.
            if (mergeTagsData.TreatmentPathwayAppointments == null) {
                mergeTagsData.TreatmentPathwayAppointments = new MergeTagsData._TreatmentPathwayAppointments();
            }
            mergeTagsData.TreatmentPathwayAppointments.All = sAllAppts;
            mergeTagsData.TreatmentPathwayAppointments.Other = sOtherAppts;
            mergeTagsData.TreatmentPathwayAppointments.TFAll = sTFAllAppts;
            mergeTagsData.TreatmentPathwayAppointments.TFOther = sTFOtherAppts;
        }   // AddTreatmentPathwayAppointments

        /// <summary>
        /// The three out ids are 0 when no appointment tag is requested or no upcoming appointment
        /// exists. The facility lookup that follows then finds nothing.
        /// </summary>
        public void AddAppointment(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId, out int nApptId, out int nReasonApptCancelId, out int nFacilityId) {
            
            nApptId = 0;
            nFacilityId = 0;
            nReasonApptCancelId = 0;

            // Tags under appointment_cancelled_appointment_ and appointment_facility_ also start
            // with appointment_, so this query runs for them as well and supplies the facility id
            // that AddAppointmentFacility needs.
            if (!mergeTags.Where(m => m.StartsWith("appointment_")).Any()) {
                return;
            }

            // "Next" means the earliest non-cancelled appointment within the last 24 hours or
            // later. An appointment earlier today therefore still counts as next.
            string sSQL = @"
                SELECT ApptId, ApptDate, ApptDuration, Provider, Reason, Comments, ReasonApptCancelId, ServiceFacilityId
                FROM PatientAppointments 
                WHERE DeletedUserID = 0 
                    AND Cancelled = 0 
                    AND PatientId = ?PatientId
                    AND ApptDate > DATE_ADD(NOW(), INTERVAL -1 DAY) 
                ORDER BY ApptDate
                LIMIT 1";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientAppt = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientAppt != null) {
                if (mergeTagsData.Appointment == null) {
                    mergeTagsData.Appointment = new MergeTagsData._Appointment();
                }

                // Date, duration, provider, reason and comments describe the upcoming appointment.
                // A NULL ApptDate or ApptDuration throws in the conversion.
                mergeTagsData.Appointment.DateTime = Convert.ToDateTime(drPatientAppt["ApptDate"]);
                mergeTagsData.Appointment.Duration = Convert.ToInt32(drPatientAppt["ApptDuration"]);
                mergeTagsData.Appointment.Provider = Convert.ToString(drPatientAppt["Provider"]);
                mergeTagsData.Appointment.Reason = Convert.ToString(drPatientAppt["Reason"]);
                mergeTagsData.Appointment.Comments = Convert.ToString(drPatientAppt["Comments"]);

                // The cancelled fields are first filled from the next appointment. When a
                // cancelled-appointment tag is present, AddAppointmentCancel runs later in Get and
                // overwrites them with the latest cancelled appointment.
                mergeTagsData.Appointment.CancelledAppointmentDateTime = Convert.ToDateTime(drPatientAppt["ApptDate"]);
                mergeTagsData.Appointment.CancelledAppointmentProvider = Convert.ToString(drPatientAppt["Provider"]);

                nApptId = Convert.ToInt32(drPatientAppt["ApptId"]);
                nReasonApptCancelId = Convert.ToInt32(drPatientAppt["ReasonApptCancelId"]);
                // The facility id goes to AddAppointmentFacility. A NULL ServiceFacilityId throws
                // in Convert.ToInt32.
                nFacilityId = Convert.ToInt32(drPatientAppt["ServiceFacilityId"]);

            }
        }   // AddAppointment

        public void AddRemiderActionEmail(MergeTagsData mergeTagsData, string[] mergeTags, string strReminderActionFriendName, string strReminderActionMyName, string strReminderActionContent) {

            // Reminder action
            if (!mergeTags.Where(m => m.StartsWith("reminder_action_")).Any()) {
                return;
            }

            // No database read: the three values are Get's arguments, copied as passed, including
            // null.
            if (mergeTagsData.ReminderActionEmail == null) {
                mergeTagsData.ReminderActionEmail = new MergeTagsData._ReminderActionEmail();
            }
            mergeTagsData.ReminderActionEmail.FriendName = strReminderActionFriendName;
            mergeTagsData.ReminderActionEmail.MyName = strReminderActionMyName;
            mergeTagsData.ReminderActionEmail.EmailContent = strReminderActionContent;
        }

        public void AddMyJaltaLio(MergeTagsData mergeTagsData, string[] mergeTags, string strMyJaltaLioUrlInvite) {

            if (!mergeTags.Where(m => m.StartsWith("myjaltalio_")).Any()) {
                return;
            }
           
            // The group is created before any configuration is read, so a requested portal tag
            // always gets a MyJaltaLio group, even if every URL ends up empty.
            if (mergeTagsData.MyJaltaLio == null) {
                mergeTagsData.MyJaltaLio = new MergeTagsData._MyJaltaLio();
            }

            // Calculate new MyJaltaLio URL
            string sLabel = string.Empty;
            // These locals collect the server's settings. They stay empty, 0 or false when no
            // server row is found.
            string sLegacyMyJaltaLioUrlInvite = string.Empty;
            string sMyJaltaLioUrlInvite = string.Empty;
            string sMyJaltaLioUrlInviteNew = string.Empty;
            int nMyJaltaLioPracticeId = 0;
            bool bEnabledNewMyJaltaLio = false;

            // Service type 9 selects the HL7 message server whose row holds the portal invite
            // settings.
            int nMyJaltaLioHL7MsgServerId = Client.HL7MessageServers.GetIdByServiceType(9);
            // Uses the same service type that AddMyAppointmentNow uses to find its practice id.
            DataRow drHL7Server = Client.HL7MessageServers.GetById(nMyJaltaLioHL7MsgServerId);
            if (drHL7Server != null) {
                // The legacy link is used only when both the URL and its label are set. Otherwise
                // the caller's strMyJaltaLioUrlInvite is kept.
                if (drHL7Server["UrlInvite"].ToString() != string.Empty && drHL7Server["UrlInviteLabel"].ToString() != string.Empty) {
                    sLabel = drHL7Server["UrlInviteLabel"].ToString();
                    sLegacyMyJaltaLioUrlInvite = drHL7Server["UrlInvite"].ToString();
                    // The practice id replaces the <PID> placeholder in whichever URL is built
                    // below.
                    nMyJaltaLioPracticeId = Convert.ToInt32(drHL7Server["MyJaltaLioPracticeId"]);
                }

                // When both legacy and new URLs are configured, the label and practice id come
                // from the same row, so the overwrite changes nothing.
                if (drHL7Server["NewUrlInvite"].ToString() != string.Empty && drHL7Server["UrlInviteLabel"].ToString() != string.Empty) {
                    sLabel = drHL7Server["UrlInviteLabel"].ToString();
                    sMyJaltaLioUrlInviteNew = drHL7Server["NewUrlInvite"].ToString();
                    nMyJaltaLioPracticeId = Convert.ToInt32(drHL7Server["MyJaltaLioPracticeId"]);
                }

                // The flag is read whenever a server row exists, even when neither URL is
                // configured.
                bEnabledNewMyJaltaLio = Convert.ToBoolean(drHL7Server["EnabledNewMyJaltaLio"]);
            }

            // The test is case-insensitive because of ToUpper, so <pid> and <PID> both count as
            // the placeholder.
            if (sLegacyMyJaltaLioUrlInvite != ""
                && sLegacyMyJaltaLioUrlInvite.ToUpper().Contains("<PID>")) {
                // ToLower applies to the whole URL, so every capital letter in the configured link
                // is lowercased. Each "pid=" is then removed before the placeholder is replaced.
                sLegacyMyJaltaLioUrlInvite = sLegacyMyJaltaLioUrlInvite.ToLower().Replace("pid=", "");
                // Here the query key is added back as "?PID=" followed by the number. The new URL
                // below receives only the number.
                sLegacyMyJaltaLioUrlInvite = sLegacyMyJaltaLioUrlInvite.Replace("<pid>", "?PID=" + nMyJaltaLioPracticeId.ToString());
                // The legacy anchor replaces the caller's invite only here. When the legacy URL is
                // empty or lacks the placeholder, the caller's strMyJaltaLioUrlInvite remains the
                // legacy value.
                strMyJaltaLioUrlInvite = "<a href='" + sLegacyMyJaltaLioUrlInvite + "' target='_blank' style='color:blue; cursor:pointer'>" + sLabel + "</a>";
            }


            // A new URL without a placeholder is still wrapped in an anchor, unchanged and with
            // the same label.
            if (sMyJaltaLioUrlInviteNew != "") {
                if (sMyJaltaLioUrlInviteNew.ToUpper().Contains("<PID>")) {
                    sMyJaltaLioUrlInviteNew = sMyJaltaLioUrlInviteNew.ToLower().Replace("pid=", "");
                    // Only the number is inserted, so the configured URL must supply its own key.
                    // Example: "…/p/<PID>" becomes "…/p/42".
                    sMyJaltaLioUrlInviteNew = sMyJaltaLioUrlInviteNew.Replace("<pid>", nMyJaltaLioPracticeId.ToString());
                }
                // sMyJaltaLioUrlInvite stays empty when no new URL is configured.
                sMyJaltaLioUrlInvite = "<a href='" + sMyJaltaLioUrlInviteNew + "' target='_blank' style='color:blue; cursor:pointer'>" + sLabel + "</a>";
            }

            //Assign the legacy url or if flag is set use the new url
            mergeTagsData.MyJaltaLio.UrlInvite = bEnabledNewMyJaltaLio ? sMyJaltaLioUrlInvite : strMyJaltaLioUrlInvite;

            // Takes the same choice as UrlInvite just above, so both fields hold the same text.
            // With the flag set and no new URL configured, both are empty.
            mergeTagsData.MyJaltaLio.LegacyUrlInvite = bEnabledNewMyJaltaLio ? sMyJaltaLioUrlInvite : strMyJaltaLioUrlInvite;

            //Always add the new url
            mergeTagsData.MyJaltaLio.NewMyJaltaLioUrlInvite = sMyJaltaLioUrlInvite;
        }

        public void AddMyAppointmentNow(MergeTagsData mergeTagsData, string[] mergeTags, string strMyAppointmentNowUrlInvite) {

            if (!mergeTags.Where(m => m.StartsWith("myappointmentnow_")).Any()) {
                return;
            }
           
            if (mergeTagsData.MyAppointmentNow == null) {
                mergeTagsData.MyAppointmentNow = new MergeTagsData._MyAppointmentNow();
            }

            // A missing config row is created with default values and read back, so the rows below
            // are never null.
            DataRow drConfigMyAppointmentNow = Client.ConfigMyAppointmentNOW.GetFirst();
            if (drConfigMyAppointmentNow == null) {
                Client.ConfigMyAppointmentNOW.Insert(0, 0);
                drConfigMyAppointmentNow = Client.ConfigMyAppointmentNOW.GetFirst();
            }
            // Url and UrlLabel come from the first config row, which the previous step guarantees
            // exists.
            string sUrl = Convert.ToString(drConfigMyAppointmentNow["Url"]);
            string sUrlLabel = Convert.ToString(drConfigMyAppointmentNow["UrlLabel"]);

            // Without a <PID> placeholder, the caller's strMyAppointmentNowUrlInvite is used
            // unchanged. The configured URL is then ignored.
            if (sUrl != ""
                && sUrl.ToUpper().Contains("<PID>")) {
                int nMyJaltaLioPracticeId = 0;
                // Looks up the same service type 9 server as AddMyJaltaLio, read again here only
                // for the practice id.
                int nMyJaltaLioHL7MsgServerId = Client.HL7MessageServers.GetIdByServiceType(9);
                DataRow drHL7Server = Client.HL7MessageServers.GetById(nMyJaltaLioHL7MsgServerId);
                if (drHL7Server != null) {
                    nMyJaltaLioPracticeId = Convert.ToInt32(drHL7Server["MyJaltaLioPracticeId"]);
                }
                // The same lowercasing and number-only substitution as the new portal URL. If no
                // HL7 server exists, the practice id becomes 0.
                sUrl = sUrl.ToLower().Replace("pid=", "");
                sUrl = sUrl.Replace("<pid>", nMyJaltaLioPracticeId.ToString());
                // Example: with the label "Book now", the anchor's href has the practice id in
                // place of <pid>, and its text is "Book now".
                strMyAppointmentNowUrlInvite = "<a href='" + sUrl + "' target='_blank' style='color:blue; cursor:pointer'>" + sUrlLabel + "</a>";
            }

            // Without a placeholder this is the caller's value unchanged, which may itself be
            // empty or null.
            mergeTagsData.MyAppointmentNow.Url = strMyAppointmentNowUrlInvite;
        }   // AddMyAppointmentNow

        public void AddTextNow(MergeTagsData mergeTagsData, string[] mergeTags, string strTextNowPhoneNumber) {

            if (!mergeTags.Where(m => m.StartsWith("textnow_")).Any()) {
                return;
            }

            // Only an empty string triggers the correspondence-number fallback. A null number
            // passes through as null.
            if (strTextNowPhoneNumber == "") {
                // The SMS correspondence number replaces an empty phone number only when it is not
                // null.
                string sCorrespondenceNumber = Client.Sms.GetCorrespondencePhoneNumber();
                if (sCorrespondenceNumber != null) {
                    strTextNowPhoneNumber = sCorrespondenceNumber;
                }
            }

            // The group is created even when the number ends up null or empty.
            if (mergeTagsData.TextNow == null) {
                mergeTagsData.TextNow = new MergeTagsData._TextNow();
            }

            // Url holds the phone number text itself, not a link.
            mergeTagsData.TextNow.Url = strTextNowPhoneNumber;
        }   // AddTextNow

        public void AddTotalAwardPoints(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("total_award_points_")).Any()) {
                return;
            }

            // In MySQL, an aggregate with no GROUP BY returns one row even when the patient has no
            // award rows, and IFNULL makes each sum 0. The group is therefore created whenever the
            // tag is present.
            const string sSQL = @"
                SELECT 
                    IFNULL(SUM(AwardPoints),0) AS AwardPoints, 
                    IFNULL(SUM(AwardPointsAmount),0) AS AwardPointsAmount, 
                    IFNULL(SUM((AwardPointsAmount - AwardPointsAmountUsed)),0) AS AwardPointsAmountRemaining
                FROM PatientAwardPoints 
                WHERE PatientId = ?PatientId 
                    AND DeletedUserId = 0";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientId", nPatientId } };
            DataRow drPatientTotalAwardPoints = Client.GetDataRow(sSQL, dictParameters, null, null);
            // The null test is kept for the row returned by GetDataRow, even though the aggregate
            // query yields a row.
            if (drPatientTotalAwardPoints != null) {
                if (mergeTagsData.TotalAwardPoints == null) {
                    mergeTagsData.TotalAwardPoints = new MergeTagsData._TotalAwardPoints();
                }
                // ValueofAwardPoints is the unused remainder: the amount earned minus the amount
                // used, summed over all non-deleted award rows.
                mergeTagsData.TotalAwardPoints.AwardPoints = Convert.ToDouble(drPatientTotalAwardPoints["AwardPoints"]);
                // Example: rows with amounts 50 and 30, of which 20 and 0 are used, give 60.
                mergeTagsData.TotalAwardPoints.ValueofAwardPoints = Convert.ToDouble(drPatientTotalAwardPoints["AwardPointsAmountRemaining"]);
            }
        }

        public void AddPatientMembershipPlan(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientMembershipPlanId) {

            if (!mergeTags.Where(m => m.StartsWith("patient_membership_plan_")).Any()) {
                return;
            }

            const string sSQL = @"
                SELECT
                    PatientChargeDetail.Description, 
                    PatientMembershipPlans.NextDateToApplyPayment, 
                    MembershipPlans.MonthlyCost
                FROM PatientMembershipPlans
                    INNER JOIN PatientChargeDetail ON(PatientChargeDetail.PatientChargeDetailId = PatientMembershipPlans.PatientChargeDetailId) 
                    INNER JOIN MembershipPlans ON(MembershipPlans.Id = PatientMembershipPlans.MembershipPlanId) 
                WHERE PatientMembershipPlans.Id = ?PatientMembershipPlanId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?PatientMembershipPlanId", nPatientMembershipPlanId } };
            DataRow drPatientMembershipPlan = Client.GetDataRow(sSQL, dictParameters, null, null);

            if (drPatientMembershipPlan != null) {
                // Name, date and amount come from the plan tables here. This overload is not
                // called from Get.
                if (mergeTagsData.PatientMembershipPlan == null) {
                    mergeTagsData.PatientMembershipPlan = new MergeTagsData._PatientMembershipPlan();
                }
                mergeTagsData.PatientMembershipPlan.Name = Convert.ToString(drPatientMembershipPlan["Description"]);
                mergeTagsData.PatientMembershipPlan.ChargeDate = Convert.ToDateTime(drPatientMembershipPlan["NextDateToApplyPayment"]);
                mergeTagsData.PatientMembershipPlan.ChargeAmount = Convert.ToDouble(drPatientMembershipPlan["MonthlyCost"]);
            }
        }

        public void AddPatientMembershipPlanName(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientMembershipPlanId) {

            // Runs before the charge step in Get. Name is set here, and the charge step then adds
            // date, amount and card without touching it.
            if (!mergeTags.Where(m => m.StartsWith("patient_membership_plan_name")).Any()) {
                return;
            }

            // Selects the plan's charge description as its name. GROUP BY keeps the result to one
            // row per plan id.
            const string sSQL = @"
                SELECT PatMemPlans.Id AS Id, Pcd.Description AS Name
                FROM PatientMembershipPlans AS PatMemPlans 
                INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId) 
                WHERE PatMemPlans.Id = ?Id 
                GROUP BY PatMemPlans.Id";
            // Unlike the charge step, there is no guard on the id, and the query runs with
            // whatever id was passed.
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?Id", nPatientMembershipPlanId } };
            DataRow drPatientMembershipPlan = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientMembershipPlan != null) {
                if (mergeTagsData.PatientMembershipPlan == null) {
                    mergeTagsData.PatientMembershipPlan = new MergeTagsData._PatientMembershipPlan();
                }
                // The plan's name is the Description of its linked charge detail row.
                mergeTagsData.PatientMembershipPlan.Name = Convert.ToString(drPatientMembershipPlan["Name"]);
            }
        }

        public void AddPatientMembershipPlan(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientMembershipPlanId, DateTime dtPatientMembershipPlanChargeDate, double dPatientMembershipPlanChargeAmount, string strPatientSecurePayNowCardNumber) {

            // A plan id of 0 or less skips the charge fields even when the tag is present, while
            // the name step has no such guard.
            if (nPatientMembershipPlanId <= 0) {
                return;
            }

            if (!mergeTags.Where(m => m.StartsWith("patient_membership_plan_")).Any()) {
                return;
            }

            if (mergeTagsData.PatientMembershipPlan == null) {
                mergeTagsData.PatientMembershipPlan = new MergeTagsData._PatientMembershipPlan();
            }
            // No database read: the charge date, amount and card are copied from Get's arguments
            // as passed.
            mergeTagsData.PatientMembershipPlan.ChargeDate = dtPatientMembershipPlanChargeDate;
            mergeTagsData.PatientMembershipPlan.ChargeAmount = dPatientMembershipPlanChargeAmount;
            mergeTagsData.PatientMembershipPlan.ChargeCard = strPatientSecurePayNowCardNumber;
        }   // AddPatientMembershipPlan

        public void AddRampLead(MergeTagsData mergeTagsData, string[] mergeTags, int nRampLeadId) {

            // The lead id comes from Get's caller. An id of 0 or less means no lead and skips the
            // query.
            if (nRampLeadId <= 0) {
                return;
            }

            if (!mergeTags.Where(m => m.StartsWith("ramp_lead_")).Any()) {
                return;
            }

            // GROUP_CONCAT joins every procedure of interest into one comma-separated list, for
            // example "Botox,Facelift". With no procedures, the list is empty.
            const string sSQL = @"
                SELECT RampLeads.Id, RampLeads.ReceivedDateTime, RampLeads.FirstName, RampLeads.LastName, RampLeads.DOB, RampLeads.MiddleName, RampLeads.Cell, RampLeads.Email, RampLeads.RefSourceId, RampLeads.RefSourceObjId,
                    IFNULL(RefSource.Label, '') AS RefSourceLabel, IFNULL(RefSourceItems.ItemName, '') AS RefSourceItemName,
                    IFNULL(GROUP_CONCAT(ProcedureCategories.ProcedureCategoryId ORDER BY ProcedureCategories.ProcedureCategoryId), '') AS ProcedureOfInterestIds,
                    IFNULL(GROUP_CONCAT(ProcedureCategories.Name ORDER BY ProcedureCategories.Name), '') AS ProcedureOfInterests
                FROM RampLeads
                    LEFT JOIN RefSource ON RampLeads.RefSourceId = RefSource.RefSourceId
                    LEFT JOIN RefSourceItems ON RampLeads.RefSourceObjId = RefSourceItems.RefSourceItemId
                    LEFT JOIN RampLeadsProceduresOfInterest ON RampLeads.Id = RampLeadsProceduresOfInterest.RampLeadId
                    LEFT JOIN ProcedureCategories ON RampLeadsProceduresOfInterest.ProcedureCategoryId = ProcedureCategories.ProcedureCategoryId
               WHERE RampLeads.Id = ?Id";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?Id", nRampLeadId } };
            DataRow drRampLead = Client.GetDataRow(sSQL, dictParameters, null, null);

            if (drRampLead != null) {
                if (mergeTagsData.RampLead == null) {
                    mergeTagsData.RampLead = new MergeTagsData._RampLead();
                }
                // A NULL ReceivedDateTime throws in Convert.ToDateTime, the same conversion used
                // for the DOB below.
                mergeTagsData.RampLead.ReceivedDateTime = Convert.ToDateTime(drRampLead["ReceivedDateTime"]);
                mergeTagsData.RampLead.FirstName = Convert.ToString(drRampLead["FirstName"]);
                mergeTagsData.RampLead.MiddleName = Convert.ToString(drRampLead["MiddleName"]);
                mergeTagsData.RampLead.LastName = Convert.ToString(drRampLead["LastName"]);
                // A lead without a DOB throws, as with the patient DOB.
                mergeTagsData.RampLead.DOB = Convert.ToDateTime(drRampLead["DOB"]);
                mergeTagsData.RampLead.Cell = Convert.ToString(drRampLead["Cell"]);
                mergeTagsData.RampLead.Email = Convert.ToString(drRampLead["Email"]);
                // The source label and item name arrive as empty strings when the lead has no
                // matching source or item, because of the IFNULLs in the query.
                mergeTagsData.RampLead.ReferralSource = Convert.ToString(drRampLead["RefSourceLabel"]);
                mergeTagsData.RampLead.ReferralDetail = Convert.ToString(drRampLead["RefSourceItemName"]);
                // Only the list of names, sorted by name, is kept in the group.
                mergeTagsData.RampLead.ProceduresofInterest = Convert.ToString(drRampLead["ProcedureOfInterests"]);
            }
        }   // AddRampLead

        public void AddPractice(MergeTagsData mergeTagsData, string[] mergeTags) {

            // Practice
            if (!mergeTags.Where(m => m.StartsWith("practice_")).Any()) {
                return;
            }

            if (mergeTagsData.Practice == null) {
                mergeTagsData.Practice = new MergeTagsData._Practice();
            }
            // Name and phone come from Client services rather than from a query here, and both are
            // read whenever any practice_ tag is present.
            mergeTagsData.Practice.Name = Client.Practices.GetDisplayName();
            // The phone is the default facility phone for the global settings, not the phone of
            // any appointment facility.
            mergeTagsData.Practice.PhoneNumber = Client.ServiceFacilities.GetDefaultPhoneByGlobalSettingsId();
        }   // AddPractice

        public void AddTelehealth(MergeTagsData mergeTagsData, string[] mergeTags, int nAppointmentId) {

            // nAppointmentId is the caller's appointment, the same one the reminder actions use,
            // not the next appointment found by AddAppointment.
            if (nAppointmentId <= 0) {
                return;
            }

            if (!mergeTags.Where(m => m.StartsWith("telehealth_")).Any()) {
                return;
            }

            const string sSQL = @"
                SELECT 
                    IFNULL(patientappointmentstelehealth.JoinURL, '') AS TelehealthJoinURL
                FROM PatientAppointments
                    LEFT JOIN {PracticesPrefix}practices AS Practices ON(Practices.MembershipUserName = ?MembershipUserName)
                    LEFT JOIN {PracticesPrefix}patientappointmentstelehealth AS patientappointmentstelehealth ON(patientappointmentstelehealth.PatientAppointmentId = PatientAppointments.ApptId AND patientappointmentstelehealth.PracticeId = Practices.PracticeId AND patientappointmentstelehealth.Deleted = 0)
                WHERE PatientAppointments.ApptId = ?PatientAppointmentId 
                    AND PatientAppointments.DeletedUserId = 0";
            // The telehealth link is joined through the logged-in practice's membership user name.
            // When there is no link, the URL is an empty string.
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?MembershipUserName", Client.LoggedPracticeMembershipUserName }, { "?PatientAppointmentId", nAppointmentId } };
            DataRow drToken = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drToken != null) {
                if (mergeTagsData.Telehealth == null) {
                    mergeTagsData.Telehealth = new MergeTagsData._Telehealth();
                }

                // The URL is an empty string when no live telehealth row joins. A deleted or
                // missing appointment returns no row, so no group is created.
                mergeTagsData.Telehealth.AppointmentJoinURL = Convert.ToString(drToken["TelehealthJoinURL"]);
            }
        }

        public void AddAppointmentCancel(MergeTagsData mergeTagsData, string[] mergeTags, int nReasonApptCancelId, int nPatientId) {

            // These tags also pass the appointment_ check, so when no cancelled appointment
            // exists, the cancelled date and provider keep the next appointment's values.
            if (!mergeTags.Where(m => m.StartsWith("appointment_cancelled_appointment_")).Any()) {
                return;
            }

            // Deleted appointments are not filtered out here, unlike the other appointment
            // queries.
            const string sSQL = "SELECT * FROM PatientAppointments WHERE Cancelled = 1 AND PatientId = ?nPatientId ORDER BY ApptDate DESC LIMIT 1";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?nPatientId", nPatientId } };
            // Takes the latest cancelled appointment by ApptDate, whether it lies in the past or
            // the future.
            DataRow drPatientAppt = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drPatientAppt != null) {
                if (mergeTagsData.Appointment == null) {
                    mergeTagsData.Appointment = new MergeTagsData._Appointment();
                }
                // The same instant is stored twice: as a DateTime here and as formatted time text
                // below.
                mergeTagsData.Appointment.CancelledAppointmentDateTime = Convert.ToDateTime(drPatientAppt["ApptDate"]);
                // The time text uses the "h:mm tt" pattern regardless of the practice culture, for
                // example "2:05 PM".
                mergeTagsData.Appointment.CancelledAppointmentTime = Convert.ToDateTime(drPatientAppt["ApptDate"]).ToString("h:mm tt");
                mergeTagsData.Appointment.CancelledAppointmentProvider = Convert.ToString(drPatientAppt["Provider"]);
                // The cancel reason id from the parameter is replaced by the one on the cancelled
                // row.
                nReasonApptCancelId = Convert.ToInt32(drPatientAppt["ReasonApptCancelID"]);
                // The label comes from ReasonApptCancel, looked up by the cancelled row's own
                // reason id.
                string sReasonByApptCancelId = Client.ReasonApptCancel.GetLabelById(nReasonApptCancelId);
                mergeTagsData.Appointment.CancelledAppointmentReason = sReasonByApptCancelId;

            }
        }

        public void AddAppointmentFacility(MergeTagsData mergeTagsData, string[] mergeTags, int nFacilityId) {

            // The facility id is the next appointment's ServiceFacilityId, or 0 when no upcoming
            // appointment was found.
            if (!mergeTags.Where(m => m.StartsWith("appointment_facility_")).Any()) {
                return;
            }

            // The facility fields go into the Appointment group, next to the next appointment's
            // data.
            const string sSQL = "SELECT Name, Address, City, State, Zip, Zip4, Phone, Fax FROM ServiceFacilities WHERE ServiceFacilityId = ?FacilityId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?FacilityId", nFacilityId } };
            DataRow drFacility = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drFacility != null) {
                if (mergeTagsData.Appointment == null) {
                    mergeTagsData.Appointment = new MergeTagsData._Appointment();
                }
                mergeTagsData.Appointment.FacilityName = Convert.ToString(drFacility["Name"]);
                mergeTagsData.Appointment.FacilityAddress = Convert.ToString(drFacility["Address"]);
                mergeTagsData.Appointment.FacilityCity = Convert.ToString(drFacility["City"]);
                mergeTagsData.Appointment.FacilityState = Convert.ToString(drFacility["State"]);
                mergeTagsData.Appointment.FacilityZip = Convert.ToString(drFacility["Zip"]);
                mergeTagsData.Appointment.FacilityZip4 = Convert.ToString(drFacility["Zip4"]);
                mergeTagsData.Appointment.FacilityPhone = Convert.ToString(drFacility["Phone"]);
                mergeTagsData.Appointment.FacilityFax = Convert.ToString(drFacility["Fax"]);
            }
        }   // AddAppointmentFacility

        /// <summary>
        /// Builds the reminder action links for the appointment passed in by the caller, not for
        /// the next appointment found by AddAppointment.
        /// </summary>
        public void AddAppointmentReminderActions(MergeTagsData mergeTagsData, string[] mergeTags, int nAppointmentId) {

            if (!mergeTags.Where(m => m.StartsWith("reminderactions_")).Any()) {
                return;
            }

            // The provider and facility are joined by display name, not by id. If no name matches,
            // the LEFT JOIN and IFNULL give empty emails and addresses rather than dropping the
            // row.
            const string sSQL = @"SELECT appt.apptdate, appt.provider, appt.facility, appt.apptduration, 
                            IFNULL(ppi.Email, '') AS PatientEmail, 
                            IFNULL(ppa.address, '') AS PatientAddress, IFNULL(ppa.city, '') AS PatientCity, IFNULL(ppa.state, '') AS PatientState, 
                            IFNULL(prov.email, '') AS ProviderEmail, 
                            IFNULL(servfac.address,'') AS FacilityAddress, IFNULL(servfac.city,'') AS FacilityCity, IFNULL(servfac.state,'') AS FacilityState 
                        FROM PatientAppointments AS appt 
                        INNER JOIN Patients AS pat ON(pat.PatientId = appt.PatientId) 
                        LEFT JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = pat.PatientId) 
                        LEFT JOIN PatientPresentAddress AS ppa ON(ppa.PatientId = pat.PatientId) 
                        LEFT JOIN Providers AS prov ON(prov.provider = appt.provider) 
                        LEFT JOIN ServiceFacilities servfac ON(appt.facility = servfac.Name) 
                        WHERE appt.ApptId = ?ApptId";
            Dictionary<string, object> dictParameters = new Dictionary<string, object>() { { "?ApptId", nAppointmentId } };
            DataRow drAction = Client.GetDataRow(sSQL, dictParameters, null, null);
            if (drAction != null) {
                // The appointment's own date, provider, facility and duration feed the token call
                // below. The patient, provider and facility contact details come from the joins.
                DateTime dt = Convert.ToDateTime(drAction["apptdate"]);
                string sProvider = Convert.ToString(drAction["provider"]);
                string sFacility = Convert.ToString(drAction["facility"]);
                int nDuration = Convert.ToInt32(drAction["apptduration"]);
                string sPatientEmail = Convert.ToString(drAction["PatientEmail"]);
                string sPatientAddress = Convert.ToString(drAction["PatientAddress"]);
                string sPatientCity = Convert.ToString(drAction["PatientCity"]);
                string sPatientState = Convert.ToString(drAction["PatientState"]);
                string sProviderEmail = Convert.ToString(drAction["ProviderEmail"]);
                string sFacilityAddress = Convert.ToString(drAction["FacilityAddress"]);
                string sFacilityCity = Convert.ToString(drAction["FacilityCity"]);
                string sFacilityState = Convert.ToString(drAction["FacilityState"]);
                // The token ties the confirm, refer-to-friend and calendar links to this
                // appointment. The appointment time is passed both as local time and as UTC in the
                // logged-in practice's time zone.
                string token = Client.ReminderActions.CreateToken(nAppointmentId, dt, Client.JaltaLioClock.GetDateTimeAsUniversalTime(dt, Client.LoggedPracticeTimeZone), sProvider, sProviderEmail, sPatientEmail, sFacility, "Email Apointment Reminder", nDuration);
                // An empty token means none of the action links are filled. The group then stays
                // null.
                if (token.Length <= 0) {
                    return;
                }

                // Read through the lazy cache. The first call on this instance loads the cloud
                // row.
                string sReminderServiceApplicationUrl = GetReminderServiceApplicationUrl();
                // Each action link is the base URL, a route name, "?tokenid=" and the token. With
                // token abc, the confirm link ends in "Confirmation?tokenid=abc".
                string confirm = string.Format("{0}{1}?tokenid={2}", sReminderServiceApplicationUrl, "Confirmation", token);
                string referral = string.Format("{0}{1}?tokenid={2}", sReminderServiceApplicationUrl, "ReferToFriend", token);
                // Spaces in the addresses become %20 so the map link stays one unbroken URL. Other
                // characters are inserted as they are.
                string map = string.Format("http://maps.google.com/maps?f=d&hl=en&saddr={0},+{1},+{2}&daddr={3},+{4},+{5}" +
                                            "&ie=UTF8&om=0&layer=t&utm_campaign=en&utm_source=en-ha-na-us-google-dd&utm_medium=ha",
                                            sPatientAddress, sPatientCity, sPatientState, sFacilityAddress, sFacilityCity, sFacilityState).Replace(" ", "%20");
                // Same form as the confirm and referral links, using the AddToCalendar route.
                string calendar = string.Format("{0}{1}?tokenid={2}", sReminderServiceApplicationUrl, "AddToCalendar", token);

                if (mergeTagsData.AppointmentReminderActions == null) {
                    mergeTagsData.AppointmentReminderActions = new MergeTagsData._AppointmentReminderActions();
                }
                mergeTagsData.AppointmentReminderActions.Confirm = confirm;
                mergeTagsData.AppointmentReminderActions.ReferToFriend = referral;
                mergeTagsData.AppointmentReminderActions.MapWithGoogle = map;
                mergeTagsData.AppointmentReminderActions.AddToCalendar = calendar;
            }

        }   // AddAppointmentReminderActions

        /// <summary>
        /// Loads all allergies, current or not, and renders them with the shared allergy formatter.
        /// </summary>
        private void AddDataPointAllAllergies(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_all_allergies")).Any()) {
                return;
            }
            // The flag selects current allergies only. false here loads all allergies.
            DataSet dsAllergies = Client.ClinicalAllergies.GetByPatientId2(nPatientId, false);

            // The DataPoint group is shared by every data point call. Each one creates it only if
            // it is missing and then sets its own field.
            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.AllAllergies = Client.MergeTagsSnippets.GetAllergies(mergeTags, dsAllergies).ToString();
            
        }   // AddDataPointAllAllergies
        
        private void AddDataPointCurrentAllergies(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_current_allergies")).Any()) {
                return;
            }

            // Same formatter and same group as the all-allergies call. Only the flag and the
            // target field differ.
            DataSet dsAllergies = Client.ClinicalAllergies.GetByPatientId2(nPatientId, true);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.CurrentAllergies = Client.MergeTagsSnippets.GetAllergies(mergeTags, dsAllergies).ToString();
        }   // AddDataPointCurrentAllergies

        private void AddDataPointMostRecentAllergies(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_allergies")).Any()) {
                return;
            }
            // The most recent allergies come from a separate service call but use the same
            // GetAllergies formatter.
            DataSet dsAllergies = Client.ClinicalAllergies.GetMostRecentByPatientId(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.MRAllergies = Client.MergeTagsSnippets.GetAllergies(mergeTags, dsAllergies).ToString();
        }

        private void AddDataPointMostRecentAppointments(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_appointment")).Any()) {
                return;
            }

            // Rendered by GetAppointments. This list is independent of the treatment pathway
            // appointment lines built earlier.
            DataSet dsAppointments = Client.PatientAppointments.GetMostRecentByPatientId(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.MRAppointment = Client.MergeTagsSnippets.GetAppointments(mergeTags, dsAppointments).ToString();

        }   // AddDataPointMostRecentAppointments

        private void AddDataPointAllDiagnoses(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_all_diagnosis")).Any()) {
                return;
            }

            // All diagnoses, rendered with GetDiagnoses. The current and most recent variants
            // below reuse that formatter with different data.
            DataSet dsDiagnoses = Client.ClinicalDiagnoses.GetByPatientId(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.AllDiagnosis = Client.MergeTagsSnippets.GetDiagnoses(mergeTags, dsDiagnoses).ToString();

        }   // AddDataPointAllDiagnoses

        private void AddDataPointCurrentDiagnoses(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_current_diagnosis")).Any()) {
                return;
            }

            // Current diagnoses come through GetCurrentByPatientId2 and are stored in
            // CurrentDiagnosis.
            DataSet dsDiagnoses = Client.ClinicalDiagnoses.GetCurrentByPatientId2(nPatientId);
            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.CurrentDiagnosis = Client.MergeTagsSnippets.GetDiagnoses(mergeTags, dsDiagnoses).ToString();
        }

        private void AddDataPointMostRecentDiagnoses(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_diagnosis")).Any()) {
                return;
            }
            // The most recent diagnoses come through GetLastIdByPatientId2 and are stored in
            // MRDiagnosis.
            DataSet dsDiagnoses = Client.ClinicalDiagnoses.GetLastIdByPatientId2(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.MRDiagnosis = Client.MergeTagsSnippets.GetDiagnoses(mergeTags, dsDiagnoses).ToString();
        }

        private void AddDataPointMostRecentLeftTeFillVolumeRecords(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_left_te_fill_volume_records")).Any()) {
                return;
            }
            // The side string "Left" or "Right" selects which set of expander fill records is
            // returned.
            DataSet dsHTMLForm = Client.ClinicalTEFillVolumeRecords.GetMostRecentByPatientId(nPatientId, "Left");

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            // Both fill-volume calls share GetTEFillVolumeRecords. Only the side string and the
            // target field differ.
            mergeTagsData.DataPoint.MRLeftTEFillVolumeRecords = Client.MergeTagsSnippets.GetTEFillVolumeRecords(mergeTags, dsHTMLForm).ToString();
        }

        private void AddDataPointMostRecentPostOpMeasurement(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m =>m.StartsWith("data_point_mr_postop_measurements")).Any()) {
                return;
            }
            // false selects post-op measurements and true selects pre-op measurements.
            DataSet dsMeasurements = Client.ClinicalLipoMeasurements.GetMostRecentByPatientId(nPatientId, false);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            // Post-op and pre-op measurements come from one service but use separate formatters,
            // GetPostOpMeasurements and GetPreOpMeasurements.
            mergeTagsData.DataPoint.MRPostopMeasurements = Client.MergeTagsSnippets.GetPostOpMeasurements(mergeTags, dsMeasurements).ToString();
        }

        private void AddDataPointMostRecentPreOpMeasurements(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m =>m.StartsWith("data_point_mr_preop_measurements")).Any()) {
                return;
            }
            DataSet dsMeasurements = Client.ClinicalLipoMeasurements.GetMostRecentByPatientId(nPatientId, true);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            // The pre-op text goes to MRPreopMeasurements, separate from the post-op field.
            mergeTagsData.DataPoint.MRPreopMeasurements = Client.MergeTagsSnippets.GetPreOpMeasurements(mergeTags, dsMeasurements).ToString();
        }

        private void AddDataPointMostRecentPrescriptions(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_prescription")).Any()) {
                return;
            }
            // The most recent prescriptions, rendered by GetPrescriptions.
            DataSet dsPrescriptions = Client.Prescriptions.GetMostRecentByPatientId(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.MRPrescription = Client.MergeTagsSnippets.GetPrescriptions(mergeTags, dsPrescriptions).ToString();
        }

        private void AddDataPointAllProcedures(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_all_procedures")).Any()) {
                return;
            }
            // All procedures. The most recent variant below uses the same GetProcedures formatter.
            DataSet dsProcedures = Client.ClinicalProcedures.GetByPatientId2(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.AllProcedures = Client.MergeTagsSnippets.GetProcedures(mergeTags, dsProcedures).ToString();
        }

        private void AddDataPointMostRecentProcedures(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_procedure")).Any()) {
                return;
            }
            // The most recent procedures, stored in MRProcedure.
            DataSet dsProcedures = Client.ClinicalProcedures.GetMostRecentByPatientId(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.MRProcedure = Client.MergeTagsSnippets.GetProcedures(mergeTags, dsProcedures).ToString();
        }

        private void AddDataPointMostRecentRightTeFillVolumeRecords(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            // Get most recent Right TE Fill Volume Records data.
            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_right_te_fill_volume_records")).Any()) {
                return;
            }
            // The right side of the fill volume records, stored in MRRightTEFillVolumeRecords.
            DataSet dsHTMLForm = Client.ClinicalTEFillVolumeRecords.GetMostRecentByPatientId(nPatientId, "Right");

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.MRRightTEFillVolumeRecords = Client.MergeTagsSnippets.GetTEFillVolumeRecords(mergeTags, dsHTMLForm).ToString();
        }

        private void AddDataPointMostRecentVitalSigns(MergeTagsData mergeTagsData, string[] mergeTags, int nPatientId) {

            if (!mergeTags.Where(m => m.StartsWith("data_point_mr_vital_signs")).Any()) {
                return;
            }
            // Vital signs, rendered by GetVitalSigns into MRVitalSigns.
            DataSet dsVitalSigns = Client.ClinicalVitalSigns.GetMostRecentByPatientId(nPatientId);

            if (mergeTagsData.DataPoint == null) {
                mergeTagsData.DataPoint = new MergeTagsData._DataPoint();
            }
            mergeTagsData.DataPoint.MRVitalSigns = Client.MergeTagsSnippets.GetVitalSigns(mergeTags, dsVitalSigns).ToString();
        }
        /// <summary>
        /// Formats a number of minutes. Examples: 135 gives "2 hrs 15 mins", 60 gives "1 hr " with
        /// a trailing space, 61 gives "1 hr 1 min", and 0 or a negative value gives an empty
        /// string. The output is inserted into the appointment list lines.
        /// </summary>
        public string GetDuration(int nDuration) {
            string sDuration = "";

            // More than 59 minutes means at least one whole hour. Integer division drops the
            // minutes, so 135 / 60 is 2.
            if (nDuration > 59) {
                if (nDuration / 60 == 1) {
                    sDuration = "1 hr ";
                }
                else {
                    // Example: 150 gives "2 hrs " before the minute part is appended.
                    sDuration = (nDuration / 60).ToString() + " hrs ";
                }
            }
            // The remainder decides the minute part. 135 % 60 is 15, while 120 % 60 is 0, so 120
            // gives "2 hrs " with no minutes.
            if (nDuration % 60 > 0) {
                if (nDuration % 60 == 1) {
                    sDuration += "1 min";
                }
                else {
                    // Example: 45 has no hour part and gives "45 mins".
                    sDuration = sDuration + (nDuration % 60) + " mins";
                }
            }
            return sDuration;
        }

        /// <summary>
        /// nTimeType 0, 1 and 2 select days, weeks and months. Any other value returns the bare
        /// number with no unit.
        /// </summary>
        public string GetDuration(int nTimeUnits, int nTimeType) {

            // Example: 3 with type 2 gives "3 Month(s)", and 3 with type 5 gives "3". Zero or
            // negative units pass through as digits.
            string sTimeFrame = nTimeUnits.ToString();
            if (nTimeType == 0) {
                sTimeFrame += " Day(s)";
            }
            else if (nTimeType == 1) {
                sTimeFrame += " Weeks(s)";
            }
            else if (nTimeType == 2) {
                sTimeFrame += " Month(s)";
            }
            return sTimeFrame;
        }   // GetDuration

        /// <summary>
        /// Lazy getter. The first call of any of the three culture getters loads all three values
        /// together.
        /// </summary>
        public string GetCultureCode() {
            // Null means not loaded. After LoadCulture the field is at least an empty string, so
            // this test passes only once per instance.
            if (_strCultureCode == null) {
                LoadCulture();
            }
            return _strCultureCode;
        }

        public string GetCultureDateFormat() {
            // Same pattern as GetCultureCode. Whichever of the three getters runs first triggers
            // the load.
            if (_strCultureDateFormat == null) {
                LoadCulture();
            }
            return _strCultureDateFormat;
        }   // GetCultureDateFormat

        public string GetCulturePhoneFormat() {
            // Same lazy test. The returned format feeds GetPhoneFromString, where 9 marks a digit.
            if (_strCulturePhoneFormat == null) {
                LoadCulture();
            }
            return _strCulturePhoneFormat;
        }   // GetCulturePhoneFormat

        /// <summary>
        /// The three culture fields are set to empty strings before the lookup. Because the getters
        /// test for null, a missing setting or culture is loaded only once per instance and then
        /// stays empty instead of being queried again.
        /// </summary>
        private void LoadCulture() {
            _strCultureCode = "";
            _strCultureDateFormat = "";
            _strCulturePhoneFormat = "";

            // Load the GlobalSettings for the logged in user, then get the Culture Date Format from the culture table. 
            // The date format is critical for dynamic date values. 
            if (_drGlobalSettings == null) {
                // The global settings row is cached on the instance, so every merge on this object
                // shares one read.
                _drGlobalSettings = Client.GlobalSettings.GetForMergeTags();
            }
            // Without a settings row, all three strings stay empty.
            if (_drGlobalSettings != null) {
                // CultureId is read with Convert.ToInt32, so a NULL throws before the culture
                // lookup. The culture row itself is not cached, only its three strings.
                int nCultureId = Convert.ToInt32(_drGlobalSettings["CultureId"]);
                // A null culture row leaves the empty strings set above.
                DataRow drCulture = Client.Cultures.GetById(nCultureId);
                if (drCulture != null) {
                    _strCultureCode = Convert.ToString(drCulture["Code"]);
                    _strCultureDateFormat = Convert.ToString(drCulture["DateFormat"]);
                    _strCulturePhoneFormat = Convert.ToString(drCulture["PhoneFormat"]);
                }
            }
        }   // LoadCulture

        /// <summary>
        /// The returned base URL has route names such as "Confirmation" appended directly to it. It
        /// therefore needs its own trailing separator.
        /// </summary>
        public string GetReminderServiceApplicationUrl() {
            // Same null test as the culture getters. LoadJaltaLioCloud leaves a non-null string
            // either way.
            if (_strReminderServiceApplicationUrl == null) {
                LoadJaltaLioCloud();
            }
            return _strReminderServiceApplicationUrl;
        }

        /// <summary>
        /// As with LoadCulture, the URL is set to empty first, so a missing cloud row is not looked
        /// up again on every call.
        /// </summary>
        private void LoadJaltaLioCloud() {
            _strReminderServiceApplicationUrl = "";

            // Need to lookup reminder URL.
            if (_drJaltaLioCloud == null) {
                _drJaltaLioCloud = Client.JaltaLioCloud.GetForMergeTags();
            }
            if (_drJaltaLioCloud != null) {
                // Convert.ToString turns a NULL column into an empty string, so the URL is never
                // null after loading.
                _strReminderServiceApplicationUrl = Convert.ToString(_drJaltaLioCloud["ReminderServiceApplicationUrl"]);
            }
        }   // LoadJaltaLioCloud

        /// <summary>
        /// An empty culture format falls back to the short date of the current thread culture. A
        /// null format is not empty, so it goes to ToString(null), which uses the general format.
        /// </summary>
        public string GetDateFormat(DateTime dateTime, string strCultureDateFormat) {
            string strDateFormat = "";
            // A non-empty value is used as a .NET date format string. For example, "yyyy-MM-dd"
            // writes year, month and day joined by dashes.
            if (strCultureDateFormat != "") {
                strDateFormat = dateTime.ToString(strCultureDateFormat);
            }
            else {
                // ToShortDateString follows the current thread culture, not the practice culture.
                strDateFormat = dateTime.ToShortDateString();
            }
            return strDateFormat;
        }   // GetDateFormat

        /// <summary>
        /// Never throws. A null, empty or non-numeric phone gives an empty string.
        /// </summary>
        public string GetPhoneFromString(string phone, string strCulturePhoneFormat) {
            // Return an empty string instead of throwing an error. 
            if (string.IsNullOrEmpty(phone)) {
                return "";
            }

            // Starts empty, so when the conversion throws, the catch leaves this value and the
            // method returns it.
            string strPhone = "";
            // Using culture format. 
            try {
                // The culture phone format uses 9 as a digit placeholder, so each 9 becomes a #
                // custom-format digit. The extra leading "# " takes any digits beyond the
                // pattern's length so none are lost. Example with format "(999) 999-9999":
                // 5551234567 gives "(555) 123-4567". A 7-digit value leaves the parentheses empty
                // as "()", which the next line strips. Any value that does not parse as Int64,
                // such as one with dashes or letters, throws and ends up in the catch.
                strPhone = Convert.ToInt64(phone).ToString("# " + strCulturePhoneFormat.Replace("9", "#"));
                // Trim also removes the space that the leading "# " leaves when there are no extra
                // digits, and the space left behind after "()" is removed.
                strPhone = strPhone.Replace("()", "").Trim();
            }
            catch {
                // If invalid format, then just return an empty string. 
            }
            // Either the formatted and trimmed number or the empty string from a failed
            // conversion.
            return strPhone;
        }   // GetPhoneFromString

        /// <summary>
        /// Null, empty and the literal "0" all display as "---". Other zero spellings such as "0.0"
        /// pass through unchanged.
        /// </summary>
        public string GetStringNonZero(string strValue) {
            // Example: "12.5" comes back unchanged, while "" and "0" both give "---".
            if (strValue == null || strValue.Length == 0 || strValue.CompareTo("0") == 0) {
                return "---";
            }
            return strValue;
        }

        /// <summary>
        /// Placeholder rule is the same as GetStringNonZero. " cm" is appended only to real values,
        /// never to "---".
        /// </summary>
        public string GetStringNonZeroCM(string strValue) {
            if (strValue == null || strValue.Length == 0 || strValue.CompareTo("0") == 0) {
                return "---";
            }
            // Example: "12.5" gives "12.5 cm", while "0" gives "---".
            return strValue + " cm";
        }   // GetStringNonZeroCM

        /// <summary>
        /// Only the calendar dates are compared, so the time of day never changes the result.
        /// Months are counted as 30 days and weeks as 7. Example: 45 days gives "1 month 2 weeks 1
        /// day". Exactly 30 days gives "1 month " with a trailing space.
        /// </summary>
        public string GetElapsedTime(DateTime dtNow, DateTime dt) {

            // If dt is after dtNow, Days is negative. None of the branches below then match, and
            // an empty string is returned rather than "0 days".
            TimeSpan ts = dtNow.Date - dt.Date;
            // Days counts whole days between the two midnights, so 23:59 yesterday and 00:01 today
            // are 1 day apart.
            int nDays = ts.Days;

            string sElapsedTime = "";

            // The same calendar day returns "0 days" at once. It is the only result that shows a
            // zero count.
            if (nDays == 0) {
                return "0 days";
            }
        
            //If daysdiff is a month or more, get the number of months
            if (nDays > 29) {
                // Months count as 30 days each: 400 days gives 13 months and leaves 10 days for
                // the week step.
                int nMonths = nDays / 30;
                sElapsedTime += nMonths.ToString() + " month";
                if (nMonths > 1) {
                    sElapsedTime = sElapsedTime + "s";
                }
                sElapsedTime += " ";
                // Keeps only the days left after whole months.
                nDays = nDays % 30;
            }

            //If daysdiff is a week or more, get the number of weeks
            if (nDays > 6) {
                // Works on what is left after the months: 10 days gives 1 week and leaves 3.
                int nWeeks = nDays / 7;
                sElapsedTime = sElapsedTime + nWeeks.ToString() + " week";
                if (nWeeks > 1) {
                    sElapsedTime += "s";
                }
                sElapsedTime += " ";
                nDays = nDays % 7;
            }

            // Completing the example: 400 days gives "13 months 1 week 3 days". 14 days gives "2
            // weeks " with a trailing space, since no day part follows.
            if (nDays > 0) {
                sElapsedTime = sElapsedTime + nDays.ToString() + " day";
                if (nDays > 1) {
                    sElapsedTime += "s";
                }
            }

            return sElapsedTime;
        }   // GetElapsedTime
    }
}
