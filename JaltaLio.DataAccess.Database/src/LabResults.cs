/*
 * Reads and writes lab result headers, both per patient and for the logged-in user's task list.
 * Each method builds one parameterised SQL statement and passes it, with a name-to-value
 * dictionary, to the shared Client. Queries return a DataSet, a single DataRow or a scalar, and
 * writes go through Client.Execute. Deletion is soft: a row keeps its data and is hidden by a
 * nonzero DeletedUserId, which the patient queries filter on. Insert, Update and Delete each add a
 * clinical audit trail entry after their statement runs.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class LabResults : DataAccessObject, ILabResults
    {
        #region Public Methods
        /// <summary>
        /// Builds the task-list view from results that have a nonempty laboratory, are not
        /// dismissed from the task list, and belong either to no user (UserId 0) or to the
        /// logged-in user. Read is exposed as Tag1 and the patient id as Tag2. Bold is the negation
        /// of Read, so an unread row comes out with Bold 1 and a read row with Bold 0.
        /// </summary>
        public DataSet GetForListView()
        {
            const string SQL = @"
                SELECT LabResults.LabResultId, CONCAT(Patients.LastName, ', ', Patients.FirstName) AS PatientName, 
                    LabResults.Received, LabResults.Collected, LabResults.OrderPhysician, LabResults.Laboratory,
                    LabResults.Read AS Tag1, LabResults.PatientId AS Tag2, NOT LabResults.Read AS Bold
                FROM LabResults
                    INNER JOIN Patients ON LabResults.PatientId = Patients.PatientId
                WHERE LabResults.Laboratory != ''        
                    AND LabResults.DeletedFromTaskList = 0 
                    AND (LabResults.UserId = 0 OR LabResults.UserId = ?UserId)
                ";
            Dictionary<string, object> parameters
                          = new() { { "?UserId", Client.LoggedUserId } };

            return Client.GetDataSet(SQL, parameters);
        }

        /// <summary>
        /// Returns one row per test result of the patient's non-deleted lab results, flattened
        /// together with the header fields. Because the joins are left joins, a lab result with no
        /// live test results still appears once, with TestResultId 0 and empty text columns. The
        /// IFNULLs turn missing lookups into empty strings. Rows are sorted by collection time,
        /// then by the test's order column, then by test id.
        /// </summary>
        public DataSet GetByPatientForUltraGrid(int nPatientId)
        {
            // DeletedFromTaskList is reported as 1 only when Read is also 1, so a row stored with
            // DeletedFromTaskList 1 and Read 0 shows 0 here.
            string SQL = @"SELECT IFNULL(TR.TestResultId, 0) AS TestResultId, LR.LabResultId, LR.Collected, LR.Requisition, IFNULL(TR.TestDate, '') AS TestDate, CONCAT(IFNULL(TR.PanelLoincNum, '') , ' ', IFNULL(TR.PanelLoincCommonName, '')) As Panel, IFNULL(TR.LoincDescription, '') As TestName, IFNULL(TR.TextResult, '') As ResultValue,
                                IFNULL(UOM.Description,'') As UnitOfMeasure, IFNULL(TR.ReferenceRange, '') AS ReferenceRange, IFNULL(RAF.Description,'') As AbnormalFlag, IFNULL(RSC.Description,'') As ResultStatusCode,
                                IFNULL(TR.Comment, '') AS Comment, `order`,IFNULL(TR.LoincNum, '') AS LoincNum, LR.Read, IF(LR.Read = 1 AND LR.DeletedFromTaskList = 1, 1, 0) AS DeletedFromTaskList,
                                TR.unit AS UnitOfMeasureText, TR.AbnormalFlagsText AS AbnormalFlagsText,LR.Laboratory as Laboratory
                            FROM LabResults LR
                            LEFT JOIN TestResults TR ON TR.LabResultId = LR.LabResultId AND TR.DeletedUserId=0
                            LEFT JOIN TestNames TN ON TR.TestNameId = TN.TestNameId
                            LEFT JOIN {SharedTablesPrefix}ListLabUnitofMeasure UOM ON TR.UnitOfMeasureId = UOM.ListLabUnitofMeasureId
                            LEFT JOIN {SharedTablesPrefix}ListLabResultAbnormalFlags RAF ON TR.AbnormalFlagId = RAF.ListLabResultAbnormalFlagsId
                            LEFT JOIN {SharedTablesPrefix}ListLabResultStatusCodes RSC ON TR.ResultStatusId = RSC.ListLabResultStatusCodesiD
                            WHERE LR.PatientId=?patientid AND LR.DeletedUserId=0
                            ORDER BY LR.Collected, TR.`Order`, TR.TestResultId";

            Dictionary<string, object> parameters
                = new() { { "?patientid", nPatientId } };

            return Client.GetDataSet(SQL, parameters);
        }

        /// <summary>
        /// Returns every column of the patient's non-deleted lab results, oldest Received first;
        /// LabResultId breaks ties between equal Received times.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            const string SQL = @"SELECT * FROM LabResults WHERE LabResults.PatientId=?patientid AND LabResults.DeletedUserId=0 ORDER BY Received, labresults.labresultid";

            Dictionary<string, object> parameters
                = new() { { "?patientid", nPatientId } };

            return Client.GetDataSet(SQL, parameters);
        }

        /// <summary>
        /// Lists the patient's individual test results with their test name and sub-test LOINC
        /// code. Sub-tests flagged Disabled are dropped. A test result with no sub-test row counts
        /// as enabled, because IFNULL maps its NULL Disabled to 0.
        /// </summary>
        public DataSet GetTestResultByPatientId(int nPatientId)
        {
            const string SQL = @"SELECT testresults.testresultid,
                                testnames.testname, 
                                subtestnames.Loinc, 
                                testresults.textresult, 
                                LabResults.reported,
                                testresults.LoincDescription
                        FROM LabResults
                            LEFT JOIN testresults ON(labresults.labresultid = testresults.labresultid)
                            LEFT JOIN testnames ON testnames.testnameid = testresults.testnameid
                            LEFT JOIN subtestnames ON(testresults.subtestnameid = subtestnames.subtestnameid)
                        WHERE LabResults.patientid = ?PatientId
                            AND LabResults.DeletedUserId = 0 
                            AND testresults.DeletedUserId = 0
                            AND IFNULL(subtestnames.Disabled,0) = 0";

            Dictionary<string, object> parameters
                = new() { { "?PatientId", nPatientId } };

            return Client.GetDataSet(SQL, parameters);
        }

        /// <summary>
        /// Fetches one lab result by id with no DeletedUserId filter, so a soft-deleted row is
        /// returned as well.
        /// </summary>
        public DataRow GetById(int nLabResultId)
        {
            const string SQL = @"SELECT * FROM Labresults WHERE LabResultId = ?LabResultId";

            Dictionary<string, object> parameters
                = new() { { "?LabResultId", nLabResultId } };

            return Client.GetDataRow(SQL, parameters);
        }

        /// <summary>
        /// Matches on requisition alone, across every patient and including soft-deleted rows, with
        /// the most recently received first.
        /// </summary>
        public int GetByRequisition(string strRequisition)
        {
            const string SQL = @"SELECT * FROM Labresults WHERE Requisition = ?Requisition ORDER BY received desc";

            Dictionary<string, object> parameters
                = new() { { "?Requisition", strRequisition } };

            return Convert.ToInt32(Client.GetValue<int>(SQL, parameters));
        }

        public int GetCount()
        {
            // Uses the same join and WHERE clause as GetForListView, so the count equals that
            // method's row count for the same user; change both queries together.
            const string SQL = @"
                SELECT COUNT(*)
                FROM LabResults
                    INNER JOIN Patients ON LabResults.PatientId = Patients.PatientId
                WHERE LabResults.Laboratory != ''        
                    AND LabResults.DeletedFromTaskList = 0 
                    AND (LabResults.UserId = 0 OR LabResults.UserId = ?UserId)
                ";

            Dictionary<string, object> parameters
                          = new() { { "?UserId", Client.LoggedUserId } };

            return Convert.ToInt32(Client.GetValue<int>(SQL, parameters));
        }

        /// <summary>
        /// Finds the live lab result that carries the given Guid for this patient. The Guid is
        /// written separately by UpdateGuid, not by Insert.
        /// </summary>
        public int GetByPatientIdAndGuid(int nPatientId, string strGuid)
        {
            const string SQL = @"SELECT labresultid FROM Labresults WHERE PatientId = ?patientid AND Guid = ?guid AND DeletedUserId = 0";

            Dictionary<string, object> parameters
                = new() { { "?patientid", nPatientId }, { "?guid", strGuid } };

            return Convert.ToInt32(Client.GetValue<int>(SQL, parameters));
        }

        /// <summary>
        /// Identifies a lab result by patient, requisition and exact collection time together,
        /// ignoring soft-deleted rows. The same requisition collected at two different times
        /// therefore yields two distinct results.
        /// </summary>
        public int GetIdByPatientIdAndRequisition(int nPatientId, string strRequisition, DateTime dtCollected)
        {
            const string SQL = @"SELECT LabResultId FROM LabResults WHERE PatientId = ?patientid AND Requisition = ?requisition AND Collected=?collected AND DeletedUserId = 0";

            Dictionary<string, object> parameters
                = new() { { "?patientid", nPatientId }, { "?requisition", strRequisition }, { "?collected", dtCollected } };

            return Convert.ToInt32(Client.GetValue<int>(SQL, parameters));
        }

        /// <summary>
        /// Creates a lab result and returns the id that Client.Execute reports, then logs it in the
        /// clinical audit trail without an explicit action argument. iRead and iDeletedFromTaskList
        /// set the initial task-list state; passing 0 and 0 leaves the result unread and on the
        /// task list.
        /// </summary>
        public int Insert(int nPatientId, string strSpecimen, string strRequisition, DateTime dtCollected, DateTime dtReceived, DateTime dtReported, string strOrderPhysician, string strLaboratory, int nLaboratoryId, int nPlaceofServiceId, int nSpecimenTypeId, int nSpecimenRejectionReasonId, int nSpecimenConditionId, int nOrderPhysicianId, string strNotes, int iRead, int iDeletedFromTaskList)
        {
            // Read is backquoted because READ is a reserved word in MySQL; written as
            // LabResults.Read elsewhere, it is qualified instead.
            const string SQL = @"INSERT INTO LabResults (PatientId, Specimen, Requisition, Collected, Received, Reported, OrderPhysician, Laboratory, LaboratoryId, LaboratoryPlaceOfServiceId, SpecimenTypeId, SpecimenRejectionReasonId, SpecimenConditionId, OrderPhysicianId, Notes, DeletedFromTaskList, `Read`) VALUES (?patientid,?specimen,?requisition,?collected,?received,?reported,?orderphysician,?laboratory, ?LaboratoryId, ?LaboratoryPlaceOfServiceId, ?SpecimenTypeId, ?SpecimenRejectionReasonId, ?SpecimenConditionId, ?OrderPhysicianId, ?Notes, ?DeletedFromTaskList, ?Read)";

            Dictionary<string, object> parameters
                = new() { { "?patientid", nPatientId }, { "?specimen", strSpecimen }, { "?requisition", strRequisition }, { "?collected", dtCollected }, { "?received", dtReceived }, { "?reported", dtReported }, { "?orderphysician", strOrderPhysician }, { "?laboratory", strLaboratory }, { "?LaboratoryId", nLaboratoryId }, { "?LaboratoryPlaceOfServiceId", nPlaceofServiceId }, { "?SpecimenTypeId", nSpecimenTypeId }, { "?SpecimenRejectionReasonId", nSpecimenRejectionReasonId }, { "?SpecimenConditionId", nSpecimenConditionId }, { "?OrderPhysicianId", nOrderPhysicianId }, { "?Notes", strNotes }, { "?DeletedFromTaskList", iDeletedFromTaskList }, { "?Read", iRead } };

            int iLabResultId = Client.Execute(SQL, parameters);

            // The audit entry needs the new id, so it must come after Execute returns.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableLabsResults, iLabResultId);

            return iLabResultId;
        }

        /// <summary>
        /// Overwrites every header field but leaves Read, DeletedFromTaskList, Guid and PatientId
        /// untouched. nPatientId is used only for the audit entry, which is tagged as an edit.
        /// </summary>
        public void Update(int nLabResultId, int nPatientId, string strSpecimen, string strRequisition, DateTime dtCollected, DateTime dtReceived, DateTime dtReported, string strOrderPhysician, string strLaboratory, int nLaboratoryId, int nPlaceofServiceId, int nSpecimenTypeId, int nSpecimenRejectionReasonId, int nSpecimenConditionId, int nOrderPhysicianId, string strNotes)
        {
            const string SQL = @"UPDATE LabResults SET Specimen=?specimen, Requisition=?requisition, Collected=?collected, Received=?received, Reported=?reported, OrderPhysician=?orderphysician, Laboratory=?laboratory, LaboratoryId = ?LaboratoryId, LaboratoryPlaceOfServiceId = ?LaboratoryPlaceOfServiceId, SpecimenTypeId = ?SpecimenTypeId, SpecimenRejectionReasonId = ?SpecimenRejectionReasonId, SpecimenConditionId = ?SpecimenConditionId, OrderPhysicianId = ?OrderPhysicianId, Notes = ?Notes  WHERE LabResultId=?labresultid";

            Dictionary<string, object> parameters
                = new() { { "?specimen", strSpecimen }, { "?requisition", strRequisition }, { "?collected", dtCollected }, { "?received", dtReceived }, { "?reported", dtReported }, { "?orderphysician", strOrderPhysician }, { "?laboratory", strLaboratory }, { "?labresultid", nLabResultId }, { "?LaboratoryId", nLaboratoryId }, { "?LaboratoryPlaceOfServiceId", nPlaceofServiceId }, { "?SpecimenTypeId", nSpecimenTypeId }, { "?SpecimenRejectionReasonId", nSpecimenRejectionReasonId }, { "?SpecimenConditionId", nSpecimenConditionId }, { "?OrderPhysicianId", nOrderPhysicianId }, { "?Notes", strNotes } };

            Client.Execute(SQL, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableLabsResults, nLabResultId, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Stamps a Guid on an existing row so that GetByPatientIdAndGuid can find it later; no
        /// audit entry is written.
        /// </summary>
        public void UpdateGuid(int nLabResultId, string strGuid)
        {
            const string SQL = @"UPDATE LabResults SET Guid = ?guid WHERE labresultid=?nLabResultId";

            Dictionary<string, object> parameters
                = new() { { "?nLabResultId", nLabResultId }, { "?guid", strGuid } };

            Client.Execute(SQL, parameters);
        }

        /// <summary>
        /// Marks the result as read, which clears Bold in GetForListView but keeps the row on the
        /// task list.
        /// </summary>
        public void UpdateAsViewed(int nLabResultId)
        {
            const string SQL = @"UPDATE LabResults SET LabResults.Read = 1 WHERE LabResultId = ?LabResultId";

            Dictionary<string, object> parameters
                = new() { { "?LabResultId", nLabResultId } };

            Client.Execute(SQL, parameters);
        }

        /// <summary>
        /// Sets both Read and DeletedFromTaskList, which removes the row from GetForListView and
        /// GetCount. GetByPatientForUltraGrid then reports DeletedFromTaskList as 1, because both
        /// flags are set.
        /// </summary>
        public void DeletedFromTaskList(int nLabResultId)
        {
            const string SQL = @"UPDATE LabResults SET LabResults.Read = 1, LabResults.DeletedFromTaskList = 1 WHERE LabResults.LabResultId = ?LabResultId";

            Dictionary<string, object> parameters
                = new() { { "?LabResultId", nLabResultId } };

            Client.Execute(SQL, parameters);
        }

        /// <summary>
        /// Soft-deletes the row by storing the logged-in user's id in DeletedUserId and logs the
        /// change as a delete. The row stays in the table and drops out of every query that filters
        /// on DeletedUserId=0. GetById and GetForListView do not check DeletedUserId.
        /// </summary>
        public void Delete(int nLabResultId, int nPatientId)
        {
            const string SQL = @"UPDATE LabResults SET DeletedUserId=?userid WHERE LabResultId=?labresultid";

            Dictionary<string, object> parameters
                = new() { { "?userid", Client.LoggedUserId }, { "?labresultid", nLabResultId } };

            Client.Execute(SQL, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableLabsResults, nLabResultId, (int)Actions.ActionDelete);
        }
        #endregion
    }
}
