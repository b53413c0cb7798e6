/*
 * Defines the data access for a compliance dashboard whose reads and updates are scoped by
 * providers and service facilities. These are passed as strings to Get and Update and as integer
 * lists to GetCoreObjectivesRows. GetPatientListRuleForDate also takes a rule id, a rule name and
 * a DataTable of rule details, and its bDateRange flag comes just before the start and end dates.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IComplianceDashboard : IDataAccessObject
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

        DataSet GetPatientListRuleForDate
        (
            bool bDateRange,
            DateTime dtStart,
            DateTime dtEnd,
            string strMainProvidersId,
            string strMainFacilitiesId,
            int nPatientListRuleId,
            string strRuleName,
            DataTable dataTablePatientListRuleDetails
        );

        void Update
        (
            int nItem,
            bool bAttest,
            bool bEnable,
            string strProvidersIds,
            string strServiceFacilitiesIds
        );
    }
}
