namespace JaltaLio.DataAccess.Database.DirectMessageService
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DirectMessageService.IDirectMessageService")]
    public interface IDirectMessageService
    {
    
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/Send", ReplyAction="http://tempuri.org/IDirectMessageService/SendResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.ArgumentFault), Action="http://tempuri.org/IDirectMessageService/SendArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.UnexpectedFault), Action="http://tempuri.org/IDirectMessageService/SendUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        int Send(DirectMailMessage directMail);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/Send", ReplyAction="http://tempuri.org/IDirectMessageService/SendResponse")]
        System.Threading.Tasks.Task<int> SendAsync(DirectMailMessage directMail);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/GetToAll", ReplyAction="http://tempuri.org/IDirectMessageService/GetToAllResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.UnexpectedFault), Action="http://tempuri.org/IDirectMessageService/GetToAllUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.ArgumentFault), Action="http://tempuri.org/IDirectMessageService/GetToAllArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        DirectMessage[] GetToAll(string to);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/GetToAll", ReplyAction="http://tempuri.org/IDirectMessageService/GetToAllResponse")]
        System.Threading.Tasks.Task<DirectMessage[]> GetToAllAsync(string to);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/GetFromAll", ReplyAction="http://tempuri.org/IDirectMessageService/GetFromAllResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.UnexpectedFault), Action="http://tempuri.org/IDirectMessageService/GetFromAllUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.ArgumentFault), Action="http://tempuri.org/IDirectMessageService/GetFromAllArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        DirectMessage[] GetFromAll(string from);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/GetFromAll", ReplyAction="http://tempuri.org/IDirectMessageService/GetFromAllResponse")]
        System.Threading.Tasks.Task<DirectMessage[]> GetFromAllAsync(string from);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/Get", ReplyAction="http://tempuri.org/IDirectMessageService/GetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.ArgumentFault), Action="http://tempuri.org/IDirectMessageService/GetArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.UnexpectedFault), Action="http://tempuri.org/IDirectMessageService/GetUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        DirectMailMessage Get(int id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/Get", ReplyAction="http://tempuri.org/IDirectMessageService/GetResponse")]
        System.Threading.Tasks.Task<DirectMailMessage> GetAsync(int id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/Remove", ReplyAction="http://tempuri.org/IDirectMessageService/RemoveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.ArgumentFault), Action="http://tempuri.org/IDirectMessageService/RemoveArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(DirectMessageService.UnexpectedFault), Action="http://tempuri.org/IDirectMessageService/RemoveUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/DirectMessageService")]
        void Remove(int id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDirectMessageService/Remove", ReplyAction="http://tempuri.org/IDirectMessageService/RemoveResponse")]
        System.Threading.Tasks.Task RemoveAsync(int id);
    }

}
