/*
 * Reads and writes lab test result rows, and also third-party token rows, by passing parameterized
 * SQL and a name-to-value dictionary to the inherited Client. Within a lab result, test results
 * have two levels: a row with SubTestNameId 0 stands for the test as a whole, and rows with a
 * positive SubTestNameId hold the sub-test values. GetAllByPatientId lists the first kind and
 * GetByLabResultIdAndTestName the second. Insert and Update keep that shape by adding a blank
 * SubTestNameId 0 row whenever ExistsTestResult finds none for the lab result and test. Deletion
 * only stamps DeletedUserId, and most reads filter on DeletedUserId = 0; Insert, Update,
 * UpdateInfo and Delete each add a clinical audit trail entry for the patient.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class TestResults : DataAccessObject, ITestResults
    {
        /// <summary>
        /// Returns each distinct text result recorded for a LOINC code, in alphabetical order. NULL
        /// and zero-length texts are left out, and every row carries a constant id of 0 next to the
        /// text, so the set has an id column and a text column.
        /// </summary>
        public DataSet GetByLoincNumberForComboBox(string strLoincNumber)
        {
            string strQuery = @"SELECT DISTINCT 0 as id, (TextResult) 
                            FROM TestResults 
                            WHERE LoincNum = ?LoincNumber 
                            AND TextResult IS NOT NULL and LENGTH(TextResult) > 0
                            ORDER BY TextResult";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?LoincNumber", strLoincNumber }
            };

            return Client.GetDataSet(strQuery, dictionaryParameters);
        }


        public DataSet GetByPatientId(int nPatientId)
        {
            // Lists each distinct test and sub-test name pair a patient has, skipping soft-deleted
            // lab results and test results. The IF in ORDER BY sorts a sub-test named 'EMPTY' as
            // '', so it comes first within its test. For example, 'A1c' and 'EMPTY' would sort A1c
            // first alphabetically, but here EMPTY comes first.
            string strQuery = @"SELECT DISTINCT testnames.testname, subtestnames.subtestname
                        FROM  testresults
                            INNER JOIN testnames ON(testresults.testnameid = testnames.testnameid)
                            INNER JOIN subtestnames ON(testresults.subtestnameid = subtestnames.subtestnameid)
                            INNER JOIN labresults ON(labresults.labresultid = testresults.labresultid)
                        WHERE labresults.DeletedUserId = 0
                            AND testresults.DeletedUserId = 0
                            AND labresults.PatientId = ?patientid
                        ORDER BY testnames.testname, IF(SubTestNames.SubTestName = 'EMPTY', '', SubTestNames.SubTestName)";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strQuery, dictionaryParameters);
        }

        public DataSet GetAllByPatientId(int nPatientId)
        {
            // SubTestNameId = 0 keeps only whole-test rows, so each test of a lab result appears
            // once however many sub-tests it has. Rows are ordered by reported time, then lab
            // result id, so the tests of one lab report stay together.
            string strQuery = @"SELECT DISTINCT labresults.labresultid, labresults.reported, testresults.TestResultId, testnames.testname, testnames.Snomed
                            FROM testresults
                                INNER JOIN testnames ON(testresults.testnameid = testnames.testnameid)
                                INNER JOIN labresults ON(labresults.labresultid = testresults.labresultid)
                            WHERE LabResults.PatientId = ?patientid 
                                AND LabResults.DeletedUserId = 0 
                                AND testresults.DeletedUserId = 0 
                                AND testresults.SubTestNameId = 0
                            ORDER BY reported, labresults.labresultid, testnames.testname";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strQuery, dictionaryParameters);
        }

        public DataSet GetByLabResultIdAndTestName(int nLabResultId, string strTestName)
        {
            // Returns the sub-test rows of one test within one lab result, matching the test by
            // its name text rather than its id. The SubTestNameId > 0 filter leaves out the
            // whole-test row, and rows come back sorted by sub-test name.
            string strQuery = @"SELECT testresults.TestResultId, subtestnames.subtestname, subtestnames.loinc, 
                            testresults.numericalresult, testresults.unit, testresults.inrange, testresults.referencerange, testresults.textresult
                        FROM testresults
                            INNER JOIN testnames ON(testresults.testnameid = testnames.testnameid)
                            INNER JOIN subtestnames ON(testresults.subtestnameid = subtestnames.subtestnameid)
                            INNER JOIN labresults ON(labresults.labresultid = testresults.labresultid)
                        WHERE LabResults.DeletedUserId = 0 
                            AND testresults.DeletedUserId = 0 
                            AND testresults.SubTestNameId > 0
                            AND LabResults.labresultid = ?labresultid
                            AND testnames.testname = ?testname
                        ORDER BY subtestnames.subtestname";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                {"?labresultid", nLabResultId},
                {"?testname", strTestName}
            };

            return Client.GetDataSet(strQuery, dictionaryParameters);
        }

        public DataRow GetById(int nTestResultId)
        {
            // Does not filter on DeletedUserId, so soft-deleted rows are still returned here and
            // through GetGuidById, which calls this.
            string strQuery = "SELECT * FROM TestResults WHERE TestResultId=?TestResultId";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?TestResultId", nTestResultId }
            };

            return Client.GetDataRow(strQuery, dictionaryParameters);
        }

        public string GetTestResultByLabResultId(int nLabResultId, string strTestName, string strSubtestName)
        {
            // Looks up the text result of one named sub-test within one test of a lab result,
            // skipping soft-deleted test results.
            string strQuery = @"SELECT textresult
                            FROM  testresults
                                INNER JOIN testnames ON(testresults.testnameid = testnames.testnameid)
                                INNER JOIN subtestnames ON(testresults.subtestnameid = subtestnames.subtestnameid)
                            WHERE testresults.DeletedUserId = 0
                                AND testresults.labresultid = ?labresultid
                                AND testnames.testname = ?testname
                                AND subtestnames.subtestname = ?subtesname
                            ORDER BY testnames.testname, IF(SubTestNames.SubTestName = 'EMPTY', '', SubTestNames.SubTestName)";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                {"?labresultid", nLabResultId},
                {"?testname", strTestName},
                {"?subtesname", strSubtestName}
            };

            DataRow drTestResult = Client.GetDataRow(strQuery, dictionaryParameters);
            // A null row means no match, which gives an empty string. A NULL textresult also gives
            // an empty string, since Convert.ToString turns DBNull into "".
            if (drTestResult != null)
            {
                return Convert.ToString(drTestResult["textresult"]);
            }

            return string.Empty;
        }

        public string GetGuidById(int nTestResultId)
        {
            DataRow drTestResult = this.GetById(nTestResultId);
            if (drTestResult != null)
            {
                // The Guid column is read from the full row that GetById selects with SELECT *; a
                // missing row gives an empty string.
                return Convert.ToString(drTestResult["Guid"]);
            }
            return string.Empty;
        }

        public bool ExistsTestResult(int nLabResultId, int nTestNameId)
        {
            // True only when the lab result already has a live whole-test row (SubtestNameId 0)
            // for this test name id. Sub-test rows for the same test do not count.
            string strQuery = "SELECT count(*) as count FROM TestResults WHERE LabResultId = ?LabResultId AND TestNameId = ?TestNameId AND SubtestNameId = 0 AND DeletedUserId = 0";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?LabResultId", nLabResultId },
                { "?TestNameId", nTestNameId }
            };

            int resultCount = Client.GetValue<int>(strQuery, dictionaryParameters);
            return resultCount > 0;
        }
        public int GetIdByLabResultId(int nLabResultId, int nTestNameId, int nSubTestNameId)
        {
            // Returns 0 when no live row matches. Because whole-test rows have SubtestNameId 0,
            // passing 0 as nSubTestNameId finds the whole-test row itself.
            string strQuery = "SELECT testresultid FROM TestResults WHERE LabResultId = ?LabResultId AND TestNameId = ?TestNameId AND SubtestNameId = ?SubtestNameId AND DeletedUserId = 0";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?LabResultId", nLabResultId },
                { "?TestNameId", nTestNameId },
                { "?SubtestNameId", nSubTestNameId }
            };

            DataRow drTestResultId = Client.GetDataRow(strQuery, dictionaryParameters);
            if (drTestResultId != null)
            {
                return Convert.ToInt32(drTestResultId["testresultid"]);
            }

            return 0;
        }
        public int GetIdByLabResultIdAndGuid(int nLabResultId, string strGuid)
        {
            // Finds a live row of the lab result by its Guid text and returns its id, or 0 when
            // none is found.
            string strQuery = "SELECT testresultid FROM TestResults WHERE LabResultId = ?labresultid AND Guid = ?guid AND DeletedUserId = 0";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?LabResultId", nLabResultId },
                { "?guid", strGuid }
            };

            DataRow drTestResultId = Client.GetDataRow(strQuery, dictionaryParameters);
            if (drTestResultId != null)
            {
                return Convert.ToInt32(drTestResultId["testresultid"]);
            }

            return 0;
        }

        /// <summary>
        /// nPatientId is not stored in the row; it is used only for the audit entry. The parameters
        /// bind by name, so the order of the dictionary entries does not matter.
        /// strAbnormalFlagsText defaults to "" when the caller leaves it out.
        /// </summary>
        public int Insert(int nTestNameId, int nSubTestNameId, int nPatientId, double dNumericalResult, string strUnit, bool bInRange, string strTextResult, string strReferenceRange, string strComment, int nLabResultId, DateTime dTestDate, int nTestNameId2, int nUnitOfMeasureId, int nAbnormalFlagId, int nResultStatusId, string strLoincNumber, string strLoincDescription, string strPanelLoincNumber, string strPanelLoincCommonName, string order, string strAbnormalFlagsText = "")
        {
            string strQuery = @"INSERT INTO TestResults (TestNameId, SubTestNameId, NumericalResult, Unit, InRange, TextResult, ReferenceRange, Comment, LabResultId, TestDate, TestNameId2, UnitOfMeasureId, AbnormalFlagId, AbnormalFlagsText, ResultStatusId, LoincNum, LoincDescription, PanelLoincNum, PanelLoincCommonName, `Order`) VALUES (?testnameid, ?subtestnameid, ?numericalresult, ?unit, ?inrange, ?textresult, ?referencerange, ?comment, ?labresultid, ?testDate, ?testNameId2, ?unitOfMeasureId, ?abnormalFlagId,?AbnormalFlagsText, ?resultStatusId, ?loincNum, ?loincDescription, ?panelLoincNum, ?panelLoincCommonName, ?order)";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?testnameid", nTestNameId },
                { "?subtestnameid", nSubTestNameId },
                { "?numericalresult", dNumericalResult },
                { "?unit", strUnit },
                { "?inrange", bInRange },
                { "?textresult", strTextResult },
                { "?referencerange", strReferenceRange },
                { "?comment", strComment },
                { "?labresultid", nLabResultId },
                { "?testDate", dTestDate },
                { "?testNameId2", nTestNameId2 },
                { "?unitOfMeasureId", nUnitOfMeasureId },
                { "?abnormalFlagId", nAbnormalFlagId },
                { "?resultStatusId", nResultStatusId },
                { "?loincNum", strLoincNumber },
                { "?loincDescription", strLoincDescription },
                { "?panelLoincNum", strPanelLoincNumber },
                { "?panelLoincCommonName", strPanelLoincCommonName },
                { "?order", order },
                { "?AbnormalFlagsText", strAbnormalFlagsText }
            };

            // The value Client.Execute returns is taken as the new row's id; it goes into the
            // audit entry and is also the method's result.
            int nResultInsertedId = Client.Execute(strQuery, dictionaryParameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableLabTestsResults, nResultInsertedId, (int)Actions.ActionAdd);

            // After a sub-test row is added, for example test 12, sub-test 40, in lab result 7,
            // this checks for a whole-test row (test 12, sub-test 0) in lab result 7. If none
            // exists, it inserts one with zeros, empty strings and the server's current time, so
            // GetAllByPatientId can list test 12. The nested Insert passes SubTestNameId 0 and
            // runs through this same check.
            if (!this.ExistsTestResult(nLabResultId, nTestNameId))
            {
                this.Insert(nTestNameId, 0, nPatientId, 0, "", false, "", "", "", nLabResultId, Client.JaltaLioClock.GetServerDateTime(), 0, 0, 0, 0, "", "", "", "","", "");
            }

            return nResultInsertedId;
        }

        public void Update(int nTestResultId, int nPatientId, int nTestNameId, int nSubTestNameId, double dNumericalResult, string strUnit, bool bInRange, string strTextResult, string strReferenceRange, string strComment, int nLabResultId, DateTime dTestDate, int nTestNameId2, int nUnitOfMeasureId, int nAbnormalFlagId, int nResultStatusId, string strLoincDescription, string strPanelLoincNumber, string strPanelLoincCommonName)
        {
            // LoincNum and Order are not in the SET list, so they keep the values written at
            // insert. Every other column listed is overwritten, including LabResultId and
            // TestNameId, which can move the row to another lab result or test.
            string strQuery = "UPDATE TestResults SET TestNameId=?testnameid, SubTestNameId=?subtestnameid, NumericalResult=?numericalresult, Unit=?unit, InRange=?inrange, TextResult=?textresult, ReferenceRange=?referencerange, Comment=?comment, LabResultId=?labresultid, TestDate = ?testDate, TestNameId2 = ?testNameId2, UnitOfMeasureId = ?unitOfMeasureId, AbnormalFlagId = ?abnormalFlagId, ResultStatusId = ?resultStatusId, LoincDescription = ?loincDescription, PanelLoincNum = ?panelLoincNum, PanelLoincCommonName = ?panelLoincCommonName WHERE TestResultId=?testresultid";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?testnameid", nTestNameId },
                { "?subtestnameid", nSubTestNameId },
                { "?numericalresult", dNumericalResult },
                { "?unit", strUnit },
                { "?inrange", bInRange },
                { "?textresult", strTextResult },
                { "?referencerange", strReferenceRange },
                { "?comment", strComment },
                { "?labresultid", nLabResultId },
                { "?testresultid", nTestResultId },
                { "?testDate", dTestDate },
                { "?testNameId2", nTestNameId2 },
                { "?unitOfMeasureId", nUnitOfMeasureId },
                { "?abnormalFlagId", nAbnormalFlagId },
                { "?resultStatusId", nResultStatusId },
                { "?loincDescription", strLoincDescription },
                { "?panelLoincNum", strPanelLoincNumber },
                { "?panelLoincCommonName", strPanelLoincCommonName }
            };

            Client.Execute(strQuery, dictionaryParameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableLabTestsResults, nTestResultId, (int)Actions.ActionEdit);

            // Moving a row to another lab result or test can leave the target without a whole-test
            // row. Just as in Insert, a blank one is then created.
            if (!this.ExistsTestResult(nLabResultId, nTestNameId))
            {
                this.Insert(nTestNameId, 0, nPatientId, 0, "", false, "", "", "", nLabResultId, Client.JaltaLioClock.GetServerDateTime(), 0, 0, 0, 0, "", "", "", "", "", "");
            }
        }

        public void UpdateInfo(int nTestResultId, int nPatientId, bool bInRange, string strReferenceRange, string strComment)
        {
            // Changes only InRange, ReferenceRange and Comment, leaving the result values alone,
            // and records the change as an edit in the audit trail.
            string strQuery = "UPDATE TestResults SET InRange=?inrange, ReferenceRange=?referencerange, Comment=?comment WHERE TestResultId=?testresultid";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?inrange", bInRange },
                { "?referencerange", strReferenceRange },
                { "?comment", strComment },
                { "?testresultid", nTestResultId }
            };

            Client.Execute(strQuery, dictionaryParameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableLabTestsResults, nTestResultId, (int)Actions.ActionEdit);
        }

        public void UpdateComment(int nTestResultId, string strComment)
        {
            // Unlike UpdateInfo, this writes no audit trail entry and takes no patient id.
            string strQuery = "UPDATE TestResults SET Comment=?comment WHERE TestResultId=?testresultid";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?comment", strComment },
                { "?testresultid", nTestResultId }
            };

            Client.Execute(strQuery, dictionaryParameters);

        }

        public void UpdateSetId(int labResultId, int firstId, int lastId)
        {
            // Attaches rows not yet tied to a lab result (LabResultId 0) whose ids fall in the
            // inclusive range firstId to lastId. For example, firstId 100 and lastId 104 covers
            // ids 100 through 104; rows in that range that already belong to a lab result are left
            // unchanged.
            string strQuery = "UPDATE TestResults SET LabResultId = ?labResultId WHERE LabResultId = 0 AND TestResultId BETWEEN ?firstId AND ?lastId";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?labResultId", labResultId },
                { "?firstId", firstId },
                { "?lastId", lastId }
            };

            Client.Execute(strQuery, dictionaryParameters);
        }

        public void Delete(int nPatientId, int nTestResultId)
        {
            // The row is kept and DeletedUserId is set to the logged-in user's id; reads that
            // filter on DeletedUserId = 0 then hide it.
            string strQuery = "UPDATE TestResults SET DeletedUserId = ?deleteduserid WHERE TestResultId = ?testresultid";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?testresultid", nTestResultId },
                { "?deleteduserid", Client.LoggedUserId }
            };

            Client.Execute(strQuery, dictionaryParameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableLabTestsResults, nTestResultId, (int)Actions.ActionDelete);

        }
    }

    /// <summary>
    /// Holds one token and expiry date per third party, keyed by the ThirdParties value cast to
    /// int.
    /// </summary>
    public class ThirdPartyTokens : DataAccessObject
    {
        public DataRow GetByThirdParty(ThirdParties thirdParties)
        {
            // The {PracticesPrefix} token in the table name is passed to Client as written, inside
            // the query text.
            string strQuery = "SELECT * FROM {PracticesPrefix}thirdpartytokens WHERE ThirdPartyId = ?ThirdPartyId";
            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                {"?ThirdPartyId", (int)thirdParties },
            };

            return Client.GetDataRow(strQuery, dictionaryParameters);
        }

        public void Update(ThirdParties thirdParties, string strToken, DateTime dtExpirationDate)
        {
            // Only changes a row that already exists for the third party; if there is none,
            // nothing is written.
            string strQuery = "UPDATE {PracticesPrefix}thirdpartytokens SET Token = ?Token, ExpirationDate = ?ExpirationDate WHERE ThirdPartyId = ?ThirdPartyId";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                {"?Token", strToken },
                {"?ExpirationDate", dtExpirationDate },
                {"?ThirdPartyId", (int)thirdParties },
            };


            Client.Execute(strQuery, dictionaryParameters);
        }
    }
}
