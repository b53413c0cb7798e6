/*
 * Defines the data-access contract for a patient's cognitive and functioning status entries. Each
 * entry holds a date, a no-impairment flag and six text fields; Insert creates it and returns an
 * id, which Update and Delete use.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalCognitiveFunctioningStatus : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int Id);

        [TracingParameterSet(TracingParameter.CurrentClinicalCognitiveFunctioningStatusId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        int Insert(int PatientId, DateTime Date, bool NoImpairment, string Seeing, string Hearing, string Walking, string Remembering, string SelfCare, string Communicating);

        /// <summary>
        /// Replaces every field by id. The six strings come in the same order as in Insert, so
        /// positional calls must keep that order.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalCognitiveFunctioningStatusId, "Id")]
        void Update(int Id, DateTime Date, bool NoImpairment, string Seeing, string Hearing, string Walking, string Remembering, string SelfCare, string Communicating);

        [TracingParameterReplace(TracingParameter.CurrentClinicalCognitiveFunctioningStatusId, "Id")]
        void Delete(int Id);
    }
}
