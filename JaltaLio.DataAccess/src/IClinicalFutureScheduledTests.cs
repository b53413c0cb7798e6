/*
 * Declares the data-access contract for tests scheduled in a patient's future, read as a list-view
 * DataSet or a single DataRow and written by insert, update and delete.
 */
using System;
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalFutureScheduledTests : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(Int32 Id);
        [TracingParameterSet(TracingParameter.CurrentClinicalFutureScheduledTestId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        Int32 Insert(Int32 PatientId, System.DateTime Date, string TestName, string Snomed, string Loinc, string Cpt);
        /// <summary>
        /// Update and Delete are keyed by Id alone. Date, TestName, Snomed, Loinc and Cpt keep
        /// Insert's order, and the four adjacent strings still compile if swapped.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalFutureScheduledTestId, "Id")]
        void Update(Int32 Id, System.DateTime Date, string TestName, string Snomed, string Loinc, string Cpt);
        [TracingParameterReplace(TracingParameter.CurrentClinicalFutureScheduledTestId, "Id")]
        void Delete(Int32 Id);
    }
}
