/*
 * Reads and writes a patient's rows in the ClinicalDiagnoses table by building parameterised SQL
 * and handing it to Client, which runs it and returns DataSets, rows or single values. Rows are
 * never removed: a non-zero DeletedUserId hides them, and most queries treat a row as current when
 * it is active and either long-term or has an end date of today or later. Two placeholder rows
 * share the table with real codes. 'Up to date' rows are reconciled by UpdateUpToDateActive after
 * inserts, edits and deletes. 'None Indicated' rows are switched off once a real diagnosis is
 * inserted. Most writes then add an audit-trail entry and ask Client.HL7Messages to build ADT
 * messages, and GetToImport gathers up to eight code, description and version triples for a day or
 * a date range.
 */
using JaltaLio.DataAccess;
using JaltaLio.Storage;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Every database call, and every sibling data object used here (audit trail, HL7 messages,
    /// chief complaints, procedures, clock), is reached through Client; the class keeps no state of
    /// its own.
    /// </summary>
    public class ClinicalDiagnoses : DataAccessObject, IClinicalDiagnoses
    {
        /// <summary>
        /// Builds the main diagnosis list for one patient, with dates and flags already turned into
        /// display text, so callers can bind the columns as they come back.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // The first branch returns real diagnoses and the second returns only 'none indicated'
            // rows, with most columns blanked and TableType '2' so the UI can tell them apart. An
            // end date whose year is 1900 or earlier shows as an empty string, which covers the
            // 1900-01-01 value the insert helpers store. IcdVersion is blank for 'up to date',
            // 'ICD-10' for version 10 and 'ICD-9' for any other number. In the outer ORDER BY,
            // Active is already the text 'yes' or 'no', so descending order puts 'yes' rows first.
            string strSQL = @"SELECT * FROM (
                                SELECT
                                    cdiagnosisid,
                                    DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                    IF(YEAR(EndDate) > 1900, DATE_FORMAT(EndDate,'%m/%d/%Y'), '') AS EndDate,
                                    IF(LongTerm = 1, 'yes', 'no') as LongTerm,
                                    if(lower(Description)='up to date', '', if(diagCodeIcdVersion=10, 'ICD-10', 'ICD-9')) as IcdVersion,
                                    DiagCode,
                                    Description,
                                    Comments,
                                    IF(Active = 1, 'yes', 'no') as Active,
                                    IF(IsDefault = 1, 'yes', 'no') as IsDefault,
                                    '1' as TableType,
                                    diagCodeIcdVersion
                                FROM ClinicalDiagnoses
                                WHERE PatientId = ?patientid
                                AND DeletedUserId = 0
                                AND LOWER(description)!='none indicated'
                                UNION
                                SELECT
                                    cdiagnosisid,
                                    DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                    ' ' AS EndDate,
                                    ' ' as LongTerm,
                                    ' ' as IcdVersion,
                                    ' '  AS DiagCode,
                                    Description,
                                    ' ' AS Comments,
                                    IF(Active = 1, 'yes', 'no') as Active,
                                    ' ' as IsDefault,
                                    '2' as TableType,
                                    '9' AS diagCodeIcdVersion
                                FROM ClinicalDiagnoses
                                WHERE PatientId = ?patientid
                                AND DeletedUserId = 0
                                AND LOWER(description)='none indicated'
                            ) AS  table1 ORDER BY Active DESC, DATE(EntryDate) DESC, cdiagnosisid DESC;";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Returns only current real diagnoses. Placeholder descriptions are dropped, and so are
        /// rows that are inactive or have ended: the negated expression keeps a row only when
        /// Active is set and either longterm is set or the end date is today or later.
        /// </summary>
        public DataSet GetInfoByPatientForListView(int nPatientId)
        {
            // Worked case: a row with Active=1, longterm=0 and EndDate 1900-01-01 fails the date
            // test and is left out, while the same row with longterm=1 is kept whatever its end
            // date.
            string strSQL = @"SELECT cdiagnosisid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                diagcode,
                                description,
                                IF(IsDefault = 1, 'yes', 'no') as IsDefault
                            FROM ClinicalDiagnoses 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            AND Active=1 
                            AND description NOT IN ('None Indicated', 'Up to Date') 
                            AND !((!Active) OR (!longterm AND date(enddate) < CURDATE()) )
                            ORDER BY DATE(EntryDate) DESC, cdiagnosisid DESC";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Lists every active, non-deleted real diagnosis sorted by code, including rows that are
        /// no longer long-term or have ended, with the ICD version exposed as Tag1.
        /// </summary>
        public DataSet GetByPatientAndDiagCodesForListView(int nPatientId)
        {
            string strSQL = @"SELECT DISTINCT CDiagnosisId, DiagCode, Description, diagCodeIcdVersion AS Tag1 FROM ClinicalDiagnoses WHERE PatientId=?patientid AND DeletedUserId=0 AND Active = 1 AND description NOT IN ('None Indicated', 'Up to Date') ORDER BY DiagCode";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            var tableNames = new[] { "ClinicalDiagnosesForListView" };
            // Passing a table name labels the result table 'ClinicalDiagnosesForListView', so
            // callers can find it by that name instead of by index.
            return Client.GetDataSet(strSQL, dbParams, tableNames: tableNames);
        }

        /// <summary>
        /// Uses the same current-diagnosis filter as GetInfoByPatientForListView but returns only
        /// id, formatted date, code and description.
        /// </summary>
        public DataSet GetByPatientSelectForListView(int nPatientId)
        {
            string strSQL = @"SELECT cdiagnosisid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                diagcode,
                                description 
                          FROM ClinicalDiagnoses 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            AND Active=1 
                            AND description NOT IN ('None Indicated', 'Up to Date') 
                            AND !((!Active) OR (!longterm AND date(enddate) < CURDATE()) )
                            ORDER BY DATE(EntryDate) DESC, cdiagnosisid DESC";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Builds up to six labels for a menu, newest first, using the current-row filter but
        /// keeping placeholder rows.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // Placeholder rows get 'date - description' and real rows 'date - code - description'.
            // Because of the filter, an 'Up to date' row made by InsertUpToDate (longterm 0, end
            // date 1900) never appears. A 'None Indicated' row made by InsertNoneIndicated has its
            // end date set to the moment it was created, so it shows only while that date is still
            // today or later.
            string strSQL = @"SELECT cdiagnosisid,
                            if(lower(description) = 'up to date' or lower(description) = 'none indicated',
                            CONCAT( DATE_FORMAT(entrydate,'%m/%d/%Y') , ' - ', description),
                            CONCAT( DATE_FORMAT(entrydate,'%m/%d/%Y') , ' - ', diagcode, ' - ', description)) as label
                            FROM ClinicalDiagnoses 
                            WHERE PatientId = ?patientid 
                                AND DeletedUserId=0 
                                AND Active=1
                                AND !((!Active) OR (!longterm AND date(enddate) < CURDATE()) )
                            ORDER BY DATE(EntryDate) DESC, cdiagnosisid DESC LIMIT 6";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Returns labelled current real diagnoses for a combo box.
        /// </summary>
        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            // Active, longterm and enddate are returned raw alongside the label, so the caller can
            // read the same values the WHERE clause tested.
            string strSQL = @"SELECT cdiagnosisid, CONCAT( DATE_FORMAT(entrydate,'%m/%d/%Y') , ' - ', diagcode, ' - ', description) as label, Active, longterm, enddate
                          FROM ClinicalDiagnoses 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            AND Active=1 
                            AND description NOT IN ('None Indicated', 'Up to Date') 
                            AND !((!Active) OR (!longterm AND date(enddate) < CURDATE()) )
                            ORDER BY DATE(EntryDate) DESC, cdiagnosisid DESC";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Returns one row per distinct code and ICD version for a tree view, inactive ones
        /// included, active groups first.
        /// </summary>
        public DataSet GetByPatientForTreeView(int nPatientId)
        {
            // MAX(EntryDate) gives each group its latest entry date, and EndDate is cast to text
            // so it comes back as a string rather than a date value.
            string strSQL = "SELECT CDiagnosisId, DiagCode, Description, diagCodeIcdVersion, MAX(EntryDate) AS EntryDate, Active, LongTerm, CAST(EndDate AS Char) As EndDate FROM ClinicalDiagnoses WHERE PatientId = ?patientid AND DeletedUserId=0 AND description NOT IN ('None Indicated', 'Up to Date') GROUP BY DiagCode, diagCodeIcdVersion ORDER BY Active DESC, EntryDate DESC";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Returns all non-deleted rows for the patient, whatever their active, long-term, end-date
        /// or placeholder state, newest entry date first and then highest id.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            string strSQL = @"SELECT cdiagnosisid, patientid, entrydate, diagcode, description, Active, longterm, enddate
                        FROM ClinicalDiagnoses 
                        WHERE PatientId = ?patientid 
                            AND DeletedUserId=0 
                        ORDER BY DATE(EntryDate) DESC, cdiagnosisid DESC";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Returns every column of the patient's current rows (active, and long-term or not yet
        /// ended), placeholder rows included, newest first.
        /// </summary>
        public DataSet GetCurrentByPatientId(int nPatientId)
        {
            string strSQL = @"SELECT * 
                            FROM ClinicalDiagnoses 
                            WHERE PatientId = ?PatientId 
                                AND DeletedUserId = 0 
                                AND Active = 1 
                                AND (LongTerm = 1 OR DATE(EndDate) >= CURDATE()) 
                            ORDER BY DATE(EntryDate) DESC, CDiagnosisId DESC";

            // Each dictionary key must match its placeholder exactly as written in the SQL. This
            // method uses ?PatientId, while most others use ?patientid.
            var dbParams = new Dictionary<string, object> { { "?PatientId", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Same rows and order as GetCurrentByPatientId, limited to entry date, code and
        /// description.
        /// </summary>
        public DataSet GetCurrentByPatientId2(int nPatientId)
        {
            string strSQL = @"SELECT Entrydate, DiagCode, Description 
                            FROM ClinicalDiagnoses 
                            WHERE PatientId = ?PatientId 
                                AND DeletedUserId = 0 
                                AND Active = 1 
                                AND (LongTerm = 1 OR DATE(EndDate) >= CURDATE()) 
                            ORDER BY DATE(EntryDate) DESC, CDiagnosisId DESC";

            var dbParams = new Dictionary<string, object> { { "?PatientId", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Returns current real diagnoses whose entry falls on the calendar day of dtAppt, oldest
        /// entry first.
        /// </summary>
        public DataSet GetByPatientIdAndDate(int nPatientId, DateTime dtAppt)
        {
            string strSQL = "SELECT * FROM ClinicalDiagnoses WHERE PatientId=?patientid AND EntryDate>=?datestart AND EntryDate<?dateend AND DeletedUserId=0 AND Active=1 AND (DATE(EndDate)>=CURDATE() OR LongTerm=1) AND description NOT IN ('None Indicated', 'Up to Date') ORDER BY EntryDate";
            // The time of day is dropped and the window is half-open: for an appointment at 14:30
            // it runs from midnight that day up to, but not including, midnight of the next day.
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?datestart", dtAppt.Date }, { "?dateend", dtAppt.Date.AddDays(1)} };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Puts three results into one DataSet under fixed table names: the chief-complaint
        /// specimen count, the chief complaints, and this day's diagnoses from
        /// GetByPatientIdAndDate. Callers read the tables by those names.
        /// </summary>
        public DataSet GetByPatientIdandDateForComboBoxs(int nPatientId, DateTime dtEntryDate)
        {
            DataSet ds = new DataSet();

            ds.AddDataTables(Client.ClinicalChiefComplaints.GetCountSpecimenByPatientId(nPatientId, dtEntryDate), "ClinicalChiefComplaintsCount");

            ds.AddDataTables(Client.ClinicalChiefComplaints.GetByPatientId(nPatientId, dtEntryDate), "ClinicalChiefComplaints");

            ds.AddDataTables(Client.ClinicalDiagnoses.GetByPatientIdAndDate(nPatientId, dtEntryDate), "ClinicalDiagnoses");

            return ds;
        }

        /// <summary>
        /// Same filter as GetByPatientIdAndDate but across a span of days, oldest entry first.
        /// </summary>
        public DataSet GetByPatientIdForRangeDates(int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            string strSQL = "SELECT * FROM ClinicalDiagnoses WHERE PatientId=?patientid AND EntryDate>=?datestart AND EntryDate<?dateend AND DeletedUserId=0 AND Active=1 AND (DATE(EndDate)>=CURDATE() OR LongTerm=1) AND description NOT IN ('None Indicated', 'Up to Date') ORDER BY EntryDate";
            // One day is added to the end date so the whole last day is included. With both
            // arguments on the same day this gives the same window as GetByPatientIdAndDate.
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?datestart", dtStart.Date }, { "?dateend", dtEnd.Date.AddDays(1) } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Looks up one row by id with no DeletedUserId or Active filter, so soft-deleted rows are
        /// returned too.
        /// </summary>
        public DataRow GetById(int nCDiagnosisID)
        {
            string strSQL = "SELECT * FROM ClinicalDiagnoses WHERE CDiagnosisId=?cdiagnosisid";
            var dbParams = new Dictionary<string, object> { { "?cdiagnosisid", nCDiagnosisID } };
            return Client.GetDataRow(strSQL, dbParams);
        }

        /// <summary>
        /// Returns the full diagnosis list from GetByPatientForListView and the procedure list view
        /// together, under the table names 'ClinicalDiagnoses' and 'ClinicalProcedures'.
        /// </summary>
        public DataSet GetClinicalDiagnosesAndProceduresForListViews(int nPatientId)
        {
            DataSet ds = new DataSet();

            ds.AddDataTables(this.GetByPatientForListView(nPatientId), "ClinicalDiagnoses");

            ds.AddDataTables(Client.ClinicalProcedures.GetByPatientForListView(nPatientId), "ClinicalProcedures");

            return ds;
        }

        /// <summary>
        /// Finds one non-deleted row with this exact code and version, active or not. The batch
        /// Insert that takes a DataTable treats a result of zero or less as 'not yet recorded'.
        /// </summary>
        public int GetIdByPatientIdAndDiagCode(int nPatientId, string strDiagCode, int nDiagCodeIcdVersion)
        {
            string strSQL = "SELECT CDiagnosisId FROM ClinicalDiagnoses WHERE PatientId = ?PatientId AND DiagCode = ?DiagCode AND DiagCodeIcdVersion = ?DiagCodeIcdVersion AND DeletedUserId = 0 LIMIT 1";
            var dbParams = new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?DiagCode", strDiagCode }, { "?DiagCodeIcdVersion", nDiagCodeIcdVersion } };
            return Client.GetValue<int>(strSQL, dbParams);
        }

        /// <summary>
        /// Returns the id of the newest current row. Entry date decides first and the higher id
        /// breaks ties within a day.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            string strSQL = @"SELECT CDiagnosisId FROM ClinicalDiagnoses 
                            WHERE PatientId = ?patientid 
                                AND DeletedUserId = 0 
                                AND Active = 1 
                                AND (LongTerm = 1 OR DATE(EndDate) >= CURDATE()) 
                            ORDER BY DATE(EntryDate) DESC, CDiagnosisId DESC LIMIT 1";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetValue<int>(strSQL, dbParams);
        }

        /// <summary>
        /// Returns the same single row as GetLastIdByPatientId, but as entry date, code and
        /// description instead of its id.
        /// </summary>
        public DataSet GetLastIdByPatientId2(int nPatientId)
        {
            string strSQL = @"SELECT Entrydate, DiagCode, Description FROM ClinicalDiagnoses 
                            WHERE PatientId = ?patientid 
                                AND DeletedUserId = 0 
                                AND Active = 1 
                                AND (LongTerm = 1 OR DATE(EndDate) >= CURDATE()) 
                            ORDER BY DATE(EntryDate) DESC, CDiagnosisId DESC LIMIT 1";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strSQL, dbParams);
        }

        /// <summary>
        /// Unlike GetLastIdByPatientId, this picks the newest non-deleted row whatever its Active,
        /// LongTerm or description. UpdateUpToDateActive relies on that when it decides which 'Up
        /// to date' row stays active.
        /// </summary>
        public int GetMostRecentIdByPatientId(int nPatientId)
        {
            string strSQL = @"SELECT cdiagnosisid FROM ClinicalDiagnoses 
                            WHERE PatientId = ?nPatientId 
                                AND DeletedUserId = 0 
                            ORDER BY DATE(EntryDate) DESC, CDiagnosisId DESC LIMIT 1";
            var dbParams = new Dictionary<string, object> { { "?nPatientId", nPatientId } };
            return Client.GetValue<int>(strSQL, dbParams);
        }

        /// <summary>
        /// Returns the row's Guid text. When the stored value is missing or cannot be parsed, it
        /// makes a new GUID, writes it back to the row and returns it, so one call can both read
        /// and update.
        /// </summary>
        public string GetGuidById(int nCDiagnosisID)
        {
            string strSQL = "SELECT Guid FROM ClinicalDiagnoses WHERE CDiagnosisId=?recordid";
            var dbParams = new Dictionary<string, object> { { "?recordid", nCDiagnosisID } };
            DataRow dr = Client.GetDataRow(strSQL, dbParams);
            string strGuid = "";
            if (dr != null)
            {
                strGuid = Convert.ToString(dr["Guid"]);
            }
            // Constructing a Guid is used only as a parse check. An empty or malformed string
            // throws, and the catch turns any such value into an empty string so that the next
            // step replaces it.
            try
            {
                new Guid(strGuid);
            }
            catch (Exception)
            {
                strGuid = "";
            }
            // This branch also runs when no row was found. A new GUID is then generated and
            // returned even though the UPDATE matches no row.
            if (strGuid.Length == 0)
            {
                strGuid = Guid.NewGuid().ToString();
                strSQL = "UPDATE ClinicalDiagnoses SET Guid=?guid WHERE CDiagnosisId=?recordid";
                dbParams = new Dictionary<string, object> { { "?guid", strGuid }, { "?recordid", nCDiagnosisID } };
                Client.Execute(strSQL, dbParams);
            }
            return strGuid;
        }

        /// <summary>
        /// True when a non-deleted active row has the trimmed code and this version, and is
        /// long-term or has an end date of today or later.
        /// </summary>
        public bool IsAlreadyAddedByPatientId(int nPatientId, string strDiagCode, int nIcdVersion)
        {
            // The code is trimmed before comparison, so strDiagCode must not be null.
            // InsertAndValidateIfAdded checks for null before it calls here.
            string strSQL = @"SELECT Active, longterm, enddate  FROM ClinicalDiagnoses 
                            WHERE PatientId = ?PatientId 
                                AND DeletedUserId = 0 
                                AND Active = 1 
                                AND (LongTerm = 1 OR DATE(enddate) >= CURDATE()) 
                                AND DiagCode = ?DiagCode 
                                AND diagCodeIcdVersion = ?diagCodeIcdVersion";
            var dbParams = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }, { "?DiagCode", strDiagCode.Trim() },
                { "?diagCodeIcdVersion", nIcdVersion }
            };
            return Client.GetDataRow(strSQL, dbParams) != null;
        }

        /// <summary>
        /// Counts active, non-deleted real diagnoses with this code and version. Entry date and end
        /// date play no part in the count.
        /// </summary>
        public int GetCountByPatientIdAndCurrentDate(int nPatientId, string strDiagCode, int IcdVersion)
        {
            string strSQL = @"SELECT COUNT(*) AS count FROM ClinicalDiagnoses WHERE PatientId = ?nPatientId AND DiagCode=?strDiagCode AND diagCodeIcdVersion = ?diagCodeIcdVersion AND DeletedUserId=0 AND Active=1 AND description NOT IN ('None Indicated', 'Up to Date') ORDER BY EntryDate";
            var dbParams = new Dictionary<string, object> { { "?nPatientId", nPatientId }, { "?strDiagCode", strDiagCode }, { "?diagCodeIcdVersion", IcdVersion } };
            return Client.GetValue<int>(strSQL, dbParams);
        }

        /// <summary>
        /// Inserts one row stamped with the logged-in user, records an add in the audit trail, then
        /// reconciles the placeholder rows. It sends no HL7 messages itself; the public wrappers
        /// that call it do that afterwards.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, string strDiagCode, string strDescription, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bactive, string strComments, int nHealthStatusId, int diagCodeIcdVersion)
        {
            string strSQL = @"INSERT INTO ClinicalDiagnoses (PatientId, EntryDate, DiagCode, Description, IsDefault, UserID, EndDate, LongTerm, Active, Comments, HealthStatusId, diagCodeIcdVersion) VALUES (?patientid,?entrydt,?diagcode,?description,?isdefault,?userid, ?dtend, ?longterm, ?active, ?Comments, ?HealthStatusId, ?diagCodeIcdVersion)";
            var dbParams = new Dictionary<string, object>
            { { "?patientid", nPatientId }, { "?entrydt", dtEntry }, { "?diagcode", strDiagCode }, { "?description", strDescription }, { "?isdefault", bIsDefault }, { "?userid", Client.LoggedUserId }, { "?dtend", dtEnd }, { "?longterm", bLongTerm }, { "?active", bactive }, { "?Comments", strComments },
                { "?HealthStatusId", nHealthStatusId }, { "?diagCodeIcdVersion", diagCodeIcdVersion }
            };
            // The value Client.Execute returns is stored in the audit trail as this row's id and
            // handed back to the caller. The DataTable batch Insert collects these values to
            // reload the new rows.
            int nRetVal = Client.Execute(strSQL, dbParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDiagnoses, nRetVal, (int)Actions.ActionAdd);
            // This must run after the insert, because the new row may now be the patient's most
            // recent one and so decide which 'Up to date' row stays active.
            UpdateUpToDateActive(nPatientId);

            // This is an exact, case-sensitive C# comparison against the descriptions that
            // InsertUpToDate and InsertNoneIndicated pass. A real diagnosis therefore deactivates
            // every 'None Indicated' row, while inserting either placeholder leaves them alone. A
            // description of 'Up To Date' would count as real here.
            if (strDescription != "Up to date" && strDescription != "None Indicated")
            {
                UpdateNoneIndicatedActive(nPatientId, false);
            }
            return nRetVal;
        }

        /// <summary>
        /// Inserts every row of dtDiagnoses with the same dates and flags, without any duplicate
        /// check, and sends HL7 messages once after the whole batch rather than once per row.
        /// </summary>
        public void Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bactive, string strComments, int nHealthStatusId)
        {
            foreach (DataRow dr in dtDiagnoses.Rows)
            {
                // The table must have Code, Description and Version columns, and Version must
                // convert to an integer.
                Insert(nPatientId, dtEntry, Convert.ToString(dr["Code"]), Convert.ToString(dr["Description"]), bIsDefault, dtEnd, bLongTerm, bactive, strComments, nHealthStatusId, Convert.ToInt32(dr["Version"]));
            }
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Inserts each code the patient does not already have as a current entry. The three arrays
        /// are read by the same index, so strDescription and diagCodeIcdVersion must be at least as
        /// long as strDiagCode.
        /// </summary>
        public void InsertAndValidateIfAdded(int nPatientId, string[] strDiagCode, string[] strDescription, int[] diagCodeIcdVersion)
        {
            for (var x = 0; x < strDiagCode.Length; x++)
            {
                // Null codes are skipped. Each check queries the database after the previous
                // insert, so a code and version listed twice in one call is inserted once: the
                // first copy is long-term and active, so the second finds it.
                if (strDiagCode[x] != null && !Client.ClinicalDiagnoses.IsAlreadyAddedByPatientId(nPatientId, strDiagCode[x], diagCodeIcdVersion[x]))
                {
                    // New rows get the server's date with the time cut off, the 1900-01-01 end
                    // date, long-term and active flags, no comments and health status 0.
                    Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime().Date, strDiagCode[x], strDescription[x], false, new DateTime(1900, 01, 01), true, true, "", 0, diagCodeIcdVersion[x]);
                }
            }
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Adds an 'Up to date' placeholder stamped with the server time: empty code, version 0,
        /// not long-term, end date 1900-01-01. Insert then reconciles the 'Up to date' rows and,
        /// because of the description, leaves 'None Indicated' rows unchanged.
        /// </summary>
        public void InsertUpToDate(int nPatientId)
        {
            Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "", "Up to date", false, new DateTime(1900, 01, 01), false, true, "", 0, 0);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Adds a 'None Indicated' placeholder with version 9 and an end date equal to its entry
        /// time. Since it is not long-term, the current-row filters include it only while that end
        /// date is today or later.
        /// </summary>
        public void InsertNoneIndicated(int nPatientId)
        {
            Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "", "None Indicated", false, Client.JaltaLioClock.GetServerDateTime(), false, true, "", 0, 9);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Overwrites the editable fields of one row, audits the edit, reconciles 'Up to date' rows
        /// and sends HL7 messages. The ICD version is not changed, and unlike Insert it leaves
        /// 'None Indicated' rows as they are.
        /// </summary>
        public void Update(int nPatientId, int nCDiagnosisID, DateTime dtEntry, string strDiagCode, string strDescription, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bActive, string strComments, int nHealthStatusId)
        {
            string strSQL = @"UPDATE ClinicalDiagnoses SET EntryDate=?entrydt, DiagCode=?diagcode, Description=?description, IsDefault=?isdefault, EndDate=?dtend, LongTerm=?longterm, Active=?active, Comments = ?Comments, HealthStatusId = ?HealthStatusId WHERE CDiagnosisId=?cdiagnosisid";
            var dbParams = new Dictionary<string, object>
            { { "?entrydt", dtEntry }, { "?diagcode", strDiagCode }, { "?description", strDescription }, { "?isdefault", bIsDefault }, { "?cdiagnosisid", nCDiagnosisID }, { "?dtend", dtEnd }, { "?longterm", bLongTerm }, { "?active", bActive }, { "?Comments", strComments },
                { "?HealthStatusId", nHealthStatusId }
            };
            Client.Execute(strSQL, dbParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDiagnoses, nCDiagnosisID, (int)Actions.ActionEdit);
            UpdateUpToDateActive(nPatientId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Sets only the Active flag and audits it. It does not reconcile 'Up to date' rows and
        /// sends no HL7 messages, so callers that need those steps must run them.
        /// </summary>
        public void UpdateActive(int nPatientId, int nCDiagnosisID, bool bActive)
        {
            string strSQL = @"UPDATE ClinicalDiagnoses SET Active=?Active WHERE CDiagnosisId=?cdiagnosisid";
            var dbParams = new Dictionary<string, object>
            { { "?Active", bActive }, { "?cdiagnosisid", nCDiagnosisID } };
            Client.Execute(strSQL, dbParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDiagnoses, nCDiagnosisID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Keeps at most one 'Up to date' row active per patient. The row survives only if it is
        /// the patient's newest non-deleted row of any kind.
        /// </summary>
        public void UpdateUpToDateActive(int nPatientId)
        {
            // Worked case: an 'Up to date' row with id 40 is entered on one day, then a real
            // diagnosis with id 41 the next. The most recent id is 41, so row 40 is set inactive.
            // If 40 were the newest, it alone would stay active and any older 'Up to date' rows
            // would be set inactive.
            int nMostRecentId = GetMostRecentIdByPatientId(nPatientId);

            //by setting true to active when the record id is the most recent; change active field to false otherwise
            string strSQL = "UPDATE ClinicalDiagnoses SET active = (CDiagnosisId = ?mostRecentId) WHERE PatientId=?patientid AND Description = 'Up to date'";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?mostRecentId", nMostRecentId } };
            Client.Execute(strSQL, dbParams);
        }

        /// <summary>
        /// Moves a placeholder row to dtEntry and always marks it inactive, then audits, reconciles
        /// 'Up to date' rows and sends HL7 messages.
        /// </summary>
        public void UpdateNoneIndicated(int nPatientId, int nCDiagnosisID, DateTime dtEntry)
        {
            string strSQL = @"UPDATE ClinicalDiagnoses SET EntryDate=?entrydt, Active=?active WHERE CDiagnosisId=?cdiagnosisid";
            var dbParams = new Dictionary<string, object>
            { { "?entrydt", dtEntry }, { "?active", false }, { "?cdiagnosisid", nCDiagnosisID } };
            Client.Execute(strSQL, dbParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDiagnoses, nCDiagnosisID, (int)Actions.ActionEdit);
            Client.ClinicalDiagnoses.UpdateUpToDateActive(nPatientId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Changes only the entry date. Because UpdateUpToDateActive then runs again, moving the
        /// date can change which 'Up to date' row counts as newest and stays active.
        /// </summary>
        public void UpdateUpToDate(int nPatientId, int nCDiagnosisID, DateTime dtEntry)
        {
            string strSQL = @"UPDATE ClinicalDiagnoses SET EntryDate=?entrydt WHERE CDiagnosisId=?cdiagnosisid";
            var dbParams = new Dictionary<string, object>
            { { "?entrydt", dtEntry }, { "?cdiagnosisid", nCDiagnosisID } };
            Client.Execute(strSQL, dbParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDiagnoses, nCDiagnosisID, (int)Actions.ActionEdit);
            Client.ClinicalDiagnoses.UpdateUpToDateActive(nPatientId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Sets Active on every 'None Indicated' row of the patient at once, deleted rows included.
        /// No audit entry or HL7 message is produced.
        /// </summary>
        public void UpdateNoneIndicatedActive(int nPatientId, bool bActive)
        {
            string strSQL = @"UPDATE ClinicalDiagnoses SET Active=?active WHERE PatientId=?patientId AND LOWER(description)='none indicated' ";
            if (bActive)
            {
                // Only when activating, ', entrydate = NOW()' is placed before the single WHERE,
                // which extends the SET list so the reactivated rows also get a fresh entry date.
                strSQL = strSQL.Replace("WHERE", ", entrydate = NOW() WHERE");
            }
            var dbParams = new Dictionary<string, object>
            { { "?patientId", nPatientId }, { "?active", bActive } };
            Client.Execute(strSQL, dbParams);
        }

        /// <summary>
        /// Soft-deletes the row by stamping DeletedUserId and DeletedDate. Every query here hides
        /// rows whose DeletedUserId is not 0, so the row disappears only if the logged-in user id
        /// is non-zero.
        /// </summary>
        public void Delete(int nPatientId, int nCDiagnosisID)
        {
            string strSQL = @"UPDATE ClinicalDiagnoses SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CDiagnosisId=?cdiagnosisid";
            var dbParams = new Dictionary<string, object>
            { { "?userid", Client.LoggedUserId }, { "?cdiagnosisid", nCDiagnosisID } };
            Client.Execute(strSQL, dbParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalDiagnoses, nCDiagnosisID, (int)Actions.ActionDelete);
            UpdateUpToDateActive(nPatientId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Matches the calendar day of dtEntryDate together with exact code and description among
        /// non-deleted rows, so the time of day in the argument has no effect.
        /// </summary>
        public int GetIdByPatientIdEntryDateAndDescription(int nPatientId, DateTime dtEntryDate, string strDiagCode, string strDescription)
        {
            string strSQL = "SELECT cdiagnosisid FROM ClinicalDiagnoses WHERE PatientId = ?patientid AND DATE(EntryDate) = DATE(?entrydate) AND DiagCode = ?code AND Description = ?description AND DeletedUserId = 0;";
            var dbParams = new Dictionary<string, object> { { "?patientid", nPatientId },
                { "?entrydate", dtEntryDate }, { "?code", strDiagCode }, { "?description", strDescription }
            };
            return Client.GetValue<int>(strSQL, dbParams);
        }

        /// <summary>
        /// Collects up to eight code, description and version triples from that day's current real
        /// diagnoses, kept in the order GetByPatientIdAndDate returns them.
        /// </summary>
        public List<ICD9cm.Diagnosis> GetToImport(int nPatientId, DateTime dtDate)
        {
            List<ICD9cm.Diagnosis> codesToImport = new List<ICD9cm.Diagnosis>();

            string codeFirst = "";
            string strCodeSecond = "";
            string strCodeThird = "";
            string strCodeFourth = "";
            string strCodeFifth = "";
            string strCodeSixth = "";
            string strCodeSeven = "";
            string strCodeEight = "";

            string strFirstDesc = "";
            string strSecondDesc = "";
            string strThirdDesc = "";
            string strFourthDesc = "";
            string strFifthDesc = "";
            string strSixthDesc = "";
            string strSevenDesc = "";
            string strEightDesc = "";

            int diagCodeIcdVersionFirst = 0;
            int diagCodeIcdVersionSecond = 0;
            int diagCodeIcdVersionThird = 0;
            int diagCodeIcdVersionFourth = 0;
            int diagCodeIcdVersionFifth = 0;
            int diagCodeIcdVersionSixth = 0;
            int diagCodeIcdVersionSeven = 0;
            int diagCodeIcdVersionEight = 0;

            int nCount = 0;

            // The source is already filtered to active, non-placeholder rows that are current and
            // fall on dtDate, so no further checks are made here.
            DataSet dsClinicalNotes = Client.ClinicalDiagnoses.GetByPatientIdAndDate(nPatientId, dtDate);
            if (dsClinicalNotes != null && dsClinicalNotes.Tables.Count > 0)
            {
                // nCount rises for every row, but only counts 1 to 8 fill a slot. A ninth row
                // raises nCount to 9 and stores nothing.
                foreach (DataRow dr in dsClinicalNotes.Tables[0].Rows)
                {
                    nCount++;
                    switch (nCount)
                    {
                        case 1:
                            {
                                codeFirst = Convert.ToString(dr["diagcode"]);
                                strFirstDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionFirst = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 2:
                            {
                                strCodeSecond = Convert.ToString(dr["diagcode"]);
                                strSecondDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionSecond = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 3:
                            {
                                strCodeThird = Convert.ToString(dr["diagcode"]);
                                strThirdDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionThird = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 4:
                            {
                                strCodeFourth = Convert.ToString(dr["diagcode"]);
                                strFourthDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionFourth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 5:
                            {
                                strCodeFifth = Convert.ToString(dr["diagcode"]);
                                strFifthDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionFifth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 6:
                            {
                                strCodeSixth = Convert.ToString(dr["diagcode"]);
                                strSixthDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionSixth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 7:
                            {
                                strCodeSeven = Convert.ToString(dr["diagcode"]);
                                strSevenDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionSeven = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 8:
                            {
                                strCodeEight = Convert.ToString(dr["diagcode"]);
                                strEightDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionEight = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                    }
                }
            }

            // The loop adds one Diagnosis per filled slot in slot order. Values of x above 8 match
            // no case, so at most eight items are returned even when nCount is larger.
            for (int x = 1; x < nCount + 1; x++)
            {
                switch (x)
                {
                    case 1:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(codeFirst, strFirstDesc, diagCodeIcdVersionFirst));
                            break;
                        }
                    case 2:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeSecond, strSecondDesc, diagCodeIcdVersionSecond));
                            break;
                        }
                    case 3:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeThird, strThirdDesc, diagCodeIcdVersionThird));
                            break;
                        }
                    case 4:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeFourth, strFourthDesc, diagCodeIcdVersionFourth));
                            break;
                        }
                    case 5:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeFifth, strFifthDesc, diagCodeIcdVersionFifth));
                            break;
                        }
                    case 6:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeSixth, strSixthDesc, diagCodeIcdVersionSixth));
                            break;
                        }
                    case 7:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeSeven, strSevenDesc, diagCodeIcdVersionSeven));
                            break;
                        }
                    case 8:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeEight, strEightDesc, diagCodeIcdVersionEight));
                            break;
                        }
                }
            }

            return codesToImport;
        }

        /// <summary>
        /// Builds up to eight triples for a date range: first the ICD codes linked to the patient's
        /// procedures, then diagnoses from the same range whose code and version are not already
        /// held.
        /// </summary>
        public List<ICD9cm.Diagnosis> GetToImport(int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            List<ICD9cm.Diagnosis> codesToImport = new List<ICD9cm.Diagnosis>();

            string codeFirst = "";
            string strCodeSecond = "";
            string strCodeThird = "";
            string strCodeFourth = "";
            string strCodeFifth = "";
            string strCodeSixth = "";
            string strCodeSeven = "";
            string strCodeEight = "";

            string strFirstDesc = "";
            string strSecondDesc = "";
            string strThirdDesc = "";
            string strFourthDesc = "";
            string strFifthDesc = "";
            string strSixthDesc = "";
            string strSevenDesc = "";
            string strEightDesc = "";

            int diagCodeIcdVersionFirst = 0;
            int diagCodeIcdVersionSecond = 0;
            int diagCodeIcdVersionThird = 0;
            int diagCodeIcdVersionFourth = 0;
            int diagCodeIcdVersionFifth = 0;
            int diagCodeIcdVersionSixth = 0;
            int diagCodeIcdVersionSeven = 0;
            int diagCodeIcdVersionEight = 0;

            int nCount = 0;

            // Procedure codes take the first slots in the order returned. They are read from the
            // icd9cm_code column and are not checked against one another, so repeated procedure
            // codes each take a slot.
            DataSet dsClinicalNotes = Client.ClinicalProceduresICD9cm_codes.GetFromClinicalProcedures(nPatientId, dtStart, dtEnd);
            if (dsClinicalNotes != null && dsClinicalNotes.Tables.Count > 0)
            {
                foreach (DataRow dr in dsClinicalNotes.Tables[0].Rows)
                {
                    nCount++;
                    switch (nCount)
                    {
                        case 1:
                            {
                                codeFirst = Convert.ToString(dr["icd9cm_code"]);
                                strFirstDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionFirst = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 2:
                            {
                                strCodeSecond = Convert.ToString(dr["icd9cm_code"]);
                                strSecondDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionSecond = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 3:
                            {
                                strCodeThird = Convert.ToString(dr["icd9cm_code"]);
                                strThirdDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionThird = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 4:
                            {
                                strCodeFourth = Convert.ToString(dr["icd9cm_code"]);
                                strFourthDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionFourth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 5:
                            {
                                strCodeFifth = Convert.ToString(dr["icd9cm_code"]);
                                strFifthDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionFifth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 6:
                            {
                                strCodeSixth = Convert.ToString(dr["icd9cm_code"]);
                                strSixthDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionSixth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 7:
                            {
                                strCodeSeven = Convert.ToString(dr["icd9cm_code"]);
                                strSevenDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionSeven = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                        case 8:
                            {
                                strCodeEight = Convert.ToString(dr["icd9cm_code"]);
                                strEightDesc = Convert.ToString(dr["description"]);
                                diagCodeIcdVersionEight = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                break;
                            }
                    }
                }
            }

            // Diagnoses fill only the slots the procedures left free. If the procedures already
            // produced eight or more rows, no diagnosis is added.
            int nCountMax = 8;

            DataSet dsProcedures = Client.ClinicalDiagnoses.GetByPatientIdForRangeDates(nPatientId, dtStart, dtEnd);
            if (dsProcedures != null && dsProcedures.Tables.Count > 0)
            {
                foreach (DataRow dr in dsProcedures.Tables[0].Rows)
                {
                    // Checked per row: once nCount reaches 8, every remaining diagnosis row is
                    // ignored.
                    if (nCount < nCountMax)
                    {
                        bool bShouldBeAdded = false;
                        // bShouldBeAdded becomes true when the row's code and version both equal a
                        // slot already filled; only rows that leave it false get a new slot.
                        for (int x = 1; x < nCount + 1; x++)
                        {
                            switch (x)
                            {
                                case 1:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == codeFirst && diagCodeIcdVersionFirst == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                                case 2:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == strCodeSecond && diagCodeIcdVersionSecond == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                                case 3:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == strCodeThird && diagCodeIcdVersionThird == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                                case 4:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == strCodeFourth && diagCodeIcdVersionFourth == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                                case 5:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == strCodeFifth && diagCodeIcdVersionFifth == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                                case 6:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == strCodeSixth && diagCodeIcdVersionSixth == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                                case 7:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == strCodeSeven && diagCodeIcdVersionSeven == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                                case 8:
                                    {
                                        if (Convert.ToString(dr["diagcode"]) == strCodeEight && diagCodeIcdVersionEight == Convert.ToInt32(dr["diagCodeIcdVersion"]))
                                            bShouldBeAdded = true;
                                        break;
                                    }
                            }
                        }

                        // Worked case: the procedures fill A v10 and B v10 (nCount 2), and the
                        // diagnoses are A v10, C v9 and A v9. A v10 matches slot 1 and is skipped,
                        // C v9 takes slot 3, and A v9 differs in version and takes slot 4, so four
                        // triples are returned.
                        if (bShouldBeAdded == false)
                        {
                            nCount++;
                            switch (nCount)
                            {
                                case 1:
                                    {
                                        codeFirst = Convert.ToString(dr["diagcode"]);
                                        strFirstDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionFirst = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                                case 2:
                                    {
                                        strCodeSecond = Convert.ToString(dr["diagcode"]);
                                        strSecondDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionSecond = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                                case 3:
                                    {
                                        strCodeThird = Convert.ToString(dr["diagcode"]);
                                        strThirdDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionThird = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                                case 4:
                                    {
                                        strCodeFourth = Convert.ToString(dr["diagcode"]);
                                        strFourthDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionFourth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                                case 5:
                                    {
                                        strCodeFifth = Convert.ToString(dr["diagcode"]);
                                        strFifthDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionFifth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                                case 6:
                                    {
                                        strCodeSixth = Convert.ToString(dr["diagcode"]);
                                        strSixthDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionSixth = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                                case 7:
                                    {
                                        strCodeSeven = Convert.ToString(dr["diagcode"]);
                                        strSevenDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionSeven = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                                case 8:
                                    {
                                        strCodeEight = Convert.ToString(dr["diagcode"]);
                                        strEightDesc = Convert.ToString(dr["description"]);
                                        diagCodeIcdVersionEight = Convert.ToInt32(dr["diagCodeIcdVersion"]);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }

            // Emits the filled slots in order, procedures first and then diagnoses, as in the
            // single-day overload.
            for (int x = 1; x < nCount + 1; x++)
            {
                switch (x)
                {
                    case 1:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(codeFirst, strFirstDesc, diagCodeIcdVersionFirst));
                            break;
                        }
                    case 2:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeSecond, strSecondDesc, diagCodeIcdVersionSecond));
                            break;
                        }
                    case 3:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeThird, strThirdDesc, diagCodeIcdVersionThird));
                            break;
                        }
                    case 4:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeFourth, strFourthDesc, diagCodeIcdVersionFourth));
                            break;
                        }
                    case 5:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeFifth, strFifthDesc, diagCodeIcdVersionFifth));
                            break;
                        }
                    case 6:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeSixth, strSixthDesc, diagCodeIcdVersionSixth));
                            break;
                        }
                    case 7:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeSeven, strSevenDesc, diagCodeIcdVersionSeven));
                            break;
                        }
                    case 8:
                        {
                            codesToImport.Add(new ICD9cm.Diagnosis(strCodeEight, strEightDesc, diagCodeIcdVersionEight));
                            break;
                        }
                }
            }

            return codesToImport;
        }

        /// <summary>
        /// Inserts each row whose code and version the patient does not already have and returns
        /// the new rows, or null when dtDiagnoses is null or nothing new was inserted.
        /// </summary>
        public DataTable Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses)
        {
            DataTable retTable = null;
            var ids = new List<int>();
            if (dtDiagnoses != null)
            {
                foreach (DataRow dr in dtDiagnoses.Rows)
                {
                    // The existence check finds any non-deleted row with that code and version,
                    // including inactive or ended ones, so such codes are never re-added by this
                    // path.
                    if (Client.ClinicalDiagnoses.GetIdByPatientIdAndDiagCode(nPatientId, Convert.ToString(dr["Code"]), Convert.ToInt32(dr["Version"])) <= 0)
                    {
                        var id = Client.ClinicalDiagnoses.Insert(nPatientId, dtEntry, Convert.ToString(dr["Code"]), Convert.ToString(dr["Description"]), false, new DateTime(1900, 01, 01), true, true, "", 0, Convert.ToInt32(dr["Version"]));
                        ids.Add(id);
                    }
                }
            }
            // Each Insert has already reconciled the placeholder rows. These calls run them once
            // more after the whole batch, followed by a single round of HL7 messages, and only
            // when at least one row was added.
            if (ids.Count > 0)
            {
                Client.ClinicalDiagnoses.UpdateUpToDateActive(nPatientId);
                Client.ClinicalDiagnoses.UpdateNoneIndicatedActive(nPatientId, false);
                Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
                retTable = this.getByIds(ids);
            }
            return retTable;
        }

        /// <summary>
        /// Reloads full rows for the ids that were just inserted, in one query.
        /// </summary>
        private DataTable getByIds(List<int> nCDiagnosisIDs)
        {
            // The whole id list is passed as one parameter value for the IN clause, under the name
            // written with two question marks.
            string strSQL = "SELECT * FROM ClinicalDiagnoses WHERE CDiagnosisId in (??cdiagnosisids)";
            var dbParams = new Dictionary<string, object> { { "??cdiagnosisids", nCDiagnosisIDs } };
            return Client.GetDataTable(strSQL, dbParams);
        }
    }
}
