/*
 * Defines the data-access contract for a patient's clinical care plans: list and single-row reads,
 * an Insert that returns an int id, and Update and Delete keyed by that id.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalCarePlans : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int Id);

        [TracingParameterSet(TracingParameter.CurrentClinicalCarePlanId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        int Insert(int PatientId, DateTime Date, string Goal, string Instruccions, string SNOMEDCode);

        /// <summary>
        /// Keyed by the id that Insert returned. It takes no patient id, so this call does not
        /// change the plan's patient.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalCarePlanId, "Id")]
        void Update(int Id, DateTime Date, string Goal, string Instruccions, string SNOMED);

        [TracingParameterReplace(TracingParameter.CurrentClinicalCarePlanId, "Id")]
        void Delete(int Id);
    }
}
