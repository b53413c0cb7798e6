-- The SMS service database: each practice's numbers and carrier (InterfaceType 0 Twilio, 1
-- Telnyx), the texts sent and received through the carriers, their pictures and the page limits.
-- JaltaLio.DataAccess.Database names it sms. Load it into an empty database of that name.

CREATE TABLE practices (
    Id INT NOT NULL,
    Name VARCHAR(100) NULL DEFAULT '',
    MembershipUserName VARCHAR(50) NOT NULL,
    PhoneNumber VARCHAR(20) NULL,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    InterfaceType INT NOT NULL DEFAULT 0,
    MarketingPhoneNumber VARCHAR(20) NULL DEFAULT '',
    CorrespondencePhoneNumber VARCHAR(20) NULL DEFAULT '',
    MarketingTelnyxProfileId VARCHAR(40) NULL DEFAULT '',
    CorrespondenceTelnyxProfileId VARCHAR(40) NULL DEFAULT '',
    MarketingOrderId INT NOT NULL DEFAULT 0,
    CorrespondenceOrderId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- Date is UTC. MessageId is the carrier's id of the text.
CREATE TABLE messages (
    Id INT NOT NULL AUTO_INCREMENT,
    `Date` DATETIME NOT NULL,
    Body TEXT NULL,
    `From` VARCHAR(20) NULL DEFAULT '',
    `To` VARCHAR(20) NULL DEFAULT '',
    MessageId VARCHAR(64) NULL DEFAULT '',
    PracticeId INT NOT NULL DEFAULT 0,
    IsIncoming TINYINT(1) NOT NULL DEFAULT 0,
    Purpose INT NOT NULL DEFAULT 0,
    InterfaceType INT NOT NULL DEFAULT 0,
    Pages INT NOT NULL DEFAULT 0,
    UpdateInPracticeOnSent TINYINT(1) NOT NULL DEFAULT 0,
    BodySent TEXT NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE imagemessages (
    Id INT NOT NULL AUTO_INCREMENT,
    Content LONGBLOB NULL,
    MediaId VARCHAR(64) NULL DEFAULT '',
    MessageId INT NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- The numbers a practice ordered at Telnyx: Status 0 while pending, then the carrier's status
-- (1 when the number is the practice's).
CREATE TABLE orders (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    TelnyxId VARCHAR(40) NULL DEFAULT '',
    CreatedDate DATETIME NOT NULL,
    PhoneNumber VARCHAR(20) NULL DEFAULT '',
    Status INT NOT NULL DEFAULT 0,
    StatusDate DATETIME NOT NULL,
    StatusDescription VARCHAR(255) NULL DEFAULT '',
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    DeletedDate DATETIME NOT NULL,
    PRIMARY KEY (Id)
);

-- LastDate: the newest incoming Twilio text already downloaded.
CREATE TABLE globalconfigurations (
    Id INT NOT NULL,
    LastDate DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
    MessagePageLimit INT NOT NULL DEFAULT 0,
    MessagePageLimitMaximum INT NOT NULL DEFAULT 0,
    MessagePageLimitAlertPercent DECIMAL(5,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

-- A practice's own page maximum; DeletedDate stays in the year 2000 until it is retired.
CREATE TABLE practicemessagepagelimit (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL,
    MessagePageLimit INT NOT NULL DEFAULT 0,
    MessagePageLimitMaximum INT NOT NULL DEFAULT 0,
    CreatedUserName VARCHAR(50) NULL DEFAULT '',
    DeletedUserName VARCHAR(50) NULL,
    DeletedDate DATETIME NOT NULL DEFAULT '2000-01-01 00:00:00',
    PRIMARY KEY (Id)
);

INSERT INTO globalconfigurations (Id, LastDate, MessagePageLimit, MessagePageLimitMaximum, MessagePageLimitAlertPercent) VALUES (1, '2000-01-01', 1000, 2000, 80);
