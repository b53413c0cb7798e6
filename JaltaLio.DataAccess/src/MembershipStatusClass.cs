/*
 * Maps a MembershipStatus value to a readable label and returns an empty string for any status
 * without a case.
 */
namespace JaltaLio.DataAccess
{
	public static class MembershipStatusClass
	{
		public static string GetMembershipStatusText(MembershipStatus eTaskList)
		{
			switch (eTaskList)
			{
				case MembershipStatus.Active_Memberships:
					return ("Active Memberships");
				case MembershipStatus.Cancelled_Memberships:
					return ("Cancelled Memberships");
				case MembershipStatus.Recurring_Payments_Due:
					return ("Recurring Payments Due");
				case MembershipStatus.Recurring_Payments_Declined:
					return ("Recurring Payments Declined");
				case MembershipStatus.Expired:
					return ("Expired");
                // The labels do not copy the enum names exactly: underscores become spaces, and
                // this one gains a hyphen.
                case MembershipStatus.Inactive_Not_Paid:
                    return ("Inactive - Not Paid");

                default:
					return ("");
			}
		}
	}
}
