using System;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="MergeTags"/>
    /// </summary>
    public class MergeTags : DataAccessObject, IMergeTags
    {
        /// <summary>
        /// Web version of <see cref="IMergeTags.Get(string[],int,int,int,int,int,int,int,DateTime,double,string,string,string,string,string,string,string)"/>
        /// </summary>
        public MergeTagsData Get(string[] mergeTags,
                                           int nPatientId,
                                           int nPatientTreatmentPlanId,
                                           int nAppointmentId,
                                           int nProviderId,
                                           int nUserId,
                                           int nRampLeadId,
                                           int nPatientMembershipPlanId,
                                           DateTime dtPatientMembershipPlanChargeDate,
                                           double dPatientMembershipPlanChargeAmount,
                                           string strPatientSecurePayNowCardNumber,
                                           string strReminderActionFriendName,
                                           string strReminderActionMyName,
                                           string strReminderActionContent,
                                           string strMyJaltaLioUrlInvite,
                                           string strMyAppointmentNowUrlInvite,
                                           string strTextNowPhoneNumber)
        {
            // define the methods expectation
            var requestDictionary = new Dictionary<string, object>
            {
                { "mergeTags", mergeTags },
                { "nPatientId", nPatientId },
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nAppointmentId", nAppointmentId },
                { "nProviderId", nProviderId },
                { "nUserId", nUserId },
                { "nRampLeadId", nRampLeadId },
                { "nPatientMembershipPlanId", nPatientMembershipPlanId },
                { "dtPatientMembershipPlanChargeDate", dtPatientMembershipPlanChargeDate },
                { "dPatientMembershipPlanChargeAmount", dPatientMembershipPlanChargeAmount },
                { "strPatientSecurePayNowCardNumber", strPatientSecurePayNowCardNumber },
                { "strReminderActionFriendName", strReminderActionFriendName },
                { "strReminderActionMyName", strReminderActionMyName },
                { "strReminderActionContent", strReminderActionContent },
                { "strMyJaltaLioUrlInvite", strMyJaltaLioUrlInvite },
                { "strMyAppointmentNowUrlInvite", strMyAppointmentNowUrlInvite },
                { "strTextNowPhoneNumber", strTextNowPhoneNumber }
            };

            // execute the request
            return Client.Execute<MergeTagsData>(WebUrl.Action("Get"), HttpMethods.GET, requestDictionary);
        }
    }
}
