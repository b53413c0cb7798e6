-- The Booker import service's database: the practices connected to a Booker merchant account, with the
-- merchant's id and the access token of its API. JaltaLio.DataAccess.Database names it booker. Load it into an empty database of that name.

CREATE TABLE Practices (
    PracticeId INT NOT NULL,
    MembershipUserName VARCHAR(50) NOT NULL,
    BookerId VARCHAR(50) NULL DEFAULT '',
    AccessToken VARCHAR(255) NULL DEFAULT '',
    Disabled TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (PracticeId)
);
