/*
 * Stores and reads the procedure lines of a patient charge, including code, four modifiers,
 * description, diagnosis, units, price and co-pay flag. Lines can be read as a display-ready
 * DataSet joined to the parent charge, as raw rows, as one row, or as a single diagnosis value.
 * Lines can be written individually, copied in bulk from a precertification, updated, re-pointed
 * to another diagnosis, or deleted. Each method runs one parameterised statement through the
 * shared Client, with no state kept in the object.
 */
namespace JaltaLio.DataAccess.Database {
    using JaltaLio.DataAccess;
    using JaltaLio.DataAccess.Database.Common;
    using System.Collections.Generic;
    using System.Data;
    
    
    /// <summary>
    /// Procedure lines are always addressed by PatientChargeProcedureId, except in the per-charge
    /// reads and the two insert methods, which use PatientChargeId.
    /// </summary>
    public class PatientChargeProcedures : DataAccessObject, IPatientChargeProcedures {
        
        /// <summary>
        /// Builds list-view rows for one charge, ordered by procedure id. The INNER JOIN drops
        /// procedure lines whose parent charge row is missing. Each row repeats the parent charge's
        /// eight diagnosis codes next to the line's own Diagnosis value.
        /// </summary>
        public System.Data.DataSet GetByPatientChargeIdForListView(int nPatientChargeId) {
			// Modifiers are joined with single spaces, so modifier1 '25' with three empty ones
			// gives '25' followed by three spaces. MySQL CONCAT returns NULL if any modifier is
			// NULL. The diagnosiscodes column is always ''. The total is units × price, for
			// example 2 × 45.5 = 91. The iscopay column shows 'yes' or 'no'.
			string sql = @" 
                            SELECT 
                                pcp.patientchargeprocedureid, 
                                pcp.proccode, 
                                CONCAT(pcp.modifier1, ' ', pcp.modifier2, ' ', pcp.modifier3, ' ', pcp.modifier4) AS modifiers,
                                pcp.description, 
                                '' AS diagnosiscodes,
                                pcp.units, 
                                pcp.price,
                                (pcp.units * pcp.price) AS total,
                                IF(pcp.iscopay,'yes','no') AS iscopay,
                                pcp.diagnosis,
                                pc.diagcode1, pc.diagcode2, pc.diagcode3, pc.diagcode4, pc.diagcode5, pc.diagcode6, pc.diagcode7, pc.diagcode8 
                            FROM PatientChargeProcedures AS pcp 
                                INNER JOIN PatientCharges AS pc ON(pc.PatientChargeId = pcp.PatientChargeId) 
                            WHERE pcp.PatientChargeId = ?PatientChargeId 
                            ORDER BY pcp.PatientChargeProcedureId;";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?PatientChargeId", nPatientChargeId }
            };
			System.Data.DataSet ds = Client.GetDataSet(sql, dict);
			return ds;
		}
        
        /// <summary>
        /// Returns every column of the charge's procedure lines in procedure-id order, with no
        /// join, so lines are returned even without a parent charge row.
        /// </summary>
        public System.Data.DataSet GetByPatientChargeId(int nPatientChargeId) {
			string sql = @"SELECT * FROM PatientChargeProcedures WHERE PatientChargeId = ?patientchargeid ORDER BY PatientChargeProcedureId;";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?patientchargeid", nPatientChargeId }
            };
			System.Data.DataSet ds = Client.GetDataSet(sql, dict);
			return ds;
		}
        
        /// <summary>
        /// Writes one line with all thirteen values, including PlaceOfServiceId, which Update never
        /// changes. The return value is whatever Client.Execute reports.
        /// </summary>
        public int Insert(int nPatientChargeId, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nDiagCode, double dUnits, double dPrice, bool bIsCopay, string strShortDescription, int nPlaceOfServiceId) {
			string sql = @"INSERT INTO PatientChargeProcedures (PatientChargeId, ProcCode, Description, Modifier1, Modifier2, Modifier3, Modifier4, Diagnosis, units, Price, isCopay, ShortDescription, PlaceOfServiceId) VALUES (?patientchargeid,?proccode,?description,?modifier1,?modifier2,?modifier3,?modifier4,?diagnosis,?units,?price,?isCopay, ?ShortDescription, ?PlaceOfServiceId)";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?patientchargeid", nPatientChargeId },
                { "?proccode", strProcCode },
                { "?description", strDescription },
                { "?modifier1", strModifier1 },
                { "?modifier2", strModifier2 },
                { "?modifier3", strModifier3 },
                { "?modifier4", strModifier4 },
                { "?diagnosis", nDiagCode },
                { "?units", dUnits },
                { "?price", dPrice },
                { "?isCopay", bIsCopay },
                { "?ShortDescription", strShortDescription },
                { "?PlaceOfServiceId", nPlaceOfServiceId }
            };
			return Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// Copies every procedure of the precertification onto the charge in one INSERT ... SELECT.
        /// Price, isCopay and PlaceOfServiceId are not supplied, so they take the column defaults.
        /// A precertification with no procedures inserts nothing.
        /// </summary>
        public int InsertFromPreCertification(int nPatientChargeId, int nPatientPrecertificationId) {
			string sql = @"                
                    INSERT INTO PatientChargeProcedures (
                        PatientChargeId, 
                        ProcCode, 
                        Description, 
                        Modifier1, 
                        Modifier2, 
                        Modifier3, 
                        Modifier4, 
                        Diagnosis,
                        units,
                        ShortDescription) 
                    SELECT 
                        ?nPatientChargeID,
                        patientprecertificationprocedures.proccode,
                        patientprecertificationprocedures.Description,
                        patientprecertificationprocedures.Modifier1,
                        patientprecertificationprocedures.Modifier2,
                        patientprecertificationprocedures.Modifier3,
                        patientprecertificationprocedures.Modifier4,
                        patientprecertificationprocedures.diagnosis, 
                        patientprecertificationprocedures.Units, 
                        patientprecertificationprocedures.ShortDescription 
                    FROM patientprecertificationprocedures 
                        WHERE patientprecertificationprocedures.patientprecertificationid = ?nPatientPrecertificationId";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?nPatientChargeID", nPatientChargeId },
                { "?nPatientPrecertificationId", nPatientPrecertificationId }
            };
			return Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// The row is found by procedure id alone. nPatientChargeId is not part of the statement,
        /// so a line cannot be moved to another charge here. PlaceOfServiceId keeps its stored
        /// value.
        /// </summary>
        public void Update(int nPatientChargeId, int nPatientChargeProcedureId, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nDiagCode, double dUnits, double dPrice, bool bIsCopay, string strShortDescription) {
			string sql = @"UPDATE PatientChargeProcedures SET ProcCode=?proccode, Description=?description, Modifier1=?modifier1, Modifier2=?modifier2, Modifier3=?modifier3, Modifier4=?modifier4, Diagnosis=?diagnosis, units=?units, Price=?price, isCopay=?isCopay, ShortDescription = ?ShortDescription WHERE PatientChargeProcedureId=?patientchargeprocedureid";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?proccode", strProcCode },
                { "?description", strDescription },
                { "?modifier1", strModifier1 },
                { "?modifier2", strModifier2 },
                { "?modifier3", strModifier3 },
                { "?modifier4", strModifier4 },
                { "?diagnosis", nDiagCode },
                { "?units", dUnits },
                { "?price", dPrice },
                { "?isCopay", bIsCopay },
                { "?ShortDescription", strShortDescription },
                { "?patientchargeprocedureid", nPatientChargeProcedureId }
            };
			Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// Changes only the Diagnosis column, leaving every other value of the line as it was.
        /// </summary>
        public void UpdateDiagnosis(int nPatientChargeProcedureId, int nDiagCode) {
			string sql = @"UPDATE PatientChargeProcedures SET Diagnosis = ?diagnosis WHERE PatientChargeProcedureId = ?patientchargeprocedureid;";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?diagnosis", nDiagCode },
                { "?patientchargeprocedureid", nPatientChargeProcedureId }
            };
			Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// Returns the single row Client.GetDataRow yields for this id.
        /// </summary>
        public DataRow GetById(int nPatientChargeProcedureId) {
			string sql = @"SELECT * FROM PatientChargeProcedures WHERE PatientChargeProcedureId = ?patientchargeprocedureid";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?patientchargeprocedureid", nPatientChargeProcedureId }
            };
			return Client.GetDataRow(sql, dict);
		}
        
        /// <summary>
        /// Reads just the Diagnosis value of one line as an int through Client.GetValue.
        /// </summary>
        public int GetDiagnosisById(int nPatientChargeProcedureId) {
			string sql = @"SELECT Diagnosis FROM PatientChargeProcedures WHERE PatientChargeProcedureId = ?patientchargeprocedureid";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?patientchargeprocedureid", nPatientChargeProcedureId }
            };
			return Client.GetValue<int>(sql, dict);
		}
        
        /// <summary>
        /// Removes one procedure line by id. Other rows of the charge are left in place.
        /// </summary>
        public void Delete(int nPatientChargeProcedureId) {
			string sql = @"DELETE FROM PatientChargeProcedures WHERE PatientChargeProcedureId = ?patientchargeprocedureid;";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?patientchargeprocedureid", nPatientChargeProcedureId }
            };
			Client.Execute(sql, dict);
		}
    }
}
