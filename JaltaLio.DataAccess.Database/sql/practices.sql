-- The practices database: one row per practice with the cluster its database lives on, and the
-- program versions. JaltaLio.DataAccess.Database reaches these tables as {PracticesPrefix}Name, PracticesPrefix being
-- the name of this database and a dot (jaltalio_practices.). Load it into an empty database.
-- One SQL text names this database as jaltalio_practices instead of the prefix
-- (PracticesVersions.GetJaltaLioVersionByPracticeId), so it reaches it only under that name.
-- Others name it practices (Practices.Practices: the practice's display name), so it is loaded
-- under that name as well.

-- Cherry (patient financing) accounts and the practices connected to them; a patient's
-- registration reads whether the practice is connected.
-- The practices' keys with the Cherry financing service (a practice without one has no Cherry
-- patients to read).
CREATE TABLE CherryApiKeys (
    Id INT NOT NULL AUTO_INCREMENT,
    ApiKey VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- The webhook's events as Cherry posted them (PracticeId 0 until the event's payment has named its practice).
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

CREATE TABLE CherryJaltaLioPractices (
    Id INT NOT NULL AUTO_INCREMENT,
    CherryApiKeyId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    DeletedDateTime DATETIME NULL,
    DeletedUserId INT NULL,
    PRIMARY KEY (Id)
);

-- The patients and payments of a practice's Cherry connection, and its Cherry practices.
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

CREATE TABLE DBClusters (
    Id INT NOT NULL AUTO_INCREMENT,
    ConnectionStringParam VARCHAR(255) NULL DEFAULT '',
    ReadOnlyConnectionStringParam VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- MembershipUserName is the practice name a sign-in gives. Its database is the connection
-- string base with {practice} replaced by that name in lower case.
CREATE TABLE EFaxEvents (
    Id INT NOT NULL AUTO_INCREMENT,
    Content TEXT NULL,
    CreatedDate DATETIME NULL,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    ProcessedDate DATETIME NULL,
    PracticeId INT NOT NULL DEFAULT 0,
    Type INT NOT NULL DEFAULT 0,
    Error TINYINT(1) NOT NULL DEFAULT 0,
    ErrorMessage TEXT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE EFaxPractices (
    PracticeId INT NOT NULL,
    EFaxUserId VARCHAR(100) NULL DEFAULT '',
    EFaxNumber VARCHAR(50) NULL DEFAULT '',
    EFaxEnabled TINYINT(1) NOT NULL DEFAULT 0,
    MyFaxUser VARCHAR(100) NULL DEFAULT '',
    MyFaxPassword VARCHAR(255) NULL DEFAULT '',
    MyFaxEnabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PracticeId)
);

-- The supplement dispensary's webhook events, as received; each is given the practice whose clinic it names, then processed.
CREATE TABLE FullscriptEvents (
    Id INT NOT NULL AUTO_INCREMENT,
    Content TEXT NULL,
    CreatedDate DATETIME NULL,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    ProcessedDate DATETIME NULL,
    PracticeId INT NOT NULL DEFAULT 0,
    Error TINYINT(1) NOT NULL DEFAULT 0,
    ErrorMessage TEXT NULL,
    PRIMARY KEY (Id)
);

-- The dispensary's patients that practice patients were linked to (by e-mail, in one clinic).
CREATE TABLE FullscriptPatients (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    Email VARCHAR(100) NULL DEFAULT '',
    FullscriptClinicId VARCHAR(100) NULL DEFAULT '',
    FullscriptPatientId VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- A practice user's connection to a dispensary clinic: its name and the user's tokens (expiry in UTC).
CREATE TABLE FullscriptTokens (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    Name VARCHAR(100) NULL DEFAULT '',
    FullscriptClinicId VARCHAR(100) NULL DEFAULT '',
    AccessToken VARCHAR(255) NULL DEFAULT '',
    AccessTokenExpiration DATETIME NULL,
    RefreshToken VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- Groups of practices that share their staff (a password changed in one is changed in all).
CREATE TABLE `Groups` (
    GroupId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (GroupId)
);

-- MembershipUserName is the practice name a sign-in gives. Its database is the connection
-- string base with {practice} replaced by that name in lower case.
CREATE TABLE Practices (
    PracticeId INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    MembershipUserName VARCHAR(50) NOT NULL,
    MembershipPassword VARCHAR(255) NULL DEFAULT '',
    TimeZone VARCHAR(64) NULL DEFAULT '',
    Cloud TINYINT(1) NOT NULL DEFAULT 0,
    GroupId INT NOT NULL DEFAULT 0,
    DBClusterId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    AuthenticationEnabled TINYINT(1) NOT NULL DEFAULT 0,
    MyJaltaLioPracticeId INT NOT NULL DEFAULT 0,
    AuthenticationLastSynched DATETIME NULL,
    OnlineBookingLastSynched DATETIME NULL,
    SupportStatus VARCHAR(50) NULL DEFAULT '',
    DisplayName VARCHAR(100) NULL,
    PRIMARY KEY (PracticeId),
    UNIQUE KEY (MembershipUserName)
);

-- Which locations (FacilityId, 0 for all) of a practice take card payments through which merchant account.
-- The payment processor's merchants of the practices and the locations (or providers) each one
-- takes payments for; a location with a merchant is reported to the booking service.
CREATE TABLE MerchantsMapping (
    Id INT NOT NULL AUTO_INCREMENT,
    MerchantId INT NOT NULL DEFAULT 0,
    Platform INT NOT NULL DEFAULT 0,
    FacilityId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE MyJaltaLioAutoSync (
    PracticeId INT NOT NULL,
    Enabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PracticeId)
);

CREATE TABLE PayrixMerchants (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticesAppPracticeId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    MerchantId VARCHAR(100) NULL DEFAULT '',
    Name VARCHAR(100) NULL DEFAULT '',
    CreatedDate DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- The cards on file (the processor's token and the masked number), and the log of every call to the card processor
-- with what it answered.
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

-- Telehealth: each practice's group with the meeting service, its users' organizer accounts
-- (Key, the token of their sign-in, Status as GoToMeetingUserStatus) and the meeting of each
-- telehealth appointment (soft-deleted with Deleted).
CREATE TABLE PracticeThirdParties (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    GoToMeetingKey VARCHAR(100) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE UsersGoToMeeting (
    PracticeId INT NOT NULL,
    UserId INT NOT NULL,
    `Key` VARCHAR(100) NULL DEFAULT '',
    Token VARCHAR(255) NULL DEFAULT '',
    TokenExpirationDate DATETIME NULL,
    `Status` INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PracticeId, UserId)
);

CREATE TABLE PatientAppointmentsTelehealth (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    UserId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    ThirdPartyId INT NOT NULL DEFAULT 0,
    ThirdPartyAppointmentId VARCHAR(100) NULL DEFAULT '',
    JoinURL VARCHAR(255) NULL DEFAULT '',
    HostURL VARCHAR(255) NULL DEFAULT '',
    CreatedDate DATETIME NULL,
    CreatedUserId INT NOT NULL DEFAULT 0,
    StartTime DATETIME NULL,
    EndTime DATETIME NULL,
    Duration INT NULL DEFAULT 0,
    Subject VARCHAR(255) NULL DEFAULT '',
    OrganizerId INT NULL DEFAULT 0,
    OrganizerLastName VARCHAR(100) NULL DEFAULT '',
    OrganizerFirstName VARCHAR(100) NULL DEFAULT '',
    DownloadUrl VARCHAR(255) NULL DEFAULT '',
    DownloadUrlValidUntil DATETIME NULL,
    ShareUrl VARCHAR(255) NULL DEFAULT '',
    FileSize INT NULL DEFAULT 0,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDate DATETIME NULL,
    DeletedUserId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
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

-- A release bundles one version of each program: a practice moved to a version moves to its release's versions.
CREATE TABLE Releases (
    Id INT NOT NULL AUTO_INCREMENT,
    VersionId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ReleasesVersions (
    Id INT NOT NULL AUTO_INCREMENT,
    ReleaseId INT NOT NULL DEFAULT 0,
    ProgramId INT NOT NULL DEFAULT 0,
    VersionId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- The release package of each program version, a file of the deployment storage (Storage.Id).
CREATE TABLE PublishedVersions (
    Id INT NOT NULL AUTO_INCREMENT,
    ProgramId INT NOT NULL DEFAULT 0,
    VersionId INT NOT NULL DEFAULT 0,
    StorageId INT NOT NULL DEFAULT 0,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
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

-- The practice actions that the upgrade service performs (backups, restores, upgrades, cluster switches): the
-- live row has Id = OriginalId, and each change of it is copied into a row of its history.
CREATE TABLE UpgradeActions (
    Id INT NOT NULL AUTO_INCREMENT,
    OriginalId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    Action INT NOT NULL DEFAULT 0,
    BaseDatabase VARCHAR(100) NULL DEFAULT '',
    StoragePath VARCHAR(255) NULL DEFAULT '',
    Practice VARCHAR(50) NULL DEFAULT '',
    KeepThirdPartyIds TINYINT(1) NOT NULL DEFAULT 0,
    Version VARCHAR(50) NULL DEFAULT '',
    ScheduleDate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00',
    Started TINYINT(1) NOT NULL DEFAULT 0,
    StartedDate DATETIME NULL,
    StatusProgress INT NOT NULL DEFAULT 0,
    StatusMessage TEXT NULL,
    Completed TINYINT(1) NOT NULL DEFAULT 0,
    CompletedDate DATETIME NULL,
    Error TINYINT(1) NOT NULL DEFAULT 0,
    ErrorDate DATETIME NULL,
    ErrorMessage TEXT NULL,
    Canceled TINYINT(1) NOT NULL DEFAULT 0,
    CanceledDate DATETIME NULL,
    ModifiedUsername VARCHAR(50) NULL DEFAULT '',
    ModifiedDate DATETIME NULL,
    DBClusterId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- The service addresses that a practice's cloud settings row takes (JaltaLioCloud.Reset copies those it has).
CREATE TABLE Urls (
    Id INT NOT NULL,
    ReminderServiceApplicationUrl VARCHAR(255) NULL DEFAULT '',
    MyJaltaLioPlusUrl VARCHAR(255) NULL DEFAULT '',
    DirectMessageServiceUrl VARCHAR(255) NULL DEFAULT '',
    MyJaltaLioMyJaltaLioSyncServiceUrl VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- One cluster on the server the connection string names, the program a sign-in reads its version
-- from, and the practice demo (practice.sql holds its database).
INSERT INTO DBClusters (Id, ConnectionStringParam, ReadOnlyConnectionStringParam) VALUES (1, '', '');
INSERT INTO Urls (Id, ReminderServiceApplicationUrl) VALUES (1, '');
INSERT INTO Programs (Id, Name) VALUES (1, 'JaltaLio');
INSERT INTO Versions (Id, Name, SortableName) VALUES (1, '1.0.0.0', '0001.0000.0000.0000');
INSERT INTO Releases (Id, VersionId) VALUES (1, 1);
INSERT INTO ReleasesVersions (ReleaseId, ProgramId, VersionId) VALUES (1, 1, 1);
INSERT INTO Practices (PracticeId, Name, DisplayName, MembershipUserName, TimeZone, Cloud, GroupId, DBClusterId) VALUES (1, 'Demo Practice', 'Demo Practice', 'demo', '+00:00', 0, 0, 1);
INSERT INTO PracticesVersions (PracticeId, ProgramId, VersionId) VALUES (1, 1, 1);
