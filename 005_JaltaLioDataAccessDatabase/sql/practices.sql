-- The practices database: one row per practice with the cluster its database lives on, and the
-- program versions. 005 reaches these tables as {PracticesPrefix}Name, PracticesPrefix being
-- the name of this database and a dot (jaltalio_practices.). Load it into an empty database.
-- One SQL text names this database as jaltalio_practices instead of the prefix
-- (PracticesVersions.GetJaltaLioVersionByPracticeId), so it reaches it only under that name.
-- Other SQL reads the practices application's own list of practices from the database practices
-- (Practices.Practices, practices.Practices): this file loaded into a database of that name.

CREATE TABLE DBClusters (
    Id INT NOT NULL AUTO_INCREMENT,
    ConnectionStringParam VARCHAR(255) NULL DEFAULT '',
    ReadOnlyConnectionStringParam VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- MembershipUserName is the practice name a sign-in gives. Its database is the connection
-- string base with {practice} replaced by that name in lower case.
CREATE TABLE Practices (
    PracticeId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    DisplayName VARCHAR(100) NULL DEFAULT '',
    MembershipUserName VARCHAR(50) NOT NULL,
    TimeZone VARCHAR(64) NULL DEFAULT '',
    Cloud TINYINT(1) NOT NULL DEFAULT 0,
    GroupId INT NOT NULL DEFAULT 0,
    DBClusterId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    AuthenticationEnabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PracticeId),
    UNIQUE KEY (MembershipUserName)
);

CREATE TABLE MyJaltaLioAutoSync (
    PracticeId INT NOT NULL,
    Enabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PracticeId)
);

CREATE TABLE Programs (
    Id INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(50) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- Version names have four numeric parts: Versions.IsVersionOrMajor reads the third and fourth.
CREATE TABLE Versions (
    Id INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(50) NULL DEFAULT '',
    SortableName VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE PracticesVersions (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    ProgramId INT NOT NULL DEFAULT 0,
    VersionId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- A practice file: its path under the practice folder of the storage client and its extension.
-- The tables that own files keep the Id in a storage id column.
CREATE TABLE Storage (
    Id INT NOT NULL AUTO_INCREMENT,
    Path VARCHAR(255) NULL DEFAULT '',
    Extension VARCHAR(20) NULL DEFAULT '',
    `Timestamp` DATETIME NULL,
    PRIMARY KEY (Id)
);

-- Card payments and financing: the Payrix merchants of each practice (PracticesAppPracticeId is the practice's id in
-- the practices application's own list, the database practices), the merchant of each platform for a provider and a
-- location of a practice (0: any), the cards on file, and the log of every call to the card processor.
CREATE TABLE PayrixMerchants (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticesAppPracticeId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    MerchantId VARCHAR(50) NULL DEFAULT '',
    Name VARCHAR(255) NULL DEFAULT '',
    CreatedDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE MerchantsMapping (
    Id INT NOT NULL AUTO_INCREMENT,
    MerchantId INT NOT NULL DEFAULT 0,
    Platform INT NOT NULL DEFAULT 0,
    FacilityId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PayrixCreditCards (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    FirstName VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    Email VARCHAR(255) NULL DEFAULT '',
    Type VARCHAR(50) NULL DEFAULT '',
    NumberMasked VARCHAR(50) NULL DEFAULT '',
    Token VARCHAR(100) NULL DEFAULT '',
    CreatedDate DATETIME NULL,
    TokenId VARCHAR(50) NULL DEFAULT '',
    ExpirationDate VARCHAR(4) NULL DEFAULT '',
    NameOnCard VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE PayrixTransactions (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    RequestDate DATETIME NULL,
    RequestType VARCHAR(50) NULL DEFAULT '',
    RequestFirst VARCHAR(100) NULL DEFAULT '',
    RequestLast VARCHAR(100) NULL DEFAULT '',
    RequestEmail VARCHAR(255) NULL DEFAULT '',
    RequestCustomerId VARCHAR(50) NULL DEFAULT '',
    RequestPaymentMethod VARCHAR(50) NULL DEFAULT '',
    RequestPaymentNumberMasked VARCHAR(50) NULL DEFAULT '',
    RequestMerchant VARCHAR(50) NULL DEFAULT '',
    RequestTerminal VARCHAR(50) NULL DEFAULT '',
    RequestCreditCardToken VARCHAR(100) NULL DEFAULT '',
    RequestTransactionId VARCHAR(50) NULL DEFAULT '',
    RequestTotal DECIMAL(12,2) NOT NULL DEFAULT 0,
    ResponseDate DATETIME NULL,
    ResponseId VARCHAR(50) NULL DEFAULT '',
    ResponseToken VARCHAR(100) NULL DEFAULT '',
    Error TINYINT(1) NOT NULL DEFAULT 0,
    ErrorMessage TEXT NULL,
    PatientBillId INT NOT NULL DEFAULT 0,
    PatientBillPaymentId INT NOT NULL DEFAULT 0,
    ResponseStatus INT NOT NULL DEFAULT 0,
    ResponseApproved INT NOT NULL DEFAULT 0,
    ResponseSignature INT NOT NULL DEFAULT 0,
    ResponseTip INT NOT NULL DEFAULT 0,
    ResponseTxn VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- Cherry: the practices' API keys and the practices linked to them, the Cherry practices, patients and payments,
-- and the webhook events as they came in (PracticeId 0 until the event's payment has named its practice).
CREATE TABLE CherryApiKeys (
    Id INT NOT NULL AUTO_INCREMENT,
    ApiKey VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE CherryJaltaLioPractices (
    Id INT NOT NULL AUTO_INCREMENT,
    CherryApiKeyId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NULL,
    DeletedDateTime DATETIME NULL,
    DeletedUserId INT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE CherryPractices (
    Id INT NOT NULL AUTO_INCREMENT,
    CherryApiKeyId INT NOT NULL DEFAULT 0,
    CherryPracticeId VARCHAR(50) NULL DEFAULT '',
    CherryPracticeName VARCHAR(255) NULL DEFAULT '',
    CherryPracticeKey VARCHAR(255) NULL DEFAULT '',
    PracticeId INT NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NULL,
    DeletedDateTime DATETIME NULL,
    DeletedUserId INT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE CherryPatients (
    Id INT NOT NULL AUTO_INCREMENT,
    CherryApiKeyId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    CherryPatientId VARCHAR(50) NULL DEFAULT '',
    PhoneNumber VARCHAR(50) NULL DEFAULT '',
    PatientStatus VARCHAR(50) NULL DEFAULT '',
    Balance DECIMAL(12,2) NOT NULL DEFAULT 0,
    BalanceStatus VARCHAR(50) NULL DEFAULT '',
    BalanceValidUntil DATETIME NULL,
    CreatedDateTime DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    LastUpdatedDateTime DATETIME NULL,
    LastUpdatedUserId INT NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NULL,
    DeletedDateTime DATETIME NULL,
    DeletedUserId INT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE CherryPayments (
    Id INT NOT NULL AUTO_INCREMENT,
    CherryApiKeyId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    CherryPracticeId INT NOT NULL DEFAULT 0,
    CherryPatientId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    PatientBillId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    ServiceFacilityId INT NOT NULL DEFAULT 0,
    Amount DECIMAL(12,2) NOT NULL DEFAULT 0,
    CherryResponse TEXT NULL,
    CherryPaymentId VARCHAR(50) NULL,
    CherryPaymentResponse VARCHAR(100) NULL,
    CherryPractice VARCHAR(255) NULL,
    CherryDateCreated DATETIME NULL,
    CherryPurchaseAmount VARCHAR(50) NULL,
    CherryPaymentStatus VARCHAR(50) NULL,
    CherryDateProcessed DATETIME NULL,
    CherryContractId VARCHAR(50) NULL,
    CreatedDateTime DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    LastUpdatedDateTime DATETIME NULL,
    LastUpdatedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE CherryEvents (
    Id INT NOT NULL AUTO_INCREMENT,
    Content MEDIUMTEXT NULL,
    CreatedDate DATETIME NOT NULL,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    ProcessedDate DATETIME NULL,
    Error TINYINT(1) NOT NULL DEFAULT 0,
    ErrorMessage VARCHAR(300) NULL,
    PracticeId INT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- One cluster on the server the connection string names, the program a sign-in reads its version
-- from, and the practice demo (practice.sql holds its database).
INSERT INTO DBClusters (Id, ConnectionStringParam, ReadOnlyConnectionStringParam) VALUES (1, '', '');
INSERT INTO Programs (Id, Name) VALUES (1, 'JaltaLio');
INSERT INTO Versions (Id, Name, SortableName) VALUES (1, '1.0.0.0', '0001.0000.0000.0000');
INSERT INTO Practices (PracticeId, Name, DisplayName, MembershipUserName, TimeZone, Cloud, GroupId, DBClusterId) VALUES (1, 'Demo Practice', 'Demo Practice', 'demo', '+00:00', 0, 0, 1);
INSERT INTO PracticesVersions (PracticeId, ProgramId, VersionId) VALUES (1, 1, 1);
