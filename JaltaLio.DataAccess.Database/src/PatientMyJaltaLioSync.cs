/*
 * Stores a per-patient flag that waives email confirmation at portal registration, together with a
 * timestamp taken from the database clock, and runs a one-patient sync to the portal's WCF
 * service. Sync resolves the local id, runs ValidatePatient and then ValidateMessageServer. When a
 * downloaded portal message is queued, it builds the table of registration fields that are not
 * shown and the tab table, and passes them with a filtered comparison dataset to the HL7 import.
 * That comparison is built in a WinForms ListView: ShowHL7Fields adds and styles one item per
 * changed field, and UpdateHl7Data flattens the items back into rows. Finally, ADT messages are
 * built and sent with credentials from settings row 1, and an OK result is recorded as a processed
 * message.
 */
using JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Keeps the per-patient email-confirmation waiver and runs the patient sync to the portal
    /// service, including the import of registration data the patient entered online.
    /// </summary>
    public class PatientMyJaltaLioSync : DataAccessObject, IPatientMyJaltaLioSync, IDataAccessObject
    {
        #region Private methods

        /// <summary>
        /// Only InsertIfNotExists calls this, so Insert runs only when no row was read back for the
        /// patient. For a patient id of zero or below, a matching row still returns that same id,
        /// fails the greater-than-zero test, and reads as absent.
        /// </summary>
        private bool ExistsByPatientId(int nPatientId)
        {
            // The query selects the key column itself, so when a row exists the value read back is
            // the patient id. The comparison with zero after it therefore depends on the id being
            // positive.
            string strSql =
                "SELECT PatientId " +
                "FROM PatientMyJaltaLioSync " +
                "WHERE PatientId = ?PatientId";

            // The dictionary key carries the question-mark prefix exactly as written in the SQL
            // text. Every query here passes its values in this same name-to-value form.
            var parameters = new Dictionary<string, Object> { { "?PatientId", nPatientId } };

            // A row counts as existing only when the selected PatientId is greater than zero.
            return Client.GetValue<int>(strSql, parameters) > 0;
        }

        /// <summary>
        /// Makes sure a PatientMyJaltaLioSync row exists so a following UPDATE has a target. An
        /// existing row is left as it is, with its current flag and timestamp, until the caller's
        /// UPDATE overwrites them.
        /// </summary>
        private void InsertIfNotExists(int nPatientId)
        {
            if (!ExistsByPatientId(nPatientId))
            {
                Insert(nPatientId);
            }
        }

        /// <summary>
        /// Inserts only the key column. The flag and its timestamp take whatever defaults the table
        /// defines until the UPDATE in UpdateDoNotRequireEmailAuthenticationOnRegistration sets
        /// them.
        /// </summary>
        private void Insert(int nPatientId)
        {
            string strSql = "INSERT INTO PatientMyJaltaLioSync (PatientId) VALUES (?PatientId)";

            var parameters = new Dictionary<string, Object> { { "?PatientId", nPatientId } };

            // For a new patient this is the first of the two statements issued by
            // UpdateDoNotRequireEmailAuthenticationOnRegistration. The UPDATE follows with the
            // same nPatientId.
            Client.Execute(strSql, parameters);
        }

        #endregion

        /// <summary>
        /// Each call overwrites both the flag and its timestamp, whether the flag is set to true or
        /// false. The elapsed minutes read back later therefore always count from the latest call,
        /// not from the first time the waiver was granted.
        /// </summary>
        public void UpdateDoNotRequireEmailAuthenticationOnRegistration(int nPatientId, bool bDoNotRequireEmailAuthenticationOnRegistration)
        {
            // The UPDATE below changes only an existing row, so a row for the patient is created
            // first if missing.
            InsertIfNotExists(nPatientId);

            // NOW() is evaluated by the database server, not by the application. The stored time
            // and the TIMESTAMPDIFF in the read method therefore use the same clock, and a
            // difference between the application's and the server's clocks cannot skew the elapsed
            // minutes.
            string strSql =
                "UPDATE PatientMyJaltaLioSync " +
                "SET DoNotRequireEmailAuthenticationOnRegistration = ?DoNotRequireEmailAuthenticationOnRegistration, " +
                "DoNotRequireEmailAuthenticationOnRegistrationDateTime = NOW() " +
                "WHERE PatientId = ?PatientId";

            // Both placeholders in the statement have an entry here. The flag is passed as a .NET
            // bool, and the WHERE key reuses the same id that InsertIfNotExists just checked or
            // inserted.
            var parameters = new Dictionary<string, Object>
            {
                { "?DoNotRequireEmailAuthenticationOnRegistration", bDoNotRequireEmailAuthenticationOnRegistration },
                { "?PatientId", nPatientId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Returns a row with the flag column and the computed
        /// DoNotRequireEmailAuthenticationOnRegistrationMinutesElapsed column. Any exception,
        /// whether from building the query or from GetDataRow, is caught and produces a null
        /// result. Callers must therefore read null as no answer, not as a false flag.
        /// </summary>
        public DataRow GetDoNotRequireEmailAuthenticationOnRegistrationByPatientId(int nPatientId)
        {
            try
            {
                // The elapsed time is in whole minutes. For example, set at 10:00:30 and read at
                // 10:45:10 gives 44. It is null when the timestamp was never set.
                string strSql =
                    "SELECT DoNotRequireEmailAuthenticationOnRegistration, TIMESTAMPDIFF(MINUTE, DoNotRequireEmailAuthenticationOnRegistrationDateTime, NOW()) AS DoNotRequireEmailAuthenticationOnRegistrationMinutesElapsed " +
                    "FROM PatientMyJaltaLioSync " +
                    "WHERE PatientId = ?PatientId";

                var parameters = new Dictionary<string, Object> { { "?PatientId", nPatientId } };

                // TIMESTAMPDIFF counts whole minutes, so every read made within the first 59
                // seconds after the update returns 0. The value is computed again on each read, so
                // it grows between calls without any write.
                return Client.GetDataRow(strSql, parameters);
            }
            catch { }

            // Reached only when the try block threw, because every path that completes inside the
            // try returns.
            return null;
        }

        #region Sync

        /// <summary>
        /// Holds the only four values ValidatePatient checks before a sync.
        /// </summary>
        protected class MyJaltaLioPatient
        {
            /// <summary>
            /// Filled only by GetMyJaltaLioPatientInformation. There the name and email strings
            /// come from ToString on DataRow values, so a database null arrives as an empty string,
            /// never as null.
            /// </summary>
            public string FirstName { get; set; }
            public string LastName { get; set; }
            /// <summary>
            /// DateTime is not nullable, so this class cannot carry a missing birth date. Only a
            /// date that converted successfully reaches the year test in hasValidNameDobAndEmail.
            /// </summary>
            public DateTime DOB { get; set; }
            public string Email { get; set; }
        }  

        /// <summary>
        /// Resolves the local patient, checks the patient and the message server, imports any
        /// downloaded registration data, then builds ADT messages and sends them to the portal
        /// service. Validation failures return an ErrorMessage rather than throw.
        /// </summary>
        public MyJaltaLioSyncResponse Sync(string practiceMembershipUserName, int? patientId, int myJaltaLioPatientId)
        {
            // A null or zero local id means the caller knows only the portal id. The local id is
            // then looked up, and zero is treated as not found.
            if (patientId == null || patientId == 0)
            {
                // The looked-up value replaces the nullable argument. From here on, the method
                // uses only this resolved id, through patientId.Value.
                patientId = Client.Patients.GetIdByMyJaltaLioId(myJaltaLioPatientId);
                // Only an exact zero is treated as not found. Any other returned value goes on to
                // validation, where ValidatePatient confirms that the local id exists.
                if (patientId == 0)
                    return new MyJaltaLioSyncResponse
                    {
                        ErrorMessage = $"No PatientId found for MyJaltaLioId: {myJaltaLioPatientId}"
                    };
            }

            // The portal id is validated as given even after the lookup above. An unknown portal
            // id fails here before anything is imported or sent.
            string error = ValidatePatient(patientId.Value, myJaltaLioPatientId);
            // A validation failure returns before the import, the ADT build and the service call.
            // A rejected request therefore leaves no import and no processed-message record from
            // this method.
            if (error != null)
                return new MyJaltaLioSyncResponse
                {
                    ErrorMessage = error
                };

            // The server is checked after the patient, so a request that fails both checks reports
            // the patient problem. ValidateMessageServer performs its own service-type lookup and
            // does not share messageServerId with the code below.
            error = this.ValidateMessageServer();
            if (error != null)
            {
                return new MyJaltaLioSyncResponse
                {
                    ErrorMessage = error
                };
            }

            // This service type must match the one in ValidateMessageServer. Otherwise the server
            // that was validated would not be the one used here.
            int nServiceNameTypeToSync = 9;
            // The id is looked up again here because ValidateMessageServer does not return it.
            // This id is used for the downloaded-message lookup, the import and the
            // processed-message insert, so all three refer to the same server.
            int messageServerId = Client.HL7MessageServers.GetIdByServiceType(nServiceNameTypeToSync);
            
            // Registration data is imported only when a downloaded portal message exists for this
            // patient on the sync message server. Without one, the ADT message is built from the
            // clinic's record as it stands.
            var dataRwImportPatient = Client.HL7MessageServerQueueMessages.GetMyJaltaLioDownloadedPatientByPatientId(patientId.Value, messageServerId);
            if (dataRwImportPatient != null)
            {
                // The lowercase queuemessageid column identifies the queued download.
                // Convert.ToInt32 throws InvalidCastException on a database null, and that
                // exception is not caught in Sync.
                int queueMessageId = Convert.ToInt32(dataRwImportPatient["queuemessageid"]);
                // Built once and passed both to GetDataSetDataSelected and to ImportData. The data
                // loading and the import therefore work from the same list of registration fields
                // that are not shown.
                DataTable registrationFields = GetRegistrationFields();
                // The tab table is shared by both calls in the same way. Its TabIndex values are
                // numbered from zero in the order of GetTabList.
                DataTable tabs = GetTabs();

                try
                {
                    // GetDataSetDataSelected is evaluated as an argument inside the try block. An
                    // S3 exception raised while it loads the message is therefore also turned into
                    // an error response. Any other exception propagates to the caller.
                    Client.HL7Messages.ImportData(messageServerId, queueMessageId, patientId.Value, true, GetDataSetDataSelected(queueMessageId, patientId.Value, tabs, registrationFields, messageServerId), tabs, registrationFields);
                }
                catch (global::Amazon.S3.AmazonS3Exception ex)
                {
                    // An S3 failure is reported through ErrorMessage only. No ADT message is built
                    // or sent for this patient in this call, and nothing is recorded as processed.
                    return new MyJaltaLioSyncResponse
                    {
                        ErrorMessage = "Failed to get message contnet from S3: " + ex.Message
                    };
                }
            }

            // This is true when the portal id is zero or negative, meaning the patient has no
            // positive portal id yet. That value is passed to CreateADTMessages as
            // bNextNumberInControl.
            bool bNextNumberInControl = myJaltaLioPatientId < 1;
            // The ADT text is built before the service client exists and before the settings row
            // is read. A missing endpoint therefore still costs one message build. The service
            // type passed is the same nServiceNameTypeToSync value used for the server lookup.
            string message = Client.HL7Messages.CreateADTMessages(patientId.Value, bNextNumberInControl, nServiceNameTypeToSync, false, 0, false);

            // The using block disposes the WCF client on every path, including the throw above and
            // any fault raised by SynchronizePatient.
            using (var client = new MyJaltaLioMyJaltaLioSyncServiceClient())
            {
                // The three settings start as empty strings. A missing settings row therefore
                // leaves endpointAddress empty and reaches the explicit throw below, not a null
                // reference.
                string endpointAddress = "";
                string userName = "";
                string password = "";
                // The settings row with id 1 is read on every sync. Nothing here keeps the
                // endpoint or the credentials between calls.
                var jaltaLioCloudRow = Client.JaltaLioCloud.GetById(1);

                if (jaltaLioCloudRow != null)
                {
                    // Convert.ToString turns a database null into an empty string. A null URL
                    // column is therefore handled the same way as a missing row and leads to
                    // EndpointNotFoundException.
                    endpointAddress = Convert.ToString(jaltaLioCloudRow["MyJaltaLioMyJaltaLioSyncServiceUrl"]);
                    // The membership user name and password from the same row become the WCF
                    // user-name credentials set below. Empty values are passed through unchanged.
                    userName = Convert.ToString(jaltaLioCloudRow["MembershipUserName"]);
                    password = Convert.ToString(jaltaLioCloudRow["MembershipPassword"]);
                }

                // A missing settings row (id 1) or an empty URL throws instead of returning an
                // error response. Callers of Sync must be ready for EndpointNotFoundException as
                // well as ErrorMessage.
                if (string.IsNullOrEmpty(endpointAddress))
                    throw new System.ServiceModel.EndpointNotFoundException();

                // A URL that is not empty but is malformed makes the Uri constructor throw
                // UriFormatException. That exception is not caught here, although the using block
                // still disposes the client.
                client.Endpoint.Address = new System.ServiceModel.EndpointAddress(new Uri(endpointAddress));
                client.ClientCredentials.UserName.UserName = userName;
                client.ClientCredentials.UserName.Password = password;

                // The practice id sent to the service is the MyJaltaLioPracticeId column of the
                // practice found by membership user name.
                int nPracticeId = Convert.ToInt32(Client.Practices.GetByMembershipUserName(practiceMembershipUserName)["MyJaltaLioPracticeId"]);

                // One call sends the practice id and the whole ADT text. A fault or communication
                // exception from the service is not caught here, so it propagates to the caller of
                // Sync.
                SyncResponse syncResponse = client.SynchronizePatient(nPracticeId, message);

                // A processed-message record is written only when the result is exactly "OK". The
                // service's ErrorMessage is returned in every case, so a successful call carries
                // whatever the service put there.
                if (syncResponse.Result == "OK")
                {
                    int nJaltaLioId = syncResponse.JaltaLioId;
                    int nMyJaltaLioId = syncResponse.MyJaltaLioId;
                    // The two ids the service returned are stored as a processed-message entry
                    // under the same messageServerId that the import used.
                    Client.HL7MessageServerProcessedMessages.Insert(messageServerId, nJaltaLioId, nMyJaltaLioId);
                }

                // Only ErrorMessage is copied into the returned wrapper. Result and the two ids
                // are not passed back, so the caller sees a successful sync only as whatever
                // ErrorMessage the service sent.
                return new MyJaltaLioSyncResponse
                {
                    ErrorMessage = syncResponse.ErrorMessage
                };
            }
        }

        /// <summary>
        /// Passes the logged-in practice user name so the sync runs for that practice.
        /// </summary>
        public void SendSync(int nPatientId, int nMyJaltaLioPatientId)
        {
            // SendAutoSync receives the logged-in practice user name first and then the two
            // patient ids. That is the same order Sync takes its parameters in.
            Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyJaltaLioPatientId);
        }

        /// <summary>
        /// Returns null when the server can sync, or otherwise the first reason it cannot. UseADT
        /// is checked before Disabled, so a server with both problems reports the ADT message.
        /// </summary>
        public string ValidateMessageServer()
        {
            // errorMessage is never reassigned, so reaching the final return always yields null.
            // Every failure leaves through one of the early returns, each with its own literal
            // text.
            string errorMessage = null;
            // This must stay equal to the service type Sync uses. Otherwise validation checks a
            // different server from the one that receives the messages.
            int nServiceNameTypeToSync = 9;
            int nMessageServerId = Client.HL7MessageServers.GetIdByServiceType(nServiceNameTypeToSync);
            // The row is fetched by the id found for the service type. A null row produces the
            // "Message server not found" text.
            var msg = Client.HL7MessageServers.GetById(nMessageServerId);
            if (msg != null)
            {
                // Convert.ToBoolean throws on a database null. A server row with an unset UseADT
                // or Disabled value therefore raises an exception instead of returning a message.
                var bUseADTRow = Convert.ToBoolean(msg["UseADT"]);
                var bDisabled = Convert.ToBoolean(msg["Disabled"]);
                // Example: UseADT true and Disabled false passes both tests, falls through, and
                // returns null. UseADT false returns the ADT text whatever Disabled holds.
                if (!bUseADTRow)
                    return "The sync cannot be done because ADT sending has been disabled.";
                else if (bDisabled)
                    return "The sync cannot be done because there is no HL7 Message Server with service type 'JaltaLio_To_MyJaltaLio' enabled.";
            }
            else
                return "Message server not found";


            return errorMessage;
        }

        /// <summary>
        /// The checks run in a fixed order: portal id, then local id, then the record's name, date
        /// of birth and email. Only the first failure is reported.
        /// </summary>
        public string ValidatePatient(int patientId, int myJaltaLioPatientId)
        {
            if (!Client.Patients.ExistsByMyJaltaLioId(myJaltaLioPatientId))
                return "MyJaltaLioPatientId does not exist.";

            if (!Client.Patients.Exists(patientId))
                return "PatientId does not exist.";
            // Loaded only after both existence checks pass, so the record lookup always targets a
            // local patient that was just confirmed to exist.
            MyJaltaLioPatient patient = GetMyJaltaLioPatientInformation(patientId);

            string strErrorMessage;

            // The out message is an empty string on success and is used only when the check fails.
            // The arguments pass the last name before the first name, matching the parameter order
            // of hasValidNameDobAndEmail.
            if (!hasValidNameDobAndEmail(out strErrorMessage, patient.LastName, patient.FirstName, patient.DOB, patient.Email))
                return "The patient could not be synced: " + strErrorMessage;

            // Sync compares the result with null before it continues, so null is the one value
            // that lets the sync proceed.
            return null;
        }

        protected MyJaltaLioPatient GetMyJaltaLioPatientInformation(int patientId)
        {
            // The row is indexed directly by column name. The lookup must return a row holding
            // LastName, FirstName, DOB and Email for this patient, or the indexing below fails.
            var patientRecord = Client.Patients.GetMyJaltaLioSyncInformationById(patientId);
            // A database null turns into an empty string here, so a missing name or email reaches
            // the validation as length zero.
            string strLN = patientRecord["LastName"].ToString();
            string strFN = patientRecord["FirstName"].ToString();
            // Convert.ToDateTime throws on a database null, so a patient with no stored birth date
            // raises an exception instead of reaching the date check.
            DateTime DOB = Convert.ToDateTime(patientRecord["DOB"]);
            string strEmail = patientRecord["Email"].ToString();

            return new MyJaltaLioPatient
            {
                FirstName = strFN,
                LastName = strLN,
                DOB = DOB,
                Email = strEmail
            };
        }

        /// <summary>
        /// Name is checked first, last name before first name. The date-of-birth message is kept
        /// only when no name message was set. Email is checked only when both name and date passed.
        /// For example, an empty last name with a year-1 date reports only the last name.
        /// </summary>
        private bool hasValidNameDobAndEmail(out string strErrorMessage, string patientLastName, string patientFirstName, DateTime patientDob, string patientEmail)
        {
            // bResult starts false and is set only once, from bEmail at the end, so every failure
            // path returns false.
            bool bResult = false;

            // bName and bDob record which checks passed. The email test depends on both of them.
            bool bName = false;
            bool bDob = false;

            bool bEmail = false;

            // Starts as an empty string so the date check can tell whether a name message was
            // already set, by comparing it with an empty string.
            strErrorMessage = "";
            // Length is tested without trimming, so a name made only of spaces passes. Example:
            // both names empty reports only the last-name message, because the first-name test is
            // in the else branch.
            if (patientLastName.Length == 0)
                strErrorMessage = "The patient does not have a Last Name";
            else if (patientFirstName.Length == 0)
                strErrorMessage = "The patient does not have a First Name";
            else
                bName = true;
            
            // The year must be 1901 or later. This rejects DateTime.MinValue (year 1) and also any
            // date in 1900 itself.
            if (patientDob.Year > 1900)
                bDob = true;
            else if (strErrorMessage == "")
                strErrorMessage = "The patient does not have a Date of Birth";

            // Example: names present, birth year 1985, email "abc". The email fails the "@" test
            // and the message says it is not valid. The email "abc@" passes and the method returns
            // true.
            if (bName && bDob)
            {
                // An email is judged only by its length and by whether it contains "@". Any string
                // with an "@", even "@" alone, passes.
                if (patientEmail.Length == 0)
                    strErrorMessage = "The patient does not have an Email";
                else if (patientEmail.Contains("@") == false)
                    strErrorMessage = "The patient does not have a valid Email";
                else
                    bEmail = true;
            }
                

            // bEmail can become true only inside the name-and-date branch, so this one flag means
            // all three checks passed.
            bResult = bEmail;

            return bResult;
        }

        /// <summary>
        /// These integers are read from the stored Field column. Each section uses a multiple of
        /// 100, and its parts follow it. Renumbering a member changes which stored setting maps to
        /// it.
        /// </summary>
        private enum PatientRegistrationField
        {
            /// <summary>
            /// PatientPicture and FinancialNotes sit below 100 and belong to no section.
            /// FillTableAndFieldName maps each one to a whole table.
            /// </summary>
            PatientPicture = 0,
            FinancialNotes = 1,
            /// <summary>
            /// A section entry, a multiple of 100, maps in FillTableAndFieldName to the columns of
            /// all its parts or to whole tables. Hiding a section therefore hides everything its
            /// parts would.
            /// </summary>
            PersonalIdentification = 100,
            PersonalIdentificationName = 101,
            PersonalIdentificationFormerName = 102,
            PersonalIdentificationDateOfBirth = 103,
            /// <summary>
            /// Age maps to the same patients.dob pair as DateOfBirth, so hiding either one produces
            /// an identical table and column row.
            /// </summary>
            PersonalIdentificationAge = 104,
            PersonalIdentificationDateOfDeath = 105,
            PersonalIdentificationGender = 106,
            PersonalIdentificationSSN = 107,
            PersonalIdentificationNickName = 108,
            PersonalIdentificationTitle = 109,
            SystemIdentification = 200,
            SystemIdentificationCreated = 201,
            SystemIdentificationInternalID = 202,
            SystemIdentificationChartID = 203,
            SystemIdentificationPatientID = 204,
            SystemIdentificationPatientType = 205,
            SystemIdentificationMainProvider = 206,
            SystemIdentificationMainFacility = 207,
            SystemIdentificationPharmacy = 208,
            SocialIdentification = 300,
            SocialIdentificationMaritalStatus = 301,
            SocialIdentificationEthnicity = 302,
            SocialIdentificationRace = 303,
            SocialIdentificationReligion = 304,
            SocialIdentificationLanguage = 305,
            SocialIdentificationInterpreter = 306,
            ReferrralInformation = 400,
            ReferrralInformationReferralSourceDetail = 401,
            ReferrralInformationReferringProvider = 402,
            ReferrralInformationPrimaryCareProvider = 403,
            ReferrralInformationTreatmentPathway = 404,
            PresentAddress = 500,
            PresentAddressAddress = 501,
            PresentAddressApt = 502,
            PresentAddressCity = 503,
            PresentAddressState = 504,
            PresentAddressZip = 505,
            PresentAddressCountry = 506,
            PresentAddressHomePhone = 507,
            PresentAddressCellPhone = 508,
            PresentAddressCarrier = 509,
            PresentAddressEmail = 510,
            /// <summary>
            /// PermanentAddress and all its parts are in the seeded list of fields not shown. They
            /// are hidden whatever the settings table says about them.
            /// </summary>
            PermanentAddress = 600,
            PermanentAddressAddress = 601,
            PermanentAddressApt = 602,
            PermanentAddressCity = 603,
            PermanentAddressState = 604,
            PermanentAddressZip = 605,
            PermanentAddressCountry = 606,
            PermanentAddressPermPhone = 607,
            PermanentAddressAltPhone = 608,
            EmployerAddress = 700,
            EmployerAddressEmployer = 701,
            EmployerAddressAddress = 702,
            EmployerAddressCity = 703,
            EmployerAddressState = 704,
            EmployerAddressZip = 705,
            EmployerAddressCountry = 706,
            EmployerAddressWorkPhone = 707,
            EmployerAddressWorkExt = 708,
            EmployerAddressWorkFax = 709,
            EmployerAddressOccupation = 710,
            EmployerAddressEmployeeStatus = 711,
            EmergencyContact = 800,
            EmergencyContactRelationship = 801,
            EmergencyContactLastName = 802,
            EmergencyContactFirst = 803,
            EmergencyContactMiddle = 804,
            EmergencyContactNickName = 805,
            EmergencyContactAddress = 806,
            EmergencyContactApt = 807,
            EmergencyContactCity = 808,
            EmergencyContactState = 809,
            EmergencyContactZip = 810,
            EmergencyContactCountry = 811,
            EmergencyContactHomePhone = 812,
            EmergencyContactWorkPhone = 813,
            EmergencyContactCellPhone = 814,

            /// <summary>
            /// The consent parts run from 901 to 923, grouped by channel: work, cell and home
            /// phone, then email, regular mail, text, and the preferred method.
            /// </summary>
            ConsentCommunicateMedicalResults = 900,
            ConsentCommunicateMedicalResultsCallWorkNumber = 901,
            ConsentCommunicateMedicalResultsCallWorkNumberOKtoLVM = 902,
            ConsentCommunicateMedicalResultsCallWorkNumberOKtoLMwAnotherPerson = 903,
            ConsentCommunicateMedicalResultsCallWorkNumberBTC = 904, /*Best time to call*/
            ConsentCommunicateMedicalResultsCallCellPhone = 905,
            ConsentCommunicateMedicalResultsCallCellPhoneOKtoLVM = 906,
            ConsentCommunicateMedicalResultsCallCellPhoneOKtoLMwAnotherPerson = 907,
            ConsentCommunicateMedicalResultsCallCellPhoneBTC = 908,
            ConsentCommunicateMedicalResultsCallHomePhone = 909,
            ConsentCommunicateMedicalResultsCallHomePhoneOKtoLVM = 910,
            ConsentCommunicateMedicalResultsCallHomePhoneOKtoLMwAnotherPerson = 911,
            ConsentCommunicateMedicalResultsCallHomePhoneBTC = 912,
            ConsentCommunicateMedicalResultsSendEmail = 913,
            ConsentCommunicateMedicalResultsSendEmailOKforApptReminder = 914,
            ConsentCommunicateMedicalResultsSendEmailOKforMedicalAddScheduling = 915,
            ConsentCommunicateMedicalResultsSendEmailOKforMarketing = 916,
            ConsentCommunicateMedicalResultsSendRegularMail = 917,
            ConsentCommunicateMedicalResultsSendRegularMailMailTo = 918,
            ConsentCommunicateMedicalResultsSendText = 919,
            ConsentCommunicateMedicalResultsSendTextOKforApptReminder = 920,
            ConsentCommunicateMedicalResultsSendTextOKforMedicalAndScheduling = 921,
            ConsentCommunicateMedicalResultsSendTextOKforMarketing = 922,
            ConsentCommunicateMedicalResultsPreferredContactMethod = 923,

            ConsentToUsePhotos = 1000,
            ConsentToUsePhotosMedical = 1001,
            ConsentToUsePhotosOffice = 1002,
            ConsentToUsePhotosInternet = 1003,
            ConsentToUsePhotosDateOfConsent = 1004,
            ConsentToUsePhotosPhotoLimitation = 1005,
            /// <summary>
            /// ConsentToFamilyMembers has no parts and maps to the whole patientfamily table. No
            /// member uses 1200.
            /// </summary>
            ConsentToFamilyMembers = 1100,
            /// <summary>
            /// Insurance parts skip 1306 and 1311. A stored Field of either number matches no
            /// branch, so FillTableAndFieldName blanks its table and column list.
            /// </summary>
            InsuranceInformation = 1300,
            InsuranceInformationInsuranceType = 1301,
            InsuranceInformationInsCompany = 1302,
            InsuranceInformationInsCode = 1303,
            InsuranceInformationPolicyorID = 1304,
            InsuranceInformationGroup = 1305,
            InsuranceInformationGroupName = 1307,
            InsuranceInformationEffectiveDate = 1308,
            InsuranceInformationExpiresDate = 1309,
            InsuranceInformationMedicareSecondaryIndicator = 1310,
            InsuranceInformationClaimsAddress = 1312,
            InsuranceInformationCity = 1313,
            InsuranceInformationState = 1314,
            InsuranceInformationZip = 1315,
            InsuranceInformationPhone = 1316,
            InsuranceInformationExt = 1317,
            InsuranceInformationFax = 1318,
            InsuranceInformationNotes = 1319,
            InsuranceInformationAssignmentBenefits = 1320,
            InsuranceInformationReleaseOfInformation = 1321,
            Insured = 1400,
            InsuredRelationship = 1401,
            InsuredName = 1402,
            InsuredNickName = 1403,
            InsuredSSN = 1404,
            InsuredDOB = 1405,
            InsuredSex = 1406,
            InsuredAddress = 1407,
            InsuredApt = 1408,
            InsuredCity = 1409,
            InsuredState = 1410,
            InsuredZip = 1411,
            InsuredHomePhone = 1412,
            InsuredCellPhone = 1413,
            InsuredEmployer = 1414,
            InsuredPhone = 1415,
            InsuredExt = 1416,
            InsuredFax = 1417,
            InsuredOccupation = 1418,
            InsuredEmployeeStatus = 1419,
            InsuredCarrier = 1420,
            InsuredEmployerAddress = 1421,
            InsuredEmployerCity = 1422,
            InsuredEmployerState = 1423,
            InsuredEmployerZip = 1424,
            /// <summary>
            /// ResponsiblePartyRelationship has the last number, 1525, even though
            /// FillTableAndFieldName handles it right after the name fields. The settings store the
            /// number, not the position.
            /// </summary>
            ResponsibleParty = 1500,
            ResponsiblePartyFirstName = 1501,
            ResponsiblePartyMiddleName = 1502,
            ResponsiblePartyLastName = 1503,
            ResponsiblePartyAddress = 1504,
            ResponsiblePartyApt = 1505,
            ResponsiblePartyCity = 1506,
            ResponsiblePartyState = 1507,
            ResponsiblePartyZip = 1508,
            ResponsiblePartyHomePhone = 1509,
            ResponsiblePartyCellPhone = 1510,
            ResponsiblePartyCellCarrier = 1511,
            ResponsiblePartyGender = 1512,
            ResponsiblePartyDateOfBirth = 1513,
            ResponsiblePartySSN = 1514,
            ResponsiblePartyOccupation = 1515,
            ResponsiblePartyEmployeeStatus = 1516,
            ResponsiblePartyEmployer = 1517,
            ResponsiblePartyEmployerAddress = 1518,
            ResponsiblePartyEmployerCity = 1519,
            ResponsiblePartyEmployerState = 1520,
            ResponsiblePartyEmployerZip = 1521,
            ResponsiblePartyEmployerWorkPhone = 1522,
            ResponsiblePartyEmployerWorkExt = 1523,
            ResponsiblePartyEmployerFax = 1524,
            ResponsiblePartyRelationship = 1525,
            /// <summary>
            /// Allergies and medications parts skip 1601 and 1603 to 1605. Each part that does
            /// exist maps to one whole clinical table.
            /// </summary>
            AllergiesAndMedications = 1600,
            AllergiesAndMedicationsAllergy = 1602,
            AllergiesAndMedicationsCurrentVaccines = 1606,
            AllergiesAndMedicationsMedications = 1607,
            PersonalMedicalHistory = 1700,
            PersonalMedicalHistoryHeightAndWeight = 1701,
            PersonalMedicalHistoryMedicalCondition = 1702,
            PersonalMedicalHistorySubstanceUseHistory = 1703,
            PersonalMedicalHistoryHospitalization = 1704,
            PersonalMedicalHistorySurgical = 1705,
            PersonalMedicalHistoryFamilyHistory = 1706,
            /// <summary>
            /// This is the highest value. It is seeded as a field that is not shown and maps to the
            /// whole patientproceduresofinterest2 table.
            /// </summary>
            InterestProceduresOfInterest = 1800
        }

        /// <summary>
        /// Values are matched against the stored SystemType integers. Only MyPatintNowCom is used
        /// to pick the fields that are not shown.
        /// </summary>
        private enum PatientRegistrationSystemType
        {
            /// <summary>
            /// Rows of type JaltaLio or JaltaLioAddPatient fail the system-type test in
            /// GetPatientRegistrationFields and add nothing to the list.
            /// </summary>
            JaltaLio = 0,
            JaltaLioAddPatient = 1,
            MyPatintNowCom = 2
        }

        /// <summary>
        /// Values are matched against the stored Visibility integers.
        /// </summary>
        public enum PatientRegistrationVisibility
        {
            /// <summary>
            /// A Required field fails the Displayed test in GetPatientRegistrationFields, so the
            /// settings never add it to the list of fields not shown, whatever its Value.
            /// </summary>
            Required = 0,
            Displayed = 1
        }

        /// <summary>
        /// The Table and FieldName properties hold pipe-separated lists when a field spans several
        /// tables or columns.
        /// </summary>
        private class PatientRegistrationFieldItem
        {
            /// <summary>
            /// Set from the stored Field integer or from the seeded list. Only this property
            /// decides what FillTableAndFieldName assigns to Table and FieldName.
            /// </summary>
            public PatientRegistrationField Field { get; set; }
            public PatientRegistrationVisibility Visibility { get; set; }
            public PatientRegistrationSystemType SystemType { get; set; }
            /// <summary>
            /// Null until FillTableAndFieldName runs. An unmapped field ends with an empty string
            /// here.
            /// </summary>
            public string Table { get; set; }
            /// <summary>
            /// After FillTableAndFieldName, a non-empty list is wrapped in pipes, for example
            /// "|dob|". An empty string means the whole table.
            /// </summary>
            public string FieldName { get; set; }
        }

        /// <summary>
        /// Subclassing List lets the constructor add the seeded fields and lets
        /// FillTableAndFieldName iterate over its own items.
        /// </summary>
        private class PatientRegistrationFieldItemList : List<PatientRegistrationFieldItem>
        {
            public PatientRegistrationFieldItemList()
                : base()
            {
                // The constructor seeds the list with fields that are always treated as not shown.
                // GetPatientRegistrationFields then appends the fields the practice configured as
                // hidden. A field that comes from both sources appears twice and produces two
                // identical rows.
                FillDefaultNoVisiblePatientRegistrationFields();
            }

            /// <summary>
            /// Public, so calling it again on the same list appends every seeded field a second
            /// time.
            /// </summary>
            public void FillDefaultNoVisiblePatientRegistrationFields()
            {
                // Seeded items set only Field. Visibility and SystemType keep their zero defaults,
                // which are Required and JaltaLio.
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PersonalIdentificationFormerName });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PersonalIdentificationAge });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PersonalIdentificationDateOfDeath });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PersonalIdentificationTitle });

                // Every SystemIdentification part except Pharmacy is seeded, so the pharmacy
                // columns are hidden only when the settings say so.
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.SystemIdentificationCreated });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.SystemIdentificationInternalID });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.SystemIdentificationChartID });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.SystemIdentificationPatientID });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.SystemIdentificationPatientType });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.SystemIdentificationMainProvider });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.SystemIdentificationMainFacility });

                // The section entry is seeded along with all of its parts. The section maps to an
                // empty FieldName, so the whole patientpermaddress table is covered, and the parts
                // add their single columns as well.
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddress });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressAddress });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressApt });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressCity });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressState });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressZip });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressCountry });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressPermPhone });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.PermanentAddressAltPhone });

                // Employer address is only partly seeded: only the fax part is hidden by default.
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.EmployerAddressWorkFax });

                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.EmergencyContactNickName });

                // Only selected consent parts are seeded. For example, the work-number call and
                // its best time are hidden, but its voicemail and message parts are not.
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsCallWorkNumber });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsCallWorkNumberBTC });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsCallCellPhoneOKtoLVM });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsCallCellPhoneBTC });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsCallHomePhoneBTC });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsSendRegularMail });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsSendRegularMailMailTo });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentCommunicateMedicalResultsSendText });

                // Date of consent and photo limitation are seeded. The medical, office and
                // internet photo consents are hidden only when configured.
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentToUsePhotosDateOfConsent });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.ConsentToUsePhotosPhotoLimitation });
                this.Add(new PatientRegistrationFieldItem() { Field = PatientRegistrationField.InterestProceduresOfInterest });

            }

            /// <summary>
            /// Maps each field to its table list and column list. A section entry lists all of its
            /// parts' columns, and a part lists only its own. Empty FieldName means the whole
            /// table.
            /// </summary>
            public void FillTableAndFieldName()
            {
                // These are separate if statements, not else-if, so each item goes through every
                // test. Each test names a different Field value, so at most one branch assigns to
                // an item. The section strings are rebuilt for every item in the loop.
                foreach (var item in this)
                {

                    if (item.Field == PatientRegistrationField.PatientPicture)
                    {
                        item.Table = "patientphotos";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.FinancialNotes)
                    {
                        item.Table = "patientregnotes";
                        item.FieldName = "";
                    }

                    // Each section entry's column list here must stay the union of its parts'
                    // lists below.
                    string strPersonalIdentification = "lastname|firstname|middleinitial|formerlastname|dob|deathdate|sex|ssn|nickname|title";
                    // Example: PersonalIdentification ends with Table
                    // "patients|patientpersonalinfo" and a FieldName that starts
                    // "|lastname|firstname|" once the wrapping pass below has run. The list does
                    // not say which of the two tables owns each column.
                    if (item.Field == PatientRegistrationField.PersonalIdentification)
                    {
                        item.Table = "patients|patientpersonalinfo";
                        item.FieldName = strPersonalIdentification;
                    }

                    // Name spans two tables and three columns, although each of the single-column
                    // parts that follow maps to only one table.
                    if (item.Field == PatientRegistrationField.PersonalIdentificationName)
                    {
                        item.Table = "patients|patientpersonalinfo";
                        item.FieldName = "lastname|firstname|middleinitial";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationFormerName)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "formerlastname";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationDateOfBirth)
                    {
                        item.Table = "patients";
                        item.FieldName = "dob";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationAge)
                    {
                        item.Table = "patients";
                        item.FieldName = "dob";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationDateOfDeath)
                    {
                        item.Table = "patients";
                        item.FieldName = "deathdate";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationGender)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "sex";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationSSN)
                    {
                        item.Table = "patients";
                        item.FieldName = "ssn";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationNickName)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "nickname";
                    }
                    if (item.Field == PatientRegistrationField.PersonalIdentificationTitle)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "title";
                    }

                    // The system identification list joins its parts' columns, including the
                    // provider and facility id columns that are paired with their names.
                    string strSystemIdentification = "createdate|patientid|chartid|patientnumber|patienttype|mainprovider|mainproviderid|mainfacility|mainfacilityid|pharmacy|pharmname";
                    if (item.Field == PatientRegistrationField.SystemIdentification)
                    {
                        item.Table = "patients|patientpersonalinfo";
                        item.FieldName = strSystemIdentification;
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationCreated)
                    {
                        item.Table = "patients";
                        item.FieldName = "createdate";
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationInternalID)
                    {
                        item.Table = "patients";
                        item.FieldName = "patientid";
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationChartID)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "chartid";
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationPatientID)
                    {
                        item.Table = "patients";
                        item.FieldName = "patientnumber";
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationPatientType)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "patienttype";
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationMainProvider)
                    {
                        item.Table = "patientpersonalinfo";
                        // The provider and facility parts each hide a name column and its id
                        // column together.
                        item.FieldName = "mainprovider|mainproviderid";
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationMainFacility)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "mainfacility|mainfacilityid";
                    }
                    if (item.Field == PatientRegistrationField.SystemIdentificationPharmacy)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "pharmacy|pharmname";
                    }

                    // Race is the only social part that reaches patientraces, which is why the
                    // section lists two tables.
                    string strSocialIdentification = "maritalstatus|ethnicity|race|raceid|description|religion|language|requireinterpreter";
                    if (item.Field == PatientRegistrationField.SocialIdentification)
                    {
                        item.Table = "patientpersonalinfo|patientraces";
                        item.FieldName = strSocialIdentification;
                    }
                    if (item.Field == PatientRegistrationField.SocialIdentificationMaritalStatus)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "maritalstatus";
                    }
                    if (item.Field == PatientRegistrationField.SocialIdentificationEthnicity)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "ethnicity";
                    }
                    if (item.Field == PatientRegistrationField.SocialIdentificationRace)
                    {
                        item.Table = "patientpersonalinfo|patientraces";
                        item.FieldName = "race|raceid|description";
                    }
                    if (item.Field == PatientRegistrationField.SocialIdentificationReligion)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "religion";
                    }
                    if (item.Field == PatientRegistrationField.SocialIdentificationLanguage)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "language";
                    }
                    if (item.Field == PatientRegistrationField.SocialIdentificationInterpreter)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "requireinterpreter";
                    }

                    string strReferrralInformation = "refsourcedetail|cotherproviderid|referringprovider|cprimaryproviderid|primarycareprovider|patienttreatmentplanId";
                    if (item.Field == PatientRegistrationField.ReferrralInformation)
                    {
                        item.Table = "patientpersonalinfo|patienttreatmentplans";
                        item.FieldName = strReferrralInformation;
                    }
                    // ReferralSourceDetail lists two tables but only the one column
                    // refsourcedetail.
                    if (item.Field == PatientRegistrationField.ReferrralInformationReferralSourceDetail)
                    {
                        item.Table = "patientpersonalinfo|patienttreatmentplans";
                        item.FieldName = "refsourcedetail";
                    }
                    if (item.Field == PatientRegistrationField.ReferrralInformationReferringProvider)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "cotherproviderid|referringprovider";
                    }
                    if (item.Field == PatientRegistrationField.ReferrralInformationPrimaryCareProvider)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "cprimaryproviderid|primarycareprovider";
                    }
                    if (item.Field == PatientRegistrationField.ReferrralInformationTreatmentPathway)
                    {
                        item.Table = "patienttreatmentplans";
                        item.FieldName = "patienttreatmentplanId";
                    }

                    // The present-address section also lists patientpersonalinfo because its email
                    // part maps there, not to patientpresentaddress.
                    string strPresentAddress = "address|apt|city|state|zip|zip4|country|homephone|cell|carrier|email";
                    if (item.Field == PatientRegistrationField.PresentAddress)
                    {
                        item.Table = "patientpresentaddress|patientpersonalinfo";
                        item.FieldName = strPresentAddress;
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressAddress)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "address";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressApt)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "apt";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressCity)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "city";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressState)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "state";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressZip)
                    {
                        item.Table = "patientpresentaddress";
                        // Zip parts in the address sections hide zip and zip4 together. The
                        // insurance zips below add more columns.
                        item.FieldName = "zip|zip4";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressCountry)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "country";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressHomePhone)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "homephone";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressCellPhone)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "cell";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressCarrier)
                    {
                        item.Table = "patientpresentaddress";
                        item.FieldName = "carrier";
                    }
                    if (item.Field == PatientRegistrationField.PresentAddressEmail)
                    {
                        item.Table = "patientpersonalinfo";
                        item.FieldName = "email";
                    }

                    // The permanent address, employer address, emergency contact and responsible
                    // party sections all map to an empty FieldName, meaning the whole table,
                    // instead of listing their parts' columns.
                    if (item.Field == PatientRegistrationField.PermanentAddress)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressAddress)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "address";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressApt)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "apt";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressCity)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "city";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressState)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "state";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressZip)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "zip|zip4";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressCountry)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "country";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressPermPhone)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "permphone";
                    }
                    if (item.Field == PatientRegistrationField.PermanentAddressAltPhone)
                    {
                        item.Table = "patientpermaddress";
                        item.FieldName = "altphone";
                    }

                    if (item.Field == PatientRegistrationField.EmployerAddress)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressEmployer)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "employer";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressAddress)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "address";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressCity)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "city";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressState)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "state";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressZip)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "zip|zip4";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressCountry)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "country";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressWorkPhone)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "phone";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressWorkExt)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "ext";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressWorkFax)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "fax";
                    }
                    // Occupation hides both the occupation text and occupationid.
                    if (item.Field == PatientRegistrationField.EmployerAddressOccupation)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "occupation|occupationid";
                    }
                    if (item.Field == PatientRegistrationField.EmployerAddressEmployeeStatus)
                    {
                        item.Table = "patientemployeraddress";
                        item.FieldName = "employeestatus";
                    }

                    if (item.Field == PatientRegistrationField.EmergencyContact)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "";
                    }
                    // patientinsuredrelationshipid also appears in the insured and responsible
                    // party relationship mappings, each time for a different table.
                    if (item.Field == PatientRegistrationField.EmergencyContactRelationship)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "relationship|patientinsuredrelationshipid";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactLastName)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "lastname";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactFirst)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "firstname";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactMiddle)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "middleinitial";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactNickName)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "nickname";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactAddress)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "address";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactApt)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "apt";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactCity)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "city";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactState)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "state";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactZip)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "zip|zip4";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactCountry)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "country";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactHomePhone)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "homephone";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactWorkPhone)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "workphone";
                    }
                    if (item.Field == PatientRegistrationField.EmergencyContactCellPhone)
                    {
                        item.Table = "patientemergencycontact";
                        item.FieldName = "cellphone";
                    }

                    // The consent list is built in two pieces. The first piece ends with a pipe,
                    // so joining them gives one continuous list without an empty token between
                    // homebtcid and email.
                    string strConsentCommunicateMedicalResults = "work|workvoicemail|workmessage|workbesttimetocall|workbtcid|cell|cellvoicemail|cellmessage|cellbesttimetocall|cellbtcid|home|homevoicemail|homemessage|homebesttimetocall|homebtcid|";
                    strConsentCommunicateMedicalResults = strConsentCommunicateMedicalResults + "email|emailreminder|emailotherinfo|emailmarketing|mail|mailaddresstype|textpage|textpagereminder|textmedicalandscheduling|textpagemarketing|contactmethodpreferred|preferredcontactmethod";
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResults)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = strConsentCommunicateMedicalResults;
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallWorkNumber)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "work";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallWorkNumberOKtoLVM)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "workvoicemail";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallWorkNumberOKtoLMwAnotherPerson)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "workmessage";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallWorkNumberBTC)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "workbesttimetocall|workbtcid";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallCellPhone)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "cell";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallCellPhoneOKtoLVM)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "cellvoicemail";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallCellPhoneOKtoLMwAnotherPerson)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "cellmessage";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallCellPhoneBTC)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "cellbesttimetocall|cellbtcid";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallHomePhone)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "home";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallHomePhoneOKtoLVM)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "homevoicemail";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallHomePhoneOKtoLMwAnotherPerson)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "homemessage";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsCallHomePhoneBTC)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "homebesttimetocall|homebtcid";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendEmail)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "email";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendEmailOKforApptReminder)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "emailreminder";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendEmailOKforMedicalAddScheduling)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "emailotherinfo";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendEmailOKforMarketing)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "emailmarketing";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendRegularMail)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "mail";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendRegularMailMailTo)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "mailaddresstype";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendText)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "textpage";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendTextOKforApptReminder)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "textpagereminder";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendTextOKforMedicalAndScheduling)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "textmedicalandscheduling";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsSendTextOKforMarketing)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "textpagemarketing";
                    }
                    if (item.Field == PatientRegistrationField.ConsentCommunicateMedicalResultsPreferredContactMethod)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "contactmethodpreferred|preferredcontactmethod";
                    }

                    string strConsentToUsePhotos = "photosmedical|photosoffice|photosinternet|photosdate|photolimitation";
                    if (item.Field == PatientRegistrationField.ConsentToUsePhotos)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = strConsentToUsePhotos;
                    }
                    if (item.Field == PatientRegistrationField.ConsentToUsePhotosMedical)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "photosmedical";
                    }
                    if (item.Field == PatientRegistrationField.ConsentToUsePhotosOffice)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "photosoffice";
                    }
                    if (item.Field == PatientRegistrationField.ConsentToUsePhotosInternet)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "photosinternet";
                    }
                    if (item.Field == PatientRegistrationField.ConsentToUsePhotosDateOfConsent)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "photosdate";
                    }
                    if (item.Field == PatientRegistrationField.ConsentToUsePhotosPhotoLimitation)
                    {
                        item.Table = "patientconsent";
                        item.FieldName = "photolimitation";
                    }
                    if (item.Field == PatientRegistrationField.ConsentToFamilyMembers)
                    {
                        item.Table = "patientfamily";
                        item.FieldName = "";
                    }

                    // The list is joined from two pieces the same way as the consent list. The
                    // trailing pipe keeps zipfull and phone as separate tokens.
                    string strInsuranceInformation = "insurancetype|insurancetypetext|company|code|policy|ingenixid|group|groupname|effectivedt|expiresdt|medicaresecondaryindicatorid|address|city|state|zip|zip4|zip9digits|zipfull|";
                    strInsuranceInformation = strInsuranceInformation + "phone|extension|fax|notes|insuredassignbenefitid|insuredassignbenefitId2|insuredassignbenefit|patientreleaseInformationid|patientreleaseinformationid2|patientreleaseinformation";
                    if (item.Field == PatientRegistrationField.InsuranceInformation)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = strInsuranceInformation;
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationInsuranceType)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "insurancetype|insurancetypetext";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationInsCompany)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "company";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationInsCode)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "code";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationPolicyorID)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "policy|ingenixid";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationGroup)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "group";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationGroupName)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "groupname";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationEffectiveDate)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "effectivedt";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationExpiresDate)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "expiresdt";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationMedicareSecondaryIndicator)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "medicaresecondaryindicatorid";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationClaimsAddress)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "address";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationCity)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "city";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationState)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "state";
                    }
                    // Insurance zip hides four columns at once: zip, zip4, zip9digits and zipfull.
                    if (item.Field == PatientRegistrationField.InsuranceInformationZip)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "zip|zip4|zip9digits|zipfull";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationPhone)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "phone";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationExt)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "extension";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationFax)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "fax";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationNotes)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "notes";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationAssignmentBenefits)
                    {
                        // Column names keep their mixed case, for example insuredassignbenefitId2,
                        // so a case-sensitive match must use exactly this spelling.
                        item.Table = "patientinsurance";
                        item.FieldName = "insuredassignbenefitid|insuredassignbenefitId2|insuredassignbenefit";
                    }
                    if (item.Field == PatientRegistrationField.InsuranceInformationReleaseOfInformation)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "patientreleaseInformationid|patientreleaseinformationid2|patientreleaseinformation";
                    }

                    // Most insured columns carry an i prefix, but sex, employeestatus and carrier
                    // do not. Those same names also appear in the mappings for other tables.
                    string strInsured = "irelationship|irelationshipmodmed|patientinsuredrelationshipid|insuredtype|insuredtypetext|ilastname|ifirstname|imiddleinitial|inickname|issn|idob|sex|iaddress|iapt|icity|istate|izip|izip4|izip9digits|izipfull|";
                    strInsured = strInsured + "ihomephone|icell|iemployer|iemployerphone|iext1|iemployerfax|ioccupation|employeestatus|employeestatustext|carrier|iemployeraddress|iemployercity|iemployerstate|iemployerzip|iemployerzip4|iemployerzip9digits|iemployerzipfull";
                    if (item.Field == PatientRegistrationField.Insured)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = strInsured;
                    }
                    if (item.Field == PatientRegistrationField.InsuredRelationship)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "irelationship|irelationshipmodmed|patientinsuredrelationshipid";
                    }
                    if (item.Field == PatientRegistrationField.InsuredName)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "insuredtype|insuredtypetext|ilastname|ifirstname|imiddleinitial";
                    }
                    if (item.Field == PatientRegistrationField.InsuredNickName)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "inickname";
                    }
                    if (item.Field == PatientRegistrationField.InsuredSSN)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "issn";
                    }
                    if (item.Field == PatientRegistrationField.InsuredDOB)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "idob";
                    }
                    // InsuredSex maps to the unprefixed sex column of patientinsurance.
                    if (item.Field == PatientRegistrationField.InsuredSex)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "sex";
                    }
                    if (item.Field == PatientRegistrationField.InsuredAddress)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iaddress";
                    }
                    if (item.Field == PatientRegistrationField.InsuredApt)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iapt";
                    }
                    if (item.Field == PatientRegistrationField.InsuredCity)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "icity";
                    }
                    if (item.Field == PatientRegistrationField.InsuredState)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "istate";
                    }
                    if (item.Field == PatientRegistrationField.InsuredZip)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "izip|izip4|izip9digits|izipfull";
                    }
                    if (item.Field == PatientRegistrationField.InsuredHomePhone)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "ihomephone";
                    }
                    if (item.Field == PatientRegistrationField.InsuredCellPhone)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "icell";
                    }
                    if (item.Field == PatientRegistrationField.InsuredEmployer)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iemployer";
                    }
                    if (item.Field == PatientRegistrationField.InsuredPhone)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iemployerphone";
                    }
                    if (item.Field == PatientRegistrationField.InsuredExt)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iext1";
                    }
                    if (item.Field == PatientRegistrationField.InsuredFax)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iemployerfax";
                    }
                    if (item.Field == PatientRegistrationField.InsuredOccupation)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "ioccupation";
                    }
                    if (item.Field == PatientRegistrationField.InsuredEmployeeStatus)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "employeestatus|employeestatustext";
                    }
                    if (item.Field == PatientRegistrationField.InsuredCarrier)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "carrier";
                    }
                    if (item.Field == PatientRegistrationField.InsuredEmployerAddress)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iemployeraddress";
                    }
                    if (item.Field == PatientRegistrationField.InsuredEmployerCity)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iemployercity";
                    }
                    if (item.Field == PatientRegistrationField.InsuredEmployerState)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iemployerstate";
                    }
                    if (item.Field == PatientRegistrationField.InsuredEmployerZip)
                    {
                        item.Table = "patientinsurance";
                        item.FieldName = "iemployerzip|iemployerzip4|iemployerzip9digits|iemployerzipfull";
                    }

                    if (item.Field == PatientRegistrationField.ResponsibleParty)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyFirstName)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "firstname";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyMiddleName)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "middleinitial";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyLastName)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "lastname";
                    }
                    // Relationship hides five columns at once, including oldrelationship and
                    // relationshipmodmed.
                    if (item.Field == PatientRegistrationField.ResponsiblePartyRelationship)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "relationship|relationshipid|patientinsuredrelationshipid|oldrelationship|relationshipmodmed";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyAddress)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "address";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyApt)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "apt";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyCity)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "city";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyState)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "state";
                    }
                    // Responsible party zips cover three columns. Unlike the insurance and insured
                    // zips, they have no zipfull column.
                    if (item.Field == PatientRegistrationField.ResponsiblePartyZip)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "zip|zip4|zip9digits";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyHomePhone)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "homephone";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyCellPhone)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "cell";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyCellCarrier)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "carrier";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyGender)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "sex";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyDateOfBirth)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "dob";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartySSN)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "ssn";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyOccupation)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "occupation";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployeeStatus)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employeestatus|employeestatustext";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployer)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employer";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployerAddress)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employeraddress";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployerCity)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employercity";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployerState)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employerstate";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployerZip)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employerzip|employerzip4|employerzip9digits";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployerWorkPhone)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employerphone";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployerWorkExt)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "ext1";
                    }
                    if (item.Field == PatientRegistrationField.ResponsiblePartyEmployerFax)
                    {
                        item.Table = "patientrespparty";
                        item.FieldName = "employerfax";
                    }

                    // Clinical section entries list several tables with an empty FieldName, and
                    // each of their parts maps to one whole table.
                    if (item.Field == PatientRegistrationField.AllergiesAndMedications)
                    {
                        item.Table = "clinicalallergies|clinicalimmunizations|clinicalmedications";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.AllergiesAndMedicationsAllergy)
                    {
                        item.Table = "clinicalallergies";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.AllergiesAndMedicationsCurrentVaccines)
                    {
                        item.Table = "clinicalimmunizations";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.AllergiesAndMedicationsMedications)
                    {
                        item.Table = "clinicalmedications";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PersonalMedicalHistory)
                    {
                        item.Table = "clinicalvitalsigns|clinicalproblems|clinicalsocialhistory|clinicalhospitalizations|clinicalpastsurgeries|clinicalfamilyhistory";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PersonalMedicalHistoryHeightAndWeight)
                    {
                        item.Table = "clinicalvitalsigns";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PersonalMedicalHistoryMedicalCondition)
                    {
                        item.Table = "clinicalproblems";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PersonalMedicalHistorySubstanceUseHistory)
                    {
                        item.Table = "clinicalsocialhistory";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PersonalMedicalHistoryHospitalization)
                    {
                        item.Table = "clinicalhospitalizations";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PersonalMedicalHistorySurgical)
                    {
                        item.Table = "clinicalpastsurgeries";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.PersonalMedicalHistoryFamilyHistory)
                    {
                        item.Table = "clinicalfamilyhistory";
                        item.FieldName = "";
                    }
                    if (item.Field == PatientRegistrationField.InterestProceduresOfInterest)
                    {
                        item.Table = "patientproceduresofinterest2";
                        item.FieldName = "";
                    }
                }
                // This pass must run after the mapping loop, because it depends on which items
                // received a FieldName there. Items mapped to an empty FieldName, such as
                // PermanentAddress or the clinical tables, keep their Table and are not wrapped in
                // pipes.
                foreach (var item in this)
                {
                    // Only a field that none of the branches above mapped still has a null
                    // FieldName. This includes an integer from the settings table that is cast to
                    // an enum value with no branch. Such an item gets an empty table and an empty
                    // field list.
                    if (item.FieldName == null)
                    {
                        item.FieldName = "";
                        item.Table = "";
                    }
                    else if (item.FieldName.Length > 0)
                    {
                        // Wrap every non-empty list in pipes so a consumer can search for a whole
                        // token such as "|zip|". For example, "zip|zip4" becomes "|zip|zip4|", and
                        // a search for "|zip|" then cannot match "zip4" by accident.
                        item.FieldName = "|" + item.FieldName + "|";
                    }
                }
            }
        }

        /// <summary>
        /// Builds one filtered table per section in a fixed set of names. Each table holds only the
        /// fields whose clinic and message values differ.
        /// </summary>
        public System.Data.DataSet GetHL7Dataset(System.Data.DataSet dataSet)
        {
            // A new DataSet is returned. The source dataSet is only read, through GetDataTable.
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable dt;
            // Thirteen section names are requested in a fixed order, and the returned tables
            // appear in that order under the same names.
            dt = GetDataTable(dataSet, "PatientInfo");
            // GetDataTable returns an unnamed table. Each one is renamed so the dataset holds
            // distinctly named tables that consumers can find by name.
            dt.TableName = "PatientInfo";
            // Each GetDataTable call builds a fresh table. That is what allows the Add, because a
            // DataTable can belong to only one DataSet at a time.
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "ConsentInfo");
            dt.TableName = "ConsentInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "InsuranceInfo");
            dt.TableName = "InsuranceInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "MedicationsInfo");
            dt.TableName = "MedicationsInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "AllergiesInfo");
            dt.TableName = "AllergiesInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "FamilyMedicalInfo");
            dt.TableName = "FamilyMedicalInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "VitalSignsInfo");
            dt.TableName = "VitalSignsInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "ImmunizationsInfo");
            dt.TableName = "ImmunizationsInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "MedicalConditionsInfo");
            dt.TableName = "MedicalConditionsInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "SocialHistoryInfo");
            dt.TableName = "SocialHistoryInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "HospitalizationsInfo");
            dt.TableName = "HospitalizationsInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "SurgicalHistoryInfo");
            dt.TableName = "SurgicalHistoryInfo";
            ds.Tables.Add(dt);
            dt = GetDataTable(dataSet, "ConsentFormsInfo");
            dt.TableName = "ConsentFormsInfo";
            ds.Tables.Add(dt);
            return ds;
        }

        private DataTable GetDataTable(System.Data.DataSet dataSet, string table)
        {
            // The table is converted to list items with bAllFields false, so unchanged fields are
            // left out. It is then flattened back into rows. A table name missing from the source
            // yields an empty table with the import columns.
            return Client.PatientMyJaltaLioSync.UpdateHl7Data(this.ShowHL7Fields(false, dataSet.Tables[table]));
        }

        #region show HL7 Fields
        /// <summary>
        /// Flattens list items into rows using the columns from GetDataTableImportStructure. Every
        /// item ShowHL7Fields adds gets an int Tag, which the cast here relies on.
        /// </summary>
        public DataTable UpdateHl7Data(ListView lst)
        {
            // Every row gets the same seven columns. A ListView with no items yields an empty
            // table with this schema.
            DataTable dt = GetDataTableImportStructure();
            DataRow dr;
            foreach (ListViewItem lvi in lst.Items)
            {
                dr = dt.NewRow();
                // The Tag is unboxed directly to int. An item whose Tag is not a boxed int would
                // throw InvalidCastException, and one with a null Tag would throw
                // NullReferenceException.
                dr["Id"] = (int)lvi.Tag;
                // ItemName carries the source row's ItemName, which ShowHL7Fields stores in the
                // item's Name.
                dr["ItemName"] = lvi.Name;
                // ShowHL7Fields sets Checked to true on every item it adds, so this column is true
                // in every row built from its output.
                dr["Checked"] = lvi.Checked;
                // Colors are stored by Color.Name. A known color gives a name such as "LightGray",
                // and any other color gives its ARGB value as hex digits.
                dr["SubItems0BackColor"] = lvi.SubItems[0].BackColor.Name;
                // SubItems[1] is the clinic value column and SubItems[2] the message value column.
                // Both indexes exist because ShowHL7Fields adds two subitems to every item.
                dr["SubItems1ForeColor"] = lvi.SubItems[1].ForeColor.Name;
                // The strikeout flag records a clinic value that is absent from the message, as
                // styled in SetListViewSubItemStyle.
                dr["strSubItem1FontStrikeout"] = lvi.SubItems[1].Font.Strikeout;
                dr["SubItems2ForeColor"] = lvi.SubItems[2].ForeColor.Name;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Column names and types here are the contract with whoever reads the import table, so
        /// renaming one breaks that reader.
        /// </summary>
        private DataTable GetDataTableImportStructure()
        {
            // The table is unnamed and starts with no rows. UpdateHl7Data adds one row per list
            // item.
            DataTable dtImportData = new DataTable
            {
                Columns = {
                    { "Id", typeof(int)}
                    , { "ItemName", typeof(string) }
                    , { "Checked", typeof(bool) }
                    , { "SubItems0BackColor", typeof(string) }
                    , { "SubItems1ForeColor", typeof(string) }
                    , { "strSubItem1FontStrikeout", typeof(bool) }
                    , { "SubItems2ForeColor", typeof(string) }
                }
            };
            return dtImportData;
        }

        /// <summary>
        /// Shows the HL7 fields.
        /// </summary>
        /// <param name="bAllFields">if set to <c>true</c> show all fields, including unchanged fields</param>
        /// <param name="dataTable">the field comparison rows to show</param>
        /// <returns>A list view with one item per shown field</returns>
        private ListView ShowHL7Fields(bool bAllFields, DataTable dataTable)
        {
            // The ListView is not placed on any form here. It holds items together with their
            // colors and fonts, which UpdateHl7Data reads back.
            ListView lst = new ListView();
            // row and rowCount are reloaded from each source row before they are tested, so values
            // from a skipped row never carry over.
            int row = 0, rowCount = 0, cantidadModificados = 0;
            ListViewItem lvi = null;
            // A null or empty table returns the empty list, which UpdateHl7Data turns into an
            // empty import table.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    // The two flags select one of three branches. A row with both flags true
                    // matches none of them and is skipped. Convert.ToBoolean throws on a database
                    // null in either flag column.
                    bool IsSegmentDataIsNull = Convert.ToBoolean(dr["SegmentDataIsNull"]);
                    bool IsSegmentMessageIsNull = Convert.ToBoolean(dr["SegmentMessageIsNull"]);
                    if (!IsSegmentDataIsNull && !IsSegmentMessageIsNull)
                    {
                        // A database null is not C# null, so this test passes for it, and
                        // Convert.ToString then turns it into an empty string.
                        if (dr["MessageFieldValue"] != null)
                        {
                            string strMessageFieldValue = Convert.ToString(dr["MessageFieldValue"]);
                            string strDataFieldValue = Convert.ToString(dr["DataFieldValue"]);
                            // iRow and iRowCount are used only to decide the gray shading below.
                            row = Convert.ToInt32(dr["iRow"]);
                            rowCount = Convert.ToInt32(dr["iRowCount"]);
                            // This reduces to: the trimmed values differ, or bAllFields is set.
                            // Equal values are shown only when all fields are requested.
                            if ((strMessageFieldValue.Trim() == strDataFieldValue.Trim() && bAllFields) || strMessageFieldValue.Trim() != strDataFieldValue.Trim())
                            {
                                // The item's text, which is subitem 0, is the field name. Subitems
                                // 1 and 2 show the clinic and message display values, while the
                                // comparison uses the separate FieldValue columns.
                                lvi = lst.Items.Add(Convert.ToString(dr["FieldName"]));
                                lvi.SubItems.Add(Convert.ToString(dr["JaltaLioValue"]));
                                lvi.SubItems.Add(Convert.ToString(dr["MessageValue"]));
                                // Styling compares the values untrimmed. With bAllFields false,
                                // only rows whose trimmed values differ reach this point, and
                                // those also differ untrimmed, so the item is always styled.
                                // Example: "Smith " against "Smith" is equal after trimming and is
                                // skipped.
                                if (SetListViewSubItemStyle(lvi, 2, strDataFieldValue, strMessageFieldValue))
                                    cantidadModificados++;
                                lvi.Checked = true;
                                lvi.Name = Convert.ToString(dr["ItemName"]);
                                // Tag holds the source row's Id, which UpdateHl7Data unboxes to
                                // int.
                                lvi.Tag = Convert.ToInt32(dr["Id"]);
                                // Rows whose iRow and iRowCount are both zero are shaded gray
                                // across every column.
                                if (row == 0 && rowCount == 0)
                                {
                                    // The styling above may have turned off
                                    // UseItemStyleForSubItems, so the item's BackColor alone may
                                    // not color the subitems. Each subitem's BackColor is set so
                                    // the gray shows in every column.
                                    lvi.BackColor = Color.LightGray;
                                    for (int i = 0; i < lvi.SubItems.Count; i++) lvi.SubItems[i].BackColor = Color.LightGray;
                                }
                            }
                        }
                    }
                    else if (!IsSegmentDataIsNull & IsSegmentMessageIsNull)
                    {
                        // Clinic data without a message segment is kept only when the clinic value
                        // is not blank after trimming, and bAllFields is not consulted. The empty
                        // message value passed below makes the styling strike out the clinic
                        // column in red.
                        if (dr["DataFieldValue"] != null && dr["DataFieldValue"].ToString().Trim() != "")
                        {
                            row = Convert.ToInt32(dr["iRow"]);
                            rowCount = Convert.ToInt32(dr["iRowCount"]);
                            lvi = lst.Items.Add(Convert.ToString(dr["FieldName"]));
                            lvi.SubItems.Add(Convert.ToString(dr["JaltaLioValue"]));
                            lvi.SubItems.Add(Convert.ToString(dr["MessageValue"]));
                            if (SetListViewSubItemStyle(lvi, 2, dr["DataFieldValue"].ToString(), ""))
                                cantidadModificados++;
                            lvi.Checked = true;
                            if (row == 0 && rowCount == 0)
                            {
                                lvi.BackColor = Color.LightGray;
                                for (int i = 0; i < lvi.SubItems.Count; i++)
                                    lvi.SubItems[i].BackColor = Color.LightGray;
                            }
                            // Name and Tag are set after the shading here, unlike in the first
                            // branch, which gives the same result.
                            lvi.Name = Convert.ToString(dr["ItemName"]);
                            lvi.Tag = Convert.ToInt32(dr["Id"]);
                        }
                    }
                    else if (IsSegmentDataIsNull & !IsSegmentMessageIsNull)
                    {
                        // Message data without a clinic segment is kept only when the message
                        // value is not blank after trimming. The empty clinic value passed below
                        // turns the message column green.
                        if (dr["MessageFieldValue"] != null && dr["MessageFieldValue"].ToString().Trim() != "")
                        {
                            row = Convert.ToInt32(dr["iRow"]);
                            rowCount = Convert.ToInt32(dr["iRowCount"]);
                            lvi = lst.Items.Add(Convert.ToString(dr["FieldName"]));
                            lvi.SubItems.Add(Convert.ToString(dr["JaltaLioValue"]));
                            lvi.SubItems.Add(Convert.ToString(dr["MessageValue"]));
                            if (SetListViewSubItemStyle(lvi, 2, "", dr["MessageFieldValue"].ToString()))
                                cantidadModificados++;
                            lvi.Checked = true;
                            lvi.Name = Convert.ToString(dr["ItemName"]);
                            lvi.Tag = Convert.ToInt32(dr["Id"]);
                            if (row == 0 && rowCount == 0)
                            {
                                lvi.BackColor = Color.LightGray;
                                for (int i = 0; i < lvi.SubItems.Count; i++)
                                    lvi.SubItems[i].BackColor = Color.LightGray;
                            }
                        }
                    }
                }
            }
            // Items appear in the order of the source rows, and each one is checked.
            return lst;
        }

        /// <summary>
        /// Returns whether the value counts as modified. If the message value is non-empty and
        /// differs, the message column turns green when the clinic value is empty and red when both
        /// have values, and is bolded. If the message value is empty but the clinic value is not,
        /// the clinic column (one to the left) turns red and struck out. Equal values, or two empty
        /// values, leave the styling unchanged.
        /// </summary>
        private bool SetListViewSubItemStyle(ListViewItem lvi, int nSubItemIndex, string strPNOWValue, string strMessageValue)
        {
            bool bModificado = false;

            // Example: clinic "Ann" and message "Anne" make column 2 red and bold. Clinic "" and
            // message "Anne" make it green and bold. Clinic "Ann" and message "" strike out column
            // 1 in red.
            if (strMessageValue != "" && strPNOWValue != strMessageValue)
            {
                bModificado = true;
                // This must be false, or the item's own style overrides the subitem colors and
                // fonts set next.
                lvi.UseItemStyleForSubItems = false;
                if (strPNOWValue == "" && strMessageValue != "")
                    lvi.SubItems[nSubItemIndex].ForeColor = Color.Green;
                else if (strPNOWValue != "" && strMessageValue != "")
                    lvi.SubItems[nSubItemIndex].ForeColor = Color.Red;
                // The bold font is derived from SubItems[2]'s font, whatever nSubItemIndex is.
                // Every caller here passes 2.
                lvi.SubItems[nSubItemIndex].Font = new Font(lvi.SubItems[2].Font, lvi.SubItems[2].Font.Style | FontStyle.Bold);
            }
            else if (strMessageValue == "" && strPNOWValue != "")
            {
                bModificado = true;
                lvi.UseItemStyleForSubItems = false;
                // The clinic column is taken to be the one just left of nSubItemIndex, so
                // nSubItemIndex must be at least 1.
                lvi.SubItems[nSubItemIndex - 1].ForeColor = Color.Red;
                lvi.SubItems[nSubItemIndex - 1].Font = new Font(lvi.SubItems[nSubItemIndex - 1].Font, lvi.SubItems[nSubItemIndex - 1].Font.Style | FontStyle.Strikeout);
            }

            return bModificado;
        }

        /// <summary>
        /// Produces the rows describing registration fields that are not shown, one
        /// TableName/FieldName pair per field, for the import to use.
        /// </summary>
        private DataTable GetRegistrationFields()
        {
            PatientRegistrationFieldItemList getPatientRegistrationFields = GetPatientRegistrationFields();
            // The resulting table has one row per list item in list order, seeded items first.
            // Duplicate and blanked items are included.
            return GetFieldValues(getPatientRegistrationFields);
        }

        /// <summary>
        /// Starts from the seeded list of fields that are not shown, adds the configured ones, then
        /// fills tables and field names. With no settings rows, only the seeded fields remain.
        /// </summary>
        private PatientRegistrationFieldItemList GetPatientRegistrationFields()
        {
            PatientRegistrationFieldItemList getPatientRegistrationFields = new PatientRegistrationFieldItemList();
            DataSet dsRegistrationFields = Client.PatientRegistrationFields.GetAll();
            if (dsRegistrationFields != null && dsRegistrationFields.Tables.Count > 0)
            {
                foreach (DataRow drFields in dsRegistrationFields.Tables[0].Rows)
                {
                    // These integer casts are unchecked, so any stored number becomes an enum
                    // value even when no member has it. An unmapped value is blanked later by
                    // FillTableAndFieldName.
                    PatientRegistrationField regField = (PatientRegistrationField)(Convert.ToInt32(drFields["Field"]));
                    PatientRegistrationVisibility regVisibility = (PatientRegistrationVisibility)(Convert.ToInt32(drFields["Visibility"]));
                    PatientRegistrationSystemType regSystemType = (PatientRegistrationSystemType)(Convert.ToInt32(drFields["SystemType"]));
                    // Convert.ToBoolean throws on a database null in Value, and the integer
                    // conversions above throw the same way for a null Field, Visibility or
                    // SystemType.
                    bool regValue = Convert.ToBoolean(drFields["Value"]);
                    // Only fields for the online registration system type qualify. They must also
                    // be marked Displayed and have Value false. Fields matching this combination
                    // are added to the seeded list of fields that are not shown.
                    if (regSystemType == PatientRegistrationSystemType.MyPatintNowCom && regVisibility == PatientRegistrationVisibility.Displayed && !regValue)
                    {
                        // The new item carries only Field. The row's Visibility and SystemType are
                        // not copied into it.
                        getPatientRegistrationFields.Add(new PatientRegistrationFieldItem() { Field = regField });
                    }
                }
            }
            // Must run after every addition, because it maps only the items already in the list.
            // An item added later would keep a null Table and FieldName.
            getPatientRegistrationFields.FillTableAndFieldName();
            return getPatientRegistrationFields;
        }

        private DataTable GetFieldValues(PatientRegistrationFieldItemList getPatientRegistrationFields)
        {
            // The TableName and FieldName columns form the table that Sync passes as
            // registrationFields to both GetDataToImport and ImportData.
            DataTable dtRegistrationFields = new DataTable();
            dtRegistrationFields.Columns.Add("TableName", typeof(string));
            dtRegistrationFields.Columns.Add("FieldName", typeof(string));
            foreach (PatientRegistrationFieldItem item in getPatientRegistrationFields)
            {
                DataRow drFields = dtRegistrationFields.NewRow();
                // A blanked item gives two empty strings. A section mapped to whole tables gives a
                // table list and an empty FieldName.
                drFields["TableName"] = item.Table;
                drFields["FieldName"] = item.FieldName;
                dtRegistrationFields.Rows.Add(drFields);
            }
            return dtRegistrationFields;
        }

        private DataTable GetTabs()
        {

            // TabIndex is a string column while the counter is an int. The row stores the number's
            // text, so the first tab gets "0".
            DataTable dtTabsNames = new DataTable();
            dtTabsNames.Columns.Add("TabIndex", typeof(string));
            dtTabsNames.Columns.Add("TabKey", typeof(string));

            // There are fifteen tab keys. Their names differ from the thirteen table names in
            // GetHL7Dataset, for example "Insurance" against "InsuranceInfo".
            List<string> tabList = GetTabList();
            int index = 0;
            foreach (string item in tabList)
            {
                DataRow drTabName = dtTabsNames.NewRow();
                // Tabs are numbered from zero in list order and stored as strings, so reordering
                // GetTabList changes every TabIndex.
                drTabName["TabIndex"] = index++;
                // Example: "Insurance" is the fourth key and gets TabIndex "3".
                drTabName["TabKey"] = item;
                dtTabsNames.Rows.Add(drTabName);
            }
            return dtTabsNames;

            // This is a local function declared after the return statement. It is still callable
            // above because C# local functions are in scope for the whole method.
            List<string> GetTabList()
{
                // The list is rebuilt on every call, and its order alone sets the TabIndex
                // numbering.
                return new List<string>()
                {
                              "PatientInfo",
                              "Diagnosis",
                              "ConsentInfo",
                              "Insurance",
                              "Medications",
                              "Allergies",
                              "FamilyMedicalHistory",
                              "VitalSigns",
                              "Immunizations",
                              "ChiefCompliants",
                              "MedicalConditions",
                              "SocialHistory",
                              "Hospitalizations" ,
                              "SurgicalHistory",
                              "ConsentForms"
                          };
            }
        }

        /// <summary>
        /// Loads the rows to import for the queued message, then reduces them to the filtered
        /// per-section tables.
        /// </summary>
        private DataSet GetDataSetDataSelected(int nQueueMessageId, int patientId, DataTable tabs, DataTable registrationFields, int messageServerId)
        {
            // This runs while Sync evaluates the arguments to ImportData, so the data is loaded
            // before ImportData starts, inside the same try block.
            DataSet dataSet = Client.HL7Messages.GetDataToImport(messageServerId, nQueueMessageId, patientId, tabs, registrationFields);
            return Client.PatientMyJaltaLioSync.GetHL7Dataset(dataSet);
        }

        #endregion

        #endregion

    }
}
