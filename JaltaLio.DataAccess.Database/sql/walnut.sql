-- The Walnut service database: the settings row (Id 1: the most a bill may ask), the platform's session token (Id 1),
-- the Walnut providers (a practice's Walnut account, its keys and session token), their locations, the practices
-- connected to a provider, the practice's location (service facility) for each Walnut location, the bills sent and
-- the log of every call. JaltaLio.DataAccess.Database names it Walnut (the server keeps names in lower case). Load it into an empty database
-- of that name. A provider's token expiry is read before its token; a NULL one asks for a new token.

CREATE TABLE Settings (
    Id INT NOT NULL,
    MaximumLimitAmount DECIMAL(12,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE Tokens (
    Id INT NOT NULL,
    Token TEXT NULL,
    TokenCreatedDateTime DATETIME NULL,
    TokenExpirationDateTime DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE Providers (
    Id INT NOT NULL AUTO_INCREMENT,
    WalnutId VARCHAR(50) NULL DEFAULT '',
    Name VARCHAR(255) NULL DEFAULT '',
    PublicKey VARCHAR(255) NULL DEFAULT '',
    SecretKey VARCHAR(255) NULL DEFAULT '',
    CreatedJaltaLioPracticeId INT NOT NULL DEFAULT 0,
    CreatedJaltaLioUserId INT NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NULL,
    Token TEXT NULL,
    TokenCreatedDateTime DATETIME NULL,
    TokenExpirationDateTime DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
    PRIMARY KEY (Id)
);

CREATE TABLE ProvidersLocations (
    Id INT NOT NULL AUTO_INCREMENT,
    ProviderId INT NOT NULL DEFAULT 0,
    WalnutId VARCHAR(50) NULL DEFAULT '',
    Name VARCHAR(255) NULL DEFAULT '',
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDateTime DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE ProvidersJaltaLioPractices (
    Id INT NOT NULL AUTO_INCREMENT,
    ProviderId INT NOT NULL DEFAULT 0,
    JaltaLioPracticeId INT NOT NULL DEFAULT 0,
    CreatedJaltaLioUserId INT NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedUserId INT NOT NULL DEFAULT 0,
    DeletedDateTime DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE ProvidersLocationsJaltaLioMapping (
    Id INT NOT NULL AUTO_INCREMENT,
    JaltaLioPracticeId INT NOT NULL DEFAULT 0,
    ProvidersLocationsId INT NOT NULL DEFAULT 0,
    JaltaLioPracticeServiceFacilityId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE Bills (
    Id INT NOT NULL AUTO_INCREMENT,
    JaltaLioPracticeId INT NOT NULL DEFAULT 0,
    ProviderLocationId INT NOT NULL DEFAULT 0,
    WalnutId VARCHAR(50) NULL DEFAULT '',
    FirstName VARCHAR(100) NULL DEFAULT '',
    LastName VARCHAR(100) NULL DEFAULT '',
    Dob DATETIME NULL,
    PhoneNumber VARCHAR(50) NULL DEFAULT '',
    Email VARCHAR(255) NULL DEFAULT '',
    AmountDue DECIMAL(12,2) NOT NULL DEFAULT 0,
    TreatmentName VARCHAR(255) NULL DEFAULT '',
    ProviderAddressInfoExtId INT NOT NULL DEFAULT 0,
    TreatmentDate DATETIME NULL,
    DueDate DATETIME NULL,
    BillStatus VARCHAR(50) NULL DEFAULT '',
    CompletedDate DATETIME NULL,
    JaltaLioPatientBillId INT NOT NULL DEFAULT 0,
    JaltaLioPatientBillPaymentId INT NOT NULL DEFAULT 0,
    CreatedDateTime DATETIME NULL,
    LastUpdatedDateTime DATETIME NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE Requests (
    Id INT NOT NULL AUTO_INCREMENT,
    JaltaLioPracticeId INT NOT NULL DEFAULT 0,
    ProviderId INT NOT NULL DEFAULT 0,
    RequestDateTime DATETIME NULL,
    RequestType VARCHAR(50) NULL DEFAULT '',
    RequestContent TEXT NULL,
    ResponseDateTime DATETIME NULL,
    ResponseContent TEXT NULL,
    ResponseError TINYINT(1) NOT NULL DEFAULT 0,
    ResponseErrorMessage TEXT NULL,
    PRIMARY KEY (Id)
);

INSERT INTO Settings (Id, MaximumLimitAmount) VALUES (1, 10000);
