/*
 * Explicitly implements the property half of IDataAccessClient for DataAccessClient by forwarding
 * every interface getter to the class member of the same name. A caller holding an
 * IDataAccessClient reads, say, Patients, and the getter evaluates the class's own Patients member
 * and returns that value typed as IPatients. These getters store no state, check no values and
 * need no call order. The results, their lifetime and any cost of producing them come entirely
 * from the class members they read. The System import is needed for the IDisposable in the class's
 * base list.
 */
using System;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataAccessClient : DataAccessBaseClient, IDataAccessClient, IDisposable
    {
        #region Properties
        /// <summary>
        /// Putting the interface name before the property makes this an explicit implementation. It
        /// is not part of DataAccessClient's own public surface and is reached only through an
        /// expression typed as IDataAccessClient, or a cast to it. Inside the getter, the simple
        /// name AnesthesiaCost binds to the class's own member, because an explicit implementation
        /// cannot be named that way. So the getter reads that member rather than calling itself
        /// recursively.
        /// </summary>
        IAnesthesiaCost IDataAccessClient.AnesthesiaCost { get { return AnesthesiaCost; } }
        /// <summary>
        /// The returned value must convert implicitly to the declared interface type, here
        /// IAnesthesiaType. If the class member's type stopped implementing it, the mismatch would
        /// show up as a build error on this line rather than as a cast failure at run time.
        /// Changing a class member's type therefore means checking its line here.
        /// </summary>
        IAnesthesiaType IDataAccessClient.AnesthesiaType { get { return AnesthesiaType; } }
        /// <summary>
        /// No getter in this region has a null check or fallback. If the class member yields null,
        /// an IDataAccessClient caller receives null as well. Any exception thrown while the class
        /// member is evaluated passes straight through to that caller, since nothing here catches
        /// it.
        /// </summary>
        IAnswers IDataAccessClient.Answers { get { return Answers; } }
        /// <summary>
        /// Each read re-evaluates the class member, and this layer keeps no copy. Two consecutive
        /// reads of CashDrawer through the interface return whatever the class member returns on
        /// each call. That is the same instance twice if the member hands back a stored object, and
        /// two different ones if it builds a new one per call.
        /// </summary>
        ICashDrawer IDataAccessClient.CashDrawer { get { return CashDrawer; } }
        ICCCHPIAnswers IDataAccessClient.CCCHPIAnswers { get { return CCCHPIAnswers; } }
        ICCCROSAnswers IDataAccessClient.CCCROSAnswers { get { return CCCROSAnswers; } }
        /// <summary>
        /// CDSRuleDetails and CDSRules are forwarded independently, each to its own class member
        /// with its own interface type. Nothing here ties one to the other, so a caller needing
        /// both has to read both properties.
        /// </summary>
        ICDSRuleDetails IDataAccessClient.CDSRuleDetails { get { return CDSRuleDetails; } }
        ICDSRules IDataAccessClient.CDSRules { get { return CDSRules; } }
        ICharts IDataAccessClient.Charts { get { return Charts; } }
        IClinicalReminders IDataAccessClient.ClinicalReminders { get { return ClinicalReminders; } }
        IClinicalRemindersDetails IDataAccessClient.ClinicalRemindersDetails { get { return ClinicalRemindersDetails; } }
        /// <summary>
        /// Line order has no meaning: AccessRights follows ClinicalRemindersDetails here, and the
        /// list is not sorted. A new line may go anywhere inside the region. Each interface member
        /// may be implemented only once, though, so a second line for a name already present fails
        /// to compile.
        /// </summary>
        IAccessRights IDataAccessClient.AccessRights { get { return AccessRights; } }
        IBackups IDataAccessClient.Backups { get { return Backups; } }
        IBatchChecks IDataAccessClient.BatchChecks { get { return BatchChecks; } }
        IBatchMessageDetails IDataAccessClient.BatchMessageDetails { get { return BatchMessageDetails; } }
        IBatchMessages IDataAccessClient.BatchMessages { get { return BatchMessages; } }
        IBillingPrice IDataAccessClient.BillingPrice { get { return BillingPrice; } }
        /// <summary>
        /// Every implementation in this region supplies only a get accessor. Code working through
        /// IDataAccessClient can read members such as ConfigMyAppointmentNOW but cannot assign them
        /// here. Replacing the underlying object has to go through the class itself.
        /// </summary>
        IConfigMyAppointmentNOW IDataAccessClient.ConfigMyAppointmentNOW { get { return ConfigMyAppointmentNOW; } }
        IConfigOptumCodeService IDataAccessClient.ConfigOptumCodeService { get { return ConfigOptumCodeService; } }
        IConfigProcedureCategoryQuickPick IDataAccessClient.ConfigProcedureCategoryQuickPick { get { return ConfigProcedureCategoryQuickPick; } }
        ICoordinators IDataAccessClient.Coordinators { get { return Coordinators; } }
        ICultures IDataAccessClient.Cultures { get { return Cultures; } }
        ICustomCpts IDataAccessClient.CustomCpts { get { return CustomCpts; } }
        ICustomICD9s IDataAccessClient.CustomICD9s { get { return CustomICD9s; } }
        IDiscountScheme IDataAccessClient.DiscountScheme { get { return DiscountScheme; } }
        IDocumentHeaders IDataAccessClient.DocumentHeaders { get { return DocumentHeaders; } }
        IDocumentRetentionRules IDataAccessClient.DocumentRetentionRules { get { return DocumentRetentionRules; } }
        IDocumentTemplates IDataAccessClient.DocumentTemplates { get { return DocumentTemplates; } }
        IDocumentTypes IDataAccessClient.DocumentTypes { get { return DocumentTypes; } }
        IEmployeeStatus IDataAccessClient.EmployeeStatus { get { return EmployeeStatus; } }
        IEventTypeAutobook IDataAccessClient.EventTypeAutobook { get { return EventTypeAutobook; } }
        IEventTypeReminders IDataAccessClient.EventTypeReminders { get { return EventTypeReminders; } }
        IEventTypeResources IDataAccessClient.EventTypeResources { get { return EventTypeResources; } }
        IFacialTypes IDataAccessClient.FacialTypes { get { return FacialTypes; } }
        IFamilyHistoryDescription IDataAccessClient.FamilyHistoryDescription { get { return FamilyHistoryDescription; } }
        IFlatDiscountPct IDataAccessClient.FlatDiscountPct { get { return FlatDiscountPct; } }
        IGlobalSettings IDataAccessClient.GlobalSettings { get { return GlobalSettings; } }
        /// <summary>
        /// The HL7MessageServer-prefixed entries are scattered through the list rather than kept
        /// together. Searching for the prefix is the reliable way to find all of them when one of
        /// their interfaces changes.
        /// </summary>
        IHL7MessageServerLimitByProviders IDataAccessClient.HL7MessageServerLimitByProviders { get { return HL7MessageServerLimitByProviders; } }
        IHL7MessageServerPracticeIds IDataAccessClient.HL7MessageServerPracticeIds { get { return HL7MessageServerPracticeIds; } }
        IHL7MessageServerProcedures IDataAccessClient.HL7MessageServerProcedures { get { return HL7MessageServerProcedures; } }
        IHL7MessageServerReferralSources IDataAccessClient.HL7MessageServerReferralSources { get { return HL7MessageServerReferralSources; } }
        IHL7MessageServers IDataAccessClient.HL7MessageServers { get { return HL7MessageServers; } }
        IClinicalDocuments IDataAccessClient.ClinicalDocuments { get { return ClinicalDocuments; } }
        IClinicalDocumentsHistory IDataAccessClient.ClinicalDocumentsHistory { get { return ClinicalDocumentsHistory; } }
        IClinicalDocumentsPages IDataAccessClient.ClinicalDocumentsPages { get { return ClinicalDocumentsPages; } }
        IClinicalDocumentTags IDataAccessClient.ClinicalDocumentTags { get { return ClinicalDocumentTags; } }
        /// <summary>
        /// In each line, the name on the left must match the IDataAccessClient member exactly, and
        /// the name on the right must match the class member. Renaming either one means editing
        /// just that half. Underscored names such as If_Marketing_Config must keep their exact
        /// spelling on both sides.
        /// </summary>
        IIf_Marketing_Config IDataAccessClient.If_Marketing_Config { get { return If_Marketing_Config; } }
        IImageCategories IDataAccessClient.ImageCategories { get { return ImageCategories; } }
        IImages IDataAccessClient.Images { get { return Images; } }
        IImmunizations IDataAccessClient.Immunizations { get { return Immunizations; } }
        IIncomingLabResultsStructure IDataAccessClient.IncomingLabResultsStructure { get { return IncomingLabResultsStructure; } }
        IIngenix_Status IDataAccessClient.Ingenix_Status { get { return Ingenix_Status; } }
        ILanguages IDataAccessClient.Languages { get { return Languages; } }
        ILaserTreatmentSpot IDataAccessClient.LaserTreatmentSpot { get { return LaserTreatmentSpot; } }
        ILaserTreatmentType IDataAccessClient.LaserTreatmentType { get { return LaserTreatmentType; } }
        IListClaimStatusCategories IDataAccessClient.ListClaimStatusCategories { get { return ListClaimStatusCategories; } }
        IListHealthStatus IDataAccessClient.ListHealthStatus { get { return ListHealthStatus; } }
        IListInsurancePlanIdTypes IDataAccessClient.ListInsurancePlanIdTypes { get { return ListInsurancePlanIdTypes; } }
        IListTaxonomies IDataAccessClient.ListTaxonomies { get { return ListTaxonomies; } }
        IInjectableType IDataAccessClient.InjectableType { get { return InjectableType; } }
        IInsurancePlanIdNumbers IDataAccessClient.InsurancePlanIdNumbers { get { return InsurancePlanIdNumbers; } }
        IInsurancePlans IDataAccessClient.InsurancePlans { get { return InsurancePlans; } }
        IInvoiceTypes IDataAccessClient.InvoiceTypes { get { return InvoiceTypes; } }
        ILabCorpFacilities IDataAccessClient.LabCorpFacilities { get { return LabCorpFacilities; } }
        ILaboratoryPlacesOfService IDataAccessClient.LaboratoryPlacesOfService { get { return LaboratoryPlacesOfService; } }
        /// <summary>
        /// Cpt and Cpt_Set11 are distinct members with distinct interface types, ICpt and
        /// ICpt_Set11. Neither forwards to the other, so a change to one does not affect what the
        /// other returns through the interface.
        /// </summary>
        ICpt IDataAccessClient.Cpt { get { return Cpt; } }
        ICpt_Set11 IDataAccessClient.Cpt_Set11 { get { return Cpt_Set11; } }
        IDataPointRights IDataAccessClient.DataPointRights { get { return DataPointRights; } }
        IEventTypeRemindersSent IDataAccessClient.EventTypeRemindersSent { get { return EventTypeRemindersSent; } }
        IFaxes IDataAccessClient.Faxes { get { return Faxes; } }
        IFaxesDownload IDataAccessClient.FaxesDownload { get { return FaxesDownload; } }
        ILists IDataAccessClient.Lists { get { return Lists; } }
        IListUmlsValueSets IDataAccessClient.ListUmlsValueSets { get { return ListUmlsValueSets; } }
        IMaritalStatus IDataAccessClient.MaritalStatus { get { return MaritalStatus; } }
        IMedicaidAgencies IDataAccessClient.MedicaidAgencies { get { return MedicaidAgencies; } }
        IMedicareFeeSchedule IDataAccessClient.MedicareFeeSchedule { get { return MedicareFeeSchedule; } }
        IMedicationDosesUnits IDataAccessClient.MedicationDosesUnits { get { return MedicationDosesUnits; } }
        IClinicalProceduresICD9cm_codes IDataAccessClient.ClinicalProceduresICD9cm_codes { get { return ClinicalProceduresICD9cm_codes; } }
        IClinicalSurgeryDiagnosis IDataAccessClient.ClinicalSurgeryDiagnosis { get { return ClinicalSurgeryDiagnosis; } }
        IClinicalSurgeryProcedures IDataAccessClient.ClinicalSurgeryProcedures { get { return ClinicalSurgeryProcedures; } }
        IComplianceDashboard IDataAccessClient.ComplianceDashboard { get { return ComplianceDashboard; } }
        /// <summary>
        /// ComplianceDashboard and the four suffixed variants on the lines around it are five
        /// separate interface members, each forwarded on its own. Supporting another variant takes
        /// three things: a new member on IDataAccessClient, a matching member on the class, and a
        /// line here. The line here is not needed if a public class member of that exact name and
        /// type already implements it implicitly.
        /// </summary>
        IComplianceDashboardStage20141 IDataAccessClient.ComplianceDashboardStage20141 { get { return ComplianceDashboardStage20141; } }
        IComplianceDashboardStage20142 IDataAccessClient.ComplianceDashboardStage20142 { get { return ComplianceDashboardStage20142; } }
        IComplianceDashboardStage20151 IDataAccessClient.ComplianceDashboardStage20151 { get { return ComplianceDashboardStage20151; } }
        IComplianceDashboardStage20152 IDataAccessClient.ComplianceDashboardStage20152 { get { return ComplianceDashboardStage20152; } }
        IGiftCards IDataAccessClient.GiftCards { get { return GiftCards; } }
        IGiftCardsHistory IDataAccessClient.GiftCardsHistory { get { return GiftCardsHistory; } }
        IGroupedSalesPackages IDataAccessClient.GroupedSalesPackages { get { return GroupedSalesPackages; } }
        IMembershipPlanSalesPackage IDataAccessClient.MembershipPlanSalesPackage { get { return MembershipPlanSalesPackage; } }
        IMembershipPlans IDataAccessClient.MembershipPlans { get { return MembershipPlans; } }
        IMembershipPlanPromotionalDiscount IDataAccessClient.MembershipPlanPromotionalDiscount { get { return MembershipPlanPromotionalDiscount; } }
        IMembershipPlanNotifications IDataAccessClient.MembershipPlanNotifications { get { return MembershipPlanNotifications; } }
        IMedicationRoutes IDataAccessClient.MedicationRoutes { get { return MedicationRoutes; } }
        IMedicationFrequencies IDataAccessClient.MedicationFrequencies { get { return MedicationFrequencies; } }
        IHL7Errors IDataAccessClient.HL7Errors { get { return HL7Errors; } }
        IHL7MessageServerErrorMessages IDataAccessClient.HL7MessageServerErrorMessages { get { return HL7MessageServerErrorMessages; } }
        IHL7MessageServerOutgoingMessages IDataAccessClient.HL7MessageServerOutgoingMessages { get { return HL7MessageServerOutgoingMessages; } }
        IHL7MessageServerPatientPracticeIds IDataAccessClient.HL7MessageServerPatientPracticeIds { get { return HL7MessageServerPatientPracticeIds; } }
        IHL7MessageServerProcessedMessages IDataAccessClient.HL7MessageServerProcessedMessages { get { return HL7MessageServerProcessedMessages; } }
        IHL7MessageServerQueueMessages IDataAccessClient.HL7MessageServerQueueMessages { get { return HL7MessageServerQueueMessages; } }
        IHL7MessageServersSendADTBeforeDFT IDataAccessClient.HL7MessageServersSendADTBeforeDFT { get { return HL7MessageServersSendADTBeforeDFT; } }
        IHL7OrderLabResults IDataAccessClient.HL7OrderLabResults { get { return HL7OrderLabResults; } }
        IHL7OrderLabResultsComments IDataAccessClient.HL7OrderLabResultsComments { get { return HL7OrderLabResultsComments; } }
        /// <summary>
        /// Removing or renaming a class member such as HCPCS breaks the simple name on the right of
        /// its line, so the build fails here. That failure marks the place where the interface
        /// mapping has to be updated together with the class.
        /// </summary>
        IHCPCS IDataAccessClient.HCPCS { get { return HCPCS; } }
        IICD_Snomed IDataAccessClient.ICD_Snomed { get { return ICD_Snomed; } }
        IICD9cm IDataAccessClient.ICD9cm { get { return ICD9cm; } }
        IIncomingCareSummaries IDataAccessClient.IncomingCareSummaries { get { return IncomingCareSummaries; } }
        IIncomingLabResultValues IDataAccessClient.IncomingLabResultValues { get { return IncomingLabResultValues; } }
        IInventoryAdjustments IDataAccessClient.InventoryAdjustments { get { return InventoryAdjustments; } }
        IInventoryByLocation IDataAccessClient.InventoryByLocation { get { return InventoryByLocation; } }
        IInventoryByLocationChanges IDataAccessClient.InventoryByLocationChanges { get { return InventoryByLocationChanges; } }
        ILabResults IDataAccessClient.LabResults { get { return LabResults; } }
        IORCost IDataAccessClient.ORCost { get { return ORCost; } }
        /// <summary>
        /// The OrderTemplate-prefixed members mix underscored names, such as
        /// OrderTemplate_Loinc_Categories and OrderTemplate_Loincs, with plain ones like
        /// OrderTemplateComments. C# member lookup is exact in case and characters, so each
        /// spelling must match both the interface and the class precisely.
        /// </summary>
        IOrderTemplate_Loinc_Categories IDataAccessClient.OrderTemplate_Loinc_Categories { get { return OrderTemplate_Loinc_Categories; } }
        IOrderTemplate_Loincs IDataAccessClient.OrderTemplate_Loincs { get { return OrderTemplate_Loincs; } }
        IOrderTemplateComments IDataAccessClient.OrderTemplateComments { get { return OrderTemplateComments; } }
        IOrderTemplateLocations IDataAccessClient.OrderTemplateLocations { get { return OrderTemplateLocations; } }
        IOrderTemplates IDataAccessClient.OrderTemplates { get { return OrderTemplates; } }
        IOrderTemplateServices IDataAccessClient.OrderTemplateServices { get { return OrderTemplateServices; } }
        IOrderTemplateLabcorpAccounts IDataAccessClient.OrderTemplateLabcorpAccounts { get { return OrderTemplateLabcorpAccounts; } }
        IPackageDocumentTemplates IDataAccessClient.PackageDocumentTemplates { get { return PackageDocumentTemplates; } }
        IPackageProducts IDataAccessClient.PackageProducts { get { return PackageProducts; } }
        IPackages IDataAccessClient.Packages { get { return Packages; } }
        IPathologySites IDataAccessClient.PathologySites { get { return PathologySites; } }
        ILoinc IDataAccessClient.Loinc { get { return Loinc; } }
        IMedicaidFees IDataAccessClient.MedicaidFees { get { return MedicaidFees; } }
        IMedicareFees IDataAccessClient.MedicareFees { get { return MedicareFees; } }
        IMyJaltaLioSyncHistory IDataAccessClient.MyJaltaLioSyncHistory { get { return MyJaltaLioSyncHistory; } }
        INewLookNowLeadFiles IDataAccessClient.NewLookNowLeadFiles { get { return NewLookNowLeadFiles; } }
        INewLookNowLeadResults IDataAccessClient.NewLookNowLeadResults { get { return NewLookNowLeadResults; } }
        INewLookNowLeads IDataAccessClient.NewLookNowLeads { get { return NewLookNowLeads; } }
        /// <summary>
        /// Nothing in these getters synchronizes access. If several threads read OfficeAppointments
        /// through the interface at once, each evaluates the class member concurrently, and any
        /// coordination has to live in that member.
        /// </summary>
        IOfficeAppointments IDataAccessClient.OfficeAppointments { get { return OfficeAppointments; } }
        IOfficeApptExceptions IDataAccessClient.OfficeApptExceptions { get { return OfficeApptExceptions; } }
        IOfficeApptResources IDataAccessClient.OfficeApptResources { get { return OfficeApptResources; } }
        IOnlineAppointments IDataAccessClient.OnlineAppointments { get { return OnlineAppointments; } }
        IOrderDiagnoses IDataAccessClient.OrderDiagnoses { get { return OrderDiagnoses; } }
        IOrderHistology IDataAccessClient.OrderHistology { get { return OrderHistology; } }
        IOrders IDataAccessClient.Orders { get { return Orders; } }
        IOrderServices IDataAccessClient.OrderServices { get { return OrderServices; } }
        IProductChanges IDataAccessClient.ProductChanges { get { return ProductChanges; } }
        /// <summary>
        /// The PatientBillPayment group is split: PatientBillPaymentDetail sits further down, after
        /// PatientAwardPoints. A change across that group needs all its entries found by name
        /// rather than by position.
        /// </summary>
        IPatientBillPaymentDetailAdjustments IDataAccessClient.PatientBillPaymentDetailAdjustments { get { return PatientBillPaymentDetailAdjustments; } }
        IPatientBillPayments IDataAccessClient.PatientBillPayments { get { return PatientBillPayments; } }
        IPatientBillPaymentsHistory IDataAccessClient.PatientBillPaymentsHistory { get { return PatientBillPaymentsHistory; } }
        IPatientBillProblems IDataAccessClient.PatientBillProblems { get { return PatientBillProblems; } }
        IPatientAlert IDataAccessClient.PatientAlert { get { return PatientAlert; } }
        IPatientAlertByPatient IDataAccessClient.PatientAlertByPatient { get { return PatientAlertByPatient; } }
        IPatientAppointmentChanges IDataAccessClient.PatientAppointmentChanges { get { return PatientAppointmentChanges; } }
        IPatientAppointmentConfirmationCode IDataAccessClient.PatientAppointmentConfirmationCode { get { return PatientAppointmentConfirmationCode; } }
        IPatientAppointmentProcedureOfInterests IDataAccessClient.PatientAppointmentProcedureOfInterests { get { return PatientAppointmentProcedureOfInterests; } }
        IPatientAppointments IDataAccessClient.PatientAppointments { get { return PatientAppointments; } }
        IPatientApptResources IDataAccessClient.PatientApptResources { get { return PatientApptResources; } }
        IPatientAwardPoints IDataAccessClient.PatientAwardPoints { get { return PatientAwardPoints; } }
        IPatientBillPaymentDetail IDataAccessClient.PatientBillPaymentDetail { get { return PatientBillPaymentDetail; } }
        IPatientAccessRights IDataAccessClient.PatientAccessRights { get { return PatientAccessRights; } }
        IPathologyTypes IDataAccessClient.PathologyTypes { get { return PathologyTypes; } }
        IPatientDocumentViews IDataAccessClient.PatientDocumentViews { get { return PatientDocumentViews; } }
        IPatientLanguages IDataAccessClient.PatientLanguages { get { return PatientLanguages; } }
        IPatientListRuleDetails IDataAccessClient.PatientListRuleDetails { get { return PatientListRuleDetails; } }
        IPatientListRules IDataAccessClient.PatientListRules { get { return PatientListRules; } }
        IPatientMembershipPlans IDataAccessClient.PatientMembershipPlans { get { return PatientMembershipPlans; } }
        IJaltaLioCloud IDataAccessClient.JaltaLioCloud { get { return JaltaLioCloud; } }
        IPaymentTypes IDataAccessClient.PaymentTypes { get { return PaymentTypes; } }
        IPhoneTreeDays IDataAccessClient.PhoneTreeDays { get { return PhoneTreeDays; } }
        IPhotoProcedures IDataAccessClient.PhotoProcedures { get { return PhotoProcedures; } }
        /// <summary>
        /// The PatientBills-prefixed members on the following lines, such as
        /// PatientBillsWithBalanceDue, are forwarded exactly like PatientBills. These getters add
        /// no filtering of their own, so any difference in what the related properties return comes
        /// from the class members behind them.
        /// </summary>
        IPatientBills IDataAccessClient.PatientBills { get { return PatientBills; } }
        IPatientBillsClaimProcessing IDataAccessClient.PatientBillsClaimProcessing { get { return PatientBillsClaimProcessing; } }
        IPatientBillsLocksLog IDataAccessClient.PatientBillsLocksLog { get { return PatientBillsLocksLog; } }
        IPatientBillsWithBalanceDue IDataAccessClient.PatientBillsWithBalanceDue { get { return PatientBillsWithBalanceDue; } }
        IPatientBillWriteOffDetail IDataAccessClient.PatientBillWriteOffDetail { get { return PatientBillWriteOffDetail; } }
        IPatientChargeDetail IDataAccessClient.PatientChargeDetail { get { return PatientChargeDetail; } }
        IPatientChargeDetailSkipPatientDiscounts IDataAccessClient.PatientChargeDetailSkipPatientDiscounts { get { return PatientChargeDetailSkipPatientDiscounts; } }
        IPatientChargeProcedures IDataAccessClient.PatientChargeProcedures { get { return PatientChargeProcedures; } }
        IPatientCharges IDataAccessClient.PatientCharges { get { return PatientCharges; } }
        IPatientChargeTotals IDataAccessClient.PatientChargeTotals { get { return PatientChargeTotals; } }
        IPatientInsurance IDataAccessClient.PatientInsurance { get { return PatientInsurance; } }
        IPatientInsuranceVerifications IDataAccessClient.PatientInsuranceVerifications { get { return PatientInsuranceVerifications; } }
        IPatientPermAddress IDataAccessClient.PatientPermAddress { get { return PatientPermAddress; } }
        IPatientPersonalInfo IDataAccessClient.PatientPersonalInfo { get { return PatientPersonalInfo; } }
        IPatientPhotos IDataAccessClient.PatientPhotos { get { return PatientPhotos; } }
        IProviderPhotos IDataAccessClient.ProviderPhotos { get { return ProviderPhotos; } }
        IPatientPreCertificationCommunications IDataAccessClient.PatientPreCertificationCommunications { get { return PatientPreCertificationCommunications; } }
        IPatientPreCertificationProcedures IDataAccessClient.PatientPreCertificationProcedures { get { return PatientPreCertificationProcedures; } }
        IPatientPrescriptionDownloads IDataAccessClient.PatientPrescriptionDownloads { get { return PatientPrescriptionDownloads; } }
        IPatientPresentAddress IDataAccessClient.PatientPresentAddress { get { return PatientPresentAddress; } }
        IPatientQuotes IDataAccessClient.PatientQuotes { get { return PatientQuotes; } }
        IPhotoSearches IDataAccessClient.PhotoSearches { get { return PhotoSearches; } }
        IAppointmentSync IDataAccessClient.AppointmentSync { get { return AppointmentSync; } }
        IPrescriberLocations IDataAccessClient.PrescriberLocations { get { return PrescriberLocations; } }
        IPrescribers IDataAccessClient.Prescribers { get { return Prescribers; } }
        IProblems IDataAccessClient.Problems { get { return Problems; } }
        IProcedureFeesByLocation IDataAccessClient.ProcedureFeesByLocation { get { return ProcedureFeesByLocation; } }
        IPhotoTags IDataAccessClient.PhotoTags { get { return PhotoTags; } }
        IPostponeReason IDataAccessClient.PostponeReason { get { return PostponeReason; } }
        IStorage IDataAccessClient.Storage { get { return Storage; } }
        IPatientRaces IDataAccessClient.PatientRaces { get { return PatientRaces; } }
        IPatientReferrals IDataAccessClient.PatientReferrals { get { return PatientReferrals; } }
        IPatientRegistrationFields IDataAccessClient.PatientRegistrationFields { get { return PatientRegistrationFields; } }
        IPatientRegNotes IDataAccessClient.PatientRegNotes { get { return PatientRegNotes; } }
        IPatientRespParty IDataAccessClient.PatientRespParty { get { return PatientRespParty; } }
        /// <summary>
        /// Worked trace: given IDataAccessClient db = client, the expression db.Patients runs this
        /// getter, which evaluates client.Patients and returns it as IPatients. Writing
        /// client.Patients on a DataAccessClient variable never touches this line and yields the
        /// class member with its own declared type.
        /// </summary>
        IPatients IDataAccessClient.Patients { get { return Patients; } }
        IProductVendors IDataAccessClient.ProductVendors { get { return ProductVendors; } }
        IProducts IDataAccessClient.Products { get { return Products; } }
        IProductCategories IDataAccessClient.ProductCategories { get { return ProductCategories; } }
        IProcedureSalesPackages IDataAccessClient.ProcedureSalesPackages { get { return ProcedureSalesPackages; } }
        IProcedureProducts IDataAccessClient.ProcedureProducts { get { return ProcedureProducts; } }
        IPatientClinicalReminders IDataAccessClient.PatientClinicalReminders { get { return PatientClinicalReminders; } }
        IPatientCommunicationClinicalDocuments IDataAccessClient.PatientCommunicationClinicalDocuments { get { return PatientCommunicationClinicalDocuments; } }
        IPatientConsent IDataAccessClient.PatientConsent { get { return PatientConsent; } }
        IPatientCreditDetail IDataAccessClient.PatientCreditDetail { get { return PatientCreditDetail; } }
        IPatientDiscounts IDataAccessClient.PatientDiscounts { get { return PatientDiscounts; } }
        IPatientEmergencyContact IDataAccessClient.PatientEmergencyContact { get { return PatientEmergencyContact; } }
        IPatientEmployerAddress IDataAccessClient.PatientEmployerAddress { get { return PatientEmployerAddress; } }
        IPatientEncounterNotes IDataAccessClient.PatientEncounterNotes { get { return PatientEncounterNotes; } }
        IPatientMobileEncounterNotes IDataAccessClient.PatientMobileEncounterNotes { get { return PatientMobileEncounterNotes; } }
        IPatientMobileEncounterNotesSitemaps IDataAccessClient.PatientMobileEncounterNotesSitemaps { get { return PatientMobileEncounterNotesSitemaps; } }
        /// <summary>
        /// The eight consecutive PromotionalDiscount-prefixed lines from here are independent
        /// getters. PromotionalDiscounts itself is forwarded no differently from its neighbours,
        /// and MembershipPlanPromotionalDiscount, further up, is a separate member again.
        /// </summary>
        IPromotionalDiscountFacilities IDataAccessClient.PromotionalDiscountFacilities { get { return PromotionalDiscountFacilities; } }
        IPromotionalDiscountInvoiceTypes IDataAccessClient.PromotionalDiscountInvoiceTypes { get { return PromotionalDiscountInvoiceTypes; } }
        IPromotionalDiscountManufacturers IDataAccessClient.PromotionalDiscountManufacturers { get { return PromotionalDiscountManufacturers; } }
        IPromotionalDiscountProductCategories IDataAccessClient.PromotionalDiscountProductCategories { get { return PromotionalDiscountProductCategories; } }
        IPromotionalDiscountProcedures IDataAccessClient.PromotionalDiscountProcedures { get { return PromotionalDiscountProcedures; } }
        IPromotionalDiscountProducts IDataAccessClient.PromotionalDiscountProducts { get { return PromotionalDiscountProducts; } }
        IPromotionalDiscounts IDataAccessClient.PromotionalDiscounts { get { return PromotionalDiscounts; } }
        IPromotionalDiscountVendors IDataAccessClient.PromotionalDiscountVendors { get { return PromotionalDiscountVendors; } }
        IPatientsCareCredit IDataAccessClient.PatientsCareCredit { get { return PatientsCareCredit; } }
        IPatientSelected IDataAccessClient.PatientSelected { get { return PatientSelected; } }
        IPatientStickyNotes IDataAccessClient.PatientStickyNotes { get { return PatientStickyNotes; } }
        IPatientTPSteps IDataAccessClient.PatientTPSteps { get { return PatientTPSteps; } }
        IPatientTreatmentPlans IDataAccessClient.PatientTreatmentPlans { get { return PatientTreatmentPlans; } }
        IPatientTreatmentStageLog IDataAccessClient.PatientTreatmentStageLog { get { return PatientTreatmentStageLog; } }
        IPatientTreatReasonPlanCancel IDataAccessClient.PatientTreatReasonPlanCancel { get { return PatientTreatReasonPlanCancel; } }
        IPatientTreatReasonPTExit IDataAccessClient.PatientTreatReasonPTExit { get { return PatientTreatReasonPTExit; } }
        IPatientTreatReasonSurgCancel IDataAccessClient.PatientTreatReasonSurgCancel { get { return PatientTreatReasonSurgCancel; } }
        /// <summary>
        /// Questions closes the region. DataAccessClient is partial, so other parts of the class
        /// may also supply IDataAccessClient members, and this region need not list every one. The
        /// compiler checks the complete class against the interface.
        /// </summary>
        IQuestions IDataAccessClient.Questions { get { return Questions; } }
        #endregion
    }

}
