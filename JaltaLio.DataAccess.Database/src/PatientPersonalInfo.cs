/*
 * Stores and reads the per-patient personal details kept in the PatientPersonalInfo table, one row
 * per PatientId, by sending parameterized SQL through Client's GetDataRow, GetValue, GetList and
 * Execute helpers. Readers return a whole DataRow, a joined projection, or one column converted to
 * a string, int or bool. When no row comes back they fall back to an empty string, -1, 0 or false.
 * Many writers first call InsertIfNotExits so that their UPDATE has a row to change, and writers
 * that touch Email call UpdatedEmail before writing so it can compare against the address still
 * stored. The UpdateInfo, UpdateChanged and UpdateInfoChanged methods build their SET list from a
 * bool array of change flags read from index 1 in a fixed slot order, walking that order twice:
 * once for the SQL text and once for the parameters. The public UpdateInfoChanged overloads then
 * call out to other Client tables for audit entries, provider relationships, transition of care,
 * the default main provider and an auto-sync.
 */
namespace JaltaLio.DataAccess.Database
{
    #region - Using Directives -
    using System.Collections.Generic;
    using System.Data;
    using System;
    using System.Data.SqlTypes;
    #endregion

    /// <summary>
    /// Declares no fields, so it keeps no state between calls; every getter re-queries the database
    /// and every writer goes straight to Execute.
    /// </summary>
    public class PatientPersonalInfo : DataAccessObject, IPatientPersonalInfo
    {
        /// <exclude />
        public PatientPersonalInfo()
            : base()
        {
        }

        #region - GetBy -

        /// <summary>
        /// Returns all columns via SELECT *, so callers read columns by name and a schema change
        /// alters what they get. No InsertIfNotExits runs first, so a patient without a row here
        /// yields the same no-match result that the other readers in this class test as null.
        /// </summary>
        public DataRow GetByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT * FROM PatientPersonalInfo WHERE PatientId=?patientid";

            //Statement Parameters
            var dict = new Dictionary<string, object>();
                // The id goes in as a named parameter for the ?patientid placeholder instead of
                // being spliced into the SQL text; every query in this class passes its values
                // this way.
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <summary>
        /// The INNER JOIN also needs a PatientPresentAddress row, so a patient with personal info
        /// but no present address gets no row at all. Only SSN, Zip and Zip4 come back.
        /// </summary>
        public DataRow GetInfoByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = @"SELECT PatientPersonalInfo.SSN, PatientPresentAddress.Zip, PatientPresentAddress.Zip4
                        FROM PatientPersonalInfo
                        INNER JOIN PatientPresentAddress ON PatientPresentAddress.PatientId = PatientPersonalInfo.PatientId
                        WHERE PatientPersonalInfo.PatientId = ?PatientId";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <summary>
        /// Returns every personal-info column plus four display names. All joins are LEFT JOINs, so
        /// missing referral sources, pharmacies or provider links leave the row in place, and the
        /// IFNULL wrappers turn absent names into empty strings. ReferralSource takes the label
        /// when the description is an empty string, otherwise the description. ReferringProvider
        /// comes through cotherproviderid and PrimaryCareProvider through cprimaryproviderid, each
        /// by way of ClinicalOtherProviders to ReferringDoctors.
        /// </summary>
        public DataRow GetPersonalInfoByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = @"SELECT 
	                        p.*, 
	                        IFNULL(IF(rs.description = '' OR rs.description = null, rs.label, rs.description),'') As ReferralSource, 
	                        IFNULL(ph.PharmName,'') As PharmacyName, 
	                        IFNULL(rd1.name,'') As ReferringProvider, 
	                        IFNULL(rd2.name,'') As PrimaryCareProvider 
                         FROM PatientPersonalInfo p 
	                        LEFT JOIN RefSource rs ON rs.refsourceid = p.refsourceid 
	                        LEFT JOIN Pharmacies ph ON ph.pharmacyid = p.pharmacy 
	                        LEFT JOIN ClinicalOtherProviders cop1 ON cop1.cotherproviderid = p.cotherproviderid 
	                        LEFT JOIN ReferringDoctors rd1 ON rd1.referringdoctorid = cop1.referringdoctorid 
	                        LEFT JOIN ClinicalOtherProviders cop2 ON cop2.cotherproviderid = p.cprimaryproviderid 
	                        LEFT JOIN ReferringDoctors rd2 ON rd2.referringdoctorid = cop2.referringdoctorid 
                         WHERE p.PatientId = ?PatientId";

            var dict = new Dictionary<string, object>();
                dict.Add("?PatientId", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <summary>
        /// Like GetPersonalInfoByPatientId, but provider names prefer a "last, first" form and the
        /// pharmacy columns come from one of two sources. When p.pharmacyguid matches a
        /// PharmaciesFromPrescribeService row, every Pharm* column is taken from that row and
        /// Pharmacy is forced to 0. Otherwise they come from the local Pharmacies row found through
        /// p.pharmacy, with PharmState, PharmZip and PharmGUID left empty.
        /// </summary>
        public DataRow GetPersonalInfoWithPharmacyByPatientId(int nPatientId)
        {
            // Provider name rule, traced: a doctor row whose lastname trims to an empty string
            // falls back to name, or to an empty string if name is NULL. A row with a non-blank
            // lastname gives CONCAT(lastname, ', ', firstname), so last name X and first name Y
            // read "X, Y". MyPnPharmacyId is passed through with NULL mapped to 0.
            const string SQL = @"SELECT
                                p.*,
                                IFNULL(IF(rs.description = '' OR rs.description = null, rs.label, rs.description),'') As ReferralSource,
                                IF(TRIM(IFNULL(rd1.lastname,'')) = '', IFNULL(rd1.name,''), CONCAT(rd1.lastname, ', ', rd1.firstname)) ReferringProvider,
                                IF(TRIM(IFNULL(rd2.lastname,'')) = '', IFNULL(rd2.name,''), CONCAT(rd2.lastname, ', ', rd2.firstname)) PrimaryCareProvider,
                                IF(pfps.pharmacyguid IS NULL, IFNULL(ph.PharmName,''), pfps.pharmacy_storename) As PharmName,
                                IF(pfps.pharmacyguid IS NULL, IFNULL(ph.PharmacyId, 0), 0) As Pharmacy,
                                IF(pfps.pharmacyguid IS NULL, IFNULL(ph.PharmAddress, ''), pfps.pharmacy_address1) As PharmAddress,
                                IF(pfps.pharmacyguid IS NULL, IFNULL(ph.PharmCity, ''), pfps.pharmacy_city) As PharmCity,
                                IF(pfps.pharmacyguid IS NULL, '', pfps.pharmacy_stateabbr) As PharmState,
                                IF(pfps.pharmacyguid IS NULL, '', pfps.pharmacy_zip) As PharmZip,
                                IF(pfps.pharmacyguid IS NULL, IFNULL(ph.PharmPhone, ''), pfps.pharmacy_telephone1) As PharmPhone,
                                IF(pfps.pharmacyguid IS NULL, IFNULL(ph.NCPDPID,''), pfps.pharmacy_ncpdp) As PharmNCPDPID,
                                IFNULL(p.MyPnPharmacyId, 0) As MyPnPharmacyId,
                                IF(pfps.pharmacyguid IS NULL, '', pfps.pharmacyguid) As PharmGUID,
                                IF(pfps.pharmacyguid IS NULL, IFNULL(ph.PharmFax, ''), pfps.pharmacy_fax) As PharmFax
                            FROM PatientPersonalInfo p 
                                LEFT JOIN RefSource rs ON rs.refsourceid = p.refsourceid
                                LEFT JOIN ClinicalOtherProviders cop1 ON cop1.cotherproviderid = p.cotherproviderid
                                LEFT JOIN ReferringDoctors rd1 ON rd1.referringdoctorid = cop1.referringdoctorid 
                                LEFT JOIN ClinicalOtherProviders cop2 ON cop2.cotherproviderid = p.cprimaryproviderid
                                LEFT JOIN ReferringDoctors rd2 ON rd2.referringdoctorid = cop2.referringdoctorid
                                LEFT JOIN Pharmacies ph ON ph.pharmacyid = p.pharmacy 
                                LEFT JOIN PharmaciesFromPrescribeService pfps ON pfps.pharmacyguid = p.pharmacyguid
                            WHERE p.PatientId = ?PatientId";

            var dict = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataRow(SQL, dict);
        }

        /// <summary>
        /// Returns the stored referral source fields with -1 standing for a NULL id, type or object
        /// id and an empty string for a NULL detail, so callers can test for -1 instead of DBNull.
        /// </summary>
        public DataRow GetReferralSourceByPatientId(int nPatientId)
        {
            // RefSourceType comes from the LEFT JOINed RefSource table. It is therefore also -1
            // when RefSourceID is NULL or names no RefSource row, even though RefSourceId itself
            // may then hold a real number.
            const string SQL = @"SELECT IFNULL(ppi.RefSourceID, -1) AS RefSourceId, 
                                 IFNULL(rs.RefSourceType, -1) AS RefSourceType, 
                                 IFNULL(ppi.RefSourceObjId, -1) AS RefSourceObjId, 
                                 IFNULL(ppi.RefSourceDetail, '') AS RefSourceDetail
                                FROM PatientPersonalInfo AS ppi
                                LEFT JOIN RefSource AS rs ON rs.RefSourceId = ppi.RefSourceID
                                WHERE ppi.PatientId = ?PatientId";

            var dict = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataRow(SQL, dict);
        }

        /// <summary>
        /// First of a run of single-column readers built the same way: select one column for the
        /// patient, return it through Convert.ToString, and return String.Empty when no row comes
        /// back. Convert.ToString also turns a NULL column (DBNull) into an empty string, so
        /// callers cannot tell a missing row from a blank value.
        /// </summary>
        public string GetPatientNumberByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT PatientNumber FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["PatientNumber"]);
            }

            return String.Empty;
        }

        /// <summary>
        /// UpdatedEmail relies on this reader to get the address still stored before a write
        /// replaces it. Its empty-string result for a missing row or a NULL column therefore counts
        /// as "no email" in that comparison.
        /// </summary>
        public string GetEmailByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT Email FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["Email"]);
            }

            return String.Empty;
        }

        /// <summary>
        /// IsMale compares this value against "M", so whatever case or code the Sex column holds
        /// decides that result.
        /// </summary>
        public string GetSexByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT sex FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["sex"]);
            }

            return String.Empty;
        }

        public string GetMiddleInitialByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT MiddleInitial FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["MiddleInitial"]);
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the column text exactly as stored; nothing here formats it.
        /// </summary>
        public string GetSSNByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT ssn FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["ssn"]);
            }

            return String.Empty;
        }

        public string GetUniPatientIdByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT uniPatientID FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["uniPatientID"]);
            }

            return String.Empty;
        }

        /// <summary>
        /// UpdatePharmacyFromPrescribeService writes this column, and
        /// GetPersonalInfoWithPharmacyByPatientId joins on it to choose which pharmacy source it
        /// reports.
        /// </summary>
        public string GetPharmacyGuidByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT PharmacyGuid FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["PharmacyGuid"]);
            }

            return String.Empty;
        }

        public string GetNickNameByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT nickname FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["nickname"]);
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns -1 when no row comes back, unlike the main provider and facility getters, which
        /// return 0. Convert.ToInt32 is applied directly to the column value.
        /// </summary>
        public int GetOtherProviderIdByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT cOtherProviderId FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToInt32(dr["cOtherProviderId"]);
            }

            return -1;
        }
        #endregion

        /// <summary>
        /// Indicates if the patient is a male.
        /// </summary>
        /// <param name="nPatientId">PatientId</param>
        /// <returns>True if male, False otherwise</returns>
        public bool IsMale(int nPatientId)
        {
            // String equality is ordinal and case-sensitive: "M" gives true, while "m", "F", an
            // empty value or a missing row all give false.
            return GetSexByPatientId(nPatientId) == "M" ? true : false;
        }

        /// <summary>
        /// Gets the main provider id by patient id.
        /// </summary>
        /// <param name="nPatientId">Patient Id</param>
        /// <returns>Main Provider Id</returns>
        public int GetMainProviderIdByPatientId(int nPatientId)
        {
            // This getter writes before it reads: for a positive id with no row, InsertIfNotExits
            // creates one, so the lookup then finds that new row. The 0 fallback below is
            // therefore reached mainly for ids of zero or below, which InsertIfNotExits skips.
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "SELECT MainProviderId FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToInt32(dr["MainProviderId"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the main facility id by patient id.
        /// </summary>
        /// <param name="nPatientId">Patient Id</param>
        /// <returns>Main Facility Id</returns>
        public int GetMainFacilityIdByPatientId(int nPatientId)
        {
            // Same insert-then-read order as GetMainProviderIdByPatientId, so calling it for an
            // unknown positive id leaves a new personal-info row behind.
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "SELECT MainFacilityId FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToInt32(dr["MainFacilityId"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Indicates if the patient is part of transition of care by patient id.
        /// </summary>
        /// <param name="nPatientId">Patient Id</param>
        /// <returns>True if is part of transition of care, False otherwise</returns>
        public bool GetTransitionOfCareByPatientId(int nPatientId)
        {
            // Also creates the row when it is missing before reading, which matters because
            // UpdateInfoChanged calls this getter as part of deciding whether to write.
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "SELECT TransitionOfCare FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            // The && short-circuits, so a null row returns false without touching the column;
            // otherwise the stored value goes through Convert.ToBoolean.
            return dr != null && Convert.ToBoolean(dr["TransitionOfCare"]);
        }

        public string GetCanfieldIdByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT CanfieldId FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["CanfieldId"]);
            }

            return String.Empty;
        }

        /// <summary>
        /// Reverse lookup from a CanfieldId value to a patient id. The join to Patients keeps only
        /// patients whose DeletedUserId is 0, so a value stored only on a patient with a nonzero
        /// DeletedUserId is not found. The typed result comes from Client.GetValue&lt;int&gt;.
        /// </summary>
        public int GetPatientIdByCanfieldId(string strCanfieldId)
        {
            //SQL
            const string SQL = "SELECT Patients.PatientId FROM PatientPersonalInfo, Patients WHERE CanfieldId=?canfieldid AND Patients.PatientId=PatientPersonalInfo.PatientId AND Patients.DeletedUserId=0";

            var dict = new Dictionary<string, object>();
                dict.Add("?canfieldid", strCanfieldId);

            return Client.GetValue<int>(SQL, dict);
        }

        /// <summary>
        /// Same filtered reverse lookup as GetPatientIdByCanfieldId, keyed on PatientNumber
        /// instead.
        /// </summary>
        public int GetPatientIdByPatientNumber(string strPatientNumber)
        {
            //SQL
            const string SQL = "SELECT Patients.PatientId FROM PatientPersonalInfo, Patients WHERE PatientNumber=?patientnumber AND Patients.PatientId=PatientPersonalInfo.PatientId AND Patients.DeletedUserId=0";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientnumber", strPatientNumber);

            return Client.GetValue<int>(SQL, dict);
        }

        /// <summary>
        /// Reads PatientPersonalInfo alone, with no Patients join or DeletedUserId test, and
        /// returns every matching id, so several patients sharing one address all appear. Matching
        /// follows the database's own string comparison rules.
        /// </summary>
        public List<int> GetIdsByEmail(string email)  
        {
            //SQL
            const string SQL = "SELECT PatientId FROM PatientPersonalInfo WHERE Email = ?email";

            var dict = new Dictionary<string, object>
                {
                    { "?email", email}
                };

            return Client.GetList<int>(SQL, dict);
        }

        /// <summary>
        /// Starts from Patients and LEFT JOINs personal info, so a patient with no personal-info
        /// row still gets a name. Only the middle initial is wrapped in IFNULL, and both separator
        /// spaces are always emitted, so with no middle initial first name A and last name B come
        /// back as "A  B" with two spaces. MySQL's CONCAT returns NULL if FirstName or LastName is
        /// NULL, which Convert.ToString turns into an empty string.
        /// </summary>
        public string GetFullNameByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = @"SELECT CONCAT(
								  Patients.FirstName,
								  ' ',
								  IFNULL(PatientPersonalInfo.MiddleInitial, ''),
								  ' ',
								  Patients.LastName
								) AS fullname FROM Patients
								LEFT JOIN PatientPersonalInfo
									ON (`Patients`.`PatientId` = PatientPersonalInfo.PatientId)
								WHERE Patients.PatientId = ?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId }
                };

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["fullname"]);
            }

            return string.Empty;
        }

        /// <summary>
        /// Same single-column pattern for the patientCareCreditStatus column.
        /// UpdateCareCreditStatus writes that column without creating a missing row.
        /// </summary>
        public string GetCareCreditStatusByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT patientCareCreditStatus FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                return Convert.ToString(dr["patientCareCreditStatus"]);
            }

            return String.Empty;
        }

        /// <summary>
        /// Order matters here. UpdatedEmail runs first so it compares strEmail against the address
        /// still stored, then the optional chart id and patient number defaults are filled in, and
        /// then one UPDATE writes all six columns. No InsertIfNotExits runs, so the UPDATE changes
        /// nothing if the patient has no row yet.
        /// </summary>
        public void UpdateNewPatient(int nPatientId, string strMiddleInitial, string strNickName, string strEmail,
                                        string strSex, int phoneType, string strPhone, string strPatientNumber,
                                        string strChartId, bool bInternalChartId, bool bMedSoftChartId)
        {
            // Placed before the UPDATE because, if run afterwards, the stored and new emails would
            // already match and the reminder-error cleanup and disenrollment would never happen.
            UpdatedEmail(true, nPatientId, strEmail);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET MiddleInitial=?middleinitial, NickName=?nickname, Email=?email,"
                                    + " Sex=?sex, PatientNumber=?patientnumber, ChartId=?chartid WHERE PatientId=?patientid";

            // When bInternalChartId is set and no chart id was given, the patient id is
            // zero-padded to nine digits: 42 becomes "000000042", and an id with more digits, such
            // as 1234567890, is kept whole. strChartId must not be null when the flag is set, as
            // reading Length would throw; with the flag clear it is never read here.
            if (bInternalChartId && strChartId.Length == 0)
            {
                strChartId = nPatientId.ToString("000000000");
            }

            // The patient number default uses eight digits instead of nine, so 42 becomes
            // "00000042". strPatientNumber must not be null when bMedSoftChartId is set.
            if (bMedSoftChartId && strPatientNumber.Length == 0)
            {
                strPatientNumber = nPatientId.ToString("00000000");
            }

            var dict = new Dictionary<string, object>();
                dict.Add("?middleinitial", strMiddleInitial);
                dict.Add("?nickname", strNickName);
                dict.Add("?email", strEmail);
                dict.Add("?sex", strSex);
                dict.Add("?patientnumber", strPatientNumber);
                dict.Add("?chartid", strChartId);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Writes only ChartId. There is no InsertIfNotExits, no zero-padded default and no audit
        /// entry, unlike the chart id path through the public UpdateInfoChanged.
        /// </summary>
        public void UpdateChartId(int nPatientId, string strChartId)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET ChartId=?chartid WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?chartid", strChartId },
                    { "?patientid", nPatientId }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Creates the row first, so the patient number is stored even for a patient who had no
        /// personal-info row.
        /// </summary>
        public void UpdatePatientNumber(int nPatientId, string strPatientNumber)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET PatientNumber=?patientnumber WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientnumber", strPatientNumber);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// No InsertIfNotExits runs here, so for a patient without a row the UPDATE matches nothing
        /// and the value is not stored.
        /// </summary>
        public void UpdateSex(int nPatientId, string strSex)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET Sex=?strvalue WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?strvalue", strSex }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Same as UpdateSex: a missing row is not created, so the UPDATE matches nothing for such
        /// a patient.
        /// </summary>
        public void UpdateMiddleInitial(int nPatientId, string strMiddleInitial)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET MiddleInitial=?strvalue WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?strvalue", strMiddleInitial }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// UpdatedEmail runs before InsertIfNotExits. When no row exists yet, GetEmailByPatientId
        /// returns an empty string, so any non-empty new address counts as a change and triggers
        /// the cleanup.
        /// </summary>
        public void UpdateEmail(int nPatientId, string strEmail)
        {
            UpdatedEmail(true, nPatientId, strEmail);

            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET Email = ?Email WHERE PatientId = ?PatientId";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?Email", strEmail }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Follows UpdateEmail's order of check, create, then write, and stores Transgender as a
        /// bool alongside Email and Sex in one statement.
        /// </summary>
        public void UpdateEmailAndSex(int nPatientId, string strEmail, string strSex, bool bTransgender)
        {
            UpdatedEmail(true, nPatientId, strEmail);

            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET Email = ?Email, Sex = ?Sex, Transgender = ?Transgender WHERE PatientId = ?PatientId";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?Email", strEmail },
                    { "?Sex", strSex },
                    { "?Transgender", bTransgender }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Same check-then-create-then-write order as UpdateEmail, adding MiddleInitial and Sex to
        /// the same UPDATE.
        /// </summary>
        public void UpdateMiddleInitialSexEmail(int nPatientId, string strMiddleInitial, string strSex, string strEmail)
        {
            UpdatedEmail(true, nPatientId, strEmail);

            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET MiddleInitial = ?middleInitial, Sex = ?sex, Email = ?email WHERE PatientId = ?PatientId";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?middleInitial", strMiddleInitial },
                    { "?sex", strSex },
                    { "?email", strEmail }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// UpdateChanged calls this on every run, so the race value passed there is written
        /// whatever its change flags say. There is no InsertIfNotExits here.
        /// </summary>
        public void UpdateRace(int nPatientId, string strRace)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET Race=?strvalue WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?strvalue", strRace }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Writes SSN without creating a missing row, so for a patient with no row the UPDATE
        /// matches nothing.
        /// </summary>
        public void UpdateSSN(int nPatientId, string strSSN)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET SSN=?strvalue WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?strvalue", strSSN }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Writes only RefSourceObjId. The public UpdateInfoChanged calls it after its main update
        /// when bchangedValuesReferralDetailObjId is true, by which point the row exists if that
        /// main update had anything to write.
        /// </summary>
        public void UpdateRefSourceObjId(int nPatientId, int nRefSourceObjId)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET RefSourceObjId=?refsourceobjid WHERE PatientId=?patientId";

            var dict = new Dictionary<string, object>();
                dict.Add("?refsourceobjid", nRefSourceObjId);
                dict.Add("?patientId", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Stores the pharmacy GUID that GetPersonalInfoWithPharmacyByPatientId joins on, creating
        /// the row first if needed.
        /// </summary>
        public void UpdatePharmacyFromPrescribeService(int nPatientId, string strPharmacyGuid)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET PharmacyGuid = ?pharmacyGuid WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?pharmacyGuid", strPharmacyGuid);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Creates the row if needed, then overwrites all five columns on every call, empty strings
        /// included. Unlike UpdateFromRampLead, it fills in no padded defaults.
        /// </summary>
        public void UpdateFromHL7(int nPatientId, string strPatientNumber, string strSex, string strMiddleInitial, string strFormerLastName, string strTitle)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = @"UPDATE PatientPersonalInfo SET PatientNumber = ?patientNumber, Sex = ?sex, MiddleInitial = ?middleInitial,
                                    FormerLastName = ?formerLastName, Title = ?title WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?patientNumber", strPatientNumber },
                    { "?sex", strSex },
                    { "?middleInitial", strMiddleInitial },
                    { "?formerLastName", strFormerLastName },
                    { "?title", strTitle },
                    { "?patientid", nPatientId }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Creates the row, then applies the same nine-digit chart id and eight-digit patient
        /// number defaults as UpdateNewPatient. It writes the referral source id, detail and object
        /// id together with the identity fields. Email is not touched, so UpdatedEmail is not
        /// called.
        /// </summary>
        public void UpdateFromRampLead(int nPatientId, string strPatientNumber, string strChartId, string strSex, string strMiddleInitial, int RefSourceID, string RefSourceDetail, int nRefSourceObjId, bool bInternalChartId, bool bMedSoftChartId)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = @"UPDATE PatientPersonalInfo SET ChartId = ?chartId, PatientNumber = ?patientNumber, Sex = ?sex, MiddleInitial = ?middleInitial,
                                    RefSourceID = ?RefSourceID, RefSourceDetail = ?RefSourceDetail, RefSourceObjId = ?refsourceobjid WHERE PatientId = ?patientid";

            // Same default rule as in UpdateNewPatient; strChartId must be non-null when
            // bInternalChartId is set, and strPatientNumber when bMedSoftChartId is set.
            if (bInternalChartId && strChartId.Length == 0)
            {
                strChartId = nPatientId.ToString("000000000");
            }

            if (bMedSoftChartId && strPatientNumber.Length == 0)
            {
                strPatientNumber = nPatientId.ToString("00000000");
            }


            var dict = new Dictionary<string, object>
                {
                    { "?chartId", strChartId },
                    { "?patientNumber", strPatientNumber },
                    { "?sex", strSex },
                    { "?middleInitial", strMiddleInitial },
                    { "?RefSourceID", RefSourceID },
                    { "?RefSourceDetail", RefSourceDetail },
                    { "?refsourceobjid", nRefSourceObjId },
                    { "?patientid", nPatientId }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Creates the row if needed. The public UpdateInfoChanged calls this on each run with
        /// either the given provider or the global default.
        /// </summary>
        public void UpdateMainProviderId(int nPatientId, int nMainProviderId)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET MainProviderId=?mainproviderid WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?mainproviderid", nMainProviderId);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Only sets COtherProviderId. The switch of TransitionOfCare to true that
        /// UpdateInfoChanged performs for a positive other-provider id does not happen here.
        /// </summary>
        public void UpdateOtherProvider(int nPatientId, int nCOtherProviderId)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET COtherProviderId=?cotherproviderid WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?cotherproviderid", nCOtherProviderId);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Only sets cprimaryproviderid. No ClinicalOtherProviders relationship is updated, unlike
        /// in the public UpdateInfoChanged.
        /// </summary>
        public void UpdatePrimaryProvider(int nPatientId, int nCPrimaryProvider)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET cprimaryproviderid=?cprimaryproviderid WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?cprimaryproviderid", nCPrimaryProvider);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        public void UpdateCanfieldId(int nPatientId, string strCanfieldId)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET CanfieldId=?canfieldid WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?canfieldid", strCanfieldId);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// No row creation here, so the UPDATE matches nothing for a patient without a
        /// personal-info row.
        /// </summary>
        public void UpdateCareCreditStatus(int nPatientId, string strCareCreditStatus)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET patientCareCreditStatus=?strvalue WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?strvalue", strCareCreditStatus }
                };

            Client.Execute(SQL, dict);
        }

        #region - UpdateInfo overloads -
        /// <summary>
        /// Partial update driven by changed, whose slots are read from index 1: 1 MiddleInitial, 2
        /// Email, 3 PatientNumber, 4 SSN, 5 Sex, 6 Race, 7 MaritalStatus, 8 Religion, 9 Language,
        /// 10 Title, 11 Ethnicity, 12 MainProviderId, 13 MainFacilityId. The array must hold at
        /// least 14 elements, or the read of slot 13 throws IndexOutOfRangeException.
        /// </summary>
        public void UpdateInfo(int nPatientId, string strMiddleInitial, string strEmail, string strPatientNum, string strSSN, string strSex,
                                    string strRace, string strMaritalStatus, string strReligion,
                                    string strLanguage, string strTitle, string strEthnicity,
                                    int nMainProviderId, int nMainFacilityId,
                                    bool[] changed)
        {
            //build SQL
            string strSQL = "";

            // Counting starts at 1, so changed[0] is never read and carries no column.
            int nIndex = 1;

            // The post-increment reads the current slot and then advances, so the order of these
            // tests is the slot order. Inserting a column anywhere means shifting every later slot
            // here, in the parameter pass below and at each caller.
            if (changed[nIndex++])
            {
                strSQL += "MiddleInitial=?middleinitial,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Email=?email,";
            }
            if (changed[nIndex++])
            {
                strSQL += "PatientNumber=?patientnum,";
            }
            if (changed[nIndex++])
            {
                strSQL += "SSN=?ssn,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Sex=?sex,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Race=?race,";
            }
            if (changed[nIndex++])
            {
                strSQL += "MaritalStatus=?maritalstatus,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Religion=?religion,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Language=?language,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Title=?Title,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Ethnicity=?Ethnicity,";
            }
            if (changed[nIndex++])
            {
                strSQL += "MainProviderId=?MainProviderId,";
            }
            if (changed[nIndex++])
            {
                strSQL += "MainFacilityId=?MainFacilityId,";
            }


            // With no flag set, nothing happens at all: no email check, no row creation and no
            // UPDATE.
            if (strSQL.Length > 0)
            {
                // The email cleanup runs only when slot 2 added the Email clause. It runs before
                // the write so the comparison still sees the old address.
                UpdatedEmail(strSQL.Contains("Email="), nPatientId, strEmail);

                // Row creation waits until there is something to write, so an all-false flag array
                // leaves no empty row behind.
                InsertIfNotExits(nPatientId);

                // Drops the trailing comma left by the last clause, so "Email=?email,Sex=?sex,"
                // becomes "Email=?email,Sex=?sex".
                strSQL = strSQL.Substring(0, (strSQL.Length - 1));

                //SQL
                strSQL = "UPDATE PatientPersonalInfo SET " + strSQL + " WHERE PatientId=?patientid";

                var dict = new Dictionary<string, object>();

                // The parameter pass must walk the slots in the same order as the text pass so
                // that each placeholder added above gets exactly one value; nIndex is reset to 1
                // for that.
                nIndex = 1;

                if (changed[nIndex++])
                {
                    dict.Add("?middleinitial", strMiddleInitial);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?email", strEmail);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?patientnum", strPatientNum);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?ssn", strSSN);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?sex", strSex);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?race", strRace);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?maritalstatus", strMaritalStatus);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?religion", strReligion);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?language", strLanguage);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?Title", strTitle);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?Ethnicity", strEthnicity);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?MainProviderId", nMainProviderId);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?MainFacilityId", nMainFacilityId);
                }

                // The patient id is added unconditionally because the WHERE clause always needs
                // it.
                dict.Add("?patientid", nPatientId);

                Client.Execute(strSQL, dict);
            }
        }

        /// <summary>
        /// Writes Email, Sex and ChartId together after the email check and row creation. The chart
        /// id is stored as given, with no padded default.
        /// </summary>
        public void UpdateBooker(int nPatientId, string strEmail, string strSex, string strChartId)
        {
            UpdatedEmail(true, nPatientId, strEmail);

            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET Email=?email, Sex=?sex, ChartId=?chartid WHERE PatientId=?patientid";

            var dict = new Dictionary<string, object>
                {
                    { "?email", strEmail },
                    { "?sex", strSex },
                    { "?chartid", strChartId },
                    { "?patientid", nPatientId }
                };

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// TransitionOfCareDate is reset to the database's NOW() on every call, whether the flag is
        /// being set or cleared. The public UpdateInfoChanged checks the current value first, so an
        /// already-true flag does not move that date.
        /// </summary>
        public void UpdateTransitionOfCare(int nPatientId, bool bTransitionOfCare)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET TransitionOfCare = ?TransitionOfCare, TransitionOfCareDate = NOW() WHERE PatientId = ?PatientId";

            var dict = new Dictionary<string, object>
                {
                    { "?TransitionOfCare", bTransitionOfCare },
                    { "?PatientId", nPatientId }
                };

            Client.Execute(SQL, dict);
        }

        public void UpdateUniPatientID(int nPatientId, string uniPatientID)
        {
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET uniPatientID = ?uniPatientID WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?uniPatientID", uniPatientID);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <exclude/>
        public void UpdateRefSource(int nPatientId, int RefSourceID, string RefSourceDetail, int nRefSourceObjId)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET RefSourceID=?RefSourceID, RefSourceDetail=?RefSourceDetail, RefSourceObjId=?refsourceobjid WHERE PatientId=?patientId";

            // Writes the three referral source columns together without creating a missing row.
            // UpdateInfoChanged can instead write RefSourceID and RefSourceDetail through its
            // flags and RefSourceObjId through UpdateRefSourceObjId.
            var dict = new Dictionary<string, object>();
                dict.Add("?RefSourceID", RefSourceID);
                dict.Add("?RefSourceDetail", RefSourceDetail);
                dict.Add("?refsourceobjid", nRefSourceObjId);
                dict.Add("?patientId", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Partial update with a wider slot layout read from index 1: 1 MiddleInitial, 2 NickName,
        /// 3 Email, 4 PatientNumber, 5 SSN, 6 Sex, 7 race, 8 MaritalStatus, 9 Religion, 10 Church,
        /// 11 Language, 12 RequireInterpreter, 13 ChartId, 14 TransGender, 15 PatientType, 16
        /// FormerLastName, 17 Pharmacy, 18 title, 19 Ethnicity, 20 TransitionOfCare. changed needs
        /// at least 21 elements. Race is handled outside the flags, by the UpdateRace call at the
        /// end.
        /// </summary>
        public void UpdateChanged(int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strPatientNum, string strSSN, string strSex, string strRace,
                string strMaritalStatus, string strReligion, string strChurch, string strLanguage, bool bInterpreterRequired, string strChartId, bool bTransGender, string strPatientType,
                string strFormerName, int nPharmacy, string strTitle, string strEthnicity, bool bTransitionOfCare, bool[] changed, bool bInternalChartId, bool bMedSoftChartId)
        {
            //build SQL
            string strSQL = "";

            int nIndex = 1;

            if (changed[nIndex++])
            {
                strSQL += "MiddleInitial=?middleinitial,";
            }

            if (changed[nIndex++])
            {
                strSQL += "NickName=?nickname,";
            }

            if (changed[nIndex++])
            {
                strSQL += "Email=?email,";
            }

            if (changed[nIndex++])
            {
                strSQL += "PatientNumber=?patientnum,";
            }

            if (changed[nIndex++])
            {
                strSQL += "SSN=?ssn,";
            }

            if (changed[nIndex++])
            {
                strSQL += "Sex=?sex,";
            }

            // Slot 7 still consumes an index but adds no clause to the SET text, so a race-only
            // change leaves strSQL empty and skips the block below.
            if (changed[nIndex++])
            {
                strSQL = strSQL ?? "";
            }

            if (changed[nIndex++])
            {
                strSQL += "MaritalStatus=?maritalstatus,";
            }

            if (changed[nIndex++])
            {
                strSQL += "Religion=?religion,";
            }

            if (changed[nIndex++])
            {
                strSQL += "Church=?church,";
            }

            if (changed[nIndex++])
            {
                strSQL += "Language=?language,";
            }

            if (changed[nIndex++])
            {
                strSQL += "RequireInterpreter=?interpreterrequired,";
            }

            if (changed[nIndex++])
            {
                strSQL += "ChartId=?chartid,";
            }
            if (changed[nIndex++])
            {
                strSQL += "TransGender=?transgender,";
            }
            if (changed[nIndex++])
            {
                strSQL += "PatientType=?patienttype,";
            }
            if (changed[nIndex++])
            {
                strSQL += "FormerLastName=?formerlastname,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Pharmacy=?pharmacy,";
            }
            if (changed[nIndex++])
            {
                strSQL += "title=?title,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Ethnicity=?Ethnicity,";
            }
            if (changed[nIndex++])
            {
                strSQL += "TransitionOfCare=?TransitionOfCare,";
            }

            // As in UpdateInfo, nothing in this block runs unless at least one clause was added.
            if (strSQL.Length > 0)
            {
                UpdatedEmail(strSQL.Contains("Email="), nPatientId, strEmail);

                InsertIfNotExits(nPatientId);

                strSQL = strSQL.Substring(0, (strSQL.Length - 1));

                //SQL
                strSQL = "UPDATE PatientPersonalInfo SET " + strSQL + " WHERE PatientId=?patientid";

                // The padded defaults are computed only inside this block. They reach the database
                // only if slot 13 or slot 4 put ChartId or PatientNumber into the SET list.
                if (bInternalChartId && strChartId.Length == 0)
                {
                    strChartId = nPatientId.ToString("000000000");
                }

                if (bMedSoftChartId && strPatientNum.Length == 0)
                {
                    strPatientNum = nPatientId.ToString("00000000");
                }

                var dict = new Dictionary<string, object> { { "?patientid", nPatientId } };

                nIndex = 1;

                if (changed[nIndex++])
                {
                    dict.Add("?middleinitial", strMiddleInitial);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?nickname", strNickName);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?email", strEmail);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?patientnum", strPatientNum);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?ssn", strSSN);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?sex", strSex);
                }

                // Slot 7 adds a ?race value even though the SET text holds no ?race placeholder.
                // The column itself is written by UpdateRace after this block.
                if (changed[nIndex++])
                {
                    dict.Add("?race", strRace);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?maritalstatus", strMaritalStatus);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?religion", strReligion);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?church", strChurch);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?language", strLanguage);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?interpreterrequired", bInterpreterRequired);
                }

                if (changed[nIndex++])
                {
                    dict.Add("?chartid", strChartId);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?transgender", bTransGender);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?patienttype", strPatientType);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?formerlastname", strFormerName);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?pharmacy", nPharmacy);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?title", strTitle);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?Ethnicity", strEthnicity);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?TransitionOfCare", bTransitionOfCare);
                }

                Client.Execute(strSQL, dict);
            }

            // Runs on every call, outside the flag test, so Race is overwritten with strRace even
            // when all flags are false. When the block above did not run and no row exists, this
            // UPDATE matches nothing.
            UpdateRace(nPatientId, strRace);
        }

        /// <summary>
        /// Private core of the public UpdateInfoChanged overloads, with its own slot layout read
        /// from index 1: 1 MiddleInitial, 2 NickName, 3 Email, 4 PatientNumber, 5 SSN, 6 Sex, 7
        /// MaritalStatus, 8 Religion, 9 Church, 10 Language, 11 RequireInterpreter, 12 ChartId, 13
        /// TransGender, 14 PatientType, 15 FormerLastName, 16 Pharmacy, 17 title, 18 Ethnicity, 19
        /// RefSourceID, 20 RefSourceDetail, 21 PharmacyGuid, 22 MotherMaidenName, 23
        /// MainFacilityId, 24 MainProviderId, 25 COtherProviderId, 26 CPrimaryProviderId. changed
        /// needs at least 27 elements; there is no race slot here.
        /// </summary>
        private void UpdateInfoChanged(int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strPatientNum, string strSSN, string strSex,
                                            string strMaritalStatus, string strReligion, string strChurch, string strLanguage, bool bInterpreterRequired, string strChartId,
                                            bool bTransGender, string strPatientType, string strFormerName, int nPharmacy, string strTitle,
                                            string strEthnicity, int nReferralSourceId, string strReferralDetail, string strPharmacyGuid, string strMotherMaidenName,
                                            bool[] changed, bool bInternalChartId, bool bMedSoftChartId,
                                            int nMainFacilityId, int nMainProviderId, int nCOtherProviderId, int nCPrimaryProviderId)
        {
            //build SQL
            string strSQL = "";

            int nIndex = 1;

            if (changed[nIndex++])
            {
                strSQL += "MiddleInitial=?middleinitial,";
            }
            if (changed[nIndex++])
            {
                strSQL += "NickName=?nickname,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Email=?email,";
            }
            if (changed[nIndex++])
            {
                strSQL += "PatientNumber=?patientnum,";
            }
            if (changed[nIndex++])
            {
                strSQL += "SSN=?ssn,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Sex=?sex,";
            }
            if (changed[nIndex++])
            {
                strSQL += "MaritalStatus=?maritalstatus,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Religion=?religion,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Church=?church,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Language=?language,";
            }
            if (changed[nIndex++])
            {
                strSQL += "RequireInterpreter=?interpreterrequired,";
            }
            if (changed[nIndex++])
            {
                strSQL += "ChartId=?chartid,";
            }
            if (changed[nIndex++])
            {
                strSQL += "TransGender=?transgender,";
            }
            if (changed[nIndex++])
            {
                strSQL += "PatientType=?patienttype,";
            }
            if (changed[nIndex++])
            {
                strSQL += "FormerLastName=?formerlastname,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Pharmacy=?pharmacy,";
            }
            if (changed[nIndex++])
            {
                strSQL += "title=?title,";
            }
            if (changed[nIndex++])
            {
                strSQL += "Ethnicity=?Ethnicity,";
            }
            if (changed[nIndex++])
            {
                strSQL += "RefSourceID=?RefSourceID,";
            }
            if (changed[nIndex++])
            {
                strSQL += "RefSourceDetail=?RefSourceDetail,";
            }
            if (changed[nIndex++])
            {
                strSQL += "PharmacyGuid=?PharmacyGuid,";
            }
            if (changed[nIndex++])
            {
                strSQL += "MotherMaidenName=?MotherMaidenName,";
            }
            if (changed[nIndex++])
            {
                strSQL += "MainFacilityId=?mainfacilityid,";
            }
            if (changed[nIndex++])
            {
                strSQL += "MainProviderId=?mainproviderid,";
            }
            if (changed[nIndex++])
            {
                strSQL += "COtherProviderId=?cotherproviderid,";
            }
            if (changed[nIndex++])
            {
                strSQL += "CPrimaryProviderId=?cprimaryproviderid,";
            }

            // Same gate as the other partial updates: an all-false flag array writes and creates
            // nothing.
            if (strSQL.Length > 0)
            {
                // Contains is case-sensitive, and only the Email clause produces the text
                // "Email=", so the cleanup follows slot 3 alone.
                UpdatedEmail(strSQL.Contains("Email="), nPatientId, strEmail);

                InsertIfNotExits(nPatientId);

                strSQL = strSQL.Substring(0, (strSQL.Length - 1));

                //SQL
                strSQL = "UPDATE PatientPersonalInfo SET " + strSQL + " WHERE PatientId=?patientid";

                // As in UpdateChanged, the defaults change only this method's own copies of
                // strChartId and strPatientNum. The caller's values, including the one the public
                // overload later compares for its audit entry, stay as passed.
                if (bInternalChartId && strChartId.Length == 0)
                {
                    strChartId = nPatientId.ToString("000000000");
                }

                if (bMedSoftChartId && strPatientNum.Length == 0)
                {
                    strPatientNum = nPatientId.ToString("00000000");
                }

                // The patient id goes in first. Dictionary.Add would throw on a repeated key, and
                // each placeholder name added here is distinct.
                var dict = new Dictionary<string, object> { { "?patientid", nPatientId } };

                nIndex = 1;

                if (changed[nIndex++])
                {
                    dict.Add("?middleinitial", strMiddleInitial);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?nickname", strNickName);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?email", strEmail);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?patientnum", strPatientNum);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?ssn", strSSN);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?sex", strSex);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?maritalstatus", strMaritalStatus);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?religion", strReligion);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?church", strChurch);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?language", strLanguage);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?interpreterrequired", bInterpreterRequired);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?chartid", strChartId);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?transgender", bTransGender);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?patienttype", strPatientType);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?formerlastname", strFormerName);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?pharmacy", nPharmacy);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?title", strTitle);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?Ethnicity", strEthnicity);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?RefSourceID", nReferralSourceId);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?RefSourceDetail", strReferralDetail);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?PharmacyGuid", strPharmacyGuid);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?MotherMaidenName", strMotherMaidenName);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?mainfacilityid", nMainFacilityId);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?mainproviderid", nMainProviderId);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?cotherproviderid", nCOtherProviderId);
                }
                if (changed[nIndex++])
                {
                    dict.Add("?cprimaryproviderid", nCPrimaryProviderId);
                }

                Client.Execute(strSQL, dict);
            }
        }

        /// <summary>
        /// Runs the flagged update, then follow-up steps in a fixed order: referral object id,
        /// chart id audit entry, primary care relationship, transition of care, main provider, then
        /// the auto-sync. Several of these run whatever the flags say, so this overload can write
        /// even when changedValues is all false.
        /// </summary>
        public void UpdateInfoChanged(int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strPatientNum, string strSSN, string strSex,
            string strMaritalStatus, string strReligion, string strChurch, string strLanguage, bool bInterpreterRequired, string strChartId, string strOldChartId,
            bool bTransGender, string strPatientType, string strFormerName, int nPharmacy, string strTitle,
            string strEthnicity, int nReferralSourceId, string strReferralDetail, string strPharmacyGuid, string strMotherMaidenName,
            bool[] changedValues, bool bInternalChartId, bool bMedSoftChartId, bool bchangedValuesReferralDetailObjId, int nReferralDetailObjId,
            int nMainFacilityId, int nMainProviderId, int nCOtherProviderId, int nCPrimaryProviderId)
        {
            // Passes every argument through except strOldChartId and the two referral-object
            // arguments, which only this overload uses.
            UpdateInfoChanged(nPatientId, strMiddleInitial, strNickName, strEmail, strPatientNum, strSSN, strSex, strMaritalStatus, strReligion, strChurch,
                                strLanguage, bInterpreterRequired, strChartId, bTransGender, strPatientType, strFormerName, nPharmacy, strTitle, strEthnicity,
                                nReferralSourceId, strReferralDetail, strPharmacyGuid, strMotherMaidenName, changedValues, bInternalChartId, bMedSoftChartId,
                                nMainFacilityId, nMainProviderId, nCOtherProviderId, nCPrimaryProviderId);

            if (bchangedValuesReferralDetailObjId)
            {
                UpdateRefSourceObjId(nPatientId, nReferralDetailObjId);
            }

            // Compares the caller's strChartId, not the padded default the private update may have
            // stored. Passing an empty id with bInternalChartId set and a non-empty old id
            // therefore logs a change to ''. strOldChartId must not be null. The audit entry is
            // written whether or not the ChartId flag was set.
            if (strOldChartId.CompareTo(strChartId) != 0)
            {
                // The message embeds both values in quotes, for example "Chart Id changed from
                // 'A1' to 'A2'".
                Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TablePatients, nPatientId, (int)Actions.ActionEdit, "Chart Id changed from '" + strOldChartId + "' to '" + strChartId + "'");
            }

            // Only a positive id is linked, under the relationship text "Primary Care Provider";
            // zero or a negative value leaves the relationships as they are.
            if (nCPrimaryProviderId > 0)
            {
                Client.ClinicalOtherProviders.UpdateRelationship(nPatientId, nCPrimaryProviderId, "Primary Care Provider");
            }
            
            // The current value is read first so that an already-true flag is not rewritten, since
            // UpdateTransitionOfCare would also restamp TransitionOfCareDate. That getter creates
            // the row if it is missing. The flag is never cleared here.
            if (nCOtherProviderId > 0 && !GetTransitionOfCareByPatientId(nPatientId))
            {
                UpdateTransitionOfCare(nPatientId, true);
            }

            //Defaults to the clinic default main provider.
            if (nMainProviderId <= 0)
            {
                nMainProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
            }

            // Runs on every call, after a provider id of zero or below has been replaced by the
            // global default. A non-positive main provider stored through slot 24 is therefore
            // replaced by that default.
            Client.PatientPersonalInfo.UpdateMainProviderId(nPatientId, nMainProviderId);

            // The sync is sent only when the practice setting for the logged-in membership user is
            // on and the patient has a positive linked id from Patients.GetMyJaltaLioIdById.
            if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
            {
                int nMyPaitnetNowId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                if (nMyPaitnetNowId > 0)
                {
                    Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyPaitnetNowId);
                }
            }
        }

        /// <summary>
        /// Wider entry point with three steps. It optionally updates names and dates on Patients,
        /// makes sure a patient type with the given label exists, then optionally runs the
        /// UpdateInfoChanged overload above. The steps are gated by bUpdateNamesAndDates,
        /// bUpdatePatientType and bUpdateInfoChanged respectively. changed goes to the Patients
        /// update, while changedValuesInfo drives this table's slots.
        /// </summary>
        public void UpdateInfoChanged(string strLastName, string strFirstName, DateTime dtDOB, DateTime dtDeathDate, bool[] changed, string strOldLastName, string strOldFirstName, DateTime dtOldDOB, bool bUpdateNamesAndDates, bool bUpdatePatientType, int nPatientId, string strMiddleInitial, string strNickName, string strEmail, string strPatientNum, string strSSN, string strSex,
            string strMaritalStatus, string strReligion, string strChurch, string strLanguage, bool bInterpreterRequired, string strChartId, string strOldChartId,
            bool bTransGender, string strPatientType, string strFormerName, int nPharmacy, string strTitle,
            string strEthnicity, int nReferralSourceId, string strReferralDetail, string strPharmacyGuid, string strMotherMaidenName,
            bool[] changedValuesInfo, bool bInternalChartId, bool bMedSoftChartId, bool bchangedValuesReferralDetailObjId, int nReferralDetailObjId,
            int nMainFacilityId, int nMainProviderId, int nCOtherProviderId, int nCPrimaryProviderId, bool bUpdateInfoChanged)
        {

            if (bUpdateNamesAndDates)
            {
                Client.Patients.UpdateNamesAndDates(nPatientId, strLastName, strFirstName, dtDOB, dtDeathDate, changed, true, strOldLastName, strOldFirstName, dtOldDOB);
            }

            // An id below 1 from GetIdByLabel is taken as no matching type, and the label is then
            // inserted. This runs before the update below, so by the time slot 14 writes
            // strPatientType, a PatientTypes entry with that label has been inserted if none was
            // found.
            if (bUpdatePatientType && Client.PatientTypes.GetIdByLabel(strPatientType) < 1)
            {
                Client.PatientTypes.Insert(strPatientType, false, false, "");
            }

            // With bUpdateInfoChanged false, none of that overload's follow-up steps run either,
            // including the main provider default and the auto-sync.
            if (bUpdateInfoChanged)
            {
                UpdateInfoChanged(nPatientId, strMiddleInitial, strNickName, strEmail, strPatientNum, strSSN, strSex, strMaritalStatus, strReligion, strChurch,
                                strLanguage, bInterpreterRequired, strChartId, strOldChartId, bTransGender, strPatientType, strFormerName, nPharmacy, strTitle, strEthnicity,
                                nReferralSourceId, strReferralDetail, strPharmacyGuid, strMotherMaidenName, changedValuesInfo, bInternalChartId, bMedSoftChartId, bchangedValuesReferralDetailObjId, nReferralDetailObjId,
                                nMainFacilityId, nMainProviderId, nCOtherProviderId, nCPrimaryProviderId);
            }
        }

        /// <summary>
        /// Fans one contact form out to four tables in a fixed order: present address, permanent
        /// address, employer and emergency contact, each with its own change-flag array. It then
        /// writes the email and finally sends the auto-sync. Each flag array is interpreted by the
        /// method it is handed to.
        /// </summary>
        public void UpdateContactInfo(int nPatientId, string strAddress, string strApt, string strCity, string strState,
                        string strZip, string strZip4, string strHomePhone, string strCell, string strCountry, string strHomePhoneIntl, string strCellIntl, int carrier, bool[] changedPresendAddress,
                        string strPermAddress, string strPermApt, string strPermCity,  string strPermState,
                        string strPermZip, string strPermZip4, string strPermPhone,  string strAltPhone, string strPermCountry, string strPermPhoneIntl, string strAltPhoneIntl, bool[] changedPermAddress,
                        string strEmployer, string strEmployerAddress, string strEmployerCity, string strEmployerState,
                        string strEmployerZip, string strEmployerZip4, string strEmployerPhone, string strEmployerFax, string strEmployerOccupation,
                        string strEmployerExtension, string strEmployerCountry, string strEmployerPhoneIntl, string strEmployerFaxIntl, int nEmployerOccupation, string strEmployeeStatus, DateTime dtEmployerRetiredDate, bool[] changedEmployer,
                        string strECRelationship, string strECNickName, string strECLastName, string strECFirstName,
                        string strECMI, string strECAddress, string strECApt, string strECCity, string strECState,
                        string strECZip, string strECZip4, string strECHomePhone, string strECWorkPhone, string strECCountry, string strECHomePhoneIntl, string strECWorkPhoneIntl, int nECRelationshipId, string strECCellPhoneIntl, string strECCellPhone, bool[] changedEC, string strEmail)
        {
            Client.PatientPresentAddress.UpdateChanged(nPatientId, strAddress, strApt, strCity, strState, strZip, strZip4, strHomePhone, strCell, strCountry, strHomePhoneIntl, strCellIntl, carrier, changedPresendAddress);
            Client.PatientPermAddress.Update(nPatientId, strPermAddress, strPermApt, strPermCity, strPermState, strPermZip, strPermZip4, strPermPhone, strAltPhone, strPermCountry, strPermPhoneIntl, strAltPhoneIntl, changedPermAddress);
            Client.PatientEmployerAddress.Update(nPatientId, strEmployer, strEmployerAddress, strEmployerCity, strEmployerState,
                                                strEmployerZip, strEmployerZip4, strEmployerPhone, strEmployerFax,
                                                strEmployerOccupation, strEmployerExtension, strEmployerCountry, strEmployerPhoneIntl, strEmployerFaxIntl,
                                                nEmployerOccupation, strEmployeeStatus, dtEmployerRetiredDate, changedEmployer);
           
            Client.PatientEmergencyContact.Update(nPatientId, strECRelationship, strECNickName, strECLastName,
                                                strECFirstName, strECMI, strECAddress, strECApt, strECCity,
                                                strECState, strECZip, strECZip4, strECHomePhone, strECWorkPhone, strECCountry, strECHomePhoneIntl, strECWorkPhoneIntl, nECRelationshipId, strECCellPhoneIntl, strECCellPhone, changedEC);

            // Going through UpdateEmail means the email comparison, cleanup and row creation
            // happen here too. The address is written on every call, regardless of any flag.
            Client.PatientPersonalInfo.UpdateEmail(nPatientId, strEmail);

            // Same gated sync as at the end of UpdateInfoChanged, sent only after all the writes
            // above.
            if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
            {
                int nMyPaitnetNowId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                if (nMyPaitnetNowId > 0)
                {
                    Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyPaitnetNowId);
                }
            }
        }

        #endregion

        /// <summary>
        /// Makes sure a personal-info row exists before a caller updates or reads it. Ids of zero
        /// or below are ignored, and a positive id with no row gets a new row holding only
        /// PatientId. Calling it again for the same id finds the row and does nothing, so many
        /// methods here call it before their own statement.
        /// </summary>
        public void InsertIfNotExits(int nPatientId)
        {
            if (nPatientId > 0)
            {
                //SQL
                const string SQL = "SELECT patientid FROM PatientPersonalInfo WHERE PatientId = ?patientid";

                var dict = new Dictionary<string, object>();
                    dict.Add("?patientid", nPatientId);

                // A null row from the existence check is what triggers the insert; any returned
                // row, whatever its contents, counts as present.
                if (Client.GetDataRow(SQL, dict) == null)
                {
                    insert(nPatientId);
                }
            }
        }

        /// <summary>
        /// Inserts only PatientId, so every other column starts at the table's defaults until a
        /// later UPDATE fills it.
        /// </summary>
        private void insert(int nPatientId)
        {
            //SQL
            const string SQL = "INSERT INTO PatientPersonalInfo (PatientId) VALUES (?patientid)";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <summary>
        /// Resolves the stored cprimaryproviderid to a display name through ReferringDoctors, and
        /// returns an empty string when either lookup finds nothing.
        /// </summary>
        public string GetPrimaryCareProvider(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT cprimaryproviderid FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            DataRow dr = Client.GetDataRow(SQL, dict);
            if (dr != null)
            {
                // The converted id is passed as a ClinicalOtherProviders id, matching how
                // cprimaryproviderid is joined in the SQL readers above.
                DataRow drReferral = Client.ReferringDoctors.GetByClinicalOtherProviderId(Convert.ToInt32(dr["cprimaryproviderid"]));
                if (drReferral != null)
                {
                    // The Name column is used only when both FirstName and LastName are empty
                    // strings.
                    if (drReferral["FirstName"].ToString() == "" && drReferral["LastName"].ToString() == "")
                    {
                        return drReferral["Name"].ToString();
                    }

                    // Otherwise the parts are joined as "First Last" with one space, so an empty
                    // first name leaves a leading space. This order differs from the "last, first"
                    // form built in GetPersonalInfoWithPharmacyByPatientId.
                    return drReferral["FirstName"].ToString() + " " + drReferral["LastName"].ToString();
                }
            }

            return "";
        }

        /// <summary>
        /// Renames a patient type across every row that holds the old label, not for a single
        /// patient. The WHERE clause matches by equality on PatientType, and no row is created.
        /// </summary>
        public void UpdatePatientType(string strOldPatientType, string strNewPatientType)
        {
            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET PatientType=?NewPatientType WHERE PatientType=?OldPatientType";

            var dict = new Dictionary<string, object>
                {
                    { "?OldPatientType", strOldPatientType },
                    { "?NewPatientType", strNewPatientType }
                };

            Client.Execute(SQL, dict);
        }

        #region UpdatedEmail
        /// <summary>
        /// When updating is true and the stored email differs from newEmail, the patient's reminder
        /// errors are deleted and PatientAspire.Disenroll is called. It must run before the new
        /// address is written, because it reads the stored value itself.
        /// </summary>
        public void UpdatedEmail(bool updating, int nPatientId, string newEmail)
        {
            // The comparison is ordinal and case-sensitive, so addresses differing only in letter
            // case count as a change. A missing row or NULL column reads as an empty string, so in
            // that case any non-empty newEmail triggers the cleanup, as does a null newEmail.
            if (updating && GetEmailByPatientId(nPatientId) != newEmail)
            {
                Client.EventTypeRemindersSent.DeleteErrors(nPatientId, 0);
                Client.PatientAspire.Disenroll(nPatientId);
            }
        }
        #endregion

        #region - GetFieldsFor... -

        /// <exclude />
        public DataRow GetMainProviderIdAndMainFacilityIdByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT MainProviderId, MainFacilityId FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            // Returns both main ids in one row without InsertIfNotExits. Unlike
            // GetMainProviderIdByPatientId, it neither creates a row nor supplies a 0 default;
            // callers receive GetDataRow's result as is.
            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetFieldsForCCDInterfaceByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT chartid, ssn, middleinitial, email, sex, maritalstatus, race, requireinterpreter FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            // The GetFieldsFor readers each return a fixed column projection as a raw DataRow,
            // leaving NULL handling and the no-row case to their callers. This one adds marital
            // status, race and the interpreter flag to the basic identity fields.
            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetFieldsForENSInterfaceByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = @"SELECT middleinitial, sex, patientnumber, cprimaryproviderid, mainproviderid, mainfacilityid FROM PatientPersonalInfo 
                                    WHERE PatientId = ?patientid";

            // Includes the primary care, main provider and main facility ids as raw columns, with
            // no name lookups and no default provider substitution.
            var dict = new Dictionary<string, object>();
            dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetEmailAndSexByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT email, sex FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetChartIdAndPatientNumberByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT ChartId, PatientNumber FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetFieldsForPatientLabelByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT NickName, PatientNumber, middleinitial, ChartId, email FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetReferralSourceIdsByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT RefSourceID, RefSourceDetail, RefSourceObjId FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            // Returns the raw referral columns, so NULLs stay DBNull here, unlike
            // GetReferralSourceByPatientId, which maps them to -1 or an empty string.
            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetFieldsForRxOrderByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = "SELECT middleinitial, patientnumber, sex, email, pharmacy, pharmacyguid FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            // Returns both pharmacy keys, the local Pharmacy id and PharmacyGuid, and leaves the
            // choice between them to the caller. GetPersonalInfoWithPharmacyByPatientId makes that
            // choice in SQL instead.
            var dict = new Dictionary<string, object>();
                dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }

        /// <exclude />
        public DataRow GetFieldsForFieldLinksByPatientId(int nPatientId)
        {
            //SQL
            const string SQL = @"SELECT sex, middleinitial, nickname, email, patientnumber, chartid, ssn, title, maritalstatus,
                                    religion, language, requireinterpreter, quickbooksid, transgender FROM PatientPersonalInfo WHERE PatientId = ?patientid";

            // The widest of these projections at fourteen columns, including the interpreter and
            // transgender flags.
            var dict = new Dictionary<string, object>();
            dict.Add("?patientid", nPatientId);

            return Client.GetDataRow(SQL, dict);
        }
        #endregion - GetFieldsFor... -

        #region - Update... -

        /// <exclude />
        public void UpdateSexEmailTransgender(int nPatientId, string strSex, string strEmail, bool bTransgender)
        {
            // Creates the row if needed and writes sex, email and transgender in one statement.
            // Unlike UpdateEmailAndSex, which writes the same three columns, it does not call
            // UpdatedEmail, so an email change here leaves reminder errors and enrollment
            // untouched.
            InsertIfNotExits(nPatientId);

            //SQL
            const string SQL = "UPDATE PatientPersonalInfo SET Sex = ?sex, Email = ?email, Transgender = ?transgender WHERE PatientId = ?PatientId";

            var dict = new Dictionary<string, object>();
                dict.Add("?sex", strSex);
                dict.Add("?email", strEmail);
                dict.Add("?transgender", bTransgender);
                dict.Add("?patientid", nPatientId);

            Client.Execute(SQL, dict);
        }

        /// <exclude />
        public void Update(int PatientId, string MiddleName, string NickName, string FormerName, string MotherName, string Gender, string SSN, string Type, int MainProviderId, int MainFacilityId, int PrimaryCareProviderId, int CoordinatorId, bool IsTransgender, string Title)
        {
            // Full overwrite of thirteen columns in one statement after making sure the row
            // exists. Every column is written on each call, so callers must pass current values
            // for fields they do not mean to change. MiddleName lands in MiddleInitial, Gender in
            // Sex, Type in PatientType and PrimaryCareProviderId in cprimaryproviderid. Email is
            // not among them, so no email check runs.
            InsertIfNotExits(PatientId);

            //SQL
            const string SQL = @"UPDATE PatientPersonalInfo 
                          SET MiddleInitial = ?MiddleInitial, 
                            NickName = ?NickName, 
                            FormerLastName = ?FormerLastName,
                            MotherMaidenName = ?MotherMaidenName,
                            Sex = ?Sex,
                            SSN = ?SSN,
                            PatientType = ?PatientType,
                            MainProviderId = ?MainProviderId,
                            MainFacilityId = ?MainFacilityId,
                            cprimaryproviderid = ?cprimaryproviderid,
                            CoordinatorId = ?CoordinatorId,
                            Transgender = ?IsTransgender,
                            Title = ?Title
                          WHERE PatientId = ?PatientId";

            var dict = new Dictionary<string, object>();
                dict.Add("?MiddleInitial", MiddleName);
                dict.Add("?NickName", NickName);
                dict.Add("?FormerLastName", FormerName);
                dict.Add("?MotherMaidenName", MotherName);
                dict.Add("?Sex", Gender);
                dict.Add("?SSN", SSN);
                dict.Add("?PatientType", Type);
                dict.Add("?MainProviderId", MainProviderId);
                dict.Add("?MainFacilityId", MainFacilityId);
                dict.Add("?cprimaryproviderid", PrimaryCareProviderId);
                dict.Add("?CoordinatorId", CoordinatorId);
                dict.Add("?PatientId", PatientId);
                dict.Add("?IsTransgender", IsTransgender);
                dict.Add("?Title", Title);

            Client.Execute(SQL, dict);
        }
        #endregion - Update... -
    }
}
