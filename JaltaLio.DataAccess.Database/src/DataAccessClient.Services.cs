/*
 * Exposes one property per data-access area on the client that derives from DataAccessBaseClient
 * and implements IDataAccessClient. Each property has the same name as its type, and each is an
 * auto-property whose value stays null until something assigns it. The setters differ in access:
 * some are private, some are public and some properties are internal, so the accessor on each line
 * decides who may store or swap the object that callers reach through this client.
 */
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database {
    public partial class DataAccessClient : DataAccessBaseClient, IDataAccessClient {
        /// <summary>
        /// A private setter means only code inside DataAccessClient, in any part of this partial
        /// class, can assign the value, while any holder of the client can read it.
        /// </summary>
        public Programs Programs { get; private set; }
        /// <summary>
        /// Because each property shares its type's name, a member access such as
        /// PublishedVersions.X inside this class can bind either to a static member of the type or
        /// to an instance member of the property, by the usual C# rule for a member named like its
        /// type.
        /// </summary>
        public PublishedVersions PublishedVersions { get; private set; }
        public Practices_Versions Practices_Versions { get; private set; }
        public ReportTypes ReportTypes { get; private set; }
        public UpgradeActions UpgradeActions { get; private set; }
        public ENSInterface ENSInterface { get; private set; }
        public OptumCodeService OptumCodeService { get; private set; }
        public DataPoints DataPoints { get; private set; }
        public MyJaltaLio MyJaltaLio { get; private set; }
        public ScheduleManagement ScheduleManagement { get; private set; }
        public Releases Releases { get; private set; }
        public ReleasesVersions ReleasesVersions { get; private set; }
        /// <summary>
        /// From here the setters are public, so any caller holding the client can replace the
        /// object, or set it to null. Later reads through this client see the new value, while
        /// references taken earlier keep the old object.
        /// </summary>
        public CdaDocument CdaDocument { get; set; }
        public CCDInterface CCDInterface { get; set; }
        public Log Log { get; set; }
        public LogStreams LogStreams { get; set; }
        public Settings Settings { get; set; }
        public Triggers Triggers { get; set; }
        public TriggersPelraToPatientProviders TriggersPelraToPatientProviders { get; set; }
        public HL7 HL7 { get; set; }
        public HL7TouchMD HL7TouchMD { get; set; }
        public HL7Compass HL7Compass { get; set; }
        public HL7PelraTo HL7PelraTo { get; set; }
        public HL7DravaRen HL7DravaRen { get; set; }
        public Received Received { get; set; }
        public ConfigRamp ConfigRamp { get; set; }
        public RampLeads RampLeads { get; set; }
        public RampLeadsProceduresOfInterest RampLeadsProceduresOfInterest { get; set; }
        public PatientBillPaymentGratuity PatientBillPaymentGratuity { get; set; }
        public CareCreditNightlyBatch CareCreditNightlyBatch { get; set; }
        public CareCreditNightlyBatchRequests CareCreditNightlyBatchRequests { get; set; }
        public OfficeAppointmentChanges OfficeAppointmentChanges { get; set; }
        public OfficeApptExceptionsChanges OfficeApptExceptionsChanges { get; set; }
        /// <summary>
        /// The setters return to private here, so outside code can only read these values.
        /// </summary>
        public SkinTypes SkinTypes { get; private set; }
        public BatchScanning BatchScanning { get; private set; }
        public BatchScanningDocuments BatchScanningDocuments { get; private set; }
        /// <summary>
        /// The public setters resume here, with the same replace-from-outside rule as the earlier
        /// public group.
        /// </summary>
        public GoogleCalendarSync GoogleCalendarSync { get; set; }
        public Logins Logins { get; set; }
        public Devices Devices { get; set; }
        public OperatingSystems OperatingSystems { get; set; }
        public OrderTemplateProfiles OrderTemplateProfiles { get; set; }
        public Payers Payers { get; set; }
        public Ramp Ramp { get; set; }
        public ReminderActions ReminderActions { get; set; }
        public Booker Booker { get; set; }
        public BookerService BookerService { get; set; }
        public TelnyxEvents TelnyxEvents { get; set; }
        public Sms Sms { get; set; }
        public SmsMessages SmsMessages { get; set; }
        public CareCredit CareCredit { get; set; }
        public CareCreditService CareCreditService { get; set; }
        public CareCreditLog CareCreditLog { get; set; }
        public MyJaltaLioMessages MyJaltaLioMessages { get; set; }
        public PatientAspire PatientAspire { get; set; }
        public SharedDataSetCaching SharedDataSetCaching { get; set; }
        public Prescribe Prescribe { get; set; }
        public NewCrop NewCrop { get; set; }
        public TextPageUnsuscribed TextPageUnsuscribed { get; set; }
        public CareCreditNightlyBatchLog CareCreditNightlyBatchLog { get; set; }
        /// <summary>
        /// Private setters again, so only DataAccessClient itself can change these values.
        /// </summary>
        public Calendar Calendar { get; private set; }
        public EmailServers EmailServers { get; private set; }
        /// <summary>
        /// Public setters for this group, so callers may substitute these objects.
        /// </summary>
        public GoToMeetingAuthEvents GoToMeetingAuthEvents { get; set; }
        public ThirdPartyTokens ThirdPartyTokens { get; set; }
        public PracticeThirdParties PracticeThirdParties { get; set; }
        public UsersGoToMeeting UsersGoToMeeting { get; set; }

        /// <summary>
        /// Private setters throughout this block, except where marked otherwise.
        /// </summary>
        public PatientAppointmentTelehealth PatientAppointmentTelehealth { get; private set; }
        public PayrixCreditCards PayrixCreditCards { get; private set; }
        public PayrixTransactions PayrixTransactions { get; private set; }
        public Payrix Payrix { get; private set; }
        /// <summary>
        /// Internal access hides this property from code outside the assembly. An internal property
        /// also cannot implicitly implement an interface member, so it is not part of what
        /// IDataAccessClient sees through implicit implementation.
        /// </summary>
        internal PayrixInterface PayrixInterface { get; private set; }
        public PayrixMerchants PayrixMerchants { get; private set; }
        public MerchantsMapping MerchantsMapping { get; private set; }
        public ClinicalVitaminsSupplements ClinicalVitaminsSupplements { get; private set; }

        /// <summary>
        /// Internal like the one above: it is readable only within the assembly and assignable only
        /// inside DataAccessClient.
        /// </summary>
        internal FullscriptInterface FullscriptInterface { get; private set; }
        /// <summary>
        /// Unlike the internal property just above, the next four have public setters, so external
        /// callers can swap them independently of it.
        /// </summary>
        public Fullscript Fullscript { get; set; }
        public FullscriptEvents FullscriptEvents { get; set; }
        public FullscriptPatients FullscriptPatients { get; set; }
        public FullscriptTokens FullscriptTokens { get; set; }
        public PracticesGroups PracticesGroups { get; private set; }
        public FinancialReconciliations FinancialReconciliations { get; private set; }
        public EventTypeServiceFacilities EventTypeServiceFacilities { get; private set; }
        public EFax EFax { get; private set; }
        public EFaxEvents EFaxEvents { get; private set; }
        public PNUsers PNUsers { get; private set; }
        public PNIntegrations PNIntegrations { get; private set; }
        public PNIntegrationsPatients PNIntegrationsPatients { get; private set; }
        public PNServices PNServices { get; private set; }
        /// <summary>
        /// This interface-style property is public with a private setter, unlike the internal ones
        /// in this class, so code outside the assembly can read it but not replace it.
        /// </summary>
        public IntegrationsInterface IntegrationsInterface { get; private set; }
        public DBClusters DBClusters { get; private set; }
        public PaymentRequestInterface PaymentRequestInterface { get; private set; }
        public CognitoInterface CognitoInterface { get; private set; }
        public Cherry Cherry { get; private set; }
        public CherryEvents CherryEvents { get; private set; }
        public PNExports PNExports { get; private set; }
        public MergeTags MergeTags { get; private set; }
        public MergeTagsSnippets MergeTagsSnippets { get; private set; }
        public EmailSendingInterface EmailSendingInterface { get; private set; }
        public EmailSending EmailSending { get; private set; }
        public BookingServiceInterface BookingServiceInterface { get; private set; }
        public Booking Booking { get; private set; }
        public RXIntegration RXIntegration { get; private set; }
        public PatientRecord PatientRecord { get; private set; }
        public AuthenticationServiceInterface AuthenticationServiceInterface { get; private set; }
        public RXIntegrationWebhookSignal RXIntegrationWebhookSignal { get; private set; }
        public Billing Billing { get; private set; }
        public Scheduling Scheduling { get; private set; }
        public AppointmentCategories AppointmentCategories { get; private set; }
        public PatientMyJaltaLioSync PatientMyJaltaLioSync { get; private set; }
        public PatientMyJaltaLioSyncInterface PatientMyJaltaLioSyncInterface { get; private set; }
        /// <summary>
        /// Its setter is public, unlike its private-set neighbours, so this one value can be
        /// replaced from outside while those around it cannot.
        /// </summary>
        public PatientCoverWell PatientCoverWell { get; set; }
        public Reporting Reporting { get; private set; }
        public SwellIntegration SwellIntegration { get; private set; }
        public SwellInterface SwellInterface { get; private set; }
        public SwellQueue SwellQueue { get; private set; }
        public ChargesPaymentsAdjustmentsReportLastGenerated ChargesPaymentsAdjustmentsReportLastGenerated { get; private set; }
        public Walnut Walnut { get; private set; }
        /// <summary>
        /// Internal, so only code in the same assembly can read it, and only DataAccessClient can
        /// assign it.
        /// </summary>
        internal WalnutApi WalnutApi { get; private set; }
        public WalnutEvents WalnutEvents { get; private set; }
        public TeamManagement TeamManagement { get; private set; }
        public PatientsConfiguration PatientsConfiguration { get; private set; }
        public ConfigurationSync ConfigurationSync { get; private set; }
        public PracticesPNPlusSteps PracticesPNPlusSteps { get; private set; }
        public Communications Communications { get; private set; }
        public PatientBillsPrepaidItems PatientBillsPrepaidItems { get; private set; }
        public PatientBillsPrepaidItemsDetails PatientBillsPrepaidItemsDetails { get; private set; }
        /// <summary>
        /// The last property follows the private-setter rule of this block, so it too reads as null
        /// until DataAccessClient assigns it.
        /// </summary>
        public Notifications Notifications { get; private set; }
    }
}
