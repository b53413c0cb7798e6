-- The appointment reminder service database: the practices it serves and the tokens of the
-- reminders sent, which a patient's confirmation link carries (ReminderActions). JaltaLio.DataAccess.Database names it
-- Reminder. Load it into an empty database of that name.

CREATE TABLE Practices (
    Id INT NOT NULL AUTO_INCREMENT,
    MembershipUserName VARCHAR(50) NOT NULL,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE Tokens (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    AppointmentId INT NOT NULL DEFAULT 0,
    AppointmentDate DATETIME NULL,
    AppointmentDateLocal DATETIME NULL,
    Provider VARCHAR(100) NULL DEFAULT '',
    ProviderEmail VARCHAR(100) NULL DEFAULT '',
    PatientEmail VARCHAR(100) NULL DEFAULT '',
    Facility VARCHAR(100) NULL DEFAULT '',
    Subject VARCHAR(255) NULL DEFAULT '',
    Duration INT NOT NULL DEFAULT 0,
    TokenId VARCHAR(32) NOT NULL,
    CreateDate DATETIME NULL,
    PRIMARY KEY (Id)
);

-- The practice demo, served.
INSERT INTO Practices (Id, MembershipUserName) VALUES (1, 'demo');
