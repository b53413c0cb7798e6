-- The shared tables database: reference lists every practice reads, reached as
-- {SharedTablesPrefix}Name, SharedTablesPrefix being the name of this database and a dot
-- (jaltalio_sharedtables.). Load it into an empty database. Holds the tables that the SQL of
-- jobs 1-7 names with that prefix. UserReports names this database as jaltalio_sharedtables
-- instead of the prefix, so it reaches it only under that name.

CREATE TABLE Cpt (
    cpt_code VARCHAR(10) NOT NULL,
    PRIMARY KEY (cpt_code)
);

CREATE TABLE CPT_Set11 (
    cpt_code VARCHAR(10) NOT NULL,
    work_rvu DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (cpt_code)
);

CREATE TABLE ListPatientInsuranceTypes (
    Description TEXT NULL,
    PatientInsuranceTypeId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (PatientInsuranceTypeId)
);

CREATE TABLE ListPlaceOfServices (
    Code VARCHAR(100) NULL DEFAULT '',
    PlaceOfServiceId INT NOT NULL AUTO_INCREMENT,
    PRIMARY KEY (PlaceOfServiceId)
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

CREATE TABLE SkinTypes (
    SkinTypeId INT NOT NULL AUTO_INCREMENT,
    Description TEXT NULL,
    PRIMARY KEY (SkinTypeId)
);
