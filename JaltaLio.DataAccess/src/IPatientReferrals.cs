/*
 * Declares the data access for patient referrals: a list-view read by patient, and an Insert
 * taking the referred patient, the patient and a treatment plan id.
 */
using JaltaLio.Tracing;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientReferrals : IDataAccessObject
    //! \endcond
    {

        DataSet GetByPatientForListView(int nPatientId);

        /// <summary>
        /// Tracing names nPatientId and nPatientTreatmentPlanId, but not nPatientReferredId.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientReferralId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
        int Insert(int nPatientReferredId, int nPatientId, int nPatientTreatmentPlanId);
    }
}
