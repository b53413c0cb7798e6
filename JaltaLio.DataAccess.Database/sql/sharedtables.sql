-- The shared tables database: reference lists every practice reads, reached as
-- {SharedTablesPrefix}Name, SharedTablesPrefix being the name of this database and a dot
-- (jaltalio_sharedtables.). Load it into an empty database. Holds the tables that the SQL of
-- JaltaLio.DataAccess.Database names with that prefix. UserReports names this database as jaltalio_sharedtables
-- instead of the prefix, so it reaches it only under that name.

CREATE TABLE AllergyReactions (
    AllergyReactionId INT NOT NULL AUTO_INCREMENT,
    AllergyReaction VARCHAR(100) NULL DEFAULT '',
    Snomed VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (AllergyReactionId)
);

CREATE TABLE AllergySeverities (
    AllergySeverityId INT NOT NULL AUTO_INCREMENT,
    AllergySeverity VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (AllergySeverityId)
);

-- The mobile carriers a patient's cell phone can be with.
-- The times of day a patient would rather be called at, named in the patient's consents.
CREATE TABLE BestTimeToCall (
    BestTimeToCallId INT NOT NULL AUTO_INCREMENT,
    Label VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (BestTimeToCallId)
);

CREATE TABLE Carriers (
    CarrierId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (CarrierId)
);

CREATE TABLE Cpt (
    cpt_code VARCHAR(10) NOT NULL,
    PRIMARY KEY (cpt_code)
);

CREATE TABLE CPT_Set11 (
    cpt_code VARCHAR(10) NOT NULL,
    work_rvu DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (cpt_code)
);

-- The SNOMED CT concept of an ICD code; a diagnosis with a code found here goes into the CCD under SNOMED CT.
CREATE TABLE ICD_SNOMED (
    Icd_Code VARCHAR(20) NOT NULL,
    Icd_Name VARCHAR(255) NULL DEFAULT '',
    Snomed_Cid VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (Icd_Code)
);

CREATE TABLE ListClaimAdjustmentReasons (
    ClaimAdjustmentReasonId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (ClaimAdjustmentReasonId)
);

CREATE TABLE ListCommunicationMethods (
    CommMethodId INT NOT NULL AUTO_INCREMENT,
    Description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (CommMethodId)
);

-- The health status of a diagnosis (ClinicalDiagnoses.HealthStatusId): SNOMED CT codes of the HL7 HealthStatus value set.
CREATE TABLE ListHealthStatus (
    id INT NOT NULL AUTO_INCREMENT,
    code VARCHAR(20) NULL DEFAULT '',
    description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (id)
);

CREATE TABLE ListImmRoutes (
    id INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(20) NULL DEFAULT '',
    Description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (id)
);

CREATE TABLE ListInsurancePlanClassifications (
    InsurancePlanClassificationId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(20) NULL DEFAULT '',
    Description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (InsurancePlanClassificationId)
);

CREATE TABLE ListInsuredAssignBenefits (
    InsuredAssignBenefitId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(10) NULL DEFAULT '',
    PRIMARY KEY (InsuredAssignBenefitId)
);

CREATE TABLE ListLabResultAbnormalFlags (
    ListLabResultAbnormalFlagsId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(10) NULL DEFAULT '',
    Description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ListLabResultAbnormalFlagsId)
);

CREATE TABLE ListLabResultStatusCodes (
    ListLabResultStatusCodesId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(10) NULL DEFAULT '',
    Description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ListLabResultStatusCodesId)
);

-- Abbrevation is spelt as the SQL spells it.
CREATE TABLE ListLabUnitOfMeasure (
    ListLabUnitOfMeasureId INT NOT NULL AUTO_INCREMENT,
    Abbrevation VARCHAR(50) NULL DEFAULT '',
    Description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ListLabUnitOfMeasureId)
);

CREATE TABLE ListMedicationDrugClass (
    ListMedicationDrugClassId INT NOT NULL AUTO_INCREMENT,
    ConceptName VARCHAR(255) NULL DEFAULT '',
    ConceptCode VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (ListMedicationDrugClassId)
);

-- The order of a patient's policies: InsuranceType 0 is the primary policy, 1 the secondary.
CREATE TABLE ListPatientInsuranceTypes (
    Description TEXT NULL,
    PatientInsuranceTypeId INT NOT NULL,
    Code VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (PatientInsuranceTypeId)
);
INSERT INTO ListPatientInsuranceTypes (PatientInsuranceTypeId, Description) VALUES (0, 'Primary'), (1, 'Secondary');

CREATE TABLE ListPatientReleaseInformations (
    PatientReleaseInformationId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(10) NULL DEFAULT '',
    PRIMARY KEY (PatientReleaseInformationId)
);

CREATE TABLE ListPlaceOfServices (
    Code VARCHAR(100) NULL DEFAULT '',
    PlaceOfServiceId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (PlaceOfServiceId)
);

CREATE TABLE ListRelationships (
    RelationshipId INT NOT NULL AUTO_INCREMENT,
    Description VARCHAR(100) NULL DEFAULT '',
    LastUpdate DATETIME NULL,
    PRIMARY KEY (RelationshipId)
);

CREATE TABLE ListTaxonomies (
    TaxonomyId INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(20) NULL DEFAULT '',
    Type VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (TaxonomyId)
);

-- The codes of the value sets the quality measures name by OID.
CREATE TABLE ListUMLSValueSets (
    Id INT NOT NULL AUTO_INCREMENT,
    Code VARCHAR(20) NULL DEFAULT '',
    UMLSSystemOID VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE Loinc (
    LoincId INT NOT NULL AUTO_INCREMENT,
    LOINC_NUM VARCHAR(20) NULL DEFAULT '',
    LONG_COMMON_NAME VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (LoincId)
);

CREATE TABLE MedicaidFees (
    Id INT NOT NULL AUTO_INCREMENT,
    `Mod` VARCHAR(100) NULL DEFAULT '',
    PaymentRate DECIMAL(12,2) NOT NULL DEFAULT 0,
    Proc VARCHAR(100) NULL DEFAULT '',
    MedicaidAgencyId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE MedicareFees (
    Id INT NOT NULL AUTO_INCREMENT,
    Md VARCHAR(100) NULL DEFAULT '',
    ParFee DECIMAL(12,2) NOT NULL DEFAULT 0,
    Proc VARCHAR(100) NULL DEFAULT '',
    Note VARCHAR(100) NULL DEFAULT '',
    MedicareFeeScheduleId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE MaritalStatus (
    MaritalStatusId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    Code VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (MaritalStatusId)
);

CREATE TABLE PatientLanguages (
    PatientLanguageId INT NOT NULL AUTO_INCREMENT,
    Language VARCHAR(100) NULL DEFAULT '',
    ISO_Code639_2b VARCHAR(10) NULL DEFAULT '',
    PRIMARY KEY (PatientLanguageId)
);

CREATE TABLE ProviderCredentials (
    ProviderCredentialId INT NOT NULL AUTO_INCREMENT,
    Description VARCHAR(100) NULL DEFAULT '',
    RequireSupervising TINYINT(1) NOT NULL DEFAULT 0,
    Initials VARCHAR(20) NULL DEFAULT '',
    CanPrescribe TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (ProviderCredentialId)
);

CREATE TABLE Races (
    RaceId INT NOT NULL AUTO_INCREMENT,
    RaceValue VARCHAR(20) NULL DEFAULT '',
    Description VARCHAR(100) NULL DEFAULT '',
    CompassCode VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (RaceId)
);

CREATE TABLE SkinTypes (
    SkinTypeId INT NOT NULL AUTO_INCREMENT,
    Description TEXT NULL,
    PRIMARY KEY (SkinTypeId)
);

CREATE TABLE States (
    StateId INT NOT NULL AUTO_INCREMENT,
    Initials VARCHAR(2) NULL DEFAULT '',
    State VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (StateId)
);

-- The events the Telnyx webhook posted (a received text is a message.received event), handled in turn.
CREATE TABLE TelnyxEvents (
    Id INT NOT NULL AUTO_INCREMENT,
    Content MEDIUMTEXT NULL,
    CreatedDate DATETIME NULL,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    ProcessedDate DATETIME NULL,
    Error TINYINT(1) NOT NULL DEFAULT 0,
    ErrorMessage TEXT NULL,
    PRIMARY KEY (Id)
);

-- Texting pairs (practice number, patient cell) that stopped texts or proved invalid; REPLACE keeps one row a pair.
CREATE TABLE TextPageUnsuscribed (
    Sender VARCHAR(20) NOT NULL,
    Receiver VARCHAR(20) NOT NULL,
    Unsuscribed TINYINT(1) NOT NULL DEFAULT 0,
    UnsubscribedDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Invalid TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Sender, Receiver)
);

-- The ways a patient communication goes: mail and texts sent are logged under these.
INSERT INTO ListCommunicationMethods (CommMethodId, Description) VALUES (1, 'E-mail'), (2, 'Text');

-- The health statuses a diagnosis can have.
INSERT INTO ListHealthStatus (id, code, description) VALUES (1, '81323004', 'Alive and well'), (2, '313386006', 'In remission'),
    (3, '162467007', 'Symptom free'), (4, '161901003', 'Chronically ill'), (5, '271593001', 'Severely ill'), (6, '21134002', 'Disabled'),
    (7, '161045001', 'Severely disabled');

-- The shared data sets' change stamps, read beside the practice's own (DataSetCaching.Get, GetServerLastModifiedByName).
CREATE TABLE DataSetCaching (
    DataSetId INT NOT NULL AUTO_INCREMENT,
    DataSetName VARCHAR(100) NULL DEFAULT '',
    LastModified DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    PRIMARY KEY (DataSetId)
);

-- The vaccines a patient's immunizations name, read by a document template's data points.
CREATE TABLE Vaccines (
    VaccineId INT NOT NULL AUTO_INCREMENT,
    VaccineName VARCHAR(100) NULL DEFAULT '',
    CVXCode VARCHAR(20) NULL DEFAULT '',
    Description VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (VaccineId)
);

-- Vaccines by their CVX codes.
INSERT INTO Vaccines (VaccineId, VaccineName, CVXCode, Description) VALUES (1, 'Influenza', '141', 'Influenza, seasonal, injectable'),
    (2, 'Tdap', '115', 'Tdap'), (3, 'Hepatitis B', '08', 'Hep B, adolescent or pediatric'), (4, 'MMR', '03', 'MMR'),
    (5, 'Pneumococcal', '33', 'pneumococcal polysaccharide PPV23'), (6, 'Varicella', '21', 'varicella');
