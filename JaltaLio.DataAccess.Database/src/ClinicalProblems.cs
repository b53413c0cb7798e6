/*
 * Reads and writes a patient's clinical problem records in the ClinicalProblems table, mostly
 * joined to the Problems lookup table for the problem name, and sends every statement through the
 * inherited Client with named parameters held in a dictionary. The list, menu, combo box and bill
 * queries hide rows whose DeletedUserId is not 0. Several of them also add placeholder rows, which
 * have ProblemId 0 and the comment "none indicated" and are shown as "None Indicated". Insert,
 * Update, UpdateInjuryDate, Delete and Disable run their statement first and then write a
 * ClinicalAuditTrail entry. ExternalId is shared state: UpdateSync sets it to -1 on the newest
 * active row of each problem, while Update on an inactive row, Disable, and a sync that finds no
 * active rows reset it to 0.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Holds no fields of its own. Each method builds one SQL text, fills a dictionary whose keys
    /// must match the ?names used in that text, and hands both to Client.
    /// </summary>
    public class ClinicalProblems : DataAccessObject, IClinicalProblems
    {
        /// <summary>
        /// Returns the patient's problem list in two parts joined with UNION ALL. TableType 1 rows
        /// are real problems that have a Problems match and a ProblemId above 0. TableType 2 rows
        /// are "none indicated" placeholders whose detail columns are blanked. EndDate and
        /// InjuryDate with a year of 1901 or earlier are treated as unset and come back as empty
        /// strings; later years come back as month/day/year text.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // The outer ORDER BY sorts the 'yes'/'no' text, so DESC puts active rows first.
            // DATE(EntryDate) drops the time part, so two entries on the same day fall back to
            // problem name and then to the higher CProblemId. Example: active "Back pain" id 7 and
            // active "Asthma" id 9, entered on the same day, come out Asthma first, then Back
            // pain.
            string strSql = @"SELECT * FROM (
		                                    SELECT
			                                    ClinicalProblems.CProblemId,
                                                ClinicalProblems.EntryDate,
                                                IF(YEAR(ClinicalProblems.EndDate) > 1901, DATE_FORMAT(ClinicalProblems.EndDate,'%m/%d/%Y'), '') AS EndDate,
                                                Problems.Problem,
			                                    ClinicalProblems.Comments,
                                                IF(ClinicalProblems.ActiveProblem = 1, 'yes', 'no') AS ActiveProblem,
                                                IF(YEAR(ClinicalProblems.InjuryDate) > 1901, DATE_FORMAT(ClinicalProblems.InjuryDate,'%m/%d/%Y'), '') AS InjuryDate,
                                                ClinicalProblems.ClaimNumber,
			                                    ClinicalProblems.ClaimDescription,
			                                    1 AS TableType
		                                    FROM ClinicalProblems, Problems
		                                    WHERE ClinicalProblems.PatientId=?nPatientId
			                                    AND ClinicalProblems.DeletedUserId=0
			                                    AND ClinicalProblems.ProblemId > 0
			                                    AND Problems.ProblemId=ClinicalProblems.ProblemId
	                                    UNION all
		                                    SELECT
			                                    ClinicalProblems.CProblemId,
                                                ClinicalProblems.EntryDate,
                                                '' AS EndDate,
			                                    'None Indicated' As Problem,
                                                '' As Comments,
                                                IF(ClinicalProblems.ActiveProblem = 1, 'yes', 'no') AS ActiveProblem,
                                                '' as InjuryDate,
                                                '' as ClaimNumber,
                                                '' as ClaimDescription,
			                                    2 AS TableType
		                                    FROM ClinicalProblems
		                                    WHERE ClinicalProblems.PatientId=?nPatientId
			                                    AND LOWER(ClinicalProblems.Comments) = 'none indicated'
			                                    AND ClinicalProblems.DeletedUserId = 0
			                                    AND ClinicalProblems.ProblemId = 0
			                                    AND YEAR(ClinicalProblems.EntryDate) > 1900
                                      ) As ClinicalProblems
                       ORDER BY ActiveProblem DESC, DATE(EntryDate) DESC, Problem, CProblemId DESC;";

            // Both union branches use ?nPatientId, so this single entry fills both occurrences.
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(strSql, dicParams);
        }

        /// <summary>
        /// Lists a patient's non-deleted problems relative to one bill. With bAssigned true it
        /// returns only problems linked to nPatientBillId through PatientBillProblems; with false
        /// it returns only those not linked to it. Rows are ordered newest EntryDate first, then by
        /// problem name.
        /// </summary>
        public DataSet GetByPatientBillForListView(int nPatientId, int nPatientBillId, bool bAssigned)
        {
            // The text ends in a space so that the appended AND clause joins as valid SQL. The
            // appended clauses end in a space for the same reason, so ORDER BY can follow them.
            string strSql = @"SELECT ClinicalProblems.CProblemId,
                                   ClinicalProblems.EntryDate,
                                   IF(YEAR(ClinicalProblems.EndDate) > 1901, DATE_FORMAT(ClinicalProblems.EndDate,'%m/%d/%Y'), '') AS EndDate,
                                   Problems.Problem,
                                   ClinicalProblems.Comments,
                                   IF(ClinicalProblems.ActiveProblem = 1, 'yes', 'no') AS ActiveProblem,
                                   IF(YEAR(ClinicalProblems.InjuryDate) > 1901, DATE_FORMAT(ClinicalProblems.InjuryDate,'%m/%d/%Y'), '') AS InjuryDate,
                                   ClinicalProblems.ClaimNumber,
                                   ClinicalProblems.ClaimDescription
                        FROM ClinicalProblems, Problems 
                        WHERE ClinicalProblems.PatientId=?patientid 
                        AND ClinicalProblems.DeletedUserId=0 
                        AND Problems.ProblemId=ClinicalProblems.ProblemId ";

            // Both branches reference ?patientbillid, so the dictionary below supplies it
            // whichever clause is chosen.
            if (bAssigned)
            {
                strSql += "AND CProblemId IN (SELECT ClinicalProblemId FROM PatientBillProblems WHERE PatientBillId=?patientbillid) ";
            }
            else
            {
                strSql += "AND CProblemId NOT IN (SELECT ClinicalProblemId FROM PatientBillProblems WHERE PatientBillId=?patientbillid) ";
            }


            strSql += "ORDER BY ClinicalProblems.EntryDate Desc, Problems.Problem";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId},
                {"?patientbillid", nPatientBillId}
            };

            return Client.GetDataSet(strSql, dicParams);
        }

        /// <summary>
        /// Builds menu entries whose text is the formatted entry date, a dash and the problem name,
        /// such as "MM/DD/YYYY - Asthma". Plain UNION drops rows that are identical in all three
        /// columns, unlike the UNION ALL used by GetByPatientForListView. The first branch here
        /// does not require ProblemId above 0. Rows are sorted on the full EntryDate, time
        /// included, newest first.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string strSql = @"SELECT CProblemId, 
                                 CONCAT(DATE_FORMAT(EntryDate,'%m/%d/%Y'), ' - ', Problem) AS Problem 
                                FROM
                                (  SELECT 
                                        CAST(ClinicalProblems.CProblemId AS SIGNED) as CProblemId, 
                                        ClinicalProblems.EntryDate, 
                                        Problems.Problem
                                    FROM
                                        ClinicalProblems, Problems
                                    WHERE
                                        ClinicalProblems.PatientId = ?nPatientId
                                        AND ClinicalProblems.DeletedUserId = 0
                                        AND Problems.ProblemId = ClinicalProblems.ProblemId
                                    UNION
                                    SELECT
                                        ClinicalProblems.CProblemId,
	                                    ClinicalProblems.EntryDate, 
	                                    'None Indicated' As Problem
                                    FROM
                                        ClinicalProblems
                                    WHERE 
                                        ClinicalProblems.PatientId = ?nPatientId 
                                        AND LOWER(ClinicalProblems.Comments) = 'none indicated'
	                                    AND ClinicalProblems.DeletedUserId = 0 
                                        AND ClinicalProblems.ProblemId = 0
                                        AND YEAR(ClinicalProblems.EntryDate) > 1900
                                ) AS ClinicalProblems
                                ORDER BY EntryDate DESC, Problem";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(strSql, dicParams);
        }

        /// <summary>
        /// Returns CProblemId plus a label of date and problem name. The label gets " - Claim #"
        /// and the claim number appended only when ClaimNumber has a length above 0. In MySQL,
        /// LENGTH(NULL) is NULL, which IF treats as false, so a NULL claim number also gets no
        /// suffix. Only rows with a matching Problems row appear, and there is no placeholder
        /// branch.
        /// </summary>
        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            string strSql = @"SELECT ClinicalProblems.CProblemId,
                                   IF(LENGTH(ClaimNumber) > 0
                                    , CONCAT(DATE_FORMAT(ClinicalProblems.EntryDate,'%m/%d/%Y'), ' - ', Problems.Problem, ' - Claim #', ClaimNumber )
                                    , CONCAT(DATE_FORMAT(ClinicalProblems.EntryDate,'%m/%d/%Y'), ' - ', Problems.Problem )
                                    ) AS Problem
                        FROM ClinicalProblems, Problems 
                        WHERE ClinicalProblems.PatientId=?nPatientId 
                            AND ClinicalProblems.DeletedUserId=0 
                        AND Problems.ProblemId=ClinicalProblems.ProblemId 
                        ORDER BY ClinicalProblems.EntryDate Desc, Problems.Problem";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(strSql, dicParams);
        }

        /// <summary>
        /// Returns raw columns, including ProblemId and ExternalId, which UpdateSync reads. It
        /// leaves out rows whose comment is "none indicated" in any letter case and problems whose
        /// Problems.Disabled is not 0. A NULL Comments makes the != test NULL rather than true, so
        /// such rows are left out as well.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bIncludeNoActiveProblems)
        {
            string strSql = @"SELECT 
                        ClinicalProblems.CProblemId,
	                    ClinicalProblems.EntryDate,
                        ClinicalProblems.ProblemId,
	                    Problems.Problem,
	                    ClinicalProblems.Comments,
	                    ClinicalProblems.ActiveProblem,
	                    ClinicalProblems.InjuryDate,
	                    ClinicalProblems.ClaimNumber,
	                    ClinicalProblems.ClaimDescription,
	                    ClinicalProblems.EndDate,
                        ClinicalProblems.ExternalId
                    FROM
                        ClinicalProblems, Problems
                    WHERE 
                        ClinicalProblems.PatientId = ?nPatientId AND
	                    ClinicalProblems.DeletedUserId = 0 AND
	                    Problems.ProblemId = ClinicalProblems.ProblemId AND
                        (LOWER(ClinicalProblems.Comments)!='none indicated') AND 
                        Problems.Disabled = 0 ";

            // With the flag false, only rows with ActiveProblem = 1 remain; UpdateSync calls it
            // this way.
            if (!bIncludeNoActiveProblems)
            {
                strSql += " AND ClinicalProblems.ActiveProblem = 1 ";
            }

            // Sorting by name, then newest EntryDate, then highest CProblemId means the first row
            // met for each problem is its latest entry, which is the row UpdateSync acts on.
            strSql += "ORDER BY Problems.Problem, ClinicalProblems.EntryDate DESC, ClinicalProblems.CProblemId DESC";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(strSql, dicParams);
        }

        /// <summary>
        /// Selects the patient's non-deleted problems linked to the bill through
        /// PatientBillProblems, oldest entry first, with the lower CProblemId breaking ties.
        /// Problems.Problem is placed before ClinicalProblems.*, and the result is read through
        /// Client.GetDataRow as a single DataRow.
        /// </summary>
        public DataRow GetByPatientBillId(int nPatientId, int nPatientBillId)
        {
            string strSql = @"SELECT Problems.Problem, ClinicalProblems.* FROM ClinicalProblems, Problems WHERE ClinicalProblems.PatientId=?patientid AND ClinicalProblems.DeletedUserId=0 AND Problems.ProblemId=ClinicalProblems.ProblemId AND CProblemId IN (SELECT ClinicalProblemId FROM PatientBillProblems WHERE PatientBillId=?patientbillid) ORDER BY ClinicalProblems.EntryDate ASC, ClinicalProblems.CProblemId ASC";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId},
                {"?patientbillid", nPatientBillId}
            };

            return Client.GetDataRow(strSql, dicParams);
        }

        /// <summary>
        /// In a UNION, the column names come from the first SELECT, so the placeholder branch's
        /// unnamed values land by position: the first 0 becomes ActiveProblem, the second 0 becomes
        /// ClaimNumber and '' becomes ClaimDescription. Unlike the list view, dates stay raw and
        /// ActiveProblem stays numeric. Rows are ordered newest EntryDate first, and
        /// GetIdByPatientId relies on that order.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            string strSql = @"SELECT * FROM (
                                        SELECT 
                                            ClinicalProblems.CProblemId, 
	                                        ClinicalProblems.EntryDate, 
	                                        Problems.Problem, 
	                                        ClinicalProblems.Comments, 
	                                        ClinicalProblems.ActiveProblem, 
	                                        ClinicalProblems.InjuryDate, 
	                                        ClinicalProblems.ClaimNumber, 
	                                        ClinicalProblems.ClaimDescription, 
	                                        ClinicalProblems.EndDate,
                                            1 AS TableType 
                                        FROM ClinicalProblems, Problems 
                                        WHERE ClinicalProblems.PatientId= ?nPatientId 
	                                        AND ClinicalProblems.DeletedUserId=0 
                                            AND ClinicalProblems.ProblemId > 0
	                                        AND Problems.ProblemId=ClinicalProblems.ProblemId 
                                        UNION
                                        SELECT
                                            ClinicalProblems.CProblemId,
	                                        ClinicalProblems.EntryDate, 
	                                        'None Indicated' As Problem, 
	                                        '' As Comments, 
	                                        0, 
	                                        ClinicalProblems.InjuryDate, 
	                                        0, 
	                                        '', 
	                                        ClinicalProblems.EndDate,
                                            2 AS TableType 
                                        FROM ClinicalProblems
                                        WHERE ClinicalProblems.PatientId= ?nPatientId 
                                            AND LOWER(ClinicalProblems.Comments) = 'none indicated'
	                                        AND ClinicalProblems.DeletedUserId = 0 
                                            AND ClinicalProblems.ProblemId = 0
                                            AND YEAR(ClinicalProblems.EntryDate) > 1900 ) As ClinicalProblems
                                    ORDER BY ClinicalProblems.EntryDate DESC, Problem;";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId}
            };

            return Client.GetDataSet(strSql, dicParams);
        }

        /// <summary>
        /// Reads the whole row by id without testing DeletedUserId, so a soft-deleted row is still
        /// returned.
        /// </summary>
        public DataRow GetById(int nCProblemID)
        {
            string strSql = "SELECT * FROM ClinicalProblems WHERE CProblemId=?cproblemid";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?cproblemid", nCProblemID}
            };

            return Client.GetDataRow(strSql, dicParams);
        }

        /// <summary>
        /// The LEFT JOIN keeps the row even when no Problems row matches, and Problems.Problem is
        /// then NULL. In that case IFNULL falls back to "None Indicated" for a ProblemId 0 row
        /// whose comment is "none indicated" in any case, and to an empty string otherwise. Deleted
        /// rows are not filtered out.
        /// </summary>
        public DataRow GetInfoById(int nCProblemID)
        {
            string strSql = @"SELECT ClinicalProblems.CProblemId, 
                                ClinicalProblems.EntryDate, 
                                IFNULL(Problems.Problem, IF(ClinicalProblems.ProblemId=0 AND LOWER(Comments)='none indicated','None Indicated','')) As Problem,
                                ClinicalProblems.Comments, 
                                ClinicalProblems.ActiveProblem, 
                                ClinicalProblems.InjuryDate, 
                                ClinicalProblems.ClaimNumber, 
                                ClinicalProblems.ClaimDescription, 
                                ClinicalProblems.EndDate 
                            FROM ClinicalProblems
                                LEFT JOIN Problems ON (Problems.ProblemId=ClinicalProblems.ProblemId)
                            WHERE CProblemId=?cproblemid";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?cproblemid", nCProblemID}
            };

            return Client.GetDataRow(strSql, dicParams);
        }

        /// <summary>
        /// Takes the first row of GetByPatientId(int), which is ordered newest EntryDate first, so
        /// the result is the CProblemId of the patient's latest entry, placeholder rows included.
        /// The loop returns on its first pass; 0 comes back when the DataSet is null, has no tables
        /// or has no rows.
        /// </summary>
        public int GetIdByPatientId(int nPatientId)
        {
            DataSet ds = GetByPatientId(nPatientId);

            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    return Convert.ToInt32(dr["CProblemId"]);
                }
            }

            return 0;
        }

        /// <summary>
        /// The stored EntryDate is cut to its day before it is compared with dtEntryDate. Neither
        /// DeletedUserId nor ActiveProblem is checked, so a deleted or inactive row can match.
        /// </summary>
        public int GetIdByProblemIdAndEntryDate(int nPatientId, int nProblemId, DateTime dtEntryDate)
        {
            string strSql = "SELECT CProblemId FROM ClinicalProblems WHERE PatientId = ?PatientId AND ProblemId = ?ProblemId AND DATE(EntryDate) = ?EntryDate";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?PatientId", nPatientId},
                {"?ProblemId", nProblemId},
                {"?EntryDate", dtEntryDate}
            };

            return Client.GetValue<int>(strSql, dicParams);
        }

        #region CLINICAL PROBLEMS

        /// <summary>
        /// Inserts one problem with all its detail dates and measurements. UserID comes from
        /// Client.LoggedUserId, not from the caller. The column list and the VALUES list are
        /// matched by position, so a new column must go in the same place in both lists and needs a
        /// matching dictionary key.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, int nProblemId, string strComments, bool bActiveProblem, DateTime dtInjury,
            string strClaimNumber, string strClaimDescription, int nClinicalProcedureId, DateTime dtEnd, int nInjuryType, int nClinicalDiagnosisId,
            DateTime dtLastWorked, DateTime dtDisabilityStart, DateTime dtDisabilityEnd, DateTime dtAuthreturnToWork, DateTime dtEstimatedDelivery,
            DateTime dtLastMenstrualPeriod, DateTime dtLastTest, DateTime dtLastO2ABG, double dTestResult, double dOxygenFlowRates, DateTime dtAcuteManifestation,
            DateTime dtInitialTreatment, DateTime dtSymptomOnset, DateTime dtLastXRay, DateTime dtAssumedPostOpCare, DateTime dtRelinquishedPostOpCare, int nInjuryStateId, int nInjuryCountryId)
        {
            // Column names such as SymptonOnestDate are the table's own and must stay exactly as
            // written.
            string strSql = @"INSERT INTO ClinicalProblems (PatientId, EntryDate, ProblemId, Comments, ActiveProblem, InjuryDate, 
            ClaimNumber, ClaimDescription, UserID, CProcedureId, EndDate, InjuryType, RelatedCDiagnosisId, 
            LastDateWorked, DisabilityStartDate, DisabilityEndDate, AuthReturnToWorkDate, EstDeliveryDate, 
            LastMenstrualPeriod, LastTestDate, LastO2ABGDate, TestResult, OxygenFlowRates, AcuteManifestationDate, 
            InitialTreatmentDate, SymptonOnestDate, LastXRayDate, AssumedPostOpCare, RelinquishedPostOpCare, InjuryStateId, InjuryCountryId)
        VALUES (?patientid,?entrydt,?problemid,?comments,?activeproblem,?injurydate,?claimnumber,?claimdescription,?userid,
            ?nClinicalProcedureId,?enddate,?injurytype,?relatedcdiagnosisid,?lastdateworked,?disabilitystartdate,?disabilityenddate,?authreturntoworkdate,?estdeliverydate,
            ?lastmenstrualperiod,?lasttestdate,?lasto2abgdate,?testresult,?oxygenflowrates,?acutemanifestationdate,?initialtreatmentdate,?symptononestdate,?lastxraydate,
            ?assumedpostopcare, ?relinquishedpostopcare, ?injurystateid, ?injurycountryid)";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId},
                {"?entrydt", dtEntry},
                {"?problemid", nProblemId},
                {"?comments", strComments},
                {"?activeproblem", bActiveProblem},
                {"?injurydate", dtInjury},
                {"?claimnumber", strClaimNumber},
                {"?claimdescription", strClaimDescription},
                {"?userid", Client.LoggedUserId},
                {"?nClinicalProcedureId", nClinicalProcedureId},
                {"?enddate", dtEnd},
                {"?injurytype", nInjuryType},
                {"?relatedcdiagnosisid", nClinicalDiagnosisId},
                {"?lastdateworked", dtLastWorked},
                {"?disabilitystartdate", dtDisabilityStart},
                {"?disabilityenddate", dtDisabilityEnd},
                {"?authreturntoworkdate", dtAuthreturnToWork},
                {"?estdeliverydate", dtEstimatedDelivery},
                {"?lastmenstrualperiod", dtLastMenstrualPeriod},
                {"?lasttestdate", dtLastTest},
                {"?lasto2abgdate", dtLastO2ABG},
                {"?testresult", dTestResult},
                {"?oxygenflowrates", dOxygenFlowRates},
                {"?acutemanifestationdate", dtAcuteManifestation},
                {"?initialtreatmentdate", dtInitialTreatment},
                {"?symptononestdate", dtSymptomOnset},
                {"?lastxraydate", dtLastXRay},
                {"?assumedpostopcare", dtAssumedPostOpCare},
                {"?relinquishedpostopcare", dtRelinquishedPostOpCare },
                {"?injurystateid", nInjuryStateId},
                {"?injurycountryid", nInjuryCountryId}
            };

            // The value Client.Execute returns is taken as the new CProblemId. It is passed to the
            // audit trail, tagged with no explicit action, and then returned.
            int nCProblemID = Client.Execute(strSql, dicParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProblems, nCProblemID);

            return nCProblemID;
        }

        /// <summary>
        /// Overwrites every editable column of one row, selected by CProblemId. PatientId, UserID
        /// and ExternalId are not in the SET list, and nPatientId is used only for the audit entry.
        /// </summary>
        public void Update(int nPatientId, int nCProblemID, DateTime dtEntry, int nProblemId, string strComments, bool bActiveProblem, DateTime dtInjury,
            string strClaimNumber, string strClaimDescription, int nClinicalProcedureId, DateTime dtEnd, int nInjuryType, int nClinicalDiagnosisId, DateTime dtLastWorked, DateTime dtDisabilityStart,
            DateTime dtDisabilityEnd, DateTime dtAuthreturnToWork, DateTime dtEstimatedDelivery, DateTime dtLastMenstrualPeriod, DateTime dtLastTest, DateTime dtLastO2ABG, double dTestResult,
            double dOxygenFlowRates, DateTime dtAcuteManifestation, DateTime dtInitialTreatment, DateTime dtSymptomOnset, DateTime dtLastXRay, DateTime dtAssumedPostOpCare, DateTime dtRelinquishedPostOpCare, int nInjuryStateId, int nInjuryCountryId)
        {
            string strSql = @"UPDATE ClinicalProblems SET EntryDate=?entrydt, ProblemId=?problemid, Comments=?comments, ActiveProblem=?activeproblem,
                    InjuryDate=?injurydate, ClaimNumber=?claimnumber, ClaimDescription=?claimdescription, CProcedureId=?nClinicalProcedureId, EndDate=?enddate,
                    InjuryType=?injurytype, RelatedCDiagnosisId=?relatedcdiagnosisid, LastDateWorked=?lastdateworked,
                    DisabilityStartDate=?disabilitystartdate, DisabilityEndDate=?disabilityenddate, AuthReturnToWorkDate=?authreturntoworkdate,
                    EstDeliveryDate=?estdeliverydate, LastMenstrualPeriod=?lastmenstrualperiod, LastTestDate=?lasttestdate, LastO2ABGDate=?lasto2abgdate, TestResult=?testresult, OxygenFlowRates=?oxygenflowrates,
                    AcuteManifestationDate=?acutemanifestationdate, InitialTreatmentDate=?initialtreatmentdate, SymptonOnestDate=?symptononestdate,
LastXrayDate=?lastxraydate, AssumedPostOpCare=?assumedpostopcare, RelinquishedPostOpCare=?relinquishedpostopcare, InjuryStateId=?injurystateid, InjuryCountryId=?injurycountryid
WHERE CProblemId=?cproblemid;";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?entrydt", dtEntry},
                {"?problemid", nProblemId},
                {"?comments", strComments},
                {"?activeproblem", bActiveProblem},
                {"?injurydate", dtInjury},
                {"?claimnumber", strClaimNumber},
                {"?claimdescription", strClaimDescription},
                {"?nClinicalProcedureId", nClinicalProcedureId},
                {"?enddate", dtEnd},
                {"?injurytype", nInjuryType},
                {"?relatedcdiagnosisid", nClinicalDiagnosisId},
                {"?lastdateworked", dtLastWorked},
                {"?disabilitystartdate", dtDisabilityStart},
                {"?disabilityenddate", dtDisabilityEnd},
                {"?authreturntoworkdate", dtAuthreturnToWork},
                {"?estdeliverydate", dtEstimatedDelivery},
                {"?lastmenstrualperiod", dtLastMenstrualPeriod},
                {"?lasttestdate", dtLastTest},
                {"?lasto2abgdate", dtLastO2ABG},
                {"?testresult", dTestResult},
                {"?oxygenflowrates", dOxygenFlowRates},
                {"?acutemanifestationdate", dtAcuteManifestation},
                {"?initialtreatmentdate", dtInitialTreatment},
                {"?symptononestdate", dtSymptomOnset},
                {"?lastxraydate", dtLastXRay},
                {"?assumedpostopcare", dtAssumedPostOpCare},
                {"?relinquishedpostopcare", dtRelinquishedPostOpCare},
                {"?injurystateid", nInjuryStateId},
                {"?injurycountryid", nInjuryCountryId},
                {"?cproblemid", nCProblemID}
            };

            Client.Execute(strSql, dicParams);

            // An inactive problem has its ExternalId cleared to 0 after the main update, while an
            // active one keeps its value. UpdateSync reads only active rows, so this 0 stays until
            // the row is active again.
            if (!bActiveProblem)
                UpdateExternalId(nCProblemID, 0);

            // The audit entry is written only after both updates and is tagged as an edit.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProblems, nCProblemID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Among the patient's active rows, this takes the newest entry of each distinct ProblemId
        /// and sets its ExternalId to -1 when it is currently 0. Rows that already carry another
        /// value are left alone. When the patient has no active rows at all, every ClinicalProblems
        /// row of that patient, including deleted ones, is reset to 0.
        /// </summary>
        public void UpdateSync(int nPatientId)
        {
            List<int> proceedIds = new List<int>();
            List<int> cproblemidsToSync = new List<int>();

            DataSet ds = GetByPatientId(nPatientId, false);
            if (ds != null && ds.Tables.Count > 0)
            {
                // Rows arrive sorted by name and then newest first. Example: Asthma rows with id
                // 20 (ExternalId 0) and then id 11 (ExternalId 0) queue only 20, because ProblemId
                // is already in proceedIds when 11 arrives. A problem whose newest row already has
                // a non-zero ExternalId queues nothing, even if older rows hold 0.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int nProblemId = Convert.ToInt32(dr["ProblemId"]);
                    int nCProblemID = Convert.ToInt32(dr["CProblemId"]);
                    // Convert.ToInt32 throws InvalidCastException on DBNull, so ProblemId,
                    // CProblemId and ExternalId must hold values in every returned row.
                    int nExternalId = Convert.ToInt32(dr["ExternalId"]);

                    if (!proceedIds.Contains(nProblemId))
                    {
                        proceedIds.Add(nProblemId);
                        if (nExternalId == 0)
                        {
                            cproblemidsToSync.Add(nCProblemID);
                        }
                    }
                }
            }

            if (cproblemidsToSync.Count > 0)
            {
                // Builds a comma list and then cuts the trailing comma: ids 20 and 35 give
                // "20,35,", and Remove at the last comma leaves "20,35". The Count check above
                // guarantees at least one comma, so LastIndexOf never returns -1 here.
                string strCproblems = "";
                foreach (int nCProblemID in cproblemidsToSync)
                {
                    strCproblems += nCProblemID.ToString() + ",";
                }
                strCproblems = strCproblems.Remove(strCproblems.LastIndexOf(","));

                UpdateExternalIdByIds(strCproblems, -1);
            }

            // This is reached with an empty row set only when no active, non-disabled problem
            // exists. In that case every row of the patient gets ExternalId 0.
            if (ds != null && ds.Tables[0].Rows.Count == 0)
                UpdateExternalIdByPatientId(nPatientId, 0);
        }

        /// <summary>
        /// Sets ExternalId on one row by CProblemId and writes no audit entry.
        /// </summary>
        public void UpdateExternalId(int nCProblemID, int nExternalId)
        {
            string strSql = "UPDATE ClinicalProblems SET ExternalId=?nExternalId WHERE CProblemId=?cproblemid";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?cproblemid", nCProblemID},
                {"?nExternalId", nExternalId}
            };

            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Turns a comma-separated id string into one parameter per id instead of putting the ids
        /// into the SQL text. Example: "20, 35" becomes IN (?cproblemid0,?cproblemid1), with the
        /// values "20" and "35" after Trim, passed as strings. A null input is treated as an empty
        /// string, which Split turns into one empty element, so the IN list always has at least one
        /// parameter.
        /// </summary>
        public void UpdateExternalIdByIds(string strCProblemIDs, int nExternalId)
        {
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nExternalId", nExternalId}
            };

            List<string> lstParamNames = new List<string>();
            string[] arrIds = (strCProblemIDs ?? "").Split(',');
            for (int i = 0; i < arrIds.Length; i++)
            {
                string strParamName = "?cproblemid" + i;
                lstParamNames.Add(strParamName);
                dicParams.Add(strParamName, arrIds[i].Trim());
            }

            // Only the generated parameter names are joined into the SQL text.
            string strSql = "UPDATE ClinicalProblems SET ExternalId=?nExternalId WHERE CProblemId IN (" + string.Join(",", lstParamNames) + ")";

            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Has no DeletedUserId or ActiveProblem filter, so it changes deleted and inactive rows
        /// too, and it writes no audit entry.
        /// </summary>
        public void UpdateExternalIdByPatientId(int nPatientId, int nExternalId)
        {
            string strSql = "UPDATE ClinicalProblems SET ExternalId = ?nExternalId WHERE PatientId =?nPatientId";

            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId},
                {"?nExternalId", nExternalId}
            };

            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Changes only InjuryDate and then records an edit in the audit trail; nPatientId is used
        /// only for that entry.
        /// </summary>
        public void UpdateInjuryDate(int nPatientId, int nCProblemID, DateTime dtInjury)
        {
            string strSql = "UPDATE ClinicalProblems SET InjuryDate=?injurydate WHERE CProblemId=?cproblemid";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?cproblemid", nCProblemID},
                {"?injurydate", dtInjury}
            };

            Client.Execute(strSql, dicParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProblems, nCProblemID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Unlike UpdateInjuryDate, it takes no patient id and writes no audit entry.
        /// </summary>
        public void UpdateEntryDate(int nCProblemID, DateTime dt)
        {
            string strSql = "UPDATE clinicalproblems SET entrydate=?dt WHERE cproblemid=?cproblemid";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?cproblemid", nCProblemID},
                {"?dt", dt}
            };

            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Changes only the patient's placeholder rows (ProblemId 0 with the comment "none
        /// indicated"), which are the rows the TableType 2 branches show. Real problems keep their
        /// ActiveProblem, and deleted placeholders are updated too.
        /// </summary>
        public void UpdateActiveProblemByPatientId(int nPatientId, bool bActive)
        {
            string strSql = "UPDATE clinicalproblems SET ActiveProblem=?bActive WHERE PatientId=?nPatientId AND LOWER(comments)='none indicated' AND problemid=0 ";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?nPatientId", nPatientId},
                {"?bActive", bActive}
            };

            Client.Execute(strSql, dicParams);
        }

        /// <summary>
        /// Performs a soft delete. The row stays in the table, with DeletedUserId set to the logged
        /// user, DeletedDate set to the server time and ActiveProblem cleared. The list, menu,
        /// combo box and bill queries then drop the row because they require DeletedUserId = 0,
        /// while GetById and GetInfoById still find it. ExternalId is left unchanged here, unlike
        /// in Disable.
        /// </summary>
        public void Delete(int nPatientId, int nCProblemID)
        {
            string strSql = "UPDATE ClinicalProblems SET DeletedUserId = ?userid, DeletedDate = NOW(), ActiveProblem = 0 WHERE CProblemId = ?cproblemid";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?userid", Client.LoggedUserId},
                {"?cproblemid", nCProblemID}
            };

            Client.Execute(strSql, dicParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProblems, nCProblemID, (int)Actions.ActionDelete);
        }

        /// <summary>
        /// Ends a problem without deleting it by setting ActiveProblem to 0, ExternalId to 0 and
        /// EndDate to the server's current time, then writes an audit entry tagged as a disable.
        /// The row stays in GetByPatientForListView, now marked 'no' and showing its EndDate as a
        /// date.
        /// </summary>
        public void Disable(int nPatientId, int nCProblemID)
        {
            string strSql = "UPDATE ClinicalProblems SET ActiveProblem=0, ExternalId=0, EndDate=NOW() WHERE CProblemId=?cproblemid";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?cproblemid", nCProblemID}
            };

            Client.Execute(strSql, dicParams);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalProblems, nCProblemID, (int)Actions.ActionDisable);
        }

        #endregion
    }
}
