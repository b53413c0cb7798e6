/*
 * Declares one lookup that turns an array of merge tag names into a MergeTagsData result. It takes
 * ids for patient, plan, appointment, provider, user and lead, plus charge date, amount and
 * free-text values.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface IMergeTags : IDataAccessObject
    {
        MergeTagsData Get(string[] mergeTags, int nPatientId, int nPatientTreatmentPlanId, int nAppointmentId, int nProviderId, int nUserId, int nRampLeadId, int nPatientMembershipPlanId, DateTime dtPatientMembershipPlanChargeDate, double dPatientMembershipPlanChargeAmount, string strPatientSecurePayNowCardNumber, string strReminderActionFriendName, string strReminderActionMyName, string strReminderActionContent, string strMyJaltaLioUrlInvite, string strMyAppointmentNowUrlInvite, string strTextNowPhoneNumber);
    }
}
