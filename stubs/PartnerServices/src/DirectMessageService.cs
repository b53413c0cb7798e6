// Stands for the cloud's Direct secure messaging service (its address is the practice's JaltaLioCloud row's
// DirectMessageServiceUrl): a SOAP service (a ServiceHost, BasicHttpBinding) for the contract that JaltaLio.DataAccess.Database's client names,
// keeping the mail that the Direct network delivers (ids are never given twice) (Deliver here, or Send) in the mailbox of each address it is sent
// to: the messages to an address (GetToAll) or from one (GetFromAll), each with its sender, addressee, date, subject,
// text and number of attachments read from the mail (MimeKit); a message's mail (Get) and its removal (Remove). An id
// that is not there is answered with an ArgumentFault. The mailboxes are <folder>/messages.json (setting
// DirectMessageServiceFolder, else <temp>/jaltalio-stubs/directmessageservice).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;

namespace PartnerServices
{
    [DataContract(Name = "DirectMessage", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
    public class DirectMessage
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string From { get; set; }
        [DataMember] public string To { get; set; }
        [DataMember] public DateTime MailDate { get; set; }
        [DataMember] public string Subject { get; set; }
        [DataMember] public string Body { get; set; }
        [DataMember] public int AttachmentCount { get; set; }
    }

    [DataContract(Name = "DirectMailMessage", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
    public class DirectMailMessage
    {
        [DataMember] public byte[] Mail { get; set; }
    }

    [DataContract(Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
    public class DirectArgumentFault
    {
        [DataMember] public string Message { get; set; }
    }

    [ServiceContract(Name = "IDirectMessageService", Namespace = "http://tempuri.org/")]
    public interface IDirectMessageService
    {
        [OperationContract]
        [FaultContract(typeof(DirectArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
        int Send(DirectMailMessage directMail);

        [OperationContract]
        [FaultContract(typeof(DirectArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
        DirectMessage[] GetToAll(string to);

        [OperationContract]
        [FaultContract(typeof(DirectArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
        DirectMessage[] GetFromAll(string from);

        [OperationContract]
        [FaultContract(typeof(DirectArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
        DirectMailMessage Get(int id);

        [OperationContract]
        [FaultContract(typeof(DirectArgumentFault), Name = "ArgumentFault", Namespace = "http://schemas.datacontract.org/2004/07/DirectMessageService")]
        void Remove(int id);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    public sealed class DirectMessageService : IDirectMessageService, IDisposable
    {
        class Stored
        {
            public DirectMessage Header;
            public byte[] Mail;
        }

        class Mailboxes
        {
            public int LastId;
            public List<Stored> Messages = new List<Stored>();
        }

        readonly ServiceHost host;
        readonly string file;

        /// <summary>The SOAP address it serves.</summary>
        public Uri Address { get; }

        /// <summary>Serves on 127.0.0.1 at the port given.</summary>
        public DirectMessageService(int port)
        {
            var folder = ConfigurationManager.AppSettings["DirectMessageServiceFolder"] ?? Environment.GetEnvironmentVariable("DirectMessageServiceFolder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "directmessageservice");
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "messages.json");
            Address = new Uri("http://127.0.0.1:" + port + "/DirectMessageService.svc");
            host = new ServiceHost(this, Address);
            host.AddServiceEndpoint(typeof(IDirectMessageService), new BasicHttpBinding { MaxReceivedMessageSize = 64 * 1024 * 1024 }, "");
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
        }

        Mailboxes Load() => File.Exists(file) ? JsonConvert.DeserializeObject<Mailboxes>(File.ReadAllText(file)) : new Mailboxes();

        void Save(Mailboxes mailboxes) => File.WriteAllText(file, JsonConvert.SerializeObject(mailboxes, Formatting.Indented));

        static FaultException<DirectArgumentFault> Fault(string message) => new FaultException<DirectArgumentFault>(new DirectArgumentFault { Message = message }, message);

        /// <summary>A mail that the Direct network delivers: kept once for each of its addressees. Returns the id of the first.</summary>
        public int Deliver(byte[] mail)
        {
            MimeKit.MimeMessage message;
            using (var stream = new MemoryStream(mail)) message = MimeKit.MimeMessage.Load(stream);
            var to = message.To.Mailboxes.Select(m => m.Address).ToList();
            if (to.Count == 0) throw Fault("The mail names no addressee");
            lock (this)
            {
                var mailboxes = Load();
                var first = 0;
                foreach (var address in to)
                {
                    // Ids are never given twice, removed messages' included.
                    var id = ++mailboxes.LastId;
                    if (first == 0) first = id;
                    mailboxes.Messages.Add(new Stored
                    {
                        Header = new DirectMessage
                        {
                            Id = id, From = message.From.Mailboxes.FirstOrDefault()?.Address ?? "", To = address, MailDate = message.Date.LocalDateTime, Subject = message.Subject ?? "",
                            Body = message.TextBody ?? "", AttachmentCount = message.Attachments.Count()
                        },
                        Mail = mail
                    });
                }
                Save(mailboxes);
                return first;
            }
        }

        public int Send(DirectMailMessage directMail) => Deliver(directMail?.Mail ?? throw Fault("No mail"));

        public DirectMessage[] GetToAll(string to)
        {
            lock (this) return Load().Messages.Where(m => String.Equals(m.Header.To, to, StringComparison.OrdinalIgnoreCase)).Select(m => m.Header).ToArray();
        }

        public DirectMessage[] GetFromAll(string from)
        {
            lock (this) return Load().Messages.Where(m => String.Equals(m.Header.From, from, StringComparison.OrdinalIgnoreCase)).Select(m => m.Header).ToArray();
        }

        public DirectMailMessage Get(int id)
        {
            lock (this)
            {
                var stored = Load().Messages.FirstOrDefault(m => m.Header.Id == id) ?? throw Fault("There is no message " + id);
                return new DirectMailMessage { Mail = stored.Mail };
            }
        }

        public void Remove(int id)
        {
            lock (this)
            {
                var mailboxes = Load();
                if (mailboxes.Messages.RemoveAll(m => m.Header.Id == id) == 0) throw Fault("There is no message " + id);
                Save(mailboxes);
            }
        }
    }
}
