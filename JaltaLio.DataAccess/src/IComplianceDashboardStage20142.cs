/*
 * Repeats the Get, GetCoreObjectivesRows and bExclusion-bearing Update of the other stage
 * interfaces. It adds ExistsItem and Insert, which take the same item, provider and facility
 * arguments.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IComplianceDashboardStage20142 : IDataAccessObject
    {
        DataSet Get(string strProvidersIds, string strServiceFacilitiesIds);

        DataSet GetCoreObjectivesRows
        (
            DateTime dtStart,
            DateTime dtEnd,
            List<int> nProviderIds,
            List<int> nFacilityIds,
            bool bGenerateCompliance,
            bool bHasPrescribersAdvancedRole
        );

        void Update
        (
            int nItem,
            bool bAttest,
            bool bEnable,
            bool bExclusion,
            string strProvidersIds,
            string strServiceFacilitiesIds
        );
        /// <summary>
        /// Takes the same key arguments as Update and Insert, so a caller can check whether an item
        /// exists before choosing between the two.
        /// </summary>
        bool ExistsItem(int nItem, string strProvidersIds, string strServiceFacilitiesIds);
        int Insert(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds);
    }
}
