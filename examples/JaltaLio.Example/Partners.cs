/*
 * Registers command-line jobs, each driving one outside partner integration end to end against
 * services it starts on free local ports, with the practice database opened through OpenDatabase.
 * Most jobs follow the same steps. They check the argument count and return 1 when it is short.
 * They set configuration defaults with DefaultAppSettings and start the partner service. They
 * point the practice's settings or parameter files at that service's address, run the data access
 * client's integration calls, and print what both sides now hold. Failures the jobs catch print a
 * message and return 2. BookerImport and PortalServer are helpers for the booking import and
 * portal jobs; BookerImport resumes from a sync row kept per location and type.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using Newtonsoft.Json.Linq;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>
        /// What the practice's Booker import does for one Booker location: the customers created and the appointments
        /// modified since the location's last import (BookerSync: type 1 customers, 2 appointments) read a page at a
        /// time, each customer made or found as the patient of its Booker id, each appointment made or changed as the
        /// appointment of its Booker id, with its employee's resource at the location's practice location.
        /// </summary>
        static void BookerImport(DataAccessClient client, Int32 location, Int32 serviceFacilityId, String facility)
        {
            // Rows requested per page. A page that returns fewer customer rows than this ends the
            // paging loop below.
            const Int32 pageSize = 50;
            // Makes or refreshes the local patient for one partner customer row and returns its
            // id. A customer already linked by its partner id has its name and birth date updated;
            // an unknown one is inserted and printed. Either way the e-mail, gender, address,
            // phones and consent flags are overwritten from the row, so a rerun leaves the patient
            // matching the partner's latest data.
            Int32 Patient(DataRow customer)
            {
                // An id of 0 or below means no patient carries this partner customer id yet.
                var patientId = client.Patients.GetIdByBookerId(Convert.ToInt32(customer["Id"]));
                if (patientId <= 0)
                {
                    // Convert.ToDateTime throws InvalidCastException on a DBNull birth date, which
                    // ends the import through the job's catch.
                    patientId = client.Patients.InsertBooker(Convert.ToString(customer["LastName"]), Convert.ToString(customer["FirstName"]), Convert.ToDateTime(customer["DateOfBirth"]), true, false, Convert.ToInt32(customer["Id"]));
                    Console.WriteLine("  patient " + patientId + ": " + customer["FirstName"] + " " + customer["LastName"] + " (Booker customer " + customer["Id"] + ")");
                }
                else client.Patients.Update(patientId, Convert.ToString(customer["LastName"]), Convert.ToString(customer["FirstName"]), Convert.ToDateTime(customer["DateOfBirth"]));
                // Gender is reduced to one letter by its first character, case-sensitively:
                // "Female" gives F and "Male" gives M, while "female" or an empty value gives an
                // empty string.
                client.PatientPersonalInfo.UpdateBooker(patientId, Convert.ToString(customer["Email"]), Convert.ToString(customer["Gender"]).StartsWith("F") ? "F" : Convert.ToString(customer["Gender"]).StartsWith("M") ? "M" : "", "");
                // A DBNull address or phone column arrives as an empty string through
                // Convert.ToString.
                client.PatientPresentAddress.UpdateBooker(patientId, Convert.ToString(customer["Street1"]), Convert.ToString(customer["Street2"]), Convert.ToString(customer["City"]), Convert.ToString(customer["State"]),
                    Convert.ToString(customer["Zip"]), "", Convert.ToString(customer["HomePhone"]), Convert.ToString(customer["CellPhone"]), Convert.ToString(customer["Country"]));
                // The three leading consents are always set true; only the e-mail and text-message
                // consents follow the customer row, and Convert.ToBoolean throws if either is
                // DBNull.
                client.PatientConsent.UpdateBooker(patientId, true, true, true, Convert.ToBoolean(customer["AllowReceiveEmails"]), Convert.ToBoolean(customer["AllowReceiveSMS"]), 0);
                return patientId;
            }
            // Customers (type 1) are imported in full before appointments (type 2). Each type
            // keeps its own sync row, so the two windows advance independently.
            foreach (var type in new[] { 1, 2 })
            {
                // A missing sync row means this location and type were never imported.
                var sync = client.BookerSync.GetByLocationAndType(location, type);
                // Without a sync row the window starts at a fixed early date, so the first run
                // reads the whole history; later runs start where the previous run's window ended.
                var from = sync == null ? new DateTime(2000, 1, 1) : Convert.ToDateTime(sync["ToDate"]);
                // The end is read once, before paging, so every page of this type uses the same
                // window and the sync row later records exactly that end.
                var to = client.JaltaLioClock.GetServerDateTime();
                // Pages are numbered from 1. page lives outside the loop because its final value,
                // the last page read, is stored in the sync row.
                var page = 1;
                for (; ; page++)
                {
                    // Both reads return a data set with a Customers table; the appointment read
                    // also carries an Appointments table.
                    var read = type == 1 ? client.Booker.GetCustomersCreated(location, from, to, page, pageSize) : client.Booker.GetAppointmentsModified(location, from, to, page, pageSize);
                    // In the appointment pass these are the customers the page's appointments
                    // belong to, matched through their AppointmentId column.
                    var customers = read.Tables["Customers"].Rows.Cast<DataRow>().ToList();
                    // Customer pass: each row becomes or refreshes a patient, and nothing else is
                    // written.
                    if (type == 1) foreach (var customer in customers) Patient(customer);
                    else
                        foreach (DataRow appointment in read.Tables["Appointments"].Rows)
                        {
                            // First throws InvalidOperationException when no customer row names
                            // this appointment, which stops the import through the job's catch.
                            // The patient is refreshed from that row before the appointment is
                            // written.
                            var patientId = Patient(customers.First(c => Convert.ToInt32(c["AppointmentId"]) == Convert.ToInt32(appointment["Id"])));
                            // Employees mapped earlier in the job's import resolve to their
                            // resource here; 0 or below means the employee was never mapped.
                            var resourceId = client.BookerEmployees.GetApptResourceIdByBookerId(Convert.ToInt32(appointment["EmployeeId"]));
                            // A mapped employee books under the resource's name, and an unmapped
                            // one under the partner's first and last name: "Ann" and "Lee" give
                            // "Ann Lee".
                            var provider = resourceId > 0 ? Convert.ToString(client.ApptResources.GetById(resourceId)["ResourceName"]) : appointment["EmployeeFirstName"] + " " + appointment["EmployeeLastName"];
                            DateTime start = Convert.ToDateTime(appointment["StartDateTime"]), end = Convert.ToDateTime(appointment["EndDateTime"]);
                            // Appointments are matched by partner appointment id, so a modified
                            // appointment seen again updates the same local row instead of adding
                            // one.
                            var apptId = client.PatientAppointments.GetIdByBookerId(Convert.ToInt32(appointment["Id"]));
                            // Duration is the whole minutes between start and end, truncated:
                            // 10:00 to 10:45:30 gives 45.
                            if (apptId <= 0)
                                apptId = client.PatientAppointments.InsertBooker(patientId, Convert.ToString(appointment["Id"]), start, (Int32)(end - start).TotalMinutes, provider, Convert.ToString(appointment["TreatmentName"]), true,
                                    client.LoggedUserId, "Booker", Convert.ToString(appointment["Notes"]), facility, 0, 0, new DateTime(1900, 1, 1), 0, serviceFacilityId, 0, Convert.ToInt32(appointment["Id"]));
                            else
                                client.PatientAppointments.Update(apptId, start, (Int32)(end - start).TotalMinutes, provider, Convert.ToString(appointment["TreatmentName"]), true, Convert.ToString(appointment["Notes"]), facility, 0, 0,
                                    new DateTime(1900, 1, 1), 0, patientId, serviceFacilityId);
                            // Cancel runs only when the partner marks the appointment cancelled
                            // and the local row is not yet cancelled, so rereading a cancelled
                            // appointment in a later window does not cancel it twice. The no-show
                            // flag is passed along with the cancellation.
                            if (Convert.ToBoolean(appointment["IsCancelled"]) && !Convert.ToBoolean(client.PatientAppointments.GetById(apptId)["Cancelled"]))
                                client.PatientAppointments.Cancel(apptId, Convert.ToBoolean(appointment["IsNoShow"]), 0, false);
                            // Prints the partner's status next to the local appointment as
                            // PrintAppointment renders it.
                            Console.Write("  Booker appointment " + appointment["Id"] + " (" + appointment["Status"] + ") is ");
                            PrintAppointment(client, apptId);
                        }
                    // Paging stops on the customer count even in the appointment pass: 50 rows ask
                    // for page 2, while 37 rows stop the loop. A full last page costs one more
                    // read, which comes back short or empty.
                    if (customers.Count < pageSize) break;
                }
                // Insert creates the row on a first import. The Update that follows records the
                // window end for new and existing rows alike, so the next run starts at to.
                if (sync == null) client.BookerSync.Insert(location, type, from, page, pageSize);
                client.BookerSync.Update(location, type, from, to, page, pageSize);
            }
        }

        /// <summary>
        /// The practice's patient portal, as its setup leaves it: the portal account of the practice (the sync service
        /// stand-in's; user "sync", its password kept encrypted), the portal's message server (service type 9, ADT) with
        /// the account's member id, the practice's member id, and the sync service's address in the cloud row.
        /// </summary>
        static Int32 PortalServer(DataAccessClient client, PartnerServices.MyJaltaLioSyncService service)
        {
            // The sync service address is written on each call, before the server lookup, so the
            // practice's cloud settings follow the service this run started.
            client.JaltaLioCloud.UpdateMyJaltaLioSyncService(service.Address.ToString());
            // The server is found by service type 9; 0 or below means the practice has none yet.
            var serverId = client.HL7MessageServers.GetIdByServiceType(9);
            if (serverId <= 0)
            {
                // A fresh 32-hex-digit password is made only when the server is first created;
                // later calls reuse the encrypted one on the server row.
                var password = Guid.NewGuid().ToString("N");
                // The practice and its sync user are registered with the portal service before the
                // server row stores the same credentials, so both sides hold one password.
                service.Practice(client.LoggedPracticeMembershipUserName, "sync", password);
                // The membership user name is stored upper-cased, and the password only in
                // encrypted form.
                serverId = client.HL7MessageServers.Insert("MyJaltaLio", 9, 0, 0, "", client.LoggedPracticeMembershipUserName.ToUpperInvariant(), "", true, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
                    false, false, false, false, false, false, "", "", "sync", JaltaLio.Cryptography.Crypto.EncryptString(password), "", 0, "", "", "", 0, 0, 0, false, false, 0, 0, "", false, 0);
            }
            // The portal's practice id is read back from the server row and copied onto the
            // practice, so the two agree; the portal job reads it from the server row again.
            var practiceId = Convert.ToInt32(client.HL7MessageServers.GetById(serverId)["MyJaltaLioPracticeId"]);
            client.Practices.UpdateMyJaltaLioPracticeIdByMembershipUserName(client.LoggedPracticeMembershipUserName, practiceId);
            return serverId;
        }

        // JaltaLio.DataAccess.Database: the suite's cloud services and its partners, each on its stand-in.
        static void RegisterPartners()
        {
            // Adds or finds a provider, location and appointment type, then prints the catalog the
            // booking service wrote for the practice and the practice's online booking code.
            Job("db-booking-service", "PROVIDER LOCATION TYPE MINUTES   (a provider, a location and an appointment type added (or found); the practice's catalog as the booking service holds it, and the practice's online booking code)", args =>
            {
                // Four arguments are required. The fourth is parsed as minutes, and a non-number
                // throws FormatException outside any catch.
                if (args.Length < 4) return 1;
                using (var client = OpenDatabase())
                {
                    var setup = ProviderAt(client, args[0], args[1], args[2], Int32.Parse(args[3]));
                    Console.WriteLine("provider " + setup.ProviderId + ", location " + setup.LocationId + ", appointment type " + setup.TypeId);
                    // The catalog is a JSON file in a subfolder of the booking folder named by the
                    // application id, with the practice's membership user name as its file name.
                    // File.ReadAllText throws if the file does not exist.
                    var catalog = JObject.Parse(File.ReadAllText(Path.Combine(booking.Folder, BookingServiceInterface.ApplicationId.ToString(), client.LoggedPracticeMembershipUserName + ".json")));
                    // A list the catalog lacks counts as empty. Each entry prints its non-null,
                    // non-empty properties except applicationId and practiceName, for example
                    // name=Checkup, minutes=30.
                    foreach (var list in new[] { "Providers", "Locations", "AppointmentTypes" })
                        foreach (var entry in ((JObject)catalog[list] ?? new JObject()).Properties())
                            Console.WriteLine("  booking service " + list + " " + entry.Name + ": " + String.Join(", ", ((JObject)entry.Value).Properties()
                                .Where(p => p.Name != "applicationId" && p.Name != "practiceName" && p.Value.Type != JTokenType.Null && p.Value.ToString() != "").Select(p => p.Name + "=" + p.Value)));
                    Console.WriteLine("online booking code " + client.Practices.GetOnlineBookingCode());
                }
                return 0;
            });

            // Looks up a CPT and an ICD-10 code on a coding service that serves the codes of a
            // file. It then shows a term search, word choices, modifiers and pre/post-op days, and
            // records the procedure with the diagnosis for the patient.
            Job("db-optum", "CODES.tsv PATIENTID CPTCODE ICD10CODE TERM   (the coding service (stand-in, publishing the codes of CODES.tsv) named in the practice's settings; the codes looked up, the ICD-10 code with the codes of its range, a term search and its choices when a word is unknown, the CPT code's modifiers and pre/post-op days; the procedure recorded for the patient with the diagnosis)", args =>
            {
                if (args.Length < 5) return 1;
                // The user and password set here go both to the service and, below, to the
                // practice's coding settings.
                DefaultAppSettings("OptumUser=demo", "OptumPassword=demo");
                using (var service = new PartnerServices.OptumService("http://127.0.0.1:" + FreePort() + "/rest/", ConfigurationManager.AppSettings["OptumUser"], ConfigurationManager.AppSettings["OptumPassword"]))
                using (var client = OpenDatabase())
                {
                    // The codes file is published before anything queries the service.
                    service.Publish(args[0]);
                    PartnerServices.RedirectAsError.Register(service.Address);
                    // Saves this service's address and credentials as the practice's coding
                    // service.
                    client.OptumCodeService.SaveOptumCodeService(service.Address.ToString(), ConfigurationManager.AppSettings["OptumUser"], ConfigurationManager.AppSettings["OptumPassword"]);
                    var patientId = Int32.Parse(args[1]);
                    // Prints each code and then, recursively, its child codes, each level indented
                    // two more spaces; a null list prints nothing.
                    void PrintCodes(String indent, IEnumerable<OptumCodeService.OptumCode> codes)
                    {
                        foreach (var code in codes ?? Enumerable.Empty<OptumCodeService.OptumCode>())
                        {
                            Console.WriteLine(indent + client.OptumCodeService.getCodeTypeName(code.Type) + " " + code.Code + ": " + code.Description);
                            PrintCodes(indent + "  ", code.Codes);
                        }
                    }
                    // Only the first match of each lookup is used, and a null Codes list leaves
                    // the result null.
                    var procedure = client.OptumCodeService.GetCode(args[2], OptumCodeService.OptumCodeType.CPT).Codes?.FirstOrDefault();
                    var diagnosis = client.OptumCodeService.GetCode(args[3], OptumCodeService.OptumCodeType.ICD10cm).Codes?.FirstOrDefault();
                    // When both codes are missing, only the CPT code is named in the message.
                    if (procedure == null || diagnosis == null)
                    {
                        Console.WriteLine("not found: " + (procedure == null ? "CPT " + args[2] : "ICD-10 " + args[3]));
                        return 2;
                    }
                    Console.WriteLine("lookup:");
                    PrintCodes("  ", new[] { procedure, diagnosis });
                    // The status text reports, in this order of precedence, several choices, an
                    // error, forbidden, or no codes. The codes print below whatever the status is.
                    var search = client.OptumCodeService.GetCodesByTermSearch(args[4], OptumCodeService.OptumCodeType.All, 25);
                    Console.WriteLine("term search \"" + args[4] + "\":" + (search.MultipleChoices ? " several choices" : search.Error ? " " + search.ErrorMessage : search.Forbidden ? " forbidden" : (search.Codes?.Count ?? 0) == 0 ? " none" : ""));
                    PrintCodes("  ", search.Codes);
                    var choices = client.OptumCodeService.GetChoices(args[4]);
                    // With neither several choices nor an error, the text reports that every word
                    // is known. Any choices print one target per line.
                    Console.WriteLine("choices:" + (choices.MultipleChoices ? "" : choices.Error ? " " + choices.ErrorMessage : " none, every word is known"));
                    foreach (var choice in choices.Choices ?? new List<OptumCodeService.OptumChioce>()) Console.WriteLine("  " + choice.Target + ": " + String.Join(", ", choice.Choices));
                    // Modifiers are asked for the found procedure's code, not the argument as
                    // typed.
                    var modifiers = client.OptumCodeService.GetModifiers(procedure.Code, OptumCodeService.OptumCodeType.CPT).Codes;
                    Console.WriteLine("modifiers of " + procedure.Code + ":");
                    PrintCodes("  ", modifiers);
                    client.OptumCodeService.GetPrePostOpDays(procedure.Code, "CPT", out Int32 preOp, out Int32 postOp);
                    Console.WriteLine("pre-op days " + preOp + ", post-op days " + postOp);

                    // Builds the one-row diagnosis table passed to Insert, with version set to 10
                    // for the ICD-10 code.
                    var diagnoses = new DataTable();
                    diagnoses.Columns.Add("Code");
                    diagnoses.Columns.Add("Version", typeof(Int32));
                    diagnoses.Columns.Add("Description");
                    diagnoses.Rows.Add(diagnosis.Code, 10, diagnosis.Description);
                    var procedures = new DataTable();
                    // Only the first modifier is filled, or an empty string when there is none.
                    // The short description is asked for at the d35 length.
                    foreach (var column in new[] { "Code", "TypeName", "Description", "Modifier1", "Modifier2", "Modifier3", "Modifier4", "ShortDescription" }) procedures.Columns.Add(column);
                    procedures.Rows.Add(procedure.Code, "CPT", procedure.Description, modifiers?.FirstOrDefault()?.Code ?? "", "", "", "", client.OptumCodeService.GetDescription(procedure.Code, OptumCodeService.OptumCodeType.CPT, OptumCodeService.OptumDescriptionLength.d35));
                    // Insert returns the inserted diagnosis and procedure ids, which print before
                    // the patient's procedure list.
                    var inserted = client.ClinicalProcedures.Insert(patientId, DateTime.Now, diagnoses, procedures);
                    Console.WriteLine("recorded: diagnosis " + inserted["InsertedDiagnoses"] + ", procedures " + inserted["ProceduresIDs"]);
                    Print(client.ClinicalProcedures.GetByPatientForListView(patientId).Tables[0], "cprocedureid", "entrydate", "proccode", "modifiers", "description", "gspreopdays", "gspostopdays", "icd9cm_code");
                }
                return 0;
            });

            // Works on the practice's saved report filters. save and remove go straight to the
            // reports service; backup, restore and from go through the client's reporting calls
            // and report success.
            Job("db-report-filters", "save REPORT NAME CRITERIA | remove REPORT NAME | backup NAME | restore NAME | from PRACTICE   (the practice's saved report filters, kept by the reports API (stand-in, ReportsServiceFolder): a filter saved or removed on a report's page, the filters backed up under NAME, restored from the backup NAME or from another practice's)", args =>
            {
                // Two arguments are enough for backup, restore and from. save with fewer than
                // four, or remove with fewer than three, falls to the last branch and returns 1.
                if (args.Length < 2) return 1;
                // The reports API URL defaults to a free local port.
                DefaultAppSettings("JaltaLioReportsApiUrl=http://127.0.0.1:" + FreePort() + "/");
                using (var service = new PartnerServices.ReportsService(ConfigurationManager.AppSettings["JaltaLioReportsApiUrl"]))
                using (var client = OpenDatabase())
                {
                    var practice = client.LoggedPracticeMembershipUserName;
                    Boolean done;
                    // save and remove count as done once the service call returns; the other verbs
                    // take the client's Boolean result.
                    if (args[0] == "save" && args.Length > 3) { service.SaveFilter(practice, args[1], args[2], args[3]); done = true; }
                    else if (args[0] == "remove" && args.Length > 2) { service.RemoveFilter(practice, args[1], args[2]); done = true; }
                    else if (args[0] == "backup") done = client.Reporting.CreateSavedFiltersBackup(practice, args[1]);
                    else if (args[0] == "restore") done = client.Reporting.RestoreSavedFiltersFromBackup(practice, args[1]);
                    else if (args[0] == "from") done = client.Reporting.RestoreSavedFiltersFromPractice(practice, args[1]);
                    else return 1;
                    Console.WriteLine(args[0] + " " + args[1] + ": " + (done ? "done" : "not done"));
                    // Filters is read twice: once for the empty check and once for the listing.
                    Console.WriteLine("saved filters of " + practice + ":" + (service.Filters(practice).Count == 0 ? " none" : ""));
                    foreach (var filter in service.Filters(practice)) Console.WriteLine("  " + filter.Report + " / " + filter.Name + ": " + filter.Criteria);
                    // A backup or restore that was not done still lists the filters, then exits
                    // with 2.
                    return done ? 0 : 2;
                }
            });

            // Merges one patient into another for a practice with the pharmacy photo partner role,
            // then prints what the partner's webhook received.
            Job("db-patient-merge", "FROMPATIENTID TOPATIENTID   (the patient FROM merged into TO, the practice having the pharmacy photo partner (role RxPhoto): the partner's webhook (stand-in, its address the SSM parameter that RXIntegration.WebhookSignal.Url names) is told the source and the target)", args =>
            {
                if (args.Length < 2) return 1;
                Int32 from = Int32.Parse(args[0]), to = Int32.Parse(args[1]);
                DefaultAppSettings("RXIntegration.WebhookSignal.Url=/jaltalio/local/rxintegration/webhook-signal-url");
                using (var partner = new PartnerServices.RxPhotoService("http://127.0.0.1:" + FreePort() + "/webhooks/jaltalio"))
                using (var client = OpenDatabase())
                {
                    // The deployment's parameter holds the partner's webhook address.
                    var parameters = ConfigurationManager.AppSettings["SimpleSystemsManagementFolder"] ?? Environment.GetEnvironmentVariable("SimpleSystemsManagementFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "ssm");
                    // The parameter file path is the parameter folder joined with the configured
                    // name minus its leading slash, so the name's slashes become nested folders.
                    // The folder comes from app settings, then the environment, then a folder
                    // under the temp path.
                    var parameter = Path.Combine(parameters, ConfigurationManager.AppSettings["RXIntegration.WebhookSignal.Url"].TrimStart('/'));
                    // Creates the folders the parameter name implies before the file is written.
                    Directory.CreateDirectory(Path.GetDirectoryName(parameter));
                    // The file holds the partner's webhook address as its only content.
                    File.WriteAllText(parameter, partner.Address.ToString());
                    client.Practices.insertRole(true, "RxPhoto");
                    // The patients' text threads move with them, over the practice's texting numbers.
                    PracticeTexting(client, "+15555550100");
                    // Both ids must exist; the first missing one ends the job with 2.
                    foreach (var id in new[] { from, to })
                        if (client.Patients.GetById(id) == null) { Console.WriteLine("there is no patient " + id); return 2; }
                    // The validation's Result decides whether the merge goes ahead, and its
                    // Message explains a refusal.
                    var check = client.Patients.GetPatientsMergeValidations(from, to);
                    if (!Convert.ToBoolean(check["Result"]))
                    {
                        Console.WriteLine(check["Message"]);
                        return 2;
                    }
                    WebHostContext();
                    // The merge is stamped with the local current time.
                    client.Patients.UpdateMergePatient(from, to, DateTime.Now);
                    Console.WriteLine("patient " + from + " merged into " + to + "; appointments of " + to + ":");
                    Print(client.PatientAppointments.GetByPatientId(to).Tables[0], "apptid", "apptdate", "provider", "reason");
                    Console.WriteLine("the photo partner's merges of " + client.LoggedPracticeName + ":");
                    // Each merge the partner recorded prints as the source filed under the target.
                    foreach (var merge in partner.Merges(client.LoggedPracticeName)) Console.WriteLine("  patient " + merge.Key + " is filed under " + merge.Value);
                }
                return 0;
            });

            // Adds the signed-in user's push device or removes that user's devices through the
            // client, then lists every device the notifications service holds for the practice's
            // users.
            Job("db-device", "add TOKEN TYPE DEVICEID | remove   (the signed-in user's device for push notifications added to, or the user's devices removed from, the notifications API (stand-in at NotificationsApiUrl); the devices it holds for the practice)", args =>
            {
                // && binds tighter than ||, so add needs four arguments and remove only one. Any
                // other verb fails in the branch below.
                if (args.Length < 1 || args[0] == "add" && args.Length < 4) return 1;
                using (var service = new PartnerServices.NotificationsService(ConfigurationManager.AppSettings["NotificationsApiUrl"]))
                using (var client = OpenDatabase())
                {
                    // Any exception from add or remove, NullReferenceException included, prints
                    // its message and returns 2.
                    try
                    {
                        if (args[0] == "add") client.Notifications.AddDeviceFromAdmin(args[1], args[2], args[3]);
                        else if (args[0] == "remove") client.Notifications.DeleteDeviceFromAdmin();
                        else return 1;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        return 2;
                    }
                    // Devices maps each user to that user's devices, so its count is a count of
                    // users.
                    Console.WriteLine("devices of " + client.LoggedPracticeMembershipUserName + "'s users:" + (service.Devices(client.LoggedPracticeMembershipUserName).Count == 0 ? " none" : ""));
                    foreach (var user in service.Devices(client.LoggedPracticeMembershipUserName))
                        foreach (var device in user.Value) Console.WriteLine("  " + user.Key + ": " + device.DeviceType + " " + device.DeviceId + ", token " + device.FirebaseDeviceToken);
                }
                return 0;
            });

            // Connects the practice to the supplement dispensary through its authorization flow,
            // or sends a treatment plan recommendation and processes the events that come back.
            Job("db-fullscript", "connect CLINIC FIRST LAST | plan PATIENTID PRODUCT BRAND AMOUNT FORMAT FREQUENCY DAYS [INSTRUCTIONS]   (the supplement dispensary (stand-in, FullscriptServiceFolder): connect: its authorization address, the practitioner FIRST LAST of CLINIC signed in there, the code it hands back exchanged for the user's tokens, the clinic's practitioners; plan: a treatment plan link for the patient, the practitioner's recommendation on its page, and the event it sends processed into the patient's vitamins and supplements)", args =>
            {
                // connect needs four arguments and plan eight; an optional ninth argument gives
                // the plan's instructions.
                if (args.Length < 4 || args[0] == "plan" && args.Length < 8) return 1;
                // A random client secret is the default on each run. The service below is built
                // from these same settings.
                DefaultAppSettings("Fullscript.us.ApiUrl=http://127.0.0.1:" + FreePort(), "Fullscript.us.ClientId=jaltalio", "Fullscript.us.ClientSecret=" + Guid.NewGuid().ToString("N"),
                    "Fullscript.us.RedirectUrl=http://127.0.0.1/fullscript/authorized");
                var settings = ConfigurationManager.AppSettings;
                using (var service = new PartnerServices.FullscriptService(settings["Fullscript.us.ApiUrl"], settings["Fullscript.us.ClientId"], settings["Fullscript.us.ClientSecret"], settings["Fullscript.us.RedirectUrl"]))
                using (var client = OpenDatabase())
                {
                    try
                    {
                        if (args[0] == "connect")
                        {
                            var urls = client.Fullscript.GetAuthorizationUrls();
                            Console.WriteLine("authorization page " + urls["AuthorizationCodesUrl"] + ", back to " + urls["TreatmentsUrl"]);
                            // The practitioner signs in on the page, which sends the browser back with the code.
                            var page = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Convert.ToString(urls["AuthorizationCodesUrl"]));
                            page.Method = "POST";
                            // Redirects are not followed, so the Location header of the reply,
                            // which carries the code, can be read directly.
                            page.AllowAutoRedirect = false;
                            page.ContentType = "application/x-www-form-urlencoded";
                            // Form values are URL-escaped: a clinic named "A & B" is sent as
                            // A%20%26%20B.
                            var form = System.Text.Encoding.UTF8.GetBytes("clinic=" + Uri.EscapeDataString(args[1]) + "&first_name=" + Uri.EscapeDataString(args[2]) + "&last_name=" + Uri.EscapeDataString(args[3]));
                            using (var body = page.GetRequestStream()) body.Write(form, 0, form.Length);
                            String back;
                            // A reply without Location makes new Uri throw ArgumentNullException
                            // on the next line, which the catch reports.
                            using (var answer = (System.Net.HttpWebResponse)page.GetResponse()) back = answer.Headers["Location"];
                            // The code is the code query parameter of the redirect address.
                            var code = System.Web.HttpUtility.ParseQueryString(new Uri(back).Query)["code"];
                            Console.WriteLine("signed in, sent back to " + back);
                            // Exchanges the code for tokens of the signed-in user and returns the
                            // connected clinic's row.
                            var account = client.Fullscript.AuthorizeByLoggedUserId(code);
                            Console.WriteLine("connected to clinic " + account["Name"] + " (" + account["FullscriptClinicId"] + ")");
                        }
                        else if (args[0] == "plan")
                        {
                            var patientId = Int32.Parse(args[1]);
                            // The first practitioner row is used: its first column is the id
                            // passed for the link, and its second is the name printed. With no
                            // practitioners, Rows[0] throws IndexOutOfRangeException, which the
                            // catch reports.
                            var practitioner = client.Fullscript.GetPractitioners().Tables[0].Rows[0];
                            var link = client.Fullscript.GetTreatmentPlanLink(patientId, Convert.ToString(practitioner[0]));
                            Console.WriteLine("treatment plan link for patient " + patientId + " by " + practitioner[1] + ": " + link);
                            using (var web = new System.Net.WebClient())
                            {
                                // The recommendation posts with units fixed at 1 and no refill;
                                // without a ninth argument the instructions are empty.
                                var form = new System.Collections.Specialized.NameValueCollection { { "product", args[2] }, { "brand", args[3] }, { "amount", args[4] }, { "format", args[5] }, { "frequency", args[6] },
                                    { "duration", args[7] }, { "info", args.Length > 8 ? args[8] : "" }, { "units", "1" }, { "refill", "false" } };
                                web.UploadValues(link, form);
                            }
                            // The clinic's webhook takes the events the dispensary sends; they are processed for the practice they belong to.
                            foreach (var sent in service.TakeEvents())
                                Console.WriteLine("event " + client.FullscriptEvents.Insert(sent) + " received: " + JObject.Parse(sent)["event"]["type"]);
                            client.FullscriptEvents.UpdatePracticeId();
                            client.FullscriptEvents.Process();
                            // Lists every stored event, not only this run's, with its practice,
                            // processed flag and any error message.
                            foreach (DataRow row in client.GetDataTable("SELECT Id, PracticeId, Processed, Error, ErrorMessage FROM {PracticesPrefix}FullscriptEvents ORDER BY Id").Rows)
                                Console.WriteLine("  event " + row["Id"] + ": practice " + row["PracticeId"] + ", processed " + row["Processed"] + (Convert.ToBoolean(row["Error"]) ? ", error: " + row["ErrorMessage"] : ""));
                            Console.WriteLine("vitamins and supplements of patient " + patientId + ":");
                            Print(client.ClinicalVitaminsSupplements.GetByPatientIdForListView(patientId).Tables[0], "Id", "EntryDate", "Description", "Brand", "Instructions", "FullscriptQuantityRecommended", "FullscriptStatus");
                        }
                        else return 1;
                    }
                    catch (Exception e) when (!(e is NullReferenceException))
                    {
                        // Exceptions other than NullReferenceException print and return 2; a
                        // NullReferenceException is left uncaught by the job.
                        Console.WriteLine(e.Message);
                        return 2;
                    }
                    // Printed after either verb: the connected account and the practitioner list.
                    PrintRow("account", client.Fullscript.GetAccount(), "Name", "FullscriptClinicId");
                    Console.WriteLine("practitioners:");
                    Print(client.Fullscript.GetPractitioners().Tables[0], "Key", "Value");
                }
                return 0;
            });

            // Connects to the patient messaging partner, syncs providers and locations, or moves
            // an appointment, then prints the partner's records and the local send queue.
            Job("db-swell", "connect COMPANY | sync | change APPTID \"YYYY-MM-DD HH:MM\" LOCATION   (the patient messaging partner (stand-in at SwellApiUrl, SwellServiceFolder): connect with the API token of COMPANY's account; sync the practice's providers and locations; an appointment moved to the time and location given, sent, or queued when it cannot be; the partner's records and the queue; needs a named practice time zone)", args =>
            {
                // By operator precedence, connect needs two arguments, change needs four, and sync
                // needs one.
                if (args.Length < 1 || args[0] == "connect" && args.Length < 2 || args[0] == "change" && args.Length < 4) return 1;
                using (var service = new PartnerServices.SwellService(ConfigurationManager.AppSettings["SwellApiUrl"]))
                using (var client = OpenDatabase())
                {
                    try
                    {
                        if (args[0] == "connect")
                        {
                            // The settings screen reads the settings first, which makes their row that Connect keeps.
                            client.SwellIntegration.Get();
                            // Account fetches the company's API token from the service, and
                            // Connect's result prints as it is.
                            Console.WriteLine("connected: " + client.SwellIntegration.Connect(service.Account(args[1])));
                        }
                        else if (args[0] == "sync")
                            client.SwellIntegration.SyncData();
                        else if (args[0] == "change")
                        {
                            // The current row supplies every field that change keeps: duration,
                            // provider, reason, approval and comments.
                            var row = client.PatientAppointments.GetById(Int32.Parse(args[1]));
                            if (row == null) { Console.WriteLine("there is no appointment " + args[1]); return 2; }
                            // The location is matched by its exact name; 0 or below means there is
                            // none.
                            var location = client.ServiceFacilities.GetIdByName(args[3]);
                            if (location <= 0) { Console.WriteLine("there is no location " + args[3]); return 2; }
                            // Both the location's name and its id are passed. A non-numeric
                            // appointment id throws FormatException, which the catch turns into
                            // exit code 2.
                            client.PatientAppointments.UpdateInfo(Int32.Parse(args[1]), ParseDate(args[2]), Convert.ToInt32(row["ApptDuration"]), Convert.ToString(row["Provider"]), Convert.ToString(row["Reason"]),
                                Convert.ToBoolean(row["Approved"]), Convert.ToString(row["Comments"]), args[3], location);
                            PrintAppointment(client, Int32.Parse(args[1]));
                        }
                        else return 1;
                    }
                    catch (Exception e) when (!(e is NullReferenceException))
                    {
                        Console.WriteLine(e.Message);
                        return 2;
                    }
                    // Printed for every verb that succeeded.
                    Console.WriteLine("company " + client.SwellIntegration.GetCompanyId() + ", user " + client.SwellIntegration.GetUserId() + ", connected " + client.SwellIntegration.IsConnected());
                    // The partner's records are looked up by the company id the practice now
                    // stores.
                    var records = service.Of(client.SwellIntegration.GetCompanyId());
                    Console.WriteLine("the partner's providers: " + String.Join(", ", records.Providers.Select(p => p.Key + " " + p.Value)) + "; locations: " + String.Join(", ", records.Locations.Select(l => l.Key + " " + l.Value)));
                    foreach (var appointment in records.Appointments.Values)
                        Console.WriteLine("  appointment " + appointment["appt_id"] + " " + appointment["status"] + ": " + appointment["start_time"] + " with " + appointment["provider"]["name"] + " at " + appointment["location"]["name"] + " for " + appointment["patient"]["name"]);
                    // Lists the pending queue entries, each with its appointment, status, start
                    // time, time zone and last error.
                    Console.WriteLine("queue:" + (client.SwellQueue.GetPending().Count == 0 ? " empty" : ""));
                    foreach (var queued in client.SwellQueue.GetPending())
                        Console.WriteLine("  " + queued.Id + ": appointment " + queued.ApptId + " " + queued.Status + " " + queued.StartTime.ToString("yyyy-MM-dd HH:mm") + " (" + queued.Timezone + "), " + queued.LastError);
                }
                return 0;
            });

            // For book and cancel, the job acts as the spa's own booking system. For import, it
            // brings the merchant's locations, employees, customers and appointments into the
            // practice.
            Job("db-booker", "book MERCHANT LOCATION EMPLOYEE FIRST LAST YYYY-MM-DD CELL EMAIL \"YYYY-MM-DD HH:MM\" MINUTES TREATMENT | cancel MERCHANT BOOKERAPPTID | import MERCHANT   (Booker (stand-in at Booker.BaseUrl, BookerServiceFolder): book and cancel are what the spa does in Booker itself; import: the practice connected to the merchant's account (the booker database), its locations as practice locations, its employees as appointment resources, the customers created and the appointments modified since the last import as patients and appointments)", args =>
            {
                // By precedence, book needs twelve arguments, cancel three, and import two.
                if (args.Length < 2 || args[0] == "book" && args.Length < 12 || args[0] == "cancel" && args.Length < 3) return 1;
                // A random subscription key is the default on each run.
                DefaultAppSettings("Booker.BaseUrl=http://127.0.0.1:" + FreePort(), "Booker.SubscriptionKey=" + Guid.NewGuid().ToString("N"));
                using (var booker = new PartnerServices.BookerService(ConfigurationManager.AppSettings["Booker.BaseUrl"], ConfigurationManager.AppSettings["Booker.SubscriptionKey"]))
                {
                    if (args[0] == "book")
                    {
                        var location = booker.Location(args[1], args[2]);
                        // The employee name is split on spaces: "Ann Lee" gives Ann and Lee, "Ann
                        // Marie Lee" drops Marie, and a single word serves as both first and last
                        // name.
                        var employee = booker.Employee(args[1], location, args[3].Split(' ').First(), args[3].Split(' ').Last());
                        var customer = booker.Customer(args[1], location, args[4], args[5], ParseDate(args[6]), args[7], args[8]);
                        Console.WriteLine("Booker appointment " + booker.Book(args[1], location, employee, customer, ParseDate(args[9]), Int32.Parse(args[10]), args[11]) + ": customer " + customer + " with employee " + employee + " at location " + location);
                        return 0;
                    }
                    if (args[0] == "cancel")
                    {
                        // The reply's IsSuccess decides the exit code; on failure its ErrorMessage
                        // is printed.
                        var cancelled = booker.Cancel(args[1], Int32.Parse(args[2]));
                        Console.WriteLine((Boolean)cancelled["IsSuccess"] ? "Booker appointment " + args[2] + " cancelled" : (String)cancelled["ErrorMessage"]);
                        return (Boolean)cancelled["IsSuccess"] ? 0 : 2;
                    }
                    // Any verb other than book, cancel or import returns 1 before the database is
                    // opened.
                    if (args[0] != "import") return 1;
                    using (var client = OpenDatabase())
                    {
                        // The practice's connection to the merchant's account, as the import service keeps it.
                        var account = booker.Merchant(args[1]);
                        // Deletes and then inserts the practice's connection row, so a rerun
                        // replaces the merchant id and token instead of adding a second row.
                        // account carries the merchant id first and its access token second.
                        client.Execute("DELETE FROM booker.Practices WHERE PracticeId = ?practiceId; INSERT INTO booker.Practices (PracticeId, MembershipUserName, BookerId, AccessToken) VALUES (?practiceId, ?membershipUserName, ?bookerId, ?accessToken)",
                            new Dictionary<String, Object> { { "?practiceId", client.LoggedPracticeId }, { "?membershipUserName", client.LoggedPracticeMembershipUserName }, { "?bookerId", account.Item1.ToString() }, { "?accessToken", account.Item2 } }, 30, false, null, true);
                        // Prints the merchant id the client reports for the practice once the
                        // connection row is written.
                        Console.WriteLine("practice " + client.LoggedPracticeMembershipUserName + " imports Booker merchant " + client.Booker.GetClientId());
                        try
                        {
                            // Locations are handled one at a time. Each location's employees are
                            // mapped before BookerImport runs for it, so its appointments find
                            // their resources.
                            foreach (DataRow location in client.Booker.GetLocations().Rows)
                            {
                                var name = Convert.ToString(location["BusinessName"]);
                                // A location becomes a practice location by business name, and an
                                // existing one of the same name is reused.
                                var serviceFacilityId = client.ServiceFacilities.GetIdByName(name);
                                if (serviceFacilityId <= 0) serviceFacilityId = client.ServiceFacilities.Insert(name, "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
                                // Clone copies the schema without rows, Rows.Add copies this row's
                                // values, and .Table returns that one-row table, so Insert
                                // receives just this location.
                                client.BookerLocations.Insert(serviceFacilityId, location.Table.Clone().Rows.Add(location.ItemArray).Table);
                                Console.WriteLine("location " + location["ID"] + " " + name + " is practice location " + client.BookerLocations.GetServiceFacilityIdByLocationId(Convert.ToInt32(location["ID"])));
                                foreach (DataRow employee in client.Booker.GetEmployees(Convert.ToInt32(location["ID"])).Rows)
                                {
                                    var resource = employee["FirstName"] + " " + employee["LastName"];
                                    // Resources are matched by full name, so two employees with
                                    // the same name share one resource.
                                    var resourceId = client.ApptResources.GetIdByName(resource);
                                    // New resources are Person resources at this location's
                                    // practice location.
                                    if (resourceId <= 0) resourceId = client.ApptResources.InsertDetail(resource, "", (Int32)ApptResourceType.Person, "", "", "", false, 0, "", serviceFacilityId);
                                    // Passes a one-row copy of the employee, built the same way as
                                    // the location's.
                                    client.BookerEmployees.Insert(resourceId, employee.Table.Clone().Rows.Add(employee.ItemArray).Table);
                                    Console.WriteLine("  employee " + employee["ID"] + " " + resource + " books appointment resource " + client.BookerEmployees.GetApptResourceIdByBookerId(Convert.ToInt32(employee["ID"])));
                                }
                                // Imports this location's customers and appointments, with its
                                // practice location id and its name as the appointments' facility.
                                BookerImport(client, Convert.ToInt32(location["ID"]), serviceFacilityId, name);
                            }
                        }
                        catch (Exception e) when (!(e is NullReferenceException))
                        {
                            // Any failure other than NullReferenceException, at any location,
                            // stops the import with exit code 2.
                            Console.WriteLine(e.Message);
                            return 2;
                        }
                    }
                }
                return 0;
            });

            // Builds a care summary e-mail and delivers it to a Direct message service. It then
            // downloads the recipient's message list and stores each message not yet downloaded
            // for the signed-in user.
            Job("db-direct", "FROM TO SUMMARY.xml SUBJECT   (a care summary that FROM sends to the Direct address TO through the Direct network (the cloud's Direct message service, stand-in, DirectMessageServiceFolder); the list of TO's messages downloaded, the message stored as an incoming care summary of the signed-in user and removed from the service)", args =>
            {
                if (args.Length < 4) return 1;
                // The sending provider's mail: a text and the care summary attached.
                var mail = new MimeKit.MimeMessage();
                // An unparsable sender ends the job with 2. The recipient goes through Parse
                // instead, which throws on a bad address.
                if (!MimeKit.MailboxAddress.TryParse(args[0], out var sender)) { Console.WriteLine("the sender \"" + args[0] + "\" is not an address"); return 2; }
                mail.From.Add(sender);
                mail.To.Add(MimeKit.MailboxAddress.Parse(args[1]));
                mail.Subject = args[3];
                var parts = new MimeKit.BodyBuilder { TextBody = "Care summary attached." };
                // The attachment is named after the file without its folders and typed
                // application/xml.
                parts.Attachments.Add(Path.GetFileName(args[2]), File.ReadAllBytes(args[2]), new MimeKit.ContentType("application", "xml"));
                mail.Body = parts.ToMessageBody();
                byte[] bytes;
                // The whole MIME message, headers and attachment included, is serialized to bytes
                // for delivery.
                using (var stream = new MemoryStream()) { mail.WriteTo(stream); bytes = stream.ToArray(); }

                // The service stays null until the thread below creates it; Join makes sure it is
                // set before use.
                PartnerServices.DirectMessageService service = null;
                // Mono's service host leaves an ambient transaction on the thread that opens it (see StartUpdate1).
                var thread = new System.Threading.Thread(() => service = new PartnerServices.DirectMessageService(FreePort()));
                thread.Start();
                thread.Join();
                using (service)
                using (var client = OpenDatabase())
                {
                    // The cloud row points at this service's address before the client talks to
                    // it.
                    client.JaltaLioCloud.UpdateDirectMessageService(service.Address.ToString());
                    Console.WriteLine("Direct message " + service.Deliver(bytes) + " delivered to " + args[1] + " (" + bytes.Length + " bytes)");
                    try
                    {
                        // Fills the signed-in user's incoming list with the messages addressed to
                        // the recipient.
                        client.IncomingCareSummaries.DownloadDirectMessagesList(client.LoggedUserId, args[1]);
                        var listed = client.IncomingCareSummaries.GetByUserForListView(client.LoggedUserId).Tables[0].Rows.Cast<DataRow>().ToList();
                        Console.WriteLine("messages to " + args[1] + ":");
                        foreach (var row in listed) Console.WriteLine("  " + row["IncomingCareSummaryId"] + " | message " + row["ExternalId"] + " | " + row["From"] + " | " + row["Subject"] + " | " + row["AttachmentCount"] + " attachment(s)");
                        // Rows whose DownloadedUserId is not 0 are skipped; each row's column is
                        // read with its own query.
                        foreach (var row in listed.Where(r => Convert.ToInt32(client.GetValue<Int32>("SELECT DownloadedUserId FROM IncomingCareSummaries WHERE IncomingCareSummaryId = ?id", new Dictionary<String, Object> { { "?id", r["IncomingCareSummaryId"] } })) == 0))
                        {
                            // Stores the message and returns its storage id. The byte count
                            // printed is read back from storage.
                            var storageId = client.IncomingCareSummaries.DownloadDirectMailMessage(Convert.ToInt32(row["IncomingCareSummaryId"]), Convert.ToInt32(row["ExternalId"]));
                            Console.WriteLine("  care summary " + row["IncomingCareSummaryId"] + " stored: " + client.Storage.Download(storageId).Length + " bytes");
                        }
                    }
                    catch (Exception e) when (!(e is NullReferenceException))
                    {
                        Console.WriteLine(e.Message);
                        return 2;
                    }
                    // Counts what the service still holds for the recipient after the downloads.
                    Console.WriteLine("left at the service for " + args[1] + ": " + service.GetToAll(args[1]).Length + " message(s)");
                }
                return 0;
            });

            // Prescribes a drug, has the pharmacy ask for a renewal, answers it and downloads the
            // answer with the day's reports. It then publishes a drug data download and reads back
            // the latest one.
            Job("db-prescribe-renewal", "PROVIDERID LOCATIONID PATIENTID DRUG approve|deny [REASON]   (the rest of e-prescribing on its stand-in (see db-prescribe): DRUG prescribed, the pharmacy's renewal request downloaded as the prescriber's pending message, answered on the renewal page with the prescriber's REASON, its answer downloaded with the day's script report and the patient's prescriptions; the latest data download)", args =>
            {
                // The fifth argument must be exactly approve or deny.
                if (args.Length < 5 || args[4] != "approve" && args[4] != "deny") return 1;
                // The stand-in keeps this machine's time, in its zone.
                DefaultAppSettings("NewCropPartnerName=JaltaLio", "NewCropName=demo", "NewCropPassword=demo", "NewCropProductName=JaltaLio", "NewCropProductVersion=1.0", "NewCropTimeZone=" + TimeZoneInfo.Local.Id);
                using (var service = StartUpdate1(ConfigurationManager.AppSettings["NewCropPartnerName"], ConfigurationManager.AppSettings["NewCropName"], ConfigurationManager.AppSettings["NewCropPassword"]))
                {
                    // Points the client at the service just started with the configured partner
                    // name, user and password.
                    SetUpdate1Endpoint(service.Address);
                    using (var client = OpenDatabase())
                    using (var web = new System.Net.WebClient())
                    {
                        Int32 providerId = Int32.Parse(args[0]), locationId = Int32.Parse(args[1]), patientId = Int32.Parse(args[2]);
                        // Post submits a script to the service's compose page with a fixed
                        // dispense of 30, one refill and a once-daily sig, plus a drug or a
                        // renewal answer. It returns the reply body as UTF-8 text, and the
                        // optional sixth argument travels as the reason.
                        String Post(String script, String drug, String response) => System.Text.Encoding.UTF8.GetString(web.UploadValues(service.ComposeAddress,
                            new System.Collections.Specialized.NameValueCollection { { "RxInput", script }, { "drug", drug }, { "dispense", "30" }, { "refills", "1" }, { "sig", "1 daily" }, { "response", response }, { "reason", args.Length > 5 ? args[5] : "" } }));
                        if (client.Patients.GetById(patientId) == null) { Console.WriteLine("there is no patient " + patientId); return 2; }
                        // An error or invalid patient information in the new script request ends
                        // the job with 1, not 2.
                        var request = client.RXOrderXmlRequests.InsertPrescriptionScript(providerId, locationId, patientId);
                        if (Convert.ToBoolean(request["ErrorReceived"]) || !Convert.ToBoolean(request["IsPatientInformationValid"]))
                        {
                            Console.WriteLine(request["ErrorText"] + " " + request["ShowPatientInformationAlert"]);
                            return 1;
                        }
                        // The reply body is the prescription, which the service is then asked to
                        // renew.
                        var prescription = Post(request["Script"].ToString(), args[3], "");
                        Console.WriteLine("prescribed " + args[3] + ": " + prescription + "; the pharmacy asks for its renewal: " + service.RequestRenewal(prescription));

                        // The number printed is what the download call returns for new renewal
                        // requests.
                        Console.WriteLine("renewal requests downloaded, new: " + client.Prescriptions.DownloadRefillRequest());
                        var pending = client.PendingPrescriptionMessages.GetByUserId().Tables[0].Rows.Cast<DataRow>().ToList();
                        foreach (var row in pending) Console.WriteLine("  pending " + row["MessageTypeName"] + " " + row["PendingMessageId"] + ": " + row["MedicationName"] + " for " + row["PatientName"] + " by " + row["Provider"] + " (" + row["Tag5"] + ")");
                        // Only pending messages whose Tag4 is this patient are answered; Tag5
                        // carries the renewal's id.
                        foreach (var row in pending.Where(r => Convert.ToInt32(r["Tag4"]) == patientId))
                        {
                            var guid = Convert.ToString(row["Tag5"]);
                            var response = client.RXOrderXmlRequests.InsertRefillResponseNewCropScript(providerId, locationId, patientId, guid);
                            // The answer posts with no drug, and a non-empty reply names the
                            // prescription the renewal produced.
                            var renewed = Post(response["Script"].ToString(), "", args[4]);
                            Console.WriteLine("renewal " + guid + " answered on the renewal page (script " + response["RxOrderXmlRequestId"] + "): " + args[4] + (renewed != "" ? ", prescription " + renewed : ""));
                            // The download result prints as its
                            // DownloadPatientRefillRequestResponse name.
                            Console.WriteLine("answer downloaded: " + (DownloadPatientRefillRequestResponse)client.Prescriptions.DownloadRefillRequest(patientId, guid));
                            PrintRow("  status", client.Prescribe.GetRefillRequestStatus(guid), "ResponseCode", "ResponseCodeDetail", "ResponseFreeText", "SentStatus", "SentStatusMessage", "PrescriptionGuid");
                        }
                        Console.WriteLine("the day's script report:");
                        // The script report and the medication list below cover today only.
                        Print(client.Prescribe.GetPrescriptions(DateTime.Today), "PrescriptionGuid", "Type", "PrescriptionDate", "RefillRequestGuid");
                        Console.WriteLine("pending messages left: " + client.PendingPrescriptionMessages.GetByUserId().Tables[0].Rows.Count);
                        foreach (DataRow row in client.Prescribe.GetPrescriptionDetails(patientId, DateTime.Today, DateTime.Today).Rows)
                            Console.WriteLine("  medication " + row["DrugInfo"] + " (" + row["PrescriptionDate"] + ")");

                        // The drug data the service publishes each month.
                        service.PublishDownload(1, new Uri(service.ComposeAddress, "/downloads/1/" + DateTime.Today.ToString("yyyyMMdd") + ".zip").ToString(), DateTime.Today);
                        // Reads back the most recent download of data set 1, just published on the
                        // service's host under /downloads/1/ with today's date as its file name.
                        client.NewCrop.GetMostRecentDownloadUrl(1, out String url, out String date);
                        Console.WriteLine("latest download of data 1: " + url + " of " + date);
                    }
                }
                return 0;
            });

            // Syncs a patient to the portal through the auto-sync flow, pulls the patient's portal
            // changes back, or shows the patient's online information and sends a password reset.
            Job("db-portal-sync", "sync PATIENTID | online PATIENTID EMAIL CELL | info PATIENTID   (the patient portal (its sync service and auto-sync API on stand-ins, MyJaltaLioSyncServiceFolder, MyJaltaLioAutoSyncServiceFolder): sync: the patient's auto-sync asked for and run by the portal's worker, the patient synced to the portal; online: the patient changes e-mail and cell phone in the portal, the portal's changed patients downloaded; info: the patient's online information and a password reset)", args =>
            {
                // online needs four arguments; sync and info need two.
                if (args.Length < 2 || args[0] == "online" && args.Length < 4) return 1;
                // A crypto key default is set only when the environment supplies none.
                if (Environment.GetEnvironmentVariable("JALTALIO_CRYPTO_KEY") == null) DefaultAppSettings("JaltaLio.CryptoKey=JaltaLio.Example");
                DefaultAppSettings("JaltaLio.EnvironmentPreffix=example", "JaltaLio.RegionID=us-east-1");
                // The deployment's parameters: the auto-sync user of the portal.
                var parameters = ConfigurationManager.AppSettings["SimpleSystemsManagementFolder"] ?? Environment.GetEnvironmentVariable("SimpleSystemsManagementFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "ssm");
                // The auto-sync parameters sit under the parameter folder in pn-myjaltalio, then
                // the environment prefix, then MyJaltaLioAutoSync.
                var autoSync = Path.Combine(parameters, "pn-myjaltalio", ConfigurationManager.AppSettings["JaltaLio.EnvironmentPreffix"], "MyJaltaLioAutoSync");
                Directory.CreateDirectory(autoSync);
                // Each parameter file is written only if it is missing, so a rerun keeps the first
                // random password, and the auto-sync service below is built with that one.
                foreach (var parameter in new[] { "User=autosync", "Password=" + Guid.NewGuid().ToString("N"), "PracticeId=1" })
                    if (!File.Exists(Path.Combine(autoSync, parameter.Split('=')[0]))) File.WriteAllText(Path.Combine(autoSync, parameter.Split('=')[0]), parameter.Split('=')[1]);
                // Reads a parameter file back, trimmed of surrounding whitespace.
                String Parameter(String name) => File.ReadAllText(Path.Combine(autoSync, name)).Trim();

                PartnerServices.MyJaltaLioSyncService portal = null;
                // Mono's service host leaves an ambient transaction on the thread that opens it (see StartUpdate1).
                var thread = new System.Threading.Thread(() => portal = new PartnerServices.MyJaltaLioSyncService(FreePort()));
                thread.Start();
                thread.Join();
                using (portal)
                using (var api = new PartnerServices.MyJaltaLioAutoSyncService(ConfigurationManager.AppSettings["JaltaLioMyJaltaLioSyncApiUrl"], Parameter("User"), Parameter("Password"), Parameter("PracticeId")))
                using (var client = OpenDatabase())
                {
                    var patientId = Int32.Parse(args[1]);
                    // Sets up the portal's message server and returns its id; the portal's
                    // practice id is then read from that row.
                    var serverId = PortalServer(client, portal);
                    var practiceId = Convert.ToInt32(client.HL7MessageServers.GetById(serverId)["MyJaltaLioPracticeId"]);
                    Console.WriteLine("portal practice " + practiceId + ", message server " + serverId);
                    try
                    {
                        if (args[0] == "sync")
                        {
                            // The patient's portal id, 0 before the first sync.
                            client.PatientMyJaltaLioSync.SendSync(patientId, Convert.ToInt32(client.Patients.GetById(patientId)["MyJaltaLioId"]));
                            // The portal's worker runs each sync asked for, through the practice's sync.
                            foreach (var sync in api.TakeSyncs())
                            {
                                // Each request carries the practice, the patient and the portal
                                // id, cast straight to their types; an empty ErrorMessage counts
                                // as synced.
                                var response = client.PatientMyJaltaLioSync.Sync((String)sync["practiceMembershipUserName"], (Int32)sync["patientId"], (Int32)sync["patientMyJaltaLioId"]);
                                Console.WriteLine("auto-sync of patient " + sync["patientId"] + ": " + (String.IsNullOrEmpty(response.ErrorMessage) ? "synced" : response.ErrorMessage));
                            }
                        }
                        else if (args[0] == "online")
                        {
                            // The portal change is applied to the record found by the patient's
                            // portal id.
                            portal.UpdateOnline(practiceId, client.Patients.GetMyJaltaLioIdById(patientId), args[2], args[3]);
                            // Downloads the changes made since the server's last patient download
                            // time.
                            client.MyJaltaLio.DownloadPatients(practiceId, Convert.ToDateTime(client.HL7MessageServers.GetById(serverId)["MyJaltaLioLastPatientsDownload"]), serverId);
                            Console.WriteLine("patients downloaded from the portal:");
                            Print(client.HL7MessageServerQueueMessages.GetMyJaltaLioDownloadedPatients().Tables[0], "QueueMessageId", "PatientName", "LastUpdated", "Tag2");
                        }
                        else if (args[0] == "info")
                        {
                            var online = client.MyJaltaLio.GetPatientOnlineInfo(patientId);
                            // A LastUpdated year of 2000 or earlier prints as not changed online.
                            Console.WriteLine("online information: portal id " + online.MyJaltaLioId + ", e-mail " + online.Email + ", registered " + online.Registered + ", password resets " + online.PasswordResets
                                + ", " + (online.LastUpdated.Year > 2000 ? "changed online " + online.LastUpdated.ToString("s") : "not changed online"));
                            Console.WriteLine("password reset sent: " + client.MyJaltaLio.SendPasswordReset(patientId));
                        }
                        else return 1;
                    }
                    catch (Exception e) when (!(e is NullReferenceException))
                    {
                        Console.WriteLine(e.Message);
                        return 2;
                    }
                    // Printed after any verb: the local portal id, then each portal record of this
                    // patient.
                    Console.WriteLine("patient " + patientId + ": portal id " + client.Patients.GetMyJaltaLioIdById(patientId));
                    // Records are filtered by the local patient id. Each shows its first HL7 PID
                    // segment, found by splitting the message on carriage returns.
                    foreach (var record in portal.Records(practiceId).Where(r => r.JaltaLioId == patientId))
                        Console.WriteLine("  the portal's record " + record.MyJaltaLioId + ": " + (record.LastUpdated.Year > 2000 ? "changed online " + record.LastUpdated.ToString("s") : "not changed online") + ", registered " + record.Registered + ", password resets " + record.PasswordResets.Count + ", "
                            + record.Message.Split('\r').FirstOrDefault(l => l.StartsWith("PID|")));
                }
                return 0;
            });
        }
    }
}
