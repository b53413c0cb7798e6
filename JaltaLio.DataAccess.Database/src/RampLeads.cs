/*
 * Manages leads received from RAMP in the RampLeads table: it validates and stores incoming leads
 * with their procedures of interest, sends a welcome email and text, lists leads, finds candidate
 * patients for a lead, and accepts or dismisses leads. Every query goes through Client as SQL text
 * with a parameter dictionary, where "?" keys bind single values and "??" keys bind lists. An
 * incoming lead flows InsertFromRamp, IsValid (IsDuplicated, HasExceededLimit, referral and
 * procedure lookups), insert, InsertProcedureOfInterestFromRamp, then notifications. Acceptance
 * flows AcceptById, InsertPatient, the procedure save, then UpdateAsAcceptedById. The two tuple
 * aliases give the shapes packed into one-row "Result" answers.
 */
using LeadInsertResult = global::System.Tuple<int, string, bool, string, bool, string>;
using LeadOpenedByResult = global::System.Tuple<int, string, string>;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Holds no fields of its own; each method reads or writes through Client, which also supplies
    /// the logged user id used by the open and release methods.
    /// </summary>
    public class RampLeads : DataAccessObject, IRampLeads
    {
        #region Private Methods

        /// <summary>
        /// Returns every RampLeads column for one lead, unformatted; InsertPatient treats a null
        /// result as a missing lead and throws.
        /// </summary>
        private DataRow GetById(int nId)
        {
            string strSql = "SELECT * FROM RampLeads WHERE Id = ?Id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?Id", nId } };
            return Client.GetDataRow(strSql, dicParams);
        }

        /// <summary>
        /// One lead with its referral labels and procedures. GROUP_CONCAT with no GROUP BY folds
        /// all the joined procedure rows of this single id into one row. The id list is sorted
        /// numerically and the name list alphabetically, so the two lists need not line up position
        /// by position: ids "2,9" may pair with names listed in the other order.
        /// </summary>
        public DataRow GetAllById(int nId)
        {
            string strSql = @"
                SELECT RampLeads.Id, RampLeads.ReceivedDateTime, RampLeads.FirstName, RampLeads.LastName, RampLeads.DOB, RampLeads.MiddleName, RampLeads.Cell, RampLeads.Email, RampLeads.RefSourceId, RampLeads.RefSourceObjId,
                    IFNULL(RefSource.Label, '') AS RefSourceLabel, IFNULL(RefSourceItems.ItemName, '') AS RefSourceItemName,
                    IFNULL(GROUP_CONCAT(ProcedureCategories.ProcedureCategoryId ORDER BY ProcedureCategories.ProcedureCategoryId), '') AS ProcedureOfInterestIds,
                    IFNULL(GROUP_CONCAT(ProcedureCategories.Name ORDER BY ProcedureCategories.Name), '') AS ProcedureOfInterests

                FROM RampLeads
                    LEFT JOIN RefSource ON RampLeads.RefSourceId = RefSource.RefSourceId
                    LEFT JOIN RefSourceItems ON RampLeads.RefSourceObjId = RefSourceItems.RefSourceItemId
                    LEFT JOIN RampLeadsProceduresOfInterest ON RampLeads.Id = RampLeadsProceduresOfInterest.RampLeadId
                    LEFT JOIN ProcedureCategories ON RampLeadsProceduresOfInterest.ProcedureCategoryId = ProcedureCategories.ProcedureCategoryId
               WHERE RampLeads.Id = ?Id
                ";

            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?Id", nId } };

            // Empty referral labels and procedure lists come back as '' through IFNULL, so callers
            // get no NULLs in those four columns.
            return Client.GetDataRow(strSql, dicParams);
        }

        /// <summary>
        /// Normalises the lead's cell in two stages: the inner query strips spaces, brackets,
        /// dashes and plus signs, and the outer query keeps only the last ten characters when
        /// longer. For example "+1 (555) 123-4567" becomes "15551234567" (11 characters) and then
        /// "5551234567". PreferredContactMethod 0 maps to 'Cell', 3 to 'Email', anything else to
        /// ''.
        /// </summary>
        private DataRow GetByIdPhoneFormatted(int nId)
        {
            string strSql = @"SELECT Id, PatientId, Status, ReceivedDateTime, ResponseDateTime, ResponseMinutes, 
                            FirstName, LastName, DOB, MiddleName, IF(LENGTH(Cell) > 10, RIGHT(Cell, 10), Cell) AS Cell, 
                            Email, RefSourceId, RefSourceObjId, Gender, PreferredContactMethod
                            FROM 
                            (
                                SELECT Id, PatientId, Status, ReceivedDateTime, ResponseDateTime, ResponseMinutes, 
                                FirstName, LastName, DOB, MiddleName, 
                                REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(Cell, ' ', ''), '(', ''), ')', ''), '-', ''), '+', '') AS Cell, 
                                Email, RefSourceId, RefSourceObjId, Gender,
                                CASE WHEN PreferredContactMethod = 0 THEN 'Cell' WHEN RampLeads.PreferredContactMethod = 3 THEN 'Email' ELSE '' END As PreferredContactMethod 
                                FROM RampLeads 
                                WHERE Id = ?Id
                            ) AS Table1
                            ";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?Id", nId } };
            // GetPatientsToAcceptLeadById relies on the ten-digit Cell from this row to match
            // patients' stored cells exactly.
            return Client.GetDataRow(strSql, dicParams);
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// True when at least one lead has New status; the COUNT query always yields one row, so
        /// zero means none.
        /// </summary>
        public bool AreThereNew()
        {
            string strSql = "SELECT COUNT(Id) AS TotalCount FROM RampLeads WHERE Status = ?StatusNew";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?StatusNew", RampLeadsStatus.New } };
            return Client.GetValue<int>(strSql, dicParams) > 0;
        }

        /// <summary>
        /// Highest id among New leads; IFNULL turns the NULL MAX of an empty set into 0, so 0 means
        /// there is no New lead.
        /// </summary>
        public int GetLastNewId()
        {
            string strSql = "SELECT IFNULL(MAX(Id), 0) AS LastId FROM RampLeads WHERE Status = ?StatusNew";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?StatusNew", RampLeadsStatus.New } };
            return Client.GetValue<int>(strSql, dicParams);
        }

        /// <summary>
        /// Rows for the lead grid, filtered by received date and by the chosen statuses, oldest
        /// first.
        /// </summary>
        public DataSet GetForUltraGrid(DateTime dtStartDate, DateTime dtEndDate, bool bIncludeNew, bool bIncludeAccept, bool bIncludeDismissed)
        {
            // Widens the range to whole days: the start becomes 00:00:00 and the end 23:59:59, so
            // both end dates are included.
            dtStartDate = new DateTime(dtStartDate.Year, dtStartDate.Month, dtStartDate.Day, 0, 0, 0);
            dtEndDate = new DateTime(dtEndDate.Year, dtEndDate.Month, dtEndDate.Day, 23, 59, 59);

            // Holds the status codes bound into the IN list; each flag adds its status once.
            List<int> lStatus = new List<int>();
            if (bIncludeNew) { lStatus.Add((int)RampLeadsStatus.New); }
            if (bIncludeAccept) { lStatus.Add((int)RampLeadsStatus.Accepted); }
            if (bIncludeDismissed) { lStatus.Add((int)RampLeadsStatus.Dismissed); }
            // With no status chosen, -1 keeps the IN list non-empty, so the query runs and returns
            // no rows instead of failing on empty syntax.
            if (lStatus.Count <= 0) { lStatus.Add(-1); }

            // For New leads (Status 0) the response time is measured live from receipt to NOW()
            // and ResponseDateTime is shown as NULL; other leads use their stored ResponseMinutes.
            // The text picks the largest unit reached: 3000 gives "2 day(s)", 125 gives "2
            // hour(s)", 45 gives "45 min". GROUP BY RampLeads.Id collapses the procedure join rows
            // so each lead appears once, and the accepted patient's name fields become '' when no
            // patient is linked.
            string strSql = @"
                SELECT Id, PatientId, Status, ReceivedDateTime, ResponseDateTime, ResponseTimeMinutes AS ResponseTimeMinutes, 
                IF(ResponseTimeMinutes >= 1440, CONCAT(FLOOR(ResponseTimeMinutes / 1440), ' day(s)'), IF(ResponseTimeMinutes >= 60, CONCAT(FLOOR(ResponseTimeMinutes / 60), ' hour(s)'), CONCAT(FLOOR(ResponseTimeMinutes), ' min'))) AS ResponseTimeText,
                StatusText, FirstName, MiddleName, LastName, IF(LENGTH(Cell) > 10, RIGHT(Cell, 10), Cell) AS Cell, Email,
                AcceptedPatientFirstName, AcceptedPatientMiddle, AcceptedPatientLastName, AcceptedPatientDOB, Table1.ProcedureOfInterests, Table1.RefSource, Table1.Notes,
                Table1.Gender, Table1.PreferredContactMethod
                FROM
                (
                    SELECT RampLeads.Id, RampLeads.PatientId, RampLeads.Status, RampLeads.ReceivedDateTime, IF(RampLeads.Status != 0, RampLeads.ResponseDateTime, NULL) AS ResponseDateTime, 
                    IF(RampLeads.Status = 0, CAST(TIMESTAMPDIFF(MINUTE, RampLeads.ReceivedDateTime, NOW()) AS SIGNED), ResponseMinutes) AS ResponseTimeMinutes, 
                    CASE  
                        WHEN RampLeads.Status = 0 THEN 'New'
                        WHEN RampLeads.Status = 1 THEN 'Accepted'
                        WHEN RampLeads.Status = 2 THEN 'Dismissed'
                        ELSE ''
                    END AS StatusText, 
                    RampLeads.FirstName, RampLeads.MiddleName, RampLeads.LastName, 
                    REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(RampLeads.Cell, ' ', ''), '(', ''), ')', ''), '-', ''), '+', '') AS Cell, 
                    RampLeads.Email,
                    IFNULL(AcceptedPatients.FirstName, '') AS AcceptedPatientFirstName, 
                    IFNULL(AcceptedPatientsPersonalInfo.MiddleInitial, '') AS AcceptedPatientMiddle, 
                    IFNULL(AcceptedPatients.LastName, '') AS AcceptedPatientLastName, 
                    AcceptedPatients.DOB AS AcceptedPatientDOB, RampLeads.Notes,
                    CONCAT(IFNULL(RefSource.Label, ''), CASE WHEN IFNULL(RefSourceItems.ItemName, '') = '' THEN '' ELSE CONCAT(' - ',IFNULL(RefSourceItems.ItemName, '')) END) AS RefSource,
                    IFNULL(GROUP_CONCAT(ProcedureCategories.Name ORDER BY ProcedureCategories.Name), '') AS ProcedureOfInterests, RampLeads.Gender,
                    CASE WHEN RampLeads.PreferredContactMethod = 0 THEN 'Cell' WHEN RampLeads.PreferredContactMethod = 3 THEN 'Email' ELSE '' END As PreferredContactMethod
                    FROM RampLeads 
                    LEFT JOIN Patients AS AcceptedPatients ON(RampLeads.PatientId = AcceptedPatients.PatientId)
                    LEFT JOIN PatientPersonalInfo AS AcceptedPatientsPersonalInfo ON(AcceptedPatients.PatientId = AcceptedPatientsPersonalInfo.PatientId)
                    LEFT JOIN RefSource ON RampLeads.RefSourceId = RefSource.RefSourceId
                    LEFT JOIN RefSourceItems ON RampLeads.RefSourceObjId = RefSourceItems.RefSourceItemId
                    LEFT JOIN RampLeadsProceduresOfInterest ON RampLeads.Id = RampLeadsProceduresOfInterest.RampLeadId
                    LEFT JOIN ProcedureCategories ON RampLeadsProceduresOfInterest.ProcedureCategoryId = ProcedureCategories.ProcedureCategoryId
                    WHERE RampLeads.ReceivedDateTime BETWEEN ?StartDate AND ?EndDate AND RampLeads.Status IN(??Status)
                    GROUP BY RampLeads.Id
                ) AS Table1
                ORDER BY ReceivedDateTime
                ";

            // The "??" prefix marks a list parameter expanded into the IN clause.
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?StartDate", dtStartDate }, { "?EndDate", dtEndDate }, { "??Status", lStatus } };

            // Runs with DataAccessObject.DEFAULT_TIMEOUT.
            return Client.GetDataSet(strSql, dicParams, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns the lead as table "Lead" and up to five likely matching active patients as table
        /// "Patients", ranked by how strongly they match.
        /// </summary>
        public DataSet GetPatientsToAcceptLeadById(int nId)
        {
            // Throws when the lead does not exist, so the Lead table is never empty.
            DataRow dtRow = GetByIdPhoneFormatted(nId);
            if (dtRow == null)
                throw new Exception(string.Format("RAMP lead with id \"{0}\" does not exits", nId));

            string strLastName = Convert.ToString(dtRow["LastName"]);
            string strFirstName = Convert.ToString(dtRow["FirstName"]);
            // The lead's DOB is read as a DateTime and only its date part is used in the matching
            // below.
            DateTime dtDOB = Convert.ToDateTime(dtRow["DOB"]);
            string strCell = Convert.ToString(dtRow["Cell"]);
            string strEmail = Convert.ToString(dtRow["Email"]);
            string strGender = Convert.ToString(dtRow["Gender"]);
            string strPreferredContactMethod = Convert.ToString(dtRow["PreferredContactMethod"]);
            // Stays empty unless the first name is long enough; the parameter always gets "%"
            // appended below.
            string strFirstName4Chars = "";

            // The four-letter prefix match is used only for first names of four or more
            // characters; for shorter ones the parameter becomes "%", and the ?FirstName4Chars !=
            // '' test stays true, so that rule then matches on last name alone.
            if (strFirstName.Length >= 4)
            {
                strFirstName4Chars = strFirstName.Substring(0, 4);
            }

            // RecordsOrder ranks each patient by the first rule it meets, from 1 (same last name,
            // first name and birth date) down to 7 (same email). The WHERE clause repeats the same
            // seven rules, so rank 8 never appears. Each "?X != ''" guard stops a blank lead field
            // from matching patients whose field is also blank. The inner joins drop patients
            // missing personal info, consent or present address rows, and DeletedUserId = 0 drops
            // deleted ones. For example, lead "Katherine Lee" becomes "Kath%" and can match
            // patient "Kathy Lee" at rank 5.
            string strSql = @"SELECT pt.PatientId, pt.LastName, pt.FirstName, pi.MiddleInitial, pt.Dob, pa.Cell, pi.Email, 
                            CASE
                                WHEN ?LastName != '' AND ?FirstName != '' AND pt.LastName = ?LastName AND pt.FirstName = ?FirstName AND DATE(pt.Dob) = ?DOB THEN 1
                                WHEN ?LastName != '' AND ?FirstName != '' AND pt.LastName = ?LastName AND pt.FirstName = ?FirstName THEN 2
                                WHEN ?LastName != '' AND pt.LastName = ?LastName AND DATE(pt.Dob) = ?DOB THEN 3
                                WHEN ?FirstName != '' AND pt.FirstName = ?FirstName AND DATE(pt.Dob) = ?DOB THEN 4
                                WHEN ?FirstName4Chars != '' AND ?LastName != '' AND pt.LastName = ?LastName AND pt.FirstName LIKE ?FirstName4Chars THEN 5
                                WHEN ?Cell != '' AND pa.Cell = ?Cell THEN 6
                                WHEN ?Email != '' AND pi.Email = ?Email THEN 7
                                ELSE 8
                            END AS RecordsOrder,
                            pi.Sex As Gender,
                            CASE WHEN pc.PreferredContactMethod = 0 THEN 'Cell' WHEN pc.PreferredContactMethod = 3 THEN 'Email' ELSE '' END As PreferredContactMethod
                            FROM Patients AS pt
                            INNER JOIN PatientPersonalInfo AS pi ON(pi.PatientId = pt.PatientId) 
                            INNER JOIN PatientConsent AS pc ON pc.PatientId = pt.PatientId
                            INNER JOIN PatientPresentAddress AS pa ON(pa.PatientId = pt.PatientId)
                           WHERE pt.DeletedUserId = 0 AND
                            (
                                (?LastName != '' AND ?FirstName != '' AND pt.LastName = ?LastName AND pt.FirstName = ?FirstName AND DATE(pt.Dob) = ?DOB) OR
                                (?LastName != '' AND ?FirstName != '' AND pt.LastName = ?LastName AND pt.FirstName = ?FirstName) OR
                                (?LastName != '' AND pt.LastName = ?LastName AND DATE(pt.Dob) = ?DOB) OR
                                (?FirstName != '' AND pt.FirstName = ?FirstName AND DATE(pt.Dob) = ?DOB) OR
                                (?FirstName4Chars != '' AND ?LastName != '' AND pt.LastName = ?LastName AND pt.FirstName LIKE ?FirstName4Chars) OR
                                (?Cell != '' AND pa.Cell = ?Cell) OR
                                (?Email != '' AND pi.Email = ?Email)
                            )
                           ORDER BY RecordsOrder
	                       LIMIT 5
                        ";

            // DOB is passed as a date only, to match DATE(pt.Dob) in the SQL.
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?LastName", strLastName },
                { "?FirstName", strFirstName },
                { "?FirstName4Chars", strFirstName4Chars + "%" },
                { "?DOB", dtDOB.Date },
                { "?Cell", strCell }, { "?Email", strEmail }
            };

            DataSet ds = new DataSet();
            // The lead row comes from the phone-formatted query, so its Cell is already in the
            // same ten-digit form compared against pa.Cell.
            ds.AddDataTables(dtRow, "Lead");
            // Patients table holds at most five rows, best rank first; within a rank the order is
            // left to the database.
            ds.AddDataTables(Client.GetDataTable(strSql, dicParams), "Patients");
            return ds;
        }

        /// <summary>
        /// Lists the ten most recent leads of any status, newest first.
        /// </summary>
        public DataTable GetForRamp()
        {
            // The ten leads with the highest ids with their referral text and procedures.
            // RefSourceObject always joins label and item with a space, so a lead with no item
            // gives the label followed by a trailing space. As in GetAllById, the id and name
            // lists are sorted differently.
            string strSql = @"
                SELECT RampLeads.Id, RampLeads.ReceivedDateTime, RampLeads.FirstName, RampLeads.LastName, RampLeads.DOB, RampLeads.MiddleName, RampLeads.Cell, RampLeads.Email, RampLeads.RefSourceId, RampLeads.RefSourceObjId,
                    CONCAT(IFNULL(RefSource.Label, ''), ' ', IFNULL(RefSourceItems.ItemName, '')) AS RefSourceObject,
                    IFNULL(GROUP_CONCAT(ProcedureCategories.ProcedureCategoryId ORDER BY ProcedureCategories.ProcedureCategoryId), '') AS ProcedureOfInterestIds,
                    IFNULL(GROUP_CONCAT(ProcedureCategories.Name ORDER BY ProcedureCategories.Name), '') AS ProcedureOfInterests

                FROM RampLeads
                    LEFT JOIN RefSource ON RampLeads.RefSourceId = RefSource.RefSourceId
                    LEFT JOIN RefSourceItems ON RampLeads.RefSourceObjId = RefSourceItems.RefSourceItemId
                    LEFT JOIN RampLeadsProceduresOfInterest ON RampLeads.Id = RampLeadsProceduresOfInterest.RampLeadId
                    LEFT JOIN ProcedureCategories ON RampLeadsProceduresOfInterest.ProcedureCategoryId = ProcedureCategories.ProcedureCategoryId
                GROUP BY RampLeads.Id
                ORDER BY RampLeads.Id DESC
                LIMIT 10
                ";

            // No parameters; the query has none.
            return Client.GetDataTable(strSql);
        }

        /// <summary>
        /// Validates, stores the lead and its procedures, then tries a welcome email and text. The
        /// returned row always carries the new id (0 when rejected) plus separate error text for
        /// the insert, email and text, so a send failure never undoes the stored lead.
        /// </summary>
        public DataRow InsertFromRamp
        (
            string strFirstName,
            string strLastName,
            string strMiddleName,
            DateTime dtDOB,
            string strCell,
            string strEmail,
            int nRefSourceId,
            int nRefSourceObjId,
            string strRefSourceObject,
            string strProcedureOfInterestIds,
            string strProcedureOfInterests,
            int nRequestLimitPerSecond,
            string strNotes,
            string strPatientNumber,
            string strChartId,
            string strGender,
            int nPreferredContactMethod
        )
        {
            // Stays 0 when validation fails, which is how the caller tells a rejected lead apart.
            int nRampLeadId = 0;
            // Filled by IsValid with the first failed check, or later with an exception message
            // from the notification stage.
            string strError = "";

            // Each channel keeps a sent flag and its own error text so one channel's failure does
            // not hide the other's result.
            bool bIsEmailSent = false;
            string strEmailError = "";
            bool bIsTextSent = false;
            string strTextError = "";

            // Optional fields are stored as empty strings rather than NULL; the duplicate check
            // compares MiddleName with '=', which would never match a NULL.
            strMiddleName = (strMiddleName ?? "");
            strNotes = (strNotes ?? "");
            strPatientNumber = (strPatientNumber ?? "");
            strChartId = (strChartId ?? "");

            // IsValid runs outside the try below, so any exception it throws reaches the caller
            // and nothing is inserted.
            if (IsValid(strFirstName, strLastName, strMiddleName, dtDOB, strCell, strEmail, nRefSourceId, nRefSourceObjId, ref strRefSourceObject, strProcedureOfInterestIds, nRequestLimitPerSecond, out strError))
            {
                //Insert lead
                string strSql = @"INSERT INTO RampLeads (ReceivedDateTime, FirstName, LastName, DOB, MiddleName, Cell, Email, RefSourceId, RefSourceObjId, Notes, PatientNumber, ChartId, Gender, PreferredContactMethod) VALUES (NOW(), ?FirstName, ?LastName, ?DOB, ?MiddleName, ?Cell, ?Email, ?RefSourceId, ?RefSourceObjId, ?Notes, ?PatientNumber, ?ChartId, ?Gender, ?PreferredContactMethod)";

                // Gender defaults to "F" when blank. This happens only after validation, so the
                // duplicate check does not compare gender.
                if (strGender == null || strGender.Trim() == "")
                    strGender = "F";

                // PatientNumber and ChartId are stored with the lead and copied to the patient in
                // InsertPatient when the lead is accepted.
                Dictionary<string, object> dicParams = new Dictionary<string, object>()
                {
                    { "?FirstName", strFirstName },
                    { "?LastName", strLastName },
                    { "?DOB", dtDOB },
                    { "?MiddleName", strMiddleName },
                    { "?Cell", strCell },
                    { "?Email", strEmail },
                    { "?RefSourceId", nRefSourceId },
                    { "?RefSourceObjId", nRefSourceObjId },
                    { "?Notes", strNotes },
                    { "?PatientNumber", strPatientNumber },
                    { "?ChartId", strChartId },
                    { "?Gender", strGender },
                    { "?PreferredContactMethod", nPreferredContactMethod }
                };

                // The value returned by Execute is used as the new lead's id for the procedure
                // rows and the notifications.
                nRampLeadId = Client.Execute(strSql, dicParams);

                // Called outside the try, so an exception here reaches the caller instead of the
                // result row, with the lead row already inserted.
                InsertProcedureOfInterestFromRamp(nRampLeadId, strProcedureOfInterestIds);

                // Covers only the notification stage; a failure here leaves the lead and its
                // procedure rows in place and is reported in strError.
                try
                {
                    bool bIsValidEmail = false;
                    bool bIsValidText = false;

                    // An email is only tried when present and well formed, and a text only when a
                    // cell is present; each reason is kept so the caller sees why a message was
                    // not sent.
                    if (strEmail == string.Empty)
                    {
                        strEmailError = "Email is empty.";
                    }
                    else if (Email.IsValidEmail(strEmail) == false)
                    {
                        strEmailError = "Email is not valid.";
                    }
                    else
                    {
                        bIsValidEmail = true;
                    }
                    if (strCell == string.Empty)
                    {
                        strTextError = "Cell is empty.";
                    }
                    else
                    {
                        bIsValidText = true;
                    }

                    // Configuration is loaded only if at least one channel can be used; otherwise
                    // both error strings keep their validation reasons.
                    if (bIsValidEmail || bIsValidText)
                    {
                        // Only the first row of the first table is read as the RAMP configuration.
                        DataSet dsNotification = Client.ConfigRamp.Get();

                        if (dsNotification != null && dsNotification.Tables.Count > 0 && dsNotification.Tables[0].Rows.Count > 0)
                        {
                            DataRow dtRow = dsNotification.Tables[0].Rows[0];

                            bool bUseDefaultPathway = Convert.ToBoolean(dtRow["UseDefaultPathway"]);

                            int nEmailTemplateId = Convert.ToInt32(dtRow["EmailTemplateId"]);
                            // Kept in a StringBuilder so the placeholder replacements below can
                            // rewrite it in place; trimming makes a whitespace-only template count
                            // as empty.
                            StringBuilder sbTextTemplateId = new StringBuilder(Convert.ToString(dtRow["TextTemplate"]).Trim());

                            int nCheckInTemplatePackageId = Convert.ToInt32(dtRow["CheckInTemplatePackageId"]);

                            bool bUseProcedureOfInterest = Convert.ToBoolean(dtRow["UseProcedureOfInterests"]);

                            // Check-in package ids passed to SendEmail along with the email
                            // template.
                            List<int> lsTemplatesId = new List<int>();

                            // Splitting an empty string yields one empty element, so
                            // Convert.ToInt32 throws here when no procedure ids are sent; the
                            // outer catch then records that message in the result's general error,
                            // after the lead and its rows are already stored.
                            List<int> lnProcedureCategoryId = strProcedureOfInterestIds.Split(',').Select(x => Convert.ToInt32(x)).ToList();
                            // With procedures of interest in use, a list of several ids falls back
                            // to the single configured check-in package; one id is resolved
                            // through its procedure category. The list is never empty here, so its
                            // zero-count test never holds.
                            if (!bUseProcedureOfInterest || lnProcedureCategoryId.Count == 0 || lnProcedureCategoryId.Count > 1)
                            {
                                lsTemplatesId.Add(nCheckInTemplatePackageId);
                            }
                            else
                            {
                                // Reached only with exactly one procedure id and procedures of
                                // interest in use; every package id returned for it is added.
                                List<int> lsFromTemplatesId = Client.ProcedureCategories.GetCheckInTemplatePackageIdById(lnProcedureCategoryId);
                                lsTemplatesId.AddRange(lsFromTemplatesId);
                            }

                            // The practice name goes into the email subject and, with the phone,
                            // into both templates.
                            string strPracticeName = Client.Practices.GetDisplayName();
                            string strPracticePhone = Client.ServiceFacilities.GetDefaultPhoneByGlobalSettingsId();

                            // One DataPointControls instance serves both the email and the text.
                            DataPointControls dpControls = new DataPointControls(Client);
                            if (bIsValidEmail)
                            {
                                // A template id of 0 means no email is configured. Positive and
                                // negative ids are both sent the same way.
                                if (nEmailTemplateId == 0)
                                {
                                    strEmailError = "The email template has not been set.";
                                }
                                else if (nEmailTemplateId > 0)
                                {
                                    try
                                    {
                                        // The subject reads "Your request for information from"
                                        // plus the practice display name.
                                        Email email = new Email(Client);
                                        string strEmailSubject = $"Your request for information from {strPracticeName}";

                                        email.SendEmail(nEmailTemplateId, lsTemplatesId, false, strEmail, strEmailSubject, dpControls,
                                            strPracticeName, strPracticePhone,
                                            0, true, nRampLeadId, false, "", "", false);
                                        // Set only when SendEmail returns without throwing; its
                                        // exception message otherwise becomes the email error.
                                        bIsEmailSent = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        strEmailError = ex.Message;
                                    }
                                }
                                else if (nEmailTemplateId < 0)
                                {
                                    try
                                    {
                                        Email email = new Email(Client);
                                        string strEmailSubject = $"Your request for information from {strPracticeName}";
                                        email.SendEmail(nEmailTemplateId, lsTemplatesId, false, strEmail, strEmailSubject, dpControls,
                                            strPracticeName, strPracticePhone,
                                            0, true, nRampLeadId, false, "", "", false);
                                        bIsEmailSent = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        strEmailError = ex.Message;
                                    }
                                }
                            }

                            if (bIsValidText)
                            {
                                // An empty text template is reported rather than sending a blank
                                // message.
                                if (sbTextTemplateId.Length <= 0)
                                {
                                    // The text sent flag stays false and no SMS call is made.
                                    strTextError = "The text has not been set.";
                                }
                                else
                                {
                                    try
                                    {
                                        // Practice placeholders are replaced before the lead's
                                        // own, and the StringBuilder is edited in place by
                                        // reference.
                                        dpControls.ReplacePracticeTextTemplate(ref sbTextTemplateId, strPracticeName, strPracticePhone);
                                        dpControls.ReplaceRampLeadTextTemplate(ref sbTextTemplateId, nRampLeadId);

                                        // The cell is prefixed with +1 as given, so it is expected
                                        // to be ten digits without a country code.
                                        Client.Sms.SendCorrespondenceMessage($"+1{strCell}", sbTextTemplateId.ToString());
                                        // Set only after SendCorrespondenceMessage returns without
                                        // throwing.
                                        bIsTextSent = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        strTextError = ex.Message;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Both channels get the same reason; the general error stays empty.
                            strEmailError = "Ramp configuration was not retrieved.";
                            strTextError = "Ramp configuration was not retrieved.";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The new id is kept in the result, so the caller can see the lead was stored
                    // even though this step failed.
                    strError = ex.Message;
                }
            }

            // Packs id, general error, email sent, email error, text sent and text error, in that
            // order, into a single DataRow through ToDataRow with "Result".
            return new LeadInsertResult(nRampLeadId, strError, bIsEmailSent, strEmailError, bIsTextSent, strTextError).ToDataRow("Result");
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, setting strError to its
        /// message; on success strError is "" and strRefSourceObject holds the resolved referral
        /// label.
        /// </summary>
        private bool IsValid
        (
            string strFirstName,
            string strLastName,
            string strMiddleName,
            DateTime dtDOB,
            string strCell,
            string strEmail,
            int nRefSourceId,
            int nRefSourceObjId,
            ref string strRefSourceObject,
            string strProcedureOfInterestIds,
            int nRequestLimitPerSecond,
            out string strError
        )
        {
            // The duplicate and rate-limit checks run before the referral and procedure lookups,
            // so a repeated or throttled request costs no further lookups.
            if (IsDuplicated(strFirstName, strLastName, strMiddleName, dtDOB, strCell, strEmail, nRefSourceId, nRefSourceObjId, strProcedureOfInterestIds))
            {
                strError = "The lead could not be added because a lead with the same data already exists";
                return false;
            }

            // A limit of zero or less turns rate limiting off.
            if (nRequestLimitPerSecond > 0 && HasExceededLimit(nRequestLimitPerSecond))
            {
                strError = "Request Limit exceeded";
                return false;
            }

            //Verify ref source and obj ids against Ramp.
            DataRow dtRow = Client.RefSource.GetById(nRefSourceId);
            if (dtRow == null)
            {
                strError = "Referral Source not found";
                return false;
            }

            // Reads the source's label and its disabled and RAMP-sync flags; the flags are acted
            // on only in the no-item branch below.
            string strRefSource = Convert.ToString(dtRow["label"]);
            bool bIsDisabled = Convert.ToBoolean(dtRow["disabled"]);
            bool bIsSyncToRamp = Convert.ToBoolean(dtRow["SyncToRamp"]);
            // Disabled and RAMP-sync flags on the source itself are checked only when no source
            // object is given; with an object, the object's own flags decide instead.
            if (nRefSourceObjId <= 0)
            {
                if (bIsDisabled)
                {
                    strError = "Referral Source is disabled";
                    return false;
                }

                if (!bIsSyncToRamp)
                {
                    strError = "Referral Source is not available in RAMP";
                    return false;
                }
            }

            // The caller's label is always overwritten on success, becoming "Source" or "Source -
            // Item".
            strRefSourceObject = strRefSource;
            if (nRefSourceObjId > 0)
            {
                // The item is looked up by both the source id and the item id, so an item of
                // another source is not found.
                DataRow dtRowSource = Client.RefSourceItems.GetById(nRefSourceId, nRefSourceObjId);
                if (dtRowSource == null)
                {
                    strError = "Referral Source Object not found";
                    return false;
                }

                string strRefSourceItem = Convert.ToString(dtRowSource["itemname"]);
                bool bIsItemDisabled = Convert.ToBoolean(dtRowSource["disabled"]);
                bool bIsItemSyncToRamp = Convert.ToBoolean(dtRowSource["SyncToRamp"]);
                if (bIsItemDisabled)
                {
                    strError = "Referral Source Object is disabled";
                    return false;
                }

                if (!bIsItemSyncToRamp)
                {
                    strError = "Referral Source Object is not available in RAMP";
                    return false;
                }

                strRefSourceObject =  strRefSource + " - " + strRefSourceItem;
            }

            // A null set and a set with no tables both give the same message; a table with no rows
            // falls through and each id then fails as not found.
            DataSet dsProduct = Client.ProcedureCategories.Get();
            if (dsProduct == null)
            {
                strError = "Practice does not have Procedures of Interest";
                return false;
            }

            if (dsProduct.Tables.Count <= 0)
            {
                strError = "Practice does not have Procedures of Interest";
                return false;
            }

            // Every id must parse as an integer and exist in the practice's procedure categories,
            // enabled and synced to RAMP; one bad id rejects the whole lead.
            string[] strProcedureOfInterestIdsArray = strProcedureOfInterestIds.Split(',');

            foreach (string strProcedureOfInterestId in strProcedureOfInterestIdsArray)
            {
                // Convert.ToInt32 throws on an empty or non-numeric entry, and IsValid runs
                // outside InsertFromRamp's try, so that exception reaches the caller with nothing
                // inserted. Surrounding spaces such as " 2" still parse.
                int nProcedureOfInterestId = Convert.ToInt32(strProcedureOfInterestId);
                // The id is parsed to an integer before being put into the filter text, so the
                // Select expression only ever holds a number.
                DataRow dtRowProduct = dsProduct.Tables[0].Select("ProcedureCategoryId = " + nProcedureOfInterestId.ToString()).FirstOrDefault();
                if (dtRowProduct == null)
                {
                    strError = "Procedure of Interest not found";
                    return false;
                }
                string strProcedureOfInterest = Convert.ToString(dtRowProduct["name"]);
                bool bIsProductDisabled = Convert.ToBoolean(dtRowProduct["disabled"]);
                bool bIsProductSyncToRamp = Convert.ToBoolean(dtRowProduct["SyncToRamp"]);
                if (bIsProductDisabled)
                {
                    strError = "Procedure of Interest is disabled";
                    return false;
                }

                if (!bIsProductSyncToRamp)
                {
                    strError = "Procedure of Interest is not available in RAMP";
                    return false;
                }
            }

            strError = "";
            return true;
        }

        /// <summary>
        /// Finds a lead received within the past hour with the same first, middle and last names,
        /// cell and email (case-insensitive), the same birth day, the same referral ids and the
        /// same procedure id text.
        /// </summary>
        private bool IsDuplicated
        (
            string strFirstName,
            string strLastName,
            string strMiddleName,
            DateTime dtDOB,
            string strCell,
            string strEmail,
            int nRefSourceId,
            int nRefSourceObjId,
            string strProcedureOfInterestIds
        )
        {
            // Stored procedure ids are compared as a GROUP_CONCAT sorted ascending with no spaces,
            // so the caller's text must be in that form to match: "1,3" matches a stored pair,
            // "3,1" does not. A lead with no procedure rows gets NULL from the LEFT JOIN, and NULL
            // never equals the parameter, so it never counts as a duplicate.
            string strSql = @"
		                SELECT RampLeads.Id
		                FROM RampLeads
                        LEFT JOIN (SELECT RampLeadsProceduresOfInterest.RampLeadId,
                                          IFNULL(GROUP_CONCAT(RampLeadsProceduresOfInterest.ProcedureCategoryId ORDER BY RampLeadsProceduresOfInterest.ProcedureCategoryId), '') AS ProcedureOfInterestIds
                                   FROM RampLeadsProceduresOfInterest
                                   GROUP BY RampLeadsProceduresOfInterest.RampLeadId) AS RampLeadsProceduresOfInterest ON RampLeads.Id = RampLeadsProceduresOfInterest.RampLeadId
		                WHERE RampLeads.ReceivedDateTime > DATE_ADD(NOW(), INTERVAL -1 HOUR)
			                AND UPPER(FirstName) = UPPER(?FirstName)
			                AND UPPER(LastName) = UPPER(?LastName)
			                AND DATE_FORMAT(DOB ,'%m/%d/%Y') = DATE_FORMAT(?DOB ,'%m/%d/%Y')
			                AND UPPER(MiddleName) = UPPER(?MiddleName)
			                AND UPPER(Cell) = UPPER(?Cell)
			                AND UPPER(Email) = UPPER(?Email)
			                AND RefSourceId = ?RefSourceId
			                AND RefSourceObjId = ?RefSourceObjId
                            AND ProcedureOfInterestIds = ?ProcedureOfInterestIds
		                ;";
            // DOB is bound as a full DateTime, but DATE_FORMAT compares only month, day and year.
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?FirstName", strFirstName },
                { "?LastName", strLastName },
                { "?DOB", dtDOB },
                { "?MiddleName", strMiddleName },
                { "?Cell", strCell },
                { "?Email", strEmail },
                { "?RefSourceId", nRefSourceId },
                { "?RefSourceObjId", nRefSourceObjId },
                { "?ProcedureOfInterestIds", strProcedureOfInterestIds }
            };

            // Any row returned counts as a duplicate; this relies on GetValue converting the first
            // Id to true and an empty result to false.
            return Client.GetValue<bool>(strSql, dicParams);
        }

        /// <summary>
        /// Looks at leads from the past ten minutes, grouped by the exact second they were
        /// received, and reports whether any one second had more than the limit. For example, with
        /// limit 2, three leads stamped in the same second give a count of 3, so the result is
        /// true; three leads in three different seconds give false.
        /// </summary>
        public bool HasExceededLimit(int limit)
        {
            string strSql = @"
                SELECT COUNT(*) AS LeadsCount
                FROM RampLeads
                WHERE RampLeads.ReceivedDateTime > DATE_ADD(NOW(), INTERVAL -10 MINUTE)
                GROUP BY DATE_FORMAT(RampLeads.ReceivedDateTime, '%Y-%m-%d %H:%i:%s')
                HAVING LeadsCount > ?limit
                ORDER BY LeadsCount DESC
                LIMIT 1
                ";

            // The limit is compared with HAVING, so only seconds strictly above it count.
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?limit", limit } };

            // With no second over the limit the query yields no row at all; this relies on
            // GetValue giving 0 for that case so the comparison returns false.
            return Client.GetValue<int>(strSql, dicParams) > 0;
        }

        /// <summary>
        /// Adds one link row per comma-separated entry for the given lead; null or empty text adds
        /// nothing.
        /// </summary>
        private void InsertProcedureOfInterestFromRamp(int nRampLeadId, string strProcedureOfInterestIds)
        {
            if (string.IsNullOrEmpty(strProcedureOfInterestIds)) { return; }

            string[] strProcedureOfInterestIdsArray = strProcedureOfInterestIds.Split(',');

            foreach (string strProcedureOfInterestId in strProcedureOfInterestIdsArray)
            {
                string strSql = "INSERT INTO RampLeadsProceduresOfInterest (RampLeadId, ProcedureCategoryId) VALUES (?RampLeadId, ?ProcedureCategoryId)";
                // Each entry is bound as its raw string, not parsed here; IsValid has already
                // required each to parse as an integer.
                Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?RampLeadId", nRampLeadId }, { "?ProcedureCategoryId", strProcedureOfInterestId } };

                // Each row is a separate statement, so a failure part way leaves the earlier rows
                // in place.
                Client.Execute(strSql, dicParams);
            }
        }

        /// <summary>
        /// Claims the lead for the current user and computer when it is not already open; otherwise
        /// it reports the current holder. The read and the update are separate statements, so two
        /// users opening at once can both claim it.
        /// </summary>
        public DataRow SelectById(int nId, string strComputer)
        {
            // Filled either with the new claim or with the current holder, and returned in both
            // cases.
            int nOpenedByUserId = 0;
            string strOpenedByUserName = "";
            string strOpenedOnComputer = "";

            DataRow dtRow = GetOpenedByById(nId);
            // Throws if the lead id does not exist, since the row is used without a null check.
            if (Convert.ToInt32(dtRow["OpenedByUserId"]) <= 0)
            {
                // The claim is recorded for the logged user and the given computer, with the
                // user's name looked up for the answer.
                nOpenedByUserId = Client.LoggedUserId;
                strOpenedByUserName = Client.Users.GetUserNameById(Client.LoggedUserId);
                strOpenedOnComputer = strComputer;
                UpdateAsOpened(nId, strComputer);
            }
            else
            {
                // Taken whenever the lead has any holder, including the same user, so no update is
                // made and the stored holder is reported.
                nOpenedByUserId = Convert.ToInt32(dtRow["OpenedByUserId"]);
                strOpenedByUserName = Convert.ToString(dtRow["OpenedByUser"]);
                strOpenedOnComputer = Convert.ToString(dtRow["OpenedOnComputer"]);

            }

            // Packs holder id, holder name and computer into a DataRow through ToDataRow with
            // "Result".
            return new LeadOpenedByResult(nOpenedByUserId, strOpenedByUserName, strOpenedOnComputer).ToDataRow("Result");
        }

        /// <summary>
        /// OpenedByUser is "first last" unless that text is shorter than three characters, when the
        /// user name is used instead. For example, empty names give " " (length 1) and fall back to
        /// UserName, while "Al" with no last name gives "Al " (length 3) and is kept. With no
        /// matching user the LEFT JOIN yields ''.
        /// </summary>
        private DataRow GetOpenedByById(int nId)
        {
            string strSql = @"SELECT l.Id, l.Status, l.OpenedByUserId,
                        IF(LENGTH(CONCAT(IFNULL(u.firstname, ''), ' ', IFNULL(u.lastname, ''))) < 3, IFNULL(u.UserName, ''), CONCAT(IFNULL(u.firstname, ''), ' ', IFNULL(u.lastname, ''))) AS OpenedByUser, 
                        l.OpenedOnComputer 
                        FROM RampLeads AS l
                        LEFT JOIN Users AS u ON(u.UserId = l.OpenedByUserId)
                        WHERE l.Id = ?Id";

            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?Id", nId } };
            return Client.GetDataRow(strSql, dicParams);
        }

        /// <summary>
        /// Overwrites any holder unconditionally; SelectById calls it only after seeing no holder.
        /// </summary>
        private void UpdateAsOpened(int nId, string strComputer)
        {
            string strSql = "UPDATE RampLeads SET OpenedByUserId = ?OpenedByUserId, OpenedOnComputer = ?OpenedOnComputer WHERE Id = ?Id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?OpenedByUserId", Client.LoggedUserId }, { "?OpenedOnComputer", strComputer }, { "?Id", nId } };

            Client.Execute(strSql, dicParams);
        }

        public void UpdateAsNotOpenedByLoggedUserAndComputer(int nId, string strComputer)
        {
            // Releases the lead only when this same user on this same computer holds it, so
            // another holder's claim is left alone.
            string strSql = "UPDATE RampLeads SET OpenedByUserId = ?OpenedByUserId, OpenedOnComputer = ?OpenedOnComputer WHERE Id = ?Id AND OpenedByUserId = ?LoggedUserId AND OpenedOnComputer = ?Computer";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?OpenedByUserId", 0 }, { "?OpenedOnComputer", "" }, { "?Id", nId }, { "?LoggedUserId", Client.LoggedUserId }, { "?Computer", strComputer } };

            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Releases every lead held by the logged user on this computer; claims on other computers
        /// or by other users stay.
        /// </summary>
        public void UpdateAsNotOpenedAllByLoggedUserAndComputer(string strComputer)
        {
            string strSql = "UPDATE RampLeads SET OpenedByUserId = ?OpenedByUserId, OpenedOnComputer = ?OpenedOnComputer WHERE OpenedByUserId = ?UserId AND OpenedOnComputer = ?Computer";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() { { "?OpenedByUserId", 0 }, { "?OpenedOnComputer", "" }, { "?UserId", Client.LoggedUserId }, { "?Computer", strComputer } };

            Client.Execute(strSql, dicParams);
        }


        /// <summary>
        /// Sets only the status; PatientId, ResponseDateTime and ResponseMinutes keep their old
        /// values. The grid hides ResponseDateTime and recomputes minutes live for New leads, so
        /// those old values are not shown there.
        /// </summary>
        public void MarkAsNew(int[] nIds)
        {
            string strSql = "UPDATE RampLeads SET Status = ?Status WHERE Id IN (??nIds)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?Status", RampLeadsStatus.New },
                { "??nIds", nIds }
            };

            Client.Execute(strSql, dicParams);
        }

        public void Dismiss(int[] nIds)
        {
            // Response minutes are whole minutes since receipt, worked out in the database. For
            // example, 2 h 5 min gives 125.
            string strSql = "UPDATE RampLeads SET Status = ?Status, ResponseDateTime = NOW(), ResponseMinutes = CAST((TIME_TO_SEC(TIMEDIFF(NOW(), ReceivedDateTime)) / 60) AS SIGNED) WHERE Id IN (??nIds)";
            // The ids go in as a "??" list parameter expanded into the IN clause.
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?Status", RampLeadsStatus.Dismissed },
                { "??nIds", nIds }
            };

            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Creates the patient first, because the procedure-of-interest save and the status update
        /// both need its id.
        /// </summary>
        public void AcceptById(int nId, string strComputerName, string strUserName)
        {
            //Create new patient
            int nPatientId = InsertPatient(nId);
            // Links the lead's procedures of interest to the new patient, recorded with the given
            // computer and user name.
            Client.RampLeadsProceduresOfInterest.SaveByRampLeadId(nId, nPatientId, strComputerName, strUserName);
            // The steps are separate calls; if this or the previous one throws, the patient
            // created above remains.
            UpdateAsAcceptedById(nId, nPatientId);
        }

        /// <summary>
        /// Like AcceptById but with an existing patient, so no patient is created and the lead's
        /// name, birth date, cell and email are not copied to it.
        /// </summary>
        public void AcceptAndMerge(int nId, int nPatientId, string strComputerName, string strUserName)
        {
            Client.RampLeadsProceduresOfInterest.SaveByRampLeadId(nId, nPatientId, strComputerName, strUserName);
            UpdateAsAcceptedById(nId, nPatientId);
            // Merging into an existing patient turns on all email and text consents, just like a
            // newly created patient.
            Client.PatientConsent.UpdateSendEmailText(nPatientId, true, true, true, true, true, true, true, true, true);
        }

        /// <summary>
        /// Builds a new patient from the lead row and returns its id; throws if the lead does not
        /// exist.
        /// </summary>
        private int InsertPatient(int nId)
        {
            DataRow dtRow = GetById(nId);
            if (dtRow == null)
                throw new Exception(string.Format("RAMP lead with id \"{0}\" does not exits", nId));

            string strLastName = Convert.ToString(dtRow["LastName"]);
            string strFirstName = Convert.ToString(dtRow["FirstName"]);
            string strMiddleName = Convert.ToString(dtRow["MiddleName"]);
            DateTime dtDOB = Convert.ToDateTime(dtRow["DOB"]);
            string strCell = Convert.ToString(dtRow["Cell"]);
            string strEmail = Convert.ToString(dtRow["Email"]);
            int nRefSourceId = Convert.ToInt32(dtRow["RefSourceId"]);
            int nRefSourceObjId = Convert.ToInt32(dtRow["RefSourceObjId"]);
            // The source name is looked up by item id alone, without the referral source id.
            string strSource = Client.RefSourceItems.GetNameById(nRefSourceObjId);
            string strPatientNumber = Convert.ToString(dtRow["PatientNumber"]);
            string strChartID = Convert.ToString(dtRow["ChartId"]);
            string strGender = Convert.ToString(dtRow["Gender"]);
            int nPreferredContactMethod = Convert.ToInt32(dtRow["PreferredContactMethod"]);

            //Load global settings
            DataRow dtGlobalRow = Client.GlobalSettings.GetById();
            // The two global flags are passed to both Patients.Insert and UpdateFromRampLead,
            // which use them when setting the patient's internal id.
            bool bIsChartIDBasedInternalId = Convert.ToBoolean(dtGlobalRow["ChartIdBasedInternalId"]);
            bool bIsPatientNumberBasedInternalId = Convert.ToBoolean(dtGlobalRow["PatientNumberBasedInternalId"]);

            int nPatientId = 0;
            // The patient row is created first; every later update needs its id.
            nPatientId = Client.Patients.Insert(strLastName, strFirstName,
                    dtDOB, bIsChartIDBasedInternalId, bIsPatientNumberBasedInternalId);
            Client.PatientPersonalInfo.UpdateFromRampLead(nPatientId, strPatientNumber, strChartID, strGender, strMiddleName, nRefSourceId, strSource, nRefSourceObjId, bIsChartIDBasedInternalId, bIsPatientNumberBasedInternalId);
            Client.PatientPersonalInfo.UpdateEmail(nPatientId, strEmail);
            // The cell is stripped of brackets, dashes, spaces and plus signs before saving, but
            // unlike the listing queries it is not cut to ten digits.
            Client.PatientPresentAddress.UpdateCell(nPatientId, strCell.Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "").Replace("+", ""));

            // All nine consent flags are set to true, and the preferred contact method comes from
            // the lead as stored.
            Client.PatientConsent.UpdateSendEmailText(nPatientId, true, true, true, true, true, true, true, true, true);
            Client.PatientConsent.UpdatePreferredContactMethod(nPatientId, nPreferredContactMethod);

            Client.Patients.GetRegistrationInformation(nPatientId);
            return nPatientId;
        }

        /// <summary>
        /// Links the patient, sets status Accepted and records the response time with the same
        /// formula as Dismiss, so a lead accepted 1 h 30 min after receipt gets 90.
        /// </summary>
        private void UpdateAsAcceptedById(int nId, int nPatientId)
        {
            string strSql = "UPDATE RampLeads SET PatientId = ?PatientId, Status = ?Status, ResponseDateTime = NOW(), ResponseMinutes = CAST((TIME_TO_SEC(TIMEDIFF(NOW(), ReceivedDateTime)) / 60) AS SIGNED) WHERE Id = ?Id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?Status", RampLeadsStatus.Accepted },
                { "?Id", nId }
            };

            Client.Execute(strSql, dicParams);
        }
        #endregion Public Methods
    }
}
