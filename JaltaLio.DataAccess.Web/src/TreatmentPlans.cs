/*
 * Reads and writes treatment plan definitions through the TreatmentPlans resource. Get fetches the
 * full set by name. Insert creates a plan from a name and a disabled flag alone, Update sends all
 * of a plan's defaults and required flags, and CopyTreatmentPlanToAnotherPractices posts a plan id
 * with a list of user names. Insert and Update clear the CacheClient entry named "TreatmentPlans"
 * after their write, but the copy call does not.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.Web.ITreatmentPlans" />
    public class TreatmentPlans : DataAccessObject, ITreatmentPlans
    {
        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet Get()
        {
            return Client.GetDataSetByName("TreatmentPlans");
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="bDisabled"></param>
        /// <returns></returns>
        public new int Insert(string strName, bool bDisabled)
        {
            // Insert sends only strName and bDisabled. Update is the only method here that sends
            // the description, default ids and required flags.
            var parameters = new Dictionary<string, object> {
                { "strName", strName },
                { "bDisabled", bDisabled }

            };
            var retVal = Client.Execute<int>("TreatmentPlans", "POST", parameters);
            // The int from Execute<int> is held in retVal so the cache can be cleared before it is
            // returned. The ?. skips clearing when no CacheClient is set.
            Client.CacheClient?.ClearCache("TreatmentPlans");
            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTreatmentPlanId"></param>
        /// <param name="strName"></param>
        /// <param name="strDescription"></param>
        /// <param name="nDefaultProviderId"></param>
        /// <param name="nDefaultAnesthId"></param>
        /// <param name="nDefaultNurseId"></param>
        /// <param name="nDefaultCoordinatorId"></param>
        /// <param name="nDefaultFacilityId"></param>
        /// <param name="nDefaultProcFacilityId"></param>
        /// <param name="nDefaultRecoveryFacilityId"></param>
        /// <param name="nStarterTreatmentStageId"></param>
        /// <param name="bDisabled"></param>
        /// <param name="bIsProviderRequired"></param>
        /// <param name="bIsAnesthRequired"></param>
        /// <param name="bIsNurseRequired"></param>
        /// <param name="bIsCoordinatorRequired"></param>
        /// <param name="bIsFacilityRequired"></param>
        public new void Update(int nTreatmentPlanId, string strName, string strDescription, int nDefaultProviderId, int nDefaultAnesthId, int nDefaultNurseId,
            int nDefaultCoordinatorId, int nDefaultFacilityId, int nDefaultProcFacilityId, int nDefaultRecoveryFacilityId, int nStarterTreatmentStageId,
            bool bDisabled, bool bIsProviderRequired, bool bIsAnesthRequired, bool bIsNurseRequired, bool bIsCoordinatorRequired, bool bIsFacilityRequired,
            bool bIsProcFacilityRequired, bool bIsRecoveryFacilityRequired)
        {
            // All nineteen arguments go out on every call, eleven ids or strings and eight flags.
            // A caller changing one field must therefore pass the current values for all the rest.
            var parameters = new Dictionary<string, object> {
                { "nTreatmentPlanId", nTreatmentPlanId },
                { "strName", strName },
                { "strDescription", strDescription },
                { "nDefaultProviderId", nDefaultProviderId },
                { "nDefaultAnesthId", nDefaultAnesthId },
                { "nDefaultNurseId", nDefaultNurseId },
                { "nDefaultCoordinatorId", nDefaultCoordinatorId },
                { "nDefaultFacilityId", nDefaultFacilityId },
                { "nDefaultProcFacilityId", nDefaultProcFacilityId },
                { "nDefaultRecoveryFacilityId", nDefaultRecoveryFacilityId },
                { "nStarterTreatmentStageId", nStarterTreatmentStageId },
                { "bDisabled", bDisabled },
                { "bIsProviderRequired", bIsProviderRequired },
                { "bIsAnesthRequired", bIsAnesthRequired },
                { "bIsNurseRequired", bIsNurseRequired },
                { "bIsCoordinatorRequired", bIsCoordinatorRequired },
                { "bIsFacilityRequired", bIsFacilityRequired },
                { "bIsProcFacilityRequired", bIsProcFacilityRequired },
                { "bIsRecoveryFacilityRequired", bIsRecoveryFacilityRequired }
            };
            Client.Execute("TreatmentPlans", "PUT", parameters);

            // An exception from Execute leaves the method before this line, so a failed PUT clears
            // nothing.
            Client.CacheClient?.ClearCache("TreatmentPlans");
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTreatmentPlanId"></param>
        /// <param name="lstMembershipUserNames"></param>
        public new void CopyTreatmentPlanToAnotherPractices(int nTreatmentPlanId, List<string> lstMembershipUserNames)
        {
            // The user-name list goes into the dictionary as a List<string> object alongside the
            // plan id; turning it into request data is up to Client.
            var parameters = new Dictionary<string, object>{
               { "nTreatmentPlanId", nTreatmentPlanId },
               { "lstMembershipUserNames", lstMembershipUserNames }
            };

            // POST goes to a sub-path, not the bare path Insert uses. No cache is cleared
            // afterwards, so a copy leaves the "TreatmentPlans" entry untouched.
            Client.Execute("TreatmentPlans/CopyTreatmentPlanToAnotherPractices", "POST", parameters);
        }

    }

}
