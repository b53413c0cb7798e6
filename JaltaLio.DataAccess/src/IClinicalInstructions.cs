/*
 * Declares the data-access contract for a patient's clinical instruction texts: a list-view
 * DataSet, a DataRow by id, and insert, update and delete.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalInstructions : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int Id);
        [TracingParameterSet(TracingParameter.CurrentClinicalInstructionId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        int Insert(int PatientId, System.DateTime Date, string ClinicalInstruccion);
        /// <summary>
        /// Update and Delete take Id alone, so only Insert's tracing attribute replaces the patient
        /// id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalInstructionId, "Id")]
        void Update(int Id, System.DateTime Date, string ClinicalInstruccion);
        [TracingParameterReplace(TracingParameter.CurrentClinicalInstructionId, "Id")]
        void Delete(int Id);        
    }
}
