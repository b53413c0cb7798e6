-- The CareCredit service database: the practices that have the financing integration (Id is the practice's id in
-- the practices application, the database practices; Enable switches it) and their CareCredit merchant accounts
-- (the access token of each kept until TokenValidUntil). JaltaLio.DataAccess.Database names it carecredit. Load it into an empty database of
-- that name.

CREATE TABLE Practices (
    Id INT NOT NULL,
    Name VARCHAR(100) NULL DEFAULT '',
    MembershipUserName VARCHAR(50) NULL DEFAULT '',
    Enable TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);

CREATE TABLE Services (
    Id INT NOT NULL AUTO_INCREMENT,
    PracticeId INT NOT NULL DEFAULT 0,
    MerchantNumber VARCHAR(50) NULL DEFAULT '',
    MerchantNumberMasked VARCHAR(50) NULL DEFAULT '',
    PracticeCode VARCHAR(50) NULL DEFAULT '',
    AuthorizeToken TEXT NULL,
    TokenValidUntil DATETIME NULL,
    Deleted TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (Id)
);
