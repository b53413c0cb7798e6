/*
 * Gathers the many objects a DataAccessClient hands out, one per public property, each property
 * named after and typed by the class it holds. Every property has a public getter and a private
 * setter, so outside code can read and use these objects but only members of DataAccessClient
 * itself can store them. Until the class stores one, each property reads as its type's default
 * value. None has an initializer or refers to another, so they need no set or read order. Callers
 * reach them all through one client instance, which derives from DataAccessBaseClient and
 * implements IDataAccessClient and IDisposable.
 */
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataAccessClient : DataAccessBaseClient, IDataAccessClient, System.IDisposable {
        /// <summary>
        /// Each property shares its name with its type. Inside DataAccessClient, a bare
        /// ListSpecimenRejectReasons in an expression binds to this property, while in a type
        /// position such as a local declaration, a cast or a new expression it binds to the class.
        /// For ListSpecimenRejectReasons.Member, C# chooses the property when Member is an instance
        /// member and the type when Member is static, so both uses can sit side by side in the same
        /// method.
        /// </summary>
        public ListSpecimenRejectReasons ListSpecimenRejectReasons { get; private set; }
        /// <summary>
        /// The getter returns whatever the class last stored and does no work of its own. If
        /// ListSpecimenTypes is a class type, every caller reading it from the same client gets
        /// that same object, and state kept inside it is visible to all of them. If it is a struct,
        /// each read hands back a copy instead.
        /// </summary>
        public ListSpecimenTypes ListSpecimenTypes { get; private set; }
        public ListVaccineInfoStatements ListVaccineInfoStatements { get; private set; }
        /// <summary>
        /// Because the setter is private, code outside DataAccessClient cannot assign
        /// ListVaccineManufacturers, not even to null. Object initializers such as new
        /// DataAccessClient { ListVaccineManufacturers = x } will not compile from outside the
        /// class.
        /// </summary>
        public ListVaccineManufacturers ListVaccineManufacturers { get; private set; }
        public MedicareSecondaryIndicator MedicareSecondaryIndicator { get; private set; }
        /// <summary>
        /// A new repository is added by declaring another property in this same shape. It holds its
        /// type's default until DataAccessClient assigns it. If the type is a class, that default
        /// is null, and calling a member on the unassigned property throws NullReferenceException
        /// rather than failing at compile time.
        /// </summary>
        public Nurses Nurses { get; private set; }
        /// <summary>
        /// JaltaLioClock and JaltaLioCloud are two separate repository types with different members.
        /// Their similar names are easy to confuse when choosing which one to call.
        /// </summary>
        public JaltaLioClock JaltaLioClock { get; private set; }
        public PatientSignatureSourceType PatientSignatureSourceType { get; private set; }
        /// <summary>
        /// Any IDataAccessClient member with the same name and type, declared with only a getter,
        /// is satisfied implicitly by a public property here. The private setter does not block
        /// that. If the interface also declares a setter, a private one no longer fits and the
        /// compiler reports the mismatch.
        /// </summary>
        public PatientTypes PatientTypes { get; private set; }
        public ClinicalInjectables ClinicalInjectables { get; private set; }
        /// <summary>
        /// ClinicalInjectables and ClinicalInjectableLots are distinct types held in separate
        /// properties. Holding one gives no access to the other's members, so code that needs both
        /// reads each property from the client on its own.
        /// </summary>
        public ClinicalInjectableLots ClinicalInjectableLots { get; private set; }
        public ClinicalInjectionSites ClinicalInjectionSites { get; private set; }
        public ClinicalLaserTreatments ClinicalLaserTreatments { get; private set; }
        public ClinicalLaserTreatmentAreas ClinicalLaserTreatmentAreas { get; private set; }
        public ProviderCredentials ProviderCredentials { get; private set; }
        /// <summary>
        /// Because DataAccessClient is partial, these properties belong to the same type as every
        /// other declaration of DataAccessClient. Declaring a second member named
        /// ProviderRelationships in any declaration of the class is a compile error, not an
        /// override.
        /// </summary>
        public ProviderRelationships ProviderRelationships { get; private set; }
        public ReasonApptCancel ReasonApptCancel { get; private set; }
        public ReasonApptConfirms ReasonApptConfirms { get; private set; }
        public SecondaryIDType SecondaryIDType { get; private set; }
        public States States { get; private set; }
        /// <summary>
        /// The declaration order in this list has no effect at run time. There are no initializers,
        /// and auto-property backing fields get their defaults together when the object is created.
        /// Moving SystemCodeType or any neighbour changes nothing but readability.
        /// </summary>
        public SystemCodeType SystemCodeType { get; private set; }
        public TaskCategories TaskCategories { get; private set; }
        public ClinicalLipoMeasurements ClinicalLipoMeasurements { get; private set; }
        public ClinicalProducts ClinicalProducts { get; private set; }
        public ClinicalProcedures ClinicalProcedures { get; private set; }
        public ClinicalDiagnoses ClinicalDiagnoses { get; private set; }
        public ClinicalAllergies ClinicalAllergies { get; private set; }
        public ClinicalMedications ClinicalMedications { get; private set; }
        public ClinicalImmunizations ClinicalImmunizations { get; private set; }
        public ApptResources ApptResources { get; private set; }
        /// <summary>
        /// EventType is one type and property. EventTypeAutobook, EventTypeReminders,
        /// EventTypeResources and EventTypeRemindersSent further down are separate ones, each with
        /// its own property. Reading EventType gives no access to them.
        /// </summary>
        public EventType EventType { get; private set; }
        public Occupation Occupation { get; private set; }
        public Pharmacies Pharmacies { get; private set; }
        public ProcedureCategories ProcedureCategories { get; private set; }
        public Procedures Procedures { get; private set; }
        public RefSource RefSource { get; private set; }
        public ServiceFacilities ServiceFacilities { get; private set; }
        /// <summary>
        /// SystemList, Lists and the many properties whose names begin with List are all separate
        /// types. A property name here picks exactly one type, so similar names need their own
        /// reads.
        /// </summary>
        public SystemList SystemList { get; private set; }
        public TreatmentPlans TreatmentPlans { get; private set; }
        public UserFacilities UserFacilities { get; private set; }
        public AdjOnHandReasons AdjOnHandReasons { get; private set; }
        public BillingPriceMode BillingPriceMode { get; private set; }
        public BirthdayEmails BirthdayEmails { get; private set; }
        public BirthdayEmailsSent BirthdayEmailsSent { get; private set; }
        /// <summary>
        /// CDSRulesAuditTrail, CDSRuleDetails and CDSRules are three unrelated properties as far as
        /// this class is concerned. Nothing here links them, so any coupling between them lives
        /// inside their own types.
        /// </summary>
        public CDSRulesAuditTrail CDSRulesAuditTrail { get; private set; }
        public ClaimBatch ClaimBatch { get; private set; }
        public ClinicalDocumentAmendments ClinicalDocumentAmendments { get; private set; }
        public AllergyReactions AllergyReactions { get; private set; }
        public AllergySeverities AllergySeverities { get; private set; }
        public AllergyTypes AllergyTypes { get; private set; }
        public AnesthesiaCost AnesthesiaCost { get; private set; }
        public AnesthesiaType AnesthesiaType { get; private set; }
        public Answers Answers { get; private set; }
        public CashDrawer CashDrawer { get; private set; }
        public CCCHPIAnswers CCCHPIAnswers { get; private set; }
        public CCCROSAnswers CCCROSAnswers { get; private set; }
        public CDSRuleDetails CDSRuleDetails { get; private set; }
        public CDSRules CDSRules { get; private set; }
        public Charts Charts { get; private set; }
        public ClinicalReminders ClinicalReminders { get; private set; }
        public ClinicalRemindersDetails ClinicalRemindersDetails { get; private set; }
        /// <summary>
        /// AccessRights, PatientAccessRights, DataPointRights and RightNames are declared far apart
        /// but are all plain properties in the same shape. Their spacing in the list implies no
        /// grouping or dependency.
        /// </summary>
        public AccessRights AccessRights { get; private set; }
        public Backups Backups { get; private set; }
        public BatchChecks BatchChecks { get; private set; }
        public BatchMessageDetails BatchMessageDetails { get; private set; }
        public BatchMessages BatchMessages { get; private set; }
        public BillingPrice BillingPrice { get; private set; }
        /// <summary>
        /// The three properties whose names begin with Config are ordinary read-only properties
        /// like the rest. Nothing in their declaration treats them as settings that load or refresh
        /// on read.
        /// </summary>
        public ConfigMyAppointmentNOW ConfigMyAppointmentNOW { get; private set; }
        public ConfigOptumCodeService ConfigOptumCodeService { get; private set; }
        public ConfigProcedureCategoryQuickPick ConfigProcedureCategoryQuickPick { get; private set; }
        public Coordinators Coordinators { get; private set; }
        public Cultures Cultures { get; private set; }
        public CustomCpts CustomCpts { get; private set; }
        public CustomICD9s CustomICD9s { get; private set; }
        public DiscountScheme DiscountScheme { get; private set; }
        public DocumentHeaders DocumentHeaders { get; private set; }
        public DocumentRetentionRules DocumentRetentionRules { get; private set; }
        public DocumentTemplates DocumentTemplates { get; private set; }
        public DocumentTypes DocumentTypes { get; private set; }
        public EmployeeStatus EmployeeStatus { get; private set; }
        public EventTypeAutobook EventTypeAutobook { get; private set; }
        public EventTypeReminders EventTypeReminders { get; private set; }
        public EventTypeResources EventTypeResources { get; private set; }
        public FacialTypes FacialTypes { get; private set; }
        public FamilyHistoryDescription FamilyHistoryDescription { get; private set; }
        public FlatDiscountPct FlatDiscountPct { get; private set; }
        /// <summary>
        /// GlobalSettings and UserSettings further down are separate types. Reading one never falls
        /// back to the other, because each getter only returns its own stored value.
        /// </summary>
        public GlobalSettings GlobalSettings { get; private set; }
        public HL7MessageServerLimitByProviders HL7MessageServerLimitByProviders { get; private set; }
        public HL7MessageServerPracticeIds HL7MessageServerPracticeIds { get; private set; }
        public HL7MessageServerProcedures HL7MessageServerProcedures { get; private set; }
        public HL7MessageServerReferralSources HL7MessageServerReferralSources { get; private set; }
        /// <summary>
        /// HL7MessageServers and the HL7MessageServer properties around it are separate properties.
        /// So are the further group that includes HL7Errors and HL7OrderLabResults, and the
        /// HL7Messages property at the end. Each returns only the value stored for that one name.
        /// </summary>
        public HL7MessageServers HL7MessageServers { get; private set; }
        public ClinicalDocuments ClinicalDocuments { get; private set; }
        public ClinicalDocumentsHistory ClinicalDocumentsHistory { get; private set; }
        public ClinicalDocumentsPages ClinicalDocumentsPages { get; private set; }
        public ClinicalDocumentTags ClinicalDocumentTags { get; private set; }
        public If_Marketing_Config If_Marketing_Config { get; private set; }
        public ImageCategories ImageCategories { get; private set; }
        public Images Images { get; private set; }
        public Immunizations Immunizations { get; private set; }
        public IncomingLabResultsStructure IncomingLabResultsStructure { get; private set; }
        public Ingenix_Status Ingenix_Status { get; private set; }
        public Languages Languages { get; private set; }
        public LaserTreatmentSpot LaserTreatmentSpot { get; private set; }
        public LaserTreatmentType LaserTreatmentType { get; private set; }
        public ListClaimStatusCategories ListClaimStatusCategories { get; private set; }
        public ListHealthStatus ListHealthStatus { get; private set; }
        public ListInsurancePlanIdTypes ListInsurancePlanIdTypes { get; private set; }
        public ListTaxonomies ListTaxonomies { get; private set; }
        public InjectableType InjectableType { get; private set; }
        public InsurancePlanIdNumbers InsurancePlanIdNumbers { get; private set; }
        public InsurancePlans InsurancePlans { get; private set; }
        public InvoiceTypes InvoiceTypes { get; private set; }
        public LabCorpFacilities LabCorpFacilities { get; private set; }
        public LaboratoryPlacesOfService LaboratoryPlacesOfService { get; private set; }
        /// <summary>
        /// Cpt and Cpt_Set11 are two different types, and the underscore is part of the second
        /// name. References must spell it exactly, since the property name and type name are the
        /// same identifier.
        /// </summary>
        public Cpt Cpt { get; private set; }
        public Cpt_Set11 Cpt_Set11 { get; private set; }
        public DataPointRights DataPointRights { get; private set; }
        public EventTypeRemindersSent EventTypeRemindersSent { get; private set; }
        public Faxes Faxes { get; private set; }
        public FaxesDownload FaxesDownload { get; private set; }
        public Lists Lists { get; private set; }
        public ListUmlsValueSets ListUmlsValueSets { get; private set; }
        public MaritalStatus MaritalStatus { get; private set; }
        public MedicaidAgencies MedicaidAgencies { get; private set; }
        public MedicareFeeSchedule MedicareFeeSchedule { get; private set; }
        public MedicationDosesUnits MedicationDosesUnits { get; private set; }
        public ClinicalProceduresICD9cm_codes ClinicalProceduresICD9cm_codes { get; private set; }
        public ClinicalSurgeryDiagnosis ClinicalSurgeryDiagnosis { get; private set; }
        public ClinicalSurgeryProcedures ClinicalSurgeryProcedures { get; private set; }
        public ComplianceDashboard ComplianceDashboard { get; private set; }
        /// <summary>
        /// ComplianceDashboard and the four ComplianceDashboardStage properties are five distinct
        /// types, each with its own property. Selecting one of them means reading that exact name;
        /// none is reachable through another.
        /// </summary>
        public ComplianceDashboardStage20141 ComplianceDashboardStage20141 { get; private set; }
        public ComplianceDashboardStage20142 ComplianceDashboardStage20142 { get; private set; }
        public ComplianceDashboardStage20151 ComplianceDashboardStage20151 { get; private set; }
        public ComplianceDashboardStage20152 ComplianceDashboardStage20152 { get; private set; }
        public GiftCards GiftCards { get; private set; }
        public GiftCardsHistory GiftCardsHistory { get; private set; }
        public GroupedSalesPackages GroupedSalesPackages { get; private set; }
        public MembershipPlanSalesPackage MembershipPlanSalesPackage { get; private set; }
        public MembershipPlans MembershipPlans { get; private set; }
        public MembershipPlanPromotionalDiscount MembershipPlanPromotionalDiscount { get; private set; }
        public MembershipPlanNotifications MembershipPlanNotifications { get; private set; }
        public MedicationRoutes MedicationRoutes { get; private set; }
        public MedicationFrequencies MedicationFrequencies { get; private set; }
        public HL7Errors HL7Errors { get; private set; }
        public HL7MessageServerErrorMessages HL7MessageServerErrorMessages { get; private set; }
        public HL7MessageServerOutgoingMessages HL7MessageServerOutgoingMessages { get; private set; }
        public HL7MessageServerPatientPracticeIds HL7MessageServerPatientPracticeIds { get; private set; }
        public HL7MessageServerProcessedMessages HL7MessageServerProcessedMessages { get; private set; }
        public HL7MessageServerQueueMessages HL7MessageServerQueueMessages { get; private set; }
        public HL7MessageServersSendADTBeforeDFT HL7MessageServersSendADTBeforeDFT { get; private set; }
        public HL7OrderLabResults HL7OrderLabResults { get; private set; }
        public HL7OrderLabResultsComments HL7OrderLabResultsComments { get; private set; }
        /// <summary>
        /// HCPCS, ICD_Snomed and ICD9cm keep their names as written, including case and underscore.
        /// Because C# identifiers are case sensitive, a reference such as Icd9cm would not bind to
        /// this property.
        /// </summary>
        public HCPCS HCPCS { get; private set; }
        public ICD_Snomed ICD_Snomed { get; private set; }
        public ICD9cm ICD9cm { get; private set; }
        public IncomingCareSummaries IncomingCareSummaries { get; private set; }
        public IncomingLabResultValues IncomingLabResultValues { get; private set; }
        public InventoryAdjustments InventoryAdjustments { get; private set; }
        public InventoryByLocation InventoryByLocation { get; private set; }
        public InventoryByLocationChanges InventoryByLocationChanges { get; private set; }
        public LabResults LabResults { get; private set; }
        public ORCost ORCost { get; private set; }
        public OrderTemplate_Loinc_Categories OrderTemplate_Loinc_Categories { get; private set; }
        public OrderTemplate_Loincs OrderTemplate_Loincs { get; private set; }
        public OrderTemplateComments OrderTemplateComments { get; private set; }
        public OrderTemplateLocations OrderTemplateLocations { get; private set; }
        public OrderTemplates OrderTemplates { get; private set; }
        public OrderTemplateServices OrderTemplateServices { get; private set; }
        public OrderTemplateLabcorpAccounts OrderTemplateLabcorpAccounts { get; private set; }
        public PackageDocumentTemplates PackageDocumentTemplates { get; private set; }
        public PackageProducts PackageProducts { get; private set; }
        public Packages Packages { get; private set; }
        public PathologySites PathologySites { get; private set; }
        /// <summary>
        /// Loinc is its own type, separate from OrderTemplate_Loincs and
        /// OrderTemplate_Loinc_Categories. Code that needs entries from several of these reads each
        /// property, since no property here forwards to another.
        /// </summary>
        public Loinc Loinc { get; private set; }
        public MedicaidFees MedicaidFees { get; private set; }
        public MedicareFees MedicareFees { get; private set; }
        public MyJaltaLioSyncHistory MyJaltaLioSyncHistory { get; private set; }
        public NewLookNowLeadFiles NewLookNowLeadFiles { get; private set; }
        public NewLookNowLeadResults NewLookNowLeadResults { get; private set; }
        public NewLookNowLeads NewLookNowLeads { get; private set; }
        public OfficeAppointments OfficeAppointments { get; private set; }
        public OfficeApptExceptions OfficeApptExceptions { get; private set; }
        public OfficeApptResources OfficeApptResources { get; private set; }
        public OnlineAppointments OnlineAppointments { get; private set; }
        public OrderDiagnoses OrderDiagnoses { get; private set; }
        public OrderHistology OrderHistology { get; private set; }
        public Orders Orders { get; private set; }
        public OrderServices OrderServices { get; private set; }
        public ProductChanges ProductChanges { get; private set; }
        public PatientBillPaymentDetailAdjustments PatientBillPaymentDetailAdjustments { get; private set; }
        public PatientBillPayments PatientBillPayments { get; private set; }
        public PatientBillPaymentsHistory PatientBillPaymentsHistory { get; private set; }
        public PatientBillProblems PatientBillProblems { get; private set; }
        public PatientAlert PatientAlert { get; private set; }
        public PatientAlertByPatient PatientAlertByPatient { get; private set; }
        public PatientAppointmentChanges PatientAppointmentChanges { get; private set; }
        public PatientAppointmentConfirmationCode PatientAppointmentConfirmationCode { get; private set; }
        public PatientAppointmentProcedureOfInterests PatientAppointmentProcedureOfInterests { get; private set; }
        /// <summary>
        /// PatientAppointments sits among many properties beginning with Patient. Each is a
        /// separate type with no shared base shown here, so code written against one cannot be
        /// pointed at another without changing the property it reads.
        /// </summary>
        public PatientAppointments PatientAppointments { get; private set; }
        public PatientApptResources PatientApptResources { get; private set; }
        public PatientAwardPoints PatientAwardPoints { get; private set; }
        public PatientBillPaymentDetail PatientBillPaymentDetail { get; private set; }
        public PatientAccessRights PatientAccessRights { get; private set; }
        public PathologyTypes PathologyTypes { get; private set; }
        public PatientDocumentViews PatientDocumentViews { get; private set; }
        public PatientLanguages PatientLanguages { get; private set; }
        public PatientListRuleDetails PatientListRuleDetails { get; private set; }
        public PatientListRules PatientListRules { get; private set; }
        public PatientMembershipPlans PatientMembershipPlans { get; private set; }
        /// <summary>
        /// JaltaLioCloud is declared far down the list from JaltaLioClock. Placement means nothing
        /// here, so a search by name is the reliable way to find either property.
        /// </summary>
        public JaltaLioCloud JaltaLioCloud { get; private set; }
        public PaymentTypes PaymentTypes { get; private set; }
        public PhoneTreeDays PhoneTreeDays { get; private set; }
        public PhotoProcedures PhotoProcedures { get; private set; }
        public PatientBills PatientBills { get; private set; }
        public PatientBillsClaimProcessing PatientBillsClaimProcessing { get; private set; }
        public PatientBillsLocksLog PatientBillsLocksLog { get; private set; }
        public PatientBillsWithBalanceDue PatientBillsWithBalanceDue { get; private set; }
        public PatientBillWriteOffDetail PatientBillWriteOffDetail { get; private set; }
        public PatientChargeDetail PatientChargeDetail { get; private set; }
        public PatientChargeDetailSkipPatientDiscounts PatientChargeDetailSkipPatientDiscounts { get; private set; }
        public PatientChargeProcedures PatientChargeProcedures { get; private set; }
        public PatientCharges PatientCharges { get; private set; }
        public PatientChargeTotals PatientChargeTotals { get; private set; }
        public PatientInsurance PatientInsurance { get; private set; }
        public PatientInsuranceVerifications PatientInsuranceVerifications { get; private set; }
        public PatientPermAddress PatientPermAddress { get; private set; }
        public PatientPersonalInfo PatientPersonalInfo { get; private set; }
        public PatientPhotos PatientPhotos { get; private set; }
        public ProviderPhotos ProviderPhotos { get; private set; }
        public PatientPreCertificationCommunications PatientPreCertificationCommunications { get; private set; }
        public PatientPreCertificationProcedures PatientPreCertificationProcedures { get; private set; }
        public PatientPrescriptionDownloads PatientPrescriptionDownloads { get; private set; }
        public PatientPresentAddress PatientPresentAddress { get; private set; }
        public PatientQuotes PatientQuotes { get; private set; }
        public PhotoSearches PhotoSearches { get; private set; }
        public AppointmentSync AppointmentSync { get; private set; }
        public PrescriberLocations PrescriberLocations { get; private set; }
        public Prescribers Prescribers { get; private set; }
        public Problems Problems { get; private set; }
        public ProcedureFeesByLocation ProcedureFeesByLocation { get; private set; }
        public PhotoTags PhotoTags { get; private set; }
        public PostponeReason PostponeReason { get; private set; }
        /// <summary>
        /// Storage, StorageLocations and DeploymentStorage are three distinct properties. Reading
        /// Storage returns only its own stored value and never one of the other two.
        /// </summary>
        public Storage Storage { get; private set; }
        public PatientRaces PatientRaces { get; private set; }
        public PatientReferrals PatientReferrals { get; private set; }
        public PatientRegistrationFields PatientRegistrationFields { get; private set; }
        public PatientRegNotes PatientRegNotes { get; private set; }
        public PatientRespParty PatientRespParty { get; private set; }
        public Patients Patients { get; private set; }
        public ProductVendors ProductVendors { get; private set; }
        public Products Products { get; private set; }
        public ProductCategories ProductCategories { get; private set; }
        public ProcedureSalesPackages ProcedureSalesPackages { get; private set; }
        public ProcedureProducts ProcedureProducts { get; private set; }
        public PatientClinicalReminders PatientClinicalReminders { get; private set; }
        public PatientCommunicationClinicalDocuments PatientCommunicationClinicalDocuments { get; private set; }
        public PatientConsent PatientConsent { get; private set; }
        public PatientCreditDetail PatientCreditDetail { get; private set; }
        public PatientDiscounts PatientDiscounts { get; private set; }
        public PatientEmergencyContact PatientEmergencyContact { get; private set; }
        public PatientEmployerAddress PatientEmployerAddress { get; private set; }
        public PatientEncounterNotes PatientEncounterNotes { get; private set; }
        public PatientMobileEncounterNotes PatientMobileEncounterNotes { get; private set; }
        public PatientMobileEncounterNotesSitemaps PatientMobileEncounterNotesSitemaps { get; private set; }
        public PromotionalDiscountFacilities PromotionalDiscountFacilities { get; private set; }
        public PromotionalDiscountInvoiceTypes PromotionalDiscountInvoiceTypes { get; private set; }
        public PromotionalDiscountManufacturers PromotionalDiscountManufacturers { get; private set; }
        public PromotionalDiscountProductCategories PromotionalDiscountProductCategories { get; private set; }
        public PromotionalDiscountProcedures PromotionalDiscountProcedures { get; private set; }
        public PromotionalDiscountProducts PromotionalDiscountProducts { get; private set; }
        public PromotionalDiscounts PromotionalDiscounts { get; private set; }
        public PromotionalDiscountVendors PromotionalDiscountVendors { get; private set; }
        public PatientsCareCredit PatientsCareCredit { get; private set; }
        public PatientSelected PatientSelected { get; private set; }
        public PatientStickyNotes PatientStickyNotes { get; private set; }
        public PatientTPSteps PatientTPSteps { get; private set; }
        public PatientTreatmentPlans PatientTreatmentPlans { get; private set; }
        public PatientTreatmentStageLog PatientTreatmentStageLog { get; private set; }
        public PatientTreatReasonPlanCancel PatientTreatReasonPlanCancel { get; private set; }
        public PatientTreatReasonPTExit PatientTreatReasonPTExit { get; private set; }
        public PatientTreatReasonSurgCancel PatientTreatReasonSurgCancel { get; private set; }
        public Questions Questions { get; private set; }
        public RefSourcePayments RefSourcePayments { get; private set; }
        public ReleaseCCRs ReleaseCCRs { get; private set; }
        public ReportSearches ReportSearches { get; private set; }
        public RXOrderXmlRequests RXOrderXmlRequests { get; private set; }
        public SalesPackageDetails SalesPackageDetails { get; private set; }
        public SalesPackageDiscounts SalesPackageDiscounts { get; private set; }
        public QuestionTemplates QuestionTemplates { get; private set; }
        public ReasonPlanCancel ReasonPlanCancel { get; private set; }
        public ReasonPTExit ReasonPTExit { get; private set; }
        public ReasonSurgCancel ReasonSurgCancel { get; private set; }
        public SalesPackages SalesPackages { get; private set; }
        public SalesPackageTotals SalesPackageTotals { get; private set; }
        public Religion Religion { get; private set; }
        public Slides Slides { get; private set; }
        public SlideShows SlideShows { get; private set; }
        public SmsReceived SmsReceived { get; private set; }
        public SmsReceivedImages SmsReceivedImages { get; private set; }
        public SubTestNames SubTestNames { get; private set; }
        public TestNames TestNames { get; private set; }
        public TestResults TestResults { get; private set; }
        public TimeClockPayRates TimeClockPayRates { get; private set; }
        public TimeClockSesions TimeClockSesions { get; private set; }
        public TimeClockUserFacilities TimeClockUserFacilities { get; private set; }
        public PayeezyTransactions PayeezyTransactions { get; private set; }
        public PaymentProcessingMgmt PaymentProcessingMgmt { get; private set; }
        public PendingPrescriptionMessages PendingPrescriptionMessages { get; private set; }
        public PharmaciesFromPrescribeService PharmaciesFromPrescribeService { get; private set; }
        /// <summary>
        /// PivotTables35 and Reports35 keep their trailing digits as part of the identifier.
        /// Reports and UserKeyValuesPivotTables are different types, so swapping one for another in
        /// calling code changes which type is used.
        /// </summary>
        public PivotTables35 PivotTables35 { get; private set; }
        public PrescriptionDetails PrescriptionDetails { get; private set; }
        public Prescriptions Prescriptions { get; private set; }
        public UserCommissionFacilities UserCommissionFacilities { get; private set; }
        public UserCommissionInvoiceTypes UserCommissionInvoiceTypes { get; private set; }
        public UserCommissionProcedures UserCommissionProcedures { get; private set; }
        public UserCommissionProducts UserCommissionProducts { get; private set; }
        public UserCommissions UserCommissions { get; private set; }
        public UserCommissionSliding UserCommissionSliding { get; private set; }
        public UserFavorites UserFavorites { get; private set; }
        public UserKeyValues UserKeyValues { get; private set; }
        public UserKeyValuesPivotTables UserKeyValuesPivotTables { get; private set; }
        public UserNotes UserNotes { get; private set; }
        public UserPatientDocumentViews UserPatientDocumentViews { get; private set; }
        public UserProviders UserProviders { get; private set; }
        public UserReports UserReports { get; private set; }
        public UserSettings UserSettings { get; private set; }
        public UserSyncAppointmentResources UserSyncAppointmentResources { get; private set; }
        public ReasonDiscount ReasonDiscount { get; private set; }
        /// <summary>
        /// Versions and PracticesVersions at the end of the list are separate types and properties.
        /// Reading one tells nothing about the other's stored value.
        /// </summary>
        public Versions Versions { get; private set; }
        public Waitlist Waitlist { get; private set; }
        public WaitListScheduleResource WaitListScheduleResource { get; private set; }
        public PaymentMethods PaymentMethods { get; private set; }
        public Races Races { get; private set; }
        public RefSourceItems RefSourceItems { get; private set; }
        public Reports35 Reports35 { get; private set; }
        public Users Users { get; private set; }
        public ReviewSystems ReviewSystems { get; private set; }
        public RightNames RightNames { get; private set; }
        public RolePatientDocumentViews RolePatientDocumentViews { get; private set; }
        public Roles Roles { get; private set; }
        public RoleWorkflowDocumentViews RoleWorkflowDocumentViews { get; private set; }
        public Schedule Schedule { get; private set; }
        public ScheduleApptResources ScheduleApptResources { get; private set; }
        public ScheduleBlock ScheduleBlock { get; private set; }
        public ScheduleBlockApptResources ScheduleBlockApptResources { get; private set; }
        public ScheduleBlockEventTypes ScheduleBlockEventTypes { get; private set; }
        public ScheduleBlockFacilities ScheduleBlockFacilities { get; private set; }
        public ScheduleFacilities ScheduleFacilities { get; private set; }
        public ServiceFacilityProcedures ServiceFacilityProcedures { get; private set; }
        public StorageLocations StorageLocations { get; private set; }
        /// <summary>
        /// ZipCodeValidator follows the same pattern as every other property. It is read through
        /// the client and assigned only from inside DataAccessClient, whatever its own members do.
        /// </summary>
        public ZipCodeValidator ZipCodeValidator { get; private set; }
        public TreatmentPlanStages TreatmentPlanStages { get; private set; }
        public TreatmentPlanSteps TreatmentPlanSteps { get; private set; }
        public TreatmentStage TreatmentStage { get; private set; }
        public TreatmentStageSteps TreatmentStageSteps { get; private set; }
        public TreatmentSteps TreatmentSteps { get; private set; }
        public UserApptResourceGroupResources UserApptResourceGroupResources { get; private set; }
        public UserApptResourceGroups UserApptResourceGroups { get; private set; }
        public UserApptViewConfiguration UserApptViewConfiguration { get; private set; }
        public UserRoles UserRoles { get; private set; }
        public UserWorkflowDocumentViews UserWorkflowDocumentViews { get; private set; }
        public WorkflowDocumentViews WorkflowDocumentViews { get; private set; }
        public SmokingStatus SmokingStatus { get; private set; }
        public Snippets Snippets { get; private set; }
        public SocialHistoryDescriptions SocialHistoryDescriptions { get; private set; }
        public Staff Staff { get; private set; }
        public Surveys Surveys { get; private set; }
        public Tabs Tabs { get; private set; }
        public TaxTypes TaxTypes { get; private set; }
        public Vaccines Vaccines { get; private set; }
        public SalesPackagesTypes SalesPackagesTypes { get; private set; }
        public DeletedPhotos DeletedPhotos { get; private set; }
        public AllergiesFromPrescribeService AllergiesFromPrescribeService { get; private set; }
        public MedicationsFromPrescribeService MedicationsFromPrescribeService { get; private set; }
        public PrescriptionDownloads PrescriptionDownloads { get; private set; }
        public Reports Reports { get; private set; }
        public ChiefComplaints ChiefComplaints { get; private set; }
        public ChiefComplaintLocation ChiefComplaintLocation { get; private set; }
        public ChiefComplaintSize ChiefComplaintSize { get; private set; }
        public Laboratories Laboratories { get; private set; }
        public ListMedicationDrugClass ListMedicationDrugClass { get; private set; }
        /// <summary>
        /// DBScripts is exposed like any other property, with no extra guard on the getter. Any
        /// caller holding the client can read it and call whatever public members its type offers.
        /// </summary>
        public DBScripts DBScripts { get; private set; }
        public ScheduleBlockExceptions ScheduleBlockExceptions { get; private set; }
        public CQM CQM { get; private set; }
        public Practices Practices { get; private set; }
        /// <summary>
        /// BookerEmployees, BookerLocations, BookerTreatments and BookerSync are four separate
        /// properties. Nothing in these declarations ties them together or sets an order of use.
        /// </summary>
        public BookerEmployees BookerEmployees { get; private set; }
        public BookerLocations BookerLocations { get; private set; }
        public BookerTreatments BookerTreatments { get; private set; }
        public BookerSync BookerSync { get; private set; }
        public DeploymentStorage DeploymentStorage { get; private set; }
        public HL7Messages HL7Messages { get; private set; }
        /// <summary>
        /// PracticesVersions closes the list. A new property can go anywhere in the class body,
        /// because order carries no meaning, as long as its name does not clash with another member
        /// of DataAccessClient.
        /// </summary>
        public PracticesVersions PracticesVersions { get; private set; }
    }
}
