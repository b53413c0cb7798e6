-- The patient portal's message database (the code names it myjaltaliomessage): the messages between the portal's
-- patients and their practices. Load it into an empty database of that name.

CREATE TABLE messages (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    PatientId INT NOT NULL DEFAULT 0,
    Date DATETIME NULL,
    Subject VARCHAR(255) NULL DEFAULT '',
    MessageContent TEXT NULL,
    UserId INT NOT NULL DEFAULT 0,
    UserName VARCHAR(100) NULL DEFAULT '',
    FromPatient TINYINT(1) NOT NULL DEFAULT 0,
    FromPractice TINYINT(1) NOT NULL DEFAULT 0,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);
