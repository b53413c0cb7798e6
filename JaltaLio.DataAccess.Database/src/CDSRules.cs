/*
 * Evaluates clinical decision support rules against one patient and maintains the rule table.
 * GetByPatientId loads each enabled rule, turns the rule's detail rows into a list of parameter
 * dictionaries and passes them to ExecuteRule through Client.CDSRules. ExecuteRule turns each
 * dictionary into one parenthesised SQL condition, joins the conditions with AND or OR, binds free
 * text as numbered parameters and runs one COUNT query for the patient. A rule matches when that
 * count is above zero, and its popup text or name becomes a row of the result table. Insert and
 * Update write the rule row and then refresh the cached "CDSRules" data set that Get reads.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Reaches the database only through the Client member inherited from DataAccessObject. The
    /// class declares no fields: every piece of query-building state is a local of ExecuteRule, so
    /// separate calls share nothing.
    /// </summary>
    public class CDSRules : DataAccessObject, ICDSRules
    {
        /// <summary>
        /// Returns the named data set rather than running a query; Insert and Update refresh the
        /// entry under this same name after each write.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("CDSRules");
        }

        public DataTable GetEnabled()
        {
            // Disabled = 0 keeps only enabled rules, and this is the list GetByPatientId walks.
            string strSQL = @"SELECT * FROM CDSRules WHERE Disabled = 0";

            return Client.GetDataTable(strSQL);
        }

        /// <summary>
        /// Returns a table with a single Decision column and one row per enabled rule that matches
        /// the patient, in the order GetEnabled returned the rules. Each enabled rule costs one
        /// detail lookup and one count query, and an empty table means no rule matched.
        /// </summary>
        public DataTable GetByPatientId(int nPatientId, CDSRules.ClinicalDecisionSupportRuleType eRuleType)
        {
            DataTable oDTResults = new DataTable();
            // This is the only column; each match adds one text value to it.
            oDTResults.Columns.Add("Decision", typeof(System.String));

            // Both this lookup and ExecuteRule below go through Client.CDSRules, not through this
            // instance.
            DataTable objDSRules = Client.CDSRules.GetEnabled();
            foreach (DataRow drRow in objDSRules.Rows)
            {
                string strRuleName = Convert.ToString(drRow["rulename"]);
                // One dictionary per detail row, in the order GetByCDSRuleid returns them.
                // ExecuteRule joins the conditions in exactly this order, so the parenthesis
                // counts and AND/OR values of the rows only make sense in this sequence.
                List<Dictionary<string, object>> objDSParams = new List<Dictionary<string, object>>();

                DataTable objDSDetails = Client.CDSRuleDetails.GetByCDSRuleid(Convert.ToInt32(drRow["cdsruleid"]));
                foreach (DataRow drDetRow in objDSDetails.Rows)
                {
                    // The keys must match the names ExecuteRule reads with GetValue. The rule type
                    // and rule name are copied into every row, which lets ExecuteRule report the
                    // name if its query fails.
                    Dictionary<string, object> plist = new Dictionary<string, object>
                    {
                        { "nOpenParen", Convert.ToInt32(drDetRow["openparen"]) },
                        { "nCloseParen", Convert.ToInt32(drDetRow["closeparen"]) },
                        { "nSearchField", Convert.ToInt32(drDetRow["searchfield"]) },
                        { "nCompareType", Convert.ToInt32(drDetRow["comparetype"]) },
                        { "nSearchNameId", Convert.ToInt32(drDetRow["searchnameid"]) },
                        { "nAndOr", Convert.ToInt32(drDetRow["andor"]) },
                        { "nDiagCodeIcdVersion", Convert.ToInt32(drDetRow["diagCodeIcdVersion"]) },
                        { "strRangeField1String", Convert.ToString(drDetRow["rangefield1string"]) },
                        { "strRangeField1String2", Convert.ToString(drDetRow["rangefield2string"]) },
                        { "strRangeField2String", Convert.ToString(drDetRow["rangefield1string2"]) },
                        { "strRangeField2String2", Convert.ToString(drDetRow["rangefield2string2"]) },
                        { "ruleType", eRuleType },
                        { "strRuleName", strRuleName }
                    };
                    objDSParams.Add(plist);
                }

                // A rule with no detail rows passes an empty list, and ExecuteRule then only
                // checks that the patient has both a Patients and a PatientPersonalInfo row, so
                // such a rule matches any patient who has both.
                if (Client.CDSRules.ExecuteRule(nPatientId, objDSParams))
                {
                    //this rule matches the parameters specified for this CDS

                    //check to see if popup text has been entered else show rule name
                    string strPopupText = Convert.ToString(drRow["popuptext"]);
                    // Popup text that is blank after trimming falls back to the rule name; for
                    // example, popup "  " on a rule named "Flu shot" yields "Flu shot".
                    string strDecision = (strPopupText.Trim().Length > 0) ? strPopupText : strRuleName;

                    // Skips a match when both the popup text and the rule name are empty, so no
                    // blank decision row is added.
                    if (strDecision.Length > 0)
                    {
                        string suffix = "";
                        // Only the Clinical_Decision_Support_Rules type is tagged: a matching rule
                        // named "A1c due" becomes "A1c due (CDS)", while the other types keep the
                        // plain text.
                        if (eRuleType == ClinicalDecisionSupportRuleType.Clinical_Decision_Support_Rules)
                        {
                            suffix = " (CDS)";
                        }

                        oDTResults.Rows.Add(new[] { strDecision + suffix });
                    }
                }
            }

            return oDTResults;
        }

        /// <summary>
        /// Stores only the rule header; its conditions live in separate detail rows. Returns
        /// whatever Client.Execute returns.
        /// </summary>
        public int Insert(string strRuleName, string strPopupText, bool bDisabled)
        {
            string strSQL = "INSERT INTO CDSRules (RuleName, PopupText, Disabled) VALUES (?rulename,?popuptext,?disabled)";

            var parameters = new Dictionary<string, object>
             {
                { "?rulename", strRuleName },
                { "?popuptext", strPopupText },
                { "?disabled", bDisabled }
             };
            int insertId = Client.Execute(strSQL, parameters);

            // The named data set is refreshed, and if a CacheClient exists its "CDSRules" entry is
            // cleared. Both steps run only after Execute returns, so an insert that throws leaves
            // the caches untouched.
            Client.DataSetCaching.Update("CDSRules");
            Client.CacheClient?.ClearCache("CDSRules");

            return insertId;
        }

        /// <summary>
        /// Overwrites all three fields of the rule with the given CDSRuleId and then refreshes the
        /// same caches as Insert. If no row has that id, the table is unchanged but the caches are
        /// still refreshed.
        /// </summary>
        public void Update(int nCDSRuleId, string strRuleName, string strPopupText, bool bDisabled)
        {
            string strSQL = "UPDATE CDSRules SET RuleName=?rulename, PopupText=?popuptext, Disabled=?disabled WHERE CDSRuleId=?cdsruleid";

            var parameters = new Dictionary<string, object>
             {
                { "?rulename", strRuleName },
                { "?popuptext", strPopupText },
                { "?disabled", bDisabled },
                { "?cdsruleid", nCDSRuleId }
             };

            Client.Execute(strSQL, parameters);

            Client.DataSetCaching.Update("CDSRules");
            Client.CacheClient?.ClearCache("CDSRules");
        }

        /// <summary>
        /// Builds one COUNT query for nPatientId from the condition dictionaries and returns true
        /// when it counts at least one row. nSearchField picks the kind of condition: 1 age, 2
        /// race, 3 sex, 4 occupation, 5 weight, 6 height, 7 BMI, 8 problem, 9 medication, 10 lab
        /// result, 11 diagnosis, 12 allergy, 13 preferred contact method, 14 smoking status. Each
        /// condition can be wrapped in up to three extra parentheses, and an unrecognised search
        /// field adds nothing.
        /// </summary>
        public bool ExecuteRule(int nPatientId, List<Dictionary<string, object>> parametersList)
        {
            // The base query joins the patient to PatientPersonalInfo, so with no conditions it
            // only tells whether the patient has both rows. The patient id is an int and is
            // appended straight into the text.
            string strSQLAll = "SELECT COUNT(Patients.PatientID) " +
                               "FROM Patients, PatientPersonalInfo " +
                               "WHERE Patients.PatientID=" + nPatientId + " AND " +
                               "PatientPersonalInfo.PatientID=Patients.PatientID ";
            // Collects every condition. It stays empty until the first recognised search field,
            // and that decides whether the AND ( ... ) block is appended at all.
            string strSQLSearchClause = "";
            // Holds the values bound by name through AddSqlParameter; it is passed to GetDataRow
            // together with the finished query.
            Dictionary<string, object> sqlParameters = new Dictionary<string, object>();

            // The connector written before the next condition. It starts as " AND ( " so that the
            // first condition also opens the group that the " ) " after the loop closes; after
            // that it becomes " AND " or " OR ".
            string strSqlSearch = " AND ( ";
            string strParen = "";
            string strParenClose = "";
            // Shared across iterations, but each case that uses it sets it before appending, so
            // one condition's operator never carries over to the next.
            string strSign = "=";
            // Overwritten by every dictionary, so after the loop it holds the last one's name, and
            // that name is what a wrapped exception reports. An empty list leaves it empty.
            string strRuleName = "";

            foreach (var p in parametersList)
            {
                strParen = "";
                strParenClose = "";

                int nOpenParen = Client.Reports.GetValue<int>(p, "nOpenParen");
                int nCloseParen = Client.Reports.GetValue<int>(p, "nCloseParen");
                int nSearchField = Client.Reports.GetValue<int>(p, "nSearchField");
                int nCompareType = Client.Reports.GetValue<int>(p, "nCompareType");
                int nSearchNameId = Client.Reports.GetValue<int>(p, "nSearchNameId");
                int nAndOr = Client.Reports.GetValue<int>(p, "nAndOr");
                int nDiagCodeIcdVersion = Client.Reports.GetValue<int>(p, "nDiagCodeIcdVersion");
                // The range strings fall back to "" so that the Replace, Trim and IsNumeric calls
                // below always get a non-null value.
                string strRangeField1String = Client.Reports.GetValue<string>(p, "strRangeField1String") ?? "";
                string strRangeField1String2 = Client.Reports.GetValue<string>(p, "strRangeField1String2") ?? "";
                string strRangeField2String = Client.Reports.GetValue<string>(p, "strRangeField2String") ?? "";
                string strRangeField2String2 = Client.Reports.GetValue<string>(p, "strRangeField2String2") ?? "";
                var oRuleType = (ClinicalDecisionSupportRuleType)Client.Reports.GetValue<int>(p, "ruleType");
                strRuleName = Client.Reports.GetValue<string>(p, "strRuleName");
                //create initial search stndard section	
                //open parens
                switch (nOpenParen)
                {
                    // Values 1 to 3 give that many opening parentheses, and 0 or any other value
                    // gives none. Nothing here checks balance: the query only parses when the
                    // opening and closing counts across all rows are equal.
                    case 1:
                        strParen = "(";
                        break;
                    case 2:
                        strParen = "((";
                        break;
                    case 3:
                        strParen = "(((";
                        break;
                    default:
                        break;
                }

                //close parens
                switch (nCloseParen)
                {
                    // The same mapping for closing parentheses. For example, nOpenParen 1 on the
                    // first row and nCloseParen 1 on the second groups those two conditions
                    // together.
                    case 1:
                        strParenClose = ")";
                        break;
                    case 2:
                        strParenClose = "))";
                        break;
                    case 3:
                        strParenClose = ")))";
                        break;
                    default:
                        break;
                }

                //start where clause section
                switch (nSearchField)
                {
                    // Age in whole years: the difference of the years, minus 1 when today's
                    // month-day (the last five characters of the date) sorts before the birth
                    // month-day, since that comparison counts as 1 or 0. A patient whose birthday
                    // is still ahead this year, with a year gap of 30, is counted as 29.
                    case 1:	// Age  
                        // Strips a "yrs" unit, so "40 yrs" parses to 40; text that is not a whole
                        // number becomes 0 through intParse.
                        int nFrom = intParse(strRangeField1String.Replace("yrs", "").Trim());
                        int nTo = intParse(strRangeField1String2.Replace("yrs", "").Trim());

                        // Compare types 0 to 4 each pick one operator against the first value (0
                        // =, 1 >, 2 <, 3 >=, 4 <=). Types 5 and above use BETWEEN with both
                        // values, which includes both ends.
                        if (nCompareType < 5)
                        {
                            strSign = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strSign = "=";
                                    break;
                                case 1:
                                    strSign = ">";
                                    break;
                                case 2:
                                    strSign = "<";
                                    break;
                                case 3:
                                    strSign = ">=";
                                    break;
                                case 4:
                                    strSign = "<=";
                                    break;
                            }
                            // Only the parsed int is concatenated into the SQL, never the raw
                            // text.
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " ((YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(CURRENT_DATE,5) < RIGHT(DATE(Patients.DOB),5)) " + strSign + nFrom + ")" +
                                strParenClose;
                        }
                        else
                        {
                            // With from 18 and to 65 this adds "... BETWEEN 18 AND 65)". A
                            // reversed range such as 65 to 18 matches no one, because BETWEEN
                            // needs the low value first.
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " ((YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(CURRENT_DATE,5) < RIGHT(DATE(Patients.DOB),5)) BETWEEN " + nFrom + " AND " + nTo + ")" +
                                strParenClose;
                        }
                        break;
                    // Compare type 1 means not equal; 0 and any other value mean equal. The race
                    // text is bound as a parameter rather than embedded.
                    case 2:	// Race    
                        strSign = "=";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = "=";
                                break;
                            case 1:
                                strSign = "<>";
                                break;
                            default:
                                break;
                        }
                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (PatientPersonalInfo.Race " + strSign + " " + AddSqlParameter(sqlParameters, strRangeField1String) + ")" +
                            strParenClose;
                        break;
                    case 3:	// Sex    
                        strSign = "=";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = "=";
                                break;
                            case 1:
                                strSign = "<>";
                                break;
                            default:
                                break;
                        }
                        // Only the exact text "Male" gives M; "Female" and any other value,
                        // including empty text, give F.
                        string genderInd = "F";
                        if (strRangeField1String == "Female")
                            genderInd = "F";
                        if (strRangeField1String == "Male")
                            genderInd = "M";

                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (PatientPersonalInfo.Sex " + strSign + " '" + genderInd + "')" +
                            strParenClose;
                        break;
                    // Matches an employer address row whose occupation contains the text anywhere
                    // (LIKE with % on both sides). Compare type 1 switches to NOT LIKE, which
                    // still needs some employer address row whose occupation does not contain the
                    // text.
                    case 4:	// Occupation      
                        strSign = " LIKE ";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = " LIKE ";
                                break;
                            case 1:
                                strSign = " NOT LIKE ";
                                break;
                        }
                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (Patients.PatientID IN (SELECT PatientEmployerAddress.PatientId FROM PatientEmployerAddress WHERE PatientEmployerAddress.PatientId=Patients.PatientID AND PatientEmployerAddress.Occupation " + strSign + " CONCAT('%', " + AddSqlParameter(sqlParameters, strRangeField1String) + ", '%')))" +
                            strParenClose;
                        break;
                    // Uses the same compare-type scheme as age, applied to Weight on the patient's
                    // newest vital-signs row: the one with the highest CVitalSignId among rows
                    // with DeletedUserID 0. Older readings are ignored even if they would match.
                    case 5:	// Weight    
                        // "180 lbs" parses to 180, while decimal text such as "180.5" fails
                        // int.Parse and becomes 0.
                        int wFrom = intParse(strRangeField1String.Replace("lbs", "").Trim());
                        int wTo = intParse(strRangeField1String2.Replace("lbs", "").Trim());

                        if (nCompareType < 5)
                        {
                            strSign = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strSign = "=";
                                    break;
                                case 1:
                                    strSign = ">";
                                    break;
                                case 2:
                                    strSign = "<";
                                    break;
                                case 3:
                                    strSign = ">=";
                                    break;
                                case 4:
                                    strSign = "<=";
                                    break;
                            }
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight " + strSign + wFrom + "))" +
                                strParenClose;
                        }
                        else
                        {
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight BETWEEN " + wFrom + " AND " + wTo + "))" +
                                strParenClose;
                        }
                        break;
                    // Height is compared in total inches: the feet from the first field times 12,
                    // plus the inches from the second field.
                    case 6:	// Height    
                        int hFrom = intParse(strRangeField1String.Replace("'", "").Trim());
                        int hFromIn = intParse(strRangeField2String.Replace("''", "").Replace("\"", "").Trim());
                        int hTo = intParse(strRangeField1String2.Replace("'", "").Replace("\"", "").Trim());
                        int hToIn = intParse(strRangeField2String2.Replace("''", "").Replace("\"", "").Trim());

                        // 5' and 10" give 5 * 12 + 10 = 70 inches, and an empty inches field adds
                        // 0.
                        int hFromInches = (hFrom * 12) + hFromIn;
                        int hToInches = (hTo * 12) + hToIn;

                        if (nCompareType < 5)
                        {
                            strSign = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strSign = "=";
                                    break;
                                case 1:
                                    strSign = ">";
                                    break;
                                case 2:
                                    strSign = "<";
                                    break;
                                case 3:
                                    strSign = ">=";
                                    break;
                                case 4:
                                    strSign = "<=";
                                    break;
                            }
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height " + strSign + hFromInches + "))" +
                                strParenClose;
                        }
                        else
                        {
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height BETWEEN " + hFromInches + " AND " + hToInches + "))" +
                                strParenClose;
                        }
                        break;
                    // A % sign is stripped and the text is parsed as a double, so fractional
                    // values such as 27.5 are kept, unlike weight and height.
                    case 7:	// BMI   
                        double bFrom = doubleParse(strRangeField1String.Replace("%", "").Trim());
                        double bTo = doubleParse(strRangeField1String2.Replace("%", "").Trim());
                        if (nCompareType < 5)
                        {
                            strSign = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strSign = "=";
                                    break;
                                case 1:
                                    strSign = ">";
                                    break;
                                case 2:
                                    strSign = "<";
                                    break;
                                case 3:
                                    strSign = ">=";
                                    break;
                                case 4:
                                    strSign = "<=";
                                    break;
                            }
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI " + strSign + bFrom + "))" +
                                strParenClose;
                        }
                        else
                        {
                            strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI BETWEEN " + bFrom + " AND " + bTo + "))" +
                                strParenClose;
                        }
                        break;
                    // Looks for an active, non-deleted problem whose Problems.Problem text
                    // contains the value. Compare type 1 uses NOT IN, so the patient then matches
                    // when no such problem exists, including a patient with no problems at all.
                    case 8:	// Problem List
                        strSign = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = " IN ";
                                break;
                            case 1:
                                strSign = " NOT IN ";
                                break;
                        }
                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (Patients.PatientID " + strSign + " (SELECT ClinicalProblems.PatientId FROM ClinicalProblems WHERE ClinicalProblems.PatientId=Patients.PatientID AND ClinicalProblems.DeletedUserId=0 AND ClinicalProblems.ActiveProblem=1 " +
                                "AND ClinicalProblems.ProblemId IN (SELECT Problems.ProblemId FROM Problems WHERE Problems.Problem LIKE CONCAT('%', " + AddSqlParameter(sqlParameters, strRangeField1String) + ", '%'))))" +
                                strParenClose;
                        break;
                    // The same IN / NOT IN pattern over active, non-deleted medications, skipping
                    // entries named 'none indicated' or 'up to date' in any letter case.
                    case 9:	// Medication List
                        strSign = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = " IN ";
                                break;
                            case 1:
                                strSign = " NOT IN ";
                                break;
                        }
                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (Patients.PatientID " + strSign + " (SELECT ClinicalMedications.PatientId FROM ClinicalMedications WHERE ClinicalMedications.PatientId = Patients.PatientID AND ClinicalMedications.DeletedUserId = 0 AND ClinicalMedications.Active = 1 " +
                            "AND LOWER(ClinicalMedications.MedName) != 'none indicated' AND LOWER(ClinicalMedications.MedName) != 'up to date' " +
                            "AND ClinicalMedications.MedName LIKE CONCAT('%', " + AddSqlParameter(sqlParameters, strRangeField1String) + ", '%')))" +
                            strParenClose;
                        break;
                    // The test name comes from nSearchNameId, not from the range strings. A null
                    // name is bound as empty text, and the LIKE pattern then matches any test
                    // description.
                    case 10:	// Lab Result
                        string strLabValue = Client.SubTestNames.GetNameById(nSearchNameId);
                        string strLabValueParam = AddSqlParameter(sqlParameters, strLabValue ?? "");

                        if (nCompareType < 5)
                        {
                            strSign = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strSign = "=";
                                    break;
                                case 1:
                                    strSign = ">";
                                    break;
                                case 2:
                                    strSign = "<";
                                    break;
                                case 3:
                                    strSign = ">=";
                                    break;
                                case 4:
                                    strSign = "<=";
                                    break;
                            }
                            // Text that passes IsNumeric is written into the SQL unquoted, so it
                            // compares as a number; anything else, such as "pos", is bound as a
                            // parameter instead.
                            if (IsNumeric(strRangeField1String))
                            {
                                strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                    " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.LoincDescription LIKE CONCAT('%', " + strLabValueParam + ", '%') AND TestResults.NumericalResult " + strSign + strRangeField1String + "))" +
                                    strParenClose;
                            }
                            else
                            {
                                strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                    " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.LoincDescription LIKE CONCAT('%', " + strLabValueParam + ", '%') AND TestResults.NumericalResult " + strSign + AddSqlParameter(sqlParameters, strRangeField1String) + "))" +
                                    strParenClose;
                            }
                        }
                        else
                        {
                            // The inline BETWEEN path needs both bounds to be numeric; if either
                            // fails, both are bound as parameters.
                            if (IsNumeric(strRangeField1String) && IsNumeric(strRangeField1String2))
                            {
                                strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                    " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.LoincDescription LIKE CONCAT('%', " + strLabValueParam + ", '%') AND TestResults.NumericalResult BETWEEN " + strRangeField1String + " AND " + strRangeField1String2 + "))" +
                                    strParenClose;
                            }
                            else
                            {
                                strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                                    " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.LoincDescription LIKE CONCAT('%', " + strLabValueParam + ", '%') AND TestResults.NumericalResult BETWEEN " + AddSqlParameter(sqlParameters, strRangeField1String) + " AND " + AddSqlParameter(sqlParameters, strRangeField1String2) + "))" +
                                    strParenClose;
                            }
                        }
                        break;
                    // Matches an active, non-deleted diagnosis that is still current: its end date
                    // is today or later, it is marked long-term, or its end date equals the fixed
                    // literal in the query. The inner subquery picks diagnoses by exact DiagCode
                    // and by the ICD version from the detail row, which is an int and goes in
                    // unquoted.
                    case 11:    // diagnoses problem lists
                        strSign = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = " IN ";
                                break;
                            case 1:
                                strSign = " NOT IN ";
                                break;
                        }

                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (Patients.PatientID " + strSign + " (SELECT ClinicalDiagnoses.PatientId FROM ClinicalDiagnoses WHERE " +
                            "ClinicalDiagnoses.PatientId = Patients.PatientID AND ClinicalDiagnoses.DeletedUserId = 0 AND ClinicalDiagnoses.Active = 1 AND " +
                            "( DATE(ClinicalDiagnoses.EndDate) >= CURRENT_DATE OR ClinicalDiagnoses.LongTerm = 1 OR DATE(ClinicalDiagnoses.EndDate) = '1900-01-01' ) AND " +
                            "ClinicalDiagnoses.CDiagnosisId IN (SELECT ClinicalDiagnoses.CDiagnosisId FROM ClinicalDiagnoses WHERE ClinicalDiagnoses.DiagCode = " + AddSqlParameter(sqlParameters, strRangeField1String) + " AND ClinicalDiagnoses.diagCodeIcdVersion = " + nDiagCodeIcdVersion + ")))" +
                                strParenClose;
                        break;
                    // The same IN / NOT IN pattern over active, non-deleted allergies, skipping
                    // 'up to date' in any case and the two exact no-known-allergy labels.
                    case 12:
                        // Allergies search
                        strSign = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = " IN ";
                                break;
                            case 1:
                                strSign = " NOT IN ";
                                break;
                        }

                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (Patients.PatientID " + strSign + " (SELECT ClinicalAllergies.PatientId FROM ClinicalAllergies WHERE ClinicalAllergies.PatientId = Patients.PatientID AND ClinicalAllergies.DeletedUserId = 0 AND ClinicalAllergies.Active = 1 AND " +
                                "LOWER(ClinicalAllergies.Allergy) != 'up to date' AND ClinicalAllergies.Allergy != 'No Non-Medication Allergies (NNMA)' AND ClinicalAllergies.Allergy != 'No Known Drug Allergies (NKDA)' AND " +
                                "ClinicalAllergies.Allergy LIKE CONCAT('%', " + AddSqlParameter(sqlParameters, strRangeField1String) + ", '%')))" +
                            strParenClose;
                        break;
                    // getPatientConsentPreferredContactMethod turns the text into a code. A
                    // patient with no PatientConsent row counts as 0 through IFNULL, so "not equal
                    // to 2" matches that patient too.
                    case 13:
                        //Patient Consent - Preferred Contact Method
                        strSign = "=";
                        switch (nCompareType)
                        {
                            case 0:
                                strSign = "=";
                                break;
                            case 1:
                                strSign = "<>";
                                break;
                            default:
                                break;
                        }
                        int nPreferredContactMethod = this.getPatientConsentPreferredContactMethod(strRangeField1String);

                        strSQLSearchClause = strSQLSearchClause + strSqlSearch + strParen +
                            " (Patients.PatientID IN (SELECT Patients.PatientId FROM Patients " +
                                "LEFT JOIN PatientConsent ON Patients.PatientId = PatientConsent.PatientId WHERE IFNULL(PatientConsent.PreferredContactMethod, 0) " + strSign + nPreferredContactMethod + "))" +
                            strParenClose;
                        break;
                    // nCompareType names the status to look for, not an operator: 0 current
                    // smoker, 1 never or former, 2 former, 3 never, 4 no smoking-status entry at
                    // all, 5 an entry with SmokingStatusId of 0 or less, 6 unknown if ever smoked.
                    // A row counts as a smoking-status entry when its description is flagged
                    // IsSmokingStatus or labelled 'Smoking Status'. Values above 6 add no
                    // condition.
                    case 14:
                        //Social History - Smoking status
                        {
                            switch (nCompareType)
                            {
                                case 0: // Current smoker
                                    strSQLSearchClause +=
                                        strSqlSearch + strParen + " (Patients.PatientID IN (" +
                                            "SELECT csh.PatientId FROM " +
                                                "ClinicalSocialHistory AS csh INNER JOIN " +
                                                "SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN " +
                                                "SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId " +
                                            "WHERE " +
                                                "(shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND " +
                                                "ss.label IN(" +
                                                    "'Current every day smoker', " +
                                                    "'Current some day smoker', 'Heavy tobacco smoker', 'Light tobacco smoker', 'Smoker, current status unknown')" +
                                            "))" +
                                        strParenClose;
                                    break;
                                case 1: // Non-smoker
                                    strSQLSearchClause +=
                                        strSqlSearch + strParen + " (Patients.PatientID IN (" +
                                            "SELECT csh.PatientId FROM " +
                                                "ClinicalSocialHistory AS csh INNER JOIN " +
                                                "SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN " +
                                                "SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId " +
                                            "WHERE " +
                                                "(shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND " +
                                                "ss.label IN('Never smoker', 'Former smoker')" +
                                            "))" +
                                        strParenClose;
                                    break;
                                case 2: // Former smoker
                                    strSQLSearchClause +=
                                        strSqlSearch + strParen + " (Patients.PatientID IN (" +
                                            "SELECT csh.PatientId FROM " +
                                                "ClinicalSocialHistory AS csh INNER JOIN " +
                                                "SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN " +
                                                "SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId " +
                                            "WHERE " +
                                                "(shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND " +
                                                "ss.label IN('Former smoker')" +
                                            "))" +
                                        strParenClose;
                                    break;
                                case 3: // Never Smoker
                                    strSQLSearchClause +=
                                        strSqlSearch + strParen + " (Patients.PatientID IN (" +
                                            "SELECT csh.PatientId FROM " +
                                                "ClinicalSocialHistory AS csh INNER JOIN " +
                                                "SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN " +
                                                "SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId " +
                                            "WHERE " +
                                                "(shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND " +
                                                "ss.label IN('Never smoker')" +
                                            "))" +
                                        strParenClose;
                                    break;
                                // Not Answered turns the search around: the patient matches when
                                // no non-deleted smoking-status entry exists, whatever its status.
                                case 4: // Not Answered
                                    strSQLSearchClause +=
                                        strSqlSearch + strParen + " (Patients.PatientID NOT IN (" +
                                            "SELECT csh.PatientId FROM " +
                                                "ClinicalSocialHistory AS csh INNER JOIN " +
                                                "SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId " +
                                            "WHERE " +
                                                "(shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0" +
                                            "))" +
                                        strParenClose;
                                    break;
                                // Leaves out the SmokingStatus join, so entries are kept even when
                                // no SmokingStatus row has their id.
                                case 5: // Not Asked
                                    strSQLSearchClause +=
                                        strSqlSearch + strParen + " (Patients.PatientID IN (" +
                                            "SELECT csh.PatientId FROM " +
                                                "ClinicalSocialHistory AS csh INNER JOIN " +
                                                "SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId " +
                                            "WHERE " +
                                                "(shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND " +
                                                "csh.SmokingStatusId <= 0" +
                                            "))" +
                                        strParenClose;
                                    break;
                                case 6: //Smoking status Unknown                                    
                                    strSQLSearchClause +=
                                        strSqlSearch + strParen + " (Patients.PatientID IN (" +
                                            "SELECT csh.PatientId FROM " +
                                                "ClinicalSocialHistory AS csh INNER JOIN " +
                                                "SocialHistoryDescriptions AS shd ON shd.SocialHistoryDescriptionId = csh.SocialHistoryDescriptionId INNER JOIN " +
                                                "SmokingStatus AS ss ON ss.SmokingStatusId = csh.SmokingStatusId " +
                                            "WHERE " +
                                                "(shd.IsSmokingStatus = 1 OR shd.label = 'Smoking Status') AND csh.DeletedUserId = 0 AND " +
                                                "ss.label IN('Unknown if ever smoked')" +
                                            "))" +
                                        strParenClose;
                                    break;
                            }
                        }
                        break;
                }

                //start and/or logic
                if (strSQLSearchClause.Length > 0)
                switch (nAndOr)
                {
                    case 0:
                        strSqlSearch = " AND ";
                        break;
                    case 1:
                        strSqlSearch = " OR ";
                        break;
                    default:
                        strSqlSearch = " AND ";
                        break;
                }
            }

            // Closes the group opened by the first connector. With no conditions nothing is
            // appended and the base query runs alone.
            if (strSQLSearchClause.Length > 0)
            {
                strSQLAll = strSQLAll + strSQLSearchClause + " ) ";
            }

            //execute query - return true if client is a match
            try
            {
                // A null row falls through to return false; otherwise the first column holds the
                // count.
                DataRow drMatch = Client.GetDataRow(strSQLAll, sqlParameters);
                if (drMatch != null)
                {
                    return (Convert.ToInt32(drMatch[0]) > 0);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with ". Rule: " and the rule name appended to the message and the
                // original exception kept as the inner exception, so the failing rule can be
                // identified.
                throw new Exception(ex.Message + ". Rule: " + strRuleName, ex);
            }

            return false;
        }

        /// <summary>
        /// Names the parameters ?cdsparam0, ?cdsparam1, and so on from the current count. Entries
        /// are only ever added here, so each name is new; a rule with a race row and then an
        /// occupation row binds ?cdsparam0 and then ?cdsparam1.
        /// </summary>
        private string AddSqlParameter(Dictionary<string, object> sqlParameters, object value)
        {
            string strName = "?cdsparam" + sqlParameters.Count;
            sqlParameters[strName] = value;
            return strName;
        }

        /// <summary>
        /// Returns 0 for null, empty or non-integer text such as "abc", "12.5" or a number too
        /// large for int, so callers cannot tell 0 from a parse failure. int.Parse accepts
        /// surrounding spaces and a leading sign.
        /// </summary>
        private int intParse(string strValue)
        {
            if (strValue == null || strValue.Length == 0)
                return 0;
            int nReturn = 0;
            try
            {
                nReturn = int.Parse(strValue);
            }
            catch (Exception)
            {
                //not numeric
            }
            return nReturn;
        }

        /// <summary>
        /// The same fallback as intParse, but for fractional values: "27.5" gives 27.5 and text
        /// that cannot be parsed gives 0. double.Parse follows the current culture's number format.
        /// </summary>
        private double doubleParse(string strValue)
        {
            if (strValue == null || strValue.Length == 0)
                return 0;

            double dblResult = 0;
            try
            {
                dblResult = double.Parse(strValue);
            }
            catch (Exception)
            {
                //not numeric
            }
            return dblResult;
        }

        /// <summary>
        /// Accepts text made only of digits, '.' and '-', in any order and any count. Empty text
        /// returns false. A null value throws.
        /// </summary>
        private bool IsNumeric(string NumericText)
        {

            // char.IsNumber also accepts numeric characters outside 0 to 9. The flag is
            // overwritten for each character, and the loop stops at the first rejected one.
            bool boolIsNumeric = NumericText.Length > 0;
            foreach (char s in NumericText.ToCharArray())
            {
                boolIsNumeric = (char.IsNumber(s) || s.ToString().Equals(".") || s.ToString().Equals("-"));
                if (!boolIsNumeric)
                    break;
            }
            return boolIsNumeric;
        }

        /// <summary>
        /// Trims and lower-cases the text, then returns the code of the first phrase it contains,
        /// checked in the order call work, call home, send email. "Please CALL HOME" gives 2, text
        /// with none of the phrases gives 0, and a null argument throws.
        /// </summary>
        private int getPatientConsentPreferredContactMethod(string strPreferredContactMethod)
        {
            //0 - N/A, 1 - Call work, 2 - Call home, 3 - Send email

            strPreferredContactMethod = strPreferredContactMethod.Trim().ToLower();
            if (strPreferredContactMethod.IndexOf("call work") != -1)
                return 1;
            else if (strPreferredContactMethod.IndexOf("call home") != -1)
                return 2;
            else if (strPreferredContactMethod.IndexOf("send email") != -1)
                return 3;

            return 0;

        }

        /// <summary>
        /// This value is stored under "ruleType" in every condition dictionary, and GetByPatientId
        /// adds the " (CDS)" suffix only for Clinical_Decision_Support_Rules.
        /// </summary>
        public enum ClinicalDecisionSupportRuleType
        {
            None = 0,
            Clinical_Decision_Support_Rules = 1,
            Clinical_Reminder = 2,
            Patient_List = 3
        }

    }
}
