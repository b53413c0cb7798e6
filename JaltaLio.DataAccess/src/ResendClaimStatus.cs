/*
 * No explicit values, so the members are 0, 1 and 2 in order; NO_RESEND is the default.
 */
namespace JaltaLio.DataAccess
{
    public enum ResendClaimStatus
    {
        NO_RESEND,
        RESEND_SUCCESS,
        RESEND_ERROR
    }
}
