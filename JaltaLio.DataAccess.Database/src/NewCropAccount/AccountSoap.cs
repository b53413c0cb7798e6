using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;
namespace JaltaLio.DataAccess.Database.NewCropAccount
{
[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices", ConfigurationName="NewCropAccount.AccountSoap")]
public interface AccountSoap
{
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PartnerAccountCreate", ReplyAction="*")]
    [XmlSerializerFormatAttribute(SupportFaults=true)]
    Result PartnerAccountCreate(Credentials credentials, AccountRequest accountRequest, string accountName);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PartnerAccountCreate", ReplyAction="*")]
    System.Threading.Tasks.Task<Result> PartnerAccountCreateAsync(Credentials credentials, AccountRequest accountRequest, string accountName);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PartnerAccountFeatureStatusUpdate", ReplyAction="*")]
    [XmlSerializerFormatAttribute(SupportFaults=true)]
    Result PartnerAccountFeatureStatusUpdate(Credentials credentials, AccountRequest accountRequest, PartnerAccountDetail partnerAccountDetail);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PartnerAccountFeatureStatusUpdate", ReplyAction="*")]
    System.Threading.Tasks.Task<Result> PartnerAccountFeatureStatusUpdateAsync(Credentials credentials, AccountRequest accountRequest, PartnerAccountDetail partnerAccountDetail);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PartnerAccountStatus", ReplyAction="*")]
    [XmlSerializerFormatAttribute(SupportFaults=true)]
    PartnerAccountDetailResult PartnerAccountStatus(Credentials credentials, AccountRequest accountRequest);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PartnerAccountStatus", ReplyAction="*")]
    System.Threading.Tasks.Task<PartnerAccountDetailResult> PartnerAccountStatusAsync(Credentials credentials, AccountRequest accountRequest);
}
[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum StatusType
{
    Unknown,

    OK,

    Fail,

    NotFound,
}
}
