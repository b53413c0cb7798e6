/*
 * Purpose of an SMS message; None at 0 is the unset default.
 */
namespace JaltaLio.DataAccess
{
    public enum SmsMessagesPurpose
    {
        None = 0,
        Correspondence = 1,
        Marketing = 2
    }
}
