/*
 * Declares data access for patients' membership plans. It has reads by id, reads by bill quote,
 * cancel-data reads, a filtered grid query and label data. It has updates to plan terms, declines,
 * auto-pay and a pending cancel date. Cancel takes a refund method and a table of invoices with
 * unearned income, and returns a DataRow.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientMembershipPlans : IDataAccessObject
    {
        DataRow GetAllDataById(int nId);
        /// <summary>
        /// GetById takes the id first and the flags second. GetInfoById takes the flags first,
        /// followed by a bill quote id.
        /// </summary>
        DataRow GetById(int nId, int nBillQuoteFlags);
        DataRow GetInfoById(int nBillQuoteFlag, int nPatientBillQuoteId);
        DataSet GetDataToCancelById(int nId);

        /// <summary>
        /// Filters by status, a date range, a list of facility ids and a list of plan ids.
        /// </summary>
        DataSet GetForUltraGrid(MembershipStatus eStatus, DateTime dtStartDate, DateTime dtEndDate, List<int> lstFacilitiesIds, List<int> lstMembershipsPlansIds);

        DataSet GetToUpdatePatientLabel(int nPatientId);

        void Update(int nId, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, DateTime dtStartDate, int nNumber, int nTotalNumber, int nChargeMonthDay,
            bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        void UpdateAsDeclinedByPatientBillId(int nPatientBillId, DateTime dtDeclinedDate, string strDeclinedReason);
        /// <summary>
        /// Auto-pay is set by patient bill id, cleared by plan id through CancelAutoPayById, and
        /// checked by patient id through IsThereAutoPayByPatientId.
        /// </summary>
        void UpdateAsAutoPayFromPatientBillId(int nPatientBillId);
        void CancelAutoPayById(int nId);
        bool IsThereAutoPayByPatientId(int nPatientId);
        /// <summary>
        /// The date is nullable and comes before the id, unlike the other methods here.
        /// </summary>
        void UpdateDateToCancelById(DateTime? dtDateToCancel, int nId);

        /// <summary>
        /// Takes a Payeezy refund transaction id and a DataTable of invoices, along with machine,
        /// computer and user names.
        /// </summary>
        DataRow Cancel(int nPatientMembershipPlanId, DateTime dtCancelledDate, int nRefundMethodId, string strRefundMethod, int nPayeezyRefundTransactionId, DataTable dtInvoicesWithUnearnedIncome,
            bool bAwardPointsForInsuranceInvoices, string strMachineName, string strComputerName, string strComputerUserName);
    }
}
