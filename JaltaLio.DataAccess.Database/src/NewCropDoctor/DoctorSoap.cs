using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;

namespace JaltaLio.DataAccess.Database.NewCropDoctor
{
[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices", ConfigurationName="NewCropDoctor.DoctorSoap")]
public interface DoctorSoap
{
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterLicensedPrescriber", ReplyAction="*")]
    [XmlSerializerFormatAttribute(SupportFaults=true)]
    RegisterPrescriberDetailResult RegisterLicensedPrescriber(Credentials credentials, AccountRequest accountRequest, string xmlIn);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterLicensedPrescriber", ReplyAction="*")]
    System.Threading.Tasks.Task<RegisterPrescriberDetailResult> RegisterLicensedPrescriberAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterLicensedPrescriberIdentifier", ReplyAction="*")]
    [XmlSerializerFormatAttribute(SupportFaults=true)]
    Result RegisterLicensedPrescriberIdentifier(Credentials credentials, AccountRequest accountRequest, string identifier, string identifierType, string status, string expirationDate);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterLicensedPrescriberIdentifier", ReplyAction="*")]
    System.Threading.Tasks.Task<Result> RegisterLicensedPrescriberIdentifierAsync(Credentials credentials, AccountRequest accountRequest, string identifier, string identifierType, string status, string expirationDate);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/LicensedPrescriberStatus", ReplyAction="*")]
    [XmlSerializerFormatAttribute(SupportFaults=true)]
    RegisterPrescriberDetailResult LicensedPrescriberStatus(Credentials credentials, AccountRequest accountRequest, string licensedPrescriberID, string locationID);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/LicensedPrescriberStatus", ReplyAction="*")]
    System.Threading.Tasks.Task<RegisterPrescriberDetailResult> LicensedPrescriberStatusAsync(Credentials credentials, AccountRequest accountRequest, string licensedPrescriberID, string locationID);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/AllLicensedPrescribersStatus", ReplyAction="*")]
    [XmlSerializerFormatAttribute(SupportFaults=true)]
    RegisterPrescriberDetailResult AllLicensedPrescribersStatus(Credentials credentials, AccountRequest accountRequest);
    
    [OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/AllLicensedPrescribersStatus", ReplyAction="*")]
    System.Threading.Tasks.Task<RegisterPrescriberDetailResult> AllLicensedPrescribersStatusAsync(Credentials credentials, AccountRequest accountRequest);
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
