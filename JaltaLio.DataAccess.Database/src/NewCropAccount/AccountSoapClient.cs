/*
 * Wraps the account web service in a WCF ClientBase proxy and declares the XML-serialized
 * contracts that its calls exchange. Each method, synchronous or task-returning, passes its
 * arguments unchanged to the channel that ClientBase builds from the named endpoint configuration.
 * Binding, address and transport therefore come from configuration, not from this code. Every call
 * sends Credentials and an AccountRequest; PartnerAccountDetail carries a feature change out, and
 * Result brings back a status and a message.
 */
namespace JaltaLio.DataAccess.Database.NewCropAccount {
    using System.ServiceModel;
    using System.Threading.Tasks;


    /// <summary>
    /// Makes the debugger step over these one-line forwarding methods instead of into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class AccountSoapClient : System.ServiceModel.ClientBase<AccountSoap>, AccountSoap {

        /// <summary>
        /// The name must match an endpoint in the application's configuration; a name with no match
        /// fails when the client is constructed, not at the first call.
        /// </summary>
        public AccountSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public Result PartnerAccountCreate(Credentials credentials, AccountRequest accountRequest, string accountName) {
            // Service faults and transport errors come back as exceptions from this call, not as a
            // Fail status in the returned Result.
            return base.Channel.PartnerAccountCreate(credentials, accountRequest, accountName);
        }

        public System.Threading.Tasks.Task<Result> PartnerAccountCreateAsync(Credentials credentials, AccountRequest accountRequest, string accountName) {
            // The task is returned without awaiting, so its completion and any fault reach the
            // caller only through that task.
            return base.Channel.PartnerAccountCreateAsync(credentials, accountRequest, accountName);
        }

        public Result PartnerAccountFeatureStatusUpdate(Credentials credentials, AccountRequest accountRequest, PartnerAccountDetail partnerAccountDetail) {
            return base.Channel.PartnerAccountFeatureStatusUpdate(credentials, accountRequest, partnerAccountDetail);
        }

        public System.Threading.Tasks.Task<Result> PartnerAccountFeatureStatusUpdateAsync(Credentials credentials, AccountRequest accountRequest, PartnerAccountDetail partnerAccountDetail) {
            return base.Channel.PartnerAccountFeatureStatusUpdateAsync(credentials, accountRequest, partnerAccountDetail);
        }

        public PartnerAccountDetailResult PartnerAccountStatus(Credentials credentials, AccountRequest accountRequest) {
            // PartnerAccountDetailResult declares no members here, so a caller gets nothing
            // readable from it beyond the object itself.
            return base.Channel.PartnerAccountStatus(credentials, accountRequest);
        }

        public System.Threading.Tasks.Task<PartnerAccountDetailResult> PartnerAccountStatusAsync(Credentials credentials, AccountRequest accountRequest) {
            return base.Channel.PartnerAccountStatusAsync(credentials, accountRequest);
        }
    }

    // Data contracts of the account web service: the members the callers set and read.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class Credentials {
        /// <summary>
        /// The Order values fix the sequence of elements in the serialized XML, so reordering or
        /// renumbering them changes what goes over the wire.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string PartnerName { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Password { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class AccountRequest {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AccountId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SiteId { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class Result {
        /// <summary>
        /// Status is the service's verdict on the call; Message is free text that goes with it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public StatusType Status { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Message { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PartnerAccountDetail {
        /// <summary>
        /// Every PartnerAccountDetail field is a string, so FeatureExpirationDate travels as text
        /// and is neither parsed nor checked here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Feature { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string FeatureStatus { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string FeatureExpirationType { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string FeatureExpirationDate { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PartnerAccountDetailResult { }
}
