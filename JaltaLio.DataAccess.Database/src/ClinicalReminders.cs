/*
 * Stores and reads clinical reminder definitions, and finds the patients a reminder applies to.
 * GetPatientsById drives the search: loadRulesDetails fetches the reminder's rule rows in
 * searchorder, then getPatientListSQL turns each row into a SQL condition. Those conditions are
 * appended to a fixed base query, and the combined text runs with one shared parameter dictionary.
 * Free-text rule values enter that dictionary through addParam, while parsed numbers and fixed
 * labels are written straight into the SQL text. Insert and Update write a reminder row and then
 * refresh the named "ClinicalReminders" entry that Get reads. The SQL uses MySQL syntax such as
 * ?name placeholders, DATE_ADD, IFNULL and backtick quoting.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.Common;
    using System.Globalization;
    using JaltaLio.Tracing;


    /// <summary>
    /// Data access for reminder definitions, built on DataAccessObject, whose Client runs queries
    /// and supplies named data sets and caches. The class keeps no state of its own between calls,
    /// so each method works only from its arguments and the database.
    /// </summary>
    public class ClinicalReminders : DataAccessObject, IClinicalReminders
    {
        /// <summary>
        /// Returns the data set registered in Client under the name "ClinicalReminders", the same
        /// name that Insert and Update refresh after writing. Unlike GetClinicalReminders, it
        /// applies no filter or ordering of its own here.
        /// </summary>
        public DataSet Get()
        {
            DataSet ds = Client.GetDataSetByName(
                "ClinicalReminders"
                );
            return ds;
        }

        /// <summary>
        /// Inserts one reminder and returns the row count that Client.Execute reports. Parameter
        /// and column names differ in places: AddTime goes to AddDateTime, AddInterval to
        /// AddDateInterval and RequirePrevious24months to RequirePreviousAppt.
        /// </summary>
        public int Insert(string Name, string Summary, int UserId, int RemindedTime, int RemindedInterval, bool Disabled, bool ComplianceDashboard, int AddTime, int AddInterval, bool RequirePrevious24months)
        {
            // SQL Statement

            string sSQLStatement = "INSERT INTO ClinicalReminders(Name, Summary, UserId, RemindedTime, RemindedInterval, Disabled, ComplianceDashboard, AddDateTime, AddDateInterval, RequirePreviousAppt)";
            sSQLStatement += " VALUES (?Name, ?Summary, ?UserId, ?RemindedTime, ?RemindedInterval, ?Disabled, ?ComplianceDashboard, ?AddDateTime, ?AddDateInterval, ?RequirePreviousAppt)";



            // Each key must match a ?name placeholder in the statement text. Adding a column means
            // adding it to the column list, the VALUES list and this dictionary together.
            Dictionary<string, object> _params = new Dictionary<string, object>() { { "?Name", Name }, { "?Summary", Summary }, { "?UserId", UserId }, { "?RemindedTime", RemindedTime }, { "?RemindedInterval", RemindedInterval }, { "?Disabled", Disabled }, { "?ComplianceDashboard", ComplianceDashboard }, { "?AddDateTime", AddTime }, { "?AddDateInterval", AddInterval }, { "?RequirePreviousAppt", RequirePrevious24months } };
            int rowsAffected = Client.Execute(sSQLStatement, _params);
            // The cache refresh runs only after Execute returns, so an insert that throws leaves
            // the cached "ClinicalReminders" data set untouched. The second cache client may be
            // absent, hence the null-conditional call.
            Client.DataSetCaching.Update("ClinicalReminders");
            Client.CacheClient?.ClearCache("ClinicalReminders");

            return rowsAffected;
        }


        /// <summary>
        /// Overwrites every editable column of the reminder with the given ClinicalReminderId.
        /// Nothing is returned, so an id that matches no row passes without notice here.
        /// </summary>
        public void Update(int ClinicalReminderId, string Name, string Summary, int UserId, int RemindedTime, int RemindedInterval, bool Disabled, bool ComplianceDashboard, int AddTime, int AddInterval, bool RequirePrevious24months)
        {
            // SQL Statement

            string sSQLStatement = "UPDATE ClinicalReminders SET Name=?Name, Summary=?Summary, UserId=?UserId, RemindedTime=?RemindedTime, RemindedInterval=?RemindedInterval, Disabled=?Disabled, ComplianceDashboard=?ComplianceDashboard, AddDateTime=?AddDateTime, AddDateInterval=?AddDateInterval, RequirePreviousAppt=?RequirePreviousAppt WHERE ClinicalReminderId=?ClinicalReminderId";

            // Same placeholders as Insert, plus ?ClinicalReminderId for the WHERE clause. The
            // order of entries does not matter because values are bound by name.
            Dictionary<string, object> _params = new Dictionary<string, object>() { { "?Name", Name }, { "?Summary", Summary }, { "?UserId", UserId }, { "?RemindedTime", RemindedTime }, { "?RemindedInterval", RemindedInterval }, { "?Disabled", Disabled }, { "?ClinicalReminderId", ClinicalReminderId }, { "?ComplianceDashboard", ComplianceDashboard }, { "?AddDateTime", AddTime }, { "?AddDateInterval", AddInterval }, { "?RequirePreviousAppt", RequirePrevious24months } };
            Client.Execute(sSQLStatement, _params);

            // Refreshes both caches the same way Insert does, so that Get reflects the edit.
            Client.DataSetCaching.Update("ClinicalReminders");
            Client.CacheClient?.ClearCache("ClinicalReminders");

        }

        /// <summary>
        /// Returns the ids of patients matching the reminder's rules, sorted by PatientId. The base
        /// query keeps patients with DeletedUserID 0 and a DeathDate of 1900-01-01. It also drops
        /// patients who have a patientclinicalreminders row for this reminder created within the
        /// last 365 days. The rules are then added as one extra AND group.
        /// </summary>
        public DataSet GetPatientsById(int nClinicalReminderId)
        {
            string strSQL = "SELECT Patients.PatientId " +
                            "FROM Patients " +
                                "LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    " +
                                "LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  " +
                            "WHERE Patients.DeletedUserID = 0 " +
                                "AND DeathDate = '1900-01-01' " +
                                "AND Patients.PatientId NOT IN(" +
                                    "SELECT DISTINCT patientid " +
                                    "FROM `patientclinicalreminders` " +
                                    "WHERE clinicalreminderid = ?clinicalreminderid " +
                                        "AND createddate >= DATE_ADD(CURRENT_DATE, INTERVAL -365 DAY)" +
                                ")";

            DataSet dsRulesDetails;
            string strSQLCriteria;

            // This dictionary is shared: getPatientListSQL adds one ?RuleValueN entry for each
            // value it binds. The same instance must therefore reach GetDataSet, or those
            // placeholders would have no values.
            Dictionary<string, object> _params = new Dictionary<string, object>() { { "?ClinicalReminderId", nClinicalReminderId } };
            // The rule rows are loaded first because getPatientListSQL builds its conditions
            // entirely from them.
            dsRulesDetails = loadRulesDetails(nClinicalReminderId);
            strSQLCriteria = getPatientListSQL(strSQL, dsRulesDetails, _params);
            // ORDER BY is appended only after the criteria, since getPatientListSQL adds its group
            // to the end of the WHERE clause and ORDER BY must come last.
            strSQLCriteria += " ORDER BY Patients.PatientId";

            // The dictionary passed here holds the reminder id entry plus every ?RuleValueN entry
            // added while building the criteria.
            return Client.GetDataSet(strSQLCriteria, _params);
        }

        /// <summary>
        /// Reads all rule rows for one reminder. Ordering by searchorder matters because
        /// getPatientListSQL emits conditions, parentheses and joiners in row order, and a
        /// different order would regroup the boolean logic.
        /// </summary>
        private DataSet loadRulesDetails(int nClinicalReminderId)
        {
            string strSQL;

            strSQL = "SELECT clinicalreminderid, " +
                                        "openparen, " +
                                        "searchfield, " +
                                        "comparetype, " +
                                        "rangefield1string, " +
                                        "rangefield2string, " +
                                        "closeparen, " +
                                        "andor, " +
                                        "searchorder, " +
                                        "searchnameid, " +
                                        "rangefield1string2, " +
                                        "rangefield2string2, " +
                                        "diagCodeIcdVersion " +
                                    "FROM ClinicalRemindersDetails " +
                                    "WHERE ClinicalReminderId=?ClinicalReminderId " +
                                    "ORDER BY searchorder";

            Dictionary<string, object> _params = new Dictionary<string, object>() { { "?ClinicalReminderId", nClinicalReminderId } };
            return Client.GetDataSet(strSQL, _params);
        }

        /// <summary>
        /// Appends one SQL condition per rule row to strSQL and returns the result. With no data
        /// set, no table, or no row producing text, strSQL comes back unchanged. Each row
        /// contributes the pending joiner, its opening parentheses, its condition and its closing
        /// parentheses, then sets the joiner for the next row from its andor column. Example: the
        /// rows "age &gt;= 50" (andor 0) and "sex Female" give " AND ( ( YEAR(...)&gt;=50) AND
        /// (PatientPersonalInfo.Sex = 'F') ) ".
        /// </summary>
        private string getPatientListSQL(string strSQL, DataSet dsRulesDetails, Dictionary<string, object> _params)
        {
            // andor starts as " AND ( " so the first condition opens a group, which the " ) "
            // appended at the end closes. This keeps any OR between rules inside the group rather
            // than mixing with the base WHERE clause.
            string strCriteria = "", andor = " AND ( ", open = "", close = "", strCompareType = "=";
            int nType;
            int nInt1;
            int nInt2;
            int nHeightInt;
            int nHeight2Int;
            double nDouble1;
            double nDouble2;

            if (dsRulesDetails != null && dsRulesDetails.Tables.Count > 0)
            {
                // Only the first table is read, and its rows are handled in the order
                // loadRulesDetails returned them.
                foreach (DataRow theRow in dsRulesDetails.Tables[0].Rows)
                {
                    // Parentheses are reset for each row so one row's grouping never carries into
                    // the next.
                    open = close = "";
                    // openparen gives 1 to 3 opening parentheses; 0 or any other value adds none.
                    // The stored rows must balance these across the rule set, or the generated SQL
                    // will not parse.
                    switch (Convert.ToInt32(theRow["openparen"]))
                    {
                        case 0:
                            break;
                        case 1:
                            open = "(";
                            break;
                        case 2:
                            open = "((";
                            break;
                        case 3:
                            open = "(((";
                            break;
                    }

                    // closeparen mirrors openparen: 1 to 3 closing parentheses go after the
                    // condition, and any other value adds none.
                    switch (Convert.ToInt32(theRow["closeparen"]))
                    {
                        case 0:
                            break;
                        case 1:
                            close = ")";
                            break;
                        case 2:
                            close = "))";
                            break;
                        case 3:
                            close = ")))";
                            break;
                    }
                    // A searchfield of 0, or any value not handled below, adds no condition and no
                    // joiner; the andor switch below sets the joiner for the next row only once a
                    // rule has produced text.
                    nType = Convert.ToInt32(theRow["searchfield"]);
                    switch (nType)
                    {
                        case 0:
                            break;
                        case 1: //AGE
                            // Age bounds come from text such as "65yrs": the unit is removed and
                            // intParse yields 65. Empty text or text that is not an integer gives
                            // 0.
                            nInt1 = intParse(Convert.ToString(theRow["rangefield1string"]).Replace("yrs", "").Trim());
                            nInt2 = intParse(Convert.ToString(theRow["rangefield1string2"]).Replace("yrs", "").Trim());
                            // comparetype 0 to 4 selects =, >, <, >= or <= against the first
                            // bound. A value of 5 or above switches to BETWEEN with both bounds,
                            // which SQL treats as inclusive. A negative comparetype keeps "=".
                            if (Convert.ToInt32(theRow["comparetype"]) < 5)
                            {
                                strCompareType = "=";
                                switch (Convert.ToInt32(theRow["comparetype"]))
                                {
                                    case 0:
                                        strCompareType = "=";
                                        break;
                                    case 1:
                                        strCompareType = ">";
                                        break;
                                    case 2:
                                        strCompareType = "<";
                                        break;
                                    case 3:
                                        strCompareType = ">=";
                                        break;
                                    case 4:
                                        strCompareType = "<=";
                                        break;
                                }
                                // YEAR(FROM_DAYS(DATEDIFF(...))) turns the day count since DOB
                                // into a whole number of years. For example, about 18,300 days
                                // compares as 50. The parsed integer is written into the text
                                // rather than bound.
                                strCriteria = strCriteria + andor + open + " ( YEAR(FROM_DAYS(DATEDIFF(CURRENT_DATE, Patients.DOB)))" + strCompareType + nInt1.ToString() + ")" + close;
                            }
                            else
                            {
                                strCriteria = strCriteria + andor + open + " ( YEAR(FROM_DAYS(DATEDIFF(CURRENT_DATE, Patients.DOB))) BETWEEN " + nInt1.ToString() + " AND " + nInt2.ToString() + ")" + close;
                            }
                            break;
                        // Race is compared exactly against the bound text. comparetype 1 means not
                        // equal; any other value means equal.
                        case 2: // RACE
                            strCompareType = "=";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = "=";
                                    break;
                                case 1:
                                    strCompareType = "<>";
                                    break;
                            }
                            strCriteria = strCriteria + andor + open + " (PatientPersonalInfo.Race " + strCompareType + " " + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + ")" + close;
                            break;
                        case 3: // SEX
                            strCompareType = "=";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = "=";
                                    break;
                                case 1:
                                    strCompareType = "<>";
                                    break;
                            }

                            // Only the exact text "Male" yields 'M'; every other value, "Female"
                            // included, yields 'F'. The letter is written into the SQL literal,
                            // not passed as a parameter.
                            string strSex = "F";
                            if (Convert.ToString(theRow["rangefield1string"]) == "Female")
                            {
                                strSex = "F";
                            }
                            if (Convert.ToString(theRow["rangefield1string"]) == "Male")
                            {
                                strSex = "M";
                            }
                            strCriteria = strCriteria + andor + open + " (PatientPersonalInfo.Sex " + strCompareType + " '" + strSex + "')" + close;
                            break;

                        // Occupation matches as a substring: the bound value is wrapped in %
                        // wildcards with CONCAT, so "nurse" matches any occupation containing it.
                        // comparetype 1 turns this into NOT LIKE.
                        case 4: // OCCUPATION
                            strCompareType = " LIKE ";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = " LIKE ";
                                    break;
                                case 1:
                                    strCompareType = " NOT LIKE ";
                                    break;
                            }
                            strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT PatientEmployerAddress.PatientId FROM PatientEmployerAddress WHERE PatientEmployerAddress.PatientId=Patients.PatientID AND PatientEmployerAddress.Occupation " + strCompareType + " CONCAT('%', " + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + ", '%')))" + close;
                            break;

                        case 5: // Weight
                            // Weight bounds drop "lbs" before parsing, so "180 lbs" becomes 180.
                            nInt1 = intParse(Convert.ToString(theRow["rangefield1string"]).Replace("lbs", "").Trim());
                            nInt2 = intParse(Convert.ToString(theRow["rangefield1string2"]).Replace("lbs", "").Trim());

                            if (Convert.ToInt32(theRow["comparetype"]) < 5)
                            {
                                strCompareType = "=";
                                switch (Convert.ToInt32(theRow["comparetype"]))
                                {
                                    case 0:
                                        strCompareType = "=";
                                        break;
                                    case 1:
                                        strCompareType = ">";
                                        break;
                                    case 2:
                                        strCompareType = "<";
                                        break;
                                    case 3:
                                        strCompareType = ">=";
                                        break;
                                    case 4:
                                        strCompareType = "<=";
                                        break;
                                }
                                // The inner MAX(CVitalSignId) picks each patient's most recent
                                // vital-sign record with DeletedUserID 0, and only that reading is
                                // compared. A patient with no such record never matches.
                                strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight " + strCompareType + nInt1.ToString() + "))" + close;
                            }
                            else
                            {
                                strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight BETWEEN " + nInt1.ToString() + " AND " + nInt2.ToString() + "))" + close;
                            }
                            break;

                        case 6: // Height
                            // Height is entered as feet and inches, in two fields per bound. Quote
                            // marks are removed and the parts are combined into total inches.
                            nHeightInt = intParse(Convert.ToString(theRow["rangefield1string"]).Replace("'", "").Trim());
                            nHeight2Int = intParse(Convert.ToString(theRow["rangefield2string"]).Replace("''", "").Trim());
                            int nHeightInt2 = intParse(Convert.ToString(theRow["rangefield1string2"]).Replace("'", "").Replace("\"", "").Trim());
                            int nHeight2Int2 = intParse(Convert.ToString(theRow["rangefield2string2"]).Replace("''", "").Replace("\"", "").Trim());

                            // Example: 5 feet and 10 inches give 5 * 12 + 10 = 70, and a second
                            // bound of 6 feet 2 inches gives 74. BETWEEN then matches stored
                            // heights from 70 to 74.
                            int nInchIntTotal = nHeightInt * 12 + nHeight2Int;
                            int nInchIntTotal2 = nHeightInt2 * 12 + nHeight2Int2;
                            if (Convert.ToInt32(theRow["comparetype"]) < 5)
                            {
                                strCompareType = "=";
                                switch (Convert.ToInt32(theRow["comparetype"]))
                                {
                                    case 0:
                                        strCompareType = "=";
                                        break;
                                    case 1:
                                        strCompareType = ">";
                                        break;
                                    case 2:
                                        strCompareType = "<";
                                        break;
                                    case 3:
                                        strCompareType = ">=";
                                        break;
                                    case 4:
                                        strCompareType = "<=";
                                        break;
                                }
                                // The stored Height column is compared against this inch total,
                                // not against feet.
                                strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height " + strCompareType + nInchIntTotal.ToString() + "))" + close;
                            }
                            else
                            {
                                strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height BETWEEN " + nInchIntTotal.ToString() + " AND " + nInchIntTotal2.ToString() + "))" + close;
                            }
                            break;

                        case 7: // BMI
                            // BMI bounds are parsed as doubles after removing any "%", so a
                            // fractional value such as 24.9 is kept. Text that fails to parse
                            // becomes 0.0.
                            nDouble1 = doubleParse(Convert.ToString(theRow["rangefield1string"]).Replace("%", "").Trim());
                            nDouble2 = doubleParse(Convert.ToString(theRow["rangefield1string2"]).Replace("%", "").Trim());
                            if (Convert.ToInt32(theRow["comparetype"]) < 5)
                            {
                                strCompareType = "=";
                                switch (Convert.ToInt32(theRow["comparetype"]))
                                {
                                    case 0:
                                        strCompareType = "=";
                                        break;
                                    case 1:
                                        strCompareType = ">";
                                        break;
                                    case 2:
                                        strCompareType = "<";
                                        break;
                                    case 3:
                                        strCompareType = ">=";
                                        break;
                                    case 4:
                                        strCompareType = "<=";
                                        break;
                                }
                                strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI " + strCompareType + nDouble1.ToString() + "))" + close;
                            }
                            else
                            {
                                strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI BETWEEN " + nDouble1.ToString() + " AND " + nDouble2.ToString() + "))" + close;
                            }
                            break;

                        // Matches patients with an active, non-deleted problem whose name contains
                        // the value. comparetype 1 uses NOT IN to select patients without such a
                        // problem.
                        case 8: // problem like list
                            strCompareType = " IN ";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = " IN ";
                                    break;
                                case 1:
                                    strCompareType = " NOT IN ";
                                    break;
                            }
                            strCriteria = strCriteria + andor + open + " (Patients.PatientID " + strCompareType + " (SELECT ClinicalProblems.PatientId FROM ClinicalProblems WHERE ClinicalProblems.PatientId=Patients.PatientID AND ClinicalProblems.DeletedUserId=0 AND ClinicalProblems.ActiveProblem=1 AND ClinicalProblems.ProblemId IN (SELECT Problems.ProblemId FROM Problems WHERE Problems.Problem LIKE CONCAT('%', " + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + ", '%'))))" + close;
                            break;

                        // Medication rows reading "none indicated" or "up to date", in any letter
                        // case, are excluded, so those entries never count as a match.
                        case 9: // medication like list
                            strCompareType = " IN ";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = " IN ";
                                    break;
                                case 1:
                                    strCompareType = " NOT IN ";
                                    break;
                            }
                            strCriteria = strCriteria + andor + open + " (Patients.PatientID " + strCompareType + " (SELECT ClinicalMedications.PatientId FROM ClinicalMedications WHERE ClinicalMedications.PatientId = Patients.PatientID AND ClinicalMedications.DeletedUserId = 0 AND ClinicalMedications.Active = 1 AND LOWER(ClinicalMedications.MedName) != 'none indicated' AND LOWER(ClinicalMedications.MedName) != 'up to date' AND ClinicalMedications.MedName LIKE CONCAT('%', " + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + ", '%')))" + close;
                            break;

                        // Client.SubTestNames resolves searchnameid to a sub-test name, which is
                        // bound and matched against SubTestNames. Any recorded result of that test
                        // can satisfy the condition, not only the latest one.
                        case 10:// lab test
                            string strTestName = Client.SubTestNames.GetNameById(Convert.ToInt32(theRow["searchnameid"]));
                            if (Convert.ToInt32(theRow["comparetype"]) < 5)
                            {
                                strCompareType = "=";
                                switch (Convert.ToInt32(theRow["comparetype"]))
                                {
                                    case 0:
                                        strCompareType = "=";
                                        break;
                                    case 1:
                                        strCompareType = ">";
                                        break;
                                    case 2:
                                        strCompareType = "<";
                                        break;
                                    case 3:
                                        strCompareType = ">=";
                                        break;
                                    case 4:
                                        strCompareType = "<=";
                                        break;
                                }
                                // When the text passes IsNumeric, numericParam tries to bind it as
                                // a double so the database compares numbers; otherwise the raw
                                // text is bound. For "7.5", the bound value is 7.5.
                                if (IsNumeric(Convert.ToString(theRow["rangefield1string"])))
                                {
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName=" + addParam(_params, strTestName) + " AND TestResults.NumericalResult " + strCompareType + addParam(_params, numericParam(Convert.ToString(theRow["rangefield1string"]))) + "))" + close;
                                }
                                else
                                {
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName=" + addParam(_params, strTestName) + " AND TestResults.NumericalResult " + strCompareType + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + "))" + close;
                                }
                            }
                            else
                            {
                                // In the BETWEEN form, each bound gets its own ?RuleValueN name.
                                // Only the first bound's text decides whether numericParam is
                                // applied to both.
                                if (IsNumeric(Convert.ToString(theRow["rangefield1string"])))
                                {
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName=" + addParam(_params, strTestName) + " AND TestResults.NumericalResult BETWEEN " + addParam(_params, numericParam(Convert.ToString(theRow["rangefield1string"]))) + " AND " + addParam(_params, numericParam(Convert.ToString(theRow["rangefield1string2"]))) + "))" + close;
                                }
                                else
                                {
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName=" + addParam(_params, strTestName) + " AND TestResults.NumericalResult BETWEEN " + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + " AND " + addParam(_params, Convert.ToString(theRow["rangefield1string2"])) + "))" + close;
                                }
                            }
                            break;

                        // Diagnoses must match DiagCode and diagCodeIcdVersion exactly, be active
                        // and not deleted. They must also end today or later, be marked long-term,
                        // or carry the 1900-01-01 end date.
                        case 11: // diagnosis like list
                            strCompareType = " IN ";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = " IN ";
                                    break;
                                case 1:
                                    strCompareType = " NOT IN ";
                                    break;
                            }
                            strCriteria = strCriteria + andor + open + " (Patients.PatientID " + strCompareType + " (SELECT ClinicalDiagnoses.PatientId FROM ClinicalDiagnoses WHERE ClinicalDiagnoses.PatientId = Patients.PatientID AND ClinicalDiagnoses.DeletedUserId = 0 AND ClinicalDiagnoses.Active = 1 AND ( DATE(ClinicalDiagnoses.EndDate) >= CURRENT_DATE OR ClinicalDiagnoses.LongTerm = 1 OR DATE(ClinicalDiagnoses.EndDate) = '1900-01-01' ) AND ClinicalDiagnoses.CDiagnosisId IN (SELECT ClinicalDiagnoses.CDiagnosisId FROM ClinicalDiagnoses WHERE ClinicalDiagnoses.DiagCode = " + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + " AND ClinicalDiagnoses.diagCodeIcdVersion = " + addParam(_params, Convert.ToString(theRow["diagCodeIcdVersion"])) + ")))" + close;
                            break;

                        // Only medication allergies (Medication = 1) count. The "up to date", NNMA
                        // and NKDA entries are excluded before the substring match.
                        case 12: // allergy like list
                            strCompareType = " IN ";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = " IN ";
                                    break;
                                case 1:
                                    strCompareType = " NOT IN ";
                                    break;
                            }
                            strCriteria = strCriteria + andor + open + " (Patients.PatientID " + strCompareType + " (SELECT ClinicalAllergies.PatientId FROM ClinicalAllergies WHERE ClinicalAllergies.PatientId = Patients.PatientID AND ClinicalAllergies.Medication = 1 AND ClinicalAllergies.DeletedUserId = 0 AND ClinicalAllergies.Active = 1 AND LOWER(ClinicalAllergies.Allergy) != 'up to date' AND ClinicalAllergies.Allergy != 'No Non-Medication Allergies (NNMA)' AND ClinicalAllergies.Allergy != 'No Known Drug Allergies (NKDA)' AND ClinicalAllergies.Allergy LIKE CONCAT('%', " + addParam(_params, Convert.ToString(theRow["rangefield1string"])) + ", '%')))" + close;
                            break;

                        // getPatientConsentPreferredContactMethod maps the text to a number. The
                        // LEFT JOIN with IFNULL makes patients without a PatientConsent row count
                        // as 0, so a rule whose text maps to 0 also matches them.
                        case 13: // preferred contact method
                            strCompareType = "=";
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0:
                                    strCompareType = "=";
                                    break;
                                case 1:
                                    strCompareType = "<>";
                                    break;
                            }
                            int nPreferredContactMethod = getPatientConsentPreferredContactMethod(Convert.ToString(theRow["rangefield1string"]));
                            strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT Patients.PatientId FROM Patients LEFT JOIN PatientConsent ON Patients.PatientId = PatientConsent.PatientId WHERE IFNULL(PatientConsent.PreferredContactMethod, 0) " + strCompareType + nPreferredContactMethod.ToString() + "))" + close;
                            break;

                        // Here comparetype picks a fixed set of SmokingStatus labels rather than
                        // an operator, and the label lists are written literally into the SQL. A
                        // comparetype outside 0 to 6 adds no condition.
                        case 14: // smoking status
                            switch (Convert.ToInt32(theRow["comparetype"]))
                            {
                                case 0: // Current Smoker
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT csh.PatientId FROM ClinicalSocialHistory AS csh INNER JOIN SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId WHERE (shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND ss.label IN('Current every day smoker', 'Current some day smoker', 'Heavy tobacco smoker', 'Light tobacco smoker', 'Smoker, current status unknown')))" + close;
                                    break;
                                case 1: // Non-Smoker
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT csh.PatientId FROM ClinicalSocialHistory AS csh INNER JOIN SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId WHERE (shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND ss.label IN('Never smoker', 'Former smoker')))" + close;
                                    break;
                                case 2: // Former Smoker
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT csh.PatientId FROM ClinicalSocialHistory AS csh INNER JOIN SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId WHERE (shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND ss.label IN('Former smoker')))" + close;
                                    break;
                                case 3: // Never Smoked
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT csh.PatientId FROM ClinicalSocialHistory AS csh INNER JOIN SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId WHERE (shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND ss.label IN('Never smoker')))" + close;
                                    break;
                                // This case uses NOT IN: it selects patients with no non-deleted
                                // smoking-status entry at all. It skips the SmokingStatus join, so
                                // an entry whose status id has no SmokingStatus row still counts
                                // as an entry.
                                case 4: // No Smoking Status
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID NOT IN (SELECT csh.PatientId FROM ClinicalSocialHistory AS csh INNER JOIN SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId WHERE (shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0))" + close;
                                    break;
                                // Matches entries whose SmokingStatusId is zero or negative, which
                                // the inner join in the other cases would drop.
                                case 5: // Undefined Smoking Status
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT csh.PatientId FROM ClinicalSocialHistory AS csh INNER JOIN SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId WHERE (shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND csh.SmokingStatusId <= 0))" + close;
                                    break;
                                case 6: // Unknown If Ever Smoked
                                    strCriteria = strCriteria + andor + open + " (Patients.PatientID IN (SELECT csh.PatientId FROM ClinicalSocialHistory AS csh INNER JOIN SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId WHERE (shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND ss.label IN('Unknown if ever smoked')))" + close;
                                    break;
                            }
                            break;
                    }

                    // Until some text exists, andor keeps its opening " AND ( ", which the final "
                    // ) " depends on. andor 1 gives OR; 0 and every other value give AND.
                    if (strCriteria.Length > 0)
                    switch (Convert.ToInt32(theRow["andor"]))
                    {
                        case 0:
                            andor = " AND ";
                            break;
                        case 1:
                            andor = " OR ";
                            break;
                        default:
                            andor = " AND ";
                            break;
                    }
                }
            }

            // The closing parenthesis is added only when at least one condition consumed the
            // opening " AND ( ". With no rules, the base query runs unchanged.
            if (strCriteria.Length > 0)
            {
                strSQL = strSQL + strCriteria + " ) ";
            }

            return strSQL;
        }

        /// <summary>
        /// Adds value under a new placeholder and returns that name for splicing into the SQL.
        /// Names follow the dictionary's size: GetPatientsById starts with one entry, so the first
        /// rule value becomes ?RuleValue1 and the next ?RuleValue2. Dictionary.Add throws if the
        /// key already exists.
        /// </summary>
        private string addParam(Dictionary<string, object> _params, object value)
        {
            string strName = "?RuleValue" + _params.Count.ToString();
            _params.Add(strName, value);
            return strName;
        }

        /// <summary>
        /// Returns a double when the text parses under the invariant culture ("7.5" becomes 7.5),
        /// and the original string otherwise. The bound parameter thus carries whichever type fits.
        /// </summary>
        private object numericParam(string strValue)
        {
            double nValue;
            if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out nValue))
                return nValue;

            return strValue;
        }

        /// <summary>
        /// Parses under the current culture. Null, empty or unparsable text, and values outside the
        /// int range, all yield 0 because every exception is caught.
        /// </summary>
        private int intParse(string strValue)
        {
            if (strValue == null || strValue.Length == 0)
                return 0;

            int nRet = 0;
            try
            {
                nRet = int.Parse(strValue);
            }
            catch (Exception)
            { }

            return nRet;
        }

        /// <summary>
        /// Works like intParse but for doubles, also under the current culture, unlike
        /// numericParam's invariant culture; any failure gives 0.0.
        /// </summary>
        private double doubleParse(string strValue)
        {
            if (strValue == null || strValue.Length == 0)
                return 0.0;

            double nRet = 0.0;
            try
            {
                nRet = double.Parse(strValue);
            }
            catch (Exception)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Checks characters only: each character must be a Unicode number, '.' or '-'. An empty
        /// string returns true. Text such as "1-2" or "1.2.3" passes here but fails to parse, so
        /// numericParam keeps it as a string.
        /// </summary>
        private bool IsNumeric(string NumericText)
        {
            bool bReturn = true;

            foreach (char ch in NumericText)
            {
                bReturn = char.IsNumber(ch) || ch == '.' || ch == '-';
                if (!bReturn)
                    break;
            }

            return bReturn;
        }

        /// <summary>
        /// Maps free text to a contact-method code by case-insensitive substring search after
        /// trimming: "call work" gives 1, "call home" 2, "send email" 3, and anything else 0. The
        /// checks run in that order, so text containing two phrases takes the first one listed.
        /// Example: " Call Home Phone " becomes "call home phone" and returns 2.
        /// </summary>
        private int getPatientConsentPreferredContactMethod(string strPreferredContactMethod)
        {
            strPreferredContactMethod = strPreferredContactMethod.Trim().ToLower();
            if (strPreferredContactMethod.IndexOf("call work") != -1)
            {
                return 1;
            }

            if (strPreferredContactMethod.IndexOf("call home") != -1)
            {
                return 2;
            }

            if (strPreferredContactMethod.IndexOf("send email") != -1)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Returns reminders that are not disabled, sorted by name, with ClinicalReminderId renamed
        /// to Id. It queries the database directly rather than the named set used by Get, and
        /// ComplianceDashboard is not among the selected columns.
        /// </summary>
        public DataSet GetClinicalReminders()
        {
            string strSQL;

            strSQL = "SELECT " +
                                        "ClinicalReminderId AS Id, " +
                                        "NAME, " +
                                        "Disabled, " +
                                        "UserId, " +
                                        "RemindedTime, " +
                                        "RemindedInterval, " +
                                        "Summary, " +
                                        "AddDateTime, " +
                                        "AddDateInterval, " +
                                        "RequirePreviousAppt " +
                                    "FROM ClinicalReminders " +
                                    "WHERE !Disabled " +
                                    "ORDER BY NAME;";

            return Client.GetDataSet(strSQL);
        }
    }
}
