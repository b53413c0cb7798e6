/*
 * Lists the ways a membership notification's send time can be set and maps each one to a display
 * label.
 */
namespace JaltaLio.DataAccess
{
	public static class MembershipPlanNotificationsTimePriorToSendDaysType
	{
		public enum TimePriorToSendDaysType : int
		{
			PaymentDate,
			Days,
			Immediately
		}

        public static string GetTimePriorToSendDaysTypeText(TimePriorToSendDaysType eTimePriorToSendDaysType)
        {
            switch (eTimePriorToSendDaysType)
            {
                case TimePriorToSendDaysType.PaymentDate:
                    return ("Payment Date");
                case TimePriorToSendDaysType.Days:
                    return ("Days");
                // Immediately has no case, so it lands here and yields an empty string, as any
                // other value would.
                default:
                    return ("");
            }
        }

    }
}
