/*
 * Declares plan-step links with an order number; Update changes only the order number of one link.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITreatmentPlanSteps : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nTreatmentPlanID, int nTreatmentStepID, int nOrderNum);
        void Update(int nTreatmentPlanStepId, int nOrderNum);
        void Delete(int nTreatmentPlanStepId);
    }
}
