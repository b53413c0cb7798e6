/*
 * Membership states numbered 1 to 6, with None at 0 as the unset default.
 */
namespace JaltaLio.DataAccess
{
    public enum MembershipStatus
    {
        None = 0,
        Active_Memberships = 1,
        Cancelled_Memberships = 2,
        Recurring_Payments_Due = 3,
        Recurring_Payments_Declined = 4,
        Expired = 5,
        Inactive_Not_Paid = 6
    }
}
