/*
 * Defines the data-access contract that links providers to a patient's clinical care team. Insert
 * pairs a patient with a provider id and returns an id, which Update and Delete use.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalCareTeam : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int Id);

        [TracingParameterSet(TracingParameter.CurrentClinicalCareTeamId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        int Insert(int PatientId, int ProviderId);

        /// <summary>
        /// Only the provider can be passed here; the patient given to Insert is not a parameter.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalCareTeamId, "Id")]
        void Update(int Id, int ProviderId);

        [TracingParameterReplace(TracingParameter.CurrentClinicalCareTeamId, "Id")]
        void Delete(int Id);
    }
}
