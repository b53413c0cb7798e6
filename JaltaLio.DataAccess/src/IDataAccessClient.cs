/*
 * Defines the single contract through which callers reach the data layer. It carries identity
 * values for the signed-in user, practice and group, and a Login call that takes practice, user
 * and password and reports success as a bool. It also holds a long list of get-only sub-component
 * accessors, one per data area. A caller can hold one implementing object, call Login, read the
 * Logged values, reach any sub-component and dispose the object when done, since the interface
 * extends IDisposable. The interface itself enforces no call order; any rule that Login must
 * succeed before other members are used belongs to the implementing class.
 */
using JaltaLio.Tracing;
using System;

namespace JaltaLio.DataAccess {
	/// <summary>
	/// Extending IDisposable obliges each implementing class to provide Dispose, so callers should
	/// release the client with a using block or an explicit Dispose call. The contract says nothing
	/// about whether sub-components read from it stay usable after disposal, so do not keep them
	/// beyond the client's lifetime. Adding any member here forces every implementing class,
	/// including test doubles, to add it too before the code compiles again.
	/// </summary>
	public interface IDataAccessClient: IDisposable {

		#region Properties
		/// <summary>
		/// An int cannot be null, so the contract has no built-in way to say that nobody is signed
		/// in. Whatever value an implementation returns before a successful Login is its own
		/// choice, so check that class before treating any number as meaning not logged in.
		/// </summary>
		int LoggedUserId {
			get;
		}

		/// <summary>
		/// Being a string, this may be null or empty as far as the contract goes. Nothing here
		/// promises a value before Login succeeds, or that it matches the user argument passed to
		/// Login character for character.
		/// </summary>
		string LoggedUserName {
			get;
		}

		/// <summary>
		/// The interface keeps the practice name and LoggedPracticeId as separate getters and
		/// states no link between them, so neither should be derived from the other.
		/// </summary>
		string LoggedPracticeName {
			get;
		}

		/// <summary>
		/// This is a separate value from LoggedUserName, and the contract does not say how the two
		/// relate, so they should not be swapped for each other in lookups or comparisons.
		/// </summary>
		string LoggedPracticeMembershipUserName {
			get;
		}

		/// <summary>
		/// This is the numeric practice value beside the practice name. Like LoggedUserId, it is an
		/// int and cannot signal absence with null.
		/// </summary>
		int LoggedPracticeId {
			get;
		}

		/// <summary>
		/// The zone comes back as a plain string whose format the interface does not fix. Any
		/// conversion to a TimeZoneInfo or an offset must follow whatever format the implementing
		/// class stores, and an empty or unrecognised value has to be handled by the caller.
		/// </summary>
		string LoggedPracticeTimeZone {
			get;
		}

		/// <summary>
		/// This is another non-nullable int identity value. The interface states no relation
		/// between it and LoggedPracticeId, so callers cannot rely on one being computable from the
		/// other.
		/// </summary>
		int LoggedGroupId {
			get;
		}
		#endregion

		#region Methods
		/// <summary>
		/// All three parameters are strings, so the compiler cannot catch swapped arguments:
		/// passing the user name first still compiles, with each value landing in the wrong
		/// parameter. Named arguments, as in Login(practice: p, user: u, password: pw), avoid that.
		/// The result is only a bool, so a false return carries no reason, and the signature does
		/// not rule out an exception being thrown instead of false.
		/// </summary>
		bool Login(string practice, string user, string password);
		#endregion

		#region Sub Components
		/// <summary>
		/// Each sub-component is declared get-only, so callers cannot replace one through this
		/// interface. The contract does not say whether repeated reads return the same instance or
		/// a new one. Avoid relying on reference equality, or on state held by an object from an
		/// earlier read.
		/// </summary>
		ITracingClient TracingClient { get; }

		/// <summary>
		/// Two caching members exist, this one and DataSetCaching further down, and they have
		/// different types. The interface does not say they share any state, so clearing or filling
		/// one should not be assumed to affect the other.
		/// </summary>
		ICacheClient CacheClient { get; }

		/// <summary>
		/// ClinicalAuditTrail and the later CDSRulesAuditTrail are separate members of separate
		/// types. Writing through one gives no guarantee from this contract that anything appears
		/// in the other.
		/// </summary>
		IClinicalAuditTrail ClinicalAuditTrail { get; }

		IClinicalOtherProviders ClinicalOtherProviders { get; }

		IReferringDoctors ReferringDoctors { get; }

		IPatientHandouts PatientHandouts { get; }

		/// <summary>
		/// PatientNotes, PatientEncounterNotes, PatientMobileEncounterNotes, PatientRegNotes,
		/// PatientStickyNotes and UserNotes are all separate members with their own types. The
		/// interface does not merge them, so a change to notes behaviour has to pick the right one
		/// or several.
		/// </summary>
		IPatientNotes PatientNotes { get; }

		IPatientCommunications PatientCommunications { get; }

		IPatientProceduresOfInterest2 PatientProceduresOfInterest2 { get; }

		IPatientSecureMessages PatientSecureMessages { get; }

		IPatientPrintOuts PatientPrintOuts { get; }

		ITasks Tasks { get; }

		IClinicalFamilyHistory ClinicalFamilyHistory { get; }

		IClinicalHospitalizations ClinicalHospitalizations { get; }

		IClinicalPastSurgeries ClinicalPastSurgeries { get; }

		IClinicalSocialHistory ClinicalSocialHistory { get; }

		IClinicalVitalSigns ClinicalVitalSigns { get; }

		IProviders Providers { get; }

		IDataSetCaching DataSetCaching { get; }

		IClinicalProblems ClinicalProblems { get; }

		IClinicalChiefComplaints ClinicalChiefComplaints { get; }

		IClinicalImplants ClinicalImplants { get; }

		IClinicalMassages ClinicalMassages { get; }

		IClinicalTEFillVolumeRecords ClinicalTEFillVolumeRecords { get; }

		IClinicalTissueExpanders ClinicalTissueExpanders { get; }

		IAnesthesiologists Anesthesiologists { get; }

		IApptFlowStatuses ApptFlowStatuses { get; }

		IBestTimeToCall BestTimeToCall { get; }

		ICarriers Carriers { get; }

		ICities Cities { get; }

		ICountries Countries { get; }

		IDocumentStatuses DocumentStatuses { get; }

		IPatientPreCertifications PatientPreCertifications { get; }

		IPatientFamily PatientFamily { get; }

		IPatientInsuranceBenefits PatientInsuranceBenefits { get; }

		IRecipients Recipients { get; }

		IReleaseHistory ReleaseHistory { get; }

		IReleaseDocuments ReleaseDocuments { get; }

		IEnsAccounts EnsAccounts { get; }

		IEthnics Ethnics { get; }

		IListClaimAdjustmentReasons ListClaimAdjustmentReasons { get; }

		IListClaimFrequencies ListClaimFrequencies { get; }

		IListClaimNoteReferenceCodes ListClaimNoteReferenceCodes { get; }

		IListCommunicationMethods ListCommunicationMethods { get; }

		IListDelayReasonCodes ListDelayReasonCodes { get; }

		IListImmPublicityCode ListImmPublicityCode { get; }

		IClinicalCognitiveFunctioningStatus ClinicalCognitiveFunctioningStatus { get; }

		IClinicalCarePlans ClinicalCarePlans { get; }

		IClinicalCareTeam ClinicalCareTeam { get; }

		IClinicalInstructions ClinicalInstructions { get; }

		IClinicalDiagTestsPending ClinicalDiagTestsPending { get; }

		IClinicalFutureScheduledTests ClinicalFutureScheduledTests { get; }

		IClinicalReferralsOtherProviders ClinicalReferralsOtherProviders { get; }

		IListImmRegistryStatus ListImmRegistryStatus { get; }

		IListImmRoutes ListImmRoutes { get; }

		IListImmSites ListImmSites { get; }

		IListImmSubstanceRefusal ListImmSubstanceRefusal { get; }

		IListImmVaccineFundingProgram ListImmVaccineFundingProgram { get; }

		IListInjuryTypes ListInjuryTypes { get; }

		IListInsurancePlanClassifications ListInsurancePlanClassifications { get; }

		IListInsuredAssignBenefits ListInsuredAssignBenefits { get; }

		IListLabResultAbnormalFlags ListLabResultAbnormalFlags { get; }

		IListLabResultStatusCodes ListLabResultStatusCodes { get; }

		IClinicalFacials ClinicalFacials { get; }

		IClinicalMicroderms ClinicalMicroderms { get; }

		IClinicalPeels ClinicalPeels { get; }

		IClinicalWaxings ClinicalWaxings { get; }

		IClinicalSurgeries ClinicalSurgeries { get; }

		IListLabUnitOfMeasure ListLabUnitOfMeasure { get; }

		IListMedicareSecondaryIndicators ListMedicareSecondaryIndicators { get; }

		/// <summary>
		/// This member and ListPatientInsuranceTypes on the next declaration differ by one letter
		/// and have different types. The compiler treats them as unrelated, so choosing the wrong
		/// one yields a different interface, not an alias.
		/// </summary>
		IListPatientInsuranceType ListPatientInsuranceType { get; }

		IListPatientInsuranceTypes ListPatientInsuranceTypes { get; }

		/// <summary>
		/// Same pattern as the insurance-type pair above: ListPatientReleaseInformations is a
		/// separate member of a separate type, not another name for this one.
		/// </summary>
		IListPatientReleaseInformation ListPatientReleaseInformation { get; }

		IListPatientReleaseInformations ListPatientReleaseInformations { get; }

		IListPlaceOfServices ListPlaceOfServices { get; }

		IListProviderAcceptAssigns ListProviderAcceptAssigns { get; }

		IListRelationships ListRelationships { get; }

		IListSpecimenCondition ListSpecimenCondition { get; }

		IListSpecimenRejectReasons ListSpecimenRejectReasons { get; }

		IListSpecimenTypes ListSpecimenTypes { get; }

		IListVaccineInfoStatements ListVaccineInfoStatements { get; }

		IListVaccineManufacturers ListVaccineManufacturers { get; }

		/// <summary>
		/// This is distinct from ListMedicareSecondaryIndicators declared earlier. Each has its own
		/// interface type, so code written against one does not compile against the other.
		/// </summary>
		IMedicareSecondaryIndicator MedicareSecondaryIndicator { get; }

		INurses Nurses { get; }

		/// <summary>
		/// Time here is reached through an interface member, so it comes from whatever source the
		/// implementing class supplies. Mixing it with DateTime.Now in one calculation can combine
		/// two different sources.
		/// </summary>
		IJaltaLioClock JaltaLioClock { get; }

		IPatientSignatureSourceType PatientSignatureSourceType { get; }

		IPatientTypes PatientTypes { get; }

		IClinicalInjectables ClinicalInjectables { get; }

		IClinicalInjectableLots ClinicalInjectableLots { get; }

		IClinicalInjectionSites ClinicalInjectionSites { get; }

		IClinicalLaserTreatments ClinicalLaserTreatments { get; }

		IClinicalLaserTreatmentAreas ClinicalLaserTreatmentAreas { get; }

		IProviderCredentials ProviderCredentials { get; }

		IProviderRelationships ProviderRelationships { get; }

		IReasonApptCancel ReasonApptCancel { get; }

		IReasonApptConfirms ReasonApptConfirms { get; }

		ISecondaryIDType SecondaryIDType { get; }

		IStates States { get; }

		ISystemCodeType SystemCodeType { get; }

		ITaskCategories TaskCategories { get; }
		IClinicalLipoMeasurements ClinicalLipoMeasurements { get; }

		IClinicalProducts ClinicalProducts { get; }

		IClinicalProcedures ClinicalProcedures { get; }

		IClinicalDiagnoses ClinicalDiagnoses { get; }

		IClinicalAllergies ClinicalAllergies { get; }

		IClinicalMedications ClinicalMedications { get; }

		IClinicalImmunizations ClinicalImmunizations { get; }

		IApptResources ApptResources { get; }

		IEventType EventType { get; }

		IOccupation Occupation { get; }

		IPharmacies Pharmacies { get; }

		IProcedureCategories ProcedureCategories { get; }

		IProcedures Procedures { get; }

		IRefSource RefSource { get; }

		IServiceFacilities ServiceFacilities { get; }

		ISystemList SystemList { get; }

		ITreatmentPlans TreatmentPlans { get; }

		IUserFacilities UserFacilities { get; }

		IAdjOnHandReasons AdjOnHandReasons { get; }

		IBillingPriceMode BillingPriceMode { get; }

		IBirthdayEmails BirthdayEmails { get; }

		IBirthdayEmailsSent BirthdayEmailsSent { get; }

		ICDSRulesAuditTrail CDSRulesAuditTrail { get; }

		IClaimBatch ClaimBatch { get; }

		IClinicalDocumentAmendments ClinicalDocumentAmendments { get; }

		IAllergyReactions AllergyReactions { get; }

		IAllergySeverities AllergySeverities { get; }

		IAllergyTypes AllergyTypes { get; }

		IAnesthesiaCost AnesthesiaCost { get; }

		IAnesthesiaType AnesthesiaType { get; }

		IAnswers Answers { get; }

		ICashDrawer CashDrawer { get; }

		ICCCHPIAnswers CCCHPIAnswers { get; }

		ICCCROSAnswers CCCROSAnswers { get; }

		ICDSRuleDetails CDSRuleDetails { get; }

		ICDSRules CDSRules { get; }

		ICharts Charts { get; }

		IClinicalReminders ClinicalReminders { get; }

		IClinicalRemindersDetails ClinicalRemindersDetails { get; }

		IAccessRights AccessRights { get; }

		IBackups Backups { get; }

		IBatchChecks BatchChecks { get; }

		IBatchMessageDetails BatchMessageDetails { get; }

		IBatchMessages BatchMessages { get; }

		IBillingPrice BillingPrice { get; }

		IConfigMyAppointmentNOW ConfigMyAppointmentNOW { get; }

		IConfigOptumCodeService ConfigOptumCodeService { get; }

		IConfigProcedureCategoryQuickPick ConfigProcedureCategoryQuickPick { get; }

		ICoordinators Coordinators { get; }

		ICultures Cultures { get; }

		ICustomCpts CustomCpts { get; }

		ICustomICD9s CustomICD9s { get; }

		IDiscountScheme DiscountScheme { get; }

		IDocumentHeaders DocumentHeaders { get; }

		IDocumentRetentionRules DocumentRetentionRules { get; }

		IDocumentTemplates DocumentTemplates { get; }

		IDocumentTypes DocumentTypes { get; }

		IEmployeeStatus EmployeeStatus { get; }

		IEventTypeAutobook EventTypeAutobook { get; }

		IEventTypeReminders EventTypeReminders { get; }

		IEventTypeResources EventTypeResources { get; }

		IFacialTypes FacialTypes { get; }

		IFamilyHistoryDescription FamilyHistoryDescription { get; }

		IFlatDiscountPct FlatDiscountPct { get; }

		IGlobalSettings GlobalSettings { get; }

		IHL7MessageServerLimitByProviders HL7MessageServerLimitByProviders { get; }

		IHL7MessageServerPracticeIds HL7MessageServerPracticeIds { get; }

		IHL7MessageServerProcedures HL7MessageServerProcedures { get; }

		IHL7MessageServerReferralSources HL7MessageServerReferralSources { get; }

		IHL7MessageServers HL7MessageServers { get; }

		IClinicalDocuments ClinicalDocuments { get; }

		/// <summary>
		/// ClinicalDocuments, its history, its pages and its tags are four separate members. The
		/// interface does not tie their contents together, so it gives no guarantee about the
		/// related members when one of them is changed.
		/// </summary>
		IClinicalDocumentsHistory ClinicalDocumentsHistory { get; }

		IClinicalDocumentsPages ClinicalDocumentsPages { get; }

		IClinicalDocumentTags ClinicalDocumentTags { get; }

		IIf_Marketing_Config If_Marketing_Config { get; }

		IImageCategories ImageCategories { get; }

		IImages Images { get; }

		IImmunizations Immunizations { get; }

		IIncomingLabResultsStructure IncomingLabResultsStructure { get; }

		IIngenix_Status Ingenix_Status { get; }

		ILanguages Languages { get; }

		ILaserTreatmentSpot LaserTreatmentSpot { get; }

		ILaserTreatmentType LaserTreatmentType { get; }

		IListClaimStatusCategories ListClaimStatusCategories { get; }

		IListHealthStatus ListHealthStatus { get; }

		IListInsurancePlanIdTypes ListInsurancePlanIdTypes { get; }

		IListTaxonomies ListTaxonomies { get; }

		IInjectableType InjectableType { get; }

		IInsurancePlanIdNumbers InsurancePlanIdNumbers { get; }

		IInsurancePlans InsurancePlans { get; }

		IInvoiceTypes InvoiceTypes { get; }

		ILabCorpFacilities LabCorpFacilities { get; }

		ILaboratoryPlacesOfService LaboratoryPlacesOfService { get; }

		/// <summary>
		/// Cpt and Cpt_Set11 are separate members with separate interface types. The contract does
		/// not describe how their data relate, so neither should be treated as a copy of the other.
		/// </summary>
		ICpt Cpt { get; }

		ICpt_Set11 Cpt_Set11 { get; }

		IDataPointRights DataPointRights { get; }

		IEventTypeRemindersSent EventTypeRemindersSent { get; }

		IFaxes Faxes { get; }

		IFaxesDownload FaxesDownload { get; }

		/// <summary>
		/// Lists here and SystemList earlier are separate members. The many List-prefixed members
		/// elsewhere each have their own type, and nothing in the contract makes this member an
		/// entry point to them.
		/// </summary>
		ILists Lists { get; }

		IListUmlsValueSets ListUmlsValueSets { get; }

		IMaritalStatus MaritalStatus { get; }

		IMedicaidAgencies MedicaidAgencies { get; }

		IMedicareFeeSchedule MedicareFeeSchedule { get; }

		IMedicationDosesUnits MedicationDosesUnits { get; }

		IClinicalProceduresICD9cm_codes ClinicalProceduresICD9cm_codes { get; }

		IClinicalSurgeryDiagnosis ClinicalSurgeryDiagnosis { get; }

		IClinicalSurgeryProcedures ClinicalSurgeryProcedures { get; }

		IComplianceDashboard ComplianceDashboard { get; }

		/// <summary>
		/// The compliance dashboard appears as a base member plus several stage members, each with
		/// its own interface type. The digits are part of the identifiers and must be used exactly
		/// as declared when adding or calling one.
		/// </summary>
		IComplianceDashboardStage20141 ComplianceDashboardStage20141 { get; }

		IComplianceDashboardStage20142 ComplianceDashboardStage20142 { get; }

		IComplianceDashboardStage20151 ComplianceDashboardStage20151 { get; }

		IComplianceDashboardStage20152 ComplianceDashboardStage20152 { get; }

		IGiftCards GiftCards { get; }

		IGiftCardsHistory GiftCardsHistory { get; }

		IGroupedSalesPackages GroupedSalesPackages { get; }

		IMembershipPlanSalesPackage MembershipPlanSalesPackage { get; }

		IMembershipPlans MembershipPlans { get; }

		IMembershipPlanNotifications MembershipPlanNotifications { get; }

		IMembershipPlanPromotionalDiscount MembershipPlanPromotionalDiscount { get; }

		IMedicationRoutes MedicationRoutes { get; }

		IMedicationFrequencies MedicationFrequencies { get; }

		IHL7Errors HL7Errors { get; }

		IHL7MessageServerErrorMessages HL7MessageServerErrorMessages { get; }

		IHL7MessageServerOutgoingMessages HL7MessageServerOutgoingMessages { get; }

		IHL7MessageServerPatientPracticeIds HL7MessageServerPatientPracticeIds { get; }

		IHL7MessageServerProcessedMessages HL7MessageServerProcessedMessages { get; }

		IHL7MessageServerQueueMessages HL7MessageServerQueueMessages { get; }

		IHL7MessageServersSendADTBeforeDFT HL7MessageServersSendADTBeforeDFT { get; }

		IHL7OrderLabResults HL7OrderLabResults { get; }

		IHL7OrderLabResultsComments HL7OrderLabResultsComments { get; }

		IHCPCS HCPCS { get; }

		IICD_Snomed ICD_Snomed { get; }

		IICD9cm ICD9cm { get; }

		IIncomingCareSummaries IncomingCareSummaries { get; }

		IIncomingLabResultValues IncomingLabResultValues { get; }

		IInventoryAdjustments InventoryAdjustments { get; }

		IInventoryByLocation InventoryByLocation { get; }

		IInventoryByLocationChanges InventoryByLocationChanges { get; }

		ILabResults LabResults { get; }

		IORCost ORCost { get; }

		IOrderTemplate_Loinc_Categories OrderTemplate_Loinc_Categories { get; }

		IOrderTemplate_Loincs OrderTemplate_Loincs { get; }

		IOrderTemplateComments OrderTemplateComments { get; }

		IOrderTemplateLocations OrderTemplateLocations { get; }

		IOrderTemplates OrderTemplates { get; }

		IOrderTemplateServices OrderTemplateServices { get; }

		IOrderTemplateLabcorpAccounts OrderTemplateLabcorpAccounts { get; }

		IPackageDocumentTemplates PackageDocumentTemplates { get; }

		IPackageProducts PackageProducts { get; }

		IPackages Packages { get; }

		IPathologySites PathologySites { get; }

		ILoinc Loinc { get; }

		IMedicaidFees MedicaidFees { get; }

		IMedicareFees MedicareFees { get; }

		IMyJaltaLioSyncHistory MyJaltaLioSyncHistory { get; }

		INewLookNowLeadFiles NewLookNowLeadFiles { get; }

		INewLookNowLeadResults NewLookNowLeadResults { get; }

		INewLookNowLeads NewLookNowLeads { get; }

		IOfficeAppointments OfficeAppointments { get; }

		IOfficeApptExceptions OfficeApptExceptions { get; }

		IOfficeApptResources OfficeApptResources { get; }

		IOnlineAppointments OnlineAppointments { get; }

		IOrderDiagnoses OrderDiagnoses { get; }

		IOrderHistology OrderHistology { get; }

		IOrders Orders { get; }

		IOrderServices OrderServices { get; }

		IProductChanges ProductChanges { get; }

		IPatientBillPaymentDetailAdjustments PatientBillPaymentDetailAdjustments { get; }

		IPatientBillPayments PatientBillPayments { get; }

		IPatientBillPaymentsHistory PatientBillPaymentsHistory { get; }

		IPatientBillProblems PatientBillProblems { get; }

		IPatientAlert PatientAlert { get; }

		IPatientAlertByPatient PatientAlertByPatient { get; }

		IPatientAppointmentChanges PatientAppointmentChanges { get; }

		IPatientAppointmentConfirmationCode PatientAppointmentConfirmationCode { get; }

		IPatientAppointmentProcedureOfInterests PatientAppointmentProcedureOfInterests { get; }

		IPatientAppointments PatientAppointments { get; }

		IPatientApptResources PatientApptResources { get; }

		IPatientAwardPoints PatientAwardPoints { get; }

		IPatientBillPaymentDetail PatientBillPaymentDetail { get; }

		IPatientAccessRights PatientAccessRights { get; }

		IPathologyTypes PathologyTypes { get; }

		IPatientDocumentViews PatientDocumentViews { get; }

		IPatientLanguages PatientLanguages { get; }

		IPatientListRuleDetails PatientListRuleDetails { get; }

		IPatientListRules PatientListRules { get; }

		IPatientMembershipPlans PatientMembershipPlans { get; }

		IJaltaLioCloud JaltaLioCloud { get; }

		IPaymentTypes PaymentTypes { get; }

		IPhoneTreeDays PhoneTreeDays { get; }

		IPhotoProcedures PhotoProcedures { get; }

		IPatientBills PatientBills { get; }

		IPatientBillsClaimProcessing PatientBillsClaimProcessing { get; }

		IPatientBillsLocksLog PatientBillsLocksLog { get; }

		IPatientBillsWithBalanceDue PatientBillsWithBalanceDue { get; }

		IPatientBillWriteOffDetail PatientBillWriteOffDetail { get; }

		IPatientChargeDetail PatientChargeDetail { get; }

		IPatientChargeDetailSkipPatientDiscounts PatientChargeDetailSkipPatientDiscounts { get; }

		IPatientChargeProcedures PatientChargeProcedures { get; }

		IPatientCharges PatientCharges { get; }

		IPatientChargeTotals PatientChargeTotals { get; }

		IPatientInsurance PatientInsurance { get; }

		IPatientInsuranceVerifications PatientInsuranceVerifications { get; }

		IPatientPermAddress PatientPermAddress { get; }

		IPatientPersonalInfo PatientPersonalInfo { get; }

		IPatientPhotos PatientPhotos { get; }

		IProviderPhotos ProviderPhotos { get; }

		IPatientPreCertificationCommunications PatientPreCertificationCommunications { get; }

		IPatientPreCertificationProcedures PatientPreCertificationProcedures { get; }

		IPatientPrescriptionDownloads PatientPrescriptionDownloads { get; }

		IPatientPresentAddress PatientPresentAddress { get; }

		IPatientQuotes PatientQuotes { get; }

		IPhotoSearches PhotoSearches { get; }

		IAppointmentSync AppointmentSync { get; }

		IPrescriberLocations PrescriberLocations { get; }

		IPrescribers Prescribers { get; }

		IProblems Problems { get; }

		IProcedureFeesByLocation ProcedureFeesByLocation { get; }

		IPhotoTags PhotoTags { get; }

		IPostponeReason PostponeReason { get; }

		IStorage Storage { get; }

		IPatientRaces PatientRaces { get; }

		IPatientReferrals PatientReferrals { get; }

		IPatientRegistrationFields PatientRegistrationFields { get; }

		IPatientRegNotes PatientRegNotes { get; }

		IPatientRespParty PatientRespParty { get; }

		IPatients Patients { get; }

		IProductVendors ProductVendors { get; }

		IProducts Products { get; }

		IProductCategories ProductCategories { get; }

		IProcedureSalesPackages ProcedureSalesPackages { get; }

		IProcedureProducts ProcedureProducts { get; }

		IPatientClinicalReminders PatientClinicalReminders { get; }

		IPatientCommunicationClinicalDocuments PatientCommunicationClinicalDocuments { get; }

		IPatientConsent PatientConsent { get; }

		IPatientCreditDetail PatientCreditDetail { get; }

		IPatientDiscounts PatientDiscounts { get; }

		IPatientEmergencyContact PatientEmergencyContact { get; }

		IPatientEmployerAddress PatientEmployerAddress { get; }

		IPatientEncounterNotes PatientEncounterNotes { get; }

		IPatientMobileEncounterNotes PatientMobileEncounterNotes { get; }

		IPatientMobileEncounterNotesSitemaps PatientMobileEncounterNotesSitemaps { get; }

		IPromotionalDiscountFacilities PromotionalDiscountFacilities { get; }

		IPromotionalDiscountInvoiceTypes PromotionalDiscountInvoiceTypes { get; }

		IPromotionalDiscountManufacturers PromotionalDiscountManufacturers { get; }

		IPromotionalDiscountProductCategories PromotionalDiscountProductCategories { get; }

		IPromotionalDiscountProcedures PromotionalDiscountProcedures { get; }

		IPromotionalDiscountProducts PromotionalDiscountProducts { get; }

		IPromotionalDiscounts PromotionalDiscounts { get; }

		IPromotionalDiscountVendors PromotionalDiscountVendors { get; }

		IPatientsCareCredit PatientsCareCredit { get; }

		IPatientSelected PatientSelected { get; }

		IPatientStickyNotes PatientStickyNotes { get; }

		IPatientTPSteps PatientTPSteps { get; }

		IPatientTreatmentPlans PatientTreatmentPlans { get; }

		IPatientTreatmentStageLog PatientTreatmentStageLog { get; }

		IPatientTreatReasonPlanCancel PatientTreatReasonPlanCancel { get; }

		IPatientTreatReasonPTExit PatientTreatReasonPTExit { get; }

		IPatientTreatReasonSurgCancel PatientTreatReasonSurgCancel { get; }

		IQuestions Questions { get; }

		IRefSourcePayments RefSourcePayments { get; }

		IReleaseCCRs ReleaseCCRs { get; }

		IReportSearches ReportSearches { get; }

		IRXOrderXmlRequests RXOrderXmlRequests { get; }

		ISalesPackageDetails SalesPackageDetails { get; }

		ISalesPackageDiscounts SalesPackageDiscounts { get; }

		IQuestionTemplates QuestionTemplates { get; }

		IReasonPlanCancel ReasonPlanCancel { get; }

		IReasonPTExit ReasonPTExit { get; }

		IReasonSurgCancel ReasonSurgCancel { get; }

		ISalesPackages SalesPackages { get; }

		ISalesPackageTotals SalesPackageTotals { get; }

		IReligion Religion { get; }

		ISlides Slides { get; }

		ISlideShows SlideShows { get; }

		ISmsReceived SmsReceived { get; }

		ISmsReceivedImages SmsReceivedImages { get; }

		ISubTestNames SubTestNames { get; }

		ITestNames TestNames { get; }

		ITestResults TestResults { get; }

		ITimeClockPayRates TimeClockPayRates { get; }

		ITimeClockSesions TimeClockSesions { get; }

		ITimeClockUserFacilities TimeClockUserFacilities { get; }

		IPayeezyTransactions PayeezyTransactions { get; }

		IPaymentProcessingMgmt PaymentProcessingMgmt { get; }

		IPendingPrescriptionMessages PendingPrescriptionMessages { get; }

		IPharmaciesFromPrescribeService PharmaciesFromPrescribeService { get; }

		IPivotTables35 PivotTables35 { get; }

		IPrescriptionDetails PrescriptionDetails { get; }

		IPrescriptions Prescriptions { get; }

		IUserCommissionFacilities UserCommissionFacilities { get; }

		IUserCommissionInvoiceTypes UserCommissionInvoiceTypes { get; }

		IUserCommissionProcedures UserCommissionProcedures { get; }

		IUserCommissionProducts UserCommissionProducts { get; }

		IUserCommissions UserCommissions { get; }

		IUserCommissionSliding UserCommissionSliding { get; }

		IUserFavorites UserFavorites { get; }

		IUserKeyValues UserKeyValues { get; }

		IUserKeyValuesPivotTables UserKeyValuesPivotTables { get; }

		IUserNotes UserNotes { get; }

		IUserPatientDocumentViews UserPatientDocumentViews { get; }

		IUserProviders UserProviders { get; }

		IUserReports UserReports { get; }

		IUserSettings UserSettings { get; }

		IUserSyncAppointmentResources UserSyncAppointmentResources { get; }

		IReasonDiscount ReasonDiscount { get; }

		IVersions Versions { get; }

		IWaitlist Waitlist { get; }

		IWaitListScheduleResource WaitListScheduleResource { get; }

		IPaymentMethods PaymentMethods { get; }

		IRaces Races { get; }

		IRefSourceItems RefSourceItems { get; }

		/// <summary>
		/// This is separate from the Reports member declared later and has a different type, and
		/// PivotTables35 likewise stands apart from UserKeyValuesPivotTables. The interface gives
		/// no link between any of them.
		/// </summary>
		IReports35 Reports35 { get; }

		IUsers Users { get; }

		IReviewSystems ReviewSystems { get; }

		IRightNames RightNames { get; }

		IRolePatientDocumentViews RolePatientDocumentViews { get; }

		IRoles Roles { get; }

		IRoleWorkflowDocumentViews RoleWorkflowDocumentViews { get; }

		ISchedule Schedule { get; }

		IScheduleApptResources ScheduleApptResources { get; }

		IScheduleBlock ScheduleBlock { get; }

		IScheduleBlockApptResources ScheduleBlockApptResources { get; }

		IScheduleBlockEventTypes ScheduleBlockEventTypes { get; }

		IScheduleBlockFacilities ScheduleBlockFacilities { get; }

		IScheduleFacilities ScheduleFacilities { get; }

		IServiceFacilityProcedures ServiceFacilityProcedures { get; }

		IStorageLocations StorageLocations { get; }

		IZipCodeValidator ZipCodeValidator { get; }

		ITreatmentPlanStages TreatmentPlanStages { get; }

		ITreatmentPlanSteps TreatmentPlanSteps { get; }

		ITreatmentStage TreatmentStage { get; }

		ITreatmentStageSteps TreatmentStageSteps { get; }

		ITreatmentSteps TreatmentSteps { get; }

		IUserApptResourceGroupResources UserApptResourceGroupResources { get; }

		IUserApptResourceGroups UserApptResourceGroups { get; }

		IUserApptViewConfiguration UserApptViewConfiguration { get; }

		IUserRoles UserRoles { get; }

		IUserWorkflowDocumentViews UserWorkflowDocumentViews { get; }

		IWorkflowDocumentViews WorkflowDocumentViews { get; }

		ISmokingStatus SmokingStatus { get; }

		ISnippets Snippets { get; }

		ISocialHistoryDescriptions SocialHistoryDescriptions { get; }

		IStaff Staff { get; }

		ISurveys Surveys { get; }

		ITabs Tabs { get; }

		ITaxTypes TaxTypes { get; }

		IVaccines Vaccines { get; }

		ISalesPackagesTypes SalesPackagesTypes { get; }

		IDeletedPhotos DeletedPhotos { get; }

		IAllergiesFromPrescribeService AllergiesFromPrescribeService { get; }

		IMedicationsFromPrescribeService MedicationsFromPrescribeService { get; }

		IPrescriptionDownloads PrescriptionDownloads { get; }

		IReports Reports { get; }

		IChiefComplaints ChiefComplaints { get; }

		IChiefComplaintLocation ChiefComplaintLocation { get; }

		ILaboratories Laboratories { get; }

		IChiefComplaintSize ChiefComplaintSize { get; }

		IListMedicationDrugClass ListMedicationDrugClass { get; }

		IDBScripts DBScripts { get; }

		IScheduleBlockExceptions ScheduleBlockExceptions { get; }

		ICQM CQM { get; }

		IPractices Practices { get; }

		IBookerEmployees BookerEmployees { get; }

		IBookerLocations BookerLocations { get; }

		IBookerTreatments BookerTreatments { get; }

		IBookerSync BookerSync { get; }

		IDeploymentStorage DeploymentStorage { get; }

		IHL7Messages HL7Messages { get; }

		/// <summary>
		/// PracticesVersions and Practices_Versions, declared a few members apart, differ only by
		/// an underscore yet are separate members with separate types. Check the type, not just the
		/// name, when picking one.
		/// </summary>
		IPracticesVersions PracticesVersions { get; }

		IPrograms Programs { get; }

		IPublishedVersions PublishedVersions { get; }

		IPractices_Versions Practices_Versions { get; }

		IReportTypes ReportTypes { get; }

		IUpgradeActions UpgradeActions { get; }

		IENSInterface ENSInterface { get; }

		IOptumCodeService OptumCodeService { get; }

		IDataPoints DataPoints { get; }

		IMyJaltaLio MyJaltaLio { get; }

		IScheduleManagement ScheduleManagement { get; }

		/// <summary>
		/// Releases and ReleasesVersions sit alongside the earlier ReleaseHistory and
		/// ReleaseDocuments members. All four are distinct types, and the interface does not say
		/// they share data.
		/// </summary>
		IReleases Releases { get; }

		IReleasesVersions ReleasesVersions { get; }

		ICdaDocument CdaDocument { get; }

		ICCDInterface CCDInterface { get; }

		/// <summary>
		/// Log and LogStreams are separate from TracingClient near the top, and the contract does
		/// not connect them. Writing through one should not be assumed to reach the others.
		/// </summary>
		ILog Log { get; }

		ILogStreams LogStreams { get; }

		ISettings Settings { get; }

		ITriggers Triggers { get; }

		IReceived Received { get; }

		IConfigRamp ConfigRamp { get; }

		IRampLeads RampLeads { get; }

		IRampLeadsProceduresOfInterest RampLeadsProceduresOfInterest { get; }

		IPatientBillPaymentGratuity PatientBillPaymentGratuity { get; }

		ICareCreditNightlyBatch CareCreditNightlyBatch { get; }

		ICareCreditNightlyBatchRequests CareCreditNightlyBatchRequests { get; }

		IOfficeAppointmentChanges OfficeAppointmentChanges { get; }

		IOfficeApptExceptionsChanges OfficeApptExceptionsChanges { get; }

		ISkinTypes SkinTypes { get; }

		IBatchScanning BatchScanning { get; }

		IBatchScanningDocuments BatchScanningDocuments { get; }

		IGoogleCalendarSync GoogleCalendarSync { get; }

		/// <summary>
		/// Logins is a sub-component separate from the Login method declared above. The interface
		/// does not say that calling Login records anything through it, so code reading sign-in
		/// records here depends on the implementing class.
		/// </summary>
		ILogins Logins { get; }

		IDevices Devices { get; }

		IOperatingSystems OperatingSystems { get; }

		IOrderTemplateProfiles OrderTemplateProfiles { get; }

		IPayers Payers { get; }

		IRamp Ramp { get; }

		IReminderActions ReminderActions { get; }

		IBooker Booker { get; }

		ITelnyxEvents TelnyxEvents { get; }

		ISms Sms { get; }

		ISmsMessages SmsMessages { get; }

		ICareCredit CareCredit { get; }

		ICareCreditLog CareCreditLog { get; }

		IMyJaltaLioMessages MyJaltaLioMessages { get; }

		IPatientAspire PatientAspire { get; }

		IHL7 HL7 { get; }

		IPrescribe Prescribe { get; }

		ITextPageUnsuscribed TextPageUnsuscribed { get; }

		ICalendar Calendar { get; }

		IEmailServers EmailServers { get; }

		IGoToMeetingAuthEvents GoToMeetingAuthEvents { get; }

		IUsersGoToMeeting UsersGoToMeeting { get; }

		IPatientAppointmentTelehealth PatientAppointmentTelehealth { get; }

		IPayrixCreditCards PayrixCreditCards { get; }

		IPayrixTransactions PayrixTransactions { get; }

		IPayrix Payrix { get; }

		IMerchantsMapping MerchantsMapping { get; }

		IPayrixMerchants PayrixMerchants { get; }

		IClinicalVitaminsSupplements ClinicalVitaminsSupplements { get; }

		IFullscript Fullscript { get; }

		IFullscriptEvents FullscriptEvents { get; }

		IFullscriptPatients FullscriptPatients { get; }

		IFullscriptTokens FullscriptTokens { get; }

		IPracticesGroups PracticesGroups { get; }

		IEventTypeServiceFacilities EventTypeServiceFacilities { get; }

		IFinancialReconciliations FinancialReconciliations { get; }

		IEFax EFax { get; }

		IEFaxEvents EFaxEvents { get; }

		IPNUsers PNUsers { get; }

		IPNIntegrations PNIntegrations { get; }

		IPNIntegrationsPatients PNIntegrationsPatients { get; }

		ICherry Cherry { get; }

		ICherryEvents CherryEvents { get; }

		IPNExports PNExports { get; }

		IMergeTags MergeTags { get; }

		IEmailSending EmailSending { get; }

		IBooking Booking { get; }

		IRXIntegration RXIntegration { get; }

		/// <summary>
		/// These broader members coexist with finer-grained ones such as PatientBills or Schedule:
		/// PatientRecord, Billing, Scheduling and the Reporting member below. The interface does
		/// not say whether they overlap, so do not assume a change made through one is visible
		/// through another without checking the implementations.
		/// </summary>
		IPatientRecord PatientRecord { get; }

		IBilling Billing { get; }

		IScheduling Scheduling { get; }

		IAppointmentCategories AppointmentCategories { get; }

		IPatientMyJaltaLioSync PatientMyJaltaLioSync { get; }

		IPatientCoverWell PatientCoverWell { get; }

		IReporting Reporting { get; }

		ISwellIntegration SwellIntegration { get; }

		IChargesPaymentsAdjustmentsReportLastGenerated ChargesPaymentsAdjustmentsReportLastGenerated { get; }

		IWalnut Walnut { get; }

		ITeamManagement TeamManagement { get; }

		IPatientsConfiguration PatientsConfiguration { get; }

		IConfigurationSync ConfigurationSync { get; }

		/// <summary>
		/// Communications here and PatientCommunications near the top are different members with
		/// different types, as are Notifications and the SMS-related members. Nothing in the
		/// contract joins them.
		/// </summary>
		ICommunications Communications { get; }

		/// <summary>
		/// The region directive only groups lines for editors and has no effect on compilation, so
		/// new sub-components can go anywhere in this block. Each addition still has to be
		/// implemented by every implementing class.
		/// </summary>
		INotifications Notifications { get; }

		#endregion
	}
}
