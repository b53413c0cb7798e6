/*
 * Reads and writes one patient's record across the patient tables. It goes through the per-table
 * helpers on Client and, where no helper fits, through parameterized SQL run with Client.Execute,
 * Client.GetDataRow or Client.GetDataSet. Reads pass absent rows, absent columns and NULL fields
 * through value<T>, so they yield a fixed default (empty string, 0, -1, false or 1900-01-01)
 * instead of throwing. Writes usually make sure the target row exists with InsertIfNotExits or
 * CreateIfNeeded before any UPDATE, since an UPDATE on an absent row changes nothing. Several
 * Insert methods simply call their Update counterpart, so both paths behave the same, and the
 * ContactTypes order is the shared index that ties the preferred contact method, the consent
 * columns and the storage place of each contact together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The patient record as one area (about, referral, addresses, contacts, consents, emergency
    /// contact, family, procedures of interest and the lists those screens choose from), over the
    /// patient tables and their own classes. The practice and user arguments name the caller; the
    /// client is already signed in to that practice.
    /// Contact types: "Home", "Cell", "Work", "Email"; the preferred contact method numbers them
    /// 1 to 4 in that order. Address types: "Home" (present address) and "Work" (employer).
    /// </summary>
    public class PatientRecord : DataAccessObject, IPatientRecord
    {
        /// <summary>
        /// Position in this array is the contact's identity across the class. The preferred contact
        /// method stored in the consent is the index plus one (Home 1, Cell 2, Work 3, Email 4),
        /// and arConsent and the switch in UpdateContact use the same index, so reordering it
        /// breaks all three.
        /// </summary>
        private static readonly string[] ContactTypes = { "Home", "Cell", "Work", "Email" };

        /// <summary>
        /// Builds the single-parameter dictionary for queries filtered by ?PatientId; each call
        /// returns a new dictionary.
        /// </summary>
        private static Dictionary<string, object> patient(int nPatientId)
        {
            return new Dictionary<string, object> { { "?PatientId", nPatientId } };
        }

        /// <summary>
        /// Returns defaultValue for a null row, a column the table lacks or a DBNull value, so
        /// callers can pass rows from helpers that may find nothing. Otherwise the value goes
        /// through Convert.ChangeType, so a numeric column can be read as bool or double, and a
        /// value that cannot convert throws rather than falling back. A Nullable target cannot be
        /// produced this way, which is why GetPatient reads LastSeen and NextVisit directly.
        /// </summary>
        private static T value<T>(DataRow row, string column, T defaultValue)
        {
            if (row == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value) return defaultValue;
            return (T)Convert.ChangeType(row[column], typeof(T));
        }

        #region Referral
        /// <summary>
        /// Follows a chain of lookups: the personal info row gives the source fields, and the
        /// other-provider id leads to a referring doctor id, which leads to the doctor's row for
        /// the name. Each step runs only when the previous id is positive, so a patient with no
        /// other provider gets COtherProviderId 0, ReferringDoctorId 0 and an empty provider name
        /// without further queries.
        /// </summary>
        public PatientRecordReferralResponse GetReferral(string practiceMembershipUserName, string user, int PatientId)
        {
            // May be null when the patient has no personal info row; value then yields -1 for the
            // type and ids and "" for the detail.
            DataRow drReferral = Client.PatientPersonalInfo.GetReferralSourceByPatientId(PatientId);
            int nCOtherProviderId = Client.PatientPersonalInfo.GetOtherProviderIdByPatientId(PatientId);
            int nReferringDoctorId = nCOtherProviderId > 0 ? Client.ClinicalOtherProviders.GetReferringDoctorIdById(nCOtherProviderId) : 0;
            DataRow drDoctor = nReferringDoctorId > 0 ? Client.ReferringDoctors.GetById(nReferringDoctorId) : null;
            // Read once so the same id drives both ReferralSourceId and the label lookup. The
            // label is fetched only for ids above 0, so the -1 from a missing row gives "".
            int nRefSourceId = value(drReferral, "RefSourceId", -1);
            return new PatientRecordReferralResponse
            {
                ReferralType = value(drReferral, "RefSourceType", -1),
                ReferralSourceId = nRefSourceId,
                ReferralSource = nRefSourceId > 0 ? Client.RefSource.GetLabelById(nRefSourceId) : "",
                RefSourceObjId = value(drReferral, "RefSourceObjId", -1),
                ReferralDetail = value(drReferral, "RefSourceDetail", ""),
                COtherProviderId = nCOtherProviderId,
                ReferringProvider = drDoctor != null ? value(drDoctor, "Name", "") : "",
                ReferringDoctorId = nReferringDoctorId
            };
        }

        /// <summary>
        /// Forwards to UpdateReferral, which creates the personal info row when needed, so insert
        /// and update are one operation.
        /// </summary>
        public void InsertReferral(string practiceMembershipUserName, string user, int PatientId, int RefSourceId, int RefSourceObjId, string RefSourceDetail, int COtherProviderId)
        {
            UpdateReferral(practiceMembershipUserName, user, PatientId, RefSourceId, RefSourceObjId, RefSourceDetail, COtherProviderId);
        }

        public void UpdateReferral(string practiceMembershipUserName, string user, int PatientId, int RefSourceId, int RefSourceObjId, string RefSourceDetail, int COtherProviderId)
        {
            // Must run first, because the two updates that follow change an existing
            // PatientPersonalInfo row and would have nothing to change for a patient without one.
            Client.PatientPersonalInfo.InsertIfNotExits(PatientId);
            Client.PatientPersonalInfo.UpdateRefSource(PatientId, RefSourceId, RefSourceDetail, RefSourceObjId);
            // The other provider is written apart from the source; GetReferral resolves it back to
            // a referring doctor through ClinicalOtherProviders.
            Client.PatientPersonalInfo.UpdateOtherProvider(PatientId, COtherProviderId);
        }
        #endregion

        /// <summary>
        /// The patient's pharmacy, or none; the response class carries no fields yet.
        /// </summary>
        public PatientRecordPharmacy GetPharmacy(string practiceMembershipUserName, string user, int PatientId)
        {
            // Only whether PharmName is non-empty is used: a blank pharmacy or a missing row
            // returns null, otherwise an empty response object.
            DataRow dr = Client.PatientPersonalInfo.GetPersonalInfoWithPharmacyByPatientId(PatientId);
            return value(dr, "PharmName", "") != "" ? new PatientRecordPharmacy() : null;
        }

        #region Address
        /// <summary>
        /// One entry per address the patient has (present, employer); the response class carries
        /// no fields yet.
        /// </summary>
        public List<PatientRecordAddressResponse> GetAddress(string practiceMembershipUserName, string user, int PatientId)
        {
            var lstAddresses = new List<PatientRecordAddressResponse>();
            // The present and employer addresses are checked independently, and each adds one
            // entry only when its Address column is non-empty. The list therefore holds zero, one
            // or two entries, with the present address first.
            if (value(Client.PatientPresentAddress.GetByPatientId(PatientId), "Address", "") != "") lstAddresses.Add(new PatientRecordAddressResponse());
            if (value(Client.PatientEmployerAddress.GetByPatientId(PatientId), "Address", "") != "") lstAddresses.Add(new PatientRecordAddressResponse());
            return lstAddresses;
        }

        /// <summary>
        /// Same as UpdateAddress; the address rows are created there when missing.
        /// </summary>
        public void InsertAddress(string practiceMembershipUserName, string user, int PatientId, string Type, bool SendRegularMail, string StreetAddress, string Zip, string City, string State, string Country, string Fax)
        {
            UpdateAddress(practiceMembershipUserName, user, PatientId, Type, SendRegularMail, StreetAddress, Zip, City, State, Country, Fax);
        }

        /// <summary>
        /// A nine-digit zip is split into zip and zip+4; a fax is kept for the work address only.
        /// SendRegularMail makes this the mailing
        /// address (consent MailAddressType 1 home, 2 work).
        /// </summary>
        public void UpdateAddress(string practiceMembershipUserName, string user, int PatientId, string Type, bool SendRegularMail, string StreetAddress, string Zip, string City, string State, string Country, string Fax)
        {
            // A null zip becomes "" so the length test cannot throw. Only a value of exactly nine
            // characters is split: "123456789" becomes zip "12345" and zip4 "6789". A
            // ten-character "12345-6789" or a five-digit zip is stored unchanged with an empty
            // zip4, and the characters are not checked to be digits.
            string strZip = Zip ?? "", strZip4 = "";
            if (strZip.Length == 9)
            {
                strZip4 = strZip.Substring(5, 4);
                strZip = strZip.Substring(0, 5);
            }
            // One parameter set serves both tables; the present-address statement simply does not
            // use ?Fax.
            var parameters = new Dictionary<string, object> { { "?PatientId", PatientId }, { "?Address", StreetAddress }, { "?City", City }, { "?State", State }, { "?Zip", strZip }, { "?Zip4", strZip4 }, { "?Country", Country }, { "?Fax", Fax } };
            // Matching is case-insensitive, and any type other than "Work", including null or an
            // unknown label, is written to the present address.
            bool bWork = string.Equals(Type, "Work", StringComparison.OrdinalIgnoreCase);
            if (bWork)
            {
                // The employer row is created before the UPDATE so that a first work address is
                // not lost; InsertIfNotExits does the same for the present address below.
                Client.PatientEmployerAddress.CreateIfNeeded(PatientId);
                Client.Execute("UPDATE PatientEmployerAddress SET Address = ?Address, City = ?City, State = ?State, Zip = ?Zip, Zip4 = ?Zip4, Country = ?Country, Fax = ?Fax WHERE PatientId = ?PatientId", parameters);
            }
            else
            {
                Client.PatientPresentAddress.InsertIfNotExits(PatientId);
                Client.Execute("UPDATE PatientPresentAddress SET Address = ?Address, City = ?City, State = ?State, Zip = ?Zip, Zip4 = ?Zip4, Country = ?Country WHERE PatientId = ?PatientId", parameters);
            }
            // Only a true flag changes the mailing address; false leaves whichever address type
            // the consent already names. The consent row is ensured first, then 2 is written for
            // work and 1 for any other type.
            if (SendRegularMail)
            {
                Client.PatientConsent.CreateIfNeeded(PatientId);
                Client.PatientConsent.UpdateMailAddressType(PatientId, bWork ? 2 : 1, true);
            }
        }
        #endregion

        #region About
        /// <summary>
        /// Loads everything in one query from Patients with LEFT JOINs, so a patient with no
        /// personal info, type, provider, facility, coordinator or employer row still returns a
        /// row, with the joined fields NULL or replaced by their IFNULL defaults. The patient type
        /// is stored as a label, and its id is found by joining PatientTypes on that label.
        /// </summary>
        public PatientRecordAboutResponse GetAbout(string practiceMembershipUserName, string user, int PatientId)
        {
            DataRow dr = Client.GetDataRow(@"SELECT Patients.FirstName, Patients.LastName, Patients.DOB, Patients.DeathDate, PatientPersonalInfo.*,
                    IFNULL(PatientTypes.PatientTypeId, 0) AS PatientTypeId, IFNULL(Providers.Provider, '') AS MainProvider, IFNULL(ServiceFacilities.Name, '') AS MainFacility,
                    IFNULL(CONCAT(Coordinators.LastName, ', ', Coordinators.FirstName), '') AS Coordinator, IFNULL(PatientEmployerAddress.EmployeeStatus, '') AS EmployeeStatus
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = Patients.PatientId)
                    LEFT JOIN PatientTypes ON (PatientTypes.Label = PatientPersonalInfo.PatientType)
                    LEFT JOIN Providers ON (Providers.ProviderId = PatientPersonalInfo.MainProviderId)
                    LEFT JOIN ServiceFacilities ON (ServiceFacilities.ServiceFacilityId = PatientPersonalInfo.MainFacilityId)
                    LEFT JOIN Coordinators ON (Coordinators.CoordinatorId = PatientPersonalInfo.CoordinatorId)
                    LEFT JOIN PatientEmployerAddress ON (PatientEmployerAddress.PatientId = Patients.PatientId)
                WHERE Patients.PatientId = ?PatientId", patient(PatientId));
            // Null only when no Patients row has this id.
            if (dr == null) return null;
            // As in GetReferral, this id is turned into a referring doctor id through
            // ClinicalOtherProviders only when it is positive; otherwise ReferringDoctorId is
            // null.
            int nPrimaryCareProviderId = value(dr, "cprimaryproviderid", 0);
            return new PatientRecordAboutResponse
            {
                FirstName = value(dr, "FirstName", ""),
                MiddleName = value(dr, "MiddleInitial", ""),
                LastName = value(dr, "LastName", ""),
                NickName = value(dr, "NickName", ""),
                FormerName = value(dr, "FormerLastName", ""),
                MotherName = value(dr, "MotherMaidenName", ""),
                DateOfBirth = value(dr, "DOB", new DateTime(1900, 1, 1)),
                DateOfDeath = value(dr, "DeathDate", new DateTime(1900, 1, 1)),
                Gender = value(dr, "Sex", ""),
                SSN = value(dr, "SSN", ""),
                Type = value(dr, "PatientType", ""),
                TypeId = value(dr, "PatientTypeId", 0),
                MainProviderId = value(dr, "MainProviderId", 0),
                MainProvider = value(dr, "MainProvider", ""),
                MainFacilityId = value(dr, "MainFacilityId", 0),
                MainFacility = value(dr, "MainFacility", ""),
                CoordinatorId = value(dr, "CoordinatorId", 0),
                Coordinator = value(dr, "Coordinator", ""),
                PrimaryCareProviderId = nPrimaryCareProviderId,
                ReferringDoctorId = nPrimaryCareProviderId > 0 ? Client.ClinicalOtherProviders.GetReferringDoctorIdById(nPrimaryCareProviderId) : null,
                PrimaryCareProvider = Client.PatientPersonalInfo.GetPrimaryCareProvider(PatientId),
                EmployeeStatus = value(dr, "EmployeeStatus", ""),
                Title = value(dr, "Title", ""),
                IsTransgender = value(dr, "Transgender", false)
            };
        }

        /// <summary>
        /// The patient header: names, demographics, last and next visit, balance and gift cards.
        /// </summary>
        public PatientRecordPatientResponse GetPatient(string practiceMembershipUserName, string user, int PatientId)
        {
            // One query returns the names and demographics plus four correlated subqueries.
            // LastSeen is the latest appointment before the database's NOW() and NextVisit the
            // earliest at or after it, both skipping deleted and cancelled appointments. Balance
            // sums BalanceDue over bills that are not deleted, GiftCards sums RemainingAmount, and
            // IFNULL makes each 0 when nothing matches.
            DataRow dr = Client.GetDataRow(@"SELECT Patients.PatientId, Patients.FirstName, Patients.LastName, Patients.DOB, Patients.DeletedUserId,
                    PatientPersonalInfo.MiddleInitial, PatientPersonalInfo.SSN, PatientPersonalInfo.Sex, PatientPersonalInfo.PatientType, PatientPersonalInfo.Email,
                    PatientPresentAddress.Cell,
                    (SELECT MAX(ApptDate) FROM PatientAppointments WHERE PatientId = Patients.PatientId AND DeletedUserId = 0 AND Cancelled = 0 AND ApptDate < NOW()) AS LastSeen,
                    (SELECT MIN(ApptDate) FROM PatientAppointments WHERE PatientId = Patients.PatientId AND DeletedUserId = 0 AND Cancelled = 0 AND ApptDate >= NOW()) AS NextVisit,
                    (SELECT IFNULL(SUM(BalanceDue), 0) FROM PatientBills WHERE PatientId = Patients.PatientId AND DeletedUserId = 0) AS Balance,
                    (SELECT IFNULL(SUM(RemainingAmount), 0) FROM GiftCards WHERE PatientId = Patients.PatientId) AS GiftCards
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = Patients.PatientId)
                    LEFT JOIN PatientPresentAddress ON (PatientPresentAddress.PatientId = Patients.PatientId)
                WHERE Patients.PatientId = ?PatientId", patient(PatientId));
            // Null when the patient id does not exist.
            if (dr == null) return null;
            DateTime dtDOB = value(dr, "DOB", new DateTime(1900, 1, 1));
            // Age uses the server's date from JaltaLioClock rather than the local clock, and takes
            // only the date part so the time of day has no effect.
            DateTime dtToday = Client.JaltaLioClock.GetServerDateTime().Date;
            // Takes the year difference and subtracts one if this year's birthday is still ahead.
            // Someone born in June and checked in March 24 years later has a birthday, moved
            // forward 24 years, that falls after today, so the age is 24 - 1 = 23; checked in July
            // it is 24. A missing DOB defaults to 1900-01-01 and gives a very large age.
            int nAge = dtToday.Year - dtDOB.Year - (dtToday < dtDOB.AddYears(dtToday.Year - dtDOB.Year) ? 1 : 0);
            // LastSeen and NextVisit are read straight from the row so that no appointment gives
            // null rather than a default date; Archived is true whenever DeletedUserId is
            // non-zero.
            return new PatientRecordPatientResponse
            {
                PatientId = PatientId,
                FirstName = value(dr, "FirstName", ""),
                MiddleName = value(dr, "MiddleInitial", ""),
                LastName = value(dr, "LastName", ""),
                Archived = value(dr, "DeletedUserId", 0) != 0,
                SSN = value(dr, "SSN", ""),
                Gender = value(dr, "Sex", ""),
                DOB = dtDOB,
                Type = value(dr, "PatientType", ""),
                LastSeen = dr["LastSeen"] == DBNull.Value ? null : Convert.ToDateTime(dr["LastSeen"]),
                NextVisit = dr["NextVisit"] == DBNull.Value ? null : Convert.ToDateTime(dr["NextVisit"]),
                Balance = value(dr, "Balance", 0d),
                GiftCards = value(dr, "GiftCards", 0d),
                Age = nAge,
                Cellphone = value(dr, "Cell", ""),
                Email = value(dr, "Email", "")
            };
        }

        /// <summary>
        /// A new patient with the about fields; returns its id.
        /// </summary>
        public int InsertAbout(string practiceMembershipUserName, string user, string FirstName, string MiddleName, string LastName, string NickName, string FormerName, string MotherName, DateTime DateOfBirth, DateTime DateOfDeath, string Gender,
            string SSN, string Type, int MainProviderId, int MainFacilityId, int CoordinatorId, int PrimaryCareProviderId, string OccupationStatus, bool IsTransgender, string Title)
        {
            // The global settings decide whether the new patient's internal id is based on the
            // chart id or on the patient number; a missing settings row or column reads as false
            // for both.
            DataRow drGlobalSettings = Client.GlobalSettings.GetById();
            // Insert returns the new patient's id, which the following UpdateAbout needs; the
            // names and birth date are passed here and written again by UpdateAbout.
            int nPatientId = Client.Patients.Insert(LastName, FirstName, DateOfBirth,
                value(drGlobalSettings, "ChartIdBasedInternalId", false), value(drGlobalSettings, "PatientNumberBasedInternalId", false));
            // Writes the remaining about fields, including personal info and occupation status,
            // through the same path as an edit.
            UpdateAbout(practiceMembershipUserName, user, nPatientId, FirstName, MiddleName, LastName, NickName, FormerName, MotherName, DateOfBirth, DateOfDeath, Gender, SSN, Type,
                MainProviderId, MainFacilityId, CoordinatorId, PrimaryCareProviderId, OccupationStatus, IsTransgender, Title);
            return nPatientId;
        }

        public void UpdateAbout(string practiceMembershipUserName, string user, int PatientId, string FirstName, string MiddleName, string LastName, string NickName, string FormerName, string MotherName, DateTime DateOfBirth, DateTime DateOfDeath, string Gender, string SSN, string Type,
            int MainProviderId, int MainFacilityId, int CoordinatorId, int PrimaryCareProviderId, string OccupationStatus, bool IsTransgender, string Title)
        {
            // All five change flags are true, so every name and date value passed in is written as
            // given.
            Client.Patients.UpdateNamesAndDates(PatientId, LastName, FirstName, DateOfBirth, DateOfDeath, new[] { true, true, true, true, true });
            Client.PatientPersonalInfo.Update(PatientId, MiddleName, NickName, FormerName, MotherName, Gender, SSN, Type, MainProviderId, MainFacilityId, PrimaryCareProviderId, CoordinatorId, IsTransgender, Title);
            // Occupation status is kept on the employer address row as EmployeeStatus, which
            // GetAbout reads back through its join.
            Client.PatientEmployerAddress.UpdateEmployeeStatus(PatientId, OccupationStatus);
        }
        #endregion

        #region Clinical other providers
        /// <summary>
        /// Returns the id the ClinicalOtherProviders insert gives back, the kind of id
        /// UpdateReferral takes as COtherProviderId.
        /// </summary>
        public int InsertClinicalOtherProviders(string practiceMembershipUserName, string user, int PatientId, int ReferringDoctorId, bool ReleaseAllowed, string Relationship, string Comments)
        {
            return Client.ClinicalOtherProviders.Insert(PatientId, ReferringDoctorId, ReleaseAllowed, Relationship, Comments);
        }

        /// <summary>
        /// Both the patient id and the row id go to the helper.
        /// </summary>
        public void UpdateClinicalOtherProviders(string practiceMembershipUserName, string user, int PatientId, int COtherProviderId, int ReferringDoctorId, bool ReleaseAllowed, string Relationship, string Comments)
        {
            Client.ClinicalOtherProviders.Update(PatientId, COtherProviderId, ReferringDoctorId, ReleaseAllowed, Relationship, Comments);
        }

        /// <summary>
        /// Returns the helper's list-view DataSet unchanged.
        /// </summary>
        public DataSet GetClinicalOtherProviders(string practiceMembershipUserName, string user, int nPatientId)
        {
            return Client.ClinicalOtherProviders.GetByPatientForListView(nPatientId);
        }
        #endregion

        #region Contact
        /// <summary>
        /// Home and cell from the present address, work from the employer address and email from
        /// the personal info, each with its permissions from the patient's consent.
        /// </summary>
        public List<PatientRecordContactResponse> GetContact(string practiceMembershipUserName, string user, int PatientId)
        {
            // drAddress and drConsent may be null for a patient without those rows. value then
            // gives "" for phones, false for permissions, 0 for best times and 0 for the preferred
            // method, so no entry is marked primary.
            DataRow drAddress = Client.PatientPresentAddress.GetByPatientId(PatientId);
            DataRow drConsent = Client.PatientConsent.GetById(PatientId);
            int nPreferred = value(drConsent, "PreferredContactMethod", 0);
            // Always four entries in ContactTypes order, even when a value is blank. Flags a type
            // has no consent column for are passed as false: home and work carry no text,
            // reminder, medical or offer flags, and email has no text, voicemail or message flags
            // and no best time.
            return new List<PatientRecordContactResponse>
            {
                contact("Home", value(drAddress, "HomePhone", ""), nPreferred, value(drConsent, "Home", false), false, value(drConsent, "HomeVoicemail", false), value(drConsent, "HomeMessage", false), false, false, false, value(drConsent, "HomeBTCId", 0)),
                contact("Cell", value(drAddress, "Cell", ""), nPreferred, value(drConsent, "Cell", false), value(drConsent, "TextPage", false), value(drConsent, "CellVoicemail", false), value(drConsent, "CellMessage", false),
                    value(drConsent, "TextPageReminder", false), value(drConsent, "TextMedicalAndScheduling", false), value(drConsent, "TextPageMarketing", false), value(drConsent, "CellBTCId", 0)),
                contact("Work", Client.PatientEmployerAddress.GetPhoneByPatientId(PatientId) ?? "", nPreferred, value(drConsent, "Work", false), false, value(drConsent, "WorkVoicemail", false), value(drConsent, "WorkMessage", false), false, false, false, value(drConsent, "WorkBTCId", 0)),
                contact("Email", Client.PatientPersonalInfo.GetEmailByPatientId(PatientId), nPreferred, value(drConsent, "Email", false), false, false, false,
                    value(drConsent, "EmailReminder", false), value(drConsent, "EmailOtherInfo", false), value(drConsent, "EmailMarketing", false), 0)
            };
        }

        /// <summary>
        /// PrimaryMethod compares the stored preferred method with the type's position plus one, so
        /// a preferred value of 3 marks only "Work". BestTimeCall is the best-time id as text, or
        /// "" when it is 0 or below.
        /// </summary>
        private static PatientRecordContactResponse contact(string strType, string strValue, int nPreferred, bool bCall, bool bText, bool bVoicemail, bool bMessage, bool bReminder, bool bMedical, bool bOffers, int nBestTime)
        {
            return new PatientRecordContactResponse
            {
                Type = strType, Value = strValue, PrimaryMethod = nPreferred == Array.IndexOf(ContactTypes, strType) + 1, PermissionToCall = bCall, PermissionToText = bText,
                LeaveVoicemail = bVoicemail, LeaveMessageAnotherPerson = bMessage, AppointmentReminder = bReminder, MedicalInformation = bMedical, SpecialOffers = bOffers,
                BestTimeCall = nBestTime > 0 ? nBestTime.ToString() : ""
            };
        }

        /// <summary>
        /// Same as UpdateContact, which creates whatever rows it needs.
        /// </summary>
        public void InsertContact(string practiceMembershipUserName, string user, int PatientId, string Type, string Value, bool PrimaryMethod, bool PermissionToCall, bool PermissionToText, bool LeaveVoicemail, bool LeaveMessageAnotherPerson,
            bool AppointmentReminder, bool MedicalInformation, bool SpecialOffers, string BestTimeCall)
        {
            UpdateContact(practiceMembershipUserName, user, PatientId, Type, Value, PrimaryMethod, PermissionToCall, PermissionToText, LeaveVoicemail, LeaveMessageAnotherPerson, AppointmentReminder, MedicalInformation, SpecialOffers, BestTimeCall);
        }

        /// <summary>
        /// Writes the contact's value where GetContact reads it and its permissions to the consent
        /// columns of that type; an unknown type changes nothing.
        /// </summary>
        public void UpdateContact(string practiceMembershipUserName, string user, int PatientId, string Type, string Value, bool PrimaryMethod, bool PermissionToCall, bool PermissionToText, bool LeaveVoicemail, bool LeaveMessageAnotherPerson,
            bool AppointmentReminder, bool MedicalInformation, bool SpecialOffers, string BestTimeCall)
        {
            // The lookup is case-insensitive, so "cell" and "CELL" both map to 1. Null or any
            // other text gives -1, and the method returns before any write.
            int nType = Array.FindIndex(ContactTypes, t => string.Equals(t, Type, StringComparison.OrdinalIgnoreCase));
            if (nType < 0) return;
            // A BestTimeCall that is empty, null or not a number leaves nBestTime at 0.
            int.TryParse(BestTimeCall, out int nBestTime);
            var parameters = new Dictionary<string, object> { { "?PatientId", PatientId }, { "?Call", PermissionToCall }, { "?Text", PermissionToText }, { "?Voicemail", LeaveVoicemail },
                { "?Message", LeaveMessageAnotherPerson }, { "?Reminder", AppointmentReminder }, { "?Medical", MedicalInformation }, { "?Offers", SpecialOffers }, { "?BestTime", nBestTime } };
            // Holds one SET clause per contact type in ContactTypes order, so arConsent[nType]
            // picks the columns for the type. Only these fixed strings are joined into the SQL,
            // and every value goes through the parameters. For email the call permission lands in
            // the Email column, and no best time is kept.
            string[] arConsent =
            {
                "Home = ?Call, HomeVoicemail = ?Voicemail, HomeMessage = ?Message, HomeBTCId = ?BestTime",
                "Cell = ?Call, TextPage = ?Text, CellVoicemail = ?Voicemail, CellMessage = ?Message, TextPageReminder = ?Reminder, TextMedicalAndScheduling = ?Medical, TextPageMarketing = ?Offers, CellBTCId = ?BestTime",
                "Work = ?Call, WorkVoicemail = ?Voicemail, WorkMessage = ?Message, WorkBTCId = ?BestTime",
                "Email = ?Call, EmailReminder = ?Reminder, EmailOtherInfo = ?Medical, EmailMarketing = ?Offers"
            };
            // Ensures the consent row exists so the UPDATE has a row to change.
            Client.PatientConsent.CreateIfNeeded(PatientId);
            Client.Execute("UPDATE PatientConsent SET " + arConsent[nType] + " WHERE PatientId = ?PatientId", parameters);
            // A true PrimaryMethod writes this type's number (index plus one). False leaves the
            // stored preferred method as it is, even if it currently names this type.
            if (PrimaryMethod) Client.PatientConsent.UpdatePreferredContactMethod(PatientId, nType + 1);

            // Stores the contact value where GetContact reads it: home and cell on the present
            // address, which is created first if missing, work through the employer address
            // helper, and email on the personal info.
            switch (nType)
            {
                case 0:
                    Client.PatientPresentAddress.InsertIfNotExits(PatientId);
                    Client.PatientPresentAddress.UpdateHomePhone(PatientId, Value);
                    break;
                case 1:
                    Client.PatientPresentAddress.InsertIfNotExits(PatientId);
                    Client.PatientPresentAddress.UpdateCell(PatientId, Value);
                    break;
                case 2:
                    Client.PatientEmployerAddress.UpdatePhone(PatientId, Value);
                    break;
                default:
                    Client.PatientPersonalInfo.UpdateEmail(PatientId, Value);
                    break;
            }
        }
        #endregion

        #region Photo consent
        /// <summary>
        /// A missing consent row yields the defaults: 1900-01-01 for the date, "" for the
        /// limitation and false for each use.
        /// </summary>
        public PatientRecordPhotoConsentResponse GetPhotoConsent(string practiceMembershipUserName, string user, int PatientId)
        {
            DataRow dr = Client.PatientConsent.GetById(PatientId);
            return new PatientRecordPhotoConsentResponse
            {
                PatientId = PatientId,
                DateOfConsent = value(dr, "photosdate", new DateTime(1900, 1, 1)),
                PhotoLimitationDetails = value(dr, "photolimitation", ""),
                MedicalUse = value(dr, "photosmedical", false),
                OfficeUse = value(dr, "photosoffice", false),
                InternetUse = value(dr, "photosinternet", false)
            };
        }

        /// <summary>
        /// Forwards to UpdatePhotoConsent.
        /// </summary>
        public void InsertPhotoConsent(string practiceMembershipUserName, string user, int PatientId, DateTime DateOfConsent, string PhotoLimitationDetails, bool MedicalUse, bool OfficeUse, bool InternetUse)
        {
            UpdatePhotoConsent(practiceMembershipUserName, user, PatientId, DateOfConsent, PhotoLimitationDetails, MedicalUse, OfficeUse, InternetUse);
        }

        /// <summary>
        /// The uses and the limitation text go through the consent helper. The consent date is set
        /// afterwards by a separate UPDATE on the same row.
        /// </summary>
        public void UpdatePhotoConsent(string practiceMembershipUserName, string user, int PatientId, DateTime DateOfConsent, string PhotoLimitationDetails, bool MedicalUse, bool OfficeUse, bool InternetUse)
        {
            Client.PatientConsent.UpdatePhotoLimitation(PatientId, MedicalUse, OfficeUse, InternetUse, PhotoLimitationDetails);
            Client.Execute("UPDATE PatientConsent SET photosdate = ?Date WHERE PatientId = ?PatientId", new Dictionary<string, object> { { "?PatientId", PatientId }, { "?Date", DateOfConsent } });
        }
        #endregion

        #region Emergency contact
        /// <summary>
        /// Returns the helper's row as is, without mapping it to a response.
        /// </summary>
        public DataRow GetEmergencyContact(string practiceMembershipUserName, string user, int PatientId)
        {
            return Client.PatientEmergencyContact.GetByPatientId(PatientId);
        }

        /// <summary>
        /// Forwards to UpdateEmergencyContact, where the emergency contact row is created if
        /// needed.
        /// </summary>
        public void InsertEmergencyContact(string practiceMembershipUserName, string user, int PatientId, string FirstName, string LastName, string MiddleName, string NickName, string StreetAddress, string AptNumber, string Zip, string City, string State,
            string Country, string HomePhone, string CellPhone, string WorkPhone)
        {
            UpdateEmergencyContact(practiceMembershipUserName, user, PatientId, FirstName, LastName, MiddleName, NickName, StreetAddress, AptNumber, Zip, City, State, Country, HomePhone, CellPhone, WorkPhone);
        }

        /// <summary>
        /// Writes the names, address and phones; the relationship and the international prefixes
        /// stay as they are.
        /// </summary>
        public void UpdateEmergencyContact(string practiceMembershipUserName, string user, int PatientId, string FirstName, string LastName, string MiddleName, string NickName, string StreetAddress, string AptNumber, string Zip, string City, string State,
            string Country, string HomePhone, string CellPhone, string WorkPhone)
        {
            // Same zip rule as UpdateAddress: exactly nine characters are split into five and
            // four, and anything else is kept whole with an empty zip4.
            string strZip = Zip ?? "", strZip4 = "";
            if (strZip.Length == 9)
            {
                strZip4 = strZip.Substring(5, 4);
                strZip = strZip.Substring(0, 5);
            }
            // Flags 1 to 19 in the order of Update's arguments: relationship, nick name, last, first,
            // middle, address, apt, city, state, zip, zip4, home, work, country, home intl, work intl,
            // relationship id, cell intl, cell.
            bool[] changed = { false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true };
            // Created before Update so that a patient's first emergency contact has a row to write
            // into.
            Client.PatientEmergencyContact.CreateIfNeeded(PatientId);
            // A null State is passed as "", while the other arguments go through as given.
            Client.PatientEmergencyContact.Update(PatientId, "", NickName, LastName, FirstName, MiddleName, StreetAddress, AptNumber, City, State ?? "", strZip, strZip4, HomePhone, WorkPhone, Country, "", "", 0, "", CellPhone, changed);
        }
        #endregion

        #region Lists
        /// <summary>
        /// Each list method returns the helper's DataSet unchanged. Providers and facilities come
        /// from the GetNotDisabled helpers, the rest from the plain getters.
        /// </summary>
        public DataSet GetCountries(string practiceMembershipUserName, string user) { return Client.Countries.Get(); }
        public DataSet GetRelationships(string practiceMembershipUserName, string user) { return Client.ListRelationships.Get(); }
        public DataSet GetStates(string practiceMembershipUserName, string user) { return Client.States.Get(); }
        public DataSet GetPatientTypes(string practiceMembershipUserName, string user) { return Client.PatientTypes.Get(); }
        public DataSet GetCoordinators(string practiceMembershipUserName, string user) { return Client.Coordinators.Get(); }
        public DataSet GetProviders(string practiceMembershipUserName, string user) { return Client.Providers.GetNotDisabled(); }
        public DataSet GetRefSource(string practiceMembershipUserName, string user) { return Client.RefSource.Get(); }
        public DataSet GetFacilities(string practiceMembershipUserName, string user) { return Client.ServiceFacilities.GetNotDisabled(); }
        public DataSet GetProceduresOfInterest(string practiceMembershipUserName, string user) { return Client.PatientProceduresOfInterest2.GetForListView(); }

        /// <summary>
        /// The details a referral source offers by its type: patients (1), referring doctors (2)
        /// or the source's own items (4 and 5); free text (0) has none.
        /// </summary>
        public DataSet GetReferralDetail(string practiceMembershipUserName, string user, int refSourceId, int type)
        {
            // The type picks where the details come from. refSourceId matters only for types 4 and
            // 5, where it filters the source's items, drops disabled ones and orders them by
            // OrderNum, then name. Type 1 lists every patient that is not deleted as "Last,
            // First". Any other type, including 0 and 3, returns an empty DataSet rather than
            // null.
            switch (type)
            {
                case 1:
                    return Client.GetDataSet("SELECT PatientId AS Id, CONCAT(LastName, ', ', FirstName) AS Name FROM Patients WHERE DeletedUserId = 0 ORDER BY LastName, FirstName");
                case 2:
                    return Client.ReferringDoctors.Get();
                case 4:
                case 5:
                    return Client.GetDataSet("SELECT RefSourceItemId AS Id, ItemName AS Name FROM RefSourceItems WHERE RefSourceId = ?RefSourceId AND Disabled = 0 ORDER BY OrderNum, ItemName",
                        new Dictionary<string, object> { { "?RefSourceId", refSourceId } });
                default:
                    return new DataSet();
            }
        }

        public OccupationStatusResponse[] GetOccupationStatus(string practiceMembershipUserName, string user)
        {
            // Maps each row of the helper's first table to a response; a missing Name or Disabled
            // column reads as "" or false.
            return Client.EmployeeStatus.Get().Tables[0].AsEnumerable().Select(row => new OccupationStatusResponse
            {
                EmployeeStatus = value(row, "EmployeeStatus", ""),
                Name = value(row, "Name", ""),
                Disabled = value(row, "Disabled", false)
            }).ToArray();
        }
        #endregion

        #region Family consents
        /// <summary>
        /// Returns the new family member's id, the key that UpdateFamilyConsent and
        /// DeleteFamilyConsent take.
        /// </summary>
        public int InsertFamilyConsent(string practiceMembershipUserName, string user, int nPatientId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
        {
            return Client.PatientFamily.Insert(nPatientId, strFamilyMember, dtDOB, strRelationship, bReleaseResults, strComments);
        }

        /// <summary>
        /// Keyed by the family member id alone; the patient id is not passed.
        /// </summary>
        public void UpdateFamilyConsent(string practiceMembershipUserName, string user, int nFamilyMemberId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
        {
            Client.PatientFamily.Update(nFamilyMemberId, strFamilyMember, dtDOB, strRelationship, bReleaseResults, strComments);
        }

        public void DeleteFamilyConsent(string practiceMembershipUserName, string user, int nFamilyMemberId)
        {
            Client.PatientFamily.Delete(nFamilyMemberId);
        }

        /// <summary>
        /// Returns the helper's list-view DataSet of the patient's family members unchanged.
        /// </summary>
        public DataSet GetFamilyConsents(string practiceMembershipUserName, string user, int nPatientId)
        {
            return Client.PatientFamily.GetByPatientForListView(nPatientId);
        }
        #endregion

        #region Procedures of interest
        /// <summary>
        /// Returns the helper's check-list view of the patient's procedures unchanged.
        /// </summary>
        public DataSet GetPatientProceduresOfInterest(string practiceMembershipUserName, string user, int nPatientId)
        {
            return Client.PatientProceduresOfInterest2.GetByPatientForCheckListView(nPatientId);
        }

        /// <summary>
        /// The selected procedures become the patient's procedures of interest; the others are
        /// removed.
        /// </summary>
        public void UpdatePatientProceduresOfInterest(string practiceMembershipUserName, string user, List<int> nProcedureSelectedIds, int nPatientId, string strComputerName)
        {
            // The not-selected list holds every category in the full procedures list whose id is
            // absent from the selection. For example, categories 1, 2 and 3 with the selection [2]
            // give [1, 3]. A selected id that is missing from the full list is still passed to
            // Update in the selected list.
            List<int> lstNotSelected = Client.PatientProceduresOfInterest2.GetForListView().Tables[0].AsEnumerable()
                .Select(row => Convert.ToInt32(row["ProcedureCategoryId"])).Where(id => !nProcedureSelectedIds.Contains(id)).ToList();
            // The caller's user and computer name are passed along with the change.
            Client.PatientProceduresOfInterest2.Update(nProcedureSelectedIds, lstNotSelected, nPatientId, strComputerName, user);
        }

        public void DeletePatientProceduresOfInterest(string practiceMembershipUserName, string user, int nPatientId, int nProcedureCategoryId)
        {
            // Removes a single category for the patient.
            Client.PatientProceduresOfInterest2.Delete(nPatientId, nProcedureCategoryId);
        }
        #endregion

        #region Patient types
        public int InsertPatientType(string practiceMembershipUserName, string user, string label, bool disabled, bool medicationReconciliation, string externalID)
        {
            // Returns the id of the new patient type.
            return Client.PatientTypes.Insert(label, disabled, medicationReconciliation, externalID);
        }

        /// <summary>
        /// Patients of the type follow a new label.
        /// </summary>
        public void UpdatePatientType(string practiceMembershipUserName, string user, int patientTypeId, string label, bool disabled, bool medicationReconciliation)
        {
            // The old label must be read before Update overwrites it, because patients store their
            // type as label text and that text is the key for moving them to the new label.
            string strOldLabel = Client.PatientTypes.GetLabelById(patientTypeId);
            Client.PatientTypes.Update(patientTypeId, label, disabled, medicationReconciliation);
            // The comparison is ordinal and case-sensitive, so a change of case alone also
            // relabels patients, while an unchanged label skips the update.
            if (strOldLabel != label) Client.PatientPersonalInfo.UpdatePatientType(strOldLabel, label);
        }

        public void DeletePatientType(string practiceMembershipUserName, string user, int patientTypeId)
        {
            // Passes the delete straight to the helper.
            Client.PatientTypes.Delete(patientTypeId);
        }
        #endregion

        #region Unique identifier
        public void PutUniqueIdentifier(string practiceMembershipUserName, string user, int patientId, string patientNumber, string chartId)
        {
            // The patient number and the chart id are written by two separate calls.
            Client.PatientPersonalInfo.UpdatePatientNumber(patientId, patientNumber);
            Client.PatientPersonalInfo.UpdateChartId(patientId, chartId);
        }

        public DataSet GetPatientUniqueIdentifier(string practiceMembershipUserName, string user, int patientId)
        {
            DataSet ds = new DataSet();
            // Wraps the helper's result in a new DataSet, passing "PatientUniqueIdentifier" as the
            // table name.
            ds.AddDataTables(Client.PatientPersonalInfo.GetChartIdAndPatientNumberByPatientId(patientId), "PatientUniqueIdentifier");
            return ds;
        }
        #endregion
    }
}
