/*
 * Defines the data-access contract for pending diagnostic tests on a patient, each with a date, a
 * LOINC code and a description. Insert returns the id that Update and Delete use.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalDiagTestsPending : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int Id);

        [TracingParameterSet(TracingParameter.CurrentClinicalDiagTestsPendingId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        int Insert(int PatientId, DateTime Date, string Loinc, string Description);

        /// <summary>
        /// Keyed by the record id alone; the patient given to Insert is not passed again.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDiagTestsPendingId, "Id")]
        void Update(int Id, DateTime Date, string Loinc, string Description);

        [TracingParameterReplace(TracingParameter.CurrentClinicalDiagTestsPendingId, "Id")]
        void Delete(int Id);
    }
}
