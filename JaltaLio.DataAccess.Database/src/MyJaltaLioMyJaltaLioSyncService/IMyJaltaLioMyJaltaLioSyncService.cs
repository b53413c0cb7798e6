namespace JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MyJaltaLioMyJaltaLioSyncService.IMyJaltaLioMyJaltaLioSyncService")]
    public interface IMyJaltaLioMyJaltaLioSyncService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPracticeMemberId", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPracticeMemberIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPracticeMemberIdArgumentFaultF" +
            "ault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPracticeMemberIdUnexpecte" +
            "dFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        int GetPracticeMemberId(string strUserName, string strPassword, string strMembershipUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPracticeMemberId", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPracticeMemberIdResponse")]
        System.Threading.Tasks.Task<int> GetPracticeMemberIdAsync(string strUserName, string strPassword, string strMembershipUserName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferringDoctors", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferringDoctorsRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferringDoctorsArgumentFau" +
            "ltFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferringDoctorsUnexpec" +
            "tedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateReferringDoctors(int practiceId, ReferringDoctor[] refDoctors);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferringDoctors", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferringDoctorsRespon" +
            "se")]
        System.Threading.Tasks.Task UpdateReferringDoctorsAsync(int practiceId, ReferringDoctor[] refDoctors);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSources", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourcesRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourcesArgumentFa" +
            "ultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourcesUnexpe" +
            "ctedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateReferralSources(int practiceId, ReferralSource[] refSources);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSources", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourcesRespo" +
            "nse")]
        System.Threading.Tasks.Task UpdateReferralSourcesAsync(int practiceId, ReferralSource[] refSources);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourceItems", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourceIte" +
            "msResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourceItemsArg" +
            "umentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourceItemsUne" +
            "xpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateReferralSourceItems(int practiceId, ReferralSourceItem[] refSourceItems);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourceItems", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateReferralSourceIte" +
            "msResponse")]
        System.Threading.Tasks.Task UpdateReferralSourceItemsAsync(int practiceId, ReferralSourceItem[] refSourceItems);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateInsurancePlans", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateInsurancePlansRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateInsurancePlansArgumentFa" +
            "ultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateInsurancePlansUnexpe" +
            "ctedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateInsurancePlans(int practiceId, InsurancePlan[] insurancePlans);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateInsurancePlans", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateInsurancePlansRespo" +
            "nse")]
        System.Threading.Tasks.Task UpdateInsurancePlansAsync(int practiceId, InsurancePlan[] insurancePlans);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateConsent", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateConsentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateConsentArgumentFaultF" +
            "ault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateConsentUnexpecte" +
            "dFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        string UpdateConsent(int practiceId, ConsentDocument document);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateConsent", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateConsentResponse")]
        System.Threading.Tasks.Task<string> UpdateConsentAsync(int practiceId, ConsentDocument document);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableConsentsNotIn", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableConsentsNotInRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableConsentsNotInArgumentFa" +
            "ultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableConsentsNotInUnexpec" +
            "tedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void DisableConsentsNotIn(int practiceId, int[] consentIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableConsentsNotIn", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableConsentsNotInRespons" +
            "e")]
        System.Threading.Tasks.Task DisableConsentsNotInAsync(int practiceId, int[] consentIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateHtmlEmailTemplate", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateHtmlEmailTemplateRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateHtmlEmailTemplateArgu" +
            "mentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateHtmlEmailTemplateUnex" +
            "pectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        string UpdateHtmlEmailTemplate(int nTemplateType, int nPracticeId, string strTemplateData, int nJaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateHtmlEmailTemplate", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateHtmlEmailTemplateRe" +
            "sponse")]
        System.Threading.Tasks.Task<string> UpdateHtmlEmailTemplateAsync(int nTemplateType, int nPracticeId, string strTemplateData, int nJaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableHtmlEmailTemplatesByType", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableHtmlEmailT" +
            "emplatesByTypeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableHtmlEmailTemplatesB" +
            "yTypeArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableHtmlEmailTemplatesB" +
            "yTypeUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void DisableHtmlEmailTemplatesByType(int nPracticeId, int nTemplateType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableHtmlEmailTemplatesByType", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DisableHtmlEmailT" +
            "emplatesByTypeResponse")]
        System.Threading.Tasks.Task DisableHtmlEmailTemplatesByTypeAsync(int nPracticeId, int nTemplateType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientOnlineInformation", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientOnlineInforma" +
            "tionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientOnlineInformationA" +
            "rgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientOnlineInformationU" +
            "nexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        PatientOnlineInformation GetPatientOnlineInformation(int practiceId, int jaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientOnlineInformation", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientOnlineInforma" +
            "tionResponse")]
        System.Threading.Tasks.Task<PatientOnlineInformation> GetPatientOnlineInformationAsync(int practiceId, int jaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/ResetPatientPassword", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/ResetPatientPasswordResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/ResetPatientPasswordArgume" +
            "ntFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/ResetPatientPasswordUnexpe" +
            "ctedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        bool ResetPatientPassword(int practiceId, int jaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/ResetPatientPassword", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/ResetPatientPasswordResp" +
            "onse")]
        System.Threading.Tasks.Task<bool> ResetPatientPasswordAsync(int practiceId, int jaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/MergePatient", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/MergePatientResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/MergePatientArgumentFaultFa" +
            "ult", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/MergePatientUnexpectedFaultF" +
            "ault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        bool MergePatient(int practiceId, int jaltaLioId, int fromMyJaltaLioId, int toMyJaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/MergePatient", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/MergePatientResponse")]
        System.Threading.Tasks.Task<bool> MergePatientAsync(int practiceId, int jaltaLioId, int fromMyJaltaLioId, int toMyJaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetUpdates", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetUpdatesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetUpdatesArgumentFaultFaul" +
            "t", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetUpdatesUnexpectedFaultF" +
            "ault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        PatientSync[] GetUpdates(int nPracticeId, System.DateTime dtLastDownload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetUpdates", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetUpdatesResponse")]
        System.Threading.Tasks.Task<PatientSync[]> GetUpdatesAsync(int nPracticeId, System.DateTime dtLastDownload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientUpdates", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientUpdatesRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientUpdatesArgumentFa" +
            "ultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientUpdatesUnexpec" +
            "tedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        string GetPatientUpdates(int nPracticeId, int nJaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientUpdates", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/GetPatientUpdatesRespo" +
            "nse")]
        System.Threading.Tasks.Task<string> GetPatientUpdatesAsync(int nPracticeId, int nJaltaLioId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/SynchronizePatient", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/SynchronizePatientRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/SynchronizePatientArgumentF" +
            "aultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/SynchronizePatientUnexpec" +
            "tedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        SyncResponse SynchronizePatient(int nPracticeId, string strHL7Message);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/SynchronizePatient", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/SynchronizePatientRespon" +
            "se")]
        System.Threading.Tasks.Task<SyncResponse> SynchronizePatientAsync(int nPracticeId, string strHL7Message);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientSyncInfo", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientSyncInfoRes" +
            "ponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientSyncInfoArgume" +
            "ntFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientSyncInfoUnexpe" +
            "ctedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        bool UpdatePatientSyncInfo(int nPracticeId, int nPatientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientSyncInfo", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientSyncInfoRes" +
            "ponse")]
        System.Threading.Tasks.Task<bool> UpdatePatientSyncInfoAsync(int nPracticeId, int nPatientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientDoNotRequireEmailAuthenti" +
            "cation", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientDoNotRequireEmailAuthe" +
            "nticationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientDoNotRequireE" +
            "mailAuthenticationArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientDoNotRequireE" +
            "mailAuthenticationUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        bool UpdatePatientDoNotRequireEmailAuthentication(int nPracticeId, int nPatientId, bool bDoNotRequireEmailAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientDoNotRequireEmailAuthenti" +
            "cation", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientDoNotRequireEmailAuthe" +
            "nticationResponse")]
        System.Threading.Tasks.Task<bool> UpdatePatientDoNotRequireEmailAuthenticationAsync(int nPracticeId, int nPatientId, bool bDoNotRequireEmailAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateOccupations", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateOccupationsRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateOccupationsArgumentFau" +
            "ltFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateOccupationsUnexpect" +
            "edFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateOccupations(int nPracticeId, Occupation[] occupations);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateOccupations", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateOccupationsRespon" +
            "se")]
        System.Threading.Tasks.Task UpdateOccupationsAsync(int nPracticeId, Occupation[] occupations);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateMedicalConditions", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateMedicalConditionsR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateMedicalConditionsArgum" +
            "entFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateMedicalConditionsUnex" +
            "pectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateMedicalConditions(int nPracticeId, MedicalCondition[] medicalConditions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateMedicalConditions", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateMedicalConditionsR" +
            "esponse")]
        System.Threading.Tasks.Task UpdateMedicalConditionsAsync(int nPracticeId, MedicalCondition[] medicalConditions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateRegistrationFields", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateRegistrationFieldsR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateRegistrationFieldsArgum" +
            "entFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateRegistrationFieldsUnex" +
            "pectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateRegistrationFields(int nPracticeId, RegistrationField[] registrationFields);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateRegistrationFields", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateRegistrationFieldsR" +
            "esponse")]
        System.Threading.Tasks.Task UpdateRegistrationFieldsAsync(int nPracticeId, RegistrationField[] registrationFields);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateFamilyHistoryDescriptions", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateFamilyHistoryDe" +
            "scriptionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateFamilyHistoryDescriptio" +
            "nsArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateFamilyHistoryDescrip" +
            "tionsUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateFamilyHistoryDescriptions(int nPracticeId, FamilyHistoryDescription[] familyHistoryDescriptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateFamilyHistoryDescriptions", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateFamilyHistoryDe" +
            "scriptionsResponse")]
        System.Threading.Tasks.Task UpdateFamilyHistoryDescriptionsAsync(int nPracticeId, FamilyHistoryDescription[] familyHistoryDescriptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateSocialHistoryDescriptions", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateSocialHistoryDe" +
            "scriptionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateSocialHistoryDescriptio" +
            "nsArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateSocialHistoryDescrip" +
            "tionsUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateSocialHistoryDescriptions(int nPracticeId, SocialHistoryDescription[] socialHistoryDescriptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateSocialHistoryDescriptions", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateSocialHistoryDe" +
            "scriptionsResponse")]
        System.Threading.Tasks.Task UpdateSocialHistoryDescriptionsAsync(int nPracticeId, SocialHistoryDescription[] socialHistoryDescriptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientIsApproved", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientIsApproved" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientIsApprovedArgum" +
            "entFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientIsApprovedUnex" +
            "pectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdatePatientIsApproved(int practiceId, int jaltaLioId, bool bValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientIsApproved", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePatientIsApproved" +
            "Response")]
        System.Threading.Tasks.Task UpdatePatientIsApprovedAsync(int practiceId, int jaltaLioId, bool bValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DeletePatient", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DeletePatientResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DeletePatientArgumentFaultF" +
            "ault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DeletePatientUnexpecte" +
            "dFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void DeletePatient(int practiceId, int[] myJaltaLioIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DeletePatient", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/DeletePatientResponse")]
        System.Threading.Tasks.Task DeletePatientAsync(int practiceId, int[] myJaltaLioIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePracticeConfigRequired", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePracticeConfigRequi" +
            "redResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePracticeConfigRequire" +
            "dArgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePracticeConfigRequire" +
            "dUnexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdatePracticeConfigRequired(int practiceId, int pnEnum, bool bValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePracticeConfigRequired", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdatePracticeConfigRequi" +
            "redResponse")]
        System.Threading.Tasks.Task UpdatePracticeConfigRequiredAsync(int practiceId, int pnEnum, bool bValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateEnabledNewMyJaltaLio", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateEnabledNewMyJaltaLio" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(ArgumentFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateEnabledNewMyJaltaLioA" +
            "rgumentFaultFault", Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedFault), Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateEnabledNewMyJaltaLioU" +
            "nexpectedFaultFault", Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
        void UpdateEnabledNewMyJaltaLio(int practiceId, bool bEnabled);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateEnabledNewMyJaltaLio", ReplyAction="http://tempuri.org/IMyJaltaLioMyJaltaLioSyncService/UpdateEnabledNewMyJaltaLio" +
            "Response")]
        System.Threading.Tasks.Task UpdateEnabledNewMyJaltaLioAsync(int practiceId, bool bEnabled);
    }
}
