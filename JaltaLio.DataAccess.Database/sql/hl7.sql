-- The HL7 service database: the practices and partners that exchange messages (a partner has
-- ThirdParty set and the application id it sends with in ThirdPartyAppId; AppId is the id the
-- practice side sends to it), the links of a practice to each partner with their facility ids,
-- and the messages (their text is a file in the HL7 folder of the storage, named by date and id)
-- with the responses. JaltaLio.DataAccess.Database names it HL7. Load it into an empty database of that name.

CREATE TABLE Practices (
    Id INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    MembershipUserName VARCHAR(50) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    ThirdParty TINYINT(1) NOT NULL DEFAULT 0,
    ThirdPartyAppId VARCHAR(50) NULL DEFAULT '',
    AppId VARCHAR(50) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

CREATE TABLE PracticeThirdParties (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL,
    ThirdPartyPracticeId INT NOT NULL,
    Enabled TINYINT(1) NOT NULL DEFAULT 0,
    FacilityId VARCHAR(50) NULL DEFAULT '',
    ThirdPartyFacilityId VARCHAR(50) NULL DEFAULT '',
    ThirdPartyFacilityIds VARCHAR(500) NULL DEFAULT '',
    SaveDFTToChargeCapture TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PracticeThirdPartyProviders (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL,
    ThirdPartyPracticeId INT NOT NULL,
    ProviderId INT NOT NULL DEFAULT 0,
    FacilityId VARCHAR(50) NULL DEFAULT '',
    ThirdPartyFacilityId VARCHAR(50) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE PracticeLastIds (
    PracticeId INT NOT NULL,
    LastMessageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (PracticeId)
);

CREATE TABLE Messages (
    Id INT NOT NULL AUTO_INCREMENT,
    CreateDate DATETIME NOT NULL,
    Processed TINYINT(1) NOT NULL DEFAULT 0,
    SenderPracticeId INT NOT NULL,
    ReceiverPracticeId INT NOT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE MessageResponses (
    Id INT NOT NULL AUTO_INCREMENT,
    MessageId INT NOT NULL,
    ResponseText TEXT NULL,
    PRIMARY KEY (Id)
);

-- The practice demo and the partners (each found by its name: JaltaLio_Compass, JaltaLio_TouchMD, JaltaLio_PelraTo,
-- and JaltaLio_MML for DravaRen).
INSERT INTO Practices (Id, Name, MembershipUserName, ThirdParty, ThirdPartyAppId, AppId) VALUES
    (1, 'Demo Practice', 'demo', 0, '', ''),
    (2, 'JaltaLio_Compass', 'compass', 1, 'COMPASS', 'JALTALIO'),
    (3, 'JaltaLio_TouchMD', 'touchmd', 1, 'TOUCHMD', 'JALTALIO'),
    (4, 'JaltaLio_PelraTo', 'pelrato', 1, 'PELRATO', 'JALTALIO'),
    (5, 'JaltaLio_MML', 'dravaren', 1, 'DRAVAREN', 'JALTALIO');
