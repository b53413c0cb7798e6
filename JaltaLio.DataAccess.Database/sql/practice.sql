-- A practice database: what the sign-in, patient, scheduling, chart, billing, setup and report
-- code of JaltaLio.DataAccess.Database reads and writes in it. The database is named after the practice: with the
-- connection string base Database=jaltalio_{practice} the practice demo lives in
-- jaltalio_demo. Load it into an empty database. Ids that the code takes back from an insert
-- are AUTO_INCREMENT, and a table whose rows hang 1:1 on a patient or user is keyed by that id.
-- The tables and columns are the ones the SQL of that code names, typed by the values the code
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
    UserId INT NOT NULL DEFAULT 0,
    LastSyncedDate DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE ApptResources (
    ApptResourceId INT NOT NULL AUTO_INCREMENT,
    ResourceName VARCHAR(100) NULL DEFAULT '',
    ResourceDesc VARCHAR(255) NULL DEFAULT '',
    ResourceType INT NOT NULL DEFAULT 0,
    ExternalId VARCHAR(100) NULL DEFAULT '',
    EmailAddress VARCHAR(100) NULL DEFAULT '',
    ResourceColor VARCHAR(30) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    OrderNum INT NOT NULL DEFAULT 0,
    ApptBackground VARCHAR(30) NULL DEFAULT '',
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    ScheduleId INT NOT NULL DEFAULT 0,
    SyncToMyApptNow TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ApptResourceId)
);

CREATE TABLE BatchChecks (
    BatchCheckId INT NOT NULL AUTO_INCREMENT,
    InsurancePlanId INT NOT NULL DEFAULT 0,
    CheckDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CheckAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    CheckNumber VARCHAR(100) NULL DEFAULT '',
    AppliedAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    RemainingAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (BatchCheckId)
);

CREATE TABLE BatchMessageDetails (
    BatchMessageDetailId INT NOT NULL AUTO_INCREMENT,
    BatchMessageId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    Completed TINYINT(1) NOT NULL DEFAULT 0,
    Error TINYINT(1) NOT NULL DEFAULT 0,
    Attempts INT NOT NULL DEFAULT 0,
    DatePerformed DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ErrorDetail TEXT NULL,
    PRIMARY KEY (BatchMessageDetailId)
);

CREATE TABLE BatchMessages (
    BatchMessageId INT NOT NULL AUTO_INCREMENT,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreateUserId INT NOT NULL DEFAULT 0,
    Subject VARCHAR(255) NULL DEFAULT '',
    DocumentTemplateId INT NOT NULL DEFAULT 0,
    DocumentTemplateName VARCHAR(100) NULL DEFAULT '',
    Type TINYINT(1) NOT NULL DEFAULT 0,
    Status VARCHAR(20) NULL DEFAULT '',
    CancelUserId INT NOT NULL DEFAULT 0,
    Message LONGBLOB NULL,
    StorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (BatchMessageId)
);

-- The Booker merchant's employees imported, each with the appointment resource it books.
CREATE TABLE BookerEmployees (
    Id INT NOT NULL AUTO_INCREMENT,
    EmployeeId INT NOT NULL DEFAULT 0,
    EmployeeFirstName VARCHAR(100) NULL DEFAULT '',
    EmployeeLastName VARCHAR(100) NULL DEFAULT '',
    ApptResourceId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- The Booker merchant's locations imported, each with the practice location it is.
CREATE TABLE BookerLocations (
    Id INT NOT NULL AUTO_INCREMENT,
    LocationId INT NOT NULL DEFAULT 0,
    LocationName VARCHAR(100) NULL DEFAULT '',
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- How far the import of a Booker location has come, one row per location and kind of records.
CREATE TABLE BookerSync (
    Id INT NOT NULL AUTO_INCREMENT,
    LocationId INT NOT NULL DEFAULT 0,
    `Type` INT NOT NULL DEFAULT 0,
    FromDate DATETIME NULL,
    ToDate DATETIME NULL,
    PageNumber INT NOT NULL DEFAULT 0,
    PageSize INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- The Booker merchant's treatments imported, each with the appointment type it is.
CREATE TABLE BookerTreatments (
    Id INT NOT NULL AUTO_INCREMENT,
    TreatmentId INT NOT NULL DEFAULT 0,
    TreatmentCategoryName VARCHAR(100) NULL DEFAULT '',
    TreatmentSubCategoryName VARCHAR(100) NULL DEFAULT '',
    TreatmentName VARCHAR(100) NULL DEFAULT '',
    ApptTypeId INT NOT NULL DEFAULT 0,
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
    Description VARCHAR(255) NULL DEFAULT '',
    DM1 VARCHAR(10) NULL DEFAULT '',
    DM2 VARCHAR(10) NULL DEFAULT '',
    DM3 VARCHAR(10) NULL DEFAULT '',
    DM4 VARCHAR(10) NULL DEFAULT '',
    ProcName VARCHAR(255) NULL DEFAULT '',
    LaymanTerms TEXT NULL,
    ConsentFormsId VARCHAR(100) NULL DEFAULT '',
    ExpectHours DECIMAL(12,2) NOT NULL DEFAULT 0,
    GLCode VARCHAR(50) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    InternalUse TINYINT(1) NOT NULL DEFAULT 0,
    NDCCode VARCHAR(50) NULL DEFAULT '',
    UnitOfMeasureId INT NOT NULL DEFAULT 0,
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

CREATE TABLE BirthdayEmails (
    Id INT NOT NULL,
    TimePriorToSendType INT NOT NULL DEFAULT 0,
    TimePriorToSendValue INT NOT NULL DEFAULT 0,
    FemaleTemplateId INT NOT NULL DEFAULT 0,
    MaleTemplateId INT NOT NULL DEFAULT 0,
    EmailSubject VARCHAR(255) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE BirthdayEmailsSent (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    BirthdayYear INT NOT NULL DEFAULT 0,
    DateTimeSent DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ClinicalDocumentId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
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

CREATE TABLE CashDrawer (
    CashDrawerId INT NOT NULL AUTO_INCREMENT,
    CashDrawerOpenDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CashDrawerCloseDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CashDrawerDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    OpenBalance DECIMAL(12,2) NOT NULL DEFAULT 0,
    RunningBalance DECIMAL(12,2) NOT NULL DEFAULT 0,
    CloseBalance DECIMAL(12,2) NOT NULL DEFAULT 0,
    AdjustmentAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    OpenUserId INT NOT NULL DEFAULT 0,
    ClosedUserId INT NOT NULL DEFAULT 0,
    Status INT NOT NULL DEFAULT 0,
    MachineName VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (CashDrawerId)
);

-- The search rows of a rule: SearchField 1 is the age, CompareType 0 =, 1 >, 2 <, 3 >=, 4 <=, 5 and up between.
CREATE TABLE CDSRuleDetails (
    CDSRuleDetailId INT NOT NULL AUTO_INCREMENT,
    CDSRuleId INT NOT NULL DEFAULT 0,
    OpenParen INT NOT NULL DEFAULT 0,
    SearchField INT NOT NULL DEFAULT 0,
    CompareType INT NOT NULL DEFAULT 0,
    RangeField1String VARCHAR(100) NULL DEFAULT '',
    RangeField1String2 VARCHAR(100) NULL DEFAULT '',
    RangeField2String VARCHAR(100) NULL DEFAULT '',
    RangeField2String2 VARCHAR(100) NULL DEFAULT '',
    CloseParen INT NOT NULL DEFAULT 0,
    AndOr INT NOT NULL DEFAULT 0,
    SearchOrder INT NOT NULL DEFAULT 0,
    SearchNameId INT NOT NULL DEFAULT 0,
    diagCodeIcdVersion INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CDSRuleDetailId)
);

-- Clinical decision support rules; a rule matches a patient when the search rows of its details all hold.
CREATE TABLE CDSRules (
    CDSRuleId INT NOT NULL AUTO_INCREMENT,
    RuleName VARCHAR(100) NULL DEFAULT '',
    PopupText TEXT NULL,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (CDSRuleId)
);

CREATE TABLE ClaimBatch (
    ClaimBatchId INT NOT NULL AUTO_INCREMENT,
    CreationDate DATETIME NULL,
    BatchNumber VARCHAR(20) NULL DEFAULT '',
    LastTouched DATETIME NULL,
    PRIMARY KEY (ClaimBatchId)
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

-- A patient's care plan: a goal and its instructions (Instruccions, as the SQL spells it).
CREATE TABLE ClinicalCarePlans (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Goal TEXT NULL,
    Instruccions TEXT NULL,
    SNOMED VARCHAR(100) NULL DEFAULT '',
    CreateUserId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE ClinicalCognitiveFunctioningStatus (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    NoImpairment TINYINT(1) NOT NULL DEFAULT 0,
    Seeing VARCHAR(100) NULL DEFAULT '',
    Hearing VARCHAR(100) NULL DEFAULT '',
    Walking VARCHAR(100) NULL DEFAULT '',
    Remembering VARCHAR(100) NULL DEFAULT '',
    SelfCare VARCHAR(100) NULL DEFAULT '',
    Communicating VARCHAR(100) NULL DEFAULT '',
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (Id)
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
    IsDefault TINYINT(1) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    HealthStatusId INT NOT NULL DEFAULT 0,
    diagCodeIcdVersion INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CDiagnosisId)
);

CREATE TABLE ClinicalDiagTestsPending (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Loinc VARCHAR(100) NULL DEFAULT '',
    Description TEXT NULL,
    CreateUserId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (Id)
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
    Header TEXT NULL,
    Pages INT NOT NULL DEFAULT 0,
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

CREATE TABLE ClinicalFutureScheduledTests (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    TestName VARCHAR(100) NULL DEFAULT '',
    Snomed VARCHAR(100) NULL DEFAULT '',
    Loinc VARCHAR(100) NULL DEFAULT '',
    Cpt VARCHAR(100) NULL DEFAULT '',
    CreateUserId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE ClinicalHospitalizations (
    CHospitalizationId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CHospitalizationId)
);

CREATE TABLE ClinicalInstructions (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ClinicalInstruccion TEXT NULL,
    CreateUserId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (Id)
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
    Guid VARCHAR(100) NULL DEFAULT '',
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
    Type VARCHAR(100) NULL DEFAULT '',
    MultiSiteCare TINYINT(1) NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    ZipCode VARCHAR(100) NULL DEFAULT '',
    Other VARCHAR(100) NULL DEFAULT '',
    Phone VARCHAR(100) NULL DEFAULT '',
    Fax VARCHAR(100) NULL DEFAULT '',
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Reason TEXT NULL,
    Comment TEXT NULL,
    ExternalId INT NOT NULL DEFAULT 0,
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
    GSPreOpDays INT NOT NULL DEFAULT 0,
    GSPostOpDays INT NOT NULL DEFAULT 0,
    Icd9Cm_Code VARCHAR(100) NULL DEFAULT '',
    Comments TEXT NULL,
    IsDefault TINYINT(1) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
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
    UserId INT NOT NULL DEFAULT 0,
    IncomeUserId INT NOT NULL DEFAULT 0,
    SellerUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CProductId)
);

CREATE TABLE ClinicalReferralsOtherProviders (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ReferredTo VARCHAR(100) NULL DEFAULT '',
    Phone VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    Zip VARCHAR(100) NULL DEFAULT '',
    Reason TEXT NULL,
    CreateUserId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (Id)
);

-- Clinical reminders; the patients a reminder is for are those its details' search rows match.
CREATE TABLE ClinicalReminders (
    ClinicalReminderId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    Summary TEXT NULL,
    UserId INT NOT NULL DEFAULT 0,
    RemindedTime INT NOT NULL DEFAULT 0,
    RemindedInterval INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ComplianceDashboard TINYINT(1) NOT NULL DEFAULT 0,
    AddDateTime INT NOT NULL DEFAULT 0,
    AddDateInterval INT NOT NULL DEFAULT 0,
    RequirePreviousAppt TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ClinicalReminderId)
);

CREATE TABLE ClinicalRemindersDetails (
    ClinicalRemindersDetailId INT NOT NULL AUTO_INCREMENT,
    ClinicalReminderId INT NOT NULL DEFAULT 0,
    OpenParen INT NOT NULL DEFAULT 0,
    SearchField INT NOT NULL DEFAULT 0,
    CompareType INT NOT NULL DEFAULT 0,
    RangeField1String VARCHAR(100) NULL DEFAULT '',
    RangeField1String2 VARCHAR(100) NULL DEFAULT '',
    RangeField2String VARCHAR(100) NULL DEFAULT '',
    RangeField2String2 VARCHAR(100) NULL DEFAULT '',
    CloseParen INT NOT NULL DEFAULT 0,
    AndOr INT NOT NULL DEFAULT 0,
    SearchOrder INT NOT NULL DEFAULT 0,
    SearchNameId INT NOT NULL DEFAULT 0,
    diagCodeIcdVersion INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ClinicalRemindersDetailId)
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

-- The medical coding service the practice looks codes up in (one row, Id 1): its address (ending in a slash), user and password.
CREATE TABLE ConfigOptumCodeService (
    Id INT NOT NULL,
    Url VARCHAR(255) NULL DEFAULT '',
    User VARCHAR(100) NULL DEFAULT '',
    Password VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE ConfigRamp (
    Id INT NOT NULL,
    TreatmentPlanId INT NOT NULL DEFAULT 0,
    UseDefaultPathway TINYINT(1) NOT NULL DEFAULT 0,
    CheckInTemplatePackageId INT NOT NULL DEFAULT 0,
    EmailTemplateId INT NOT NULL DEFAULT 0,
    UseProcedureOfInterests TINYINT(1) NOT NULL DEFAULT 0,
    TextTemplate TEXT NULL,
    LastSynced DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (Id)
);

-- The online booking settings row: when the booking service last took the practice's catalogs.
-- The online booking settings (row 1); without a row the booking buffer is 0 hours.
CREATE TABLE ConfigMyAppointmentNOW (
    Id INT NOT NULL,
    DaysOfTheWeek INT NOT NULL DEFAULT 0,
    TimesOfDay INT NOT NULL DEFAULT 0,
    LastSynched DATETIME NULL,
    ScheduleBufferInHours INT NOT NULL DEFAULT 0,
    OnlineBookingLastSynched DATETIME NULL,
    PRIMARY KEY (Id)
);

-- The attest and enable flags of a compliance dashboard item, for the providers and facilities it was shown for.
CREATE TABLE ComplianceDashboard (
    ComplianceDashboardId INT NOT NULL AUTO_INCREMENT,
    Item INT NOT NULL DEFAULT 0,
    Attest TINYINT(1) NOT NULL DEFAULT 0,
    Enable TINYINT(1) NOT NULL DEFAULT 0,
    Providers VARCHAR(100) NULL DEFAULT '',
    ServiceFacilities VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ComplianceDashboardId)
);

CREATE TABLE Coordinators (
    CoordinatorId INT NOT NULL AUTO_INCREMENT,
    UserId INT NOT NULL DEFAULT 0,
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

-- The database scripts run on the practice database (an upgrade runs those after the last one named DIS...).
CREATE TABLE DBScripts (
    EntryId INT NOT NULL AUTO_INCREMENT,
    ScriptName VARCHAR(255) NOT NULL DEFAULT '',
    DateExecuted DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Deleted INT NOT NULL DEFAULT 0,
    PRIMARY KEY (EntryId)
);

-- Document headers, templates, images, pivot tables and reports kept their content in the database before the
-- storage held it: an upgrade moves what is left into the storage.
CREATE TABLE DocumentHeaders (
    DocumentHeaderId INT NOT NULL AUTO_INCREMENT,
    Header TEXT NULL,
    PRIMARY KEY (DocumentHeaderId)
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
    UploadedToMyJaltaLio TINYINT(1) NOT NULL DEFAULT 0,
    LastUploadToMyJaltaLio DATETIME NULL,
    SyncToMyPN TINYINT(1) NOT NULL DEFAULT 0,
    SyncToMyPNRequired TINYINT(1) NOT NULL DEFAULT 0,
    TemplateRtf LONGTEXT NULL,
    FileName VARCHAR(255) NULL DEFAULT '',
    Annotation TEXT NULL,
    TemplatePdf LONGBLOB NULL,
    PRIMARY KEY (DocumentTemplateId)
);

-- Extension (with or without its dot) is the extension a document of the type is stored with.
CREATE TABLE DocumentTypes (
    DocumentTypeId INT NOT NULL AUTO_INCREMENT,
    DocumentTypeName VARCHAR(100) NULL DEFAULT '',
    Extension VARCHAR(20) NULL DEFAULT '',
    DocumentStorageLocationId INT NOT NULL DEFAULT 0,
    MetaDataStorageLocationId INT NOT NULL DEFAULT 0,
    DocumentType INT NOT NULL DEFAULT 0,
    OpenInExternalApp TINYINT(1) NOT NULL DEFAULT 0,
    AutoPreview TINYINT(1) NOT NULL DEFAULT 0,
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

CREATE TABLE EnsAccounts (
    EnsAccountId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    Organization VARCHAR(100) NULL DEFAULT '',
    Username VARCHAR(100) NULL DEFAULT '',
    Password VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Company VARCHAR(100) NULL DEFAULT '',
    ContactName VARCHAR(100) NULL DEFAULT '',
    Phone VARCHAR(50) NULL DEFAULT '',
    Ext VARCHAR(20) NULL DEFAULT '',
    Fax VARCHAR(50) NULL DEFAULT '',
    Email VARCHAR(100) NULL DEFAULT '',
    ElectronicDataInterchange VARCHAR(100) NULL DEFAULT '',
    ContactMethod INT NOT NULL DEFAULT 0,
    UsageIndicator INT NOT NULL DEFAULT 0,
    EntityType INT NOT NULL DEFAULT 0,
    EntityProviderId INT NOT NULL DEFAULT 0,
    EntityFacilityId INT NOT NULL DEFAULT 0,
    BillingNPI VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (EnsAccountId)
);

CREATE TABLE Ethnics (
    EthnicId INT NOT NULL AUTO_INCREMENT,
    Description VARCHAR(100) NULL DEFAULT '',
    EthnicValue VARCHAR(100) NULL DEFAULT '',
    DescriptionCompass VARCHAR(100) NULL DEFAULT '',
    EthnicValueCompass VARCHAR(100) NULL DEFAULT '',
    DescriptionPelraTo VARCHAR(100) NULL DEFAULT '',
    EthnicValuePelraTo VARCHAR(100) NULL DEFAULT '',
    CompassCode VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (EthnicId)
);

CREATE TABLE EventType (
    TeleHealth TINYINT(1) NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    EventTypeId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(20) NULL DEFAULT '',
    DefaultDuration INT NOT NULL DEFAULT 0,
    DefaultNote TEXT NULL,
    Timeless TINYINT(1) NOT NULL DEFAULT 0,
    ConflictWithCallCoverage TINYINT(1) NOT NULL DEFAULT 0,
    BackgroundColor VARCHAR(30) NULL DEFAULT '',
    TextColor VARCHAR(30) NULL DEFAULT '',
    TreatmentPlanId INT NOT NULL DEFAULT 0,
    CreationTriggerId INT NOT NULL DEFAULT 0,
    CheckInTriggerId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Surgery TINYINT(1) NOT NULL DEFAULT 0,
    Consult TINYINT(1) NOT NULL DEFAULT 0,
    ApptType INT NOT NULL DEFAULT 0,
    EmailNotification TINYINT(1) NOT NULL DEFAULT 0,
    EmailDocumentTemplateId INT NOT NULL DEFAULT 0,
    PrintNotification TINYINT(1) NOT NULL DEFAULT 0,
    PrintDocumentTemplateId INT NOT NULL DEFAULT 0,
    DefaultPrinter VARCHAR(100) NULL DEFAULT '',
    DefaultPrinterTray VARCHAR(100) NULL DEFAULT '',
    TextNotification TINYINT(1) NOT NULL DEFAULT 0,
    TextContents TEXT NULL,
    EmailDays INT NOT NULL DEFAULT 0,
    TextDays INT NOT NULL DEFAULT 0,
    TextHours INT NOT NULL DEFAULT 0,
    TextFrom DATETIME NULL,
    TextTo DATETIME NULL,
    PrintDays INT NOT NULL DEFAULT 0,
    PrintPaper VARCHAR(100) NULL DEFAULT '',
    PrintEnvelope INT NOT NULL DEFAULT 0,
    PrintEnvelopePrinter VARCHAR(100) NULL DEFAULT '',
    PrintEnvelopeSource VARCHAR(100) NULL DEFAULT '',
    PrintEnvelopePaper VARCHAR(100) NULL DEFAULT '',
    DocumentTemplateId INT NOT NULL DEFAULT 0,
    PrintIncludeReturnAddress TINYINT(1) NOT NULL DEFAULT 0,
    Proc TINYINT(1) NOT NULL DEFAULT 0,
    SurveyCheckOutTemplateId INT NOT NULL DEFAULT 0,
    SurveyCheckOutTimePriorToSendType INT NOT NULL DEFAULT 0,
    SurveyCheckOutTimePriorToSendValue INT NOT NULL DEFAULT 0,
    EmailSubject VARCHAR(100) NULL DEFAULT '',
    CancelTriggerId INT NOT NULL DEFAULT 0,
    NoShowTriggerId INT NOT NULL DEFAULT 0,
    AppointmentCategoryId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (EventTypeId)
);

CREATE TABLE EventTypeReminders (
    Enabled TINYINT(1) NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    Id INT NOT NULL AUTO_INCREMENT,
    OrderNum INT NOT NULL DEFAULT 0,
    EventTypeId INT NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    SendText TINYINT(1) NOT NULL DEFAULT 0,
    SendEmail TINYINT(1) NOT NULL DEFAULT 0,
    TimePriorToSendDaysType INT NOT NULL DEFAULT 0,
    TimePriorToSendDaysValue INT NOT NULL DEFAULT 0,
    TimePriorToSendHoursValue INT NOT NULL DEFAULT 0,
    TimePriorToSendHoursType INT NOT NULL DEFAULT 0,
    TextComments TEXT NULL,
    EmailDocumentTemplateId INT NOT NULL DEFAULT 0,
    EmailDocumentTemplatePackageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE EventTypeRemindersSent (
    Id INT NOT NULL AUTO_INCREMENT,
    DeletedUserId INT NOT NULL DEFAULT 0,
    IsError TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDateTime DATETIME NULL,
    EventTypeReminderId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    EventTypeId INT NOT NULL DEFAULT 0,
    SentType INT NOT NULL DEFAULT 0,
    SentDateTime DATETIME NULL,
    ReminderText TEXT NULL,
    ReminderVersion INT NOT NULL DEFAULT 0,
    ErrorDescription TEXT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE EventTypeResources (
    EventTypeId INT NOT NULL,
    ApptResourceId INT NOT NULL,
    Required TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (EventTypeId, ApptResourceId)
);

CREATE TABLE EventTypeServiceFacilities (
    EventTypeId INT NOT NULL,
    ServiceFacilityId INT NOT NULL,
    PRIMARY KEY (EventTypeId, ServiceFacilityId)
);

CREATE TABLE Faxes (
    FaxId INT NOT NULL AUTO_INCREMENT,
    `Table` VARCHAR(100) NULL DEFAULT '',
    RecordId INT NOT NULL DEFAULT 0,
    TransactionId VARCHAR(100) NULL DEFAULT '',
    CreatedDate DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    `To` VARCHAR(50) NULL DEFAULT '',
    Fax_Id VARCHAR(100) NULL DEFAULT '',
    Status INT NOT NULL DEFAULT 0,
    SentDate DATETIME NULL,
    ErrorDate DATETIME NULL,
    ReturnMessage TEXT NULL,
    PRIMARY KEY (FaxId)
);

CREATE TABLE FaxesDownload (
    FaxDownloadId INT NOT NULL AUTO_INCREMENT,
    FaxId VARCHAR(100) NULL DEFAULT '',
    ReceivedDate DATETIME NULL,
    SendingFax VARCHAR(50) NULL DEFAULT '',
    FileName VARCHAR(255) NOT NULL DEFAULT '',
    Downloaded TINYINT(1) NOT NULL DEFAULT 0,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (FaxDownloadId)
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
    GiftCardHistoryId INT NOT NULL AUTO_INCREMENT,
    MoneyGiftCertificateId VARCHAR(100) NULL DEFAULT '',
    Date DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    Balance DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    Action INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (GiftCardHistoryId)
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
    UseDocumentHeadersFrom INT NOT NULL DEFAULT 0,
    DefaultDocumentHeaderId INT NOT NULL DEFAULT 0,
    EmailFrom VARCHAR(100) NULL DEFAULT '',
    EmailDisplayName VARCHAR(100) NULL DEFAULT '',
    SMTPUserName VARCHAR(100) NULL DEFAULT '',
    SMTPPort INT NOT NULL DEFAULT 0,
    SMTPServer VARCHAR(100) NULL DEFAULT '',
    SMTPEnableSsl INT NOT NULL DEFAULT 0,
    AutoCloseCashDrawer TINYINT(1) NOT NULL DEFAULT 0,
    FieldsEncrypted TINYINT(1) NOT NULL DEFAULT 0,
    SMTPPassword VARCHAR(255) NULL DEFAULT '',
    ReminderActionReferToFriendTemplateId INT NOT NULL DEFAULT 0,
    ApptReminderIncludeConfirmedAppointments TINYINT(1) NOT NULL DEFAULT 0,
    EmailServerId INT NOT NULL DEFAULT 0,
    MyFaxPassword VARCHAR(255) NULL DEFAULT '',
    MyFaxAPISecret VARCHAR(255) NULL DEFAULT '',
    AutoSkipStepsWithoutConsent TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (GlobalSettingsId)
);

CREATE TABLE GroupedSalesPackages (
    GroupedSalesPackageId INT NOT NULL AUTO_INCREMENT,
    PatientBillQuoteId INT NOT NULL DEFAULT 0,
    SalesPackageId INT NOT NULL DEFAULT 0,
    PatientMembershipPlanId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (GroupedSalesPackageId)
);

-- Patient messages queued from a message server for the practice to import, their text a file of the storage.
CREATE TABLE HL7MessageServerQueueMessages (
    QueueMessageId INT NOT NULL AUTO_INCREMENT,
    HL7MessageServerId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    PatientId INT NOT NULL DEFAULT 0,
    PatientFirstName VARCHAR(100) NULL DEFAULT '',
    PatientLastName VARCHAR(100) NULL DEFAULT '',
    PatientDob DATETIME NULL,
    ApptDate DATETIME NULL,
    MessageText2 LONGBLOB NULL,
    LastUpdated DATETIME NULL,
    HiddenDate DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
    StorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (QueueMessageId)
);

-- The HL7 interfaces of the practice; chart changes build messages for each one that is not disabled.
CREATE TABLE HL7MessageServers (
    HL7MessageServerId INT NOT NULL AUTO_INCREMENT,
    ServiceName VARCHAR(100) NULL DEFAULT '',
    ServiceType INT NOT NULL DEFAULT 0,
    MessageType INT NOT NULL DEFAULT 0,
    MappingsHL7MessageServiceId INT NOT NULL DEFAULT 0,
    ExternalInfo VARCHAR(255) NULL DEFAULT '',
    PracticeInfo VARCHAR(255) NULL DEFAULT '',
    LaunchCode VARCHAR(255) NULL DEFAULT '',
    UseADT TINYINT(1) NOT NULL DEFAULT 0,
    UseSCH TINYINT(1) NOT NULL DEFAULT 0,
    UseZZZ TINYINT(1) NOT NULL DEFAULT 0,
    UseDFT TINYINT(1) NOT NULL DEFAULT 0,
    UseORM TINYINT(1) NOT NULL DEFAULT 0,
    UseORB TINYINT(1) NOT NULL DEFAULT 0,
    UseVXU TINYINT(1) NOT NULL DEFAULT 0,
    UseREF TINYINT(1) NOT NULL DEFAULT 0,
    UseMDM TINYINT(1) NOT NULL DEFAULT 0,
    UseQBP TINYINT(1) NOT NULL DEFAULT 0,
    UseZIN TINYINT(1) NOT NULL DEFAULT 0,
    UseZBA TINYINT(1) NOT NULL DEFAULT 0,
    SaveChargesToChargeCapture TINYINT(1) NOT NULL DEFAULT 0,
    SendChargeType TINYINT(1) NOT NULL DEFAULT 0,
    ExportEmail TINYINT(1) NOT NULL DEFAULT 0,
    IgnoreReferringDoctors TINYINT(1) NOT NULL DEFAULT 0,
    SendADTBeforeDFT TINYINT(1) NOT NULL DEFAULT 0,
    CollaborateMDInsurance TINYINT(1) NOT NULL DEFAULT 0,
    ProcessPV1 TINYINT(1) NOT NULL DEFAULT 0,
    UsingXlink TINYINT(1) NOT NULL DEFAULT 0,
    HL7Certification TINYINT(1) NOT NULL DEFAULT 0,
    ADTPatientCreate VARCHAR(20) NULL DEFAULT '',
    ADTPatientModify VARCHAR(20) NULL DEFAULT '',
    Username VARCHAR(255) NULL DEFAULT '',
    Password VARCHAR(255) NULL DEFAULT '',
    HostAddress VARCHAR(255) NULL DEFAULT '',
    HostPort INT NOT NULL DEFAULT 0,
    Directory VARCHAR(255) NULL DEFAULT '',
    Domain VARCHAR(255) NULL DEFAULT '',
    Url VARCHAR(255) NULL DEFAULT '',
    DefaultUserId INT NOT NULL DEFAULT 0,
    QueueMessages INT NOT NULL DEFAULT 0,
    PollingTime INT NOT NULL DEFAULT 0,
    OnlySendWithButton TINYINT(1) NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PingTime INT NOT NULL DEFAULT 0,
    ManualSyncPort INT NOT NULL DEFAULT 0,
    ManualSyncHost VARCHAR(255) NULL DEFAULT '',
    RemoveProcessedMessage TINYINT(1) NOT NULL DEFAULT 0,
    RemoveProcessedMessageAfterDays INT NOT NULL DEFAULT 0,
    MMLDocumentTemplateId INT NOT NULL DEFAULT 0,
    MMLTreatmentPlanId INT NOT NULL DEFAULT 0,
    ModernizingMedicineMacAddress VARCHAR(100) NULL DEFAULT '',
    ModernizingMedicinePassword VARCHAR(100) NULL DEFAULT '',
    ModernizingMedicinePort INT NOT NULL DEFAULT 0,
    ModernizingMedicinePracticeId INT NOT NULL DEFAULT 0,
    ModernizingMedicineResponseHL7MessageServerId INT NOT NULL DEFAULT 0,
    ModernizingMedicineServer VARCHAR(100) NULL DEFAULT '',
    MyJaltaLioPracticeId INT NOT NULL DEFAULT 0,
    ResponseHL7MessageServerId INT NOT NULL DEFAULT 0,
    TemplateIdClinSumNotification INT NOT NULL DEFAULT 0,
    TemplateIdInvite INT NOT NULL DEFAULT 0,
    TemplateIdNotification INT NOT NULL DEFAULT 0,
    TouchMDImageTemplateId INT NOT NULL DEFAULT 0,
    TouchMDPdfTemplateId INT NOT NULL DEFAULT 0,
    TouchMDTreatmentPlanId INT NOT NULL DEFAULT 0,
    UrlInvite VARCHAR(100) NULL DEFAULT '',
    UrlInviteLabel VARCHAR(100) NULL DEFAULT '',
    TotalMessages INT NOT NULL DEFAULT 0,
    MyJaltaLioLastPatientsDownload DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
    PRIMARY KEY (HL7MessageServerId)
);

-- The messages a message server has sent (the start of each; the whole text in the storage).
CREATE TABLE Hl7MessageServerOutgoingMessages (
    OutgoingMessageId INT NOT NULL AUTO_INCREMENT,
    Hl7MessageServerId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    MessageText TEXT NULL,
    StorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (OutgoingMessageId)
);

-- The messages a message server has processed (the portal sync's: one a patient synced, its text in the storage).
CREATE TABLE Hl7MessageServerProcessedMessages (
    ProcessedMessageId INT NOT NULL AUTO_INCREMENT,
    Hl7MessageServerId INT NOT NULL DEFAULT 0,
    CreateDate DATETIME NULL,
    MessageText MEDIUMTEXT NULL,
    StorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProcessedMessageId)
);

CREATE TABLE IncomingCareSummaries (
    IncomingCareSummaryId INT NOT NULL AUTO_INCREMENT,
    ExternalId INT NOT NULL DEFAULT 0,
    `From` VARCHAR(255) NULL DEFAULT '',
    `To` VARCHAR(255) NULL DEFAULT '',
    MailDate DATETIME NULL,
    Subject VARCHAR(255) NULL DEFAULT '',
    Body TEXT NULL,
    AttachmentCount INT NOT NULL DEFAULT 0,
    FileName VARCHAR(255) NULL DEFAULT '',
    UserId INT NOT NULL DEFAULT 0,
    DownloadedUserId INT NOT NULL DEFAULT 0,
    AssignedByUserId INT NOT NULL DEFAULT 0,
    StorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (IncomingCareSummaryId)
);

-- The lab results filed from HL7 messages.
CREATE TABLE Hl7OrderLabResults (
    Hl7OrderLabResultId INT NOT NULL AUTO_INCREMENT,
    LabResultsId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Hl7OrderLabResultId)
);

-- A picture a treatment is marked up on (injection sites, laser areas); its file is in storage.
CREATE TABLE Images (
    ImageId INT NOT NULL AUTO_INCREMENT,
    ImageName VARCHAR(100) NULL DEFAULT '',
    DefaultMarkupTool INT NOT NULL DEFAULT 0,
    ImageCategoryId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    StorageId INT NOT NULL DEFAULT 0,
    ImageData LONGBLOB NULL,
    PRIMARY KEY (ImageId)
);

CREATE TABLE InjectableType (
    InjectableTypeId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    ImageId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (InjectableTypeId)
);

CREATE TABLE InsurancePlans (
    InsurancePlanId INT NOT NULL AUTO_INCREMENT,
    Company VARCHAR(100) NULL DEFAULT '',
    Code VARCHAR(50) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(50) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Zip4 VARCHAR(10) NULL DEFAULT '',
    Phone VARCHAR(50) NULL DEFAULT '',
    Extension VARCHAR(20) NULL DEFAULT '',
    Fax VARCHAR(50) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    EnterAs VARCHAR(50) NULL DEFAULT '',
    TypeIns VARCHAR(50) NULL DEFAULT '',
    Medicare TINYINT(1) NOT NULL DEFAULT 0,
    ForceRenderingProvider TINYINT(1) NOT NULL DEFAULT 0,
    IngenixPlanID VARCHAR(50) NULL DEFAULT '',
    DefaultEnsAccountId INT NOT NULL DEFAULT 0,
    MedicareType INT NOT NULL DEFAULT 0,
    InsurancePlanClassificationId INT NOT NULL DEFAULT 0,
    ProviderAcceptAssignId INT NOT NULL DEFAULT 0,
    NotSendHCPCSClaim TINYINT(1) NOT NULL DEFAULT 0,
    SendOriginalClaim TINYINT(1) NOT NULL DEFAULT 0,
    LabCorpPayerCode VARCHAR(50) NULL DEFAULT '',
    PlanClassificationId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (InsurancePlanId)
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
-- service has as the practice's, the addresses of the cloud's Direct message and portal sync services.
CREATE TABLE JaltaLioCloud (
    Id INT NOT NULL,
    MembershipUserName VARCHAR(50) NULL DEFAULT '',
    MembershipPassword VARCHAR(255) NULL DEFAULT '',
    PrescribeServiceFacilityId INT NOT NULL DEFAULT 0,
    ReminderServiceApplicationUrl VARCHAR(255) NULL DEFAULT '',
    DirectMessageServiceUrl VARCHAR(255) NULL DEFAULT '',
    MyJaltaLioMyJaltaLioSyncServiceUrl VARCHAR(255) NULL DEFAULT '',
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

CREATE TABLE LaserTreatmentType (
    LaserTreatmentTypeId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    ImageId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (LaserTreatmentTypeId)
);

CREATE TABLE MembershipPlanPromotionalDiscount (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    MembershipPlanId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE MembershipPlans (
    Id INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    Code VARCHAR(100) NULL DEFAULT '',
    AnnualCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    AddSalesPackagesMonthly TINYINT(1) NOT NULL DEFAULT 0,
    MonthlyCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    CreateMonthlyInvoice TINYINT(1) NOT NULL DEFAULT 0,
    MonthlyAwardPoints DECIMAL(12,2) NOT NULL DEFAULT 0,
    Notes TEXT NULL,
    Tax1 TINYINT(1) NOT NULL DEFAULT 0,
    Tax2 TINYINT(1) NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE MembershipPlanSalesPackage (
    Id INT NOT NULL AUTO_INCREMENT,
    SalesPackageId INT NOT NULL DEFAULT 0,
    MembershipPlanId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- When a patient's record was last sent to the patient portal.
CREATE TABLE MyJaltaLioSyncHistory (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    `TimeStamp` DATETIME NULL,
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

-- Each change of an office appointment: a copy of its row, who changed it and where.
CREATE TABLE OfficeAppointmentChanges (
    ApptChangeId INT NOT NULL AUTO_INCREMENT,
    ChangeUserId INT NOT NULL DEFAULT 0,
    Computer VARCHAR(100) NULL DEFAULT '',
    OSUser VARCHAR(100) NULL DEFAULT '',
    ChangeTime DATETIME NULL,
    ApptId INT NOT NULL DEFAULT 0,
    External_ApptId VARCHAR(100) NULL DEFAULT '',
    ApptDate DATETIME NULL,
    ApptDuration INT NOT NULL DEFAULT 0,
    Provider VARCHAR(100) NULL DEFAULT '',
    Reason VARCHAR(255) NULL DEFAULT '',
    CreateUserID INT NOT NULL DEFAULT 0,
    CreateSystem VARCHAR(100) NULL DEFAULT '',
    CreateDate DATETIME NULL,
    Comments TEXT NULL,
    Facility VARCHAR(100) NULL DEFAULT '',
    EventTypeId INT NOT NULL DEFAULT 0,
    Recurring TINYINT(1) NOT NULL DEFAULT 0,
    StartDate DATETIME NULL,
    Duration INT NOT NULL DEFAULT 0,
    EndDate DATETIME NULL,
    RangeMaxOccurrences INT NOT NULL DEFAULT 0,
    RangeLimit INT NOT NULL DEFAULT 0,
    PatternFrequency INT NOT NULL DEFAULT 0,
    PatternInterval INT NOT NULL DEFAULT 0,
    PatternDaysOfWeek INT NOT NULL DEFAULT 0,
    PatternDayOfMonth INT NOT NULL DEFAULT 0,
    PatternMonthOfYear INT NOT NULL DEFAULT 0,
    PatternOccurrenceInMonth INT NOT NULL DEFAULT 0,
    PatternType INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (ApptChangeId)
);

-- Appointments of the office's staff (meetings, time out), once or recurring. PatternDaysOfWeek
-- here has its own layout (1 every day, 2 weekdays, 4 weekend, 8 Monday up to 512 Sunday).
CREATE TABLE OfficeAppointments (
    ApptId INT NOT NULL AUTO_INCREMENT,
    External_ApptId VARCHAR(100) NULL DEFAULT '',
    ApptDate DATETIME NULL,
    ApptDuration INT NOT NULL DEFAULT 0,
    Provider VARCHAR(100) NULL DEFAULT '',
    Reason VARCHAR(255) NULL DEFAULT '',
    CreateUserID INT NOT NULL DEFAULT 0,
    CreateSystem VARCHAR(100) NULL DEFAULT '',
    CreateDate DATETIME NULL,
    Comments TEXT NULL,
    Facility VARCHAR(100) NULL DEFAULT '',
    EventTypeId INT NOT NULL DEFAULT 0,
    Recurring TINYINT(1) NOT NULL DEFAULT 0,
    StartDate DATETIME NULL,
    Duration INT NOT NULL DEFAULT 0,
    EndDate DATETIME NULL,
    RangeMaxOccurrences INT NOT NULL DEFAULT 0,
    RangeLimit INT NOT NULL DEFAULT 0,
    PatternFrequency INT NOT NULL DEFAULT 0,
    PatternInterval INT NOT NULL DEFAULT 0,
    PatternDaysOfWeek INT NOT NULL DEFAULT 0,
    PatternDayOfMonth INT NOT NULL DEFAULT 0,
    PatternMonthOfYear INT NOT NULL DEFAULT 0,
    PatternOccurrenceInMonth INT NOT NULL DEFAULT 0,
    PatternType INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (ApptId)
);

-- Dates left out of (AdditionalDate 0) or added to (1) a recurring office appointment.
CREATE TABLE OfficeApptExceptions (
    OfficeApptId INT NOT NULL,
    ExceptionDate DATETIME NOT NULL,
    AdditionalDate TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (OfficeApptId, ExceptionDate, AdditionalDate)
);

CREATE TABLE OfficeApptResources (
    OfficeApptId INT NOT NULL,
    ApptResourceId INT NOT NULL
);

-- Times held while a patient books online (a device, or a portal patient), until ExpiredDate.
CREATE TABLE OnlineAppointments (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    JaltaLioPatientId INT NOT NULL DEFAULT 0,
    DeviceId VARCHAR(100) NULL DEFAULT '',
    ApptResourceId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    EventTypeId INT NOT NULL DEFAULT 0,
    ApptDate DATETIME NULL,
    ApptTime DATETIME NULL,
    ApptDuration INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ExpiredDate DATETIME NULL,
    ConnectionId VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ORCost (
    ORCostId INT NOT NULL AUTO_INCREMENT,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ORCostId)
);

-- A package of document templates (PackageDocumentTemplates), mailed as one PDF attachment.
CREATE TABLE Packages (
    PackageId INT NOT NULL AUTO_INCREMENT,
    PackageType INT NOT NULL DEFAULT 0,
    PackageName VARCHAR(100) NULL DEFAULT '',
    Description TEXT NULL,
    UsePackageCosts TINYINT(1) NOT NULL DEFAULT 0,
    ORCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    AnesthesiaCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    UsePackageORCosts TINYINT(1) NOT NULL DEFAULT 0,
    UsePackageAnesthesiaCost TINYINT(1) NOT NULL DEFAULT 0,
    PackageClass INT NOT NULL DEFAULT 0,
    ProcedureCost DECIMAL(12,2) NOT NULL DEFAULT 0,
    ProceduresInPackage INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PackageId)
);

CREATE TABLE PackageDocumentTemplates (
    PackageId INT NOT NULL,
    DocumentTemplateId INT NOT NULL,
    PRIMARY KEY (PackageId, DocumentTemplateId)
);

-- The history of an appointment: a copy of its PatientAppointments row at each change.
CREATE TABLE PatientAlertByPatient (
    PatientId INT NOT NULL,
    Date DATE NOT NULL,
    chiefcomplaints TINYINT(1) NOT NULL DEFAULT 0,
    problemlist TINYINT(1) NOT NULL DEFAULT 0,
    vitalsigns TINYINT(1) NOT NULL DEFAULT 0,
    allergies TINYINT(1) NOT NULL DEFAULT 0,
    medications TINYINT(1) NOT NULL DEFAULT 0,
    immunizations TINYINT(1) NOT NULL DEFAULT 0,
    injectables TINYINT(1) NOT NULL DEFAULT 0,
    measurements TINYINT(1) NOT NULL DEFAULT 0,
    tissueexpanders TINYINT(1) NOT NULL DEFAULT 0,
    implants TINYINT(1) NOT NULL DEFAULT 0,
    massages TINYINT(1) NOT NULL DEFAULT 0,
    aesthetics TINYINT(1) NOT NULL DEFAULT 0,
    diagnoses TINYINT(1) NOT NULL DEFAULT 0,
    procedures TINYINT(1) NOT NULL DEFAULT 0,
    surgeries TINYINT(1) NOT NULL DEFAULT 0,
    pastsurgicalhistory TINYINT(1) NOT NULL DEFAULT 0,
    hospitalizations TINYINT(1) NOT NULL DEFAULT 0,
    productsused TINYINT(1) NOT NULL DEFAULT 0,
    familyhistory TINYINT(1) NOT NULL DEFAULT 0,
    lasertreatments TINYINT(1) NOT NULL DEFAULT 0,
    SocialHistory TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientId, Date)
);

-- The kinds of order a practice sends (a lab's requisition); an order names its template.
CREATE TABLE OrderTemplates (
    OrderTemplateId INT NOT NULL AUTO_INCREMENT,
    TemplateName VARCHAR(100) NULL DEFAULT '',
    DisplayName VARCHAR(100) NULL DEFAULT '',
    TemplateType INT NOT NULL DEFAULT 0,
    ServiceColumn1Name VARCHAR(100) NULL DEFAULT '',
    ServiceColumn2Name VARCHAR(100) NULL DEFAULT '',
    SelectDiags TINYINT(1) NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (OrderTemplateId)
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
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    ProcedureCategoryId INT NOT NULL DEFAULT 0,
    PatientAppointmentProcedureOfInterestId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (PatientAppointmentProcedureOfInterestId)
);

CREATE TABLE PatientAppointments (
    PatientId INT NOT NULL DEFAULT 0,
    ApptId INT NOT NULL AUTO_INCREMENT,
    BookerId INT NOT NULL DEFAULT 0,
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
    MyAppointmentNowId INT NOT NULL DEFAULT 0,
    ReasonId INT NOT NULL DEFAULT 0,
    ConfirmationCleared DATETIME NULL,
    PRIMARY KEY (ApptId)
);

-- The resources an appointment books. One SQL text (PatientAppointments.GetByDatesAndResourceIds)
-- selects ApptId from it, which names the outer query's appointment.
CREATE TABLE PatientApptResources (
    PatientApptResourceId INT NOT NULL AUTO_INCREMENT,
    PatientApptId INT NOT NULL DEFAULT 0,
    ApptResourceId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientApptResourceId)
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
    AdjustOff DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillPaymentDetailId)
);

CREATE TABLE PatientBillPaymentDetailAdjustments (
    Id INT NOT NULL AUTO_INCREMENT,
    Units DECIMAL(12,2) NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    ClaimAdjustmentReasonId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientBillPaymentGratuity (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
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

CREATE TABLE PatientBillProblems (
    PatientBillProblemId INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    ClinicalProblemId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillProblemId)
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
    UserId INT NOT NULL DEFAULT 0,
    PC VARCHAR(100) NULL DEFAULT '',
    ActionDate DATETIME NULL,
    PRIMARY KEY (PatientBillsLockId)
);

CREATE TABLE PatientBillsPrepaidItems (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientBillId INT NOT NULL DEFAULT 0,
    ItemType INT NOT NULL DEFAULT 0,
    ItemId INT NOT NULL DEFAULT 0,
    ItemName VARCHAR(100) NULL DEFAULT '',
    Quantity DECIMAL(12,2) NOT NULL DEFAULT 0,
    RemainingQuantity DECIMAL(12,2) NOT NULL DEFAULT 0,
    RedeemDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ProviderId INT NOT NULL DEFAULT 0,
    SellerId INT NOT NULL DEFAULT 0,
    PartiallyRedeemEnabled TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreatedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientBillsPrepaidItemsDetails (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientBillsPrepaidItemId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    Quantity DECIMAL(12,2) NOT NULL DEFAULT 0,
    ReceivedPatientChargeDetailId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PatientBillWriteOffDetail (
    PatientBillWriteOffDetailId INT NOT NULL AUTO_INCREMENT,
    PatientWriteOff DECIMAL(12,2) NOT NULL DEFAULT 0,
    InsuranceWriteOff DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillWriteOffDetailId)
);

-- A patient's charges (visits with their diagnoses) and when each was sent on.
CREATE TABLE PatientCharges (
    PatientChargeId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    SentDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (PatientChargeId)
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
    DeletedUserId INT NOT NULL DEFAULT 0,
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
    RelatedToObjectType INT NULL,
    RelatedToObjectId INT NULL,
    SmsMessageId INT NOT NULL DEFAULT 0,
    NoteCreated TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientCommunicationId)
);

CREATE TABLE PatientConsent (
    PatientId INT NOT NULL,
    TextPage TINYINT(1) NOT NULL DEFAULT 0,
    TextMedicalAndScheduling TINYINT(1) NOT NULL DEFAULT 0,
    MailAddressType INT NOT NULL DEFAULT 0,
    Cell TINYINT(1) NOT NULL DEFAULT 0,
    Work TINYINT(1) NOT NULL DEFAULT 0,
    Mail TINYINT(1) NOT NULL DEFAULT 0,
    Email TINYINT(1) NOT NULL DEFAULT 0,
    Home TINYINT(1) NOT NULL DEFAULT 0,
    EmailReminder TINYINT(1) NOT NULL DEFAULT 0,
    EmailOtherInfo TINYINT(1) NOT NULL DEFAULT 0,
    WorkVoicemail TINYINT(1) NOT NULL DEFAULT 0,
    WorkMessage TINYINT(1) NOT NULL DEFAULT 0,
    CellVoicemail TINYINT(1) NOT NULL DEFAULT 0,
    CellMessage TINYINT(1) NOT NULL DEFAULT 0,
    HomeVoicemail TINYINT(1) NOT NULL DEFAULT 0,
    HomeMessage TINYINT(1) NOT NULL DEFAULT 0,
    EmailMarketing TINYINT(1) NOT NULL DEFAULT 0,
    TextPageReminder TINYINT(1) NOT NULL DEFAULT 0,
    TextPageMarketing TINYINT(1) NOT NULL DEFAULT 0,
    PhotosMedical TINYINT(1) NOT NULL DEFAULT 0,
    PhotosOffice TINYINT(1) NOT NULL DEFAULT 0,
    PhotosInternet TINYINT(1) NOT NULL DEFAULT 0,
    PhotosDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PhotoLimitation VARCHAR(255) NULL DEFAULT '',
    PreferredContactMethod INT NOT NULL DEFAULT 0,
    WorkBTCId INT NOT NULL DEFAULT 0,
    HomeBTCId INT NOT NULL DEFAULT 0,
    CellBTCId INT NOT NULL DEFAULT 0,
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

CREATE TABLE PatientDocumentViews (
    PatientDocumentViewId INT NOT NULL AUTO_INCREMENT,
    TabName VARCHAR(100) NULL DEFAULT '',
    TabValues TEXT NULL,
    Photos TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientDocumentViewId)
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

CREATE TABLE PatientEncounterNotes (
    PatientEncounterNoteId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DocumentTemplateId INT NOT NULL DEFAULT 0,
    UserCreateId INT NOT NULL DEFAULT 0,
    UserOwnerId INT NOT NULL DEFAULT 0,
    CreateTime DATETIME NULL,
    ServiceDate DATETIME NULL,
    ChiefComplaintId1 INT NOT NULL DEFAULT 0,
    ChiefComplaintId2 INT NOT NULL DEFAULT 0,
    ChiefComplaintId3 INT NOT NULL DEFAULT 0,
    PatientChiefComplaintId1 INT NOT NULL DEFAULT 0,
    PatientChiefComplaintId2 INT NOT NULL DEFAULT 0,
    PatientChiefComplaintId3 INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    ReferringDoctorId INT NOT NULL DEFAULT 0,
    NoteType INT NOT NULL DEFAULT 0,
    strDescription VARCHAR(255) NULL DEFAULT '',
    DocumentType VARCHAR(100) NULL DEFAULT '',
    TabValue VARCHAR(100) NULL DEFAULT '',
    NoteRtfStorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientEncounterNoteId)
);

-- Family members a patient names, with the release of results to them.
CREATE TABLE PatientFamily (
    FamilyMemberId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    FamilyMember VARCHAR(100) NULL DEFAULT '',
    DOB DATETIME NULL,
    Relationship VARCHAR(100) NULL DEFAULT '',
    ReleaseResults TINYINT(1) NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    PRIMARY KEY (FamilyMemberId)
);

CREATE TABLE PatientHandouts (
    PatientHandoutId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    DocumentTemplateId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    ClinicalDocumentId INT NOT NULL DEFAULT 0,
    ProductId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (PatientHandoutId)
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
    InsuredType INT NOT NULL DEFAULT 0,
    iRelationship VARCHAR(50) NULL DEFAULT '',
    PatientInsuredRelationshipId INT NOT NULL DEFAULT 0,
    iLastname VARCHAR(100) NULL DEFAULT '',
    iFirstname VARCHAR(100) NULL DEFAULT '',
    iMiddleInitial VARCHAR(10) NULL DEFAULT '',
    iDob DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Sex VARCHAR(10) NULL DEFAULT '',
    iSsn VARCHAR(20) NULL DEFAULT '',
    iAddress VARCHAR(100) NULL DEFAULT '',
    iApt VARCHAR(50) NULL DEFAULT '',
    iCity VARCHAR(100) NULL DEFAULT '',
    iState VARCHAR(50) NULL DEFAULT '',
    iZip VARCHAR(20) NULL DEFAULT '',
    iZip4 VARCHAR(10) NULL DEFAULT '',
    iHomePhone VARCHAR(50) NULL DEFAULT '',
    iOccupation VARCHAR(100) NULL DEFAULT '',
    EmployeeStatus VARCHAR(50) NULL DEFAULT '',
    iEmployer VARCHAR(100) NULL DEFAULT '',
    iEmployerAddress VARCHAR(100) NULL DEFAULT '',
    iEmployerCity VARCHAR(100) NULL DEFAULT '',
    iEmployerState VARCHAR(50) NULL DEFAULT '',
    iEmployerZip VARCHAR(20) NULL DEFAULT '',
    iEmployerZip4 VARCHAR(10) NULL DEFAULT '',
    iEmployerPhone VARCHAR(50) NULL DEFAULT '',
    iExt1 VARCHAR(20) NULL DEFAULT '',
    Company VARCHAR(100) NULL DEFAULT '',
    Code VARCHAR(50) NULL DEFAULT '',
    Policy VARCHAR(50) NULL DEFAULT '',
    InsGroup VARCHAR(50) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(50) NULL DEFAULT '',
    Country VARCHAR(50) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Zip4 VARCHAR(10) NULL DEFAULT '',
    Phone VARCHAR(50) NULL DEFAULT '',
    Fax VARCHAR(50) NULL DEFAULT '',
    InbDeductible DECIMAL(12,2) NOT NULL DEFAULT 0,
    InbVerifyDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    InbVerifyStaff VARCHAR(100) NULL DEFAULT '',
    Notes TEXT NULL,
    GroupName VARCHAR(100) NULL DEFAULT '',
    Extension VARCHAR(20) NULL DEFAULT '',
    InbDeductibleMet DECIMAL(12,2) NOT NULL DEFAULT 0,
    iCell VARCHAR(50) NULL DEFAULT '',
    iEmployerFax VARCHAR(50) NULL DEFAULT '',
    ExternalId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientInsuranceId)
);

CREATE TABLE PatientListRuleDetails (
    PatientListRuleDetailId INT NOT NULL AUTO_INCREMENT,
    PatientListRuleId INT NOT NULL DEFAULT 0,
    OpenParen INT NOT NULL DEFAULT 0,
    SearchField INT NOT NULL DEFAULT 0,
    CompareType INT NOT NULL DEFAULT 0,
    RangeField1String VARCHAR(100) NULL DEFAULT '',
    RangeField1String2 VARCHAR(100) NULL DEFAULT '',
    RangeField2String VARCHAR(100) NULL DEFAULT '',
    RangeField2String2 VARCHAR(100) NULL DEFAULT '',
    CloseParen INT NOT NULL DEFAULT 0,
    AndOr INT NOT NULL DEFAULT 0,
    SearchOrder INT NOT NULL DEFAULT 0,
    SearchNameId INT NOT NULL DEFAULT 0,
    diagCodeIcdVersion INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientListRuleDetailId)
);

CREATE TABLE PatientListRules (
    PatientListRuleId INT NOT NULL AUTO_INCREMENT,
    RuleName VARCHAR(100) NULL DEFAULT '',
    Type INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientListRuleId)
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
    AutoPayUserId INT NULL DEFAULT NULL,
    AutoPayDate DATETIME NULL,
    CancelledDate DATETIME NULL,
    CancelledUserId INT NOT NULL DEFAULT 0,
    CancelledReason VARCHAR(100) NULL DEFAULT '',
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
    QuickBooksId VARCHAR(100) NULL DEFAULT '',
    TransitionOfCare TINYINT(1) NOT NULL DEFAULT 0,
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

-- The procedure categories a patient is interested in.
CREATE TABLE PatientProceduresOfInterest2 (
    PatientProcedureOfInterestId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    ProcedureCategoryId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (PatientProcedureOfInterestId)
);

CREATE TABLE PatientPrintouts (
    PatientPrintoutId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DocumentTemplateId INT NOT NULL DEFAULT 0,
    TemplateType INT NOT NULL DEFAULT 0,
    PrintDateTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientPrintoutId)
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
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    QuoteName VARCHAR(100) NULL DEFAULT '',
    QuoteDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    LastChanged DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    QuoteActive TINYINT(1) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    QuoteType INT NOT NULL DEFAULT 0,
    SellerId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (PatientQuoteId)
);

CREATE TABLE PatientRaces (
    PatientRaceId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL,
    RaceId INT NOT NULL,
    PRIMARY KEY (PatientRaceId)
);

-- Patients a patient referred (PatientId referred PatientReferredId).
CREATE TABLE PatientReferrals (
    PatientReferralId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    PatientReferredId INT NOT NULL DEFAULT 0,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientReferralId)
);

CREATE TABLE PatientRegNotes (
    PatientId INT NOT NULL,
    RTFNotes TEXT NULL,
    PRIMARY KEY (PatientId)
);

-- The fields of the online registration (by system type) and whether each is shown and required.
CREATE TABLE PatientRegistrationFields (
    Id INT NOT NULL AUTO_INCREMENT,
    Field INT NOT NULL DEFAULT 0,
    Visibility INT NOT NULL DEFAULT 0,
    SystemType INT NOT NULL DEFAULT 0,
    Value TINYINT(1) NOT NULL DEFAULT 0,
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
    BookerId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientId)
);

CREATE TABLE PatientSecureMessages (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    ExternalId INT NOT NULL DEFAULT 0,
    Date DATETIME NULL,
    Subject VARCHAR(255) NULL DEFAULT '',
    Message TEXT NULL,
    FromPatient TINYINT(1) NOT NULL DEFAULT 0,
    FromPractice TINYINT(1) NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    UserName VARCHAR(100) NULL DEFAULT '',
    Viewed TINYINT(1) NOT NULL DEFAULT 0,
    Completed TINYINT(1) NOT NULL DEFAULT 0,
    AssignedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- The steps of a patient's treatment plan: Status 0 new, 1 scheduled (ActionDate), 2 done, 3 skipped, 4 performed-scheduled, 5 cleared.
CREATE TABLE PatientTPSteps (
    PatientTPStepId INT NOT NULL AUTO_INCREMENT,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    TreatmentStepId INT NOT NULL DEFAULT 0,
    OrderNum INT NOT NULL DEFAULT 0,
    ApptId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    Status INT NOT NULL DEFAULT 0,
    ActionDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    DatePerformed DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ActionUserId INT NOT NULL DEFAULT 0,
    AssignedToUserId INT NOT NULL DEFAULT 0,
    AutomaticallyPerformed INT NOT NULL DEFAULT 0,
    PostponeId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientTPStepId)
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
    TreatmentPlanId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    ProviderId INT NOT NULL DEFAULT 0,
    AnesthesiologistId INT NOT NULL DEFAULT 0,
    NurseId INT NOT NULL DEFAULT 0,
    FacilityId INT NOT NULL DEFAULT 0,
    ProcFacilityId INT NOT NULL DEFAULT 0,
    RecoveryFacilityId INT NOT NULL DEFAULT 0,
    TreatmentStageId INT NOT NULL DEFAULT 0,
    ReferralSourceId INT NOT NULL DEFAULT 0,
    RefSourceDetail VARCHAR(100) NULL DEFAULT '',
    RefSourceObjId INT NOT NULL DEFAULT 0,
    ReferralSourceId2 INT NOT NULL DEFAULT 0,
    RefSourceObjId2 INT NOT NULL DEFAULT 0,
    RefSourceDetail2 VARCHAR(100) NULL DEFAULT '',
    ReferralSourceId3 INT NOT NULL DEFAULT 0,
    RefSourceObjId3 INT NOT NULL DEFAULT 0,
    RefSourceDetail3 VARCHAR(100) NULL DEFAULT '',
    TreatmentPlanName VARCHAR(100) NULL DEFAULT '',
    ExternalId VARCHAR(100) NULL DEFAULT '',
    NextActionDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    TreatmentStepId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientTreatmentPlanId)
);

-- A copy of a patient's treatment plan row at each change of its stage.
CREATE TABLE PatientTreatmentStageLog (
    Id INT NOT NULL AUTO_INCREMENT,
    ChangeUserId INT NOT NULL DEFAULT 0,
    Computer VARCHAR(100) NULL DEFAULT '',
    OSUser VARCHAR(100) NULL DEFAULT '',
    ChangeTime DATETIME NULL,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    TreatmentPlanId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Status INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    ProviderId INT NOT NULL DEFAULT 0,
    AnesthesiologistId INT NOT NULL DEFAULT 0,
    NurseId INT NOT NULL DEFAULT 0,
    CoordinatorId INT NOT NULL DEFAULT 0,
    FacilityId INT NOT NULL DEFAULT 0,
    ProcFacilityId INT NOT NULL DEFAULT 0,
    RecoveryFacilityId INT NOT NULL DEFAULT 0,
    TreatmentStageId INT NOT NULL DEFAULT 0,
    ReferralSourceId INT NOT NULL DEFAULT 0,
    NextApptDateId INT NOT NULL DEFAULT 0,
    ProcedureDateId INT NOT NULL DEFAULT 0,
    RefSourceDetail VARCHAR(100) NULL DEFAULT '',
    RefSourceObjId INT NOT NULL DEFAULT 0,
    ReferralSourceId2 INT NOT NULL DEFAULT 0,
    RefSourceObjId2 INT NOT NULL DEFAULT 0,
    RefSourceDetail2 VARCHAR(100) NULL DEFAULT '',
    ReferralSourceId3 INT NOT NULL DEFAULT 0,
    RefSourceObjId3 INT NOT NULL DEFAULT 0,
    RefSourceDetail3 VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (Id)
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

-- The e-prescribing messages waiting for the prescriber: the pharmacies' renewal requests, and then the answers
-- the service reports for them (kept until the answer is downloaded, then marked deleted).
CREATE TABLE PendingPrescriptionMessages (
    PendingMessageId INT NOT NULL AUTO_INCREMENT,
    MessageDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    MessageTypeName VARCHAR(100) NULL DEFAULT '',
    ProviderId INT NOT NULL DEFAULT 0,
    Provider VARCHAR(100) NULL DEFAULT '',
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    Location VARCHAR(100) NULL DEFAULT '',
    PatientId INT NOT NULL DEFAULT 0,
    PatientLastName VARCHAR(100) NULL DEFAULT '',
    PatientFirstName VARCHAR(100) NULL DEFAULT '',
    PatientDOB DATETIME NULL,
    MedicationName VARCHAR(255) NULL DEFAULT '',
    PharmacyGuid VARCHAR(64) NULL DEFAULT '',
    PharmacyNCPDPID VARCHAR(50) NULL DEFAULT '',
    PrescriptionGuid VARCHAR(64) NULL DEFAULT '',
    RefillRequestGuid VARCHAR(64) NULL DEFAULT '',
    Status VARCHAR(100) NULL DEFAULT '',
    Dispense VARCHAR(100) NULL DEFAULT '',
    Refills VARCHAR(100) NULL DEFAULT '',
    ResponseCode VARCHAR(10) NULL DEFAULT '',
    ResponseFreeText TEXT NULL,
    ResponseDateTime DATETIME NULL,
    SentStatusMessage TEXT NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PendingMessageId)
);

CREATE TABLE Pharmacies (
    PharmacyId INT NOT NULL AUTO_INCREMENT,
    PharmName VARCHAR(100) NULL DEFAULT '',
    PharmAddress VARCHAR(100) NULL DEFAULT '',
    PharmCity VARCHAR(100) NULL DEFAULT '',
    PharmPhone VARCHAR(30) NULL DEFAULT '',
    PharmFax VARCHAR(30) NULL DEFAULT '',
    NCPDPID VARCHAR(20) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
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

CREATE TABLE PivotTables35 (
    PivotTableId INT NOT NULL AUTO_INCREMENT,
    PivotTable LONGBLOB NULL,
    PivotTableSql TEXT NULL,
    PRIMARY KEY (PivotTableId)
);

-- The ids a third-party integration knows the practice's patients by.
CREATE TABLE PNIntegrationsPatients (
    PatientId INT NOT NULL,
    ThirdPartyId VARCHAR(50) NOT NULL DEFAULT '',
    ExternalId VARCHAR(100) NOT NULL DEFAULT '',
    KEY (ThirdPartyId, ExternalId)
);

CREATE TABLE Problems (
    Problem VARCHAR(100) NULL DEFAULT '',
    ProblemId INT NOT NULL AUTO_INCREMENT,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProblemId)
);

-- Procedure categories, which a patient's procedures of interest name.
CREATE TABLE ProcedureCategories (
    ProcedureCategoryId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    ProcedureOfInterest TINYINT(1) NOT NULL DEFAULT 0,
    SyncToRamp TINYINT(1) NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    CreationTriggerId INT NOT NULL DEFAULT 0,
    TreatmentPlanId INT NOT NULL DEFAULT 0,
    CheckInTemplatePackageId INT NOT NULL DEFAULT 0,
    ExternalId VARCHAR(100) NULL DEFAULT '',
    ImportId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProcedureCategoryId)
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

CREATE TABLE ProductCategories (
    ProductCategoryId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ProductCategoryId)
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
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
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

CREATE TABLE PromotionalDiscountManufacturers (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    ManufacturerId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PromotionalDiscountProcedures (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    ProcedureId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PromotionalDiscountProductCategories (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    ProductCategoryId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PromotionalDiscountProducts (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    ProductId INT NOT NULL DEFAULT 0,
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
    Notes TEXT NULL,
    AllProcedures TINYINT(1) NOT NULL DEFAULT 0,
    AllProducts TINYINT(1) NOT NULL DEFAULT 0,
    AllVendors TINYINT(1) NOT NULL DEFAULT 0,
    AllManufacturers TINYINT(1) NOT NULL DEFAULT 0,
    AllProductCategories TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PromotionalDiscountVendors (
    Id INT NOT NULL AUTO_INCREMENT,
    PromotionalDiscountId INT NOT NULL DEFAULT 0,
    VendorId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ProviderPhotos (
    ProviderId INT NOT NULL,
    StorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProviderId)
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
    UPIN VARCHAR(30) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(50) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Zip4 VARCHAR(10) NULL DEFAULT '',
    Phone VARCHAR(50) NULL DEFAULT '',
    Fax VARCHAR(50) NULL DEFAULT '',
    ApptResourceId INT NOT NULL DEFAULT 0,
    defaultProcedureFacilityId INT NOT NULL DEFAULT 0,
    dafaultProductFacilityId INT NOT NULL DEFAULT 0,
    TaxId VARCHAR(30) NULL DEFAULT '',
    CellPhone VARCHAR(50) NULL DEFAULT '',
    HomePhone VARCHAR(50) NULL DEFAULT '',
    AltWorkPhone VARCHAR(50) NULL DEFAULT '',
    HL7OutgoingFolder VARCHAR(255) NULL DEFAULT '',
    HL7IncomingFolder VARCHAR(255) NULL DEFAULT '',
    HL7OutgoingFolderDefault TINYINT(1) NOT NULL DEFAULT 0,
    HL7IncomingFolderDefault TINYINT(1) NOT NULL DEFAULT 0,
    Gender VARCHAR(10) NULL DEFAULT '',
    Country VARCHAR(100) NULL DEFAULT '',
    CountryId INT NOT NULL DEFAULT 0,
    TaxonomyId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ProviderId)
);

CREATE TABLE RampLeads (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Status INT NOT NULL DEFAULT 0,
    ReceivedDateTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ResponseDateTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    ResponseMinutes INT NOT NULL DEFAULT 0,
    FirstName VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    MiddleName VARCHAR(100) NULL DEFAULT '',
    DOB DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Cell VARCHAR(20) NULL DEFAULT '',
    Email VARCHAR(100) NULL DEFAULT '',
    RefSourceId INT NOT NULL DEFAULT 0,
    RefSourceObjId INT NOT NULL DEFAULT 0,
    Notes TEXT NULL,
    PatientNumber VARCHAR(100) NULL DEFAULT '',
    ChartId VARCHAR(100) NULL DEFAULT '',
    Gender VARCHAR(10) NULL DEFAULT '',
    PreferredContactMethod INT NOT NULL DEFAULT 0,
    OpenedByUserId INT NOT NULL DEFAULT 0,
    OpenedOnComputer VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE RampLeadsProceduresOfInterest (
    Id INT NOT NULL AUTO_INCREMENT,
    RampLeadId INT NOT NULL DEFAULT 0,
    ProcedureCategoryId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ReasonDiscount (
    Label VARCHAR(100) NULL DEFAULT '',
    ReasonDiscountId INT NOT NULL AUTO_INCREMENT,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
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
    Zip4 VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    Zip VARCHAR(100) NULL DEFAULT '',
    Middle VARCHAR(100) NULL DEFAULT '',
    NPI VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ReferringDoctorId)
);

CREATE TABLE Reports35 (
    ReportId INT NOT NULL AUTO_INCREMENT,
    Report LONGBLOB NULL,
    ReportSql TEXT NULL,
    ReportName VARCHAR(100) NULL DEFAULT '',
    ReportType INT NOT NULL DEFAULT 0,
    ReportSubType INT NOT NULL DEFAULT 0,
    ReportHelp TEXT NULL,
    ReportSortSql VARCHAR(255) NULL DEFAULT '',
    ReportLanguage VARCHAR(10) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ReportStorageId INT NOT NULL DEFAULT 0,
    ReportSqlStorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ReportId)
);

CREATE TABLE RefSource (
    RefSourceType INT NOT NULL DEFAULT 0,
    RefSourceId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    Description VARCHAR(255) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    SyncToRamp TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (RefSourceId)
);

CREATE TABLE RefSourceItems (
    RefSourceItemId INT NOT NULL AUTO_INCREMENT,
    RefSourceId INT NOT NULL DEFAULT 0,
    ItemName VARCHAR(100) NULL DEFAULT '',
    SyncToRamp TINYINT(1) NOT NULL DEFAULT 0,
    OrderNum INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    mktContactId INT NOT NULL DEFAULT 0,
    mktConversation TEXT NULL,
    PRIMARY KEY (RefSourceItemId)
);

-- The summaries released with a patient's records (ReleaseHistory): one row a release.
CREATE TABLE ReleaseCCRs (
    ReleaseCCRId INT NOT NULL AUTO_INCREMENT,
    ReleaseHistoryId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    CCRText MEDIUMTEXT NULL,
    PRIMARY KEY (ReleaseCCRId)
);

-- The releases of a patient's records: when, by whom, how and to whom.
CREATE TABLE ReleaseHistory (
    ReleaseHistoryId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    ReleaseMethod VARCHAR(100) NULL DEFAULT '',
    ReleaseDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    RecipientName VARCHAR(100) NULL DEFAULT '',
    RecipientEmail VARCHAR(100) NULL DEFAULT '',
    RecipientPhone VARCHAR(100) NULL DEFAULT '',
    RecipientFax VARCHAR(100) NULL DEFAULT '',
    RecipientOrganization VARCHAR(100) NULL DEFAULT '',
    RecipientAddress VARCHAR(255) NULL DEFAULT '',
    ProviderId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ReleaseHistoryId)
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

-- Working hours of appointment resources: a recurrence pattern (frequency, days of week as
-- RecurrencePatternDaysOfWeek, interval), the times of day, and the resources and locations it
-- applies to (or all of them).
CREATE TABLE Schedule (
    Id INT NOT NULL AUTO_INCREMENT,
    StartDate DATE NULL,
    EndDate DATE NULL,
    Closed TINYINT(1) NOT NULL DEFAULT 0,
    StartTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EndTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PatternFrequency INT NOT NULL DEFAULT 0,
    PatternType INT NOT NULL DEFAULT 0,
    PatternDaysOfWeek INT NOT NULL DEFAULT 0,
    PatternDayOfMonth INT NOT NULL DEFAULT 0,
    PatternMonthOfYear INT NOT NULL DEFAULT 0,
    PatternOccurrenceInMonth INT NOT NULL DEFAULT 0,
    PatternInterval INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    AllApptResources TINYINT(1) NOT NULL DEFAULT 0,
    AllFacilities TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ScheduleApptResources (
    ScheduleId INT NOT NULL,
    ApptResourceId INT NOT NULL,
    PRIMARY KEY (ScheduleId, ApptResourceId)
);

-- Time of a schedule kept for some appointment types (or none), in the same pattern form as
-- Schedule.
CREATE TABLE ScheduleBlock (
    Id INT NOT NULL AUTO_INCREMENT,
    StartDate DATE NULL,
    EndDate DATE NULL,
    Name VARCHAR(100) NULL DEFAULT '',
    StartTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EndTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    TimeSlotColor VARCHAR(30) NULL DEFAULT '',
    PatternFrequency INT NOT NULL DEFAULT 0,
    PatternType INT NOT NULL DEFAULT 0,
    PatternDaysOfWeek INT NOT NULL DEFAULT 0,
    PatternDayOfMonth INT NOT NULL DEFAULT 0,
    PatternMonthOfYear INT NOT NULL DEFAULT 0,
    PatternOccurrenceInMonth INT NOT NULL DEFAULT 0,
    PatternInterval INT NOT NULL DEFAULT 0,
    InMyAppointmentNow TINYINT(1) NOT NULL DEFAULT 0,
    OverrideAllowed TINYINT(1) NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    AllApptResources TINYINT(1) NOT NULL DEFAULT 0,
    AllFacilities TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ScheduleBlockApptResources (
    ScheduleBlockId INT NOT NULL,
    ApptResourceId INT NOT NULL,
    PRIMARY KEY (ScheduleBlockId, ApptResourceId)
);

CREATE TABLE ScheduleBlockEventTypes (
    ScheduleBlockId INT NOT NULL,
    EventTypeId INT NOT NULL,
    PRIMARY KEY (ScheduleBlockId, EventTypeId)
);

CREATE TABLE ScheduleBlockExceptions (
    ScheduleBlockId INT NOT NULL,
    ExceptionDate DATE NOT NULL,
    PRIMARY KEY (ScheduleBlockId, ExceptionDate)
);

CREATE TABLE ScheduleBlockFacilities (
    ScheduleBlockId INT NOT NULL,
    FacilityId INT NOT NULL,
    PRIMARY KEY (ScheduleBlockId, FacilityId)
);

CREATE TABLE ScheduleFacilities (
    ScheduleId INT NOT NULL,
    FacilityId INT NOT NULL,
    PRIMARY KEY (ScheduleId, FacilityId)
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
CREATE TABLE Slides (
    SlideId INT NOT NULL AUTO_INCREMENT,
    SlideShowId INT NOT NULL DEFAULT 0,
    SlideTitle VARCHAR(100) NULL DEFAULT '',
    Style INT NOT NULL DEFAULT 0,
    Transition INT NOT NULL DEFAULT 0,
    ShowTime INT NOT NULL DEFAULT 0,
    OrderNum INT NOT NULL DEFAULT 0,
    SlideStorageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (SlideId)
);

CREATE TABLE SlideShows (
    SlideShowId INT NOT NULL AUTO_INCREMENT,
    Title VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (SlideShowId)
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

-- Text kept for reuse; SnippetCategory Sources (5) with CategoryObjectId 1 or 2 holds the prescription or order form.
CREATE TABLE Snippets (
    SnippetId INT NOT NULL AUTO_INCREMENT,
    SnippetCategory INT NOT NULL DEFAULT 0,
    CategoryObjectId INT NOT NULL DEFAULT 0,
    SnippetName VARCHAR(100) NULL DEFAULT '',
    SnippetText TEXT NULL,
    InsertLineBreak TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (SnippetId)
);

-- The tests a lab panel (TestNames) reports one by one.
CREATE TABLE SubTestNames (
    SubTestNameId INT NOT NULL AUTO_INCREMENT,
    SubTestName VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Loinc VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (SubTestNameId)
);

CREATE TABLE SwellIntegration (
    Id INT NOT NULL AUTO_INCREMENT,
    ApiToken VARCHAR(100) NULL DEFAULT '',
    IsConnected TINYINT(1) NOT NULL DEFAULT 0,
    CompanyId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    SSOToken VARCHAR(255) NULL DEFAULT '',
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
    SyncedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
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
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ExternalId VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (TabId)
);

CREATE TABLE TaskCategories (
    TaskCategoryId INT NOT NULL AUTO_INCREMENT,
    CategoryName VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (TaskCategoryId)
);

-- The practice's tasks (call back, send a summary, ...), by category, due at Deadline and done (Status 1) when Finished.
CREATE TABLE Tasks (
    TaskId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    PatientApptId INT NOT NULL DEFAULT 0,
    Category VARCHAR(100) NULL DEFAULT '',
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Deadline DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Finished DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    `Status` INT NOT NULL DEFAULT 0,
    FaxId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    Method VARCHAR(100) NULL DEFAULT '',
    Priority INT NOT NULL DEFAULT 0,
    Notes TEXT NULL,
    AssignedTo INT NOT NULL DEFAULT 0,
    CreatedUserId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    EnteredBy VARCHAR(100) NULL DEFAULT '',
    TaskViewed TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (TaskId)
);

CREATE TABLE TaxTypes (
    TaxTypeId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    Value DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (TaxTypeId)
);

CREATE TABLE TestNames (
    TestNameId INT NOT NULL AUTO_INCREMENT,
    TestName VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Snomed VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (TestNameId)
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

CREATE TABLE TimeClockPayRates (
    TimeClockPayRateId INT NOT NULL AUTO_INCREMENT,
    UserId INT NOT NULL DEFAULT 0,
    FacilityId INT NOT NULL DEFAULT 0,
    PayRate DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (TimeClockPayRateId)
);

CREATE TABLE TimeClockSesions (
    TimeClockSesionId INT NOT NULL AUTO_INCREMENT,
    StartTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    StopTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    WorkedTime INT NOT NULL DEFAULT 0,
    CreatedUserId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    Computer VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    PayRate DECIMAL(12,2) NOT NULL DEFAULT 0,
    TotalPay DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (TimeClockSesionId)
);

-- The insurance invoices' activity as it stood for the scorecards' last refresh (Reports.RefreshInsuranceActivityDetail
-- copies vInsuranceActivityDetail into it), the invoices it leaves a balance on and who owes it.
CREATE TABLE tInsuranceActivityDetail (
    PatientBillId INT NOT NULL DEFAULT 0,
    PatientChargeDetailId INT NOT NULL DEFAULT 0,
    DetailDate DATE NULL,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientInsuranceId INT NOT NULL DEFAULT 0,
    ModifiesBalance INT NOT NULL DEFAULT 0,
    Insurance INT NOT NULL DEFAULT 0,
    DetailType VARCHAR(50) NULL DEFAULT '',
    RealDetailDate DATETIME NULL,
    KEY (PatientChargeDetailId)
);

CREATE TABLE tInsuranceActivityDetailBills (
    PatientBillId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientBillId)
);

CREATE TABLE tInsuranceDebtors (
    PatientBillId INT NOT NULL DEFAULT 0,
    Insurance INT NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0
);

-- Treatment plan templates (pathways): a plan given to a patient starts at StarterTreatmentStageId.
CREATE TABLE TreatmentPlans (
    TreatmentPlanId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    Description TEXT NULL,
    DefaultProviderId INT NOT NULL DEFAULT 0,
    DefaultAnesthId INT NOT NULL DEFAULT 0,
    DefaultNurseId INT NOT NULL DEFAULT 0,
    DefaultCoordinatorId INT NOT NULL DEFAULT 0,
    DefaultFacilityId INT NOT NULL DEFAULT 0,
    DefaultProcFacilityId INT NOT NULL DEFAULT 0,
    DefaultRecoveryFacilityId INT NOT NULL DEFAULT 0,
    StarterTreatmentStageId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    IsProviderRequired TINYINT(1) NOT NULL DEFAULT 0,
    IsAnesthRequired TINYINT(1) NOT NULL DEFAULT 0,
    IsNurseRequired TINYINT(1) NOT NULL DEFAULT 0,
    IsCoordinatorRequired TINYINT(1) NOT NULL DEFAULT 0,
    IsFacilityRequired TINYINT(1) NOT NULL DEFAULT 0,
    IsProcFacilityRequired TINYINT(1) NOT NULL DEFAULT 0,
    IsRecoveryFacilityRequired TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (TreatmentPlanId)
);

CREATE TABLE TreatmentPlanStages (
    TreatmentPlanStageId INT NOT NULL AUTO_INCREMENT,
    TreatmentPlanId INT NOT NULL DEFAULT 0,
    TreatmentStageId INT NOT NULL DEFAULT 0,
    OrderNum INT NOT NULL DEFAULT 0,
    PRIMARY KEY (TreatmentPlanStageId)
);

CREATE TABLE TreatmentPlanSteps (
    TreatmentPlanStepId INT NOT NULL AUTO_INCREMENT,
    TreatmentPlanId INT NOT NULL DEFAULT 0,
    TreatmentStepId INT NOT NULL DEFAULT 0,
    OrderNum INT NOT NULL DEFAULT 0,
    PRIMARY KEY (TreatmentPlanStepId)
);

CREATE TABLE TreatmentStage (
    TreatmentStageId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    Name VARCHAR(100) NULL DEFAULT '',
    ChangePlanStatus INT NOT NULL DEFAULT 0,
    PlanCancelType INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    MarkAsSkipped TINYINT(1) NOT NULL DEFAULT 0,
    Inquiry TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (TreatmentStageId)
);

-- The steps a stage adds to a patient's plan, by Type: 0 when the patient has no e-mail consent, 1 with it.
CREATE TABLE TreatmentStageSteps (
    Id INT NOT NULL AUTO_INCREMENT,
    TreatmentStageId INT NOT NULL DEFAULT 0,
    TreatmentStepId INT NOT NULL DEFAULT 0,
    Type INT NOT NULL DEFAULT 0,
    OrderNum INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE TreatmentSteps (
    TreatmentStepId INT NOT NULL AUTO_INCREMENT,
    StepName VARCHAR(100) NULL DEFAULT '',
    DisplayName VARCHAR(100) NULL DEFAULT '',
    StepType INT NOT NULL DEFAULT 0,
    ObjectId INT NOT NULL DEFAULT 0,
    ObjectId2 INT NOT NULL DEFAULT 0,
    DaysAfter INT NOT NULL DEFAULT 0,
    DaysRelation INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    AssignedToId INT NOT NULL DEFAULT 0,
    TreatmentStageId INT NOT NULL DEFAULT 0,
    StepCategory INT NOT NULL DEFAULT 0,
    AutomaticallyPerform TINYINT(1) NOT NULL DEFAULT 0,
    Message TEXT NULL,
    SkipManualStep TINYINT(1) NOT NULL DEFAULT 0,
    SkipManualStepAfterValue INT NOT NULL DEFAULT 0,
    ChangePlanStatus INT NOT NULL DEFAULT 0,
    PRIMARY KEY (TreatmentStepId)
);

-- The referral sources of the treatment plans, kept per user for the conversion reports' filters
-- (Reports.RefreshResourceDataCache copies vReferralSourceData into it under the user signed in).
CREATE TABLE tReferralSourceData (
    UserId INT NOT NULL DEFAULT 0,
    PatientTreatmentPlanId INT NOT NULL DEFAULT 0,
    RefSourceId INT NOT NULL DEFAULT 0,
    RefObjectId INT NOT NULL DEFAULT 0,
    RefSourceDetail VARCHAR(100) NULL DEFAULT ''
);

CREATE TABLE Triggers (
    Id INT NOT NULL AUTO_INCREMENT,
    CreatedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Type INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    PatientChargeId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    ProcessedDate DATETIME NULL,
    LastPatientIdProcessed VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- The providers last sent to the PelraTo partner with each patient.
CREATE TABLE TriggersPelraToPatientProviders (
    PatientId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PatientId, ProviderId)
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

CREATE TABLE UserCommissionFacilities (
    UserCommissionId INT NOT NULL DEFAULT 0,
    FacilityId INT NOT NULL DEFAULT 0
);

CREATE TABLE UserCommissionInvoiceTypes (
    UserCommissionId INT NOT NULL DEFAULT 0,
    InvoiceTypeId INT NOT NULL DEFAULT 0
);

CREATE TABLE UserCommissionProcedures (
    UserCommissionId INT NOT NULL DEFAULT 0,
    ProcedureId INT NOT NULL DEFAULT 0
);

CREATE TABLE UserCommissionProducts (
    UserCommissionId INT NOT NULL DEFAULT 0,
    ProductId INT NOT NULL DEFAULT 0
);

CREATE TABLE UserCommissions (
    UserCommissionId INT NOT NULL AUTO_INCREMENT,
    UserId INT NOT NULL DEFAULT 0,
    CommissionTypeId INT NOT NULL DEFAULT 0,
    AllInvoiceTypes TINYINT(1) NOT NULL DEFAULT 0,
    AllFacilities TINYINT(1) NOT NULL DEFAULT 0,
    AllProcedures TINYINT(1) NOT NULL DEFAULT 0,
    AllProducts TINYINT(1) NOT NULL DEFAULT 0,
    `From` INT NOT NULL DEFAULT 0,
    Calc INT NOT NULL DEFAULT 0,
    Percent DECIMAL(7,
    3) NOT NULL DEFAULT 0 ,
    Flat DECIMAL(12,2) NOT NULL DEFAULT 0,
    DateStart DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    HasDateEnd TINYINT(1) NOT NULL DEFAULT 0,
    DateEnd DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreateDateTime DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreateUserId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    OriginalUserCommissionId INT NOT NULL DEFAULT 0,
    Version INT NOT NULL DEFAULT 0,
    Category INT NOT NULL DEFAULT 0,
    PRIMARY KEY (UserCommissionId)
);

CREATE TABLE UserCommissionSliding (
    UserCommissionSlidingId INT NOT NULL AUTO_INCREMENT,
    UserCommissionId INT NOT NULL DEFAULT 0,
    Percent DECIMAL(7,
    3) NOT NULL DEFAULT 0 ,
    SlidingStart DECIMAL(12,2) NOT NULL DEFAULT 0,
    SlidingEnd DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (UserCommissionSlidingId)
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
    TelehealthFirstName VARCHAR(100) NULL DEFAULT '',
    TelehealthLastName VARCHAR(100) NULL DEFAULT '',
    TelehealthEmailAddress VARCHAR(100) NULL DEFAULT '',
    CalendarName VARCHAR(100) NULL DEFAULT '',
    GoogleAddress VARCHAR(100) NULL DEFAULT '',
    IsEnrolled TINYINT(1) NOT NULL DEFAULT 0,
    SyncAdditionalFields TINYINT(1) NOT NULL DEFAULT 0,
    AllSyncAppointmentResources TINYINT(1) NOT NULL DEFAULT 0,
    TopsUserId VARCHAR(100) NULL DEFAULT '',
    TopsPassword VARCHAR(100) NULL DEFAULT '',
    TopsPracticeCode VARCHAR(100) NULL DEFAULT '',
    DravaRenUsername VARCHAR(100) NULL DEFAULT '',
    DravaRenPassword VARCHAR(100) NULL DEFAULT '',
    ModernizingMedicineUser VARCHAR(100) NULL DEFAULT '',
    ModernizingMedicinePassword VARCHAR(100) NULL DEFAULT '',
    DirectMessageEmail VARCHAR(100) NULL DEFAULT '',
    SignatureStorageId INT NOT NULL DEFAULT 0,
    LimitProviderReportData TINYINT(1) NOT NULL DEFAULT 0,
    LimitFacilityReportData TINYINT(1) NOT NULL DEFAULT 0,
    TermsAndConditionsAgree TINYINT(1) NOT NULL DEFAULT 0,
    Signature LONGBLOB NULL,
    EmailNowSignature LONGBLOB NULL,
    UserTitle VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(255) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(50) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Zip4 VARCHAR(10) NULL DEFAULT '',
    WorkPhone VARCHAR(50) NULL DEFAULT '',
    PhoneNumber VARCHAR(50) NULL DEFAULT '',
    Fax VARCHAR(50) NULL DEFAULT '',
    ProviderId INT NOT NULL DEFAULT 0,
    DefaultWorkflowView INT NOT NULL DEFAULT 0,
    DefaultPatientView INT NOT NULL DEFAULT 0,
    DefaultDocumentTab INT NOT NULL DEFAULT 0,
    PathwayScheduleView INT NOT NULL DEFAULT 0,
    UserLanguage VARCHAR(20) NULL DEFAULT '',
    AutoTimeout INT NOT NULL DEFAULT 0,
    CommunicationAdmin TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (UserId)
);

-- The resources whose appointments a user's calendar is synced with.
CREATE TABLE UserSyncAppointmentResources (
    UserId INT NOT NULL,
    AppointmentResourceId INT NOT NULL,
    PRIMARY KEY (UserId, AppointmentResourceId)
);

-- The practice-local version row the installed-version fallback reads (Versions.GetJaltaLio).
-- The SQL names two different tables Versions: this one (SELECT * FROM versions, column
-- JaltaLio) and the version names of the practices database ({PracticesPrefix}Versions).
CREATE TABLE Versions (
    Id INT NOT NULL AUTO_INCREMENT,
    JaltaLio VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE WaitListScheduleResource (
    WaitListId INT NOT NULL,
    ApptResourceId INT NOT NULL,
    PRIMARY KEY (WaitListId, ApptResourceId)
);

-- Patients waiting for an earlier or another time: the days of week (1 Monday up to 64 Sunday)
-- and times of day (1 before 8:00 up to 64 after 18:00) they can come, 127 for any.
CREATE TABLE WaitList (
    WaitListId INT NOT NULL AUTO_INCREMENT,
    ApptId INT NOT NULL DEFAULT 0,
    StartTime DATETIME NULL,
    PatientId INT NOT NULL DEFAULT 0,
    EventTypeId INT NOT NULL DEFAULT 0,
    DayOfWeek INT NOT NULL DEFAULT 0,
    TimeOfDay INT NOT NULL DEFAULT 0,
    DateFrom DATETIME NULL,
    DateTo DATETIME NULL,
    Comments TEXT NULL,
    Duration INT NOT NULL DEFAULT 0,
    Archived TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (WaitListId)
);

-- The window of insurance activity that vInsuranceActivityDetail shows (Reports.UpdateZInsuranceActivityDetail replaces
-- it; its callers keep theirs under user 1): activity dated from StartDate to EndDate, of one patient or of all (0).
CREATE TABLE zInsuranceActivityDetail (
    UserId INT NOT NULL DEFAULT 0,
    StartDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    EndDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PatientId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (UserId)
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
    ExternalID VARCHAR(100) NULL DEFAULT '',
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
    Reason TEXT NULL,
    Facility VARCHAR(100) NULL DEFAULT '',
    Provider VARCHAR(100) NULL DEFAULT '',
    Anesthesiologist VARCHAR(100) NULL DEFAULT '',
    Nurse VARCHAR(100) NULL DEFAULT '',
    Coordinator VARCHAR(100) NULL DEFAULT '',
    RefProvider VARCHAR(100) NULL DEFAULT '',
    Comments TEXT NULL,
    CRefProviderId INT NOT NULL DEFAULT 0,
    AnesthesiaType VARCHAR(100) NULL DEFAULT '',
    UserId INT NOT NULL DEFAULT 0,
    SurgeryDuration INT NOT NULL DEFAULT 0,
    CustomProcedures TINYINT(1) NOT NULL DEFAULT 0,
    CustomDiagnosis TINYINT(1) NOT NULL DEFAULT 0,
    CSurgeryId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (CSurgeryId)
);

CREATE TABLE PatientPreCertifications (
    patientprecertificationid INT NOT NULL AUTO_INCREMENT,
    precertificationname VARCHAR(100) NULL DEFAULT '',
    precertificationdate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    certstatus INT NOT NULL DEFAULT 0,
    procfacilityid INT NOT NULL DEFAULT 0,
    inpatient TINYINT(1) NOT NULL DEFAULT 0,
    obs23hrs TINYINT(1) NOT NULL DEFAULT 0,
    outpatient TINYINT(1) NOT NULL DEFAULT 0,
    InsuranceId VARCHAR(100) NULL DEFAULT '',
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
    createduserid INT NOT NULL DEFAULT 0,
    createddate DATETIME NULL,
    diagCode1IcdVersion INT NOT NULL DEFAULT 0,
    diagCode2IcdVersion INT NOT NULL DEFAULT 0,
    diagCode3IcdVersion INT NOT NULL DEFAULT 0,
    diagCode4IcdVersion INT NOT NULL DEFAULT 0,
    diagCode5IcdVersion INT NOT NULL DEFAULT 0,
    diagCode6IcdVersion INT NOT NULL DEFAULT 0,
    diagCode7IcdVersion INT NOT NULL DEFAULT 0,
    diagCode8IcdVersion INT NOT NULL DEFAULT 0,
    diagCode1Description TEXT NULL,
    diagCode2Description TEXT NULL,
    diagCode3Description TEXT NULL,
    diagCode4Description TEXT NULL,
    diagCode5Description TEXT NULL,
    diagCode6Description TEXT NULL,
    diagCode7Description TEXT NULL,
    diagCode8Description TEXT NULL,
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
    Comments TEXT NULL,
    IsSmokingStatus TINYINT(1) NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (socialhistorydescriptionid)
);

CREATE TABLE smokingstatus (
    smokingstatusid INT NOT NULL AUTO_INCREMENT,
    Snomed VARCHAR(100) NULL DEFAULT '',
    recode VARCHAR(100) NULL DEFAULT '',
    label TEXT NULL,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    SocialHistoryDescriptionId INT NOT NULL DEFAULT 0,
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
    deleteddate DATETIME NULL,
    PRIMARY KEY (clinicalfamilyhistoryid)
);

CREATE TABLE familyhistorydescription (
    familyhistorydescriptionID INT NOT NULL AUTO_INCREMENT,
    label TEXT NULL,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Snomed VARCHAR(100) NULL DEFAULT '',
    SyncToMpn TINYINT(1) NOT NULL DEFAULT 0,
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
    UserId INT NOT NULL DEFAULT 0,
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
    Icd9_Code VARCHAR(100) NULL DEFAULT '',
    Snomed_Code VARCHAR(100) NULL DEFAULT '',
    Loinc_Code VARCHAR(100) NULL DEFAULT '',
    HPITemplateId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    diagCodeIcdVersion INT NOT NULL DEFAULT 0,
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
    RecipientName VARCHAR(100) NULL DEFAULT '',
    RecipientEmail VARCHAR(100) NULL DEFAULT '',
    RecipientPhone VARCHAR(100) NULL DEFAULT '',
    RecipientFax VARCHAR(100) NULL DEFAULT '',
    RecipientAddress VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    RecipientAltWorkPhone VARCHAR(100) NULL DEFAULT '',
    RecipientHomePhone VARCHAR(100) NULL DEFAULT '',
    RecipientCellPhone VARCHAR(100) NULL DEFAULT '',
    Notes TEXT NULL,
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    Zip VARCHAR(100) NULL DEFAULT '',
    Zip4 VARCHAR(100) NULL DEFAULT '',
    ExternalId INT NOT NULL DEFAULT 0,
    Vendor TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (RecipientId)
);

CREATE TABLE ClinicalInjectables (
    CInjectableId INT NOT NULL AUTO_INCREMENT,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Injectable VARCHAR(100) NULL DEFAULT '',
    TotalUnits DECIMAL(12,2) NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    Resize TINYINT(1) NOT NULL DEFAULT 0,
    ResizeMaxWidth INT NOT NULL DEFAULT 0,
    StorageId INT NOT NULL DEFAULT 0,
    LastToolUsed INT NOT NULL DEFAULT 0,
    InjectionSitesImage LONGBLOB NULL,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (CInjectableId)
);

CREATE TABLE ClinicalInjectionSites (
    Site VARCHAR(100) NULL DEFAULT '',
    Units DECIMAL(12,2) NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    PatientId INT NOT NULL DEFAULT 0,
    CInjectableId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    CInjectableLotId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    CInjectionSiteId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (CInjectionSiteId)
);

CREATE TABLE ClinicalInjectableLots (
    CInjectableLotId INT NOT NULL AUTO_INCREMENT,
    LotNumber VARCHAR(100) NULL DEFAULT '',
    ExpirationDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Dilution VARCHAR(100) NULL DEFAULT '',
    PatientId INT NOT NULL DEFAULT 0,
    CInjectableId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (CInjectableLotId)
);

CREATE TABLE ClinicalLaserTreatments (
    CLaserTreatmentId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Tech VARCHAR(100) NULL DEFAULT '',
    TreatmentType VARCHAR(100) NULL DEFAULT '',
    Tattoos VARCHAR(100) NULL DEFAULT '',
    PermMakeup VARCHAR(100) NULL DEFAULT '',
    SkinType VARCHAR(100) NULL DEFAULT '',
    SkinTypeLevel VARCHAR(100) NULL DEFAULT '',
    CosmeticsRemoved VARCHAR(100) NULL DEFAULT '',
    PhotosTaken VARCHAR(100) NULL DEFAULT '',
    Comments TEXT NULL,
    UserId INT NOT NULL DEFAULT 0,
    Resize TINYINT(1) NOT NULL DEFAULT 0,
    ResizeMaxWidth INT NOT NULL DEFAULT 0,
    StorageId INT NOT NULL DEFAULT 0,
    LastToolUsed INT NOT NULL DEFAULT 0,
    LaserTreatmentSitesImage LONGBLOB NULL,
    DeletedDate DATETIME NULL,
    PRIMARY KEY (CLaserTreatmentId)
);

CREATE TABLE ClinicalLaserTreatmentAreas (
    PatientId INT NOT NULL DEFAULT 0,
    CLaserTreatmentId INT NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    Area VARCHAR(100) NULL DEFAULT '',
    TreatmentNumber INT NOT NULL DEFAULT 0,
    Jcm2 VARCHAR(100) NULL DEFAULT '',
    MSec VARCHAR(100) NULL DEFAULT '',
    Htz VARCHAR(100) NULL DEFAULT '',
    Spots INT NOT NULL DEFAULT 0,
    SpotSize VARCHAR(100) NULL DEFAULT '',
    Pulse DECIMAL(12,2) NOT NULL DEFAULT 0,
    EyeWearWorn VARCHAR(100) NULL DEFAULT '',
    Erythema VARCHAR(100) NULL DEFAULT '',
    DiscomfortLevel INT NOT NULL DEFAULT 0,
    Comments TEXT NULL,
    FollowUp VARCHAR(100) NULL DEFAULT '',
    UserId INT NOT NULL DEFAULT 0,
    Complications TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    CLaserTreatmentAreaId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (CLaserTreatmentAreaId)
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
    PatientId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CTissueExpanderId)
);

CREATE TABLE ClinicalImplants (
    CImplantId INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Side VARCHAR(100) NULL DEFAULT '',
    DeletedUserId INT NOT NULL DEFAULT 0,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Surgeon VARCHAR(100) NULL DEFAULT '',
    Manufacturer VARCHAR(100) NULL DEFAULT '',
    Product VARCHAR(100) NULL DEFAULT '',
    Volume VARCHAR(100) NULL DEFAULT '',
    Style VARCHAR(100) NULL DEFAULT '',
    CatalogNumber VARCHAR(100) NULL DEFAULT '',
    LotNumber VARCHAR(100) NULL DEFAULT '',
    SerialNumber VARCHAR(100) NULL DEFAULT '',
    Implanted TINYINT(1) NOT NULL DEFAULT 0,
    FillVolume VARCHAR(100) NULL DEFAULT '',
    Comments TEXT NULL,
    UserId INT NOT NULL DEFAULT 0,
    ProductId INT NOT NULL DEFAULT 0,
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
    PrescriptionGuid VARCHAR(64) NULL DEFAULT '',
    RefillRequestGuid VARCHAR(64) NULL DEFAULT '',
    Type VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (PrescriptionId)
);

CREATE TABLE PrescriptionDetails (
    PharmacyGuId VARCHAR(64) NULL DEFAULT '',
    PrescriptionId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    Provider VARCHAR(100) NULL DEFAULT '',
    ProviderID INT NOT NULL DEFAULT 0,
    PrescriberOrderNumber VARCHAR(100) NULL DEFAULT '',
    SureScriptsVerified TINYINT(1) NOT NULL DEFAULT 0,
    PrescriptionCancelled TINYINT(1) NOT NULL DEFAULT 0,
    Status VARCHAR(100) NULL DEFAULT '',
    Destination VARCHAR(100) NULL DEFAULT '',
    ScheduleLevel VARCHAR(100) NULL DEFAULT '',
    FaxJobId VARCHAR(100) NULL DEFAULT '',
    PrescriptionDetailId INT NOT NULL AUTO_INCREMENT,
    UserId INT NOT NULL DEFAULT 0,
    Location VARCHAR(100) NULL DEFAULT '',
    DrugId INT NOT NULL DEFAULT 0,
    MedName VARCHAR(255) NULL DEFAULT '',
    Dispense VARCHAR(100) NULL DEFAULT '',
    Instructions TEXT NULL,
    Refills VARCHAR(100) NULL DEFAULT '',
    Archive VARCHAR(10) NULL DEFAULT '',
    PrescriptionGuid VARCHAR(64) NULL DEFAULT '',
    CMedicationId INT NOT NULL DEFAULT 0,
    ScheduleLevel2 VARCHAR(100) NULL DEFAULT '',
    PrintLeaflet VARCHAR(10) NULL DEFAULT '',
    ResponseCode VARCHAR(10) NULL DEFAULT '',
    ResponseFreeText TEXT NULL,
    SentStatusMessage TEXT NULL,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PrescriptionDetailId)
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
    OrderId INT NOT NULL DEFAULT 0,
    ServiceName VARCHAR(100) NULL DEFAULT '',
    ServiceDetails TEXT NULL,
    ResultTimeUnits INT NOT NULL DEFAULT 0,
    ResultTimeType INT NOT NULL DEFAULT 0,
    ServiceId INT NOT NULL DEFAULT 0,
    Deadline DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    LoincId INT NOT NULL DEFAULT 0,
    Instructions TEXT NULL,
    Indications TEXT NULL,
    Active TINYINT(1) NOT NULL DEFAULT 0,
    ReceivedUserId INT NOT NULL DEFAULT 0,
    OrderServiceId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (OrderServiceId)
);

CREATE TABLE OrderHistology (
    OrderId INT NOT NULL DEFAULT 0
);

CREATE TABLE PatientPermAddress (
    PatientId INT NOT NULL,
    PRIMARY KEY (PatientId)
);

-- A patient's vitamins and supplements; those recommended by a dispensary treatment plan keep its clinic, plan and
-- variant, with the quantities recommended and purchased.
CREATE TABLE ClinicalVitaminsSupplements (
    Id INT NOT NULL AUTO_INCREMENT,
    PatientId INT NOT NULL DEFAULT 0,
    Active TINYINT(1) NOT NULL DEFAULT 0,
    Description TEXT NULL,
    Brand VARCHAR(255) NULL DEFAULT '',
    Instructions TEXT NULL,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    EntryDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    CreatedDate DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    FullscriptClinicId VARCHAR(100) NULL DEFAULT '',
    FullscriptTreatmentPlanId VARCHAR(100) NULL DEFAULT '',
    FullscriptVariantId VARCHAR(100) NULL DEFAULT '',
    FullscriptQuantityRecommended INT NULL,
    FullscriptQuantityPurchased INT NULL,
    PRIMARY KEY (Id)
);

-- Views the billing and report SQL joins. Provider and facility of a bill line: the provider of
-- the bill and the income facility of the line.
CREATE VIEW vPatientChargeDetailProcedureAndFacility AS
    SELECT PatientChargeDetail.PatientChargeDetailId, PatientBills.ProviderId, PatientChargeDetail.IncomeFacilityId AS ServiceFacilityId
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0);

-- Description of a bill or quote line: its own description where it has one (memberships, manual
-- descriptions), else the name of the procedure (charge type 5) or product (6) it sells.
CREATE VIEW vPatientChargeDetailDescriptions AS
    SELECT PatientChargeDetail.PatientChargeDetailId,
        COALESCE(NULLIF(PatientChargeDetail.Description, ''), Procedures.Name, Products.ProductName, '') AS Description
    FROM PatientChargeDetail
    LEFT JOIN Procedures ON (PatientChargeDetail.ChargeTypeId = 5 AND Procedures.ProcedureId = PatientChargeDetail.ProcedureProductId)
    LEFT JOIN Products ON (PatientChargeDetail.ChargeTypeId = 6 AND Products.ProductId = PatientChargeDetail.ProcedureProductId);

-- Location of a bill or quote line: for a bill (flag 0) its product location for a product (charge
-- type 6), its procedure location otherwise; for a quote (flag 1) the quote's income location.
CREATE VIEW vPatientChargeDetailLocations AS
    SELECT PatientChargeDetail.PatientChargeDetailId,
        IFNULL(IF(PatientChargeDetail.BillQuoteFlag = 0, IF(PatientChargeDetail.ChargeTypeId = 6, PatientBills.ProductFacilityId, PatientBills.ProcFacilityId), PatientQuotes.IncomeFacilityId), 0) AS FacilityId
    FROM PatientChargeDetail
    LEFT JOIN PatientBills ON (PatientChargeDetail.BillQuoteFlag = 0 AND PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId)
    LEFT JOIN PatientQuotes ON (PatientChargeDetail.BillQuoteFlag = 1 AND PatientQuotes.PatientQuoteId = PatientChargeDetail.PatientBillQuoteId);

-- Referral sources of a bill: the source that referred its patient, 'None Selected' when none did.
CREATE VIEW vPatientBillsReferralSourceData AS
    SELECT PatientBills.PatientBillId, PatientBills.PatientId, IFNULL(PatientPersonalInfo.RefSourceId, 0) AS RefSourceId,
        IFNULL(RefSource.Label, 'None Selected') AS RefSourceLabel, IFNULL(PatientPersonalInfo.RefSourceDetail, '') AS RefSourceDetail
    FROM PatientBills
    LEFT JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = PatientBills.PatientId)
    LEFT JOIN RefSource ON (RefSource.RefSourceId = PatientPersonalInfo.RefSourceId);

-- What has been paid on a bill line: the payments of its live payments (insurance or patient) made
-- to it.
CREATE VIEW vPatientChargeDetailTotalPaid AS
    SELECT PatientBillPaymentDetail.PatientChargeDetailId, SUM(PatientBillPaymentDetail.Payment) AS TotalPaid
    FROM PatientBillPaymentDetail
    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetail.PatientBillPaymentId AND PatientBillPayments.DeletedUserId = 0)
    GROUP BY PatientBillPaymentDetail.PatientChargeDetailId;

-- Tax settings of a bill line: no tax types and no rates are kept in this schema, so every line
-- comes out untaxed.
CREATE VIEW vPatientChargeDetailTaxes AS
    SELECT PatientChargeDetailId, 0 AS TaxType1, 0 AS TaxType2, 0 AS TaxType1YesNo, 0 AS TaxType2YesNo, 0 AS TaxYesNo,
        0 AS TaxType1Rate, 0 AS TaxType2Rate, 0 AS TaxRate
    FROM PatientChargeDetail;

-- Description of a sales package line: the name of the procedure (charge type 5) or product (6) it sells.
CREATE VIEW vSalesPackageDetailDescriptions AS
    SELECT SalesPackageDetails.SalesPackageDetailId, COALESCE(Procedures.Name, Products.ProductName, '') AS Description
    FROM SalesPackageDetails
    LEFT JOIN Procedures ON (SalesPackageDetails.ChargeTypeId = 5 AND Procedures.ProcedureId = SalesPackageDetails.ProcedureProductId)
    LEFT JOIN Products ON (SalesPackageDetails.ChargeTypeId = 6 AND Products.ProductId = SalesPackageDetails.ProcedureProductId);

-- The activity of the lines of insurance invoices (types 4 and 5), as PatientChargeDetail.GetInsuranceBalanceItems
-- lists it for one invoice: the charge, the patient's once the invoice is billed to the patient (flagged so, or the
-- patient's one active policy, the primary, has paid on it) and the insurance's before; what the insurance paid, moved from that charge to the insurance; every payment, the insurance's or the
-- patient's; and the write-offs. Amounts add to the balance (payments are negative). DetailDate is the invoice's date,
-- by which balances age; RealDetailDate is the day the activity took place.
CREATE VIEW vInsuranceActivityDetailAll AS
    SELECT PatientBills.PatientBillId, PatientChargeDetail.PatientChargeDetailId, CAST(PatientBills.BillDate AS DATE) AS DetailDate,
        PatientChargeDetail.TotalPrice AS Amount, PatientBills.PatientInsuranceId, 1 AS ModifiesBalance, IF(PatientBills.BillToPatient = 1 OR ((SELECT COUNT(*) FROM PatientInsurance WHERE PatientInsurance.PatientId = PatientBills.PatientId
            AND (YEAR(PatientInsurance.ExpiresDt) <= 1900 OR DATE(PatientInsurance.ExpiresDt) >= CURDATE())) = 1 AND EXISTS (SELECT 1 FROM PatientBillPayments
            INNER JOIN PatientInsurance ON (PatientInsurance.PatientInsuranceId = PatientBillPayments.PatientInsuranceId AND PatientInsurance.InsuranceType = 0)
            WHERE PatientBillPayments.PatientBillId = PatientBills.PatientBillId AND PatientBillPayments.DeletedUserId = 0)), 0, 1) AS Insurance,
        'Charge' AS DetailType, PatientBills.BillDate AS RealDetailDate
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    WHERE PatientBills.DeletedUserId = 0 AND PatientBills.Voided = 0 AND PatientBills.InvoiceType IN (4, 5)
    UNION ALL
    SELECT PatientBills.PatientBillId, PatientChargeDetail.PatientChargeDetailId, CAST(PatientBills.BillDate AS DATE),
        -PatientBillPaymentDetail.Payment, PatientBills.PatientInsuranceId, 1, IF(PatientBills.BillToPatient = 1 OR ((SELECT COUNT(*) FROM PatientInsurance WHERE PatientInsurance.PatientId = PatientBills.PatientId
            AND (YEAR(PatientInsurance.ExpiresDt) <= 1900 OR DATE(PatientInsurance.ExpiresDt) >= CURDATE())) = 1 AND EXISTS (SELECT 1 FROM PatientBillPayments
            INNER JOIN PatientInsurance ON (PatientInsurance.PatientInsuranceId = PatientBillPayments.PatientInsuranceId AND PatientInsurance.InsuranceType = 0)
            WHERE PatientBillPayments.PatientBillId = PatientBills.PatientBillId AND PatientBillPayments.DeletedUserId = 0)), 0, 1),
        'Charge', PatientBillPayments.PaymentDate
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    INNER JOIN PatientBillPaymentDetail ON (PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetail.PatientBillPaymentId AND PatientBillPayments.DeletedUserId = 0 AND PatientBillPayments.InsurancePayment = 1)
    WHERE PatientBills.DeletedUserId = 0 AND PatientBills.Voided = 0 AND PatientBills.InvoiceType IN (4, 5)
    UNION ALL
    SELECT PatientBills.PatientBillId, PatientChargeDetail.PatientChargeDetailId, CAST(PatientBills.BillDate AS DATE),
        PatientBillPaymentDetail.Payment, PatientBillPayments.PatientInsuranceId, 1, 1,
        'Insurance Charge', PatientBillPayments.PaymentDate
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    INNER JOIN PatientBillPaymentDetail ON (PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetail.PatientBillPaymentId AND PatientBillPayments.DeletedUserId = 0 AND PatientBillPayments.InsurancePayment = 1)
    WHERE PatientBills.DeletedUserId = 0 AND PatientBills.Voided = 0 AND PatientBills.InvoiceType IN (4, 5)
    UNION ALL
    SELECT PatientBills.PatientBillId, PatientChargeDetail.PatientChargeDetailId, CAST(PatientBills.BillDate AS DATE),
        -PatientBillPaymentDetail.Payment, PatientBillPayments.PatientInsuranceId, 1, PatientBillPayments.InsurancePayment,
        'Payment', PatientBillPayments.PaymentDate
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    INNER JOIN PatientBillPaymentDetail ON (PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetail.PatientBillPaymentId AND PatientBillPayments.DeletedUserId = 0)
    WHERE PatientBills.DeletedUserId = 0 AND PatientBills.Voided = 0 AND PatientBills.InvoiceType IN (4, 5)
    UNION ALL
    SELECT PatientBills.PatientBillId, PatientChargeDetail.PatientChargeDetailId, CAST(PatientBills.BillDate AS DATE),
        -PatientBillWriteOffDetail.PatientWriteOff, 0, 1, 0,
        'Patient Write-Off', PatientBillPayments.PaymentDate
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    INNER JOIN PatientBillWriteOffDetail ON (PatientBillWriteOffDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillWriteOffDetail.PatientBillPaymentId AND PatientBillPayments.DeletedUserId = 0)
    WHERE PatientBills.DeletedUserId = 0 AND PatientBills.Voided = 0 AND PatientBills.InvoiceType IN (4, 5)
    UNION ALL
    SELECT PatientBills.PatientBillId, PatientChargeDetail.PatientChargeDetailId, CAST(PatientBills.BillDate AS DATE),
        -PatientBillWriteOffDetail.InsuranceWriteOff, PatientBills.PatientInsuranceId, 1, 1,
        'Insurance Write-Off', PatientBillPayments.PaymentDate
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    INNER JOIN PatientBillWriteOffDetail ON (PatientBillWriteOffDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillWriteOffDetail.PatientBillPaymentId AND PatientBillPayments.DeletedUserId = 0)
    WHERE PatientBills.DeletedUserId = 0 AND PatientBills.Voided = 0 AND PatientBills.InvoiceType IN (4, 5);

-- That activity in the window of zInsuranceActivityDetail (user 1): taken place from the day of its StartDate to the
-- day of its EndDate, of
-- its patient or of all patients (0).
CREATE VIEW vInsuranceActivityDetail AS
    SELECT vInsuranceActivityDetailAll.*
    FROM vInsuranceActivityDetailAll
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = vInsuranceActivityDetailAll.PatientBillId)
    INNER JOIN zInsuranceActivityDetail ON (zInsuranceActivityDetail.UserId = 1)
    WHERE DATE(vInsuranceActivityDetailAll.RealDetailDate) BETWEEN DATE(zInsuranceActivityDetail.StartDate) AND DATE(zInsuranceActivityDetail.EndDate)
        AND (zInsuranceActivityDetail.PatientId = 0 OR PatientBills.PatientId = zInsuranceActivityDetail.PatientId);

-- Who owes what on each insurance invoice: the patient (Insurance 0) and the insurance (1), from that activity.
CREATE VIEW vInsuranceDebtors AS
    SELECT PatientBillId, Insurance, SUM(Amount) AS Amount
    FROM vInsuranceActivityDetail
    WHERE ModifiesBalance = 1
    GROUP BY PatientBillId, Insurance
    HAVING ROUND(SUM(Amount), 2) != 0;

-- The diagnosis of each line of an insurance invoice: the first of the invoice's codes DiagCode1..DiagCode8 that the
-- line's Diagcode mask points at (bit n-1 for code n), '' when it points at none.
CREATE VIEW vPatientBillInsuranceDiags2 AS
    SELECT PatientChargeDetail.PatientChargeDetailId,
        CASE WHEN PatientChargeDetail.Diagcode & 1 THEN PatientBills.DiagCode1 WHEN PatientChargeDetail.Diagcode & 2 THEN PatientBills.DiagCode2
            WHEN PatientChargeDetail.Diagcode & 4 THEN PatientBills.DiagCode3 WHEN PatientChargeDetail.Diagcode & 8 THEN PatientBills.DiagCode4
            WHEN PatientChargeDetail.Diagcode & 16 THEN PatientBills.DiagCode5 WHEN PatientChargeDetail.Diagcode & 32 THEN PatientBills.DiagCode6
            WHEN PatientChargeDetail.Diagcode & 64 THEN PatientBills.DiagCode7 WHEN PatientChargeDetail.Diagcode & 128 THEN PatientBills.DiagCode8
            ELSE '' END AS Diagnosis
    FROM PatientChargeDetail
    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
    WHERE PatientBills.InvoiceType IN (4, 5);

-- The referral sources of each treatment plan: its first, second and third source with their detail.
CREATE VIEW vReferralSourceData AS
    SELECT PatientTreatmentPlanId, ReferralSourceId AS RefSourceId, RefSourceObjId AS RefObjectId, RefSourceDetail FROM PatientTreatmentPlans WHERE ReferralSourceId > 0
    UNION ALL
    SELECT PatientTreatmentPlanId, ReferralSourceId2, RefSourceObjId2, RefSourceDetail2 FROM PatientTreatmentPlans WHERE ReferralSourceId2 > 0
    UNION ALL
    SELECT PatientTreatmentPlanId, ReferralSourceId3, RefSourceObjId3, RefSourceDetail3 FROM PatientTreatmentPlans WHERE ReferralSourceId3 > 0;

-- The table starts with the row of its own name, which DataSetCaching.Update stamps on every change.
INSERT INTO DataSetCaching (DataSetName, LastModified) VALUES ('DataSetCaching', NOW());

-- The practice's culture (phone numbers are checked by its country code), the one settings row
-- (GlobalSettings is read WHERE GlobalSettingsId = 1) and the user admin
-- that ChangeTo(practice) signs in by default, whose PasswordHash is empty until
-- Users.UpdatePassword sets one.
INSERT INTO Cultures (CultureId, Code) VALUES (1, 'en-US');
INSERT INTO GlobalSettings (GlobalSettingsId, CultureId) VALUES (1, 1);
-- The system lists: the charge item types (their ids are the code's ChargeTypes) and the
-- commission types.
INSERT INTO SystemList (SystemListId, SystemListGroupId, Systemlistgrouplabel, Systemlistlabel) VALUES
    (5, 2, 'Charge Item Type', 'Procedure'), (6, 2, 'Charge Item Type', 'Product'), (7, 2, 'Charge Item Type', 'OR Fee'),
    (8, 2, 'Charge Item Type', 'Anesthesia'), (9, 2, 'Charge Item Type', 'Recovery'), (10, 2, 'Charge Item Type', 'Consignment'),
    (11, 2, 'Charge Item Type', 'Assistant'), (12, 2, 'Charge Item Type', 'Package'), (25, 2, 'Charge Item Type', 'Gift Certificate'),
    (40, 2, 'Charge Item Type', 'Membership'), (41, 9, 'Commission Type', 'Seller'), (42, 9, 'Commission Type', 'Provider');
-- The settings of the web lead form (ConfigRamp.Update changes its one row).
INSERT INTO ConfigRamp (Id) VALUES (1);
-- The coding service settings (ConfigOptumCodeService.Update changes its one row).
INSERT INTO ConfigOptumCodeService (Id) VALUES (1);
INSERT INTO Users (UserId, Username, FirstName, LastName) VALUES (1, 'admin', 'Admin', '');

-- The practice's cloud settings row: the practice it belongs to (a restored database is told its new one).
INSERT INTO JaltaLioCloud (Id, MembershipUserName) VALUES (1, 'demo');
INSERT INTO ConfigMyAppointmentNOW (Id, OnlineBookingLastSynched) VALUES (1, '2000-01-01');

-- The version the database is at (the upgrade scripts change it; practices.sql names the same version).
INSERT INTO Versions (Id, JaltaLio) VALUES (1, '1.0.0.0');

-- Document types that documents are filed under: scanned PDFs, pictures (texted ones too), mails,
-- lab reports (PDF).
INSERT INTO DocumentTypes (DocumentTypeId, DocumentTypeName, Extension) VALUES (1, 'PDF Document', 'pdf'), (2, 'JPEG Image', 'jpg'), (3, 'Email', 'eml'), (4, 'Lab Results', 'pdf');
