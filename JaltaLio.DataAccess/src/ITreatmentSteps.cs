/*
 * Declares insert and update of treatment steps.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface ITreatmentSteps : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strStepName, string strDisplayName, int nStepType, int nObjectId, int nObjectId2, int nDaysAfter, int nDaysRelation, bool bDisabled,
            int nAssignedToId, int nTreatmentStageId, int nStepCategory, bool bAutomaticallyPerform, string strMessage, bool bSkipManualStep, int nSkipManualStepAfterValue);

        /// <summary>
        /// Update's parameters repeat Insert's fifteen in the same order, after the step id.
        /// nObjectId and nObjectId2 are both plain ints, so a call that swaps them compiles.
        /// </summary>
        void Update(int nTreatmentStepId, string strStepName, string strDisplayName, int nStepType, int nObjectId, int nObjectId2, int nDaysAfter, int nDaysRelation, bool bDisabled,
            int nAssignedToId, int nTreatmentStageId, int nStepCategory, bool bAutomaticallyPerform, string strMessage, bool bSkipManualStep, int nSkipManualStepAfterValue);
    }
}
