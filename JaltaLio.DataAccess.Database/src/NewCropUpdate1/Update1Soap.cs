namespace JaltaLio.DataAccess.Database.NewCropUpdate1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices", ConfigurationName="NewCropUpdate1.Update1Soap")]
    public interface Update1Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyScriptReport", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetDailyScriptReport(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateCCYYMMDD, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyScriptReport", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetDailyScriptReportAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateCCYYMMDD, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyScriptReportV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetDailyScriptReportV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyScriptReportV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetDailyScriptReportV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyScriptReportV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetDailyScriptReportV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string prescriptionType, string prescriptionSubType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyScriptReportV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetDailyScriptReportV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string prescriptionType, string prescriptionSubType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GenerateMeaningfulUseUtilizationReport", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.ReportDetailResult GenerateMeaningfulUseUtilizationReport(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string licensedPrescriberId, string startDateCCYYMMDD, string endDateCCYYMMDD, int quarterNumber, string quarterYearCCYY, JaltaLio.DataAccess.Database.NewCropUpdate1.TimePeriodQueryType timePeriodQueryType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GenerateMeaningfulUseUtilizationReport", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.ReportDetailResult> GenerateMeaningfulUseUtilizationReportAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string licensedPrescriberId, string startDateCCYYMMDD, string endDateCCYYMMDD, int quarterNumber, string quarterYearCCYY, JaltaLio.DataAccess.Database.NewCropUpdate1.TimePeriodQueryType timePeriodQueryType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetMeaningfulUseUtilizationReport", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.ReportDownloadResult GetMeaningfulUseUtilizationReport(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string reportTransactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetMeaningfulUseUtilizationReport", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.ReportDownloadResult> GetMeaningfulUseUtilizationReportAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string reportTransactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyMeaningfulUseReport", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetDailyMeaningfulUseReport(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string reportDateCCYYMMDD, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDailyMeaningfulUseReport", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetDailyMeaningfulUseReportAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string reportDateCCYYMMDD, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetCompleteMedicationHistory", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetCompleteMedicationHistory(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateStartCCYYMMDD, string reportDateEndCCYYMMDD, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetCompleteMedicationHistory", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetCompleteMedicationHistoryAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string reportDateStartCCYYMMDD, string reportDateEndCCYYMMDD, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFullMedicationHistory4", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PatientDrugDetailResult4 GetPatientFullMedicationHistory4(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionHistoryRequest prescriptionHistoryRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string patientIdType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFullMedicationHistory4", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PatientDrugDetailResult4> GetPatientFullMedicationHistory4Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionHistoryRequest prescriptionHistoryRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string patientIdType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFullMedicationHistory5", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PatientDrugDetailResult5 GetPatientFullMedicationHistory5(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionHistoryRequest prescriptionHistoryRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string patientIdType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFullMedicationHistory5", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PatientDrugDetailResult5> GetPatientFullMedicationHistory5Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionHistoryRequest prescriptionHistoryRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string patientIdType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFullMedicationHistory6", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetPatientFullMedicationHistory6(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionHistoryRequest prescriptionHistoryRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string patientIdType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFullMedicationHistory6", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetPatientFullMedicationHistory6Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionHistoryRequest prescriptionHistoryRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string patientIdType, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientAllergyHistory2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PatientAllergyExtendedDetailResult GetPatientAllergyHistory2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientAllergyHistory2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PatientAllergyExtendedDetailResult> GetPatientAllergyHistory2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientAllergyHistoryV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetPatientAllergyHistoryV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientAllergyHistoryV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetPatientAllergyHistoryV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientAllergyHistoryV4", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PatientAllergyExtendedDetailV4Result GetPatientAllergyHistoryV4(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientAllergyHistoryV4", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PatientAllergyExtendedDetailV4Result> GetPatientAllergyHistoryV4Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFreeFormAllergyHistory", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PatientFreeFormAllergyExtendedDetailResult GetPatientFreeFormAllergyHistory(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPatientFreeFormAllergyHistory", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PatientFreeFormAllergyExtendedDetailResult> GetPatientFreeFormAllergyHistoryAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPrescriptionTransmissionStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.TransmissionSummaryResult GetPrescriptionTransmissionStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string prescriptionIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPrescriptionTransmissionStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.TransmissionSummaryResult> GetPrescriptionTransmissionStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string prescriptionIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPrescriptionTransmissionStatusByPatient", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.TransmissionSummaryResult GetPrescriptionTransmissionStatusByPatient(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string queryMode, string status, string subStatus, string archiveStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPrescriptionTransmissionStatusByPatient", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.TransmissionSummaryResult> GetPrescriptionTransmissionStatusByPatientAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string queryMode, string status, string subStatus, string archiveStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GenerateTestRenewalRequest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GenerateTestRenewalRequest(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn, bool createCurrentMedFromRxInfo, string originalPrescriptionFillDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GenerateTestRenewalRequest", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GenerateTestRenewalRequestAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn, bool createCurrentMedFromRxInfo, string originalPrescriptionFillDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequests", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalSummaryResult GetAllRenewalRequests(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequests", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalSummaryResult> GetAllRenewalRequestsAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalSummaryResultV2 GetAllRenewalRequestsV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalSummaryResultV2> GetAllRenewalRequestsV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalSummaryResultV2 GetAllRenewalRequestsV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalSummaryResultV2> GetAllRenewalRequestsV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsDetailV4", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalListDetailResultV4 GetAllRenewalRequestsDetailV4(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsDetailV4", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalListDetailResultV4> GetAllRenewalRequestsDetailV4Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsSummaryV4", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalListSummaryResultV4 GetAllRenewalRequestsSummaryV4(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRenewalRequestsSummaryV4", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalListSummaryResultV4> GetAllRenewalRequestsSummaryV4Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalRequestDetail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalDetailResult GetRenewalRequestDetail(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalRequestDetail", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalDetailResult> GetRenewalRequestDetailAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalRequestDetailV4", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalDetailResultV4 GetRenewalRequestDetailV4(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalRequestDetailV4", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalDetailResultV4> GetRenewalRequestDetailV4Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalRequestDetailV5", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalDetailResultV5 GetRenewalRequestDetailV5(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalRequestDetailV5", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalDetailResultV5> GetRenewalRequestDetailV5Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ProcessRenewalRequest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result ProcessRenewalRequest(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ProcessRenewalRequest", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> ProcessRenewalRequestAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalResponseTransmissionStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalResponseDetailResult GetRenewalResponseTransmissionStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalResponseTransmissionStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RenewalResponseDetailResult> GetRenewalResponseTransmissionStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalResponseStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetRenewalResponseStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalResponseStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetRenewalResponseStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string renewalRequestIdentifier, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/FormularyAlternativesWithDrugInfo2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DrugFormularyDetailResult FormularyAlternativesWithDrugInfo2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugConcept, string drugConceptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/FormularyAlternativesWithDrugInfo2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DrugFormularyDetailResult> FormularyAlternativesWithDrugInfo2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugConcept, string drugConceptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendMissingHealthplanInformation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result SendMissingHealthplanInformation(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string healthplanName, string healthplanId, string healthplanAddress1, string healthplanAddress2, string healthplanCity, string healthplanStateCode, string healthplanZip, string healthplanZip4, string healthplanPhoneNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendMissingHealthplanInformation", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> SendMissingHealthplanInformationAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string healthplanName, string healthplanId, string healthplanAddress1, string healthplanAddress2, string healthplanCity, string healthplanStateCode, string healthplanZip, string healthplanZip4, string healthplanPhoneNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMDrugHistoryV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DrugHistoryDetailResult GetPBMDrugHistoryV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMDrugHistoryV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DrugHistoryDetailResult> GetPBMDrugHistoryV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMDrugHistoryV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DrugHistoryDetailV3Result GetPBMDrugHistoryV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMDrugHistoryV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DrugHistoryDetailV3Result> GetPBMDrugHistoryV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetMostRecentDownloadUrl", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DownloadDetailResult GetMostRecentDownloadUrl(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, int desiredData);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetMostRecentDownloadUrl", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DownloadDetailResult> GetMostRecentDownloadUrlAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, int desiredData);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugDiseaseInteraction", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DrugDiseaseDetailResult DrugDiseaseInteraction(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugDiseaseInteraction", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DrugDiseaseDetailResult> DrugDiseaseInteractionAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugDiseaseInteractionV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DrugDiseaseDetailResultV2 DrugDiseaseInteractionV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugDiseaseInteractionV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DrugDiseaseDetailResultV2> DrugDiseaseInteractionV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PharmacySearchV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV2 PharmacySearchV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PharmacySearchV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV2> PharmacySearchV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PharmacySearchV4", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV4 PharmacySearchV4(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PharmacySearchV4", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV4> PharmacySearchV4Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PharmacySearchV5", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV5 PharmacySearchV5(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/PharmacySearchV5", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV5> PharmacySearchV5Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetLocationPharmacies", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV4 GetLocationPharmacies(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetLocationPharmacies", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PharmacyDetailResultV4> GetLocationPharmaciesAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugSearchWithFormularyWithFavoritesV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DrugFormularyFavoriteDetailResult DrugSearchWithFormularyWithFavoritesV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugName, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugSearchWithFormularyWithFavoritesV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DrugFormularyFavoriteDetailResult> DrugSearchWithFormularyWithFavoritesV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugName, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugSearchWithFormularyWithFavoritesV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result DrugSearchWithFormularyWithFavoritesV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanId, string healthplanTypeId, string eligibilityIndex, string drugName, string drugTypeId, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId, string includeCopay, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugSearchWithFormularyWithFavoritesV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> DrugSearchWithFormularyWithFavoritesV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanId, string healthplanTypeId, string eligibilityIndex, string drugName, string drugTypeId, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId, string includeCopay, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/HealthplanSearchV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.HealthplanDetailResult HealthplanSearchV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string healthplan, string state, string searchType, string resultOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/HealthplanSearchV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.HealthplanDetailResult> HealthplanSearchV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string healthplan, string state, string searchType, string resultOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/FormularyCoverageV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.FormularyCoverageDetailResultV3 FormularyCoverageV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string[] drugConcept, string drugConceptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/FormularyCoverageV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.FormularyCoverageDetailResultV3> FormularyCoverageV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string[] drugConcept, string drugConceptType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ReportPrescribingCount", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result ReportPrescribingCount(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string reportType, string reportStartDate, string reportEndDate, string prescriptionType, string prescriptionCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ReportPrescribingCount", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> ReportPrescribingCountAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string reportType, string reportStartDate, string reportEndDate, string prescriptionType, string prescriptionCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetCounselingMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CounselingMessageDetailResult GetCounselingMessages(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetCounselingMessages", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CounselingMessageDetailResult> GetCounselingMessagesAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetSideEffects", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetSideEffects(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType, string diseaseDescriptionType, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetSideEffects", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetSideEffectsAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType, string diseaseDescriptionType, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAccountStatusV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.AccountStatusDetailV2Result GetAccountStatusV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string userType, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAccountStatusV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.AccountStatusDetailV2Result> GetAccountStatusV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string userType, string userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAccountStatusDetail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetAccountStatusDetail(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string statusSectionType, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAccountStatusDetail", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetAccountStatusDetailAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, string statusSectionType, string includeSchema, string sortOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMEligibilityV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.EligibilityDetailResult GetPBMEligibilityV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMEligibilityV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.EligibilityDetailResult> GetPBMEligibilityV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMEligibilityV3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.EligibilityDetailResultV3 GetPBMEligibilityV3(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPBMEligibilityV3", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.EligibilityDetailResultV3> GetPBMEligibilityV3Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPrescriptionTransmissionStatusV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.TransmissionSummaryResult GetPrescriptionTransmissionStatusV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionTransmissionQueryType queryType, string queryId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetPrescriptionTransmissionStatusV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.TransmissionSummaryResult> GetPrescriptionTransmissionStatusV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, JaltaLio.DataAccess.Database.NewCropUpdate1.PrescriptionTransmissionQueryType queryType, string queryId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetSubmittedMessageTransactionStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.MessageTransactionStatusResult GetSubmittedMessageTransactionStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string messageTransactionId, string messageTransactionSource);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetSubmittedMessageTransactionStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.MessageTransactionStatusResult> GetSubmittedMessageTransactionStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string messageTransactionId, string messageTransactionSource);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugAllergyInteractionV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DrugAllergyDetailResultV2 DrugAllergyInteractionV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] allergies, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DrugAllergyInteractionV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DrugAllergyDetailResultV2> DrugAllergyInteractionV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] allergies, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ResolveFailedPrescriptionTransmission", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result ResolveFailedPrescriptionTransmission(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string prescriptionType, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ResolveFailedPrescriptionTransmission", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> ResolveFailedPrescriptionTransmissionAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string prescriptionType, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetMeaningfulUsePatientEncounterInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result GetMeaningfulUsePatientEncounterInfo(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string encounterId, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetMeaningfulUsePatientEncounterInfo", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> GetMeaningfulUsePatientEncounterInfoAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string encounterId, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DoseCheck", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result DoseCheck(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string drugId, string drugTypeId, string birthDateCCYYMMDD, string gender, string diagnosis, string doseType, string dose, string doseUOM, string weightInKg, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DoseCheck", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> DoseCheckAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string drugId, string drugTypeId, string birthDateCCYYMMDD, string gender, string diagnosis, string doseType, string dose, string doseUOM, string weightInKg, string includeSchema);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendToRegistry", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RegistryDetailResult SendToRegistry(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendToRegistry", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RegistryDetailResult> SendToRegistryAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterLicensedPrescriberV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RegisterPrescriberDetailV2Result RegisterLicensedPrescriberV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterLicensedPrescriberV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RegisterPrescriberDetailV2Result> RegisterLicensedPrescriberV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/LicensedPrescriberStatusV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RegisterPrescriberDetailV2Result LicensedPrescriberStatusV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string licensedPrescriberId, string locationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/LicensedPrescriberStatusV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RegisterPrescriberDetailV2Result> LicensedPrescriberStatusV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string licensedPrescriberId, string locationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterOrganization", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result RegisterOrganization(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RegisterOrganization", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> RegisterOrganizationAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreatePatientPortalLogin", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result CreatePatientPortalLogin(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn, string portalUserType, string emailAddress, string password, string agentName, string oneTimePassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreatePatientPortalLogin", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> CreatePatientPortalLoginAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn, string portalUserType, string emailAddress, string password, string agentName, string oneTimePassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxBatchStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchPrescriptionResult GetRxBatchStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxBatchStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchPrescriptionResult> GetRxBatchStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDigitalSigningBatchStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningBatchResult GetDigitalSigningBatchStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDigitalSigningBatchStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningBatchResult> GetDigitalSigningBatchStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDigitallySignedMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningBatchResult GetDigitallySignedMessage(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string externalDigitalSigningMessageId, JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningReturnDetail digitalSigningReturnDetail);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetDigitallySignedMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningBatchResult> GetDigitallySignedMessageAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string externalDigitalSigningMessageId, JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningReturnDetail digitalSigningReturnDetail);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateRxBatch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchPrescriptionResult CreateRxBatch(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateRxBatch", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchPrescriptionResult> CreateRxBatchAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateDigitalSigningBatch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningBatchResult CreateDigitalSigningBatch(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateDigitalSigningBatch", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DigitalSigningBatchResult> CreateDigitalSigningBatchAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateRenewalBatch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchRenewalResult CreateRenewalBatch(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateRenewalBatch", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchRenewalResult> CreateRenewalBatchAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalBatchStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchRenewalResult GetRenewalBatchStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalBatchStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchRenewalResult> GetRenewalBatchStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalBatchStatusV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchRenewalResultV2 GetRenewalBatchStatusV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRenewalBatchStatusV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchRenewalResultV2> GetRenewalBatchStatusV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxBatch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result CompleteRxBatch(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxBatch", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> CompleteRxBatchAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxBatchV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult CompleteRxBatchV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxBatchV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult> CompleteRxBatchV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteDigitalSigningBatch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result CompleteDigitalSigningBatch(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteDigitalSigningBatch", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> CompleteDigitalSigningBatchAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteDigitalSigningBatchV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult CompleteDigitalSigningBatchV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatus, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteDigitalSigningBatchV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult> CompleteDigitalSigningBatchV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatus, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRenewalBatch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result CompleteRenewalBatch(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRenewalBatch", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> CompleteRenewalBatchAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRenewalBatchV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult CompleteRenewalBatchV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRenewalBatchV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult> CompleteRenewalBatchV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn, JaltaLio.DataAccess.Database.NewCropUpdate1.RxBatchCompletionStatusType rxBatchCompletionStatusType, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DuplicateDrugTherapy", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.DuplicateDrugTherapyResult DuplicateDrugTherapy(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] currentMedications, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/DuplicateDrugTherapy", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.DuplicateDrugTherapyResult> DuplicateDrugTherapyAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester, string[] currentMedications, string[] proposedMedications, string drugStandardType);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendCancelRxForNewRx", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.SendCancelRxResult SendCancelRxForNewRx(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendCancelRxForNewRx", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.SendCancelRxResult> SendCancelRxForNewRxAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendCancelRxForRenewalResponse", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.SendCancelRxResult SendCancelRxForRenewalResponse(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendCancelRxForRenewalResponse", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.SendCancelRxResult> SendCancelRxForRenewalResponseAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CheckCancelRxStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CheckCancelRxStatusResult CheckCancelRxStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CheckCancelRxStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CheckCancelRxStatusResult> CheckCancelRxStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CheckCancelRxStatusV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CheckCancelRxStatusV2Result CheckCancelRxStatusV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CheckCancelRxStatusV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CheckCancelRxStatusV2Result> CheckCancelRxStatusV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ConfirmCancelRx", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result ConfirmCancelRx(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ConfirmCancelRx", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> ConfirmCancelRxAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRxFillsSummary", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxFillSummaryResult GetAllRxFillsSummary(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType startDateTime, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType endDateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRxFillsSummary", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxFillSummaryResult> GetAllRxFillsSummaryAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType startDateTime, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType endDateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxFillDetail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxFillDetailResult GetRxFillDetail(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxFillGuid, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxFillDetail", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxFillDetailResult> GetRxFillDetailAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxFillGuid, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ConfirmRxFillReceipt", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result ConfirmRxFillReceipt(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId, JaltaLio.DataAccess.Database.NewCropUpdate1.NcpdpStatusEnum ncpdpStatus, string note);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ConfirmRxFillReceipt", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> ConfirmRxFillReceiptAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId, JaltaLio.DataAccess.Database.NewCropUpdate1.NcpdpStatusEnum ncpdpStatus, string note);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRxChangesSummary", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxChangesSummaryResult GetAllRxChangesSummary(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType startDateTime, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType endDateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetAllRxChangesSummary", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxChangesSummaryResult> GetAllRxChangesSummaryAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string locationId, string licensedPrescriberId, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType startDateTime, JaltaLio.DataAccess.Database.NewCropUpdate1.DateTimeCompositeType endDateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxChangeDetail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxChangeDetailResult GetRxChangeDetail(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxChangeGuid, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxChangeDetail", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxChangeDetailResult> GetRxChangeDetailAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxChangeGuid, string returnEncodedMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ConfirmRxChangeReceipt", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result ConfirmRxChangeReceipt(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId, JaltaLio.DataAccess.Database.NewCropUpdate1.NcpdpStatusEnum ncpdpStatus, string note);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/ConfirmRxChangeReceipt", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> ConfirmRxChangeReceiptAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string transactionId, JaltaLio.DataAccess.Database.NewCropUpdate1.NcpdpStatusEnum ncpdpStatus, string note);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendRxChangeDenyResponse", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RxChangeDeliveryStatusResult SendRxChangeDenyResponse(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/SendRxChangeDenyResponse", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RxChangeDeliveryStatusResult> SendRxChangeDenyResponseAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateRxChangeApprovalResponse", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CreateRxChangeApprovalResponseResult CreateRxChangeApprovalResponse(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CreateRxChangeApprovalResponse", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CreateRxChangeApprovalResponseResult> CreateRxChangeApprovalResponseAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string xmlIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxChangeApproval", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result CompleteRxChangeApproval(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxChangeApproval", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> CompleteRxChangeApprovalAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxChangeApprovalV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult CompleteRxChangeApprovalV2(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuid, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CompleteRxChangeApprovalV2", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.CompleteBatchResult> CompleteRxChangeApprovalV2Async(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuid, JaltaLio.DataAccess.Database.NewCropUpdate1.TwoFactorAuthentication twoFactorAuthentication);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RollbackRxChangeApproval", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.Result RollbackRxChangeApproval(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxChangeGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/RollbackRxChangeApproval", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.Result> RollbackRxChangeApprovalAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxChangeGuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxChangeStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxChangeStatusResult GetRxChangeStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetRxChangeStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.GetRxChangeStatusResult> GetRxChangeStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxBatchTransactionGuidIn);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CheckRxChangeDeliveryStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.RxChangeDeliveryStatusResult CheckRxChangeDeliveryStatus(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxChangeTransactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/CheckRxChangeDeliveryStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.RxChangeDeliveryStatusResult> CheckRxChangeDeliveryStatusAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string rxChangeTransactionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetStateDrugScheduleOverrides", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.StateDrugScheduleOverridesResult GetStateDrugScheduleOverrides(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string sourceStateAbbreviation, JaltaLio.DataAccess.Database.NewCropUpdate1.DrugScheduleDestinationValueType destinationValueType, string destinationValue, JaltaLio.DataAccess.Database.NewCropUpdate1.DrugScheduleDrugConceptType drugConceptType, string drugConcept);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetStateDrugScheduleOverrides", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.StateDrugScheduleOverridesResult> GetStateDrugScheduleOverridesAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, string sourceStateAbbreviation, JaltaLio.DataAccess.Database.NewCropUpdate1.DrugScheduleDestinationValueType destinationValueType, string destinationValue, JaltaLio.DataAccess.Database.NewCropUpdate1.DrugScheduleDrugConceptType drugConceptType, string drugConcept);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetLastPDMPReviewDateByPatient", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        JaltaLio.DataAccess.Database.NewCropUpdate1.PDMPReviewDateByPatientDetailResult GetLastPDMPReviewDateByPatient(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://secure.newcropaccounts.com/V7/webservices/GetLastPDMPReviewDateByPatient", ReplyAction="*")]
        System.Threading.Tasks.Task<JaltaLio.DataAccess.Database.NewCropUpdate1.PDMPReviewDateByPatientDetailResult> GetLastPDMPReviewDateByPatientAsync(JaltaLio.DataAccess.Database.NewCropUpdate1.Credentials credentials, JaltaLio.DataAccess.Database.NewCropUpdate1.AccountRequest accountRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientRequest patientRequest, JaltaLio.DataAccess.Database.NewCropUpdate1.PatientInformationRequester patientInformationRequester);
    }
}
