/*
 * Declares plan-stage links with an order number; Update takes a whole DataTable rather than a
 * single id.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITreatmentPlanStages : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nTreatmentPlanID, int nTreatmentStageID, int nOrderNum);
        void Update(DataTable dtTreatmentPlanStages);
        void Delete(int nTreatmentPlanStageID);
    }
}
