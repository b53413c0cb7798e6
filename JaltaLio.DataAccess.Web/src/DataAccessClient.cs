/*
 * Holds one signed-in session and hands it to hundreds of endpoint objects. The constructor builds
 * each endpoint with its Client set to this instance. Login stores the credentials and a
 * machine-derived time zone on the base client, requests a token, and copies identity values out
 * of that token. Dispose releases an attached cache before the base resources. The required order
 * is construction, then Login, then endpoint calls. Endpoints built before Login still act for the
 * later sign-in, because the area classes shown reach the session through Client at call time.
 * GetEntityNameFromType maps an area class to its bare type name.
 */
using System;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;
using TimeZoneConverter;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Single client object for the whole application. Every endpoint property below points back to
    /// this instance, so they all share the same practice, user, password, time zone and token held
    /// in the base class. The endpoints are created once in the constructor and never replaced.
    /// Disposing this client therefore affects every endpoint that came from it.
    /// </summary>
    public class DataAccessClient : DataAccessBaseClient, IDataAccessClient, IDisposable
    {
        /// <summary>
        /// Signed-in identity. Login fills these, and only Login can change them through the
        /// private setters. Before the first Login they hold their type defaults: 0 for the ids and
        /// null for the strings. Code that reads them before signing in gets those defaults, not an
        /// error.
        /// </summary>
        public int LoggedUserId { get; private set; }
        /// <summary>
        /// Holds the user argument of the latest Login exactly as passed, the same string Login
        /// also puts on the base User property; nothing from the token replaces it.
        /// </summary>
        public String LoggedUserName { get; private set; }
        /// <summary>
        /// Holds the practice argument as passed, mirrored on the base Practice property; nothing
        /// in this class compares it with LoggedPracticeId.
        /// </summary>
        public String LoggedPracticeName { get; private set; }
        /// <summary>
        /// Comes only from Token.practiceMembershipUserName, so it stays null until a Login
        /// completes and is not derived from any Login argument.
        /// </summary>
        public String LoggedPracticeMembershipUserName { get; private set; }
        /// <summary>
        /// Taken from Token.practiceId; a token that carries 0 leaves it at 0, which looks the same
        /// as the never-signed-in default.
        /// </summary>
        public int LoggedPracticeId { get; private set; }
        /// <summary>
        /// A raw string from Token.practiceTimeZone, stored without the Windows-to-IANA conversion
        /// that Login applies to the base TimeZone.
        /// </summary>
        public String LoggedPracticeTimeZone { get; private set; }
        /// <summary>
        /// Token.groupId, copied by Login's last assignment; no other member of this class reads
        /// it.
        /// </summary>
        public int LoggedGroupId { get; private set; }

        /// <summary>
        /// Signs into a practice. It stores the credentials and the machine's time zone, fetches a
        /// token, and then copies the signed-in details from that token. If GetToken throws, the
        /// Logged* properties keep whatever they held before, because they are only assigned after
        /// GetToken returns. A second call overwrites all of them with the new sign-in.
        /// </summary>
        public bool Login(string practice, string user, string password)
        {
            // Credentials and time zone are stored on the base class before GetToken runs, so they
            // are already in place when the token is requested.
            Practice = practice;
            // No null or format check is made on practice, user or password; they are stored as
            // received, and the same practice and user strings later become LoggedPracticeName and
            // LoggedUserName.
            User = user;
            // Login itself never clears the password. It stays on the base class until another
            // Login assigns a new one.
            Password = password;
            // Turns the local Windows zone id into an IANA name. "001" is the world territory in
            // the TimeZoneConverter mapping, which picks the primary IANA zone for that Windows
            // id. The value depends on the machine this runs on, not on the practice. The
            // practice's own zone arrives separately in LoggedPracticeTimeZone.
            // Under Mono the local id is already an IANA name and is sent as it is.
            TimeZone = TZConvert.TryWindowsToIana(TimeZoneInfo.Local.Id, "001", out var ianaTimeZone) ? ianaTimeZone : TimeZoneInfo.Local.Id;
            // Tracing is optional. When no tracing client is attached, Login still proceeds.
            if (TracingClient != null)
            {
                // Labels traces as "practice/user". For example, practice "clinic1" and user
                // "user1" give "clinic1/user1". This is set before GetToken, so any tracing done
                // from here on carries the label.
                TracingClient.User = practice + "/" + user;
            }
            // A second Login runs GetToken again and rereads Token, so every token-derived value
            // below follows the newest sign-in, even when practice and user are the same strings
            // as before.
            GetToken();
            // Update local state
            LoggedUserId = Token.userId;
            // Name and practice come from the caller's arguments, not from the token. They
            // therefore match exactly what was typed at sign-in.
            LoggedUserName = user;
            // No trimming or case change is applied: a practice passed as " clinic1" keeps its
            // leading space here and in the tracing label built above.
            LoggedPracticeName = practice;
            // The membership user name, practice id, practice time zone and group id are all taken
            // from the token the server returned. They can differ from what the caller passed in.
            LoggedPracticeMembershipUserName = Token.practiceMembershipUserName;
            // Before any Login this reads 0. After one, it holds whatever id the token reports,
            // and Login does not check that id against the practice name that was typed.
            LoggedPracticeId = Token.practiceId;
            // The practice's time zone as the token reports it. It is separate from TimeZone,
            // which comes from this machine's own clock settings.
            LoggedPracticeTimeZone = Token.practiceTimeZone;
            // A token groupId of 0 is stored as it is. None of the seven assignments is validated,
            // and Login goes on to return true.
            LoggedGroupId = Token.groupId;
            // There is no false path. A failed sign-in can only surface as an exception from
            // GetToken or from reading Token, so a caller that tests only this bool never sees a
            // failure.
            return true;
        }

        /// <summary>
        /// Optional cache that the caller sets from outside. When it is non-null, Dispose disposes
        /// it and clears it.
        /// </summary>
        public ICacheClient CacheClient { get; set; }

        /// <summary>
        /// One endpoint per record area. Each has a private setter and is assigned exactly once in
        /// the constructor, so callers can hold on to a reference without it being swapped out
        /// later.
        /// </summary>
        public IClinicalAuditTrail ClinicalAuditTrail { get; private set; }
        /// <summary>
        /// The order of these declarations has no effect. The constructor assigns the properties in
        /// its own order, which differs in places such as OrderTemplateLabcorpAccounts, SmsMessages
        /// and Communications.
        /// </summary>
        public IClinicalOtherProviders ClinicalOtherProviders { get; private set; }
        public IReferringDoctors ReferringDoctors { get; private set; }
        public IPatientHandouts PatientHandouts { get; private set; }
        public IPatientNotes PatientNotes { get; private set; }
        public IPatientCommunications PatientCommunications { get; private set; }
        public IPatientProceduresOfInterest2 PatientProceduresOfInterest2 { get; private set; }
        public IPatientSecureMessages PatientSecureMessages { get; private set; }
        public IPatientPrintOuts PatientPrintOuts { get; private set; }
        public ITasks Tasks { get; private set; }
        public IClinicalFamilyHistory ClinicalFamilyHistory { get; private set; }
        public IClinicalHospitalizations ClinicalHospitalizations { get; private set; }
        public IClinicalPastSurgeries ClinicalPastSurgeries { get; private set; }
        public IClinicalSocialHistory ClinicalSocialHistory { get; private set; }
        public IClinicalVitalSigns ClinicalVitalSigns { get; private set; }
        public IProviders Providers { get; private set; }
        /// <summary>
        /// DataSetCaching is an endpoint like the rest, built with Client = this. It is separate
        /// from CacheClient, and Dispose touches only CacheClient, never this object.
        /// </summary>
        public IDataSetCaching DataSetCaching { get; private set; }
        /// <summary>
        /// ClinicalProblems and the later Problems property are two distinct endpoints, each built
        /// from its own class, so GetEntityNameFromType gives them different names.
        /// </summary>
        public IClinicalProblems ClinicalProblems { get; private set; }
        /// <summary>
        /// Separate from ChiefComplaints, ChiefComplaintLocation and ChiefComplaintSize further
        /// down; each of the four is a distinct class instance sharing only this client.
        /// </summary>
        public IClinicalChiefComplaints ClinicalChiefComplaints { get; private set; }
        public IClinicalImplants ClinicalImplants { get; private set; }
        public IClinicalMassages ClinicalMassages { get; private set; }
        public IClinicalTEFillVolumeRecords ClinicalTEFillVolumeRecords { get; private set; }
        public IClinicalTissueExpanders ClinicalTissueExpanders { get; private set; }
        public IAnesthesiologists Anesthesiologists { get; private set; }
        public IApptFlowStatuses ApptFlowStatuses { get; private set; }
        public IBestTimeToCall BestTimeToCall { get; private set; }
        public ICarriers Carriers { get; private set; }
        public ICities Cities { get; private set; }
        public ICountries Countries { get; private set; }
        public IDocumentStatuses DocumentStatuses { get; private set; }
        public IPatientPreCertifications PatientPreCertifications { get; private set; }
        public IPatientFamily PatientFamily { get; private set; }
        public IPatientInsuranceBenefits PatientInsuranceBenefits { get; private set; }
        public IRecipients Recipients { get; private set; }
        public IReleaseHistory ReleaseHistory { get; private set; }
        public IReleaseDocuments ReleaseDocuments { get; private set; }
        public IEnsAccounts EnsAccounts { get; private set; }
        public IEthnics Ethnics { get; private set; }
        public IListClaimAdjustmentReasons ListClaimAdjustmentReasons { get; private set; }
        public IListClaimFrequencies ListClaimFrequencies { get; private set; }
        public IListClaimNoteReferenceCodes ListClaimNoteReferenceCodes { get; private set; }
        public IListCommunicationMethods ListCommunicationMethods { get; private set; }
        public IListDelayReasonCodes ListDelayReasonCodes { get; private set; }
        public IListImmPublicityCode ListImmPublicityCode { get; private set; }
        public IClinicalCognitiveFunctioningStatus ClinicalCognitiveFunctioningStatus { get; private set; }
        public IClinicalCarePlans ClinicalCarePlans { get; private set; }
        public IClinicalCareTeam ClinicalCareTeam { get; private set; }
        public IClinicalInstructions ClinicalInstructions { get; private set; }
        public IClinicalDiagTestsPending ClinicalDiagTestsPending { get; private set; }
        public IClinicalFutureScheduledTests ClinicalFutureScheduledTests { get; private set; }
        public IClinicalReferralsOtherProviders ClinicalReferralsOtherProviders { get; private set; }
        public IListImmRegistryStatus ListImmRegistryStatus { get; private set; }
        public IListImmRoutes ListImmRoutes { get; private set; }
        public IListImmSites ListImmSites { get; private set; }
        public IListImmSubstanceRefusal ListImmSubstanceRefusal { get; private set; }
        public IListImmVaccineFundingProgram ListImmVaccineFundingProgram { get; private set; }
        public IListInjuryTypes ListInjuryTypes { get; private set; }
        public IListInsurancePlanClassifications ListInsurancePlanClassifications { get; private set; }
        public IListInsuredAssignBenefits ListInsuredAssignBenefits { get; private set; }
        public IListLabResultAbnormalFlags ListLabResultAbnormalFlags { get; private set; }
        public IListLabResultStatusCodes ListLabResultStatusCodes { get; private set; }
        public IClinicalFacials ClinicalFacials { get; private set; }
        public IClinicalMicroderms ClinicalMicroderms { get; private set; }
        public IClinicalPeels ClinicalPeels { get; private set; }
        public IClinicalWaxings ClinicalWaxings { get; private set; }
        public IClinicalSurgeries ClinicalSurgeries { get; private set; }
        public IListLabUnitOfMeasure ListLabUnitOfMeasure { get; private set; }
        public IListMedicareSecondaryIndicators ListMedicareSecondaryIndicators { get; private set; }
        /// <summary>
        /// ListPatientInsuranceType and ListPatientInsuranceTypes on the next line are two
        /// endpoints backed by two classes. GetEntityNameFromType returns
        /// "ListPatientInsuranceType" for one and "ListPatientInsuranceTypes" for the other, so the
        /// trailing s matters.
        /// </summary>
        public IListPatientInsuranceType ListPatientInsuranceType { get; private set; }
        public IListPatientInsuranceTypes ListPatientInsuranceTypes { get; private set; }
        /// <summary>
        /// The same singular and plural pairing as the insurance type lists above:
        /// ListPatientReleaseInformation and ListPatientReleaseInformations are different classes
        /// with different entity names.
        /// </summary>
        public IListPatientReleaseInformation ListPatientReleaseInformation { get; private set; }
        public IListPatientReleaseInformations ListPatientReleaseInformations { get; private set; }
        public IListPlaceOfServices ListPlaceOfServices { get; private set; }
        public IListProviderAcceptAssigns ListProviderAcceptAssigns { get; private set; }
        public IListRelationships ListRelationships { get; private set; }
        public IListSpecimenCondition ListSpecimenCondition { get; private set; }
        public IListSpecimenRejectReasons ListSpecimenRejectReasons { get; private set; }
        public IListSpecimenTypes ListSpecimenTypes { get; private set; }
        public IListVaccineInfoStatements ListVaccineInfoStatements { get; private set; }
        public IListVaccineManufacturers ListVaccineManufacturers { get; private set; }
        /// <summary>
        /// Distinct from ListMedicareSecondaryIndicators above; each is built from its own class
        /// and yields its own entity name.
        /// </summary>
        public IMedicareSecondaryIndicator MedicareSecondaryIndicator { get; private set; }
        public INurses Nurses { get; private set; }
        /// <summary>
        /// An endpoint like the others. The time zone values that Login sets live on the base class
        /// and in LoggedPracticeTimeZone, not on this object.
        /// </summary>
        public IJaltaLioClock JaltaLioClock { get; private set; }
        public IPatientSignatureSourceType PatientSignatureSourceType { get; private set; }
        public IPatientTypes PatientTypes { get; private set; }
        public IClinicalInjectables ClinicalInjectables { get; private set; }
        public IClinicalInjectableLots ClinicalInjectableLots { get; private set; }
        public IClinicalInjectionSites ClinicalInjectionSites { get; private set; }
        public IClinicalLaserTreatments ClinicalLaserTreatments { get; private set; }
        public IClinicalLaserTreatmentAreas ClinicalLaserTreatmentAreas { get; private set; }
        public IProviderCredentials ProviderCredentials { get; private set; }
        public IProviderRelationships ProviderRelationships { get; private set; }
        public IReasonApptCancel ReasonApptCancel { get; private set; }
        public IReasonApptConfirms ReasonApptConfirms { get; private set; }
        public ISecondaryIDType SecondaryIDType { get; private set; }
        public IStates States { get; private set; }
        public ISystemCodeType SystemCodeType { get; private set; }
        public ITaskCategories TaskCategories { get; private set; }
        public IClinicalLipoMeasurements ClinicalLipoMeasurements { get; private set; }
        public IClinicalProducts ClinicalProducts { get; private set; }
        /// <summary>
        /// ClinicalProcedures and the Procedures property further down are built from different
        /// classes, so a call on one never goes through the other.
        /// </summary>
        public IClinicalProcedures ClinicalProcedures { get; private set; }
        public IClinicalDiagnoses ClinicalDiagnoses { get; private set; }
        public IClinicalAllergies ClinicalAllergies { get; private set; }
        public IClinicalMedications ClinicalMedications { get; private set; }
        /// <summary>
        /// Separate from the Immunizations endpoint declared later. The two share this client and
        /// nothing else that is shown here.
        /// </summary>
        public IClinicalImmunizations ClinicalImmunizations { get; private set; }
        public IApptResources ApptResources { get; private set; }
        public IEventType EventType { get; private set; }
        public IOccupation Occupation { get; private set; }
        public IPharmacies Pharmacies { get; private set; }
        public IProcedureCategories ProcedureCategories { get; private set; }
        public IProcedures Procedures { get; private set; }
        public IRefSource RefSource { get; private set; }
        public IServiceFacilities ServiceFacilities { get; private set; }
        public ISystemList SystemList { get; private set; }
        public ITreatmentPlans TreatmentPlans { get; private set; }
        public IUserFacilities UserFacilities { get; private set; }
        public IAdjOnHandReasons AdjOnHandReasons { get; private set; }
        public IBillingPriceMode BillingPriceMode { get; private set; }
        public IBirthdayEmails BirthdayEmails { get; private set; }
        public IBirthdayEmailsSent BirthdayEmailsSent { get; private set; }
        public ICDSRulesAuditTrail CDSRulesAuditTrail { get; private set; }
        public IClaimBatch ClaimBatch { get; private set; }
        public IClinicalDocumentAmendments ClinicalDocumentAmendments { get; private set; }
        public IAllergyReactions AllergyReactions { get; private set; }
        public IAllergySeverities AllergySeverities { get; private set; }
        public IAllergyTypes AllergyTypes { get; private set; }
        public IAnesthesiaCost AnesthesiaCost { get; private set; }
        public IAnesthesiaType AnesthesiaType { get; private set; }
        public IAnswers Answers { get; private set; }
        public ICashDrawer CashDrawer { get; private set; }
        public ICCCHPIAnswers CCCHPIAnswers { get; private set; }
        public ICCCROSAnswers CCCROSAnswers { get; private set; }
        public ICDSRuleDetails CDSRuleDetails { get; private set; }
        public ICDSRules CDSRules { get; private set; }
        public ICharts Charts { get; private set; }
        public IClinicalReminders ClinicalReminders { get; private set; }
        public IClinicalRemindersDetails ClinicalRemindersDetails { get; private set; }
        public IAccessRights AccessRights { get; private set; }
        public IBackups Backups { get; private set; }
        public IBatchChecks BatchChecks { get; private set; }
        public IBatchMessageDetails BatchMessageDetails { get; private set; }
        public IBatchMessages BatchMessages { get; private set; }
        public IBillingPrice BillingPrice { get; private set; }
        public IConfigMyAppointmentNOW ConfigMyAppointmentNOW { get; private set; }
        public IConfigOptumCodeService ConfigOptumCodeService { get; private set; }
        public IConfigProcedureCategoryQuickPick ConfigProcedureCategoryQuickPick { get; private set; }
        public ICoordinators Coordinators { get; private set; }
        public ICultures Cultures { get; private set; }
        public ICustomCpts CustomCpts { get; private set; }
        public ICustomICD9s CustomICD9s { get; private set; }
        public IDiscountScheme DiscountScheme { get; private set; }
        public IDocumentHeaders DocumentHeaders { get; private set; }
        public IDocumentRetentionRules DocumentRetentionRules { get; private set; }
        public IDocumentTemplates DocumentTemplates { get; private set; }
        public IDocumentTypes DocumentTypes { get; private set; }
        public IEmployeeStatus EmployeeStatus { get; private set; }
        public IEventTypeAutobook EventTypeAutobook { get; private set; }
        public IEventTypeReminders EventTypeReminders { get; private set; }
        public IEventTypeResources EventTypeResources { get; private set; }
        public IFacialTypes FacialTypes { get; private set; }
        public IFamilyHistoryDescription FamilyHistoryDescription { get; private set; }
        public IFlatDiscountPct FlatDiscountPct { get; private set; }
        public IGlobalSettings GlobalSettings { get; private set; }
        public IHL7MessageServerLimitByProviders HL7MessageServerLimitByProviders { get; private set; }
        public IHL7MessageServerPracticeIds HL7MessageServerPracticeIds { get; private set; }
        public IHL7MessageServerProcedures HL7MessageServerProcedures { get; private set; }
        public IHL7MessageServerReferralSources HL7MessageServerReferralSources { get; private set; }
        public IHL7MessageServers HL7MessageServers { get; private set; }
        public IClinicalDocuments ClinicalDocuments { get; private set; }
        public IClinicalDocumentsHistory ClinicalDocumentsHistory { get; private set; }
        public IClinicalDocumentsPages ClinicalDocumentsPages { get; private set; }
        public IClinicalDocumentTags ClinicalDocumentTags { get; private set; }
        /// <summary>
        /// GetEntityNameFromType keeps the underscores, returning "If_Marketing_Config" for this
        /// class unchanged.
        /// </summary>
        public IIf_Marketing_Config If_Marketing_Config { get; private set; }
        public IImageCategories ImageCategories { get; private set; }
        public IImages Images { get; private set; }
        public IImmunizations Immunizations { get; private set; }
        public IIncomingLabResultsStructure IncomingLabResultsStructure { get; private set; }
        public IIngenix_Status Ingenix_Status { get; private set; }
        public ILanguages Languages { get; private set; }
        public ILaserTreatmentSpot LaserTreatmentSpot { get; private set; }
        public ILaserTreatmentType LaserTreatmentType { get; private set; }
        public IListClaimStatusCategories ListClaimStatusCategories { get; private set; }
        public IListHealthStatus ListHealthStatus { get; private set; }
        public IListInsurancePlanIdTypes ListInsurancePlanIdTypes { get; private set; }
        public IListTaxonomies ListTaxonomies { get; private set; }
        public IInjectableType InjectableType { get; private set; }
        public IInsurancePlanIdNumbers InsurancePlanIdNumbers { get; private set; }
        public IInsurancePlans InsurancePlans { get; private set; }
        public IInvoiceTypes InvoiceTypes { get; private set; }
        public ILabCorpFacilities LabCorpFacilities { get; private set; }
        public ILaboratoryPlacesOfService LaboratoryPlacesOfService { get; private set; }
        /// <summary>
        /// Cpt and Cpt_Set11 on the next line are two classes, so their entity names are "Cpt" and
        /// "Cpt_Set11".
        /// </summary>
        public ICpt Cpt { get; private set; }
        public ICpt_Set11 Cpt_Set11 { get; private set; }
        public IDataPointRights DataPointRights { get; private set; }
        public IEventTypeRemindersSent EventTypeRemindersSent { get; private set; }
        public IFaxes Faxes { get; private set; }
        public IFaxesDownload FaxesDownload { get; private set; }
        /// <summary>
        /// Lists is one endpoint of its own. The many List-prefixed properties are separate classes
        /// that do not pass through it.
        /// </summary>
        public ILists Lists { get; private set; }
        public IListUmlsValueSets ListUmlsValueSets { get; private set; }
        public IMaritalStatus MaritalStatus { get; private set; }
        public IMedicaidAgencies MedicaidAgencies { get; private set; }
        public IMedicareFeeSchedule MedicareFeeSchedule { get; private set; }
        public IMedicationDosesUnits MedicationDosesUnits { get; private set; }
        public IClinicalProceduresICD9cm_codes ClinicalProceduresICD9cm_codes { get; private set; }
        public IClinicalSurgeryDiagnosis ClinicalSurgeryDiagnosis { get; private set; }
        public IClinicalSurgeryProcedures ClinicalSurgeryProcedures { get; private set; }
        /// <summary>
        /// ComplianceDashboard and the four stage variants that follow are five separate objects.
        /// Each stage class sends to its own route name, as ComplianceDashboardStage20142 does with
        /// "ComplianceDashboardStage20142".
        /// </summary>
        public IComplianceDashboard ComplianceDashboard { get; private set; }
        public IComplianceDashboardStage20141 ComplianceDashboardStage20141 { get; private set; }
        /// <summary>
        /// Behind this sits ComplianceDashboardStage20142. Its Get and Update use the bare route.
        /// GetCoreObjectivesRows posts two integer id lists. ExistsItem returns a bool from a GET.
        /// Insert returns an int and passes WebExecuteType.INSERT_OR_UPDATE_OR_DELETE.
        /// </summary>
        public IComplianceDashboardStage20142 ComplianceDashboardStage20142 { get; private set; }
        public IComplianceDashboardStage20151 ComplianceDashboardStage20151 { get; private set; }
        public IComplianceDashboardStage20152 ComplianceDashboardStage20152 { get; private set; }
        public IGiftCards GiftCards { get; private set; }
        public IGiftCardsHistory GiftCardsHistory { get; private set; }
        public IGroupedSalesPackages GroupedSalesPackages { get; private set; }
        public IMembershipPlanSalesPackage MembershipPlanSalesPackage { get; private set; }
        public IMembershipPlans MembershipPlans { get; private set; }
        public IMembershipPlanPromotionalDiscount MembershipPlanPromotionalDiscount { get; private set; }
        public IMembershipPlanNotifications MembershipPlanNotifications { get; private set; }
        public IMedicationRoutes MedicationRoutes { get; private set; }
        public IMedicationFrequencies MedicationFrequencies { get; private set; }
        public IHL7Errors HL7Errors { get; private set; }
        public IHL7MessageServerErrorMessages HL7MessageServerErrorMessages { get; private set; }
        public IHL7MessageServerOutgoingMessages HL7MessageServerOutgoingMessages { get; private set; }
        public IHL7MessageServerPatientPracticeIds HL7MessageServerPatientPracticeIds { get; private set; }
        public IHL7MessageServerProcessedMessages HL7MessageServerProcessedMessages { get; private set; }
        public IHL7MessageServerQueueMessages HL7MessageServerQueueMessages { get; private set; }
        public IHL7MessageServersSendADTBeforeDFT HL7MessageServersSendADTBeforeDFT { get; private set; }
        public IHL7OrderLabResults HL7OrderLabResults { get; private set; }
        public IHL7OrderLabResultsComments HL7OrderLabResultsComments { get; private set; }
        public IHCPCS HCPCS { get; private set; }
        public IICD_Snomed ICD_Snomed { get; private set; }
        public IICD9cm ICD9cm { get; private set; }
        public IIncomingCareSummaries IncomingCareSummaries { get; private set; }
        public IIncomingLabResultValues IncomingLabResultValues { get; private set; }
        public IInventoryAdjustments InventoryAdjustments { get; private set; }
        public IInventoryByLocation InventoryByLocation { get; private set; }
        public IInventoryByLocationChanges InventoryByLocationChanges { get; private set; }
        public ILabResults LabResults { get; private set; }
        public IORCost ORCost { get; private set; }
        public IOrderTemplate_Loinc_Categories OrderTemplate_Loinc_Categories { get; private set; }
        public IOrderTemplate_Loincs OrderTemplate_Loincs { get; private set; }
        public IOrderTemplateComments OrderTemplateComments { get; private set; }
        public IOrderTemplateLocations OrderTemplateLocations { get; private set; }
        public IOrderTemplates OrderTemplates { get; private set; }
        public IOrderTemplateServices OrderTemplateServices { get; private set; }
        public IPackageDocumentTemplates PackageDocumentTemplates { get; private set; }
        public IPackageProducts PackageProducts { get; private set; }
        public IPackages Packages { get; private set; }
        public IPathologySites PathologySites { get; private set; }
        public ILoinc Loinc { get; private set; }
        public IMedicaidFees MedicaidFees { get; private set; }
        public IMedicareFees MedicareFees { get; private set; }
        public IMyJaltaLioSyncHistory MyJaltaLioSyncHistory { get; private set; }
        public INewLookNowLeadFiles NewLookNowLeadFiles { get; private set; }
        public INewLookNowLeadResults NewLookNowLeadResults { get; private set; }
        public INewLookNowLeads NewLookNowLeads { get; private set; }
        public IOfficeAppointments OfficeAppointments { get; private set; }
        public IOfficeApptExceptions OfficeApptExceptions { get; private set; }
        public IOfficeApptResources OfficeApptResources { get; private set; }
        public IOnlineAppointments OnlineAppointments { get; private set; }
        public IOrderDiagnoses OrderDiagnoses { get; private set; }
        public IOrderHistology OrderHistology { get; private set; }
        public IOrders Orders { get; private set; }
        public IOrderServices OrderServices { get; private set; }
        public IProductChanges ProductChanges { get; private set; }
        public IPatientBillPaymentDetailAdjustments PatientBillPaymentDetailAdjustments { get; private set; }
        public IPatientBillPayments PatientBillPayments { get; private set; }
        public IPatientBillPaymentsHistory PatientBillPaymentsHistory { get; private set; }
        public IPatientBillProblems PatientBillProblems { get; private set; }
        public IPatientAlert PatientAlert { get; private set; }
        public IPatientAlertByPatient PatientAlertByPatient { get; private set; }
        public IPatientAppointmentChanges PatientAppointmentChanges { get; private set; }
        public IPatientAppointmentConfirmationCode PatientAppointmentConfirmationCode { get; private set; }
        public IPatientAppointmentProcedureOfInterests PatientAppointmentProcedureOfInterests { get; private set; }
        public IPatientAppointments PatientAppointments { get; private set; }
        public IPatientApptResources PatientApptResources { get; private set; }
        public IPatientAwardPoints PatientAwardPoints { get; private set; }
        public IPatientBillPaymentDetail PatientBillPaymentDetail { get; private set; }
        public IPatientAccessRights PatientAccessRights { get; private set; }
        public IPathologyTypes PathologyTypes { get; private set; }
        public IPatientDocumentViews PatientDocumentViews { get; private set; }
        public IPatientLanguages PatientLanguages { get; private set; }
        public IPatientListRuleDetails PatientListRuleDetails { get; private set; }
        public IPatientListRules PatientListRules { get; private set; }
        public IPatientMembershipPlans PatientMembershipPlans { get; private set; }
        /// <summary>
        /// JaltaLioCloud is an ordinary endpoint with Client = this; nothing in Login or Dispose
        /// calls it.
        /// </summary>
        public IJaltaLioCloud JaltaLioCloud { get; private set; }
        public IPaymentTypes PaymentTypes { get; private set; }
        public IPhoneTreeDays PhoneTreeDays { get; private set; }
        public IPhotoProcedures PhotoProcedures { get; private set; }
        public IPatientBills PatientBills { get; private set; }
        public IPatientBillsClaimProcessing PatientBillsClaimProcessing { get; private set; }
        public IPatientBillsLocksLog PatientBillsLocksLog { get; private set; }
        public IPatientBillsWithBalanceDue PatientBillsWithBalanceDue { get; private set; }
        public IPatientBillWriteOffDetail PatientBillWriteOffDetail { get; private set; }
        public IPatientChargeDetail PatientChargeDetail { get; private set; }
        public IPatientChargeDetailSkipPatientDiscounts PatientChargeDetailSkipPatientDiscounts { get; private set; }
        public IPatientChargeProcedures PatientChargeProcedures { get; private set; }
        public IPatientCharges PatientCharges { get; private set; }
        public IPatientChargeTotals PatientChargeTotals { get; private set; }
        public IPatientInsurance PatientInsurance { get; private set; }
        public IPatientInsuranceVerifications PatientInsuranceVerifications { get; private set; }
        public IPatientPermAddress PatientPermAddress { get; private set; }
        public IPatientPersonalInfo PatientPersonalInfo { get; private set; }
        public IPatientPhotos PatientPhotos { get; private set; }
        public IProviderPhotos ProviderPhotos { get; private set; }
        public IPatientPreCertificationCommunications PatientPreCertificationCommunications { get; private set; }
        public IPatientPreCertificationProcedures PatientPreCertificationProcedures { get; private set; }
        public IPatientPrescriptionDownloads PatientPrescriptionDownloads { get; private set; }
        public IPatientPresentAddress PatientPresentAddress { get; private set; }
        public IPatientQuotes PatientQuotes { get; private set; }
        public IPhotoSearches PhotoSearches { get; private set; }
        public IAppointmentSync AppointmentSync { get; private set; }
        public IPrescriberLocations PrescriberLocations { get; private set; }
        public IPrescribers Prescribers { get; private set; }
        public IProblems Problems { get; private set; }
        public IProcedureFeesByLocation ProcedureFeesByLocation { get; private set; }
        public IPhotoTags PhotoTags { get; private set; }
        public IPostponeReason PostponeReason { get; private set; }
        /// <summary>
        /// Storage, StorageLocations and DeploymentStorage are three separate classes with three
        /// entity names, even though their names overlap.
        /// </summary>
        public IStorage Storage { get; private set; }
        public IPatientRaces PatientRaces { get; private set; }
        public IPatientReferrals PatientReferrals { get; private set; }
        public IPatientRegistrationFields PatientRegistrationFields { get; private set; }
        public IPatientRegNotes PatientRegNotes { get; private set; }
        public IPatientRespParty PatientRespParty { get; private set; }
        public IPatients Patients { get; private set; }
        public IProductVendors ProductVendors { get; private set; }
        public IProducts Products { get; private set; }
        public IProductCategories ProductCategories { get; private set; }
        public IProcedureSalesPackages ProcedureSalesPackages { get; private set; }
        public IProcedureProducts ProcedureProducts { get; private set; }
        public IPatientClinicalReminders PatientClinicalReminders { get; private set; }
        public IPatientCommunicationClinicalDocuments PatientCommunicationClinicalDocuments { get; private set; }
        public IPatientConsent PatientConsent { get; private set; }
        public IPatientCreditDetail PatientCreditDetail { get; private set; }
        public IPatientDiscounts PatientDiscounts { get; private set; }
        public IPatientEmergencyContact PatientEmergencyContact { get; private set; }
        public IPatientEmployerAddress PatientEmployerAddress { get; private set; }
        public IPatientEncounterNotes PatientEncounterNotes { get; private set; }
        public IPatientMobileEncounterNotes PatientMobileEncounterNotes { get; private set; }
        public IPatientMobileEncounterNotesSitemaps PatientMobileEncounterNotesSitemaps { get; private set; }
        public IPromotionalDiscountFacilities PromotionalDiscountFacilities { get; private set; }
        public IPromotionalDiscountInvoiceTypes PromotionalDiscountInvoiceTypes { get; private set; }
        public IPromotionalDiscountManufacturers PromotionalDiscountManufacturers { get; private set; }
        public IPromotionalDiscountProductCategories PromotionalDiscountProductCategories { get; private set; }
        public IPromotionalDiscountProcedures PromotionalDiscountProcedures { get; private set; }
        public IPromotionalDiscountProducts PromotionalDiscountProducts { get; private set; }
        public IPromotionalDiscounts PromotionalDiscounts { get; private set; }
        public IPromotionalDiscountVendors PromotionalDiscountVendors { get; private set; }
        public IPatientsCareCredit PatientsCareCredit { get; private set; }
        public IPatientSelected PatientSelected { get; private set; }
        public IPatientStickyNotes PatientStickyNotes { get; private set; }
        public IPatientTPSteps PatientTPSteps { get; private set; }
        public IPatientTreatmentPlans PatientTreatmentPlans { get; private set; }
        public IPatientTreatmentStageLog PatientTreatmentStageLog { get; private set; }
        public IPatientTreatReasonPlanCancel PatientTreatReasonPlanCancel { get; private set; }
        public IPatientTreatReasonPTExit PatientTreatReasonPTExit { get; private set; }
        public IPatientTreatReasonSurgCancel PatientTreatReasonSurgCancel { get; private set; }
        public IQuestions Questions { get; private set; }
        public IRefSourcePayments RefSourcePayments { get; private set; }
        public IReleaseCCRs ReleaseCCRs { get; private set; }
        public IReportSearches ReportSearches { get; private set; }
        public IRXOrderXmlRequests RXOrderXmlRequests { get; private set; }
        public ISalesPackageDetails SalesPackageDetails { get; private set; }
        public ISalesPackageDiscounts SalesPackageDiscounts { get; private set; }
        public IQuestionTemplates QuestionTemplates { get; private set; }
        public IReasonPlanCancel ReasonPlanCancel { get; private set; }
        public IReasonPTExit ReasonPTExit { get; private set; }
        public IReasonSurgCancel ReasonSurgCancel { get; private set; }
        public ISalesPackages SalesPackages { get; private set; }
        public ISalesPackageTotals SalesPackageTotals { get; private set; }
        public IReligion Religion { get; private set; }
        public ISlides Slides { get; private set; }
        public ISlideShows SlideShows { get; private set; }
        public ISmsReceived SmsReceived { get; private set; }
        public ISmsReceivedImages SmsReceivedImages { get; private set; }
        public ISubTestNames SubTestNames { get; private set; }
        public ITestNames TestNames { get; private set; }
        public ITestResults TestResults { get; private set; }
        public ITimeClockPayRates TimeClockPayRates { get; private set; }
        /// <summary>
        /// Spelled TimeClockSesions in the property, the interface and the class;
        /// GetEntityNameFromType returns exactly that spelling, so the class name and this property
        /// have to stay identical.
        /// </summary>
        public ITimeClockSesions TimeClockSesions { get; private set; }
        public ITimeClockUserFacilities TimeClockUserFacilities { get; private set; }
        public IPayeezyTransactions PayeezyTransactions { get; private set; }
        public IPaymentProcessingMgmt PaymentProcessingMgmt { get; private set; }
        public IPendingPrescriptionMessages PendingPrescriptionMessages { get; private set; }
        public IPharmaciesFromPrescribeService PharmaciesFromPrescribeService { get; private set; }
        /// <summary>
        /// PivotTables35 and Reports35 are distinct from the plain Reports and UserReports
        /// endpoints, each with its own class and entity name.
        /// </summary>
        public IPivotTables35 PivotTables35 { get; private set; }
        public IPrescriptionDetails PrescriptionDetails { get; private set; }
        public IPrescriptions Prescriptions { get; private set; }
        public IUserCommissionFacilities UserCommissionFacilities { get; private set; }
        public IUserCommissionInvoiceTypes UserCommissionInvoiceTypes { get; private set; }
        public IUserCommissionProcedures UserCommissionProcedures { get; private set; }
        public IUserCommissionProducts UserCommissionProducts { get; private set; }
        public IUserCommissions UserCommissions { get; private set; }
        public IUserCommissionSliding UserCommissionSliding { get; private set; }
        public IUserFavorites UserFavorites { get; private set; }
        public IUserKeyValues UserKeyValues { get; private set; }
        public IUserKeyValuesPivotTables UserKeyValuesPivotTables { get; private set; }
        public IUserNotes UserNotes { get; private set; }
        public IUserPatientDocumentViews UserPatientDocumentViews { get; private set; }
        public IUserProviders UserProviders { get; private set; }
        public IUserReports UserReports { get; private set; }
        public IUserSettings UserSettings { get; private set; }
        public IUserSyncAppointmentResources UserSyncAppointmentResources { get; private set; }
        public IReasonDiscount ReasonDiscount { get; private set; }
        /// <summary>
        /// Versions is separate from PublishedVersions, PracticesVersions, Practices_Versions and
        /// ReleasesVersions below; all five are different classes.
        /// </summary>
        public IVersions Versions { get; private set; }
        public IWaitlist Waitlist { get; private set; }
        public IWaitListScheduleResource WaitListScheduleResource { get; private set; }
        public IPaymentMethods PaymentMethods { get; private set; }
        public IRaces Races { get; private set; }
        public IRefSourceItems RefSourceItems { get; private set; }
        public IReports35 Reports35 { get; private set; }
        public IUsers Users { get; private set; }
        public IReviewSystems ReviewSystems { get; private set; }
        public IRightNames RightNames { get; private set; }
        public IRolePatientDocumentViews RolePatientDocumentViews { get; private set; }
        public IRoles Roles { get; private set; }
        public IRoleWorkflowDocumentViews RoleWorkflowDocumentViews { get; private set; }
        public ISchedule Schedule { get; private set; }
        public IScheduleApptResources ScheduleApptResources { get; private set; }
        public IScheduleBlock ScheduleBlock { get; private set; }
        public IScheduleBlockApptResources ScheduleBlockApptResources { get; private set; }
        public IScheduleBlockEventTypes ScheduleBlockEventTypes { get; private set; }
        public IScheduleBlockFacilities ScheduleBlockFacilities { get; private set; }
        public IScheduleFacilities ScheduleFacilities { get; private set; }
        public IServiceFacilityProcedures ServiceFacilityProcedures { get; private set; }
        public IStorageLocations StorageLocations { get; private set; }
        public IZipCodeValidator ZipCodeValidator { get; private set; }
        public ITreatmentPlanStages TreatmentPlanStages { get; private set; }
        public ITreatmentPlanSteps TreatmentPlanSteps { get; private set; }
        public ITreatmentStage TreatmentStage { get; private set; }
        public ITreatmentStageSteps TreatmentStageSteps { get; private set; }
        public ITreatmentSteps TreatmentSteps { get; private set; }
        public IUserApptResourceGroupResources UserApptResourceGroupResources { get; private set; }
        public IUserApptResourceGroups UserApptResourceGroups { get; private set; }
        public IUserApptViewConfiguration UserApptViewConfiguration { get; private set; }
        public IUserRoles UserRoles { get; private set; }
        public IUserWorkflowDocumentViews UserWorkflowDocumentViews { get; private set; }
        public IWorkflowDocumentViews WorkflowDocumentViews { get; private set; }
        public ISmokingStatus SmokingStatus { get; private set; }
        public ISnippets Snippets { get; private set; }
        public ISocialHistoryDescriptions SocialHistoryDescriptions { get; private set; }
        public IStaff Staff { get; private set; }
        public ISurveys Surveys { get; private set; }
        public ITabs Tabs { get; private set; }
        public ITaxTypes TaxTypes { get; private set; }
        public IVaccines Vaccines { get; private set; }
        public ISalesPackagesTypes SalesPackagesTypes { get; private set; }
        public IDeletedPhotos DeletedPhotos { get; private set; }
        public IAllergiesFromPrescribeService AllergiesFromPrescribeService { get; private set; }
        public IMedicationsFromPrescribeService MedicationsFromPrescribeService { get; private set; }
        public IPrescriptionDownloads PrescriptionDownloads { get; private set; }
        public IReports Reports { get; private set; }
        public IChiefComplaints ChiefComplaints { get; private set; }
        public IChiefComplaintLocation ChiefComplaintLocation { get; private set; }
        public IChiefComplaintSize ChiefComplaintSize { get; private set; }
        public ILaboratories Laboratories { get; private set; }
        public IListMedicationDrugClass ListMedicationDrugClass { get; private set; }
        public IDBScripts DBScripts { get; private set; }
        public IScheduleBlockExceptions ScheduleBlockExceptions { get; private set; }
        public ICQM CQM { get; private set; }
        public IPractices Practices { get; private set; }
        public IBookerEmployees BookerEmployees { get; private set; }
        public IBookerLocations BookerLocations { get; private set; }
        public IBookerTreatments BookerTreatments { get; private set; }
        public IBookerSync BookerSync { get; private set; }
        public IDeploymentStorage DeploymentStorage { get; private set; }
        public IHL7Messages HL7Messages { get; private set; }
        /// <summary>
        /// PracticesVersions and Practices_Versions further down differ only by the underscore, yet
        /// they are two classes whose entity names are "PracticesVersions" and
        /// "Practices_Versions".
        /// </summary>
        public IPracticesVersions PracticesVersions { get; private set; }
        public IPrograms Programs { get; private set; }
        public IPublishedVersions PublishedVersions { get; private set; }
        public IPractices_Versions Practices_Versions { get; private set; }
        public IReportTypes ReportTypes { get; private set; }
        public IUpgradeActions UpgradeActions { get; private set; }
        public IENSInterface ENSInterface { get; private set; }
        public IOptumCodeService OptumCodeService { get; private set; }
        public IDataPoints DataPoints { get; private set; }
        public IMyJaltaLio MyJaltaLio { get; private set; }
        public IScheduleManagement ScheduleManagement { get; private set; }
        public IReleases Releases { get; private set; }
        public IReleasesVersions ReleasesVersions { get; private set; }
        public ICdaDocument CdaDocument { get; private set; }
        public ICCDInterface CCDInterface { get; private set; }
        /// <summary>
        /// The Log endpoint is a data access object like the others; Login writes its trace label
        /// to TracingClient and never touches this property.
        /// </summary>
        public ILog Log { get; private set; }
        public ILogStreams LogStreams { get; private set; }
        public ISettings Settings { get; private set; }
        public ITriggers Triggers { get; private set; }
        public IReceived Received { get; private set; }
        public IConfigRamp ConfigRamp { get; private set; }
        public IRampLeads RampLeads { get; private set; }
        public IRampLeadsProceduresOfInterest RampLeadsProceduresOfInterest { get; private set; }
        public IPatientBillPaymentGratuity PatientBillPaymentGratuity { get; private set; }
        public ICareCreditNightlyBatch CareCreditNightlyBatch { get; private set; }
        public ICareCreditNightlyBatchRequests CareCreditNightlyBatchRequests { get; private set; }
        public IOrderTemplateLabcorpAccounts OrderTemplateLabcorpAccounts { get; private set; }
        public IOfficeAppointmentChanges OfficeAppointmentChanges { get; private set; }
        public IOfficeApptExceptionsChanges OfficeApptExceptionsChanges { get; private set; }
        public ISkinTypes SkinTypes { get; private set; }
        public IBatchScanning BatchScanning { get; private set; }
        public IBatchScanningDocuments BatchScanningDocuments { get; private set; }
        public IGoogleCalendarSync GoogleCalendarSync { get; private set; }
        /// <summary>
        /// Logins is an endpoint and is not used by the Login method above, which signs in through
        /// GetToken alone.
        /// </summary>
        public ILogins Logins { get; private set; }
        public IDevices Devices { get; private set; }
        public IOperatingSystems OperatingSystems { get; private set; }
        public IOrderTemplateProfiles OrderTemplateProfiles { get; private set; }
        public IPayers Payers { get; private set; }
        public IRamp Ramp { get; private set; }
        public IReminderActions ReminderActions { get; private set; }
        public IBooker Booker { get; private set; }
        public ITelnyxEvents TelnyxEvents { get; private set; }
        /// <summary>
        /// Sms, SmsMessages and SmsReceived are three separate classes; SmsMessages is also one of
        /// the last assignments in the constructor.
        /// </summary>
        public ISms Sms { get; private set; }
        public ISmsMessages SmsMessages { get; private set; }
        public ICareCredit CareCredit { get; private set; }
        public ICareCreditLog CareCreditLog { get; private set; }
        public IMyJaltaLioMessages MyJaltaLioMessages { get; private set; }
        public IPatientAspire PatientAspire { get; private set; }
        public IHL7 HL7 { get; private set; }
        public IPrescribe Prescribe { get; private set; }
        /// <summary>
        /// The spelling TextPageUnsuscribed is shared by the interface, the class and this
        /// property, and it is what GetEntityNameFromType returns.
        /// </summary>
        public ITextPageUnsuscribed TextPageUnsuscribed { get; private set; }
        public ICalendar Calendar { get; private set; }
        public IEmailServers EmailServers { get; private set; }
        public IGoToMeetingAuthEvents GoToMeetingAuthEvents { get; private set; }
        public IUsersGoToMeeting UsersGoToMeeting { get; private set; }
        public IPatientAppointmentTelehealth PatientAppointmentTelehealth { get; private set; }
        public IPayrixCreditCards PayrixCreditCards { get; private set; }
        public IPayrixTransactions PayrixTransactions { get; private set; }
        /// <summary>
        /// Payrix stands apart from PayrixCreditCards, PayrixTransactions and PayrixMerchants; each
        /// of the four is its own object on this client.
        /// </summary>
        public IPayrix Payrix { get; private set; }
        public IMerchantsMapping MerchantsMapping { get; private set; }
        public IPayrixMerchants PayrixMerchants { get; private set; }
        /// <summary>
        /// Behind this sits ClinicalVitaminsSupplements. It builds each route with WebUrl.Action,
        /// reads with GET, inserts with POST returning an int, updates with PUT and deletes with
        /// DELETE. Its Update sends no Fullscript ids, although Insert does.
        /// </summary>
        public IClinicalVitaminsSupplements ClinicalVitaminsSupplements { get; private set; }
        /// <summary>
        /// ClinicalVitaminsSupplements.Insert carries Fullscript id strings as plain arguments and
        /// never calls this endpoint or the other Fullscript ones.
        /// </summary>
        public IFullscript Fullscript { get; private set; }
        public IFullscriptEvents FullscriptEvents { get; private set; }
        public IFullscriptPatients FullscriptPatients { get; private set; }
        public IFullscriptTokens FullscriptTokens { get; private set; }
        public IPracticesGroups PracticesGroups { get; private set; }
        public IEventTypeServiceFacilities EventTypeServiceFacilities { get; private set; }
        public IFinancialReconciliations FinancialReconciliations { get; private set; }
        public IEFax EFax { get; private set; }
        public IEFaxEvents EFaxEvents { get; private set; }
        public IPNUsers PNUsers { get; private set; }
        public IPNIntegrations PNIntegrations { get; private set; }
        public IPNIntegrationsPatients PNIntegrationsPatients { get; private set; }
        public ICherry Cherry { get; private set; }
        public ICherryEvents CherryEvents { get; private set; }
        public IPNExports PNExports { get; private set; }
        public IMergeTags MergeTags { get; private set; }
        public IEmailSending EmailSending { get; private set; }
        public IBooking Booking { get; private set; }
        public IRXIntegration RXIntegration { get; private set; }
        public IPatientRecord PatientRecord { get; private set; }
        public IBilling Billing { get; private set; }
        public IScheduling Scheduling { get; private set; }
        public IAppointmentCategories AppointmentCategories { get; private set; }
        public IPatientMyJaltaLioSync PatientMyJaltaLioSync { get; private set; }
        public IPatientCoverWell PatientCoverWell { get; private set; }
        public IReporting Reporting { get; private set; }
        public ISwellIntegration SwellIntegration { get; private set; }
        public IChargesPaymentsAdjustmentsReportLastGenerated ChargesPaymentsAdjustmentsReportLastGenerated { get; private set; }
        public IWalnut Walnut { get; private set; }
        public ITeamManagement TeamManagement { get; private set; }
        public IPatientsConfiguration PatientsConfiguration { get; private set; }
        public IConfigurationSync ConfigurationSync { get; private set; }
        /// <summary>
        /// Behind this sits Communications, whose four methods each POST named arguments with
        /// WebExecuteType.BLL and return a string or a consent object.
        /// </summary>
        public ICommunications Communications { get; private set; }
        /// <summary>
        /// Notifications is declared last but is assigned before SmsMessages and Communications in
        /// the constructor; nothing depends on that order.
        /// </summary>
        public INotifications Notifications { get; private set; }

        /// <summary>
        /// Builds every endpoint and gives each one this client as its Client. An endpoint reaches
        /// the token and credentials only through that link, which is why no endpoint can be used
        /// on its own without this object. Creating a client does not sign in; Login has to run
        /// before endpoint calls that need a token.
        /// </summary>
        public DataAccessClient()
        {
            // Each initializer sets Client right after construction. A newly added endpoint needs
            // the same "Client = this" here, and a matching property above, to share the sign-in.
            ClinicalAuditTrail = new ClinicalAuditTrail { Client = this };
            // In an object initializer the class constructor runs first and Client is assigned
            // afterward, so Client is not yet this client while ClinicalOtherProviders or any
            // other endpoint is being constructed.
            ClinicalOtherProviders = new ClinicalOtherProviders { Client = this };
            ReferringDoctors = new ReferringDoctors { Client = this };
            PatientHandouts = new PatientHandouts { Client = this };
            PatientNotes = new PatientNotes { Client = this };
            PatientCommunications = new PatientCommunications { Client = this };
            PatientProceduresOfInterest2 = new PatientProceduresOfInterest2 { Client = this };
            PatientSecureMessages = new PatientSecureMessages { Client = this };
            PatientPrintOuts = new PatientPrintOuts { Client = this };
            Tasks = new Tasks { Client = this };
            ClinicalFamilyHistory = new ClinicalFamilyHistory { Client = this };
            ClinicalHospitalizations = new ClinicalHospitalizations { Client = this };
            ClinicalPastSurgeries = new ClinicalPastSurgeries { Client = this };
            ClinicalSocialHistory = new ClinicalSocialHistory { Client = this };
            ClinicalVitalSigns = new ClinicalVitalSigns { Client = this };
            Providers = new Providers { Client = this };
            // DataSetCaching receives the same client as every other endpoint; it is not wired to
            // CacheClient, which is set only from outside.
            DataSetCaching = new DataSetCaching { Client = this };
            ClinicalProblems = new ClinicalProblems { Client = this };
            ClinicalChiefComplaints = new ClinicalChiefComplaints { Client = this };
            ClinicalImplants = new ClinicalImplants { Client = this };
            ClinicalMassages = new ClinicalMassages { Client = this };
            ClinicalTEFillVolumeRecords = new ClinicalTEFillVolumeRecords { Client = this };
            ClinicalTissueExpanders = new ClinicalTissueExpanders { Client = this };
            Anesthesiologists = new Anesthesiologists { Client = this };
            ApptFlowStatuses = new ApptFlowStatuses { Client = this };
            BestTimeToCall = new BestTimeToCall { Client = this };
            Carriers = new Carriers { Client = this };
            Cities = new Cities { Client = this };
            Countries = new Countries { Client = this };
            DocumentStatuses = new DocumentStatuses { Client = this };
            PatientPreCertifications = new PatientPreCertifications { Client = this };
            PatientFamily = new PatientFamily { Client = this };
            PatientInsuranceBenefits = new PatientInsuranceBenefits { Client = this };
            Recipients = new Recipients { Client = this };
            ReleaseHistory = new ReleaseHistory { Client = this };
            ReleaseDocuments = new ReleaseDocuments { Client = this };
            EnsAccounts = new EnsAccounts { Client = this };
            Ethnics = new Ethnics { Client = this };
            ListClaimAdjustmentReasons = new ListClaimAdjustmentReasons { Client = this };
            ListClaimFrequencies = new ListClaimFrequencies { Client = this };
            ListClaimNoteReferenceCodes = new ListClaimNoteReferenceCodes { Client = this };
            ListCommunicationMethods = new ListCommunicationMethods { Client = this };
            ListDelayReasonCodes = new ListDelayReasonCodes { Client = this };
            ListImmPublicityCode = new ListImmPublicityCode { Client = this };
            ClinicalCognitiveFunctioningStatus = new ClinicalCognitiveFunctioningStatus { Client = this };
            ClinicalCarePlans = new ClinicalCarePlans { Client = this };
            ClinicalCareTeam = new ClinicalCareTeam { Client = this };
            ClinicalInstructions = new ClinicalInstructions { Client = this };
            ClinicalDiagTestsPending = new ClinicalDiagTestsPending { Client = this };
            ClinicalFutureScheduledTests = new ClinicalFutureScheduledTests { Client = this };
            ClinicalReferralsOtherProviders = new ClinicalReferralsOtherProviders { Client = this };
            ListImmRegistryStatus = new ListImmRegistryStatus { Client = this };
            ListImmRoutes = new ListImmRoutes { Client = this };
            ListImmSites = new ListImmSites { Client = this };
            ListImmSubstanceRefusal = new ListImmSubstanceRefusal { Client = this };
            ListImmVaccineFundingProgram = new ListImmVaccineFundingProgram { Client = this };
            ListInjuryTypes = new ListInjuryTypes { Client = this };
            ListInsurancePlanClassifications = new ListInsurancePlanClassifications { Client = this };
            ListInsuredAssignBenefits = new ListInsuredAssignBenefits { Client = this };
            ListLabResultAbnormalFlags = new ListLabResultAbnormalFlags { Client = this };
            ListLabResultStatusCodes = new ListLabResultStatusCodes { Client = this };
            ClinicalFacials = new ClinicalFacials { Client = this };
            ClinicalMicroderms = new ClinicalMicroderms { Client = this };
            ClinicalPeels = new ClinicalPeels { Client = this };
            ClinicalWaxings = new ClinicalWaxings { Client = this };
            ClinicalSurgeries = new ClinicalSurgeries { Client = this };
            ListLabUnitOfMeasure = new ListLabUnitOfMeasure { Client = this };
            ListMedicareSecondaryIndicators = new ListMedicareSecondaryIndicators { Client = this };
            ListPatientInsuranceType = new ListPatientInsuranceType { Client = this };
            ListPatientInsuranceTypes = new ListPatientInsuranceTypes { Client = this };
            ListPatientReleaseInformation = new ListPatientReleaseInformation { Client = this };
            ListPatientReleaseInformations = new ListPatientReleaseInformations { Client = this };
            ListPlaceOfServices = new ListPlaceOfServices { Client = this };
            ListProviderAcceptAssigns = new ListProviderAcceptAssigns { Client = this };
            ListRelationships = new ListRelationships { Client = this };
            ListSpecimenCondition = new ListSpecimenCondition { Client = this };
            ListSpecimenRejectReasons = new ListSpecimenRejectReasons { Client = this };
            ListSpecimenTypes = new ListSpecimenTypes { Client = this };
            ListVaccineInfoStatements = new ListVaccineInfoStatements { Client = this };
            ListVaccineManufacturers = new ListVaccineManufacturers { Client = this };
            MedicareSecondaryIndicator = new MedicareSecondaryIndicator { Client = this };
            Nurses = new Nurses { Client = this };
            JaltaLioClock = new JaltaLioClock { Client = this };
            PatientSignatureSourceType = new PatientSignatureSourceType { Client = this };
            PatientTypes = new PatientTypes { Client = this };
            ClinicalInjectables = new ClinicalInjectables { Client = this };
            ClinicalInjectableLots = new ClinicalInjectableLots { Client = this };
            ClinicalInjectionSites = new ClinicalInjectionSites { Client = this };
            ClinicalLaserTreatments = new ClinicalLaserTreatments { Client = this };
            ClinicalLaserTreatmentAreas = new ClinicalLaserTreatmentAreas { Client = this };
            ProviderCredentials = new ProviderCredentials { Client = this };
            ProviderRelationships = new ProviderRelationships { Client = this };
            ReasonApptCancel = new ReasonApptCancel { Client = this };
            ReasonApptConfirms = new ReasonApptConfirms { Client = this };
            SecondaryIDType = new SecondaryIDType { Client = this };
            States = new States { Client = this };
            SystemCodeType = new SystemCodeType { Client = this };
            TaskCategories = new TaskCategories { Client = this };
            ClinicalLipoMeasurements = new ClinicalLipoMeasurements { Client = this };
            ClinicalProducts = new ClinicalProducts { Client = this };
            ClinicalProcedures = new ClinicalProcedures { Client = this };
            ClinicalDiagnoses = new ClinicalDiagnoses { Client = this };
            ClinicalAllergies = new ClinicalAllergies { Client = this };
            ClinicalMedications = new ClinicalMedications { Client = this };
            ClinicalImmunizations = new ClinicalImmunizations { Client = this };
            ApptResources = new ApptResources { Client = this };
            EventType = new EventType { Client = this };
            Occupation = new Occupation { Client = this };
            Pharmacies = new Pharmacies { Client = this };
            ProcedureCategories = new ProcedureCategories { Client = this };
            Procedures = new Procedures { Client = this };
            RefSource = new RefSource { Client = this };
            ServiceFacilities = new ServiceFacilities { Client = this };
            SystemList = new SystemList { Client = this };
            TreatmentPlans = new TreatmentPlans { Client = this };
            UserFacilities = new UserFacilities { Client = this };
            AdjOnHandReasons = new AdjOnHandReasons { Client = this };
            BillingPriceMode = new BillingPriceMode { Client = this };
            BirthdayEmails = new BirthdayEmails { Client = this };
            BirthdayEmailsSent = new BirthdayEmailsSent { Client = this };
            CDSRulesAuditTrail = new CDSRulesAuditTrail { Client = this };
            ClaimBatch = new ClaimBatch { Client = this };
            ClinicalDocumentAmendments = new ClinicalDocumentAmendments { Client = this };
            AllergyReactions = new AllergyReactions { Client = this };
            AllergySeverities = new AllergySeverities { Client = this };
            AllergyTypes = new AllergyTypes { Client = this };
            AnesthesiaCost = new AnesthesiaCost { Client = this };
            AnesthesiaType = new AnesthesiaType { Client = this };
            Answers = new Answers { Client = this };
            CashDrawer = new CashDrawer { Client = this };
            CCCHPIAnswers = new CCCHPIAnswers { Client = this };
            CCCROSAnswers = new CCCROSAnswers { Client = this };
            CDSRuleDetails = new CDSRuleDetails { Client = this };
            CDSRules = new CDSRules { Client = this };
            Charts = new Charts { Client = this };
            ClinicalReminders = new ClinicalReminders { Client = this };
            ClinicalRemindersDetails = new ClinicalRemindersDetails { Client = this };
            AccessRights = new AccessRights { Client = this };
            Backups = new Backups { Client = this };
            BatchChecks = new BatchChecks { Client = this };
            BatchMessageDetails = new BatchMessageDetails { Client = this };
            BatchMessages = new BatchMessages { Client = this };
            BillingPrice = new BillingPrice { Client = this };
            ConfigMyAppointmentNOW = new ConfigMyAppointmentNOW { Client = this };
            ConfigOptumCodeService = new ConfigOptumCodeService { Client = this };
            ConfigProcedureCategoryQuickPick = new ConfigProcedureCategoryQuickPick { Client = this };
            Coordinators = new Coordinators { Client = this };
            Cultures = new Cultures { Client = this };
            CustomCpts = new CustomCpts { Client = this };
            CustomICD9s = new CustomICD9s { Client = this };
            DiscountScheme = new DiscountScheme { Client = this };
            DocumentHeaders = new DocumentHeaders { Client = this };
            DocumentRetentionRules = new DocumentRetentionRules { Client = this };
            DocumentTemplates = new DocumentTemplates { Client = this };
            DocumentTypes = new DocumentTypes { Client = this };
            EmployeeStatus = new EmployeeStatus { Client = this };
            EventTypeAutobook = new EventTypeAutobook { Client = this };
            EventTypeReminders = new EventTypeReminders { Client = this };
            EventTypeResources = new EventTypeResources { Client = this };
            FacialTypes = new FacialTypes { Client = this };
            FamilyHistoryDescription = new FamilyHistoryDescription { Client = this };
            FlatDiscountPct = new FlatDiscountPct { Client = this };
            GlobalSettings = new GlobalSettings { Client = this };
            // Each HL7MessageServer endpoint is a separate object built here; they have no link to
            // one another except this shared client.
            HL7MessageServerLimitByProviders = new HL7MessageServerLimitByProviders { Client = this };
            HL7MessageServerPracticeIds = new HL7MessageServerPracticeIds { Client = this };
            HL7MessageServerProcedures = new HL7MessageServerProcedures { Client = this };
            HL7MessageServerReferralSources = new HL7MessageServerReferralSources { Client = this };
            HL7MessageServers = new HL7MessageServers { Client = this };
            ClinicalDocuments = new ClinicalDocuments { Client = this };
            ClinicalDocumentsHistory = new ClinicalDocumentsHistory { Client = this };
            ClinicalDocumentsPages = new ClinicalDocumentsPages { Client = this };
            ClinicalDocumentTags = new ClinicalDocumentTags { Client = this };
            If_Marketing_Config = new If_Marketing_Config { Client = this };
            ImageCategories = new ImageCategories { Client = this };
            Images = new Images { Client = this };
            Immunizations = new Immunizations { Client = this };
            IncomingLabResultsStructure = new IncomingLabResultsStructure { Client = this };
            Ingenix_Status = new Ingenix_Status { Client = this };
            Languages = new Languages { Client = this };
            LaserTreatmentSpot = new LaserTreatmentSpot { Client = this };
            LaserTreatmentType = new LaserTreatmentType { Client = this };
            ListClaimStatusCategories = new ListClaimStatusCategories { Client = this };
            ListHealthStatus = new ListHealthStatus { Client = this };
            ListInsurancePlanIdTypes = new ListInsurancePlanIdTypes { Client = this };
            ListTaxonomies = new ListTaxonomies { Client = this };
            InjectableType = new InjectableType { Client = this };
            InsurancePlanIdNumbers = new InsurancePlanIdNumbers { Client = this };
            InsurancePlans = new InsurancePlans { Client = this };
            InvoiceTypes = new InvoiceTypes { Client = this };
            LabCorpFacilities = new LabCorpFacilities { Client = this };
            LaboratoryPlacesOfService = new LaboratoryPlacesOfService { Client = this };
            Cpt = new Cpt { Client = this };
            Cpt_Set11 = new Cpt_Set11 { Client = this };
            DataPointRights = new DataPointRights { Client = this };
            EventTypeRemindersSent = new EventTypeRemindersSent { Client = this };
            Faxes = new Faxes { Client = this };
            FaxesDownload = new FaxesDownload { Client = this };
            Lists = new Lists { Client = this };
            ListUmlsValueSets = new ListUmlsValueSets { Client = this };
            MaritalStatus = new MaritalStatus { Client = this };
            MedicaidAgencies = new MedicaidAgencies { Client = this };
            MedicareFeeSchedule = new MedicareFeeSchedule { Client = this };
            MedicationDosesUnits = new MedicationDosesUnits { Client = this };
            ClinicalProceduresICD9cm_codes = new ClinicalProceduresICD9cm_codes { Client = this };
            ClinicalSurgeryDiagnosis = new ClinicalSurgeryDiagnosis { Client = this };
            ClinicalSurgeryProcedures = new ClinicalSurgeryProcedures { Client = this };
            // The base dashboard and its four stage variants are built one after another, each as
            // its own instance with Client = this.
            ComplianceDashboard = new ComplianceDashboard { Client = this };
            ComplianceDashboardStage20141 = new ComplianceDashboardStage20141 { Client = this };
            // From here ComplianceDashboardStage20142 reaches the service through Client, so its
            // calls use the token and credentials that the latest Login left on this object.
            ComplianceDashboardStage20142 = new ComplianceDashboardStage20142 { Client = this };
            ComplianceDashboardStage20151 = new ComplianceDashboardStage20151 { Client = this };
            ComplianceDashboardStage20152 = new ComplianceDashboardStage20152 { Client = this };
            GiftCards = new GiftCards { Client = this };
            GiftCardsHistory = new GiftCardsHistory { Client = this };
            GroupedSalesPackages = new GroupedSalesPackages { Client = this };
            MembershipPlanSalesPackage = new MembershipPlanSalesPackage { Client = this };
            MembershipPlans = new MembershipPlans { Client = this };
            MembershipPlanPromotionalDiscount = new MembershipPlanPromotionalDiscount { Client = this };
            MembershipPlanNotifications = new MembershipPlanNotifications { Client = this };
            MedicationRoutes = new MedicationRoutes { Client = this };
            MedicationFrequencies = new MedicationFrequencies { Client = this };
            HL7Errors = new HL7Errors { Client = this };
            HL7MessageServerErrorMessages = new HL7MessageServerErrorMessages { Client = this };
            HL7MessageServerOutgoingMessages = new HL7MessageServerOutgoingMessages { Client = this };
            HL7MessageServerPatientPracticeIds = new HL7MessageServerPatientPracticeIds { Client = this };
            HL7MessageServerProcessedMessages = new HL7MessageServerProcessedMessages { Client = this };
            HL7MessageServerQueueMessages = new HL7MessageServerQueueMessages { Client = this };
            HL7MessageServersSendADTBeforeDFT = new HL7MessageServersSendADTBeforeDFT { Client = this };
            HL7OrderLabResults = new HL7OrderLabResults { Client = this };
            HL7OrderLabResultsComments = new HL7OrderLabResultsComments { Client = this };
            HCPCS = new HCPCS { Client = this };
            ICD_Snomed = new ICD_Snomed { Client = this };
            ICD9cm = new ICD9cm { Client = this };
            IncomingCareSummaries = new IncomingCareSummaries { Client = this };
            IncomingLabResultValues = new IncomingLabResultValues { Client = this };
            InventoryAdjustments = new InventoryAdjustments { Client = this };
            InventoryByLocation = new InventoryByLocation { Client = this };
            InventoryByLocationChanges = new InventoryByLocationChanges { Client = this };
            LabResults = new LabResults { Client = this };
            ORCost = new ORCost { Client = this };
            OrderTemplate_Loinc_Categories = new OrderTemplate_Loinc_Categories { Client = this };
            OrderTemplate_Loincs = new OrderTemplate_Loincs { Client = this };
            OrderTemplateComments = new OrderTemplateComments { Client = this };
            OrderTemplateLocations = new OrderTemplateLocations { Client = this };
            OrderTemplates = new OrderTemplates { Client = this };
            OrderTemplateServices = new OrderTemplateServices { Client = this };
            // Assigned inside the OrderTemplate block, although its property is declared near the
            // CareCredit batch properties; the two orders do not have to match.
            OrderTemplateLabcorpAccounts = new OrderTemplateLabcorpAccounts { Client = this };
            PackageDocumentTemplates = new PackageDocumentTemplates { Client = this };
            PackageProducts = new PackageProducts { Client = this };
            Packages = new Packages { Client = this };
            PathologySites = new PathologySites { Client = this };
            Loinc = new Loinc { Client = this };
            MedicaidFees = new MedicaidFees { Client = this };
            MedicareFees = new MedicareFees { Client = this };
            MyJaltaLioSyncHistory = new MyJaltaLioSyncHistory { Client = this };
            NewLookNowLeadFiles = new NewLookNowLeadFiles { Client = this };
            NewLookNowLeadResults = new NewLookNowLeadResults { Client = this };
            NewLookNowLeads = new NewLookNowLeads { Client = this };
            OfficeAppointments = new OfficeAppointments { Client = this };
            OfficeApptExceptions = new OfficeApptExceptions { Client = this };
            OfficeApptResources = new OfficeApptResources { Client = this };
            OnlineAppointments = new OnlineAppointments { Client = this };
            OrderDiagnoses = new OrderDiagnoses { Client = this };
            OrderHistology = new OrderHistology { Client = this };
            Orders = new Orders { Client = this };
            OrderServices = new OrderServices { Client = this };
            ProductChanges = new ProductChanges { Client = this };
            PatientBillPaymentDetailAdjustments = new PatientBillPaymentDetailAdjustments { Client = this };
            PatientBillPayments = new PatientBillPayments { Client = this };
            PatientBillPaymentsHistory = new PatientBillPaymentsHistory { Client = this };
            PatientBillProblems = new PatientBillProblems { Client = this };
            PatientAlert = new PatientAlert { Client = this };
            PatientAlertByPatient = new PatientAlertByPatient { Client = this };
            PatientAppointmentChanges = new PatientAppointmentChanges { Client = this };
            PatientAppointmentConfirmationCode = new PatientAppointmentConfirmationCode { Client = this };
            PatientAppointmentProcedureOfInterests = new PatientAppointmentProcedureOfInterests { Client = this };
            PatientAppointments = new PatientAppointments { Client = this };
            PatientApptResources = new PatientApptResources { Client = this };
            PatientAwardPoints = new PatientAwardPoints { Client = this };
            PatientBillPaymentDetail = new PatientBillPaymentDetail { Client = this };
            PatientAccessRights = new PatientAccessRights { Client = this };
            PathologyTypes = new PathologyTypes { Client = this };
            PatientDocumentViews = new PatientDocumentViews { Client = this };
            PatientLanguages = new PatientLanguages { Client = this };
            PatientListRuleDetails = new PatientListRuleDetails { Client = this };
            PatientListRules = new PatientListRules { Client = this };
            PatientMembershipPlans = new PatientMembershipPlans { Client = this };
            JaltaLioCloud = new JaltaLioCloud { Client = this };
            PaymentTypes = new PaymentTypes { Client = this };
            PhoneTreeDays = new PhoneTreeDays { Client = this };
            PhotoProcedures = new PhotoProcedures { Client = this };
            PatientBills = new PatientBills { Client = this };
            PatientBillsClaimProcessing = new PatientBillsClaimProcessing { Client = this };
            PatientBillsLocksLog = new PatientBillsLocksLog { Client = this };
            PatientBillsWithBalanceDue = new PatientBillsWithBalanceDue { Client = this };
            PatientBillWriteOffDetail = new PatientBillWriteOffDetail { Client = this };
            PatientChargeDetail = new PatientChargeDetail { Client = this };
            PatientChargeDetailSkipPatientDiscounts = new PatientChargeDetailSkipPatientDiscounts { Client = this };
            PatientChargeProcedures = new PatientChargeProcedures { Client = this };
            PatientCharges = new PatientCharges { Client = this };
            PatientChargeTotals = new PatientChargeTotals { Client = this };
            PatientInsurance = new PatientInsurance { Client = this };
            PatientInsuranceVerifications = new PatientInsuranceVerifications { Client = this };
            PatientPermAddress = new PatientPermAddress { Client = this };
            PatientPersonalInfo = new PatientPersonalInfo { Client = this };
            PatientPhotos = new PatientPhotos { Client = this };
            ProviderPhotos = new ProviderPhotos { Client = this };
            PatientPreCertificationCommunications = new PatientPreCertificationCommunications { Client = this };
            PatientPreCertificationProcedures = new PatientPreCertificationProcedures { Client = this };
            PatientPrescriptionDownloads = new PatientPrescriptionDownloads { Client = this };
            PatientPresentAddress = new PatientPresentAddress { Client = this };
            PatientQuotes = new PatientQuotes { Client = this };
            PhotoSearches = new PhotoSearches { Client = this };
            AppointmentSync = new AppointmentSync { Client = this };
            PrescriberLocations = new PrescriberLocations { Client = this };
            Prescribers = new Prescribers { Client = this };
            Problems = new Problems { Client = this };
            ProcedureFeesByLocation = new ProcedureFeesByLocation { Client = this };
            PhotoTags = new PhotoTags { Client = this };
            PostponeReason = new PostponeReason { Client = this };
            Storage = new Storage { Client = this };
            PatientRaces = new PatientRaces { Client = this };
            PatientReferrals = new PatientReferrals { Client = this };
            PatientRegistrationFields = new PatientRegistrationFields { Client = this };
            PatientRegNotes = new PatientRegNotes { Client = this };
            PatientRespParty = new PatientRespParty { Client = this };
            Patients = new Patients { Client = this };
            ProductVendors = new ProductVendors { Client = this };
            Products = new Products { Client = this };
            ProductCategories = new ProductCategories { Client = this };
            ProcedureSalesPackages = new ProcedureSalesPackages { Client = this };
            ProcedureProducts = new ProcedureProducts { Client = this };
            PatientClinicalReminders = new PatientClinicalReminders { Client = this };
            PatientCommunicationClinicalDocuments = new PatientCommunicationClinicalDocuments { Client = this };
            PatientConsent = new PatientConsent { Client = this };
            PatientCreditDetail = new PatientCreditDetail { Client = this };
            PatientDiscounts = new PatientDiscounts { Client = this };
            PatientEmergencyContact = new PatientEmergencyContact { Client = this };
            PatientEmployerAddress = new PatientEmployerAddress { Client = this };
            PatientEncounterNotes = new PatientEncounterNotes { Client = this };
            PatientMobileEncounterNotes = new PatientMobileEncounterNotes { Client = this };
            PatientMobileEncounterNotesSitemaps = new PatientMobileEncounterNotesSitemaps { Client = this };
            PromotionalDiscountFacilities = new PromotionalDiscountFacilities { Client = this };
            PromotionalDiscountInvoiceTypes = new PromotionalDiscountInvoiceTypes { Client = this };
            PromotionalDiscountManufacturers = new PromotionalDiscountManufacturers { Client = this };
            PromotionalDiscountProductCategories = new PromotionalDiscountProductCategories { Client = this };
            PromotionalDiscountProcedures = new PromotionalDiscountProcedures { Client = this };
            PromotionalDiscountProducts = new PromotionalDiscountProducts { Client = this };
            PromotionalDiscounts = new PromotionalDiscounts { Client = this };
            PromotionalDiscountVendors = new PromotionalDiscountVendors { Client = this };
            PatientsCareCredit = new PatientsCareCredit { Client = this };
            PatientSelected = new PatientSelected { Client = this };
            PatientStickyNotes = new PatientStickyNotes { Client = this };
            PatientTPSteps = new PatientTPSteps { Client = this };
            PatientTreatmentPlans = new PatientTreatmentPlans { Client = this };
            PatientTreatmentStageLog = new PatientTreatmentStageLog { Client = this };
            PatientTreatReasonPlanCancel = new PatientTreatReasonPlanCancel { Client = this };
            PatientTreatReasonPTExit = new PatientTreatReasonPTExit { Client = this };
            PatientTreatReasonSurgCancel = new PatientTreatReasonSurgCancel { Client = this };
            Questions = new Questions { Client = this };
            RefSourcePayments = new RefSourcePayments { Client = this };
            ReleaseCCRs = new ReleaseCCRs { Client = this };
            ReportSearches = new ReportSearches { Client = this };
            RXOrderXmlRequests = new RXOrderXmlRequests { Client = this };
            SalesPackageDetails = new SalesPackageDetails { Client = this };
            SalesPackageDiscounts = new SalesPackageDiscounts { Client = this };
            QuestionTemplates = new QuestionTemplates { Client = this };
            ReasonPlanCancel = new ReasonPlanCancel { Client = this };
            ReasonPTExit = new ReasonPTExit { Client = this };
            ReasonSurgCancel = new ReasonSurgCancel { Client = this };
            SalesPackages = new SalesPackages { Client = this };
            SalesPackageTotals = new SalesPackageTotals { Client = this };
            Religion = new Religion { Client = this };
            Slides = new Slides { Client = this };
            SlideShows = new SlideShows { Client = this };
            SmsReceived = new SmsReceived { Client = this };
            SmsReceivedImages = new SmsReceivedImages { Client = this };
            SubTestNames = new SubTestNames { Client = this };
            TestNames = new TestNames { Client = this };
            TestResults = new TestResults { Client = this };
            TimeClockPayRates = new TimeClockPayRates { Client = this };
            TimeClockSesions = new TimeClockSesions { Client = this };
            TimeClockUserFacilities = new TimeClockUserFacilities { Client = this };
            PayeezyTransactions = new PayeezyTransactions { Client = this };
            PaymentProcessingMgmt = new PaymentProcessingMgmt { Client = this };
            PendingPrescriptionMessages = new PendingPrescriptionMessages { Client = this };
            PharmaciesFromPrescribeService = new PharmaciesFromPrescribeService { Client = this };
            PivotTables35 = new PivotTables35 { Client = this };
            PrescriptionDetails = new PrescriptionDetails { Client = this };
            Prescriptions = new Prescriptions { Client = this };
            UserCommissionFacilities = new UserCommissionFacilities { Client = this };
            UserCommissionInvoiceTypes = new UserCommissionInvoiceTypes { Client = this };
            UserCommissionProcedures = new UserCommissionProcedures { Client = this };
            UserCommissionProducts = new UserCommissionProducts { Client = this };
            UserCommissions = new UserCommissions { Client = this };
            UserCommissionSliding = new UserCommissionSliding { Client = this };
            UserFavorites = new UserFavorites { Client = this };
            UserKeyValues = new UserKeyValues { Client = this };
            UserKeyValuesPivotTables = new UserKeyValuesPivotTables { Client = this };
            UserNotes = new UserNotes { Client = this };
            UserPatientDocumentViews = new UserPatientDocumentViews { Client = this };
            UserProviders = new UserProviders { Client = this };
            UserReports = new UserReports { Client = this };
            UserSettings = new UserSettings { Client = this };
            UserSyncAppointmentResources = new UserSyncAppointmentResources { Client = this };
            ReasonDiscount = new ReasonDiscount { Client = this };
            Versions = new Versions { Client = this };
            Waitlist = new Waitlist { Client = this };
            WaitListScheduleResource = new WaitListScheduleResource { Client = this };
            PaymentMethods = new PaymentMethods { Client = this };
            Races = new Races { Client = this };
            RefSourceItems = new RefSourceItems { Client = this };
            Reports35 = new Reports35 { Client = this };
            // The Users endpoint is built like the rest. Login reads neither Users nor
            // UserSettings and works only through GetToken and Token.
            Users = new Users { Client = this };
            ReviewSystems = new ReviewSystems { Client = this };
            RightNames = new RightNames { Client = this };
            RolePatientDocumentViews = new RolePatientDocumentViews { Client = this };
            Roles = new Roles { Client = this };
            RoleWorkflowDocumentViews = new RoleWorkflowDocumentViews { Client = this };
            Schedule = new Schedule { Client = this };
            ScheduleApptResources = new ScheduleApptResources { Client = this };
            ScheduleBlock = new ScheduleBlock { Client = this };
            ScheduleBlockApptResources = new ScheduleBlockApptResources { Client = this };
            ScheduleBlockEventTypes = new ScheduleBlockEventTypes { Client = this };
            ScheduleBlockFacilities = new ScheduleBlockFacilities { Client = this };
            ScheduleFacilities = new ScheduleFacilities { Client = this };
            ServiceFacilityProcedures = new ServiceFacilityProcedures { Client = this };
            StorageLocations = new StorageLocations { Client = this };
            ZipCodeValidator = new ZipCodeValidator { Client = this };
            TreatmentPlanStages = new TreatmentPlanStages { Client = this };
            TreatmentPlanSteps = new TreatmentPlanSteps { Client = this };
            TreatmentStage = new TreatmentStage { Client = this };
            TreatmentStageSteps = new TreatmentStageSteps { Client = this };
            TreatmentSteps = new TreatmentSteps { Client = this };
            UserApptResourceGroupResources = new UserApptResourceGroupResources { Client = this };
            UserApptResourceGroups = new UserApptResourceGroups { Client = this };
            UserApptViewConfiguration = new UserApptViewConfiguration { Client = this };
            UserRoles = new UserRoles { Client = this };
            UserWorkflowDocumentViews = new UserWorkflowDocumentViews { Client = this };
            WorkflowDocumentViews = new WorkflowDocumentViews { Client = this };
            SmokingStatus = new SmokingStatus { Client = this };
            Snippets = new Snippets { Client = this };
            SocialHistoryDescriptions = new SocialHistoryDescriptions { Client = this };
            Staff = new Staff { Client = this };
            Surveys = new Surveys { Client = this };
            Tabs = new Tabs { Client = this };
            TaxTypes = new TaxTypes { Client = this };
            Vaccines = new Vaccines { Client = this };
            SalesPackagesTypes = new SalesPackagesTypes { Client = this };
            DeletedPhotos = new DeletedPhotos { Client = this };
            AllergiesFromPrescribeService = new AllergiesFromPrescribeService { Client = this };
            MedicationsFromPrescribeService = new MedicationsFromPrescribeService { Client = this };
            PrescriptionDownloads = new PrescriptionDownloads { Client = this };
            Reports = new Reports { Client = this };
            ChiefComplaints = new ChiefComplaints { Client = this };
            ChiefComplaintLocation = new ChiefComplaintLocation { Client = this };
            ChiefComplaintSize = new ChiefComplaintSize { Client = this };
            Laboratories = new Laboratories { Client = this };
            ListMedicationDrugClass = new ListMedicationDrugClass { Client = this };
            DBScripts = new DBScripts { Client = this };
            ScheduleBlockExceptions = new ScheduleBlockExceptions { Client = this };
            CQM = new CQM { Client = this };
            Practices = new Practices { Client = this };
            BookerEmployees = new BookerEmployees { Client = this };
            BookerLocations = new BookerLocations { Client = this };
            BookerTreatments = new BookerTreatments { Client = this };
            BookerSync = new BookerSync { Client = this };
            DeploymentStorage = new DeploymentStorage { Client = this };
            HL7Messages = new HL7Messages { Client = this };
            PracticesVersions = new PracticesVersions { Client = this };
            Programs = new Programs { Client = this };
            PublishedVersions = new PublishedVersions { Client = this };
            Practices_Versions = new Practices_Versions { Client = this };
            ReportTypes = new ReportTypes { Client = this };
            UpgradeActions = new UpgradeActions { Client = this };
            ENSInterface = new ENSInterface { Client = this };
            OptumCodeService = new OptumCodeService { Client = this };
            DataPoints = new DataPoints { Client = this };
            MyJaltaLio = new MyJaltaLio { Client = this };
            ScheduleManagement = new ScheduleManagement { Client = this };
            Releases = new Releases { Client = this };
            ReleasesVersions = new ReleasesVersions { Client = this };
            CdaDocument = new CdaDocument { Client = this };
            CCDInterface = new CCDInterface { Client = this };
            // Log gets Client = this like every other endpoint. Tracing stays on the base
            // TracingClient and is not routed through it.
            Log = new Log { Client = this };
            LogStreams = new LogStreams { Client = this };
            Settings = new Settings { Client = this };
            Triggers = new Triggers { Client = this };
            Received = new Received { Client = this };
            ConfigRamp = new ConfigRamp { Client = this };
            RampLeads = new RampLeads { Client = this };
            RampLeadsProceduresOfInterest = new RampLeadsProceduresOfInterest { Client = this };
            PatientBillPaymentGratuity = new PatientBillPaymentGratuity { Client = this };
            CareCreditNightlyBatch = new CareCreditNightlyBatch { Client = this };
            CareCreditNightlyBatchRequests = new CareCreditNightlyBatchRequests { Client = this };
            OfficeAppointmentChanges = new OfficeAppointmentChanges { Client = this };
            OfficeApptExceptionsChanges = new OfficeApptExceptionsChanges { Client = this };
            SkinTypes = new SkinTypes { Client = this };
            BatchScanning = new BatchScanning { Client = this };
            BatchScanningDocuments = new BatchScanningDocuments { Client = this };
            GoogleCalendarSync = new GoogleCalendarSync { Client = this };
            // Built here although Login never calls it; sign-in state is only what Login copies
            // from Token.
            Logins = new Logins { Client = this };
            Devices = new Devices { Client = this };
            OperatingSystems = new OperatingSystems { Client = this };
            OrderTemplateProfiles = new OrderTemplateProfiles { Client = this };
            Payers = new Payers { Client = this };
            Ramp = new Ramp { Client = this };
            ReminderActions = new ReminderActions { Client = this };
            Booker = new Booker { Client = this };
            TelnyxEvents = new TelnyxEvents { Client = this };
            // Sms is built here, while SmsMessages waits until the end of the constructor; both
            // end up on the same client.
            Sms = new Sms { Client = this };
            CareCredit = new CareCredit { Client = this };
            CareCreditLog = new CareCreditLog { Client = this };
            MyJaltaLioMessages = new MyJaltaLioMessages { Client = this };
            PatientAspire = new PatientAspire { Client = this };
            HL7 = new HL7 { Client = this };
            Prescribe = new Prescribe { Client = this };
            TextPageUnsuscribed = new TextPageUnsuscribed { Client = this };
            Calendar = new Calendar { Client = this };
            EmailServers = new EmailServers { Client = this };
            GoToMeetingAuthEvents = new GoToMeetingAuthEvents { Client = this };
            UsersGoToMeeting = new UsersGoToMeeting { Client = this };
            PatientAppointmentTelehealth = new PatientAppointmentTelehealth { Client = this };
            PayrixCreditCards = new PayrixCreditCards { Client = this };
            PayrixTransactions = new PayrixTransactions { Client = this };
            Payrix = new Payrix { Client = this };
            MerchantsMapping = new MerchantsMapping { Client = this };
            PayrixMerchants = new PayrixMerchants { Client = this };
            // Each ClinicalVitaminsSupplements call goes through this client with a freshly built
            // dictionary, so one call keeps no state for the next.
            ClinicalVitaminsSupplements = new ClinicalVitaminsSupplements { Client = this };
            Fullscript = new Fullscript { Client = this };
            FullscriptEvents = new FullscriptEvents { Client = this };
            FullscriptPatients = new FullscriptPatients { Client = this };
            FullscriptTokens = new FullscriptTokens { Client = this };
            PracticesGroups = new PracticesGroups { Client = this };
            EventTypeServiceFacilities = new EventTypeServiceFacilities { Client = this };
            FinancialReconciliations = new FinancialReconciliations { Client = this };
            EFax = new EFax { Client = this };
            EFaxEvents = new EFaxEvents { Client = this };
            PNUsers = new PNUsers { Client = this };
            PNIntegrations = new PNIntegrations { Client = this };
            PNIntegrationsPatients = new PNIntegrationsPatients { Client = this };
            Cherry = new Cherry { Client = this };
            CherryEvents = new CherryEvents { Client = this };
            PNExports = new PNExports { Client = this };
            MergeTags = new MergeTags { Client = this };
            EmailSending = new EmailSending { Client = this };
            Booking = new Booking { Client = this };
            RXIntegration = new RXIntegration { Client = this };
            PatientRecord = new PatientRecord { Client = this };
            Billing = new Billing { Client = this };
            Scheduling = new Scheduling { Client = this };
            AppointmentCategories = new AppointmentCategories { Client = this };
            PatientMyJaltaLioSync = new PatientMyJaltaLioSync { Client = this };
            PatientCoverWell = new PatientCoverWell { Client = this };
            Reporting = new Reporting { Client = this };
            SwellIntegration = new SwellIntegration { Client = this };
            ChargesPaymentsAdjustmentsReportLastGenerated = new ChargesPaymentsAdjustmentsReportLastGenerated { Client = this };
            Walnut = new Walnut { Client = this };
            TeamManagement = new TeamManagement { Client = this };
            PatientsConfiguration = new PatientsConfiguration { Client = this };
            ConfigurationSync = new ConfigurationSync { Client = this };
            // The last three assignments break the declaration order; each only needs this client
            // to exist, and it already does.
            Notifications = new Notifications { Client = this };
            // SmsMessages is assigned here, well away from its property declaration next to Sms;
            // the placement has no effect on behavior.
            SmsMessages = new SmsMessages { Client = this };
            // After this final assignment the constructor returns with every endpoint built, but
            // none can act for a user until Login has obtained a token.
            Communications = new Communications { Client = this };
        }

        /// <summary>
        /// The entity (table) name behind an area class: its class name, which is also its route
        /// and its cache key.
        /// </summary>
        public string GetEntityNameFromType(Type type)
        {
            // Type.Name carries no namespace, so typeof(ClinicalVitaminsSupplements) gives
            // "ClinicalVitaminsSupplements"; a generic type gives a name with a backtick arity
            // suffix such as "List`1", and a null type throws NullReferenceException here.
            return type.Name;
        }

        /// <summary>
        /// Releases the cache before the base client's resources.
        /// </summary>
        public override void Dispose()
        {
            // The cache is only disposed when one was attached. It is cast to IDisposable here
            // rather than through its own interface.
            if (CacheClient != null)
            {
                // If this call throws, CacheClient is not cleared and base.Dispose below does not
                // run, because nothing here catches the exception.
                CacheClient.Dispose();
                // Cleared after disposal, so a second Dispose call skips the cache instead of
                // disposing it again.
                CacheClient = null;
            }
            // The base class releases its own resources after the cache is gone.
            base.Dispose();
        }

        /// <summary>
        /// Exposes the base class's tracing client through the interface as read-only. Code holding
        /// only IDataAccessClient can read it but cannot replace it.
        /// </summary>
        ITracingClient IDataAccessClient.TracingClient
        {
            // Explicit implementation, so this member is reachable only through an
            // IDataAccessClient reference; each read returns the base TracingClient as it is at
            // that moment rather than a value captured earlier.
            get { return TracingClient; }
        }
    }
}
