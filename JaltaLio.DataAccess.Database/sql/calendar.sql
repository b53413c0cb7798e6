-- The calendar sync service database: the practices it serves, each user's Google calendar and
-- the calendar event of each appointment synced (Calendar). JaltaLio.DataAccess.Database names it Calendar. Load it into
-- an empty database of that name.

CREATE TABLE Practices (
    Id INT NOT NULL AUTO_INCREMENT,
    MembershipUserName VARCHAR(50) NOT NULL,
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE Users (
    UserId INT NOT NULL,
    PracticeId INT NOT NULL,
    GoogleCalendarId VARCHAR(255) NULL DEFAULT '',
    GoogleTimeZone VARCHAR(64) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (UserId, PracticeId)
);

CREATE TABLE Appointments (
    Id INT NOT NULL AUTO_INCREMENT,
    UserId INT NOT NULL DEFAULT 0,
    PracticeId INT NOT NULL DEFAULT 0,
    PatientAppointmentId INT NOT NULL DEFAULT 0,
    OfficeAppointmentId INT NOT NULL DEFAULT 0,
    GoogleAppointmentId VARCHAR(255) NULL DEFAULT '',
    PRIMARY KEY (Id)
);

-- The practice demo, served.
INSERT INTO Practices (Id, MembershipUserName) VALUES (1, 'demo');
