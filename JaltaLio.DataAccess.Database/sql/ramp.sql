-- The RAMP service database: the practices that use the marketing service, and the referral sources and
-- procedures of interest each one syncs to it (a practice upgrade syncs them). JaltaLio.DataAccess.Database names it ramp.
-- Load it into an empty database of that name.

CREATE TABLE Practices (
    Id INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(100) NULL DEFAULT '',
    MembershipUserName VARCHAR(50) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE ProcedureOfInterests (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    ProcedureCategoryId INT NOT NULL DEFAULT 0,
    Name VARCHAR(255) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE RefSources (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    RefSourceId INT NOT NULL DEFAULT 0,
    RefSourceObjId INT NOT NULL DEFAULT 0,
    Name VARCHAR(255) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);
