// Stands for the patient portal's sync service (its address is the practice's JaltaLioCloud row's
// MyJaltaLioMyJaltaLioSyncServiceUrl): a SOAP service (a ServiceHost, BasicHttpBinding) for the contract that
// JaltaLio.DataAccess.Database's client names. A practice's portal account (Practice here: the membership user name, a user
// and password) has a member id, which GetPracticeMemberId gives for that user and password. SynchronizePatient takes a
// patient's ADT message from the practice and keeps it as the portal's record of the patient, known by the practice's
// patient id (PID-2) and given a portal id (PID-3) on its first sync. A patient's changes made in the portal (UpdateOnline
// here: e-mail or cell phone) change that record and its last-updated time: GetUpdates lists the records changed after a
// time, GetPatientUpdates gives a record's message. A record's online information (its e-mail, whether the patient has
// registered, the password resets asked for) is read, and ResetPatientPassword mails a reset to a patient who has an e-mail
// (kept as the record's resets). An unknown practice or patient is answered with an ArgumentFault. The records are
// <folder>/practices.json (setting MyJaltaLioSyncServiceFolder, else <temp>/jaltalio-stubs/myjaltaliosyncservice).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;

namespace PartnerServices
{
    [DataContract(Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public class PortalArgumentFault
    {
        [DataMember] public string Message { get; set; }
    }

    [DataContract(Name = "PatientSync", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public class PatientSync
    {
        [DataMember] public int PatientId { get; set; }
        [DataMember] public DateTime LastUpdated { get; set; }
    }

    [DataContract(Name = "SyncResponse", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public class SyncResponse
    {
        [DataMember] public string Result { get; set; }
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public int MyJaltaLioId { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
    }

    [DataContract(Name = "PatientOnlineInformation", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public class PatientOnlineInformation
    {
        [DataMember] public int MyJaltaLioId { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public bool Registered { get; set; }
        [DataMember] public int PasswordResets { get; set; }
        [DataMember] public DateTime LastUpdated { get; set; }
    }

    [ServiceContract(Name = "IMyJaltaLioMyJaltaLioSyncService", Namespace = "http://tempuri.org/")]
    public interface IMyJaltaLioSyncService
    {
        [OperationContract]
        [FaultContract(typeof(PortalArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        int GetPracticeMemberId(string strUserName, string strPassword, string strMembershipUserName);

        [OperationContract]
        [FaultContract(typeof(PortalArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        SyncResponse SynchronizePatient(int nPracticeId, string strHL7Message);

        [OperationContract]
        [FaultContract(typeof(PortalArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        PatientSync[] GetUpdates(int nPracticeId, DateTime dtLastDownload);

        [OperationContract]
        [FaultContract(typeof(PortalArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        string GetPatientUpdates(int nPracticeId, int nJaltaLioId);

        [OperationContract]
        [FaultContract(typeof(PortalArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        PatientOnlineInformation GetPatientOnlineInformation(int practiceId, int jaltaLioId);

        [OperationContract]
        [FaultContract(typeof(PortalArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        bool ResetPatientPassword(int practiceId, int jaltaLioId);

        [OperationContract]
        [FaultContract(typeof(PortalArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateEnabledNewMyJaltaLio(int practiceId, bool bEnabled);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    public sealed class MyJaltaLioSyncService : IMyJaltaLioSyncService, IDisposable
    {
        public class Record
        {
            public int MyJaltaLioId, JaltaLioId;
            public string Message;
            public DateTime LastUpdated;
            public bool Registered;
            public List<DateTime> PasswordResets = new List<DateTime>();
        }

        public class Account
        {
            public int Id;
            public string MembershipUserName, User, Password;
            public bool NewPortal;
            public List<Record> Patients = new List<Record>();
        }

        readonly ServiceHost host;
        readonly string file;

        /// <summary>The SOAP address it serves.</summary>
        public Uri Address { get; }

        /// <summary>Serves on 127.0.0.1 at the port given.</summary>
        public MyJaltaLioSyncService(int port)
        {
            var folder = ConfigurationManager.AppSettings["MyJaltaLioSyncServiceFolder"] ?? Environment.GetEnvironmentVariable("MyJaltaLioSyncServiceFolder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "myjaltaliosyncservice");
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "practices.json");
            Address = new Uri("http://127.0.0.1:" + port + "/MyJaltaLioMyJaltaLioSyncService.svc");
            host = new ServiceHost(this, Address);
            host.AddServiceEndpoint(typeof(IMyJaltaLioSyncService), new BasicHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024 }, "");
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
        }

        List<Account> Load() => File.Exists(file) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(file)) : new List<Account>();

        void Save(List<Account> accounts) => File.WriteAllText(file, JsonConvert.SerializeObject(accounts, Formatting.Indented));

        static FaultException<PortalArgumentFault> Fault(string message) => new FaultException<PortalArgumentFault>(new PortalArgumentFault { Message = message }, message);

        /// <summary>A change of the records of the practice with the member id given, kept; answers what the change gives.</summary>
        T Change<T>(int practiceId, Func<Account, T> change)
        {
            lock (this)
            {
                var accounts = Load();
                var account = accounts.FirstOrDefault(a => a.Id == practiceId) ?? throw Fault("Unknown practice " + practiceId);
                var answer = change(account);
                Save(accounts);
                return answer;
            }
        }

        static Record Patient(Account account, int jaltaLioId) => account.Patients.FirstOrDefault(p => p.JaltaLioId == jaltaLioId) ?? throw Fault("Unknown patient " + jaltaLioId);

        /// <summary>The portal account of the practice (made when new, else its user and password changed); its member id.</summary>
        public int Practice(string membershipUserName, string user, string password)
        {
            lock (this)
            {
                var accounts = Load();
                var account = accounts.FirstOrDefault(a => a.MembershipUserName == membershipUserName);
                if (account == null) accounts.Add(account = new Account { Id = 7000 + accounts.Count + 1, MembershipUserName = membershipUserName });
                account.User = user;
                account.Password = password;
                Save(accounts);
                return account.Id;
            }
        }

        /// <summary>The records the practice's portal keeps.</summary>
        public List<Record> Records(int practiceId)
        {
            lock (this) return Load().FirstOrDefault(a => a.Id == practiceId)?.Patients ?? new List<Record>();
        }

        /// <summary>Field <paramref name="index"/> of the message's first segment of the type given, and the message with that field set to <paramref name="value"/> when one is given.</summary>
        static string Field(ref string message, string segment, int index, string value = null)
        {
            var segments = message.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var at = segments.FindIndex(s => s.StartsWith(segment + "|"));
            if (at < 0) return null;
            var fields = segments[at].Split('|').ToList();
            // MSH-1 is the separator itself: MSH's fields are one place further than their number.
            var position = segment == "MSH" ? index - 1 : index;
            while (fields.Count <= position) fields.Add("");
            var old = fields[position];
            if (value != null)
            {
                fields[position] = value;
                segments[at] = String.Join("|", fields);
                message = String.Join("\r", segments) + "\r";
            }
            return old;
        }

        /// <summary>The field with its component <paramref name="index"/> (from 0) set to the value given.</summary>
        static string Component(string field, int index, string value)
        {
            var components = (field ?? "").Split('^').ToList();
            while (components.Count <= index) components.Add("");
            components[index] = value;
            return String.Join("^", components);
        }

        static string Email(string message) => ((Field(ref message, "PID", 13) ?? "").Split('^').Skip(1).FirstOrDefault() ?? "").Trim();

        /// <summary>The patient changes the e-mail address or cell phone of the portal's record (null leaves one as it is); the record is updated now.</summary>
        public void UpdateOnline(int practiceId, int myJaltaLioId, string email, string cellPhone) => Change(practiceId, account =>
        {
            var record = account.Patients.FirstOrDefault(p => p.MyJaltaLioId == myJaltaLioId) ?? throw Fault("Unknown portal patient " + myJaltaLioId);
            var message = record.Message;
            if (email != null || cellPhone != null)
            {
                // PID-13 is the home phone and the e-mail, PID-14 the cell phone and its carrier.
                if (email != null) Field(ref message, "PID", 13, Component(Field(ref message, "PID", 13), 1, email));
                if (cellPhone != null) Field(ref message, "PID", 14, Component(Field(ref message, "PID", 14), 0, cellPhone));
            }
            record.LastUpdated = DateTime.Now;
            // MSH-13 is where the portal gives the time of the patient's last change.
            Field(ref message, "MSH", 13, record.LastUpdated.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
            record.Message = message;
            record.Registered = true;
            return 0;
        });

        public int GetPracticeMemberId(string strUserName, string strPassword, string strMembershipUserName)
        {
            lock (this)
            {
                var account = Load().FirstOrDefault(a => a.MembershipUserName == strMembershipUserName);
                if (account == null || account.User != strUserName || account.Password != strPassword) throw Fault("Invalid user name or password");
                return account.Id;
            }
        }

        public SyncResponse SynchronizePatient(int nPracticeId, string strHL7Message) => Change(nPracticeId, account =>
        {
            var message = strHL7Message ?? "";
            var id = (Field(ref message, "PID", 2) ?? "").Split('^')[0];
            if (!Int32.TryParse(id, out int jaltaLioId) || jaltaLioId <= 0)
                return new SyncResponse { Result = "Error", ErrorMessage = "The message names no patient (PID-2)" };
            if (!Email(message).Contains("@"))
                return new SyncResponse { Result = "Error", ErrorMessage = "The patient has no e-mail address to sign in with" };
            var record = account.Patients.FirstOrDefault(p => p.JaltaLioId == jaltaLioId);
            if (record == null)
                account.Patients.Add(record = new Record { JaltaLioId = jaltaLioId, MyJaltaLioId = account.Patients.Count == 0 ? 100001 : account.Patients.Max(p => p.MyJaltaLioId) + 1 });
            Field(ref message, "PID", 3, record.MyJaltaLioId.ToString());
            record.Message = message;
            return new SyncResponse { Result = "OK", JaltaLioId = jaltaLioId, MyJaltaLioId = record.MyJaltaLioId, ErrorMessage = "" };
        });

        public PatientSync[] GetUpdates(int nPracticeId, DateTime dtLastDownload) => Change(nPracticeId, account =>
            account.Patients.Where(p => p.LastUpdated > dtLastDownload).Select(p => new PatientSync { PatientId = p.MyJaltaLioId, LastUpdated = p.LastUpdated }).ToArray());

        public string GetPatientUpdates(int nPracticeId, int nJaltaLioId) => Change(nPracticeId, account => Patient(account, nJaltaLioId).Message);

        public PatientOnlineInformation GetPatientOnlineInformation(int practiceId, int jaltaLioId) => Change(practiceId, account =>
        {
            var record = Patient(account, jaltaLioId);
            return new PatientOnlineInformation { MyJaltaLioId = record.MyJaltaLioId, Email = Email(record.Message), Registered = record.Registered, PasswordResets = record.PasswordResets.Count, LastUpdated = record.LastUpdated };
        });

        public bool ResetPatientPassword(int practiceId, int jaltaLioId) => Change(practiceId, account =>
        {
            var record = Patient(account, jaltaLioId);
            if (!Email(record.Message).Contains("@")) return false;
            record.PasswordResets.Add(DateTime.Now);
            return true;
        });

        public void UpdateEnabledNewMyJaltaLio(int practiceId, bool bEnabled) => Change(practiceId, account => account.NewPortal = bEnabled);
    }
}
