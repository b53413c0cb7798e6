/*
 * Drives the patient and appointment calls through the HTTP client against a local web host that
 * wraps a Database back end. The job opens the database, starts WebApiHost on the given port,
 * points the web DataAccessClient at that host's address and signs in. It then adds a patient,
 * sets its name, email, address and a note, and prints them back. Last, it books an appointment,
 * lists that day's appointments and cancels it.
 */
using System;
using JaltaLio.DataAccess;
using JaltaLio.WebApi;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // db-patient and db-appointment through the HTTP back end (JaltaLio.DataAccess.Web over
        // JaltaLio.DataAccess.Web.Common). The web API stand-in serves on 127.0.0.1 at the port given and hands each
        // call to the Database back end (OpenDatabase); the web client's BaseUrl points at it.
        static void RegisterWebJobs()
        {
            Job("web-jobs", "PORT PASSWORD LAST FIRST YYYY-MM-DD \"YYYY-MM-DD HH:MM\"   (sign in over HTTP as JALTALIO_USER of JALTALIO_PRACTICE, add, find and update a patient, book, list and cancel an appointment)", args =>
            {
                // Six arguments are needed (port, password, last name, first name, birth date,
                // appointment time), and with fewer the job returns 1 before anything is opened.
                if (args.Length < 6) return 1;
                using (var database = OpenDatabase(false))
                using (var api = new WebApiHost(database, Int32.Parse(args[0])))
                using (var web = new JaltaLio.DataAccess.Web.DataAccessClient { BaseUrl = api.Address.ToString(), Version = "1.0" })
                {
                    // Practice and user fall back to demo and admin when the environment variables
                    // are unset. A refused login returns 2, and the using blocks still dispose the
                    // client, the host and the database.
                    try { web.Login(Environment.GetEnvironmentVariable("JALTALIO_PRACTICE") ?? "demo", Environment.GetEnvironmentVariable("JALTALIO_USER") ?? "admin", args[1]); }
                    catch (DataAccessLoginException e) { Console.WriteLine("refused: " + e.Message); return 2; }
                    Console.WriteLine("signed in through " + api.Address + " as user " + web.LoggedUserId + " of " + web.LoggedPracticeMembershipUserName);

                    var dob = ParseDate(args[4]);
                    var id = web.Patients.Insert(args[2], args[3], dob, true, false);
                    web.Patients.Update(id, args[2], args[3], dob);
                    web.PatientPersonalInfo.UpdateEmail(id, args[3].ToLower() + "@example.org");
                    web.PatientPresentAddress.InsertIfNotExits(id);
                    web.PatientPresentAddress.UpdateInfo(id, "1 Main St", "", "Springfield", "IL", "62701", "", "", "");
                    web.PatientNotes.Insert(id, DateTime.Now, "Added over HTTP", 0, 0, "", 0);
                    var patient = web.Patients.GetById(id);
                    var address = web.PatientPresentAddress.GetByPatientId(id);
                    Console.WriteLine("patient " + id + " (the first of that name and birth date: " + web.Patients.GetIdByLastNameAndFirstNameAndDob(args[2], args[3], dob) + "): " + patient["FirstName"] + " " + patient["LastName"] + " " + Convert.ToDateTime(patient["DOB"]).ToString("yyyy-MM-dd") + " " + web.PatientPersonalInfo.GetEmailByPatientId(id) + ", " + address["Address"] + ", " + address["City"] + ", " + address["State"] + " " + address["Zip"]);
                    Print(web.PatientNotes.GetByPatientForMessageListBox(id).Tables[0], "NoteDate", "Username", "Notes");

                    var when = ParseDate(args[5]);
                    // This books a 30-minute Consult with Dr Smith at the parsed time, and the
                    // returned id is used for the listing, the cancel and the final lookup.
                    var appt = web.PatientAppointments.Insert(id, "", when, 30, "Dr Smith", "Consult", true, "JaltaLio.Example", "", "", 0);
                    Console.WriteLine("appointment " + appt + ":");
                    Print(web.PatientAppointments.GetByPatientIdAndApptDate(id, when), "ApptId", "ApptDate", "ApptDuration", "Provider", "Reason");

                    web.PatientAppointments.Cancel(appt, false, 0, false, Environment.MachineName, Environment.UserName, id);
                    // The appointment is read back by id to show its Cancelled column, and then
                    // the rows that the same date query still returns are counted.
                    Console.WriteLine("appointment " + appt + " cancelled: " + web.PatientAppointments.GetById(appt)["Cancelled"] + ", appointments left that day: " + web.PatientAppointments.GetByPatientIdAndApptDate(id, when).Rows.Count);
                }
                return 0;
            });
        }
    }
}
