// Stands for the e-prescribing service (not to be had): the compose page a practice posts its
// NCScript to, where the user writes a prescription, or answers a renewal request (a renewal
// script) by approving it (a renewal prescription is written and sent) or denying it; the pharmacy
// network sending renewal requests for prescriptions written there; the data downloads it
// publishes; and the Update1 web service, which answers the history, allergy, renewal, renewal
// response and daily script report queries and the latest download from what it was sent.
// Everything is kept in memory per account and site, and lost when the service is disposed.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;

namespace NewCropWebServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class Update1 : IUpdate1, IDisposable
    {
        public const string Namespace = "https://secure.newcropaccounts.com/V7/webservices";
        static readonly XNamespace script = "http://secure.newcropaccounts.com/interfaceV7";

        class Account
        {
            public readonly DataTable Prescriptions = NewPrescriptionTable();
            public readonly Dictionary<string, PatientAllergyExtendedDetailV4[]> Allergies = new Dictionary<string, PatientAllergyExtendedDetailV4[]>();
            public readonly Dictionary<string, PatientFreeFormAllergyExtendedDetail[]> FreeFormAllergies = new Dictionary<string, PatientFreeFormAllergyExtendedDetail[]>();
            public readonly List<RenewalDetailV4> Renewals = new List<RenewalDetailV4>();
            public readonly Dictionary<string, DataRow> RenewalResponses = new Dictionary<string, DataRow>();
        }

        /// <summary>The data downloads published, by the kind of data: their address and date, the latest last.</summary>
        readonly Dictionary<int, List<Tuple<string, DateTime>>> downloads = new Dictionary<int, List<Tuple<string, DateTime>>>();

        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Credentials partner;
        readonly ServiceHost host;
        readonly HttpListener page = new HttpListener();

        /// <summary>The prescription networks a prescriber at a location is registered on, by mask.</summary>
        public IDictionary<int, string> Networks { get; } = new Dictionary<int, string>();

        /// <summary>SOAP address of the Update1 service.</summary>
        public Uri Address { get; }

        /// <summary>The page that takes a posted script (form field RxInput) and the prescription written on it.</summary>
        public Uri ComposeAddress { get; }

        /// <summary>
        /// Starts the service on 127.0.0.1: the web service on the port given, the compose page on the next
        /// one (Mono's HttpListener does not share a port with the service host). Calls whose partner
        /// credentials differ from these are refused.
        /// </summary>
        public Update1(int port, string partnerName, string name, string password)
        {
            partner = new Credentials { PartnerName = partnerName, Name = name, Password = password };
            Address = new Uri("http://127.0.0.1:" + port + "/v7/WebServices/Update1.asmx");
            ComposeAddress = new Uri("http://127.0.0.1:" + (port + 1) + "/compose/");
            host = new ServiceHost(this, Address);
            host.AddServiceEndpoint(typeof(IUpdate1), new BasicHttpBinding(), "");
            host.Open();
            page.Prefixes.Add(ComposeAddress.ToString());
            page.Start();
            page.BeginGetContext(OnPage, null);
        }

        public void Dispose()
        {
            page.Close();
            host.Close();
        }

        static DataTable NewPrescriptionTable()
        {
            DataTable table = new DataTable("PatientDrugDetail");
            foreach (string column in new[] { "PrescriptionGuid", "OriginalPrescriptionGuid", "OrderGUID", "PrescriptionStatus", "Archive", "PhysicianName",
                "ExternalPhysicianID", "ExternalMidLevelID", "ExternalUserID", "LocationName", "ExternalLocationID", "DrugTypeID", "DrugID", "DrugInfo",
                "ExternalDrugConcept", "Dispense", "DeaClassCode", "PatientFriendlySIG", "PrescriptionNotes", "Refills", "FinalStatusType",
                "FinalDestinationType", "PharmacyNCPDP", "PrintLeaflet", "ExternalPrescriptionID", "PatientID", "PatientFirstName", "PatientLastName", "PatientDOB" })
            {
                table.Columns.Add(column, typeof(string)).DefaultValue = "";
            }
            table.Columns.Add("PrescriptionDate", typeof(DateTime));
            // A renewal prescription answers the renewal request of its transaction id.
            table.Columns.Add("PrescriptionType", typeof(string)).DefaultValue = "New";
            table.Columns.Add("TransactionID", typeof(string)).DefaultValue = "";
            return table;
        }

        Account AccountOf(string accountId, string siteId)
        {
            string key = accountId + "/" + siteId;
            if (!accounts.TryGetValue(key, out Account account))
            {
                accounts[key] = account = new Account();
            }
            return account;
        }

        Result Refused(Credentials credentials)
        {
            if (credentials == null || credentials.PartnerName != partner.PartnerName || credentials.Name != partner.Name || credentials.Password != partner.Password)
            {
                return new Result { Status = StatusType.Fail, Message = "Invalid partner credentials" };
            }
            return null;
        }

        /// <summary>
        /// What the compose page does with a posted script: the patient's allergy lists are replaced by
        /// the script's, its current medications are kept as outside prescriptions, and a prescription
        /// written on the page (drug given) is kept for the patient's pharmacy. Returns that
        /// prescription's guid, or null when none was written.
        /// </summary>
        public string Compose(string ncScript, string drug, string dispense, string refills, string sig, string response = null, string reason = null)
        {
            XElement root = XDocument.Parse(ncScript).Root;
            XElement patient = root.Element(script + "Patient");
            XElement accountElement = root.Element(script + "Account");
            if (patient == null || accountElement == null)
            {
                throw new ArgumentException("The script names no account or no patient");
            }
            string patientId = (string)patient.Attribute("ID");
            lock (accounts)
            {
                Account account = AccountOf((string)accountElement.Attribute("ID"), (string)accountElement.Element(script + "siteID"));
                account.Allergies[patientId] = patient.Elements(script + "PatientAllergies").Select(a => new PatientAllergyExtendedDetailV4
                {
                    CompositeAllergyId = (string)a.Element(script + "allergyID"),
                    AllergySourceId = (string)a.Element(script + "allergyTypeID") == "FDB" ? "F" : "M",
                    AllergySeverityName = (string)a.Element(script + "allergySeverityTypeID"),
                    AllergyNotes = (string)a.Element(script + "allergyComment"),
                }).ToArray();
                account.FreeFormAllergies[patientId] = patient.Elements(script + "PatientFreeformAllergy").Select(a => new PatientFreeFormAllergyExtendedDetail
                {
                    ExternalId = (string)a.Attribute("ID"),
                    Name = (string)a.Element(script + "allergyName"),
                    SeverityName = (string)a.Element(script + "allergySeverityTypeID"),
                    Notes = (string)a.Element(script + "allergyComment"),
                }).ToArray();

                foreach (XElement outside in root.Elements(script + "OutsidePrescription").Where(o => (string)o.Element(script + "prescriptionType") == "reconcile"))
                {
                    string externalId = (string)outside.Element(script + "externalId") ?? "";
                    foreach (DataRow kept in account.Prescriptions.Select().Where(r => (string)r["PatientID"] == patientId && (string)r["ExternalPrescriptionID"] == externalId))
                    {
                        account.Prescriptions.Rows.Remove(kept);
                    }
                    DataRow row = NewRow(account, root, patientId, (string)outside.Attribute("ID"),
                        DateTime.ParseExact((string)outside.Element(script + "date"), "yyyyMMdd", null), (string)outside.Element(script + "drug"),
                        (string)outside.Element(script + "dispenseNumber"), (string)outside.Element(script + "refillCount"), (string)outside.Element(script + "sig"));
                    string drugIdentifier = (string)outside.Element(script + "drugIdentifier");
                    if (drugIdentifier != null)
                    {
                        row["DrugTypeID"] = (string)outside.Element(script + "drugIdentifierType") == "FDB" ? "F" : "M";
                        row["DrugID"] = drugIdentifier;
                        row["PatientFriendlySIG"] = row["PrescriptionNotes"];
                        row["PrescriptionNotes"] = "";
                    }
                    // An outside prescription was written elsewhere: its doctor is the one the script
                    // names, and nothing was transmitted.
                    row["PhysicianName"] = (string)outside.Element(script + "doctorName") ?? "";
                    row["ExternalPhysicianID"] = row["ExternalMidLevelID"] = row["ExternalUserID"] = row["PharmacyNCPDP"] = "";
                    row["FinalStatusType"] = "4";
                    row["FinalDestinationType"] = "0";
                    row["ExternalPrescriptionID"] = externalId;
                }

                XElement renewalResponse = root.Element(script + "PrescriptionRenewalResponse");
                if (renewalResponse != null)
                {
                    return AnswerRenewal(account, root, patientId, (string)renewalResponse.Element(script + "renewalRequestIdentifier"), response, refills, reason);
                }
                if (String.IsNullOrEmpty(drug))
                {
                    return null;
                }
                return (string)NewRow(account, root, patientId, null, DateTime.Now, drug, dispense, refills, sig)["PrescriptionGuid"];
            }
        }

        /// <summary>
        /// A prescription written by the script's prescriber at its location, as free text: sent
        /// electronically to the patient's pharmacy, or printed when the script names none.
        /// </summary>
        static DataRow NewRow(Account account, XElement root, string patientId, string guid, DateTime date, string drug, string dispense, string refills, string sig)
        {
            XElement patient = root.Element(script + "Patient");
            XElement prescriber = root.Element(script + "LicensedPrescriber");
            XElement name = prescriber?.Element(script + "LicensedPrescriberName");
            string pharmacy = (string)patient.Element(script + "PatientPharmacies")?.Element(script + "pharmacyIdentifier") ?? "";
            DataRow row = account.Prescriptions.NewRow();
            row["PrescriptionGuid"] = row["OriginalPrescriptionGuid"] = guid ?? Guid.NewGuid().ToString();
            row["PrescriptionDate"] = date;
            row["PrescriptionStatus"] = "C";
            row["Archive"] = "N";
            row["PhysicianName"] = ((string)name?.Element(script + "first") + " " + (string)name?.Element(script + "last")).Trim();
            row["ExternalPhysicianID"] = (string)prescriber?.Attribute("ID") ?? "";
            row["ExternalMidLevelID"] = (string)root.Element(script + "MidlevelPrescriber")?.Attribute("ID") ?? "";
            row["ExternalUserID"] = (string)root.Element(script + "Staff")?.Attribute("ID") ?? "";
            row["LocationName"] = (string)root.Element(script + "Location")?.Element(script + "locationName") ?? "";
            row["ExternalLocationID"] = (string)root.Element(script + "Location")?.Attribute("ID") ?? "";
            row["DrugTypeID"] = "Z";
            row["DrugID"] = "0";
            row["DrugInfo"] = row["ExternalDrugConcept"] = drug ?? "";
            row["Dispense"] = dispense ?? "";
            row["Refills"] = refills ?? "";
            row["PrescriptionNotes"] = sig ?? "";
            row["FinalStatusType"] = "1";
            row["FinalDestinationType"] = pharmacy.Length > 0 ? "3" : "1";
            row["PharmacyNCPDP"] = pharmacy;
            row["PatientID"] = patientId;
            row["PatientFirstName"] = (string)patient.Element(script + "PatientName")?.Element(script + "first") ?? "";
            row["PatientLastName"] = (string)patient.Element(script + "PatientName")?.Element(script + "last") ?? "";
            row["PatientDOB"] = (string)patient.Element(script + "PatientCharacteristics")?.Element(script + "dob") ?? "";
            account.Prescriptions.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// The prescriber's answer to a renewal request on the renewal page: "approve" writes the renewal
        /// prescription of the requested drug (with the refills given, else those requested) and sends it to
        /// the pharmacy that asked; "deny" refuses it. Either way the request is answered and leaves the
        /// pending list, with the reason the prescriber gave. Returns the renewal prescription's guid, or "" for a denial.
        /// </summary>
        string AnswerRenewal(Account account, XElement root, string patientId, string renewalGuid, string response, string refills, string reason)
        {
            RenewalDetailV4 renewal = account.Renewals.FirstOrDefault(r => r.RenewalRequestGuid == renewalGuid);
            if (renewal == null)
            {
                throw new ArgumentException("No pending renewal request " + renewalGuid);
            }
            if (response != "approve" && response != "deny")
            {
                throw new ArgumentException("Answer the renewal request with approve or deny");
            }
            DataRow answer = NewResponseTable().NewRow();
            answer["ResponseTimestamp"] = DateTime.Now.ToString("s");
            string guid = "";
            if (response == "approve")
            {
                DataRow prescription = NewRow(account, root, patientId, null, DateTime.Now, renewal.DrugInfo, renewal.Quantity, String.IsNullOrEmpty(refills) ? renewal.NumberOfRefills : refills, "");
                prescription["PrescriptionType"] = "Renewal";
                prescription["TransactionID"] = renewalGuid;
                prescription["PharmacyNCPDP"] = renewal.NcpdpId;
                prescription["FinalDestinationType"] = "3";
                guid = (string)prescription["PrescriptionGuid"];
                answer["ResponseCode"] = "A";
                answer["ResponseCodeDetail"] = "Approved";
                answer["SentStatus"] = "Sent";
                answer["SentStatusMessage"] = "Sent to pharmacy " + renewal.NcpdpId;
            }
            else
            {
                answer["ResponseCode"] = "D";
                answer["ResponseCodeDetail"] = "Denied";
                answer["ResponseFreeText"] = reason ?? "";
                answer["SentStatus"] = "Sent";
                answer["SentStatusMessage"] = "Denial sent to pharmacy " + renewal.NcpdpId;
            }
            answer["PrescriptionGuid"] = guid;
            answer.Table.Rows.Add(answer);
            account.RenewalResponses[renewalGuid] = answer;
            account.Renewals.Remove(renewal);
            return guid;
        }

        static DataTable NewResponseTable()
        {
            DataTable table = new DataTable("RenewalResponseStatus");
            foreach (string column in new[] { "RenewalRequestGuid", "ResponseCode", "ResponseCodeDetail", "ResponseFreeText", "ResponseTimestamp", "SentStatus", "SentStatusMessage", "PrescriptionGuid" })
            {
                table.Columns.Add(column, typeof(string)).DefaultValue = "";
            }
            return table;
        }

        /// <summary>A data download of the kind given, published at the address given, dated as given.</summary>
        public void PublishDownload(int desiredData, string url, DateTime date)
        {
            lock (accounts)
            {
                if (!downloads.TryGetValue(desiredData, out List<Tuple<string, DateTime>> published))
                {
                    downloads[desiredData] = published = new List<Tuple<string, DateTime>>();
                }
                published.Add(Tuple.Create(url, date));
            }
        }

        /// <summary>
        /// The pharmacy of a kept prescription asks for its renewal. Returns the renewal request's
        /// guid; an unknown prescription is refused.
        /// </summary>
        public string RequestRenewal(string prescriptionGuid)
        {
            lock (accounts)
            {
                foreach (Account account in accounts.Values)
                {
                    DataRow row = account.Prescriptions.Select().FirstOrDefault(r => (string)r["PrescriptionGuid"] == prescriptionGuid);
                    if (row != null)
                    {
                        RenewalDetailV4 renewal = new RenewalDetailV4
                        {
                            RenewalRequestGuid = Guid.NewGuid().ToString(),
                            ReceivedTimestamp = DateTime.Now.ToString("s"),
                            ExternalLocationId = (string)row["ExternalLocationID"],
                            ExternalDoctorId = (string)row["ExternalPhysicianID"],
                            ExternalPatientId = (string)row["PatientID"],
                            ExternalPrescriptionId = (string)row["ExternalPrescriptionID"],
                            NcpdpId = (string)row["PharmacyNCPDP"],
                            LocationName = (string)row["LocationName"],
                            PrescriberFullName = (string)row["PhysicianName"],
                            PatientFirstName = (string)row["PatientFirstName"],
                            PatientLastName = (string)row["PatientLastName"],
                            PatientDOB = (string)row["PatientDOB"],
                            DrugInfo = (string)row["DrugInfo"],
                            NumberOfRefills = (string)row["Refills"],
                            Quantity = (string)row["Dispense"],
                        };
                        account.Renewals.Add(renewal);
                        return renewal.RenewalRequestGuid;
                    }
                }
            }
            throw new ArgumentException("No prescription " + prescriptionGuid);
        }

        void OnPage(IAsyncResult asyncResult)
        {
            HttpListenerContext context;
            try
            {
                context = page.EndGetContext(asyncResult);
            }
            catch (Exception)
            {
                return; // closed
            }
            page.BeginGetContext(OnPage, null);
            string answer;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Dictionary<string, string> form = body.Split('&').Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "");
                form.TryGetValue("drug", out string drug);
                form.TryGetValue("dispense", out string dispense);
                form.TryGetValue("refills", out string refills);
                form.TryGetValue("sig", out string sig);
                form.TryGetValue("response", out string response);
                form.TryGetValue("reason", out string reason);
                answer = Compose(form["RxInput"], drug, dispense, refills, sig, response, reason) ?? "";
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                answer = ex.Message;
                context.Response.StatusCode = 400;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public Result GetPatientFullMedicationHistory6(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType, string includeSchema)
        {
            Result refused = Refused(credentials);
            if (refused != null)
            {
                return refused;
            }
            lock (accounts)
            {
                DataTable history = AccountOf(accountRequest.AccountId, accountRequest.SiteId).Prescriptions.Clone();
                foreach (DataRow row in AccountOf(accountRequest.AccountId, accountRequest.SiteId).Prescriptions.Rows)
                {
                    DateTime date = (DateTime)row["PrescriptionDate"];
                    if ((string)row["PatientID"] == patientRequest.PatientId && date >= prescriptionHistoryRequest.StartHistory && date < prescriptionHistoryRequest.EndHistory
                        && Matches(prescriptionHistoryRequest.PrescriptionStatus, (string)row["PrescriptionStatus"]) && Matches(prescriptionHistoryRequest.PrescriptionArchiveStatus, (string)row["Archive"]))
                    {
                        history.ImportRow(row);
                    }
                }
                DataSet dataSet = new DataSet("NewDataSet");
                dataSet.Tables.Add(history);
                StringWriter writer = new StringWriter();
                dataSet.WriteXml(writer, includeSchema == "Y" ? XmlWriteMode.WriteSchema : XmlWriteMode.IgnoreSchema);
                Result result = Ok();
                result.XmlResponse = Convert.ToBase64String(Encoding.UTF8.GetBytes(history.Rows.Count > 0 ? writer.ToString() : ""));
                return result;
            }
        }

        static Result Ok() => new Result { Status = StatusType.OK, Message = "" };

        /// <summary>"%" matches every value.</summary>
        static bool Matches(string pattern, string value) => pattern == "%" || pattern == value;

        public PatientAllergyExtendedDetailV4Result GetPatientAllergyHistoryV4(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester)
        {
            Result refused = Refused(credentials);
            lock (accounts)
            {
                AccountOf(accountRequest.AccountId, accountRequest.SiteId).Allergies.TryGetValue(patientRequest.PatientId, out PatientAllergyExtendedDetailV4[] allergies);
                return new PatientAllergyExtendedDetailV4Result { result = refused ?? Ok(), patientAllergyExtendedDetailV4 = refused == null ? allergies : null };
            }
        }

        public PatientFreeFormAllergyExtendedDetailResult GetPatientFreeFormAllergyHistory(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester)
        {
            Result refused = Refused(credentials);
            lock (accounts)
            {
                AccountOf(accountRequest.AccountId, accountRequest.SiteId).FreeFormAllergies.TryGetValue(patientRequest.PatientId, out PatientFreeFormAllergyExtendedDetail[] allergies);
                return new PatientFreeFormAllergyExtendedDetailResult { result = refused ?? Ok(), patientFreeFormAllergyExtendedDetail = refused == null ? allergies : null };
            }
        }

        public RenewalListDetailResultV4 GetAllRenewalRequestsDetailV4(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate)
        {
            Result refused = Refused(credentials);
            lock (accounts)
            {
                RenewalDetailV4[] renewals = AccountOf(accountRequest.AccountId, accountRequest.SiteId).Renewals
                    .Where(r => String.IsNullOrEmpty(locationId) || r.ExternalLocationId == locationId)
                    .Where(r => String.IsNullOrEmpty(licensedPrescriberId) || r.ExternalDoctorId == licensedPrescriberId).ToArray();
                return new RenewalListDetailResultV4 { result = refused ?? Ok(), renewalListDetailArray = refused == null ? renewals : null };
            }
        }

        static string Encoded(DataTable table, string includeSchema)
        {
            if (table.Rows.Count == 0)
            {
                return "";
            }
            DataSet dataSet = new DataSet("NewDataSet");
            dataSet.Tables.Add(table);
            StringWriter writer = new StringWriter();
            dataSet.WriteXml(writer, includeSchema == "Y" ? XmlWriteMode.WriteSchema : XmlWriteMode.IgnoreSchema);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(writer.ToString()));
        }

        /// <summary>
        /// The prescriptions of the account written on the day given (CCYYMMDD) from the start hour to
        /// before the end hour, of the type asked ("All", "New" or "Renewal").
        /// </summary>
        public Result GetDailyScriptReportV3(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string prescriptionType, string prescriptionSubType, string includeSchema)
        {
            Result refused = Refused(credentials);
            if (refused != null)
            {
                return refused;
            }
            if (!DateTime.TryParseExact(reportDateCCYYMMDD, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime day))
            {
                return new Result { Status = StatusType.Fail, Message = "The report date is not CCYYMMDD: " + reportDateCCYYMMDD };
            }
            lock (accounts)
            {
                DataTable report = new DataTable("Table");
                foreach (string column in new[] { "PrescriptionGuid", "PrescriptionType", "CreatedTimestamp", "TransactionID", "PatientID", "DrugInfo", "PharmacyNCPDP" })
                {
                    report.Columns.Add(column, typeof(string));
                }
                foreach (DataRow row in AccountOf(accountRequest.AccountId, accountRequest.SiteId).Prescriptions.Rows)
                {
                    DateTime date = (DateTime)row["PrescriptionDate"];
                    if (date >= day.AddHours(startHour) && date < day.AddHours(endHour) && Matches(prescriptionType == "All" ? "%" : prescriptionType, (string)row["PrescriptionType"])
                        && !String.IsNullOrEmpty((string)row["ExternalPhysicianID"]))
                    {
                        report.Rows.Add(row["PrescriptionGuid"], row["PrescriptionType"], date.ToString("s"), row["TransactionID"], row["PatientID"], row["DrugInfo"], row["PharmacyNCPDP"]);
                    }
                }
                Result result = Ok();
                result.XmlResponse = Encoded(report, includeSchema);
                return result;
            }
        }

        /// <summary>
        /// The answer to a renewal request: its response code, detail, text, time, sent status and the renewal
        /// prescription. A request still pending has an empty response code; an unknown one, no rows.
        /// </summary>
        public Result GetRenewalResponseStatus(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string includeSchema)
        {
            Result refused = Refused(credentials);
            if (refused != null)
            {
                return refused;
            }
            lock (accounts)
            {
                Account account = AccountOf(accountRequest.AccountId, accountRequest.SiteId);
                DataTable status = NewResponseTable();
                if (account.RenewalResponses.TryGetValue(renewalRequestIdentifier, out DataRow answer))
                {
                    status.ImportRow(answer);
                }
                else if (account.Renewals.Any(r => r.RenewalRequestGuid == renewalRequestIdentifier))
                {
                    status.Rows.Add(status.NewRow());
                }
                foreach (DataRow row in status.Rows)
                {
                    row["RenewalRequestGuid"] = renewalRequestIdentifier;
                }
                Result result = Ok();
                result.XmlResponse = Encoded(status, includeSchema);
                return result;
            }
        }

        /// <summary>The latest data download of the kind asked; NotFound when none was published.</summary>
        public DownloadDetailResult GetMostRecentDownloadUrl(Credentials credentials, AccountRequest accountRequest, int desiredData)
        {
            Result refused = Refused(credentials);
            if (refused != null)
            {
                return new DownloadDetailResult { result = refused };
            }
            lock (accounts)
            {
                if (!downloads.TryGetValue(desiredData, out List<Tuple<string, DateTime>> published) || published.Count == 0)
                {
                    return new DownloadDetailResult { result = new Result { Status = StatusType.NotFound, Message = "No download of data " + desiredData } };
                }
                Tuple<string, DateTime> latest = published.OrderBy(d => d.Item2).Last();
                return new DownloadDetailResult
                {
                    result = Ok(),
                    downloadDetail = new DownloadDetail
                    {
                        LatestDownloadUrl = latest.Item1,
                        LatestDownloadYear = latest.Item2.Year.ToString(),
                        LatestDownloadMonth = latest.Item2.Month.ToString(),
                        LatestDownloadDay = latest.Item2.Day.ToString(),
                    },
                };
            }
        }

        /// <summary>
        /// Registers the script's licensed (or else mid-level) prescriber at its location on every
        /// network, from now on: active when the prescriber has an NPI, inactive without one.
        /// </summary>
        public RegisterPrescriberDetailV2Result RegisterLicensedPrescriberV2(Credentials credentials, AccountRequest accountRequest, string xmlIn)
        {
            Result refused = Refused(credentials);
            if (refused != null)
            {
                return new RegisterPrescriberDetailV2Result { result = refused };
            }
            XElement root = XDocument.Parse(xmlIn).Root;
            XElement prescriber = root.Element(script + "LicensedPrescriber") ?? root.Element(script + "MidlevelPrescriber");
            if (prescriber == null || root.Element(script + "Location") == null)
            {
                return new RegisterPrescriberDetailV2Result { result = new Result { Status = StatusType.Fail, Message = "The script names no prescriber or no location" } };
            }
            string status = String.IsNullOrEmpty((string)prescriber.Element(script + "npi")) ? "I" : "A";
            return new RegisterPrescriberDetailV2Result
            {
                result = Ok(),
                registerPrescriberDetailV2Array = Networks.Select(network => new RegisterPrescriberDetailV2
                {
                    NetworkMask = network.Key.ToString(),
                    NetworkName = network.Value,
                    RegistrationStatus = status,
                    StartDateTime = DateTime.Now.ToString("s"),
                    StopDateTime = "",
                }).ToArray(),
            };
        }
    }
}
