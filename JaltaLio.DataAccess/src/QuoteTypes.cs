/*
 * None is -1, leaving 0 to ImmediateSale; values 3 to 5 are undefined.
 */
namespace JaltaLio.DataAccess
{
    public enum QuoteTypes
    {
        None = -1,
        ImmediateSale = 0,
        PrepaidPackages = 1,
        Surgery = 2,
        Membership = 6,
        BillInsurance = 7

    }
}
