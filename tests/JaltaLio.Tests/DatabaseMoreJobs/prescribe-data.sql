-- What e-prescribing needs in a practice (run in its database; {SharedTablesPrefix} is the shared tables database and
-- a dot): a provider who prescribes (its user is admin, so no staff user is sent), a service facility with a full
-- address that is also the practice's address at the prescribe service, and a patient (100) with an address. At the
-- prescribe service the provider's prescriber has been through identity proofing (Status 3).
INSERT INTO {SharedTablesPrefix}ProviderCredentials (ProviderCredentialId, Initials, Description, CanPrescribe) VALUES (1, 'MD', 'Medical Doctor', 1);
INSERT INTO {SharedTablesPrefix}States (Initials, State) VALUES ('IL', 'Illinois');
INSERT INTO Countries (Country, iso3166Alpha2) VALUES ('United States', 'US');
INSERT INTO Providers (ProviderId, UserId, LastName, FirstName, ProviderCredentialId, NPI, License, DEA, Email) VALUES (1, 1, 'Smith', 'John', 1, '1234567893', 'L123', 'AS1234563', 'smith@demo.test');
INSERT INTO ServiceFacilities (ServiceFacilityId, Name, Address, City, State, Zip, Phone, Fax) VALUES (1, 'Main Office', '12 Main St', 'Springfield', 'IL', '62701', '2175550100', '2175550101');
UPDATE JaltaLioCloud SET PrescribeServiceFacilityId = 1 WHERE Id = 1;
INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (100, 'Doe', 'Jane', '1980-02-15');
INSERT INTO PatientPersonalInfo (PatientId, Sex) VALUES (100, 'F');
INSERT INTO PatientPresentAddress (PatientId, Address, City, State, Zip, Country, Cell) VALUES (100, '5 Elm St', 'Springfield', 'IL', '62702', 'United States', '2175550199');
INSERT INTO prescribeservice.prescribers (LastName, FirstName, NpiNumber, JaltaLioId, PracticeId, Status) VALUES ('Smith', 'John', '1234567893', 1, 1, 3);
