/*
 * Declares the data access for a patient's quotes. It covers creating a quote from a treatment
 * plan, appointment, sales package or membership plan, and editing its header, discount reason,
 * comments and active flag. It also covers adding sales packages and reading quotes and their
 * items for list views and print. Several members name nPatientQuoteId for
 * CurrentPatientBillQuoteId tracing, while Insert names nPatientId for CurrentPatientId.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientQuotes : IDataAccessObject
    //! \endcond
    {
        
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        void Delete(int nPatientQuoteId);

        /// <summary>
        /// Lock and UnLock are declared as a pair on the quote id. Neither carries a tracing
        /// attribute.
        /// </summary>
        void Lock(int nPatientQuoteId);

        void UnLock(int nPatientQuoteId);

        /// <summary>
        /// A read that still carries the quote-id tracing attribute. It takes only the quote id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        DataRow GetMessagesBeforeUpdate(int nPatientQuoteId);

        
        /// <summary>
        /// Update returns a DataRow rather than void. Besides the quote fields, it takes
        /// dtLastChanged, a flag for promotional discounts, and the computer and user names.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        DataRow Update(int nPatientQuoteId, int nTreatmentPlanId, string strQuoteName, DateTime dtQuoteExpires, DateTime dtLastChanged, int nProviderProcedureId, int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId, int nRecoveryFacilityNights, double dConsultCredit, double dDeposit, double dOther, int nAssistantId, string strComments, int nIncomeFacilityId, int nSellerId, int nQuoteType, bool bUpdatePromotionalDiscounts, string strComputerName, string strComputerUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        void UpdateCommentsById(int nPatientQuoteId, string strComments);

        DataSet GetByPatientIdForListView(int nPatientId);

        /// <summary>
        /// Takes the same patient and treatment plan ids that Insert takes.
        /// </summary>
        DataSet GetDataToInsert(int nPatientId, int nPatientTreatmentPlanId);

        /// <summary>
        /// Insert takes the quote type as a QuoteTypes enum, where Update takes nQuoteType as an
        /// int.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nPatientAppointmentId, DateTime dtQuoteDate, int nPatientTreatmentPlanId, string strQuoteName, QuoteTypes eQuoteType, int nRecoveryFacilityNights, int nSalesPackageId, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, string strComputerName, string strComputerUserName);

        DataRow GetById(int nPatientQuoteId);

        /// <summary>
        /// GetByIdWithDetails and GetItemsByIdForListView both take an int nBillQuoteFlag beside
        /// the quote id.
        /// </summary>
        DataSet GetByIdWithDetails(int nPatientQuoteId, int nBillQuoteFlag);

        DataSet GetByPatientIdForPrint(int nPatientId);

        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        void UpdateDiscountReasonById(int nPatientQuoteId, int nDiscountReasonId, string strDiscountNote);

        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        void UpdateQuoteActiveById(int nPatientQuoteId, bool bValue);

        DataRow GetDiscountReasonIdAndCommentsById(int nPatientQuoteId);

        int GetPatientTreatmentPlanIdById(int nPatientQuoteId);

        DataSet GetItemsByIdForListView(int nPatientQuoteId, int nBillQuoteFlag);

        /// <summary>
        /// Takes an existing quote id and a sales package id, with the computer and user names. It
        /// has no tracing attribute.
        /// </summary>
        void AddSalesPackage(int nPatientQuoteId, int nSalePackageId, string strComputerName, string strComputerUserName);
    }
}
