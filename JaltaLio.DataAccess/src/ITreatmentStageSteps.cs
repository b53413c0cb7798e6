/*
 * Declares stage-step links with a type and an order number; Update changes only the order number.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITreatmentStageSteps : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nTreatmentStageId, int nTreatmentStepID, int nType, int nOrderNum);
        void Update(int nTreatmentStageStepId, int nOrderNum);
        void Delete(int nTreatmentStageStepId);
    }
}
