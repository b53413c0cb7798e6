/*
 * Reads and replaces the diagnosis codes attached to clinical procedures, each row holding a
 * procedure id, a code, an ICD version number and a description. Both public Insert overloads
 * first delete every code row of the procedure, then trim and clean each incoming code and
 * description and pass it to a private Insert that writes one row. The query methods read this
 * table alone or LEFT JOINed to ClinicalProcedures, filtered by patient and a whole-day date
 * window, skipping procedures whose DeletedUserId is not 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalProceduresICD9cm_codes : DataAccessObject, IClinicalProceduresICD9cm_codes, IDataAccessObject
    {
        /// <summary>
        /// Returns every code row of one procedure, with no date or deletion filter.
        /// </summary>
        public DataSet Get(int nCProcedureId)
        {
            string strSql = "SELECT * FROM ClinicalProceduresIcd9cm_Codes WHERE CProcedureId = ?CProcedureId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {{"?CProcedureId", nCProcedureId}};

            return Client.GetDataSet(strSql, parameters);
        }
        
        /// <summary>
        /// Returns distinct code, description and version triples over a patient's procedures in a
        /// date range; procedures without codes add nothing, because the IS NOT NULL test drops the
        /// null columns the LEFT JOIN gives them.
        /// </summary>
        public DataSet GetFromClinicalProcedures(int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            string strSql = @"SELECT 
                            DISTINCT clinicalproceduresicd9cm_codes.icd9cm_code, 
                            clinicalproceduresicd9cm_codes.description, 
                            clinicalproceduresicd9cm_codes.diagCodeIcdVersion 
                        FROM ClinicalProcedures 
                        LEFT JOIN clinicalproceduresicd9cm_codes ON ClinicalProcedures.cprocedureid  = clinicalproceduresicd9cm_codes.cprocedureid 
                        WHERE ClinicalProcedures.PatientId = ?patientid 
                            AND ClinicalProcedures.EntryDate >= ?datestart 
                            AND ClinicalProcedures.EntryDate < ?dateend 
                            AND ClinicalProcedures.DeletedUserId = 0 
                            AND clinicalproceduresicd9cm_codes.icd9cm_code IS NOT NULL";

            // Both bounds are cut to midnight and the end moved one day on, so a start and end on
            // the same day select entries from that midnight up to, but not including, the next.
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?patientid", nPatientId},
                {"?datestart", dtStart.Date},
                {"?dateend", dtEnd.Date.AddDays(1)}
            };

            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Returns one procedure's code rows plus its proccode only if it also belongs to the
        /// patient, has that proccode, is not deleted and was entered on dtChargeDate's calendar
        /// day; any mismatch gives an empty result.
        /// </summary>
        public DataSet GetForProcedure(int nPatientId, DateTime dtChargeDate, string strprocCode, int ncProcedureId)
        {
            string strSql = $@"SELECT clinicalproceduresicd9cm_codes.*, ClinicalProcedures.proccode
                                        FROM ClinicalProcedures
                                            LEFT JOIN clinicalproceduresicd9cm_codes ON ClinicalProcedures.cprocedureid  = clinicalproceduresicd9cm_codes.cprocedureid
                                        WHERE ClinicalProcedures.PatientId=?patientid
                                            AND ClinicalProcedures.EntryDate>=?datestart
                                            AND ClinicalProcedures.EntryDate<?dateend
                                            AND ClinicalProcedures.Proccode = ?proccode
                                            AND ClinicalProcedures.DeletedUserId = 0  
                                            AND ClinicalProcedures.cprocedureid = ?cprocedureid
                                            AND clinicalproceduresicd9cm_codes.cprocedureid IS NOT NULL
                                            AND clinicalproceduresicd9cm_codes.icd9cm_code IS NOT NULL                                          
                                            ORDER BY cprocedureid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?patientid", nPatientId},
                {"?datestart", dtChargeDate.Date},
                {"?dateend", dtChargeDate.Date.AddDays(1)},
                {"?proccode", strprocCode},
                {"?cprocedureid", ncProcedureId}
            };

            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Each inner array holds the code at index 0, the description at 1 and an int-parsable
        /// version at 2; a shorter array or null entry throws partway, after the delete and earlier
        /// inserts have run.
        /// </summary>
        public void Insert(int nCProcedureId, string[][] lstDiagCodes)
        {
            // Deleting first makes the call a full replacement: an empty array leaves the
            // procedure with no codes, and repeating a call does not double rows.
            Client.ClinicalProceduresICD9cm_codes.Delete(nCProcedureId);

            string strDiagCode = "";
            int nVersion = 0;
            string strDescription = "";
            for (int i = 0; i < lstDiagCodes.Length; i++)
            {
                strDiagCode = lstDiagCodes[i][0].Trim();
                nVersion = Convert.ToInt32(lstDiagCodes[i][2]);
                // Doubled single quotes and double quotes are removed and each backslash is
                // doubled, so a\b"c is stored as a\\bc.
                strDescription = lstDiagCodes[i][1].Trim().Replace("''", "").Replace("\"", "").Replace("\\", "\\\\");
                Insert(nCProcedureId, strDiagCode, nVersion, strDescription);
            }
        }

        /// <summary>
        /// Same replace-all behaviour, reading each row's Code, Description and Version columns.
        /// </summary>
        public void Insert(int nCProcedureId, DataTable dtDiagnoses)
        {
            Client.ClinicalProceduresICD9cm_codes.Delete(nCProcedureId);
            string strDiagCode;
            int nVersion;
            string strDescription;

            foreach (DataRow dr in dtDiagnoses.Rows)
            {
                strDiagCode = Convert.ToString(dr["Code"]).Trim();
                nVersion = Convert.ToInt32(dr["Version"]);
                strDescription = Convert.ToString(dr["Description"]).Trim().Replace("''", "").Replace("\"", "").Replace("\\", "\\\\");
                Insert(nCProcedureId, strDiagCode, nVersion, strDescription);
            }
        }


        /// <summary>
        /// Only the public overloads clean values; this writes them as received.
        /// </summary>
        private void Insert(int nCProcedureId, string strDiagCode, int nVersion, string strDescription)
        {
            string strSql = @"INSERT INTO clinicalproceduresicd9cm_codes (cprocedureid, icd9cm_code, diagCodeIcdVersion, Description) VALUES (?cprocedureid, ?icd9cm_code, ?diagCodeIcdVersion, ?Description);";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {"?cprocedureid", nCProcedureId },
                {"?icd9cm_code", strDiagCode },
                {"?diagCodeIcdVersion", nVersion },
                {"?Description", strDescription }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Removes rows outright rather than setting DeletedUserId.
        /// </summary>
        public void Delete(int nCProcedureId)
        {
            string strSql = "DELETE FROM clinicalproceduresicd9cm_codes WHERE cprocedureid = ?clinicalproc;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?clinicalproc", nCProcedureId } };
            Client.Execute(strSql, parameters);
        }
    }
}
