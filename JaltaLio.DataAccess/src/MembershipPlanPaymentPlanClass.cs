/*
 * Maps a membership plan payment plan to its label. Any value other than Annual or Monthly gets an
 * empty string.
 */
namespace JaltaLio.DataAccess
{
	public static class MembershipPlanPaymentPlanClass
	{
		public static string GetMembershipPlanPaymentPlanText(MembershipPlanPaymentPlan eMembershipPlanPaymentPlan)
		{
			switch (eMembershipPlanPaymentPlan)
			{
				case MembershipPlanPaymentPlan.Annual:
					return ("Annual");
				case MembershipPlanPaymentPlan.Monthly:
					return ("Monthly");

				default:
					return ("");
			}
		}
	}
}
