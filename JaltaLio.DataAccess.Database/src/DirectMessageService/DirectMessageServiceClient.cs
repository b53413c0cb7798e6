/*
 * Calls the direct message service over WCF. The client forwards each call unchanged to its
 * channel, and the data contract classes give the shapes the service sends back. A caller lists
 * the messages for an address with GetToAll, fetches one by id with Get and deletes it with
 * Remove.
 */
namespace JaltaLio.DataAccess.Database.DirectMessageService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Client of the direct message service: the operations the callers use. The address and the
    /// user name credentials are set by the caller from its settings.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class DirectMessageServiceClient : System.ServiceModel.ClientBase<IDirectMessageService>
    {
        /// <summary>
        /// Uses the endpoint for IDirectMessageService from the application configuration; the
        /// address and credentials must be changed before the first call opens the channel.
        /// </summary>
        public DirectMessageServiceClient()
        {
        }

        public DirectMessage[] GetToAll(string to)
        {
            return base.Channel.GetToAll(to);
        }

        public DirectMailMessage Get(int id)
        {
            return base.Channel.Get(id);
        }

        public void Remove(int id)
        {
            base.Channel.Remove(id);
        }
    }

    [DataContract(Name="DirectMessage", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
    public partial class DirectMessage
    {
        /// <summary>
        /// Members are matched on the wire by the contract's name, namespace and property names, so
        /// renaming any of them breaks the exchange.
        /// </summary>
        [DataMember] public int Id { get; set; }
        [DataMember] public string From { get; set; }
        [DataMember] public string To { get; set; }
        [DataMember] public System.DateTime MailDate { get; set; }
        [DataMember] public string Subject { get; set; }
        [DataMember] public string Body { get; set; }
        [DataMember] public int AttachmentCount { get; set; }
    }

    [DataContract(Name="DirectMailMessage", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
    public partial class DirectMailMessage
    {
        /// <summary>
        /// The whole message as raw bytes, with no parsing done here.
        /// </summary>
        [DataMember] public byte[] Mail { get; set; }
    }

    [DataContract(Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
    public partial class ArgumentFault
    {
        [DataMember] public string Message { get; set; }
    }

    [DataContract(Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
    public partial class UnexpectedFault
    {
        [DataMember] public string Message { get; set; }
    }
}
