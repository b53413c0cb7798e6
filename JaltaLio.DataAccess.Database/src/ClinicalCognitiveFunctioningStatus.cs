/*
 * Stores and reads cognitive functioning status records for patients, using parameterized SQL sent
 * through the inherited Client. Reads by patient hide soft-deleted rows. GetById does not. Delete
 * only flags a row and stamps who deleted it and when, so records are never physically removed
 * here.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Clinical : Cognitive Functioning Status
    /// </summary>
    public class ClinicalCognitiveFunctioningStatus : DataAccessObject, IClinicalCognitiveFunctioningStatus
    {
        /// <summary>
        /// Builds display-ready columns. The date becomes mm/dd/yyyy text, and when NoImpairment is
        /// set it shows 'Yes' and blanks all six domain columns. Example: NoImpairment=1 with
        /// Seeing='Mild' gives NoImpairment 'Yes' and Seeing ''. With NoImpairment=0, NoImpairment
        /// is '' and Seeing shows 'Mild'. Sorting by calendar day, then Id descending, puts the
        /// highest Id first among same-day entries.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var strQuery =  @"SELECT Id,
                                 DATE_FORMAT(Date,'%m/%d/%Y') as Date,
                                 IF(NoImpairment=0, '', 'Yes') as NoImpairment,
                                 IF(NoImpairment=0, Seeing, '') as Seeing,
                                 IF(NoImpairment=0, Hearing, '') as Hearing,
                                 IF(NoImpairment=0, Walking, '') as Walking,
                                 IF(NoImpairment=0, Remembering, '') as Remembering,
                                 IF(NoImpairment=0, SelfCare, '') as SelfCare,
                                 IF(NoImpairment=0, Communicating, '') as Communicating
                            FROM clinicalcognitivefunctioningstatus
                            WHERE Deleted = 0
                            AND PatientId=?patientid
                            ORDER BY DATE(Date) DESC, Id DESC;";

            var parameters = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// Returns raw columns, sorted by the full Date value only, so rows with equal Date values
        /// have no fixed order.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            var strQuery = "SELECT * FROM clinicalcognitivefunctioningstatus WHERE Deleted = 0 AND PatientId=?patientid ORDER BY Date Desc";
            var parameters = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// There is no Deleted filter, so a soft-deleted record is still returned by its Id.
        /// </summary>
        public DataRow GetById(int Id)
        {
            var strQuery = "SELECT * FROM clinicalcognitivefunctioningstatus WHERE Id=?id";
            var parameters = new Dictionary<string, object> { { "?id", Id } };
            return Client.GetDataRow(strQuery, parameters);
        }

        /// <summary>
        /// The caller supplies every domain value, even when NoImpairment is true. The list view
        /// hides them in that case but they are still stored.
        /// </summary>
        public int Insert(int PatientId, DateTime Date, bool NoImpairment, string Seeing, string Hearing, string Walking, string Remembering, string SelfCare, string Communicating)
        {
            var strQuery = "INSERT INTO clinicalcognitivefunctioningstatus (PatientId, Date, NoImpairment, Seeing, Hearing, Walking, Remembering, SelfCare, Communicating) VALUES (?PatientId, ?Date, ?NoImpairment, ?Seeing, ?Hearing, ?Walking, ?Remembering, ?SelfCare, ?Communicating)";
            var parameters = new Dictionary<string, object> { { "?PatientId", PatientId }, { "?Date", Date }, { "?NoImpairment", NoImpairment }, { "?Seeing", Seeing }, { "?Hearing", Hearing }, { "?Walking", Walking }, { "?Remembering", Remembering }, { "?SelfCare", SelfCare }, { "?Communicating", Communicating } };
            return Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Matches on Id alone, so it can also change a soft-deleted row. PatientId and the
        /// deletion columns are left unchanged.
        /// </summary>
        public void Update(int Id, DateTime Date, bool NoImpairment, string Seeing, string Hearing, string Walking, string Remembering, string SelfCare, string Communicating)
        {
            var strQuery = "UPDATE clinicalcognitivefunctioningstatus SET Date = ?Date, NoImpairment = ?NoImpairment, Seeing = ?Seeing, Hearing = ?Hearing, Walking = ?Walking, Remembering = ?Remembering, SelfCare = ?SelfCare, Communicating = ?Communicating WHERE Id=?Id";
            var parameters = new Dictionary<string, object> { { "?Id", Id }, { "?Date", Date }, { "?NoImpairment", NoImpairment }, { "?Seeing", Seeing }, { "?Hearing", Hearing }, { "?Walking", Walking }, { "?Remembering", Remembering }, { "?SelfCare", SelfCare }, { "?Communicating", Communicating } };
            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Soft delete: the row stays in the table with the logged user and the database server's
        /// current time recorded. The patient queries then skip it, while GetById still finds it.
        /// </summary>
        public void Delete(int Id)
        {
            var strQuery = "UPDATE clinicalcognitivefunctioningstatus SET Deleted = ?Deleted, DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE Id=?Id";
            var parameters = new Dictionary<string, object> { { "?Id", Id }, { "?Deleted", true }, { "?DeletedUserId", Client.LoggedUserId } };
            Client.Execute(strQuery, parameters);
        }

    }
}
