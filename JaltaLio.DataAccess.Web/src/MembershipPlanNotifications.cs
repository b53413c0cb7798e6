/*
 * Reads membership-plan notification settings by name and changes them, clearing the client's
 * cache under that same name after each write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class MembershipPlanNotifications: DataAccessObject, IMembershipPlanNotifications, IDataAccessCacheObject
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("MembershipPlanNotifications");
        }
        
        public void InsertDefaultToMembershipPlan(Int32 nMembershipPlanId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nMembershipPlanId", nMembershipPlanId }};
            // POSTs only the plan id and returns nothing to the caller.
            this.Client.Execute("MembershipPlanNotifications/InsertDefaultToMembershipPlan", "POST", parameters);
            // Runs only once the POST returns, so a thrown error leaves the cache untouched;
            // skipped when CacheClient is null.
            Client.CacheClient?.ClearCache("MembershipPlanNotifications", null);
        }

        /// <summary>
        /// Sends nine values in one PUT, the order number among them; the enum type is the nested
        /// TimePriorToSendDaysType.
        /// </summary>
        public void UpdateAllByOrderNum(Int32 nOrderNum, Boolean bEnabled, Boolean bSendText, Boolean bSendEmail, MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType eTimePriorToSendDaysType, Int32 nTimePriorToSendDaysValue, Int32 nEmailDocumentTemplateId, Int32 nEmailDocumentTemplatePackageId, String strTextComments)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nOrderNum", nOrderNum }, { "bEnabled", bEnabled }, { "bSendText", bSendText }, { "bSendEmail", bSendEmail }, { "eTimePriorToSendDaysType", eTimePriorToSendDaysType }, { "nTimePriorToSendDaysValue", nTimePriorToSendDaysValue }, { "nEmailDocumentTemplateId", nEmailDocumentTemplateId }, { "nEmailDocumentTemplatePackageId", nEmailDocumentTemplatePackageId }, { "strTextComments", strTextComments }};
            this.Client.Execute("MembershipPlanNotifications/UpdateAllByOrderNum", "PUT", parameters);
            // Same cache clearing as the insert; the name cleared must stay equal to the name Get
            // passes to GetDataSetByName.
            Client.CacheClient?.ClearCache("MembershipPlanNotifications", null);
        }
    }
}
