/*
 * Billing cycle of a membership plan; None at 0 is the unset default.
 */
namespace JaltaLio.DataAccess
{
    public enum MembershipPlanPaymentPlan
    {
        None = 0,
        Annual = 1,
        Monthly = 2
    }
}
