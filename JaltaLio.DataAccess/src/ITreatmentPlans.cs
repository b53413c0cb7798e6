/*
 * Declares treatment plan insert, update and copying to other practices.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;
    using System.Collections.Generic;
    public interface ITreatmentPlans : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strName, bool bDisabled);
        /// <summary>
        /// Insert takes only a name and a disabled flag. Update also sets the description, the
        /// default staff and facility ids, the starter stage, and a required flag for each default.
        /// </summary>
        void Update(int nTreatmentPlanId, string strName, string strDescription, int nDefaultProviderId, int nDefaultAnesthId, int nDefaultNurseId,
            int nDefaultCoordinatorId, int nDefaultFacilityId, int nDefaultProcFacilityId, int nDefaultRecoveryFacilityId, int nStarterTreatmentStageId, bool bDisabled,
            bool bIsProviderRequired, bool bIsAnesthRequired, bool bIsNurseRequired, bool bIsCoordinatorRequired,
            bool bIsFacilityRequired, bool bIsProcFacilityRequired, bool bIsRecoveryFacilityRequired);
        /// <summary>
        /// The target practices are given as a list of membership user name strings.
        /// </summary>
        void CopyTreatmentPlanToAnotherPractices(int nTreatmentPlanId, List<string> lstMembershipUserNames);
    }
}
