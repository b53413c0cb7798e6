/*
 * Builds MySQL report queries for clinical quality measures and returns their results as
 * DataTables. For a chosen measure, GetCQMByDatesAndMeasure runs a chain of helper queries. Their
 * GROUP_CONCAT results are comma-separated patient ID lists, which are pasted as text into later
 * IN() clauses. The last lists become correlated 1/0 flag subqueries through
 * GetDenominatorNumeratorQuery, and these are spliced into one per-patient report template.
 * GetCQMMeasures returns one patient's supporting records for the same measures, and the three
 * GetNQF methods count billing and clinical events per patient. Each list-building query goes
 * through GetQueryValueByDates, which widens the session's GROUP_CONCAT limit first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for clinical quality measures (CQM) and related quality reporting measures.
    /// </summary>
    public class CQM : DataAccessObject, ICQM
    {
        /// <summary>
        /// Gets the list of CQM by dates and the selected measure.
        /// </summary>
        /// <param name="dtStart">Start date.</param>
        /// <param name="dtEnd">End date.</param>
        /// <param name="nProviderId">Provider id.</param>
        /// <param name="eMeasure">Measure.</param>
        /// <returns>Returns the list of CQM by dates and the selected measure.</returns>
        public DataTable GetCQMByDatesAndMeasure(DateTime dtStart, DateTime dtEnd, int nProviderId, Measures eMeasure)
        {
            // ***Demographics***
            string strQuery = "", strDenominatorExclusions = "0", strDenominatorExceptions = "0", strDenominator = "0", strNumerator1 = "0", strNumerator2 = "0";
            // Collects the extra WHERE conditions for the chosen measure. It is pasted directly
            // after "pat.DeletedUserId = 0" in the template, so every fragment added to it must
            // begin with AND or the generated SQL breaks. Each case resets it to empty before
            // building its own conditions. The cases put Environment.NewLine between fragments so
            // that each AND starts on its own line of the final text.
            string strWhere = "";
            // Stays empty unless a case sets a HAVING clause. The ?Having token sits after GROUP
            // BY pat.PatientId, so a clause placed here can filter on the computed PatientAge
            // alias, which the WHERE part cannot reference. Cases that need only an age floor use
            // it that way, for example "HAVING PatientAge >= 66", while cases that need an age
            // range test the full age expression in strWhere instead.
            string strHaving = "";

            // Shared per-patient result shape used by every case except PainAssessmentAndFollowUp.
            // The LEFT JOIN to PatientRaces gives one row per race, and GROUP BY pat.PatientId
            // folds these back into one row whose race names are sorted and joined by ", ". The
            // three insurance subqueries each take the first PatientInsurance row by InsuranceType
            // and then EffectiveDt, preferring the linked plan's company and code. The ?-tokens
            // other than ?dtStart are replaced as plain text before execution.
            // {SharedTablesPrefix} is never replaced in this class and reaches the client as
            // written.
            string strCQMQuery = @"SELECT 
                                        pat.PatientId AS PatientId, 
                                        pat.Lastname AS PatientLastname, 
                                        pat.Firstname AS PatientFirstname, 
                                        IFNULL(ppi.MiddleInitial, '') AS PatientMiddleName, 
                                        IFNULL(ppi.PatientNumber, '') AS PatientNumber, 
                                        pat.DOB AS PatientDOB, 
                                        ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) AS PatientAge, 
                                        IFNULL(GROUP_CONCAT(Races.Description ORDER BY Races.Description SEPARATOR ', ' ), '') AS PatientRaces, 
                                        IFNULL(ppi.Ethnicity, '') AS PatientEthnicity, 
                                        CASE ppi.Sex 
                                            WHEN 'F' THEN 'Female' 
                                            WHEN 'M' THEN 'Male' 
                                            ELSE '' 
                                        END AS PatientSex, 

                                        IFNULL(
                                            (
                                                SELECT 
                                                    IFNULL(InsurancePlans.Company, PatientInsurance.Company) AS Company 
                                                FROM 
                                                    PatientInsurance 
                                                    LEFT JOIN InsurancePlans ON (InsurancePlans.InsurancePlanId = PatientInsurance.InsuranceId) 
                                                WHERE 
                                                    PatientId = pat.PatientId 
                                                ORDER BY 
                                                    PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt 
                                                LIMIT 1 
                                            )
                                        , '') AS InsuranceCompanyName, 

                                        IFNULL(
                                            (
                                                SELECT 
                                                    IFNULL(InsurancePlans.Code, PatientInsurance.Code) AS Code 
                                                FROM 
                                                    PatientInsurance 
                                                    LEFT JOIN InsurancePlans ON (InsurancePlans.InsurancePlanId = PatientInsurance.InsuranceId) 
                                                WHERE 
                                                    PatientId = pat.PatientId 
                                                ORDER BY 
                                                    PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt 
                                                LIMIT 1 
                                            )
                                        , '') AS InsuranceCompanyCode, 
                                        
                                        IFNULL(
                                            (
                                                SELECT 
                                                    listinsuranceplanclassifications.Code
                                                FROM 
                                                    PatientInsurance 
                                                    LEFT JOIN InsurancePlans ON (InsurancePlans.InsurancePlanId = PatientInsurance.InsuranceId) 
                                                    LEFT JOIN {SharedTablesPrefix}listinsuranceplanclassifications ON (InsurancePlans.InsurancePlanClassificationId = listinsuranceplanclassifications.InsurancePlanClassificationId) 
                                                WHERE 
                                                    PatientId = pat.PatientId 
                                                ORDER BY 
                                                    PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt 
                                                LIMIT 1 
                                            )
                                        , '') AS InsuranceClassification, 

                                        ?DenominatorExclusions AS DenominatorExclusions, 

                                        ?Denominator AS Denominator, 

                                        ?DenominatorExceptions AS DenominatorExceptions, 

                                        ?Numerator1 AS Numerator, 

                                        ?Numerator2 AS Numerator2 

                                    FROM 
                                        Patients AS pat 
                                        LEFT JOIN PatientPersonalInfo AS ppi ON (ppi.PatientId = pat.PatientId) 
                                        LEFT JOIN PatientRaces ON (PatientRaces.PatientId = Pat.PatientId) 
                                        LEFT JOIN {SharedTablesPrefix}Races ON (Races.RaceId = PatientRaces.RaceId) 
                                    WHERE 
                                        pat.DeletedUserId = 0 
                                        ?Where 
                                    GROUP BY 
                                        pat.PatientId 
                                    ?Having 
                                    ORDER BY 
                                        PatientLastname, PatientFirstname, PatientMiddleName, PatientDOB 
                                    ";
            // Each case follows the same order. It first collects candidate patient IDs with list
            // queries and narrows them into the measure's initial population through ?Where and
            // ?Having. It then derives exclusions or exceptions from that population, then the
            // denominator, then the numerator. Results are kept as SQL fragments in the str* flag
            // variables. These start as the literal "0", so any flag a case never computes comes
            // out as 0 in every row of the final table.
            switch (eMeasure)
            {
                // Initial population: patients with a diagnosis from one value set and a procedure
                // from a group of four value sets in the period, aged 18 to 85 at dtStart.
                // Exclusions come from a further group of diagnosis and procedure value sets, each
                // with its own date rule. The numerator needs the latest blood-pressure reading in
                // the period to be under both limits, plus a qualifying procedure.
                case Measures.CMS_0165_Controlling_High_Blood_Pressure:
                {
                    // Holds whichever helper query is being built. Each helper is run through
                    // GetQueryValueByDates, which returns a single comma-separated ID list, or 0
                    // when nothing matches.
                    string strQueryCondition = "";

                    // Replace never alters strCQMQuery itself, because .NET strings are immutable.
                    // Every substitution below yields a new strQuery, and the template text stays
                    // as declared.
                    strQuery = strCQMQuery;

                    // Reset so this case's conditions start from an empty fragment. strWhere is
                    // declared once for the whole switch.
                    strWhere = "";

                    // Lists patients with a diagnosis from one value set whose entry date is
                    // either on or before six months after dtStart, or inside the period; the
                    // parentheses make the two date tests alternatives. GROUP_CONCAT with DISTINCT
                    // and ORDER BY yields text such as "3, 8, 15". IFNULL turns the no-match NULL
                    // into 0, so the IN() clause built from the result never receives empty text.
                    strQueryCondition = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(ClinDiags.PatientId) ORDER BY ClinDiags.PatientId SEPARATOR ', '), 0) AS PatientsIds
                                            FROM 
                                                ClinicalDiagnoses AS ClinDiags 
                                                INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON (ListUMLSValueSets.Code = ClinDiags.DiagCode AND ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.104.12.1011') 
                                            WHERE 
                                                ClinDiags.DeletedUserId = 0 
                                                AND ( DATE(ClinDiags.EntryDate) <= DATE_ADD(DATE(?dtStart), INTERVAL 6 MONTH) OR DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) )";
                    // Convert.ToString turns the scalar into the ID list text. With no matching
                    // diagnosis the text is "0", which keeps "IN(0)" valid SQL.
                    string strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));
                    // First of two IN() filters. Both are ANDed, so a patient must appear both in
                    // this diagnosis list and in the procedure list built next.
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ")";

                    strQueryCondition = "";

                    // The reset value is overwritten by the next query's result before it is used.
                    strPatientsIds = "0";

                    // Second candidate list: patients with a procedure from any of four value sets
                    // dated within the period. DATE() on both sides compares calendar days, so a
                    // time of day on EntryDate cannot push a same-day entry out of BETWEEN.
                    // BETWEEN includes both ends.
                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                               AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1025' 
                                                                                                                     ) 
                                                                             )
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    // Replaces the reset value. GetQueryValueByDates binds the same date-only
                    // ?dtStart and ?dtEnd values that the main query gets at the end.
                    strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    // Keeps a separator between the first fragment, which has no trailing newline,
                    // and the fragments that follow.
                    strWhere += Environment.NewLine;
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ") " + Environment.NewLine;
                    // Age in whole years at dtStart. The expression takes the year difference and
                    // subtracts 1 when the birthday's MM-DD, the last five characters of DATE(),
                    // sorts after dtStart's MM-DD, meaning the birthday has not come yet that
                    // year. Example: born on 08-15, with a period starting on 01-01 sixty-three
                    // calendar years later, gives 63 - 1 = 62. BETWEEN keeps ages 18 through 85
                    // inclusive. The same expression defines the template's PatientAge column.
                    strWhere += "AND ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) BETWEEN 18 AND 85 " + Environment.NewLine;

                    // ?Where must be replaced before GetPatientsIds runs, because that helper only
                    // fills the flag tokens. The literal token would otherwise reach the server.
                    strQuery = strQuery.Replace("?Where", strWhere);
                    // This measure has no HAVING clause, so the token is simply removed.
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs of the Denominator
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // GetPatientsIds returns an empty string, not "0", when the initial population
                    // is empty. In that case every flag keeps its "0" default. The final query
                    // reuses the same WHERE, so it returns no rows anyway.
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exclusions***
                        string strSQL = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                Patients 
                                                LEFT JOIN ClinicalDiagnoses AS ClinDiag ON (ClinDiag.PatientId = Patients.PatientId AND ClinDiag.DeletedUserId = 0) 
                                                LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinDiag ON (UMLSClinDiag.Code = ClinDiag.DiagCode) 

                                                LEFT JOIN ClinicalProcedures AS ClinProc ON (ClinProc.PatientId = Patients.PatientId AND ClinProc.DeletedUserId = 0) 
                                                LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON (UMLSClinProc.Code = ClinProc.ProcCode) 
                                            WHERE 
                                                Patients.PatientId IN( ?InPatientsIds ) 
                                                AND 
                                                ( 
                                                    ( DATE(ClinDiag.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) AND UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.526.3.378' ) OR 
                                                    ( DATE(ClinDiag.EntryDate) >= DATE(?dtEnd) AND UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.526.3.353' ) OR 
                                                    ( DATE(ClinDiag.EntryDate) >= DATE(?dtEnd) AND UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1002' ) OR 

                                                    ( DATE(ClinProc.EntryDate) <= DATE(?dtEnd) AND UMLSClinProc.UMLSSystemOID IN( '2.16.840.1.113883.3.464.1003.109.12.1011', 
                                                                                                                                  '2.16.840.1.113883.3.464.1003.109.12.1012', 
                                                                                                                                  '2.16.840.1.113883.3.464.1003.109.12.1013', 
                                                                                                                                  '2.16.840.1.113883.3.464.1003.109.12.1014' ) ) 
                                                ) 
                                            ";
                        // Restricts the exclusion search to the initial population. The list is
                        // pasted as text, so it must be the comma-separated integers produced by
                        // GetPatientsIds. An empty string would leave IN() empty, which the check
                        // above prevents.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        // Holds Patients.PatientId values, or "0", from the exclusion query. The
                        // four OR branches each pair value sets with their own date rule: one
                        // diagnosis set inside the period, two diagnosis sets on or after dtEnd,
                        // and four procedure sets on or before dtEnd. The separate LEFT JOINs for
                        // diagnoses and procedures multiply each patient's rows, and DISTINCT
                        // collapses them back to one ID.
                        string strDiagnosisIds = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Turns the exclusion list into a correlated subquery that yields 1 for
                        // rows whose pat.PatientId is in the list and 0 otherwise. The text is
                        // only valid once placed inside the final query, where the alias pat
                        // exists.
                        strDenominatorExclusions = this.GetDenominatorNumeratorQuery(strDiagnosisIds);


                        strSQL = "";
                        // Denominator is the initial population minus the exclusion list. It is
                        // computed in SQL, so the result comes back in the same comma-separated
                        // form as every other list and can be pasted straight into the next IN().
                        strSQL = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                Patients 
                                            WHERE 
                                                Patients.PatientId IN( ?InPatientsIds ) AND 
                                                Patients.PatientId NOT IN( ?DenominatorExcludedPatientsIds )";
                        // ?InPatientsIds and ?DenominatorExcludedPatientsIds share no prefix, so
                        // these two substitutions can run in either order.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        strSQL = strSQL.Replace("?DenominatorExcludedPatientsIds", strDiagnosisIds);
                        // "0" when every initial-population patient was excluded. The check below
                        // uses that value to skip the numerator search.
                        string strPatientIdsDenominatorCalc = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // ***Denominator***
                        strDenominator = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorCalc);

                        // Only look for numerator patients when the denominator list has IDs.
                        // Otherwise Numerator keeps its "0" default.
                        if (strPatientIdsDenominatorCalc != "0")
                        {
                            strSQL = "";
                            // A denominator patient counts when two things hold together. First,
                            // the most recent vital-sign row in the period, taken by ORDER BY
                            // EntryDate DESC LIMIT 1, has systolic below 140 and diastolic below
                            // 90. Second, a procedure from the four value sets exists in the
                            // period. Only the latest reading decides: an earlier 130/80 followed
                            // by a later 142/80 gives 0. With no reading in the period the
                            // subquery is NULL and IFNULL makes it 0.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                    FROM 
                                                        Patients 
                                                        LEFT JOIN ClinicalProcedures AS ClinProc ON (ClinProc.PatientId = Patients.PatientId AND ClinProc.DeletedUserId = 0) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON (UMLSClinProc.Code = ClinProc.ProcCode) 
                                                    WHERE 
                                                        Patients.PatientId IN( ?DenominatorPatientsIds ) 
                                                        AND 
                                                        ( 
                                                            ( 
                                                                IFNULL(
                                                                        (
                                                                            SELECT 
                                                                                IF( ClinVitalSigns.CVitalSignId > 0 AND (ClinVitalSigns.BPSystolic < 140 AND ClinVitalSigns.BPDiastolic < 90), 1, 0 )
                                                                            FROM 
                                                                                ClinicalVitalSigns AS ClinVitalSigns 
                                                                            WHERE 
                                                                                ClinVitalSigns.PatientId = Patients.PatientId 
                                                                                AND ClinVitalSigns.DeletedUserId = 0 
                                                                                AND DATE(ClinVitalSigns.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                            ORDER BY 
                                                                                ClinVitalSigns.EntryDate DESC 
                                                                            LIMIT 1 
                                                                        )
                                                                , 0)
                                                            ) AND 
                                                            ( DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) AND UMLSClinProc.UMLSSystemOID IN( '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                                                                  '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                                                                  '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                                                                  '2.16.840.1.113883.3.464.1003.101.12.1025' ) ) 
                                                        ) 
                                                    ";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            // Text list of denominator patients meeting the numerator rule, or
                            // "0".
                            string strPatientIdsNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            // ***Numerator***
                            if (strPatientIdsNumerator != "0")
                            {
                                // Numerator1 feeds the column aliased Numerator. Numerator2 stays
                                // "0" for this measure.
                                strNumerator1 = this.GetDenominatorNumeratorQuery(strPatientIdsNumerator);
                            }
                        }
                    }

                    // Order matters here. "?Denominator" is a prefix of "?DenominatorExclusions"
                    // and "?DenominatorExceptions", so those two must be replaced first. Otherwise
                    // the ?Denominator substitution would turn them into fragment text followed by
                    // "Exclusions" or "Exceptions". Every case and GetPatientsIds use this same
                    // order.
                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    // This works only now that both longer tokens are gone from strQuery.
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    // ?Numerator1 and ?Numerator2 differ in their last character, so neither
                    // replacement can touch the other.
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }

                // Initial population: patients with a procedure from four value sets in the
                // period, aged 66 or more at dtStart. There are no exclusions or exceptions, so
                // every returned row is in the denominator. Two numerators split patients with at
                // least one qualifying medication entry in the period from those with more than
                // one.
                case Measures.InfluenzaVaccination:
                {
                    string strQueryCondition = "";

                    strQuery = strCQMQuery;

                    strWhere = "";

                    // Same four-set procedure list as the first measure's second filter, limited
                    // to the period. IFNULL yields 0 when nobody matches.
                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                               AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1025' 
                                                                                                                     ) 
                                                                             )
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    string strPatientIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    // Assigned rather than appended, because this is the only WHERE condition for
                    // this measure. The age limit is applied through HAVING instead.
                    strWhere = "AND pat.PatientId IN(" + strPatientIds + ") ";
                    strQuery = strQuery.Replace("?Where", strWhere);

                    // ***Denominator***
                    strHaving = "HAVING " + Environment.NewLine;
                    // Filters on the PatientAge alias after grouping. The 66 is inclusive: a
                    // patient whose 66th birthday falls on dtStart's month and day counts, since
                    // equal MM-DD values subtract nothing.
                    strHaving += "PatientAge >= 66" + Environment.NewLine;
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Exclusions and exceptions keep their "0" defaults. They are substituted
                    // before ?Denominator so that its shorter token cannot corrupt theirs.
                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    // The denominator is the constant 1, so every row of the final result is in
                    // it. It can be set before GetPatientsIds runs, because that helper only
                    // replaces the tokens still present.
                    strDenominator = "1";
                    strQuery = strQuery.Replace("?Denominator", strDenominator);

                    // Patients IDs of the Denominator
                    string strPatientIdsDenominatorCalc = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // An empty string means no patient met the population rules, and both
                    // numerators then stay "0".
                    if (strPatientIdsDenominatorCalc != "")
                    {
                        // ***Numerator***
                        strQueryCondition = "";

                        // Counts, per patient, medication entries in the period whose RxNorm code
                        // is in either of two value sets. INNER JOIN plus GROUP BY returns rows
                        // only for patients with at least one match. Patients without one are
                        // absent from the result rather than listed with a zero.
                        strQueryCondition = @"SELECT 
                                                  ClinMed.PatientId AS PatientId, IFNULL(COUNT(CMedicationId), 0) AS MedsCount 
                                                FROM 
                                                  ClinicalMedications AS ClinMed 
                                                  INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON ( ListUMLSValueSets.Code = ClinMed.RxNormCode 
                                                                                    AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                            '2.16.840.1.113883.3.464.1003.196.12.1253', 
                                                                                                                            '2.16.840.1.113883.3.464.1003.196.12.1254' 
                                                                                                                          ) 
                                                                                  ) 
                                                WHERE 
                                                  ClinMed.PatientId IN( ?InPatientsIds ) AND 
                                                  ClinMed.DeletedUserId = 0 AND 
                                                  DATE(ClinMed.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                GROUP BY 
                                                  ClinMed.PatientId";
                        // Limits the count to the population found above, so numerator patients
                        // are always a subset of the denominator.
                        strQueryCondition = strQueryCondition.Replace("?InPatientsIds", strPatientIdsDenominatorCalc);

                        // These two lists are built in C# rather than with GROUP_CONCAT, because
                        // each row's count decides which lists the patient joins. They stay empty
                        // when nobody qualifies.
                        string strArrPatientIdFlu1Dose = "";
                        string strArrPatientIdFlu2Dose = "";
                        // GetRowsByDates returns all rows, one per patient, instead of a single
                        // value.
                        DataTable drPatientsIdsFluDose = this.GetRowsByDates(strQueryCondition, dtStart, dtEnd);
                        if (drPatientsIdsFluDose.Rows.Count > 0)
                        {
                            int nPatientId = 0;
                            foreach (DataRow drPatientIdsFluDose in drPatientsIdsFluDose.Rows)
                            {
                                // Convert.ToInt32 converts whatever numeric type the row holds.
                                // COUNT() is never NULL, so MedsCount needs no DBNull check.
                                nPatientId = Convert.ToInt32(drPatientIdsFluDose["PatientId"]);
                                int nMedsCount = Convert.ToInt32(drPatientIdsFluDose["MedsCount"]);

                                // The INNER JOIN gives every returned row a count of at least 1,
                                // so each patient here enters the first list. Example: rows (7, 2)
                                // and (9, 1) give the first list "7, 9" and the second list "7".
                                if (nMedsCount >= 1)
                                {
                                    // The separator is added before every ID except the first.
                                    // This produces "7, 9" with no trailing comma, which IN()
                                    // would reject.
                                    if (strArrPatientIdFlu1Dose != "")
                                    {
                                        strArrPatientIdFlu1Dose += ", ";
                                    }

                                    strArrPatientIdFlu1Dose += nPatientId.ToString();
                                }

                                // Strictly more than one entry, meaning two or more qualifying
                                // medications in the period.
                                if (nMedsCount > 1)
                                {
                                    if (strArrPatientIdFlu2Dose != "")
                                    {
                                        strArrPatientIdFlu2Dose += ", ";
                                    }

                                    strArrPatientIdFlu2Dose += nPatientId.ToString();
                                }
                            }
                        }
                        // The table is only needed for the loop. Clearing and disposing it
                        // releases its rows before the main query runs.
                        drPatientsIdsFluDose.Clear();
                        drPatientsIdsFluDose.Dispose();
                        drPatientsIdsFluDose = null;

                        // The "0" defaults are replaced only when a list has IDs. An empty string
                        // would leave IN() empty.
                        if (strArrPatientIdFlu1Dose != "")
                        {
                            strNumerator1 = this.GetDenominatorNumeratorQuery(strArrPatientIdFlu1Dose);
                        }

                        if (strArrPatientIdFlu2Dose != "")
                        {
                            strNumerator2 = this.GetDenominatorNumeratorQuery(strArrPatientIdFlu2Dose);
                        }
                    }

                    // ?Denominator and the exclusion and exception tokens were already replaced
                    // above, so only the numerators remain.
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }

                // This measure works per procedure, not per patient. Each row of the final result
                // is one qualifying procedure from a single value set in the period, for a patient
                // aged 18 or more. Exception and denominator flags are decided per row by
                // comparing the procedure's position in the patient's sequence with a count of
                // procedures from a second value set. The numerator marks denominator procedures
                // that have a medication entry on the same day.
                case Measures.PainAssessmentAndFollowUp:
                {
                    // This case uses its own query rather than strCQMQuery. It starts from
                    // ClinicalProcedures, groups by ClinProc.CProcedureId, and adds the constant
                    // column ", 0 AS CProcedureId", whose exact text is later swapped or removed
                    // by Replace. The ProceduresIndexes derived table numbers each patient's
                    // qualifying procedures in EntryDate and then CProcedureId order, using
                    // session variables @curRow and @curPatient that the joined SELECT sets to 0.
                    // A patient with procedures A, B and C gets indexes 1, 2 and 3.
                    strQuery = @"SELECT 
                                            pat.PatientId AS PatientId, 
                                            pat.Lastname AS PatientLastname, 
                                            pat.Firstname AS PatientFirstname, 
                                            IFNULL(ppi.MiddleInitial, '') AS PatientMiddleName, 
                                            IFNULL(ppi.PatientNumber, '') AS PatientNumber, 
                                            pat.DOB AS PatientDOB, 
                                            ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) AS PatientAge, 
                                            IFNULL(GROUP_CONCAT(Races.Description ORDER BY Races.Description SEPARATOR ', ' ), '') AS PatientRaces, 
                                            IFNULL(ppi.Ethnicity, '') AS PatientEthnicity, 
                                            CASE ppi.Sex 
                                                WHEN 'F' THEN 'Female' 
                                                WHEN 'M' THEN 'Male' 
                                                ELSE '' 
                                            END AS PatientSex, 

                                            IFNULL(
                                                (
                                                    SELECT 
                                                        IFNULL(InsurancePlans.Company, PatientInsurance.Company) AS Company 
                                                    FROM 
                                                        PatientInsurance 
                                                        LEFT JOIN InsurancePlans ON (InsurancePlans.InsurancePlanId = PatientInsurance.InsuranceId) 
                                                    WHERE 
                                                        PatientId = pat.PatientId 
                                                    ORDER BY 
                                                        PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt 
                                                    LIMIT 1 
                                                )
                                            , '') AS InsuranceCompanyName, 

                                            IFNULL(
                                                (
                                                    SELECT 
                                                        IFNULL(InsurancePlans.Code, PatientInsurance.Code) AS Code 
                                                    FROM 
                                                        PatientInsurance 
                                                        LEFT JOIN InsurancePlans ON (InsurancePlans.InsurancePlanId = PatientInsurance.InsuranceId) 
                                                    WHERE 
                                                        PatientId = pat.PatientId 
                                                    ORDER BY 
                                                        PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt 
                                                    LIMIT 1 
                                                )
                                            , '') AS InsuranceCompanyCode, 

                                            IFNULL(
                                                (
                                                    SELECT 
                                                        listinsuranceplanclassifications.Code
                                                    FROM 
                                                        PatientInsurance 
                                                        LEFT JOIN InsurancePlans ON (InsurancePlans.InsurancePlanId = PatientInsurance.InsuranceId) 
                                                        LEFT JOIN {SharedTablesPrefix}listinsuranceplanclassifications ON (InsurancePlans.InsurancePlanClassificationId = listinsuranceplanclassifications.InsurancePlanClassificationId) 
                                                    WHERE 
                                                        PatientId = pat.PatientId 
                                                    ORDER BY 
                                                        PatientInsurance.InsuranceType, PatientInsurance.EffectiveDt 
                                                    LIMIT 1 
                                                )
                                            , '') AS InsuranceClassification, 

                                            ?DenominatorExclusions AS DenominatorExclusions, 

                                            ?Denominator AS Denominator, 

                                            ?DenominatorExceptions AS DenominatorExceptions, 

                                            ?Numerator1 AS Numerator, 

                                            ?Numerator2 AS Numerator2 

                                            , 0 AS CProcedureId 

                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN Patients AS pat ON (pat.PatientId = ClinProc.PatientId) 
                                            LEFT JOIN PatientPersonalInfo AS ppi ON (ppi.PatientId = pat.PatientId) 
                                            LEFT JOIN PatientRaces ON (PatientRaces.PatientId = Pat.PatientId) 
                                            LEFT JOIN {SharedTablesPrefix}Races ON (Races.RaceId = PatientRaces.RaceId) 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( '2.16.840.1.113883.3.600.1.1834' ) 
                                                                           ) 
                                            LEFT JOIN ( 
                                                        SELECT 
                                                            PatientId, CProcedureId, 
                                                            CASE PatientId 
                                                                WHEN @curPatient THEN @curRow := @curRow + 1 
                                                                ELSE @curRow := 1 AND @curPatient := PatientId 
                                                  			END AS ProcedureIndex 
                                                        FROM 
                                                        ( 
                                                            SELECT ClinicalProcedures.PatientId, ClinicalProcedures.CProcedureId 
                                                            FROM ClinicalProcedures 
                                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinicalProcedures.ProcCode 
                                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( '2.16.840.1.113883.3.600.1.1834' ) 
                                                                                           ) 
                                                            WHERE 
                                                                DATE(ClinicalProcedures.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                AND ClinicalProcedures.DeletedUserId = 0 
                                                            ORDER BY ClinicalProcedures.PatientId, ClinicalProcedures.EntryDate, ClinicalProcedures.CProcedureId 
                                                        ) AS Procedures INNER JOIN (SELECT @curRow := 0, @curPatient := 0) R on 1=1 
                                                      ) AS ProceduresIndexes ON (ProceduresIndexes.CProcedureId = ClinProc.CProcedureId) 
                                        WHERE 
                                            DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                            AND ClinProc.DeletedUserId = 0 
                                            AND pat.DeletedUserId = 0 
                                        GROUP BY 
                                            ClinProc.CProcedureId 
                                        ?Having 
                                        ORDER BY 
                                            PatientLastname, PatientFirstname, PatientMiddleName, PatientDOB 
                                        ";

                    // Age floor through HAVING on the PatientAge alias, 18 or older at dtStart.
                    // This query has no ?Where token, so ?Having is the only structural
                    // substitution.
                    strHaving = "HAVING " + Environment.NewLine;
                    strHaving += "PatientAge >= 18" + Environment.NewLine;
                    // Must precede GetPatientsIds, since that helper leaves ?Having untouched.
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // The flags here are SQL expressions evaluated per row. Each counts the
                    // patient's procedures from a second value set in the period and compares the
                    // count with that row's ProcedureIndex. Example: three indexed procedures and
                    // two second-set procedures make rows 1 and 2 exceptions (2 >= index) and row
                    // 3 a denominator row (2 < 3). Both expressions reference the outer aliases
                    // pat and ProceduresIndexes, so they only work inside this query.
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exceptions*** ***Denominator***
                        strDenominatorExceptions = "( \r\n                                                                SELECT \r\n                                                                    IF( IFNULL(COUNT(ClinicalProcedures.CProcedureId), 0) >= ProceduresIndexes.ProcedureIndex, 1, 0) \r\n                                                                FROM \r\n                                                                    ClinicalProcedures \r\n                                                                    INNER JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON ( UMLSClinProc.Code = ClinicalProcedures.ProcCode AND \r\n                                                                                                                      UMLSClinProc.UMLSSystemOID IN('2.16.840.1.113883.3.600.1.1502') \r\n                                                                                                                    ) \r\n                                                                WHERE \r\n                                                                    ClinicalProcedures.PatientId = pat.PatientId AND \r\n                                                                    DATE(ClinicalProcedures.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) \r\n                                                             ) ";
                        // Mirror of the exception expression above: the same count comparison with
                        // the 0 and 1 swapped. Every row is therefore either an exception or in
                        // the denominator, never both, even when ProcedureIndex is NULL and both
                        // IFs take their else branch. The \r\n escapes only reproduce the layout
                        // of the other queries.
                        strDenominator = "( \r\n                                                        SELECT \r\n                                                            IF( IFNULL(COUNT(ClinicalProcedures.CProcedureId), 0) >= ProceduresIndexes.ProcedureIndex, 0, 1) \r\n                                                        FROM \r\n                                                            ClinicalProcedures \r\n                                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON ( UMLSClinProc.Code = ClinicalProcedures.ProcCode AND \r\n                                                                                                              UMLSClinProc.UMLSSystemOID IN('2.16.840.1.113883.3.600.1.1502') \r\n                                                                                                            ) \r\n                                                        WHERE \r\n                                                            ClinicalProcedures.PatientId = pat.PatientId AND \r\n                                                            DATE(ClinicalProcedures.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) \r\n                                                     ) ";

                        // Get patients records for the clinical procedure with UMLS System OID '2.16.840.1.113883.3.600.1.1502'
                        string strArrCProcDenominatorIds = "";

                        // Runs a variant of the final query to learn which procedure rows land in
                        // the denominator. Exclusions and numerators are forced to 0, and the real
                        // exception and denominator expressions are inserted. The constant column
                        // is then turned into the real ClinProc.CProcedureId, so each row carries
                        // its own procedure ID.
                        string strTmpQuery = strQuery;
                        strTmpQuery = strTmpQuery.Replace("?DenominatorExclusions", "0");
                        strTmpQuery = strTmpQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                        // Comes after ?DenominatorExceptions for the shared prefix reason, so the
                        // longer token is already gone.
                        strTmpQuery = strTmpQuery.Replace("?Denominator", strDenominator);
                        strTmpQuery = strTmpQuery.Replace("?Numerator1", "0");
                        strTmpQuery = strTmpQuery.Replace("?Numerator2", "0");
                        // The search text must match the template exactly, including the leading
                        // comma and space. Otherwise each row would report the literal 0 instead
                        // of its procedure ID.
                        strTmpQuery = strTmpQuery.Replace(", 0 AS CProcedureId", ", ClinProc.CProcedureId AS CProcedureId");

                        // One row per qualifying procedure, with its Denominator flag computed.
                        DataTable drPatientIdsInterpretation = this.GetRowsByDates(strTmpQuery, dtStart, dtEnd);
                        foreach (DataRow drPatientInterpretation in drPatientIdsInterpretation.Rows)
                        {
                            // Convert.ToBoolean treats a numeric 1 as true and 0 as false. Only
                            // denominator rows contribute their procedure IDs.
                            if (Convert.ToBoolean(drPatientInterpretation["Denominator"]) == true)
                            {
                                if (strArrCProcDenominatorIds != "")
                                {
                                    strArrCProcDenominatorIds += ", ";
                                }

                                // Collects procedure IDs, not patient IDs, because this measure's
                                // flags are per procedure.
                                strArrCProcDenominatorIds += Convert.ToString(drPatientInterpretation["CProcedureId"]);
                            }
                        }
                        // Releases the interim rows before the numerator query runs.
                        drPatientIdsInterpretation.Clear();
                        drPatientIdsInterpretation.Dispose();
                        drPatientIdsInterpretation = null;

                        // ***Numerator***
                        if (strArrCProcDenominatorIds != "")
                        {
                            string strQueryCondition = "";
                            // A denominator procedure meets the numerator when the same patient
                            // has a medication entry dated on the same calendar day as that
                            // procedure. The patient must also have at least one procedure from
                            // the first value set. The extra ClinProc join multiplies rows, and
                            // DISTINCT collapses them. The result is a CProcedureId list, or 0.
                            strQueryCondition = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(ClinProcDenominator.CProcedureId) ORDER BY ClinProcDenominator.CProcedureId SEPARATOR ', '), 0) AS CProceduresIds 
                                                    FROM 
                                                        ClinicalProcedures AS ClinProcDenominator 
                                                        
                                                        INNER JOIN ClinicalProcedures AS ClinProc ON (ClinProc.PatientId = ClinProcDenominator.PatientId AND ClinProc.DeletedUserId = 0) 
                                                        INNER JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON ( 
                                                                                                            UMLSClinProc.Code = ClinProc.ProcCode AND 
                                                                                                            UMLSClinProc.UMLSSystemOID IN( '2.16.840.1.113883.3.600.1.1834' )
                                                                                                         ) 

                                                        INNER JOIN ClinicalMedications AS ClinMeds ON ( 
                                                                                                        ClinMeds.PatientId = ClinProcDenominator.PatientId AND 
                                                                                                        ClinMeds.DeletedUserid = 0 AND 
                                                                                                        DATE(ClinMeds.EntryDate) = DATE(ClinProcDenominator.EntryDate) 
                                                                                                       ) 

                                                    WHERE 
                                                        ClinProcDenominator.CProcedureId IN( ?DenominatorCProceduresIds ) 
                                                    ";
                            strQueryCondition = strQueryCondition.Replace("?DenominatorCProceduresIds", strArrCProcDenominatorIds);
                            // Runs through GetQueryValueByDates, so the raised GROUP_CONCAT limit
                            // covers this procedure list too.
                            string strCProceduresIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                            // "0" means no denominator procedure met the rule, and Numerator1 then
                            // keeps its "0" default.
                            if (strCProceduresIds != "0")
                            {
                                // Uses the per-procedure variant, which correlates on the outer
                                // ClinProc.CProcedureId instead of pat.PatientId. That alias
                                // exists only in this measure's query.
                                strNumerator1 = GetDenominatorNumeratorClinicalProceduresQuery(strCProceduresIds);
                            }
                        }
                    }

                    // Same fixed order of substitutions as in the other cases. strQuery still
                    // holds the constant column here, because the earlier swap ran on the separate
                    // copy strTmpQuery.
                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);
                    // Removes the constant column, leaving the output with the same columns as the
                    // other measures' results.
                    strQuery = strQuery.Replace(", 0 AS CProcedureId", "");

                    break;
                }

                // Initial population: patients with a diagnosis from one value set in the period
                // and a procedure from two value sets in the 337 days up to dtEnd, aged 18 to 50.
                // Exclusions come from diagnosis value sets with two date windows. The numerator
                // marks denominator patients without a qualifying lab result within 28 days after
                // their first such diagnosis.
                case Measures.PneumococcalVaccination:
                {
                    string strQueryCondition = "";

                    strQuery = strCQMQuery;

                    strWhere = "";

                    // Diagnosis candidates in the period. The same value set's earliest date in
                    // the period also anchors the 28-day lab window further down.
                    strQueryCondition = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(ClinDiags.PatientId) ORDER BY ClinDiags.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                ClinicalDiagnoses AS ClinDiags 
                                                INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON (ListUMLSValueSets.Code = ClinDiags.DiagCode AND ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.113.12.1001') 
                                            WHERE 
                                                ClinDiags.DeletedUserId = 0 
                                                AND DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    string strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));
                    // Appended first. The procedure list below is ANDed to it, so candidates must
                    // be in both lists.
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ")";

                    strQueryCondition = "";

                    strPatientsIds = "0";

                    // The window runs from 337 days before dtEnd through dtEnd, both ends
                    // inclusive. With dtEnd on day E, procedures dated E-337 to E count, whatever
                    // dtStart is.
                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                               AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1010' 
                                                                                                                      ) 
                                                                             ) 
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND ( DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -337 DAY) AND DATE(ClinProc.EntryDate) <= DATE(?dtEnd) )";
                    strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    strWhere += Environment.NewLine;
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ") " + Environment.NewLine;
                    // Ages 18 through 50 at dtStart, using the same birthday-adjusted year
                    // difference as PatientAge.
                    strWhere += "AND ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) BETWEEN 18 AND 50 " + Environment.NewLine;

                    strQuery = strQuery.Replace("?Where", strWhere);
                    // No HAVING clause for this measure.
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs of the Denominator
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // Exclusions and the numerator need a non-empty population; otherwise all
                    // flags stay "0".
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exclusions***
                        string strSQL = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                Patients 

                                                LEFT JOIN ClinicalDiagnoses AS ClinDiag01 ON (ClinDiag01.PatientId = Patients.PatientId AND ClinDiag01.DeletedUserId = 0) 
                                                LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinDiag01 ON (UMLSClinDiag01.Code = ClinDiag01.DiagCode) 

                                                LEFT JOIN ClinicalDiagnoses AS ClinDiag02 ON (ClinDiag02.PatientId = Patients.PatientId AND ClinDiag02.DeletedUserId = 0) 
                                                LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinDiag02 ON (UMLSClinDiag02.Code = ClinDiag02.DiagCode) 
                                            WHERE 
                                                Patients.PatientId IN( ?InPatientsIds ) 
                                                AND 
                                                ( 
                                                    ( DATE(ClinDiag01.EntryDate) <= DATE(?dtEnd) AND UMLSClinDiag01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1011' ) OR 

                                                    ( DATE(ClinDiag02.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(ClinDiag02.EntryDate) <= DATE(?dtEnd) AND 
                                                      UMLSClinDiag02.UMLSSystemOID IN( 
                                                                                       '2.16.840.1.113883.3.464.1003.113.12.1036', 
                                                                                       '2.16.840.1.113883.3.464.1003.106.12.1003', 
                                                                                       '2.16.840.1.113883.3.464.1003.114.12.1012' 
                                                                                     ) 
                                                    ) 
                                                )";
                        // The two ClinicalDiagnoses aliases let each OR branch test a different
                        // diagnosis row of the same patient. One set counts at any date up to
                        // dtEnd. The other three sets count only from one year before dtStart
                        // through dtEnd. Joining both aliases multiplies each patient's diagnosis
                        // rows, and DISTINCT reduces them to one ID each.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        string strPatientIdsDenominatorExclusions = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Exclusion flag as a correlated subquery over the excluded patient IDs.
                        strDenominatorExclusions = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorExclusions);

                        // ***Denominator***
                        strSQL = "";
                        // Removes excluded patients from the population. The result is the
                        // denominator list, or "0".
                        strSQL = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                Patients 
                                            WHERE 
                                                Patients.PatientId IN( ?InPatientsIds ) AND 
                                                Patients.PatientId NOT IN( ?DenominatorExcludedPatientsIds )";
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        strSQL = strSQL.Replace("?DenominatorExcludedPatientsIds", strPatientIdsDenominatorExclusions);
                        string strPatientIdsDenominatorCalc = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Denominator flag built from the remaining list.
                        strDenominator = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorCalc);

                        // Verify if patients comply with numerator measures:
                        if (strPatientIdsDenominatorCalc != "0")
                        {
                            strSQL = "";
                            // Lists denominator patients with a lab result in three value sets
                            // dated 0 to 28 days after their earliest diagnosis from the
                            // population's diagnosis set in the period. When
                            // TestResults.TestNameId2 is positive, the LOINC comes from that link
                            // and the date is TestDate. Otherwise it comes from SubTestNames and
                            // the date is LabResults.Reported. Example: earliest diagnosis on day
                            // D and a test on day D+10 gives DATEDIFF 10, which is inside; D+30 or
                            // D-2 fall outside.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                    FROM 
                                                        Patients 
                                                        LEFT JOIN LabResults ON (LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0) 
                                                        LEFT JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                                        LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON (UMLSLoinc01.Code = Loinc01.LOINC_NUM) 

                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc02 ON (Loinc02.LoincId = TestResults.TestNameId2) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON (UMLSLoinc02.Code = Loinc02.LOINC_NUM) 
                                                    WHERE 
                                                        Patients.PatientId IN( ?DenominatorPatientsIds ) AND 
                                                        ( 
                                                            IF( 
                                                                TestResults.TestNameId2 > 0, 
                                                                ( 
                                                                    UMLSLoinc02.UMLSSystemOID IN( 
                                                                                                    '2.16.840.1.113883.3.464.1003.113.12.1033', 
                                                                                                    '2.16.840.1.113883.3.464.1003.113.12.1034', 
                                                                                                    '2.16.840.1.113883.3.464.1003.113.12.1035' 
                                                                                                ) 

                                                                    AND DATEDIFF( 
                                                                                    DATE(TestResults.TestDate), 
                                                                                    ( 
                                                                                        IFNULL( 
                                                                                                ( 
                                                                                                    SELECT 
                                                                                                        DATE(ClinDiags.EntryDate) 
                                                                                                    FROM 
                                                                                                        ClinicalDiagnoses AS ClinDiags 
                                                                                                        INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON (ListUMLSValueSets.Code = ClinDiags.DiagCode AND ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.113.12.1001') 
                                                                                                    WHERE 
                                                                                                        ClinDiags.PatientId = Patients.PatientId 
                                                                                                        AND ClinDiags.DeletedUserId = 0 
                                                                                                        AND DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                                                    ORDER BY 
                                                                                                        ClinDiags.EntryDate ASC 
                                                                                                    LIMIT 1 
                                                                                                ) 
                                                                                        , DATE('1900-01-01') ) 
                                                                                    ) 
                                                                                ) BETWEEN 0 AND 28 
                                                                ) 
                                                                , 
                                                                ( 
                                                                    UMLSLoinc01.UMLSSystemOID IN( 
                                                                                                    '2.16.840.1.113883.3.464.1003.113.12.1033', 
                                                                                                    '2.16.840.1.113883.3.464.1003.113.12.1034', 
                                                                                                    '2.16.840.1.113883.3.464.1003.113.12.1035' 
                                                                                                ) 

                                                                    AND DATEDIFF( 
                                                                                    DATE(LabResults.Reported), 
                                                                                    ( 
                                                                                        IFNULL( 
                                                                                                ( 
                                                                                                    SELECT 
                                                                                                        DATE(ClinDiags.EntryDate) 
                                                                                                    FROM 
                                                                                                        ClinicalDiagnoses AS ClinDiags 
                                                                                                        INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON (ListUMLSValueSets.Code = ClinDiags.DiagCode AND ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.113.12.1001') 
                                                                                                    WHERE 
                                                                                                        ClinDiags.PatientId = Patients.PatientId 
                                                                                                        AND ClinDiags.DeletedUserId = 0 
                                                                                                        AND DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                                                    ORDER BY 
                                                                                                        ClinDiags.EntryDate ASC 
                                                                                                    LIMIT 1 
                                                                                                ) 
                                                                                        , DATE('1900-01-01') ) 
                                                                                    ) 
                                                                                ) BETWEEN 0 AND 28 
                                                                ) 
                                                            ) 
                                                        ) 
                                                    ";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            // With no earliest diagnosis the subquery falls back to 1900-01-01,
                            // giving a DATEDIFF far above 28, so such patients never enter this
                            // list.
                            string strPatientIdsNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            strSQL = "";
                            // The numerator is the complement of that list: denominator patients
                            // who are not among those with the timed lab result.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                    FROM 
                                                        Patients 
                                                    WHERE 
                                                        Patients.PatientId IN( ?DenominatorPatientsIds ) AND 
                                                        Patients.PatientId NOT IN( ?NumeratorExcludedPatientsIds )";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            strSQL = strSQL.Replace("?NumeratorExcludedPatientsIds", strPatientIdsNumerator);
                            // Kept in the same text form. It is "0" when every denominator patient
                            // had the lab result.
                            string strPatientIdsToNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            // ***Numerator***
                            if (strPatientIdsToNumerator != "0")
                            {
                                strNumerator1 = this.GetDenominatorNumeratorQuery(strPatientIdsToNumerator);
                            }
                        }
                    }

                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }

                // Initial population: female patients aged 41 to 69 with a procedure from five
                // value sets in the period. Exclusions count procedures from one further value set
                // by modifier. The numerator needs both a lab result and a procedure tied to one
                // shared value set, within the span from one year before dtStart through dtEnd.
                case Measures.FunctionalStatusAssessment_51_64:
                {
                    string strQueryCondition = "";

                    strQuery = strCQMQuery;

                    strWhere = "";

                    // The sex test is a fixed string, so it can open strWhere before the list
                    // query runs. ppi comes from a LEFT JOIN, so a patient without a
                    // PatientPersonalInfo row has NULL there and fails the test.
                    strWhere += "AND ppi.Sex = 'F'";

                    // Five procedure value sets, all limited to the period.
                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                               AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                       '2.16.840.1.113883.3.526.3.1240' 
                                                                                                                      ) 
                                                                             ) 
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    string strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    strWhere += Environment.NewLine;
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ") " + Environment.NewLine;
                    // Ages 41 through 69 at dtStart.
                    strWhere += "AND ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) BETWEEN 41 AND 69 " + Environment.NewLine;

                    strQuery = strQuery.Replace("?Where", strWhere);
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs of the Denominator
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // Skips the exclusion, denominator and numerator queries when the population
                    // is empty.
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exclusions***
                        string strSQL = @"SELECT 
                                                    IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                    Patients 
                                                    INNER JOIN( 
                                                        SELECT 
                                                            ClinProc.PatientId, 
                                                            IFNULL( SUM(IF(modifier1 = '50' OR modifier2 = '50' OR modifier3 = '50' OR modifier4 = '50', 1, 0)), 0) AS Exclusion1, 
                                                            IFNULL( SUM(IF(modifier1 = '50' OR modifier2 = '50' OR modifier3 = '50' OR modifier4 = '50', 0, 1)), 0) AS Exclusion2 
                                                        FROM 
                                                            ClinicalProcedures AS ClinProc 
                                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                                     '2.16.840.1.113883.3.464.1003.198.12.1020' 
                                                                                                                                   ) 
                                                                                            ) 
                                                        WHERE 
                                                            ClinProc.PatientId IN( ?InPatientsIds ) 
                                                            AND ClinProc.DeletedUserId = 0 
                                                            AND DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                        GROUP BY 
                                                            ClinProc.PatientId 
                                                        HAVING 
                                                            Exclusion1 >= 1 
                                                            OR Exclusion2 >= 2 
                                                    ) AS Procedures ON (Procedures.PatientId = Patients.PatientId) 
                                                ";
                        // The exclusion query just built counts each patient's procedures from one
                        // value set up to dtEnd. Exclusion1 counts rows with '50' in any of the
                        // four modifier columns, and Exclusion2 counts the rest. One modifier-50
                        // row, or two other rows, excludes the patient; a single other row does
                        // not. A row whose modifiers are all NULL makes the test NULL, which IF
                        // treats as false, so that row counts toward Exclusion2.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        // Holds excluded Patients.PatientId values, or "0".
                        string strDiagnosisIds = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Exclusion flag subquery for the final query.
                        strDenominatorExclusions = this.GetDenominatorNumeratorQuery(strDiagnosisIds);

                        strSQL = "";
                        // Denominator is the population minus the excluded patients.
                        strSQL = @"SELECT 
                                                    IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                    Patients 
                                                WHERE 
                                                    Patients.PatientId IN( ?InPatientsIds ) AND 
                                                    Patients.PatientId NOT IN( ?DenominatorExcludedPatientsIds )";
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        strSQL = strSQL.Replace("?DenominatorExcludedPatientsIds", strDiagnosisIds);
                        // Denominator list, or "0" when everyone was excluded.
                        string strPatientIdsDenominatorCalc = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // ***Denominator***
                        strDenominator = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorCalc);

                        if (strPatientIdsDenominatorCalc != "0")
                        {
                            strSQL = "";
                            // The patient needs a lab result and a procedure, both tied to one
                            // value set and both dated from one year before dtStart through dtEnd.
                            // The lab's date is TestDate when TestNameId2 > 0 and
                            // LabResults.Reported otherwise. LabResults, TestResults and
                            // ClinicalProcedures are INNER JOINs, so a patient missing either kind
                            // of record cannot qualify.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                    FROM 
                                                        Patients 
                                                        INNER JOIN LabResults ON (LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0) 
                                                        INNER JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                                        LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON (UMLSLoinc01.Code = Loinc01.LOINC_NUM) 

                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc02 ON (Loinc02.LoincId = TestResults.TestNameId2) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON (UMLSLoinc02.Code = Loinc02.LOINC_NUM) 

                                                        INNER JOIN ClinicalProcedures AS ClinProc ON (ClinProc.PatientId = Patients.PatientId AND ClinProc.DeletedUserId = 0) 
                                                        INNER JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON (UMLSClinProc.Code = ClinProc.ProcCode) 
                                                    WHERE 
                                                        Patients.PatientId IN( ?DenominatorPatientsIds ) 
                                                        AND 
                                                        ( 
                                                            ( 
                                                                IF( 
                                                                    TestResults.TestNameId2 > 0, 
                                                                    ( 
                                                                        UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1018' 
                                                                        AND DATE(TestResults.TestDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(TestResults.TestDate) <= DATE(?dtEnd) 
                                                                    ) 
                                                                    , 
                                                                    ( 
                                                                        UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1018' 
                                                                        AND DATE(LabResults.Reported) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(LabResults.Reported) <= DATE(?dtEnd) 
                                                                    ) 
                                                                ) 
                                                            ) 
                                                            AND 
                                                            ( 
                                                                DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                                AND UMLSClinProc.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1018' 
                                                            ) 
                                                        ) 
                                                    ";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            // DISTINCT collapses the many lab and procedure pairings of one
                            // patient into a single ID.
                            string strPatientIdsNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            // ***Numerator***
                            if (strPatientIdsNumerator != "0")
                            {
                                strNumerator1 = this.GetDenominatorNumeratorQuery(strPatientIdsNumerator);
                            }
                        }
                    }

                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }

                // Both measures share one pipeline. Only the age filter differs, and the if/else
                // below picks it from eMeasure.
                case Measures.FunctionalStatusAssessment_65:
                case Measures.FunctionalStatusAssessment_Over64:
                {
                    string strQueryCondition = "";

                    strQuery = strCQMQuery;

                    strWhere = "";

                    // Procedures from one value set in the period form the positive candidate
                    // list.
                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode AND 
                                                                               ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1751' ) 
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    string strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));
                    // Positive filter: patients must be in the procedure list.
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ")";

                    strQueryCondition = "";
                    strPatientsIds = "0";

                    // Lists patients with a diagnosis from a second value set dated on or before
                    // their latest qualifying procedure in the period. The correlated MAX falls
                    // back to 1900-01-01 when the patient has no such procedure. Only diagnoses
                    // dated on or before that day could then match.
                    strQueryCondition = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(ClinDiags.PatientId) ORDER BY ClinDiags.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                ClinicalDiagnoses AS ClinDiags 
                                                INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON (ListUMLSValueSets.Code = ClinDiags.DiagCode AND 
                                                                                 ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1579') 
                                            WHERE 
                                                ClinDiags.DeletedUserId = 0 
                                                AND DATE(ClinDiags.EntryDate) <= ( 
                                                                                    SELECT 
                                                                                      IFNULL(MAX(ClinProc.EntryDate), DATE('1900-01-01')) 
                                                                                    FROM 
                                                                                      ClinicalProcedures AS ClinProc 
                                                                                      INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode AND 
                                                                                                                       ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1751' ) 
                                                                                    WHERE 
                                                                                      ClinProc.PatientId = ClinDiags.PatientId 
                                                                                      AND ClinProc.DeletedUserId = 0 
                                                                                      AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                                 )";
                    strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    strWhere += Environment.NewLine;
                    // Negative filter: patients in the diagnosis list are dropped. The WHERE
                    // therefore keeps patients who have the procedure but no diagnosis dated up to
                    // it.
                    strWhere += "AND pat.PatientId NOT IN(" + strPatientsIds + ") " + Environment.NewLine;

                    // eMeasure is tested again because the case label covers two values.
                    if (eMeasure == Measures.FunctionalStatusAssessment_65)
                    {
                        // Ages 18 through 64 at dtStart for FunctionalStatusAssessment_65.
                        strWhere += "AND ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) BETWEEN 18 AND 64 " + Environment.NewLine;
                    }
                    else if (eMeasure == Measures.FunctionalStatusAssessment_Over64)
                    {
                        // Ages 65 or older at dtStart for FunctionalStatusAssessment_Over64.
                        strWhere += "AND ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) >= 65 " + Environment.NewLine;
                    }

                    strQuery = strQuery.Replace("?Where", strWhere);
                    // No HAVING clause; both age variants are already in strWhere.
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs of the Denominator
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // An empty population leaves every flag at "0".
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exclusions***
                        string strSQL = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(ClinDiag.PatientId) ORDER BY ClinDiag.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                ClinicalDiagnoses AS ClinDiag 
                                                INNER JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinDiag ON ( UMLSClinDiag.Code = ClinDiag.DiagCode AND 
                                                                                                  UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1623' 
                                                                                                ) 
                                            WHERE 
                                                ClinDiag.PatientId IN( ?InPatientsIds ) 
                                                AND ClinDiag.DeletedUserId = 0 
                                                AND 
                                                ( 
                                                    ( ClinDiag.LongTerm = 0 AND YEAR(ClinDiag.EndDate) > 1900 AND DATE(ClinDiag.EndDate) <= DATE(?dtStart) ) OR 
                                                    ( DATE(ClinDiag.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) ) 
                                                ) 
                                            ";
                        // The exclusion query above picks diagnoses from one value set that either
                        // ended on or before dtStart without being LongTerm, or were entered in
                        // the period. YEAR(EndDate) > 1900 stops an EndDate in 1900 or earlier
                        // from counting as an end, matching the fixed 1900-01-01 value
                        // GetCQMMeasures writes for missing end dates.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        string strPatientIdsDenominatorExclusions = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Exclusion flag subquery.
                        strDenominatorExclusions = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorExclusions);

                        // ***Denominator***
                        strSQL = "";
                        strSQL = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                Patients 
                                            WHERE 
                                                Patients.PatientId IN( ?InPatientsIds ) AND 
                                                Patients.PatientId NOT IN( ?DenominatorExcludedPatientsIds )";
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        strSQL = strSQL.Replace("?DenominatorExcludedPatientsIds", strPatientIdsDenominatorExclusions);
                        // Denominator list after subtracting exclusions, or "0".
                        string strPatientIdsDenominatorCalc = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        strDenominator = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorCalc);

                        if (strPatientIdsDenominatorCalc != "0")
                        {
                            // Verify the identification of the following within 6 month prior:
                            //		-BMI measure vital signs or
                            //		-If BMI >= 25 there MUST EXISTS a Clinical Procedure with ProcedureCode 
                            //		 that must be a value in a Care Goal question where orderable procedures, 
                            //		 procedure(s) are ordered for the patient to document plan of care – Once.
                            // ***Numerator***
                            strSQL = "";
                            // Each vital-sign row of a denominator patient is tested. The
                            // correlated subquery yields true when a procedure from the
                            // population's value set lies in the period and the vital sign is
                            // dated within six months before or on that procedure's day. With no
                            // such procedure the subquery is NULL, which fails the AND. A BMI of
                            // exactly 25 or exactly 18.5 passes through the first range without
                            // any follow-up record. Follow-up procedures and diagnoses are counted
                            // at any date.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(ClinVitSig.PatientId) ORDER BY PatientId SEPARATOR ', '), 0) AS PatientsIds
                                                    FROM
                                                        ClinicalVitalSigns AS ClinVitSig
                                                    WHERE 
                                                        ClinVitSig.PatientId IN( ?DenominatorPatientsIds ) 
                                                        AND ClinVitSig.DeletedUserId = 0 
                                                        AND ( 
                                                                SELECT 
                                                                  IF (ClinicalProcedures.CProcedureId > 0, 1=1, 1=0 ) 
                                                                FROM 
                                                                  ClinicalProcedures 
                                                                  INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinicalProcedures.ProcCode AND 
                                                                                                   ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1751' ) 
                                                                WHERE 
                                                                  ClinicalProcedures.PatientId = ClinVitSig.PatientId 
                                                                  AND ClinicalProcedures.DeletedUserId = 0 
                                                                  AND DATE(ClinicalProcedures.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                  AND DATE(ClinVitSig.EntryDate) BETWEEN DATE_ADD(DATE(ClinicalProcedures.EntryDate), INTERVAL -6 MONTH) AND DATE(ClinicalProcedures.EntryDate) 
                                                                LIMIT 1 
                                                            ) 
                                                        AND 
                                                        ( 
                                                            ( ClinVitSig.BMI >= 18.5 AND ClinVitSig.BMI <= 25 ) OR 
                                                            ( ClinVitSig.BMI >= 25 AND (
                                                                 SELECT COUNT(*)
                                                                 FROM ClinicalProcedures
                                                                 WHERE ClinicalProcedures.PatientId = ClinVitSig.PatientId
                                                                   AND ClinicalProcedures.DeletedUserId = 0
                                                                   AND ClinicalProcedures.ProcCode IN (SELECT ListUMLSValueSets.Code FROM {SharedTablesPrefix}ListUMLSValueSets WHERE ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1525')
                                                                ) > 0 ) OR
                                                            ( ClinVitSig.BMI <= 18.5 AND (
                                                                 SELECT COUNT(*)
                                                                 FROM ClinicalDiagnoses
                                                                 WHERE ClinicalDiagnoses.PatientId = ClinVitSig.PatientId
                                                                   AND ClinicalDiagnoses.DeletedUserId = 0
                                                                   AND ClinicalDiagnoses.DiagCode IN (SELECT ListUMLSValueSets.Code FROM {SharedTablesPrefix}ListUMLSValueSets WHERE ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1528')
                                                                ) > 0 )
                                                        ) 
                                                    ";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            // Any single qualifying vital-sign row is enough; DISTINCT collapses
                            // several rows into one patient ID.
                            string strPatientIdsNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            // ***Numerator***
                            if (strPatientIdsNumerator != "0")
                            {
                                strNumerator1 = this.GetDenominatorNumeratorQuery(strPatientIdsNumerator);
                            }
                        }
                    }

                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }

                // Initial population: patients aged 50 to 75 with a procedure from five value sets
                // in the period. Exclusions are a diagnosis or procedure from two further value
                // sets at any date up to dtEnd. The numerator accepts one of two procedure value
                // sets with nine-year and four-year look-backs, or a lab result in the period.
                case Measures.PreventiveCareAndScreening:
                {
                    string strQueryCondition = "";

                    strQuery = strCQMQuery;

                    strWhere = "";

                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode AND 
                                                                               ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                    '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                    '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                    '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                    '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                    '2.16.840.1.113883.3.526.3.1240' 
                                                                                                                 )
                                                                             ) 
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    string strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    // No leading NewLine is needed here because this is the first fragment in
                    // strWhere.
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ") " + Environment.NewLine;
                    // Ages 50 through 75 at dtStart.
                    strWhere += "AND ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) BETWEEN 50 AND 75 " + Environment.NewLine;

                    strQuery = strQuery.Replace("?Where", strWhere);
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs of the Denominator
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // Skips the later queries when the population is empty.
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exclusions***
                        string strSQL = @"SELECT 
                                                    IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                    Patients 
                                                    LEFT JOIN ClinicalDiagnoses AS ClinDiag ON ( ClinDiag.PatientId = Patients.PatientId AND ClinDiag.DeletedUserId = 0 ) 
                                                    LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinDiag ON ( UMLSClinDiag.Code = ClinDiag.DiagCode AND 
                                                                                                     UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1001' ) 

                                                    LEFT JOIN ClinicalProcedures AS ClinProc ON ( ClinProc.PatientId = Patients.PatientId AND ClinProc.DeletedUserId = 0 ) 
                                                    LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON ( UMLSClinProc.Code = ClinProc.ProcCode AND 
                                                                                                     UMLSClinProc.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1019' ) 

                                                WHERE 
                                                    Patients.PatientId IN( ?InPatientsIds ) 
                                                    AND 
                                                    ( 
                                                        ( 
                                                            UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1001' AND 
                                                            DATE(ClinDiag.EntryDate) <= DATE(?dtEnd) 
                                                        ) OR 
                                                        ( 
                                                            UMLSClinProc.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1019' AND 
                                                            DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                        ) 
                                                    ) 
                                                ";
                        // The value-set OID is part of each LEFT JOIN's ON clause, so codes
                        // outside the set leave the UMLS columns NULL. The WHERE tests the OID
                        // again, so only matching rows count. Either a diagnosis or a procedure
                        // dated on or before dtEnd excludes the patient; there is no lower date
                        // bound.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        string strPatientIdsDenominatorExclusions = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Exclusion flag subquery.
                        strDenominatorExclusions = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorExclusions);

                        // ***Denominator***
                        strSQL = "";
                        strSQL = @"SELECT 
                                                    IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                    Patients 
                                                WHERE 
                                                    Patients.PatientId IN( ?InPatientsIds ) AND 
                                                    Patients.PatientId NOT IN( ?DenominatorExcludedPatientsIds )";
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        strSQL = strSQL.Replace("?DenominatorExcludedPatientsIds", strPatientIdsDenominatorExclusions);
                        // Denominator list, or "0".
                        string strPatientIdsDenominatorCalc = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        strDenominator = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorCalc);

                        if (strPatientIdsDenominatorCalc != "0")
                        {
                            strSQL = "";
                            // Three alternatives qualify a patient. The first is a procedure from
                            // one set dated from nine years before dtStart through dtEnd. The
                            // second is a procedure from another set dated from four years before
                            // dtStart through dtEnd. The third is a lab result in its set within
                            // the period. With dtStart in year Y, the look-backs open on the same
                            // month and day of Y-9 and Y-4. All joins are LEFT, so any one branch
                            // is enough.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                    FROM 
                                                        Patients 

                                                        LEFT JOIN ClinicalProcedures AS ClinProc ON (ClinProc.PatientId = Patients.PatientId AND ClinProc.DeletedUserId = 0) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON (UMLSClinProc.Code = ClinProc.ProcCode AND UMLSClinProc.UMLSSystemOID IN( 
                                                                                                                                                                                '2.16.840.1.113883.3.464.1003.108.12.1020', 
                                                                                                                                                                                '2.16.840.1.113883.3.464.1003.198.12.1010' 
                                                                                                                                                                               ) ) 

                                                        LEFT JOIN LabResults ON (LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0) 
                                                        LEFT JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                                        LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON (UMLSLoinc01.Code = Loinc01.LOINC_NUM AND UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011') 

                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc02 ON (Loinc02.LoincId = TestResults.TestNameId2) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON (UMLSLoinc02.Code = Loinc02.LOINC_NUM AND UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011') 

                                                    WHERE 
                                                        Patients.PatientId IN( ?DenominatorPatientsIds ) 
                                                        AND 
                                                        ( 
                                                            ( 
                                                                UMLSClinProc.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1020' AND 
                                                                DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -9 YEAR) AND 
                                                                DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                            ) OR 
                                                            ( 
                                                                UMLSClinProc.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1010' AND 
                                                                DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -4 YEAR) AND 
                                                                DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                            ) OR 
                                                            ( 
                                                                IF( 
                                                                    TestResults.TestNameId2 > 0, 
                                                                    ( 
                                                                        UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011' AND 
                                                                        DATE(TestResults.TestDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                    ) 
                                                                    , 
                                                                    ( 
                                                                        UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011' AND 
                                                                        DATE(LabResults.Reported) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                                    ) 
                                                                ) 
                                                            ) 
                                                        ) 
                                                    ";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            // Numerator list, or "0".
                            string strPatientIdsNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            // ***Numerator***
                            if (strPatientIdsNumerator != "0")
                            {
                                strNumerator1 = this.GetDenominatorNumeratorQuery(strPatientIdsNumerator);
                            }
                        }
                    }

                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }

                // Initial population: female patients aged 21 to 64 with a procedure from four
                // value sets in the period. Exclusions come from one procedure value set at any
                // date up to dtEnd. The numerator needs a lab result in one value set from two
                // years before dtStart through dtEnd.
                case Measures.ScreeningForDepressionAndFollowUpPlan_Over12:
                {
                    string strQueryCondition = "";

                    strQuery = strCQMQuery;

                    strWhere = "";

                    // The sex test comes first; the list and age fragments are appended after a
                    // NewLine.
                    strWhere += "AND ppi.Sex = 'F'";

                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                               AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1016' 
                                                                                                                      ) 
                                                                             ) 
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    string strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    strWhere += Environment.NewLine;
                    strWhere += "AND pat.PatientId IN(" + strPatientsIds + ") " + Environment.NewLine;
                    // Ages 21 through 64 at dtStart.
                    strWhere += "AND ( (YEAR(?dtStart) - YEAR(pat.DOB)) - (RIGHT(DATE(pat.DOB),5) > RIGHT(DATE(?dtStart),5)) ) BETWEEN 21 AND 64 " + Environment.NewLine;

                    strQuery = strQuery.Replace("?Where", strWhere);
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs of the Denominator
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // Later queries run only for a non-empty population.
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exclusions***
                        string strSQL = @"SELECT 
                                                  IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                  ClinicalProcedures AS ClinProc 
                                                  INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode AND 
                                                                                   ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1014' ) 
                                                WHERE 
                                                  ClinProc.PatientId IN( ?InPatientsIds ) 
                                                  AND ClinProc.DeletedUserId = 0 
                                                  AND DATE(ClinProc.EntryDate) <= DATE(?dtEnd)";
                        // A patient is excluded if any procedure from this value set is dated on
                        // or before dtEnd, however long ago.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        string strPatientIdsDenominatorExclusions = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Exclusion flag subquery.
                        strDenominatorExclusions = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorExclusions);

                        // ***Denominator***
                        strSQL = "";
                        strSQL = @"SELECT 
                                                    IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                    Patients 
                                                WHERE 
                                                    Patients.PatientId IN( ?InPatientsIds ) AND 
                                                    Patients.PatientId NOT IN( ?DenominatorExcludedPatientsIds )";
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        strSQL = strSQL.Replace("?DenominatorExcludedPatientsIds", strPatientIdsDenominatorExclusions);
                        // Denominator list, or "0".
                        string strPatientIdsDenominatorCalc = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        strDenominator = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorCalc);

                        if (strPatientIdsDenominatorCalc != "0")
                        {
                            strSQL = "";
                            // Lab check with a two-year look-back: with dtStart in year Y, results
                            // from the same month and day of Y-2 through dtEnd count. The date
                            // used is TestDate when TestNameId2 > 0 and LabResults.Reported
                            // otherwise. The INNER JOINs on LabResults and TestResults drop
                            // patients with no results at all.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                    FROM 
                                                        Patients 
                                                        INNER JOIN LabResults ON (LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0) 
                                                        INNER JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                                        LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON (UMLSLoinc01.Code = Loinc01.LOINC_NUM AND UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017') 

                                                        LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc02 ON (Loinc02.LoincId = TestResults.TestNameId2) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON (UMLSLoinc02.Code = Loinc02.LOINC_NUM AND UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017') 
                                                    WHERE 
                                                        Patients.PatientId IN( ?DenominatorPatientsIds ) 
                                                        AND 
                                                        ( 
                                                            IF( 
                                                                TestResults.TestNameId2 > 0, 
                                                                ( 
                                                                    UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017' AND 
                                                                    DATE(TestResults.TestDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -2 YEAR) AND DATE(TestResults.TestDate) <= DATE(?dtEnd) 
                                                                ) 
                                                                , 
                                                                ( 
                                                                    UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017' AND 
                                                                    DATE(LabResults.Reported) >= DATE_ADD(DATE(?dtStart), INTERVAL -2 YEAR) AND DATE(LabResults.Reported) <= DATE(?dtEnd) 
                                                                ) 
                                                            ) 
                                                        ) 
                                                    ";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            // Numerator list, or "0".
                            string strPatientIdsNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            // ***Numerator***
                            if (strPatientIdsNumerator != "0")
                            {
                                strNumerator1 = this.GetDenominatorNumeratorQuery(strPatientIdsNumerator);
                            }
                        }
                    }

                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }

                // Initial population: adults, 18 or more at dtStart, with at least two procedures
                // from one group of value sets in the period, or at least one procedure from a
                // second group in the period. This measure uses exceptions instead of exclusions.
                // The numerator looks at smoking status, procedures and medications dated on or
                // after two years before dtEnd.
                case Measures.PatientSafetyAllMedicationsReviewed:
                {
                    string strQueryCondition = "";

                    strQuery = strCQMQuery;

                    strWhere = "";

                    // Counts each patient's procedures from eight value sets in the period and
                    // keeps those with a ProcCount of 2 or more. The derived table's HAVING is
                    // applied before the join to Patients. Example: two qualifying procedures in
                    // the period qualify, and one does not, though that patient may still enter
                    // through the second list.
                    strQueryCondition = @"SELECT 
                                                IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                                Patients 
                                                INNER JOIN( 
                                                    SELECT 
                                                        ClinProc.PatientId, 
                                                        IFNULL( COUNT(ClinProc.CProcedureId), 0) AS ProcCount 
                                                    FROM 
                                                        ClinicalProcedures AS ClinProc 
                                                        INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                                         AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                                 '2.16.840.1.113883.3.526.3.1492', 
                                                                                                                                 '2.16.840.1.113883.3.526.3.1245', 
                                                                                                                                 '2.16.840.1.113883.3.526.3.1020', 
                                                                                                                                 '2.16.840.1.113883.3.526.3.1011', 
                                                                                                                                 '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                                 '2.16.840.1.113883.3.526.3.1496', 
                                                                                                                                 '2.16.840.1.113883.3.526.3.1141', 
                                                                                                                                 '2.16.840.1.113883.3.526.3.1285' 
                                                                                                                               ) 
                                                                                        ) 
                                                    WHERE 
                                                        ClinProc.DeletedUserId = 0 
                                                        AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                    GROUP BY 
                                                        ClinProc.PatientId 
                                                    HAVING 
                                                        ProcCount >= 2 
                                                ) AS Procedures ON (Procedures.PatientId = Patients.PatientId) 
                                            ";
                    // ID list, or "0", for the two-or-more route.
                    string strPatientsIdsMultipleVisits = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));

                    strQueryCondition = "";

                    // Second route into the population: a single procedure from six value sets in
                    // the period is enough.
                    strQueryCondition = @"SELECT 
                                              IFNULL(GROUP_CONCAT(DISTINCT(ClinProc.PatientId) ORDER BY ClinProc.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                            FROM 
                                              ClinicalProcedures AS ClinProc 
                                              INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                               AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1027', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1030', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1026', 
                                                                                                                       '2.16.840.1.113883.3.526.3.1240' 
                                                                                                                      ) 
                                                                             ) 
                                            WHERE 
                                              ClinProc.DeletedUserId = 0 
                                              AND DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd)";
                    string strPatientsIds = Convert.ToString( this.GetQueryValueByDates(strQueryCondition, dtStart, dtEnd));
                    // string.Format places the two lists in an OR, so membership in either one
                    // suffices, unlike the ANDed lists of the other measures. Both lists are "0"
                    // or comma-separated IDs, so neither IN() receives empty text.
                    strWhere += string.Format("AND ( pat.PatientId IN({0}) OR pat.PatientId IN({1}) )", strPatientsIdsMultipleVisits, strPatientsIds);

                    strQuery = strQuery.Replace("?Where", strWhere);

                    // Age floor through HAVING, because strWhere already holds the OR of the two
                    // lists.
                    strHaving = "HAVING " + Environment.NewLine;
                    strHaving += "PatientAge >= 18" + Environment.NewLine;
                    strQuery = strQuery.Replace("?Having", strHaving);

                    // Patients IDs of the Denominator
                    string strPatientIds = this.GetPatientsIds(strQuery, dtStart, dtEnd);
                    // Later queries run only for a non-empty population.
                    if (strPatientIds != "")
                    {
                        // ***Denominator Exceptions***
                        string strSQL = @"SELECT 
                                                  IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                  Patients 

                                                  LEFT JOIN ClinicalProcedures AS ClinProc ON( ClinProc.PatientId = Patients.PatientId AND ClinProc.DeletedUserId = 0 ) 
                                                  LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc ON( UMLSClinProc.Code = ClinProc.ProcCode AND 
                                                                                                  UMLSClinProc.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1007' ) 

                                                  LEFT JOIN ClinicalDiagnoses AS ClinDiag ON ( ClinDiag.PatientId = Patients.PatientId AND ClinDiag.DeletedUserId = 0 ) 
                                                  LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinDiag ON ( UMLSClinDiag.Code = ClinDiag.DiagCode AND 
                                                                                                   UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1259' ) 
                                                WHERE 
                                                  Patients.PatientId IN( ?InPatientsIds ) 
                                                  AND 
                                                  ( 
                                                    ( 
                                                        DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) AND 
                                                        UMLSClinProc.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1007' 
                                                    ) 
                                                    OR 
                                                    ( 
                                                        DATE(ClinDiag.EntryDate) <= DATE(?dtEnd) AND 
                                                        UMLSClinDiag.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1259' 
                                                    ) 
                                                  ) 
                                                  ";
                        // The exception query above accepts a procedure from one set dated on or
                        // after two years before dtEnd, with no upper bound, or a diagnosis from
                        // another set dated on or before dtEnd. Its result feeds
                        // DenominatorExceptions; DenominatorExclusions stays "0" for this measure.
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        string strPatientIdsDenominatorExceptions = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Exception flag subquery.
                        strDenominatorExceptions = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorExceptions);

                        // ***Denominator***
                        strSQL = "";
                        // Denominator is the population minus the exceptions. The token name
                        // differs from the other cases, but the subtraction is the same.
                        strSQL = @"SELECT 
                                                    IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                FROM 
                                                    Patients 
                                                WHERE 
                                                    Patients.PatientId IN( ?InPatientsIds ) AND 
                                                    Patients.PatientId NOT IN( ?DenominatorExceptionPatientsIds )";
                        strSQL = strSQL.Replace("?InPatientsIds", strPatientIds);
                        strSQL = strSQL.Replace("?DenominatorExceptionPatientsIds", strPatientIdsDenominatorExceptions);
                        string strPatientIdsDenominatorCalc = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                        // Denominator flag subquery.
                        strDenominator = this.GetDenominatorNumeratorQuery(strPatientIdsDenominatorCalc);

                        if (strPatientIdsDenominatorCalc != "0")
                        {
                            strSQL = "";
                            // There are two routes into the numerator, each judged on rows dated
                            // on or after two years before dtEnd. The first is a social-history
                            // entry whose smoking status is in one set. The second is an entry in
                            // another set together with either a procedure or a medication from
                            // their sets. The LEFT JOINs combine every social-history row with
                            // every procedure and medication row of the patient, so the second
                            // route accepts any pairing of such records, in any date order.
                            strSQL = @"SELECT 
                                                        IFNULL(GROUP_CONCAT(DISTINCT(Patients.PatientId) ORDER BY Patients.PatientId SEPARATOR ', '), 0) AS PatientsIds 
                                                    FROM 
                                                        Patients 

                                                        LEFT JOIN ClinicalSocialHistory AS ClinSocHist ON (ClinSocHist.PatientId = Patients.PatientId AND ClinSocHist.DeletedUserId = 0) 
                                                        LEFT JOIN SmokingStatus ON (SmokingStatus.SmokingStatusId = ClinSocHist.SmokingStatusId ) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSSmokingStatus ON ( 
                                                                                                              UMLSSmokingStatus.Code = SmokingStatus.Snomed AND 
                                                                                                              UMLSSmokingStatus.UMLSSystemOID IN( 
                                                                                                                                                  '2.16.840.1.113883.3.526.3.1189', 
                                                                                                                                                  '2.16.840.1.113883.3.526.3.1170' 
                                                                                                                                                ) 
                                                                                                            ) 

                                                        LEFT JOIN ClinicalProcedures AS ClinProc02 ON (ClinProc02.PatientId = Patients.PatientId AND ClinProc02.DeletedUserId = 0) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinProc02 ON ( 
                                                                                                            UMLSClinProc02.Code =  ClinProc02.ProcCode AND 
                                                                                                            UMLSClinProc02.UMLSSystemOID IN( '2.16.840.1.113883.3.526.3.509' ) 
                                                                                                         ) 

                                                        LEFT JOIN ClinicalMedications AS ClinMeds ON (ClinMeds.PatientId = Patients.PatientId AND ClinMeds.DeletedUserId = 0) 
                                                        LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSClinMed ON ( 
                                                                                                            UMLSClinMed.Code = ClinMeds.RxNormCode AND 
                                                                                                            UMLSClinMed.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1190' 
                                                                                                       ) 
                                                    WHERE 
                                                        Patients.PatientId IN( ?DenominatorPatientsIds ) 
                                                        AND 
                                                        ( 
                                                            ( 
                                                                UMLSSmokingStatus.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1189' AND 
                                                                DATE(ClinSocHist.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) 
                                                            ) 
                                                            OR 
                                                            ( 
                                                                ( 
                                                                    UMLSSmokingStatus.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1170' AND 
                                                                    DATE(ClinSocHist.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) 
                                                                ) 
                                                                AND 
                                                                ( 
                                                                    ( 
                                                                        UMLSClinProc02.UMLSSystemOID = '2.16.840.1.113883.3.526.3.509' AND 
                                                                        DATE(ClinProc02.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) 
                                                                    ) 
                                                                    OR 
                                                                    ( 
                                                                        UMLSClinMed.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1190' AND 
                                                                        DATE(ClinMeds.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) 
                                                                    ) 
                                                                ) 
                                                            ) 
                                                        ) 
                                                    ";
                            strSQL = strSQL.Replace("?DenominatorPatientsIds", strPatientIdsDenominatorCalc);
                            // Numerator list, or "0".
                            string strPatientIdsNumerator = Convert.ToString( this.GetQueryValueByDates(strSQL, dtStart, dtEnd));

                            // ***Numerator***
                            if (strPatientIdsNumerator != "0")
                            {
                                strNumerator1 = this.GetDenominatorNumeratorQuery(strPatientIdsNumerator);
                            }
                        }
                    }

                    strQuery = strQuery.Replace("?DenominatorExclusions", strDenominatorExclusions);
                    strQuery = strQuery.Replace("?DenominatorExceptions", strDenominatorExceptions);
                    strQuery = strQuery.Replace("?Denominator", strDenominator);
                    strQuery = strQuery.Replace("?Numerator1", strNumerator1);
                    strQuery = strQuery.Replace("?Numerator2", strNumerator2);

                    break;
                }
            }

            // Only dtStart and dtEnd are bound as parameters, cut to their date part; the ID lists
            // and flag subqueries are already literal SQL text. Any ?dtStart or ?dtEnd inside a
            // spliced flag expression, such as the pain measure's exception expression, is bound
            // by this same dictionary.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?dtStart", dtStart.Date }, { "?dtEnd", dtEnd.Date } };
            // Returns one row per population patient, or one per procedure for the pain measure,
            // with the flag columns as 0 or 1.
            DataTable dtCQMByDatesAndMeasure = this.Client.GetDataTable(strQuery, parameters);
            return dtCQMByDatesAndMeasure;
        }

        /// <summary>
        /// Returns one patient's records that bear on a measure. Each case is a UNION ALL of record
        /// kinds, and every branch must list the same columns in the same order. Branches without a
        /// field select fixed values such as 0, '' or 1900-01-01 to keep the columns aligned. The
        /// DataType column tags each row with a CQMClinicalDataType value, and rows come back
        /// grouped by type, newest first. Returns null when eMeasure has no case here.
        /// </summary>
        public DataTable GetCQMMeasures(Measures eMeasure, int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            // Stays empty for a measure without a case; the check after the switch then skips the
            // database call.
            string strQuery = "";

            switch (eMeasure)
            {
                // Diagnoses from four value sets, procedures from two groups of sets, and vital
                // signs in the period with systolic below 140 and diastolic below 90. The date
                // rules follow this measure's population, exclusion and numerator queries.
                case Measures.CMS_0165_Controlling_High_Blood_Pressure:
                {
                    // PatientDOB comes only from the diagnosis branch; the other branches select
                    // 1900-01-01. The vital-sign branch supplies the measurements and '' for the
                    // code-system columns.
                    strQuery = @"SELECT * FROM 
                                    (
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinDiags.PatientId AS PatientId, 
                                            DATE(Patients.Dob) AS PatientDOB, 
                                            ClinDiags.EntryDate AS EntryDate, 
                                            ClinDiags.LongTerm AS LongTerm, 
                                            ClinDiags.EndDate AS EndDate, 
                                            ClinDiags.DiagCode AS Code, 
                                            ClinDiags.Description AS Description, 
                                            ClinDiags.Active AS Active, 
                                            IFNULL(ListHealthStatus.Code, '') AS HealthStatusCode, 
                                            IFNULL(ListHealthStatus.Description, '') AS HealthStatusDescription, 
                                            0 AS Height, 
                                            0 AS Weight, 
                                            0 AS BMI, 
                                            0 AS BPSystolic, 
                                            0 AS BPDiastolic, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalDiagnoses AS ClinDiags 
                                            INNER JOIN Patients ON( Patients.PatientId = ClinDiags.PatientId ) 
                                            LEFT JOIN {SharedTablesPrefix}ListHealthStatus ON( ListHealthStatus.id = ClinDiags.HealthStatusId ) 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinDiags.DiagCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.104.12.1011', 

                                                                                                                     '2.16.840.1.113883.3.526.3.378', 
                                                                                                                     '2.16.840.1.113883.3.526.3.353', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1002' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinDiags.PatientId = ?PatientId AND 
                                            ClinDiags.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( '2.16.840.1.113883.3.464.1003.104.12.1011' ) AND 
                                                    DATE(ClinDiags.EntryDate) <= DATE_ADD(DATE(?dtStart), INTERVAL 6 MONTH) OR DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) OR 
                                                ( ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.526.3.378' AND DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) ) OR 
                                                ( ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.526.3.353' AND DATE(ClinDiags.EntryDate) >= DATE(?dtEnd) ) OR 
                                                ( ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.526.3.1002' AND DATE(ClinDiags.EntryDate) >= DATE(?dtEnd) ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            ClinProc.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            0 AS Height, 
                                            0 AS Weight, 
                                            0 AS BMI, 
                                            0 AS BPSystolic, 
                                            0 AS BPDiastolic, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1025', 

                                                                                                                     '2.16.840.1.113883.3.464.1003.109.12.1011', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.109.12.1012', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.109.12.1013', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.109.12.1014' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1025' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.109.12.1011', 
                                                                                        '2.16.840.1.113883.3.464.1003.109.12.1012', 
                                                                                        '2.16.840.1.113883.3.464.1003.109.12.1013', 
                                                                                        '2.16.840.1.113883.3.464.1003.109.12.1014' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_3 AS DataType, 
                                            ClinVitalSigns.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinVitalSigns.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            '' AS Code, 
                                            '' AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            ClinVitalSigns.Height AS Height, 
                                            ClinVitalSigns.Weight AS Weight, 
                                            ClinVitalSigns.BMI AS BMI, 
                                            ClinVitalSigns.BPSystolic AS BPSystolic, 
                                            ClinVitalSigns.BPDiastolic AS BPDiastolic, 
                                            '' AS CodeSystem, 
                                            '' AS CodeSystemOID, 
                                            '' AS UMLSSystemOID 
                                        FROM 
                                            ClinicalVitalSigns AS ClinVitalSigns 
                                        WHERE 
                                            ClinVitalSigns.PatientId = ?PatientId AND 
                                            ClinVitalSigns.DeletedUserId = 0 AND 
                                            DATE(ClinVitalSigns.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) AND 
                                            ( 
                                                ClinVitalSigns.BPSystolic < 140 AND ClinVitalSigns.BPDiastolic < 90 
                                            ) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // DataType_1 through DataType_3 become the integer values of the enum members.
                    // Plain Replace works because no token here is a prefix of another; a
                    // DataType_10 would need replacing before DataType_1.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.DiagnosisActive).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_3", ((int)CQMClinicalDataType.VitalSigns).ToString());

                    break;
                }

                // Procedures from four value sets and medications from two value sets, all in the
                // period. The column list is shorter than the first measure's, so each measure's
                // table has its own column set.
                case Measures.InfluenzaVaccination:
                {
                    // Instructions and Active carry real values only in the medication branch; the
                    // procedure branch selects '' and 0.
                    strQuery = @"SELECT * FROM 
                                    (
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            '' AS Instructions, 
                                            0 AS Active, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1025' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            ClinMed.EntryDate AS EntryDate, 
                                            ClinMed.RxNormCode AS Code, 
                                            ClinMed.Medname AS Description, 
                                            ClinMed.Instructions AS Instructions, 
                                            ClinMed.Active AS Active, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalMedications AS ClinMed 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON ( ListUMLSValueSets.Code = ClinMed.RxNormCode 
                                                                            AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                    '2.16.840.1.113883.3.464.1003.196.12.1253', 
                                                                                                                    '2.16.840.1.113883.3.464.1003.196.12.1254' 
                                                                                                                  ) 
                                                                          ) 
                                        WHERE 
                                            ClinMed.PatientId = ?PatientId AND 
                                            ClinMed.DeletedUserId = 0 AND 
                                            DATE(ClinMed.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Procedures take the Procedure type and medications the MedicationOrder type.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.MedicationOrder).ToString());

                    break;
                }

                // Procedures from three value sets plus every medication in the period. Two
                // procedure sets are limited to the period, and the third has no date filter. The
                // medication branch uses a LEFT JOIN without an OID test, so medications whose
                // code is not in the value-set table appear with NULL code-system columns, and a
                // code found in several value sets produces one row per match.
                case Measures.PainAssessmentAndFollowUp:
                {
                    strQuery = @"SELECT * FROM 
                                    (
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            '' AS Instructions, 
                                            0 AS Active, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.600.1.1834', 
                                                                                                                     '2.16.840.1.113883.3.600.1.1502', 
                                                                                                                     '2.16.840.1.113883.3.600.1.462' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN('2.16.840.1.113883.3.600.1.1834', '2.16.840.1.113883.3.600.1.1502') AND 
                                                    DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN('2.16.840.1.113883.3.600.1.462') 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            ClinMed.EntryDate AS EntryDate, 
                                            ClinMed.RxNormCode AS Code, 
                                            ClinMed.Medname AS Description, 
                                            ClinMed.Instructions AS Instructions, 
                                            ClinMed.Active AS Active, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalMedications AS ClinMed 
                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets ON ( ListUMLSValueSets.Code = ClinMed.RxNormCode ) 
                                        WHERE 
                                            ClinMed.PatientId = ?PatientId AND 
                                            ClinMed.DeletedUserId = 0 AND 
                                            DATE(ClinMed.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Procedure and medication types, as for the influenza case.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.MedicationOrder).ToString());

                    break;
                }

                // Diagnoses under three date rules, procedures in the 337-day window ending at
                // dtEnd, and lab results on or before dtEnd in three value sets.
                case Measures.PneumococcalVaccination:
                {
                    // For lab rows, the code, description, date and code-system columns come from
                    // the TestResults LOINC fields when TestResults.LoincNum is non-empty, and
                    // from the SubTestNames link otherwise; the WHERE uses the same switch.
                    // GetCQMByDatesAndMeasure chooses by TestNameId2 instead. A NULL chosen date
                    // becomes 1900-01-01.
                    strQuery = @"SELECT * FROM 
                                    ( 
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinDiags.PatientId AS PatientId, 
                                            DATE(Patients.Dob) AS PatientDOB, 
                                            ClinDiags.EntryDate AS EntryDate, 
                                            ClinDiags.LongTerm AS LongTerm, 
                                            ClinDiags.EndDate AS EndDate, 
                                            '' AS PanelLoincNum, 
                                            '' AS PanelLoincCommonName, 
                                            ClinDiags.DiagCode AS Code, 
                                            ClinDiags.Description AS Description, 
                                            ClinDiags.Active AS Active, 
                                            IFNULL(ListHealthStatus.Code, '') AS HealthStatusCode, 
                                            IFNULL(ListHealthStatus.Description, '') AS HealthStatusDescription,  
                                            '' AS ReferenceRange, 
                                            '' AS ResultValue, 
                                            '' AS UnitOfMeasure, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalDiagnoses AS ClinDiags 
                                            INNER JOIN Patients ON( Patients.PatientId = ClinDiags.PatientId ) 
                                            LEFT JOIN {SharedTablesPrefix}ListHealthStatus ON( ListHealthStatus.id = ClinDiags.HealthStatusId ) 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinDiags.DiagCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.113.12.1001', 
                                                                                                                     
                                                                                                                     '2.16.840.1.113883.3.464.1003.108.12.1011', 
                                                                                                                     
                                                                                                                     '2.16.840.1.113883.3.464.1003.113.12.1036', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.106.12.1003', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.114.12.1012' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinDiags.PatientId = ?PatientId AND 
                                            ClinDiags.DeletedUserId = 0 AND 
                                            ( 
                                                ( ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.113.12.1001' AND DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) ) OR 
                                                ( ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1011' AND DATE(ClinDiags.EntryDate) <= DATE(?dtEnd) ) OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.113.12.1036', 
                                                                                        '2.16.840.1.113883.3.464.1003.106.12.1003', 
                                                                                        '2.16.840.1.113883.3.464.1003.114.12.1012' 
                                                                                      ) AND 
                                                    DATE(ClinDiags.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(ClinDiags.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            ClinProc.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            '' AS PanelLoincNum, 
                                            '' AS PanelLoincCommonName, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            '' AS ReferenceRange, 
                                            '' AS ResultValue, 
                                            '' AS UnitOfMeasure, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                       '2.16.840.1.113883.3.464.1003.101.12.1010' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -337 DAY) AND DATE(ClinProc.EntryDate) <= DATE(?dtEnd) ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_3 AS DataType, 
                                            LabResults.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.TestDate, LabResults.Reported), DATE('1900-01-01')) AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            TestResults.PanelLoincNum AS PanelLoincNum, 
                                            TestResults.PanelLoincCommonName AS PanelLoincCommonName, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincNum, Loinc01.LOINC_NUM), '') AS Code, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincDescription, Loinc01.LONG_COMMON_NAME), '') AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            TestResults.ReferenceRange AS ReferenceRange, 
                                            TestResults.TextResult AS ResultValue, 
                                            IFNULL( ListLabUnitofMeasure.Abbrevation, '') AS UnitOfMeasure, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystem, UMLSLoinc01.CodeSystem), '') AS CodeSystem, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystemOID, UMLSLoinc01.CodeSystemOID), '')  AS CodeSystemOID, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.UMLSSystemOID, UMLSLoinc01.UMLSSystemOID), '')  AS UMLSSystemOID 
                                        FROM 
                                            LabResults 
                                            INNER JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                            LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                            LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON( UMLSLoinc01.Code = Loinc01.LOINC_NUM AND 
                                                                                           UMLSLoinc01.UMLSSystemOID IN( 
                                                                                                                         '2.16.840.1.113883.3.464.1003.113.12.1033', 
                                                                                                                         '2.16.840.1.113883.3.464.1003.113.12.1034', 
                                                                                                                         '2.16.840.1.113883.3.464.1003.113.12.1035' 
                                                                                                                       ) 
                                                                                         ) 

                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON( UMLSLoinc02.Code = TestResults.LoincNum AND 
                                                                                           UMLSLoinc02.UMLSSystemOID IN( 
                                                                                                                         '2.16.840.1.113883.3.464.1003.113.12.1033', 
                                                                                                                         '2.16.840.1.113883.3.464.1003.113.12.1034', 
                                                                                                                         '2.16.840.1.113883.3.464.1003.113.12.1035' 
                                                                                                                       ) 
                                                                                         ) 

                                            LEFT JOIN {SharedTablesPrefix}ListLabUnitofMeasure ON (ListLabUnitofMeasure.ListLabUnitofMeasureId = TestResults.UnitOfMeasureId) 
                                        WHERE 
                                            LabResults.PatientId = ?PatientId AND 
                                            LabResults.DeletedUserId = 0 AND 
                                            ( 
                                                IF( 
                                                    TestResults.LoincNum != '', 
                                                    ( 
                                                        UMLSLoinc02.UMLSSystemOID IN( 
                                                                                      '2.16.840.1.113883.3.464.1003.113.12.1033', 
                                                                                      '2.16.840.1.113883.3.464.1003.113.12.1034', 
                                                                                      '2.16.840.1.113883.3.464.1003.113.12.1035' 
                                                                                    ) AND 
                                                        DATE(TestResults.TestDate) <= DATE(?dtEnd) 
                                                    ) 
                                                    , 
                                                    ( 
                                                        UMLSLoinc01.UMLSSystemOID IN( 
                                                                                      '2.16.840.1.113883.3.464.1003.113.12.1033', 
                                                                                      '2.16.840.1.113883.3.464.1003.113.12.1034', 
                                                                                      '2.16.840.1.113883.3.464.1003.113.12.1035' 
                                                                                    ) AND 
                                                        DATE(LabResults.Reported) <= DATE(?dtEnd) 
                                                    ) 
                                                ) 
                                            ) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Diagnosis, procedure and laboratory types, in that order.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.DiagnosisActive).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_3", ((int)CQMClinicalDataType.LaboratoryTestResult).ToString());

                    break;
                }

                // Procedures under three date rules and lab results from one value set between one
                // year before dtStart and dtEnd. There is no diagnosis branch, so no PatientId or
                // DOB column.
                case Measures.FunctionalStatusAssessment_51_64:
                {
                    // Lab rows pick their fields by whether TestResults.LoincNum is non-empty, as
                    // in the pneumococcal case.
                    strQuery = @"SELECT * FROM 
                                    ( 
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            '' AS PanelLoincNum, 
                                            '' AS PanelLoincCommonName, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            '' AS ReferenceRange, 
                                            '' AS ResultValue, 
                                            '' AS UnitOfMeasure, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1240', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.198.12.1020', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.108.12.1018' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                        '2.16.840.1.113883.3.526.3.1240' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.198.12.1020' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.108.12.1018' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.TestDate, LabResults.Reported), DATE('1900-01-01')) AS EntryDate, 
                                            TestResults.PanelLoincNum AS PanelLoincNum, 
                                            TestResults.PanelLoincCommonName AS PanelLoincCommonName, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincNum, Loinc01.LOINC_NUM), '') AS Code, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincDescription, Loinc01.LONG_COMMON_NAME), '') AS Description, 
                                            TestResults.ReferenceRange AS ReferenceRange, 
                                            TestResults.TextResult AS ResultValue, 
                                            IFNULL( ListLabUnitofMeasure.Abbrevation, '') AS UnitOfMeasure, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystem, UMLSLoinc01.CodeSystem), '') AS CodeSystem, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystemOID, UMLSLoinc01.CodeSystemOID), '')  AS CodeSystemOID, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.UMLSSystemOID, UMLSLoinc01.UMLSSystemOID), '')  AS UMLSSystemOID 
                                        FROM 
                                            LabResults 
                                            INNER JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                            LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                            LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON (UMLSLoinc01.Code = Loinc01.LOINC_NUM AND 
                                                                                           UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1018') 

                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON (UMLSLoinc02.Code = TestResults.LoincNum AND 
                                                                                           UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1018') 

                                            LEFT JOIN {SharedTablesPrefix}ListLabUnitofMeasure ON (ListLabUnitofMeasure.ListLabUnitofMeasureId = TestResults.UnitOfMeasureId) 
                                        WHERE 
                                            LabResults.PatientId = ?PatientId AND 
                                            LabResults.DeletedUserId = 0 AND 
                                            ( 
                                                IF( 
                                                    TestResults.LoincNum != '', 
                                                    ( 
                                                        UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1018' AND 
                                                        DATE(TestResults.TestDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(TestResults.TestDate) <= DATE(?dtEnd) 
                                                    ) 
                                                    , 
                                                    ( 
                                                        UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1018' AND 
                                                        DATE(LabResults.Reported) >= DATE_ADD(DATE(?dtStart), INTERVAL -1 YEAR) AND DATE(LabResults.Reported) <= DATE(?dtEnd) 
                                                    ) 
                                                ) 
                                            ) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Procedure and laboratory types.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.LaboratoryTestResult).ToString());

                    break;
                }

                // Both age variants share this case, since the supporting records do not depend on
                // age.
                case Measures.FunctionalStatusAssessment_65:
                case Measures.FunctionalStatusAssessment_Over64:
                {
                    // Vital signs are taken from six months before dtStart through dtEnd. The
                    // three BMI ranges together match every non-NULL BMI, so only rows with a NULL
                    // BMI are left out. Procedures from the second set and diagnoses from two of
                    // the three sets have no date filter.
                    strQuery = @"SELECT * FROM 
                                    ( 
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinProc.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            0 AS Height, 
                                            0 AS Weight, 
                                            0 AS BMI, 
                                            0 AS BPSystolic, 
                                            0 AS BPDiastolic, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.600.1.1751', 

                                                                                                                     '2.16.840.1.113883.3.600.1.1525' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1751' AND 
                                                    DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1525' 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            ClinDiags.PatientId AS PatientId, 
                                            DATE(Patients.Dob) AS PatientDOB, 
                                            ClinDiags.EntryDate AS EntryDate, 
                                            ClinDiags.LongTerm AS LongTerm, 
                                            ClinDiags.EndDate AS EndDate, 
                                            ClinDiags.DiagCode AS Code, 
                                            ClinDiags.Description AS Description, 
                                            ClinDiags.Active AS Active, 
                                            IFNULL(ListHealthStatus.Code, '') AS HealthStatusCode, 
                                            IFNULL(ListHealthStatus.Description, '') AS HealthStatusDescription, 
                                            0 AS Height, 
                                            0 AS Weight, 
                                            0 AS BMI, 
                                            0 AS BPSystolic, 
                                            0 AS BPDiastolic, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalDiagnoses AS ClinDiags 
                                            INNER JOIN Patients ON( Patients.PatientId = ClinDiags.PatientId ) 
                                            LEFT JOIN {SharedTablesPrefix}ListHealthStatus ON( ListHealthStatus.id = ClinDiags.HealthStatusId ) 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinDiags.DiagCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.600.1.1579', 

                                                                                                                     '2.16.840.1.113883.3.600.1.1623', 

                                                                                                                     '2.16.840.1.113883.3.600.1.1528' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinDiags.PatientId = ?PatientId AND 
                                            ClinDiags.DeletedUserId = 0 AND 
                                            ( 
                                                ( ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1579' ) OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1623' AND 
                                                    ( 
                                                        ( ClinDiags.LongTerm = 0 AND YEAR(ClinDiags.EndDate) > 1900 AND DATE(ClinDiags.EndDate) <= DATE(?dtStart) ) OR 
                                                        ( DATE(ClinDiags.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) ) 
                                                    ) 
                                                ) OR 
                                                ( ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.600.1.1528' ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_3 AS DataType, 
                                            ClinVitalSigns.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinVitalSigns.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            '' AS Code, 
                                            '' AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            ClinVitalSigns.Height AS Height, 
                                            ClinVitalSigns.Weight AS Weight, 
                                            ClinVitalSigns.BMI AS BMI, 
                                            ClinVitalSigns.BPSystolic AS BPSystolic, 
                                            ClinVitalSigns.BPDiastolic AS BPDiastolic, 
                                            '' AS CodeSystem, 
                                            '' AS CodeSystemOID, 
                                            '' AS UMLSSystemOID 
                                        FROM 
                                            ClinicalVitalSigns AS ClinVitalSigns 
                                        WHERE 
                                            ClinVitalSigns.PatientId = ?PatientId AND 
                                            ClinVitalSigns.DeletedUserId = 0 AND 
                                            DATE(ClinVitalSigns.EntryDate) BETWEEN DATE_ADD(DATE(?dtStart), INTERVAL -6 MONTH) AND DATE(?dtEnd) AND 
                                            ( 
                                                ( ClinVitalSigns.BMI >= 18.5 AND ClinVitalSigns.BMI <= 25 ) OR 
                                                ( ClinVitalSigns.BMI >= 25 ) OR 
                                                ( ClinVitalSigns.BMI <= 18.5 ) 
                                            ) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Procedure, diagnosis and vital-sign types.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.DiagnosisActive).ToString());
                    strQuery = strQuery.Replace("DataType_3", ((int)CQMClinicalDataType.VitalSigns).ToString());

                    break;
                }

                // Procedures under four date rules (the period, up to dtEnd, and the nine-year and
                // four-year look-backs), diagnoses from one set up to dtEnd, and lab results in
                // the period.
                case Measures.PreventiveCareAndScreening:
                {
                    // The lab branch switches on TestResults.LoincNum, like the other record
                    // queries.
                    strQuery = @"SELECT * FROM 
                                    ( 
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinProc.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            '' AS PanelLoincNum, 
                                            '' AS PanelLoincCommonName, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            '' AS ReferenceRange, 
                                            '' AS ResultValue, 
                                            '' AS UnitOfMeasure, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1240', 

                                                                                                                     '2.16.840.1.113883.3.464.1003.198.12.1019', 

                                                                                                                     '2.16.840.1.113883.3.464.1003.108.12.1020', 

                                                                                                                     '2.16.840.1.113883.3.464.1003.198.12.1010' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1016', 
                                                                                        '2.16.840.1.113883.3.526.3.1240' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1019' AND 
                                                    DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1020' AND 
                                                    DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -9 YEAR) AND 
                                                    DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1010' AND 
                                                    DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -4 YEAR) AND 
                                                    DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            ClinDiags.PatientId AS PatientId, 
                                            DATE(Patients.Dob) AS PatientDOB, 
                                            ClinDiags.EntryDate AS EntryDate, 
                                            ClinDiags.LongTerm AS LongTerm, 
                                            ClinDiags.EndDate AS EndDate, 
                                            '' AS PanelLoincNum, 
                                            '' AS PanelLoincCommonName, 
                                            ClinDiags.DiagCode AS Code, 
                                            ClinDiags.Description AS Description, 
                                            ClinDiags.Active AS Active, 
                                            IFNULL(ListHealthStatus.Code, '') AS HealthStatusCode, 
                                            IFNULL(ListHealthStatus.Description, '') AS HealthStatusDescription, 
                                            '' AS ReferenceRange, 
                                            '' AS ResultValue, 
                                            '' AS UnitOfMeasure, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalDiagnoses AS ClinDiags 
                                            INNER JOIN Patients ON( Patients.PatientId = ClinDiags.PatientId ) 
                                            LEFT JOIN {SharedTablesPrefix}ListHealthStatus ON( ListHealthStatus.id = ClinDiags.HealthStatusId ) 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinDiags.DiagCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.108.12.1001' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinDiags.PatientId = ?PatientId AND 
                                            ClinDiags.DeletedUserId = 0 AND 
                                            DATE(ClinDiags.EntryDate) <= DATE(?dtEnd) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_3 AS DataType, 
                                            LabResults.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.TestDate, LabResults.Reported), DATE('1900-01-01')) AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            TestResults.PanelLoincNum AS PanelLoincNum, 
                                            TestResults.PanelLoincCommonName AS PanelLoincCommonName, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincNum, Loinc01.LOINC_NUM), '') AS Code, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincDescription, Loinc01.LONG_COMMON_NAME), '') AS Description, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            TestResults.ReferenceRange AS ReferenceRange, 
                                            TestResults.TextResult AS ResultValue, 
                                            IFNULL( ListLabUnitofMeasure.Abbrevation, '') AS UnitOfMeasure, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystem, UMLSLoinc01.CodeSystem), '') AS CodeSystem, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystemOID, UMLSLoinc01.CodeSystemOID), '')  AS CodeSystemOID, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.UMLSSystemOID, UMLSLoinc01.UMLSSystemOID), '')  AS UMLSSystemOID 
                                        FROM 
                                            LabResults 
                                            INNER JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                            LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                            LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON (UMLSLoinc01.Code = Loinc01.LOINC_NUM AND 
                                                                                           UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011') 

                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON (UMLSLoinc02.Code = TestResults.LoincNum AND 
                                                                                           UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011') 

                                            LEFT JOIN {SharedTablesPrefix}ListLabUnitofMeasure ON (ListLabUnitofMeasure.ListLabUnitofMeasureId = TestResults.UnitOfMeasureId) 
                                        WHERE 
                                            LabResults.PatientId = ?PatientId AND 
                                            LabResults.DeletedUserId = 0 AND 
                                            ( 
                                                IF( 
                                                    TestResults.LoincNum != '', 
                                                    ( 
                                                        UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011' AND 
                                                        DATE(TestResults.TestDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                    ) 
                                                    , 
                                                    ( 
                                                        UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1011' AND 
                                                        DATE(LabResults.Reported) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                    ) 
                                                ) 
                                            ) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Procedure, diagnosis and laboratory types.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.DiagnosisActive).ToString());
                    strQuery = strQuery.Replace("DataType_3", ((int)CQMClinicalDataType.LaboratoryTestResult).ToString());

                    break;
                }

                // Procedures from four sets in the period or from one set up to dtEnd, plus lab
                // results with the two-year look-back from dtStart. Both arms of the lab IF
                // compare TestResults.TestDate with the window; only the value-set alias differs
                // between them.
                case Measures.ScreeningForDepressionAndFollowUpPlan_Over12:
                {
                    strQuery = @"SELECT * FROM 
                                    ( 
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            '' AS PanelLoincNum, 
                                            '' AS PanelLoincCommonName, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            '' AS ReferenceRange, 
                                            '' AS ResultValue, 
                                            '' AS UnitOfMeasure, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1016', 

                                                                                                                     '2.16.840.1.113883.3.464.1003.198.12.1014' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                        '2.16.840.1.113883.3.464.1003.101.12.1016' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.198.12.1014' AND 
                                                    DATE(ClinProc.EntryDate) <= DATE(?dtEnd) 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.TestDate, LabResults.Reported), DATE('1900-01-01')) AS EntryDate, 
                                            TestResults.PanelLoincNum AS PanelLoincNum, 
                                            TestResults.PanelLoincCommonName AS PanelLoincCommonName, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincNum, Loinc01.LOINC_NUM), '') AS Code, 
                                            IFNULL( IF(TestResults.LoincNum != '', TestResults.LoincDescription, Loinc01.LONG_COMMON_NAME), '') AS Description, 
                                            TestResults.ReferenceRange AS ReferenceRange, 
                                            TestResults.TextResult AS ResultValue, 
                                            IFNULL( ListLabUnitofMeasure.Abbrevation, '') AS UnitOfMeasure, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystem, UMLSLoinc01.CodeSystem), '') AS CodeSystem, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.CodeSystemOID, UMLSLoinc01.CodeSystemOID), '')  AS CodeSystemOID, 
                                            IFNULL( IF(TestResults.LoincNum != '', UMLSLoinc02.UMLSSystemOID, UMLSLoinc01.UMLSSystemOID), '')  AS UMLSSystemOID 
                                        FROM 
                                            LabResults 
                                            INNER JOIN TestResults ON (TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) 

                                            LEFT JOIN SubTestNames ON (SubTestNames.SubTestNameId = TestResults.SubTestNameId) 
                                            LEFT JOIN {SharedTablesPrefix}Loinc AS Loinc01 ON (Loinc01.LOINC_NUM = SubTestNames.Loinc) 
                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc01 ON (UMLSLoinc01.Code = Loinc01.LOINC_NUM AND 
                                                                                           UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017') 

                                            LEFT JOIN {SharedTablesPrefix}ListUMLSValueSets AS UMLSLoinc02 ON (UMLSLoinc02.Code = TestResults.LoincNum AND 
                                                                                           UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017') 

                                            LEFT JOIN {SharedTablesPrefix}ListLabUnitofMeasure ON (ListLabUnitofMeasure.ListLabUnitofMeasureId = TestResults.UnitOfMeasureId) 
                                        WHERE 
                                            LabResults.PatientId = ?PatientId AND 
                                            LabResults.DeletedUserId = 0 AND 
                                            ( 
                                                IF( 
                                                    TestResults.LoincNum != '', 
                                                    ( 
                                                        UMLSLoinc02.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017' AND 
                                                        DATE(TestResults.TestDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -2 YEAR) AND DATE(TestResults.TestDate) <= DATE(?dtEnd) 
                                                    ) 
                                                    , 
                                                    ( 
                                                        UMLSLoinc01.UMLSSystemOID = '2.16.840.1.113883.3.464.1003.108.12.1017' AND 
                                                        DATE(TestResults.TestDate) >= DATE_ADD(DATE(?dtStart), INTERVAL -2 YEAR) AND DATE(TestResults.TestDate) <= DATE(?dtEnd) 
                                                    ) 
                                                ) 
                                            ) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Procedure and laboratory types.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.LaboratoryTestResult).ToString());

                    break;
                }

                // Four record kinds. Procedures come from the population sets in the period and
                // from three more sets dated on or after two years before dtEnd. Diagnoses count
                // up to dtEnd. Smoking-status entries and medications count from two years before
                // dtEnd onward. The social-history branch joins SmokingStatus with an INNER JOIN,
                // so entries without a matching status are left out.
                case Measures.PatientSafetyAllMedicationsReviewed:
                {
                    strQuery = @"SELECT * FROM 
                                    ( 
                                        SELECT 
                                            DataType_1 AS DataType, 
                                            ClinProc.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinProc.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            ClinProc.ProcCode AS Code, 
                                            ClinProc.Description AS Description, 
                                            '' AS Instructions, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalProcedures AS ClinProc 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinProc.ProcCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.526.3.1492', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1245', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1020', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1011', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1496', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1141', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1285', 

                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1027', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1030', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                                                     '2.16.840.1.113883.3.464.1003.101.12.1026', 
                                                                                                                     '2.16.840.1.113883.3.526.3.1240', 

                                                                                                                     '2.16.840.1.113883.3.526.3.1007', 

                                                                                                                     '2.16.840.1.113883.3.526.3.1278', 

                                                                                                                     '2.16.840.1.113883.3.526.3.509' 
                                                                                                                   ) 
                                                                             ) 
                                        WHERE 
                                            ClinProc.PatientId = ?PatientId AND 
                                            ClinProc.DeletedUserId = 0 AND 
                                            ( 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                         '2.16.840.1.113883.3.526.3.1492', 
                                                                                         '2.16.840.1.113883.3.526.3.1245', 
                                                                                         '2.16.840.1.113883.3.526.3.1020', 
                                                                                         '2.16.840.1.113883.3.526.3.1011', 
                                                                                         '2.16.840.1.113883.3.464.1003.101.12.1001', 
                                                                                         '2.16.840.1.113883.3.526.3.1496', 
                                                                                         '2.16.840.1.113883.3.526.3.1141', 
                                                                                         '2.16.840.1.113883.3.526.3.1285', 

                                                                                         '2.16.840.1.113883.3.464.1003.101.12.1027', 
                                                                                         '2.16.840.1.113883.3.464.1003.101.12.1030', 
                                                                                         '2.16.840.1.113883.3.464.1003.101.12.1023', 
                                                                                         '2.16.840.1.113883.3.464.1003.101.12.1025', 
                                                                                         '2.16.840.1.113883.3.464.1003.101.12.1026', 
                                                                                         '2.16.840.1.113883.3.526.3.1240' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) 
                                                ) 
                                                OR 
                                                ( 
                                                    ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                        '2.16.840.1.113883.3.526.3.1007', 
                                                                                        '2.16.840.1.113883.3.526.3.1278', 
                                                                                        '2.16.840.1.113883.3.526.3.509' 
                                                                                      ) AND 
                                                    DATE(ClinProc.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) 
                                                ) 
                                            ) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_2 AS DataType, 
                                            ClinDiags.PatientId AS PatientId, 
                                            DATE(Patients.Dob) AS PatientDOB, 
                                            ClinDiags.EntryDate AS EntryDate, 
                                            ClinDiags.LongTerm AS LongTerm, 
                                            ClinDiags.EndDate AS EndDate, 
                                            ClinDiags.DiagCode AS Code, 
                                            ClinDiags.Description AS Description, 
                                            '' AS Instructions, 
                                            ClinDiags.Active AS Active, 
                                            IFNULL(ListHealthStatus.Code, '') AS HealthStatusCode, 
                                            IFNULL(ListHealthStatus.Description, '') AS HealthStatusDescription, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalDiagnoses AS ClinDiags 
                                            INNER JOIN Patients ON( Patients.PatientId = ClinDiags.PatientId ) 
                                            LEFT JOIN {SharedTablesPrefix}ListHealthStatus ON( ListHealthStatus.id = ClinDiags.HealthStatusId ) 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( ListUMLSValueSets.Code = ClinDiags.DiagCode 
                                                                             AND ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                     '2.16.840.1.113883.3.526.3.1259' 
                                                                                                                   ) 
                                                                           ) 
                                        WHERE 
                                            ClinDiags.PatientId = ?PatientId AND 
                                            ClinDiags.DeletedUserId = 0 AND 
                                            DATE(ClinDiags.EntryDate) <= DATE(?dtEnd) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_3 AS DataType, 
                                            ClinSocHist.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinSocHist.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            SmokingStatus.Snomed AS Code, 
                                            SmokingStatus.label AS Description, 
                                            '' AS Instructions, 
                                            0 AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalSocialHistory AS ClinSocHist 
                                            INNER JOIN SmokingStatus ON( SmokingStatus.SmokingStatusId = ClinSocHist.SmokingStatusId ) 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON( 
                                                                             ListUMLSValueSets.Code = SmokingStatus.Snomed AND 
                                                                             ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                 '2.16.840.1.113883.3.526.3.1189', 
                                                                                                                 '2.16.840.1.113883.3.526.3.1170' 
                                                                                                               ) 
                                                                           ) 
                                        WHERE 
                                            ClinSocHist.PatientId = ?PatientId AND 
                                            ClinSocHist.DeletedUserId = 0 AND 
                                            DATE(ClinSocHist.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) 

                                        UNION ALL 

                                        SELECT 
                                            DataType_4 AS DataType, 
                                            ClinMed.PatientId AS PatientId, 
                                            DATE('1900-01-01') AS PatientDOB, 
                                            ClinMed.EntryDate AS EntryDate, 
                                            0 AS LongTerm, 
                                            '1900-01-01' AS EndDate, 
                                            ClinMed.RxNormCode AS Code, 
                                            ClinMed.Medname AS Description, 
                                            ClinMed.Instructions AS Instructions, 
                                            ClinMed.Active AS Active, 
                                            '' AS HealthStatusCode, 
                                            '' AS HealthStatusDescription, 
                                            ListUMLSValueSets.CodeSystem AS CodeSystem, 
                                            ListUMLSValueSets.CodeSystemOID AS CodeSystemOID, 
                                            ListUMLSValueSets.UMLSSystemOID AS UMLSSystemOID 
                                        FROM 
                                            ClinicalMedications AS ClinMed 
                                            INNER JOIN {SharedTablesPrefix}ListUMLSValueSets ON ( ListUMLSValueSets.Code = ClinMed.RxNormCode AND 
                                                                              ListUMLSValueSets.UMLSSystemOID IN( 
                                                                                                                  '2.16.840.1.113883.3.526.3.1190' 
                                                                                                                ) 
                                                                          ) 
                                        WHERE 
                                            ClinMed.PatientId = ?PatientId AND 
                                            ClinMed.DeletedUserId = 0 AND 
                                            DATE(ClinMed.EntryDate) >= DATE_ADD(DATE(?dtEnd), INTERVAL -2 YEAR) 
                                    ) 
                                    AS Records 
                                    ORDER BY 
                                        DataType, EntryDate DESC 
                                    ";

                    // Four tokens here, the most of any case. Their order of replacement does not
                    // matter, since none is a prefix of another.
                    strQuery = strQuery.Replace("DataType_1", ((int)CQMClinicalDataType.Procedure).ToString());
                    strQuery = strQuery.Replace("DataType_2", ((int)CQMClinicalDataType.DiagnosisActive).ToString());
                    strQuery = strQuery.Replace("DataType_3", ((int)CQMClinicalDataType.SmokingStatus).ToString());
                    strQuery = strQuery.Replace("DataType_4", ((int)CQMClinicalDataType.MedicationOrder).ToString());

                    break;
                }
            }

            // An unhandled measure returns null, not an empty table, so callers must check for it.
            DataTable dtCQMMeasures = null;
            if (strQuery != "")
            {
                // ?PatientId restricts every UNION branch to the one patient. Dates are passed as
                // Date values, dropping any time part.
                Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientId", nPatientId }, { "?dtStart", dtStart.Date }, { "?dtEnd", dtEnd.Date } };
                dtCQMMeasures = this.Client.GetDataTable(strQuery, parameters);
            }
            return dtCQMMeasures;
        }

        /// <summary>
        /// Builds one row per patient in the chosen age band who has a billed charge for the
        /// provider in the period, using charge lines rather than clinical procedures. Each row
        /// counts vital-sign rows in a normal and an above-normal BMI band, and bills carrying one
        /// diagnosis code. eMeasure picks the band: 65 or older with BMI 22 to under 30 and 30 or
        /// more, or 18 to 64 with 18.5 to under 25 and 25 or more.
        /// </summary>
        public DataTable GetNQF0421(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure)
        {
            // Set CPTCodes to be used
            StringBuilder strCPTCodes = new StringBuilder();
            // Denominator charge codes, quoted and comma-separated so the text can be pasted into
            // IN(). The last Append has no trailing comma, which IN() would reject.
            strCPTCodes.Append("'90801', '90802', '90804', '90805', '90806', '90807', '90808', '90809', ");
            strCPTCodes.Append("'97001', '97003', '97802', '97803', '98960', ");
            strCPTCodes.Append("'99201', '99202', '99203', '99204', '99205', '99211', '99212', '99213', '99214', '99215', ");
            strCPTCodes.Append("'99324', '99325', '99326', '99327', '99328', '99334', '99335', '99336', '99337', ");
            strCPTCodes.Append("'99341', '99342', '99343', '99344', '99345', '99347', '99348', '99349', '99350'");

            // BMI measurements count from six months before dtStart through dtEnd. AddMonths
            // clamps the day when the target month is shorter, so a start on the 31st lands on the
            // 30th of a 30-day month.
            DateTime dtStartDateSixMonths = dtStart.AddMonths(-6);

            // Query
            string strQueryFull = @"SELECT
                                                    Patients.PatientId AS PatientId,
                                                    Patients.Lastname AS PatientLastname,
                                                    Patients.Firstname AS PatientFirstname,
                                                    Patients.DOB AS PatientDob,
                                                    MAX(pcd.StartDate) AS EncounterDate,
                                                    IFNULL( (?BMI_01), 0) AS BMI_01,
                                                    IFNULL( (?BMI_02), 0) AS BMI_02,
                                                    IFNULL( (?DiagCodes_01), 0) AS DiagCodes_01
                                                FROM
                                                    PatientChargeDetail AS pcd
                                                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = pcd.PatientBillQuoteId AND pcd.BillQuoteFlag = 0)
                                                    INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                                                WHERE
                                                    PatientBills.InvoiceType IN(4)
                                                    AND PatientBills.DeletedUserId = 0
                                                    AND PatientBills.Voided = 0
                                                    AND PatientBills.ProviderId = ?ProviderId
                                                    AND Patients.DeletedUserId = 0
                                                    AND pcd.ProcCode IN (?DenominatorCptCodes)
                                                    AND pcd.PatientBillPaymentId = 0
                                                    AND ( DATE(pcd.StartDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate) )
                                                    AND ?PatientDobRange
                                                GROUP BY
                                                    Patients.PatientId
                                                ";

            // Add CPTCodes
            strQueryFull = strQueryFull.Replace("?DenominatorCptCodes", strCPTCodes.ToString());

            // DiagCodes_01
            string strDiagCodes_01 = @"SELECT
                                                    IFNULL(COUNT(PatientBills.PatientBillId), 0) AS Total
                                                FROM
                                                    PatientBills
                                                WHERE
                                                    PatientBills.PatientId = Patients.PatientId
                                                    AND PatientBills.InvoiceType IN(4)
                                                    AND PatientBills.DeletedUserId = 0
                                                    AND PatientBills.Voided = 0
                                                    AND PatientBills.ProviderId = ?ProviderId
                                                    AND (
                                                            DiagCode1 IN(?DiagCodes) OR
                                                            DiagCode2 IN(?DiagCodes) OR
                                                            DiagCode3 IN(?DiagCodes) OR
                                                            DiagCode4 IN(?DiagCodes) OR
                                                            DiagCode5 IN(?DiagCodes) OR
                                                            DiagCode6 IN(?DiagCodes) OR
                                                            DiagCode7 IN(?DiagCodes) OR
                                                            DiagCode8 IN(?DiagCodes)
                                                        )
                                                ";

            // One quoted code, pasted into all eight DiagCode IN() tests. More codes would follow
            // the same quoted, comma-separated form.
            string strDiagCodes = "'V65.3'";
            // DiagCodes_01 counts the patient's non-voided bills for this provider with the code
            // in any of the eight slots. The subquery has no date test, so bills at any date
            // count.
            strDiagCodes_01 = strDiagCodes_01.Replace("?DiagCodes", strDiagCodes);

            // Add DiagCodes_01
            strQueryFull = strQueryFull.Replace("?DiagCodes_01", strDiagCodes_01);

            // Parameters shared by both variants; ?DobMin, and ?DobMax where needed, are added by
            // the branch that uses them. All dates go in as Date values.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ProviderId", nProviderId }, { "?StartDate", dtStart.Date }, { "?EndDate", dtEnd.Date }, { "?dtStartDateSixMonths", dtStartDateSixMonths.Date } };

            // Dates of Birth
            string strBMI_01 = "";
            // The BMI subqueries stay empty unless eMeasure matches one of the two variants below.
            string strBMI_02 = "";

            // Receives the finished text just before execution.
            string strQuery = "";
            // Each BMI subquery ends with GROUP BY PatientId, so it returns no row when nothing
            // matches, and the outer IFNULL then supplies 0. Bounds are half-open: a BMI of
            // exactly 30 falls in the above-normal count, not the normal one.
            if (eMeasure == PQRMeasures.NQF_0421_a_Adult_Weight_Screening_and_Follow_up_65_years_and_Older)
            {
                // Patients born on or before the same day 65 years before dtEnd are 65 or older at
                // dtEnd. Here age is measured at the period's end, unlike the CQM queries, which
                // measure it at dtStart.
                DateTime dtDobMin50 = dtEnd.AddYears(-65);

                // Add PatientDobRange
                strQueryFull = strQueryFull.Replace("?PatientDobRange", "DATE(Patients.Dob) <= DATE(?DobMin)");

                // Parameters
                parameters.Add("?DobMin", dtDobMin50.Date);

                // BMI_01 - Has BMI in normal parameters
                strBMI_01 = @"SELECT
                                        IFNULL(COUNT(ClinicalVitalSigns.CVitalSignId), 0) AS Total
                                    FROM
                                        ClinicalVitalSigns
                                    WHERE
                                        ClinicalVitalSigns.PatientId = Patients.PatientId
                                        AND ClinicalVitalSigns.DeletedUserId = 0
                                        AND DATE(ClinicalVitalSigns.EntryDate) >= DATE(?dtStartDateSixMonths)
                                        AND DATE(ClinicalVitalSigns.EntryDate) <= DATE(?EndDate)
                                        AND (ClinicalVitalSigns.bmi >= 22 AND ClinicalVitalSigns.bmi < 30)
                                    GROUP BY
                                        ClinicalVitalSigns.PatientId";

                // BMI_02 - Has BMI above normal parameters
                strBMI_02 = @"SELECT
                                        IFNULL(COUNT(ClinicalVitalSigns.CVitalSignId), 0) AS Total
                                    FROM
                                        ClinicalVitalSigns
                                    WHERE
                                        ClinicalVitalSigns.PatientId = Patients.PatientId
                                        AND ClinicalVitalSigns.DeletedUserId = 0
                                        AND DATE(ClinicalVitalSigns.EntryDate) >= DATE(?dtStartDateSixMonths)
                                        AND DATE(ClinicalVitalSigns.EntryDate) <= DATE(?EndDate)
                                        AND ClinicalVitalSigns.bmi >= 30
                                    GROUP BY
                                        ClinicalVitalSigns.PatientId";
            }
            else if (eMeasure == PQRMeasures.NQF_0421_b_Adult_Weight_Screening_and_Follow_up_Between_18_and_64_Years_Old)
            {
                // DOB must lie between dtEnd minus 64 years and dtEnd minus 18 years, both
                // inclusive. With dtEnd on month and day M of year Y, births from M of Y-64 to M
                // of Y-18 qualify. Someone turning 64 on that very day is in, but someone who
                // turned 64 the day before is out.
                DateTime dtDobMin = dtEnd.AddYears(-18);
                DateTime dtDobMax = dtEnd.AddYears(-64);

                // Add PatientDobRange
                strQueryFull = strQueryFull.Replace("?PatientDobRange", "DATE(Patients.Dob) BETWEEN DATE(?DobMax) AND DATE(?DobMin)");

                // Parameters
                parameters.Add("?DobMin", dtDobMin.Date);
                // ?DobMax pairs with the BETWEEN in this branch's DOB condition.
                parameters.Add("?DobMax", dtDobMax.Date);

                // BMI_01 - Has BMI in normal parameters
                strBMI_01 = @"SELECT
                                        IFNULL(COUNT(ClinicalVitalSigns.CVitalSignId), 0) AS Total
                                    FROM
                                        ClinicalVitalSigns
                                    WHERE
                                        ClinicalVitalSigns.PatientId = Patients.PatientId
                                        AND ClinicalVitalSigns.DeletedUserId = 0
                                        AND DATE(ClinicalVitalSigns.EntryDate) >= DATE(?dtStartDateSixMonths)
                                        AND DATE(ClinicalVitalSigns.EntryDate) <= DATE(?EndDate)
                                        AND (ClinicalVitalSigns.bmi >= 18.5 AND ClinicalVitalSigns.bmi < 25)
                                    GROUP BY
                                        ClinicalVitalSigns.PatientId";

                // BMI_02 - Has BMI above normal parameters
                strBMI_02 = @"SELECT
                                        IFNULL(COUNT(ClinicalVitalSigns.CVitalSignId), 0) AS Total
                                    FROM
                                        ClinicalVitalSigns
                                    WHERE
                                        ClinicalVitalSigns.PatientId = Patients.PatientId
                                        AND ClinicalVitalSigns.DeletedUserId = 0
                                        AND DATE(ClinicalVitalSigns.EntryDate) >= DATE(?dtStartDateSixMonths)
                                        AND DATE(ClinicalVitalSigns.EntryDate) <= DATE(?EndDate)
                                        AND ClinicalVitalSigns.bmi >= 25
                                    GROUP BY
                                        ClinicalVitalSigns.PatientId";
            }

            // Add BMI_01
            strQueryFull = strQueryFull.Replace("?BMI_01", strBMI_01);
            // Add BMI_02
            strQueryFull = strQueryFull.Replace("?BMI_02", strBMI_02);

            // Set QueryFull to Query
            strQuery = strQueryFull;

            // Get interpretation data
            DataTable dtNQF0421 = this.Client.GetDataTable(strQuery, parameters);
            // Each row has PatientId, names, DOB, the latest charge date and the three counts.
            // Pass or fail thresholds are not applied here.
            return dtNQF0421;
        }

        /// <summary>
        /// One row per patient aged 18 or more at dtEnd with a qualifying charge for the provider
        /// in the two years ending at dtEnd, with the number of distinct bills and a numerator
        /// count. Variant a counts social-history entries with certain Recode values in that
        /// window. Variant b first limits patients to those with other Recode values, then counts
        /// charge lines with two cessation procedure codes.
        /// </summary>
        public DataTable GetNQF0028(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure)
        {
            // Born on or before the same day 18 years before dtEnd, meaning age 18 or more at
            // dtEnd.
            DateTime dtDobMin = dtEnd.AddYears(-18);

            // Set CPTCodes to be used
            StringBuilder strCPTCodes = new StringBuilder();
            // Denominator charge codes, pasted into IN() as quoted text with no trailing comma.
            strCPTCodes.Append("'99201', '99202', '99203', '99204', '99205', ");
            strCPTCodes.Append("'99211', '99212', '99213', '99214', '99215', '99217', '99218', '99219', '99220', ");
            strCPTCodes.Append("'99241', '99242', '99243', '99244', '99245', ");
            strCPTCodes.Append("'99341', '99342', '99343', '99344', '99345', '99347', '99348', '99349', '99350', '99384', ");
            strCPTCodes.Append("'99385', '99386', '99387', '99394', '99395', '99396', '99397', ");
            strCPTCodes.Append("'99401', '99402', '99403', '99404', '99411', '99412', '99420', '99429', '99455', '99456'");

            // Computed from dtEnd and bound as ?EndDateTwoYears, so the look-back does not depend
            // on dtStart.
            DateTime dtStartDateTwoYears = dtEnd.AddYears(-2);

            // Query
            string strQueryFull = @"SELECT
                                                    Patients.PatientId AS PatientId,
                                                    Patients.Lastname AS PatientLastname,
                                                    Patients.Firstname AS PatientFirstname,
                                                    Patients.DOB AS PatientDob,
                                                    MAX(pcd.StartDate) AS EncounterDate,
                                                    IFNULL( COUNT(DISTINCT PatientBills.PatientBillId), 0) AS PatientBillsCount,
                                                    IFNULL( (?Numerator), 0) AS NumeratorCount
                                                FROM
                                                    PatientChargeDetail AS pcd
                                                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = pcd.PatientBillQuoteId AND pcd.BillQuoteFlag = 0)
                                                    INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                                                WHERE
                                                    0=0
                                                    AND PatientBills.InvoiceType IN(4)
                                                    AND PatientBills.DeletedUserId = 0
                                                    AND PatientBills.Voided = 0
                                                    AND PatientBills.ProviderId = ?ProviderId
                                                    AND DATE(Patients.Dob) <= DATE(?DobMin)
                                                    AND Patients.DeletedUserId = 0
                                                    AND pcd.ProcCode IN (?DenominatorCptCodes)
                                                    AND pcd.PatientBillPaymentId = 0
                                                    AND ( DATE(pcd.StartDate) >= DATE(?EndDateTwoYears) AND DATE(pcd.StartDate) <= DATE(?EndDate) )
                                                GROUP BY
                                                    Patients.PatientId
                                                ";

            // Add CPTCodes
            strQueryFull = strQueryFull.Replace("?DenominatorCptCodes", strCPTCodes.ToString());

            // Every token these queries use except ?Numerator, which is replaced as text, is bound
            // here.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ProviderId", nProviderId }, { "?DobMin", dtDobMin.Date }, { "?EndDateTwoYears", dtStartDateTwoYears.Date }, { "?EndDate", dtEnd.Date } };

            // Numerator
            string strNumerator = "";

            // The numerator counts social-history rows in the window whose SmokingStatus.Recode is
            // one of six values. GROUP BY makes the subquery return no row when none match, and
            // IFNULL then gives 0.
            if (eMeasure == PQRMeasures.NQF_0028_a_Preventive_Care_And_Screening_Pairs_Tobacco_Use_Assessment)
            {
                strNumerator = @"SELECT
                                            IFNULL(COUNT(ClinSocHist.ClinicalSocialHistoryId), 0) AS Total
                                        FROM
                                            ClinicalSocialHistory AS ClinSocHist
                                            INNER JOIN SmokingStatus ON SmokingStatus.SmokingStatusId = ClinSocHist.SmokingStatusId
                                        WHERE
                                            ClinSocHist.PatientId = Patients.PatientId
                                            AND DATE(ClinSocHist.EntryDate) >= DATE(?EndDateTwoYears)
                                            AND DATE(ClinSocHist.EntryDate) <= DATE(?EndDate)
                                            AND ClinSocHist.DeletedUserId = 0
                                            AND SmokingStatus.Recode IN ('1','2','3','4','5','6')
                                        GROUP BY
                                            ClinSocHist.PatientId
                                            ";
            }
            else if (eMeasure == PQRMeasures.NQF_0028_b_Preventive_Care_And_Screening_Pairs_Tobacco_Cessation_Intervention)
            {
                // Add WHERE
                string strCondition01 = "Patients.PatientId IN (\r\n                                                                    SELECT\r\n                                                                        ClinSocHist.PatientId\r\n                                                                    FROM\r\n                                                                        ClinicalSocialHistory AS ClinSocHist\r\n                                                                        INNER JOIN SmokingStatus ON SmokingStatus.SmokingStatusId = ClinSocHist.SmokingStatusId\r\n                                                                    WHERE\r\n                                                                        DATE(ClinSocHist.EntryDate) >= DATE(?EndDateTwoYears)\r\n                                                                        AND DATE(ClinSocHist.EntryDate) <= DATE(?EndDate)\r\n                                                                        AND ClinSocHist.DeletedUserId = 0\r\n                                                                        AND SmokingStatus.Recode IN ('1','2','6')\r\n                                                                    GROUP BY\r\n                                                                        ClinSocHist.PatientId\r\n                                                                    )\r\n                                                                ";
                // WHERE 0=0 serves as an anchor: replacing it with "0=0 AND ..." splices in an
                // extra condition without reworking the AND chain. This relies on "0=0" appearing
                // once in the query text. The spliced condition keeps patients with a
                // social-history entry in the window whose Recode is one of three values.
                strQueryFull = strQueryFull.Replace("0=0", "0=0 AND " + strCondition01);

                // Smoking Cessation Action - Total
                strNumerator = @"SELECT
                                                IFNULL(COUNT(PatientChargeDetail.PatientChargeDetailId), 0) AS Total
                                            FROM
                                                PatientChargeDetail
                                                INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                                            WHERE
                                                PatientBills.PatientId = Patients.PatientId
                                                AND PatientBills.InvoiceType IN(4)
                                                AND PatientBills.DeletedUserId = 0
                                                AND PatientBills.Voided = 0
                                                AND PatientBills.ProviderId = ?ProviderId
                                                AND PatientChargeDetail.ProcCode IN(?NumeratorCptCodes)
                                                AND PatientChargeDetail.PatientBillPaymentId = 0
                                                AND ( DATE(PatientChargeDetail.StartDate) >= DATE(?EndDateTwoYears) AND DATE(PatientChargeDetail.StartDate) <= DATE(?EndDate) )
                                            GROUP BY
                                                PatientBills.PatientId
                                        ";

                // Cpt Codes - NumeratorCptCodes
                string strNumeratorCptCodes = "'99406', '99407'";

                // Add CPTCodes
                strNumerator = strNumerator.Replace("?NumeratorCptCodes", strNumeratorCptCodes);
            }

            // Add Numerator
            string strQuery = strQueryFull.Replace("?Numerator", strNumerator);

            // Get interpretation data
            DataTable dtNQF0028 = this.Client.GetDataTable(strQuery, parameters);
            // Returns one row per qualifying patient with PatientBillsCount and NumeratorCount.
            return dtNQF0028;
        }

        /// <summary>
        /// Uses the same billing-based population as GetNQF0028, but with charges inside the period
        /// itself. Variant a counts social-history entries with three Recode values, and variant b
        /// counts cessation charge lines, both in the year ending at dtEnd.
        /// </summary>
        public DataTable GetNQF0027(DateTime dtStart, DateTime dtEnd, int nProviderId, PQRMeasures eMeasure)
        {
            // Age 18 or more at dtEnd, as in GetNQF0028.
            DateTime dtDobMin = dtEnd.AddYears(-18);

            // Set CPTCodes to be used
            StringBuilder strCPTCodes = new StringBuilder();
            // The same denominator code list as GetNQF0028.
            strCPTCodes.Append("'99201', '99202', '99203', '99204', '99205', ");
            strCPTCodes.Append("'99211', '99212', '99213', '99214', '99215', '99217', '99218', '99219', '99220', ");
            strCPTCodes.Append("'99241', '99242', '99243', '99244', '99245', ");
            strCPTCodes.Append("'99341', '99342', '99343', '99344', '99345', '99347', '99348', '99349', '99350', '99384', ");
            strCPTCodes.Append("'99385', '99386', '99387', '99394', '99395', '99396', '99397', ");
            strCPTCodes.Append("'99401', '99402', '99403', '99404', '99411', '99412', '99420', '99429', '99455', '99456'");

            // One year back from dtEnd. Only the numerators use it, so each branch binds it
            // itself.
            DateTime dtEndDateOneYear = dtEnd.AddYears(-1);

            // Query
            string strQueryFull = @"SELECT
                                                    Patients.PatientId AS PatientId,
                                                    Patients.Lastname AS PatientLastname,
                                                    Patients.Firstname AS PatientFirstname,
                                                    Patients.DOB AS PatientDob,
                                                    MAX(pcd.StartDate) AS EncounterDate,
                                                    IFNULL( (?Numerator), 0) AS NumeratorCount
                                                FROM
                                                    PatientChargeDetail AS pcd
                                                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = pcd.PatientBillQuoteId AND pcd.BillQuoteFlag = 0)
                                                    INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                                                WHERE
                                                    PatientBills.InvoiceType IN(4)
                                                    AND PatientBills.DeletedUserId = 0
                                                    AND PatientBills.Voided = 0
                                                    AND PatientBills.ProviderId = ?ProviderId
                                                    AND DATE(Patients.Dob) <= DATE(?DobMin)
                                                    AND Patients.DeletedUserId = 0
                                                    AND pcd.ProcCode IN (?DenominatorCptCodes)
                                                    AND pcd.PatientBillPaymentId = 0
                                                    AND ( DATE(pcd.StartDate) >= DATE(?StartDate) AND DATE(pcd.StartDate) <= DATE(?EndDate) )
                                                GROUP BY
                                                    Patients.PatientId
                                                ";

            // Add CPTCodes
            strQueryFull = strQueryFull.Replace("?DenominatorCptCodes", strCPTCodes.ToString());

            // Shared parameters; the period here is dtStart through dtEnd, unlike the two-year
            // window of GetNQF0028.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ProviderId", nProviderId }, { "?DobMin", dtDobMin.Date }, { "?StartDate", dtStart.Date }, { "?EndDate", dtEnd.Date } };

            // Numerator
            string strNumerator = "";

            // Counts social-history entries dated within the year ending at dtEnd with one of
            // three Recode values.
            if (eMeasure == PQRMeasures.NQF_0027_a_Tobacco_User)
            {
                strNumerator = @"SELECT
                                            IFNULL(COUNT(ClinSocHist.ClinicalSocialHistoryId), 0) AS Total
                                        FROM
                                            ClinicalSocialHistory AS ClinSocHist
                                            INNER JOIN SmokingStatus ON SmokingStatus.SmokingStatusId = ClinSocHist.SmokingStatusId
                                        WHERE
                                            ClinSocHist.PatientId = Patients.PatientId
                                            AND DATE(ClinSocHist.EntryDate) >= ?EndDateOneYear
                                            AND DATE(ClinSocHist.EntryDate) <= ?EndDate
                                            AND ClinSocHist.DeletedUserId = 0
                                            AND SmokingStatus.Recode IN ('1', '2', '5')
                                        GROUP BY
                                            ClinSocHist.PatientId
                                        ";
                // Added here rather than in the shared dictionary, because only the numerator text
                // references ?EndDateOneYear.
                parameters.Add("?EndDateOneYear", dtEndDateOneYear.Date);
            }
            else if (eMeasure == PQRMeasures.NQF_0027_b_Tobbaco_Cessation_Counseling)
            {
                // Smoking Cessation Action - Total
                strNumerator = @"SELECT
                                                IFNULL(COUNT(PatientChargeDetail.PatientChargeDetailId), 0) AS Total
                                            FROM
                                                PatientChargeDetail
                                                INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                                            WHERE
                                                PatientBills.PatientId = Patients.PatientId
                                                AND PatientBills.InvoiceType IN(4)
                                                AND PatientBills.DeletedUserId = 0
                                                AND PatientBills.Voided = 0
                                                AND PatientBills.ProviderId = ?ProviderId
                                                AND PatientChargeDetail.ProcCode IN(?NumeratorCptCodes)
                                                AND PatientChargeDetail.PatientBillPaymentId = 0
                                                AND ( DATE(PatientChargeDetail.StartDate) >= DATE(?EndDateOneYear) AND DATE(PatientChargeDetail.StartDate) <= DATE(?EndDate) )
                                            GROUP BY
                                                PatientBills.PatientId
                                        ";

                // Cpt Codes - NumeratorCptCodes
                string strNumeratorCptCodes = "'99406', '99407'";

                // Add CPTCodes
                strNumerator = strNumerator.Replace("?NumeratorCptCodes", strNumeratorCptCodes);
                // Bound again in this branch, for the same reason as in the tobacco-user branch.
                parameters.Add("?EndDateOneYear", dtEndDateOneYear.Date);
            }

            // Add Numerator
            string strQuery = strQueryFull.Replace("?Numerator", strNumerator);

            // Get interpretation data
            DataTable dtNQF0027 = this.Client.GetDataTable(strQuery, parameters);
            // Returns one row per patient with the latest charge date and NumeratorCount.
            return dtNQF0027;
        }

        /// <summary>
        /// Gets the first value of the query's first row by dates.
        /// </summary>
        /// <param name="strQuery">The SQL.</param>
        /// <param name="dtStart">The start date.</param>
        /// <param name="dtEnd">The end date.</param>
        /// <returns>The first value of the query's first row.</returns>
        private object GetQueryValueByDates(string strQuery, DateTime dtStart, DateTime dtEnd)
        {
            // Raises the GROUP_CONCAT length limit to 200000 bytes for the session before the
            // query. The MySQL default is much smaller and truncates longer results, which could
            // cut an ID list mid-number. At about seven bytes per five-digit ID plus ", ", around
            // 28000 IDs fit. The statement is issued on every call, so each list query is preceded
            // by it.
            this.Client.Execute("SET SESSION group_concat_max_len = 200000;");

            // The helper queries reference only these two dates, bound as date-only values.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?dtStart", dtStart.Date }, { "?dtEnd", dtEnd.Date } };

            // Takes the first column of the returned row. The list queries are aggregates without
            // GROUP BY, so they return one row, and IFNULL makes the value 0 rather than NULL when
            // nothing matches.
            object objValue = this.Client.GetDataRow(strQuery, parameters)[0];
            return objValue;
        }

        /// <summary>
        /// Gets the rows by dates.
        /// </summary>
        /// <param name="strQuery">The SQL.</param>
        /// <param name="dtStart">The start date.</param>
        /// <param name="dtEnd">The end date.</param>
        /// <returns>The rows by dates.</returns>
        private DataTable GetRowsByDates(string strQuery, DateTime dtStart, DateTime dtEnd)
        {
            // Same date binding as GetQueryValueByDates, but without changing the GROUP_CONCAT
            // limit, since callers read per-row values.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?dtStart", dtStart.Date }, { "?dtEnd", dtEnd.Date } };
            DataTable dtColumns = this.Client.GetDataTable(strQuery, parameters);
            return dtColumns;
        }

        /// <summary>
        /// Runs a population query with every flag forced to 0 and returns its PatientId values as
        /// "1, 5, 9", or an empty string when no row matches. Callers must substitute ?Where and
        /// ?Having first. For the pain measure, which returns one row per procedure, a patient's ID
        /// repeats once per procedure, which IN() tolerates.
        /// </summary>
        private string GetPatientsIds(string strQuery, DateTime dtStart, DateTime dtEnd)
        {
            // The two longer tokens are replaced first, so the ?Denominator replacement cannot
            // corrupt them. Tokens the caller already replaced are simply not found.
            strQuery = strQuery.Replace("?DenominatorExclusions", "0");
            strQuery = strQuery.Replace("?DenominatorExceptions", "0");
            strQuery = strQuery.Replace("?Denominator", "0");
            strQuery = strQuery.Replace("?Numerator1", "0");
            strQuery = strQuery.Replace("?Numerator2", "0");

            // Patients IDs
            string strArrPatientIds = "";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?dtStart", dtStart.Date }, { "?dtEnd", dtEnd.Date } };
            // The flag columns are constant 0 here, so only PatientId matters.
            DataTable dtPatientsIds = this.Client.GetDataTable(strQuery, parameters);
            foreach (DataRow drPatientId in dtPatientsIds.Rows)
            {
                // Adds a separator before every ID except the first, leaving no trailing comma.
                if (strArrPatientIds != "")
                {
                    strArrPatientIds += ", ";
                }

                // Convert.ToInt32 normalises the column to int; appending an int to a string uses
                // its ToString.
                strArrPatientIds += Convert.ToInt32(drPatientId["PatientId"]);
            }

            // Releases the rows once the list text is built.
            dtPatientsIds.Clear();
            dtPatientsIds.Dispose();
            dtPatientsIds = null;

            // An empty string, rather than "0", tells callers that the population is empty.
            return strArrPatientIds;
        }

        /// <summary>
        /// Wraps an ID list in a parenthesised scalar subquery that yields 1 when the outer row's
        /// pat.PatientId is in the list and 0 otherwise. The result is SQL text that replaces a
        /// flag token in a query defining the alias pat. The list must be comma-separated IDs or
        /// "0", never empty.
        /// </summary>
        private string GetDenominatorNumeratorQuery(string strPatientsIds)
        {
            string strQuery = @"( 
                                    SELECT 
                                        IF( IFNULL(COUNT(Patients.PatientId), 0) > 0, 1, 0) 
                                    FROM 
                                        Patients 
                                    WHERE 
                                        Patients.PatientId = pat.PatientId AND 
                                        Patients.PatientId IN( ?PatientsIds ) 
                                 ) ";

            // ?PatientsIds occurs once in the text, so one Replace fills it.
            strQuery = strQuery.Replace("?PatientsIds", strPatientsIds);
            return strQuery;
        }

        /// <summary>
        /// Per-procedure counterpart of GetDenominatorNumeratorQuery. It matches the outer
        /// ClinProc.CProcedureId against a list of procedure IDs, so it only works in a query that
        /// defines the alias ClinProc. It is static because it uses no instance state.
        /// </summary>
        private static string GetDenominatorNumeratorClinicalProceduresQuery(string strIds)
        {
            string strQuery = @"( 
                                    SELECT 
                                        IF( IFNULL(COUNT(ClinicalProcedures.CProcedureId), 0) > 0, 1, 0) 
                                    FROM 
                                        ClinicalProcedures 
                                    WHERE 
                                        ClinicalProcedures.CProcedureId = ClinProc.CProcedureId AND 
                                        ClinicalProcedures.CProcedureId IN( ?Ids ) 
                                 ) ";

            strQuery = strQuery.Replace("?Ids", strIds);
            return strQuery;
        }

        /// <summary>
        /// Checks each character for a number, a period or a minus sign, returning false at the
        /// first other character. Order and count are not checked, so "1-2.3." passes. An empty
        /// string returns true because the loop never runs. Char.IsNumber also accepts Unicode
        /// number characters beyond 0-9.
        /// </summary>
        private bool IsNumeric(string NumericText)
        {
            bool blnIsNumeric = true;

            char[] chr = NumericText.ToCharArray();

            foreach (char c in chr)
            {
                // Overwritten on every character, so only the most recent test decides what is
                // returned.
                blnIsNumeric = Char.IsNumber(c) || c == '.' || c == '-';
                if (!blnIsNumeric)
                {
                    return blnIsNumeric;
                }
            }

            // Reached only when every character passed, or when there were none.
            return blnIsNumeric;
        }

        /// <summary>
        /// Maps free text to a contact-method code: 1 for "call work", 2 for "call home", 3 for
        /// "send email", and 0 for anything else. The text is searched anywhere, so "Please CALL
        /// HOME" gives 2. The checks run in that order, so text containing both "call work" and
        /// "call home" gives 1. A null argument throws at Trim.
        /// </summary>
        private int getPatientConsentPreferredContactMethod(string strPreferredContactMethod)
        {
            // ToLower and IndexOf(string) both use the current culture. Trimming only removes
            // surrounding whitespace; inner spacing such as "call  home" with two spaces will not
            // match.
            strPreferredContactMethod = strPreferredContactMethod.Trim().ToLower();
            if (strPreferredContactMethod.IndexOf("call work") != -1)
            {
                return 1;
            }
            else if (strPreferredContactMethod.IndexOf("call home") != -1)
            {
                return 2;
            }
            else if (strPreferredContactMethod.IndexOf("send email") != -1)
            {
                return 3;
            }

            // No phrase matched, including for an empty string.
            return 0;
        }

        /// <summary>
        /// String Parse
        /// </summary>
        /// <param name="strValue">The value to check.</param>
        /// <returns>Int value.</returns>
        private int intParse(string strValue)
        {
            // Null or empty returns 0 without attempting a parse.
            if (strValue == null || strValue.Length == 0)
            {
                return 0;
            }

            int i = 0;
            try
            {
                // int.Parse accepts surrounding whitespace and a leading sign in the current
                // culture, so " -42 " gives -42. Text such as "4.2", "abc", or a value outside the
                // Int32 range throws. The empty catch then leaves i at 0.
                i = int.Parse(strValue);
            }
            catch (Exception)
            {
            }

            // Returns 0 both for unparsable input and for a genuine "0", so callers cannot tell
            // the two apart.
            return i;
        }
    }
}
