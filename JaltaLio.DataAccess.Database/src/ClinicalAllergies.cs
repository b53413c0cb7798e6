/*
 * Reads and writes a patient's allergy records in the ClinicalAllergies table through the shared
 * Client, which runs parameterized SQL and returns DataSets, rows or single values. Every patient
 * query filters on DeletedUserId = 0, so deletion is a flag and not a row removal. Most writes
 * follow a fixed sequence: run the SQL, add a clinical audit entry, recompute which "Up to date"
 * row stays active, adjust the NKDA/NNMA marker rows where the method does so, and then create ADT
 * messages for the patient. The marker rows are ordinary rows whose Allergy text is one of three
 * fixed strings. Many queries and updates match that exact text, so it must stay identical
 * everywhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
    #region ClinicalAllergies

    /// <summary>
    /// Builds SQL here and hands execution to Client, which it reaches through DataAccessObject.
    /// Several write methods call other members of this class, so the order of those calls is part
    /// of the behavior.
    /// </summary>
    public class ClinicalAllergies : DataAccessObject, IClinicalAllergies
    {
        /// <summary>
        /// Returns the patient's non-deleted allergies for a list view. Active rows come first,
        /// then newer calendar days, then higher ids. When bGetDataForMainWindowIcons is true, the
        /// icon tables from Patients.GetDataForMainWindowIcons are appended to the same DataSet, so
        /// callers must look up tables by position or name.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, bool bGetDataForMainWindowIcons = false)
        {
            // The computed allergytype column is 3 for rows whose text contains "(NNMA)" or
            // "(NKDA)", 1 for medication rows and 2 for the rest. The marker check comes first, so
            // a marker row is 3 even if Medication is set. Rows with callergyid 0 or less are left
            // out.
            string strSql = @"SELECT 
                            ClinicalAllergies.callergyid AS AllergyId, 
                            DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                            ClinicalAllergies.allergy as allergy, 
                            ClinicalAllergies.Severity,     
                            ClinicalAllergies.reaction, 
                            IF(ClinicalAllergies.Active = 1, 'yes', 'no') as Active,
                            IF(LOCATE('(NNMA)', ClinicalAllergies.allergy)>0 OR LOCATE('(NKDA)', ClinicalAllergies.allergy)>0, 3, IF(Medication, 1, 2)) as allergytype,
                            ClinicalAllergies.Comments, 
                            Medication,
                            CompositeAllergyId,
                            DrugDbTypeId
                        FROM ClinicalAllergies 
                        WHERE PatientId = ?patientid
	                            AND deleteduserid = 0
                                AND ClinicalAllergies.callergyid > 0
                        ORDER BY Active DESC, DATE(entrydate) DESC, callergyid DESC";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };
            DataSet dsClinicalAllergies = Client.GetDataSet(strSql, pars);

            if (bGetDataForMainWindowIcons)
            {
                // Only one of the boolean flags passed here is true. Changing the argument order
                // changes which icon data is loaded.
                DataSet dsWindowIconsData = Client.Patients.GetDataForMainWindowIcons(nPatientId, 0, 0, false, false, false, true, false, false, false, false);

                // AddDataTables merges the icon tables into the allergy DataSet, so the allergy
                // rows stay in the first table.
                dsClinicalAllergies.AddDataTables(dsWindowIconsData);
            }

            return dsClinicalAllergies;

        }

        /// <summary>
        /// Offers distinct allergy names from all patients' non-deleted rows that begin with the
        /// typed text, for autocomplete-style lookup.
        /// </summary>
        public DataSet GetByAllergyNameForListView(string strAllergyNameLike)
        {
            string strSql = @"SELECT DISTINCT(Allergy) as Allergy FROM ClinicalAllergies WHERE DeletedUserId = 0 AND Allergy LIKE ?Allergy ORDER BY Allergy";
            // The trailing % turns the input into a prefix match, so "Pen" becomes "Pen%" and
            // matches "Penicillin". Any % or _ the user types also acts as a LIKE wildcard.
            strAllergyNameLike = strAllergyNameLike + "%";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                {"?Allergy", strAllergyNameLike}
            };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Returns at most eight newest entries for a menu, each labeled "MM/DD/YYYY - allergy".
        /// Active rows are included, and so are NKDA/NNMA marker rows even when they are inactive.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string strSql = @"SELECT CAST(CAllergyId AS SIGNED) AS AllergyId, 
                                 CONCAT(DATE_FORMAT(entrydate,'%m/%d/%Y'), ' - ', allergy) as label
                          FROM ClinicalAllergies
                          WHERE PatientId = ?patientid
                            AND DeletedUserId = 0
                            AND (Active = 1 OR (INSTR(allergy,'(NKDA)') > 0 OR INSTR(allergy,'(NNMA)') > 0))
                          ORDER BY entrydate DESC LIMIT 8";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Returns active, non-deleted rows of a single kind, chosen by bMedication. The default of
        /// false returns only non-medication rows. The three marker texts are left out so that they
        /// never reach prescription checks.
        /// </summary>
        public DataSet GetByPatientIdForNewPrescription(int nPatientId, bool bMedication = false)
        {
            string strSql = @"SELECT * FROM ClinicalAllergies WHERE ClinicalAllergies.patientid=?patientid AND deleteduserid=0 AND Active=1 AND Medication=?medication AND Allergy NOT IN ('No Known Drug Allergies (NKDA)', 'No Non-Medication Allergies (NNMA)', 'Up to Date')";
            Dictionary<string, object> pars = new Dictionary<string, object> { { "?patientid", nPatientId }, { "?medication", bMedication } };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Builds the allergy list for HL7 output: active, non-deleted rows, minus the three marker
        /// texts, compared in lower case. Severity and reaction text are mapped to ids through the
        /// shared lookup tables, and 0 is used when no match exists.
        /// </summary>
        public DataSet GetByPatientIdForHL7(int nPatientId)
        {
            try
            {
                // {SharedTablesPrefix} is written into the text as it stands. The string is not
                // interpolated here, so whatever replaces the placeholder does so outside this
                // method.
                string strSql = @"SELECT
                                IF(Medication, 'ClinicalMedAvoid', 'ClinicalAllergies') AS AllergyType,
                                ClinicalAllergies.CAllergyid AS Id,
                                ClinicalAllergies.Allergy AS AllergyDescription,
                                ClinicalAllergies.Severity AS AllergySeverity,
                                ClinicalAllergies.Reaction AS AllergyReaction,
                                ClinicalAllergies.Active AS AllergyActive,
                                0 AS AllergyTypeId,
                                ClinicalAllergies.EntryDate AS EntryDate,
                                ClinicalAllergies.ExternalID,
                                IFNULL(AllergySeverities.AllergySeverityId, 0) As SeverityId,
                                IFNULL(AllergyReactions.AllergyReactionId, 0) As ReactionId,
                                ClinicalAllergies.Medication,
                                ClinicalAllergies.Comments,
                                ClinicalAllergies.CompositeAllergyId,
                                ClinicalAllergies.DrugDBTypeId
                            FROM ClinicalAllergies
                                LEFT JOIN {SharedTablesPrefix}AllergySeverities ON (AllergySeverities.AllergySeverity = ClinicalAllergies.Severity)
                                LEFT JOIN {SharedTablesPrefix}AllergyReactions ON (AllergyReactions.AllergyReaction = ClinicalAllergies.Reaction)
                            WHERE PatientId = ?PatientId AND
                                LOWER(ClinicalAllergies.allergy) != 'up to date' AND
                                LOWER(ClinicalAllergies.allergy) != 'no known drug allergies (nkda)' AND
                                LOWER(ClinicalAllergies.allergy) != 'no non-medication allergies (nnma)' AND
                                Active=1 AND
                                ClinicalAllergies.deleteduserid = 0";
                Dictionary<string, object> pars = new Dictionary<string, object>
                {
                    {"?PatientId", nPatientId}
                };
                return Client.GetDataSet(strSql, pars);
            }
            catch
            {
                // If the first query throws for any reason, this second query runs. It is
                // identical except that DrugDBTypeId is returned as an empty string instead of
                // being read from the column. Callers get the same column set from either path.
                string strSql = @"SELECT
                                IF(Medication, 'ClinicalMedAvoid', 'ClinicalAllergies') AS AllergyType,
                                ClinicalAllergies.CAllergyid AS Id,
                                ClinicalAllergies.Allergy AS AllergyDescription,
                                ClinicalAllergies.Severity AS AllergySeverity,
                                ClinicalAllergies.Reaction AS AllergyReaction,
                                ClinicalAllergies.Active AS AllergyActive,
                                0 AS AllergyTypeId,
                                ClinicalAllergies.EntryDate AS EntryDate,
                                ClinicalAllergies.ExternalID,
                                IFNULL(AllergySeverities.AllergySeverityId, 0) As SeverityId,
                                IFNULL(AllergyReactions.AllergyReactionId, 0) As ReactionId,
                                ClinicalAllergies.Medication,
                                ClinicalAllergies.Comments,
                                ClinicalAllergies.CompositeAllergyId,
                                '' AS DrugDBTypeId
                            FROM ClinicalAllergies
                                LEFT JOIN {SharedTablesPrefix}AllergySeverities ON (AllergySeverities.AllergySeverity = ClinicalAllergies.Severity)
                                LEFT JOIN {SharedTablesPrefix}AllergyReactions ON (AllergyReactions.AllergyReaction = ClinicalAllergies.Reaction)
                            WHERE PatientId = ?PatientId AND
                                LOWER(ClinicalAllergies.allergy) != 'up to date' AND
                                LOWER(ClinicalAllergies.allergy) != 'no known drug allergies (nkda)' AND
                                LOWER(ClinicalAllergies.allergy) != 'no non-medication allergies (nnma)' AND
                                Active=1 AND
                                ClinicalAllergies.deleteduserid = 0";
                Dictionary<string, object> pars = new Dictionary<string, object>
                {
                    {"?PatientId", nPatientId}
                };
                return Client.GetDataSet(strSql, pars);
            }
        }

        /// <summary>
        /// Runs two counting statements in one call with the shared ?PatientId parameter. The first
        /// counts the patient's active, non-deleted allergies other than "up to date". The second
        /// counts active, non-deleted rows in ClinicalMedications, excluding "up to date" and
        /// "reconciliation".
        /// </summary>
        public DataSet GetNoSelectionsInfoForHL7(int nPatientId)
        {
            string strSql = @"SELECT
                            Count(Allergy) As AllergyCount
                            FROM ClinicalAllergies
                            WHERE PatientId = ?PatientId AND
                                Active=1 AND
                                LOWER(Allergy) != 'up to date' AND
                                Deleteduserid = 0;

                        SELECT 
                            Count(medname) As MedicationCount
                            FROM ClinicalMedications
                            WHERE PatientId = ?PatientId AND
                                DeletedUserId = 0 AND
                                LOWER(medname)!='up to date' AND
                                LOWER(medname)!='reconciliation' AND Active=1;";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                {"?PatientId", nPatientId}
            };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Returns every non-deleted row except "Up to Date", inactive rows included, newest first.
        /// Columns such as pnproductid, company, RxNormCode and Guid are constant empty strings, so
        /// they exist in the result but carry no data.
        /// </summary>
        public DataSet GetNotUpToDateByPatientId(int nPatientId)
        {
            // The first LEFT JOIN adds the reaction's SNOMED code. The second matches the allergy
            // text to a drug-class concept name to supply ConceptCode. Either becomes an empty
            // string when no match exists. A drug-class name that matched more than once would
            // repeat the allergy row.
            string strSql = @"
                        SELECT callergyid, patientid, entrydate, allergy, '' AS pnproductid, 
                            userid, deleteduserid, deletedate, '' AS company, reaction, Severity, LexiId, active, 
                            allergyid, IFNULL(allergyreactions.snomed, '') AS ReactionSnomed, '' AS RxNormCode, '' AS Guid, AllergyTypeId,
	                        IFNULL(conceptcode, '') ConceptCode
                        FROM ClinicalAllergies
                            LEFT JOIN {SharedTablesPrefix}allergyreactions ON(ClinicalAllergies.reaction = allergyreactions.allergyreaction)
	                        LEFT JOIN {SharedTablesPrefix}listmedicationdrugclass ON clinicalallergies.allergy = listmedicationdrugclass.ConceptName
                        WHERE PatientId=?patientid 
                            AND DeletedUserId = 0
                            AND allergy != 'Up to Date'
                        ORDER BY EntryDate Desc                
                        ";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Fetches one row by id with no DeletedUserId filter, so soft-deleted rows are returned
        /// too.
        /// </summary>
        public DataRow GetById(int nCAllergyID)
        {
            string strSql = "SELECT * FROM ClinicalAllergies WHERE CAllergyId=?callergyid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?callergyid", nCAllergyID);
            return Client.GetDataRow(strSql, pars);
        }

        /// <summary>
        /// Joins the names of all active allergies, plus any NKDA/NNMA markers, into one
        /// comma-separated string, sorted alphabetically. For example, rows Penicillin and Latex
        /// give "Latex, Penicillin".
        /// </summary>
        public string GetAllergiesByPatientId(int nPatientId)
        {
            string strSql = @"SELECT GROUP_CONCAT(IFNULL(allergy,'') ORDER BY allergy SEPARATOR ', ') AS allergy FROM ClinicalAllergies WHERE PatientId=?patientid AND DeletedUserId=0 AND (Active = 1 OR (INSTR(allergy,'(NKDA)') > 0 OR INSTR(allergy,'(NNMA)') > 0)) ORDER BY Allergy";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?patientid", nPatientId);
            return Client.GetValue<string>(strSql, pars);
        }

        /// <summary>
        /// Returns the row's Guid and makes sure it is a valid one. If the row is missing, or its
        /// stored value is null, empty or not parseable as a Guid, a new Guid is generated, saved
        /// to the row and returned. Repeated calls then return the same value.
        /// </summary>
        public string GetGuidById(int nCAllergyID)
        {
            string strSql = "SELECT Guid FROM ClinicalAllergies WHERE CAllergyId=?recordid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?recordid", nCAllergyID);
            DataRow dr = Client.GetDataRow(strSql, pars);
            string strGuid = "";
            if (dr != null)
            {
                // Convert.ToString turns a DBNull value into an empty string, so a null column
                // goes on to the regeneration path below.
                strGuid = Convert.ToString(dr["Guid"]);
            }
            try
            {
                // The Guid constructor is used only as a format check. It throws on an empty or
                // malformed string, and the catch then clears the value.
                new Guid(strGuid);
            }
            catch (Exception)
            {
                strGuid = "";
            }
            if (strGuid.Length == 0)
            {
                // The new value is written with an UPDATE keyed on the id. If the row does not
                // exist, nothing is stored, but the generated Guid is still returned.
                strGuid = Guid.NewGuid().ToString();
                strSql = "UPDATE ClinicalAllergies SET Guid=?guid WHERE CAllergyId=?recordid";
                pars = new Dictionary<string, object>();
                pars.Add("?guid", strGuid);
                pars.Add("?recordid", nCAllergyID);
                Client.Execute(strSql, pars);
            }
            return strGuid;
        }

        /// <summary>
        /// Returns the ids of all active, non-deleted allergies of both kinds, excluding the three
        /// marker texts. It uses the same filter as GetByPatientIdForNewPrescription, minus the
        /// Medication condition.
        /// </summary>
        public List<int> GetIdsByPatientIdForNewPrescription(int nPatientId)
        {
            List<int> lstAllergyIds = new List<int>();
            string strSql = @"SELECT CAllergyId FROM ClinicalAllergies WHERE ClinicalAllergies.patientid=?patientid AND deleteduserid=0 AND Active=1 AND Allergy NOT IN ('No Known Drug Allergies (NKDA)', 'No Non-Medication Allergies (NNMA)', 'Up to Date')";
            Dictionary<string, object> pars = new Dictionary<string, object> { { "?patientid", nPatientId } };
            DataSet ds = Client.GetDataSet(strSql, pars);
            // Returns an empty list, not null, when the query produces no DataSet or no table.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    lstAllergyIds.Add(Convert.ToInt32(row["CAllergyId"]));
                }
            }
            return lstAllergyIds;
        }

        /// <summary>
        /// Lists the patient's non-deleted allergy ids, newest first. bOnlyActive adds the Active
        /// filter.
        /// </summary>
        public List<int> GetIdsByPatientId(int nPatientId, bool bOnlyActive = true)
        {
            List<int> lstAllergyIds = new List<int>();
            // The trailing spaces in each piece keep the appended clauses separate when they are
            // concatenated. Removing them would run "0AND" or "1ORDER" together.
            string strSql = "SELECT CAllergyId AS AllergyId FROM ClinicalAllergies WHERE PatientId = ?patientid AND DeletedUserId = 0 ";
            if (bOnlyActive)
            {
                strSql += "AND Active = 1 ";
            }
            strSql += "ORDER BY entrydate DESC";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };
            DataSet ds = Client.GetDataSet(strSql, pars);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    lstAllergyIds.Add(Convert.ToInt32(row["AllergyId"]));
                }
            }
            return lstAllergyIds;
        }

        /// <summary>
        /// Returns full rows for the patient's non-deleted allergies, newest first. Inactive rows
        /// are included when bOnlyActive is false.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bOnlyActive = true)
        {
            string strSql = "SELECT * FROM ClinicalAllergies WHERE PatientId = ?patientid AND DeletedUserId = 0";
            if (bOnlyActive)
            {
                strSql += " AND Active = 1 ";
            }
            strSql += " ORDER BY entrydate DESC";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Same filtering and order as GetByPatientId, but returns only allergy, entrydate,
        /// drugclass and reaction.
        /// </summary>
        public DataSet GetByPatientId2(int nPatientId, bool bOnlyActive = true)
        {
            string strSql = "SELECT allergy, entrydate, drugclass, reaction FROM ClinicalAllergies WHERE PatientId = ?patientid AND DeletedUserId = 0";
            if (bOnlyActive)
            {
                strSql += " AND Active = 1 ";
            }
            strSql += " ORDER BY entrydate DESC";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Returns the id of the newest active, non-deleted allergy, by entry date. Unlike
        /// GetMostRecentIdByPatientId, it ignores inactive rows and has no id tie-breaker.
        /// </summary>
        public int GetLastIdByPatientId(int nPatientId)
        {
            string strSql = "SELECT CAST(CAllergyId AS SIGNED) AS AllergyId FROM ClinicalAllergies WHERE PatientId = ?patientid AND DeletedUserId = 0 AND Active = 1 ORDER BY entrydate DESC LIMIT 1";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };
            return Client.GetValue<int>(strSql, pars);
        }

        /// <summary>
        /// Returns the single newest active, non-deleted row, with the same four columns as
        /// GetByPatientId2.
        /// </summary>
        public DataSet GetMostRecentByPatientId(int nPatientId)
        {
            string strSql = "SELECT allergy, entrydate, drugclass, reaction FROM ClinicalAllergies WHERE PatientId = ?patientid AND DeletedUserId = 0 AND Active = 1 ORDER BY entrydate DESC LIMIT 1";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(strSql, pars);
        }

        /// <summary>
        /// Picks the patient's newest non-deleted row of any kind, active or not, including marker
        /// rows. It orders by calendar day and then by id, so of two rows on the same day the
        /// higher id wins. UpdateUpToDateActive depends on this choice.
        /// </summary>
        public int GetMostRecentIdByPatientId(int nPatientId)
        {
            string strSql = "SELECT callergyid FROM ClinicalAllergies WHERE PatientId = ?patientid AND DeletedUserId = 0 ORDER BY DATE(entrydate) DESC, callergyid DESC";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            int iRetVal = Client.GetValue<int>(strSql, pars);

            return iRetVal;
        }

        /// <summary>
        /// Finds a non-deleted row by patient and Guid. It pairs with GetGuidById and UpdateGuid,
        /// which set the value it matches.
        /// </summary>
        public int GetIdByPatientIdAndGuid(int nPatientId, string strGuid)
        {
            string strSql = "SELECT callergyid FROM ClinicalAllergies WHERE PatientId = ?patientid AND Guid=?guid AND DeletedUserId = 0";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?guid", strGuid }
            };
            return Client.GetValue<int>(strSql, pars);
        }

        /// <summary>
        /// Matches the exact stored EntryDate value. Rows whose allergy is "none indicated" in any
        /// letter case are skipped.
        /// </summary>
        public int GetIdByPatientIdAndDate(int nPatientId, DateTime dtEntryDate)
        {
            string strSql = "SELECT callergyid FROM ClinicalAllergies WHERE PatientId = ?patientid AND EntryDate=?entrydate AND DeletedUserId = 0 AND LOWER(allergy)!='none indicated'";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?entrydate", dtEntryDate }
            };
            return Client.GetValue<int>(strSql, pars);
        }

        /// <summary>
        /// Finds a row by exact allergy text. bShowAll replaces the query with one that drops the
        /// DeletedUserId filter, so soft-deleted rows can also match.
        /// </summary>
        public int GetIdByPatientIdAndAllergy(int nPatientId, string strAllergy, bool bShowAll = false)
        {
            string strSql = "SELECT callergyid FROM ClinicalAllergies WHERE PatientId = ?PatientId AND Allergy = ?Allergy AND DeletedUserId = 0";
            if (bShowAll)
            {
                strSql = "SELECT callergyid FROM ClinicalAllergies WHERE PatientId = ?PatientId AND Allergy = ?Allergy";
            }
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?Allergy", strAllergy }
            };
            return Client.GetValue<int>(strSql, pars);
        }

        /// <summary>
        /// Get id By PatientId AndDrugId
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nDrugId"></param>
        /// <returns></returns>
        public int GetIdByPatientIdAndDrugId(int nPatientId, int nDrugId)
        {
            // Matches on CompositeAllergyID with no DeletedUserId or Active filter, so a deleted
            // row can be returned.
            string strSql = "SELECT callergyid FROM ClinicalAllergies WHERE PatientId = ?PatientId AND CompositeAllergyID = ?CompositeAllergyID";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?CompositeAllergyID", nDrugId }
            };
            return Client.GetValue<int>(strSql, pars);
        }

        /// <summary>
        /// Convenience overload with no clinical reminder. bClinicalReminderChanged is false, so
        /// the placeholder reminder values, including the 1900-01-01 date, are never used.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId)
        {
            return Insert(nPatientId, dtEntryDate, strAllergy, strDrugClass, strReaction, bActive, strSeverity, strComments, bMedication, nCompositeAllergyID, strLexiId,
                false, 0, new DateTime(1900, 1, 1), 0, "", "", "");
        }

        /// <summary>
        /// Adds the reminder arguments and passes an empty DrugDBTypeId to the full Insert
        /// overload.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId,
                            bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            return Insert(nPatientId, dtEntryDate, strAllergy, strDrugClass, strReaction, bActive, strSeverity, strComments, bMedication, nCompositeAllergyID, strLexiId,
                              bClinicalReminderChanged, nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, strStatus, "");
        }

        /// <summary>
        /// InsertNNMA
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public int InsertNNMA(int nPatientId)
        {
            // Uses the server clock for the entry date and stores the row as active and
            // non-medication. Because the text is a marker string, the full Insert skips
            // deactivating marker rows for this entry.
            int iRetVal = Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "No Non-Medication Allergies (NNMA)", "", "", true, "", "", false, 0, "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
            return iRetVal;
        }

        /// <summary>
        /// InsertNKDA
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public int InsertNKDA(int nPatientId)
        {
            // Same as InsertNNMA but with the NKDA marker text. The row is still stored as
            // non-medication.
            int iRetVal = Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "No Known Drug Allergies (NKDA)", "", "", true, "", "", false, 0, "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
            return iRetVal;
        }

        /// <summary>
        /// InsertUpToDate
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public int InsertUpToDate(int nPatientId)
        {
            // Stores the lower-case "Up to date" text. The full Insert compares this exact casing
            // to skip marker deactivation, and its later call to UpdateUpToDateActive then decides
            // whether this row stays active.
            int iRetVal = Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "Up to date", "", "", true, "", "", false, 0, "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
            return iRetVal;
        }

        /// <summary>
        /// Returns allergy names as rows instead of a joined string, with the same filter and order
        /// as GetAllergiesByPatientId.
        /// </summary>
        public DataSet GetAllergyByPatient(int nPatientId)
        {
            string sql = @"SELECT allergy AS allergy FROM ClinicalAllergies 
                                        WHERE PatientId=?patientid AND DeletedUserId=0 
                                            AND (Active = 1 OR (INSTR(allergy,'(NKDA)') > 0 OR INSTR(allergy,'(NNMA)') > 0))
                                        ORDER BY Allergy;";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(sql, pars);
        }


        /// <summary>
        /// Overwrites every editable column of one row, UserId excepted. It then audits the edit,
        /// recomputes the "Up to date" active flag, lets the clinical counts reactivate or
        /// deactivate the NKDA/NNMA markers, saves any changed reminder and creates ADT messages.
        /// The marker steps read the database, so they must run after the UPDATE.
        /// </summary>
        public void Update(int nPatientId, int nCAllergyID, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId,
                            bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            string strSql =
                "UPDATE ClinicalAllergies SET EntryDate=?entrydate, Allergy=?allergy, DrugClass=?drugclass, Reaction=?reaction, Active=?active, Severity=?Severity, comments=?comments, medication=?medication, CompositeAllergyID=?CompositeAllergyID, LexiId=?LexiId WHERE CAllergyId=?callergyid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?entrydate", dtEntryDate);
            pars.Add("?allergy", strAllergy);
            pars.Add("?drugclass", strDrugClass);
            pars.Add("?reaction", strReaction);
            pars.Add("?callergyid", nCAllergyID);
            pars.Add("?active", bActive);
            pars.Add("?Severity", strSeverity);
            pars.Add("?comments", strComments);
            pars.Add("?medication", bMedication);
            pars.Add("?CompositeAllergyID", nCompositeAllergyID);
            pars.Add("?LexiId", strLexiId);

            // Updates by id only. PatientId is not part of the WHERE clause and is used only for
            // the follow-up steps.
            Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, (int)Actions.ActionEdit);

            UpdateUpToDateActive(nPatientId);
            UpdateNoneIndicatedNKDANNMAIfNeeded(nPatientId);

            // Handle any changes to any Clinical Reminder associated with this allergy
            if (bClinicalReminderChanged)
            {
                Client.PatientClinicalReminders.SaveClinicalReminder(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, strStatus);
            }
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        public void UpdateNKDA(int nPatientId, int nCAllergyID, DateTime dtEntryDate)
        {
            // Rewrites the row as the NKDA marker: active, non-medication, with no reminder
            // change. Update already creates ADT messages, and the call below does so again.
            Update(nPatientId, nCAllergyID, dtEntryDate, "No Known Drug Allergies (NKDA)", "", "", true, "", "", false, 0, "",
                    false, 0, new DateTime(1900, 1, 1), 0, "", "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        public void UpdateNNMA(int nPatientId, int nCAllergyID, DateTime dtEntryDate)
        {
            // Same as UpdateNKDA but with the NNMA marker text.
            Update(nPatientId, nCAllergyID, dtEntryDate, "No Non-Medication Allergies (NNMA)", "", "", true, "", "", false, 0, "",
                    false, 0, new DateTime(1900, 1, 1), 0, "", "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Edits descriptive columns, including DrugDBTypeID, but leaves EntryDate and Reaction
        /// unchanged. It records an audit entry only. It does not recompute "Up to date", markers
        /// or ADT messages, so callers that need those must run them themselves.
        /// </summary>
        public void UpdateInfo(int nPatientId, int nCAllergyID, string strAllergy, string strDrugClass, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId, string strDrugDBTypeId)
        {
            string strSql = "UPDATE ClinicalAllergies SET Allergy=?allergy, DrugClass=?drugclass, Active=?active, Severity=?Severity, comments=?comments, medication=?medication, CompositeAllergyID=?CompositeAllergyID, LexiId=?LexiId, DrugDBTypeID=?DrugDBTypeID  WHERE CAllergyId=?callergyid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?allergy", strAllergy);
            pars.Add("?drugclass", strDrugClass);
            pars.Add("?callergyid", nCAllergyID);
            pars.Add("?active", bActive);
            pars.Add("?Severity", strSeverity);
            pars.Add("?comments", strComments);
            pars.Add("?medication", bMedication);
            pars.Add("?CompositeAllergyID", nCompositeAllergyID);
            pars.Add("?LexiId", strLexiId);
            pars.Add("?DrugDBTypeID", strDrugDBTypeId);
            Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Update Severity & Comments
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nCAllergyID"></param>
        /// <param name="strSeverity"></param>
        /// <param name="strComments"></param>
        public void UpdateSeverityAndComments(int nPatientId, int nCAllergyID, string strSeverity, string strComments)
        {
            // Changes only severity and comments, then audits the edit. No other records are
            // touched.
            string strSql = "UPDATE ClinicalAllergies SET Severity=?Severity, comments=?comments WHERE CAllergyId=?callergyid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?callergyid", nCAllergyID);
            pars.Add("?Severity", strSeverity);
            pars.Add("?comments", strComments);
            Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Update Active
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nCAllergyID"></param>
        /// <param name="bActive"></param>
        public void UpdateActive(int nPatientId, int nCAllergyID, bool bActive)
        {
            // Toggles one row's Active flag, audits it, then recomputes the "Up to date" row's
            // flag. The call goes through Client.ClinicalAllergies instead of this instance, so
            // the recompute may run on a different object from the one that ran the UPDATE.
            string strSql = "UPDATE ClinicalAllergies SET Active=?active WHERE CAllergyId=?callergyid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?callergyid", nCAllergyID);
            pars.Add("?active", bActive);
            Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, (int)Actions.ActionEdit);
            Client.ClinicalAllergies.UpdateUpToDateActive(nPatientId);
        }

        /// <summary>
        /// Update Active if exists
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strPNAllergy"></param>
        /// <param name="bActive"></param>
        public void UpdateActiveExists(int nPatientId, string strPNAllergy, bool bActive)
        {
            // Matches rows by patient and PNAllergyId. Every matching non-deleted row is set, and
            // no audit entry is written.
            string strSql = "UPDATE ClinicalAllergies SET Active=?active WHERE PatientId=?patientid AND PNAllergyId=?pnallergyid AND DeletedUserId=0";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?patientid", nPatientId);
            pars.Add("?pnallergyid", strPNAllergy);
            pars.Add("?active", bActive);
            Client.Execute(strSql, pars);
        }

        /// <summary>
        /// Update Allergy to Up To Date
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nCAllergyID"></param>
        /// <param name="dtEntryDate"></param>
        public void UpdateUpToDate(int nPatientId, int nCAllergyID, DateTime dtEntryDate)
        {
            // Changes only the entry date of an existing "Up to date" row. Moving it to the newest
            // date lets the following recompute make it the active one.
            string strSql = "UPDATE ClinicalAllergies SET entrydate=?entrydate WHERE CAllergyId=?callergyid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?entrydate", dtEntryDate);
            pars.Add("?callergyid", nCAllergyID);
            Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, (int)Actions.ActionEdit);
            UpdateUpToDateActive(nPatientId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Keeps at most one "Up to date" row active per patient. Each such row's Active flag
        /// becomes 1 only if its id equals the patient's most recent non-deleted record of any
        /// kind. For example, with row 5 "Up to date" on Jan 1 and row 7 "Penicillin" on Jan 2, the
        /// most recent id is 7, so row 5 becomes inactive. If row 5 is re-dated to Jan 3, it
        /// becomes active again.
        /// </summary>
        public void UpdateUpToDateActive(int nPatientId)
        {
            int iMostRecentId = GetMostRecentIdByPatientId(nPatientId);
            // The SQL comparison (callergyid = ?mostRecentId) evaluates to 1 or 0 and is stored
            // directly as Active. The WHERE clause has no DeletedUserId filter, so deleted "Up to
            // date" rows are also set.
            string strSql = "UPDATE clinicalallergies SET active = (callergyid = ?mostRecentId) WHERE PatientId=?patientid AND Allergy = 'Up to date'";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?mostRecentId", iMostRecentId }
            };
            Client.Execute(strSql, pars);
        }

        /// <summary>
        /// Update NNMA & NKDA  Active If Indicated Has No Comment
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="bActive"></param>
        /// <param name="strAllergyNIName"></param>
        public void UpdateNoneIndicatedActive(int nPatientId, bool bActive, string strAllergyNIName)
        {
            // Sets Active on every row of the patient whose text exactly equals strAllergyNIName,
            // deleted rows included. Activating also stamps the entry date with the database's
            // NOW(). Both paths record the logged-in user.
            string strSql = "";
            if (bActive)
            {
                strSql = "UPDATE ClinicalAllergies SET active = ?active, entrydate = NOW(), userid = ?userid WHERE PatientId = ?patientid AND allergy = ?allergyniname";
            }
            else
            {
                strSql = "UPDATE ClinicalAllergies SET active = ?active, userid = ?userid WHERE PatientId = ?patientid AND allergy = ?allergyniname";
            }
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?patientid", nPatientId);
            pars.Add("?active", bActive);
            pars.Add("?userid", Client.LoggedUserId);
            pars.Add("?allergyniname", strAllergyNIName);
            Client.Execute(strSql, pars);
            // The audit entry passes nPatientId in the record-id position, because the update is
            // keyed by allergy text and not by a single row id.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nPatientId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Update Guid
        /// </summary>
        /// <param name="nCAllergyID"></param>
        /// <param name="strGuid"></param>
        public void UpdateGuid(int nCAllergyID, string strGuid)
        {
            // Stores the given string as-is, without the format check that GetGuidById applies.
            string strSql = "UPDATE ClinicalAllergies SET Guid = ?guid WHERE CAllergyId=?recordid";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?guid", strGuid);
            pars.Add("?recordid", nCAllergyID);
            Client.Execute(strSql, pars);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nCAllergyID"></param>
        public void Delete(int nPatientId, int nCAllergyID, bool bRestore = false)
        {
            // Soft-deletes by default: it records the deleting user and time and audits with
            // action code 3. With bRestore it clears DeletedUserId and audits with code 9, but
            // leaves DeleteDate unchanged. Both paths then recompute "Up to date", adjust the
            // markers and create ADT messages.
            int nType = 3;
            string strSql = "UPDATE ClinicalAllergies SET DeletedUserId = ?userid, DeleteDate = NOW() WHERE CAllergyId = ?callergyid";
            if (bRestore)
            {
                nType = 9;
                strSql = "UPDATE ClinicalAllergies SET DeletedUserId = 0 WHERE CAllergyId = ?callergyid";
            }
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?userid", Client.LoggedUserId);
            pars.Add("?callergyid", nCAllergyID);
            Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, nType);
            // These recomputes run after the flag change so that they see the row as gone or
            // restored.
            UpdateUpToDateActive(nPatientId);
            UpdateNoneIndicatedNKDANNMAIfNeeded(nPatientId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="nPatientId"></param>
        public void DeleteByPatientId(int nPatientId)
        {
            // Marks all of the patient's rows deleted, with DeletedUserId fixed at 1 instead of
            // the logged-in user. It writes a single audit entry with record id -1 and runs none
            // of the follow-up recomputes.
            int nType = 3;
            string strSql = "UPDATE ClinicalAllergies SET DeletedUserId = 1, DeleteDate = NOW() WHERE patientid = ?patientId;";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?patientId", nPatientId);
            Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, -1, nType);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strCAllergyIDs"></param>
        public void DeleteByPatientIdAndNotInIds(int nPatientId, string strCAllergyIDs)
        {
            // Soft-deletes the patient's rows whose ids are not in the comma-separated list. It
            // uses the same fixed DeletedUserId of 1 and audit id -1 as DeleteByPatientId. An
            // empty or whitespace-only list deletes every row for the patient. A null list throws
            // before any update.
            int nType = 3;

            if (strCAllergyIDs.Trim().Length > 0)
            {
                Dictionary<string, object> pars = new Dictionary<string, object>();
                pars.Add("?patientId", nPatientId);

                List<string> lstIdParams = new List<string>();
                // Each id gets its own numbered parameter, so "12, 15" becomes NOT IN
                // (?callergyid0, ?callergyid1), with values "12" and "15" after trimming. No list
                // text is placed in the SQL itself.
                string[] arrIds = strCAllergyIDs.Split(',');
                for (int i = 0; i < arrIds.Length; i++)
                {
                    string strParam = "?callergyid" + i;
                    lstIdParams.Add(strParam);
                    pars.Add(strParam, arrIds[i].Trim());
                }

                string strSql = "UPDATE ClinicalAllergies SET DeletedUserId = 1, DeleteDate = NOW() WHERE patientid = ?patientId AND CAllergyId NOT IN (" + string.Join(", ", lstIdParams) + ");";

                Client.Execute(strSql, pars);
                Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, -1, nType);
            }
            else
            {
                DeleteByPatientId(nPatientId);
            }
        }

        /// <summary>
        /// UpdateNoneIndicatedNKDANNMAIfNeeded
        /// </summary>
        /// <param name="nPatientId"></param>
        public void UpdateNoneIndicatedNKDANNMAIfNeeded(int nPatientId)
        {
            // Uses the value in column 1 of rows 1, 2, 9 and 10 of the clinical counts table to
            // toggle the markers. Rows 1 and 9 decide NKDA, and rows 2 and 10 decide NNMA. The
            // table is indexed directly once it has any rows, so it needs at least eleven rows.
            DataTable dt = Client.Patients.GetClinicalCounts(nPatientId);

            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    // For NKDA, a row-1 value above 1 with a row-9 value above 0 deactivates the
                    // marker. A row-1 value of exactly 1 with a row-9 value of 0 reactivates it.
                    // For example, 2 and 1 deactivate NKDA, 1 and 0 reactivate it, and a row-1
                    // value of 0 leaves it unchanged.
                    if (Convert.ToInt32(dt.Rows[1][1]) > 0)
                    {
                        if (Convert.ToInt32(dt.Rows[1][1]) > 1)
                        {
                            if (Convert.ToInt32(dt.Rows[9][1]) > 0)
                            {
                                UpdateNoneIndicatedActive(nPatientId, false, "No Known Drug Allergies (NKDA)");
                            }
                        }
                        else
                        {
                            if (Convert.ToInt32(dt.Rows[9][1]) == 0)
                            {
                                UpdateNoneIndicatedActive(nPatientId, true, "No Known Drug Allergies (NKDA)");
                            }
                        }
                    }
                    // The NNMA branch applies the same rule to rows 2 and 10 and runs whatever the
                    // NKDA branch decided.
                    if (Convert.ToInt32(dt.Rows[2][1]) > 0)
                    {
                        if (Convert.ToInt32(dt.Rows[2][1]) > 1)
                        {
                            if (Convert.ToInt32(dt.Rows[10][1]) > 0)
                            {
                                UpdateNoneIndicatedActive(nPatientId, false, "No Non-Medication Allergies (NNMA)");
                            }
                        }
                        else
                        {
                            if (Convert.ToInt32(dt.Rows[10][1]) == 0)
                            {
                                UpdateNoneIndicatedActive(nPatientId, true, "No Non-Medication Allergies (NNMA)");
                            }
                        }
                    }

                }
                // The table is disposed here, on the path where it is not null.
                dt.Dispose();
                dt = null;
            }
        }
        /// <summary>
        /// insert (Needed for EHR API)
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="dtEntryDate"></param>
        /// <param name="strAllergy"></param>
        /// <param name="strDrugClass"></param>
        /// <param name="strReaction"></param>
        /// <param name="bActive"></param>
        /// <param name="strSeverity"></param>
        /// <param name="strComments"></param>
        /// <param name="bMedication"></param>
        /// <param name="nCompositeAllergyID"></param>
        /// <param name="strLexiId"></param>
        /// <param name="strDrugDBTypeId"></param>
        /// <returns></returns>
        public int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId, string strDrugDBTypeId)
        {
            // Overload that takes DrugDBTypeId but no reminder. It fills the reminder arguments
            // with inactive placeholders and calls the full Insert.
            return Insert(nPatientId, dtEntryDate, strAllergy, strDrugClass, strReaction, bActive, strSeverity, strComments, bMedication, nCompositeAllergyID, strLexiId, 
                false, 0, new DateTime(1900, 1, 1), 0, "", "", strDrugDBTypeId);

        }

        /// <summary>
        /// Insert (Needed for EHR API)
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="dtEntryDate"></param>
        /// <param name="strAllergy"></param>
        /// <param name="strDrugClass"></param>
        /// <param name="strReaction"></param>
        /// <param name="bActive"></param>
        /// <param name="strSeverity"></param>
        /// <param name="strComments"></param>
        /// <param name="bMedication"></param>
        /// <param name="nCompositeAllergyID"></param>
        /// <param name="strLexiId"></param>
        /// <param name="strDrugDBTypeId"></param>
        public int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId,
                            bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus, string strDrugDBTypeId)
        {
            // Every Insert overload ends here. The row is stamped with the logged-in user as
            // UserID and starts with DeletedUserId at its column default.
            string strSql = "INSERT INTO ClinicalAllergies (PatientId, EntryDate, Allergy, DrugClass, Reaction, UserID, Active, Severity, Comments, Medication, CompositeAllergyID, LexiId, DrugDBTypeId) VALUES (?patientid, ?entrydate,?allergy,?drugclass,?reaction,?userid,?active, ?Severity, ?comments, ?medication, ?CompositeAllergyID, ?LexiId, ?DrugDBTypeId)";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("?patientid", nPatientId);
            pars.Add("?entrydate", dtEntryDate);
            pars.Add("?allergy", strAllergy);
            pars.Add("?drugclass", strDrugClass);
            pars.Add("?reaction", strReaction);
            pars.Add("?userid", Client.LoggedUserId);
            pars.Add("?active", bActive);
            pars.Add("?Severity", strSeverity);
            pars.Add("?comments", strComments);
            pars.Add("?medication", bMedication);
            pars.Add("?CompositeAllergyID", nCompositeAllergyID);
            pars.Add("?LexiId", strLexiId);
            pars.Add("?DrugDBTypeId", strDrugDBTypeId);
            // The value returned by Client.Execute is used as the new row's id for the audit
            // entry, the reminder and the return value.
            int nCAllergyID = Client.Execute(strSql, pars);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, (int)Actions.ActionAdd);
            // Runs after the insert, so the new row can become the most recent record. A new "Up
            // to date" row becomes active, and a new regular allergy deactivates the older "Up to
            // date" row.
            UpdateUpToDateActive(nPatientId);

            // Handle any Clinical Reminder associated with this allergy
            if (bClinicalReminderChanged)
            {
                Client.PatientClinicalReminders.SaveClinicalReminder(nPatientId, (int)Tables.TableClinicalAllergies, nCAllergyID, nPatientClinicalReminderId, dateClinicalReminderDueDate, nClinicalReminderUserId, strClinicalReminderSummary, strStatus);
            }

            // Only a real allergy turns off a marker. A medication entry deactivates NKDA, and any
            // other entry deactivates NNMA. For example, inserting "Penicillin" with bMedication
            // true sets NKDA rows inactive. The comparison is case-sensitive and matches the exact
            // strings the marker inserts use.
            if (strAllergy != "No Non-Medication Allergies (NNMA)" && strAllergy != "No Known Drug Allergies (NKDA)" && strAllergy != "Up to date")
            {
                if (bMedication)
                {
                    UpdateNoneIndicatedActive(nPatientId, false, "No Known Drug Allergies (NKDA)");
                }
                else
                {
                    UpdateNoneIndicatedActive(nPatientId, false, "No Non-Medication Allergies (NNMA)");
                }
            }
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
            return nCAllergyID;
        }

        /// <summary>
        /// Update (Needed for EHR API)
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nCAllergyID"></param>
        /// <param name="strAllergy"></param>
        /// <param name="strDrugClass"></param>
        /// <param name="bActive"></param>
        /// <param name="strSeverity"></param>
        /// <param name="strComments"></param>
        /// <param name="bMedication"></param>
        /// <param name="nCompositeAllergyID"></param>
        /// <param name="strLexiId"></param>
        public void UpdateInfo(int nPatientId, int nCAllergyID, string strAllergy, string strDrugClass, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId)
        {
            // Overload without DrugDBTypeId. Calling it writes an empty string into the
            // DrugDBTypeID column, replacing any stored value.
            UpdateInfo(nPatientId, nCAllergyID, strAllergy, strDrugClass, bActive, strSeverity, strComments, bMedication, nCompositeAllergyID, strLexiId, "");
        }
    }

    #endregion
}
