/*
 * Connects the application to a remote prescribing service over SOAP. It creates partner accounts
 * and sets feature flags, registers prescribers and stores the per-network registration they get
 * back, builds serialized NCScript documents for the compose and renewal pages, and reads
 * prescriptions, allergies, renewals, renewal status and download links. Most methods first
 * resolve the logged practice through Client.Prescribe and use its account and site ids together
 * with credentials taken from the static settings. Replies arrive either as typed result arrays or
 * as a base64 XML payload that is loaded into a DataSet and read from its first table. Rows are
 * then mapped into the application's own types, and some external ids are resolved to local ids
 * through Client.Prescribe lookups.
 */
using JaltaLio.DataAccess.Database.NewCropUpdate1;
using JaltaLio.Storage;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Wraps the account and update SOAP clients. Every call opens a fresh client from the named
    /// endpoint configuration, uses the configured credentials, and turns a non-OK result into a
    /// NewCropException.
    /// </summary>
    public class NewCrop : DataAccessObject
    { 
        /// <summary>
        /// Each constant is the AppSettings key for one setting, not the setting itself. timeZone
        /// is also a key despite its name, and the static constructor is the only place these keys
        /// are read.
        /// </summary>
        private const String partnerNameKey = "NewCropPartnerName";
        private const String nameKey = "NewCropName";
        private const String passwordKey = "NewCropPassword";
        private const String productNameKey = "NewCropProductName";
        private const String productVersionKey = "NewCropProductVersion";
        private const String timeZone = "NewCropTimeZone";
        private const String inactiveLicensedProviderStatus = "NewCropInactiveLicensedProviderStatus";

        /// <summary>
        /// Names of endpoint configurations passed to the generated client constructors. Each must
        /// match an endpoint name in the application's configuration, or constructing the client
        /// fails.
        /// </summary>
        private const String EndpointAccountSoapClient = "AccountSoap";
        private const String EndpointDoctorSoapClient = "DoctorSoap";
        private const String EndpointUpdate1SoapClient = "Update1Soap";

        /// <summary>
        /// The private setters mean only the static constructor assigns these, so the values are
        /// shared by every instance and caller for the life of the AppDomain. A missing key leaves
        /// its property null, and that null is copied into each Credentials object without a check.
        /// </summary>
        public static String PartnerName { get; private set; }
        public static String Name { get; private set; }
        public static String Password { get; private set; }
        public static String ProductName { get; private set; }
        public static String ProductVersion { get; private set; }
        public static String TimeZone { get; private set; }
        public static String[] InactiveLicensedProviderStatus { get; private set; }

        /// <summary>
        /// Settings are read once per AppDomain. Changes to the configuration take effect only
        /// after a restart.
        /// </summary>
        static NewCrop()
        {
            // The AppSettings indexer returns null for an absent key. Each setting is read
            // independently, so one missing key does not stop the others from loading.
            PartnerName = ConfigurationManager.AppSettings[partnerNameKey];
            Name = ConfigurationManager.AppSettings[nameKey];
            Password = ConfigurationManager.AppSettings[passwordKey];
            ProductName = ConfigurationManager.AppSettings[productNameKey];
            ProductVersion = ConfigurationManager.AppSettings[productVersionKey];
            TimeZone = ConfigurationManager.AppSettings[timeZone];
            // The setting is split on commas with no trimming, so "A, B" yields "A" and " B". A
            // missing setting leaves the property null rather than an empty array.
            InactiveLicensedProviderStatus = ConfigurationManager.AppSettings[inactiveLicensedProviderStatus] == null ? null :
                ConfigurationManager.AppSettings[inactiveLicensedProviderStatus].Split(',');
        }

        /// <summary>
        /// Creates a partner account from ids given by the caller. Unlike most methods here, it
        /// does not look up the logged practice. The client is disposed when the using block ends,
        /// including when the NewCropException is thrown from inside it.
        /// </summary>
        internal void PartnerAccountCreate(String newCropAccountName, String newCropAccountId, String newCropSiteId)
        {
            using (NewCropAccount.AccountSoapClient client = new NewCropAccount.AccountSoapClient(EndpointAccountSoapClient))
            {
                NewCropAccount.Credentials credentials = new NewCropAccount.Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropAccount.AccountRequest accountRequest = new NewCropAccount.AccountRequest();
                accountRequest.AccountId = newCropAccountId;
                accountRequest.SiteId = newCropSiteId;

                // The account name goes as its own argument, next to the request that carries the
                // account and site ids.
                NewCropAccount.Result result = client.PartnerAccountCreate(credentials, accountRequest, newCropAccountName);
                // As with the other calls, any non-OK result is treated as an error.
                if (result.Status != NewCropAccount.StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }
            }
        }

        /// <summary>
        /// Sets one feature flag on an account whose ids the caller supplies. The two-argument
        /// overload below fills these ids from the logged practice and then calls this method, so
        /// both share this request shape and error handling.
        /// </summary>
        internal void PartnerAccountFeatureStatusUpdate(String newCropAccountName, String newCropAccountId, String newCropSiteId, String feature, String featureStatus)
        {
            using (NewCropAccount.AccountSoapClient client = new NewCropAccount.AccountSoapClient(EndpointAccountSoapClient))
            {
                NewCropAccount.Credentials credentials = new NewCropAccount.Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropAccount.AccountRequest accountRequest = new NewCropAccount.AccountRequest();
                accountRequest.AccountId = newCropAccountId;
                accountRequest.SiteId = newCropSiteId;

                // feature and featureStatus are sent exactly as passed, with no check on their
                // values here.
                NewCropAccount.PartnerAccountDetail partnerAccountDetail = new NewCropAccount.PartnerAccountDetail();
                partnerAccountDetail.Feature = feature;
                partnerAccountDetail.FeatureStatus = featureStatus;
                // The feature is set to expire on a fixed far-future date, in the yyyyMMdd form.
                partnerAccountDetail.FeatureExpirationType = "D";
                partnerAccountDetail.FeatureExpirationDate = "20990101";

                NewCropAccount.Result result = client.PartnerAccountFeatureStatusUpdate(credentials, accountRequest, partnerAccountDetail);
                if (result.Status != JaltaLio.DataAccess.Database.NewCropAccount.StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }
            }
        }

        /// <summary>
        /// Uses the account and site of the logged-in practice. A missing practice throws a
        /// NullReferenceException here.
        /// </summary>
        internal void PartnerAccountFeatureStatusUpdate(String feature, String featureStatus)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            String newCropAccountName = practice.NewCropAccountName;
            String newCropAccountId = practice.NewCropAccountId;
            String newCropSiteId = practice.NewCropSiteId;
            PartnerAccountFeatureStatusUpdate(newCropAccountName, newCropAccountId, newCropSiteId, feature, featureStatus);
        }

        /// <summary>
        /// Registers a licensed prescriber at a location with the service and stores what it
        /// returns for each network against nPrescriberLocationId. The steps run in a fixed order:
        /// build and serialize the script, write it to the script log, send the same XML, then save
        /// each returned network row. The log id from the second step is what the failure handler
        /// updates.
        /// </summary>
        internal void RegisterLicensedPrescriberV2(Prescriber licensedPrescriber, Prescriber supervisingPrescriber, Prescriber midLevelPrescriber, Location location, int nPrescriberLocationId)
        {
            // No null check is made here. A missing practice fails later with a
            // NullReferenceException once its fields are read.
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            NCScript script = new NCScript();
            // staffUser is null for registration, so the account section is built from the three
            // prescribers alone. Below, only the licensed and mid-level sections are appended,
            // with no supervising-prescriber section.
            NewCropScript.AppendAccount(script, practice, licensedPrescriber, supervisingPrescriber, midLevelPrescriber, null);
            NewCropScript.AppendDestination(script, RequestedPageType.wsregisterlicensedPrescriber);
            NewCropScript.AppendLicensedPrescriber(script, licensedPrescriber);
            NewCropScript.AppendMidLevelPrescriber(script, midLevelPrescriber);
            NewCropScript.AppendLocation(script, location);
            // The serialized string is both the logged record and the exact request body, so the
            // log shows what was sent.
            String xmlRequest = script.Serialize();

            // The prescriber returned here keys the log row through its PrescriberId and is the
            // one named in the manual-registration heading further down.
            Prescriber loggedPrescriber = this.Client.Prescribe.GetPrescriber(licensedPrescriber, supervisingPrescriber, midLevelPrescriber);
            int nPrescriberId = loggedPrescriber.PrescriberId;
            int nLocationId = location.LocationId;
            // The request is logged before it is sent, so there is a log id to attach any failure
            // to in the catch below.
            int nScriptLogId = this.Client.Prescribe.AddNewCropScriptLog(practice.PracticeId, nPrescriberId, nLocationId, xmlRequest);

            // Only the service call and the network storage sit inside this try. A failure while
            // building the script or writing the log entry propagates without any log update.
            try
            {
                using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
                {
                    // These Credentials and AccountRequest types come from the imported
                    // NewCropUpdate1 namespace. They are separate from the NewCropAccount types of
                    // the same names used by the account methods, and the two cannot be swapped.
                    Credentials credentials = new Credentials();
                    credentials.PartnerName = NewCrop.PartnerName;
                    credentials.Name = NewCrop.Name;
                    credentials.Password = NewCrop.Password;

                    AccountRequest accountRequest = new AccountRequest();
                    accountRequest.AccountId = practice.NewCropAccountId;
                    accountRequest.SiteId = practice.NewCropSiteId;

                    // The serialized script from above is sent unchanged as the registration
                    // payload.
                    RegisterPrescriberDetailV2Result registerPrescriberDetailV2Result = client.RegisterLicensedPrescriberV2(credentials, accountRequest, xmlRequest);
                    Result result = registerPrescriberDetailV2Result.result;
                    if (result.Status != StatusType.OK)
                    {
                        throw new NewCropException(result.Message);
                    }

                    // A successful status is not enough here. The network array is required before
                    // any per-location network rows can be stored.
                    if (registerPrescriberDetailV2Result.registerPrescriberDetailV2Array == null)
                    {
                        throw new NewCropException("Networks info missing for Prescriber/Location");
                    }
                    // Holds only the most recent message, while the builder collects all of them.
                    String strMsgRegisterPrescriber = null;
                    StringBuilder sbLogNetworks = new StringBuilder();
                    // Null entries in the array are skipped and store nothing.
                    foreach (RegisterPrescriberDetailV2 prescriberDetailV2 in registerPrescriberDetailV2Result.registerPrescriberDetailV2Array)
                    {
                        if (prescriberDetailV2 != null)
                        {
                            // Each network detail is saved before its status is checked, so
                            // inactive and expired registrations are stored as well.
                            int nNetworkId = Convert.ToInt32(prescriberDetailV2.NetworkMask);
                            String strNetworkName = Convert.ToString(prescriberDetailV2.NetworkName);

                            PrescriberLocationNetwork prescriberLocationNetwork = new PrescriberLocationNetwork();
                            prescriberLocationNetwork.NetworkId = nNetworkId;
                            prescriberLocationNetwork.RegistrationStatus = prescriberDetailV2.RegistrationStatus;
                            DateTime? startDate = null;
                            // Unparseable or missing dates are stored as null rather than failing
                            // the registration. Convert.ToDateTime(null) returns DateTime.MinValue
                            // rather than throwing.
                            try
                            {
                                startDate = Convert.ToDateTime(prescriberDetailV2.StartDateTime);
                            }
                            catch { }
                            prescriberLocationNetwork.StartDateTime = startDate;
                            DateTime? endDate = null;
                            try
                            {
                                // Unlike the start date, the stop date is checked for null first,
                                // so a missing stop date stays null instead of becoming
                                // DateTime.MinValue. The expiry test below treats a null stop date
                                // as not expired.
                                if (prescriberDetailV2.StopDateTime != null)
                                {
                                    endDate = Convert.ToDateTime(prescriberDetailV2.StopDateTime);
                                }
                            }
                            catch { }
                            prescriberLocationNetwork.StopDateTime = endDate;
                            prescriberLocationNetwork.PrescriberLocationId = nPrescriberLocationId;
                            // The row is written before the status checks. A failure in this call
                            // ends the loop and goes to the catch below.
                            Client.Prescribe.AddOrUpdatePrescriberLocationNetwork(prescriberLocationNetwork);
                            // Any status other than "A" counts as inactive. Only active
                            // registrations are then checked for expiry against local time.
                            if (prescriberLocationNetwork.RegistrationStatus != "A")
                            {
                                // For example, NetworkMask 8 with NetworkName "Retail" and a
                                // status of "I" gives "It is currently inactive for network
                                // '8-Retail'<br>", and AppendLine adds a line break after the
                                // <br>.
                                strMsgRegisterPrescriber = String.Format("It is currently inactive for network '{0}-{1}'<br>", nNetworkId, strNetworkName);
                                sbLogNetworks.AppendLine(strMsgRegisterPrescriber);
                            }
                            else if (prescriberLocationNetwork.StopDateTime != null && prescriberLocationNetwork.StopDateTime < DateTime.Now)
                            {
                                // The comparison uses the server's local clock through
                                // DateTime.Now, not the zone from GetDateTime. An active row whose
                                // stop date was yesterday gets this message; one with no stop date
                                // or a future stop date gets none.
                                strMsgRegisterPrescriber = String.Format("The registration has expired for network '{0}-{1}'<br>", nNetworkId, strNetworkName);
                                sbLogNetworks.AppendLine(strMsgRegisterPrescriber);
                            }
                        }
                    }
                    // The heading is put in front only when at least one network is inactive or
                    // expired, so a clean registration leaves the log empty. The built text is not
                    // used after this block.
                    if (sbLogNetworks.Length > 0)
                    {
                        // The heading names the prescriber returned by GetPrescriber above.
                        // Inserting at position 0 puts the heading and its <br> ahead of every
                        // network line.
                        strMsgRegisterPrescriber = String.Format("Provider '{0} {1}' at '{2}' for Practice '{3}' needs to be manually registered.",
                            loggedPrescriber.FirstName, loggedPrescriber.LastName, location.Name, practice.Name);
                        sbLogNetworks.Insert(0, strMsgRegisterPrescriber + "<br>");
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry gets the short message and the full exception text, and the bare
                // throw then rethrows with the original stack trace. Within this method the log
                // entry is updated only here, so a successful registration leaves it as first
                // written.
                this.Client.Prescribe.UpdateNewCropScriptLog(nScriptLogId, ex.Message, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Builds the XML for opening a new prescription and returns it serialized. Nothing is sent
        /// to the service or logged here. Each lookup passes the logged practice's id along with
        /// the requested id.
        /// </summary>
        public String GetNewPrescriptionScript(int licensedPrescriberId, int supervisingPrescriberId, int midLevelPrescriberId, int staffUserId,
            int locationJaltaLioId, Patient patient, PatientAllergy[] allergies, PatientFreeTextAllergy[] freeTextAllergies, PatientMedication[] medications, String pharmacyNCPDP)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            // Unlike the service-calling methods further down, this method checks the practice for
            // null and throws ArgumentException, instead of failing later on a null reference.
            if (practice == null)
            {
                throw new ArgumentException("Practice not found");
            }

            Prescriber licensedPrescriber = this.Client.Prescribe.GetPrescriber(licensedPrescriberId, practice.PracticeId);
            Prescriber supervisingPrescriber = this.Client.Prescribe.GetPrescriber(supervisingPrescriberId, practice.PracticeId);
            Prescriber midLevelPrescriber = this.Client.Prescribe.GetPrescriber(midLevelPrescriberId, practice.PracticeId);
            StaffUser staffUser = this.Client.Prescribe.GetStaffUser(staffUserId, practice.PracticeId);
            Location location = this.Client.Prescribe.GetLocation(locationJaltaLioId, practice.PracticeId);
            if (location == null)
            {
                throw new ArgumentException("Location not found");
            }

            // The sections are appended in the order shown, starting with the account and the
            // compose destination and ending with the patient's allergies, medications and
            // pharmacy.
            NCScript script = new NCScript();
            // Prescribers, staff and location are looked up within the logged practice. Only a
            // missing practice or location is rejected here. Missing people are passed on as they
            // are.
            NewCropScript.AppendAccount(script, practice, licensedPrescriber, supervisingPrescriber, midLevelPrescriber, staffUser);
            NewCropScript.AppendDestination(script, RequestedPageType.compose);
            NewCropScript.AppendLicensedPrescriber(script, licensedPrescriber);
            NewCropScript.AppendSupervisingPrescriber(script, supervisingPrescriber);
            NewCropScript.AppendMidLevelPrescriber(script, midLevelPrescriber);
            NewCropScript.AppendStaff(script, staffUser);
            NewCropScript.AppendLocation(script, location);
            NewCropScript.AppendPatient(script, patient);
            NewCropScript.AppendPatientAllergies(script, patient, allergies);
            NewCropScript.AppendPatientFreeTextAllergies(script, patient, freeTextAllergies);
            NewCropScript.AppendPatientMedications(script, patient, medications);
            // The pharmacy NCPDP value is appended as passed, with no lookup or check here.
            NewCropScript.AppendPatientPharmacy(script, pharmacyNCPDP);
            return script.Serialize();
        }

        /// <summary>
        /// Builds the XML for the renewal page in answer to a refill request and returns it
        /// serialized. Like the compose builder, it sends nothing. The practice and location are
        /// checked for null, and both prescribers are looked up within the logged practice.
        /// </summary>
        public String GetRefillResponseScript(int licensedPrescriberId, int midLevelPrescriberId, int locationId, Patient patient, PatientAllergy[] allergies,
            PatientFreeTextAllergy[] freeTextAllergies, PatientMedication[] medications, String refillRequestId)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            if (practice == null)
            {
                throw new ArgumentException("Practice not found");
            }

            Prescriber licensedPrescriber = this.Client.Prescribe.GetPrescriber(licensedPrescriberId, practice.PracticeId);
            Prescriber midLevelPrescriber = this.Client.Prescribe.GetPrescriber(midLevelPrescriberId, practice.PracticeId);
            Location location = this.Client.Prescribe.GetLocation(locationId, practice.PracticeId);
            if (location == null)
            {
                throw new ArgumentException("Location not found");
            }
            
            NCScript script = new NCScript();
            // A renewal carries no supervising prescriber and no staff, so null is passed for
            // both.
            NewCropScript.AppendAccount(script, practice, licensedPrescriber, null, midLevelPrescriber, null);
            NewCropScript.AppendDestination(script, RequestedPageType.renewal);
            // Here the location is appended before the prescribers, the reverse of the order in
            // the compose script.
            NewCropScript.AppendLocation(script, location);
            NewCropScript.AppendLicensedPrescriber(script, licensedPrescriber);
            NewCropScript.AppendMidLevelPrescriber(script, midLevelPrescriber);
            NewCropScript.AppendPatient(script, patient);
            NewCropScript.AppendPatientAllergies(script, patient, allergies);
            NewCropScript.AppendPatientFreeTextAllergies(script, patient, freeTextAllergies);
            NewCropScript.AppendPatientMedications(script, patient, medications);
            // The refill request id is appended unchanged, and this method does not check that the
            // request exists.
            NewCropScript.AppendRefillRequest(script, refillRequestId);
            return script.Serialize();
        }

        /// <summary>
        /// Maps DEA class codes to Roman schedule numerals. Codes 0, 9 and any unlisted code give
        /// an empty string.
        /// </summary>
        private String getScheduleLevel(String deaClassCode)
        {
            String result = "";
            // The switch compares exact strings, so "02" or " 2" fall through to the empty result
            // just as "1" does. For example, "4" gives "IV".
            switch (deaClassCode)
            {
                case "0":
                    result = "";
                    break;
                case "2":
                    result = "II";
                    break;
                case "3":
                    result = "III";
                    break;
                case "4":
                    result = "IV";
                    break;
                case "5":
                    result = "V";
                    break;
                case "9":
                    result = "";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Any status number outside 1 to 5 maps to an empty string.
        /// </summary>
        private String getStatus(int statusType)
        {
            String result = "";
            // The values come from the FinalStatusType column of the medication history. For
            // example, 3 gives "Queued" and 0 gives "".
            switch (statusType)
            {
                case 1:
                    result = "Success";
                    break;
                case 2:
                    result = "Error";
                    break;
                case 3:
                    result = "Queued";
                    break;
                case 4:
                    result = "Unknown";
                    break;
                case 5:
                    result = "Verified";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Any destination number outside 0 to 5 maps to an empty string.
        /// </summary>
        private String getDestination(int destinationType)
        {
            String result = "";
            // The values come from the FinalDestinationType column of the medication history. For
            // example, 2 gives "Fax" and 6 gives "".
            switch (destinationType)
            {
                case 0:
                    result = "Not Transmitted";
                    break;
                case 1:
                    result = "Print";
                    break;
                case 2:
                    result = "Fax";
                    break;
                case 3:
                    result = "Electronic/Surescripts Retail";
                    break;
                case 4:
                    result = "Electronic/Surescripts Mail Order";
                    break;
                case 5:
                    result = "Test";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the current wall-clock time in the configured zone, not in the server's zone.
        /// </summary>
        public DateTime GetDateTime()
        {
            // FindSystemTimeZoneById throws if the configured id is missing or unknown. The result
            // is marked Unspecified so that later code does not convert it again as local time.
            TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(TimeZone);
            // ConvertTime reads DateTime.Now as server local time. For example, with the server at
            // 12:00 UTC and a configured zone five hours behind UTC at that moment, the result is
            // 07:00.
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(DateTime.Now, timeZoneInfo), DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Reads the list of prescriptions for one day for the logged practice. A missing practice
        /// throws a NullReferenceException when its account id is read.
        /// </summary>
        public Prescription[] GetDailyScriptReportV3(DateTime date)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
            {
                Credentials credentials = new Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropUpdate1.AccountRequest account = new NewCropUpdate1.AccountRequest();
                account.AccountId = practice.NewCropAccountId;
                account.SiteId = practice.NewCropSiteId;

                // Only the calendar date of the argument is sent. The fixed arguments 0 and 24
                // span the full day.
                String strYesterday = date.ToString("yyyyMMdd");
                // The fixed string arguments are sent as they stand. The call returns a plain
                // Result whose XmlResponse holds the report.
                Result result = client.GetDailyScriptReportV3(credentials, account, strYesterday, 0, 24, "All", "All", "All", "All", "Y");
                if (result.Status != StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }

                // The payload is base64-encoded UTF-8 XML. An empty payload gives an empty array
                // instead of a parse.
                Byte[] bytes = Convert.FromBase64String(result.XmlResponse);
                String strContents = Encoding.UTF8.GetString(bytes);

                // The list grows by one entry per row in table order, so the returned array keeps
                // the row order of the report.
                List<Prescription> prescriptionList = new List<Prescription>();
                if (strContents.Length > 0)
                {
                    DataSet dataSet = new DataSet();
                    // When the XML carries no schema, ReadXml infers tables and columns from the
                    // XML itself, so every column name used below must appear in the payload.
                    dataSet.ReadXml(new StringReader(strContents));

                    // Only the first table in the DataSet is read. If the XML yields no tables,
                    // this line throws.
                    foreach (DataRow dataTableRow in dataSet.Tables[0].Rows)
                    {
                        Prescription prescription = new Prescription();
                        // Indexing a DataRow by a column name the table lacks throws
                        // ArgumentException, which ends the whole call instead of skipping the
                        // row.
                        prescription.PrescriptionGuid = Convert.ToString(dataTableRow["PrescriptionGuid"]);
                        prescription.Type = Convert.ToString(dataTableRow["PrescriptionType"]);
                        // Convert.ToDateTime parses with the current culture and throws on an
                        // empty or unparsable CreatedTimestamp, which also ends the call.
                        prescription.PrescriptionDate = Convert.ToDateTime(dataTableRow["CreatedTimestamp"]);
                        // Only renewals carry a transaction id, which links the prescription back
                        // to its refill request.
                        if (prescription.Type == "Renewal")
                        {
                            prescription.RefillRequestGuid = Convert.ToString(dataTableRow["TransactionID"]);
                        }
                        prescriptionList.Add(prescription);
                    }
                }
                // No rows, or an empty payload, gives an empty array, not null.
                return prescriptionList.ToArray();
            }
        }

        /// <summary>
        /// Reads one patient's medication history between two dates for the logged practice. Each
        /// row is mapped into a PrescriptionDetail, and the local prescriber, user, location and
        /// medication ids and the NDC are resolved along the way. The patient id is sent as its
        /// decimal string.
        /// </summary>
        public PrescriptionDetail[] GetPatientFullMedicationHistory6(int patientId, DateTime start, DateTime end)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
            {
                Credentials credentials = new Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropUpdate1.AccountRequest account = new NewCropUpdate1.AccountRequest();
                account.AccountId = practice.NewCropAccountId;
                account.SiteId = practice.NewCropSiteId;

                PatientRequest patientRequest = new PatientRequest();
                patientRequest.PatientId = patientId.ToString();

                PrescriptionHistoryRequest prescriptionHistoryRequest = new PrescriptionHistoryRequest();
                // Only the date part of start is kept, so a start at 08:15 on any day is sent as
                // 00:00 of that day.
                prescriptionHistoryRequest.StartHistory = start.Date;
                // The end bound is moved to the next midnight so that prescriptions written at any
                // time on the end date are included. For example, end 5 March 14:30 becomes 6
                // March 00:00.
                prescriptionHistoryRequest.EndHistory = end.Date.AddDays(1);
                prescriptionHistoryRequest.PrescriptionArchiveStatus = "%";
                prescriptionHistoryRequest.PrescriptionStatus = "C";
                prescriptionHistoryRequest.PrescriptionSubStatus = "%";

                // An empty requester is sent with its default field values.
                PatientInformationRequester patientInformationRequester = new PatientInformationRequester();

                Result result = client.GetPatientFullMedicationHistory6(credentials, account, patientRequest, prescriptionHistoryRequest, patientInformationRequester, "", "Y");
                if (result.Status != StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }

                // The decoding works as in the daily report: a null or malformed payload throws,
                // and an empty one yields an empty array below.
                Byte[] bytes = Convert.FromBase64String(result.XmlResponse);
                String strContents = Encoding.UTF8.GetString(bytes);

                // Rows are added in table order, so the returned array keeps the order of the
                // history payload.
                List<PrescriptionDetail> prescriptionDetailList = new List<PrescriptionDetail>();
                if (strContents.Length > 0)
                {
                    DataSet dataSet = new DataSet();
                    dataSet.ReadXml(new StringReader(strContents));

                    // As in the daily report, only the first table is read, and each named column
                    // must exist in it.
                    foreach (DataRow dataTableRow in dataSet.Tables[0].Rows)
                    {
                        String prescriptionGuid = Convert.ToString(dataTableRow["PrescriptionGuid"]);
                        String drugTypeId = Convert.ToString(dataTableRow["DrugTypeID"]);
                        // PrescriptionDate is parsed with the current culture and throws on an
                        // empty or unparsable value.
                        DateTime prescriptionDate = Convert.ToDateTime(dataTableRow["PrescriptionDate"]);

                        PrescriptionDetail prescriptionDetail = new PrescriptionDetail();
                        prescriptionDetail.PrescriptionGuid = prescriptionGuid;
                        prescriptionDetail.OriginalPrescriptionGuid = Convert.ToString(dataTableRow["OriginalPrescriptionGuid"]);
                        prescriptionDetail.OrderGuid = Convert.ToString(dataTableRow["OrderGUID"]);
                        prescriptionDetail.PrescriptionDate = prescriptionDate;
                        prescriptionDetail.Archive = Convert.ToString(dataTableRow["Archive"]);
                        prescriptionDetail.PrescriberName = Convert.ToString(dataTableRow["PhysicianName"]);
                        prescriptionDetail.LocationName = Convert.ToString(dataTableRow["LocationName"]);
                        prescriptionDetail.DrugId = Convert.ToString(dataTableRow["DrugID"]);
                        prescriptionDetail.DrugInfo = Convert.ToString(dataTableRow["DrugInfo"]);
                        prescriptionDetail.Dispense = Convert.ToString(dataTableRow["Dispense"]);
                        // The same DeaClassCode feeds both ScheduleLevel, through
                        // getScheduleLevel, and ScheduleLevel2 below as the raw code. A code of
                        // "2" gives "II" and "2".
                        prescriptionDetail.ScheduleLevel = getScheduleLevel(Convert.ToString(dataTableRow["DeaClassCode"]));
                        prescriptionDetail.Instructions = Convert.ToString(dataTableRow["PatientFriendlySIG"]);
                        prescriptionDetail.AdditionalInstructions = Convert.ToString(dataTableRow["PrescriptionNotes"]);
                        prescriptionDetail.Refills = Convert.ToString(dataTableRow["Refills"]);
                        // FinalStatusType and FinalDestinationType are converted to int first, so
                        // "3" and "1" give "Queued" and "Print". An empty or non-numeric value
                        // throws and ends the whole call.
                        prescriptionDetail.Status = getStatus(Convert.ToInt32(dataTableRow["FinalStatusType"]));
                        prescriptionDetail.Destination = getDestination(Convert.ToInt32(dataTableRow["FinalDestinationType"]));
                        prescriptionDetail.PharmacyNCPDP = Convert.ToString(dataTableRow["PharmacyNCPDP"]);
                        prescriptionDetail.ScheduleLevel2 = Convert.ToString(dataTableRow["DeaClassCode"]);
                        prescriptionDetail.DrugTypeId = drugTypeId;

                        // Convert.ToString turns DBNull into an empty string, so this and the
                        // PrintLeaflet check below only matter when a null comes through another
                        // way.
                        if (prescriptionDetail.ScheduleLevel2 == null)
                        {
                            prescriptionDetail.ScheduleLevel2 = System.String.Empty;
                        }

                        prescriptionDetail.PrintLeaflet = Convert.ToString(dataTableRow["PrintLeaflet"]);
                        if (prescriptionDetail.PrintLeaflet == null)
                        {
                            prescriptionDetail.PrintLeaflet = System.String.Empty;
                        }

                        // For drug type "Z", the drug text and instructions come from the external
                        // concept and notes columns in place of the normal drug fields.
                        if (drugTypeId == "Z")
                        {
                            // This runs before the fallback below. For a "Z" row with empty
                            // PrescriptionNotes, Instructions end up empty, and the fallback then
                            // clears AdditionalInstructions as well.
                            prescriptionDetail.DrugInfo = Convert.ToString(dataTableRow["ExternalDrugConcept"]);
                            prescriptionDetail.Instructions = Convert.ToString(dataTableRow["PrescriptionNotes"]);
                        }

                        // If there are no patient-friendly instructions, the notes take their
                        // place. Additional instructions are cleared so the same text is not shown
                        // twice.
                        if (String.IsNullOrEmpty(prescriptionDetail.Instructions))
                        {
                            prescriptionDetail.Instructions = Convert.ToString(dataTableRow["PrescriptionNotes"]);
                            prescriptionDetail.AdditionalInstructions = "";
                        }

                        // Convert.ToString turns a DBNull cell into an empty string, so for such
                        // cells these strings are not null and the StartsWith and Length calls
                        // below can run on them.
                        String externalPhysicianId = Convert.ToString(dataTableRow["ExternalPhysicianID"]);
                        String externalUserId = Convert.ToString(dataTableRow["ExternalUserID"]);
                        String locationName = prescriptionDetail.LocationName;
                        String externalPrescriptionId = Convert.ToString(dataTableRow["ExternalPrescriptionID"]);
                        String externalMidLevelId = Convert.ToString(dataTableRow["ExternalMidLevelID"]);
                
                        int nPrescriberId = 0;
                        int nUserId = 0;
                        int nLocationId = 0;
                        int nMedication = 0;
                        int nPrescriberMidLevelId = 0;

                        // TryParse sets the out value to 0 on failure, so "15" gives 15 and "abc"
                        // or "" gives 0. Prescriber and mid-level ids have no lookup fallback.
                        Int32.TryParse(externalPhysicianId, out nPrescriberId);
                        Int32.TryParse(externalMidLevelId, out nPrescriberMidLevelId);

                        // External user ids are only taken as numbers when they have the "USER_"
                        // prefix, so "USER_42" gives 42. Any other form leaves the user id at 0.
                        if (externalUserId.StartsWith("USER_"))
                        {
                            // Replace removes every "USER_" in the string, not only the prefix,
                            // and what remains must be a whole number. For example, "USER_abc"
                            // leaves 0.
                            Int32.TryParse(externalUserId.Replace("USER_", ""), out nUserId);
                        }

                        // nLocationId always starts at 0, so this lookup runs whenever the row has
                        // a location name. The shown code never maps ids here the way the
                        // prescriber and user ids are mapped.
                        if (nLocationId < 1 && locationName.Length > 0)
                        {
                            // The name lookup is scoped to the logged practice, and its result is
                            // stored as it comes back.
                            nLocationId = this.Client.Prescribe.GetLocationJaltaLioIdByName(locationName, practice.PracticeId);
                        }

                        // ExternalPrescriptionID becomes CMedicationId, and a non-numeric value
                        // gives 0.
                        Int32.TryParse(externalPrescriptionId, out nMedication);

                        prescriptionDetail.PrescriberId = nPrescriberId;
                        prescriptionDetail.UserId = nUserId;
                        prescriptionDetail.LocationId = nLocationId;
                        prescriptionDetail.CMedicationId = nMedication;
                        prescriptionDetail.PrescriberMidLevelId = nPrescriberMidLevelId;

                        // Convert.ToInt32 throws on a DrugId that is empty or not a number, and
                        // that exception ends the whole history call rather than skipping the row.
                        String ndc = this.Client.Prescribe.GetMedicationNDCById(Convert.ToInt32(prescriptionDetail.DrugId));
                        // A null or empty NDC leaves the NDC property at whatever value the new
                        // object started with.
                        if (!String.IsNullOrEmpty(ndc))
                        {
                            prescriptionDetail.NDC = ndc;
                        }

                        prescriptionDetailList.Add(prescriptionDetail);
                    }
                }
                return prescriptionDetailList.ToArray();
            }
        }

        /// <summary>
        /// Reads the patient's coded allergies for the logged practice. The reply is a typed array
        /// rather than XML, so there is no base64 decoding or DataSet step.
        /// </summary>
        public PatientAllergy[] GetPatientAllergyHistoryV4(int patientId)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
            {
                Credentials credentials = new Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropUpdate1.AccountRequest account = new NewCropUpdate1.AccountRequest();
                account.AccountId = practice.NewCropAccountId;
                account.SiteId = practice.NewCropSiteId;

                PatientRequest patientRequest = new PatientRequest();
                patientRequest.PatientId = patientId.ToString();

                PatientInformationRequester patientInformationRequester = new PatientInformationRequester();

                PatientAllergyExtendedDetailV4Result patientAllergyExtendedDetailV4Result =
                    client.GetPatientAllergyHistoryV4(credentials, account, patientRequest, patientInformationRequester);
                Result result = patientAllergyExtendedDetailV4Result.result;
                if (result.Status != StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }

                List<PatientAllergy> patientAllergyList = new List<PatientAllergy>();
                PatientAllergyExtendedDetailV4[] rgPatientAllergyExtendedDetailV4 = patientAllergyExtendedDetailV4Result.patientAllergyExtendedDetailV4;
                // A null array gives an empty result, not an error.
                if (rgPatientAllergyExtendedDetailV4 != null)
                {
                    foreach (PatientAllergyExtendedDetailV4 patientAllergyExtendedDetailV4 in rgPatientAllergyExtendedDetailV4)
                    {
                        PatientAllergy patientAllergy = new PatientAllergy();
                        patientAllergy.Allergy = patientAllergyExtendedDetailV4.AllergyName;
                        patientAllergy.EntryDate = DateTime.Today;
                        patientAllergy.ConceptType = patientAllergyExtendedDetailV4.ConceptType;
                        patientAllergy.Severity = patientAllergyExtendedDetailV4.AllergySeverityName;
                        patientAllergy.Comment = patientAllergyExtendedDetailV4.AllergyNotes;
                        int nAllergyId = 0;
                        int nConceptId = 0;
                        // Ids that cannot be parsed are left as 0. The entry date is set to today,
                        // not to any date from the service.
                        Int32.TryParse(patientAllergyExtendedDetailV4.CompositeAllergyId, out nAllergyId);
                        Int32.TryParse(patientAllergyExtendedDetailV4.ConceptId, out nConceptId);
                        patientAllergy.AllergyId = nAllergyId;
                        patientAllergy.ConceptId = nConceptId;
                        // AllergySourceId is turned into a string with Convert.ToString and stored
                        // as DBTypeId.
                        patientAllergy.DBTypeId = Convert.ToString(patientAllergyExtendedDetailV4.AllergySourceId);
                        patientAllergyList.Add(patientAllergy);
                    }
                }
                return patientAllergyList.ToArray();
            }
        }

        /// <summary>
        /// Reads the patient's free-text allergies in the same way as GetPatientAllergyHistoryV4.
        /// It maps name, severity and notes, and parses ExternalId into the local JaltaLioId.
        /// </summary>
        public PatientFreeTextAllergy[] GetPatientFreeFormAllergyHistory(int patientId)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
            {
                Credentials credentials = new Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropUpdate1.AccountRequest account = new NewCropUpdate1.AccountRequest();
                account.AccountId = practice.NewCropAccountId;
                account.SiteId = practice.NewCropSiteId;

                PatientRequest patientRequest = new PatientRequest();
                patientRequest.PatientId = patientId.ToString();

                PatientInformationRequester patientInformationRequester = new PatientInformationRequester();

                PatientFreeFormAllergyExtendedDetailResult patientFreeFormAllergyExtendedDetailResult =
                    client.GetPatientFreeFormAllergyHistory(credentials, account, patientRequest, patientInformationRequester);
                Result result = patientFreeFormAllergyExtendedDetailResult.result;
                if (result.Status != StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }

                List<PatientFreeTextAllergy> patientAllergyList = new List<PatientFreeTextAllergy>();
                PatientFreeFormAllergyExtendedDetail[] rgPatientFreeFormAllergyExtendedDetail = 
                    patientFreeFormAllergyExtendedDetailResult.patientFreeFormAllergyExtendedDetail;
                // A null array gives an empty result, not an error.
                if (rgPatientFreeFormAllergyExtendedDetail != null)
                {
                    foreach (PatientFreeFormAllergyExtendedDetail patientFreeFormAllergyExtendedDetail in rgPatientFreeFormAllergyExtendedDetail)
                    {
                        PatientFreeTextAllergy patientAllergy = new PatientFreeTextAllergy();
                        patientAllergy.Allergy = patientFreeFormAllergyExtendedDetail.Name;
                        patientAllergy.Severity = patientFreeFormAllergyExtendedDetail.SeverityName;
                        patientAllergy.Comment = patientFreeFormAllergyExtendedDetail.Notes;
                        int nJaltaLioId = 0;
                        // An ExternalId that cannot be parsed gives 0.
                        Int32.TryParse(patientFreeFormAllergyExtendedDetail.ExternalId, out nJaltaLioId);
                        patientAllergy.JaltaLioId = nJaltaLioId;
                        patientAllergyList.Add(patientAllergy);
                    }
                }
                return patientAllergyList.ToArray();
            }
        }

        /// <summary>
        /// Reads the renewal requests returned for the logged practice and maps each one to a
        /// RefillRequest, resolving the local prescriber, location and patient ids.
        /// </summary>
        public RefillRequest[] GetAllRenewalRequestDetailV4()
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
            {
                Credentials credentials = new Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropUpdate1.AccountRequest account = new NewCropUpdate1.AccountRequest();
                account.AccountId = practice.NewCropAccountId;
                account.SiteId = practice.NewCropSiteId;

                // The three empty strings are sent as they stand.
                RenewalListDetailResultV4 renewalListDetailResultV4 = client.GetAllRenewalRequestsDetailV4(credentials, account, "", "", "");
                Result result = renewalListDetailResultV4.result;
                if (result.Status != StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }

                List<RefillRequest> refillRequestList = new List<RefillRequest>();
                RenewalDetailV4[] rgRenewalDetailV4 = renewalListDetailResultV4.renewalListDetailArray;
                if (rgRenewalDetailV4 != null)
                {
                    foreach (RenewalDetailV4 renewalDetailV4 in rgRenewalDetailV4)
                    {
                        RefillRequest refillRequest = new RefillRequest();
                        refillRequest.RefillRequestId = renewalDetailV4.RenewalRequestGuid;
                        // DateTime.Parse uses the current culture and throws on an unparseable
                        // timestamp, which aborts the whole list.
                        refillRequest.Date = System.DateTime.Parse(renewalDetailV4.ReceivedTimestamp);
                        refillRequest.PrescriberName = renewalDetailV4.PrescriberFullName;
                        refillRequest.LocationName = renewalDetailV4.LocationName;
                        refillRequest.PatientLastName = renewalDetailV4.PatientLastName;
                        refillRequest.PatientFirstName = renewalDetailV4.PatientFirstName;
                        refillRequest.DrugInfo = renewalDetailV4.DrugInfo;
                        refillRequest.PharmacyNCPDP = renewalDetailV4.NcpdpId;
                        refillRequest.Dispense = renewalDetailV4.Quantity;
                        // Quantity and NumberOfRefills are copied into Dispense and Refills
                        // exactly as the service returns them.
                        refillRequest.Refills = renewalDetailV4.NumberOfRefills;

                        int nPrescriberId = 0;
                        int nLocationId = 0;
                        int nPatientId = 0;
                        // Ids that parse as numbers are used directly. For prescriber and
                        // location, a failed parse leaves 0 and triggers the lookups below, while
                        // the patient id has no fallback and stays 0.
                        Int32.TryParse(renewalDetailV4.ExternalDoctorId, out nPrescriberId);
                        Int32.TryParse(renewalDetailV4.ExternalLocationId, out nLocationId);
                        Int32.TryParse(renewalDetailV4.ExternalPatientId, out nPatientId);
                        DateTime dtPatientDOB;
                        // The date of birth is parsed exactly as yyyyMMdd. Any other format falls
                        // back to 1 January 1900, so callers should treat that date as unknown
                        // rather than real.
                        if (!DateTime.TryParseExact(renewalDetailV4.PatientDOB, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dtPatientDOB))
                        {
                            dtPatientDOB = new DateTime(1900, 1, 1);
                        }

                        // When the external id is not numeric, it is resolved by lookup. A null
                        // ExternalDoctorId or ExternalLocationId would throw at .Length.
                        if (nPrescriberId < 1 && renewalDetailV4.ExternalDoctorId.Length > 0)
                        {
                            // These lookups take only the external id, with no practice id, unlike
                            // the location-by-name lookup in the medication history.
                            nPrescriberId = this.Client.Prescribe.GetPrescriberJaltaLioId(renewalDetailV4.ExternalDoctorId);
                        }
                        if (nLocationId < 1 && renewalDetailV4.ExternalLocationId.Length > 0)
                        {
                            nLocationId = this.Client.Prescribe.GetLocationJaltaLioId(renewalDetailV4.ExternalLocationId);
                        }

                        // Stored ids can still be 0 when the parse fails and the external id is
                        // empty, because the lookup is then skipped.
                        refillRequest.PrescriberId = nPrescriberId;
                        refillRequest.LocationId = nLocationId;
                        refillRequest.PatientId = nPatientId;
                        refillRequest.PatientDOB = dtPatientDOB;
                        refillRequestList.Add(refillRequest);
                    }
                }
                return refillRequestList.ToArray();
            }
        }

        /// <summary>
        /// Reads the response status for one renewal request, identified by refillRequestId, for
        /// the logged practice.
        /// </summary>
        public RefillRequestStatus GetRenewalResponseStatus(String refillRequestId)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
            {
                Credentials credentials = new Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropUpdate1.AccountRequest account = new NewCropUpdate1.AccountRequest();
                account.AccountId = practice.NewCropAccountId;
                account.SiteId = practice.NewCropSiteId;

                // The id is sent unchanged.
                Result result = client.GetRenewalResponseStatus(credentials, account, refillRequestId, "Y");
                if (result.Status != StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }

                // As with the other XML reads, a null or malformed payload throws here, before a
                // null return is possible.
                Byte[] bytes = Convert.FromBase64String(result.XmlResponse);
                String strContents = Encoding.UTF8.GetString(bytes);

                if (strContents.Length > 0)
                {
                    DataSet dataSet = new DataSet();
                    dataSet.ReadXml(new StringReader(strContents));

                    // Only the first row is used. An empty payload or a payload with no rows
                    // returns null.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        DataRow dataTableRow = dataSet.Tables[0].Rows[0];
                        if (dataTableRow != null)
                        {
                            // An empty ResponseTimestamp gives a null ResponseDateTime; this
                            // includes DBNull, which Convert.ToString turns into "". Any other
                            // value must parse as a date in the current culture, or the call
                            // throws. The other fields are copied as strings, and each named
                            // column must exist in the table.
                            RefillRequestStatus refillRequestStatus = new RefillRequestStatus
                            {
                                ResponseCode = Convert.ToString(dataTableRow["ResponseCode"]),
                                ResponseCodeDetail = Convert.ToString(dataTableRow["ResponseCodeDetail"]),
                                ResponseFreeText = Convert.ToString(dataTableRow["ResponseFreeText"]),
                                ResponseDateTime = (Convert.ToString(dataTableRow["ResponseTimestamp"]) == "") ?
                                    null : Convert.ToDateTime(dataTableRow["ResponseTimestamp"]),
                                SentStatus = Convert.ToString(dataTableRow["SentStatus"]),
                                SentStatusMessage = Convert.ToString(dataTableRow["SentStatusMessage"]),
                                PrescriptionGuid = Convert.ToString(dataTableRow["PrescriptionGuid"]),
                            };
                            return refillRequestStatus;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Passes desiredData to the service unchanged and returns the latest download's URL and
        /// date through the out parameters. When the call throws, neither out value reaches the
        /// caller.
        /// </summary>
        public void GetMostRecentDownloadUrl(int desiredData, out String downloadUrl, out String downloadDate)
        {
            Practice practice = this.Client.Prescribe.GetLoggedPracticeByMembershipUsername(this.Client.LoggedPracticeMembershipUserName);
            using (Update1SoapClient client = new Update1SoapClient(EndpointUpdate1SoapClient))
            {
                Credentials credentials = new Credentials();
                credentials.PartnerName = NewCrop.PartnerName;
                credentials.Name = NewCrop.Name;
                credentials.Password = NewCrop.Password;

                NewCropUpdate1.AccountRequest account = new NewCropUpdate1.AccountRequest();
                account.AccountId = practice.NewCropAccountId;
                account.SiteId = practice.NewCropSiteId;

                DownloadDetailResult downloadDetailResult = client.GetMostRecentDownloadUrl(credentials, account, desiredData);
                Result result = downloadDetailResult.result;
                if (result.Status != StatusType.OK)
                {
                    throw new NewCropException(result.Message);
                }

                // A null downloadDetail throws NullReferenceException here. A null part formats as
                // empty and is padded to spaces, so year "2024", month "3" and a null day give
                // "20240300".
                String lastestDownloadDate = downloadDetailResult.downloadDetail.LatestDownloadYear;
                String latestDownloadMonth = downloadDetailResult.downloadDetail.LatestDownloadMonth;
                String latestDownloadDay = downloadDetailResult.downloadDetail.LatestDownloadDay;
                // Pads each part to a fixed width and turns the padding spaces into zeros, so year
                // "2024", month "3", day "7" become "20240307". Parts longer than their width are
                // kept whole and are not cut.
                downloadDate = String.Format("{0,4}{1,2}{2,2}", lastestDownloadDate, latestDownloadMonth, latestDownloadDay).Replace(" ", "0");
                // The URL is returned as the service gives it, without checks.
                downloadUrl = downloadDetailResult.downloadDetail.LatestDownloadUrl;
            }
        }
    }
}
