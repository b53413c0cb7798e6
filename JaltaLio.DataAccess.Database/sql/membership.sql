-- The membership database: the practices as members of the service and the roles that switch
-- services on for them (Practices.hasRole: SmsService for texting, HL7Service for the HL7
-- interfaces; CreditCardSecurePayNow and CreditCardSecurePayNowPayrix for cards on file, CreditCardNowPayrix for
-- card-in-hand payments on the Payrix terminal). JaltaLio.DataAccess.Database names it membership. Load it into an empty database of that name.

CREATE TABLE my_aspnet_users (
    Id INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(256) NOT NULL,
    PRIMARY KEY (Id)
);

-- The applications that roles belong to (Practices.insertRole adds a role to 'membership').
CREATE TABLE my_aspnet_applications (
    Id INT NOT NULL AUTO_INCREMENT,
    Name VARCHAR(256) NOT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE my_aspnet_roles (
    Id INT NOT NULL AUTO_INCREMENT,
    ApplicationId INT NULL,
    Name VARCHAR(255) NOT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE my_aspnet_usersinroles (
    UserId INT NOT NULL,
    RoleId INT NOT NULL,
    PRIMARY KEY (UserId, RoleId)
);

-- The practice demo with texting, the HL7 interfaces and the Payrix card payments switched on.
INSERT INTO my_aspnet_applications (Id, Name) VALUES (1, 'membership');
INSERT INTO my_aspnet_users (Id, Name) VALUES (1, 'demo');
INSERT INTO my_aspnet_roles (Id, ApplicationId, Name) VALUES (1, 1, 'SmsService'), (2, 1, 'HL7Service'), (3, 1, 'CreditCardSecurePayNow'), (4, 1, 'CreditCardSecurePayNowPayrix'), (5, 1, 'CreditCardNowPayrix');
INSERT INTO my_aspnet_usersinroles (UserId, RoleId) VALUES (1, 1), (1, 2), (1, 3), (1, 4), (1, 5);
