/*
 * Declares the data-access contract for membership plans, which also implements
 * IDataAccessCacheObject. Insert and Update take the same plan fields in the same order, and
 * Update adds the plan id first. Both also take a DataTable of notifications.
 */
namespace JaltaLio.DataAccess
{
    public interface IMembershipPlans : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strName, string strCode, double dblAnnualCost, bool bAddSalesPackagesMonthly, double dblMonthlyCost, bool bCreateMonthlyInvoice, double dMonthlyAwardPoints, string strNotes, bool bTax1, bool bTax2, bool bDisabled, System.Data.DataTable dtNotifications);
        void Update(int nMembershipPlanId, string strName, string strCode, double dblAnnualCost, bool bAddSalesPackagesMonthly, double dblMonthlyCost, bool bCreateMonthlyInvoice, double dMonthlyAwardPoints, string strNotes, bool bTax1, bool bTax2, bool bDisabled, System.Data.DataTable dtNotifications);
    }
}
