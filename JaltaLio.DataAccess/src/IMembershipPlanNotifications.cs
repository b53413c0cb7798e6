/*
 * Manages notification settings for membership plans. One method copies defaults into one plan.
 * The other updates notifications selected by order number, taking no plan id, and sets the enable
 * switches, timing, templates and text together.
 */
namespace JaltaLio.DataAccess
{
    public interface IMembershipPlanNotifications : IDataAccessObject, IDataAccessCacheObject
    {
        void InsertDefaultToMembershipPlan(int nMembershipPlanId);

        void UpdateAllByOrderNum(int nOrderNum, bool bEnabled, bool bSendText, bool bSendEmail,
            MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType eTimePriorToSendDaysType,
            int nTimePriorToSendDaysValue, int nEmailDocumentTemplateId, int nEmailDocumentTemplatePackageId, string strTextComments);
    }
}
