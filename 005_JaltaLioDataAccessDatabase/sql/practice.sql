-- A practice database: what the sign-in, patient, scheduling, chart, billing, setup and report
-- jobs of 005 read and write in it. The database is named after the practice: with the
-- connection string base Database=jaltalio_{practice} the practice demo lives in
-- jaltalio_demo. Load it into an empty database. Ids that the code takes back from an insert
-- are AUTO_INCREMENT, and a table whose rows hang 1:1 on a patient or user is keyed by that id.
-- The tables and columns are the ones the SQL of those jobs names, typed by the values the code
-- writes and reads. Where SQL texts disagree, a note beside the table says so.

CREATE TABLE AccessRights (
    AccessRightId INT NOT NULL AUTO_INCREMENT,
    ObjectType INT NOT NULL DEFAULT 0,
    ObjectId INT NOT NULL DEFAULT 0,
    RightName VARCHAR(100) NULL DEFAULT '',
    RightValue INT NOT NULL DEFAULT 0,
    PRIMARY KEY (AccessRightId)
);

CREATE TABLE AdjOnHandReasons (
    AdjOnHandId INT NOT NULL AUTO_INCREMENT,
    Description TEXT NULL,
    Invoicing TINYINT(1) NOT NULL DEFAULT 0,
    Adjustments TINYINT(1) NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (AdjOnHandId)
);

CREATE TABLE AllergyTypes (
    AllergyTypeId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(100) NULL DEFAULT '',
    Description TEXT NULL,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (AllergyTypeId)
);

CREATE TABLE AnesthesiaCost (
    AnesthesiaCostId INT NOT NULL AUTO_INCREMENT,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (AnesthesiaCostId)
);

-- When an appointment last changed, for the office calendar sync.
CREATE TABLE appointmentsync (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    OfficeAppointmentId INT NOT NULL DEFAULT 0,
    LastModifiedDate DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE BillingPrice (
    BillingPriceId INT NOT NULL AUTO_INCREMENT,
    CptHcpcs_Code VARCHAR(100) NULL DEFAULT '',
    IsDefaultPrice INT NOT NULL DEFAULT 0,
    isCopay TINYINT(1) NOT NULL DEFAULT 0,
    AllowManualPricing TINYINT(1) NOT NULL DEFAULT 0,
    BillingPriceMode INT NOT NULL DEFAULT 0,
    DefaultPrice DECIMAL(12,2) NOT NULL DEFAULT 0,
    Multiplier DECIMAL(12,2) NOT NULL DEFAULT 0,
    MultiplierRVU DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (BillingPriceId)
);

CREATE TABLE BillingPriceMode (
    BillingPriceModeId INT NOT NULL AUTO_INCREMENT,
    IsPriceToPatient INT NOT NULL DEFAULT 0,
    Multiplier DECIMAL(12,2) NOT NULL DEFAULT 0,
    MultiplierRVU DECIMAL(12,2) NOT NULL DEFAULT 0,
    PriceToPatient DECIMAL(12,2) NOT NULL DEFAULT 0,
    BillingPriceId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    PlaceOfServiceId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (BillingPriceModeId)
);

CREATE TABLE CareCreditLog (
    Id INT NOT NULL AUTO_INCREMENT,
    CreatedDateTime DATETIME NULL,
    UserId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    Method VARCHAR(100) NULL DEFAULT '',
    RequestUri VARCHAR(255) NULL DEFAULT '',
    Service VARCHAR(100) NULL DEFAULT '',
    Request TEXT NULL,
    ResponseStatusCode VARCHAR(50) NULL DEFAULT '',
    ResponseReasonPhrase VARCHAR(255) NULL DEFAULT '',
    Response TEXT NULL,
    ReturnedUrl TEXT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE ClinicalAllergies (
    PatientId INT NOT NULL DEFAULT 0,
    CAllergyId INT NOT NULL AUTO_INCREMENT,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    Allergy VARCHAR(100) NULL DEFAULT '',
    DrugClass VARCHAR(100) NULL DEFAULT '',
    Active TINYINT(1) NOT NULL DEFAULT 0,
    Reaction VARCHAR(100) NULL DEFAULT '',
    UserId INT NOT NULL DEFAULT 0,
    Severity VARCHAR(100) NULL DEFAULT '',
    Comments TEXT NULL,
    Medication TINYINT(1) NOT NULL DEFAULT 0,
    CompositeAllergyID INT NOT NULL DEFAULT 0,
    LexiId VARCHAR(100) NULL DEFAULT '',
    DrugDBTypeID VARCHAR(100) NULL DEFAULT '',
    ExternalID INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CAllergyId)
);

CREATE TABLE ClinicalAuditTrail (
    ClinicalAuditTrailId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    TableId INT NOT NULL DEFAULT 0,
    RecordId INT NOT NULL DEFAULT 0,
    ActionType INT NOT NULL DEFAULT 0,
    ActionDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ActionUserId INT NOT NULL DEFAULT 0,
    ActionComment TEXT NULL,
    PRIMARY KEY (ClinicalAuditTrailId)
);

CREATE TABLE ClinicalDiagnoses (
    CDiagnosisId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    Active TINYINT(1) NOT NULL DEFAULT 0,
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    LongTerm TINYINT(1) NOT NULL DEFAULT 0,
    Description TEXT NULL,
    DiagCode VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (CDiagnosisId)
);

-- A patient's document: its type, the tab it is filed under and the id of its file's Storage
-- row (FileStorageId, made on first use; Storage lives in the practices database).
CREATE TABLE ClinicalDocuments (
    CDocumentId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DocumentStorageLocationId INT NOT NULL DEFAULT 0,
    MetaDataStorageLocationId INT NOT NULL DEFAULT 0,
    DocumentTypeId INT NOT NULL DEFAULT 0,
    DocumentDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    TabName VARCHAR(100) NULL DEFAULT '',
    Description VARCHAR(255) NULL DEFAULT '',
    ExternalDocId INT NOT NULL DEFAULT 0,
    CreatedUserId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ExternalId2 VARCHAR(100) NULL DEFAULT '',
    PrescriptionDetailId INT NOT NULL DEFAULT 0,
    DocumentTemplateId INT NOT NULL DEFAULT 0,
    ApptId INT NOT NULL DEFAULT 0,
    ActionType INT NOT NULL DEFAULT 0,
    AllRecordsIncluded TINYINT(1) NOT NULL DEFAULT 0,
    TransitionOfCare TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    GmailEmailId VARCHAR(255) NULL DEFAULT '',
    FileStorageId INT NOT NULL DEFAULT 0,
    AnnotationStorageId INT NOT NULL DEFAULT 0,
    FilePath VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (CDocumentId)
);

CREATE TABLE ClinicalDocumentsPages (
    Id INT NOT NULL AUTO_INCREMENT,
    CDocumentId INT NOT NULL DEFAULT 0,
    PageNumber INT NOT NULL DEFAULT 0,
    PageStorageId INT NOT NULL DEFAULT 0,
    Extension VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE ClinicalHospitalizations (
    CHospitalizationId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CHospitalizationId)
);

-- MedicationId: the CCD's medication section reads it from the row, though no SQL here writes it.
CREATE TABLE ClinicalMedications (
    PatientId INT NOT NULL DEFAULT 0,
    CMedicationId INT NOT NULL AUTO_INCREMENT,
    Prescribed DATETIME NULL,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    Active TINYINT(1) NOT NULL DEFAULT 0,
    MedName VARCHAR(100) NULL DEFAULT '',
    Dispense VARCHAR(100) NULL DEFAULT '',
    Instructions TEXT NULL,
    ProviderId INT NOT NULL DEFAULT 0,
    DrugId INT NOT NULL DEFAULT 0,
    AdditionalInstructions TEXT NULL,
    Refills VARCHAR(100) NULL DEFAULT '',
    Prescriber VARCHAR(100) NULL DEFAULT '',
    UserId INT NOT NULL DEFAULT 0,
    PrescriptionGuid VARCHAR(100) NULL DEFAULT '',
    AdministeredInOffice TINYINT(1) NOT NULL DEFAULT 0,
    OriginalPrescriptionGuid VARCHAR(100) NULL DEFAULT '',
    NDC VARCHAR(100) NULL DEFAULT '',
    PrescriptionDetailId INT NOT NULL DEFAULT 0,
    RxNormCode VARCHAR(100) NULL DEFAULT '',
    DrugDBTypeID VARCHAR(100) NULL DEFAULT '',
    MedicationId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CMedicationId)
);

CREATE TABLE ClinicalOtherProviders (
    COtherProviderId INT NOT NULL AUTO_INCREMENT,
    ReferringDoctorId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (COtherProviderId)
);

CREATE TABLE ClinicalPastSurgeries (
    CPastSurgeryId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CPastSurgeryId)
);

CREATE TABLE ClinicalProblems (
    PatientId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CProblemId INT NOT NULL AUTO_INCREMENT,
    ProblemId INT NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    ActiveProblem TINYINT(1) NOT NULL DEFAULT 0,
    InjuryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ClaimNumber VARCHAR(100) NULL DEFAULT '',
    ClaimDescription TEXT NULL,
    UserId INT NOT NULL DEFAULT 0,
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CProcedureId INT NOT NULL DEFAULT 0,
    ExternalID INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    InjuryType INT NOT NULL DEFAULT 0,
    RelatedCDiagnosisId INT NOT NULL DEFAULT 0,
    LastDateWorked DATETIME NULL,
    DisabilityStartDate DATETIME NULL,
    DisabilityEndDate DATETIME NULL,
    AuthReturnToWorkDate DATETIME NULL,
    EstDeliveryDate DATETIME NULL,
    LastMenstrualPeriod DATETIME NULL,
    LastTestDate DATETIME NULL,
    LastO2ABGDate DATETIME NULL,
    TestResult DECIMAL(12,2) NOT NULL DEFAULT 0,
    OxygenFlowRates DECIMAL(12,2) NOT NULL DEFAULT 0,
    AcuteManifestationDate DATETIME NULL,
    InitialTreatmentDate DATETIME NULL,
    SymptonOnestDate DATETIME NULL,
    LastXRayDate DATETIME NULL,
    AssumedPostOpCare DATETIME NULL,
    RelinquishedPostOpCare DATETIME NULL,
    InjuryStateId INT NOT NULL DEFAULT 0,
    InjuryCountryId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CProblemId)
);

CREATE TABLE ClinicalProcedures (
    ProcCode VARCHAR(100) NULL DEFAULT '',
    CProcedureId INT NOT NULL AUTO_INCREMENT,
    Description TEXT NULL,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PatientId INT NOT NULL DEFAULT 0,
    Modifier1 VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    Modifier2 VARCHAR(100) NULL DEFAULT '',
    Modifier3 VARCHAR(100) NULL DEFAULT '',
    Modifier4 VARCHAR(100) NULL DEFAULT '',
    ShortDescription TEXT NULL,
    PRIMARY KEY (CProcedureId)
);

CREATE TABLE ClinicalProceduresICD9cm_codes (
    Id INT NOT NULL AUTO_INCREMENT,
    Icd9Cm_Code VARCHAR(100) NULL DEFAULT '',
    Description TEXT NULL,
    diagCodeIcdVersion INT NOT NULL DEFAULT 0,
    CProcedureId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ClinicalProducts (
    CProductId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DateUsed DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ProductId INT NOT NULL DEFAULT 0,
    Qty DECIMAL(12,2) NOT NULL DEFAULT 0,
    Cost DECIMAL(12,2) NOT NULL DEFAULT 0,
    LotNumber VARCHAR(100) NULL DEFAULT '',
    SerialNumber VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (CProductId)
);

CREATE TABLE ClinicalVitalSigns (
    CVitalSignId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    skinTypeId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Height INT NOT NULL DEFAULT 0,
    Weight DECIMAL(12,2) NOT NULL DEFAULT 0,
    BPSystolic INT NOT NULL DEFAULT 0,
    BPDiastolic INT NOT NULL DEFAULT 0,
    Pulse INT NOT NULL DEFAULT 0,
    Respiratory INT NOT NULL DEFAULT 0,
    Temp DECIMAL(12,2) NOT NULL DEFAULT 0,
    TempMethod VARCHAR(100) NULL DEFAULT '',
    BMI DECIMAL(12,2) NOT NULL DEFAULT 0,
    BSA DECIMAL(12,2) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    Hemoglobine DECIMAL(12,2) NOT NULL DEFAULT 0,
    HeightCm DECIMAL(12,2) NOT NULL DEFAULT 0,
    WeightKg DECIMAL(12,2) NOT NULL DEFAULT 0,
    BFPercent DECIMAL(12,2) NOT NULL DEFAULT 0,
    Age INT NOT NULL DEFAULT 0,
    AgeInMonths INT NOT NULL DEFAULT 0,
    Head DECIMAL(12,2) NOT NULL DEFAULT 0,
    Waist DECIMAL(12,2) NOT NULL DEFAULT 0,
    PH DECIMAL(12,2) NOT NULL DEFAULT 0,
    OSPercent DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (CVitalSignId)
);

CREATE TABLE Coordinators (
    CoordinatorId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (CoordinatorId)
);

CREATE TABLE Countries (
    CountryId INT NOT NULL AUTO_INCREMENT,
    Country VARCHAR(100) NULL DEFAULT '',
    iso3166Alpha2 VARCHAR(2) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (CountryId)
);

CREATE TABLE Cultures (
    Code VARCHAR(100) NULL DEFAULT '',
    CultureId INT NOT NULL AUTO_INCREMENT,
    PhoneFormat VARCHAR(50) NULL DEFAULT '',
    DateFormat VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (CultureId)
);

CREATE TABLE DataSetCaching (
    DataSetId INT NOT NULL AUTO_INCREMENT,
    DataSetName VARCHAR(100) NULL DEFAULT '',
    LastModified DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (DataSetId)
);

-- A document template (a report, a form, a mail); its RTF is a file in storage (TemplateRtfStorageId).
CREATE TABLE DocumentTemplates (
    DocumentTemplateId INT NOT NULL AUTO_INCREMENT,
    TemplateType INT NOT NULL DEFAULT 0,
    TemplateName VARCHAR(100) NULL DEFAULT '',
    DisplayName VARCHAR(100) NULL DEFAULT '',
    DocumentType VARCHAR(100) NULL DEFAULT '',
    TabValue VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    LightningMethod INT NOT NULL DEFAULT 0,
    ObjectType INT NOT NULL DEFAULT 0,
    UseDocumentHeader TINYINT(1) NOT NULL DEFAULT 0,
    ScanDocumentType VARCHAR(100) NULL DEFAULT '',
    DocumentHeaderId INT NOT NULL DEFAULT 0,
    PrinterName VARCHAR(100) NULL DEFAULT '',
    PrinterTry VARCHAR(100) NULL DEFAULT '',
    PaperName VARCHAR(100) NULL DEFAULT '',
    Width INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    LandScape TINYINT(1) NOT NULL DEFAULT 0,
    LastModified DATETIME NULL,
    TemplateRtfStorageId INT NOT NULL DEFAULT 0,
    FileStorageId INT NOT NULL DEFAULT 0,
    AnnotationStorageId INT NOT NULL DEFAULT 0,
    TemplateHtmlStorageId INT NOT NULL DEFAULT 0,
    TemplatePdfStorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (DocumentTemplateId)
);

-- Extension (with or without its dot) is the extension a document of the type is stored with.
CREATE TABLE DocumentTypes (
    DocumentTypeId INT NOT NULL AUTO_INCREMENT,
    DocumentTypeName VARCHAR(100) NULL DEFAULT '',
    Extension VARCHAR(20) NULL DEFAULT '',
    DocumentStorageLocationId INT NOT NULL DEFAULT 0,
    MetaDataStorageLocationId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (DocumentTypeId)
);

-- The mailbox mail is sent from: UserId 0 is the practice's own; EmailServerType 0 SMTP (the
-- GlobalSettings SMTP fields), 1 Gmail, 2 Microsoft, with the sign-in's token in JsonToken.
CREATE TABLE EmailServers (
    Id INT NOT NULL AUTO_INCREMENT,
    UserId INT NOT NULL DEFAULT 0,
    EmailServerType INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    Account VARCHAR(255) NULL DEFAULT '',
    JsonToken TEXT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE Ethnics (
    EthnicId INT NOT NULL AUTO_INCREMENT,
    Description VARCHAR(100) NULL DEFAULT '',
    EthnicValue VARCHAR(100) NULL DEFAULT '',
    DescriptionCompass VARCHAR(100) NULL DEFAULT '',
    EthnicValueCompass VARCHAR(100) NULL DEFAULT '',
    DescriptionPelraTo VARCHAR(100) NULL DEFAULT '',
    EthnicValuePelraTo VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (EthnicId)
);

CREATE TABLE EventType (
    TeleHealth TINYINT(1) NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    EventTypeId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (EventTypeId)
);

CREATE TABLE EventTypeReminders (
    Enabled TINYINT(1) NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    Id INT NOT NULL AUTO_INCREMENT,
    OrderNum INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE EventTypeRemindersSent (
    Id INT NOT NULL AUTO_INCREMENT,
    DeletedUserId INT NOT NULL DEFAULT 0,
    IsError TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDateTime DATETIME NULL,
    EventTypeReminderId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE FlatDiscountPct (
    DiscountPct DECIMAL(12,2) NOT NULL DEFAULT 0,
    DiscountPctId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (DiscountPctId)
);

CREATE TABLE GiftCards (
    PatientMoneyGiftCertificateId INT NOT NULL AUTO_INCREMENT,
    RemainingAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    MoneyGiftCertificateId VARCHAR(100) NULL DEFAULT '',
    Active TINYINT(1) NOT NULL DEFAULT 0,
    InitialAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    DeletedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreatedUserId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PurchasedByPatientId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientMoneyGiftCertificateId)
);

CREATE TABLE GiftCardsHistory (
    GiftCardsHistoryId INT NOT NULL AUTO_INCREMENT,
    MoneyGiftCertificateId VARCHAR(100) NULL DEFAULT '',
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Balance DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    Action INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (GiftCardsHistoryId)
);

CREATE TABLE GlobalSettings (
    GlobalSettingsId INT NOT NULL,
    DefaultProviderFromAppt TINYINT(1) NOT NULL DEFAULT 0,
    CultureId INT NOT NULL DEFAULT 0,
    awardprocedurePoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    FacilityDiscountReasonId INT NOT NULL DEFAULT 0,
    UseReferral TINYINT(1) NOT NULL DEFAULT 0,
    DefaultProviderId INT NOT NULL DEFAULT 0,
    DefaultFacilityFromAppt TINYINT(1) NOT NULL DEFAULT 0,
    Awardproductspoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    DefaultFacilityId INT NOT NULL DEFAULT 0,
    awardOrPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    DefaultProductFacilityId INT NOT NULL DEFAULT 0,
    awardAnesthesiaPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    DefaultCarrierId INT NOT NULL DEFAULT 0,
    awardAssistantPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    ChartIdBasedInternalId TINYINT(1) NOT NULL DEFAULT 0,
    AwardRecoveryPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientNumberBasedInternalId TINYINT(1) NOT NULL DEFAULT 0,
    ReferralAwardPointsValue DECIMAL(12,2) NOT NULL DEFAULT 0,
    useAwardprocedurePoints TINYINT(1) NOT NULL DEFAULT 0,
    useAwardproductspoints TINYINT(1) NOT NULL DEFAULT 0,
    useAwardorPoints TINYINT(1) NOT NULL DEFAULT 0,
    useAwardanesthesiaPoints TINYINT(1) NOT NULL DEFAULT 0,
    useAwardassistantPoints TINYINT(1) NOT NULL DEFAULT 0,
    useAwardrecoveryPoints TINYINT(1) NOT NULL DEFAULT 0,
    AccrueIfPointsUsed TINYINT(1) NOT NULL DEFAULT 0,
    valueAwardPoint DECIMAL(12,2) NOT NULL DEFAULT 0,
    DefaultDocumentStorageLocationId INT NOT NULL DEFAULT 0,
    DefaultMetaDataStorageLocationId INT NOT NULL DEFAULT 0,
    DefaultTextReminderActionApptConfirmId INT NOT NULL DEFAULT 0,
    TextNowAutoResponseMessage TEXT NULL,
    PRIMARY KEY (GlobalSettingsId)
);

CREATE TABLE GroupedSalesPackages (
    GroupedSalesPackageId INT NOT NULL AUTO_INCREMENT,
    PatientBillQuoteId INT NOT NULL DEFAULT 0,
    SalesPackageId INT NOT NULL DEFAULT 0,
    PatientMembershipPlanId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (GroupedSalesPackageId)
);

-- The HL7 interfaces of the practice; chart changes build messages for each one that is not disabled.
CREATE TABLE HL7MessageServers (
    HL7MessageServerId INT NOT NULL AUTO_INCREMENT,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (HL7MessageServerId)
);

CREATE TABLE InventoryAdjustments (
    InventoryAdjustmentId INT NOT NULL AUTO_INCREMENT,
    ProductId INT NOT NULL DEFAULT 0,
    Adjustdatetime DATETIME NULL,
    AdjustuserID INT NOT NULL DEFAULT 0,
    AdjonhandID INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    Quantity DECIMAL(12,2) NOT NULL DEFAULT 0,
    AdjustmentType INT NOT NULL DEFAULT 0,
    QuantityOnOrderBefore DECIMAL(12,2) NOT NULL DEFAULT 0,
    QuantityOnOrderNew DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (InventoryAdjustmentId)
);

CREATE TABLE InventoryByLocation (
    InventoryByLocationId INT NOT NULL AUTO_INCREMENT,
    ProductId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    LastOnHand DECIMAL(12,2) NOT NULL DEFAULT 0,
    LowStockWarning DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnHand DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnOrder DECIMAL(12,2) NOT NULL DEFAULT 0,
    LastOnOrder DECIMAL(12,2) NOT NULL DEFAULT 0,
    AdjonhandID INT NOT NULL DEFAULT 0,
    LastAdjonhandID INT NOT NULL DEFAULT 0,
    PRIMARY KEY (InventoryByLocationId)
);

CREATE TABLE InventoryByLocationChanges (
    InventoryByLocationChangeId INT NOT NULL AUTO_INCREMENT,
    ProductChangeId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    ProductId INT NOT NULL DEFAULT 0,
    LowStockWarning DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnHand DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnOrder DECIMAL(12,2) NOT NULL DEFAULT 0,
    LastOnHand DECIMAL(12,2) NOT NULL DEFAULT 0,
    LastOnOrder DECIMAL(12,2) NOT NULL DEFAULT 0,
    AdjonhandID INT NOT NULL DEFAULT 0,
    LastAdjonhandID INT NOT NULL DEFAULT 0,
    PRIMARY KEY (InventoryByLocationChangeId)
);

-- The practice's cloud settings (one row, Id 1): the service facility whose address the prescribe
-- service has as the practice's.
CREATE TABLE JaltaLioCloud (
    Id INT NOT NULL,
    PrescribeServiceFacilityId INT NOT NULL DEFAULT 0,
    ReminderServiceApplicationUrl VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE Laboratories (
    LaboratoryId INT NOT NULL AUTO_INCREMENT,
    Laboratory VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (LaboratoryId)
);

CREATE TABLE LaboratoryPlacesOfService (
    LaboratoryPlaceOfServiceId INT NOT NULL AUTO_INCREMENT,
    LaboratoryId INT NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(20) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Phone VARCHAR(30) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Country VARCHAR(20) NULL DEFAULT '',
    AddressTypeId INT NOT NULL DEFAULT 0,
    OtherGeographic VARCHAR(100) NULL DEFAULT '',
    County VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (LaboratoryPlaceOfServiceId)
);

-- A lab report of a patient; its tests are the TestResults rows of the same LabResultId.
CREATE TABLE LabResults (
    LabResultId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Specimen VARCHAR(100) NULL DEFAULT '',
    Requisition VARCHAR(100) NULL DEFAULT '',
    Collected DATETIME NULL,
    Received DATETIME NULL,
    Reported DATETIME NULL,
    OrderPhysician VARCHAR(100) NULL DEFAULT '',
    Laboratory VARCHAR(100) NULL DEFAULT '',
    LaboratoryId INT NOT NULL DEFAULT 0,
    LaboratoryPlaceOfServiceId INT NOT NULL DEFAULT 0,
    SpecimenTypeId INT NOT NULL DEFAULT 0,
    SpecimenRejectionReasonId INT NOT NULL DEFAULT 0,
    SpecimenConditionId INT NOT NULL DEFAULT 0,
    OrderPhysicianId INT NOT NULL DEFAULT 0,
    Notes TEXT NULL,
    DeletedFromTaskList TINYINT(1) NOT NULL DEFAULT 0,
    `Read` TINYINT(1) NOT NULL DEFAULT 0,
    Guid VARCHAR(64) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (LabResultId)
);

CREATE TABLE MembershipPlanPromotionalDiscount (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    MembershipPlanId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE MembershipPlans (
    Id INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (Id)
);

CREATE TABLE MembershipPlanSalesPackage (
    Id INT NOT NULL AUTO_INCREMENT,
    SalesPackageId INT NOT NULL DEFAULT 0,
    MembershipPlanId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE Nurses (
    FeeToPatient DECIMAL(12,2) NOT NULL DEFAULT 0,
    NurseId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (NurseId)
);

CREATE TABLE Occupation (
    OccupationId INT NOT NULL AUTO_INCREMENT,
    Description VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    LastModified DATETIME NULL,
    PRIMARY KEY (OccupationId)
);

CREATE TABLE ORCost (
    ORCostId INT NOT NULL AUTO_INCREMENT,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ORCostId)
);

-- The history of an appointment: a copy of its PatientAppointments row at each change.
CREATE TABLE PatientAppointmentChanges (
    ApptChangeId INT NOT NULL AUTO_INCREMENT,
    ChangeUserId INT NOT NULL DEFAULT 0,
    Computer VARCHAR(100) NULL DEFAULT '',
    OSUser VARCHAR(100) NULL DEFAULT '',
    ChangeTime DATETIME NULL,
    isSync TINYINT(1) NOT NULL DEFAULT 0,
    ReasonApptCancelID INT NOT NULL DEFAULT 0,
    ConfirmedUserID INT NOT NULL DEFAULT 0,
    DeletedUserID INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    ApptId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    External_ApptId VARCHAR(100) NULL DEFAULT '',
    ApptDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ApptDuration INT NOT NULL DEFAULT 0,
    Provider VARCHAR(100) NULL DEFAULT '',
    Reason VARCHAR(100) NULL DEFAULT '',
    Approved TINYINT(1) NOT NULL DEFAULT 0,
    Cancelled TINYINT(1) NOT NULL DEFAULT 0,
    CheckedIn TINYINT(1) NOT NULL DEFAULT 0,
    CancelTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CheckInTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CheckOutTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CheckedOut TINYINT(1) NOT NULL DEFAULT 0,
    CreateUserID INT NOT NULL DEFAULT 0,
    CreateSystem VARCHAR(100) NULL DEFAULT '',
    CreateDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CancelUserId INT NOT NULL DEFAULT 0,
    CheckInUserId INT NOT NULL DEFAULT 0,
    CheckOutUserId INT NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    Facility VARCHAR(100) NULL DEFAULT '',
    TotalCharge DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalPaid DECIMAL(12,2) NOT NULL DEFAULT 0,
    AmountCollected DECIMAL(12,2) NOT NULL DEFAULT 0,
    CollectionMethod VARCHAR(100) NULL DEFAULT '',
    TransactionId VARCHAR(100) NULL DEFAULT '',
    EventTypeId INT NOT NULL DEFAULT 0,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    NoShow TINYINT(1) NOT NULL DEFAULT 0,
    WFStatus VARCHAR(100) NULL DEFAULT '',
    LastWFChange DATETIME NULL,
    Confirmed DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EmailReminderDate DATETIME NULL,
    TextReminderDate DATETIME NULL,
    PRIMARY KEY (ApptChangeId)
);

-- The code a patient texts back to confirm an appointment.
CREATE TABLE PatientAppointmentConfirmationCode (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    ApptId INT NOT NULL DEFAULT 0,
    ConfirmationCode INT NOT NULL DEFAULT 0,
    CellPhone VARCHAR(20) NULL DEFAULT '',
    Completed TINYINT(1) NOT NULL DEFAULT 0,
    CompletedDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientAppointmentProcedureOfInterests (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    ProcedureCategoryId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientAppointments (
    PatientId INT NOT NULL DEFAULT 0,
    ApptId INT NOT NULL AUTO_INCREMENT,
    Provider VARCHAR(100) NULL DEFAULT '',
    Facility VARCHAR(100) NULL DEFAULT '',
    External_ApptId VARCHAR(100) NULL DEFAULT '',
    ApptDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Cancelled TINYINT(1) NOT NULL DEFAULT 0,
    ApptDuration INT NOT NULL DEFAULT 0,
    CancelUserId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    Reason VARCHAR(100) NULL DEFAULT '',
    CancelTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EventTypeId INT NOT NULL DEFAULT 0,
    Approved TINYINT(1) NOT NULL DEFAULT 0,
    NoShow TINYINT(1) NOT NULL DEFAULT 0,
    CreateUserID INT NOT NULL DEFAULT 0,
    ReasonApptCancelID INT NOT NULL DEFAULT 0,
    CreateSystem VARCHAR(100) NULL DEFAULT '',
    lastUpdatedDate DATETIME NULL,
    CreateDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Comments TEXT NULL,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    CheckInTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CheckOutTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ConfirmedUserID INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    CheckedIn TINYINT(1) NOT NULL DEFAULT 0,
    CheckedOut TINYINT(1) NOT NULL DEFAULT 0,
    CheckInUserId INT NOT NULL DEFAULT 0,
    CheckOutUserId INT NOT NULL DEFAULT 0,
    TotalCharge DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalPaid DECIMAL(12,2) NOT NULL DEFAULT 0,
    AmountCollected DECIMAL(12,2) NOT NULL DEFAULT 0,
    CollectionMethod VARCHAR(100) NULL DEFAULT '',
    TransactionId VARCHAR(100) NULL DEFAULT '',
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    WFStatus VARCHAR(100) NULL DEFAULT '',
    LastWFChange DATETIME NULL,
    Confirmed DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EmailReminderDate DATETIME NULL,
    TextReminderDate DATETIME NULL,
    PRIMARY KEY (ApptId)
);

CREATE TABLE PatientAspire (
    PatientId INT NOT NULL,
    Enrolled TINYINT(1) NOT NULL DEFAULT 0,
    EnrolledDate DATETIME NULL,
    Balance DECIMAL(12,2) NOT NULL DEFAULT 0,
    BalanceDate DATETIME NULL,
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientAwardPoints (
    AwardPointsAmountUsed DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientAwardPointId INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    AwardPointsAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    Description TEXT NULL,
    PatientMembershipPlanId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    RefSourcePosition INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    AwardPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    DeletedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    UserEntry TINYINT(1) NOT NULL DEFAULT 0,
    AwardPointsValue DECIMAL(12,2) NOT NULL DEFAULT 0,
    CreatedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientAwardPointId)
);

-- Each send of an invoice's coverage data to CoverWell: the event id CoverWell answered (the time of the send when
-- it answered none), the outcome, and what was sent and answered.
CREATE TABLE PatientBillCoverWell (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    CoverWellId VARCHAR(100) NULL DEFAULT '',
    CreatedDate DATETIME NULL,
    Success TINYINT(1) NOT NULL DEFAULT 0,
    ErrorMessage TEXT NULL,
    Payload MEDIUMTEXT NULL,
    Response TEXT NULL,
    `Event` VARCHAR(100) NULL DEFAULT '',
    Guid VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE PatientBillPaymentDetail (
    Allowed DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    Payment DECIMAL(12,2) NOT NULL DEFAULT 0,
    Discount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Deductible DECIMAL(12,2) NOT NULL DEFAULT 0,
    Copay DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentDetailId INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    Coinsurance DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillPaymentDetailId)
);

CREATE TABLE PatientBillPaymentDetailAdjustments (
    Id INT NOT NULL AUTO_INCREMENT,
    Units DECIMAL(12,2) NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientBillPayments (
    PatientBillPaymentId INT NOT NULL AUTO_INCREMENT,
    Gratuity DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentIdOriginal INT NOT NULL DEFAULT 0,
    PaymentProcessingID INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PaymentDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    InsurancePayment TINYINT(1) NOT NULL DEFAULT 0,
    PaymentMethodId INT NOT NULL DEFAULT 0,
    PaymentTypeId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    Refund TINYINT(1) NOT NULL DEFAULT 0,
    UnearnedIncome DECIMAL(12,2) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    WriteOff TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PatientMoneyGiftCertificateId INT NOT NULL DEFAULT 0,
    batchcheckID INT NOT NULL DEFAULT 0,
    PatientInsuranceId INT NOT NULL DEFAULT 0,
    ChangeGiven DECIMAL(12,2) NOT NULL DEFAULT 0,
    CCPayment INT NOT NULL DEFAULT 0,
    CCPaymentID VARCHAR(100) NULL DEFAULT '',
    CCPaymentOrderID VARCHAR(100) NULL DEFAULT '',
    CCPaymentEmployeeID VARCHAR(100) NULL DEFAULT '',
    CareCreditTransactionId VARCHAR(100) NULL DEFAULT '',
    CherryJaltaLioId INT NOT NULL DEFAULT 0,
    PaymentStatus VARCHAR(100) NULL DEFAULT '',
    WalnutJaltaLioId INT NOT NULL DEFAULT 0,
    RefundCreditAmount TINYINT(1) NOT NULL DEFAULT 0,
    RefundAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PayeezyTransactionId INT NOT NULL DEFAULT 0,
    PayrixTransactionId INT NOT NULL DEFAULT 0,
    PayeezyRefundTransactionId INT NOT NULL DEFAULT 0,
    PayrixRefundTransactionId INT NOT NULL DEFAULT 0,
    RefundFromTrade TINYINT(1) NOT NULL DEFAULT 0,
    Edited TINYINT(1) NOT NULL DEFAULT 0,
    CheckDate DATETIME NULL,
    CheckNumber VARCHAR(100) NULL DEFAULT '',
    PaymentMethod INT NOT NULL DEFAULT 0,
    PayrixVoidTransactionId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (PatientBillPaymentId)
);

CREATE TABLE PatientBillPaymentsHistory (
    PatientBillPaymentsHistoryId INT NOT NULL AUTO_INCREMENT,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    PaymentProcessingID INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    PaymentDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PaymentTypeId INT NOT NULL DEFAULT 0,
    PaymentMethodId INT NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    UserId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PatientMoneyGiftCertificateId INT NOT NULL DEFAULT 0,
    batchcheckID INT NOT NULL DEFAULT 0,
    CareCreditTransactionId VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (PatientBillPaymentsHistoryId)
);

CREATE TABLE PatientBills (
    PatientBillId INT NOT NULL AUTO_INCREMENT,
    Gratuity DECIMAL(12,2) NOT NULL DEFAULT 0,
    Locked TINYINT(1) NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    BillName VARCHAR(100) NULL DEFAULT '',
    IncomeFacilityId INT NOT NULL DEFAULT 0,
    TotalTax DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalPaid DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientDue DECIMAL(12,2) NOT NULL DEFAULT 0,
    AcceptAssignment TINYINT(1) NOT NULL DEFAULT 0,
    InvoiceType INT NOT NULL DEFAULT 0,
    TotalCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    BalanceDue DECIMAL(12,2) NOT NULL DEFAULT 0,
    ProcFacilityId INT NOT NULL DEFAULT 0,
    BillDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ProjectedIncomeDate DATETIME NULL,
    ProductFacilityId INT NOT NULL DEFAULT 0,
    DiagCode1 VARCHAR(100) NULL DEFAULT '',
    LockedUserId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    CalculateDues TINYINT(1) NOT NULL DEFAULT 0,
    CreditBalance DECIMAL(12,2) NOT NULL DEFAULT 0,
    InsuranceDue DECIMAL(12,2) NOT NULL DEFAULT 0,
    OutsideLab TINYINT(1) NOT NULL DEFAULT 0,
    Voided TINYINT(1) NOT NULL DEFAULT 0,
    RecoveryFacilityId INT NOT NULL DEFAULT 0,
    ProjectedIncomeAmount DECIMAL(12,2) NULL,
    DiagCode2 VARCHAR(100) NULL DEFAULT '',
    diagCode1IcdVersion INT NOT NULL DEFAULT 0,
    LockedDate DATETIME NULL,
    DiagCode3 VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    LastModified DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    OutsideLabCharges DECIMAL(12,2) NOT NULL DEFAULT 0,
    NurseId INT NOT NULL DEFAULT 0,
    diagCode1Description TEXT NULL,
    DiagCode4 VARCHAR(100) NULL DEFAULT '',
    HospitalizationDateFrom DATETIME NULL,
    AnesthesiologistId INT NOT NULL DEFAULT 0,
    diagCode2IcdVersion INT NOT NULL DEFAULT 0,
    DiagCode5 VARCHAR(100) NULL DEFAULT '',
    HospitalizationDateTo DATETIME NULL,
    Insurance VARCHAR(100) NULL DEFAULT '',
    RecoveryFacilityNights INT NOT NULL DEFAULT 0,
    diagCode2Description TEXT NULL,
    DiagCode6 VARCHAR(100) NULL DEFAULT '',
    Hospitalization TINYINT(1) NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    diagCode3IcdVersion INT NOT NULL DEFAULT 0,
    DiagCode7 VARCHAR(100) NULL DEFAULT '',
    diagCode3Description TEXT NULL,
    DiagCode8 VARCHAR(100) NULL DEFAULT '',
    diagCode4IcdVersion INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    diagCode5IcdVersion INT NOT NULL DEFAULT 0,
    diagCode4Description TEXT NULL,
    ENSAccountId INT NOT NULL DEFAULT 0,
    diagCode6IcdVersion INT NOT NULL DEFAULT 0,
    diagCode5Description TEXT NULL,
    PatientInsuranceId INT NOT NULL DEFAULT 0,
    diagCode7IcdVersion INT NOT NULL DEFAULT 0,
    diagCode6Description TEXT NULL,
    AdmissionDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    diagCode8IcdVersion INT NOT NULL DEFAULT 0,
    diagCode7Description TEXT NULL,
    ReferringProviderCOtherProviderId INT NOT NULL DEFAULT 0,
    diagCode8Description TEXT NULL,
    PatientTreatmentPlanId1 INT NOT NULL DEFAULT 0,
    SellerId INT NOT NULL DEFAULT 0,
    PatientInsuranceId2 INT NOT NULL DEFAULT 0,
    ClaimFrequencyId1 INT NOT NULL DEFAULT 0,
    ClaimFrequencyId2 INT NOT NULL DEFAULT 0,
    CreatedSource INT NULL,
    BillToPatient TINYINT(1) NOT NULL DEFAULT 0,
    ENSAccountId2 INT NOT NULL DEFAULT 0,
    PatientQuoteId INT NOT NULL DEFAULT 0,
    PatientMembershipPlanId INT NOT NULL DEFAULT 0,
    ClaimResult VARCHAR(100) NULL DEFAULT '',
    ClaimResult2 VARCHAR(100) NULL DEFAULT '',
    ClaimBatchId INT NOT NULL DEFAULT 0,
    ClaimSent TINYINT(1) NOT NULL DEFAULT 0,
    OpenedOnComputers TEXT NULL,
    PatientPrecertificationId INT NOT NULL DEFAULT 0,
    AttendingPhysicianCOtherProviderId INT NOT NULL DEFAULT 0,
    OrderingPhysicianCOtherProviderId INT NOT NULL DEFAULT 0,
    Version INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillId)
);

CREATE TABLE PatientBillsClaimProcessing (
    PatientBillsClaimProcessingId INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    DateSent DATETIME NULL,
    PatientInsuranceId INT NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Result VARCHAR(100) NULL DEFAULT '',
    ENSAccountId INT NOT NULL DEFAULT 0,
    Request TEXT NULL,
    Response TEXT NULL,
    Action VARCHAR(100) NULL DEFAULT '',
    ErrorMessage TEXT NULL,
    UserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillsClaimProcessingId)
);

CREATE TABLE PatientBillsLocksLog (
    PatientBillsLockId INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    Action INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillsLockId)
);

CREATE TABLE PatientBillWriteOffDetail (
    PatientBillWriteOffDetailId INT NOT NULL AUTO_INCREMENT,
    PatientWriteOff DECIMAL(12,2) NOT NULL DEFAULT 0,
    InsuranceWriteOff DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillWriteOffDetailId)
);

-- Zero is the always-0 column that the insurance payment items select as their running totals.
CREATE TABLE PatientChargeDetail (
    PatientChargeDetailId INT NOT NULL AUTO_INCREMENT,
    TaxAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillQuoteId INT NOT NULL DEFAULT 0,
    ProcCode VARCHAR(100) NULL DEFAULT '',
    Multiplier DECIMAL(12,2) NOT NULL DEFAULT 0,
    ChargeTypeId INT NOT NULL DEFAULT 0,
    TotalDiscount DECIMAL(12,2) NOT NULL DEFAULT 0,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PriceEach DECIMAL(12,2) NOT NULL DEFAULT 0,
    BillQuoteFlag INT NOT NULL DEFAULT 0,
    Fixed TINYINT(1) NOT NULL DEFAULT 0,
    ProcedureProductId INT NOT NULL DEFAULT 0,
    Tax1 TINYINT(1) NOT NULL DEFAULT 0,
    Quantity DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentIdDetail INT NOT NULL DEFAULT 0,
    ORCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    ExpNumHours DECIMAL(12,2) NOT NULL DEFAULT 0,
    TaxTypeId1 INT NOT NULL DEFAULT 0,
    TaxAmount1 DECIMAL(12,2) NOT NULL DEFAULT 0,
    TaxAmount2 DECIMAL(12,2) NOT NULL DEFAULT 0,
    Diagcode INT NOT NULL DEFAULT 0,
    UpdatedInInventory TINYINT(1) NOT NULL DEFAULT 0,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    Received TINYINT(1) NOT NULL DEFAULT 0,
    TotalPrice DECIMAL(12,2) NOT NULL DEFAULT 0,
    Description TEXT NULL,
    Modifier1 VARCHAR(100) NULL DEFAULT '',
    MedicareFee DECIMAL(12,2) NOT NULL DEFAULT 0,
    Cost DECIMAL(12,2) NOT NULL DEFAULT 0,
    SellerUserId INT NOT NULL DEFAULT 0,
    IncomeFacilityId INT NOT NULL DEFAULT 0,
    Tax2 TINYINT(1) NOT NULL DEFAULT 0,
    UserEntry TINYINT(1) NOT NULL DEFAULT 0,
    ORDiscount DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaDiscount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Packageid INT NOT NULL DEFAULT 0,
    TaxTypeId2 INT NOT NULL DEFAULT 0,
    Forfeited TINYINT(1) NOT NULL DEFAULT 0,
    IncomeUserId INT NOT NULL DEFAULT 0,
    Modifier2 VARCHAR(100) NULL DEFAULT '',
    SalesPackageDetailId INT NOT NULL DEFAULT 0,
    SalesPackageId INT NOT NULL DEFAULT 0,
    Traded TINYINT(1) NOT NULL DEFAULT 0,
    Modifier3 VARCHAR(100) NULL DEFAULT '',
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    GroupedSalesPackageId INT NOT NULL DEFAULT 0,
    RefundTrade TINYINT(1) NOT NULL DEFAULT 0,
    Modifier4 VARCHAR(100) NULL DEFAULT '',
    ReceivedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    InventoryByConsignmentId INT NOT NULL DEFAULT 0,
    ForfeitItem TINYINT(1) NOT NULL DEFAULT 0,
    ShortDescription TEXT NULL,
    Integrationid INT NOT NULL DEFAULT 0,
    InmediateSale TINYINT(1) NOT NULL DEFAULT 0,
    ForfeitedItem TINYINT(1) NOT NULL DEFAULT 0,
    Quickbooksbatchid INT NOT NULL DEFAULT 0,
    PatientMembershipPlanId INT NOT NULL DEFAULT 0,
    PlaceOfServiceId INT NOT NULL DEFAULT 0,
    AddBackInventory TINYINT(1) NOT NULL DEFAULT 0,
    ForfeitItemId INT NOT NULL DEFAULT 0,
    ForfeitedItemId INT NOT NULL DEFAULT 0,
    ReceivedProviderId INT NOT NULL DEFAULT 0,
    PartialReceive TINYINT(1) NOT NULL DEFAULT 0,
    PartialReceiveItemId INT NOT NULL DEFAULT 0,
    PartialReceived TINYINT(1) NULL DEFAULT NULL,
    Zero DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientChargeDetailId)
);

CREATE TABLE PatientChargeDetailSkipPatientDiscounts (
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    PatientDiscountId INT NOT NULL DEFAULT 0,
    Id INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientChargeTotals (
    PatientChargeTotalId INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    ChargeTypeId INT NOT NULL DEFAULT 0,
    BillQuoteFlag INT NOT NULL DEFAULT 0,
    TotalCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalDiscount DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalTax DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalTax1 DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalTax2 DECIMAL(12,2) NOT NULL DEFAULT 0,
    Finaltotal DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientChargeTotalId)
);

CREATE TABLE PatientClinicalReminders (
    PatientId INT NOT NULL DEFAULT 0,
    PatientClinicalReminderId INT NOT NULL AUTO_INCREMENT,
    TypeId INT NOT NULL DEFAULT 0,
    DueDate DATETIME NULL,
    Status VARCHAR(100) NULL DEFAULT '',
    RecordId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    CompletedUserId INT NOT NULL DEFAULT 0,
    Summary TEXT NULL,
    CompletedDate DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ClinicalReminderId INT NOT NULL DEFAULT 0,
    ApptId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientClinicalReminderId)
);

CREATE TABLE PatientCommunicationClinicalDocuments (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientCommunicationId INT NOT NULL,
    ClinicalDocumentId INT NOT NULL,
    PRIMARY KEY (Id)
);

-- A patient's communication log: mails and texts sent and received, with the document or text
-- message they went as.
CREATE TABLE PatientCommunications (
    PatientCommunicationId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    CommunicationDate DATETIME NULL,
    Communications TEXT NULL,
    CommunicationMethodId INT NOT NULL DEFAULT 0,
    CommunicationMethod VARCHAR(50) NULL DEFAULT '',
    CommunicationTypeId INT NOT NULL DEFAULT 0,
    Subject VARCHAR(255) NULL DEFAULT '',
    AssignedTo INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    ClinicalDocumentId INT NOT NULL DEFAULT 0,
    RelatedToObjectType INT NOT NULL DEFAULT 0,
    RelatedToObjectId INT NOT NULL DEFAULT 0,
    SmsMessageId INT NOT NULL DEFAULT 0,
    NoteCreated TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientCommunicationId)
);

CREATE TABLE PatientConsent (
    PatientId INT NOT NULL,
    TextPage TINYINT(1) NOT NULL DEFAULT 0,
    TextMedicalAndScheduling TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientCreditDetail (
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientCreditDetailId INT NOT NULL AUTO_INCREMENT,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    PatientBillIdApplied INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientCreditDetailId)
);

CREATE TABLE PatientDiscounts (
    DiscountSchemeId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    PatientDiscountId INT NOT NULL AUTO_INCREMENT,
    DiscountValue DECIMAL(12,2) NOT NULL DEFAULT 0,
    UserEntry TINYINT(1) NOT NULL DEFAULT 0,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    PatientBillQuoteId INT NOT NULL DEFAULT 0,
    DiscountReasonId INT NOT NULL DEFAULT 0,
    BillQuoteFlag INT NOT NULL DEFAULT 0,
    DiscountNote TEXT NULL,
    ExpNumHours INT NOT NULL DEFAULT 0,
    PatientMembershipPlanId INT NOT NULL DEFAULT 0,
    Integrationid INT NOT NULL DEFAULT 0,
    SalesPackageId INT NOT NULL DEFAULT 0,
    SalesPackageDetailId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientDiscountId)
);

CREATE TABLE PatientEmergencyContact (
    PatientId INT NOT NULL,
    Relationship VARCHAR(100) NULL DEFAULT '',
    NickName VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    FirstName VARCHAR(100) NULL DEFAULT '',
    MiddleInitial VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    Apt VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    Zip VARCHAR(100) NULL DEFAULT '',
    Zip4 VARCHAR(100) NULL DEFAULT '',
    HomePhone VARCHAR(100) NULL DEFAULT '',
    WorkPhone VARCHAR(100) NULL DEFAULT '',
    CellPhone VARCHAR(100) NULL DEFAULT '',
    Country VARCHAR(100) NULL DEFAULT '',
    HomePhoneIntl VARCHAR(100) NULL DEFAULT '',
    WorkPhoneIntl VARCHAR(100) NULL DEFAULT '',
    CellPhoneIntl VARCHAR(100) NULL DEFAULT '',
    PatientinsuredRelationshipId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientEmployerAddress (
    PatientId INT NOT NULL,
    Country VARCHAR(100) NULL DEFAULT '',
    Employer VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(20) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Phone VARCHAR(30) NULL DEFAULT '',
    Ext VARCHAR(10) NULL DEFAULT '',
    Fax VARCHAR(30) NULL DEFAULT '',
    PhoneIntl VARCHAR(30) NULL DEFAULT '',
    FaxIntl VARCHAR(30) NULL DEFAULT '',
    Occupation VARCHAR(100) NULL DEFAULT '',
    OccupationId INT NOT NULL DEFAULT 0,
    EmployeeStatus VARCHAR(1) NULL DEFAULT '',
    RetiredDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Zip4 VARCHAR(10) NULL DEFAULT '',
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientInsurance (
    PatientInsuranceId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    ExpiresDt DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EffectiveDt DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    InsuranceType INT NOT NULL DEFAULT 0,
    InsuredAssignBenefitId INT NOT NULL DEFAULT 0,
    PatientReleaseInformationId INT NOT NULL DEFAULT 0,
    InsuranceId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientInsuranceId)
);

CREATE TABLE PatientMembershipPlans (
    Id INT NOT NULL AUTO_INCREMENT,
    AutoPay TINYINT(1) NOT NULL DEFAULT 0,
    DateToCancel DATETIME NULL,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    OriginalPatientMembershipPlanId INT NOT NULL DEFAULT 0,
    NextDateToAddSalesPackages DATETIME NULL,
    Declined TINYINT(1) NOT NULL DEFAULT 0,
    NextDateToApplyPayment DATETIME NULL,
    MembershipPlanId INT NOT NULL DEFAULT 0,
    Active TINYINT(1) NOT NULL DEFAULT 0,
    AwardPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    DeclinedUserId INT NULL,
    PaymentPlan INT NOT NULL DEFAULT 0,
    Cancelled TINYINT(1) NOT NULL DEFAULT 0,
    DeclinedDate DATETIME NULL,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    AddSalesPackagesMonthly TINYINT(1) NOT NULL DEFAULT 0,
    ActiveUserId INT NULL,
    DeclinedReason VARCHAR(100) NULL DEFAULT '',
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreateMonthlyInvoice TINYINT(1) NOT NULL DEFAULT 0,
    ActiveDate DATETIME NULL,
    OriginalMonthlyCost DECIMAL(12,2) NULL,
    Number INT NOT NULL DEFAULT 0,
    TotalNumber INT NOT NULL DEFAULT 0,
    ChargeMonthDay INT NOT NULL DEFAULT 0,
    CreatedUserId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    AddSalesPackageAtZeroCost TINYINT(1) NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientNotes (
    PatientId INT NOT NULL DEFAULT 0,
    PatientNoteId INT NOT NULL AUTO_INCREMENT,
    NoteDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Notes TEXT NULL,
    CommunicationTypeId INT NOT NULL DEFAULT 0,
    ImportId INT NOT NULL DEFAULT 0,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    ExternalID VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientNoteId)
);

CREATE TABLE PatientPersonalInfo (
    PatientId INT NOT NULL,
    COtherProviderId INT NOT NULL DEFAULT 0,
    Email VARCHAR(100) NULL DEFAULT '',
    MainProviderId INT NOT NULL DEFAULT 0,
    MainFacilityId INT NOT NULL DEFAULT 0,
    Sex VARCHAR(100) NULL DEFAULT '',
    ChartId VARCHAR(100) NULL DEFAULT '',
    PatientNumber VARCHAR(100) NULL DEFAULT '',
    RefSourceID INT NOT NULL DEFAULT 0,
    Transgender TINYINT(1) NOT NULL DEFAULT 0,
    RefSourceObjId INT NOT NULL DEFAULT 0,
    RefSourceDetail VARCHAR(100) NULL DEFAULT '',
    MiddleInitial VARCHAR(100) NULL DEFAULT '',
    SSN VARCHAR(100) NULL DEFAULT '',
    Race VARCHAR(100) NULL DEFAULT '',
    MaritalStatus VARCHAR(100) NULL DEFAULT '',
    Religion VARCHAR(100) NULL DEFAULT '',
    Language VARCHAR(100) NULL DEFAULT '',
    Title VARCHAR(100) NULL DEFAULT '',
    Ethnicity VARCHAR(100) NULL DEFAULT '',
    FormerLastName VARCHAR(100) NULL DEFAULT '',
    CPrimaryProviderId INT NOT NULL DEFAULT 0,
    Pharmacy INT NOT NULL DEFAULT 0,
    PharmacyGuid VARCHAR(64) NULL,
    MyPnPharmacyId INT NOT NULL DEFAULT 0,
    NickName VARCHAR(100) NULL DEFAULT '',
    Church VARCHAR(100) NULL DEFAULT '',
    RequireInterpreter TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientPhotos (
    PatientPhotoId INT NOT NULL AUTO_INCREMENT,
    StorageId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientPhotoId)
);

CREATE TABLE PatientPrescriptionDownloads (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NULL,
    DownloadDate DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
    PRIMARY KEY (Id)
);

CREATE TABLE PatientPresentAddress (
    PatientId INT NOT NULL,
    Country VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    Apt VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    Cell VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    HomePhone VARCHAR(100) NULL DEFAULT '',
    Zip VARCHAR(100) NULL DEFAULT '',
    Zip4 VARCHAR(100) NULL DEFAULT '',
    CellIntl VARCHAR(100) NULL DEFAULT '',
    HomePhoneIntl VARCHAR(30) NULL DEFAULT '',
    Carrier VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientQuotes (
    ProcFacilityId INT NOT NULL DEFAULT 0,
    PatientQuoteId INT NOT NULL AUTO_INCREMENT,
    RecoveryFacilityId INT NOT NULL DEFAULT 0,
    TotalCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    NurseId INT NOT NULL DEFAULT 0,
    TotalTax DECIMAL(12,2) NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    BalanceDue DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiologistId INT NOT NULL DEFAULT 0,
    ConsultCredit DECIMAL(12,2) NOT NULL DEFAULT 0,
    ProductFacilityId INT NOT NULL DEFAULT 0,
    Deposit DECIMAL(12,2) NOT NULL DEFAULT 0,
    IncomeFacilityId INT NOT NULL DEFAULT 0,
    Other DECIMAL(12,2) NOT NULL DEFAULT 0,
    Insurance VARCHAR(100) NULL DEFAULT '',
    RecoveryFacilityNights INT NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    QuoteExpires DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (PatientQuoteId)
);

CREATE TABLE PatientRaces (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL,
    RaceId INT NOT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientRespParty (
    PatientId INT NOT NULL,
    Relationship VARCHAR(100) NULL DEFAULT '',
    NickName VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    FirstName VARCHAR(100) NULL DEFAULT '',
    MiddleInitial VARCHAR(100) NULL DEFAULT '',
    DOB DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    SSN VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    Apt VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    Zip VARCHAR(100) NULL DEFAULT '',
    Zip4 VARCHAR(100) NULL DEFAULT '',
    HomePhone VARCHAR(100) NULL DEFAULT '',
    Cell VARCHAR(100) NULL DEFAULT '',
    Employer VARCHAR(100) NULL DEFAULT '',
    EmployerAddress VARCHAR(100) NULL DEFAULT '',
    EmployerCity VARCHAR(100) NULL DEFAULT '',
    EmployerState VARCHAR(100) NULL DEFAULT '',
    EmployerZip VARCHAR(100) NULL DEFAULT '',
    EmployerZip4 VARCHAR(100) NULL DEFAULT '',
    EmployerPhone VARCHAR(100) NULL DEFAULT '',
    EmployerFax VARCHAR(100) NULL DEFAULT '',
    Occupation VARCHAR(100) NULL DEFAULT '',
    Ext1 VARCHAR(100) NULL DEFAULT '',
    Country VARCHAR(100) NULL DEFAULT '',
    EmployerCountry VARCHAR(100) NULL DEFAULT '',
    HomePhoneIntl VARCHAR(100) NULL DEFAULT '',
    CellIntl VARCHAR(100) NULL DEFAULT '',
    EmployerPhoneIntl VARCHAR(100) NULL DEFAULT '',
    EmployerFaxIntl VARCHAR(100) NULL DEFAULT '',
    EmployeeStatus VARCHAR(100) NULL DEFAULT '',
    PatientinsuredRelationshipId INT NOT NULL DEFAULT 0,
    Sex VARCHAR(100) NULL DEFAULT '',
    RetiredDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EntityType INT NOT NULL DEFAULT 0,
    OccupationId INT NOT NULL DEFAULT 0,
    RelationShipId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientId)
);

CREATE TABLE Patients (
    LastName VARCHAR(100) NULL DEFAULT '',
    PatientId INT NOT NULL AUTO_INCREMENT,
    FirstName VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    DOB DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreateDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeathDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    MxRegisterId INT NOT NULL DEFAULT 0,
    MyJaltaLioId INT NOT NULL DEFAULT 0,
    LastUpdated DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    LastSent DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientTreatmentPlans (
    DeletedUserId INT NOT NULL DEFAULT 0,
    PatientTreatmentPlanId INT NOT NULL AUTO_INCREMENT,
    CoordinatorId INT NOT NULL DEFAULT 0,
    NextApptDateId INT NOT NULL DEFAULT 0,
    ProcedureDateId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    Status INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (PatientTreatmentPlanId)
);

CREATE TABLE PaymentMethods (
    PaymentMethodId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    OrderNum INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    CreditCardPaymentMethod TINYINT(1) NOT NULL DEFAULT 0,
    OtherPaymentMethod TINYINT(1) NOT NULL DEFAULT 0,
    RefundPaymentMethod TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PaymentMethodId)
);

CREATE TABLE PaymentProcessingMgmt (
    PaymentProcessingMgmtId INT NOT NULL AUTO_INCREMENT,
    PaymentType INT NOT NULL DEFAULT 0,
    Status INT NOT NULL DEFAULT 0,
    MachineName VARCHAR(100) NULL DEFAULT '',
    UserId INT NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (PaymentProcessingMgmtId)
);

CREATE TABLE PaymentTypes (
    Label VARCHAR(100) NULL DEFAULT '',
    PaymentTypeId INT NOT NULL AUTO_INCREMENT,
    OrderNum INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    SendHL7 TINYINT(1) NOT NULL DEFAULT 0,
    CodeHL7 VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (PaymentTypeId)
);

CREATE TABLE Pharmacies (
    PharmacyId INT NOT NULL AUTO_INCREMENT,
    PharmName VARCHAR(100) NULL DEFAULT '',
    PharmAddress VARCHAR(100) NULL DEFAULT '',
    PharmCity VARCHAR(100) NULL DEFAULT '',
    PharmPhone VARCHAR(30) NULL DEFAULT '',
    PharmFax VARCHAR(30) NULL DEFAULT '',
    NCPDPID VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (PharmacyId)
);

CREATE TABLE PharmaciesFromPrescribeService (
    PharmacyGuid VARCHAR(64) NOT NULL,
    Pharmacy_StoreName VARCHAR(100) NULL DEFAULT '',
    Pharmacy_Address1 VARCHAR(100) NULL DEFAULT '',
    Pharmacy_City VARCHAR(100) NULL DEFAULT '',
    Pharmacy_StateAbbr VARCHAR(20) NULL DEFAULT '',
    Pharmacy_Zip VARCHAR(20) NULL DEFAULT '',
    Pharmacy_Telephone1 VARCHAR(30) NULL DEFAULT '',
    Pharmacy_Fax VARCHAR(30) NULL DEFAULT '',
    Pharmacy_NCPDP VARCHAR(20) NULL DEFAULT '',
    Pharmacy_Address2 VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (PharmacyGuid)
);

CREATE TABLE Problems (
    Problem VARCHAR(100) NULL DEFAULT '',
    ProblemId INT NOT NULL AUTO_INCREMENT,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProblemId)
);

CREATE TABLE ProcedureFeesByLocation (
    Id INT NOT NULL AUTO_INCREMENT,
    Hours DECIMAL(12,2) NOT NULL DEFAULT 0,
    FeeToPatient DECIMAL(12,2) NOT NULL DEFAULT 0,
    ProcedureId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ProcedureProducts (
    ProcedureProductId INT NOT NULL AUTO_INCREMENT,
    ProductId INT NOT NULL DEFAULT 0,
    Quantity DECIMAL(12,2) NOT NULL DEFAULT 0,
    ProcedureId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProcedureProductId)
);

CREATE TABLE Procedures (
    ProcedureId INT NOT NULL AUTO_INCREMENT,
    ProcedureCategoryId INT NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    CptCode VARCHAR(100) NULL DEFAULT '',
    LaymansTerms TEXT NULL,
    Tax TINYINT(1) NOT NULL DEFAULT 0,
    Tax2 TINYINT(1) NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ConsentTemplateId INT NOT NULL DEFAULT 0,
    FeeToPatient DECIMAL(12,2) NOT NULL DEFAULT 0,
    ExpNumHours DECIMAL(12,2) NOT NULL DEFAULT 0,
    AwardPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    RedeemPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    GlCode VARCHAR(100) NULL DEFAULT '',
    AssociatedWithCoverWell TINYINT(1) NOT NULL DEFAULT 0,
    IncludeAwardPoints TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProcedureId)
);

CREATE TABLE ProcedureSalesPackages (
    ProcedureSalesPackageId INT NOT NULL AUTO_INCREMENT,
    SalesPackageId INT NOT NULL DEFAULT 0,
    ProcedureId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProcedureSalesPackageId)
);

CREATE TABLE ProductChanges (
    ProductChangeId INT NOT NULL AUTO_INCREMENT,
    ProductId INT NOT NULL DEFAULT 0,
    ProductType INT NOT NULL DEFAULT 0,
    ManufacturerId INT NOT NULL DEFAULT 0,
    ProductName VARCHAR(100) NULL DEFAULT '',
    Style VARCHAR(100) NULL DEFAULT '',
    `Desc` VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ClientCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    AvgCost DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    LastCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnHand DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnOrder DECIMAL(12,2) NOT NULL DEFAULT 0,
    Autoreorderlevel DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    Autoreorderquantity DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    LowStockWarning DECIMAL(12,2) NOT NULL DEFAULT 0,
    requireslotnumber TINYINT(1) NOT NULL DEFAULT 0,
    requiresserialnumber TINYINT(1) NOT NULL DEFAULT 0,
    UnitLabel VARCHAR(100) NULL DEFAULT '',
    vendorid1 INT NOT NULL DEFAULT 0,
    vendorid2 INT NOT NULL DEFAULT 0,
    ProductCategoryId INT NOT NULL DEFAULT 0,
    autoreduceinventory TINYINT(1) NOT NULL DEFAULT 0,
    AwardPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    RedeemPoints DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    Catalog VARCHAR(100) NULL DEFAULT '',
    Purchaseunits DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    Purchaseunitlabel VARCHAR(100) NULL DEFAULT '',
    Salesunits DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    Salesunitlabel VARCHAR(100) NULL DEFAULT '',
    DefaultInvLocation INT NOT NULL DEFAULT 0,
    LowstockwarningtypeID INT NOT NULL DEFAULT 0,
    AutoreordertypeID INT NOT NULL DEFAULT 0,
    BarcodeID VARCHAR(100) NULL DEFAULT '',
    Barcodetoprint VARCHAR(100) NULL DEFAULT '',
    ExpirationDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    GlCode VARCHAR(100) NULL DEFAULT '',
    DefaultTaxProduct TINYINT(1) NOT NULL DEFAULT 0,
    DefaultExpiration TINYINT(1) NOT NULL DEFAULT 0,
    ExternalID INT NOT NULL DEFAULT 0,
    QuickBooksID VARCHAR(100) NULL DEFAULT '',
    DefaultTaxProduct2 TINYINT(1) NOT NULL DEFAULT 0,
    ExternalId2 VARCHAR(100) NULL DEFAULT '',
    Computer VARCHAR(100) NULL DEFAULT '',
    OSUser VARCHAR(100) NULL DEFAULT '',
    ChangeTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    UserId INT NOT NULL DEFAULT 0,
    Created TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProductChangeId)
);

CREATE TABLE Products (
    ProductId INT NOT NULL AUTO_INCREMENT,
    ProductType INT NOT NULL DEFAULT 0,
    ManufacturerId INT NOT NULL DEFAULT 0,
    ProductName VARCHAR(100) NULL DEFAULT '',
    Style VARCHAR(100) NULL DEFAULT '',
    `Desc` VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ClientCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    AvgCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    LastCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnHand DECIMAL(12,2) NOT NULL DEFAULT 0,
    OnOrder DECIMAL(12,2) NOT NULL DEFAULT 0,
    Autoreorderlevel DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    Autoreorderquantity DECIMAL(12,2) NOT NULL DEFAULT 0.00,
    LowStockWarning DECIMAL(12,2) NOT NULL DEFAULT 0,
    requireslotnumber TINYINT(1) NOT NULL DEFAULT 0,
    requiresserialnumber TINYINT(1) NOT NULL DEFAULT 0,
    UnitLabel VARCHAR(100) NULL DEFAULT '',
    vendorid1 INT NOT NULL DEFAULT 0,
    vendorid2 INT NOT NULL DEFAULT 0,
    ProductCategoryId INT NOT NULL DEFAULT 0,
    autoreduceinventory TINYINT(1) NOT NULL DEFAULT 0,
    AwardPoints INT NOT NULL DEFAULT 0,
    RedeemPoints INT NOT NULL DEFAULT 0,
    Catalog VARCHAR(100) NULL DEFAULT '',
    Purchaseunits INT NOT NULL DEFAULT 0,
    Purchaseunitlabel VARCHAR(100) NULL DEFAULT '',
    Salesunits INT NOT NULL DEFAULT 0,
    Salesunitlabel VARCHAR(100) NULL DEFAULT '',
    DefaultInvLocation INT NOT NULL DEFAULT 0,
    LowstockwarningtypeID INT NOT NULL DEFAULT 0,
    AutoreordertypeID INT NOT NULL DEFAULT 0,
    BarcodeID VARCHAR(100) NULL DEFAULT '',
    Barcodetoprint TINYINT(1) NOT NULL DEFAULT 0,
    ExpirationDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    GlCode VARCHAR(100) NULL DEFAULT '',
    DefaultTaxProduct TINYINT(1) NOT NULL DEFAULT 0,
    DefaultExpiration TINYINT(1) NOT NULL DEFAULT 0,
    ExternalID INT NOT NULL DEFAULT 0,
    QuickBooksID VARCHAR(100) NULL DEFAULT '',
    DefaultTaxProduct2 TINYINT(1) NOT NULL DEFAULT 0,
    ExternalId2 VARCHAR(100) NULL DEFAULT '',
    DontPrint TINYINT(1) NOT NULL DEFAULT 0,
    IncludeAwardPoints TINYINT(1) NOT NULL DEFAULT 0,
    Consignment TINYINT(1) NOT NULL DEFAULT 0,
    AssociatedWithCoverWell TINYINT(1) NOT NULL DEFAULT 0,
    AllowManualDescription TINYINT(1) NOT NULL DEFAULT 0,
    CoverWellPercentCharge DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProductId)
);

CREATE TABLE ProductVendors (
    Id INT NOT NULL AUTO_INCREMENT,
    ProductId INT NOT NULL DEFAULT 0,
    RecipientID INT NOT NULL DEFAULT 0,
    `Default` TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PromotionalDiscountFacilities (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    FacilityId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PromotionalDiscountInvoiceTypes (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    InvoiceTypeId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PromotionalDiscounts (
    Id INT NOT NULL AUTO_INCREMENT,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Name VARCHAR(100) NULL DEFAULT '',
    ReasonDiscountId INT NOT NULL DEFAULT 0,
    Type INT NOT NULL DEFAULT 0,
    Percent DECIMAL(12,2) NOT NULL DEFAULT 0,
    Flat DECIMAL(12,2) NOT NULL DEFAULT 0,
    FlatEach DECIMAL(12,2) NOT NULL DEFAULT 0,
    AllInvoiceTypes TINYINT(1) NOT NULL DEFAULT 0,
    AllFacilities TINYINT(1) NOT NULL DEFAULT 0,
    MembershipOnly TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE Providers (
    ProviderId INT NOT NULL AUTO_INCREMENT,
    Provider VARCHAR(100) NULL DEFAULT '',
    external_Id VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    FirstName VARCHAR(100) NULL DEFAULT '',
    Middle VARCHAR(100) NULL DEFAULT '',
    ProviderCredentialId INT NOT NULL DEFAULT 0,
    SupervisingProviderId INT NOT NULL DEFAULT 0,
    SupervisingProviderRequired TINYINT(1) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    NPI VARCHAR(30) NULL DEFAULT '',
    License VARCHAR(30) NULL DEFAULT '',
    DEA VARCHAR(30) NULL DEFAULT '',
    Email VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProviderId)
);

CREATE TABLE ReasonDiscount (
    Label VARCHAR(100) NULL DEFAULT '',
    ReasonDiscountId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (ReasonDiscountId)
);

-- The log of the HL7 messages received for the practice: one row per message, filed or not
-- (Processed), with the patient it was filed for or the error.
CREATE TABLE Received (
    Id INT NOT NULL AUTO_INCREMENT,
    MessageId INT NOT NULL,
    Type INT NOT NULL DEFAULT 0,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    ProcessedDate DATETIME NOT NULL,
    PatientId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    Error TEXT NULL,
    Viewed TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ReferringDoctors (
    ReferringDoctorId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    FirstName VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ReferringDoctorId)
);

CREATE TABLE RefSource (
    RefSourceType INT NOT NULL DEFAULT 0,
    RefSourceId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    Description VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (RefSourceId)
);

CREATE TABLE Roles (
    RoleName VARCHAR(100) NULL DEFAULT '',
    Description TEXT NULL,
    RoleId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (RoleId)
);

-- A script sent to the prescribe service; the script, its answer and an error are files in storage.
CREATE TABLE RxOrderXmlRequests (
    Id INT NOT NULL AUTO_INCREMENT,
    CreateDate DATETIME NULL,
    PatientId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    MembershipUserName VARCHAR(50) NULL DEFAULT '',
    Type INT NOT NULL DEFAULT 0,
    XmlContentStorageId INT NOT NULL DEFAULT 0,
    ResponseTextStorageId INT NOT NULL DEFAULT 0,
    ErrorTextStorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE SalesPackageDetails (
    SalesPackageDetailId INT NOT NULL AUTO_INCREMENT,
    SalesPackageId INT NOT NULL DEFAULT 0,
    ProcedureProductId INT NOT NULL DEFAULT 0,
    Quantity DECIMAL(12,2) NOT NULL DEFAULT 0,
    Cost DECIMAL(12,2) NOT NULL DEFAULT 0,
    TaxAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PriceEach DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalPrice DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalDiscount DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    ExpNumHours DECIMAL(12,2) NOT NULL DEFAULT 0,
    Diagcode INT NOT NULL DEFAULT 0,
    Packageid INT NOT NULL DEFAULT 0,
    IncomeUserId INT NOT NULL DEFAULT 0,
    IncomeFacilityId INT NOT NULL DEFAULT 0,
    Modifier1 VARCHAR(100) NULL DEFAULT '',
    Modifier2 VARCHAR(100) NULL DEFAULT '',
    Modifier3 VARCHAR(100) NULL DEFAULT '',
    Modifier4 VARCHAR(100) NULL DEFAULT '',
    Integrationid INT NOT NULL DEFAULT 0,
    ChargeTypeId INT NOT NULL DEFAULT 0,
    UserEntry TINYINT(1) NOT NULL DEFAULT 0,
    Tax1 TINYINT(1) NOT NULL DEFAULT 0,
    Tax2 TINYINT(1) NOT NULL DEFAULT 0,
    TaxAmount1 DECIMAL(12,2) NOT NULL DEFAULT 0,
    TaxAmount2 DECIMAL(12,2) NOT NULL DEFAULT 0,
    TaxTypeId1 INT NOT NULL DEFAULT 0,
    TaxTypeId2 INT NOT NULL DEFAULT 0,
    ORCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    ORDiscount DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaDiscount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Description TEXT NULL,
    PRIMARY KEY (SalesPackageDetailId)
);

CREATE TABLE SalesPackageDiscounts (
    Id INT NOT NULL AUTO_INCREMENT,
    DiscountSchemeId INT NOT NULL DEFAULT 0,
    DiscountValue DECIMAL(12,2) NOT NULL DEFAULT 0,
    DiscountReasonId INT NOT NULL DEFAULT 0,
    ExpNumHours INT NOT NULL DEFAULT 0,
    DiscountNote TEXT NULL,
    Integrationid INT NOT NULL DEFAULT 0,
    SalesPackageDetailId INT NOT NULL DEFAULT 0,
    UserEntry TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE SalesPackages (
    SalesPackageId INT NOT NULL AUTO_INCREMENT,
    TotalCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    SalesPackageName VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ProcFacilityId INT NOT NULL DEFAULT 0,
    RecoveryFacilityId INT NOT NULL DEFAULT 0,
    NurseId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    AnesthesiologistId INT NOT NULL DEFAULT 0,
    ProductFacilityId INT NOT NULL DEFAULT 0,
    IncomeFacilityId INT NOT NULL DEFAULT 0,
    Insurance VARCHAR(100) NULL DEFAULT '',
    Comments TEXT NULL,
    RecoveryFacilityNights INT NOT NULL DEFAULT 0,
    PRIMARY KEY (SalesPackageId)
);

CREATE TABLE SalesPackagesTypes (
    SalesPackagesTypeId INT NOT NULL AUTO_INCREMENT,
    SalesPackagesId INT NOT NULL DEFAULT 0,
    Type INT NOT NULL DEFAULT 0,
    PRIMARY KEY (SalesPackagesTypeId)
);

CREATE TABLE ServiceFacilities (
    Address VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL AUTO_INCREMENT,
    ORFeeType INT NOT NULL DEFAULT 0,
    AnesthesiaFeeType INT NOT NULL DEFAULT 0,
    City VARCHAR(100) NULL DEFAULT '',
    Inventory TINYINT(1) NOT NULL DEFAULT 0,
    ORDiscountSchemeId INT NOT NULL DEFAULT 0,
    AnesthesiaDiscountSchemeId INT NOT NULL DEFAULT 0,
    State VARCHAR(100) NULL DEFAULT '',
    ORDiscount1 DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaDiscount1 DECIMAL(12,2) NOT NULL DEFAULT 0,
    Zip VARCHAR(100) NULL DEFAULT '',
    ORDiscount2 DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaDiscount2 DECIMAL(12,2) NOT NULL DEFAULT 0,
    Phone VARCHAR(100) NULL DEFAULT '',
    ORDiscount3 DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaDiscount3 DECIMAL(12,2) NOT NULL DEFAULT 0,
    Fax VARCHAR(100) NULL DEFAULT '',
    ORDiscount4 DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaDiscount4 DECIMAL(12,2) NOT NULL DEFAULT 0,
    Website VARCHAR(100) NULL DEFAULT '',
    ORDiscount5 DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaDiscount5 DECIMAL(12,2) NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    Zip4 VARCHAR(100) NULL DEFAULT '',
    External_Id VARCHAR(100) NULL DEFAULT '',
    NpiNumber VARCHAR(30) NULL DEFAULT '',
    TaxId VARCHAR(30) NULL DEFAULT '',
    CliaNumber VARCHAR(30) NULL DEFAULT '',
    VAHealthNumber VARCHAR(30) NULL DEFAULT '',
    CPLAccountNumber VARCHAR(30) NULL DEFAULT '',
    LabTechAccountNumber VARCHAR(30) NULL DEFAULT '',
    LabCorpAccountNumber VARCHAR(30) NULL DEFAULT '',
    BioRefAccountNumber VARCHAR(30) NULL DEFAULT '',
    LocationCode VARCHAR(30) NULL DEFAULT '',
    ProductTaxType1 INT NOT NULL DEFAULT 0,
    ProductTaxType2 INT NOT NULL DEFAULT 0,
    DefaultTaxProduct1 TINYINT(1) NOT NULL DEFAULT 0,
    DefaultTaxProduct2 TINYINT(1) NOT NULL DEFAULT 0,
    PlaceOfServiceId INT NOT NULL DEFAULT 0,
    MedicareFeeScheduleId INT NOT NULL DEFAULT 0,
    MedicaidAgencyId INT NOT NULL DEFAULT 0,
    ProcedureTaxType1 INT NOT NULL DEFAULT 0,
    ProcedureTaxType2 INT NOT NULL DEFAULT 0,
    DefaultTaxProcedure1 TINYINT(1) NOT NULL DEFAULT 0,
    DefaultTaxProcedure2 TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ServiceFacilityId)
);

CREATE TABLE ServiceFacilityProcedures (
    ServiceFacilityProcedureId INT NOT NULL AUTO_INCREMENT,
    AssistantCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    ORCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    ProcedureSubId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ServiceFacilityProcedureId)
);

-- The practice's texts, sent (Sent) and received, by patient and by the two phone numbers;
-- sms_messages_id is the id of a received text in the SMS service's messages.
CREATE TABLE SmsMessages (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    `Date` DATETIME NULL,
    Text TEXT NULL,
    PatientPhoneNumber VARCHAR(20) NULL DEFAULT '',
    PracticePhoneNumber VARCHAR(20) NULL DEFAULT '',
    Confirmed TINYINT(1) NOT NULL DEFAULT 0,
    Dismissed TINYINT(1) NOT NULL DEFAULT 0,
    `Read` TINYINT(1) NOT NULL DEFAULT 0,
    Sent TINYINT(1) NOT NULL DEFAULT 0,
    Marketing TINYINT(1) NOT NULL DEFAULT 0,
    SentUserId INT NOT NULL DEFAULT 0,
    sms_messages_id INT NOT NULL DEFAULT 0,
    PatientCommunicationId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE SmsMessageThreads (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    PatientPhoneNumber VARCHAR(20) NULL DEFAULT '',
    PracticePhoneNumber VARCHAR(20) NULL DEFAULT '',
    LastMessageId INT NOT NULL DEFAULT 0,
    FirstMessageId INT NOT NULL DEFAULT 0,
    NonRead TINYINT(1) NOT NULL DEFAULT 0,
    NonReadCount INT NOT NULL DEFAULT 0,
    MarketingThread TINYINT(1) NOT NULL DEFAULT 0,
    Archived TINYINT(1) NOT NULL DEFAULT 0,
    LastUpdate DATETIME NULL,
    AssignedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- A picture of a received text; its bytes are in storage (ContentStorageId).
CREATE TABLE SmsReceivedImages (
    SmsReceivedImageId INT NOT NULL AUTO_INCREMENT,
    SmsReceivedId INT NOT NULL DEFAULT 0,
    ImageMessageId INT NOT NULL DEFAULT 0,
    ContentStorageId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    Content LONGBLOB NULL,
    PRIMARY KEY (SmsReceivedImageId)
);

CREATE TABLE SwellIntegration (
    Id INT NOT NULL AUTO_INCREMENT,
    ApiToken VARCHAR(100) NULL DEFAULT '',
    IsConnected TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE SwellQueue (
    Id INT NOT NULL AUTO_INCREMENT,
    ApptId INT NOT NULL DEFAULT 0,
    Synced TINYINT(1) NOT NULL DEFAULT 0,
    AppointmentType VARCHAR(100) NULL DEFAULT '',
    Status VARCHAR(100) NULL DEFAULT '',
    StatusUpdatedAt DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Timezone VARCHAR(100) NULL DEFAULT '',
    StartTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EndTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Notes TEXT NULL,
    ProviderId INT NOT NULL DEFAULT 0,
    ProviderName VARCHAR(100) NULL DEFAULT '',
    PatientId INT NOT NULL DEFAULT 0,
    PatientName VARCHAR(100) NULL DEFAULT '',
    PatientMobilePhone VARCHAR(100) NULL DEFAULT '',
    PatientCountryCode VARCHAR(100) NULL DEFAULT '',
    PatientEmail VARCHAR(100) NULL DEFAULT '',
    LocationId INT NOT NULL DEFAULT 0,
    LocationName VARCHAR(100) NULL DEFAULT '',
    LastError VARCHAR(100) NULL DEFAULT '',
    LastErrorDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (Id)
);

CREATE TABLE SystemList (
    Systemlistlabel VARCHAR(100) NULL DEFAULT '',
    SystemListId INT NOT NULL AUTO_INCREMENT,
    Systemlistgrouplabel VARCHAR(100) NULL DEFAULT '',
    SystemListGroupId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (SystemListId)
);

CREATE TABLE Tabs (
    TabId INT NOT NULL AUTO_INCREMENT,
    TabName VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (TabId)
);

CREATE TABLE TaxTypes (
    TaxTypeId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (TaxTypeId)
);

CREATE TABLE TestResults (
    TestResultId INT NOT NULL AUTO_INCREMENT,
    TestNameId INT NOT NULL DEFAULT 0,
    SubTestNameId INT NOT NULL DEFAULT 0,
    NumericalResult DOUBLE NOT NULL DEFAULT 0,
    Unit VARCHAR(50) NULL DEFAULT '',
    InRange TINYINT(1) NOT NULL DEFAULT 0,
    TextResult TEXT NULL,
    ReferenceRange VARCHAR(100) NULL DEFAULT '',
    Comment TEXT NULL,
    LabResultId INT NOT NULL DEFAULT 0,
    TestDate DATETIME NULL,
    TestNameId2 INT NOT NULL DEFAULT 0,
    UnitOfMeasureId INT NOT NULL DEFAULT 0,
    AbnormalFlagId INT NOT NULL DEFAULT 0,
    AbnormalFlagsText VARCHAR(100) NULL DEFAULT '',
    ResultStatusId INT NOT NULL DEFAULT 0,
    LoincNum VARCHAR(50) NULL DEFAULT '',
    LoincDescription VARCHAR(255) NULL DEFAULT '',
    PanelLoincNum VARCHAR(50) NULL DEFAULT '',
    PanelLoincCommonName VARCHAR(255) NULL DEFAULT '',
    `Order` VARCHAR(100) NULL DEFAULT '',
    Guid VARCHAR(64) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (TestResultId)
);

CREATE TABLE Triggers (
    Id INT NOT NULL AUTO_INCREMENT,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Type INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    PatientChargeId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE UserApptViewConfiguration (
    UserId INT NOT NULL,
    showPatientName TINYINT(1) NOT NULL DEFAULT 0,
    showFacility TINYINT(1) NOT NULL DEFAULT 0,
    showReason TINYINT(1) NOT NULL DEFAULT 0,
    showComments TINYINT(1) NOT NULL DEFAULT 0,
    showOfficeReason TINYINT(1) NOT NULL DEFAULT 0,
    showOfficeFacility TINYINT(1) NOT NULL DEFAULT 0,
    showOfficeComments TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (UserId)
);

CREATE TABLE UserRoles (
    UserId INT NOT NULL,
    RoleId INT NOT NULL,
    PRIMARY KEY (UserId, RoleId)
);

CREATE TABLE Users (
    UserId INT NOT NULL AUTO_INCREMENT,
    Username VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PasswordHash VARCHAR(255) NULL DEFAULT '',
    HasCognito TINYINT(1) NOT NULL DEFAULT 0,
    HasUserRegistration TINYINT(1) NOT NULL DEFAULT 0,
    Email VARCHAR(100) NULL DEFAULT '',
    HasEmailSending TINYINT(1) NOT NULL DEFAULT 0,
    FirstName VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    UseEmailAsOutgoingEmail TINYINT(1) NOT NULL DEFAULT 0,
    SMTPUser VARCHAR(100) NULL DEFAULT '',
    SMTPPassword VARCHAR(255) NULL DEFAULT '',
    EmailServerId INT NOT NULL DEFAULT 0,
    CultureId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (UserId)
);

-- The practice-local version row the installed-version fallback reads (Versions.GetJaltaLio).
-- The SQL names two different tables Versions: this one (SELECT * FROM versions, column
-- JaltaLio) and the version names of the practices database ({PracticesPrefix}Versions).
CREATE TABLE Versions (
    Id INT NOT NULL AUTO_INCREMENT,
    JaltaLio VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- What the data points that fill a patient's document template read (DataPoints.GetByPatientIdAndOthers2,
-- e.g. a lab report of record): the chart, prescription and order tables it names, with the columns its SQL reads.

CREATE TABLE ClinicalImmunizations (
    cimmunizationid INT NOT NULL AUTO_INCREMENT,
    fecha1 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    fecha2 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    fecha3 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    VaccineId INT NOT NULL DEFAULT 0,
    VaccineStartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    AdministeredAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    AdministeredUnit VARCHAR(100) NULL DEFAULT '',
    VaccineLotNumber VARCHAR(100) NULL DEFAULT '',
    ManufacturerName VARCHAR(100) NULL DEFAULT '',
    ManufacturerCode VARCHAR(100) NULL DEFAULT '',
    Active TINYINT(1) NOT NULL DEFAULT 0,
    OrderDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    OrderProviderId INT NOT NULL DEFAULT 0,
    AdministeredStatus VARCHAR(100) NULL DEFAULT '',
    AdministeredRouteId INT NOT NULL DEFAULT 0,
    AdministeredSiteId INT NOT NULL DEFAULT 0,
    AdministeredProviderId INT NOT NULL DEFAULT 0,
    RegistryStatusId INT NOT NULL DEFAULT 0,
    RegistryPublicityCodeId INT NOT NULL DEFAULT 0,
    RegistryProtection VARCHAR(100) NULL DEFAULT '',
    FundingProgramCategoryId INT NOT NULL DEFAULT 0,
    RefusalReasonId INT NOT NULL DEFAULT 0,
    EnteredById INT NOT NULL DEFAULT 0,
    ExpirationDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ManufacturerId INT NOT NULL DEFAULT 0,
    RegistryStatusEffectiveDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PublicityCodeEffectiveDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ProtectionEffectiveDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    VaccineStatementId_1 INT NOT NULL DEFAULT 0,
    PublishedDate_1 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PresentedDate_1 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    VaccineStatementId_2 INT NOT NULL DEFAULT 0,
    PublishedDate_2 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PresentedDate_2 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    VaccineStatementId_3 INT NOT NULL DEFAULT 0,
    PublishedDate_3 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PresentedDate_3 DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    immunizationid INT NOT NULL DEFAULT 0,
    PRIMARY KEY (cimmunizationid)
);

CREATE TABLE immunizations (
    immunizationid INT NOT NULL AUTO_INCREMENT,
    immunization VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (immunizationid)
);

CREATE TABLE ClinicalSurgeries (
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    SurgeryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Reason TEXT NULL
);

CREATE TABLE PatientPreCertifications (
    patientprecertificationid INT NOT NULL AUTO_INCREMENT,
    precertificationname VARCHAR(100) NULL DEFAULT '',
    precertificationdate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    certstatus VARCHAR(100) NULL DEFAULT '',
    procfacilityid INT NOT NULL DEFAULT 0,
    inpatient TINYINT(1) NOT NULL DEFAULT 0,
    obs23hrs TINYINT(1) NOT NULL DEFAULT 0,
    outpatient TINYINT(1) NOT NULL DEFAULT 0,
    InsuranceId INT NOT NULL DEFAULT 0,
    phonenumber VARCHAR(100) NULL DEFAULT '',
    reason TEXT NULL,
    lengthtime VARCHAR(100) NULL DEFAULT '',
    previousattempts TEXT NULL,
    comments TEXT NULL,
    diagcode1 VARCHAR(100) NULL DEFAULT '',
    diagcode2 VARCHAR(100) NULL DEFAULT '',
    diagcode3 VARCHAR(100) NULL DEFAULT '',
    diagcode4 VARCHAR(100) NULL DEFAULT '',
    diagcode5 VARCHAR(100) NULL DEFAULT '',
    diagcode6 VARCHAR(100) NULL DEFAULT '',
    diagcode7 VARCHAR(100) NULL DEFAULT '',
    diagcode8 VARCHAR(100) NULL DEFAULT '',
    EnsAccountID INT NOT NULL DEFAULT 0,
    InsuranceID2 INT NOT NULL DEFAULT 0,
    PlaceOfServiceID INT NOT NULL DEFAULT 0,
    InsuranceID1 INT NOT NULL DEFAULT 0,
    ProcProviderID INT NOT NULL DEFAULT 0,
    CertificationTypeCode VARCHAR(100) NULL DEFAULT '',
    ReleaseInfoCode VARCHAR(100) NULL DEFAULT '',
    Authorization VARCHAR(100) NULL DEFAULT '',
    PatientTreatmentPlanid INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (patientprecertificationid)
);

CREATE TABLE patientprecertificationprocedures (
    proccode VARCHAR(100) NULL DEFAULT '',
    patientprecertificationid INT NOT NULL DEFAULT 0,
    description TEXT NULL
);

CREATE TABLE ClinicalSocialHistory (
    clinicalsocialhistoryid INT NOT NULL AUTO_INCREMENT,
    socialhistorydescriptionid INT NOT NULL DEFAULT 0,
    smokingstatusid INT NOT NULL DEFAULT 0,
    myjaltalioid INT NOT NULL DEFAULT 0,
    comments TEXT NULL,
    entrydate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    patientid INT NOT NULL DEFAULT 0,
    deleteduserid INT NOT NULL DEFAULT 0,
    PRIMARY KEY (clinicalsocialhistoryid)
);

CREATE TABLE socialhistorydescriptions (
    socialhistorydescriptionid INT NOT NULL AUTO_INCREMENT,
    label TEXT NULL,
    PRIMARY KEY (socialhistorydescriptionid)
);

CREATE TABLE smokingstatus (
    smokingstatusid INT NOT NULL AUTO_INCREMENT,
    Snomed VARCHAR(100) NULL DEFAULT '',
    recode VARCHAR(100) NULL DEFAULT '',
    label TEXT NULL,
    PRIMARY KEY (smokingstatusid)
);

CREATE TABLE ClinicalFamilyHistory (
    clinicalfamilyhistoryid INT NOT NULL AUTO_INCREMENT,
    entrydate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    relationship VARCHAR(100) NULL DEFAULT '',
    comments TEXT NULL,
    familyhistorydescriptionID INT NOT NULL DEFAULT 0,
    patientid INT NOT NULL DEFAULT 0,
    deleteduserid INT NOT NULL DEFAULT 0,
    PRIMARY KEY (clinicalfamilyhistoryid)
);

CREATE TABLE familyhistorydescription (
    familyhistorydescriptionID INT NOT NULL AUTO_INCREMENT,
    label TEXT NULL,
    PRIMARY KEY (familyhistorydescriptionID)
);

CREATE TABLE ClinicalChiefComplaints (
    CChiefComplaintId INT NOT NULL AUTO_INCREMENT,
    PathologyDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    pathologycomments TEXT NULL,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PathologyTypeId INT NOT NULL DEFAULT 0,
    PathologySiteId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Comments TEXT NULL,
    ChiefComplaintId INT NOT NULL DEFAULT 0,
    chiefcomplaintsizeid INT NOT NULL DEFAULT 0,
    chiefcomplaintlocationid INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CChiefComplaintId)
);

CREATE TABLE PathologySites (
    PathologySiteId INT NOT NULL AUTO_INCREMENT,
    PathologySite VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (PathologySiteId)
);

CREATE TABLE PathologyTypes (
    PathologyTypeId INT NOT NULL AUTO_INCREMENT,
    PathologyType VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (PathologyTypeId)
);

CREATE TABLE ChiefComplaints (
    ChiefComplaintId INT NOT NULL AUTO_INCREMENT,
    Complaint TEXT NULL,
    PRIMARY KEY (ChiefComplaintId)
);

CREATE TABLE chiefcomplaintsize (
    chiefcomplaintsizeid INT NOT NULL AUTO_INCREMENT,
    size VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (chiefcomplaintsizeid)
);

CREATE TABLE chiefcomplaintlocation (
    chiefcomplaintlocationid INT NOT NULL AUTO_INCREMENT,
    location VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (chiefcomplaintlocationid)
);

CREATE TABLE Recipients (
    RecipientId INT NOT NULL AUTO_INCREMENT,
    RecipientOrganization VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (RecipientId)
);

CREATE TABLE ClinicalInjectables (
    CInjectableId INT NOT NULL AUTO_INCREMENT,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Injectable VARCHAR(100) NULL DEFAULT '',
    TotalUnits DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CInjectableId)
);

CREATE TABLE ClinicalInjectionSites (
    Site VARCHAR(100) NULL DEFAULT '',
    Units DECIMAL(12,2) NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    PatientId INT NOT NULL DEFAULT 0,
    CInjectableId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    CInjectableLotId INT NOT NULL DEFAULT 0
);

CREATE TABLE ClinicalInjectableLots (
    CInjectableLotId INT NOT NULL AUTO_INCREMENT,
    LotNumber VARCHAR(100) NULL DEFAULT '',
    ExpirationDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Dilution VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (CInjectableLotId)
);

CREATE TABLE ClinicalLaserTreatments (
    CLaserTreatmentId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CLaserTreatmentId)
);

CREATE TABLE ClinicalLaserTreatmentAreas (
    PatientId INT NOT NULL DEFAULT 0,
    CLaserTreatmentId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    Area VARCHAR(100) NULL DEFAULT '',
    TreatmentNumber INT NOT NULL DEFAULT 0
);

CREATE TABLE ClinicalLipoMeasurements (
    CLipoMeasurementId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    PreOp TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CLipoMeasurementId)
);

CREATE TABLE ClinicalTEFillVolumeRecords (
    ctissueexpanderid INT NOT NULL DEFAULT 0,
    entrydate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ccfillvolume DECIMAL(12,2) NOT NULL DEFAULT 0,
    cumulativefillvolume DECIMAL(12,2) NOT NULL DEFAULT 0,
    comments TEXT NULL,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0
);

CREATE TABLE ClinicalTissueExpanders (
    CTissueExpanderId INT NOT NULL AUTO_INCREMENT,
    side VARCHAR(100) NULL DEFAULT '',
    product VARCHAR(100) NULL DEFAULT '',
    style VARCHAR(100) NULL DEFAULT '',
    size VARCHAR(100) NULL DEFAULT '',
    serialnumber VARCHAR(100) NULL DEFAULT '',
    Manufacturer VARCHAR(100) NULL DEFAULT '',
    catalognumber VARCHAR(100) NULL DEFAULT '',
    lotnumber VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CTissueExpanderId)
);

CREATE TABLE ClinicalImplants (
    CImplantId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Side VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CImplantId)
);

CREATE TABLE ClinicalMassages (
    CMassageId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CMassageId)
);

CREATE TABLE ClinicalFacials (
    CFacialId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CFacialId)
);

CREATE TABLE ClinicalMicroderms (
    CMicrodermId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CMicrodermId)
);

CREATE TABLE ClinicalPeels (
    CPeelId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CPeelId)
);

CREATE TABLE ClinicalWaxings (
    CWaxingId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (CWaxingId)
);

CREATE TABLE Prescriptions (
    PrescriptionId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    PrescriberId INT NOT NULL DEFAULT 0,
    StaffId INT NOT NULL DEFAULT 0,
    PrescriberLocationId INT NOT NULL DEFAULT 0,
    PrescribedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Allergies TEXT NULL,
    Comments TEXT NULL,
    PRIMARY KEY (PrescriptionId)
);

CREATE TABLE PrescriptionDetails (
    PharmacyGuId VARCHAR(64) NULL DEFAULT '',
    PrescriptionId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    Provider VARCHAR(100) NULL DEFAULT '',
    ProviderID INT NOT NULL DEFAULT 0
);

CREATE TABLE Prescribers (
    PrescriberId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (PrescriberId)
);

CREATE TABLE Staff (
    StaffId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (StaffId)
);

CREATE TABLE Orders (
    orderid INT NOT NULL AUTO_INCREMENT,
    patientid INT NOT NULL DEFAULT 0,
    ordertemplateid INT NOT NULL DEFAULT 0,
    orderdate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    providerid INT NOT NULL DEFAULT 0,
    locname VARCHAR(100) NULL DEFAULT '',
    city VARCHAR(100) NULL DEFAULT '',
    loclocation VARCHAR(100) NULL DEFAULT '',
    address VARCHAR(100) NULL DEFAULT '',
    phone VARCHAR(100) NULL DEFAULT '',
    fax VARCHAR(100) NULL DEFAULT '',
    comments TEXT NULL,
    faxjobid INT NOT NULL DEFAULT 0,
    userid INT NOT NULL DEFAULT 0,
    BillType VARCHAR(100) NULL DEFAULT '',
    Timing VARCHAR(100) NULL DEFAULT '',
    SentTo VARCHAR(100) NULL DEFAULT '',
    SpecimensNumber INT NOT NULL DEFAULT 0,
    hl7File TEXT NULL,
    hl7MessageControlId VARCHAR(100) NULL DEFAULT '',
    ReferringProviderId INT NOT NULL DEFAULT 0,
    CollectionDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ICD9code VARCHAR(100) NULL DEFAULT '',
    PatientInsuranceId1 INT NOT NULL DEFAULT 0,
    PatientInsuranceId2 INT NOT NULL DEFAULT 0,
    IncludeInsuranceCardCopy TINYINT(1) NOT NULL DEFAULT 0,
    SpecimenForId INT NOT NULL DEFAULT 0,
    SpecimenForOther VARCHAR(100) NULL DEFAULT '',
    ClinicalData TEXT NULL,
    HospitalPatientStatus VARCHAR(100) NULL DEFAULT '',
    HistologyClinicalPhotoAttached TINYINT(1) NOT NULL DEFAULT 0,
    HistologySite VARCHAR(100) NULL DEFAULT '',
    MicrobiologyAerobicBacterial TINYINT(1) NOT NULL DEFAULT 0,
    MicrobiologyFungus TINYINT(1) NOT NULL DEFAULT 0,
    MicrobiologyViral TINYINT(1) NOT NULL DEFAULT 0,
    MicrobiologyOther VARCHAR(100) NULL DEFAULT '',
    Interface VARCHAR(100) NULL DEFAULT '',
    SecondaryInsuranceInformationAttached TINYINT(1) NOT NULL DEFAULT 0,
    ServiceFacility VARCHAR(100) NULL DEFAULT '',
    Requisition VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (orderid)
);

CREATE TABLE OrderDiagnoses (
    OrderId INT NOT NULL DEFAULT 0
);

CREATE TABLE OrderServices (
    OrderId INT NOT NULL DEFAULT 0
);

CREATE TABLE OrderHistology (
    OrderId INT NOT NULL DEFAULT 0
);

CREATE TABLE PatientPermAddress (
    PatientId INT NOT NULL,
    PRIMARY KEY (PatientId)
);

CREATE TABLE ClinicalVitaminsSupplements (
    PatientId INT NOT NULL DEFAULT 0,
    Active TINYINT(1) NOT NULL DEFAULT 0,
    Description TEXT NULL,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00'
);

-- Views the billing and report SQL joins. Provider and facility of a bill line: the provider of
-- the bill and the income facility of the line.
CREATE VIEW vPatientChargeDetailProcedureAndFacility AS
    SELECT PatientChargeDetail.PatientChargeDetailId, PatientBills.ProviderId, PatientChargeDetail.IncomeFacilityId AS ServiceFacilityId
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0);

-- Tax settings of a bill line: no tax types and no rates are kept in this schema, so every line
-- comes out untaxed.
CREATE VIEW vPatientChargeDetailTaxes AS
    SELECT PatientChargeDetailId, 0 AS TaxType1, 0 AS TaxType2, 0 AS TaxType1YesNo, 0 AS TaxType2YesNo, 0 AS TaxYesNo,
        0 AS TaxType1Rate, 0 AS TaxType2Rate, 0 AS TaxRate
    FROM PatientChargeDetail;

-- Description of a sales package line: the name of the procedure or product it sells.
CREATE VIEW vSalesPackageDetailDescriptions AS
    SELECT SalesPackageDetails.SalesPackageDetailId, COALESCE(Procedures.Name, Products.ProductName, '') AS Description
    FROM SalesPackageDetails
    LEFT JOIN Procedures ON (Procedures.ProcedureId = SalesPackageDetails.ProcedureProductId)
    LEFT JOIN Products ON (Products.ProductId = SalesPackageDetails.ProcedureProductId);

-- DataSetCaching.Update adds a data set name only by copying a row of the table itself, so the
-- table starts with the row of its own name.
INSERT INTO DataSetCaching (DataSetName, LastModified) VALUES ('DataSetCaching', NOW());

-- The practice's culture (phone numbers are checked by its country code), the one settings row
-- (GlobalSettings is read WHERE GlobalSettingsId = 1) and the user admin
-- that ChangeTo(practice) signs in by default, whose PasswordHash is empty until
-- Users.UpdatePassword sets one.
INSERT INTO Cultures (CultureId, Code) VALUES (1, 'en-US');
INSERT INTO GlobalSettings (GlobalSettingsId, CultureId) VALUES (1, 1);
INSERT INTO Users (UserId, Username, FirstName, LastName) VALUES (1, 'admin', 'Admin', '');

-- Document types that documents are filed under: scanned PDFs, pictures (texted ones too), mails,
-- lab reports (PDF).
INSERT INTO DocumentTypes (DocumentTypeId, DocumentTypeName, Extension) VALUES (1, 'PDF Document', 'pdf'), (2, 'JPEG Image', 'jpg'), (3, 'Email', 'eml'), (4, 'Lab Results', 'pdf');
