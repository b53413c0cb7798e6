namespace JaltaLio.DataAccess.Database.NewCropUpdate1 {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Update1SoapClient : System.ServiceModel.ClientBase<Update1Soap>, Update1Soap {
        
        public Update1SoapClient() {
        }
        
        public Update1SoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Update1SoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Update1SoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Update1SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Result GetDailyScriptReport(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, string includeSchema, string sortOrder) {
            return base.Channel.GetDailyScriptReport(credentials, accountRequest, reportDateCCYYMMDD, includeSchema, sortOrder);
        }
        
        public System.Threading.Tasks.Task<Result> GetDailyScriptReportAsync(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, string includeSchema, string sortOrder) {
            return base.Channel.GetDailyScriptReportAsync(credentials, accountRequest, reportDateCCYYMMDD, includeSchema, sortOrder);
        }
        
        public Result GetDailyScriptReportV2(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string includeSchema) {
            return base.Channel.GetDailyScriptReportV2(credentials, accountRequest, reportDateCCYYMMDD, startHour, endHour, status, transmissionType, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> GetDailyScriptReportV2Async(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string includeSchema) {
            return base.Channel.GetDailyScriptReportV2Async(credentials, accountRequest, reportDateCCYYMMDD, startHour, endHour, status, transmissionType, includeSchema);
        }
        
        public Result GetDailyScriptReportV3(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string prescriptionType, string prescriptionSubType, string includeSchema) {
            return base.Channel.GetDailyScriptReportV3(credentials, accountRequest, reportDateCCYYMMDD, startHour, endHour, status, transmissionType, prescriptionType, prescriptionSubType, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> GetDailyScriptReportV3Async(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string prescriptionType, string prescriptionSubType, string includeSchema) {
            return base.Channel.GetDailyScriptReportV3Async(credentials, accountRequest, reportDateCCYYMMDD, startHour, endHour, status, transmissionType, prescriptionType, prescriptionSubType, includeSchema);
        }
        
        public ReportDetailResult GenerateMeaningfulUseUtilizationReport(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string licensedPrescriberId, string startDateCCYYMMDD, string endDateCCYYMMDD, int quarterNumber, string quarterYearCCYY, TimePeriodQueryType timePeriodQueryType, string includeSchema) {
            return base.Channel.GenerateMeaningfulUseUtilizationReport(credentials, accountRequest, patientInformationRequester, licensedPrescriberId, startDateCCYYMMDD, endDateCCYYMMDD, quarterNumber, quarterYearCCYY, timePeriodQueryType, includeSchema);
        }
        
        public System.Threading.Tasks.Task<ReportDetailResult> GenerateMeaningfulUseUtilizationReportAsync(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string licensedPrescriberId, string startDateCCYYMMDD, string endDateCCYYMMDD, int quarterNumber, string quarterYearCCYY, TimePeriodQueryType timePeriodQueryType, string includeSchema) {
            return base.Channel.GenerateMeaningfulUseUtilizationReportAsync(credentials, accountRequest, patientInformationRequester, licensedPrescriberId, startDateCCYYMMDD, endDateCCYYMMDD, quarterNumber, quarterYearCCYY, timePeriodQueryType, includeSchema);
        }
        
        public ReportDownloadResult GetMeaningfulUseUtilizationReport(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string reportTransactionId) {
            return base.Channel.GetMeaningfulUseUtilizationReport(credentials, accountRequest, patientInformationRequester, reportTransactionId);
        }
        
        public System.Threading.Tasks.Task<ReportDownloadResult> GetMeaningfulUseUtilizationReportAsync(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string reportTransactionId) {
            return base.Channel.GetMeaningfulUseUtilizationReportAsync(credentials, accountRequest, patientInformationRequester, reportTransactionId);
        }
        
        public Result GetDailyMeaningfulUseReport(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string reportDateCCYYMMDD, string includeSchema) {
            return base.Channel.GetDailyMeaningfulUseReport(credentials, accountRequest, locationId, licensedPrescriberId, reportDateCCYYMMDD, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> GetDailyMeaningfulUseReportAsync(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string reportDateCCYYMMDD, string includeSchema) {
            return base.Channel.GetDailyMeaningfulUseReportAsync(credentials, accountRequest, locationId, licensedPrescriberId, reportDateCCYYMMDD, includeSchema);
        }
        
        public Result GetCompleteMedicationHistory(Credentials credentials, AccountRequest accountRequest, string reportDateStartCCYYMMDD, string reportDateEndCCYYMMDD, string includeSchema, string sortOrder) {
            return base.Channel.GetCompleteMedicationHistory(credentials, accountRequest, reportDateStartCCYYMMDD, reportDateEndCCYYMMDD, includeSchema, sortOrder);
        }
        
        public System.Threading.Tasks.Task<Result> GetCompleteMedicationHistoryAsync(Credentials credentials, AccountRequest accountRequest, string reportDateStartCCYYMMDD, string reportDateEndCCYYMMDD, string includeSchema, string sortOrder) {
            return base.Channel.GetCompleteMedicationHistoryAsync(credentials, accountRequest, reportDateStartCCYYMMDD, reportDateEndCCYYMMDD, includeSchema, sortOrder);
        }
        
        public PatientDrugDetailResult4 GetPatientFullMedicationHistory4(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType) {
            return base.Channel.GetPatientFullMedicationHistory4(credentials, accountRequest, patientRequest, prescriptionHistoryRequest, patientInformationRequester, patientIdType);
        }
        
        public System.Threading.Tasks.Task<PatientDrugDetailResult4> GetPatientFullMedicationHistory4Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType) {
            return base.Channel.GetPatientFullMedicationHistory4Async(credentials, accountRequest, patientRequest, prescriptionHistoryRequest, patientInformationRequester, patientIdType);
        }
        
        public PatientDrugDetailResult5 GetPatientFullMedicationHistory5(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType) {
            return base.Channel.GetPatientFullMedicationHistory5(credentials, accountRequest, patientRequest, prescriptionHistoryRequest, patientInformationRequester, patientIdType);
        }
        
        public System.Threading.Tasks.Task<PatientDrugDetailResult5> GetPatientFullMedicationHistory5Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType) {
            return base.Channel.GetPatientFullMedicationHistory5Async(credentials, accountRequest, patientRequest, prescriptionHistoryRequest, patientInformationRequester, patientIdType);
        }
        
        public Result GetPatientFullMedicationHistory6(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType, string includeSchema) {
            return base.Channel.GetPatientFullMedicationHistory6(credentials, accountRequest, patientRequest, prescriptionHistoryRequest, patientInformationRequester, patientIdType, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> GetPatientFullMedicationHistory6Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType, string includeSchema) {
            return base.Channel.GetPatientFullMedicationHistory6Async(credentials, accountRequest, patientRequest, prescriptionHistoryRequest, patientInformationRequester, patientIdType, includeSchema);
        }
        
        public PatientAllergyExtendedDetailResult GetPatientAllergyHistory2(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientAllergyHistory2(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public System.Threading.Tasks.Task<PatientAllergyExtendedDetailResult> GetPatientAllergyHistory2Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientAllergyHistory2Async(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public Result GetPatientAllergyHistoryV3(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientAllergyHistoryV3(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public System.Threading.Tasks.Task<Result> GetPatientAllergyHistoryV3Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientAllergyHistoryV3Async(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public PatientAllergyExtendedDetailV4Result GetPatientAllergyHistoryV4(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientAllergyHistoryV4(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public System.Threading.Tasks.Task<PatientAllergyExtendedDetailV4Result> GetPatientAllergyHistoryV4Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientAllergyHistoryV4Async(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public PatientFreeFormAllergyExtendedDetailResult GetPatientFreeFormAllergyHistory(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientFreeFormAllergyHistory(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public System.Threading.Tasks.Task<PatientFreeFormAllergyExtendedDetailResult> GetPatientFreeFormAllergyHistoryAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetPatientFreeFormAllergyHistoryAsync(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public TransmissionSummaryResult GetPrescriptionTransmissionStatus(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string prescriptionIds) {
            return base.Channel.GetPrescriptionTransmissionStatus(credentials, accountRequest, patientRequest, patientInformationRequester, prescriptionIds);
        }
        
        public System.Threading.Tasks.Task<TransmissionSummaryResult> GetPrescriptionTransmissionStatusAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string prescriptionIds) {
            return base.Channel.GetPrescriptionTransmissionStatusAsync(credentials, accountRequest, patientRequest, patientInformationRequester, prescriptionIds);
        }
        
        public TransmissionSummaryResult GetPrescriptionTransmissionStatusByPatient(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string queryMode, string status, string subStatus, string archiveStatus) {
            return base.Channel.GetPrescriptionTransmissionStatusByPatient(credentials, accountRequest, patientRequest, patientInformationRequester, queryMode, status, subStatus, archiveStatus);
        }
        
        public System.Threading.Tasks.Task<TransmissionSummaryResult> GetPrescriptionTransmissionStatusByPatientAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string queryMode, string status, string subStatus, string archiveStatus) {
            return base.Channel.GetPrescriptionTransmissionStatusByPatientAsync(credentials, accountRequest, patientRequest, patientInformationRequester, queryMode, status, subStatus, archiveStatus);
        }
        
        public Result GenerateTestRenewalRequest(Credentials credentials, AccountRequest accountRequest, string xmlIn, bool createCurrentMedFromRxInfo, string originalPrescriptionFillDate) {
            return base.Channel.GenerateTestRenewalRequest(credentials, accountRequest, xmlIn, createCurrentMedFromRxInfo, originalPrescriptionFillDate);
        }
        
        public System.Threading.Tasks.Task<Result> GenerateTestRenewalRequestAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn, bool createCurrentMedFromRxInfo, string originalPrescriptionFillDate) {
            return base.Channel.GenerateTestRenewalRequestAsync(credentials, accountRequest, xmlIn, createCurrentMedFromRxInfo, originalPrescriptionFillDate);
        }
        
        public RenewalSummaryResult GetAllRenewalRequests(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId) {
            return base.Channel.GetAllRenewalRequests(credentials, accountRequest, locationId, licensedPrescriberId);
        }
        
        public System.Threading.Tasks.Task<RenewalSummaryResult> GetAllRenewalRequestsAsync(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId) {
            return base.Channel.GetAllRenewalRequestsAsync(credentials, accountRequest, locationId, licensedPrescriberId);
        }
        
        public RenewalSummaryResultV2 GetAllRenewalRequestsV2(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId) {
            return base.Channel.GetAllRenewalRequestsV2(credentials, accountRequest, locationId, licensedPrescriberId);
        }
        
        public System.Threading.Tasks.Task<RenewalSummaryResultV2> GetAllRenewalRequestsV2Async(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId) {
            return base.Channel.GetAllRenewalRequestsV2Async(credentials, accountRequest, locationId, licensedPrescriberId);
        }
        
        public RenewalSummaryResultV2 GetAllRenewalRequestsV3(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate) {
            return base.Channel.GetAllRenewalRequestsV3(credentials, accountRequest, locationId, licensedPrescriberId, renewalRequestDate);
        }
        
        public System.Threading.Tasks.Task<RenewalSummaryResultV2> GetAllRenewalRequestsV3Async(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate) {
            return base.Channel.GetAllRenewalRequestsV3Async(credentials, accountRequest, locationId, licensedPrescriberId, renewalRequestDate);
        }
        
        public RenewalListDetailResultV4 GetAllRenewalRequestsDetailV4(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate) {
            return base.Channel.GetAllRenewalRequestsDetailV4(credentials, accountRequest, locationId, licensedPrescriberId, renewalRequestDate);
        }
        
        public System.Threading.Tasks.Task<RenewalListDetailResultV4> GetAllRenewalRequestsDetailV4Async(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate) {
            return base.Channel.GetAllRenewalRequestsDetailV4Async(credentials, accountRequest, locationId, licensedPrescriberId, renewalRequestDate);
        }
        
        public RenewalListSummaryResultV4 GetAllRenewalRequestsSummaryV4(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate) {
            return base.Channel.GetAllRenewalRequestsSummaryV4(credentials, accountRequest, locationId, licensedPrescriberId, renewalRequestDate);
        }
        
        public System.Threading.Tasks.Task<RenewalListSummaryResultV4> GetAllRenewalRequestsSummaryV4Async(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate) {
            return base.Channel.GetAllRenewalRequestsSummaryV4Async(credentials, accountRequest, locationId, licensedPrescriberId, renewalRequestDate);
        }
        
        public RenewalDetailResult GetRenewalRequestDetail(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier) {
            return base.Channel.GetRenewalRequestDetail(credentials, accountRequest, renewalRequestIdentifier);
        }
        
        public System.Threading.Tasks.Task<RenewalDetailResult> GetRenewalRequestDetailAsync(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier) {
            return base.Channel.GetRenewalRequestDetailAsync(credentials, accountRequest, renewalRequestIdentifier);
        }
        
        public RenewalDetailResultV4 GetRenewalRequestDetailV4(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage) {
            return base.Channel.GetRenewalRequestDetailV4(credentials, accountRequest, renewalRequestIdentifier, returnEncodedMessage);
        }
        
        public System.Threading.Tasks.Task<RenewalDetailResultV4> GetRenewalRequestDetailV4Async(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage) {
            return base.Channel.GetRenewalRequestDetailV4Async(credentials, accountRequest, renewalRequestIdentifier, returnEncodedMessage);
        }
        
        public RenewalDetailResultV5 GetRenewalRequestDetailV5(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage) {
            return base.Channel.GetRenewalRequestDetailV5(credentials, accountRequest, renewalRequestIdentifier, returnEncodedMessage);
        }
        
        public System.Threading.Tasks.Task<RenewalDetailResultV5> GetRenewalRequestDetailV5Async(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string returnEncodedMessage) {
            return base.Channel.GetRenewalRequestDetailV5Async(credentials, accountRequest, renewalRequestIdentifier, returnEncodedMessage);
        }
        
        public Result ProcessRenewalRequest(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.ProcessRenewalRequest(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<Result> ProcessRenewalRequestAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.ProcessRenewalRequestAsync(credentials, accountRequest, xmlIn);
        }
        
        public RenewalResponseDetailResult GetRenewalResponseTransmissionStatus(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier) {
            return base.Channel.GetRenewalResponseTransmissionStatus(credentials, accountRequest, renewalRequestIdentifier);
        }
        
        public System.Threading.Tasks.Task<RenewalResponseDetailResult> GetRenewalResponseTransmissionStatusAsync(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier) {
            return base.Channel.GetRenewalResponseTransmissionStatusAsync(credentials, accountRequest, renewalRequestIdentifier);
        }
        
        public Result GetRenewalResponseStatus(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string includeSchema) {
            return base.Channel.GetRenewalResponseStatus(credentials, accountRequest, renewalRequestIdentifier, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> GetRenewalResponseStatusAsync(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string includeSchema) {
            return base.Channel.GetRenewalResponseStatusAsync(credentials, accountRequest, renewalRequestIdentifier, includeSchema);
        }
        
        public DrugFormularyDetailResult FormularyAlternativesWithDrugInfo2(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugConcept, string drugConceptType) {
            return base.Channel.FormularyAlternativesWithDrugInfo2(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanID, healthplanTypeID, eligibilityIndex, drugConcept, drugConceptType);
        }
        
        public System.Threading.Tasks.Task<DrugFormularyDetailResult> FormularyAlternativesWithDrugInfo2Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugConcept, string drugConceptType) {
            return base.Channel.FormularyAlternativesWithDrugInfo2Async(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanID, healthplanTypeID, eligibilityIndex, drugConcept, drugConceptType);
        }
        
        public Result SendMissingHealthplanInformation(Credentials credentials, AccountRequest accountRequest, string healthplanName, string healthplanId, string healthplanAddress1, string healthplanAddress2, string healthplanCity, string healthplanStateCode, string healthplanZip, string healthplanZip4, string healthplanPhoneNumber) {
            return base.Channel.SendMissingHealthplanInformation(credentials, accountRequest, healthplanName, healthplanId, healthplanAddress1, healthplanAddress2, healthplanCity, healthplanStateCode, healthplanZip, healthplanZip4, healthplanPhoneNumber);
        }
        
        public System.Threading.Tasks.Task<Result> SendMissingHealthplanInformationAsync(Credentials credentials, AccountRequest accountRequest, string healthplanName, string healthplanId, string healthplanAddress1, string healthplanAddress2, string healthplanCity, string healthplanStateCode, string healthplanZip, string healthplanZip4, string healthplanPhoneNumber) {
            return base.Channel.SendMissingHealthplanInformationAsync(credentials, accountRequest, healthplanName, healthplanId, healthplanAddress1, healthplanAddress2, healthplanCity, healthplanStateCode, healthplanZip, healthplanZip4, healthplanPhoneNumber);
        }
        
        public DrugHistoryDetailResult GetPBMDrugHistoryV2(Credentials credentials, AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema) {
            return base.Channel.GetPBMDrugHistoryV2(credentials, accountRequest, eligibilityTransactionId, monthsPrior, includeSchema);
        }
        
        public System.Threading.Tasks.Task<DrugHistoryDetailResult> GetPBMDrugHistoryV2Async(Credentials credentials, AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema) {
            return base.Channel.GetPBMDrugHistoryV2Async(credentials, accountRequest, eligibilityTransactionId, monthsPrior, includeSchema);
        }
        
        public DrugHistoryDetailV3Result GetPBMDrugHistoryV3(Credentials credentials, AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema) {
            return base.Channel.GetPBMDrugHistoryV3(credentials, accountRequest, eligibilityTransactionId, monthsPrior, includeSchema);
        }
        
        public System.Threading.Tasks.Task<DrugHistoryDetailV3Result> GetPBMDrugHistoryV3Async(Credentials credentials, AccountRequest accountRequest, string eligibilityTransactionId, int monthsPrior, string includeSchema) {
            return base.Channel.GetPBMDrugHistoryV3Async(credentials, accountRequest, eligibilityTransactionId, monthsPrior, includeSchema);
        }
        
        public DownloadDetailResult GetMostRecentDownloadUrl(Credentials credentials, AccountRequest accountRequest, int desiredData) {
            return base.Channel.GetMostRecentDownloadUrl(credentials, accountRequest, desiredData);
        }
        
        public System.Threading.Tasks.Task<DownloadDetailResult> GetMostRecentDownloadUrlAsync(Credentials credentials, AccountRequest accountRequest, int desiredData) {
            return base.Channel.GetMostRecentDownloadUrlAsync(credentials, accountRequest, desiredData);
        }
        
        public DrugDiseaseDetailResult DrugDiseaseInteraction(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DrugDiseaseInteraction(credentials, accountRequest, patientRequest, patientInformationRequester, diseaseList, diseaseCodeType, proposedMedications, drugStandardType);
        }
        
        public System.Threading.Tasks.Task<DrugDiseaseDetailResult> DrugDiseaseInteractionAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DrugDiseaseInteractionAsync(credentials, accountRequest, patientRequest, patientInformationRequester, diseaseList, diseaseCodeType, proposedMedications, drugStandardType);
        }
        
        public DrugDiseaseDetailResultV2 DrugDiseaseInteractionV2(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DrugDiseaseInteractionV2(credentials, accountRequest, patientRequest, patientInformationRequester, diseaseList, diseaseCodeType, proposedMedications, drugStandardType);
        }
        
        public System.Threading.Tasks.Task<DrugDiseaseDetailResultV2> DrugDiseaseInteractionV2Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] diseaseList, string diseaseCodeType, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DrugDiseaseInteractionV2Async(credentials, accountRequest, patientRequest, patientInformationRequester, diseaseList, diseaseCodeType, proposedMedications, drugStandardType);
        }
        
        public PharmacyDetailResultV2 PharmacySearchV3(Credentials credentials, AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex) {
            return base.Channel.PharmacySearchV3(credentials, accountRequest, postalCode, phoneNumber, streetName, pharmacyName, city, state, ncpdpID, healthplanID, healthplanTypeID, eligibilityIndex);
        }
        
        public System.Threading.Tasks.Task<PharmacyDetailResultV2> PharmacySearchV3Async(Credentials credentials, AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex) {
            return base.Channel.PharmacySearchV3Async(credentials, accountRequest, postalCode, phoneNumber, streetName, pharmacyName, city, state, ncpdpID, healthplanID, healthplanTypeID, eligibilityIndex);
        }
        
        public PharmacyDetailResultV4 PharmacySearchV4(Credentials credentials, AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4) {
            return base.Channel.PharmacySearchV4(credentials, accountRequest, postalCode, phoneNumber, streetName, pharmacyName, city, state, ncpdpID, healthplanID, healthplanTypeID, eligibilityIndex, pharmacyType, open24Hours, specialtyID, extraQuery1, extraQuery2, extraQuery3, extraQuery4);
        }
        
        public System.Threading.Tasks.Task<PharmacyDetailResultV4> PharmacySearchV4Async(Credentials credentials, AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4) {
            return base.Channel.PharmacySearchV4Async(credentials, accountRequest, postalCode, phoneNumber, streetName, pharmacyName, city, state, ncpdpID, healthplanID, healthplanTypeID, eligibilityIndex, pharmacyType, open24Hours, specialtyID, extraQuery1, extraQuery2, extraQuery3, extraQuery4);
        }
        
        public PharmacyDetailResultV5 PharmacySearchV5(Credentials credentials, AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4) {
            return base.Channel.PharmacySearchV5(credentials, accountRequest, postalCode, phoneNumber, streetName, pharmacyName, city, state, ncpdpID, healthplanID, healthplanTypeID, eligibilityIndex, pharmacyType, open24Hours, specialtyID, extraQuery1, extraQuery2, extraQuery3, extraQuery4);
        }
        
        public System.Threading.Tasks.Task<PharmacyDetailResultV5> PharmacySearchV5Async(Credentials credentials, AccountRequest accountRequest, string postalCode, string phoneNumber, string streetName, string pharmacyName, string city, string state, string ncpdpID, string healthplanID, string healthplanTypeID, string eligibilityIndex, string pharmacyType, string open24Hours, string specialtyID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4) {
            return base.Channel.PharmacySearchV5Async(credentials, accountRequest, postalCode, phoneNumber, streetName, pharmacyName, city, state, ncpdpID, healthplanID, healthplanTypeID, eligibilityIndex, pharmacyType, open24Hours, specialtyID, extraQuery1, extraQuery2, extraQuery3, extraQuery4);
        }
        
        public PharmacyDetailResultV4 GetLocationPharmacies(Credentials credentials, AccountRequest accountRequest, string locationID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4) {
            return base.Channel.GetLocationPharmacies(credentials, accountRequest, locationID, extraQuery1, extraQuery2, extraQuery3, extraQuery4);
        }
        
        public System.Threading.Tasks.Task<PharmacyDetailResultV4> GetLocationPharmaciesAsync(Credentials credentials, AccountRequest accountRequest, string locationID, string extraQuery1, string extraQuery2, string extraQuery3, string extraQuery4) {
            return base.Channel.GetLocationPharmaciesAsync(credentials, accountRequest, locationID, extraQuery1, extraQuery2, extraQuery3, extraQuery4);
        }
        
        public DrugFormularyFavoriteDetailResult DrugSearchWithFormularyWithFavoritesV2(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugName, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId) {
            return base.Channel.DrugSearchWithFormularyWithFavoritesV2(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanID, healthplanTypeID, eligibilityIndex, drugName, includeObsolete, searchBrandGeneric, searchRxOTC, searchDrugSupply, locationId, providerId);
        }
        
        public System.Threading.Tasks.Task<DrugFormularyFavoriteDetailResult> DrugSearchWithFormularyWithFavoritesV2Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string drugName, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId) {
            return base.Channel.DrugSearchWithFormularyWithFavoritesV2Async(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanID, healthplanTypeID, eligibilityIndex, drugName, includeObsolete, searchBrandGeneric, searchRxOTC, searchDrugSupply, locationId, providerId);
        }
        
        public Result DrugSearchWithFormularyWithFavoritesV3(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanId, string healthplanTypeId, string eligibilityIndex, string drugName, string drugTypeId, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId, string includeCopay, string includeSchema) {
            return base.Channel.DrugSearchWithFormularyWithFavoritesV3(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanId, healthplanTypeId, eligibilityIndex, drugName, drugTypeId, includeObsolete, searchBrandGeneric, searchRxOTC, searchDrugSupply, locationId, providerId, includeCopay, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> DrugSearchWithFormularyWithFavoritesV3Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanId, string healthplanTypeId, string eligibilityIndex, string drugName, string drugTypeId, string includeObsolete, string searchBrandGeneric, string searchRxOTC, string searchDrugSupply, string locationId, string providerId, string includeCopay, string includeSchema) {
            return base.Channel.DrugSearchWithFormularyWithFavoritesV3Async(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanId, healthplanTypeId, eligibilityIndex, drugName, drugTypeId, includeObsolete, searchBrandGeneric, searchRxOTC, searchDrugSupply, locationId, providerId, includeCopay, includeSchema);
        }
        
        public HealthplanDetailResult HealthplanSearchV2(Credentials credentials, AccountRequest accountRequest, string healthplan, string state, string searchType, string resultOrder) {
            return base.Channel.HealthplanSearchV2(credentials, accountRequest, healthplan, state, searchType, resultOrder);
        }
        
        public System.Threading.Tasks.Task<HealthplanDetailResult> HealthplanSearchV2Async(Credentials credentials, AccountRequest accountRequest, string healthplan, string state, string searchType, string resultOrder) {
            return base.Channel.HealthplanSearchV2Async(credentials, accountRequest, healthplan, state, searchType, resultOrder);
        }
        
        public FormularyCoverageDetailResultV3 FormularyCoverageV3(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string[] drugConcept, string drugConceptType) {
            return base.Channel.FormularyCoverageV3(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanID, healthplanTypeID, eligibilityIndex, drugConcept, drugConceptType);
        }
        
        public System.Threading.Tasks.Task<FormularyCoverageDetailResultV3> FormularyCoverageV3Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string healthplanID, string healthplanTypeID, string eligibilityIndex, string[] drugConcept, string drugConceptType) {
            return base.Channel.FormularyCoverageV3Async(credentials, accountRequest, patientRequest, patientInformationRequester, healthplanID, healthplanTypeID, eligibilityIndex, drugConcept, drugConceptType);
        }
        
        public Result ReportPrescribingCount(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string reportType, string reportStartDate, string reportEndDate, string prescriptionType, string prescriptionCount) {
            return base.Channel.ReportPrescribingCount(credentials, accountRequest, patientInformationRequester, reportType, reportStartDate, reportEndDate, prescriptionType, prescriptionCount);
        }
        
        public System.Threading.Tasks.Task<Result> ReportPrescribingCountAsync(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string reportType, string reportStartDate, string reportEndDate, string prescriptionType, string prescriptionCount) {
            return base.Channel.ReportPrescribingCountAsync(credentials, accountRequest, patientInformationRequester, reportType, reportStartDate, reportEndDate, prescriptionType, prescriptionCount);
        }
        
        public CounselingMessageDetailResult GetCounselingMessages(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType) {
            return base.Channel.GetCounselingMessages(credentials, accountRequest, patientInformationRequester, drugConcept, drugStandardType);
        }
        
        public System.Threading.Tasks.Task<CounselingMessageDetailResult> GetCounselingMessagesAsync(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType) {
            return base.Channel.GetCounselingMessagesAsync(credentials, accountRequest, patientInformationRequester, drugConcept, drugStandardType);
        }
        
        public Result GetSideEffects(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType, string diseaseDescriptionType, string includeSchema, string sortOrder) {
            return base.Channel.GetSideEffects(credentials, accountRequest, patientRequest, patientInformationRequester, drugConcept, drugStandardType, diseaseDescriptionType, includeSchema, sortOrder);
        }
        
        public System.Threading.Tasks.Task<Result> GetSideEffectsAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string drugConcept, string drugStandardType, string diseaseDescriptionType, string includeSchema, string sortOrder) {
            return base.Channel.GetSideEffectsAsync(credentials, accountRequest, patientRequest, patientInformationRequester, drugConcept, drugStandardType, diseaseDescriptionType, includeSchema, sortOrder);
        }
        
        public AccountStatusDetailV2Result GetAccountStatusV2(Credentials credentials, AccountRequest accountRequest, string locationId, string userType, string userId) {
            return base.Channel.GetAccountStatusV2(credentials, accountRequest, locationId, userType, userId);
        }
        
        public System.Threading.Tasks.Task<AccountStatusDetailV2Result> GetAccountStatusV2Async(Credentials credentials, AccountRequest accountRequest, string locationId, string userType, string userId) {
            return base.Channel.GetAccountStatusV2Async(credentials, accountRequest, locationId, userType, userId);
        }
        
        public Result GetAccountStatusDetail(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string statusSectionType, string includeSchema, string sortOrder) {
            return base.Channel.GetAccountStatusDetail(credentials, accountRequest, locationId, licensedPrescriberId, statusSectionType, includeSchema, sortOrder);
        }
        
        public System.Threading.Tasks.Task<Result> GetAccountStatusDetailAsync(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string statusSectionType, string includeSchema, string sortOrder) {
            return base.Channel.GetAccountStatusDetailAsync(credentials, accountRequest, locationId, licensedPrescriberId, statusSectionType, includeSchema, sortOrder);
        }
        
        public EligibilityDetailResult GetPBMEligibilityV2(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema) {
            return base.Channel.GetPBMEligibilityV2(credentials, accountRequest, patientInformationRequester, xmlIn, includeSchema);
        }
        
        public System.Threading.Tasks.Task<EligibilityDetailResult> GetPBMEligibilityV2Async(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema) {
            return base.Channel.GetPBMEligibilityV2Async(credentials, accountRequest, patientInformationRequester, xmlIn, includeSchema);
        }
        
        public EligibilityDetailResultV3 GetPBMEligibilityV3(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema) {
            return base.Channel.GetPBMEligibilityV3(credentials, accountRequest, patientInformationRequester, xmlIn, includeSchema);
        }
        
        public System.Threading.Tasks.Task<EligibilityDetailResultV3> GetPBMEligibilityV3Async(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string xmlIn, string includeSchema) {
            return base.Channel.GetPBMEligibilityV3Async(credentials, accountRequest, patientInformationRequester, xmlIn, includeSchema);
        }
        
        public TransmissionSummaryResult GetPrescriptionTransmissionStatusV2(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, PrescriptionTransmissionQueryType queryType, string queryId) {
            return base.Channel.GetPrescriptionTransmissionStatusV2(credentials, accountRequest, patientRequest, patientInformationRequester, queryType, queryId);
        }
        
        public System.Threading.Tasks.Task<TransmissionSummaryResult> GetPrescriptionTransmissionStatusV2Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, PrescriptionTransmissionQueryType queryType, string queryId) {
            return base.Channel.GetPrescriptionTransmissionStatusV2Async(credentials, accountRequest, patientRequest, patientInformationRequester, queryType, queryId);
        }
        
        public MessageTransactionStatusResult GetSubmittedMessageTransactionStatus(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string messageTransactionId, string messageTransactionSource) {
            return base.Channel.GetSubmittedMessageTransactionStatus(credentials, accountRequest, patientRequest, patientInformationRequester, messageTransactionId, messageTransactionSource);
        }
        
        public System.Threading.Tasks.Task<MessageTransactionStatusResult> GetSubmittedMessageTransactionStatusAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string messageTransactionId, string messageTransactionSource) {
            return base.Channel.GetSubmittedMessageTransactionStatusAsync(credentials, accountRequest, patientRequest, patientInformationRequester, messageTransactionId, messageTransactionSource);
        }
        
        public DrugAllergyDetailResultV2 DrugAllergyInteractionV2(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] allergies, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DrugAllergyInteractionV2(credentials, accountRequest, patientRequest, patientInformationRequester, allergies, proposedMedications, drugStandardType);
        }
        
        public System.Threading.Tasks.Task<DrugAllergyDetailResultV2> DrugAllergyInteractionV2Async(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] allergies, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DrugAllergyInteractionV2Async(credentials, accountRequest, patientRequest, patientInformationRequester, allergies, proposedMedications, drugStandardType);
        }
        
        public Result ResolveFailedPrescriptionTransmission(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string prescriptionType, string transactionId) {
            return base.Channel.ResolveFailedPrescriptionTransmission(credentials, accountRequest, patientInformationRequester, prescriptionType, transactionId);
        }
        
        public System.Threading.Tasks.Task<Result> ResolveFailedPrescriptionTransmissionAsync(Credentials credentials, AccountRequest accountRequest, PatientInformationRequester patientInformationRequester, string prescriptionType, string transactionId) {
            return base.Channel.ResolveFailedPrescriptionTransmissionAsync(credentials, accountRequest, patientInformationRequester, prescriptionType, transactionId);
        }
        
        public Result GetMeaningfulUsePatientEncounterInfo(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string encounterId, string includeSchema) {
            return base.Channel.GetMeaningfulUsePatientEncounterInfo(credentials, accountRequest, patientRequest, patientInformationRequester, encounterId, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> GetMeaningfulUsePatientEncounterInfoAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string encounterId, string includeSchema) {
            return base.Channel.GetMeaningfulUsePatientEncounterInfoAsync(credentials, accountRequest, patientRequest, patientInformationRequester, encounterId, includeSchema);
        }
        
        public Result DoseCheck(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string drugId, string drugTypeId, string birthDateCCYYMMDD, string gender, string diagnosis, string doseType, string dose, string doseUOM, string weightInKg, string includeSchema) {
            return base.Channel.DoseCheck(credentials, accountRequest, patientRequest, patientInformationRequester, drugId, drugTypeId, birthDateCCYYMMDD, gender, diagnosis, doseType, dose, doseUOM, weightInKg, includeSchema);
        }
        
        public System.Threading.Tasks.Task<Result> DoseCheckAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string drugId, string drugTypeId, string birthDateCCYYMMDD, string gender, string diagnosis, string doseType, string dose, string doseUOM, string weightInKg, string includeSchema) {
            return base.Channel.DoseCheckAsync(credentials, accountRequest, patientRequest, patientInformationRequester, drugId, drugTypeId, birthDateCCYYMMDD, gender, diagnosis, doseType, dose, doseUOM, weightInKg, includeSchema);
        }
        
        public RegistryDetailResult SendToRegistry(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendToRegistry(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<RegistryDetailResult> SendToRegistryAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendToRegistryAsync(credentials, accountRequest, xmlIn);
        }
        
        public RegisterPrescriberDetailV2Result RegisterLicensedPrescriberV2(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.RegisterLicensedPrescriberV2(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<RegisterPrescriberDetailV2Result> RegisterLicensedPrescriberV2Async(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.RegisterLicensedPrescriberV2Async(credentials, accountRequest, xmlIn);
        }
        
        public RegisterPrescriberDetailV2Result LicensedPrescriberStatusV2(Credentials credentials, AccountRequest accountRequest, string licensedPrescriberId, string locationId) {
            return base.Channel.LicensedPrescriberStatusV2(credentials, accountRequest, licensedPrescriberId, locationId);
        }
        
        public System.Threading.Tasks.Task<RegisterPrescriberDetailV2Result> LicensedPrescriberStatusV2Async(Credentials credentials, AccountRequest accountRequest, string licensedPrescriberId, string locationId) {
            return base.Channel.LicensedPrescriberStatusV2Async(credentials, accountRequest, licensedPrescriberId, locationId);
        }
        
        public Result RegisterOrganization(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.RegisterOrganization(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<Result> RegisterOrganizationAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.RegisterOrganizationAsync(credentials, accountRequest, xmlIn);
        }
        
        public Result CreatePatientPortalLogin(Credentials credentials, AccountRequest accountRequest, string xmlIn, string portalUserType, string emailAddress, string password, string agentName, string oneTimePassword) {
            return base.Channel.CreatePatientPortalLogin(credentials, accountRequest, xmlIn, portalUserType, emailAddress, password, agentName, oneTimePassword);
        }
        
        public System.Threading.Tasks.Task<Result> CreatePatientPortalLoginAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn, string portalUserType, string emailAddress, string password, string agentName, string oneTimePassword) {
            return base.Channel.CreatePatientPortalLoginAsync(credentials, accountRequest, xmlIn, portalUserType, emailAddress, password, agentName, oneTimePassword);
        }
        
        public RxBatchPrescriptionResult GetRxBatchStatus(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRxBatchStatus(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public System.Threading.Tasks.Task<RxBatchPrescriptionResult> GetRxBatchStatusAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRxBatchStatusAsync(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public DigitalSigningBatchResult GetDigitalSigningBatchStatus(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetDigitalSigningBatchStatus(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public System.Threading.Tasks.Task<DigitalSigningBatchResult> GetDigitalSigningBatchStatusAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetDigitalSigningBatchStatusAsync(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public DigitalSigningBatchResult GetDigitallySignedMessage(Credentials credentials, AccountRequest accountRequest, string externalDigitalSigningMessageId, DigitalSigningReturnDetail digitalSigningReturnDetail) {
            return base.Channel.GetDigitallySignedMessage(credentials, accountRequest, externalDigitalSigningMessageId, digitalSigningReturnDetail);
        }
        
        public System.Threading.Tasks.Task<DigitalSigningBatchResult> GetDigitallySignedMessageAsync(Credentials credentials, AccountRequest accountRequest, string externalDigitalSigningMessageId, DigitalSigningReturnDetail digitalSigningReturnDetail) {
            return base.Channel.GetDigitallySignedMessageAsync(credentials, accountRequest, externalDigitalSigningMessageId, digitalSigningReturnDetail);
        }
        
        public RxBatchPrescriptionResult CreateRxBatch(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateRxBatch(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<RxBatchPrescriptionResult> CreateRxBatchAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateRxBatchAsync(credentials, accountRequest, xmlIn);
        }
        
        public DigitalSigningBatchResult CreateDigitalSigningBatch(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateDigitalSigningBatch(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<DigitalSigningBatchResult> CreateDigitalSigningBatchAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateDigitalSigningBatchAsync(credentials, accountRequest, xmlIn);
        }
        
        public RxBatchRenewalResult CreateRenewalBatch(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateRenewalBatch(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<RxBatchRenewalResult> CreateRenewalBatchAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateRenewalBatchAsync(credentials, accountRequest, xmlIn);
        }
        
        public RxBatchRenewalResult GetRenewalBatchStatus(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRenewalBatchStatus(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public System.Threading.Tasks.Task<RxBatchRenewalResult> GetRenewalBatchStatusAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRenewalBatchStatusAsync(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public RxBatchRenewalResultV2 GetRenewalBatchStatusV2(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRenewalBatchStatusV2(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public System.Threading.Tasks.Task<RxBatchRenewalResultV2> GetRenewalBatchStatusV2Async(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRenewalBatchStatusV2Async(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public Result CompleteRxBatch(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType) {
            return base.Channel.CompleteRxBatch(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType);
        }
        
        public System.Threading.Tasks.Task<Result> CompleteRxBatchAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType) {
            return base.Channel.CompleteRxBatchAsync(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType);
        }
        
        public CompleteBatchResult CompleteRxBatchV2(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteRxBatchV2(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType, twoFactorAuthentication);
        }
        
        public System.Threading.Tasks.Task<CompleteBatchResult> CompleteRxBatchV2Async(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteRxBatchV2Async(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType, twoFactorAuthentication);
        }
        
        public Result CompleteDigitalSigningBatch(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType) {
            return base.Channel.CompleteDigitalSigningBatch(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType);
        }
        
        public System.Threading.Tasks.Task<Result> CompleteDigitalSigningBatchAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType) {
            return base.Channel.CompleteDigitalSigningBatchAsync(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType);
        }
        
        public CompleteBatchResult CompleteDigitalSigningBatchV2(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatus, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteDigitalSigningBatchV2(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatus, twoFactorAuthentication);
        }
        
        public System.Threading.Tasks.Task<CompleteBatchResult> CompleteDigitalSigningBatchV2Async(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatus, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteDigitalSigningBatchV2Async(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatus, twoFactorAuthentication);
        }
        
        public Result CompleteRenewalBatch(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType) {
            return base.Channel.CompleteRenewalBatch(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType);
        }
        
        public System.Threading.Tasks.Task<Result> CompleteRenewalBatchAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType) {
            return base.Channel.CompleteRenewalBatchAsync(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType);
        }
        
        public CompleteBatchResult CompleteRenewalBatchV2(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteRenewalBatchV2(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType, twoFactorAuthentication);
        }
        
        public System.Threading.Tasks.Task<CompleteBatchResult> CompleteRenewalBatchV2Async(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn, RxBatchCompletionStatusType rxBatchCompletionStatusType, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteRenewalBatchV2Async(credentials, accountRequest, rxBatchTransactionGuidIn, rxBatchCompletionStatusType, twoFactorAuthentication);
        }
        
        public DuplicateDrugTherapyResult DuplicateDrugTherapy(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] currentMedications, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DuplicateDrugTherapy(credentials, accountRequest, patientRequest, patientInformationRequester, currentMedications, proposedMedications, drugStandardType);
        }
        
        public System.Threading.Tasks.Task<DuplicateDrugTherapyResult> DuplicateDrugTherapyAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester, string[] currentMedications, string[] proposedMedications, string drugStandardType) {
            return base.Channel.DuplicateDrugTherapyAsync(credentials, accountRequest, patientRequest, patientInformationRequester, currentMedications, proposedMedications, drugStandardType);
        }
        
        public SendCancelRxResult SendCancelRxForNewRx(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendCancelRxForNewRx(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<SendCancelRxResult> SendCancelRxForNewRxAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendCancelRxForNewRxAsync(credentials, accountRequest, xmlIn);
        }
        
        public SendCancelRxResult SendCancelRxForRenewalResponse(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendCancelRxForRenewalResponse(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<SendCancelRxResult> SendCancelRxForRenewalResponseAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendCancelRxForRenewalResponseAsync(credentials, accountRequest, xmlIn);
        }
        
        public CheckCancelRxStatusResult CheckCancelRxStatus(Credentials credentials, AccountRequest accountRequest, string transactionId) {
            return base.Channel.CheckCancelRxStatus(credentials, accountRequest, transactionId);
        }
        
        public System.Threading.Tasks.Task<CheckCancelRxStatusResult> CheckCancelRxStatusAsync(Credentials credentials, AccountRequest accountRequest, string transactionId) {
            return base.Channel.CheckCancelRxStatusAsync(credentials, accountRequest, transactionId);
        }
        
        public CheckCancelRxStatusV2Result CheckCancelRxStatusV2(Credentials credentials, AccountRequest accountRequest, string transactionId) {
            return base.Channel.CheckCancelRxStatusV2(credentials, accountRequest, transactionId);
        }
        
        public System.Threading.Tasks.Task<CheckCancelRxStatusV2Result> CheckCancelRxStatusV2Async(Credentials credentials, AccountRequest accountRequest, string transactionId) {
            return base.Channel.CheckCancelRxStatusV2Async(credentials, accountRequest, transactionId);
        }
        
        public Result ConfirmCancelRx(Credentials credentials, AccountRequest accountRequest, string transactionId) {
            return base.Channel.ConfirmCancelRx(credentials, accountRequest, transactionId);
        }
        
        public System.Threading.Tasks.Task<Result> ConfirmCancelRxAsync(Credentials credentials, AccountRequest accountRequest, string transactionId) {
            return base.Channel.ConfirmCancelRxAsync(credentials, accountRequest, transactionId);
        }
        
        public GetRxFillSummaryResult GetAllRxFillsSummary(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, DateTimeCompositeType startDateTime, DateTimeCompositeType endDateTime) {
            return base.Channel.GetAllRxFillsSummary(credentials, accountRequest, locationId, licensedPrescriberId, startDateTime, endDateTime);
        }
        
        public System.Threading.Tasks.Task<GetRxFillSummaryResult> GetAllRxFillsSummaryAsync(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, DateTimeCompositeType startDateTime, DateTimeCompositeType endDateTime) {
            return base.Channel.GetAllRxFillsSummaryAsync(credentials, accountRequest, locationId, licensedPrescriberId, startDateTime, endDateTime);
        }
        
        public GetRxFillDetailResult GetRxFillDetail(Credentials credentials, AccountRequest accountRequest, string rxFillGuid, string returnEncodedMessage) {
            return base.Channel.GetRxFillDetail(credentials, accountRequest, rxFillGuid, returnEncodedMessage);
        }
        
        public System.Threading.Tasks.Task<GetRxFillDetailResult> GetRxFillDetailAsync(Credentials credentials, AccountRequest accountRequest, string rxFillGuid, string returnEncodedMessage) {
            return base.Channel.GetRxFillDetailAsync(credentials, accountRequest, rxFillGuid, returnEncodedMessage);
        }
        
        public Result ConfirmRxFillReceipt(Credentials credentials, AccountRequest accountRequest, string transactionId, NcpdpStatusEnum ncpdpStatus, string note) {
            return base.Channel.ConfirmRxFillReceipt(credentials, accountRequest, transactionId, ncpdpStatus, note);
        }
        
        public System.Threading.Tasks.Task<Result> ConfirmRxFillReceiptAsync(Credentials credentials, AccountRequest accountRequest, string transactionId, NcpdpStatusEnum ncpdpStatus, string note) {
            return base.Channel.ConfirmRxFillReceiptAsync(credentials, accountRequest, transactionId, ncpdpStatus, note);
        }
        
        public GetRxChangesSummaryResult GetAllRxChangesSummary(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, DateTimeCompositeType startDateTime, DateTimeCompositeType endDateTime) {
            return base.Channel.GetAllRxChangesSummary(credentials, accountRequest, locationId, licensedPrescriberId, startDateTime, endDateTime);
        }
        
        public System.Threading.Tasks.Task<GetRxChangesSummaryResult> GetAllRxChangesSummaryAsync(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, DateTimeCompositeType startDateTime, DateTimeCompositeType endDateTime) {
            return base.Channel.GetAllRxChangesSummaryAsync(credentials, accountRequest, locationId, licensedPrescriberId, startDateTime, endDateTime);
        }
        
        public GetRxChangeDetailResult GetRxChangeDetail(Credentials credentials, AccountRequest accountRequest, string rxChangeGuid, string returnEncodedMessage) {
            return base.Channel.GetRxChangeDetail(credentials, accountRequest, rxChangeGuid, returnEncodedMessage);
        }
        
        public System.Threading.Tasks.Task<GetRxChangeDetailResult> GetRxChangeDetailAsync(Credentials credentials, AccountRequest accountRequest, string rxChangeGuid, string returnEncodedMessage) {
            return base.Channel.GetRxChangeDetailAsync(credentials, accountRequest, rxChangeGuid, returnEncodedMessage);
        }
        
        public Result ConfirmRxChangeReceipt(Credentials credentials, AccountRequest accountRequest, string transactionId, NcpdpStatusEnum ncpdpStatus, string note) {
            return base.Channel.ConfirmRxChangeReceipt(credentials, accountRequest, transactionId, ncpdpStatus, note);
        }
        
        public System.Threading.Tasks.Task<Result> ConfirmRxChangeReceiptAsync(Credentials credentials, AccountRequest accountRequest, string transactionId, NcpdpStatusEnum ncpdpStatus, string note) {
            return base.Channel.ConfirmRxChangeReceiptAsync(credentials, accountRequest, transactionId, ncpdpStatus, note);
        }
        
        public RxChangeDeliveryStatusResult SendRxChangeDenyResponse(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendRxChangeDenyResponse(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<RxChangeDeliveryStatusResult> SendRxChangeDenyResponseAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.SendRxChangeDenyResponseAsync(credentials, accountRequest, xmlIn);
        }
        
        public CreateRxChangeApprovalResponseResult CreateRxChangeApprovalResponse(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateRxChangeApprovalResponse(credentials, accountRequest, xmlIn);
        }
        
        public System.Threading.Tasks.Task<CreateRxChangeApprovalResponseResult> CreateRxChangeApprovalResponseAsync(Credentials credentials, AccountRequest accountRequest, string xmlIn) {
            return base.Channel.CreateRxChangeApprovalResponseAsync(credentials, accountRequest, xmlIn);
        }
        
        public Result CompleteRxChangeApproval(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuid) {
            return base.Channel.CompleteRxChangeApproval(credentials, accountRequest, rxBatchTransactionGuid);
        }
        
        public System.Threading.Tasks.Task<Result> CompleteRxChangeApprovalAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuid) {
            return base.Channel.CompleteRxChangeApprovalAsync(credentials, accountRequest, rxBatchTransactionGuid);
        }
        
        public CompleteBatchResult CompleteRxChangeApprovalV2(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuid, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteRxChangeApprovalV2(credentials, accountRequest, rxBatchTransactionGuid, twoFactorAuthentication);
        }
        
        public System.Threading.Tasks.Task<CompleteBatchResult> CompleteRxChangeApprovalV2Async(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuid, TwoFactorAuthentication twoFactorAuthentication) {
            return base.Channel.CompleteRxChangeApprovalV2Async(credentials, accountRequest, rxBatchTransactionGuid, twoFactorAuthentication);
        }
        
        public Result RollbackRxChangeApproval(Credentials credentials, AccountRequest accountRequest, string rxChangeGuid) {
            return base.Channel.RollbackRxChangeApproval(credentials, accountRequest, rxChangeGuid);
        }
        
        public System.Threading.Tasks.Task<Result> RollbackRxChangeApprovalAsync(Credentials credentials, AccountRequest accountRequest, string rxChangeGuid) {
            return base.Channel.RollbackRxChangeApprovalAsync(credentials, accountRequest, rxChangeGuid);
        }
        
        public GetRxChangeStatusResult GetRxChangeStatus(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRxChangeStatus(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public System.Threading.Tasks.Task<GetRxChangeStatusResult> GetRxChangeStatusAsync(Credentials credentials, AccountRequest accountRequest, string rxBatchTransactionGuidIn) {
            return base.Channel.GetRxChangeStatusAsync(credentials, accountRequest, rxBatchTransactionGuidIn);
        }
        
        public RxChangeDeliveryStatusResult CheckRxChangeDeliveryStatus(Credentials credentials, AccountRequest accountRequest, string rxChangeTransactionId) {
            return base.Channel.CheckRxChangeDeliveryStatus(credentials, accountRequest, rxChangeTransactionId);
        }
        
        public System.Threading.Tasks.Task<RxChangeDeliveryStatusResult> CheckRxChangeDeliveryStatusAsync(Credentials credentials, AccountRequest accountRequest, string rxChangeTransactionId) {
            return base.Channel.CheckRxChangeDeliveryStatusAsync(credentials, accountRequest, rxChangeTransactionId);
        }
        
        public StateDrugScheduleOverridesResult GetStateDrugScheduleOverrides(Credentials credentials, AccountRequest accountRequest, string sourceStateAbbreviation, DrugScheduleDestinationValueType destinationValueType, string destinationValue, DrugScheduleDrugConceptType drugConceptType, string drugConcept) {
            return base.Channel.GetStateDrugScheduleOverrides(credentials, accountRequest, sourceStateAbbreviation, destinationValueType, destinationValue, drugConceptType, drugConcept);
        }
        
        public System.Threading.Tasks.Task<StateDrugScheduleOverridesResult> GetStateDrugScheduleOverridesAsync(Credentials credentials, AccountRequest accountRequest, string sourceStateAbbreviation, DrugScheduleDestinationValueType destinationValueType, string destinationValue, DrugScheduleDrugConceptType drugConceptType, string drugConcept) {
            return base.Channel.GetStateDrugScheduleOverridesAsync(credentials, accountRequest, sourceStateAbbreviation, destinationValueType, destinationValue, drugConceptType, drugConcept);
        }
        
        public PDMPReviewDateByPatientDetailResult GetLastPDMPReviewDateByPatient(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetLastPDMPReviewDateByPatient(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
        
        public System.Threading.Tasks.Task<PDMPReviewDateByPatientDetailResult> GetLastPDMPReviewDateByPatientAsync(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester) {
            return base.Channel.GetLastPDMPReviewDateByPatientAsync(credentials, accountRequest, patientRequest, patientInformationRequester);
        }
    }
}
