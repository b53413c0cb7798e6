/*
 * System list group ids; values 3 to 7 are not defined here.
 */
namespace JaltaLio.DataAccess
{
    public enum SystemListGroup
    {
        ProductType = 1,
        ChargeItemType = 2,
        CommissionSource = 8,
        CommissionType = 9,
        CommunicationType = 10
    }
}
