-- The prescribe service database: each practice's account and site at the e-prescribing service,
-- its prescribers, staff and locations as registered there (JaltaLioId is the id of the provider,
-- user or service facility in the practice database), the prescription networks a prescriber is
-- registered on at a location, the log of the scripts sent, and the drug list the medication
-- history is matched against. JaltaLio.DataAccess.Database names it prescribeservice. Load it into an empty database of
-- that name.

CREATE TABLE practices (
    PracticeId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    MembershipUserName VARCHAR(50) NOT NULL,
    NewCropAccountName VARCHAR(100) NULL DEFAULT '',
    NewCropAccountId VARCHAR(50) NULL DEFAULT '',
    NewCropSiteId VARCHAR(50) NULL DEFAULT '',
    NewCropLicensing INT NOT NULL DEFAULT 0,
    NewCropDBType VARCHAR(20) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    Address VARCHAR(100) NULL DEFAULT '',
    Apt VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(20) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Zip4 VARCHAR(20) NULL DEFAULT '',
    Country VARCHAR(20) NULL DEFAULT '',
    Phone VARCHAR(30) NULL DEFAULT '',
    Fax VARCHAR(30) NULL DEFAULT '',
    PRIMARY KEY (PracticeId)
);

-- Status 3 is a prescriber licensed to prescribe.
CREATE TABLE prescribers (
    PrescriberId INT NOT NULL AUTO_INCREMENT,
    LastName VARCHAR(100) NULL DEFAULT '',
    FirstName VARCHAR(100) NULL DEFAULT '',
    Middle VARCHAR(100) NULL DEFAULT '',
    DeaNumber VARCHAR(30) NULL DEFAULT '',
    DeaActive TINYINT(1) NOT NULL DEFAULT 0,
    DeaExpirationDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    NpiNumber VARCHAR(30) NULL DEFAULT '',
    Upin VARCHAR(30) NULL DEFAULT '',
    LicenseState VARCHAR(20) NULL DEFAULT '',
    LicenseNumber VARCHAR(30) NULL DEFAULT '',
    FreeFormCredentials VARCHAR(100) NULL DEFAULT '',
    JaltaLioId INT NOT NULL DEFAULT 0,
    JaltaLioIdOverride VARCHAR(50) NULL,
    PracticeId INT NOT NULL DEFAULT 0,
    DOB DATETIME NULL,
    Email VARCHAR(100) NULL DEFAULT '',
    Credential INT NOT NULL DEFAULT 0,
    PracticeAddress VARCHAR(100) NULL DEFAULT '',
    PracticePhone VARCHAR(30) NULL DEFAULT '',
    PracticeFax VARCHAR(30) NULL DEFAULT '',
    PracticeEmail VARCHAR(100) NULL DEFAULT '',
    PracticeWebsite VARCHAR(100) NULL DEFAULT '',
    PracticeCity VARCHAR(100) NULL DEFAULT '',
    PracticeState VARCHAR(20) NULL DEFAULT '',
    PracticeZip VARCHAR(20) NULL DEFAULT '',
    ExpirationDate DATETIME NULL,
    Status INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PrescriberId)
);

-- A copy of the prescriber row for each change, with who made it and when.
CREATE TABLE prescriberschanges (
    PrescriberChangesId INT NOT NULL AUTO_INCREMENT,
    PrescriberId INT NOT NULL,
    LastName VARCHAR(100) NULL,
    FirstName VARCHAR(100) NULL,
    Middle VARCHAR(100) NULL,
    DeaNumber VARCHAR(30) NULL,
    DeaActive TINYINT(1) NULL,
    DeaExpirationDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    NpiNumber VARCHAR(30) NULL,
    Upin VARCHAR(30) NULL,
    LicenseState VARCHAR(20) NULL,
    LicenseNumber VARCHAR(30) NULL,
    FreeFormCredentials VARCHAR(100) NULL,
    JaltaLioId INT NULL,
    JaltaLioIdOverride VARCHAR(50) NULL,
    PracticeId INT NULL,
    DOB DATETIME NULL,
    Email VARCHAR(100) NULL,
    Credential INT NULL,
    PracticeAddress VARCHAR(100) NULL,
    PracticePhone VARCHAR(30) NULL,
    PracticeFax VARCHAR(30) NULL,
    PracticeEmail VARCHAR(100) NULL,
    PracticeWebsite VARCHAR(100) NULL,
    PracticeCity VARCHAR(100) NULL,
    PracticeState VARCHAR(20) NULL,
    PracticeZip VARCHAR(20) NULL,
    ExpirationDate DATETIME NULL,
    Status INT NULL,
    Disabled TINYINT(1) NULL,
    `User` VARCHAR(100) NULL,
    CreateDate DATETIME NULL,
    PRIMARY KEY (PrescriberChangesId)
);

CREATE TABLE prescriberlicenses (
    Id INT NOT NULL AUTO_INCREMENT,
    PrescriberId INT NOT NULL,
    License VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE prescriberlicenseschanges (
    Id INT NOT NULL AUTO_INCREMENT,
    PrescriberChangesId INT NOT NULL,
    PrescriberId INT NOT NULL,
    License VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE prescriberboardcertifications (
    Id INT NOT NULL AUTO_INCREMENT,
    PrescriberId INT NOT NULL,
    BoardCertificationId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE prescriberboardcertificationschanges (
    Id INT NOT NULL AUTO_INCREMENT,
    PrescriberChangesId INT NOT NULL,
    PrescriberId INT NOT NULL,
    BoardCertificationId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE providercredentials (
    ProviderCredentialId INT NOT NULL AUTO_INCREMENT,
    Initials VARCHAR(20) NULL DEFAULT '',
    Description VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (ProviderCredentialId)
);

CREATE TABLE staffusers (
    StaffUserId INT NOT NULL AUTO_INCREMENT,
    LastName VARCHAR(100) NULL DEFAULT '',
    FirstName VARCHAR(100) NULL DEFAULT '',
    JaltaLioId INT NOT NULL DEFAULT 0,
    JaltaLioIdOverride VARCHAR(50) NULL,
    PracticeId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (StaffUserId)
);

CREATE TABLE locations (
    LocationId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    Address VARCHAR(100) NULL DEFAULT '',
    City VARCHAR(100) NULL DEFAULT '',
    State VARCHAR(20) NULL DEFAULT '',
    Zip VARCHAR(20) NULL DEFAULT '',
    Zip4 VARCHAR(20) NULL DEFAULT '',
    Country VARCHAR(20) NULL DEFAULT '',
    Phone VARCHAR(30) NULL DEFAULT '',
    Fax VARCHAR(30) NULL DEFAULT '',
    JaltaLioId INT NOT NULL DEFAULT 0,
    JaltaLioIdOverride VARCHAR(50) NULL,
    PracticeId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (LocationId)
);

CREATE TABLE prescriberlocations (
    PrescriberLocationId INT NOT NULL AUTO_INCREMENT,
    PrescriberId INT NOT NULL,
    LocationId INT NOT NULL,
    PracticeId INT NOT NULL,
    PRIMARY KEY (PrescriberLocationId)
);

-- The prescription networks (NetworkId is the service's network mask).
CREATE TABLE networks (
    NetworkId INT NOT NULL,
    Name VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (NetworkId)
);

-- RegistrationStatus A is active.
CREATE TABLE prescriberlocationnetworks (
    PrescriberLocationNetworkId INT NOT NULL AUTO_INCREMENT,
    PrescriberLocationId INT NOT NULL,
    NetworkId INT NOT NULL,
    RegistrationStatus VARCHAR(10) NULL DEFAULT '',
    StartDateTime DATETIME NULL,
    StopDateTime DATETIME NULL,
    PRIMARY KEY (PrescriberLocationNetworkId)
);

CREATE TABLE newcropscriptslog (
    Id INT NOT NULL AUTO_INCREMENT,
    EntryDate DATETIME NOT NULL,
    PracticeId INT NOT NULL DEFAULT 0,
    PrescriberId INT NOT NULL DEFAULT 0,
    LocationId INT NOT NULL DEFAULT 0,
    Script MEDIUMTEXT NULL,
    Error TEXT NULL,
    ErrorMessage TEXT NULL,
    ErrorException TEXT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE medications (
    DrugID INT NOT NULL,
    NDC VARCHAR(20) NULL DEFAULT '',
    PRIMARY KEY (DrugID)
);

-- The practice demo's account and site at the service.
INSERT INTO practices (PracticeId, Name, MembershipUserName, NewCropAccountName, NewCropAccountId, NewCropSiteId) VALUES (1, 'Demo Practice', 'demo', 'Demo Practice', 'demo-account', 'demo-site');
