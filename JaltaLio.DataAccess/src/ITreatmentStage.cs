/*
 * Declares insert and update of treatment stages, both taking the same label, name, plan status
 * change, cancel type and three flags, with Update adding the stage id first.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITreatmentStage : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, string strName, int nChangePlanStatus, int nPlanCancelType, bool bDisabled, bool bMarkAsSkipped, bool bInquiry);
        void Update(int nTreatmentStageId, string strLabel, string strName, int nChangePlanStatus, int nPlanCancelType, bool bDisabled, bool bMarkAsSkipped, bool bInquiry);
     }
}
