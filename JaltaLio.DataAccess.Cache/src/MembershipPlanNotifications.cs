/*
 * Lists the notifications of one membership plan from the cached rows, sorted ascending by
 * OrderNum, with all columns kept, as a DataSet.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class MembershipPlanNotifications
    {
        public static DataSet GetForListViewByMembershipPlan(this IMembershipPlanNotifications obj, int nMembershipPlanId)
        {
            return (from rowData in obj.GetCacheDataRows()
                    where Convert.ToInt32(rowData["MembershipPlanId"]) == nMembershipPlanId
                    orderby Convert.ToInt32(rowData["OrderNum"])
                    select rowData).ToDataSet();
        }
    }
}
