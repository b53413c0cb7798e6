/*
 * Payment platforms a merchant mapping can name; None at 0 is the unset default.
 */
namespace JaltaLio.DataAccess
{
    public enum MerchantsMappingPlatform
    {
        None = 0,
        Payrix = 1,
        CareCredit = 2,
        Cherry = 3,
        Walnut = 4,
        CardConnect = 5,
        PayeezyDevelopers = 6
    }
}
