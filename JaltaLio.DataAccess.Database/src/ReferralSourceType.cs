/*
 * Integer-coded referral source options; FreeText, value zero, is the enum's default.
 */
namespace JaltaLio.DataAccess.Database
{
    public enum ReferralSourceType : int
    {
        FreeText = 0,
        Patient = 1,
        OtherProvider = 2,
        Insurance = 3,
        ItemListOrFreeText = 4,
        ItemListOnly = 5,
    }
}
